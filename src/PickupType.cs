/*
 * Kinds of item a player can collect: coin, health or key.
 */
using UnityEngine;

public enum PickupType {
	Coin,
	HP,
	Key
}
