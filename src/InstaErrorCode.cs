using UnityEngine;

public enum InstaErrorCode
{
	/// <summary>
	/// NO_APPLICATION_INSTALLED is 0 and so the default value.
	/// </summary>
	NO_APPLICATION_INSTALLED,
	USER_CANCELLED,
	SYSTEM_VERSION_ERROR, // The consumer does not have a required system version
	INTERNAL_EXCEPTION
}
