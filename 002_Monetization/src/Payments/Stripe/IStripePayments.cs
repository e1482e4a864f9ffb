/*
 * Charges a customer for an offer asynchronously and reports the outcome.
 */
using System.Threading.Tasks;

namespace Monetization.Payments.Stripe
{
    public interface IStripePayments
    {
        Task<PaymentResult> Pay(IOffer offer, Customer customer);
    }
}
