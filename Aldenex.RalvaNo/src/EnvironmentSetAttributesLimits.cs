/*
 * Defines the default allowed range for each cooling and heating input, plus one tolerance range
 * shared by all power tolerances. EnvironmentSet builds one instance of this per environment and
 * checks inputs against it in CheckLimits. It also rescales the temperature, flow and power bounds
 * when its measure system changes, so the numbers below hold in the units of a fresh
 * MeasureSystem.
 */
using Aldenex.Utilities;
using System;

namespace Aldenex.RalvaNo
{
    [Serializable]
    public class EnvironmentSetAttributesLimits
    {
        public DoubleRange tolerance { get; set; }
        public EnvironmentSetAttributesLimitsCoolParams cool { get; set; }
        public EnvironmentSetAttributesLimitsHeatParams heat { get; set; }

        public EnvironmentSetAttributesLimits()
        {
            // Shared by the cool total, cool sensible and heat power tolerances, each of which
            // starts at a default of 10.
            tolerance = new DoubleRange(0.5, 50.0);

            cool = new EnvironmentSetAttributesLimitsCoolParams();
            cool.temperatureAirDryBulb = new DoubleRange(+11.0, +35.0);
            cool.temperatureAirWetBulb = new DoubleRange(+9.0, +34.5);
            cool.relativeHumidity = new DoubleRange(0.0, 100.0);
            // Inlet and outlet ranges overlap, and CheckLimits also requires inlet <= outlet for
            // cooling, so in 17 with out 4 fails even though both values are in range.
            cool.temperatureWaterIn = new DoubleRange(+1.0, +17.0);
            cool.temperatureWaterOut = new DoubleRange(+4.0, +24.0);
            cool.waterFlow = new DoubleRange(50.0, 50000.0);
            cool.glycolPercent = new DoubleRange(0.0, 100.0);
            // Power bounds are set explicitly here rather than taken from DoubleRange's
            // parameterless 0..9999999 span.
            cool.powerTotal = new DoubleRange(0.0, 1000000);
            cool.powerSensible = new DoubleRange(0.0, 1000000);

            heat = new EnvironmentSetAttributesLimitsHeatParams();
            heat.temperatureAirDryBulb = new DoubleRange(+10.0, +26.0);
            heat.relativeHumidity = new DoubleRange(0.0, 100.0);
            // For heating, CheckLimits requires outlet <= inlet; for example, in 30 with out 40
            // fails although both values lie in their ranges.
            heat.temperatureWaterIn = new DoubleRange(+30.0, +80.0);
            heat.temperatureWaterOut = new DoubleRange(+10.0, +70.0);
            heat.waterFlow = new DoubleRange(50.0, 50000.0);
            heat.glycolPercent = new DoubleRange(0.0, 100.0);
            heat.power = new DoubleRange(0.0, 1000000);
        }

        [Serializable]
        public class EnvironmentSetAttributesLimitsCoolParams
        {
            public DoubleRange temperatureAirDryBulb { get; set; }
            public DoubleRange temperatureAirWetBulb { get; set; }
            public DoubleRange relativeHumidity { get; set; }
            public DoubleRange temperatureWaterIn { get; set; }
            public DoubleRange temperatureWaterOut { get; set; }
            public DoubleRange waterFlow { get; set; }
            public DoubleRange glycolPercent { get; set; }
            public DoubleRange powerTotal { get; set; }
            public DoubleRange powerSensible { get; set; }
        }

        /// <summary>
        /// Has no wet-bulb entry, which matches CheckLimits checking only the heat dry bulb.
        /// </summary>
        [Serializable]
        public class EnvironmentSetAttributesLimitsHeatParams
        {
            public DoubleRange temperatureAirDryBulb { get; set; }
            public DoubleRange relativeHumidity { get; set; }
            public DoubleRange temperatureWaterIn { get; set; }
            public DoubleRange temperatureWaterOut { get; set; }
            public DoubleRange waterFlow { get; set; }
            public DoubleRange glycolPercent { get; set; }
            public DoubleRange power { get; set; }
        }
    }
}
