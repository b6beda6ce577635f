/*
 * Configures and calculates one air-to-water heat pump family for the selection engine. Either
 * Init overload binds a ConfigEngine and calls Setup, which fixes the default temperatures and
 * their limits. GetUnitData decodes the option keys of a commercial code, loads database values
 * only when the code differs from the last successful load, then runs calcWorkingModes, which
 * feeds cooling, heating and recovery inputs to the AirToWater simulator and to part_load.
 * Envelopes from loadEnvelopes drive the control limits, the unit search and the simulation.
 * TechnicalDocument and GetNotes read whatever GetUnitData and calcWorkingModes last left in ke
 * and DCPXon, so Init must come first and GetUnitData should run before them.
 */
using Aldenex.Configurator;
using Aldenex.Utilities;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using static System.Math;

namespace Selection.air_to_water
{
    /// <summary>
    /// Adds its own state to the inherited fields (unitCode, unitConfig, ke, part_load and the
    /// temperature limits); the state follows the unit code given to the last Init call.
    /// </summary>
    internal class BRB_1504_60HZ_HP : _Base
    {
        /// <summary>
        /// Commercial code of the last successful load in GetUnitData; an empty value forces the
        /// next call with a non-empty code to reload. A call with an empty code while this is still
        /// empty takes the reuse branch and loads nothing.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// Set only on the reload branch of GetUnitData from the power_supply key, so both stay 0
        /// until the first successful decode; both always get the same value, which goes to
        /// LoadPumpList and to the AirToWater constructor.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Checking makes the UpdateCool/UpdateHeat methods take their limits from the envelopes
        /// instead of the Setup constants.
        /// </summary>
        private zentaVio.Generic.eSelectionType selType;

        /// <summary>
        /// Builds a private ConfigEngine, so this instance pushes commercial codes into it itself
        /// on each public call.
        /// </summary>
        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code;

            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // BindToMatches is true only for Checking; the second Init overload reads it back to
            // recover selType.
            unitConfig.BindToMatches = sel_type == zentaVio.Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;

            // False marks the engine as owned: GetUnitData, PolynomialSearchKeys, UpdateOptions
            // and GetEnvelopes then overwrite unitConfig.CommercialCode with the code they
            // receive.
            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Adopts an engine the caller already set up; because isEngineLinked is true, the
        /// commercial code arguments of the other methods never reach the engine, so the caller
        /// must keep its CommercialCode current.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode;

            selType = engine.BindToMatches ? zentaVio.Generic.eSelectionType.Checking : zentaVio.Generic.eSelectionType.Sizing;
            unitConfig = engine;

            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Runs at the end of both Init overloads and resets every default, so a second Init also
        /// discards earlier part-load state.
        /// </summary>
        private void Setup()
        {
            part_load = new Aldenex.ChillerSelector.partLoad();

            // Cooling limits: air -10 to 50 with default 35, outlet water 4 to 18 with default 7,
            // water difference 3 to 10 with default 5. They serve as fallback limits in
            // UpdateOptions and as reference conditions in GetUnitData and calcWorkingModes.
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 50;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = 4;
            COOLING_WATER_OUT_MAX = 18;
            COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;

            // Heating limits: air -15 to 42 with default 7, outlet water 25 to 55 with default 45,
            // difference 3 to 10 with default 5.
            HEATING_AIR_MIN = -15;
            HEATING_AIR_MAX = 42;
            HEATING_AIR = 7;
            HEATING_WATER_OUT_MIN = 25;
            HEATING_WATER_OUT_MAX = 55;
            HEATING_WATER_OUT = 45;
            HEATING_WATER_DT_MIN = 3;
            HEATING_WATER_DT_MAX = 10;
            HEATING_WATER_DT = 5;

            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 65;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;

            UnitInfo.IsGasReversible = true;
            UnitInfo.DisableEN14511 = true;
        }

