/*
 * Provides static database helpers for a product configurator. Init copies session settings
 * (units, language, catalog, user identity) into shared static fields, which later queries read.
 * The connection strings and attached-database tuples are not set by Init and must be assigned
 * before any query runs. Each query opens a short-lived SQLite connection to the configurator or
 * rates database, attaching a second database file when a join needs it. Most methods swallow
 * exceptions and return empty, null or zero results. The nested Accessory class loads accessory
 * rows with localized texts, prices and pair rules, mirrors those rules between accessories, and
 * adjusts selection and visibility from fan-coil plant and flange data.
 */
namespace Aldenex.Configurator
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SQLite;
    using System.Linq;
    using System.Windows.Forms;

    public static class ConfigHelpers
    {
        /// <summary>
        /// Defaults to true until Init runs; Init then sets it to true when either the air or the
        /// water temperature unit of the session is Celsius.
        /// </summary>
        public static bool IsMetricSystem = true;
        /// <summary>
        /// Copied from the session by Init; nothing else in the code shown reads it.
        /// </summary>
        public static bool ShowObsoleteUnits = false;

        /// <summary>
        /// Matched as a LIKE value against the WhichUser patterns in FilterSizesFromUserID; when
        /// empty, that clause is left out of the query.
        /// </summary>
        public static string Catalog;
        /// <summary>
        /// Default language for labels and accessory texts. GetAmbigousComCodes also appends it to
        /// column names such as Desc_ and FullName_, so its value decides which localized columns
        /// are read.
        /// </summary>
        public static string Language;
        public static string[] SupportedLanguages;
        /// <summary>
        /// Mail, level and numeric id together identify the user to the size filter in
        /// FilterSizesFromUserID; the mail clause is added only when the mail is non-empty.
        /// </summary>
        public static string UserMail;
        public static int UserLevel;
        public static int UserID;

        /// <summary>
        /// SQLite connection string for the configurator database, passed as-is to
        /// SQLiteConnection; Init does not set it.
        /// </summary>
        public static string DB_CONFIG;
        /// <summary>
        /// Connection string for the rates database used by GetUnitRates, GetUnitRatesFromOldDB and
        /// both GetPriceMultiplier overloads.
        /// </summary>
        public static string DB_RATES;
        /// <summary>
        /// Item1 is the database file path and Item2 its key. An empty Item2 means the file is
        /// attached or opened without a key; otherwise it is passed as KEY or Password.
        /// </summary>
        public static Tuple<string, string> DB_ATTACHED_UNITS;
        /// <summary>
        /// Attached as "arates" by LoadAccessories, because SQL_ACCEX_LOAD joins
        /// arates.accex_rates; same Item1 path and Item2 key convention as DB_ATTACHED_UNITS.
        /// </summary>
        public static Tuple<string, string> DB_ATTACHED_RATES;

        const string SQL_CONFIG_DEFINITION = "SELECT * FROM ConfigDefinition WHERE `Code` = @code;";
        /// <summary>
        /// {0} is filled with the string from FilterSizesFromUserID, either empty or "AND Size NOT
        /// LIKE ...". Ordering by length first puts "9" before "10", which plain text ordering
        /// would reverse.
        /// </summary>
        const string SQL_CONFIG_SIZES = "SELECT * FROM ConfigSizes WHERE `Code` = @code {0} ORDER BY LENGTH(`Size`), `Size`;";
        const string SQL_CONFIG_PAIRS = "SELECT * FROM ConfigPairs WHERE `Code` = @code ORDER BY `Size`";
        /// <summary>
        /// The language check counts rows over the whole table: if any label exists in the
        /// requested language, only that language is returned; otherwise all English rows are
        /// returned.
        /// </summary>
        const string SQL_CONFIG_LABEL = "SELECT * FROM ConfigLabels WHERE CASE WHEN (SELECT COUNT(*) FROM ConfigLabels WHERE `Lang` = @lang) <> 0 THEN `Lang` = @lang ELSE `Lang` = 'en' END;";
        const string SQL_FEATURE_DEFINITION = "SELECT * FROM FeatureDefinition WHERE `Code` = @code;";
        /// <summary>
        /// Each '#' in a stored Code becomes the single-character LIKE wildcard '_'. For the code
        /// "AB12", both "AB##" and "AB1#" match; "AB1#" keeps 3 literal characters against 2, so it
        /// sorts first and a caller taking the first row gets the most specific text.
        /// </summary>
        const string SQL_FEATURE_LABEL = "SELECT `Text` FROM FeatureLabels WHERE @code LIKE REPLACE(`Code`, '#', '_') AND CASE WHEN (SELECT COUNT(*) FROM FeatureLabels WHERE `Lang` = @lang) <> 0 THEN `Lang` = @lang ELSE `Lang` = 'en' END ORDER BY LENGTH(REPLACE(`Code`, '#', '')) DESC;"; /* cerca la corrispondenza più lunga all'interno della stringa! */
        /// <summary>
        /// The prefix match means "ABC" returns every row whose Code starts with "ABC", and an
        /// empty code matches all rows.
        /// </summary>
        const string SQL_UNITRATES_OLD = "SELECT * FROM old_rates WHERE `Code` LIKE @code || '%';"; /* restituisce tutto lo storico, da gestire nel form di riferimento il valore della data da visualizzare, impostata dall'utente */
        /// <summary>
        /// A row counts when the unit code matches UnitMatch as a LIKE pattern. A pattern
        /// containing a wildcard is also cut at its first '%': for "AB%C", LTRIM removes the
        /// leading A and B, leaving "%C", which is then removed from the pattern to give "AB%". A
        /// pattern with '_' but no '%' trims to an empty string, and REPLACE leaves it as is, so
        /// "A_C" becomes "A_C%".
        /// </summary>
        const string SQL_CONFIG_ISVISIBLE = "SELECT COUNT(*) FROM FilterList WHERE @unitCode LIKE `UnitMatch` OR CASE WHEN (LENGTH(`UnitMatch`) > LENGTH(REPLACE(`UnitMatch`, '%', '')) OR LENGTH(`UnitMatch`) > LENGTH(REPLACE(`UnitMatch`, '_', ''))) THEN @unitCode LIKE REPLACE(`UnitMatch`, LTRIM(`UnitMatch`, REPLACE(`UnitMatch`, '%', '')), '') || '%' ELSE `UnitMatch` = @unitCode END;"; /* removes all trailing chars after '%' */
        /// <summary>
        /// CommercialCode in the table is a LIKE pattern tested against the given commercial code,
        /// so a single row can cover a whole family of codes.
        /// </summary>
        const string SQL_CONFIG_RATES = "SELECT * FROM rates WHERE `UnitCode` = @ucode AND @ccode LIKE `CommercialCode` ORDER BY `KeyTo`;";
        /// <summary>
        /// Longer rules come first, so callers that walk the list in order reach the more specific
        /// rules before the shorter ones.
        /// </summary>
        const string SQL_CONFIG_GENERICMODEL = "SELECT `GenericModel`, `Rules` FROM `ConfigGenericModel` WHERE `Code` = @ucode ORDER BY LENGTH(`Rules`) DESC, `Rules` DESC;";

        /// <summary>
        /// ComCode is a LIKE pattern applied to the commercial code; UnitCode must match exactly.
        /// </summary>
        const string SQL_ACCEX_HASSOME = "SELECT count(*) FROM AccexDefinition WHERE `UnitCode` = @uCode AND @commercialCode LIKE `ComCode`;";
        /// <summary>
        /// Description and familyDescription use the requested language per accessory and fall back
        /// to English only when that accessory has no row in the language. The LEFT JOIN keeps
        /// accessories with no rate row, and their NI reads as NULL. UnitCode and ComCode are LIKE
        /// patterns. Rows are grouped by the family header's SortBy value, then by family, id and
        /// radio tag. The query fails unless arates is attached.
        /// </summary>
        const string SQL_ACCEX_LOAD = @"SELECT ad.`accID`, `accName`, (SELECT `Description` FROM AccexLabels AS al WHERE ad.`accID` LIKE al.`accID` AND (`lang` = @language OR (`lang` = 'en' AND NOT EXISTS (SELECT 1 FROM AccexLabels WHERE ad.`accID` LIKE `accID` AND `lang` = @language)))) AS `Description`, `NI`, `NIinstalled`, `quantity`, `required`, `family`, (SELECT `Description` FROM AccexLabels AS al WHERE al.`accID` = 'header_' || ad.`family` AND (`lang` = @language OR (`lang` = 'en' AND NOT EXISTS (SELECT 1 FROM AccexLabels WHERE `accID` = 'header_' || ad.`family` AND `lang` = @language)))) AS `familyDescription`, `radioTag`, `settable`, `factoryInstalled`, `multipack`, `preassembled` FROM AccexDefinition AS ad LEFT JOIN arates.accex_rates AS ar ON ad.`accID` = ar.`accID` WHERE @unitCode LIKE `UnitCode` AND @commercialCode LIKE `ComCode` ORDER BY (SELECT `SortBy` FROM AccexLabels AS al WHERE al.`accID` = 'header_' || ad.`family`) ASC, `family` ASC, ad.`accID` ASC, `radioTag` ASC;";
        /// <summary>
        /// Same per-id language fallback as the Description column of SQL_ACCEX_LOAD, with accID as
        /// a LIKE pattern tested against the given id.
        /// </summary>
        const string SQL_ACCEX_LOCALIZATION = "SELECT `Description` FROM AccexLabels WHERE @id LIKE `accID` AND (`lang` = @language OR (`lang` = 'en' AND NOT EXISTS (SELECT 1 FROM AccexLabels WHERE @id LIKE `accID` AND `lang` = @language)));";
        /// <summary>
        /// Returns the raw pair text and rule for one accessory name; GetPairs reads them and
        /// BuildTwins interprets the leading sign of Pair.
        /// </summary>
        const string SQL_ACCEX_PAIRS = "SELECT `Pair`, `Rule` FROM AccexPairs WHERE `accName` = @accessoryName AND @commercialCode LIKE `ComCode`;";

        #region Helpers
        /// <summary>
        /// Reads the current session each time it is called. Several methods call it first so that
        /// Language, Catalog and the user fields reflect the session at the moment of the query.
        /// </summary>
        public static void Init()
        {
            IsMetricSystem = zentaVio.MySession.Current.AppSystem.AirTemperature == UnitsConversion.Unit.Temperature.Celsius || zentaVio.MySession.Current.AppSystem.WaterTemperature == UnitsConversion.Unit.Temperature.Celsius;
            ShowObsoleteUnits = zentaVio.MySession.Current.showOOP;

            Catalog = zentaVio.Generic.CountryInfo.Catalog;
            Language = zentaVio.MySession.Current.oLang.Application;
            SupportedLanguages = zentaVio.MySession.Current.oLang.ToArray(zentaVio.Generic.LanguageObject.WhichArea.Application);

            UserMail = zentaVio.MySession.Current.User.Email;
            UserLevel = zentaVio.MySession.Current.User.Level;
            UserID = zentaVio.MySession.Current.User.ID;
        }

        /// <summary>
        /// One row of the rates table; Hide is read from the HideFromList column.
        /// </summary>
        public class PriceList
        {
            public string CommercialCode { get; set; }
            public string KeyTo { get; set; }
            public double Rate_Italy { get; set; }
            public double Rate_Export { get; set; }
            public bool Hide { get; set; }
        }

        /// <summary>
        /// restituisce il set completo delle tariffe per l'unità scelta
        /// </summary>
        /// <param name="unitCode"></param>
        /// <param name="commercialCode"></param>
        /// <returns></returns>
        public static List<PriceList> GetUnitRates(string unitCode, string commercialCode)
        {
            var result = new List<PriceList>();

            try
            {
                using (var connection = new SQLiteConnection(DB_RATES))
                {
                    connection.Open();

                    using (var command = new SQLiteCommand(connection))
                    {
                        command.CommandText = SQL_CONFIG_RATES;
                        command.Parameters.AddWithValue("ucode", unitCode);
                        command.Parameters.AddWithValue("ccode", commercialCode);
                        // Rows come back ordered by KeyTo, as set in SQL_CONFIG_RATES.
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                                result.Add(new PriceList()
                                {
                                    CommercialCode = reader["CommercialCode"].ToString(),
                                    KeyTo = reader["KeyTo"].ToString(),
                                    Rate_Italy = Convert.ToDouble(reader["Rate_Italy"]),
                                    Rate_Export = Convert.ToDouble(reader["Rate_Export"]),
                                    Hide = Convert.ToBoolean(reader["HideFromList"])
                                });
                        }
                    }
                }
            }
            catch (Exception) { }

            return result;
        }

        /// <summary>
        /// restituisce il set completo delle tariffe per la data unità, dall'orgine delle revisioni prezzi
        /// </summary>
        /// <param name="unitName"></param>
        /// <returns></returns>
        public static DataTable GetUnitRatesFromOldDB(string unitName)
        {
            // The result ends as a DataTable on every path: the loaded rows, or a new empty table
            // from the catch.
            var result = (DataTable)null;

            try
            {
                using (var connection = new SQLiteConnection(DB_RATES))
                {
                    connection.Open();

                    using (var command = new SQLiteCommand(connection))
                    {
                        command.CommandText = SQL_UNITRATES_OLD;
                        // A null name becomes an empty string, and with the appended '%' the query
                        // then returns the whole old_rates table.
                        command.Parameters.AddWithValue("@code", unitName ?? string.Empty);
                        using (var reader = command.ExecuteReader())
                        {
                            result = new DataTable();
                            result.Load(reader);

                        }
                    }
                }    
            }
            catch (Exception) { result = new DataTable(); }

            return result;
        }

        /// <summary>
        /// restituisce il coefficiente richiesto
        /// </summary>
        /// <param name="priceType"></param>
        /// <returns></returns>
        public static double GetPriceMultiplier(string priceType)
        {
            // Any failure, and any string that does not parse, gives 0.
            var result = (double)0;
            try
            {
                // Parsing ignores case, so "europubblico" gives EuroPubblico; numeric text such as
                // "1" also parses. For the four EGR types the overload returns a double array, the
                // unboxing cast throws, and the catch returns 0, so only the two Euro types yield
                // a real multiplier here. An undefined number such as "9" has no enum name, finds
                // no row, and gives 0.
                if (Enum.TryParse(priceType, true, out PriceType type))
                    return (double)GetPriceMultiplier(type);
            }
            catch { return (double)0; }

            return result;
        }
        /// <summary>
        /// The return type varies by request: EGRunit gives a double[3] of multiplier, parts and
        /// remaining years; EGRmain, EGRvisit and EGRextra all give the same double[3] of those
        /// three values in that order; every other type gives a boxed double. Any exception gives a
        /// boxed 0.0, so callers must check the runtime type before using the value.
        /// </summary>
        public static object GetPriceMultiplier(PriceType priceType, string unitCode = null)
        {
            var result = (double)0;
            // Example: a years column of 2 stores 5 - 2 = 3 in the third element of the EGRunit
            // array.
            var years = 5; /* default garanzia unità */
            try
            {
                using (var connection = new SQLiteConnection(DB_RATES))
                {
                    connection.Open();

                    /* singolo fattore per ciascun EGR -> prezzo = prezzo unità (da listino scelto) x coefficiente EGR */
                    if (priceType == PriceType.EGRunit)
                    {
                        // When the unit has no EGRbyUnit row, the array is returned with all three
                        // values at 0.
                        var egrParams = new double[3];
                        using (var command = new SQLiteCommand("SELECT `multiplier`, `parts`, `years` FROM EGRbyUnit WHERE `UnitCode` = @Code;", connection))
                        {
                            command.Parameters.AddWithValue("@Code", unitCode);
                            using (var reader = command.ExecuteReader())
                            {
                                if (reader.HasRows)
                                {
                                    // Only the first matching row is read, even if the unit has
                                    // several.
                                    reader.Read();

                                    egrParams[0] = Convert.ToDouble(reader["multiplier"]);
                                    egrParams[1] = Convert.ToDouble(reader["parts"]);
                                    egrParams[2] = years - Convert.ToInt32(reader["years"]);
                                }
                            }
                        }

                        return egrParams;
                    }

                    /* un unico valore prima o dopo l'intervento -> prezzo EGR x coefficiente scelto */
                    if (priceType == PriceType.EGRmain || priceType == PriceType.EGRvisit || priceType == PriceType.EGRextra)
                    {
                        var result3 = new double[3];
                        // The command text given here is replaced before anything runs; only the
                        // three key lookups below are executed.
                        using (var command2 = new SQLiteCommand("SELECT `EGRmain`, `EGRvisit`, `EGRextra` FROM multipliers;", connection))
                        {
                            command2.Connection = connection;

                            command2.CommandText = "SELECT `value` FROM multipliers WHERE `key` = 'EGRmain';";
                            result3[0] = Convert.ToDouble(command2.ExecuteScalar());

                            command2.CommandText = "SELECT `value` FROM multipliers WHERE `key` = 'EGRvisit';";
                            result3[1] = Convert.ToDouble(command2.ExecuteScalar());

                            command2.CommandText = "SELECT `value` FROM multipliers WHERE `key` = 'EGRextra';";
                            result3[2] = Convert.ToDouble(command2.ExecuteScalar());
                        }
                        return result3;
                    }

                    using (var command = new SQLiteCommand("SELECT `value` FROM multipliers WHERE `key` = @ptype;", connection))
                    {
                        // The key is the enum member name, so EuroInstallatore looks up the row
                        // whose key is 'EuroInstallatore'.
                        command.Parameters.AddWithValue("@ptype", Enum.GetName(typeof(PriceType), priceType));
                        result = Convert.ToDouble(command.ExecuteScalar());
                    }
                }
            }
            catch { }

            return result;
        }
        /// <summary>
        /// restituisce il/i codice/i articolo ammissibili (o null se non ce ne sono)
        /// </summary>
        /// <param name="newConfig"></param>
        /// <param name="unitCode"></param>
        /// <param name="matchedCodes"></param>
        /// <returns></returns>
        public static bool GetDecodeComCode(string newConfig, string unitCode, out string[] matchedCodes)
        {
            // matchedCodes stays null whenever the method returns false.
            matchedCodes = null;
            // Matches are collected in a list that lives outside the try, so units already
            // accepted before an exception are still returned.
            var matches = new List<string>();

            try
            {
                /* PULIRE SEMPRE CON IL TRIM !!!!! */
                newConfig = newConfig.Trim();

                /* se l'unit_code non è vuoto, sto facendo la decodifica di una SOLA unità, quindi mi ci connetto e basta */
                if (!string.IsNullOrEmpty(unitCode))
                {
                    // With a unit code given, only that unit is loaded and tested against the
                    // commercial code.
                    var cfg = new ConfigEngine.sConfigData() { UnitCode = unitCode };
                    if (cfg.LoadUnitData(false))
                    {
                        // On success the out string is the value assigned to the new engine's
                        // CommercialCode just below.
                        if (cfg.ValidateCommercialCode(newConfig, out string errmsg))
                        {
                            /* codice ammesso, procedo all'obiect activation e ritorno tutto intero a chi mi ha chiamato */
                            var config = new ConfigEngine(cfg.UnitCode, false) { CommercialCode = errmsg };
                            // The unit counts as a match only when the engine's CommercialCode
                            // reads back equal to the string it was given.
                            if (config.CommercialCode == errmsg)
                                matches.Add(config.UnitCode);
                        }
                    }
                }
                else
                {
                    /* sto effettuando una decodifica completa, quindi passo in rassegna TUTTE le possibilità alla ricerca dell'unità corretta */
                    using (var connection = new SQLiteConnection(DB_CONFIG))
                    {
                        // The configurator connection is needed because the candidate query joins
                        // ConfigDefinition with the attached unit database.
                        connection.Open();

                        using (var command = new SQLiteCommand(connection))
                        {
                            /* mi connetto alla attached DB dove ci sono i codici prima ancora di eseguire il ciclo */
                            if (string.IsNullOrEmpty(DB_ATTACHED_UNITS.Item2))
                                command.CommandText = string.Format("ATTACH DATABASE '{0}' AS aunits;", DB_ATTACHED_UNITS.Item1);
                            else
                                command.CommandText = string.Format("ATTACH DATABASE '{0}' AS aunits KEY '{1}';", DB_ATTACHED_UNITS.Item1, DB_ATTACHED_UNITS.Item2);

                            // The attach runs once, before the candidate loop; the alias aunits is
                            // then used in the join below.
                            command.ExecuteNonQuery();

                            // Candidates are non-obsolete units whose Name is a prefix of the
                            // code: a unit named "AB" matches "AB123X". SQLite LIKE ignores ASCII
                            // case. Every candidate is still fully validated in the loop, so
                            // several units can match one code.
                            command.CommandText = "SELECT cd.`Code` FROM ConfigDefinition AS cd JOIN aunits.Units AS un ON cd.`Code` = un.`Code` WHERE un.`isObsolete` = 0 AND @comCode LIKE (cd.`Name` || '%');";
                            command.Parameters.AddWithValue("@comCode", newConfig);

                            using (var reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    var cfg = new ConfigEngine.sConfigData() { UnitCode = reader[0].ToString() };
                                    if (cfg.LoadUnitData(false))
                                    {
                                        if (cfg.ValidateCommercialCode(newConfig, out string errmsg))
                                        {
                                            /* codice ammesso, procedo all'obiect activation e ritorno tutto intero a chi mi ha chiamato */
                                            var config = new ConfigEngine(cfg.UnitCode, false) { CommercialCode = errmsg };
                                            if (config.CommercialCode == errmsg)
                                                matches.Add(config.UnitCode);
                                        }
                                    }
                                }
                            }
                            // The detach runs after the reader is disposed; while a reader is open
                            // on the connection, SQLite does not allow the database to be
                            // detached.
                            command.CommandText = string.Format("DETACH DATABASE aunits;");
                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch { }

            // Returning false leaves matchedCodes null; returning true gives a non-empty array.
            if (matches.Count == 0)
                return false;

            matchedCodes = matches.ToArray();
            return true;
        }

        /// <summary>
        /// returns a list of "ambigous codes", can be filtered by catalog
        /// when catalog_constrain is NULL, it returns all codes from all catalogs!
        /// </summary>
        /// <param name="codes"></param>
        /// <param name="catalog_constrain"></param>
        /// <returns></returns>
        public static List<Tuple<string, string, string, string, string>> GetAmbigousComCodes(string[] codes, string catalog_constrain = null)
        {
            // Each tuple holds the unit code, the subtype description, the catalog, the catalog
            // description and the unit full name, in that order.
            var results = new List<Tuple<string, string, string, string, string>>();

            // A null or empty array returns the empty list without opening any database.
            if (codes == null || codes.Length == 0)
                return results;

            try
            {
                /* io la voglio non in sola lettura .... ATTACH DATABASE NON permesso in sola lettura */
                using (var connection = new SQLiteConnection())
                {
                    /* mi connetto alla attached DB dove ci sono i codici */
                    if (string.IsNullOrEmpty(DB_ATTACHED_UNITS.Item2))
                        connection.ConnectionString = "Data Source = " + DB_ATTACHED_UNITS.Item1;
                    else
                        connection.ConnectionString = "Data Source = " + DB_ATTACHED_UNITS.Item1 + "; Password = " + DB_ATTACHED_UNITS.Item2;

                    // The unit database file is opened directly here, not attached, using the path
                    // and optional password from DB_ATTACHED_UNITS.
                    connection.Open();

                    using (var command = new SQLiteCommand(connection))
                    {
                        // One named parameter per code builds the IN list: three codes give
                        // "@code0, @code1, @code2". A null entry is bound as an empty string.
                        var codeParams = new List<string>();
                        for (int i = 0; i < codes.Length; i++)
                        {
                            codeParams.Add("@code" + i);
                            command.Parameters.AddWithValue("@code" + i, codes[i] ?? string.Empty);
                        }
                        var sqlCODES = string.Join(", ", codeParams);
                        string sqlCATALOG = string.Empty;

                        // A blank constraint adds no catalog filter, so units from every catalog
                        // in the current language are returned.
                        if (!string.IsNullOrWhiteSpace(catalog_constrain))
                        {
                            sqlCATALOG = " AND ct.Catalog = @catalog";
                            command.Parameters.AddWithValue("@catalog", catalog_constrain);
                        }

                        // The localized columns are chosen by appending Language to their names: a
                        // Language of "it" reads Desc_it and FullName_it. Catalog rows are
                        // filtered by the same language through @language.
                        command.CommandText = "SELECT un.`Code`, st.`Desc_" + Language + "`, ct.`Catalog`, ct.`Description`, un.`FullName_" + Language + "` FROM Units AS un JOIN SubTypes AS st ON un.`SubType` = st.`SubType` JOIN CatalogsUnits AS cu ON cu.`Code` = un.`Code` JOIN Catalogs AS ct ON cu.`Catalog` = ct.`Catalog` WHERE un.`Code` IN (" + sqlCODES + ") AND un.`isObsolete` = 0 AND ct.`Language` = @language" + sqlCATALOG + ";";
                        command.Parameters.AddWithValue("@language", ConfigHelpers.Language ?? string.Empty);
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // A unit listed in several catalogs yields one tuple per catalog.
                                results.Add(new Tuple<string, string, string, string, string>(reader[0].ToString(), reader[1].ToString(), reader[2].ToString(), reader[3].ToString(), reader[4].ToString()));
                            }
                        }
                    }
                }
            }
            catch { results = new List<Tuple<string, string, string, string, string>>(); }

            // Unlike GetUnitRates, any error discards partial results and returns an empty list.
            return results;
        }


        /// <summary>
        /// effettua una query nel database del configuratore
        /// </summary>
        /// <param name="whichTable"></param>
        /// <param name="sqlParameter"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        public static DataTable GetConfiguratorTable(string whichTable, string sqlParameter, string language = null)
        {
            // The result is null on any failure, including an unknown table name, so callers must
            // check for null.
            var table = (DataTable)null;
            try
            {
                using (var connection = new SQLiteConnection())
                {
                    connection.ConnectionString = DB_CONFIG;
                    connection.Open();

                    // Init refreshes the session fields here because the LABEL default language,
                    // FEATURE_LABEL and FilterSizesFromUserID all read them.
                    ConfigHelpers.Init();

                    using (var command = new SQLiteCommand(connection))
                    {
                        // sqlParameter means a unit code for every case except LABEL, where it is
                        // a language code.
                        switch (whichTable)
                        {
                            case "DEFINITION":
                                {
                                    command.CommandText = SQL_CONFIG_DEFINITION;
                                    command.Parameters.AddWithValue("code", sqlParameter);
                                }
                                break;

                            case "SIZES":
                                {
                                    /* WARNING la function utilizza un database esterno al db principale per filtrare le codice nuove/vecchie/non_in_lista */
                                    command.CommandText = string.Format(SQL_CONFIG_SIZES, FilterSizesFromUserID(sqlParameter));
                                    // The unit code feeds both the user-based size filter built
                                    // above and the @code parameter; the filter opens its own
                                    // connection to the same database.
                                    command.Parameters.AddWithValue("code", sqlParameter);
                                }
                                break;

                            case "PAIRS":
                                {
                                    command.CommandText = SQL_CONFIG_PAIRS;
                                    command.Parameters.AddWithValue("code", sqlParameter);
                                }
                                break;

                            case "LABEL":
                                {
                                    // An empty or null language falls back to the session
                                    // language; SQL_CONFIG_LABEL then falls back to English if
                                    // that language has no rows.
                                    if (string.IsNullOrEmpty(sqlParameter))
                                        sqlParameter = ConfigHelpers.Language;

                                    command.CommandText = SQL_CONFIG_LABEL;
                                    command.Parameters.AddWithValue("lang", sqlParameter);
                                }
                                break;

                            case "FEATURE_DEFINITION":
                                {
                                    command.CommandText = SQL_FEATURE_DEFINITION;
                                    command.Parameters.AddWithValue("code", sqlParameter);
                                }
                                break;

                            case "FEATURE_LABEL":
                                {
                                    command.CommandText = SQL_FEATURE_LABEL;
                                    command.Parameters.AddWithValue("code", sqlParameter);
                                    // The explicit language argument takes priority over the
                                    // session language; sqlParameter is the feature code.
                                    command.Parameters.AddWithValue("lang", language ?? ConfigHelpers.Language);
                                }
                                break;

                            default:
                                {
                                    // Unknown table names end here; the catch below turns the
                                    // exception into a null result.
                                    throw new Exception("");
                                }
                        }

                        using (var reader = command.ExecuteReader())
                        {
                            // The table is loaded in full before the connection is disposed, so
                            // callers get detached data.
                            table = new DataTable();
                            table.Load(reader);
                        }
                    }
                }
            }
            catch (Exception)
            {
                table = null;
            }

            return table;
        }


        /// <summary>
        /// There is no try/catch here: a connection or query failure reaches the caller, unlike
        /// most helpers in this class.
        /// </summary>
        internal static List<ConfigEngine.GenericModelRules> FetchFilteredRules(string unit_code)
        {
            List<ConfigEngine.GenericModelRules> results = new List<ConfigEngine.GenericModelRules>();

            using (var connection = new SQLiteConnection(DB_CONFIG))
            {
                connection.Open();
                using (var command = new SQLiteCommand(SQL_CONFIG_GENERICMODEL, connection))
                {
                    command.Parameters.AddWithValue("@ucode", unit_code);
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            results.Add(new ConfigEngine.GenericModelRules()
                            {
                                GenericModel = reader["GenericModel"] == DBNull.Value ? string.Empty : reader["GenericModel"].ToString(),
                                Rules = reader["Rules"] == DBNull.Value ? null : reader["Rules"].ToString()
                            });
                        }
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Returns true when at least one FilterList row matches the unit by the rules in
        /// SQL_CONFIG_ISVISIBLE, and false when none do or when the query fails.
        /// </summary>
        public static bool HasLimitedVisibility(string unitCode)
        {
            bool result = false;
            try
            {
                using (var connection = new SQLiteConnection(DB_CONFIG))
                {
                    connection.Open();

                    using (var command = new SQLiteCommand(connection))
                    {
                        command.CommandText = SQL_CONFIG_ISVISIBLE;
                        command.Parameters.AddWithValue("@unitCode", unitCode ?? string.Empty);
                        result = Convert.ToInt32(command.ExecuteScalar()) > 0;
                    }
                }
            }
            catch { result = false; }

            return result;
        }

        /// <summary>
        /// Extension method; null, empty or blank input gives an empty string.
        /// </summary>
        public static string RemoveTwinSuffix(this string UnitCode)
        {
            // Check if the input string is null or consists only of white-space characters
            if (string.IsNullOrWhiteSpace(UnitCode)) return string.Empty;

            // Every occurrence is removed, not only a trailing one, and matching is
            // case-sensitive: "ABC.UE" gives "ABC", while "ABC.ue" is unchanged.
            return UnitCode.Replace(".UE", null).Replace(".NA", null);
        }
        #endregion

        #region Private functions
        /// <summary>
        /// restituisce le selezioni utente in base ai suoi permessi di visualizzazione/utilizzo
        /// </summary>
        /// <returns></returns>
        private static string FilterSizesFromUserID(string unitCode)
        {
            // Builds an SQL fragment for SQL_CONFIG_SIZES that hides sizes for the current user;
            // an empty string means no sizes are hidden.
            var list = new List<string>();
            var tabl = new DataTable();

            // No unit code means no filter, and no database access.
            if (string.IsNullOrEmpty(unitCode))
                return string.Empty;

            /* prima apro la lista filtri da DB e estraggo tutti gli utenti che ci devono stare */
            using (var connection = new SQLiteConnection())
            {
                connection.ConnectionString = DB_CONFIG;
                connection.Open();

                using (var command = new SQLiteCommand(connection))
                {
                    // UnitMatch and WhichUser are LIKE patterns applied to the unit code, the
                    // catalog and the mail; level and user id must equal WhichUser exactly.
                    var sql_string = "SELECT * FROM FilterList_2Level WHERE @unitCode LIKE `UnitMatch` AND (";

                    if (!string.IsNullOrEmpty(Catalog))
                        sql_string += "@catalog LIKE `WhichUser` OR ";
                    if (!string.IsNullOrEmpty(UserMail))
                        sql_string += "@mail LIKE `WhichUser` OR ";

                    sql_string += "`WhichUser` = @level OR `WhichUser` = @id);";

                    command.CommandText = string.Format(sql_string, unitCode, Catalog, UserMail, UserLevel, UserID);
                    // The catalog and mail parameters are bound only when their clauses were added
                    // above, so the parameters always match the placeholders in the text.
                    command.Parameters.AddWithValue("@unitCode", unitCode);
                    if (!string.IsNullOrEmpty(Catalog))
                        command.Parameters.AddWithValue("@catalog", Catalog);
                    if (!string.IsNullOrEmpty(UserMail))
                        command.Parameters.AddWithValue("@mail", UserMail);
                    command.Parameters.AddWithValue("@level", UserLevel);
                    command.Parameters.AddWithValue("@id", UserID);

                    using (var reader = command.ExecuteReader())
                    {
                        tabl.Load(reader);
                    }
                }
            }

            /* poi calcolo la tabella ordiandola per LIVELLO DI STRETTEZZA (0 = LIMIT at ALL [DENIED], 1 = only in Back-end, 2 = Super Admin [ALLOW], 3 = Single Mail and Catalog [ALLOW], 4 = Exclusive User [ALLOW]) */
            tabl.Columns.Add(new DataColumn("Level", typeof(int)));
            for (int i = 0; i < tabl.Rows.Count; i++)
            {
                /* se non è numerico significa che è una mail! se c'è anche la % è una mail!-without %, altrimenti è solo BackEnd (non ho altre info!) */
                if (int.TryParse(tabl.Rows[i]["WhichUser"].ToString(), out int result))
                {
                    /* è un NUMERO (Level or UserID) */
                    if (result < 100)
                        tabl.Rows[i]["Level"] = 2; /* Admins with total view */
                    else
                        tabl.Rows[i]["Level"] = 4; /* User-Exclusive rule */
                }
                else
                {
                    /* è una MAIL */
                    if (tabl.Rows[i]["WhichUser"].ToString().Contains("@"))
                    {
                        /* è una mail con filtro % (complete mail, non utilizzabile!) */
                        if (tabl.Rows[i]["WhichUser"].ToString().Contains("%"))
                            tabl.Rows[i]["Level"] = 1; /* filter by filled in email with '%' and/or catalog */
                        else
                            tabl.Rows[i]["Level"] = 3; /* Catalog or Email match */
                    }
                    else
                    {
                        // Any non-numeric WhichUser without '@' lands here, including catalog
                        // patterns.
                        tabl.Rows[i]["Level"] = 0; /* Limited with only Back-End */
                    }
                }
            }


            /* oggetti che fanno match vengono esclusi dai risultati (a prescindere da ciò che sta indicato nella tabella di respondo, se show è 1 oppure 0 è uguale, tanto l'ho filtrato) */
            tabl.DefaultView.Sort = "SizeMatch ASC, Level DESC";
            // Rows are sorted by SizeMatch and then by Level from highest, so only the first row
            // of each SizeMatch group decides. With rows Level 4 Show 1 and Level 0 Show 0 for
            // "08%", the Level 4 row comes first and shows the size, and the Level 0 row is
            // skipped as a repeat.
            var lastMatch = string.Empty;
            foreach (DataRowView row in tabl.DefaultView)
            {
                // int.Parse throws on a non-numeric Show; the exception leaves this method, and
                // GetConfiguratorTable then returns null.
                var show = int.Parse(row["Show"].ToString());
                if (row["SizeMatch"].ToString().Trim() != lastMatch) /* questa riga fa in modo che i risultati validi possano eliminare quelli non validi che li precedevano ordinati!!! */
                {
                    if (show == 0)
                        list.Add("Size NOT LIKE '" + row["SizeMatch"].ToString().Trim() + "'"); /* nasconde */
                }

                lastMatch = row["SizeMatch"].ToString().Trim();
            }

            // Example: two hidden patterns produce "AND Size NOT LIKE '08%' AND Size NOT LIKE
            // '10'", which fills the {0} slot of SQL_CONFIG_SIZES.
            if (list.Count == 0)
                return string.Empty;

            return "AND " + string.Join(" AND ", list.ToArray());
        }
        #endregion

        #region Accex Definition
        /// <summary>
        /// Holds one accessory row for a unit and commercial code, along with the user's selection
        /// state. Values read from the database are set only by LoadAccessories, while selection,
        /// quantity and visibility can be changed by callers and by the fan-coil rules.
        /// </summary>
        public class Accessory
        {
            #region Properties
            /// <summary>
            /// Id and Name both come from the database; GetTitle adds the family description only
            /// when they differ.
            /// </summary>
            public string Id { get; private set; }
            public string Name { get; private set; }
            public string Description { get; private set; }
            /// <summary>
            /// NI price of the accessory
            /// </summary>
            public double Rate { get; private set; }
            /// <summary>
            /// Read from NIinstalled; a NULL reads as 0.
            /// </summary>
            public double RateFactoryInstalled { get; private set; }
            /// <summary>
            /// Set when the NI price was NULL, in which case Rate holds 0 instead of a price.
            /// </summary>
            public bool RateMissing { get; private set; }
            /// <summary>
            /// Starts at the database quantity; the flange rules in
            /// UpdateFanCoilAccessoriesAvailability overwrite it with counted values or reset it to
            /// 1.
            /// </summary>
            public int Quantity { get; set; }
            public bool Required { get; set; }
            public string Family { get; private set; }
            public string FamilyDescription { get; private set; }
            public string RadioTag { get; private set; }
            public bool Settable { get; set; }
            /// <summary>
            /// LoadAccessories starts it equal to Required, so required accessories begin selected.
            /// </summary>
            public bool Selected { get; set; }
            /// <summary>
            /// Starts false on load and is restored from saved JSON by ParseAccessoriesList.
            /// </summary>
            public bool RequestFactoryInstallation { get; set; }
            public bool FactoryInstallatedOnly { get; private set; }
            /// <summary>
            /// Each tuple is pair text, rule, and a flag that is false for rows read from
            /// AccexPairs and true for mirror entries added by BuildTwins.
            /// </summary>
            public List<Tuple<string, string, bool>> Pairs { get; private set; }
            /// <summary>
            /// Always false after loading; only the fan-coil rules set it.
            /// </summary>
            public bool Hide { get; set; }
            public bool Multipack { get; private set; }
            public bool PreAssembled { get; private set; }
            #endregion
            #region Functions
            /// <summary>
            /// The twin suffix is stripped before the exact UnitCode comparison, so "ABC.UE" and
            /// "ABC" give the same answer.
            /// </summary>
            public static bool HasAccessories(string unitCode, string commercialCode)
            {
                var conn = new SQLiteConnection(DB_CONFIG);
                conn.Open();

                var command = conn.CreateCommand();
                command.CommandText = SQL_ACCEX_HASSOME;
                command.Parameters.AddWithValue("uCode", RemoveTwinSuffix(unitCode));
                command.Parameters.AddWithValue("commercialCode", commercialCode);

                var result = Convert.ToInt32(command.ExecuteScalar());
                conn.Close();

                return result != 0;
            }

            /// <summary>
            /// Builds "Id (tag, tag), FamilyDescription". For a required, non-settable,
            /// factory-only accessory with Id "X1" and Name "X1", the result is "X1 (" followed by
            /// the localized AsStandard and FactoryInstalled texts and ")".
            /// </summary>
            public static string GetTitle(Accessory accessory, string language = null)
            {
                var result = accessory.Id;
                var tags = new List<string>();

                // Init runs only when no language is given, so that the session language is
                // current.
                if (language == null)
                {
                    ConfigHelpers.Init();
                    language = ConfigHelpers.Language;
                }

                // Required non-settable accessories get exactly one of AsStandard or Mandatory,
                // chosen by FactoryInstallatedOnly.
                if (accessory.Settable == false && accessory.Required == true && accessory.FactoryInstallatedOnly == true)
                    tags.Add(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Configurator, "AsStandard", language));
                if (accessory.Settable == false && accessory.Required == true && accessory.FactoryInstallatedOnly == false)
                    tags.Add(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Configurator, "Mandatory", language));
                if (accessory.Multipack == true)
                    tags.Add(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Configurator, "Multipack", language));
                if (accessory.RequestFactoryInstallation == true || accessory.FactoryInstallatedOnly == true)
                    tags.Add(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Configurator, "FactoryInstalled", language));
                // The PreAssembled tag depends on RequestFactoryInstallation, not on the
                // PreAssembled property; when it is set, the FactoryInstalled tag is added as
                // well.
                if (accessory.RequestFactoryInstallation == true)
                    tags.Add(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Configurator, "PreAssembled", language));

                if (tags.Count() > 0)
                    result += " (" + string.Join(", ", tags) + ")";
                // The family description is appended only when Id and Name differ; when they are
                // equal, the title ends with the id and tags.
                if (accessory.Id != accessory.Name)
                    result += ", " + accessory.FamilyDescription;

                return result;
            }

            /// <summary>
            /// Instance shortcut for the static GetTitle; a null language still falls back to the
            /// session language.
            /// </summary>
            public string GetTitle(string language) => GetTitle(this, language);

            /// <summary>
            /// Returns the ids in list order, duplicates included.
            /// </summary>
            public static List<string> GetIdList(List<Accessory> accessories)
            {
                var result = new List<string>();
                foreach (Accessory item in accessories)
                    result.Add(item.Id);

                return result;
            }

            public static List<string> GetNameList(List<Accessory> accessories)
            {
                var result = new List<string>();
                foreach (Accessory item in accessories)
                    result.Add(item.Name);

                return result;
            }

            /// <summary>
            /// Returns the same Accessory instances, so changes to the result affect the original
            /// list.
            /// </summary>
            public static List<Accessory> GetSelected(List<Accessory> accessories)
            {
                var result = new List<Accessory>();
                foreach (Accessory item in accessories)
                {
                    if (item.Selected == true)
                        result.Add(item);
                }

                return result;
            }

            /// <summary>
            /// load accessories list
            /// </summary>
            /// <param name="unitCode"></param>
            /// <param name="commercialCode"></param>
            /// <param name="language"></param>
            /// <returns></returns>
            public static List<Accessory> LoadAccessories(string unitCode, string commercialCode, string language = null)
            {
                ConfigHelpers.Init();
                List<Accessory> result = new List<Accessory>();
                Accessory addItem;

                if (language == null)
                {
                    ConfigHelpers.Init();
                    language = ConfigHelpers.Language;
                }

                try
                {
                    // An empty commercial code returns an empty list without touching the
                    // database.
                    if (!string.IsNullOrEmpty(commercialCode))
                    {
                        var connection = new SQLiteConnection(DB_CONFIG);
                        connection.Open();

                        var command = connection.CreateCommand();
                        // The rates database is attached first because SQL_ACCEX_LOAD left-joins
                        // arates.accex_rates.
                        if (string.IsNullOrEmpty(DB_ATTACHED_RATES.Item2))
                            command.CommandText = string.Format("ATTACH DATABASE '{0}' AS arates;", DB_ATTACHED_RATES.Item1);
                        else
                            command.CommandText = string.Format("ATTACH DATABASE '{0}' AS arates KEY '{1}';", DB_ATTACHED_RATES.Item1, DB_ATTACHED_RATES.Item2);
                        command.ExecuteNonQuery();

                        command.CommandText = SQL_ACCEX_LOAD;
                        // Twin suffixes are stripped so that twin units share the accessory rows
                        // of their base code.
                        command.Parameters.AddWithValue("unitCode", RemoveTwinSuffix(unitCode));
                        command.Parameters.AddWithValue("commercialCode", commercialCode);
                        command.Parameters.AddWithValue("language", language);

                        var reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            addItem = new Accessory();
                            addItem.Id = reader["accID"].ToString();
                            addItem.Name = reader["accName"].ToString();
                            addItem.Description = reader["Description"].ToString();
                            addItem.Rate = reader["NI"] == DBNull.Value ? -9999 : Convert.ToDouble(reader["NI"]);
                            addItem.RateFactoryInstalled = reader["NIinstalled"] == DBNull.Value ? 0 : Convert.ToDouble(reader["NIinstalled"]);
                            // -9999 (or NULL, no rate row) marks a missing price. It is shown as 0 with
                            // RateMissing set, so totals do not go negative. Only NI is checked, a NULL
                            // NIinstalled reads as 0 (no factory installation offered).
                            if (addItem.Rate == -9999)
                            {
                                addItem.Rate = 0;
                                addItem.RateMissing = true;
                            }
                            addItem.Quantity = Convert.ToInt32(reader["quantity"]);
                            addItem.Required = Convert.ToBoolean(reader["required"]);
                            addItem.Family = reader["family"].ToString();
                            addItem.FamilyDescription = reader["familyDescription"].ToString();
                            addItem.RadioTag = reader["radioTag"].ToString();
                            addItem.Settable = Convert.ToBoolean(reader["settable"]);
                            addItem.FactoryInstallatedOnly = Convert.ToBoolean(reader["factoryInstalled"]);
                            // Required accessories start selected; factory installation is never
                            // requested at load time.
                            addItem.Selected = addItem.Required;
                            addItem.RequestFactoryInstallation = false;
                            // Pairs are read through the same connection while the main reader is
                            // still open, which means one extra query per accessory.
                            addItem.Pairs = GetPairs(ref connection, addItem.Name, commercialCode);
                            addItem.Hide = false;
                            addItem.Multipack = Convert.ToBoolean(reader["multipack"]);
                            addItem.PreAssembled = Convert.ToBoolean(reader["preassembled"]);

                            result.Add(addItem);
                        }
                        reader.Close();

                        // The detach runs after the reader is closed; SQLite does not allow
                        // detaching while a reader is open on the connection.
                        command.CommandText = string.Format("DETACH DATABASE arates;");
                        command.ExecuteNonQuery();

                        // BuildTwins runs only after every accessory is loaded, because a mirror
                        // entry needs its target accessory in the list.
                        connection.Close();

                        // add twins of each exclusive rule
                        BuildTwins(ref result);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is logged and an empty list is returned instead of partial
                    // results.
                    Magellano.Logger.WriteLine("LoadAccessories: " + ex.Message, true);
                    result = new List<Accessory>();
                }

                return result;
            }

            /// <summary>
            /// Only JSON version 2 and above is applied; older versions leave the list unchanged.
            /// The JSON must be an array of objects with Id, Selected and
            /// RequestFactoryInstallation, for example
            /// [{"Id":"X1","Selected":true,"RequestFactoryInstallation":false}].
            /// </summary>
            public static void ParseAccessoriesList(string jsonList, int jsonVersion, ref List<Accessory> accessories)
            {
                if (jsonVersion >= 2)
                {
                    try
                    {
                        var decode = (Newtonsoft.Json.Linq.JArray)Newtonsoft.Json.JsonConvert.DeserializeObject(jsonList);
                        // Every accessory is compared with every JSON item, so a duplicated Id in
                        // the JSON lets the last item win. Accessories absent from the JSON keep
                        // their current state. A missing field or bad JSON throws into the empty
                        // catch, which keeps changes already applied.
                        for (int i = 0; i < accessories.Count; i++)
                        {
                            foreach (Newtonsoft.Json.Linq.JObject item in decode)
                            {
                                if (accessories[i].Id == (string)item["Id"])
                                {
                                    accessories[i].Selected = (bool)item["Selected"];
                                    accessories[i].RequestFactoryInstallation = (bool)item["RequestFactoryInstallation"];
                                }
                            }
                        }

                    }
                    catch
                    {
                    }
                }
            }

            /// <summary>
            /// Returns an empty string for an empty id. When no label row exists, ExecuteScalar
            /// returns null, which Convert.ToString turns into an empty string.
            /// </summary>
            public static string GetLocalization(string id, string language = null)
            {
                var result = string.Empty;

                if (language == null)
                {
                    ConfigHelpers.Init();
                    language = ConfigHelpers.Language;
                }

                if (!string.IsNullOrEmpty(id))
                {
                    var conn = new SQLiteConnection(DB_CONFIG);
                    conn.Open();

                    var command = conn.CreateCommand();
                    command.CommandText = SQL_ACCEX_LOCALIZATION;
                    command.Parameters.AddWithValue("id", id);
                    command.Parameters.AddWithValue("language", language);
                    result = Convert.ToString(command.ExecuteScalar());

                    conn.Close();
                }

                return result;
            }

            /// <summary>
            /// Changes selection, visibility and quantity of accessories in place, from plant data
            /// and flange arrays. The plant rules run first, then the flange rules, so a family
            /// touched by both ends in the state set by the flange rules.
            /// </summary>
            public static void UpdateFanCoilAccessoriesAvailability(string unitCode, bool isPlantManaged, string plantType, int maxInlineFlanges, int[] deliveryFlanges, int[] suctionFlanges, ref List<Accessory> accessories)
            {
                // Plant rules apply only to plant-managed units with a plant type; otherwise those
                // accessories are left as they are.
                if (isPlantManaged == true && string.IsNullOrEmpty(plantType) == false)
                {
                    // Type "4T" shows VMF-SW1, the hot coil and the second valve families and
                    // hides VMF-SW. Every other non-empty type does the reverse and clears
                    // selections.
                    if (plantType == "4T")
                    {
                        accessories.FindAll(o => o.Name == "VMF-SW").ForEach(i =>
                        {
                            i.Selected = false;
                            i.Hide = true;
                        });

                        accessories.FindAll(o => o.Name == "VMF-SW1").ForEach(i =>
                        {
                            i.Hide = false;
                        });

                        // The hot coil is forced on and locked, so the user cannot deselect it.
                        accessories.FindAll(o => o.Family == "hotcoil").ForEach(i =>
                        {
                            i.Selected = true;
                            i.Settable = false;
                            i.Hide = false;
                        });

                        accessories.FindAll(o => o.Family == "valve_coil2").ForEach(i =>
                        {
                            i.Hide = false;
                        });

                        accessories.FindAll(o => o.Family == "kit_valve_coil2").ForEach(i =>
                        {
                            i.Hide = false;
                        });
                    }
                    else
                    {
                        accessories.FindAll(o => o.Name == "VMF-SW").ForEach(i =>
                        {
                            i.Hide = false;
                        });

                        accessories.FindAll(o => o.Name == "VMF-SW1").ForEach(i =>
                        {
                            i.Selected = false;
                            i.Hide = true;
                        });

                        accessories.FindAll(o => o.Family == "hotcoil").ForEach(i =>
                        {
                            // The hot coil is deselected, hidden and made settable again, which
                            // undoes the locked state the "4T" branch sets.
                            i.Selected = false;
                            i.Settable = true;
                            i.Hide = true;
                        });

                        accessories.FindAll(o => o.Family == "valve_coil2").ForEach(i =>
                        {
                            i.Selected = false;
                            i.Hide = true;
                        });

                        accessories.FindAll(o => o.Family == "kit_valve_coil2").ForEach(i =>
                        {
                            i.Selected = false;
                            i.Hide = true;
                        });
                    }
                }

                // If either array is null, every flange rule is skipped and those accessories keep
                // their current state.
                if (deliveryFlanges != null && suctionFlanges != null)
                {
                    // Each value 100, 125, 160 and 200 drives one accessory id. With no occurrence
                    // in either array, that accessory is deselected, hidden and reset to quantity
                    // 1.
                    if (deliveryFlanges.Where(o => o == 100).Count() == 0 && suctionFlanges.Where(o => o == 100).Count() == 0)
                    {
                        accessories.FindAll(o => o.Id == "#BRY210").ForEach(i =>
                        {
                            i.Selected = false;
                            i.Quantity = 1;
                            i.Hide = true;
                        });
                    }
                    else
                    {
                        accessories.FindAll(o => o.Id == "#BRY210").ForEach(i =>
                        {
                            // Quantity is the total count across both arrays: delivery
                            // [100,100,125,0] and suction [100,0,0,0] give #BRY210 a quantity of 3
                            // and #BRY212 a quantity of 1.
                            i.Quantity = deliveryFlanges.Where(o => o == 100).Count() + suctionFlanges.Where(o => o == 100).Count();
                            i.Selected = true;
                            i.Hide = false;
                        });
                    }

                    if (deliveryFlanges.Where(o => o == 125).Count() == 0 && suctionFlanges.Where(o => o == 125).Count() == 0)
                    {
                        accessories.FindAll(o => o.Id == "#BRY212").ForEach(i =>
                        {
                            i.Selected = false;
                            i.Quantity = 1;
                            i.Hide = true;
                        });
                    }
                    else
                    {
                        accessories.FindAll(o => o.Id == "#BRY212").ForEach(i =>
                        {
                            i.Quantity = deliveryFlanges.Where(o => o == 125).Count() + suctionFlanges.Where(o => o == 125).Count();
                            i.Selected = true;
                            i.Hide = false;
                        });
                    }

                    if (deliveryFlanges.Where(o => o == 160).Count() == 0 && suctionFlanges.Where(o => o == 160).Count() == 0)
                    {
                        accessories.FindAll(o => o.Id == "#BRY216").ForEach(i =>
                        {
                            i.Selected = false;
                            i.Quantity = 1;
                            i.Hide = true;
                        });
                    }
                    else
                    {
                        accessories.FindAll(o => o.Id == "#BRY216").ForEach(i =>
                        {
                            i.Quantity = deliveryFlanges.Where(o => o == 160).Count() + suctionFlanges.Where(o => o == 160).Count();
                            i.Selected = true;
                            i.Hide = false;
                        });
                    }

                    if (deliveryFlanges.Where(o => o == 200).Count() == 0 && suctionFlanges.Where(o => o == 200).Count() == 0)
                    {
                        accessories.FindAll(o => o.Id == "#BRY220").ForEach(i =>
                        {
                            i.Selected = false;
                            i.Quantity = 1;
                            i.Hide = true;
                        });
                    }
                    else
                    {
                        accessories.FindAll(o => o.Id == "#BRY220").ForEach(i =>
                        {
                            i.Quantity = deliveryFlanges.Where(o => o == 200).Count() + suctionFlanges.Where(o => o == 200).Count();
                            i.Selected = true;
                            i.Hide = false;
                        });
                    }

                    // Only the delivery array is counted. With maxInlineFlanges 3, delivery
                    // [2,2,2,0] has three entries equal to 2, so the GMY…C accessories are shown;
                    // any other count hides them together with the grilles.
                    if (deliveryFlanges.Where(o => o == 2).Count() != maxInlineFlanges)
                    {
                        accessories.FindAll(o => o.Id.StartsWith("GMY") && o.Id.EndsWith("C")).ForEach(i =>
                        {
                            i.Selected = false;
                            i.Hide = true;
                        });
                        accessories.FindAll(o => o.Family == "grille").ForEach(i =>
                        {
                            i.Selected = false;
                            i.Hide = true;
                        });
                    }
                    else
                    {
                        // Shown but left deselected, so the user chooses among them.
                        accessories.FindAll(o => o.Id.StartsWith("GMY") && o.Id.EndsWith("C")).ForEach(i =>
                        {
                            i.Selected = false;
                            i.Hide = false;
                        });

                        // Grilles become visible only when a GMY…C accessory exists in the list.
                        if (accessories.Exists(o => o.Id.StartsWith("GMY") && o.Id.EndsWith("C")))
                        {
                            accessories.FindAll(o => o.Family == "grille").ForEach(i =>
                            {
                                i.Selected = false; // manual (radio button)
                                i.Hide = false;
                            });
                        }
                    }

                    // SPIGOLI
                    if (deliveryFlanges.Skip(4).Where(o => o == 2).Count() == 1 || suctionFlanges.Skip(4).Where(o => o == 2).Count() == 1)
                    {
                        // Runs when exactly one entry from index 4 on equals 2, in either array.
                        // The quantity adds both tails: a delivery tail [2,0] with a suction tail
                        // [2,2] meets the condition through delivery and gives 3.
                        accessories.FindAll(o => o.Name == "GMYU").ForEach(i =>
                        {
                            i.Quantity = deliveryFlanges.Skip(4).Where(o => o == 2).Count() + suctionFlanges.Skip(4).Where(o => o == 2).Count();
                            i.Hide = false;
                        });
                        accessories.FindAll(o => o.Name == "AFY100").ForEach(i =>
                        {
                            i.Quantity = deliveryFlanges.Skip(4).Where(o => o == 2).Count() + suctionFlanges.Skip(4).Where(o => o == 2).Count();
                            i.Hide = false;
                        });
                        accessories.FindAll(o => o.Family == "grille").ForEach(i =>
                        {
                            i.Quantity = deliveryFlanges.Skip(4).Where(o => o == 2).Count() + suctionFlanges.Skip(4).Where(o => o == 2).Count();
                            i.Hide = false;
                        });

                        // special rule GKYG
                        accessories.FindAll(o => o.Family == "grille" && o.Name == "GKYG").ForEach(i =>
                        {
                            // GKYG overrides the grille quantity set just above: one unit,
                            // selected and visible.
                            i.Quantity = 1;
                            i.Selected = true;
                            i.Hide = false;
                        });
                    }
                    else
                    {
                        // GMYU and AFY100 are hidden, deselected and reset to quantity 1.
                        accessories.FindAll(o => o.Name == "GMYU").ForEach(i =>
                        {
                            i.Selected = false;
                            i.Quantity = 1;
                            i.Hide = true;
                        });

                        accessories.FindAll(o => o.Name == "AFY100").ForEach(i =>
                        {
                            i.Selected = false;
                            i.Quantity = 1;
                            i.Hide = true;
                        });

                        // Grilles are reset only when an accessory whose Id is "GMYU" is in the
                        // list; the lines above match by Name.
                        if (accessories.Exists(o => o.Id == "GMYU"))
                        {
                            accessories.FindAll(o => o.Family == "grille").ForEach(i =>
                            {
                                i.Selected = false;
                                i.Quantity = 1;
                                i.Hide = true;
                            });
                        }
                    }
                }
            }


            /// <summary>
            /// Reads the rows for one accessory name whose ComCode pattern matches the commercial
            /// code. The third tuple item is false to mark rows that come from the table.
            /// </summary>
            private static List<Tuple<string, string, bool>> GetPairs(ref SQLiteConnection connection, string accessoryName, string commercialCode)
            {
                var result = new List<Tuple<string, string, bool>>();

                var command = connection.CreateCommand();
                command.CommandText = SQL_ACCEX_PAIRS;
                command.Parameters.AddWithValue("accessoryName", accessoryName);
                command.Parameters.AddWithValue("commercialCode", commercialCode);

                var pairReader = command.ExecuteReader();
                while (pairReader.Read())
                    result.Add(new Tuple<string, string, bool>(pairReader[0].ToString(), pairReader[1].ToString(), false));

                return result;
            }

            /// <summary>
            /// Gives every "+" or "-" pair a mirror entry on the accessory it names. For accessory
            /// A with the pair "+B x" and rule r, accessory B receives ("+A", r, true), unless B
            /// already has a pair "+A".
            /// </summary>
            private static void BuildTwins(ref List<Accessory> accessories)
            {
                foreach (var accessory in accessories)
                {
                    foreach (var pair in accessory.Pairs)
                    {
                        if (pair.Item1.StartsWith("+") || pair.Item1.StartsWith("-"))
                        {
                            var operation = pair.Item1.Substring(0, 1);
                            // The target name is the first space-separated word without its sign:
                            // "-B extra" gives "B". A name not in the list is skipped.
                            var reverser = accessories.Find(o => o.Name == pair.Item1.Split(new char[] { ' ' })[0].Substring(1));
                            if (reverser != null)
                            {
                                if (!reverser.Pairs.Exists(m => m.Item1 == operation + accessory.Name))
                                    reverser.Pairs.Add(new Tuple<string, string, bool>(operation + accessory.Name, pair.Item2, true));
                            }
                        }
                    }

                    // Each accessory's pairs are sorted right after its own pairs are processed.
                    accessory.Pairs.Sort(SortPairs);
                }
            }

            /// <summary>
            /// Puts "-" pairs first, then "+", then "*". Pairs with the same sign compare equal,
            /// and because List.Sort is not stable their relative order may change.
            /// </summary>
            private static int SortPairs(Tuple<string, string, bool> x, Tuple<string, string, bool> y)
            {
                if (x.Item1.StartsWith("-") && y.Item1.StartsWith("-"))
                    return 0;
                if (x.Item1.StartsWith("+") && y.Item1.StartsWith("+"))
                    return 0;
                if (x.Item1.StartsWith("*") && y.Item1.StartsWith("*"))
                    return 0;
                if (x.Item1.StartsWith("-") && y.Item1.StartsWith("+"))
                    return -1;
                if (x.Item1.StartsWith("-") && y.Item1.StartsWith("*"))
                    return -1;
                if (x.Item1.StartsWith("+") && y.Item1.StartsWith("*"))
                    return -1;

                return 1;
            }
            #endregion
        }
        #endregion

        #region Unit Rates

        #endregion

        /// <summary>
        /// GetPriceMultiplier uses the member names as keys in the multipliers table, and the
        /// string overload parses either a name or a number into this enum.
        /// </summary>
        public enum PriceType
        {
            EuroInstallatore = 0,
            EuroPubblico = 1,
            /// <summary>
            /// EGRextra, EGRmain and EGRvisit all return the same three-value array from
            /// GetPriceMultiplier, while EGRunit returns a per-unit array.
            /// </summary>
            EGRextra = 2,
            EGRmain = 3,
            EGRunit = 4,
            EGRvisit = 5,
        }
    }
}
