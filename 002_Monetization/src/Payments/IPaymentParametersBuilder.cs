/*
 * Adds removal and lookup by name to the extendable payment parameters.
 */
namespace Monetization.Payments
{
    public interface IPaymentParametersBuilder : IExtendablePaymentParametersBuilder
    {
        void RemoveAdditionalParameter(string name);

        bool IsExistsAdditionalParameter(string name);
    }
}
