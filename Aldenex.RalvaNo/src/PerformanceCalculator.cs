using Aldenex.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Aldenex.RalvaNo
{
    /// <summary>
    /// Computes the results of one fan coil for the room and the selection, in the standard measure
    /// system: one runset per fan speed (row of the air flow x prevalence curves), through the
    /// Calculator formulas.
    /// </summary>
    public class PerformanceCalculator
    {
        private UnitSelection unitSelection;
        private EnvironmentSet room;
        private double[,] coolCoefficients;
        private double[,] heatCoefficients;
        private SortedDictionary<double, Dictionary<double, double>> nrPoints;

        /// <summary>
        /// Coefficient matrices are required only for the modes the room enables, so a missing one
        /// fails here instead of inside a runset. nrPointsSet may be null or empty, and then no NR
        /// index from sound pressure is computed.
        /// </summary>
        public PerformanceCalculator(UnitSelection unitSelectionSet, EnvironmentSet roomSet, double[,] coolCoefficientsSet, double[,] heatCoefficientsSet, SortedDictionary<double, Dictionary<double, double>> nrPointsSet)
        {
            if ((roomSet.cool.enabled && coolCoefficientsSet == null) || (roomSet.heat.enabled && heatCoefficientsSet == null))
                throw new PerformanceCalculatorRalvaNoException("Conversion coefficients are missing");

            unitSelection = unitSelectionSet;
            room = roomSet;
            coolCoefficients = coolCoefficientsSet;
            heatCoefficients = heatCoefficientsSet;
            nrPoints = nrPointsSet;
        }

        /// <summary>
        /// Fills one runset per row of coeffCurveAFP, then picks the usable, verified and suggested
        /// speeds. It writes coeffKCurveLimitAFPMin back into up before any runset reads it. For
        /// example, a limit point of 200 at 1000 gives k = 200 / 1000² = 0.0002.
        /// </summary>
        public PerformanceResults ProcessPerformance(UnitPerformance up)
        {
            var res = new PerformanceResults() { unitSelection = unitSelection, unitPerformance = up, room = room };
            res.unitSetPerformance = new UnitPerformanceResult(up.unitSet);
            VerifyDimensions(res.unitSetPerformance.dimensions);
            foreach (Unit u in up.units)
            {
                res.units.Add(new UnitPerformanceResult(u));
                VerifyDimensions(res.units.Last().dimensions);
            }

            // The limit curve k·Q² passes through the stored limit point.
            if (up.curveLimitAFPMin)
                up.coeffKCurveLimitAFPMin = up.prevalenceCurveLimitAFPMin / Math.Pow(up.airFlowCurveLimitAFPMin, 2);

            // Inverter run set values sit on the axis of the Calculator: 1.4 for the first row, i + 1 for the others.
            bool inverter = up.engineType == UnitEngineType.Inverter;
            // Row i always becomes runset i, even for a speed without coefficients, so runset
            // indices stay aligned with matrix rows.
            for (int i = 0; i < up.coeffCurveAFP.GetLength(0); i++)
                res.runsets.Add(ProcessRunset(up, i, (inverter && i == 0) ? 1.4 : i + 1, inverter));

            ListRunsetResults<RunsetResults> runsets = res.runsets;
            // The indices ascend, so Min and Max are the lowest and highest usable rows, which
            // need not be adjacent. When no row is usable, none of the index fields is touched.
            List<int> usable = Enumerable.Range(0, runsets.Count).Where(i => runsets[i].attributes.usable).ToList();
            runsets.usable = usable.Count > 0;
            if (runsets.usable)
            {
                runsets.indexUsableMin = usable.First();
                runsets.indexUsableMax = usable.Last();
                // A row counts as verified when AttributeResults.Worse finds none of its general,
                // cool and heat ranks Bad.
                List<int> verified = usable.Where(i => AttributeResults.Worse(runsets[i].rank.general, runsets[i].rank.cool, runsets[i].rank.heat) != AttributeResult.Bad).ToList();
                if (verified.Count > 0)
                {
                    runsets.indexVerifiedMin = verified.First();
                    runsets.indexVerifiedMax = verified.Last();
                }
                // The suggestion is the row with the lowest GetPoints among verified rows, or
                // among all usable rows when none is verified. OrderBy is stable, so a tie goes to
                // the lowest row. indexSet starts equal to it.
                runsets.indexSuggested = (verified.Count > 0 ? verified : usable).OrderBy(i => AttributeResults.GetPoints(new[] { runsets[i].rank.general, runsets[i].rank.cool, runsets[i].rank.heat })).First();
                runsets.indexSet = runsets.indexSuggested;
            }
            return res;
        }

        /// <summary>
        /// Results of one fan speed. An early return leaves the row unusable with only the fields
        /// set so far. The AttributeResults are created first so they are never null, even then.
        /// </summary>
        private RunsetResults ProcessRunset(UnitPerformance up, int row, double runsetValue, bool inverter)
        {
            var r = new RunsetResults();
            r.attributes.value = runsetValue;
            r.heat.powerRX = new AttributeResults();
            r.soundPowerLwATotal = new AttributeResults();
            r.soundPowerLwASuctionBody = new AttributeResults();
            r.soundPowerLwADischarge = new AttributeResults();
            r.airFlowMin = up.airFlowMin;
            r.airFlowMax = up.airFlowMax;

            double[] curveAFP = Routines.GetRowMatrix(up.coeffCurveAFP, row);
            // A speed whose coefficients are all zero does not exist on this unit.
            if (curveAFP.All(c => c == 0))
            {
                r.attributes.usable = false;
                return r;
            }

            #region Air flow and prevalence
            double airFlow;
            double prevalence = 0;
            // Non-ducted units keep prevalence 0 and get no prevalence verification.
            if (up.installationType != UnitInstallationType.Ducted)
            {
                airFlow = inverter ? Calculator.CalculateAirFlowFrom_No_Ducted_Inverter(up.coeffCurveAFP, runsetValue) : Calculator.CalculateAirFlowFrom_No_Ducted_Multispeed(curveAFP);
            }
            else
            {
                // Air flow and forced prevalence fix the working curve of the ducts; an air flow alone is
                // the working point; otherwise the fan runs at the forced (or nominal) prevalence.
                double? forced = unitSelection.prevalenceForced;
                if (forced.HasValue && unitSelection.airFlow.HasValue)
                    airFlow = inverter ? Calculator.CalculateAirFlowFrom_Ducted_WorkingCurve_Inverter(forced.Value, unitSelection.airFlow.Value, up.coeffCurveAFP, runsetValue, up.airFlowMin, up.airFlowMax)
                                       : Calculator.CalculateAirFlowFrom_Ducted_WorkingCurve_Multispeed(forced.Value, unitSelection.airFlow.Value, curveAFP, up.airFlowMin, up.airFlowMax);
                else if (unitSelection.airFlow.HasValue)
                    airFlow = unitSelection.airFlow.Value;
                else
                    airFlow = inverter ? Calculator.CalculateAirFlowFrom_Ducted_Prevalence_Inverter(forced ?? up.prevalenceNominal, up.coeffCurveAFP, up.airFlowMin, up.airFlowMax, runsetValue)
                                       : Calculator.CalculateAirFlowFrom_Ducted_Prevalence_Multispeed(forced ?? up.prevalenceNominal, curveAFP, up.airFlowMin, up.airFlowMax) ?? 0;

                // A multispeed curve with no point at the requested prevalence yields air flow 0,
                // which the check after this block turns into an unusable row.
                prevalence = inverter ? Calculator.CalculatePrevalence_Inverter(up.coeffCurveAFP, airFlow, runsetValue) : Calculator.CalculatePrevalence_Multispeed(curveAFP, airFlow);

                // Above the limit curve the fan is outside its allowed area; the speed starts where its curve meets it.
                if (up.curveLimitAFPMin)
                {
                    // This row's airFlowMin is narrowed to where its curve meets the limit curve,
                    // and the cool and heat range powers use this narrowed minimum.
                    r.airFlowMin = inverter ? Calculator.CalculateAirFlowFrom_Ducted_WorkingCurve_Inverter(up.prevalenceCurveLimitAFPMin, up.airFlowCurveLimitAFPMin, up.coeffCurveAFP, runsetValue, up.airFlowMin, up.airFlowMax)
                                            : Calculator.CalculateAirFlowFrom_Ducted_WorkingCurve_Multispeed(up.prevalenceCurveLimitAFPMin, up.airFlowCurveLimitAFPMin, curveAFP, up.airFlowMin, up.airFlowMax);
                    // Example: with k 0.0002 and air flow 800 the limit is 128, so a prevalence of
                    // 150 marks the row unusable. The rest is still computed, and the cool and
                    // heat steps stop before outlet air and water.
                    if (prevalence > up.coeffKCurveLimitAFPMin * Math.Pow(airFlow, 2))
                        r.attributes.usable = false;
                }
                // When no prevalence is requested, the forced one is used as the request.
                r.prevalence.verify = Verify(prevalence, unitSelection.prevalence ?? forced, unitSelection.prevalenceTolerance, true);
            }
            r.airFlow.value = airFlow;
            r.prevalence.value = prevalence;
            // Air flow is verified for every installation type, whether it was requested or
            // computed.
            r.airFlow.verify = Verify(airFlow, unitSelection.airFlow, unitSelection.airFlowTolerance, true);
            // !(x > 0) also rejects NaN, so a failed curve solution ends the row here.
            if (!(airFlow > 0) || prevalence < 0)
            {
                r.attributes.usable = false;
                return r;
            }
            #endregion

            #region Electrical consumption and sound
            r.electricalConsuption.value = inverter ? Calculator.CalculateElectricalConsuption_Inverter(up.installationType, up.coeffEletricalConsuption, airFlow, runsetValue)
                                                    : Calculator.CalculateElectricalConsuption_Multispeed(up.installationType, Routines.GetRowMatrix(up.coeffEletricalConsuption, row), airFlow);
            // Consumption is verified as a less-is-better value.
            r.electricalConsuption.verify = Verify(r.electricalConsuption.value, unitSelection.electricalPowerConsumption, unitSelection.electricalPowerConsumptionTolerance, false);
            r.specificFanPower = new AttributeResults() { value = Calculator.CalculateSpecificFanPower(r.electricalConsuption.value, airFlow) };

            r.soundPower.value = Calculator.CalculateSoundPower_AFP(up.coeffSoundPower, airFlow, prevalence);
            r.soundPower.verify = Verify(r.soundPower.value, unitSelection.soundPowerGlobal, unitSelection.soundPowerGlobalTolerance, false);
            r.soundNRIndex.value = Calculator.CalculateNRIndex(r.soundPower.value);

            // The same flag marks both the power and the pressure bands of a region as computed.
            // Sound fills the arrays of r in place.
            r.isElaboratedSoundPowerOctaveBandTotal = r.isElaboratedSoundPressureOctaveBandTotal =
                Sound(up.coeffSoundPowerOctaveBandsTotal, airFlow, prevalence, unitSelection.soundSilencerTotal, r.soundPowerOctaveBandTotal, r.soundPowerLwATotal, r.soundPressureOctaveBandTotal, r.soundPressureLwTotal, r.soundNRIndexTotal);
            r.isElaboratedSoundPowerOctaveBandSuctionBody = r.isElaboratedSoundPressureOctaveBandSuctionBody =
                Sound(up.coeffSoundPowerOctaveBandsSuctionBody, airFlow, prevalence, unitSelection.soundSilencerSuctionBody, r.soundPowerOctaveBandSuctionBody, r.soundPowerLwASuctionBody, r.soundPressureOctaveBandSuctionBody, r.soundPressureLwSuctionBody, r.soundNRIndexSuctionBody);
            r.isElaboratedSoundPowerOctaveBandDischarge = r.isElaboratedSoundPressureOctaveBandDischarge =
                Sound(up.coeffSoundPowerOctaveBandsDischarge, airFlow, prevalence, unitSelection.soundSilencerDischarge, r.soundPowerOctaveBandDischarge, r.soundPowerLwADischarge, r.soundPressureOctaveBandDischarge, r.soundPressureLwDischarge, r.soundNRIndexDischarge);
            // These flags follow Sound: false when a region has no coefficients or there are no NR
            // points.
            r.isElaboratedSoundNRIndexTotal = r.soundNRIndexTotal.usable;
            r.isElaboratedSoundNRIndexSuctionBody = r.soundNRIndexSuctionBody.usable;
            r.isElaboratedSoundNRIndexDischarge = r.soundNRIndexDischarge.usable;
            #endregion

            // Cool runs before heat, and either may clear usable. Ranks are set last from whatever
            // both left.
            if (room.cool.enabled)
                ProcessCool(up, r, airFlow);
            if (room.heat.enabled)
                ProcessHeat(up, r, airFlow);

            r.SetRanks(room);
            return r;
        }

        /// <summary>
        /// Cooling powers, outlet air and water side of one row. Powers and ranges are always
        /// computed. Outlet air, water flow, pressure drop and Reynolds number are computed only
        /// for a row still usable.
        /// </summary>
        private void ProcessCool(UnitPerformance up, RunsetResults r, double airFlow)
        {
            EnvironmentSet.EnvironmentSetCoolParams c = room.cool;
            r.cool.powerTotalNominal = Calculator.CalculateNominalPowerFrom_CurveAirFlow(up.cool.coeffCorrPowerTotal, airFlow);
            // k[2] is used only when the water flow is given.
            double[] k = Coefficients(EnvironmentType.Cooling, coolCoefficients, c.temperatureWaterIn, c.temperatureWaterOut, c.temperatureAirWetBulb, c.temperatureAirDryBulb, c.waterFlowSelected, c.waterFlow, c.glycolEnabled, c.glycol, r.cool.powerTotalNominal);
            r.cool.coefficientConversionPower = k[0];
            r.cool.coefficientConversionRST = k[1];
            r.cool.temperatureWaterIn = c.temperatureWaterIn;
            r.cool.temperatureWaterOut = c.waterFlowSelected ? k[2] : c.temperatureWaterOut;
            // The glycol factor depends on the outlet water temperature, so it must follow the
            // line above.
            double kGlycol = c.glycolEnabled ? Calculator.CalculateKGlycolCorrectPower(EnvironmentType.Cooling, r.cool.temperatureWaterOut, c.glycol.Type, c.glycol.Percentage) : 1;

            // Example: nominal 2000, k[0] 0.9 and glycol factor 0.95 give 1800 without glycol and
            // 1710 in total.
            r.cool.powerTotalNoGlycol = r.cool.powerTotalNominal * k[0];
            r.cool.powerTotal.value = r.cool.powerTotalNoGlycol * kGlycol;
            r.cool.powerSensible.value = Calculator.CalculatePowerSensibleFrom_CurveAirFlow(r.cool.powerTotal.value, up.cool.coeffCorrPowerSensible, airFlow, k[1], k[0]) * kGlycol;
            r.cool.powerTotal.verify = Verify(r.cool.powerTotal.value, c.powerTotal, c.powerTotalTolerance, true);
            r.cool.powerSensible.verify = Verify(r.cool.powerSensible.value, c.powerSensible, c.powerSensibleTolerance, true);
            r.cool.requestedPowerTotal.value = c.powerTotal;
            r.cool.requestedPowerSensible.value = c.powerSensible ?? 0;

            // Ranges: the powers at the ends of the air flow range of the speed.
            r.cool.powerTotalRangeMin = Calculator.CalculateNominalPowerFrom_CurveAirFlow(up.cool.coeffCorrPowerTotal, r.airFlowMin) * k[0] * kGlycol;
            r.cool.powerTotalRangeMax = Calculator.CalculateNominalPowerFrom_CurveAirFlow(up.cool.coeffCorrPowerTotal, r.airFlowMax) * k[0] * kGlycol;
            r.cool.powerSensibleRangeMin = Calculator.CalculatePowerSensibleFrom_CurveAirFlow(r.cool.powerTotalRangeMin, up.cool.coeffCorrPowerSensible, r.airFlowMin, k[1], k[0]) * kGlycol;
            r.cool.powerSensibleRangeMax = Calculator.CalculatePowerSensibleFrom_CurveAirFlow(r.cool.powerTotalRangeMax, up.cool.coeffCorrPowerSensible, r.airFlowMax, k[1], k[0]) * kGlycol;

            if (!(r.cool.powerTotal.value > 0) || r.cool.powerSensible.value < 0)
                r.attributes.usable = false;
            if (!r.attributes.usable)
                return;

            // The routine may clear usable through its ref argument; the water side is still
            // computed after that.
            Calculator.CalculateOutletAir(c.temperatureAirDryBulb, c.temperatureAirWetBulb, r.cool.powerTotal.value, r.cool.powerSensible.value, airFlow, ref r.cool.outletTemperatureAirDB, ref r.cool.outletTemperatureAirWB, ref r.cool.outletRelativeHumidity, ref r.attributes.usable);

            // A given water flow is taken as is. Otherwise it comes from the temperatures and the
            // power without glycol, and glycol then sets the final flow from the full power.
            r.cool.waterFlowNoGlycol = c.waterFlowSelected ? c.waterFlow : Calculator.CalculateWaterFlow(r.cool.temperatureWaterIn, r.cool.temperatureWaterOut, r.cool.powerTotalNoGlycol);
            r.cool.waterFlow = c.glycolEnabled ? Calculator.CalculateWaterFlowGlycoled(EnvironmentType.Cooling, r.cool.temperatureWaterIn, r.cool.temperatureWaterOut, r.cool.powerTotal.value, c.glycol.Type, c.glycol.Percentage) : r.cool.waterFlowNoGlycol;
            r.cool.pressureDrop = Calculator.CalculatePressureDrop(EnvironmentType.Cooling, 9.5, r.cool.temperatureWaterIn, r.cool.temperatureWaterOut, r.cool.waterFlow, up.cool.nominalPressureDrop, up.cool.nominalWaterFlow, c.glycolEnabled, c.glycol.Type, c.glycol.Percentage);
            // Reynolds number at the mean water temperature (10 and 15 give 12.5), always on the
            // main coil.
            r.cool.reynoldsNumber.value = Calculator.CalculateReynoldsNumber((r.cool.temperatureWaterIn + r.cool.temperatureWaterOut) / 2, up.coilMainCircuit, up.coilMainDiameter, r.cool.waterFlow);
        }

        /// <summary>
        /// Heating power, electric resistance, outlet air and water side of one row. Only k[0] and
        /// k[2] are used. Outlet air and water side run only for a row still usable.
        /// </summary>
        private void ProcessHeat(UnitPerformance up, RunsetResults r, double airFlow)
        {
            EnvironmentSet.EnvironmentSetHeatParams h = room.heat;
            r.heat.powerNominal = Calculator.CalculateNominalPowerFrom_CurveAirFlow(up.heat.coeffCorrPower, airFlow);
            double[] k = Coefficients(EnvironmentType.Heating, heatCoefficients, h.temperatureWaterIn, h.temperatureWaterOut, h.temperatureAirWetBulb, h.temperatureAirDryBulb, h.waterFlowSelected, h.waterFlow, h.glycolEnabled, h.glycol, r.heat.powerNominal);
            r.heat.coefficientConversionPower = k[0];
            r.heat.temperatureWaterIn = h.temperatureWaterIn;
            r.heat.temperatureWaterOut = h.waterFlowSelected ? k[2] : h.temperatureWaterOut;
            double kGlycol = h.glycolEnabled ? Calculator.CalculateKGlycolCorrectPower(EnvironmentType.Heating, r.heat.temperatureWaterOut, h.glycol.Type, h.glycol.Percentage) : 1;

            r.heat.powerNoGlycol = r.heat.powerNominal * k[0];
            r.heat.power.value = r.heat.powerNoGlycol * kGlycol;
            r.heat.power.verify = Verify(r.heat.power.value, h.power, h.powerTolerance, true);
            r.heat.requestedPower.value = h.power;
            r.heat.powerRangeMin = Calculator.CalculateNominalPowerFrom_CurveAirFlow(up.heat.coeffCorrPower, r.airFlowMin) * k[0] * kGlycol;
            r.heat.powerRangeMax = Calculator.CalculateNominalPowerFrom_CurveAirFlow(up.heat.coeffCorrPower, r.airFlowMax) * k[0] * kGlycol;

            // Two-pipe and four-pipe systems with resistance heat with the electric resistance.
            if (room.systemPipesType == UnitSystemPipesType.TwoPipeResistance || room.systemPipesType == UnitSystemPipesType.FourPipeResistance)
            {
                // The resistance is verified against the same requested power as the water coil.
                // It is filled even for a row that ends unusable below.
                r.heat.powerRX.value = up.heat.powerRX;
                r.heat.powerRX.verify = Verify(up.heat.powerRX, h.power, h.powerTolerance, true);
                // Its outlet air uses a local flag, so a failure there never changes the row's
                // usable.
                bool rxResult = true;
                Calculator.CalculateOutletAir(h.temperatureAirDryBulb, h.temperatureAirWetBulb, -up.heat.powerRX, -up.heat.powerRX, airFlow, ref r.heat.outletRXTemperatureAirDB, ref r.heat.outletRXTemperatureAirWB, ref r.heat.outletRXRelativeHumidity, ref rxResult);
            }

            if (!(r.heat.power.value > 0))
                r.attributes.usable = false;
            if (!r.attributes.usable)
                return;

            // Heating is passed as negative total and sensible power, so the routine raises the air temperature.
            Calculator.CalculateOutletAir(h.temperatureAirDryBulb, h.temperatureAirWetBulb, -r.heat.power.value, -r.heat.power.value, airFlow, ref r.heat.outletTemperatureAirDB, ref r.heat.outletTemperatureAirWB, ref r.heat.outletRelativeHumidity, ref r.attributes.usable);

            r.heat.waterFlowNoGlycol = h.waterFlowSelected ? h.waterFlow : Calculator.CalculateWaterFlow(r.heat.temperatureWaterIn, r.heat.temperatureWaterOut, r.heat.powerNoGlycol);
            r.heat.waterFlow = h.glycolEnabled ? Calculator.CalculateWaterFlowGlycoled(EnvironmentType.Heating, r.heat.temperatureWaterIn, r.heat.temperatureWaterOut, r.heat.power.value, h.glycol.Type, h.glycol.Percentage) : r.heat.waterFlowNoGlycol;
            r.heat.pressureDrop = Calculator.CalculatePressureDrop(EnvironmentType.Heating, 70.0, r.heat.temperatureWaterIn, r.heat.temperatureWaterOut, r.heat.waterFlow, up.heat.nominalPressureDrop, up.heat.nominalWaterFlow, h.glycolEnabled, h.glycol.Type, h.glycol.Percentage);
            // A four-pipe unit heats in its secondary coil.
            bool secondary = room.systemPipesType == UnitSystemPipesType.FourPipe;
            // Only FourPipe uses the secondary coil; FourPipeResistance uses the main coil like
            // the two-pipe systems.
            r.heat.reynoldsNumber.value = Calculator.CalculateReynoldsNumber((r.heat.temperatureWaterIn + r.heat.temperatureWaterOut) / 2, secondary ? up.coilSecondaryCircuit : up.coilMainCircuit, secondary ? up.coilSecondaryDiameter : up.coilMainDiameter, r.heat.waterFlow);
        }

        /// <summary>
        /// {power coefficient, RST coefficient, outlet water temperature}: from the water temperatures, or
        /// from the water flow (without or with glycol), when the flow is given.
        /// </summary>
        private static double[] Coefficients(EnvironmentType etype, double[,] matrix, double waterIn, double waterOut, double airWB, double airDB, bool waterFlowSelected, double waterFlow, bool glycolEnabled, Glycol glycol, double powerNominal)
        {
            // Glycol enters only when a water flow is given; otherwise flow, glycol and nominal
            // power are ignored.
            if (!waterFlowSelected)
                return Calculator.CalculateCoefficientConversion(etype, matrix, waterIn, waterOut, airWB, airDB);
            if (!glycolEnabled)
                return Calculator.CalculateCoefficientConversion(etype, matrix, waterIn, airWB, airDB, powerNominal, waterFlow);
            return Calculator.CalculateCoefficientConversion(etype, matrix, waterIn, airWB, airDB, powerNominal, waterFlow, glycol.Type, glycol.Percentage);
        }

        /// <summary>
        /// Octave bands of sound power (A-weighted) and of sound pressure in the room, their sums and the NR
        /// index, for one region of the unit; false when the unit has no coefficients for it.
        /// </summary>
        private bool Sound(double[,] coefficients, double airFlow, double prevalence, double[] silencer, AttributeResults[] power, AttributeResults powerLwA, AttributeResults[] pressure, AttributeResults pressureLw, AttributeResults nr)
        {
            // nr.usable is cleared first, so every early exit leaves the NR index unusable.
            nr.usable = false;
            // A region whose coefficients are all zero has no data, and its bands and pressure sum
            // are left untouched.
            if (coefficients.Cast<double>().All(c => c == 0))
            {
                powerLwA.usable = false;
                return false;
            }

            double[] bands = Calculator.CalculateSoundPowerOctaveBand(coefficients, airFlow, prevalence);
            double[] pressures = Calculator.CalculateSoundPressureOctaveBand(bands, unitSelection.distanceMeasure, unitSelection.directionFactor, room.roomDetails.volume, room.roomDetails.height, room.roomDetails.reverberTime, silencer);
            // power and pressure must hold at least as many entries as the bands returned.
            for (int i = 0; i < bands.Length; i++)
            {
                power[i].value = bands[i];
                pressure[i].value = pressures[i];
            }
            // Energy sum of the bands: two bands of 80 dB give about 83.0 dB.
            powerLwA.value = Routines.CalculateLogarithmicSum(bands);
            pressureLw.value = Routines.CalculateLogarithmicSum(pressures);
            if (nrPoints != null && nrPoints.Count > 0)
            {
                nr.value = Calculator.CalculateNRFromSoundPressure(pressures, nrPoints);
                nr.usable = true;
            }
            return true;
        }

        /// <summary>
        /// Dimensions are less-is-better; an unrequested or zero dimension is NotDefined.
        /// </summary>
        private void VerifyDimensions(DimensionsResults d)
        {
            d.height.verify = Verify(d.height.value, unitSelection.height, unitSelection.heightTolerance, false);
            d.length.verify = Verify(d.length.value, unitSelection.length, unitSelection.lengthTolerance, false);
            d.depth.verify = Verify(d.depth.value, unitSelection.depth, unitSelection.depthTolerance, false);
        }

        /// <summary>
        /// Compares a value with the request (none, or 0, is NotDefined) and its tolerance in percent.
        /// Where more is better, short of the request within the tolerance is InTolerance and beyond it
        /// by more than the tolerance is Oversized; where less is better, over the request within the
        /// tolerance is InTolerance.
        /// </summary>
        private static AttributeResult Verify(double value, double? requested, double tolerance, bool moreIsBetter)
        {
            if (!requested.HasValue || requested.Value == 0)
                return AttributeResult.NotDefined;

            double req = requested.Value;
            // Abs keeps the band positive for a negative request.
            double tol = Math.Abs(req) * tolerance / 100;
            // Example with request 1000 and tolerance 10: 850 is Bad, 950 InTolerance, 1000 to
            // 1100 Good, 1150 Oversized. With less is better, 1050 is InTolerance and 1150 Bad.
            if (moreIsBetter)
                return value < req - tol ? AttributeResult.Bad : value < req ? AttributeResult.InTolerance : value > req + tol ? AttributeResult.Oversized : AttributeResult.Good;
            return value > req + tol ? AttributeResult.Bad : value > req ? AttributeResult.InTolerance : AttributeResult.Good;
        }
    }
}
