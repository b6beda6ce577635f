/*
 * Holds the performance data of one unit model: identifiers, type settings, heating and cooling
 * blocks, air-flow limits, fan curve data, and coefficient tables for sound and electrical
 * consumption. The constructor fixes the size of every coefficient array, so any code that fills
 * or reads them must use these shapes.
 */
using System;
using System.Collections.Generic;

namespace Aldenex.RalvaNo
{
    [Serializable]
    public class UnitPerformance
    {
        public string idPerformanceUser;
        public Unit unitSet;
        public List<Unit> units;
        public string unitType;
        public string unitModel;
        public UnitPowerSupply powerSupply;
        public string accessoryBattery;
        public string accessoryKitValve;
        public string accessoryFilter;
        public UnitInstallationType installationType;
        public UnitEngineType engineType;
        public UnitFilterEfficiency filterEfficiency;
        public PerformanceHeat heat;
        public PerformanceCool cool;

        public double airFlowMin;
        public double airFlowMax;
        public double prevalenceNominal;
        /// <summary>
        /// Starts false in the constructor, with the air flow and prevalence at the curve limit
        /// both set to zero.
        /// </summary>
        public bool curveLimitAFPMin;
        public double airFlowCurveLimitAFPMin;
        public double prevalenceCurveLimitAFPMin;
        public double coeffKCurveLimitAFPMin;
        public double[,] coeffCurveAFP;

        public double[] coeffSoundPower;
        public double[,] coeffSoundPowerOctaveBandsTotal;
        public double[,] coeffSoundPowerOctaveBandsSuctionBody;
        public double[,] coeffSoundPowerOctaveBandsDischarge;
        public double[,] coeffEletricalConsuption;

        public double coilMainCircuit;
        public double coilMainDiameter;
        public double coilSecondaryCircuit;
        public double coilSecondaryDiameter;

        public bool showSoundFrequencies;

        /// <summary>
        /// Shapes set here: heating and cooling correction arrays of 5 each and a fan curve of 9 by
        /// 4. Global sound power has 10 entries, each octave-band table is 7 by 10 (matching the
        /// seven band slots in RunsetResults), and electrical consumption is 9 by 3.
        /// </summary>
        public UnitPerformance()
        {
            heat.coeffCorrPower = new double[5];

            cool.coeffCorrPowerTotal = new double[5];
            cool.coeffCorrPowerSensible = new double[5];

            coeffCurveAFP = new double[9, 4];

            coeffSoundPower = new double[10];
            coeffSoundPowerOctaveBandsTotal = new double[7, 10];
            coeffSoundPowerOctaveBandsSuctionBody = new double[7, 10];
            coeffSoundPowerOctaveBandsDischarge = new double[7, 10];
            coeffEletricalConsuption = new double[9, 3];

            unitSet = new Unit();
            units = new List<Unit>();
            prevalenceNominal = 0;
            curveLimitAFPMin = false;
            airFlowCurveLimitAFPMin = 0;
            prevalenceCurveLimitAFPMin = 0;
            showSoundFrequencies = true;
        }
    }
}
