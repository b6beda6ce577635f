using System;
using System.Collections.Generic;
using System.Linq;

using zentaVio;
using static zentaVio.Generic;
using static Aldenex.ChillerSelector.Calculator;

namespace Aldenex.ChillerSelector
{
    /// <summary>
    /// Rates an air-to-water unit at the operating points held in the results of its record
    /// (air temperature, water temperatures, glycol, fouling, altitude): capacity, absorbed power,
    /// current, water flow and pressure drops, pumps and the EN 14511 figures. The nominal data,
    /// polynomials and envelopes of each working mode come in a UnitInfo; a null UnitInfo, or a
    /// mode whose ToDo is false, is not rated. Limits passed are reported in Messages.
    /// </summary>
    public class AirToWater
    {
        /// <summary>
        /// Nominal data of one working mode: the polynomials give the ratio to the nominal values,
        /// which is 1 at the nominal air and water temperatures.
        /// </summary>
        public class UnitInfo
        {
            public int Capacity;
            public int Power;
            public double Current;
            public int Voltage;
            public double Air_temperature = double.NaN;
            public double Evaporating_temperature = double.NaN;
            public double WaterOut_temperature = double.NaN;
            public double DT = 5, DT_min = double.NaN, DT_max = double.NaN;
            public double Kcoefficient = double.NaN, Qmin = double.NaN, Qmax = double.NaN;
            /// <summary>Below this air temperature in cooling (above it in heating) the fan speed control works.</summary>
            public double DCPsetpoint = double.NaN;
            public int FanPower, AirFlow;
            public double[] coeff_capacity, coeff_power, coeff_dcpx, coeff_psu, coeff_airflow;
            public List<PerformanceTables.point3D> pt_capacity, pt_power;
            public List<Envelope> envelopes = new List<Envelope>();
            /// <summary>Also checks the point the water reaches at the minimum flow against the envelopes.</summary>
            public bool checkMinimumFlowEnvelope;
        }

        public List<CalculationMessage> Messages = new List<CalculationMessage>();
        public bool SkipStatusOnErrors, SkipPumpChangesByExcessiveGlycol;
        public bool IsPolyvalent, IsVBlock, HighPerformanceFan, HasOptionalXP10, HasPerformanceTable, DuctedFan, IsAxialDucted;
        public bool IsDCPactive { get; private set; }

        protected readonly UnitInfo cooling, freecooling, heating, recovery;
        protected readonly int nominalVolt, unitVolt;
        protected readonly CalculationRules rule;
        protected readonly double glycolFreeSide, fanPressure;

        public AirToWater(UnitInfo cooling, UnitInfo freecooling, UnitInfo heating, UnitInfo recovery, int nominalVolt, int unitVolt, CalculationRules calculationRule = CalculationRules.none)
            : this(cooling, freecooling, heating, recovery, 0, double.NaN, nominalVolt, unitVolt, calculationRule) { }

        public AirToWater(UnitInfo cooling, UnitInfo freecooling, UnitInfo heating, UnitInfo recovery, int unitVolt, CalculationRules calculationRule)
            : this(cooling, freecooling, heating, recovery, 0, double.NaN, unitVolt, unitVolt, calculationRule) { }

        public AirToWater(UnitInfo cooling, UnitInfo freecooling, UnitInfo heating, UnitInfo recovery, double glycolFreeSidePercentage, double fanAvailablePressure, int unitVolt, CalculationRules calculationRule)
            : this(cooling, freecooling, heating, recovery, glycolFreeSidePercentage, fanAvailablePressure, unitVolt, unitVolt, calculationRule) { }

        /// <summary>
        /// glycolFreeSidePercentage: glycol of the free-cooling coil loop of glycol-free units;
        /// fanAvailablePressure: external static pressure of the fans (NaN: the one asked in the results).
        /// </summary>
        public AirToWater(UnitInfo cooling, UnitInfo freecooling, UnitInfo heating, UnitInfo recovery, double glycolFreeSidePercentage, double fanAvailablePressure, int nominalVolt, int unitVolt, CalculationRules calculationRule)
        {
            this.cooling = cooling; this.freecooling = freecooling; this.heating = heating; this.recovery = recovery;
            this.glycolFreeSide = glycolFreeSidePercentage; this.fanPressure = fanAvailablePressure;
            this.nominalVolt = nominalVolt; this.unitVolt = unitVolt; this.rule = calculationRule;
        }

