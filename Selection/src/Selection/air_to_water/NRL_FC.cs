/*
 * Models an air-condensed chiller with free cooling for selection and calculation. Init binds a
 * configuration engine and calls Setup, which fixes the cooling and free-cooling temperature
 * limits and fills the valve list. GetUnitData loads unit data from the database once per
 * commercial code into the shared data set ke, applies option-driven changes, and then runs
 * calcWorkingModes. calcWorkingModes gathers polynomial coefficients, pump-based K coefficients
 * and envelopes, and hands them to AirToWater. showValveChange is written by loadEnvelopes and
 * read by GetNotes, so notes reflect the latest envelope build.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using Newtonsoft.Json.Linq;
using static PageDocument.Document;
using System;
using System.Collections.Generic;

namespace Selection.air_to_water
{
    class NRL_FC : _Base
    {
        /// <summary>
        /// Commercial code whose data is loaded in ke. It is reset to empty after a parsing or
        /// loading failure, so the next GetUnitData call with the same code loads again.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// Database search version read from the engine. It is used both by LoadOldValues and by
        /// the curve read in calcWorkingModes.
        /// </summary>
        private string unitVersion;
        /// <summary>
        /// Set to 230 when the power_supply key is "1" and to 400 otherwise. It is passed to pump
        /// loading and to AirToWater.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        private Generic.eSelectionType selType;
        /// <summary>
        /// Only loadEnvelopes sets this flag, and each call of loadEnvelopes first clears it.
        /// GetNotes turns it into a warning.
        /// </summary>
        private bool showValveChange = false;
        /// <summary>
        /// Looked up by the value of the application key in UpdateCoolTwout and loadEnvelopes.
        /// </summary>
        private ThermostaticValveCollection tValves = new ThermostaticValveCollection();

        /// <summary>
        /// Builds a private engine from the unit code. BindToMatches is on only for Checking
        /// selections. Because isEngineLinked is false, later calls write their commercial code
        /// into this engine.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = "NRL";
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Adopts an external engine and derives the selection type from its BindToMatches, the
        /// reverse of the other overload. With isEngineLinked true, later calls leave the engine's
        /// CommercialCode untouched.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = "NRL";
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Quick;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Both Init overloads call this last, so the limits exist before any GetUnitData,
        /// UpdateOptions or envelope call.
        /// </summary>
        private void Setup()
        {
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 44;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = -6;
            COOLING_WATER_OUT_MAX = 18;
            COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;

            // Free-cooling water inlet limits follow from the cooling outlet limits plus the
            // delta-T limits: -6 + 3 = -3 and 18 + 10 = 28.
            FREECOOLING_WATER_IN_MIN = COOLING_WATER_OUT_MIN + COOLING_WATER_DT_MIN;
            FREECOOLING_WATER_IN_MAX = COOLING_WATER_OUT_MAX + COOLING_WATER_DT_MAX;
            FREECOOLING_AIR_MIN = -20;
            // The air maximum stays 2 degrees below the water inlet maximum: 28 - 2 = 26.
            FREECOOLING_AIR_MAX = FREECOOLING_WATER_IN_MAX - 2;
            FREECOOLING_AIR = 2;

            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.FreeCooling;

            showValveChange = false;
            // Each valve is registered under the application key value that selects it. Its
            // slicers later bound the outlet range and split the cooling envelope.
            tValves.Add(new ThermostaticValve("°", 4, 1));
            tValves.Add(new ThermostaticValve("X", 4, 1));
            tValves.Add(new ThermostaticValve("Y", 4, 0));
        }

        /// <summary>
        /// Two paths. If the commercial code matches the one already loaded, ke is refreshed from
        /// unitDS through ClearAndCopyDataButKeepingPumps instead of reloading from the database.
        /// Otherwise a full load runs. Either way, the working modes are calculated when
        /// CalculateToo is set. The method returns false on parse or load failure, or when ke ends
        /// with errors.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Any message left in ke after the refresh aborts before calculation and is
                    // copied back to the caller.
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
                // ke takes the caller's data set, and the code is recorded before loading. Every
                // failure exit below clears oldComCode again.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;
                if (!isEngineLinked) unitConfig.CommercialCode = ke.CommercialCode;

                // UnitSize is read before the parse check, so it is set even when the method then
                // returns false.
                ke.UnitSize = unitConfig.GetKey("size");
                // A parsing error in the commercial code ends here with no message added, and
                // oldComCode is cleared, so a later call with the same code loads again.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) { oldComCode = string.Empty; return false; }

                unitVersion = unitConfig.ReadDbSearchVersion();

                ke.ClearData();

                if (unitConfig.GetKey("power_supply") == "1")
                {
                    unitVolt = 230;
                    nominalVolt = 230;
                }
                else
                {
                    unitVolt = 400;
                    nominalVolt = 400;
                }

                //------------------------------------------------------------------ load from db
                if (!ke.LoadOldValues(unitCode, unitVersion, "°", null, null))
                {
                    ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.DataLoading, Clearable = false });
                    oldComCode = string.Empty;
                    return false;
                }

                // Zeroing FLA and LRA here, before loadPlumbingData, keeps them at zero. Pump
                // currents are added only to values above zero.
                if (unitConfig.IsValue("power_supply", "1"))
                {
                    ke.GeneralData.Electrics.FLA = 0;
                    ke.GeneralData.Electrics.LRA = 0;
                }

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // The reference inlet is the outlet plus delta T: 7 + 5 = 12.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDB = FREECOOLING_AIR;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = FREECOOLING_AIR_MAX;
                ke.GeneralData.FreeCooling.referenceWaterTemperatureIN = FREECOOLING_WATER_IN;

                // drawing name set by size and version
                if (unitConfig.IsSizeEqualToOrLessThan("0350"))
                {
                    // Sizes up to 0350 use recessed fans, up to 0650 inline fans, and up to 1250
                    // exposed fans for version A or E and inline otherwise. Larger sizes use
                    // exposed fans. The _SP suffix is added whenever the technical space is not
                    // empty.
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_RecessedFans_QEe{0}.jpg",
                        ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else if (unitConfig.IsSizeEqualToOrLessThan("0650"))
                {
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_InlineFans_QEe{0}.jpg",
                        ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else if (unitConfig.IsSizeEqualToOrLessThan("1250"))
                {
                    if (unitConfig.IsValue("version", "A") |
                    unitConfig.IsValue("version", "E"))
                    {
                        ke.GeneralData.Dimensions.DrawingName = string.Format("Square_ExposedFans_QEe{0}.jpg",
                            ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                    }
                    else
                    {
                        ke.GeneralData.Dimensions.DrawingName = string.Format("Square_InlineFans_QEe{0}.jpg",
                            ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                    }
                }
                else
                {
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_ExposedFans_QEe{0}.jpg",
                        ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }

                // Runs after the electrical values are set, because it adds pump currents to them.
                loadPlumbingData();

                //------------------------------------------------------------------ options code related changes
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    // Coil R or S, like fan group J below, clears both weights and leaves nothing
                    // in their place.
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }

                if (unitConfig.IsValue("fan_group", "J"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            } // end check of com code

            //------------------------------------------------------------------ calculating working modes
            DCPXon = false;
            // DCPXon is reset first, so it stays false when no calculation runs. Both the cached
            // and the freshly loaded paths reach this step.
            if (CalculateToo) 
                calcWorkingModes();

            // The caller's reference now points to ke. The result is true unless ke holds error
            // messages.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// Only the first control is used, passed on as the cooling water outlet box. An empty list
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;
            UpdateCoolTwout(ctrls[0]);
        }

        /// <summary>
        /// Local envelopes are built only when the engine holds the requested code after the
        /// optional assignment. Otherwise the base class answers for that code.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;
            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }
            else
            {
                return base.GetEnvelopes(commercialCode, mode);
            }
        }

        public override bool hasFanSpeedControl()
        {
            return true;
        }

        /// <summary>
        /// Returns null until both data and engine exist. The document uses the last calculated
        /// results, so it should follow GetUnitData with calculation. The plumbing label is omitted
        /// when plumbing is "00".
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null) return null;

            return Generic.GetTechnicalDocument(language, unitConfig, "model", true, false, false,
                ke.Results.Cooling.Capacity,
                ke.Results.Cooling.AirExchanger.DryTemperature,
                ke.Results.Cooling.WaterExchanger.InletTemperature,
                ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.Results.FreeCooling.Capacity,
                ke.Results.FreeCooling.AirExchanger.DryTemperature,
                ke.Results.FreeCooling.WaterExchanger.InletTemperature,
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
        /// A request for all notes returns an empty list. Warnings contain only the valve alert,
        /// which depends on the flag left by the last loadEnvelopes call.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> notes = new List<baseElement>();
            if (ke == null ) return notes;
            if (warningOnly)
            {
                if (showValveChange) notes.Add(new PageDocument.Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_valveX", language)));
            }
            return notes;
        }


        #region --- privates ------------
        /// <summary>
        /// Sets the range of the outlet box and resets an out-of-range value to a default instead
        /// of clamping it. Example: with the default range -6 to 18, an entry of 20 becomes 7. In
        /// Checking mode with application Y, the maximum and the reset value both become that
        /// valve's first slicer.
        /// </summary>
        private void UpdateCoolTwout(control_item tbox)
        {
            double slicer1, slicer2, previousValue;
            // Rounding to five decimals avoids rejecting a value that differs from a limit only by
            // floating-point noise.
            double newValue = Math.Round(tbox.value, 5);

            slicer1 = COOLING_WATER_OUT_MIN;
            slicer2 = COOLING_WATER_OUT_MAX;
            previousValue = COOLING_WATER_OUT;

            if (this.selType == Generic.eSelectionType.Checking)
            {
                // For application X, heat recovery D raises the minimum to 4. Otherwise versions °
                // and L keep it at -6.
                if (unitConfig.IsValue("application", "X"))
                {
                    if (unitConfig.IsValue("heat_recovery", "D"))
                        slicer1 = 4;
                    else if (unitConfig.IsValue("version", "°") ||
                        unitConfig.IsValue("version", "L"))
                        slicer1 = -6;
                }
                if (unitConfig.IsValue("application", "Y"))
                {
                    // The first slicer of the matching valve caps the outlet temperature.
                    slicer2 = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                    previousValue = slicer2;
                    if (unitConfig.IsValue("version", "°") ||
                        unitConfig.IsValue("version", "L"))
                        slicer1 = -6;
                }
            }

            if (newValue < slicer1 || newValue > slicer2)
                tbox.value = previousValue;

            tbox.minimum_value = slicer1;
            tbox.maximum_value = slicer2;
        }

        /// <summary>
        /// Requires ke to be loaded by GetUnitData first. It reads the curve diagram and fills
        /// cooling and free-cooling parameters. The last index of C selects the circuit: 1 for
        /// cooling, 2 for free cooling. After the run, its messages and DCP state are copied back.
        /// </summary>
        private void calcWorkingModes()
        {
            Generic.ISDIAGRAMS eserDis;
            AirToWater calc;
            AirToWater.UnitInfo awParams = new AirToWater.UnitInfo();
            AirToWater.UnitInfo fcParams = new AirToWater.UnitInfo();

            Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out eserDis, "2", string.Empty);

            // define cooling circuit's parameters
            awParams.WaterOut_temperature = COOLING_WATER_OUT;
            awParams.DT = COOLING_WATER_DT;
            awParams.DT_min = COOLING_WATER_DT_MIN;
            awParams.DT_max = COOLING_WATER_DT_MAX;
            // With pumps, K comes from the curve diagram. Without pumps, the exchanger's stored K
            // is used.
            if (ke.Results.Cooling.Pumps.Count > 0)
                awParams.Kcoefficient = Calculator.CalcKcoeff((int)eserDis.Curv.C[1, 1, 1], eserDis.Curv.C[1, 2, 1]);
            else
                awParams.Kcoefficient = this.ke.GeneralData.WaterExchanger.Kcoefficient;

            awParams.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            awParams.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            awParams.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            awParams.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            awParams.Capacity = ke.GeneralData.Cooling.Capacity;
            awParams.Power = ke.GeneralData.Cooling.Power;
            awParams.Current = ke.GeneralData.Cooling.Current;
            awParams.Air_temperature = COOLING_AIR;

            awParams.DCPsetpoint = 10;
            // The cooling envelope is split or dashed according to the outlet temperature already
            // in ke.Results, that is, the result of the previous run.
            awParams.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            // define freecooling circuit's parameters
            if (ke.Results.FreeCooling.Pumps.Count > 0)
                fcParams.Kcoefficient = Calculator.CalcKcoeff((int)eserDis.Curv.C[1, 1, 2], eserDis.Curv.C[1, 2, 2]);
            else
                fcParams.Kcoefficient = this.ke.GeneralData.FreeCoolingExchanger.Kcoefficient;

            fcParams.Capacity = ke.GeneralData.FreeCooling.Capacity;
            fcParams.FanPower = ke.GeneralData.FreeCooling.Power;
            fcParams.Air_temperature = FREECOOLING_AIR;
            fcParams.WaterOut_temperature = this.FREECOOLING_WATER_IN;

            // load double check coeffs ( only for verifying )
            fcParams.coeff_capacity = loadPolyData(Generic.ePolyType.FreeCoolingCapacity_AirMode);

            // This loadEnvelopes call runs after the cooling one and also resets showValveChange,
            // whose value then comes from this later call.
            fcParams.envelopes = loadEnvelopes(Generic.eCalcWhere.FreeCooling);

            // nominalVolt and unitVolt are always equal here, both 230 or both 400. Run writes its
            // results into ke.
            calc = new AirToWater(awParams, fcParams, null, null, nominalVolt, unitVolt, ke.CalculationRule);
            calc.SkipStatusOnErrors = SkipStatusOnErrors;
            calc.Run(ke);
            DCPXon = calc.IsDCPactive;
            ke.Messages.AddRange(calc.Messages);
        }

        /// <summary>
        /// Returns ten coefficients per polynomial type, all divided by 1000 at the end. For
        /// example, 1186.37428918913 becomes 1.18637428918913. A type without a case returns ten
        /// zeros.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double[] ret = new double[10];

            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                    ret[0] = 1186.37428918913;
                    ret[1] = 27.479968978547;
                    ret[2] = -2.83311624826233;
                    ret[3] = 0.464104756564994;
                    ret[4] = 0.0223873056565454;
                    ret[5] = -0.335704606556117;
                    ret[6] = -0.0139506635144594;
                    ret[7] = -0.000111532311179156;
                    ret[8] = -0.0003258992215179;
                    ret[9] = 0.00259845148939518;
                    // Sizes above 0350 with version L or E switch to the second coefficient set.
                    // The non-short-circuit operators evaluate every check.
                    if (unitConfig.IsSizeGreaterThan("0350") & (unitConfig.IsValue("version", "L") |
                        unitConfig.IsValue("version", "E")))
                    {
                        ret[0] = 1230.53020404231;
                        ret[1] = 41.791442303753;
                        ret[2] = -25.8655387023733;
                        ret[3] = 0.208777493679238;
                        ret[4] = -0.201964369485873;
                        ret[5] = 0.528765995606891;
                        ret[6] = -0.00526245999585591;
                        ret[7] = 0.000730973170650038;
                        ret[8] = -0.000797817932745706;
                        ret[9] = -0.00524444443919264;
                    }
                    break;
                case Generic.ePolyType.CoolingAbsorbed:
                    ret[0] = 630.890681895341;
                    ret[1] = 9.19166202221348;
                    ret[2] = -3.11566584076076;
                    ret[3] = 0.0027815336087344;
                    ret[4] = -0.00562616020684312;
                    ret[5] = 0.416969239279758;
                    ret[6] = -0.000158451089804721;
                    ret[7] = 0.0000376671358211005;
                    ret[8] = 0.0000740031211981769;
                    ret[9] = -0.002246037751503;
                    if (unitConfig.IsSizeGreaterThan("0350") & (unitConfig.IsValue("version", "L") |
                        unitConfig.IsValue("version", "E")))
                    {
                        ret[0] = 519.786990273254;
                        ret[1] = 1.12417182910501;
                        ret[2] = 26.6035893560681;
                        ret[3] = 0.0111292961793247;
                        ret[4] = 0.0341199942420396;
                        ret[5] = -0.622852293505578;
                        ret[6] = 0.00033929764892342;
                        ret[7] = -0.00116841265355377;
                        ret[8] = 0.00286396181335105;
                        ret[9] = 0.00634074073759165;
                    }
                    break;
                case Generic.ePolyType.FreeCoolingCapacity_AirMode:
                    // The free-cooling set depends only on whether the version is A, not on size.
                    if (unitConfig.IsValue("version", "A"))
                    {
                        ret[0] = -0.891937103556104;
                        ret[1] = 75.3533806103411;
                        ret[2] = -75.6161637151739;
                        ret[3] = 0.0924619087628341;
                        ret[4] = -0.22366754846486;
                        ret[5] = 0.0967731468760868;
                        ret[6] = 0.000345973684173168;
                        ret[7] = 0.000295677152512164;
                        ret[8] = 0.00416197391037648;
                        ret[9] = -0.00103706686687356;

                    }
                    else
                    {
                        ret[0] = -0.605616884917969;
                        ret[1] = 75.2738196876885;
                        ret[2] = -75.52495418294;
                        ret[3] = 0.0977014755503283;
                        ret[4] = -0.22459676722342;
                        ret[5] = 0.0939180727092854;
                        ret[6] = 0.000258516231388859;
                        ret[7] = 0.000256558832442291;
                        ret[8] = 0.00420322839253567;
                        ret[9] = -0.0012746157336224;
                    }
                    break;
            }

            for (int i = 0; i <= 9; i++)
            {
                ret[i] /= 1000;
            }

            return ret;
        }

        /// <summary>
        /// Does nothing when plumbing is "00". Otherwise the free-cooling pumps get a deep copy of
        /// the cooling list, so later changes to one list don't reach the other. Each pump's
        /// maximum input current is added only to FLA and LRA values already above zero. A
        /// non-clearable message records when no pumps match.
        /// </summary>
        private void loadPlumbingData()
        {
            if (!unitConfig.IsValue("plumbing", "00"))
            {
                ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"),
                    null, unitConfig.GetKey("plumbing"), unitVolt);
                ke.Results.FreeCooling.Pumps = ke.Results.Cooling.Pumps.DeepCopy();
                foreach (pumpData pump in ke.Results.Cooling.Pumps)
                {
                    if (ke.GeneralData.Electrics.FLA > 0) ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                    if (ke.GeneralData.Electrics.LRA > 0) ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
                }
                if (!ke.Results.hasPumps()) ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        /// <summary>
        /// The free-cooling envelope is a quadrilateral built from the Setup limits: (-3, -20),
        /// (-3, -5), (28, 26) and (28, -20), water first and air second. The cooling envelope is a
        /// fixed polygon spanning outlet -6 to 18 and air -10 to 44.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            List<Envelope> envs = new List<Envelope>();
            Envelope env;
            // The valve is looked up for both modes but used only in the cooling branch.
            ThermostaticValve tvalve = tValves.Find(unitConfig.GetKey("application"));
            showValveChange = false;

            if (operationMode == Generic.eCalcWhere.FreeCooling)
            {
                env = new Envelope();
                env.Add((float)FREECOOLING_WATER_IN_MIN, (float)FREECOOLING_AIR_MIN);
                env.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_WATER_IN_MIN - 2));
                env.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MAX);
                env.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MIN);
                env.LocalizationTag = "std";
                env.Type = Envelope.EnvelopeType.Standard;
                envs.Add(env, Generic.eCalcWhere.FreeCooling);
            }
            else
            {
                env = new Envelope();
                env.Add(-6, -10);
                env.Add(-6, 34);
                env.Add(0, 44);
                env.Add(7, 44);
                env.Add(18, 41);
                env.Add(18, -10);
                env.LocalizationTag = "std";
                env.Type = Envelope.EnvelopeType.Standard;
                envs.Add(env, Generic.eCalcWhere.Cooling);

                // envs holds only the cooling envelope at this point. For valve X with cooling to
                // do and the outlet below the first slicer, the envelope is drawn dashed and
                // unfilled and the warning flag is set. In every other case it is split at the
                // valve's slicers.
                foreach (Envelope item in envs)
                {
                    if (tvalve.Name == "X" && ke != null)
                    {
                        if (ke.Results.Cooling.ToDo && ke.Results.Cooling.WaterExchanger.OutletTemperature < tvalve.Slicers[0])
                        {
                            item.BorderDashStyle = PageDocument.Charting.DashStyleType.Dash;
                            item.Fill = false;
                            showValveChange = true;
                        }
                        else
                        {
                            item.SplitFromXvalue(tvalve.Slicers, tvalve.EnvelopeIndex);
                        }
                    }
                    else
                    {
                        item.SplitFromXvalue(tvalve.Slicers, tvalve.EnvelopeIndex);
                    }
                }
            }
            return envs;
        }
        #endregion

    }
}
