using Monetization.Services;

namespace Monetization.Wizards
{
    /// <summary>
    /// Lets a caller look at the panels a wizard shows.
    /// </summary>
    public interface IPackSellingWizardSpy
    {
        IPackSaleUiServiceSpy PackSaleUiService { get; }
    }
}
