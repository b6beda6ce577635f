/*
 * Configures and calculates a water-to-water unit with unit code "WSB": it binds a configuration
 * engine to a commercial code, loads the unit's data once per code, and runs cooling, heating and
 * recovery through a WaterToWater calculator. One of the Init overloads must run first, because
 * Setup fills the temperature limits and the valve list that later calls read. GetUnitData is the
 * main path: it caches DS per commercial code, picks supply voltages, calls calcWorkingModes, and
 * then sets ESEER and the Eurovent certification. loadEnvelopes sets the showValveChange flag, and
 * GetNotes reads it later to add a warning.
 */
using System;
using System.Collections.Generic;
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using static PageDocument.Document;
using PageDocument.Charting;
using zentaVio;

namespace Selection.water_to_water
{
    /// <summary>
    /// Keeps loaded unit data in DS between calls, so each instance follows one commercial code at
    /// a time and reloads only when the code changes.
    /// </summary>
    class WSB_CO : _Base
    {
        /// <summary>
        /// Commercial code whose data is currently loaded in DS; an empty value means nothing valid
        /// is loaded, which forces the load branch of GetUnitData.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Valve entries looked up by the value of the "application" key in loadEnvelopes; Setup
        /// fills it.
        /// </summary>
        private ThermostaticValveCollection tValves = new ThermostaticValveCollection();
        /// <summary>
        /// Version string from the configuration engine, passed to LoadOldValues when data is
        /// loaded.
        /// </summary>
        private string unitVersion;
        /// <summary>
        /// Unit and nominal voltages are set from the "power_supply" key in GetUnitData and passed
        /// to the WaterToWater constructor.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        private zentaVio.Generic.eSelectionType selType;
        /// <summary>
        /// Read from the loaded data when a code is loaded, then used on every GetUnitData call to
        /// add or remove the Eurovent certification.
        /// </summary>
        private bool isEuroventCertified;
        /// <summary>
        /// Set to true only by loadEnvelopes, reset by Setup and calcWorkingModes, and read by
        /// GetNotes.
        /// </summary>
        private bool showValveChange;

        /// <summary>
        /// Builds its own engine from unit_code, so isEngineLinked is false and later calls write
        /// the commercial code into the engine themselves; matches are bound only for Checking
        /// selections.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            this.unitCode = "WSB";
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            this.isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Uses an engine shared with the caller: the selection type follows the engine's
        /// BindToMatches, and isEngineLinked true stops later calls from overwriting the engine's
        /// CommercialCode.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            this.unitCode = "WSB";
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selection;
            unitConfig = engine;
            this.isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Fills the default temperatures and the limits for each mode and exchanger. Heating
        /// mirrors cooling: the heating geo side takes the cooling user range (-6 to 16, DT 3 to
        /// 10) and the heating user side takes the cooling geo range (25 to 60, DT 3 to 20).
        /// </summary>
        private void Setup()
        {
            COOLING_GEO_WATER_OUT_MIN = 25;
            COOLING_GEO_WATER_OUT_MAX = 60;
            COOLING_GEO_WATER_OUT = 35;
            COOLING_GEO_WATER_DT_MIN = 3;
            COOLING_GEO_WATER_DT_MAX = 20;
            COOLING_GEO_WATER_DT = 5;

            COOLING_USR_WATER_OUT_MIN = -6;
            COOLING_USR_WATER_OUT_MAX = 16;
            COOLING_USR_WATER_OUT = 7;
            COOLING_USR_WATER_DT_MIN = 3;
            COOLING_USR_WATER_DT_MAX = 10;
            COOLING_USR_WATER_DT = 5;

            HEATING_GEO_WATER_OUT_MIN = COOLING_USR_WATER_OUT_MIN;
            HEATING_GEO_WATER_OUT_MAX = COOLING_USR_WATER_OUT_MAX;
            HEATING_GEO_WATER_OUT = 7;
            HEATING_GEO_WATER_DT_MIN = COOLING_USR_WATER_DT_MIN;
            HEATING_GEO_WATER_DT_MAX = COOLING_USR_WATER_DT_MAX;
            HEATING_GEO_WATER_DT = 3;

            HEATING_USR_WATER_OUT_MIN = COOLING_GEO_WATER_OUT_MIN;
            HEATING_USR_WATER_OUT_MAX = COOLING_GEO_WATER_OUT_MAX;
            HEATING_USR_WATER_OUT = 45;
            HEATING_USR_WATER_DT_MIN = COOLING_GEO_WATER_DT_MIN;
            HEATING_USR_WATER_DT_MAX = COOLING_GEO_WATER_DT_MAX;
            HEATING_USR_WATER_DT = 5;

            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 60;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = Families.WaterCondensed;
            UnitInfo.Type = Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = false;
            showValveChange = false;

            // The two names match values of the "application" key; UpdateCoolUsrTwout also tests
            // "°", and loadEnvelopes treats "X" specially.
            tValves.Add(new ThermostaticValve("°", 4, 1));
            tValves.Add(new ThermostaticValve("X", 4, 1));
        }

