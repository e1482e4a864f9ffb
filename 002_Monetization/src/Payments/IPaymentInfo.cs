/*
 * Pairs an offer with the session id of one payment.
 */
using System;

namespace Monetization.Payments
{
    public interface IPaymentInfo
    {
        Guid PaymentSessionId { get; }
        IOffer Offer { get; }
    }
}
