/*
 * Holds a user's request for a unit: targets for air flow, prevalence, water flows, electrical
 * consumption, sound power and size, each with a tolerance, plus sound settings and a set of
 * allowed limits. The measure-system setter and the two Convert methods rescale targets and limits
 * between unit systems and keep standardMeasureSystemsValues in step. CheckLimits then tests each
 * given target, and most of their tolerances, against the limits. It records the first failure by
 * name in limitsError.
 */
using System;
using Aldenex.RalvaNo;
using Aldenex.Utilities;

namespace Aldenex.RalvaNo
{
    [Serializable]
    public class UnitSelection
    {
        #region Classes

        /// <summary>
        /// Wrapper that lets the water flows be addressed as cool.waterFlow and heat.waterFlow, the
        /// same names CheckLimits writes into limitsError.
        /// </summary>
        [Serializable]
        public class UnitSelectionCoolParams
        {
            public double? waterFlow { get; set; }
        }

        [Serializable]
        public class UnitSelectionHeatParams
        {
            public double? waterFlow { get; set; }
        }
        #endregion

        public string id { get; set; }
        public string name { get; set; }

        public UnitInstallationType? installationType { get; set; }
        public UnitEngineType engineType { get; set; }

        /// <summary>
        /// A null target means nothing was requested: it is skipped both in unit conversion and in
        /// CheckLimits.
        /// </summary>
        public double? airFlow { get; set; }
        /// <summary>
        /// Tolerances are never converted between measure systems. CheckLimits tests a tolerance
        /// only when its target is non-null.
        /// </summary>
        public double airFlowTolerance { get; set; }

        public double? prevalence { get; set; }
        public double prevalenceTolerance { get; set; }
        public double? prevalenceForced { get; set; }
        public UnitFilterEfficiency? filterEfficiency { get; set; }
        public UnitSelectionCoolParams cool { get; set; }
        public UnitSelectionHeatParams heat { get; set; }
        public double? electricalPowerConsumption { get; set; }
        public double electricalPowerConsumptionTolerance { get; set; }
        public double? soundPowerGlobal { get; set; }
        public double soundPowerGlobalTolerance { get; set; }
        public double? height { get; set; }
        public double heightTolerance { get; set; }
        public double? length { get; set; }
        public double lengthTolerance { get; set; }
        public double? depth { get; set; }
        public double depthTolerance { get; set; }
        public double powerDistribution { get; set; }
        public double distanceMeasure { get; set; }
        public int directionFactor { get; set; }
        /// <summary>
        /// Seven entries each, the same count as the octave-band arrays in RunsetResults.
        /// </summary>
        public double[] soundSilencerSuctionBody { get; set; }
        public double[] soundSilencerDischarge { get; set; }
        public double[] soundSilencerTotal { get; set; }

        /// <summary>
        /// Allowed ranges used by CheckLimits. Their min and max are rescaled together with the
        /// targets whenever the measure system changes.
        /// </summary>
        public UnitSelectionAttributesLimits limits { get; set; }
        /// <summary>
        /// Name of the first field that failed CheckLimits, such as "airFlow" or "cool.waterFlow".
        /// Empty by default.
        /// </summary>
        public string limitsError { get; set; }

        // Set by default, and when set by user
        private MeasureSystem _measureSystemValues;
        public MeasureSystem measureSystemValues
        {
            get => _measureSystemValues;
            set
            {
                // The old system is saved first because the conversion needs both source and
                // destination. Assigning also sets standardMeasureSystemsValues to false, even
                // when the new value is a plain new MeasureSystem.
                MeasureSystem oldvalue = _measureSystemValues;
                _measureSystemValues = value;
                ConvertToMeasureSystem(oldvalue, _measureSystemValues);
            }
        }
        public bool standardMeasureSystemsValues { get; set; }

        public UnitSelection()
        {
            setToDefaultValues();
        }

