/*
 * Connects the Unibill in-app purchase library to the game. Start subscribes to the ready,
 * completed and failed events and then initialises the biller. A completed purchase is passed to
 * proceedPurchase, which acts on one product id, and purchase activity is logged as analytics
 * events through SWFlurryHelper. Awake keeps the object alive across scene loads and removes extra
 * copies. InitPurchase only starts a purchase; the outcome arrives later through the subscribed
 * events.
 */
using System;
using System.Collections.Generic;
using Unibill;
using UnityEngine;

public class UniBillWrapper : MonoBehaviour
{
	public static UniBillWrapper current
	{
		get
		{
			// The result of FindObjectOfType is cached in the public static _ubw field after the
			// first lookup that finds an instance.
			if (_ubw == null)
				_ubw = FindObjectOfType<UniBillWrapper>();
			
			return _ubw;
		}
	}

	public string currentPurchaseShortCode;
	public static UniBillWrapper _ubw = null;

	private string _tempProductId;


	void Awake () {
		// The object is marked to survive scene loads before the duplicate check, so when more
		// than one copy exists, the newly created one is the one that gets destroyed.
		DontDestroyOnLoad(this);
		if (FindObjectsOfType(GetType()).Length > 1)
		{
			Destroy(gameObject);
		}
	}

	void Start(){
		Unibiller.onBillerReady += onInitialised;
		Unibiller.onPurchaseCompleteEvent += purchaseCompleted;
		Unibiller.onPurchaseFailed += purchaseFailed;
		Unibiller.Initialise ();
	}

	void OnDestroy(){
		// Unsubscribes from the static Unibiller events so they do not keep calling a destroyed
		// component.
		Unibiller.onBillerReady -= onInitialised;
		Unibiller.onPurchaseCompleteEvent -= purchaseCompleted;
		Unibiller.onPurchaseFailed -= purchaseFailed;
	}

	// Update is called once per frame
	void Update () {
	
	}

	private void onInitialised(UnibillState result){
		SWDebug.Log("UNIBILL INIT: " + result);
	}

	private void purchaseCompleted(PurchaseEvent purchaseEvent){
		PurchasableItem item = purchaseEvent.PurchasedItem;
		// The purchase is applied to game state first; the analytics event is sent only when a
		// receipt is present.
		proceedPurchase(item.Id);
		SWDebug.Log("UNIBILL PURCHASE COMPLETED: " + item.name + " ID:" + item.Id);
		if(item.receipt != null){
			Dictionary<string, string> flurryParams = new Dictionary<string, string>();
			flurryParams.Add("productId", item.Id);
			flurryParams.Add("timeInGame", ""+Time.realtimeSinceStartup);
			flurryParams.Add("level", ""+SWGM.shared.sgLevel);
			SWFlurryHelper.LogEvent("purchaseCompleted", flurryParams);
		}else{
			Debug.Log("ERROR: NO RECEIPT!");
		}
	}

	void proceedPurchase(string purchaseId)
	{
		// The product id must match exactly; every other id is ignored here.
		if (purchaseId == "prinoro.fleetbattle.removeads") {
			SWDebug.Log("Remove Ads");
			SWGM.shared.HasAddsRemoved = true;
			MenuController.OnNoAdsPurchaseSuccessfulCompleted();
			AdManager adm = AdManager.Current;
			// Hiding the banner is skipped when no AdManager exists, while the remove-ads flag is
			// still set.
			if (adm != null) {
				adm.HideBanner();
			}
		}
	}

	private void purchaseFailed(PurchaseFailedEvent purchaseFailedEvent){
		PurchasableItem item = purchaseFailedEvent.PurchasedItem;
		SWDebug.Log("UNIBILL PURCHASE FAILED: " + item.name);
		// Purchases the user cancelled are logged but are not sent as analytics events.
		if(purchaseFailedEvent.Reason == PurchaseFailureReason.UserCancelled){
		}else{
			string flurryEvent = "purchaseFailed";
			Dictionary<string, string> flurryParams = new Dictionary<string, string>();
			flurryParams.Add("productId", item.Id);
			SWFlurryHelper.LogEvent(flurryEvent, flurryParams);
		}
	}
	
	private void purchaseCancelled(PurchasableItem purchasableItem){
		SWDebug.Log("UNIBILL PURCHASE CANCELLED: " + purchasableItem.name);
		string flurryEvent = "purchaseCancelled";
		Dictionary<string, string> flurryParams = new Dictionary<string, string>();
		flurryParams.Add("productId", purchasableItem.Id);
		SWFlurryHelper.LogEvent(flurryEvent, flurryParams);
	}

	/// <summary>
	/// Searches the consumable items one by one with a case-sensitive Equals and returns null when
	/// no item matches.
	/// </summary>
	public PurchasableItem GetConsumablePurchasableItem(string productId){
		foreach(PurchasableItem pi in Unibiller.AllConsumablePurchasableItems){
			if(pi.Id.Equals(productId))
				return pi;
		}
		return null;
	}

	public void InitPurchase(string productId){
		_tempProductId = productId;
		Unibiller.initiatePurchase(productId);

		Dictionary<string, string> flurryParams = new Dictionary<string, string>();
		flurryParams.Add("productId", productId);
		flurryParams.Add("timeInGame", ""+Time.realtimeSinceStartup);
		flurryParams.Add("level", ""+SWGM.shared.sgLevel);

		string flurryEvent = "purchaseInitiated";
		Dictionary<string, string> flurryParams2 = new Dictionary<string, string>();
		flurryParams2.Add("productId", productId);
		// Only the product id is attached to the purchaseInitiated event.
		SWFlurryHelper.LogEvent(flurryEvent, flurryParams2);
	}

	public void RestorePurchases(){
		Unibiller.restoreTransactions();
	}
	

}
