/*
 * Loads energy data for a unit from SQLite databases into a current record, held in EnergyData's
 * own fields, plus a list of alternative records in Extras, and moves records between the two.
 * LoadEnergyTable reads per-mode rows from the chiller database and merges MA and BA rows into _A
 * records. It then sorts Extras by MODENE_TYPES and moves the first one into the current fields.
 * LoadBaanMain and LoadBaanExtras instead fill the current record and Extras from tables in the
 * energy database. Each lookup matches the commercial code against stored LIKE patterns and ranks
 * patterns with fewer '_' wildcards ahead. SetEnergyApplications and HasNotCertifiedData read both
 * the current fields and Extras, so they reflect whatever the loaders left there.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using zentaVio;

namespace Aldenex.ChillerSelector
{
    public static partial class Calculator
    {
        public partial class EnergyData
        {
            public partial class ExtraData
            {
                /// <summary>
                /// One alternative energy record. It carries the same named fields as the enclosing
                /// EnergyData, so MoveFromExtra and MoveToExtra can copy between them field by
                /// field. Each new instance is reset through ClearData before the loaders fill it.
                /// </summary>
                public ExtraData() { ClearData(); }

                /// <summary>
                /// Each field here has a same-named counterpart in EnergyData. A field added to one
                /// class must also be added to both MoveFromExtra overloads, MoveToExtra and
                /// ClearData, or it is dropped when records are swapped.
                /// </summary>
                public string FAMI;
                public string ITEM;
                public double BASTEM;
                public double PNOMIN;
                public double ETAS;
                public string LABEL;
                public string CLASSEM;
                public double PRATMA;
                public double NSMA;
                public string CLASSEB;
                public double PRATBA;
                public double NSBA;
                public double PRATMC;
                public double NSMC;
                public double PRATBC;
                public double NSBC;
                public double PRATMW;
                public double NSMW;
                public double PRATBW;
                public double NSBW;
                /// <summary>
                /// Holds a single-letter mode read from the database, or _A for a record that
                /// LoadEnergyTable built from two-letter MA and BA rows. MODENE_TYPES and
                /// SetEnergyApplications compare against these exact strings.
                /// </summary>
                public string MODENE;
                /// <summary>
                /// Flow patterns are entries of FlowTypes or empty. When ReadFlowType sets them,
                /// the matching bool is true only for the VW-prefixed patterns. The Baan loaders
                /// set false together with an FW or empty source pattern and an FWFO or FWVO plant
                /// pattern.
                /// </summary>
                public bool SourceVariableFlow;
                public string SourceFlowPattern;
                public bool PlantVariableFlow;
                public string PlantFlowPattern;
                /// <summary>
                /// Read here only by HasNotCertifiedData, which returns true if any of these flags
                /// is false on the current record or on any Extras entry.
                /// </summary>
                public bool IsCoolCertified;
                public bool IsLowHeatCertified;
                public bool IsMediumHeatCertified;
            }

            static string[] MODENE_TYPES = { "H", "_A", "F", "I", "G" };

            /// <summary>
            /// Makes Extras[eIndex] the current record by copying its fields over the current ones
            /// and removing it from Extras. A null list or an index outside 0..Count-1 leaves
            /// everything unchanged. Fields that ExtraData lacks, such as EnergyApplications, are
            /// not touched. To swap with the current record, call MoveToExtra first: it appends at
            /// the end, so Extras[2], for example, is still at index 2 afterwards.
            /// </summary>
            public void MoveFromExtra(int eIndex)
            {
                if (Extras == null || eIndex < 0 || eIndex >= Extras.Count()) return;

                FAMI = Extras[eIndex].FAMI;
                ITEM = Extras[eIndex].ITEM;
                BASTEM = Extras[eIndex].BASTEM;
                PNOMIN = Extras[eIndex].PNOMIN;
                ETAS = Extras[eIndex].ETAS;
                LABEL = Extras[eIndex].LABEL;
                CLASSEM = Extras[eIndex].CLASSEM;
                PRATMA = Extras[eIndex].PRATMA;
                NSMA = Extras[eIndex].NSMA;
                CLASSEB = Extras[eIndex].CLASSEB;
                PRATBA = Extras[eIndex].PRATBA;
                NSBA = Extras[eIndex].NSBA;
                PRATMC = Extras[eIndex].PRATMC;
                NSMC = Extras[eIndex].NSMC;
                PRATBC = Extras[eIndex].PRATBC;
                NSBC = Extras[eIndex].NSBC;
                PRATMW = Extras[eIndex].PRATMW;
                NSMW = Extras[eIndex].NSMW;
                PRATBW = Extras[eIndex].PRATBW;
                NSBW = Extras[eIndex].NSBW;
                MODENE = Extras[eIndex].MODENE;
                SourceVariableFlow = Extras[eIndex].SourceVariableFlow;
                SourceFlowPattern = Extras[eIndex].SourceFlowPattern;
                PlantVariableFlow = Extras[eIndex].PlantVariableFlow;
                PlantFlowPattern = Extras[eIndex].PlantFlowPattern;
                IsCoolCertified = Extras[eIndex].IsCoolCertified;
                IsLowHeatCertified = Extras[eIndex].IsLowHeatCertified;
                IsMediumHeatCertified = Extras[eIndex].IsMediumHeatCertified;

                // Removal comes after the copy, and the indices of later entries shift down by
                // one.
                Extras.RemoveAt(eIndex);
            }
            /// <summary>
            /// Does the same copy as the index overload, but takes the record directly, and ignores
            /// a null argument. The copy is still made when the record is not in Extras;
            /// List.Remove then finds nothing and the list stays as it was.
            /// </summary>
            public void MoveFromExtra(ExtraData extra)
            {
                if(extra == null) return;

                FAMI = extra.FAMI;
                ITEM = extra.ITEM;
                BASTEM = extra.BASTEM;
                PNOMIN = extra.PNOMIN;
                ETAS = extra.ETAS;
                LABEL = extra.LABEL;
                CLASSEM = extra.CLASSEM;
                PRATMA = extra.PRATMA;
                NSMA = extra.NSMA;
                CLASSEB = extra.CLASSEB;
                PRATBA = extra.PRATBA;
                NSBA = extra.NSBA;
                PRATMC = extra.PRATMC;
                NSMC = extra.NSMC;
                PRATBC = extra.PRATBC;
                NSBC = extra.NSBC;
                PRATMW = extra.PRATMW;
                NSMW = extra.NSMW;
                PRATBW = extra.PRATBW;
                NSBW = extra.NSBW;
                MODENE = extra.MODENE;
                SourceVariableFlow = extra.SourceVariableFlow;
                SourceFlowPattern = extra.SourceFlowPattern;
                PlantVariableFlow = extra.PlantVariableFlow;
                PlantFlowPattern = extra.PlantFlowPattern;
                IsCoolCertified = extra.IsCoolCertified;
                IsLowHeatCertified = extra.IsLowHeatCertified;
                IsMediumHeatCertified = extra.IsMediumHeatCertified;

                // List.Remove deletes the first entry equal to extra. For the Extras[0] passed in
                // by LoadEnergyTable, that is the first entry itself.
                Extras.Remove(extra);
            }
            /// <summary>
            /// Appends a new ExtraData with the current values of every field ExtraData has to the
            /// end of Extras. The current fields are kept, so without a following MoveFromExtra the
            /// same data is present twice.
            /// </summary>
            public void MoveToExtra()
            {
                var extra = new ExtraData();

                extra.FAMI = FAMI;
                extra.ITEM = ITEM;
                extra.BASTEM = BASTEM;
                extra.PNOMIN = PNOMIN;
                extra.ETAS = ETAS;
                extra.LABEL = LABEL;
                extra.CLASSEM = CLASSEM;
                extra.PRATMA = PRATMA;
                extra.NSMA = NSMA;
                extra.CLASSEB = CLASSEB;
                extra.PRATBA = PRATBA;
                extra.NSBA = NSBA;
                extra.PRATMC = PRATMC;
                extra.NSMC = NSMC;
                extra.PRATBC = PRATBC;
                extra.NSBC = NSBC;
                extra.PRATMW = PRATMW;
                extra.NSMW = NSMW;
                extra.PRATBW = PRATBW;
                extra.NSBW = NSBW;
                extra.MODENE = MODENE;
                extra.SourceVariableFlow = SourceVariableFlow;
                extra.SourceFlowPattern = SourceFlowPattern;
                extra.PlantVariableFlow = PlantVariableFlow;
                extra.PlantFlowPattern = PlantFlowPattern;
                extra.IsCoolCertified = IsCoolCertified;
                extra.IsLowHeatCertified = IsLowHeatCertified;
                extra.IsMediumHeatCertified = IsMediumHeatCertified;

                Extras.Add(extra);
            }

            /// <summary>
            /// Returns the T$PSB value of the best matching pattern, multiplied by 1000 and rounded
            /// to a whole number. No match, a stored zero or any exception gives 0. The second
            /// table is tried only when the first gives 0, and a null code is sent as an empty
            /// string.
            /// </summary>
            public static double LoadStandByPower(string commercialCode)
            {
                double psb = 0;

                using (var connection = new SQLiteConnection(Generic.DB_ENERGY))
                {
                    connection.Open();

                    using (var command = connection.CreateCommand())
                    {
                        // Stored T$ITEM values act as LIKE patterns against the code, where '_'
                        // matches any one character. rtrim drops trailing spaces so padded values
                        // still match. Ordering by the count of '_' puts the most specific pattern
                        // first: for code ABC123, both ABC1__ (two wildcards) and ABC12_ (one)
                        // match, and LIMIT 1 keeps ABC12_. SQLite LIKE ignores ASCII case by
                        // default.
                        command.CommandText = "SELECT T$PSB FROM aipcs993_energy_data " +
                            "WHERE @comCode LIKE rtrim(T$ITEM) " +
                            "ORDER BY length(rtrim(T$ITEM)) - length(replace(rtrim(T$ITEM), '_', '')) LIMIT 1;";
                        command.Parameters.AddWithValue("@comCode", commercialCode ?? String.Empty);

                        var reader = command.ExecuteReader();
                        try
                        {
                            if (reader.HasRows)
                            {
                                reader.Read();
                                Generic.ReadUnitValue(ref reader, out psb, "T$PSB");
                            }
                            reader.Close();

                            // Fallback for when the first table has no match or stores 0.
                            if (psb == 0)
                            {
                                // Rows are ordered by trimmed T$MODENE first and wildcard count
                                // second. The first mode's patterns are therefore tried before
                                // more specific patterns of later modes, and the loop stops at the
                                // first non-zero value.
                                command.CommandText = "SELECT T$PSB FROM aipcs693_energy_data " +
                                    "WHERE @comCode LIKE rtrim(T$ITEM) " +
                                    "ORDER BY trim(T$MODENE), length(rtrim(T$ITEM)) - length(replace(rtrim(T$ITEM), '_', ''));";
                                reader = command.ExecuteReader();
                                if (reader.HasRows)
                                {
                                    while (reader.Read())
                                    {
                                        Generic.ReadUnitValue(ref reader, out psb, "T$PSB");
                                        if (psb != 0) break;
                                    }
                                }
                                reader.Close();
                            }
                        }
                        catch
                        {
                            // Any exception while reading, including one from
                            // Generic.ReadUnitValue, makes the result 0.
                            psb = 0;
                        }
                    }

                }

                // Example: a stored 0.1234 gives 123.4 and returns 123. Math.Round without a mode
                // rounds exact midpoints to the even neighbour.
                return Math.Round(psb * 1000, 0);
            }

            /// <summary>
            /// Fills Extras from the Energy table of the chiller database, then moves the first
            /// record after sorting into the current fields. The return value only reports whether
            /// any row matched: it stays true when every row is discarded or an exception clears
            /// the data. FAMI must already be non-null, because its Length is read on each row.
            /// </summary>
            bool LoadEnergyTable(string commercialCode, string unitCode)
            {
                bool energiesFound = false;

                using (var connection = new SQLiteConnection(Generic.DB_CHILLER))
                {
                    connection.Open();

                    using (var command = connection.CreateCommand())
                    {
                        // The CTE ranks matching rows within each MODENE by the number of '_'
                        // wildcards in ComCode, and rn = 1 keeps the most specific ones.
                        // DENSE_RANK gives tied rows the same rank, so several rows of one mode
                        // can survive, such as rows with different flow columns. The CASE orders
                        // modes H, MA, BA, F, I, G; any other mode gets NULL, which SQLite sorts
                        // before all of them.
                        command.CommandText = "WITH RankedEnergy AS ( " +
                                            "  SELECT *, " +
                                            "    DENSE_RANK() OVER ( " +
                                            "      PARTITION BY MODENE " +
                                            "      ORDER BY length(rtrim(ComCode)) - length(replace(rtrim(ComCode), '_', '')) ASC " +
                                            "    ) as rn " +
                                            "  FROM Energy " +
                                            "  WHERE Code = @unitCode " +
                                            "    AND @comCode LIKE rtrim(ComCode) " +
                                            ") " +
                                            "SELECT * " +
                                            " FROM RankedEnergy " +
                                            " WHERE rn = 1 " +
                                            "ORDER BY " +
                                            "   CASE MODENE " +
                                            "     WHEN 'H'  THEN 0 " +
                                            "     WHEN 'MA' THEN 1 " +
                                            "     WHEN 'BA' THEN 2 " +
                                            "     WHEN 'F'  THEN 3 " +
                                            "     WHEN 'I'  THEN 4 " +
                                            "     WHEN 'G'  THEN 5 " +
                                            "   END;";

                        command.Parameters.AddWithValue("@unitCode", unitCode);
                        command.Parameters.AddWithValue("@comCode", commercialCode);

                        var reader = command.ExecuteReader();
                        try
                        {
                            if (reader.HasRows)
                            {
                                energiesFound = true;
                                // Smallest PDESIGN seen so far among MA and BA rows. It stays at
                                // MaxValue until such a row is read, so H rows, which the query
                                // orders first, are never filtered by the check below.
                                var Pmin = double.MaxValue;
                                while (reader.Read())
                                {
                                    // When isW2W is false, the current source flow fields are
                                    // reset on each row, and ReadFlowType skips the source column
                                    // for every record.
                                    if (!isW2W)
                                    {
                                        SourceVariableFlow = false;
                                        this.SourceFlowPattern = "";
                                    }
                                    // FAMI is taken once, from the first row's Code through
                                    // Generic.GetUnitShortName, and copied into every record built
                                    // afterwards.
                                    if (FAMI.Length == 0)
                                    {
                                        Generic.ReadUnitValue(ref reader, out FAMI, "Code");
                                        FAMI = Generic.GetUnitShortName(FAMI);
                                    }

                                    string modene;
                                    Generic.ReadUnitValue(ref reader, out modene, "MODENE");
                                    // Each single-letter mode row becomes its own record.
                                    // Two-letter MA and BA rows are merged into one _A record per
                                    // combination of flow patterns.
                                    if (modene.Length == 1)
                                    {
                                        var extraData = new ExtraData();
                                        extraData.FAMI = FAMI;
                                        Generic.ReadUnitValue(ref reader, out extraData.ITEM, "ComCode");
                                        Generic.ReadUnitValue(ref reader, out extraData.ETAS, "ETAS");
                                        // Rounds to two decimals with midpoints away from zero,
                                        // e.g. 4.125 becomes 4.13. The zero check below uses this
                                        // rounded value.
                                        extraData.ETAS = Math.Round(extraData.ETAS, 2, MidpointRounding.AwayFromZero);
                                        extraData.MODENE = modene;

                                        if (isW2W)
                                        {
                                            // The source column is read only when isW2W is true;
                                            // otherwise the record keeps its constructed source
                                            // values.
                                            ReadFlowType(ref reader, out extraData.SourceVariableFlow, out extraData.SourceFlowPattern, "SourceVariableFLOW");
                                        }
                                        ReadFlowType(ref reader, out extraData.PlantVariableFlow, out extraData.PlantFlowPattern, "VariableFLOW");

                                        // Filtering starts only once an MA or BA row has set Pmin,
                                        // that minimum is above 400, and
                                        // Generic.CountryInfo.IsEuropeanCatalog() holds; the
                                        // non-short-circuit & evaluates all three every time. A G
                                        // record then needs ETAS of at least 5.5, and any other
                                        // single-letter record at least 179. With Pmin 450, a G
                                        // row at 5.2 is dropped and an F row at 180 is kept.
                                        var discardEtaS = false;
                                        if (Pmin != double.MaxValue & Pmin > 400 & Generic.CountryInfo.IsEuropeanCatalog())
                                        {
                                            discardEtaS = modene == "G" ? extraData.ETAS < 5.5 : extraData.ETAS < 179;
                                        }

                                        // Records whose rounded ETAS is 0 are never added.
                                        if (!discardEtaS && extraData.ETAS != 0)
                                        {
                                            Extras.Add(extraData);
                                        }
                                    }
                                    else if (modene.Length == 2)
                                    {
                                        // These locals shadow the instance fields of the same
                                        // names. The values read here reach only extraData and
                                        // leave the current record's flow fields alone.
                                        var SourceFlowPattern = String.Empty;
                                        var PlantFlowPattern = String.Empty;
                                        var SourceVariableFlow = false;
                                        var PlantVariableFlow = false;

                                        if (isW2W)
                                        {
                                            ReadFlowType(ref reader, out SourceVariableFlow, out SourceFlowPattern, "SourceVariableFLOW");
                                        }
                                        ReadFlowType(ref reader, out PlantVariableFlow, out PlantFlowPattern, "VariableFLOW");

                                        // Looks for an existing _A record with the same plant
                                        // pattern and, when isW2W, the same source pattern, so an
                                        // MA row and a BA row with the same flows land in one
                                        // record. If none exists, a new record is started.
                                        // Example: MA and BA rows both with plant pattern FWVO
                                        // give a single record holding both NSMA and NSBA.
                                        var extraData = Extras.Find(p => p.MODENE == "_A" && 
                                                                    p.PlantFlowPattern == PlantFlowPattern && 
                                                                    (isW2W ? p.SourceFlowPattern == SourceFlowPattern : true)
                                                                    ) ?? new ExtraData();
                                        extraData.FAMI = FAMI;
                                        // ComCode is reread on every row, so a merged record keeps
                                        // the ComCode of the last row merged into it.
                                        Generic.ReadUnitValue(ref reader, out extraData.ITEM, "ComCode");

                                        // Records built here are added below only once NSMA or
                                        // NSBA is non-zero, so a record found by the search
                                        // already has this flag set and is not added a second
                                        // time.
                                        var alreadyHasAverageData = extraData.NSMA != 0 || extraData.NSBA != 0;

                                        if (modene == "MA")
                                        {
                                            Generic.ReadUnitValue(ref reader, out extraData.PRATMA, "PDESIGN");
                                            extraData.PRATMA = Math.Round(extraData.PRATMA, 2, MidpointRounding.AwayFromZero);
                                            Generic.ReadUnitValue(ref reader, out extraData.NSMA, "ETAS");
                                            extraData.NSMA = Math.Round(extraData.NSMA, 2, MidpointRounding.AwayFromZero);
                                            Generic.ReadUnitValue(ref reader, out extraData.CLASSEM, "LABEL");
                                            extraData.SourceVariableFlow = SourceVariableFlow;
                                            extraData.SourceFlowPattern = SourceFlowPattern;
                                            extraData.PlantVariableFlow = PlantVariableFlow;
                                            extraData.PlantFlowPattern = PlantFlowPattern;
                                            Pmin = Math.Min(Pmin, extraData.PRATMA);
                                            // The query orders MA before BA, so the BA branch
                                            // below keeps this 2 instead of lowering it to 1.
                                            extraData.BASTEM = 2;

                                            extraData.MODENE = "_A";
                                        }
                                        else if (modene == "BA")
                                        {
                                            Generic.ReadUnitValue(ref reader, out extraData.PRATBA, "PDESIGN");
                                            extraData.PRATBA = Math.Round(extraData.PRATBA, 2, MidpointRounding.AwayFromZero);
                                            Generic.ReadUnitValue(ref reader, out extraData.NSBA, "ETAS");
                                            extraData.NSBA = Math.Round(extraData.NSBA, 2, MidpointRounding.AwayFromZero);
                                            Generic.ReadUnitValue(ref reader, out extraData.CLASSEB, "LABEL");
                                            extraData.SourceVariableFlow = SourceVariableFlow;
                                            extraData.SourceFlowPattern = SourceFlowPattern;
                                            extraData.PlantVariableFlow = PlantVariableFlow;
                                            extraData.PlantFlowPattern = PlantFlowPattern;
                                            Pmin = Math.Min(Pmin, extraData.PRATBA);
                                            // Only a record without MA data gets 1: a BA-only
                                            // record ends with BASTEM 1, and an MA-plus-BA record
                                            // with 2.
                                            if(extraData.BASTEM < 2) extraData.BASTEM = 1;

                                            extraData.MODENE = "_A";
                                        }

                                        // A new record whose NSMA and NSBA are both 0 is dropped.
                                        // Two-letter modes other than MA and BA set neither field,
                                        // so they never add a record.
                                        if (!alreadyHasAverageData)
                                        {
                                            if (extraData.NSMA != 0 || extraData.NSBA != 0)
                                            {
                                                Extras.Add(extraData);
                                            }
                                        }
                                    }
                                }

                                // After all rows, only the first _A record gets ETAS and PNOMIN:
                                // from its MA values when NSMA is non-zero, otherwise from its BA
                                // values. Any further _A records keep the values they were
                                // constructed with.
                                if(Extras.Count > 0)
                                {
                                    if(Extras.Any(k => k.MODENE == "_A"))
                                    {
                                        var extraAverage = Extras.Find(k => k.MODENE == "_A");
                                        if(extraAverage.NSMA != 0)
                                        {
                                            extraAverage.ETAS = extraAverage.NSMA;
                                            extraAverage.PNOMIN = extraAverage.PRATMA;
                                        }
                                        else
                                        {
                                            extraAverage.ETAS = extraAverage.NSBA;
                                            extraAverage.PNOMIN = extraAverage.PRATBA;
                                        }
                                    }

                                    // Sorts by MODENE_TYPES and moves the top record into the
                                    // current fields, removing it from Extras. Example: Extras [F,
                                    // _A, G] becomes [_A, F, G], _A becomes current, and Extras is
                                    // left as [F, G].
                                    Extras = Extras.OrderBy(o => Array.IndexOf(MODENE_TYPES, o.MODENE)).ToList();
                                    MoveFromExtra(Extras[0]);
                                }
                            }
                            reader.Close();
                        }
                        catch
                        {
                            // An exception resets the current record and clears Extras, dropping
                            // the records this call had already added.
                            ClearData();
                        }
                    }
                }

                return energiesFound;
            }
            /// <summary>
            /// Fills the current fields from the single most specific match in
            /// aipcs993_energy_data, ranked by wildcards as in LoadStandByPower. With no matching
            /// row the fields keep their previous values, but the flow fields are still set below.
            /// Any exception resets everything through ClearData.
            /// </summary>
            void LoadBaanMain(string commercialCode)
            {
                using (var connection = new SQLiteConnection(Generic.DB_ENERGY))
                {
                    connection.Open();

                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT * FROM aipcs993_energy_data " +
                            "WHERE @comCode LIKE rtrim(T$ITEM) " +
                            "ORDER BY length(rtrim(T$ITEM)) - length(replace(rtrim(T$ITEM), '_', '')) LIMIT 1;";
                        command.Parameters.AddWithValue("@comCode", commercialCode ?? String.Empty);

                        var reader = command.ExecuteReader();
                        try
                        {
                            if (reader.HasRows)
                            {
                                reader.Read();
                                Generic.ReadUnitValue(ref reader, out FAMI, "T$FAMI");
                                Generic.ReadUnitValue(ref reader, out ITEM, "T$ITEM");
                                Generic.ReadUnitValue(ref reader, out BASTEM, "T$BASTEM");
                                Generic.ReadUnitValue(ref reader, out PNOMIN, "T$PNOMIN");
                                Generic.ReadUnitValue(ref reader, out ETAS, "T$ETAS");
                                Generic.ReadUnitValue(ref reader, out LABEL, "T$LABEL");
                                Generic.ReadUnitValue(ref reader, out CLASSEM, "T$CLASSEM");
                                Generic.ReadUnitValue(ref reader, out PRATMA, "T$PRATMA");
                                Generic.ReadUnitValue(ref reader, out NSMA, "T$NSMA");
                                Generic.ReadUnitValue(ref reader, out CLASSEB, "T$CLASSEB");
                                Generic.ReadUnitValue(ref reader, out PRATBA, "T$PRATBA");
                                Generic.ReadUnitValue(ref reader, out NSBA, "T$NSBA");
                                Generic.ReadUnitValue(ref reader, out PRATMC, "T$PRATMC");
                                Generic.ReadUnitValue(ref reader, out NSMC, "T$NSMC");
                                Generic.ReadUnitValue(ref reader, out PRATBC, "T$PRATBC");
                                Generic.ReadUnitValue(ref reader, out NSBC, "T$NSBC");
                                Generic.ReadUnitValue(ref reader, out PRATMW, "T$PRATMW");
                                Generic.ReadUnitValue(ref reader, out NSMW, "T$NSMW");
                                Generic.ReadUnitValue(ref reader, out PRATBW, "T$PRATBW");
                                Generic.ReadUnitValue(ref reader, out NSBW, "T$NSBW");
                                Generic.ReadUnitValue(ref reader, out MODENE, "T$MODENE");
                                // Only these six values are rounded to two decimals away from
                                // zero; the C and W pairs keep the stored precision.
                                PNOMIN = Math.Round(PNOMIN, 2, MidpointRounding.AwayFromZero);
                                ETAS = Math.Round(ETAS, 2, MidpointRounding.AwayFromZero);
                                PRATMA = Math.Round(PRATMA, 2, MidpointRounding.AwayFromZero);
                                NSMA = Math.Round(NSMA, 2, MidpointRounding.AwayFromZero);
                                PRATBA = Math.Round(PRATBA, 2, MidpointRounding.AwayFromZero);
                                NSBA = Math.Round(NSBA, 2, MidpointRounding.AwayFromZero);
                            }
                            reader.Close();

                            // Only when the main record's mode is H, one more record is read from
                            // coolingonly_energy_data and appended to Extras. It carries this
                            // record's FAMI and ITEM with the row's own ETAS and MODENE, and its
                            // ETAS is not rounded, unlike the main values.
                            if (MODENE == "H")
                            {
                                using (var command2 = connection.CreateCommand())
                                {
                                    command2.CommandText = "select * from coolingonly_energy_data " +
                                    "where @comCode like rtrim(T$ITEM) " +
                                    "order by length(rtrim(T$ITEM)) - length(replace(rtrim(T$ITEM), '_', '')) limit 1;";
                                    command2.Parameters.AddWithValue("@comCode", commercialCode ?? String.Empty);

                                    reader = command2.ExecuteReader();

                                    if (reader.HasRows)
                                    {
                                        reader.Read();
                                        var extraData = new ExtraData();
                                        extraData.FAMI = FAMI;
                                        extraData.ITEM = ITEM;
                                        Generic.ReadUnitValue(ref reader, out extraData.ETAS, "T$ETAS");
                                        Generic.ReadUnitValue(ref reader, out extraData.MODENE, "T$MODENE");

                                        extraData.SourceVariableFlow = false;
                                        extraData.SourceFlowPattern = isW2W ? "FW" : "";
                                        extraData.PlantVariableFlow = false;
                                        if (extraData.MODENE == "I" || extraData.MODENE == "G") extraData.PlantFlowPattern = "FWFO";
                                        else extraData.PlantFlowPattern = "FWVO";

                                        Extras.Add(extraData);
                                    }
                                }
                            }

                            // The current record gets these default flow settings, chosen from its
                            // MODENE as above, whether or not a row was found.
                            SourceVariableFlow = false;
                            SourceFlowPattern = isW2W ? "FW" : "";
                            PlantVariableFlow = false;
                            if (MODENE == "I" || MODENE == "G") PlantFlowPattern = "FWFO";
                            else PlantFlowPattern = "FWVO";
                        }
                        catch
                        {
                            ClearData();
                        }
                    }
                }
            }
            /// <summary>
            /// Appends every matching row of aipcs693_energy_data to Extras, ordered by trimmed
            /// mode and then by wildcard count. Unlike LoadEnergyTable, several patterns of one
            /// mode can all be added. Each record gets the default fixed flow patterns used by
            /// LoadBaanMain, and afterwards a G record is moved to the end of the list.
            /// </summary>
            void LoadBaanExtras(string commercialCode)
            {
                using (var connection = new SQLiteConnection(Generic.DB_ENERGY))
                {
                    connection.Open();

                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT * FROM aipcs693_energy_data " +
                            "WHERE @comCode LIKE rtrim(T$ITEM) " +
                            "ORDER BY trim(T$MODENE), length(rtrim(T$ITEM)) - length(replace(rtrim(T$ITEM), '_', ''));";
                        command.Parameters.AddWithValue("@comCode", commercialCode ?? String.Empty);

                        var reader = command.ExecuteReader();
                        try
                        {
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    var extraData = new ExtraData();
                                    Generic.ReadUnitValue(ref reader, out extraData.FAMI, "T$FAMI");
                                    Generic.ReadUnitValue(ref reader, out extraData.ITEM, "T$ITEM");
                                    Generic.ReadUnitValue(ref reader, out extraData.BASTEM, "T$BASTEM");
                                    Generic.ReadUnitValue(ref reader, out extraData.PNOMIN, "T$PNOMIN");
                                    Generic.ReadUnitValue(ref reader, out extraData.ETAS, "T$ETAS");
                                    Generic.ReadUnitValue(ref reader, out extraData.LABEL, "T$LABEL");
                                    Generic.ReadUnitValue(ref reader, out extraData.CLASSEM, "T$CLASSEM");
                                    Generic.ReadUnitValue(ref reader, out extraData.PRATMA, "T$PRATMA");
                                    Generic.ReadUnitValue(ref reader, out extraData.NSMA, "T$NSMA");
                                    Generic.ReadUnitValue(ref reader, out extraData.CLASSEB, "T$CLASSEB");
                                    Generic.ReadUnitValue(ref reader, out extraData.PRATBA, "T$PRATBA");
                                    Generic.ReadUnitValue(ref reader, out extraData.NSBA, "T$NSBA");
                                    Generic.ReadUnitValue(ref reader, out extraData.PRATMC, "T$PRATMC");
                                    Generic.ReadUnitValue(ref reader, out extraData.NSMC, "T$NSMC");
                                    Generic.ReadUnitValue(ref reader, out extraData.PRATBC, "T$PRATBC");
                                    Generic.ReadUnitValue(ref reader, out extraData.NSBC, "T$NSBC");
                                    Generic.ReadUnitValue(ref reader, out extraData.PRATMW, "T$PRATMW");
                                    Generic.ReadUnitValue(ref reader, out extraData.NSMW, "T$NSMW");
                                    Generic.ReadUnitValue(ref reader, out extraData.PRATBW, "T$PRATBW");
                                    Generic.ReadUnitValue(ref reader, out extraData.NSBW, "T$NSBW");
                                    Generic.ReadUnitValue(ref reader, out extraData.MODENE, "T$MODENE");

                                    extraData.PNOMIN = Math.Round(extraData.PNOMIN, 2, MidpointRounding.AwayFromZero);
                                    extraData.ETAS = Math.Round(extraData.ETAS, 2, MidpointRounding.AwayFromZero);
                                    extraData.PRATMA = Math.Round(extraData.PRATMA, 2, MidpointRounding.AwayFromZero);
                                    extraData.NSMA = Math.Round(extraData.NSMA, 2, MidpointRounding.AwayFromZero);
                                    extraData.PRATBA = Math.Round(extraData.PRATBA, 2, MidpointRounding.AwayFromZero);
                                    extraData.NSBA = Math.Round(extraData.NSBA, 2, MidpointRounding.AwayFromZero);

                                    extraData.SourceVariableFlow = false;
                                    extraData.SourceFlowPattern = isW2W ? "FW" : "";
                                    extraData.PlantVariableFlow = false;
                                    if (extraData.MODENE == "I" || extraData.MODENE == "G") extraData.PlantFlowPattern = "FWFO";
                                    else extraData.PlantFlowPattern = "FWVO";

                                    Extras.Add(extraData);
                                }
                            }
                            reader.Close();
                        }
                        catch
                        {
                            // An exception empties all of Extras, including entries added before
                            // this method ran, such as the one LoadBaanMain appends. The current
                            // fields are left as they were.
                            Extras.Clear();
                        }

                    }
                }

                // IndexOfExtras gives -1 when there is no G record. Otherwise the record at the
                // index it gives is moved to the end, so [F, G, I] becomes [F, I, G]; Insert at
                // Count works like Add. With one record or none, nothing moves.
                if (Extras.Count > 1)
                {
                    var iG = IndexOfExtras("G");
                    if(iG != -1)
                    {
                        var extraDataG = Extras[iG];
                        Extras.RemoveAt(iG);
                        Extras.Insert(Extras.Count, extraDataG);
                    }
                }
            }
            void SetEnergyApplications(string subtype)
            {
                EnergyApplication energyApplications = EnergyApplication.None;
                if (MODENE == "H" || MODENE == "_A")
                {
                    // Low-temperature heating needs LABEL B, BASTEM 1, or BASTEM 2 with a non-zero
                    // NSBA. Mid-temperature heating needs LABEL M or any BASTEM other than 1,
                    // including 0. With LABEL neither B nor M: a BA-only _A record (BASTEM 1) gets
                    // only Heating_LowTemp, an MA-only one (BASTEM 2, NSBA 0) only
                    // Heating_MidTemp, and an MA-plus-BA one both.
                    if (LABEL == "B" || BASTEM == 1 || (BASTEM == 2 && NSBA != 0)) energyApplications |= EnergyApplication.Heating_LowTemp;
                    if (LABEL == "M" || BASTEM != 1) energyApplications |= EnergyApplication.Heating_MidTemp;

                    if(subtype != "water_heatingonly")
                    {
                        foreach (var extra in Extras)
                        {
                            if (extra.MODENE == "F") energyApplications |= EnergyApplication.Comfort_LowTemp;
                            if (extra.MODENE == "I") energyApplications |= EnergyApplication.Comfort_HighTemp;
                            if (extra.MODENE == "G") energyApplications |= EnergyApplication.Process_HighTemp;
                        }
                    }
                    
                }
                else
                {
                    if (MODENE == "F") energyApplications |= EnergyApplication.Comfort_LowTemp;
                    if (MODENE == "I") energyApplications |= EnergyApplication.Comfort_HighTemp;
                    if (MODENE == "G") energyApplications |= EnergyApplication.Process_HighTemp;

                    foreach (var extra in Extras)
                    {
                        if (extra.MODENE == "F") energyApplications |= EnergyApplication.Comfort_LowTemp;
                        if (extra.MODENE == "I") energyApplications |= EnergyApplication.Comfort_HighTemp;
                        if (extra.MODENE == "G") energyApplications |= EnergyApplication.Process_HighTemp;
                    }

                    // For these subtypes Heating_LowTemp is always set, and Heating_MidTemp only
                    // when NSMA is non-zero, whatever BASTEM or LABEL hold.
                    if (
                        subtype == "air_heatpump" || 
                        subtype == "air_multifunction" || 
                        subtype == "water_chiller" || 
                        subtype == "water_heatpump" || 
                        subtype == "water_multifunction"
                        )
                    {
                        energyApplications |= EnergyApplication.Heating_LowTemp;

                        if(NSMA != 0) energyApplications |= EnergyApplication.Heating_MidTemp;
                    }
                }

                this.EnergyApplications = energyApplications;
            }
            /// <summary>
            /// Resets the current record to empty strings, zeros and false, and clears Extras in
            /// place when the list exists, keeping the same list instance. The three certification
            /// flags are set to true, so a cleared record on its own makes HasNotCertifiedData
            /// return false.
            /// </summary>
            void ClearData()
            {
                EnergyApplications = EnergyApplication.None;
                FAMI = String.Empty;
                ITEM = String.Empty;
                BASTEM = 0;
                PNOMIN = 0;
                ETAS = 0;
                LABEL = String.Empty;
                CLASSEM = String.Empty;
                PRATMA = 0;
                NSMA = 0;
                CLASSEB = String.Empty;
                PRATBA = 0;
                NSBA = 0;
                PRATMC = 0;
                NSMC = 0;
                PRATBC = 0;
                NSBC = 0;
                PRATMW = 0;
                NSMW = 0;
                PRATBW = 0;
                NSBW = 0;
                MODENE = String.Empty;
                SourceVariableFlow = false;
                SourceFlowPattern = String.Empty;
                PlantVariableFlow = false;
                PlantFlowPattern = String.Empty;
                IsCoolCertified = true;
                IsLowHeatCertified = true;
                IsMediumHeatCertified = true;

                Extras?.Clear();
            }

            /// <summary>
            /// Index table for the flow columns: ReadFlowType maps a stored integer to the pattern
            /// at that index. The patterns at indices 1, 4 and 5, the ones starting with VW, are
            /// the variable-flow ones.
            /// </summary>
            public static string[] FlowTypes = {
                "FW",
                "VW",
                "FWFO",
                "FWVO",
                "VWFO",
                "VWVO"
            };

            /// <summary>
            /// Reads the integer in column searchItem and turns it into a pattern and a
            /// variable-flow flag: for example, 4 gives true and VWFO, and 2 gives false and FWFO.
            /// A missing column, a value that cannot convert to an int such as DBNull, or an index
            /// outside 0..5 all end in the catch, giving false and an empty pattern.
            /// </summary>
            void ReadFlowType(ref SQLiteDataReader dbDR, out bool variableFlow, out string labelPattern, string searchItem)
            {
                try
                {
                    var index = Convert.ToInt32(dbDR[dbDR.GetOrdinal(searchItem)]);
                    variableFlow = index == 1 || index == 4 || index == 5 ? true : false;
                    labelPattern = FlowTypes[index];
                }
                catch
                {
                    variableFlow = false;
                    labelPattern = String.Empty;
                }
            }
            /// <summary>
            /// Returns the pattern unchanged when it is exactly one of FlowTypes, otherwise an
            /// empty string; the match is case-sensitive. String.Format only copies the text here,
            /// since no entry contains braces.
            /// </summary>
            public string GetTablePattern(string FlowPattern)
            {
                var SourceIndex = Array.IndexOf(FlowTypes, FlowPattern);
                if (SourceIndex == -1) return String.Empty;

                return String.Format(FlowTypes[SourceIndex]);
            }
            /// <summary>
            /// Joins the two patterns with the plant pattern first, the reverse of the parameter
            /// order: (FW, FWVO) gives FWVO / FW. An unknown or empty pattern on either side
            /// returns an empty string, as happens with the empty source pattern records get when
            /// isW2W is false.
            /// </summary>
            public string GetTablePattern(string SourceFlowPattern, string PlantFlowPattern)
            {
                var SourceIndex = Array.IndexOf(FlowTypes, SourceFlowPattern);
                var PlantIndex = Array.IndexOf(FlowTypes, PlantFlowPattern);
                if (SourceIndex == -1 || PlantIndex == -1) return String.Empty;

                return String.Format(FlowTypes[PlantIndex] + " / " + FlowTypes[SourceIndex]);
            }

            /// <summary>
            /// True when the current record or any entry in Extras has at least one of its three
            /// certification flags false. With all flags true, as ClearData leaves the current
            /// record, and an empty Extras, it returns false.
            /// </summary>
            public bool HasNotCertifiedData()
            {
                var result = false;

                if(!IsCoolCertified || !IsLowHeatCertified || !IsMediumHeatCertified || 
                    Extras.Any(e => !e.IsCoolCertified || !e.IsLowHeatCertified || !e.IsMediumHeatCertified))
                {
                    result = true;
                }

                return result;
            }
        }
    }
}
