/*
 * Works out the operating data, envelopes and notes for the NS air-cooled, cooling-only chiller,
 * with a configuration engine decoding the commercial code. Init creates or adopts the engine and
 * then calls Setup, which fixes the temperature limits and the three thermostatic valves.
 * GetUnitData loads unit data into the shared field ke, reloading only when the commercial code
 * differs from oldComCode, then runs calcWorkingModes and sets ESEER and DCPXon. GetNotes reads
 * DCPXon and showValveChange as the latest GetUnitData and loadEnvelopes calls left them, so it is
 * meaningful only after GetUnitData has filled ke.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using PageDocument.Charting;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using static zentaVio.Generic;

namespace Selection.air_to_water
{

    /// <summary>
    /// Sets up the NS chiller for the shared selector base class: limits, pump and curve data,
    /// performance polynomials and envelopes specific to this unit.
    /// </summary>
    class NS_CO : _Base
    {

        /// <summary>
        /// Cache key for GetUnitData: a call with this same code skips reloading. It is reset to
        /// empty on each load failure, so the next call reloads.
        /// </summary>
        string oldComCode = string.Empty;
        /// <summary>
        /// Read from the engine while loading and later passed to both LoadOldValues and the curve
        /// read in calcWorkingModes.
        /// </summary>
        string unitVersion;
        /// <summary>
        /// Voltage picked from the power_supply key; it is passed to LoadPumpList and to the
        /// AirToWater calculation.
        /// </summary>
        int unitVolt;
        /// <summary>
        /// Set to 400 in every power_supply branch.
        /// </summary>
        int nominalVolt;
        /// <summary>
        /// Checking changes the limits applied by UpdateCoolTBS and UpdateCoolTWout.
        /// </summary>
        eSelectionType selType;
        /// <summary>
        /// Set by loadPlumbingData from the plumbing key; calcWorkingModes uses it to choose curve
        /// column 2 instead of 1 for the K coefficient.
        /// </summary>
        bool doublePump;
        /// <summary>
        /// Set by loadEnvelopes when valve X greys out the envelopes; GetNotes turns it into a
        /// warning.
        /// </summary>
        bool showValveChange;
        /// <summary>
        /// Valves named after values of the application key, looked up by name in loadEnvelopes and
        /// UpdateCoolTWout.
        /// </summary>
        ThermostaticValveCollection tValves = new ThermostaticValveCollection();


        /// <summary>
        /// Builds a fresh engine from the unit code. BindToMatches is on only when checking, and
        /// isEngineLinked false lets later methods write the commercial code into the engine.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = "NS";
            selType = sel_type;
            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code) { BindToMatches = sel_type == eSelectionType.Checking, CommercialCode = commercial_code };
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Adopts an existing engine and infers the selection type from its BindToMatches flag;
        /// isEngineLinked true keeps later methods from overwriting its commercial code.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = "NS";
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selecting;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Fixes the defaults and ranges used by the option clamps and calculations, for example
        /// cooling air -10 to 48 with default 35, and water outlet -6 to 15 with default 7.
        /// </summary>
        private void Setup()
        {
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 48;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = -6;
            COOLING_WATER_OUT_MAX = 15;
            COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3.5;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;
        
            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 55;
            RECOVERY_WATER_OUT = 50;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingOnly;            

            // Cleared here; only loadEnvelopes sets it.
            showValveChange = false;
            // Valve "°" is the one UpdateCoolTWout matches to raise the outlet minimum to 4 when
            // checking.
            tValves.Add(new ThermostaticValve("°", 4, 1));
            tValves.Add(new ThermostaticValve("X", 4, 1));
            // Valve Y's first slicer becomes the outlet maximum and default in UpdateCoolTWout.
            tValves.Add(new ThermostaticValve("Y", 4, 0));
        }


        /// <summary>
        /// Returns false on a parse error, a data-loading failure, messages left by the cached
        /// copy, or a low recovery inlet temperature; otherwise it returns whether ke holds no
        /// error messages. On success unitDS receives ke.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last load: the loaded data is reused and only the working values
            // are refreshed.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Passes the cached ke by reference to unitDS.ClearAndCopyDataButKeepingPumps;
                    // any messages ke then holds are handed back through unitDS and the call
                    // fails.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages; return false;
                    }
                }
            }
            else
            {
                // A new code: ke takes the caller's data and the code is remembered before
                // loading, so every failure path below must clear oldComCode again.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked) unitConfig.CommercialCode = ke.CommercialCode;
                ke.UnitSize = unitConfig.GetKey("size");

                // A code the engine cannot parse stops loading before the version is read.
                // oldComCode is cleared, so the next call with the same code loads again instead of
                // taking the cached branch.
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError) { oldComCode = string.Empty; return false; }
                    
                // The version is read before ClearData and LoadOldValues because LoadOldValues
                // needs it.
                unitVersion = unitConfig.ReadDbSearchVersion();

                ke.ClearData();


                // Keys "2" and "4" give a 230 V unit and keys "5" and "9" give 500 V. Any other
                // key, including an empty one, gives 400 V.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "2": case "4":
                        unitVolt = 230;
                        nominalVolt = 400;
                        break;
                    case "5": case "9":
                        unitVolt = 500;
                        nominalVolt = 400;
                        break;
                    default:
                        unitVolt = 400;
                        nominalVolt = 400;
                        break;
                }



                // A failed load adds a non-clearable DataLoading message and resets the cache key.
                if (!ke.LoadOldValues(unitCode, unitVersion, unitConfig.GetKey("heat_recovery"), null, null))
                {
                    ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.DataLoading, Clearable = false });
                    oldComCode = string.Empty;
                    return false;
                }

                //read data
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Inlet is outlet plus the default difference: 7 + 5 = 12.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                // A non-empty technical space adds the "_SP" suffix to the drawing name.
                ke.GeneralData.Dimensions.DrawingName = string.Format("Square_ExposedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // Runs after LoadOldValues because it adds pump currents to the FLA and LRA values
                // that call loaded.
                loadPlumbingData();

                //manage options
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    // Coil option R or S zeroes both the empty and working weights.
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }

                if (unitConfig.IsValue("fan_group", "J"))
                {
                    // Fan group J zeroes the weights the same way.
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }


            //do calculations
            if (CalculateToo)
            {
                // Partial recovery (D) with application Y or Z needs a recovery inlet of at least
                // 35. A lower value fails the call; 35 or above adds a reminder note instead.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                        {
                            unitDS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Recovery, message = eCalcMessages.TooLowInletTemp_Recovery });
                            return false;
                        }
                        else ke.Results.Recovery.Messages.Add(new Tuple<ResourceManagers, string>(ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }


                // Also resets showValveChange through loadEnvelopes and sets DCPXon.
                calcWorkingModes();
            }


            //calculate ESEER
            if (ke.CalculationRule == CalculationRules.EN14511_2013)
            {
                ISDIAGRAMS dati;
                // ESEER is read from curve set "1" even when CalculateToo is false: cell [1,2,2]
                // with pumps, [1,2,1] without.
                wLetturaCurva(unitCode, unitConfig.GetKey("size"), string.Empty, out dati, "1", string.Empty);
                if (ke.Results.Cooling.Pumps.Count > 0) ke.GeneralData.Cooling.ESEER = dati.Curv.C[1, 2, 2];
                else ke.GeneralData.Cooling.ESEER = dati.Curv.C[1, 2, 1];
            }


            //load local DCP
            if (unitConfig.IsValue("fan_group", "J") | unitConfig.IsValue("version", "L") | unitConfig.IsValue("version", "E") | unitConfig.IsValue("heat_recovery", "D") ) DCPXon = false;

            // Hands the loaded and calculated data back to the caller.
            unitDS = ke;

            return !ke.Messages.HasErrors();
        }

        public override bool CanPartload()
        {
            // Part-load calculation is never offered for this unit.
            return false;
        }

        public override bool hasFanSpeedControl()
        {
            // True for fan group J or version L or E, the same options that also force DCPXon off
            // in GetUnitData.
            return unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E");
        }

        #region Public functions

        /// <summary>
        /// Expects at least two controls: index 0 holds the cooling air temperature and index 1 the
        /// water outlet temperature.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            //set engine
            if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;


            //update textboxes
            UpdateCoolTBS(ctrls[0]);
            // Each update may reset the control's value and always rewrites its minimum and
            // maximum.
            UpdateCoolTWout(ctrls[1]);
        }


        /// <summary>
        /// When the engine is not linked it has just been given the code, so the local envelopes
        /// are returned. A linked engine holding another code falls back to the base class. The
        /// mode and parameters are not used locally.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            //set engine
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;

            if (unitConfig.CommercialCode == commercialCode) return loadEnvelopes();
            else return base.GetEnvelopes(commercialCode, mode);
        }


        /// <summary>
        /// Returns an empty list when no data is loaded or when warningOnly is false.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> notes = new List<baseElement>();
            if (ke == null) return notes;

            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                        notes.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_checkOperatingField", language)));
                }

                // Reflects the last loadEnvelopes run, which GetEnvelopes or calcWorkingModes may
                // have triggered.
                if (showValveChange)
                    notes.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_valveX", language)));

                // The localized note is a format string that receives the accessory name DCPX.
                if (DCPXon) notes.Add(new FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
            }

            return notes;
        }
        #endregion


        #region Private functions

        /// <summary>
        /// Clamps the cooling air control. Values outside the range reset to the default 35, not to
        /// the nearest limit. When checking, version A or E keeps 48 (46 for sizes 5402 and 5702)
        /// and any other version caps at 42. A check with version L and a value of 45 therefore
        /// resets to 35.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox)
        {
            double a = COOLING_AIR_MIN;
            double b = COOLING_AIR_MAX;
            double c = COOLING_AIR;
            // Rounding to 5 decimals keeps floating-point noise on a limit value from triggering a
            // reset.
            double d = Math.Round(tbox.value, 5);

            //check upgrade of CB version
            if (selType == eSelectionType.Checking)
            {
                if (unitConfig.IsValue("version", "A") || unitConfig.IsValue("version", "E"))
                {
                    if (unitConfig.IsValue("size", "5402") | unitConfig.IsValue("size", "5702")) b = 46;
                } 
                else b = 42;
            }

            if (d < a | d > b) tbox.value = c;
            tbox.minimum_value = a;
            tbox.maximum_value = b;
        }


        /// <summary>
        /// Clamps the water outlet control the same way. When checking, application "°" raises the
        /// minimum to 4, and application Y lowers the maximum to valve Y's first slicer and makes
        /// it the default.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            double a = COOLING_WATER_OUT_MIN;
            double b = COOLING_WATER_OUT_MAX;
            double c = COOLING_WATER_OUT;
            double d = Math.Round(tbox.value, 5);

            //check upgrade of CB version
            if (selType == eSelectionType.Checking)
            {
                if (unitConfig.IsValue("application", "°")) a = 4;

                if (unitConfig.IsValue("application", "Y"))
                {
                    b = tValves.Find("Y").Slicers[0];
                    c = b;
                }
            }

            if (d < a | d > b) tbox.value = c;
            tbox.minimum_value = a;
            tbox.maximum_value = b;
        }


        /// <summary>
        /// Gathers cooling and optional recovery settings, runs the AirToWater calculation on ke,
        /// and appends its messages to ke.
        /// </summary>
        private void calcWorkingModes()
        {
            //get curve coefficients
            ISDIAGRAMS dati;
            // Curve set "2" with the unit version, in contrast with set "1" for ESEER.
            wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out dati, "2", string.Empty);


            //manage settings
            AirToWater.UnitInfo cooling = new AirToWater.UnitInfo
            {
                WaterOut_temperature = COOLING_WATER_OUT,
                DT = COOLING_WATER_DT,
                DT_min = COOLING_WATER_DT_MIN,
                DT_max = COOLING_WATER_DT_MAX
            };

            // With pumps, the K coefficient comes from the curve cells of the single or double
            // pump column. Without pumps it comes from the exchanger data.
            if (ke.Results.Cooling.Pumps.Count > 0)
            {
                if (doublePump) cooling.Kcoefficient = Calculator.CalcKcoeff((int)dati.Curv.C[1, 1, 2], dati.Curv.C[1, 2, 2]);
                else cooling.Kcoefficient = Calculator.CalcKcoeff((int)dati.Curv.C[1, 1, 1], dati.Curv.C[1, 2, 1]);
            }
            else cooling.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;

            cooling.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            cooling.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            cooling.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            cooling.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);

            cooling.Capacity = ke.GeneralData.Cooling.Capacity;
            cooling.Power = ke.GeneralData.Cooling.Power;
            cooling.Current = ke.GeneralData.Cooling.Current;

            cooling.Air_temperature = COOLING_AIR;

            // Setpoint interpolated from the outlet temperature between the points (4, 30) and (5,
            // 20); an outlet of 4.5 gives 25.
            cooling.DCPsetpoint = Calculator.InterpolazioneLineare(new double[] { 4, 5 }, new double[] { 30, 20 }, ke.Results.Cooling.WaterExchanger.OutletTemperature);
            // Also recomputes showValveChange from the current outlet temperature.
            cooling.envelopes = loadEnvelopes();



            // Stays empty unless recovery is requested. Partial recovery D loads capacity
            // coefficients only, while total recovery also loads absorbed power.
            AirToWater.UnitInfo recovery = new AirToWater.UnitInfo();

            if (ke.Results.Recovery.ToDo)
            {
                if (unitConfig.IsValue("heat_recovery", "D")) recovery.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                else
                {
                    recovery.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);
                    recovery.coeff_power = loadPolyData(ePolyType.TotalRecoveryAbsorbed);
                }

                recovery.Capacity = ke.GeneralData.Recovery.Capacity;
                recovery.Power = ke.GeneralData.Recovery.Power;
                recovery.WaterOut_temperature = RECOVERY_WATER_OUT;
                recovery.DT = RECOVERY_WATER_DT;
                recovery.DT_min = RECOVERY_WATER_DT_MIN;
                recovery.DT_max = RECOVERY_WATER_DT_MAX;
                recovery.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recovery.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recovery.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }



            //do calculations
            AirToWater canvas = new AirToWater(cooling, null, null, recovery, nominalVolt, unitVolt, ke.CalculationRule);
            canvas.SkipStatusOnErrors = SkipStatusOnErrors;
            canvas.Run(ke);
            // GetUnitData may still force this off afterwards.
            DCPXon = canvas.IsDCPactive;
            ke.Messages.AddRange(canvas.Messages);

        }


        /// <summary>
        /// Picks ten polynomial coefficients by type and, for cooling, by version (°, L, A, or any
        /// other). An unlisted type leaves ten zeros.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double[] coeffs = new double[10];

            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                    if (unitConfig.IsValue("version", "°")) coeffs = new double[] { 910.573828936842, 39.4172632310368, 1.72264724044849, 0.0324647070060892, 0.0655607107545135, -0.218195489999296, 0.000929184515952791, -0.00168466260536238, -0.00646972644013111, 0.00138248252401091 };
                    else if (unitConfig.IsValue("version", "L")) coeffs = new double[] { 1512.67127228789, 31.4862279099121, -61.1665940687261, -0.075838741306177, 0.374865863177398, 1.81086800780643, 0.00163795141863031, 0.00160934646922369, -0.00822379687114894, -0.0194593726494384 };
                    else if (unitConfig.IsValue("version", "A")) coeffs = new double[] { 1026.92884106, 35.1378401781765, -9.56874976721755, -0.0130272803931518, 0.371911714348145, 0.118529851547563, 0.00346587818536605, -0.000881790794017999, -0.0114630361957384, -0.00182792055076223 };
                    else coeffs = new double[] { 1374.45242779214, 34.584787474914, -46.2960174448428, -0.0143852637717512, 0.190001450478415, 1.28613375737461, 0.00223298098082253, -0.00116632045467606, -0.00512953026306441, -0.013434639910979 };
                    break;
                case ePolyType.CoolingAbsorbed:
                    if (unitConfig.IsValue("version", "°")) coeffs = new double[] { 192.87866575026, 24.3211819966523, 36.9887316744247, -0.0793200579052777, -1.16197642909315, -0.646459960789652, -0.00282564763642691, 0.00465243058705188, 0.0216550009152671, 0.00552234991043645 };
                    else if (unitConfig.IsValue("version", "L")) coeffs = new double[] { 745.131262899454, 18.9648171032431, -27.1055786655268, -0.0557905063738006, -0.588668388269001, 1.48648883103854, -0.0016586437024868, 0.00265805898770007, 0.00981471135305475, -0.0164265656714602 };
                    else if (unitConfig.IsValue("version", "A")) coeffs = new double[] { 280.812572106942, 19.2201176868818, 27.478211851072, -0.191035992354478, -0.655584802391665, -0.38827392831057, 0.00146705342913493, 0.00588147337128376, 0.0116868556432068, 0.00370299282099168 };
                    else coeffs = new double[] { 740.948896928711, 9.57485861275623, -21.287568245421, -0.0409157229169838, -0.00317932937249986, 1.12444081193672, 7.72294301416489E-06, 0.00108206035174359, 0.00148075034953104, -0.0110127581569425 };
                    break;
                case ePolyType.PartialRecoveryCapacity:
                    coeffs = new double[] { 3736.48538492631, -77.5177989697168, -25.5456216957933, -0.100658997622128, 1.98332653082614, -0.520096371947085, 0.00366512333920468, -0.0110969387786174, -0.0107244897949145, 0.00951851851871983 };
                    break;
                case ePolyType.TotalRecoveryCapacity:
                    coeffs = new double[] { 2872.56141103457, 61.0106203732275, -138.819927237348, 3.09360118507716, -2.3687857276124, 3.32714278006636, -0.103298611047267, 0.00330357150937504, 0.0252857144227165, -0.0277777771852436 };
                    break;
                case ePolyType.TotalRecoveryAbsorbed:
                    coeffs = new double[] { -2461.97863008539, -25.5390296573247, 209.107288809279, 0.279563492599098, 1.41178572476456, -4.59619040971242, -0.0118634259095812, 0.00544642854772471, -0.0187142858313368, 0.0366666661555223 };
                    break;

            }

            // Every coefficient is divided by 1000, so a stored 1500 becomes 1.5.
            for (int i = 0; i <= 9; i++) coeffs[i] = coeffs[i] / 1000;
            return coeffs;
        }

        /// <summary>
        /// Plumbing "00" means no pumps and skips everything below.
        /// </summary>
        private void loadPlumbingData()
        {
            if (unitConfig.IsValue("plumbing", "00")) return;

            //get pump consumption
            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("plumbing"), unitVolt);

            //update pump current
            foreach (Aldenex.ChillerSelector.pumpData pump in ke.Results.Cooling.Pumps)
            {
                // Each pump's maximum current is added to FLA and LRA only when those values are
                // already positive.
                if (ke.GeneralData.Electrics.FLA > 0) ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0) ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
            }

            switch (unitConfig.GetKey("plumbing"))
            {
                // These plumbing codes mark a double pump.
                case "PB": case "PD": case "PF": case "PH": case "PK": case "PO": case "PQ":
                    doublePump = true;
                    break;
                default:
                    doublePump = false;
                    break;

            }

            // A plumbing code with no matching pump adds a non-clearable message.
            if (!ke.Results.hasPumps()) ke.Messages.Add(new CalculationMessage()
            {
                message = eCalcMessages.PumpMissedMatch,
                Clearable = false
            });
        }


        /// <summary>
        /// Builds the standard envelope and the low-temperature envelope as (water outlet, air)
        /// points. The top air limit is 42 for version ° or L, 46 for sizes 5402 and 5702, and 48
        /// otherwise.
        /// </summary>
        private List<Envelope> loadEnvelopes()
        {
            List<Envelope> envelopes = new List<Envelope>();
            Envelope newOne;

            // The application key must match a valve added in Setup (°, X or Y). Any other key
            // leaves valveUsed null, and the envelopes are then returned without splitting.
            ThermostaticValve valveUsed = tValves.Find(unitConfig.GetKey("application"));
            // Reset on every call so a stale flag does not survive a change of application or
            // outlet.
            showValveChange = false;

            newOne = new Envelope();
            if (unitConfig.IsValue("version", "°") | unitConfig.IsValue("version", "L"))
            {
                newOne.Add(-6, 30);
                newOne.Add(-6, 42);
                newOne.Add(7, 42);
                newOne.Add(15, 38);
                newOne.Add(15, 20);
                newOne.Add(5, 20);
                newOne.Add(4, 30);
            }
            else if (unitConfig.IsValue("size", "5402") | unitConfig.IsValue("size", "5702"))
            {
                newOne.Add(-6, 30);
                newOne.Add(-6, 46);
                newOne.Add(7, 46);
                newOne.Add(15, 42);
                newOne.Add(15, 20);
                newOne.Add(5, 20);
                newOne.Add(4, 30);
            }
            else
            {
                newOne.Add(-6, 30);
                newOne.Add(-6, 48);
                newOne.Add(7, 48);
                newOne.Add(15, 44);
                newOne.Add(15, 20);
                newOne.Add(5, 20);
                newOne.Add(4, 30);
            }

            newOne.LocalizationTag = "std";
            newOne.Type = Envelope.EnvelopeType.Standard;
            envelopes.Add(newOne, eCalcWhere.Cooling);


            newOne = new Envelope();
            newOne.Add(-6, -10);
            newOne.Add(-6, 30);
            newOne.Add(4, 30);
            newOne.Add(5, 20);
            newOne.Add(15, 20);
            newOne.Add(15, -10);

            newOne.LocalizationTag = "dcp";
            newOne.Type = Envelope.EnvelopeType.LowTemperature;
            // The low-temperature envelope is still built for fan group J but is hidden.
            newOne.Hide = unitConfig.IsValue("fan_group", "J");
            envelopes.Add(newOne, eCalcWhere.Cooling);


            // Valve X with loaded data and an active cooling outlet below its first slicer shows
            // each envelope dashed and unfilled and raises showValveChange. In every other case
            // each envelope is split at the valve's slicers.
            if (valveUsed != null)
            foreach (Envelope env in envelopes)
            {
                if (valveUsed.Name == "X" && ke != null)
                {
                    if (ke.Results.Cooling.ToDo && ke.Results.Cooling.WaterExchanger.OutletTemperature < valveUsed.Slicers[0])
                    {
                        env.BorderDashStyle = DashStyleType.Dash;
                        env.Fill = false;
                        showValveChange = true;
                    }
                    else env.SplitFromXvalue(valveUsed.Slicers, valveUsed.EnvelopeIndex);
                }
                else env.SplitFromXvalue(valveUsed.Slicers, valveUsed.EnvelopeIndex);
            }

            return envelopes;
        }
        #endregion
    }
}
