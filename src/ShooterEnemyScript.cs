/*
 * Runs a patrol-and-shoot enemy as a state machine over EnemyScript's shared state. While calm it
 * walks, and at a wall or a missing floor it idles for idleTime and then turns 180 degrees, each
 * step as a coroutine. A seeking TriggerDetectorScript calls GetAngry when the player enters; the
 * enemy halts, plays the shoot animation and fires bullets toward the player's camera, while
 * LateUpdate bends the spine toward the target. When the range empties it calms down and returns
 * to idling.
 */
using UnityEngine;
using System.Collections;

public class ShooterEnemyScript : EnemyScript {
	public TriggerDetectorScript shootingRange;
	private int shootOverheat;
	public float idleTime = 5f;
	public GameObject bullet;
	public GameObject spine;
	public GameObject muzzle;
	void Start () {
		StartCoroutine (Idle (true));
		shot.Stop ();
	}
	
	void Update () {
		if (HPleft <= 0 && !isDead) {
			Die ();
		}
		if (isDead) {
			return;
		}
		if (shootingRange.isEmpty && isAngry) {
			GetAngry (false, null);
		}
		// Resyncs the walking direction with the actual rotation: 90 degrees means facing right,
		// 270 means left.
		if (transform.eulerAngles.y == 90 && state == EnemyState.MovingLeft) {
			state = EnemyState.MovingRight;
		}
		if (transform.eulerAngles.y == 270 && state == EnemyState.MovingRight) {
			state = EnemyState.MovingLeft;
		}
		if (!wallDetector.isEmpty || floorDetector.isEmpty) {
			if (state != EnemyState.Turning && state != EnemyState.Idle && !isAngry) {
				StartCoroutine (Idle (state == EnemyState.MovingRight));
			}
		}
		if (state == EnemyState.Shooting || state == EnemyState.Idle) {
			body.velocity = new Vector3 (0, body.velocity.y);
		}
		// A shot needs a window within each animation loop, at least 20 frames since the last
		// shot, and timeScale of exactly 1.
		if (state == EnemyState.Shooting && shootOverheat == 0 && Time.timeScale == 1) {
			AnimatorStateInfo currentState = anim.GetCurrentAnimatorStateInfo (0);
			// The fractional part is the position within the current loop, e.g. 2.1 becomes 0.1,
			// which lies inside the window.
			float repeatingFloat = currentState.normalizedTime % 1;
			if(repeatingFloat >= 0.07228045f && repeatingFloat <= 0.18070112f){
				shootOverheat = 20;
				GameObject bul = Instantiate (bullet);
				bul.transform.parent = transform.parent;
				bul.transform.position = muzzle.transform.position;
				// If the aim cannot be computed, for example because the target has no
				// PlayerController, the error is logged and the bullet removed.
				try{
					// Aims from the enemy's own position toward a point 0.45 below and 0.15 behind
					// the player's camera.
					bul.GetComponent<BulletScript> ().direction =
						(target.GetComponentInParent<PlayerController> ().cam.transform.position + Vector3.down * 0.45f + Vector3.back * 0.15f) - transform.position;
					bul.GetComponent<BulletScript> ().hurtsPlayer = true;
					shot.Play();
				}catch(System.Exception e){
					Debug.Log(e.Message);
					Destroy(bul);
				}
			}
		}
		if (shootOverheat > 0) {
			shootOverheat--;
		}
		// Only the moving states set horizontal velocity; the vertical component is kept.
		switch (state) {
		case EnemyState.MovingRight:
			body.velocity = new Vector3 (speed, body.velocity.y);
			break;
		case EnemyState.MovingLeft:
			body.velocity = new Vector3 (-speed, body.velocity.y);
			break;
		}
	}
	IEnumerator Turn180(bool wasGoingRight){
		state = EnemyState.Turning;
		body.velocity = new Vector3 (0f, 0f);
		anim.CrossFade ("Walk", 0.5f);
		float rotation = 0;
		// Turns at turnSpeed per second and trims the last step so the total is exactly 180; e.g.
		// at 170 with a delta of 20, the final step is 10.
		while(rotation < 180){
			float delta = turnSpeed * Time.deltaTime;
			rotation += delta;
			if(rotation > 180){
				delta -= (rotation - 180);
			}
			transform.Rotate(0f,delta,0f);
			yield return new WaitForEndOfFrame();
		}
		// If GetAngry fired during the turn it already set Shooting, so the state is left
		// unchanged.
		if (!isAngry) {
			state = wasGoingRight ? EnemyState.MovingLeft : EnemyState.MovingRight;
		}
	}
	void LateUpdate () {
		if (state == EnemyState.Shooting) {
			// Angles come from atan2 of the offset from target to enemy and are added to the
			// animated spine pose, with a 15-degree offset.
			float deltaX = transform.position.x - target.transform.position.x;
			float deltaY = transform.position.y - target.transform.position.y;
			if (target.transform.position.x < transform.position.x) {
				spine.transform.eulerAngles +=
					new Vector3 (Mathf.Atan2 (deltaY, deltaX) * 180 / Mathf.PI + 15, 0, -Mathf.Atan2 (deltaY, deltaX) * 180 / Mathf.PI - 15);
			} else {
				spine.transform.eulerAngles +=
					new Vector3 (Mathf.Atan2 (deltaY, deltaX) * 180 / Mathf.PI - 15, 180, Mathf.Atan2 (deltaY, deltaX) * 180 / Mathf.PI - 15);
			}
		}
	}
	IEnumerator Idle(bool wasGoingRight){
		body.velocity = Vector3.zero;
		state = EnemyState.Idle;
		anim.CrossFade ("Idle", 0.5f);
		yield return new WaitForSeconds (idleTime);
		StartCoroutine (Turn180 (wasGoingRight));
	}

	public override void GetAngry (bool angryN, GameObject player){
		body.velocity = Vector3.zero;
		isAngry = angryN;
		if (player != null) {
			target = player;
		}
		if (isAngry) {
			if(state != EnemyState.Turning){
				// A turn in progress keeps running so the rotation completes; otherwise pending
				// idle or turn coroutines are stopped.
				StopAllCoroutines ();
			}
			anim.CrossFade ("Shoot", 0.5f);
			state = EnemyState.Shooting;
		}
		if (!isAngry) {
			// Calming resumes idling, and the current facing decides which way the next turn goes.
			StartCoroutine(Idle(transform.forward.x > 0));
		}
	}
}
