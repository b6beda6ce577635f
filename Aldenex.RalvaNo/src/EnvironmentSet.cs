/*
 * Keeps one environment's cooling, heating and room inputs together with an allowed range for each
 * field. It checks the enabled modes against those ranges and rescales values and ranges whenever
 * the measure system changes. CheckLimits reads cool, heat and limits, stops at the first field
 * out of range and leaves that field's name in limitsError. Assigning measureSystemValues,
 * ConvertToStandardMeasureSystem and ConvertToCustomMeasureSystem all go through
 * ConvertToMeasureSystem, which converts each value and its range bounds with the same unit pair.
 * _measureSystemValues and standardMeasureSystemsValues together record which system the stored
 * numbers are in.
 */
using Aldenex.Utilities;
using System;

namespace Aldenex.RalvaNo
{
    [Serializable]
    public class EnvironmentSet
    {
        public string id { get; set; }
        public string name { get; set; }


        public UnitSystemPipesType systemPipesType { get; set; }
        public UnitPowerSupply powerSupply { get; set; }
        public EnvironmentSetCoolParams cool { get; set; }
        public EnvironmentSetHeatParams heat { get; set; }
        public EnvironmentSetRoomParams roomDetails { get; set; }
        public EnvironmentSetAttributesLimits limits { get; set; }

        /// <summary>
        /// Set true only by ConvertToStandardMeasureSystem; every pass through
        /// ConvertToMeasureSystem, including a plain assignment to measureSystemValues, sets it
        /// back to false. It starts false even though _measureSystemValues starts as a fresh
        /// MeasureSystem.
        /// </summary>
        public bool standardMeasureSystemsValues { get; set; }         // Yes -> values in STANDARD MeasureSystem | No -> values in CUSTOM MeasureSystem
        /// <summary>
        /// Unit system that the stored values and limits are currently expressed in.
        /// </summary>
        private MeasureSystem _measureSystemValues;
        public MeasureSystem measureSystemValues
        {
            get
            {
                return _measureSystemValues;
            }
            // Assigning a system is a conversion, not just a label: every converted value and
            // limit is rescaled from the previous system to the new one.
            set
            {
                MeasureSystem old = _measureSystemValues; // save old _measureSystemValues value
                _measureSystemValues = value;
                ConvertToMeasureSystem(old, _measureSystemValues); // change all values to the new _measureSystemValues
            }
        }

        /// <summary>
        /// Dotted name of the first field that failed CheckLimits, such as "cool.waterFlow", or
        /// "coolheatEnabled" when neither mode is on; it is empty after a pass and null until
        /// CheckLimits first runs.
        /// </summary>
        public string limitsError;

        public EnvironmentSet()
        {
            SetDefaultValues();
        }
        /// <summary>
        /// Fills defaults in the units of a freshly constructed MeasureSystem, the same units the
        /// new limits are built in. enabled, waterFlowSelected, waterFlow and cool relativeHumidity
        /// are not set here and keep their false or zero defaults.
        /// </summary>
        private void SetDefaultValues()
        {
            limits = new EnvironmentSetAttributesLimits();
            // Written to the backing field, not the property, because the setter would run a
            // conversion that dereferences cool and heat while they are still null.
            _measureSystemValues = new MeasureSystem();
            
            // id
            if (id == null) id = "0";
            // name
            if (name == null) name = "Environment";
            // systemPipesType 
            systemPipesType = UnitSystemPipesType.TT;
            // powerSupply
            powerSupply = UnitPowerSupply.V400_III_50;
            // cool
            cool = new EnvironmentSetCoolParams();
            // These defaults fit the cool ranges: water at 7 in and 12 out lies inside 1..17 and
            // 4..24 and keeps in <= out.
            cool.temperatureAirDryBulb = 27.0;
            cool.temperatureAirWetBulb = 19.0;
            cool.temperatureWaterIn = 7.0;
            cool.temperatureWaterOut = 12.0;
            cool.glycolEnabled = false;
            cool.powerTotal = 0.0;
            cool.powerTotalTolerance = 10.0;
            cool.powerSensible = 0.0;
            cool.powerSensibleTolerance = 10.0;
            // A Glycol object exists even with glycol off; CheckLimits reads its Percentage only
            // once glycolEnabled is true.
            cool.glycol = new Glycol();
            // heat
            heat = new EnvironmentSetHeatParams();
            heat.temperatureAirDryBulb = 20.0;
            heat.temperatureAirWetBulb = 20.0;
            heat.relativeHumidity = 50;
            // Heating water runs from 70 in to 60 out, the reverse of cooling, matching
            // CheckLimits' rule that the heat outlet must not exceed the inlet.
            heat.temperatureWaterIn = 70.0;
            heat.temperatureWaterOut = 60.0;
            heat.glycolEnabled = false;
            heat.power = 0.0;
            heat.powerTolerance = 10.0;
            heat.glycol = new Glycol();
            // room
            roomDetails = new EnvironmentSetRoomParams();
            // Room values are neither range-checked nor converted by this class.
            roomDetails.volume = 85.0;
            roomDetails.height = 2.7;
            roomDetails.reverberTime = 0.5;
        }

