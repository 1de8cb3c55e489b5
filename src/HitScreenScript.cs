using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class HitScreenScript : MonoBehaviour
{
    public RawImage image;
    public float speedCoef;
    public Coroutine hit;

	/// <summary>
	/// Rises to alpha power/50, so a power of 50 fills the screen, then fades back to zero.
	/// </summary>
	public IEnumerator SingleHit(float power)
    {
        while (image.color.a < power*2/100)
        {
            image.color = new Color(1, 1, 1, image.color.a + Time.deltaTime*speedCoef);
            yield return new WaitForEndOfFrame();
        }
        while (image.color.a > 0)
        {
            image.color = new Color(1, 1, 1, image.color.a - Time.deltaTime * speedCoef);
            yield return new WaitForEndOfFrame();
        }
        
    }
    /// <summary>
    /// Skipped while the player is dead.
    /// </summary>
    public void StartHit(float power,PlayerController player)
    {
        if(player.GetHP()!=PlayerController.DEAD)
        hit=StartCoroutine(SingleHit(power));
    }
    /// <summary>
    /// Stops every running hit flash so none can fade the screen back while the death fade rises to
    /// opaque.
    /// </summary>
    public IEnumerator Die()
    {
        try
        {
            StopAllCoroutines();
        }
        catch (System.NullReferenceException e)
        {
            Debug.Log(e);
        }
        while(image.color.a<1)
        {
            image.color = new Color(1, 1, 1, image.color.a + Time.deltaTime * speedCoef);
            yield return new WaitForEndOfFrame();
        }
    }
    public void Restore()
    {
        StopAllCoroutines();
        image.color = new Color(1, 1, 1, 0);
    }
}