        public void Run(sAWchiller ke)
        {
            RunWithoutRules(ke);
            ApplyCalculationRules(ke);
        }

        /// <summary>Rates every mode asked, without the EN 14511 corrections.</summary>
        public void RunWithoutRules(sAWchiller ke)
        {
            Messages.Clear();
            IsDCPactive = false;
            AirToWaterResults r = ke.Results;
            double esp = double.IsNaN(fanPressure) ? r.FanRequestedAvailablePressure : fanPressure;
            if (Rate(cooling, r.Cooling, OperatingMode.Cooling, eCalcWhere.Cooling, r.HeightASL, esp, null))
                r.Recovery_CoolData = r.Cooling.DeepCopy();
            if (r.Heating.WaterExchanger.CalcMethod == WaterExchangerResultsData.CalcWith.WaterFlowAsCooling)
                r.Heating.WaterExchanger.Flow_no_glycol = r.Cooling.WaterExchanger.Flow_no_glycol;
            Rate(heating, r.Heating, OperatingMode.Heating, eCalcWhere.Heating, r.HeightASL, esp, null);
            if (freecooling != null && r.FreeCooling.ToDo)
                Calculate_FreeCooling(freecooling, cooling, ke, glycolFreeSide, nominalVolt, unitVolt, r.HeightASL);
            // Recovery works beside cooling, at the cooling air temperature; without its own power
            // polynomial it takes the cooling power.
            if (recovery != null && r.Recovery.ToDo && r.Cooling.Status)
            {
                r.Recovery.AirExchanger.DryTemperature = r.Cooling.AirExchanger.DryTemperature;
                Rate(recovery, r.Recovery, OperatingMode.Heating, eCalcWhere.Recovery, r.HeightASL, esp, r.Cooling);
            }
        }

        /// <summary>EN 14511 corrections of the rated modes, unless the rule is none.</summary>
        public void ApplyCalculationRules(sAWchiller ke)
        {
            if (rule == CalculationRules.none) return;
            // The fans of units that are not ducted have no external pressure to correct for.
            if (!(DuctedFan || IsAxialDucted))
                foreach (var d in new[] { ke.Results.Cooling, ke.Results.Heating, ke.Results.FreeCooling })
                    d.AirExchanger.FanUnit.EffectivePressure = 0;
            CalculateEN14511(ke, IsPolyvalent);
        }

        /// <summary>Fan power ratio for the fan speed control at an air temperature (1 without data).</summary>
        public static double coeffDCPX(double[] coefficients, double airTemperature)
        {
            return coefficients == null ? 1 : CalculatePolynomial(airTemperature, 0, coefficients);
        }

        /// <summary>Fan power ratio for an external static pressure (1 without data).</summary>
        public static double coeffPSU(double[] coefficients, double pressure)
        {
            return coefficients == null ? 1 : CalculatePolynomial(pressure, 0, coefficients);
        }

