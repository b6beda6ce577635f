using System;
using System.Data;
using System.Globalization;
using System.Linq;

namespace zentaVio
{
    public static partial class Generic
    {
        /// <summary>The languages of the program (Application) and of its documents (Documentation), as ISO codes.</summary>
        public class LanguageObject
        {
            /// <summary>
            /// The upper-case names are the same values, so they index the same row of supported
            /// and the same slot of current.
            /// </summary>
            public enum WhichArea { Application, Documentation, PRODUCT = Application, DOCUMENTATION = Documentation }

            /// <summary>
            /// Row 0 is the application, row 1 the documentation; they differ only in the last
            /// code, so "ko" is valid for the application only and "pt" for the documents only.
            /// </summary>
            static readonly string[][] supported = {
                new[] { "en", "it", "de", "es", "fr", "nl", "pl", "ru", "ko" },
                new[] { "en", "it", "de", "es", "fr", "nl", "pl", "ru", "pt" } };
            readonly string[] current = { "en", "en" };

            public string Application => current[(int)WhichArea.Application];
            public string Documentation => current[(int)WhichArea.Documentation];

            public bool IsSupported(string language) => IsSupported(language, WhichArea.Application);
            public bool IsSupported(string language, WhichArea area) => language != null && supported[(int)area].Contains(language);

            public bool SetIfSupported(string language, WhichArea area)
            {
                if (!IsSupported(language, area)) return false;
                current[(int)area] = language;
                return true;
            }
            /// <summary>
            /// An index outside the area's list gives false and leaves the language as it is.
            /// </summary>
            public bool SetIfSupported(int index, WhichArea area) => index >= 0 && index < supported[(int)area].Length && SetIfSupported(supported[(int)area][index], area);

            /// <summary>
            /// -1 when the code is not in the area's list, null included.
            /// </summary>
            public int IndexByISOcode(string language, WhichArea area) => Array.IndexOf(supported[(int)area], language);
            public int GetCurrentIndex(WhichArea area) => IndexByISOcode(current[(int)area], area);
            public string[] ToArray(WhichArea area) => supported[(int)area].ToArray();
            /// <summary>
            /// Each code must be a culture the platform knows, or GetCultureInfo throws.
            /// </summary>
            public string[] ToEnglishNameArray(WhichArea area) => supported[(int)area].Select(l => CultureInfo.GetCultureInfo(l).EnglishName).ToArray();

            /// <summary>The ISO language code of a Windows LCID written in hexadecimal ("410" gives "it"); "en" when unknown.</summary>
            public static string ISOcodeByHexLCID(string hexLCID)
            {
                // Null, empty or non-hexadecimal text and numbers with no culture all end in the
                // catch and give "en".
                try { return CultureInfo.GetCultureInfo(int.Parse(hexLCID, NumberStyles.HexNumber)).TwoLetterISOLanguageName; }
                catch (Exception) { return "en"; }
            }
        }

        /// <summary>
        /// The sales catalogue in use (CAT_50HZ, CAT_50HZ_UE, CAT_60HZ_NA, CAT_60HZ_SA) and the country of the machine.
        /// </summary>
        public static class CountryInfo
        {
            static readonly string[] allCatalogs = { "CAT_50HZ", "CAT_50HZ_UE", "CAT_60HZ_NA", "CAT_60HZ_SA" };
            /// <summary>
            /// Starts as the very same array as allCatalogs; SetAvailableCatalogsTo replaces the
            /// reference.
            /// </summary>
            static string[] catalogs = allCatalogs;
            static readonly string[] european = { "AT", "BE", "BG", "CY", "CZ", "DE", "DK", "EE", "ES", "FI", "FR", "GR", "HR", "HU", "IE", "IT", "LT", "LU", "LV", "MT", "NL", "PL", "PT", "RO", "SE", "SI", "SK" };

            public static string Catalog { get; private set; } = allCatalogs[0];
            public static string CountryIsoCode { get; private set; } = "IT";
            public static string Continent { get; private set; } = "EU";
            /// <summary>
            /// Membership of the European Union, by the country's ISO code only.
            /// </summary>
            public static bool isEuropeanUnion => european.Contains(CountryIsoCode);
            /// <summary>
            /// Follows the catalogue, not the country.
            /// </summary>
            public static int Frequency => Is60HzCatalog() ? 60 : 50;
            public static string CatalogDisplayMember => "Description";

