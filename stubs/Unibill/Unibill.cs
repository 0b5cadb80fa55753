// Stand-in for Unibill (in-app billing): written from the calls in src/UniBillWrapper.cs and src/SWHelper.cs.
// There is no store here: every purchase fails unpaid and a restore finds nothing. Only a test's own
// call (Unibiller.TestCompleteNextPurchase = true) makes the next purchase complete.
using System;
using UnityEngine;

// PurchasableItem stands in the global namespace: SWHelper names it without a using.
public class PurchasableItem
{
    public string Id { get; private set; }
    public string name { get; private set; }
    public string localizedPriceString { get; private set; }
    public string receipt { get; internal set; }

    internal PurchasableItem(string id) { Id = id; name = id; }
}

namespace Unibill
{
    public enum UnibillState { SUCCESS }

    public enum PurchaseFailureReason { UserCancelled, BillingUnavailable }

    public class PurchaseEvent
    {
        public PurchasableItem PurchasedItem { get; private set; }
        internal PurchaseEvent(PurchasableItem item) { PurchasedItem = item; }
    }

    public class PurchaseFailedEvent
    {
        public PurchasableItem PurchasedItem { get; private set; }
        public PurchaseFailureReason Reason { get; private set; }
        internal PurchaseFailedEvent(PurchasableItem item, PurchaseFailureReason reason) { PurchasedItem = item; Reason = reason; }
    }

    public static class Unibiller
    {
        public static event Action<UnibillState> onBillerReady;
        public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
        public static event Action<PurchaseFailedEvent> onPurchaseFailed;

        /// <summary>Test hook only (no setting reaches it): when true, the next initiatePurchase completes
        /// with a receipt instead of failing, and the flag is cleared.</summary>
        public static bool TestCompleteNextPurchase;

        /// <summary>No store catalogue is loaded here, so there are no consumable items.</summary>
        public static PurchasableItem[] AllConsumablePurchasableItems { get { return new PurchasableItem[0]; } }

        public static void Initialise()
        {
            Debug.Log("Unibill: biller ready (no store: purchases answer unpaid)");
            if (onBillerReady != null) onBillerReady(UnibillState.SUCCESS);
        }

        public static void initiatePurchase(string productId)
        {
            var item = new PurchasableItem(productId);
            if (TestCompleteNextPurchase)
            {
                TestCompleteNextPurchase = false;
                item.receipt = "test-receipt:" + productId;
                Debug.Log("Unibill: purchase of " + productId + " completed by the test hook");
                if (onPurchaseCompleteEvent != null) onPurchaseCompleteEvent(new PurchaseEvent(item));
                return;
            }
            Debug.Log("Unibill: purchase of " + productId + " failed: unpaid, no billing service here");
            if (onPurchaseFailed != null) onPurchaseFailed(new PurchaseFailedEvent(item, PurchaseFailureReason.BillingUnavailable));
        }

        public static void restoreTransactions()
        {
            Debug.Log("Unibill: restore found no purchases");
        }
    }
}
