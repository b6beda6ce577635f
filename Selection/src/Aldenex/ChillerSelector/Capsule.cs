using System;
using System.Collections.Generic;
using System.Linq;

using zentaVio;
using static zentaVio.Generic;
using static Aldenex.ChillerSelector.Calculator;

namespace Aldenex.ChillerSelector
{
    /// <summary>
    /// Rates a capsule in its seven working modes: an air-to-water main unit that cools the plant
    /// water (cooling), heats the recovery water (recovery) or both, and a water-to-water booster
    /// unit that takes heat from the recovery loop (its outer exchanger) to make hot water (its
    /// inner exchanger). The operating points come from the results of the record; capacity,
    /// power, flows, drops, pumps, currents and the EN 14511 figures go back there. Each mode is
    /// rated only when its UnitInfo is given, each stage only when its results are to do.
    /// </summary>
    public class Capsule
    {
        /// <summary>
        /// Nominal data of one working mode; the polynomials give the ratio to the nominal values.
        /// Cooling polynomials and envelopes take (cooling water out, air), recovery ones (air,
        /// recovery water out), the booster ones (hot water out, recovery water out). Modes
        /// without air temperature work on water only: the other water takes the air's place.
        /// </summary>
        public class UnitInfo
        {
            public class Air { public double Temperature = double.NaN; }
            public class Exchanger
            {
                public double WaterOut_temperature = double.NaN, WaterStep = 5, WaterStep_min = double.NaN, WaterStep_max = double.NaN;
                public double Kcoefficient = double.NaN, Flow_min = double.NaN, Flow_max = double.NaN;
            }

            public int CoolingCapacity, CoolingPower, RecoveryCapacity, RecoveryPower, BoosterCapacity, BoosterPower;
            public double Current;
            public double[] coeff_cooling_capacity, coeff_cooling_power, coeff_recovery_capacity, coeff_recovery_power, coeff_booster_capacity, coeff_booster_power;
            public List<Envelope> cooling_envelopes = new List<Envelope>(), recovery_envelopes = new List<Envelope>(), booster_envelopes = new List<Envelope>();
            public Air air_exchanger = new Air();
            public Exchanger cooling_exchanger = new Exchanger(), recovery_exchanger = new Exchanger(), booster_exchanger = new Exchanger();
        }

        public List<CalculationMessage> Messages = new List<CalculationMessage>();
        public bool SkipStatusOnErrors, IsVBlock;
        /// <summary>R513A circuits absorb 5 % more power, which heating also gains as capacity.</summary>
        public CoolingCircuitType.GasTypes GasType_mainUnit, GasType_boosterUnit;
        /// <summary>Power (W) of the hot water tapping pump and of the recovery loop pump at its minimum and duty flow.</summary>
        public int TappingPump, LoopPump_Fmin, LoopPump_Fduty;

        protected readonly UnitInfo coolingOnly, recoveryOnly, boosterOnly, coolingAndRecovery, coolingAndBooster, recoveryAndBooster, coolingAndRecoveryAndBooster;
        protected readonly int nominalVolt, unitVolt;
        protected readonly CalculationRules rule;

        public Capsule(UnitInfo coolingOnly, UnitInfo recoveryOnly, UnitInfo boosterOnly, UnitInfo coolingAndRecovery, UnitInfo coolingAndBooster, UnitInfo recoveryAndBooster,
            UnitInfo coolingAndRecoveryAndBooster, int nominalVolt, int unitVolt, CalculationRules calculationRule)
        {
            this.coolingOnly = coolingOnly; this.recoveryOnly = recoveryOnly; this.boosterOnly = boosterOnly; this.coolingAndRecovery = coolingAndRecovery;
            this.coolingAndBooster = coolingAndBooster; this.recoveryAndBooster = recoveryAndBooster; this.coolingAndRecoveryAndBooster = coolingAndRecoveryAndBooster;
            this.nominalVolt = nominalVolt; this.unitVolt = unitVolt; this.rule = calculationRule;
        }

