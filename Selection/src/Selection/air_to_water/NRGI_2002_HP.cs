/*
 * Selects and rates one family of reversible air-to-water heat pumps: it sets temperature limits,
 * loads catalogue data for a commercial code, and runs the full-load and part-load calculations.
 * Init must be called first; it stores the configuration engine and calls Setup, which fixes the
 * defaults and limits that every later method reads. GetUnitData loads the data for a code once,
 * caches it by commercial code and loads the pumps. When asked, it calls calcWorkingModes, which
 * passes cooling, heating and recovery inputs to an AirToWater run and then to the part-load
 * routines. The other overrides use the same engine to search units, bound input controls and
 * build documents and notes.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using PageDocument;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static Aldenex.ChillerSelector.AirToWater;

namespace Selection.air_to_water
{
    /// <summary>
    /// Unit class for one model family. It uses the base-class fields unitCode, unitConfig,
    /// isEngineLinked and ke, which must be set by one of the Init overloads before any other
    /// override is called.
    /// </summary>
    class NRGI_2002_HP : _Base
    {
        /// <summary>
        /// Commercial code whose data is loaded in ke. GetUnitData compares against it to skip a
        /// reload, and it stays empty after a failed load, so the next call loads again.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// Supply voltage given to the pump lookup and to AirToWater. It is set to 400 each time
        /// GetUnitData loads a new code.
        /// </summary>
        private int unitVolt;
        /// <summary>
        /// Nominal voltage passed to AirToWater next to unitVolt. It is also set to 400 on each
        /// load.
        /// </summary>
        private int nominalVolt;
        /// <summary>
        /// Chosen in Init. Only in Checking mode do the Update* methods narrow their bounds to the
        /// unit's envelopes.
        /// </summary>
        private zentaVio.Generic.eSelectionType selType;

        /// <summary>
        /// Pompe di riserva presenti nel modello
        /// </summary>
        private int standby_pumps;

        /// <summary>
        /// Builds a private configuration engine from the full unit code while unitCode keeps the
        /// code without ".UE". The engine binds to matches only in Checking mode, and
        /// isEngineLinked is false, so later calls push each commercial code into the engine
        /// themselves.
        /// </summary>
        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == zentaVio.Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Uses a caller-owned engine and sets isEngineLinked, so the other methods never overwrite
        /// its commercial code. The selection type is rebuilt by casting BindToMatches to the
        /// enum's integer value 1 or 0.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = (zentaVio.Generic.eSelectionType)(engine.BindToMatches ? 1 : 0);
            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Sets the working limits and defaults that GetUnitData, calcWorkingModes and the Update*
        /// methods read. It also creates the part-load helper. It must run before any calculation,
        /// which is why both Init overloads end with it.
        /// </summary>
        private void Setup()
        {
            part_load = new partLoad();

            //Limiti Raffrescamento
            COOLING_AIR_MIN = -10;
            // The cooling default is 35 °C air. Inputs outside -10..49 are reset to it by
            // UpdateCoolTBS, unless the envelopes give other bounds in Checking mode.
            COOLING_AIR_MAX = 49;
            COOLING_AIR = 35;

            COOLING_WATER_OUT_MIN = -10;
            COOLING_WATER_OUT_MAX = 20;
            // Cooling water values are outlet temperatures, and the inlet is outlet plus DT. With
            // these defaults, 7 + 5 gives 12 °C in and 7 °C out.
            COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;

            //Limiti Riscaldamento
            HEATING_AIR_MIN = -15;
            HEATING_AIR_MAX = 42;
            HEATING_AIR = 7;

            // The heating water outlet can be 25..60 °C, and the inlet is outlet minus DT. With
            // the defaults, 45 - 5 gives 40 °C in.
            HEATING_WATER_OUT_MIN = 25;
            HEATING_WATER_OUT_MAX = 60;
            HEATING_WATER_OUT = 45;
            HEATING_WATER_DT_MIN = 3;
            HEATING_WATER_DT_MAX = 10;
            HEATING_WATER_DT = 5;

            // These recovery limits feed the recovery UnitInfo in calcWorkingModes, but only when
            // recovery is requested.
            RECOVERY_WATER_OUT_MIN = 35;
            RECOVERY_WATER_OUT_MAX = 65;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            // Declares the unit as air-condensed, cooling-and-heating and gas-reversible for the
            // shared calculation code.
            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;
        }

        /// <summary>
        /// Fills unitDS with the data and results for its commercial code and returns false on a
        /// parse error, a failed load or any error message. When the code equals oldComCode, the
        /// loaded data is reused; otherwise it is loaded again. With CalculateToo false, the data
        /// is loaded but no working mode is calculated.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            if (oldComCode == unitDS.CommercialCode)
            {
                // The cached path still pushes the code into an unlinked engine, because other
                // methods may have set the engine to a different code since the last load.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Copies the cached data into unitDS again without losing its pump selection.
                    // Messages already held by ke stop the calculation before any rerun.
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
                // From here on, ke is the caller's data set. oldComCode is cleared first so that
                // an early return below leaves no cached code behind.
                ke = unitDS;
                oldComCode = string.Empty;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                ke.UnitSize = unitConfig.GetKey("size");
                // A commercial code the engine cannot parse stops the load before any data is
                // cleared or read.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return false;
                }

                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                unitVolt = 400;
                nominalVolt = 400;

                // Loads the catalogue values from keys built out of the version, fan group,
                // plumbing and heat recovery options. The recovery key stays empty when
                // heat_recovery has the "°" value. If loading fails, oldComCode stays empty.
                if (!ke.LoadValues(
                    unitConfig.GetKey("version"),
                    zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                    zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                    !unitConfig.IsValue("heat_recovery", "°") ? zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")) : string.Empty,
                    unitConfig.GetKey("heat_recovery"),
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"),
                    string.Empty
                    )) return false;
                // The code is cached only after a successful load, so a repeated call with the
                // same code takes the fast path above.
                oldComCode = unitDS.CommercialCode;

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                // The heating reference wet bulb is one degree below dry bulb, so the 7 °C default
                // gives 6 °C.
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // Sizes from 382 up get the inline-fan drawing and smaller sizes get the
                // recessed-fan one. Either name gains "_SP" when the technical space is not empty.
                if (unitConfig.IsSizeEqualToOrGreaterThan("382"))
                {
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_InlineFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else
                {
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_RecessedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }

                //Aggiorno i dati delle pompe
                loadPlumbingData();
            }
            // This runs on both the cached and the fresh path. A failure in the recovery check
            // returns before unitDS is replaced by ke.
            if (CalculateToo)
            {
                // With heat recovery option "D", a recovery water inlet below 35 °C is rejected
                // with a message; otherwise a note asks to check the inlet temperature.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                    {
                        unitDS.Messages.Add(new zentaVio.Generic.CalculationMessage() { where = zentaVio.Generic.eCalcWhere.Recovery, message = zentaVio.Generic.eCalcMessages.TooLowInletTemp_Recovery });
                        return false;
                    }
                    ke.Results.Recovery.Messages.Add(new Tuple<zentaVio.Generic.ResourceManagers, string>(zentaVio.Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                }

                calcWorkingModes();
            }

            // The result is handed back through the ref parameter. The return value is false when
            // any message in ke counts as an error.
            unitDS = ke;

            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the model key and the version key that are used to find polynomials and
        /// part-load data. Without Init it returns an empty pair. For an unlinked engine, it first
        /// switches the engine to commercialCode, and a parse error also gives the empty pair.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
            {
                return Tuple.Create(string.Empty, string.Empty);
            }

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }

            string fullCommercialCode = unitConfig.GetKey("model");
            string version = unitConfig.GetKey("version");

            return Tuple.Create(fullCommercialCode, version);
        }

        /// <summary>
        /// Corrects three input controls for the given code. The list must hold them in this order:
        /// cooling air dry bulb, cooling water outlet and heating water outlet, so it needs at
        /// least three items.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }

            //Temperatura di bulbo secco dell'aria esterna in raffrescamento
            UpdateCoolTBS(ctrls[0]);

            //Temperatura dell'acqua uscita dall'evaporatore in raffrescamento
            UpdateCoolTWout(ctrls[1]);

            //Temperatura dell'acqua uscita dal condensatore in riscaldamento
            UpdateHeatTWout(ctrls[2]);
        }

        /// <summary>
        /// Gives this unit's envelopes when the engine now holds commercialCode. A linked engine
        /// holding another code falls back to the base implementation.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, zentaVio.Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }

            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Lists the sizes and versions that match the searched keys and the requested capacities.
        /// Each result pairs the engine's unit code with the unit name followed by the joined
        /// option values.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            var retUnits = new List<Tuple<string, string>>();
            DataTable dt;
            var versions = new List<string>();
            Tuple<int, int> cooling_range = new Tuple<int, int>(0, 0);
            Tuple<int, int> heating_range = new Tuple<int, int>(0, 0);

            // Only a search that includes "air_heatpump" can match. The version keys then map to
            // the internal versions "A" and "E", and a search naming neither returns an empty
            // list.
            if (!searchedKeys.Contains("air_heatpump"))
            {
                return retUnits;
            }

            //Controllo che sia present  la versione ad alta efficienza
            if (searchedKeys.Contains("version-highefficiency"))
            {
                versions.Add("A");
            }
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                versions.Add("E");
            }

            //Se non compatibile esco
            if (versions.Count == 0)
            {
                return retUnits;
            }

            //Aggiorno le variabili in modo da cercare le unità compatibili.
            for (int i = 0; i < versions.Count; i++)
            {
                versions[i] = zentaVio.Generic.BuildDbVersion(versions[i]);
            }

            // The capacity window is the asked capacity plus or minus its percentage tolerance,
            // cut to int. For example, 100 kW with 10 % gives (90, 110). A range left at (0, 0)
            // means no capacity was asked for that mode.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                cooling_range = new Tuple<int, int>((int)(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)),
                                            (int)(referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)));
            }
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
            {
                heating_range = new Tuple<int, int>((int)(referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0)),
                                            (int)(referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0)));
            }

            dt = zentaVio.Generic.FindUnitRange(unitCode, versions.ToArray(), cooling_range, heating_range);
            if (dt == null || dt.Rows.Count == 0)
            {
                return retUnits;
            }

            // The current options are reused as a template. Each row overwrites only the size at
            // index 0 and the version, so all other options carry over, and only combinations that
            // pass CheckConfiguration are returned.
            var new_options = unitConfig.GetChosenOptions();

            foreach (DataRow row in dt.Rows)
            {
                //aggiorno taglia e versione
                new_options[0] = row["Size"].ToString();
                new_options[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();

                if (unitConfig.CheckConfiguration(new_options))
                {
                    retUnits.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", new_options.ToArray())));
                }
            }

            return retUnits;
        }

        /// <summary>
        /// Always reports fan speed control for this family.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            return true;
        }

        /// <summary>
        /// Builds the technical data paragraphs from the last calculated results and returns null
        /// when nothing is loaded.
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null)
            {
                return null;
            }

            // The pump count passed on is the running pumps plus standby_pumps. The plumbing key
            // is left out when plumbing is "00".
            return zentaVio.Generic.GetTechnicalDocument(
                language,
                unitConfig,
                "model", //Key taglie
                false,   //Dry Coolers
                false,   //Super_Low_Temp
                false,   //High_Temp
                ke.Results.Cooling.Capacity, //cooling_capacity
                ke.Results.Cooling.AirExchanger.DryTemperature, //cooling_dbtz
                ke.Results.Cooling.WaterExchanger.InletTemperature, //cooling_t1
                ke.Results.Cooling.WaterExchanger.OutletTemperature, //cooling_t2
                ke.Results.Heating.Capacity, //heating_capacity
                ke.Results.Heating.AirExchanger.DryTemperature, //heating_dbtz
                ke.Results.Heating.AirExchanger.WetTemperature, //heating_wbtz
                ke.Results.Heating.WaterExchanger.InletTemperature, //heating_t1
                ke.Results.Heating.WaterExchanger.OutletTemperature, //heating_t2
                ke.GeneralData.CoolingCircuit.CircuitNumber, //circuits
                ke.GeneralData.CoolingCircuit.CompressorNumber, //m_comp
                ke.GeneralData.Cooling.AirExchanger.Number, //m_fan
                ke.GeneralData.WaterExchanger.Connections(), //connection
                unitConfig.IsValue("plumbing", "00") ? null : "plumbing", //Inserire una chiave se si vuole evitare di inserire le pompe nella correzione delle fisical data
                ke.Results.Cooling.Pumps.Count + standby_pumps, //num_pumps
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, //num_exptank
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, //exptank_vol
                ke.GeneralData.WaterExchanger.HydroKit.TankNumber, //num_storagetank
                ke.GeneralData.WaterExchanger.HydroKit.TankCapacity, //storagetank_vol
                mSystem_converter
                );
        }

        /// <summary>
        /// Returns only warning notes, and only when warningOnly is set; otherwise the list is
        /// empty.
        /// </summary>
        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var ret = new List<PageDocument.Document.baseElement>();

            if (ke == null)
            {
                return ret;
            }

            if (warningOnly)
            {
                // Warns when recovery option "D" is fitted but calcWorkingModes cleared the
                // recovery request.
                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                {
                    ret.Add(new PageDocument.Document.FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
                }

                // Cooling with outdoor air below -10 °C adds the note for the "XLA" accessory.
                if (ke.Results.Cooling.AirExchanger.DryTemperature < -10)
                {
                    ret.Add(new PageDocument.Document.FormattedText(string.Format(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
                }
            }

            return ret;
        }

        #region Upate controls
        /// <summary>
        /// Checks the cooling air dry-bulb control. In Checking mode the bounds come from the Y
        /// range over all cooling envelopes; otherwise they are the Setup limits. A value outside
        /// them, compared after rounding to five decimals, is reset to the 35 °C default, and the
        /// control's bounds are then updated.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox)
        {
            double min = COOLING_AIR_MIN;
            double max = COOLING_AIR_MAX;
            double value = COOLING_AIR;

            double toCheck = Math.Round(tbox.value, 5);

            if (selType == zentaVio.Generic.eSelectionType.Checking)
            {
                var envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);
                min = envelopes.Min(envelope => envelope.MinY());
                max = envelopes.Max(envelope => envelope.MaxY());
            }

            if (toCheck < min || toCheck > max)
            {
                tbox.value = value;
            }

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Uses the X range of the cooling envelopes for the water outlet. In Checking mode the 7
        /// °C default is lowered to the envelope maximum when that maximum is below it, for example
        /// to 5 when the maximum is 5, so a reset value always stays within the bounds.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            double min = COOLING_WATER_OUT_MIN;
            double max = COOLING_WATER_OUT_MAX;
            double value = COOLING_WATER_OUT;

            double toCheck = Math.Round(tbox.value, 5);

            if (selType == zentaVio.Generic.eSelectionType.Checking)
            {
                var envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);
                min = envelopes.Min(envelope => envelope.MinX());
                max = envelopes.Max(envelope => envelope.MaxX());

                if (value > max) value = max;
            }

            if (toCheck < min || toCheck > max)
            {
                tbox.value = value;
            }

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Same check for the heating water outlet, using the Y range of the heating envelopes.
        /// Here the 45 °C default is not lowered to the bounds.
        /// </summary>
        private void UpdateHeatTWout(control_item tbox)
        {
            double min = HEATING_WATER_OUT_MIN;
            double max = HEATING_WATER_OUT_MAX;
            double value = HEATING_WATER_OUT;

            double toCheck = Math.Round(tbox.value, 5);

            if (selType == zentaVio.Generic.eSelectionType.Checking)
            {
                var envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Heating);
                min = envelopes.Min(envelope => envelope.MinY());
                max = envelopes.Max(envelope => envelope.MaxY());
            }

            if (toCheck < min || toCheck > max)
            {
                tbox.value = value;
            }

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }
        #endregion

        #region Metodi di calcolo
        /// <summary>
        /// Builds the cooling, heating and recovery inputs, runs AirToWater on ke and, unless part
        /// load is turned off, adds the part-load points and the cooling IPLV. It is called from
        /// GetUnitData only after the data and pumps are loaded.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater to;
            UnitInfo cool = new UnitInfo();
            UnitInfo heat = new UnitInfo();
            UnitInfo recv = new UnitInfo();

            cool.Capacity = ke.GeneralData.Cooling.Capacity;
            cool.Power = ke.GeneralData.Cooling.Power;
            cool.Current = ke.GeneralData.Cooling.Current;
            cool.Air_temperature = COOLING_AIR;
            cool.WaterOut_temperature = COOLING_WATER_OUT;
            cool.DT = COOLING_WATER_DT;
            cool.DT_min = COOLING_WATER_DT_MIN;
            cool.DT_max = COOLING_WATER_DT_MAX;
            // Heating uses the second water-exchanger coefficient, Kcoefficient2, while cooling
            // uses Kcoefficient. The same pair recurs in the part-load calls below.
            cool.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            cool.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            cool.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            cool.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.CoolingCapacity);
            cool.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.CoolingAbsorbed);
            cool.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);

            heat.Capacity = ke.GeneralData.Heating.Capacity;
            heat.Power = ke.GeneralData.Heating.Power;
            heat.Current = ke.GeneralData.Heating.Current;
            heat.Air_temperature = HEATING_AIR;
            heat.WaterOut_temperature = HEATING_WATER_OUT;
            heat.DT = HEATING_WATER_DT;
            heat.DT_min = HEATING_WATER_DT_MIN;
            heat.DT_max = HEATING_WATER_DT_MAX;
            heat.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient2;
            heat.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            heat.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            heat.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.HeatingCapacity);
            heat.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.HeatingAbsorbed);
            heat.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Heating);

            //analisi dei modi di funzionamento in cui mi trovo
            if (unitConfig.IsValue("plumbing", "09"))
            {
                double[] valuesForPWP = zentaVio.Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, "20", "0"); //first value is power, second current
                cool.Power += ((int)valuesForPWP[0]);
                cool.Current += valuesForPWP[1];
                heat.Power += ((int)valuesForPWP[0]);
                heat.Current += valuesForPWP[1];
            }

            //se la richiesta è presente o il recupero totale non è nelle corde si procede
            if (ke.Results.Recovery.ToDo)
            {
                recv.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.PartialRecoveryCapacity);
                recv.Capacity = ke.GeneralData.Recovery.Capacity;
                recv.Power = ke.GeneralData.Recovery.Power;
                recv.WaterOut_temperature = RECOVERY_WATER_OUT;
                recv.DT = RECOVERY_WATER_DT;
                recv.DT_min = RECOVERY_WATER_DT_MIN;
                recv.DT_max = RECOVERY_WATER_DT_MAX;
                recv.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recv.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recv.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;

                // The recovery request survives only when cooling air is at least 20 °C. At 18 °C
                // it is cleared, and GetNotes then reports the missing recovery capacity.
                ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
            }

            // The cooling, heating and recovery inputs go to AirToWater, with null in the second
            // input slot. Its messages are appended to ke, and the DCP flag it computes is stored
            // in DCPXon.
            to = new AirToWater(cool, null, heat, recv, nominalVolt, unitVolt, ke.CalculationRule);
            to.SkipStatusOnErrors = SkipStatusOnErrors;
            to.Run(ke);
            DCPXon = to.IsDCPactive;
            ke.Messages.AddRange(to.Messages);

            if (CalculationMode == SelectionCalculationMode.PartLoadOff)
            {
                return;
            }

            var pl_key_cool = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            var pl_key_heat = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);

            //Calcolo Dati di caricamento parziale
            if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), pl_key_cool.Item1, pl_key_cool.Item2, partLoad.OperatingMode.Cooling))
            {
                // The energy analysis runs only for a mode whose full-load result succeeded and
                // for which part-load data exists for these keys.
                to.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, pl_key_cool.Item1, pl_key_cool.Item2, COOLING_WATER_DT, 1.0, double.NaN);
            }
            if (ke.Results.Heating.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), pl_key_heat.Item1, pl_key_heat.Item2, partLoad.OperatingMode.Heating))
            {
                to.Calculate_Heating_EnergyAnalysis(ref ke, unitCode, pl_key_heat.Item1, pl_key_heat.Item2, HEATING_WATER_DT, 1.0, partLoad.OperatingMode.Heating);
            }

            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first part-load point with no water DT takes the water flow of the full-load
                // result.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                {
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
                }

                part_load.Calculate(
                    unitCode,
                    unitConfig.GetKey("size"),
                    pl_key_cool.Item1, pl_key_cool.Item2,
                    ke.Results.Cooling.PartLoadData,
                    ke.GeneralData.Cooling.Capacity,
                    ke.GeneralData.Cooling.Power,
                    COOLING_WATER_DT,
                    ke.GeneralData.WaterExchanger.Kcoefficient,
                    1.0,
                    ke.Results.Cooling.Pumps.DeepCopy(),
                    partLoad.OperatingMode.Cooling,
                    ke.CalculationRule
                );

                // A 100 % point is overwritten with the full-load capacity, power and COP, so it
                // matches the main result exactly.
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }
            if (ke.Results.Heating.PartLoadData.Count > 0 && ke.Results.Heating.Status)
            {
                if (ke.Results.Heating.PartLoadData[0].WaterDT == 0)
                {
                    ke.Results.Heating.PartLoadData[0].WaterFlow = ke.Results.Heating.WaterExchanger.Flow;
                }

                part_load.Calculate(
                    unitCode,
                    unitConfig.GetKey("size"),
                    pl_key_heat.Item1, pl_key_heat.Item2,
                    ke.Results.Heating.PartLoadData,
                    ke.GeneralData.Heating.Capacity,
                    ke.GeneralData.Heating.Power,
                    HEATING_WATER_DT,
                    ke.GeneralData.WaterExchanger.Kcoefficient2,
                    1.0,
                    ke.Results.Heating.Pumps.DeepCopy(),
                    partLoad.OperatingMode.Heating,
                    ke.CalculationRule
                );

                if (ke.Results.Heating.PartLoadData[0].Load == 100)
                {
                    ke.Results.Heating.PartLoadData[0].Capacity = ke.Results.Heating.Capacity;
                    ke.Results.Heating.PartLoadData[0].Power = ke.Results.Heating.Power;
                    ke.Results.Heating.PartLoadData[0].EER = ke.Results.Heating.COP();
                }
            }

            // IPLV is always computed from the cooling data and the cooling keys, using the rule
            // constant named for 50 Hz.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(
                unitCode,
                unitConfig.GetKey("size"),
                pl_key_cool.Item1,
                pl_key_cool.Item2,
                ke.GeneralData.Cooling.Capacity,
                ke.GeneralData.Cooling.Power,
                COOLING_WATER_DT,
                ke.GeneralData.WaterExchanger.Kcoefficient,
                ke.Results.Cooling.Pumps.DeepCopy(),
                zentaVio.Generic.AHRI_RULE_FOR_50HZ //Condizioni BPHL+BPHE
                );
        }

        #region Metodi per il loader dei polinomi
        /// <summary>
        /// Loads one set of polynomial coefficients at the current air dry bulb. Heating types read
        /// the heating air temperature, cooling and partial recovery read the cooling one, and any
        /// other type passes NaN.
        /// </summary>
        private double[] loadPolyData(zentaVio.Generic.ePolyType unitType)
        {
            var keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            double dryTemp;
            switch (unitType)
            {
                case zentaVio.Generic.ePolyType.CoolingCapacity:
                case zentaVio.Generic.ePolyType.CoolingAbsorbed:
                    dryTemp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case zentaVio.Generic.ePolyType.HeatingCapacity:
                case zentaVio.Generic.ePolyType.HeatingAbsorbed:
                    dryTemp = ke.Results.Heating.AirExchanger.DryTemperature;
                    break;
                case zentaVio.Generic.ePolyType.PartialRecoveryCapacity:
                    dryTemp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                default:
                    dryTemp = double.NaN;
                    break;
            }
            return zentaVio.Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0, dryTemp);
        }

        /// <summary>
        /// Private Method that loads the pumps of the DS according the plumb chosen
        /// </summary>
        private void loadPlumbingData()
        {
            // Reset on every load so that a unit without pumps reports no standby pumps from an
            // earlier code.
            standby_pumps = 0;

            // Plumbing "00" and "09" load no pumps, so the pump lists and electrical data stay as
            // loaded.
            if (unitConfig.IsValue("plumbing", new string[] { "00", "09" }))
            {
                return;
            }

            ke.Results.Cooling.Pumps = zentaVio.Generic.LoadPumpList(
                unitCode,
                unitConfig.GetKey("size"),
                unitConfig.GetKey("model"),//modello...
                null,
                unitConfig.GetKey("plumbing"),//la rimozione di 0 iniziali è stata spostata da findpumps al generic
                unitVolt
                );
            // Heating gets its own copy of the cooling pump list, so part-load work on one list
            // leaves the other unchanged.
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy(); //Queste unità hanno le stesse pompe in ciclo di raff e riscaldamento

            //Calcolo le pompe di Riserva
            if (ke.Results.Cooling.Pumps.Count > 0)
            {
                int numpump = 0;
                // The digits after the first character of the plumbing key decide the standby
                // count: an even number gives one standby pump and an odd one gives none. For
                // example, "03" gives 3 and no standby pump.
                if (int.TryParse(unitConfig.GetKey("plumbing").Substring(1), out numpump))
                {
                    standby_pumps = numpump % 2 == 0 ? 1 : 0;
                }
            }

            //Calcolo delle pompe proseguendo per step con gli eventuali componenti aggiuntivi
            foreach (pumpData pompa in ke.Results.Cooling.Pumps)
            {
                //Power         
                if (ke.GeneralData.Electrics.FLA > 0)
                {
                    // Each pump's maximum current is added to FLA and LRA only when the catalogue
                    // value is already above zero.
                    ke.GeneralData.Electrics.FLA += pompa.MaximumInputCurrent;
                }
                if (ke.GeneralData.Electrics.LRA > 0)
                {
                    ke.GeneralData.Electrics.LRA += pompa.MaximumInputCurrent;
                }
            }

            // A plumbing option that found no matching pumps adds a message marked not clearable.
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }
        #endregion

        /// <summary>
        /// load envelopes
        /// </summary>
        private List<Envelope> loadEnvelopes(zentaVio.Generic.eCalcWhere operationMode)
        {
            // Envelopes are looked up by unit code, size and version, so every option sharing
            // these three gets the same envelopes.
            return zentaVio.Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), operationMode);
        }
        #endregion

    }
}