        /// <summary>
        /// Either reuses DS for the same commercial code or loads fresh data for a new one, then
        /// optionally recalculates, sets ESEER and certification, and hands DS back through unitDS.
        /// Returns true only when DS holds no error messages.
        /// </summary>
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            // Cached branch: the data for this code is already in DS.
            if (oldComCode == unitDS.CommercialCode)
            {
                // Only an owned engine is pointed at the code; a linked engine is left as the
                // caller set it.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Refreshes DS from the caller's structure through
                    // ClearAndCopyDataButKeepingPumps, so the pump data is kept.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);
                    // Any message at all stops here, not only errors, whereas the final return
                    // checks only for errors.
                    if (DS.Messages.Count > 0)
                    {
                        unitDS.Messages = DS.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // DS takes on the caller's structure, and oldComCode records the code once loaded
                // so the next call with the same code can take the cached branch above.
                DS = unitDS;
                // Cleared until the load succeeds, so a failure at any step below makes the next
                // call load again instead of reusing half-loaded data.
                oldComCode = string.Empty;
                if (!isEngineLinked) { unitConfig.CommercialCode = DS.CommercialCode; }
                DS.UnitSize = unitConfig.GetKey("size");
                // A code that cannot be parsed stops here, before ReadDbSearchVersion and ClearData
                // touch DS. oldComCode stays empty.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) { return false; }

                // Read only after the parse check, because the version depends on a code the
                // engine could parse.
                unitVersion = unitConfig.ReadDbSearchVersion();

                // azzeramento dati risultanti dal DB - NON AZZERARE dopo il caricamento
                DS.ClearData();

                // Picks the voltages from the power_supply key: "2" or "4" gives 230, "5" or "9"
                // gives 500, and any other value gives 400; the nominal value is 400 in every
                // case. For example, key "9" gives unitVolt 500 and nominalVolt 400.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "2":
                    case "4":
                        unitVolt = 230;
                        nominalVolt = 400;
                        break;
                    case "5":
                    case "9":
                        unitVolt = 500;
                        nominalVolt = 400;
                        break;
                    default:
                        unitVolt = 400;
                        nominalVolt = 400;
                        break;
                }

                // caricamento dati dal DB - NON AZZERARE dopo il caricamento
                if (!DS.LoadOldValues(this.unitCode, unitVersion, unitConfig.GetKey("heat_recovery"), null, null))
                {
                    // The message is marked not clearable, and oldComCode stays empty, so the next
                    // call retries the load.
                    DS.Messages.Add(new Generic.CalculationMessage { message = Generic.eCalcMessages.DataLoading, Clearable = false });
                    return false;
                }

                // Captured here from the freshly loaded certifications, before the lines below may
                // remove Eurovent from DS.
                isEuroventCertified = zentaVio.Generic.CheckCertification(DS.Certifications, "EUROVENT");

                // Adds a "_SP" suffix when the technical space is not empty: an empty space gives
                // "WaterFrames_Big.jpg", otherwise "WaterFrames_Big_SP.jpg".
                DS.GeneralData.Dimensions.DrawingName = string.Format("WaterFrames_Big{0}.jpg", (DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"));
                // Recorded only after every load step succeeded, which enables the cached branch
                // for the next call.
                oldComCode = unitDS.CommercialCode;
            }

            // With CalculateToo false the working modes are not recalculated, but the ESEER and
            // certification steps below still run on DS.
            if (CalculateToo) { calcWorkingModes(); }

            // Only under the EN14511_2013 rule is ESEER reset to 0 and then taken from the curve
            // read, when that read succeeds; under other rules it keeps the loaded value.
            if (DS.CalculationRule == CalculationRules.EN14511_2013)
            {
                DS.GeneralData.Cooling.ESEER = 0;
                zentaVio.Generic.ISDIAGRAMS idsEsp;
                if (zentaVio.Generic.wLetturaCurva(this.unitCode, unitConfig.GetKey("size"), string.Empty, out idsEsp, "1", string.Empty))
                {
                    DS.GeneralData.Cooling.ESEER = idsEsp.Curv.C[1, 2, 1];
                }
            }

            // Eurovent is kept only when cooling is calculated and the loaded data carried the
            // certification; a run without cooling removes it.
            if (DS.Results.Cooling.ToDo && isEuroventCertified)
            {
                DS.Certifications = zentaVio.Generic.AddCertification(DS.Certifications, "EUROVENT");
            }
            else
            {
                DS.Certifications = zentaVio.Generic.RemoveCertification(DS.Certifications, "EUROVENT");
            }

            // The caller gets DS back even on the cached path, where DS may hold new calculation
            // results.
            unitDS = DS;

            // se ci sono errori nella lista messaggi deve ritornare false!
            // per questo motivo ho inserito il controllo sui messaggi
            return !DS.Messages.HasErrors();
        }

        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// ctrls needs at least three items in a fixed order: cooling geo outlet, cooling user
        /// outlet, recovery outlet.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked) { unitConfig.CommercialCode = commercial_code; }
            UpdateCoolGeoTwout(ctrls[0]);
            UpdateCoolUsrTwout(ctrls[1]);
            UpdateRecoveryTwout(ctrls[2]);
        }

