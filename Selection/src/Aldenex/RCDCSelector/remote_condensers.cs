/*
 * Rates remote condenser units from fitted curves, either checking one configured unit or scanning
 * the family table for models that meet a requested capacity. The constructor used fixes the mode:
 * checkUnit works only after one of the two single-unit constructors, and sizeUnit only after the
 * list constructor. Both paths validate the operating point with checkOperatingField and get air
 * flow and front velocity from Common.CalculationAirFlow. They lower the inlet air temperature
 * when OxyVap or a spray system is on board, then run motore_batteria_standard or
 * motore_batteria_microcanale to set Capacity and CoilExternalArea. Private fields carry values
 * between these steps, and results are written back into the sRCDC objects.
 */
using static Aldenex.RCDCSelector.Calculator;
using zentaVio;
using static zentaVio.Generic;
using Selection.remote_condenser;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Aldenex.RCDCSelector
{
    /// <summary>
    /// Holds one calculation context. The private working fields are overwritten on every call, so
    /// an instance should not be used by two calculations at once.
    /// </summary>
    public class remote_condensers
    {
        #region private variables
        /// <summary>
        /// Values shared between the public methods and the engine methods. Vel_Aria_front comes
        /// from Common.CalculationAirFlow, alfa_alette_scambio is set just before
        /// motore_batteria_standard, and DeltaT_aria_cond is set inside the engines and then read
        /// by the Fcalc curve methods. finsSpacing feeds both the fin geometry and the coil
        /// description text.
        /// </summary>
        private double Vel_Aria_front, DeltaT_aria_cond, alfa_alette_scambio, finsSpacing;
        /// <summary>
        /// The unit the engine methods read and write. In sizing mode it is replaced by a new clone
        /// for each family row.
        /// </summary>
        private sRCDC _unit;
        /// <summary>
        /// Receives one entry for every family row and fan speed that passes sizing. It is the same
        /// list object the caller's variable was set to in the list constructor.
        /// </summary>
        private List<sRCDC> _unitList;
        /// <summary>
        /// Gates the public methods: checkUnit returns false unless this is UnitCheck, and sizeUnit
        /// returns false unless it is UnitSizing.
        /// </summary>
        private CalculationTypes selType;
        private string restrictToFamily;
        /// <summary>
        /// The assembly that defines _Base. Family calculators are created from it by the name
        /// "Selection.remote_condenser." plus the family name.
        /// </summary>
        private Assembly assembly = typeof(_Base).Assembly;

        /// <summary>
        /// Family-specific calculator that supplies connection sizes and accessory availability. It
        /// is either passed in or created by reflection.
        /// </summary>
        private _Base uCalc;
        #endregion

        #region public variables
        public AdiabaticPanels.OxyVap OxyVap;
        public Common.SpraySystem SpraySystem;
        /// <summary>
        /// Capacity is on the same scale as askedCapacity divided by 1000, because results store it
        /// multiplied by 1000. AirFlow and CoilExternalArea are copied into the results after the
        /// engine runs.
        /// </summary>
        public double Capacity, AirFlow, InletAirTemperature, CoilExternalArea;

        public enum CalculationTypes
        {
            UnitCheck,
            UnitSizing
        }
        #endregion 

        #region constructors
        /// <summary>
        /// Check mode for an existing unit. uCalc stays null here, so checkUnit creates it later
        /// from _unit.UnitFamily.
        /// </summary>
        public remote_condensers(ref sRCDC unit)
        {
            this._unit = unit;
            this.selType = CalculationTypes.UnitCheck;
        }

        /// <summary>
        /// Check mode built from a family calculator. Its DS object becomes the unit, and the
        /// calculator is kept so checkUnit needs no reflection.
        /// </summary>
        public remote_condensers(ref _Base calc)
        {
            this.uCalc = calc;
            this._unit = calc.DS;
            this.selType = CalculationTypes.UnitCheck;
        }

        /// <summary>
        /// Sizing mode. The caller's list variable is replaced with a new empty list that this
        /// instance also holds, so sizeUnit's results appear in it. restrictTo is passed unchanged
        /// to Loaders.LoadFamilies.
        /// </summary>
        public remote_condensers(ref List<sRCDC> unitList, string restrictTo = null)
        {
            unitList = new List<sRCDC>();
            this._unitList = unitList;
            this.selType = CalculationTypes.UnitSizing;
            this.restrictToFamily = restrictTo;
        }
        #endregion

        #region unit calculation
        /// <summary>
        /// Rates the unit passed to a check-mode constructor and writes capacity, power, air flow,
        /// area and connections into its Results. It returns false as soon as a limit fails, after
        /// adding a message to _unit.Messages. It also returns false when any message with
        /// IsWarning false remains after the engine has run.
        /// </summary>
        public bool checkUnit()
        {
            // Check the type of calculation
            if (this.selType != CalculationTypes.UnitCheck) return false;

            // Initialize some variables
            InletAirTemperature = _unit.Results.Fans.InletTemperature;
            double t_cond = _unit.Results.Exchangers.CondensingTemperature;

            // A custom fin spacing is used only when it is above 0.5. A zero or unset value falls
            // back to the catalogue spacing.
            if (_unit.Results.Exchangers.customFinsSpacing > 0.5) finsSpacing = _unit.Results.Exchangers.customFinsSpacing;
            else finsSpacing = _unit.Exchangers.finsSpacing;
            
            #region unit check

            #region AxiTop and SpraySystem calculation
            // With OxyVap or a spray system on board, the inlet temperature is first estimated
            // through the spray model with zero air flow, because air flow is not known yet. This
            // estimate is what checkOperatingField then reads from the InletAirTemperature field.
            if (_unit.Results.SpraySystem.isOnBoard || _unit.Results.OxyVap.isOnBoard)
            {
                SpraySystem = Common.calcSpraySystem(InletAirTemperature, _unit.Results.Fans.Humidity, 0);
                InletAirTemperature = SpraySystem.OutletAirTemperature;
                // This condensing-minus-inlet window of 8 to 25 sits outside checkOperatingField,
                // so it applies even when that method skips its checks for a super user. For
                // example, t_cond 45 with a sprayed inlet of 24 gives 21 and passes.
                if ((t_cond - InletAirTemperature) > 25 || (t_cond - InletAirTemperature) < 8)
                {
                    _unit.Messages.Add(new CalculationMessage { message = eCalcMessages.OutOfLimits });
                    return false;
                }
            }
            #endregion

            #region Common motor batteria check
            if (!checkOperatingField(ref _unit)) return false;
            if (_unit.Results.SpraySystem.isOnBoard || _unit.Results.OxyVap.isOnBoard)
            {
                // Units with adiabatic equipment are accepted only with fan diameter 800 or 1000
                // and painted fins. The raw inlet temperature must also be within 20 to 50.
                if (_unit.Fans.Diameter != 800 && _unit.Fans.Diameter != 1000)
                {
                    _unit.Messages.Add(new CalculationMessage { message = eCalcMessages.Generic });
                    return false;
                }
                if (_unit.Exchangers.FinsType != FinsTypes.Painted)
                {
                    _unit.Messages.Add(new CalculationMessage { message = eCalcMessages.Generic });
                    return false;
                }
                if (_unit.Results.Fans.InletTemperature < 20 || _unit.Results.Fans.InletTemperature > 50)
                {
                    _unit.Messages.Add(new CalculationMessage { message = eCalcMessages.OutOfLimits });
                    return false;
                }
            }
            #endregion

            // Calcolo disposizione ventilatori e portata aria totale
            Common.CalculationAirFlow(ref _unit, out this.AirFlow, out this.Vel_Aria_front);

            // Initialize some variables
            InletAirTemperature = _unit.Results.Fans.InletTemperature;
            // The temperature given to the coil engine. It is the raw inlet unless OxyVap or the
            // spray system lowers it.
            double InletAir4Calc = InletAirTemperature;

            // Check OxyVap
            if (_unit.Results.OxyVap.isOnBoard)
            {
                // OxyVap starts from the raw inlet temperature. If a spray system is also on
                // board, its result replaces this one for the engine input below.
                OxyVap = AdiabaticPanels.PannelloOxyVap(_unit.Fans.OxyVap_CustomData.Area, AirFlow, _unit.Results.Fans.InletTemperature, _unit.Results.Fans.Humidity);
                InletAir4Calc = OxyVap.OutletAirTemperature;
            }

            // Check SpraySystem
            if (_unit.Results.SpraySystem.isOnBoard)
            {
                SpraySystem = Common.calcSpraySystem(InletAirTemperature, _unit.Results.Fans.Humidity, AirFlow);
                InletAirTemperature = SpraySystem.OutletAirTemperature;
                InletAir4Calc = InletAirTemperature;
            }

            // Only the coil code "microcanale" (exact, case-sensitive match) uses the microchannel
            // correlation. Every other code uses the finned-tube engine.
            if (_unit.Exchangers.coilCode != "microcanale")
            {
                // The on-board flag is passed along, so the callee decides whether the panel air
                // flow limit matters.
                if (!AdiabaticPanels.CheckAirflowForAdiabaticPanels(_unit.Fans.OxyVap_CustomData.FanNumber, _unit.Fans.OxyVap_CustomData.AirFlow, AirFlow, _unit.Results.OxyVap.isOnBoard))
                {
                    _unit.Messages.Add(new CalculationMessage { message = eCalcMessages.MaxAirFlow });
                    return false;
                }

                // Alfa alette
                alfa_alette_scambio = Common.CoeffScambioAlette(_unit.Exchangers.pipesSpacing, _unit.Exchangers.rowsSpacing, _unit.Exchangers.extDim, (int)_unit.Exchangers.FinsType, Vel_Aria_front);

                motore_batteria_standard(InletAir4Calc);
                // The format arguments are the fin spacing times ten, truncated (2.5 gives 25),
                // and the feeder count that the engine has just computed.
                _unit.Results.Exchangers.CoilDescription = string.Format(_unit.Exchangers.coilDescription, (int)(finsSpacing * 10), _unit.Results.Exchangers.Feeders);
            }
            else
            {
                motore_batteria_microcanale(InletAir4Calc);
                // Microchannel coils get no coil description, which also makes the later
                // reformatting below skip them.
                _unit.Results.Exchangers.CoilDescription = null;
            }

            #region Check unit fail
            // Duplicates are removed before the capacity test. A zero, negative or NaN capacity
            // adds a non-warning message, which the next line turns into a false result.
            _unit.Messages = _unit.Messages.RemoveDuplicates();
            if (Capacity <= 0 || double.IsNaN(Capacity)) _unit.Messages.Add(new CalculationMessage { message = eCalcMessages.CapacityPower, IsWarning = false });
            if (_unit.Messages.Any(o => o.IsWarning == false)) return false;
            #endregion

            #endregion

            #region unit output data
            // Item1 is used as absorbed power and Item2 as current, for the whole set of fans.
            Tuple<double, double> workData = Common.FansElectricalData(_unit.Fans.workAbsorbedPower, _unit.Fans.workCurrent, _unit.Fans.Number);
            Tuple<double, double> maxData = Common.FansElectricalData(_unit.Fans.maxAbsorbedPower, _unit.Fans.maxCurrent, _unit.Fans.Number);
            _unit.Sounds.CalculateSoundPressure(_unit.Fans.Number, _unit.Exchangers.unitSizeSound, _unit.Fans.soundPower, _unit.Fans.soundSafeCoefficient);

            // Stored as an integer after scaling by 1000, so 57.123 becomes 57123.
            _unit.Results.Capacity = (int)(Capacity * 1000);
            _unit.Results.AbsorbedPower = (int)workData.Item1;
            _unit.Results.Current = workData.Item2;
            _unit.Results.Fans.Flow = (int)AirFlow;
            _unit.Results.Fans.MaxAbsorbedPower = (int)maxData.Item1;
            _unit.Results.Fans.MaxAbsorbedCurrent = maxData.Item2;
            _unit.Results.Exchangers.ExternalArea = CoilExternalArea;
            _unit.Results.Exchangers.Collectors = _unit.Exchangers.N_coil; // Note: numero ritorni
            _unit.Results.Exchangers.ConnectionsPerCollector = ConnectionsPerCollectors.Single;

            // Reached only when the unit-based constructor was used. Assembly.CreateInstance
            // returns null if no type with that name exists.
            if (uCalc == null) uCalc = (_Base)assembly.CreateInstance("Selection.remote_condenser." + _unit.UnitFamily);
            // The capacity passed is the share per coil. For example, 120000 over N_coil 2 gives
            // 60000.
            _unit.Results.Exchangers.ConnectionsIn = uCalc.CustomizeInletConnections(_unit.Refrigerant, _unit.Exchangers.coilCode, _unit.Exchangers.N_coil, _unit.Results.Capacity / _unit.Exchangers.N_coil);
            _unit.Results.Exchangers.ConnectionsOut = uCalc.CustomizeOutletConnections(_unit.Refrigerant, _unit.Exchangers.coilCode, _unit.Exchangers.N_coil, _unit.Results.Capacity / _unit.Exchangers.N_coil);
            // Counts tubes per row times rows, divided by feeders. Connections are reported on
            // opposite sides when that gives fewer than 1.5 tubes per feeder.
            _unit.Results.Exchangers.ConnectionsOnOppositeSides = (_unit.Exchangers.H_coil / _unit.Exchangers.pipesSpacing * _unit.Exchangers.CoilRows / _unit.Results.Exchangers.Feeders) < 1.5;

            if (_unit.Results.AxiTop.isOnBoard)
                _unit.Results.AxiTop.ExtraHeight = Common.AxiTopExtraHeight;

            #region Aggr. esito verifiche SpraySystem
            if (_unit.Results.SpraySystem.isOnBoard)
            {
                _unit.Results.SpraySystem.numero_spraysystem = SpraySystem.numero_spraysystem;
                _unit.Results.SpraySystem.OutletAirTemperature = SpraySystem.OutletAirTemperature;
                _unit.Results.SpraySystem.WaterFlow = SpraySystem.WaterFlow;
            }
            #endregion

            #region Aggr. esito verifiche OxyVap
            if (_unit.Results.OxyVap.isOnBoard)
            {
                _unit.Results.OxyVap.OutletAirTemperature = OxyVap.OutletAirTemperature;
                _unit.Results.OxyVap.WaterFlow = OxyVap.WaterFlow;
                _unit.Results.OxyVap.ExtraWeight = OxyVap.ExtraWeight;
            }
            #endregion

            // Compute special CoilDescription
            if (!string.IsNullOrEmpty(_unit.Results.Exchangers.CoilDescription))
                _unit.Results.Exchangers.CoilDescription = string.Format(_unit.Exchangers.coilDescription, (int)(finsSpacing * 10), _unit.Results.Exchangers.Feeders);

            #endregion

            return true;
        }

        /// <summary>
        /// Tries every family row and allowed fan speed against the operating data, adding each one
        /// that passes to _unitList. It returns false only for a wrong mode, a failed operating
        /// check or no family data. A run that finds no match still returns true with an empty
        /// list, so callers must check the list count. Messages for those early failures go to
        /// operatingDataUnit.
        /// </summary>
        public bool sizeUnit(sRCDC operatingDataUnit, int askedCapacity, int unitNumber, int fanType, int fanLimit, int installationType, int soundLimitType, int soundLimitValue, int maxLength, int maxWidth, int maxHeight)
        {
            // Cleared before the mode test, so the list never holds results from an earlier run.
            this._unitList.Clear();
            if (this.selType != CalculationTypes.UnitSizing) return false;

            // Initialize some variables
            InletAirTemperature = operatingDataUnit.Results.Fans.InletTemperature;
            double t_cond = operatingDataUnit.Results.Exchangers.CondensingTemperature;

            #region AxiTop and SpraySystem calculation
            // Same zero-flow spray estimate as in checkUnit, so the operating-field check sees the
            // lowered inlet temperature.
            if (operatingDataUnit.Results.SpraySystem.isOnBoard || operatingDataUnit.Results.OxyVap.isOnBoard)
            {
                SpraySystem = Common.calcSpraySystem(InletAirTemperature, operatingDataUnit.Results.Fans.Humidity, 0);
                InletAirTemperature = SpraySystem.OutletAirTemperature;
            }
            #endregion

            #region unit check
            if (!checkOperatingField(ref operatingDataUnit)) return false;
            if (operatingDataUnit.Results.SpraySystem.isOnBoard || operatingDataUnit.Results.OxyVap.isOnBoard)
            {
                if (operatingDataUnit.Exchangers.FinsType != FinsTypes.Painted)
                {
                    operatingDataUnit.Messages.Add(new CalculationMessage { message = eCalcMessages.Generic });
                    return false;
                }
                if (operatingDataUnit.Results.Fans.InletTemperature < 20 || operatingDataUnit.Results.Fans.InletTemperature > 50)
                {
                    operatingDataUnit.Messages.Add(new CalculationMessage { message = eCalcMessages.OutOfLimits });
                    return false;
                }
            }
            // Target capacity per unit, on the same scale as Capacity. For example, askedCapacity
            // 120000 split over 2 units gives 60.
            double capUnit = (double)askedCapacity / 1000 / (double)unitNumber;
            #endregion

            #region load data
            DataTable dt = Loaders.LoadFamilies(FamilyTypes.RemoteCondenser, this.restrictToFamily);
            if (dt == null || dt.Rows.Count == 0)
            {
                operatingDataUnit.Messages.Add(new CalculationMessage { message = eCalcMessages.DataLoading });
                return false;
            }
            #endregion

            #region unit selection starts

            foreach (DataRow dr in dt.Rows)
            {
                // Rows whose refrigerant column differs from the converted gas name are skipped
                // before any work is done on them.
                if (Calculator.ConvertGasType(operatingDataUnit.Refrigerant) != (string)dr["Refrigerant"])
                    continue;
                // A new family calculator is created for each remaining row, so availability and
                // connection sizing follow that row's family.
                this.uCalc = (_Base)assembly.CreateInstance("Selection.remote_condenser." + (string)dr["UnitFamily"]);

                // Each row starts from a Calculator.Clone of the operating data, so settings from
                // a previous row do not carry over into this one.
                this._unit = Calculator.Clone<sRCDC>(operatingDataUnit);

                _unit.UnitFamily = (string)dr["UnitFamily"];
                _unit.Refrigerant = operatingDataUnit.Refrigerant;
                _unit.Installation = installationType == 2 ? InstallationTypes.Vertical : InstallationTypes.Horizontal;
                _unit.Fans.FanCode = (string)dr["FanFamily"];
                // The table stores these numbers as long. A boxed long must be unboxed to long
                // before it can be narrowed to int.
                _unit.Fans.Diameter = (int)(long)dr["FanSize"];
                _unit.Fans.Number = (int)(long)dr["FanNumber"];
                _unit.Exchangers.CoilRows = (int)(long)dr["CoilRows"];

                // fanType filters rows: 1 keeps single-phase at full speed, 2 single-phase
                // inverter, 3 three-phase at full speed and 4 three-phase inverter. Any other
                // value keeps every row.
                if ((fanType == 1 || fanType == 2) && (long)dr["isThreePhases"] == 1) continue;
                if ((fanType == 3 || fanType == 4) && (long)dr["isThreePhases"] == 0) continue;
                if ((fanType == 1 || fanType == 3) && (long)dr["isInverter"] == 1) continue; // full speed
                if ((fanType == 2 || fanType == 4) && (long)dr["isInverter"] == 0) continue; // inverter

                // Requested accessories must be available for this fan diameter. When uCalc is
                // null, these three availability filters are skipped.
                if (((_unit.Results.AxiTop.isOnBoard && uCalc != null && !uCalc.HasAxiTop(_unit.Fans.Diameter)))) continue;
                if (((_unit.Results.SpraySystem.isOnBoard && uCalc != null && !uCalc.HasSpraySystem(_unit.Fans.Diameter)))) continue;
                if ((_unit.Results.OxyVap.isOnBoard && uCalc != null && !uCalc.HasOxyVap(_unit.Fans.Diameter))) continue;

                // Set to full speed before LoadValues, so the catalogue data is loaded at 100
                // percent.
                _unit.Fans.WorkPercentage = 100;

                if (!_unit.LoadValues()) continue;

                // Models larger than any of the three dimension limits are dropped before any
                // thermal calculation.
                if ((_unit.Dimensions.A > maxHeight) || (_unit.Dimensions.B > maxWidth) || (_unit.Dimensions.C > maxLength)) continue;

                // Messages after loading are saved, so that each speed step below starts from the
                // same set.
                var loadedMessages = Calculator.Clone(_unit.Messages);
                // Each allowed speed is rated on its own, so one model can appear in the results
                // several times at different speeds.
                foreach (int testPercentage in _unit.Fans.GetSpeedPercentages(fanLimit))
                {
                    #region unit calculation
                    _unit.Messages = Calculator.Clone(loadedMessages);
                    _unit.Fans.SetSpeed(testPercentage);

                    // Sizing always uses the catalogue fin spacing. The custom spacing used by
                    // checkUnit plays no part here.
                    finsSpacing = _unit.Exchangers.finsSpacing;

                    _unit.Sounds.CalculateSoundPressure(_unit.Fans.Number, _unit.Exchangers.unitSizeSound, _unit.Fans.soundPower, _unit.Fans.soundSafeCoefficient);
                    // soundLimitType 1 limits sound power, 2 limits PressureQ1 and 3 limits
                    // PressureQ2. Any other value applies no limit. Sound is tested first because
                    // it does not depend on the thermal result.
                    if (soundLimitType != 0)
                    {
                        if (soundLimitType == 1 && _unit.Sounds.Power > soundLimitValue) continue;
                        if (soundLimitType == 2 && _unit.Sounds.PressureQ1 > soundLimitValue) continue;
                        if (soundLimitType == 3 && _unit.Sounds.PressureQ2 > soundLimitValue) continue;
                    }

                    // Calcolo disposizione ventilatori e portata aria totale
                    Common.CalculationAirFlow(ref _unit, out this.AirFlow, out this.Vel_Aria_front);

                    // Initialize some variables
                    InletAirTemperature = _unit.Results.Fans.InletTemperature;
                    double InletAir4Calc = InletAirTemperature;

                    // Check OxyVap
                    if (_unit.Results.OxyVap.isOnBoard)
                    {
                        // Here OxyVap gets the field value, which was just reset to the unit's raw
                        // inlet temperature. This gives the same input as in checkUnit.
                        OxyVap = AdiabaticPanels.PannelloOxyVap(_unit.Fans.OxyVap_CustomData.Area, AirFlow, InletAirTemperature, _unit.Results.Fans.Humidity);
                        InletAir4Calc = OxyVap.OutletAirTemperature;
                    }

                    // Check SpraySystem
                    if (_unit.Results.SpraySystem.isOnBoard)
                    {
                        SpraySystem = Common.calcSpraySystem(InletAirTemperature, _unit.Results.Fans.Humidity, AirFlow);
                        InletAirTemperature = SpraySystem.OutletAirTemperature;
                        InletAir4Calc = InletAirTemperature;
                    }

                    if (_unit.Exchangers.coilCode != "microcanale")
                    {
                        // Unlike checkUnit, an air flow failure adds no message here. It just
                        // moves on to the next speed.
                        if (!AdiabaticPanels.CheckAirflowForAdiabaticPanels(_unit.Fans.OxyVap_CustomData.FanNumber, _unit.Fans.OxyVap_CustomData.AirFlow, AirFlow, _unit.Results.OxyVap.isOnBoard)) continue;

                        // Alfa alette
                        alfa_alette_scambio = Common.CoeffScambioAlette(_unit.Exchangers.pipesSpacing, _unit.Exchangers.rowsSpacing, _unit.Exchangers.extDim, (int)_unit.Exchangers.FinsType, Vel_Aria_front);

                        motore_batteria_standard(InletAir4Calc);
                        _unit.Results.Exchangers.CoilDescription = string.Format(_unit.Exchangers.coilDescription, (int)(finsSpacing * 10), _unit.Results.Exchangers.Feeders);
                    }
                    else
                    {
                        motore_batteria_microcanale(InletAir4Calc);
                        _unit.Results.Exchangers.CoilDescription = null;
                    }

                    #region Unit check
                    // The messages are reset to the loaded unit's for each speed, so a non-warning
                    // message of one speed step does not skip the later speeds of the same model.
                    if (_unit.Messages.Any(o => o.IsWarning == false)) continue;
                    #endregion

                    Tuple<double, double> workData = Common.FansElectricalData(_unit.Fans.workAbsorbedPower, _unit.Fans.workCurrent, _unit.Fans.Number);
                    Tuple<double, double> maxData = Common.FansElectricalData(_unit.Fans.maxAbsorbedPower, _unit.Fans.maxCurrent, _unit.Fans.Number);

                    double maxCapacity;
                    // maxCapacity sets the upper tolerance. Below 100 it falls in a straight line,
                    // and at 100 it reaches 1.15, which then holds for larger targets. For capUnit
                    // 50 the factor is about 1.344, so capacities from 45 to about 67.2 are
                    // accepted.
                    if (capUnit > 100)
                    {
                        maxCapacity = 1.15;
                    }
                    else
                    {
                        maxCapacity = -0.003888889 * capUnit + 1.538889;
                    }
                    if (Capacity < capUnit * 0.9) continue;
                    if (Capacity > capUnit * maxCapacity) continue;

                    #endregion
                    #region unit output data

                    // Same output mapping as checkUnit, except that the full capacity is passed to
                    // the connection methods and the condensing temperature is copied from the
                    // operating data.
                    _unit.Results.Capacity = (int)(Capacity * 1000);
                    _unit.Results.AbsorbedPower = (int)workData.Item1;
                    _unit.Results.Current = workData.Item2;
                    _unit.Results.Fans.Flow = (int)AirFlow;
                    _unit.Results.Fans.MaxAbsorbedPower = (int)maxData.Item1;
                    _unit.Results.Fans.MaxAbsorbedCurrent = maxData.Item2;
                    _unit.Results.Exchangers.CondensingTemperature = t_cond;
                    _unit.Results.Exchangers.ExternalArea = CoilExternalArea;
                    _unit.Results.Exchangers.Collectors = _unit.Exchangers.N_coil;
                    _unit.Results.Exchangers.ConnectionsPerCollector = ConnectionsPerCollectors.Single;
                    _unit.Results.Exchangers.ConnectionsIn = uCalc.CustomizeInletConnections(_unit.Refrigerant, _unit.Exchangers.coilCode, _unit.Exchangers.N_coil, _unit.Results.Capacity);
                    _unit.Results.Exchangers.ConnectionsOut = uCalc.CustomizeOutletConnections(_unit.Refrigerant, _unit.Exchangers.coilCode, _unit.Exchangers.N_coil, _unit.Results.Capacity);
                    _unit.Results.Exchangers.ConnectionsOnOppositeSides = (_unit.Exchangers.H_coil / _unit.Exchangers.pipesSpacing * _unit.Exchangers.CoilRows / _unit.Results.Exchangers.Feeders) < 1.5;

                    // Accessory quantities are added only in sizing. Painted fins add one PC, and
                    // the installation adds one VM if vertical or one OM otherwise.
                    if (_unit.Exchangers.FinsType == FinsTypes.Painted)
                        _unit.UpdateAccessoryQuantity("PC", 1);
                    if (_unit.Installation == InstallationTypes.Vertical)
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
                        // The spray accessory quantity equals the number of spray systems that the
                        // spray calculation returned.
                        _unit.UpdateAccessoryQuantity(_unit.Results.SpraySystem.AccessoryCode, SpraySystem.numero_spraysystem);
                    }

                    if (_unit.Results.OxyVap.isOnBoard)
                    {
                        _unit.Results.OxyVap.OutletAirTemperature = OxyVap.OutletAirTemperature;
                        _unit.Results.OxyVap.WaterFlow = OxyVap.WaterFlow;
                        _unit.Results.OxyVap.ExtraWeight = OxyVap.ExtraWeight;
                        _unit.UpdateAccessoryQuantity(_unit.Results.OxyVap.AccessoryCode, 1);
                    }

                    // Compute special CoilDescription
                    if (!string.IsNullOrEmpty(_unit.Results.Exchangers.CoilDescription))
                        _unit.Results.Exchangers.CoilDescription = string.Format(_unit.Exchangers.coilDescription, (int)(finsSpacing * 10), _unit.Results.Exchangers.Feeders);

                    _unit.Messages = _unit.Messages.RemoveDuplicates();
                    // _unit is changed again by the next speed step, so the list receives a
                    // Calculator.Clone of it taken now.
                    _unitList.Add(Calculator.Clone<sRCDC>(_unit));
                    #endregion
                } // end fan speed
            } // end unit selection cycle

            #endregion

            return true;
        }
        #endregion

        #region internal methods
        /// <summary>
        /// Checks the operating point and adds an OutOfLimits message on the first failure. Inlet
        /// air must be within 10 to 50, condensing temperature within 30 to 60, and their
        /// difference within 8 to 25. The inlet temperature comes from the InletAirTemperature
        /// field, not from operatingUnit, so callers set that field first. For example, inlet 35
        /// with condensing 40 fails, because 5 is below 8.
        /// </summary>
        private bool checkOperatingField(ref sRCDC operatingUnit)
        {
            double t_cond = operatingUnit.Results.Exchangers.CondensingTemperature;

            // A super user skips every check in this method. It returns true before any message is
            // added.
            if (MySession.Current.SuperUser) return true;

            if (InletAirTemperature > 50 || InletAirTemperature < 10)
            {
                operatingUnit.Messages.Add(new CalculationMessage { message = eCalcMessages.OutOfLimits });
                return false;
            }
            if (t_cond > 60 || t_cond < 30)
            {
                operatingUnit.Messages.Add(new CalculationMessage { message = eCalcMessages.OutOfLimits });
                return false;
            }
            if (InletAirTemperature > t_cond)
            {
                operatingUnit.Messages.Add(new CalculationMessage { message = eCalcMessages.OutOfLimits });
                return false;
            }
            if ((t_cond - InletAirTemperature) > 25 || (t_cond - InletAirTemperature) < 8)
            {
                operatingUnit.Messages.Add(new CalculationMessage { message = eCalcMessages.OutOfLimits });
                return false;
            }
            return true;
        }

        /// <summary>
        /// Finned-tube engine. It uses the air side capacity, the overall heat transfer
        /// coefficient, NTU and a refrigerant-specific efficiency curve to set Capacity, the feeder
        /// count and CoilExternalArea. On an invalid intermediate value it adds a Generic message
        /// and returns early, leaving later outputs unset.
        /// </summary>
        private void motore_batteria_standard(double inletAirTemperature)
        {
            #region Spacing fins calculation
            const double finsThick = 0.1;

            // Fin-side area per tube: the fin gap (spacing minus the 0.1 thickness) times the
            // tube's outer circumference, plus both faces of the fin around one tube. Each face is
            // the tube pitch area minus the tube's cross-section.
            double perimeterEff = (finsSpacing - finsThick) * _unit.Exchangers.extDim * Math.PI + 2 * (_unit.Exchangers.pipesSpacing * _unit.Exchangers.rowsSpacing - Math.PI / 4 * Math.Pow(_unit.Exchangers.extDim, 2));
            double finsArea = finsSpacing * Math.PI * _unit.Exchangers.intDim;  // superficie equivalente dell'anello
            // Ratio of the fin-side area to the inner tube area over one fin spacing. It scales
            // the tube surfaces below and adds the inner resistance in the overall coefficient.
            double eta = (perimeterEff) / (finsArea);           // rapporto sottile tra superficie interna e sup di scambio

            #endregion

            #region Capacity Calculation
            // Superficie di scambio e sezione interna del tubo
            double exchangeSurface = _unit.Exchangers.CoilRows * (_unit.Exchangers.H_coil / _unit.Exchangers.pipesSpacing - 1d) * (_unit.Exchangers.pipesLength / 1000d) * Math.PI * (_unit.Exchangers.intDim / 1000d) * eta;
            double pipeSection = Math.PI / 4 * Math.Pow(_unit.Exchangers.intDim / 1000d, 2);

            // Portata massica aria
            double rho_aria = (1.431369E-5 * Math.Pow(inletAirTemperature, 2) - 0.004722877 * inletAirTemperature + 1.292968);
            // The altitude factor is applied only above zero height. At 1000 it is about 0.890.
            if (_unit.Results.Fans.HeightASL > 0) rho_aria *= (-0.0001076555 * _unit.Results.Fans.HeightASL + 0.9975405);
            double cp_aria_cond = (3.676324E-07 * Math.Pow(inletAirTemperature, 2) + 0.00001650350 * inletAirTemperature + 1.0059480);
            // Front velocity times face area (H_coil and pipesLength converted from millimetres)
            // times density and specific heat. This gives heat capacity per degree of air
            // temperature rise.
            double massflow_aria = Vel_Aria_front * (_unit.Exchangers.H_coil / 1000d) * (_unit.Exchangers.pipesLength / 1000d) * rho_aria * cp_aria_cond * 1000;

            #region Agg.Delta temperatura aria
            // The largest temperature difference available. It is also stored in the field for the
            // Fcalc curves.
            DeltaT_aria_cond = _unit.Results.Exchangers.CondensingTemperature - inletAirTemperature;
            #endregion

            // Potenza lato aria (kW)
            double power_air_side = massflow_aria * DeltaT_aria_cond;

            // Alfa interno
            double alfa_interno = FcalcAlfaInterno();

            // Coefficiente globale
            double coeff_glob_alfa = 1 / (1 / alfa_alette_scambio + eta / alfa_interno);

            // Calcolo NTU
            double NTU_cond = exchangeSurface * coeff_glob_alfa / massflow_aria;

            if (coeff_glob_alfa <= 0 || NTU_cond <= 0)
            {
                _unit.Messages.Add(new CalculationMessage { message = eCalcMessages.Generic });
                return;
            }

            // The logarithm needs a positive DeltaT_aria_cond. Otherwise the result is NaN. For
            // example, DeltaT 15 at 2.5 front velocity gives about 5.25.
            double ln = Math.Log(16 * DeltaT_aria_cond / Math.Pow(Vel_Aria_front, 0.25));
            // Continuing that example with NTU 1, ln(2.2) is about 0.789, so energyTransport is
            // about 6.14. For R410A, FcalcEff then returns about 0.708.
            double energyTransport = 2 + Math.Log(2.2 * NTU_cond) * ln;

            double coilEfficiency = FcalcEff(energyTransport);

            if (coilEfficiency <= 0)
            {
                _unit.Messages.Add(new CalculationMessage { message = eCalcMessages.Generic });
                return;
            }

            double coilCapacity = power_air_side / 1000.0 * coilEfficiency;
            // Coils with rows spacing exactly 21.65 are derated by 2.5 percent, and all others by
            // 1.5 percent. The exact equality test means any other spacing, however close, gets
            // 0.985.
            if (_unit.Exchangers.rowsSpacing == 21.65) coilCapacity = coilCapacity * 0.975;
            else coilCapacity = coilCapacity * 0.985;

            // Capacity is set here, before the feeder checks, so a later early return still leaves
            // this capacity in place.
            Capacity = Math.Round(coilCapacity * _unit.Exchangers.N_coil, 3);

            double spec_mass_flow = FcalcPortata_spcec_massa();
            if (spec_mass_flow <= 0)
            {
                _unit.Messages.Add(new CalculationMessage { message = eCalcMessages.Generic });
                return;
            }

            double enthalpy_change = Fcalcsaltoentalpico();
            if (enthalpy_change <= 0)
            {
                _unit.Messages.Add(new CalculationMessage { message = eCalcMessages.Generic });
                return;
            }

            // Uses coilCapacity for one coil, not the total, so the feeder count below is per
            // coil.
            double refr_mass_flow = coilCapacity / enthalpy_change;
            if (refr_mass_flow <= 0)
            {
                _unit.Messages.Add(new CalculationMessage { message = eCalcMessages.Generic });
                return;
            }

            double feeders1 = (refr_mass_flow / spec_mass_flow / pipeSection);
            // Rounding depends on size: up to 1.5 it rounds down (1.4 gives 1, and 0.8 gives 0,
            // which is raised to 1 below); up to 10 it rounds up (3.2 gives 4); above that it
            // rounds to nearest, with Math.Round sending halves to the even number (12.5 gives
            // 12).
            if (feeders1 <= 1.5) _unit.Results.Exchangers.Feeders = (int)Math.Floor(feeders1);     //floor indica la divisione intera
            else if (feeders1 <= 10) _unit.Results.Exchangers.Feeders = (int)Math.Ceiling(feeders1);
            else _unit.Results.Exchangers.Feeders = (int)Math.Round(feeders1, 0);

            // The upper limit is half of (total tubes minus 4). For example, 3 rows of 40 tubes
            // gives (120 - 4) / 2 = 58.
            int maxFeeders = (int)Math.Round((_unit.Exchangers.CoilRows * (_unit.Exchangers.H_coil / _unit.Exchangers.pipesSpacing) - 4) / 2, 0);
            if (_unit.Results.Exchangers.Feeders < 1) _unit.Results.Exchangers.Feeders = 1;
            if (_unit.Results.Exchangers.Feeders > maxFeeders) _unit.Results.Exchangers.Feeders = maxFeeders;

            // Calcolo area totale
            double externalSurface = _unit.Exchangers.CoilRows * (_unit.Exchangers.H_coil / _unit.Exchangers.pipesSpacing) * (_unit.Exchangers.pipesLength / 1000d) * Math.PI * (_unit.Exchangers.intDim / 1000d) * eta * 1.2; // Note: eta e' stato combiato per ottenere mq/mM di area esterna
            CoilExternalArea = Math.Round(_unit.Exchangers.N_coil * externalSurface, 1);
            #endregion
        }

        /// <summary>
        /// Microchannel engine. It starts from a fixed base per fan and multiplies in factors for
        /// refrigerant, painted fins, front velocity, inlet temperature, temperature difference and
        /// altitude, then scales by the fan count. It sets Capacity and CoilExternalArea but not
        /// the feeder count, and it adds no messages.
        /// </summary>
        private void motore_batteria_microcanale(double inletAirTemperature)
        {
            double capacity = 55.714;
            // Refrigerants not listed here, R134a and R513A among them, keep the base value
            // unchanged, just as R407F does with its factor of 1.
            if (_unit.Refrigerant == RefrigerantTypes.R410A)
                capacity *= 1.15;
            else if (_unit.Refrigerant == RefrigerantTypes.R404A)
                capacity *= 1.05;
            else if (_unit.Refrigerant == RefrigerantTypes.R407A)
                capacity *= 1.03;
            else if (_unit.Refrigerant == RefrigerantTypes.R407C)
                capacity *= 1.07;
            else if (_unit.Refrigerant == RefrigerantTypes.R407F)
                capacity *= 1;
            else if (_unit.Refrigerant == RefrigerantTypes.R422D)
                capacity *= 0.99;
            else if (_unit.Refrigerant == RefrigerantTypes.R22)
                capacity *= 1.02;
            else if (_unit.Refrigerant == RefrigerantTypes.R1234yf)
                capacity *= 0.94;
            else if (_unit.Refrigerant == RefrigerantTypes.R1234ze)
                capacity *= 0.91;

            if (_unit.Exchangers.FinsType == FinsTypes.Painted)
                capacity *= 0.94;

            // Quadratic in front velocity. At 2.5 it gives about 1.167.
            capacity *= -0.05914762 * Math.Pow(Vel_Aria_front, 2) + 0.6014561 * Vel_Aria_front + 0.03288623;

            // y  = b ln(x) + a;
            capacity *= 0.09531891 * Math.Log(inletAirTemperature) + 0.6881338;

            DeltaT_aria_cond = _unit.Results.Exchangers.CondensingTemperature - inletAirTemperature;

            // At a difference of 15 this factor is about 0.998.
            capacity *= 0.00003774534 * Math.Pow(DeltaT_aria_cond, 2) + 0.07393685 * DeltaT_aria_cond - 0.1195403;

            // Altitude derating. At 1000 the factor is 1 - 0.005 - 0.065 = 0.93, and at zero
            // height it is exactly 1.
            capacity *= -5.0E-09 * Math.Pow(_unit.Results.Fans.HeightASL, 2) - 0.000065 * _unit.Results.Fans.HeightASL + 1;
            capacity = Math.Round(capacity * _unit.Fans.Number, 2);

            // The external area is fixed at 105 per fan, whatever the coil geometry.
            CoilExternalArea = 105d * _unit.Fans.Number;

            Capacity = capacity;
        }

        /// <summary>
        /// Inner coefficient for the current refrigerant: a base value times a linear factor in
        /// DeltaT_aria_cond and a linear factor in Vel_Aria_front. R134a and R513A share one curve.
        /// Any other refrigerant returns 0. DeltaT_aria_cond must already be set by the engine.
        /// </summary>
        private double FcalcAlfaInterno()
        {
            double alfa_interno = 0;

            if (_unit.Refrigerant == RefrigerantTypes.R410A)
                alfa_interno = 5956.32 * (0.006652797645 * DeltaT_aria_cond + 0.8867778049) * (0.0167775853 * Vel_Aria_front + 0.9721904819);
            if (_unit.Refrigerant == RefrigerantTypes.R134a || _unit.Refrigerant == RefrigerantTypes.R513A)
                alfa_interno = 4660.28 * (0.003497969364 * DeltaT_aria_cond + 0.9309675599) * (-0.0170705051 * Vel_Aria_front + 1.0471494083);
            if (_unit.Refrigerant == RefrigerantTypes.R404A)
                alfa_interno = 4211.51 * (0.006802821316 * DeltaT_aria_cond + 0.8837078031) * (0.0136582841 * Vel_Aria_front + 0.9793705425);
            if (_unit.Refrigerant == RefrigerantTypes.R407C)
                alfa_interno = 4661.25 * (0.005059243765 * DeltaT_aria_cond + 0.9097653705) * (0.0002947707 * Vel_Aria_front + 1.0072019666);
            if (_unit.Refrigerant == RefrigerantTypes.R407A)
                alfa_interno = 5077.42 * (0.006601636921 * DeltaT_aria_cond + 0.8823812586) * (0.0008337568 * Vel_Aria_front + 1.0098264035);
            if (_unit.Refrigerant == RefrigerantTypes.R407F)
                alfa_interno = 3600.05 * (0.026106271672 * DeltaT_aria_cond + 0.5621712893) * (0.0890885775 * Vel_Aria_front + 0.8359276646);
            if (_unit.Refrigerant == RefrigerantTypes.R422D)
                alfa_interno = 4480.34 * (0.007512205175 * DeltaT_aria_cond + 0.8685025578) * (0.0078056576 * Vel_Aria_front + 0.9955633823);
            if (_unit.Refrigerant == RefrigerantTypes.R22)
                alfa_interno = 5010.18 * (0.00243507552 * DeltaT_aria_cond + 0.9519293718) * (-0.0139126073 * Vel_Aria_front + 1.0375645076);
            if (_unit.Refrigerant == RefrigerantTypes.R1234yf)
                alfa_interno = 3917.88 * (0.004697787239 * DeltaT_aria_cond + 0.912613518) * (-0.0080113054 * Vel_Aria_front + 1.0279386783);
            if (_unit.Refrigerant == RefrigerantTypes.R1234ze)
                alfa_interno = 4108.06 * (0.003488998862 * DeltaT_aria_cond + 0.9282938905) * (-0.019191216 * Vel_Aria_front + 1.0529023162);

            return alfa_interno;
        }

        /// <summary>
        /// Coil efficiency as a cubic in the energy transport value, chosen by refrigerant. R134a
        /// and R513A share one curve. Any other refrigerant returns 0, which the caller rejects.
        /// </summary>
        private double FcalcEff(double trasporto_energia)
        {
            double eff_out = 0;

            if (_unit.Refrigerant == RefrigerantTypes.R410A)
                eff_out = -0.0003315399 * Math.Pow(trasporto_energia, 3) + 0.006406184 * Math.Pow(trasporto_energia, 2) + 0.04650241 * trasporto_energia + 0.2573470000;
            if (_unit.Refrigerant == RefrigerantTypes.R134a || _unit.Refrigerant == RefrigerantTypes.R513A)
                eff_out = -0.0003743492 * Math.Pow(trasporto_energia, 3) + 0.007168058 * Math.Pow(trasporto_energia, 2) + 0.03233147 * trasporto_energia + 0.2464228000;
            if (_unit.Refrigerant == RefrigerantTypes.R404A)
                eff_out = -0.0003666762 * Math.Pow(trasporto_energia, 3) + 0.00727554 * Math.Pow(trasporto_energia, 2) + 0.03626869 * trasporto_energia + 0.2651258000;
            if (_unit.Refrigerant == RefrigerantTypes.R407C)
                eff_out = -0.000443153 * Math.Pow(trasporto_energia, 3) + 0.008068953 * Math.Pow(trasporto_energia, 2) + 0.03671787 * trasporto_energia + 0.2862770000;
            if (_unit.Refrigerant == RefrigerantTypes.R407A)
                eff_out = -0.0003613446 * Math.Pow(trasporto_energia, 3) + 0.006630296 * Math.Pow(trasporto_energia, 2) + 0.03879811 * trasporto_energia + 0.2453434000;
            if (_unit.Refrigerant == RefrigerantTypes.R407F)
                eff_out = -0.0004753373 * Math.Pow(trasporto_energia, 3) + 0.009593671 * Math.Pow(trasporto_energia, 2) + 0.0175449 * trasporto_energia + 0.2801158000;
            if (_unit.Refrigerant == RefrigerantTypes.R422D)
                eff_out = -0.0003818419 * Math.Pow(trasporto_energia, 3) + 0.007397218 * Math.Pow(trasporto_energia, 2) + 0.0306819 * trasporto_energia + 0.2478132000;
            if (_unit.Refrigerant == RefrigerantTypes.R22)
                eff_out = -0.0003934933 * Math.Pow(trasporto_energia, 3) + 0.007646191 * Math.Pow(trasporto_energia, 2) + 0.02941101 * trasporto_energia + 0.2618311000;
            if (_unit.Refrigerant == RefrigerantTypes.R1234yf)
                eff_out = -0.000340678 * Math.Pow(trasporto_energia, 3) + 0.006346343 * Math.Pow(trasporto_energia, 2) + 0.0324721 * trasporto_energia + 0.2406131000;
            if (_unit.Refrigerant == RefrigerantTypes.R1234ze)
                eff_out = -0.0003456171 * Math.Pow(trasporto_energia, 3) + 0.00638203 * Math.Pow(trasporto_energia, 2) + 0.03167636 * trasporto_energia + 0.2369364000;

            return eff_out;
        }

        /// <summary>
        /// Specific mass flow, using the same form as FcalcAlfaInterno: a base value times linear
        /// factors in DeltaT_aria_cond and Vel_Aria_front. It returns 0 for any refrigerant without
        /// a curve, and the caller turns that into a Generic message.
        /// </summary>
        private double FcalcPortata_spcec_massa()
        {
            double spec_mass_flow = 0D;

            if (_unit.Refrigerant == RefrigerantTypes.R410A)
                spec_mass_flow = 533.13 * (0.035347328377 * DeltaT_aria_cond + 0.4254627542) * (0.1302913875 * Vel_Aria_front + 0.7277115091);
            if (_unit.Refrigerant == RefrigerantTypes.R134a || _unit.Refrigerant == RefrigerantTypes.R513A)
                spec_mass_flow = 324.34 * (0.035042857596 * DeltaT_aria_cond + 0.4318136581) * (0.1287079265 * Vel_Aria_front + 0.7272009071);
            if (_unit.Refrigerant == RefrigerantTypes.R404A)
                spec_mass_flow = 497.14 * (0.037969214688 * DeltaT_aria_cond + 0.37825696) * (0.1239488275 * Vel_Aria_front + 0.7381811866);
            if (_unit.Refrigerant == RefrigerantTypes.R407C)
                spec_mass_flow = 389.82 * (0.039431498968 * DeltaT_aria_cond + 0.3587676102) * (0.1448597101 * Vel_Aria_front + 0.6865317893);
            if (_unit.Refrigerant == RefrigerantTypes.R407A)
                spec_mass_flow = 431.19 * (0.033515597107 * DeltaT_aria_cond + 0.4488428259) * (0.1080212662 * Vel_Aria_front + 0.7759007583);
            if (_unit.Refrigerant == RefrigerantTypes.R407F)
                spec_mass_flow = 488.5 * (0.037061526919 * DeltaT_aria_cond + 0.3928433142) * (0.1228756601 * Vel_Aria_front + 0.7477742829);
            if (_unit.Refrigerant == RefrigerantTypes.R422D)
                spec_mass_flow = 484.2 * (0.034231163432 * DeltaT_aria_cond + 0.4504837902) * (0.1333192615 * Vel_Aria_front + 0.7205509569);
            if (_unit.Refrigerant == RefrigerantTypes.R22)
                spec_mass_flow = 368.29 * (0.032268546012 * DeltaT_aria_cond + 0.4853606285) * (0.1409418144 * Vel_Aria_front + 0.7018368454);
            if (_unit.Refrigerant == RefrigerantTypes.R1234yf)
                spec_mass_flow = 363.03 * (0.032931951251 * DeltaT_aria_cond + 0.4732488309) * (0.1326172487 * Vel_Aria_front + 0.7215192697);
            if (_unit.Refrigerant == RefrigerantTypes.R1234ze)
                spec_mass_flow = 285.59 * (0.031888678777 * DeltaT_aria_cond + 0.4918891190) * (0.1433810371 * Vel_Aria_front + 0.7003686331);

            return spec_mass_flow;
        }

        /// <summary>
        /// Enthalpy change as a cubic in the condensing temperature, chosen by refrigerant. For
        /// R410A at 45 it gives about 203.8. Refrigerants without a curve return 0, which makes the
        /// caller stop before computing feeders.
        /// </summary>
        private double Fcalcsaltoentalpico()
        {
            double enthalpy_change = 0;

            if (_unit.Refrigerant == RefrigerantTypes.R410A)
                enthalpy_change = -0.0002091111 * Math.Pow(_unit.Results.Exchangers.CondensingTemperature, 3) + 0.01103286 * Math.Pow(_unit.Results.Exchangers.CondensingTemperature, 2) - 1.543056 * _unit.Results.Exchangers.CondensingTemperature + 269.9689;
            if (_unit.Refrigerant == RefrigerantTypes.R134a || _unit.Refrigerant == RefrigerantTypes.R513A)
                enthalpy_change = -0.00002977778 * Math.Pow(_unit.Results.Exchangers.CondensingTemperature, 3) - 0.0002033333 * Math.Pow(_unit.Results.Exchangers.CondensingTemperature, 2) - 0.687896 * _unit.Results.Exchangers.CondensingTemperature + 227.5496;
            if (_unit.Refrigerant == RefrigerantTypes.R404A)
                enthalpy_change = -0.0001624444 * Math.Pow(_unit.Results.Exchangers.CondensingTemperature, 3) + 0.008465714 * Math.Pow(_unit.Results.Exchangers.CondensingTemperature, 2) - 1.188215 * _unit.Results.Exchangers.CondensingTemperature + 203.7765;
            if (_unit.Refrigerant == RefrigerantTypes.R407C)
                enthalpy_change = -0.0001264444 * Math.Pow(_unit.Results.Exchangers.CondensingTemperature, 3) + 0.004627143 * Math.Pow(_unit.Results.Exchangers.CondensingTemperature, 2) - 1.105394 * _unit.Results.Exchangers.CondensingTemperature + 251.6984;
            if (_unit.Refrigerant == RefrigerantTypes.R407A)
                enthalpy_change = -0.00008222222 * Math.Pow(_unit.Results.Exchangers.CondensingTemperature, 3) + 0.00272381 * Math.Pow(_unit.Results.Exchangers.CondensingTemperature, 2) - 1.064754 * _unit.Results.Exchangers.CondensingTemperature + 232.3426;
            if (_unit.Refrigerant == RefrigerantTypes.R407F)
                enthalpy_change = -0.00009111111 * Math.Pow(_unit.Results.Exchangers.CondensingTemperature, 3) + 0.003738095 * Math.Pow(_unit.Results.Exchangers.CondensingTemperature, 2) - 1.162413 * _unit.Results.Exchangers.CondensingTemperature + 256.549;
            if (_unit.Refrigerant == RefrigerantTypes.R422D)
                enthalpy_change = -0.00001555556 * Math.Pow(_unit.Results.Exchangers.CondensingTemperature, 3) - 0.006290476 * Math.Pow(_unit.Results.Exchangers.CondensingTemperature, 2) - 0.5146349 * _unit.Results.Exchangers.CondensingTemperature + 179.8819;
            if (_unit.Refrigerant == RefrigerantTypes.R22)
                enthalpy_change = -0.00003333333 * Math.Pow(_unit.Results.Exchangers.CondensingTemperature, 3) - 0.0003380952 * Math.Pow(_unit.Results.Exchangers.CondensingTemperature, 2) - 0.7566667 * _unit.Results.Exchangers.CondensingTemperature + 233.4574;
            if (_unit.Refrigerant == RefrigerantTypes.R1234yf)
                enthalpy_change = -0.00003777778 * Math.Pow(_unit.Results.Exchangers.CondensingTemperature, 3) + 0.00006190476 * Math.Pow(_unit.Results.Exchangers.CondensingTemperature, 2) - 0.6656032 * _unit.Results.Exchangers.CondensingTemperature + 179.9445;
            if (_unit.Refrigerant == RefrigerantTypes.R1234ze)
                enthalpy_change = -0.00002222222 * Math.Pow(_unit.Results.Exchangers.CondensingTemperature, 3) - 0.0009190476 * Math.Pow(_unit.Results.Exchangers.CondensingTemperature, 2) - 0.6118968 * _unit.Results.Exchangers.CondensingTemperature + 199.7748;

            return enthalpy_change;
        }
        #endregion
    }
}
