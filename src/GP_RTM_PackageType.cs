/*
 * Int-backed package kind mirroring the message type: RELIABLE 0, UNRELIABLE 1.
 */
using UnityEngine;

public enum GP_RTM_PackageType : int {
	RELIABLE = 0,
	UNRELIABLE = 1
}
