/*
 * Wraps one air-to-water heat pump model for the selection tool, turning a commercial code into a
 * filled unit data set with its cooling and heating working points. Init binds a configuration
 * engine and calls Setup for the temperature ranges and defaults, and GetUnitData then loads the
 * unit data once per commercial code and reruns the calculation when asked. The result is cached
 * in ke, and oldComCode records which code it belongs to. calcWorkingModes builds cooling and
 * heating inputs from ke and hands them to the calculation engine, then adds part-load results
 * unless the fast mode is set. The lookup and document methods read the same cached ke and
 * unitConfig.
 */
using Aldenex.Configurator;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using zentaVio;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;


namespace Selection.air_to_water
{
    class HMI_1805_HP : _Base
    {
        /// <summary>
        /// Commercial code whose data is cached in ke; an empty value forces GetUnitData to reload,
        /// and each failed load resets it to empty for that reason.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// Supply voltage for the configured power supply, 230 or 400, passed to the pump lookup
        /// and to the calculation engine together with nominalVolt.
        /// </summary>
        int unitVolt;
        int nominalVolt;
        Generic.eSelectionType selType;

        /// <summary>
        /// Builds its own configuration engine from the unit code, so isEngineLinked is false and
        /// later calls may write commercial codes into it; matches are bound only when checking.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            // The ".UE" suffix is stripped so table lookups made with unitCode use the base code;
            // the engine itself still gets the full code.
            unitCode = unit_code.Replace(".UE", "");

            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;

            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Adopts an engine owned by the caller; isEngineLinked is set so GetUnitData and
        /// GetEnvelopes never overwrite its commercial code, and the selection type is inferred
        /// from BindToMatches.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");

            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selecting;

            unitConfig = engine;

            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Sets the working ranges and defaults that GetUnitData and calcWorkingModes read, so both
        /// Init overloads must run it before any data is loaded.
        /// </summary>
        void Setup()
        {
            part_load = new partLoad();
            COOLING_AIR_MIN = 10; COOLING_AIR_MAX = 48; COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = 7; COOLING_WATER_OUT_MAX = 25; COOLING_WATER_OUT = 07;
            COOLING_WATER_DT_MIN = 3; COOLING_WATER_DT_MAX = 10; COOLING_WATER_DT = 05;

            HEATING_AIR_MIN = -25; HEATING_AIR_MAX = 35; HEATING_AIR = 07;
            HEATING_WATER_OUT_MIN = 25; HEATING_WATER_OUT_MAX = 60; HEATING_WATER_OUT = 45;
            HEATING_WATER_DT_MIN = 3; HEATING_WATER_DT_MAX = 10; HEATING_WATER_DT = 05;

            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;
        }

        /// <summary>
        /// Returns false when the code cannot be parsed, values fail to load, or calculation
        /// messages are present on the cached path; otherwise returns true unless ke holds error
        /// messages.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last successful load: the cached ke is reused instead of reparsing
            // the configuration and reloading tables.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // The cached data is merged through ClearAndCopyDataButKeepingPumps, and any
                    // messages it leaves in ke are handed to the caller as a failure before any
                    // calculation.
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
                // New code: unitDS becomes the cache and oldComCode is recorded before loading, so
                // each early return below clears oldComCode again.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                    unitConfig.CommercialCode = ke.CommercialCode;

                //SIZE
                ke.UnitSize = unitConfig.GetKey("size");
                // A parsing error on the size key means the commercial code is invalid, so nothing
                // further is loaded.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) { oldComCode = string.Empty; return false; }

                //DATI GENERALI
                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                //VOLTAGE
                unitVolt = 230;
                // Both voltages default to 230 and change to 400 only when the power_supply key
                // has the value "T".
                nominalVolt = 230;
                if (unitConfig.IsValue("power_supply", "T"))
                {
                    unitVolt = 400;
                    nominalVolt = 400;
                }
                if (!ke.LoadValues(unitConfig.GetKey("power_supply"), "", "", "", "", "", unitConfig.GetKey("power_supply"), "", "", "")) { oldComCode = string.Empty; return false; }

