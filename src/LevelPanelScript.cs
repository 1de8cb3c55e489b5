/*
 * A level button that shows its one-based number, stores its index on the loader before loading
 * the Game scene, and can show check, star or lock markers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelPanelScript : MonoBehaviour {

	public int number;
	public LevelLoaderScript levels;
	public LevelTilePopulatorScript populator;

	public Text numberText;

	public GameObject Check;
	public GameObject Star;
	public GameObject Lock;

	void Start () {
		numberText.text = (number + 1).ToString();
	}
	
	public void Pressed(){
		// Taps during a swipe are ignored.
		if (populator.isSwiping)
			return;
		levels.levelToLoad = number;
		SceneManager.LoadScene ("Game");

	}

	public void AddCheck(){
		Check.SetActive (true);
	}

	public void AddLock(){
		Lock.SetActive (true);
		// Disabling the Button stops Pressed from firing on locked levels.
		GetComponent<Button> ().interactable = false;
	}

	internal void AddStar ()
	{
		Star.SetActive (true);
	}
}
