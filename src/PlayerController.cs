/*
 * Drives a first-person player whose motion is kept in the x–y plane. Each frame, Update reads
 * mouse and keys, turns the body and camera, handles aiming, shooting, crate carrying, sitting,
 * ladders, fall damage, crushing and walking, then pins z to 0. Every HP change goes through
 * HurtPlayer, which calls Die when HP reaches zero. Die sets HP to the DEAD sentinel, after which
 * Update, HurtPlayer and Die return early. Raycast helpers decide grounding, what the camera faces
 * and which floor is below. Saws and enemy hitters feed damage in through HurtPlayer, deltaHP and
 * hurtTime.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class PlayerController : MonoBehaviour {

	public Camera cam;
	public Collider capsule;
	public Collider sitCapsule;
	public Rigidbody body;

	public MapBuilderScript map;
	public float speed;
	public float backSpeed;
	public float climbSpeed;
	public float sitSpeed;
	public float jumpPower;

	public float deltaHP;
	public float hurtTime;
	public float aimTime;
	public float aimPower;

	public bool hasKey;

	public GameObject bullet;
	public GameObject muzzle;
	public Animator armsAnim;
	public GameObject deadCamera;

	public ParticleSystem muzzleDistortion;
	public ParticleSystem smokeParticles;

	/// <summary>
	/// Half the standing capsule's height, set in Start; ground raycasts reach this far plus 0.01
	/// below the player's origin.
	/// </summary>
	private float distToGround = 0f;
	public const float distToReachCrate = 2f;

	/// <summary>
	/// HurtPlayer caps this at 100, and only Die sets it to DEAD, which is above that cap, so HP ==
	/// DEAD reliably means dead.
	/// </summary>
	private float HP = 100f;
	/// <summary>
	/// Damage per whole unit fallen beyond the two-unit grace applied on landing.
	/// </summary>
	public float hitsPerBlockFallen = 10f;
	/// <summary>
	/// Zero means no ladder is climbable; Update resets it to 0 on sitting, on standing up, and
	/// once fallcounter reaches 3.
	/// </summary>
	public int canClimbLadder = 0;
	public float fallcounter = 0f;
	/// <summary>
	/// Pitch margins in degrees, kept away from straight down (euler x 90) and straight up (euler x
	/// 270).
	/// </summary>
	public float degreesBlockedOnBottom = 45f;
	public float degreesBlockedOnTop = 10f;
	public float deadTorguePower;

	private int coins = 0;

	public const int DEAD = 1488;

	public float shootTime = 0.1f;

	private bool isSitting = false;
	/// <summary>
	/// Nothing in this class assigns sitCameraY, so it stays 0 and the camera's local y moves
	/// between 0 when sitting and 1 when standing.
	/// </summary>
	private float sitCameraY;
	private float standCameraY = 1f;

	/// <summary>
	/// Downward travel accumulated while airborne; it is turned into damage and reset on landing.
	/// </summary>
	private float distanceFallen = 0f;
	/// <summary>
	/// Walking velocity from the previous frame, used to detect starting and stopping for the Walk
	/// and Idle animations.
	/// </summary>
	private float lastVelocity;
	private bool isAiming = false;
	private bool isShooting = false;
	private bool isReading = false;
	private float idleTime = 0;
	/// <summary>
	/// Seconds until the next shot is allowed; each shot adds 0.2 and Update counts it down.
	/// </summary>
	private float shootOverheat = 0;

	public CeilingDetectorScript ceil;
	public CeilingDetectorScript rightDetector;
	public CeilingDetectorScript leftDetector;

	public AudioSource audioStep;
	public AudioSource audioShot;
	public AudioSource audioSit;
	public AudioSource audioAim;
	public AudioSource audioJump;
	public AudioSource audioPickup;
	public AudioSource audioFallDie;
	public AudioSource audioHurt1;
	public AudioSource audioHurt2;

	private float sens;

	public FlashLightScript flash;

	public bool levelFinished = false;

	public CrateScript carriedCrate;
	public LayerMask crateLayerMask;

	/// <summary>
	/// Optional object whose Rigidbody x velocity is added to walking speed, so the player keeps
	/// pace with it.
	/// </summary>
	public GameObject velocityAdjuster;

	void Start () {

		//Den Abstand vom Boden
		distToGround = capsule.bounds.extents.y;

		//Die Deckabstandserkennungen vorbereiten
		ceil.isTop = true;

		//Maus einschließen (Wichtig sehr für das Block-dreh-detection)
		Screen.lockCursor = true;

		cam.GetComponent<PlayerCameraScript>().mapLight = map.mapLight;

		audioStep.pitch = 2;

		float vol = map.levels.mls.volume;

		audioStep.volume = vol;
		audioSit.volume = vol;
		audioShot.volume = vol;
		audioAim.volume = vol;
		audioJump.volume = vol;
		audioPickup.volume = vol;
		audioFallDie.volume = vol;
		audioHurt1.volume = vol;
		audioHurt2.volume = vol;

		sens = map.levels.mls.sensitivity;

		// All nine sources take the loader's volume and are stopped after setup, so none of them
		// plays when the level loads.
		audioShot.Stop();
		audioStep.Stop();
		audioSit.Stop();
		audioAim.Stop();
		audioJump.Stop();
		audioPickup.Stop();
		audioFallDie.Stop();
		audioHurt1.Stop();
		audioHurt2.Stop();

		map.gotKey(false);
	}
	
	void Update () {
		// Once dead or finished, only the step sound is stopped; no input, movement or damage is
		// processed.
		if(HP == DEAD || levelFinished == true) {
			if(audioStep.isPlaying) {
				audioStep.Stop();
			}

			return;
		}

		//Kamera steuern
		transform.Rotate(new Vector3(0, Input.GetAxis("Mouse X") * (0.5f + sens)));
		cam.transform.Rotate(new Vector3(-Input.GetAxis ("Mouse Y") * (0.5f + sens), 0, 0));


		// With degreesBlockedOnBottom 45, any pitch between 45 and 135 snaps to 45; with
		// degreesBlockedOnTop 10, any pitch between 260 and 280 snaps to 280.
		if(cam.transform.eulerAngles.x > 90 - degreesBlockedOnBottom && cam.transform.eulerAngles.x < 90 + degreesBlockedOnBottom) {
			//Block dreh detection Bottom
			cam.transform.eulerAngles = new Vector3(90 - degreesBlockedOnBottom, cam.transform.eulerAngles.y, 0);
		}
		if(cam.transform.eulerAngles.x > 270 - degreesBlockedOnTop && cam.transform.eulerAngles.x < 270 + degreesBlockedOnTop) {
			//Block dreh detection Top
			cam.transform.eulerAngles = new Vector3(270 + degreesBlockedOnTop, cam.transform.eulerAngles.y, 0);
		}
		// Rebuilding the angles from two components sets roll to 0, which discards any z rotation
		// that built up.
		cam.transform.eulerAngles = new Vector3(cam.transform.eulerAngles.x, cam.transform.eulerAngles.y);

		//Nicht außerhalb der Map sterben
		if(HP != DEAD) {
			// Leaving the map source's width and height plus a one-unit margin kills the player.
			if(transform.position.x < -1 || transform.position.y < -1 || transform.position.x > map.source.width + 1 || transform.position.y > map.source.height + 1) {
				Die("out of bounds");
			
			}
		}

		//Nicht flippen
		rightDetector.transform.parent.localEulerAngles = transform.localEulerAngles * -1;


		//Heal-cheatcode
		if(Input.GetKey(KeyCode.T) && Input.GetKey(KeyCode.I) && Input.GetKey(KeyCode.A) && Input.GetKey(KeyCode.S)) {
			// Damage of -DEAD heals far past the cap, and HurtPlayer then clamps HP to 100.
			HurtPlayer(-DEAD, "cheat heal");
		}

		if(deltaHP != 0) {
			// Saws lower deltaHP, so -deltaHP * deltaTime is positive damage; with deltaHP at -30
			// and 60 fps, each frame deals 0.5.
			HurtPlayer(-deltaHP * Time.deltaTime, "deltaDamage");
		}

		// E picks up a crate the player is looking at only when none is carried; while carrying,
		// looking away or pressing E again releases it.
		if(IsLookingAtCrate() != null && carriedCrate == null && Input.GetKeyDown(KeyCode.E)) {
			IsLookingAtCrate().GetComponent<CrateScript>().StartCarry(this);
		} else if(carriedCrate != null) {
			if(IsLookingAtCrate()==null || Input.GetKeyDown(KeyCode.E)) {
				carriedCrate.StopCarry();
			}
		}



		// Holding the right button enters aim, using AimShoot if already firing; releasing it
		// returns to Shoot or Idle, and audioAim plays on both edges.
		if(Input.GetMouseButton(1) && !isAiming && isShooting) {
			isAiming = true;
			audioAim.Play();
			armsAnim.CrossFade("AimShoot", 0.1f);
		} else if(Input.GetMouseButton(1) && !isAiming) {
			//Wenn rechte Taste gedrückt wird
			isAiming = true;
			audioAim.Play();
			armsAnim.CrossFade("Aim", 0.1f);
		} else if(isAiming && !Input.GetMouseButton(1)) {
			//Aim beenden
			isAiming = false;
			audioAim.Play();

			if(isShooting) {
				armsAnim.CrossFade("Shoot", 5f);
			} else {
				armsAnim.CrossFade("Idle", 0.5f);
			}
		}

		//Zoomt
		if(isAiming && cam.fieldOfView > aimPower) {
			// The field of view narrows toward aimPower while aiming and widens twice as fast when
			// not aiming, then is clamped to between aimPower and 60.
			cam.fieldOfView -= aimTime * Time.deltaTime;
		}

		if(!isAiming && cam.fieldOfView < 60) {
			cam.fieldOfView += aimTime * Time.deltaTime * 2;
		}

		if(cam.fieldOfView > 60) {
			cam.fieldOfView = 60;
		}

		if(cam.fieldOfView < aimPower) {
			cam.fieldOfView = aimPower;
		}

		// After 5 seconds continuously in Idle, the Checkup animation plays and the timer
		// restarts.
		if(armsAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle") == true) {
			idleTime += Time.deltaTime;
		} else {
			idleTime = 0;
		}

		if(idleTime >= 5) {
			idleTime = 0;
			armsAnim.CrossFade("Checkup", 0.5f);
		}

		// isShooting follows the left mouse button, and the animation chosen depends on whether
		// the player is aiming.
		if(Input.GetMouseButton(0) && !isAiming && !isShooting) {
			armsAnim.CrossFade("Shoot", 0.1f);
			isShooting = true;
		} else if(Input.GetMouseButton(0) && isAiming && !isShooting) {
			armsAnim.CrossFade("AimShoot", 0.1f);
			isShooting = true;
		} else if(!Input.GetMouseButton(0) && !isAiming && isShooting) {
			armsAnim.CrossFade("Idle", 0.5f);
			isShooting = false;
		} else if(!Input.GetMouseButton(0) && isAiming && isShooting) {
			isShooting = false;
			armsAnim.CrossFade("AimIdle", 0.1f);
		}

		// Each shot adds 0.2 s to shootOverheat, which limits firing to about five shots a second;
		// nothing fires while timeScale isn't 1.
		if(isShooting && shootOverheat <= 0 && Time.timeScale == 1) { //Wenn der Spieler schießt
			shootOverheat += 0.2f;

			if(carriedCrate==null) {
				//Wend die schießendungszugung auch der map
				map.cross.PlayerShot();
			
				//Spielt den Schussklang ab
				audioShot.Play();

				//Erstellt die Kugel
				GameObject bul = Instantiate(bullet);
				bul.transform.parent = transform.parent; //Bewegt die Kugel gleich mit der map mit
				bul.transform.position = muzzle.transform.position; //Damit die Kugel aus der Waffe spawnt

				//Die schwankungszugung (total random)
				float shakeDeterm = (map.cross.shootOffset / 200) / (isAiming?2:1);
				float xOffset = Random.Range(-shakeDeterm, shakeDeterm);
				float yOffset = Random.Range(-shakeDeterm, shakeDeterm);
				float zOffset = Random.Range(-shakeDeterm, shakeDeterm);

				bul.GetComponent<BulletScript>().direction = cam.transform.forward + new Vector3(xOffset, yOffset, zOffset); //Damit die Kugel richtig fliegt
				bul.GetComponent<BulletScript>().hurtsPlayer = false;


				//Die effekte
				muzzleDistortion.Play();
				smokeParticles.Play();
			} else {
				// While a crate is carried, firing thrusts the crate instead of spawning a bullet.
				carriedCrate.Thrust();
			}
		}
		if(shootOverheat > 0) {
			shootOverheat -= Time.deltaTime;
		}

		if(!isShooting) {
			smokeParticles.Stop();
		}



		// Sitting requires being grounded and not facing a climbable ladder; it lowers the ceiling
		// and side detectors and swaps in the sitting collider.
		if(Input.GetAxis("Sit") > 0 && IsGrounded() == true && isSitting == false) { //Wenn sich hingesetzt wird aber auf dem Boden steht
			//Spieler nicht auf Leiter aus Verseghen setzen
			if(canClimbLadder == 0 || IsLookingAtLadder()==false) {
				//Bewegt die Detektoren nach unten
				isSitting = true;
				ceil.gameObject.transform.Translate(Vector3.down);
				rightDetector.transform.parent.Translate(Vector3.down * 0.5f);
				rightDetector.transform.parent.localScale = new Vector3(1, 1, 1);

				canClimbLadder = 0;
				audioSit.Play();
				capsule.gameObject.SetActive(false);
				sitCapsule.gameObject.SetActive(true);
			}
		} else if(ceil.hasCeiling == 0 && Input.GetAxis("Sit") <= 0 && isSitting == true) {
			//Bewegt die Detektoren nach oben
			ceil.gameObject.transform.Translate(Vector3.up);
			// Standing up happens only when the ceiling detector reports no ceiling, so the player
			// stays crouched under low blocks; these moves undo the sitting step exactly.
			rightDetector.transform.parent.Translate(Vector3.up * 0.5f);
			rightDetector.transform.parent.localScale = new Vector3(1, 3, 1);

			isSitting = false;
			canClimbLadder = 0;
			audioSit.Play();
			capsule.gameObject.SetActive(true);
			sitCapsule.gameObject.SetActive(false);
		}

		if(isSitting == true) {
			if(cam.transform.localPosition.y > sitCameraY) {
				cam.transform.localPosition = new Vector3(0, cam.transform.localPosition.y - 1 * Time.deltaTime * sitSpeed, 0); 
			}
		}
		if(isSitting == false) {
			if(cam.transform.localPosition.y < standCameraY) {
				cam.transform.localPosition = new Vector3(0, cam.transform.localPosition.y + 1 * Time.deltaTime * sitSpeed, 0); 
			}
		}

		// The camera eases at sitSpeed units per second, and these clamps stop a long frame from
		// overshooting either height.
		if(cam.transform.localPosition.y > standCameraY) {
			cam.transform.localPosition = new Vector3(0, standCameraY, 0); 
		}
		if(cam.transform.localPosition.y < sitCameraY) {
			cam.transform.localPosition = new Vector3(0, sitCameraY, 0); 
		}

		//Blickrichtung
		float cams = cam.transform.forward.z;
		float camx = cam.transform.forward.x;



		//Sturz anfang
		if(IsGrounded() == false) {
			// Fall distance grows only while descending and not climbing; for example, falling at
			// 10 units/s for 0.5 s adds 5.
			if(canClimbLadder == 0 || (canClimbLadder > 0 && IsLookingAtLadder()==false)) {
				if(body.velocity.y < 0) {
					distanceFallen -= body.velocity.y * Time.deltaTime;
				}
			}
		}
		//Sturz ende
		//Sturz Check
		if(IsGrounded() == true || body.velocity.y == 0 || (canClimbLadder > 0 && IsLookingAtLadder() == true)) {
			if(distanceFallen > 0) {
				// The first two units are free and fractions are dropped, so 4.7 becomes 2 and
				// deals 2 * hitsPerBlockFallen. Any fall under 3 units resets without damage and
				// returns, which skips the rest of this frame's Update.
				distanceFallen = Mathf.Floor(distanceFallen) - 2;

				if(distanceFallen < 1) {
					distanceFallen = 0;
					return;
				} else {
					if(distanceFallen * hitsPerBlockFallen > HP) {
						// The death sound plays first when this fall damage will exceed the
						// remaining HP.
						audioFallDie.Play();
					}
					HurtPlayer(distanceFallen * hitsPerBlockFallen, "from fall");
				}

				distanceFallen = 0;
			}
		}
		//Boden Block check
		if(ceil.killPlayer==true || (IsGrounded() == true && ceil.hasCeiling > 0 && GetFloor().name == "ShiftBlock(Clone)")) {
			//Falls eine Sterel an der decke ist und er auf dem boden auf einem shift block ist
			audioFallDie.Play();
			Die("squished by block");
		} else if(rightDetector.hasCeiling > 0 && leftDetector.killPlayer==true || rightDetector.killPlayer == true && leftDetector.hasCeiling > 0) {
			audioFallDie.Play();
			Die("squished by block");
		}
		//Schild lesen
		if(IsLookingAtSign()==true && Input.GetKeyDown(KeyCode.E)) {
			StartCoroutine(ReadSign());
		}

		// While hurtTime is positive, jump, ladder and walk input are skipped so knockback
		// velocity isn't overwritten; the timer counts down to 0.
		if(hurtTime == 0) {
			if (Input.GetAxis ("Jump") > 0 && IsGrounded () == true && isSitting == false) {
				// A jump replaces the vertical velocity, keeps x and drops z.
				body.velocity = new Vector3 (body.velocity.x, jumpPower);

				audioJump.Play ();
			}

			//Leiter
			if (IsGrounded () == false && IsLookingAtLadder () == true && canClimbLadder > 0) { //Falls gerade steigt
				// Hanging on a ladder in mid-air disables gravity and stops the body; gravity
				// returns once canClimbLadder is 0.
				body.useGravity = false;
				body.velocity = new Vector3 ();
			}

			if (canClimbLadder == 0) {
				body.useGravity = true;
			}

			if (IsLookingAtLadder () == true && canClimbLadder > 0) {
				// Forward climbs up when the camera looks up and down when it looks down, backward
				// does the opposite, and no input holds the current height.
				if (Input.GetAxis ("Movement") > 0) { //Steigt
					if (cam.transform.forward.y > 0) {
						body.velocity = new Vector3 (body.velocity.x, climbSpeed);
					} else {
						body.velocity = new Vector3 (body.velocity.x, -climbSpeed);
					}

					// Horizontal drift on the ladder follows the camera's forward x at backSpeed.
					body.velocity = new Vector3 (backSpeed * cam.transform.forward.x, body.velocity.y);
				} else if (Input.GetAxis ("Movement") < 0) { //Steigt
					if (cam.transform.forward.y > 0) {
						body.velocity = new Vector3 (body.velocity.x, -climbSpeed);
					} else {
						body.velocity = new Vector3 (body.velocity.x, climbSpeed);
					}

					body.velocity = new Vector3 (backSpeed * cam.transform.forward.x, body.velocity.y);
				} else {
					body.velocity = new Vector3 (body.velocity.x, 0);
				}

				if (Input.GetAxis ("SideMovement") > 0) { //Steigt
					// Strafing on a ladder overrides x with half of backSpeed.
					body.velocity = new Vector3 (backSpeed / 2, body.velocity.y);
				}

				if (Input.GetAxis ("SideMovement") < 0) { //Steigt
					body.velocity = new Vector3 (-backSpeed / 2, body.velocity.y);
				}
			} else {
				//Wird weißgemacht
				float vel = 0;

				// Walking adds up the forward, back and strafe contributions; speed 6 with camx
				// 0.5 gives 3 going forward. Strafing uses the forward z component instead.
				if (Input.GetAxis ("Movement") > 0) {
					vel += speed * camx;
				}

				if (Input.GetAxis ("Movement") < 0) {
					vel += -backSpeed * camx;
				}

				if (Input.GetAxis ("SideMovement") > 0) {
					vel += backSpeed * cams;
				}

				if (Input.GetAxis ("SideMovement") < 0) {
					vel += -backSpeed * cams;
				}

				if (isSitting == true) {
					vel *= 0.5f;
				}

				// Steps start only when moving, grounded and unpaused, and they are paused again
				// when standing still or airborne.
				if (vel != 0 && audioStep.isPlaying == false && IsGrounded () == true && Time.timeScale == 1) {
					if (canClimbLadder != 0 || IsLookingAtLadder () == false) {
						audioStep.Play ();
					}
				}

				if (vel == 0 || IsGrounded () == false || HP == DEAD) {
					//Angehalten
					audioStep.Pause ();
				}

				if (velocityAdjuster != null) {
					vel += velocityAdjuster.GetComponent<Rigidbody> ().velocity.x;
				}

				body.velocity = new Vector3 (vel, body.velocity.y);
				//Falls oben auf der Leiter aber runterschaut --> runterfallen
				if (canClimbLadder > 0) {
					// While a ladder is climbable but not being climbed, fallcounter grows; at 3
					// seconds climbing is disabled and gravity returns.
					fallcounter += Time.deltaTime;
				}

				if (fallcounter >= 3) {
					canClimbLadder = 0;
				}

				//Animation
				if (isAiming == false && isShooting == false) {
					// Walk and Idle switch only on the frame where velocity changes to or from
					// zero, and never while aiming or shooting.
					if (lastVelocity == 0 && vel != 0) {
						armsAnim.CrossFade ("Walk", 0.5f);
					} else if (lastVelocity != 0 && vel == 0) {
						armsAnim.CrossFade ("Idle", 0.5f);
					}
				}

				lastVelocity = vel;
			}
		} else { //Wenn HP-wegzug stattfindet
			hurtTime -= Time.deltaTime;
		}

		if(hurtTime < 0) {
			hurtTime = 0;
		}


		//Z-Wegzug auf 0 setzen
		transform.position = new Vector3(transform.position.x, transform.position.y, 0);
	}

	/// <summary>
	/// isReading makes the crate and sign raycasts return nothing, so their StopAllCoroutines calls
	/// can't cut this message short. The text is picked by the current level index and shown for 5
	/// seconds.
	/// </summary>
	IEnumerator ReadSign() {
		print("START READING");
		isReading = true;

		string text = map.levels.texts[map.currentLevel];
		yield return StartCoroutine(map.ShowMessage(text, 5));

		isReading = false;
		print("END READING");

	}
	//Guckt ob der Spieler unten ist
	bool IsGrounded() {
		// Casts downward from the origin to just past the capsule's bottom, ignoring layer 14;
		// only hits tagged floor or saw count as ground.
		RaycastHit hit;
		LayerMask mask = ~(1 << 14);
		bool hasHit =  Physics.Raycast(transform.position, -Vector3.up, out hit, distToGround + 0.01f, mask); //nicht Spieler
		try {
			// Jumping while standing on a saw deals half its singleHit on every check, and the
			// catch ignores a hit that has no SawMovementScript.
			if (hasHit && hit.transform.tag == "saw" && Input.GetAxis("Jump") > 0) {
				HurtPlayer(hit.transform.GetComponent<SawMovementScript>().singleHit / 2, "fall");
			}
		} catch (System.Exception) {}

		return hasHit && (hit.transform.tag == "floor" || hit.transform.tag == "saw"); //Wenn trozdem ein hit stattfindet
	}
	//Gibt den Boden aus auf dem der Spieler ist
	GameObject GetFloor() {
		// Uses the same ray as IsGrounded but returns the object that was hit.
		RaycastHit hit;
		Physics.Raycast(transform.position, -Vector3.up, out hit, distToGround + 0.01f, ~(1 << 14)); //nicht Spieler

		return hit.collider.gameObject;
	}
	//Gibt alles Aus was angeguckt wird
	GameObject IsLookingAtCrate() {
		if(isReading == true) {
			return null;
		}

		RaycastHit hit;
		// Any hit on crateLayerMask within 4 units stops this script's coroutines and shows a 0.1
		// s prompt, even if the object isn't a crate; only objects whose name contains Crate are
		// returned.
		bool look = Physics.Raycast(cam.transform.position, cam.transform.forward, out hit, 4, crateLayerMask);

		if(look == false) {
			return null;
		}

		StopAllCoroutines();

		if(carriedCrate == null) {
			StartCoroutine(map.ShowMessage("Press E to use gravity gun.", 0.1f));
		} else {
			StartCoroutine(map.ShowMessage("Press E to release gravity gun.", 0.1f));
		}


		if(hit.collider.gameObject.name.Contains("Crate")) {
			return hit.collider.gameObject;
		} else {
			return null;
		}
	}
	//Guckt ob angeguckt wird
	bool IsLookingAtSign() {
		if(isReading == true) {
			return false;
		}

		RaycastHit hit;
		bool look = Physics.Raycast(cam.transform.position, cam.transform.forward, out hit, 4, crateLayerMask);

		if(look == false) {
			return false;
		}

		// A sign is recognised by its collider's parent name containing Sign.
		if(hit.collider.transform.parent.gameObject.name.Contains("Sign")) {
			StopAllCoroutines();
			StartCoroutine(map.ShowMessage("Press E to read the inscription.", 0.1f));
			return true;
		}

		return false;
	}
	//Guckt ob angeguckt wird
	bool IsLookingAtLadder() {
		// This is a view test with no raycast: the camera faces mostly along +z with forward x
		// under 0.25, and the player isn't pressing backward while grounded. Callers also check
		// canClimbLadder.
		if(cam.transform.forward.x < 0.25f && cam.transform.forward.z > 0 && (Input.GetAxis("Movement") >= 0 || !IsGrounded())) {
			return true;
		}

		return false;
	}

	//Designed um vorsichtig mit den HP umzugehen
	public void Die(string reason) {
		// This guard keeps Die from running twice or after the level is finished.
		if(HP == DEAD || levelFinished == true) {
			return;
		}

		map.HPText.text = "Cubic world has won!";
		HP = DEAD;
		print("I died from " + reason);

		//Todes-Bildschirm
		StartCoroutine(map.hurtImage.Die());

		//Erschafft eine falling kamera
		GameObject cam_ = Instantiate(deadCamera);
		cam_.transform.parent = transform;
		cam_.transform.localPosition = new Vector3(0, 1, 0);
		cam_.transform.eulerAngles = new Vector3(0, 90, 0);
		cam_.GetComponent<Rigidbody>().AddTorque(new Vector3(Random.Range(-deadTorguePower, deadTorguePower), Random.Range(-deadTorguePower, deadTorguePower), Random.Range(-deadTorguePower, deadTorguePower)));
		cam_.GetComponent<Rigidbody>().velocity = body.velocity;

		//Destroy Camera
		Destroy(cam.gameObject.GetComponentInChildren<Camera>().gameObject);

		map.Respawn();
	}

	//Wird ausgefürt wenn eine Münze aufgehoben wird
	public void AddCoin() {
		coins++;

		map.coinsText.text = "Coins: " + coins + "/" + map.amountOfCoins;
	}
	public int GetCoins() {
		return coins;
	}

	public void HurtPlayer(float damage, string reason) {
		if(HP == DEAD || levelFinished == true) {
			return;
		}

		print("I got hurt from " + reason);
		// Negative damage heals. HP is capped at 100 but has no lower limit, so it can go below 0
		// before Die is called.
		HP -= damage;
		if(HP > 100) {
			HP = 100;
		}

		map.HPText.text = "HP: " + Mathf.Ceil(HP);

		// Only hits above 5 show the hurt image and play one of the two hurt sounds at random, so
		// small per-frame saw damage stays silent.
		if(damage > 5) {
			map.hurtImage.StartHit(damage, this);

			if(Random.Range(0, 2) == 0) {
				audioHurt1.Play();
			} else {
				audioHurt2.Play();
			}
		}

		// For example, HP 30 hit for 40 becomes -10, and Die is called with the same reason.
		if(HP <= 0) {
			Die(reason);
		}
	}

	public float GetHP() {
		return HP;
	}
}
