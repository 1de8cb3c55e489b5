/*
 * Opens and closes the pause panel with Escape, and resets time scale and cursor state when
 * leaving the scene. The wasPressed flag is set on key-down and cleared on key-up, so one Escape
 * press that opens the panel cannot close it in the same frame. Pausing is blocked while the map's
 * fade object is active.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseScript : MonoBehaviour
{
    public GameObject panel;
    public Canvas canvas;
    public GameObject crossHair;
    public MapBuilderScript map;
    private bool wasPressed;

    void Update()
    {
        if (!panel.activeSelf && Input.GetKeyDown(KeyCode.Escape) && !wasPressed && !map.fade.gameObject.activeSelf)
        {
            canvas.enabled = true;
            // Time is slowed to a near stop rather than set to zero.
            Time.timeScale = 0.001f;
            panel.SetActive(true);
            Screen.lockCursor = false;
            wasPressed = true;
            crossHair.SetActive(false);
        }
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            wasPressed = false;
        }
        if (panel.activeSelf && Input.GetKeyDown(KeyCode.Escape) && !wasPressed)
        {
            canvas.enabled = true;
            wasPressed = true;
            Resume();
        }
    }

    public void Resume()
    {
        Debug.Log("resume");
        map.levels.mls.click.Play();
        panel.SetActive(false);
        Time.timeScale = 1;
        Screen.lockCursor = true;
        crossHair.SetActive(true);
        crossHair.GetComponent<CrossHairScript>().Decrease();
    }

    public void ToLevelChooser()
    {
        map.levels.mls.click.Play();
        // Time.timeScale is global and survives a scene load, so it is reset before leaving. The
        // current level is stored so the level chooser can read it.
        Time.timeScale = 1;
        map.levels.lastLevel = map.currentLevel;
        SceneManager.LoadScene("LevelLoader");
    }

    public void BackToMenu()
    {
        map.levels.mls.click.Play();
        Time.timeScale = 1;
        SceneManager.LoadScene("Menu");
    }
}
