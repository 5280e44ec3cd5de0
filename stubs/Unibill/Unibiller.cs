// Stand-in for the billing plug-in's Unibiller (Unibill): no store is reached and nothing is ever paid; every purchase is cancelled.
using System;

public static class Unibiller
{
	public static event Action<UnibillState>		onBillerReady;
	public static event Action<bool>				onTransactionsRestored;
	public static event Action<PurchasableItem>		onPurchaseCancelled;
	public static event Action<PurchasableItem>		onPurchaseFailed;
	public static event Action<PurchaseEvent>		onPurchaseCompleteEvent;

	/// <summary>The three gem packs, in the order of the buy buttons (buy30, buy45, buy60).</summary>
	public static readonly PurchasableItem[]	AllPurchasableItems	=
	{
		new PurchasableItem("gems20", "20 gems"),
		new PurchasableItem("gems45", "45 gems"),
		new PurchasableItem("gems100", "100 gems")
	};

	public static bool	Initialised	{ get; private set; }

	private static string	completeNextForTest;

	/// <summary>Reports ready at once.</summary>
	public static void Initialise()
	{
		Initialised	= true;
		if(onBillerReady != null)
		{
			onBillerReady(UnibillState.SUCCESS);
		}
	}

	/// <summary>
	/// Answers at once: cancelled (failed before Initialise). Only a purchase armed by
	/// CompleteNextPurchaseForTest completes.
	/// </summary>
	public static void initiatePurchase(PurchasableItem item, string developerPayload)
	{
		if(!Initialised)
		{
			if(onPurchaseFailed != null)
			{
				onPurchaseFailed(item);
			}
			return;
		}
		if(completeNextForTest != null && completeNextForTest == item.Id)
		{
			completeNextForTest	= null;
			item.purchaseCount++;
			if(onPurchaseCompleteEvent != null)
			{
				onPurchaseCompleteEvent(new PurchaseEvent(item));
			}
			return;
		}
		if(onPurchaseCancelled != null)
		{
			onPurchaseCancelled(item);
		}
	}

	public static int GetPurchaseCount(PurchasableItem item)
	{
		return item.purchaseCount;
	}

	/// <summary>
	/// TEST ONLY: the next initiatePurchase of the item with this id completes instead of being
	/// cancelled (null disarms). Internal: only the test assembly sees it; the game, the host,
	/// settings and the start never do.
	/// </summary>
	internal static void CompleteNextPurchaseForTest(string id)
	{
		completeNextForTest	= id;
	}
}
