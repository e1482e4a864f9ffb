/*
 * Code-behind of the unsubscribe offer window; it only loads its XAML.
 */
using ProductUpdater.Services;

namespace ProductUpdater
{
    public partial class UnsubscribeOfferView : IUnsubscribeOfferView
    {
        public UnsubscribeOfferView()
        {
            InitializeComponent();
        }
    }
}
