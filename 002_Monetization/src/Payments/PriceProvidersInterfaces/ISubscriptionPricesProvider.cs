namespace Monetization.Payments.PriceProvidersInterfaces
{
    /// <summary>
    /// The host's source of pack prices; it is handed on to the offers factory.
    /// </summary>
    public interface ISubscriptionPricesProvider
    {
    }
}
