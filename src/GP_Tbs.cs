using UnityEngine;

/// <summary>
/// Values run opposite to the listed order. TODAY is 0, so an unset span means today, not all time.
/// </summary>
public enum GPBoardTimeSpan
{
	ALL_TIME 	= 2,
	WEEK 		= 1,
	TODAY 		= 0
}

//This indicates the type of collection of scores being requested:
public enum  GPCollectionType {
	//This represents the global leaderboard, which shows scores of all the players in the world
	GLOBAL 		= 0,
	//Represents the leaderboard that shows the scores of all connected friends of the current player
	FRIENDS 	= 1
}


/// <summary>
/// There is no zero member, so a default value of this type matches neither request kind.
/// </summary>
public enum GPGameRequestType
{ 
	TYPE_GIFT 	= 1,
	TYPE_WISH 	= 2
}

public enum GPLogLevel
{
	VERBOSE 	= 0,
	INFO 		= 1,
	WARNING 	= 2,
	ERROR 		= 3
}

public enum GPAchievementType
{
	TYPE_STANDARD 		= 0,
	TYPE_INCREMENTAL 	= 1
}

public enum GPAchievementState
{
	STATE_UNLOCKED 		= 0,
	STATE_REVEALED 		= 1,
	STATE_HIDDEN 		= 2
}

public enum GPConnectionState
{
	STATE_UNCONFIGURED 	= 0,
	STATE_DISCONNECTED 	= 1,
	STATE_CONNECTING 	= 2,
	STATE_CONNECTED 	= 3
}
