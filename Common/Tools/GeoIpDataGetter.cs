using System.Globalization;

namespace Common.Tools
{
    /// <summary>
    /// The user's country, taken from the machine's region.
    /// </summary>
    public class GeoIpDataGetter
    {
        public static GeoIpDataGetter Instance { get; } = new GeoIpDataGetter();

        public string CurrentCountry
        {
            get { return RegionInfo.CurrentRegion.TwoLetterISORegionName; }
        }
    }
}
