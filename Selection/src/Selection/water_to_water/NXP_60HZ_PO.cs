/*
 * Selection and performance setup for one water-to-water multifunction unit family. Init creates
 * unitConfig and sets operating defaults. CalculateUnit reads the configured code, loads stored
 * data into the shared DS and picks voltage and drawing. It then runs loadPlumbingData and
 * calcWorkingModes in that order, since the latter reads the pump lists and flags the former sets.
 * calcWorkingModes assembles cooling, heating and recovery descriptions from DS, loadPolyData
 * curves, loadEnvelopes and GetKcoeff tables, and hands them to WaterToWater. GetAvailableUnits
 * walks sizes, versions and pump options and filters candidates by capacity and sound, while
 * UpdateOptions bounds the cooling outlet control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.ChillerSelector;
using zentaVio;
using static zentaVio.Generic;

namespace Selection.water_to_water
{
    /// <summary>
    /// The fields hold state shared across calls, so DS and unitConfig keep whatever the last
    /// CalculateUnit or GetAvailableUnits call left in them.
    /// </summary>
    internal class NXP_60HZ_PO : _Base
    {
        /// <summary>
        /// Valve entries looked up by the application key. The found entry's slicers bound the
        /// cooling outlet control and split the envelopes. The entries are filled in Init, so each
        /// Init call appends two more.
        /// </summary>
        private readonly ThermostaticValveCollection tValves = new ThermostaticValveCollection();

        /// <summary>
        /// Search version read from the configuration in CalculateUnit and passed to LoadOldValues.
        /// </summary>
        private string unitVersion;
        /// <summary>
        /// Supply voltage chosen from the power_supply key and passed to pump loading and to
        /// WaterToWater. nominalVolt gets the same value in every branch and goes into each
        /// UnitInfo.Voltage.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Fixed to NXP_60HZ in Init and used as the data key for stored values, curves and pump
        /// lists.
        /// </summary>
        private string unitCode;
        private eSelectionType selType;
        /// <summary>
        /// Created in Init and changed by each of the other public methods, so it always reflects
        /// the most recent code or search combination.
        /// </summary>
        private ConfigEngine unitConfig;
        /// <summary>
        /// Set by loadPlumbingData from the plumbing and rec_plumbing keys. GetKcoeff picks its
        /// coefficient tables from them, so they hold the previous unit's values until
        /// loadPlumbingData runs for the current one.
        /// </summary>
        private bool isDoubleUserPump, isDoubleRecPump;
        /// <summary>
        /// Current unit data set that the private helpers read and fill. It is replaced in
        /// CalculateUnit and for each candidate in GetAvailableUnits.
        /// </summary>
        private sWWchiller DS;

        #region Overrides of _Base

        /// <summary>
        /// Must run before any other member, because unitConfig is created only here. unit_code
        /// feeds the configuration engine, while unitCode is set to a fixed value.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = "NXP_60HZ";
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code, Generic.GetUnitShortName(unit_code));
            unitConfig.CommercialCode = commercial_code;

            // These assignments overwrite base defaults. COOLING_USR_WATER_OUT is also the
            // fallback in UpdateCoolUsrTwout, and all four feed the exchanger setup in
            // calcWorkingModes.
            COOLING_USR_WATER_OUT = 6.7;   //Cooling_evaporator_IN
            COOLING_USR_WATER_DT = 5.56;   //Cooling_evaporator_DT
            COOLING_GEO_WATER_DT_MIN = 2;

            RECOVERY_WATER_OUT = 45;
            #region Adding valves
            // The Y entry is the one whose first slicer becomes the outlet maximum in
            // UpdateCoolUsrTwout when the application key is Y.
            tValves.Add(new ThermostaticValve("°", 4, 1));
            tValves.Add(new ThermostaticValve("Y", 4, 0));
            #endregion
        }

        /// <summary>
        /// Returns false when the commercial code fails to parse or the stored values fail to load.
        /// Otherwise it fills DS and reports success when the calculation leaves no error messages.
        /// </summary>
        public override bool CalculateUnit(sWWchiller unitDS)
        {
            DS = unitDS;
            // The code carried by the incoming data set replaces whatever code unitConfig held, so
            // size and every later key come from unitDS.
            unitConfig.CommercialCode = DS.CommercialCode;
            DS.UnitSize = unitConfig.GetKey("size");
            // A parsing-code message on unitConfig aborts here, before DS is cleared or loaded, so
            // a bad code returns with DS untouched.
            if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCode)
            {
                return false;
            }
            unitVersion = unitConfig.ReadDbSearchVersion();

            DS.ClearData();
            //electrical data
            switch (unitConfig.GetKey("power_supply"))
            {
                case "6": unitVolt = 230;
                    nominalVolt = 230;
                    break;
                case "8": unitVolt = 575;
                    nominalVolt = 575;
                    break;
                case "9": unitVolt = 208;
                    nominalVolt = 208;
                    break;
                // Any other power_supply value falls through to 460 V. unitVolt and nominalVolt
                // are equal in every case.
                default:
                    unitVolt = 460;
                    nominalVolt = 460;
                    break;
            }

            // The stored data for this code and search version must load. On failure a DataLoading
            // message is recorded and no drawing, pumps or working modes are calculated.
            if (!DS.LoadOldValues(unitCode, unitVersion, string.Empty))
            {
                DS.Messages.Add(new CalculationMessage { @where = eCalcWhere.None, message = eCalcMessages.DataLoading });
                return false;
            }

            // Version L gets NXP_1SP or NXP_1S at any size, with the P variant when DS.Results
            // reports pumps. Other versions get NXP_1P/NXP_1 when the 0700 check passes,
            // NXP_1P/NXP_2 when only the 0800 check passes, and NXP_3P/NXP_3 otherwise. For
            // example, a non-L unit without pumps that fails the 0700 check but passes the 0800
            // one gets NXP_2.
            if (unitConfig.IsSizeEqualToOrLessThan("0700"))
            {
                if (unitConfig.IsValue("version", "L"))
                {
                    if (DS.Results.hasPumps())
                    {
                        DS.GeneralData.Dimensions.DrawingName = "NXP_1SP.jpg";
                    }
                    else
                    {
                        DS.GeneralData.Dimensions.DrawingName = "NXP_1S.jpg";
                    }
                }
                else
                {
                    if (DS.Results.hasPumps())
                    {
                        DS.GeneralData.Dimensions.DrawingName = "NXP_1P.jpg";
                    }
                    else
                    {
                        DS.GeneralData.Dimensions.DrawingName = "NXP_1.jpg";
                    }
                }
            }
            else if (unitConfig.IsSizeEqualToOrLessThan("0800"))
            {
                if (unitConfig.IsValue("version", "L"))
                {
                    if (DS.Results.hasPumps())
                    {
                        DS.GeneralData.Dimensions.DrawingName = "NXP_1SP.jpg";
                    }
                    else
                    {
                        DS.GeneralData.Dimensions.DrawingName = "NXP_1S.jpg";
                    }
                }
                else
                {
                    if (DS.Results.hasPumps())
                    {
                        DS.GeneralData.Dimensions.DrawingName = "NXP_1P.jpg";
                    }
                    else
                    {
                        DS.GeneralData.Dimensions.DrawingName = "NXP_2.jpg";
                    }
                }
            }
            else
            {
                if (unitConfig.IsValue("version", "L"))
                {
                    if (DS.Results.hasPumps())
                    {
                        DS.GeneralData.Dimensions.DrawingName = "NXP_1SP.jpg";
                    }
                    else
                    {
                        DS.GeneralData.Dimensions.DrawingName = "NXP_1S.jpg";
                    }
                }
                else
                {
                    if (DS.Results.hasPumps())
                    {
                        DS.GeneralData.Dimensions.DrawingName = "NXP_3P.jpg";
                    }
                    else
                    {
                        DS.GeneralData.Dimensions.DrawingName = "NXP_3.jpg";
                    }
                }
            }

            #region pump loading
            // Must precede calcWorkingModes, because it loads the inner pump lists and sets the
            // double-pump flags that the pump-count checks and GetKcoeff read there.
            loadPlumbingData();
            #endregion

            #region calcolo condizioni funzionamento
            calcWorkingModes();
            #endregion

            #region returning value
            unitDS = DS;
            // Success depends only on DS.Messages, which calcWorkingModes replaces with the
            // calculation's own messages.
            return !DS.Messages.HasErrors();
            #endregion
        }

        /// <summary>
        /// Only the first control is updated, so ctrls must hold at least one item; an empty list
        /// makes the indexer throw.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            unitConfig.CommercialCode = commercial_code;
            UpdateCoolUsrTwout(ctrls[0]);
        }

        /// <summary>
        /// Given search datas, it returns a list of unit.
        /// </summary>
        /// <param name="searchedKeys">string list of request (for example sound-check:80)</param>
        /// <param name="referenceDS"></param>
        /// <returns></returns>
        public override List<sWWchiller> GetAvailableUnits(List<string> searchedKeys, sWWchiller referenceDS)
        {
            // Collects one data set per size, version and pump combination that the configuration
            // accepts, whose stored values load and which pass the capacity and sound filters. Any
            // request outside what this method handles returns the list empty.
            var toReturn = new List<sWWchiller>();
            // Zero means no sound limit; only a positive sound-check value turns that filter on.
            var soundPress_max = 0; 

            #region check precondizioni e pre-needed vars init

            // Only multifunction requests are served. Any chiller or heat-pump key, or the absence
            // of both multifunction keys, gives an empty list.
            if (searchedKeys.Contains("water_chiller") |
                searchedKeys.Contains("water_heatpump") |
                !(searchedKeys.Contains("water_multifunction_2pipes") |
                  searchedKeys.Contains("water_multifunction_4pipes")))
            {
                return toReturn;
            }
            
            var versions = new List<string>();
            var pumps = new List<string>();
            var isPumpRequest = searchedKeys.Contains("outer-water-pump");
            var isPartialRecRequest = searchedKeys.Contains("partial-recovery");
            var isTotalRecRequest = searchedKeys.Contains("total-recovery");
            var isAccuRequest = searchedKeys.Contains("water-tank");
            // Any of these four options in the request ends the search with an empty list.
            if (isPartialRecRequest | isTotalRecRequest | isPumpRequest | isAccuRequest)
            {
                return toReturn;
            }
            #region pumps
            // When inner-water-pump is requested, every pump_user option except the ° entry is
            // tried; otherwise only ° is tried.
            if (searchedKeys.Contains("inner-water-pump"))
            {
                foreach (var p in unitConfig.GetKeyOptionList("pump_user"))
                {
                    if (p!="°")
                        pumps.Add(p);
                }
            }
            else
            {
                pumps.Add("°");
            }
            #endregion
            #region versions
            // A high-efficiency request without standard returns nothing. In every other case both
            // version ° and L are tried, so a standard-only request still includes L.
            if (searchedKeys.Contains("version-highefficiency") && !
                searchedKeys.Contains("version-standard"))
            {
                return toReturn;
            }
            versions.Add("°");
            versions.Add("L");
            #endregion
            #endregion
            #region sound pressure check var init
            // get the step from searched keys
            if (searchedKeys.FindIndex(item => item.StartsWith("sound-check")) != -1)
            {
                // A key such as sound-check:80 yields 80; a non-numeric suffix makes Int32.Parse
                // throw.
                soundPress_max = Int32.Parse(searchedKeys.Find((item) => item.StartsWith("sound-check")).Replace("sound-check:", ""));
            }
            #endregion
            #region Seraching all possible combination to match requests

            // Each size is forced into the shared unitConfig, and combinations the configuration
            // rejects through SetKey are skipped. After the loop, unitConfig and DS hold the last
            // combination tried.
            foreach (string unit_size in unitConfig.ReadSizeList())
            {
                unitConfig.ForceKey("size", unit_size);
                // plant_type is 2 for a 2-pipe request and 4 otherwise; a size that refuses it is
                // skipped with all its versions and pumps.
                if (searchedKeys.Contains("water_multifunction_2pipes"))
                {
                    if (!unitConfig.SetKey("plant_type", "2"))
                        continue;
                }
                else
                {
                    if (!unitConfig.SetKey("plant_type", "4"))
                        continue;
                }
                // Versions and pump options are tried nested under each accepted plant type, and a
                // SetKey refusal skips only that option.
                foreach (var version in versions)
                {
                    if (unitConfig.SetKey("version", version))
                    {
                        foreach (var outer in pumps)
                        {
                            if (unitConfig.SetKey("pump_user", outer))
                            {
                                DS = Clone(referenceDS);    // restore originalDS
                                DS.UnitCode = unitConfig.UnitCode;
                                DS.UnitSize = unit_size;
                                DS.CommercialCode = unitConfig.CommercialCode;
                                // The search version is passed here, as in CalculateUnit.
                                if (DS.LoadOldValues(unitCode, unitConfig.ReadDbSearchVersion(), String.Empty))
                                {
                                    // The capacity window is 70% to 130% of the asked value and is
                                    // checked only when something was asked. For example, asking
                                    // 100 accepts 70 to 130, so 65 or 131 skips the candidate.
                                    // Heating is filtered the same way just below.
                                    if (referenceDS.Results.Cooling.Capacity_Asked != 0 &&
                                        (DS.GeneralData.CoolingData.Capacity < referenceDS.Results.Cooling.Capacity_Asked*0.7 ||
                                            DS.GeneralData.CoolingData.Capacity > referenceDS.Results.Cooling.Capacity_Asked*1.3))
                                        continue;
                                    if (referenceDS.Results.Heating.Capacity_Asked != 0 && (DS.GeneralData.HeatingData.Capacity <
                                                                                            referenceDS.Results.Heating.Capacity_Asked*0.7 ||
                                                                                            DS.GeneralData.HeatingData.Capacity >
                                                                                            referenceDS.Results.Heating.Capacity_Asked*1.3))
                                        continue;
                                    // Compares the sound data's Power against the parsed limit; a
                                    // candidate exactly at the limit is kept.
                                    if (0<soundPress_max && DS.GeneralData.SoundData.Power > soundPress_max)
                                        continue;
                                    // Each added data set holds only the loaded stored values,
                                    // since no working-mode calculation runs for candidates here.
                                    toReturn.Add(DS);
                                }
                            }
                        }
                    }
                }
            }

            #endregion
            return toReturn;
        }
        #endregion


        #region private fnction
        /// <summary>
        /// Sets the bounds of the cooling user water outlet control and, if needed, its value. Base
        /// limits apply unless application is Y. In that case the lower bound becomes the smallest
        /// MinX over the cooling envelopes and the upper bound the first slicer of the Y valve. A
        /// value outside the resulting range is reset to COOLING_USR_WATER_OUT before the bounds
        /// are written.
        /// </summary>
        private void UpdateCoolUsrTwout(control_item tbox)
        {
            var minv = COOLING_USR_WATER_OUT_MIN;
            var maxv = COOLING_USR_WATER_OUT_MAX;
            var defv = COOLING_USR_WATER_OUT;

            if (unitConfig.IsValue("application", "Y"))
            {
                minv =
                    loadEnvelopes(eCalcWhere.Cooling).Min((envelope) => envelope.MinX());

                // Slicers[0] requires the found valve to carry at least one slicer.
                maxv = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
            }
            // A value equal to either bound is kept.
            if (tbox.value < minv | tbox.value > maxv)
            {
                tbox.value = defv;
            }
            tbox.minimum_value = minv;
            tbox.maximum_value = maxv;
        }

        /// <summary>
        /// Builds four UnitInfo descriptions from DS: unit for cooling, unitAlt for heating,
        /// unitRec as the extra slot and unitSys for recovery. It then runs WaterToWater on DS. It
        /// needs loadPlumbingData to have run, since the pump counts and GetKcoeff flags come from
        /// it.
        /// </summary>
        private void calcWorkingModes()
        {
            WaterToWater WW;
            var unit = new WaterToWater.UnitInfo();
            var unitAlt = new WaterToWater.UnitInfo();
            var unitRec = new WaterToWater.UnitInfo();
            var unitSys = new WaterToWater.UnitInfo();

            #region PARAMETRI COMUNI
            // The cooling outer side takes the condenser's coefficient and flow limits, and the
            // inner side takes the evaporator's.
            unit.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            unit.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            unit.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            unit.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            unit.outer_exchanger.Kcoefficient = DS.GeneralData.Condenser.Kcoefficient;
            unit.outer_exchanger.Qmin = DS.GeneralData.Condenser.MinimumFlow;
            unit.outer_exchanger.Qmax = DS.GeneralData.Condenser.MaximumFlow;

            unit.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            unit.inner_exchanger.DT = COOLING_USR_WATER_DT;
            unit.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            unit.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            // With inner pumps present, the coefficient comes from the GetKcoeff table for this
            // size; otherwise it comes from the evaporator data. The same pattern repeats for
            // heating and recovery.
            if (DS.Results.Cooling.InnerPumps.Count > 0)
                unit.inner_exchanger.Kcoefficient = GetKcoeff(poliMode.Cooling, true);
            else
                unit.inner_exchanger.Kcoefficient = DS.GeneralData.Evaporator.Kcoefficient;
            unit.inner_exchanger.Qmin = DS.GeneralData.Evaporator.MinimumFlow;
            unit.inner_exchanger.Qmax = DS.GeneralData.Evaporator.MaximumFlow;

            unit.Capacity = DS.GeneralData.CoolingData.Capacity;
            unit.Power = DS.GeneralData.CoolingData.Power;

            unit.Current = DS.GeneralData.CoolingData.Current;
            unit.Voltage = nominalVolt;

            // Each holds ten polynomial coefficients, all zero if the curve fails to load.
            unit.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            unit.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);

            unit.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            // Heating reuses the condenser and evaporator data used for cooling, with heating
            // water setpoints and heating curves.
            unitAlt.outer_exchanger.WaterOut_temperature = HEATING_GEO_WATER_OUT;
            unitAlt.outer_exchanger.DT = HEATING_GEO_WATER_DT;
            unitAlt.outer_exchanger.DT_min = HEATING_GEO_WATER_DT_MIN;
            unitAlt.outer_exchanger.DT_max = HEATING_GEO_WATER_DT_MAX;
            unitAlt.outer_exchanger.Kcoefficient = DS.GeneralData.Condenser.Kcoefficient;
            unitAlt.outer_exchanger.Qmin = DS.GeneralData.Condenser.MinimumFlow;
            unitAlt.outer_exchanger.Qmax = DS.GeneralData.Condenser.MaximumFlow;

            unitAlt.inner_exchanger.WaterOut_temperature = HEATING_USR_WATER_OUT;
            unitAlt.inner_exchanger.DT = HEATING_USR_WATER_DT;
            unitAlt.inner_exchanger.DT_min = HEATING_USR_WATER_DT_MIN;
            unitAlt.inner_exchanger.DT_max = HEATING_USR_WATER_DT_MAX;
            if (DS.Results.Heating.InnerPumps.Count > 0)
                unitAlt.inner_exchanger.Kcoefficient = GetKcoeff(poliMode.Heating, true);
            else
                unitAlt.inner_exchanger.Kcoefficient = DS.GeneralData.Evaporator.Kcoefficient;
            unitAlt.inner_exchanger.Qmin = DS.GeneralData.Evaporator.MinimumFlow;
            unitAlt.inner_exchanger.Qmax = DS.GeneralData.Evaporator.MaximumFlow;

            unitAlt.Capacity = DS.GeneralData.HeatingData.Capacity;
            unitAlt.Power = DS.GeneralData.HeatingData.Power;

            unitAlt.Current = DS.GeneralData.HeatingData.Current;
            unitAlt.Voltage = nominalVolt;

            unitAlt.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
            unitAlt.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);

            unitAlt.envelopes = loadEnvelopes(eCalcWhere.Heating);
            #endregion

            #region for 2 pipes
            // For 2 pipes, the heating results are copied into JollyData and unitRec becomes a
            // clone of unitAlt. For 4 pipes, unitRec stays a fresh empty UnitInfo and Recovery is
            // replaced by the result of Clone(Heating), so the recovery pump count read below
            // comes from that result.
            if (unitConfig.IsValue("plant_type", "2"))
            {
                DS.Results.JollyData = Clone<WaterToWaterResults.Data>(DS.Results.Heating);
                unitRec = Clone<WaterToWater.UnitInfo>(unitAlt);
            }
            else
            {
                DS.Results.Recovery = Clone<WaterToWaterResults.Data>(DS.Results.Heating);
            }
            #endregion

            #region calcolo F.C.Recupero
            // unitSys gets the recovery curves and exchanger data and fills the recovery slot.
            unitSys.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);

            // Recovery is given only a capacity curve and inner exchanger data; its coeff_power
            // and outer exchanger are not filled here.
            unitSys.Capacity = DS.GeneralData.RecoveryData.Capacity;
            unitSys.Power = DS.GeneralData.RecoveryData.Power;
            unitSys.Voltage = nominalVolt;

            unitSys.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
            unitSys.inner_exchanger.DT = RECOVERY_WATER_DT;
            unitSys.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
            unitSys.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
            if (DS.Results.Recovery.InnerPumps.Count > 0)
                unitSys.inner_exchanger.Kcoefficient = GetKcoeff(poliMode.Recovery, true);
            else
                unitSys.inner_exchanger.Kcoefficient = DS.GeneralData.Recovery.Kcoefficient;

            unitSys.inner_exchanger.Qmin = DS.GeneralData.Recovery.MinimumFlow;
            unitSys.inner_exchanger.Qmax = DS.GeneralData.Recovery.MaximumFlow;
            #endregion

            #region CALCOLO FUNZIONAMENTO
            // The argument order is unit, unitRec, unitAlt, unitSys, then null, the supply voltage
            // and the data set's rule. isPolyvalent is set before Run fills DS.
            WW = new WaterToWater(unit, unitRec, unitAlt, unitSys, null, unitVolt, DS.CalculationRule);
            WW.isPolyvalent = true;
            WW.Run(DS);
            #endregion
            // Replaces any messages already on DS with the calculation's own, and CalculateUnit's
            // return value is judged on these.
            DS.Messages = WW.Messages;
        }

        /// <summary>
        /// Picks one of sixteen 13-entry tables by double-pump flag, side and mode, and returns the
        /// entry at unitConfig.SizeIndex, so SizeIndex must lie in 0 to 12. Either double-pump flag
        /// selects the first group of tables. In both groups the outer-side Cooling, Heating and
        /// Recovery tables hold the same numbers; only CombinedRecovery differs.
        /// </summary>
        private double GetKcoeff(poliMode mode, bool isUserSide)
        {
            double[] retval = null;
            if (isDoubleUserPump || isDoubleRecPump)
            {
                if (isUserSide)
                {
                    switch (mode)
                    {
                        case poliMode.Cooling:
                            retval = new[] { 1.23951154165823E-07,
                                            1.19656335663079E-07,
                                            9.99583745065587E-08,
                                            9.62666528982232E-08,
                                            7.12048024128908E-08,
                                            6.66566431098916E-08,
                                            3.41165735903204E-08,
                                            3.24905949945202E-08,
                                            2.15013480361002e-008,
                                            2.03493875536745e-008,
                                            1.93252635648559e-008,
                                            1.83748845448087e-008,
                                            1.7822158762794e-008   
                            };
                            break;
                        case poliMode.Heating:
                            retval = new[] { 1.29417914437053E-07,
                                            1.27374045907315E-07,
                                            1.08770400623054E-07,
                                            1.06955961512556E-07,
                                            8.67320703764083E-08,
                                            8.25126622025315E-08,
                                            3.33685031626538E-08,
                                            3.1796692833676E-08,
                                            1.98150282069519e-008,
                                            2.01930375628449e-008,
                                            1.92755775982086e-008,
                                            1.89948928603592e-008,
                                            1.82396228195702e-008   
                            };
                            break;
                        case poliMode.Recovery:
                            retval = new[] { 1.09984612645438E-07,
                                            1.08255920651034E-07,
                                            9.03506113418897E-08,
                                            8.884425340774E-08,
                                            6.93500499937473E-08,
                                            6.53316811181982E-08,
                                            3.19198708260769E-08,
                                            3.04452287339451E-08,
                                            1.94275299914801e-008,
                                            1.94813379976431e-008,
                                            1.86262093270171e-008,
                                            1.83894648100039e-008,
                                            1.76569390313344e-008   
                            };
                            break;
                        case poliMode.CombinedRecovery:
                            retval = new[] { 1.18756677432142E-07,
                                            1.1680748966566E-07,
                                            9.71275639990112E-08,
                                            9.41383982721553E-08,
                                            7.37138889261878E-08,
                                            6.74185291045894E-08,
                                            3.3949817797059E-08,
                                            3.23344364556284E-08,
                                            2.00746949093337e-008,
                                            2.03115872476651e-008,
                                            2.02501171134996e-008,
                                            1.91169568581066e-008,
                                            1.82529177958914e-008   
                            };
                            break;
                    }
                }
                else
                {
                    switch (mode)
                    {
                        case poliMode.Cooling:
                            retval = new[] { 1.04293705167413E-07,
                                            1.01100303025928E-07,
                                            8.40686417926955E-08,
                                            8.13812020966985E-08,
                                            6.86707018425877E-08,
                                            6.4783677498904E-08,
                                            2.61876501453942E-08,
                                            2.57059606785025E-08,
                                            1.75945107498144e-008,
                                            1.67784600048337e-008,
                                            1.59179456932788e-008,
                                            1.52479629108094e-008,
                                            1.4636572697693e-008   
                            };
                            break;
                        case poliMode.Heating:
                            retval = new[] { 8.26473574517936E-08,
                                            8.13653848364842E-08,
                                            6.38404852622497E-08,
                                            6.25983522492192E-08,
                                            5.32179267769127E-08,
                                            4.93305229625075E-08,
                                            2.38059344739591E-08,
                                            2.34450611624249E-08,
                                            1.52903502046423e-008,
                                            1.58192508939983e-008,
                                            1.5021400960854e-008,
                                            1.48417982988329e-008,
                                            1.414951863926e-008   
                            };
                            break;
                        case poliMode.Recovery:
                            retval = new[] { 8.35597421689677E-08,
                                            8.20771524020338E-08,
                                            6.44019281593295E-08,
                                            6.30442186441275E-08,
                                            5.37307792970044E-08,
                                            4.96071418012356E-08,
                                            2.4011417187674E-08,
                                            2.3617789154846E-08,
                                            1.57873319179042e-008,
                                            1.59227258567998e-008,
                                            1.5112412562775e-008,
                                            1.49169940392362e-008,
                                            1.42058851249328e-008   
                            };
                            break;
                        case poliMode.CombinedRecovery:
                            retval = new[] { 1.30854542811176E-07,
                                            1.28191453078076E-07,
                                            1.05222413928527E-07,
                                            1.0038862491506E-07,
                                            7.81669802383527E-08,
                                            7.03364208221177E-08,
                                            3.54444269848348E-08,
                                            3.37183445897025E-08,
                                            2.07914558883463e-008,
                                            2.11130805247783e-008,
                                            2.11517081115304e-008,
                                            1.96671214863337e-008,
                                            1.86847501455601e-008   
                            };
                            break;
                    }
                }
            }
            else
            {
                // Single-pump tables, used when neither double-pump flag is set.
                if (isUserSide)
                {
                    switch (mode)
                    {
                        case poliMode.Cooling:
                            retval = new[] { 1.02586038826764E-07,
                                            9.8634787554484E-08,
                                            7.79934396760178E-08,
                                            7.46603627205071E-08,
                                            6.0046743001468E-08,
                                            5.53848797158938E-08,
                                            2.85657894632689E-08,
                                            2.79085493134981E-08,
                                            1.91100853688154e-008,
                                            1.8035818596411e-008,
                                            1.6986091507872e-008,
                                            1.61127413902382e-008,
                                            1.54454090857586e-008   
                            };
                            break;
                        case poliMode.Heating:
                            retval = new[] { 1.08640405797807E-07,
                                            1.06545440554826E-07,
                                            8.74767041384589E-08,
                                            8.56169040501983E-08,
                                            7.52401984725266E-08,
                                            7.0915305094303E-08,
                                            2.76841550176536E-08,
                                            2.71005425932858E-08,
                                            1.75391816295326e-008,
                                            1.78230530064276e-008,
                                            1.68826565426754e-008,
                                            1.65949546863797e-008,
                                            1.57668170218721e-008   
                            };
                            break;
                        case poliMode.Recovery:
                            retval = new[] { 8.63770727165607E-08,
                                            8.46483807221569E-08,
                                            6.67430714130129E-08,
                                            6.52367134788631E-08,
                                            5.58460784508044E-08,
                                            5.18277095752553E-08,
                                            2.55012954161988E-08,
                                            2.50290856780518E-08,
                                            1.66528373749191e-008,
                                            1.66550242993096e-008,
                                            1.57998956286836e-008,
                                            1.55631511116703e-008,
                                            1.47775501783899e-008   
                            };
                            break;
                        case poliMode.CombinedRecovery:
                            retval = new[] { 9.36049728747375E-08,
                                            9.16489781661605E-08,
                                            7.19782157032324E-08,
                                            6.93464309624694E-08,
                                            5.94714321071679E-08,
                                            5.35735232374858E-08,
                                            2.71850186696609E-08,
                                            2.66253177374089E-08,
                                            1.72325755499593e-008,
                                            1.73878271030176e-008,
                                            1.71948244716827e-008,
                                            1.61924046582676e-008,
                                            1.52871930128448e-008   
                            };
                            break;
                    }
                }
                else
                {
                    switch (mode)
                    {
                        case poliMode.Cooling:
                            retval = new[] { 1.04293705167413E-07,
                                            1.01100303025928E-07,
                                            8.40686417926955E-08,
                                            8.13812020966985E-08,
                                            6.86707018425877E-08,
                                            6.4783677498904E-08,
                                            2.61876501453942E-08,
                                            2.57059606785025E-08,
                                            1.75945107498144e-008,
                                            1.67784600048337e-008,
                                            1.59179456932788e-008,
                                            1.52479629108094e-008,
                                            1.4636572697693e-008   
                            };
                            break;
                        case poliMode.Heating:
                            retval = new[] { 8.26473574517936E-08,
                                            8.13653848364842E-08,
                                            6.38404852622497E-08,
                                            6.25983522492192E-08,
                                            5.32179267769127E-08,
                                            4.93305229625075E-08,
                                            2.38059344739591E-08,
                                            2.34450611624249E-08,
                                            1.52903502046423e-008,
                                            1.58192508939983e-008,
                                            1.5021400960854e-008,
                                            1.48417982988329E-008,
                                            1.414951863926E-008   
                            };
                            break;
                        case poliMode.Recovery:
                            retval = new[] { 8.35597421689677E-08,
                                            8.20771524020338E-08,
                                            6.44019281593295E-08,
                                            6.30442186441275E-08,
                                            5.37307792970044E-08,
                                            4.96071418012356E-08,
                                            2.4011417187674E-08,
                                            2.3617789154846E-08,
                                            1.57873319179042e-008,
                                            1.59227258567998e-008,
                                            1.5112412562775e-008,
                                            1.49169940392362E-008,
                                            1.42058851249328E-008   
                            };
                            break;
                        case poliMode.CombinedRecovery:
                            retval = new[] { 1.09198252001070E-07, 
                                            1.06468585024644E-07,
                                            8.29253198963558E-08,
                                            7.84344463447312E-08,
                                            6.62068437623525E-08,
                                            5.86818955332846E-08,
                                            2.98119769353890E-08,
                                            2.90702356432129E-08,
                                            1.85400200029618e-008,
                                            1.87660970424093e-008,
                                            1.86390686492958e-008,
                                            1.72839890280036e-008,
                                            1.62230725310118E-008   
                            };
                            break;
                    }
                }
            }
            return retval[unitConfig.SizeIndex];
        }

        /// <summary>
        /// Selects the coefficient table in GetKcoeff, where every value has a case in each of the
        /// four switches.
        /// </summary>
        private enum poliMode { Cooling, Heating, Recovery, CombinedRecovery };

        /// <summary>
        /// Maps a curve type to its curve id, reads that curve for unitCode and the current size,
        /// and returns ten coefficients. A failed read returns ten zeros, and only the six listed
        /// types get an id, so any other type passes a null id.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            //load polynomes for cooling and heating capacity
            var retval = new double[10];
            string uii = null;

            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                    uii = "11"; //polinomi di raffreddamento
                    break;
                case ePolyType.CoolingAbsorbed:
                    uii = "12";
                    break;
                case ePolyType.HeatingCapacity:
                    uii = "13"; //polinomi di riscaldamento
                    break;
                case ePolyType.HeatingAbsorbed:
                    uii = "14";
                    break;
                case ePolyType.TotalRecoveryCapacity:
                    uii = "17"; //polinomi di recupero
                    break;
                case ePolyType.TotalRecoveryAbsorbed:
                    uii = "18";
                    break;
            }

            ISDIAGRAMS IC;
            int i;

            // Copies indices 1 to 10 of the curve's last dimension into slots 0 to 9.
            if (Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), "", out IC, uii))
            {
                for (i = 0; i <= 9; i++)
                    retval[i] = IC.Curv.C[1, 2, i + 1];
            }

            return retval;
        }

        /// <summary>
        /// Returns a list with one envelope built from six fixed points in the order added, tagged
        /// Standard and stored with operationMode. The envelope is then split at the slicers and
        /// envelope index of the valve that matches the current application key.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            var lst = new List<Envelope>();

            var tVal = tValves.Find(unitConfig.GetKey("application"));
            var envelope = new Envelope();
            envelope.Add(-8, 25);
            envelope.Add(-8, 50);
            envelope.Add(-3, 55);
            envelope.Add(18, 55);
            envelope.Add(18, 30);
            envelope.Add(13, 25);
            envelope.Type = Envelope.EnvelopeType.Standard;
            lst.Add(envelope, operationMode);

            #region Splitting envelop line
            envelope.SplitFromXvalue(tVal.Slicers, tVal.EnvelopeIndex);
            #endregion
            return lst;
        }

        //Plumbing loading WW
        private void loadPlumbingData()
        {
            // Cooling inner pumps come from pump_user, heating receives DeepCopy() of the cooling
            // list rather than the list itself, and recovery pumps are loaded separately from
            // pump_rec.
            DS.Results.Cooling.InnerPumps = Generic.LoadPumpList(unitCode,
                                           unitConfig.GetKey("size"),
                                           unitConfig.GetKey("model"),
                                           unitConfig.GetKey("version"),
                                           unitConfig.GetKey("pump_user"),
                                           unitVolt);
            DS.Results.Heating.InnerPumps = DS.Results.Cooling.InnerPumps.DeepCopy();
            DS.Results.Recovery.InnerPumps = Generic.LoadPumpList(unitCode,
                                             unitConfig.GetKey("size"),
                                             unitConfig.GetKey("model"),
                                             unitConfig.GetKey("version"),
                                             unitConfig.GetKey("pump_rec"),
                                             unitVolt);
            // The flags are reset first so a previous unit's values do not carry over. Plumbing N
            // or P sets the user flag and rec_plumbing V or Z sets the recovery flag; either one
            // switches GetKcoeff to its double-pump tables.
            isDoubleUserPump = false;
            isDoubleRecPump = false;

            if ((unitConfig.IsValue("plumbing", "N"))|(unitConfig.IsValue("plumbing", "P")))
            {
                isDoubleUserPump = true;
            }
            if ((unitConfig.IsValue("rec_plumbing", "V"))|(unitConfig.IsValue("rec_plumbing", "Z")))
            {
                isDoubleRecPump = true;
            }
        }
        #endregion
    }
}