        /// <summary>
        /// Checks the enabled modes in a fixed order and returns false at the first failure, so
        /// only one error name is reported. With defaults both enabled flags are false, so a new
        /// instance fails with "coolheatEnabled" until a mode is switched on.
        /// </summary>
        public bool CheckLimits()
        {
            if ((cool.enabled == false) && (heat.enabled == false))
            {
                limitsError = "coolheatEnabled";
                return false;
            }
            // COOL
            else if (cool.enabled == true)
            {
                if (this.ValueInLimits(cool.temperatureAirDryBulb, limits.cool.temperatureAirDryBulb) == false)
                {
                    limitsError = "cool.temperatureAirDryBulb";
                    return false;
                }
                else if (this.ValueInLimits(cool.temperatureAirWetBulb, limits.cool.temperatureAirWetBulb) == false)
                {
                    limitsError = "cool.temperatureAirWetBulb";
                    return false;
                }
                else if (this.ValueInLimits(cool.relativeHumidity, limits.cool.relativeHumidity) == false)
                {
                    limitsError = "cool.relativeHumidity";
                    return false;
                }
                else if (this.ValueInLimits(cool.temperatureWaterIn, limits.cool.temperatureWaterIn) == false)
                {
                    limitsError = "cool.temperatureWaterIn";
                    return false;
                }
                // Only one of outlet temperature or water flow is checked, chosen by
                // waterFlowSelected; the unselected field is not looked at.
                if (cool.waterFlowSelected == false) // water temperature
                {
                    if (this.ValueInLimits(cool.temperatureWaterOut, limits.cool.temperatureWaterOut) == false)
                    {
                        limitsError = "cool.temperatureWaterOut";
                        return false;
                    }
                    else if (cool.temperatureWaterIn > cool.temperatureWaterOut)
                    {
                        limitsError = "cool.temperatureWaterInOut";
                        return false;
                    }
                }
                else
                { // water flow
                    // With waterFlowSelected on and waterFlow left at its default 0, this fails
                    // against the default 50..50000 range.
                    if (this.ValueInLimits(cool.waterFlow, limits.cool.waterFlow) == false)
                    {
                        limitsError = "cool.waterFlow";
                        return false;
                    }
                }
                // The glycol percentage is ignored while glycolEnabled is false.
                if ((cool.glycolEnabled == true) && (this.ValueInLimits(cool.glycol.Percentage, limits.cool.glycolPercent) == false))
                {
                    limitsError = "cool.glycolPercent";
                    return false;
                }
                else if (this.ValueInLimits(cool.powerTotal, limits.cool.powerTotal) == false)
                {
                    limitsError = "cool.powerTotal";
                    return false;
                }
                else if (this.ValueInLimits(cool.powerTotalTolerance, limits.tolerance) == false)
                {
                    limitsError = "cool.powerTotalTolerance";
                    return false;
                }
                else if (cool.powerSensible.HasValue && (this.ValueInLimits((double)cool.powerSensible, limits.cool.powerSensible) == false))
                {
                    limitsError = "cool.powerSensible";
                    return false;
                }
                else if (this.ValueInLimits(cool.powerSensibleTolerance, limits.tolerance) == false)
                {
                    limitsError = "cool.powerSensibleTolerance";
                    return false;
                }
            }
            // HEAT
            if (heat.enabled == true)
            {
                // Heat checks dry bulb but not wet bulb, since the limits hold no heat wet-bulb
                // range.
                if (this.ValueInLimits(heat.temperatureAirDryBulb, limits.heat.temperatureAirDryBulb) == false)
                {
                    limitsError = "heat.temperatureAirDryBulb";
                    return false;
                }
                else if (this.ValueInLimits(heat.relativeHumidity, limits.heat.relativeHumidity) == false)
                {
                    limitsError = "heat.relativeHumidity";
                    return false;
                }
                else if (this.ValueInLimits(heat.temperatureWaterIn, limits.heat.temperatureWaterIn) == false)
                {
                    limitsError = "heat.temperatureWaterIn";
                    return false;
                }
                if (heat.waterFlowSelected == false) // water temperature
                {
                    if (this.ValueInLimits(heat.temperatureWaterOut, limits.heat.temperatureWaterOut) == false)
                    {
                        limitsError = "heat.temperatureWaterOut";
                        return false;
                    }
                    else if (heat.temperatureWaterOut > heat.temperatureWaterIn)
                    {
                        limitsError = "heat.temperatureWaterInOut";
                        return false;
                    }
                }
                else
                { // water flow
                    if (this.ValueInLimits(heat.waterFlow, limits.heat.waterFlow) == false)
                    {
                        limitsError = "heat.waterFlow";
                        return false;
                    }
                }
                if ((heat.glycolEnabled == true) && (this.ValueInLimits(heat.glycol.Percentage, limits.heat.glycolPercent) == false))
                {
                    limitsError = "heat.glycolPercent";
                    return false;
                }
                else if (this.ValueInLimits(heat.power, limits.heat.power) == false)
                {
                    limitsError = "heat.power";
                    return false;
                }
                else if (this.ValueInLimits(heat.powerTolerance, limits.tolerance) == false)
                {
                    limitsError = "heat.powerTolerance";
                    return false;
                }
            }


            // Reached only when every enabled mode passed; this clears any error name left by an
            // earlier call.
            limitsError = "";
            return true;
        }
        /// <summary>
        /// Inclusive at both ends, so a value equal to min or max passes; NaN fails because both
        /// comparisons are false.
        /// </summary>
        private bool ValueInLimits(double value, DoubleRange range)
        {
            return (value >= range.min && value <= range.max);
        }

