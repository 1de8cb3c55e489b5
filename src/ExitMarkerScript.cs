/*
 * Places the exit marker image each frame on the screen point half a unit above the exit. When the
 * exit is behind the player camera, that is when the dot product with the view direction is not
 * positive, the image is hidden, because points behind a camera still project to screen
 * coordinates.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExitMarkerScript : MonoBehaviour
{
    public ExitScript exit;
    public Camera playerCam;
    public Image myImage;
	
	void Update () {
	    if(exit == null || playerCam == null)
        {
            return;
        }
        Vector3 targetDir = exit.transform.position - playerCam.transform.position;
        if (Vector3.Dot(playerCam.transform.forward, targetDir) > 0)
        {
            myImage.enabled = true;
            GetComponent<RectTransform>().position = playerCam.WorldToScreenPoint(exit.transform.position + Vector3.up*0.5f);
        }
        else
        {
            myImage.enabled = false;
        }
	}
}
