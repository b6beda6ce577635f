/*
 * Builds the selection record and runs the performance calculation for one air-condensed
 * polyvalent unit family. Init ties the class to a configurator engine, then Setup fills the
 * default temperature limits. GetUnitData reuses the record in ke while the commercial code is
 * unchanged; otherwise it reloads data, applies per-size circuit and fan values, the drawing name
 * and pumps. calcWorkingModes then builds cooling, heating, recovery and optional free-cooling
 * inputs from fixed polynomials and envelopes and runs the calculation. Init must precede every
 * other call, since all of them read unitConfig.
 */
using Aldenex.ChillerSelector;
using System.Collections.Generic;
using static zentaVio.Generic;

namespace Selection.air_to_water
{
    /// <summary>
    /// Range fields such as COOLING_AIR_MIN, plus unitConfig, ke, unitCode and UnitInfo, are
    /// declared outside this class; this class only sets them and overrides the unit-specific
    /// calculations.
    /// </summary>
    internal class NRP_PO : _Base
    {
        /// <summary>
        /// Commercial code of the last completed reload; GetUnitData compares against it to choose
        /// between the cached and the full path, and resets it to empty on every load failure so
        /// the same code is reloaded on the next call.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Version string read from the engine on each reload and passed to LoadOldValues.
        /// </summary>
        private string unitVersion;
        /// <summary>
        /// Both voltages are set only on the reload path from the power_supply key and stay 0 until
        /// the first reload; calcWorkingModes and the pump lists read whatever the last reload left
        /// here.
        /// </summary>
        int unitVolt = 0;
        int nominalVolt = 0;
        /// <summary>
        /// Both Init overloads keep the same mapping: Checking corresponds to BindToMatches being
        /// true on the engine.
        /// </summary>
        eSelectionType selType;

        /// <summary>
        /// Creates and owns a private engine, so isEngineLinked is false and GetUnitData and
        /// GetEnvelopes write commercial codes into it themselves. unitCode is fixed to "NRP";
        /// unit_code only goes to the engine constructor.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = "NRP";
            selType = sel_type;
            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            // Only a Checking selection binds the engine to matches; every other selection type
            // leaves it false.
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Uses an engine supplied by the caller; with isEngineLinked true this class never
        /// overwrites its commercial code, so the caller must set it before GetUnitData or
        /// GetEnvelopes.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = "NRP";
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Normal;
            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Sets the same defaults and limits for both Init paths; the values feed the reference
        /// temperatures in GetUnitData and the UnitInfo inputs in calcWorkingModes.
        /// </summary>
        private void Setup()
        {

            // Cooling air -10 to 46 and water outlet 4 to 18 are the same bounds as the corners of
            // the standard cooling envelope in loadEnvelopes, so the two must be changed together.
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 46;
            COOLING_AIR = 35;

            COOLING_WATER_OUT_MIN = 4;
            COOLING_WATER_OUT_MAX = 18;
            // With these defaults the cooling reference inlet becomes 7 + 5 = 12.
            COOLING_WATER_OUT = 7;

            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;

            // Heating air -15 to 42 and water outlet 25 to 55 match the corners of the standard
            // heating envelope in loadEnvelopes.
            HEATING_AIR_MIN = -15;
            HEATING_AIR_MAX = 42;
            HEATING_AIR = 7;

            HEATING_WATER_OUT_MIN = 25;
            HEATING_WATER_OUT_MAX = 55;
            // With these defaults the heating reference inlet becomes 45 - 5 = 40.
            HEATING_WATER_OUT = 45;

            HEATING_WATER_DT_MIN = 3;
            HEATING_WATER_DT_MAX = 10;
            HEATING_WATER_DT = 5;

            // Recovery limits reach calcWorkingModes only through WinfoRecovery; no reference
            // temperatures are derived from them.
            RECOVERY_WATER_OUT_MIN = 30;
            RECOVERY_WATER_OUT_MAX = 55;
            RECOVERY_WATER_OUT = 45;

            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.Polyvalent;
            UnitInfo.IsGasReversible = true;
        }

        /// <summary>
        /// Returns false on a parse error, a data-load failure or messages left on the cached
        /// record; otherwise it ends by handing ke back through unitDS and returning true unless
        /// its messages contain errors. With CalculateToo false no performance calculation runs.
        /// </summary>
        public override bool GetUnitData(ref Aldenex.ChillerSelector.Calculator.sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last completed reload: skip reloading and reuse ke.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked)
                {
                    // Keeps a private engine in step with the requested code; a linked engine is
                    // left to its owner.
                    unitConfig.CommercialCode = unitDS.CommercialCode;
                }

