/*
 * Makes a Mega Pack wizard for the place its offer was opened from.
 */
namespace Monetization.Wizards
{
    public interface IMegaPackSellingWizardFactory
    {
        IMegaPackSellingWizard CreateInstance(MegaPackPurchaseFormSource purchaseFormSource);
    }
}
