/*
 * Selection logic for the "NRC" cooling-only, ducted air-condensed chiller, built on _Base and
 * driven by a ConfigEngine that holds the commercial code. Init creates or adopts the engine and
 * calls Setup, which fixes temperature ranges and registers the two thermostatic valve entries.
 * GetUnitData reloads unit data into ke only when the commercial code changes; when asked to
 * calculate, it sizes the fan group, runs calcWorkingModes through AWchiller, adds recovery
 * pressure drops and picks an ESEER value. UpdateOptions clamps the user controls, and
 * loadEnvelopes builds the operating envelopes. State shared across these calls includes ke,
 * FanGroup, DCPXon, motorChanged and oldComCode.
 */
using static Aldenex.ChillerSelector.AirToWater;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using static zentaVio.Generic;

namespace Selection.air_to_water
{
    internal class NRC_CO : _Base
    {
        /// <summary>
        /// Commercial code whose data is currently loaded into ke. An empty value forces the next
        /// GetUnitData call to reload.
        /// </summary>
        private string oldComCode = string.Empty;
        private string unitVersion;
        /// <summary>
        /// Set from the power_supply key in GetUnitData. Passed to the pump list and to AWchiller
        /// together with nominalVolt.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        private eSelectionType selType;
        /// <summary>
        /// Chosen from the plumbing key in GetUnitData. Selects the third ESEER curve index when
        /// pumps are fitted.
        /// </summary>
        private bool highPressurePump = false;
        /// <summary>
        /// Snapshot of DCPXon taken at the end of a calculation. GetNotes uses it to add the DR
        /// pressure-drop warning.
        /// </summary>
        private bool motorChanged = false;
        /// <summary>
        /// Fan data shared by GetUnitData, CalcFanGroup and UpdatePSUcombo. UpdatePSUcombo loads
        /// curves for other sizes into this same field, and CalcFanGroup calls Initialize before
        /// every fan calculation.
        /// </summary>
        private GVdata FanGroup;
        /// <summary>
        /// Entries are looked up by the application key. Their Slicers split every envelope, and
        /// for application "Y" the first slicer also caps the water outlet temperature.
        /// </summary>
        private ThermostaticValveCollection tValves = new ThermostaticValveCollection();

        /// <summary>
        /// Builds a private ConfigEngine from the unit code. BindToMatches is set only for Checking
        /// selections. isEngineLinked stays false, so this class later writes commercial codes into
        /// the engine itself.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = "NRC";
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;

            isEngineLinked = false;

            Setup();
        }
        /// <summary>
        /// Adopts an existing engine. The selection type is inferred from engine.BindToMatches.
        /// isEngineLinked is set to true, so UpdateOptions, GetEnvelopes and GetUnitData never
        /// overwrite the engine's commercial code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = "NRC";
            selType = (engine.BindToMatches) ? eSelectionType.Checking : eSelectionType.Normal;

            unitConfig = engine;

            isEngineLinked = true;

