/*
 * Int-backed message delivery kind: Reliable is zero, Unreliable is one.
 */
using UnityEngine;

public enum GP_RTM_MessageType : int {
	Reliable = 0,
	Unreliable = 1
}
