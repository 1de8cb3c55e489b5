/*
 * Progress state of a level, from locked through finished to starred.
 */
using UnityEngine;

public enum LevelState {
	Locked,
	Open,
	Finished,
	Starred
}