        /// <summary>
        /// Rescales each stored temperature, water flow and power value, and its range bounds, from
        /// sourceMS to destinationMS using the unit pair for that quantity. Relative humidity,
        /// tolerances, glycol percentages and room values are left as they are. Converting ranges
        /// together with values keeps CheckLimits comparing numbers in one unit system.
        /// </summary>
        private void ConvertToMeasureSystem(MeasureSystem sourceMS, MeasureSystem destinationMS)
        {
            MeasureConverter mc = new MeasureConverter();

            // cool

            cool.temperatureAirDryBulb = mc.convertMeasure(cool.temperatureAirDryBulb, sourceMS.temperatureAir.measureUnit, destinationMS.temperatureAir.measureUnit);

            limits.cool.temperatureAirDryBulb.min = mc.convertMeasure(limits.cool.temperatureAirDryBulb.min, sourceMS.temperatureAir.measureUnit, destinationMS.temperatureAir.measureUnit);
            limits.cool.temperatureAirDryBulb.max = mc.convertMeasure(limits.cool.temperatureAirDryBulb.max, sourceMS.temperatureAir.measureUnit, destinationMS.temperatureAir.measureUnit);

            cool.temperatureAirWetBulb = mc.convertMeasure(cool.temperatureAirWetBulb, sourceMS.temperatureAir.measureUnit, destinationMS.temperatureAir.measureUnit);

            limits.cool.temperatureAirWetBulb.min = mc.convertMeasure(limits.cool.temperatureAirWetBulb.min, sourceMS.temperatureAir.measureUnit, destinationMS.temperatureAir.measureUnit);
            limits.cool.temperatureAirWetBulb.max = mc.convertMeasure(limits.cool.temperatureAirWetBulb.max, sourceMS.temperatureAir.measureUnit, destinationMS.temperatureAir.measureUnit);

            cool.temperatureWaterIn = mc.convertMeasure(cool.temperatureWaterIn, sourceMS.temperatureWater.measureUnit, destinationMS.temperatureWater.measureUnit);

            limits.cool.temperatureWaterIn.min = mc.convertMeasure(limits.cool.temperatureWaterIn.min, sourceMS.temperatureWater.measureUnit, destinationMS.temperatureWater.measureUnit);
            limits.cool.temperatureWaterIn.max = mc.convertMeasure(limits.cool.temperatureWaterIn.max, sourceMS.temperatureWater.measureUnit, destinationMS.temperatureWater.measureUnit);

            cool.temperatureWaterOut = mc.convertMeasure(cool.temperatureWaterOut, sourceMS.temperatureWater.measureUnit, destinationMS.temperatureWater.measureUnit);

            limits.cool.temperatureWaterOut.min = mc.convertMeasure(limits.cool.temperatureWaterOut.min, sourceMS.temperatureWater.measureUnit, destinationMS.temperatureWater.measureUnit);
            limits.cool.temperatureWaterOut.max = mc.convertMeasure(limits.cool.temperatureWaterOut.max, sourceMS.temperatureWater.measureUnit, destinationMS.temperatureWater.measureUnit);

            cool.waterFlow = mc.convertMeasure(cool.waterFlow, sourceMS.waterFlow.measureUnit, destinationMS.waterFlow.measureUnit);

            limits.cool.waterFlow.min = mc.convertMeasure(limits.cool.waterFlow.min, sourceMS.waterFlow.measureUnit, destinationMS.waterFlow.measureUnit);
            limits.cool.waterFlow.max = mc.convertMeasure(limits.cool.waterFlow.max, sourceMS.waterFlow.measureUnit, destinationMS.waterFlow.measureUnit);

            cool.powerTotal = mc.convertMeasure(cool.powerTotal, sourceMS.powerCool.measureUnit, destinationMS.powerCool.measureUnit);

            limits.cool.powerTotal.min = mc.convertMeasure(limits.cool.powerTotal.min, sourceMS.powerCool.measureUnit, destinationMS.powerCool.measureUnit);
            limits.cool.powerTotal.max = mc.convertMeasure(limits.cool.powerTotal.max, sourceMS.powerCool.measureUnit, destinationMS.powerCool.measureUnit);

            // A null powerSensible stays null and only a present value is converted, while its
            // range bounds below are always converted.
            if (cool.powerSensible.HasValue)
            {
                cool.powerSensible= mc.convertMeasure((double)cool.powerSensible, sourceMS.powerCool.measureUnit, destinationMS.powerCool.measureUnit);
            }

            limits.cool.powerSensible.min = mc.convertMeasure(limits.cool.powerSensible.min, sourceMS.powerCool.measureUnit, destinationMS.powerCool.measureUnit);
            limits.cool.powerSensible.max = mc.convertMeasure(limits.cool.powerSensible.max, sourceMS.powerCool.measureUnit, destinationMS.powerCool.measureUnit);

            // heat

            heat.temperatureAirDryBulb = mc.convertMeasure(heat.temperatureAirDryBulb, sourceMS.temperatureAir.measureUnit, destinationMS.temperatureAir.measureUnit);

            limits.heat.temperatureAirDryBulb.min = mc.convertMeasure(limits.heat.temperatureAirDryBulb.min, sourceMS.temperatureAir.measureUnit, destinationMS.temperatureAir.measureUnit);
            limits.heat.temperatureAirDryBulb.max = mc.convertMeasure(limits.heat.temperatureAirDryBulb.max, sourceMS.temperatureAir.measureUnit, destinationMS.temperatureAir.measureUnit);

            // Heat wet bulb is converted even though no range is converted with it.
            heat.temperatureAirWetBulb = mc.convertMeasure(heat.temperatureAirWetBulb, sourceMS.temperatureAir.measureUnit, destinationMS.temperatureAir.measureUnit);

            heat.temperatureWaterIn = mc.convertMeasure(heat.temperatureWaterIn, sourceMS.temperatureWater.measureUnit, destinationMS.temperatureWater.measureUnit);

            limits.heat.temperatureWaterIn.min = mc.convertMeasure(limits.heat.temperatureWaterIn.min, sourceMS.temperatureWater.measureUnit, destinationMS.temperatureWater.measureUnit);
            limits.heat.temperatureWaterIn.max = mc.convertMeasure(limits.heat.temperatureWaterIn.max, sourceMS.temperatureWater.measureUnit, destinationMS.temperatureWater.measureUnit);

            heat.temperatureWaterOut = mc.convertMeasure(heat.temperatureWaterOut, sourceMS.temperatureWater.measureUnit, destinationMS.temperatureWater.measureUnit);

            limits.heat.temperatureWaterOut.min = mc.convertMeasure(limits.heat.temperatureWaterOut.min, sourceMS.temperatureWater.measureUnit, destinationMS.temperatureWater.measureUnit);
            limits.heat.temperatureWaterOut.max = mc.convertMeasure(limits.heat.temperatureWaterOut.max, sourceMS.temperatureWater.measureUnit, destinationMS.temperatureWater.measureUnit);

            heat.waterFlow = mc.convertMeasure(heat.waterFlow, sourceMS.waterFlow.measureUnit, destinationMS.waterFlow.measureUnit);

            limits.heat.waterFlow.min = mc.convertMeasure(limits.heat.waterFlow.min, sourceMS.waterFlow.measureUnit, destinationMS.waterFlow.measureUnit);
            limits.heat.waterFlow.max = mc.convertMeasure(limits.heat.waterFlow.max, sourceMS.waterFlow.measureUnit, destinationMS.waterFlow.measureUnit);

            heat.power = mc.convertMeasure(heat.power, sourceMS.powerCool.measureUnit, destinationMS.powerCool.measureUnit);

            limits.heat.power.min = mc.convertMeasure(limits.heat.power.min, sourceMS.powerCool.measureUnit, destinationMS.powerCool.measureUnit);
            limits.heat.power.max = mc.convertMeasure(limits.heat.power.max, sourceMS.powerCool.measureUnit, destinationMS.powerCool.measureUnit);


            // Records destinationMS as the current system and marks the values as not standard.
            _measureSystemValues = destinationMS;
            standardMeasureSystemsValues = false;
        }

