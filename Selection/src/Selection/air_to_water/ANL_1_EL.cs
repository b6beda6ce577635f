/*
 * Computes the performance selection for one air-to-water unit model. Init sets up the
 * configuration engine and fixed air and evaporating limits, and CalculateUnit then parses the
 * unit's commercial code, loads stored data, picks a drawing and runs the calculator.
 * calcWorkingModes builds the calculator input from built-in polynomial coefficients and operating
 * envelopes, then runs it against the shared data structure DS. The DCPXon flag it sets feeds both
 * the technical document and an accessory note, so calcWorkingModes must run before those steps.
 */
using System;
using System.Collections.Generic;

namespace Selection.air_to_water
{
    class ANL_1_EL : _Base
    {
        private string unitVersion;
        /// <summary>
        /// Voltage passed to the calculator: 230 for supply code "M", otherwise 400; nominalVolt
        /// stays 400 in both cases.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        private string unitCode;
        private zentaVio.Generic.eSelectionType selType;
        private zentaVio.ConfigEngine unitConfig;
        /// <summary>
        /// Data structure taken from the caller on each CalculateUnit call and shared with
        /// calcWorkingModes.
        /// </summary>
        private Aldenex.ChillerSelector.Calculator.sAWchiller DS;
        private zentaVio.Generic.ISDIAGRAMS[] DVC = new zentaVio.Generic.ISDIAGRAMS[13];

        /// <summary>
        /// The unit_code argument only feeds the configuration engine; unitCode itself is always
        /// set to "ANL" and later keys the stored-value lookup.
        /// </summary>
        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = "ANL";
            selType = sel_type;
            unitConfig = new zentaVio.ConfigEngine(unit_code, zentaVio.Generic.GetUnitShortName(unit_code));
            unitConfig.CommercialCode = commercial_code;

            zentaVio.Generic.StructureInit(ref DVC);

            // The -10 and 46 air limits and the -8 evaporating limit are the same edges used by
            // the envelopes in loadEnvelopes.
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 46;
            COOLING_EVAPORATING_MIN = -8;
        }

