using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;

namespace zentaVio
{
    public static partial class Generic
    {
        #region formatting
        // Numbers with a fixed count of decimals; without a provider the invariant format is used,
        // so texts built from them (database passwords, keys) do not change with the culture.
        public static string Fmt_0d(double value = -1, IFormatProvider provider = null) => value.ToString("0", provider ?? CultureInfo.InvariantCulture);
        public static string Fmt_1d(double value = -1, IFormatProvider provider = null) => value.ToString("0.0", provider ?? CultureInfo.InvariantCulture);
        public static string Fmt_2d(double value = -1, IFormatProvider provider = null) => value.ToString("0.00", provider ?? CultureInfo.InvariantCulture);
        public static string Fmt_3d(double value = -1, IFormatProvider provider = null) => value.ToString("0.000", provider ?? CultureInfo.InvariantCulture);
        public static string Fmt_0d(this double value) => Fmt_0d(value, null);
        public static string Fmt_1d(this double value) => Fmt_1d(value, null);
        public static string Fmt_2d(this double value) => Fmt_2d(value, null);
        public static string Fmt_3d(this double value) => Fmt_3d(value, null);

        /// <summary>Writes the decimal separators of a number text ('.' or ',') as the current culture does.</summary>
        public static string SepAdjust(this string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            string sep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            return text.Replace(".", sep).Replace(",", sep);
        }

        /// <summary>Breaks a text into lines of at most width characters, at the spaces between words.</summary>
        public static string WrapText(string text, int width)
        {
            if (string.IsNullOrEmpty(text) || width <= 0) return text;
            var lines = new List<string>();
            var line = new StringBuilder();
            foreach (string word in text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (line.Length > 0 && line.Length + 1 + word.Length > width)
                {
                    lines.Add(line.ToString());
                    line.Clear();
                }
                if (line.Length > 0) line.Append(' ');
                line.Append(word);
            }
            if (line.Length > 0) lines.Add(line.ToString());
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>A boolean of a database column: bool, a number (not 0 is true) or a text ("true", "1", ...); DBNull is false.</summary>
        public static bool ParseSqlBool(object value)
        {
            if (value == null || value is DBNull) return false;
            if (value is bool b) return b;
            string s = Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
            if (double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out double d)) return d != 0;
            return s.Equals("true", StringComparison.OrdinalIgnoreCase) || s.Equals("yes", StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region texts
        static readonly Dictionary<ResourceManagers, ResourceManager> ownResources = new Dictionary<ResourceManagers, ResourceManager>();

        /// <summary>
        /// The text of key in the given resources, in language (null: the resource manager's own culture).
        /// The resources are valnoLio's class that holds the keys read under that name; a key it lacks is looked for
        /// in the resources of that name of the program (entry assembly) or of this assembly. Null when none has it.
        /// </summary>
        public static string GetLocalizedString(ResourceManagers resource, string key, string language = null)
        {
            if (string.IsNullOrEmpty(key)) return null;
            CultureInfo culture = null;
            try { if (!string.IsNullOrEmpty(language)) culture = CultureInfo.GetCultureInfo(language); }
            catch (CultureNotFoundException) { }
            return ValnoLioResources(resource)?.GetString(key, culture) ?? OwnResources(resource)?.GetString(key, culture);
        }

        /// <summary>The valnoLio resource class whose keys are read under a ResourceManagers name.</summary>
        static ResourceManager ValnoLioResources(ResourceManagers resource)
        {
            switch (resource)
            {
                case ResourceManagers.Cloud: case ResourceManagers.common_manager: case ResourceManagers.DefaultIT: case ResourceManagers.Envelope:
                case ResourceManagers.explainerTxt: case ResourceManagers.ExtendedResXRM: case ResourceManagers.generic_template: case ResourceManagers.Help:
                case ResourceManagers.infotexts: case ResourceManagers.keywords: case ResourceManagers.Language: case ResourceManagers.LOCAL:
                case ResourceManagers.Local: case ResourceManagers.Localization: case ResourceManagers.LocMag: case ResourceManagers.LocMain:
                case ResourceManagers.LocSel: case ResourceManagers.LocTools: case ResourceManagers.magellano: case ResourceManagers.Main:
                case ResourceManagers.main: case ResourceManagers.Messages: case ResourceManagers.UM: case ResourceManagers.ValnoLio: case ResourceManagers.zentaVio:
                    return valnoLio.LocMain.ResourceManager;
                case ResourceManagers.AldenexGeneralData: case ResourceManagers.calc_details: case ResourceManagers.chiller_manager: case ResourceManagers.constant:
                case ResourceManagers.GeneralData: case ResourceManagers.Side: case ResourceManagers.Tip: case ResourceManagers.VARIE4:
                    return valnoLio.GeneralData.ResourceManager;
                case ResourceManagers.CONFIGURATOR: case ResourceManagers.Configurator: case ResourceManagers.configurator: case ResourceManagers.fc_manager:
                case ResourceManagers.Form: case ResourceManagers.location: case ResourceManagers.magellano_desc: case ResourceManagers.TITLES:
                    return valnoLio.Configurator.ResourceManager;
                case ResourceManagers.accessory_manager:
                    return valnoLio.RalvaNo.ResourceManager;
                case ResourceManagers.MagSettings: case ResourceManagers.Text:
                    return null;
            }
            return valnoLio.Selection.ResourceManager;
        }

        /// <summary>The resources named as the ResourceManagers value in the program (entry assembly) or in this assembly.</summary>
        static ResourceManager OwnResources(ResourceManagers resource)
        {
            lock (ownResources)
            {
                if (ownResources.TryGetValue(resource, out ResourceManager rm)) return rm;
                foreach (Assembly asm in new[] { Assembly.GetEntryAssembly(), typeof(Generic).Assembly })
                {
                    string res = asm?.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("." + resource + ".resources", StringComparison.OrdinalIgnoreCase));
                    if (res != null) { rm = new ResourceManager(res.Substring(0, res.Length - ".resources".Length), asm); break; }
                }
                return ownResources[resource] = rm;
            }
        }
        #endregion
    }
}
