/*
 * Loads a unit's configuration definition from the configurator tables, turns commercial code
 * strings into one option value per configuration key, and keeps the option currently selected for
 * each key. sConfigData reads the DEFINITION, SIZES and PAIRS tables into ConfigOptions and
 * UnitSizes. ConfigEngine copies these into the parallel lists Names, Options, Texts, Indexes and
 * PrevIndexes, where position i always means key i. Each change of selection is checked against
 * the current size's pair rules through CheckConfiguration or CheckPairs. UpdateConfigLabel then
 * rebuilds the commercial code and, when the text changes, recomputes rates and the generic model.
 * LoadEngine has to finish in the constructor before the lists hold anything, so no other member
 * is usable before that.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Aldenex.Configurator;
using System.Linq.Dynamic.Core;
namespace Aldenex.Configurator
{
    /// <summary>
    /// Holds one unit's configuration state. Option texts for every supported language are kept in
    /// dsLoc, and prices come from one of two rate paths chosen by whether the unit defines
    /// RateKeys.
    /// </summary>
    public class ConfigEngine
    {
        /// <summary>The names of the configuration keys, as NRG_2002_CO reads them.</summary>
        public static class FieldNames
        {
            public const string Size = "size", Model = "model", Version = "version", FanGroup = "fan_group", Plumbing = "plumbing",
                HeatRecovery = "heat_recovery", Application = "application";
        }

        /// <summary>
        /// NOMATCH, NOREGENERATION and NOTAVAILABLE share their numeric values with
        /// IncompatibleSize, IncompatibleOption and Warning, so comparing one to its partner gives
        /// equality.
        /// </summary>
        public enum MessageTypes : int
        {
            None = 0,
            IncompatibleSize = 1,
            IncompatibleOption = 2,
            ParsingCodeError = 3,
            Warning = 4,
            NOMATCH = IncompatibleSize,
            NOREGENERATION = IncompatibleOption,
            NOTAVAILABLE = Warning
        }

        /// <summary>
        /// Partial is set when a multi-item or add-on price lookup leaves some key without a rate.
        /// NotFound is set when no rate exists at all or the lookup throws.
        /// </summary>
        public enum RatesMessageTypes : int
        {
            None = 0,
            NotFound = 1,
            Partial = 2
        }

        /// <summary>
        /// A struct stored in the ConfigData field, so calls made through that field change the
        /// field itself. A copy of the struct still points at the same UnitSizes and ConfigOptions
        /// lists.
        /// </summary>
        public struct sConfigData
        {
            public string UnitCode;
            public string UnitName;
            /// <summary>
            /// Finders, RateKeys and NoD_Keys hold space-separated tokens. They are split later by
            /// the Finders and NominalDataKeys properties, ReadDbSearchVersion and
            /// GetUnitRates_OldLogic.
            /// </summary>
            public string Finders;
            public string RateKeys;
            public string OldSynth_Ref;
            public string NoD_Keys;
            public bool isSelectable;
            /// <summary>
            /// Set to UnitName.Length + 1 after a successful load. ReadKeyList treats 0 as "nothing
            /// loaded".
            /// </summary>
            public int StartIndex;
            /// <summary>
            /// Filled from the SIZES table in row order. After loading, the size key's option array
            /// is built from this list, so a position in Options[sizeKeyIndex] is also a position
            /// in UnitSizes.
            /// </summary>
            public UnitSizesList<Size> UnitSizes;
            /// <summary>
            /// Key order is the order of the fields in a commercial code. The length of options[0]
            /// is used throughout as the character width of that key's field.
            /// </summary>
            public List<ConfigOption> ConfigOptions;
            public string ConfigurationError;

            public class ConfigOption
            {
                public string name;
                public string[] options;
            }
            /// <summary>
            /// Looks sizes up by their Value string with ordinal equality. ToArray returns the size
            /// strings rather than Size objects, and LoadUnitData relies on this when it stores
            /// them as the size key's options.
            /// </summary>
            public class UnitSizesList<T> : List<T> where T : Size, new()
            {
                /// <summary>
                /// Linear search that returns the first size whose Value equals the argument, or -1
                /// when the list is empty or nothing matches.
                /// </summary>
                internal int IndexOf(string value)
                {
                    int idx = -1;
                    if (this != null && this.Count > 0)
                    {
                        for (int i = 0; i < this.Count; i++)
                        {
                            if (this[i].Value == value)
                            {
                                idx = i;
                                break;
                            }
                        }
                    }
                    return idx;
                }

                internal bool Contains(string value)
                {
                    return (this.Where(o => o.Value == value).Count() > 0);
                }

                internal string[] ToArray()
                {
                    return this.Select(o => o.Value).ToArray();
                }
            }
            /// <summary>
            /// One size row. Default holds one default option per configuration key, in
            /// ConfigOptions order. Pairs holds the compatibility rules that apply to this size.
            /// </summary>
            public class Size
            {
                public string Value { get; set; }
                public string[] Default { get; set; }
                /// <summary>
                /// Item1 is the rule text: space-separated parts such as "model:A" or
                /// "+version:1|2". Item2 is the rule type, where 0 blocks the change in
                /// UpdateConfiguration and any other value only warns. Item3 is an extra message.
                /// </summary>
                public List<Tuple<string, int, string>> Pairs;
                public bool Hidden { get; set; }
                public bool Selectable { get; set; }

                /// <summary>
                /// Fluent initializer that always replaces Pairs with an empty list. The final cast
                /// throws InvalidCastException if the instance is not a T.
                /// </summary>
                public T Set<T>(string value, string[] defaults, bool hidden, bool selectable) where T : Size
                {
                    Value = value;
                    Default = defaults;
                    Hidden = hidden;
                    Selectable = selectable;
                    Pairs = new List<Tuple<string, int, string>>();
                    return (T)this;
                }
            }

            /// <summary>
            /// Parses entries of the form "name|opt1:opt2:…" separated by single spaces. For
            /// example, "size|A:B model|X:Y" gives two keys with two options each. An entry without
            /// "|", or an empty entry caused by a double space, makes Substring throw, and
            /// LoadUnitData's catch turns that into ConfigurationError.
            /// </summary>
            private void LoadConfigString(string ConfigString)
            {
                ConfigOptions = new List<ConfigOption>();

                // A blank string leaves ConfigOptions empty, so the unit has no keys and no size
                // key.
                if (ConfigString.Trim().Length == 0) return;

                string[] cfg = ConfigString.Trim().Split(' ');
                for (int i = 0; i < cfg.Length; i++)
                    ConfigOptions.Add(new ConfigOption
                    {
                        name = cfg[i].Substring(0, cfg[i].IndexOf("|")),
                        options = cfg[i].Substring(cfg[i].IndexOf("|") + 1).Split(new char[] { ':' })
                    });
            }

            /// <summary>
            /// Returns the position of the given size's default value inside that key's option
            /// list, or -1 when the default is not one of the options.
            /// </summary>
            public int DefaultValue(int sizeIndex, int configKey)
            {
                int sum = 0;
                for (int i = 0; i < configKey; i++)
                    sum += ConfigOptions[i].options[0].Length;

                // Default is index-aligned with ConfigOptions. With size "040" and a SIZES Default
                // of "#_A_0", Default becomes ["040","A","0"], and key 1 looks up "A".
                string defValue = UnitSizes[sizeIndex].Default[configKey];
                return Array.IndexOf(ConfigOptions[configKey].options, defValue);
            }

            /// <summary>
            /// Returns an empty string, never an exception, for a key or option position out of
            /// range.
            /// </summary>
            public string GetValue(int configKey, int configValue)
            {
                if ((configKey < 0) || (configKey >= ConfigOptions.Count))
                    return string.Empty;
                if ((configValue < 0) || (configValue >= ConfigOptions[configKey].options.Length))
                    return string.Empty;
                return ConfigOptions[configKey].options[configValue];
            }

            /// <summary>
            /// Ordinal search for the option text. Returns -1 for an unknown key or value.
            /// </summary>
            public int GetValue(int configKey, string configValue)
            {
                if ((configKey < 0) || (configKey >= ConfigOptions.Count))
                    return -1;

                int i;
                for (i = 0; i < ConfigOptions[configKey].options.Length; i++)
                {
                    if (ConfigOptions[configKey].options[i] == configValue)
                        return i;
                }
                return -1;
            }

            /// <summary>
            /// Exact, case-sensitive key-name search. The result of GetKey("size") decides
            /// throughout whether the unit uses sizes.
            /// </summary>
            public int GetKey(string configKey)
            {
                for (int i = 0; i < ConfigOptions.Count; i++)
                {
                    if (ConfigOptions[i].name == configKey)
                        return i;
                }
                return -1;
            }

            public string GetKey(int configKey)
            {
                if ((configKey < 0) || (configKey >= ConfigOptions.Count))
                    return string.Empty;
                return ConfigOptions[configKey].name;
            }

            /// <summary>
            /// Returns the first key whose options include the value. Returns 0 when no key has it,
            /// which cannot be told apart from a match on key 0.
            /// </summary>
            public int SearchValue(string configValue)
            {
                for (int i = 0; i < ConfigOptions.Count; i++)
                {
                    if (Array.IndexOf(ConfigOptions[i].options, configValue) != -1)
                        return i;
                }
                return 0;
            }

            /// <summary>
            /// Reads DEFINITION, then SIZES, then PAIRS for UnitCode, in that order, because the
            /// size key's options and the per-size pair lists both depend on the sizes loaded
            /// first. Any exception (no row, missing column, malformed config string or number) is
            /// caught and ends with false and ConfigurationError set.
            /// </summary>
            public bool LoadUnitData(bool showHiddenSizes)
            {
                DataTable dt;

                UnitSizes = new UnitSizesList<Size>();
                ConfigurationError = string.Empty;

                ConfigHelpers.Init();
                try
                {
                    dt = ConfigHelpers.GetConfiguratorTable("DEFINITION", UnitCode);

                    // Only the first DEFINITION row is read. An empty table throws here and is
                    // reported through the catch.
                    UnitName = dt.Rows[0]["Name"].ToString();
                    isSelectable = Convert.ToInt32(dt.Rows[0]["Selectable"]) == 1;
                    LoadConfigString(dt.Rows[0]["Config"].ToString());
                    Finders = dt.Rows[0]["Finders"].ToString();
                    RateKeys = dt.Rows[0]["Rate_Keys"].ToString();
                    if (RateKeys == null)
                        RateKeys = string.Empty;
                    OldSynth_Ref = dt.Rows[0]["OldSynth_Ref"].ToString();
                    NoD_Keys = dt.Rows[0]["NoD_Keys"].ToString();

                    dt = ConfigHelpers.GetConfiguratorTable("SIZES", UnitCode);
                    // Hidden rows are skipped unless showHiddenSizes is set, so the positions in
                    // UnitSizes depend on that flag.
                    foreach (DataRow row in dt.Rows)
                    {
                        if (showHiddenSizes || Convert.ToInt32(row["Hide"]) != 1)
                        {
                            // "#" in Default is replaced by the size text and the result is split
                            // on "_". For this reason option values used as defaults cannot
                            // themselves contain "_".
                            UnitSizes.Add(new Size
                            {
                                Value = row["Size"].ToString(),
                                Default = row["Default"].ToString().Replace("#", row["Size"].ToString()).Split('_'),
                                Hidden = (Convert.ToInt32(row["Hide"]) == 1),
                                Selectable = (Convert.ToInt32(row["Selectable"]) == 1)
                            });
                        }
                    }
                    // The size key's option list from the config string is replaced by the loaded
                    // sizes, so hidden sizes are not selectable when they are not shown.
                    if (GetKey("size") != -1)
                        ConfigOptions[GetKey("size")].options = UnitSizes.ToArray();

                    dt = ConfigHelpers.GetConfiguratorTable("PAIRS", UnitCode);
                    // Without a size key, every PAIRS row is used whatever its Size column holds.
                    if (GetKey("size") == -1)
                    {
                        List<Tuple<string, int, string>> pairs = new List<Tuple<string, int, string>>();
                        foreach (DataRowView rView in dt.DefaultView)
                        {
                            DataRow row = rView.Row;
                            pairs.Add(new Tuple<string, int, string>(row["Pair"].ToString(), Convert.ToInt32(row["Type"]), row["Message"].ToString()));
                        }
                        // With no size key, the first Size holds all pair rules. CheckPairs
                        // reads it as UnitSizes[0].
                        if (UnitSizes.Count > 0)
                            UnitSizes[0].Pairs = pairs;
                        else
                            UnitSizes.Add(new Size { Pairs = pairs });
                    }
                    else
                    {
                        // Each size receives every PAIRS row whose Size pattern matches it, so one
                        // row can apply to several sizes. Rows with an empty Size are ignored in
                        // this branch.
                        foreach (Size unitSize in UnitSizes)
                        {
                            List<Tuple<string, int, string>> pairs = new List<Tuple<string, int, string>>();
                            string sizeValue = unitSize.Value ?? "";

                            // Clears any filter left from an earlier use of the view, so every row
                            // is scanned for each size.
                            dt.DefaultView.RowFilter = "";
                            foreach (DataRowView rView in dt.DefaultView)
                            {
                                DataRow row = rView.Row;
                                string rowSize = row["Size"]?.ToString() ?? "";

                                if (!string.IsNullOrEmpty(rowSize))
                                {
                                    // Turns a LIKE-style size pattern into a regex, where "_"
                                    // stands for one character and "%" for any run. Regex.Escape
                                    // leaves both characters untouched. For example, "0_%" becomes
                                    // "^0..*$", which matches "040" and "0100" case-insensitively.
                                    string pattern = "^" + Regex.Escape(rowSize).Replace("_", ".").Replace("%", ".*") + "$";

                                    if (Regex.IsMatch(sizeValue, pattern, RegexOptions.IgnoreCase))
                                    {
                                        pairs.Add(new Tuple<string, int, string>(
                                            row["Pair"].ToString(),
                                            Convert.ToInt32(row["Type"]),
                                            row["Message"].ToString()
                                        ));
                                    }
                                }
                            }
                            unitSize.Pairs = pairs;
                        }
                    }
                    // Set last, so a nonzero StartIndex shows that every step above succeeded.
                    StartIndex = UnitName.Length + 1;
                }
                catch (Exception ex)
                {
                    // UnitName may still be empty, or left over from an earlier load, if the
                    // failure happened before the DEFINITION row was read.
                    ConfigurationError = "Code: " + UnitCode + ", Name: " + UnitName + ", Error: " + ex.Message;
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Splits an OnlyIF condition code into one substring per key, using each key's
            /// options[0] width. GetFieldText uses the result to compare a conditional text row
            /// with the current selection. Returns null for empty input or for a size that is not
            /// loaded.
            /// </summary>
            public List<string> ParseOnlyIf(string comCode)
            {
                var retList = new List<string>();
                string curSize = string.Empty;
                string ccodeToParse;
                int startIndex = 0;

                if (string.IsNullOrEmpty(comCode))
                    return null;

                // A leading unit name is removed case-insensitively before the size is read.
                if (comCode.StartsWith(UnitName, StringComparison.CurrentCultureIgnoreCase))
                    comCode = comCode.Substring(UnitName.Length);

                // The size is read at the character position equal to the size key's index, with
                // the width of the first loaded size.
                int size = GetKey("size");
                if (size != -1)
                    curSize = comCode.TrimStart().Substring(size, UnitSizes[0].Value.Length);

                int foundSizeIndex = UnitSizes.IndexOf(curSize);
                if (foundSizeIndex == -1)
                    return null;

                ccodeToParse = comCode;
                if (ConfigOptions.Count > 0)
                {
                    // When the string's character count differs from the number of default
                    // entries, the whole code is replaced by the size's defaults joined together.
                    if ((foundSizeIndex != -1) && (ccodeToParse.Length != UnitSizes[foundSizeIndex].Default.Length))
                        ccodeToParse = string.Join(string.Empty, UnitSizes[foundSizeIndex].Default);
                    for (int i = 0; i < ConfigOptions.Count; i++)
                    {
                        // A string shorter than the sum of the widths makes Substring throw.
                        // GetFieldText catches this.
                        retList.Add(ccodeToParse.Substring(startIndex, ConfigOptions[i].options[0].Length));
                        startIndex += ConfigOptions[i].options[0].Length;
                    }
                }
                return retList;
            }

            /// <summary>
            /// Turns a commercial code into one value per key. The size is located at the position
            /// given by its key index and cut out. The result starts from that size's defaults, and
            /// each non-size key is then matched in order against the rest of the code. Keys that
            /// match nothing keep their default. Returns null when characters are left unmatched,
            /// or when bindMatches is true and no size is found.
            /// </summary>
            public List<string> ParseCommercialCode(string comCode, bool bindMatches = true)
            {
                if (string.IsNullOrEmpty(comCode))
                    return null;

                comCode = comCode.Trim();

                // A leading unit name is removed case-insensitively before the size and options
                // are matched.
                if (comCode.StartsWith(UnitName, StringComparison.CurrentCultureIgnoreCase))
                    comCode = comCode.Substring(UnitName.Length);

                int pos = 0;
                int sizeIndex = GetKey("size");
                bool useSizes = (sizeIndex != -1);

                string remainingCcode = comCode;
                int foundSizeIndex = -1;
                string[] retArray;

                if (useSizes)
                {
                    for (int i = 0; i < UnitSizes.Count; i++)
                    {
                        // Sizes are tried in list order and the first whose text sits at the
                        // offset wins. With sizes "04" and "040" in that order, the code "040…"
                        // takes "04".
                        if (sizeIndex + UnitSizes[i].Value.Length <= comCode.Length &&
                            comCode.Substring(sizeIndex, UnitSizes[i].Value.Length) == UnitSizes[i].Value)
                        {
                            foundSizeIndex = i;
                            break;
                        }
                    }

                    // With bindMatches false, a missing size falls back to the first size and its
                    // defaults, instead of rejecting the code.
                    if (bindMatches && foundSizeIndex == -1)
                        return null;
                    if (foundSizeIndex == -1)
                        foundSizeIndex = 0;

                    // Keeps the characters before the size and drops the size, so option matching
                    // sees one contiguous string.
                    var prefix = (sizeIndex == 0) ? string.Empty : remainingCcode.Substring(0, sizeIndex);
                    remainingCcode = prefix + remainingCcode.Substring(sizeIndex + UnitSizes[foundSizeIndex].Value.Length);
                }

                // The defaults are cloned so that writing into retArray never alters Size.Default.
                retArray = useSizes ? (string[])UnitSizes[foundSizeIndex].Default.Clone()
                                    : (UnitSizes.Count == 1 ? (string[])UnitSizes[0].Default.Clone() : new string[0]);

                if (ConfigOptions.Count > 0)
                {
                    int iStep = 0;
                    // With 998, the outer loop below runs exactly once. Keys with variable-length
                    // options lower it to 0, allowing up to 999 passes.
                    int iStepLimit = 998; // Surgical match
                    pos = ConfigOptions.Count;
                    bool useCombinations = false;
                    int[] len = Enumerable.Repeat(-1, ConfigOptions.Count).ToArray();

                    for (int i = 0; i < ConfigOptions.Count; i++)
                    {
                        // A non-size key whose options differ in length switches on the
                        // combination search. In len, -1 marks a fixed-width key and 0 marks a key
                        // whose first option to try can advance.
                        if (ConfigOptions[i].name != "size" &&
                            ConfigOptions[i].options.Min(o => o.Length) != ConfigOptions[i].options.Max(o => o.Length))
                        {
                            iStepLimit = 0;
                            useCombinations = true;
                            len[i] = 0;
                        }
                    }

                    // Each pass scans all keys once. The loop stops once all characters are
                    // consumed (pos reaches 0) or the pass limit is used up.
                    for (; pos != 0 && iStepLimit < 999; iStepLimit++)
                    {
                        iStep = 0;
                        // pos counts the characters still unmatched, and iStep is the current
                        // offset in the remaining code.
                        pos = remainingCcode.Length;
                        int i = 0;
                        for (i = 0; i < ConfigOptions.Count; i++)
                        {
                            if (ConfigOptions[i].name != "size")
                            {
                                int startLen = 0;
                                // For a variable-length key, options before len[i] are skipped, so
                                // a later pass can prefer a longer option over a shorter option
                                // that is its prefix.
                                if (len[i] != -1) startLen = len[i];

                                for (int j = startLen; j < ConfigOptions[i].options.Length; j++)
                                {
                                    int optLen = ConfigOptions[i].options[j].Length;

                                    // Ordinal comparison at the current offset. The first option
                                    // that fits is taken for this pass.
                                    if (iStep + optLen <= remainingCcode.Length &&
                                        remainingCcode.Substring(iStep, optLen) == ConfigOptions[i].options[j])
                                    {
                                        iStep += optLen;
                                        pos -= optLen;
                                        retArray[i] = ConfigOptions[i].options[j];
                                        break;
                                    }
                                }
                            }
                        }

                        // A pass that leaves characters unmatched restarts from the defaults and,
                        // if combinations are on, moves to the next choice of starting options.
                        if (pos != 0)
                        {
                            iStep = 0;
                            pos = remainingCcode.Length;
                            retArray = useSizes ? (string[])UnitSizes[foundSizeIndex].Default.Clone()
                                               : (UnitSizes.Count == 1 ? (string[])UnitSizes[0].Default.Clone() : new string[0]);
                            if (useCombinations)
                            {
                                // Works like an odometer, starting from the last key. With version
                                // options ["A","AB"] followed by a key with ["X"], the code "ABX"
                                // first matches "A" and fails on "B". len[version] then becomes 1,
                                // and the next pass matches "AB" and "X", leaving pos at 0.
                                i--;
                                for (; i >= 0; i--)
                                {
                                    if (len[i] != -1)
                                    {
                                        if (len[i] < (ConfigOptions[i].options.Length - 1))
                                        {
                                            len[i]++;
                                            break;
                                        }
                                        len[i] = 0;
                                    }
                                }
                            }
                        }
                    }
                }

                // With no keys at all, pos stays 0 and the defaults list, which may be empty, is
                // returned.
                return (pos <= 0) ? retArray.ToList() : null;
            }

            /// <summary>
            /// Parses with size binding on, then requires the size to be a loaded size and every
            /// component to be one of its key's options. On success, parsedCode is UnitName plus
            /// the components, so the input's prefix casing is replaced. Keys missing from the
            /// input keep their defaults, so a shorter code can still validate.
            /// </summary>
            public bool ValidateCommercialCode(string comCode, out string parsedCode)
            {
                parsedCode = null;

                var components = ParseCommercialCode(comCode, bindMatches: true);
                if (components == null)
                    return false;

                int sizeIndex = GetKey("size");
                if (sizeIndex != -1 && !UnitSizes.Contains(components[sizeIndex]))
                    return false;

                for (int i = 0; i < ConfigOptions.Count; i++)
                {
                    if (!ConfigOptions[i].options.Contains(components[i])) 
                        return false;
                }

                parsedCode = UnitName + string.Join(string.Empty, components);
                return true;
            }
        }

        /// <summary>
        /// Held by value. Calls such as ConfigData.LoadUnitData(...) change this field directly.
        /// </summary>
        public sConfigData ConfigData;

        /// <summary>
        /// The getter rebuilds the code before returning it, so reading it can trigger a rate and
        /// generic-model recalculation when the selection has changed.
        /// </summary>
        public string CommercialCode
        {
            get
            {
                UpdateConfigLabel();
                return _CommercialCode;
            }
            set
            {
                // A blank value is reported as ParsingCodeError, with the value as the message
                // text, and the selection is left unchanged.
                if (string.IsNullOrWhiteSpace(value))
                {
                    SetMessage(new List<string> { value }, string.Empty, MessageTypes.ParsingCodeError);
                    return;
                }

                // _CommercialCode includes UnitName, so only a full code equal to the current one
                // short-circuits.
                if (_CommercialCode == value.Trim())
                    return;

                List<string> newConfig;

                newConfig = ConfigData.ParseCommercialCode(value, BindToMatches);

                if (newConfig == null)
                {
                    SetMessage(new List<string> { value }, string.Empty, MessageTypes.ParsingCodeError);
                    return;
                }

                ClearMessage();

                // A valid parse replaces every Indexes entry with that option's position.
                // PrevIndexes is not touched here.
                if (CheckConfiguration(newConfig))
                {
                    for (int i = 0; i < newConfig.Count; i++)
                        Indexes[i] = Array.IndexOf(Options[i], newConfig[i]);

                    UpdateConfigLabel();
                }
                else
                {
                    // FindOffendingOption sets Message only for pair conflicts. If the failure was
                    // a value outside a key's options, Message.Item1 is the empty list left by
                    // ClearMessage.
                    FindOffendingOption(newConfig);
                    SetMessage(Message.Item1, string.Empty, MessageTypes.IncompatibleOption);
                }
            }
        }

        public string UnitCode
        {
            get
            {
                return ConfigData.UnitCode;
            }
        }

        public string UnitName
        {
            get
            {
                return ConfigData.UnitName;
            }
        }

        public string[] Finders
        {
            get
            {
                // Split on single spaces, so consecutive spaces produce empty entries.
                return ConfigData.Finders.Split(new char[] { ' ' });
            }
        }

        public string[] NominalDataKeys
        {
            get
            {
                return ConfigData.NoD_Keys.Split(new char[] { ' ' });
            }
        }

        /// <summary>
        /// Parallel lists filled by LoadConfigs. Entry i of each list describes key i in
        /// ConfigOptions order, and Options[i] is the same array as ConfigOptions[i].options.
        /// </summary>
        public List<string> Names = new List<string>();
        public List<string[]> Options = new List<string[]>();
        public List<string[]> Texts = new List<string[]>();
        /// <summary>
        /// Indexes holds the selected option position per key. PrevIndexes holds the last accepted
        /// position, which option_IndexChanged and SetKey restore when a change is rejected.
        /// </summary>
        public List<int> Indexes = new List<int>();
        public List<int> PrevIndexes = new List<int>();

        public bool UnitRatePartial { get; private set; }
        public double UnitRateIta { get; private set; }
        public double UnitRateExp { get; private set; }
        /// <summary>
        /// A new array on each read. Slot 0 is always 0.0, slot 1 is the Ita rate and slot 2 the
        /// Exp rate.
        /// </summary>
        public double[] UnitRates
        {
            get { return new double[] { 0.0, UnitRateIta, UnitRateExp }; }
        }
        /// <summary>
        /// Per-key arrays sized to Indexes.Count. Linked marks with 1 the keys sharing one price
        /// item. The splitted and missing arrays hold each key's price or its unpriced option code.
        /// </summary>
        public int[] UnitLinkedRates { get; private set; }
        public double[] UnitSplittedItaRates { get; private set; }
        public double[] UnitSplittedExpRates { get; private set; }
        public string[] UnitMissingItaRates { get; private set; }
        public string[] UnitMissingExpRates { get; private set; }
        public string ConfiguratorNote { get; private set; }
        public string GenericModel { get; private set; }
        /// <summary>
        /// Item1 holds the message texts, Item2 an extra message and Item3 the kind. It is replaced
        /// as a whole by SetMessage, never changed in place.
        /// </summary>
        public Tuple<List<string>, string, MessageTypes> Message { get; private set; }
        public Tuple<string, RatesMessageTypes> RatesMessage { get; private set; }
        /// <summary>
        /// One entry per size option, filled by LoadConfigs. ByValue holds each key's default text
        /// and ByIndex that default's position, -1 when the default is not an option.
        /// </summary>
        public List<string[]> SizeDefaultsByValue { get; private set; }
        public List<int[]> SizeDefaultsByIndex { get; private set; }
        public int OptionIndex(int index)
        {
            return Indexes[index];
        }

        /// <summary>
        /// An unknown key gives Indexes[-1], which throws ArgumentOutOfRangeException.
        /// </summary>
        public int OptionIndex(string configKey)
        {
            return Indexes[Names.IndexOf(configKey)];
        }

        public void OptionIndex(string configKey, int value)
        {
            OptionIndex(Names.IndexOf(configKey), value);
        }

        public void OptionIndex(string configKey, string value)
        {
            // An unknown key or value reaches the core overload as -1 and is ignored there.
            OptionIndex(Names.IndexOf(configKey), Array.IndexOf(Options[Names.IndexOf(configKey)], value));
        }

        public void OptionIndex(int index, string value)
        {
            OptionIndex(index, Array.IndexOf(Options[index], value));
        }

        /// <summary>
        /// Core setter. Out-of-range key or option positions are silently ignored. A size change
        /// goes through size_IndexChanged, which may reset other keys to the size defaults. Any
        /// other key goes through option_IndexChanged, which checks pair rules and rolls back on a
        /// blocking conflict.
        /// </summary>
        public void OptionIndex(int index, int value)
        {
            if (index == -1 || index >= Indexes.Count())
                return;

            if ((value >= 0) && (value < Options[index].Length))
            {
                // The old position is saved first, so a rejected change in option_IndexChanged
                // restores exactly the value held before this call.
                PrevIndexes[index] = Indexes[index];
                Indexes[index] = value;
                if (index == sizeKeyIndex)
                    size_IndexChanged();
                else
                    option_IndexChanged(index);
            }
        }

        /// <summary>
        /// Applies a full selection at once, but only when the count matches and the result passes
        /// the pair checks. An option position out of range throws IndexOutOfRangeException while
        /// the config is being built.
        /// </summary>
        public bool UpdateIndexes(int[] indexes)
        {
            if (indexes.Length != Indexes.Count)
                return false;

            List<string> cfg = new List<string>();
            for (int i = 0; i < indexes.Length; i++)
                cfg.Add(Options[i][indexes[i]]);

            // The pair check may set Message even when it returns false.
            if (!CheckConfiguration(cfg))
                return false;

            Indexes = indexes.ToList();
            // Compared against PrevIndexes before that list is overwritten on the next line.
            bool sizeChanged = sizeKeyIndex != -1 ? !(PrevIndexes[sizeKeyIndex] == Indexes[sizeKeyIndex]) : false;

            PrevIndexes = indexes.ToList();
            // UpdateConfigLabel recalculates rates only when the code text changes, so the
            // non-size path refreshes rates explicitly.
            if (sizeChanged)
                size_IndexChanged();
            else
            {
                UpdateConfigLabel();
                GetUnitRates();
            }

            return true;
        }

        public int SizeIndex
        {
            get
            {
                return sizeKeyIndex != -1 ? Indexes[sizeKeyIndex] : -1;
            }
        }

        public int SizesNumber
        {
            get
            {
                return sizeKeyIndex != -1 ? Options[sizeKeyIndex].Length : 0;
            }
        }

        public bool BindToMatches
        {
            get;
            set;
        }

        /// <summary>
        /// SizeIndex is a position in the size options, which were built from UnitSizes, so it
        /// indexes UnitSizes directly.
        /// </summary>
        public bool IsThisSizeHidden
        {
            get
            {
                if (sizeKeyIndex == -1)
                    return false;
                return ConfigData.UnitSizes[SizeIndex].Hidden;
            }
        }

        /// <summary>
        /// Ignored until the engine is loaded. Once loaded, setting it reruns LoadConfigs, which
        /// resets every selection to the first size's defaults and sets BindToMatches back to true.
        /// </summary>
        public bool ShowHiddenSizes
        {
            get
            {
                return _ShowHiddenSizes;
            }
            set
            {
                if (isLoaded)
                {
                    _ShowHiddenSizes = value;
                    LoadConfigs();
                }
            }
        }

        /// <summary>
        /// Names of the keys changed by the last update. size_IndexChanged appends to it, while
        /// UpdateConfiguration and LoadSizeDefaults clear it.
        /// </summary>
        private List<string> changedList = new List<string>();

        private int sizeKeyIndex = -1;
        /// <summary>
        /// One LABEL table per supported language, each named after its language, so GetFieldText
        /// can switch languages without reloading.
        /// </summary>
        private DataSet dsLoc = new DataSet();
        /// <summary>
        /// Reused for every text lookup. Its Table, RowFilter and Sort are replaced on each
        /// GetFieldText call.
        /// </summary>
        private DataView dvTxt = new DataView();
        /// <summary>
        /// Filled once, during the first load, from the older rates source. Later calls only change
        /// its RowFilter.
        /// </summary>
        private DataView dvRates_OldLogic = new DataView();
        private string _CommercialCode = string.Empty;

        /// <summary>
        /// Price items carrying this value are treated as having no rate for that market.
        /// </summary>
        private const double MISSING_OPTION_PRICE = -9999;

        public bool isLoaded;
        public string loadingError;
        private bool _ShowHiddenSizes;

        /// <summary>
        /// Obsolete-unit visibility from ConfigHelpers decides whether hidden sizes are loaded. The
        /// other constructor takes this choice directly.
        /// </summary>
        public ConfigEngine(string unit_code)
        {
            ConfigHelpers.Init();
            LoadEngine(unit_code, ConfigHelpers.ShowObsoleteUnits);
        }

        public ConfigEngine(string unit_code, bool showHiddenSizes)
        {
            ConfigHelpers.Init();
            LoadEngine(unit_code, showHiddenSizes);
        }

        /// <summary>
        /// Does nothing while no code has been built. Otherwise resets every non-size key to the
        /// current size's defaults and rebuilds the code.
        /// </summary>
        public void ForceDefaultOptions()
        {
            if (string.IsNullOrEmpty(_CommercialCode))
                return;

            LoadSizeDefaults();
            UpdateConfigLabel();
        }

        /// <summary>
        /// Tells whether the key's selected option equals the value. "%" and "_" act as LIKE-style
        /// wildcards.
        /// </summary>
        public bool IsValue(string configKey, string configValue)
        {
            int c = Names.IndexOf(configKey);
            if (c == -1) return false;
            int ci;

            // Without wildcards, the test is an exact ordinal search in the key's options.
            if (!configValue.Contains("%") && !configValue.Contains("_"))
            {
                ci = Array.IndexOf(Options[c], configValue);
            }
            else
            {
                // Regex.Escape leaves "%" and "_" as they are, so they become ".*" and ".". For
                // example, "A%" becomes "^A.*$".
                string regexPattern = "^" + Regex.Escape(configValue)
                                              .Replace("%", ".*")
                                              .Replace("_", ".") + "$";

                Regex regex = new Regex(regexPattern);
                ci = Array.FindIndex(Options[c], item => item != null && regex.IsMatch(item));
            }
            // With a wildcard, only the first option matching the pattern is compared. With
            // options ["A1","A2"] and "A2" selected, "A%" gives false.
            return Indexes[c] == ci;
        }

        /// <summary>
        /// True when any of the values matches, through the single-value overload. A null array
        /// gives false.
        /// </summary>
        public bool IsValue(string configKey, params string[] configValues)
        {
            bool bRes = false;

            if (configValues == null)
                return false;

            foreach (string configValue in configValues)
                bRes |= IsValue(configKey, configValue);
            return bRes;
        }

        /// <summary>
        /// Size comparisons use culture-sensitive string ordering, not numbers. "100" sorts before
        /// "20", so sizes compare numerically only when they have equal width. Without a size key,
        /// every test returns false.
        /// </summary>
        public bool IsSizeLessThan(string size)
        {
            if (sizeKeyIndex == -1) return false;
            return (string.Compare(Options[sizeKeyIndex][Indexes[sizeKeyIndex]], size) < 0);
        }

        public bool IsSizeEqualToOrLessThan(string size)
        {
            if (sizeKeyIndex == -1) return false;
            return (string.Compare(Options[sizeKeyIndex][Indexes[sizeKeyIndex]], size) <= 0);
        }

        public bool IsSizeEqualTo(string size)
        {
            if (sizeKeyIndex == -1) return false;
            return (string.Compare(Options[sizeKeyIndex][Indexes[sizeKeyIndex]], size) == 0);
        }

        public bool IsSizeGreaterThan(string size)
        {
            if (sizeKeyIndex == -1) return false;
            return (string.Compare(Options[sizeKeyIndex][Indexes[sizeKeyIndex]], size) > 0);
        }

        public bool IsSizeEqualToOrGreaterThan(string size)
        {
            if (sizeKeyIndex == -1) return false;
            return (string.Compare(Options[sizeKeyIndex][Indexes[sizeKeyIndex]], size) >= 0);
        }

        public bool IsSizeInRange(string fromSize, string toSize)
        {
            if (sizeKeyIndex == -1) return false;
            return (string.Compare(Options[sizeKeyIndex][Indexes[sizeKeyIndex]], fromSize) >= 0) && (string.Compare(Options[sizeKeyIndex][Indexes[sizeKeyIndex]], toSize) <= 0);
        }

        /// <summary>
        /// Static forms of the same string comparisons, for size codes not tied to an engine
        /// instance.
        /// </summary>
        public static bool IsSizeLessThan(string current, string compareTo)
        {
            return (string.Compare(current, compareTo) < 0);
        }

        public static bool IsSizeEqualToOrLessThan(string current, string compareTo)
        {
            return (string.Compare(current, compareTo) <= 0);
        }

        public static bool IsSizeEqualTo(string current, string compareTo)
        {
            return (string.Compare(current, compareTo) == 0);
        }

        public static bool IsSizeGreaterThan(string current, string compareTo)
        {
            return (string.Compare(current, compareTo) > 0);
        }

        public static bool IsSizeEqualToOrGreaterThan(string current, string compareTo)
        {
            return (string.Compare(current, compareTo) >= 0);
        }

        public static bool IsSizeInRange(string current, string compareToStart, string compareToEnd)
        {
            return (string.Compare(current, compareToStart) >= 0) && (string.Compare(current, compareToEnd) <= 0);
        }

        /// <summary>
        /// Uses the selected size text. Without a size key the answer is false.
        /// </summary>
        public bool IsSizeHidden()
        {
            if (sizeKeyIndex == -1)
                return false;
            return IsSizeHidden(Options[sizeKeyIndex][Indexes[sizeKeyIndex]]);
        }

        public bool IsSizeHidden(string size)
        {
            // A size that is not loaded counts as not hidden.
            int idx = ConfigData.UnitSizes.IndexOf(size);
            return (idx != -1) && ConfigData.UnitSizes[idx].Hidden;
        }

        public string GetKeyDescription(string configKey)
        {
            int c = Names.IndexOf(configKey);
            if (c == -1) return string.Empty;
            return GetFieldText(configKey, Options[c][Indexes[c]], null);
        }

        public string GetKey(string configKey)
        {
            int c = Names.IndexOf(configKey);
            if (c == -1) return string.Empty;
            return Options[c][Indexes[c]];
        }

        public int GetKeyIndex(string configKey)
        {
            return Names.IndexOf(configKey);
        }

        public int GetValueIndex(string configKey, string keyValue)
        {
            return Array.IndexOf(GetKeyOptionList(configKey), keyValue);
        }

        /// <summary>
        /// Returns a copy, so changes made by the caller do not reach Options.
        /// </summary>
        public string[] GetKeyOptionList(string configKey)
        {
            int c = Names.IndexOf(configKey);
            if (c == -1) return null;
            return Options[c].ToArray();
        }

        /// <summary>
        /// Sets the value before any pair check, then runs the change handler. The return value
        /// tells whether the value stayed: option_IndexChanged may roll back to PrevIndexes. A size
        /// change keeps the size but may reset the other keys.
        /// </summary>
        public bool ForceKey(string configKey, string configValue)
        {
            int c = Names.IndexOf(configKey);
            int v = c == -1 ? -1 : Array.IndexOf(Options[c], configValue);

            if ((c == -1) | (v == -1))
                return false;

            Indexes[c] = v;
            if (c == sizeKeyIndex)
                size_IndexChanged();
            else
                option_IndexChanged(c);

            // False when option_IndexChanged restored the previous position.
            return (Indexes[c] == v);
        }

        public bool ForceKey(string configKey, int optionIndex)
        {
            int c = Names.IndexOf(configKey);
            if (c == -1)
                return false;
            if ((optionIndex < 0) | (optionIndex >= Options[c].Length))
                return false;
            return ForceKey(configKey, Options[c][optionIndex]);
        }

        public bool ExistKey(string configKey)
        {
            return (Names.IndexOf(configKey) == -1) ? false : true;
        }

        /// <summary>
        /// Checks the whole selection with the new value. On a conflict, the key goes back to
        /// PrevIndexes, the last accepted value. No change handler runs, so a size set here does
        /// not reset the other keys. Messages from the check are cleared before returning, and only
        /// the return value reports the conflict.
        /// </summary>
        public bool SetKey(string configKey, string configValue)
        {
            int c = Names.IndexOf(configKey);
            if (c == -1)
                return false;

            int v = Array.IndexOf(Options[c], configValue);
            if (v == -1)
                return false;

            int backupInd = Indexes[c];
            Indexes[c] = v;

            List<string> cfg = new List<string>();
            for (int i = 0; i < Indexes.Count; i++)
                cfg.Add(Options[i][Indexes[i]]);

            if (!CheckConfiguration(cfg))
                Indexes[c] = PrevIndexes[c];

            // PrevIndexes now holds the value from before this call, whether or not the new value
            // was kept.
            PrevIndexes[c] = backupInd;

            UpdateConfigLabel();
            ClearMessage();

            return (Indexes[c] == v);
        }

        public bool SetKey(string configKey, int optionIndex)
        {
            int c = Names.IndexOf(configKey);
            if (c == -1)
                return false;
            if ((optionIndex < 0) | (optionIndex >= Options[c].Length))
                return false;
            return SetKey(configKey, Options[c][optionIndex]);
        }

        /// <summary>
        /// Walks down from the size before the current one and selects the first size compatible
        /// with the current options, without resetting them. With loopToFirst false, only the
        /// immediate neighbour is tried. Returns false at the first size or when nothing fits.
        /// </summary>
        public bool SizePrevious(bool loopToFirst)
        {
            if (sizeKeyIndex == -1) return false;

            int s = Indexes[sizeKeyIndex] - 1;
            int e = 0; // First size

            if (s < e)
                return false;

            // Setting the end to the start limits the loop to a single candidate.
            if (!loopToFirst)
                e = s;

            var cfg = GetChosenOptions();
            for (int i = s; i >= e; i--)
            {
                cfg[sizeKeyIndex] = Options[sizeKeyIndex][i];
                if (CheckConfiguration(cfg))
                {
                    Indexes[sizeKeyIndex] = i;
                    PrevIndexes[sizeKeyIndex] = Indexes[sizeKeyIndex];
                    UpdateConfigLabel();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Mirror of SizePrevious going upward. With loopToLast false, only the next size is tried.
        /// </summary>
        public bool SizeNext(bool loopToLast)
        {
            if (sizeKeyIndex == -1) return false;

            int s = Indexes[sizeKeyIndex] + 1;
            int e = Options[sizeKeyIndex].Length; // Last size

            if (s >= e)
                return false;

            // s + 1 as an exclusive bound limits the loop to one candidate.
            if (!loopToLast)
                e = s + 1;

            var cfg = GetChosenOptions();
            for (int i = s; i < e; i++)
            {
                cfg[sizeKeyIndex] = Options[sizeKeyIndex][i];
                if (CheckConfiguration(cfg))
                {
                    Indexes[sizeKeyIndex] = i;
                    PrevIndexes[sizeKeyIndex] = Indexes[sizeKeyIndex];
                    UpdateConfigLabel();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True for keys touched by the last change, as recorded in changedList.
        /// </summary>
        public bool IsKeyChanged(string configKey)
        {
            return changedList.Contains(configKey);
        }

        // 0 = key
        // 1 = value
        public string[,] ReadKeyList()
        {
            // Returns null until LoadUnitData has succeeded, which is when StartIndex becomes
            // nonzero.
            if (ConfigData.StartIndex == 0) return null;

            string[,] outArr = new string[2, Names.Count];
            for (int i = 0; i < Names.Count; i++)
            {
                outArr[0, i] = Names[i];
                outArr[1, i] = Options[i][Indexes[i]];
            }
            return outArr;
        }

        /// <summary>
        /// Returns the live options array, so changes made by the caller alter the engine's size
        /// list.
        /// </summary>
        public string[] ReadSizeList()
        {
            if (sizeKeyIndex == -1) return null;
            return Options[sizeKeyIndex];
        }

        /// <summary>
        /// Builds a search string from the selected values using Finders, which has one token per
        /// key after key 0. "#" or "##" drops the value. A token made only of underscores keeps it.
        /// Any other token keeps the value only if it equals it. Example: values ["040","A","1"]
        /// with Finders "_ #" give "A".
        /// </summary>
        public string ReadDbSearchVersion()
        {
            string[] fCode;
            var valList = GetChosenOptions();

            fCode = ConfigData.Finders.Split(new char[] { ' ' });

            // Returns empty when the token count does not match the number of keys after the
            // first.
            if (fCode.Length != (valList.Count - 1))
                return string.Empty;

            for (int i = 0; i < fCode.Length; i++)
            {
                if ((fCode[i] == "#") | (fCode[i] == "##"))
                    valList[i + 1] = string.Empty;
                else if (fCode[i] != "_".PadLeft(fCode[i].Length, '_') & (fCode[i] != valList[i + 1]))
                    valList[i + 1] = string.Empty;
            }

            // The size value is always dropped, then every empty value is removed before joining.
            if (sizeKeyIndex != -1)
                valList[sizeKeyIndex] = "";
            valList.RemoveAll(v => v == string.Empty);

            // Without OldSynth_Ref, values are joined with spaces. With it, they are joined with
            // no separator and every "°" is removed.
            if (string.IsNullOrEmpty(ConfigData.OldSynth_Ref))
                return (string.Join(" ", valList.ToArray()));
            else
                return (string.Join("", valList.ToArray()).Replace("°", ""));
        }

        /// <summary>
        /// A position of -1 becomes an empty string, so the list always has one entry per key.
        /// </summary>
        public List<string> GetChosenOptions()
        {
            List<string> cfg = new List<string>();
            for (int i = 0; i < Indexes.Count; i++)
            {
                if (Indexes[i] == -1)
                    cfg.Add(string.Empty);
                else
                    cfg.Add(Options[i][Indexes[i]]);
            }
            return cfg;
        }

        /// <summary>
        /// Resets every non-size key to the current size's default. Without a size key, the first
        /// size row's defaults are used. PrevIndexes is kept in step, and changedList and messages
        /// are cleared.
        /// </summary>
        public void LoadSizeDefaults()
        {
            changedList.Clear();
            ClearMessage();

            for (int i = 0; i < Names.Count; i++)
            {
                if (sizeKeyIndex != i)
                {
                    // DefaultValue returns -1 when a default is not among the options, and that -1
                    // is stored as the selection.
                    Indexes[i] = ConfigData.DefaultValue((sizeKeyIndex == -1 ? 0 : Indexes[sizeKeyIndex]), i);
                    PrevIndexes[i] = Indexes[i];
                }
            }
        }

        /// <summary>
        /// Fills Texts as "option - description", or just the option when no description exists.
        /// Texts entries stay null until this runs, because LoadConfigs only allocates the arrays.
        /// </summary>
        public void ReloadConfigurationTexts()
        {
            for (int i = 0; i < Options.Count; i++)
            {
                for (int j = 0; j < Options[i].Length; j++)
                {
                    string descr = GetFieldText(Names[i], Options[i][j], null);
                    Texts[i][j] = Options[i][j] + (string.IsNullOrEmpty(descr) ? string.Empty : " - " + descr);
                }
            }
        }

        /// <summary>
        /// The option "-" selects the key-level label. Message texts and ConfiguratorNote use it.
        /// </summary>
        public string GetFieldText(string configKey)
        {
            return GetFieldText(configKey, "-");
        }

        /// <summary>
        /// Looks up localised text for a key and option. Rows for this unit are tried first. If
        /// there are none, generic rows with an empty Code are tried. When several unit rows exist,
        /// their OnlyIF conditions are matched against the current selection. Temperatures and
        /// pressures in the found text are then converted to the active unit system.
        /// </summary>
        public string GetFieldText(string configKey, string configValue, string language = null)
        {
            if (string.IsNullOrEmpty(configKey)) return string.Empty;
            if (string.IsNullOrEmpty(configValue)) configValue = string.Empty;

            // Values are placed inside quoted filter literals, so keys and options must not
            // contain single quotes.
            string filter = "`Code` = '" + ConfigHelpers.RemoveTwinSuffix(ConfigData.UnitCode) + "' AND `Item` = '" + configKey + "' AND `Option` = '" + configValue + "'";
            string configText = string.Empty; ;

            if (string.IsNullOrEmpty(language))
                language = ConfigHelpers.Language;

            // If invalid language (no translation, old browser etc.), set to english.
            if (!ConfigHelpers.SupportedLanguages.Contains(language))
                language = "en";

            dvTxt.Table = dsLoc.Tables[language];
            dvTxt.RowFilter = filter;
            // order by match with especific size
            dvTxt.Sort = "OnlyIF ASC";

            // Falls back to rows shared by all units, taking the first one.
            if (dvTxt.Count == 0)
            {
                filter = "`Code` = '' AND `Item` = '" + configKey + "' AND `Option` = '" + configValue + "'";
                dvTxt.RowFilter = filter;

                if (dvTxt.Count != 0)
                    configText = dvTxt[0]["Text"].ToString();
            }
            else if (dvTxt.Count == 1)
            {
                // A single unit row is used whatever its OnlyIF holds.
                configText = dvTxt[0]["Text"].ToString();
            }
            else
            {
                bool check = true;
                bool subCheck = true;
                string opif = string.Empty;

                try
                {
                    List<string> curCfg, opifCfg;

                    // Rows are walked from last to first in OnlyIF order. An unconditional row
                    // sets the text but the walk continues. The first conditional row that matches
                    // the selection wins and stops the walk.
                    for (int i = dvTxt.Count - 1; i >= 0; i--)
                    {
                        opif = dvTxt[i]["OnlyIF"].ToString();

                        if (string.IsNullOrEmpty(opif))
                        {
                            configText = dvTxt[i]["Text"].ToString();
                        }
                        else
                        {
                            // Any conditional row clears check, so the "txt+1" result below
                            // appears only when every row was unconditional or parsing threw.
                            check = false;
                            curCfg = GetChosenOptions();

                            // check defaults

                            if (opif.StartsWith("#"))
                            {
                                // "#" is replaced by the current value of key 0. With current size
                                // "040", the condition "#A" becomes "040A".
                                opif = opif.Replace("#", curCfg[0]);
                            }

                            opifCfg = ConfigData.ParseOnlyIf(opif);

                            // Conditional rows apply only when the unit has a size key and the
                            // condition names the current size.
                            if (opifCfg != null && sizeKeyIndex != -1 && curCfg[sizeKeyIndex] == opifCfg[sizeKeyIndex])
                            {
                                subCheck = true;
                                for (int j = 0; j < curCfg.Count; j++)
                                {
                                    // A condition field made only of dots, as wide as the current
                                    // value, matches anything. For a two-character field, ".." is
                                    // a wildcard while "A." must equal the value exactly.
                                    if (sizeKeyIndex != j && opifCfg[j] != ".".PadLeft(curCfg[j].Length, '.'))
                                    {
                                        subCheck = (opifCfg[j] == curCfg[j]);
                                        if (!subCheck)
                                            break;
                                    }
                                }
                                if (subCheck)
                                {
                                    configText = dvTxt[i]["Text"].ToString();
                                    break;
                                }
                            }
                        }
                    }
                }
                catch
                {
                    check = true;
                }

                // Returns the literal marker "txt+1" instead of any text.
                if (check)
                    return "txt+1";
            }

            try
            {
                // Each match needs leading whitespace, optional signs, digits, an optional decimal
                // part and the unit marker. A number at the very start of the text is not
                // converted. Numbers are parsed with the invariant culture, so "." is the decimal
                // separator. Each match is replaced by a space plus the converted unit's
                // ToString(true) text.
                UnitsConversion.Unit TU = new UnitsConversion.Unit(UnitsConversion.UnitTable.TemperatureTable);
                if (configText.Length > 0)
                {
                    ConfigHelpers.Init(); // Safety
                    UnitsConversion.Unit converted;

                    // In the metric system, values marked with ” are converted through the
                    // pressure table, from the PressureBar id to the PressurePsi id.
                    if (configText.Contains("”") && ConfigHelpers.IsMetricSystem)
                    {
                        UnitsConversion.Unit PU = new UnitsConversion.Unit(UnitsConversion.UnitTable.PressureTable);
                        MatchCollection matches = Regex.Matches(configText, "\\s[+-]*\\d+\\.*\\d*\\s*”");
                        foreach (Match match in matches)
                        {
                            double val = double.Parse(match.Value.Replace("”", string.Empty).Trim(), CultureInfo.InvariantCulture);
                            converted = PU.Convert(val, (byte)UnitsConversion.Units.PressureBar, (byte)UnitsConversion.Units.PressurePsi);
                            configText = configText.Replace(match.Value, " " + converted.ToString(true));
                        }
                    }

                    // In the metric system, Fahrenheit values are converted to Celsius.
                    if (configText.Contains("°F") && ConfigHelpers.IsMetricSystem)
                    {
                        MatchCollection matches = Regex.Matches(configText, "\\s[+-]*\\d+\\.*\\d*\\s*°F");
                        foreach (Match match in matches)
                        {
                            double val = double.Parse(match.Value.Replace("°F", string.Empty).Trim(), CultureInfo.InvariantCulture);
                            converted = TU.Convert(val, (byte)UnitsConversion.Units.TemperatureFahrenheit, (byte)UnitsConversion.Units.TemperatureCelsius);
                            configText = configText.Replace(match.Value, " " + converted.ToString(true));
                        }
                    }

                    // Outside the metric system, Celsius values are converted to Fahrenheit.
                    if (configText.Contains("°C") && !ConfigHelpers.IsMetricSystem)
                    {
                        MatchCollection matches = Regex.Matches(configText, "\\s[+-]*\\d+\\.*\\d*\\s*°C");
                        foreach (Match match in matches)
                        {
                            double val = double.Parse(match.Value.Replace("°C", string.Empty).Trim(), CultureInfo.InvariantCulture);
                            converted = TU.Convert(val, (byte)UnitsConversion.Units.TemperatureCelsius, (byte)UnitsConversion.Units.TemperatureFahrenheit);
                            configText = configText.Replace(match.Value, " " + converted.ToString(true));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // ignore conversion error
            }

            return configText;
        }

        /// <summary>
        /// Valid when FindOffendingOption finds nothing. A pair conflict also leaves its texts in
        /// Message.
        /// </summary>
        public bool CheckConfiguration(List<string> newConfig)
        {
            return (FindOffendingOption(newConfig) == -1);
        }

        /// <summary>
        /// Returns at once the first key whose value is not among its options, without setting a
        /// message. Otherwise checks each non-size key's value against the pair rules and returns
        /// the last key that hit a rule, or -1. Message is only set on a conflict, so an earlier
        /// message survives a clean check.
        /// </summary>
        public int FindOffendingOption(List<string> newConfig)
        {
            int result = -1;
            string mapKey;
            List<string> texts = new List<string>();

            for (int i = 0; i < newConfig.Count; i++)
            {
                // Check sizes validity
                if (!Options[i].Contains(newConfig[i]))
                    return i;

                if (sizeKeyIndex != i)
                {
                    mapKey = Names[i] + ":" + newConfig[i];
                    var match = CheckPairs(newConfig, mapKey);
                    // Only the first text of each conflict is kept, with ":" turned into "|".
                    if (match.Item1.Count > 0)
                    {
                        result = i;
                        texts.Add(match.Item1[0].Replace(":", "|"));
                    }
                }
            }

            if (texts.Count > 0)
            {
                SetMessage(texts, string.Empty, MessageTypes.IncompatibleOption);
            }

            return result;
        }

        /// <summary>
        /// Applies a full selection when it passes the pair checks. PrevIndexes is not updated, so
        /// a later rollback in option_IndexChanged returns to the values from before this call.
        /// </summary>
        public bool SetConfiguration(List<string> newConfig)
        {
            if (newConfig == null)
                return false;

            if (CheckConfiguration(newConfig))
            {
                for (int i = 0; i < newConfig.Count; i++)
                    Indexes[i] = Array.IndexOf(Options[i], newConfig[i]);

                UpdateConfigLabel();
                return true;
            }

            return false;
        }

        /// <summary>
        /// An empty unit code leaves isLoaded false with an empty loadingError. A missing LABEL
        /// table stops the load with loadingError set. LoadConfigs failures copy ConfigurationError
        /// into loadingError.
        /// </summary>
        private void LoadEngine(string unit_code, bool showHiddenSizes)
        {
            isLoaded = false;
            loadingError = string.Empty;

            if (string.IsNullOrEmpty(unit_code))
                return;

            ConfiguratorNote = string.Empty;
            ConfigData.UnitCode = unit_code;
            _ShowHiddenSizes = showHiddenSizes;

            // Loading all languages' table (this will help us not wasting more time later)
            foreach (string language in ConfigHelpers.SupportedLanguages)
            {
                // Every supported language is loaded up front, so GetFieldText only needs to
                // change a view's table.
                DataTable dt = ConfigHelpers.GetConfiguratorTable("LABEL", language);

                if (dt == null)
                {
                    loadingError = "Error: localization table is null for the given language.";
                    return;
                }

                dt.TableName = language;
                dsLoc.Tables.Add(dt);
            }

            // load the active code

            if (!LoadConfigs())
                return;

            // Read after LoadConfigs, because GetFieldText needs ConfigData.UnitCode and the
            // current selection.
            ConfiguratorNote = GetFieldText("note");
            // Set last. GetUnitRates_OldLogic relies on isLoaded being false during this first
            // load to fetch its rate table exactly once.
            isLoaded = true;
        }

        /// <summary>
        /// Rebuilds all per-key lists from freshly loaded unit data. Every key starts at position
        /// 0, which selects the first size, and then takes that size's defaults. Clearing
        /// _CommercialCode first makes UpdateConfigLabel see a change, so rates and the generic
        /// model are computed.
        /// </summary>
        private bool LoadConfigs()
        {
            ClearMessage();

            Names.Clear();
            Options.Clear();
            Texts.Clear();
            Indexes.Clear();
            PrevIndexes.Clear();
            changedList.Clear();

            // First: load data about unit

            if (!ConfigData.LoadUnitData(_ShowHiddenSizes))
            {
                loadingError = "Code: " + ConfigData.UnitCode + ", Name: " + ConfigData.UnitName + ", Error: " + ConfigData.ConfigurationError;
                return false;
            }

            _CommercialCode = string.Empty;
            // Size binding is switched back on every time the configuration is reloaded.
            BindToMatches = true;

            sizeKeyIndex = ConfigData.GetKey("size");
            for (int i = 0; i < ConfigData.ConfigOptions.Count; i++)
            {
                Names.Add(ConfigData.ConfigOptions[i].name);
                Options.Add(ConfigData.ConfigOptions[i].options);
                Texts.Add(new string[Options[i].Length]);
                Indexes.Add(0);
                PrevIndexes.Add(0);
            }

            LoadSizeDefaults();
            UpdateConfigLabel();

            SizeDefaultsByValue = new List<string[]>();
            SizeDefaultsByIndex = new List<int[]>();
            if (sizeKeyIndex != -1)
            {
                for (int j = 0; j < Options[sizeKeyIndex].Length; j++)
                {
                    string[] valModel = new string[Indexes.Count];
                    int[] valIdxModel = new int[Indexes.Count];

                    // first, search in the new code
                    for (int i = 0; i < Names.Count; i++)
                    {
                        int itemIndex = 0;
                        for (int k = 0; k < i; k++)
                        {
                            itemIndex += Options[k][0].Length;
                        }

                        // Each size's Default must have one entry per key. A shorter array throws
                        // here, and LoadConfigs has no catch.
                        valModel[i] = ConfigData.UnitSizes[j].Default[i];
                        valIdxModel[i] = ConfigData.DefaultValue(j, i);
                    }

                    SizeDefaultsByValue.Add(valModel);
                    SizeDefaultsByIndex.Add(valIdxModel);
                }
            }

            return true;
        }

        /// <summary>
        /// Runs after the size position has changed. If the other current options are not all
        /// compatible with the new size, they are reset to its defaults, and LoadSizeDefaults then
        /// also clears changedList. When no reset is needed, the size key stays recorded as
        /// changed.
        /// </summary>
        private void size_IndexChanged()
        {
            if (sizeKeyIndex == -1) return;
            if (Indexes[sizeKeyIndex] == -1) return;

            ClearMessage();

            changedList.Add(Names[sizeKeyIndex]);
            List<string> cfg = GetChosenOptions();
            cfg[sizeKeyIndex] = Options[sizeKeyIndex][Indexes[sizeKeyIndex]];

            if (!CheckConfiguration(cfg))
                LoadSizeDefaults();

            UpdateConfigLabel();
        }

        /// <summary>
        /// Keeps the new position if UpdateConfiguration accepts it. Otherwise restores the last
        /// accepted position, then rebuilds the code either way.
        /// </summary>
        private void option_IndexChanged(int index)
        {
            if (UpdateConfiguration(Names[index], Indexes[index]))
            {
                PrevIndexes[index] = Indexes[index];
            }
            else
            {
                Indexes[index] = PrevIndexes[index];
            }
            UpdateConfigLabel();
        }

        /// <summary>
        /// Resets both the configuration message and the rates message.
        /// </summary>
        private void ClearMessage()
        {
            SetMessage(new List<string>(), string.Empty, MessageTypes.None);
            SetRatesMessage(String.Empty, RatesMessageTypes.None);
        }

        private void SetMessage(List<string> text, string message, MessageTypes type)
        {
            Message = new Tuple<List<string>, string, MessageTypes>(text, message, type);
        }

        private void SetRatesMessage(string message, RatesMessageTypes type)
        {
            RatesMessage = new Tuple<string, RatesMessageTypes>(message, type);
        }

        /// <summary>
        /// Builds UnitName followed by each selected value in key order. With UnitName "ABC", size
        /// "040" and model "A", the result is "ABC040A". Rates and the generic model are recomputed
        /// only when the text differs from the previous code.
        /// </summary>
        private void UpdateConfigLabel()
        {
            string prevCfg = _CommercialCode;

            _CommercialCode = ConfigData.UnitName;
            for (int i = 0; i < Indexes.Count; i++)
            {
                if (sizeKeyIndex == i)
                {
                    // With binding off, the size is replaced by underscores of the same width,
                    // giving "ABC___A" in the example above.
                    if (BindToMatches)
                        _CommercialCode += Options[sizeKeyIndex][Indexes[sizeKeyIndex]];
                    else
                        _CommercialCode += "".PadLeft(Options[sizeKeyIndex][Indexes[sizeKeyIndex]].Length, '_');
                }
                else
                {
                    _CommercialCode += Options[i][Indexes[i]];

                    // exit if there aren't any ConfigOptions
                    if (ConfigData.ConfigOptions.Count == 0)
                        break;
                }
            }

            if (prevCfg != _CommercialCode)
            {
                GetUnitRates();
                GetGenericModel();
            }
        }

        /// <summary>
        /// Units without RateKeys use the price-list lookup. Units with RateKeys use the older rate
        /// table and its key rules.
        /// </summary>
        private void GetUnitRates()
        {
            if (string.IsNullOrEmpty(ConfigData.RateKeys))
                GetUnitRates_NewLogic();
            else
                GetUnitRates_OldLogic();
        }

        /// <summary>
        /// Prices the current code from the price list. No item means missing. One item gives the
        /// total unless it carries the missing-price marker. Several items are summed, and each
        /// one's price is stored against the key at its KeyTo position. All outputs are reset
        /// first.
        /// </summary>
        private void GetUnitRates_NewLogic()
        {
            UnitRateIta = 0;
            UnitRateExp = 0;
            UnitLinkedRates = new int[Indexes.Count];
            UnitSplittedItaRates = new double[Indexes.Count];
            UnitSplittedExpRates = new double[Indexes.Count];
            UnitMissingItaRates = new string[Indexes.Count];
            UnitMissingExpRates = new string[Indexes.Count];
            UnitRatePartial = false;
            SetRatesMessage(string.Empty, RatesMessageTypes.None);

            string productCode = ConfigHelpers.RemoveTwinSuffix(UnitCode);

            // Without size binding the code has underscores in place of the size, so no price is
            // looked up.
            if (!BindToMatches)
            {
                SetRatesMessage("not_applicable", RatesMessageTypes.None);
                return;
            }

            try
            {
                // Length of the unit name plus the selected size text. Linked positions from KeyTo
                // are turned into key indexes by subtracting it.
                int sizeOffset = (UnitName + GetKey("size")).Length;
                List<ConfigHelpers.PriceList> items = ConfigHelpers.GetUnitRates(productCode, _CommercialCode.Trim());

                if (items.Count == 0)
                {
                    SetRatesMessage("missing", RatesMessageTypes.NotFound);
                }
                else if (items.Count == 1)
                {
                    if ((items[0].Rate_Italy == MISSING_OPTION_PRICE) || (items[0].Rate_Export == MISSING_OPTION_PRICE))
                    {
                        SetRatesMessage("missing", RatesMessageTypes.NotFound);
                    }
                    else
                    {
                        UnitRateIta = items[0].Rate_Italy;
                        UnitRateExp = items[0].Rate_Export;
                        SetRatesMessage("commercialized", RatesMessageTypes.None);
                    }
                }
                else if (items.Count > 1)
                {
                    // If there are multiple pricelist items given a configurator code, then that correspond to multiple Keys.
                    // Resulting price = Sum of prices of multiple items

                    foreach (ConfigHelpers.PriceList item in items)
                    {
                        // KeyTo holds semicolon-separated 1-based positions in the commercial
                        // code. Items with more than one position mark those keys as linked. With
                        // "ABC" and size "040" the offset is 6, so "7;8" marks keys 1 and 2.
                        string[] keys = item.KeyTo.Split(';');
                        if (keys.Length > 1)
                        {
                            for (int i = 0; i < keys.Length; i++)
                                UnitLinkedRates[Convert.ToInt32(keys[i]) - sizeOffset] = 1;
                        }

                        // The first position, made 0-based, picks the key that receives this
                        // item's price. Position 6 with "ABC" and a three-character size maps to
                        // key 1.
                        int pos = Convert.ToInt32(keys[0]) - 1;
                        int idx = CommercialPositionToKeyIndex(pos);

                        if ((item.Rate_Italy == MISSING_OPTION_PRICE) || (item.Rate_Export == MISSING_OPTION_PRICE))
                        {
                            UnitRatePartial = true;
                            // The unpriced option is read from the item's own code, at the key's
                            // position and width.
                            string optCode = item.CommercialCode.Substring(pos, Options[idx][0].Length);

                            if (item.Rate_Italy == MISSING_OPTION_PRICE)
                            {
                                UnitMissingItaRates[idx] = optCode;
                            }
                            else
                            {
                                UnitRateIta += item.Rate_Italy;
                                UnitSplittedItaRates[idx] = item.Rate_Italy;
                            }

                            if (item.Rate_Export == MISSING_OPTION_PRICE)
                            {
                                UnitMissingExpRates[idx] = optCode;
                            }
                            else
                            {
                                UnitRateExp += item.Rate_Export;
                                UnitSplittedExpRates[idx] = item.Rate_Export;
                            }
                        }
                        else
                        {
                            UnitRateIta += item.Rate_Italy;
                            UnitRateExp += item.Rate_Export;
                            UnitSplittedItaRates[idx] = item.Rate_Italy;
                            UnitSplittedExpRates[idx] = item.Rate_Export;
                        }
                    }

                    // The total is kept even when some items were unpriced. Partial signals that
                    // it is incomplete.
                    if (UnitRatePartial)
                        SetRatesMessage("configured", RatesMessageTypes.Partial);
                    else
                        SetRatesMessage("configured", RatesMessageTypes.None);
                }
            }
            catch (Exception ex)
            {
                // Any failure marks a fatal error, but sums already added to the totals are left
                // as they are.
                SetRatesMessage("fatal_error", RatesMessageTypes.NotFound);
            }
        }

        /// <summary>
        /// Prices the code from the older rate table. An exact code row gives the total. Otherwise
        /// a base row is chosen that agrees with the current selection on the "*" and "+" keys of
        /// RateKeys. Keys marked "#" that differ from that base are priced from add-on rows. If any
        /// add-on is missing, the total is zeroed.
        /// </summary>
        private void GetUnitRates_OldLogic()
        {
            string filter;
            string[] rateKeys;
            string curCode = null;
            string ratesOption;
            List<string> ids = new List<string>();
            List<string> optionCodes = new List<string>();
            int i, n;

            UnitRateIta = 0;
            UnitRateExp = 0;
            UnitRatePartial = false;
            UnitSplittedItaRates = new double[Indexes.Count];
            UnitSplittedExpRates = new double[Indexes.Count];
            UnitMissingItaRates = new string[Indexes.Count];
            UnitMissingExpRates = new string[Indexes.Count];
            SetRatesMessage(string.Empty, RatesMessageTypes.None);

            if (!isLoaded && (dvRates_OldLogic.Table == null))
            {
                dvRates_OldLogic.Table = ConfigHelpers.GetUnitRatesFromOldDB(ConfigData.UnitName);
            }

            // Units whose code contains "60HZ", unbound sizes, or a missing rate table get no
            // price.
            if ((dvRates_OldLogic.Table == null) || (!BindToMatches) || UnitCode.Contains("60HZ"))
            {
                SetRatesMessage("not_applicable", RatesMessageTypes.None);
                return;
            }

            try
            {
                // The whole current code, including UnitName, is matched exactly first.
                dvRates_OldLogic.RowFilter = "Code = '" + _CommercialCode.Trim() + "'";

                if (dvRates_OldLogic.Count > 0)
                {
                    UnitRateIta = Convert.ToDouble(dvRates_OldLogic[0]["ItaRate"]);
                    UnitRateExp = Convert.ToDouble(dvRates_OldLogic[0]["ExpRate"]);

                    // #ITA/EXP splitted in components
                    if (sizeKeyIndex != -1)
                    {
                        UnitSplittedItaRates[sizeKeyIndex] = UnitRateIta;
                        UnitSplittedExpRates[sizeKeyIndex] = UnitRateExp;
                    }

                    SetRatesMessage("preconfigured", RatesMessageTypes.None);
                    return;
                }

                // Without RateKeys, nothing beyond an exact match can be priced.
                if (string.IsNullOrEmpty(ConfigData.RateKeys))
                {
                    SetRatesMessage("not_applicable", RatesMessageTypes.None);
                    return;
                }

                filter = UnitName + ConfigData.UnitSizes[SizeIndex].Value;
                rateKeys = ConfigData.RateKeys.Split(new char[] { ' ' });

                // Candidates start with unit name plus size. Rows containing "(" are excluded
                // because they are add-on rows.
                dvRates_OldLogic.RowFilter = "Code LIKE '" + filter + "*' AND Code NOT LIKE '%(%'";
                foreach (string code in dvRates_OldLogic.ToTable().AsEnumerable().Select(r => r.Field<string>("Code")).ToArray())
                {
                    // When a model key exists, a candidate must show the first model option at the
                    // model position.
                    if (!Names.Contains("model") || (Names.Contains("model") && code.Substring(filter.Length + GetKeyIndex("model") - 1, 1) == Options[GetKeyIndex("model")][0]))
                        ids.Add(code);
                }

                int optionsToMatch = 0;
                // RateKeys has one token per key. "*" keys must match and their values also prefix
                // the add-on codes. "+" keys must match only.
                for (i = 0; i < rateKeys.Length; i++)
                {
                    if (rateKeys[i] == "*")
                    {
                        optionCodes.Add(Options[i][Indexes[i]]);
                    }

                    if ((rateKeys[i] == "*") || (rateKeys[i] == "+")) optionsToMatch++;
                }

                // An empty entry keeps the add-on lookup loop able to try the bare base code.
                if ((optionCodes.Count == 0) || ((Names.Contains("model") && Options[GetKeyIndex("model")][0] == "°")))
                {
                    optionCodes.Add(string.Empty);
                }

                curCode = string.Empty;
                // The first candidate whose non-size "*" and "+" keys all equal the current values
                // is taken. Each key's value is read at filter.Length plus the key index minus 1.
                foreach (string idCode in ids)
                {
                    n = 0;
                    if (n < optionsToMatch)
                    {
                        for (i = 0; i < rateKeys.Length; i++)
                        {
                            if (sizeKeyIndex != i)
                            {
                                if ((rateKeys[i] == "*") || (rateKeys[i] == "+"))
                                {
                                    if (idCode.Substring(filter.Length + GetKeyIndex(Names[i]) - 1, Options[i][0].Length) == Options[i][Indexes[i]])
                                    {
                                        curCode = idCode;
                                        n++;
                                    }
                                }
                            }
                        }
                    }

                    if (n == optionsToMatch)
                        break;
                    else
                        curCode = string.Empty;
                }

                // With no matching candidate, curCode is empty, which normally finds no row and
                // reports the filter text as NotFound.
                dvRates_OldLogic.RowFilter = "Code = '" + curCode + "'";

                if (dvRates_OldLogic.Count == 0)
                {
                    UnitRateIta = 0;
                    UnitRateExp = 0;
                    SetRatesMessage(dvRates_OldLogic.RowFilter, RatesMessageTypes.NotFound);
                }
                else
                {
                    // All configurator code
                    UnitRateIta = Convert.ToDouble(dvRates_OldLogic[0]["ItaRate"]);
                    UnitRateExp = Convert.ToDouble(dvRates_OldLogic[0]["ExpRate"]);
                    // Slot 0 receives the base price as well as the totals.
                    UnitSplittedItaRates[0] = UnitRateIta;
                    UnitSplittedExpRates[0] = UnitRateExp;

                    // Single optioned rate

                    int rn = 0, rm = 0;
                    for (i = 0; i < Indexes.Count; i++)
                    {
                        // Only "#" keys whose selected value differs from the base row's value are
                        // priced separately.
                        if (
                                (sizeKeyIndex != i) &&
                                (Options[i][Indexes[i]] != curCode.Substring(filter.Length + GetKeyIndex(Names[i]) - 1, Options[i][0].Length)) &&
                                (rateKeys[i] == "#")
                           )
                        {
                            rn++;
                            ratesOption = Options[i][Indexes[i]];
                            // A soft_start value of "S" is looked up as "SOFT", with "-M" added
                            // when power_supply is "M".
                            if (Names[i] == "soft_start" && ratesOption == "S")
                            {
                                ratesOption = "SOFT";
                                if (Options[GetKeyIndex("power_supply")][Indexes[GetKeyIndex("power_supply")]] == "M")
                                {
                                    ratesOption += "-M";
                                }
                            }
                            // work on partials
                            for (int p = optionCodes.Count; p >= 0; p--)
                            {
                                // Tries the longest prefix of "*" values first, then shorter ones.
                                // With base "ABC040", prefixes ["A","1"] and option "X", it tries
                                // "ABC040A1_(X)", then "ABC040A_(X)", then "ABC040_(X)".
                                dvRates_OldLogic.RowFilter = "Code = '" + filter + string.Join(string.Empty, optionCodes.GetRange(0, p).ToArray()) + "_(" + ratesOption + ")'";
                                if (dvRates_OldLogic.Count > 0)
                                {
                                    rm++;
                                    UnitSplittedItaRates[i] = Convert.ToDouble(dvRates_OldLogic[0]["ItaRate"]);
                                    UnitSplittedExpRates[i] = Convert.ToDouble(dvRates_OldLogic[0]["ExpRate"]);
                                    UnitRateIta += UnitSplittedItaRates[i];
                                    UnitRateExp += UnitSplittedExpRates[i];
                                    break;
                                }
                            }
                            // rn counts add-ons needed and rm add-ons found, both cumulatively.
                            if (rn != rm)
                            {
                                UnitMissingItaRates[i] = ratesOption;
                                UnitMissingExpRates[i] = ratesOption;
                                UnitRatePartial = true;
                            }
                        }
                    }
                    // Any missing add-on zeroes both totals, while the per-key split prices
                    // already found are kept.
                    if (rn != rm)
                    {
                        UnitRateIta = 0;
                        UnitRateExp = 0;

                    }

                }
            }
            catch (Exception ex)
            {
                // On failure, totals are zeroed and the split arrays shrink to one element.
                SetRatesMessage("fatal_error", RatesMessageTypes.NotFound);
                UnitRateIta = 0;
                UnitRateExp = 0;
                UnitSplittedItaRates = new double[1];
                UnitSplittedExpRates = new double[1];
            }
        }

        /// <summary>
        /// Maps a 0-based character position in the full commercial code to the key whose field
        /// contains it, walking key widths from the end of UnitName. A position inside UnitName or
        /// past the last field returns ConfigOptions.Count.
        /// </summary>
        private int CommercialPositionToKeyIndex(int PositionIndex)
        {
            int keyIndex = 0;
            int commercialPos = UnitName.Length;

            for (int i = 0; i < ConfigData.ConfigOptions.Count; i++)
            {
                if ((PositionIndex >= commercialPos) && (PositionIndex < (commercialPos + ConfigData.ConfigOptions[i].options[0].Length)))
                {
                    break;
                }
                else
                {
                    commercialPos += ConfigData.ConfigOptions[i].options[0].Length;
                    keyIndex++;
                }
            }

            return keyIndex;
        }

        /// <summary>
        /// Strips a leading "+", "-" or "!" and anything from ":" on, then looks the name up. For
        /// "+model:A", start is 1 and the length is 7 - 1 = 6, giving "model". Returns -1 for
        /// unknown keys.
        /// </summary>
        private int GetPairIndex(string configKey)
        {
            int start = 0;
            int end = configKey.Length;

            if (configKey.StartsWith("+") || configKey.StartsWith("-") || configKey.StartsWith("!"))
                start = 1;
            if (configKey.Contains(":"))
                end = configKey.IndexOf(":") - start;
            return Names.IndexOf(configKey.Substring(start, end));
        }

        /// <summary>
        /// Same trimming as GetPairIndex, returning the bare key name.
        /// </summary>
        private string GetPairName(string pairKey)
        {
            int start = 0;
            int end = pairKey.Length;

            if (pairKey.StartsWith("+") || pairKey.StartsWith("-") || pairKey.StartsWith("!"))
                start = 1;
            if (pairKey.Contains(":"))
                end = pairKey.IndexOf(":") - start;
            return pairKey.Substring(start, end);
        }

        /// <summary>
        /// Returns everything after the first ":", for example "A|B" from "+model:A|B", or an empty
        /// string when there is no colon.
        /// </summary>
        private string GetPairValue(string pairKey)
        {
            if (!pairKey.Contains(":"))
                return string.Empty;
            return pairKey.Substring(pairKey.IndexOf(":") + 1);
        }

        /// <summary>
        /// Checks the changed key's current value against the current size's pair rules. A size
        /// conflict rejects the change with an IncompatibleSize message. Other conflicts produce a
        /// two-text message: the changed key with its value, then the conflicting keys. They reject
        /// only for rule type 0. When accepted, the possibly auto-fixed selection is applied to
        /// Indexes.
        /// </summary>
        private bool UpdateConfiguration(string configKey, int valueIndex)
        {
            List<string> cfg = GetChosenOptions();

            ClearMessage();

            Tuple<List<string>, int, string> ts;

            // GetKey here returns the selected value, so mapKey reads like "model:A".
            string mapKey = configKey + ":" + GetKey(configKey);

            string friendlyTxt = string.Empty;

            // CheckPairs may rewrite entries of cfg when it auto-fixes a conflict. The loop at the
            // end then applies those rewrites.
            ts = CheckPairs(cfg, mapKey);

            if (ts.Item1.Count == 0)
            {
                ClearMessage();
            }
            else
            {
                // "size" in the result means the value is not allowed with this size at all.
                if (ts.Item1.Contains("size"))
                {
                    SetMessage(
                        new List<string> { GetFieldText(GetPairName(mapKey)) + " (" + GetPairValue(mapKey) + ")" },
                        string.Empty,
                        MessageTypes.IncompatibleSize);
                    return false;
                }
                else
                {
                    var txtList = new List<string>();
                    txtList.Add(GetFieldText(GetPairName(mapKey)) + " (" + GetPairValue(mapKey) + ")");

                    friendlyTxt = string.Empty;
                    foreach (string pair in ts.Item1)
                    {
                        if (friendlyTxt.Length > 0)
                            friendlyTxt += ", ";
                        friendlyTxt += GetFieldText(GetPairName(pair)) + " (" + GetPairValue(pair) + ")";
                    }
                    txtList.Add(friendlyTxt);

                    // Type 0 rules block the change. Any other type leaves a warning and the
                    // change goes through.
                    SetMessage(txtList, ts.Item3, ts.Item2 == 0 ? MessageTypes.IncompatibleOption : MessageTypes.Warning);

                    if (ts.Item2 == 0)
                        return false;
                }
            }

            // Keys whose new position differs from the last accepted one, including auto-fixed
            // keys, are listed as changed.
            changedList.Clear();
            for (int i = 0; i < cfg.Count; i++)
            {
                if (PrevIndexes[i] != Array.IndexOf(Options[i], cfg[i]))
                    changedList.Add(Names[i]);
                Indexes[i] = Array.IndexOf(Options[i], cfg[i]);
                PrevIndexes[i] = Array.IndexOf(Options[i], cfg[i]);
            }

            return true;
        }

        /// <summary>
        /// Evaluates the size's pair rules whose text contains the changed key's name. Plain parts
        /// are conditions that must all equal the current values. A "+" part requires its value. A
        /// "-" part forbids it. Single-part rules report "size". The first rule that ends with
        /// found set and with conflicts returns those conflicts, plus the rule's type and message.
        /// </summary>
        private Tuple<List<string>, int, string> CheckPairs(List<string> newConfiguration, string newMapKey)
        {
            List<string> matches = new List<string>();
            List<Tuple<string, int, string>> currentPairs;
            Tuple<List<string>, int, string> result = new Tuple<List<string>, int, string>(new List<string>(), 0, string.Empty);

            // Without a size key, the rules stored on the first size row apply.
            if (sizeKeyIndex == -1)
            {
                if ((ConfigData.UnitSizes[0].Pairs.Count == 0) || (string.IsNullOrEmpty(newMapKey)))
                    return new Tuple<List<string>, int, string>(new List<string>(), 0, string.Empty);

                // Rules are selected by substring, so any rule whose text contains the key name
                // anywhere is considered.
                currentPairs = ConfigData.UnitSizes[0].Pairs.FindAll(o => o.Item1.Contains(GetPairName(newMapKey)));
            }
            else
            {
                if ((ConfigData.UnitSizes[Array.IndexOf(Options[sizeKeyIndex], newConfiguration[sizeKeyIndex])].Pairs.Count == 0) || (string.IsNullOrEmpty(newMapKey)))
                    return new Tuple<List<string>, int, string>(new List<string>(), 0, string.Empty);

                // The rules come from the size selected in the configuration being checked, not
                // the engine's current size.
                currentPairs = ConfigData.UnitSizes[Array.IndexOf(Options[sizeKeyIndex], newConfiguration[sizeKeyIndex])].Pairs.FindAll(o => o.Item1.Contains(GetPairName(newMapKey)));
            }


            if (currentPairs.Count == 0)
                return new Tuple<List<string>, int, string>(new List<string>(), 0, string.Empty);

            bool found;
            foreach (var pair in currentPairs)
            {
                // Each part has the form "[+|-|!]name:value", and parts are separated by spaces.
                string[] pairParts = pair.Item1.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                found = false;
                foreach (string pairPart in pairParts)
                {
                    int validIndex = GetPairIndex(pairPart);
                    string name = GetPairName(pairPart);
                    // A value list such as "A|B" counts as the current value when that value is in
                    // the list. With current value "B" it becomes "B".
                    string value = GetPairValue(pairPart);

                    // variable pair value check
                    if (value.Contains("|") && !value.Contains("_") && value.Split('|').Contains(newConfiguration[validIndex]))
                        value = newConfiguration[validIndex];

                    // A two-character value with one "_" copies the current character at that
                    // spot. "_1" against "31" becomes "31", but against "32" stays unequal.
                    if (value.Contains("_") && !value.Contains("|") && value.Length == 2)
                        value = value.Replace("_", newConfiguration[validIndex].Substring(value.IndexOf('_'), 1));

                    // Mixed lists try an exact hit first, then two-character wildcard items.
                    // "_1|A2" against "31" gives "31".
                    if (value.Contains("_") && value.Contains("|"))
                    {
                        var splt = value.Split('|');
                        if (splt.Contains(newConfiguration[validIndex]))
                            value = newConfiguration[validIndex];
                        else
                        {
                            foreach (var spltItem in splt.Where(o => o.Contains("_")).ToArray())
                            {
                                if (spltItem.Length == 2)
                                {
                                    if (spltItem.StartsWith("_") && newConfiguration[validIndex].Substring(1) == spltItem.Substring(1))
                                    {
                                        value = newConfiguration[validIndex].Substring(0, 1) + spltItem.Substring(1);
                                        break;
                                    }
                                    if (spltItem.EndsWith("_") && newConfiguration[validIndex].Substring(0, 1) == spltItem.Substring(0, 1))
                                    {
                                        value = spltItem.Substring(0, 1) + newConfiguration[validIndex].Substring(1);
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // Multi-part "+" rules report only the other parts' current values. found must
                    // come from a matching plain part for the rule to be reported.
                    if (pairPart.StartsWith("+"))
                    {
                        if (newConfiguration[validIndex] != value)
                        {
                            // A single "+" part means the whole size requires this value.
                            if (pairParts.Length == 1)
                            {
                                found = true;
                                matches.Add("size");
                            }
                            else
                            {
                                // Autofix: select a not conflicting value
                                foreach (var otherPairPart in pairParts.Where(o => !o.Contains(GetPairName(newMapKey))))
                                {
                                    // standard rule
                                    if (!matches.Contains(GetPairName(otherPairPart) + ":" + newConfiguration[GetPairIndex(otherPairPart)]))
                                        matches.Add(GetPairName(otherPairPart) + ":" + newConfiguration[GetPairIndex(otherPairPart)]);
                                }
                                // Falls back to naming the rule's own key when no other part
                                // produced a conflict.
                                if (matches.Count == 0)
                                {
                                    foreach (var otherPairPart in pairParts.Where(o => !o.Contains(name)))
                                    {
                                        // fallback to inverse rule
                                        if (!matches.Contains(GetPairName(name) + ":" + newConfiguration[validIndex]))
                                            matches.Add(name + ":" + newConfiguration[validIndex]);
                                    }
                                }
                            }
                        }
                    }
                    else if (pairPart.StartsWith("-"))
                    {
                        // The current value is one the rule forbids.
                        if (newConfiguration[validIndex] == value)
                        {
                            if (pairParts.Length == 1)
                            {
                                found = true;
                                matches.Add("size");
                            }
                            else
                            {
                                // The rule's first part gives the other key and its values. The
                                // "-" part gives this key and its forbidden values.
                                string[] subFromParts = pairParts[0].Split(':');
                                string[] subFromSubParts = subFromParts[1].Split('|');

                                string[] subToParts = pairPart.Substring(1).Split(':');
                                string[] subToSubParts = subToParts[1].Split('|');

                                bool autoResolutionMatches = false;
                                // Rules are selected by name substring, so any rule mentioning
                                // both key names counts.
                                var activeMaps = currentPairs.Where(p =>
                                                p.Item1.Contains(subFromParts[0]) &&
                                                p.Item1.Contains(subToParts[0])).ToList();

                                // Auto-resolution needs exactly two such rules whose value lists
                                // for each key add up to all of that key's options. For example,
                                // with 3 options, lists of 1 and 2 values qualify.
                                if (activeMaps.Count == 2)
                                {
                                    // 0:1 2:1 -
                                    // 0:2 2:N +
                                    string[] p1 = activeMaps[0].Item1.Split(new char[] { ' ' });
                                    string[] p2 = activeMaps[1].Item1.Split(new char[] { ' ' });

                                    string[] m11 = p1[0].Split(':')[1].Split('|');
                                    string[] m12 = p1[1].Split(':')[1].Split('|');

                                    string[] m21 = p2[0].Split(':')[1].Split('|');
                                    string[] m22 = p2[1].Split(':')[1].Split('|');

                                    int optCount1 = ConfigData.ConfigOptions[GetKeyIndex(subFromParts[0])].options.Length;
                                    int optCount2 = ConfigData.ConfigOptions[GetKeyIndex(subToParts[0])].options.Length;

                                    autoResolutionMatches =
                                        (optCount1 - m11.Length == m21.Length) &&
                                        (optCount2 - m22.Length == m12.Length);
                                }

                                // Writes the first allowed option of the forbidden key into the
                                // configuration being checked, then moves on without reporting a
                                // conflict.
                                if (autoResolutionMatches)
                                {
                                    // Autofix: select the first allowed value in And current map
                                    string preOption = ConfigData.ConfigOptions[GetKeyIndex(subToParts[0])].options.Where(m => !subToSubParts.Contains(m)).ToArray()[0];
                                    newConfiguration[GetKeyIndex(subToParts[0])] = preOption;
                                    continue;
                                }
                                else
                                {
                                    // Else: Just reset 
                                    foreach (var otherPairPart in pairParts.Where(o => !o.Contains(GetPairName(newMapKey))))
                                    {
                                        // standard rule
                                        if (!matches.Contains(GetPairName(otherPairPart) + ":" + newConfiguration[GetPairIndex(otherPairPart)]))
                                            matches.Add(GetPairName(otherPairPart) + ":" + newConfiguration[GetPairIndex(otherPairPart)]);
                                    }
                                    if (matches.Count == 0)
                                    {
                                        foreach (var otherPairPart in pairParts.Where(o => !o.Contains(name)))
                                        {
                                            // fallback to inverse rule
                                            if (!matches.Contains(GetPairName(name) + ":" + newConfiguration[validIndex]))
                                                matches.Add(name + ":" + newConfiguration[validIndex]);
                                        }
                                    }
                                }

                                if (matches.Count > 0)
                                {
                                    // A single "!" part whose value is currently selected cancels
                                    // this rule's conflicts.
                                    string[] notParts = pairParts.Where(o => o.StartsWith("!")).ToArray();
                                    if (notParts.Length == 1)
                                    {
                                        string notPart = pairParts.First(o => o.StartsWith("!"));
                                        if (newConfiguration[GetPairIndex(GetPairName(notPart))] == GetPairValue(notPart))
                                        {
                                            found = true;
                                            matches.Clear();
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (pairPart.StartsWith("!"))
                    {
                        // relevant
                    }
                    else
                    {
                        // A plain part that does not match clears the conflicts gathered so far
                        // and skips the rest of the rule.
                        if (newConfiguration[validIndex] != value)
                        {
                            found = false;
                            matches.Clear();
                            break;
                        }
                        else
                            found = true;
                    }
                }
                if ((found) && (matches.Count > 0))
                {
                    if (pairParts.Length == 1)
                    {
                        // Single-part rules always report a size conflict with type 0.
                        result = new Tuple<List<string>, int, string>(new List<string> { "size" }, 0, string.Empty);
                        break;
                    }
                    else
                    {
                        result = new Tuple<List<string>, int, string>(matches, pair.Item2, pair.Item3);
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Recomputed from UpdateConfigLabel whenever the commercial code text changes.
        /// </summary>
        private void GetGenericModel()
        {
            var parameters = BuildParameterDictionary(Names, Options, Indexes);

            GenericModel = ProcessRulesEngine(UnitCode, parameters);
        }

        /// <summary>
        /// Maps each key name to its selected value. Values that parse as int are stored as numbers
        /// so rule expressions can compare them, for example "040" becomes 40.
        /// </summary>
        private static Dictionary<string, object> BuildParameterDictionary(List<string> names, List<string[]> options, List<int> indexes)
        {
            var dict = new Dictionary<string, object>();

            for (int i = 0; i < names.Count; i++)
            {
                string paramName = names[i];
                int selectedIndex = indexes[i];
                string selectedValueStr = options[i][selectedIndex];

                if (int.TryParse(selectedValueStr, out int parsedInt))
                {
                    dict[paramName] = parsedInt;
                }
                else
                {
                    dict[paramName] = selectedValueStr;
                }
            }

            return dict;
        }

        /// <summary>
        /// Evaluates the database rules based on the Unit Code.
        /// Enforces a Fail-Fast behavior: Returns the first valid GenericModel or empty string.
        /// </summary>
        public static string ProcessRulesEngine(string unit_code, Dictionary<string, object> parameters)
        {
            // Fetched outside the try, so an exception here reaches the caller instead of the
            // empty-string return.
            var validRules = ConfigHelpers.FetchFilteredRules(unit_code);

            try
            {
                // 1. Evaluate Conditional Rules (Ignores System Defaults)
                foreach (var rule in validRules.Where(r => !string.IsNullOrWhiteSpace(r.Rules)))
                {
                    try
                    {
                        // Each rule's text is parsed as a boolean expression over a
                        // GenericModelRules argument. Key names in the text refer to entries of
                        // parameters. Rules are tried in the order FetchFilteredRules returns
                        // them.
                        var lambda = DynamicExpressionParser.ParseLambda<GenericModelRules, bool>(
                            ParsingConfig.Default,
                            false,
                            rule.Rules,
                            parameters);

                        // Invoked with the rule itself as the argument, so the expression can also
                        // read GenericModel and Rules.
                        if (lambda.Compile().Invoke(rule))
                        {
                            // 2. FAIL-FAST EARLY RETURN AND CLEAN ASSIGNMENT
                            return rule.GenericModel;
                        }
                    }
                    catch (System.Linq.Dynamic.Core.Exceptions.ParseException pe)
                    {
                        // Only parse errors skip a rule. Any other exception leaves the loop
                        // through the outer catch and ends with an empty string, without trying
                        // the remaining rules.
                        Console.WriteLine($"[DB SYNTAX ERROR] Skipping rule '{rule.Rules}'. Details: {pe.Message}");
                    }
                }

                // 3. Evaluate System Default
                var defaultRule = validRules.FirstOrDefault(r => string.IsNullOrWhiteSpace(r.Rules));
                // The first rule with blank Rules text acts as the default when no conditional
                // rule matches.
                if (defaultRule != null)
                {
                    return defaultRule.GenericModel;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[CRITICAL SYSTEM ERROR]: {ex.Message}");
                // Fall through to safety return below
            }

            // EX: Safety fallback (if fetching fails or no rules match)
            return string.Empty;
        }

        /// <summary>
        /// Argument type of each compiled rule expression and the row shape returned by
        /// FetchFilteredRules.
        /// </summary>
        internal class GenericModelRules
        {
            public string GenericModel { get; set; } = string.Empty;
            public string Rules { get; set; } = string.Empty;
        }

    }
}