        /// <summary>
        /// In the constructor, id and name are still null, so they become "0" and "Unit Selection".
        /// cool and heat are created before their waterFlow is set; without that, those later lines
        /// would throw.
        /// </summary>
        private void setToDefaultValues()
        {
            _measureSystemValues = new MeasureSystem();

            if (this.id == null) this.id = "0";
            if (this.name == null) this.name = "Unit Selection";
            this.cool = new UnitSelectionCoolParams();
            this.heat = new UnitSelectionHeatParams();
            this.installationType = null;
            this.engineType = UnitEngineType.Multispeed;
            this.airFlow = null;
            this.airFlowTolerance = 10;
            this.prevalence = null;
            this.prevalenceTolerance = 10;
            this.prevalenceForced = null;
            this.filterEfficiency = null;
            this.cool.waterFlow = null;
            this.heat.waterFlow = null;
            this.electricalPowerConsumption = null;
            this.electricalPowerConsumptionTolerance = 10;

            // soundPowerGlobal itself is not assigned and stays null, so this tolerance of 5 is
            // tested only once a target is set.
            this.soundPowerGlobalTolerance = 5;

            this.height = null;
            this.heightTolerance = 10;
            this.length = null;
            this.lengthTolerance = 10;
            this.depth = null;
            this.depthTolerance = 10;

            this.powerDistribution = 100;
            this.distanceMeasure = 2.5;
            this.directionFactor = 2;
            this.soundSilencerSuctionBody = new double[7];
            this.soundSilencerDischarge = new double[7];
            this.soundSilencerTotal = new double[7];
            this.limits = new UnitSelectionAttributesLimits();
            this.limitsError = "";
        }
        