            Setup();
        }
        /// <summary>
        /// Must run after unitConfig is set. With the defaults, air is 35 with a range of -10 to
        /// 46, water outlet is 7 with a range of -6 to 15, and the cooling DT is 5 with a range of
        /// 3 to 10.
        /// </summary>
        private void Setup()
        {
            // ranges
            this.COOLING_AIR_MIN = -10;
            this.COOLING_AIR_MAX = 46;
            this.COOLING_AIR = 35;
            this.COOLING_WATER_OUT_MIN = -6;
            this.COOLING_WATER_OUT_MAX = 15;
            this.COOLING_WATER_OUT = 7;
            this.COOLING_WATER_DT_MIN = 3;
            this.COOLING_WATER_DT_MAX = 10;
            this.COOLING_WATER_DT = 5;
            this.RECOVERY_WATER_OUT_MIN = 40;
            this.RECOVERY_WATER_OUT_MAX = 50;
            this.RECOVERY_WATER_OUT = 50;
            this.RECOVERY_WATER_DT_MIN = 3;
            this.RECOVERY_WATER_DT_MAX = 15;
            this.RECOVERY_WATER_DT = 5;
            this.UnitInfo.Family = UnitInfos.Families.AirCondensed;
            this.UnitInfo.Type = UnitInfos.Types.CoolingOnly;
            this.UnitInfo.IsDucted = true;
            this.UnitInfo.HasAirStaticPressure = true;
            tValves.Add(new ThermostaticValve("°", 4, 1));
            tValves.Add(new ThermostaticValve("Y", 4, 0));
        }

        /// <summary>
        /// Has two phases. A changed commercial code reloads static data into ke; when CalculateToo
        /// is true, fans and working modes are calculated on top of that. Returns false on a code
        /// parsing error, a data loading failure or copy messages; otherwise it returns true when
        /// ke holds no error messages.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            ISDIAGRAMS curva;
            if (oldComCode != unitDS.CommercialCode)
            {
                ke = unitDS;
                // Cleared before loading so that any early return leaves the cache empty, which
                // makes the next call retry the full load.
                oldComCode = string.Empty;
                if (!isEngineLinked) unitConfig.CommercialCode = ke.CommercialCode;
                ke.UnitSize = unitConfig.GetKey(ConfigEngine.KEY.size);
                // A parsing error stops the load here, before ke.ClearData runs.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return false;
                unitVersion = unitConfig.ReadDbSearchVersion();

                FanGroup.flagPortataAria = unitConfig.IsValue("version", "L") ? 1 : 0;

                ke.ClearData();

                FanGroup.StatusVent = false;

                // check pump type to calc ESEER value
                string keyString = unitConfig.GetKey("plumbing");
                // Plumbing codes 03, 04, 07, 08, P3 and P4 select the high-pressure ESEER index.
                // Every other code, including "00", resets the flag.
                if (keyString == "03" || keyString == "04" || keyString == "07" || keyString == "08" || keyString == "P3" || keyString == "P4")
                {
                    highPressurePump = true;
                }
                else
                {
                    highPressurePump = false;
                }
                // Power supply "4" gives 230 and "9" gives 500. Any other value gives 400.
                // nominalVolt is 400 in every case.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "4":
                        unitVolt = 230;
                        nominalVolt = 400;
                        break;
                    case "9":
                        unitVolt = 500;
                        nominalVolt = 400;
                        break;
                    default:
                        unitVolt = 400;
                        nominalVolt = 400;
                        break;
                }

                // A loading failure adds a non-clearable DataLoading message and returns with
                // oldComCode still empty.
                if (!ke.LoadOldValues(unitCode, unitVersion, unitConfig.GetKey("heat_recovery")))
                {
                    ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.DataLoading, Clearable = false });
                    return false;
                }
                // Marked as loaded only after LoadOldValues succeeds.
                oldComCode = unitDS.CommercialCode;

                // early load
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // The reference inlet temperature is the outlet plus the DT: 7 + 5 = 12 with the
                // Setup defaults.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                // change dwg
                ke.GeneralData.Dimensions.DrawingName = "NR.jpg";

                // Must follow the power_supply switch, because the pump list is requested with
                // unitVolt.
                loadPlumbingData();

                // Coil options R and S zero both the empty weight and the working weight.
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }
            else if (CalculateToo)
            {
                // With the same commercial code, unitDS is copied into ke while the pumps already
                // loaded are kept. Any messages raised by the copy are handed back and stop the
                // calculation.
                unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                if (ke.Messages.Count > 0)
                {
                    unitDS.Messages = ke.Messages;
                    return false;
                }
            }
            if (CalculateToo)
            {
                // The first fan pass runs with zero available pressure. Its motor power becomes
                // the baseline that is subtracted after the second pass.
                double PWfanFreeCondel = 0;
                FanGroup.PSutile = 0;
                if (!CalcFanGroup(ref FanGroup, unitCode, unitConfig.GetKey(ConfigEngine.KEY.size), unitConfig.IsValue("version", "L")))
                {
                    ke.Messages.Add(new CalculationMessage() { where = eCalcWhere.None, message = eCalcMessages.EffectivePressure });
                }
                PWfanFreeCondel = FanGroup.PnMotore;
                // The second pass uses the requested available pressure, raised by 40 when DCPXon
                // is set. DCPXon here still holds the result of the previous calculation, because
                // calcWorkingModes updates it later.
                FanGroup.PSutile = ke.Results.FanRequestedAvailablePressure;
                if (DCPXon) FanGroup.PSutile += 40;

                if (!CalcFanGroup(ref FanGroup, unitCode, unitConfig.GetKey(ConfigEngine.KEY.size), unitConfig.IsValue("version", "L")))
                {
                    ke.Messages.Add(new CalculationMessage() { where = eCalcWhere.None, message = eCalcMessages.EffectivePressure });
                }
                // Restores the requested value so the reported pressure excludes the extra 40. For
                // example, a request of 100 sizes the fan at 140 but reports 100.
                if (DCPXon) FanGroup.PSutile -= 40;
                // Only the extra motor power caused by the available pressure is added. A baseline
                // of 1500 and a loaded value of 1800 add 300 to both cooling and heating power.
                ke.Results.Cooling.Power += (int)(FanGroup.PnMotore - PWfanFreeCondel);
                ke.Results.Heating.Power += (int)(FanGroup.PnMotore - PWfanFreeCondel);

                ke.Results.Cooling.AirExchanger.FanUnit.Power = (int)FanGroup.PnMotore;
                ke.Results.Cooling.AirExchanger.FanUnit.Current = 0;
                ke.Results.Cooling.AirExchanger.FanUnit.Flow = (int)FanGroup.AirFlow;
                ke.Results.Cooling.AirExchanger.FanUnit.EffectivePressure = FanGroup.PSutile;
                ke.Results.Cooling.AirExchanger.FanUnit.Speed = (int)FanGroup.RPMvent;

                // A flagGrVentil of 0 reports the standard fan. Any other value reports the
                // oversized fan.
                if (FanGroup.flagGrVentil == 0)
                {
                    ke.Results.Cooling.AirExchanger.FanUnit.FanType = "Vent_Standard";
                }
                else
                {
                    ke.Results.Cooling.AirExchanger.FanUnit.FanType = "Vent_Oversized";
                }
                ke.Results.Cooling.AirExchanger.FanUnit.AdditionalInfo = FanGroup.diamPV + " / " + FanGroup.diamPF;

                // Heating reports the same fan data as cooling.
                ke.Results.Heating.AirExchanger.FanUnit = ke.Results.Cooling.AirExchanger.FanUnit;


                // Runs after the fan results are written. It sets DCPXon and appends the AWchiller
                // messages to ke.
                calcWorkingModes();

                // Recovery options D and T add an extra pressure drop from detPCFA on the recovery
                // flow, using factor 1.50 for D and 2.50 for T.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    ke.Results.Recovery.WaterExchanger.PressureDrops += detPCFA(1.50, ke.Results.Recovery.WaterExchanger.Flow);
                }
                if (unitConfig.IsValue("heat_recovery", "T"))
                {
                    ke.Results.Recovery.WaterExchanger.PressureDrops += detPCFA(2.50, ke.Results.Recovery.WaterExchanger.Flow);
                }

                // ESEER check
                if (ke.CalculationRule == Calculator.CalculationRules.EN14511_2013)
                {
                    // ESEER is set only under the EN14511_2013 rule. Curve "1" is read, and its
                    // last index is 1 without pumps, 2 with standard pumps and 3 with
                    // high-pressure pumps.
                    wLetturaCurva(unitCode, unitConfig.GetKey(ConfigEngine.KEY.size), unitVersion, out curva, "1", string.Empty);

                    if (ke.Results.Cooling.Pumps.Count > 0)
                    {
                        if (highPressurePump)
                        {
                            ke.GeneralData.Cooling.ESEER = curva.Curv.C[1, 2, 3];
                        }
                        else
                        {
                            ke.GeneralData.Cooling.ESEER = curva.Curv.C[1, 2, 2];
                        }
                    }
                    else
                    {
                        ke.GeneralData.Cooling.ESEER = curva.Curv.C[1, 2, 1];
                    }
                }

                motorChanged = DCPXon;
            }
            // finally remove DR option
            if (unitConfig.IsValue("version", "L") | unitConfig.IsValue("heat_recovery", "D"))
            {
                DCPXon = false;
            }

            // The caller always receives ke, even when the result carries errors.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }


        public override bool CanPartload() => false;

        /// <summary>
        /// ctrls[0] is the available pressure, ctrls[1] the air temperature and ctrls[2] the water
        /// outlet. UpdatePSUcombo also sets limits on ctrls[1], but UpdateCoolTBS runs after it, so
        /// its limits are the ones that remain.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;

            UpdatePSUcombo(ctrls[0], ctrls[1]);
            UpdateCoolTBS(ctrls[1]);
            UpdateCoolTWout(ctrls[2]);
        }

        /// <summary>
        /// Local envelopes are built only when the engine's code matches the requested one. A
        /// linked engine holding another code falls back to the base implementation.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;

            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes();
            }
            else
            {
                return base.GetEnvelopes(commercialCode, mode);
            }
        }

        /// <summary>
        /// Returns an empty list when ke is null or warningOnly is false.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> _Notes = new List<baseElement>();

            if (ke == null) return _Notes;

            // warnings
            if (warningOnly)
            {
                if (motorChanged)
                    _Notes.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "note_NRC_DRdrops", language)));
                if (DCPXon)
                    _Notes.Add(new FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "DR")));
            }

            return _Notes;
        }

        /// <summary>
        /// Values are rounded to 5 decimals before the range check. Version L lowers the maximum to
        /// 42, so 44 becomes the default 35.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox)
        {
            double minVal, maxVal, defVal, val;
            minVal = COOLING_AIR_MIN;
            maxVal = COOLING_AIR_MAX;
            defVal = COOLING_AIR;

            val = Math.Round(tbox.value, 5);
            if (unitConfig.IsValue("version", "L"))
            {
                maxVal = 42;
            }
            if (val < minVal | val > maxVal) tbox.value = defVal;

            tbox.minimum_value = minVal;
            tbox.maximum_value = maxVal;
        }
        /// <summary>
        /// For application "Y", both the maximum and the default come from that valve's first
        /// slicer. Otherwise the minimum rises to 4, so an input of 2 resets to 7.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            double minVal, maxVal, defVal, val;
            minVal = COOLING_WATER_OUT_MIN;
            maxVal = COOLING_WATER_OUT_MAX;
            defVal = COOLING_WATER_OUT;

            val = Math.Round(tbox.value, 5);
            if (unitConfig.IsValue("application", "Y"))
            {
                maxVal = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                defVal = maxVal;
            }
            else
            {
                minVal = 4;
            }
            if (val < minVal | val > maxVal) tbox.value = defVal;

            tbox.minimum_value = minVal;
            tbox.maximum_value = maxVal;
        }
        /// <summary>
        /// First limits tbox_tbs to 10 through 46, or 10 through 41 unless version is "°". Then it
        /// derives the available-pressure range from the fan curves.
        /// </summary>
        private void UpdatePSUcombo(control_item tbox, control_item tbox_tbs)
        {
            double minTws, maxTws, val, minVal, maxVal, tempVal;
            minTws = 10;
            maxTws = 46;

            if (!unitConfig.IsValue("version", "°"))
            {
                maxTws = 41;
            }

            val = Math.Round(tbox_tbs.value, 5);
            if (val < COOLING_AIR_MIN | val > maxTws) tbox_tbs.value = COOLING_AIR;

            tbox_tbs.minimum_value = minTws;
            tbox_tbs.maximum_value = maxTws;

            // Normal selection scans every size in the list. minVal starts at 0, so only a
            // negative GetMinPa lowers it, and maxVal keeps the largest GetMaxPa across all sizes.
            if (selType == eSelectionType.Normal)
            {
                string[] modelList;
                minVal = 0;
                maxVal = 0;
                tempVal = 0;
                modelList = unitConfig.ReadSizeList();
                for (int i = 0; i < modelList.Length; i++)
                {
                    if (FanGroup.LoadCurves(unitCode, modelList[i]))
                    {
                        tempVal = FanGroup.GetMinPa(unitConfig.IsValue("version", "L"));
                        if (tempVal < minVal)
                        {
                            minVal = tempVal;
                        }
                        tempVal = FanGroup.GetMaxPa(unitConfig.IsValue("version", "L"));
                        if (tempVal > maxVal)
                        {
                            maxVal = tempVal;
                        }
                    }
                }
            }
            else // only a single size
            {
                // Checking selection uses the configured size only. If its curves fail to load,
                // the range stays at the air temperature limits.
                minVal = minTws;
                maxVal = maxTws;
                if (FanGroup.LoadCurves(unitCode, unitConfig.GetKey(ConfigEngine.KEY.size)))
                {
                    minVal = FanGroup.GetMinPa(unitConfig.IsValue("version", "L"));
                    maxVal = FanGroup.GetMaxPa(unitConfig.IsValue("version", "L"));
                }
            }
            // A value of -1 from either bound collapses the range to 0 through 0.
            if (minVal == -1 | maxVal == -1)
            {
                minVal = 0;
                maxVal = 0;
            }
            val = Math.Round(tbox.value, 5);
            // Out-of-range pressures snap to the minimum, not to a default.
            if (val < minVal | val > maxVal) tbox.value = minVal;
            tbox.minimum_value = minVal;
            tbox.maximum_value = maxVal;
        }

        /// <summary>
        /// Fills the cooling and recovery inputs from ke and the Setup constants, runs AWchiller on
        /// ke, then copies back DCPXon and the messages.
        /// </summary>
        private void calcWorkingModes()
        {
            ISDIAGRAMS hp_curva;
            AWchiller hp_calc;
            AWchiller.UnitInfo cooling_data = new AWchiller.UnitInfo();
            AWchiller.UnitInfo recovery_data = new AWchiller.UnitInfo();


            // Curve "2" supplies the K coefficient inputs when pumps are fitted. Without pumps,
            // the water exchanger's own coefficient is used.
            wLetturaCurva(unitCode, unitConfig.GetKey(ConfigEngine.KEY.size), unitVersion, out hp_curva, "2", string.Empty);

            // prepare data
            cooling_data.Capacity = ke.GeneralData.Cooling.Capacity;
            cooling_data.Power = ke.GeneralData.Cooling.Power;
            cooling_data.Current = ke.GeneralData.Cooling.Current;
            cooling_data.Air_temperature = COOLING_AIR;
            cooling_data.DCPsetpoint = 20;
            cooling_data.WaterOut_temperature = COOLING_WATER_OUT;
            cooling_data.DT = COOLING_WATER_DT;
            cooling_data.DT_min = COOLING_WATER_DT_MIN;
            cooling_data.DT_max = COOLING_WATER_DT_MAX;
            if (ke.Results.Cooling.Pumps.Count > 0)
            {
                cooling_data.Kcoefficient = CalcKcoeff((int)hp_curva.Curv.C[1, 1, 1], hp_curva.Curv.C[1, 2, 1]);
            }
            else
            {
                cooling_data.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            }
            cooling_data.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            cooling_data.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            cooling_data.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            cooling_data.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            // Envelopes are rebuilt here on every calculation.
            cooling_data.envelopes = loadEnvelopes();



            // prepare recovery data
            if (ke.Results.Recovery.ToDo)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    recovery_data.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                }
                else
                {
                    recovery_data.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);
                    recovery_data.coeff_power = loadPolyData(ePolyType.TotalRecoveryAbsorbed);
                }
                recovery_data.Capacity = ke.GeneralData.Recovery.Capacity;
                recovery_data.Power = ke.GeneralData.Recovery.Power;
                recovery_data.WaterOut_temperature = RECOVERY_WATER_OUT;
                recovery_data.DT = RECOVERY_WATER_DT;
                recovery_data.DT_min = RECOVERY_WATER_DT_MIN;
                recovery_data.DT_max = RECOVERY_WATER_DT_MAX;
                recovery_data.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recovery_data.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recovery_data.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // The two middle arguments are passed as null.
            hp_calc = new AWchiller(cooling_data, null, null, recovery_data,nominalVolt, unitVolt, ke.CalculationRule);
            hp_calc.SkipStatusOnErrors = SkipStatusOnErrors;
            hp_calc.Run(ke);
            DCPXon = hp_calc.IsDCPactive;
            ke.Messages.AddRange(hp_calc.Messages);
        }


        /// <summary>
        /// Resets the fan data, then returns false if the curves for that code and size cannot
        /// load. Otherwise it returns StatusVent after GetData.
        /// </summary>
        private bool CalcFanGroup(ref GVdata GVD, string uCode, string uSize, bool Silenced)
        {
            GVD.Initialize();
            if (GVD.LoadCurves(uCode, uSize))
            {
                GVD.GetData(Silenced);
                return GVD.StatusVent;
            }
            return false;
        }

        /// <summary>
        /// Returns ten coefficients for the requested type. A type not listed in the switch returns
        /// all zeros.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double[] newPoly = new double[10];
            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                    newPoly[0] = 1108.61235929669;
                    newPoly[1] = 28.7156360173477;
                    newPoly[2] = -5.54818041301860;
                    newPoly[3] = 0.782155652001184;
                    newPoly[4] = 0.0524208285121402;
                    newPoly[5] = -0.127123392281718;
                    newPoly[6] = -0.00963081631463103;
                    newPoly[7] = -0.00671546518344086;
                    newPoly[8] = -0.00391172766065362;
                    newPoly[9] = 0.000915862478899665;
                    break;
                case ePolyType.CoolingAbsorbed:
                    newPoly[0] = 457.727356703866;
                    newPoly[1] = 10.2933446903229;
                    newPoly[2] = 12.1607600505503;
                    newPoly[3] = -0.00752132520455938;
                    newPoly[4] = -0.653206012325020;
                    newPoly[5] = 0.0305783349649449;
                    newPoly[6] = -0.00133815759100497;
                    newPoly[7] = 0.00155293855032565;
                    newPoly[8] = 0.0106374661017021;
                    newPoly[9] = 0.00173659574817675;
                    break;
                case ePolyType.PartialRecoveryCapacity:
                    newPoly[0] = 1671.22824807480;
                    newPoly[1] = -26.6606185669600;
                    newPoly[2] = 34.4224135007463;
                    newPoly[3] = 0.0735756704116445;
                    newPoly[4] = 0.0383571520848463;
                    newPoly[5] = -0.756386999272609;
                    newPoly[6] = -0.000578703605843294;
                    newPoly[7] = 0.0000255101010224967;
                    newPoly[8] = -0.00538775510131797;
                    newPoly[9] = 0.0124691358024277;
                    break;
                case ePolyType.TotalRecoveryCapacity:
                    newPoly[0] = 954.554163149890;
                    newPoly[1] = 27.9477579587569;
                    newPoly[2] = -2.51638864160222;
                    newPoly[3] = 0.332738094840046;
                    newPoly[4] = -0.205285715155591;
                    newPoly[5] = 0.00190475614684592;
                    newPoly[6] = -0.00347222221734818;
                    newPoly[7] = -0.00107142856559841;
                    newPoly[8] = 0.000142857151656783;
                    newPoly[9] = 0.000222222226659341;
                    break;
                case ePolyType.TotalRecoveryAbsorbed:
                    newPoly[0] = 380.845281424232;
                    newPoly[1] = 12.3245321238114;
                    newPoly[2] = 3.09582385230663;
                    newPoly[3] = 0.0270337289700583;
                    newPoly[4] = -0.559071430270349;
                    newPoly[5] = 0.174285704067250;
                    newPoly[6] = 0.000289351880564598;
                    newPoly[7] = -0.00133928570672467;
                    newPoly[8] = 0.00957142858953538;
                    newPoly[9] = -0.000222222143661821;
                    break;
            }
            // Every coefficient is divided by 1000 before use, so 1108.61235929669 becomes
            // 1.10861235929669.
            for (int i = 0; i <= 9; i++)
            {
                newPoly[i] = (double)newPoly[i] / 1000;
            }

            return newPoly;
        }

        private void loadPlumbingData()
        {
            // Plumbing "00" skips pump loading entirely, so no pump messages are raised.
            if (unitConfig.IsValue("plumbing", "00")) return;

            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, unitConfig.GetKey(ConfigEngine.KEY.size), null, null, unitConfig.GetKey("plumbing"), unitVolt);

            foreach (var p in ke.Results.Cooling.Pumps)
            {
                // Pump maximum current is added only to FLA and LRA totals that are already
                // positive, so a zero total stays zero.
                if (ke.GeneralData.Electrics.FLA > 0) ke.GeneralData.Electrics.FLA += p.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0) ke.GeneralData.Electrics.LRA += p.MaximumInputCurrent;
            }
            // A missing pump match adds a non-clearable PumpMissedMatch message.
            if (!ke.Results.hasPumps()) ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });

        }

        /// <summary>
        /// Builds two cooling envelopes. The first coordinate spans -6 to 15, matching the water
        /// outlet limits, and the second matches the air limits from Setup.
        /// </summary>
        private List<Envelope> loadEnvelopes()
        {
            List<Envelope> envelopeList = new List<Envelope>();
            Envelope e;
            ThermostaticValve tVal = tValves.Find(unitConfig.GetKey("application"));

            e = new Envelope();
            // The only difference for version L is the top edge, where air peaks at 42 instead of
            // 46 and the corner sits at -2.5 instead of 0.
            if (unitConfig.IsValue("version", "L"))
            {
                e.Add(-6, 30.0f);
                e.Add(-6, 36.0f);
                e.Add(-2.5f, 42.0f);
                e.Add(7, 42.0f);
                e.Add(15, 35.0f);
                e.Add(15, 20);
                e.Add(5, 20);
                e.Add(4, 30);
            }
            else
            {
                e.Add(-6, 30.0f);
                e.Add(-6, 36.0f);
                e.Add(0, 46.0f);
                e.Add(7, 46.0f);
                e.Add(15, 40.0f);
                e.Add(15, 20);
                e.Add(5, 20);
                e.Add(4, 30);
            }
            e.LocalizationTag = "std";
            e.Type = Envelope.EnvelopeType.Standard;
            envelopeList.Add(e, eCalcWhere.Cooling);

            // The low-temperature envelope shares the standard envelope's lower edge and extends
            // air down to -10.
            e = new Envelope();
            e.Add(-6, -10);
            e.Add(-6, 30);
            e.Add(4, 30);
            e.Add(5, 20);
            e.Add(15, 20);
            e.Add(15, -10);
            e.LocalizationTag = "dcp";
            e.Type = Envelope.EnvelopeType.LowTemperature;
            envelopeList.Add(e, eCalcWhere.Cooling);

            foreach (Envelope envelp in envelopeList)
            {

                // Each envelope is split at the selected valve's slicers, using that valve's
                // EnvelopeIndex.
                envelp.SplitFromXvalue(tVal.Slicers, tVal.EnvelopeIndex);
            }

            return envelopeList;
        }
    }
}
