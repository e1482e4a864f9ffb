/*
 * Builds either the Super Speed wizard or a wizard of the one-click checkout contract.
 */
namespace Monetization.Wizards.SuperSpeed
{
    public interface ISuperSpeedPackSellingWizardFactory
    {
        ISuperSpeedPackSellingWizard CreateInstance();

        IOneClickToCheckoutSellingWizard CreateOneClickToCheckoutInstance();
    }
}
