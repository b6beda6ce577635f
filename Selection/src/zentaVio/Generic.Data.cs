using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Aldenex.ChillerSelector;

namespace zentaVio
{
    /// <summary>
    /// The data of the program: connection strings of the databases (set by the program, Magellano's Common), and the readers
    /// of the catalogue (magData.0), the chiller data (magData.4) and the documents (docTable).
    /// </summary>
    public static partial class Generic
    {
        public static string DB_DATA, DB_CATALOG, DB_FANCOIL, DB_ENERGY, DB_CHILLER, DB_OLDCHILLER, DB_TECHDOC, DB_GULLIVER, DB_DOCUMENTS, PRODUCT_DOCUMENTS;
        /// <summary>Every database file: full path, attach name ("magData" + N) and password.</summary>
        public static List<Tuple<string, string, string>> attach_DB = new List<Tuple<string, string, string>>();

        public enum FilterListWhatHide { Selection }
        public enum ContoTermico
        {
            Province, Comuni, ZonaClimatica,
            checkProvince = Province, PROVINCE = Province, listCities = Comuni, COMUNI = Comuni,
            findCity = ZonaClimatica, SIMULATOR = ZonaClimatica, Provincie = ZonaClimatica
        }

        #region queries
        /// <summary>The connection string of an attached file by its name ("magData3"...).</summary>
        static string AttachedConnection(string name)
        {
            var db = attach_DB.FirstOrDefault(a => a.Item2 == name);
            return db == null ? null : "Data Source = " + db.Item1 + "; Password = " + db.Item3;
        }

        /// <summary>Runs a query with its parameters (name, value pairs) and returns its rows.</summary>
        static DataTable Query(string connectionString, string sql, params object[] parameters)
        {
            var table = new DataTable();
            using (var connection = new SQLiteConnection(connectionString))
            using (var command = new SQLiteCommand(sql, connection))
            {
                for (int i = 0; i + 1 < parameters.Length; i += 2)
                    command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
                connection.Open();
                using (var adapter = new SQLiteDataAdapter(command)) adapter.Fill(table);
            }
            return table;
        }

        static object Scalar(string connectionString, string sql, params object[] parameters)
        {
            var table = Query(connectionString, sql, parameters);
            return table.Rows.Count == 0 ? null : table.Rows[0][0];
        }

        /// <summary>The language suffix of the catalogue columns (FullName_en...): the current one, English if unknown.</summary>
        static string Lang(string language = null)
        {
            language = language ?? MySession.Current.oLang.Application;
            return language != null && Regex.IsMatch(language, "^[a-z]{2}$") ? language : "en";
        }
        #endregion

        #region chiller data
        /// <summary>
        /// Joins the option keys of a configuration into the version pattern of the data, one word each
        /// ("A", "0" give "A 0"); empty keys are left out.
        /// </summary>
        public static string BuildDbVersion(params string[] keys) => string.Join(" ", (keys ?? new string[0]).Where(k => !string.IsNullOrEmpty(k)));

        /// <summary>
        /// Opens a reader on the rows of a unit in a table of the open connection. The Version column holds a LIKE
        /// pattern matched by the load pattern; an empty version, key or sp does not filter.
        /// </summary>
        public static SQLiteDataReader FindUnit(ref SQLiteConnection connection, string table, string unitCode, string unitSize, string loadPattern,
            string key = null, string sp = null, string orderBy = null)
        {
            var command = connection.CreateCommand();
            command.CommandText = "SELECT * FROM [" + table.Replace("]", "") + "] WHERE Code = @code AND Size = @size";
            command.Parameters.AddWithValue("@code", unitCode);
            command.Parameters.AddWithValue("@size", unitSize ?? string.Empty);
            if (!string.IsNullOrEmpty(loadPattern)) { command.CommandText += " AND @version LIKE Version"; command.Parameters.AddWithValue("@version", loadPattern); }
            if (!string.IsNullOrEmpty(key)) { command.CommandText += " AND Key = @key"; command.Parameters.AddWithValue("@key", key); }
            if (!string.IsNullOrEmpty(sp)) { command.CommandText += " AND sp = @sp"; command.Parameters.AddWithValue("@sp", sp); }
            if (!string.IsNullOrEmpty(orderBy))
                command.CommandText += " ORDER BY " + string.Join(", ", orderBy.Split(',').Select(c => "CAST([" + c.Trim().Replace("]", "") + "] AS REAL)"));
            return command.ExecuteReader();
        }

