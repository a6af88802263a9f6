namespace Assets.PeltaLor.listner
{
    /// <summary>
    /// Receives the result of each store purchase made through InAppPurchaseSup.
    /// </summary>
    public interface PurchaseListner
    {
        void PurchaseResult(bool success, string productId);
    }
}
