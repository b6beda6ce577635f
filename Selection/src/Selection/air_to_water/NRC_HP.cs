/*
 * Selects and checks one air-to-water heat pump family: it sets the operating limits and defaults,
 * turns a commercial code into a loaded dataset, and computes fan, pump and working-mode results
 * into that dataset. GetUnitData is the main path. On a new code it parses the configuration,
 * loads data and pumps, and sets reference temperatures; on every calculating call it then sizes
 * the fan group, runs calcWorkingModes and applies extra exchanger drops. The dataset field ke,
 * the oldComCode cache, the shared FanGroup and the DCPXon flag persist between calls, so results
 * depend on what earlier calls left behind. UpdateOptions and GetEnvelopes clamp UI controls and
 * give operating envelopes for the same configuration.
 */
using System;
using System.Collections.Generic;

using static Aldenex.ChillerSelector.Calculator;
using Aldenex.ChillerSelector;
using zentaVio;




using static PageDocument.Document;
using static zentaVio.Generic;

namespace Selection.air_to_water
{
    /// <summary>
    /// Keeps per-unit state across calls; Init must run first, because Setup and every later method
    /// read unitConfig and unitCode.
    /// </summary>
    class NRC_HP : Selection.air_to_water._Base
    {
        /// <summary>
        /// Commercial code of the dataset currently held in ke; an empty string forces the full
        /// reload path in GetUnitData.
        /// </summary>
        private string oldComCode = "";

        /// <summary>
        /// Data sheet version read from the configuration on each reload, later passed to data
        /// loading and curve reads.
        /// </summary>
        private string unitVersion;
        /// <summary>
        /// Supply voltage chosen from the power_supply key; it is passed to pump loading and to the
        /// AirToWater run, beside nominalVolt.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Selection or Checking; UpdatePSUcombo reads it to decide whether pressure limits span
        /// every size or only the configured one.
        /// </summary>
        private eSelectionType selType;

        /// <summary>
        /// True only for the plumbing keys listed in GetUnitData; it picks which curve column
        /// supplies ESEER.
        /// </summary>
        private Boolean highPressurePump = false;
        /// <summary>
        /// Copies DCPXon at the end of a calculation so GetNotes can tell whether the fan motor was
        /// recomputed with the extra pressure.
        /// </summary>
        private Boolean motorChanged = false;

        /// <summary>
        /// Fan curve state shared by GetUnitData, CalcFanGroup and UpdatePSUcombo; each LoadCurves
        /// call replaces what an earlier call loaded.
        /// </summary>
        GVdata FanGroup;

        //--- INIT ---
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // Builds a private configuration engine from the unit code; BindToMatches is on only
            // for checking, and isEngineLinked false lets this class write commercial codes into
            // it later.
            unitCode = "NRC";

            selType = sel_type;
            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;

            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Reuses an engine owned by the caller: the selection type comes from its BindToMatches
        /// flag, and isEngineLinked true stops later calls from overwriting its commercial code.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = "NRC";

            selType = (engine.BindToMatches) ? eSelectionType.Checking : eSelectionType.Selection;
            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Sets the allowed ranges and defaults used by the UI clamps and by the reference
        /// temperatures in GetUnitData, plus the fixed family flags; both Init overloads call it
        /// after the engine is set.
        /// </summary>
        void Setup()
        {
            //-- UDM VALUES --
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 46;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = 4;
            COOLING_WATER_OUT_MAX = 15;
            COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;
            //heating
            HEATING_AIR_MIN = -10;
            HEATING_AIR_MAX = 16;
            HEATING_AIR = 7;
            HEATING_WATER_OUT_MIN = 35;
            HEATING_WATER_OUT_MAX = 50;
            HEATING_WATER_OUT = 45;
            HEATING_WATER_DT_MIN = 3;
            HEATING_WATER_DT_MAX = 10;
            HEATING_WATER_DT = 5;
            //partial recovery
            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 50;
            RECOVERY_WATER_OUT = 50;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            //--- UNIT SETTINGS ---
            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed; //!
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating; //!
            UnitInfo.IsGasReversible = true;
            UnitInfo.IsDucted = true;
            UnitInfo.HasAirStaticPressure = true;
        }

