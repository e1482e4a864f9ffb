/*
 * Reports a payment session to the analytics service: it takes the builder's parameters, adds the
 * session id and sends them as a UTF-8 JSON body to the environment's endpoint.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Common.Tools;
using Common.Tools.Web;
using Monetization.Services.AnalyticsSenders;
using Newtonsoft.Json;

namespace ProductUpdater.Services
{
    /// <summary>
    /// Posts a payment session, with the builder's parameters, as JSON to the analytics service
    /// before the web checkout opens; the answer is not waited for.
    /// </summary>
    public class WebPaymentAnalyticsSender : IWebPaymentAnalyticsSender
    {
        private readonly IHttpClient _httpClient;
        private readonly PaymentParametersBuilder _builder;
        private readonly IEnvironmentProvider _environment;

        public WebPaymentAnalyticsSender(IHttpClient httpClient, PaymentParametersBuilder builder, IEnvironmentProvider environment)
        {
            _httpClient = httpClient;
            _builder = builder;
            _environment = environment;
        }

        public void Send(Guid paymentSessionId)
        {
            string url = _environment.GetEnvironment() == ApplicationEnvironment.Staging
                ? "http://staging-analytics.example/api/v1.0/PaymentSessions/"
                : "https://analytics.example/api/v1.0/PaymentSessions/";
            Dictionary<string, string> parameters = _builder.Build();
            // Added after Build, so the id lives only in this copy and never lingers in the
            // builder's extras for later sessions.
            parameters["payment_session_id"] = paymentSessionId.ToString("D");
            // The returned task is dropped, so a failed post raises nothing here.
            _httpClient.PostAsync(url, new StringContent(JsonConvert.SerializeObject(parameters), Encoding.UTF8, "application/json"));
        }
    }
}
