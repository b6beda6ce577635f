/*
 * Sizes the two fans of a heat-recovery unit, rates its air-to-air exchanger and, when a plenum is
 * fitted, rates the plenum's water coil, writing results and messages into the working record DS.
 * Init must run first: it builds the configurator and loads the coil conversion tables.
 * CalculateUnit then drives the chain: it loads the fan curves for the unit size, checks the
 * requested flows against them, and builds per-side speed rows through PopulateSpeedMatrix. It
 * then works out absorbed power, computes exchanger outlet conditions in CheckConditions, and
 * finally rates the plenum run set, whose inlet air is the exchanger's ambient-side outlet. Curve
 * reads go through the EvalP/EvalPj interpolators over ISDIAGRAMS data, while polynomial
 * coefficients come from loadPolyData by size through the shared polyData buffer. UpdateOptions
 * separately clamps the UI flow and pressure controls to the same curves.
 */
using Aldenex.RalvaNo;
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Utilities;
using zentaVio;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static zentaVio.Generic;

namespace Selection.heat_recovery
{
    /// <summary>
    /// Selector for this heat-recovery family; its private state is filled by Init and
    /// CalculateUnit and then read by the calculation, plenum and interpolation helpers below.
    /// </summary>
    class REPURO : _Base
    {
        /// <summary>
        /// Unit code stored by Init; passed to every wLetturaCurva call and to the certification
        /// lookup.
        /// </summary>
        string unitCode;
        /// <summary>
        /// Selection type from Init; in Checking mode the configurator binds to matches and the
        /// control limits are read from the loaded curves instead of the fixed defaults.
        /// </summary>
        eSelectionType selType;

        /// <summary>
        /// Configurator bound to the unit. Its "size" key drives curve loading, exchanger height,
        /// polynomial choice and plenum model, and its commercial code is refreshed by
        /// CalculateUnit and UpdateOptions before any key is read.
        /// </summary>
        ConfigEngine unitConfig;

        /// <summary>
        /// Diagram slots used 1-based here: [1] is the main fan curve family for the size, [2] is
        /// the curve used on the fresh side when FreshSideFilter is F7, and [3] is the plenum
        /// pressure-drop curve. The limit methods reload slots 1 and 2 as a side effect.
        /// </summary>
        ISDIAGRAMS[] DVC = new ISDIAGRAMS[13];
        /// <summary>
        /// Scratch coefficient buffer shared by getAbsorbedPower and getSoundPower. loadPolyData
        /// replaces it for the current size and type, then the caller resizes it; Array.Resize pads
        /// short tables with zeros, so the fixed-length formulas can index every term.
        /// </summary>
        double[] polyData;

        /// <summary>
        /// Plenum coil performance rows loaded by SetupPlenum. The run-set methods read only the
        /// first row, so they may only run after SetupPlenum returned true.
        /// </summary>
        List<UnitPerformance> unitPerformances;
        /// <summary>
        /// Cooling and heating conversion coefficient tables, loaded once in Init and passed to
        /// every CalculateCoefficientConversion call in SetCoefficients.
        /// </summary>
        double[,] dbCool;
        double[,] dbHeat;

        /// <summary>
        /// Turns plenum inlet dry bulb and relative humidity into wet bulb in CalculateUnit.
        /// </summary>
        RelativeHumidityCalculator wbAirCalculator = new RelativeHumidityCalculator();
        /// <summary>
        /// Database access for the conversion tables in Init and the plenum performance rows in
        /// SetupPlenum.
        /// </summary>
        DBManager dbManager = new DBManager(DB_FANCOIL);

        /// <summary>
        /// Plenum pressure drop at the ambient flow. CalculateUnit interpolates it before
        /// PopulateSpeedMatrix, because CheckFanSpeed subtracts it from the fresh-side pressure. It
        /// is refreshed and read only when a plenum is fitted.
        /// </summary>
        double DPplenum;

        /// <summary>
        /// Working record of the current calculation. Every calculation and plenum method reads
        /// inputs from it and writes results and messages into it, so CalculateUnit must set it
        /// before they run; GetNotes reads null as nothing calculated yet.
        /// </summary>
        sAirRecovery DS;

        /// <summary>
        /// Prepares the selector for one unit. It stores code and type, builds the configurator
        /// (bound to matches only when checking), initialises the diagram slots and loads both
        /// conversion tables. It must run before CalculateUnit or UpdateOptions, which rely on
        /// unitConfig, DVC and the tables.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code;
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // Binding to matches is switched on only for Checking selections; the commercial code
            // is then set so later GetKey calls read from it.
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            StructureInit(ref DVC);

            // Both tables are loaded here once and reused by every plenum rating, so a change of
            // database content needs a new Init.
            dbCool = dbManager.GetCoefficientsConversion(EnvironmentType.Cooling);
            dbHeat = dbManager.GetCoefficientsConversion(EnvironmentType.Heating);
        }

