/*
 * Holds coroutines that fade a full-screen image and its caption together. FadeIn starts both
 * opaque and lowers the alpha to zero, FadeOut starts both transparent and raises it to one, each
 * at speedCoef per second. eternalDark is shown or hidden at the start of either fade, apart from
 * the fade itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FadeScript : MonoBehaviour
{
    public RawImage image;
    public Text text;
    public RawImage eternalDark;
    public float speedCoef;

    public IEnumerator FadeIn(string textN, bool eternal)
    {
        eternalDark.enabled = eternal;
        image.color = new Color(image.color.r, image.color.g, image.color.b, 1);
        text.color = new Color(text.color.r, text.color.g, text.color.b, 1);
        text.text = textN;
        // Example: with speedCoef 2 the screen clears in about half a second. If speedCoef is zero
        // or negative, the loop never ends.
        while (image.color.a > 0f)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, image.color.a - Time.deltaTime * speedCoef);
            text.color = new Color(text.color.r, text.color.g, text.color.b, text.color.a - Time.deltaTime * speedCoef);

            yield return new WaitForEndOfFrame();
        }
    }
    public IEnumerator FadeOut(string textN,bool eternal)
    {
        eternalDark.enabled = eternal;
        image.color = new Color(image.color.r, image.color.g, image.color.b, 0);
        text.color = new Color(text.color.r, text.color.g, text.color.b, 0);
        text.text = textN;

        // The text alpha tracks the image alpha only because both start equal and step by the same
        // amount. The loop watches only the image.
        while (image.color.a < 1f)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, image.color.a + Time.deltaTime * speedCoef);
            text.color = new Color(text.color.r, text.color.g, text.color.b, text.color.a + Time.deltaTime * speedCoef);

            yield return new WaitForEndOfFrame();
        }
    }
}