                //REFERENCES
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Reference inlet temperatures are derived from outlet and step: cooling 7 + 5
                // gives 12 in and 7 out, heating 45 - 5 gives 40 in and 45 out, with a heating wet
                // bulb of 7 - 1 = 6.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                //DRAWING
                ke.GeneralData.Dimensions.DrawingName = string.Format("FrontFans_One{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                //DATI POMPE RECUPERATI DA APPOSITO DATABASE
                loadPlumbingData();
            }

            // With CalculateToo false, only static data is loaded or reused and no working point
            // is calculated.
            if (CalculateToo)
                calcWorkingModes();

            // Working weight is the empty weight plus the exchanger water content, truncated to
            // int, and is only set when both are positive.
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0)
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content;

            unitDS = ke;

            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Builds one input block per mode from the catalogue data in ke and the defaults from
        /// Setup, runs the calculation engine on ke, and then refines part-load rows unless the
        /// fast mode is on.
        /// </summary>
        private void calcWorkingModes()
        {
            Aldenex.ChillerSelector.AirToWater calcEngine;

            AirToWater.UnitInfo cooling_info = new AirToWater.UnitInfo();
            AirToWater.UnitInfo heating_info = new AirToWater.UnitInfo();

            //DATI RAFFREDDAMENTO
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
            cooling_info.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            cooling_info.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            cooling_info.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            // When the cooling request is exactly air at the default, water out 18, step 5 and no
            // glycol, the nominal capacity, power and current come from the floor diagram instead
            // of catalogue data. The diagram values are read as capacity, power and current at
            // indices 0, 1 and 2, and the outlet is set to 18 to match.
            if (ke.Results.Cooling.AirExchanger.DryTemperature == COOLING_AIR && ke.Results.Cooling.WaterExchanger.OutletTemperature == 18 && ke.Results.Cooling.WaterExchanger.ThermalStep == 5 && ke.Results.Cooling.WaterExchanger.Glycol == 0)
            {
                double[] output = GetFloorData(OperatingMode.Cooling);
                cooling_info.Capacity = (int)output[0];
                cooling_info.Power = (int)output[1];
                cooling_info.Current = output[2];
                cooling_info.WaterOut_temperature = 18;
            }

            //DATI RISCALDAMENTO
            heating_info.Capacity = ke.GeneralData.Heating.Capacity;
            heating_info.Power = ke.GeneralData.Heating.Power;
            heating_info.Current = ke.GeneralData.Heating.Current;
            heating_info.Air_temperature = HEATING_AIR;
            heating_info.WaterOut_temperature = HEATING_WATER_OUT;
            heating_info.DT = HEATING_WATER_DT;
            heating_info.DT_min = HEATING_WATER_DT_MIN;
            heating_info.DT_max = HEATING_WATER_DT_MAX;
            heating_info.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            heating_info.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            heating_info.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            heating_info.coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity);
            heating_info.coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed);
            heating_info.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);

            // Same substitution for heating: with air at the default, water out 35, step 5 and no
            // glycol, diagram values replace the catalogue nominal point and the outlet becomes
            // 35.
            if (ke.Results.Heating.AirExchanger.DryTemperature == HEATING_AIR && ke.Results.Heating.WaterExchanger.OutletTemperature == 35 && ke.Results.Heating.WaterExchanger.ThermalStep == 5 && ke.Results.Heating.WaterExchanger.Glycol == 0)
            {
                double[] output = GetFloorData(OperatingMode.Heating);
                heating_info.Capacity = (int)output[0];
                heating_info.Power = (int)output[1];
                heating_info.Current = output[2];
                heating_info.WaterOut_temperature = 35;
            }

            //CALCOLO FUNZIONAMENTO
            calcEngine = new Aldenex.ChillerSelector.AirToWater(cooling_info, null, heating_info, null, nominalVolt, unitVolt, ke.CalculationRule);
            calcEngine.SkipStatusOnErrors = SkipStatusOnErrors;
            calcEngine.Run(ke);
            // Records whether the engine turned the DCP function on, as reported after Run.
            DCPXon = calcEngine.IsDCPactive;

            //Up messages from calculation engine
            ke.Messages.AddRange(calcEngine.Messages);

            // Fast mode stops here, leaving part-load rows as the engine produced them.
            if (CalculationMode == SelectionCalculationMode.Fast)
                return;

            //NOTA:Ulteriori calcoli per determinare i dati effettivi di funzionamento in mancanza di condizioni nominali e per calcolare i dati in part-load
            string partLoadCode = "ANKI_1603_HP";
            string partLoadSize = unitConfig.GetKey("size");
            string fan_speed = "H";
            string partLoadVersion = "";

            // Sizes are mapped onto that model's sizes: for example "060" becomes "020" and "140"
            // becomes "045"; any size not listed keeps its own value.
            switch (unitConfig.GetKey("size"))
            {
                case "040":
                case "060":
                case "080":
                    partLoadSize = "020";
                    break;
                case "100":
                    partLoadSize = "040";
                    break;
                case "120":
                case "140":    
                    partLoadSize = "045";
                    break;
                case "160":
                    partLoadSize = "070";
                    break;
            }

            //CALCOLO PARZIALIZZAZIONE RAFFREDDAMENTO
            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first row with no water step gets the full-load water flow before the
                // part-load calculation.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;

                // The pump list is passed as a DeepCopy, not the list held in the results.
                part_load.Calculate(partLoadCode, partLoadSize, fan_speed, partLoadVersion, ke.Results.Cooling.PartLoadData, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, 1.0, ke.Results.Cooling.Pumps.DeepCopy<List<pumpData>>(), partLoad.OperatingMode.Cooling, Calculator.CalculationRules.none);

                // A first row at 100 % load is overwritten with the full-load results, so it
                // agrees exactly with the main cooling figures; its EER comes from COP().
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            //CALCOLO PARZIALIZZAZIONE RISCALDAMENTO
            if (ke.Results.Heating.PartLoadData.Count > 0 && ke.Results.Heating.Status)
            {
                if (ke.Results.Heating.PartLoadData[0].WaterDT == 0)
                    ke.Results.Heating.PartLoadData[0].WaterFlow = ke.Results.Heating.WaterExchanger.Flow;

                part_load.Calculate(partLoadCode, partLoadSize, fan_speed, partLoadVersion, ke.Results.Heating.PartLoadData, ke.GeneralData.Heating.Capacity, ke.GeneralData.Heating.Power , HEATING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, 1.0, ke.Results.Heating.Pumps.DeepCopy<List<pumpData>>(), partLoad.OperatingMode.Heating, Calculator.CalculationRules.none);

                if (ke.Results.Heating.PartLoadData[0].Load == 100)
                {
                    ke.Results.Heating.PartLoadData[0].Capacity = ke.Results.Heating.Capacity;
                    ke.Results.Heating.PartLoadData[0].Power = ke.Results.Heating.Power;
                    ke.Results.Heating.PartLoadData[0].EER = ke.Results.Heating.COP();
                }
            }
        }

        /// <summary>
        /// Picks the requested air temperature for the mode of the polynomial; an enum value
        /// outside the four listed cases leaves it at NaN.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double airTemperature = double.NaN;

            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    airTemperature = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case Generic.ePolyType.HeatingCapacity:
                case Generic.ePolyType.HeatingAbsorbed:
                    airTemperature = ke.Results.Heating.AirExchanger.DryTemperature;
                    break;
            }

            // The "§" character is removed from the power supply key before the lookup, and fan
            // speed is fixed at "H".
            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), "H", unitConfig.GetKey("power_supply").Replace("§", ""), unitType, 0, airTemperature);
        }

        /// <summary>
        /// Loads the pump list for this unit and voltage, so it relies on unitVolt being set first,
        /// as GetUnitData does.
        /// </summary>
        private void loadPlumbingData()
        {
            //Qui si estraggono i dati delle pompe dalla tabella...
            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, null, null, null, null, unitVolt);
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy<List<pumpData>>(); //AS known HMI use same pump for cooling & heating operation
            
            // With no pumps found, a non-clearable PumpMissedMatch message is added, which stays
            // in ke for the final error check.
            if (!ke.Results.hasPumps())
                ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
        }

        public override bool CanPartload()
        { return false; }

        /// <summary>
        /// Restituisce gli inviluppi di funzionamento...
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            // Envelopes depend only on unit code, size and mode; the version argument is empty.
            return Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), "", operationMode, Generic.eCalcWhere.None);
        }

        private double[] GetFloorData(OperatingMode mode)
        {
            // Looks up the diagram by unit, size and power supply, with the mode passed as its
            // integer value in text form.
            return Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("power_supply"), "80", ((int)mode).ToString()); //FloorColor = 80
        }

        /// <summary>
        /// An unlinked engine takes the requested code first, so its comparison always matches and
        /// the local envelopes are returned. A linked engine configured for another code falls back
        /// to the base implementation.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;

            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode);
            else
                return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Restituisce lista unità disponibili
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            // Returns an empty list unless both "air_heatpump" and "version-standard" are among
            // the searched keys and the range lookup finds rows.
            List<Tuple<string, string>> retList = new List<Tuple<string, string>>();
            DataTable machines;
            Tuple<int, int> cooling_capacity = new Tuple<int, int>(0, 0); //FROM - TO
            Tuple<int, int> heating_capacity = new Tuple<int, int>(0, 0); //FROM - TO

            if (!searchedKeys.Contains("air_heatpump")) return retList;
            if (!searchedKeys.Contains("version-standard")) return retList;

            // A requested capacity sets the range to the asked value times (1 - tolerance/100) up
            // to times (1 + tolerance/100); otherwise the range stays (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                cooling_capacity = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)), referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)));

            if (referenceDS.Results.Heating.Capacity_Asked > 0)
                heating_capacity = new Tuple<int, int>(referenceDS.Results.Heating.Capacity_Asked * (1 - (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)), referenceDS.Results.Heating.Capacity_Asked * (1 + (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)));

            machines = Generic.FindUnitRange(unitCode, null, cooling_capacity, heating_capacity);
            if (machines == null || machines.Rows.Count == 0) return retList;

            // pescaggio unità
            string currentComCode = unitConfig.CommercialCode;
            // Each row yields one unit code and commercial code pair, built by forcing that row's
            // size into the configuration.
            foreach (DataRow row in machines.Rows)
            {
                // Forcing the size changes the shared configuration, so after this loop it is set
                // back to its previous commercial code.
                unitConfig.ForceKey("size", row["Size"].ToString());
                retList.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.CommercialCode));
            }
            unitConfig.CommercialCode = currentComCode;

            return retList;
        }

        public override bool hasFanSpeedControl()
        {
            return true;
        }

        #region DOCUMENT

        /// <summary>
        /// Genera elementi del relazionestesso di calcolo
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null until a unit has been loaded, since every value below comes from ke and
            // unitConfig.
            if (ke == null || unitConfig == null) return null;

            // Passes the cooling and heating results, circuit and compressor counts, water
            // connections, cooling pump count, hydro kit expansion and tank data, and the
            // unit-system converter to the shared document builder.
            return Generic.GetTechnicalDocument(language,
                                            unitConfig,
                                            "model",
                                            false,
                                            false,
                                            false,
                                            //cooling
                                            ke.Results.Cooling.Capacity,
                                            ke.Results.Cooling.AirExchanger.DryTemperature,
                                            ke.Results.Cooling.WaterExchanger.InletTemperature,
                                            ke.Results.Cooling.WaterExchanger.OutletTemperature,
                                            //heating
                                            ke.Results.Heating.Capacity,
                                            ke.Results.Heating.AirExchanger.DryTemperature,
                                            ke.Results.Heating.AirExchanger.WetTemperature,
                                            ke.Results.Heating.WaterExchanger.InletTemperature,
                                            ke.Results.Heating.WaterExchanger.OutletTemperature,
                                            //refrigeration
                                            ke.GeneralData.CoolingCircuit.CircuitNumber,
                                            ke.GeneralData.CoolingCircuit.CompressorNumber,
                                            ke.GeneralData.Cooling.AirExchanger.Number,
                                            //hydraulic
                                            ke.GeneralData.WaterExchanger.Connections(),
                                            (string)null,
                                            ke.Results.Cooling.Pumps.Count,
                                            //hydro kit
                                            ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                                            ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                                            ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                                            ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                                            mSystem_converter);
        }

        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<PageDocument.Document.baseElement> retList = new List<PageDocument.Document.baseElement>();

            if (ke == null) return retList;

            return retList;
        }
        #endregion
    }
}
