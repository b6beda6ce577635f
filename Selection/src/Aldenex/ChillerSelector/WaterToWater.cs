using System;
using System.Collections.Generic;
using System.Linq;

using zentaVio;
using static zentaVio.Generic;
using static Aldenex.ChillerSelector.Calculator;

namespace Aldenex.ChillerSelector
{
    /// <summary>
    /// Rates a water-to-water unit at the operating points held in the results of its record:
    /// capacity, absorbed power, current, flows and pressure drops of the inner (plant) and outer
    /// (source) exchangers, pumps and the EN 14511 figures. The inner exchanger serves the plant:
    /// it is cooled in cooling and heated in heating. Limits passed are reported in Messages.
    /// </summary>
    public class WaterToWater
    {
        /// <summary>Nominal data of one working mode; the polynomials give the ratio to the nominal values.</summary>
        public class UnitInfo
        {
            public class Exchanger
            {
                public double WaterOut_temperature = double.NaN;
                public double DT = 5, DT_min = double.NaN, DT_max = double.NaN;
                public double Kcoefficient = double.NaN, Qmin = double.NaN, Qmax = double.NaN;
            }

            public int Capacity;
            public int Power;
            public double Current;
            public int Voltage;
            /// <summary>Units without condenser (CL) are rated at this condensing temperature.</summary>
            public double Condensing_temperature = double.NaN;
            /// <summary>The polynomials take (outer, inner) in cooling and (inner, outer) in heating.</summary>
            public bool hasReversedPolinomial;
            public double[] coeff_capacity, coeff_power;
            public List<Envelope> envelopes = new List<Envelope>();
            public Exchanger inner_exchanger = new Exchanger();
            public Exchanger outer_exchanger = new Exchanger();
        }

        public List<CalculationMessage> Messages = new List<CalculationMessage>();
        public bool SkipStatusOnErrors, IsWaterReversible, IsPolyvalent, HasOptionalXP10;
        public CoolingCircuitType.GasTypes GasType;
        public WaterExchangerType.ExchangerType EvaporatorType;

        protected readonly UnitInfo cooling, jolly, heating, recovery, waterStation;
        protected readonly int nominalVolt, unitVolt;
        protected readonly CalculationRules rule;

        /// <summary>jolly: the heating of polyvalent units while they cool; waterStation: the free-cooling water station.</summary>
        public WaterToWater(UnitInfo cooling, UnitInfo jolly = null, UnitInfo heating = null, UnitInfo recovery = null, UnitInfo waterStation = null,
            int nominalVolt = 0, int unitVolt = 0, CalculationRules calculationRule = CalculationRules.none)
        {
            this.cooling = cooling; this.jolly = jolly; this.heating = heating; this.recovery = recovery; this.waterStation = waterStation;
            this.nominalVolt = nominalVolt; this.unitVolt = unitVolt; this.rule = calculationRule;
        }

        public WaterToWater(UnitInfo cooling, UnitInfo jolly, UnitInfo heating, UnitInfo recovery, UnitInfo waterStation, int unitVolt, CalculationRules calculationRule)
            : this(cooling, jolly, heating, recovery, waterStation, unitVolt, unitVolt, calculationRule) { }

        public void Run(sWWchiller DS)
        {
            RunWithoutRules(DS);
            ApplyCalculationRules(DS);
        }

        /// <summary>Rates every mode asked, without the EN 14511 corrections.</summary>
        public void RunWithoutRules(sWWchiller DS)
        {
            Messages.Clear();
            WaterToWaterResults r = DS.Results;
            if (Rate(cooling, r.Cooling, OperatingMode.Cooling, eCalcWhere.Cooling, null))
                r.Recovery_CoolData = r.Cooling.DeepCopy();
            Rate(heating, r.Heating, OperatingMode.Heating, eCalcWhere.Heating, null);
            Rate(jolly, r.JollyData, OperatingMode.Heating, eCalcWhere.Heating, null);
            if (r.Cooling.Status) Rate(recovery, r.Recovery, OperatingMode.Heating, eCalcWhere.Recovery, r.Cooling);
        }

        /// <summary>EN 14511 corrections of the rated modes, unless the rule is none.</summary>
        public void ApplyCalculationRules(sWWchiller DS)
        {
            if (rule != CalculationRules.none) CalculateEN14511(DS, IsPolyvalent, IsWaterReversible);
        }