        /// <summary>
        /// Runs the full chain for one selection: curve loading, flow warnings, plenum pressure
        /// drop, fan speed rows, absorbed power, exchanger performance and plenum coil rating.
        /// Order matters: DPplenum feeds the fresh-side speed check, the speed rows feed absorbed
        /// power, and CheckConditions sets the exchanger outlet values that become the plenum
        /// inlet. Returns true only when DS.Messages is empty at the end, so warnings such as an
        /// out-of-range flow also give false while the results are still filled in.
        /// </summary>
        public override bool CalculateUnit(sAirRecovery unitDS)
        {
            DS = unitDS;

            unitDrawing = string.Empty;
            DS.Certifications = GetUnitCertifications(unitCode);
            // The commercial code comes from the record itself, so the size read next matches the
            // record rather than whatever code UpdateOptions last set.
            unitConfig.CommercialCode = DS.CommercialCode;

            // Size is a string; the switch below and the int.Parse calls expect a numeric value. A
            // non-numeric size throws inside the try and ends as one DataLoading message.
            DS.UnitSize = unitConfig.GetKey("size");
            try
            {
                // Exchanger height in mm by size: 100 and 170 take 220, 250 and 350 take 330, and
                // every other size falls through to 500. CheckConditions turns this height into
                // its exchanger constant, e.g. 220 mm gives 0.392 / (0.220 − 0.008) ≈ 1.85.
                switch (DS.UnitSize)
                {
                    case "100":
                    case "170":
                        DS.ExchangerHeight = 220;   //[mm]
                        break;
                    case "250":
                    case "350":
                        DS.ExchangerHeight = 330;   //[mm]
                        break;
                    default:                        //450, 550, 650
                        DS.ExchangerHeight = 500;   //[mm]
                        break;
                }

                // Each failed curve read throws only to reach the catch below, which turns any
                // loading failure into a single DataLoading message and stops with false.
                if (!wLetturaCurva(unitCode, DS.UnitSize, string.Empty, out DVC[1], "1")) throw new Exception();
                if (!wLetturaCurva(unitCode, DS.UnitSize, string.Empty, out DVC[2], "2")) throw new Exception();
                // Slot 3 holds a plenum curve that sizes up to 350 share and a second one for
                // larger sizes, chosen on the parsed size; e.g. 350 takes PLS350 and 450 takes
                // PLS650.
                if (int.Parse(DS.UnitSize) <= 350)
                {
                    if (!wLetturaCurva(unitCode, string.Empty, "PLS350", out DVC[3], "3")) throw new Exception();
                }
                else
                {
                    if (!wLetturaCurva(unitCode, string.Empty, "PLS650", out DVC[3], "3")) throw new Exception();
                }
            }
            catch
            {
                DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.None, message = eCalcMessages.DataLoading });
                return false;
            }

            // Controllo warning sul modello
            if ((DS.RoomSide.Flow < DVC[1].Curv.XMin[1]) | (DS.RoomSide.Flow > DVC[1].Curv.XMax[1]))
                DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.None, message = eCalcMessages.AirFlow });
            // The room flow is always checked against the X range of the first curve in slot 1.
            // The ambient flow is checked against slot 2 when the fresh filter is F7 and against
            // slot 1 otherwise, the same choice the fan sizing makes for that side. An
            // out-of-range flow only adds an AirFlow warning, and the calculation goes on.
            if (FreshSideFilter == "F7")
            {
                if ((DS.AmbientSide.Flow < DVC[2].Curv.XMin[1]) | (DS.AmbientSide.Flow > DVC[2].Curv.XMax[1]))
                    DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.None, message = eCalcMessages.AirFlow });
            }
            else 
                if ((DS.AmbientSide.Flow < DVC[1].Curv.XMin[1]) | (DS.AmbientSide.Flow > DVC[1].Curv.XMax[1]))
                DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.None, message = eCalcMessages.AirFlow });

            // With a plenum, the plenum pressure drop is read from slot 3 at the ambient flow with
            // curve parameter 1.0. Any non-zero interpolation code ends the calculation with false
            // and adds no message of its own.
            if (DS.Plenum.HasPlenum)
            {
                if (EvalPXY(DVC[3], DS.AmbientSide.Flow, out DPplenum, 1.0d) != 0) return false;
            }

            // Fails when either side ends with no usable fan speed; the extra note text is
            // attached to the EffectivePressure message.
            if (!PopulateSpeedMatrix())
            {
                DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.None, message = eCalcMessages.EffectivePressure, AdditionalInfo = new string[] { valnoLio.Selection.note_REPURO_PressureError } });
                return false;
            }

            // Absorbed power reads the first fan row of each side, which a successful
            // PopulateSpeedMatrix guarantees exists.
            DS.AbsorbedPower = getAbsorbedPower();

            // A failed exchanger calculation adds only a Generic message; CheckConditions has
            // already set DS.Status false and left the outlet values as they were.
            if (!CheckConditions()) { DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.None, message = eCalcMessages.Generic }); }

            // The plenum coil inlet air is the exchanger's ambient-side outlet shifted by
            // DTplenum: raised in cooling and lowered in heating, with the outlet relative
            // humidity kept. Cooling is enabled when ambient is warmer than room and heating when
            // it is colder, so equal temperatures enable neither. E.g. an outlet of 26 °C with
            // DTplenum 2 gives a cooling inlet of 28 °C.
            if (DS.Plenum.HasPlenum)
            {
                DS.Plenum.room.cool.enabled = DS.AmbientSide.DryTemperature > DS.RoomSide.DryTemperature;
                DS.Plenum.room.cool.temperatureAirDryBulb = DS.AmbientSide.OutletDryTemperature + DS.Plenum.DTplenum;
                DS.Plenum.room.cool.relativeHumidity = DS.AmbientSide.OutletRelativeHumidity;
                DS.Plenum.room.cool.temperatureAirWetBulb = wbAirCalculator.CalculateTemperatureWB(DS.Plenum.room.cool.temperatureAirDryBulb, DS.Plenum.room.cool.relativeHumidity);
                DS.Plenum.room.heat.enabled = DS.AmbientSide.DryTemperature < DS.RoomSide.DryTemperature;
                DS.Plenum.room.heat.temperatureAirDryBulb = DS.AmbientSide.OutletDryTemperature - DS.Plenum.DTplenum;
                DS.Plenum.room.heat.relativeHumidity = DS.AmbientSide.OutletRelativeHumidity;
                DS.Plenum.room.heat.temperatureAirWetBulb = wbAirCalculator.CalculateTemperatureWB(DS.Plenum.room.heat.temperatureAirDryBulb, DS.Plenum.room.heat.relativeHumidity);

                // SetupPlenum adds its own message when it fails, so only a failed performance run
                // adds CapacityPower here.
                if (SetupPlenum())
                    if (!ProcessPlenumPerformance())
                        DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.None, message = eCalcMessages.CapacityPower });
            }

            unitDS = DS;
            // Any message, warning or error, makes the result false.
            return DS.Messages.Count == 0;
        }

        /// <summary>
        /// Refreshes the limits of the four UI controls for a commercial code. Items 0 and 2 are
        /// the first and second flow controls and items 1 and 3 the matching pressure controls, so
        /// the list needs at least four entries.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            unitConfig.CommercialCode = commercial_code;

            ValoriPortataAria(ctrls[0], ctrls[2]);
            ValoriPrevalenzaUtile(ctrls[1], ctrls[3]);
        }

        /// <summary>
        /// Returns an empty list before any calculation and whenever only warnings are asked for;
        /// otherwise it returns one localized REPURO note in the requested language.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> notes = new List<baseElement>();
            if (DS == null) return notes;

            if (!warningOnly)
            {
                notes.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "note_REPURO", language)));
            }

            return notes;
        }

        /// <summary>
        /// Chooses cooling when fresh air is warmer than exhaust air and heating otherwise,
        /// including equal temperatures, and loads that mode's water temperature limits and
        /// defaults into the PLENUM_ fields. PLENUM_DT is always the positive gap between the two
        /// defaults: 12 − 7 = 5 in cooling and 50 − 40 = 10 in heating.
        /// </summary>
        public override OperatingMode SetPlenumMode(double freshAirTemperature, double exhaustAirTemperature)
        {
            OperatingMode mode;

            if (freshAirTemperature > exhaustAirTemperature)
            {
                mode = OperatingMode.Cooling;

                PLENUM_WATER_IN_MIN = 5.0d;
                PLENUM_WATER_IN_MAX = 17.0d;
                PLENUM_WATER_IN = 7.0d;
                PLENUM_WATER_OUT_MIN = 8.0d;
                PLENUM_WATER_OUT_MAX = 24.0d;
                PLENUM_WATER_OUT = 12.0d;
                PLENUM_DT = PLENUM_WATER_OUT - PLENUM_WATER_IN;
            }
            else
            {
                mode = OperatingMode.Heating;

                PLENUM_WATER_IN_MIN = 30.0d;
                PLENUM_WATER_IN_MAX = 80.0d;
                PLENUM_WATER_IN = 50.0d;
                PLENUM_WATER_OUT_MIN = 8.0d;
                PLENUM_WATER_OUT_MAX = 78.0d;
                PLENUM_WATER_OUT = 40.0d;
                PLENUM_DT = PLENUM_WATER_IN - PLENUM_WATER_OUT;
            }

            return mode;
        }

        #region PLENUM
        /// <summary>
        /// Fixes the plenum coil supply and pipe type, loads its performance rows and checks the
        /// room conditions against the coil limits. On failure it returns false with DataLoading or
        /// OutOfLimits, and ProcessPlenumPerformance must not run then, because it reads
        /// unitPerformances[0].
        /// </summary>
        bool SetupPlenum()
        {
            string data = null;
            string[] splitted;

            DS.Plenum.room.powerSupply = UnitPowerSupply.Supply_230_50_1;
            DS.Plenum.room.systemPipesType = UnitSystemPipesType._2PipesClosed;

            // The query string holds the model in its first field followed by four empty fields;
            // splitting on ';' yields exactly five parts, one for each argument below. Sizes above
            // 350 take the first model and the rest take the second.
            if (int.Parse(DS.UnitSize) > 350) data = "UL26P;;;;";
            else data = "UL16P;;;;";

            splitted = data.Split(';');
            unitPerformances = dbManager.GetUnitPerformance(splitted[0], splitted[1], splitted[2], splitted[3], splitted[4], false);

            if (unitPerformances.Count == 0)
            {
                DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.None, message = eCalcMessages.DataLoading });
                return false;
            }

            // Limits are checked on the room conditions CalculateUnit just set, so this must run
            // after the inlet temperatures and wet bulbs are filled in.
            if (!DS.Plenum.room.CheckLimits())
            {
                DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.None, message = eCalcMessages.OutOfLimits });
                return false;
            }

            return true;
        }
        #endregion

        #region LIMITAZIONI
        /// <summary>
        /// Sets the minimum and maximum of the two flow controls and pulls an out-of-range value to
        /// the maximum; e.g. 700 with the defaults becomes 650. The defaults of 1 to 650 apply
        /// unless the selection is Checking and both curves read successfully. The single &amp;
        /// evaluates both reads, so DVC slots 1 and 2 are overwritten whenever Checking is on.
        /// </summary>
        void ValoriPortataAria(control_item tbox1, control_item tbox2)
        {
            // Imposto Limiti
            double lminAria = 1.0d;
            double lmaxAria = 650.0d;
            double lminAriaEA = 1.0d;
            double lmaxAriaEA = 650.0d;

            // Sovrascrivo L'IMPOSTAZIONE PRECEDENTE solo se Sto in CHECKING e carico correttamente la curva 
            if ((selType == eSelectionType.Checking) && wLetturaCurva(unitCode, unitConfig.GetKey("size"), string.Empty, out DVC[1], "1") & wLetturaCurva(unitCode, unitConfig.GetKey("size"), string.Empty, out DVC[2], "2"))
            {
                // Flow limits come from the X range of the first curve in each slot; with a G4
                // fresh filter, the second control takes the first slot's limits instead.
                lminAria = DVC[1].Curv.XMin[1];
                lmaxAria = DVC[1].Curv.XMax[1];
                lminAriaEA = DVC[2].Curv.XMin[1];
                lmaxAriaEA = DVC[2].Curv.XMax[1];
                if (FreshSideFilter == "G4")
                {
                    lminAriaEA = lminAria;
                    lmaxAriaEA = lmaxAria;
                }
            }

            // Eseguo il set effettivo delle options in funzione dei limiti
            if ((tbox1.value < lminAria) | (tbox1.value > lmaxAria)) tbox1.value = lmaxAria;
            tbox1.minimum_value = lminAria;
            tbox1.maximum_value = lmaxAria;

            if ((tbox2.value < lminAriaEA) | (tbox2.value > lmaxAriaEA)) tbox2.value = lmaxAriaEA;
            tbox2.minimum_value = lminAriaEA;
            tbox2.maximum_value = lmaxAriaEA;
        }

        /// <summary>
        /// Applies the same scheme to the two pressure controls, using the curves' Y range and
        /// defaults of 0 to 666. Unlike the flow controls, an out-of-range value is reset to 0
        /// rather than to the maximum; e.g. 700 with the defaults becomes 0.
        /// </summary>
        void ValoriPrevalenzaUtile(control_item tbox1, control_item tbox2)
        {
            // Imposto limiti (Default se non riesco a legere da conguratore)
            double pmin = 0.0d;
            double pmax = 666.0d;
            double pminEA = 0.0d;
            double pmaxEA = 666.0d;

            // Sovrascrivo L'IMPOSTAZIONE PRECEDENTE solo se Sto in CHECKING e carico correttamente la curva 
            if ((selType == eSelectionType.Checking) && wLetturaCurva(unitCode, unitConfig.GetKey("size"), string.Empty, out DVC[1], "1") & wLetturaCurva(unitCode, unitConfig.GetKey("size"), string.Empty, out DVC[2], "2"))
            {
                pmin = DVC[1].Curv.YMin[1];
                pmax = DVC[1].Curv.YMax[1];
                pminEA = DVC[2].Curv.YMin[1];
                pmaxEA = DVC[2].Curv.YMax[1];
                if (FreshSideFilter == "G4")
                {
                    pminEA = pmin;
                    pmaxEA = pmax;
                }
            }

            // Eseguo il set effettivo delle options in funzione dei limiti
            if ((tbox1.value < pmin) | (tbox1.value > pmax)) tbox1.value = 0.0d;
            tbox1.minimum_value = pmin;
            tbox1.maximum_value = pmax;

            if ((tbox2.value < pminEA) | (tbox2.value > pmaxEA)) tbox2.value = 0.0d;
            tbox2.minimum_value = pminEA;
            tbox2.maximum_value = pmaxEA;
        }
        #endregion

        #region CALCOLO
        /// <summary>
        /// Builds the speed rows of each side. It takes the curve pressure at the requested flow,
        /// lets a positive user pressure replace it, and sizes the fan with CheckAirFlow. It then
        /// steps from that speed down to 1, adding a row per speed until CheckFanSpeed rejects one.
        /// Rows are added highest speed first, so OutletFanData[0] holds the selected speed, and
        /// the method succeeds only when both sides have at least one row.
        /// </summary>
        bool PopulateSpeedMatrix()
        {
            int flow = 0;
            int fanSpeed = 0;
            double effPressure = 0.0d;
            double SPL = 0.0d;

            // LATO AMBIENTE
            flow = DS.RoomSide.Flow;

            // A failed interpolation leaves effPressure at 0 and adds a message, but sizing still
            // runs with that 0 unless the user set a pressure.
            if (EvalPXY(DVC[1], flow, out effPressure, 1.0d) != 0)
                DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.None, message = eCalcMessages.EffectivePressure });

            if (DS.RoomSide.EffectivePressure > 0) effPressure = DS.RoomSide.EffectivePressure;

            // CheckAirFlow replaces flow and effPressure with the rounded operating point it
            // chose, and those adjusted values, not the requested ones, feed every speed row
            // below.
            if (!CheckAirFlow(ref flow, ref effPressure, ref fanSpeed, false))
                DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.None, message = eCalcMessages.AirFlow });

            // If CheckAirFlow failed, fanSpeed is 0 and this loop does not run, leaving the side
            // without rows.
            for (int i = fanSpeed; i >= 1; i += -1)
            {
                // The loop stops at the first rejected speed, so the rows form an unbroken run
                // downward from the selected speed.
                if (!CheckFanSpeed(flow, i, ref effPressure, false)) break;
                SPL = getSoundPower(ePolyType.ExhaustAirFlow, flow, effPressure);
                DS.RoomSide.AddFanData(i, flow, effPressure, SPL);
            }

            // EST
            flow = DS.AmbientSide.Flow;
            // The fresh side reads slot 2 when its filter is F7 and slot 1 otherwise, the same
            // choice CheckAirFlow and CheckFanSpeed make through their freshSide flag.
            if (FreshSideFilter == "F7")
            {
                if (EvalPXY(DVC[2], flow, out effPressure, 1.0d) != 0)
                    DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.None, message = eCalcMessages.EffectivePressure });
            }
            else
            {
                if (EvalPXY(DVC[1], flow, out effPressure, 1.0d) != 0)
                    DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.None, message = eCalcMessages.EffectivePressure });
            }

            if (DS.AmbientSide.EffectivePressure > 0) effPressure = DS.AmbientSide.EffectivePressure;

            // CheckAirFlow resets fanSpeed at entry, so the room side's speed does not carry over
            // into the fresh side.
            if (!CheckAirFlow(ref flow, ref effPressure, ref fanSpeed, true))
                DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.None, message = eCalcMessages.AirFlow });

            for (int i = fanSpeed; i >= 1; i += -1)
            {
                if (!CheckFanSpeed(flow, i, ref effPressure, true)) break;
                SPL = getSoundPower(ePolyType.FreshAirFlow, flow, effPressure);
                DS.AmbientSide.AddFanData(i, flow, effPressure, SPL);
            }

            return DS.RoomSide.OutletFanData.Count > 0 & DS.AmbientSide.OutletFanData.Count > 0;
        }

        /// <summary>
        /// Finds the operating point and speed of the fan for the requested flow and pressure. The
        /// requested point defines a system curve P = ASRF·Q². Each pass scales the full-speed
        /// curve one half-step lower with ridimPoints, refits it, and intersects it with the system
        /// curve through getFlow, until the intersection flow no longer exceeds the request. The
        /// point from the pass before that last scaling is returned through the ref arguments.
        /// </summary>
        bool CheckAirFlow(ref int flow, ref double effPressure, ref int fanSpeed, bool freshSide)
        {
            double[,] puntiBase2;
            double[] curveCoeffs;

            double ASRF;
            double P;
            double ASR;
            double testP;
            double k1;
            int prec;

            int diffPerc;
            int diffPerc7;
            double ASRtot;
            double PRtot;

            fanSpeed = 0;
            // Passo portata richiesta
            ASR = flow;
            // Passo Pressione richiesta
            P = effPressure;

            // Eseguo correzione in caso di Portata a Zero
            if (ASR == 0) ASR = 0.1;

            // Six rows match the fixed six-point sums in getCoeff and the six-point loop in
            // ridimPoints.
            puntiBase2 = new double[6, 2];

            // Controllo Dimensioni Array Curva
            int LunCurve = puntiBase2.GetLength(0);
            int numCol = puntiBase2.GetLength(1);

            // Importo Curva a 20 Giri
            int funzione = 1;
            if (freshSide & FreshSideFilter == "F7") funzione = 2;
            // Only the first six points of the first curve are copied; points holding the 999999
            // sentinel are skipped and stay (0, 0) in the array, and the fit still counts them.
            for (int i = 0; i <= LunCurve - 1; i++)
            {
                if (DVC[funzione].Curv.C[1, 1, i + 1] != 999999)
                {
                    puntiBase2[i, 0] = DVC[funzione].Curv.C[1, 1, i + 1];
                    puntiBase2[i, 1] = DVC[funzione].Curv.C[1, 2, i + 1];
                }
            }

            // Estrazione coefficienti
            curveCoeffs = getCoeff(puntiBase2, LunCurve);

            // Calcolo Diametro Ventilatore
            ASRF = P / Math.Pow(ASR, 2d);

            // Cerco la Portata che simula il passo precedente
            testP = getFlow(curveCoeffs, ASRF);
            // Calcolo prevalenza in base
            k1 = ASRF * Math.Pow(testP, 2d);
            // prec counts scaling steps; the first pass below scales by step 1, i.e. flow × 0.95
            // and pressure × 0.9025.
            prec = 1;

            // Salvo il punto base
            double ASR00 = 0;
            // ASR00/P00 keep the point from before the latest scaling and ASR000/P000 the point
            // after it; the do-while always runs at least once, so both are set.
            double P00 = 0;
            double ASR000 = 0;
            double P000 = 0;
            double[,] scaledPoints = new double[LunCurve, numCol];

            // Ciclo verso l'alto per dimensionare il Ventilatore
            do
            {
                // Salvo punti base
                ASR00 = testP;
                P00 = k1;

                // Ridimensiono i Punti
                scaledPoints = ridimPoints(puntiBase2, prec);

                // Estrazione coefficienti
                curveCoeffs = getCoeff(scaledPoints, LunCurve);

                // Cerco la Portata che simula il passo precedente
                testP = getFlow(curveCoeffs, ASRF);
                // Calcolo prevalenza in base
                k1 = ASRF * Math.Pow(testP, 2d);

                // Salvo il punto base
                ASR000 = testP;
                P000 = k1;

                prec = prec + 1;
            }

            // Test Continuo
            while (ASR < testP);

            // Diff % Fine 20 X
            diffPerc = Convert.ToInt32(((11.0d - (prec * 0.5d)) * 2.0d));
            // Diff % Fine 19,5 X
            diffPerc7 = Convert.ToInt32(((10.5d - (prec * 0.5d)) * 2.0d));

            // Eseguo Test per capire quando T% sono sufficienti
            if ((diffPerc > 20) & (diffPerc7 > 20))
            {
                // CE LO GIOCHIAMO A 19.5 X!
                return false;
            }

            // Scelgo il dato più opportuno in base ai parametri trovati
            if (diffPerc > 20)
            {
                ASRtot = Math.Round(ASR000, 0);
                prec = diffPerc7;
                PRtot = Math.Round(P000, 1);
            }
            else
            {
                // Keeps the point from before the final scaling, the last whose flow still
                // exceeded the request, rounded to whole flow and one decimal of pressure. The
                // step count maps to a speed through diffPerc = 22 − prec. E.g. three passes leave
                // prec at 4, giving speed 18; CheckFanSpeed rebuilds that curve with 20 − 18 = 2
                // scaling steps.
                ASRtot = Math.Round(ASR00, 0);
                prec = diffPerc;
                PRtot = Math.Round(P00, 1);
            }

            // Warns when the requested flow or pressure exceeds the chosen point by more than 20%;
            // e.g. a request of 600 against a chosen 480 exceeds the 576 limit. The method still
            // succeeds.
            if ((flow > (ASRtot * 1.2d)) | (effPressure > (PRtot * 1.2d)))
            {
                DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.None, message = eCalcMessages.AirFlow });
            }

            // The ref parameters are overwritten here, so callers continue with the chosen point
            // rather than the request.
            flow = (int)ASRtot;
            effPressure = PRtot;
            fanSpeed = prec;

            return true;
        }

        /// <summary>
        /// Evaluates the fitted fan curve for one speed at the given flow: speed 20 uses the
        /// unscaled curve, and each step down scales it once more (20 − fanSpeed steps). Speeds
        /// outside 1–20 fail at once. The pressure is rounded to one decimal and accepted only
        /// within 2% of the curve's Y range; on the fresh side with a plenum, DPplenum is
        /// subtracted and acceptance then depends only on the remainder being above zero.
        /// effPressure stays 0 on failure.
        /// </summary>
        bool CheckFanSpeed(int flow, int fanSpeed, ref double effPressure, bool freshSide)
        {
            bool conti = true;
            double[,] puntiBase2;

            effPressure = 0.0d;
            if ((fanSpeed < 1) | (fanSpeed > 20)) return false;

            puntiBase2 = new double[6, 2];
            int iRows = puntiBase2.GetLength(0);
            puntiBase2.GetLength(1);

            int funzione = 1;
            // Curve choice must match the one CheckAirFlow used for this side, otherwise the speed
            // it returned belongs to a different curve.
            if (freshSide & FreshSideFilter == "F7") funzione = 2;
            for (int i = 0; i <= iRows - 1; i++)
            {
                if (DVC[funzione].Curv.C[1, 1, i + 1] != 999999)
                {
                    puntiBase2[i, 0] = DVC[funzione].Curv.C[1, 1, i + 1];
                    puntiBase2[i, 1] = DVC[funzione].Curv.C[1, 2, i + 1];
                }
            }

            // Calcolo ridimensionamento punti
            double[,] scaledPoints = ridimPoints(puntiBase2, 20 - fanSpeed);

            // Estrazione coefficienti
            double[] curveCoeffs = getCoeff(scaledPoints, iRows);
            // Estrazione Prevalenza Finale

            double P = Math.Round(curveCoeffs[3] * Math.Pow(flow, 3d) + curveCoeffs[2] * Math.Pow(flow, 2d) + curveCoeffs[1] * flow + curveCoeffs[0], 1);

            // Eseguo verifica per questa ulteriore richiesta 
            if ((P < (DVC[funzione].Curv.YMin[1] * 0.98d)) | (P > (DVC[funzione].Curv.YMax[1] * 1.02d)))
                conti = false;

            // E.g. a curve pressure of 150.0 with DPplenum 30 leaves 120.0 as the effective
            // pressure, while a DPplenum above 150 rejects the speed.
            if (freshSide & DS.Plenum.HasPlenum)
            {
                P -= DPplenum;
                conti = P > 0.0d;
            }

            if (conti) effPressure = P;
            return conti;
        }

        #region STIMA PRESTAZIONI
        /// <summary>
        /// Least-squares cubic fit of y on x through the normal equations. The 4×4 matrix holds the
        /// sums of x⁰…x⁶, the right side the sums of y, xy, x²y and x³y, and the system is solved
        /// by Utilities.Matrix.SolveLinear. Returns [d0, d1, d2, d3] for y = d0 + d1·x + d2·x² +
        /// d3·x³. iRows sets the count and the power arrays, but the sums are written out for rows
        /// 0–5, so the input must have exactly six rows; fewer rows throw on indexing.
        /// </summary>
        double[] getCoeff(double[,] valueArray, int iRows)
        {
            double[] pow2 = new double[iRows];
            double[] pow3;
            double[] pow4;
            double[] pow5;
            double[] pow6;
            double[] prodXY;
            double[] prodX2Y;
            double[] prodX3Y;
            double[,] BigMatrix;
            double[,] SmallMatrix;
            double[,] matrixSolve;

            double d0;
            double d1;
            double d2;
            double d3;

            for (int i = 0; i <= iRows - 1; ++i)
                pow2[i] = Math.Pow(valueArray[i, 0], 2.0D);

            pow3 = new double[iRows];
            for (int i = 0; i <= iRows - 1; ++i)
                pow3[i] = Math.Pow(valueArray[i, 0], 3.0D);

            pow4 = new double[iRows];
            for (int i = 0; i <= iRows - 1; ++i)
                pow4[i] = Math.Pow(valueArray[i, 0], 4.0D);

            pow5 = new double[iRows];
            for (int i = 0; i <= iRows - 1; ++i)
                pow5[i] = Math.Pow(valueArray[i, 0], 5.0D);

            pow6 = new double[iRows];
            for (int i = 0; i <= iRows - 1; ++i)
                pow6[i] = Math.Pow(valueArray[i, 0], 6.0D);

            prodXY = new double[iRows];
            for (int i = 0; i <= iRows - 1; ++i)
                prodXY[i] = valueArray[i, 0] * valueArray[i, 1];

            prodX2Y = new double[iRows];
            for (int i = 0; i <= iRows - 1; ++i)
                prodX2Y[i] = Math.Pow(valueArray[i, 0], 2.0D) * valueArray[i, 1];

            prodX3Y = new double[iRows];
            for (int i = 0; i <= iRows - 1; ++i)
                prodX3Y[i] = Math.Pow(valueArray[i, 0], 3.0D) * valueArray[i, 1];

            BigMatrix = new double[4, 4];
            BigMatrix[0, 0] = iRows;
            BigMatrix[0, 1] = valueArray[0, 0] + valueArray[1, 0] + valueArray[2, 0] + valueArray[3, 0] + valueArray[4, 0] + valueArray[5, 0];
            BigMatrix[1, 0] = BigMatrix[0, 1];
            BigMatrix[0, 2] = pow2[0] + pow2[1] + pow2[2] + pow2[3] + pow2[4] + pow2[5];
            BigMatrix[1, 1] = BigMatrix[0, 2];
            BigMatrix[2, 0] = BigMatrix[0, 2];
            BigMatrix[0, 3] = pow3[0] + pow3[1] + pow3[2] + pow3[3] + pow3[4] + pow3[5];
            BigMatrix[1, 2] = BigMatrix[0, 3];
            BigMatrix[2, 1] = BigMatrix[0, 3];
            BigMatrix[3, 0] = BigMatrix[0, 3];
            BigMatrix[1, 3] = pow4[0] + pow4[1] + pow4[2] + pow4[3] + pow4[4] + pow4[5];
            BigMatrix[2, 2] = BigMatrix[1, 3];
            BigMatrix[3, 1] = BigMatrix[1, 3];
            BigMatrix[3, 2] = pow5[0] + pow5[1] + pow5[2] + pow5[3] + pow5[4] + pow5[5];
            BigMatrix[2, 3] = BigMatrix[3, 2];
            BigMatrix[3, 3] = pow6[0] + pow6[1] + pow6[2] + pow6[3] + pow6[4] + pow6[5];
            SmallMatrix = new double[4, 1];
            SmallMatrix[0, 0] = valueArray[0, 1] + valueArray[1, 1] + valueArray[2, 1] + valueArray[3, 1] + valueArray[4, 1] + valueArray[5, 1];
            SmallMatrix[1, 0] = prodXY[0] + prodXY[1] + prodXY[2] + prodXY[3] + prodXY[4] + prodXY[5];
            SmallMatrix[2, 0] = prodX2Y[0] + prodX2Y[1] + prodX2Y[2] + prodX2Y[3] + prodX2Y[4] + prodX2Y[5];
            SmallMatrix[3, 0] = prodX3Y[0] + prodX3Y[1] + prodX3Y[2] + prodX3Y[3] + prodX3Y[4] + prodX3Y[5];
            // The result is a 4×1 column whose rows are read in order as the constant, linear,
            // square and cube coefficients.
            matrixSolve = Utilities.Matrix.SolveLinear(BigMatrix, SmallMatrix);
            d0 = matrixSolve[0, 0];
            d1 = matrixSolve[1, 0];
            d2 = matrixSolve[2, 0];
            d3 = matrixSolve[3, 0];
            return new double[] { d0, d1, d2, d3 };
        }

        /// <summary>
        /// Newton's method for the flow where the fitted fan curve c0 + c1·Q + c2·Q² + c3·Q³ meets
        /// the system curve K1·Q². It starts from Q = 1 and stops once a step moves less than
        /// 0.001, with no iteration cap, returning whichever root the iteration reaches from that
        /// start.
        /// </summary>
        double getFlow(double[] CCCC, double K1)
        {
            double HCC = 1.0d;
            double XCC = 1.0d;
            double X0 = 1.0d;
            double c0 = CCCC[0];
            double c1 = CCCC[1];
            double c2 = CCCC[2];
            double c3 = CCCC[3];
            while (HCC > 0.001)
            {
                // The numerator is the gap between fan curve and system curve at X0, and the
                // denominator is its derivative.
                XCC = X0 - (c3 * X0 * X0 * X0 + c2 * X0 * X0 + c1 * X0 + c0 - K1 * X0 * X0) / (3.0d * c3 * X0 * X0 + 2.0d * c2 * X0 + c1 - 2.0d * K1 * X0);
                HCC = Math.Abs(X0 - XCC);
                X0 = XCC;
            }
            return X0;
        }

        /// <summary>
        /// Total absorbed power: one 20-term polynomial with the CoolingAbsorbed coefficients is
        /// evaluated for the first, selected-speed row of each side, and the two results plus 4 are
        /// truncated to int. Per side it is cubic in the row's FanSpeed (ASR1) and combines that
        /// with EffectivePressure (acp) and AirFlow (P1) up to third order.
        /// </summary>
        int getAbsorbedPower()
        {
            double ASR1 = 0.0d;
            double P1 = 0.0d;
            double acp = 0.0d;
            double acp1 = 0.0d;
            double acpTOT;

            // polyData is loaded once and used for both sides, so no other load may happen between
            // the two evaluations.
            loadPolyData(ePolyType.CoolingAbsorbed);
            // Tables shorter than 20 entries are padded with zeros here; e.g. the size 350 table
            // has 10 entries, so terms 10–19 drop out.
            Array.Resize(ref polyData, 20);

            ASR1 = DS.RoomSide.OutletFanData[0].FanSpeed;
            P1 = DS.RoomSide.OutletFanData[0].AirFlow;
            acp = DS.RoomSide.OutletFanData[0].EffectivePressure;
            acp1 = polyData[0] + polyData[1] * ASR1 + polyData[2] * Math.Pow(ASR1, 2d) + polyData[3] * Math.Pow(ASR1, 3d) + (polyData[4] + polyData[5] * ASR1 + polyData[6] * Math.Pow(ASR1, 2d)) * acp + (polyData[7] + polyData[8] * ASR1 + polyData[9] * Math.Pow(ASR1, 2d)) * P1 + (polyData[10] + polyData[11] * ASR1) * Math.Pow(acp, 2d) + (polyData[12] + polyData[13] * ASR1) * acp * P1 + (polyData[14] + polyData[15] * ASR1) * Math.Pow(P1, 2d) + polyData[16] * Math.Pow(acp, 3d) + polyData[17] * Math.Pow(acp, 2d) * P1 + polyData[18] * acp * Math.Pow(P1, 2d) + polyData[19] * Math.Pow(P1, 3d);

            ASR1 = DS.AmbientSide.OutletFanData[0].FanSpeed;
            P1 = DS.AmbientSide.OutletFanData[0].AirFlow;
            acp = DS.AmbientSide.OutletFanData[0].EffectivePressure;
            acpTOT = polyData[0] + polyData[1] * ASR1 + polyData[2] * Math.Pow(ASR1, 2d) + polyData[3] * Math.Pow(ASR1, 3d) + (polyData[4] + polyData[5] * ASR1 + polyData[6] * Math.Pow(ASR1, 2d)) * acp + (polyData[7] + polyData[8] * ASR1 + polyData[9] * Math.Pow(ASR1, 2d)) * P1 + (polyData[10] + polyData[11] * ASR1) * Math.Pow(acp, 2d) + (polyData[12] + polyData[13] * ASR1) * acp * P1 + (polyData[14] + polyData[15] * ASR1) * Math.Pow(P1, 2d) + polyData[16] * Math.Pow(acp, 3d) + polyData[17] * Math.Pow(acp, 2d) * P1 + polyData[18] * acp * Math.Pow(P1, 2d) + polyData[19] * Math.Pow(P1, 3d);

            return (int)(acp1 + acpTOT + 4.0d);
        }

        /// <summary>
        /// Sound power for one side: a full cubic in flow and pressure with ten terms (constant, Q,
        /// P, Q², QP, P², Q³, PQ², QP², P³), rounded to two decimals. whichSide picks the fresh or
        /// exhaust table, and zero flow is raised to 0.1 as elsewhere.
        /// </summary>
        double getSoundPower(ePolyType whichSide, int flow, double effPressure)
        {
            double ASR = 0.0d;
            double P = 0.0d;

            loadPolyData(whichSide);
            // The resize pads the eight-entry tables and the five-entry one with zeros, so their
            // missing higher terms count as zero.
            Array.Resize(ref polyData, 10);

            ASR = Convert.ToDouble(flow);

            // Eseguo correzione in caso di Portata a Zero
            if (ASR == 0) ASR = 0.1d;

            P = Convert.ToDouble(effPressure);

            return Math.Round(polyData[0] + polyData[1] * ASR + polyData[2] * P + polyData[3] * Math.Pow(ASR, 2d) + polyData[4] * ASR * P + polyData[5] * Math.Pow(P, 2d) + polyData[6] * Math.Pow(ASR, 3d) + polyData[7] * P * Math.Pow(ASR, 2d) + polyData[8] * ASR * Math.Pow(P, 2d) + polyData[9] * Math.Pow(P, 3d), 2);
        }

        /// <summary>
        /// Applies fan affinity scaling for a cut of cycle half-steps from 10: flow is multiplied
        /// by s = (10 − 0.5·cycle)/10 and pressure by s². E.g. cycle 2 gives s = 0.9, so the point
        /// (400, 200) becomes (360, 162). Always reads and returns six rows.
        /// </summary>
        double[,] ridimPoints(double[,] valueArray, int cycle)
        {
            double[,] BigMatrix = new double[6, 2];

            // Ciclo su 6 Punti
            for (int i = 0; i <= 5; i++)
            {
                BigMatrix[i, 0] = valueArray[i, 0] * (10.0d - cycle * 0.5d) / 10.0d;
                BigMatrix[i, 1] = valueArray[i, 1] * Math.Pow(10.0d - cycle * 0.5d, 2d) / 100.0d;
            }
            return BigMatrix;
        }

        // Calcolo del rendimento sensibile dello scambiatore a ZERO GLICOLE
        // La funzione necessita di:
        // t1 - temp. dell'aria db primaria [deg.C.]
        // t2 - temp. dell'aria db secondaria [deg.C.]
        // rh1 - humidità dell'aria primaria [0 - 1]
        // rh2 - humidità dell'aria secondaria [0 - 1]
        // flow1 - flusso dell'aria primaria [m3 h]
        // DF - H efficace dello scambiatore [m]
        bool CheckConditions()
        {
            // Rates the exchanger from both inlet states and writes outlet temperatures,
            // humidities, efficiency, capacity and moisture into DS. Only RoomSide.Flow enters;
            // the ambient stream is given the same air flow with its own humidity. Returns
            // DS.Status, and an exception leaves the outlets untouched and returns false.
            double tOutRoom = 0.0d;
            double tOutAmbient = 0.0d;
            double rhOutRoom = 0.0d;
            double rhOutAmbient = 0.0d;
            bool primInver = false;
            double temp1 = 0.0d;
            double temp2 = 0.0d;
            double umidPrim = 0.0d;
            double umidSec = 0.0d;
            double tRugiada = 0.0d;
            double ariaPrim = 0.0d;
            double ariaSec = 0.0d;
            double vapRoom = 0.0d;
            double vapAmbient = 0.0d;
            double tOutPrim = 0.0d;
            double tOutPrimCorr = 0.0d;
            double rhOutPrim = 0.0d;
            double tOutSec = 0.0d;
            double Qs = 0.0d;

            // Equal dry temperatures leave no driving difference: outlets copy the inlets and
            // status is true, while efficiency, capacity and moisture keep their prior values.
            if (DS.RoomSide.DryTemperature == DS.AmbientSide.DryTemperature)
            {
                DS.Status = true;
                DS.RoomSide.OutletDryTemperature = DS.RoomSide.DryTemperature;
                DS.RoomSide.OutletRelativeHumidity = DS.RoomSide.RelativeHumidity;
                DS.AmbientSide.OutletDryTemperature = DS.AmbientSide.DryTemperature;
                DS.AmbientSide.OutletRelativeHumidity = DS.AmbientSide.RelativeHumidity;
                return true;
            }

            try
            {
                double t11 = Convert.ToDouble(DS.RoomSide.DryTemperature);
                // Relative humidities arrive in percent and become fractions here; they are turned
                // back into percent when written out.
                double ar1 = Convert.ToDouble(DS.RoomSide.RelativeHumidity) / 100.0d;
                double t21 = Convert.ToDouble(DS.AmbientSide.DryTemperature);
                double ar2 = Convert.ToDouble(DS.AmbientSide.RelativeHumidity) / 100.0d;

                // Zero flow is raised to 0.1 so the mass-flow and ratio terms below never divide
                // by zero.
                double flow = Convert.ToDouble(DS.RoomSide.Flow);
                // Eseguo correzione in caso di Portata a Zero
                if (flow == 0) flow = 0.1d;

                // Exchanger height in metres, e.g. 330 mm becomes 0.33.
                double instAps = Convert.ToDouble(DS.ExchangerHeight) / 1000.0d;

                // Calcolo la pressione parziale del vapore sul lato ambiente
                double varPwfDT = 100.0d * Math.Exp(17.433d - (19513.7d * Math.Exp(-1.27095d * Math.Log(t11 + 273.15d, Math.E)))) * ar1;
                // Calcolo la pressione parziale del vapore sul lato esterno
                double pwfeDT = 100.0d * Math.Exp(17.433d - (19513.7d * Math.Exp(-1.27095d * Math.Log(t21 + 273.15d, Math.E)))) * ar2;

                // La temperatura superiore viene diretta verso il primario ed è messa sulla variabile temp1
                // La temperatura inferiore viene diretta verso il secondario ed è messa sulla variabile temp2
                if (t11 < t21)
                {
                    // Every later primary/secondary pair is swapped back to room/ambient with this
                    // same flag; e.g. room 20 °C and ambient 30 °C set primInver, giving temp1 =
                    // 30 and temp2 = 20.
                    primInver = true;
                }
                else
                {
                    primInver = false;
                }

                if (!primInver)
                {
                    temp1 = t11;
                    temp2 = t21;
                }
                else
                {
                    temp1 = t21;
                    temp2 = t11;
                }

                // Calcolo la portata massica dell'aria primaria [kg/s]
                double portmf3 = 1.293d * flow * (273.15d / (t11 + 273.15d)) / 3600.0d;

                // Calcolo l'umidità assoluta
                double assPrim = portmf3 * 0.62157772621809745d * varPwfDT / (101325.0d - varPwfDT);

                // The mass flow above is density scaled to the inlet temperature and divided by
                // 3600 for per-second units; e.g. 360 m³/h at 0 °C gives 1.293·360/3600 ≈ 0.129
                // kg/s. Humidity ratios follow the usual form k·pw/(101325 − pw) at standard
                // pressure. rap and rapas scale the air and moisture terms by flow/(aet + flow),
                // and rapt is their sum, used for NTU.
                double aet = 3600.0d * assPrim / ((0.8037d * (t11 + 273.15d)) / 273.15d);
                double rap = portmf3 * flow / (aet + flow);
                double rapas = assPrim * flow / (aet + flow);
                double rapt = rap + rapas;

                // Capacità termica del flusso primario
                double cptott = ((1006.45d * rap) / (rap + rapas) + (1859.74d * rapas) / (rap + rapas)) * (rap + rapas);
                // cptott reduces to 1006.45·rap + 1859.74·rapas, the air and vapour specific heats
                // times their flows; notort divides it by the dry-air-only value to scale NTU.
                double rapo = portmf3 * 1006.45d;
                double notort = cptott / rapo;

                // Umidità e capacità termica del flusso secondario
                double Uaro1 = rap * 0.62157772621809745d * pwfeDT / (101325.0d - pwfeDT);
                // The secondary stream gets the same flow rap with the ambient humidity; rapSec
                // and UaroSec rescale it by cptott/cptotSec.
                double cptotSec = ((1006.45d * rap) / (rap + Uaro1) + (1859.74d * Uaro1) / (rap + Uaro1)) * (rap + Uaro1);
                double rapSec = rap * (cptott / cptotSec);
                double Uaro = rap * 0.62157772621809745d * varPwfDT / (101325.0d - varPwfDT);
                double UaroSec = Uaro1 * cptott / cptotSec;

                // Temperature di rugiada
                double tRugRoom = Math.Exp(0.7868130138872497d * Math.Log(19513.7d / (17.433d - Math.Log(varPwfDT / 100.0d, Math.E)), Math.E)) - 273.15d;
                // Dew points invert the saturation correlation used for the partial pressures: the
                // exponent 0.78681… is 1/1.27095, and the result is converted back from kelvin.
                double tRugAmbient = Math.Exp(0.7868130138872497d * Math.Log(19513.7d / (17.433d - Math.Log(pwfeDT / 100.0d, Math.E)), Math.E)) - 273.15d;

                // The primary takes the warmer stream's humidity, dew point and flow; under the
                // swap the room values become secondary.
                if (!primInver)
                {
                    umidPrim = Uaro;
                    umidSec = UaroSec;
                    tRugiada = tRugRoom;
                    ariaPrim = rap;
                    ariaSec = rapSec;
                }
                else
                {
                    umidPrim = UaroSec;
                    umidSec = Uaro;
                    tRugiada = tRugAmbient;
                    ariaPrim = rapSec;
                    ariaSec = rap;
                }

                // Rendimento sensibile a secco dello scambiatore
                double kScamb = 0.392d / (instAps - 0.008d);
                // NTU = rapt·kScamb·notort, and the dry effectiveness is 1 minus a cubic in NTU;
                // kScamb falls as the exchanger gets taller, e.g. 0.392/(0.5 − 0.008) ≈ 0.797 at
                // 500 mm.
                double NTU = rapt * kScamb * notort;
                double rendSecco = 1.0d - (6.10139d * NTU * NTU * NTU - 4.01818d * NTU * NTU + 1.77231d * NTU);

                // shr starts at 1 (all sensible), so the first pass uses the dry effectiveness
                // unchanged.
                double delta = 1.0d;
                double shr = 1.0d;
                int iter = 0;

                // Itero sul rapporto tra potenza sensibile e totale del primario fino a convergenza
                while (Math.Abs(delta) > 0.000001d)
                {
                    // Effectiveness grows with the latent share 1 − shr; e.g. shr 0.8 adds
                    // (1.588·0.2 − 0.5793·0.04)·(1 − rendSecco) ≈ 0.294·(1 − rendSecco).
                    double rend = rendSecco + (1.588d * (1.0d - shr) - 0.5793d * (1.0d - shr) * (1.0d - shr)) * (1.0d - rendSecco);
                    tOutSec = temp2 + rend * (temp1 - temp2);
                    double QsPrec = Qs;
                    // Qs is the sensible heat taken up by the secondary, in W, since cptott is in
                    // W/K.
                    Qs = (tOutSec - temp2) * cptott;

                    // On the first pass the primary outlet comes from the sensible share of Qs;
                    // later passes correct the previous corrected outlet by the change in Qs,
                    // damped by the factor 7.
                    if (iter == 0)
                    {
                        tOutPrim = temp1 - shr * Qs / cptott;
                    }
                    else
                    {
                        tOutPrim = tOutPrimCorr - (Qs - QsPrec) / (7.0d * cptott);
                    }

                    // Below the primary dew point the outlet is taken as saturated; otherwise its
                    // relative humidity follows from the unchanged moisture content at the new
                    // temperature.
                    bool condensa = tOutPrim < tRugiada;
                    double pwsOutPrim = 100.0d * Math.Exp(17.433d - (19513.7d * Math.Exp(-1.27095d * Math.Log(tOutPrim + 273.15d, Math.E))));

                    if (condensa)
                    {
                        rhOutPrim = 1.0d;
                    }
                    else
                    {
                        rhOutPrim = umidPrim * 1.293d * 101325.0d / (0.8037d * ariaPrim) / (pwsOutPrim * (1.0d + umidPrim * 1.293d / (0.8037d * ariaPrim)));
                    }

                    double umidOutPrim = ariaPrim * 0.62157772621809745d * (pwsOutPrim * rhOutPrim) / (101325.0d - pwsOutPrim * rhOutPrim);
                    double QsPrim = (temp1 - tOutPrim) * cptott;
                    // With no condensation umidOutPrim stays close to umidPrim, so QlPrim is near
                    // zero and shr tends toward 1.
                    double QlPrim = 2454111.0d * (umidPrim - umidOutPrim);

                    // The corrected outlet moves between the dew point and the raw outlet by how
                    // much Qs exceeds the sensible heat needed to reach the dew point; this is the
                    // value reported as the primary outlet.
                    tOutPrimCorr = tRugiada - (Qs - (temp1 - tRugiada) * cptott) / (QsPrim + QlPrim - (temp1 - tRugiada) * cptott) * (tRugiada - tOutPrim);

                    double shrPrec = shr;
                    shr = QsPrim / (QlPrim + QsPrim);
                    delta = shrPrec - shr;

                    // The loop ends once shr changes by at most 1e-6; after 1000 passes delta is
                    // forced to that threshold, which ends it with the current values.
                    iter++;
                    if (iter > 1000) delta = 0.000001d;
                }

                // Umidità relativa in uscita dal secondario
                double pwsOutSec = 100.0d * Math.Exp(17.433d - (19513.7d * Math.Exp(-1.27095d * Math.Log(tOutSec + 273.15d, Math.E))));
                // The secondary keeps its moisture content, so its outlet relative humidity uses
                // the same formula as a non-condensing primary at tOutSec.
                double rhOutSec = umidSec * 1.293d * 101325.0d / (0.8037d * ariaSec) / (pwsOutSec * (1.0d + umidSec * 1.293d / (0.8037d * ariaSec)));

                // Without the swap, room is primary and gets the corrected primary outlet, while
                // ambient gets the secondary outlet.
                if (!primInver)
                {
                    tOutRoom = tOutPrimCorr;
                    rhOutRoom = rhOutPrim;
                    tOutAmbient = tOutSec;
                    rhOutAmbient = rhOutSec;
                }
                else
                {
                    tOutRoom = tOutSec;
                    rhOutRoom = rhOutSec;
                    tOutAmbient = tOutPrimCorr;
                    rhOutAmbient = rhOutPrim;
                }

                // Calcolo gli scambi di umidità
                double pwOutRoom = 100.0d * Math.Exp(17.433d - (19513.7d * Math.Exp(-1.27095d * Math.Log(tOutRoom + 273.15d, Math.E)))) * rhOutRoom;
                double pwOutAmbient = 100.0d * Math.Exp(17.433d - (19513.7d * Math.Exp(-1.27095d * Math.Log(tOutAmbient + 273.15d, Math.E)))) * rhOutAmbient;
                // Outlet humidity ratios use the same form as the inlets; vapRoom and vapAmbient
                // are the changes on each side in kg/h through the ×3600, and moisture is their
                // difference.
                double UaroOut = rap * 0.62157772621809745d * pwOutRoom / (101325.0d - pwOutRoom);
                double UaroSecOut = rapSec * 0.62157772621809745d * pwOutAmbient / (101325.0d - pwOutAmbient);

                if (!primInver)
                {
                    vapRoom = 3600.0d * (Uaro - UaroOut);
                }
                else
                {
                    vapRoom = 3600.0d * (UaroSec - UaroSecOut);
                }

                if (!primInver)
                {
                    vapAmbient = 3600.0d * (UaroSecOut - UaroSec);
                }
                else
                {
                    vapAmbient = 3600.0d * (UaroOut - Uaro);
                }

                double moisture = vapRoom - vapAmbient;
                double Qmax = cptott * (temp1 - temp2);
                // Efficiency is Qs over Qmax = cptott·(temp1 − temp2); e.g. Qs of 650 W over Qmax
                // of 1000 W gives 0.65.
                double rendimento = Qs / Qmax;

                DS.Status = true;
                // Rounded to three decimals and then cast, so the percentage is truncated: 65.43
                // becomes 65.
                DS.Efficiency = (int)Math.Round(rendimento * 100.0d, 3);
                // Capacity is the sensible heat in W, rounded to a whole number.
                DS.Capacity = (int)Math.Round(Qs);
                DS.RoomSide.OutletDryTemperature = Math.Round(tOutRoom, 2);
                // Relative humidities go back to percent with one decimal.
                DS.RoomSide.OutletRelativeHumidity = Math.Round(rhOutRoom * 100.0d, 1);
                DS.AmbientSide.OutletDryTemperature = Math.Round(tOutAmbient, 2);
                DS.AmbientSide.OutletRelativeHumidity = Math.Round(rhOutAmbient * 100.0d, 1);
                DS.Moisture = Math.Round(moisture, 3);
            }
            catch {
                // All writes to DS above come after the arithmetic, so an exception only clears
                // the status and leaves every outlet field at its earlier value.
                DS.Status = false;
            }
            return DS.Status;
        }

        /// <summary>
        /// Replaces polyData with the coefficient table for the current size and polynomial type. A
        /// size or type with no case here leaves polyData as it was, so the caller then uses the
        /// last table loaded. Table lengths are 5, 8, 10 or 20, which the callers' resize absorbs.
        /// </summary>
        void loadPolyData(ePolyType whichPolynom)
        {
            // Matching is on the exact size string, the same value CalculateUnit read from the
            // configurator.
            switch (DS.UnitSize)
            {
                case "100":
                    switch (whichPolynom)
                    {
                        case ePolyType.CoolingAbsorbed:	// CAE100L
                            polyData = new double[]
                            {
                                7.49674787e-07,
                                2.46663498e-07,
                                0.00168424111,
                                0.000146912931,
                                0.000191139088,
                                0.00114311669,
                                6.23601245e-09,
                                8.72157452e-08,
                                3.01183057e-08,
                                0.000123508018,
                                1.51518669e-05,
                                3.92656149e-12,
                                0.000215366719,
                                2.88561899e-06,
                                4.12740274e-10,
                                7.28967637e-06,
                                9.45108014e-13,
                                1.56277191e-11,
                                4.04155498e-07,
                                6.48679532e-07
                            };
                            break;

                        // Eight entries; getSoundPower's resize zeroes the last two terms, QP² and
                        // P³.
                        case ePolyType.FreshAirFlow:	// PWMEWS100
                            polyData = new double[]
                            {
                                  45.30265,
                                  0.0,
                                  0.089507939,
                                  1.0577718E-09,
                                  8.7632756E-08,
                                  0.0,
                                  1.809669E-11,
                                  3.4186863E-07
                            };
                            break;

                        case ePolyType.ExhaustAirFlow: // LWMEWS100
                            polyData = new double[]
                            {
                                42.833682,
                                0.0,
                                0.087156998,
                                0.0,
                                0.0,
                                5.2365396e-9,
                                3.3981245e-12,
                                1.5551765e-12,
                                0.0,
                                7.3707279e-11
                            };
                            break;
                    }
                    break;

                case "170":
                    switch (whichPolynom)
                    {
                        case ePolyType.CoolingAbsorbed:	// CAE170
                            polyData = new double[]
                            {
                                0.0,
                                1.40609171E-09,
                                1.21090175E-09,
                                0.000398520491,
                                0.00449544472,
                                0.00137242607,
                                1.08727295E-08,
                                8.79863338E-10,
                                8.26723885E-05,
                                6.93947659E-05,
                                3.29320922E-05,
                                4.29190969E-13,
                                0.000489087327,
                                4.84892304E-07,
                                1.74361016E-11,
                                1.52110631E-05,
                                0.0,
                                1.71450119E-13,
                                8.18290398E-07,
                                1.48860252E-06
                            };
                            break;

                        case ePolyType.FreshAirFlow:	// PWMEWS170
                            polyData = new double[]
                            {
                                  44.784323,
                                  2.4487508E-08,
                                  0.09167666,
                                  2.1520147E-10,
                                  0.0,
                                  1.1650831E-10,
                                  5.295696E-13,
                                  1.2420633E-12,
                                  0.0,
                                  1.331471E-10
                            };
                            break;

                        case ePolyType.ExhaustAirFlow: // LWMEWS170
                            polyData = new double[]				// A170  SG LEMFCEU 341858/Y Revision: 214310/Y
                            {
                                45.669851,
                                2.1583019E-08,
                                0.066832004,
                                1.6995695E-09,
                                5.0200588E-06,
                                0.0,
                                1.1286975E-12,
                                1.6905905E-11,
                                0.0,
                                4.9306434E-13
                            };
                            break;
                    }
                    break;

                case "250":
                    switch (whichPolynom)
                    {
                        case ePolyType.CoolingAbsorbed:	// L250
                            polyData = new double[]
                            {
                                6.19900776e-08,
                                5.47927285e-09,
                                1.14477174e-08,
                                0.000591687702,
                                0.00762969354,
                                0.00125453232,
                                2.76304037e-05,
                                1.38973338e-08,
                                6.53079071e-08,
                                2.68277337e-05,
                                1.41599554e-05,
                                2.29100512e-11,
                                0.000313716527,
                                2.65947482e-10,
                                7.25268301e-08,
                                4.31794358e-06,
                                6.8940723e-13,
                                5.55586955e-13,
                                1.5093903e-08,
                                4.50847117e-07
                            };
                            break;

                        case ePolyType.FreshAirFlow:	// PWMEWS250
                            polyData = new double[]
                            {
                                  57.802162,
                                  7.3180507E-08,
                                  0.0044560807,
                                  1.4872388E-09,
                                  4.6240869E-06,
                                  9.8886039E-05,
                                  1.1328534E-12,
                                  1.1545209E-10
                            };
                            break;

                        case ePolyType.ExhaustAirFlow: // LWMEWS250
                            polyData = new double[]
                            {
                                51.842425,
                                1.1507E-07,
                                0.041666694,
                                1.7541651E-10,
                                1.7808015E-05,
                                5.4243004E-10,
                                1.4103157E-12,
                                3.0517286E-12,
                                0.0,
                                2.0363506E-13
                            };
                            break;
                    }
                    break;

                case "350":
                    switch (whichPolynom)
                    {
                        // Ten entries; getAbsorbedPower's resize zeroes terms 10–19 of its 20-term
                        // formula.
                        case ePolyType.CoolingAbsorbed:	// P350
                            polyData = new double[]
                            {
                                0.0118409328,
                                -0.000125985504,
                                -0.00227358029,
                                -0.0280820866,
                                0.00102540322,
                                0.0214058609,
                                -6.99252342e-07,
                                -0.000756784828,
                                0.000216494285,
                                0.0018168044
                            };
                            break;

                        case ePolyType.FreshAirFlow:	// PWMEWS350
                            polyData = new double[]
                            {
                              52.097461,
                              4.4851584E-09,
                              0.057439969,
                              3.3941589E-11,
                              1.9808051E-06,
                              0.0,
                              5.0213444E-14,
                              6.9704627E-12
                            };
                            break;

                        case ePolyType.ExhaustAirFlow: // LWMEWS350
                            polyData = new double[]
                            {
                                52.125432,
                                1.9700152E-07,
                                0.041435311,
                                3.9402494E-10,
                                5.1763316E-06,
                                1.4278341E-10,
                                3.4220911E-12,
                                4.5306352E-09,
                                0.0,
                                2.1756531E-13
                            };
                            break;
                    }
                    break;

                case "450":
                    switch (whichPolynom)
                    {
                        case ePolyType.CoolingAbsorbed:	// SG LEMFCAE 417626/UY Revision: 438210/UY
                            polyData = new double[]
                            {
                                1.14617026e-07,
                                2.97119096e-08,
                                2.52558722e-08,
                                0.00175371651,
                                0.0148947691,
                                0.00469612261,
                                1.64562355e-09,
                                2.53049801e-08,
                                4.18912106e-09,
                                9.07822316e-05,
                                8.02622607e-05,
                                1.16299638e-11,
                                0.000887109528,
                                3.05710144e-10,
                                2.15162606e-10,
                                5.93594165e-11,
                                4.29086629e-13,
                                6.31596775e-08,
                                1.0643933e-12,
                                4.43152949e-07
                            };
                            break;

                        case ePolyType.FreshAirFlow:	// PWMEWS450
                            polyData = new double[]
                            {
                              44.464563,
                              0,
                              0.10219123,
                              0,
                              5.139582e-07,
                              1.6377773e-07,
                              3.8781816e-11,
                              7.5640099e-10,
                              0,
                              1.7165654e-10
                            };
                            break;

                        case ePolyType.ExhaustAirFlow: // LWMEWS450
                            polyData = new double[]
                            {
                                44.417835,
                                3.5073549e-09,
                                0.078947438,
                                1.1458715e-11,
                                1.3126952e-06,
                                3.4099227e-11,
                                0.0,
                                7.7849732e-13,
                                0.0,
                                1.0694836e-13
                            };
                            break;
                    }
                    break;

                case "550":
                    switch (whichPolynom)
                    {
                        case ePolyType.CoolingAbsorbed: // P550
                            polyData = new double[]
                            {
                                4.54074684e-07,
                                4.48573931e-07,
                                0.00857807337,
                                0.00345315171,
                                0.00154934155,
                                0.00319742175,
                                4.10227787e-10,
                                1.01628616e-08,
                                1.17446714e-05,
                                8.96502269e-11,
                                1.51730672e-05,
                                1.96556155e-11,
                                0.000504357797,
                                3.32695071e-12,
                                1.50384333e-10,
                                8.28190678e-12,
                                1.06609964e-13,
                                1.88987127e-07,
                                4.1524139e-14,
                                2.83567195e-07
                            };
                            break;

                        case ePolyType.FreshAirFlow: // PWMEWS550
                            polyData = new double[]
                            {
                                44.223502,
                                6.196357e-08,
                                0.10059412,
                                0,
                                0,
                                9.3252616e-10,
                                2.4590218e-13,
                                6.0877543e-13
                            };
                            break;

                        case ePolyType.ExhaustAirFlow: // LWMEWS550
                            polyData = new double[]
                            {
                                43.538347,
                                1.4052848e-07,
                                0.082321238,
                                0,
                                2.3270093e-09,
                                0,
                                4.105215e-13,
                                1.1551578e-12,
                                0.0,
                                1.3507396e-12
                            };
                            break;
                    }
                    break;

                case "650":
                    switch (whichPolynom)
                    {
                        case ePolyType.CoolingAbsorbed: //P650
                            {
                                polyData = new double[]
                                {
                                    7.81219516e-07,
                                    0,
                                    3.89810471e-07,
                                    0.00122875832,
                                    0.0114461271,
                                    0.00531114718,
                                    5.49868011e-10,
                                    5.85014713e-08,
                                    9.10473705e-05,
                                    0,
                                    3.18980805e-05,
                                    9.04882959e-12,
                                    0.000679166033,
                                    2.66771435e-11,
                                    2.84178722e-10,
                                    9.19814432e-12,
                                    1.01250976e-13,
                                    1.13929693e-07,
                                    0,
                                    4.21245019e-07
                                };
                            }
                            break;

                        case ePolyType.FreshAirFlow:	// PWMEWS650
                            polyData = new double[]
                            {
                              44.643883,
                              8.8603663e-09,
                              0.098180991,
                              8.9237518e-12,
                              5.1377711e-11,
                              3.6025677e-11,
                              6.8049848e-14,
                              2.3195356e-13,
                              0,
                              1.5145146e-13
                            };
                            break;

                        case ePolyType.ExhaustAirFlow:	// LWMEWS650
                            // Five entries; getSoundPower's resize zeroes terms 5–9, from P² to
                            // P³.
                            polyData = new double[]
                            {
                                44.129873,
                                8.7212721e-11,
                                0.079518018,
                                4.2524261e-12,
                                3.4963331e-11
                            };
                            break;
                    }
                    break;
            }
        }
        #endregion

        #region PERFORMANCE PLENUM (EA16P)
        /// <summary>
        /// Rates the plenum coil at the selected air flow by filling one run set in order: nominal
        /// powers, conversion coefficients, delivered powers, outlet air, water flows and pressure
        /// drops. Each step after the first uses what the previous ones stored, and the last three
        /// return early once the set is marked unusable. The run-set list is cleared first, so it
        /// holds this result when usable and stays empty otherwise.
        /// </summary>
        bool ProcessPlenumPerformance()
        {
            RunsetResults results = new RunsetResults();
            results.airFlow.value = DS.Plenum.selection.airFlow.Value;
            SetNominalPowers(results);
            SetCoefficients(results);
            CalculateDeliveredPowers(results);
            CalculateOutletTemperatures(results);
            CalculateWaterFlows(results);
            CalculatePressureDrops(results);

            DS.Plenum.results.runsets.Clear();
            if (results.attributes.usable) DS.Plenum.results.runsets.Add(results);

            return results.attributes.usable;
        }

        /// <summary>
        /// Sets nominal total cooling and heating power from the performance row's air-flow
        /// correction curve, each only for an enabled mode; a disabled mode keeps the run set's
        /// initial values.
        /// </summary>
        void SetNominalPowers(RunsetResults runset)
        {
            // CALCOLO DELLE POTENZE NOMINALI
            if (DS.Plenum.room.cool.enabled)
                runset.cool.powerTotalNominal = Calculator.CalculateNominalPowerFrom_CurveAirFlow(unitPerformances[0].cool.coeffCorrPowerTotal, DS.Plenum.selection.airFlow.Value);
            if (DS.Plenum.room.heat.enabled)
                runset.heat.powerNominal = Calculator.CalculateNominalPowerFrom_CurveAirFlow(unitPerformances[0].heat.coeffCorrPower, DS.Plenum.selection.airFlow.Value);
        }

        /// <summary>
        /// Picks one of three cases per mode: given water temperatures (no selected flow), a
        /// selected water flow without glycol, or a selected flow with glycol. The first takes both
        /// water temperatures from the room data; the flow-based cases receive the outlet water
        /// temperature as element 2 and need the nominal power that SetNominalPowers stored.
        /// Heating stores no RST coefficient, which only cooling sensible power uses.
        /// </summary>
        void SetCoefficients(RunsetResults runset)
        {
            double[] coeffAndTemp = null;

            // CALCOLO DEI COEFFICIENTI DI CONVERSIONE
            if (DS.Plenum.room.cool.enabled)
            {
                if (!DS.Plenum.room.cool.waterFlowSelected)
                {
                    // 0PWC
                    coeffAndTemp = Calculator.CalculateCoefficientConversion(EnvironmentType.Cooling, dbCool, DS.Plenum.room.cool.temperatureWaterIn, DS.Plenum.room.cool.temperatureWaterOut, DS.Plenum.room.cool.temperatureAirWetBulb, DS.Plenum.room.cool.temperatureAirDryBulb);
                    runset.cool.coefficientConversionPower = coeffAndTemp[0];
                    runset.cool.coefficientConversionRST = coeffAndTemp[1];
                    runset.cool.temperatureWaterIn = DS.Plenum.room.cool.temperatureWaterIn;
                    runset.cool.temperatureWaterOut = DS.Plenum.room.cool.temperatureWaterOut;
                }
                else if (!DS.Plenum.room.cool.glycolEnabled)
                {
                    // 0PFC
                    coeffAndTemp = Calculator.CalculateCoefficientConversion(EnvironmentType.Cooling, dbCool, DS.Plenum.room.cool.temperatureWaterIn, DS.Plenum.room.cool.temperatureAirWetBulb, DS.Plenum.room.cool.temperatureAirDryBulb, runset.cool.powerTotalNominal, DS.Plenum.room.cool.waterFlow);
                    runset.cool.coefficientConversionPower = coeffAndTemp[0];
                    runset.cool.coefficientConversionRST = coeffAndTemp[1];
                    runset.cool.temperatureWaterIn = DS.Plenum.room.cool.temperatureWaterIn;
                    runset.cool.temperatureWaterOut = coeffAndTemp[2];
                }
                else
                {
                    // GPFC
                    coeffAndTemp = Calculator.CalculateCoefficientConversion(EnvironmentType.Cooling, dbCool, DS.Plenum.room.cool.temperatureWaterIn, DS.Plenum.room.cool.temperatureAirWetBulb, DS.Plenum.room.cool.temperatureAirDryBulb, runset.cool.powerTotalNominal, DS.Plenum.room.cool.waterFlow, DS.Plenum.room.cool.glycol.Type, DS.Plenum.room.cool.glycol.Percentage);
                    runset.cool.coefficientConversionPower = coeffAndTemp[0];
                    runset.cool.coefficientConversionRST = coeffAndTemp[1];
                    runset.cool.temperatureWaterIn = DS.Plenum.room.cool.temperatureWaterIn;
                    runset.cool.temperatureWaterOut = coeffAndTemp[2];
                }
            }
            if (DS.Plenum.room.heat.enabled)
            {
                if (!DS.Plenum.room.heat.waterFlowSelected)
                {
                    // 0PWH
                    coeffAndTemp = Calculator.CalculateCoefficientConversion(EnvironmentType.Heating, dbHeat, DS.Plenum.room.heat.temperatureWaterIn, DS.Plenum.room.heat.temperatureWaterOut, DS.Plenum.room.heat.temperatureAirWetBulb, DS.Plenum.room.heat.temperatureAirDryBulb);
                    runset.heat.coefficientConversionPower = coeffAndTemp[0];
                    runset.heat.temperatureWaterIn = DS.Plenum.room.heat.temperatureWaterIn;
                    runset.heat.temperatureWaterOut = DS.Plenum.room.heat.temperatureWaterOut;
                }
                else
                {
                    if (!DS.Plenum.room.heat.glycolEnabled)
                    {
                        // 0PFH
                        coeffAndTemp = Calculator.CalculateCoefficientConversion(EnvironmentType.Heating, dbHeat, DS.Plenum.room.heat.temperatureWaterIn, DS.Plenum.room.heat.temperatureAirWetBulb, DS.Plenum.room.heat.temperatureAirDryBulb, runset.heat.powerNominal, DS.Plenum.room.heat.waterFlow);
                        runset.heat.coefficientConversionPower = coeffAndTemp[0];
                        runset.heat.temperatureWaterIn = DS.Plenum.room.heat.temperatureWaterIn;
                        runset.heat.temperatureWaterOut = coeffAndTemp[2];
                    }
                    else
                    {
                        // GPFH
                        coeffAndTemp = Calculator.CalculateCoefficientConversion(EnvironmentType.Heating, dbHeat, DS.Plenum.room.heat.temperatureWaterIn, DS.Plenum.room.heat.temperatureAirWetBulb, DS.Plenum.room.heat.temperatureAirDryBulb, runset.heat.powerNominal, DS.Plenum.room.heat.waterFlow, DS.Plenum.room.heat.glycol.Type, DS.Plenum.room.heat.glycol.Percentage);
                        runset.heat.coefficientConversionPower = coeffAndTemp[0];
                        runset.heat.temperatureWaterIn = DS.Plenum.room.heat.temperatureWaterIn;
                        runset.heat.temperatureWaterOut = coeffAndTemp[2];
                    }
                }
            }
        }

        /// <summary>
        /// Delivered power is nominal times the conversion coefficient, kept without glycol first
        /// and then multiplied by the glycol correction at the outlet water temperature when glycol
        /// is on; e.g. 2000 W × 0.9 = 1800 W, and a factor of 0.95 gives 1710 W. Sensible cooling
        /// is computed from that corrected total and multiplied by the same glycol factor. Any
        /// negative result marks the set unusable, and later values are still computed.
        /// </summary>
        void CalculateDeliveredPowers(RunsetResults runset)
        {
            double auxResult = 0.0;

            if (DS.Plenum.room.cool.enabled)
            {
                //// 0PWC
                auxResult = runset.cool.powerTotalNominal * runset.cool.coefficientConversionPower;
                runset.cool.powerTotalNoGlycol = auxResult;
                //// GPFC
                if (DS.Plenum.room.cool.glycolEnabled)
                     auxResult *= Calculator.CalculateKGlycolCorrectPower(EnvironmentType.Cooling, runset.cool.temperatureWaterOut, DS.Plenum.room.cool.glycol.Type, DS.Plenum.room.cool.glycol.Percentage);
                runset.cool.powerTotal.value = auxResult;
                if (auxResult < 0.0) runset.attributes.usable = false;

                auxResult = Calculator.CalculatePowerSensibleFrom_CurveAirFlow(runset.cool.powerTotal.value, unitPerformances[0].cool.coeffCorrPowerSensible, runset.airFlow.value, runset.cool.coefficientConversionRST, runset.cool.coefficientConversionPower);
                if (DS.Plenum.room.cool.glycolEnabled)
                     auxResult *= Calculator.CalculateKGlycolCorrectPower(EnvironmentType.Cooling, runset.cool.temperatureWaterOut, DS.Plenum.room.cool.glycol.Type, DS.Plenum.room.cool.glycol.Percentage);
                runset.cool.powerSensible.value = auxResult;
                if (auxResult < 0.0) runset.attributes.usable = false;
            }

            if (DS.Plenum.room.heat.enabled)
            {
                // 0PWH
                auxResult = runset.heat.powerNominal * runset.heat.coefficientConversionPower;
                runset.heat.powerNoGlycol = auxResult;
                // 0PFH
                if (DS.Plenum.room.heat.glycolEnabled)
                    auxResult *= Calculator.CalculateKGlycolCorrectPower(EnvironmentType.Heating, runset.heat.temperatureWaterOut, DS.Plenum.room.heat.glycol.Type, DS.Plenum.room.heat.glycol.Percentage);
                runset.heat.power.value = auxResult;
                if (auxResult < 0.0) runset.attributes.usable = false;
            }
        }

        /// <summary>
        /// Heating passes its power negated as both total and sensible; the call can clear usable
        /// through its ref argument, which stops the remaining steps.
        /// </summary>
        void CalculateOutletTemperatures(RunsetResults runset)
        {
            // SE SONO IN FASE DI UTILIZZABILITA', CALCOLO LE TEMPERATURE IN USCITA!
            if (!runset.attributes.usable) return;

            if (DS.Plenum.room.cool.enabled)
                Calculator.CalculateOutletAir(DS.Plenum.room.cool.temperatureAirDryBulb, DS.Plenum.room.cool.temperatureAirWetBulb, runset.cool.powerTotal.value, runset.cool.powerSensible.value, runset.airFlow.value, ref runset.cool.outletTemperatureAirDB, ref runset.cool.outletTemperatureAirWB, ref runset.cool.outletRelativeHumidity, ref runset.attributes.usable);
            if (DS.Plenum.room.heat.enabled)
                Calculator.CalculateOutletAir(DS.Plenum.room.heat.temperatureAirDryBulb, DS.Plenum.room.heat.temperatureAirWetBulb, -runset.heat.power.value, -runset.heat.power.value, runset.airFlow.value, ref runset.heat.outletTemperatureAirDB, ref runset.heat.outletTemperatureAirWB, ref runset.heat.outletRelativeHumidity, ref runset.attributes.usable);
        }

        /// <summary>
        /// The no-glycol flow is the selected flow when one was given; otherwise it is computed
        /// from the water temperatures and the no-glycol power. With glycol, the reported flow is
        /// always recomputed from the temperatures and the corrected power, so a selected flow is
        /// not kept as it is.
        /// </summary>
        void CalculateWaterFlows(RunsetResults runset)
        {
            // SE SONO IN FASE DI UTILIZZABILITA', CALCOLO LE PORTATE D'ACQUA!
            if (!runset.attributes.usable) return;

            if (DS.Plenum.room.cool.enabled)
            {
                if (DS.Plenum.room.cool.waterFlowSelected)
                {
                    // WF0LPW
                    runset.cool.waterFlowNoGlycol = DS.Plenum.room.cool.waterFlow;
                    // WFGLPW
                    if (DS.Plenum.room.cool.glycolEnabled)
                        runset.cool.waterFlow = Calculator.CalculateWaterFlowGlycoled(EnvironmentType.Cooling, runset.cool.temperatureWaterIn, runset.cool.temperatureWaterOut, runset.cool.powerTotal.value, DS.Plenum.room.cool.glycol.Type, DS.Plenum.room.cool.glycol.Percentage);
                    else
                        runset.cool.waterFlow = runset.cool.waterFlowNoGlycol;
                }
                else
                {
                    // WF0CPW
                    runset.cool.waterFlowNoGlycol = Calculator.CalculateWaterFlow(runset.cool.temperatureWaterIn, runset.cool.temperatureWaterOut, runset.cool.powerTotalNoGlycol);
                    // WFGLPW
                    if (DS.Plenum.room.cool.glycolEnabled)
                        runset.cool.waterFlow = Calculator.CalculateWaterFlowGlycoled(EnvironmentType.Cooling, runset.cool.temperatureWaterIn, runset.cool.temperatureWaterOut, runset.cool.powerTotal.value, DS.Plenum.room.cool.glycol.Type, DS.Plenum.room.cool.glycol.Percentage);
                    else
                        runset.cool.waterFlow = runset.cool.waterFlowNoGlycol;
                }
            }
            if (DS.Plenum.room.heat.enabled)
            {
                if (DS.Plenum.room.heat.waterFlowSelected)
                {
                    runset.heat.waterFlowNoGlycol = DS.Plenum.room.heat.waterFlow;
                    if (DS.Plenum.room.heat.glycolEnabled)
                        runset.heat.waterFlow = Calculator.CalculateWaterFlowGlycoled(EnvironmentType.Heating, runset.heat.temperatureWaterIn, runset.heat.temperatureWaterOut, runset.heat.power.value, DS.Plenum.room.heat.glycol.Type, DS.Plenum.room.heat.glycol.Percentage);
                    else
                        runset.heat.waterFlow = runset.heat.waterFlowNoGlycol;
                }
                else
                {
                    runset.heat.waterFlowNoGlycol = Calculator.CalculateWaterFlow(runset.heat.temperatureWaterIn, runset.heat.temperatureWaterOut, runset.heat.powerNoGlycol);
                    if (DS.Plenum.room.heat.glycolEnabled)
                        runset.heat.waterFlow = Calculator.CalculateWaterFlowGlycoled(EnvironmentType.Heating, runset.heat.temperatureWaterIn, runset.heat.temperatureWaterOut, runset.heat.power.value, DS.Plenum.room.heat.glycol.Type, DS.Plenum.room.heat.glycol.Percentage);
                    else
                        runset.heat.waterFlow = runset.heat.waterFlowNoGlycol;
                }
            }
        }

        /// <summary>
        /// Pressure drops pass this run's water flow, the performance row's nominal drop and flow,
        /// a fixed per-mode value and the glycol settings to the calculator, for each enabled mode
        /// of a usable set.
        /// </summary>
        void CalculatePressureDrops(RunsetResults runset)
        {
            // SE SONO IN FASE DI UTILIZZABILITA', CALCOLO LE PERDITE DI CARICO!
            if (!runset.attributes.usable) return;

            if (DS.Plenum.room.cool.enabled)
            {
                // 0DP
                runset.cool.pressureDrop = Calculator.CalculatePressureDrop(EnvironmentType.Cooling, 9.5, runset.cool.temperatureWaterIn, runset.cool.temperatureWaterOut, runset.cool.waterFlow, unitPerformances[0].cool.nominalPressureDrop, unitPerformances[0].cool.nominalWaterFlow, DS.Plenum.room.cool.glycolEnabled, DS.Plenum.room.cool.glycol.Type, DS.Plenum.room.cool.glycol.Percentage);
            }
            if (DS.Plenum.room.heat.enabled)
            {
                // 0DP
                runset.heat.pressureDrop = Calculator.CalculatePressureDrop(EnvironmentType.Heating, 70.0, runset.heat.temperatureWaterIn, runset.heat.temperatureWaterOut, runset.heat.waterFlow, unitPerformances[0].heat.nominalPressureDrop, unitPerformances[0].heat.nominalWaterFlow, DS.Plenum.room.heat.glycolEnabled, DS.Plenum.room.heat.glycol.Type, DS.Plenum.room.heat.glycol.Percentage);
            }
        }
        #endregion

        #region INTERPOLAZIONE

        /// <summary>
        /// Two-way interpolation in a diagram: curves 1–10 of pd each carry a parameter P, Y is
        /// read at X on the two curves whose parameters bracket P, and the two readings are blended
        /// linearly in P. Values of 999999 mark unused entries and limits. Returns 0 on success, −4
        /// for sentinel inputs, −5/−6 for P outside the head limits, −31 for equal bracketing
        /// parameters, or any code from EvalPjXY. X and P are first rounded to three decimals.
        /// </summary>
        int EvalPXY(ISDIAGRAMS pd, double X, out double Y, double P)
        {
            int funEnr = 0;
            int ris;
            bool pDecrescente = false;
            int Pj2 = 0;
            int Pj = 0;
            double Pmax;
            double Pmin;
            double Yj;
            double XX;
            double P1;

            XX = Math.Round(X, 3);

            double Yj2 = 0;

            P1 = Math.Round(P, 3);

            Pj2 = 1;
            Pj = 1;
            Pmax = 0;
            Pmin = 0;
            Yj = 0;
            Yj2 = 0;
            pDecrescente = true;
            Y = 0;

            if (P1 >= 999999 | XX >= 999999)
                return -4;

            if (pd.Head.Pmin < 999999 & P1 < pd.Head.Pmin)
                return -5;

            if (pd.Head.Pmax < 999999 & P1 > pd.Head.Pmax)
                return -6;

            // Cerco una corrispondenza esatta
            for (funEnr = 1; funEnr <= 10; funEnr++)
            {
                // An exact parameter match reads that single curve with no blending.
                if (pd.Curv.P[funEnr] == P1)
                {
                    ris = EvalPjXY(pd, XX, out Yj2, funEnr);
                    Y = Yj2;
                    return ris;
                }
            }

            // Check Pressioni Decrescenti
            if (pd.Curv.P[1] > pd.Curv.P[2])
                pDecrescente = false;

            // Ricerca dell'intervallo 
            if ((pd.Head.pmine < P1) && (P1 < pd.Head.pmaxe))
            {
                // pDecrescente is true when P[1] ≤ P[2], i.e. parameters rise, and the scan stops
                // at the first curve past P1 in that direction; the bracket is that curve and the
                // one before. E.g. parameters 1, 2, 3 with P1 = 1.5 stop at curve 2, so curves 1
                // and 2 are used.
                for (funEnr = 2; funEnr <= 10; funEnr++)
                {
                    if (pDecrescente)
                    {
                        if (!(pd.Curv.P[funEnr] > P1)) continue;
                        else break;
                    }
                    else
                    {
                        if (!(pd.Curv.P[funEnr] < P1)) continue;
                        else break;
                    }
                }
                Pj2 = funEnr;
                Pj = funEnr - 1;
            }

            // Estrapolo Limite massimo se P è maggiore
            if (pd.Head.pmaxe < P1)
                if (pDecrescente)
                    for (funEnr = 2; funEnr <= 10; funEnr++)
                    {
                        // Above pmaxe with rising parameters, the pair ending at the curve whose P
                        // equals pmaxe is used for extrapolation; with falling parameters, curves
                        // 1 and 2 are used.
                        if (pd.Curv.P[funEnr] == pd.Head.pmaxe)
                        {
                            Pj2 = funEnr;
                            Pj = funEnr - 1;
                            break;
                        }
                    }
                else
                {
                    Pj2 = 2;
                    Pj = 1;
                }

            // Estrapolo Limite minimo se P è minore
            if (pd.Head.pmine > P1)
                if (!pDecrescente)
                    for (funEnr = 2; funEnr <= 10; funEnr++)
                    {
                        // Below pmine the mirror case applies: falling parameters use the pair
                        // ending at pmine, and rising ones use curves 1 and 2.
                        if (pd.Curv.P[funEnr] == pd.Head.pmine)
                        {
                            Pj2 = funEnr;
                            Pj = funEnr - 1;
                            break;
                        }
                    }
                else
                {
                    Pj2 = 2;
                    Pj = 1;
                }

            Pmax = pd.Curv.P[Pj2];
            Pmin = pd.Curv.P[Pj];

            ris = EvalPjXY(pd, XX, out Yj, Pj);
            if (ris != 0)
            {
                return ris;
            }

            ris = EvalPjXY(pd, XX, out Yj2, Pj2);
            if (ris != 0)
            {
                return ris;
            }

            if (Yj == Yj2)
            {
                Y = Yj;
            }
            else
            {
                if (Pmin == Pmax)
                {
                    return -31;
                }
                // Linear blend in P: e.g. Pmin 1, Pmax 2, P1 1.5, Yj 100 and Yj2 140 give Y = 120;
                // outside the bracket the same line extrapolates.
                Y = Yj + (Yj2 - Yj) * ((P1 - Pmin) / (Pmax - Pmin));
            }

            // Chiudo con successo
            return 0;
        }

        /// <summary>
        /// Mirror of EvalPXY for the inverse lookup: finds X for a given Y between the bracketing
        /// curves, using EvalPjYX on each curve. Codes −8, −9, −10 and −32 take the place of −4,
        /// −5, −6 and −31.
        /// </summary>
        int EvalPYX(ISDIAGRAMS pd, out double X, double Y, double P)
        {
            int funEnr = 0;
            int ris;
            int Pj2 = 0;
            int Pj = 0;
            bool pDecrescente = false;
            double P1;
            double Pmax;
            double Pmin;
            double Xj;
            double YY;
            double Xj2;

            YY = Math.Round(Y, 3);

            // Leggo i parametri
            P1 = Math.Round(P, 3);

            // Booleana d'appoggio per testare se le Pressioni sono Crescenti o Calanti
            pDecrescente = true;

            // Variabili di passaggio X in Y
            Pj2 = 1;
            Pj = 1;
            Pmax = 0;
            Pmin = 0;
            Xj = 0;
            Xj2 = 0;
            X = 0;

            // Test Legato agli Esterni del diagramma
            if (P1 >= 999999 | YY >= 999999)
                return -8;

            // Y deve essere maggiore della Y minima
            if (pd.Head.Pmin < 999999 & P1 < pd.Head.Pmin)
                return -9;

            // Y deve essere minore della Y massima
            if (pd.Head.Pmax < 999999 & P1 > pd.Head.Pmax)
                return -10;

            // Cerco la corrispondenza X/Y al primo colpo in funzione di P
            for (funEnr = 1; funEnr <= 10; funEnr++)
            {
                if (pd.Curv.P[funEnr] == P1)
                {
                    ris = EvalPjYX(pd, out Xj, YY, funEnr);
                    X = Xj;
                    return ris;
                }
            }

            // Booleana di P costanti
            if (pd.Curv.P[1] > pd.Curv.P[2])
                pDecrescente = false;

            // Bracketing and extrapolation choices follow EvalPXY exactly, so both lookups pick
            // the same pair of curves for the same P.
            if ((pd.Head.pmine < P1) && (P1 < pd.Head.pmaxe))
            {
                for (funEnr = 2; funEnr <= 10; funEnr++)
                {
                    if (pDecrescente)
                    {
                        if (!(pd.Curv.P[funEnr] > P1)) continue;
                        else break;
                    }
                    else
                    {
                        if (!(pd.Curv.P[funEnr] < P1)) continue;
                        else break;
                    }
                }
                Pj2 = funEnr;
                Pj = funEnr - 1;
            }
            if (pd.Head.pmaxe < P1)
            {
                if (pDecrescente)
                {
                    for (funEnr = 2; funEnr <= 10; funEnr++)
                    {
                        if (pd.Curv.P[funEnr] == pd.Head.pmaxe)
                        {
                            Pj2 = funEnr;
                            Pj = funEnr - 1;
                            break;
                        }
                    }
                }
                else
                {
                    Pj2 = 2;
                    Pj = 1;
                }
            }
            if (pd.Head.pmine > P1)
            {
                if (!pDecrescente)
                {
                    for (funEnr = 2; funEnr <= 10; funEnr++)
                    {
                        if (pd.Curv.P[funEnr] == pd.Head.pmine)
                        {
                            Pj2 = funEnr;
                            Pj = funEnr - 1;
                            break;
                        }
                    }
                }
                else
                {
                    Pj2 = 2;
                    Pj = 1;
                }
            }

            Pmax = pd.Curv.P[Pj2];
            Pmin = pd.Curv.P[Pj];

            ris = EvalPjYX(pd, out Xj, YY, Pj);
            if (ris != 0)
                return ris;

            ris = EvalPjYX(pd, out Xj2, YY, Pj2);
            if (ris != 0)
                return ris;

            if (Xj == Xj2)
            {
                X = Xj;
            }
            else
            {
                if (Pmin == Pmax)
                    return -32;
                X = Xj + (Xj2 - Xj) * ((P1 - Pmin) / (Pmax - Pmin));
            }

            // Chiudo con successo
            return 0;
        }

        /// <summary>
        /// Piecewise-linear lookup of Y at X on curve pj, whose points are C[pj,1,k] for X and
        /// C[pj,2,k] for Y, with k from 1 to 10. It fails with −23/−24 outside XMin/XMax and takes
        /// an exact point when one matches. Otherwise it brackets X between neighbouring points
        /// inside XMinE–XMaxE or extrapolates from an end segment outside that band, and it fails
        /// with −35 when the two X values coincide.
        /// </summary>
        int EvalPjXY(ISDIAGRAMS pd, double X, out double Y, int pj)
        {
            int funEnr = 0;
            bool crescente = false;
            int Xj2 = 0;
            int Xj = 0;
            double Xj2_1;
            double Xj1;
            double Y_Xj2;
            double Y_Xj1;

            Xj2 = 1;
            Xj = 1;
            Xj2_1 = 0;
            Xj1 = 0;
            Y_Xj2 = 0;
            Y_Xj1 = 0;
            Y = 0;
            crescente = true;

            if (pd.Curv.XMin[pj] < 999999 & X < pd.Curv.XMin[pj])
                return -23;

            if (pd.Curv.XMax[pj] < 999999 & X > pd.Curv.XMax[pj])
                return -24;

            // Cerco la esatta corrispondenza
            for (funEnr = 1; funEnr <= 10; funEnr++)
            {
                if (pd.Curv.C[pj, 1, funEnr] == X)
                {
                    Y = pd.Curv.C[pj, 2, funEnr];
                    return 0;
                }
            }

            // Test su X crescenti o decrescenti
            for (funEnr = 1; funEnr <= 9; funEnr++)
            {
                // The curve counts as rising unless some real point has a larger X than the next
                // one.
                if (pd.Curv.C[pj, 1, funEnr] != 999999 && pd.Curv.C[pj, 1, funEnr] > pd.Curv.C[pj, 1, funEnr + 1])
                {
                    crescente = false;
                    break;
                }
            }

            // Cerco X nella fascia di EV minima e massima
            if ((pd.Curv.XMinE[pj] <= X) && (X <= pd.Curv.XMaxE[pj]))
            {
                for (funEnr = 2; funEnr <= 10; funEnr++)
                {
                    if (crescente)
                    {
                        if (!(pd.Curv.C[pj, 1, funEnr] > X)) continue;
                        else break;
                    }
                    else
                    {
                        if (!(pd.Curv.C[pj, 1, funEnr] < X)) continue;
                        else break;
                    }
                }
                // The bracket is the first point past X in the curve's direction and the point
                // before it.
                Xj2 = funEnr;
                Xj = funEnr - 1;
            }

            // Estrapolo Limite massimo se X è maggiore
            if (pd.Curv.XMaxE[pj] < X)
            {
                if (crescente)
                    for (funEnr = 2; funEnr <= 10; funEnr++)
                    {
                        // Above XMaxE on a rising curve, the segment ending at the point equal to
                        // XMaxE is extended; on a falling curve, the first segment is used.
                        if (pd.Curv.C[pj, 1, funEnr] == pd.Curv.XMaxE[pj])
                        {
                            Xj2 = funEnr;
                            Xj = funEnr - 1;
                            break;
                        }
                    }
                else
                {
                    Xj2 = 2;
                    Xj = 1;
                }
            }

            // Estrapolo Limite minimo se X è minore
            if (pd.Curv.XMinE[pj] > X)
            {
                if (!crescente)
                    for (funEnr = 2; funEnr <= 10; funEnr++)
                    {
                        if (pd.Curv.C[pj, 1, funEnr] == pd.Curv.XMinE[pj])
                        {
                            Xj2 = funEnr;
                            Xj = funEnr - 1;
                            break;
                        }
                    }
                else
                {
                    Xj2 = 2;
                    Xj = 1;
                }
            }

            Xj2_1 = pd.Curv.C[pj, 1, Xj2];
            Xj1 = pd.Curv.C[pj, 1, Xj];

            Y_Xj2 = pd.Curv.C[pj, 2, Xj2];
            Y_Xj1 = pd.Curv.C[pj, 2, Xj];

            if (Xj1 == Xj2_1)
            {
                return -35;
            }

            // E.g. points (100, 50) and (200, 40) with X = 150 give Y = 45.
            if (Y_Xj2 != 999999) Y = Y_Xj1 + (Y_Xj2 - Y_Xj1) * ((X - Xj1) / (Xj2_1 - Xj1));

            return 0;
        }

        /// <summary>
        /// Inverse of EvalPjXY on one curve: finds X at a given Y by bracketing on the Y column,
        /// with −26/−27 for Y outside YMin/YMax and −36 when the bracketing Y values are equal.
        /// Unlike EvalPjXY, its bracketing scan skips sentinel Y entries.
        /// </summary>
        int EvalPjYX(ISDIAGRAMS pd, out double X, double Y, int pj)
        {
            // Imposto le variabili di base
            int funEnr = 0;
            bool crescente = false;
            int Yj2 = 0;
            int yj = 0;
            double Yj2_1;
            double Yj1;
            double X_Yj2;
            double X_Yj1;
            double Y_Xj2;
            double Y_Xj1;

            // Imposto le variabili di base
            funEnr = 0;
            crescente = true;
            Yj2 = 1;
            yj = 1;
            Yj2_1 = 0;
            Yj1 = 0;
            X_Yj2 = 0;
            X_Yj1 = 0;
            X = 0;

            if (pd.Curv.YMin[pj] < 999999 & Y < pd.Curv.YMin[pj])
                return -26;

            if (pd.Curv.YMax[pj] < 999999 & Y > pd.Curv.YMax[pj])
                return -27;

            // 1° Controllo:Cerco la fascia di corrispondenza esatta in X e Y
            for (funEnr = 1; funEnr <= 10; funEnr++)
            {
                if (pd.Curv.C[pj, 2, funEnr] == Y)
                {
                    X = pd.Curv.C[pj, 1, funEnr];
                    return 0;
                }
            }

            // Controllo che le Y siano in crescita o decrescita
            for (funEnr = 1; funEnr <= 9; funEnr++)
            {
                if (pd.Curv.C[pj, 2, funEnr] != 999999 && pd.Curv.C[pj, 2, funEnr] > pd.Curv.C[pj, 2, funEnr + 1])
                {
                    crescente = false;
                    break;
                }
            }

            // Cerco la fascia di estrapolazione fuori dalla fascia di EV
            if ((pd.Curv.YMinE[pj] <= Y) && (Y <= pd.Curv.YMaxE[pj]))
            {
                for (funEnr = 2; funEnr <= 10; funEnr++)
                {
                    if (crescente)
                    {
                        // A point holding the 999999 sentinel is never accepted as the upper
                        // bracket, so the search cannot land on an unused entry.
                        if (!(pd.Curv.C[pj, 2, funEnr] > Y && !(pd.Curv.C[pj, 2, funEnr] == 999999))) continue;
                        else break;
                    }
                    else
                    {
                        if (!(pd.Curv.C[pj, 2, funEnr] < Y && !(pd.Curv.C[pj, 2, funEnr] == 999999))) continue;
                        else break;
                    }
                }
                Yj2 = funEnr;
                yj = funEnr - 1;
            }

            // Estrapolo Limite massimo se X è maggiore
            if (pd.Curv.YMaxE[pj] < Y)
            {
                if (crescente)
                    for (funEnr = 2; funEnr <= 10; funEnr++)
                    {
                        if (pd.Curv.C[pj, 2, funEnr] == pd.Curv.YMaxE[pj])
                        {
                            Yj2 = funEnr;
                            yj = funEnr - 1;
                            break;
                        }
                    }
                else
                {
                    Yj2 = 2;
                    yj = 1;
                }
            }

            // Estrapolo Limite minimo se X è minore
            if (pd.Curv.YMinE[pj] > Y)
            {
                if (!crescente)
                    for (funEnr = 2; funEnr <= 10; funEnr++)
                    {
                        if (pd.Curv.C[pj, 2, funEnr] == pd.Curv.YMinE[pj])
                        {
                            Yj2 = funEnr;
                            yj = funEnr - 1;
                            break;
                        }
                    }
                else
                {
                    Yj2 = 2;
                    yj = 1;
                }
            }

            Y_Xj2 = pd.Curv.C[pj, 2, Yj2];
            Y_Xj1 = pd.Curv.C[pj, 2, yj];
            X_Yj2 = pd.Curv.C[pj, 1, Yj2];
            X_Yj1 = pd.Curv.C[pj, 1, yj];

            if (Y_Xj1 == Y_Xj2)
            {
                return -36;
            }
            // E.g. points (100, 50) and (200, 40) with Y = 45 give X = 150.
            X = X_Yj1 + (X_Yj2 - X_Yj1) * ((Y - Y_Xj1) / (Y_Xj2 - Y_Xj1));
            return 0;
        }

        #endregion

        #endregion
    }
}