        /// <summary>A number of the current row rounded to the given decimals (-1: as stored); NULL or no such column gives 0.</summary>
        public static void ReadUnitValue(ref SQLiteDataReader dr, out double value, string column, int decimals = 1)
        {
            value = 0;
            int i = Ordinal(dr, column);
            if (i < 0 || dr.IsDBNull(i) || !double.TryParse(Convert.ToString(dr.GetValue(i), CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out value)) return;
            if (decimals >= 0) value = Math.Round(value, decimals);
        }

        public static void ReadUnitValue(ref SQLiteDataReader dr, out int value, string column)
        {
            ReadUnitValue(ref dr, out double d, column, 0);
            value = (int)d;
        }

        public static void ReadUnitValue(ref SQLiteDataReader dr, out string value, string column)
        {
            int i = Ordinal(dr, column);
            value = i < 0 || dr.IsDBNull(i) ? string.Empty : Convert.ToString(dr.GetValue(i), CultureInfo.InvariantCulture).Trim();
        }

        static int Ordinal(SQLiteDataReader dr, string column)
        {
            for (int i = 0; i < dr.FieldCount; i++)
                if (string.Equals(dr.GetName(i), column, StringComparison.OrdinalIgnoreCase)) return i;
            return -1;
        }

        /// <summary>
        /// The sizes and versions of a unit whose nominal capacities lie in the asked ranges (kW, from-to; null or
        /// (0, 0) does not filter), among the given versions (null: all), smallest first. Columns Size, Version.
        /// </summary>
        public static DataTable FindUnitRange(string unitCode, string[] versions, Tuple<int, int> coolingRange = null, Tuple<int, int> heatingRange = null, Tuple<int, int> freeCoolingRange = null)
        {
            var parameters = new List<object> { "@code", unitCode };
            string sql = "SELECT p.Size, p.Version FROM Performances AS p WHERE p.Code = @code";
            var ranges = new[] { Tuple.Create("cooling", coolingRange), Tuple.Create("heating", heatingRange), Tuple.Create("freecooling", freeCoolingRange) };
            for (int i = 0; i < ranges.Length; i++)
            {
                var r = ranges[i].Item2;
                if (r == null || (r.Item1 == 0 && r.Item2 == 0)) continue;
                sql += $" AND EXISTS (SELECT 1 FROM Performances AS r WHERE r.Code = p.Code AND r.Size = p.Size AND r.Version = p.Version AND r.Mode = @m{i} AND r.Capacity BETWEEN @f{i} AND @t{i})";
                parameters.AddRange(new object[] { "@m" + i, ranges[i].Item1, "@f" + i, r.Item1, "@t" + i, r.Item2 });
            }
            if (versions != null && versions.Length > 0)
            {
                // a version matches the pattern of a Version of the data, or is one of its words
                sql += " AND (" + string.Join(" OR ", versions.Select((v, i) => $"@v{i} LIKE p.Version OR (' ' || p.Version || ' ') LIKE ('% ' || @v{i} || ' %')")) + ")";
                for (int i = 0; i < versions.Length; i++) parameters.AddRange(new object[] { "@v" + i, versions[i] });
            }
            sql += " GROUP BY p.Size, p.Version ORDER BY MAX(p.Capacity), p.Size;";
            return Query(DB_CHILLER, sql, parameters.ToArray());
        }

        /// <summary>Mode and type of the Polynomial rows of a polynomial type: CoolingCapacity is ("cooling", "capacity").</summary>
        static Tuple<string, string> PolynomialKeys(ePolyType type)
        {
            if (type == ePolyType.Cooling) type = ePolyType.CoolingCapacity;
            var m = Regex.Match(type.ToString(), "^(.*?)(Capacity|Absorbed)(.*)$");
            return m.Success ? Tuple.Create((m.Groups[1].Value + m.Groups[3].Value).ToLowerInvariant(), m.Groups[2].Value.ToLowerInvariant())
                             : Tuple.Create(type.ToString().ToLowerInvariant(), "value");
        }

        /// <summary>
        /// The ten coefficients of a polynomial of a unit for a step, from the branch whose range holds the temperature
        /// (widened by the tolerance; NaN: the first branch). Null when there is none.
        /// </summary>
        public static double[] LoadPolynomial(string unitCode, string unitSize, string unitModel, string unitVersion, ePolyType unitType,
            int step = 0, double temperature = double.NaN, double tolerance = 0)
        {
            var keys = PolynomialKeys(unitType);
            var rows = Query(DB_CHILLER, "SELECT * FROM Polynomial WHERE code = @code AND size = @size AND model = @model AND version = @version AND mode = @mode AND type = @type AND step = @step" +
                (double.IsNaN(temperature) ? "" : " AND @t >= branch_min - @tol AND @t <= branch_max + @tol") + " ORDER BY branch_min;",
                "@code", unitCode, "@size", unitSize ?? "", "@model", unitModel ?? "", "@version", unitVersion ?? "", "@mode", keys.Item1, "@type", keys.Item2,
                "@step", step, "@t", temperature, "@tol", tolerance);
            if (rows.Rows.Count == 0) return null;
            return Enumerable.Range(0, 10).Select(i => rows.Rows[0]["value_" + i] is DBNull ? 0 : Convert.ToDouble(rows.Rows[0]["value_" + i])).ToArray();
        }

        /// <summary>A distance of a security area: the number of the column with the text before and after it ("> 1500 (*)").</summary>
        public static void ReadUnitValue(ref SQLiteDataReader dr, out Calculator.SecurityAreas.Values value, string column)
        {
            ReadUnitValue(ref dr, out string text, column);
            var m = Regex.Match(text, @"^(\D*?)\s*(\d+)\s*(.*)$");
            value = new Calculator.SecurityAreas.Values { prefix = m.Success ? m.Groups[1].Value : text, value = m.Success ? int.Parse(m.Groups[2].Value) : 0, suffix = m.Success ? m.Groups[3].Value : "" };
        }

        /// <summary>
        /// The operating envelopes of a unit for a mode, in their order; useAs (when not None) is the mode they are
        /// shown for, which gives the colour of the standard envelope.
        /// </summary>
        public static List<Calculator.Envelope> LoadEnvelopes(string unitCode, string unitSize, string unitVersion, eCalcWhere operationMode = eCalcWhere.Cooling, eCalcWhere useAs = eCalcWhere.None)
        {
            return LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode.ToString().ToLowerInvariant(), useAs);
        }

