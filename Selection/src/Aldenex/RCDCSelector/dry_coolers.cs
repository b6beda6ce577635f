/*
 * Sizes and checks water-to-air dry coolers with an iterative heat-transfer and pressure-drop
 * model. checkUnit recalculates one configured unit; sizeUnit tries every loaded family and fan
 * speed, filters by fan type, accessories, dimensions, sound and air heat, and keeps clones whose
 * capacity lands near the request. Both validate temperatures in checkOperatingField, pick feeders
 * when none are given through ottimo_deltaP_W and trovaLimiteAlimentazioni, then solve with
 * motore_deltat (outlet given, flow found) or motore_portatacost (flow given, outlet found). The
 * solvers share state through fields such as _unit, WaterFlow, Vel_Aria_front and
 * alfa_alette_scambio, which must be set first, and report through the unit's Messages, where any
 * non-warning fails the unit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Aldenex.RCDCSelector
{
    /// <summary>
    /// Holds one calculation session: the constructor chosen decides whether checkUnit or sizeUnit
    /// may run, and the fields below carry the last solver results between the private methods and
    /// the public ones, so every call on one instance reads and overwrites the same state.
    /// </summary>
    public class dry_coolers
    {
        #region "Enum"
        /// <summary>
        /// Fixed in the constructor and tested at the start of checkUnit and sizeUnit, each of
        /// which returns false when the instance was built for the other job. motore_portatacost
        /// also receives it to choose its first guess of the outlet water temperature.
        /// </summary>
        public enum CalculationTypes { UnitCheck = 0, UnitSizing=1 };
        /// <summary>
        /// Chosen from the water flow supplied, zero meaning the outlet is given. In checkUnit zero
        /// leads to motore_deltat and any other value to motore_portatacost; sizeUnit always calls
        /// motore_portatacost, first deriving the flow from the asked capacity when the flow is
        /// zero.
        /// </summary>
        public enum CalculationModes { OutletTemperature=0, WaterFlow=1 };
        #endregion

        #region "Property"
        /// <summary>
        /// Upper bound of the free-cooling capacity multiplier: calcola_incentivo_freecooling
        /// reaches exactly this value at -10, and both solvers use it directly for colder inlet
        /// air.
        /// </summary>
        private const double coef_freec_max = 1.1;
        /// <summary>
        /// Feeder counts the current unit may use, read from the family calculator in sizeUnit or
        /// passed to a check constructor. The last element is treated as the largest choice, and it
        /// is read without a length check, so the array must hold at least one element.
        /// </summary>
        private int[] _allowedFeeders;
        /// <summary>
        /// Per-entry tolerance added to _allowedFeeders by the ascending scan of
        /// trovaLimiteAlimentazioni; when null or of a different length it is replaced there by
        /// zeros, so a caller may omit it.
        /// </summary>
        private int[] _maxRangeFeeders;
        /// <summary>
        /// Scratch temperature at which glycol properties are evaluated; each solver overwrites it
        /// before reading properties, so its value between calls carries no meaning.
        /// </summary>
        private double Temperature;
        /// <summary>
        /// Air velocity over the coil face, filled together with AirFlow by
        /// Common.CalculationAirFlow; it must be set before CoeffScambioAlette or either solver
        /// runs, since all of them scale the air-side terms with it.
        /// </summary>
        private double Vel_Aria_front;
        /// <summary>
        /// Air-side coefficient from Common.CoeffScambioAlette, combined in series with the
        /// water-side coefficient as 1/(1/alfa + MCOIL/hi) inside both solvers; it is recomputed
        /// whenever the airflow changes.
        /// </summary>
        private double alfa_alette_scambio;
        /// <summary>
        /// Fin spacing used by the MCOIL geometry ratio and printed in the coil description;
        /// checkUnit takes the custom value when it exceeds 0.5, sizeUnit always the coil default.
        /// </summary>
        private double finsSpacing;

        /// <summary>
        /// Unit currently being calculated; every private method reads geometry and inputs from it
        /// and writes feeders, messages and results back into it. In sizeUnit it is replaced by a
        /// fresh clone for each family row.
        /// </summary>
        private Calculator.sRCDC _unit;
        /// <summary>
        /// Same list object the caller passed to the sizing constructor, so units appended by
        /// sizeUnit are visible through the caller's variable.
        /// </summary>
        private List<Calculator.sRCDC> _unitList;
        private CalculationTypes selType;
        private string restrictToFamily;
        /// <summary>
        /// Family-specific calculator giving allowed feeders, accessory availability and connection
        /// sizes, created by reflection from "Selection.dry_cooler." plus the family name.
        /// </summary>
        private Selection.dry_cooler._Base uCalc;
        private System.Reflection.Assembly assembly = typeof(Selection.dry_cooler._Base).Assembly;

        /// <summary>
        /// This percentage is used for bypass consumption (PLUS)
        /// </summary>
        public double DeltaP_UnitCoefficient = 2;

        /// <summary>
        /// Adiabatic panel and spray system results of the last run; checkUnit and sizeUnit copy
        /// their outlet air temperature, water flow and related values into the unit results when
        /// the matching accessory is on board.
        /// </summary>
        public AdiabaticPanels.OxyVap OxyVap;
        public Common.SpraySystem SpraySystem;
        public double InletAirTemperature;
        public double OutletAirTemperature;
        public double InletWaterTemperature;
        public double OutletWaterTemperature;
        /// <summary>
        /// Capacity of all coils from the last solver run, N_coil times the exchanged heat divided
        /// by 1000 and rounded to three decimals; callers store it multiplied by 1000 as an int.
        /// </summary>
        public double Capacity;
        public double AirFlow;
        /// <summary>
        /// Water flow for all coils together. It is first read as an input from the unit results,
        /// then overwritten by the solvers as N_coil times the per-coil H2O_flow times 3600 and
        /// 1000, rounded to a whole number.
        /// </summary>
        public double WaterFlow;
        /// <summary>
        /// Water-side pressure drop from the last solver run, rounded to a whole number; checkUnit
        /// compares it against the Sizing_kPa_ric based threshold when it adds feeders.
        /// </summary>
        public double DeltaP;
        /// <summary>
        /// Reported coil area: N_coil times the MCOIL-scaled tube area times 1.2, rounded to one
        /// decimal.
        /// </summary>
        public double CoilExternalArea;
        /// <summary>
        /// Per-coil water velocity, flow and Reynolds number shared by ottimo_deltaP_W and both
        /// solvers. Each solver computes its own starting velocity, so values left by
        /// ottimo_deltaP_W are not reused by them.
        /// </summary>
        public double H2O_speed;
        public double H2O_flow;
        public double H2O_Reynolds;
        /// <summary>
        /// Target outlet water temperature for sizing, derived in sizeUnit from the energy balance
        /// of the asked capacity; motore_portatacost starts two thirds of the way towards it, and
        /// ottimo_deltaP_W evaluates properties halfway between it and the inlet.
        /// </summary>
        public double Sizing_Wusric;
        /// <summary>
        /// Pressure-drop target: 95 in checkUnit, maxPressureDrops in sizeUnit. ottimo_deltaP_W
        /// accepts the first feeder count within 1.05 times this value.
        /// </summary>
        public double Sizing_kPa_ric;
        /// <summary>
        /// Set per family in sizeUnit from the family calculator; neither check constructor sets
        /// it, so in checkUnit it holds whatever the caller assigned, false by default. When true,
        /// motore_portatacost skips its feeder capping and high pressure drops switch to the
        /// largest allowed feeder count instead.
        /// </summary>
        public bool UnitWithRestrictedFeeders;
        #endregion

        #region "Constructor"
        /// <summary>
        /// Use this constructor if you want to CHECK an existing unit.
        /// </summary>
        /// <param name="unit">A unit with all the settings inside.</param>
        public dry_coolers(ref Calculator.sRCDC unit, int[] allowedFeeders, int[] maxRangeFeeders = null)
        {
            // Stores the caller's unit and feeder arrays without validating them; allowedFeeders
            // must be non-empty before checkUnit runs.
            _unit = unit;
            _allowedFeeders = allowedFeeders;
            _maxRangeFeeders = maxRangeFeeders;

            selType = CalculationTypes.UnitCheck;
            // Assembly.CreateInstance returns null when no type of that name exists in the
            // assembly holding _Base, in which case uCalc is null.
            uCalc = (Selection.dry_cooler._Base)assembly.CreateInstance("Selection.dry_cooler." + _unit.UnitFamily);
        }


        public dry_coolers(ref Selection.dry_cooler._Base calc, int[] allowedFeeders, int[] maxRangeFeeders = null)
        {
            // Reuses an already built family calculator and takes the unit from its DS member, so
            // no reflection lookup is needed; the check path afterwards is the same as for the
            // other check constructor.
            uCalc = calc;
            _unit = calc.DS;
            _allowedFeeders = allowedFeeders;
            _maxRangeFeeders = maxRangeFeeders;

            selType = CalculationTypes.UnitCheck;
        }


        /// <summary>
        /// Use this constructor if you want to create a missing unit.
        /// </summary>
        /// <param name="unitList">The list where calculated units will be stored.</param>
        /// <param name="restrictTo">Restrict calc to a single family</param>
        public dry_coolers(ref List<Calculator.sRCDC> unitList, string restrictTo = null)
        {
            // A new list replaces whatever the caller passed, and because the parameter is by
            // reference the caller's variable now points to this same list, which sizeUnit clears
            // and fills.
            unitList = new List<Calculator.sRCDC>();
            _unitList = unitList;
            selType = CalculationTypes.UnitSizing;

            // Passed to Loaders.LoadFamilies in sizeUnit to limit which family rows are loaded.
            restrictToFamily = restrictTo;
        }        
        #endregion

        /// <summary>
        /// Calculate outlet temperature or water flow of a selected unit
        /// </summary>
        /// <returns>TRUE if it's ok, FALSE otherwise</returns>
        public bool checkUnit()
        {
            // Only an instance built by a check constructor may run this; a sizing instance gets
            // false without any message.
            if (selType != CalculationTypes.UnitCheck)
                return false;

            #region "Verifiche dati inseriti"
            InletAirTemperature = _unit.Results.Fans.InletTemperature;
            InletWaterTemperature = _unit.Results.Exchangers.InletTemperature;
            OutletWaterTemperature = _unit.Results.Exchangers.OutletTemperature;
            ChillerSelector.glycolData.GlycolType glycolType = _unit.Results.Exchangers.GlycolType;
            int glycol = _unit.Results.Exchangers.Glycol;

            // The custom fin spacing counts only above 0.5, so a zero or tiny custom value falls
            // back to the coil default.
            finsSpacing = _unit.Results.Exchangers.customFinsSpacing > 0.5 ? _unit.Results.Exchangers.customFinsSpacing : _unit.Exchangers.finsSpacing;
            // A positive custom feeder count replaces the stored count before any calculation; the
            // solvers then keep it, since their automatic feeder capping runs only when
            // customFeeders is zero, and the feeder search below runs only for a zero count.
            if (_unit.Results.Exchangers.customFeeders > 0)
                _unit.Results.Exchangers.Feeders = _unit.Results.Exchangers.customFeeders;

            // With spray or adiabatic panels, a first spray estimate without airflow lowers the
            // inlet air temperature used by checkOperatingField and by the provisional outlet
            // below; it is recomputed with the real airflow further on.
            if (_unit.Results.SpraySystem.isOnBoard || _unit.Results.OxyVap.isOnBoard)
            {                
                SpraySystem = Common.calcSpraySystem(InletAirTemperature, _unit.Results.Fans.Humidity);
                InletAirTemperature = SpraySystem.OutletAirTemperature;
            }
            WaterFlow = _unit.Results.Exchangers.Flow;
            CalculationModes @mode = (WaterFlow == 0) ? CalculationModes.OutletTemperature : CalculationModes.WaterFlow;
            if (mode == CalculationModes.WaterFlow)
                OutletWaterTemperature = (InletAirTemperature + InletWaterTemperature) / 2;
            // checkOperatingField reads the instance temperature fields assigned just above, so
            // they must be set before the call; on failure it has already added the message to the
            // unit.
            if (!checkOperatingField(mode, ref _unit))
                return false;
            #region "Spray System"
            if (_unit.Results.SpraySystem.isOnBoard || _unit.Results.OxyVap.isOnBoard)
            {
                // Units with spray or adiabatic panels are accepted only with fan diameter 800 or
                // 1000, painted fins and a raw fan inlet temperature from 20 to 50 inclusive; the
                // range test uses the unit value, not the spray-adjusted one.
                if (_unit.Fans.Diameter != 800 && _unit.Fans.Diameter != 1000)
                {
                    _unit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.Generic });
                    return false;
                }
                if (_unit.Exchangers.FinsType != Calculator.FinsTypes.Painted)
                {
                    _unit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.Generic });
                    return false;
                }
                if (_unit.Results.Fans.InletTemperature < 20 || _unit.Results.Fans.InletTemperature > 50)
                {
                    _unit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.OutOfLimits });
                    return false;
                }
            }
            #endregion


            // checkUnit takes no pressure limit from the user, so a fixed 95 drives the feeder
            // search and the threshold in the loop below.
            Sizing_kPa_ric = 95;
            // Water heat capacity, divided by 1000, and density at the inlet water temperature,
            // used only for the first water-flow estimate; the solvers re-evaluate properties at
            // their own temperatures.
            double thermalCap = Common.CalculationThermalCap(InletWaterTemperature, glycolType, glycol) / 1000;
            double density = Common.CalculationDensity(InletWaterTemperature, glycolType, glycol);
            // Fills AirFlow and Vel_Aria_front for the unit; both are needed by the panel check,
            // the air-side coefficient and the solvers that follow.
            Common.CalculationAirFlow(ref _unit, out AirFlow, out Vel_Aria_front);
            // Rejects the unit with a MaxAirFlow error when the adiabatic panel data does not
            // accept this airflow; isOnBoard is passed along, so the outcome without panels is
            // decided inside AdiabaticPanels.
            if(!AdiabaticPanels.CheckAirflowForAdiabaticPanels(_unit.Fans.OxyVap_CustomData.FanNumber, _unit.Fans.OxyVap_CustomData.AirFlow,  AirFlow, _unit.Results.OxyVap.isOnBoard))
            {
                _unit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.MaxAirFlow});
                return false;
            }
            // Air-side coefficient from tube pitch, row pitch, outer diameter, fin type and face
            // velocity; it has to be computed after the airflow and before any solver call.
            alfa_alette_scambio = Common.CoeffScambioAlette(_unit.Exchangers.pipesSpacing, _unit.Exchangers.rowsSpacing, _unit.Exchangers.extDim, (int)_unit.Exchangers.FinsType, Vel_Aria_front);

            // Restores the raw fan inlet temperature, dropping the earlier spray estimate.
            // InletAirTemperature_inletAir is the temperature actually passed to the solvers:
            // adiabatic panels change only that copy, while the spray system changes both.
            InletAirTemperature = _unit.Results.Fans.InletTemperature;
            double InletAirTemperature_inletAir = InletAirTemperature;

            if (_unit.Results.OxyVap.isOnBoard)
            {
                OxyVap = AdiabaticPanels.PannelloOxyVap(_unit.Fans.OxyVap_CustomData.Area,  AirFlow, InletAirTemperature, _unit.Results.Fans.Humidity);
                InletAirTemperature_inletAir = OxyVap.OutletAirTemperature;
            }

            // The spray system is recomputed with the real airflow; because it runs after the
            // panel block, with both on board its outlet temperature replaces the panel outlet as
            // solver input.
            if (_unit.Results.SpraySystem.isOnBoard)
            {
                SpraySystem = Common.calcSpraySystem(InletAirTemperature, _unit.Results.Fans.Humidity, AirFlow);
                InletAirTemperature = SpraySystem.OutletAirTemperature;
                InletAirTemperature_inletAir = InletAirTemperature;
            }

            // Air density as a quadratic in temperature, multiplied by a linear altitude factor
            // only when HeightASL is positive; a zero or negative height leaves it unchanged.
            double airDensity_outletAir = 0.00001431369037 * Math.Pow(InletAirTemperature, 2) - 0.0047228770 * InletAirTemperature + 1.2929680;
            if (_unit.Results.Fans.HeightASL > 0)
                airDensity_outletAir *= -0.0001076555 * _unit.Results.Fans.HeightASL + 0.9975405;

            // Specific heat of air as a quadratic in temperature; with the air density it forms
            // the air-side term of the first water-flow estimate.
            double Cp_air = 0.0000003676324 * Math.Pow(InletAirTemperature, 2) + 0.0000165035 * InletAirTemperature + 1.005948;

            #endregion

            Tuple<double, double> fansElData_work, fansElData_max;
            if (@mode == CalculationModes.OutletTemperature)
            {
                // No feeder count given: estimate the water flow, let ottimo_deltaP_W choose a
                // starting feeder count, then grow it while the pressure drop stays above the
                // threshold.
                if (_unit.Results.Exchangers.Feeders == 0)
                {
                    int loops = 0;
                    int numAlim = 0;
                    // First water-flow estimate from an air-side energy balance: air volume per
                    // second times one third of the gap between outlet water and inlet air, times
                    // air specific heat and density, divided by the water heat carried per unit
                    // flow and scaled by 1000 and 3600. Math.Abs keeps it positive for both
                    // heating and cooling.
                    WaterFlow = (AirFlow / 3600.00) * (Math.Abs(OutletWaterTemperature - InletAirTemperature) / 3.00) * Cp_air * airDensity_outletAir /
                                (Math.Abs(InletWaterTemperature - OutletWaterTemperature) * thermalCap * density) * 1000.00 * 3600.00;
                    // Sets the unit's Feeders from this estimate, so the loop below starts from a
                    // count that already meets the pressure target where possible.
                    ottimo_deltaP_W();

                    do
                    {
                        // Each pass solves with the current feeder count. The loop condition
                        // compares the count before incrementing it, so passes continue while the
                        // count is below numAlim; numAlim is zero whenever the pressure drop is
                        // within the threshold, which ends the loop, and the 999 pass cap bounds
                        // it.
                        loops++;
                        motore_deltat(InletAirTemperature_inletAir);
                        // Threshold is Sizing_kPa_ric plus 0.025·glycol² − glycol/12 − 15. With 95
                        // and glycol 0 it is 80; with glycol 30 it is 95 + 22.5 − 2.5 − 15 = 100.
                        if (DeltaP > (Sizing_kPa_ric + ((0.025 * Math.Pow(glycol, 2) - (1.00 / 12.00) * glycol) - 15.00)))
                        {
                            // Upper limit for the feeder count, half of the tubes minus four: 4
                            // rows with H_coil/pipesSpacing of 40 give (160 − 4)/2 = 78.
                            numAlim = (int)Math.Round((_unit.Exchangers.CoilRows * (_unit.Exchangers.H_coil / _unit.Exchangers.pipesSpacing) - 4) / 2, 0);
                        }
                        else
                        {
                            numAlim = 0;
                        }
                        
                    } while (_unit.Results.Exchangers.Feeders++ < numAlim && loops < 999);

                    // The loop condition increments once more after the last solved pass, so the
                    // count is taken back by one to the last value actually solved.
                    numAlim = --_unit.Results.Exchangers.Feeders;
                    // Maps the count onto an allowed value using the per-entry tolerance, and
                    // solves again only if that changed it, so the stored results always match the
                    // final count.
                    numAlim = trovaLimiteAlimentazioni(numAlim, true);
                    if (numAlim != _unit.Results.Exchangers.Feeders)
                    {
                        _unit.Results.Exchangers.Feeders = numAlim;
                        motore_deltat(InletAirTemperature_inletAir);
                    }

                    // For units with restricted feeders, a pressure drop still too high (90% of it
                    // above 1.35 times the threshold, or above 180 outright) switches to the
                    // largest allowed count and solves once more. With threshold 80, 90% of DeltaP
                    // must exceed 108, so DeltaP above 120 triggers it.
                    if (UnitWithRestrictedFeeders && ((DeltaP * 0.9) > (Sizing_kPa_ric + ((0.025 * Math.Pow(glycol, 2) - (1.00 / 12.00) * glycol) - 15.00)) * 1.35 || DeltaP > 180))
                    {
                        _unit.Results.Exchangers.Feeders = _allowedFeeders[_allowedFeeders.Length-1];
                        motore_deltat(InletAirTemperature_inletAir);
                    }
                }
                else
                {
                    // A given feeder count is used as it is, with a single solve.
                    motore_deltat(InletAirTemperature_inletAir);
                }
            }
            else
            {
                // Water-flow mode: the provisional outlet is written into the unit because
                // motore_portatacost reads the results outlet temperature to decide on cooling and
                // free-cooling terms; feeders are chosen by ottimo_deltaP_W only when none were
                // given.
                _unit.Results.Exchangers.OutletTemperature = OutletWaterTemperature;
                if (_unit.Results.Exchangers.Feeders == 0)
                {
                    ottimo_deltaP_W();
                }
                motore_portatacost(CalculationTypes.UnitCheck, InletAirTemperature_inletAir);
            }

            // Duplicates are removed here because the solvers can add the same warnings on several
            // passes.
            _unit.Messages = _unit.Messages.RemoveDuplicates();
            // A zero, negative or NaN capacity is turned into an error, so the check below rejects
            // it.
            if (Capacity <= 0 || double.IsNaN(Capacity))
                _unit.Messages.Add(new zentaVio.Generic.CalculationMessage() 
                    { message = zentaVio.Generic.eCalcMessages.CapacityPower, IsWarning=false });
            // Only non-warning messages fail the check; warnings such as FansTooHot or FrostAlert
            // stay on the unit and the results are still stored.
            if (_unit.Messages.Any(o => o.IsWarning == false))
                return false;

            // Electrical data for the working and maximum fan points, each returned as a pair
            // whose first item is stored as absorbed power and whose second is stored as current.
            fansElData_work = Common.FansElectricalData(_unit.Fans.workAbsorbedPower, _unit.Fans.workCurrent, _unit.Fans.Number);
            fansElData_max = Common.FansElectricalData(_unit.Fans.maxAbsorbedPower, _unit.Fans.maxCurrent, _unit.Fans.Number);
            // Sound pressure is refreshed for the final fan count and unit size before the results
            // are returned.
            _unit.Sounds.CalculateSoundPressure(_unit.Fans.Number, _unit.Exchangers.unitSizeSound, _unit.Fans.soundPower, _unit.Fans.soundSafeCoefficient);

            //Memorizzo risultati ----
            _unit.Results.Capacity = (int)(Capacity * 1000.0);
            // Results are written only after every check has passed; capacity is scaled by 1000
            // and, like absorbed power, airflow and water flow, truncated to int.
            _unit.Results.AbsorbedPower = (int)(fansElData_work.Item1);
            _unit.Results.Current = fansElData_work.Item2;
            _unit.Results.Fans.OutletTemperature = OutletAirTemperature;
            _unit.Results.Fans.Flow = (int)AirFlow;
            _unit.Results.Fans.MaxAbsorbedPower = (int)(fansElData_max.Item1);
            _unit.Results.Fans.MaxAbsorbedCurrent = fansElData_max.Item2;
            _unit.Results.Exchangers.OutletTemperature = OutletWaterTemperature;
            _unit.Results.Exchangers.Flow = (int)WaterFlow;
            _unit.Results.Exchangers.PressureDrops = DeltaP;
            _unit.Results.Exchangers.ExternalArea = CoilExternalArea;
            // coilDescription is a format string receiving fin spacing times ten truncated (2.1
            // gives 21) and the final feeder count.
            _unit.Results.Exchangers.CoilDescription = string.Format(_unit.Exchangers.coilDescription, (int)(finsSpacing * 10), _unit.Results.Exchangers.Feeders);
            _unit.Results.Exchangers.Collectors = _unit.Exchangers.N_coil;
            _unit.Results.Exchangers.ConnectionsPerCollector = Calculator.ConnectionsPerCollectors.Single;
            // Connection size comes from the family calculator for the flow of one coil; inlet and
            // outlet share the same value.
            _unit.Results.Exchangers.ConnectionsIn = uCalc.CustomizeConnections((int)(WaterFlow / _unit.Exchangers.N_coil));
            _unit.Results.Exchangers.ConnectionsOut = _unit.Results.Exchangers.ConnectionsIn; ;
            // Connections are on opposite sides when each feeder serves fewer than 1.5 tubes: 160
            // tubes and 120 feeders give a ratio under 1.5, so true.
            _unit.Results.Exchangers.ConnectionsOnOppositeSides = (_unit.Exchangers.H_coil / _unit.Exchangers.pipesSpacing * _unit.Exchangers.CoilRows / _unit.Results.Exchangers.Feeders) < 1.5;
            if (_unit.Results.AxiTop.isOnBoard)
                _unit.Results.AxiTop.ExtraHeight = Common.AxiTopExtraHeight;
            if (_unit.Results.SpraySystem.isOnBoard)
            {
                _unit.Results.SpraySystem.numero_spraysystem = SpraySystem.numero_spraysystem;
                _unit.Results.SpraySystem.OutletAirTemperature = SpraySystem.OutletAirTemperature;
                _unit.Results.SpraySystem.WaterFlow = SpraySystem.WaterFlow;
            }
            if (_unit.Results.OxyVap.isOnBoard)
            {
                _unit.Results.OxyVap.OutletAirTemperature = OxyVap.OutletAirTemperature;
                _unit.Results.OxyVap.WaterFlow = OxyVap.WaterFlow;
                _unit.Results.OxyVap.ExtraWeight = OxyVap.ExtraWeight;
            }

            return true;
        }

        /// <summary>
        /// Calculate all unit that match the given parameters.
        /// </summary>
        /// <returns>Returns TRUE if some units was found.</returns>
        public bool sizeUnit(
            Calculator.sRCDC operatingDataUnit,
            int askedCapacity, int unitNumber,
            int fanType, int fanLimit, int installationType,
            int soundLimitType, int soundLimitValue, int maxPressureDrops,
            int maxLength, int maxWidth, int maxHeight)
        {
            // The list is emptied before the mode test, so a wrongly built instance also leaves it
            // empty.
            _unitList.Clear();
            if (selType != CalculationTypes.UnitSizing)
                return false;

            #region "Verifiche dati inseriti"
            // Inputs come from the operating template unit, not from _unit, which is assigned per
            // family later; the spray pre-estimate and the mode choice mirror checkUnit.
            InletAirTemperature = operatingDataUnit.Results.Fans.InletTemperature;
            InletWaterTemperature = operatingDataUnit.Results.Exchangers.InletTemperature;
            OutletWaterTemperature = operatingDataUnit.Results.Exchangers.OutletTemperature;
            ChillerSelector.glycolData.GlycolType glycolType = operatingDataUnit.Results.Exchangers.GlycolType;
            int glycol = operatingDataUnit.Results.Exchangers.Glycol;            

            if (operatingDataUnit.Results.SpraySystem.isOnBoard || operatingDataUnit.Results.OxyVap.isOnBoard)
            {
                SpraySystem = Common.calcSpraySystem(InletAirTemperature, operatingDataUnit.Results.Fans.Humidity);
                InletAirTemperature = SpraySystem.OutletAirTemperature;
            }
            WaterFlow = operatingDataUnit.Results.Exchangers.Flow;
            CalculationModes @mode = (WaterFlow == 0) ? CalculationModes.OutletTemperature : CalculationModes.WaterFlow;
            if (mode == CalculationModes.WaterFlow)
                OutletWaterTemperature = (InletAirTemperature + InletWaterTemperature) / 2;
            // Same operating field test as checkUnit, applied to the template so any message is
            // added to it.
            if(!checkOperatingField(mode, ref operatingDataUnit))
                return false;

            // Spray or panel units need painted fins and a fan inlet temperature from 20 to 50;
            // there is no fan diameter test here, since accessory availability per diameter is
            // checked for each family below.
            if (operatingDataUnit.Results.SpraySystem.isOnBoard || operatingDataUnit.Results.OxyVap.isOnBoard)
            {
                if (operatingDataUnit.Exchangers.FinsType != Calculator.FinsTypes.Painted)
                {
                    operatingDataUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.Generic });
                    return false;
                }
                if (operatingDataUnit.Results.Fans.InletTemperature < 20 || operatingDataUnit.Results.Fans.InletTemperature > 50)
                {
                    operatingDataUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.OutOfLimits });
                    return false;
                }
            }

            #endregion

            // Capacity per unit, divided by 1000: 300000 asked over 2 units gives 150.
            double installedCapacity = ((double)askedCapacity) / 1000.0 / unitNumber;
            // The user's pressure-drop limit becomes the target used by ottimo_deltaP_W for every
            // family.
            Sizing_kPa_ric = maxPressureDrops;

            double thermalCap, density;
            if (@mode == CalculationModes.OutletTemperature)
            {
                // With the outlet given, water properties are taken at the mean water temperature
                // and the per-unit flow follows from capacity over temperature difference, heat
                // capacity and density, scaled by 1000 and 3600.
                Temperature = (InletWaterTemperature + OutletWaterTemperature) / 2;
                thermalCap = Common.CalculationThermalCap(Temperature, glycolType, glycol) / 1000;
                density = Common.CalculationDensity(Temperature, glycolType, glycol);
                H2O_flow = installedCapacity / (Math.Abs(InletWaterTemperature - OutletWaterTemperature) * thermalCap * density) * 1000 * 3600;
            }
            else
            {
                // With the flow given, the provisional outlet is stored in the template,
                // properties are taken at the inlet temperature, and the flow is divided among the
                // units.
                operatingDataUnit.Results.Exchangers.OutletTemperature = OutletWaterTemperature;
                Temperature = (InletWaterTemperature);
                thermalCap = Common.CalculationThermalCap(Temperature, glycolType, glycol) / 1000;
                density = Common.CalculationDensity(Temperature, glycolType, glycol);
                H2O_flow = WaterFlow / unitNumber;
            }

            // Rounded per-unit flow, read by ottimo_deltaP_W and motore_portatacost for every
            // family.
            WaterFlow = Math.Round(H2O_flow, 0);

            double airDensity_outletAir = 0.0000143136903663 * Math.Pow(InletAirTemperature, 2) - 0.0047228770 * (InletAirTemperature) + 1.292968;
            if (operatingDataUnit.Results.Fans.HeightASL > 0)
                airDensity_outletAir *= -0.0001076555 * operatingDataUnit.Results.Fans.HeightASL + 0.9975405;

            double Cp_air = 0.00000036763236 * Math.Pow(InletAirTemperature, 2) + 0.0000165035 * InletAirTemperature + 1.005948;
            // Sizing_Wusric is the outlet water temperature the requested capacity needs at this
            // flow. When air is colder than the water it must stay above the air temperature,
            // otherwise below it; a target beyond the air temperature cannot be reached, so the
            // request is rejected with WaterFlowOrTemperature.
            if (InletAirTemperature < InletWaterTemperature)
            {
                Sizing_Wusric = InletWaterTemperature - (installedCapacity / ((H2O_flow / 3600.0 / 1000.0) * density * thermalCap));
                if (Sizing_Wusric < InletAirTemperature)
                {
                    operatingDataUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.WaterFlowOrTemperature });
                    return false;
                }
            }
            else
            {
                Sizing_Wusric = InletWaterTemperature + (installedCapacity / ((H2O_flow / 3600.0 / 1000.0) * density * thermalCap));
                if (Sizing_Wusric > InletAirTemperature)
                {
                    operatingDataUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.WaterFlowOrTemperature });
                    return false;
                }
            }

            // Outlet targets above 62.5 are rejected with OutOfLimits before any family is tried.
            if (Sizing_Wusric > 62.5)
            {
                operatingDataUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.OutOfLimits });
                return false;
            }
            if (Sizing_Wusric > 62.5)
            {
                operatingDataUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.FansTooHot, IsWarning = true });
                return false;
            }
            else if(Sizing_Wusric > 78.5)
            {
                operatingDataUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.OutOfLimits });
                return false;
            }

            // Loads the family rows once; a null or empty table stops sizing with a DataLoading
            // error.
            DataTable tuttiRaggruppamenti = Loaders.LoadFamilies(Calculator.FamilyTypes.DryCooler, restrictToFamily);
            if (tuttiRaggruppamenti == null || tuttiRaggruppamenti.Rows.Count == 0)
            {
                operatingDataUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.DataLoading });
                return false;
            }


            foreach (DataRow riga in tuttiRaggruppamenti.Rows)
            {
                // Each row gives a fresh family calculator and a clone of the template, so changes
                // made while testing one family never reach the template or the next row.
                uCalc = (Selection.dry_cooler._Base)assembly.CreateInstance("Selection.dry_cooler." + (string)riga["UnitFamily"]);
                _unit = Calculator.Clone(operatingDataUnit);
                //Sono nuovi valori, ereditati dalla tabella "Raggruppamenti" nella pagina "ASSORTMENTS" ----
                _unit.UnitFamily = (string)riga["UnitFamily"];
                _unit.Refrigerant = Calculator.RefrigerantTypes.Water;
                // installationType 2 means vertical; any other value means horizontal.
                _unit.Installation = installationType == 2 ? Calculator.InstallationTypes.Vertical  : Calculator.InstallationTypes.Horizontal;
                _unit.Fans.FanCode = (string)riga["FanFamily"];
                // The table stores these numbers as Int64, so they are unboxed as Int64 and then
                // narrowed to int.
                _unit.Fans.Diameter = (int)(Int64)riga["FanSize"];
                _unit.Fans.Number = (int)(Int64)riga["FanNumber"];
                _unit.Exchangers.CoilRows = (int)(Int64)riga["CoilRows"];
                // Feeder options and the restricted flag are set before the filters below and
                // depend only on fan size, fan count and coil rows.
                _allowedFeeders = uCalc.AvailableFeeders(_unit.Fans.Diameter, _unit.Fans.Number, _unit.Exchangers.CoilRows);
                _maxRangeFeeders = uCalc.MaxRangeFeeders;
                UnitWithRestrictedFeeders = uCalc.UnitWithRestrictedFeeders(_unit.Fans.Diameter, _unit.Fans.Number);
                // fanType 1 and 2 keep single-phase rows and 3 and 4 three-phase rows; 1 and 3
                // keep rows without inverter and 2 and 4 rows with one. Any other value, such as
                // 0, keeps every row.
                if ((fanType == 1 || fanType == 2) && (Int64)riga["isThreePhases"] == 1)        //SINGLE PHASE
                    continue;
                else if ((fanType == 3 || fanType == 4) && (Int64)riga["isThreePhases"] == 0)   //THREE PHASE
                    continue;
                else if ((fanType == 1 || fanType == 3) && (Int64)riga["isInverter"] == 1)   //NO INVERTER
                    continue;
                else if ((fanType == 2 || fanType == 4) && (Int64)riga["isInverter"] == 0)   //INVERTER
                    continue;
                // Families whose calculator lacks an accessory requested on the template are
                // skipped; each availability test is per fan diameter.
                if (_unit.Results.AxiTop.isOnBoard && uCalc != null)
                {
                    if(!uCalc.HasAxiTop(_unit.Fans.Diameter))
                        continue;
                }

                if (_unit.Results.SpraySystem.isOnBoard && uCalc != null)
                {
                    if (!uCalc.HasSpraySystem(_unit.Fans.Diameter))
                        continue;
                }
                if (_unit.Results.OxyVap.isOnBoard && uCalc != null)
                {
                    if (!uCalc.HasOxyVap(_unit.Fans.Diameter))
                        continue;
                }

                // Full speed is set before LoadValues; the speed loop below then applies each
                // allowed percentage with SetSpeed.
                _unit.Fans.WorkPercentage = 100;   //Nuova Richiesta del 20180522

                // LoadValues must succeed and the dimensions must fit, all inclusive: A against
                // maxHeight, B against maxWidth and C against maxLength.
                if (_unit.LoadValues() && _unit.Dimensions.A <= maxHeight && _unit.Dimensions.B <= maxWidth && _unit.Dimensions.C <= maxLength)
                {
                    // Messages present after loading are saved once and restored at the start of
                    // every speed, so warnings from one speed do not carry into the next
                    // candidate.
                    var loadedMessages = Calculator.Clone(_unit.Messages);
                    // Each speed percentage permitted by fanLimit is a separate candidate, so one
                    // family can add several units to the list.
                    foreach (int checkPercentage in _unit.Fans.GetSpeedPercentages(fanLimit))
                    {
                        _unit.Messages = Calculator.Clone(loadedMessages);
                        _unit.Fans.SetSpeed(checkPercentage);
                        // Sizing always uses the coil's default fin spacing.
                        finsSpacing = _unit.Exchangers.finsSpacing;
                        
                        _unit.Sounds.CalculateSoundPressure(_unit.Fans.Number, _unit.Exchangers.unitSizeSound, _unit.Fans.soundPower, _unit.Fans.soundSafeCoefficient);

                        // soundLimitType 1 tests sound power, 2 PressureQ1 and 3 PressureQ2
                        // against soundLimitValue; 0 disables the test. Values equal to the limit
                        // pass.
                        if (soundLimitType != 0 && ((soundLimitType == 1 && _unit.Sounds.Power > soundLimitValue) ||
                                                    (soundLimitType == 2 && _unit.Sounds.PressureQ1 > soundLimitValue) ||
                                                    (soundLimitType == 3 && _unit.Sounds.PressureQ2 > soundLimitValue)))
                            continue;

                        // Airflow and face velocity depend on the speed just set, so they are
                        // recomputed here, followed by the panel and spray outlet temperatures.
                        Common.CalculationAirFlow(ref _unit, out AirFlow, out Vel_Aria_front);
                        InletAirTemperature = _unit.Results.Fans.InletTemperature;
                        double InletAirTemperature_inletAir = InletAirTemperature;

                        //--------------------OxyVap-----------------------
                        if (_unit.Results.OxyVap.isOnBoard)
                        {
                            OxyVap = AdiabaticPanels.PannelloOxyVap(_unit.Fans.OxyVap_CustomData.Area,  AirFlow,  InletAirTemperature, _unit.Results.Fans.Humidity);
                            InletAirTemperature_inletAir = OxyVap.OutletAirTemperature;
                        }

                        if (_unit.Results.SpraySystem.isOnBoard)
                        {
                            SpraySystem = Common.calcSpraySystem(InletAirTemperature, _unit.Results.Fans.Humidity, AirFlow);
                            InletAirTemperature = SpraySystem.OutletAirTemperature;
                            InletAirTemperature_inletAir = InletAirTemperature;
                        }
                        //-------------------------------------------------



                        //-------------------------modifica 26/08/2016---------------------
                        double Portata_massa_aria;
                        // Heat the air could carry if it reached the outlet water target: airflow
                        // per second times the gap between Sizing_Wusric and inlet air, times
                        // specific heat and density. The two branches keep the gap positive for
                        // cooling and heating.
                        if (InletAirTemperature < InletWaterTemperature)
                            Portata_massa_aria = AirFlow / 3600.00 * (Sizing_Wusric - InletAirTemperature) * Cp_air * airDensity_outletAir;
                        else
                            Portata_massa_aria = AirFlow / 3600.00 * (InletAirTemperature - Sizing_Wusric) * Cp_air * airDensity_outletAir;

                        double coef_std;
                        // coef_std grows with the approach Sizing_Wusric − inlet air: up to 3
                        // gives 0.08, up to 4.5 gives 0.17, up to 7 gives 0.28, above that 0.36. A
                        // negative approach, as in the heating case, falls into the first band.
                        if (Sizing_Wusric - InletAirTemperature <= 3.0)
                            coef_std = 0.08;
                        else if (Sizing_Wusric - InletAirTemperature <= 4.5)
                            coef_std = 0.17;
                        else if (Sizing_Wusric - InletAirTemperature <= 7.0)
                            coef_std = 0.28;
                        else
                            coef_std = 0.36;
                        //-------- Verifica minima portata aria per le macchine free cooling---
                        if (InletAirTemperature > 23)
                        {
                            // The air heat must lie between coef_std times the capacity and a
                            // multiple that depends on inlet air: 3 above 23, 6 from 17 to 23, 20
                            // below 17. For example capacity 150, approach 5 and air 35 accept
                            // values from 42 to 450.
                            if (Portata_massa_aria < installedCapacity * coef_std || Portata_massa_aria > installedCapacity * 3)
                                continue;
                        }
                        else if (InletAirTemperature <= 23 && InletAirTemperature >= 17)
                        {
                            if (Portata_massa_aria < installedCapacity * coef_std || Portata_massa_aria > installedCapacity * 6)
                                continue;
                        }
                        else if (InletAirTemperature < 17)
                        {
                            if (Portata_massa_aria < installedCapacity * coef_std || Portata_massa_aria > installedCapacity * 20)
                                continue;
                        }

                        // Candidates whose airflow the adiabatic panels do not accept are skipped
                        // without a message.
                        if (AdiabaticPanels.CheckAirflowForAdiabaticPanels(_unit.Fans.OxyVap_CustomData.FanNumber, _unit.Fans.OxyVap_CustomData.AirFlow, AirFlow, _unit.Results.OxyVap.isOnBoard))
                        {
                            alfa_alette_scambio = Common.CoeffScambioAlette(_unit.Exchangers.pipesSpacing, _unit.Exchangers.rowsSpacing, _unit.Exchangers.extDim, (int)_unit.Exchangers.FinsType, Vel_Aria_front);
                            ottimo_deltaP_W();
                            // Feeders are chosen for the target pressure, then the outlet
                            // temperature is solved for the fixed flow, starting two thirds of the
                            // way to Sizing_Wusric.
                            motore_portatacost(CalculationTypes.UnitSizing, InletAirTemperature_inletAir);
                            if (!_unit.Messages.Any(o => o.IsWarning == false))
                            {                                
                                var fansElData_work = Common.FansElectricalData(_unit.Fans.workAbsorbedPower, _unit.Fans.workCurrent, _unit.Fans.Number);
                                var fansElData_max = Common.FansElectricalData(_unit.Fans.maxAbsorbedPower, _unit.Fans.maxCurrent, _unit.Fans.Number);

                                double coeffPotenza;
                                // Upper capacity factor: 1.15 above 100, otherwise a line that
                                // also gives 1.15 at 100 and rises for smaller units, 1.344 at 50
                                // and 1.5 at 10.
                                if (installedCapacity > 100)
                                    coeffPotenza = 1.15;
                                else
                                    coeffPotenza = -0.0038888889 * installedCapacity + 1.538889;
                                // Accepted capacity ranges from 90% of the request to coeffPotenza
                                // times it, both inclusive: a request of 50 accepts 45 to about
                                // 67.2.
                                if (Capacity >= installedCapacity * 0.9 && Capacity <= installedCapacity * coeffPotenza)
                                {
                                    _unit.Results.Capacity = (int)(Capacity * 1000.0);
                                    _unit.Results.AbsorbedPower = (int)(fansElData_work.Item1);
                                    _unit.Results.Current = fansElData_work.Item2;
                                    _unit.Results.Fans.OutletTemperature = OutletAirTemperature;
                                    _unit.Results.Fans.Flow = (int)AirFlow;
                                    _unit.Results.Fans.MaxAbsorbedPower = (int)(fansElData_max.Item1);
                                    _unit.Results.Fans.MaxAbsorbedCurrent = fansElData_max.Item2;
                                    _unit.Results.Exchangers.OutletTemperature = OutletWaterTemperature;
                                    _unit.Results.Exchangers.Flow = (int)WaterFlow;
                                    _unit.Results.Exchangers.PressureDrops = DeltaP;
                                    _unit.Results.Exchangers.ExternalArea = CoilExternalArea;
                                    _unit.Results.Exchangers.CoilDescription = string.Format(_unit.Exchangers.coilDescription, (int)(finsSpacing * 10), _unit.Results.Exchangers.Feeders);
                                    _unit.Results.Exchangers.Collectors = _unit.Exchangers.N_coil;
                                    _unit.Results.Exchangers.ConnectionsPerCollector = Calculator.ConnectionsPerCollectors.Single;
                                    _unit.Results.Exchangers.ConnectionsIn = uCalc.CustomizeConnections((int)(WaterFlow / _unit.Exchangers.N_coil));
                                    _unit.Results.Exchangers.ConnectionsOut = _unit.Results.Exchangers.ConnectionsIn; ;
                                    _unit.Results.Exchangers.ConnectionsOnOppositeSides = (_unit.Exchangers.H_coil / _unit.Exchangers.pipesSpacing * _unit.Exchangers.CoilRows / _unit.Results.Exchangers.Feeders) < 1.5;

                                    // Accessory lines are added only for accepted units: PC for
                                    // painted fins, VM or OM by installation, and the codes of any
                                    // AxiTop, spray or panel accessory, the spray quantity being
                                    // the number of spray units.
                                    if (_unit.Exchangers.FinsType == Calculator.FinsTypes.Painted)
                                        _unit.UpdateAccessoryQuantity("PC", 1);

                                    if (_unit.Installation == Calculator.InstallationTypes.Vertical)
                                        _unit.UpdateAccessoryQuantity("VM", 1);
                                    else
                                        _unit.UpdateAccessoryQuantity("OM", 1);


                                    if (_unit.Results.AxiTop.isOnBoard)
                                    {
                                        _unit.Results.AxiTop.ExtraHeight = Common.AxiTopExtraHeight;
                                        _unit.UpdateAccessoryQuantity(_unit.Results.AxiTop.AccessoryCode, 1);
                                    }

                                    if (_unit.Results.SpraySystem.isOnBoard)
                                    {
                                        _unit.Results.SpraySystem.numero_spraysystem = SpraySystem.numero_spraysystem;
                                        _unit.Results.SpraySystem.OutletAirTemperature = SpraySystem.OutletAirTemperature;
                                        _unit.Results.SpraySystem.WaterFlow = SpraySystem.WaterFlow;
                                        _unit.UpdateAccessoryQuantity(_unit.Results.SpraySystem.AccessoryCode, SpraySystem.numero_spraysystem);
                                    }
                                    if (_unit.Results.OxyVap.isOnBoard)
                                    {
                                        _unit.Results.OxyVap.OutletAirTemperature = OxyVap.OutletAirTemperature;
                                        _unit.Results.OxyVap.WaterFlow = OxyVap.WaterFlow;
                                        _unit.Results.OxyVap.ExtraWeight = OxyVap.ExtraWeight;
                                        _unit.UpdateAccessoryQuantity(_unit.Results.OxyVap.AccessoryCode, 1);

                                    }

                                    // Duplicates are removed and a clone is stored, because _unit
                                    // keeps being changed by the next speed and family.
                                    _unit.Messages = _unit.Messages.RemoveDuplicates();
                                    _unitList.Add(Calculator.Clone(_unit));
                                }
                            }
                        }
                    }
                }
            }

            // True when at least one family and speed passed every filter.
            return _unitList.Count > 0;
        }

        /// <summary>
        /// Maps a feeder count onto _allowedFeeders, whose last element is the default answer. With
        /// a single element the input comes back unchanged; with more, both scans start at index 1,
        /// so the first element is never returned.
        /// </summary>
        private int trovaLimiteAlimentazioni(int valore, bool loopAndFix)
        {
            int numAlim = _allowedFeeders[_allowedFeeders.Length - 1];
            if (_allowedFeeders.Length == 1) return valore;

            // A missing or mismatched tolerance array is replaced by zeros and kept in the field
            // for later calls.
            if((this._maxRangeFeeders == null) || (this._maxRangeFeeders.Length != _allowedFeeders.Length))
                this._maxRangeFeeders = Enumerable.Repeat(0, _allowedFeeders.Length).ToArray();

            if (loopAndFix)
            {
                // Ascending scan: returns the first entry whose value plus its tolerance reaches
                // the input. With entries 1, 4, 8, 12, tolerances 0, 0, 2, 0 and input 9, entry 4
                // fails and 8 + 2 = 10 passes, giving 8. An input above every bound returns the
                // last entry.
                for (int i = 1; i < _allowedFeeders.Length; i++)
                {
                    if (valore <= (_allowedFeeders[i] + _maxRangeFeeders[i]))
                    {
                        numAlim = _allowedFeeders[i]; break;
                    }
                }
            }
            else
            {
                // Descending scan: moves down while the entry is at least the input and stops at
                // the first smaller one, so with ascending entries it returns the smallest entry
                // not below the input. With 1, 4, 8, 12 and input 6 it passes 12 and 8, stops at 4
                // and returns 8; an input above 12 returns 12.
                for (int i = _allowedFeeders.Length - 1; i > 0; i--)
                {
                    if (valore <= _allowedFeeders[i])
                        numAlim = _allowedFeeders[i];
                    else
                        break;
                }
            }
            
            return numAlim;
        }

        /// <summary>
        /// Check operating field based on Coefficiente correttivo CRQ
        /// </summary>
        private bool checkOperatingField(CalculationModes mode, ref Calculator.sRCDC operatingUnit)
        {
            #region "corrective factor check"
            // Tests the temperatures held in the instance fields, not those of operatingUnit,
            // which supplies only glycol data and receives messages. Rules run in order, absolute
            // ranges, minimum glycol per temperature, then the relations between air and water,
            // and the first failing rule adds one message and returns false.
            int glycol = operatingUnit.Results.Exchangers.Glycol;
            ChillerSelector.glycolData.GlycolType glycolType = operatingUnit.Results.Exchangers.GlycolType;

            // A super user session skips every rule, including the frost warning.
            if (zentaVio.MySession.Current.SuperUser) 
                return true;

            // Inlet air must lie between −40 and 70, and neither water temperature may exceed 95;
            // the bounds themselves pass.
            if (InletAirTemperature > 70 || InletAirTemperature < -40)
            {
                operatingUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.OutOfLimits });
                return false;
            }

            if (InletWaterTemperature > 95 || OutletWaterTemperature > 95)
            {
                operatingUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.OutOfLimits });
                return false;
            }

            // Minimum glycol bands for ethylene: each band rejects only the exact listed
            // concentration, for example 10% with a water temperature below −3.6. Other
            // percentages, such as 12, match no band here.
            if (InletWaterTemperature < 0.01 || OutletWaterTemperature < 0.01)
            {
                if (glycol == 0)
                {
                    if (glycolType == ChillerSelector.glycolData.GlycolType.Ethylene)
                    {
                        operatingUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.TooLessGlycol });
                        return false;
                    }
                }
            }

            if (InletWaterTemperature < -3.6 || OutletWaterTemperature < -3.6)
            {
                if (glycol == 10)
                {
                    if (glycolType == ChillerSelector.glycolData.GlycolType.Ethylene)
                    {
                        operatingUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.TooLessGlycol });
                        return false;
                    }
                }
            }

            if (InletWaterTemperature < -6.1 || OutletWaterTemperature < -6.1)
            {
                if (glycol == 15)
                {
                    if (glycolType == ChillerSelector.glycolData.GlycolType.Ethylene)
                    {
                        operatingUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.TooLessGlycol });
                        return false;
                    }
                }
            }

            if (InletWaterTemperature < -8.9 || OutletWaterTemperature < -8.9)
            {
                if (glycol == 20)
                {
                    if (glycolType == ChillerSelector.glycolData.GlycolType.Ethylene)
                    {
                        operatingUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.TooLessGlycol });
                        return false;
                    }
                }
            }

            if (InletWaterTemperature < -12.1 || OutletWaterTemperature < -12.1)
            {
                if (glycol == 25)
                {
                    if (glycolType == ChillerSelector.glycolData.GlycolType.Ethylene)
                    {
                        operatingUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.TooLessGlycol });
                        return false;
                    }
                }
            }

            if (InletWaterTemperature < -15 || OutletWaterTemperature < -15)
            {
                if (glycol > 26) // Maggiore di 26
                {
                    if (glycolType == ChillerSelector.glycolData.GlycolType.Ethylene)
                    {
                        operatingUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.TooLessGlycol });
                        return false;
                    }
                }
            }

            // Same scheme for propylene with its own temperature limits; a glycol type other than
            // ethylene or propylene skips all these bands.
            if (InletWaterTemperature < 0.01 || OutletWaterTemperature < 0.01)
            {
                if (glycol == 0)
                {
                    if (glycolType == ChillerSelector.glycolData.GlycolType.Propylene)
                    {
                        operatingUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.TooLessGlycol });
                        return false;
                    }
                }
            }

            if (InletWaterTemperature < -3.4 || OutletWaterTemperature < -3.4)
            {
                if (glycol == 10)
                {
                    if (glycolType == ChillerSelector.glycolData.GlycolType.Propylene)
                    {
                        operatingUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.TooLessGlycol });
                        return false;
                    }
                }
            }

            if (InletWaterTemperature < -5.3 || OutletWaterTemperature < -5.3)
            {
                if (glycol == 15)
                {
                    if (glycolType == ChillerSelector.glycolData.GlycolType.Propylene)
                    {
                        operatingUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.TooLessGlycol });
                        return false;
                    }
                }
            }

            if (InletWaterTemperature < -7.4 || OutletWaterTemperature < -7.4)
            {
                if (glycol == 20)
                {
                    if (glycolType == ChillerSelector.glycolData.GlycolType.Propylene)
                    {
                        operatingUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.TooLessGlycol });
                        return false;
                    }
                }
            }

            if (InletWaterTemperature < -10 || OutletWaterTemperature < -10)
            {
                if (glycol == 25)
                {
                    if (glycolType == ChillerSelector.glycolData.GlycolType.Propylene)
                    {
                        operatingUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.TooLessGlycol });
                        return false;
                    }
                }
            }

            if (InletWaterTemperature < -13.1 || OutletWaterTemperature < -13.1)
            {
                if (glycol == 30)
                {
                    if (glycolType == ChillerSelector.glycolData.GlycolType.Propylene)
                    {
                        operatingUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.TooLessGlycol });
                        return false;
                    }
                }
            }

            if (InletWaterTemperature < -15 || OutletWaterTemperature < -15)
            {
                if (glycol > 31) // Maggiore di 31
                {
                    if (glycolType == ChillerSelector.glycolData.GlycolType.Propylene)
                    {
                        operatingUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.TooLessGlycol });
                        return false;
                    }
                }
            }

            #endregion

            // Equal temperatures are rejected by exact comparison, so values differing only
            // slightly pass.
            if (InletAirTemperature == OutletWaterTemperature)
            {
                operatingUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.OutOfLimits });
                return false;
            }

            if (InletAirTemperature == InletWaterTemperature)
            {
                operatingUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.OutOfLimits });
                return false;
            }

            if (OutletWaterTemperature == InletWaterTemperature || InletWaterTemperature == OutletWaterTemperature)
            {
                operatingUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.OutOfLimits });
                return false;
            }

            // Rejected when inlet air lies strictly between the two water temperatures: water in
            // at 45, out at 30, with air at 35 fails.
            if (InletWaterTemperature > InletAirTemperature && InletAirTemperature > OutletWaterTemperature) //mancano non linearità intermedie
            {
                operatingUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.OutOfLimits });
                return false;
            }

            if (InletWaterTemperature < InletAirTemperature && InletAirTemperature < OutletWaterTemperature) //mancano non linearità intermedie
            {
                operatingUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.OutOfLimits });
                return false;
            }

            // Also rejected when the water moves against the air: air colder than the inlet water
            // with the outlet above the inlet, or the mirror case.
            if (InletAirTemperature < InletWaterTemperature && OutletWaterTemperature > InletWaterTemperature) //mancano non linearità intermedie
            {
                operatingUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.OutOfLimits });
                return false;
            }

            if (InletAirTemperature > InletWaterTemperature && OutletWaterTemperature < InletWaterTemperature) //mancano non linearità intermedie
            {
                operatingUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.OutOfLimits });
                return false;
            }

            // Heating with inlet water below zero only adds a FrostAlert warning and still returns
            // true.
            if (InletAirTemperature > InletWaterTemperature && InletWaterTemperature < 0)
            {
                operatingUnit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.FrostAlert, IsWarning = true });
            }

            return true;
        }

        /// <summary>
        /// Solves for the water flow that brings the inlet water to the stored outlet temperature
        /// by changing the water velocity in 0.001 steps, up to 30000, until the computed outlet is
        /// within 0.05 of the target; it then sets OutletAirTemperature, Capacity, WaterFlow,
        /// DeltaP and CoilExternalArea. Vel_Aria_front, alfa_alette_scambio, finsSpacing and a
        /// positive feeder count must be set beforehand.
        /// </summary>
        private void motore_deltat(double inletAirTemperature)
        {
            #region "Dichiarazione di tutte le variabili utilizzate"
            // The free-cooling multiplier applies only when the air is colder than the outlet
            // water: 1.0 above 15, interpolated between 15 and −10, and coef_freec_max at −10 and
            // below.
            double coef_free = 1.0;
            double Wout = _unit.Results.Fans.OutletTemperature;
            if (inletAirTemperature < _unit.Results.Exchangers.OutletTemperature)
            {
                if (inletAirTemperature <= 15 && inletAirTemperature > -10)
                    coef_free = calcola_incentivo_freecooling(inletAirTemperature);
                else if (inletAirTemperature <= -10)
                    coef_free = coef_freec_max;
            }

            // MCOIL compares the outer surface per fin pitch, twice the fin face minus the tube
            // hole area (π/4·extDim²) plus the exposed tube (finsSpacing − 0.1)·π·extDim, with the
            // inner tube surface per pitch, finsSpacing·π·intDim.
            double MCOIL = ((_unit.Exchangers.pipesSpacing * _unit.Exchangers.rowsSpacing - 0.7853981634 * Math.Pow(_unit.Exchangers.extDim, 2)) * 2.0 +(finsSpacing - 0.1) * _unit.Exchangers.extDim * Math.PI) / (finsSpacing * Math.PI * _unit.Exchangers.intDim);
            // Tube count times tube length and inner circumference, with the dimensions divided by
            // 1000, scaled by MCOIL; with the series coefficient below it turns the log mean
            // difference into exchanged heat.
            double innerArea = _unit.Exchangers.CoilRows * (_unit.Exchangers.H_coil / _unit.Exchangers.pipesSpacing) * (_unit.Exchangers.pipesLength / 1000.0) * Math.PI * (_unit.Exchangers.intDim / 1000.0) * MCOIL;
            #endregion

            #region "ripristino numero alimentazioni max"
            int[] _allow = _allowedFeeders;

            // When the feeder count exceeds the largest allowed value and none was given by the
            // user, it is lowered to the allowed value picked for half the tubes minus four; the
            // two warnings are added only once per message list.
            if (_unit.Results.Exchangers.Feeders > _allow[_allow.Length - 1] && _unit.Results.Exchangers.customFeeders == 0) 
            {                
                int _temp = trovaLimiteAlimentazioni((int)Math.Round(((_unit.Exchangers.CoilRows * (_unit.Exchangers.H_coil / _unit.Exchangers.pipesSpacing)) - 4) / 2, 0), false);
                if (_unit.Results.Exchangers.Feeders > _temp)
                {
                    _unit.Results.Exchangers.Feeders = _temp;
                    if (_unit.Messages.Where(m => m.message == zentaVio.Generic.eCalcMessages.ReachedMaxFeeders).Count() == 0)
                    {
                        _unit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.ReachedMaxFeeders, IsWarning = true });
                        _unit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.UsingMaxAllowedFeeder, IsWarning = true });
                    }
                }
            }
            #endregion

            #region "motore di calcolo"
            //Calcolo lunghezza serpentina equivalente           
            double lungh_equiv_serp = (_unit.Exchangers.CoilRows * (_unit.Exchangers.H_coil / _unit.Exchangers.pipesSpacing) - 4) / _unit.Results.Exchangers.Feeders * (_unit.Exchangers.pipesLength / 1000.0);

            //Assegno le proprieta x la valutazione iniziale dello scambio
            Temperature = (_unit.Results.Exchangers.InletTemperature + _unit.Results.Exchangers.OutletTemperature) / 2;
            // Water properties are fixed at the mean of inlet and target outlet for the whole
            // iteration. The circuit length above is the tube count minus four, per feeder, times
            // the tube length: 156 over 12 feeders with length 2000 gives 13 × 2 = 26.
            double Prandtl_idro = Common.CalculationPrandtl(Temperature, _unit.Results.Exchangers.GlycolType, _unit.Results.Exchangers.Glycol);
            double viscosity = Common.CalculationViscosity(Temperature, _unit.Results.Exchangers.GlycolType, _unit.Results.Exchangers.Glycol);
            double conductivity = Common.CalculationConductivity(Temperature, _unit.Results.Exchangers.GlycolType, _unit.Results.Exchangers.Glycol);
            double thermal_cap = Common.CalculationThermalCap(Temperature, _unit.Results.Exchangers.GlycolType, _unit.Results.Exchangers.Glycol) / 1000;
            double density = Common.CalculationDensity(Temperature, _unit.Results.Exchangers.GlycolType, _unit.Results.Exchangers.Glycol);
            // Air properties start at the inlet air temperature and are updated inside the loop at
            // the mean of inlet and outlet air.
            double airDensity_outletAir = 0.00001431369037 * Math.Pow(inletAirTemperature, 2) - 0.0047228770 * inletAirTemperature + 1.2929680;
            if (_unit.Results.Fans.HeightASL > 0)
                airDensity_outletAir *= -0.0001076555 * _unit.Results.Fans.HeightASL + 0.9975405;
            double cp_air = 0.0000003676324 * Math.Pow(inletAirTemperature, 2) + 0.0000165035 * inletAirTemperature + 1.005948;
            // computedOutlet holds the outlet water temperature computed in the loop. The value
            // 1000 only ensures the loop runs at least once.
            double computedOutlet = 1000;
            int step = 1;
            double scambiato = 0;
            // Starting velocity from an energy balance: heat the air stream would take at the gap
            // between mean water and inlet air, divided by the water heat per degree of the
            // required drop and by the inner cross-section of all feeders. The second branch flips
            // the signs for air warmer than the water.
            if (inletAirTemperature < _unit.Results.Exchangers.OutletTemperature)
            {
                H2O_speed = Vel_Aria_front * _unit.Exchangers.H_coil * _unit.Exchangers.pipesLength * 0.000001 * cp_air * airDensity_outletAir * ((_unit.Results.Exchangers.InletTemperature + _unit.Results.Exchangers.OutletTemperature) / 2 - inletAirTemperature) /
                    (density * thermal_cap * (_unit.Results.Exchangers.InletTemperature - _unit.Results.Exchangers.OutletTemperature))/ (_unit.Results.Exchangers.Feeders * Math.PI / 4.0 * Math.Pow(_unit.Exchangers.intDim / 1000.0, 2));
            }
            else
            {
                H2O_speed = Vel_Aria_front * _unit.Exchangers.H_coil * _unit.Exchangers.pipesLength * 0.000001 * cp_air * airDensity_outletAir * (-(_unit.Results.Exchangers.InletTemperature + _unit.Results.Exchangers.OutletTemperature) / 2 + inletAirTemperature) /
                    (density * thermal_cap * (-_unit.Results.Exchangers.InletTemperature + _unit.Results.Exchangers.OutletTemperature))/ (_unit.Results.Exchangers.Feeders * Math.PI / 4.0 * Math.Pow(_unit.Exchangers.intDim / 1000.0, 2));
            }
            // Stops when the computed outlet is within 0.05 of the target or after 30000 steps; a
            // NaN outlet also ends it, because the comparison is then false.
            while (Math.Abs(computedOutlet - _unit.Results.Exchangers.OutletTemperature) > 0.05 && step <= 30000)
            {
                // Flow through all feeders of one coil at the current velocity.
                H2O_flow = H2O_speed * _unit.Results.Exchangers.Feeders * Math.PI / 4 * Math.Pow(_unit.Exchangers.intDim / 1000.0, 2);
                H2O_Reynolds = (_unit.Exchangers.intDim / 1000.0) * H2O_speed * density / viscosity;
                double reynoldsTurbulent = 9000;
                double reynoldsLaminar = 2100;
                //Dittus-Boelter
                double hi_dittus = 0.023 * Math.Pow(H2O_Reynolds, 0.8) * Math.Pow(Prandtl_idro, 0.33) * conductivity / (_unit.Exchangers.intDim / 1000.0);

                //Hausen
                double Gz = H2O_Reynolds * Prandtl_idro * (_unit.Exchangers.intDim / 1000.0) / (_unit.Exchangers.pipesLength / 1000.0);
                double appo = 1.61 * Math.Pow(Gz, 1.0 / 3.0);
                double appo1 = 3.66;
                // Hausen combines 1.61·Gz^(1/3) with 3.66 as a cube-root sum, so its coefficient
                // never drops below 3.66 times conductivity over diameter.
                double hi_hausen = Math.Pow((Math.Pow(appo, 3.0) + Math.Pow(appo1, 3)), 1.0 / 3.0) * conductivity / (_unit.Exchangers.intDim / 1000.0);     //calcolo del coefficiente convettivo

                //Scelta convezione naturale - libera
                double hi_inter = Math.Exp(Math.Log(hi_hausen) + ((Math.Log(hi_dittus) - Math.Log(hi_hausen)) / (Math.Log(reynoldsTurbulent) - Math.Log(reynoldsLaminar))) * (Math.Log(H2O_Reynolds) - Math.Log(reynoldsLaminar)));
                // Water-side coefficient: Dittus–Boelter above Re 9000, Hausen below 2100, and
                // between them a straight line in log–log coordinates, which equals Hausen at 2100
                // and Dittus–Boelter at 9000.
                double hi;
                if (H2O_Reynolds > reynoldsTurbulent)
                    hi = hi_dittus;
                else if (H2O_Reynolds < reynoldsLaminar)
                    hi = hi_hausen;
                else
                    hi = hi_inter;
                // Overall coefficient from the air side and the MCOIL-scaled water side in series.
                double Sizing_UStot = 1 / (1 / alfa_alette_scambio + MCOIL / hi);
                // Outlet air temperature from the water heat at the current flow divided by the
                // air heat capacity rate; it becomes Wout when the loop ends.
                double Delta_7 = 0;
                //Metodi delle moment
                if (inletAirTemperature < _unit.Results.Exchangers.OutletTemperature)
                    Delta_7 = inletAirTemperature + H2O_flow * density * thermal_cap * (_unit.Results.Exchangers.InletTemperature - _unit.Results.Exchangers.OutletTemperature) / (Vel_Aria_front * _unit.Exchangers.H_coil * _unit.Exchangers.pipesLength * 0.000001 * cp_air * airDensity_outletAir);
                else
                    Delta_7 = inletAirTemperature - H2O_flow * density * thermal_cap * (-_unit.Results.Exchangers.InletTemperature + _unit.Results.Exchangers.OutletTemperature) / (Vel_Aria_front * _unit.Exchangers.H_coil * _unit.Exchangers.pipesLength * 0.000001 * cp_air * airDensity_outletAir);

                // End differences of the counterflow arrangement: inlet water against outlet air,
                // and outlet water against inlet air.
                double delta_Tin, delta_Tout;
                if (inletAirTemperature < _unit.Results.Exchangers.OutletTemperature)
                {
                    delta_Tin = _unit.Results.Exchangers.InletTemperature - Delta_7;
                    delta_Tout = _unit.Results.Exchangers.OutletTemperature - inletAirTemperature;
                }
                else
                {
                    delta_Tin = -_unit.Results.Exchangers.InletTemperature + Delta_7;
                    delta_Tout = -_unit.Results.Exchangers.OutletTemperature + inletAirTemperature;
                }

                // A zero or negative difference means the temperatures cross; outside super user
                // sessions the method stops with an AirFlow error and leaves Capacity, WaterFlow
                // and DeltaP as they were.
                if (delta_Tin <= 0 || delta_Tout <= 0)
                {
                    //siamo in zona di sottoraffreddamento
                    if (!(zentaVio.MySession.Current.SuperUser))
                    {
                        _unit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.AirFlow });
                        return;
                    }
                } 
                
                // Log mean temperature difference; the branch puts the larger difference first.
                // Equal differences give 0/0 and therefore NaN.
                double moltlog_vf;
                if (delta_Tin > delta_Tout)
                    moltlog_vf = (delta_Tin - delta_Tout) / Math.Log(delta_Tin / delta_Tout);
                else
                    moltlog_vf = (delta_Tout - delta_Tin) / Math.Log(delta_Tout / delta_Tin);
                scambiato = innerArea * Sizing_UStot * moltlog_vf;
                Wout = Delta_7;
                // Air density and specific heat are re-evaluated at the mean of inlet and computed
                // outlet air for the next step.
                airDensity_outletAir = 0.00001431369 * Math.Pow((Wout + inletAirTemperature) / 2.00, 2) - 0.0047228770 * ((Wout + inletAirTemperature) / 2.00) + 1.2929680;
                if (_unit.Results.Fans.HeightASL > 0)
                    airDensity_outletAir *= -0.0001076555 * _unit.Results.Fans.HeightASL + 0.9975405;

                cp_air = 0.0000003676324 * Math.Pow((Wout + inletAirTemperature) / 2.00, 2) + 0.0000165035 * ((Wout + inletAirTemperature) / 2.00) + 1.005948;

                // The free-cooling multiplier is applied only to cooling with air at or below 15
                // and no spray system.
                if (inletAirTemperature < _unit.Results.Exchangers.OutletTemperature)
                {
                    if (inletAirTemperature <= 15 && !(_unit.Results.SpraySystem.isOnBoard))
                    {
                        scambiato = innerArea * Sizing_UStot * moltlog_vf * coef_free;
                    }
                }

                // Outlet water from the exchanged heat over the water heat rate; the factor 1000
                // undoes the earlier division of the heat capacity.
                if (inletAirTemperature < _unit.Results.Exchangers.OutletTemperature)
                    computedOutlet = _unit.Results.Exchangers.InletTemperature - scambiato / (H2O_flow * density * thermal_cap * 1000);
                else
                    computedOutlet = _unit.Results.Exchangers.InletTemperature + scambiato / (H2O_flow * density * thermal_cap * 1000);
                // In cooling, an outlet still at or above the target means too much flow, so the
                // velocity drops by 0.001; in heating the signs swap. A 0.05 tolerance reached in
                // 0.001 velocity steps can take many passes, which the 30000 cap bounds.
                if (inletAirTemperature < _unit.Results.Exchangers.OutletTemperature)
                {
                    if (computedOutlet >= _unit.Results.Exchangers.OutletTemperature)
                        H2O_speed -= 0.001;
                    else if (computedOutlet < _unit.Results.Exchangers.OutletTemperature)
                        H2O_speed += 0.001;
                }
                else
                {
                    if (computedOutlet >= _unit.Results.Exchangers.OutletTemperature)
                        H2O_speed += 0.001;
                    else if (computedOutlet < _unit.Results.Exchangers.OutletTemperature)
                        H2O_speed -= 0.001;
                }
                step++;
            }
            #endregion

            #region "Factor Check"
            // Reaching the step cap adds only a CheckConditions warning; the results of the last
            // step are still used.
            if (step >= 30000 && !(zentaVio.MySession.Current.SuperUser))
            {
                _unit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.CheckConditions, IsWarning = true });
            }

            OutletAirTemperature = System.Math.Round(Wout, 2);
            // Outlet air from 62.5 to 78.5 adds a FansTooHot warning; above 78.5 it is an error
            // outside super user sessions and the method returns before capacity is set.
            if (Wout > 62.5 && Wout <= 78.5)
            {
                _unit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.FansTooHot, IsWarning = true });
            }
            else if (Wout > 78.5)  //la temperatura dell'aria uscita può essere collegata alla potenza minima del motore
            {
                if (!(zentaVio.MySession.Current.SuperUser))
                {
                    _unit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.OutOfLimits});
                    return;
                }
            }

            // Capacity and total flow cover all N_coil coils; the flow is the per-coil flow times
            // 3600 and 1000, rounded.
            Capacity = Math.Round(_unit.Exchangers.N_coil * scambiato / 1000.00, 3);
            WaterFlow = (int)System.Math.Round(_unit.Exchangers.N_coil * H2O_flow * 3600.00 * 1000.00, 0);

            // Darcy friction factor: Blasius 0.3164/Re^0.25 from Re 2000 up, 64/Re below.
            double coeffattrito;
            if (H2O_Reynolds >= 2000)
                coeffattrito = 0.3164 / Math.Pow(H2O_Reynolds, 0.25);
            else
                coeffattrito = 64 / H2O_Reynolds;
            // Darcy–Weisbach drop over the circuit length per feeder, divided by 1000.
            double pressureDrops = coeffattrito * lungh_equiv_serp / (_unit.Exchangers.intDim / 1000.00) * (density * 0.5 * Math.Pow(H2O_speed, 2)) / 1000.00;

            //Termine aggiuntivo delle perdite di carico funzione della velocità acqua e della temperatura
            double Deltap_agg = (2942.2 * Math.Pow(H2O_speed, 2) - 344.87 * H2O_speed + 41.375) / 1000.00;
            // The total is the friction drop plus 5% and DeltaP_UnitCoefficient times the extra
            // term: at speed 1 the extra term is (2942.2 − 344.87 + 41.375)/1000 ≈ 2.64, so with
            // the default coefficient 2 it adds about 5.28.
            double totalPressureDrops = pressureDrops * 1.05 + DeltaP_UnitCoefficient * Deltap_agg;
            DeltaP = Math.Round(totalPressureDrops, 0);
            // Reported area is 1.2 times the MCOIL-scaled area of all coils.
            CoilExternalArea = Math.Round(_unit.Exchangers.N_coil * innerArea * 1.2, 1);
            #endregion

        }

        /// <summary>
        /// Solves for the outlet water temperature at the fixed WaterFlow by moving Wout away from
        /// the inlet in 0.001 steps, up to 50000, until the mass flow implied by the exchanged heat
        /// is within 0.1% of the actual per-coil flow; it then checks glycol and outlet air limits
        /// and sets Capacity, WaterFlow, DeltaP and CoilExternalArea.
        /// </summary>
        private void motore_portatacost(CalculationTypes calculationType, double inletAirTemperature)
        {
            #region "Dichiarazioni variabili utilizzate"
            double coef_free = 1.0;   //Coefficiente sulla potenzialità in free
            double Wout = _unit.Results.Exchangers.OutletTemperature;
            double t_aria_step2 = _unit.Results.Fans.OutletTemperature;

            if (inletAirTemperature < _unit.Results.Exchangers.OutletTemperature)
            {
                if (inletAirTemperature <= 15 && inletAirTemperature > -10)
                    coef_free = this.calcola_incentivo_freecooling(inletAirTemperature);
                else if (inletAirTemperature <= -10)
                    coef_free = coef_freec_max;
            }

            double MCOIL = ((_unit.Exchangers.pipesSpacing * _unit.Exchangers.rowsSpacing - 0.7853981634 * Math.Pow(_unit.Exchangers.extDim, 2)) * 2.0 + (finsSpacing - 0.1) * _unit.Exchangers.extDim * Math.PI) / (finsSpacing * Math.PI * _unit.Exchangers.intDim);
            double innerArea = _unit.Exchangers.CoilRows * (_unit.Exchangers.H_coil / _unit.Exchangers.pipesSpacing) * (_unit.Exchangers.pipesLength / 1000.0) * Math.PI * (_unit.Exchangers.intDim / 1000.0) * MCOIL;
            #endregion

            #region "Prelievo proprietà serpentina"
            int[] _allow = _allowedFeeders;
            // Feeder capping here runs whenever the count differs from the largest allowed, is
            // skipped for restricted units, truncates half the tubes minus four instead of
            // rounding, and adds its warnings on every call; the callers later remove duplicate
            // messages.
            if (_unit.Results.Exchangers.Feeders != _allow[_allow.Length - 1] && _unit.Results.Exchangers.customFeeders == 0 && !(this.UnitWithRestrictedFeeders))
            {
                int _temp = trovaLimiteAlimentazioni((int)(((_unit.Exchangers.CoilRows * (_unit.Exchangers.H_coil / _unit.Exchangers.pipesSpacing)) - 4) / 2.0), false);

                if (_unit.Results.Exchangers.Feeders > _temp)
                {
                    _unit.Results.Exchangers.Feeders = _temp;
                    _unit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.ReachedMaxFeeders, IsWarning = true });
                    _unit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.UsingMaxAllowedFeeder, IsWarning = true });
                }
            }

            // Circuit length per feeder, as in motore_deltat.
            double lungh_equiv_serp = (_unit.Exchangers.CoilRows * (_unit.Exchangers.H_coil / _unit.Exchangers.pipesSpacing) - 4) / _unit.Results.Exchangers.Feeders * (_unit.Exchangers.pipesLength / 1000.0);

            //assoluto necessità
            double Prandtl_idro = 0;
            double viscosity = 0;
            double conductivity = 0;
            double thermal_cap = 0;
            double density = 0;
            // Properties are only declared here; the loop evaluates them at the mean of inlet and
            // current Wout on every step.
            Temperature = _unit.Results.Exchangers.InletTemperature;
            double airDensity_outletAir = 0.00001431369037 * Math.Pow(inletAirTemperature, 2) - 0.0047228770 * inletAirTemperature + 1.2929680;
            if (_unit.Results.Fans.HeightASL > 0)
                airDensity_outletAir *= -0.0001076555 * _unit.Results.Fans.HeightASL + 0.9975405;
            double cp_air = 0.0000003676324 * Math.Pow(inletAirTemperature, 2) + 0.0000165035 * inletAirTemperature + 1.005948;
            #endregion

            #region "Primo calcolo per avere un numero realistico"
            int step = 1;
            double scambiato = 0;
            double massFlow = 1000;
            // Per-coil flow converted back from the total: WaterFlow divided by 1000, 3600 and
            // N_coil. The velocity uses the feeder cross-section, so Feeders must be positive.
            H2O_flow = WaterFlow / 1000 / 3600.00 / (_unit.Exchangers.N_coil);
            H2O_speed = H2O_flow / (_unit.Results.Exchangers.Feeders * Math.PI / 4.0 * Math.Pow(_unit.Exchangers.intDim / 1000.0, 2));

            // Starting outlet: 0.1 from the inlet in checks; in sizing two thirds of the way to
            // Sizing_Wusric, so inlet 45 and target 39 start at 41. A start close to the inlet
            // gives a large implied mass flow that shrinks as Wout moves away.
            if (inletAirTemperature < _unit.Results.Exchangers.InletTemperature)
            {
                Wout = _unit.Results.Exchangers.InletTemperature - 0.1;
                if (calculationType == CalculationTypes.UnitSizing)
                    Wout = _unit.Results.Exchangers.InletTemperature - ((_unit.Results.Exchangers.InletTemperature - Sizing_Wusric) * 2.0 / 3.0);
            }
            else
            {
                Wout = _unit.Results.Exchangers.InletTemperature + 0.1;
                if (calculationType == CalculationTypes.UnitSizing)
                    Wout = _unit.Results.Exchangers.InletTemperature + ((Sizing_Wusric - _unit.Results.Exchangers.InletTemperature) * 2.0 / 3.0);
            }

            // ok ends the loop early, either in the crossing branch or once the flows agree.
            bool ok = false;
            //Velocità dell'acqua iniziale inserita a puntamento
            do
            {
                // Glycol properties follow the current Wout, so they change on every step.
                Temperature = (_unit.Results.Exchangers.InletTemperature + Wout) / 2;

                Prandtl_idro = Common.CalculationPrandtl(Temperature, _unit.Results.Exchangers.GlycolType, _unit.Results.Exchangers.Glycol);
                viscosity = Common.CalculationViscosity(Temperature, _unit.Results.Exchangers.GlycolType, _unit.Results.Exchangers.Glycol);
                conductivity = Common.CalculationConductivity(Temperature, _unit.Results.Exchangers.GlycolType, _unit.Results.Exchangers.Glycol);
                thermal_cap = Common.CalculationThermalCap(Temperature, _unit.Results.Exchangers.GlycolType, _unit.Results.Exchangers.Glycol) / 1000;
                density = Common.CalculationDensity(Temperature, _unit.Results.Exchangers.GlycolType, _unit.Results.Exchangers.Glycol);
                H2O_Reynolds = (_unit.Exchangers.intDim / 1000.0) * H2O_speed * density / viscosity;
                double reynoldsTurbulent = 9000;
                double reynoldsLaminar = 2100;
                //Dittus-boelter
                double hi_dittus = 0.023 * Math.Pow(H2O_Reynolds, 0.8) * Math.Pow(Prandtl_idro, 0.33) * conductivity / (_unit.Exchangers.intDim / 1000.0);
                //Hausen
                double Gz = (H2O_Reynolds * Prandtl_idro) * (_unit.Exchangers.intDim / 1000.0) / (_unit.Exchangers.pipesLength / 1000.0);
                double appo = 1.61 * Math.Pow(Gz, 1.0 / 3.0);
                double appo1 = 3.66;
                double hi_hausen = Math.Pow((Math.Pow(appo, 3) + Math.Pow(appo1, 3)), 1.0 / 3.0) * conductivity / (_unit.Exchangers.intDim / 1000.0);     //calcolo del coefficiente convettivo
                //Scelta convezione naturale - libera
                double hi_inter = Math.Exp(Math.Log(hi_hausen) + ((Math.Log(hi_dittus) - Math.Log(hi_hausen)) / (Math.Log(reynoldsTurbulent) - Math.Log(reynoldsLaminar))) * (Math.Log(H2O_Reynolds) - Math.Log(reynoldsLaminar)));
                double hi;
                if (H2O_Reynolds > reynoldsTurbulent)
                    hi = hi_dittus;
                else if (H2O_Reynolds < reynoldsLaminar)
                    hi = hi_hausen;
                else
                    hi = hi_inter;

                double Sizing_UStot = 1 / (1 / alfa_alette_scambio + MCOIL / hi);

                //Metodo delle moment
                if (inletAirTemperature < _unit.Results.Exchangers.OutletTemperature)     // freecooling
                    t_aria_step2 = inletAirTemperature + (H2O_flow * density * thermal_cap * (_unit.Results.Exchangers.InletTemperature - Wout)) / (Vel_Aria_front * _unit.Exchangers.H_coil * _unit.Exchangers.pipesLength * 0.000001 * cp_air * airDensity_outletAir);
                else
                    t_aria_step2 = inletAirTemperature - (H2O_flow * density * thermal_cap * (-_unit.Results.Exchangers.InletTemperature + Wout)) / (Vel_Aria_front * _unit.Exchangers.H_coil * _unit.Exchangers.pipesLength * 0.000001 * cp_air * airDensity_outletAir);

                // Air properties for the next step, at the mean of inlet and outlet air.
                airDensity_outletAir = 0.00001431369 * Math.Pow((t_aria_step2 + inletAirTemperature) / 2, 2) - 0.0047228770 * ((t_aria_step2 + inletAirTemperature) / 2) + 1.2929680;
                if (_unit.Results.Fans.HeightASL > 0)
                    airDensity_outletAir *= -0.0001076555 * _unit.Results.Fans.HeightASL + 0.9975405;

                cp_air = 0.0000003676324 * Math.Pow((t_aria_step2 + inletAirTemperature) / 2, 2) + 0.0000165035 * ((t_aria_step2 + inletAirTemperature) / 2) + 1.005948;

                double delta_Tin, delta_Tout;
                // The direction is judged against the inlet water temperature: inlet water against
                // outlet air, and current outlet water against inlet air.
                if (inletAirTemperature < _unit.Results.Exchangers.InletTemperature)
                {
                    delta_Tin = _unit.Results.Exchangers.InletTemperature - t_aria_step2;
                    delta_Tout = Wout - inletAirTemperature;
                }
                else
                {
                    delta_Tin = -_unit.Results.Exchangers.InletTemperature + t_aria_step2;
                    delta_Tout = -Wout + inletAirTemperature;
                }

                double moltlog_vf;
                // Crossing in cooling: outlet air is capped at the inlet water temperature, the
                // heat follows from the air side alone, and Wout is solved from it with properties
                // at the inlet temperature. Setting step to 1000000 and ok ends the loop; that
                // step value also exceeds 50000, so the CheckConditions warning is added
                // afterwards outside super user sessions.
                if (delta_Tin <= 0 || delta_Tout <= 0)
                {
                    //siamo in zona di sottoraffreddamento
                    if (inletAirTemperature < _unit.Results.Exchangers.InletTemperature)
                    {
                        t_aria_step2 = _unit.Results.Exchangers.InletTemperature;
                        airDensity_outletAir = 0.00001431369 * Math.Pow((t_aria_step2 + inletAirTemperature) / 2, 2) - 0.0047228770 * ((t_aria_step2 + inletAirTemperature) / 2) + 1.2929680;
                        cp_air = 0.0000003676324 * Math.Pow((t_aria_step2 + inletAirTemperature) / 2, 2) + 0.0000165035 * ((t_aria_step2 + inletAirTemperature) / 2) + 1.005948;
                        scambiato = Vel_Aria_front * _unit.Exchangers.H_coil * _unit.Exchangers.pipesLength * 0.000001 * airDensity_outletAir * cp_air * (t_aria_step2 - inletAirTemperature);

                        Temperature = _unit.Results.Exchangers.InletTemperature;
                        Prandtl_idro = Common.CalculationPrandtl(Temperature, _unit.Results.Exchangers.GlycolType, _unit.Results.Exchangers.Glycol);
                        viscosity = Common.CalculationViscosity(Temperature, _unit.Results.Exchangers.GlycolType, _unit.Results.Exchangers.Glycol);
                        conductivity = Common.CalculationConductivity(Temperature, _unit.Results.Exchangers.GlycolType, _unit.Results.Exchangers.Glycol);
                        thermal_cap = Common.CalculationThermalCap(Temperature, _unit.Results.Exchangers.GlycolType, _unit.Results.Exchangers.Glycol) / 1000;
                        density = Common.CalculationDensity(Temperature, _unit.Results.Exchangers.GlycolType, _unit.Results.Exchangers.Glycol);
                        Wout = _unit.Results.Exchangers.InletTemperature - scambiato / (density * thermal_cap * 1000.00 * H2O_flow);
                        step = 1000000;
                        ok = true;
                    }
                    else
                    {
                        // A crossing while heating stops with an AirFlow error and no results.
                        _unit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.AirFlow });
                        return;
                    }
                } 
                
                if (!ok)
                {
                    if (delta_Tin > delta_Tout)
                        moltlog_vf = (delta_Tin - delta_Tout) / Math.Log(delta_Tin / delta_Tout);
                    else
                        moltlog_vf = (delta_Tout - delta_Tin) / Math.Log(delta_Tout / delta_Tin);
                    scambiato = innerArea * Sizing_UStot * moltlog_vf;
                    // The free-cooling multiplier applies only when the air is colder than Wout,
                    // at or below 15, and no spray system is fitted.
                    if (!(inletAirTemperature < Wout && inletAirTemperature <= 15 && !(_unit.Results.SpraySystem.isOnBoard) ))
                    {
                        scambiato = innerArea * Sizing_UStot * moltlog_vf;
                    }
                    else
                    {
                        scambiato = innerArea * Sizing_UStot * moltlog_vf * coef_free;
                    }

                    // Mass flow that would carry the exchanged heat across the current water
                    // temperature change; Wout then moves 0.001 further from the inlet so the next
                    // step uses a larger change.
                    if (inletAirTemperature < _unit.Results.Exchangers.InletTemperature)
                    {
                        massFlow = scambiato / (density * thermal_cap * 1000.00 * (_unit.Results.Exchangers.InletTemperature - Wout)); // calcolato con delta superiore
                        Wout = Wout - 0.001;
                    }
                    else
                    {
                        massFlow = scambiato / (density * thermal_cap * 1000.00 * (-_unit.Results.Exchangers.InletTemperature + Wout));
                        Wout = Wout + 0.001;
                    }

                    step++;
                    // Converged when the implied flow is within 0.1% of the actual one: for an
                    // actual 0.001, values from 0.000999 to 0.001001 pass.
                    ok = Math.Abs(massFlow - H2O_flow) / H2O_flow <= 0.001;
                }
                if (ok)
                    break;
            } while ((Math.Abs(massFlow - H2O_flow) / H2O_flow > 0.001) && (step <= 50000));

            #endregion

            // More than 50000 steps adds a CheckConditions warning outside super user sessions;
            // the last Wout is still used.
            if (step > 50000 && !(zentaVio.MySession.Current.SuperUser))
                _unit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.CheckConditions, IsWarning = true });

            // OutletWaterTemperature is stored before the glycol checks, so it holds this value
            // even when they return with an error.
            OutletWaterTemperature = Math.Round(Wout, 2);

            #region "Verifica se temperatura d'uscita va bene"
            // Outlet water below the limit for the exact glycol percentage is an error, returned
            // with no further results; the ethylene table and the one for other types use the same
            // limits as checkOperatingField.
            if (_unit.Results.Exchangers.GlycolType == ChillerSelector.glycolData.GlycolType.Ethylene)
            {
                if (Wout < 0 && _unit.Results.Exchangers.Glycol == 0)
                {
                    _unit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.OutOfLimits });
                    return;
                }
                if (Wout < -3.6 && _unit.Results.Exchangers.Glycol == 10)
                {
                    _unit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.OutOfLimits });
                    return;
                }
                if (Wout < -6.1 && _unit.Results.Exchangers.Glycol == 15)
                {
                    _unit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.OutOfLimits });
                    return;
                }
                if (Wout < -8.9 && _unit.Results.Exchangers.Glycol == 20)
                {
                    _unit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.OutOfLimits });
                    return;
                }
                if (Wout < -12.1 && _unit.Results.Exchangers.Glycol == 25)
                {
                    _unit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.OutOfLimits });
                    return;
                }
                if (Wout < -15 && _unit.Results.Exchangers.Glycol > 26) // Maggiore di 26
                {
                    _unit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.OutOfLimits });
                    return;
                }
            }
            else
            {
                if (Wout < 0 && _unit.Results.Exchangers.Glycol == 0)
                {
                    _unit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.OutOfLimits });
                    return;
                }
                if (Wout < -3.4 && _unit.Results.Exchangers.Glycol == 10)
                {
                    _unit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.OutOfLimits });
                    return;
                }
                if (Wout < -5.3 && _unit.Results.Exchangers.Glycol == 15)
                {
                    _unit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.OutOfLimits });
                    return;
                }
                if (Wout < -7.4 && _unit.Results.Exchangers.Glycol == 20)
                {
                    _unit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.OutOfLimits });
                    return;
                }
                if (Wout < -10 && _unit.Results.Exchangers.Glycol == 25)
                {
                    _unit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.OutOfLimits });
                    return;
                }
                if (Wout < -13.1 && _unit.Results.Exchangers.Glycol == 30)
                {
                    _unit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.OutOfLimits });
                    return;
                }
                if (Wout < -15 && _unit.Results.Exchangers.Glycol > 31)     // Maggiore di 31
                {
                    _unit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.OutOfLimits });
                    return;
                }
            }
            #endregion

            // Outlet air limits as in motore_deltat, with the error case returning before capacity
            // is set.
            OutletAirTemperature = System.Math.Round(t_aria_step2, 2);
            if (t_aria_step2 > 62.5 && t_aria_step2 <= 78.5)
            {
                _unit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.FansTooHot, IsWarning = true });
            }
            else if (t_aria_step2 > 78.5)
            {
                if (!(zentaVio.MySession.Current.SuperUser))
                {
                    _unit.Messages.Add(new zentaVio.Generic.CalculationMessage() { message = zentaVio.Generic.eCalcMessages.OutOfLimits});
                    return;
                }
            }

            // Capacity and total flow for all coils; the flow comes from H2O_flow, which the loop
            // never changes, so it matches WaterFlow up to rounding.
            Capacity = System.Math.Round(_unit.Exchangers.N_coil * scambiato / 1000.00, 3);
            WaterFlow = (int)System.Math.Round((_unit.Exchangers.N_coil * H2O_flow * 3600.00 * 1000.00), 0);

            //Calcolo campata equivalente di tubo
            double coeffattrito;
            if (H2O_Reynolds >= 2000)
                coeffattrito = 0.3164 / Math.Pow(H2O_Reynolds, 0.25);
            else
                coeffattrito = 64 / H2O_Reynolds;

            double pressureDrops = coeffattrito * lungh_equiv_serp / (_unit.Exchangers.intDim / 1000.00) * (density * 0.5 * Math.Pow(H2O_speed, 2)) / 1000.00;

            //Termine aggiuntivo delle perdite di carico funzione della velocità acqua e della temperatura
            double Deltap_agg = (2942.2 * Math.Pow(H2O_speed, 2) - 344.87 * H2O_speed + 41.375) / 1000.00;

            double totalPressureDrops = pressureDrops * 1.05 + DeltaP_UnitCoefficient * Deltap_agg;
            DeltaP = (int)System.Math.Round(totalPressureDrops, 0);
            CoilExternalArea = Math.Round(_unit.Exchangers.N_coil * innerArea * 1.2, 1);
        }

        /// <summary>
        /// Picks a feeder count for the current WaterFlow: the smallest count from 1 to 480 whose
        /// estimated pressure drop is within 1.05 times Sizing_kPa_ric, capped at half the tubes
        /// minus four and mapped onto an allowed value. The result goes into the unit's Feeders,
        /// while H2O_speed and H2O_Reynolds keep the last evaluation.
        /// </summary>
        private void ottimo_deltaP_W()
        {
            double viscosity, density;
            double resultPressureDrops, pressureDrops, euristicPressureDrops;
            int numAlim = 1;

            // Flow of one coil; the velocity below converts it with 1000 and 3600 as the solvers
            // do.
            double h2O_flow = WaterFlow / (double)_unit.Exchangers.N_coil;
            // Properties at the mean of inlet water and Sizing_Wusric.
            Temperature = (_unit.Results.Exchangers.InletTemperature + Sizing_Wusric) / 2;
            viscosity = Common.CalculationViscosity(Temperature, _unit.Results.Exchangers.GlycolType, _unit.Results.Exchangers.Glycol);
            density = Common.CalculationDensity(Temperature, _unit.Results.Exchangers.GlycolType, _unit.Results.Exchangers.Glycol);

            int limit = 480;

            // When no count meets the target, the loop exits with 481, which the cap below
            // reduces.
            for (numAlim = 1; numAlim <= limit; numAlim++)
            {
                // Velocity for numAlim parallel tubes: a flow of 3600 per coil gives 0.001 after
                // the divisions, and with intDim 10 each tube has 7.854e-5 of section, so 10
                // feeders give about 1.27.
                H2O_speed = h2O_flow / 1000.00 / 3600.00 / (numAlim * 3.1416 / 4.0 * System.Math.Pow(_unit.Exchangers.intDim / 1000.00, 2));

                H2O_Reynolds = (_unit.Exchangers.intDim / 1000.00) * H2O_speed * density / viscosity;

                if (H2O_Reynolds >= 2000)
                    pressureDrops = 0.3164 / System.Math.Pow(H2O_Reynolds, 0.25);
                else
                    pressureDrops = 64 / H2O_Reynolds;

                double tubeEqLength = (_unit.Exchangers.CoilRows * (_unit.Exchangers.H_coil / _unit.Exchangers.pipesSpacing) - 4) / numAlim * (_unit.Exchangers.pipesLength / 1000.00);
                double appo = pressureDrops * tubeEqLength / (_unit.Exchangers.intDim / 1000.00) * (density * 0.5 * System.Math.Pow(H2O_speed, 2)) / 1000.00;

                euristicPressureDrops = (2942.2 * System.Math.Pow(H2O_speed, 2) - 344.87 * H2O_speed + 41.375) / 1000.00;
                resultPressureDrops = appo * 1.05 + DeltaP_UnitCoefficient * euristicPressureDrops;

                // Same pressure model as the solvers, accepted with a 5% margin over the target.
                if (resultPressureDrops <= (Sizing_kPa_ric * 1.05))
                    break;
            }

            // No more feeders than half the tubes minus four, rounded.
            int modeAlim = (int)System.Math.Round((_unit.Exchangers.CoilRows * (_unit.Exchangers.H_coil / _unit.Exchangers.pipesSpacing) - 4) / 2, 0);
            if (numAlim > modeAlim)
                numAlim = modeAlim;

            // Descending mapping: the smallest allowed value not below the count, or the largest
            // allowed value when the count exceeds them all.
            _unit.Results.Exchangers.Feeders = trovaLimiteAlimentazioni(numAlim, false);
            // Restricted units re-evaluate the drop at the count before mapping, with a fixed
            // coefficient of 2, and switch to the largest allowed count when it exceeds both 1.2
            // times the target and the glycol threshold used in checkUnit (80 for glycol 0).
            if (this.UnitWithRestrictedFeeders)
            {
                H2O_speed = h2O_flow / 1000.00 / 3600.00 / (numAlim * 3.1416 / 4.0 * System.Math.Pow(_unit.Exchangers.intDim / 1000.00, 2));

                H2O_Reynolds = (_unit.Exchangers.intDim / 1000.00) * H2O_speed * density / viscosity;

                if (H2O_Reynolds >= 2000)
                    pressureDrops = 0.3164 / System.Math.Pow(H2O_Reynolds, 0.25);
                else
                    pressureDrops = 64 / H2O_Reynolds;

                double tubeEqLength = (_unit.Exchangers.CoilRows * (_unit.Exchangers.H_coil / _unit.Exchangers.pipesSpacing) - 4) / numAlim * (_unit.Exchangers.pipesLength / 1000.00);
                double appo = pressureDrops * tubeEqLength / (_unit.Exchangers.intDim / 1000.00) * (density * 0.5 * System.Math.Pow(H2O_speed, 2)) / 1000.00;

                euristicPressureDrops = (2942.2 * System.Math.Pow(H2O_speed, 2) - 344.87 * H2O_speed + 41.375) / 1000.00;
                resultPressureDrops = appo * 1.05 + 2 * euristicPressureDrops;

                if (resultPressureDrops > (Sizing_kPa_ric * 1.2) && resultPressureDrops > (95 + ((0.025 * System.Math.Pow(_unit.Results.Exchangers.Glycol, 2) - (1.00 / 12.00) * _unit.Results.Exchangers.Glycol) - 15.00)))
                {
                    _unit.Results.Exchangers.Feeders = _allowedFeeders[_allowedFeeders.Length - 1];
                }
            }

        }

        /// <summary>
        /// Log–log interpolation from 1.0 at 15 to coef_freec_max at −10, using inlet air plus 20:
        /// at 15 the argument is 35 and the result 1.0, at −10 it is 10 and the result 1.1, and at
        /// 2.5 it is about 1.034. Callers use it only between −10 and 15.
        /// </summary>
        private double calcola_incentivo_freecooling(double t_aria_ing)
        {
            return System.Math.Exp(System.Math.Log(1.0) + ((System.Math.Log(coef_freec_max) - System.Math.Log(1.0)) / (System.Math.Log(10.0) - System.Math.Log(35)) * (System.Math.Log(t_aria_ing + 20) - System.Math.Log(35))));
        }
    }
}
