namespace Assets.PeltaLor.listner
{
    /// <summary>
    /// What the shop is buying, so that a purchase result grants the right thing.
    /// </summary>
    public enum PURCHASE_TYPE
    {
        Gold,
        Prop,
        Bundle
    }
}
