/*
 * Shows one save slot as a new or existing game and sends clicks to the loader's new-game, load or
 * erase calls.
 */
using UnityEngine;
using UnityEngine.UI;

public class SaveSlotScript : MonoBehaviour {
	public Text labelText;
	public int number = 0;
	public MainLoaderScript mls;

	bool empty = false;

	// Use this for initialization
	void Start () {
		// ZPlayerPrefs must be initialized before HasKey and GetInt are called below.
		ZPlayerPrefs.Initialize("PASSWORD_PLACEHOLDER", "SALT_PLACEHOLDER");

		// A slot counts as empty when its SaveSlot key plus number is missing or holds 1;
		// otherwise pressing the slot loads it.
		if(ZPlayerPrefs.HasKey("SaveSlot" + number) == false || ZPlayerPrefs.GetInt("SaveSlot" + number) == 1) {
			//Unbesezt und soll als eine neue Lade zeigen
			labelText.text = "New Game\nSave Slot " + number;
			empty = true;
		} else {
			labelText.text = "Load Game\nSave Slot " + number;
			empty = false;
		}
	}

	public void OnPress() {
		mls.click.Play();
		if(empty == true) {
			mls.NewGame(number);
		} else {
			mls.LoadGame(number);
		}
	}

	public void ErasePress() {
		mls.click.Play();

		mls.EraseData(number);
		labelText.text = "New Game\nSave Slot " + number;
		empty = true;
	}
}
