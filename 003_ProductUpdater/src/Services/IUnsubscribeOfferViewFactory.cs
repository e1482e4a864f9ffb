/*
 * Builds an offer view bound to the view model that UnsubscribeOffer passes in.
 */
using ProductUpdater.ViewModels;

namespace ProductUpdater.Services
{
    public interface IUnsubscribeOfferViewFactory
    {
        IUnsubscribeOfferView Create(UnsubscribeOfferViewModel viewModel);
    }
}
