/*
 * Fills the settings sliders and toggles from the Loader object's MainLoaderScript. On Back, it
 * passes the values to NewSettings and loads the LevelLoader scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SettingsScript : MonoBehaviour {
	public Slider vol;
	public Slider sens;
	public Toggle horror;
	public Toggle vfx;

	// Use this for initialization
	void Start () {
		MainLoaderScript mls = GameObject.Find("Loader").GetComponent<MainLoaderScript>();
		vol.value = mls.volume;
		sens.value = mls.sensitivity;
		horror.isOn = mls.horrorMode;
		vfx.isOn = mls.vfx;
	}

	void Update() {
		print("update");
		// Holding D and G together calls a method on the loader every frame while both keys stay
		// down.
		if(Input.GetKey(KeyCode.D) && Input.GetKey(KeyCode.G)) {
			
			GameObject.Find("Loader").GetComponent<MainLoaderScript>().FuckingCheater();
		}
	}

	public void BackButtonClicked() {
		GameObject.Find("Loader").GetComponent<MainLoaderScript>().click.Play();
		GameObject.Find("Loader").GetComponent<MainLoaderScript>().NewSettings(sens.value, vol.value, horror.isOn, vfx.isOn);
		SceneManager.LoadScene("LevelLoader");
	}
}
