namespace Monetization.Wizards.GoldPackWithStripe
{
    /// <summary>
    /// The screens of the Gold Pack flow; the FromDiscount states are those reached after the
    /// discount offer.
    /// </summary>
    public enum GoldPackSellingState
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
        OpenReferalUrl,
        OpenReferalUrlFromDiscount,
        EnterKeyInstalled,
        SuccessDialog,
        Completed
    }
}
