/*
 * Triggers of the Mega Pack flow: one UrlOpened value and none for shopping carts, card payment,
 * PayPal tabs or free keys, unlike the Gold Pack triggers.
 */
namespace Monetization.Wizards
{
    public enum MegaPackStateMachineTrigger
    {
        OfferShow,
        EnterKeyInstalledShow,
        OfferPayPalButtonClicked,
        OfferFastSpringButtonClicked,
        OfferAlreadyHaveKeyClicked,
        UrlOpened,
        CloseClicked,
        EnterKeyTyping,
        EnterKeyAccept,
        EnterKeyGetKey,
        SuccessDialogShow,
        SuccessDialogOkClicked,
        CompletedEventFired
    }
}