        /// <summary>
        /// Rescales each non-null target, and both bounds of its limit, from sourceMS to
        /// destinationMS using the unit for that quantity. The units are airFlow for capacity,
        /// prevalence for pressure, electrical power, sound power, and one size unit shared by
        /// height, length and depth. Tolerances, prevalenceForced, the water flows and their limits
        /// are left as they are. It ends by storing destinationMS and clearing
        /// standardMeasureSystemsValues, so a caller converting to standard must set the flag
        /// afterwards.
        /// </summary>
        private void ConvertToMeasureSystem(MeasureSystem sourceMS, MeasureSystem destinationMS)
        {
            MeasureConverter measureConverter = new MeasureConverter();
            if (this.airFlow != null) this.airFlow = measureConverter.convertMeasure<MeasureUnitCapacityType>((double)this.airFlow, sourceMS.airFlow.measureUnit, destinationMS.airFlow.measureUnit);
            this.limits.airFlow.min = measureConverter.convertMeasure<MeasureUnitCapacityType>(this.limits.airFlow.min, sourceMS.airFlow.measureUnit, destinationMS.airFlow.measureUnit);
            this.limits.airFlow.max = measureConverter.convertMeasure<MeasureUnitCapacityType>(this.limits.airFlow.max, sourceMS.airFlow.measureUnit, destinationMS.airFlow.measureUnit);
            if (this.prevalence != null) this.prevalence = measureConverter.convertMeasure<MeasureUnitPressureType>((double)this.prevalence, sourceMS.prevalence.measureUnit, destinationMS.prevalence.measureUnit);
            this.limits.prevalence.min = measureConverter.convertMeasure<MeasureUnitPressureType>(this.limits.prevalence.min, sourceMS.prevalence.measureUnit, destinationMS.prevalence.measureUnit);
            this.limits.prevalence.max = measureConverter.convertMeasure<MeasureUnitPressureType>(this.limits.prevalence.max, sourceMS.prevalence.measureUnit, destinationMS.prevalence.measureUnit);
            if (this.electricalPowerConsumption != null) this.electricalPowerConsumption = measureConverter.convertMeasure<MeasureUnitPowerType>((double)this.electricalPowerConsumption, sourceMS.electricalPower.measureUnit, destinationMS.electricalPower.measureUnit);
            this.limits.electricalPowerConsumption.min = measureConverter.convertMeasure<MeasureUnitPowerType>(this.limits.electricalPowerConsumption.min, sourceMS.electricalPower.measureUnit, destinationMS.electricalPower.measureUnit);
            this.limits.electricalPowerConsumption.max = measureConverter.convertMeasure<MeasureUnitPowerType>(this.limits.electricalPowerConsumption.max, sourceMS.electricalPower.measureUnit, destinationMS.electricalPower.measureUnit);
            if (this.soundPowerGlobal != null) this.soundPowerGlobal = measureConverter.convertMeasure<MeasureUnitSoundPowerType>((double)this.soundPowerGlobal, sourceMS.soundPower.measureUnit, destinationMS.soundPower.measureUnit);
            this.limits.soundPowerGlobal.min = measureConverter.convertMeasure<MeasureUnitSoundPowerType>(this.limits.soundPowerGlobal.min, sourceMS.soundPower.measureUnit, destinationMS.soundPower.measureUnit);
            this.limits.soundPowerGlobal.max = measureConverter.convertMeasure<MeasureUnitSoundPowerType>(this.limits.soundPowerGlobal.max, sourceMS.soundPower.measureUnit, destinationMS.soundPower.measureUnit);
            if (this.height != null) this.height = measureConverter.convertMeasure<MeasureUnitSizeType>((double)this.height, sourceMS.size.measureUnit, destinationMS.size.measureUnit);
            this.limits.height.min = measureConverter.convertMeasure<MeasureUnitSizeType>(this.limits.height.min, sourceMS.size.measureUnit, destinationMS.size.measureUnit);
            this.limits.height.max = measureConverter.convertMeasure<MeasureUnitSizeType>(this.limits.height.max, sourceMS.size.measureUnit, destinationMS.size.measureUnit);
            if (this.length != null) this.length = measureConverter.convertMeasure<MeasureUnitSizeType>((double)this.length, sourceMS.size.measureUnit, destinationMS.size.measureUnit);
            this.limits.length.min = measureConverter.convertMeasure<MeasureUnitSizeType>(this.limits.length.min, sourceMS.size.measureUnit, destinationMS.size.measureUnit);
            this.limits.length.max = measureConverter.convertMeasure<MeasureUnitSizeType>(this.limits.length.max, sourceMS.size.measureUnit, destinationMS.size.measureUnit);
            if (this.depth != null) this.depth = measureConverter.convertMeasure<MeasureUnitSizeType>((double)this.depth, sourceMS.size.measureUnit, destinationMS.size.measureUnit);
            this.limits.depth.min = measureConverter.convertMeasure<MeasureUnitSizeType>(this.limits.depth.min, sourceMS.size.measureUnit, destinationMS.size.measureUnit);
            this.limits.depth.max = measureConverter.convertMeasure<MeasureUnitSizeType>(this.limits.depth.max, sourceMS.size.measureUnit, destinationMS.size.measureUnit);
            this._measureSystemValues = destinationMS;
            this.standardMeasureSystemsValues = false;
        }

        /// <summary>
        /// Example: with values in a custom system A, calling this with system B first converts A
        /// back to standard, then converts from a new MeasureSystem to B, so no value is scaled
        /// twice. Here and in ConvertToStandardMeasureSystem, a new MeasureSystem() is taken as the
        /// standard system.
        /// </summary>
        public void ConvertToCustomMeasureSystem(MeasureSystem customMS)
        {
            if (!this.standardMeasureSystemsValues) this.ConvertToStandardMeasureSystem();
            MeasureSystem destinationMS = new MeasureSystem();
            ConvertToMeasureSystem(destinationMS, customMS);
            this.standardMeasureSystemsValues = false;
        }

