/*
 * Spreads four crosshair arms 5 units from the centre plus shootOffset, which grows with each shot
 * and shrinks back over time. Every cooldownTime seconds, each running DecreaseOffest loop takes
 * one off the offset while it is positive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CrossHairScript : MonoBehaviour
{
    public GameObject top;
    public GameObject bot;
    public GameObject left;
    public GameObject right;

    public float shootOffset;
    public float shootOffsetMax = 13;
    public float cooldownTime = 0.2f;
    void Start()
    {
        shootOffset = 0;
        StartCoroutine(DecreaseOffest());
    }
    
    void Update()
    {
        top.transform.localPosition = new Vector3(0, 5 + shootOffset, 0);
        bot.transform.localPosition = new Vector3(0, -5 - shootOffset, 0);
        left.transform.localPosition = new Vector3(-5 - shootOffset, 0);
        right.transform.localPosition = new Vector3(5 + shootOffset, 0);
    }

    IEnumerator DecreaseOffest()
    {
        while (true)
        {
            yield return new WaitForSeconds(cooldownTime);
            if (shootOffset > 0)
            {
                shootOffset--;
            }
        }
    }
    /// <summary>
    /// Each call starts one more loop, so the offset then shrinks once per cooldown for every loop
    /// that is running.
    /// </summary>
    public void Decrease()
    {
        StartCoroutine(DecreaseOffest());
    }
    public void PlayerShot()
    {
        // Adds 3 only while the offset is below the max, so it can overshoot: with the default max
        // of 13, a shot at 12 gives 15.
        if (shootOffset < shootOffsetMax)
        {
            shootOffset += 3;
        }
    }
}
