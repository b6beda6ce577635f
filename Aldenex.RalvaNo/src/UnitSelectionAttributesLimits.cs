using System;

namespace Aldenex.RalvaNo
{
    /// <summary>
    /// Default bounds for selection criteria; every range is filled by the constructor, so callers
    /// can read any property without a null check unless one is later set to null.
    /// </summary>
    [Serializable]
    public class UnitSelectionAttributesLimits
    {
        // NEW
        public UnitSelectionAttributesLimitsCoolParams cool { get; set; }

        /// <summary>
        /// Nested type holding cooling-side limits only; it stays separate from the heating one so
        /// either can gain fields without touching the other.
        /// </summary>
        [Serializable]
        public class UnitSelectionAttributesLimitsCoolParams
        {
            public DoubleRange waterFlow { get; set; }
        }

        // NEW
        public UnitSelectionAttributesLimitsHeatParams heat { get; set; }

        [Serializable]
        public class UnitSelectionAttributesLimitsHeatParams
        {
            public DoubleRange waterFlow { get; set; }
        }

        // GENERAL
        /// <summary>
        /// Air flow (m³/h).
        /// </summary>
        public DoubleRange airFlow { get; set; }

        /// <summary>
        /// Air flow Tolerance (%).
        /// </summary>
        public DoubleRange airFlowTolerance { get; set; }

        /// <summary>
        /// Prevalenza
        /// </summary>
        public DoubleRange prevalence { get; set; }

        /// <summary>
        /// Prevalenza Tolerance (%).
        /// </summary>
        public DoubleRange prevalenceTolerance { get; set; }

        /// <summary>
        /// Prevalenza forzata da parametro Prevalenza (Pa).
        /// </summary>
        public DoubleRange prevalenceForced { get; set; }

        /// <summary>
        /// Electrical power consumption (kWel).
        /// </summary>
        public DoubleRange electricalPowerConsumption { get; set; }

        /// <summary>
        /// Electrical power consumption Tolerance (%).
        /// </summary>
        public DoubleRange electricalPowerConsumptionTolerance { get; set; }

        /// <summary>
        /// Sound Power global (dB(A)).
        /// </summary>
        public DoubleRange soundPowerGlobal { get; set; }

        /// <summary>
        /// Sound Power globale Tolerance (%).
        /// </summary>
        public DoubleRange soundPowerGlobalTolerance { get; set; }

        /// <summary>
        /// Height (mm).
        /// </summary>
        public DoubleRange height { get; set; }

        /// <summary>
        /// Height (%).
        /// </summary>
        public DoubleRange heightTolerance { get; set; }

        /// <summary>
        /// Length (mm).
        /// </summary>
        public DoubleRange length { get; set; }

        /// <summary>
        /// Length (%).
        /// </summary>
        public DoubleRange lengthTolerance { get; set; }

        /// <summary>
        /// Depth (mm).
        /// </summary>
        public DoubleRange depth { get; set; }

        /// <summary>
        /// Depth Tolerance (%).
        /// </summary>
        public DoubleRange depthTolerance { get; set; }

        /// <summary>
        /// Order matters here: cool and heat must be created before their waterFlow ranges are
        /// assigned below, or those assignments throw a NullReferenceException.
        /// </summary>
        public UnitSelectionAttributesLimits()
        {
            // COOL & HEAT
            cool = new UnitSelectionAttributesLimitsCoolParams();
            heat = new UnitSelectionAttributesLimitsHeatParams();
            // GENERAL
            airFlow = new DoubleRange(100d, 5000d);
            // Tolerance ranges are percentages: 0.5 to 50 means a user may allow between half a
            // percent and fifty percent deviation from the requested value.
            airFlowTolerance = new DoubleRange(0.5d, 50);
            prevalence = new DoubleRange(5d, 500d);
            prevalenceTolerance = new DoubleRange(0.5d, 50);
            // Same bounds as prevalence, so a forced value is accepted exactly where a normal one
            // is.
            prevalenceForced = new DoubleRange(5d, 500d);
            // COOLING
            cool.waterFlow = new DoubleRange(50d, 50000d);
            // HEATING PUMP
            heat.waterFlow = new DoubleRange(50d, 50000d);

            // Power range spans 1 to 2000 kWel; values outside are meant to be rejected as
            // criteria.
            electricalPowerConsumption = new DoubleRange(1d, 2000d);
            electricalPowerConsumptionTolerance = new DoubleRange(0.5d, 50d);

            soundPowerGlobal = new DoubleRange(1d, 200d);
            // Sound tolerance tops out at 20 %, lower than the 50 % used for the other criteria.
            soundPowerGlobalTolerance = new DoubleRange(0.5d, 20d);

            // Size limits run from 10 mm to 20000 mm for height, length and depth alike.
            height = new DoubleRange(10d, 20000d);
            heightTolerance = new DoubleRange(0.5d, 50);

            length = new DoubleRange(10d, 20000d);
            lengthTolerance = new DoubleRange(0.5d, 50d);

            depth = new DoubleRange(10d, 20000d);
            depthTolerance = new DoubleRange(0.5d, 50);
        }
    }
}
