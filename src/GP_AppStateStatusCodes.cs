using UnityEngine;

/// <summary>
/// This class defines named constants for status codes returned by the methods in the AppState API.
/// For more information, see https://developers.google.com/games/services/common/status-codes.
/// </summary>
public enum GP_AppStateStatusCodes
{
	/// <summary>
	/// Only 0 is success, though code 3 can still come back with cached data.
	/// </summary>
	STATUS_OK = 0,				//	The operation finished successfully.
	STATUS_INTERNAL_ERROR = 1,				//	An internal error occurred.
	STATUS_CLIENT_RECONNECT_REQUIRED = 2, 	//	The Google API client is temporarily not connected. Try again later.
	STATUS_NETWORK_ERROR_STALE_DATA = 3, 	//	A network error prevented updated cloud data from being retrieved, but some data could still be returned from a local device cache.
	STATUS_NETWORK_ERROR_NO_DATA = 4, 	//	A network error prevented the requested operation from completing.
	STATUS_NETWORK_ERROR_OPERATION_DEFERRED = 5, 	//	A network error prevented the requested operation from completing. The request was saved and will be submitted automatically once the network is available.
	STATUS_NETWORK_ERROR_OPERATION_FAILED = 6, 	// A network error prevented the request from succeeding.	
	STATUS_DEVELOPER_ERROR = 7, 	//	The application is misconfigured.
	/// <summary>
	/// Numbers jump from 7 to 14, and write and key failures start at 2000. Compare against these
	/// exact values, not by order.
	/// </summary>
	STATUS_INTERRUPTED = 14, 	//	The Google API client failed to connect.
	STATUS_TIMEOUT = 15, 	//	The Google API client timed out while trying to connect.
	STATUS_WRITE_OUT_OF_DATE_VERSION = 2000, 	//	An operation failed because it was using an outdated version.
	STATUS_WRITE_SIZE_EXCEEDED = 2001, 	//	An operation failed because it specified too many bytes of data.
	STATUS_STATE_KEY_NOT_FOUND = 2002, 	//	An operation failed because it specified an invalid state key.
	STATUS_STATE_KEY_LIMIT_EXCEEDED = 2003 		// An operation failed because all state keys are already in use.
}