        /// <summary>
        /// Rates every mode and, unless the rule is none, applies EN 14511, which adds the pumps
        /// of the cooling and recovery loops itself. The loop pump runs at its duty flow while
        /// the booster alone takes the main unit's heat, at its minimum flow beside recovery.
        /// </summary>
        public void Run(sCapsule DS)
        {
            Messages.Clear();
            var m = DS.Results.WorkingModes;
            m.CoolingOnly.TotalAbsorbedPower = Mode(coolingOnly, m.CoolingOnly.Cooling, null, null, false, out m.CoolingOnly.TotalCurrent);
            m.RecoveryOnly.TotalAbsorbedPower = Mode(recoveryOnly, null, m.RecoveryOnly.Recovery, null, false, out m.RecoveryOnly.TotalCurrent);
            m.BoosterOnly.TotalAbsorbedPower = Mode(boosterOnly, null, m.BoosterOnly.Recovery, m.BoosterOnly.Booster, true, out m.BoosterOnly.TotalCurrent);
            m.CoolingAndRecovery.TotalAbsorbedPower = Mode(coolingAndRecovery, m.CoolingAndRecovery.Cooling, m.CoolingAndRecovery.Recovery, null, false, out m.CoolingAndRecovery.TotalCurrent);
            m.CoolingAndBooster.TotalAbsorbedPower = Mode(coolingAndBooster, m.CoolingAndBooster.Cooling, null, m.CoolingAndBooster.Booster, true, out m.CoolingAndBooster.TotalCurrent);
            m.RecoveryAndBooster.TotalAbsorbedPower = Mode(recoveryAndBooster, null, m.RecoveryAndBooster.Recovery, m.RecoveryAndBooster.Booster, false, out m.RecoveryAndBooster.TotalCurrent);
            m.CoolingAndRecoveryAndBooster.TotalAbsorbedPower = Mode(coolingAndRecoveryAndBooster, m.CoolingAndRecoveryAndBooster.Cooling, m.CoolingAndRecoveryAndBooster.Recovery,
                m.CoolingAndRecoveryAndBooster.Booster, false, out m.CoolingAndRecoveryAndBooster.TotalCurrent);
            if (rule != CalculationRules.none) CalculateEN14511(DS);
        }

        /// <summary>One working mode: its stages (c cooling, r recovery, b booster; null where the mode has none) and the total power (returned) and current.</summary>
        private int Mode(UnitInfo u, AirToWaterResults.Data c, AirToWaterResults.Data r, WaterToWaterResults.Data b, bool loopAtDuty, out double current)
        {
            current = 0;
            if (u == null) return 0;
            int before = Messages.Count, nominal = u.CoolingPower + u.RecoveryPower + u.BoosterPower;
            bool air = !double.IsNaN(u.air_exchanger.Temperature);
            double total = 0, kits = 0, pumpCurrent;
            // The results of a cooling or recovery stage, with its pumps: their power is returned.
            double Finish(AirToWaterResults.Data d, int cap, int capNoGlycol, double pow, List<Envelope> envelopes, eCalcWhere where)
            {
                d.Capacity = cap; d.Capacity_no_glycol = capNoGlycol; d.Power_no_pumps = (int)Math.Round(pow); d.Envelopes = envelopes;
                double pumps = AirToWater.Pumps(d.Pumps, d.WaterExchanger, where, Messages, false, out double stageCurrent);
                d.Power = d.Power_no_pumps + (int)pumps;
                d.Current = WaterToWater.Current(u.Current, nominal, d.Power_no_pumps, nominalVolt, unitVolt) + stageCurrent;
                return pumps;
            }
            if (c != null && c.ToDo && u.CoolingCapacity > 0)
            {
                double y = air ? c.AirExchanger.DryTemperature : r.WaterExchanger.OutletTemperature, ny = air ? u.air_exchanger.Temperature : u.recovery_exchanger.WaterOut_temperature;
                int cap, capNoGlycol;
                double pow = Stage(c.WaterExchanger, u.cooling_exchanger, u.CoolingCapacity, u.CoolingPower, u.coeff_cooling_capacity, u.coeff_cooling_power,
                    u.cooling_exchanger.WaterOut_temperature, ny, c.WaterExchanger.OutletTemperature, y, u.cooling_envelopes, GasType_mainUnit, true, eCalcWhere.Cooling, out capNoGlycol, out cap);
                total += pow; kits += Finish(c, cap, capNoGlycol, pow, u.cooling_envelopes, eCalcWhere.Cooling); current += c.Current;
            }
            if (r != null && r.ToDo && u.RecoveryCapacity > 0)
            {
                double x = air ? r.AirExchanger.DryTemperature : c.WaterExchanger.OutletTemperature, nx = air ? u.air_exchanger.Temperature : u.cooling_exchanger.WaterOut_temperature;
                int cap, capNoGlycol;
                double pow = Stage(r.WaterExchanger, u.recovery_exchanger, u.RecoveryCapacity, u.RecoveryPower, u.coeff_recovery_capacity, u.coeff_recovery_power,
                    nx, u.recovery_exchanger.WaterOut_temperature, x, r.WaterExchanger.OutletTemperature, u.recovery_envelopes, GasType_mainUnit, false, eCalcWhere.CPS_MediumHeating, out capNoGlycol, out cap);
                total += pow; kits += Finish(r, cap, capNoGlycol, pow, u.recovery_envelopes, eCalcWhere.CPS_MediumHeating); current += r.Current;
            }
            if (b != null && b.ToDo && u.BoosterCapacity > 0)
            {
                int cap, capNoGlycol;
                double pow = Stage(b.InnerExchanger, u.booster_exchanger, u.BoosterCapacity, u.BoosterPower, u.coeff_booster_capacity, u.coeff_booster_power,
                    u.booster_exchanger.WaterOut_temperature, u.recovery_exchanger.WaterOut_temperature, b.InnerExchanger.OutletTemperature, b.OuterExchanger.OutletTemperature,
                    u.booster_envelopes, GasType_boosterUnit, false, eCalcWhere.CPS_HighHeating, out capNoGlycol, out cap);
                // The recovery loop gives the booster its heat: the capacity less the power.
                double heat = capNoGlycol - pow, none = 0, outerCurrent = 0;
                var e = u.recovery_exchanger;
                AirToWater.WaterSide(b.OuterExchanger, ref heat, ref none, e.WaterStep, e.WaterStep_min, e.WaterStep_max, e.Kcoefficient, e.Flow_min, e.Flow_max,
                    ExchangersAs.Condenser, OperatingMode.Heating, eCalcWhere.CPS_HighHeating, Messages);
                b.Capacity = cap; b.Capacity_no_glycol = capNoGlycol; b.Power_no_pumps = (int)Math.Round(pow); b.Envelopes = u.booster_envelopes;
                // Without a recovery stage the loop pumps are the booster's outer ones, which EN 14511 counts.
                double pumps = AirToWater.Pumps(b.InnerPumps, b.InnerExchanger, eCalcWhere.CPS_HighHeating, Messages, false, out pumpCurrent);
                double loop = r == null ? AirToWater.Pumps(b.OuterPumps, b.OuterExchanger, eCalcWhere.CPS_HighHeating, Messages, false, out outerCurrent) : 0;
                b.Power = b.Power_no_pumps + (int)(pumps + loop);
                b.Current = WaterToWater.Current(u.Current, nominal, b.Power_no_pumps, nominalVolt, unitVolt) + pumpCurrent + outerCurrent;
                total += pow + pumps + TappingPump + (loopAtDuty ? LoopPump_Fduty : LoopPump_Fmin); kits += loop; current += b.Current;
            }
            bool status = SkipStatusOnErrors || !Messages.Skip(before).Any(x => !x.IsWarning);
            if (c != null) c.Status = status;
            if (r != null) r.Status = status;
            if (b != null) b.Status = status;
            return (int)Math.Round(total + (rule == CalculationRules.none ? kits : 0));
        }

