// Stand-in for the card-payment (Stripe) service, which is billing and is not called from here.
// Every charge is answered as declined: nothing is paid.
using System.Threading.Tasks;

namespace Monetization.Payments.Stripe
{
    public class StripePayments : IStripePayments
    {
        public Task<PaymentResult> Pay(IOffer offer, Customer customer)
        {
            return Task.FromResult(new PaymentResult(StripeOperationStatus.CardError, "Your card was declined."));
        }
    }
}
