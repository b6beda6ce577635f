using Aldenex.RalvaNo;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using static zentaVio.Generic;

namespace Aldenex.Utilities
{
    /// <summary>
    /// Static class for get complete version string from the code
    /// </summary>
    public static class UnitVersion
    {
        /// <summary>
        /// Get the list of the power supply (voltage frequency and phase) by complete catalog
        /// </summary>
        /// <returns></returns>
        public static List<Tuple<String, UnitPowerSupply>> GetPowerSuppliesByCatalog()
        {
            List<Tuple<String, UnitPowerSupply>> list = new List<Tuple<String, UnitPowerSupply>>();

            using (var cnn = new SQLiteConnection(DB_FANCOIL))
            {
                var cmd = new SQLiteCommand();
                cmd.Connection = cnn;

                try
                {
                    // open
                    cnn.Open();

                    // GROUP BY makes the values distinct. The order follows the stored text, not
                    // the human-readable label.
                    cmd.CommandText = String.Format("SELECT voltage_frequency FROM RALVANO_unit group by voltage_frequency ORDER BY voltage_frequency;");

                    using (var rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            try
                            {
                                // A value that fails conversion is skipped through the inner
                                // catch, so the other power supplies are still listed.
                                var voltageFrequency = (UnitPowerSupply)DBManager.ConvertStringDBToType<UnitPowerSupply>(rdr[0].ToString());
                                list.Add(new Tuple<string, UnitPowerSupply>(DBManager.ConvertPowerSupplyToHumanString(voltageFrequency), voltageFrequency));
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                catch
                {
                    // Any connection or query failure gives an empty list. Callers cannot tell a
                    // failure apart from a catalogue with no units.
                    list.Clear();
                }
            }
            return list;
        }

        /// <summary>
        /// Get the list of the power supply (voltage frequency and phase) by code and AS family
        /// </summary>
        /// <param name="UnitCode"></param>
        /// <returns></returns>
        public static List<Tuple<String, UnitPowerSupply>> GetPowerSupplies(String unitCode)
        {
            List<Tuple<String, UnitPowerSupply>> list = new List<Tuple<String, UnitPowerSupply>>();

            using (var cnn = new SQLiteConnection(DB_FANCOIL))
            {
                var cmd = new SQLiteCommand();
                cmd.Connection = cnn;

                try
                {
                    // open
                    cnn.Open();

                    // Units are reached through CrossReference: the MAGOcode selects AScodes,
                    // which are matched against item. An unmapped code gives an empty list.
                    cmd.CommandText = "SELECT distinct voltage_frequency FROM RALVANO_unit WHERE item IN (SELECT AScode FROM CrossReference WHERE MAGOcode = @unitCode);";
                    cmd.Parameters.AddWithValue("@unitCode", unitCode);

                    using (var rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            try
                            {
                                // Rows that do not convert are skipped one by one, as in
                                // GetPowerSuppliesByCatalog.
                                var voltageFrequency = (UnitPowerSupply)DBManager.ConvertStringDBToType<UnitPowerSupply>(rdr[0].ToString());
                                list.Add(new Tuple<string, UnitPowerSupply>(DBManager.ConvertPowerSupplyToHumanString(voltageFrequency), voltageFrequency));
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                }
                catch
                {
                    // An empty list means either no mapped units or a failure.
                    list.Clear();
                }
            }
            return list;
        }

        /// <summary>
        /// Get the list of the plant (description like "Unità Esterna" or other) for the specific commercial code
        /// </summary>
        /// <param name="CommercialCode"> First 7 digit of the code (without the size and the version) </param>
        public static List<String> GetPlantListByCommercialCode(String commercialCode, UnitPowerSupply powerSupply)
        {
            List<String> list = new List<String>();

            using (var cnn = new SQLiteConnection(DB_FANCOIL))
            {
                var cmd = new SQLiteCommand();
                cmd.Connection = cnn;

                try
                {
                    // open
                    cnn.Open();

                    cmd.CommandText = "SELECT tipo_impianto FROM RALVANO_unit WHERE item LIKE @commercialCode AND voltage_frequency = @powerSupply group by tipo_impianto ORDER BY tipo_impianto;";
                    // The code is bound as-is to LIKE, so the caller supplies any wildcards.
                    // "HAA0101%" matches every size and version, while "HAA0101" matches that
                    // exact item only.
                    cmd.Parameters.AddWithValue("@commercialCode", commercialCode);
                    cmd.Parameters.AddWithValue("@powerSupply", DBManager.ConvertTypeToStringDB<UnitPowerSupply>(powerSupply));

                    using (var rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            try
                            {
                                list.Add(rdr[0].ToString());
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                }
                catch
                {
                    list.Clear();
                }
            }
            return list;
        }

        /// <summary>
        /// Get the list of the plant (description like "Unità Esterna" or other) for the complete code including the AS version (Ex: HAA0101A)
        /// </summary>
        /// <param name="CommercialCode"> Unit code like HAA0101 </param>
        public static List<String> GetPlantListByUnitCode(String unitCode, UnitPowerSupply powerSupply)
        {
            List<String> list = new List<String>();

            using (var cnn = new SQLiteConnection(DB_FANCOIL))
            {
                var cmd = new SQLiteCommand();
                cmd.Connection = cnn;

                try
                {
                    // open
                    cnn.Open();

                    // Same CrossReference mapping as GetPowerSupplies, narrowed to one power
                    // supply.
                    cmd.CommandText = "SELECT tipo_impianto FROM RALVANO_unit WHERE item IN (SELECT AScode FROM CrossReference WHERE MAGOcode = @unitCode) AND voltage_frequency = @powerSupply group by tipo_impianto ORDER BY tipo_impianto;";
                    cmd.Parameters.AddWithValue("@unitCode", unitCode);
                    cmd.Parameters.AddWithValue("@powerSupply", DBManager.ConvertTypeToStringDB<UnitPowerSupply>(powerSupply));

                    using (var rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            try
                            {
                                list.Add(rdr[0].ToString());
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                }
                catch
                {
                    list.Clear();
                }
            }
            return list;
        }

        /// <summary>
        /// Get the list of the sizes for a specific code and a specific plant type
        /// </summary>
        /// <param name="CommercialCode"> Unit code like HAA0101 </param>
        /// <param name="plantType"> Plant type (description like "Unità Esterna" or other) </param>
        public static List<String> GetSizeList(String unitCode, String plantType, UnitPowerSupply powerSupply)
        {
            List<String> list = new List<String>();

            using (var cnn = new SQLiteConnection(DB_FANCOIL))
            {
                var cmd = new SQLiteCommand();
                cmd.Connection = cnn;

                try
                {
                    // open
                    cnn.Open();

                    // The filter text from FilterTableFromUserID is inserted as raw SQL inside IN
                    // (...), so it must be a valid single-column select or list. The outer ORDER
                    // BY casts size to integer so sizes sort by number: "905" comes before "1319",
                    // while text order would put "1319" first.
                    cmd.CommandText = String.Format("SELECT size FROM (SELECT distinct size FROM RALVANO_unit WHERE item IN (SELECT AScode FROM CrossReference WHERE MAGOcode = @unitCode) AND tipo_impianto = @plantType AND voltage_frequency = @powerSupply AND Item IN ({0})) ORDER BY cast(size AS integer);",
                        FilterTableFromUserID("Item", "Item", "RALVANO_unit", FilterListWhatHide.Selection));
                    cmd.Parameters.AddWithValue("@unitCode", unitCode);
                    cmd.Parameters.AddWithValue("@plantType", plantType);
                    cmd.Parameters.AddWithValue("@powerSupply", DBManager.ConvertTypeToStringDB<UnitPowerSupply>(powerSupply));

                    using (var rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            // This loop has no per-row try, unlike the other lists. A failing row
                            // therefore reaches the outer catch and empties the whole list.
                            list.Add(rdr[0].ToString());
                        }
                    }
                }
                catch
                {
                    list.Clear();
                }
            }
            return list;
        }

        /// <summary>
        /// Get the family of the unit from the catalogue for the given unit code.
        /// </summary>
        /// <param name="unitCode"> Unit code like HAA0101...</param>
        /// <returns></returns>
        public static string GetASfamily(string unitCode)
        {
            string asFamily = null;
            using (var cnn = new SQLiteConnection(DB_FANCOIL))
            {
                // This method has no try/catch, so connection and query errors reach the caller.
                var cmd = new SQLiteCommand()
                {
                    Connection = cnn
                };
                // open
                cnn.Open();

                // DISTINCT can return several families. Only the first row read is used.
                cmd.CommandText = "SELECT DISTINCT family FROM CrossReference JOIN RALVANO_unit ON item = AScode WHERE MAGOcode = @unitCode;";
                cmd.Parameters.AddWithValue("@unitCode", unitCode);
                using (var rdr = cmd.ExecuteReader())
                {
                    rdr.Read();
                    asFamily = rdr[0].ToString();
                }
            }
            return asFamily;
        }

        /// <summary>
        /// Get the list of the installation types for a specific code
        /// </summary>
        /// <param name="unitCode"> Unit code like HAA0101... </param>
        /// <param name="unitSize"> Unit size like 0101, 1319, 1516... </param>
        /// <param name="unitVersion"> Unit version like C22S, S, D20S... </param>
        /// <returns></returns>
        public static List<String> GetInstallationType(String unitCode, String unitSize, String unitVersion)
        {
            List<String> list = new List<String>();

            using (var cnn = new SQLiteConnection(DB_FANCOIL))
            {
                var cmd = new SQLiteCommand();
                cmd.Connection = cnn;

                try
                {
                    // open
                    cnn.Open();

                    if (String.IsNullOrEmpty(unitSize))
                    {
                        // GLOB is case-sensitive and uses '*' for any run of characters. With
                        // family "HAA" and version "S", the pattern is "HAA[0-9]*[0-9]S". That
                        // matches any size that starts and ends with a digit, such as "HAA0101S".
                        unitSize = @"[0-9]*[0-9]";
                    }

                    cmd.CommandText = "SELECT DISTINCT id_installation_type FROM RALVANO_unit_installation_type WHERE item GLOB @pattern;";
                    // The pattern is family + size + version, joined with no separator. A null
                    // unitVersion formats as empty text. GetASfamily opens its own connection. Any
                    // failure there, including no matching family, ends in the catch below and
                    // gives an empty list.
                    cmd.Parameters.AddWithValue("@pattern", String.Format("{0}{1}{2}", GetASfamily(unitCode), unitSize, unitVersion));
                    using (var rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            list.Add(rdr[0].ToString());
                        }
                    }
                }
                catch
                {
                    // Emptied on any failure, including a missing family lookup.
                    list.Clear();
                }
            }
            return list;
        }

        /// <summary>
        /// Get the list of the version for a specific code, size and plant type
        /// </summary>
        /// <param name="CommercialCode"> Unit code like HAA0101 </param>
        /// <param name="unitSize"> Unit size like 0101 1319 1516 or empty </param>
        /// <param name="plantType"> Plant type (description like "Unità Esterna" or other) </param>
        public static List<String> GetVersionList(String unitCode, String unitSize, String plantType, UnitPowerSupply powerSupply)
        {
            List<String> list = new List<String>();

            using (var cnn = new SQLiteConnection(DB_FANCOIL))
            {
                var cmd = new SQLiteCommand();
                cmd.Connection = cnn;

                try
                {
                    // open
                    cnn.Open();
                    if (String.IsNullOrEmpty(unitSize))
                    {
                        // '%' makes the LIKE accept any size, including an empty one, so an empty
                        // size lists versions across all sizes.
                        unitSize = "%";
                    }

                    // The user filter is inserted as raw SQL here, as in GetSizeList. The other
                    // values are bound as parameters.
                    cmd.CommandText = String.Format("SELECT version FROM RALVANO_unit WHERE item IN (SELECT AScode FROM CrossReference WHERE MAGOcode = @unitCode) AND size LIKE @unitSize AND tipo_impianto = @plantType AND voltage_frequency = @powerSupply AND Item IN ({0}) group by version ORDER BY version;",
                        FilterTableFromUserID("Item", "Item", "RALVANO_unit", FilterListWhatHide.Selection));
                    cmd.Parameters.AddWithValue("@unitCode", unitCode);
                    cmd.Parameters.AddWithValue("@unitSize", unitSize);
                    cmd.Parameters.AddWithValue("@plantType", plantType);
                    cmd.Parameters.AddWithValue("@powerSupply", DBManager.ConvertTypeToStringDB<UnitPowerSupply>(powerSupply));

                    using (var rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            list.Add(rdr[0].ToString());
                        }
                    }
                }
                catch
                {
                    // An empty list covers both no matching versions and a failure.
                    list.Clear();
                }
            }
            return list;
        }

        /// <summary>
        /// Get the list of the version (C22S, S, D90) by the complete catalog
        /// </summary>
        /// <param name="CommercialCode"> First 7 digit of the code (without the size and the version) </param>
        public static List<String> GetVersionListByCommercialCode(String commercialCode, UnitPowerSupply powerSupply)
        {
            List<String> list = new List<String>();

            using (var cnn = new SQLiteConnection(DB_FANCOIL))
            {
                var cmd = new SQLiteCommand();
                cmd.Connection = cnn;

                try
                {
                    // open
                    cnn.Open();

                    // Same LIKE rule as GetPlantListByCommercialCode: wildcards must come with
                    // commercialCode.
                    cmd.CommandText = "SELECT version FROM RALVANO_unit WHERE item LIKE @commercialCode AND voltage_frequency = @powerSupply group by version ORDER BY version;";
                    cmd.Parameters.AddWithValue("@commercialCode", commercialCode);
                    cmd.Parameters.AddWithValue("@powerSupply", DBManager.ConvertTypeToStringDB<UnitPowerSupply>(powerSupply));


                    using (var rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            try
                            {
                                list.Add(rdr[0].ToString());
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                }
                catch
                {
                    list.Clear();
                }
            }
            return list;
        }

        /// <summary>
        /// List class to identify the information about the version
        /// </summary>
        public class VersionInfo
        {
            /// <summary>
            /// Installation type like Inline, Inverter, Roof
            /// </summary>
            public string installation { get; set; }
            /// <summary>
            /// Unit version
            /// </summary>
            public string version { get; set; }
            public string[] codes { get; set; }
            public string plantType { get; set; }

            /// <summary>
            /// Contains the information about the type of installation (Ducted versions.except Split)
            /// </summary>
            public bool IsDucted
            {
                // The comparison is exact and case-sensitive, so "duct" does not count.
                get { return this.installation == "DUCT"; }
            }

            public bool WithoutHousing
            {
                // Concealed ("CONC") units count as without housing as well as ducted ones.
                get { return this.installation == "DUCT" || this.installation == "CONC"; }
            }
        }

        /// <summary>
        /// Get the list of possible installation types/versions for a specific code
        /// </summary>
        /// <param name="CommercialCode"> First 7 digit of the code (without the size and the version) </param>
        /// <param name="unitVersion"> Unit version like C22S, S, D20S... </param>
        /// <param name="plantType"> plant type of installation </param>
        public static List<VersionInfo> GetApplicationList(String unitCode, String unitItem, String unitVersion, String plantType, UnitPowerSupply powerSupply)
        {
            List<VersionInfo> applicationList = new List<VersionInfo>();

            using (var cnn = new SQLiteConnection(DB_FANCOIL))
            {
                var cmd = new SQLiteCommand();
                cmd.Connection = cnn;

                try
                {
                    // open
                    cnn.Open();
                    // plantType is reused to hold a SQL fragment rather than the value. The
                    // @plantType parameter is only added when the fragment that names it goes into
                    // the query, so the command never refers to an unbound parameter. The column
                    // is trimmed before comparing, so stored values with padding still match.
                    if (String.IsNullOrEmpty(plantType))
                    {
                        plantType = String.Empty;
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@plantType", plantType);
                        plantType = " AND trim(a.tipo_impianto) =  @plantType ";
                    }

                    // The join matches on both id_performance_user and item, so an
                    // installation-type row only counts for the same item under the same
                    // performance record. The {0} slot gets the plant-type fragment built above,
                    // or nothing when no plant type was given.
                    cmd.CommandText = String.Format(@"SELECT b.id_installation_type, a.item, a.item_2, a.item_3, a.item_4, a.item_5, a.tipo_impianto FROM RALVANO_unit AS a JOIN RALVANO_unit_installation_type AS b ON b.id_performance_user = a.id_performance_user AND b.item = a.item WHERE a.item IN (SELECT AScode FROM CrossReference WHERE MAGOcode = @unitCode) AND a.item LIKE @unitItem {0} AND a.voltage_frequency = @powerSupply ORDER BY a.item, a.item_2, a.item_3, a.item_4;",
                    plantType);
                    cmd.Parameters.AddWithValue("@unitCode", unitCode);
                    cmd.Parameters.AddWithValue("@unitItem", unitItem);
                    cmd.Parameters.AddWithValue("@powerSupply", DBManager.ConvertTypeToStringDB<UnitPowerSupply>(powerSupply));

                    using (var rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            VersionInfo bInfo = new VersionInfo();
                            bInfo.installation = rdr[0].ToString();
                            // Version is taken from the argument, not from the row. Every entry
                            // carries the value the caller passed.
                            bInfo.version = unitVersion;
                            bInfo.plantType = rdr[6].ToString();
                            // The five item columns are kept in order. A NULL column becomes an
                            // empty string through ToString.
                            bInfo.codes = new string[] { rdr[1].ToString(), rdr[2].ToString(), rdr[3].ToString(), rdr[4].ToString(), rdr[5].ToString() };
                            applicationList.Add(bInfo);
                        }
                    }
                }
                catch
                {
                    // On failure the partially filled list is emptied, so callers never get half a
                    // result.
                    applicationList.Clear();
                }
            }

            return applicationList;
        }

        /// <summary>
        /// Get the list of possible installation types/versions for a specific code
        /// </summary>
        /// <param name="CommercialCode"> First 7 digit of the code (without the size and the version) </param>
        /// <param name="unitVersion"> Unit version like C22S, S, D20S... </param>
        /// <param name="plantType"> plant type of installation </param>
        public static List<VersionInfo> GetApplicationListForNonConfigured(String unitCode, string unitSize, String unitVersion, String plantType, UnitPowerSupply powerSupply)
        {
            List<VersionInfo> applicationList = new List<VersionInfo>();

            using (var cnn = new SQLiteConnection(DB_FANCOIL))
            {
                var cmd = new SQLiteCommand();
                cmd.Connection = cnn;

                try
                {
                    // open
                    cnn.Open();

                    // A null unitSize drops both the size filter and the item columns from GROUP
                    // BY. Rows then collapse to one per installation type, and the item columns of
                    // a grouped row are not meaningful. An empty string is not null, so it filters
                    // on trim(size) = ''.
                    cmd.CommandText = String.Format(@"SELECT b.id_installation_type, a.item, a.item_2, a.item_3, a.item_4, a.item_5 FROM RALVANO_unit AS a JOIN RALVANO_unit_installation_type AS b ON b.id_performance_user = a.id_performance_user AND b.item = a.item WHERE a.item IN (SELECT AScode FROM CrossReference WHERE MAGOcode = @unitCode) {0} AND a.version = @unitVersion AND a.tipo_impianto = @plantType AND a.voltage_frequency = @powerSupply GROUP BY b.id_installation_type{1} ORDER BY a.item, a.item_2, a.item_3, a.item_4, a.item_5;",
                    unitSize == null ? "" : "AND trim(a.size) = @unitSize ",
                    unitSize == null ? "" : ", a.item, a.item_2, a.item_3, a.item_4, a.item_5");
                    cmd.Parameters.AddWithValue("@unitCode", unitCode);
                    if (unitSize != null)
                    {
                        cmd.Parameters.AddWithValue("@unitSize", unitSize);
                    }
                    cmd.Parameters.AddWithValue("@unitVersion", unitVersion);
                    cmd.Parameters.AddWithValue("@plantType", plantType);
                    cmd.Parameters.AddWithValue("@powerSupply", DBManager.ConvertTypeToStringDB<UnitPowerSupply>(powerSupply));

                    using (var rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            VersionInfo bInfo = new VersionInfo();
                            bInfo.installation = rdr[0].ToString();
                            bInfo.version = unitVersion;
                            // Plant type is copied from the argument because the query filters on
                            // it exactly and does not select it.
                            bInfo.plantType = plantType;
                            // Codes are only filled when the grouping kept the item columns. With
                            // a null unitSize, codes stays null, and callers must check for that
                            // before reading it.
                            if (unitSize != null)
                            {
                                bInfo.codes = new string[] { rdr[1].ToString(), rdr[2].ToString(), rdr[3].ToString(), rdr[4].ToString(), rdr[5].ToString() };
                            }
                            applicationList.Add(bInfo);
                        }
                    }
                }
                catch
                {
                    // Same rule: a failure gives an empty list, not a partial one.
                    applicationList.Clear();
                }
            }

            return applicationList;
        }

        /// <summary>
        /// Check if the unitCode exists in the database. Note! Specify only the first 7 chars of the code (without version and size)
        /// </summary>
        /// <param name="unitCode"> First 7 chars (Ex: HAA0101) </param>
        /// <returns></returns>
        public static bool Exists(string unitCode)
        {
            bool result = false;

            using (var cnn = new SQLiteConnection(DB_FANCOIL))
            using (var cmd = new SQLiteCommand())
            {
                cmd.Connection = cnn;

                try
                {
                    // open
                    cnn.Open();

                    cmd.CommandText = "SELECT count(*) FROM RALVANO_unit WHERE item IN (SELECT AScode FROM CrossReference WHERE MAGOcode = @unitCode);";
                    cmd.Parameters.AddWithValue("@unitCode", unitCode);
                    // count(*) always returns one row, so the scalar is never missing on success.
                    // Any count above zero means at least one mapped catalogue unit.
                    result = Convert.ToInt32(cmd.ExecuteScalar()) > 0;
                }
                catch
                {
                    // A failure reports the unit as not existing.
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Get 7 first chars of unit code from item code
        /// </summary>
        /// <param name="item0"> Item code (Ex: CQO1306)</param>
        /// <returns> 7 first chars (Ex: HAA0506) </returns>
        public static string GetUnitCode(string item0)
        {
            string unitCode = null;

            using (var cnn = new SQLiteConnection(DB_FANCOIL))
            {
                var cmd = new SQLiteCommand();
                cmd.Connection = cnn;

                try
                {
                    // open
                    cnn.Open();

                    cmd.CommandText = "SELECT MAGOcode FROM CrossReference WHERE AScode = @item;";
                    // A null item0 throws inside the try and so returns null.
                    cmd.Parameters.AddWithValue("@item", item0.Trim());

                    using (var rdr = cmd.ExecuteReader())
                    {
                        // When several cross-references match, the last row read wins. With none,
                        // the result stays null.
                        while (rdr.Read())
                        {
                            unitCode = rdr[0].ToString();
                        }
                    }
                }
                catch
                {
                    // Null covers both "not found" and "query failed".
                    unitCode = null;
                }
            }
            return unitCode;
        }
    }
}
