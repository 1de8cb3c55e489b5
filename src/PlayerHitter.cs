/*
 * Damages and knocks back the player while they stay in this trigger. When an owner enemy is set,
 * damage lands only during a narrow part of its Attack animation, and it repeats on each physics
 * step inside that window.
 */
using UnityEngine;

public class PlayerHitter : MonoBehaviour {
	public float damage;
	public float hitPower;
	public BasicEnemyScript owner;

	void OnTriggerStay(Collider other) {
		if(other.gameObject.tag == "Player") {
			if(owner != null) {
				var animState = owner.anim.GetCurrentAnimatorStateInfo(0);
				if(animState.shortNameHash != Animator.StringToHash("Attack")) { return; }

				// The modulo keeps only the fraction of the current loop, so a normalizedTime of
				// 2.4 becomes 0.4, which is inside the window.
				float normalizedTime = animState.normalizedTime % 1.0f;
				// Outside the hit window of the attack, not damaging
				if(normalizedTime < 0.37037037037037035f || normalizedTime > 0.4444444444444444f) { return; }
			}

			PlayerController player = other.transform.parent.gameObject.GetComponent<PlayerController>();
			if(player.GetHP() == PlayerController.DEAD) {
				return;
			}

			player.hurtTime = 0.5f;
			// Knockback pushes away from the hitter and upward; hurtTime 0.5 makes
			// PlayerController skip movement input so the push isn't overwritten.
			player.body.velocity += ((player.transform.position.x > transform.position.x ? Vector3.right : Vector3.left) + Vector3.up) * hitPower;
			player.HurtPlayer(damage, "Skeleton hit");
		}
	}
}
