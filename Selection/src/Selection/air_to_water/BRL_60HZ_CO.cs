/*
 * Drives selection and checking of a 60 Hz air-cooled, cooling-only chiller range on top of a
 * configuration engine that decodes commercial codes into keys such as size, version, application,
 * coil and fan_group. Init must run first: it binds or builds the engine and, through Setup, fixes
 * the design-point limits and the three valve entries that every later method reads. GetUnitData
 * loads catalogue data once per commercial code into the shared structure ke, then optionally runs
 * the performance calculation. That calculation, the option bounds, the unit search and the notes
 * all draw on one envelope builder, which also sets the valve-change flag read by GetNotes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static zentaVio.Generic;
using static PageDocument.Document;
using PageDocument.Charting;

namespace Selection.air_to_water
{
    class BRL_60HZ_CO : _Base
    {
        /// <summary>
        /// Commercial code whose data is currently held in ke; an empty value forces the next
        /// GetUnitData call to reload.
        /// </summary>
        private string oldComCode = String.Empty;
        /// <summary>
        /// Set from the engine's database search version and passed to LoadOldValues.
        /// </summary>
        private string unitVersion;
        /// <summary>
        /// Both voltages are chosen from the power_supply key and handed to the calculator as they
        /// are.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        private eSelectionType selType;
        /// <summary>
        /// Looked up by the application key value, both for envelope splitting and for the Y
        /// outlet-temperature limit.
        /// </summary>
        private ThermostaticValveCollection tValves = new ThermostaticValveCollection();
        /// <summary>
        /// Set while envelopes are built, when an X-valve unit runs below the valve's first slicer;
        /// GetNotes turns it into a warning.
        /// </summary>
        private bool showValveChange = false;



        /// <summary>
        /// Builds a private engine, so isEngineLinked stays false and later calls write their
        /// commercial code into it; only checking mode binds the engine to matches.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            this.unitCode = "BRL_60HZ";
            this.selType = sel_type;

            this.unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            this.unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            this.unitConfig.CommercialCode = commercial_code;
            this.isEngineLinked = false;

            this.Setup();
        }
        /// <summary>
        /// Reuses a caller's engine, so commercial codes are never written into it here; the
        /// selection type is read back from its BindToMatches flag.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            this.unitCode = "BRL_60HZ";
            this.selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selection;

            this.unitConfig = engine;
            this.isEngineLinked = true;

            this.Setup();
        }
        /// <summary>
        /// Cooling limits used as defaults and bounds: air from -10 to 46 with 35 as the default,
        /// outlet water from -6 to 18 with 7, and a water temperature difference from 3 to 10 with
        /// 5. EN 14511 handling is switched off for this family.
        /// </summary>
        private void Setup()
        {
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 46;
            COOLING_AIR = 35;

            COOLING_WATER_OUT_MIN = -6;
            COOLING_WATER_OUT_MAX = 18;
            COOLING_WATER_OUT = 7;

            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;

            this.UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            this.UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingOnly;
            this.UnitInfo.DisableEN14511 = true;

            this.showValveChange = false;
            this.tValves.Add(new ThermostaticValve("°", 4, 1));
            this.tValves.Add(new ThermostaticValve("X", 4, 1));
            this.tValves.Add(new ThermostaticValve("Y", 4, 0));
        }

        /// <summary>
        /// Returns false on a parse or load failure or on calculation errors. When the code is the
        /// one already loaded, only the working data is reset. The catalogue is not read again.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            //clear only if it is different
            if (this.oldComCode == unitDS.CommercialCode)
            {
                // For a repeated code, the engine is refreshed only when it is private, so it
                // matches unitDS before the calculation.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    //3-step flow - revert to original data and copy only water
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    // Messages raised while restoring the data stop the call before any
                    // calculation.
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // ke takes the caller's structure, and oldComCode is set before loading. A code
                // that does not parse or load is forgotten again, so the next call reloads it.
                ke = unitDS;
                this.oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                // The size key is read before the parse check, so a bad code may leave ke.UnitSize
                // holding whatever the engine returns.
                ke.UnitSize = unitConfig.GetKey("size");

                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                { this.oldComCode = string.Empty; return false; }

                unitVersion = unitConfig.ReadDbSearchVersion();


                ke.ClearData();

                // Power supply option 6 gives 220 V, option 7 gives 440 V, and any other value, an
                // empty one included, gives 380 V.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "6":
                        unitVolt = 220;
                        nominalVolt = 220;
                        break;
                    case "7":
                        unitVolt = 440;
                        nominalVolt = 440;
                        break;
                    default:
                        unitVolt = 380;
                        nominalVolt = 380;
                        break;
                }

                // A failed load records a non-clearable DataLoading message, then forgets the code
                // so a retry reloads it.
                if (!ke.LoadOldValues(this.unitCode, this.unitVersion, string.Empty))
                {
                    ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.DataLoading, Clearable = false });
                    this.oldComCode = string.Empty;
                    return false;
                }

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // The inlet reference is the outlet plus the design difference, 7 + 5 = 12.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // Up to size 04100, versions A and E use the exposed-fan drawing and the others
                // use the inline-fan drawing. Larger sizes always use the exposed-fan drawing. A
                // non-empty technical space adds the _SP suffix.
                if (unitConfig.IsSizeEqualToOrLessThan("04100"))
                {
                    if (unitConfig.IsValue("version", "A") | unitConfig.IsValue("version", "E"))
                        ke.GeneralData.Dimensions.DrawingName = String.Format("Square_ExposedFans_QEe{0}.jpg", ((ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty()) ? "" : "_SP"));
                    else
                        ke.GeneralData.Dimensions.DrawingName = String.Format("Square_InlineFans_QEe{0}.jpg", ((ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty()) ? "" : "_SP"));

                }
                else
                {
                    ke.GeneralData.Dimensions.DrawingName = String.Format("Square_ExposedFans_QEe{0}.jpg", ((ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty()) ? "" : "_SP"));
                }

                // Coil R or S and fan group J both zero the loaded weights. The same test sits in
                // the calculation-free path.
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }


                if (unitConfig.IsValue("fan_group", "J"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }

            }

            // The calculation runs on every call that asks for it, whether or not the code was
            // just reloaded.
            if (CalculateToo)
            {
                //working modes
                calcWorkingModes();
            }

            // For E-version non-ducted configurations, DCP options for remote control is not available.
            if (unitConfig.IsValue("fan_group", "J") | unitConfig.IsValue("version", "E"))
            {
                // This runs after calcWorkingModes, so it overrides the DCP state the calculator
                // just set.
                this.DCPXon = false;
            }

            // Hands the loaded or calculated structure back through the ref parameter.
            unitDS = ke;

            return !unitDS.Messages.HasErrors();
        }
        public override bool CanPartload() { return false; }

        /// <summary>
        /// Expects at least two controls, with the air temperature at index 0 and the outlet water
        /// temperature at index 1.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!this.isEngineLinked)
                unitConfig.CommercialCode = commercial_code;

            //update boundaries
            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTwout(ctrls[1]);
        }
        /// <summary>
        /// The mode argument is ignored on the local path, which always builds cooling envelopes. A
        /// linked engine holding a different code falls through to the base class.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!this.isEngineLinked)
                unitConfig.CommercialCode = commercialCode;


            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(eCalcWhere.Cooling);
            }

            return base.GetEnvelopes(commercialCode, mode);
        }
        /// <summary>
        /// Each pair holds the engine's unit code and the unit name followed by the concatenated
        /// option codes. Without the air_chiller key, or with no version key, the list stays empty.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<String> searchedKeys, sAWchiller referenceDS)
        {
            var list = new List<Tuple<string, string>>();
            var versions = new List<string>();

            if (!searchedKeys.Contains("air_chiller"))
            {
                return list;
            }
            if (searchedKeys.Contains("version-standard"))
            {
                versions.Add("°");
            }
            if (searchedKeys.Contains("version-highefficiency"))
            {
                versions.Add("A");
            }
            if (searchedKeys.Contains("version-lownoise-standard"))
            {
                versions.Add("L");
            }
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                versions.Add("E");
            }

            // Clone model selection to analyze all possible configurations
            var actOption = unitConfig.GetChosenOptions();
            var found = false;

            foreach (string size in unitConfig.ReadSizeList())
            {
                actOption[0] = size;
                foreach (string vers in versions)
                {
                    actOption[this.unitConfig.GetKeyIndex("version")] = vers;

                    // Check available fans
                    var fans = unitConfig.GetKeyOptionList("fan_group");
                    foreach (string tfans in fans)
                    {
                        // Reset for every fan group, so each size, version and fan combination
                        // adds at most one entry: the first application that passes the
                        // configuration check and whose envelope covers the reference outlet
                        // temperature.
                        found = false;
                        actOption[this.unitConfig.GetKeyIndex("fan_group")] = tfans;

                        // Check available applications
                        var applications = unitConfig.GetKeyOptionList("application");
                        foreach (string app in applications)
                        {
                            if (!found)
                            {
                                actOption[this.unitConfig.GetKeyIndex("application")] = app;

                                // The application value is passed where loadEnvelopes expects its
                                // unitVersion argument. It selects the valve and also resets
                                // showValveChange.
                                if (unitConfig.CheckConfiguration(actOption) && loadEnvelopes(actOption[this.unitConfig.GetKeyIndex("size")], actOption[this.unitConfig.GetKeyIndex("application")], eCalcWhere.Cooling).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                                {
                                    list.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", actOption.ToArray())));
                                    found = true;
                                }
                            }
                        }
                    }
                }
            }

            return list;
        }
        public override bool hasFanSpeedControl() { return unitConfig.IsValue("fan_group", "J"); }

        /// <summary>
        /// With no loaded data, or when warningOnly is false, the list comes back empty.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> retVal = new List<baseElement>();

            if (this.ke == null)
                return retVal;

            //Show warnings
            if (warningOnly)
            {
                if (showValveChange)
                    retVal.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_valveX", language)));
                if (this.DCPXon)
                    retVal.Add(new FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
            }

            return retVal;
        }

        private void UpdateCoolTBS(control_item tbox)
        {
            double min = COOLING_AIR_MIN;
            double max = COOLING_AIR_MAX;
            double def = COOLING_AIR;

            // Rounding to five decimals keeps floating noise at a limit from counting as out of
            // range.
            double val = Math.Round(tbox.value, 5);

            //manage selection configuration
            if (this.selType == eSelectionType.Checking && (unitConfig.IsValue("version", "°") | unitConfig.IsValue("version", "L")))
                max = 42;

            // Only out-of-range values are replaced with the default. The bounds are written to
            // the control either way.
            if (val < min | val > max)
                tbox.value = def;

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }
        private void UpdateCoolTwout(control_item tbox)
        {
            double min = COOLING_WATER_OUT_MIN;
            double max = COOLING_WATER_OUT_MAX;
            double def = COOLING_WATER_OUT;

            double val = Math.Round(tbox.value, 5);

            //manage selection configuration
            if (this.selType == eSelectionType.Checking)
            {
                // In checking mode, application ° raises the minimum outlet to 4. Application Y
                // takes the maximum and the default from the first slicer of its valve, so any
                // value above that slicer snaps down to it.
                if (unitConfig.IsValue("application", "°"))
                    min = 4;

                if (unitConfig.IsValue("application", "Y"))
                {
                    max = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                    def = max;
                }
            }

            if (val < min | val > max)
                tbox.value = def;

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Builds the calculator from the design constants, the exchanger data and nominal ratings
        /// in ke, the polynomial coefficients and the current envelopes. It runs the calculator on
        /// ke, then copies back its DCP state and its messages.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater brl60 = new AirToWater(new AirToWater.UnitInfo()
            {
                WaterOut_temperature = COOLING_WATER_OUT,
                DT = COOLING_WATER_DT,
                DT_min = COOLING_WATER_DT_MIN,
                DT_max = COOLING_WATER_DT_MAX,
                Kcoefficient = this.ke.GeneralData.WaterExchanger.Kcoefficient,
                Qmin = this.ke.GeneralData.WaterExchanger.MinimumFlow,
                Qmax = this.ke.GeneralData.WaterExchanger.MaximumFlow,
                coeff_capacity = loadPolyData(ePolyType.CoolingCapacity),
                coeff_power = loadPolyData(ePolyType.CoolingAbsorbed),
                Capacity = this.ke.GeneralData.Cooling.Capacity,
                Power = this.ke.GeneralData.Cooling.Power,
                Current = this.ke.GeneralData.Cooling.Current,
                Air_temperature = COOLING_AIR,
                DCPsetpoint = 10,
                envelopes = loadEnvelopes(eCalcWhere.Cooling)
            }, null, null, null, this.nominalVolt, this.unitVolt, this.ke.CalculationRule);
            // Passes on the base class setting for how the calculator treats its status when
            // errors occur.
            brl60.SkipStatusOnErrors = base.SkipStatusOnErrors;

            brl60.Run(this.ke);
            this.DCPXon = brl60.IsDCPactive;

            ke.Messages.AddRange(brl60.Messages);
        }
        /// <summary>
        /// Returns ten coefficients divided by 1000, so 1230.53020404231 becomes about 1.23053. Any
        /// other polynomial type returns ten zeros.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            var retVal = new double[10];

            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                    retVal[0] = 1230.53020404231;
                    retVal[1] = 41.791442303753;
                    retVal[2] = -25.8655387023733;
                    retVal[3] = 0.208777493679238;
                    retVal[4] = -0.201964369485873;
                    retVal[5] = 0.528765995606891;
                    retVal[6] = -0.00526245999585591;
                    retVal[7] = 0.000730973170650038;
                    retVal[8] = -0.000797817932745706;
                    retVal[9] = -0.00524444443919264;
                    break;

                case ePolyType.CoolingAbsorbed:
                    retVal[0] = 519.786990273254;
                    retVal[1] = 1.12417182910501;
                    retVal[2] = 26.6035893560681;
                    retVal[3] = 0.0111292961793247;
                    retVal[4] = 0.0341199942420396;
                    retVal[5] = -0.622852293505578;
                    retVal[6] = 0.00033929764892342;
                    retVal[7] = -0.00116841265355377;
                    retVal[8] = 0.00286396181335105;
                    retVal[9] = 0.00634074073759165;
                    break;
            }

            for (int i = 0; i <= 9; i++)
            {
                retVal[i] = retVal[i] / 1000.0;
            }

            return retVal;
        }

        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            // Uses the engine's current size and application keys.
            return this.loadEnvelopes(unitConfig.GetKey("size"), unitConfig.GetKey("application"), operationMode);
        }
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, eCalcWhere operationMode)
        {
            var retVal = new List<Envelope>();
            // The valve is found by the value passed as unitVersion, which both callers fill from
            // the application key.
            ThermostaticValve ValveInLoop = this.tValves.Find(unitVersion);
            // Cleared on every build, so the flag reflects only the most recent envelope,
            // including those built while searching units.
            this.showValveChange = false;
            Envelope env;

            // Normal
            env = new Envelope();
            // The first coordinate spans the outlet water range, -6 to 18, and the second the air
            // range. Sizes that sort after 08160 top out at 36 instead of 37 at a -6 outlet.
            if (String.Compare("08160", unitSize) < 0)
            {
                env.Add(-6, -10);
                env.Add(-6, 36);
                env.Add(0, 46);
                env.Add(7, 46);
                env.Add(18, 42);
                env.Add(18, -10);
            }
            else
            {
                env.Add(-6, -10);
                env.Add(-6, 37);
                env.Add(0, 46);
                env.Add(7, 46);
                env.Add(18, 42);
                env.Add(18, -10);
            }
            env.LocalizationTag = "std";
            env.Type = Envelope.EnvelopeType.Standard;
            retVal.Add(env, eCalcWhere.Cooling);

            foreach (Envelope e in retVal)
            {
                // Valves other than X, or a call with no loaded data, always split the envelope at
                // the valve's slicers.
                if (ValveInLoop.Name != "X" | this.ke == null)
                {
                    e.SplitFromXvalue(ValveInLoop.Slicers, ValveInLoop.EnvelopeIndex);
                }
                else
                {
                    // When an X valve is cooling below its first slicer, the envelope is drawn
                    // dashed and unfilled instead of split, and the valve warning is raised.
                    if (this.ke.Results.Cooling.ToDo && this.ke.Results.Cooling.WaterExchanger.OutletTemperature < ValveInLoop.Slicers[0])
                    {
                        e.BorderDashStyle = DashStyleType.Dash;
                        e.Fill = false;
                        this.showValveChange = true;
                    }
                    else
                    {
                        e.SplitFromXvalue(ValveInLoop.Slicers, ValveInLoop.EnvelopeIndex);
                    }
                }
            }

            return retVal;
        }
    }
}
