/*
 * Loads, caches and computes cooling-only air-to-water chiller data for one unit series, driven by
 * a ConfigEngine that parses commercial codes into keys such as size, version, power_supply,
 * fan_group and coil. One of the two Init overloads must run first: it binds or creates the engine
 * and calls Setup, which fixes the reference and limit temperatures. GetUnitData then loads the
 * unit's database values into ke, or reuses them when the commercial code has not changed, and
 * optionally runs calcWorkingModes. calcWorkingModes feeds polynomial coefficients, envelopes and
 * efficiency diagrams into an AirToWater calculator.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Aldenex.Configurator;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static zentaVio.Generic;

namespace Selection.air_to_water
{
    /// <summary>
    /// Per-series implementation of the _Base unit calculator; instance state is shared across
    /// calls, so one instance serves one series at a time.
    /// </summary>
    internal class TBX_1707_60HZ_CO : _Base
    {
        /// <summary>
        /// Commercial code whose data is currently held in ke; an empty value forces a full load on
        /// the next GetUnitData call.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Both voltages are set together from the power_supply key in GetUnitData and passed to
        /// AirToWater; they hold no meaningful value before the first successful load.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        private eSelectionType selType;

        #region IAerUnitCalc functions

        /// <summary>
        /// Creates a private ConfigEngine for the series, so GetUnitData and GetEnvelopes may later
        /// overwrite its CommercialCode freely.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // Only the stored unitCode loses the ".NA" suffix; the engine below is still built
            // from the full unit_code, and unitCode is what the envelope, diagram and range
            // lookups receive.
            unitCode = unit_code.Replace(".NA", string.Empty);
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);    // crea una istanza di Config con i soli dati per la serie richiesta
            // In Checking mode the engine is told to bind to matches; in Selection mode it is not.
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Shares an engine owned elsewhere; isEngineLinked = true stops this class from writing
        /// the engine's CommercialCode, so the caller must keep it set.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".NA", string.Empty);
            // The selection type is inferred back from the engine's BindToMatches flag, mirroring
            // the first overload.
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selection;
            unitConfig = engine;                                                        // crea un riferimento a un'istanza di Config
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Fixes the series' working limits and reference point: air -10 to 42 with 35 as
        /// reference, leaving water 5 to 18 with 7 as reference, and water temperature difference 3
        /// to 10 with 5 as reference.
        /// </summary>
        private void Setup()
        {
            part_load = new partLoad();
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 42;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = 5;
            COOLING_WATER_OUT_MAX = 18;
            COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;
            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingOnly;
            UnitInfo.DisableEN14511 = true;
        }

        /// <summary>
        /// Metodo che effettua l'intero processo di caricamento dei dati della macchina in termini operativi (puntuali).
        /// In tal modo ottengo tutto l'insieme dei dati, così da poterli, poi, salvare dentro l'istanza di "sAWchiller" e gestiti in seguito dal programma.
        /// </summary>
        /// <param name = "unitDS">Variabile contenente tutti i dati strutturati</param>
        /// <param name = "CalculateToo">Indica se fare o meno il calcolo dei dati di base</param>
        /// <returns>True se tutto è stato processato correttamente.</returns>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Cache hit: the same commercial code as the last successful load, so the database is
            // not read again.
            if (oldComCode == unitDS.CommercialCode)
            {
                // Re-applies the code on a private engine in case another method, such as
                // GetEnvelopes, changed it in between.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                // se sto eseguendo il calcolo con la stessa macchina, semplicemente copio i risultati perdendo ciò che ho caricato in componenti
                if (CalculateToo)
                {
                    // Copies the cached data into ke through unitDS while keeping unitDS's pumps;
                    // any messages produced make the call fail before calculation.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    if (ke.Messages.Count > 0)
                    {                                              // se ci sono stati errori esporta la classe e termina
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // From here ke is the caller's object, and it is also what the caller receives
                // back at the end.
                ke = unitDS;
                // The cache key is recorded before the load succeeds. A code that cannot be parsed
                // or loaded clears the key again, so a later call with it loads again.
                oldComCode = unitDS.CommercialCode;
                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }
                // Reading the size key is what reveals a parse failure of the commercial code, so
                // it is checked immediately afterwards.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }
                ke.ClearData();
                string powSupply = unitConfig.GetKey("power_supply");
                // Power-supply options "4" and "7" give 440 V for both voltages; every other
                // option, including an empty key, gives 380 V.
                if (powSupply == "4" || powSupply == "7")
                {
                    unitVolt = 440;
                    nominalVolt = 440;
                }
                else
                {
                    unitVolt = 380;
                    nominalVolt = 380;
                }
                // file unit
                if (!ke.LoadValues(BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("power_supply")), BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), unitConfig.GetKey("version"), "", "", unitConfig.GetKey("version"), BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("power_supply")), unitConfig.GetKey("version"), unitConfig.GetKey("version"), unitConfig.GetKey("version")))
                {
                    // Reached when LoadValues reports failure; it receives the version key alone
                    // or combined through BuildDbVersion with the power_supply or fan_group key,
                    // plus two empty strings.
                    oldComCode = string.Empty;
                    return false;
                }

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Inlet water is derived as outlet plus temperature difference, so the defaults
                // give 7 + 5 = 12.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                // The drawing file name gets an "_SP" suffix only when the technical-space
                // dimensions are not empty.
                ke.GeneralData.Dimensions.DrawingName = $"Square_ExposedFans_QEe{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";

                // LOGICHE SPECIFICHE (della serie)              
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S")) // se sono selezionate le batterie "R" o "S", azzero i pesi
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
                if (unitConfig.IsValue("fan_group", "I")) // se ventilazione 'I' azzero i pesi 
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }

            // Runs on both the cached and the freshly loaded path, after the cache copy or the
            // load has completed.
            if (CalculateToo) { calcWorkingModes(); }

            // Returns ke through the ref parameter; success means no error-level messages, so
            // warnings alone still return true.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Part-load calculation is not offered for this series.
        /// </summary>
        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// With a private engine the code is written first, so the local envelopes are always used;
        /// with a linked engine, a differing code falls back to the base implementation.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) { unitConfig.CommercialCode = commercialCode; }
            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }
            else
            {
                return base.GetEnvelopes(commercialCode, mode);
            }
        }

        /// <summary>
        /// Lists configuration codes in the series that match the searched keys and, when one is
        /// asked, the cooling-capacity range of referenceDS.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> res = new List<Tuple<string, string>>();
            DataTable valori;
            List<string> fan_groups;
            Tuple<int, int> range_cool = new Tuple<int, int>(0, 0);
            // Without the "air_chiller" key nothing is searched and an empty list is returned.
            if (!searchedKeys.Contains("air_chiller")) { return res; }
            fan_groups = new List<string>();
            // Each requested version key adds one code to the list passed to FindUnitRange; if
            // none is requested, the list is empty.
            if (searchedKeys.Contains("version-standard")) { fan_groups.Add("°"); }
            if (searchedKeys.Contains("version-highefficiency")) { fan_groups.Add("A"); }
            if (searchedKeys.Contains("version-lownoise-standard")) { fan_groups.Add("L"); }
            if (searchedKeys.Contains("version-lownoise-highefficiency")) { fan_groups.Add("E"); }
            // The range stays (0, 0) when no capacity is asked; otherwise it spans the asked
            // capacity minus and plus its tolerance percentage.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                range_cool = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)), referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)));
            }

            // An empty or null result from the range lookup ends the search with an empty list.
            valori = Generic.FindUnitRange(unitCode, fan_groups.ToArray(), range_cool, null, null);
            if (valori is null || valori.Rows.Count == 0) { return res; }
            // Starts from the engine's currently chosen options; only the version and fan_group
            // slots are overwritten, and every other option is kept.
            List<string> configOptions = unitConfig.GetChosenOptions();
            foreach (DataRow riga in valori.Rows)
            {
                // The same list is reused and mutated for every row and fan group, so each
                // candidate differs from the previous one only in these two slots.
                configOptions[unitConfig.GetKeyIndex("version")] = riga["Version"].ToString();
                foreach(string fan_group in unitConfig.GetKeyOptionList("fan_group"))  // get elenco ventilazioni per ottimizzare codici config
                {
                    // Tries every fan_group option the engine offers for each version row, so one
                    // row can yield several codes.
                    configOptions[unitConfig.GetKeyIndex("fan_group")] = fan_group;
                    if (unitConfig.CheckConfiguration(configOptions))
                    {
                        // The code string is built at add time by joining the current options onto
                        // the unit name, so later mutation of configOptions does not change
                        // entries already added.
                        res.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", configOptions.ToArray())));
                    }
                }                
            }
            return res;
        }

        /// <summary>
        /// Fan speed control is reported only for fan group "I".
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            return unitConfig.IsValue("fan_group", "I");
        }

        /// <summary>
        /// Returns null until both the engine and ke exist, for example before Init or before the
        /// first GetUnitData.
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null)
            {
                return null;
            }

            // The flag passed third is the inverse of hasFanSpeedControl; result values come from
            // the last calculation stored in ke.
            return  Generic.GetTechnicalDocument(language, unitConfig, "model",
                    !unitConfig.IsValue("fan_group", "I"),
                    false, false, ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature,
                    ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                    ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber,
                    ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(), null, 0, 0, 0, 0, 0, mSystem_converter);
        }

        #endregion

        #region calcWorkingModes

        /// <summary>
        /// Builds an AirToWater calculator from the loaded general data and the series reference
        /// point, runs it on ke, then adds ESEER and the calculator's messages.
        /// </summary>
        private void calcWorkingModes()
        {
            // The coefficient sets are chosen from the dry-bulb temperature already in ke.Results,
            // which is read before c.Run(ke) updates the results.
            AirToWater c = new AirToWater(new AirToWater.UnitInfo
            {
                Capacity = ke.GeneralData.Cooling.Capacity,
                Power = ke.GeneralData.Cooling.Power,
                Current = ke.GeneralData.Cooling.Current,
                Air_temperature = COOLING_AIR,
                WaterOut_temperature = COOLING_WATER_OUT,
                DT = COOLING_WATER_DT,
                DT_min = COOLING_WATER_DT_MIN,
                DT_max = COOLING_WATER_DT_MAX,
                Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient,
                Qmin = ke.GeneralData.WaterExchanger.MinimumFlow,
                Qmax = ke.GeneralData.WaterExchanger.MaximumFlow,
                coeff_capacity = loadPolyData(ePolyType.CoolingCapacity, ke.Results.Cooling.AirExchanger.DryTemperature),
                coeff_power = loadPolyData(ePolyType.CoolingAbsorbed, ke.Results.Cooling.AirExchanger.DryTemperature),
                envelopes = loadEnvelopes(eCalcWhere.Cooling)
            }, null, null, null,      // nessun fan curve
            nominalVolt, unitVolt, ke.CalculationRule);
            // Passes this instance's SkipStatusOnErrors setting on to the calculator before it
            // runs.
            c.SkipStatusOnErrors = SkipStatusOnErrors;
            c.Run(ke);
            // ESEER is set after Run, so it is not affected by the calculation, and is taken from
            // the efficiency diagram.
            ke.GeneralData.Cooling.ESEER = GetEfficiencyRatio();
            ke.Messages.AddRange(c.Messages);            
        }

        /// <summary>
        /// Returns ten polynomial coefficients chosen by curve type, the version key and whether
        /// the air temperature is at most 10 or above it; any other curve type returns ten zeros.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType, double AirTemperature)
        {
            double[] poly = new double[10];
            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                    switch (unitConfig.GetKey("version"))
                    {
                        case "L":
                            // The threshold is inclusive: an air temperature of exactly 10 selects
                            // the first set.
                            if (AirTemperature <= 10)
                            {
                                poly = new double[] { 0.517772251897474, 0.0403928093911059, 0.0152935082771561, -0.00285704360099565, 0.000373034254975339, 0.00143661842727501, 0.0000776255689280790, -0.00000533113555177467, 0.0000180671790603088, 0.0000408400590355336 };
                            }
                            else
                            {
                                poly = new double[] { 0.372256319072572, 0.0636806489722219, 0.0674250048620958, -0.00488978842981954, 0.000649559793165807, -0.00277076396150426, 0.000159047052308872, -0.0000253479802162139, 0.00000215456536288573, 0.0000296073470736480 };
                            }
                            break;
                        // Version "A" uses the same coefficient sets as the default branch, just
                        // as "L" and "E" share theirs.
                        case "A":
                            if (AirTemperature <= 10)
                            {
                                poly = new double[] { 0.479337419011416, 0.0371630817346221, 0.0150974436759765, -0.00262276222157144, 0.000376855475447604, 0.00134218744442225, 0.0000712123835365401, -0.00000541187655604712, 0.0000167086887524858, 0.0000451121486866936 };
                            }
                            else
                            {
                                poly = new double[] { 0.598789313650097, 0.0576628065408304, 0.0303075953186603, -0.00473726197312938, 0.000950157169798324, -0.00115775562954398, 0.000153656828857668, -0.0000240354032081819, -0.00000379933724378738, 0.00000863153763736086 };
                            }
                            break;
                        case "E":
                            if (AirTemperature <= 10)
                            {
                                poly = new double[] { 0.517772251897474, 0.0403928093911059, 0.0152935082771561, -0.00285704360099565, 0.000373034254975339, 0.00143661842727501, 0.0000776255689280790, -0.00000533113555177467, 0.0000180671790603088, 0.0000408400590355336 };
                            }
                            else
                            {
                                poly = new double[] { 0.372256319072572, 0.0636806489722219, 0.0674250048620958, -0.00488978842981954, 0.000649559793165807, -0.00277076396150426, 0.000159047052308872, -0.0000253479802162139, 0.00000215456536288573, 0.0000296073470736480 };
                            }
                            break;
                        // Any version other than "L", "A" or "E", including an empty key, gets the
                        // "A" sets.
                        default:
                            if (AirTemperature <= 10)
                            {
                                poly = new double[] { 0.479337419011416, 0.0371630817346221, 0.0150974436759765, -0.00262276222157144, 0.000376855475447604, 0.00134218744442225, 0.0000712123835365401, -0.00000541187655604712, 0.0000167086887524858, 0.0000451121486866936 };
                            }
                            else
                            {
                                poly = new double[] { 0.598789313650097, 0.0576628065408304, 0.0303075953186603, -0.00473726197312938, 0.000950157169798324, -0.00115775562954398, 0.000153656828857668, -0.0000240354032081819, -0.00000379933724378738, 0.00000863153763736086 };
                            }
                            break;
                    }
                    break;
                // The absorbed-power sets follow the same version grouping and the same inclusive
                // threshold of 10 as the capacity sets.
                case ePolyType.CoolingAbsorbed:
                    switch (unitConfig.GetKey("version"))
                    {
                        case "L":
                            if (AirTemperature <= 10)
                            {
                                poly = new double[] { 0.386628769294890, -0.0231122323618740, 0.0110062046660448, 0.00144538195282886, -0.000251019849513841, 0.00118038440646977, -0.0000366050156221193, 0.00000175372210629793, -0.0000170202434698521, 0.0000389020906757319 };
                            }
                            else
                            {
                                poly = new double[] { 0.348702040946976, -0.0497930362306446, 0.0439204006490272, 0.00304819635345285, 0.00031747000561978, -0.000667581099118333, -0.0000720330767971521, -0.0000116710589556282, 0.00000143440966546171, 0.00000202623571994280 };
                            }
                            break;
                        case "A":
                            if (AirTemperature <= 10)
                            {
                                poly = new double[] { 0.380804880439707, -0.0226785066515409, 0.011213879039895, 0.00141549905003762, -0.000257409916508886, 0.00113924427816118, -0.0000358312294574909, 0.00000192250716378051, -0.0000163538335571886, 0.0000379831466715504 };
                            }
                            else
                            {
                                poly = new double[] { 0.403875238853236, -0.049455279244763, 0.0360426899344863, 0.00303354521676467, 0.000303448591485841, -0.000326841452901353, -0.0000716264571389327, -0.0000116827147506397, 0.00000174016762939685, -0.0000026807836756687 };
                            }
                            break;
                        case "E":
                            if (AirTemperature <= 10)
                            {
                                poly = new double[] { 0.386628769294890, -0.0231122323618740, 0.0110062046660448, 0.00144538195282886, -0.000251019849513841, 0.00118038440646977, -0.0000366050156221193, 0.00000175372210629793, -0.0000170202434698521, 0.0000389020906757319 };
                            }
                            else
                            {
                                poly = new double[] { 0.348702040946976, -0.0497930362306446, 0.0439204006490272, 0.00304819635345285, 0.00031747000561978, -0.000667581099118333, -0.0000720330767971521, -0.0000116710589556282, 0.00000143440966546171, 0.00000202623571994280 };
                            }
                            break;
                        default:
                            if (AirTemperature <= 10)
                            {
                                poly = new double[] { 0.380804880439707, -0.0226785066515409, 0.011213879039895, 0.00141549905003762, -0.000257409916508886, 0.00113924427816118, -0.0000358312294574909, 0.00000192250716378051, -0.0000163538335571886, 0.0000379831466715504 };
                            }
                            else
                            {
                                poly = new double[] { 0.403875238853236, -0.049455279244763, 0.0360426899344863, 0.00303354521676467, 0.000303448591485841, -0.000326841452901353, -0.0000716264571389327, -0.0000116827147506397, 0.00000174016762939685, -0.0000026807836756687 };
                            }
                            break;
                    }
                    break;
            }
            return poly;
        }

        /// <summary>
        /// Envelopes are looked up by series code, size and version; the last argument is always
        /// eCalcWhere.None.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            return Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), operationMode, eCalcWhere.None);
        }

        /// <summary>
        /// Uses the first value of the diagram for curve type "0" and type "0".
        /// </summary>
        private double GetEfficiencyRatio()
        {
            return GetEfficiencyData("0", "0")[0];
        }

        /// <summary>
        /// Reads a diagram for the current size and version; the result depends on the engine's
        /// current commercial code.
        /// </summary>
        private double[] GetEfficiencyData(string curve_type, string sp_type)
        {
            return Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), curve_type, sp_type);
        }
        #endregion
    }
}
