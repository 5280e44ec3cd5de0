using UnityEngine;

public class BuyUtil : MonoBehaviour {
	/// <summary>
	/// 0 means success. The shown code reports 1 for init errors, cancels and failures.
	/// </summary>
	public delegate void Event_f(int _err_type);	// type of buy event

	Event_f OnInitEvent;
	Event_f OnBuyEvent;	// event on buy

	void LogOutput(string _text, string _separator="\n")
	{
	}

	void OnEnable() {
	}

	void OnDisable() {
	}

	/// <summary>
	/// Unibiller events are static, so OnDestroy removes each handler added here. Without that, a
	/// destroyed component would still be called.
	/// </summary>
	void Start () {
		// Set the method to call when the biller's ready
		Unibiller.onBillerReady += onBillerReady;

		// Set the method to call when transactions were restored
		Unibiller.onTransactionsRestored += onTransactionsRestored;

		// Set the method to call when a purchase is cancelled
		Unibiller.onPurchaseCancelled += onPurchasedCancelled;

		// Set the method to call when a purchase failes
		Unibiller.onPurchaseFailed += onPurchasedFailed;

		// Set the method to call when a purchase is completed
		Unibiller.onPurchaseCompleteEvent += onPurchasedComplete;
	}

	void OnDestroy() {
		// Set the method to call when the biller's ready
		Unibiller.onBillerReady -= onBillerReady;

		// Set the method to call when transactions were restored
		Unibiller.onTransactionsRestored -= onTransactionsRestored;

		// Set the method to call when a purchase is cancelled
		Unibiller.onPurchaseCancelled -= onPurchasedCancelled;

		// Set the method to call when a purchase failes
		Unibiller.onPurchaseFailed -= onPurchasedFailed;

		// Set the method to call when a purchase is completed
		Unibiller.onPurchaseCompleteEvent -= onPurchasedComplete;
	}

	void Update () {
	}

	/// <summary>
	/// _item_num indexes Unibiller.AllPurchasableItems and must be within its range. If billing is
	/// not initialised, the call waits for onBillerReady and then retries itself.
	/// </summary>
	public void tryBuyItem(int _item_num, Event_f _onBuy=null){
		LogOutput("tryBuyItem int " + _item_num + " / " + Unibiller.Initialised);
		if (Unibiller.Initialised == false) {

			// It is assigned null first so the lambda can refer to itself and unsubscribe after
			// one run.
			Event_f _init_event = null;
			_init_event = (int _err_type) => {
				LogOutput("_init_event " + _err_type);
				if (_err_type == 0)
					tryBuyItem(_item_num, _onBuy);
				else if (_onBuy!=null) _onBuy(1);
				OnInitEvent -= _init_event;
			};
			OnInitEvent += _init_event;
			Unibiller.Initialise();
		}
		else tryBuyItem(Unibiller.AllPurchasableItems[_item_num], _onBuy);
	}

	public void tryBuyItem(PurchasableItem _item, Event_f _onBuy=null){
		LogOutput("tryBuyItem PurchasableItem " + _item + " / " + Unibiller.Initialised);
		if (Unibiller.Initialised == false) {

			Event_f _init_event = null;
			_init_event = (int _err_type) => {
				LogOutput("_init_event " + _err_type);
				if (_err_type == 0)
					tryBuyItem(_item, _onBuy);
				else if (_onBuy!=null) _onBuy(1);
				OnInitEvent -= _init_event;
			};
			OnInitEvent += _init_event;
			Unibiller.Initialise();
		}
		else {

			// This is one-shot like the init handler. Handlers are not matched to items, so the
			// next completion, cancel or failure fires every pending one.
			Event_f _buy_event = null;
			_buy_event = (int _err_type) => {
				LogOutput("_buy_event " + _err_type);
				if (_onBuy!=null) _onBuy(_err_type);
				OnBuyEvent -= _buy_event;
			};
			OnBuyEvent += _buy_event;

			LogOutput("initiatePurchase " + _item);
			Unibiller.initiatePurchase(_item, "");
		}
	}

	void onBillerReady(UnibillState state) {
		LogOutput("onBillerReady:" + state + " / " + (OnInitEvent!=null) + " / " + (state != UnibillState.CRITICAL_ERROR));
		if (OnInitEvent!=null) {
			// Any state other than CRITICAL_ERROR counts as ready.
			if (state != UnibillState.CRITICAL_ERROR) OnInitEvent(0);
			else OnInitEvent(1);
		}
	}

	void onTransactionsRestored(bool success) {
		LogOutput("Transactions restored.");
	}

	void onPurchasedComplete(PurchaseEvent e)
	{
		LogOutput("Purchase OK: " + e.PurchasedItem.Id);
		LogOutput(string.Format("{0} has now been purchased {1} times.", e.PurchasedItem.name, Unibiller.GetPurchaseCount(e.PurchasedItem)));
		if (OnBuyEvent!=null) OnBuyEvent(0);
	}
	
	void onPurchasedCancelled(PurchasableItem item)
	{
		LogOutput("Purchase cancelled: " + item.Id);
		if (OnBuyEvent!=null) OnBuyEvent(1);
	}

	void onPurchasedFailed(PurchasableItem item)
	{
		LogOutput("Purchase failed: " + item.Id);
		if (OnBuyEvent!=null) OnBuyEvent(1);
	}
}
