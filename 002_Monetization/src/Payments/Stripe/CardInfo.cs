/*
 * Card details as entered, each kept as text, month and year included.
 */
namespace Monetization.Payments.Stripe
{
    public class CardInfo
    {
        public string Number { get; set; }
        public string Month { get; set; }
        public string Year { get; set; }
        public string CVC { get; set; }
    }
}
