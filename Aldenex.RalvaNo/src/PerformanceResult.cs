/*
 * Holds the outcome of a performance calculation: a result for the whole unit set, per-unit
 * results with their dimensions, and a list of runset results, all in the units of one
 * MeasureSystem. Assigning measureSystemValues converts every stored number from the old system to
 * the new one through MeasureConverter. ListRunsetResults converts the runset fields, and
 * PerformanceResults converts the unit dimensions. ConvertResultsToStandardMeasureSystem and
 * ConvertResultsToCustomMeasureSystem route values through the default MeasureSystem and track
 * that state in standardMeasureSystemsValues. GetRanks looks up a runset by value or index and
 * folds the unit set's dimension verify results into its general rank.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aldenex.Utilities;

namespace Aldenex.RalvaNo{
    [Serializable]
    public class PerformanceResults
    {
        public UnitSelection unitSelection;
        public UnitPerformance unitPerformance;
        public EnvironmentSet room;

        /// <summary>
        /// The system the stored numbers are currently expressed in; the conversion methods read it
        /// as the source and replace it with the target.
        /// </summary>
        private MeasureSystem _measureSystemValues;

        /// <summary>
        /// Private store behind unitSetPerformance, whose accessors pass values straight through.
        /// </summary>
        private UnitPerformanceResult _unitSetPerformance { get; set; }
        public UnitPerformanceResult unitSetPerformance
        {
            get {return _unitSetPerformance;}
            set {_unitSetPerformance = value;}
        }
        public List<UnitPerformanceResult> units { get; set; }
        public ListRunsetResults<RunsetResults> runsets { get; set; }
        /// <summary>
        /// True only after ConvertResultsToStandardMeasureSystem; every other conversion sets it to
        /// false. It also starts false, so the first ConvertResultsToCustomMeasureSystem call first
        /// converts from the default system to a new default system.
        /// </summary>
        public bool standardMeasureSystemsValues{ get; set; }
        public MeasureSystem measureSystemValues{ 
            get{ return _measureSystemValues;} 
            set{ 
                // The old system must be captured before the field is overwritten, because it
                // supplies the source units for the conversion below.
                MeasureSystem previousMeasureSystem = _measureSystemValues;
                _measureSystemValues =value;
                // Every assignment converts the stored values, even when the new system uses the
                // same units as the old one.
                ConvertResultsToMeasureSystem(previousMeasureSystem,_measureSystemValues);
            }
        }

        /* constructor */
        public PerformanceResults()
        {
            // Written to the field rather than through measureSystemValues: the setter would run a
            // conversion, and runsets and units are still null until Clear below creates them.
            _measureSystemValues=new MeasureSystem();
            Clear();
        }

        /// <summary>
        /// Replaces the unit set result, the unit list and the runset list with empty ones;
        /// measureSystemValues and standardMeasureSystemsValues keep their values.
        /// </summary>
        public void Clear()
        {
            unitSetPerformance= new UnitPerformanceResult();
            units= new List<UnitPerformanceResult>();
            runsets = new ListRunsetResults<RunsetResults>();
        }

        /// <summary>
        /// Finds the runset whose attributes.value equals runsetValue, replaces its general rank
        /// with AttributeResults.Worse of that rank and the verify results of the unit set's depth,
        /// length and height, and returns the rank.
        /// </summary>
        public RunsetResults.RankRunset GetRanks(double runsetValue)
        {
            // GetIndexRunset returns -1 when no runset matches, and indexing the list with -1
            // throws ArgumentOutOfRangeException, so callers must pass a value that is present.
            var rank = runsets[GetIndexRunset(runsetValue)].rank;
            // Only the unitSetPerformance dimensions feed in here; the per-unit entries in units
            // are not consulted.
            rank.general = AttributeResults.Worse(new[]{rank.general,
                                            unitSetPerformance.dimensions.depth.verify,
                                            unitSetPerformance.dimensions.length.verify,
                                            unitSetPerformance.dimensions.height.verify});
            return rank;
        }

        /// <summary>
        /// Converts all stored numbers in place from sourceMS units to destinationMS units: first
        /// every runset through ListRunsetResults, then the height, length and depth of each entry
        /// in units using the size category.
        /// </summary>
        private void ConvertResultsToMeasureSystem(MeasureSystem sourceMS, MeasureSystem destinationMS)
        {
            MeasureConverter converter=new MeasureConverter();

            runsets.ConvertToMeasureSystem(sourceMS, destinationMS);
            for (int i = 0; i < units.Count; i++)
            {
                // All three dimensions use the size unit pair, for example Millimeters in the
                // default system to Meters in a custom one; the stored value becomes whatever
                // convertMeasure returns.
                units[i].dimensions.height.value=converter.convertMeasure<MeasureUnitSizeType>(units[i].dimensions.height.value,sourceMS.size.measureUnit, destinationMS.size.measureUnit);
                units[i].dimensions.length.value=converter.convertMeasure<MeasureUnitSizeType>(units[i].dimensions.length.value,sourceMS.size.measureUnit, destinationMS.size.measureUnit);
                units[i].dimensions.depth.value=converter.convertMeasure<MeasureUnitSizeType>(units[i].dimensions.depth.value,sourceMS.size.measureUnit, destinationMS.size.measureUnit);
            }
            // Set here as well as in the measureSystemValues setter, because the two public
            // ConvertResultsTo methods call this method directly. Without this line the stored
            // system would still name the old units.
            _measureSystemValues=destinationMS;
            // Every conversion clears the flag; ConvertResultsToStandardMeasureSystem sets it back
            // to true only after this call returns, so that order must be kept.
            standardMeasureSystemsValues=false;
        }
        public void ConvertResultsToCustomMeasureSystem( MeasureSystem customMS)
        {
            // Values not flagged as standard are first brought to the default units, so the next
            // step can assume its source is the default MeasureSystem.
            if(!standardMeasureSystemsValues){
                ConvertResultsToStandardMeasureSystem();
            }
            // A fresh MeasureSystem carries the default units. With air flow in CubicMetersHour by
            // default and CubicFoot in customMS, convertMeasure receives CubicMetersHour as source
            // and CubicFoot as target.
            MeasureSystem a = new MeasureSystem();
            ConvertResultsToMeasureSystem(a,customMS);
            standardMeasureSystemsValues=false;
        }
        public void ConvertResultsToStandardMeasureSystem()
        {
            // Runs only while the flag is false, so a second call right after the first does
            // nothing rather than converting standard values as if they were still in the previous
            // custom units.
            if(!standardMeasureSystemsValues){
                MeasureSystem a = new MeasureSystem();
                // The source is the current system and the target a default one, so custom values
                // are brought back to standard units.
                ConvertResultsToMeasureSystem(measureSystemValues, a);
                // Set after the conversion, because ConvertResultsToMeasureSystem clears the flag.
                standardMeasureSystemsValues=true;
            }
        }

        /// <summary>
        /// Same as the double overload but takes the list position directly; an index outside 0 to
        /// Count-1 throws ArgumentOutOfRangeException.
        /// </summary>
        public RunsetResults.RankRunset GetRanks(int runsetIndex)
        {
            var rank = runsets[runsetIndex].rank;
            rank.general = AttributeResults.Worse(new[]{rank.general,
                                            unitSetPerformance.dimensions.depth.verify,
                                            unitSetPerformance.dimensions.length.verify,
                                            unitSetPerformance.dimensions.height.verify});
            return rank;
        }

        /// <summary>
        /// A linear scan that returns the first runset whose attributes.value is exactly equal to
        /// runsetValue, or -1 when none is. The == comparison on doubles is exact, so
        /// 0.30000000000000004 does not match 0.3.
        /// </summary>
        public int GetIndexRunset(double runsetValue)
        {
            for (int i = 0; i < runsets.Count(); i++)
            {
                if(runsets[i].attributes.value==runsetValue){
                    return i;
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// Pairs a Unit with dimension results; assigning unit copies its height, length and depth into
    /// the dimension values.
    /// </summary>
    [Serializable]
    public class UnitPerformanceResult{
        private Unit _unit;
        public Unit unit
        {
            get{ return _unit; }
            set{ 
                _unit = value;
                // dimensions must already exist when unit is assigned, because SetDimensionsValue
                // writes into it, and a null unit throws when its height is read.
                SetDimensionsValue();
            }
        }
        public DimensionsResults dimensions { get; set; }

        public UnitPerformanceResult(){
            // dimensions is created before unit is assigned, since the unit setter writes into
            // dimensions.
            dimensions = new DimensionsResults();
            unit = new Unit();
        }
        public UnitPerformanceResult(Unit unitIn, DimensionsResults dimensionResultsIn = null){
            // Without dimensions, a fresh DimensionsResults is used. When one is passed, only the
            // value of its height, length and depth is replaced by the unit's sizes on the next
            // assignment.
            if(dimensionResultsIn==null){
                dimensionResultsIn = new DimensionsResults();
            }
            dimensions=dimensionResultsIn;
            unit= unitIn;
        }

        /// <summary>
        /// Copies the unit's sizes as they are, without any measure system conversion.
        /// </summary>
        private void SetDimensionsValue(){
            this.dimensions.height.value=unit.height;
            this.dimensions.length.value=unit.length;
            this.dimensions.depth.value=unit.depth;
        }
    }
    
    [Serializable]
    public class DimensionsResults{
        public AttributeResults height { get; set; }
        public AttributeResults length { get; set; }
        public AttributeResults depth { get; set; }

        /// <summary>
        /// Creates all three AttributeResults up front, so code writing dimensions.height.value and
        /// the like needs no null check.
        /// </summary>
        public DimensionsResults(){
            height = new AttributeResults();
            length = new AttributeResults();
            depth = new AttributeResults();
        }
    }

    /// <summary>
    /// Extends List&lt;RunsetResults&gt; with index fields and a usable flag, and adds a pass that
    /// converts every runset's values between two measure systems.
    /// </summary>
    [Serializable]
    public class ListRunsetResults<T> :List<RunsetResults>
    {
        /// <summary>
        /// All index fields start at 0 and usable starts true; nothing in this class changes them.
        /// </summary>
        public int indexUsableMin = 0;
        public int indexUsableMax = 0;
        public int indexVerifiedMin = 0;
        public int indexVerifiedMax = 0;
        public int indexSuggested = 0;
        public int indexSet = 0;
        public bool usable = true;

        public ListRunsetResults(){
        }

        /// <summary>
        /// Converts every runset in place, field by field, taking for each field the unit pair of
        /// its category in sourceMS and destinationMS; the generic argument picks which enum kind
        /// convertMeasure works with.
        /// </summary>
        public void ConvertToMeasureSystem(MeasureSystem sourceMS, MeasureSystem destinationMS)
        {
            MeasureConverter converter=new MeasureConverter();
            // Both systems are read only inside the loop, so an empty list never touches them.
            foreach (RunsetResults runsetItem in this)
            {
                // Air flow value and its min and max use the airFlow category, which is
                // CubicMetersHour in the default system.
                runsetItem.airFlow.value            =converter.convertMeasure<MeasureUnitCapacityType>(runsetItem.airFlow.value,            sourceMS.airFlow.measureUnit,       destinationMS.airFlow.measureUnit);
                runsetItem.airFlowMin               =converter.convertMeasure<MeasureUnitCapacityType>(runsetItem.airFlowMin,               sourceMS.airFlow.measureUnit,       destinationMS.airFlow.measureUnit);
                runsetItem.airFlowMax               =converter.convertMeasure<MeasureUnitCapacityType>(runsetItem.airFlowMax,               sourceMS.airFlow.measureUnit,       destinationMS.airFlow.measureUnit);
                // Cooling water in and out temperatures use temperatureWater, while the outlet air
                // dry and wet bulb temperatures below use temperatureAir.
                runsetItem.cool.temperatureWaterIn  =converter.convertMeasure<MeasureUnitTemperatureType>(runsetItem.cool.temperatureWaterIn,  sourceMS.temperatureWater.measureUnit,destinationMS.temperatureWater.measureUnit);
                runsetItem.cool.temperatureWaterOut =converter.convertMeasure<MeasureUnitTemperatureType>(runsetItem.cool.temperatureWaterOut, sourceMS.temperatureWater.measureUnit,destinationMS.temperatureWater.measureUnit);
                runsetItem.cool.outletTemperatureAirDB =converter.convertMeasure<MeasureUnitTemperatureType>(runsetItem.cool.outletTemperatureAirDB, sourceMS.temperatureAir.measureUnit,       destinationMS.temperatureAir.measureUnit);
                runsetItem.cool.outletTemperatureAirWB =converter.convertMeasure<MeasureUnitTemperatureType>(runsetItem.cool.outletTemperatureAirWB, sourceMS.temperatureAir.measureUnit,       destinationMS.temperatureAir.measureUnit);
                // Every cooling power figure, including the nominal, no-glycol, range bounds,
                // sensible and requested values, uses the powerCool unit.
                runsetItem.cool.powerTotal.value    =converter.convertMeasure<MeasureUnitPowerType>(runsetItem.cool.powerTotal.value,       sourceMS.powerCool.measureUnit,     destinationMS.powerCool.measureUnit);
                runsetItem.cool.powerTotalNominal   =converter.convertMeasure<MeasureUnitPowerType>(runsetItem.cool.powerTotalNominal,      sourceMS.powerCool.measureUnit,     destinationMS.powerCool.measureUnit);
                runsetItem.cool.powerTotalNoGlycol  =converter.convertMeasure<MeasureUnitPowerType>(runsetItem.cool.powerTotalNoGlycol,     sourceMS.powerCool.measureUnit,     destinationMS.powerCool.measureUnit);
                runsetItem.cool.powerTotalRangeMin  =converter.convertMeasure<MeasureUnitPowerType>(runsetItem.cool.powerTotalRangeMin,     sourceMS.powerCool.measureUnit,     destinationMS.powerCool.measureUnit);
                runsetItem.cool.powerTotalRangeMax  =converter.convertMeasure<MeasureUnitPowerType>(runsetItem.cool.powerTotalRangeMax,     sourceMS.powerCool.measureUnit,     destinationMS.powerCool.measureUnit);
                runsetItem.cool.powerSensibleRangeMin  =converter.convertMeasure<MeasureUnitPowerType>(runsetItem.cool.powerSensibleRangeMin,     sourceMS.powerCool.measureUnit,     destinationMS.powerCool.measureUnit);
                runsetItem.cool.powerSensibleRangeMax  =converter.convertMeasure<MeasureUnitPowerType>(runsetItem.cool.powerSensibleRangeMax,     sourceMS.powerCool.measureUnit,     destinationMS.powerCool.measureUnit);
                runsetItem.cool.powerSensible.value =converter.convertMeasure<MeasureUnitPowerType>(runsetItem.cool.powerSensible.value,    sourceMS.powerCool.measureUnit,     destinationMS.powerCool.measureUnit);
                runsetItem.cool.requestedPowerTotal.value =converter.convertMeasure<MeasureUnitPowerType>(runsetItem.cool.requestedPowerTotal.value,    sourceMS.powerCool.measureUnit,     destinationMS.powerCool.measureUnit);
                runsetItem.cool.requestedPowerSensible.value =converter.convertMeasure<MeasureUnitPowerType>(runsetItem.cool.requestedPowerSensible.value,    sourceMS.powerCool.measureUnit,     destinationMS.powerCool.measureUnit);
                // Cooling water flows use the waterFlow category rather than airFlow, although
                // both are MeasureUnitCapacityType; by default that means LitersHour instead of
                // CubicMetersHour.
                runsetItem.cool.waterFlow           =converter.convertMeasure<MeasureUnitCapacityType>(runsetItem.cool.waterFlow,           sourceMS.waterFlow.measureUnit,     destinationMS.waterFlow.measureUnit);
                runsetItem.cool.waterFlowNoGlycol   =converter.convertMeasure<MeasureUnitCapacityType>(runsetItem.cool.waterFlowNoGlycol,   sourceMS.waterFlow.measureUnit,     destinationMS.waterFlow.measureUnit);
                // Coil pressure drop uses pressureDrop, KiloPascal by default, which is kept apart
                // from prevalence further down, Pascal by default.
                runsetItem.cool.pressureDrop        =converter.convertMeasure<MeasureUnitPressureType>(runsetItem.cool.pressureDrop,        sourceMS.pressureDrop.measureUnit,  destinationMS.pressureDrop.measureUnit);
                // The heating side repeats the cooling pattern: water and air temperatures, then
                // heat powers, water flows and pressure drop.
                runsetItem.heat.temperatureWaterIn  =converter.convertMeasure<MeasureUnitTemperatureType>(runsetItem.heat.temperatureWaterIn,  sourceMS.temperatureWater.measureUnit,destinationMS.temperatureWater.measureUnit);
                runsetItem.heat.temperatureWaterOut =converter.convertMeasure<MeasureUnitTemperatureType>(runsetItem.heat.temperatureWaterOut, sourceMS.temperatureWater.measureUnit,destinationMS.temperatureWater.measureUnit);
                runsetItem.heat.outletTemperatureAirDB =converter.convertMeasure<MeasureUnitTemperatureType>(runsetItem.heat.outletTemperatureAirDB, sourceMS.temperatureAir.measureUnit,       destinationMS.temperatureAir.measureUnit);
                runsetItem.heat.outletTemperatureAirWB =converter.convertMeasure<MeasureUnitTemperatureType>(runsetItem.heat.outletTemperatureAirWB, sourceMS.temperatureAir.measureUnit,       destinationMS.temperatureAir.measureUnit);
                // Heating powers use powerHeat, so a system can give cooling and heating in
                // different power units.
                runsetItem.heat.power.value =converter.convertMeasure<MeasureUnitPowerType>(runsetItem.heat.power.value,           sourceMS.powerHeat.measureUnit,     destinationMS.powerHeat.measureUnit);
                runsetItem.heat.powerRangeMin       =converter.convertMeasure<MeasureUnitPowerType>(runsetItem.heat.powerRangeMin,         sourceMS.powerHeat.measureUnit,     destinationMS.powerHeat.measureUnit);
                runsetItem.heat.powerRangeMax       =converter.convertMeasure<MeasureUnitPowerType>(runsetItem.heat.powerRangeMax,         sourceMS.powerHeat.measureUnit,     destinationMS.powerHeat.measureUnit);
                runsetItem.heat.powerNominal        =converter.convertMeasure<MeasureUnitPowerType>(runsetItem.heat.powerNominal,          sourceMS.powerHeat.measureUnit,     destinationMS.powerHeat.measureUnit);
                runsetItem.heat.powerNoGlycol       =converter.convertMeasure<MeasureUnitPowerType>(runsetItem.heat.powerNoGlycol,         sourceMS.powerHeat.measureUnit,     destinationMS.powerHeat.measureUnit);
                runsetItem.heat.requestedPower.value=converter.convertMeasure<MeasureUnitPowerType>(runsetItem.heat.requestedPower.value,   sourceMS.powerHeat.measureUnit,     destinationMS.powerHeat.measureUnit);
                runsetItem.heat.waterFlow           =converter.convertMeasure<MeasureUnitCapacityType>(runsetItem.heat.waterFlow,           sourceMS.waterFlow.measureUnit,     destinationMS.waterFlow.measureUnit);
                runsetItem.heat.waterFlowNoGlycol   =converter.convertMeasure<MeasureUnitCapacityType>(runsetItem.heat.waterFlowNoGlycol,   sourceMS.waterFlow.measureUnit,     destinationMS.waterFlow.measureUnit);
                runsetItem.heat.pressureDrop        =converter.convertMeasure<MeasureUnitPressureType>(runsetItem.heat.pressureDrop,        sourceMS.pressureDrop.measureUnit,  destinationMS.pressureDrop.measureUnit);
                // Prevalence, sound power and electrical consumption each convert with their own
                // category.
                runsetItem.prevalence.value         =converter.convertMeasure<MeasureUnitPressureType>(runsetItem.prevalence.value,         sourceMS.prevalence.measureUnit,    destinationMS.prevalence.measureUnit);
                runsetItem.soundPower.value         =converter.convertMeasure<MeasureUnitSoundPowerType>(runsetItem.soundPower.value,       sourceMS.soundPower.measureUnit,    destinationMS.soundPower.measureUnit);
                // Electrical consumption converts with electricalPower, not with powerCool or
                // powerHeat.
                runsetItem.electricalConsuption.value =converter.convertMeasure<MeasureUnitPowerType>(runsetItem.electricalConsuption.value, sourceMS.electricalPower.measureUnit,destinationMS.electricalPower.measureUnit);
            }
        }
    }
}
