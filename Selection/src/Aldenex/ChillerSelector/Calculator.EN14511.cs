/*
 * Corrects chiller performance results for the EN14511 rating rules by folding the effect of water
 * pumps and fans into capacity and absorbed power. Entry points for air-to-water, water-to-water
 * and capsule units copy each mode's capacity and power into local doubles and pass them by ref to
 * an overload that applies the correction. They then write the results back truncated to int. The
 * core overloads branch on the CalculationRules value (2004, 2011, 2013, or 2018 together with
 * 2022) and on whether a pump kit list has any entries, which decides whether available head or
 * pressure drop feeds the pump contribution. Results are changed in place and each call starts
 * from the stored values, so running a mode twice adds its pump and fan terms twice.
 */
using System;
using System.Collections.Generic;

namespace Aldenex.ChillerSelector
{
    /// <summary>
    /// Static class that represents the calculator 
    /// </summary>
    public static partial class Calculator
    {
        #region AIR TO WATER (AW)
        #region EN14511
        /// <summary>
        /// Standard calculation of a AW chiller
        /// </summary>
        /// <param name="ds_unit"></param>
        /// <param name="isPolyvalent"></param>
        public static void CalculateEN14511(sAWchiller ds_unit, bool isPolyvalent)
        {
            //Cooling
            CalculateEN14511(ds_unit.Results.Cooling, ds_unit.GeneralData.Cooling.AirExchanger.Efficiency, OperatingMode.Cooling, ds_unit.CalculationRule);

            //Heating
            CalculateEN14511(ds_unit.Results.Heating, ds_unit.GeneralData.Heating.AirExchanger.Efficiency, OperatingMode.Heating, ds_unit.CalculationRule);

            // Polyvalent units have extra modes. Free-cooling and the combined
            // chiller-plus-recovery mode are corrected only inside this block; cooling and heating
            // above run for every unit.
            if (isPolyvalent)
            {
                //Free-cooling
                if (ds_unit.Results.FreeCooling.Status)
                {
                    // Free-cooling is corrected only when its Status is set. It is passed
                    // OperatingMode.Heating, so the heating sign convention of the core overload
                    // applies to it.
                    CalculateEN14511(ds_unit.Results.FreeCooling, ds_unit.GeneralData.FreeCooling.AirExchanger.Efficiency, OperatingMode.Heating, ds_unit.CalculationRule);
                }

                // Chiller + Recovery
                // Calcolato separatamente per ripetere il calcolo
                // se cosa fondamentale la bocca fria della pompa 
                // varia in funzione del tipo di operazione   
                double cooling_capacity = ds_unit.Results.Recovery_CoolData.Capacity;
                // Keeps the value from before the correction so that the size of the correction
                // can be stored after the call.
                double uncorrected_cooling_capacity = cooling_capacity;
                double recovery_capacity = ds_unit.Results.Recovery.Capacity;
                double recovery_power = ds_unit.Results.Recovery.Power;
                // The cooling and recovery sides are corrected in a single call because they share
                // one power figure. The cooling side uses the Recovery_CoolData exchanger and
                // pumps, and the recovery side uses the Recovery exchanger and pumps.
                CalculateEN14511(ref cooling_capacity, ref recovery_capacity, ref recovery_power,
                                ds_unit.Results.Recovery_CoolData.WaterExchanger.Flow,
                                ds_unit.Results.Recovery_CoolData.WaterExchanger.PressureDrops,
                                ds_unit.Results.Recovery_CoolData.WaterExchanger.EffectivePressure,
                                ds_unit.Results.Recovery.WaterExchanger.Flow,
                                ds_unit.Results.Recovery.WaterExchanger.PressureDrops,
                                ds_unit.Results.Recovery.WaterExchanger.EffectivePressure,
                                ds_unit.Results.Recovery_CoolData.Pumps,
                                ds_unit.Results.Recovery.Pumps,
                                ds_unit.CalculationRule);
                // The int cast truncates toward zero rather than rounding, so a corrected 1234.7
                // is stored as 1234.
                ds_unit.Results.Recovery_CoolData.Capacity = (int)cooling_capacity;
                // Current receives the correction as a double taken from the untruncated value.
                // For example, 50000 corrected to 50420.6 stores 420.6 here, while Capacity above
                // holds 50420.
                ds_unit.Results.Recovery_CoolData.Current = cooling_capacity - uncorrected_cooling_capacity;
                ds_unit.Results.Recovery.Capacity = (int)recovery_capacity;
                ds_unit.Results.Recovery.Power = (int)recovery_power;
            }
        }
        /// <summary>
        /// Special calculation step involved with the update of the standards, in sPAC only
        /// </summary>
        /// <param name="ds_unit"></param>
        public static void CalculateEN14511(sCapsule ds_unit)
        {
            // Chiller
            double cooling_capacity = ds_unit.Results.WorkingModes.CoolingOnly.Cooling.Capacity;
            // Cooling-only mode has no recovery or booster output, so those inputs start at zero.
            // The same pattern repeats below: each of the seven working modes resets all four
            // locals, zeroes the sides the mode lacks, and writes back only the sides it has.
            double recovery_capacity = 0;
            double booster_capacity = 0;
            // TotalAbsorbedPower is the single power figure every side's correction is added to in
            // this method.
            double total_absorbed = ds_unit.Results.WorkingModes.CoolingOnly.TotalAbsorbedPower;
            // Sides absent from the mode get zero flow, drop and pressure and an empty pump list,
            // so they contribute nothing to the correction.
            CalculateEN14511(ref cooling_capacity, ref recovery_capacity, ref booster_capacity, ref total_absorbed,
                            ds_unit.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.Flow,
                            ds_unit.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.PressureDrops,
                            ds_unit.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.EffectivePressure,
                            0,
                            0,
                            0,
                            0,
                            0,
                            ds_unit.Results.WorkingModes.CoolingOnly.Cooling.Pumps,
                            new List<pumpData>(),
                            ds_unit.CalculationRule);
            // Truncated back to int, matching every other write-back in this file.
            ds_unit.Results.WorkingModes.CoolingOnly.Cooling.Capacity = (int)cooling_capacity;
            ds_unit.Results.WorkingModes.CoolingOnly.TotalAbsorbedPower = (int)total_absorbed;

            // Recovery
            cooling_capacity = 0;
            // Recovery-only mode: only the recovery exchanger and its pumps take part, in the
            // second side's slots.
            recovery_capacity = ds_unit.Results.WorkingModes.RecoveryOnly.Recovery.Capacity;
            booster_capacity = 0;
            total_absorbed = ds_unit.Results.WorkingModes.RecoveryOnly.TotalAbsorbedPower;
            CalculateEN14511(ref cooling_capacity, ref recovery_capacity, ref booster_capacity, ref total_absorbed,
                            0,
                            0,
                            0,
                            ds_unit.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.Flow,
                            ds_unit.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.PressureDrops,
                            ds_unit.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.EffectivePressure,
                            0,
                            0,
                            new List<pumpData>(),
                            ds_unit.Results.WorkingModes.RecoveryOnly.Recovery.Pumps,
                            ds_unit.CalculationRule);
            ds_unit.Results.WorkingModes.RecoveryOnly.Recovery.Capacity = (int)recovery_capacity;
            ds_unit.Results.WorkingModes.RecoveryOnly.TotalAbsorbedPower = (int)total_absorbed;

            // Booster 
            cooling_capacity = 0;
            recovery_capacity = 0;
            // Booster-only mode passes the recovery exchanger's flow and drops with a zero
            // effective pressure, and the booster inner exchanger in the third side's slots. Both
            // pump lists are empty.
            booster_capacity = ds_unit.Results.WorkingModes.BoosterOnly.Booster.Capacity;
            total_absorbed = ds_unit.Results.WorkingModes.BoosterOnly.TotalAbsorbedPower;
            CalculateEN14511(ref cooling_capacity, ref recovery_capacity, ref booster_capacity, ref total_absorbed,
                            0,
                            0,
                            0,
                            ds_unit.Results.WorkingModes.BoosterOnly.Recovery.WaterExchanger.Flow,
                            ds_unit.Results.WorkingModes.BoosterOnly.Recovery.WaterExchanger.PressureDrops,
                            0,
                            ds_unit.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.Flow,
                            ds_unit.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.PressureDrops,
                            new List<pumpData>(),
                            new List<pumpData>(),
                            ds_unit.CalculationRule);
            ds_unit.Results.WorkingModes.BoosterOnly.Booster.Capacity = (int)booster_capacity;
            // The recovery pumps were not passed to the call, so their absorbed power is added
            // afterwards on top of the truncated total. For example, 5000.8 truncated to 5000 plus
            // 350 from the pumps gives 5350.
            ds_unit.Results.WorkingModes.BoosterOnly.TotalAbsorbedPower = (int)total_absorbed + ds_unit.Results.WorkingModes.BoosterOnly.Recovery.Pumps.GetTotalAbsorbedPower();

            // Cooling And Booster
            cooling_capacity = ds_unit.Results.WorkingModes.CoolingAndBooster.Cooling.Capacity;
            recovery_capacity = 0;
            booster_capacity = ds_unit.Results.WorkingModes.CoolingAndBooster.Booster.Capacity;
            total_absorbed = ds_unit.Results.WorkingModes.CoolingAndBooster.TotalAbsorbedPower;
            CalculateEN14511(ref cooling_capacity, ref recovery_capacity, ref booster_capacity, ref total_absorbed,
                            ds_unit.Results.WorkingModes.CoolingAndBooster.Cooling.WaterExchanger.Flow,
                            ds_unit.Results.WorkingModes.CoolingAndBooster.Cooling.WaterExchanger.PressureDrops,
                            ds_unit.Results.WorkingModes.CoolingAndBooster.Cooling.WaterExchanger.EffectivePressure,
                            ds_unit.Results.WorkingModes.CoolingAndBooster.Booster.OuterExchanger.Flow,
                            ds_unit.Results.WorkingModes.CoolingAndBooster.Booster.OuterExchanger.PressureDrops,
                            0,
                            ds_unit.Results.WorkingModes.CoolingAndBooster.Booster.InnerExchanger.Flow,
                            ds_unit.Results.WorkingModes.CoolingAndBooster.Booster.InnerExchanger.PressureDrops,
                            ds_unit.Results.WorkingModes.CoolingAndBooster.Cooling.Pumps,
                            new List<pumpData>(),
                            ds_unit.CalculationRule);
            ds_unit.Results.WorkingModes.CoolingAndBooster.Cooling.Capacity = (int)cooling_capacity;
            ds_unit.Results.WorkingModes.CoolingAndBooster.Booster.Capacity = (int)booster_capacity;
            // As in booster-only mode, the booster outer pumps are not part of the call and are
            // added to the truncated total afterwards.
            ds_unit.Results.WorkingModes.CoolingAndBooster.TotalAbsorbedPower = (int)total_absorbed + ds_unit.Results.WorkingModes.CoolingAndBooster.Booster.OuterPumps.GetTotalAbsorbedPower();

            // Recovery And Booster
            cooling_capacity = 0;
            // The recovery exchanger and pumps fill the second side and the booster inner
            // exchanger the third. The cooling side is zeroed.
            recovery_capacity = ds_unit.Results.WorkingModes.RecoveryAndBooster.Recovery.Capacity;
            booster_capacity = ds_unit.Results.WorkingModes.RecoveryAndBooster.Booster.Capacity;
            total_absorbed = ds_unit.Results.WorkingModes.RecoveryAndBooster.TotalAbsorbedPower;
            CalculateEN14511(ref cooling_capacity, ref recovery_capacity, ref booster_capacity, ref total_absorbed,
                            0,
                            0,
                            0,
                            ds_unit.Results.WorkingModes.RecoveryAndBooster.Recovery.WaterExchanger.Flow,
                            ds_unit.Results.WorkingModes.RecoveryAndBooster.Recovery.WaterExchanger.PressureDrops,
                            ds_unit.Results.WorkingModes.RecoveryAndBooster.Recovery.WaterExchanger.EffectivePressure,
                            ds_unit.Results.WorkingModes.RecoveryAndBooster.Booster.InnerExchanger.Flow,
                            ds_unit.Results.WorkingModes.RecoveryAndBooster.Booster.InnerExchanger.PressureDrops,
                            new List<pumpData>(),
                            ds_unit.Results.WorkingModes.RecoveryAndBooster.Recovery.Pumps,
                            ds_unit.CalculationRule);
            ds_unit.Results.WorkingModes.RecoveryAndBooster.Recovery.Capacity = (int)recovery_capacity;
            ds_unit.Results.WorkingModes.RecoveryAndBooster.Booster.Capacity = (int)booster_capacity;
            ds_unit.Results.WorkingModes.RecoveryAndBooster.TotalAbsorbedPower = (int)total_absorbed;

            // Cooling And Recovery
            cooling_capacity = ds_unit.Results.WorkingModes.CoolingAndRecovery.Cooling.Capacity;
            recovery_capacity = ds_unit.Results.WorkingModes.CoolingAndRecovery.Recovery.Capacity;
            booster_capacity = 0;
            total_absorbed = ds_unit.Results.WorkingModes.CoolingAndRecovery.TotalAbsorbedPower;
            CalculateEN14511(ref cooling_capacity, ref recovery_capacity, ref booster_capacity, ref total_absorbed,
                            ds_unit.Results.WorkingModes.CoolingAndRecovery.Cooling.WaterExchanger.Flow,
                            ds_unit.Results.WorkingModes.CoolingAndRecovery.Cooling.WaterExchanger.PressureDrops,
                            ds_unit.Results.WorkingModes.CoolingAndRecovery.Cooling.WaterExchanger.EffectivePressure,
                            ds_unit.Results.WorkingModes.CoolingAndRecovery.Recovery.WaterExchanger.Flow,
                            ds_unit.Results.WorkingModes.CoolingAndRecovery.Recovery.WaterExchanger.PressureDrops,
                            ds_unit.Results.WorkingModes.CoolingAndRecovery.Recovery.WaterExchanger.EffectivePressure,
                            0,
                            0,
                            ds_unit.Results.WorkingModes.CoolingAndRecovery.Cooling.Pumps,
                            ds_unit.Results.WorkingModes.CoolingAndRecovery.Recovery.Pumps,
                            ds_unit.CalculationRule);
            ds_unit.Results.WorkingModes.CoolingAndRecovery.Cooling.Capacity = (int)cooling_capacity;
            ds_unit.Results.WorkingModes.CoolingAndRecovery.Recovery.Capacity = (int)recovery_capacity;
            ds_unit.Results.WorkingModes.CoolingAndRecovery.TotalAbsorbedPower = (int)total_absorbed;

            // Cooling And Recovery And Booster
            cooling_capacity = ds_unit.Results.WorkingModes.CoolingAndRecoveryAndBooster.Cooling.Capacity;
            recovery_capacity = ds_unit.Results.WorkingModes.CoolingAndRecoveryAndBooster.Recovery.Capacity;
            booster_capacity = ds_unit.Results.WorkingModes.CoolingAndRecoveryAndBooster.Booster.Capacity;
            total_absorbed = ds_unit.Results.WorkingModes.CoolingAndRecoveryAndBooster.TotalAbsorbedPower;
            CalculateEN14511(ref cooling_capacity, ref recovery_capacity, ref booster_capacity, ref total_absorbed,
                            ds_unit.Results.WorkingModes.CoolingAndRecoveryAndBooster.Cooling.WaterExchanger.Flow,
                            ds_unit.Results.WorkingModes.CoolingAndRecoveryAndBooster.Cooling.WaterExchanger.PressureDrops,
                            ds_unit.Results.WorkingModes.CoolingAndRecoveryAndBooster.Cooling.WaterExchanger.EffectivePressure,
                            ds_unit.Results.WorkingModes.CoolingAndRecoveryAndBooster.Recovery.WaterExchanger.Flow,
                            ds_unit.Results.WorkingModes.CoolingAndRecoveryAndBooster.Recovery.WaterExchanger.PressureDrops,
                            ds_unit.Results.WorkingModes.CoolingAndRecoveryAndBooster.Recovery.WaterExchanger.EffectivePressure,
                            ds_unit.Results.WorkingModes.CoolingAndRecoveryAndBooster.Booster.InnerExchanger.Flow,
                            ds_unit.Results.WorkingModes.CoolingAndRecoveryAndBooster.Booster.InnerExchanger.PressureDrops,
                            ds_unit.Results.WorkingModes.CoolingAndRecoveryAndBooster.Cooling.Pumps,
                            ds_unit.Results.WorkingModes.CoolingAndRecoveryAndBooster.Recovery.Pumps,
                            ds_unit.CalculationRule);
            ds_unit.Results.WorkingModes.CoolingAndRecoveryAndBooster.Cooling.Capacity = (int)cooling_capacity;
            ds_unit.Results.WorkingModes.CoolingAndRecoveryAndBooster.Recovery.Capacity = (int)recovery_capacity;
            ds_unit.Results.WorkingModes.CoolingAndRecoveryAndBooster.Booster.Capacity = (int)booster_capacity;
            ds_unit.Results.WorkingModes.CoolingAndRecoveryAndBooster.TotalAbsorbedPower = (int)total_absorbed;
        }
        #endregion
        #endregion

