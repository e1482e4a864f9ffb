namespace Monetization.Payments
{
    /// <summary>
    /// The product an offer sells. Its name is what a bought product is recorded under.
    /// </summary>
    public enum Products
    {
        SuperSpeed,
        MegaPackInApp,
        MegaPackForWeekTrial
    }
}