                if (CalculateToo)
                {
                    // ke goes in by ref; any messages ke then carries are copied onto unitDS and
                    // the method stops with false, so a cached record with messages is not
                    // recalculated.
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
                // The cache key is recorded before loading, which is why each failure branch below
                // must clear it again.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                // UnitSize is read before the parse check; on a parse error it is left on ke but
                // the method returns before using it.
                ke.UnitSize = unitConfig.GetKey("size");

                // A code that cannot be parsed empties the cache key, so the same code is parsed
                // again on the next call; unitDS is not reassigned.
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }

                // Setting all props to 0
                unitVersion = unitConfig.ReadDbSearchVersion();
                // Runs before the two rate assignments, so whatever it resets, the rates end up as
                // read from the engine.
                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                // Power supply "1" gives 230 V on the unit, "2" gives 500 V, and any other value
                // gives 400 V; the nominal voltage is 400 V in all three cases.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "1":
                        unitVolt = 230;
                        nominalVolt = 400;
                        break;
                    case "2":
                        unitVolt = 500;
                        nominalVolt = 400;
                        break;
                    default:
                        unitVolt = 400;
                        nominalVolt = 400;
                        break;
                }

                // loading all data
                if (!ke.LoadOldValues(unitCode, unitVersion, "T"))
                {
                    // Marked not clearable, and the cache key is emptied so the next call retries
                    // the load.
                    ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.DataLoading, Clearable = false });
                    oldComCode = string.Empty;
                    return false;
                }

                // With the defaults the cooling references are air 35, inlet 12 and outlet 7.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                // The wet-bulb reference is one degree below dry bulb: 7 gives 6.
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // Per size, sets the on/off power limit and identical exchanger counts and plate
                // powers for cooling and heating. A size not listed leaves these fields as they
                // stood after loading.
                switch (ke.UnitSize)
                {
                    // Sizes 0200 to 0350 raise the plate power only for fan group "M"; for
                    // example, 0300 with "M" gets 8 exchangers at 3900, and any other group gets
                    // 900.
                    case "0200":
                        ke.GeneralData.CoolingCircuit.OnOffMaximumPower = 17100;
                        ke.GeneralData.Cooling.AirExchanger.Number = 6;
                        ke.GeneralData.Heating.AirExchanger.Number = 6;
                        if (unitConfig.IsValue("fan_group", "M"))
                        {
                            ke.GeneralData.Cooling.AirExchanger.PlatePower = 2900;
                            ke.GeneralData.Heating.AirExchanger.PlatePower = 2900;
                        }
                        else
                        {
                            ke.GeneralData.Cooling.AirExchanger.PlatePower = 700;
                            ke.GeneralData.Heating.AirExchanger.PlatePower = 700;
                        }
                        break;

                    case "0240":
                        ke.GeneralData.CoolingCircuit.OnOffMaximumPower = 19900;
                        ke.GeneralData.Cooling.AirExchanger.Number = 6;
                        ke.GeneralData.Heating.AirExchanger.Number = 6;
                        if (unitConfig.IsValue("fan_group", "M"))
                        {
                            ke.GeneralData.Cooling.AirExchanger.PlatePower = 2900;
                            ke.GeneralData.Heating.AirExchanger.PlatePower = 2900;
                        }
                        else
                        {
                            ke.GeneralData.Cooling.AirExchanger.PlatePower = 700;
                            ke.GeneralData.Heating.AirExchanger.PlatePower = 700;
                        }
                        break;

                    case "0280":
                        ke.GeneralData.CoolingCircuit.OnOffMaximumPower = 22600;
                        ke.GeneralData.Cooling.AirExchanger.Number = 6;
                        ke.GeneralData.Heating.AirExchanger.Number = 6;
                        if (unitConfig.IsValue("fan_group", "M"))
                        {
                            ke.GeneralData.Cooling.AirExchanger.PlatePower = 2900;
                            ke.GeneralData.Heating.AirExchanger.PlatePower = 2900;
                        }
                        else
                        {
                            ke.GeneralData.Cooling.AirExchanger.PlatePower = 700;
                            ke.GeneralData.Heating.AirExchanger.PlatePower = 700;
                        }
                        break;

                    case "0300":
                        ke.GeneralData.CoolingCircuit.OnOffMaximumPower = 26100;
                        ke.GeneralData.Cooling.AirExchanger.Number = 8;
                        ke.GeneralData.Heating.AirExchanger.Number = 8;
                        if (unitConfig.IsValue("fan_group", "M"))
                        {
                            ke.GeneralData.Cooling.AirExchanger.PlatePower = 3900;
                            ke.GeneralData.Heating.AirExchanger.PlatePower = 3900;
                        }
                        else
                        {
                            ke.GeneralData.Cooling.AirExchanger.PlatePower = 900;
                            ke.GeneralData.Heating.AirExchanger.PlatePower = 900;
                        }
                        break;

                    case "0330":
                        ke.GeneralData.CoolingCircuit.OnOffMaximumPower = 29600;
                        ke.GeneralData.Cooling.AirExchanger.Number = 8;
                        ke.GeneralData.Heating.AirExchanger.Number = 8;
                        if (unitConfig.IsValue("fan_group", "M"))
                        {
                            ke.GeneralData.Cooling.AirExchanger.PlatePower = 3900;
                            ke.GeneralData.Heating.AirExchanger.PlatePower = 3900;
                        }
                        else
                        {
                            ke.GeneralData.Cooling.AirExchanger.PlatePower = 900;
                            ke.GeneralData.Heating.AirExchanger.PlatePower = 900;
                        }
                        break;

                    case "0350":
                        ke.GeneralData.CoolingCircuit.OnOffMaximumPower = 34900;
                        ke.GeneralData.Cooling.AirExchanger.Number = 8;
                        ke.GeneralData.Heating.AirExchanger.Number = 8;
                        if (unitConfig.IsValue("fan_group", "M"))
                        {
                            ke.GeneralData.Cooling.AirExchanger.PlatePower = 3900;
                            ke.GeneralData.Heating.AirExchanger.PlatePower = 3900;
                        }
                        else
                        {
                            ke.GeneralData.Cooling.AirExchanger.PlatePower = 900;
                            ke.GeneralData.Heating.AirExchanger.PlatePower = 900;
                        }
                        break;

                    // From 0500 upward the fan group tested is "J" instead; for example, 0550 with
                    // "J" gets 2 exchangers at 6000, otherwise 3900.
                    case "0500":
                        ke.GeneralData.CoolingCircuit.OnOffMaximumPower = 40100;
                        ke.GeneralData.Cooling.AirExchanger.Number = 2;
                        ke.GeneralData.Heating.AirExchanger.Number = 2;
                        if (unitConfig.IsValue("fan_group", "J"))
                        {
                            ke.GeneralData.Cooling.AirExchanger.PlatePower = 6000;
                            ke.GeneralData.Heating.AirExchanger.PlatePower = 6000;
                        }
                        else
                        {
                            ke.GeneralData.Cooling.AirExchanger.PlatePower = 3900;
                            ke.GeneralData.Heating.AirExchanger.PlatePower = 3900;
                        }
                        break;

                    case "0550":
                        ke.GeneralData.CoolingCircuit.OnOffMaximumPower = 43600;
                        ke.GeneralData.Cooling.AirExchanger.Number = 2;
                        ke.GeneralData.Heating.AirExchanger.Number = 2;
                        if (unitConfig.IsValue("fan_group", "J"))
                        {
                            ke.GeneralData.Cooling.AirExchanger.PlatePower = 6000;
                            ke.GeneralData.Heating.AirExchanger.PlatePower = 6000;
                        }
                        else
                        {
                            ke.GeneralData.Cooling.AirExchanger.PlatePower = 3900;
                            ke.GeneralData.Heating.AirExchanger.PlatePower = 3900;
                        }
                        break;

                    case "0600":
                        ke.GeneralData.CoolingCircuit.OnOffMaximumPower = 52200;
                        ke.GeneralData.Cooling.AirExchanger.Number = 2;
                        ke.GeneralData.Heating.AirExchanger.Number = 2;
                        if (unitConfig.IsValue("fan_group", "J"))
                        {
                            ke.GeneralData.Cooling.AirExchanger.PlatePower = 6000;
                            ke.GeneralData.Heating.AirExchanger.PlatePower = 6000;
                        }
                        else
                        {
                            ke.GeneralData.Cooling.AirExchanger.PlatePower = 3900;
                            ke.GeneralData.Heating.AirExchanger.PlatePower = 3900;
                        }
                        break;

                    case "0650":
                        ke.GeneralData.CoolingCircuit.OnOffMaximumPower = 59200;
                        ke.GeneralData.Cooling.AirExchanger.Number = 2;
                        ke.GeneralData.Heating.AirExchanger.Number = 2;
                        if (unitConfig.IsValue("fan_group", "J"))
                        {
                            ke.GeneralData.Cooling.AirExchanger.PlatePower = 6000;
                            ke.GeneralData.Heating.AirExchanger.PlatePower = 6000;
                        }
                        else
                        {
                            ke.GeneralData.Cooling.AirExchanger.PlatePower = 3900;
                            ke.GeneralData.Heating.AirExchanger.PlatePower = 3900;
                        }
                        break;

                    // Sizes 0700 and 0750 have 3 exchangers at 8900 with fan group "J" and 5800
                    // without.
                    case "0700":
                        ke.GeneralData.CoolingCircuit.OnOffMaximumPower = 69800;
                        ke.GeneralData.Cooling.AirExchanger.Number = 3;
                        ke.GeneralData.Heating.AirExchanger.Number = 3;
                        if (unitConfig.IsValue("fan_group", "J"))
                        {
                            ke.GeneralData.Cooling.AirExchanger.PlatePower = 8900;
                            ke.GeneralData.Heating.AirExchanger.PlatePower = 8900;
                        }
                        else
                        {
                            ke.GeneralData.Cooling.AirExchanger.PlatePower = 5800;
                            ke.GeneralData.Heating.AirExchanger.PlatePower = 5800;
                        }
                        break;

                    case "0750":
                        ke.GeneralData.CoolingCircuit.OnOffMaximumPower = 79100;
                        ke.GeneralData.Cooling.AirExchanger.Number = 3;
                        ke.GeneralData.Heating.AirExchanger.Number = 3;
                        if (unitConfig.IsValue("fan_group", "J"))
                        {
                            ke.GeneralData.Cooling.AirExchanger.PlatePower = 8900;
                            ke.GeneralData.Heating.AirExchanger.PlatePower = 8900;
                        }
                        else
                        {
                            ke.GeneralData.Cooling.AirExchanger.PlatePower = 5800;
                            ke.GeneralData.Heating.AirExchanger.PlatePower = 5800;
                        }
                        break;
                }

                // Application "4" removes the EUROVENT entry from the loaded certifications.
                if (unitConfig.IsValue("application", "4"))
                {
                    ke.Certifications = RemoveCertification(ke.Certifications, "EUROVENT");
                }

                // Chooses the drawing by size band: up to 0350 recessed, up to 0750 inline,
                // anything larger exposed. "_SP" is appended when the technical space is not
                // empty, so 0500 with a technical space gives Square_InlineFans_QEe_SP.jpg.
                if (unitConfig.IsSizeEqualToOrLessThan("0350"))
                {
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_RecessedFans_QEe{0}.jpg",
                                                                            ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else if (unitConfig.IsSizeEqualToOrLessThan("0750"))
                {
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_InlineFans_QEe{0}.jpg",
                                                                           ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else
                {
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_ExposedFans_QEe{0}.jpg",
                                                                            ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }

                // Runs after LoadOldValues, so pump currents are added to whatever FLA and LRA
                // values are present at this point.
                loadPlumbingData();

                // Coil "R" or "S", or fan group "J" in the next check, each zero both weights;
                // either condition alone is enough.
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

            // Reset on every call; only calcWorkingModes can set it true, so with CalculateToo
            // false it stays false.
            DCPXon = false;

            if (CalculateToo)
            {
                calcWorkingModes();
            }

            // Success depends on HasErrors, while the cached path above fails on any message at
            // all.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Reports to callers that this unit offers no part-load calculation.
        /// </summary>
        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// With a private engine the code is written first, so the comparison always matches and
        /// the local envelopes are returned. With a linked engine the local envelopes are used only
        /// when the engine already holds this code; otherwise the base version is called, without
        /// the extra parameters.
        /// </summary>
        public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }
            else
            {
                return base.GetEnvelopes(commercialCode, mode);
            }
        }

        /// <summary>
        /// Fan speed control follows fan group "J", the same test that suppresses the DCP envelopes
        /// and drives the flag passed to TechnicalDocument.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            return unitConfig.IsValue("fan_group", "J");
        }

        /// <summary>
        /// Returns null before both an engine and a record exist. Otherwise it passes the latest
        /// results and general data, with the plumbing key name only when plumbing is not "00" and
        /// a flag that is true when the fan group is not "J".
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null)
            {
                return null;
            }

            return GetTechnicalDocument(language, unitConfig,
                                        "model", !unitConfig.IsValue("fan_group", "J"),
                                        false, false,
                                        ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                                        ke.Results.Heating.Capacity, ke.Results.Heating.AirExchanger.DryTemperature, ke.Results.Heating.AirExchanger.WetTemperature, ke.Results.Heating.WaterExchanger.InletTemperature, ke.Results.Heating.WaterExchanger.OutletTemperature,
                                        ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number,
                                        ke.GeneralData.WaterExchanger.Connections(), unitConfig.IsValue("plumbing", "00") ? null : "plumbing", ke.Results.Cooling.Pumps.Count,
                                        ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                                        ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                                        mSystem_converter);
        }

        /// <summary>
        /// Fills one input set per mode from ke, the Setup defaults, curve data, polynomials and
        /// envelopes. It then rearranges the result blocks by application and runs the calculation
        /// on ke, storing the DCP state and appending its messages.
        /// </summary>
        private void calcWorkingModes()
        {
            zentaVio.Generic.ISDIAGRAMS z;
            // Curve data for the current size; only two entries are read below, with third index 1
            // for cooling and 2 for heating and recovery.
            zentaVio.Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), string.Empty, out z, "2", string.Empty);

            Aldenex.ChillerSelector.AirToWater unitRun;
            Aldenex.ChillerSelector.AirToWater.UnitInfo WinfoCooling = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Aldenex.ChillerSelector.AirToWater.UnitInfo WinfoFreeCooling = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Aldenex.ChillerSelector.AirToWater.UnitInfo WinfoHeating = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Aldenex.ChillerSelector.AirToWater.UnitInfo WinfoRecovery = new Aldenex.ChillerSelector.AirToWater.UnitInfo();

            //***********************************************COOLING****************************************

            WinfoCooling.Capacity = ke.GeneralData.Cooling.Capacity;
            WinfoCooling.Power = ke.GeneralData.Cooling.Power;
            WinfoCooling.Current = ke.GeneralData.Cooling.Current;

            WinfoCooling.Air_temperature = COOLING_AIR;
            // Cooling DCP setpoint 10 equals the upper second-axis bound of the hidden cooling DCP
            // envelope, whose second values run -10 to 10.
            WinfoCooling.DCPsetpoint = 10;
            WinfoCooling.WaterOut_temperature = COOLING_WATER_OUT;
            WinfoCooling.DT = COOLING_WATER_DT;
            WinfoCooling.DT_min = COOLING_WATER_DT_MIN;
            WinfoCooling.DT_max = COOLING_WATER_DT_MAX;
            // With pumps loaded the K coefficient comes from the curve data; without pumps the
            // water exchanger's own value is used.
            if (ke.Results.Cooling.Pumps.Count > 0)
            {
                WinfoCooling.Kcoefficient = Aldenex.ChillerSelector.Calculator.CalcKcoeff((int)z.Curv.C[1, 1, 1], z.Curv.C[1, 2, 1]);
            }
            else
            {
                WinfoCooling.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            }

            WinfoCooling.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            WinfoCooling.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            //----------- Polynomials LLT water setpoint for cooling
            WinfoCooling.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity, ke.Results.Cooling.AirExchanger.DryTemperature);
            // Cooling types ignore the temperature argument in loadPolyData, so these coefficients
            // depend only on size and version.
            WinfoCooling.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed, ke.Results.Cooling.AirExchanger.DryTemperature);
            WinfoCooling.envelopes = loadEnvelopes(eCalcWhere.Cooling);

