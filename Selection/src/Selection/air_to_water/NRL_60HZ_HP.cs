/*
 * Describes one air-to-water heat pump range to the selector: it sets operating limits, loads unit
 * data for a commercial code, runs the cooling, heating and recovery calculation, and builds
 * envelopes, notes and the technical document. Either Init overload is called first, and both end
 * in Setup. GetUnitData then loads the unit once per commercial code, including pumps, the pump
 * curve and the drawing, and calcWorkingModes feeds polynomial coefficients and envelopes into
 * AirToWater. The DCPXon flag and the inherited ke field are filled by GetUnitData and read
 * afterwards by GetNotes and TechnicalDocument, so those two return empty or null output until a
 * unit has been loaded.
 */
using Aldenex.Configurator;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using PageDocument;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Padding = System.Windows.Forms.Padding;

namespace Selection.air_to_water
{
    /// <summary>
    /// State is kept between calls: GetUnitData assigns ke and DCPXon, and the later document and
    /// note methods read them without reloading.
    /// </summary>
    class NRL_60HZ_HP : _Base
    {
        /// <summary>
        /// Commercial code of the last load that got past parsing in GetUnitData. A matching code
        /// skips the reload, and every failure path resets it to empty so the next call reloads
        /// from scratch instead of reusing half-loaded data.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Database version read for the current code. It is passed to LoadOldValues and to every
        /// curve read (pump curve and part-load curve), so it must be set before any of them.
        /// </summary>
        private string unitVersion;
        /// <summary>
        /// Set together with nominalVolt from the power_supply key in GetUnitData ("6" gives 230,
        /// "8" gives 575, any other value gives 460). Both go to AirToWater, and unitVolt also
        /// selects the pump list.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Two curve slots. Index 1 receives the pump curve read in GetUnitData and feeds the K
        /// coefficient in calcWorkingModes; index 0 receives the part-load curve read in GetNotes.
        /// </summary>
        private Generic.ISDIAGRAMS[] DVC = new Generic.ISDIAGRAMS[2];
        /// <summary>
        /// Selection or Checking. In Checking mode the Update methods narrow some input ranges.
        /// </summary>
        private Generic.eSelectionType selType;
        /// <summary>
        /// Valve data looked up by application code in loadEnvelopes to split the cooling envelope;
        /// it is filled in Setup.
        /// </summary>
        private ThermostaticValveCollection tValves = new ThermostaticValveCollection();

        /// <summary>
        /// Builds its own ConfigEngine from the unit code, with BindToMatches on only for Checking.
        /// Because isEngineLinked is false, later calls push their commercial code into this engine
        /// themselves.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            // The unit code is passed to LoadOldValues, the curve reads and LoadPumpList, so both
            // overloads must set the same value.
            unitCode = "NRL_60HZ";
            selType = sel_type;
            //
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            //
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Uses an engine owned elsewhere and infers the selection type from its BindToMatches
        /// flag. Setting isEngineLinked to true stops the other methods from overwriting that
        /// engine's commercial code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = "NRL_60HZ";
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selection;
            //
            unitConfig = engine;
            //
            isEngineLinked = true;
            Setup();
        }

        private void Setup()
        {
            // These limits and defaults are read by the Update methods for range checks, by
            // GetUnitData for the reference temperatures and by calcWorkingModes for the
            // calculator inputs. The cooling envelope in loadEnvelopes spans the same -8 to 18
            // water range and -10 to 46 air range.
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 46;
            COOLING_AIR = 35;

            COOLING_WATER_OUT_MIN = -8;
            COOLING_WATER_OUT_MAX = 18;
            COOLING_WATER_OUT = 6.7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5.56;

            HEATING_AIR_MIN = -15;
            HEATING_AIR_MAX = 42;
            HEATING_AIR = 7;

            HEATING_WATER_OUT_MIN = 20;
            HEATING_WATER_OUT_MAX = 55;
            HEATING_WATER_OUT = 45;
            HEATING_WATER_DT_MIN = 3;
            HEATING_WATER_DT_MAX = 10;
            HEATING_WATER_DT = 5;

            RECOVERY_WATER_OUT_MIN = 35;
            RECOVERY_WATER_OUT_MAX = 65;
            RECOVERY_WATER_OUT = 50;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;


            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;
            UnitInfo.DisableEN14511 = true;

            // One valve per application code, "°" and "X", both built with the same arguments;
            // loadEnvelopes picks the entry that matches the configured application.
            tValves.Add(new ThermostaticValve("°", 4, 1));
            tValves.Add(new ThermostaticValve("X", 4, 1));
        }


