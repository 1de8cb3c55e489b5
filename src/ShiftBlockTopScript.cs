/*
 * While the player stays in this trigger, PlayerController.velocityAdjuster points at the parent
 * block, and leaving clears it.
 */
using UnityEngine;

public class ShiftBlockTopScript : MonoBehaviour {

	void OnTriggerEnter(Collider collider){
		if (collider.gameObject.tag == "Player") {
			collider.gameObject.GetComponentInParent<PlayerController> ().velocityAdjuster = gameObject.transform.parent.gameObject;
		}
	}
	void OnTriggerExit(Collider collider){
		if (collider.gameObject.tag == "Player") {
			collider.gameObject.GetComponentInParent<PlayerController> ().velocityAdjuster = null;
		}
	}
}