        #region WATER TO WATER (WW)
        #region EN14511
        /// <summary>
        /// Standard capacity and power calculation
        /// </summary>
        /// <param name="ds_unit"></param>
        /// <param name="isPolyvalent"></param>
        /// <param name="isWaterReversible"></param>
        public static void CalculateEN14511(sWWchiller ds_unit, bool isPolyvalent, bool isWaterReversible)
        {
            //Cooling
            CalculateEN14511(ds_unit.Results.Cooling, OperatingMode.Cooling, ds_unit.CalculationRule);

            //Heating
            CalculateEN14511(ds_unit.Results.Heating, OperatingMode.Heating, ds_unit.CalculationRule, isWaterReversible);

            // Polyvalent water-to-water units additionally correct the Jolly mode when its Status
            // is set, and the combined chiller-plus-recovery mode.
            if (isPolyvalent)
            {
                //Jolly
                if (ds_unit.Results.JollyData.Status)
                {
                    // The Jolly mode uses the heating sign convention, and isWaterReversible
                    // defaults to false, so the outer exchanger is treated as the geo side.
                    CalculateEN14511(ds_unit.Results.JollyData, OperatingMode.Heating, ds_unit.CalculationRule);
                }

                // Chiller + Recovery
                // Calcolato separatamente per ripetere il calcolo
                // se cosa fondamentale la bocca fria della pompa 
                // varia in funzione del tipo di operazione   
                double cooling_capacity = ds_unit.Results.Recovery_CoolData.Capacity;
                // Unlike the air-to-water version, no pre-correction copy is kept and no Current
                // value is written.
                double recovery_capacity = ds_unit.Results.Recovery.Capacity;
                double recovery_power = ds_unit.Results.Recovery.Power;

                // Both sides use the inner exchangers and inner pumps of Recovery_CoolData and
                // Recovery. The outer-side data of these results does not enter this call.
                CalculateEN14511(ref cooling_capacity,
                                ref recovery_capacity,
                                ref recovery_power,
                                ds_unit.Results.Recovery_CoolData.InnerExchanger.Flow,
                                ds_unit.Results.Recovery_CoolData.InnerExchanger.PressureDrops,
                                ds_unit.Results.Recovery_CoolData.InnerExchanger.EffectivePressure,
                                ds_unit.Results.Recovery.InnerExchanger.Flow,
                                ds_unit.Results.Recovery.InnerExchanger.PressureDrops,
                                ds_unit.Results.Recovery.InnerExchanger.EffectivePressure,
                                ds_unit.Results.Recovery_CoolData.InnerPumps,
                                ds_unit.Results.Recovery.InnerPumps,
                                ds_unit.CalculationRule);
                ds_unit.Results.Recovery_CoolData.Capacity = (int)cooling_capacity;
                ds_unit.Results.Recovery.Capacity = (int)recovery_capacity;
                ds_unit.Results.Recovery.Power = (int)recovery_power;
            }
        }
        #endregion

