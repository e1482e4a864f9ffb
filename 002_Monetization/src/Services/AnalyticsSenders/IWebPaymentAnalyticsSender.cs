using System;

namespace Monetization.Services.AnalyticsSenders
{
    /// <summary>
    /// Reports a web payment session with the current payment parameters.
    /// </summary>
    public interface IWebPaymentAnalyticsSender
    {
        void Send(Guid paymentSessionId);
    }
}