        /// <summary>As above, for a mode named as in the data ("cooling+dhw": the envelopes of the stages, in their order).</summary>
        public static List<Calculator.Envelope> LoadEnvelopes(string unitCode, string unitSize, string unitVersion, string operationMode, eCalcWhere useAs)
        {
            var list = new List<Calculator.Envelope>();
            var rows = Query(DB_CHILLER, "SELECT * FROM Envelopes WHERE Code = @code AND @size LIKE Size AND @version LIKE Version AND Mode = @mode ORDER BY OrderBy;",
                "@code", unitCode, "@size", unitSize ?? "", "@version", unitVersion ?? "", "@mode", operationMode);
            foreach (DataRow row in rows.Rows)
            {
                var envelope = new Calculator.Envelope((Calculator.Envelope.EnvelopeType)Convert.ToInt32(row["Type"]), row["Tag"].ToString(), row["Description"].ToString())
                {
                    LocalizationTag = row["LocalizationTag"].ToString(),
                    Rules = row["Rules"].ToString(),
                    OrderBy = Convert.ToInt32(row["OrderBy"]),
                    Step = Convert.ToDouble(row["Step"]),
                    Hide = ParseSqlBool(row["Hide"]),
                    SetFillColor = (Calculator.Envelope.EnvelopeColor)Convert.ToInt32(row["Color"]),
                    Fill = ParseSqlBool(row["Fill"])
                };
                if (useAs != eCalcWhere.None && envelope.Type == Calculator.Envelope.EnvelopeType.Standard)
                    envelope.SetFillColor = useAs == eCalcWhere.Heating || useAs == eCalcWhere.Recovery ? Calculator.Envelope.EnvelopeColor.Heating : Calculator.Envelope.EnvelopeColor.Cooling;
                envelope.Parse(row["Points"].ToString());
                list.Add(envelope);
            }
            return list;
        }

        /// <summary>
        /// The pumps of a unit for a plumbing key (leading zeros dropped; null size, model or version does not filter),
        /// loaded from pump_data, of the unit voltage when given.
        /// </summary>
        public static List<pumpData> LoadPumpList(string unitCode, string unitSize = null, string unitModel = null, string unitVersion = null, string plumbing = null, int unitVoltage = 0)
        {
            var pumps = new List<pumpData>();
            var rows = Query(DB_CHILLER, "SELECT p.Pump, p.FlowRate, p.InModule FROM Pumps AS p JOIN pump_data AS d ON d.simplifiedName = p.Pump WHERE p.Code = @code" +
                " AND (@size IS NULL OR @size LIKE p.Size) AND (@model IS NULL OR @model LIKE p.Model) AND (@version IS NULL OR @version LIKE p.Version)" +
                " AND ltrim(p.Plumbing, '0') = @plumbing AND (@volt = 0 OR d.volt = @volt OR d.isCirculator = 1) ORDER BY p.rowid;",
                "@code", unitCode, "@size", unitSize, "@model", unitModel, "@version", unitVersion, "@plumbing", (plumbing ?? "").TrimStart('0'), "@volt", unitVoltage);
            foreach (DataRow row in rows.Rows)
            {
                var pump = new pumpData();
                pump.LoadPumpData(row["Pump"].ToString(), Convert.ToDouble(row["FlowRate"]), Convert.ToInt32(row["InModule"]));
                pump.UnitVoltage = unitVoltage;
                pumps.Add(pump);
            }
            return pumps;
        }

        /// <summary>The values (Value_0..Value_9) of a row of the Generic table of a unit: a diagram or a set of data.</summary>
        public static double[] LoadGenericDiagram_NoCatch(string unitCode, string unitSize, string unitVersion, string mainTag, string subTag)
        {
            var connection = new SQLiteConnection(DB_CHILLER);
            connection.Open();
            try
            {
                using (var dr = FindUnit(ref connection, "Generic", unitCode, unitSize, unitVersion, mainTag, subTag))
                {
                    if (!dr.Read()) throw new Exception("No data " + mainTag + "/" + subTag + " for " + unitCode + " " + unitSize);
                    var values = new double[10];
                    var reader = dr;
                    for (int i = 0; i < values.Length; i++) ReadUnitValue(ref reader, out values[i], "Value_" + i, -1);
                    return values;
                }
            }
            finally { connection.Close(); }
        }

        /// <summary>As LoadGenericDiagram_NoCatch; null when the data cannot be read.</summary>
        public static double[] LoadGenericDiagram(string unitCode, string unitSize, string unitVersion, string mainTag, string subTag)
        {
            try { return LoadGenericDiagram_NoCatch(unitCode, unitSize, unitVersion, mainTag, subTag); }
            catch { return null; }
        }

        /// <summary>A new, empty diagram: 10 lines of 10 points, counted from 1.</summary>
        public static void StructureInit(ref ISDIAGRAMS diagram)
        {
            diagram = new ISDIAGRAMS();
            var c = diagram.Curv;
            c.C = new double[11, 3, 11];
            c.P = new double[11]; c.XMax = new double[11]; c.XMin = new double[11]; c.YMax = new double[11]; c.YMin = new double[11];
            c.XMaxE = new double[11]; c.XMinE = new double[11]; c.YMaxE = new double[11]; c.YMinE = new double[11];
        }

        public static void StructureInit(ref ISDIAGRAMS[] diagrams)
        {
            for (int i = 0; i < diagrams.Length; i++) StructureInit(ref diagrams[i]);
        }

