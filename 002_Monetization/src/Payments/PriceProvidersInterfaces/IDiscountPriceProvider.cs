namespace Monetization.Payments.PriceProvidersInterfaces
{
    /// <summary>
    /// The discount offer's percent off and its discounted price.
    /// </summary>
    public interface IDiscountPriceProvider
    {
        int GetDiscount();

        double GetDiscountPrice();
    }
}
