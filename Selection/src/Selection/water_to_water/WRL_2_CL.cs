/*
 * Selects and checks a water-cooled, condenser-less chiller model line for the selection tool, on
 * top of the shared _Base workflow. One of the Init overloads must run first, because it sets the
 * operating ranges, the unit infos and the thermostatic valve entries that the later calls use.
 * GetUnitData loads the unit data for a commercial code once and caches that code. On request it
 * then runs calcWorkingModes, which passes fixed polynomials, exchanger data and the operating
 * envelope into a WaterToWater calculation over the shared DS. loadEnvelopes also sets
 * showValveChange, which GetNotes reads, so the valve warning reflects the most recent envelope
 * build.
 */
using System;
using System.Collections.Generic;
using PageDocument.Charting;
using Aldenex.Configurator;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using static PageDocument.Document;
using PageDocument;
using static zentaVio.Generic;

namespace Selection.water_to_water
{
    internal class WRL_2_CL : _Base
    {
        /// <summary>
        /// Commercial code whose data is currently loaded in DS; while it is empty, the next
        /// GetUnitData call reloads whatever code it receives.
        /// </summary>
        string oldComCode = string.Empty;

        /// <summary>
        /// Version read from the engine, passed with the unit code to LoadOldValues to pick the
        /// data set.
        /// </summary>
        string unitVersion;
        /// <summary>
        /// Supply voltage taken from the power_supply key; nominalVolt is 400 in every case, and
        /// both go to LoadPumpList and WaterToWater.
        /// </summary>
        int unitVolt;
        int nominalVolt;
        eSelectionType selType;
        /// <summary>
        /// Valve entries looked up with the application key by UpdateCoolUsrTwout and
        /// loadEnvelopes.
        /// </summary>
        ThermostaticValveCollection tValves = new ThermostaticValveCollection();
        /// <summary>
        /// Set by loadEnvelopes when the X valve applies and the outlet temperature is below its
        /// first slicer; drives the alert_valveX note.
        /// </summary>
        bool showValveChange;

        // overrides
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // parsing del model
            unitCode = "WRL_2";
            // The engine is created here, so isEngineLinked false makes later calls push the
            // commercial code into it; BindToMatches is on only for checking.
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }
        public override void Init(ConfigEngine engine)
        {
            // parsing del model
            unitCode = "WRL_2";
            // With a shared engine, the selection type is derived from its BindToMatches flag, the
            // reverse of the mapping in the other overload.
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.CandidateChecking;
            // non resetto la comCode dentro perché provengo
            // dal selettore che si basa tutto sulla comCode
            unitConfig = engine;
            // Linked means the caller sets the engine's commercial code, so GetUnitData,
            // UpdateOptions and GetEnvelopes leave it alone.
            isEngineLinked = true;
            Setup();
        }