//***********************************************HEATING****************************************

            WinfoHeating.Capacity = ke.GeneralData.Heating.Capacity;
            WinfoHeating.Power = ke.GeneralData.Heating.Power;
            WinfoHeating.Current = ke.GeneralData.Heating.Current;
            WinfoHeating.Air_temperature = HEATING_AIR;
            // Heating DCP setpoint 30 equals the lower first-axis bound of the hidden heating DCP
            // envelope, which runs 30 to 42.
            WinfoHeating.DCPsetpoint = 30;
            WinfoHeating.WaterOut_temperature = HEATING_WATER_OUT;
            WinfoHeating.DT = HEATING_WATER_DT;
            WinfoHeating.DT_min = HEATING_WATER_DT_MIN;
            WinfoHeating.DT_max = HEATING_WATER_DT_MAX;
            if (ke.Results.Heating.Pumps.Count > 0)
            {
                WinfoHeating.Kcoefficient = Aldenex.ChillerSelector.Calculator.CalcKcoeff((int)z.Curv.C[1, 1, 2], z.Curv.C[1, 2, 2]);
            }
            else
            {
                WinfoHeating.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
            }
            // The heating K is stored back on the water exchanger whichever branch produced it.
            ke.GeneralData.WaterExchanger.Kcoefficient2 = WinfoHeating.Kcoefficient;
            // Heating uses the water exchanger flow limits, while recovery below uses the recovery
            // exchanger limits.
            WinfoHeating.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            WinfoHeating.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            //----------- Polynomials LLT water setpoint for heating
            WinfoHeating.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity, ke.Results.Heating.AirExchanger.DryTemperature);
            // The heating dry temperature in the current results picks the polynomial band: 7 uses
            // the above-5 set, 3 the above-2 set, and 2 the lowest set because the test is
            // strictly greater.
            WinfoHeating.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed, ke.Results.Heating.AirExchanger.DryTemperature);
            WinfoHeating.envelopes = loadEnvelopes(eCalcWhere.Heating);

