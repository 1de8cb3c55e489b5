/*
 * Base class holding a wait time, an independence flag and an overridable one-second MoveUpAndDown
 * coroutine.
 */
using UnityEngine;
using System.Collections;

public class MovementScript : MonoBehaviour {
	public float waitTime;
	public bool independent;


	//Dummy zugügung
	public virtual IEnumerator MoveUpAndDown() {
		yield return new WaitForSeconds(1);
	}
}
