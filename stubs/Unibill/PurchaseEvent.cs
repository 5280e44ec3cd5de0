// Stand-in for the billing plug-in's PurchaseEvent (Unibill): what a completed purchase reports.

public class PurchaseEvent
{
	public PurchasableItem	PurchasedItem;

	public PurchaseEvent(PurchasableItem purchasedItem)
	{
		PurchasedItem	= purchasedItem;
	}
}
