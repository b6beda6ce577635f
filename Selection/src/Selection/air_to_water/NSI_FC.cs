/*
 * Selects and rates the NSI free-cooling air-to-water chiller for a given commercial code. Init
 * binds a configuration engine, and Setup fixes the cooling and free-cooling limits. GetUnitData
 * then loads nameplate data into the shared ke record, adds pumps and weights, and, when asked,
 * runs the AirToWater engine through calcWorkingModes. That step builds one UnitInfo per mode from
 * loadPolyData coefficients, pump curve constants and loadEnvelopes polygons. oldComCode remembers
 * the last loaded code, so repeated calls with the same code reuse ke instead of reloading. Init
 * must run first, because every other call reads unitConfig.
 */
using System;
using System.Collections.Generic;

using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.AirToWater;

using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static zentaVio.Generic;
using Aldenex.Configurator;

namespace Selection.air_to_water
{
    class NSI_FC : _Base
    {
        /// <summary>
        /// Commercial code whose data ke currently holds; it is cleared on every failed load so the
        /// next GetUnitData reloads from scratch.
        /// </summary>
        private string oldComCode = String.Empty;

        private string unitVersion;
        /// <summary>
        /// Both are set to 400 on each reload and passed to the pump lookup and to the AirToWater
        /// engine.
        /// </summary>
        private int unitVolt, nominalVolt;
        /// <summary>
        /// Checking when the configuration engine binds to matches, Standard otherwise.
        /// </summary>
        eSelectionType selType = eSelectionType.Standard;
        /// <summary>
        /// Set by loadPlumbingData; it decides which pump curve columns calcWorkingModes reads.
        /// </summary>
        bool doublePump = false;

        /// <summary>
        /// Builds a private ConfigEngine for the given code, bound to matches only in Checking
        /// mode; isEngineLinked false lets later calls overwrite its commercial code.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = "NSI";
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Adopts an engine owned by the caller; isEngineLinked true stops GetUnitData and
        /// GetEnvelopes from changing its commercial code, and the selection type follows its
        /// BindToMatches flag.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = "NSI";
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Standard;
            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        private void Setup()
        {
            {// limiti limiti
                COOLING_AIR_MIN = -10;
                COOLING_AIR_MAX = +44;
                COOLING_AIR = 35;

                COOLING_WATER_OUT_MIN = -6;
                COOLING_WATER_OUT_MAX = +15;
                COOLING_WATER_OUT = 7;
                COOLING_WATER_DT_MIN = 3.5;
                COOLING_WATER_DT_MAX = 10;
                COOLING_WATER_DT = 5;

                // Derived limits: -6 + 3.5 = -2.5 and 15 + 10 = 25, so the free-cooling air
                // maximum on the next lines is 25 - 2 = 23.
                FREECOOLING_WATER_IN_MIN = COOLING_WATER_OUT_MIN + COOLING_WATER_DT_MIN;
                FREECOOLING_WATER_IN_MAX = COOLING_WATER_OUT_MAX + COOLING_WATER_DT_MAX;
                FREECOOLING_AIR_MIN = -20;
                FREECOOLING_AIR_MAX = FREECOOLING_WATER_IN_MAX - 2;
                FREECOOLING_AIR = 2;
            }
            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.FreeCooling;
        }

