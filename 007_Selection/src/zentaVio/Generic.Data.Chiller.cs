using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text.RegularExpressions;
using Aldenex.ChillerSelector;

namespace zentaVio
{
    public static partial class Generic
    {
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
            var list = new List<Calculator.Envelope>();
            var rows = Query(DB_CHILLER, "SELECT * FROM Envelopes WHERE Code = @code AND @size LIKE Size AND @version LIKE Version AND Mode = @mode ORDER BY OrderBy;",
                "@code", unitCode, "@size", unitSize ?? "", "@version", unitVersion ?? "", "@mode", operationMode.ToString().ToLowerInvariant());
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

    }
}