        public override bool CalculateUnit(Aldenex.ChillerSelector.Calculator.sAWchiller unitDS)
        {
            DS = unitDS;
            // The commercial code is refreshed from the incoming data before any key is read, so
            // one instance can serve several selections.
            unitConfig.CommercialCode = DS.CommercialCode;

            DS.UnitSize = unitConfig.GetKey("size");
            // A code that fails to parse stops the calculation before any data is cleared or
            // loaded.
            if (unitConfig.Message.Item3 == zentaVio.ConfigEngine.MessageTypes.ParsingCode)
            {
                return false;
            }

            unitVersion = unitConfig.ReadDbSearchVersion();

            DS.ClearData();
            string strsupply = unitConfig.GetKey("power_supply");
            if (strsupply == "M")
            {
                unitVolt = 230;
                nominalVolt = 400;
            }
            else
            {
                unitVolt = 400;
                nominalVolt = 400;
            }

            // When stored values cannot be loaded, a DataLoading message is recorded and false is
            // returned, so nothing below runs.
            if (!DS.LoadOldValues(unitCode, unitVersion, String.Empty, null))
            {
                DS.Messages.Add(new zentaVio.Generic.CalculationMessage { where = zentaVio.Generic.eCalcWhere.None, message = zentaVio.Generic.eCalcMessages.DataLoading });
                return false;
            }

            DS.GeneralData.CoolingData.referenceCondensingTemperature = COOLING_EVAPORATING;
            DS.GeneralData.CoolingData.referenceAirTemperatureDB = COOLING_AIR;

            // The size key is compared in three bands. For example, size "070" is above "040" and
            // below "102", so it gets ANL1_2.jpg.
            if (unitConfig.IsSizeEqualToOrLessThan("040"))
            {
                DS.GeneralData.Dimensions.DrawingName = "ANL1_1.jpg";
            }
            else if (unitConfig.IsSizeLessThan("102"))
            {
                DS.GeneralData.Dimensions.DrawingName = "ANL1_2.jpg";
            }
            else
            {
                DS.GeneralData.Dimensions.DrawingName = "ANL1_3.jpg";
            }

            // Must come before GetTechnicalDocument and the note below, because it sets DCPXon.
            calcWorkingModes();

            TechnicalDocument = zentaVio.Generic.GetTechnicalDocument(unitConfig, unitConfig.GetKeyDescription("model"), DCPXon, DCPXon,
                                                      DS.GeneralData.CoolingData.Capacity, DS.GeneralData.CoolingData.referenceCondensingTemperature,
                                                      DS.GeneralData.CoolingData.referenceAirTemperatureDB, DS.GeneralData.CoolingCircuit.CircuitNumber,
                                                      DS.GeneralData.CoolingCircuit.CompressorNumber, DS.GeneralData.FanGroup.Number,
                                                      DS.GeneralData.WaterExchanger.Connections, mSystem_converter);

            if (DCPXon)
            {
                DS.Notes.Add(new PageDocument.Document.Paragraph(String.Format(valnoLio.Selection.note_accessoryNeeded, "DCPX")));
            }

            unitDS = DS;
            // The error check reads the message list that calcWorkingModes took over from the
            // calculator.
            return !DS.Messages.HasErrors();
        }
        #region "roba varia"
        /// <summary>
        /// Fills the calculator input from the current cooling data, voltages, coefficients and
        /// envelopes, with the calculation rule forced to none, then runs it on DS.
        /// </summary>
        private void calcWorkingModes()
        {
            Aldenex.ChillerSelector.AirToWater.UnitInfo EvapInfo = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Aldenex.ChillerSelector.AirToWater AWC;
            DS.CalculationRule = Aldenex.ChillerSelector.Calculator.CalculationRules.none;
            EvapInfo.DCPsetpoint = 20;
            EvapInfo.Evaporating_temperature = COOLING_EVAPORATING;
            EvapInfo.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.EvaporatingCapacity);
            EvapInfo.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.EvaporatingAbsorbed);
            EvapInfo.Capacity = DS.GeneralData.CoolingData.Capacity;
            EvapInfo.Power = DS.GeneralData.CoolingData.Power;
            EvapInfo.Current = DS.GeneralData.CoolingData.Current;
            EvapInfo.Voltage = nominalVolt;
            EvapInfo.Air_temperature = COOLING_AIR;
            EvapInfo.envelopes = loadEnvelopes();

            // Only evaporating data is supplied. The other three inputs are null, and the
            // calculator receives unitVolt while the input record holds nominalVolt.
            AWC = new Aldenex.ChillerSelector.AirToWater(EvapInfo, null, null,
                                                            null, unitVolt, DS.CalculationRule);
            AWC.Run(DS);
            DCPXon = AWC.isDCPactive;
            // Replaces DS.Messages with the calculator's list instead of merging into it.
            DS.Messages = AWC.Messages;
        }

        /// <summary>
        /// Returns ten polynomial coefficients for the requested curve type. Any other type leaves
        /// the array at its default of ten zeros.
        /// </summary>
        private double[] loadPolyData(zentaVio.Generic.ePolyType unitType)
        {
            double[] result_data = new double[10];
            switch (unitType)
            {
                case zentaVio.Generic.ePolyType.EvaporatingCapacity:
                    result_data[0] = 1053.13780635871;
                    result_data[1] = 46.1070775609968;
                    result_data[2] = 3.01101386820443;
                    result_data[3] = 0.40973179639844;
                    result_data[4] = -0.103236376876322;
                    result_data[5] = -0.460947033334594;
                    result_data[6] = -0.0227587035650266;
                    result_data[7] = -0.000869043458237534;
                    result_data[8] = -0.00226349539805551;
                    result_data[9] = 0.00466613046563644;
                    break;

                case zentaVio.Generic.ePolyType.EvaporatingAbsorbed:
                    result_data[0] = 554.416569372854;
                    result_data[1] = -1.97595790515315;
                    result_data[2] = 3.45498482476125;
                    result_data[3] = 0.233893168668659;
                    result_data[4] = 0.567851624957471;
                    result_data[5] = 0.238201026724941;
                    result_data[6] = -0.0164841804002368;
                    result_data[7] = 0.000650986843782964;
                    result_data[8] = -0.00721208789473327;
                    result_data[9] = -0.000386971783809599;
                    break;

                default:
                    break;
            }

            // Every coefficient is divided by 1000, so 1053.13780635871 is returned as
            // 1.05313780635871. Zero coefficients stay zero.
            for (int i = 0; i <= 9; i++)
            {
                result_data[i] = result_data[i] / 1000;
            }
            return result_data;
        }

        /// <summary>
        /// Builds two cooling envelopes as point lists. The first value of each point ranges from
        /// -8 to 15, and the second from -10 to 46.
        /// </summary>
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes()
        {
            List<Aldenex.ChillerSelector.Calculator.Envelope> results = new List<Aldenex.ChillerSelector.Calculator.Envelope>();
            Aldenex.ChillerSelector.Calculator.Envelope env = new Aldenex.ChillerSelector.Calculator.Envelope();
            // The standard envelope spans second values from 20 to 46, narrowing toward the top
            // between first values 1 and 6.
            env.Add(-8, 20);
            env.Add(-8, 40);
            env.Add(1, 46);
            env.Add(6, 46);
            env.Add(15, 40);
            env.Add(15, 20);

            env.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.Standard;
            results.Add(env, zentaVio.Generic.eCalcWhere.Cooling);

            env = new Aldenex.ChillerSelector.Calculator.Envelope();
            // The low-temperature rectangle covers second values from -10 to 20, sharing its upper
            // edge at 20 with the standard envelope.
            env.Add(-8, -10);
            env.Add(-8, 20);
            env.Add(15, 20);
            env.Add(15, -10);

            env.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.LowTemperature;
            results.Add(env, zentaVio.Generic.eCalcWhere.Cooling);

            return results;
        }
        #endregion
    }
}
