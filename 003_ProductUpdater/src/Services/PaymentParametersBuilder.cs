/*
 * Collects the key-value pairs sent with a payment session: selling flows set or remove extra
 * pairs over time, and Build copies them into a new dictionary and lays the fixed analytics values
 * on top. The builder keeps one mutable set of extras, so every caller sharing an instance sees
 * the others' changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Monetization.Payments;
using ProductUpdater.Model;

namespace ProductUpdater.Services
{
    /// <summary>
    /// The parameters sent with a web payment: the common ones, the installation date and the
    /// additional ones that the selling flows set.
    /// </summary>
    public class PaymentParametersBuilder : IPaymentParametersBuilder
    {
        private readonly ICommonAnalyticsParameters _parameters;
        private readonly DateTime _installationDate;
        private readonly Dictionary<string, string> _additionalParameters = new Dictionary<string, string>();

        public PaymentParametersBuilder(ICommonAnalyticsParameters parameters, DateTime installationDate)
        {
            _parameters = parameters;
            _installationDate = installationDate;
        }

        public void SetAdditionalParameter(string name, string value)
        {
            // The indexer overwrites an existing name instead of throwing, as Add would.
            _additionalParameters[name] = value;
        }

        public void RemoveAdditionalParameter(string name)
        {
            _additionalParameters.Remove(name);
        }

        public bool IsExistsAdditionalParameter(string name)
        {
            return _additionalParameters.ContainsKey(name);
        }

        public Dictionary<string, string> Build()
        {
            // The fixed keys are written after the copy, so an extra named, say, "country" is
            // replaced by the common value; the copy lets callers add keys without touching the
            // extras.
            var result = new Dictionary<string, string>(_additionalParameters)
            {
                ["user_id"] = _parameters.UserId,
                ["language"] = _parameters.Language,
                ["app"] = _parameters.ShortAppName,
                ["country"] = _parameters.Country,
                ["install_date"] = _installationDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
            };
            return result;
        }
    }
}