        /// <summary>
        /// Always goes through the standard system. Custom values are first brought back to
        /// standard, then converted into customMS from a fresh MeasureSystem, which is taken as
        /// standard. When the flag is already true, the stored numbers are taken as standard and
        /// only the second step runs.
        /// </summary>
        public void ConvertToCustomMeasureSystem(MeasureSystem customMS)
        {
            if (standardMeasureSystemsValues == false)
            {
                ConvertToStandardMeasureSystem();
            }

            ConvertToMeasureSystem(new MeasureSystem(), customMS);
            standardMeasureSystemsValues = false;
        }

        /// <summary>
        /// Does nothing when the flag is already true; otherwise converts from the current system
        /// to a fresh MeasureSystem, which this code treats as the standard system.
        /// </summary>
        public void ConvertToStandardMeasureSystem()
        {
            if (standardMeasureSystemsValues == false)
            {
                MeasureSystem standardMS = new MeasureSystem();
                ConvertToMeasureSystem(measureSystemValues, standardMS);
                // Must come after the conversion, because ConvertToMeasureSystem clears the flag.
                standardMeasureSystemsValues = true;
            }
        }

        /// <summary>
        /// Cooling inputs; CheckLimits range-checks most of them while enabled is true, and
        /// powerSensibleEnabled is not read anywhere in EnvironmentSet.
        /// </summary>
        [Serializable]
        public class EnvironmentSetCoolParams
        {
            public bool enabled { get; set; }
            public double temperatureAirDryBulb { get; set; }
            public double temperatureAirWetBulb { get; set; }
            public double relativeHumidity { get; set; }
            public double temperatureWaterIn { get; set; }
            public bool waterFlowSelected { get; set; } // true -> water flow, false -> water temperature
            public double temperatureWaterOut { get; set; }
            public double waterFlow { get; set; }
            public Glycol glycol { get; set; }
            public bool glycolEnabled { get; set; }
            public double powerTotal { get; set; }
            public double powerTotalTolerance { get; set; }
            public bool powerSensibleEnabled { get; set; }
            /// <summary>
            /// Null means no sensible power was given; that skips both its limit check and its unit
            /// conversion.
            /// </summary>
            public double? powerSensible { get; set; }
            public double powerSensibleTolerance { get; set; }
        }
        /// <summary>
        /// Heating inputs: a single power with a single tolerance, and a wet bulb that has no
        /// matching limit.
        /// </summary>
        [Serializable]
        public class EnvironmentSetHeatParams
        {
            public bool enabled { get; set; }
            public double temperatureAirDryBulb { get; set; }
            public double temperatureAirWetBulb { get; set; }
            public double relativeHumidity { get; set; }
            public double temperatureWaterIn { get; set; }
            public bool waterFlowSelected { get; set; } // true -> water flow, false -> water temperature
            public double temperatureWaterOut { get; set; }
            public double waterFlow { get; set; }
            public Glycol glycol { get; set; }
            public bool glycolEnabled { get; set; }
            public double power { get; set; }
            public double powerTolerance { get; set; }
        }
        [Serializable]
        public class EnvironmentSetRoomParams
        {
            public double volume { get; set; }
            public double height { get; set; }
            public double reverberTime { get; set; }
        }
    }
}