        /// <summary>
        /// One stage at (x, y): capacity and power from the polynomials (1 without them), fouling
        /// and gas, the water side of its exchanger, glycol and envelopes. Returns the power.
        /// </summary>
        private double Stage(WaterExchangerResultsData w, UnitInfo.Exchanger e, int capacity, int power, double[] cc, double[] cp, double nx, double ny, double x, double y,
            List<Envelope> envelopes, CoolingCircuitType.GasTypes gas, bool cool, eCalcWhere where, out int capNoGlycol, out int cap)
        {
            var fouling = cool ? CalculateEvaporatorFoulingFactor(w.Fouling) : CalculateCondenserFoulingFactor(w.Fouling);
            double c = capacity * (cc == null ? 1 : CalculatePolynomial(nx, ny, x, y, cc)) * fouling.Item1;
            double p = power * (cp == null ? 1 : CalculatePolynomial(nx, ny, x, y, cp)) * fouling.Item2;
            if (gas == CoolingCircuitType.GasTypes.R513A)
            {
                if (!cool) c += p * 0.05;
                p *= 1.05;
            }
            var mode = cool ? OperatingMode.Cooling : OperatingMode.Heating;
            AirToWater.WaterSide(w, ref c, ref p, e.WaterStep, e.WaterStep_min, e.WaterStep_max, e.Kcoefficient, e.Flow_min, e.Flow_max, cool ? ExchangersAs.Evaporator : ExchangersAs.Condenser, mode, where, Messages);
            var glycol = new glycolData { Glycol = w.GlycolType, GlycolPercentage = w.Glycol, OperatingMode = mode };
            capNoGlycol = (int)Math.Round(c);
            cap = (int)Math.Round(c * glycol.GetCapacityCoefficient());
            if (AirToWater.Envelopes(x, y, envelopes ?? new List<Envelope>()) < 0) Messages.Add(new CalculationMessage { where = where, message = eCalcMessages.OutOfLimits });
            if (cool && w.Glycol < glycolData.GetMinimumGlycolByWater(w.OutletTemperature, w.GlycolType))
                Messages.Add(new CalculationMessage { where = where, message = eCalcMessages.TooLessGlycol });
            return p * glycol.GetPowerCoefficient();
        }
    }
}
