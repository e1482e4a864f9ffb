/*
 * The packs an offer can belong to, read from IOffer.Pack.
 */
namespace Monetization.Payments
{
    public enum PackType
    {
        Gold,
        GoldPack,
        MegaPack,
        MegaPackTrial,
        SingleFormat,
        MultiFormat,
        RemoveBrandingPack,
        SuperSale,
        SuperSpeed,
        Unlimited
    }
}
