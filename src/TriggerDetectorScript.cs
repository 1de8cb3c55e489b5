/*
 * Reports whether a trigger zone holds something relevant; FixedUpdate clears isEmpty before
 * OnTriggerStay sets it again.
 */
using UnityEngine;

public class TriggerDetectorScript : MonoBehaviour {
	public bool isSeeking;
	public bool isEmpty;
	public EnemyScript owner;

	void FixedUpdate(){
		isEmpty = true;
	}

	void OnTriggerStay(Collider other) {
		// Seeking zones look only for the player and anger the owner; others look for floor or
		// enemies.
		if (isSeeking) {
			if (other.gameObject.tag == "Player") {
				isEmpty = false;
				if(!owner.isAngry){
					owner.GetAngry(true,other.gameObject);
				}
			}
		} else {
			if (other.gameObject.tag == "floor" || other.gameObject.tag == "Enemy") {
				isEmpty = false;
			}
		}
	}
}
