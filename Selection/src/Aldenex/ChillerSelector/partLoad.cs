/*
 * Computes chiller and heat-pump part-load performance. Per-step polynomial coefficients from the
 * SQLite Polynomial table are evaluated at each grid row's temperatures. This gives capacity and
 * absorbed-power factors per step, which are scaled by nominal values and by fouling, altitude,
 * glycol, ΔT, pump, fan and EN14511 corrections. Each row's load is placed between two steps by
 * linear power interpolation, or by a cycling formula at low load, yielding capacity, power and
 * EER. In both the air-to-water and water-to-water paths, row 0 fixes the reference capacity, flow
 * and increments that later rows reuse. ESEER and IPLV run these calculations on fixed four-row
 * grids and weight the resulting EERs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;

using Aldenex.Configurator;
using zentaVio;

using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.glycolData;
using static System.Convert;
using static System.Math;
using static zentaVio.FloatingDot;
using static zentaVio.Generic;
using static System.DBNull;

namespace Aldenex.ChillerSelector
{
    /// <summary>
    /// Instance state is limited to hasOptionalXP10, CalculationMode and ESEERNominalRule. The
    /// static flag hasReversedPolynomial is shared by every instance and by the static methods, so
    /// its value at call time decides the argument order of every polynomial evaluation done
    /// through CalculateCoefficients.
    /// </summary>
    public class partLoad
    {
        #region definitions

        /// <summary>
        /// Definisce la modalità con cui vengono calcolati i valori
        /// </summary>
        public enum CalculationModes
        {
            /// <summary>Viene calcolata la temperatura dell'acqua a partire dalla portata</summary>
            WaterFlow,
            /// <summary>Viene calcolata la temperatura dell'acqua a partire dallo step</summary>
            WaterStep,
            /// <summary>Viene calcolata la temperatura dell'acqua partendo dallo step ed il carico viene calcolato per rientrare nella capacità indicata</summary> 
            TargetCapacity
        }

        /// <summary>
        /// Modalità di funzionamento
        /// </summary>
        public enum OperatingMode
        {
            /// <summary>Raffreddamento</summary>
            Cooling,
            /// <summary>Riscaldamento</summary>
            Heating,
            /// <summary>Recupero aria espulsa</summary>
            Air_Recovery,
            /// <summary>Recupero dell'acqua calda sanitaria</summary>
            Water_Recovery,
            /// <summary>
            /// CoolingMode and HeatingModeWW are aliases that share the underlying values of
            /// Cooling and Heating, so a comparison against either name of a pair matches the same
            /// value.
            /// </summary>
            CoolingMode = Cooling, HeatingModeWW = Heating
        }

        /// <summary>Rappresenta una riga della griglia dei carichi parziali aria/acqua</summary>
        public class AirToWaterGridRow
        {
            /// <summary>Carico a cui è calcolato il rendimento</summary>
            public Int32 Load;

            /// <summary>Peso percentuale del carico all'interno della griglia</summary>
            public Int32 Weight;

            /// <summary>Temperatura dell'aria esterna</summary>
            public Double AirTemperature;

            /// <summary>Temperatura dell'acqua in uscita all'evaporatore</summary>
            public Double WaterOut;

            /// <summary>Temperatura dell'acqua in ingresso all'evaporatore</summary>
            public Double WaterIn;

            /// <summary>Portata dell'acqua all'evaporatore</summary>
            public Int32 WaterFlow;

            /// <summary>DT acqua all'evaporatore</summary>
            public Double WaterDT;

            /// <summary>Percentuale di glicole nell'acqua</summary>
            public Int32 Glycol;
            /// <summary>
            /// The air-to-water Calculate reads this from row 0, and Calculate4AHRI reads it from
            /// row 1, together with Glycol. The single glycolData built from them supplies the
            /// flow, drop, capacity and power coefficients for every row of the grid.
            /// </summary>
            public GlycolType GlycolType;

            /// <summary>Capacità di raffreddamento a cui sono calcolati i rendimenti</summary>
            public Int32 Capacity;

            /// <summary>Energia assorbita dall'unità</summary>
            public Int32 Power;

            // EER viene calcolato come rapporto tra Capacity e Power

            /// <summary>Rendimento del carico parziale calcolato</summary>
            public Double EER;

            /// <summary>Perdite di carico</summary>
            public Double Drops;

            /// <summary>Prevalenza consigliata per il kit idraulico ordinabile</summary>
            public Double Heads;

            /// <summary>Fattore di sporcamento</summary>
            public Double Fouling;

            /// <summary>Quota Metri SLM per correzione fattori Q, P</summary>
            public Double HeightASL;

            /// <summary>Indica se il carico interviene nel compenser nei cicli dell'unità</summary>
            public Boolean Cycling;

            /// <summary>Indica se il carico è da nascondere</summary>
            public Boolean Hide;

            /// <summary>Indica se il carico è da evidenziare</summary>
            public Boolean Locked;

            /// <summary>Azzera tutti i valori della riga lasciando Load, Weight e Hide</summary>
            public void Clear()
            {
                // Load, Weight, Hide, Locked and GlycolType are left unchanged. Calculate4AHRI
                // calls this on a row whose computed capacity is zero, so the row keeps its place
                // and load in the grid but shows no results.
                AirTemperature = 0.0;
                WaterOut = 0.0;
                WaterIn = 0.0;
                WaterFlow = 0;
                WaterDT = 0.0;
                Glycol = 0;
                Capacity = 0;
                Power = 0;
                EER = 0.0;
                Drops = 0.0;
                Heads = 0.0;
                Fouling = 0.0;
                HeightASL = 0;
                Cycling = false;
            }

            /// <summary>Azza tutti i valori della riga</summary>
            public void ClearAll()
            {
                // Resets the four fields that Clear keeps, then delegates to Clear. GlycolType is
                // still untouched afterwards, so a fully cleared row keeps its glycol kind.
                Load = 0;
                Weight = 0;
                Hide = false;
                Locked = false;
                Clear();
            }
        }

        /// <summary>Rappresenta una riga della griglia dei carichi parziali aria/acqua</summary>
        public class WaterToWaterGridRow
        {
            #region Dati Iniziali

            /// <summary>Carico a cui è calcolato il rendimento</summary>
            public Int32 Load;

            /// <summary>Peso percentuale del carico all'interno della griglia</summary>
            public Int32 Weight;

            #endregion

            #region Dati Calcolati

            /// <summary>Temperatura dell'acqua in ingresso all'esterno [gradi centigradi]</summary>
            public Double OuterWaterIn;

            /// <summary>Temperatura dell'acqua in uscita all'esterno [gradi centigradi]</summary>
            public Double OuterWaterOut;

            /// <summary>Portata dell'acqua all'esterno [l/h]</summary>
            public Int32 OuterWaterFlow;

            /// <summary>Salto termico nello scambiatore a pacco [gradi], valore arrotondato alla prima cifra soltanto nei risultati tabellari</summary>
            public Double OuterWaterDt;

            /// <summary>Concentrazione glicole esterno [%]</summary>
            public Int32 OuterGlycol;
            /// <summary>
            /// Outer glycol kind. The water-to-water calculations read it with OuterGlycol from row
            /// 0 (row 1 in Calculate4AHRI) to set up the outer glycolData that corrects outer flow,
            /// drops, capacity and power.
            /// </summary>
            public GlycolType OuterGlycolType;

            /// <summary>Perdite di carico dello scambiatore a pacco [kPa]</summary>
            public Double OuterDrops;

            /// <summary>Prevalenza del kit idraulico lato esterno [kPa]</summary>
            public Double OuterHeads;

            /// <summary>Fattore di sporcamento dello scambiatore a pacco [m²K/kW]</summary>
            public Double OuterFouling;

            /// <summary>Temperatura dell'acqua in uscita all'utenza [gradi centigradi]</summary>
            public Double InnerWaterOut;

            /// <summary>Temperatura dell'acqua in ingresso all'utenza [gradi centigradi]</summary>
            public Double InnerWaterIn;

            /// <summary>Portata dell'acqua all'utenza [l/h]</summary>
            public Int32 InnerWaterFlow;

            /// <summary>Salto termico nello scambiatore di utenza [gradi], valore arrotondato alla prima cifra soltanto nei risultati tabellari</summary>
            public Double InnerWaterDt;

            /// <summary>Concentrazione glicole utenza [%]</summary>
            public Int32 InnerGlycol;
            /// <summary>
            /// Inner glycol kind, read with InnerGlycol from the same row as the outer pair, to set
            /// up the inner glycolData used for the inner circuit's flow and drops and for the
            /// capacity and power coefficients.
            /// </summary>
            public GlycolType InnerGlycolType;

            /// <summary>Perdite di carico dello scambiatore di utenza [kPa]</summary>
            public Double InnerDrops;

            /// <summary>Prevalenza del kit idraulico lato utenza [kPa]</summary>
            public Double InnerHeads;

            /// <summary>Fattore di sporcamento dello scambiatore di utenza [m²K/kW]</summary>
            public Double InnerFouling;

            // EER viene calcolato come rapporto tra Capacity e Power

            /// <summary>Capacità di raffreddamento a cui sono calcolati i rendimenti</summary>
            public Int32 Capacity;

            /// <summary>Energia assorbita dall'unità</summary>
            public Int32 Power;

            /// <summary>Rendimento del carico parziale calcolato</summary>
            public Double EER;

            /// <summary>Indica se il carico interviene nel compenser nei cicli dell'unità</summary>
            public Boolean Cycling;

            /// <summary>Indica se il carico è da nascondere</summary>
            public Boolean Hide;

            /// <summary>Indica se il carico è da evidenziare</summary>
            public Boolean Locked;
            #endregion

            #region Methods

            /// <summary>Azzera tutti i valori della riga lasciando Load, Weight e Hide</summary>
            public void Clear()
            {
                // Leaves Load, Weight, Hide, Locked and both glycol types. Calculate4AHRI clears a
                // row this way when its computed capacity is zero, for example when a full load
                // above step 0's capacity cannot be reached.
                OuterWaterIn = 0.0;
                OuterWaterOut = 0.0;
                OuterWaterFlow = 0;
                OuterWaterDt = 0.0;
                OuterGlycol = 0;
                OuterDrops = 0.0;
                OuterHeads = 0.0;
                OuterFouling = 0.0;
                InnerWaterOut = 0.0;
                InnerWaterIn = 0.0;
                InnerWaterFlow = 0;
                InnerWaterDt = 0.0;
                InnerGlycol = 0;
                InnerDrops = 0.0;
                InnerHeads = 0.0;
                InnerFouling = 0.0;
                Capacity = 0;
                Power = 0;
                EER = 0.0;
                Cycling = false;
            }

            /// <summary>Azza tutti i valori della riga</summary>
            public void ClearAll()
            {
                // Resets the identity and flag fields before delegating to Clear. Both glycol
                // types survive, as they do in the air-to-water row.
                Load = 0;
                Weight = 0;
                Hide = false;
                Locked = false;
                Clear();
            }

            /// <summary>Generatore della riga</summary>
            public WaterToWaterGridRow()
            {
            }
            #endregion //Methods
        }
        #endregion

        #region properties
        /// <summary>
        /// When set, each instance calculation raises step and full-load power by 5%. In heating it
        /// first adds 5% of that power to capacity, then raises the power, so power 20 gives
        /// capacity +1 and power 21. Both ESEER overloads leave Zfactor at 1 instead of fitting it
        /// to the nominal ESEER.
        /// </summary>
        public Boolean hasOptionalXP10 { get; set; }

        /// <summary>
        /// Abilita il calcolo reverse
        /// </summary>
        public static Boolean hasReversedPolynomial { get; set; }

        /// <summary>
        /// Public field read by both Calculate methods. WaterStep recomputes each row's flow from
        /// its own capacity. TargetCapacity makes row 1 a second flow reference. WaterFlow keeps
        /// row 0's flow on every row and recomputes ΔT instead. CalculateWithTargetCapacity
        /// switches it to TargetCapacity only for the duration of its call.
        /// </summary>
        public CalculationModes CalculationMode;
        /// <summary>
        /// Rule passed to Calculate by both ESEER overloads, in the fitting pass and in the final
        /// pass. The constructor sets EN14511_2013, and IPLV ignores it and uses no rule.
        /// </summary>
        public CalculationRules ESEERNominalRule { get; set; }

        #endregion

        #region constructors

        /// <summary>
        /// Starts with XP10 off, polynomial order not reversed, the EN14511_2013 rule and the
        /// WaterFlow mode.
        /// </summary>
        public partLoad()
        {
            hasOptionalXP10 = false;
            // hasReversedPolynomial is static, so this assignment resets it for every existing
            // instance and for the static LRcontmin overloads, which read it through
            // CalculateCoefficients. A reversed setting must therefore be applied after the last
            // instance is constructed.
            hasReversedPolynomial = false;
            ESEERNominalRule = CalculationRules.EN14511_2013;
            CalculationMode = CalculationModes.WaterFlow;
        }
        #endregion

        #region methods

        /// <summary>
        /// Coarse check over every size, model, version and mode of the code. It is true only when
        /// the capacity polynomials span two or more distinct steps. For example, rows with steps 0
        /// and 1 give a count of 2 and true, while a single-step unit gives 1 and false.
        /// </summary>
        public static Boolean CanPartload(String unitCode)
        {
            var found = false;

            // A null or empty code returns false before any database connection is opened.
            if (String.IsNullOrEmpty(unitCode)) return false;

            using (var connection = new SQLiteConnection(DB_CHILLER))
            using (var command = new SQLiteCommand())
            {
                command.Connection = connection;
                connection.Open();
                // Counting distinct step values ignores how many temperature branches each step
                // has, so three branches of step 0 still count as one step.
                command.CommandText = $"SELECT count(distinct step) FROM Polynomial WHERE code = @code AND type = 'capacity';";
                command.Parameters.AddWithValue("code", unitCode);
                // ExecuteScalar returns the count as an object, and Convert.ToInt32 turns it into
                // the step count before comparing it with 1.
                found = Convert.ToInt32(command.ExecuteScalar()) > 1;
            }

            return found;
        }

        /// <summary>
        /// Verifica dalla tabella codice nomenclatura e taglia se e possibile calcolare il carico parziale
        /// </summary>
        /// <param name="unitCode">codice nomenclatura dell'unità</param>
        /// <param name="unitSize">taglia dell'unità</param>
        /// <param name="unitModel">modello dell'unità</param>
        /// <param name="unitVersion">versione dell'unità</param>
        /// <param name="mode">modalità di calcolo dell'unità (raffreddamento/riscaldamento)</param>
        public static Boolean CanPartload(String unitCode, String unitSize, String unitModel, String unitVersion, OperatingMode mode)
        {
            // Same test narrowed to one size, model, version and mode. Every filter value travels
            // as a named parameter, so the query text is the same for every unit.
            var found = false;

            using (var connection = new SQLiteConnection(DB_CHILLER))
            using (var command = new SQLiteCommand())
            {
                command.Connection = connection;
                connection.Open();
                command.CommandText = $"SELECT count(distinct step) FROM Polynomial WHERE code = @code AND size = @size AND model = @model AND version = @version AND mode = @mode AND type = 'capacity';";
                command.Parameters.AddWithValue("code", unitCode);
                command.Parameters.AddWithValue("size", unitSize);
                command.Parameters.AddWithValue("model", unitModel);
                command.Parameters.AddWithValue("version", unitVersion);
                // The mode is matched as the lower-case enum name, so OperatingMode.Heating looks
                // for rows whose mode column is 'heating'. The database must store modes in that
                // spelling.
                command.Parameters.AddWithValue("mode", mode.ToString().ToLower());
                // More than one distinct step is needed. GetPartLoadSteps runs the same query but
                // returns the raw count instead of this comparison.
                found = Convert.ToInt32(command.ExecuteScalar()) > 1;
            }

            return found;
        }

        /// <summary>
        /// Resitituisce il numero degli step di carico parziale partendo da codice nomenclatura, taglia e version
        /// </summary>
        /// <param name="unitCode">Codice nomenclatura dell'unità</param>
        /// <param name="unitSize">taglia unità</param>
        /// <param name="unitVersion">versione unità (probabilmente spossibile eliminare)</param>
        /// <param name="mode">modalità di ravvreddamento o riscaldamento</param>
        public static Int32 GetPartLoadSteps(String unitCode, String unitSize, String unitModel, String unitVersion, OperatingMode mode)
        {
            // Returns the distinct capacity-step count for the unit and mode, 0 when no rows
            // match, and also 0 after logging when the connection or query throws.
            var found = 0;
            try
            {
                using (var connection = new SQLiteConnection(DB_CHILLER))
                using (var command = new SQLiteCommand())
                {
                    command.Connection = connection;
                    connection.Open();
                    command.CommandText = $"SELECT count(distinct step) FROM Polynomial WHERE code = @code AND size = @size AND model = @model AND version = @version AND mode = @mode AND type = 'capacity';";
                    command.Parameters.AddWithValue("code", unitCode);
                    command.Parameters.AddWithValue("size", unitSize);
                    command.Parameters.AddWithValue("model", unitModel);
                    command.Parameters.AddWithValue("version", unitVersion);
                    command.Parameters.AddWithValue("mode", mode.ToString().ToLower());
                    found = Convert.ToInt32(command.ExecuteScalar());
                }
            }
            catch
            {
                Magellano.Logger.WriteLine(true, "PartLoad: error loading steps. {0} {1} {2} {3} {5}", unitCode, unitSize, unitModel, unitVersion, mode);
                // A failed lookup is reported as zero steps, which callers cannot tell apart from
                // a unit with no polynomial rows.
                found = 0;
                return found;
            }
            return found;
        }

        /// <summary>
        /// Carica la polinomiali dell'unita definita dai paramtreti in ingresso
        /// </summary>
        /// <param name="unit_code">Codice nomenclatura unità</param>
        /// <param name="unit_size">Taglia unità</param>
        /// <param name="unit_version">Versione dell'unità</param>
        /// <param name="polynomial">Parametro di restituzione con la polinomiali dell'unità ottenute dal DB.</param>
        /// <param name="steps">Parametro di restituzione con il numero di step di funzionanto dell'unità ottenuti dal DB.</param>
        private static Boolean LoadPolynomials(String unit_code, String unit_size, String unit_model, String unit_version, out DataTable polynomial, out Int32 steps, OperatingMode mode)
        {
            // The outputs start empty so every exit leaves defined values. On success the table
            // holds every polynomial row of the unit for the mode, of both capacity and absorbed
            // types, and steps is their distinct step count.
            steps = 0;
            polynomial = new DataTable();
            try
            {
                using (var connection = new SQLiteConnection(DB_CHILLER))
                using (var command = new SQLiteCommand())
                {
                    command.Connection = connection;
                    connection.Open();
                    // Unlike the count queries, this has no type filter. Capacity and absorbed
                    // rows come back together, and CalculateCoefficients separates them later with
                    // RowFilter.
                    command.CommandText = $"SELECT * FROM Polynomial WHERE code = @code AND size = @size AND model = @model AND version = @version AND mode = @mode;";
                    command.Parameters.AddWithValue("code", unit_code);
                    command.Parameters.AddWithValue("size", unit_size);
                    command.Parameters.AddWithValue("model", unit_model);
                    command.Parameters.AddWithValue("version", unit_version);
                    command.Parameters.AddWithValue("mode", mode.ToString().ToLower());

                    using (var adapter = new SQLiteDataAdapter())
                    {
                        // The adapter is used only to read the schema into the table. The rows
                        // themselves are read by the reader below, one column at a time.
                        adapter.SelectCommand = (SQLiteCommand)command.Clone();
                        adapter.FillSchema(polynomial, SchemaType.Mapped);
                        // Forces the last twelve schema columns to Double. The loop below stores
                        // branch_min, branch_max and value_0 to value_9, which are twelve doubles,
                        // so the table's column order is expected to end with them.
                        for (Int32 i = polynomial.Columns.Count - 12; i < polynomial.Columns.Count; i++)
                            polynomial.Columns[i].DataType = typeof(Double);
                    }

                    using (var reader = command.ExecuteReader())
                    {
                        // With no matching rows the table stays empty and steps becomes 0, yet the
                        // method still returns true. Every caller reaches it only after
                        // CanPartload has found more than one capacity step for the same keys and
                        // mode.
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                var newRow = polynomial.NewRow();

                                newRow["code"] = reader.GetString(reader.GetOrdinal("code"));
                                newRow["size"] = reader.GetString(reader.GetOrdinal("size"));
                                newRow["model"] = reader.GetString(reader.GetOrdinal("model"));
                                newRow["version"] = reader.GetString(reader.GetOrdinal("version"));
                                newRow["mode"] = reader.GetString(reader.GetOrdinal("mode"));
                                newRow["type"] = reader.GetString(reader.GetOrdinal("type"));
                                newRow["step"] = reader.GetInt32(reader.GetOrdinal("step"));
                                newRow["branch_min"] = reader.GetDouble(reader.GetOrdinal("branch_min"));
                                newRow["branch_max"] = reader.GetDouble(reader.GetOrdinal("branch_max"));

                                // Ten coefficients per row, value_0 to value_9.
                                // CalculateCoefficients copies them into its buffer in this same
                                // index order.
                                for (Int32 i = 0; i < 10; i++) newRow["value_" + i] = reader.GetDouble(reader.GetOrdinal("value_" + i));

                                polynomial.Rows.Add(newRow);
                            }
                        }
                        // The distinct step values across both types give the step count.
                        // CalculateCoefficients assumes the values run from 0 to steps−1, since it
                        // filters on step = s for each s in that range.
                        steps = polynomial.DefaultView.ToTable(true, "step").Rows.Count;
                    }
                }
            }
            catch
            {
                Magellano.Logger.WriteLine(true, "PartLoad: error loading polynomials. {0} {1} {2} {3} {5}", unit_code, unit_size, unit_model, unit_version, mode);
                steps = 0;
                // On any failure the table is dropped and false is returned, so callers must test
                // the result before touching polynomial.
                polynomial = null;
                return false;
            }
            return true;
        }




        /// <summary>
        /// Calcola i valori di capacità ed assorbimento di ogni singolo step di funzionamento dell'unità
        /// </summary>
        /// <param name="values">informazioni necessarie al calcolo: temperatura esterna e temperatura di mandata</param>
        /// <param name="polynomial">restituisce la struttura dei dati polinomiali dell'unità estratti dal DB</param>
        /// <param name="steps">restituisce il numero di step di funzionamento dell'unità</param>
        /// <param name="capacities">restituisce la rappresentazione numerica, sotto forma di vettore, degli step di capacità</param>
        /// <param name="powers">restituisce la rappresentazione numerica, sotto forma di vettore, degli step di potenza assorbita</param>
        private static void CalculateCoefficients(AirToWaterGridRow values, DataTable polynomial, Int32 steps, out Double[] capacities, out Double[] powers, OperatingMode mode)
        {
            // Fills one capacity factor and one absorbed-power factor per step. Each comes from
            // the polynomial branch whose air-temperature range contains values.AirTemperature,
            // and the caller multiplies these factors by nominal values. The coefficient buffer is
            // overwritten for every lookup.
            var coefficients = new Double[10];
            capacities = new Double[steps];
            powers = new Double[steps];

            for (Int32 s = 0; s < steps; s++)
            {
                // Invariant culture keeps a dot as the decimal separator in the filter expression,
                // so 7.5 cannot print as 7,5 under a comma culture. Bounds are inclusive. If no
                // branch covers the temperature, indexing DefaultView[0] throws, and Calculate and
                // Calculate4AHRI turn that into a false result.
                polynomial.DefaultView.RowFilter = "type = 'capacity' AND step = " + s + " AND (" + values.AirTemperature.ToString(CultureInfo.InvariantCulture) + " >= branch_min AND " + values.AirTemperature.ToString(CultureInfo.InvariantCulture) + " <= branch_max)";

                // When two branches share a boundary temperature, both match and the first row of
                // the view supplies the coefficients.
                for (Int32 c = 0; c < 10; c++) coefficients[c] = Convert.ToDouble(polynomial.DefaultView[0]["value_" + c]);

                // Argument order depends on the mode and on the static hasReversedPolynomial. In
                // cooling, the water temperature goes first unless reversed. In any other mode,
                // the air temperature goes first unless reversed.
                if (mode == OperatingMode.Cooling)
                {
                    if (hasReversedPolynomial)
                    {
                        capacities[s] = CalculatePolynomial(values.AirTemperature, values.WaterOut, coefficients);
                    }
                    else
                    {
                        capacities[s] = CalculatePolynomial(values.WaterOut, values.AirTemperature, coefficients);
                    }
                }
                else
                {
                    if (hasReversedPolynomial)
                        capacities[s] = CalculatePolynomial(values.WaterOut, values.AirTemperature, coefficients);
                    else
                        capacities[s] = CalculatePolynomial(values.AirTemperature, values.WaterOut, coefficients);
                }

                // Same branch lookup for the absorbed-power polynomial of step s, with the same
                // argument-order rule as the capacity lookup above.
                polynomial.DefaultView.RowFilter = "type = 'absorbed' AND step = " + s + " AND (" + values.AirTemperature.ToString(CultureInfo.InvariantCulture) + " >= branch_min AND " + values.AirTemperature.ToString(CultureInfo.InvariantCulture) + " <= branch_max)";

                for (Int32 c = 0; c < 10; c++) coefficients[c] = Convert.ToDouble(polynomial.DefaultView[0]["value_" + c]);

                if (mode == OperatingMode.Cooling)
                {
                    if (hasReversedPolynomial)
                        powers[s] = CalculatePolynomial(values.AirTemperature, values.WaterOut, coefficients);
                    else
                        powers[s] = CalculatePolynomial(values.WaterOut, values.AirTemperature, coefficients);
                }
                else
                {
                    if (hasReversedPolynomial)
                        powers[s] = CalculatePolynomial(values.WaterOut, values.AirTemperature, coefficients);
                    else
                        powers[s] = CalculatePolynomial(values.AirTemperature, values.WaterOut, coefficients);
                }
            }
        }

        /// <summary>
        /// Water-to-water variant. Branches are chosen on OuterOutWater alone, and the polynomial
        /// takes OuterOutWater and InnerOutWater in an order set by mode and hasReversedPolynomial.
        /// It leaves the shared DefaultView with the sort and filter of its last lookup, which
        /// later code in Calculate overrides before reading.
        /// </summary>
        private static void CalculateCoefficients(Double OuterOutWater, Double InnerOutWater, DataTable polynomial, Int32 steps, out Double[] capacities, out Double[] powers, OperatingMode mode)
        {
            var coefficients = new Double[10];
            capacities = new Double[steps];
            powers = new Double[steps];
            if (mode == OperatingMode.Cooling)
            {
                for (Int32 s = 0; s < steps; s++)
                {
                    // bring odd data to even
                    polynomial.DefaultView.Sort = "branch_min DESC";
                    // With branch_min sorted descending and filtered to branch_min ≤ temperature,
                    // row 0 is the branch with the highest lower bound not above the temperature.
                    // For branches starting at 10 and 25, a temperature of 30 picks the one at 25,
                    // and 18 picks the one at 10.
                    polynomial.DefaultView.RowFilter = "type = 'capacity' AND step = " + s + " AND " + OuterOutWater.ToString(CultureInfo.InvariantCulture) + " >= branch_min";
                    // Below every lower bound nothing matches, so the lookup falls back to the
                    // branch with the smallest lower bound above the temperature: 5 picks the
                    // branch starting at 10. branch_max is not consulted in either lookup.
                    if (polynomial.DefaultView.Count == 0)
                    {
                        polynomial.DefaultView.Sort = "branch_min ASC";
                        polynomial.DefaultView.RowFilter = "type = 'capacity' AND step = " + s + " AND " + OuterOutWater.ToString(CultureInfo.InvariantCulture) + " < branch_min";
                    }
                    for (Int32 c = 0; c < 10; c++)
                    {
                        coefficients[c] = Convert.ToDouble(polynomial.DefaultView[0]["value_" + c]);
                    }

                    // In cooling, not reversed, the inner leaving temperature goes first and the
                    // outer second. The reversed flag swaps them.
                    if (hasReversedPolynomial)
                    {
                        capacities[s] = CalculatePolynomial(OuterOutWater, InnerOutWater, coefficients);
                    }
                    else
                    {
                        capacities[s] = CalculatePolynomial(InnerOutWater, OuterOutWater, coefficients);
                    }

                    // bring odd data to even
                    polynomial.DefaultView.Sort = "branch_min DESC";
                    // The absorbed-power branch is selected the same way, on the outer leaving
                    // temperature, with the same fallback to the lowest branch above it.
                    polynomial.DefaultView.RowFilter = "type = 'absorbed' AND step = " + s + " AND " + OuterOutWater.ToString(CultureInfo.InvariantCulture) + " >= branch_min";
                    if (polynomial.DefaultView.Count == 0)
                    {
                        polynomial.DefaultView.Sort = "branch_min ASC";
                        polynomial.DefaultView.RowFilter = "type = 'absorbed' AND step = " + s + " AND " + OuterOutWater.ToString(CultureInfo.InvariantCulture) + " < branch_min";
                    }
                    for (Int32 c = 0; c < 10; c++)
                    {
                        coefficients[c] = Convert.ToDouble(polynomial.DefaultView[0]["value_" + c]);
                    }

                    if (hasReversedPolynomial)
                        powers[s] = CalculatePolynomial(OuterOutWater, InnerOutWater, coefficients);
                    else
                        powers[s] = CalculatePolynomial(InnerOutWater, OuterOutWater, coefficients);
                }
            }
            else
            {
                // In other modes the default order is the opposite: the outer leaving temperature
                // goes first unless the polynomial is reversed.
                for (Int32 s = 0; s < steps; s++)
                {
                    // bring odd data to even
                    polynomial.DefaultView.Sort = "branch_min DESC";
                    polynomial.DefaultView.RowFilter = "type = 'capacity' AND step = " + s + " AND " + OuterOutWater.ToString(CultureInfo.InvariantCulture) + " >= branch_min";
                    if (polynomial.DefaultView.Count == 0)
                    {
                        polynomial.DefaultView.Sort = "branch_min ASC";
                        polynomial.DefaultView.RowFilter = "type = 'capacity' AND step = " + s + " AND " + OuterOutWater.ToString(CultureInfo.InvariantCulture) + " < branch_min";
                    }

                    for (Int32 c = 0; c < 10; c++)
                    {
                        coefficients[c] = Convert.ToDouble(polynomial.DefaultView[0]["value_" + c]);
                    }

                    if (hasReversedPolynomial)
                    {
                        capacities[s] = CalculatePolynomial(InnerOutWater, OuterOutWater, coefficients);
                    }
                    else
                    {
                        capacities[s] = CalculatePolynomial(OuterOutWater, InnerOutWater, coefficients);
                    }
                    // bring odd data to even
                    polynomial.DefaultView.Sort = "branch_min DESC";
                    polynomial.DefaultView.RowFilter = "type = 'absorbed' AND step = " + s + " AND " + OuterOutWater.ToString(CultureInfo.InvariantCulture) + " >= branch_min";
                    if (polynomial.DefaultView.Count == 0)
                    {
                        polynomial.DefaultView.Sort = "branch_min ASC";
                        polynomial.DefaultView.RowFilter = "type = 'absorbed' AND step = " + s + " AND " + OuterOutWater.ToString(CultureInfo.InvariantCulture) + " < branch_min";
                    }
                    for (Int32 c = 0; c < 10; c++)
                    {
                        coefficients[c] = Convert.ToDouble(polynomial.DefaultView[0]["value_" + c]);
                    }

                    if (hasReversedPolynomial)
                        powers[s] = CalculatePolynomial(InnerOutWater, OuterOutWater, coefficients);
                    else
                        powers[s] = CalculatePolynomial(OuterOutWater, InnerOutWater, coefficients);
                }
            }
        }
        #endregion



        /// <summary>
        /// Calcola il valore medio ponderato dell'EER dell'insieme dei carichi parziali dell'unità compenser
        /// </summary>
        /// <param name="values">Griglia dei carichi parziali</param>
        /// <returns>Media ponderata dell'EER in inteh</returns>
        public static Double WeightedAverageEfficiency(List<AirToWaterGridRow> values)
        {
            // Weights are percentages, each divided by 100, so weights summing to 100 give a
            // weighted mean: EER 3.0 at weight 40 and 5.0 at weight 60 give 1.2 + 3.0 = 4.2.
            // Weights summing to another total scale the result, and an empty list returns 0.
            Double result = 0.0;

            foreach (AirToWaterGridRow row in values)
            {
                result = result + (row.EER * (row.Weight / 100.0));
            }

            return result;
        }

        /// <summary>
        /// Calcola il valore medio ponderato dell'EER di un'unità hydronic
        /// </summary>
        /// <param name="values">Griglia dei carichi parziali</param>
        /// <returns>Media ponderata dell'EER in inteh</returns>
        public static Double WeightedAverageEfficiency(List<WaterToWaterGridRow> values)
        {
            // Same weighting for water-to-water rows. No Zfactor is applied here, unlike the sums
            // in the ESEER overloads.
            Double result = 0.0;

            foreach (WaterToWaterGridRow row in values)
            {
                result = result + (row.EER * (row.Weight / 100.0));
            }

            return result;
        }

        /// <summary>
        /// Calcola la funziona di controllo rotore
        /// </summary>
        /// <param name="mode">modalità di calcolo: raffreddamento/riscaldamento</param>
        /// <param name="FullCapacity">capacità dell'unità a pieno carico come inviata al calcolatore</param>
        /// <param name="FullPower">potenza dell'unità a pieno carico come inviata al calcolatore</param>
        /// <returns>Restituisce la funzione di controllo rotore, il valore di PLV per il singolo step e la potenza di standby</returns>
        public static Tuple<Double,Double,Double> LRcontmin(String unitCode, String unitSize, String commercialCode, String unitModel, String unitVersion, Double FullCapacity, Double FullPower, Calculator.OperatingMode mode)
        {
            unitCode = ConfigHelpers.RemoveTwinSuffix(unitCode);
            // Every calculator mode other than Cooling maps to part-load Heating for both the
            // CanPartload check and the polynomial lookup.
            var partLoadMode = (mode == Calculator.OperatingMode.Cooling) ? OperatingMode.Cooling : OperatingMode.Heating;

            // Returns (0, 0, 0) when the unit has fewer than two capacity steps for the mode, or
            // when its polynomials fail to load below.
            if (!CanPartload(unitCode, unitSize, unitModel, unitVersion, partLoadMode)) return Tuple.Create<Double, Double, Double>(0,0,0);

            var standby = Calculator.EnergyData.LoadStandByPower(commercialCode);

            // Recupera le polinomiali dell'unità
            if (!LoadPolynomials(unitCode, unitSize, unitModel, unitVersion, out DataTable polynomial, out Int32 steps, partLoadMode)) return Tuple.Create<Double, Double, Double>(0, 0, 0);

            if (steps == 1) return Tuple.Create<Double, Double, Double>(1, 1, standby);

            // Standard rating points: air 35 with water 12/7 in cooling, air 7 with water 30/35 in
            // heating. Only AirTemperature and WaterOut reach the polynomials. WaterIn and WaterDT
            // are set here but not read by CalculateCoefficients.
            var values = new AirToWaterGridRow();
            if (mode == Calculator.OperatingMode.Cooling)
            {
                values.AirTemperature = 35;
                values.WaterDT = 5.0;
                values.WaterIn = 12;
                values.WaterOut = 7;
            }
            else
            {
                values.AirTemperature = 7;
                values.WaterDT = 5.0;
                values.WaterIn = 30;
                values.WaterOut = 35;
            }

            // Only the last step's factors are used afterwards. They are read as fractions of the
            // full-load values passed in by the caller.
            CalculateCoefficients(values, polynomial, steps, out Double[] capacity, out Double[] power, partLoadMode);

            var capacity_step = capacity[steps - 1] * FullCapacity;
            var power_step = power[steps - 1] * FullPower;
            // LR is the last step's capacity as a fraction of FullCapacity, and PLV is its EER
            // relative to the full-load EER. Factors 0.25 and 0.30 with FullCapacity 100 and
            // FullPower 30 give 25 and 9, so LR = 0.25 and PLV = (25/9)/(100/30) = 0.83.
            var LR = Round(capacity_step / FullCapacity, 2);
            var PLV = Round((capacity_step / power_step) / (FullCapacity / FullPower), 2);

            return Tuple.Create(LR, PLV, standby);
        }

        public static Tuple<Double, Double, Double> LRcontmin(String unitCode, String unitSize, String commercialCode, String unitModel, String unitVersion, Double FullCapacity, Double FullPower, Double thermalDispersion, Calculator.OperatingMode mode, Boolean isWaterReversible)
        {
            // Water-to-water variant. A water-reversible unit is always checked and looked up with
            // cooling polynomials, whatever mode is requested.
            unitCode = ConfigHelpers.RemoveTwinSuffix(unitCode);
            var partLoadMode = (mode == Calculator.OperatingMode.Cooling) ? OperatingMode.Cooling : OperatingMode.Heating;
            // forzo il carico su Cooling nel caso di unità WaterReversible
            if (!CanPartload(unitCode, unitSize, unitModel, unitVersion, isWaterReversible ? OperatingMode.Cooling : partLoadMode))
                return Tuple.Create<Double, Double, Double>(0, 0, 0);

            // Recupera le polinomiali dell'unità
            if (!LoadPolynomials(unitCode, unitSize, unitModel, unitVersion, out DataTable polynomial, out Int32 steps,
                isWaterReversible ? OperatingMode.Cooling : partLoadMode))
                return Tuple.Create<Double, Double, Double>(0, 0, 0);

            // Standby power is looked up by commercial code and returned as the third item
            // unchanged, including in the single-step result.
            var standby = Calculator.EnergyData.LoadStandByPower(commercialCode);

            if (steps == 1) return Tuple.Create<Double, Double, Double>(1, 1, standby);

            // Rating points. Cooling uses outer 30/35 with inner 12/7. Non-reversible heating uses
            // outer 10/7 with inner 30/35. Reversible heating keeps the outer 30/35 and sets the
            // inner to 10/7. Only OuterWaterOut and InnerWaterOut reach CalculateCoefficients.
            var values = new WaterToWaterGridRow();

            if (mode == Calculator.OperatingMode.Cooling)
            {
                values.OuterWaterDt = 5.0;
                values.OuterWaterIn = 30.0;
                values.OuterWaterOut = 35.0;
                values.InnerWaterDt = 5.0;
                values.InnerWaterIn = 12.0;
                values.InnerWaterOut = 7.0;
            }
            else
            {
                if (isWaterReversible)
                {
                    values.OuterWaterDt = 5.0;
                    values.OuterWaterIn = 30.0;
                    values.OuterWaterOut = 35.0;
                    values.InnerWaterDt = 3.0;
                    values.InnerWaterIn = 10.0;
                    values.InnerWaterOut = 7.0;
                }
                else
                {
                    values.OuterWaterDt = 3.0;
                    values.OuterWaterIn = 10.0;
                    values.OuterWaterOut = 7.0;
                    values.InnerWaterDt = 5.0;
                    values.InnerWaterIn = 30.0;
                    values.InnerWaterOut = 35.0;
                }
            }

            // The polynomial mode follows the same reversible override as the lookup. The
            // corrections below follow the requested mode.
            CalculateCoefficients(values.OuterWaterOut, values.InnerWaterOut, polynomial, steps, out Double[] capacity, out Double[] power,
                isWaterReversible ? OperatingMode.Cooling : partLoadMode);

            var capacity_step = capacity[steps - 1] * FullCapacity;
            var power_step = power[steps - 1] * FullPower;

            // In heating, the full-load reference becomes step 0's factors times the inputs. LR
            // and PLV then compare the last step with step 0 at these rating temperatures, rather
            // than with the raw inputs.
            if (mode == Calculator.OperatingMode.Heating)
            {
                FullCapacity = capacity[0] * FullCapacity;
                FullPower = power[0] * FullPower;
            }

            if (mode == Calculator.OperatingMode.Heating)
            {
                if (isWaterReversible)
                {
                    // For a reversible unit in heating, the delivered heat is capacity plus power
                    // times thermalDispersion, applied to both full load and the last step.
                    // Capacity 100 and power 25 with thermalDispersion 0.9 give 122.5.
                    FullCapacity = FullCapacity + FullPower * thermalDispersion;
                    capacity_step = capacity_step + power_step * thermalDispersion;
                }
                // Full-load and step values receive the same ΔT correction factors for a 3-degree
                // against a 5-degree ΔT.
                FullCapacity = FullCapacity * fcPf_Evap(3.0, 5.0);
                capacity_step = capacity_step * fcPf_Evap(3.0, 5.0);

                FullPower = FullPower * fcPa_Evap(3.0, 5.0);
                power_step = power_step * fcPa_Evap(3.0, 5.0);
            }

            // Same LR and PLV definitions as the air-to-water overload, on the corrected values
            // and rounded to two decimals.
            var LR = Round(capacity_step / FullCapacity, 2);
            var PLV = Round((capacity_step / power_step) / (FullCapacity / FullPower), 2);

            return Tuple.Create(LR, PLV, standby);
        }

        #region Airwater

        /// <summary>
        /// Convenience overload without fan data. A zero nominal fan power skips the fan
        /// polynomials and scales the whole nominalPower by the step factors.
        /// </summary>
        public Boolean Calculate(String unitCode, String unitSize, String unitModel, String unitVersion, List<AirToWaterGridRow> values, Int32 nominalCapacity, Int32 nominalPower, Double nominalDt, Double Kcoeff, Double Zfactor, List<pumpData> pumpKit, OperatingMode mode, CalculationRules rule)
        {
            return Calculate(unitCode, unitSize, unitModel, unitVersion, values, nominalCapacity, nominalPower, nominalDt, Kcoeff, Zfactor, pumpKit, mode, rule, 0, 0, 0.0, 0.0);
        }

        /// <summary>
        /// Fills every row of an air-to-water grid in place. Row 0, step 0 is the reference: it
        /// fixes the water ΔT and flow, drops, heads, pump power, EN14511 increments and
        /// capacity_step, the full-load capacity each row's Load percentage is applied to. Each row
        /// then gets step factors at its own temperatures, a cycling or interpolated efficiency,
        /// and final glycol and increment corrections. It returns false on missing inputs or any
        /// exception, and rows already processed stay modified.
        /// </summary>
        public Boolean Calculate(String unitCode, String unitSize, String unitModel, String unitVersion, List<AirToWaterGridRow> values, Int32 nominalCapacity, Int32 nominalPower, Double nominalDt, Double Kcoeff, Double Zfactor, List<pumpData> pumpKit, OperatingMode mode, CalculationRules rule, Int32 nominalFanPower, Int32 nominalFanFlow, Double FanPressure, Double FanEfficiency)
        {
            // These locals carry row 0's results into later rows: waterFlow, waterDt, drops and
            // heads are reused unless WaterStep or TargetCapacity mode recomputes them.
            Double waterFlow = 0.0;
            Double waterDt = 0.0;
            Double drops = 0.0;
            Double heads = 0.0;
            Double capacity_step = 0.0;
            Double capacity_incr = 0.0;
            Double power_incr = 0.0;
            Double total_pump_power = 0.0;
            Double fan_power = 0.0;
            // Maps the part-load mode to the calculator's. Anything but Cooling becomes Heating,
            // including the recovery modes.
            var calculatorMode = (mode == OperatingMode.Cooling) ? Calculator.OperatingMode.Cooling : Calculator.OperatingMode.Heating;

            // Row 0 needs a flow or a ΔT, because one of them is the starting point for the
            // reference flow below.
            if ((values.Count == 0) || ((values[0].WaterFlow == 0) && (values[0].WaterDT == 0))) return false;
            // Verifica se è possibile effettuare i calcoli di carico parziale
            if (!CanPartload(unitCode, unitSize, unitModel, unitVersion, mode)) return false;

            // Recupera le polinomiali dell'unità
            if (!LoadPolynomials(unitCode, unitSize, unitModel, unitVersion, out DataTable polynomial, out Int32 steps, mode)) return false;

            // Without a rating rule the Zfactor is forced to 1, so step values are not raised or
            // lowered.
            if (rule == CalculationRules.none)
                Zfactor = 1;

            // Per-step arrays are reused across rows. Each row overwrites every entry in the step
            // loop before the bracketing below reads them.
            var capacity = new Double[steps];
            var power = new Double[steps];
            var load = new Double[steps];

            // A null pump kit is treated as an empty one, which gives zero heads and no pump
            // power.
            if (pumpKit == null) pumpKit = new List<pumpData>();

            // One glycol setup, taken from row 0, serves every row. Glycol fields on later rows
            // only reach CalcDTx when their ΔT is recomputed.
            var glycol = new glycolData();
            glycol.OperatingMode = calculatorMode;
            glycol.Glycol = values[0].GlycolType;
            glycol.GlycolPercentage = values[0].Glycol;

            try
            {
                // In both tuples, Item1 multiplies capacity and Item2 multiplies power.
                Tuple<Double, Double> FoulingFactor;
                Tuple<Double, Double> AltitudeFactor;
                for (Int32 i = 0; i < values.Count; i++)
                {
        
                    Int32 to = 0;
                    Int32 from = 0;

                    // Factors for this row's air temperature and leaving water temperature, as
                    // fractions to be multiplied by the nominal values.
                    CalculateCoefficients(values[i], polynomial, steps, out Double[] capacityFactor, out Double[] powerFactor, mode);
                    // Heating uses the condenser fouling factor. Every other mode uses the
                    // evaporator factor, and each row can carry its own fouling value.
                    FoulingFactor = (mode == OperatingMode.Heating) ? CalculateCondenserFoulingFactor(values[i].Fouling) : CalculateEvaporatorFoulingFactor(values[i].Fouling);
                    AltitudeFactor = Calculator.CalculateAltitudeFactor(values[i].HeightASL);

                    // Load percentage as a fraction: 75 becomes 0.75.
                    Double arrayload = values[i].Load / 100.0;

                    for (Int32 s = 0; s < steps; s++)
                    {
                        if (s > 0)
                        {
                            // Zfactor multiplies the capacity and divides the power of every step
                            // above the first, which raises their EER by Zfactor squared. The
                            // ESEER overloads square their fitted Zfactor to match this.
                            capacityFactor[s] = capacityFactor[s] * Zfactor;
                            powerFactor[s] = powerFactor[s] / Zfactor;
                        }

                        // Absolute values are the factor times nominal times fouling and altitude.
                        // Power uses nominalPower minus the nominal fan power, because fan power
                        // is added back separately from its own polynomials.
                        capacity[s] = capacityFactor[s] * nominalCapacity * FoulingFactor.Item1 * AltitudeFactor.Item1;
                        power[s] = powerFactor[s] * (nominalPower - nominalFanPower) * FoulingFactor.Item2 * AltitudeFactor.Item2;

                        // Capacity takes 5% of the power before the power is raised by 5%, so both
                        // use the same base value.
                        if (hasOptionalXP10)
                        {
                            if (mode == OperatingMode.Heating)
                                capacity[s] = capacity[s] + power[s] * 0.05;
                            power[s] = power[s] * 1.05;

                        }

                        // Without a nominal fan power, no fan term is added and nominalPower alone
                        // carries the fan share.
                        if (nominalFanPower == 0)
                        {
                            fan_power = 0.0;
                        }
                        else
                        {
                            Double coeffDCX = 0.0;
                            Double coeffPSU = 0.0;
                            Double[] dcpxArray;
                            Double[] psuArray;
                            if (mode == OperatingMode.Cooling)
                            {
                                // Fan polynomials: the DCPX one per step, and the PSU one always
                                // from step 0. Their coefficients, taken at the air temperature
                                // and at the fan pressure, multiply nominalFanPower.
                                dcpxArray = LoadPolynomial(unitCode, unitSize, unitModel, unitVersion, ePolyType.CoolingDcpxFanAbsorbed, s, values[i].AirTemperature);
                                psuArray = LoadPolynomial(unitCode, unitSize, unitModel, unitVersion, ePolyType.CoolingPsuFanAbsorbed, 0, values[i].AirTemperature);
                            }
                            else
                            {
                                dcpxArray = LoadPolynomial(unitCode, unitSize, unitModel, unitVersion, ePolyType.HeatingDcpxFanAbsorbed, s, values[i].AirTemperature);
                                psuArray = LoadPolynomial(unitCode, unitSize, unitModel, unitVersion, ePolyType.HeatingPsuFanAbsorbed, 0, values[i].AirTemperature);
                            }
                            coeffDCX = AirToWater.coeffDCPX(dcpxArray, values[i].AirTemperature);
                            coeffPSU = AirToWater.coeffPSU(psuArray, FanPressure);

                            // The Int32 cast drops the fraction, so the fan power is a whole
                            // number even though it is stored as a Double.
                            fan_power = (Int32)(nominalFanPower * coeffDCX * coeffPSU);
                        }

                        // Dalla prima combinazione di temperatura 1° step calcola 
                        if ((i == 0) && (s == 0)) // sono sulla prima citazione U10 va processato il calcolo completo
                        {
                            // prima la temperatura poi la portata
                            if (values[0].WaterFlow > 0)
                            {
                                // When a flow is given, ΔT is taken from the row if it is set.
                                // Otherwise it is derived with CalcDTx from step 0's capacity and
                                // the given flow.
                                waterDt = (values[0].WaterDT > 0) ? values[0].WaterDT : Calculator.CalcDTx((Int32)capacity[0], values[0].WaterFlow, values[0].WaterOut, nominalDt, values[0].Glycol, values[0].GlycolType, (mode == OperatingMode.Cooling) ? ExchangersAs.Evaporator : ExchangersAs.Condenser, true);
                                var averageTemperature = (mode == OperatingMode.Cooling) ? Calculator.AverageWaterTemperature(values[0].WaterOut, waterDt, ExchangersAs.Evaporator, true) : Calculator.AverageWaterTemperature(values[0].WaterOut, waterDt, ExchangersAs.Condenser, true);
                                // Dividing by the glycol flow coefficient gives the plain-water
                                // flow, and multiplying back below restores the user's figure.
                                // With 10000 and a coefficient of 1.05, this yields 9523.8 here
                                // and 10000 after the correction.
                                waterFlow = values[0].WaterFlow / glycol.GetFlowCoefficient(averageTemperature);
                            }
                            else
                            {
                                waterDt = values[0].WaterDT;
                                var averageTemperature = (mode == OperatingMode.Cooling) ? Calculator.AverageWaterTemperature(values[0].WaterOut, waterDt, ExchangersAs.Evaporator, true) : Calculator.AverageWaterTemperature(values[0].WaterOut, waterDt, ExchangersAs.Condenser, true);
                                // When a ΔT is given, the flow is computed from step 0's capacity
                                // and that ΔT at the average water temperature.
                                waterFlow = Calculator.CalcQx((Int32)capacity[0], waterDt, averageTemperature);
                            }

                            // perdite di carico
                            drops = (mode == OperatingMode.Cooling) ? Calculator.CalcDPx((Int32)waterFlow, Kcoeff, Calculator.AverageWaterTemperature(values[0].WaterOut, waterDt, ExchangersAs.Evaporator, true), Calculator.OperatingMode.Cooling) : Calculator.CalcDPx((Int32)waterFlow, Kcoeff, Calculator.AverageWaterTemperature(values[0].WaterOut, waterDt, ExchangersAs.Condenser, true), Calculator.OperatingMode.Heating);
                            // correzioni per la presenza del glicole
                            var avarageTemperature = (mode == OperatingMode.Cooling) ? Calculator.AverageWaterTemperature(values[0].WaterOut, waterDt, ExchangersAs.Evaporator, true) : Calculator.AverageWaterTemperature(values[0].WaterOut, waterDt, ExchangersAs.Condenser, true);
                            // Drops are computed from the plain-water flow and then scaled by the
                            // glycol drop coefficient at the same average temperature.
                            drops = drops * glycol.GetDropsCoefficient(avarageTemperature);

                            // correzione per i parametri di funzionamento
                            waterFlow = waterFlow * glycol.GetFlowCoefficient(avarageTemperature);

                            // pompe e portata obbligatoria
                            if (pumpKit.Count == 0)
                            {
                                heads = 0.0;
                            }
                            else
                            {
                                // The plumbing kit is sized at row 0's WaterOut plus ΔT in cooling
                                // and minus ΔT in heating, using the glycol-corrected flow.
                                var averageWaterTemp = (mode == OperatingMode.Cooling) ? values[0].WaterOut + waterDt : values[0].WaterOut - waterDt;
                                Calculator.Calculate_PlumbingKit(pumpKit, out heads, out Double ln, (Int32)waterFlow, averageWaterTemp, glycol.Glycol, glycol.GlycolPercentage, eCalcWhere.None);
                                // Pump power is summed only here, once per call, and added to
                                // every row in the final loop.
                                pumpKit.ForEach(p => { total_pump_power = total_pump_power + p.AbsorbedPower; });
                                // includo le perdite di carico nella prevalenza
                                heads = heads - drops;
                                // Heads become the head left after the unit's own drops, floored
                                // at 1 when the drops exceed the pump head.
                                if (heads < 0) heads = 1;
                            }

                            if (mode == OperatingMode.Cooling)
                            {
                                // Only step 0 of row 0 is corrected for the actual versus the
                                // nominal ΔT. capacity_step inherits the correction, so every
                                // row's target capacity does too.
                                capacity[0] = capacity[0] * fcPf_Evap(waterDt, nominalDt);
                                power[0] = power[0] * fcPa_Evap(waterDt, nominalDt);
                            }
                            else
                            {
                                capacity[0] = capacity[0] * fcPf_Cond(waterDt, nominalDt);
                                power[0] = power[0] * fcPa_Cond(waterDt, nominalDt);
                            }

                            capacity_step = capacity[0];
                            // Fan power is added after the ΔT correction, so the correction factor
                            // does not scale it.
                            power[0] = power[0] + fan_power;

                            if (rule != CalculationRules.none)
                            {
                                Double enCapacity = capacity[0];
                                Double enPower = power[0];

                                // The EN14511 calculation works on copies, and only its
                                // differences from the uncorrected values are kept as increments
                                // for every row. Pump power is taken out of the power increment
                                // because the final loop adds it separately, so with a rule the
                                // total added equals enPower minus power[0].
                                Calculator.CalculateEN14511(ref enCapacity, ref enPower, fan_power, (Double)nominalFanFlow, FanPressure, FanEfficiency, waterFlow, drops, heads, pumpKit, calculatorMode, rule);
                                capacity_incr = enCapacity - capacity[0];
                                power_incr = enPower - power[0] - total_pump_power;
                            }

                        }
                        else
                        {
                            // Other steps and rows get fan power added without any ΔT correction.
                            power[s] = power[s] + fan_power;

                            // In TargetCapacity mode, row 1 holds the target load, so flow, drops
                            // and heads are recomputed for capacity_step times its load. Rows
                            // after it reuse these values through the shared locals.
                            if ((i == 1) && (s == 0) && (CalculationMode == CalculationModes.TargetCapacity)) // sono sulla prima citazione U10 va processato il calcolo completo
                            {
                                var averageTemperature = (mode == OperatingMode.Cooling) ? Calculator.AverageWaterTemperature(values[i].WaterOut, waterDt, ExchangersAs.Evaporator, true) : Calculator.AverageWaterTemperature(values[i].WaterOut, waterDt, ExchangersAs.Condenser, true);
                                waterFlow = Calculator.CalcQx((Int32)(capacity_step * arrayload), waterDt, averageTemperature);
                                // perdite di carico
                                drops = (mode == OperatingMode.Cooling) ? Calculator.CalcDPx((Int32)waterFlow, Kcoeff, Calculator.AverageWaterTemperature(values[i].WaterOut, waterDt, ExchangersAs.Evaporator, true), Calculator.OperatingMode.Cooling) : Calculator.CalcDPx((Int32)waterFlow, Kcoeff, Calculator.AverageWaterTemperature(values[i].WaterOut, waterDt, ExchangersAs.Condenser, true), Calculator.OperatingMode.Heating);
                                // correzioni per la presenza del glicole
                                drops = drops * glycol.GetDropsCoefficient(averageTemperature);
                                // correzione per i parametri di funzionamento
                                waterFlow = waterFlow * glycol.GetFlowCoefficient(averageTemperature);
                                // pompe e portata obbligatoria
                                if (pumpKit.Count == 0)
                                {
                                    heads = 0.0;
                                }
                                else
                                {
                                    // The kit is still sized at row 0's leaving temperature ± ΔT,
                                    // not row 1's.
                                    var averageWaterTemp = (mode == OperatingMode.Cooling) ? values[0].WaterOut + waterDt : values[0].WaterOut - waterDt;
                                    Calculator.Calculate_PlumbingKit(pumpKit, out heads, out Double ln, (Int32)waterFlow, averageWaterTemp, glycol.Glycol, glycol.GlycolPercentage, eCalcWhere.None);
                                    // includo le perdite di carico nella prevalenza
                                    heads = heads - drops;
                                    if (heads < 0) heads = 1;
                                }

                            }
                        }

                        // Calcola il fattore di carico
                        load[s] = Round(((capacityFactor[s] * nominalCapacity) / (capacityFactor[0] * nominalCapacity)), 2);
                    }

                    // The row's target capacity is a share of the reference: capacity_step 100 at
                    // Load 50 gives 50.
                    var loadCapacity = capacity_step * arrayload;
                    var lastStepCapacity = capacity[steps - 1];

                    // The row cycles when its target is below the smallest step's capacity, or
                    // when its load fraction is below the last step's ratio to step 0. load holds
                    // that ratio rounded to two decimals, so factors 1.0 and 0.62 give 0.62.
                    var cycling = ((loadCapacity < lastStepCapacity) || (arrayload < load[steps - 1]));

                    // ricerca il valore di capacità di unità che si avvicina se più alto al valore di capacità

                    for (Int32 s = 1; s < capacity.Length; s++)
                    {
                        // Walks the steps, assumed to be in falling capacity order, and stops at
                        // the first step smaller than the target; to is the step above and from
                        // the step below. If no step is smaller, to and from end on the last two
                        // steps.
                        to = s - 1;
                        from = s;
                        if (loadCapacity > capacity[s]) break;
                    }

                    Double loadEfficiency = 0.0;
                    if (cycling)
                    {
                        // Cycling efficiency is the from step's EER times x / (0.9·x + 0.1), where
                        // x is the target relative to that step's capacity. A step of 50 with
                        // power 15 and a target of 25 gives x = 0.5, a multiplier of 0.909 and an
                        // EER of 3.03.
                        loadEfficiency = (capacity[from] / power[from]) * ((arrayload * (capacity_step / capacity[from])) / (0.9 * (arrayload * (capacity_step / capacity[from])) + (1 - 0.9)));
                    }
                    else
                    {
                        // Otherwise power is interpolated linearly between the to and from steps
                        // at the load fraction, with both capacities taken relative to
                        // capacity_step. Steps 100/40 and 50/15 with capacity_step 100 and load
                        // 0.75 give power ((40−15)·0.75 + 15·1 − 40·0.5) / 0.5 = 27.5 and an EER
                        // of 75/27.5 = 2.73.
                        loadEfficiency = arrayload * capacity_step / (((power[to] - power[from]) * arrayload + power[from] * (capacity[to] / capacity_step) - power[to] * (capacity[from] / capacity_step)) / ((capacity[to] / capacity_step) - (capacity[from] / capacity_step)));
                    }
                    // Power follows from the target capacity and that efficiency. With
                    // interpolation it equals the interpolated power, 27.5 in the example above.
                    var loadPower = (loadCapacity / loadEfficiency);

                    //aggiorna la riga Aldenex con le capacità in base a carico richiesto
                    values[i].Capacity = (Int32)loadCapacity;
                    // Both capacity and power are truncated to whole numbers before the EER is
                    // taken from them.
                    values[i].Power = (Int32)loadPower;
                    // se richiesto e possibile trovare la nuova portata invernale
                    if ((CalculationMode == CalculationModes.WaterStep))
                    {
                        // WaterStep: each row gets the flow that carries its own capacity at the
                        // reference ΔT, then drops and heads for that flow.
                        var averageTemperature = (mode == OperatingMode.Cooling) ? Calculator.AverageWaterTemperature(values[i].WaterOut, waterDt, ExchangersAs.Evaporator, true) : Calculator.AverageWaterTemperature(values[i].WaterOut, waterDt, ExchangersAs.Condenser, true);
                        values[i].WaterFlow = Calculator.CalcQx(values[i].Capacity, waterDt, averageTemperature);
                        values[i].Drops = (mode == OperatingMode.Cooling) ? Calculator.CalcDPx((Int32)values[i].WaterFlow, Kcoeff, Calculator.AverageWaterTemperature(values[i].WaterOut, waterDt, ExchangersAs.Evaporator, true), Calculator.OperatingMode.Cooling) : Calculator.CalcDPx((Int32)values[i].WaterFlow, Kcoeff, Calculator.AverageWaterTemperature(values[i].WaterOut, waterDt, ExchangersAs.Condenser, true), Calculator.OperatingMode.Heating);
                        // correzioni per la presenza del glicole
                        values[i].Drops = values[i].Drops * glycol.GetDropsCoefficient(averageTemperature);
                        // correzione per i parametri di funzionamento
                        values[i].WaterFlow = (Int32)(values[i].WaterFlow * glycol.GetFlowCoefficient(averageTemperature));
                        if (pumpKit.Count == 0)
                        {
                            values[i].Heads = 0.0;
                        }
                        else
                        {
                            // Heads for every row are evaluated at row 0's leaving temperature ±
                            // ΔT.
                            var averageWaterTemp = (mode == OperatingMode.Cooling) ? values[0].WaterOut + waterDt : values[0].WaterOut - waterDt;
                            Calculator.Calculate_PlumbingKit(pumpKit, out values[i].Heads, out Double ln, values[i].WaterFlow, averageWaterTemp, glycol.Glycol, glycol.GlycolPercentage, eCalcWhere.None);
                            values[i].Heads = values[i].Heads - values[i].Drops;
                            if (values[i].Heads < 0.0) values[i].Heads = 1.0;
                        }
                    }
                    else // se è richiesto il carico verifica se ci sono le condizioni per calcolare la portata invernale
                    {
                        // Other modes keep the reference flow, drops and heads on every row.
                        values[i].WaterFlow = (Int32)waterFlow;
                        // ΔT is recomputed from the row's capacity and the reference flow for
                        // every row except row 0, and except row 1 in TargetCapacity mode; those
                        // rows keep the reference ΔT.
                        values[i].WaterDT = (i > 0 && !(i == 1 && CalculationMode == CalculationModes.TargetCapacity)) ? Calculator.CalcDTx(values[i].Capacity, (Int32)waterFlow, values[i].WaterOut, nominalDt, values[i].Glycol, values[i].GlycolType, (mode == OperatingMode.Cooling) ? ExchangersAs.Evaporator : ExchangersAs.Condenser, true) : waterDt;
                        values[i].Drops = drops;
                        values[i].Heads = heads;
                    }

                    // calcola la D e nel caso di andamento in raffreddamento la situazione di riferimento è posta nella scheda dei dati tecnici
                    if (values[i].WaterIn == 0)
                    {
                        // Whichever of WaterIn and WaterOut is missing is rebuilt from the other
                        // and ΔT. In cooling WaterIn = WaterOut + ΔT, for example 7 + 5 = 12; in
                        // heating the signs flip. A WaterIn of 0 counts as missing.
                        values[i].WaterIn = values[i].WaterOut + values[i].WaterDT * ((mode == OperatingMode.Cooling) ? 1.0 : -1.0);
                    }
                    else
                    {
                        values[i].WaterOut = values[i].WaterIn + values[i].WaterDT * ((mode == OperatingMode.Cooling) ? -1.0 : 1.0);
                    }

                    // calcola l'e.e.r.
                    values[i].EER = values[i].Capacity / (Double)values[i].Power;
                    // The EER set just above is before glycol and increments. The loop below
                    // recomputes it from the corrected values.
                    values[i].Cycling = cycling;
                }

                for (int i = 0; i < values.Count; i++)
                {
                    // Glycol capacity and power coefficients and the EN14511 increments apply
                    // equally to every row. The EER is then recomputed from the corrected
                    // integers.
                    values[i].Capacity = (Int32)(values[i].Capacity * glycol.GetCapacityCoefficient() + capacity_incr);
                    // Pump power from row 0's sizing is added to every row's power, with or
                    // without a rating rule.
                    values[i].Power = (Int32)(values[i].Power * glycol.GetPowerCoefficient() + power_incr + total_pump_power);
                    values[i].EER = values[i].Capacity / (Double)values[i].Power;
                }
            }
            catch { return false; }
            return true;
        }
        #endregion

        #region WaterWater

        /// <summary>
        /// Overload without fan data; the zeros disable the fan terms in Calculate.
        /// </summary>
        public Double ESEER(String unitCode, String unitSize, String unitModel, String unitVersion, Int32 nominalCapacity, Int32 nominalPower, Double nominalDt, Double Kcoeff, Double nominalESEER, Boolean isNominalESEERwithPump, out Double Zfactor, List<pumpData> pumpKit, CalculationRules rule)
        {
            return ESEER(unitCode, unitSize, unitModel, unitVersion, nominalCapacity, nominalPower, nominalDt, Kcoeff, nominalESEER, isNominalESEERwithPump, out Zfactor, pumpKit, rule, 0, 0, 0.0, 0.0);
        }
        /// <summary>
        /// Returns the weighted ESEER of a four-point cooling grid. With a nominal ESEER, it first
        /// fits Zfactor so the grid reproduces that value. The out Zfactor is 1 when no fitting
        /// happens, and 0.0 is returned when the unit cannot run part load or a calculation fails.
        /// </summary>
        public Double ESEER(String unitCode, String unitSize, String unitModel, String unitVersion, Int32 nominalCapacity, Int32 nominalPower, Double nominalDt, Double Kcoeff, Double nominalESEER, Boolean isNominalESEERwithPump, out Double Zfactor, List<pumpData> pumpKit, CalculationRules rule, Int32 nominalFanPower, Int32 nominalFanFlow, Double FanPressure, Double FanEfficiency)
        {
            Double result = 0.0;
            Zfactor = 1.0;

            if (!CanPartload(unitCode, unitSize, unitModel, unitVersion, OperatingMode.Cooling)) return 0.0;

            #region Inizializza la griglia con i dati standard riportati nelle note tecniche al cap. 1.4.3 pagina 11
            var values = new List<AirToWaterGridRow>();
            // Only row 0 carries a ΔT, as Calculate requires. The rows share a leaving water of 7,
            // differ in air temperature, and have weights 3, 33, 41 and 23 summing to 100.
            values.Add(new AirToWaterGridRow() { Load = 100, Weight = 3, AirTemperature = 35.0, WaterOut = 7.0, WaterDT = 5.0 });
            values.Add(new AirToWaterGridRow() { Load = 75, Weight = 33, AirTemperature = 30.0, WaterOut = 7.0 });
            values.Add(new AirToWaterGridRow() { Load = 50, Weight = 41, AirTemperature = 25.0, WaterOut = 7.0 });
            values.Add(new AirToWaterGridRow() { Load = 25, Weight = 23, AirTemperature = 20.0, WaterOut = 7.0 });

            // The fitting pass runs on a deep copy, so the final grid starts from the untouched
            // inputs.
            var coefValues = ObjectExtensions.DeepCopy(values);
            #endregion

            // Se è stato specificato un nth oltre lo standard usa questo per calcolare i coefficienti con lo stesso rapporto dell'eer registrato
            if (nominalESEER > 0.0)
            {
                // The pump kit joins the fitting pass only when the nominal ESEER includes pumps.
                // Zfactor 1 keeps the fitted EERs raw.
                if (isNominalESEERwithPump)
                {
                    if (!Calculate(unitCode, unitSize, unitModel, unitVersion, coefValues, nominalCapacity, nominalPower, nominalDt, Kcoeff, 1, pumpKit, OperatingMode.Cooling, ESEERNominalRule, nominalFanPower, nominalFanFlow, FanPressure, FanEfficiency)) return 0.0;
                }
                else
                {
                    if (!Calculate(unitCode, unitSize, unitModel, unitVersion, coefValues, nominalCapacity, nominalPower, nominalDt, Kcoeff, 1, null, OperatingMode.Cooling, ESEERNominalRule, nominalFanPower, nominalFanFlow, FanPressure, FanEfficiency)) return 0.0;
                }
                // With XP10 the fit is skipped and Zfactor stays 1.
                if (!hasOptionalXP10)
                {
                    // Zfactor squared scales the three part-load terms so the weighted sum matches
                    // nominalESEER. EERs 3, 4, 5 and 6 with a nominal of 4.8 give (4.8 −
                    // 0.09)/(1.32 + 2.05 + 1.38) = 0.9916, so Zfactor = 0.9958. A negative
                    // numerator makes Sqrt return NaN.
                    Zfactor = Sqrt((nominalESEER - 0.03 * coefValues[0].EER) / (0.33 * coefValues[1].EER + 0.41 * coefValues[2].EER + 0.23 * coefValues[3].EER));
                }
            }


            // The final pass always includes the pump kit and keeps Zfactor at 1 inside Calculate.
            // The fitted factor is applied in the sum below instead.
            if (!Calculate(unitCode, unitSize, unitModel, unitVersion, values, nominalCapacity, nominalPower, nominalDt, Kcoeff, 1.0, pumpKit, OperatingMode.Cooling, ESEERNominalRule, nominalFanPower, nominalFanFlow, FanPressure, FanEfficiency)) return 0.0;

            foreach (AirToWaterGridRow row in values)
            {
                // The 100% row is taken as it is; the others are multiplied by Zfactor squared,
                // the same EER change Calculate makes when given the factor. With the example
                // above, the sum is 0.09 + 0.9916·4.75 = 4.80.
                result = result + (row.EER * (row.Weight / 100.0)) * ((row.Load == 100 ? 1.0 : Zfactor * Zfactor));
            }
            return result;
        }

        /// <summary>
        /// Water-to-water counterpart: the same fit and weighting on a grid whose outer entering
        /// water falls from 30 to 18 while the inner leaving water stays at 7.
        /// </summary>
        public Double ESEER(String unitCode, String unitSize, String unitModel, String unitVersion, Int32 nominalCapacity, Int32 nominalPower, Double nominalOuterDt, Double nominalInnerDt, Double outerKcoeff, Double innerKcoeff, Double thermalCoeff, Double nominalESEER, Boolean isNomnalESEERwithPump, out Double Zfactor, List<pumpData> outerPumpKit, List<pumpData> innerPumpKit, Boolean isWaterReversible, CalculationRules rule)
        {
            Double result = 0.0;
            Zfactor = 1.0;

            if (!CanPartload(unitCode, unitSize, unitModel, unitVersion, OperatingMode.Cooling)) return 0.0;

            // Receives the outer minimum-temperature flag. Since outerMinTemp 0.0 is passed below,
            // the flag stays false and is not read.
            var isCalculated = false;

            #region Inizializza la griglia con i dati standard riportati nelle note tecniche al cap. 1.4.3 pagina 11
            var values = new List<WaterToWaterGridRow>();
            // Row 0 carries both ΔTs, giving Calculate the ΔTs it needs for the reference flows on
            // both circuits.
            values.Add(new WaterToWaterGridRow() { Load = 100, Weight = 3, OuterWaterIn = 30.0, InnerWaterOut = 7.0, OuterWaterDt = 5.0, InnerWaterDt = 5.0 });
            values.Add(new WaterToWaterGridRow() { Load = 75, Weight = 33, OuterWaterIn = 26.0, InnerWaterOut = 7.0 });
            values.Add(new WaterToWaterGridRow() { Load = 50, Weight = 41, OuterWaterIn = 22.0, InnerWaterOut = 7.0 });
            values.Add(new WaterToWaterGridRow() { Load = 25, Weight = 23, OuterWaterIn = 18.0, InnerWaterOut = 7.0 });

            var coefValues = ObjectExtensions.DeepCopy(values);
            #endregion

            // Se è stato specificato un nth oltre lo standard usa questo per calcolare i coefficienti con lo stesso rapporto dell'eer registrato
            if (nominalESEER > 0.0)
            {
                if (isNomnalESEERwithPump)
                {
                    // The fitting pass passes both pump kits only when the nominal ESEER includes
                    // pumps, with Zfactor 1 and the ESEERNominalRule.
                    if (!Calculate(unitCode, unitSize, unitModel, unitVersion, coefValues, nominalCapacity, nominalPower, nominalOuterDt, nominalInnerDt, 0.0, out isCalculated, outerKcoeff, innerKcoeff, thermalCoeff, 1, outerPumpKit, innerPumpKit, isWaterReversible, OperatingMode.Cooling, ESEERNominalRule)) return 0.0;
                }
                else
                {
                    if (!Calculate(unitCode, unitSize, unitModel, unitVersion, coefValues, nominalCapacity, nominalPower, nominalOuterDt, nominalInnerDt, 0.0, out isCalculated, outerKcoeff, innerKcoeff, thermalCoeff, 1, null, null, isWaterReversible, OperatingMode.Cooling, ESEERNominalRule)) return 0.0;
                }

                if (!hasOptionalXP10)
                {
                    Zfactor = Sqrt((nominalESEER - 0.03 * coefValues[0].EER) / (0.33 * coefValues[1].EER + 0.41 * coefValues[2].EER + 0.23 * coefValues[3].EER));
                }
            }


            // The final pass uses both kits and Zfactor 1; the fitted factor is applied in the sum
            // below, as in the air-to-water overload.
            if (!Calculate(unitCode, unitSize, unitModel, unitVersion, values, nominalCapacity, nominalPower, nominalOuterDt, nominalInnerDt, 0.0, out isCalculated, outerKcoeff, innerKcoeff, thermalCoeff, 1.0, outerPumpKit, innerPumpKit, isWaterReversible, OperatingMode.Cooling, ESEERNominalRule)) return 0.0;

            foreach (WaterToWaterGridRow row in values)
            {
                result = result + (row.EER * (row.Weight / 100.0)) * ((row.Load == 100 ? 1.0 : Zfactor * Zfactor));
            }
            return result;
        }


        #endregion

        #region IPLV

        /// <summary>
        /// Overload without fan data; zeros disable the fan terms.
        /// </summary>
        public Double IPLV(String unitCode, String unitSize, String unitModel, String unitVersion, Int32 nominalCapacity, Int32 nominalPower, Double nominalDt, Double Kcoeff, List<pumpData> pumpKit, Certifications AHRI_mode)
        {
            return IPLV(unitCode, unitSize, unitModel, unitVersion, nominalCapacity, nominalPower, nominalDt, Kcoeff, pumpKit, AHRI_mode, 0, 0, 0.0, 0.0);
        }

        /// <summary>
        /// Integrated part-load value for the cooling grid. AHRI_550 uses the weighted harmonic
        /// mean of the four EERs; any other certification is treated as AHRI_551 and uses the
        /// weighted arithmetic mean. No rating rule and no Zfactor are applied. It returns 0.0 when
        /// the unit cannot run part load or the calculation fails.
        /// </summary>
        public Double IPLV(String unitCode, String unitSize, String unitModel, String unitVersion, Int32 nominalCapacity, Int32 nominalPower, Double nominalDt, Double Kcoeff, List<pumpData> pumpKit, Certifications AHRI_mode, Int32 nominalFanPower, Int32 nominalFanFlow, Double FanPressure, Double FanEfficiency)
        {
            Double result = 0.0;

            // Any value other than AHRI_550 is coerced to AHRI_551, so only two grids and two
            // formulas exist.
            if (AHRI_mode != Certifications.AHRI_550) AHRI_mode = Certifications.AHRI_551;

            if (!CanPartload(unitCode, unitSize, unitModel, unitVersion, OperatingMode.Cooling)) return 0.0;

            var values = new List<AirToWaterGridRow>();
            if (AHRI_mode == Certifications.AHRI_550)
            {
                // Weights 1, 42, 45 and 12 at loads 100, 75, 50 and 25. Only row 0 has a ΔT, as
                // Calculate requires.
                values.Add(new AirToWaterGridRow() { Load = 100, Weight = 1, AirTemperature = 35.0, WaterOut = 6.67, WaterDT = 5.56 });
                values.Add(new AirToWaterGridRow() { Load = 75, Weight = 42, AirTemperature = 26.67, WaterOut = 6.67 });
                values.Add(new AirToWaterGridRow() { Load = 50, Weight = 45, AirTemperature = 18.33, WaterOut = 6.67 });
                values.Add(new AirToWaterGridRow() { Load = 25, Weight = 12, AirTemperature = 12.78, WaterOut = 6.67 });
            }
            else
            {
                values.Add(new AirToWaterGridRow() { Load = 100, Weight = 1, AirTemperature = 35.0, WaterOut = 7.0, WaterDT = 5.0 });
                values.Add(new AirToWaterGridRow() { Load = 75, Weight = 42, AirTemperature = 27.0, WaterOut = 7.0 });
                values.Add(new AirToWaterGridRow() { Load = 50, Weight = 45, AirTemperature = 19.0, WaterOut = 7.0 });
                values.Add(new AirToWaterGridRow() { Load = 25, Weight = 12, AirTemperature = 13.0, WaterOut = 7.0 });
            }

            if (!Calculate(unitCode, unitSize, unitModel, unitVersion, values, nominalCapacity, nominalPower, nominalDt, Kcoeff, 1.0, pumpKit, OperatingMode.Cooling, CalculationRules.none, nominalFanPower, nominalFanFlow, FanPressure, FanEfficiency)) return 0.0;

            if (AHRI_mode == Certifications.AHRI_550)
            {
                foreach (AirToWaterGridRow row in values)
                {
                    // Harmonic form: EERs 3, 4, 5 and 6 give 1/(0.01/3 + 0.42/4 + 0.45/5 + 0.12/6)
                    // = 4.58. A zero EER makes its term infinite and the result 0.
                    result = result + (row.Weight / 100.0) / row.EER;
                }
                result = 1 / result;
            }
            else
            {
                foreach (AirToWaterGridRow row in values)
                {
                    // Arithmetic form: the same EERs give 0.03 + 1.68 + 2.25 + 0.72 = 4.68.
                    result = result + (row.EER * (row.Weight / 100.0));
                }
            }

            return result;
        }

        /// <summary>
        /// Water-to-water IPLV with the same two formulas, built on a grid of outer entering and
        /// inner leaving temperatures and computed without a rule or Zfactor.
        /// </summary>
        public Double IPLV(String unitCode, String unitSize, String unitModel, String unitVersion, Int32 nominalCapacity, Int32 nominalPower, Double nominalOuterDt, Double nominalInnerDt, Double outerKcoeff, Double innerKcoeff, Double thermalCoeff, List<pumpData> outerPumpKit, List<pumpData> innerPumpKit, Boolean isWaterReversible, Certifications AHRI_mode)
        {
            Double result = 0.0;

            if (AHRI_mode != Certifications.AHRI_550) AHRI_mode = Certifications.AHRI_551;

            if (!CanPartload(unitCode, unitSize, unitModel, unitVersion, OperatingMode.Cooling)) return 0.0;

            var isCalculated = false;

            var values = new List<WaterToWaterGridRow>();
            if (AHRI_mode == Certifications.AHRI_550)
            {
                // The 50% and 25% rows share the same outer entering temperature. Only row 0
                // carries both ΔTs.
                values.Add(new WaterToWaterGridRow() { Load = 100, Weight = 1, OuterWaterIn = 29.44, InnerWaterOut = 6.67, OuterWaterDt = 5.17, InnerWaterDt = 5.56 });
                values.Add(new WaterToWaterGridRow() { Load = 75, Weight = 42, OuterWaterIn = 23.89, InnerWaterOut = 6.67 });
                values.Add(new WaterToWaterGridRow() { Load = 50, Weight = 45, OuterWaterIn = 18.33, InnerWaterOut = 6.67 });
                values.Add(new WaterToWaterGridRow() { Load = 25, Weight = 12, OuterWaterIn = 18.33, InnerWaterOut = 6.67 });
            }
            else
            {
                values.Add(new WaterToWaterGridRow() { Load = 100, Weight = 1, OuterWaterIn = 30.0, InnerWaterOut = 7.0, OuterWaterDt = 5.0, InnerWaterDt = 5.0 });
                values.Add(new WaterToWaterGridRow() { Load = 75, Weight = 42, OuterWaterIn = 24.5, InnerWaterOut = 7.0 });
                values.Add(new WaterToWaterGridRow() { Load = 50, Weight = 45, OuterWaterIn = 19.0, InnerWaterOut = 7.0 });
                values.Add(new WaterToWaterGridRow() { Load = 25, Weight = 12, OuterWaterIn = 19.0, InnerWaterOut = 7.0 });
            }

            if (!Calculate(unitCode, unitSize, unitModel, unitVersion, values, nominalCapacity, nominalPower, nominalOuterDt, nominalInnerDt, 0.0, out isCalculated, outerKcoeff, innerKcoeff, thermalCoeff, 1.0, outerPumpKit, innerPumpKit, isWaterReversible, OperatingMode.Cooling, CalculationRules.none)) return 0.0;

            if (AHRI_mode == Certifications.AHRI_550)
            {
                foreach (WaterToWaterGridRow row in values)
                {
                    // Harmonic weighting for AHRI_550, as in the air-to-water overload.
                    result = result + (row.Weight / 100.0) / row.EER;
                }
                result = 1.0 / result;
            }
            else
            {
                foreach (WaterToWaterGridRow row in values)
                {
                    // Arithmetic weighting for AHRI_551.
                    result = result + (row.EER * (row.Weight / 100.0));
                }
            }

            return result;
        }


        #endregion

        #region Calcola

        /// <summary>
        /// Builds an AHRI-style grid from a row 0 that already holds the full-load Capacity and
        /// Power. Row 0 is corrected for fouling and pump power and gets its flow, drops and heads.
        /// Each later row then takes step factors at its temperatures times row 0's capacity and
        /// power. At least two rows are needed, since glycol comes from row 1, and any failure
        /// returns false.
        /// </summary>
        public Boolean Calculate4AHRI(String unitCode, String unitSize, String unitModel, String unitVersion, List<AirToWaterGridRow> values, Double Kcoeff, List<pumpData> pumpKit, OperatingMode mode)
        {
            Double waterFlow = 0.0;
            Double averageWaterTemperature = 0.0;
            Double drops = 0.0;
            Double heads = 0.0;
            Double pumpsPower = 0.0;
            var calculatorMode = (mode == OperatingMode.Cooling) ? Calculator.OperatingMode.Cooling : Calculator.OperatingMode.Heating;

            // Fewer than two rows returns false, since row 1 supplies the glycol settings.
            if (values.Count < 2) return false;
            // Verifica se è possibile effettuare i calcoli di carico parziale
            if (!CanPartload(unitCode, unitSize, unitModel, unitVersion, mode)) return false;

            // Recupera le polinomiali dell'unità
            if (!LoadPolynomials(unitCode, unitSize, unitModel, unitVersion, out DataTable polynomial, out Int32 steps, mode)) return false;

            var capacity = new Double[steps];
            var power = new Double[steps];
            var load = new Double[steps];

            if (pumpKit == null) pumpKit = new List<pumpData>();

            // Inizializza i parametri per i calcoli del glicole
            var glycol = new glycolData();
            glycol.OperatingMode = calculatorMode;
            // The glycol setup comes from row 1, not row 0, and serves every row including row 0.
            glycol.Glycol = values[1].GlycolType;
            glycol.GlycolPercentage = values[1].Glycol;

            try
            {
                // Row 0 uses its own fouling value. Its WaterOut, WaterDT and WaterIn must already
                // be set by the caller.
                var FoulingFactor = (mode == OperatingMode.Heating) ? CalculateCondenserFoulingFactor(values[0].Fouling) : CalculateEvaporatorFoulingFactor(values[0].Fouling);

                //calcola portata e perdite a pieno carico
                averageWaterTemperature = (mode == OperatingMode.Cooling) ? Calculator.AverageWaterTemperature(values[0].WaterOut, values[0].WaterDT, ExchangersAs.Evaporator, true) : Calculator.AverageWaterTemperature(values[0].WaterOut, values[0].WaterDT, ExchangersAs.Condenser, true);
                // The reference flow comes from row 0's given capacity and ΔT, before the fouling
                // correction below.
                waterFlow = Calculator.CalcQx(values[0].Capacity, values[0].WaterDT, averageWaterTemperature);
                drops = Calculator.CalcDPx((Int32)waterFlow, Kcoeff, averageWaterTemperature, calculatorMode);
                // Negative drops are floored at 1.
                if (drops < 0) drops = 1;

                waterFlow = waterFlow * glycol.GetFlowCoefficient(averageWaterTemperature);
                drops = drops * glycol.GetDropsCoefficient(averageWaterTemperature);

                if (pumpKit.Count == 0)
                {
                    heads = 0.0;
                }
                else
                {
                    // Here the kit is sized at row 0's WaterIn, unlike the air-to-water Calculate,
                    // which uses leaving ± ΔT.
                    Calculator.Calculate_PlumbingKit(pumpKit, out heads, out Double l2, (Int32)waterFlow, values[0].WaterIn, glycol.Glycol, glycol.GlycolPercentage, eCalcWhere.None);
                    pumpKit.ForEach(p => { pumpsPower = pumpsPower + p.AbsorbedPower; });
                    // includo le perdite di carico nella prevalenza
                    heads = heads - drops;
                    if (heads < 0) heads = 1;
                }

                // corregge capacità ed assorbimento
                values[0].Capacity = (Int32)(values[0].Capacity * FoulingFactor.Item1);
                // Pump power is added before fouling scales power, so the fouling factor also
                // scales pump power.
                values[0].Power = (Int32)((values[0].Power + pumpsPower) * FoulingFactor.Item2);

                values[0].EER = values[0].Capacity / (Double)values[0].Power;

                values[0].WaterFlow = (Int32)waterFlow;
                values[0].Drops = drops;
                values[0].Heads = heads;

                for (Int32 i = 1; i < values.Count; i++)
                {
                    Int32 to = 0;
                    Int32 from = 0;

                    // For later rows, factors are taken at the row's own temperatures. The step
                    // values below use row 0's corrected capacity and power and the row's altitude
                    // factor.
                    CalculateCoefficients(values[i], polynomial, steps, out Double[] capacityFactor, out Double[] powerFactor, mode);
                    FoulingFactor = (mode == OperatingMode.Heating) ? CalculateCondenserFoulingFactor(values[i].Fouling) : CalculateEvaporatorFoulingFactor(values[i].Fouling);
                    var AltitudeFactor = Calculator.CalculateAltitudeFactor(values[i].HeightASL);
                    var arrayload = values[i].Load / 100.0;

                    for (Int32 s = 0; s < steps; s++)
                    {
                        // Step absolute values are based on row 0 after fouling and pump power, so
                        // those corrections carry into every step of every row.
                        capacity[s] = capacityFactor[s] * values[0].Capacity * AltitudeFactor.Item1;
                        power[s] = powerFactor[s] * (values[0].Power) * AltitudeFactor.Item2;
                        if (hasOptionalXP10)
                        {
                            if (mode == OperatingMode.Heating)
                                capacity[s] = capacity[s] + power[s] * 0.05;
                            power[s] = power[s] * 1.05;

                        }
                        // Step capacity relative to step 0, rounded to two decimals, used by the
                        // cycling test.
                        load[s] = Round(((capacityFactor[s] * values[0].Capacity) / (capacityFactor[0] * values[0].Capacity)), 2);
                    }

                    // The target is row 0's capacity times the load fraction; for example 0.5 ×
                    // 80000 = 40000.
                    var loadCapacity = values[0].Capacity * arrayload;
                    Double loadPower;
                    Double loadEfficiency;
                    Boolean cycling;

                    // At 100% or more, the target is compared with step 0 within ±0.01% of its
                    // capacity.
                    if (arrayload >= 1.0)
                    {
                        cycling = false;

                        // More than 0.01% above step 0 (0.01/100 of 100000 is 10), the unit cannot
                        // reach the load, so the row gets zeros and is cleared below.
                        if (loadCapacity > capacity[0] + capacity[0] * 0.01 / 100)
                        {
                            loadCapacity = 0;
                            loadPower = 0;
                            loadEfficiency = 0;
                        }
                        else if ((loadCapacity > capacity[0] - (capacity[0] * 0.01 / 100)))
                        {
                            // Within the band, step 0's power is used directly.
                            loadPower = power[0];
                            loadEfficiency = loadCapacity / loadPower;
                        }
                        else
                        {
                            // Below the band, the row is handled like a part load: cycling test,
                            // step bracketing and efficiency, as for loads under 100%.
                            cycling = ((loadCapacity < capacity[steps - 1]) || (arrayload < load[steps - 1]));

                            for (var s = 1; s < capacity.Length; s++)
                            {
                                to = s - 1;
                                from = s;

                                if (loadCapacity > capacity[s])
                                {
                                    break;
                                }
                            }

                            if (cycling)
                            {
                                // Same cycling formula as Calculate, with row 0's capacity as the
                                // reference.
                                loadEfficiency = (capacity[from] / power[from]) * ((arrayload * (values[0].Capacity / capacity[from])) / (0.9 * (arrayload * (values[0].Capacity / capacity[from])) + (1 - 0.9)));
                            }
                            else
                            {
                                // Same linear interpolation of power between the bracketing steps,
                                // with capacities relative to row 0's.
                                loadEfficiency = (arrayload * values[0].Capacity) / (((power[to] - power[from]) * arrayload + power[from] * (capacity[to] / values[0].Capacity) - power[to] * (capacity[from] / values[0].Capacity)) / ((capacity[to] / values[0].Capacity) - (capacity[from] / values[0].Capacity)));
                            }


                            loadPower = loadCapacity / loadEfficiency;
                        }
                    }
                    else
                    {
                        // Part loads run the same cycling test and step search as the sub-band
                        // case above.
                        cycling = ((loadCapacity < capacity[steps - 1]) || (arrayload < load[steps - 1]));

                        for (var s = 1; s < capacity.Length; s++)
                        {
                            to = s - 1;
                            from = s;

                            if (loadCapacity > capacity[s])
                            {
                                break;
                            }
                        }

                        if (cycling)
                        {
                            loadEfficiency = (capacity[from] / power[from]) * ((arrayload * (values[0].Capacity / capacity[from])) / (0.9 * (arrayload * (values[0].Capacity / capacity[from])) + (1 - 0.9)));
                        }
                        else
                        {
                            loadEfficiency = (arrayload * values[0].Capacity) / (((power[to] - power[from]) * arrayload + power[from] * (capacity[to] / values[0].Capacity) - power[to] * (capacity[from] / values[0].Capacity)) / ((capacity[to] / values[0].Capacity) - (capacity[from] / values[0].Capacity)));
                        }

                        loadPower = loadCapacity / loadEfficiency;
                    }

                    // Flow, drops and heads are computed per row from its own target capacity, ΔT
                    // and average water temperature.
                    averageWaterTemperature = (mode == OperatingMode.Cooling) ? Calculator.AverageWaterTemperature(values[i].WaterOut, values[i].WaterDT, ExchangersAs.Evaporator, true) : Calculator.AverageWaterTemperature(values[i].WaterOut, values[i].WaterDT, ExchangersAs.Condenser, true);
                    // The flow is multiplied by the glycol flow coefficient once, below, after
                    // the drops are computed, as for row 0.
                    waterFlow = Calculator.CalcQx((Int32)loadCapacity, values[i].WaterDT, averageWaterTemperature);

                    // Drops come from the plain-water flow; negative values are floored at 1.
                    drops = Calculator.CalcDPx((Int32)waterFlow, Kcoeff, averageWaterTemperature, calculatorMode);
                    if (drops < 0) drops = 1;

                    // The glycol corrections then apply to flow and drops at the row's average
                    // temperature, in the same order as for row 0.
                    waterFlow = waterFlow * glycol.GetFlowCoefficient(averageWaterTemperature);
                    drops = drops * glycol.GetDropsCoefficient(averageWaterTemperature);

                    if (pumpKit.Count == 0)
                    {
                        heads = 0.0;
                    }
                    else
                    {
                        pumpsPower = 0.0;
                        // The kit is sized for this row's flow at its own WaterIn.
                        Calculator.Calculate_PlumbingKit(pumpKit, out heads, out Double l1, (Int32)waterFlow, values[i].WaterIn, glycol.Glycol, glycol.GlycolPercentage, eCalcWhere.None);
                        pumpKit.ForEach(p => { pumpsPower = pumpsPower + p.AbsorbedPower; });
                        // includo le perdite di carico nella prevalenza
                        heads = heads - drops;
                        if (heads < 0) heads = 1;
                    }

                    //aggiorna la riga Aldenex con le capacità in base a carico richiesto
                    values[i].Capacity = (Int32)loadCapacity;
                    values[i].Power = (Int32)loadPower;
                    // EER is the efficiency from the formula, not recomputed from the truncated
                    // integers.
                    values[i].EER = loadEfficiency;
                    values[i].WaterFlow = (Int32)waterFlow;
                    values[i].Drops = drops;
                    values[i].Heads = heads;
                    values[i].Cycling = cycling;

                    // pulisce il dato se il risultato è mmancante
                    if (values[i].Capacity == 0)
                    {
                        // A zero capacity, from an unreachable full load or a truncated result,
                        // empties the row while keeping Load and Weight.
                        values[i].Clear();
                    }

                    // A 100% row at row 0's exact air and water temperatures becomes a deep copy
                    // of row 0, so the full-load point shows identical figures.
                    if ((values[i].Load == 100 && values[i].AirTemperature == values[0].AirTemperature && values[i].WaterIn == values[0].WaterIn && values[i].WaterOut == values[0].WaterOut))
                        values[i] = ObjectExtensions.DeepCopy(values[0]);
                }

                // XP10 is applied to row 0 after the loop, so the part-load rows above were scaled
                // from row 0 without it. The step arrays received their own 5% adjustment inside
                // the loop.
                if (hasOptionalXP10)
                {
                    if (mode == OperatingMode.Heating)
                        values[0].Capacity = (Int32)(values[0].Capacity + values[0].Power * 0.05);
                    values[0].Power = (Int32)(values[0].Power * 1.05);
                    values[0].EER = values[0].Capacity / (Double)values[0].Power;
                }
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Water-to-water version of the AHRI grid. Row 0 carries the given full-load capacity and
        /// power and is completed with outer and inner flows, drops, heads and fouling. Each later
        /// row gets step factors at its outer and inner leaving temperatures. A water-reversible
        /// unit uses cooling polynomials even in heating.
        /// </summary>
        public Boolean Calculate4AHRI(String unitCode, String unitSize, String unitModel, String unitVersion, List<WaterToWaterGridRow> values, Double outerKcoeff, Double innerKcoeff, Double thermalCoeff, List<pumpData> outerPumpKit, List<pumpData> innerPumpKit, Boolean isWaterReversible, OperatingMode mode)
        {
            Double outerWaterFlow = 0.0;
            Double outerAverageTemperature = 0.0;
            Double outerDrops = 0.0;
            Double outerHeads = 0.0;
            Double outerPumpsPower = 0.0;

            Double innerWaterFlow = 0.0;
            Double innerAverageTemperature = 0.0;
            Double innerDrops = 0.0;
            Double innerHeads = 0.0;
            Double innerPumpsPower = 0.0;

            var calculatorMode = (mode == OperatingMode.Cooling) ? Calculator.OperatingMode.Cooling : Calculator.OperatingMode.Heating;

            if (values.Count < 2) return false;
            // Verifica se è possibile effettuare i calcoli di carico parziale
            if (!CanPartload(unitCode, unitSize, unitModel, unitVersion, (isWaterReversible) ? OperatingMode.Cooling : mode)) return false;

            // Recupera le polinomiali dell'unità
            if (!LoadPolynomials(unitCode, unitSize, unitModel, unitVersion, out DataTable polynomial, out Int32 steps, (isWaterReversible) ? OperatingMode.Cooling : mode)) return false;

            var outerCapacity = new Double[steps];
            var outerPower = new Double[steps];
            var load = new Double[steps];

            if (outerPumpKit == null) outerPumpKit = new List<pumpData>();
            if (innerPumpKit == null) innerPumpKit = new List<pumpData>();

            // Inizializza i parametri per i calcoli del glicole
            ExchangersAs outerE;
            ExchangersAs innerE;
            glycolData outerGlycol = new glycolData();
            glycolData innerGlycol = new glycolData();

            // Cooling, or any reversible unit, puts the outer circuit on the condenser and the
            // inner on the evaporator; heating of a non-reversible unit swaps them. Each side's
            // glycolData takes the mode of its exchanger.
            if ((mode == OperatingMode.Cooling) | isWaterReversible)
            {
                outerE = ExchangersAs.Condenser;
                innerE = ExchangersAs.Evaporator;
                outerGlycol.OperatingMode = Calculator.OperatingMode.Heating;
                innerGlycol.OperatingMode = Calculator.OperatingMode.Cooling;
            }
            else
            {
                outerE = ExchangersAs.Evaporator;
                innerE = ExchangersAs.Condenser;
                outerGlycol.OperatingMode = Calculator.OperatingMode.Cooling;
                innerGlycol.OperatingMode = Calculator.OperatingMode.Heating;
            }

            // The glycol settings of both circuits come from row 1.
            outerGlycol.Glycol = values[1].OuterGlycolType;
            outerGlycol.GlycolPercentage = values[1].OuterGlycol;
            innerGlycol.Glycol = values[1].InnerGlycolType;
            innerGlycol.GlycolPercentage = values[1].InnerGlycol;

            try
            {

                // consente il calcolo a pieno carico anche se viene indicato un diverso salto termico
                if (values[0].OuterWaterOut == 0.0) values[0].OuterWaterOut = values[0].OuterWaterIn + values[0].OuterWaterDt * ((outerE == ExchangersAs.Condenser) ? 1.0 : -1.0);

                // Fouling factor per exchanger, for a condenser or an evaporator according to its
                // role. Both factors multiply into row 0 below.
                var outerFoulingFactor = (outerE == ExchangersAs.Condenser) ? CalculateCondenserFoulingFactor(values[0].OuterFouling) : CalculateEvaporatorFoulingFactor(values[0].OuterFouling);
                var innerFoulingFactor = (innerE == ExchangersAs.Condenser) ? CalculateCondenserFoulingFactor(values[0].InnerFouling) : CalculateEvaporatorFoulingFactor(values[0].InnerFouling);

                // Outer heat is capacity plus power × thermalCoeff on a condenser and capacity
                // minus it on an evaporator. Capacity 100000, power 25000 and thermalCoeff 0.95
                // give 123750 or 76250. A missing entering temperature is first rebuilt from the
                // leaving temperature and ΔT.
                if (outerE == ExchangersAs.Condenser)
                {
                    if (values[0].OuterWaterIn == 0.0)
                    {
                        values[0].OuterWaterIn = values[0].OuterWaterOut - values[0].OuterWaterDt;
                        outerAverageTemperature = Calculator.AverageWaterTemperature(values[0].OuterWaterIn, values[0].OuterWaterDt, outerE, false);
                        outerWaterFlow = Calculator.CalcQx((int)(values[0].Capacity + values[0].Power * thermalCoeff), values[0].OuterWaterDt, outerAverageTemperature);
                    }
                    else
                    {
                        outerAverageTemperature = Calculator.AverageWaterTemperature(values[0].OuterWaterIn, values[0].OuterWaterDt, outerE, false);
                        outerWaterFlow = Calculator.CalcQx((int)(values[0].Capacity + values[0].Power * thermalCoeff), values[0].OuterWaterDt, outerAverageTemperature);
                    }
                }
                else
                {
                    if (values[0].OuterWaterIn == 0.0)
                    {
                        values[0].OuterWaterIn = values[0].OuterWaterOut + values[0].OuterWaterDt;
                        outerAverageTemperature = Calculator.AverageWaterTemperature(values[0].OuterWaterIn, values[0].OuterWaterDt, outerE, false);
                        outerWaterFlow = Calculator.CalcQx((int)(values[0].Capacity - values[0].Power * thermalCoeff), values[0].OuterWaterDt, outerAverageTemperature);
                    }
                    else
                    {
                        outerAverageTemperature = Calculator.AverageWaterTemperature(values[0].OuterWaterIn, values[0].OuterWaterDt, outerE, false);
                        outerWaterFlow = Calculator.CalcQx((int)(values[0].Capacity - values[0].Power * thermalCoeff), values[0].OuterWaterDt, outerAverageTemperature);
                    }
                }


                // Drops on the outer side use the outer exchanger's own mode, heating for a
                // condenser and cooling for an evaporator.
                outerDrops = Calculator.CalcDPx((Int32)outerWaterFlow, outerKcoeff, outerAverageTemperature, (outerE == ExchangersAs.Condenser) ? Calculator.OperatingMode.Heating : Calculator.OperatingMode.Cooling);

                if (outerDrops < 0) outerDrops = 1;

                outerDrops = outerDrops * outerGlycol.GetDropsCoefficient(outerAverageTemperature);
                outerWaterFlow = outerWaterFlow * outerGlycol.GetFlowCoefficient(outerAverageTemperature);

                outerPumpsPower = 0.0;
                if (outerPumpKit.Count == 0)
                {
                    outerHeads = 0.0;
                }
                else
                {
                    Calculator.Calculate_PlumbingKit(outerPumpKit, out outerHeads, out Double ln, (Int32)outerWaterFlow, values[0].OuterWaterIn, outerGlycol.Glycol, outerGlycol.GlycolPercentage, eCalcWhere.None);
                    outerPumpKit.ForEach(p => { outerPumpsPower = outerPumpsPower + p.AbsorbedPower; });
                    // includo le perdite di carico nella prevalenza
                    outerHeads = outerHeads - outerDrops;
                    if (outerHeads < 0) outerHeads = 1;
                }

                // The inner side carries the plain capacity at the inner ΔT, with the average
                // temperature taken from the leaving water.
                innerAverageTemperature = Calculator.AverageWaterTemperature(values[0].InnerWaterOut, values[0].InnerWaterDt, innerE, true);
                innerWaterFlow = Calculator.CalcQx(values[0].Capacity, values[0].InnerWaterDt, innerAverageTemperature);
                innerDrops = Calculator.CalcDPx((Int32)innerWaterFlow, innerKcoeff, innerAverageTemperature, (innerE == ExchangersAs.Condenser) ? Calculator.OperatingMode.Heating : Calculator.OperatingMode.Cooling);
                if (innerDrops < 0) innerDrops = 1;


                innerDrops = innerDrops * innerGlycol.GetDropsCoefficient(innerAverageTemperature);
                innerWaterFlow = innerWaterFlow * innerGlycol.GetFlowCoefficient(innerAverageTemperature);

                innerPumpsPower = 0.0;
                if (innerPumpKit.Count == 0)
                {
                    innerHeads = 0.0;
                }
                else
                {
                    Calculator.Calculate_PlumbingKit(innerPumpKit, out innerHeads, out Double ln, (Int32)innerWaterFlow, values[0].InnerWaterIn, innerGlycol.Glycol, innerGlycol.GlycolPercentage, eCalcWhere.None);
                    innerPumpKit.ForEach(p => { innerPumpsPower = innerPumpsPower + p.AbsorbedPower; });
                    // includo le perdite di carico nella prevalenza
                    innerHeads = innerHeads - innerDrops;
                    if (innerHeads < 0) innerHeads = 1;
                }


                // Both fouling factors multiply capacity. Power first receives both kits' pump
                // power and is then scaled by both fouling factors.
                values[0].Capacity = (Int32)(values[0].Capacity * outerFoulingFactor.Item1 * innerFoulingFactor.Item1);
                values[0].Power = (Int32)((values[0].Power + outerPumpsPower + innerPumpsPower) * outerFoulingFactor.Item2 * innerFoulingFactor.Item2);

                values[0].EER = values[0].Capacity / (Double)values[0].Power;

                values[0].OuterWaterFlow = (Int32)outerWaterFlow;
                values[0].OuterDrops = outerDrops;
                values[0].OuterHeads = outerHeads;

                values[0].InnerWaterFlow = (Int32)innerWaterFlow;
                values[0].InnerDrops = innerDrops;
                values[0].InnerHeads = innerHeads;


                for (Int32 i = 1; i < values.Count; i++)
                {

                    Int32 to = 0;
                    Int32 from = 0;

                    var arrayload = values[i].Load / 100.0;

                    // Each row's temperatures are completed from its ΔTs. In cooling, outer
                    // leaving = entering + ΔT and inner entering = leaving + ΔT; in heating the
                    // signs depend on reversibility.
                    if (mode == OperatingMode.Cooling)
                    {
                        values[i].OuterWaterOut = values[i].OuterWaterIn + values[i].OuterWaterDt;
                        values[i].InnerWaterIn = values[i].InnerWaterOut + values[i].InnerWaterDt;
                    }
                    else
                    {
                        if (isWaterReversible)
                        {
                            values[i].OuterWaterIn = values[i].OuterWaterOut - values[i].OuterWaterDt;
                            values[i].InnerWaterOut = values[i].InnerWaterIn - values[i].InnerWaterDt;
                        }
                        else
                        {
                            values[i].OuterWaterOut = values[i].OuterWaterIn - values[i].OuterWaterDt;
                            values[i].InnerWaterOut = values[i].InnerWaterIn + values[i].InnerWaterDt;
                        }
                    }


                    outerFoulingFactor = (outerE == ExchangersAs.Condenser) ? CalculateCondenserFoulingFactor(values[i].OuterFouling) : CalculateEvaporatorFoulingFactor(values[i].OuterFouling);
                    innerFoulingFactor = (innerE == ExchangersAs.Condenser) ? CalculateCondenserFoulingFactor(values[i].InnerFouling) : CalculateEvaporatorFoulingFactor(values[i].InnerFouling);

                    for (Int32 s = 0; s < steps; s++)
                    {
                        // Factors at this row's outer and inner leaving temperatures. The
                        // polynomial mode is forced to cooling for a reversible unit.
                        CalculateCoefficients(values[i].OuterWaterOut, values[i].InnerWaterOut, polynomial, steps, out Double[] outerCapacityFactor, out Double[] outerPowerFactor, (isWaterReversible) ? OperatingMode.Cooling : mode);

                        // Step values scale row 0's corrected capacity and power by the factors
                        // and by both glycol coefficients.
                        outerCapacity[s] = outerCapacityFactor[s] * values[0].Capacity * outerGlycol.GetCapacityCoefficient() * innerGlycol.GetCapacityCoefficient();
                        outerPower[s] = outerPowerFactor[s] * values[0].Power * outerGlycol.GetPowerCoefficient() * innerGlycol.GetPowerCoefficient();
                        if (hasOptionalXP10)
                        {
                            if (mode == OperatingMode.Heating)
                                outerCapacity[s] = outerCapacity[s] + outerPower[s] * 0.05;
                            outerPower[s] = outerPower[s] * 1.05;

                        }

                        load[s] = Round(((outerCapacityFactor[s] * values[0].Capacity) / (outerCapacityFactor[0] * values[0].Capacity)), 2);
                    }


                    // The target is row 0's capacity times the load fraction.
                    var loadCapacity = values[0].Capacity * arrayload;


                    Double loadPower;
                    Double loadEfficiency;
                    Boolean cycling;

                    if (arrayload >= 1.0)
                    {
                        cycling = false;
                        // Same ±0.01% band around step 0 as the air-to-water version. Above it the
                        // row is zeroed and later cleared.
                        if (loadCapacity > outerCapacity[0] + outerCapacity[0] * 0.01 / 100)
                        {
                            loadCapacity = 0;
                            loadPower = 0;
                            loadEfficiency = 0;
                        }
                        else if (loadCapacity > outerCapacity[0] - (outerCapacity[0] * 0.01 / 100))
                        {
                            loadPower = outerPower[0];
                            loadEfficiency = loadCapacity / loadPower;
                        }
                        else
                        {
                            cycling = ((loadCapacity < outerCapacity[steps - 1]) || (arrayload < load[steps - 1]));

                            // Reversible heating compares on delivered heat. The target becomes
                            // (capacity + power × thermalCoeff) × load, and every step capacity
                            // gains its power times thermalCoeff before bracketing.
                            if (mode == OperatingMode.Heating & isWaterReversible)
                            {
                                loadCapacity = (values[0].Capacity + values[0].Power * thermalCoeff) * arrayload;
                                for (Int32 s = 0; s < outerCapacity.Length; s++) outerCapacity[s] = outerCapacity[s] + outerPower[s] * thermalCoeff;

                            }

                            for (var s = 1; s < outerCapacity.Length; s++)
                            {
                                to = s - 1;
                                from = s;

                                if (loadCapacity > outerCapacity[s])
                                {
                                    break;
                                }
                            }

                            if (cycling)
                            {
                                loadEfficiency = (outerCapacity[from] / outerPower[from]) * ((arrayload * (values[0].Capacity / outerCapacity[from])) / (0.9 * (arrayload * (values[0].Capacity / outerCapacity[from])) + (1 - 0.9)));
                            }
                            else
                            {
                                loadEfficiency = (arrayload * values[0].Capacity) / (((outerPower[to] - outerPower[from]) * arrayload + outerPower[from] * (outerCapacity[to] / values[0].Capacity) - outerPower[to] * (outerCapacity[from] / values[0].Capacity)) / ((outerCapacity[to] / values[0].Capacity) - (outerCapacity[from] / values[0].Capacity)));
                            }


                            loadPower = loadCapacity / loadEfficiency;
                        }
                    }
                    else
                    {
                        cycling = ((loadCapacity < outerCapacity[steps - 1]) || (arrayload < load[steps - 1]));
                        if (mode == OperatingMode.Heating & isWaterReversible)
                        {
                            loadCapacity = (values[0].Capacity + values[0].Power * thermalCoeff) * arrayload;
                            for (Int32 s = 0; s < outerCapacity.Length; s++) outerCapacity[s] = outerCapacity[s] + outerPower[s] * thermalCoeff;

                        }

                        for (var s = 1; s < outerCapacity.Length; s++)
                        {
                            to = s - 1;
                            from = s;

                            if (loadCapacity > outerCapacity[s])
                            {
                                break;
                            }
                        }

                        if (cycling)
                        {
                            loadEfficiency = (outerCapacity[from] / outerPower[from]) * ((arrayload * (values[0].Capacity / outerCapacity[from])) / (0.9 * (arrayload * (values[0].Capacity / outerCapacity[from])) + (1 - 0.9)));
                        }
                        else
                        {
                            loadEfficiency = (arrayload * values[0].Capacity) / (((outerPower[to] - outerPower[from]) * arrayload + outerPower[from] * (outerCapacity[to] / values[0].Capacity) - outerPower[to] * (outerCapacity[from] / values[0].Capacity)) / ((outerCapacity[to] / values[0].Capacity) - (outerCapacity[from] / values[0].Capacity)));
                        }

                        loadPower = loadCapacity / loadEfficiency;
                    }

                    // Each circuit's average temperature comes from the row's leaving water and
                    // ΔT.
                    outerAverageTemperature = Calculator.AverageWaterTemperature(values[i].OuterWaterOut, values[i].OuterWaterDt, outerE, true);
                    innerAverageTemperature = Calculator.AverageWaterTemperature(values[i].InnerWaterOut, values[i].InnerWaterDt, innerE, true);

                    // The outer flow carries the target plus loadPower on a condenser and minus it
                    // on an evaporator.
                    outerWaterFlow = Calculator.CalcQx((int)(loadCapacity + loadPower * ((outerE == ExchangersAs.Condenser) ? 1.0 : -1.0)), values[i].OuterWaterDt, outerAverageTemperature);

                    outerDrops = Calculator.CalcDPx((Int32)outerWaterFlow, outerKcoeff, outerAverageTemperature, calculatorMode);
                    if (outerDrops < 0) outerDrops = 1;

                    outerWaterFlow = outerWaterFlow * outerGlycol.GetFlowCoefficient(outerAverageTemperature);
                    outerDrops = outerDrops * outerGlycol.GetDropsCoefficient(outerAverageTemperature);

                    outerPumpsPower = 0.0;
                    if (outerPumpKit.Count == 0)
                    {
                        outerHeads = 0.0;
                    }
                    else
                    {
                        outerPumpsPower = 0.0;
                        Calculator.Calculate_PlumbingKit(outerPumpKit, out outerHeads, out Double l1, (Int32)outerWaterFlow, values[i].OuterWaterIn, outerGlycol.Glycol, outerGlycol.GlycolPercentage, eCalcWhere.None);
                        outerPumpKit.ForEach(p => { outerPumpsPower = outerPumpsPower + p.AbsorbedPower; });
                        // includo le perdite di carico nella prevalenza
                        outerHeads = outerHeads - outerDrops;
                        if (outerHeads < 0) outerHeads = 1;
                    }


                    // The inner flow carries the row's target capacity at the inner ΔT.
                    innerWaterFlow = Calculator.CalcQx((int)loadCapacity, values[i].InnerWaterDt, innerAverageTemperature);
                    innerDrops = Calculator.CalcDPx((Int32)innerWaterFlow, innerKcoeff, innerAverageTemperature, calculatorMode);
                    if (innerDrops < 0) innerDrops = 1;

                    innerWaterFlow = innerWaterFlow * innerGlycol.GetFlowCoefficient(innerAverageTemperature);
                    innerDrops = innerDrops * innerGlycol.GetDropsCoefficient(innerAverageTemperature);

                    innerPumpsPower = 0.0;
                    if (innerPumpKit.Count == 0)
                    {
                        innerHeads = 0.0;
                    }
                    else
                    {
                        innerPumpsPower = 0.0;
                        Calculator.Calculate_PlumbingKit(innerPumpKit, out innerHeads, out Double l1, (Int32)innerWaterFlow, values[i].InnerWaterIn, innerGlycol.Glycol, innerGlycol.GlycolPercentage, eCalcWhere.None);
                        innerPumpKit.ForEach(p => { innerPumpsPower = innerPumpsPower + p.AbsorbedPower; });
                        // includo le perdite di carico nella prevalenza
                        innerHeads = innerHeads - innerDrops;
                        if (innerHeads < 0) innerHeads = 1;
                    }


                    //aggiorna la riga Aldenex con le capacità in base a carico richiesto
                    values[i].Capacity = (Int32)loadCapacity;
                    values[i].Power = (Int32)loadPower;
                    // EER comes straight from the efficiency formula, as in the air-to-water
                    // version.
                    values[i].EER = loadEfficiency;
                    values[i].Cycling = cycling;

                    values[i].OuterWaterFlow = (Int32)outerWaterFlow;
                    values[i].OuterDrops = outerDrops;
                    values[i].OuterHeads = outerHeads;

                    values[i].InnerWaterFlow = (Int32)innerWaterFlow;
                    values[i].InnerDrops = innerDrops;
                    values[i].InnerHeads = innerHeads;


                    // azzera valori delle tabelle relative all'input quando viene trovato un valore in output e viceversa
                    if (values[i].Capacity == 0)
                        values[i].Clear();


                    // A 100% row at all four of row 0's temperatures becomes a deep copy of row 0.
                    if ((values[i].Load == 100 && values[i].OuterWaterIn == values[0].OuterWaterIn && values[i].OuterWaterOut == values[0].OuterWaterOut && values[i].InnerWaterIn == values[0].InnerWaterIn && values[i].InnerWaterOut == values[0].InnerWaterOut))
                        values[i] = ObjectExtensions.DeepCopy(values[0]);

                }


                // XP10 is applied to row 0 after the loop, so part-load rows were scaled from row
                // 0 without it.
                if (hasOptionalXP10)
                {
                    if (mode == OperatingMode.Heating)
                        values[0].Capacity = (Int32)(values[0].Capacity + values[0].Power * 0.05);
                    values[0].Power = (Int32)(values[0].Power * 1.05);
                }

                // Reversible heating reports row 0's delivered heat, capacity plus power ×
                // thermalCoeff, before the EER is recomputed.
                if (mode == OperatingMode.Heating & isWaterReversible)
                {
                    values[0].Capacity = (Int32)(values[0].Capacity + values[0].Power * thermalCoeff);
                }
                values[0].EER = values[0].Capacity / (Double)values[0].Power;
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Expands a single fully specified row into one row per step. Row 0 stays as given. Each
        /// further step gets a deep copy with that step's capacity and power at row 0's leaving
        /// temperatures, ΔTs recomputed from the copied flows, and ΔT and glycol corrections. Load
        /// is reused as a step number, not a percentage.
        /// </summary>
        public Boolean CalculateFixedSteps(String unitCode, String unitSize, String unitModel, String unitVersion, List<WaterToWaterGridRow> values, Int32 nominalCapacity, Int32 nominalPower, Double thermalCoeff, List<pumpData> outerPumpKit, List<pumpData> innerPumpKit, OperatingMode mode, Boolean isWaterReversible)
        {
            // Exactly one row with both leaving temperatures set is required; any other grid
            // returns false before touching the database.
            if (values.Count != 1 || values[0].OuterWaterOut == 0.0 || values[0].InnerWaterOut == 0.0) return false;
            // Verifica se è possibile effettuare i calcoli di carico parziale
            if (!CanPartload(unitCode, unitSize, unitModel, unitVersion, mode)) return false;


            // Recupera le polinomiali dell'unità
            if (!LoadPolynomials(unitCode, unitSize, unitModel, unitVersion, out DataTable polynomial, out Int32 steps, mode)) return false;

            Int32 power_contrib;

            if (outerPumpKit == null) outerPumpKit = new List<pumpData>();
            if (innerPumpKit == null) innerPumpKit = new List<pumpData>();

            ExchangersAs outerE;
            ExchangersAs innerE;

            var outerGlycol = new glycolData();
            var innerGlycol = new glycolData();

            if ((mode == OperatingMode.Cooling) | isWaterReversible)
            {
                outerE = ExchangersAs.Condenser;
                innerE = ExchangersAs.Evaporator;
                outerGlycol.OperatingMode = Calculator.OperatingMode.Heating;
                innerGlycol.OperatingMode = Calculator.OperatingMode.Cooling;
            }
            else
            {
                outerE = ExchangersAs.Evaporator;
                innerE = ExchangersAs.Condenser;
                outerGlycol.OperatingMode = Calculator.OperatingMode.Cooling;
                innerGlycol.OperatingMode = Calculator.OperatingMode.Heating;
            }

            outerGlycol.Glycol = values[0].OuterGlycolType;
            outerGlycol.GlycolPercentage = values[0].OuterGlycol;
            innerGlycol.Glycol = values[0].InnerGlycolType;
            innerGlycol.GlycolPercentage = values[0].InnerGlycol;

            try
            {
                power_contrib = 0;

                // Pump power of both kits is summed once and added to every generated step's
                // power.
                outerPumpKit.ForEach(p => { power_contrib = power_contrib + p.AbsorbedPower; });
                innerPumpKit.ForEach(p => { power_contrib = power_contrib + p.AbsorbedPower; });

                CalculateCoefficients(values[0].OuterWaterOut, values[0].InnerWaterOut, polynomial, steps, out Double[] capacity, out Double[] power, mode);

                var outerFoulingFactor = (outerE == ExchangersAs.Condenser) ? CalculateCondenserFoulingFactor(values[0].OuterFouling) : CalculateEvaporatorFoulingFactor(values[0].OuterFouling);
                var innerFoulingFactor = (innerE == ExchangersAs.Condenser) ? CalculateCondenserFoulingFactor(values[0].InnerFouling) : CalculateEvaporatorFoulingFactor(values[0].InnerFouling);

                // modifica il grado di carico per poter mantenere le condizioni di riferimento
                values[0].Load = steps;

                // duplica i dati di step a pieno carico originale
                for (Int32 s = 1; s < steps; s++)
                {
                    // Steps count down through Load: with three steps, row 0 gets 3 and the copies
                    // get 2 and 1.
                    values.Add(ObjectExtensions.DeepCopy(values[0]));

                    values[s].Load = steps - s;
                    // Capacity and power come from step s's factors times nominal values and both
                    // fouling factors. Pump power is added after truncation.
                    values[s].Capacity = (Int32)(capacity[s] * nominalCapacity * outerFoulingFactor.Item1 * innerFoulingFactor.Item1);
                    values[s].Power = (Int32)(power[s] * nominalPower * outerFoulingFactor.Item2 * innerFoulingFactor.Item2) + power_contrib;


                    if (hasOptionalXP10)
                    {
                        if (mode == OperatingMode.Heating)
                            values[s].Capacity = values[s].Capacity + (Int32)(values[s].Power * 0.05);

                        values[s].Power = (Int32)(values[s].Power * 1.05);

                    }

                    // Calcola i delta T al condensatore e all'evaporatore per effettuare le correzioni
                    values[s].InnerWaterDt = Calculator.CalcDTx(values[s].Capacity, values[s].InnerWaterFlow);
                    // ΔTs come from the row's capacity, and on the outer side from capacity plus
                    // power × thermalCoeff, over the flows copied from row 0.
                    values[s].OuterWaterDt = Calculator.CalcDTx(values[s].Capacity + (Int32)(values[s].Power * thermalCoeff), values[s].OuterWaterFlow);
                    // Corrections use a fixed 5-degree reference on both sides, followed by both
                    // glycol coefficients.
                    values[s].Capacity = (Int32)(values[s].Capacity * fcPf_Evap(values[s].InnerWaterDt, 5) * fcPf_Cond(values[s].OuterWaterDt, 5) * outerGlycol.GetCapacityCoefficient() * innerGlycol.GetCapacityCoefficient());
                    values[s].Power = (Int32)(values[s].Power * fcPa_Evap(values[s].InnerWaterDt, 5) * fcPa_Cond(values[s].OuterWaterDt, 5) * outerGlycol.GetPowerCoefficient() * innerGlycol.GetPowerCoefficient());

                    // Reversible heating adds power × thermalCoeff to capacity after the
                    // corrections, so the EER reflects delivered heat.
                    if (mode == OperatingMode.Heating & isWaterReversible)
                    {
                        values[s].Capacity = values[s].Capacity + (Int32)(values[s].Power * thermalCoeff);
                    }

                    values[s].EER = values[s].Capacity / (Double)values[s].Power;
                }
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Runs Calculate with an extra leading row so that targetLoad becomes the second
        /// reference. A copy of row 0 is inserted in front, the original row 0 gets targetLoad, and
        /// later rows are scaled by targetLoad/100. The grid's Loads and CalculationMode are
        /// restored afterwards, and Calculate's result is returned.
        /// </summary>
        public Boolean CalculateWithTargetCapacity(Int32 targetLoad, Int32 targetCapacity, String unitCode, String unitSize, String unitModel, String unitVersion, List<AirToWaterGridRow> values, Int32 nominalCapacity, Int32 nominalPower, Double nominalDt, Double Kcoeff, Double Zfactor, List<pumpData> pumpKit, OperatingMode mode, CalculationRules rule)
        {
            // Calcola il fattore di carico
            var fullLoadPerc = targetLoad / 100.0;
            // Original Loads are saved by index before the grid is altered.
            var load = new Int32[values.Count];

            // copia degli step di caricp
            for (Int32 s = 0; s < values.Count; s++)
            {
                load[s] = values[s].Load;
            }

            // inserisco una riga prima dei dati a piene condizioni
            var tmpDataRow = ObjectExtensions.DeepCopy(values[0]);
            // The inserted deep copy keeps row 0's original Load and becomes the full-load
            // reference. The original row 0 shifts to index 1.
            values.Insert(0, tmpDataRow);

            // imposta carico target a mtà griglia precaricata
            values[1].Load = targetLoad;

            // modifica gli step di carico in base alTarget carico nel primo step
            for (Int32 s = 2; s < values.Count; s++)
            {
                // Later rows become shares of full load: with targetLoad 80, a 50% row becomes 40,
                // with fractions truncated.
                values[s].Load = (Int32)(values[s].Load * fullLoadPerc);
            }
            var previousCalculationMode = CalculationMode;
            // TargetCapacity makes Calculate recompute flow, drops and heads at row 1 for the
            // target load.
            CalculationMode = CalculationModes.TargetCapacity;
            var result = Calculate(unitCode, unitSize, unitModel, unitVersion, values, nominalCapacity, nominalPower, nominalDt, Kcoeff, Zfactor, pumpKit, mode, rule);
            CalculationMode = previousCalculationMode;

            // ripristina la griglia come in origine
            values.RemoveAt(0);

            // Ripristina gradi di carico originali
            for (Int32 s = 0; s < values.Count; s++)
            {
                // After the inserted row is removed, the indices match the saved array again and
                // each row gets its original Load back. Computed fields keep the target-based
                // results.
                values[s].Load = load[s];
            }
            return result;
        }
        /// <summary>
        /// Same wrapping for the water-to-water Calculate, which also passes outerMinTemp and
        /// returns its outerMinError flag.
        /// </summary>
        public Boolean CalculateWithTargetCapacity(Int32 targetLoad, Int32 targetCapacity, String unitCode, String unitSize, String unitModel, String unitVersion, List<WaterToWaterGridRow> values, Int32 nominalCapacity, Int32 nominalPower, Double nominalOuterDt, Double nominalInnerDt, Double outerMinTemp, out Boolean outerMinError, Double outerKcoeff, Double innerKcoeff, Double thermalCoeff, Double Zfactor, List<pumpData> outerPumpKit, List<pumpData> innerPumpKit, Boolean isWaterReversible, OperatingMode mode, CalculationRules rule)
        {
            // Calcola il fattore di carico
            var fullLoadPerc = targetLoad / 100.0;
            var load = new Int32[values.Count];

            // copia degli step di caricp
            for (Int32 s = 0; s < values.Count; s++)
            {
                load[s] = values[s].Load;
            }

            // inserisco una riga prima dei dati a piene condizioni
            var tmpDataRow = ObjectExtensions.DeepCopy(values[0]);
            values.Insert(0, tmpDataRow);

            // imposta carico target a mtà griglia precaricata
            values[1].Load = targetLoad;

            // modifica gli step di carico in base al TargetCapacity nel primo step
            for (Int32 s = 2; s < values.Count; s++)
            {
                values[s].Load = (Int32)(values[s].Load * fullLoadPerc);
            }
            var previousCalculationMode = CalculationMode;
            CalculationMode = CalculationModes.TargetCapacity;
            var result = Calculate(unitCode, unitSize, unitModel, unitVersion, values, nominalCapacity, nominalPower, nominalOuterDt, nominalInnerDt, outerMinTemp, out outerMinError, outerKcoeff, innerKcoeff, thermalCoeff, Zfactor, outerPumpKit, innerPumpKit, isWaterReversible, mode, rule);
            CalculationMode = previousCalculationMode;

            // ripristina la griglia com era in origine
            values.RemoveAt(0);

            // Ripristina gradi di carico originali
            for (Int32 s = 0; s < values.Count; s++)
            {
                values[s].Load = load[s];
            }
            return result;
        }

        /// <summary>
        /// Fills a water-to-water grid in place. Row 0 is the reference: its missing temperatures,
        /// ΔTs and flows are completed from step 0's corrected capacity, and it sets capacity_step,
        /// flows, drops, heads, pump powers and EN14511 increments. Later rows iterate step factors
        /// against their own temperatures until the ΔTs settle, then use the same cycling or
        /// interpolation as the air-to-water path. Any exception returns false.
        /// </summary>
        public Boolean Calculate(String unitCode, String unitSize, String unitModel, String unitVersion, List<WaterToWaterGridRow> values, Int32 nominalCapacity, Int32 nominalPower, Double nominalOuterDt, Double nominalInnerDt, Double outerMinTemp, out Boolean outerMinError, Double outerKcoeff, Double innerKcoeff, Double thermalCoeff, Double Zfactor, List<pumpData> outerPumpKit, List<pumpData> innerPumpKit, Boolean isWaterReversible, OperatingMode mode, CalculationRules rule)
        {
            Double outerWaterFlow = 0.0;
            Double outerDrops = 0.0;
            Double outerHeads = 0.0;
            Double innerWaterFlow = 0.0;
            Double innerAverageTemperature = 0.0;
            Double innerDrops = 0.0;
            Double innerHeads = 0.0;
            Double capacity_step = 0.0;
            Double capacity_incr = 0.0;
            Double power_incr = 0.0;
            Double total_geo_pump_power = 0.0;
            Double total_usr_pump_power = 0.0;

            ExchangersAs outerE;
            ExchangersAs innerE;
            var calculatorMode = (mode == OperatingMode.Cooling) ? Calculator.OperatingMode.Cooling : Calculator.OperatingMode.Heating;

            // The flag is cleared first, so every early return reports no minimum-temperature
            // error.
            outerMinError = false;
            if (values.Count == 0) return false;
            // Row 0 needs at least one outer temperature or ΔT.
            if (values[0].OuterWaterOut == 0.0 && values[0].OuterWaterIn == 0.0 && values[0].OuterWaterDt == 0.0) return false;


            // Outer checks: with a given flow, an entering or leaving temperature must be set;
            // without one, any of the three outer values is enough at this stage.
            if (values[0].OuterWaterFlow > 0)
            {
                if (values[0].OuterWaterIn == 0.0)
                {
                    if (values[0].OuterWaterOut == 0.0)
                    {
                        return false;
                    }
                }
                else
                {
                    if (values[0].OuterWaterIn == 0.0)
                        return false;
                }
            }
            else
            {
                if (values[0].OuterWaterIn == 0)
                {
                    if (values[0].OuterWaterOut == 0.0 && values[0].OuterWaterDt == 0)
                    {
                        return false;
                    }
                }
                else
                {
                    if (values[0].OuterWaterIn == 0.0 && values[0].OuterWaterDt == 0)
                        return false;
                }
            }

            // Inner checks: with a given flow, the leaving temperature is required; without one, a
            // leaving temperature or a ΔT must be set.
            if (values[0].InnerWaterFlow > 0)
            {
                if (values[0].InnerWaterOut == 0.0)
                {
                    return false;
                }
            }
            else
            {
                if (values[0].InnerWaterOut == 0.0 && values[0].InnerWaterDt == 0.0)
                {
                    return false;
                }
            }
            if (values[0].InnerWaterIn == 0.0 && values[0].InnerWaterOut == 0.0 && values[0].InnerWaterDt == 0.0) return false;

            // Verifica se è possibile effettuare i calcoli di carico parziale
            if (!CanPartload(unitCode, unitSize, unitModel, unitVersion, (isWaterReversible) ? OperatingMode.Cooling : mode)) return false;

            // Recupera le polinomiali dell'unità
            if (!LoadPolynomials(unitCode, unitSize, unitModel, unitVersion, out DataTable polynomial, out Int32 steps, (isWaterReversible) ? OperatingMode.Cooling : mode)) return false;

            // Without a rating rule the Zfactor is forced to 1.
            if (rule == CalculationRules.none)
                Zfactor = 1;

            var outerCapacity = new Double[steps];
            var outerPower = new Double[steps];
            var load = new Double[steps];

            if (outerPumpKit == null) outerPumpKit = new List<pumpData>();
            if (innerPumpKit == null) innerPumpKit = new List<pumpData>();
            // Zero nominal ΔTs default to 5 for the correction factors and for CalcDTx.
            if (nominalOuterDt == 0.0) nominalOuterDt = 5.0;
            if (nominalInnerDt == 0.0) nominalInnerDt = 5.0;

            var outerGlycol = new glycolData();
            var innerGlycol = new glycolData();

            // Exchanger roles as in Calculate4AHRI. Cooling or reversible puts the outer circuit
            // on the condenser; otherwise it is the evaporator.
            if ((mode == OperatingMode.Cooling) | isWaterReversible)
            {
                outerE = ExchangersAs.Condenser;
                innerE = ExchangersAs.Evaporator;
                outerGlycol.OperatingMode = Calculator.OperatingMode.Heating;
                innerGlycol.OperatingMode = Calculator.OperatingMode.Cooling;
            }
            else
            {
                outerE = ExchangersAs.Evaporator;
                innerE = ExchangersAs.Condenser;
                outerGlycol.OperatingMode = Calculator.OperatingMode.Cooling;
                innerGlycol.OperatingMode = Calculator.OperatingMode.Heating;
            }

            // Glycol settings for both circuits come from row 0 and serve every row.
            outerGlycol.Glycol = values[0].OuterGlycolType;
            outerGlycol.GlycolPercentage = values[0].OuterGlycol;
            innerGlycol.Glycol = values[0].InnerGlycolType;
            innerGlycol.GlycolPercentage = values[0].InnerGlycol;

            try
            {
                for (Int32 i = 0; i < values.Count; i++)
                {
                    Int32 to = 0;
                    Int32 from = 0;

                    double[] outerCapacityFactor = null;
                    double[] outerPowerFactor = null;
                    // The load percentage becomes a fraction, so 100 becomes 1.0.
                    var arrayload = values[i].Load / 100.0;
                    if (i == 0)
                    {
                        // consente il calcolo a pieno carico anche se viene indicato un diverso salto termico
                        if (values[0].OuterWaterOut == 0.0) values[0].OuterWaterOut = values[0].OuterWaterIn + values[0].OuterWaterDt * ((outerE == ExchangersAs.Condenser) ? 1.0 : -1.0);

                        // Row 0 reference: factors at row 0's leaving temperatures, with fouling
                        // on both exchangers applied to step 0 only.
                        CalculateCoefficients(values[0].OuterWaterOut, values[0].InnerWaterOut, polynomial, steps, out outerCapacityFactor, out outerPowerFactor, (isWaterReversible) ? OperatingMode.Cooling : mode);
                        var outerFoulingFactor = (outerE == ExchangersAs.Condenser) ? CalculateCondenserFoulingFactor(values[0].OuterFouling) : CalculateEvaporatorFoulingFactor(values[0].OuterFouling);
                        var innerFoulingFactor = (innerE == ExchangersAs.Condenser) ? CalculateCondenserFoulingFactor(values[0].InnerFouling) : CalculateEvaporatorFoulingFactor(values[0].InnerFouling);
                        outerCapacity[0] = outerCapacityFactor[0] * nominalCapacity * outerFoulingFactor.Item1 * innerFoulingFactor.Item1;
                        outerPower[0] = outerPowerFactor[0] * nominalPower * outerFoulingFactor.Item2 * innerFoulingFactor.Item2;

                        if (hasOptionalXP10)
                        {
                            if (mode == OperatingMode.Heating)
                                outerCapacity[0] = outerCapacity[0] + outerPower[0] * 0.05;

                            outerPower[0] = outerPower[0] * 1.05;
                        }

                        // When the outer flow is given, a missing ΔT is derived with CalcDTx from
                        // the outer heat and the flow. The outer heat is capacity plus or minus
                        // power × thermalCoeff, depending on the exchanger. A missing entering
                        // temperature is then rebuilt from the leaving temperature and ΔT.
                        if (values[0].OuterWaterFlow > 0)
                        {
                            if (outerE == ExchangersAs.Condenser)
                            {
                                if (values[0].OuterWaterIn == 0.0)
                                {
                                    if (values[0].OuterWaterDt == 0.0)
                                    {
                                        values[0].OuterWaterDt = Calculator.CalcDTx((int)(outerCapacity[0] + outerPower[0] * thermalCoeff), values[0].OuterWaterFlow, values[0].OuterWaterOut, nominalOuterDt, values[0].OuterGlycol, values[0].OuterGlycolType, outerE, true);
                                    }
                                    values[0].OuterWaterIn = values[0].OuterWaterOut - values[0].OuterWaterDt;
                                }
                                else
                                {
                                    if (values[0].OuterWaterDt == 0.0)
                                    {
                                        values[0].OuterWaterDt = Calculator.CalcDTx((int)(outerCapacity[0] + outerPower[0] * thermalCoeff), values[0].OuterWaterFlow, values[0].OuterWaterIn, nominalOuterDt, values[0].OuterGlycol, values[0].OuterGlycolType, outerE, false);
                                    }
                                }
                            }
                            else
                            {
                                if (values[0].OuterWaterIn == 0.0)
                                {
                                    if (values[0].OuterWaterDt == 0.0)
                                    {
                                        values[0].OuterWaterDt = Calculator.CalcDTx((int)(outerCapacity[0] - outerPower[0] * thermalCoeff), values[0].OuterWaterFlow, values[0].OuterWaterOut, nominalOuterDt, values[0].OuterGlycol, values[0].OuterGlycolType, outerE, true);
                                    }
                                    values[0].OuterWaterIn = values[0].OuterWaterOut + values[0].OuterWaterDt;
                                }
                                else
                                {
                                    if (values[0].OuterWaterDt == 0.0)
                                    {
                                        values[0].OuterWaterDt = Calculator.CalcDTx((int)(outerCapacity[0] - outerPower[0] * thermalCoeff), values[0].OuterWaterFlow, values[0].OuterWaterIn, nominalOuterDt, values[0].OuterGlycol, values[0].OuterGlycolType, outerE, false);
                                    }
                                }
                            }

                            var averageWaterTemp = Calculator.AverageWaterTemperature(values[0].OuterWaterIn, values[0].OuterWaterDt, outerE, false);
                            // Divides out the glycol flow coefficient, so the correction below
                            // gives back the given flow.
                            outerWaterFlow = values[0].OuterWaterFlow / outerGlycol.GetFlowCoefficient(averageWaterTemp);
                        }
                        else
                        {
                            // With no outer flow, the flow comes from the outer heat at the given
                            // ΔT.
                            if (outerE == ExchangersAs.Condenser)
                            {
                                if (values[0].OuterWaterIn == 0.0)
                                {
                                    values[0].OuterWaterIn = values[0].OuterWaterOut - values[0].OuterWaterDt;
                                    var averageWaterTemp = Calculator.AverageWaterTemperature(values[0].OuterWaterIn, values[0].OuterWaterDt, outerE, false);
                                    outerWaterFlow = Calculator.CalcQx((int)(outerCapacity[0] + outerPower[0] * thermalCoeff), values[0].OuterWaterDt, averageWaterTemp);
                                }
                                else
                                {
                                    var averageWaterTemp = Calculator.AverageWaterTemperature(values[0].OuterWaterIn, values[0].OuterWaterDt, outerE, false);
                                    outerWaterFlow = Calculator.CalcQx((int)(outerCapacity[0] + outerPower[0] * thermalCoeff), values[0].OuterWaterDt, averageWaterTemp);
                                }
                            }
                            else
                            {
                                if (values[0].OuterWaterIn == 0.0)
                                {
                                    values[0].OuterWaterIn = values[0].OuterWaterOut + values[0].OuterWaterDt;
                                    var averageWaterTemp = Calculator.AverageWaterTemperature(values[0].OuterWaterIn, values[0].OuterWaterDt, outerE, false);
                                    outerWaterFlow = Calculator.CalcQx((int)(outerCapacity[0] - outerPower[0] * thermalCoeff), values[0].OuterWaterDt, averageWaterTemp);
                                }
                                else
                                {
                                    var averageWaterTemp = Calculator.AverageWaterTemperature(values[0].OuterWaterIn, values[0].OuterWaterDt, outerE, false);
                                    outerWaterFlow = Calculator.CalcQx((int)(outerCapacity[0] - outerPower[0] * thermalCoeff), values[0].OuterWaterDt, averageWaterTemp);
                                }
                            }
                        }

                        // Outer drops use the plain-water flow and the outer exchanger's mode; the
                        // glycol corrections follow.
                        outerDrops = Calculator.CalcDPx((Int32)outerWaterFlow, outerKcoeff, Calculator.AverageWaterTemperature(values[0].OuterWaterIn, values[0].OuterWaterDt, outerE, false), (outerE == ExchangersAs.Condenser) ? Calculator.OperatingMode.Heating : Calculator.OperatingMode.Cooling);
                        // correzioni per la presenza del glicole
                        var outerAverageTemp = Calculator.AverageWaterTemperature(values[0].OuterWaterIn, values[0].OuterWaterDt, outerE, false);
                        outerDrops = outerDrops * outerGlycol.GetDropsCoefficient(outerAverageTemp);
                        // correzione per i parametri di funzionamento
                        outerWaterFlow = outerWaterFlow * outerGlycol.GetFlowCoefficient(outerAverageTemp);

                        // A flow computed here is written back to row 0 only when the user gave
                        // none.
                        if (values[0].OuterWaterFlow == 0) values[0].OuterWaterFlow = (Int32)outerWaterFlow;

                        if (outerPumpKit.Count == 0)
                        {
                            outerHeads = 0.0;
                        }
                        else
                        {
                            Calculator.Calculate_PlumbingKit(outerPumpKit, out outerHeads, out Double l1, (Int32)outerWaterFlow, values[0].OuterWaterIn, outerGlycol.Glycol, outerGlycol.GlycolPercentage, eCalcWhere.None);
                            // Outer kit power is summed once here and added to every row at the
                            // end.
                            outerPumpKit.ForEach(p => { total_geo_pump_power = total_geo_pump_power + p.AbsorbedPower; });
                            // includo le perdite di carico nella prevalenza
                            outerHeads = outerHeads - outerDrops;
                            if (outerHeads < 0) outerHeads = 1;
                        }

                        // Inner side: a given flow yields a ΔT from step 0's capacity if none was
                        // set; otherwise the flow comes from that capacity and the ΔT.
                        if (values[0].InnerWaterFlow > 0)
                        {
                            if (values[0].InnerWaterDt == 0.0)
                            {
                                values[0].InnerWaterDt = Calculator.CalcDTx((int)outerCapacity[0], values[0].InnerWaterFlow, values[0].InnerWaterOut, nominalInnerDt, values[0].InnerGlycol, values[0].InnerGlycolType, innerE, true);
                            }
                            innerAverageTemperature = Calculator.AverageWaterTemperature(values[i].InnerWaterOut, values[0].InnerWaterDt, innerE, true);
                            innerWaterFlow = values[0].InnerWaterFlow / innerGlycol.GetFlowCoefficient(innerAverageTemperature);
                        }
                        else
                        {
                            innerAverageTemperature = Calculator.AverageWaterTemperature(values[i].InnerWaterOut, values[0].InnerWaterDt, innerE, true);
                            innerWaterFlow = Calculator.CalcQx((int)outerCapacity[0], values[0].InnerWaterDt, innerAverageTemperature);
                        }

                        // A missing inner entering temperature is leaving − ΔT on a condenser and
                        // leaving + ΔT on an evaporator, for example 7 + 5 = 12 for chilled water.
                        if (values[0].InnerWaterIn == 0.0)
                        {
                            if (innerE == ExchangersAs.Condenser)
                            {
                                values[0].InnerWaterIn = values[0].InnerWaterOut - values[0].InnerWaterDt;
                            }
                            else
                            {
                                values[0].InnerWaterIn = values[0].InnerWaterOut + values[0].InnerWaterDt;
                            }
                        }
                        innerDrops = Calculator.CalcDPx((Int32)innerWaterFlow, innerKcoeff, innerAverageTemperature, (innerE == ExchangersAs.Condenser) ? Calculator.OperatingMode.Heating : Calculator.OperatingMode.Cooling);
                        // correzioni per la presenza del glicole
                        innerDrops = innerDrops * innerGlycol.GetDropsCoefficient(innerAverageTemperature);
                        // correzione per i parametri di funzionamento
                        innerWaterFlow = innerWaterFlow * innerGlycol.GetFlowCoefficient(innerAverageTemperature);
                        if (values[0].InnerWaterFlow == 0) values[0].InnerWaterFlow = (Int32)innerWaterFlow;

                        if (innerPumpKit.Count == 0)
                        {
                            innerHeads = 0.0;
                        }
                        else
                        {
                            Calculator.Calculate_PlumbingKit(innerPumpKit, out innerHeads, out Double l1, (Int32)innerWaterFlow, values[0].InnerWaterIn, innerGlycol.Glycol, innerGlycol.GlycolPercentage, eCalcWhere.None);
                            innerPumpKit.ForEach(p => { total_usr_pump_power = total_usr_pump_power + p.AbsorbedPower; });
                            // includo le perdite di carico nella prevalenza
                            innerHeads = innerHeads - innerDrops;
                            if (innerHeads < 0) innerHeads = 1;
                        }

                        // ΔT correction factors for row 0's actual versus nominal ΔTs are chosen
                        // by whether the unit is reversible, then both glycol coefficients are
                        // applied. capacity_step takes the result as the full-load reference.
                        if (isWaterReversible)
                        {
                            outerCapacity[0] = outerCapacity[0] * fcPf_Cond(values[0].OuterWaterDt, nominalOuterDt) * fcPf_Evap(values[0].InnerWaterDt, nominalInnerDt);
                            outerPower[0] = outerPower[0] * fcPa_Cond(values[0].OuterWaterDt, nominalOuterDt) * fcPa_Evap(values[0].InnerWaterDt, nominalInnerDt);
                        }
                        else
                        {
                            outerCapacity[0] = outerCapacity[0] * fcPf_Evap(values[0].OuterWaterDt, nominalOuterDt) * fcPf_Cond(values[0].InnerWaterDt, nominalInnerDt);
                            outerPower[0] = outerPower[0] * fcPa_Evap(values[0].OuterWaterDt, nominalOuterDt) * fcPa_Cond(values[0].InnerWaterDt, nominalInnerDt);
                        }

                        outerCapacity[0] = outerCapacity[0] * outerGlycol.GetCapacityCoefficient() * innerGlycol.GetCapacityCoefficient();
                        outerPower[0] = outerPower[0] * outerGlycol.GetPowerCoefficient() * innerGlycol.GetPowerCoefficient();
                        capacity_step = outerCapacity[0];

                        if (rule != CalculationRules.none)
                        {
                            Double enCapacity = outerCapacity[0];
                            Double enPower = outerPower[0];

                            // Reversible heating hands EN14511 the delivered heat and swaps the
                            // circuit order of flows, drops, heads and kits. The capacity
                            // increment is taken against that same delivered heat.
                            if (isWaterReversible & mode == OperatingMode.Heating)
                            {
                                enCapacity = outerCapacity[0] + outerPower[0] * thermalCoeff;
                                Calculator.CalculateEN14511(ref enCapacity, ref enPower, innerWaterFlow, innerDrops, innerHeads, outerWaterFlow, outerDrops, outerHeads, innerPumpKit, outerPumpKit, calculatorMode, rule);
                                capacity_incr = enCapacity - (outerCapacity[0] + outerPower[0] * thermalCoeff);
                            }
                            else
                            {
                                Calculator.CalculateEN14511(ref enCapacity, ref enPower, outerWaterFlow, outerDrops, outerHeads, innerWaterFlow, innerDrops, innerHeads, outerPumpKit, innerPumpKit, calculatorMode, rule);
                                capacity_incr = enCapacity - outerCapacity[0];
                            }

                            // Both pump powers are subtracted because the final loop adds them
                            // separately.
                            power_incr = enPower - outerPower[0] - total_geo_pump_power - total_usr_pump_power;
                        }

                        // Calcola il fattore di carico
                        load[0] = Round(((outerCapacityFactor[0] * nominalCapacity) / (outerCapacityFactor[0] * nominalCapacity)), 2);

                    }
                    else
                    {
                        // In TargetCapacity mode, row 1 recomputes inner flow, drops and heads for
                        // capacity_step times its load. The outer values stay at row 0's.
                        if ((i == 1) && (CalculationMode == CalculationModes.TargetCapacity)) // improve gestione tabelle con target su STEP
                        {
                            innerAverageTemperature = Calculator.AverageWaterTemperature(values[i].InnerWaterOut, values[i].InnerWaterDt, innerE, true);
                            innerWaterFlow = Calculator.CalcQx((int)(capacity_step * arrayload), values[i].InnerWaterDt, innerAverageTemperature);
                            innerDrops = Calculator.CalcDPx((Int32)innerWaterFlow, innerKcoeff, Calculator.AverageWaterTemperature(values[i].InnerWaterOut, values[i].InnerWaterDt, innerE, true), (innerE == ExchangersAs.Condenser) ? Calculator.OperatingMode.Heating : Calculator.OperatingMode.Cooling);
                            // correzioni per la presenza del glicole
                            var innerAverageTemp = Calculator.AverageWaterTemperature(values[i].InnerWaterOut, values[i].InnerWaterDt, innerE, true);
                            innerDrops = innerDrops * innerGlycol.GetDropsCoefficient(innerAverageTemp);
                            // correzione per i parametri di funzionamento
                            innerWaterFlow = innerWaterFlow * innerGlycol.GetFlowCoefficient(innerAverageTemp);
                            if (innerPumpKit.Count == 0)
                            {
                                innerHeads = 0.0;
                            }
                            else
                            {
                                // Heads are evaluated at row 0's inner entering temperature.
                                Calculator.Calculate_PlumbingKit(innerPumpKit, out innerHeads, out Double l1, (Int32)innerWaterFlow, values[0].InnerWaterIn, innerGlycol.Glycol, innerGlycol.GlycolPercentage, eCalcWhere.None);
                                innerHeads = innerHeads - innerDrops;
                                if (innerHeads < 0) innerHeads = 1;
                            }
                        }
                        else
                        {
                            // Per-step ΔTs from the previous pass feed the next pass's
                            // temperatures and correction factors.
                            var previousOuterWaterDt = new Double[steps];
                            var previousInnerWaterDt = new Double[steps];

                            Double outerAverageTemp;
                            Double innerAverageTemp;
                            Boolean isOuterSet;
                            Boolean isInnerSet;

                            if (mode == OperatingMode.Cooling)
                            {
                                // In cooling, the outer side counts as set when OuterWaterIn is 0,
                                // meaning a leaving temperature was given. The inner leaving
                                // temperature is always taken as set.
                                isOuterSet = ((values[i].OuterWaterIn == 0.0) ? true : false);
                                isInnerSet = true; // impostata sempre la portata dell'acqua refrigerata

                                // A set side uses its leaving temperature. Otherwise the leaving
                                // temperature is estimated from entering ± ΔT and refined in later
                                // passes.
                                outerAverageTemp = ((isOuterSet) ? values[i].OuterWaterOut : values[i].OuterWaterIn + values[i].OuterWaterDt);
                                innerAverageTemp = ((isInnerSet) ? values[i].InnerWaterOut : values[i].InnerWaterIn - values[i].InnerWaterDt);
                            }
                            else
                            {
                                // In heating, each side counts as set when its leaving temperature
                                // is non-zero.
                                isOuterSet = (values[i].OuterWaterOut == 0.0) ? false : true;
                                isInnerSet = (values[i].InnerWaterOut == 0.0) ? false : true; // impostata sempre la portata dell'acqua refrigerata
                                if (isWaterReversible)
                                {
                                    outerAverageTemp = ((isOuterSet) ? values[i].OuterWaterOut : values[i].OuterWaterIn + values[i].OuterWaterDt);
                                    innerAverageTemp = ((isInnerSet) ? values[i].InnerWaterOut : values[i].InnerWaterIn - values[i].InnerWaterDt);
                                }
                                else
                                {
                                    outerAverageTemp = ((isOuterSet) ? values[i].OuterWaterOut : values[i].OuterWaterIn - values[i].OuterWaterDt);
                                    innerAverageTemp = ((isInnerSet) ? values[i].InnerWaterOut : values[i].InnerWaterIn + values[i].InnerWaterDt);
                                }
                            }

                            // Upper limit for the outer leaving temperature: the highest
                            // branch_max among step-0 capacity branches, read by sorting the view
                            // in descending order.
                            polynomial.DefaultView.RowFilter = "type = 'capacity' AND step = 0";
                            polynomial.DefaultView.Sort = "branch_max DESC";
                            var hightLimitTemp = Convert.ToDouble(polynomial.DefaultView[0]["branch_max"]);
                            var waterTemp = new double[2];
                            var caps = new double[2];

                            if (mode == OperatingMode.Cooling)
                            {
                                // One pass when the outer leaving temperature is known; otherwise
                                // 14 passes, each using the ΔTs of the previous one.
                                for (int c = 0; c < ((isOuterSet == true) ? 1 : 14); c++)
                                {
                                    for (Int32 s = 0; s < steps; s++)
                                    {
                                        if (c > 0)
                                        {
                                            outerAverageTemp = ((isOuterSet) ? values[i].OuterWaterOut : values[i].OuterWaterIn + previousOuterWaterDt[s]);
                                            innerAverageTemp = ((isInnerSet) ? values[i].InnerWaterOut : values[i].InnerWaterIn - previousInnerWaterDt[s]);
                                        }

                                        // Coefficients are recomputed for all steps inside each
                                        // step's pass, but only entry s of the result is used.
                                        CalculateCoefficients(outerAverageTemp, innerAverageTemp, polynomial, steps, out outerCapacityFactor, out outerPowerFactor, (isWaterReversible) ? OperatingMode.Cooling : mode);
                                        var outerFoulingFactor = (outerE == ExchangersAs.Condenser) ? CalculateCondenserFoulingFactor(values[i].OuterFouling) : CalculateEvaporatorFoulingFactor(values[i].OuterFouling);
                                        var innerFoulingFactor = (innerE == ExchangersAs.Condenser) ? CalculateCondenserFoulingFactor(values[i].InnerFouling) : CalculateEvaporatorFoulingFactor(values[i].InnerFouling);
                                        outerCapacity[s] = outerCapacityFactor[s] * nominalCapacity * outerFoulingFactor.Item1 * innerFoulingFactor.Item1 * outerGlycol.GetCapacityCoefficient() * innerGlycol.GetCapacityCoefficient();
                                        outerPower[s] = outerPowerFactor[s] * nominalPower * outerFoulingFactor.Item2 * innerFoulingFactor.Item2 * outerGlycol.GetPowerCoefficient() * innerGlycol.GetPowerCoefficient();

                                        if (hasOptionalXP10)
                                        {
                                            if (mode == OperatingMode.Heating)
                                                outerCapacity[s] = outerCapacity[s] + outerPower[s] * 0.05;

                                            outerPower[s] = outerPower[s] * 1.05;
                                        }

                                        // From the second pass on, each step is corrected for the
                                        // ΔTs it produced in the previous pass.
                                        if ((previousInnerWaterDt[s] != 0.0) && (previousOuterWaterDt[s] != 0.0) && (c > 0))
                                        {
                                            outerCapacity[s] = outerCapacity[s] * fcPf_Evap(previousInnerWaterDt[s], nominalInnerDt) * fcPf_Cond(previousOuterWaterDt[s], nominalOuterDt);
                                            outerPower[s] = outerPower[s] * fcPa_Evap(previousInnerWaterDt[s], nominalInnerDt) * fcPa_Cond(previousOuterWaterDt[s], nominalOuterDt);
                                        }

                                        // New ΔTs: a set side keeps row 0's ΔT, and an unset one
                                        // is derived with CalcDTx from the step's heat and the
                                        // reference flow.
                                        previousInnerWaterDt[s] = (isInnerSet) ? values[0].InnerWaterDt : Calculator.CalcDTx((Int32)outerCapacity[s], (Int32)innerWaterFlow, innerAverageTemp, nominalInnerDt, values[i].InnerGlycol, values[i].InnerGlycolType, ExchangersAs.Evaporator, true);
                                        previousOuterWaterDt[s] = (isOuterSet) ? values[0].OuterWaterDt : Calculator.CalcDTx((Int32)(outerCapacity[s] + outerPower[s] * thermalCoeff), (Int32)outerWaterFlow, outerAverageTemp, nominalOuterDt, values[i].OuterGlycol, values[i].OuterGlycolType, ExchangersAs.Condenser, true);


                                        if (!isOuterSet)
                                        {
                                            // waterTemp and caps keep the last step's capacity and
                                            // power from the two latest passes, indexed by pass
                                            // parity. After 14 passes, slot 0 holds pass 12 and
                                            // slot 1 holds pass 13.
                                            waterTemp[c % 2] = outerCapacity[s];
                                            caps[c % 2] = outerPower[s];
                                        }

                                        // Calcola il fattore di carico
                                        load[s] = Round(((outerCapacityFactor[s] * nominalCapacity) / (outerCapacityFactor[0] * nominalCapacity)), 2);
                                    }
                                }
                                // The iteration is accepted when both values moved by at most 0.1%
                                // between the last two passes; for example, 100.05 against 100.00
                                // passes. Otherwise the throw ends the calculation with false.
                                if (!isOuterSet)
                                {
                                    //  Comparison to verify that variation is less than 0.1%
                                    if (Abs((waterTemp[0] - waterTemp[1]) / waterTemp[1]) > 0.001 || Abs((caps[0] - caps[1]) / caps[1]) > 0.001) throw new Exception("");
                                }
                                // The outer leaving temperature, given or estimated as entering
                                // plus the last step's ΔT, must not exceed the highest branch.
                                // Beyond it the calculation returns false.
                                if (isOuterSet)
                                {
                                    if (values[i].OuterWaterOut > hightLimitTemp) throw new Exception("");
                                }
                                else if (mode == OperatingMode.Cooling | isWaterReversible)
                                {
                                    if (values[i].OuterWaterIn + previousOuterWaterDt[steps - 1] > hightLimitTemp) throw new Exception("");
                                }
                                else
                                {
                                    if (values[i].OuterWaterIn - previousOuterWaterDt[steps - 1] > hightLimitTemp) throw new Exception("");
                                }
                            }
                            else
                            {
                                // Heating iterates on the inner side instead: up to 14 passes when
                                // the inner leaving temperature is unknown, with signs set by
                                // reversibility. Only this side's convergence is checked, and no
                                // upper limit applies.
                                for (int c = 0; c < ((isInnerSet == true) ? 1 : 14); c++)
                                {
                                    for (Int32 s = 0; s < steps; s++)
                                    {
                                        if (c > 0)
                                        {
                                            if (isWaterReversible)
                                            {
                                                outerAverageTemp = ((isOuterSet) ? values[i].OuterWaterOut : values[i].OuterWaterIn + previousOuterWaterDt[s]);
                                                innerAverageTemp = ((isInnerSet) ? values[i].InnerWaterOut : values[i].InnerWaterIn - previousInnerWaterDt[s]);
                                            }
                                            else
                                            {
                                                outerAverageTemp = ((isOuterSet) ? values[i].OuterWaterOut : values[i].OuterWaterIn - previousOuterWaterDt[s]);
                                                innerAverageTemp = ((isInnerSet) ? values[i].InnerWaterOut : values[i].InnerWaterIn + previousInnerWaterDt[s]);
                                            }
                                        }

                                        CalculateCoefficients(outerAverageTemp, innerAverageTemp, polynomial, steps, out outerCapacityFactor, out outerPowerFactor, (isWaterReversible) ? OperatingMode.Cooling : mode);
                                        var outerFoulingFactor = (outerE == ExchangersAs.Condenser) ? CalculateCondenserFoulingFactor(values[i].OuterFouling) : CalculateEvaporatorFoulingFactor(values[i].OuterFouling);
                                        var innerFoulingFactor = (innerE == ExchangersAs.Condenser) ? CalculateCondenserFoulingFactor(values[i].InnerFouling) : CalculateEvaporatorFoulingFactor(values[i].InnerFouling);
                                        outerCapacity[s] = outerCapacityFactor[s] * nominalCapacity * outerFoulingFactor.Item1 * innerFoulingFactor.Item1 * outerGlycol.GetCapacityCoefficient() * innerGlycol.GetCapacityCoefficient();
                                        outerPower[s] = outerPowerFactor[s] * nominalPower * outerFoulingFactor.Item2 * innerFoulingFactor.Item2 * outerGlycol.GetPowerCoefficient() * innerGlycol.GetPowerCoefficient();

                                        if (hasOptionalXP10)
                                        {
                                            if (mode == OperatingMode.Heating)
                                                outerCapacity[s] = outerCapacity[s] + outerPower[s] * 0.05;

                                            outerPower[s] = outerPower[s] * 1.05;
                                        }

                                        // Reversible units pair the inner ΔT with the evaporator
                                        // factors and the outer with the condenser factors; the
                                        // other branch pairs them the opposite way.
                                        if (isWaterReversible)
                                        {
                                            if ((previousInnerWaterDt[s] != 0.0) && (previousOuterWaterDt[s] != 0.0) && (c > 0))
                                            {
                                                outerCapacity[s] = outerCapacity[s] * fcPf_Evap(previousInnerWaterDt[s], nominalInnerDt) * fcPf_Cond(previousOuterWaterDt[s], nominalOuterDt);
                                                outerPower[s] = outerPower[s] * fcPa_Evap(previousInnerWaterDt[s], nominalInnerDt) * fcPa_Cond(previousOuterWaterDt[s], nominalOuterDt);
                                            }

                                            previousInnerWaterDt[s] = (isInnerSet) ? values[0].InnerWaterDt : Calculator.CalcDTx((Int32)outerCapacity[s], (Int32)innerWaterFlow, innerAverageTemp, nominalInnerDt, values[i].InnerGlycol, values[i].InnerGlycolType, ExchangersAs.Evaporator, true);
                                            previousOuterWaterDt[s] = (isOuterSet) ? values[0].OuterWaterDt : Calculator.CalcDTx((Int32)(outerCapacity[s] + outerPower[s] * thermalCoeff), (Int32)outerWaterFlow, outerAverageTemp, nominalOuterDt, values[i].OuterGlycol, values[i].OuterGlycolType, ExchangersAs.Condenser, true);
                                        }
                                        else
                                        {
                                            if ((previousInnerWaterDt[s] != 0.0) && (previousOuterWaterDt[s] != 0.0) && (c > 0))
                                            {
                                                outerCapacity[s] = outerCapacity[s] * fcPf_Evap(previousOuterWaterDt[s], nominalOuterDt) * fcPf_Cond(previousInnerWaterDt[s], nominalInnerDt);
                                                outerPower[s] = outerPower[s] * fcPa_Evap(previousOuterWaterDt[s], nominalOuterDt) * fcPa_Cond(previousInnerWaterDt[s], nominalInnerDt);
                                            }

                                            previousInnerWaterDt[s] = (isInnerSet) ? values[0].InnerWaterDt : Calculator.CalcDTx((Int32)outerCapacity[s], (Int32)innerWaterFlow, innerAverageTemp, nominalInnerDt, values[i].InnerGlycol, values[i].InnerGlycolType, ExchangersAs.Condenser, true);
                                            previousOuterWaterDt[s] = (isOuterSet) ? values[0].OuterWaterDt : Calculator.CalcDTx((Int32)(outerCapacity[s] - outerPower[s] * thermalCoeff), (Int32)outerWaterFlow, outerAverageTemp, nominalOuterDt, values[i].OuterGlycol, values[i].OuterGlycolType, ExchangersAs.Evaporator, true);

                                        }

                                        if (!isInnerSet)
                                        {
                                            waterTemp[c % 2] = outerCapacity[s];
                                            caps[c % 2] = outerPower[s];
                                        }
                                        // Calcola il fattore di carico
                                        load[s] = Round(((outerCapacityFactor[s] * nominalCapacity) / (outerCapacityFactor[0] * nominalCapacity)), 2);
                                    }
                                }
                                if (!isInnerSet)
                                {
                                    //  Comparison to verify that variation is less than 0.1%
                                    if (Abs((waterTemp[0] - waterTemp[1]) / waterTemp[1]) > 0.001 || Abs((caps[0] - caps[1]) / caps[1]) > 0.001) throw new Exception("");
                                }
                            }
                        }
                    }


                    // From here every row, including row 0, is placed between steps. capacity_step
                    // is row 0's corrected step-0 capacity.
                    var loadCapacity = capacity_step * arrayload;
                    var lastStepCapacity = outerCapacity[steps - 1];

                    // Same cycling test as the air-to-water path, using the last step's capacity
                    // and load ratio.
                    var cycling = ((loadCapacity < lastStepCapacity) || (arrayload < load[steps - 1]));

                    // ricerca il valore di capacità di unità che si avvicina se più alto al valore di capacità

                    for (Int32 s = 1; s < outerCapacity.Length; s++)
                    {
                        to = s - 1;
                        from = s;
                        if (loadCapacity > outerCapacity[s]) break;
                    }

                    Double loadEfficiency = 0.0;
                    if (cycling)
                    {

                        // Same cycling formula, with capacity_step as the reference.
                        loadEfficiency = (outerCapacity[from] / outerPower[from]) * ((arrayload * (capacity_step / outerCapacity[from])) / (0.9 * (arrayload * (capacity_step / outerCapacity[from])) + (1 - 0.9)));
                    }
                    else
                    {
                        // Same linear interpolation of power between the bracketing steps.
                        loadEfficiency = arrayload * capacity_step / (((outerPower[to] - outerPower[from]) * arrayload + outerPower[from] * (outerCapacity[to] / capacity_step) - outerPower[to] * (outerCapacity[from] / capacity_step)) / ((outerCapacity[to] / capacity_step) - (outerCapacity[from] / capacity_step)));
                    }
                    var loadPower = (loadCapacity / loadEfficiency);

                    // For reversible heating, the reported capacity switches to delivered heat
                    // after loadPower has been fixed, so power stays based on the cooling-side
                    // capacity.
                    if (mode == OperatingMode.Heating & isWaterReversible) loadCapacity = (outerCapacity[0] + outerPower[0] * thermalCoeff) * arrayload;


                    //aggiorna la riga Aldenex con le capacità in base a carico richiesto
                    if (values[i].Load == 100)
                    {
                        // Full-load rows keep these values. The other rows take Zfactor on
                        // capacity and its inverse on power, which multiplies their EER by Zfactor
                        // squared.
                        values[i].Capacity = (Int32)loadCapacity;
                        values[i].Power = (Int32)loadPower;
                    }
                    else
                    {
                        values[i].Capacity = (Int32)(loadCapacity * Zfactor);
                        values[i].Power = (Int32)(loadPower / Zfactor);
                    }

                    values[i].EER = values[i].Capacity / (Double)values[i].Power;
                    values[i].Cycling = cycling;
                    // Outer flow, drops and heads on every row are the row 0 reference values.
                    values[i].OuterWaterFlow = (Int32)outerWaterFlow;
                    values[i].OuterDrops = outerDrops;
                    values[i].OuterHeads = outerHeads;

                    // se richiesto e possibile trovare la nuova portata invernale
                    if ((CalculationMode == CalculationModes.WaterStep))
                    {
                        // WaterStep: each row's inner flow carries its own capacity at its own
                        // inner ΔT.
                        innerAverageTemperature = Calculator.AverageWaterTemperature(values[i].InnerWaterOut, values[i].InnerWaterDt, innerE, true);
                        values[i].InnerWaterFlow = Calculator.CalcQx(values[i].Capacity, values[i].InnerWaterDt, innerAverageTemperature);
                        values[i].InnerDrops = Calculator.CalcDPx((Int32)values[i].InnerWaterFlow, innerKcoeff, Calculator.AverageWaterTemperature(values[i].InnerWaterOut, values[i].InnerWaterDt, innerE, true), (innerE == ExchangersAs.Condenser) ? Calculator.OperatingMode.Heating : Calculator.OperatingMode.Cooling);
                        // correzioni per la presenza del glicole
                        var innerAverageTemp = Calculator.AverageWaterTemperature(values[i].InnerWaterOut, values[i].InnerWaterDt, innerE, true);
                        values[i].InnerDrops = values[i].InnerDrops * innerGlycol.GetDropsCoefficient(innerAverageTemp);
                        // correzione per i parametri di funzionamento
                        values[i].InnerWaterFlow = (Int32)(values[i].InnerWaterFlow * innerGlycol.GetFlowCoefficient(innerAverageTemp));


                        if (innerPumpKit.Count == 0)
                        {
                            values[i].InnerHeads = 0.0;
                        }
                        else
                        {
                            Calculator.Calculate_PlumbingKit(innerPumpKit, out values[i].InnerHeads, out Double l1, values[i].InnerWaterFlow, values[0].InnerWaterIn, innerGlycol.Glycol, innerGlycol.GlycolPercentage, eCalcWhere.None);
                            values[i].InnerHeads = values[i].InnerHeads - values[i].InnerDrops;
                            if (values[i].InnerHeads < 0.0) values[i].InnerHeads = 1.0;
                        }
                    }
                    else // se è richiesto il carico verifica se ci sono le condizioni per calcolare la portata invernale
                    {
                        // Other modes keep the reference inner flow. ΔT is recomputed from the
                        // row's heat as Q × 0.86 / flow, for example 50000 × 0.86 / 8600 = 5.0.
                        // This applies to rows after the reference: after row 0, or after rows 0
                        // and 1 in TargetCapacity mode.
                        values[i].InnerWaterFlow = (Int32)innerWaterFlow;

                        if ((i > 0 && CalculationMode != CalculationModes.TargetCapacity) || (i > 1 && CalculationMode == CalculationModes.TargetCapacity))
                        {
                            // In reversible heating, the inner heat is the delivered heat minus
                            // loadPower × thermalCoeff.
                            values[i].InnerWaterDt = (mode == OperatingMode.Heating & isWaterReversible) ? (loadCapacity - loadPower * thermalCoeff) * .86 / innerWaterFlow : loadCapacity * .86 / innerWaterFlow;
                        }
                        values[i].InnerDrops = innerDrops;
                        values[i].InnerHeads = innerHeads;
                    }

                    // The outer ΔT is recomputed for every row after row 0, and for row 0 only
                    // when it still has none.
                    if (i > 0 || values[i].OuterWaterDt == 0.0)
                    {
                        if ((mode == OperatingMode.Cooling | isWaterReversible))
                        {
                            // Outer heat for the condenser side includes power × thermalCoeff. In
                            // reversible heating, loadCapacity already includes it.
                            values[i].OuterWaterDt = (mode == OperatingMode.Heating) ? loadCapacity * .86 / outerWaterFlow : (loadCapacity + loadPower * thermalCoeff) * .86 / outerWaterFlow;
                        }
                        else
                        {
                            // On an evaporator, the outer heat is capacity minus loadPower ×
                            // thermalCoeff.
                            values[i].OuterWaterDt = (loadCapacity - loadPower * thermalCoeff) * .86 / outerWaterFlow;
                        }

                        // The missing outer temperature is rebuilt from the other one and ΔT. On a
                        // condenser, entering = leaving − ΔT.
                        if (values[i].OuterWaterIn == 0.0)
                        {
                            values[i].OuterWaterIn = values[i].OuterWaterOut + values[i].OuterWaterDt * ((outerE == ExchangersAs.Condenser) ? -1.0 : 1.0);
                        }
                        else
                        {
                            values[i].OuterWaterOut = values[i].OuterWaterIn + values[i].OuterWaterDt * ((outerE == ExchangersAs.Condenser) ? 1.0 : -1.0);
                        }
                    }

                    // calcola la D dei circuiti
                    if (values[i].InnerWaterIn == 0.0)
                    {
                        // Inner temperatures are completed the same way. On an evaporator,
                        // entering = leaving + ΔT.
                        values[i].InnerWaterIn = values[i].InnerWaterOut + values[i].InnerWaterDt * ((innerE == ExchangersAs.Evaporator) ? 1.0 : -1.0);
                    }
                    else
                    {
                        values[i].InnerWaterOut = values[i].InnerWaterIn + values[i].InnerWaterDt * ((innerE == ExchangersAs.Evaporator) ? -1.0 : 1.0);
                    }

                    if ((mode == OperatingMode.Cooling | isWaterReversible))
                    {
                        // With a positive outerMinTemp, cooling and reversible units must keep
                        // OuterWaterIn + ΔT at or above it; other heating units check the inner
                        // leaving temperature. A breach sets outerMinError and aborts with false.
                        if (outerMinTemp > 0.0 && values[i].OuterWaterIn + values[i].OuterWaterDt < outerMinTemp)
                        {
                            outerMinError = true;
                            throw new Exception("");
                        }
                    }
                    else
                    {
                        if (outerMinTemp > 0.0 && values[i].InnerWaterOut < outerMinTemp)
                        {
                            outerMinError = true;
                            throw new Exception("");
                        }
                    }
                }

                // The EN14511 increments and both pump powers are added to every row, and the EER
                // is recomputed from the results.
                for (int i = 0; i < values.Count; i++)
                {
                    values[i].Capacity = (Int32)(values[i].Capacity + capacity_incr);
                    values[i].Power = (Int32)(values[i].Power + power_incr + total_geo_pump_power + total_usr_pump_power);
                    values[i].EER = values[i].Capacity / (Double)values[i].Power;
                }
            }
            catch { return false; }
            return true;
        }

        #endregion
    }
}