        /// <summary>
        /// Two paths: when the code matches oldComCode, the data loaded earlier is reused;
        /// otherwise the option keys are decoded and the database values reloaded. Both paths then
        /// optionally calculate, recompute the working weight and hand ke back through unitDS.
        /// Returns false on a decode or load failure, and otherwise true unless
        /// ke.Messages.HasErrors reports errors.
        /// </summary>
        public override bool GetUnitData(
            ref Aldenex.ChillerSelector.Calculator.sAWchiller unitDS,
            bool CalculateToo = true)
        {
            // Reuse path: the database is not read again for the same commercial code.
            if (oldComCode == unitDS.CommercialCode)
            {
                // The owned engine is reset to this code anyway, because PolynomialSearchKeys,
                // UpdateOptions or GetEnvelopes may have left another code in it since the last
                // load.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    // Any message at all stops the reuse path here with false, while the final
                    // return checks only HasErrors; unitDS.Messages receives ke.Messages before
                    // returning.
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // From here on ke is the cached record; the caller's struct becomes the source of
                // the new load, and oldComCode is set before the checks and cleared again when one
                // fails, so a failed load is not cached under this code.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                // The parsing error is checked after the first key read. On failure oldComCode is
                // cleared and the method returns before unitDS is reassigned.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }

                ke.ClearData();

                // Maps the power_supply option to a voltage: "5" or "6" gives 220, "4" or "7"
                // gives 460, and every other value, including an unknown one, falls back to 380.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "5":
                    case "6": unitVolt = 220; nominalVolt = 220; break;
                    case "4":
                    case "7": unitVolt = 460; nominalVolt = 460; break;
                    default: unitVolt = 380; nominalVolt = 380; break;
                }

                // General data
                if (
                        !ke.LoadValues(
                            zentaVio.Generic.BuildDbVersion(new string[]
                            {
                                unitConfig.GetKey("version"),
                                unitConfig.GetKey("power_supply")
                            }),
                            zentaVio.Generic.BuildDbVersion(new string[]
                            {
                                unitConfig.GetKey("version"),
                                unitConfig.GetKey("fan_group")
                            }),
                            zentaVio.Generic.BuildDbVersion(new string[]
                            {
                                unitConfig.GetKey("version"),
                                unitConfig.GetKey("plumbing")
                            }),
                            unitConfig.IsValue("heat_recovery", "°") ? "" : zentaVio.Generic.BuildDbVersion(new string[]
                            {
                                unitConfig.GetKey("heat_recovery"),
                                unitConfig.GetKey("version")
                            }),
                            unitConfig.GetKey("heat_recovery"),
                            unitConfig.GetKey("version"),
                            zentaVio.Generic.BuildDbVersion(new string[]
                            {
                                unitConfig.GetKey("version"),
                                unitConfig.GetKey("power_supply")
                            }),
                            unitConfig.GetKey("version"),
                            zentaVio.Generic.BuildDbVersion(new string[]
                            {
                                unitConfig.GetKey("heat_recovery"),
                                unitConfig.GetKey("version"),
                                unitConfig.GetKey("plumbing")
                            }),
                            unitConfig.GetKey("version"))
                        )
                {
                    // LoadValues receives ten keys, most of them joined by BuildDbVersion from
                    // version, power_supply, fan_group, plumbing and heat_recovery; the fourth is
                    // empty when heat_recovery is "°". A false result clears oldComCode so the
                    // next call with this code tries the load again.
                    oldComCode = string.Empty;
                    return false;
                }

                // The reference conditions come from the Setup constants, not from the caller:
                // cooling inlet is 7 + 5 = 12, heating inlet is 45 - 5 = 40, and the heating wet
                // bulb is 7 - 1 = 6.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = this.COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = this.COOLING_WATER_OUT + this.COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = this.COOLING_WATER_OUT;
                ke.GeneralData.Heating.referenceAirTemperatureDB = this.HEATING_AIR;
                ke.GeneralData.Heating.referenceAirTemperatureWB = this.HEATING_AIR - 1.0;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = this.HEATING_WATER_OUT - this.HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = this.HEATING_WATER_OUT;

                // Must follow LoadValues, since the exchanger count and technical space come from
                // loaded data. With 4 exchangers, plumbing "00" and a non-empty technical space
                // the name is "VBlock_2B00_SP.jpg"; with 10 exchangers and an empty space it is
                // "VBlock_QEi.jpg", and 6 exchangers give "VBlock_QEe.jpg".
                if (ke.GeneralData.Cooling.AirExchanger.Number == 4)
                {
                    ke.GeneralData.Dimensions.DrawingName = String.Format(format: "VBlock_2B{0}{1}.jpg",
                                                                                arg0: unitConfig.IsValue("plumbing", "00") ? "00" : "XX",
                                                                                arg1: ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else
                {
                    ke.GeneralData.Dimensions.DrawingName = String.Format(format: "VBlock_QE{0}{1}.jpg",
                                                                                arg0: ke.GeneralData.Cooling.AirExchanger.Number > 8 ? "i" : "e",
                                                                                arg1: ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }

                // Plumbing data
                loadPlumbingData();

                // Patch per weight
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    // A zero empty weight also skips the working-weight recalculation below,
                    // because that step needs Weight_empty > 0.
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }

                // Patch per weight 2
                if (unitConfig.IsValue("fan_group", "J"))
                {
                    // The same zeroing applies to fan_group "J", whatever the coil.
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }

            // Calculate cooling/heating capacities
            if (CalculateToo)
            {
                // Runs on both paths, so the reuse path recalculates with the cached general data.
                calcWorkingModes();
            }

            // Recalculate the working weight (for continue calculation and variants)
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0)
            {
                // Working weight is the empty weight plus the truncated water content, plus the
                // recovery content when heat_recovery is not "°". Example: 1200 + 35.7 gives 1235,
                // and a recovery content of 8.4 gives 1243. A recovery content of 0 sets the
                // weight to 0 instead.
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty +
                    (int)ke.GeneralData.WaterExchanger.Content;
                if (unitConfig.IsValue("heat_recovery", "°") == false)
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

            // Every path that reaches here hands ke back through the ref parameter, including a
            // reuse call with CalculateToo false.
            unitDS = ke;
            return ke.Messages.HasErrors() == false;
        }

        /// <summary>
        /// Returns the model and version keys for the engine's current code; the pair does not
        /// depend on mode here. Both items are empty before Init or when the owned engine cannot
        /// parse commercialCode. When the engine is linked, commercialCode is ignored.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
            {
                return Tuple.Create(string.Empty, string.Empty);
            }

            if (isEngineLinked == false)
            {
                // Leaves the owned engine on this code afterwards; calcWorkingModes and
                // loadPolyData pass unitConfig.CommercialCode, so their calls leave it unchanged.
                unitConfig.CommercialCode = commercialCode;

                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }

            string polyname = unitConfig.GetKey("model");
            string version = unitConfig.GetKey("version");

            return Tuple.Create(polyname, version);
        }

        /// <summary>
        /// ctrls needs at least three items in a fixed order: cooling air, cooling outlet water,
        /// heating outlet water.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<Aldenex.ChillerSelector.Calculator.control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }

            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
            UpdateHeatTWout(ctrls[2]);
        }

