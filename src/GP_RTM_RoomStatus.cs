using UnityEngine;

/// <summary>
/// Current changes room's state.
/// </summary>
public enum GP_RTM_RoomStatus {
	/// <summary>
	///  Built-in constant indicating the default room type. Other values depend on the game configuration.
	/// </summary>
	ROOM_VARIANT_DEFAULT = -1, 

	/// <summary>
	///  Room is waiting for people to be invited to join.
	/// </summary>
	ROOM_STATUS_INVITING = 0,

	/// <summary>
	/// Room is trying to find other players to fill in the room.
	/// </summary>
	ROOM_STATUS_AUTO_MATCHING = 1,

	/// <summary>
	/// Received connection confirmation from at least one other participant.
	/// </summary>
	ROOM_STATUS_CONNECTING = 2,

	/// <summary>
	/// Room is all set.
	/// </summary>
	ROOM_STATUS_ACTIVE = 3,
}