        /// <summary>
        /// parameters[0] is used as the outlet temperature, so at least one parameter is required.
        /// Local envelopes are used only when the engine reports the requested code; with a linked
        /// engine on another code this falls back to the base version.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) { unitConfig.CommercialCode = commercialCode; }
            return ((unitConfig.CommercialCode == commercialCode) ? loadEnvelopes(mode, parameters[0]) : base.GetEnvelopes(commercialCode, mode));
        }

        /// <summary>
        /// Returns an empty list when nothing is loaded; otherwise the only note is the valve
        /// warning, added when warnings are asked for and the last loadEnvelopes call set
        /// showValveChange.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> notes = new List<baseElement>();

            if (DS == null) { return notes; }
            if (warningOnly && showValveChange)
            {
                notes.Add(new FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "alert_valveX", language)));
            }

            return notes;
        }

        /// <summary>
        /// Rounds to five decimals before comparing, so tiny floating-point noise at a limit does
        /// not reset the value. Bounds are inclusive, and an out-of-range value is replaced by the
        /// default. Size 2802 lowers the maximum to 55: for example, 57 is reset to 35.
        /// </summary>
        private void UpdateCoolGeoTwout(control_item tbox)
        {
            double t_min = COOLING_GEO_WATER_OUT_MIN;
            double t_max = COOLING_GEO_WATER_OUT_MAX;
            double value = COOLING_GEO_WATER_OUT;
            double ctrlVal = Math.Round(tbox.value, 5);

            if (unitConfig.IsSizeEqualTo("2802")) { t_max = 55; }

            if (ctrlVal < t_min || ctrlVal > t_max) { tbox.value = value; }
            tbox.minimum_value = t_min;
            tbox.maximum_value = t_max;
        }

        /// <summary>
        /// Application "°" raises the minimum to 4, so a value of 2 is reset to the default 7,
        /// while -6 to 16 stays allowed for other applications.
        /// </summary>
        private void UpdateCoolUsrTwout(control_item tbox)
        {
            double t_min = COOLING_USR_WATER_OUT_MIN;
            double t_max = COOLING_USR_WATER_OUT_MAX;
            double value = COOLING_USR_WATER_OUT;
            double ctrlVal = Math.Round(tbox.value, 5);

            if (unitConfig.IsValue("application", "°")) { t_min = 4; }

            if (ctrlVal < t_min || ctrlVal > t_max) { tbox.value = value; }
            tbox.minimum_value = t_min;
            tbox.maximum_value = t_max;
        }

        /// <summary>
        /// Heat recovery "D" lowers the maximum to 50: a value of 55 is reset to 45, and values
        /// from 40 to 50 are kept.
        /// </summary>
        private void UpdateRecoveryTwout(control_item tbox)
        {
            double t_min = RECOVERY_WATER_OUT_MIN;
            double t_max = RECOVERY_WATER_OUT_MAX;
            double value = RECOVERY_WATER_OUT;
            double ctrlVal = Math.Round(tbox.value, 5);

            if (unitConfig.IsValue("heat_recovery", "D")) { t_max = 50; }

            if (ctrlVal < t_min || ctrlVal > t_max) { tbox.value = value; }
            tbox.minimum_value = t_min;
            tbox.maximum_value = t_max;
        }

        /// <summary>
        /// Builds the input for each working mode from the defaults and from DS, runs the
        /// calculator on DS and appends its messages. DS must already be loaded, because its
        /// exchanger and capacity data are read without checks.
        /// </summary>
        private void calcWorkingModes()
        {
            // inizializzazione modeInfo
            WaterToWater.UnitInfo modeInfoCool = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo modeInfoHeat = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo modeInfoRec = new WaterToWater.UnitInfo();

            // inizializzazione check-status
            showValveChange = false;

            // inizializzazione calcolo
            modeInfoCool.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            // The outer exchanger takes the cooling geo defaults and limits, and its flow limits
            // and coefficient come from the loaded data.
            modeInfoCool.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            modeInfoCool.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            modeInfoCool.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            modeInfoCool.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            modeInfoCool.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            modeInfoCool.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            modeInfoCool.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            modeInfoCool.inner_exchanger.DT = COOLING_USR_WATER_DT;
            modeInfoCool.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            modeInfoCool.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            modeInfoCool.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            modeInfoCool.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            modeInfoCool.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            // The rated capacity, power and current come from the loaded cooling data.
            modeInfoCool.Capacity = DS.GeneralData.Cooling.Capacity;
            modeInfoCool.Power = DS.GeneralData.Cooling.Power;
            modeInfoCool.Current = DS.GeneralData.Cooling.Current;
            modeInfoCool.hasReversedPolinomial = false;

            modeInfoCool.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            modeInfoCool.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);

            // The cooling envelope is checked against the inner-exchanger outlet temperature
            // already stored in DS, and this call may set showValveChange.
            modeInfoCool.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling, DS.Results.Cooling.InnerExchanger.OutletTemperature);

            // When heating is not calculated, modeInfoHeat stays a freshly constructed object.
            if (DS.Results.Heating.ToDo)
            {
                // Heating starts as a deep copy of the cooling input, so the exchanger settings
                // carry over without sharing objects with modeInfoCool.
                modeInfoHeat = modeInfoCool.DeepCopy();

                modeInfoHeat.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
                modeInfoHeat.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);

                // The heating envelope uses the heating outlet temperature from DS; this second
                // call can also set showValveChange.
                modeInfoHeat.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating, DS.Results.Heating.InnerExchanger.OutletTemperature);
            }

            if (DS.Results.Recovery.ToDo)
            {
                // Heat recovery "D" loads the partial recovery coefficients and sets Power; every
                // other value loads the total recovery ones.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    modeInfoRec.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                    modeInfoRec.Power = -1;
                }
                else
                {
                    modeInfoRec.coeff_capacity = loadPolyData(Generic.ePolyType.TotalRecoveryCapacity);
                }

                modeInfoRec.Capacity = DS.GeneralData.Recovery.Capacity;
                modeInfoRec.hasReversedPolinomial = false;

                modeInfoRec.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                modeInfoRec.inner_exchanger.DT = RECOVERY_WATER_DT;
                modeInfoRec.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                modeInfoRec.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                modeInfoRec.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                modeInfoRec.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                modeInfoRec.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // calcolo unità
            var chiller = new WaterToWater(modeInfoCool, null, modeInfoHeat, modeInfoRec, null, nominalVolt, unitVolt, DS.CalculationRule);
            // The calculator writes its results into DS, and its messages are then added to the
            // messages already in DS.
            chiller.IsWaterReversible = true;
            chiller.SkipStatusOnErrors = SkipStatusOnErrors;
            chiller.Run(DS);

            DS.Messages.AddRange(chiller.Messages);
        }

        /// <summary>
        /// Returns ten polynomial coefficients for the requested type, divided by 1000. Size 2802
        /// has its own sets; other sizes share one set, where the heating types reuse the cooling
        /// values. A type matched by no case leaves all ten at zero.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double[] coeffs = new double[10];

            if (unitConfig.IsSizeEqualTo("2802"))
            {
                switch (unitType)
                {
                    case Generic.ePolyType.CoolingCapacity:
                        coeffs[0] = 1122.1272402109300;
                        coeffs[1] = 30.443019903288300;
                        coeffs[2] = -11.486621497254800;
                        coeffs[3] = -0.063218006163659600;
                        coeffs[4] = 0.057627341723257900;
                        coeffs[5] = 0.088850772826390600;
                        coeffs[6] = -0.031983486369999800;
                        coeffs[7] = 0.010758013581011500;
                        coeffs[8] = -0.001792430240413060;
                        coeffs[9] = -0.001053882463463150;
                        break;
                    case Generic.ePolyType.CoolingAbsorbed:
                        coeffs[0] = 1278.0819552655300;
                        coeffs[1] = 0.796992337937647;
                        coeffs[2] = -53.001864531231400;
                        coeffs[3] = -0.164834923044841;
                        coeffs[4] = 0.185529045362295;
                        coeffs[5] = 1.701963974807800;
                        coeffs[6] = -0.015340803808936600;
                        coeffs[7] = 0.011095662412209700;
                        coeffs[8] = 0.000983774934126547;
                        coeffs[9] = -0.013361692361248400;
                        break;
                    case Generic.ePolyType.PartialRecoveryCapacity:
                        coeffs[0] = -7.01275942679062;
                        coeffs[1] = -118.766887726732;
                        coeffs[2] = 280.090872535553;
                        coeffs[3] = 1.64032602389366;
                        coeffs[4] = -1.13660256572599;
                        coeffs[5] = -5.69220778536306;
                        coeffs[6] = -0.0116692803811514;
                        coeffs[7] = -0.00239168862592778;
                        coeffs[8] = 0.0151376622909189;
                        coeffs[9] = 0.0558289561878017;
                        break;
                    case Generic.ePolyType.TotalRecoveryCapacity:
                        coeffs[0] = 983.29572414074600;
                        coeffs[1] = 26.988554513387600;
                        coeffs[2] = -2.4976985942324200;
                        coeffs[3] = -0.071153498771146;
                        coeffs[4] = 0.369526274852493;
                        coeffs[5] = -0.005695275103287140;
                        coeffs[6] = -0.003028918427409280;
                        coeffs[7] = 0.000520989433745105;
                        coeffs[8] = -0.00826269761496981;
                        coeffs[9] = -0.000546631290980654;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                switch (unitType)
                {
                    case Generic.ePolyType.CoolingCapacity:
                    case Generic.ePolyType.HeatingCapacity:
                        coeffs[0] = 1050.736696721860;
                        coeffs[1] = 5.69661582523699;
                        coeffs[2] = -8.94670162729975;
                        coeffs[3] = 0.884373238801402;
                        coeffs[4] = 1.32801426240898;
                        coeffs[5] = 0.1014466751292310;
                        coeffs[6] = -0.003423816757358880;
                        coeffs[7] = -0.0226048792703361;
                        coeffs[8] = -0.0184891397256896;
                        coeffs[9] = -0.00167557858136562;
                        break;

                    case Generic.ePolyType.CoolingAbsorbed:
                    case Generic.ePolyType.HeatingAbsorbed:
                        coeffs[0] = 714.67871339210000;
                        coeffs[1] = -30.893669991164000;
                        coeffs[2] = -4.6630434425119800;
                        coeffs[3] = 0.937574967375583;
                        coeffs[4] = 1.767451530951220;
                        coeffs[5] = 0.347183724809446;
                        coeffs[6] = 0.008848537122994310;
                        coeffs[7] = -0.026623476790002300;
                        coeffs[8] = -0.018718598807629900;
                        coeffs[9] = -0.000839994060430532;
                        break;

                    case Generic.ePolyType.PartialRecoveryCapacity:
                        coeffs[0] = -7.01275942679062;
                        coeffs[1] = -118.766887726732;
                        coeffs[2] = 280.090872535553;
                        coeffs[3] = 1.64032602389366;
                        coeffs[4] = -1.13660256572599;
                        coeffs[5] = -5.69220778536306;
                        coeffs[6] = -0.0116692803811514;
                        coeffs[7] = -0.00239168862592778;
                        coeffs[8] = 0.0151376622909189;
                        coeffs[9] = 0.0558289561878017;
                        break;

                    case Generic.ePolyType.TotalRecoveryCapacity:
                        coeffs[0] = 983.29572414074600;
                        coeffs[1] = 26.988554513387600;
                        coeffs[2] = -2.4976985942324200;
                        coeffs[3] = -0.071153498771146;
                        coeffs[4] = 0.369526274852493;
                        coeffs[5] = -0.005695275103287140;
                        coeffs[6] = -0.003028918427409280;
                        coeffs[7] = 0.000520989433745105;
                        coeffs[8] = -0.00826269761496981;
                        coeffs[9] = -0.000546631290980654;
                        break;
                }
            }

            // Scales every coefficient, for example 1050.736696721860 becomes 1.050736696721860;
            // arrays left at zero stay zero.
            for (int i = 0; i <= 9; i++) { coeffs[i] = coeffs[i] / 1000; }
            return coeffs;
        }

        /// <summary>
        /// Builds a single five-point envelope and attaches it under useAs. Size 2802 tops out at
        /// 55 instead of 60, the same limit UpdateCoolGeoTwout applies. This method also sets
        /// showValveChange, including when it is called through GetEnvelopes.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere useAs, double outletTemperature)
        {
            List<Envelope> envelopes = new List<Envelope>();
            Envelope wDown;
            // The valve is chosen by the "application" key and is used without a null check below.
            ThermostaticValve valve = tValves.Find(unitConfig.GetKey("application"));

            wDown = new Envelope();
            if (unitConfig.IsSizeEqualTo("2802"))
            {
                wDown.Add(-6, 25);
                wDown.Add(-6, 55);
                wDown.Add(16, 55);
                wDown.Add(16, 32);
                wDown.Add(6, 25);
            }
            else
            {
                wDown.Add(-6, 25);
                wDown.Add(-6, 60);
                wDown.Add(16, 60);
                wDown.Add(16, 32);
                wDown.Add(6, 25);
            }
            wDown.Type = Envelope.EnvelopeType.Standard;

            // For valve "X" with data loaded, an outlet temperature below the first slicer draws
            // the envelope dashed and unfilled instead of splitting it, and flags the valve
            // warning for GetNotes.
            if (valve.Name == "X" && DS != null && outletTemperature < valve.Slicers[0])
            {
                wDown.BorderDashStyle = DashStyleType.Dash;
                wDown.Fill = false;
                showValveChange = true;
            }
            else
            {
                // Otherwise the envelope is split at the valve's slicer values and the valve's
                // envelope index.
                wDown.SplitFromXvalue(valve.Slicers, valve.EnvelopeIndex);
            }

            envelopes.Add(wDown, useAs);

            return envelopes;
        }
    }
}
