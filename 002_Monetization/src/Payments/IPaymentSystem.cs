namespace Monetization.Payments
{
    /// <summary>
    /// A checkout of the host (PayPal, FastSpring in the browser or in-app).
    /// </summary>
    public interface IPaymentSystem
    {
        void Pay(IPaymentInfo paymentInfo);
    }
}
