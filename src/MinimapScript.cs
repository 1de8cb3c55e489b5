/*
 * Runs an orthographic minimap camera and the level's audio. Start launches an endless coroutine
 * that plays a random ambient clip every 2 to 7 seconds, and gives the ambient, lose and win
 * sources the volume from map.levels.mls. GetCameraReady sizes and centres the camera from the
 * source texture's dimensions. The three render callbacks switch the map's lights off just before
 * this camera draws and back on afterwards.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MinimapScript : MonoBehaviour
{
    public Texture2D source;
    public RawImage image;
    public MapBuilderScript map;
    public Canvas canvas;
    public AudioSource[] ambients;
    public AudioSource lose;
    public AudioSource win;

    // Use this for initialization
    void Start()
    {
        // The first clip plays only after at least two seconds, so the Stop calls below do not cut
        // it off.
        StartCoroutine(PlayAmbient());
        foreach (var audio in ambients)
        {
            audio.volume = map.levels.mls.volume;
            audio.Stop();
        }
        lose.volume = map.levels.mls.volume;
        lose.Stop();
        win.volume = map.levels.mls.volume;
        win.Stop();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.M))
        {
            image.enabled = !image.enabled;
        }
        if (Input.GetKeyDown(KeyCode.K))
        {
            canvas.enabled = !canvas.enabled;
        }
    }

    public void GetCameraReady()
    {
        var camera = GetComponent<Camera>();
        // Worked example: a 40x20 texture gives ratio 2 and size 20, and the camera lands at
        // (19.5, 9.5, -10). A 20x40 texture gives size 20 and a camera at (9, 19.5, -10).
        var sizeRatio = (float) source.width / source.height;
        // Вычисление оптимального зума камеры и размеров её отровка
        if (sizeRatio >= 1f)
        {
            // source.width / 2 is integer division, so a width of 33 gives a size of 16, not 16.5.
            camera.orthographicSize = source.width / 2;
            
        }
        else
        {
            camera.orthographicSize = source.height / 2;
        }
        camera.rect = new Rect(0, 0, source.width / 4, source.height);
        transform.position = new Vector3(
            source.width / 2 - (sizeRatio >= 1 ? 0.5f : 1f), 
            source.height / 2 - 0.5f, 
            -10);
    }

    /// <summary>
    /// Each pass starts a fresh copy of itself, so one chain runs for the object's lifetime. The
    /// integer Range excludes its upper bound, so the index stays valid, but an empty ambients
    /// array makes it throw.
    /// </summary>
    IEnumerator PlayAmbient()
    {
        yield return new WaitForSeconds(2f + UnityEngine.Random.Range(0f, 5f));
        ambients[UnityEngine.Random.Range(0, ambients.Length)].Play();
        StartCoroutine(PlayAmbient());
    }

    /// <summary>
    /// Lights go off here and in OnPreRender and come back in OnPostRender, so they stay off only
    /// while this camera draws.
    /// </summary>
    void OnPreCull()
    {
        foreach (Light light in map.lights)
        {
            light.enabled = false;
        }
    }

    void OnPreRender()
    {
        foreach (Light light in map.lights)
        {
            light.enabled = false;
        }
    }

    void OnPostRender()
    {
        foreach (Light light in map.lights)
        {
            light.enabled = true;
        }
    }
}