        /// <summary>
        /// Outlet water of the outer exchanger to look the polynomials up with: the one given, or
        /// the inlet moved by the thermal step (the nominal one when none is given); the outer
        /// water warms in cooling and cools in heating.
        /// </summary>
        public static double CalculatePolynomialOutletWater(double inletTemperature, double outletTemperature, double nominalDT, double thermalStep, OperatingMode mode)
        {
            if (!double.IsNaN(outletTemperature) && outletTemperature != 0) return outletTemperature;
            return inletTemperature + (mode == OperatingMode.Cooling ? 1 : -1) * (thermalStep > 0 ? thermalStep : nominalDT);
        }

        /// <summary>Current at an absorbed power, moved from the nominal voltage to the supply voltage.</summary>
        internal static double Current(double nominalCurrent, int nominalPower, int power, int fromVolts, int toVolts)
        {
            double current = nominalPower > 0 ? nominalCurrent * power / nominalPower : nominalCurrent;
            return fromVolts > 0 && toVolts > 0 ? RemapCurrent(current, fromVolts, toVolts) : current;
        }

        /// <summary>
        /// Rates one mode at the conditions of d. beside: the cooling the recovery works with (the
        /// recovery condenser replaces the outer exchanger; without a power of its own the
        /// recovery takes the cooling power).
        /// </summary>
        protected bool Rate(UnitInfo u, WaterToWaterResults.Data d, OperatingMode mode, eCalcWhere where, WaterToWaterResults.Data beside)
        {
            if (u == null || !d.ToDo || u.Capacity <= 0) return false;
            int before = Messages.Count;
            bool cool = mode == OperatingMode.Cooling;
            var plant = d.InnerExchanger;
            var source = beside != null ? beside.OuterExchanger : d.OuterExchanger;
            UnitInfo.Exchanger plantInfo = u.inner_exchanger, sourceInfo = u.outer_exchanger;
            bool condenser = !double.IsNaN(u.Condensing_temperature);

            // Envelopes take (inner, outer) in cooling and (outer, inner) in heating; the
            // polynomials too, but as in cooling for water-reversible units, whose refrigerant
            // circuit does not reverse, and the other way round when hasReversedPolinomial.
            double tSource = condenser ? source.CondensingTemperature : source.OutletTemperature;
            double nSource = condenser ? u.Condensing_temperature : sourceInfo.WaterOut_temperature;
            double ex = cool ? plant.OutletTemperature : tSource, ey = cool ? tSource : plant.OutletTemperature;
            double x = plant.OutletTemperature, y = tSource, nx = plantInfo.WaterOut_temperature, ny = nSource;
            if ((cool || IsWaterReversible) == u.hasReversedPolinomial) { x = tSource; y = plant.OutletTemperature; nx = nSource; ny = plantInfo.WaterOut_temperature; }

            var fouling = cool ? CalculateEvaporatorFoulingFactor(plant.Fouling) : CalculateCondenserFoulingFactor(plant.Fouling);
            double cap = u.Capacity * CalculatePolynomial(nx, ny, x, y, u.coeff_capacity) * fouling.Item1;
            double pow = u.Power > 0 ? u.Power * (u.coeff_power == null ? 1 : CalculatePolynomial(nx, ny, x, y, u.coeff_power)) * fouling.Item2 : beside?.Power_no_pumps ?? 0;
            // XP10 (R513A) circuits: 5 % more power, which heating also gains as capacity.
            if ((HasOptionalXP10 || GasType == CoolingCircuitType.GasTypes.R513A) && u.Power > 0)
            {
                if (!cool) cap += pow * 0.05;
                pow *= 1.05;
            }
            ExchangersAs plantAs = cool ? ExchangersAs.Evaporator : ExchangersAs.Condenser;
            AirToWater.WaterSide(plant, ref cap, ref pow, plantInfo.DT, plantInfo.DT_min, plantInfo.DT_max, plantInfo.Kcoefficient, plantInfo.Qmin, plantInfo.Qmax, plantAs, mode, where, Messages);
            if (!condenser && beside == null)
            {
                // The source exchanger carries the capacity plus the power in cooling, minus it in heating.
                double heat = cool ? cap + pow : cap - pow, none = 0;
                AirToWater.WaterSide(source, ref heat, ref none, sourceInfo.DT, sourceInfo.DT_min, sourceInfo.DT_max, sourceInfo.Kcoefficient, sourceInfo.Qmin, sourceInfo.Qmax,
                    cool ? ExchangersAs.Condenser : ExchangersAs.Evaporator, cool ? OperatingMode.Heating : OperatingMode.Cooling, where, Messages);
            }

            d.Capacity_no_glycol = (int)Math.Round(cap);
            d.Power_no_glycol = (int)Math.Round(pow);
            var glycol = new glycolData { Glycol = plant.GlycolType, GlycolPercentage = plant.Glycol, OperatingMode = mode };
            d.Capacity = (int)Math.Round(cap * glycol.GetCapacityCoefficient());
            d.Power_no_pumps = (int)Math.Round(pow * glycol.GetPowerCoefficient());
            double innerCurrent, outerCurrent = 0;
            d.Power = d.Power_no_pumps + AirToWater.Pumps(d.InnerPumps, d.InnerExchanger, where, Messages, false, out innerCurrent);
            if (beside == null) d.Power += AirToWater.Pumps(d.OuterPumps, d.OuterExchanger, where, Messages, false, out outerCurrent);
            d.Current = (u.Power > 0 || beside == null ? Current(u.Current, u.Power, d.Power_no_pumps, u.Voltage > 0 ? u.Voltage : nominalVolt, unitVolt) : beside.Current)
                + innerCurrent + outerCurrent;

            d.Envelopes = u.envelopes ?? new List<Envelope>();
            if (AirToWater.Envelopes(ex, ey, d.Envelopes) < 0) Messages.Add(new CalculationMessage { where = where, message = eCalcMessages.OutOfLimits });
            // The evaporator outlet must not freeze with the glycol it has.
            var evaporator = cool ? plant : source;
            if (!(condenser && !cool) && beside == null && evaporator.Glycol < glycolData.GetMinimumGlycolByWater(evaporator.OutletTemperature, evaporator.GlycolType))
                Messages.Add(new CalculationMessage { where = where, message = eCalcMessages.TooLessGlycol });

            d.Status = SkipStatusOnErrors || !Messages.Skip(before).Any(m => !m.IsWarning);
            return d.Status;
        }

