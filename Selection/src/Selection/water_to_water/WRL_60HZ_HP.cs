/*
 * Selects and calculates one water-to-water unit model for heat-pump duty. Init sets the default
 * water temperatures, ΔT limits and three thermostatic valve entries. CalculateUnit reads the
 * commercial code through unitConfig, loads stored unit data and curve sets into DVC, and calls
 * calcWorkingModes. calcWorkingModes builds cooling, heating and recovery UnitInfo objects, runs
 * WaterToWater on DS, then adds valve pressure drops and pump pressure checks. CalculateUnit then
 * appends a part-load table. UpdateOptions resets five user inputs to option-dependent ranges, and
 * GetAvailableUnits walks sizes and pump options and returns the cloned data sets that fit the
 * requested capacities and sound limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnitsConversion;
using Aldenex.ChillerSelector;
using zentaVio;
using Selection;

namespace Selection.water_to_water
{
    /// <summary>
    /// The private helpers below share their state through the fields: Init writes the defaults,
    /// CalculateUnit writes the voltages, curves and DS, and GetAvailableUnits overwrites DS and
    /// unitConfig keys. Two calls that overlap on one instance would therefore work on the same
    /// values.
    /// </summary>
    class WRL_60HZ_HP : _Base
    {
        /// <summary>
        /// Holds three curve sets. Index 1 is loaded with "3" and index 2 with "7" before
        /// calcWorkingModes runs. Index 0 is loaded with "1" afterwards and is used only for the
        /// part-load table. calc_ModValveDrops reads DVC[1], and the K coefficient and pump power
        /// code reads DVC[2], so these helpers need CalculateUnit's loading to have succeeded
        /// first.
        /// </summary>
        Generic.ISDIAGRAMS[] DVC = new Generic.ISDIAGRAMS[3];
        /// <summary>
        /// Version string from ReadDbSearchVersion. It is passed to both LoadOldValues and
        /// wLetturaCurva, so the stored values and the curves come from the same version.
        /// </summary>
        private string unitVersion;
        /// <summary>
        /// Set only in CalculateUnit from the power_supply key. It is passed to the WaterToWater
        /// constructor.
        /// </summary>
        private int unitVolt;
        /// <summary>
        /// Always set to the same value as unitVolt. It goes into each UnitInfo.Voltage.
        /// </summary>
        private int nominalVolt;
        /// <summary>
        /// Fixed to "WRL_60HZ" by Init whatever unit_code is passed. It is the key used for
        /// LoadOldValues and wLetturaCurva.
        /// </summary>
        private string unitCode;
        /// <summary>
        /// In Checking mode, UpdateCoolGeoDt and UpdateHeatUsrDt raise their maximum to 15 unless
        /// pump_geo "V" overrides it.
        /// </summary>
        private Generic.eSelectionType selType;
        private ConfigEngine unitConfig;
        /// <summary>
        /// CalculateUnit points this at the caller's data set. GetAvailableUnits reassigns it to
        /// each clone, so after a search it refers to the last clone built.
        /// </summary>
        private Aldenex.ChillerSelector.Calculator.sWWchiller DS;
        /// <summary>
        /// Filled with three entries in Init. It is searched by the application key in
        /// UpdateCoolUsrTwout and loadEnvelopes, and those read the entries' Slicers and
        /// EnvelopeIndex.
        /// </summary>
        private Calculator.ThermostaticValveCollection tValves = new Calculator.ThermostaticValveCollection();
        /// <summary>
        /// Written by loadEnvelopes and read by CalculateUnit to add the valve alert paragraph.
        /// loadEnvelopes resets it on every call and runs for cooling and then heating, so the
        /// value left is the one from the heating call.
        /// </summary>
        private bool showValveChange;
        /// <summary>
        /// Only stores defaults and configuration. No data is loaded here. unit_code and its short
        /// name go to ConfigEngine, while the data key stays the fixed unitCode.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = "WRL_60HZ";
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code, Generic.GetUnitShortName(unit_code));
            unitConfig.CommercialCode = commercial_code;
            // These write base-class fields that UpdateOptions and calcWorkingModes read later.
            // The minimums and the heating defaults that are not assigned here keep whatever _Base
            // gives them.
            COOLING_USR_WATER_OUT = 6.7;
            COOLING_GEO_WATER_OUT = 34.75;
            //
            COOLING_USR_WATER_DT = 5.56;
            COOLING_GEO_WATER_DT = 5.31;
            COOLING_GEO_WATER_DT_MAX = 15;
            //
            PVALVE_WATER_DT_MIN = 5;
            PVALVE_WATER_DT_MAX = 15;
            PVALVE_WATER_DT = 15;
            //
            HEATING_GEO_WATER_DT_MAX = 15;
            HEATING_USR_WATER_DT_MAX = 22;
            //
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_OUT_MAX = 60;
            RECOVERY_WATER_DT_MIN = 5;
            //
            showValveChange = false;
            //
            tValves.Add(new Calculator.ThermostaticValve("°", 4, 1));
            tValves.Add(new Calculator.ThermostaticValve("X", 4, 1));
            tValves.Add(new Calculator.ThermostaticValve("Y", 4, 0));
            //
        }
        /// <summary>
        /// Returns false early, with DS unchanged apart from UnitSize, on a code parsing error. It
        /// returns false with a DataLoading message when stored data or curves are missing.
        /// Otherwise it returns true only when DS.Messages holds no errors after the calculation.
        /// </summary>
        public override bool CalculateUnit(Aldenex.ChillerSelector.Calculator.sWWchiller unitDS)
        {
            DS = unitDS;
            //Check unit configuration
            unitConfig.CommercialCode = DS.CommercialCode;
            DS.UnitSize = unitConfig.GetKey("size");
            // A ParsingCode message means the code could not be read. This check comes before
            // ClearData, so DS keeps its previous results.
            if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCode)
            {
                return false;
            }
            //Get data from Unit config
            unitVersion = unitConfig.ReadDbSearchVersion();
            //Clear calculations
            DS.ClearData();
            // "6" gives 230 and "8" gives 575. Every other value, including an unrecognised one,
            // gives 460. calc_AvailablePressure switches on the same key to pick the pump power
            // column.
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
            //Load Old Data
            if (!DS.LoadOldValues(unitCode, unitVersion, unitConfig.GetKey("heat_recovery"), new double[] { COOLING_USR_WATER_DT, 5, 5 }))
            {
                DS.Messages.Add(new Generic.CalculationMessage { where = Generic.eCalcWhere.None, message = Generic.eCalcMessages.DataLoading });
                return false;
            }
            // Both curve sets must load. Because || short-circuits, the set with "7" is not read
            // when the set with "3" fails.
            if (!Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out DVC[1], "3", String.Empty)
                || !Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out DVC[2], "7", String.Empty))
            {
                DS.Messages.Add(new Generic.CalculationMessage { where = Generic.eCalcWhere.None, message = Generic.eCalcMessages.DataLoading });
                return false;
            }
            //
            if (unitConfig.IsSizeEqualToOrLessThan("400"))
            {
                DS.GeneralData.Dimensions.DrawingName = "WRL_3.jpg";
            }
            else
            {
                DS.GeneralData.Dimensions.DrawingName = "WRL_4.jpg";
            }
            //Calculate
            calcWorkingModes();
            //
            unitDS.GeneralData.CoolingData.IPLV = unitDS.GeneralData.CoolingData.ESEER;
            unitDS.GeneralData.CoolingData.ESEER = 0.00;
            //Part_load table
            if (Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out DVC[0], "1", String.Empty))
            {
                // One converter is reused for every cell. Each Convert call sets a value and unit,
                // and Symbol or ToString then give that value's display unit or text in the chosen
                // measurement system.
                FloatingDot D = new FloatingDot();
                D.SetConversions(mSystem_converter);
                D.ParseCertifications(DS.Certifications);
                //
                PageDocument.Document.TableRow riga;
                PageDocument.Document.Table tab = new PageDocument.Document.Table(valnoLio.Selection.PartLoad_Title);
                tab.Margin = new System.Windows.Forms.Padding(0, 0, 0, 25);
                tab.AlternateRows = true;
                tab.ShowHeaderText = true;
                tab.Columns.Add(new PageDocument.Document.TableTextColumn("step", 25, System.Drawing.StringAlignment.Center));
                tab.Columns.Add(new PageDocument.Document.TableTextColumn("air", 25, System.Drawing.StringAlignment.Center));
                tab.Columns.Add(new PageDocument.Document.TableTextColumn("weight", 25, System.Drawing.StringAlignment.Center));
                tab.Columns.Add(new PageDocument.Document.TableTextColumn("eer", 25, System.Drawing.StringAlignment.Center));
                tab.Columns[0].HeaderText = valnoLio.Selection.PartLoad_LoadSteps;
                tab.Columns[0].HeaderUnit = "%";
                // Converting 1 only serves to get the display symbol for the column header. The
                // same trick is used for the EER column below.
                D.Convert(1, FloatingDot.Units.WaterTemperature, false);
                tab.Columns[1].HeaderText = valnoLio.Selection.tempWaterOut;
                tab.Columns[1].HeaderUnit = D.Symbol;
                tab.Columns[2].HeaderText = valnoLio.Selection.PartLoad_WeightCoeff;
                tab.Columns[2].HeaderUnit = valnoLio.Selection.MSU_Percentage;
                D.Convert(1, FloatingDot.Units.CoolingCOP_chiller, false);
                tab.Columns[3].HeaderText = valnoLio.Selection.EER;
                tab.Columns[3].HeaderUnit = D.Symbol;
                //Carico 100%
                riga = tab.NewRow();
                riga[0].Cell.Add("100");
                D.Convert(29.4, FloatingDot.Units.WaterTemperature, false);
                riga[1].Cell.Add(D.ToString());
                riga[2].Cell.Add("1");
                D.Convert(DVC[0].Curv.C[1, 2, 1], FloatingDot.Units.CoolingCOP_chiller, false);
                riga[3].Cell.Add(D.ToString());
                tab.Rows.Add(riga);
                //Carico 75%
                riga = tab.NewRow();
                riga[0].Cell.Add("75");
                D.Convert(23.9, FloatingDot.Units.WaterTemperature, false);
                riga[1].Cell.Add(D.ToString());
                riga[2].Cell.Add("42");
                D.Convert(DVC[0].Curv.C[1, 2, 2], FloatingDot.Units.CoolingCOP_chiller, false);
                riga[3].Cell.Add(D.ToString());
                tab.Rows.Add(riga);
                //Carico 50%
                riga = tab.NewRow();
                riga[0].Cell.Add("50");
                D.Convert(18.3, FloatingDot.Units.WaterTemperature, false);
                riga[1].Cell.Add(D.ToString());
                riga[2].Cell.Add("45");
                D.Convert(DVC[0].Curv.C[1, 2, 3], FloatingDot.Units.CoolingCOP_chiller, false);
                riga[3].Cell.Add(D.ToString());
                tab.Rows.Add(riga);
                //Carico 25%
                riga = tab.NewRow();
                riga[0].Cell.Add("25");
                // The 25 percent row uses the same 18.3 temperature as the 50 percent row.
                D.Convert(18.3, FloatingDot.Units.WaterTemperature, false);
                riga[1].Cell.Add(D.ToString());
                riga[2].Cell.Add("12");
                D.Convert(DVC[0].Curv.C[1, 2, 4], FloatingDot.Units.CoolingCOP_chiller, false);
                riga[3].Cell.Add(D.ToString());
                tab.Rows.Add(riga);
                //Add to document
                DS.Notes.Add(tab);
            }
            //Add note for surpassed valve
            if (showValveChange)
            {
                DS.Notes.Add(new PageDocument.Document.Paragraph(valnoLio.Selection.alert_valveX));
            }
            //
            unitDS = DS;
            // A message added by the pump checks in calc_AvailablePressure can turn this result
            // false even though DS.Results is filled.
            return !DS.Messages.HasErrors();
        }
        /// <summary>
        /// The control list must have at least five entries in this fixed order: cooling user
        /// outlet temperature, cooling geo ΔT, heating geo outlet temperature, heating geo ΔT and
        /// heating user ΔT. A shorter list makes the List indexer throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public override void UpdateOptions(string commercial_code, System.Collections.Generic.List<Calculator.control_item> ctrls)
        {
            //Setto il commercial code
            unitConfig.CommercialCode = commercial_code;
            UpdateCoolUsrTwout(ctrls[0]);
            UpdateCoolGeoDt(ctrls[1]);
            UpdateHeatGeoTwout(ctrls[2]);
            UpdateHeatGeoDt(ctrls[3]);
            UpdateHeatUsrDt(ctrls[4]);
        }
        /// <summary>
        /// Returns an empty list when the search asks for a chiller or multifunction unit, lacks
        /// water_heatpump, asks for total recovery or a tank, or asks for high efficiency without
        /// standard. Otherwise it returns one clone of referenceDS for each size and pump
        /// combination that passes the capacity and sound filters.
        /// </summary>
        public override System.Collections.Generic.List<Calculator.sWWchiller> GetAvailableUnits(List<string> searchedKeys, Calculator.sWWchiller referenceDS)
        {
            List<Calculator.sWWchiller> availDs = new List<Calculator.sWWchiller>();
            int soundLimiter = 0;
            // The non-short-circuit | evaluates all three tests, and any one of them being true
            // ends the search.
            if (searchedKeys.Contains("water_chiller") | !searchedKeys.Contains("water_heatpump") | searchedKeys.Contains("water_multifunction"))
                return availDs;
            List<string> pumpGeoList = new List<string>();
            List<string> pumpUsrList = new List<string>();
            bool hasKit_geo = searchedKeys.Contains("outer-water-pump");
            bool hasKit_usr = searchedKeys.Contains("inner-water-pump");
            bool hasKit_partRec = searchedKeys.Contains("partial-recovery");
            bool hasKit_totRec = searchedKeys.Contains("total-recovery");
            bool hasKit_boil = searchedKeys.Contains("water-tank");
            if (hasKit_totRec | hasKit_boil) return availDs;
            // When a pump kit is requested, every option except "°" is tried. Without the kit,
            // only "°" is tried.
            if (hasKit_geo)
            {
                foreach (string item in unitConfig.GetKeyOptionList("pump_geo"))
                    if (item != "°") pumpGeoList.Add(item);//Escludo il fondamentale
            }
            else
                pumpGeoList.Add("°");//Se non richiesta considero solo quella base
            if (hasKit_usr)
            {
                foreach (string item in unitConfig.GetKeyOptionList("pump_user"))
                    if (item != "°") pumpUsrList.Add(item);//Escludo il fondamentale
            }
            else
                pumpUsrList.Add("°");//Se non richiesta considero solo quella base
            // Only the standard version exists here, so a search for high efficiency alone finds
            // nothing.
            if (searchedKeys.Contains("version-highefficiency") && !searchedKeys.Contains("version-standard"))
                return availDs;//L'alta efficienza non esiste
            //Se è impostata una limitazione di rumore aggiungo questo vincolo
            if (searchedKeys.FindIndex(item => item.StartsWith("sound-check")) != -1)
                soundLimiter = Int32.Parse(searchedKeys.Find(item => item.StartsWith("sound-check")).Replace("sound-check:", ""));
            //
            foreach (string size in unitConfig.ReadSizeList())
            {
                // ForceKey sets the size unconditionally. The SetKey calls that follow can then
                // reject options that this size cannot take.
                unitConfig.ForceKey("size", size);
                // With partial recovery requested, sizes that cannot take heat_recovery "D" are
                // skipped entirely.
                if (hasKit_partRec && !unitConfig.SetKey("heat_recovery", "D"))
                    continue;//Se non raggiungibile salto la taglia
                foreach (string pumpGeo in pumpGeoList)
                {
                    if (unitConfig.SetKey("pump_geo", pumpGeo))
                    {
                        foreach (string pumpUsr in pumpUsrList)
                        {
                            if (unitConfig.SetKey("pump_user", pumpUsr))
                            {
                                // Each candidate is a separate clone, so changes made for one
                                // combination do not reach another. The DS field is left pointing
                                // at the last clone.
                                DS = Calculator.Clone(referenceDS);
                                //Assegno chiave unità
                                DS.UnitCode = unitConfig.UnitCode;
                                DS.UnitSize = size;
                                DS.CommercialCode = unitConfig.CommercialCode;
                                //Carico i parametri di progetto della unità
                                if (DS.LoadOldValues(unitCode, unitConfig.ReadDbSearchVersion(), unitConfig.GetKey("heat_recovery"), new double[] { COOLING_USR_WATER_DT, 5, 5 }))
                                {
                                    // A zero requested capacity disables that check. Otherwise the
                                    // catalogue capacity must lie within 70 to 130 percent of the
                                    // request, for example 70 to 130 for a request of 100, so 65
                                    // fails. Since && binds tighter than ||, each side reads as
                                    // "no request, or inside the window". Cooling and heating must
                                    // both pass.
                                    if (((referenceDS.Results.Cooling.Capacity_Asked == 0) || !(DS.GeneralData.CoolingData.Capacity < (referenceDS.Results.Cooling.Capacity_Asked * 0.7)) && !(DS.GeneralData.CoolingData.Capacity > (referenceDS.Results.Cooling.Capacity_Asked * 1.3)))
                                        && ((referenceDS.Results.Heating.Capacity_Asked == 0) || !(DS.GeneralData.HeatingData.Capacity < (referenceDS.Results.Heating.Capacity_Asked * 0.7)) && !(DS.GeneralData.HeatingData.Capacity > (referenceDS.Results.Heating.Capacity_Asked * 1.3))))
                                    {
                                        //Se richiesto controllo il soundLimiter
                                        if (soundLimiter <= 0 || (soundLimiter > 0 & DS.GeneralData.SoundData.Power <= soundLimiter))
                                            availDs.Add(DS);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return availDs;
        }
        //Cooling USR TWout
        private void UpdateCoolUsrTwout(Calculator.control_item tbox)
        {
            double minV = COOLING_USR_WATER_OUT_MIN;
            double maxV = COOLING_USR_WATER_OUT_MAX;
            double defV = COOLING_USR_WATER_OUT;
            if (unitConfig.IsValue("application", "Y"))
            {
                minV = -8;
                maxV = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
            }
            if (unitConfig.IsValue("application", "X"))
            {
                minV = -8;
            }
            // A value outside the range is replaced by the default, not moved to the nearest
            // bound. The control then receives the bounds it must keep to.
            if (tbox.value < minV | tbox.value > maxV)
                tbox.value = defV;
            tbox.minimum_value = minV;
            tbox.maximum_value = maxV;
        }
        //Cooling Geo Dt
        private void UpdateCoolGeoDt(Calculator.control_item tbox)
        {
            double minV = COOLING_GEO_WATER_DT_MIN;
            double maxV = COOLING_GEO_WATER_DT_MAX;
            double defV = COOLING_GEO_WATER_DT;
            //
            if (selType == Generic.eSelectionType.Checking)
                maxV = 15; //In Checking aumento a 15
            if (unitConfig.IsValue("pump_geo", "V"))
            {
                minV = PVALVE_WATER_DT_MIN;
                maxV = PVALVE_WATER_DT_MAX;
                defV = PVALVE_WATER_DT;
            }
            if (tbox.value < minV | tbox.value > maxV)
                tbox.value = defV;
            tbox.minimum_value = minV;
            tbox.maximum_value = maxV;
        }
        //Heating Geo TWout
        private void UpdateHeatGeoTwout(Calculator.control_item tbox)
        {
            double minV = HEATING_GEO_WATER_OUT_MIN;
            double maxV = HEATING_GEO_WATER_OUT_MAX;
            double defV = HEATING_GEO_WATER_OUT;
            // Application "Y" fixes the range at -8 to 4.0, while "X" only lowers the minimum to
            // -8. An out-of-range value falls back to the default.
            if (unitConfig.IsValue("application", "Y"))
            {
                minV = -8;
                maxV = 4.0;
            }
            if (unitConfig.IsValue("application", "X"))
            {
                minV = -8;
            }
            if (tbox.value < minV | tbox.value > maxV)
                tbox.value = defV;
            tbox.minimum_value = minV;
            tbox.maximum_value = maxV;
        }
        //Heating Geo Dt
        private void UpdateHeatGeoDt(Calculator.control_item tbox)
        {
            double minV = HEATING_GEO_WATER_DT_MIN;
            double maxV = HEATING_GEO_WATER_DT_MAX;
            double defV = HEATING_GEO_WATER_DT;
            //
            if (unitConfig.IsValue("pump_geo", "V"))
                minV = 5;
            if (tbox.value < minV | tbox.value > maxV)
                tbox.value = defV;
            tbox.minimum_value = minV;
            tbox.maximum_value = maxV;
        }
        //Heating User Dt
        private void UpdateHeatUsrDt(Calculator.control_item tbox)
        {
            double minV = HEATING_USR_WATER_DT_MIN;
            double maxV = HEATING_USR_WATER_DT_MAX;
            double defV = HEATING_USR_WATER_DT;
            // Checking mode raises the maximum to 15. A pump_geo "V" unit then overrides the whole
            // range to 5 to 10 with default 5, because that test runs last.
            if (selType == Generic.eSelectionType.Checking)
                maxV = 15; //In Checking aumento a 15
            if (unitConfig.IsValue("pump_geo", "V"))
            {
                minV = 5;
                maxV = 10;
                defV = 5;
            }
            if (tbox.value < minV | tbox.value > maxV)
                tbox.value = defV;
            tbox.minimum_value = minV;
            tbox.maximum_value = maxV;
        }
        /// <summary>
        /// Needs DS already loaded by LoadOldValues and DVC[1] and DVC[2] read. It builds cooling,
        /// heating and recovery inputs, runs WaterToWater on DS, and then runs the pressure checks
        /// whose results depend on the flows just computed.
        /// </summary>
        private void calcWorkingModes()
        {
            WaterToWater mySystem;
            //CoolingInfo
            WaterToWater.UnitInfo coolInfo = new WaterToWater.UnitInfo();
            //Outer-Exchanger
            coolInfo.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            // With pump_geo "V", the outer exchanger's cooling ΔT is 15 with range 5 to 15.
            // Otherwise it uses the geo values, 5.31 with maximum 15.
            if (unitConfig.IsValue("pump_geo", "V"))
            {
                coolInfo.outer_exchanger.DT = PVALVE_WATER_DT;
                coolInfo.outer_exchanger.DT_min = PVALVE_WATER_DT_MIN;
                coolInfo.outer_exchanger.DT_max = PVALVE_WATER_DT_MAX;
            }
            else
            {
                coolInfo.outer_exchanger.DT = COOLING_GEO_WATER_DT;
                coolInfo.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
                coolInfo.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            }
            // With the "°" option, the stored condenser K coefficient is used. Any other geo pump
            // option computes one with CalcKcoeff from DVC[2]. The (int) cast truncates the first
            // argument.
            if (unitConfig.IsValue("pump_geo", "°"))
                coolInfo.outer_exchanger.Kcoefficient = DS.GeneralData.Condenser.Kcoefficient;
            else
                coolInfo.outer_exchanger.Kcoefficient = Calculator.CalcKcoeff((int)(DVC[2]).Curv.C[1, 1, 2], (DVC[2]).Curv.C[1, 2, 2]);
            coolInfo.outer_exchanger.Qmin = DS.GeneralData.Condenser.MinimumFlow;
            coolInfo.outer_exchanger.Qmax = DS.GeneralData.Condenser.MaximumFlow;
            //Inner-Exchanger
            coolInfo.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            coolInfo.inner_exchanger.DT = COOLING_USR_WATER_DT;
            coolInfo.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            coolInfo.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            // The inner exchanger follows the same rule, using the evaporator's stored K with "°"
            // and otherwise the DVC[2] values at index 1 instead of 2.
            if (unitConfig.IsValue("pump_user", "°"))
                coolInfo.inner_exchanger.Kcoefficient = DS.GeneralData.Evaporator.Kcoefficient;
            else
                coolInfo.inner_exchanger.Kcoefficient = Calculator.CalcKcoeff((int)(DVC[2]).Curv.C[1, 1, 1], (DVC[2]).Curv.C[1, 2, 1]);
            coolInfo.inner_exchanger.Qmin = DS.GeneralData.Evaporator.MinimumFlow;
            coolInfo.inner_exchanger.Qmax = DS.GeneralData.Evaporator.MaximumFlow;
            //Generic Cooling info
            coolInfo.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            coolInfo.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            coolInfo.Capacity = DS.GeneralData.CoolingData.Capacity;
            coolInfo.Power = DS.GeneralData.CoolingData.Power;
            coolInfo.Current = DS.GeneralData.CoolingData.Current;
            coolInfo.Voltage = nominalVolt;
            // Set only for cooling. heatInfo leaves this flag at its default.
            coolInfo.hasReversedPolinomial = true;
            // loadEnvelopes reads the outlet temperatures in DS.Results as they stand before
            // WaterToWater runs below.
            coolInfo.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
            //HeatingInfo
            WaterToWater.UnitInfo heatInfo = new WaterToWater.UnitInfo();
            //Outer-exchanger
            heatInfo.outer_exchanger.WaterOut_temperature = HEATING_GEO_WATER_OUT;
            // As in UpdateHeatGeoDt, a "V" geo option raises only the minimum ΔT to 5.
            if (unitConfig.IsValue("pump_geo", "V"))
                heatInfo.outer_exchanger.DT_min = 5;
            else
                heatInfo.outer_exchanger.DT_min = HEATING_GEO_WATER_DT_MIN;
            heatInfo.outer_exchanger.DT = HEATING_GEO_WATER_DT;
            heatInfo.outer_exchanger.DT_max = HEATING_GEO_WATER_DT_MAX;
            if (unitConfig.IsValue("pump_geo", "°"))
                heatInfo.outer_exchanger.Kcoefficient = DS.GeneralData.Condenser.Kcoefficient;
            else
                heatInfo.outer_exchanger.Kcoefficient = Calculator.CalcKcoeff((int)(DVC[2]).Curv.C[1, 1, 2], (DVC[2]).Curv.C[1, 2, 2]);
            heatInfo.outer_exchanger.Qmin = DS.GeneralData.Condenser.MinimumFlow;
            heatInfo.outer_exchanger.Qmax = DS.GeneralData.Condenser.MaximumFlow;
            //Inner-Exchanger
            heatInfo.inner_exchanger.WaterOut_temperature = HEATING_USR_WATER_OUT;
            heatInfo.inner_exchanger.DT = HEATING_USR_WATER_DT;
            heatInfo.inner_exchanger.DT_min = HEATING_USR_WATER_DT_MIN;
            heatInfo.inner_exchanger.DT_max = HEATING_USR_WATER_DT_MAX;
            if (unitConfig.IsValue("pump_user", "°"))
                heatInfo.inner_exchanger.Kcoefficient = DS.GeneralData.Evaporator.Kcoefficient;
            else
                heatInfo.inner_exchanger.Kcoefficient = Calculator.CalcKcoeff((int)(DVC[2]).Curv.C[1, 1, 1], (DVC[2]).Curv.C[1, 2, 1]);
            heatInfo.inner_exchanger.Qmin = DS.GeneralData.Evaporator.MinimumFlow;
            heatInfo.inner_exchanger.Qmax = DS.GeneralData.Evaporator.MaximumFlow;
            //Generic Heating Info
            heatInfo.Capacity = DS.GeneralData.HeatingData.Capacity;
            heatInfo.Power = DS.GeneralData.HeatingData.Power;
            heatInfo.Current = DS.GeneralData.HeatingData.Current;
            heatInfo.Voltage = nominalVolt;
            heatInfo.coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity);
            heatInfo.coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed);
            heatInfo.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);
            //RecoveryInfo
            WaterToWater.UnitInfo recovInfo = new WaterToWater.UnitInfo();
            // Recovery inputs are filled only when recovery is requested. Otherwise an empty
            // UnitInfo is passed. Power is set to -1 for the recovery part.
            if (DS.Results.Recovery.ToDo)
            {
                recovInfo.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                recovInfo.Power = -1;
                recovInfo.Capacity = DS.GeneralData.RecoveryData.Capacity;
                recovInfo.Voltage = nominalVolt;
                recovInfo.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                recovInfo.inner_exchanger.DT = RECOVERY_WATER_DT;
                recovInfo.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                recovInfo.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                recovInfo.inner_exchanger.Kcoefficient = DS.GeneralData.Recovery.Kcoefficient;
                recovInfo.inner_exchanger.Qmin = DS.GeneralData.Recovery.MinimumFlow;
                recovInfo.inner_exchanger.Qmax = DS.GeneralData.Recovery.MaximumFlow;
            }
            // RunWithoutRules writes its results into DS, and the constructor receives unitVolt
            // while each UnitInfo carries nominalVolt.
            mySystem = new WaterToWater(coolInfo, null, heatInfo, recovInfo, null, unitVolt, DS.CalculationRule);
            mySystem.RunWithoutRules(DS);
            // DS.Messages is replaced by the system's list, so the pressure checks below add to
            // the same list that CalculateUnit tests for errors.
            DS.Messages = mySystem.Messages;
            //Problemi con le valvole motorizzate per aria
            if (unitConfig.IsValue("pump_geo", "V"))
                calc_ModValveDrops();//Verifica presenza pressione disponibile della pompa
            calc_AvailablePressure();
        }
        //
        private void calc_ModValveDrops()
        {
            double DP = 0;
            DP = Math.Pow(((DS.Results.Cooling.OuterExchanger.Flow / 1000) / DVC[1].Curv.C[1, 2, 1]), 2) * 100;
            if (DP < 0)
                DS.Messages.Add(new Generic.CalculationMessage { where = Generic.eCalcWhere.Cooling, message = Generic.eCalcMessages.PressureDrops });
            DS.Results.Cooling.OuterExchanger.PressureDrops += DP;
            DP = Math.Pow(((DS.Results.Heating.OuterExchanger.Flow / 1000) / DVC[1].Curv.C[1, 2, 1]), 2) * 100;
            if (DP < 0)
                DS.Messages.Add(new Generic.CalculationMessage { where = Generic.eCalcWhere.Heating, message = Generic.eCalcMessages.PressureDrops });
            DS.Results.Heating.OuterExchanger.PressureDrops += DP;
        }
        //
        private void calc_AvailablePressure()
        {
            int minLimit, maxLimit, pumpPower, geoPumpPower;
            double pump_AP, Qx;
            double[] dataPump;
            string pompa_geo = unitConfig.GetKey("pump_geo");
            string pompa_user = unitConfig.GetKey("pump_user");
            // A superuser continues even when earlier errors exist. Everyone else gets no pump
            // data once the calculation has errors.
            if (!zentaVio.MySession.Current.SuperUser && DS.Messages.HasErrors()) return;
            // Nothing is checked when the geo option is "°" or "V" and the user option is "°".
            if (((pompa_geo == "°") | (pompa_geo == "V")) && (pompa_user == "°")) return; //nessuna pompa richiesta nello stesso modo
            // Power supply "6" reads column 1, "8" reads column 3, and anything else reads column
            // 2, matching the voltage switch in CalculateUnit. First index 1 gives the user pump
            // power and 2 gives the geo pump power. Both are truncated to int.
            switch (unitConfig.GetKey("power_supply"))
            {
                case "6":
                    pumpPower = (int)DVC[2].Curv.C[1, 1, 1];
                    geoPumpPower = (int)DVC[2].Curv.C[2, 1, 1];
                    break;
                case "8":
                    pumpPower = (int)DVC[2].Curv.C[1, 1, 3];
                    geoPumpPower = (int)DVC[2].Curv.C[2, 1, 3];
                    break;
                default:
                    pumpPower = (int)DVC[2].Curv.C[1, 1, 2];
                    geoPumpPower = (int)DVC[2].Curv.C[2, 1, 2];
                    break;
            }
            //Cooling
            if (DS.Results.Cooling.ToDo)
            {
                if (pompa_user != "°")
                {
                    dataPump = loadPumpPolyData();
                    // The limits are nominal flow times 0.5 and times 1.6, truncated to int. If
                    // CalcQx returns 1000, flows from 500 to 1600 pass.
                    minLimit = (int)(Calculator.CalcQx(DS.GeneralData.CoolingData.Capacity, COOLING_USR_WATER_DT) * 0.5);
                    maxLimit = (int)(Calculator.CalcQx(DS.GeneralData.CoolingData.Capacity, COOLING_USR_WATER_DT) * 1.6);
                    Qx = DS.Results.Cooling.InnerExchanger.Flow;
                    if (Qx < minLimit)
                    {
                        DS.Messages.Add(new Generic.CalculationMessage { where = Generic.eCalcWhere.Cooling, message = Generic.eCalcMessages.MinWaterFlow_Pump });
                        // For a non-superuser, this return also skips the geo pump and the whole
                        // heating section. A superuser gets the message and the pump is still
                        // recorded.
                        if (!(zentaVio.MySession.Current.SuperUser))
                            return;
                    }
                    if (Qx > maxLimit)
                    {
                        DS.Messages.Add(new Generic.CalculationMessage { where = Generic.eCalcWhere.Cooling, message = Generic.eCalcMessages.MaxWaterFlow_Pump });
                        if (!(zentaVio.MySession.Current.SuperUser))
                            return;
                    }
                    // A result of 0 or less means the pump cannot overcome the exchanger drop,
                    // including any valve drop added earlier.
                    pump_AP = (calc_pump(Qx : Qx, poly : dataPump)) - DS.Results.Cooling.InnerExchanger.PressureDrops;
                    if (pump_AP <= 0)
                    {
                        DS.Messages.Add(new Generic.CalculationMessage { where = Generic.eCalcWhere.Cooling, message = Generic.eCalcMessages.EffectivePressure_Pump });
                        if (!(zentaVio.MySession.Current.SuperUser))
                            return;
                    }
                    // The pump's power is added to both power totals only after all three checks
                    // pass or are waived for a superuser.
                    DS.Results.Cooling.InnerPumps.Add(new pumpData { });
                    DS.Results.Cooling.Power += pumpPower;
                    DS.Results.Cooling.Power_no_glycol += pumpPower;
                    DS.Results.Cooling.InnerExchanger.EffectivePressure = pump_AP;
                }
                if (pompa_geo != "°" && pompa_geo != "V")
                {
                    dataPump = loadPumpPolyData();
                    // The nominal geo flow is based on capacity plus power times
                    // ThermalDispersion, cast to int before CalcQx, together with the cooling geo
                    // ΔT.
                    minLimit = (int)(Calculator.CalcQx((int)(DS.GeneralData.CoolingData.Capacity + DS.GeneralData.CoolingData.Power * DS.GeneralData.CoolingCircuit.ThermalDispersion), COOLING_GEO_WATER_DT) * 0.5);
                    maxLimit = (int)(Calculator.CalcQx((int)(DS.GeneralData.CoolingData.Capacity + DS.GeneralData.CoolingData.Power * DS.GeneralData.CoolingCircuit.ThermalDispersion), COOLING_GEO_WATER_DT) * 1.6);
                    Qx = DS.Results.Cooling.OuterExchanger.Flow;
                    if (Qx < minLimit)
                    {
                        DS.Messages.Add(new Generic.CalculationMessage { where = Generic.eCalcWhere.Cooling, message = Generic.eCalcMessages.MinWaterFlow_Pump });
                        if (!(zentaVio.MySession.Current.SuperUser))
                            return;
                    }
                    if (Qx > maxLimit)
                    {
                        DS.Messages.Add(new Generic.CalculationMessage { where = Generic.eCalcWhere.Cooling, message = Generic.eCalcMessages.MaxWaterFlow_Pump });
                        if (!(zentaVio.MySession.Current.SuperUser))
                            return;
                    }
                    pump_AP = (calc_pump(Qx : Qx, poly : dataPump)) - DS.Results.Cooling.OuterExchanger.PressureDrops;
                    if (pump_AP <= 0)
                    {
                        DS.Messages.Add(new Generic.CalculationMessage { where = Generic.eCalcWhere.Cooling, message = Generic.eCalcMessages.EffectivePressure_Pump });
                        if (!(zentaVio.MySession.Current.SuperUser))
                            return;
                    }
                    DS.Results.Cooling.OuterPumps.Add(new pumpData { });
                    DS.Results.Cooling.Power += geoPumpPower;
                    DS.Results.Cooling.Power_no_glycol += geoPumpPower;
                    DS.Results.Cooling.OuterExchanger.EffectivePressure = pump_AP;
                }
            }
            //Heating
            if (DS.Results.Heating.ToDo)
            {
                if (pompa_user != "°")
                {
                    dataPump = loadPumpPolyData();
                    minLimit = (int)(Calculator.CalcQx(DS.GeneralData.CoolingData.Capacity, COOLING_USR_WATER_DT) * 0.5);
                    maxLimit = (int)(Calculator.CalcQx(DS.GeneralData.CoolingData.Capacity, COOLING_USR_WATER_DT) * 1.6);
                    Qx = DS.Results.Heating.InnerExchanger.Flow;
                    if (Qx < minLimit)
                    {
                        DS.Messages.Add(new Generic.CalculationMessage { where = Generic.eCalcWhere.Heating, message = Generic.eCalcMessages.MinWaterFlow_Pump });
                        if (!(zentaVio.MySession.Current.SuperUser))
                            return;
                    }
                    if (Qx > maxLimit)
                    {
                        DS.Messages.Add(new Generic.CalculationMessage { where = Generic.eCalcWhere.Heating, message = Generic.eCalcMessages.MaxWaterFlow_Pump });
                        if (!(zentaVio.MySession.Current.SuperUser))
                            return;
                    }
                    pump_AP = (calc_pump(Qx : Qx, poly : dataPump)) - DS.Results.Heating.InnerExchanger.PressureDrops;
                    if (pump_AP <= 0)
                    {
                        DS.Messages.Add(new Generic.CalculationMessage { where = Generic.eCalcWhere.Heating, message = Generic.eCalcMessages.EffectivePressure_Pump });
                        if (!(zentaVio.MySession.Current.SuperUser))
                            return;
                    }
                    DS.Results.Heating.InnerPumps.Add(new pumpData { });
                    DS.Results.Heating.Power += pumpPower;
                    DS.Results.Heating.Power_no_glycol += pumpPower;
                    DS.Results.Heating.InnerExchanger.EffectivePressure = pump_AP;
                }
                if (pompa_geo != "°" && pompa_geo != "V")
                {
                    dataPump = loadPumpPolyData();
                    minLimit = (int)(Calculator.CalcQx((int)(DS.GeneralData.CoolingData.Capacity + DS.GeneralData.CoolingData.Power * DS.GeneralData.CoolingCircuit.ThermalDispersion), COOLING_GEO_WATER_DT) * 0.5);
                    maxLimit = (int)(Calculator.CalcQx((int)(DS.GeneralData.CoolingData.Capacity + DS.GeneralData.CoolingData.Power * DS.GeneralData.CoolingCircuit.ThermalDispersion), COOLING_GEO_WATER_DT) * 1.6);
                    Qx = DS.Results.Heating.OuterExchanger.Flow;
                    if (Qx < minLimit)
                    {
                        DS.Messages.Add(new Generic.CalculationMessage { where = Generic.eCalcWhere.Heating, message = Generic.eCalcMessages.MinWaterFlow_Pump });
                        if (!(zentaVio.MySession.Current.SuperUser))
                            return;
                    }
                    if (Qx > maxLimit)
                    {
                        DS.Messages.Add(new Generic.CalculationMessage { where = Generic.eCalcWhere.Heating, message = Generic.eCalcMessages.MaxWaterFlow_Pump });
                        if (!(zentaVio.MySession.Current.SuperUser))
                            return;
                    }
                    pump_AP = (calc_pump(Qx : Qx, poly : dataPump)) - DS.Results.Heating.OuterExchanger.PressureDrops;
                    if (pump_AP <= 0)
                    {
                        DS.Messages.Add(new Generic.CalculationMessage { where = Generic.eCalcWhere.Heating, message = Generic.eCalcMessages.EffectivePressure_Pump });
                        if (!(zentaVio.MySession.Current.SuperUser))
                            return;
                    }
                    DS.Results.Heating.OuterPumps.Add(new pumpData { });
                    DS.Results.Heating.Power += geoPumpPower;
                    DS.Results.Heating.Power_no_glycol += geoPumpPower;
                    DS.Results.Heating.OuterExchanger.EffectivePressure = pump_AP;
                }
            }
        }
        //
        private double calc_pump(double Qx, double[] poly)
        {
            double value;
            //Calcolo il polinomio
            value = poly[0];
            for (int i = 1; i < poly.Length; i++)
            {
                value = value + poly[i] * Math.Pow((Qx), i);
            }
            return value;
        }
        //
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double[] poly = new double[10];
            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                    poly = new double[] { 1037.16731822827, //A0
                                          -6.58297154853703, //A1
                                          23.5256387431767, //A2
                                          0.0467761996900222, //A3
                                          0.495719918589163, //A4
                                          -0.543291861410891, //A5
                                          -1.26685589214249E-03, //A6
                                          -9.30734728602900E-03, //A7
                                          5.90613351521546E-03, //A8
                                          1.77081873128915E-02//A9
                    };
                    break;
                case Generic.ePolyType.CoolingAbsorbed:
                    poly = new double[] { 472.375020166996, //A0
                                          8.81930427733793, //A1
                                          5.68852072274358, //A2
                                          0.195848854406957, //A3
                                          -0.0896821817836121, //A4
                                          -0.159362796457408, //A5
                                          -6.66822681328992E-04, //A6
                                          -2.87249714072259E-04, //A7
                                          2.87479786134707E-03, //A8
                                          4.13490084230912E-03//A9
                    };
                    break;
                case Generic.ePolyType.HeatingCapacity:
                    poly = new double[] { 1099.22220276595,
                                          -9.93602964045617,
                                          26.7903574488933,
                                          0.217787697322067,
                                          0.187597687436187,
                                          -0.13878346092185,
                                          -2.40740739847372E-03,
                                          -5.16712454131575E-03,
                                          6.12735790142264E-04,
                                          1.05448071144329E-02
                    };
                    break;
                case Generic.ePolyType.HeatingAbsorbed:
                    poly = new double[] { 626.065056520331,
                                          -11.0888335632487,
                                          4.27766259801131,
                                          0.608956916751021,
                                          -0.055904615329694,
                                          -0.0916174287425868,
                                          -4.07407407940907E-03,
                                          -4.18628990527931E-04,
                                          2.02661881435149E-03,
                                          2.12105331557087E-03
                    };
                    break;
                case Generic.ePolyType.PartialRecoveryCapacity:
                    poly = new double[] { 2063.3601903746,
                                          -67.432997381615,
                                          44.575421111637,
                                          0.726061589393655,
                                          0.551637517261459,
                                          -1.31399401191847,
                                          -3.97597604618725E-03,
                                          -4.35684456325893E-03,
                                          -6.00705180034391E-03,
                                          1.60447708135312E-02
                    };
                    break;
            }
            // Each case builds a fresh array on every call, so dividing in place never compounds
            // across calls. The loop assumes exactly ten entries.
            for (int i = 0; i <= 9; i++)
            {
                poly[i] = poly[i] / 1000;
            }
            return poly;
        }
        //
        private double[] loadPumpPolyData()
        {
            double[] poly = new double[1];
            if (unitConfig.IsValue("power_supply", "8"))
            {
                if (unitConfig.IsSizeEqualTo("200"))
                {
                    poly = new double[] {
                        238.284, //A0
                        2.61342E-03, //A1
                        -4.75681E-07, //A2
                        -2.08731E-12}; //A3
                }
                else
                {
                    poly = new double[] {
                        248.234, //A0
                        -1.04225E-03, //A1
                        -6.85648E-08, //A2
                        -2.35797E-12}; //A3
                }
            }
            else
            {
                poly = new double[] {
                        220.519, //A0
                        3.29509E-03, //A1
                        -2.77897E-07, //A2
                        2.27152E-12}; //A3
            }
            return poly;
        }
        //
        private List<Calculator.Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            List<Calculator.Envelope> envs = new List<Calculator.Envelope>();
            Calculator.Envelope env;
            Calculator.ThermostaticValve t = tValves.Find(unitConfig.GetKey("application"));
            showValveChange = false;
            //
            env = new Calculator.Envelope();
            // The six points are added in this order and together outline the envelope.
            env.Add(-8, 25);
            env.Add(-8, 44);
            env.Add(0, 55);
            env.Add(18, 55);
            env.Add(18, 35);
            env.Add(10, 25);
            env.Type = Calculator.Envelope.EnvelopeType.Standard;
            // The "X" check needs DS, so other valves, or a null DS, always split the envelope at
            // their slicers.
            if (t.Name == "X" && DS != null)
            {
                // && binds tighter than ||. A cooling inner outlet below the first slicer while
                // cooling is active, or a heating outer outlet below it while heating is active,
                // draws the envelope dashed and unfilled and sets the alert flag instead of
                // splitting it.
                if (DS.Results.Cooling.ToDo && DS.Results.Cooling.InnerExchanger.OutletTemperature < t.Slicers[0] || DS.Results.Heating.ToDo && DS.Results.Heating.OuterExchanger.OutletTemperature < t.Slicers[0])
                {
                    env.BorderDashStyle = PageDocument.Charting.DashStyleType.Dash;
                    env.Fill = false;
                    showValveChange = true;
                }
                else
                {
                    env.SplitFromXvalue(t.Slicers, t.EnvelopeIndex);
                }
            }
            else
            {
                env.SplitFromXvalue(t.Slicers, t.EnvelopeIndex);
            }
            // The envelope is stored together with operationMode, giving the single-entry list for
            // this mode.
            envs.Add(env, operationMode);
            return envs;
        }
    }

}
