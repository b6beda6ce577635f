/*
 * Sizes and rates one water-to-water unit family from its configuration code. Init fixes the
 * default design temperatures and temperature differences and registers three thermostatic valve
 * entries. CalculateUnit parses the code, loads stored data and three curves into DVC, then calls
 * calcWorkingModes, which builds cooling, heating and recovery inputs and runs the WaterToWater
 * calculator, adds valve pressure drops and checks the pumps. CalculateUnit then adds a part-load
 * table and notes. Init must run first, and the DVC curves must be loaded before calcWorkingModes,
 * because it and the pressure and pump steps index DVC[1] and DVC[2]; DS, unitConfig and
 * showValveChange are shared by all of these steps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using PageDocument;
using static PageDocument.Document;
using PageDocument.Charting;

namespace Selection.water_to_water
{
    /// <summary>
    /// Holds per-calculation state in fields (DS, unitConfig, DVC, the voltages), so each public
    /// call works on whatever the previous call left in them.
    /// </summary>
    internal class WRL_60HZ_CO : Selection.water_to_water._Base
    {
        /// <summary>
        /// Filled from ReadDbSearchVersion in CalculateUnit and passed to every data and curve
        /// lookup made after it.
        /// </summary>
        private string unitVersion;
        /// <summary>
        /// unitVolt goes to the WaterToWater constructor and nominalVolt to UnitInfo.Voltage; the
        /// power-supply switch always sets both to the same value.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        private string unitCode;
        private Generic.eSelectionType selType;
        private ConfigEngine unitConfig;
        private sWWchiller DS;
        /// <summary>
        /// Slot 0 holds the curve whose values fill the part-load EER column, slot 1 the curve
        /// divided into the flow by calc_ModValveDrops, and slot 2 the curve that supplies pump
        /// powers and Kcoefficient inputs.
        /// </summary>
        private Generic.ISDIAGRAMS[] DVC = new Generic.ISDIAGRAMS[3];
        /// <summary>
        /// Set by loadEnvelopes during calcWorkingModes and read afterwards by CalculateUnit to
        /// decide whether to add the valve alert paragraph.
        /// </summary>
        private bool showValveChange;
        /// <summary>
        /// Looked up by the "application" key in loadEnvelopes and UpdateCoolUsrTwout; the entries'
        /// Slicers and EnvelopeIndex drive envelope splitting and the outlet-temperature limit.
        /// </summary>
        private ThermostaticValveCollection tValves = new ThermostaticValveCollection();

        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            // Data lookups use this fixed code, while the configuration engine below is built from
            // the unit_code argument.
            unitCode = "WRL_60HZ";
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code, Generic.GetUnitShortName(unit_code));
            unitConfig.CommercialCode = commercial_code;

            // These overwrite base-class defaults for this family; the _MIN limits used later
            // (COOLING_USR_WATER_OUT_MIN, COOLING_GEO_WATER_DT_MIN and so on) are not set here and
            // keep the base values.
            COOLING_USR_WATER_OUT = 6.7d;
            COOLING_GEO_WATER_OUT = 34.75d;
            COOLING_USR_WATER_DT = 5.56d;
            COOLING_GEO_WATER_DT = 5.31d;
            COOLING_GEO_WATER_DT_MAX = 22d;
            PVALVE_WATER_DT_MIN = 5d;
            // With pump_geo "V" these three replace the normal source-side temperature difference:
            // range 5 to 15 with default 15, against the normal default 5.31 and maximum 22.
            PVALVE_WATER_DT_MAX = 15d;
            PVALVE_WATER_DT = 15d;
            HEATING_USR_WATER_DT_MAX = 22d;
            RECOVERY_WATER_OUT = 45d;
            RECOVERY_WATER_OUT_MAX = 60d;
            RECOVERY_WATER_DT_MIN = 5d;

            showValveChange = false;

            tValves.Add(new ThermostaticValve("°", 4, 1));
            tValves.Add(new ThermostaticValve("X", 4, 1));
            tValves.Add(new ThermostaticValve("Y", 4, 0));
        }

        /// <summary>
        /// Returns false early on a code-parsing problem or a data or curve loading failure, and
        /// otherwise returns true only when the calculation left no error messages.
        /// </summary>
        public override bool CalculateUnit(sWWchiller unitDS)
        {
            DS = unitDS;
            unitConfig.CommercialCode = DS.CommercialCode;
            DS.UnitSize = unitConfig.GetKey("size");
            // GetKey("size") runs before this check; on a parsing failure the method returns
            // without clearing DS and without adding a message.
            if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCode) return false;
            unitVersion = unitConfig.ReadDbSearchVersion();
            // Cleared only after the code has been parsed, so an unparseable code leaves the
            // previous results in DS.
            DS.ClearData();

            // Supply key "6" selects 230 V, "8" selects 575 V, and any other key, including an
            // empty one, falls back to 460 V.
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

            // ---------------------
            // INIT DEI DIAAGRAMMI
            // ---------------------
            //curva potenza
            if (!DS.LoadOldValues(unitCode, unitVersion, unitConfig.GetKey("heat_recovery"), new double[] { COOLING_USR_WATER_DT, 5, 5 }))
            {
                // Every loading failure adds the same DataLoading message and stops before
                // calcWorkingModes, which could not run without the stored data and curves.
                DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.None, message = Generic.eCalcMessages.DataLoading });
                return false;
            }
            //curva prev lato sorgente
            if (!Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out DVC[1], "3"))
            {
                DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.None, message = Generic.eCalcMessages.DataLoading });
                return false;
            }
            //curva prev lato utenza
            if (!Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out DVC[2], "7"))
            {
                DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.None, message = Generic.eCalcMessages.DataLoading });
                return false;
            }

            // set dimensions drawing
            if (unitConfig.IsSizeEqualToOrLessThan("400"))
                DS.GeneralData.Dimensions.DrawingName = "WRL_3.jpg";
            else
                DS.GeneralData.Dimensions.DrawingName = "WRL_4.jpg";

            //----------------------------
            // CALCOLO MODI DI FUNZIONAMENTO
            //----------------------------
            calcWorkingModes();

            // SWAP instead move ESEER O IPLV & set zero to skip energy efficiency label
            unitDS.GeneralData.CoolingData.IPLV = unitDS.GeneralData.CoolingData.ESEER;
            // The copy must come before the zeroing, or IPLV would also receive 0.
            unitDS.GeneralData.CoolingData.ESEER = 0;

            // part load
            if (Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out DVC[0], "1"))
            {
                FloatingDot oConversion = new FloatingDot();
                oConversion.SetConversions(mSystem_converter);
                oConversion.ParseCertifications(DS.Certifications);
                Document.TableRow cRow;
                Document.Table t = new Document.Table(valnoLio.Selection.PartLoad_Title);
                t.Margin = new System.Windows.Forms.Padding(0, 0, 0, 25);
                t.AlternateRows = true;
                t.ShowHeaderText = true;
                t.Columns.Add(new Document.TableTextColumn("step", 25, StringAlignment.Center));
                t.Columns.Add(new Document.TableTextColumn("air", 25, StringAlignment.Center));
                t.Columns.Add(new Document.TableTextColumn("weight", 25, StringAlignment.Center));
                t.Columns.Add(new Document.TableTextColumn("eer", 25, StringAlignment.Center));
                t.Columns[0].HeaderText = valnoLio.Selection.PartLoad_LoadSteps;
                t.Columns[0].HeaderUnit = "%";
                // Converting a dummy value of 1 only sets the unit Symbol used for the column
                // header.
                oConversion.Convert(1, FloatingDot.Units.WaterTemperature, false);
                t.Columns[1].HeaderText = valnoLio.Selection.tempWaterOut;
                t.Columns[1].HeaderUnit = oConversion.Symbol;
                t.Columns[2].HeaderText = valnoLio.Selection.PartLoad_WeightCoeff;
                t.Columns[2].HeaderUnit = valnoLio.Selection.MSU_Percentage;
                oConversion.Convert(1, FloatingDot.Units.CoolingCOP_chiller, false);
                t.Columns[3].HeaderText = valnoLio.Selection.EER;
                t.Columns[3].HeaderUnit = oConversion.Symbol;

                // Four fixed rows at 100, 75, 50 and 25 percent load with weights 1, 42, 45 and
                // 12, summing to 100; each EER comes from DVC[0].Curv.C[1, 2, n] for n = 1 to 4
                // and is converted to the display unit.
                cRow = t.NewRow();
                cRow[0].Cell.Add("100");
                oConversion.Convert(29.4, FloatingDot.Units.WaterTemperature, false);
                cRow[1].Cell.Add(oConversion.ToString());
                cRow[2].Cell.Add("1");
                oConversion.Convert(DVC[0].Curv.C[1, 2, 1], FloatingDot.Units.CoolingCOP_chiller, false);
                cRow[3].Cell.Add(oConversion.ToString());
                t.Rows.Add(cRow);

                cRow = t.NewRow();
                cRow[0].Cell.Add("75");
                oConversion.Convert(23.9, FloatingDot.Units.WaterTemperature, false);
                cRow[1].Cell.Add(oConversion.ToString());
                cRow[2].Cell.Add("42");
                oConversion.Convert(DVC[0].Curv.C[1, 2, 2], FloatingDot.Units.CoolingCOP_chiller, false);
                cRow[3].Cell.Add(oConversion.ToString());
                t.Rows.Add(cRow);

                cRow = t.NewRow();
                cRow[0].Cell.Add("50");
                oConversion.Convert(18.3, FloatingDot.Units.WaterTemperature, false);
                cRow[1].Cell.Add(oConversion.ToString());
                cRow[2].Cell.Add("45");
                oConversion.Convert(DVC[0].Curv.C[1, 2, 3], FloatingDot.Units.CoolingCOP_chiller, false);
                cRow[3].Cell.Add(oConversion.ToString());
                t.Rows.Add(cRow);

                cRow = t.NewRow();
                cRow[0].Cell.Add("25");
                oConversion.Convert(18.3, FloatingDot.Units.WaterTemperature, false);
                cRow[1].Cell.Add(oConversion.ToString());
                cRow[2].Cell.Add("12");
                oConversion.Convert(DVC[0].Curv.C[1, 2, 4], FloatingDot.Units.CoolingCOP_chiller, false);
                cRow[3].Cell.Add(oConversion.ToString());
                t.Rows.Add(cRow);

                DS.Notes.Add(t);
            }

            // notes
            if (showValveChange)
                DS.Notes.Add(new PageDocument.Document.Paragraph(valnoLio.Selection.alert_valveX));

            //update original data
            unitDS = DS;
            // True when no error-level message is present, which includes messages from
            // calcWorkingModes, valve drops and pump checks.
            return !DS.Messages.HasErrors();
        }

        /// <summary>
        /// Expects at least two controls: index 0 is the cooling user-side outlet temperature and
        /// index 1 the source-side temperature difference.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            // Must be set first, so the option checks in the two updates read the new code's keys.
            unitConfig.CommercialCode = commercial_code;

            UpdateCoolUsrTwout(ctrls[0]);
            UpdateCoolGeoDt(ctrls[1]);
        }

        /// <summary>
        /// Builds one candidate per accepted combination of size, source pump option and user pump
        /// option, keeping those whose cooling capacity lies within 70 to 130 percent of the asked
        /// capacity and whose sound power is within any requested limit.
        /// </summary>
        public override List<sWWchiller> GetAvailableUnits(List<string> searchedKeys, sWWchiller referenceDS)
        {
            List<sWWchiller> checkedUnits = new List<sWWchiller>();
            int soundMax = 0;

            // The ! applies only to the first Contains, so the list stays empty when
            // "water_chiller" is absent or when either of the other two keys is present.
            if (!searchedKeys.Contains("water_chiller") | searchedKeys.Contains("water_heatpump") | searchedKeys.Contains("water_multifunction"))
            {
                return checkedUnits;
            }

            List<string> geoPump = new List<string>();
            List<string> usrPump = new List<string>();
            bool isGeoPumpRequired = searchedKeys.Contains("outer-water-pump");
            bool isUsrPumpRequired = searchedKeys.Contains("inner-water-pump");
            bool isRecoveryRequired = searchedKeys.Contains("partial-recovery");
            bool isTotalRecoveryRequired = searchedKeys.Contains("total-recovery");
            bool isTankRequired = searchedKeys.Contains("water-tank");

            if (isTotalRecoveryRequired | isTankRequired)
            {
                return checkedUnits;
            }

            // With a pump requested, every pump option except "°" is tried; without one, only "°"
            // is tried, so each list always has at least one entry.
            if (isGeoPumpRequired)
            {
                foreach (string key in unitConfig.GetKeyOptionList("pump_geo"))
                {
                    if (key != "°") geoPump.Add(key);
                }
            }
            else
            {
                geoPump.Add("°");
            }

            if (isUsrPumpRequired)
            {
                foreach (string key in unitConfig.GetKeyOptionList("pump_user"))
                {
                    if (key != "°") usrPump.Add(key);
                }
            }
            else
            {
                usrPump.Add("°");
            }

            if (searchedKeys.Contains("version-highefficiency") && !searchedKeys.Contains("version-standard"))
            {
                return checkedUnits;
            }

            // A key such as "sound-check:75" gives soundMax 75; int.Parse throws FormatException
            // if the text after the prefix is not an integer. Without the key soundMax stays 0 and
            // no sound filter applies.
            if (searchedKeys.FindIndex(delegate (string item)
            {
                return item.StartsWith("sound-check");
            }) != -1)
            {
                soundMax = int.Parse(searchedKeys.Find(delegate (string item)
                {
                    return item.StartsWith("sound-check");
                }).Replace("sound-check:", ""));
            }

            // unitConfig and the DS field are shared, so after this loop they keep the last size,
            // pump keys and candidate set here.
            foreach (string s in unitConfig.ReadSizeList())
            {
                unitConfig.ForceKey("size", s);

                if (isRecoveryRequired)
                {
                    // When partial recovery is requested, sizes that reject heat_recovery "D" are
                    // skipped entirely.
                    if (unitConfig.SetKey("heat_recovery", "D") == false)
                    {
                        continue;
                    }
                }

                foreach (string gp in geoPump)
                {
                    // SetKey returns false for an option the current size does not accept, and
                    // that combination is skipped.
                    if (!unitConfig.SetKey("pump_geo", gp)) continue;

                    foreach (string up in usrPump)
                    {
                        if (!unitConfig.SetKey("pump_user", up)) continue;

                        // Each candidate starts from Clone(referenceDS) and is then given this
                        // size and code, so later candidates do not write into earlier list
                        // entries through DS.
                        DS = Clone(referenceDS);
                        DS.UnitCode = unitConfig.UnitCode;
                        DS.UnitSize = s;
                        DS.CommercialCode = unitConfig.CommercialCode;

                        if (!DS.LoadOldValues(unitCode, unitConfig.ReadDbSearchVersion(), unitConfig.GetKey("heat_recovery"), new double[] { COOLING_USR_WATER_DT, 5, 5 })) continue;

                        // With an asked capacity of 100, only candidates from 70 to 130 are kept;
                        // an asked capacity of 0 disables this filter.
                        if (referenceDS.Results.Cooling.Capacity_Asked != 0)
                        {
                            if (DS.GeneralData.CoolingData.Capacity < referenceDS.Results.Cooling.Capacity_Asked * 0.7d) continue;
                            if (DS.GeneralData.CoolingData.Capacity > referenceDS.Results.Cooling.Capacity_Asked * 1.3d) continue;
                        }

                        if (soundMax > 0 && DS.GeneralData.SoundData.Power > soundMax) continue;

                        checkedUnits.Add(DS);
                    }
                }
            }

            return checkedUnits;
        }

        /// <summary>
        /// An out-of-range value is replaced by the default, not clamped to the nearest bound, and
        /// it is checked against the new limits before they are stored on the control.
        /// </summary>
        private void UpdateCoolUsrTwout(control_item tbox)
        {
            double min;
            double max;
            double dft;
            min = COOLING_USR_WATER_OUT_MIN;
            max = COOLING_USR_WATER_OUT_MAX;
            dft = COOLING_USR_WATER_OUT;
            // Application "Y" lowers the minimum to -8 and caps the maximum at the valve's first
            // slicer; the default is pulled down to that cap so it stays within the range.
            if (unitConfig.IsValue("application", "Y"))
            {
                min = -8;
                max = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                dft = Math.Min(dft, max);
            }
            // Application "X" only lowers the minimum and keeps the normal maximum.
            if (unitConfig.IsValue("application", "X"))
            {
                min = -8;
            }

            if (tbox.value < min | tbox.value > max)
            {
                tbox.value = dft;
            }
            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// With pump_geo "V", a value of 20 lies above the 15 maximum and is reset to the default
        /// of 15; without "V" the range is the base minimum up to 22, with default 5.31.
        /// </summary>
        private void UpdateCoolGeoDt(control_item tbox)
        {
            double min;
            double max;
            double dft;
            min = COOLING_GEO_WATER_DT_MIN;
            max = COOLING_GEO_WATER_DT_MAX;
            dft = COOLING_GEO_WATER_DT;
            if (unitConfig.IsValue("pump_geo", "V"))
            {
                min = PVALVE_WATER_DT_MIN;
                max = PVALVE_WATER_DT_MAX;
                dft = PVALVE_WATER_DT;
            }

            if (tbox.value < min | tbox.value > max)
            {
                tbox.value = dft;
            }
            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Fills three UnitInfo records, runs WaterToWater on DS, and then adds the valve pressure
        /// drops and pump results on top of the calculator's output.
        /// </summary>
        private void calcWorkingModes()
        {
            WaterToWater myUnit;
            WaterToWater.UnitInfo cUInfo = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo hUInfo = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo rUInfo = new WaterToWater.UnitInfo();

            // outer exchanger
            cUInfo.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            if (unitConfig.IsValue("pump_geo", "V"))
            {
                cUInfo.outer_exchanger.DT = PVALVE_WATER_DT;
                cUInfo.outer_exchanger.DT_min = PVALVE_WATER_DT_MIN;
                cUInfo.outer_exchanger.DT_max = PVALVE_WATER_DT_MAX;
            }
            else
            {
                cUInfo.outer_exchanger.DT = COOLING_GEO_WATER_DT;
                cUInfo.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
                cUInfo.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            }
            // Only pump option "°" uses the stored condenser coefficient; every other option, "V"
            // included, computes it from DVC[2] column 2.
            if (unitConfig.IsValue("pump_geo", "°"))
            {
                cUInfo.outer_exchanger.Kcoefficient = DS.GeneralData.Condenser.Kcoefficient;
            }
            else
            {
                // The first argument is truncated to int before CalcKcoeff receives it.
                cUInfo.outer_exchanger.Kcoefficient = CalcKcoeff((int)DVC[2].Curv.C[1, 1, 2], DVC[2].Curv.C[1, 2, 2]);
            }
            cUInfo.outer_exchanger.Qmin = DS.GeneralData.Condenser.MinimumFlow;
            cUInfo.outer_exchanger.Qmax = DS.GeneralData.Condenser.MaximumFlow;

            // inner exchanger
            cUInfo.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            cUInfo.inner_exchanger.DT = COOLING_USR_WATER_DT;
            cUInfo.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            cUInfo.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            if (unitConfig.IsValue("pump_user", "°"))
            {
                cUInfo.inner_exchanger.Kcoefficient = DS.GeneralData.Evaporator.Kcoefficient;
            }
            else
            {
                cUInfo.inner_exchanger.Kcoefficient = CalcKcoeff((int)DVC[2].Curv.C[1, 1, 1], DVC[2].Curv.C[1, 2, 1]);
            }
            cUInfo.inner_exchanger.Qmin = DS.GeneralData.Evaporator.MinimumFlow;
            cUInfo.inner_exchanger.Qmax = DS.GeneralData.Evaporator.MaximumFlow;

            // polynomial coeff
            cUInfo.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            cUInfo.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);

            // other values
            cUInfo.Capacity = DS.GeneralData.CoolingData.Capacity;
            cUInfo.Power = DS.GeneralData.CoolingData.Power;
            cUInfo.Current = DS.GeneralData.CoolingData.Current;
            cUInfo.Voltage = nominalVolt;

            // cooling polynomial is reversible
            cUInfo.hasReversedPolinomial = true;

            // envelopes
            cUInfo.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            // -----------------------------
            // check heating mode
            // -----------------------------
            if (DS.Results.Heating.ToDo == true)
            {
                //copy same info
                hUInfo = Clone(cUInfo);

                //different envelopes
                hUInfo.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);
            }

            // -----------------------
            // check recovery mode
            // -----------------------
            if (DS.Results.Recovery.ToDo)
            {
                // try use full recovery
                rUInfo.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);

                // reset power to skip energy efficiency
                rUInfo.Power = -1;

                // other values
                rUInfo.Capacity = DS.GeneralData.RecoveryData.Capacity;
                rUInfo.Voltage = nominalVolt;

                // inner exchanger
                rUInfo.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                // RECOVERY_WATER_DT and RECOVERY_WATER_DT_MAX are not set in Init and come from
                // the base class.
                rUInfo.inner_exchanger.DT = RECOVERY_WATER_DT;
                rUInfo.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                rUInfo.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                rUInfo.inner_exchanger.Kcoefficient = DS.GeneralData.Recovery.Kcoefficient;
                rUInfo.inner_exchanger.Qmin = DS.GeneralData.Recovery.MinimumFlow;
                rUInfo.inner_exchanger.Qmax = DS.GeneralData.Recovery.MaximumFlow;
            }

            // proceed with calculation
            myUnit = new WaterToWater(cUInfo, null, hUInfo, rUInfo, null, unitVolt, DS.CalculationRule);
            myUnit.isWaterReversible = true;
            myUnit.Run(DS);
            // This replaces DS.Messages with the calculator's list, so both steps below must come
            // after it or their messages would be lost.
            DS.Messages = myUnit.Messages;
            // Only pump option "V" adds valve drops, and they are added after Run so they stack on
            // the exchanger drops computed there.
            if (unitConfig.IsValue("pump_geo", "V")) calc_ModValveDrops();

            // additional calculations
            calc_AvailablePressure();
        }

        /// <summary>
        /// Drop = (flow / 1000 / C)^2 × 100, with C read from DVC[1].Curv.C[1, 2, 1]; for flow 2000
        /// and C 4 that gives (0.5)^2 × 100 = 25, which is added to the outer exchanger pressure
        /// drops.
        /// </summary>
        private void calc_ModValveDrops()
        {
            double dp;

            dp = (Math.Pow(DS.Results.Cooling.OuterExchanger.Flow / 1000 / DVC[1].Curv.C[1, 2, 1], 2) * 100);
            if (dp < 0)
            {
                DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Cooling, message = Generic.eCalcMessages.PressureDrops });
            }
            DS.Results.Cooling.OuterExchanger.PressureDrops = DS.Results.Cooling.OuterExchanger.PressureDrops + dp;

            if (DS.Results.Heating.ToDo)
            {
                // Heating reuses the same curve coefficient as cooling and changes only the flow.
                dp = (Math.Pow(DS.Results.Heating.OuterExchanger.Flow / 1000 / DVC[1].Curv.C[1, 2, 1], 2) * 100);
                if (dp < 0)
                {
                    DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Heating, message = Generic.eCalcMessages.PressureDrops });
                }
                DS.Results.Heating.OuterExchanger.PressureDrops = DS.Results.Heating.OuterExchanger.PressureDrops + dp;
            }
        }

        /// <summary>
        /// For every fitted pump, checks the flow against a window around the nominal flow,
        /// subtracts the exchanger drops from the pump head, and adds the pump's power to the
        /// mode's power figures.
        /// </summary>
        private void calc_AvailablePressure()
        {
            int min;
            int max;
            int atW;
            int geoAtW;
            double pDrops;
            double[] pumpCurveData;

            string userPump = unitConfig.GetKey("pump_user");
            string geoPump = unitConfig.GetKey("pump_geo");

            // Stops when a non-superuser already has errors, or when the source side has "°" or
            // "V" and the user side has "°", since then no pump is checked on either side.
            if ((MySession.Current.SuperUser == false & DS.Messages.HasErrors())
                || (geoPump == "°" || geoPump == "V") && userPump == "°")
            {
                return;
            }

            // Column 1, 3 or 2 of DVC[2] matches supply "6", "8" or any other key, in step with
            // the voltage switch in CalculateUnit; row 1 feeds the user pump and row 2 the source
            // pump, both truncated to int.
            switch (unitConfig.GetKey("power_supply"))
            {
                case "6":
                    atW = (int)DVC[2].Curv.C[1, 1, 1];
                    geoAtW = (int)DVC[2].Curv.C[2, 1, 1];
                    break;
                case "8":
                    atW = (int)DVC[2].Curv.C[1, 1, 3];
                    geoAtW = (int)DVC[2].Curv.C[2, 1, 3];
                    break;
                default:
                    atW = (int)DVC[2].Curv.C[1, 1, 2];
                    geoAtW = (int)DVC[2].Curv.C[2, 1, 2];
                    break;
            }

            if (DS.Results.Cooling.ToDo)
            {
                // user side
                if (userPump != "°")
                {
                    pumpCurveData = loadPumpPolyData();
                    pDrops = DS.Results.Cooling.InnerExchanger.PressureDrops;
                    // The accepted flow runs from 0.5 to 1.6 times the CalcQx result; if CalcQx
                    // returned 1000, flows from 500 to 1600 pass, and each bound is truncated to
                    // int.
                    min = (int)(CalcQx(DS.GeneralData.CoolingData.Capacity, COOLING_USR_WATER_DT) * 0.5);
                    max = (int)(CalcQx(DS.GeneralData.CoolingData.Capacity, COOLING_USR_WATER_DT) * 1.6);
                    double x = DS.Results.Cooling.InnerExchanger.Flow;
                    if (x < min)
                    {
                        DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Cooling, message = Generic.eCalcMessages.MinWaterFlow_Pump });
                        // A non-superuser stops at the first failed check, which skips the
                        // remaining sides and the heating pass; a superuser gets the message and
                        // the pump is still added.
                        if (MySession.Current.SuperUser == false) return;
                    }
                    if (x > max)
                    {
                        DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Cooling, message = Generic.eCalcMessages.MaxWaterFlow_Pump });
                        if (MySession.Current.SuperUser == false) return;
                    }

                    // Available pressure equals pump head at the actual flow minus the exchanger
                    // drops; zero or below raises EffectivePressure_Pump.
                    double y = calc_pump(x, pumpCurveData) - pDrops;
                    if (y <= 0)
                    {
                        DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Cooling, message = Generic.eCalcMessages.EffectivePressure_Pump });
                        if (MySession.Current.SuperUser == false) return;
                    }
                    // The pump's power is added to both Power and Power_no_glycol, so both include
                    // the pump.
                    DS.Results.Cooling.InnerPumps.Add(new pumpData());
                    DS.Results.Cooling.Power += atW;
                    DS.Results.Cooling.Power_no_glycol += atW;
                    DS.Results.Cooling.InnerExchanger.EffectivePressure = y;
                }

                // geo side
                if (geoPump != "°" && geoPump != "V")
                {
                    // Both sides call loadPumpPolyData with no side argument, so both use the same
                    // pump curve.
                    pumpCurveData = loadPumpPolyData();
                    pDrops = DS.Results.Cooling.OuterExchanger.PressureDrops;
                    // Source-side load is capacity plus power × ThermalDispersion; capacity 100
                    // with power 20 and dispersion 0.95 gives 119, which is truncated to int
                    // before CalcQx.
                    Double Qz = DS.GeneralData.CoolingData.Capacity + (DS.GeneralData.CoolingData.Power * DS.GeneralData.CoolingCircuit.ThermalDispersion);
                    min = (int)(CalcQx((int)Qz, COOLING_GEO_WATER_DT) * 0.5);
                    max = (int)(CalcQx((int)Qz, COOLING_GEO_WATER_DT) * 1.6);
                    double x = DS.Results.Cooling.OuterExchanger.Flow;
                    if (x < min)
                    {
                        DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Cooling, message = Generic.eCalcMessages.MinWaterFlow_Pump });
                        if (MySession.Current.SuperUser == false) return;
                    }
                    if (x > max)
                    {
                        DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Cooling, message = Generic.eCalcMessages.MaxWaterFlow_Pump });
                        if (MySession.Current.SuperUser == false) return;
                    }

                    double y = calc_pump(x, pumpCurveData) - pDrops;
                    if (y <= 0)
                    {
                        DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Cooling, message = Generic.eCalcMessages.EffectivePressure_Pump });
                        if (MySession.Current.SuperUser == false) return;
                    }
                    DS.Results.Cooling.OuterPumps.Add(new pumpData());
                    DS.Results.Cooling.Power += geoAtW;
                    DS.Results.Cooling.Power_no_glycol += geoAtW;
                    DS.Results.Cooling.OuterExchanger.EffectivePressure = y;
                }
            }

            if (DS.Results.Heating.ToDo)
            {
                // user side
                if (userPump != "°")
                {
                    pumpCurveData = loadPumpPolyData();
                    pDrops = DS.Results.Heating.InnerExchanger.PressureDrops;
                    // The heating window is built from the cooling capacity and
                    // COOLING_USR_WATER_DT, the same as in the cooling pass.
                    min = (int)(CalcQx(DS.GeneralData.CoolingData.Capacity, COOLING_USR_WATER_DT) * 0.5);
                    max = (int)(CalcQx(DS.GeneralData.CoolingData.Capacity, COOLING_USR_WATER_DT) * 1.6);
                    double x = DS.Results.Heating.InnerExchanger.Flow;
                    if (x < min)
                    {
                        DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Heating, message = Generic.eCalcMessages.MinWaterFlow_Pump });
                        if (MySession.Current.SuperUser == false) return;
                    }
                    if (x > max)
                    {
                        DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Heating, message = Generic.eCalcMessages.MaxWaterFlow_Pump });
                        if (MySession.Current.SuperUser == false) return;
                    }

                    double y = calc_pump(x, pumpCurveData) - pDrops;
                    if (y <= 0)
                    {
                        DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Heating, message = Generic.eCalcMessages.EffectivePressure_Pump });
                        if (MySession.Current.SuperUser == false) return;
                    }
                    DS.Results.Heating.InnerPumps.Add(new pumpData());
                    DS.Results.Heating.Power += atW;
                    DS.Results.Heating.Power_no_glycol += atW;
                    DS.Results.Heating.InnerExchanger.EffectivePressure = y;
                }

                // geo side
                if (geoPump != "°" && geoPump != "V")
                {
                    pumpCurveData = loadPumpPolyData();
                    pDrops = DS.Results.Heating.OuterExchanger.PressureDrops;
                    Double Qz = DS.GeneralData.CoolingData.Capacity + (DS.GeneralData.CoolingData.Power * DS.GeneralData.CoolingCircuit.ThermalDispersion);
                    min = (int)(CalcQx((int)Qz, COOLING_GEO_WATER_DT) * 0.5);
                    max = (int)(CalcQx((int)Qz, COOLING_GEO_WATER_DT) * 1.6);
                    double x = DS.Results.Heating.OuterExchanger.Flow;
                    if (x < min)
                    {
                        DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Heating, message = Generic.eCalcMessages.MinWaterFlow_Pump });
                        if (MySession.Current.SuperUser == false) return;
                    }
                    if (x > max)
                    {
                        DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Heating, message = Generic.eCalcMessages.MaxWaterFlow_Pump });
                        if (MySession.Current.SuperUser == false) return;
                    }

                    double y = calc_pump(x, pumpCurveData) - pDrops;
                    if (y <= 0)
                    {
                        DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Heating, message = Generic.eCalcMessages.EffectivePressure_Pump });
                        if (MySession.Current.SuperUser == false) return;
                    }
                    DS.Results.Heating.OuterPumps.Add(new pumpData());
                    DS.Results.Heating.Power += geoAtW;
                    DS.Results.Heating.Power_no_glycol += geoAtW;
                    DS.Results.Heating.OuterExchanger.EffectivePressure = y;
                }
            }
        }

        /// <summary>
        /// Sums poly[i] × Qx^i starting from poly[0]; for poly {2, 3, 1} and Qx 2 it returns 2 + 6
        /// + 4 = 12. An empty array would throw on poly[0], but loadPumpPolyData always returns
        /// four entries.
        /// </summary>
        private double calc_pump(double Qx, double[] poly)
        {
            double r = poly[0];
            for (int i = 1; i < poly.Length; i++)
            {
                r = r + poly[i] * Math.Pow(Qx, i);
            }
            return r;
        }

        /// <summary>
        /// A type not matched by the switch returns ten zeros.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double[] a = new double[10];
            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                    //3.2.1 - capacità rredamento
                    a[0] = 1037.16731822827;
                    a[1] = -6.58297154853703;
                    a[2] = 23.5256387431767;
                    a[3] = 0.0467761996900222;
                    a[4] = 0.495719918589163;
                    a[5] = -0.543291861410891;
                    a[6] = -0.00126685589214249;
                    a[7] = -0.009307347286029;
                    a[8] = 0.00590613351521546;
                    a[9] = 0.0177081873128915;
                    break;

                case Generic.ePolyType.CoolingAbsorbed:
                    //3.2.2 - potenza raffreddamento
                    a[0] = 472.375020166996;
                    a[1] = 8.81930427733793;
                    a[2] = 5.68852072274358;
                    a[3] = 0.195848854406957;
                    a[4] = -0.0896821817836121;
                    a[5] = -0.159362796457408;
                    a[6] = -0.000666822681328992;
                    a[7] = -0.000287249714072259;
                    a[8] = 0.00287479786134707;
                    a[9] = 0.00413490084230912;
                    break;

                case Generic.ePolyType.PartialRecoveryCapacity:
                    //3.2.6 - capacità recupero parziale
                    a[0] = 2063.3601903746;
                    a[1] = -67.432997381615;
                    a[2] = 44.575421111637;
                    a[3] = 0.726061589393655;
                    a[4] = 0.551637517261459;
                    a[5] = -1.31399401191847;
                    a[6] = -0.00397597604618725;
                    a[7] = -0.00435684456325893;
                    a[8] = -0.00600705180034391;
                    a[9] = 0.0160447708135312;
                    break;
            }

            // Every coefficient is divided by 1000 after selection, so a stored 1000 becomes 1.
            for (int i = 0; i <= 9; i++)
                a[i] /= 1000;

            return a;
        }

        /// <summary>
        /// Supply "8" has one curve for size "200" and another for all other sizes, while every
        /// other supply shares a single curve; the one-element start value is always replaced.
        /// </summary>
        private double[] loadPumpPolyData()
        {
            double[] poly = new double[1];

            if (unitConfig.IsValue("power_supply", "8"))
            {
                if (unitConfig.IsSizeEqualTo("200"))
                    poly = new double[] { 238.284, 0.00261342, -4.75681E-07, -2.08731E-12 };
                else
                    poly = new double[] { 248.234, -0.00104225, -6.85648E-08, -2.35797E-12 };
            }
            else
            {
                poly = new double[] { 220.519, 0.00329509, -2.77897E-07, 2.27152E-12 };
            }

            return poly;
        }

        /// <summary>
        /// Builds one six-point envelope and either splits it at the valve's slicers or, for valve
        /// "X" with an outlet below the first slicer, draws it dashed and unfilled and raises
        /// showValveChange.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere useAs)
        {
            List<Envelope> checkEnvs = new List<Envelope>();
            Envelope envelope;
            ThermostaticValve valveType = tValves.Find(unitConfig.GetKey("application"));
            // Reset on every call, so only the latest call decides whether the valve alert is
            // shown.
            showValveChange = false;

            envelope = new Envelope();
            envelope.Add(-8, 25);
            envelope.Add(-8, 44);
            envelope.Add(0, 55);
            envelope.Add(18, 55);
            envelope.Add(18, 35);
            envelope.Add(10, 25);
            envelope.Type = Envelope.EnvelopeType.Standard;

            // The DS null check matters because the outlet temperatures are read from DS.Results;
            // with a null DS and valve "X", the method falls through to the plain split.
            if (valveType.Name == "X" && DS != null)
            {
                // && binds tighter than ||, so the alert applies when either a cooling or a
                // heating calculation has an inner outlet below the first slicer.
                if (DS.Results.Cooling.ToDo && DS.Results.Cooling.InnerExchanger.OutletTemperature < valveType.Slicers[0]
                    || DS.Results.Heating.ToDo && DS.Results.Heating.InnerExchanger.OutletTemperature < valveType.Slicers[0])
                {
                    envelope.BorderDashStyle = DashStyleType.Dash;
                    envelope.Fill = false;
                    showValveChange = true;
                }
                else
                {
                    envelope.SplitFromXvalue(valveType.Slicers, valveType.EnvelopeIndex);
                }
            }
            else
            {
                envelope.SplitFromXvalue(valveType.Slicers, valveType.EnvelopeIndex);
            }

            checkEnvs.Add(envelope, useAs);

            return checkEnvs;
        }
    }
}
