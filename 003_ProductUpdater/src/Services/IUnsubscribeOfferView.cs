/*
 * A window for the unsubscribe offer that UnsubscribeOffer opens through its dispatcher.
 */
namespace ProductUpdater.Services
{
    public interface IUnsubscribeOfferView
    {
        void Show();
    }
}