        private void Setup()
        {
            // range operativo
            COOLING_CONDENSING_MIN = 30d;
            COOLING_CONDENSING_MAX = 58d;
            COOLING_CONDENSING = 45d;
            COOLING_USR_WATER_OUT_MIN = -8d;
            COOLING_USR_WATER_OUT_MAX = 18d;
            COOLING_USR_WATER_OUT = 7d;
            COOLING_USR_WATER_DT_MIN = 3d;
            COOLING_USR_WATER_DT_MAX = 10d;
            COOLING_USR_WATER_DT = 5d;
            RECOVERY_WATER_OUT_MIN = 25d;
            RECOVERY_WATER_OUT_MAX = 60d;
            RECOVERY_WATER_OUT = 45d;
            RECOVERY_WATER_DT_MIN = 5d;
            RECOVERY_WATER_DT_MAX = 15d;
            RECOVERY_WATER_DT = 5d;
            // infos
            UnitInfo.Family = Families.WaterCondensed;
            UnitInfo.Type = Types.CondenserLess;
            UnitInfo.IsGasReversible = false;
            UnitInfo.DisableEN14511 = true;
            // valvole
            showValveChange = false;
            // Entry names match the application codes that UpdateCoolUsrTwout and loadEnvelopes
            // pass to the lookup; loadEnvelopes skips the split when the lookup gives null.
            tValves.Add(new ThermostaticValve("°", 4d, 1));
            tValves.Add(new ThermostaticValve("X", 4d, 1));
            tValves.Add(new ThermostaticValve("Y", 4d, 0));
        }
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last successful load: the loaded unit data stays, and only the
            // user's edits are taken over.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // riassegno solo eventuali modifiche da parte dell'utente
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);
                    // Messages left on DS after the copy are passed back, and the call fails before
                    // any calculation.
                    if (DS.Messages.Count > 0)
                    {
                        // eventuali errori
                        unitDS.Messages = DS.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // carico i dati generici dell'unità
                DS = unitDS;
                // The code is stored only after loading, so if the load below fails, a later call
                // with the same code loads again.
                oldComCode = string.Empty;
                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = DS.CommercialCode;
                }

                DS.UnitSize = unitConfig.GetKey("size");

                // A commercial code the engine can't parse ends the call here with false, leaving
                // oldComCode empty and adding no message to DS.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return false;
                }

                unitVersion = unitConfig.ReadDbSearchVersion();

                // pulisco i dati
                DS.ClearData();
                // assegno rate
                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;
                // in base all'alimentazione
                switch (unitConfig.GetKey("power_supply"))
                {
                    // Only the power_supply values 4 and 5 change unitVolt; any other value falls
                    // to 400 V.
                    case "4":
                        // alimentazione 230 V/1/50/60 Hz
                        unitVolt = 230;
                        nominalVolt = 400;
                        break;
                    case "5":
                        // alimentazione 500 V~/3~/50 Hz
                        unitVolt = 500;
                        nominalVolt = 400;
                        break;
                    default:
                        // alimentazione 400 V~/3~/50 Hz
                        unitVolt = 400;
                        nominalVolt = 400;
                        break;
                }
                // carico i dati vecchio stile
                if (!DS.LoadOldValues(unitCode, unitVersion, unitConfig.GetKey("heat_recovery")))
                {
                    // mancanza di dati!!
                    DS.Messages.Add(new CalculationMessage
                    {
                        message = eCalcMessages.DataLoading,
                        Clearable = false
                    });
                    return false;
                }

                // The drawing name gets an _SP suffix when the dimensions have a non-empty
                // technical space, giving WRL_Big_SP.jpg, and otherwise WRL_Big.jpg.
                DS.GeneralData.Dimensions.DrawingName = string.Format("WRL_Big{0}.jpg",
                            DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // Pumps load after LoadOldValues because loadPlumbingData adds pump currents onto
                // the FLA and LRA values loaded there.
                loadPlumbingData();
                oldComCode = unitDS.CommercialCode;
            }

            if (CalculateToo)
            {
                // With heat_recovery D and application Y or Z, a recovery inlet below 35 °C fails
                // the call, and at 35 °C or above the calculation runs with a note to check that
                // temperature; for example, 30 °C fails and 40 °C passes with the note.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") ||
                        unitConfig.IsValue("application", "Z"))
                    {
                        if (DS.Results.Recovery.InnerExchanger.InletTemperature < 35d)
                        {
                            unitDS.Messages.Add(new CalculationMessage
                            {
                                where = eCalcWhere.Recovery,
                                message = eCalcMessages.TooLowInletTemp_Recovery
                            });
                            // The message goes on unitDS, and the method returns before unitDS is
                            // set to DS at the end.
                            return false;
                        }
                        DS.Results.Recovery.Messages.Add(new Tuple<ResourceManagers, string>(
                            ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }
                // calcolo i valori della macchina
                calcWorkingModes();
            }

            unitDS = DS;
            // The result depends on HasErrors over DS.Messages, which by now also holds the
            // WaterToWater messages added in calcWorkingModes.
            return !DS.Messages.HasErrors();
        }
        public override bool CanPartload()
        {
            // This unit offers no part-load calculation.
            return false;
        }

        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }
            // ctrls must hold at least one item, and the first one is handled as the user water
            // outlet temperature control.
            UpdateCoolUsrTwout(ctrls[0]);
            // Abilita Aer-Buffer
            // MAI presente su questa tipologia di macchina
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            // When the engine is not linked, the code was just assigned, so this test always
            // passes and loadEnvelopes is used; only a linked engine holding another code falls
            // back to the base envelopes. parameters[0] is read as the outlet temperature, so that
            // path needs at least one parameter.
            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(parameters[0]);
            }
            else
            {
                return base.GetEnvelopes(commercialCode, mode);
            }
        }

        public override Paragraph[] TechnicalDocument(string language = null)
        {
            // Both stay null until Init and GetUnitData have run.
            if (DS == null || unitConfig == null)
            {
                return null;
            }

            // With pump_user °, no pumps are loaded, so null is passed in place of the pump key
            // name.
            return zentaVio.Generic.GetTechnicalDocument(language
                                                        , unitConfig
                                                        , "model"
                                                        , false
                                                        , DS.Results.Cooling.Capacity
                                                        , DS.Results.Cooling.OuterExchanger.CondensingTemperature
                                                        , DS.Results.Cooling.InnerExchanger.InletTemperature
                                                        , DS.Results.Cooling.InnerExchanger.OutletTemperature
                                                        , DS.GeneralData.CoolingCircuit.CircuitNumber
                                                        , DS.GeneralData.CoolingCircuit.CompressorNumber
                                                        , DS.GeneralData.OuterExchanger.Connections()
                                                        , DS.GeneralData.InnerExchanger.Connections()
                                                        , unitConfig.IsValue("pump_user", "°") ? null : "pump_user"
                                                        , DS.Results.Cooling.InnerPumps.Count
                                                        , DS.GeneralData.InnerExchanger.HydroKit.ExpansionNumber
                                                        , DS.GeneralData.InnerExchanger.HydroKit.ExpansionCapacity
                                                        , mSystem_converter
                                                        );
        } 
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> elementi = new List<baseElement>();
            // Before any data is loaded the list is empty, and with warningOnly false it also
            // stays empty.
            if (DS == null)
            {
                return elementi;
            }

            if (warningOnly)
            {
                // This is the same heat_recovery D with application Y or Z condition under which
                // GetUnitData checks the recovery inlet temperature.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") ||
                            unitConfig.IsValue("application", "Z"))
                    {
                        // too high condensing temperatures
                        elementi.Add(new FormattedText(zentaVio.Generic.GetLocalizedString(ResourceManagers.Selection,
                                            "alert_checkOperatingField", language)));
                    }
                }
                // Reflects the last loadEnvelopes run, so it is current only after GetUnitData has
                // calculated or GetEnvelopes has been called.
                if (showValveChange)
                {
                    // se sono valvole terze devo comunicarlo
                    elementi.Add(new FormattedText(zentaVio.Generic.GetLocalizedString(ResourceManagers.Selection,
                                            "alert_valveX", language)));
                }
            }

            return elementi;
        }

        private void UpdateCoolUsrTwout(control_item tbox)
        {
            double min = COOLING_USR_WATER_OUT_MIN;
            double max = COOLING_USR_WATER_OUT_MAX;
            double preferred = COOLING_USR_WATER_OUT;

            // The rounded value is used only for the range test; while it is inside the range, the
            // control keeps its own value.
            double value = Math.Round(tbox.value, 5);

            // valvole termostatiche
            if (unitConfig.IsValue("application", "Y"))
            {
                // Application Y caps the outlet at the Y valve's first slicer. With 4 as that
                // slicer, max becomes 4, the preferred 7 drops to 4, and an entered 10 is replaced
                // by 4.
                max = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
            }
            // Application ° raises the minimum to the ° valve's first slicer instead, so with 4
            // the range is 4 to 18 and 7 stays the preferred value.
            if (unitConfig.IsValue("application", "°"))
            {
                // °
                min = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
            }

            // A value outside the range is replaced with the 7 °C default, brought within the
            // range, not clamped to the nearest limit.
            preferred = Math.Min(Math.Max(preferred, min), max);
            if (value < min || value > max)
            {
                tbox.value = preferred;
            }

            // The limits are written back on every call, so the control's range follows the
            // current application.
            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        // calcolo la macchina
        private void calcWorkingModes()
        {
            WaterToWater.UnitInfo unitInfo = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo partialInfo = new WaterToWater.UnitInfo();
            WaterToWater wtw;
            // The rule is reset to none here and then handed to WaterToWater.
            DS.CalculationRule = CalculationRules.none;

            unitInfo.Condensing_temperature = COOLING_CONDENSING;
            unitInfo.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            unitInfo.inner_exchanger.DT = COOLING_USR_WATER_DT;
            unitInfo.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            unitInfo.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            unitInfo.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            unitInfo.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            unitInfo.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;
            // The coefficient arrays are built fresh on each call from the fixed tables in
            // loadPolyData.
            unitInfo.coeff_capacity = loadPolyData(ePolyType.CondensingCapacity);
            unitInfo.coeff_power = loadPolyData(ePolyType.CondensingAbsorbed);
            unitInfo.hasReversedPolinomial = true;
            unitInfo.Capacity = DS.GeneralData.Cooling.Capacity;
            unitInfo.Power = DS.GeneralData.Cooling.Power;
            unitInfo.Current = DS.GeneralData.Cooling.Current;
            // Building the envelopes here also resets showValveChange and may set it again from
            // the outlet temperature in DS.Results.
            unitInfo.envelopes = loadEnvelopes(DS.Results.Cooling.InnerExchanger.OutletTemperature);

            // Without recovery, partialInfo still goes to WaterToWater as a newly created,
            // unfilled UnitInfo.
            if (DS.Results.Recovery.ToDo)
            {
                partialInfo.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                partialInfo.Power = -1;
                partialInfo.Capacity = DS.GeneralData.Recovery.Capacity;
                partialInfo.hasReversedPolinomial = false;
                partialInfo.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                partialInfo.inner_exchanger.DT = RECOVERY_WATER_DT;
                partialInfo.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                partialInfo.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                partialInfo.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                partialInfo.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                partialInfo.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            wtw = new WaterToWater(unitInfo,
                                   jolly: null,
                                   heating: null,
                                   recovery: partialInfo,
                                   waterStation: null,
                                   nominalVolt: nominalVolt,
                                   unitVolt: unitVolt,
                                   calculationRule: DS.CalculationRule);
            wtw.SkipStatusOnErrors = SkipStatusOnErrors;
            // Run writes its results into DS, and its messages are then appended so that
            // GetUnitData's final HasErrors test sees them.
            wtw.Run(DS);

            DS.Messages.AddRange(wtw.Messages);
        }

        /// <summary>
        /// Each listed type returns ten coefficients, and any other type returns the initial array
        /// of ten zeros.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double[] rVal = new double[10];
            switch (unitType)
            {
                case ePolyType.CondensingCapacity:
                    rVal = new double[] 
                    { 
                        1126.65315036759,
                        -6.89067058978102,
                        21.0391593486551,
                        0.0487592114857035,
                        0.700361190382991,
                        -0.389038512104984,
                        -0.00133683517641032,
                        -0.0112053380259707,
                        0.00665117947313208,
                        0.00886148083056471
                    };

                    // Dividing every coefficient by 1000 scales the polynomial's result by the
                    // same factor; for example, the first capacity term becomes about 1.1266.
                    for (int i = 0; i <= 9; i++)
                    {
                        rVal[i] /= 1000; // remove W
                    }

                    break;
                case ePolyType.CondensingAbsorbed:
                    rVal = new double[] 
                    { 
                        36.9710676554203,
                        28.0147199791486,
                        9.81983646418299,
                        -0.286241107989711,
                        -0.265815614758278,
                        -0.0908195664753857,
                        0.00299349834847232,
                        0.00165867590245684,
                        0.00245808741049581,
                        0.000738710568545068
                    };

                    for (int i = 0; i <= 9; i++)
                    {
                        rVal[i] /= 1000; // remove W
                    }

                    break;
                case ePolyType.PartialRecoveryCapacity:
                    rVal = new double[] 
                    {
                        5528.26470974579,
                        -274.751355632077,
                        20.2057447241699,
                        5.96067173264321,
                        -0.723571434629547,
                        0.0226757355098488,
                        -0.0443672837028384,
                        0.000765306176689106,
                        0.00408163266537518,
                        0.000740740747016102
                    };
                    for (int i = 0; i <= 9; i++)
                    {
                        rVal[i] /= 1000; // remove W
                    }
                    break;

            }
            return rVal;
        }
        private void loadPlumbingData()
        {
            // Pump option ° loads no pump list, and the electrical currents stay unchanged.
            if (unitConfig.IsValue("pump_user", "°"))
            {
                return;
            }
            DS.Results.Cooling.InnerPumps = LoadPumpList(unitCode,
                                                         unitConfig.GetKey("size"),
                                                         unitConfig.GetKey("model"),
                                                         null,
                                                         unitConfig.GetKey("pump_user"), unitVolt);
            // corrente
            foreach (pumpData p in DS.Results.Cooling.InnerPumps)
            {
                // se esiste corrente aggiungo la pompa
                if (DS.GeneralData.Electrics.FLA > 0)
                {
                    // A pump's maximum input current is added only to a current already above
                    // zero; with FLA 50 and two pumps at 2.5 A, FLA ends at 55, while an LRA of 0
                    // stays 0.
                    DS.GeneralData.Electrics.FLA += p.MaximumInputCurrent;
                }
                if (DS.GeneralData.Electrics.LRA > 0)
                {
                    DS.GeneralData.Electrics.LRA += p.MaximumInputCurrent;
                }
            }
            // A pump option that matched no pump adds a non-clearable PumpMissedMatch message.
            if (!DS.Results.hasPumps())
            {
                // rollback pump match
                DS.Messages.Add(new CalculationMessage
                {
                    message = eCalcMessages.PumpMissedMatch,
                    Clearable = false
                });
            }
        }
        private List<Envelope> loadEnvelopes(double outletTemperature)
        {
            List<Envelope> envelopes = new List<Envelope>();
            // inserisco il campo operativo in base all'utilizzo
            ThermostaticValve tValve = tValves.Find(unitConfig.GetKey("application"));
            Envelope plainEnvelope;

            // Reset on every build so that a warning from an earlier outlet temperature doesn't
            // carry over.
            showValveChange = false;

            // graphics
            plainEnvelope = new Envelope(); // +30°C / +58°C

            // The first values span the outlet range -8 to 18 and the second values the condensing
            // range 30 to 58 set in Setup.
            plainEnvelope.Add(-8f, 30f); // configured
            plainEnvelope.Add(-8f, 53f); // configured
            // Sizes from 550 upward move the upper-left corner to -3 instead of 0.
            if (unitConfig.IsSizeEqualToOrGreaterThan("550"))
            {
                plainEnvelope.Add(-3f, 58f);  // configured
            }
            else
            {
                plainEnvelope.Add(0f, 58f);  // configured
            }
            plainEnvelope.Add(18f, 58f); // configured
            plainEnvelope.Add(18f, 35f);  // configured
            plainEnvelope.Add(13f, 30f);  // configured

            plainEnvelope.Type = Envelope.EnvelopeType.Standard;

            // For the X valve with data loaded, an outlet below its first slicer draws the whole
            // envelope dashed and unfilled and raises the valve note; otherwise the envelope is
            // split at the slicers. With a slicer of 4, an outlet of 2 gives the dashed envelope
            // and 7 gives the split one.
            if (tValve != null && tValve.Name == "X" && DS != null)
            {
                if (outletTemperature < tValve.Slicers[0])
                {
                    plainEnvelope.BorderDashStyle = DashStyleType.Dash;
                    plainEnvelope.Fill = false;
                    showValveChange = true;
                }
                else
                {
                    plainEnvelope.SplitFromXvalue(tValve.Slicers, tValve.EnvelopeIndex);
                }
            }
            else if (tValve != null)
            {
                // Every other valve, and X while DS is null, is split without the outlet check.
                plainEnvelope.SplitFromXvalue(tValve.Slicers, tValve.EnvelopeIndex);
            }

            // aggiungo
            envelopes.Add(plainEnvelope, eCalcWhere.Cooling);
            return envelopes;
        }
    }
}