        /// <summary>
        /// Rates one mode at the conditions of d. The cooling polynomials and envelopes take
        /// (water out, air), the heating ones (air, water out), as the part-load grid does.
        /// </summary>
        protected bool Rate(UnitInfo u, AirToWaterResults.Data d, OperatingMode mode, eCalcWhere where, double heightASL, double esp, AirToWaterResults.Data beside)
        {
            if (u == null || !d.ToDo || u.Capacity <= 0) return false;
            int before = Messages.Count;
            bool cool = mode == OperatingMode.Cooling;
            var w = d.WaterExchanger;
            double air = d.AirExchanger.DryTemperature;
            bool water = !double.IsNaN(u.WaterOut_temperature);
            // Units without evaporator (_EL) are rated at the evaporating temperature.
            double nomW = water ? u.WaterOut_temperature : u.Evaporating_temperature;
            if (water && w.CalcMethod == WaterExchangerResultsData.CalcWith.OutWaterTemperature)
                w.OutletTemperature = w.InletTemperature + (cool ? -1 : 1) * (w.ThermalStep > 0 ? w.ThermalStep : u.DT);
            double tw = water ? w.OutletTemperature : d.AirExchanger.EvaporatingTemperature;
            double x = cool ? tw : air, y = cool ? air : tw, nx = cool ? nomW : u.Air_temperature, ny = cool ? u.Air_temperature : nomW;
            if (beside != null) { x = tw; y = air; nx = nomW; ny = u.Air_temperature; }

            double fc = HasPerformanceTable && u.pt_capacity != null ? PerformanceTables.CalculatePoint(nx, ny, x, y, u.pt_capacity) : CalculatePolynomial(nx, ny, x, y, u.coeff_capacity);
            double fp = HasPerformanceTable && u.pt_power != null ? PerformanceTables.CalculatePoint(nx, ny, x, y, u.pt_power) : (u.coeff_power == null ? 1 : CalculatePolynomial(nx, ny, x, y, u.coeff_power));
            var fouling = cool ? CalculateEvaporatorFoulingFactor(w.Fouling) : CalculateCondenserFoulingFactor(w.Fouling);
            var altitude = CalculateAltitudeFactor(heightASL);

            // Fans: fan speed control (DCP) and external static pressure change the fan power.
            if (!double.IsNaN(u.DCPsetpoint) && (cool ? air < u.DCPsetpoint : air > u.DCPsetpoint) && beside == null) IsDCPactive = true;
            var fan = d.AirExchanger.FanUnit;
            fan.EffectivePressure = esp;
            fan.Flow = (int)(u.AirFlow * (u.coeff_airflow == null ? 1 : CalculatePolynomial(esp, 0, u.coeff_airflow)));
            fan.Power = (int)(u.FanPower * coeffDCPX(u.coeff_dcpx, air) * coeffPSU(u.coeff_psu, esp));

            double cap = u.Capacity * fc * fouling.Item1 * altitude.Item1;
            double pow = u.Power > 0 ? (u.Power - u.FanPower) * fp * fouling.Item2 * altitude.Item2 : beside?.Power_no_pumps ?? 0;
            if (HasOptionalXP10 && u.Power > 0)
            {
                if (!cool) cap += pow * 0.05;
                pow *= 1.05;
            }
            // Frost on the outdoor coil: the defrost cycles lower capacity and power below 7 °C.
            if (!cool && beside == null && air < 7)
            {
                var defrost = CalculateDefrostRates(air);
                cap *= defrost.Item1;
                pow *= defrost.Item2;
            }
            if (water)
                WaterSide(w, ref cap, ref pow, u.DT, u.DT_min, u.DT_max, u.Kcoefficient, u.Qmin, u.Qmax, cool ? ExchangersAs.Evaporator : ExchangersAs.Condenser, mode, where, Messages);
            pow += fan.Power;

            d.Capacity_no_glycol = (int)Math.Round(cap);
            d.Power_no_glycol = (int)Math.Round(pow);
            var glycol = new glycolData { Glycol = w.GlycolType, GlycolPercentage = w.Glycol, OperatingMode = mode };
            d.Capacity = (int)Math.Round(cap * glycol.GetCapacityCoefficient());
            d.Power_no_pumps = (int)Math.Round(pow * glycol.GetPowerCoefficient());
            double pumpCurrent;
            d.Power = d.Power_no_pumps + Pumps(d.Pumps, w, where, Messages, SkipPumpChangesByExcessiveGlycol, out pumpCurrent);
            d.Current = (u.Power > 0 || beside == null ? Current(u, d.Power_no_pumps, nominalVolt, unitVolt) : beside.Current) + pumpCurrent;

            d.Envelopes = u.envelopes ?? new List<Envelope>();
            int inside = Envelopes(x, y, d.Envelopes);
            if (u.checkMinimumFlowEnvelope && water && u.Qmin > 0 && inside >= 0)
            {
                double atMin = w.InletTemperature + (cool ? -1 : 1) * d.Capacity * 0.86 / u.Qmin;
                inside = Envelopes(cool ? atMin : x, cool ? y : atMin, d.Envelopes);
            }
            if (inside < 0) Messages.Add(new CalculationMessage { where = where, message = eCalcMessages.OutOfLimits });
            else if (d.Envelopes.Count > 0 && d.Envelopes[inside].Tag == "dcp" && beside == null) IsDCPactive = true;
            if (water && cool && w.Glycol < glycolData.GetMinimumGlycolByWater(w.OutletTemperature, w.GlycolType))
                Messages.Add(new CalculationMessage { where = where, message = eCalcMessages.TooLessGlycol });

            d.Status = SkipStatusOnErrors || !Messages.Skip(before).Any(m => !m.IsWarning);
            return d.Status;
        }

