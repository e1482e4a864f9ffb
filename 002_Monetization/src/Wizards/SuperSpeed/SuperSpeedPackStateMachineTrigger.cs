/*
 * Triggers of the Super Speed flow: the Remove Branding triggers minus EnterKeyGetFreeKey, so its
 * key entry has no free-key trigger.
 */
namespace Monetization.Wizards.SuperSpeed
{
    public enum SuperSpeedPackStateMachineTrigger
    {
        OfferShow,
        EnterKeyInstalledShow,
        OfferPayPalButtonClicked,
        OfferStripeButtonClicked,
        OfferAlreadyHaveKeyClicked,
        CloseClicked,
        PayPalShoppingCartOpened,
        PayClicked,
        PaymentProcessSuccessful,
        PaymentProcessFail,
        CardPreCheckFail,
        PayPalTabOpened,
        PayPalTabClosed,
        EnterKeyTyping,
        EnterKeyAccept,
        EnterKeyGetKey,
        SuccessDialogShow,
        SuccessDialogOkClicked,
        CompletedEventFired
    }
}