        /// <summary>
        /// Reads a diagram of a unit (Curves): the points of each line in Curv.C[line, 1 (x) or 2 (y), point], the line
        /// parameters in Curv.P, the bounds of each line, and the bounds of the parameters in Head. True when it has points.
        /// </summary>
        public static bool wLetturaCurva(string unitCode, string unitSize, string unitVersion, out ISDIAGRAMS diagram, string curve, string sub = "")
        {
            diagram = null;
            StructureInit(ref diagram);
            var rows = Query(DB_CHILLER, "SELECT * FROM Curves WHERE Code = @code AND Size = @size AND @version LIKE Version AND Curve = @curve AND Sub = @sub ORDER BY Line, Point;",
                "@code", unitCode, "@size", unitSize ?? "", "@version", unitVersion ?? "", "@curve", curve, "@sub", sub ?? "");
            var c = diagram.Curv;
            foreach (var line in rows.Rows.Cast<DataRow>().GroupBy(r => Convert.ToInt32(r["Line"])))
            {
                int l = line.Key;
                c.P[l] = Convert.ToDouble(line.First()["P"]);
                foreach (var row in line)
                {
                    int k = Convert.ToInt32(row["Point"]);
                    c.C[l, 1, k] = Convert.ToDouble(row["X"]);
                    c.C[l, 2, k] = Convert.ToDouble(row["Y"]);
                }
                c.XMin[l] = line.Min(r => Convert.ToDouble(r["X"])); c.XMax[l] = line.Max(r => Convert.ToDouble(r["X"]));
                c.YMin[l] = line.Min(r => Convert.ToDouble(r["Y"])); c.YMax[l] = line.Max(r => Convert.ToDouble(r["Y"]));
                diagram.Head.Pmin = l == 1 ? c.P[l] : Math.Min(diagram.Head.Pmin, c.P[l]);
                diagram.Head.Pmax = l == 1 ? c.P[l] : Math.Max(diagram.Head.Pmax, c.P[l]);
            }
            return rows.Rows.Count > 0;
        }

        /// <summary>True when the unit has pumps to choose.</summary>
        public static bool HasPumps(string unitCode) => Scalar(DB_CHILLER, "SELECT 1 FROM Pumps WHERE Code = @code LIMIT 1;", "@code", unitCode) != null;

        /// <summary>True when the fans of the unit have an available static pressure (ductable fans).</summary>
        public static bool HasFanDuctable(string unitCode) => Scalar(DB_CHILLER, "SELECT 1 FROM Fans WHERE Code = @code AND AvailablePressure > 0 LIMIT 1;", "@code", unitCode) != null;
        #endregion

        #region catalogue
        /// <summary>
        /// Lists of the catalogue: UNITLIST_NO-OOP / UNITLIST_WITH-OOP (units of a sub type in the current catalogue),
        /// SELECTION_UNIT_LIST / DOCUMENTATION_UNIT_LIST (of a sub type, selectable or all), ALLSELECTABLEUNITS,
        /// SEARCH_UNITS (the units a filter of the Units table gives), SUBTYPE, LABEL, SYMBOL,
        /// SELECTION_FAMILY_LIST / DOCUMENTATION_FAMILY_LIST (families and their sub types, those beginning with the filter:
        /// "air", "water", "fan"...).
        /// </summary>
        public static DataTable GetCatalogData(string what, string filter = null, string language = null)
        {
            string l = Lang(language);
            string units = $"SELECT u.*, u.FullName_{l} AS FullName, u.ShortName_{l} AS ShortName FROM Units AS u WHERE u.isObsolete = 0" +
                " AND u.Code IN (SELECT Code FROM CatalogsUnits WHERE Catalog = @catalog)";
            string families = $"SELECT f.Family AS familyCode, f.Desc_{l} AS familyDesc, f.Color AS familyColor, s.SubType, s.Desc_{l} AS subtypeDesc" +
                " FROM Families AS f JOIN SubTypes AS s ON s.Family = f.Family WHERE s.SubType LIKE @filter || '%' AND EXISTS (SELECT 1 FROM Units AS u WHERE u.SubType = s.SubType AND u.isObsolete = 0{0}" +
                " AND u.Code IN (SELECT Code FROM CatalogsUnits WHERE Catalog = @catalog)) ORDER BY f.SortBy, s.SubType;";
            string sql;
            switch (what)
            {
                case "UNITLIST_NO-OOP": sql = units + " AND u.isOOP = 0 AND u.SubType = @filter ORDER BY u.Code;"; break;
                case "UNITLIST_WITH-OOP": sql = units + " AND u.SubType = @filter ORDER BY u.Code;"; break;
                case "SELECTION_UNIT_LIST": sql = units + " AND u.isSelectable = 1 AND u.SubType = @filter ORDER BY u.Code;"; break;
                case "DOCUMENTATION_UNIT_LIST": sql = units + " AND u.SubType = @filter ORDER BY u.Code;"; break;
                case "ALLSELECTABLEUNITS": sql = units + " AND u.isSelectable = 1 ORDER BY u.Code;"; break;
                case "SEARCH_UNITS": sql = $"SELECT *, FullName_{l} AS FullName, ShortName_{l} AS ShortName FROM Units WHERE " + filter + " ORDER BY Code;"; break;
                case "SUBTYPE": sql = $"SELECT SubType, Family, Desc_{l} AS Description FROM SubTypes WHERE SubType = @filter;"; break;
                case "LABEL": sql = "SELECT Code, Description FROM Labels WHERE Lang = @lang;"; break;
                case "SYMBOL": sql = "SELECT Code, Description FROM Symbols WHERE Lang = @lang;"; break;
                case "SELECTION_FAMILY_LIST": sql = string.Format(families, " AND u.isSelectable = 1"); break;
                case "DOCUMENTATION_FAMILY_LIST": sql = string.Format(families, ""); break;
                default: return null;
            }
            var table = Query(DB_CATALOG, sql, "@catalog", CountryInfo.Catalog, "@filter", filter ?? "", "@lang", l);
            return table.Rows.Count == 0 && what == "SUBTYPE" ? null : table;
        }

        static DataRow UnitRow(string unitCode) =>
            unitCode == null ? null : Query(DB_CATALOG, "SELECT * FROM Units WHERE Code = @code;", "@code", unitCode).Rows.Cast<DataRow>().FirstOrDefault();

