using Assets.PeltaLor.listner;
using Billing;
using Framework.SQLite3;
using UnityEngine;

namespace Assets.PeltaLor.support
{
    /// <summary>
    /// In-app purchases through the platform store, hosted on the "PeltaLor" object. Every result
    /// goes to the listener that the shop sets.
    /// </summary>
    public class InAppPurchaseSup : MonoBehaviour
    {
        public static InAppPurchaseSup Instance;
        /// <summary>
        /// True while the store replays purchases made before; no restore runs in this build.
        /// </summary>
        public static bool RestorePurchase;

        private PurchaseListner listner;

        void Awake()
        {
            Instance = this;
        }

        public void SetPurchaseListner(PurchaseListner purchaseListner)
        {
            listner = purchaseListner;
        }

        public void PurchaseProduct(string productId, string from)
        {
            bool success = Store.Purchase(productId);
            Debug.Log("PurchaseProduct " + productId + " from " + from + ": " + success);
            if (listner != null)
            {
                listner.PurchaseResult(success, productId);
            }
        }

        /// <summary>
        /// Tells the listener whether the store still holds the subscription, so that a lapsed
        /// one is taken away.
        /// </summary>
        public void CheckSubcription()
        {
            Subscription subscription = StaticData.Handle.SelectTByIndex<Subscription>(0);
            if (listner != null && subscription != null)
            {
                listner.PurchaseResult(Store.Owns(subscription.AndroidCode), subscription.AndroidCode);
            }
        }
    }
}
