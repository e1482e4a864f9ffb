namespace Monetization.Wizards.SuperSpeed
{
    /// <summary>
    /// The screens of the Super Speed flow; the FromDiscount states are those reached after the
    /// discount offer.
    /// </summary>
    public enum SuperSpeedPackSellingState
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
