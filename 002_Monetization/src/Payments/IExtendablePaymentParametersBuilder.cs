namespace Monetization.Payments
{
    /// <summary>
    /// Extra parameters sent along with web payments.
    /// </summary>
    public interface IExtendablePaymentParametersBuilder
    {
        void SetAdditionalParameter(string name, string value);
    }
}
