/*
 * Moves a spike trap along its local z axis by maxDistance, first backward and then forward, each
 * stroke taking waitTime seconds with a waitTime pause between. The spike bottom hides halfway
 * through the first stroke and reappears halfway through the second, which starts the sound and
 * particles. Independent spikes restart the cycle themselves. On contact a living player is
 * knocked back opposite the camera's facing and damaged.
 */
using UnityEngine;
using System.Collections;

public class SpikeMovementScript : MovementScript {
	public GameObject spikeBottom;
	public float spikeThrowPower;
	public float damage;
	public AudioSource sound;
	public ParticleSystem partSys;
	private const float maxDistance = 2f;
	void Start () {
		if (independent) {
			StartCoroutine (MoveUpAndDown ());
		}
		sound.Stop ();
		partSys.Stop ();
	}
	public override IEnumerator MoveUpAndDown () {
		float distance = 0f;
		while (distance < maxDistance) {
			// Speed is maxDistance / waitTime per second; with waitTime 1, a 0.02-second frame
			// moves 0.04.
			Vector3 delta = Vector3.back * maxDistance * Time.deltaTime / waitTime;
			distance += delta.magnitude;
			if(distance > maxDistance/2 && spikeBottom.activeSelf){
				spikeBottom.SetActive(false);
			}
			if (distance > maxDistance) {
				// The overshoot is trimmed so travel totals exactly maxDistance: from 1.98, a 0.04
				// step reaches 2.02 and shrinks to 0.02.
				delta = delta.normalized * (delta.magnitude - (distance - maxDistance));
			}
			transform.Translate (delta);
			yield return new WaitForEndOfFrame ();
		}
		yield return new WaitForSeconds (waitTime);
		sound.Play ();
		partSys.Play ();
		distance = 0f;
		while (distance < maxDistance) {
			Vector3 delta = Vector3.forward * maxDistance * Time.deltaTime / waitTime;
			distance += delta.magnitude;
			if(distance > maxDistance/2 && !spikeBottom.activeSelf){
				spikeBottom.SetActive(true);
			}
			if (distance > maxDistance) {
				delta = delta.normalized * (delta.magnitude - (distance - maxDistance));
			}
			transform.Translate (delta);
			yield return new WaitForEndOfFrame ();
		}
		if (independent) {
			StartCoroutine (MoveUpAndDown ());
		}
	}
	void OnCollisionEnter(Collision collision){
		if (collision.other.gameObject.tag == "Player") {
			PlayerController player = collision.other.gameObject.GetComponent<PlayerController>();
			// Players already dead get no knockback or damage.
			if(player.GetHP () == PlayerController.DEAD){
				return;
			}
			player.hurtTime = 0.5f;
			player.body.velocity += player.cam.transform.forward * -1f * spikeThrowPower;
			player.HurtPlayer (damage , "spike");
		}
	}
}