        //--- SELECT ---
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            ISDIAGRAMS lettura;


            // Fast path: the code matches the one already loaded, so the config parse, data load
            // and pump selection are skipped.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // With calculation requested, ClearAndCopyDataButKeepingPumps is called on
                    // unitDS with the cached ke; any message left in ke afterwards is copied to
                    // unitDS and ends the call with false.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else //ri-calcolo da cambio unita
            {
                //novellamento il dataset e imposto il codice commerciale
                ke = unitDS;
                // Remember the code only after ke points to the new dataset, so a later call with
                // the same code takes the fast path; a failed parse or load clears it again.
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                // Reading the size key is the first use of the new code, so a parse error shows up
                // here and clears the cache before anything is loaded.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    //error
                    oldComCode = "";
                    return false;
                }

                //ottengo il codice configuratore della scheda dati da utilizzare, nel caso non esista lo cerco
                unitVersion = unitConfig.ReadDbSearchVersion();
                // Version L sets flagPortataAria to 1; every other version sets it to 0.
                if (unitConfig.IsValue("version", "L")) FanGroup.flagPortataAria = 1; else FanGroup.flagPortataAria = 0;

                ke.ClearData();
                // StatusVent is cleared so a fan status from the previous unit cannot carry over
                // before CalcFanGroup runs again.
                FanGroup.StatusVent = false;

                // -- Plumbing --
                string plumbingKey = unitConfig.GetKey("plumbing");
                // Six plumbing keys count as high-pressure pumps; any other key, including the
                // no-pump key 00, clears the flag.
                if (plumbingKey == "03" || plumbingKey == "04" || plumbingKey == "07" || plumbingKey == "08" || plumbingKey == "P3" || plumbingKey == "P4")
                {
                    highPressurePump = true;
                }
                else { highPressurePump = false; }

                // -- Voltage --
                plumbingKey = unitConfig.GetKey("power_supply");
                switch (plumbingKey)
                {
                    case "4":
                        unitVolt = 230;
                        nominalVolt = 400;
                        break;
                    case "9":
                        unitVolt = 500;
                        nominalVolt = 400;
                        break;
                    default:
                        unitVolt = 400;
                        nominalVolt = 400;
                        break;
                }

                // -- Data Load --
                Boolean status;
                // Loads the data sheet for this unit, version and heat recovery option. On failure
                // a non-clearable DataLoading message is added and the cache is cleared, so the
                // next call retries the full load.
                status = ke.LoadOldValues(unitCode, unitVersion, unitConfig.GetKey("heat_recovery"), null, null);
                if (!status)
                {
                    ke.Messages.Add(new CalculationMessage()
                    {
                        message = eCalcMessages.DataLoading,
                        Clearable = false
                    });
                    oldComCode = "";
                    return false;
                }

                //ref temp (temporaneo)
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                ke.GeneralData.Dimensions.DrawingName = "NRC.jpg";

                // seleziona pompe
                loadPlumbingData();

