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
        public static string Fmt_0d(this double value, IFormatProvider provider = null) => value.ToString("0", provider ?? CultureInfo.InvariantCulture);
        public static string Fmt_1d(this double value, IFormatProvider provider = null) => value.ToString("0.0", provider ?? CultureInfo.InvariantCulture);
        public static string Fmt_2d(this double value, IFormatProvider provider = null) => value.ToString("0.00", provider ?? CultureInfo.InvariantCulture);
        public static string Fmt_3d(this double value, IFormatProvider provider = null) => value.ToString("0.000", provider ?? CultureInfo.InvariantCulture);
        public static string Fmt_0d() => Fmt_0d(-1);
        public static string Fmt_1d() => Fmt_1d(-1);
        public static string Fmt_2d() => Fmt_2d(-1);
        public static string Fmt_3d() => Fmt_3d(-1);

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
        static readonly Dictionary<ResourceManagers, ResourceManager> managers = new Dictionary<ResourceManagers, ResourceManager>();

        /// <summary>
        /// The text of key in the given resources, in language (null: the resource manager's own culture).
        /// Null when the resources have no such key.
        /// </summary>
        public static string GetLocalizedString(ResourceManagers resource, string key, string language = null)
        {
            if (string.IsNullOrEmpty(key)) return null;
            ResourceManager rm = GetResourceManager(resource);
            if (rm == null) return null;
            try
            {
                return rm.GetString(key, string.IsNullOrEmpty(language) ? null : CultureInfo.GetCultureInfo(language));
            }
            catch (MissingManifestResourceException) { return null; }
            catch (CultureNotFoundException) { return rm.GetString(key); }
        }

        /// <summary>
        /// The resource manager of a ResourceManagers value: valnoLio's resource classes, else the
        /// resources of that name in the program (entry assembly) or in this assembly.
        /// </summary>
        static ResourceManager GetResourceManager(ResourceManagers resource)
        {
            lock (managers)
            {
                if (managers.TryGetValue(resource, out ResourceManager rm)) return rm;
                string name = ValnoLioResources(resource) ?? resource.ToString();
                var assemblies = new List<Assembly>();
                try { assemblies.Add(Assembly.Load("valnoLio")); } catch (Exception) { }
                if (Assembly.GetEntryAssembly() != null) assemblies.Add(Assembly.GetEntryAssembly());
                assemblies.Add(typeof(Generic).Assembly);
                foreach (Assembly asm in assemblies)
                {
                    string res = asm.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("." + name + ".resources", StringComparison.OrdinalIgnoreCase) || n.Equals(name + ".resources", StringComparison.OrdinalIgnoreCase));
                    if (res != null) { rm = new ResourceManager(res.Substring(0, res.Length - ".resources".Length), asm); break; }
                }
                managers[resource] = rm;
                return rm;
            }
        }

        /// <summary>The valnoLio resource class that stands for a ResourceManagers value, or null.</summary>
        static string ValnoLioResources(ResourceManagers resource)
        {
            switch (resource)
            {
                case ResourceManagers.Selection: case ResourceManagers.selection: case ResourceManagers.LocSel: return "Selection";
                case ResourceManagers.GeneralData: case ResourceManagers.AldenexGeneralData: return "GeneralData";
                case ResourceManagers.LocMain: case ResourceManagers.ValnoLio: case ResourceManagers.valnoLio: return "LocMain";
                case ResourceManagers.Configurator: case ResourceManagers.configurator: case ResourceManagers.CONFIGURATOR: return "Configurator";
                case ResourceManagers.FanCoil: return "RalvaNo";
            }
            return null;
        }
        #endregion
    }
}
