/*
 * Collects the computed performance of one run: air flow, prevalence, sound, electrical and fan
 * figures, plus cooling and heating values grouped in two structs. The constructor gives the main
 * results new AttributeResults values and sizes each octave-band array to seven. It also marks
 * every band set as not yet elaborated and leaves the three ranks NotDefined. SetRanks later folds
 * the verify values of chosen results into one AttributeResult per area through
 * AttributeResults.Worse, and the heating rank picks its inputs from the room's pipe system.
 */
using System;
using System.Linq;

namespace Aldenex.RalvaNo
{
    [Serializable]
    public class RunsetResults
    {
        #region Structs
        /// <summary>
        /// Cooling figures. Because cool is a field and CoolParams is a value type, its members can
        /// be assigned in place, as the constructor does.
        /// </summary>
        [Serializable]
        public struct CoolParams
        {
            public double coefficientConversionPower;
            public double coefficientConversionRST;
            public double temperatureWaterIn;
            public double temperatureWaterOut;
            public double outletTemperatureAirDB;
            public double outletTemperatureAirWB;
            public double outletRelativeHumidity;
            public AttributeResults powerTotal;
            public double powerTotalNominal;
            public double powerTotalNoGlycol;
            public double powerTotalRangeMin;
            public double powerTotalRangeMax;
            public double powerSensibleRangeMin;
            public double powerSensibleRangeMax;
            public AttributeResults powerSensible;
            public AttributeResults requestedPowerTotal;
            public AttributeResults requestedPowerSensible;
            public double waterFlow;
            public double waterFlowNoGlycol;
            public AttributeResults reynoldsNumber;
            public double pressureDrop;
        }

        /// <summary>
        /// Heating figures. SetRankHeat reads powerRX for two-pipe reversible and four-pipe rooms,
        /// and power and requestedPower in every other case.
        /// </summary>
        [Serializable]
        public struct HeatParams
        {
            public double coefficientConversionPower;
            public double temperatureWaterIn;
            public double temperatureWaterOut;
            public double outletTemperatureAirDB;
            public double outletTemperatureAirWB;
            public double outletRelativeHumidity;
            public double outletRXTemperatureAirDB;
            public double outletRXTemperatureAirWB;
            public double outletRXRelativeHumidity;

            public AttributeResults power;
            public AttributeResults powerRX;
            public double powerRangeMin;
            public double powerRangeMax;
            public double powerNominal;
            public double powerNoGlycol;

            public AttributeResults requestedPower;

            public double waterFlow;
            public double waterFlowNoGlycol;
            public AttributeResults reynoldsNumber;
            public double pressureDrop;
        }

        /// <summary>
        /// One AttributeResult per area, each written by its own SetRank method and NotDefined
        /// until then.
        /// </summary>
        [Serializable]
        public struct RankRunset
        {
            public AttributeResult general;
            public AttributeResult cool;
            public AttributeResult heat;
        }
        #endregion

