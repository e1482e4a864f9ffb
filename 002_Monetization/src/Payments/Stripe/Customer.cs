namespace Monetization.Payments.Stripe
{
    /// <summary>
    /// Who pays: the card, the email, the country and the payment session id.
    /// </summary>
    public class Customer
    {
        public CardInfo Card { get; set; }
        public string Email { get; set; }
        public string Country { get; set; }
        public string ParamId { get; set; }
    }
}