        /// <summary>
        /// Does nothing when the values are already standard. Otherwise it converts from the
        /// current measureSystemValues to a new MeasureSystem. The flag is set true after the call
        /// because ConvertToMeasureSystem clears it.
        /// </summary>
        public void ConvertToStandardMeasureSystem()
        {
            if (!standardMeasureSystemsValues)
            {
                MeasureSystem destinationMS = new MeasureSystem();
                ConvertToMeasureSystem(this.measureSystemValues, destinationMS);
                this.standardMeasureSystemsValues = true;
            }
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure wins. Example: airFlow 500 with
        /// limits.airFlow 100 to 400 sets limitsError to "airFlow" and returns false before
        /// prevalence is looked at. With airFlow null, neither airFlow nor airFlowTolerance is
        /// checked. A passing run returns true without clearing limitsError. prevalenceForced and
        /// the water flows have no tolerance check.
        /// </summary>
        public bool CheckLimits()
        {
            if (this.airFlow != null) if (!ValueInLimits((double)this.airFlow, this.limits.airFlow)) { this.limitsError = "airFlow"; return false; }
            if ((this.airFlow != null) && (!ValueInLimits(this.airFlowTolerance, this.limits.airFlowTolerance))) { this.limitsError = "airFlowTolerance"; return false; }
            if (this.prevalence != null) if (!ValueInLimits((double)this.prevalence, this.limits.prevalence)) { this.limitsError = "prevalence"; return false; }
            if ((this.prevalence != null) && (!ValueInLimits(this.prevalenceTolerance, this.limits.prevalenceTolerance))) { this.limitsError = "prevalenceTolerance"; return false; }
            if (this.prevalenceForced != null) if (!ValueInLimits((double)this.prevalenceForced, this.limits.prevalenceForced)) { this.limitsError = "prevalenceForced"; return false; }
            if (this.cool.waterFlow!=null) if (!ValueInLimits((double)this.cool.waterFlow, this.limits.cool.waterFlow)) { this.limitsError = "cool.waterFlow"; return false; }
            if (this.heat.waterFlow != null) if (!ValueInLimits((double)this.heat.waterFlow, this.limits.heat.waterFlow)) { this.limitsError = "heat.waterFlow"; return false; }
            if (this.electricalPowerConsumption != null) if (!ValueInLimits((double)this.electricalPowerConsumption, this.limits.electricalPowerConsumption)) { this.limitsError = "electricalPowerConsumption"; return false; }
            if ((this.electricalPowerConsumption != null) && (!ValueInLimits(this.electricalPowerConsumptionTolerance, this.limits.electricalPowerConsumptionTolerance))) { this.limitsError = "electricalPowerConsumptionTolerance"; return false; }
            if (this.soundPowerGlobal != null) if (!ValueInLimits((double)this.soundPowerGlobal, this.limits.soundPowerGlobal)) { this.limitsError = "soundPowerGlobal"; return false; }
            if ((this.soundPowerGlobal != null) && (!ValueInLimits(this.soundPowerGlobalTolerance, this.limits.soundPowerGlobalTolerance))) { this.limitsError = "soundPowerGlobalTolerance"; return false; }
            if (this.height != null) if (!ValueInLimits((double)this.height, this.limits.height)) { this.limitsError = "height"; return false; }
            if ((this.height != null) && (!ValueInLimits(this.heightTolerance, this.limits.heightTolerance))) { this.limitsError = "heightTolerance"; return false; }
            if (this.length != null) if (!ValueInLimits((double)this.length, this.limits.length)) { this.limitsError = "length"; return false; }
            if ((this.length != null) && (!ValueInLimits(this.lengthTolerance, this.limits.lengthTolerance))) { this.limitsError = "lengthTolerance"; return false; }
            if (this.depth != null) if (!ValueInLimits((double)this.depth, this.limits.depth)) { this.limitsError = "depth"; return false; }
            if ((this.depth != null) && (!ValueInLimits(this.depthTolerance, this.limits.depthTolerance))) { this.limitsError = "depthTolerance"; return false; }
            return true;
        }

        /// <summary>
        /// Both bounds are inclusive, so 400 lies inside 100 to 400. A NaN value, or a range whose
        /// min is above its max, always returns false.
        /// </summary>
        private bool ValueInLimits(double value, DoubleRange range)
        {
            return ((value >= range.min) && (value <= range.max));
        }
    }
}
