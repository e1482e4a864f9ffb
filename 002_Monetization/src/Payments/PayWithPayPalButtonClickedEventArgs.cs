/*
 * Event data carrying the offer to be paid for with PayPal.
 */
using System;

namespace Monetization.Payments
{
    public class PayWithPayPalButtonClickedEventArgs : EventArgs
    {
        public PayWithPayPalButtonClickedEventArgs(IOffer offer)
        {
            Offer = offer;
        }

        public IOffer Offer { get; }
    }
}
