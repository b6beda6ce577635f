using System.Globalization;

namespace Magellano
{
    /// <summary>
    /// The machine's regional settings: its language and its location (country).
    /// </summary>
    public static class RegionAndLanguageHelper
    {
        public static int GetMachineCurrentLCID() => CultureInfo.InstalledUICulture.LCID;

        /// <summary>
        /// The two-letter ISO code of the machine's country, e.g. "IT".
        /// </summary>
        public static string GetMachineCurrentLocation() => RegionInfo.CurrentRegion.TwoLetterISORegionName;
    }
}