                // With coil option R or S, both empty and working weights are set to zero.
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }

            }

            if (CalculateToo)
            {
                Double originalPower = 0;

                // -- Fan --
                FanGroup.PSutile = 0;
                if (!CalcFanGroup(ref FanGroup, unitCode, unitConfig.GetKey("size"), unitConfig.IsValue("version", "L")))
                {
                    ke.Messages.Add(new CalculationMessage()
                    {
                        where = eCalcWhere.None,
                        message = eCalcMessages.EffectivePressure
                    });
                }
                originalPower = FanGroup.PnMotore;
                // Second pass uses the requested available pressure; DCPXon here is the value left
                // by the previous calculation or cleared at the end of the last call.
                FanGroup.PSutile = ke.Results.FanRequestedAvailablePressure;

                if (DCPXon) FanGroup.PSutile += 40;
                if (!CalcFanGroup(ref FanGroup, unitCode, unitConfig.GetKey("size"), unitConfig.IsValue("version", "L")))
                {
                    ke.Messages.Add(new CalculationMessage()
                    {
                        where = eCalcWhere.None,
                        message = eCalcMessages.EffectivePressure
                    });
                }

                // The 40 added for the DCP case is taken off again, so the reported effective
                // pressure is the requested one.
                if (DCPXon) FanGroup.PSutile -= 40;
                // Only the motor power difference is added, truncated to int: a baseline of 1000
                // and a new 1300 add 300 to both cooling and heating power.
                ke.Results.Cooling.Power += (int)(FanGroup.PnMotore - originalPower);
                ke.Results.Heating.Power += (int)(FanGroup.PnMotore - originalPower);

                ke.Results.Cooling.AirExchanger.FanUnit.Power = (int)FanGroup.PnMotore;
                ke.Results.Cooling.AirExchanger.FanUnit.Current = 0;
                ke.Results.Cooling.AirExchanger.FanUnit.Flow = (int)FanGroup.AirFlow;
                ke.Results.Cooling.AirExchanger.FanUnit.EffectivePressure = FanGroup.PSutile;
                ke.Results.Cooling.AirExchanger.FanUnit.Speed = (int)FanGroup.RPMvent;
                // A flagGrVentil of 0 reports the standard fan type; any other value reports
                // oversized.
                if (FanGroup.flagGrVentil == 0) ke.Results.Cooling.AirExchanger.FanUnit.FanType = "Vent_Standard"; else ke.Results.Cooling.AirExchanger.FanUnit.FanType = "Vent_Oversized";
                ke.Results.Cooling.AirExchanger.FanUnit.AdditionalInfo = FanGroup.diamPV + " / " + FanGroup.diamPF;

                //heating same data as cooling
                ke.Results.Heating.AirExchanger.FanUnit = ke.Results.Cooling.AirExchanger.FanUnit;

                // -- Run --
                calcWorkingModes();

                //auxiliary heat exchangers drops
                if (unitConfig.IsValue("heat_recovery", "D")) ke.Results.Recovery.WaterExchanger.PressureDrops += detPCFA(1.5, ke.Results.Recovery.WaterExchanger.Flow);
                if (unitConfig.IsValue("heat_recovery", "T")) ke.Results.Recovery.WaterExchanger.PressureDrops += detPCFA(2.5, ke.Results.Recovery.WaterExchanger.Flow);

                // ESEER is overwritten only under the EN14511_2013 rule. It reads curve set 1 and
                // takes the last index from plumbing: 3 with high-pressure pumps, 2 with other
                // pumps, 1 with no pumps.
                if (ke.CalculationRule == CalculationRules.EN14511_2013)
                {
                    //set max size, all partialization for both plumb 
                    wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out lettura, "1");
                    if (ke.Results.Cooling.Pumps.Count > 0)
                    {
                        if (highPressurePump)
                        {
                            ke.GeneralData.Cooling.ESEER = lettura.Curv.C[1, 2, 3];
                        }
                        else
                        {
                            ke.GeneralData.Cooling.ESEER = lettura.Curv.C[1, 2, 2];
                        }
                    }
                    else
                    {
                        ke.GeneralData.Cooling.ESEER = lettura.Curv.C[1, 2, 1];
                    }
                }

                // motorChanged takes the DCP state from this run, before the override below can
                // clear DCPXon.
                motorChanged = DCPXon;
            }

            // Correzione problemi di conflitto su DCP configurazione
            if (unitConfig.IsValue("version", "L") | unitConfig.IsValue("heat_recovery", "D"))
            {
                DCPXon = false;
            }

            // -- Calcolo e ritorno valori --
            unitDS = ke;
            // Success means no error messages in ke; warnings alone still return true.
            return !ke.Messages.HasErrors();
        }


        //--- FUNCTIONS ---
        public override bool CanPartload()
        {
            // Always reports no part-load support for this unit.
            return false;
        }

        /// <summary>
        /// Sets the commercial code first when the engine is not linked, so the clamps below read
        /// the current configuration. Then ctrls[0] gets pressure limits, ctrls[1] air temperature
        /// limits and ctrls[2] leaving water limits.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }

            UpdatePSUcombo(ctrls[0], ctrls[1]);
            UpdateCoolTBS(ctrls[1]);
            UpdateCoolTWout(ctrls[2]);
            return;
        }

        /// <summary>
        /// Gives this unit's envelopes when the engine holds the requested code; in linked mode a
        /// different code falls back to the base class envelopes.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            if (unitConfig.CommercialCode == commercialCode)
            {
                //return specific if loaded
                return loadEnvelopes(mode);
            }
            else
            {
                //call out generic if mismatch
                return base.GetEnvelopes(commercialCode, mode);
            }
        }

        /// <summary>
        /// Returns an empty list when no dataset is loaded. Notes appear only when warningOnly is
        /// set: one for a changed fan motor and one naming the DR accessory while DCPXon is on.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> noteList = new List<baseElement>();
            if (ke is null) { return noteList; }

            if (warningOnly)
            {
                if (motorChanged) noteList.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "note_NRC_DRdrops", language)));

                if (DCPXon)
                {
                    noteList.Add(new FormattedText(string.Format(
                        GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language),
                        "DR")));
                }
            }

            return noteList;
        }

        /// <summary>
        /// Rounds to five decimals before checking, so float noise at a limit is not treated as
        /// outside it; a value of 47 is reset to the default 35, then the range −10 to 46 is set.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox)
        {
            // gestione limiti messaggiati
            Double minValue;
            Double maxValue;
            Double nullValue;
            Double checkValue;

            minValue = COOLING_AIR_MIN;
            maxValue = COOLING_AIR_MAX;
            nullValue = COOLING_AIR;

            checkValue = Math.Round(tbox.value, 5);
            if (checkValue < minValue | checkValue > maxValue)
                tbox.value = nullValue;

            tbox.minimum_value = minValue;
            tbox.maximum_value = maxValue;
        }

        /// <summary>
        /// Same clamp for leaving water temperature: a value of 16 is outside 4–15 and becomes the
        /// default 7.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            // gestione limiti messaggiati
            Double minValue;
            Double maxValue;
            Double nullValue;
            Double checkValue;

            minValue = COOLING_WATER_OUT_MIN;
            maxValue = COOLING_WATER_OUT_MAX;
            nullValue = COOLING_WATER_OUT;

            checkValue = Math.Round(tbox.value, 5);
            if (checkValue < minValue | checkValue > maxValue)
                tbox.value = nullValue;

            tbox.minimum_value = minValue;
            tbox.maximum_value = maxValue;
        }

        /// <summary>
        /// Clamps two controls. tbox_tbs gets a maximum of 46, or 41 when the version is not the
        /// one tested here, and tbox gets the fan available pressure range from the curves.
        /// </summary>
        private void UpdatePSUcombo(control_item tbox, control_item tbox_tbs)
        {
            Double valore = 0;
            Double minPaDefault = 10;
            Double maxPaDefault = 46;
            Double minPa = 0;
            Double maxPa = 0;

            // gestione limiti scheda tecnica
            if (!unitConfig.IsValue("version", "°")) maxPaDefault = 41;

            valore = Math.Round(tbox_tbs.value, 5);
            // A value below −10 or above the maximum is reset to 35, while the lower limit shown
            // becomes 10.
            if (valore < COOLING_AIR_MIN | valore > maxPaDefault) tbox_tbs.value = COOLING_AIR;
            tbox_tbs.minimum_value = minPaDefault;
            tbox_tbs.maximum_value = maxPaDefault;

            // gestione limiti messaggiati
            if (selType == eSelectionType.Selection)
            {
                Double dummyValue;
                minPa = 0;
                maxPa = 0;
                string[] unitList;
                unitList = unitConfig.ReadSizeList();

                for (int i = 0; i < unitList.Length; i++)
                {
                    if (FanGroup.LoadCurves(unitCode, unitList[i]))
                    {
                        dummyValue = FanGroup.GetMinPa(unitConfig.IsValue("version", "L"));
                        if (dummyValue < minPa) minPa = dummyValue;

                        dummyValue = FanGroup.GetMaxPa(unitConfig.IsValue("version", "L"));
                        if (dummyValue > maxPa) maxPa = dummyValue;
                    }
                }
            }
            else
            {
                // In checking mode, only the configured size's curves give the range, and a load
                // failure leaves both at 0.
                if (FanGroup.LoadCurves(unitCode, unitConfig.GetKey("size")))
                {
                    minPa = FanGroup.GetMinPa(unitConfig.IsValue("version", "L"));
                    maxPa = FanGroup.GetMaxPa(unitConfig.IsValue("version", "L"));

                }
            }

            // A −1 from either bound zeroes both, giving a range of 0 to 0.
            if (minPa == -1 | maxPa == -1)
            {
                minPa = 0;
                maxPa = 0;
            }

            valore = Math.Round(tbox.value, 5);
            // An out-of-range pressure is set to the lower bound, not to a default.
            if (valore < minPa | valore > maxPa) tbox.value = minPa;
            tbox.minimum_value = minPa;
            tbox.maximum_value = maxPa;
        }

        // calcola i dati delle varie modalita a seconda della potenza recuperata
        private void calcWorkingModes()
        {
            // Builds cooling, heating and recovery inputs from the loaded data and this class's
            // defaults, then runs AirToWater on ke, so its results and messages land in the
            // dataset.
            ISDIAGRAMS lettura;

            //inizializzazione
            AirToWater.UnitInfo c = new AirToWater.UnitInfo();
            AirToWater.UnitInfo h = new AirToWater.UnitInfo();
            AirToWater.UnitInfo r = new AirToWater.UnitInfo();
            // Curve set 2 gives the points used for the K coefficient when pumps are present.
            wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out lettura, "2");

            c.Capacity = ke.GeneralData.Cooling.Capacity;
            c.Power = ke.GeneralData.Cooling.Power;
            c.Current = ke.GeneralData.Cooling.Current;
            c.Air_temperature = COOLING_AIR;
            // Only the cooling input sets a DCP setpoint.
            c.DCPsetpoint = 20;
            c.WaterOut_temperature = COOLING_WATER_OUT;
            c.DT = COOLING_WATER_DT;
            c.DT_min = COOLING_WATER_DT_MIN;
            c.DT_max = COOLING_WATER_DT_MAX;
            // With pumps fitted, the K coefficient comes from the curve (first value cast to int);
            // without pumps it comes from the data sheet.
            if (ke.Results.Cooling.Pumps.Count > 0)
            {
                c.Kcoefficient = CalcKcoeff((int)lettura.Curv.C[1, 1, 1], lettura.Curv.C[1, 2, 1]);
            }
            else
            {
                c.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            }
            c.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            c.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            c.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            c.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            c.envelopes = loadEnvelopes(eCalcWhere.Cooling);


            h.Capacity = ke.GeneralData.Heating.Capacity;
            h.Power = ke.GeneralData.Heating.Power;
            h.Current = ke.GeneralData.Heating.Current;
            h.Air_temperature = HEATING_AIR;
            h.WaterOut_temperature = HEATING_WATER_OUT;
            h.DT = HEATING_WATER_DT;
            h.DT_min = HEATING_WATER_DT_MIN;
            h.DT_max = HEATING_WATER_DT_MAX;
            if (ke.Results.Heating.Pumps.Count > 0)
            {
                h.Kcoefficient = CalcKcoeff((int)lettura.Curv.C[1, 1, 1], lettura.Curv.C[1, 2, 1]);
            }
            else
            {
                h.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            }
            h.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            h.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            h.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
            h.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);
            h.envelopes = loadEnvelopes(eCalcWhere.Heating);

            // Recovery inputs are filled only when recovery is requested; otherwise r stays a
            // default UnitInfo.
            if (ke.Results.Recovery.ToDo)
            {
                r.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                r.Capacity = ke.GeneralData.Recovery.Capacity;
                r.Power = ke.GeneralData.Recovery.Power;
                r.WaterOut_temperature = RECOVERY_WATER_OUT;
                r.DT = RECOVERY_WATER_DT;
                r.DT_min = RECOVERY_WATER_DT_MIN;
                r.DT_max = RECOVERY_WATER_DT_MAX;
                r.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                r.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                r.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }



            // parte meccanica selezione
            AirToWater X;
            // The second input is null and the voltages are passed as nominal then unit; DCPXon is
            // updated from the run and read by the next fan calculation and by GetNotes.
            X = new AirToWater(c, null, h, r, nominalVolt, unitVolt, ke.CalculationRule);
            X.SkipStatusOnErrors = this.SkipStatusOnErrors;
            X.Run(ke);
            DCPXon = X.IsDCPactive;
            ke.Messages.AddRange(X.Messages);
        }

        /// <summary>
        /// Initializes the group and loads curves for the size; returns false when the curves don't
        /// load, otherwise the StatusVent set by GetData for the silenced or standard version.
        /// </summary>
        private Boolean CalcFanGroup(ref GVdata GVD, string uCode, string uSize, Boolean Silenced)
        {
            GVD.Initialize();
            if (GVD.LoadCurves(uCode, uSize))
            {
                GVD.GetData(Silenced);

                return GVD.StatusVent;
            }
            return false;
        }

        /// <summary>
        /// Returns ten coefficients in the order of the formula in the first comment. Cooling and
        /// heating types each have a capacity set and an absorbed set, and recovery has a capacity
        /// set.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            // 1.39 + 0.026x - 0.0063y + 0.016x2 + 0.00022xy - 0.0018y2 + 0.00010x3 - 0.0005x2y + 0.00039xy2 - 0.00005y3
            double[] polyCoeff = new double[10];

            switch (unitType)
            {
                //x -> Tintwater  y -> Tambair

                case ePolyType.CoolingCapacity:
                    polyCoeff[0] = 1108.61235929669;
                    polyCoeff[1] = 28.7156360173477;
                    polyCoeff[2] = -5.5481804130186;
                    polyCoeff[3] = 0.782155652001184;
                    polyCoeff[4] = 0.0524208285121402;
                    polyCoeff[5] = -0.127123392281718;
                    polyCoeff[6] = -0.00963081631463103;
                    polyCoeff[7] = -0.00671546518344086;
                    polyCoeff[8] = -0.00391172766065362;
                    polyCoeff[9] = 0.000915862478899665;
                    break;

                case ePolyType.CoolingAbsorbed:
                    polyCoeff[0] = 457.727356703866;
                    polyCoeff[1] = 10.2933446903229;
                    polyCoeff[2] = 12.1607600505503;
                    polyCoeff[3] = -0.00752132520455938;
                    polyCoeff[4] = -0.65320601232502;
                    polyCoeff[5] = 0.0305783349649449;
                    polyCoeff[6] = -0.00133815759100497;
                    polyCoeff[7] = 0.00155293855032565;
                    polyCoeff[8] = 0.0106374661017021;
                    polyCoeff[9] = 0.00173659574817675;
                    break;

                case ePolyType.HeatingCapacity:
                    // Heating capacity has two sets: a dry air temperature of 2 uses the first, 3
                    // or more uses the second.
                    if (ke.Results.Heating.AirExchanger.DryTemperature < 3)
                    {
                        polyCoeff[0] = 188.452809088374;
                        polyCoeff[1] = 30.8261060505089;
                        polyCoeff[2] = 44.34901113107;
                        polyCoeff[3] = 2.14380784901485;
                        polyCoeff[4] = 0.140035647523207;
                        polyCoeff[5] = -1.11776583210705;
                        polyCoeff[6] = 0.0518339233333326;
                        polyCoeff[7] = -0.0276733579517853;
                        polyCoeff[8] = -0.00392900704821414;
                        polyCoeff[9] = 0.00869488835047549;
                    }
                    else
                    {
                        polyCoeff[0] = 967.215224885081;
                        polyCoeff[1] = 80.7023063227091;
                        polyCoeff[2] = -16.3811438524246;
                        polyCoeff[3] = -5.42837332748685;
                        polyCoeff[4] = 0.60196986391434;
                        polyCoeff[5] = 0.255585793594923;
                        polyCoeff[6] = 0.145700475731186;
                        polyCoeff[7] = 0.00543169589833922;
                        polyCoeff[8] = -0.0111992468189553;
                        polyCoeff[9] = -0.00152992030932454;
                    }
                    break;

                case ePolyType.HeatingAbsorbed:
                    polyCoeff[0] = 1558.07934239723;
                    polyCoeff[1] = 0.0595486798563242;
                    polyCoeff[2] = -76.3369642417659;
                    polyCoeff[3] = -0.0912005013081915;
                    polyCoeff[4] = 0.0741330964393425;
                    polyCoeff[5] = 2.05946521428085;
                    polyCoeff[6] = -0.00189241560683482;
                    polyCoeff[7] = 0.00228469663662222;
                    polyCoeff[8] = -0.00078460771498382;
                    polyCoeff[9] = -0.0143300111838993;
                    break;

                case ePolyType.PartialRecoveryCapacity:
                    polyCoeff[0] = 1671.2282480748;
                    polyCoeff[1] = -26.66061856696;
                    polyCoeff[2] = 34.4224135007463;
                    polyCoeff[3] = 0.0735756704116445;
                    polyCoeff[4] = 0.0383571520848463;
                    polyCoeff[5] = -0.756386999272609;
                    polyCoeff[6] = -0.000578703605843294;
                    polyCoeff[7] = 2.55101010224967E-05;
                    polyCoeff[8] = -0.00538775510131797;
                    polyCoeff[9] = 0.0124691358024277;
                    break;
            }

            // Every coefficient is divided by 1000, so 1108.61235929669 becomes 1.10861235929669;
            // a type with no case returns ten zeros.
            for (int i = 0; i <= 9; i++)
            {
                polyCoeff[i] = polyCoeff[i] / 1000;
            }

            return polyCoeff;
        }

        /// <summary>
        /// Does nothing for plumbing 00. Otherwise loads pumps for the size, plumbing key and
        /// unitVolt, and gives heating its own deep copy so later changes to one list do not affect
        /// the other.
        /// </summary>
        private void loadPlumbingData()
        {
            if (unitConfig.IsValue("plumbing", "00")) return;

            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null,
                                            unitConfig.GetKey("plumbing"), unitVolt);

            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();

            foreach (pumpData item in ke.Results.Cooling.Pumps)
            {
                // Each pump's maximum input current is added only to a FLA or LRA that is already
                // positive: FLA 50 with pumps of 3 and 2 becomes 55, while 0 stays 0.
                if (ke.GeneralData.Electrics.FLA > 0) ke.GeneralData.Electrics.FLA += item.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0) ke.GeneralData.Electrics.LRA += item.MaximumInputCurrent;
            }

            // A non-clearable PumpMissedMatch message is added when the configured plumbing found
            // no pumps.
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new CalculationMessage()
                {
                    message = eCalcMessages.PumpMissedMatch,
                    Clearable = false
                });
            }

        }

        /// <summary>
        /// Returns the envelopes as point lists, each point a pair of values. Heating has one
        /// standard four-point envelope, and any other mode gets the cooling pair.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            List<Envelope> output = new List<Envelope>();
            Envelope newEnvelope;


            if (operationMode == eCalcWhere.Heating)
            {
                newEnvelope = new Envelope();
                newEnvelope.Add(-10, 35);
                newEnvelope.Add(-5, 50);
                newEnvelope.Add(20, 50);
                newEnvelope.Add(20, 35);
                newEnvelope.LocalizationTag = "std";
                newEnvelope.Type = Envelope.EnvelopeType.Standard;

                output.Add(newEnvelope, operationMode);
            }
            else
            {
                //cooling
                newEnvelope = new Envelope();
                newEnvelope.Add(-6, 30);
                newEnvelope.Add(-6, 36);
                newEnvelope.Add(0, 46);
                newEnvelope.Add(7, 46);
                newEnvelope.Add(15, 40);
                newEnvelope.Add(15, 20);
                newEnvelope.Add(5, 20);
                newEnvelope.Add(4, 30);
                newEnvelope.LocalizationTag = "std";
                newEnvelope.Type = Envelope.EnvelopeType.Standard;
                output.Add(newEnvelope, operationMode);

                // The low-temperature dcp envelope shares the edge (−6, 30), (4, 30), (5, 20),
                // (15, 20) with the standard one and extends it down to −10.
                newEnvelope = new Envelope();
                newEnvelope.Add(-6, -10);
                newEnvelope.Add(-6, 30);
                newEnvelope.Add(4, 30);
                newEnvelope.Add(5, 20);
                newEnvelope.Add(15, 20);
                newEnvelope.Add(15, -10);
                newEnvelope.LocalizationTag = "dcp";
                newEnvelope.Type = Envelope.EnvelopeType.LowTemperature;
                output.Add(newEnvelope, operationMode);
            }

            return output;
        }



    }
}