        /// <summary>
        /// Loads or refreshes unit data for unitDS.CommercialCode, optionally runs the calculation,
        /// and returns the result through unitDS. It returns false early when loading fails;
        /// otherwise it returns true unless HasErrors finds an error in ke.Messages.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // The code is the same as the last load, so the loaded data is kept and only the
            // inputs are refreshed and recalculated.
            if (oldComCode == unitDS.CommercialCode) // cambia solo l'acs
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // If any message is left in ke after this call, the method returns those
                    // messages and false before the calculation runs.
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
                // For a new code, unitDS is adopted as ke and the code is recorded before loading.
                // Every failure below clears oldComCode again.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;
                //
                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                // Reading the size is the first parse of the code. A parsing error ends the load
                // with false and adds no message.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }
                unitVersion = unitConfig.ReadDbSearchVersion();
                ke.ClearData();

                // Example: power_supply "8" gives 575 for both voltages, and any unlisted value
                // falls to 460.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "6":
                        unitVolt = 230;
                        nominalVolt = 230;
                        break;
                    case "8":
                        unitVolt = 575;
                        nominalVolt = 575;
                        break;
                    default:
                        unitVolt = 460;
                        nominalVolt = 460;
                        break;
                }

                // Only the first entry of the first array follows COOLING_WATER_DT; the other
                // values are fixed. A failure adds a non-clearable DataLoading message.
                if (!ke.LoadOldValues(unitCode, unitVersion, unitConfig.GetKey("heat_recovery"), new double[] { COOLING_WATER_DT, 5, 5, 5 }, new double[] { 9.48, 9.50, 42.50, 52.50 }))
                {
                    ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.DataLoading, Clearable = false });
                    oldComCode = string.Empty;
                    return false;
                }

                // imposto i valori sulla ds
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Reference points are derived from the Setup values: cooling inlet 6.7 + 5.56 =
                // 12.26 with outlet 6.7, heating inlet 45 - 5 = 40 with outlet 45, and heating wet
                // bulb 7 - 1 = 6.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = (COOLING_WATER_OUT + COOLING_WATER_DT);
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // Plumbing codes 01, P1, 02 and P2 read curve "7", and 03, P3, 04 and P4 read
                // curve "8", into DVC[1]. Any other code, such as 00, reads nothing and leaves
                // DVC[1] untouched.
                switch (unitConfig.GetKey("plumbing"))
                {
                    case "01":
                    case "P1":
                    case "02":
                    case "P2":
                        if (!Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out DVC[1], "7", string.Empty))
                        {
                            ke.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.None, message = Generic.eCalcMessages.EffectivePressure_Pump });
                            oldComCode = string.Empty;
                            return false;
                        }
                        break;
                    case "03":
                    case "P3":
                    case "04":
                    case "P4":
                        if (!Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out DVC[1], "8", string.Empty))
                        {
                            ke.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.None, message = Generic.eCalcMessages.EffectivePressure_Pump });
                            oldComCode = string.Empty;
                            return false;
                        }
                        break;
                }

                // Picks the dimension drawing by size band: up to 035 recessed fans, up to 075
                // inline, up to 125 exposed for version A or E and inline otherwise, and exposed
                // above that. "_SP" is appended when the technical space is not empty, so size
                // 100, version A, with an empty space gives Square_ExposedFans_QEe.jpg.
                if (unitConfig.IsSizeEqualToOrLessThan("035"))
                {
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_RecessedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else if (unitConfig.IsSizeEqualToOrLessThan("075"))
                {
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_InlineFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else if (unitConfig.IsSizeEqualToOrLessThan("125"))
                {
                    if (unitConfig.IsValue("version", "A") | unitConfig.IsValue("version", "E"))
                    {
                        ke.GeneralData.Dimensions.DrawingName = string.Format("Square_ExposedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                    }
                    else
                    {
                        ke.GeneralData.Dimensions.DrawingName = string.Format("Square_InlineFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                    }
                }
                else
                {
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_ExposedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }

                // Runs after LoadOldValues, so pump currents are added to freshly loaded
                // electrical values. It runs only for a new code, so the additions are not
                // repeated on recalculation.
                loadPlumbingData();

                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }

                if (unitConfig.IsValue("fan_group", "I"))
                {
                    // C/RP,C/ST,C/ECM
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }


            // Cleared first so DCPXon stays false when CalculateToo is false; otherwise
            // calcWorkingModes sets it from the calculator.
            DCPXon = false;
            if (CalculateToo)
            {
                calcWorkingModes();
            }

            // moving eer from cooling section to heatpump section
            unitDS.GeneralData.Cooling.IPLV = unitDS.GeneralData.Cooling.ESEER;
            unitDS.GeneralData.Cooling.ESEER = 0;

            // DCPX off? solo nrl60 C/RP+C/ST 
            if (unitConfig.IsValue("fan_group", "I") | unitConfig.IsValue("version", "E") | unitConfig.IsValue("heat_recovery", "D"))
            {
                // Fan group I, version E or heat recovery D always end with DCPXon false, whatever
                // the calculator reported. TechnicalDocument and GetNotes rely on this.
                DCPXon = false;
            }

            // certification
            if (unitConfig.IsSizeEqualToOrGreaterThan("080"))
            {
                // Sizes 080 and up drop the AHRI-air-550 certification from ke.
                ke.Certifications = Generic.RemoveCertification(ke.Certifications, "AHRI-air-550");
            }

            // Hands the loaded and calculated data back to the caller.
            unitDS = ke;

            return ListExtensions.HasErrors(ke.Messages) == false;
        }

        /// <summary>
        /// No part-load calculation is offered; GetNotes shows a fixed part-load table instead.
        /// </summary>
        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// ctrls must hold at least three items in a fixed order: cooling air, cooling water
        /// outlet, then heating water outlet. Each item is checked and bounded by its own Update
        /// method.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (isEngineLinked == false)
            {
                unitConfig.CommercialCode = commercial_code;
            }

            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTwout(ctrls[1]);
            UpdateHeatTwout(ctrls[2]);
        }

        /// <summary>
        /// Own envelopes are built only when the engine holds the requested code; otherwise the
        /// base class answers.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (isEngineLinked == false)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }

            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Lists each size, version and fan group for which some application passes
        /// CheckConfiguration and whose cooling and heating envelopes cover the reference outlet
        /// temperatures. Each tuple holds the unit code and the unit name followed by the joined
        /// option codes.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            var res = new List<Tuple<string, string>>();
            //
            // show this unit only if it's an accepted heat pump
            //
            if (searchedKeys.Contains("air_heatpump") == false)
            {
                return res;
            }

            // Only versions A and E can be offered; if neither key is searched, the list is empty.
            var chosen_versions = new List<string>();
            if (searchedKeys.Contains("version-highefficiency")) chosen_versions.Add("A");
            if (searchedKeys.Contains("version-lownoise-highefficiency")) chosen_versions.Add("E");
            //
            if (chosen_versions.Count == 0)
            {
                return res;
            }

            // cc is one mutable option array reused across all iterations. Index 0 holds the size,
            // and the other slots are found by key name.
            var cc = unitConfig.GetChosenOptions();
            List<Envelope> envC;
            bool hasMatch = false;

            // The size list drives the outer loop, and each size is tried with every chosen
            // version and fan group.
            foreach (string s in unitConfig.ReadSizeList())
            {
                cc[0] = s;

                foreach (string tb in chosen_versions)
                {
                    cc[unitConfig.GetKeyIndex("version")] = tb;

                    foreach (string fanGroup in unitConfig.GetKeyOptionList("fan_group"))
                    {
                        // Reset for each fan group, so at most one application is added per size,
                        // version and fan group. Later applications are still iterated but
                        // skipped.
                        hasMatch = false;
                        cc[unitConfig.GetKeyIndex("fan_group")] = fanGroup;

                        foreach (string rf in unitConfig.GetKeyOptionList("application"))
                        {
                            if (!hasMatch)
                            {
                                cc[unitConfig.GetKeyIndex("application")] = rf;

                                if (unitConfig.CheckConfiguration(cc))
                                {
                                    envC = loadEnvelopes(cc[unitConfig.GetKeyIndex("application")], cc[unitConfig.GetKeyIndex("fan_group")], Generic.eCalcWhere.Cooling);
                                    List<Envelope> envH = loadEnvelopes(cc[unitConfig.GetKeyIndex("application")], cc[unitConfig.GetKeyIndex("fan_group")], Generic.eCalcWhere.Heating);

                                    // Cooling envelopes put the water outlet on the x axis and
                                    // heating envelopes put it on the y axis (see loadEnvelopes),
                                    // which is why the two axis checks differ.
                                    if (envC.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature) && envH.IsInRangeOfYaxis((float)referenceDS.Results.Heating.WaterExchanger.OutletTemperature))
                                    {
                                        res.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", cc.ToArray())));
                                        // exit from "rf" loop
                                        hasMatch = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Version E and heat recovery D, which force DCPXon off in GetUnitData, also report fan
        /// speed control here.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            return unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("heat_recovery", "D") || unitConfig.IsValue("version", "E");
        }

        /// <summary>
        /// Returns null until a unit is loaded. Example: fan group J, version A, no recovery D,
        /// with DCP active, gives DCPon and DCPoff both true; version E with fan group J gives
        /// DCPon true and DCPoff false, because GetUnitData forced DCPXon off.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null) return null;

            bool DCPon = !unitConfig.IsValue("fan_group", "I") && (DCPXon == true || unitConfig.IsValue("heat_recovery", "D") || unitConfig.IsValue("version", "E"));
            bool DCPoff = DCPXon == true && (!unitConfig.IsValue("fan_group", "I") && !unitConfig.IsValue("heat_recovery", "D") && !unitConfig.IsValue("version", "E"));

            // The "plumbing" label is passed only when pumps are fitted; plumbing 00 passes null.
            return Generic.GetTechnicalDocument(language,
                                                unitConfig,
                                                "model",
                                                DCPon,
                                                DCPoff,
                                                false,

                                                ke.Results.Cooling.Capacity,
                                                ke.Results.Cooling.AirExchanger.DryTemperature,
                                                ke.Results.Cooling.WaterExchanger.InletTemperature,
                                                ke.Results.Cooling.WaterExchanger.OutletTemperature,
                                                ke.Results.Heating.Capacity,
                                                ke.Results.Heating.AirExchanger.DryTemperature,
                                                ke.Results.Heating.AirExchanger.WetTemperature,
                                                ke.Results.Heating.WaterExchanger.InletTemperature,
                                                ke.Results.Heating.WaterExchanger.OutletTemperature,
                                                ke.GeneralData.CoolingCircuit.CircuitNumber,
                                                ke.GeneralData.CoolingCircuit.CompressorNumber,
                                                ke.GeneralData.Cooling.AirExchanger.Number,
                                                ke.GeneralData.WaterExchanger.Connections(),
                                                unitConfig.IsValue("plumbing", "00") ? null : "plumbing",
                                                ke.Results.Cooling.Pumps.Count,
                                                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                                                ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                                                ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                                                ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,

                                                mSystem_converter);
        }

        /// <summary>
        /// warningOnly chooses between two note sets: the warnings (valve alert and DCPX accessory)
        /// or the part-load table.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var notes = new List<baseElement>();
            if (ke == null)
            {
                return notes;
            }

            if (warningOnly)
            {
                // set point DVX
                if (unitConfig.IsValue("application", "X") && ke.Results.Cooling.ToDo && ke.Results.Cooling.WaterExchanger.OutletTemperature < 4)
                {
                    // The alert appears for application X when cooling is calculated with an
                    // outlet below 4, the same bound UpdateCoolTwout enforces in Checking with
                    // recovery D.
                    notes.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_valveX", language)));
                }

                // accessory DCPX
                if (DCPXon)
                {
                    // Uses the DCPXon value left by the last GetUnitData.
                    notes.Add(new FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
                }
            }
            else
            {
                // partload
                if (Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out DVC[0], "1", string.Empty))
                {
                    // The table needs curve "1". If that curve cannot be read, no table is added
                    // and the list stays empty.
                    var conv = new FloatingDot();
                    conv.SetConversions(mSystem_converter);
                    conv.SetLocalization(language);
                    conv.ParseCertifications(ke.Certifications);

                    Table table = new Table(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_Title", language));
                    table.Margin = new Padding(0, 0, 0, 25);
                    table.BorderedRows = true;
                    table.ShowHeaderText = true;
                    {
                        // set columns
                        table.Columns.Add(new TableTextColumn("step", 25, StringAlignment.Center));    // percentage
                        table.Columns.Add(new TableTextColumn("air", 25, StringAlignment.Center));    // drybulb temp
                        table.Columns.Add(new TableTextColumn("weight", 25, StringAlignment.Center));    // coll percentage (useful circuits)
                        table.Columns.Add(new TableTextColumn("eer", 25, StringAlignment.Center));    // EER

                        // percentage
                        table.Columns[0].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                        table.Columns[0].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);

                        // dry temp
                        conv.Convert(1, FloatingDot.Units.AirTemperature);
                        // Converting the value 1 is used only to obtain conv.Symbol for the header
                        // unit; the same is done for the EER column.
                        table.Columns[1].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "tempAir", language);
                        table.Columns[1].HeaderUnit = conv.Symbol;

                        // coll percentage
                        table.Columns[2].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                        table.Columns[2].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);

                        // EER
                        conv.Convert(1, FloatingDot.Units.CoolingCOP_chiller);
                        table.Columns[3].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "EER", language);
                        table.Columns[3].HeaderUnit = conv.Symbol;
                    }

                    TableRow t_row;

                    // 100%
                    t_row = table.NewRow();
                    // Four fixed rows: load 100, 75, 50 and 25 at air 35, 26.65, 18.35 and 12.8,
                    // with weights 1, 42, 45 and 12, which sum to 100. Only the EER comes from the
                    // curve, at C[1,2,1] through C[1,2,4].
                    t_row[0].Cell.Add("100");
                    conv.Convert(35, FloatingDot.Units.AirTemperature);
                    t_row[1].Cell.Add(conv.ToString());
                    t_row[2].Cell.Add("1");
                    conv.Convert(DVC[0].Curv.C[1, 2, 1], FloatingDot.Units.CoolingCOP_chiller);
                    t_row[3].Cell.Add(conv.ToString());
                    table.Rows.Add(t_row);

                    // 75%
                    t_row = table.NewRow();
                    t_row[0].Cell.Add("75");
                    conv.Convert(26.65, FloatingDot.Units.AirTemperature);
                    t_row[1].Cell.Add(conv.ToString());
                    t_row[2].Cell.Add("42");
                    conv.Convert(DVC[0].Curv.C[1, 2, 2], FloatingDot.Units.CoolingCOP_chiller);
                    t_row[3].Cell.Add(conv.ToString());
                    table.Rows.Add(t_row);

                    // 50%
                    t_row = table.NewRow();
                    t_row[0].Cell.Add("50");
                    conv.Convert(18.35, FloatingDot.Units.AirTemperature);
                    t_row[1].Cell.Add(conv.ToString());
                    t_row[2].Cell.Add("45");
                    conv.Convert(DVC[0].Curv.C[1, 2, 3], FloatingDot.Units.CoolingCOP_chiller);
                    t_row[3].Cell.Add(conv.ToString());
                    table.Rows.Add(t_row);

                    // 25%
                    t_row = table.NewRow();
                    t_row[0].Cell.Add("25");
                    conv.Convert(12.8, FloatingDot.Units.AirTemperature);
                    t_row[1].Cell.Add(conv.ToString());
                    t_row[2].Cell.Add("12");
                    conv.Convert(DVC[0].Curv.C[1, 2, 4], FloatingDot.Units.CoolingCOP_chiller);
                    t_row[3].Cell.Add(conv.ToString());
                    table.Rows.Add(t_row);

                    notes.Add(table);
                }
            }

            return notes;
        }


        /// <summary>
        /// Resets the control to the default when its rounded value falls outside the range, then
        /// publishes the range. Rounding to 5 places keeps 46.000000001 at 46, so it stays inside.
        /// Example: in Checking with version L the maximum is 42, so 44 becomes 35.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox)
        {
            double min_val = COOLING_AIR_MIN;
            double max_val = COOLING_AIR_MAX;
            double def_val = COOLING_AIR;
            double curr_val = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                // In Checking, fan group "°" raises the minimum to 10, and version "°" or L lowers
                // the maximum to 42. The default 35 stays inside both.
                if (unitConfig.IsValue("fan_group", "°"))
                {
                    min_val = 10;
                }
                if (unitConfig.IsValue("version", "°") || unitConfig.IsValue("version", "L"))
                {
                    max_val = 42;
                }
            }

            // check for min e max
            if (curr_val < min_val || curr_val > max_val)
            {
                tbox.value = def_val;
            }

            tbox.minimum_value = min_val;
            tbox.maximum_value = max_val;
        }

        /// <summary>
        /// Uses the same reset rule. Only Checking with application X and recovery D raises the
        /// minimum to 4, so -2 becomes 6.7.
        /// </summary>
        private void UpdateCoolTwout(control_item tbox)
        {
            double min_val = COOLING_WATER_OUT_MIN;
            double max_val = COOLING_WATER_OUT_MAX;
            double def_val = COOLING_WATER_OUT;
            double curr_val = Math.Round(tbox.value, 5);

            // check for min e max
            if (selType == Generic.eSelectionType.Checking && unitConfig.IsValue("application", "X") && unitConfig.IsValue("heat_recovery", "D"))
            {
                min_val = 4;
            }

            // check for min e max
            if (curr_val < min_val || curr_val > max_val)
            {
                tbox.value = def_val;
            }

            tbox.minimum_value = min_val;
            tbox.maximum_value = max_val;
        }

        /// <summary>
        /// Checking lowers the maximum to 50 for version "°" or L and raises the minimum to 25 for
        /// sizes above 180. For example, size 200 with 22 resets to 45, which is inside both
        /// bounds.
        /// </summary>
        private void UpdateHeatTwout(control_item tbox)
        {
            double min_val = HEATING_WATER_OUT_MIN;
            double max_val = HEATING_WATER_OUT_MAX;
            double def_val = HEATING_WATER_OUT;
            double curr_val = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                if (unitConfig.IsValue("version", "°") || unitConfig.IsValue("version", "L"))
                {
                    max_val = 50;
                }
                if (unitConfig.IsSizeGreaterThan("180"))
                {
                    min_val = 25;
                }
            }

            // check for min e max
            if (curr_val < min_val || curr_val > max_val)
            {
                tbox.value = def_val;
            }

            tbox.minimum_value = min_val;
            tbox.maximum_value = max_val;
        }


        /// <summary>
        /// Builds calculator inputs for cooling, heating and, when requested, recovery, then runs
        /// AirToWater on ke and keeps its DCP flag and messages. It must run after GetUnitData has
        /// loaded ke and the pump curve, since it reads both.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater calc;

            AirToWater.UnitInfo unit_info_cool = new AirToWater.UnitInfo();
            AirToWater.UnitInfo unit_info_heat = new AirToWater.UnitInfo();
            AirToWater.UnitInfo unit_info_rec0 = new AirToWater.UnitInfo();
            unit_info_cool.WaterOut_temperature = COOLING_WATER_OUT;
            unit_info_cool.DT = COOLING_WATER_DT;
            unit_info_cool.DT_min = COOLING_WATER_DT_MIN;
            unit_info_cool.DT_max = COOLING_WATER_DT_MAX;
            // With pumps, the K coefficient comes from the first point of the pump curve in
            // DVC[1]; without pumps, the water exchanger's own value is used.
            if (ke.Results.Cooling.Pumps.Count > 0)
            {
                unit_info_cool.Kcoefficient = Calculator.CalcKcoeff((int)DVC[1].Curv.C[1, 1, 1], DVC[1].Curv.C[1, 2, 1]);
            }
            else
            {
                unit_info_cool.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            }
            unit_info_cool.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            unit_info_cool.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            // Coefficients arrive from loadPolyData already divided by 1000.
            unit_info_cool.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            unit_info_cool.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            unit_info_cool.Capacity = ke.GeneralData.Cooling.Capacity;
            unit_info_cool.Power = ke.GeneralData.Cooling.Power;
            unit_info_cool.Current = ke.GeneralData.Cooling.Current;

            unit_info_cool.Air_temperature = COOLING_AIR;
            unit_info_cool.DCPsetpoint = 10;
            // Envelopes follow the configured application and fan group. For application X they
            // also depend on the cooling outlet already in ke.
            unit_info_cool.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);


            unit_info_heat.Capacity = ke.GeneralData.Heating.Capacity;
            unit_info_heat.Power = ke.GeneralData.Heating.Power;
            unit_info_heat.Current = ke.GeneralData.Heating.Current;
            unit_info_heat.Air_temperature = HEATING_AIR;
            unit_info_heat.DCPsetpoint = 30;
            unit_info_heat.WaterOut_temperature = HEATING_WATER_OUT;
            unit_info_heat.DT = HEATING_WATER_DT;
            unit_info_heat.DT_min = HEATING_WATER_DT_MIN;
            unit_info_heat.DT_max = HEATING_WATER_DT_MAX;
            if (ke.Results.Heating.Pumps.Count > 0)
            {
                unit_info_heat.Kcoefficient = Calculator.CalcKcoeff((int)DVC[1].Curv.C[1, 1, 1], DVC[1].Curv.C[1, 2, 1]);
            }
            else
            {
                unit_info_heat.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            }
            unit_info_heat.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            unit_info_heat.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            // The heating coefficient set is chosen from the heating air dry temperature already
            // in ke, before the run.
            unit_info_heat.coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity);
            unit_info_heat.coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed);
            unit_info_heat.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);

            // Recovery inputs are filled only when recovery is requested; otherwise unit_info_rec0
            // is passed as freshly constructed. Heat recovery D sets only a capacity polynomial,
            // while other recovery types set capacity and absorbed polynomials.
            if (ke.Results.Recovery.ToDo)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    unit_info_rec0.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                }
                else
                {
                    unit_info_rec0.coeff_capacity = loadPolyData(Generic.ePolyType.TotalRecoveryCapacity);
                    unit_info_rec0.coeff_power = loadPolyData(Generic.ePolyType.TotalRecoveryAbsorbed);
                }
                unit_info_rec0.Capacity = ke.GeneralData.Recovery.Capacity;
                unit_info_rec0.Power = ke.GeneralData.Recovery.Power;
                unit_info_rec0.WaterOut_temperature = RECOVERY_WATER_OUT;
                unit_info_rec0.DT = RECOVERY_WATER_DT;
                unit_info_rec0.DT_min = RECOVERY_WATER_DT_MIN;
                unit_info_rec0.DT_max = RECOVERY_WATER_DT_MAX;
                unit_info_rec0.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                unit_info_rec0.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                unit_info_rec0.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // The second slot is passed as null, and the nominal and unit voltages passed here are
            // equal.
            calc = new AirToWater(unit_info_cool,
                                  null,
                                  unit_info_heat,
                                  unit_info_rec0,
                                  nominalVolt,
                                  unitVolt,
                                  ke.CalculationRule);

            calc.SkipStatusOnErrors = SkipStatusOnErrors;
            calc.Run(ke);

            // GetUnitData reads this value and may still force it off.
            DCPXon = calc.IsDCPactive;

            // MaxWaterFlow_Pump messages are dropped, and all others are appended to ke.
            ke.Messages.AddRange(calc.Messages.Where(o => o.message != Generic.eCalcMessages.MaxWaterFlow_Pump).ToList());
        }

        /// <summary>
        /// Returns ten coefficients for the requested curve type, chosen by configuration or by
        /// heating air temperature and scaled by 1/1000. A type with no case here returns ten
        /// zeros.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double[] poly = new double[10];

            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                    poly[0] = +1186.37428918913;
                    poly[1] = +27.479968978547;
                    poly[2] = -2.83311624826233;
                    poly[3] = +0.464104756564994;
                    poly[4] = +0.0223873056565454;
                    poly[5] = -0.335704606556117;
                    poly[6] = -0.0139506635144594;
                    poly[7] = -0.000111532311179156;
                    poly[8] = -0.0003258992215179;
                    poly[9] = +0.00259845148939518;

                    // Sizes above 035 in version E replace the whole set with a separate one.
                    if (unitConfig.IsSizeGreaterThan("035") & unitConfig.IsValue("version", "E"))
                    {
                        poly[0] = +1230.53020404231;
                        poly[1] = +41.791442303753;
                        poly[2] = -25.8655387023733;
                        poly[3] = +0.208777493679238;
                        poly[4] = -0.201964369485873;
                        poly[5] = +0.528765995606891;
                        poly[6] = -0.00526245999585591;
                        poly[7] = +0.000730973170650038;
                        poly[8] = -0.000797817932745706;
                        poly[9] = -0.00524444443919264;
                    }

                    break;

                case Generic.ePolyType.CoolingAbsorbed:
                    poly[0] = +630.890681895341;
                    poly[1] = +9.19166202221348;
                    poly[2] = -3.11566584076076;
                    poly[3] = +0.0027815336087344;
                    poly[4] = -0.00562616020684312;
                    poly[5] = +0.416969239279758;
                    poly[6] = -0.000158451089804721;
                    poly[7] = +3.76671358211005e-05;
                    poly[8] = +7.40031211981769e-05;
                    poly[9] = -0.002246037751503;

                    if (unitConfig.IsSizeGreaterThan("035") & unitConfig.IsValue("version", "E"))
                    {
                        poly[0] = +519.786990273254;
                        poly[1] = +1.12417182910501;
                        poly[2] = +26.6035893560681;
                        poly[3] = +0.0111292961793247;
                        poly[4] = +0.0341199942420396;
                        poly[5] = -0.622852293505578;
                        poly[6] = +0.00033929764892342;
                        poly[7] = -0.00116841265355377;
                        poly[8] = +0.00286396181335105;
                        poly[9] = +0.00634074073759165;
                    }

                    break;

                case Generic.ePolyType.HeatingCapacity:
                    // Heating capacity has three bands by heating air dry temperature: above 5,
                    // above 2 up to 5, and 2 or below. For example, 7 uses the first set, 3 the
                    // second and 2 the third.
                    if (ke.Results.Heating.AirExchanger.DryTemperature > 5)
                    {
                        poly[0] = +918.335761888297;
                        poly[1] = +45.6189944930384;
                        poly[2] = -6.21545591131078;
                        poly[3] = -1.3646001588328;
                        poly[4] = +0.102713514106275;
                        poly[5] = +0.113265303892334;
                        poly[6] = +0.0142978607310214;
                        poly[7] = -0.00110621982340229;
                        poly[8] = -0.000612244890135402;
                        poly[9] = -0.00177777776228696;
                    }
                    else if (ke.Results.Heating.AirExchanger.DryTemperature > 2)
                    {
                        poly[0] = +652.116793180272;
                        poly[1] = +40.0968199080802;
                        poly[2] = -2.38631648725801;
                        poly[3] = +8.06305303029908;
                        poly[4] = -0.218551632175472;
                        poly[5] = +0.0520656384220829;
                        poly[6] = +0.36208333333329;
                        poly[7] = -0.0213363636362931;
                        poly[8] = -0.00247104247077162;
                        poly[9] = -0.00100000001000727;
                    }
                    else
                    {
                        poly[0] = +656.29016717697;
                        poly[1] = +14.5510549824852;
                        poly[2] = +2.16795552316531;
                        poly[3] = +1.10222593512835;
                        poly[4] = +0.199543603066286;
                        poly[5] = +0.00209325685832283;
                        poly[6] = +0.00282980599901198;
                        poly[7] = -0.0199256433644285;
                        poly[8] = -0.00676587301571167;
                        poly[9] = -0.00100000002137778;
                    }

                    break;

                case Generic.ePolyType.HeatingAbsorbed:
                    // Absorbed power has two bands: above 5, or 5 and below.
                    if (ke.Results.Heating.AirExchanger.DryTemperature > 5)
                    {
                        poly[0] = -395.743070535742;
                        poly[1] = +0.174961698704707;
                        poly[2] = +65.7201023579214;
                        poly[3] = +0.0954823732108099;
                        poly[4] = -0.00976278744291037;
                        poly[5] = -1.2597550045069;
                        poly[6] = -0.00224884666178873;
                        poly[7] = -0.000164318387676329;
                        poly[8] = +0.000188080239899625;
                        poly[9] = +0.0108000105173802;
                    }
                    else
                    {
                        poly[0] = -408.192581157641;
                        poly[1] = +2.88348360920318;
                        poly[2] = +64.3013430725925;
                        poly[3] = +0.677568181833568;
                        poly[4] = +0.0349286333849151;
                        poly[5] = -1.2342857142583;
                        poly[6] = +0.0316666666666666;
                        poly[7] = -0.000501515151856319;
                        poly[8] = -0.000408163266597864;
                        poly[9] = +0.0106666666664312;
                    }

                    break;

                case Generic.ePolyType.PartialRecoveryCapacity:
                    poly[0] = +31.9333146746026;
                    poly[1] = -5.84521514124199;
                    poly[2] = +166.69250008687;
                    poly[3] = +0.124234727935255;
                    poly[4] = -4.29212232676972;
                    poly[5] = -0.0668038620857006;
                    poly[6] = +0.000268415082494984;
                    poly[7] = +0.024185228613872;
                    poly[8] = +0.00339422340428412;
                    poly[9] = +0.00815599401315713;

                    break;
            }

            // Scales every coefficient by 1/1000, so 1186.374… becomes 1.186374….
            for (int i = 0; i <= 9; i++)
            {
                poly[i] /= 1000;
            }

            return poly;
        }

        /// <summary>
        /// Nothing is loaded for plumbing 00. Pumps for the size, plumbing code and unitVolt go to
        /// cooling and heating. Each cooling pump's maximum input current is added to whichever of
        /// FLA, LRA, MCA and MOP are already above zero, so FLA 40 with two 3.5 pumps gives 47 and
        /// FLA 0 stays 0. A non-clearable PumpMissedMatch message is added when no pumps result.
        /// </summary>
        private void loadPlumbingData()
        {
            if (unitConfig.IsValue("plumbing", "00"))
            {
                return;
            }

            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("plumbing"), unitVolt);
            ke.Results.Heating.Pumps = ObjectExtensions.DeepCopy(ke.Results.Cooling.Pumps);

            foreach (pumpData p in ke.Results.Cooling.Pumps)
            {
                if (ke.GeneralData.Electrics.FLA > 0)
                {
                    ke.GeneralData.Electrics.FLA += p.MaximumInputCurrent;
                }
                if (ke.GeneralData.Electrics.LRA > 0)
                {
                    ke.GeneralData.Electrics.LRA += p.MaximumInputCurrent;
                }
                if (ke.GeneralData.Electrics.MCA > 0)
                {
                    ke.GeneralData.Electrics.MCA += p.MaximumInputCurrent;
                }
                if (ke.GeneralData.Electrics.MOP > 0)
                {
                    ke.GeneralData.Electrics.MOP += p.MaximumInputCurrent;
                }
            }

            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        /// <summary>
        /// Uses the configured application and fan group.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("application"), unitConfig.GetKey("fan_group"), operationMode);
        }

        /// <summary>
        /// Heating returns one standard envelope. Cooling returns one standard envelope whose
        /// corner differs for sizes 200 and up, split by the application's valve data.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitApplication, string unitFan, Generic.eCalcWhere operationMode)
        {
            List<Envelope> envs = new List<Envelope>();
            Envelope env;

            ThermostaticValve tValve = tValves.Find(unitApplication);

            if (operationMode == Generic.eCalcWhere.Heating)
            {
                env = new Envelope();
                if (unitFan == "I")
                {
                    env.Add(-15, 25);
                    env.Add(-15, 40);
                    env.Add(-3, 55);
                    env.Add(+42, 55);
                    env.Add(+42, 25);
                }
                else
                {
                    env.Add(-15, 25);
                    env.Add(-15, 40);
                    env.Add(-3, 55);
                    env.Add(+30, 55);
                    env.Add(+30, 25);
                }
                env.LocalizationTag = "std";
                env.Type = Envelope.EnvelopeType.Standard;
                envs.Add(env, operationMode);
            }
            else
            {
                env = new Envelope();
                // Sizes below 200 have a corner at (-6, 36) and larger ones at (-6, 37); all other
                // points are identical.
                if (unitConfig.IsSizeLessThan("200"))
                {
                    env.Add(-8, -10);
                    env.Add(-8, 33);
                    env.Add(-6, 36);
                    env.Add(+0, 46);
                    env.Add(+7, 46);
                    env.Add(+18, 42);
                    env.Add(+18, -10);
                }
                else
                {
                    env.Add(-8, -10);
                    env.Add(-8, 33);
                    env.Add(-6, 37);
                    env.Add(+0, 46);
                    env.Add(+7, 46);
                    env.Add(+18, 42);
                    env.Add(+18, -10);
                }
                env.LocalizationTag = "std";
                env.Type = Envelope.EnvelopeType.Standard;
                envs.Add(env, operationMode);

                foreach (Envelope e in envs)
                {
                    // For application X, the split index drops by one when the cooling outlet is
                    // below the valve's first slicer value. Other applications always use the
                    // valve's own index.
                    if (unitConfig.IsValue("application", "X"))
                    {
                        if (ke.Results.Cooling.WaterExchanger.OutletTemperature >= tValve.Slicers[0])
                        {
                            e.SplitFromXvalue(tValve.Slicers, tValve.EnvelopeIndex);
                        }
                        else
                        {
                            e.SplitFromXvalue(tValve.Slicers, tValve.EnvelopeIndex - 1);
                        }
                    }
                    else
                    {
                        e.SplitFromXvalue(tValve.Slicers, tValve.EnvelopeIndex);
                    }
                }
            }

            return envs;
        }
    }
}
