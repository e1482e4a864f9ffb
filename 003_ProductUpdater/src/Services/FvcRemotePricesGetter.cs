using System.Collections.Generic;
using Common.Tools;
using Common.Tools.Web;
using Newtonsoft.Json;

namespace ProductUpdater.Services
{
    /// <summary>
    /// The converter's current prices in US dollars, by product name, from the update server's
    /// prices/fvc.json (a JSON object such as {"MegaPack": 59.95, "MegaPackDiscount": 29.95}).
    /// </summary>
    public class FvcRemotePricesGetter
    {
        private readonly IEnvironmentProvider _environment;
        private readonly IHttpClient _httpClient;

        public FvcRemotePricesGetter(IEnvironmentProvider environment, IHttpClient httpClient = null)
        {
            _environment = environment;
            _httpClient = httpClient ?? new CustomHttpClient();
        }

        public Dictionary<string, decimal> GetPrices()
        {
            string url = _environment.GetEnvironment() == ApplicationEnvironment.Staging
                ? "https://staging-update.vendor.example/prices/fvc.json"
                : "https://update.vendor.example/prices/fvc.json";
            return JsonConvert.DeserializeObject<Dictionary<string, decimal>>(_httpClient.GetStringAsync(url).Result);
        }
    }
}