        #endregion

        #region OVERLOAD AREA
        /// <summary>
        /// Calculation for an Air to Water chiller
        /// </summary>
        /// <param name="unit_data"></param>
        /// <param name="mode"></param>
        public static void CalculateEN14511(AirToWaterResults.Data unit_data, double ductedfan_efficiency, OperatingMode mode, CalculationRules rule)
        {
            // When Status is false the results are left exactly as they were, with no rounding or
            // truncation.
            if (unit_data.Status)
            {
                double capacity = unit_data.Capacity;
                double power = unit_data.Power;

                // The fan unit's power, flow and effective pressure, together with the ducted-fan
                // efficiency, drive the fan term. The water exchanger and pump kit drive the pump
                // term.
                CalculateEN14511(ref capacity,
                                ref power,
                                unit_data.AirExchanger.FanUnit.Power,
                                unit_data.AirExchanger.FanUnit.Flow,
                                unit_data.AirExchanger.FanUnit.EffectivePressure,
                                ductedfan_efficiency,
                                unit_data.WaterExchanger.Flow,
                                unit_data.WaterExchanger.PressureDrops,
                                unit_data.WaterExchanger.EffectivePressure,
                                unit_data.Pumps,
                                mode,
                                rule);

                // The core overload already rounds to whole numbers, so the int cast here only
                // changes the type.
                unit_data.Capacity = (int)capacity;
                unit_data.Power = (int)power;
            }
        }
        /// <summary>
        /// Calculation for a Water to Water chiller
        /// </summary>
        /// <param name="unit_data"></param>
        /// <param name="mode"></param>
        public static void CalculateEN14511(WaterToWaterResults.Data unit_data, OperatingMode mode, CalculationRules rule, bool isWaterReversible = false)
        {
            // A disabled mode keeps its stored values untouched.
            if (unit_data.Status)
            {
                double capacity = unit_data.Capacity;
                double power = unit_data.Power;

                // The two-side overload corrects capacity only from its second (plant) side; the
                // first (geo) side affects power alone. In a water-reversible unit the inner
                // exchanger goes first and the outer exchanger drives capacity. Otherwise the
                // outer exchanger goes first and the inner exchanger drives capacity.
                if (isWaterReversible)
                {
                    CalculateEN14511(ref capacity,
                                   ref power,
                                   unit_data.InnerExchanger.Flow,
                                   unit_data.InnerExchanger.PressureDrops,
                                   unit_data.InnerExchanger.EffectivePressure,
                                   unit_data.OuterExchanger.Flow,
                                   unit_data.OuterExchanger.PressureDrops,
                                   unit_data.OuterExchanger.EffectivePressure,
                                   unit_data.InnerPumps,
                                   unit_data.OuterPumps,
                                   mode,
                                   rule);
                }
                else
                {
                    CalculateEN14511(ref capacity,
                                   ref power,
                                   unit_data.OuterExchanger.Flow,
                                   unit_data.OuterExchanger.PressureDrops,
                                   unit_data.OuterExchanger.EffectivePressure,
                                   unit_data.InnerExchanger.Flow,
                                   unit_data.InnerExchanger.PressureDrops,
                                   unit_data.InnerExchanger.EffectivePressure,
                                   unit_data.OuterPumps,
                                   unit_data.InnerPumps,
                                   mode,
                                   rule);
                }
                unit_data.Capacity = (int)capacity;
                unit_data.Power = (int)power;
            }
        }
        /// <summary>
        /// Calculation for an air or water to water single tratment chiller
        /// </summary>
        /// <param name="capacity"></param>
        /// <param name="power"></param>
        /// <param name="fan_power"></param>
        /// <param name="fan_flow"></param>
        /// <param name="fan_heads"></param>
        /// <param name="fan_efficiency"></param>
        /// <param name="water_flow"></param>
        /// <param name="water_drops"></param>
        /// <param name="water_heads"></param>
        /// <param name="pump_kit"></param>
        /// <param name="mode"></param>
        public static void CalculateEN14511(ref double capacity, ref double power,
                                     double fan_power, double fan_flow, double fan_heads, double fan_efficiency,
                                     double water_flow, double water_drops, double water_heads, List<pumpData> pump_kit,
                                     OperatingMode mode, CalculationRules rule)
        {
            // pump_contribition is reused for several terms in turn, so each use reads only the
            // value computed just before it.
            double pump_contribition = 0.0;
            double fan_contribition = 0.0;
            double user_coefficient = 0;
            double kit_absorbptions = 0.0;
            // Holds a summed pump power in the older rules and a minimum pump efficiency in the
            // 2018 and 2022 rules.
            double panel_efficiency;
            bool has_pump_kit = false;
            bool has_circulator = false;

            // The rule blocks are separate if statements. A rule value matching none of them
            // leaves capacity and power unchanged apart from the final rounding.
            if (rule == CalculationRules.EN14511_2004)
            {
                // Fan
                if (fan_power > 0.0)
                {
                    // When fan_power is zero or less the fan contribution stays 0, so the fan term
                    // fan_power - fan_contribition adds nothing for fanless units.
                    fan_contribition = CalculateFanContrib_2004(fan_flow, fan_heads);
                }

                // Pump
                if (pump_kit.Count > 0)
                {
                    // With a pump kit the contribution is computed from the available head.
                    // Without one, the else branch uses the exchanger pressure drop instead.
                    pump_contribition = CalculatePumpContrib_2004(water_flow, water_heads);
                    kit_absorbptions = 0.0;
                    foreach (pumpData pump in pump_kit)
                    {
                        // Under this rule the full absorbed power of every pump is counted, with
                        // no distinction for circulators.
                        kit_absorbptions += pump.AbsorbedPower;
                    }

                    if (mode == OperatingMode.Cooling)
                    {
                        // Example: capacity 50000, pump contribution 300, kit absorption 800, fan
                        // power 2000 and fan contribution 150. Capacity becomes 50300, and power
                        // rises by 800 - 300 + 2000 - 150 = 2350.
                        capacity = capacity + pump_contribition;
                        power = power + (kit_absorbptions - pump_contribition + fan_power - fan_contribition);
                    }
                    else
                    {
                        // In heating the pump contribution is subtracted from capacity instead.
                        // The power change is the same as in cooling.
                        capacity = capacity - pump_contribition;
                        power = power + (kit_absorbptions - pump_contribition + fan_power - fan_contribition);
                    }
                }
                else
                {
                    // Without a kit, the 2013 pump function is called with the pressure drop even
                    // though the rule is 2004.
                    pump_contribition = CalculatePumpContrib_2013(water_flow, water_drops);
                    if (mode == OperatingMode.Cooling)
                    {
                        // Without a kit, cooling loses the pump contribution from capacity and
                        // heating gains it. Power gains it in both modes.
                        capacity = capacity - pump_contribition;
                        power = power + (pump_contribition + fan_power - fan_contribition);
                    }
                    else
                    {
                        capacity = capacity + pump_contribition;
                        power = power + (pump_contribition + fan_power - fan_contribition);
                    }
                }
            }

            // Same structure as the 2004 block, but using the 2011 contribution functions in both
            // pump cases.
            if (rule == CalculationRules.EN14511_2011)
            {
                // Fan
                if (fan_power > 0.0)
                {
                    fan_contribition = CalculateFanContrib_2011(fan_flow, fan_heads);
                }

                // Pump
                if (pump_kit.Count > 0)
                {
                    pump_contribition = CalculatePumpContrib_2011(water_flow, water_heads);
                    kit_absorbptions = 0.0;
                    panel_efficiency = 0.0;
                    foreach (pumpData pump in pump_kit)
                    {
                        // Circulators are weighted 0.5 and other pumps 0, so kit_absorbptions is
                        // half the circulators' power while panel_efficiency sums every pump's
                        // full power. Example: a 400 circulator and a 600 pump give 200 and 1000.
                        if (pump.IsCirculator)
                            user_coefficient = 0.5;
                        else
                            user_coefficient = 0.0;

                        kit_absorbptions += user_coefficient * pump.AbsorbedPower;
                        panel_efficiency += pump.AbsorbedPower;

                    }

                    if (mode == OperatingMode.Cooling)
                    {
                        // Continuing that example with contribution 300 in cooling: capacity gains
                        // 300 - 200 = 100, and power gains 1000 - 300 plus the fan term.
                        capacity = capacity + (pump_contribition - kit_absorbptions);
                        power = power + (panel_efficiency - pump_contribition + fan_power - fan_contribition);
                    }
                    else
                    {
                        // Heating uses the opposite sign on capacity, so the same numbers lower
                        // capacity by 100. The power change is identical.
                        capacity = capacity + (kit_absorbptions - pump_contribition);
                        power = power + (panel_efficiency - pump_contribition + fan_power - fan_contribition);
                    }
                }
                else
                {
                    pump_contribition = CalculatePumpContrib_2011(water_flow, water_drops);
                    if (mode == OperatingMode.Cooling)
                    {
                        capacity = capacity - pump_contribition;
                        power = power + (pump_contribition + fan_power - fan_contribition);
                    }
                    else
                    {
                        capacity = capacity + pump_contribition;
                        power = power + (pump_contribition + fan_power - fan_contribition);
                    }
                }
            }

            // Identical in structure to the 2011 block, with the 2013 contribution functions.
            if (rule == CalculationRules.EN14511_2013)
            {
                // Fan
                if (fan_power > 0.0)
                {
                    fan_contribition = CalculateFanContrib_2013(fan_flow, fan_heads);
                }

                // Pump
                if (pump_kit.Count > 0)
                {
                    pump_contribition = CalculatePumpContrib_2013(water_flow, water_heads);
                    kit_absorbptions = 0.0;
                    panel_efficiency = 0.0;
                    foreach (pumpData pump in pump_kit)
                    {
                        if (pump.IsCirculator)
                            user_coefficient = 0.5;
                        else
                            user_coefficient = 0.0;

                        kit_absorbptions += user_coefficient * pump.AbsorbedPower;
                        panel_efficiency += pump.AbsorbedPower;

                    }

                    if (mode == OperatingMode.Cooling)
                    {
                        capacity = capacity + (pump_contribition - kit_absorbptions);
                        power = power + (panel_efficiency - pump_contribition + fan_power - fan_contribition);
                    }
                    else
                    {
                        capacity = capacity + (kit_absorbptions - pump_contribition);
                        power = power + (panel_efficiency - pump_contribition + fan_power - fan_contribition);
                    }
                }
                else
                {
                    pump_contribition = CalculatePumpContrib_2013(water_flow, water_drops);
                    if (mode == OperatingMode.Cooling)
                    {
                        capacity = capacity - pump_contribition;
                        power = power + (pump_contribition + fan_power - fan_contribition);
                    }
                    else
                    {
                        capacity = capacity + pump_contribition;
                        power = power + (pump_contribition + fan_power - fan_contribition);
                    }
                }
            }

            // The 2018 and 2022 rules share one path. Pump power is added pump by pump, and the
            // contributions come from separate capacity and absorbed-power functions.
            if (rule == CalculationRules.EN14511_2018 || rule == CalculationRules.EN14511_2022)
            {
                // Fan
                if (fan_power > 0)
                {
                    // The full fan power is always added when it is positive, but the fan
                    // contribution is computed only above a head of 15. At 15 or less nothing is
                    // deducted for the fan.
                    if (fan_heads > 15)
                    {
                        fan_contribition = CalculateFanContrib_2018(fan_flow, fan_heads, fan_efficiency);
                    }
                    power += fan_power;
                }
                // Pump
                panel_efficiency = 1.0;
                // panel_efficiency starts at 1.0 and keeps the lowest pump efficiency in the kit.
                // With an empty kit it stays 1.0, and has_pump_kit and has_circulator stay false.
                foreach (pumpData pump in pump_kit)
                {
                    power += pump.AbsorbedPower;
                    if (pump.Efficiency < panel_efficiency)
                        panel_efficiency = pump.Efficiency;
                    // The |= keeps has_circulator true once any pump in the kit is a
                    // circulator, whatever order the pumps come in.
                    has_circulator |= pump.IsCirculator;
                    has_pump_kit = true;
                }
                // The available head is used when a kit exists, otherwise the pressure drop. The
                // same choice is repeated for the absorbed-power contribution below.
                pump_contribition = CalculatePumpContrib_capacity_2018(water_flow, pump_kit.Count > 0 ? water_heads : water_drops, panel_efficiency, has_circulator, has_pump_kit);
                // In cooling, a fitted kit raises capacity by the contribution and no kit lowers
                // it. In heating the signs are reversed. has_pump_kit is true only
                // when at least one pump was seen in the loop.
                if (mode == OperatingMode.Cooling)
                    capacity += pump_contribition * (has_pump_kit ? 1 : -1);
                else
                    capacity += pump_contribition * (has_pump_kit ? -1 : 1);
                // A second contribution, taken without the efficiency, is what adjusts power.
                pump_contribition = CalculatePumpContrib_absorbed_2018(water_flow, pump_kit.Count > 0 ? water_heads : water_drops, has_circulator, has_pump_kit);
                // A kit subtracts this contribution and no kit adds it, and the fan contribution
                // is always subtracted. Example: fan 2000 and pumps 800 already added,
                // contribution 300 and fan contribution 150 give a net change of 2000 + 800 - 300
                // - 150 = 2350.
                power += pump_contribition * (has_pump_kit ? -1 : 1) - fan_contribition;
            }

            // Math.Round with no mode uses round-half-to-even, so 2.5 becomes 2 and 3.5 becomes 4.
            // Every rule path ends here.
            capacity = Math.Round(capacity, 0);
            power = Math.Round(power, 0);
        }
        /// <summary>
        /// Calculation for an water to water single tratment chiller
        /// </summary>
        /// <param name="capacity"></param>
        /// <param name="power"></param>
        /// <param name="geo_water_flow"></param>
        /// <param name="geo_water_drops"></param>
        /// <param name="geo_water_heads"></param>
        /// <param name="plant_water_flow"></param>
        /// <param name="plant_water_drops"></param>
        /// <param name="plant_water_heads"></param>
        /// <param name="geo_pump_kit"></param>
        /// <param name="plant_pump_kit"></param>
        /// <param name="mode"></param>
        public static void CalculateEN14511(ref double capacity, ref double power,
                                     double geo_water_flow, double geo_water_drops, double geo_water_heads,
                                     double plant_water_flow, double plant_water_drops, double plant_water_heads,
                                     List<pumpData> geo_pump_kit, List<pumpData> plant_pump_kit,
                                     OperatingMode mode, CalculationRules rule)
        {
            // The geo side changes only power. The plant side changes both capacity and power,
            // using the same sign rules as the single-side overload but with no fan terms.
            double pump_contribition = 0.0;
            double user_coefficient = 0;
            double kit_absorbptions = 0.0;
            double panel_efficiency;
            bool has_pump_kit = false;
            bool has_circulator = false;

            // For the plant side, the 2004 rule here applies the circulator weighting that the
            // single-side 2004 path does not.
            if (rule == CalculationRules.EN14511_2004)
            {
                // Pump
                if (plant_pump_kit.Count > 0)
                {
                    pump_contribition = CalculatePumpContrib_2004(plant_water_flow, plant_water_heads);
                    kit_absorbptions = 0.0;
                    panel_efficiency = 0.0;
                    foreach (pumpData pump in plant_pump_kit)
                    {
                        if (pump.IsCirculator)
                            user_coefficient = 0.5;
                        else
                            user_coefficient = 0.0;

                        kit_absorbptions += user_coefficient * pump.AbsorbedPower;
                        panel_efficiency += pump.AbsorbedPower;
                    }

                    if (mode == OperatingMode.Cooling)
                    {
                        capacity = capacity + (pump_contribition - kit_absorbptions);
                        power = power + (panel_efficiency - pump_contribition);
                    }
                    else
                    {
                        capacity = capacity + (kit_absorbptions - pump_contribition);
                        power = power + (panel_efficiency - pump_contribition);
                    }
                }
                else
                {
                    // Without a plant kit, the 2013 pump function is called with the pressure drop
                    // under this rule.
                    pump_contribition = CalculatePumpContrib_2013(plant_water_flow, plant_water_drops);
                    if (mode == OperatingMode.Cooling)
                    {
                        capacity = capacity - pump_contribition;
                        power = power + pump_contribition;
                    }
                    else
                    {
                        capacity = capacity + pump_contribition;
                        power = power + pump_contribition;
                    }
                }

                // The geo side never touches capacity. With a kit, power gains the full kit
                // absorption minus the contribution; without one, it gains the contribution taken
                // from the pressure drop. Under this rule the 2013 function is used in both cases.
                if (geo_pump_kit.Count > 0)
                {
                    pump_contribition = CalculatePumpContrib_2013(geo_water_flow, geo_water_heads);
                    kit_absorbptions = 0.0;
                    foreach (pumpData pump in geo_pump_kit)
                    {
                        kit_absorbptions += pump.AbsorbedPower;
                    }
                    // Example: geo pumps absorbing 500 and a contribution of 120 raise power by
                    // 380.
                    power += kit_absorbptions - pump_contribition;
                }
                else
                {
                    pump_contribition = CalculatePumpContrib_2013(geo_water_flow, geo_water_drops);
                    power += pump_contribition;
                }
            }

            // Same layout as the 2004 block, with the 2011 functions on both the plant and geo
            // sides.
            if (rule == CalculationRules.EN14511_2011)
            {
                // Pump
                if (plant_pump_kit.Count > 0)
                {
                    pump_contribition = CalculatePumpContrib_2011(plant_water_flow, plant_water_heads);
                    kit_absorbptions = 0.0;
                    panel_efficiency = 0.0;
                    foreach (pumpData pump in plant_pump_kit)
                    {
                        if (pump.IsCirculator)
                            user_coefficient = 0.5;
                        else
                            user_coefficient = 0.0;

                        kit_absorbptions += user_coefficient * pump.AbsorbedPower;
                        panel_efficiency += pump.AbsorbedPower;

                    }

                    if (mode == OperatingMode.Cooling)
                    {
                        capacity = capacity + (pump_contribition - kit_absorbptions);
                        power = power + (panel_efficiency - pump_contribition);
                    }
                    else
                    {
                        capacity = capacity + (kit_absorbptions - pump_contribition);
                        power = power + (panel_efficiency - pump_contribition);
                    }
                }
                else
                {
                    pump_contribition = CalculatePumpContrib_2011(plant_water_flow, plant_water_drops);
                    if (mode == OperatingMode.Cooling)
                    {
                        capacity = capacity - pump_contribition;
                        power = power + pump_contribition;
                    }
                    else
                    {
                        capacity = capacity + pump_contribition;
                        power = power + pump_contribition;
                    }
                }

                if (geo_pump_kit.Count > 0)
                {
                    pump_contribition = CalculatePumpContrib_2011(geo_water_flow, geo_water_heads);
                    kit_absorbptions = 0.0;
                    foreach (pumpData pump in geo_pump_kit)
                    {
                        kit_absorbptions += pump.AbsorbedPower;
                    }
                    power += kit_absorbptions - pump_contribition;
                }
                else
                {
                    pump_contribition = CalculatePumpContrib_2011(geo_water_flow, geo_water_drops);
                    power += pump_contribition;
                }
            }

            // Same layout again, with the 2013 functions throughout.
            if (rule == CalculationRules.EN14511_2013)
            {
                // Pump
                if (plant_pump_kit.Count > 0)
                {
                    pump_contribition = CalculatePumpContrib_2013(plant_water_flow, plant_water_heads);
                    kit_absorbptions = 0.0;
                    panel_efficiency = 0.0;
                    foreach (pumpData pump in plant_pump_kit)
                    {
                        if (pump.IsCirculator)
                            user_coefficient = 0.5;
                        else
                            user_coefficient = 0.0;

                        kit_absorbptions += user_coefficient * pump.AbsorbedPower;
                        panel_efficiency += pump.AbsorbedPower;

                    }

                    if (mode == OperatingMode.Cooling)
                    {
                        capacity = capacity + (pump_contribition - kit_absorbptions);
                        power = power + (panel_efficiency - pump_contribition);
                    }
                    else
                    {
                        capacity = capacity + (kit_absorbptions - pump_contribition);
                        power = power + (panel_efficiency - pump_contribition);
                    }
                }
                else
                {
                    pump_contribition = CalculatePumpContrib_2013(plant_water_flow, plant_water_drops);
                    if (mode == OperatingMode.Cooling)
                    {
                        capacity = capacity - pump_contribition;
                        power = power + pump_contribition;
                    }
                    else
                    {
                        capacity = capacity + pump_contribition;
                        power = power + pump_contribition;
                    }
                }

                if (geo_pump_kit.Count > 0)
                {
                    pump_contribition = CalculatePumpContrib_2013(geo_water_flow, geo_water_heads);
                    kit_absorbptions = 0.0;
                    foreach (pumpData pump in geo_pump_kit)
                    {
                        kit_absorbptions += pump.AbsorbedPower;
                    }
                    power += kit_absorbptions - pump_contribition;
                }
                else
                {
                    pump_contribition = CalculatePumpContrib_2013(geo_water_flow, geo_water_drops);
                    power += pump_contribition;
                }
            }

            // Here panel_efficiency starts at 100.0 before taking the lowest plant pump
            // efficiency. An empty plant kit leaves it at 100.0.
            if (rule == CalculationRules.EN14511_2018 || rule == CalculationRules.EN14511_2022)
            {
                // Pump
                panel_efficiency = 100.0;
                foreach (pumpData pump in plant_pump_kit)
                {
                    power += pump.AbsorbedPower;
                    if (pump.Efficiency < panel_efficiency)
                        panel_efficiency = pump.Efficiency;
                    has_circulator |= pump.IsCirculator;
                    has_pump_kit = true;
                }
                // Only the plant side's contribution changes capacity: up with a kit in cooling,
                // down without one, and the reverse in heating.
                pump_contribition = CalculatePumpContrib_capacity_2018(plant_water_flow, plant_pump_kit.Count > 0 ? plant_water_heads : plant_water_drops, panel_efficiency, has_circulator, has_pump_kit);
                if (mode == OperatingMode.Cooling)
                    capacity += pump_contribition * (has_pump_kit ? 1 : -1);
                else
                    capacity += pump_contribition * (has_pump_kit ? -1 : 1);
                pump_contribition = CalculatePumpContrib_absorbed_2018(plant_water_flow, plant_pump_kit.Count > 0 ? plant_water_heads : plant_water_drops, has_circulator, has_pump_kit);
                power += pump_contribition * (has_pump_kit ? -1 : 1);

                // The flags are cleared so the geo side is judged only by its own pumps. Without
                // this, a plant kit would make an empty geo list look like a kit and flip the sign
                // of its power term.
                has_circulator = false;
                has_pump_kit = false;
                foreach (pumpData pump in geo_pump_kit)
                {
                    power += pump.AbsorbedPower;
                    has_circulator |= pump.IsCirculator;
                    has_pump_kit = true;
                }
                // The geo side has no capacity term and no efficiency input. Only its
                // absorbed-power contribution is applied.
                pump_contribition = CalculatePumpContrib_absorbed_2018(geo_water_flow, geo_pump_kit.Count > 0 ? geo_water_heads : geo_water_drops, has_circulator, has_pump_kit);
                power += pump_contribition * (has_pump_kit ? -1 : 1);
            }

            // Round-half-to-even, as in the single-side overload. The callers then cast these
            // whole numbers to int.
            capacity = Math.Round(capacity, 0);
            power = Math.Round(power, 0);
        }
        #endregion
    }
}