        /// <summary>
        /// The cooling mode at the asked capacity (Capacity_Asked, when below the full capacity):
        /// the part load the unit runs at, with its power, flows and drops.
        /// </summary>
        public void Calculate_TargetCapacity(eSelectionType selectionType, sWWchiller DS, string unitModel, string unitVersion, double outerMinTemp, double Zfactor = 1)
        {
            var d = DS.Results.Cooling;
            if (cooling == null || !d.Status || d.Capacity_Asked <= 0 || d.Capacity_Asked >= d.Capacity) return;
            var rows = new List<partLoad.WaterToWaterGridRow> { Row(d, 100, d.OuterExchanger.InletTemperature) };
            bool outerMinError;
            var pl = new partLoad { hasOptionalXP10 = HasOptionalXP10 };
            partLoad.hasReversedPolynomial = cooling.hasReversedPolinomial;
            if (!pl.CalculateWithTargetCapacity((int)Math.Round(100.0 * d.Capacity_Asked / d.Capacity), d.Capacity_Asked, DS.UnitCode, DS.UnitSize, unitModel, unitVersion, rows,
                cooling.Capacity, cooling.Power, cooling.outer_exchanger.DT, cooling.inner_exchanger.DT, outerMinTemp, out outerMinError,
                cooling.outer_exchanger.Kcoefficient, cooling.inner_exchanger.Kcoefficient, 1, Zfactor, d.OuterPumps, d.InnerPumps, IsWaterReversible, partLoad.OperatingMode.Cooling, rule)) return;
            if (outerMinError) Messages.Add(new CalculationMessage { where = eCalcWhere.Cooling, message = eCalcMessages.OutOfLimits });
            d.Capacity = rows[0].Capacity;
            d.Power = rows[0].Power;
            d.Current = Current(cooling.Current, cooling.Power, d.Power, cooling.Voltage > 0 ? cooling.Voltage : nominalVolt, unitVolt);
            d.InnerExchanger.Flow = rows[0].InnerWaterFlow;
            d.InnerExchanger.PressureDrops = rows[0].InnerDrops;
            d.OuterExchanger.Flow = rows[0].OuterWaterFlow;
            d.OuterExchanger.OutletTemperature = rows[0].OuterWaterOut;
            d.OuterExchanger.PressureDrops = rows[0].OuterDrops;
        }

