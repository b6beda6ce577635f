/*
 * Selects and checks a water-cooled, condenserless chiller range. Init binds a ConfigEngine and
 * calls Setup, which fixes the temperature limits, unit info and thermostatic valves. GetUnitData
 * loads a data set for a commercial code and then calculates it. Loading is cached on the
 * commercial code in oldComCode, so a repeated code skips parsing, database loading, the voltage
 * choice and the pump lookup. Calculation goes through calcWorkingModes, which packs the Setup
 * limits, the loadPolyData coefficients and the loadEnvelopes polygon into UnitInfo objects for a
 * WaterToWater run on the shared DS.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aldenex.ChillerSelector;
using Aldenex.Configurator;
using static Aldenex.ChillerSelector.Calculator;
using static zentaVio.Generic;
using static Aldenex.ChillerSelector.WaterToWater;

namespace Selection.water_to_water
{
    /// <summary>
    /// The engine, DS and cache key persist between calls, so each public method works on whatever
    /// the last Init and GetUnitData left behind.
    /// </summary>
    class WRL_1_CL : _Base
    {
        /// <summary>
        /// Database search version read when a new commercial code is loaded; LoadOldValues uses it
        /// to fetch that unit's stored data.
        /// </summary>
        string unitVersion;
        /// <summary>
        /// Set together with nominalVolt from the power_supply key. Pumps are looked up with this
        /// value, and both values are handed to WaterToWater.
        /// </summary>
        int unitVolt;
        int nominalVolt;
        eSelectionType selType;

        /// <summary>
        /// Commercial code of the last complete load. A new load empties it first and sets it only
        /// at its end, so a load that returns early is repeated on the next call.
        /// </summary>
        string oldComCode = string.Empty;
        /// <summary>
        /// Valves keyed by application value. UpdateCoolUsrTwout and loadEnvelopes both look them
        /// up with the current application key.
        /// </summary>
        ThermostaticValveCollection tValves = new ThermostaticValveCollection();

        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // With an engine of its own, the class keeps the engine's commercial code in step with
            // every code it receives. BindToMatches is on only for checking runs.
            unitCode = "WRL_1";
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        public override void Init(ConfigEngine engine)
        {
            unitCode = "WRL_1";
            // Casts 1 when the engine binds to matches and 0 otherwise; which eSelectionType
            // members those are depends on that enum's declaration.
            selType = (eSelectionType)(engine.BindToMatches ? 1 : 0);

            unitConfig = engine;
            // A linked engine belongs to the caller, so the later methods leave its CommercialCode
            // untouched.
            isEngineLinked = true;
            Setup();
        }
        private void Setup()
        {
            //configurazione default
            COOLING_CONDENSING_MIN = 30;                    //Temperatura minima di condenscazione in modalità ACF
            COOLING_CONDENSING_MAX = 58;                    //Temperatura massima di condenscazione in modalità ACF
            COOLING_CONDENSING = 45;                        //Temperatura di condenscazione nominale in modalità ACF

            COOLING_USR_WATER_OUT_MIN = -8;                 //Temperatura di uscita acqua lato utenza minima [°C]
            COOLING_USR_WATER_OUT_MAX = 18;                 //Temperatura di uscita acqua lato utenza massima [°C]
            COOLING_USR_WATER_OUT = 7;                      //Temperatura di uscita acqua lato utenza nominale [°C]

            COOLING_USR_WATER_DT_MIN = 3;                   //Gradiente min scambiatore lato utenza [°C]
            COOLING_USR_WATER_DT_MAX = 10;                  //Gradiente max scambiatore lato utenza [°C]
            COOLING_USR_WATER_DT = 5;                       //Gradiente nominale scambiatore lato utenza [°C]

            RECOVERY_WATER_OUT_MIN = 25;                    //Recupero: Temperatura di uscita acqua dallo scambiatore LATO INTERNO
            RECOVERY_WATER_OUT_MAX = 60;
            RECOVERY_WATER_OUT = 45;

            RECOVERY_WATER_DT_MIN = 3;                      //Recupero: Gradiente Temperatura acqua scambiatore
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CondenserLess;
            UnitInfo.IsGasReversible = false;
            UnitInfo.DisableEN14511 = true;
            // Valves for the application values "°" and "Y". UpdateCoolUsrTwout takes the "Y"
            // valve's first slicer as the user water-out maximum, and loadEnvelopes splits the
            // cooling envelope with the matching valve.
            tValves.Add(new ThermostaticValve("°",  4, 1));
            tValves.Add(new ThermostaticValve("Y",  4, 0));
        }

        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last complete load: reuse the loaded DS and only refresh the data
            // that the caller may have changed.
            if (this.oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Messages left on DS after the copy stop this run before recalculating.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);

                    if (DS.Messages.Count > 0)
                    {
                        unitDS.Messages = DS.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // DS takes the caller's data set, and the cache key is emptied first, so any
                // return before the end of this branch forces a full reload next time.
                DS = unitDS;
                this.oldComCode = string.Empty;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = DS.CommercialCode;
                }

                DS.UnitSize = unitConfig.GetKey("size");
                // Stops before anything is cleared or loaded when the engine cannot parse the
                // code.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return false;
                }
                unitVersion = unitConfig.ReadDbSearchVersion();

                DS.ClearData();

                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;

                // Voltages follow the power_supply key. "M" gives 230/230, "4" gives 230 for the
                // unit and 400 nominal, and any other value gives 400/400.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "M":
                        unitVolt = 230;
                        nominalVolt = 230;
                        break;
                    case "4":
                        unitVolt = 230;
                        nominalVolt = 400;
                        break;
                    default:
                        unitVolt = 400;
                        nominalVolt = 400;
                        break;
                }

                // This message is not clearable. The code is not cached yet, so the next call
                // loads it again.
                if (!DS.LoadOldValues(unitCode, unitVersion, unitConfig.GetKey("heat_recovery")))
                {
                    DS.Messages.Add(new CalculationMessage { message = eCalcMessages.DataLoading, Clearable = false });
                    return false;
                }

                // Gives "WRL_Small.jpg", or "WRL_Small_SP.jpg" when the technical space is not
                // empty.
                DS.GeneralData.Dimensions.DrawingName = string.Format("WRL_Small{0}.jpg",
                    DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // Must follow the voltage switch, because the pump list is looked up with
                // unitVolt.
                loadPlumbingData();
                // Reached only after a complete load. The non-clearable pump message from
                // loadPlumbingData does not stop the code being cached.
                this.oldComCode = unitDS.CommercialCode;
            }

            if (CalculateToo)
            {
                // Partial recovery ("D") with application "Y" or "Z" needs a recovery inlet of at
                // least 35. For example, 30 puts a message on the caller's unitDS and returns
                // before DS is handed back, while 40 goes on with a note to check the inlet.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        if (DS.Results.Recovery.InnerExchanger.InletTemperature < 35)
                        {
                            unitDS.Messages.Add(new CalculationMessage { where = eCalcWhere.Recovery, message = eCalcMessages.TooLowInletTemp_Recovery });
                            return false;
                        }

                        DS.Results.Recovery.Messages.Add(new Tuple<ResourceManagers, string>(ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }

                // Runs for cached and fresh loads alike, and appends the calculator's messages to
                // DS.
                calcWorkingModes();
            }

            // The caller gets DS back. The result is true only if none of DS's messages, including
            // the calculator's, is an error.
            unitDS = DS;
            return !DS.Messages.HasErrors();
        }

        public override bool CanPartload()
        {
            // No part-load calculation is offered for this unit.
            return false;
        }

        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }
            // Only the first control is adjusted, as the user water-out value, so ctrls must hold
            // at least one item or the indexer throws.
            UpdateCoolUsrTwout(ctrls[0]);
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }
            // An own engine has just been given this code, so it always loads this unit's
            // envelopes. A linked engine set to a different code falls back to the base, and the
            // extra parameters are not passed on.
            return unitConfig.CommercialCode == commercialCode ? loadEnvelopes() : base.GetEnvelopes(commercialCode, mode);
        }

        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null until GetUnitData has filled DS.
            if (DS == null || unitConfig == null) { return null; }
            // The pump option name is passed only when a user pump other than "°" is configured;
            // otherwise null.
            return GetTechnicalDocument(language, unitConfig, "model", false,
                DS.Results.Cooling.Capacity,
                DS.Results.Cooling.OuterExchanger.CondensingTemperature, DS.Results.Cooling.InnerExchanger.InletTemperature, DS.Results.Cooling.InnerExchanger.OutletTemperature,
                DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber,
                DS.GeneralData.OuterExchanger.Connections(), DS.GeneralData.InnerExchanger.Connections(),
                unitConfig.IsValue("pump_user", "°") ? null : "pump_user",
                DS.Results.Cooling.InnerPumps.Count,
                DS.GeneralData.InnerExchanger.HydroKit.ExpansionNumber, DS.GeneralData.InnerExchanger.HydroKit.ExpansionCapacity,
                0, 0,
                mSystem_converter);
        }

        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<PageDocument.Document.baseElement> elements = new List<PageDocument.Document.baseElement>();
            // Before any GetUnitData call there are no notes, only an empty list.
            if (DS == null) { return elements; }

            // The operating-field alert is added only when warnings are asked for and the same
            // recovery and application case checked in GetUnitData applies.
            if (warningOnly && unitConfig.IsValue("heat_recovery", "D"))
            {
                if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                {
                    elements.Add(new PageDocument.Document.FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_checkOperatingField", language)));
                }
            }
            return elements;
        }

        #region Private methods
        private void UpdateCoolUsrTwout(control_item tbox)
        {
            double min = COOLING_USR_WATER_OUT_MIN;
            double max = COOLING_USR_WATER_OUT_MAX;
            double val = COOLING_USR_WATER_OUT;

            // Rounded to five decimals before the range test, so tiny floating-point noise at a
            // limit is not treated as out of range.
            double value = Math.Round(tbox.value, 5);

            // Application "Y" lowers the maximum to the first slicer of its thermostatic valve.
            if (unitConfig.IsValue("application", "Y")) { max = tValves.Find(unitConfig.GetKey("application")).Slicers[0]; }
            // Application "°" or partial recovery raises the minimum from -8 to 4. For example, an
            // entry of 2 is then reset to 7.
            if (unitConfig.IsValue("application", "°") || unitConfig.IsValue("heat_recovery", "D")) { min = 4; }

            // An out-of-range value is reset to the nominal 7, kept within the current limits. For
            // example, 20 against the standard 18 limit becomes 7, not 18.
            if (value < min || value > max) { tbox.value = Math.Min(Math.Max(val, min), max); }
            // The limits are written back even when the value is kept, so the control always shows
            // the current range.
            tbox.minimum_value = min;
            tbox.maximum_value = max;

        }

        private void calcWorkingModes()
        {
            UnitInfo _unitInfo = new UnitInfo();
            UnitInfo _unitInfoH = new UnitInfo();

            // Set on DS before the calculator is built, because the rule is passed in from DS.
            DS.CalculationRule = CalculationRules.none; //Nessuna limitazione da dinfo
            
            _unitInfo.Condensing_temperature = COOLING_CONDENSING;

            _unitInfo.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            _unitInfo.inner_exchanger.DT = COOLING_USR_WATER_DT;
            _unitInfo.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            _unitInfo.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            // Exchanger coefficient and flow limits come from the data loaded by LoadOldValues.
            // The temperatures and gradients come from the Setup constants.
            _unitInfo.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            _unitInfo.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            _unitInfo.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            // Both cooling polynomials depend on the size and power-supply keys read inside
            // loadPolyData.
            _unitInfo.coeff_capacity = loadPolyData(ePolyType.CondensingCapacity);
            _unitInfo.coeff_power = loadPolyData(ePolyType.CondensingAbsorbed);
            _unitInfo.hasReversedPolinomial = true;

            _unitInfo.Capacity = DS.GeneralData.Cooling.Capacity;
            _unitInfo.Power = DS.GeneralData.Cooling.Power;
            _unitInfo.Current = DS.GeneralData.Cooling.Current;
            _unitInfo.envelopes = loadEnvelopes();

            // The recovery info is filled only when recovery is requested. Otherwise an empty
            // UnitInfo is still passed to the calculator.
            if (DS.Results.Recovery.ToDo)
            {
                // Partial recovery ("D") uses the partial-recovery polynomial; any other recovery
                // option asks for the total-recovery type.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    _unitInfoH.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                    _unitInfoH.Power = -1;
                }
                else
                {
                    _unitInfoH.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);
                }
                _unitInfoH.Capacity = DS.GeneralData.Recovery.Capacity;
                _unitInfoH.hasReversedPolinomial = false;

                _unitInfoH.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                _unitInfoH.inner_exchanger.DT = RECOVERY_WATER_DT;
                _unitInfoH.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                _unitInfoH.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                _unitInfoH.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                _unitInfoH.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                _unitInfoH.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // The calculator writes its results into DS, and its messages are copied afterwards so
            // that GetUnitData can judge success on them.
            WaterToWater CW = new WaterToWater(_unitInfo, null, null, _unitInfoH, null, nominalVolt, unitVolt, DS.CalculationRule);
            CW.SkipStatusOnErrors = SkipStatusOnErrors;
            CW.Run(DS);
            DS.Messages.AddRange(CW.Messages);
        }

        private double[] loadPolyData(ePolyType unitType)
        {
            double[] coeffs = new double[10];

            switch (unitType)
            {
                case ePolyType.CondensingCapacity:

                    // The coefficients are chosen by size key. Sizes 026, 031 and 041 have
                    // separate sets for supply "M"; 051/101 and 141/071 share one set each; any
                    // other size uses the default set.
                    switch (unitConfig.GetKey("size"))
                    {
                        case "026":
                            if (unitConfig.IsValue("power_supply", "M"))
                            {
                                coeffs = new double[] { 1177.21889684979, -9.38177488040186, 41.8162551713048, 0.0562385034248747, -0.215347863480204, 0.427262932992492, -0.000947804044827043, -0.000955988231357166, -0.00462704093858011, -0.0134538957745716 };
                            }
                            else
                            {
                                coeffs = new double[] { 1336.35652095045, -19.3539638089595, 45.4135238826366, 0.255607153387744, -0.302958271600592, 0.171439168743994, -0.00222395826131129, -0.00045671940954867, -0.00119917294120413, -0.00826494617181445 };
                            }
                            break;
                        case "031":
                            if (unitConfig.IsValue("power_supply", "M"))
                            {
                                coeffs = new double[] { 1125.64327988479, -2.65506144692156, 38.4376222168162, -0.127589937495782, -0.0879635844718605, 0.164906396258628, 0.000492479147328035, -0.00231322120591163, -0.00335221475785651, -0.00561734446330191 };
                            }
                            else
                            {
                                coeffs = new double[] { 1432.62660404399, -20.1668000611865, 44.3729142062233, 0.259978439337971, -0.413082673707925, -0.0799283625919436, -0.00274375991145563, 0.00227817491937967, -0.00426697720514806, -0.00294207427661628 };
                            }
                            break;
                        case "041":
                            if (unitConfig.IsValue("power_supply", "M"))
                            {
                                coeffs = new double[] { 2153.62805767827, -70.9775233073999, 46.9478230938378, 1.38922374467389, -0.299974982378227, 0.137064873134588, -0.010927976720522, -0.00135871826014296, 0.00279072768908211, -0.0138724696890926 };
                            }
                            else
                            {
                                coeffs = new double[] { 1344.0836679503, -12.3081756899059, 55.8922960109616, -0.0330226964213646, -0.629255272863568, 0.379388023086877, 0.000569070309193348, 0.00149612896874715, -0.00124599592293593, -0.0154000415242407 };
                            }
                            break;
                        case "051":
                        case "101":
                            coeffs = new double[] { 624.713553874031, 28.9072507385153, 71.3637580763788, -0.867610864982894, -0.961261095849848, 0.443588598093001, 0.00638893639073736, 0.0034522987371608, -0.00416594205028186, -0.026399412141667 };
                            break;
                        case "141":
                        case "071":
                            coeffs = new double[] { 1014.05611392763, 8.91663686918668, 57.816825598175, -0.479924793585579, -0.669220220824006, 0.267067750518265, 0.00367649862577972, 0.00159735677821733, -0.00122695021541823, -0.0157867036633767 };
                            break;
                        default:
                            coeffs = new double[] { 873.438466392199, 21.6179407909393, 44.582838772858, -0.803663779022952, -0.210006162535328, 0.323948467162644, 0.00613031718081007, -0.00232096402180718, -0.00010490295290308, -0.0178490734578831 };
                            break;
                    }

                    // Every coefficient is divided by 1000, e.g. 1177.21889684979 becomes
                    // 1.17721889684979. The loop assumes at least ten entries.
                    for (int i = 0; i <= 9; i++) { coeffs[i] = coeffs[i] / 1000; }
                    break;

                case ePolyType.CondensingAbsorbed:

                    switch (unitConfig.GetKey("size"))
                    {
                        case "026":
                            if (unitConfig.IsValue("power_supply", "M"))
                            {
                                coeffs = new double[] { 375.01586239853, 6.16117261038057, -1.46740061852017, 0.0845611097347987, 0.0309364443327825, -0.0489072888454536, 0.00216530596433231, -0.00185833268176197, 0.00380899318818565, 0.000139749296563561 };
                            }
                            else
                            {
                                coeffs = new double[] { 271.817011546095, 11.6016922403815, -2.43932236970254, -0.0311451609630297, 0.0984059524194771, -0.19299209875962, 0.00328521535900309, -0.00351928992014971, 0.00695641227197618, -0.000316095686765286 };
                            }
                            break;
                        case "031":
                            if (unitConfig.IsValue("power_supply", "M"))
                            {
                                coeffs = new double[] { 374.346446665581, 4.77121187370256, -1.54899736526148, 0.116588742285076, 0.0355598161325063, -0.0577493580916535, 0.00215342691114587, -0.00183157253078167, 0.00297583158183771, 0.0014518337169966 };
                            }
                            else
                            {
                                coeffs = new double[] { 328.251830017937, 9.16211354458458, -7.21306791544523, 0.00257200074169751, 0.302608880899632, -0.0680656699288252, 0.00307240708113887, -0.00553166113614254, 0.00499841185872645, 0.000485008728366618 };
                            }
                            break;
                        case "041":
                            if (unitConfig.IsValue("power_supply", "M"))
                            {
                                coeffs = new double[] { 582.086769412002, -3.67221221577822, -0.928794600960479, 0.277790683625447, 0.0695775574720605, -0.156340757621203, 0.000209491655241184, -0.000985936056422634, 0.00354311870337688, -0.000130861053055932 };
                            }
                            else
                            {
                                coeffs = new double[] { 594.225140924743, -4.44158011858679, 2.94198854430373, 0.306197770751074, -0.114438932018615, -0.223989254501067, -0.000162317169031745, 0.00102126158952564, 0.00561679185576976, -0.000131080414946821 };
                            }
                            break;
                        case "051":
                        case "101":
                            coeffs = new double[] { 995.834524722291, -29.129690796765, 2.51182544398494, 0.817238919999678, -0.576508257870861, -0.321978244116333, -0.00338150962012616, 0.00871860542039109, 0.0105103774369606, 0.0036893742476184 };
                            break;
                        case "141":
                        case "071":
                            coeffs = new double[] { 1013.06010293302, -32.543087850366, 2.36043474665411, 0.905227281895266, -0.0577680226615949, -0.115803030806737, -0.0042511293435242, 0.000361576928840675, 0.0037732294663639, -0.00122252227621024 };
                            break;
                        default:
                            coeffs = new double[] { 1227.15907270213, -45.413169305854, 0.468931779253606, 1.14487807069023, 0.00262876496676875, -0.0484346923010031, -0.00552791702217068, -0.000303514537870502, 0.00195169262110234, 0.000141235911339903 };
                            break;
                    }

                    // Same scaling by 1000 as for the capacity coefficients.
                    for (int i = 0; i <= 9; i++) { coeffs[i] = coeffs[i] / 1000; }
                    break;

                case ePolyType.PartialRecoveryCapacity:
                    coeffs = new double[]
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

                    // Same scaling by 1000, applied to the single partial-recovery set used for
                    // every size.
                    for (int i = 0; i <= 9; i++) { coeffs[i] = coeffs[i] / 1000; }
                    break;
            }

            return coeffs;
        }

        void loadPlumbingData()
        {
            // Option "°" has no pumps, so the pump list, electrical values and weight are left as
            // loaded.
            if (unitConfig.IsValue("pump_user", "°")) return; //no pumps in this configuration

            // Pumps are matched by unit code, size, pump option and the unit voltage chosen in
            // GetUnitData.
            DS.Results.Cooling.InnerPumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), plumbing: unitConfig.GetKey("pump_user"), unitVoltage: unitVolt);
            foreach (var pump in DS.Results.Cooling.InnerPumps)
            {
                // Each pump's maximum current is added only to a full-load or locked-rotor value
                // that is already positive. For example, an FLA of 20 with a 1.5 pump becomes
                // 21.5, while 0 stays 0.
                if (DS.GeneralData.Electrics.FLA > 0) { DS.GeneralData.Electrics.FLA += pump.MaximumInputCurrent; }
                if (DS.GeneralData.Electrics.LRA > 0) { DS.GeneralData.Electrics.LRA += pump.MaximumInputCurrent; }
            }
            // The empty weight is zeroed whenever at least one pump was found.
            if (DS.Results.Cooling.InnerPumps.Count > 0) { DS.GeneralData.Weight_empty = 0; }

            // Raised when the configured pump option matched no pump. It cannot be cleared, and
            // the code is still cached afterwards.
            if (!DS.Results.hasPumps())
            {
                DS.Messages.Add(new CalculationMessage { message = eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        List<Envelope> loadEnvelopes()
        {
            List<Envelope> list = new List<Envelope>();
            Envelope crvs;
            // The valve for the application key. Only "°" and "Y" are registered in Setup, so
            // any other application (e.g. "Z") finds none and keeps the whole envelope.
            ThermostaticValve TV = tValves.Find(unitConfig.GetKey("application"));

            //Configuration 7 (standard)
            crvs = new Envelope();
            // Six corner points of the cooling envelope. The first coordinates run from -8 to 18,
            // the same span as the user water-out limits in Setup.
            crvs.Add(-8, 30);
            crvs.Add(-8, 49);
            crvs.Add(4, 60);
            crvs.Add(18, 60);
            crvs.Add(18, 36);
            crvs.Add(10, 30);
            crvs.Type = Envelope.EnvelopeType.Standard;
            // The envelope is cut at the valve's slicer values, and the part chosen by its
            // envelope index is kept.
            if (TV != null) crvs.SplitFromXvalue(TV.Slicers, TV.EnvelopeIndex);
            list.Add(crvs, eCalcWhere.Cooling);

            return list;
        }
    }

    #endregion
}
