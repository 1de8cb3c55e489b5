/*
 * Runs the About screen. GoToWebsite plays the click sound from the object named Loader, opens the
 * given URL and, when Steam is initialized, grants the VisitWebsite achievement. BackButtonClicked
 * loads the Menu scene. Holding K and E together shows the nothing object for three seconds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class AboutScript : MonoBehaviour
{
    public GameObject nothing;


    public void GoToWebsite(string website)
    {
        GameObject.Find("Loader").GetComponent<MainLoaderScript>().click.Play();
        Application.OpenURL(website);
        if (SteamManager.Initialized)
            GameObject.Find("Loader").GetComponent<AchievementScript>().AchievementGet(AchievementType.VisitWebsite);
    }

    public void BackButtonClicked()
    {
        GameObject.Find("Loader").GetComponent<MainLoaderScript>().click.Play();
        SceneManager.LoadScene("Menu");
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.K) && Input.GetKey(KeyCode.E))
        {
            StartCoroutine(Praise());
        }
    }

    IEnumerator Praise()
    {
        nothing.SetActive(true);

        yield return new WaitForSeconds(3);

        nothing.SetActive(false);
    }
}
