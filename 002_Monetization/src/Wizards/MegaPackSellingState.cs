/*
 * Screens of the Mega Pack flow; unlike the Gold Pack states, it has no discount offer, no
 * FromDiscount values and no shopping-cart or payment-processing screens.
 */
namespace Monetization.Wizards
{
    public enum MegaPackSellingState
    {
        Initial,
        Offer,
        OpenPayPalUrl,
        OpenFastSpringUrl,
        EnterKey,
        EnterKeyTyping,
        EnterKeyAccept,
        EnterKeyInstalled,
        SuccessDialog,
        Completed
    }
}
