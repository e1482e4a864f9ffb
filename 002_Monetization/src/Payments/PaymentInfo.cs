using System;

namespace Monetization.Payments
{
    /// <summary>
    /// One payment attempt: the offer being bought under its own session id.
    /// </summary>
    public class PaymentInfo : IPaymentInfo
    {
        public PaymentInfo(Guid paymentSessionId, IOffer offer)
        {
            PaymentSessionId = paymentSessionId;
            Offer = offer;
        }

        public Guid PaymentSessionId { get; }
        public IOffer Offer { get; }
    }
}
