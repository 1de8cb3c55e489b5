/*
 * Ends the level when the player enters with a key. Without a key it shows a timed message through
 * the map.
 */
using UnityEngine;

public class ExitScript : MonoBehaviour {
    public MapBuilderScript map;
    public GameObject portal;
    public float messageTime = 3;

    void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.tag != "Player") return;
        // The tagged collider belongs to a child object, so the controller is read from its
        // parent.
        PlayerController player = collider.transform.parent.GetComponent<PlayerController>();
        if (player.hasKey)
        {
            // levelFinished is set right after this check, so NextLevel runs at most once per
            // level even if the player enters again. A dead player with a key still sets the flag
            // without advancing.
            if (map.player.GetHP() != PlayerController.DEAD && map.player.levelFinished==false)
            {
                map.NextLevel();
            }
            map.player.levelFinished = true;
            if (map.player.GetHP() == 1)
            {
                GameObject.Find("Loader").GetComponent<AchievementScript>().AchievementGet(AchievementType.WinWith1HP);
            }
        }
        else
        {
            StartCoroutine(map.ShowMessage("You must have a key to exit the level!", messageTime));
        }
    }
}
