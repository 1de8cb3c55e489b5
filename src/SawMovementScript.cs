/*
 * Spins two saw blades and, when independent, repeatedly lowers the saw by 0.5 units, waits, and
 * raises it back, each leg lasting about waitTime seconds. Touching the player deals singleHit
 * once and adds sawDPS of continuous damage through deltaHP, which is removed again on exit.
 */
using UnityEngine;
using System.Collections;

public class SawMovementScript : MovementScript {
	private const float maxDistance = 0.5f;

	public GameObject sawOne;
	public GameObject sawTwo;
	public float rotateSpeed; //in secs
	public float sawDPS; //DPS
	public float singleHit;

	public AudioSource sound;

	void Start() {
		if(independent == true) {
			StartCoroutine(MoveUpAndDown());
		}

		sound.Stop();
	}

	void Update() {
		sawOne.transform.Rotate(new Vector3(0, 0, rotateSpeed * Time.deltaTime));
		sawTwo.transform.Rotate(new Vector3(0, 0, rotateSpeed * Time.deltaTime));
	}

	public override IEnumerator MoveUpAndDown() {
		sound.Play();

		float distance = 0;

		while(distance < maxDistance) {
			//Addieren der Distance
			Vector3 delta = Vector3.down * maxDistance * Time.deltaTime / waitTime;
			distance += delta.magnitude;

			//Überflüssige Distance wird weggezogen
			if(distance > maxDistance) {
				delta = delta.normalized * (delta.magnitude - (distance - maxDistance));
			}

			//Die Bewegung
			transform.Translate(delta);

			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForSeconds(waitTime);

		distance = 0;

		while(distance < maxDistance) {
			//Addieren der Distance
			Vector3 delta = Vector3.up * maxDistance * Time.deltaTime / waitTime;
			distance += delta.magnitude;

			//Überflüssige Distance wird weggezogen
			if(distance > maxDistance) {
				delta = delta.normalized * (delta.magnitude - (distance - maxDistance));
			}

			//Die Bewegung
			transform.Translate(delta);

			yield return new WaitForEndOfFrame();
		}

		// The coroutine starts a fresh copy of itself to keep the cycle going; when independent is
		// false, nothing here repeats it.
		if(independent == true) {
			StartCoroutine(MoveUpAndDown());
		}
	}

	void OnTriggerEnter(Collider other) {
		if(other.gameObject.tag == "Player") {
			PlayerController player = other.transform.parent.gameObject.GetComponent<PlayerController>();
			if(player.GetHP() == PlayerController.DEAD) {
				return;
			}

			player.HurtPlayer(singleHit, "saw");

			// deltaHP is lowered here and raised back on exit, so overlapping saws add up, and
			// PlayerController applies -deltaHP as damage per second.
			player.deltaHP -= sawDPS;
		}
	}
	void OnTriggerExit(Collider other) {
		if(other.gameObject.tag == "Player") {
			other.transform.parent.gameObject.GetComponent<PlayerController>().deltaHP += sawDPS;
		}
	}
}
