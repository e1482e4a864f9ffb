/*
 * Event data carrying the payment info of a card payment that succeeded.
 */
using System;

namespace Monetization.Payments
{
    public class SuccessfulPaymentEventArgs : EventArgs
    {
        public SuccessfulPaymentEventArgs(IPaymentInfo paymentInfo)
        {
            PaymentInfo = paymentInfo;
        }

        public IPaymentInfo PaymentInfo { get; }
    }
}
