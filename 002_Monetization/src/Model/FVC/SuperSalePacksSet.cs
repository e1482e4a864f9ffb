namespace Monetization.Model.FVC
{
    /// <summary>
    /// The packs that a SuperSale offer bundles.
    /// </summary>
    public enum SuperSalePacksSet
    {
        SuperSpeedAndGold
    }
}