        /// <summary>
        /// Uses this class's envelope loading, including the "dcp" merge, only when the engine
        /// holds the requested code; a linked engine on another code falls back to the base
        /// implementation.
        /// </summary>
        public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, zentaVio.Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            if (unitConfig.CommercialCode == commercialCode)
            {
                return this.loadEnvelopes(mode);
            }

            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Searches the database for sizes and versions whose capacity falls within the requested
        /// tolerance, then tries fan groups and applications on each one. A candidate is kept when
        /// its envelopes cover the requested cooling and heating outlet water temperatures. Each
        /// result pairs the unit code with UnitName followed by the concatenated option values.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, Aldenex.ChillerSelector.Calculator.sAWchiller referenceDS)
        {
            List<Tuple<string, string>> units = new List<Tuple<string, string>>();
            DataTable ut_variants;
            List<string> ChosenVersions = new List<string>();
            Tuple<int, int> coolInterval = new Tuple<int, int>(0, 0);
            Tuple<int, int> heatInterval = new Tuple<int, int>(0, 0);

            // Air-heatpump is mandatory
            if (searchedKeys.Contains("air_heatpump") == false)
            {
                return units;
            }

            // The version keys map to the option values "°", "A", "L" and "E" in this order; with
            // none of them the version list stays empty.
            if (searchedKeys.Contains("version-standard"))
            {
                ChosenVersions.Add(item: "°");
            }

            if (searchedKeys.Contains("version-highefficiency"))
            {
                ChosenVersions.Add(item: "A");
            }


            if (searchedKeys.Contains("version-lownoise-standard"))
            {
                ChosenVersions.Add(item: "L");
            }

            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                ChosenVersions.Add(item: "E");
            }

            // Each version is rewritten in place through BuildDbVersion before the range query.
            for (int i = 0; i < ChosenVersions.Count; i++)
            {
                ChosenVersions[i] = zentaVio.Generic.BuildDbVersion(new string[]
                {
                    ChosenVersions[i]
                });
            }