        public AttributeResults attributes { get; set; }
        /// <summary>
        /// Declared as a field, not a property, so callers can write cool.powerTotal and the other
        /// members directly. A property would return a copy of the struct, and such member writes
        /// would not compile.
        /// </summary>
        public CoolParams cool;
        public HeatParams heat;
        public AttributeResults prevalence;
        public AttributeResults soundPower;
        public AttributeResults soundNRIndex;
        public AttributeResults electricalConsuption;
        public AttributeResults specificFanPower;
        public AttributeResults airFlow { get; set; }
        public double airFlowMin { get; set; }
        public double airFlowMax { get; set; }
        /// <summary>
        /// Seven entries per array. The octave-band coefficient tables in UnitPerformance and the
        /// silencer arrays in UnitSelection have the same count. The isElaborated flag beside each
        /// array starts false.
        /// </summary>
        public AttributeResults[] soundPowerOctaveBandTotal;
        public AttributeResults soundPowerLwATotal;
        public bool isElaboratedSoundPowerOctaveBandTotal { get; set; }
        public AttributeResults[] soundPowerOctaveBandSuctionBody;
        public AttributeResults soundPowerLwASuctionBody;
        public bool isElaboratedSoundPowerOctaveBandSuctionBody { get; set; }
        public AttributeResults[] soundPowerOctaveBandDischarge;
        public AttributeResults soundPowerLwADischarge;
        public bool isElaboratedSoundPowerOctaveBandDischarge { get; set; }
        public AttributeResults[] soundPressureOctaveBandTotal;
        public AttributeResults soundPressureLwTotal;
        public bool isElaboratedSoundPressureOctaveBandTotal { get; set; }
        public AttributeResults[] soundPressureOctaveBandSuctionBody;
        public AttributeResults soundPressureLwSuctionBody;
        public bool isElaboratedSoundPressureOctaveBandSuctionBody { get; set; }
        public AttributeResults[] soundPressureOctaveBandDischarge;
        public AttributeResults soundPressureLwDischarge;
        public bool isElaboratedSoundPressureOctaveBandDischarge { get; set; }
        public AttributeResults soundNRIndexTotal;
        public bool isElaboratedSoundNRIndexTotal { get; set; }
        public AttributeResults soundNRIndexSuctionBody;
        public bool isElaboratedSoundNRIndexSuctionBody { get; set; }
        public AttributeResults soundNRIndexDischarge;
        public bool isElaboratedSoundNRIndexDischarge { get; set; }
        /// <summary>
        /// Struct field, updated member by member by SetRankGeneral, SetRankCool and SetRankHeat.
        /// </summary>
        public RankRunset rank;
        // Costruttore di default
        public RunsetResults()
        {
            attributes = new AttributeResults();
            airFlow = new AttributeResults();
            cool.powerTotal = new AttributeResults();
            cool.powerSensible = new AttributeResults();
            cool.requestedPowerTotal = new AttributeResults();
            cool.requestedPowerSensible = new AttributeResults();
            cool.reynoldsNumber = new AttributeResults();
            heat.power = new AttributeResults();
            heat.requestedPower = new AttributeResults();
            heat.reynoldsNumber = new AttributeResults();
            prevalence = new AttributeResults();
            soundPower = new AttributeResults();
            soundNRIndex = new AttributeResults();

            isElaboratedSoundPowerOctaveBandTotal = false;
            // The loop fills every slot with its own new AttributeResults(). Count() here is the
            // LINQ extension over the array and equals its length of 7.
            soundPowerOctaveBandTotal = new AttributeResults[7];
            for (int i = 0; i < soundPowerOctaveBandTotal.Count(); i++)
                soundPowerOctaveBandTotal[i] = new AttributeResults();
            soundPressureLwTotal = new AttributeResults();

            isElaboratedSoundPowerOctaveBandSuctionBody = false;
            soundPowerOctaveBandSuctionBody = new AttributeResults[7];
            for (int i = 0; i < soundPowerOctaveBandSuctionBody.Count(); i++)
                soundPowerOctaveBandSuctionBody[i] = new AttributeResults();
            soundPressureLwSuctionBody = new AttributeResults();

            isElaboratedSoundPowerOctaveBandDischarge = false;
            soundPowerOctaveBandDischarge = new AttributeResults[7];
            for (int i = 0; i < soundPowerOctaveBandDischarge.Count(); i++)
                soundPowerOctaveBandDischarge[i] = new AttributeResults();
            soundPressureLwDischarge = new AttributeResults();

            isElaboratedSoundPressureOctaveBandTotal = false;
            soundPressureOctaveBandTotal = new AttributeResults[7];
            for (int i = 0; i < soundPressureOctaveBandTotal.Count(); i++)
                soundPressureOctaveBandTotal[i] = new AttributeResults();

            isElaboratedSoundPressureOctaveBandSuctionBody = false;
            soundPressureOctaveBandSuctionBody = new AttributeResults[7];
            for (int i = 0; i < soundPressureOctaveBandSuctionBody.Count(); i++)
                soundPressureOctaveBandSuctionBody[i] = new AttributeResults();

            isElaboratedSoundPressureOctaveBandDischarge = false;
            soundPressureOctaveBandDischarge = new AttributeResults[7];
            for (int i = 0; i < soundPressureOctaveBandDischarge.Count(); i++)
                soundPressureOctaveBandDischarge[i] = new AttributeResults();

            isElaboratedSoundNRIndexTotal = false;
            soundNRIndexTotal = new AttributeResults();
            isElaboratedSoundNRIndexSuctionBody = false;
            soundNRIndexSuctionBody = new AttributeResults();
            isElaboratedSoundNRIndexDischarge = false;
            soundNRIndexDischarge = new AttributeResults();

            electricalConsuption = new AttributeResults();

            // The ranks stay NotDefined until SetRanks or one of the single SetRank methods is
            // called.
            rank.general = AttributeResult.NotDefined;
            rank.cool = AttributeResult.NotDefined;
            rank.heat = AttributeResult.NotDefined;
        }
        /// <summary>
        /// Runs the three rank methods in the order general, cool, heat. Each reads only verify
        /// values and writes only its own member of rank, so the order does not change the outcome.
        /// room goes only to SetRankHeat, and null selects its else branch.
        /// </summary>
        public void SetRanks(EnvironmentSet room = null)
        {
            SetRankGeneral();
            SetRankCool();
            SetRankHeat(room);
        }
        /// <summary>
        /// Combines the verify results of air flow, prevalence, sound power, NR index and
        /// electrical consumption. The octave-band results and specificFanPower take no part.
        /// </summary>
        public void SetRankGeneral()
        {
            rank.general = AttributeResults.Worse(
                airFlow.verify,
                prevalence.verify,
                soundPower.verify,
                soundNRIndex.verify,
                electricalConsuption.verify
            );
        }
        /// <summary>
        /// Uses the five AttributeResults inside cool. Plain double members such as waterFlow or
        /// pressureDrop have no verify value and are not considered.
        /// </summary>
        public void SetRankCool()
        {
            rank.cool = AttributeResults.Worse(
                cool.powerTotal.verify,
                cool.powerSensible.verify,
                cool.requestedPowerTotal.verify,
                cool.requestedPowerSensible.verify,
                cool.reynoldsNumber.verify
            );
        }
        public void SetRankHeat(EnvironmentSet room = null)
        {
            // Example: a room with systemPipesType twoPipesReversible or fourPipes ranks heating
            // on powerRX and reynoldsNumber only, and requestedPower is not considered. A null
            // room, or any other pipe type, falls through to the else branch.
            if (room != null && (room.systemPipesType == UnitSystemPipesType.twoPipesReversible || room.systemPipesType == UnitSystemPipesType.fourPipes))
            {
                rank.heat = AttributeResults.Worse(
                    heat.powerRX.verify,
                    heat.reynoldsNumber.verify
                );
            }
            else
            {
                // Heating rank over power, requestedPower and reynoldsNumber.
                rank.heat = AttributeResults.Worse(
                    heat.power.verify,
                    heat.requestedPower.verify,
                    heat.reynoldsNumber.verify
                );
            }
        }
    }
}
