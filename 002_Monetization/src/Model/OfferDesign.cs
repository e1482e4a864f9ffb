namespace Monetization.Model
{
    /// <summary>
    /// The look of the offer window, chosen by the host.
    /// </summary>
    public enum OfferDesign
    {
        Default
    }
}