        /// <summary>Index of the envelope holding the point, 0 when there are no envelopes, -1 outside.</summary>
        internal static int Envelopes(double x, double y, List<Envelope> envelopes)
        {
            return envelopes.Count == 0 ? 0 : CheckEnvelope((float)x, (float)y, envelopes);
        }

        /// <summary>Current at the absorbed power, moved from the nominal voltage to the supply.</summary>
        internal static double Current(UnitInfo u, int power, int nominalVolt, int unitVolt)
        {
            return WaterToWater.Current(u.Current, u.Power, power, u.Voltage > 0 ? u.Voltage : nominalVolt, unitVolt);
        }

        /// <summary>
        /// Water side of an exchanger that moves cap W: the thermal step (asked, or from the asked
        /// flow), the thermal step corrections of capacity and power, the flow (with glycol), the
        /// pressure drops, the inlet temperature, and the flow and step limits.
        /// </summary>
        internal static void WaterSide(WaterExchangerResultsData w, ref double cap, ref double pow, double nominalDT, double dtMin, double dtMax, double K, double qmin, double qmax,
            ExchangersAs exchanger, OperatingMode mode, eCalcWhere where, List<CalculationMessage> messages, int askedFlow = 0)
        {
            bool evaporator = exchanger == ExchangersAs.Evaporator;
            var glycol = new glycolData { Glycol = w.GlycolType, GlycolPercentage = w.Glycol, OperatingMode = mode };
            if (askedFlow <= 0 && (w.CalcMethod == WaterExchangerResultsData.CalcWith.WaterFlow || w.CalcMethod == WaterExchangerResultsData.CalcWith.WaterFlowAsCooling))
                askedFlow = w.Flow_no_glycol > 0 ? w.Flow_no_glycol : w.Flow;
            double dt = askedFlow > 0 ? CalcDTx((int)cap, askedFlow, w.OutletTemperature, nominalDT, w.Glycol, w.GlycolType, exchanger)
                                      : (w.ThermalStep > 0 ? w.ThermalStep : nominalDT);
            double twm = AverageWaterTemperature(w.OutletTemperature, dt, exchanger);
            cap *= evaporator ? fcPf_Evap(dt, nominalDT) : fcPf_Cond(dt, nominalDT);
            pow *= evaporator ? fcPa_Evap(dt, nominalDT) : fcPa_Cond(dt, nominalDT);
            int q = askedFlow > 0 ? (int)(askedFlow / glycol.GetFlowCoefficient(twm)) : CalcQx((int)cap, dt, twm);
            w.ThermalStep = dt;
            w.InletTemperature = w.OutletTemperature + (evaporator ? dt : -dt);
            w.Flow_no_glycol = q;
            w.PressureDrops_no_glycol = double.IsNaN(K) ? 0 : CalcDPx(q, K, twm, mode);
            w.Flow = (int)(q * glycol.GetFlowCoefficient(twm));
            w.PressureDrops = Math.Round(w.PressureDrops_no_glycol * glycol.GetDropsCoefficient(twm), 2);
            if (w.Flow < qmin) messages.Add(new CalculationMessage { where = where, message = eCalcMessages.ExchangerTooLowFlow });
            if (w.Flow > qmax) messages.Add(new CalculationMessage { where = where, message = eCalcMessages.ExchangerTooHighFlow });
            if (Math.Round(dt, 2) < dtMin || Math.Round(dt, 2) > dtMax) messages.Add(new CalculationMessage { where = where, message = eCalcMessages.DeltaT });
        }

