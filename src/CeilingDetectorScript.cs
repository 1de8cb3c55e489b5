/*
 * Keeps a count of floor-tagged colliders inside this trigger and raises killPlayer when a shift
 * block clone touches it in a crushing way. Leaving any shift block clears the flag.
 */
using UnityEngine;

public class CeilingDetectorScript : MonoBehaviour
{
    /// <summary>
    /// Goes up on each floor enter and down on each floor exit, so it returns to zero only when the
    /// enters and exits pair up.
    /// </summary>
    public int hasCeiling;
    public bool killPlayer;
    public bool isTop;

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "floor")
        {
            hasCeiling++;
        }
        if (other.gameObject.name == ("ShiftBlock(Clone)"))
        {
            ShiftBlockScript sbs = other.gameObject.GetComponentInParent<ShiftBlockScript>();

            // A vertical block kills only through the top detector, and only while it falls
            // (negative y velocity). A horizontal block kills through any detector that is not
            // top.
            if (sbs.isHoriznotal == false)
            {
                if (sbs.body.velocity.y < 0 && isTop)
                {
                    killPlayer = true;
                }
            }
            else
            {
                if (!isTop)
                {
                    killPlayer = true;
                }
            }
        }
    }
    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "floor")
        {
            hasCeiling--;
        }
        if (other.gameObject.name == ("ShiftBlock(Clone)"))
        {
            killPlayer = false;
        }
    }
}
