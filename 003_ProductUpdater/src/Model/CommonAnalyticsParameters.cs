/*
 * Settable implementation of ICommonAnalyticsParameters; every value stays null until a caller
 * assigns it.
 */
namespace ProductUpdater.Model
{
    public class CommonAnalyticsParameters : ICommonAnalyticsParameters
    {
        public string UserId { get; set; }

        public string Language { get; set; }

        public string ShortAppName { get; set; }

        public string Country { get; set; }
    }
}
