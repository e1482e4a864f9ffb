/*
 * Type for the discount panel that adds nothing beyond visibility.
 */
using Common.ViewModels;

namespace Monetization.ViewModels
{
    public interface IDiscountOfferViewModel : IViewModelWithVisibility
    {
    }
}