        static string UnitText(string unitCode, string column)
        {
            var row = UnitRow(unitCode);
            if (row == null) return unitCode;
            string text = row.Table.Columns.Contains(column + "_" + Lang()) ? row[column + "_" + Lang()].ToString() : "";
            return text.Length > 0 ? text : row[column + "_en"].ToString();
        }

        public static string GetUnitFullName(string unitCode) => UnitText(unitCode, "FullName");

        public static string GetUnitShortName(this string unitCode) => UnitText(unitCode, "ShortName");

        // The object forms serve the calls by simple name (using static does not import extension methods as names).
        public static string GetUnitShortName(object unitCode) => GetUnitShortName(unitCode?.ToString());

        public static void GetUnitNames(string unitCode, out string shortName, out string fullName)
        {
            shortName = GetUnitShortName(unitCode);
            fullName = GetUnitFullName(unitCode);
        }

        /// <summary>The sub type of a unit (air_chiller, water_heatpump...); empty when it is not in the catalogue.</summary>
        public static string GetSubType(this string unitCode) => UnitRow(unitCode)?["SubType"].ToString() ?? string.Empty;

        public static string GetSubType(object unitCode) => GetSubType(unitCode?.ToString());

        /// <summary>The description of a family of the catalogue (chiller_air, chiller_water, air_handling, other).</summary>
        public static string GetFamily(string family) => Scalar(DB_CATALOG, $"SELECT Desc_{Lang()} FROM Families WHERE Family = @family;", "@family", family)?.ToString() ?? family;

        /// <summary>The description of a sub type of the catalogue (fancoil, air_chiller...).</summary>
        public static string GetSubTypeDescription(string subType) => GetCatalogData("SUBTYPE", subType)?.Rows[0]["Description"].ToString() ?? subType;

        public static bool IsSelectable(this string unitCode)
        {
            var row = UnitRow(unitCode);
            return row != null && ParseSqlBool(row["isSelectable"]) && !ParseSqlBool(row["isObsolete"]);
        }

        public static bool IsSelectable(object unitCode) => IsSelectable(unitCode?.ToString());

        /// <summary>True when the unit is selectable and of the given sub type.</summary>
        public static bool IsSelectable(string subType, string unitCode) => IsSelectable(unitCode) && GetSubType(unitCode) == subType;

        /// <summary>True when the unit is out of production.</summary>
        public static bool IsOOP(this string unitCode)
        {
            var row = UnitRow(unitCode);
            return row != null && ParseSqlBool(row["isOOP"]);
        }

        public static bool IsOOP(object unitCode) => IsOOP(unitCode?.ToString());

        /// <summary>True when the text begins with the name of a configurable unit and goes on with its options.</summary>
        public static bool IsCommercialCode(string text) =>
            !string.IsNullOrWhiteSpace(text) && Scalar(AttachedConnection("magData3"), "SELECT 1 FROM ConfigDefinition WHERE @text LIKE (Name || '_%') LIMIT 1;", "@text", text.Trim()) != null;

        /// <summary>True when the configurator knows the unit.</summary>
        public static bool HasConfiguration(string unitCode) => Scalar(AttachedConnection("magData3"), "SELECT 1 FROM ConfigDefinition WHERE Code = @code LIMIT 1;", "@code", unitCode) != null;