        /// <summary>
        /// Fills unitDS either from the cached ke (same code as last time) or by a full reload,
        /// then optionally runs the working-mode calculation; returns false on a parse error, a
        /// data-loading failure or any error message.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // ke still holds the nameplate data for this code, so only the calculated results are
            // cleared and the pump lists are kept.
            if (oldComCode == unitDS.CommercialCode)
            {// se non ho bisogno di ricaricare i dati li cancello e riuso quelli vecchi
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    // Any message raised while clearing is handed back at once and no calculation
                    // runs.
                    if (ke.Messages.Count > 0)
                    {// esco subito
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {// se cambiano le parti elettriche devo ricaricare i dati e ricalcolare tutto
                {
                    // From here ke is the record being filled; it is written back to unitDS at the
                    // end of the method.
                    ke = unitDS;
                    oldComCode = unitDS.CommercialCode;
                    if (!isEngineLinked)
                    {
                        unitConfig.CommercialCode = ke.CommercialCode;
                    }

                    ke.UnitSize = unitConfig.GetKey("size");
                    // A code that cannot be parsed ends the call with no message added to ke.
                    // oldComCode is cleared here so that the next call reloads the data.
                    if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    {
                        oldComCode = String.Empty;
                        return false;
                    }

                    // The version selects the data set read by LoadOldValues and the pump curve
                    // read in calcWorkingModes.
                    unitVersion = unitConfig.ReadDbSearchVersion();
                }

                ke.ClearData();
                unitVolt = 400;

                nominalVolt = 400;
                // A failed load adds a DataLoading message that cannot be cleared and empties
                // oldComCode so a retry reloads.
                if (!ke.LoadOldValues(unitCode, unitVersion, "°"))
                {
                    ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.DataLoading, Clearable = false });
                    oldComCode = String.Empty;
                    return false;
                }

                {// assegno le constanti di riferimento
            {
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Reference cooling water inlet is 7 + 5 = 12.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
            }
            {
                ke.GeneralData.FreeCooling.referenceAirTemperatureDB = FREECOOLING_AIR;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = FREECOOLING_AIR_MAX;
                ke.GeneralData.FreeCooling.referenceWaterTemperatureIN = FREECOOLING_WATER_IN;
            }
                }

                {// leggo i dati di targhetta ed assegno i valori all'unita
            {
                    // The drawing name gets the "_SP" suffix only when the technical space is not
                    // empty.
                    ke.GeneralData.Dimensions.DrawingName = String.Format("Square_ExposedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
            }
                    // Pumps are loaded after LoadOldValues, so their currents are added on top of
                    // the nameplate FLA and LRA.
                    loadPlumbingData();
                }

                // Weights are forced to zero for coil options R and S and for fan group J.
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {// 20220123 imposto il peso a 0
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
                if (unitConfig.IsValue("fan_group", "J"))
                {// 20240225 imposto il peso a 0
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }

            {
                // Reset on every call, so it stays false whenever CalculateToo is false.
                DCPXon = false;
                if (CalculateToo)
                    calcWorkingModes();
            }
            {
                // On the reuse path with CalculateToo false, the caller receives the cached ke
                // unchanged.
                unitDS = ke;
            }
            // Only error-level messages make the call fail; other messages still return true.
            return !ke.Messages.HasErrors();
        }

        public override Boolean CanPartload()
        {
            return false;
        }

        /// <summary>
        /// Returns this unit's own envelopes when the engine's code matches the request, otherwise
        /// the base envelopes; the extra parameters are not passed to the base call.
        /// </summary>
        public override List<Calculator.Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            // With a linked engine the code is never overwritten, so a request for another code
            // falls through to the base.
            if (unitConfig.CommercialCode == commercialCode)
            {// for checking purposes
                return loadEnvelopes(mode);
            }
            else
            {
                return base.GetEnvelopes(commercialCode, mode);
            }
        }

        public override Boolean hasFanSpeedControl()
        {
            // Fan speed control is reported only for fan group J, the same option that zeroes the
            // weights.
            return unitConfig.IsValue("fan_group", "J");
        }

        /// <summary>
        /// Builds the cooling and free-cooling descriptions from ke, runs AirToWater on ke, and
        /// appends its messages; it relies on GetUnitData having loaded ke, unitVersion and the
        /// pumps first.
        /// </summary>
        private void calcWorkingModes()
        {
            ISDIAGRAMS curva;
            {
                // Reads the pump curve for this size and version; its constants give the pump K
                // coefficients below.
                wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out curva, "2");

                UnitInfo cooling = new UnitInfo();
                UnitInfo freeCooling = new UnitInfo();

                {// cooling
                    cooling.Capacity = ke.GeneralData.Cooling.Capacity;
                    cooling.Power = ke.GeneralData.Cooling.Power;
                    cooling.Current = ke.GeneralData.Cooling.Current;
                    cooling.Air_temperature = COOLING_AIR;
                    cooling.DCPsetpoint = 999999;
                    cooling.WaterOut_temperature = COOLING_WATER_OUT;
                    cooling.DT = COOLING_WATER_DT;
                    cooling.DT_min = COOLING_WATER_DT_MIN;
                    cooling.DT_max = COOLING_WATER_DT_MAX;
                    // With pumps, K comes from the curve: row 1 (cast to int) and row 2 of column
                    // 1 for a single pump or column 2 for a double pump; without pumps the
                    // exchanger's own K is used.
                    if (ke.Results.Cooling.Pumps.Count > 0)
                    {
                        if (doublePump)
                        {
                            cooling.Kcoefficient = Calculator.CalcKcoeff((int)curva.Curv.C[1, 1, 2], curva.Curv.C[1, 2, 2]);
                        }
                        else
                        {
                            cooling.Kcoefficient = Calculator.CalcKcoeff((int)curva.Curv.C[1, 1, 1], curva.Curv.C[1, 2, 1]);
                        }
                    }
                    else
                    {
                        cooling.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
                    }
                    cooling.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
                    cooling.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
                    cooling.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
                    cooling.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
                    // Cooling uses the standard envelope plus the hidden low-temperature one from
                    // loadEnvelopes.
                    cooling.envelopes = loadEnvelopes(eCalcWhere.Cooling);
                }
                {// freeCooling
                    freeCooling.Capacity = ke.GeneralData.FreeCooling.Capacity;
                    freeCooling.FanPower = ke.GeneralData.FreeCooling.Power;
                    freeCooling.Air_temperature = FREECOOLING_AIR;
                    // Free cooling passes its reference water inlet as the water temperature of
                    // this mode.
                    freeCooling.WaterOut_temperature = FREECOOLING_WATER_IN;
                    // Free cooling reads curve columns 3 (single pump) and 4 (double pump) in the
                    // same way.
                    if (ke.Results.FreeCooling.Pumps.Count > 0)
                    {
                        if (doublePump)
                        {
                            freeCooling.Kcoefficient = Calculator.CalcKcoeff((int)curva.Curv.C[1, 1, 4], curva.Curv.C[1, 2, 4]);
                        }
                        else
                        {
                            freeCooling.Kcoefficient = Calculator.CalcKcoeff((int)curva.Curv.C[1, 1, 3], curva.Curv.C[1, 2, 3]);
                        }
                    }
                    else
                    {
                        freeCooling.Kcoefficient = ke.GeneralData.FreeCoolingExchanger.Kcoefficient;
                    }
                    freeCooling.coeff_capacity = loadPolyData(ePolyType.FreeCoolingCapacity_AirMode);
                    freeCooling.envelopes = loadEnvelopes(eCalcWhere.FreeCooling);
                }
                // The two null arguments leave any further modes undefined, so only cooling and
                // free cooling are calculated.
                AirToWater engine = new AirToWater(cooling, freeCooling, null, null, nominalVolt, unitVolt, ke.CalculationRule);
                engine.SkipStatusOnErrors = SkipStatusOnErrors;
                engine.Run(ke);
                {
                    // DCPXon reports whether the engine ended up using the low-temperature mode.
                    DCPXon = engine.IsDCPactive;
                    ke.Messages.AddRange(engine.Messages);
                }
                return;

            }// end block
        }

