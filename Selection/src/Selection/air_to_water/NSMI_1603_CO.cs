/*
 * Handles one air-to-water, cooling-only chiller family for the selection engine: it decodes a
 * commercial code through the configuration engine, loads the unit's catalog data, pumps and
 * polynomials, and runs the air-to-water calculator. `GetUnitData` is the main path. It caches the
 * loaded data in `ke` keyed by the last commercial code, so a repeated call with the same code
 * only recalculates. The private helpers read the engine's current keys (size, version, fan group,
 * plumbing, heat recovery), so the engine's commercial code must be set before they run. Setup
 * must run, through either Init overload, before any other member is used.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static Aldenex.Configurator.ConfigEngine;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.Calculator.CoolingCircuitType;
using static Aldenex.ChillerSelector.partLoad;
using OperatingMode = Aldenex.ChillerSelector.partLoad.OperatingMode;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using static zentaVio.Generic;
using PageDocument;
using static PageDocument.Document;
using Aldenex.ChillerSelector;

namespace Selection.air_to_water
{
    class NSMI_1603_CO : _Base
    {
        /// <summary>
        /// Cache key for `ke`: equal to the last commercial code that loaded without failure. It is
        /// reset to empty on any load failure so the next call reloads.
        /// </summary>
        private string oldComCode=string.Empty;
        /// <summary>
        /// Supply and nominal voltages handed to the pump lookup and the calculator; both are reset
        /// to 400 on each fresh load.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        private eSelectionType selType;
        /// <summary>
        /// Count of standby pumps, added to the running pump count in the technical document; zero
        /// unless the plumbing key starts with "D".
        /// </summary>
        private int standby_pumps;
        private bool isEuroventCertified;
        /// <summary>
        /// Gas type as read from the catalog on the last fresh load. It is restored when the
        /// optional gas is not selected, because `ke` is reused across calls.
        /// </summary>
        private GasTypes standardGasType;

        /// <summary>
        /// Builds a private engine from the unit code; in Checking mode the engine binds to
        /// matches. The stored unit code has ".UE" removed, so database lookups use the shorter
        /// code.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;

            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;

            isEngineLinked = false;
            Setup();
        }
        /// <summary>
        /// Wraps an engine owned by the caller. With `isEngineLinked` set, later calls never
        /// overwrite the engine's commercial code, and the selection type is inferred from
        /// `BindToMatches`.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches? eSelectionType.Checking : eSelectionType.Selection;
            unitConfig = engine;

            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Resets the part-load calculator and sets the default temperatures and their allowed
        /// ranges. The water inlet reference is derived from these values, and the input controls
        /// are clamped to them.
        /// </summary>
        private void Setup()
        {
            part_load = new partLoad();
            //COOLING
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 50;
            COOLING_AIR = 35;

            COOLING_WATER_OUT_MIN = -8;
            COOLING_WATER_OUT_MAX = 15;
            COOLING_WATER_OUT = 7;

            COOLING_WATER_DT_MIN = 3.5;// Consigliato 5
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;

            //RECOVERY
            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 55;
            RECOVERY_WATER_OUT = 45;

            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            //
            UnitInfo.Family = Families.AirCondensed;
            UnitInfo.Type = Types.CoolingOnly;
        }
        
        /// <summary>
        /// Returns the unit data in `unitDS`, loading catalog data only when the commercial code
        /// differs from the cached one. It returns false on a parsing or load failure, on a low
        /// recovery inlet temperature, or when any error message is present.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as last time: no reload, but the engine must still be pointed at the code,
            // since other calls may have moved it.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo) // Usually used to calculate COMP one by one
                {
                    // When recalculating, stale results are cleared while pumps loaded earlier are
                    // kept, so each recalculation does not have to reload the pump list.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;

                        return false;
                    }
                }
            }
            else
            {
                // Fresh load: the incoming data set becomes the working data, and the cache key is
                // taken before loading, to be cleared again on failure.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;
                if (!isEngineLinked)
                    unitConfig.CommercialCode = ke.CommercialCode;
                ke.UnitSize = unitConfig.GetKey("size");

                // On a parsing error the cache key is cleared again, so a retry with the same
                // code loads again.
                if(unitConfig.Message.Item3==MessageTypes.ParsingCodeError)
                { oldComCode = string.Empty; return false; }

                //---------------------------- GENERALITa----------------------------//
                ke.ClearData();

                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                // Both voltages must be set before `loadPlumbingData`, which passes `unitVolt` to
                // the pump lookup.
                unitVolt = 400;
                nominalVolt = 400;

                // Each argument selects one group of catalog rows, most by version alone and some
                // by combined keys. When heat recovery is "°", the recovery type key is empty. Any
                // load failure clears the cache key.
                if (!ke.LoadValues(
                    unitConfig.GetKey("version"), //_A:unit_label
                    BuildDbVersion(new string[] { unitConfig.GetKey("version"), unitConfig.GetKey("fan_group") }),// _B:fan_type
                    BuildDbVersion(new string[] { unitConfig.GetKey("version"), unitConfig.GetKey("plumbing") }),// _C:hydronic_label
                    unitConfig.IsValue("heat_recovery", "°") ? "" : BuildDbVersion(new string[] { unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version") }),// _D:recovery_type
                    unitConfig.GetKey("heat_recovery"), //  _E:recovery_label
                    unitConfig.GetKey("version"),// _F:vblock
                    unitConfig.GetKey("version"),// _G:weight_label
                    unitConfig.GetKey("version"),// _H:option_label
                    unitConfig.GetKey("version"),// _I:electrical_version
                    BuildDbVersion(new string[] { unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing") }) // _L:extra_labels
                    ))
                { oldComCode = string.Empty; return false; }

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Inlet reference equals outlet plus the design DT, e.g. 7 + 5 = 12.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0);

                // Captured here, after LoadValues, so the gas type can be restored on later cached
                // calls.
                standardGasType = ke.GeneralData.CoolingCircuit.GasType;

                // Example: 12 air exchangers and an empty technical space give "VBlock_QEi.jpg"; 8
                // exchangers with a filled space give "VBlock_QEe_SP.jpg".
                ke.GeneralData.Dimensions.DrawingName =
                    string.Format("VBlock_QE{0}{1}.jpg",
                    ke.GeneralData.Cooling.AirExchanger.Number > 10? "i": "e",
                    ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty()? "": "_SP");

                //---------------------------- IDRONICO  ----------------------------//
                loadPlumbingData();
                // For coil options R, S or V the catalog weights and charges are cleared, and
                // zeroed weights also skip the working-weight sum below.
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V"))
                {
                    ke.GeneralData.Weight_empty = 0;    //_A5
                    ke.GeneralData.Weight_working = 0;  //_B5
                    ke.GeneralData.CoolingCircuit.GasCharge = null; // _J10
                    ke.GeneralData.CoolingCircuit.OilCharge = null; // _K10
                }

                // Fan group J clears the weights but keeps the gas and oil charge.
                if (unitConfig.IsValue("fan_group", "J"))
                {
                    ke.GeneralData.Weight_empty = 0;    //_A5
                    ke.GeneralData.Weight_working = 0;  //_B5
                }
            }

            // Applied on every call, cached or not. With the optional gas the type becomes R513A
            // and the certification entry is removed; otherwise the gas captured at load time is
            // restored.
            if (hasOptionalXP10)
            {
                ke.GeneralData.CoolingCircuit.GasType = GasTypes.R513A;
                ke.Certifications = RemoveCertification(ke.Certifications, "EUROVENT");
            }
            else
            {
                ke.GeneralData.CoolingCircuit.GasType = standardGasType;
                if (isEuroventCertified)
                    ke.Certifications = AddCertification(ke.Certifications, "EUROVENT");
            }

            if (CalculateToo)
            {
                //CHIP48066
                if (unitConfig.IsValue("heat_recovery", "D") && ke.Results.Cooling.WaterExchanger.OutletTemperature<4)
                {
                    if (ke.Results.Recovery.WaterExchanger.InletTemperature<35)
                    { 
                        unitDS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Recovery, message = eCalcMessages.TooLowInletTemp_Recovery }); 
                        return false; 
                    }
                    ke.Results.Recovery.Messages.Add(new Tuple<ResourceManagers, string>(ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                }

                // Must run after pumps and the gas type are set, since the calculator reads both
                // from `ke`.
                calcWorkingModes();
            }

            // The working weight is empty weight plus exchanger water, truncated to int. Example:
            // 1200 + 45.7 gives 1245. With heat recovery, content 20.3 adds 20 for 1265, while a
            // recovery content of 0 sets it to 0 instead of leaving a partial sum.
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0)
            {
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content;
                //CHIP49188
                if (!unitConfig.IsValue("heat_recovery", "°"))
                {
                    if (ke.GeneralData.RecoveryExchanger.Content == 0)
                    {
                        ke.GeneralData.Weight_working = 0;
                    }
                    else
                    {
                        ke.GeneralData.Weight_working += (int)ke.GeneralData.RecoveryExchanger.Content;
                    }
                }
            }
            
            unitDS = ke;

            // Success means no error-level messages; warnings do not fail the call.
            return !ke.Messages.HasErrors() ;
        }

        /// <summary>
        /// Gives the (size, version) pair used to find polynomial and part-load data for a mode.
        /// The size comes from the "model" key, not "size". An empty pair means no engine, no unit
        /// code, or an unparsable code.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(string.Empty, string.Empty);


            // Side effect: with an owned engine, the engine is switched to the given code. This
            // changes what later `GetKey` calls return.
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }

            string size = unitConfig.GetKey("model");
            string version = unitConfig.GetKey("version");

            // Only cooling with fan group J uses a combined version plus fan group key; recovery
            // modes keep the plain version.
            if (mode == OperatingMode.Cooling && unitConfig.IsValue("fan_group", "J"))
            {
                version = BuildDbVersion(new string[] { unitConfig.GetKey("version"), unitConfig.GetKey("fan_group") }); // NSMI.1301_1803_CO_NrE_LE_J
            }

            return Tuple.Create(size, version);
        }

        /// <summary>
        /// Expects at least two controls: index 0 is the cooling air temperature and index 1 is the
        /// cooling water outlet. Each is clamped to its range and reset to its default when out of
        /// range.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;

            // usato dall'inizializzazione e dalla chiamata di ricalcolo
            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
        }

        /// <summary>
        /// Envelopes are loaded locally only when the engine holds the requested code. A linked
        /// engine set to another code falls back to the base class, which does not receive
        /// `parameters`.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode);

            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Lists configurable units matching the searched keys. It needs "air_chiller" and at least
        /// one version key: A for high efficiency, E for low-noise high efficiency. Units are
        /// filtered by the asked capacity plus or minus its tolerance; with no asked capacity the
        /// window stays (0, 0).
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> retVal = new List<Tuple<string, string>>();


            DataTable selectedRange;
            List<string> versions = new List<string>();
            Tuple<int, int> capacity = new Tuple<int, int>(0, 0);

            if (!searchedKeys.Contains("air_chiller"))
                return retVal;

            if (searchedKeys.Contains("version-highefficiency"))
                versions.Add("A");

            if (searchedKeys.Contains("version-lownoise-highefficiency"))
                versions.Add("E");

            if (versions.Count == 0)
                return retVal;

            for (int i = 0; i < versions.Count; i++)
                versions[i] = BuildDbVersion(new string[] { versions[i] });

            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                capacity = new Tuple<int, int>(
                    referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));

            selectedRange = FindUnitRange(unitCode, versions.ToArray(), capacity);

            if (selectedRange == null || selectedRange.Rows.Count == 0)
                return retVal;

            // The option array is reused and overwritten for each row and fan group. Index 0 is
            // taken to hold the size.
            var chosenOptions = unitConfig.GetChosenOptions();

            foreach (DataRow row in selectedRange.Rows)
            {
                chosenOptions[0] = row["Size"].ToString();
                chosenOptions[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();

                foreach (string value in unitConfig.GetKeyOptionList("fan_group"))
                {
                    // Fan group "M" is never offered in the results.
                    if(value=="M") // CHIP54266
                        continue;

                    chosenOptions[unitConfig.GetKeyIndex("fan_group")] = value;

                    // Only combinations the engine accepts are returned, named by the unit name
                    // followed by all chosen option values joined together.
                    if (unitConfig.CheckConfiguration(chosenOptions))
                        retVal.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", chosenOptions)));
                }
            }

            return retVal;
        }

        public override bool hasFanSpeedControl()
        {
            return unitConfig.IsValue("fan_group", "J");
        }

        /// <summary>
        /// Returns null until data has been loaded. Fan group J turns off the fourth argument. The
        /// pump count includes standby pumps, and "00" plumbing passes no plumbing key.
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null)
                return null;

            bool isWaterFloWcontinous = false;

            return GetTechnicalDocument(
                            language,
                            unitConfig,
                            "model",
                            !unitConfig.IsValue("fan_group", "J"),
                            isWaterFloWcontinous,
                            hasOptionalXP10,
                            ke.Results.Cooling.Capacity,
                            ke.Results.Cooling.AirExchanger.DryTemperature,
                            ke.Results.Cooling.WaterExchanger.InletTemperature,
                            ke.Results.Cooling.WaterExchanger.OutletTemperature,
                            ke.GeneralData.CoolingCircuit.CircuitNumber,
                            ke.GeneralData.CoolingCircuit.CompressorNumber,
                            ke.GeneralData.Cooling.AirExchanger.Number,
                            ke.GeneralData.WaterExchanger.Connections(),
                            unitConfig.IsValue("plumbing", "00") ? null : "plumbing",
                            ke.Results.Cooling.Pumps.Count + standby_pumps,
                            ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                            ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                            ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                            ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                            mSystem_converter
                            );
        }
        /// <summary>
        /// Produces warnings only when `warningOnly` is true; otherwise the list is empty. It is
        /// also empty before any data has been loaded.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List < baseElement > retVal = new List<baseElement>();

            if (ke == null)
                return retVal;

            if (warningOnly)
            {
                // Cooling outlet below 4 raises the valve alert; recovery "D" that was disabled by
                // the calculation raises the no-recovery note; total recovery "T" combined with a
                // hydronic kit raises its own alert.
                if (ke.Results.Cooling.ToDo == true && ke.Results.Cooling.WaterExchanger.OutletTemperature < 4)
                    retVal.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_valveX", language)));

                if (unitConfig.IsValue("heat_recovery", "D") && ke.Results.Recovery.ToDo == false)
                    retVal.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));

                if (unitConfig.IsValue("heat_recovery", "T") && !unitConfig.IsValue("plumbing", "00"))
                    retVal.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_TotalRecoveryAndHydronicKit", language)));
            }

            return retVal;
        }

        //--------------------------------------  PRIVATE METODHS  --------------------------------------//
        // calcola una volta per ogni valore modificato!
        private void UpdateCoolTBS(control_item tbox)
        {
            // Default range -10 to 50. In Checking mode the range becomes the union of the cooling
            // envelopes' Y extents, so at least one envelope must exist for Min and Max to
            // succeed.
            double min = COOLING_AIR_MIN;
            double max = COOLING_AIR_MAX;

            double default_t = COOLING_AIR;
            // Rounding to 5 decimals keeps tiny floating-point noise from pushing a boundary value
            // out of range.
            double t = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                List<Envelope> quote = loadEnvelopes(eCalcWhere.Cooling);
                min = quote.Min(Envelope => Envelope.MinY());
                max = quote.Max(Envelope => Envelope.MaxY());
            }

            // Total recovery lowers the minimum air temperature to 0, after any envelope limits.
            if (unitConfig.IsValue("heat_recovery", "T")) //CHIP48863
            {
                min = 0;
            }

            // Example: 55 with a maximum of 50 is replaced by the default 35; values exactly on a
            // bound are kept.
            if (t < min | t > max)
                tbox.value = default_t;

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }
        /// <summary>
        /// Same clamping as the air control, over -8 to 15 with default 7. Only Checking mode with
        /// total recovery "T" raises the minimum to 4; the envelopes loaded there do not change the
        /// range.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            double min = COOLING_WATER_OUT_MIN;
            double max = COOLING_WATER_OUT_MAX;

            double default_t = COOLING_WATER_OUT;
            double t = Math.Round(tbox.value, 5);
            
            if (selType == eSelectionType.Checking)
            {
                List<Envelope> quote = loadEnvelopes(eCalcWhere.Cooling);
                if (unitConfig.IsValue("heat_recovery", "T"))
                {
                    min = 4; //CHIP57546 - 48863
                }
            }

            // Example: in Checking with "T", an entry of 2 is below 4 and becomes 7.
            if (t < min | t > max)
                tbox.value = default_t;

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Builds the cooling and optional recovery inputs, runs the air-to-water calculator on
        /// `ke`, and outside Standard mode adds part-load rows and IPLV. It reads results such as
        /// air dry temperature already in `ke`, so those must be set before the call.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater.UnitInfo cooling = new AirToWater.UnitInfo();
            AirToWater aw_chiller;

            AirToWater.UnitInfo recovery = new AirToWater.UnitInfo();

            // Fouling factor 1 is passed unchanged to the energy analysis, the part-load
            // calculation and nothing else.
            double fouling_factor = 1;

            // inizializzazione PARAMETRI GENERICI CALCOLO IN RAFFREDDAMENTO
            cooling.WaterOut_temperature = COOLING_WATER_OUT;
            cooling.DT = COOLING_WATER_DT;
            cooling.DT_min = COOLING_WATER_DT_MIN;
            cooling.DT_max = COOLING_WATER_DT_MAX;
            cooling.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            cooling.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            cooling.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            cooling.Capacity = ke.GeneralData.Cooling.Capacity;
            cooling.Power = ke.GeneralData.Cooling.Power;
            cooling.Current = ke.GeneralData.Cooling.Current;

            cooling.Air_temperature = COOLING_AIR;

            cooling.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            cooling.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            cooling.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            // The recovery data is filled only when recovery is requested; otherwise an empty
            // UnitInfo is passed.
            if (ke.Results.Recovery.ToDo)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    recovery.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                    // Partial recovery stays enabled only at air dry temperatures of 20 or more.
                    // At 18 it is switched off, which later triggers the no-recovery note.
                    ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;    // _I30 = error_msg_32_HeatingOnlyinCooling
                }
                else
                {
                    // Total recovery needs both capacity and absorbed-power polynomials, evaluated
                    // at the recovery water outlet temperature.
                    recovery.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);
                    recovery.coeff_power = loadPolyData(ePolyType.TotalRecoveryAbsorbed);
                }
                recovery.Capacity = ke.GeneralData.Recovery.Capacity;
                recovery.Power = ke.GeneralData.Recovery.Power;
                recovery.WaterOut_temperature = RECOVERY_WATER_OUT;
                recovery.DT = RECOVERY_WATER_DT;
                recovery.DT_min = RECOVERY_WATER_DT_MIN;
                recovery.DT_max = RECOVERY_WATER_DT_MAX;
                recovery.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recovery.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recovery.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // chiamata all'engine per il calcolo delle caratteristiche in tutte le condizioni di funzionamento richieste
            aw_chiller = new AirToWater(
                cooling,
                null,
                null,
                recovery,
                nominalVolt,
                unitVolt,
                ke.CalculationRule
            );

            aw_chiller.IsVBlock = true;
            aw_chiller.HasOptionalXP10 = hasOptionalXP10;
            aw_chiller.SkipStatusOnErrors = SkipStatusOnErrors;
            aw_chiller.Run(ke);
            // The calculator's DCP state is exposed through the shared `DCPXon` field after the
            // run.
            DCPXon = aw_chiller.IsDCPactive;

            ke.Messages.AddRange(aw_chiller.Messages);

            // Standard mode stops here, leaving part-load data and IPLV unchanged.
            if (CalculationMode == SelectionCalculationMode.Standard) // Solo standard
                return;

            var keys =  PolynomialSearchKeys(OperatingMode.Cooling, unitConfig.CommercialCode);

            // The energy analysis runs only when full-load cooling succeeded and part-load data
            // exists for these keys.
            if(ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, OperatingMode.Cooling))
            {
                aw_chiller.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode,
                keys.Item1, keys.Item2,
                COOLING_WATER_DT, fouling_factor, double.NaN);
            }

            // `PartLoadData` is indexed only after checking it has rows, and only when cooling
            // succeeded.
            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // prima riga non a pieno carico
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;

                part_load.Calculate(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2,
                    ke.Results.Cooling.PartLoadData,
                    ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT,
                    ke.GeneralData.WaterExchanger.Kcoefficient, fouling_factor,
                    ke.Results.Cooling.Pumps.DeepCopy(), OperatingMode.Cooling, ke.CalculationRule);

                // prima riga non a pieno carico
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            // IPLV is computed whenever the mode is not Standard, even if cooling failed. Pumps
            // are deep-copied here and above so the calculations do not alter the result pumps.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"),
                keys.Item1, keys.Item2,
                ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT,
                ke.GeneralData.WaterExchanger.Kcoefficient,
                ke.Results.Cooling.Pumps.DeepCopy(), AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Picks the evaluation temperature and keys by polynomial type. Cooling and partial
        /// recovery use the air dry temperature with cooling or air-recovery keys; total recovery
        /// uses the recovery water outlet. Any other type passes NaN with empty keys.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double tex =  double.NaN;
            Tuple<string, string> keys = Tuple.Create(string.Empty, string.Empty);
            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                    tex = ke.Results.Cooling.AirExchanger.DryTemperature;
                    keys = PolynomialSearchKeys(OperatingMode.Cooling, unitConfig.CommercialCode);
                    break;
                case ePolyType.PartialRecoveryCapacity:
                    tex = ke.Results.Cooling.AirExchanger.DryTemperature;
                    keys = PolynomialSearchKeys(OperatingMode.Air_Recovery, unitConfig.CommercialCode);
                    break;
                case ePolyType.TotalRecoveryCapacity:
                case ePolyType.TotalRecoveryAbsorbed:
                    tex = ke.Results.Recovery.WaterExchanger.OutletTemperature;
                    keys = PolynomialSearchKeys(OperatingMode.Water_Recovery, unitConfig.CommercialCode);
                    break;
            }

            return LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, temperature: tex);
        }

        /// <summary>
        /// Loads the pump list for the plumbing option and adds each pump's maximum current to FLA
        /// and LRA. "00" means no hydronic kit, so no pumps are loaded and the pumps in the results
        /// are left unchanged.
        /// </summary>
        private void loadPlumbingData()
        {
            standby_pumps = 0;
            if (unitConfig.IsValue("plumbing", "00"))
                return;

            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);
            // _B27,28,29  (_I27,28,29)
            // Plumbing codes starting with "D" double the pumps; each listed pump has a standby
            // twin.
            if (unitConfig.GetKey("plumbing").StartsWith("D"))
                standby_pumps = ke.Results.Cooling.Pumps.Count;

            // Currents are added only when the catalog gave a positive value, so an unknown 0
            // stays 0. Example: FLA 120 with two pumps of 4.5 becomes 129.
            foreach (var pump in ke.Results.Cooling.Pumps)
            {
                // _A10 (I10)
                if (ke.GeneralData.Electrics.FLA > 0)
                    ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;

                // _A11 (I11)
                if (ke.GeneralData.Electrics.LRA > 0)
                    ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
            }


            // A non-clearable message marks plumbing for which no pump matched.
            if (!ke.Results.hasPumps())
                ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false }); // error_msg_42_PLUMBING
        }

        /// <summary>
        /// Envelopes are keyed by the "size" and "version" keys, unlike the polynomial search,
        /// which uses "model".
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            return LoadEnvelopes(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), operationMode);
        }

        /// <summary>
        /// Returns one entry of the unit's generic diagram row; index 0 is used as ESEER.
        /// </summary>
        private double GetEfficiencyRatio(int type)
        {
            return LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), "0", "0")[type];
        }
    }
}
