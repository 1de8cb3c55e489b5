/*
 * Drives a block that slides along one axis at a constant speed, sized by width and height. Start
 * offsets and scales the object, tiles its face textures and starts the velocity, which Update
 * then reapplies every frame. Hitting a floor-tagged object, or a saw-tagged object that has a
 * CrateScript (which takes a hit), reverses the speed, snaps the block to the half-unit grid and
 * ignores further hits for 0.1 seconds.
 */
using UnityEngine;
using System.Collections;

public class ShiftBlockScript : MonoBehaviour {
	public Rigidbody body;
	public GameObject tripleSide;
	public GameObject singleSide, singleSide2;
	public bool isHoriznotal;
	public int width;
	public int height;
	public float speed;
	public AudioSource sound;
	private bool canCollide = true;

	void Start(){
		// The integer division keeps one edge on the grid; for width 3 and height 4 the shift is
		// (-1 + 0, 2 - 0.5) = (-1, 1.5).
		transform.Translate (new Vector3 (-width / 2 + (width % 2 == 0 ? 0.5f : 0f), height / 2 - (height % 2 == 0 ? 0.5f : 0f)));
		transform.localScale = new Vector3 (width, height, 1);
		singleSide.GetComponent<MeshRenderer> ().material.mainTextureScale = new Vector2 (1, height);
		singleSide2.GetComponent<MeshRenderer> ().material.mainTextureScale = new Vector2 (1, height);
		tripleSide.GetComponent<MeshRenderer> ().material.mainTextureScale = new Vector2 (width, height);
		SetSpeed ();
		sound.Play ();
	}
	void Update(){
		SetSpeed ();
	}
	void SetSpeed(){
		if (isHoriznotal) {
			body.velocity = new Vector3 (speed, 0f);
		} else {
			body.velocity = new Vector3 (0f, speed);
		}
	}

	void OnCollisionEnter(Collision collision){
		if(canCollide && collision.gameObject.tag == "floor"){
			speed *= -1;
			SetSpeed ();
			StartCoroutine (ReboundTime ());
			// Doubling, rounding and halving snaps to the nearest 0.5, e.g. x 2.27 becomes 4.54,
			// then 5, then 2.5.
			body.position = new Vector3 (Mathf.Round (transform.position.x * 2) / 2, Mathf.Round (transform.position.y * 2) / 2);
		}
		if(canCollide && collision.gameObject.tag == "saw" && collision.gameObject.GetComponent<CrateScript>() != null){
			collision.gameObject.GetComponent<CrateScript> ().GetHit ();
			speed *= -1;
			SetSpeed ();
			StartCoroutine (ReboundTime ());
			body.position = new Vector3 (Mathf.Round (transform.position.x * 2) / 2, Mathf.Round (transform.position.y * 2) / 2);
		}
	}
	IEnumerator ReboundTime(){
		// Without this pause the block could reverse again while still touching the same object.
		canCollide = false;
		yield return new WaitForSeconds (0.1f);
		canCollide = true;
	}
}
