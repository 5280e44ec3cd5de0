/*
 * Gender values numbered Female 0, Male 1, Unknown 2, unlike AdGender's order.
 */
using UnityEngine;

public enum GoogleGenger
{
	Unknown = 2,
	Male = 1,
	Female = 0
}
