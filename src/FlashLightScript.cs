/*
 * Toggles the flashlight with F, but only while time runs at normal speed. Charge drains at 1 per
 * second while the light is on and refills at 2 per second while it is off, up to 10. At zero the
 * light is forced off without the off sound. The battery image is scaled vertically to charge /
 * 10. Example: a full charge lasts 10 s, and an empty one refills in 5 s.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlashLightScript : MonoBehaviour {
    public Light flash;
    float charge = 10f;
    public Image battery;
    float batteryMaxY;
    public AudioSource on;
    public AudioSource off;

    void Start()
    {
        batteryMaxY = battery.rectTransform.rect.y;
        on.Stop();
        off.Stop();
    }
    void Update ()
    {
        const bool togglingMethod = true;
        if (Input.GetKeyDown(KeyCode.F)&&Time.timeScale==1)
        {
            // XOR with true flips the enabled state.
            flash.enabled ^= togglingMethod;
            if (flash.enabled == true)
            {
                on.Play();
            }
            else
            {
                off.Play();
            }
        }
        if(charge<=0)
        {
            flash.enabled = false;
        }
        if(flash.enabled)
        {
            charge -= Time.deltaTime;
        }
        else
        {
            if(charge<10)
            {
                charge+= Time.deltaTime*2;
            }
            else
            {
                charge = 10;
            }
        }
        battery.rectTransform.localScale = new Vector3(1,charge/10,1);
    }
}
