/*
 * Selects and calculates an air-cooled, cooling-only chiller from a configurator commercial code,
 * on top of the shared _Base selection logic. Init builds or adopts a ConfigEngine and fixes the
 * temperature limits and thermostatic valve table, and must run before any other member.
 * GetUnitData loads the unit record from the database only when the commercial code changes and
 * keeps it in ke, with oldComCode as the cache key. On every call it applies the XP10 gas and
 * certification rules and, if asked, runs calcWorkingModes, which feeds polynomials, envelopes and
 * recovery data to AirToWater and then to part-load and IPLV. TechnicalDocument and GetNotes read
 * the ke, DCPXon and standby_pumps values left by the last GetUnitData call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;

namespace Selection.air_to_water
{
    /// <summary>
    /// Unit handler driven by ConfigEngine option keys such as size, version, fan_group,
    /// application, plumbing and heat_recovery, read through GetKey and IsValue.
    /// </summary>
    internal class NSM_2205_CO : _Base
    {
        /// <summary>
        /// Supply voltage of the unit, chosen from the power_supply option on first load; passed to
        /// pump loading and to AirToWater.
        /// </summary>
        int unitVolt;
        /// <summary>
        /// Reference voltage the catalogue data is rated at; 400 for every power_supply option
        /// handled here.
        /// </summary>
        int nominalVolt;
        /// <summary>
        /// In Checking mode the temperature limits come from the unit's envelopes and valve table
        /// instead of the fixed defaults.
        /// </summary>
        Generic.eSelectionType selType;
        /// <summary>
        /// Set on first load, before XP10 handling can remove the mark, so the mark can be put back
        /// when XP10 is not selected.
        /// </summary>
        bool isEuroventCertified;
        /// <summary>
        /// Gas type read on first load; restored on each call without XP10.
        /// </summary>
        CoolingCircuitType.GasTypes standardGasType;
        /// <summary>
        /// Reset on each plumbing load; equals the pump count when the plumbing code starts with
        /// "D", and is added to the running pump count in TechnicalDocument.
        /// </summary>
        int standby_pumps;

        /// <summary>
        /// Commercial code of the data cached in ke; emptied on any load failure so the next call
        /// reloads from scratch.
        /// </summary>
        string oldComCode = string.Empty;
        /// <summary>
        /// One entry per application code, holding the X-axis slicers and envelope index used to
        /// split envelopes and to bound the water outlet temperature.
        /// </summary>
        ThermostaticValveCollection tValves = new ThermostaticValveCollection();

        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            // DB lookups use the code without the ".UE" suffix, while the ConfigEngine still
            // receives the full code.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            // The engine binds to matches only when the selection is a check of a given unit.
            unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            // An unlinked engine belongs to this class, so later calls write the commercial code
            // into it before reading keys.
            isEngineLinked = false;
            
            Setup();
        }

        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            // Maps the engine's BindToMatches flag back to a selection type by casting true to 1
            // and false to 0.
            selType = (Generic.eSelectionType)(engine.BindToMatches ? 1 : 0);
            unitConfig = engine;
            // A linked engine is shared; this class then never overwrites its commercial code.
            isEngineLinked = true;
            Setup();
        }

        void Setup()
        {
            // Fresh part-load calculator for each Init; calcWorkingModes uses it for part-load
            // rows and IPLV.
            part_load = new partLoad();

            // Air dry-bulb limits and reference for cooling; UpdateCoolTBS falls back to the 35
            // reference when the entered value leaves the range.
            COOLING_AIR_MIN = -20;
            COOLING_AIR_MAX = 51;
            COOLING_AIR = 35;

            // Chilled water outlet limits and reference; with the 5 K default delta the reference
            // inlet becomes 7 + 5 = 12.
            COOLING_WATER_OUT_MIN = -8;
            COOLING_WATER_OUT_MAX = 18;
            COOLING_WATER_OUT = 7;

            // Chilled water delta-T bounds passed to AirToWater through the cooling UnitInfo.
            COOLING_WATER_DT_MIN = 3.5;
            COOLING_WATER_DT_MAX = 10.0;
            COOLING_WATER_DT = 5;

            // Recovery water outlet range and reference, used only when recovery is calculated.
            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 55;
            RECOVERY_WATER_OUT = 45;

            // Recovery water delta-T bounds and default for the recovery UnitInfo.
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingOnly;

            // Application "°" splits envelopes at 4 and 15 and bounds the outlet to 4..15; "X"
            // gives a lower limit of 4; "Y" and "Z" cap the outlet at 4 and use envelope index 0.
            tValves.Add(new ThermostaticValve("°", new double[] { 4, 15 }, 1));
            tValves.Add(new ThermostaticValve("X", 4, 1));
            tValves.Add(new ThermostaticValve("Y", 4, 0));
            tValves.Add(new ThermostaticValve("Z", 4, 0));
        }

        /// <summary>
        /// Returns false when loading fails or a recovery check fails, otherwise true unless ke
        /// holds error messages; unitDS receives ke only on the paths that reach the end.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the cached load: skip the DB read and only refresh the cached record
            // from the caller's data.
            if (oldComCode == unitDS.CommercialCode)
            {
                // An unlinked engine may have been pointed at another code by other calls, so it
                // is reset before keys are read again.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Any message left after the refresh stops the call and is handed to the
                    // caller in unitDS.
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
                // First call for this code: the caller's record becomes the cache and the key is
                // stored before loading, so every failure below must clear it again.
                ke = unitDS;
                //additional checks, only for the first time
                oldComCode = unitDS.CommercialCode;

                if(!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                //copy missing values from configurator
                ke.UnitSize = unitConfig.GetKey("size");

                // A code the configurator cannot parse leaves no usable keys, so the cache key is
                // cleared and the load aborts.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }

                // Cached data is cleared before the DB load; the two rates come from the
                // configurator, not from the database.
                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                //define voltage depending on the options of the code
                switch (unitConfig.GetKey("power_supply"))
                {
                    // Options "2" and "4" give a 230 V unit and "5" and "9" a 500 V unit; any
                    // other option, including an empty key, keeps 400 V; nominal voltage is 400 in
                    // every case.
                    case "2":
                    case "4":
                        unitVolt = 230;
                        nominalVolt = 400;
                        break;

                    case "5":
                    case "9":
                        unitVolt = 500;
                        nominalVolt = 400;
                        break;

                    default:
                        unitVolt = 400;
                        nominalVolt = 400;
                        break;
                }

                //load unit from DB
                if (!ke.LoadValues(
                    unitConfig.GetKey("version"),              //vers standard o HE
                    Generic.BuildDbVersion(               //vers standard o HE con tipo ventil
                        unitConfig.GetKey("version"),
                        unitConfig.GetKey("fan_group")),
                    Generic.BuildDbVersion(unitConfig.GetKey("version"),   //vers standard o HE con tipo plumb
                    unitConfig.GetKey("plumbing")),
                    unitConfig.IsValue("heat_recovery", "°") ? "" : Generic.BuildDbVersion( //reversibile e recupero
                        unitConfig.GetKey("heat_recovery"),
                        unitConfig.GetKey("version")),
                    unitConfig.GetKey("heat_recovery"),
                    Generic.BuildDbVersion(                           //vers standard o HE con tipo filt
                        unitConfig.GetKey("version"),
                        unitConfig.GetKey("coil")),
                    unitConfig.GetKey("version"),
                    Generic.BuildDbVersion(               //vers standard o HE con tipo ventil
                        unitConfig.GetKey("version"),
                        unitConfig.GetKey("fan_group")),
                    Generic.BuildDbVersion( 
                        unitConfig.GetKey("heat_recovery"), 
                        unitConfig.GetKey("version")),
                    unitConfig.GetKey("version")
                ))
                {
                    // DB load failed: clearing the cache key forces a full reload on the next call
                    // instead of reusing half-filled data.
                    oldComCode = string.Empty;
                    return false;
                }

                //manage calculation parameters
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Reference inlet is outlet plus delta-T, 7 + 5 = 12 with the defaults.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                //manage additional output parameters
                ke.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0);

                // Certification is read from the freshly loaded record, before the XP10
                // postprocessing can remove it.
                isEuroventCertified = Generic.CheckCertification(ke.Certifications, "EUROVENT");

                // Saved so a cached record changed by XP10 can get its own gas type back.
                standardGasType = ke.GeneralData.CoolingCircuit.GasType;

                //manage drawing
                ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg",
                    ke.GeneralData.Cooling.AirExchanger.Number > 10 ? "i" : "e",
                    ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                //manage plumbing
                loadPlumbingData();

                //weight for non calculated units
                if (unitConfig.IsValue("coil", "I") ||
                    unitConfig.IsValue("coil", "R") ||
                    unitConfig.IsValue("coil", "S") ||
                    unitConfig.IsValue("coil", "V"))
                {
                    // Coil options I, R, S and V have no calculated weights or charges, so weights
                    // are zeroed and charges nulled; this runs after loadPlumbingData, so any
                    // diagram weight it added is lost as well.
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;

                    //charges for non calculated units
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }

                // Fan group J also has no calculated weight, but its gas and oil charges are kept.
                if (unitConfig.IsValue("fan_group", "J"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }

            //postprocessing
            if (hasOptionalXP10)
            {
                // The optional XP10 replaces the gas type, and in that case the Eurovent mark is
                // taken off. Without it, the type read on first load is restored on every call,
                // because the cached data may have been changed.
                ke.GeneralData.CoolingCircuit.GasType = CoolingCircuitType.GasTypes.R513A;
                ke.Certifications = Generic.RemoveCertification(ke.Certifications, "EUROVENT");
            }
            else
            {
                // No XP10: the gas type from first load is put back.
                ke.GeneralData.CoolingCircuit.GasType = standardGasType;

                // The mark is re-added only if the unit carried it when first loaded.
                if (isEuroventCertified)
                    ke.Certifications = Generic.AddCertification(ke.Certifications, "EUROVENT");
            }

            // With CalculateToo false the record is returned as loaded and postprocessed, without
            // recovery checks or performance results.
            if (CalculateToo)
            {
                //manage recovery issues
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    // Partial recovery with application Y or Z needs a recovery inlet of at least
                    // 35; e.g. an inlet of 30 adds TooLowInletTemp_Recovery to unitDS and returns
                    // false without handing ke back.
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                        {
                            unitDS.Messages.Add(new Generic.CalculationMessage()
                            {
                                where = Generic.eCalcWhere.Recovery,
                                message = Generic.eCalcMessages.TooLowInletTemp_Recovery
                            });

                            return false;
                        }
                        else
                        {
                            // Inlet of 35 or more still passes, but a note asking to check the
                            // recovery inlet is attached to the recovery results.
                            ke.Results.Recovery.Messages.Add(new Tuple<Generic.ResourceManagers, string>(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                        }
                    }
                }

                // Fills ke.Results and may switch DCPXon, which TechnicalDocument and GetNotes
                // read later.
                calcWorkingModes();
            }

            // The caller receives the cached record, so later edits through unitDS and ke act on
            // the same data when it is a reference type.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            // Before Init there is nothing to search with, so an empty key pair is returned.
            if ((unitCode == null) || (unitConfig == null))
            {
                return Tuple.Create(string.Empty, string.Empty);
            }

            if (!isEngineLinked)
            {
                // Unlinked engine: the requested code is parsed first; a parse error yields empty
                // keys.
                unitConfig.CommercialCode = commercialCode;

                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }
            
            // Item1 is the model key; Item2 is the version key, combined with the fan group for
            // cooling and left alone for recovery modes.
            string pwUnitCode = unitConfig.GetKey("model");
            string pwUnitVersion = unitConfig.GetKey("version");

            if (mode == partLoad.OperatingMode.Cooling)
            {
                pwUnitVersion = Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"));
            }

            return Tuple.Create(pwUnitCode, pwUnitVersion);
        }

        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }

            // The first control is the air temperature box and the second the chilled water outlet
            // box; the list needs at least two items.
            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            // An unlinked engine takes the requested code first.
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            //if the update is about engine code, just reload envelopes
            if (unitConfig.CommercialCode == commercialCode)
            {
                // When the engine holds the requested code, only the envelopes for the current
                // configuration are rebuilt; otherwise the base class resets everything.
                return loadEnvelopes(mode);
            }

            //otherwise, just reset all
            return base.GetEnvelopes(commercialCode, mode);
        }

        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            // Each result pairs the engine's unit code with the unit name followed by all chosen
            // option codes.
            List<Tuple<string, string>> output = new List<Tuple<string, string>>();
            DataTable sameRangeUnits;
            List<string> familyVersion = new List<string>();
            Tuple<int, int> searchRange = new Tuple<int, int>(0, 0);

            //check unit type
            if (!searchedKeys.Contains("air_chiller"))
            {
                // Only air chillers are handled; any other search returns an empty list.
                return output;
            }

            //add standard version
            if (searchedKeys.Contains("version-standard"))
            {
                // Each requested version family adds its version codes; a search with none of
                // these keys passes an empty version array to the range search.
                familyVersion.Add("°");
            }

            //add HE version
            if (searchedKeys.Contains("version-highefficiency"))
            {
                familyVersion.Add("A");
                familyVersion.Add("U");
            }

            //add SL version
            if (searchedKeys.Contains("version-lownoise-standard"))
                familyVersion.Add("L");

            //add SLHE version
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                familyVersion.Add("E");
                familyVersion.Add("N");
            }

            //define proper versions code (without plumbing and rag codes)
            for (int i = 0; i < familyVersion.Count; i++)
            {
                // Version codes are reduced to their plain DB form before searching.
                familyVersion[i] = Generic.BuildDbVersion(familyVersion[i]);
            }

            //if we have capacity, define tollerance. If not, do not check range
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                // With a positive asked capacity the search band is that capacity scaled by one
                // minus and one plus the tolerance percentage; otherwise it stays (0, 0).
                searchRange = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
            }

            //find units
            sameRangeUnits = Generic.FindUnitRange(unitCode, familyVersion.ToArray(), searchRange, null, null);

            // No matching units gives an empty result.
            if (sameRangeUnits == null || sameRangeUnits.Rows.Count == 0)
            {
                return output;
            }

            //check operating fields
            List<string> optionArray = unitConfig.GetChosenOptions();
            // The chosen option list is edited in place for each candidate and tested through the
            // configurator, so each output string is built from its state at the moment of a
            // match.
            bool standardCompatible = false;

            foreach (DataRow row in sameRangeUnits.Rows)
            {
                // The first option slot takes the row's size and the version slot the row's
                // version.
                optionArray[0] = row["Size"].ToString();
                optionArray[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();

                foreach (string fan in unitConfig.GetKeyOptionList("fan_group"))
                {
                    // Reset per fan group so each fan group can yield at most one entry per DB
                    // row.
                    standardCompatible = false;
                    optionArray[unitConfig.GetKeyIndex("fan_group")] = fan;

                    foreach (string app in unitConfig.GetKeyOptionList("application"))
                    {
                        // Once one application fits for this fan group, the remaining applications
                        // are skipped.
                        if (standardCompatible) continue;

                        optionArray[unitConfig.GetKeyIndex("application")] = app;

                        //if code is compatible with configurator
                        if (unitConfig.CheckConfiguration(optionArray))
                        {
                            //if temperature is compatible with operating range
                            if (loadEnvelopes(
                                optionArray[unitConfig.GetKeyIndex("size")],
                                Generic.BuildDbVersion(
                                    optionArray[unitConfig.GetKeyIndex("version")],
                                    optionArray[unitConfig.GetKeyIndex("fan_group")]),
                                optionArray[unitConfig.GetKeyIndex("application")], Generic.eCalcWhere.Cooling).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                            {
                                // A candidate is accepted when the configurator accepts the code
                                // and the requested chilled water outlet lies inside the X range
                                // of its cooling envelopes.
                                output.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", optionArray.ToArray())));
                                standardCompatible = true;
                            }
                        }
                    }
                }
            }

            return output;
        }

        public override bool hasFanSpeedControl()
        {
            // True for fan group J or versions L, E or N.
            return unitConfig.IsValue("fan_group", "J") ||                                                          //J is z-blocks fan type
                unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N"); //L is low noise, E and N are inverter
        }

        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Both the engine and a loaded record are needed; before GetUnitData this returns
            // null.
            if (ke == null || unitConfig == null)
            {
                return null;
            }

            // Fan speed control is shown when the fan group is not J and either the calculation
            // switched on DCPX or the version is L, E or N; extendXLxImp holds only for DCPX on a
            // non-J unit whose version is none of these.
            bool speedFanOn = !unitConfig.IsValue("fan_group", "J") &&
                (DCPXon ||//DCPX only if standard unit has DCPX selected, since fanspeed is off it means that the fanspeed on has been added as accessory
                unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N"));
            //for EVBlock large unitsthe DCPX is suggested, since the fanspeed on is not available as accessory

            bool extendXLxImp = DCPXon && (
                !unitConfig.IsValue("fan_group", "J") &&
                !unitConfig.IsValue("version", "L") &&
                !unitConfig.IsValue("version", "E") &&
                !unitConfig.IsValue("version", "N"));

            // The pump count adds the standby pumps to the running ones, and the plumbing label is
            // null when plumbing is "00".
            return Generic.GetTechnicalDocument(
                language,
                unitConfig,
                "model",
                speedFanOn,
                extendXLxImp,
                hasOptionalXP10,
                ke.Results.Cooling.Capacity,
                ke.Results.Cooling.AirExchanger.DryTemperature,
                ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber,
                ke.GeneralData.CoolingCircuit.CompressorNumber,
                ke.GeneralData.Cooling.AirExchanger.Number,
                ke.GeneralData.WaterExchanger.Connections(), unitConfig.IsValue("plumbing", "00") ? null : "plumbing",
                ke.Results.Cooling.Pumps.Count + standby_pumps,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                mSystem_converter);
        }

        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<PageDocument.Document.baseElement> output = new List<PageDocument.Document.baseElement>();

            // Without loaded data there are no notes.
            if (ke == null)
            {
                return output;
            }

            //show warning
            if (warningOnly)
            {
                // Notes are built only when warningOnly is true; with false the list is always
                // empty.
                if (unitConfig.IsValue("fan_group", "M"))
                {
                    output.Add(new PageDocument.Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_OversizedFanWithoutHeads", language)));
                }

                // Applications Y and Z get the valve alert, matching the 4 °C outlet cap they
                // receive in UpdateCoolTWout.
                if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                {
                    output.Add(new PageDocument.Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_valveX", language)));
                }

                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        output.Add(new PageDocument.Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
                    }
                }

                // Partial recovery whose calculation was switched off, for example by an air
                // temperature below 20 in calcWorkingModes, gets the no-recovery-capacity note.
                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                {
                    output.Add(new PageDocument.Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
                }

                // DCPXon comes from the last calculation, so the note follows the most recent
                // GetUnitData run.
                if (DCPXon)
                {
                    output.Add(new PageDocument.Document.FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
                }

                // Air below -10 °C adds the XLA accessory note; -10 itself does not.
                if (ke.Results.Cooling.AirExchanger.DryTemperature < -10)
                {
                    output.Add(new PageDocument.Document.FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
                }

                // Total recovery together with any plumbing other than "00" raises an alert.
                if (unitConfig.IsValue("heat_recovery", "T") && !unitConfig.IsValue("plumbing", "00"))
                {
                    output.Add(new PageDocument.Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_TotalRecoveryAndHydronicKit", language)));
                }
            }

            return output;
        }

        #region methods
        /// <summary>
        /// Bounds the air temperature box and puts its value back to the 35 reference when it falls
        /// outside the bounds.
        /// </summary>
        void UpdateCoolTBS(control_item tbox)
        {
            double minV = COOLING_AIR_MIN;
            double maxV = COOLING_AIR_MAX;
            double resV = COOLING_AIR;
            // Rounding to five decimals keeps tiny floating errors at a limit from triggering a
            // reset.
            double v = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                // In Checking mode the range becomes the lowest minimum Y and highest maximum Y
                // over all cooling envelopes of the configured unit.
                var env = loadEnvelopes(Generic.eCalcWhere.Cooling);

                minV = env.Min(envelope => envelope.MinY());
                maxV = env.Max(envelope => envelope.MaxY());
            }

            /*asking by customer - for older units like NSM*/
            if (unitConfig.IsValue("heat_recovery", "T"))
            {
                // Total recovery always lowers the air minimum to 0, even over envelope limits.
                minV = 0;
            }

            // E.g. 55 against the default maximum of 51 resets the box to 35; the value is kept
            // when inside the range.
            if (v < minV | v > maxV) tbox.value = resV;

            tbox.minimum_value = minV;
            tbox.maximum_value = maxV;
        }

        /// <summary>
        /// Bounds the chilled water outlet box using the valve table in Checking mode and the fixed
        /// defaults otherwise.
        /// </summary>
        void UpdateCoolTWout(control_item tbox)
        {
            double minV = COOLING_WATER_OUT_MIN;
            double maxV = COOLING_WATER_OUT_MAX;
            double resV = COOLING_WATER_OUT;
            double v = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                loadEnvelopes(Generic.eCalcWhere.Cooling);

                //look for the correct limits in the table, based on 'abbinamento'
                if (unitConfig.IsValue("application", "°"))
                {
                    // Application "°" uses both slicers, giving 4..15.
                    minV = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                    maxV = tValves.Find(unitConfig.GetKey("application")).Slicers[1];
                }
                else if (unitConfig.IsValue("application", "Y") | unitConfig.IsValue("application", "Z"))
                {
                    // Y and Z cap the outlet at 4 and reset to 4; e.g. an entered 7 becomes 4.
                    maxV = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                    resV = maxV;
                }
                else
                {
                    // Any other application, such as X, only raises the minimum to its first
                    // slicer, 4, keeping the 18 maximum.
                    minV = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                }
            }

            if (v < minV | v > maxV) tbox.value = resV;

            tbox.minimum_value = minV;
            tbox.maximum_value = maxV;
        }

        /// <summary>
        /// Builds cooling and optional recovery inputs, runs AirToWater on ke, then adds part-load
        /// rows and IPLV unless only performance is being verified.
        /// </summary>
        void calcWorkingModes()
        {
            AirToWater.UnitInfo coolingInfo = new AirToWater.UnitInfo();
            AirToWater nswC;
            AirToWater.UnitInfo recoveryInfo = new AirToWater.UnitInfo();

            //load data
            coolingInfo.WaterOut_temperature = COOLING_WATER_OUT;
            coolingInfo.DT = COOLING_WATER_DT;
            coolingInfo.DT_min = COOLING_WATER_DT_MIN;
            coolingInfo.DT_max = COOLING_WATER_DT_MAX;
            coolingInfo.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            coolingInfo.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            coolingInfo.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            coolingInfo.Capacity = ke.GeneralData.Cooling.Capacity;
            coolingInfo.Power = ke.GeneralData.Cooling.Power;
            coolingInfo.Current = ke.GeneralData.Cooling.Current;
            coolingInfo.Air_temperature = COOLING_AIR;

            // Polynomials and envelopes are looked up for the current configuration and the air
            // temperature already in ke's results.
            coolingInfo.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            coolingInfo.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            coolingInfo.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            //recovery
            if (ke.Results.Recovery.ToDo)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))//parziale
                {
                    recoveryInfo.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                    ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
                }
                else//totale
                {
                    // Total recovery needs capacity and absorbed power polynomials.
                    recoveryInfo.coeff_capacity = loadPolyData(Generic.ePolyType.TotalRecoveryCapacity);
                    recoveryInfo.coeff_power = loadPolyData(Generic.ePolyType.TotalRecoveryAbsorbed);
                }

                recoveryInfo.Capacity = ke.GeneralData.Recovery.Capacity;
                recoveryInfo.Power = ke.GeneralData.Recovery.Power;
                recoveryInfo.WaterOut_temperature = RECOVERY_WATER_OUT;
                recoveryInfo.DT = RECOVERY_WATER_DT;
                recoveryInfo.DT_min = RECOVERY_WATER_DT_MIN;
                recoveryInfo.DT_max = RECOVERY_WATER_DT_MAX;
                recoveryInfo.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recoveryInfo.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recoveryInfo.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            //calculate
            nswC = new AirToWater(coolingInfo, null, null, recoveryInfo, nominalVolt, unitVolt, ke.CalculationRule);
            nswC.IsVBlock = true;
            nswC.HasOptionalXP10 = hasOptionalXP10;
            nswC.SkipStatusOnErrors = SkipStatusOnErrors;
            // Run writes results into ke.
            nswC.Run(ke);

            //DCPX can be enabled by the polynomials
            DCPXon = nswC.IsDCPactive;

            ke.Messages.AddRange(nswC.Messages);

            // Performance verification stops here, leaving part-load rows and IPLV unchanged.
            if (CalculationMode == SelectionCalculationMode.PerformanceVerification)
            {
                return;
            }

            //get polynomial data for part load calculations, no difference
            var pwKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            //search for part load partiale data
            if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), pwKeys.Item1, pwKeys.Item2, partLoad.OperatingMode.Cooling))
            {
                nswC.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, pwKeys.Item1, pwKeys.Item2, COOLING_WATER_DT);
            }


            // Rows are completed only for a successful cooling result; the IPLV below is computed
            // in any case.
            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                //manage 0 deltaT (available with LSN)
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                {
                    // A zero delta-T row takes the full-load water flow.
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
                }

                part_load.Calculate(unitCode,
                    unitConfig.GetKey("size"),
                    pwKeys.Item1,
                    pwKeys.Item2,
                    ke.Results.Cooling.PartLoadData,
                    ke.GeneralData.Cooling.Capacity,
                    ke.GeneralData.Cooling.Power,
                    COOLING_WATER_DT,
                    ke.GeneralData.WaterExchanger.Kcoefficient,
                    1,
                    ke.Results.Cooling.Pumps.DeepCopy(),
                    partLoad.OperatingMode.Cooling,
                    ke.CalculationRule);

                //manage rated data
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    // The 100 % row is overwritten with the full-load results so it matches the
                    // main figures; its EER is the cooling COP.
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            //IPLV
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), pwKeys.Item1, pwKeys.Item2, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT,
                ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), Generic.AHRI_RULE_FOR_50HZ);
        }

        double[] loadPolyData(Generic.ePolyType unitType)
        {
            double target;
            Tuple<string, string> polySearchKeys;

            // Cooling and partial recovery polynomials are indexed by air dry temperature, total
            // recovery by recovery water outlet temperature.
            switch (unitType)//define dict keys
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    target = ke.Results.Cooling.AirExchanger.DryTemperature;
                    polySearchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
                    break;

                case Generic.ePolyType.PartialRecoveryCapacity:
                    target = ke.Results.Cooling.AirExchanger.DryTemperature;
                    polySearchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Air_Recovery, unitConfig.CommercialCode);
                    break;

                case Generic.ePolyType.TotalRecoveryCapacity:
                case Generic.ePolyType.TotalRecoveryAbsorbed:
                    target = ke.Results.Recovery.WaterExchanger.OutletTemperature;
                    polySearchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Water_Recovery, unitConfig.CommercialCode);
                    break;

                default:
                    // Unhandled types search with empty keys and a NaN target.
                    target = double.NaN;
                    polySearchKeys = Tuple.Create(string.Empty, string.Empty);
                    break;
            }

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), polySearchKeys.Item1, polySearchKeys.Item2, unitType, 0, target, 0);
        }

        void loadPlumbingData()
        {
            // Standby count is reset first; plumbing "00" returns before the pump-mismatch check,
            // so no pump message is raised.
            standby_pumps = 0;
            if (unitConfig.IsValue("plumbing", "00")) return;

            // Pumps are chosen for the unit's supply voltage, not the nominal one.
            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"),
                unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing"), unitVolt);

            //standby pump
            if (unitConfig.GetKey("plumbing").StartsWith("D"))
            {
                // Plumbing codes starting with "D" count every loaded pump as standby too.
                standby_pumps = ke.Results.Cooling.Pumps.Count;
            }

            //sum pump data to electrical characteristics
            foreach (var pump in ke.Results.Cooling.Pumps)
            {
                // Each pump's maximum input current is added to FLA and LRA only when those are
                // already positive, so zero values stay zero.
                if (ke.GeneralData.Electrics.FLA > 0)
                {
                    ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                }
                if (ke.GeneralData.Electrics.LRA > 0)
                {
                    ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
                }
            }

            //avoid editing weight at real accounting base
            bool isEmptyWeight = ke.GeneralData.Weight_empty > 0;
            // Diagram weights are added only to weights that are already positive, so zeroed
            // weights stay zero.
            bool isWorkingWeight = ke.GeneralData.Weight_working > 0;

            //sum diagram weight
            try
            {
                // Items 0 and 1 are the empty and working weight per exchanger; two exchangers
                // with two circuits add them twice, e.g. 50 and 60 give +100 and +120; two
                // exchangers with three circuits add items 2 and 3 on top.
                var loadPlumbingData = Generic.LoadGenericDiagram_NoCatch(unitCode, string.Empty, string.Empty, "50", unitConfig.GetKey("plumbing"));

                if (isEmptyWeight)
                    ke.GeneralData.Weight_empty += (int)loadPlumbingData[0];

                if (isWorkingWeight)
                    ke.GeneralData.Weight_working += (int)loadPlumbingData[1];

                if (ke.GeneralData.WaterExchanger.Number == 2 && ke.GeneralData.CoolingCircuit.CircuitNumber == 2)
                {
                    if (isEmptyWeight)
                        ke.GeneralData.Weight_empty += (int)loadPlumbingData[0];

                    if (isWorkingWeight)
                        ke.GeneralData.Weight_working += (int)loadPlumbingData[1];
                }

                if (ke.GeneralData.WaterExchanger.Number == 2 && ke.GeneralData.CoolingCircuit.CircuitNumber == 3)
                {
                    if (isEmptyWeight)
                        ke.GeneralData.Weight_empty += (int)loadPlumbingData[2];

                    if (isWorkingWeight)
                        ke.GeneralData.Weight_working += (int)loadPlumbingData[3];
                }
            }
            catch (Exception)
            {
                //no sense in empty weight and empty values
                ke.GeneralData.Weight_empty = 0;
                // Any failure while loading or reading the diagram zeroes both weights; the
                // pump-mismatch message is then added if no pumps were matched.
                ke.GeneralData.Weight_working = 0;
            }
            //manage lack of matching
            if (!ke.Results.hasPumps())
                ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
        }

        List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            // Uses the current configuration: size, version combined with fan group, and
            // application.
            return loadEnvelopes(unitConfig.GetKey("size"),
            Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
            unitConfig.GetKey("application"), operationMode);
        }

        List<Envelope> loadEnvelopes(string unitSize, string unitVersion, string unitApplication, Generic.eCalcWhere operationMode)
        {
            // Each envelope is split at the application's valve slicers.
            var envelopes = Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode);

            var valveValues = tValves.Find(unitApplication);

            foreach (var e in envelopes)
            {
                e.SplitFromXvalue(valveValues.Slicers, valveValues.EnvelopeIndex);
            }

            //splice only for partial recovery mode
            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                // Partial recovery only: an envelope tagged "dcp" is merged into the standard one
                // and dropped from the list, when both exist.
                var dcpEnvelope = envelopes.Find(env => env.Tag == "dcp");
                var standardEnvelope = envelopes.Find(env => env.Type == Envelope.EnvelopeType.Standard);

                if (standardEnvelope != null & dcpEnvelope != null)
                {
                    standardEnvelope.MergeWith(dcpEnvelope);
                    envelopes.Remove(dcpEnvelope);
                }
            }

            return envelopes;
        }

        double GetEfficiencyRatio(int type)
        {
            // Fan group J has no ratio and gets 0; otherwise the ratio is item type of the unit's
            // diagram row, with 0 used for ESEER.
            if (unitConfig.IsValue("fan_group", "J"))
            {
                return 0;
            }

            return Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), "0", "0")[type];
        }
        #endregion
    }
}
