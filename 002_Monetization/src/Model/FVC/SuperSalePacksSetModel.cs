/*
 * Immutable record that pairs a SuperSale pack set with its full price and its discounted price,
 * stored exactly as passed in.
 */
namespace Monetization.Model.FVC
{
    public class SuperSalePacksSetModel
    {
        public SuperSalePacksSetModel(SuperSalePacksSet superSalePacksSet, double price, double discountPrice)
        {
            SuperSalePacksSet = superSalePacksSet;
            Price = price;
            DiscountPrice = discountPrice;
        }

        public SuperSalePacksSet SuperSalePacksSet { get; }
        public double Price { get; }
        public double DiscountPrice { get; }
    }
}