        public static string[] GetUnitCertifications(string unitCode) =>
            (UnitRow(unitCode)?["Certifications"].ToString() ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(c => c.Trim()).ToArray();

        public static bool CheckCertification(string[] certifications, string certification) => certifications != null && certifications.Contains(certification);

        public static bool CheckCertification(string unitCode, string certification) => CheckCertification(GetUnitCertifications(unitCode), certification);

        public static string[] AddCertification(string[] certifications, string certification) =>
            CheckCertification(certifications, certification) ? certifications : (certifications ?? new string[0]).Concat(new[] { certification }).ToArray();

        public static string[] RemoveCertification(string[] certifications, string certification) => (certifications ?? new string[0]).Where(c => c != certification).ToArray();

        /// <summary>True when the unit has an AHRI certification.</summary>
        public static bool isAHRI(string unitCode) => GetUnitCertifications(unitCode).Any(c => c.StartsWith("AHRI"));

        /// <summary>
        /// The SQL text (spliced into a query of the table by the callers) that selects the column of the rows the
        /// current user may see: rows matched by FilterUsers are shown only to the users listed there.
        /// </summary>
        public static string FilterTableFromUserID(string selectColumn, string matchColumn, string table, FilterListWhatHide what)
        {
            string match = $"t.[{matchColumn}]", hide = ((int)what).ToString(CultureInfo.InvariantCulture);
            return $"SELECT t.[{selectColumn}] FROM [{table}] AS t WHERE (NOT EXISTS (SELECT 1 FROM FilterUsers AS f WHERE {match} LIKE f.ItemMatch AND f.WhatHide = {hide})" +
                   $" OR EXISTS (SELECT 1 FROM FilterUsers AS f WHERE {match} LIKE f.ItemMatch AND f.WhatHide = {hide} AND f.UserID = {MySession.Current.User.ID.ToString(CultureInfo.InvariantCulture)}))";
        }

        /// <summary>Italian provinces (id_reg, id_prov, nome), the municipalities of a province (id_com, nome, zona_cli), or one municipality with its climatic zone.</summary>
        public static DataTable GetContoTermicoData(ContoTermico what = ContoTermico.Province, int id_regione = -1, int id_provincia = -1, int id_comune = -1)
        {
            switch (what)
            {
                case ContoTermico.Province:
                    return Query(DB_ENERGY, "SELECT id_reg, id_prov, nome FROM province WHERE @reg < 0 OR id_reg = @reg ORDER BY nome;", "@reg", id_regione);
                case ContoTermico.Comuni:
                    return Query(DB_ENERGY, "SELECT id_com, id_prov, nome, zona_cli FROM comuni WHERE id_prov = @prov ORDER BY nome;", "@prov", id_provincia);
                default:
                    return Query(DB_ENERGY, "SELECT id_com, id_prov, nome, zona_cli, gradi_giorno FROM comuni WHERE id_prov = @prov AND id_com = @com;", "@prov", id_provincia, "@com", id_comune);
            }
        }
        #endregion

        #region documents and images
        /// <summary>
        /// The documents of a unit (folder, filename, typeDesc, description, tooltip, isObsolete, id, childOf):
        /// SHEETS_ONLY, DOCS (sheets and the other documents), ACCS (accessories), BIM, DWG; null when there is none.
        /// </summary>
        public static DataTable GetDocuments(string what, string unitCode, string language = null)
        {
            string kinds = what == "SHEETS_ONLY" ? "'SHEET'" : what == "DOCS" ? "'SHEET', 'DOC'" : what == "ACCS" ? "'ACC'" : what == "BIM" ? "'BIM'" : what == "DWG" ? "'DWG'" : null;
            if (kinds == null) return null;
            var table = Query(DB_DOCUMENTS, $"SELECT * FROM documents WHERE Code = @code AND Kind IN ({kinds}) AND (Lang = '' OR Lang = @lang) ORDER BY folder, id;",
                "@code", unitCode, "@lang", language ?? MySession.Current.oLang.Documentation);
            return table.Rows.Count == 0 ? null : table;
        }

        /// <summary>The documents of a kind whose configuration pattern matches the chosen options joined by '_'.</summary>
        static DataRow[] ConfigDocuments(string unitCode, string kind, string[] options) =>
            Query(DB_DOCUMENTS, "SELECT folder, filename FROM documents WHERE Code = @code AND Kind = @kind AND @config LIKE Config ORDER BY id;",
                "@code", unitCode, "@kind", kind, "@config", string.Join("_", options ?? new string[0])).Rows.Cast<DataRow>().ToArray();

        /// <summary>
        /// The technical description of a unit (magData.6, TechDoc): its texts in the language, for the option the
        /// configuration has on the given key (Option is a LIKE pattern), in Section order. A text with a Flag shows
        /// only when the argument of that name (or position, 0 = language) is true, not empty and not zero; {name} or
        /// {position} in a text stands for that argument. The configuration is a configurator engine or a unit code.
        /// One signature takes every argument its callers pass, by position or by name.
        /// </summary>
        public static PageDocument.Document.Paragraph[] GetTechnicalDocument(
            string language = null, object unitConfig = null, object modelKey = null, object v3 = null, object v4 = null, object v5 = null,
            object v6 = null, object v7 = null, object v8 = null, object v9 = null, object v10 = null, object v11 = null, object v12 = null,
            object v13 = null, object hasFanSpeedControl = null, object hasDCPX = null, object hasEEV = null, object capacity = null, object
            tamb = null, object twi = null, object two = null, object IWRUinside = null, object option_RU01 = null, object option_RL04 =
            null, object hasDedicatedPump = null, object hasOptionalXP10 = null, object main_capacity = null, object temp_coil_air = null,
            object temp_coil_water_in = null, object uConfig = null, object switchKey = null, object hasFans = null, object DCXPau = null,
            object SEPAR = null, object cool_capacity = null, object cool_temp_amb = null, object cool_temp_in = null, object cool_temp_out
            = null, object unitEngine = null, object coolingCAP = null, object coolingDBT = null, object coolingEWT = null, object
            coolingLWT = null, object newConfig = null, object modelFlag = null, object showElectricalData = null, object showSpringMount =
            null, object showPressureDrop = null, object coolingCapacity = null, object airETemperature = null, object waterInTemperature =
            null, object compressors = null, object unitModelKey = null, object hasOptionSoundDiffusers = null, object hasSoundReduction =
            null, object hasOptionalC = null, object Capacity = null, object OutTemperature = null, object TRef_In = null, object
            showCommCode = null, object outputAsInternational = null, object outputAsMetric = null, object optionKey = null, object
            nightlyMode = null, object in_temp = null, object w_in = null, object w_out = null, object IsDCPXavailable = null, object
            IsDCPXincluded = null, object IsIPLVincluded = null, object cDrybulb = null, object cTwIn = null, object internalModelKey =
            null, object hasEC = null, object hasInverter = null, object hasXP10 = null, object coolingAmbientTemperature = null, object
            coolingEntering = null, object cooling_capacity = null, object cooling_AirT = null, object cooling_WaterT_IN = null, object
            cooling_WaterT_OUT = null, object key = null, object showGlycol = null, object showVariableFlow = null, object showRecovery =
            null, object isInverter = null, object hasFreeCooling = null, object omitThermalRecovery = null, object dryBulb = null, object
            water_in = null, object productKey = null, object fan2600rpm = null, object dcpx = null, object xp10 = null, object DryBulb =
            null, object WaterIN = null, object capRef = null, object airRef = null, object waterInRef = null, object waterOutRef = null,
            object fcCapRef = null, object dtlSearch = null, object condensingTemp = null, object userInDe = null, object userOutDe = null,
            object circuits = null, object config = null, object typeTag = null, object isPsc = null, object coolingOuterWin = null, object
            coolingOuterWout = null, object coolingInnerWin = null, object Language = null, object engine = null, object keyModel = null,
            object doft = null, object group_number = null, object capacity_min = null, object capacity_max = null, object power_min = null,
            object power_max = null, object max_capacity = null, object ewi_design = null, object attributeID = null, object is_heatrecovery
            = null, object recirculation_installed = null, object oil_temp_C = null, object recovery_water_min_temp_C = null, object
            recovery_water_max_temp_C = null, object recovery_water_nom_temp_C = null, object outerWaterIn = null, object configEngine =
            null, object familyKey = null, object isECO = null, object tons = null, object minAmbient = null, object maxAmbient = null,
            object inEWTemp = null, object outEWTemp = null, object cooling = null, object outWaterTemp = null)
        {
            object[] values = {
                language, unitConfig, modelKey, v3, v4, v5, v6, v7, v8, v9, v10, v11, v12, v13, hasFanSpeedControl, hasDCPX, hasEEV,
                capacity, tamb, twi, two, IWRUinside, option_RU01, option_RL04, hasDedicatedPump, hasOptionalXP10, main_capacity,
                temp_coil_air, temp_coil_water_in, uConfig, switchKey, hasFans, DCXPau, SEPAR, cool_capacity, cool_temp_amb, cool_temp_in,
                cool_temp_out, unitEngine, coolingCAP, coolingDBT, coolingEWT, coolingLWT, newConfig, modelFlag, showElectricalData,
                showSpringMount, showPressureDrop, coolingCapacity, airETemperature, waterInTemperature, compressors, unitModelKey,
                hasOptionSoundDiffusers, hasSoundReduction, hasOptionalC, Capacity, OutTemperature, TRef_In, showCommCode,
                outputAsInternational, outputAsMetric, optionKey, nightlyMode, in_temp, w_in, w_out, IsDCPXavailable, IsDCPXincluded,
                IsIPLVincluded, cDrybulb, cTwIn, internalModelKey, hasEC, hasInverter, hasXP10, coolingAmbientTemperature, coolingEntering,
                cooling_capacity, cooling_AirT, cooling_WaterT_IN, cooling_WaterT_OUT, key, showGlycol, showVariableFlow, showRecovery,
                isInverter, hasFreeCooling, omitThermalRecovery, dryBulb, water_in, productKey, fan2600rpm, dcpx, xp10, DryBulb, WaterIN,
                capRef, airRef, waterInRef, waterOutRef, fcCapRef, dtlSearch, condensingTemp, userInDe, userOutDe, circuits, config,
                typeTag, isPsc, coolingOuterWin, coolingOuterWout, coolingInnerWin, Language, engine, keyModel, doft, group_number,
                capacity_min, capacity_max, power_min, power_max, max_capacity, ewi_design, attributeID, is_heatrecovery,
                recirculation_installed, oil_temp_C, recovery_water_min_temp_C, recovery_water_max_temp_C, recovery_water_nom_temp_C,
                outerWaterIn, configEngine, familyKey, isECO, tons, minAmbient, maxAmbient, inEWTemp, outEWTemp, cooling, outWaterTemp };
            var names = System.Reflection.MethodBase.GetCurrentMethod().GetParameters().Select(p => p.Name).ToArray();
            object Value(string name) => int.TryParse(name, out int i) ? (i < values.Length ? values[i] : null) : Array.IndexOf(names, name) is int j && j >= 0 ? values[j] : null;
            object engineOrCode = unitConfig ?? uConfig ?? unitEngine ?? newConfig ?? config ?? engine ?? configEngine;
            string keyName = (modelKey ?? modelFlag ?? unitModelKey ?? switchKey ?? optionKey ?? internalModelKey ?? key ?? productKey ?? typeTag ?? keyModel ?? attributeID ?? familyKey) as string;
            string code = engineOrCode as string ?? engineOrCode?.GetType().GetProperty("UnitCode")?.GetValue(engineOrCode) as string;
            string option = engineOrCode is string || keyName == null ? "" : engineOrCode?.GetType().GetMethod("GetKey", new[] { typeof(string) })?.Invoke(engineOrCode, new object[] { keyName }) as string;
            var rows = Query(DB_TECHDOC, "SELECT Flag, Text FROM TechDoc WHERE Code = @code AND (Lang = @lang OR Lang = '') AND @option LIKE Option ORDER BY Section;",
                "@code", code ?? "", "@lang", language ?? Language as string ?? MySession.Current.oLang.Documentation, "@option", option ?? "");
            var paragraphs = new List<PageDocument.Document.Paragraph>();
            foreach (DataRow row in rows.Rows)
            {
                string flag = row["Flag"].ToString();
                object f = flag.Length == 0 ? true : Value(flag);
                if (f == null || f is bool b && !b || f is string t && t.Length == 0 || (f is double || f is int) && Convert.ToDouble(f) == 0) continue;
                var paragraph = new PageDocument.Document.Paragraph();
                paragraph.Value.Add(Regex.Replace(row["Text"].ToString(), @"\{(\w+)\}", m => Value(m.Groups[1].Value) is double d ? Fmt_1d(d) : Convert.ToString(Value(m.Groups[1].Value), CultureInfo.InvariantCulture)));
                paragraphs.Add(paragraph);
            }
            return paragraphs.ToArray();
        }

        /// <summary>True when the technical description of the unit is in the data (magData.6).</summary>
        public static bool hasTechnicalDocument(string unitCode) => Scalar(DB_TECHDOC, "SELECT 1 FROM TechDoc WHERE Code = @code LIMIT 1;", "@code", unitCode) != null;

        /// <summary>True when the unit has sheets or other documents in the documentation language.</summary>
        public static bool hasDocuments(string unitCode) => GetDocuments("DOCS", unitCode) != null;

        /// <summary>The BIM or DWG file (folder, file name in the documentation folder) of a configuration; null when there is none.</summary>
        public static Tuple<string, string> GetCadDocument(string unitCode, string kind, string[] options)
        {
            var row = ConfigDocuments(unitCode, kind, options).FirstOrDefault();
            return row == null ? null : Tuple.Create(row["folder"].ToString(), row["filename"].ToString());
        }

        /// <summary>
        /// The wiring diagrams of a configuration, as the document list shows them: one entry a category (base,
        /// electric board, thermostatic valve, heat recovery, fans, hydronic kit) holding the '+'-joined names of its
        /// files (in the folder wdiag, without ".pdf"); false when there is none.
        /// </summary>
        public static bool GetWiringDiagrams(string unitCode, string[] options, ref string[] wiringDiagrams) => DocumentLists(unitCode, "WIRING", 6, options, ref wiringDiagrams);

        /// <summary>The anti-vibration kits of a configuration (folder avpad) in the same form: category 0 kit, 1 anti-vibrating mount.</summary>
        public static bool GetAntiVibrationKit(string unitCode, string[] options, ref string[] kits) => DocumentLists(unitCode, "AVPAD", 2, options, ref kits);

        static bool DocumentLists(string unitCode, string kind, int categories, string[] options, ref string[] lists)
        {
            var rows = Query(DB_DOCUMENTS, "SELECT Category, filename FROM documents WHERE Code = @code AND Kind = @kind AND @config LIKE Config ORDER BY id;",
                "@code", unitCode, "@kind", kind, "@config", string.Join("_", options ?? new string[0])).Rows.Cast<DataRow>();
            lists = Enumerable.Range(0, categories).Select(c => string.Join("+", rows.Where(r => Convert.ToInt32(r["Category"]) == c).Select(r => Path.GetFileNameWithoutExtension(r["filename"].ToString())))).ToArray();
            return rows.Any();
        }

        /// <summary>
        /// The wiring diagrams filed for a job or serial number (the documents table's WIRING rows under that code):
        /// the number and its rows as the document list shows them (file name without ".pdf", description).
        /// </summary>
        public static Tuple<string, string[,]> GetWiringDiagramsFromAPI(string number)
        {
            var rows = Query(DB_DOCUMENTS, "SELECT filename, description FROM documents WHERE Code = @code AND Kind = 'WIRING' ORDER BY id;", "@code", number.Trim()).Rows;
            var table = new string[rows.Count, 2];
            for (int i = 0; i < rows.Count; i++) { table[i, 0] = Path.GetFileNameWithoutExtension(rows[i][0].ToString()); table[i, 1] = rows[i][1].ToString(); }
            return Tuple.Create(number, table);
        }

        /// <summary>
        /// The units of the current catalogue whose code or name holds the text, and, for a commercial code, the units
        /// whose configurator name begins it.
        /// </summary>
        public static DataTable GetSearchDB(string text)
        {
            string l = Lang(), t = text.Trim();
            var configured = IsCommercialCode(t) ? Query(AttachedConnection("magData3"), "SELECT Code FROM ConfigDefinition WHERE @text LIKE (Name || '_%');", "@text", t).Rows.Cast<DataRow>().Select(r => r[0]) : new object[0];
            return Query(DB_CATALOG, $"SELECT u.*, u.FullName_{l} AS FullName, u.ShortName_{l} AS ShortName FROM Units AS u WHERE u.isObsolete = 0" +
                " AND u.Code IN (SELECT Code FROM CatalogsUnits WHERE Catalog = @catalog)" +
                $" AND (u.Code LIKE @like OR u.FullName_{l} LIKE @like OR u.ShortName_{l} LIKE @like OR instr(@codes, ';' || u.Code || ';') > 0) ORDER BY u.Code;",
                "@catalog", CountryInfo.Catalog, "@like", "%" + t + "%", "@codes", ";" + string.Join(";", configured) + ";");
        }

        /// <summary>
        /// An image of the documentation folder (images/logos, models, certifications, drawings), by file name with or
        /// without extension (a unit code for the models); a blank placeholder when it is missing.
        /// </summary>
        public static Image GetImage(ImageSource source, string name)
        {
            string folder;
            switch (source)
            {
                case ImageSource.Logos: case ImageSource.wmf: folder = "logos"; break;
                case ImageSource.Model: case ImageSource.UnitPicture: case ImageSource.PRODUCT:
                    folder = "models";
                    name = UnitRow(name)?["Image"].ToString() is string image && image.Length > 0 ? image : name;
                    break;
                case ImageSource.CERTIFICATION: case ImageSource.Certification: case ImageSource.Certifications: case ImageSource.MarkString: folder = "certifications"; break;
                default: folder = "drawings"; break;
            }
            string dir = Path.Combine(PRODUCT_DOCUMENTS ?? "", "images", folder);
            string file = Directory.Exists(dir) && !string.IsNullOrEmpty(name)
                ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileName(f).Equals(name, StringComparison.OrdinalIgnoreCase) || Path.GetFileNameWithoutExtension(f).Equals(name, StringComparison.OrdinalIgnoreCase))
                : null;
            // The copy and the placeholder get a resolution: Mono gives new bitmaps none, and EPPlus cannot place those.
            var bitmap = new Bitmap(64, 64);
            bitmap.SetResolution(96, 96);
            if (file != null)
                using (var stream = new MemoryStream(File.ReadAllBytes(file)))
                using (var image = Image.FromStream(stream))
                {
                    bitmap = new Bitmap(image);
                    bitmap.SetResolution(image.HorizontalResolution, image.VerticalResolution);
                }
            return bitmap;
        }

        /// <summary>The image redrawn at the given size.</summary>
        public static Image ScaleImage(Image image, int width, int height)
        {
            var result = new Bitmap(width, height);
            result.SetResolution(96, 96);
            using (var g = Graphics.FromImage(result))
            {
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.DrawImage(image, 0, 0, width, height);
            }
            return result;
        }
        #endregion
    }
}
