/*
 * Plays the droplet sound again and again at one interval, chosen once per object between 2 and 4
 * seconds, so separate droplets stay out of step.
 */
using UnityEngine;
using System.Collections;

public class DropletScript : MonoBehaviour {
    public AudioSource droplet;
    private float time;

    void Start()
    {
        time = Random.Range(2f, 4f);
        StartCoroutine(Drop());
    }

    IEnumerator Drop()
    {
        while (true)
        {
            yield return new WaitForSeconds(time);
            droplet.Play();
        }
    }
}
