/*
 * Triggers of the Remove Branding flow; they mirror the Gold Pack triggers, except that
 * PayPalShoppingCartOpened replaces ShoppingCartOpened and there is no OpenedReferalUrl, in line
 * with its states having no OpenReferalUrl.
 */
namespace Monetization.Wizards.RemoveBranding
{
    public enum RemoveBrandingPackStateMachineTrigger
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
        EnterKeyGetFreeKey,
        SuccessDialogShow,
        SuccessDialogOkClicked,
        CompletedEventFired
    }
}
