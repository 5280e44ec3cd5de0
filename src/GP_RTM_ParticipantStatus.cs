using UnityEngine;

/// <summary>
/// This class defines named constants identifying the status of a Participant.
/// A Participant may be in a state of inviting, joining, playing; or it may have declined, 
/// left, finished, or timed out.
/// </summary>
public enum GP_RTM_ParticipantStatus {
	/// <summary>
	/// A placeholder for a participant who has been given permission to join the invitation, 
	/// but has not yet been invited.
	/// </summary>
	STATUS_NOT_INVITED_YET,

	/// <summary>
	/// Participant has been invited, but hasn't responded.
	/// </summary>
	STATUS_INVITED,

	/// <summary>
	/// Participant is joined to the room.	
	/// </summary>
	STATUS_JOINED,

	/// <summary>
	/// Participant is declined the invitation.
	/// </summary>
	STATUS_DECLINED,

	/// <summary>
	/// Participant has left after joining.
	/// </summary>
	STATUS_LEFT,

	/// <summary>
	/// Participant has left the room
	/// </summary>
	STATUS_FINISHED,

	//Unresponsive status is for indicating a participant that timed out and was removed from the room.
	STATUS_UNRESPONSIVE
}