            // Capacity window from the asked value and its percentage tolerance, truncated to int:
            // 100 with tolerance 10 gives (90, 110), and 95 with tolerance 5 gives (90, 99). A
            // non-positive request leaves (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                coolInterval = new Tuple<int, int>(
                                    (int)(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)),
                                    (int)(referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0))
                               );
            }
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
            {
                heatInterval = new Tuple<int, int>(
                                    (int)(referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0)),
                                    (int)(referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0))
                               );
            }

            ut_variants = zentaVio.Generic.FindUnitRange(
                                        unitCode,
                                        ChosenVersions.ToArray(),
                                        coolInterval,
                                        heatInterval,
                                        null
            );

            // A null or empty table returns an empty list.
            if (ut_variants == null || ut_variants.Rows.Count == 0)
            {
                return units;
            }

            // One options list is overwritten for each candidate: index 0 takes the size and the
            // version, fan_group and application slots are set per loop, and all other slots keep
            // the engine's current choices.
            List<string> options = unitConfig.GetChosenOptions();
            bool optFound = false;

            foreach (DataRow utrow in ut_variants.Rows)
            {
                options[0] = utrow["Size"].ToString();
                options[unitConfig.GetKeyIndex("version")] = utrow["Version"].ToString();


                // optFound is reset for each fan group, so each pair of database row and fan group
                // adds at most one unit, using the first application that passes both the
                // configuration check and the envelope test.
                foreach (string fgrp in unitConfig.GetKeyOptionList("fan_group"))
                {
                    // Modello M non deve venire selezionato automaticamente
                    if (fgrp == "M")
                    {
                        continue;
                    }

                    optFound = false;
                    options[unitConfig.GetKeyIndex("fan_group")] = fgrp;

                    foreach (string app in unitConfig.GetKeyOptionList("application"))
                    {
                        if (optFound)
                        {
                            continue;
                        }
                        options[unitConfig.GetKeyIndex("application")] = app;
                        // Combinations that CheckConfiguration rejects are skipped before any
                        // envelope is loaded.
                        if (unitConfig.CheckConfiguration(options) == false)
                        {
                            continue;
                        }

                        // Envelopes are loaded for the candidate's size and version+fan_group,
                        // while the "dcp" merge inside loadEnvelopes still depends on the engine's
                        // current heat_recovery value.
                        List<Aldenex.ChillerSelector.Calculator.Envelope> envs_cool = loadEnvelopes(
                                                                                        options[unitConfig.GetKeyIndex("size")],
                                                                                        zentaVio.Generic.BuildDbVersion(
                                                                                            options[unitConfig.GetKeyIndex("version")],
                                                                                            options[unitConfig.GetKeyIndex("fan_group")]
                                                                                        ),

                                                                                        zentaVio.Generic.eCalcWhere.Cooling
                                                                                     );
                        List<Aldenex.ChillerSelector.Calculator.Envelope> envs_heat = loadEnvelopes(
                                                                                        options[unitConfig.GetKeyIndex("size")],
                                                                                        zentaVio.Generic.BuildDbVersion(
                                                                                            options[unitConfig.GetKeyIndex("version")],
                                                                                            options[unitConfig.GetKeyIndex("fan_group")]
                                                                                        ),
                                                                                        zentaVio.Generic.eCalcWhere.Heating
                                                                                     );

                        // Cooling outlet water is tested against the X axis of the cooling
                        // envelopes and heating outlet water against the Y axis of the heating
                        // envelopes, matching the axes that UpdateCoolTWout and UpdateHeatTWout
                        // read.
                        if (envs_cool.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                        {
                            if (envs_heat.IsInRangeOfYaxis((float)referenceDS.Results.Heating.WaterExchanger.OutletTemperature))
                            {
                                // The name appends every option value with no separator; with
                                // options "12", "A", "J" it would end in "12AJ".
                                units.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", options.ToArray())));
                                optFound = true;
                            }

                        }
                    }
                }
            }
            return units;
        }

        public override bool hasFanSpeedControl()
        {
            // True when any one of fan_group "J", heat_recovery "D" or version "L", "E" or "N" is
            // selected.
            return unitConfig.IsValue("fan_group", "J") ||
                unitConfig.IsValue("heat_recovery", "D") ||
                unitConfig.IsValue("version", "L") ||
                unitConfig.IsValue("version", "E") ||
                unitConfig.IsValue("version", "N");
        }

        /// <summary>
        /// Function which apply intervals to the control textbox
        /// </summary>
        /// <param name="tbox"></param>
        private void UpdateCoolTBS(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            // The value is rounded to 5 decimals before the range test. An out-of-range value goes
            // back to the default 35 and is not clamped: 55 against -10 to 50 becomes 35.
            double tmp_min = this.COOLING_AIR_MIN;
            double tmp_max = this.COOLING_AIR_MAX;
            double tmp_ref = this.COOLING_AIR;
            double value = Round(tbox.value, 5);

            if (selType == zentaVio.Generic.eSelectionType.Checking)
            {
                // In Checking mode the limits span the Y range of all cooling envelopes of the
                // current size and version; an empty list makes Min throw
                // InvalidOperationException.
                List<Aldenex.ChillerSelector.Calculator.Envelope> cool_envelopes = this.loadEnvelopes(
                                                                            zentaVio.Generic.eCalcWhere.Cooling
                                                                        );

                tmp_min = cool_envelopes.Min(envelope => envelope.MinY());
                tmp_max = cool_envelopes.Max(envelope => envelope.MaxY());
            }

            if (value < tmp_min | value > tmp_max)
            {
                tbox.value = tmp_ref;
            }

            tbox.minimum_value = tmp_min;
            tbox.maximum_value = tmp_max;
        }

        private void UpdateCoolTWout(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            double tmp_min = this.COOLING_WATER_OUT_MIN;
            double tmp_max = this.COOLING_WATER_OUT_MAX;
            double tmp_ref = this.COOLING_WATER_OUT;
            double value = Round(tbox.value, 5);

            if (selType == zentaVio.Generic.eSelectionType.Checking)
            {
                // Only the lower limit comes from the cooling envelopes (smallest MinX); the upper
                // limit stays 18.
                tmp_min = this.loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling).Min(envelope => envelope.MinX());
            }

            if (value < tmp_min | value > tmp_max)
            {
                tbox.value = tmp_ref;
            }

            tbox.minimum_value = tmp_min;
            tbox.maximum_value = tmp_max;
        }

        private void UpdateHeatTWout(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            double tmp_min = this.HEATING_WATER_OUT_MIN;
            double tmp_max = this.HEATING_WATER_OUT_MAX;
            double tmp_ref = this.HEATING_WATER_OUT;
            double value = Round(tbox.value, 5);

            if (selType == zentaVio.Generic.eSelectionType.Checking)
            {
                // Heating outlet water limits span the Y range of all heating envelopes; an
                // out-of-range value resets to 45.
                List<Aldenex.ChillerSelector.Calculator.Envelope> heat_envelopes = this.loadEnvelopes(
                                                                            zentaVio.Generic.eCalcWhere.Heating
                                                                        );

                tmp_min = heat_envelopes.Min(envelope => envelope.MinY());
                tmp_max = heat_envelopes.Max(envelope => envelope.MaxY());
            }

            if (value < tmp_min | value > tmp_max)
            {
                tbox.value = tmp_ref;
            }

            tbox.minimum_value = tmp_min;
            tbox.maximum_value = tmp_max;
        }

        /// <summary>
        /// Function which calcs Cooling and Heating
        /// </summary>
        private void calcWorkingModes()
        {
            Aldenex.ChillerSelector.AirToWater simulator;
            Aldenex.ChillerSelector.AirToWater.UnitInfo cooling_info = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Aldenex.ChillerSelector.AirToWater.UnitInfo heating_info = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Aldenex.ChillerSelector.AirToWater.UnitInfo recovery_info = new Aldenex.ChillerSelector.AirToWater.UnitInfo();

            // Build cooling infos
            cooling_info.Capacity = ke.GeneralData.Cooling.Capacity;
            cooling_info.Power = ke.GeneralData.Cooling.Power;
            cooling_info.Current = ke.GeneralData.Cooling.Current;

            cooling_info.Air_temperature = COOLING_AIR;
            cooling_info.WaterOut_temperature = COOLING_WATER_OUT;
            cooling_info.DT = COOLING_WATER_DT;
            cooling_info.DT_min = COOLING_WATER_DT_MIN;
            cooling_info.DT_max = COOLING_WATER_DT_MAX;

            cooling_info.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            cooling_info.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            cooling_info.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            cooling_info.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.CoolingCapacity);
            cooling_info.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.CoolingAbsorbed);
            cooling_info.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);

            // Build heating infos
            heating_info.Capacity = ke.GeneralData.Heating.Capacity;
            heating_info.Power = ke.GeneralData.Heating.Power;
            heating_info.Current = ke.GeneralData.Heating.Current;

            heating_info.Air_temperature = HEATING_AIR;
            heating_info.WaterOut_temperature = HEATING_WATER_OUT;
            heating_info.DT = HEATING_WATER_DT;
            heating_info.DT_min = HEATING_WATER_DT_MIN;
            heating_info.DT_max = HEATING_WATER_DT_MAX;

            heating_info.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient2;
            heating_info.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            heating_info.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            heating_info.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.HeatingCapacity);
            heating_info.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.HeatingAbsorbed);
            heating_info.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Heating);

            // Build recovery infos
            if (ke.Results.Recovery.ToDo)
            {
                recovery_info.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.PartialRecoveryCapacity);

                recovery_info.Capacity = ke.GeneralData.Recovery.Capacity;
                recovery_info.Power = ke.GeneralData.Recovery.Power;

                recovery_info.WaterOut_temperature = RECOVERY_WATER_OUT;
                recovery_info.DT = RECOVERY_WATER_DT;
                recovery_info.DT_min = RECOVERY_WATER_DT_MIN;
                recovery_info.DT_max = RECOVERY_WATER_DT_MAX;

                recovery_info.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recovery_info.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recovery_info.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;


                // HEAT RECOVERY INACTIVATION WITH REDUCED AIR SIDE CONDITIONS
                ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
            }

            // The second info slot is null. Only cooling, heating and recovery are passed,
            // together with the voltages that GetUnitData set.
            simulator = new Aldenex.ChillerSelector.AirToWater(
                                                                cooling_info, null, heating_info, recovery_info,
                                                                nominalVolt, unitVolt,
                                                                ke.CalculationRule
                                                             );
            simulator.IsVBlock = true;
            simulator.SkipStatusOnErrors = SkipStatusOnErrors;

            // DCPXon and the appended messages come from this run; IPLV is read from the curve-"0"
            // diagram, not from the simulator.
            simulator.Run(ke);

            DCPXon = simulator.IsDCPactive;
            ke.Messages.AddRange(simulator.Messages);
            ke.GeneralData.Cooling.IPLV = GetEfficiencyRatio();

            // Part load calculation
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.Electronic) { return; }

            Tuple<string, string> cool_polydata = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            Tuple<string, string> heat_polydata = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Heating, unitConfig.CommercialCode);
            // The first part-load point is overwritten with the full-load capacity and power
            // before Calculate4AHRI runs; an empty list skips that mode.
            if (ke.Results.Cooling.PartLoadData.Count > 0)
            {
                ke.Results.Cooling.PartLoadData[0].Capacity = ke.GeneralData.Cooling.Capacity;
                ke.Results.Cooling.PartLoadData[0].Power = ke.GeneralData.Cooling.Power;

                // Receives the cooling Kcoefficient and the result of DeepCopy on the cooling pump
                // list.
                part_load.Calculate4AHRI(
                    unitCode,
                    unitConfig.GetKey("size"),
                    cool_polydata.Item1,
                    cool_polydata.Item2,
                    ke.Results.Cooling.PartLoadData,
                    ke.GeneralData.WaterExchanger.Kcoefficient,
                    ke.Results.Cooling.Pumps.DeepCopy(),
                    Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling
                );
            }

            if (ke.Results.Heating.PartLoadData.Count > 0)
            {
                ke.Results.Heating.PartLoadData[0].Capacity = ke.GeneralData.Heating.Capacity;
                ke.Results.Heating.PartLoadData[0].Power = ke.GeneralData.Heating.Power;

                // The heating call mirrors the cooling one, with Kcoefficient2 and the heating
                // pump list.
                part_load.Calculate4AHRI(
                    unitCode,
                    unitConfig.GetKey("size"),
                    heat_polydata.Item1,
                    heat_polydata.Item2,
                    ke.Results.Heating.PartLoadData,
                    ke.GeneralData.WaterExchanger.Kcoefficient2,
                    ke.Results.Heating.Pumps.DeepCopy(),

                    Aldenex.ChillerSelector.partLoad.OperatingMode.Heating
                );
            }
        }

        /// <summary>
        /// The coefficients always use the Cooling search keys; only the air temperature depends on
        /// the type. Cooling and recovery types use the cooling dry temperature, heating types the
        /// heating one, and any other type passes NaN.
        /// </summary>
        private double[] loadPolyData(zentaVio.Generic.ePolyType unitType)
        {
            double airTemperature;
            Tuple<string, string> data = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType)
            {
                // CASES THAT BELONG TO COOLING/REC (Air Temperature DB)
                case zentaVio.Generic.ePolyType.CoolingCapacity:
                case zentaVio.Generic.ePolyType.CoolingAbsorbed:
                case zentaVio.Generic.ePolyType.PartialRecoveryCapacity:
                    airTemperature = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                // CASES THAT BELONG TO HEATING (Air Temperature DB)
                case zentaVio.Generic.ePolyType.HeatingCapacity:
                case zentaVio.Generic.ePolyType.HeatingAbsorbed:
                    airTemperature = ke.Results.Heating.AirExchanger.DryTemperature;
                    break;
                default:
                    airTemperature = double.NaN;
                    break;
            }

            return zentaVio.Generic.LoadPolynomial(
                       unitCode, unitConfig.GetKey("size"), data.Item1, data.Item2,
                       unitType, 0, airTemperature, 0);
        }

        /// <summary>
        /// With plumbing "00" it returns at once and leaves the pump lists and electrics as loaded.
        /// Otherwise the heating list comes from DeepCopy of the cooling list, and each pump's
        /// maximum current is added to FLA and LRA, but only when they are positive. Example: FLA
        /// 80 with two 4.5 pumps becomes 89. It runs only on the reload path after LoadValues, so
        /// repeated calls with the same code do not add the currents again.
        /// </summary>
        private void loadPlumbingData()
        {
            if (unitConfig.IsValue("plumbing", "00"))
            {
                // No plumbing
                return;
            }

            ke.Results.Cooling.Pumps = zentaVio.Generic.LoadPumpList(
                                            unitCode, null, unitConfig.GetKey("model"),
                                            null,
                                            unitConfig.GetKey("plumbing"), unitVolt);
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();

            foreach (Aldenex.ChillerSelector.pumpData pump in ke.Results.Cooling.Pumps)
            {
                if (ke.GeneralData.Electrics.FLA > 0)
                {
                    ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                }
                if (ke.GeneralData.Electrics.LRA > 0)
                {
                    ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
                }
            }

            // A list with no pumps adds a PumpMissedMatch message with Clearable false.
            if (ke.Results.hasPumps() == false)
            {
                ke.Messages.Add(new zentaVio.Generic.CalculationMessage
                {
                    message = zentaVio.Generic.eCalcMessages.PumpMissedMatch,
                    Clearable = false
                });
            }
        }

        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(zentaVio.Generic.eCalcWhere operationMode)
        {
            // Uses the engine's current size and the version joined with fan_group.
            return (this.loadEnvelopes(unitSize: unitConfig.GetKey("size"),
                                       unitVersion: zentaVio.Generic.BuildDbVersion(
                                            unitConfig.GetKey("version"),
                                            unitConfig.GetKey("fan_group")),
                                       operationMode));
        }

        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(string unitSize, string unitVersion, zentaVio.Generic.eCalcWhere operationMode)
        {
            List<Aldenex.ChillerSelector.Calculator.Envelope> envs = zentaVio.Generic.LoadEnvelopes(
                                                unitCode, unitSize, unitVersion, operationMode, zentaVio.Generic.eCalcWhere.None
                                            );
            Aldenex.ChillerSelector.Calculator.Envelope dcpEnvelope;
            Aldenex.ChillerSelector.Calculator.Envelope stdEnvelope;
            // For heat_recovery "D", the envelope tagged "dcp" is merged into the standard
            // envelope and removed from the list; if either one is missing, the list is returned
            // unchanged.
            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                dcpEnvelope = envs.Find(env => env.Tag == "dcp");
                stdEnvelope = envs.Find(env => env.Type == Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.Standard);
                if (stdEnvelope != null & dcpEnvelope != null)
                {
                    stdEnvelope.MergeWith(dcpEnvelope);
                    envs.Remove(dcpEnvelope);
                }
            }

            return envs;
        }

        /// <summary>
        /// Function which returns the requested parameters to build the catalog technical paragraph
        /// </summary>
        /// <returns></returns>
        public override Paragraph[] TechnicalDocument(
                string language = null
            )
        {
            // Returns null before Init or before any data has been assigned to ke.
            if (ke == null || unitConfig == null)
            {
                return null;
            }

            // Example: DCPXon true with version "L" gives isPumpOn true and isPumpSupplied false,
            // because isPumpSupplied needs DCPXon with none of the other four options and no
            // fan_group "J". fan_group "J" forces both to false.
            bool isPumpOn = (DCPXon ||
                unitConfig.IsValue("heat_recovery", "D") ||
                unitConfig.IsValue("version", "L") ||
                unitConfig.IsValue("version", "E") ||
                unitConfig.IsValue("version", "N")
            ) &&
                unitConfig.IsValue("fan_group", "J") == false;

            bool isPumpSupplied = DCPXon &&
                unitConfig.IsValue("fan_group", "J") == false &&
                unitConfig.IsValue("heat_recovery", "D") == false &&
                unitConfig.IsValue("version", "L") == false &&
                unitConfig.IsValue("version", "E") == false &&
                unitConfig.IsValue("version", "N") == false;

            // The plumbing label is null for plumbing "00", and the pump count comes from the
            // cooling list.
            return zentaVio.Generic.GetTechnicalDocument(
               language, unitConfig, "model",
               isPumpOn, isPumpSupplied, false,
               ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature,
               ke.Results.Cooling.WaterExchanger.InletTemperature,
               ke.Results.Cooling.WaterExchanger.OutletTemperature,
               ke.Results.Heating.Capacity, ke.Results.Heating.AirExchanger.DryTemperature,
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
               mSystem_converter
         );
        }

        /// <summary>
        /// Return the list of the extra notes
        /// </summary>
        /// <param name="warningOnly"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        public override List<baseElement> GetNotes(
            bool warningOnly, string language = null
        )
        {
            // warningOnly selects the two warnings; otherwise the plumbing alert and the part-load
            // table are produced. Returns an empty list when nothing has been assigned to ke.
            List<baseElement> notes = new List<baseElement>();

            if (ke == null)
            {
                return notes;
            }

            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (ke.Results.Recovery.ToDo == false)
                    {
                        notes.Add(new FormattedText(zentaVio.Generic.GetLocalizedString(
                            zentaVio.Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)
                        ));
                    }
                }

                if (DCPXon)
                {
                    // The accessory note follows the DCPXon value from the last simulator run.
                    notes.Add(new FormattedText(String.Format(
                        zentaVio.Generic.GetLocalizedString(
                            zentaVio.Generic.ResourceManagers.Selection, "note_accessoryNeeded", language),
                        "DCPX"
                    )));
                }
            }
            else
            {
                if (unitConfig.IsValue("plumbing", "00"))
                {
                    // Raised for units without plumbing.
                    notes.Add(new FormattedText(String.Format(
                        zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection,
                                                            "alert_PressureDropsWithoutFilter", language)
                    )));
                }

                // get the AHRI data
                double[] efficiency = GetEfficiencyData("1", "0");
                // The curve "1" diagram must supply at least four values; if any of the first four
                // is zero, no table is added.
                if (efficiency[0] != 0 && efficiency[1] != 0 &&
                    efficiency[2] != 0 && efficiency[3] != 0)
                {

                    // Unit conversion, language and certifications are set on prec before any
                    // value is converted.
                    zentaVio.FloatingDot prec = new zentaVio.FloatingDot();
                    prec.SetConversions(mSystem_converter);
                    prec.SetLocalization(language);
                    prec.ParseCertifications(ke.Certifications);

                    Table ahri = new Table(
                        zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection,
                                                            "PartLoad_Title", language));
                    // Four centred columns of width 25 with bordered rows and header text.
                    ahri.Margin = new Padding(0, 0, 0, 25);
                    ahri.BorderedRows = true;
                    ahri.ShowHeaderText = true;
                    ahri.Columns.Add(new TableTextColumn("step", 25, StringAlignment.Center));
                    ahri.Columns.Add(new TableTextColumn("air", 25, StringAlignment.Center));
                    ahri.Columns.Add(new TableTextColumn("weight", 25, StringAlignment.Center));
                    ahri.Columns.Add(new TableTextColumn("eer", 25, StringAlignment.Center));
                    ahri.Columns[0].HeaderText = zentaVio.Generic.GetLocalizedString(
                                                    zentaVio.Generic.ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                    ahri.Columns[0].HeaderUnit = zentaVio.Generic.GetLocalizedString(
                                                    zentaVio.Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    prec.Convert(1, zentaVio.FloatingDot.Units.AirTemperature);
                    ahri.Columns[1].HeaderText = zentaVio.Generic.GetLocalizedString(
                                                    zentaVio.Generic.ResourceManagers.Selection, "tempAir", language);
                    ahri.Columns[1].HeaderUnit = prec.Symbol;
                    ahri.Columns[2].HeaderText = zentaVio.Generic.GetLocalizedString(
                                                    zentaVio.Generic.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                    ahri.Columns[2].HeaderUnit = zentaVio.Generic.GetLocalizedString(
                                                    zentaVio.Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    prec.Convert(1, zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    ahri.Columns[3].HeaderText = zentaVio.Generic.GetLocalizedString(
                                                    zentaVio.Generic.ResourceManagers.Selection, "EER", language);
                    ahri.Columns[3].HeaderUnit = prec.Symbol;

                    // The rows are fixed: load steps 100, 75, 50 and 25 with air temperatures 35,
                    // 27, 19 and 13 and weights 1, 42, 45 and 12. Only the EER column comes from
                    // efficiency[0] to efficiency[3], and each temperature passes through prec for
                    // unit conversion.
                    TableRow row = ahri.NewRow();
                    row[0].Cell.Add("100");
                    prec.Convert(35, zentaVio.FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(prec.ToString());
                    row[2].Cell.Add("1");
                    prec.Convert(efficiency[0], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(prec.ToString());
                    ahri.Rows.Add(row);

                    row = ahri.NewRow();
                    row[0].Cell.Add("75");
                    prec.Convert(27, zentaVio.FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(prec.ToString());
                    row[2].Cell.Add("42");
                    prec.Convert(efficiency[1], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(prec.ToString());
                    ahri.Rows.Add(row);

                    row = ahri.NewRow();
                    row[0].Cell.Add("50");
                    prec.Convert(19, zentaVio.FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(prec.ToString());
                    row[2].Cell.Add("45");
                    prec.Convert(efficiency[2], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(prec.ToString());
                    ahri.Rows.Add(row);

                    row = ahri.NewRow();
                    row[0].Cell.Add("25");
                    prec.Convert(13, zentaVio.FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(prec.ToString());
                    row[2].Cell.Add("12");
                    prec.Convert(efficiency[3], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(prec.ToString());
                    ahri.Rows.Add(row);

                    notes.Add(ahri);
                }
            }

            return notes;
        }

        private double GetEfficiencyRatio()
        {
            // Takes the first value of the curve "0" diagram; calcWorkingModes stores it as IPLV.
            return GetEfficiencyData("0", "0")[0];
        }

        /// <summary>
        /// Reads the unit 14511 values from the database
        /// </summary>
        /// <param name="curve_type"></param>
        /// <param name="sp_type"></param>
        /// <returns></returns>
        private double[] GetEfficiencyData(string curve_type, string sp_type)
        {
            // Looks up the diagram by size and version only, without the fan_group that the
            // envelope lookup adds.
            return zentaVio.Generic.LoadGenericDiagram(
                            unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), curve_type, sp_type);
        }
    }
}
