/*
 * Event data carrying the offer for which a cart is opening.
 */
using System;

namespace Monetization.Payments
{
    public class OfferAcceptedEventArgs : EventArgs
    {
        public OfferAcceptedEventArgs(IOffer offer)
        {
            Offer = offer;
        }

        public IOffer Offer { get; }
    }
}