        /// <summary>Seasonal cooling points (100/74/47/21 % at 30/26/22/18 °C source inlet) into EnergyAnalysis.Cooling.</summary>
        public void Calculate_Cooling_EnergyAnalysis(ref sWWchiller DS, string unitCode, string unitModel, string unitVersion, double outerDT, double innerDT, double outerMinTemp, double Zfactor = 1, bool withPumps = true)
        {
            var rows = Analysis(DS, DS.Results.Cooling, cooling, new[] { 100, 74, 47, 21 }, new[] { 30.0, 26, 22, 18 }, unitCode, unitModel, unitVersion, outerDT, innerDT, outerMinTemp, Zfactor, withPumps, partLoad.OperatingMode.Cooling);
            if (rows != null) DS.EnergyAnalysis.Cooling.Add(rows);
        }

        /// <summary>Seasonal heating points (88/54/35/15 % at the source inlet asked) into EnergyAnalysis.Heating.</summary>
        public void Calculate_Heating_EnergyAnalysis(ref sWWchiller DS, string unitCode, string unitModel, string unitVersion, double outerDT, double innerDT, double outerMinTemp, double Zfactor = 1, bool withPumps = true)
        {
            double tin = DS.Results.Heating.OuterExchanger.InletTemperature;
            var rows = Analysis(DS, DS.Results.Heating, heating, new[] { 88, 54, 35, 15 }, new[] { tin, tin, tin, tin }, unitCode, unitModel, unitVersion, outerDT, innerDT, outerMinTemp, Zfactor, withPumps, partLoad.OperatingMode.Heating);
            if (rows != null) DS.EnergyAnalysis.Heating.Add(rows);
        }

        private List<partLoad.WaterToWaterGridRow> Analysis(sWWchiller DS, WaterToWaterResults.Data d, UnitInfo u, int[] loads, double[] outerIn, string unitCode, string unitModel, string unitVersion,
            double outerDT, double innerDT, double outerMinTemp, double Zfactor, bool withPumps, partLoad.OperatingMode mode)
        {
            if (u == null || !d.Status) return null;
            var rows = loads.Select((l, i) => Row(d, l, outerIn[i])).ToList();
            if (rows[0].InnerWaterDt <= 0) rows[0].InnerWaterDt = innerDT;
            if (rows[0].OuterWaterDt <= 0) rows[0].OuterWaterDt = outerDT;
            bool outerMinError;
            var pl = new partLoad { hasOptionalXP10 = HasOptionalXP10, CalculationMode = partLoad.CalculationModes.WaterFlow };
            partLoad.hasReversedPolynomial = u.hasReversedPolinomial;
            bool done = pl.Calculate(unitCode, DS.UnitSize, unitModel, unitVersion, rows, u.Capacity, u.Power, outerDT, innerDT, outerMinTemp, out outerMinError,
                u.outer_exchanger.Kcoefficient, u.inner_exchanger.Kcoefficient, 1, Zfactor,
                withPumps ? d.OuterPumps.DeepCopy() : new List<pumpData>(), withPumps ? d.InnerPumps.DeepCopy() : new List<pumpData>(), IsWaterReversible, mode, rule);
            return done ? rows : null;
        }

        private static partLoad.WaterToWaterGridRow Row(WaterToWaterResults.Data d, int load, double outerIn)
        {
            WaterExchangerResultsData o = d.OuterExchanger, i = d.InnerExchanger;
            return new partLoad.WaterToWaterGridRow
            {
                Load = load, OuterWaterIn = outerIn, OuterWaterDt = o.ThermalStep, OuterGlycol = o.Glycol, OuterGlycolType = o.GlycolType, OuterFouling = o.Fouling,
                InnerWaterOut = i.OutletTemperature, InnerWaterDt = i.ThermalStep, InnerGlycol = i.Glycol, InnerGlycolType = i.GlycolType, InnerFouling = i.Fouling
            };
        }