//***********************************************RECOVERY**************************************

            WinfoRecovery.Capacity = ke.GeneralData.Recovery.Capacity;
            // Recovery gets no air temperature, current or envelopes here, unlike cooling and
            // heating.
            WinfoRecovery.Power = ke.GeneralData.Recovery.Power;
            WinfoRecovery.WaterOut_temperature = RECOVERY_WATER_OUT;
            WinfoRecovery.DT = RECOVERY_WATER_DT;
            WinfoRecovery.DT_min = RECOVERY_WATER_DT_MIN;
            WinfoRecovery.DT_max = RECOVERY_WATER_DT_MAX;
            if (ke.Results.Recovery.Pumps.Count > 0)
            {
                // Recovery reads the same curve entries as heating, with third index 2.
                WinfoRecovery.Kcoefficient = Aldenex.ChillerSelector.Calculator.CalcKcoeff((int)z.Curv.C[1, 1, 2], z.Curv.C[1, 2, 2]);
            }
            else
            {
                WinfoRecovery.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
            }

            WinfoRecovery.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
            WinfoRecovery.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;

            //----------- Polynomials LLT water setpoint for heat recovery
            WinfoRecovery.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity, ke.Results.Heating.AirExchanger.DryTemperature);
            // Recovery types also ignore the temperature argument, so a single coefficient set is
            // always returned.
            WinfoRecovery.coeff_power = loadPolyData(ePolyType.TotalRecoveryAbsorbed, ke.Results.Heating.AirExchanger.DryTemperature);


            // For application "2", free-cooling results are copied from heating before heating is
            // replaced by a copy of recovery; reversing those steps would copy recovery into free
            // cooling.
            if (unitConfig.IsValue("application", "2"))
            {
                ke.Results.FreeCooling = ke.Results.Heating.DeepCopy();
                // Free cooling takes the cooling pump list, the same list object that cooling
                // results hold, rather than a copy.
                ke.Results.FreeCooling.Pumps = ke.Results.Cooling.Pumps;

                WinfoFreeCooling = WinfoHeating.DeepCopy();
                WinfoFreeCooling.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
                // Coefficients are reloaded with the same types and temperature as heating, so
                // they equal WinfoHeating's values.
                WinfoFreeCooling.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity, ke.Results.Heating.AirExchanger.DryTemperature);
                WinfoFreeCooling.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed, ke.Results.Heating.AirExchanger.DryTemperature);

                ke.Results.Heating = ke.Results.Recovery.DeepCopy();
            }
            else
            {
                // Without free cooling, heating gets a copy of the recovery pumps first, so the
                // recovery copy made next carries those pumps too.
                WinfoFreeCooling = null;
                ke.Results.Heating.Pumps = ke.Results.Recovery.Pumps.DeepCopy();
                ke.Results.Recovery = ke.Results.Heating.DeepCopy();
            }

            // Start calcolo
            unitRun = new Aldenex.ChillerSelector.AirToWater(WinfoCooling, WinfoFreeCooling, WinfoHeating, WinfoRecovery, nominalVolt, unitVolt, ke.CalculationRule);

            // The calculation receives the four input sets, the voltages from the last reload and
            // ke's calculation rule; a null free-cooling set means application "2" was not
            // selected.
            unitRun.IsPolyvalent = true;
            unitRun.SkipStatusOnErrors = SkipStatusOnErrors;
            unitRun.Run(ke);
            // Read after Run, so DCPXon reflects this run.
            DCPXon = unitRun.IsDCPactive;
            // Appended to ke so GetUnitData's HasErrors check sees calculation errors.
            ke.Messages.AddRange(unitRun.Messages);
        }

        /// <summary>
        /// Returns ten coefficients scaled down by 1000. Cooling types switch sets by size and
        /// version, heating types by air temperature, and recovery types use one fixed set. A type
        /// not handled yields ten zeros.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType, double HeatingAirTemp)
        {
            double[] data = new double[10];

            // COOLING-ONLY MODE-----------------------------------------------------------
            switch (unitType)
            {
                case ePolyType.CoolingCapacity:        //--------------------COOLING POWER------------------
                    data[0] = 1186.37428918913;
                    data[1] = 27.479968978547;
                    data[2] = -2.83311624826233;
                    data[3] = 0.464104756564994;
                    data[4] = 0.0223873056565454;
                    data[5] = -0.335704606556117;
                    data[6] = -0.0139506635144594;
                    data[7] = -0.000111532311179156;
                    data[8] = -0.0003258992215179;
                    data[9] = 0.00259845148939518;


                    // Size 0350 or larger with version "E" replaces the whole set; for example,
                    // 0500 version "E" gets the second set, while 0300 keeps the first. The single
                    // & evaluates both engine checks every time.
                    if (unitConfig.IsSizeEqualToOrGreaterThan("0350") & unitConfig.IsValue("version", "E"))
                    {

                        data[0] = 1230.53020404231;
                        data[1] = 41.791442303753;
                        data[2] = -25.8655387023733;
                        data[3] = 0.208777493679238;
                        data[4] = -0.201964369485873;
                        data[5] = 0.528765995606891;
                        data[6] = -0.00526245999585591;
                        data[7] = 0.000730973170650038;
                        data[8] = -0.000797817932745706;
                        data[9] = -0.00524444443919264;

                    }
                    break;

                case ePolyType.CoolingAbsorbed:        //--------------------COOLING POWER------------------
                    data[0] = 630.890681895341;
                    data[1] = 9.19166202221348;
                    data[2] = -3.11566584076076;
                    data[3] = 0.0027815336087344;
                    data[4] = -0.00562616020684312;
                    data[5] = 0.416969239279758;
                    data[6] = -0.000158451089804721;
                    data[7] = 0.0000376671358211005;
                    data[8] = 0.0000740031211981769;
                    data[9] = -0.002246037751503;

                    if (unitConfig.IsSizeEqualToOrGreaterThan("0350") & unitConfig.IsValue("version", "E"))
                    {

                        data[0] = 519.786990273254;
                        data[1] = 1.12417182910501;
                        data[2] = 26.6035893560681;
                        data[3] = 0.0111292961793247;
                        data[4] = 0.0341199942420396;
                        data[5] = -0.622852293505578;
                        data[6] = 0.000339297648923420;
                        data[7] = -0.00116841265355377;
                        data[8] = 0.00286396181335105;
                        data[9] = 0.00634074073759165;

                    }
                    break;


                // HEATING-ONLY MODE-----------------------------------------------------------
                case ePolyType.HeatingCapacity:     //--------------------HEATING POWER------------------
                    // Three bands: above 5, above 2 up to 5, and 2 or below.
                    if (HeatingAirTemp > 5)
                    {
                        data[0] = 918.335761888297;
                        data[1] = 45.6189944930384;
                        data[2] = -6.21545591131078;
                        data[3] = -1.3646001588328;
                        data[4] = 0.102713514106275;
                        data[5] = 0.113265303892334;
                        data[6] = 0.0142978607310214;
                        data[7] = -0.00110621982340229;
                        data[8] = -0.000612244890135402;
                        data[9] = -0.00177777776228696;
                    }
                    else if (HeatingAirTemp > 2)
                    {
                        data[0] = 652.116793180272;
                        data[1] = 40.0968199080802;
                        data[2] = -2.38631648725801;
                        data[3] = 8.06305303029908;
                        data[4] = -0.218551632175472;
                        data[5] = 0.0520656384220829;
                        data[6] = 0.36208333333329;
                        data[7] = -0.0213363636362931;
                        data[8] = -0.00247104247077162;
                        data[9] = -0.00100000001000727;
                    }
                    else
                    {
                        data[0] = 656.29016717697;
                        data[1] = 14.5510549824852;
                        data[2] = 2.16795552316531;
                        data[3] = 1.10222593512835;
                        data[4] = 0.199543603066286;
                        data[5] = 0.00209325685832283;
                        data[6] = 0.00282980599901198;
                        data[7] = -0.0199256433644285;
                        data[8] = -0.00676587301571167;
                        data[9] = -0.00100000002137778;
                    }
                    break;

                case ePolyType.HeatingAbsorbed:     //--------------------HEATING POWER------------------
                    // Absorbed power has only two bands, split at above 5 versus 5 or below.
                    if (HeatingAirTemp > 5)
                    {
                        data[0] = -395.743070535742;
                        data[1] = 0.174961698704707;
                        data[2] = 65.7201023579214;
                        data[3] = 0.0954823732108099;
                        data[4] = -0.00976278744291037;
                        data[5] = -1.2597550045069;
                        data[6] = -0.00224884666178873;
                        data[7] = -0.000164318387676329;
                        data[8] = 0.000188080239899625;
                        data[9] = 0.0108000105173802;
                    }
                    else
                    {
                        data[0] = -408.192581157641;
                        data[1] = 2.88348360920318;
                        data[2] = 64.3013430725925;
                        data[3] = 0.677568181833568;
                        data[4] = 0.0349286333849151;
                        data[5] = -1.2342857142583;
                        data[6] = 0.0316666666666666;
                        data[7] = -0.000501515151856319;
                        data[8] = -0.000408163266597864;
                        data[9] = 0.0106666666664312;
                    }
                    break;


                // HEATING & COOLING poly------------------------------------------------
                case ePolyType.TotalRecoveryCapacity:        //--------------------HEATING RECOVERY------------------
                    // One set for every temperature and size.
                    data[0] = 1376.03318268266;
                    data[1] = 22.007931747343;
                    data[2] = -23.7113547336191;
                    data[3] = 0.329809229014014;
                    data[4] = -0.000636341984902573;
                    data[5] = 0.401509033764438;
                    data[6] = -0.0099344447498826;
                    data[7] = -0.000123818349072415;
                    data[8] = 0.0000238663690983388;
                    data[9] = -0.00319999999132621;
                    break;

                case ePolyType.TotalRecoveryAbsorbed:        //--------------------HEATING RECOVERY------------------
                    data[0] = 725.117901405274;
                    data[1] = 9.68500765659612;
                    data[2] = -8.7853953524429;
                    data[3] = 0.00684859222969903;
                    data[4] = -0.00490947960346498;
                    data[5] = 0.327245142089553;
                    data[6] = -0.000293158861176817;
                    data[7] = -0.0000000155812919048857;
                    data[8] = 0.0000545516533753832;
                    data[9] = -0.000666666671072165;
                    break;
            }

            // Polynomial correction
            for (int i = 0; i <= 9; i++)
            {
                // Applies to every branch: 1186.37428918913 becomes 1.18637428918913.
                data[i] /= 1000;
            }
            return data;
        }

        /// <summary>
        /// Loads pumps unless both plumbing keys are "00". Cooling uses the plumbing key and
        /// recovery uses rec_plumbing, while heating gets a copy of the cooling list. Each cooling
        /// and recovery pump adds its maximum input current to FLA and LRA, but only to values
        /// already above zero; FLA 50 with two 3 A pumps becomes 56, while 0 stays 0.
        /// </summary>
        private void loadPlumbingData()
        {
            if (unitConfig.IsValue("plumbing", "00") && unitConfig.IsValue("rec_plumbing", "00"))
            {
                return;
            }

            // Pump selection depends on size, plumbing key and unitVolt, so it follows the
            // power_supply choice made earlier in GetUnitData.
            ke.Results.Cooling.Pumps = zentaVio.Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("plumbing"), unitVolt);
            // Heating gets a copy rather than the same list, and its pumps are not added to the
            // currents below.
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();
            ke.Results.Recovery.Pumps = zentaVio.Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("rec_plumbing"), unitVolt);

            // adding pumps data
            foreach (Aldenex.ChillerSelector.pumpData ppData in ke.Results.Cooling.Pumps)
            {
                if (ke.GeneralData.Electrics.FLA > 0)
                {
                    ke.GeneralData.Electrics.FLA += ppData.MaximumInputCurrent;
                }
                if (ke.GeneralData.Electrics.LRA > 0)
                {
                    ke.GeneralData.Electrics.LRA += ppData.MaximumInputCurrent;
                }
            }

            foreach (Aldenex.ChillerSelector.pumpData rpData in ke.Results.Recovery.Pumps)
            {
                if (ke.GeneralData.Electrics.FLA > 0)
                {
                    ke.GeneralData.Electrics.FLA += rpData.MaximumInputCurrent;
                }
                if (ke.GeneralData.Electrics.LRA > 0)
                {
                    ke.GeneralData.Electrics.LRA += rpData.MaximumInputCurrent;
                }
            }

            // Adds a non-clearable mismatch message when the loaded lists yield no pumps although
            // a plumbing option was chosen.
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        /// <summary>
        /// Builds fixed polygons per mode. Any mode other than Cooling gets the heating shapes. In
        /// cooling points the first value matches the water-outlet limits and the second the air
        /// limits; heating points are ordered air first, then water outlet.
        /// </summary>
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            List<Aldenex.ChillerSelector.Calculator.Envelope> toRet = new List<Aldenex.ChillerSelector.Calculator.Envelope>();
            Aldenex.ChillerSelector.Calculator.Envelope env;

            if (operationMode == eCalcWhere.Cooling)
            {
                // Add standard envelope
                env = new Aldenex.ChillerSelector.Calculator.Envelope();
                env.Add(4, -10);
                env.Add(4, 46);
                env.Add(7, 46);
                // Between outlet 7 and 18 the air bound falls from 46 to 40, so the corner at high
                // outlet and high air is cut off.
                env.Add(18, 40);
                env.Add(18, -10);
                env.LocalizationTag = "std";
                env.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.Standard;
                toRet.Add(env, operationMode);

                // Add DCP envelope
                if (!unitConfig.IsValue("fan_group", "J")) //disable for series with VFD
                {
                    // Hidden low-temperature envelope covering outlet 4 to 18 and air -10 to 10;
                    // it is skipped for fan group "J".
                    env = new Aldenex.ChillerSelector.Calculator.Envelope();
                    env.Add(4, -10);
                    env.Add(4, 10);
                    env.Add(18, 10);
                    env.Add(18, -10);
                    env.LocalizationTag = "dcp";
                    env.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.LowTemperature;
                    env.Hide = true;
                    toRet.Add(env, operationMode);
                }
            }
            else
            {
                // Add standard envelope
                env = new Aldenex.ChillerSelector.Calculator.Envelope();
                // Air -15 to 42 and outlet 25 to 55, with the corner from (-15, 40) to (-5, 55)
                // lowering the outlet bound at the coldest air temperatures.
                env.Add(-15, 25);
                env.Add(-15, 40);
                env.Add(-5, 55);
                env.Add(42, 55);
                env.Add(42, 25);
                env.LocalizationTag = "std";
                env.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.Standard;
                toRet.Add(env, operationMode);

                if (!unitConfig.IsValue("fan_group", "J")) //disable for series with VFD
                {
                    // Add DCP envelope
                    env = new Aldenex.ChillerSelector.Calculator.Envelope();
                    // Hidden heating DCP envelope for air 30 to 42 across the full 25 to 55 outlet
                    // range, again skipped for fan group "J".
                    env.Add(30, 25);
                    env.Add(30, 55);
                    env.Add(42, 55);
                    env.Add(42, 25);
                    env.LocalizationTag = "dcp";
                    env.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.LowTemperature;
                    env.Hide = true;
                    toRet.Add(env, operationMode);
                }
            }

            // Holds one or two envelopes, the standard one first and the DCP one only when the fan
            // group is not "J".
            return toRet;
        }
    }
}
