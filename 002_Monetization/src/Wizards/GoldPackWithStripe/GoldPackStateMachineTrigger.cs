/*
 * Names the triggers of the Gold Pack selling flow; unlike GoldPackSellingState, no value has a
 * FromDiscount twin, and OpenedReferalUrl and EnterKeyGetFreeKey have no counterpart among the
 * Mega Pack triggers.
 */
namespace Monetization.Wizards.GoldPackWithStripe
{
    public enum GoldPackStateMachineTrigger
    {
        OfferShow,
        EnterKeyInstalledShow,
        OfferPayPalButtonClicked,
        OfferStripeButtonClicked,
        OfferAlreadyHaveKeyClicked,
        CloseClicked,
        ShoppingCartOpened,
        PayClicked,
        PaymentProcessSuccessful,
        PaymentProcessFail,
        CardPreCheckFail,
        PayPalTabOpened,
        PayPalTabClosed,
        EnterKeyTyping,
        EnterKeyAccept,
        EnterKeyGetKey,
        EnterKeyGetFreeKey,
        OpenedReferalUrl,
        SuccessDialogShow,
        SuccessDialogOkClicked,
        CompletedEventFired
    }
}
