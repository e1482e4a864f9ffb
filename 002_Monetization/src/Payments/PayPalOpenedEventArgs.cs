/*
 * Event data carrying the payment info that goes with the card cart's PayPal tab when it opens.
 */
using System;

namespace Monetization.Payments
{
    public class PayPalOpenedEventArgs : EventArgs
    {
        public PayPalOpenedEventArgs(IPaymentInfo paymentInfo)
        {
            PaymentInfo = paymentInfo;
        }

        public IPaymentInfo PaymentInfo { get; }
    }
}