        /// <summary>
        /// Returns ten polynomial coefficients for the requested curve; cooling curves switch set
        /// on the air exchanger dry temperature, and any type without a case gives all zeros.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double[] NewPolyCoeff = new double[10];

            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                    {
                        // The test is strict: a dry temperature of exactly 20 uses the second set.
                        if (ke.Results.Cooling.AirExchanger.DryTemperature < 20)
                        {
                            NewPolyCoeff[0] = 1061.01353143689;
                            NewPolyCoeff[1] = 34.024781075886;
                            NewPolyCoeff[2] = -2.09345562373339;
                            NewPolyCoeff[3] = 0.219514570135429;
                            NewPolyCoeff[4] = -0.303060393075734;
                            NewPolyCoeff[5] = -0.253039115442334;
                            NewPolyCoeff[6] = -0.00761972242842215;
                            NewPolyCoeff[7] = 0.00217864121502723;
                            NewPolyCoeff[8] = 0.00763980920442822;
                            NewPolyCoeff[9] = 0.000967421870242996;
                        }
                        else
                        {
                            NewPolyCoeff[0] = 1055.25165055928;
                            NewPolyCoeff[1] = 34.6500089812006;
                            NewPolyCoeff[2] = -2.61871502866846;
                            NewPolyCoeff[3] = 0.182688104670116;
                            NewPolyCoeff[4] = -0.205083814122577;
                            NewPolyCoeff[5] = -0.167928798159569;
                            NewPolyCoeff[6] = -0.00499827779484549;
                            NewPolyCoeff[7] = 0.00201311025383869;
                            NewPolyCoeff[8] = -0.000456381408516226;
                            NewPolyCoeff[9] = 0.00100152137786369;
                        }
                        break;
                    }
                case ePolyType.CoolingAbsorbed:
                    {
                        if (ke.Results.Cooling.AirExchanger.DryTemperature < 20)
                        {
                            NewPolyCoeff[0] = 586.961395404719;
                            NewPolyCoeff[1] = 5.42765545636166;
                            NewPolyCoeff[2] = 3.22127754178848;
                            NewPolyCoeff[3] = 0.00176229675179131;
                            NewPolyCoeff[4] = 0.244664656430165;
                            NewPolyCoeff[5] = 0.188399063866055;
                            NewPolyCoeff[6] = 0.00503251807446021;
                            NewPolyCoeff[7] = 0.00203841196635404;
                            NewPolyCoeff[8] = -0.00149483599966001;
                            NewPolyCoeff[9] = 0.000625881662454498;
                        }
                        else
                        {
                            NewPolyCoeff[0] = 589.533439695523;
                            NewPolyCoeff[1] = 5.31130174685603;
                            NewPolyCoeff[2] = 3.35549488081573;
                            NewPolyCoeff[3] = -0.0361734652775097;
                            NewPolyCoeff[4] = 0.203939630825501;
                            NewPolyCoeff[5] = 0.165109383233372;
                            NewPolyCoeff[6] = 0.00766635607385143;
                            NewPolyCoeff[7] = 0.00501160538946056;
                            NewPolyCoeff[8] = -0.000352625669800037;
                            NewPolyCoeff[9] = -5.53049900632596e-05;
                        }
                        break;
                    }
                case ePolyType.FreeCoolingCapacity_AirMode:
                    {
                        NewPolyCoeff[0] = -0.891937103556104;
                        NewPolyCoeff[1] = 75.3533806103411;
                        NewPolyCoeff[2] = -75.6161637151739;
                        NewPolyCoeff[3] = 0.0924619087628341;
                        NewPolyCoeff[4] = -0.22366754846486;
                        NewPolyCoeff[5] = 0.0967731468760868;
                        NewPolyCoeff[6] = 0.000345973684173168;
                        NewPolyCoeff[7] = 0.000295677152512164;
                        NewPolyCoeff[8] = 0.00416197391037648;
                        NewPolyCoeff[9] = -0.00103706686687356;
                        break;
                    }
            }