        /// <summary>
        /// The water station beside the cooling: in cooling it carries the plant and source water
        /// of the unit; in free cooling its dry cooler cools the plant water, with the capacity of
        /// its polynomial (ratio to the nominal capacity) at the plant and dry cooler inlets, on
        /// the nominal flows. Pressure drops follow the nominal ones with the square of the flow.
        /// </summary>
        public void Calculate_WaterStation(UnitInfo station, sWaterStation wst, WaterToWaterResults.Data coolingData)
        {
            if (station == null || wst == null || coolingData == null) return;
            int before = Messages.Count;
            var c = wst.Results.Cooling;
            c.Capacity = coolingData.Capacity;
            c.Power = coolingData.Power;
            c.Current = coolingData.Current;
            Side(c.Plant, coolingData.InnerExchanger.InletTemperature, coolingData.InnerExchanger.OutletTemperature, coolingData.InnerExchanger.Flow, coolingData.InnerExchanger.Glycol, coolingData.InnerExchanger.GlycolType);
            Side(c.DryCooler, coolingData.OuterExchanger.OutletTemperature, coolingData.OuterExchanger.InletTemperature, coolingData.OuterExchanger.Flow, coolingData.OuterExchanger.Glycol, coolingData.OuterExchanger.GlycolType);

            var f = wst.Results.FreeCooling;
            var plant = f.Plant; var dry = f.DryCooler;
            double x = plant.InletTemperature, y = dry.InletTemperature, nx = station.inner_exchanger.WaterOut_temperature, ny = station.outer_exchanger.WaterOut_temperature;
            if (station.hasReversedPolinomial) { x = dry.InletTemperature; y = plant.InletTemperature; nx = ny; ny = station.inner_exchanger.WaterOut_temperature; }
            f.Capacity = Math.Max(0, (int)Math.Round((station.Capacity > 0 ? station.Capacity : f.NominalCapacity) * CalculatePolynomial(nx, ny, x, y, station.coeff_capacity)));
            int plantFlow = plant.NominalFlow > 0 ? plant.NominalFlow : coolingData.InnerExchanger.Flow, dryFlow = dry.NominalFlow > 0 ? dry.NominalFlow : plantFlow;
            Side(plant, plant.InletTemperature, plant.InletTemperature - (plantFlow > 0 ? f.Capacity * 0.86 / plantFlow : 0), plantFlow, plant.Glycol, plant.GlycolType);
            Side(dry, dry.InletTemperature, dry.InletTemperature + (dryFlow > 0 ? f.Capacity * 0.86 / dryFlow : 0), dryFlow, dry.Glycol, dry.GlycolType);

            double current, dryCurrent;
            f.Power = Pumps(wst.Results.Plant_PumpKit, plant, out current) + Pumps(wst.Results.DryCooler_PumpKit, dry, out dryCurrent);
            f.Current = current + dryCurrent;
            wst.Status = SkipStatusOnErrors || !Messages.Skip(before).Any(m => !m.IsWarning);
        }

        private static void Side(WaterStationResults.Data.waterSide s, double tin, double tout, int flow, int glycol, glycolData.GlycolType type)
        {
            s.InletTemperature = tin;
            s.OutletTemperature = Math.Round(tout, 2);
            s.ThermalStep = Math.Round(Math.Abs(tin - tout), 2);
            s.Glycol = glycol;
            s.GlycolType = type;
            var g = new glycolData { Glycol = type, GlycolPercentage = glycol };
            double twm = (tin + tout) / 2;
            s.Flow_nogly = flow;
            s.Flow = (int)(flow * g.GetFlowCoefficient(twm));
            double k = CalcKcoeff(s.NominalFlow, s.NominalPressureDrops);
            s.PressureDrops_nogly = CalcDPx(flow, k);
            s.PressureDrops = Math.Round(s.PressureDrops_nogly * g.GetDropsCoefficient(twm), 2);
        }

        /// <summary>Pump kit of a side of the station: its absorbed power (returned), current and effective pressure.</summary>
        private int Pumps(List<pumpData> kit, WaterStationResults.Data.waterSide s, out double current)
        {
            var e = new WaterExchangerResultsData { Flow = s.Flow, InletTemperature = s.InletTemperature, Glycol = s.Glycol, GlycolType = s.GlycolType, PressureDrops = s.PressureDrops };
            int power = AirToWater.Pumps(kit, e, eCalcWhere.WST, Messages, false, out current);
            s.EffectivePressure = e.EffectivePressure;
            return power;
        }
    }
}
