namespace Monetization.Payments.Stripe
{
    /// <summary>
    /// The outcome of a card charge. Diagnostics carries the service's message, which is shown to
    /// the user for a card error.
    /// </summary>
    public class PaymentResult
    {
        public PaymentResult(StripeOperationStatus status, string diagnostics = null)
        {
            Status = status;
            Diagnostics = diagnostics;
        }

        public StripeOperationStatus Status { get; }
        public string Diagnostics { get; }
    }
}