            // Every coefficient is scaled down by 1000, so 1061.01353143689 becomes
            // 1.06101353143689.
            for (int i = 0; i <= 9; i++)
            {
                NewPolyCoeff[i] = NewPolyCoeff[i] / 1000;
            }

            return NewPolyCoeff;
        }

        /// <summary>
        /// Loads the pump list for the plumbing option, copies it for free cooling, adds pump
        /// currents to the electrical data and sets doublePump.
        /// </summary>
        private void loadPlumbingData()
        {
            // Plumbing "00" returns before pumps or doublePump are set and before the missing-pump
            // check runs.
            if (unitConfig.IsValue("plumbing", "00"))
                return;

            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("plumbing"), unitVolt);
            // A deep copy lets free-cooling pump results change without touching the cooling list.
            ke.Results.FreeCooling.Pumps = ke.Results.Cooling.Pumps.DeepCopy();
            foreach (pumpData p in ke.Results.Cooling.Pumps)
            {
                // FLA and LRA grow only when already positive: FLA 100 with two pumps of 5 A gives
                // 110, while a zero value stays zero.
                if (ke.GeneralData.Electrics.FLA > 0)
                    ke.GeneralData.Electrics.FLA += p.MaximumInputCurrent;

                if (ke.GeneralData.Electrics.LRA > 0)
                    ke.GeneralData.Electrics.LRA += p.MaximumInputCurrent;
            }

            string plCode = unitConfig.GetKey("plumbing");
            // Only these five plumbing codes count as double pump; any other code resets the flag
            // to false.
            if (plCode == "PB" || plCode == "PD" || plCode == "PF" || plCode == "PH" || plCode == "PK")
                doublePump = true;
            else
                doublePump = false;

            // A plumbing option that yields no pumps adds a PumpMissedMatch message that cannot be
            // cleared.
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        /// <summary>
        /// Builds polygons whose first value is the water temperature and second the air
        /// temperature, matching the order of the free-cooling points.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            List<Envelope> envelopes = new List<Envelope>();
            Envelope env;

            if (operationMode == eCalcWhere.FreeCooling)
            {
                env = new Envelope();
                // With the limits from Setup the corners are (-2.5, -20), (-2.5, -4.5), (25, 23)
                // and (25, -20).
                env.Add((float)FREECOOLING_WATER_IN_MIN, (float)FREECOOLING_AIR_MIN);
                env.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_WATER_IN_MIN - 2));
                env.Add((float)FREECOOLING_WATER_IN_MAX, (float)(FREECOOLING_AIR_MAX));
                env.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MIN);
                env.LocalizationTag = "std";
                env.Type = Envelope.EnvelopeType.Standard;
                envelopes.Add(env, eCalcWhere.FreeCooling);
            }
            else
            {
                // The air values run from -10 to 44, the same range as COOLING_AIR_MIN and
                // COOLING_AIR_MAX; above water 7 the air ceiling drops to 40 at water 15.
                env = new Envelope();
                env.Add((float)4, (float)-10);
                env.Add((float)4, (float)44);
                env.Add((float)7, (float)44);
                env.Add((float)15, (float)40);
                env.Add((float)15, (float)-10);
                env.LocalizationTag = "std";
                env.Type = Envelope.EnvelopeType.Standard;
                envelopes.Add(env, eCalcWhere.Cooling);

                // The hidden "dcp" rectangle covers water 4 to 15 with air -10 to 20 and is typed
                // LowTemperature.
                env = new Envelope();
                env.Add((float)4, (float)(-10));
                env.Add((float)4, (float)20);
                env.Add((float)15, (float)20);
                env.Add((float)15, (float)(-10));
                env.LocalizationTag = "dcp";
                env.Type = Envelope.EnvelopeType.LowTemperature;
                env.Hide = true;
                envelopes.Add(env, eCalcWhere.Cooling);
            }
            return envelopes;
        }
    }
}