        /// <summary>Pump kit at the flow of the exchanger: effective pressure left, absorbed power (returned) and current.</summary>
        internal static int Pumps(List<pumpData> kit, WaterExchangerResultsData w, eCalcWhere where, List<CalculationMessage> messages, bool skipGlycolChanges, out double current)
        {
            current = 0;
            if (kit == null || kit.Count == 0) return 0;
            double available;
            Calculate_PlumbingKit(kit, out available, out current, w.Flow, w.InletTemperature, w.GlycolType, w.Glycol, where, messages, skipGlycolChanges);
            w.EffectivePressure = Math.Round(available - w.PressureDrops, 2);
            if (w.EffectivePressure < 0) messages.Add(new CalculationMessage { where = where, message = eCalcMessages.EffectivePressure_Pump });
            return kit.Sum(p => p.AbsorbedPower);
        }

        /// <summary>
        /// Free cooling at the free-cooling air temperature and inlet water: the coil capacity
        /// (glycol of the coil loop on glycol-free units, altitude), on the cooling water flow
        /// when there is one, the outlet water it reaches and the fan power.
        /// </summary>
        public void Calculate_FreeCooling(UnitInfo free, UnitInfo cool, sAWchiller ke, double glycolFreeSidePercentage, int nominalVolt, int unitVolt, double heightASL)
        {
            AirToWaterResults.Data d = ke.Results.FreeCooling;
            if (free == null || free.Capacity <= 0) return;
            int before = Messages.Count;
            var w = d.WaterExchanger;
            double air = d.AirExchanger.DryTemperature, tin = w.InletTemperature;
            double cap = free.Capacity * CalculatePolynomial(free.Air_temperature, free.WaterOut_temperature, air, tin, free.coeff_capacity) * CalculateAltitudeFactorFreeCooling(heightASL);
            if (glycolFreeSidePercentage > 0)
                cap *= new glycolData { Glycol = glycolData.GlycolType.Ethylene, GlycolPercentage = (int)glycolFreeSidePercentage }.GetCapacityCoefficient();
            if (IsVBlock && cool != null && cap > 0)
                cap *= CalcFreeCoolingVBlock(cool.Capacity, (int)cap, HighPerformanceFan);
            cap = Math.Max(0, cap);
            d.Capacity_no_glycol = (int)Math.Round(cap);
            cap *= new glycolData { Glycol = w.GlycolType, GlycolPercentage = w.Glycol }.GetCapacityCoefficient();
            int flow = ke.Results.Cooling.WaterExchanger.Flow > 0 ? ke.Results.Cooling.WaterExchanger.Flow
                     : CalcQx((int)cap, cool != null ? cool.DT : 5, AverageWaterTemperature(tin, cool != null ? cool.DT : 5, ExchangersAs.Evaporator, false));
            d.Capacity = (int)Math.Round(cap);
            w.Flow = w.Flow_no_glycol = flow;
            w.ThermalStep = flow > 0 ? Math.Round(cap * 0.86 / flow, 2) : 0;
            w.OutletTemperature = tin - w.ThermalStep;
            double twm = AverageWaterTemperature(tin, w.ThermalStep, ExchangersAs.Evaporator, false);
            w.PressureDrops = w.PressureDrops_no_glycol = double.IsNaN(free.Kcoefficient) ? 0 : CalcDPx(flow, free.Kcoefficient, twm, OperatingMode.Cooling);
            w.PressureDrops = Math.Round(w.PressureDrops * new glycolData { Glycol = w.GlycolType, GlycolPercentage = w.Glycol }.GetDropsCoefficient(twm), 2);
            d.AirExchanger.FanUnit.Power = free.FanPower;
            d.Power_no_pumps = d.Power_no_glycol = free.Power;
            double pumpCurrent;
            d.Power = d.Power_no_pumps + Pumps(d.Pumps, w, eCalcWhere.FreeCooling, Messages, SkipPumpChangesByExcessiveGlycol, out pumpCurrent);
            d.Current = WaterToWater.Current(free.Current, free.Power, free.Power, nominalVolt, unitVolt) + pumpCurrent;
            d.Envelopes = free.envelopes ?? new List<Envelope>();
            if (Envelopes(air, tin, d.Envelopes) < 0) Messages.Add(new CalculationMessage { where = eCalcWhere.FreeCooling, message = eCalcMessages.OutOfLimits });
            d.Status = SkipStatusOnErrors || !Messages.Skip(before).Any(m => !m.IsWarning);
        }

