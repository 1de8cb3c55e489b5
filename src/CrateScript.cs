/*
 * Breakable crate. Its HP comes from its type and drops through GetHit, which is called by hard
 * collisions and explosions, while saws break it outright. A carried crate is steered each frame
 * toward a point in front of the player's camera until StopCarry or Thrust releases it. Break
 * hides the crate, plays particles and sounds, and flings child parts outward. A TNT crate also
 * grows its sphere and arms the ExplosionScript on it, so the blast can break other crates in
 * turn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CrateScript : MonoBehaviour
{
    /// <summary>
    /// Sets the starting HP in Start and decides whether Break explodes.
    /// </summary>
    public CrateType type;
    public int HP;
    bool isBeingCarried;
    PlayerController player;
    public Rigidbody body;
    public GameObject[] parts;
    public ParticleSystem[] systems;
    public GameObject sphere;
    public AudioSource main;
    public AudioSource supSource;
    void Start()
    {
        body = GetComponent<Rigidbody>();
        // Any other type value matches no case and keeps the HP already set on the component.
        switch (type)
        {
            case CrateType.Normal:
                HP = 10;
                break;
            case CrateType.TNT:
                HP = 1;
                break;
        }
        // Particles and sounds are stopped at start, so they play only from GetHit or Break.
        foreach(ParticleSystem ps in systems)
        {
            ps.Stop();
        }
        main.Stop();
        supSource.Stop();
    }

    /// <summary>
    /// Each call takes one HP, and the crate breaks once HP is at or below zero, exploding if it is
    /// TNT. Example: a Normal crate breaks on the tenth hit, a TNT crate on the first. A hit that
    /// leaves HP above zero only plays the secondary sound.
    /// </summary>
    public void GetHit()
    {
            HP--;
            if (HP <= 0)
            {
                Break(type == CrateType.TNT ? true : false);
            }
            else
            {
                supSource.Play();
            }
    }


    void Update()
    {
        if (!isBeingCarried || player == null || player.cam == null) return;

        // The target sits 2 units from the player along the camera pitch a, given in degrees. With
        // pitch 0 the offset is (2, 0, 0). With pitch 30, which in Unity is looking down, it is
        // about (1.73, -1, 0).
        float a = player.cam.transform.eulerAngles.x;
        Vector3 rightDirection = new Vector3(Mathf.Cos(a*Mathf.Deg2Rad) * 2, -Mathf.Sin(a * Mathf.Deg2Rad) * 2, 0);
        // Flips the offset to whichever side of the player the crate already sits on, using only
        // the x axis.
        if (transform.position.x < player.transform.position.x)
        {
            rightDirection.x *= -1;
        }
        rightDirection += player.transform.position;
        // Turns the target into a displacement from the crate, raised by one unit. Scaling it by
        // 10 makes the velocity close the gap in about 0.1 s, so the crate trails the target like
        // a spring.
        rightDirection = rightDirection - transform.position  + Vector3.up;

        body.velocity = rightDirection * 10;
    }
    /// <summary>
    /// Gravity is turned off so that only the velocity set in Update holds the crate. The player is
    /// linked back through carriedCrate.
    /// </summary>
    public void StartCarry(PlayerController playerN)
    {
        Debug.Log("Start Carry!!!");
        isBeingCarried = true;
        GetComponent<Rigidbody>().useGravity = false;
        player = playerN;
        player.carriedCrate = this;
    }
    public void StopCarry()
    {
        Debug.Log("Stop Carry!!!");
        isBeingCarried = false;
        GetComponent<Rigidbody>().useGravity = true;
        player.carriedCrate = null;
    }

    /// <summary>
    /// StopCarry leaves the player field set, so the camera can still be read here for the impulse
    /// of 20 along its forward axis.
    /// </summary>
    public void Thrust()
    {
        StopCarry();
        body.AddForce(player.cam.transform.forward * 20, ForceMode.Impulse);
    }
    void Break(bool isExploding)
    {
        // Hides the crate and disables its collider at once, but keeps the object alive 5 seconds
        // so sounds, particles and coroutines can finish. A carried crate is let go first.
        if (isBeingCarried)
        {
            StopCarry();
        }
        GetComponent<Collider>().enabled = false;
        GetComponent<MeshRenderer>().enabled = false;
        // systems[0] plays on every break, and systems[1] and systems[2] play only for explosions,
        // so a TNT crate needs at least three particle systems.
        systems[0].Play();
        main.Play();
        if (isExploding)
        {
            systems[1].Play();
            systems[2].Play();
        }
        foreach (GameObject g in parts)
        {
            StartCoroutine(PartsDisappear(g,isExploding));
        }
        if(isExploding)
        {
            StartCoroutine(SphereBoom());
        }
        else
        {
            // A crate that does not explode has no use for the blast sphere, so it is only hidden.
            sphere.SetActive(false);
        }
        body.velocity = Vector3.zero;
        body.angularVelocity = Vector3.zero;
        Destroy(gameObject, 5);
    }

    /// <summary>
    /// Arms the sphere's ExplosionScript, then each frame grows the sphere 1.4 times while fading
    /// its alpha and dimming its light by 70 per second. Example: from a scale of 0.01 it takes 7
    /// frames to pass 0.1 (0.01 × 1.4^7 ≈ 0.105), after which the sphere is destroyed.
    /// </summary>
    IEnumerator SphereBoom()
    {
        MeshRenderer rend = sphere.GetComponent<MeshRenderer>();
        Light light = sphere.GetComponentInChildren<Light>();
        light.intensity = 10;
        sphere.GetComponent<ExplosionScript>().isExploded = true;
        while (light != null && sphere.transform.localScale.x < 0.1)
        {
            rend.material.color = new Color(rend.material.color.r, rend.material.color.g, rend.material.color.b, rend.material.color.a - 2 * Time.deltaTime);
            sphere.transform.localScale *= 1.4f;
            light.intensity -= Time.deltaTime * 70;

            yield return new WaitForEndOfFrame();
        }

        Destroy(sphere);
    }

    /// <summary>
    /// Shows one fragment and pushes it away from the crate centre along its local position, with
    /// 500 for an explosion and 50 otherwise. After 3 s it fades the material alpha at 2 per second
    /// and then destroys the fragment. From alpha 1 that finishes at about 3.5 s, inside the 5 s
    /// the crate stays alive.
    /// </summary>
    IEnumerator PartsDisappear(GameObject part, bool isExploding)
    {
        part.SetActive(true);
        part.GetComponent<Rigidbody>().AddForce(part.transform.localPosition * (isExploding ? 500 : 50), ForceMode.Impulse);
        yield return new WaitForSeconds(3);
        MeshRenderer rend = null;
        try
        {
            rend = part.GetComponentInChildren<MeshRenderer>();
        }
        catch (System.Exception)
        {

        }
        if (rend != null)
        {
            // The null check ends the fade if the renderer has already been destroyed.
            while (rend != null && rend.material.color.a > 0)
            {
                rend.material.color = new Color(rend.material.color.r, rend.material.color.g, rend.material.color.b, rend.material.color.a - 2 * Time.deltaTime);
                yield return new WaitForEndOfFrame();
            }
        }
        Destroy(part);
    }

    void OnCollisionEnter(Collision collision)
    {
        // Only impacts with a relative speed above 10 cost HP, so a Normal crate survives nine of
        // them.
        if (collision.relativeVelocity.magnitude > 10)
        {
            GetHit();
        }
    }
    void OnTriggerEnter(Collider collider)
    {
        // A saw breaks the crate whatever its HP, unless the saw object itself is on crateLayer.
        if (collider.gameObject.tag == "saw")
        {
            if (collider.gameObject.layer != LayerMask.NameToLayer("crateLayer"))
            {
                Break(type == CrateType.TNT ? true : false);
            }
        }
    }
}
