/*
 * Models one air-to-water polyvalent unit for the selection engine. An Init overload picks or
 * builds the configuration engine, then Setup loads the operating limits and reference points.
 * GetUnitData loads the unit's data from the commercial code, caching by code in the shared fields
 * ke and oldComCode. On a new code it resolves size, voltage, database values, drawing and pumps.
 * It can then run calcWorkingModes, which builds cooling, heating and recovery inputs from
 * loadPolyData and loadEnvelopes and hands them to the AirToWater calculator. Init must run before
 * any other call, and TechnicalDocument reports whatever the last GetUnitData left in ke.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selection.air_to_water
{
    /// <summary>
    /// RINNOVOenergia Aria/Acqua Polivalente NRP_60HZ
    /// </summary>
    internal class NRP_60HZ_PO : _Base
    {
        /// <summary>
        /// Database search version read from the configuration engine on each new commercial code
        /// and passed to LoadOldValues.
        /// </summary>
        private string unitVersion;
        /// <summary>
        /// Set from the power_supply key together with nominalVolt. Every branch gives both the
        /// same value, and this one also selects the pump lists.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Set by both Init overloads, either from the caller's selection type or from the engine's
        /// BindToMatches flag.
        /// </summary>
        private zentaVio.Generic.eSelectionType selType;

        #region "New Class Implementation"

        #region Constants
        /// <summary>
        /// Builds a private ConfigEngine from the unit code, so isEngineLinked is false.
        /// GetUnitData and GetEnvelopes then push each commercial code into this engine themselves.
        /// </summary>
        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = "NRP_60HZ";
            selType = sel_type;
            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            // The engine binds to matches only for a Checking selection. Every other selection
            // type leaves it unbound.
            unitConfig.BindToMatches = (sel_type == zentaVio.Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Reuses a caller's engine, so isEngineLinked is true and this class never writes its
        /// CommercialCode. The selection type is derived backwards: BindToMatches true means
        /// Checking, otherwise FindingNear.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = "NRP_60HZ";
            selType = engine.BindToMatches ? zentaVio.Generic.eSelectionType.Checking : zentaVio.Generic.eSelectionType.FindingNear;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Runs last in both Init overloads. The values set here feed the reference temperatures in
        /// GetUnitData and the calculator inputs in calcWorkingModes.
        /// </summary>
        private void Setup()
        {
            // Cooling
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 46;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = 4;
            COOLING_WATER_OUT_MAX = 18;
            COOLING_WATER_OUT = 6.7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            // With the cooling reference outlet of 6.7, this gives a reference inlet of 6.7 + 5.56
            // = 12.26 in GetUnitData.
            COOLING_WATER_DT = 5.56;
            // Heating
            HEATING_AIR_MIN = -15;
            HEATING_AIR_MAX = 42;
            HEATING_AIR = 7;
            HEATING_WATER_OUT_MIN = 25;
            HEATING_WATER_OUT_MAX = 55;
            HEATING_WATER_OUT = 45;
            HEATING_WATER_DT_MIN = 3;
            HEATING_WATER_DT_MAX = 10;
            // With the heating reference outlet of 45, this gives a reference inlet of 45 - 5 =
            // 40.
            HEATING_WATER_DT = 5;
            // Recovery
            RECOVERY_WATER_OUT_MIN = 30;
            RECOVERY_WATER_OUT_MAX = 55;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            // specifics
            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.Polyvalent;
            UnitInfo.IsGasReversible = true;
            // Marks the unit as a gas-reversible polyvalent air-condensed machine and switches off
            // EN 14511 handling for it.
            UnitInfo.DisableEN14511 = true;
        }


        /// <summary>
        /// Commercial code whose data is currently held in ke. It is reset to empty on a parse
        /// error or a failed data load, so the next call with the same code reloads instead of
        /// reusing bad data.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Returns true when ke ends with no error messages. On every path that reaches the end,
        /// unitDS is replaced by ke.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last load: skips all database work and reuses the cached ke. When
            // CalculateToo is set, unitDS goes through ClearAndCopyDataButKeepingPumps with ke.
            // Any message then on ke is handed back through unitDS, and the call returns false
            // before recalculating.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo) { unitDS.ClearAndCopyDataButKeepingPumps(ref ke); if (ke.Messages.Count > 0) { unitDS.Messages = ke.Messages; return false; } }
            }
            else
            {
                // New code: ke takes the caller's data and the code is remembered before any
                // loading, so every failure branch below must clear oldComCode again.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                // Size is read first because it also drives the parse check. A ParsingCodeError
                // aborts with false and leaves the code unremembered.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError) 
                { 
                    oldComCode = string.Empty;
                    return false;
                }

                unitVersion = unitConfig.ReadDbSearchVersion();
                ke.ClearData();

                // Picks the supply voltage from the power_supply key: "6" gives 230, "8" gives
                // 575, and any other value falls to 460.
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


                // A failed data load adds a message that cannot be cleared and forgets the code,
                // so the next call loads it again.
                if (!ke.LoadOldValues(unitCode, unitVersion, "T", new double[] { COOLING_WATER_DT, 5, 5, 5 }, new double[] { 9.48, 9.5, 42.5, 42.5}))
                {
                    ke.Messages.Add(new zentaVio.Generic.CalculationMessage { message = zentaVio.Generic.eCalcMessages.DataLoading, Clearable = false });
                    oldComCode = string.Empty;
                    return false;
                }

                // Derived reference points: cooling inlet 6.7 + 5.56 = 12.26, heating wet bulb 7 -
                // 1 = 6, heating inlet 45 - 5 = 40.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;


                // Drawing by size band: sizes up to 0350 get the recessed-fan drawing, up to 0750
                // the inline-fan drawing, and larger ones the exposed-fan drawing. A non-empty
                // technical space adds the "_SP" suffix, so a small unit with technical space uses
                // Square_RecessedFans_QEe_SP.jpg.
                if (unitConfig.IsSizeEqualToOrLessThan("0350"))
                {
                    ke.GeneralData.Dimensions.DrawingName = String.Format("Square_RecessedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else if (unitConfig.IsSizeEqualToOrLessThan("0750"))
                {
                    ke.GeneralData.Dimensions.DrawingName = String.Format("Square_InlineFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else
                {
                    ke.GeneralData.Dimensions.DrawingName = String.Format("Square_ExposedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }


                // Runs after ClearData and LoadOldValues because it adds pump currents onto the
                // electrical values that the load just filled in.
                loadPlumbingData();

                // Coil options R and S zero both weights instead of keeping the loaded figures.
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }
            // DCPXon is reset before the calculation. It ends true only when this call's
            // calculation reported DCP as active.
            DCPXon = false;
            // With CalculateToo false the call only loads or reuses data, and DCPXon stays false.
            if (CalculateToo)
            {
                calcWorkingModes();
            }
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Always false: this unit offers no part-load calculation.
        /// </summary>
        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// Return Operation Envelope
        /// </summary>
        /// <param name="commercialCode"></param>
        /// <param name="mode">Envelope Selection Mode</param>
        /// <param name="parameters"></param>
        /// <returns>List of Envelopes</returns>
        public override List<Envelope> GetEnvelopes(string commercialCode, zentaVio.Generic.eCalcWhere mode, params double[] parameters)
        {
            // An unlinked engine always takes the requested code. A linked engine keeps its own
            // code, so a different request falls through to the base class.
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }
            if (unitConfig.CommercialCode == commercialCode)
            {
                // The parameters array is not passed on; this model's envelopes depend only on the
                // mode.
                return loadEnvelopes(mode);
            }
            else
            {
                return base.GetEnvelopes(commercialCode, mode);
            }
        }

        /// <summary>
        /// Return Technial Document
        /// </summary>
        /// <returns>PageDocument.Paragraph[]! - Null se non ci riesce</returns>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null until both the engine and ke exist, that is, after Init and a
            // GetUnitData call.
            if (ke == null || unitConfig == null) { return null; }
            // Reads results from the last calculation in ke. When plumbing is "00", null is passed
            // in place of the "plumbing" tag.
            return zentaVio.Generic.GetTechnicalDocument(language, unitConfig, "model",
                false, false, false,
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature,
                ke.Results.Cooling.WaterExchanger.OutletTemperature, ke.Results.Heating.Capacity, ke.Results.Heating.AirExchanger.DryTemperature,
                ke.Results.Heating.AirExchanger.WetTemperature, ke.Results.Heating.WaterExchanger.InletTemperature, ke.Results.Heating.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber,
                ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(),
                unitConfig.IsValue("plumbing", "00") ? null : "plumbing", ke.Results.Cooling.Pumps.Count,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity, mSystem_converter);
        }


        #endregion Constants

        #region Private functions

        /// <summary>
        /// Builds one calculator input per mode from ke's loaded data and this class's reference
        /// constants. It then rearranges results according to the application option, runs the
        /// AirToWater calculation into ke and appends its messages.
        /// </summary>
        private void calcWorkingModes()
        {
            zentaVio.Generic.ISDIAGRAMS diagram_line;
            Aldenex.ChillerSelector.AirToWater results;
            Aldenex.ChillerSelector.AirToWater.UnitInfo inputData_cool = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Aldenex.ChillerSelector.AirToWater.UnitInfo inputData_free = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Aldenex.ChillerSelector.AirToWater.UnitInfo inputData_heat = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Aldenex.ChillerSelector.AirToWater.UnitInfo inputData_reco = new Aldenex.ChillerSelector.AirToWater.UnitInfo();

            //Cooling
            zentaVio.Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), string.Empty, out diagram_line, "2");
            inputData_cool.Capacity = ke.GeneralData.Cooling.Capacity;
            inputData_cool.Power = ke.GeneralData.Cooling.Power;
            inputData_cool.Current = ke.GeneralData.Cooling.Current;
            inputData_cool.Air_temperature = COOLING_AIR;
            // Cooling gets DCP setpoint 10 here, and heating gets 30 below.
            inputData_cool.DCPsetpoint = 10;
            inputData_cool.WaterOut_temperature = COOLING_WATER_OUT;
            inputData_cool.DT = COOLING_WATER_DT;
            inputData_cool.DT_min = COOLING_WATER_DT_MIN;
            inputData_cool.DT_max = COOLING_WATER_DT_MAX;

            // With pumps, K comes from the curve's cooling column (last index 1); without pumps,
            // it comes from the water exchanger. Heating and recovery use the last index 2.
            if (ke.Results.Cooling.Pumps.Count > 0)
            {
                inputData_cool.Kcoefficient = Aldenex.ChillerSelector.Calculator.CalcKcoeff((int)diagram_line.Curv.C[1, 1, 1], diagram_line.Curv.C[1, 2, 1]);
            }
            else
            {
                inputData_cool.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            }
            inputData_cool.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            inputData_cool.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            // Cooling polynomials do not depend on the air temperature passed; loadPolyData only
            // uses it for the heating cases.
            inputData_cool.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.CoolingCapacity, ke.Results.Cooling.AirExchanger.DryTemperature);
            inputData_cool.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.CoolingAbsorbed, ke.Results.Cooling.AirExchanger.DryTemperature);
            inputData_cool.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);

            //Heating
            inputData_heat.Capacity = ke.GeneralData.Heating.Capacity;
            inputData_heat.Power = ke.GeneralData.Heating.Power;
            inputData_heat.Current = ke.GeneralData.Heating.Current;
            inputData_heat.Air_temperature = HEATING_AIR;
            inputData_heat.DCPsetpoint = 30;
            inputData_heat.WaterOut_temperature = HEATING_WATER_OUT;
            inputData_heat.DT = HEATING_WATER_DT;
            inputData_heat.DT_min = HEATING_WATER_DT_MIN;
            inputData_heat.DT_max = HEATING_WATER_DT_MAX;
            // Same rule as cooling: the pump curve when heating pumps exist, else the water
            // exchanger's K.
            if (ke.Results.Heating.Pumps.Count > 0)
            {
                inputData_heat.Kcoefficient = Aldenex.ChillerSelector.Calculator.CalcKcoeff((int)diagram_line.Curv.C[1, 1, 2], diagram_line.Curv.C[1, 2, 2]);
            }
            else
            {
                inputData_heat.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            }
            inputData_heat.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            inputData_heat.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            inputData_heat.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.HeatingCapacity, ke.Results.Heating.AirExchanger.DryTemperature);
            inputData_heat.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.HeatingAbsorbed, ke.Results.Heating.AirExchanger.DryTemperature);
            inputData_heat.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Heating);

            //Recovery
            inputData_reco.Capacity = ke.GeneralData.Recovery.Capacity;
            inputData_reco.Power = ke.GeneralData.Recovery.Power;
            inputData_reco.WaterOut_temperature = RECOVERY_WATER_OUT;
            inputData_reco.DT = RECOVERY_WATER_DT;
            inputData_reco.DT_min = RECOVERY_WATER_DT_MIN;
            inputData_reco.DT_max = RECOVERY_WATER_DT_MAX;
            if (ke.Results.Recovery.Pumps.Count > 0)
            {
                inputData_reco.Kcoefficient = Aldenex.ChillerSelector.Calculator.CalcKcoeff((int)diagram_line.Curv.C[1, 1, 2], diagram_line.Curv.C[1, 2, 2]);
            }
            else
            {
                inputData_reco.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
            }
            inputData_reco.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
            inputData_reco.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            // The heating air temperature is passed, but the two recovery cases in loadPolyData
            // ignore it.
            inputData_reco.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.TotalRecoveryCapacity, ke.Results.Heating.AirExchanger.DryTemperature);
            inputData_reco.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.TotalRecoveryAbsorbed, ke.Results.Heating.AirExchanger.DryTemperature);
            // Application "2": free-cooling input is a copy of the heating input with the cooling
            // K. Free-cooling results start as a copy of the heating results, and heating results
            // are replaced by a copy of recovery.
            if (unitConfig.IsValue("application", "2"))
            {
                ke.Results.FreeCooling = ke.Results.Heating.DeepCopy();
                inputData_free = inputData_heat.DeepCopy();
                inputData_free.Kcoefficient = inputData_cool.Kcoefficient;
                ke.Results.Heating = ke.Results.Recovery.DeepCopy();
            }
            else
            {
                // Any other application has no free-cooling input. Heating takes the recovery
                // pumps first, so the recovery copy made next carries those same pumps.
                inputData_free = null;
                ke.Results.Heating.Pumps = ke.Results.Recovery.Pumps.DeepCopy();
                ke.Results.Recovery = ke.Results.Heating.DeepCopy();
            }
            // Both voltages come from the power_supply key and the rule comes from ke, so
            // GetUnitData must have loaded the code before this runs.
            results = new Aldenex.ChillerSelector.AirToWater(inputData_cool, inputData_free, inputData_heat, inputData_reco, nominalVolt, unitVolt, ke.CalculationRule);
            results.IsPolyvalent = true;
            results.SkipStatusOnErrors = SkipStatusOnErrors;
            results.Run(ke);
            // Stores whether this run found DCP active; GetUnitData reset the flag just before.
            DCPXon = results.IsDCPactive;
            ke.Messages.AddRange(results.Messages);
        }

        /// <summary>
        /// Returns ten coefficients, scaled by 1/1000, for the requested curve. A type with no case
        /// returns ten zeros. Only the heating cases look at the air temperature. Capacity has
        /// three bands: above 5, above 2 up to 5, and 2 or below, so 7 takes the first, 3 the
        /// second and 2 the third. Absorbed power has two bands split at 5.
        /// </summary>
        private double[] loadPolyData(zentaVio.Generic.ePolyType unitType, double HeatingAirTemp)
        {
            double[] poly = new double[10];
            switch (unitType)
            {
                case zentaVio.Generic.ePolyType.CoolingCapacity:
                    poly[0] = 1203.343788643873;
                    poly[1] = 27.5208120751619;
                    poly[2] = -2.86824173330153;
                    poly[3] = 0.212997889192811;
                    poly[4] = 0.0352891362366529;
                    poly[5] = -0.336261011631972;
                    poly[6] = -0.00305229659347208;
                    poly[7] = -2.93095203013696e-05;
                    poly[8] = -0.000524742995153292;
                    poly[9] = 0.00261829142683147;
                    break;
                case zentaVio.Generic.ePolyType.CoolingAbsorbed:
                    poly[0] = 632.319836988496;
                    poly[1] = 9.32580741522992;
                    poly[2] = -2.86911989298509;
                    poly[3] = -0.0715746981965083;
                    poly[4] = -0.00960027649069565;
                    poly[5] = 0.410185845394807;
                    poly[6] = 0.00306406824050085;
                    poly[7] = 8.67759465594607e-05;
                    poly[8] = 0.000123102849893774;
                    poly[9] = -0.00218706292417722;
                    break;
                case zentaVio.Generic.ePolyType.HeatingCapacity:
                    if (HeatingAirTemp > 5)
                    {
                        poly[0] = 918.335761888297;
                        poly[1] = 45.6189944930384;
                        poly[2] = -6.21545591131078;
                        poly[3] = -1.3646001588328;
                        poly[4] = 0.102713514106275;
                        poly[5] = 0.113265303892334;
                        poly[6] = 0.0142978607310214;
                        poly[7] = -0.00110621982340229;
                        poly[8] = -0.000612244890135402;
                        poly[9] = -0.00177777776228696;
                    }
                    else if (HeatingAirTemp > 2)
                    {
                        poly[0] = 652.116793180272;
                        poly[1] = 40.0968199080802;
                        poly[2] = -2.38631648725801;
                        poly[3] = 8.06305303029908;
                        poly[4] = -0.218551632175472;
                        poly[5] = 0.0520656384220829;
                        poly[6] = 0.36208333333329;
                        poly[7] = -0.0213363636362931;
                        poly[8] = -0.00247104247077162;
                        poly[9] = -0.00100000001000727;
                    }
                    else
                    {
                        poly[0] = 656.29016717697;
                        poly[1] = 14.5510549824852;
                        poly[2] = 2.16795552316531;
                        poly[3] = 1.10222593512835;
                        poly[4] = 0.199543603066286;
                        poly[5] = 0.00209325685832283;
                        poly[6] = 0.00282980599901198;
                        poly[7] = -0.0199256433644285;
                        poly[8] = -0.00676587301571167;
                        poly[9] = -0.00100000002137778;
                    }
                    break;
                case zentaVio.Generic.ePolyType.HeatingAbsorbed:
                    if (HeatingAirTemp > 5)
                    {
                        poly[0] = -395.743070535742;
                        poly[1] = 0.174961698704707;
                        poly[2] = 65.7201023579214;
                        poly[3] = 0.0954823732108099;
                        poly[4] = -0.00976278744291037;
                        poly[5] = -1.2597550045069;
                        poly[6] = -0.00224884666178873;
                        poly[7] = -0.000164318387676329;
                        poly[8] = 0.000188080239899625;
                        poly[9] = 0.0108000105173802;
                    }
                    else
                    {
                        poly[0] = -408.192581157641;
                        poly[1] = 2.88348360920318;
                        poly[2] = 64.3013430725925;
                        poly[3] = 0.677568181833568;
                        poly[4] = 0.0349286333849151;
                        poly[5] = -1.2342857142583;
                        poly[6] = 0.0316666666666666;
                        poly[7] = -0.000501515151856319;
                        poly[8] = -0.000408163266597864;
                        poly[9] = 0.0106666666664312;
                    }
                    break;
                case zentaVio.Generic.ePolyType.TotalRecoveryCapacity:
                    poly[0] = 1403.76342294615;
                    poly[1] = 22.0447373653111;
                    poly[2] = -24.6301260258202;
                    poly[3] = 0.135410851400626;
                    poly[4] = 0.00511189734851974;
                    poly[5] = 0.423592473211689;
                    poly[6] = -0.00124668289249129;
                    poly[7] = -0.000182290306355725;
                    poly[8] = -3.4378730451647e-05;
                    poly[9] = -0.00337218869577676;
                    break;
                case zentaVio.Generic.ePolyType.TotalRecoveryAbsorbed:
                    poly[0] = 729.408684669441;
                    poly[1] = 9.93025138497081;
                    poly[2] = -8.66230734964245;
                    poly[3] = -0.0662590017356917;
                    poly[4] = -0.0125662308825659;
                    poly[5] = 0.324565849268073;
                    poly[6] = 0.00287127215012864;
                    poly[7] = -5.07251020287247e-08;
                    poly[8] = 0.000139618279047487;
                    poly[9] = -0.000647500242813321;
                    break;
            }
            // Scales every coefficient down by 1000, so the cooling capacity constant
            // 1203.343788643873 becomes 1.203343788643873.
            for (int i = 0; i <= 9; i++)
            {
                poly[i] = poly[i] / 1000;
            }
            return poly;
        }

        /// <summary>
        /// Skips only when both the main and recovery plumbing are "00". Otherwise both pump lists
        /// are loaded, even if one option is "00", and heating gets a copy of the cooling pumps.
        /// </summary>
        private void loadPlumbingData()
        {
            if (unitConfig.IsValue("plumbing", "00") && unitConfig.IsValue("rec_plumbing", "00")) { return; }
            ke.Results.Cooling.Pumps = zentaVio.Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("plumbing"), unitVolt);
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();
            ke.Results.Recovery.Pumps = zentaVio.Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("rec_plumbing"), unitVolt);

            // Each cooling pump's maximum input current is added to FLA, LRA, MCA and MOP, but
            // only where that value is already positive, so a zero figure stays zero. With FLA 100
            // and two 3.2 A pumps, FLA becomes 106.4.
            foreach (var foundPump in ke.Results.Cooling.Pumps)
            {
                if (ke.GeneralData.Electrics.FLA > 0) { ke.GeneralData.Electrics.FLA += foundPump.MaximumInputCurrent; }
                if (ke.GeneralData.Electrics.LRA > 0) { ke.GeneralData.Electrics.LRA += foundPump.MaximumInputCurrent; }
                if (ke.GeneralData.Electrics.MCA > 0) { ke.GeneralData.Electrics.MCA += foundPump.MaximumInputCurrent; }
                if (ke.GeneralData.Electrics.MOP > 0) { ke.GeneralData.Electrics.MOP += foundPump.MaximumInputCurrent; }
            }

            // Recovery pumps are added the same way, so their currents stack on top of the cooling
            // pumps'.
            foreach (var foundPump in ke.Results.Recovery.Pumps)
            {
                if (ke.GeneralData.Electrics.FLA > 0) { ke.GeneralData.Electrics.FLA += foundPump.MaximumInputCurrent; }
                if (ke.GeneralData.Electrics.LRA > 0) { ke.GeneralData.Electrics.LRA += foundPump.MaximumInputCurrent; }
                if (ke.GeneralData.Electrics.MCA > 0) { ke.GeneralData.Electrics.MCA += foundPump.MaximumInputCurrent; }
                if (ke.GeneralData.Electrics.MOP > 0) { ke.GeneralData.Electrics.MOP += foundPump.MaximumInputCurrent; }
            }

            // A non-clearable message is raised when the results hold no pumps at all after
            // loading.
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new zentaVio.Generic.CalculationMessage { message = zentaVio.Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }


        /// <summary>
        /// Returns one standard envelope for the mode. Cooling gets the cooling polygon, and every
        /// other mode, Heating included, gets the heating polygon.
        /// </summary>
        private List<Envelope> loadEnvelopes(zentaVio.Generic.eCalcWhere operationMode)
        {
            List<Envelope> envelopes = new List<Envelope>();
            Envelope standardEnvInCoolingModeSize = new Envelope();
            Envelope standardEnvInHeatingModeSize = new Envelope();

            if (operationMode == zentaVio.Generic.eCalcWhere.Cooling)
            {
                standardEnvInCoolingModeSize = new Envelope();
                // The first coordinates span 4 to 18 and the second -10 to 46, the same as the
                // cooling water outlet and air limits set in Setup.
                standardEnvInCoolingModeSize.Add(4, -10);
                standardEnvInCoolingModeSize.Add(4, 46);
                standardEnvInCoolingModeSize.Add(7, 46);
                standardEnvInCoolingModeSize.Add(18, 40);
                standardEnvInCoolingModeSize.Add(18, -10);
                standardEnvInCoolingModeSize.LocalizationTag = "std";
                standardEnvInCoolingModeSize.Type = Envelope.EnvelopeType.Standard;
                envelopes.Add(standardEnvInCoolingModeSize, operationMode);
            }
            else
            {
                standardEnvInHeatingModeSize = new Envelope();
                // Here the coordinates run the other way round. The first span -15 to 42 like the
                // heating air limits, and the second 25 to 55 like the heating water outlet
                // limits.
                standardEnvInHeatingModeSize.Add(-15, 25);
                standardEnvInHeatingModeSize.Add(-15, 40);
                standardEnvInHeatingModeSize.Add(-5, 55);
                standardEnvInHeatingModeSize.Add(42, 55);
                standardEnvInHeatingModeSize.Add(42, 25);
                standardEnvInHeatingModeSize.LocalizationTag = "std";
                standardEnvInHeatingModeSize.Type = Envelope.EnvelopeType.Standard;
                envelopes.Add(standardEnvInHeatingModeSize, operationMode);
            }
            return envelopes;
        }

        #endregion Private functions
        #endregion "New Class Implementation"
    }
}
