/*
 * Distinguishes the two crate kinds, a plain crate and TNT.
 */
using UnityEngine;

public enum CrateType {
	Normal,
	TNT
}