            /// <summary>The catalogues that may be chosen, with their localized descriptions (columns Catalog, Description).</summary>
            public static DataTable CatalogTable { get; private set; } = BuildTable();

            public static string[] SetAvailableCatalogsTo
            {
                set
                {
                    // The value must be non-null and hold at least one catalogue, or Contains or
                    // catalogs[0] throws after catalogs is already replaced.
                    catalogs = value;
                    // The current catalogue stays when it is still offered, else the first offered
                    // one is taken.
                    if (!catalogs.Contains(Catalog)) Catalog = catalogs[0];
                    CatalogTable = BuildTable();
                }
            }

            /// <summary>Takes the country of the machine, as an ISO region code or a region name.</summary>
            public static void Initialize(string location)
            {
                try
                {
                    // An empty location means the machine's own region.
                    var region = new RegionInfo(string.IsNullOrEmpty(location) ? RegionInfo.CurrentRegion.Name : location);
                    CountryIsoCode = region.TwoLetterISORegionName;
                }
                catch (ArgumentException) { CountryIsoCode = RegionInfo.CurrentRegion.TwoLetterISORegionName; }
                // "EU" only for members of the European Union, "NA" for the three countries
                // listed, "" for any other country.
                Continent = isEuropeanUnion ? "EU" : new[] { "US", "CA", "MX" }.Contains(CountryIsoCode) ? "NA" : "";
                CatalogTable = BuildTable();
            }

            /// <summary>
            /// To be called after the application's language changes, as the descriptions are read
            /// in that language.
            /// </summary>
            public static void UpdateLocalization() => CatalogTable = BuildTable();

            public static bool SetCatalog(string catalog)
            {
                // Null or a catalogue not offered leaves Catalog as it is.
                if (catalog == null || !catalogs.Contains(catalog)) return false;
                Catalog = catalog;
                return true;
            }

            /// <summary>
            /// Here an empty string also means the current catalogue; in the two checks below only
            /// null does. Both 50 Hz catalogues count as European.
            /// </summary>
            public static bool IsEuropeanCatalog(string catalog = null) => (string.IsNullOrEmpty(catalog) ? Catalog : catalog).StartsWith("CAT_50HZ");
            public static bool IsNordAmericanCatalog(string catalog = null) => (catalog ?? Catalog) == "CAT_60HZ_NA";
            public static bool Is60HzCatalog(string catalog = null) => (catalog ?? Catalog).StartsWith("CAT_60HZ");

            /// <summary>
            /// Throws for an index outside the offered catalogues.
            /// </summary>
            public static string GetCatalogValueByIndex(int index) => catalogs[index];
            /// <summary>
            /// -1 when the catalogue is not offered.
            /// </summary>
            public static int GetCatalogIndexByValue(string catalog) => Array.IndexOf(catalogs, catalog);
            /// <summary>The description of a catalogue in the application's language (Catalogs of the catalogue data); its code while the data are not set.</summary>
            public static string GetCatalogDescriptionByValue(string catalog)
            {
                // Without catalogue data the code itself is the description.
                if (string.IsNullOrEmpty(DB_CATALOG)) return catalog;
                using (var connection = new System.Data.SQLite.SQLiteConnection(DB_CATALOG))
                using (var command = new System.Data.SQLite.SQLiteCommand("SELECT Description FROM Catalogs WHERE Catalog = @catalog AND Language = @language;", connection))
                {
                    connection.Open();
                    command.Parameters.AddWithValue("@catalog", catalog);
                    command.Parameters.AddWithValue("@language", MySession.Current.oLang.Application);
                    // ExecuteScalar gives null when no row matches; the code stands in then.
                    return command.ExecuteScalar() as string ?? catalog;
                }
            }

            static DataTable BuildTable()
            {
                var table = new DataTable("Catalogs");
                table.Columns.Add("Catalog");
                table.Columns.Add("Description");
                // One query, and one connection, per catalogue.
                foreach (string c in catalogs) table.Rows.Add(c, GetCatalogDescriptionByValue(c));
                return table;
            }
        }
    }
}