        /// <summary>
        /// The cooling mode at the asked capacity (Capacity_Asked, when below the full capacity):
        /// the part load the unit runs at, with its power, flow and drops.
        /// </summary>
        public void Calculate_TargetCapacity(eSelectionType selectionType, sAWchiller ke, string unitModel, string unitVersion, double Zfactor = 1)
        {
            AirToWaterResults.Data d = ke.Results.Cooling;
            if (cooling == null || !d.Status || d.Capacity_Asked <= 0 || d.Capacity_Asked >= d.Capacity) return;
            var rows = new List<partLoad.AirToWaterGridRow> { Row(d, 100, d.AirExchanger.DryTemperature, ke.Results.HeightASL) };
            var pl = new partLoad { hasOptionalXP10 = HasOptionalXP10 };
            if (!pl.CalculateWithTargetCapacity((int)Math.Round(100.0 * d.Capacity_Asked / d.Capacity), d.Capacity_Asked, ke.UnitCode, ke.UnitSize, unitModel, unitVersion, rows,
                cooling.Capacity, cooling.Power, cooling.DT, cooling.Kcoefficient, Zfactor, d.Pumps, partLoad.OperatingMode.Cooling, rule)) return;
            d.Capacity = rows[0].Capacity;
            d.Power = rows[0].Power;
            d.Current = Current(cooling, d.Power, nominalVolt, unitVolt);
            d.WaterExchanger.Flow = rows[0].WaterFlow;
            d.WaterExchanger.ThermalStep = rows[0].WaterDT;
            d.WaterExchanger.PressureDrops = rows[0].Drops;
        }

        /// <summary>Seasonal cooling points (EN 14825: 100/74/47/21 % at 35/30/25/20 °C) into EnergyAnalysis.Cooling.</summary>
        public void Calculate_Cooling_EnergyAnalysis(ref sAWchiller ke, string unitCode, string unitModel, string unitVersion, double nominalDT, double Zfactor = 1, double waterOut = double.NaN)
        {
            var d = ke.Results.Cooling;
            var rows = Grid(d, new[] { 100, 74, 47, 21 }, new[] { 35.0, 30, 25, 20 }, double.IsNaN(waterOut) ? d.WaterExchanger.OutletTemperature : waterOut, ke.Results.HeightASL);
            if (Grid(ke, unitCode, unitModel, unitVersion, rows, cooling, nominalDT, Zfactor, d.Pumps, partLoad.OperatingMode.Cooling))
                ke.EnergyAnalysis.Cooling.Add(rows);
        }

        /// <summary>Seasonal heating points (EN 14825 average climate: 88/54/35/15 % at -7/2/7/12 °C) into EnergyAnalysis.Heating.</summary>
        public void Calculate_Heating_EnergyAnalysis(ref sAWchiller ke, string unitCode, string unitModel, string unitVersion, double nominalDT, double Zfactor = 1, partLoad.OperatingMode mode = partLoad.OperatingMode.Heating)
        {
            var rows = HeatingGrid(ke, unitCode, unitModel, unitVersion, nominalDT, Zfactor, mode);
            if (rows != null) ke.EnergyAnalysis.Heating.Add(rows);
        }

        /// <summary>As the heating analysis, for polyvalent units heating on the two-pipe circuit.</summary>
        public void Calculate_2PipesHeating_EnergyAnalysis(ref sAWchiller ke, string unitCode, string unitModel, string unitVersion, double nominalDT, double Zfactor = 1)
        {
            var rows = HeatingGrid(ke, unitCode, unitModel, unitVersion, nominalDT, Zfactor, partLoad.OperatingMode.Heating);
            if (rows != null) ke.EnergyAnalysis.Polyvalent_2Pipes.Add(rows);
        }

