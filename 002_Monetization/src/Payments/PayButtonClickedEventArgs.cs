/*
 * Event data carrying the payment info given when the card cart's pay button is pressed.
 */
using System;

namespace Monetization.Payments
{
    public class PayButtonClickedEventArgs : EventArgs
    {
        public PayButtonClickedEventArgs(IPaymentInfo paymentInfo)
        {
            PaymentInfo = paymentInfo;
        }

        public IPaymentInfo PaymentInfo { get; }
    }
}
