/*
 * Enemy behaviour states that ShooterEnemyScript moves between each frame.
 */
using UnityEngine;

public enum EnemyState {
	MovingRight,
	MovingLeft,
	Turning,
	Shooting,
	Idle
}
