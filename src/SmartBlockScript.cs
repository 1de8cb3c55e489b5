/*
 * Selects a block prefab from neighbour flags and silences the movement sound at start.
 */
using UnityEngine;

public class SmartBlockScript : MonoBehaviour {
	public GameObject endBlock;
	public GameObject midBlockH;
	public GameObject midBlockV;
	public AudioSource movBlock;
	void Start () {
		movBlock.Stop ();
	}
	public GameObject ChooseBlock(bool left, bool right, bool top, bool bot){
		if (right && left && !top && !bot) {
			return midBlockH;
		}
		if(!right && !left && top && bot){
			return midBlockV;
		}
		// With all four neighbours the vertical piece is used; any other mix gets the end piece.
		if(right && left && top && bot){
			return midBlockV;
		}
		return endBlock;
	}

}