        /// <summary>
        /// Free cooling over the air temperatures from 20 °C down to -10 °C, at the cooling load
        /// (times loadFactor): the share the coil covers (Load), the rest by the compressors at
        /// that air temperature, and the power of fans and compressors together.
        /// </summary>
        public void Calculate_FreeCooling_EnergyAnalysis(ref sAWchiller ke, string unitCode, string unitModel, string unitVersion, double nominalDT, double loadFactor, UnitInfo free, UnitInfo cool, int nominalVolt, int unitVolt)
        {
            if (free == null || cool == null || cool.Capacity <= 0) return;
            var rows = new List<partLoad.AirToWaterGridRow>();
            var d = ke.Results.FreeCooling;
            double demand = (ke.Results.Cooling.Capacity > 0 ? ke.Results.Cooling.Capacity : cool.Capacity) * loadFactor;
            for (double air = 20; air >= -10; air -= 5)
            {
                var row = Row(d, 100, air, ke.Results.HeightASL);
                row.WaterIn = d.WaterExchanger.InletTemperature;
                row.WaterDT = nominalDT;
                double byCoil = Math.Min(demand, Math.Max(0, free.Capacity * CalculatePolynomial(free.Air_temperature, free.WaterOut_temperature, air, row.WaterIn, free.coeff_capacity) * CalculateAltitudeFactorFreeCooling(row.HeightASL)));
                double mech = cool.Capacity * CalculatePolynomial(cool.WaterOut_temperature, cool.Air_temperature, row.WaterOut, air, cool.coeff_capacity);
                double compressors = mech > 0 ? cool.Power * (cool.coeff_power == null ? 1 : CalculatePolynomial(cool.WaterOut_temperature, cool.Air_temperature, row.WaterOut, air, cool.coeff_power)) * (demand - byCoil) / mech : 0;
                row.Load = demand > 0 ? (int)Math.Round(100 * byCoil / demand) : 0;
                row.Capacity = (int)Math.Round(demand);
                row.Power = (int)Math.Round(free.Power + compressors);
                row.EER = row.Power > 0 ? (double)row.Capacity / row.Power : 0;
                rows.Add(row);
            }
            ke.EnergyAnalysis.FreeCooling.Add(rows);
        }

        private List<partLoad.AirToWaterGridRow> HeatingGrid(sAWchiller ke, string unitCode, string unitModel, string unitVersion, double nominalDT, double Zfactor, partLoad.OperatingMode mode)
        {
            var d = ke.Results.Heating;
            var rows = Grid(d, new[] { 88, 54, 35, 15 }, new[] { -7.0, 2, 7, 12 }, d.WaterExchanger.OutletTemperature, ke.Results.HeightASL);
            return Grid(ke, unitCode, unitModel, unitVersion, rows, heating, nominalDT, Zfactor, d.Pumps, mode) ? rows : null;
        }

        private static partLoad.AirToWaterGridRow Row(AirToWaterResults.Data d, int load, double air, double heightASL)
        {
            var w = d.WaterExchanger;
            return new partLoad.AirToWaterGridRow { Load = load, AirTemperature = air, WaterOut = w.OutletTemperature, WaterDT = w.ThermalStep, Glycol = w.Glycol, GlycolType = w.GlycolType, Fouling = w.Fouling, HeightASL = heightASL };
        }

        private static List<partLoad.AirToWaterGridRow> Grid(AirToWaterResults.Data d, int[] loads, double[] airs, double waterOut, double heightASL)
        {
            return loads.Select((l, i) => { var r = Row(d, l, airs[i], heightASL); r.WaterOut = waterOut; return r; }).ToList();
        }

        private bool Grid(sAWchiller ke, string unitCode, string unitModel, string unitVersion, List<partLoad.AirToWaterGridRow> rows, UnitInfo u, double nominalDT, double Zfactor, List<pumpData> pumps, partLoad.OperatingMode mode)
        {
            if (u == null) return false;
            if (rows[0].WaterDT <= 0) rows[0].WaterDT = nominalDT;
            var pl = new partLoad { hasOptionalXP10 = HasOptionalXP10, CalculationMode = partLoad.CalculationModes.WaterFlow };
            var fan = mode == partLoad.OperatingMode.Cooling ? ke.Results.Cooling.AirExchanger.FanUnit : ke.Results.Heating.AirExchanger.FanUnit;
            var nominal = mode == partLoad.OperatingMode.Cooling ? ke.GeneralData.Cooling : ke.GeneralData.Heating;
            return pl.Calculate(unitCode, ke.UnitSize, unitModel, unitVersion, rows, u.Capacity, u.Power, nominalDT, u.Kcoefficient, Zfactor, pumps.DeepCopy(), mode, rule,
                u.FanPower, u.AirFlow, fan.EffectivePressure, nominal.AirExchanger.Efficiency);
        }
    }
}
