namespace Monetization.Wizards.RemoveBranding
{
    /// <summary>
    /// The screens of the Remove Branding flow; the FromDiscount states are those reached after the
    /// discount offer.
    /// </summary>
    public enum RemoveBrandingPackSellingState
    {
        Initial,
        Offer,
        DiscountOffer,
        OpenPayPalShoppingCart,
        OpenPayPalShoppingCartFromDiscount,
        StripeShoppingCart,
        StripeShoppingCartFromDiscount,
        PaymentProcessing,
        PaymentProcessingFromDiscount,
        OpenPayPalTab,
        OpenPayPalTabFromDiscount,
        EnterKey,
        EnterKeyFromDiscount,
        EnterKeyTyping,
        EnterKeyTypingFromDiscount,
        EnterKeyAccept,
        EnterKeyInstalled,
        SuccessDialog,
        Completed
    }
}
