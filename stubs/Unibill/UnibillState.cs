// Stand-in for the billing plug-in's UnibillState (Unibill): how the biller got ready.

public enum UnibillState
{
	SUCCESS,
	CRITICAL_ERROR
}
