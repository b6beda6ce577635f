/*
 * Models one air-cooled, cooling-only chiller on top of a ConfigEngine that decodes its commercial
 * code. Init stores the unit code and selection mode, and Setup sets the temperature defaults and
 * limits. GetUnitData loads nominal data into the shared ke structure once per commercial code,
 * using oldComCode as a cache key. On request it then runs an AirToWater calculation fed by
 * loadPolyData coefficients and loadEnvelopes limits, which sets DCPXon. Init must come first;
 * TechnicalDocument and GetNotes only report the state that GetUnitData leaves in ke and DCPXon,
 * and give null or an empty list before that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using Aldenex.Configurator;
using PageDocument;
using static PageDocument.Document;
using static zentaVio.Generic;

namespace Selection.air_to_water
{
    internal class ANL_1811_CO : _Base
    {
        /// <summary>
        /// Commercial code whose data is loaded in ke; a new code at GetUnitData triggers a full
        /// reload, and failed loads clear it so the same code is tried again.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Set together with nominalVolt from the power_supply key: 230 for "M", 400 otherwise;
        /// both go to AirToWater, and unitVolt also selects pumps.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// In Checking mode UpdateCoolTWout takes its outlet limits from the envelopes instead of
        /// the fixed Setup values.
        /// </summary>
        private eSelectionType selType;

        /// <summary>
        /// Only unitCode has ".UE" stripped; the engine still gets the full code. BindToMatches is
        /// on only for Checking, and isEngineLinked false lets later calls push commercial codes
        /// into this private engine.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }
        /// <summary>
        /// The engine is shared, so isEngineLinked true stops every later method from overwriting
        /// its CommercialCode; the selection mode is read back from BindToMatches.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selection;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }
        private void Setup()
        {
            // Each setting has a minimum, a maximum and a default; the cooling defaults give the
            // reference inlet later as 7 + 5 = 12.
            COOLING_AIR_MIN = -10.0; COOLING_AIR_MAX = 46.0; COOLING_AIR = 35.0;
            COOLING_WATER_OUT_MIN = -10.0; COOLING_WATER_OUT_MAX = 18.0; COOLING_WATER_OUT = 7.0;
            COOLING_WATER_DT_MIN = 3.0; COOLING_WATER_DT_MAX = 10.0; COOLING_WATER_DT = 5.0;
            RECOVERY_WATER_OUT_MIN = 35.0; RECOVERY_WATER_OUT_MAX = 55.0; RECOVERY_WATER_OUT = 50.0;
            RECOVERY_WATER_DT_MIN = 3.0; RECOVERY_WATER_DT_MAX = 15.0; RECOVERY_WATER_DT = 5.0;
            UnitInfo.Family = Families.AirCondensed;
            UnitInfo.Type = Types.CoolingOnly;
        }

        /// <summary>
        /// A repeat commercial code reuses the loaded ke, while a new one rebuilds it from the
        /// engine; either way the calculation runs only when CalculateToo is true, and the result
        /// goes back through unitDS.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            //  load unit nominal values
            if (oldComCode == unitDS.CommercialCode)
            {
                // UpdateOptions or GetEnvelopes may have set another code on the private engine
                // since the last call, so it is reset before keys are read.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Refreshes the cached ke from the caller's data instead of reloading; any
                    // message from this step stops the call with false.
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
                // New code: ke now refers to the caller's structure, and oldComCode is updated
                // before loading. A parsing or loading failure below resets oldComCode, so the
                // next call with this code loads it again.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;
                if(!isEngineLinked) unitConfig.CommercialCode=ke.CommercialCode;
                // A code the engine cannot parse is reported through Message.Item3 after GetKey,
                // and clearing oldComCode makes the next call retry the load.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }
                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;
                // Any power_supply key other than "M" is treated as 400.
                if (unitConfig.GetKey("power_supply") == "M")
                {
                    unitVolt = 230;
                    nominalVolt = 230;
                }
                else
                {
                    unitVolt = 400;
                    nominalVolt = 400;
                }
                // The fourth argument is empty when heat_recovery is "°" and the key itself
                // otherwise; the database version is built from the heat_recovery and plumbing
                // keys.
                if (!ke.LoadValues(unitConfig.GetKey("power_supply"),
                                    string.Empty,
                                    unitConfig.GetKey("plumbing"),
                                    unitConfig.IsValue("heat_recovery", "°") ? "" : unitConfig.GetKey("heat_recovery"),
                                    unitConfig.GetKey("heat_recovery"),
                                    string.Empty,
                                    unitConfig.GetKey("power_supply"),
                                    string.Empty,
                                    BuildDbVersion(new string[] { unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("plumbing") }),
                                    string.Empty))
                {
                    oldComCode = string.Empty;
                    return false;
                }

                // Reference conditions from Setup defaults: air 35, water in 12 (7 + 5), water out
                // 7.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // Drawing by size: up to "040" one front fan, below "102" two front fans,
                // otherwise square with inline fans; "_SP" is appended when the technical space is
                // not empty, e.g. size "070" with a technical space gives FrontFans_Two_SP.jpg.
                if (unitConfig.IsSizeEqualToOrLessThan("040")) ke.GeneralData.Dimensions.DrawingName = 
                        $"FrontFans_One{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                else if (unitConfig.IsSizeLessThan("102")) ke.GeneralData.Dimensions.DrawingName = 
                        $"FrontFans_Two{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                else ke.GeneralData.Dimensions.DrawingName = 
                        $"Square_InlineFans_Two{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg"; 
                // Runs after LoadValues because it adds pump currents to the FLA and LRA values
                // loaded there.
                loadPlumbingData();

                // Coil options R and S zero both weights at every size.
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }

                // From size "102" up, coil V joins R and S, and the gas and oil charges are also
                // set to null.
                if (unitConfig.IsSizeEqualToOrGreaterThan("102"))
                {
                    if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V"))
                    {
                        ke.GeneralData.Weight_empty = 0;
                        ke.GeneralData.Weight_working = 0;
                        ke.GeneralData.CoolingCircuit.GasCharge = null;
                        ke.GeneralData.CoolingCircuit.OilCharge = null;
                    }
                }
            }
            // Runs for both freshly loaded and cached codes, so a calculation always reflects the
            // latest caller inputs.
            if (CalculateToo)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    // With heat_recovery D and application Y or Z, a recovery inlet below 35
                    // rejects the selection before any calculation; otherwise a note to check the
                    // inlet is attached.
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                        {
                            unitDS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Recovery, message = eCalcMessages.TooLowInletTemp_Recovery });
                            return false;
                        }
                        ke.Results.Recovery.Messages.Add(new Tuple<ResourceManagers, string>(ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }
                calcWorkingModes();
            }
            // Overrides the DCPXon just set by calcWorkingModes, so for heat_recovery D
            // TechnicalDocument and GetNotes never treat the DCP option as active.
            if (unitConfig.IsValue("heat_recovery", "D")) DCPXon = false;
            unitDS = ke;
            // Success depends only on error-level messages in the returned structure, not on the
            // message count tested in the cached branch.
            return !unitDS.Messages.HasErrors();
        }

        /// <summary>
        /// Partial load is never offered for this unit.
        /// </summary>
        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// Only the first control is read and handled as the cooling outlet water temperature, so
        /// the list must hold at least one item.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked) unitConfig.CommercialCode=commercial_code;
            UpdateCoolTWout(ctrls[0]);
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            // For a private engine the code is set first, so the comparison holds and the unit's
            // own envelopes are returned; a linked engine with another code falls back to the base
            // envelopes, and the parameters are never read.
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;
            if (unitConfig.CommercialCode == commercialCode) return loadEnvelopes();
            return base.GetEnvelopes(commercialCode, mode);
        }

        public override bool hasFanSpeedControl()
        {
            // Fan speed control is reported only for the heat_recovery D option.
            return unitConfig.IsValue("heat_recovery", "D");
        }

        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null) return null;
            // The first flag is set by DCPXon or heat_recovery D, the second only by DCPXon
            // without D; the plumbing key name is passed only when plumbing is not "°".
            return GetTechnicalDocument(language, unitConfig, "model", DCPXon || unitConfig.IsValue("heat_recovery", "D"), DCPXon && !unitConfig.IsValue("heat_recovery", "D"), false,
                ke.Results.Cooling.Capacity,
                ke.Results.Cooling.AirExchanger.DryTemperature,
                ke.Results.Cooling.WaterExchanger.InletTemperature,
                ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber,
                ke.GeneralData.CoolingCircuit.CompressorNumber,
                ke.GeneralData.Cooling.AirExchanger.Number,
                ke.GeneralData.WaterExchanger.Connections(),
                unitConfig.IsValue("plumbing", "°") ? null : "plumbing",
                ke.Results.Cooling.Pumps.Count,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                mSystem_converter
                );
        }

        /// <summary>
        /// Returns no notes unless warningOnly is true; the operating-field alert matches the inlet
        /// check in GetUnitData.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> aux = new List<baseElement>();
            if (ke == null) return aux;
            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                        aux.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_checkOperatingField", language)));
                }
                if (DCPXon) aux.Add(new FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
            }
            return aux;
        }

        #region [private methods]
        /// <summary>
        /// Clamps the control's value into its limits and rewrites them: with the Setup defaults a
        /// value of 20 becomes 7, and the range shown is -10 to 18.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            var w_min = COOLING_WATER_OUT_MIN; var w_max = COOLING_WATER_OUT_MAX; var w_def = COOLING_WATER_OUT;
            // Rounding to five decimals avoids rejecting a value that floating-point noise puts
            // just past a limit.
            var w = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                // Limits are the widest X extents over all envelopes; Min and Max throw on an
                // empty list, so at least one envelope is expected. For application Y or Z the
                // default becomes the upper limit.
                List<Envelope> envelopes = loadEnvelopes();
                w_min = envelopes.Min(envelope => envelope.MinX());
                w_max = envelopes.Max(envelope => envelope.MaxX());
                if (unitConfig.IsValue("application", "Y") | unitConfig.IsValue("application", "Z")) w_def = w_max;
            }

            if (w < w_min | w > w_max) tbox.value = w_def;
            tbox.minimum_value = w_min;
            tbox.maximum_value = w_max;
        }

        /// <summary>
        /// Builds the cooling input from nominal data, Setup defaults, polynomials and envelopes,
        /// and a recovery input only when recovery is to be calculated, then runs the model on ke.
        /// The polynomial choice reads temperatures already in ke.Results, so they must be set
        /// before this runs.
        /// </summary>
        private void calcWorkingModes()
        {
            var cooling = new AirToWater.UnitInfo()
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
                
                coeff_capacity = loadPolyData(ePolyType.CoolingCapacity),
                coeff_power = loadPolyData(ePolyType.CoolingAbsorbed),
                
                envelopes = loadEnvelopes()
            };

            AirToWater.UnitInfo recovery = new AirToWater.UnitInfo();
            // Without recovery an empty UnitInfo is passed.
            if (ke.Results.Recovery.ToDo)
            {
                recovery.Capacity = ke.GeneralData.Recovery.Capacity;
                recovery.WaterOut_temperature = RECOVERY_WATER_OUT;
                recovery.DT = RECOVERY_WATER_DT;
                recovery.DT_min = RECOVERY_WATER_DT_MIN;
                recovery.DT_max = RECOVERY_WATER_DT_MAX;

                recovery.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recovery.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recovery.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
                
                recovery.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
            }

            var unit = new AirToWater(cooling, null, null, recovery, nominalVolt, unitVolt, ke.CalculationRule);
            unit.SkipStatusOnErrors = SkipStatusOnErrors;
            unit.Run(ke);
            // DCPXon is read from the model here, and GetUnitData may clear it afterwards.
            DCPXon = unit.IsDCPactive;
            ke.Messages.AddRange(unit.Messages);
        }

        /// <summary>
        /// Returns ten coefficients chosen by type and, for some types, by temperatures in
        /// ke.Results; types without a branch stay all zero. Every coefficient is divided by 1000
        /// at the end, so CoolingCapacity's first term 1252.43548077932 becomes 1.25243548077932.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double[] coeff = new double[10];
            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                    coeff[0] = 1252.43548077932;
                    coeff[1] = 31.0699951621247;
                    coeff[2] = -8.85667322904338;
                    coeff[3] = -0.19824872375303;
                    coeff[4] = -0.35205879177376;
                    coeff[5] = -0.0974576636170789;
                    coeff[6] = 0.0016265023336687;
                    coeff[7] = 0.00263503188507623;
                    coeff[8] = 0.00156749052751294;
                    coeff[9] = 0.000910232992727909;
                    break;
                case ePolyType.CoolingAbsorbed:
                    // Two sets split on air dry temperature: above 7 uses the first, and exactly 7
                    // uses the second.
                    if (ke.Results.Cooling.AirExchanger.DryTemperature > 7)
                    {
                        coeff[0] = 409.514393549862;
                        coeff[1] = 10.8748251068973;
                        coeff[2] = -0.106343357483464;
                        coeff[3] = -0.890171436240162;
                        coeff[4] = 0.300128208547016;
                        coeff[5] = 0.749174913974007;
                        coeff[6] = 0.021732204955676;
                        coeff[7] = 0.000395575862471514;
                        coeff[8] = -0.00543858830299491;
                        coeff[9] = -0.00923539667987321;
                    }
                    else
                    {
                        coeff[0] = 441.907359129358;
                        coeff[1] = 3.79470367525345;
                        coeff[2] = 0.713020741738075;
                        coeff[3] = -0.285434920731287;
                        coeff[4] = -0.169088197934298; ;
                        coeff[5] = 0.772391391416205;
                        coeff[6] = 0.00448083257671642;
                        coeff[7] = 0.0104639181628406;
                        coeff[8] = 0.00311542005873586;
                        coeff[9] = -0.0101518880468821;
                    }
                    break;
                // These types return ten zeros after scaling.
                case ePolyType.AbsorbedCurrent:
                case ePolyType.CoolingEER:
                case ePolyType.ARI540AbsorbedPower:
                case ePolyType.ARI550AbsorbedPower:
                case ePolyType.ARI360AbsorbedPower:
                case ePolyType.HeatingCapacity:
                case ePolyType.HeatingAbsorbed:
                case ePolyType.HeatingCOP:
                case ePolyType.PartialCoolingCapacity:
                case ePolyType.PartialCoolingAbsorbed:
                case ePolyType.CompleteHeatingCapacity:
                case ePolyType.CompleteHeatingAbsorbed:
                case ePolyType.PartialCoolingCapacityLowNoise:
                    break;
                case ePolyType.PartialRecoveryCapacity:
                    // Bands on air dry temperature: up to 25 uses one set whatever the outlet; the
                    // bands up to 30, up to 40 and above 40 pick between two sets by recovery
                    // outlet below 50, 55 or 60. For example air 35 with outlet 52 is under 55 and
                    // takes the first set, and air 28 with outlet 52 takes the second.
                    if (ke.Results.Cooling.AirExchanger.DryTemperature <= 25)
                    {
                        coeff[0] = 1.00728786614532;
                        coeff[1] = 1.18211051362441;
                        coeff[2] = 1.10885273495018;
                        coeff[3] = -1.09110256404907;
                        coeff[4] = 3.00067607917845;
                        coeff[5] = 2.18879980362129;
                        coeff[6] = 0.0034179487175861;
                        coeff[7] = 0.0292811721611867;
                        coeff[8] = -0.142568251494932;
                        coeff[9] = 0.0139188557397273;
                    }
                    else if (ke.Results.Cooling.AirExchanger.DryTemperature <= 30)
                    {
                        if (ke.Results.Recovery.WaterExchanger.OutletTemperature < 50)
                        {
                            coeff[0] = -21215.3696728709;
                            coeff[1] = -82.6397286258045;
                            coeff[2] = 2041.67238254446;
                            coeff[3] = -0.601446988836921;
                            coeff[4] = 1.82658983736496;
                            coeff[5] = -55.1830142363669; ;
                            coeff[6] = 0.0101676527281531;
                            coeff[7] = -0.0188017115745979;
                            coeff[8] = -0.00301884992632408;
                            coeff[9] = 0.498186062134991;
                        }
                        else
                        {
                            coeff[0] = 6588.37042263536;
                            coeff[1] = -224.412946828187;
                            coeff[2] = -127.400931268006;
                            coeff[3] = 1.80229083905925;
                            coeff[4] = 5.71062671594763;
                            coeff[5] = -0.263318549121893;
                            coeff[6] = -0.00767575145611005;
                            coeff[7] = -0.00988266704800146;
                            coeff[8] = -0.0745511111415674;
                            coeff[9] = 0.0488982718992829;
                        }
                    }
                    else if (ke.Results.Cooling.AirExchanger.DryTemperature <= 40)
                    {
                        if (ke.Results.Recovery.WaterExchanger.OutletTemperature < 55)
                        {
                            coeff[0] = -21215.3696728709;
                            coeff[1] = -82.6397286258045;
                            coeff[2] = 2041.67238254446;
                            coeff[3] = -0.601446988836921;
                            coeff[4] = 1.82658983736496;
                            coeff[5] = -55.1830142363669; ;
                            coeff[6] = 0.0101676527281531;
                            coeff[7] = -0.0188017115745979;
                            coeff[8] = -0.00301884992632408;
                            coeff[9] = 0.498186062134991;
                        }
                        else
                        {
                            coeff[0] = 6588.37042263536;
                            coeff[1] = -224.412946828187;
                            coeff[2] = -127.400931268006;
                            coeff[3] = 1.80229083905925;
                            coeff[4] = 5.71062671594763;
                            coeff[5] = -0.263318549121893;
                            coeff[6] = -0.00767575145611005;
                            coeff[7] = -0.00988266704800146;
                            coeff[8] = -0.0745511111415674;
                            coeff[9] = 0.0488982718992829;
                        }
                    }
                    else
                    {
                        if (ke.Results.Recovery.WaterExchanger.OutletTemperature < 60)
                        {
                            coeff[0] = -21215.3696728709;
                            coeff[1] = -82.6397286258045;
                            coeff[2] = 2041.67238254446;
                            coeff[3] = -0.601446988836921;
                            coeff[4] = 1.82658983736496;
                            coeff[5] = -55.1830142363669; ;
                            coeff[6] = 0.0101676527281531;
                            coeff[7] = -0.0188017115745979;
                            coeff[8] = -0.00301884992632408;
                            coeff[9] = 0.498186062134991;
                        }
                        else
                        {
                            coeff[0] = 6588.37042263536;
                            coeff[1] = -224.412946828187;
                            coeff[2] = -127.400931268006;
                            coeff[3] = 1.80229083905925;
                            coeff[4] = 5.71062671594763;
                            coeff[5] = -0.263318549121893;
                            coeff[6] = -0.00767575145611005;
                            coeff[7] = -0.00988266704800146;
                            coeff[8] = -0.0745511111415674;
                            coeff[9] = 0.0488982718992829;
                        }
                    }
                    break;
                case ePolyType.HeatRecoveryCapacity:
                case ePolyType.HeatRecoveryCapacityHT:
                case ePolyType.HeatRecoveryCapacityECO:
                case ePolyType.CompletePartialHeatingCapacity:
                case ePolyType.PartialHeatingCapacity:
                case ePolyType.PartialHeatingAbsorbed:
                case ePolyType.PartialHeatingCOP:
                default:
                    break;
            }

            // Scaling applies to every type, including the zero sets.
            for (int i = 0; i <= 9; i++) coeff[i] /= 1000;
            return coeff;
        }

        /// <summary>
        /// Does nothing when plumbing is "°"; otherwise it loads the pumps for the stripped unit
        /// code, size, model, plumbing and supply voltage, and adjusts weight and electrical data
        /// from them.
        /// </summary>
        private void loadPlumbingData()
        {
            if (unitConfig.IsValue("plumbing", "°")) return;

            ke.Results.Cooling.Pumps = LoadPumpList(unitCode,
                                                    unitConfig.GetKey("size"),
                                                    unitConfig.GetKey("model"),
                                                    null,
                                                    unitConfig.GetKey("plumbing"),
                                                    unitVolt
                                                    );
            // Plumbing N or Q zero only the empty weight.
            if (unitConfig.IsValue("plumbing", "N") || unitConfig.IsValue("plumbing", "Q")) ke.GeneralData.Weight_empty = 0;
            foreach (pumpData p in ke.Results.Cooling.Pumps)
            {
                // Pump currents are added only to FLA and LRA values already above zero, so a zero
                // value stays zero; with two pumps both are added.
                if (ke.GeneralData.Electrics.FLA > 0) ke.GeneralData.Electrics.FLA += p.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0) ke.GeneralData.Electrics.LRA += p.MaximumInputCurrent;
            }
            if (!ke.Results.hasPumps())
            {
                // A non-clearable message is added when no pump matches the plumbing option.
                ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        private List<Envelope> loadEnvelopes()
        {
            // Cooling envelopes are looked up by the stripped unit code, size and application.
            List<Envelope> envelopes = LoadEnvelopes(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("application"), eCalcWhere.Cooling);
            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                // For heat_recovery D the first envelope tagged "dcp" is merged into the first
                // standard one and removed, so callers see one combined envelope; if either is
                // missing the list is left unchanged.
                Envelope dcp = envelopes.Find(env => env.Tag == "dcp");
                Envelope std = envelopes.Find(env => env.Type == Envelope.EnvelopeType.Standard);
                if (std != null & dcp != null)
                {
                    std.MergeWith(dcp);
                    envelopes.Remove(dcp);
                }
            }
            return envelopes;
        }

        #endregion
    }
}
