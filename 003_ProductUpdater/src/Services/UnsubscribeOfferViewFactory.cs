/*
 * Makes a new offer window on each call, with the given view model as its data context.
 */
using ProductUpdater.ViewModels;

namespace ProductUpdater.Services
{
    public class UnsubscribeOfferViewFactory : IUnsubscribeOfferViewFactory
    {
        public IUnsubscribeOfferView Create(UnsubscribeOfferViewModel viewModel)
        {
            return new UnsubscribeOfferView { DataContext = viewModel };
        }
    }
}
