/*
 * Computes a unit's fan and water-coil figures in stateless static methods: electrical
 * consumption, sound power and pressure, airflow against prevalence, water-side pressure drop,
 * water flow, glycol correction factors, outlet air and noise rating. Most methods evaluate a
 * coefficient array with Routines.GetYCurve, with the evaluation point appended as the last
 * element. Inverter methods first interpolate each curve column across run set rows with
 * NewtonInterpolator, placing the rows at x = 1.4, 2, 3, … on the run set axis. The coefficient
 * conversion overloads build on each other: the two iterative ones search for a water temperature,
 * then call the four-input interpolating overload for the final power and RST coefficients. Each
 * call builds its own interpolators, so calls share no state.
 */
using Aldenex.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Aldenex.RalvaNo
{
    /// <summary>
    /// Holds no fields; the private helpers near the end serve the coefficient conversion
    /// overloads.
    /// </summary>
    public static class Calculator
    {
        #region Electrical Consuption

        /// <summary>
        /// Calculate the unit electrical consuption with Multi-Speed fan
        /// </summary>
        /// <param name="curveElectricalConsuption">Electrical Consuption curve 5th grade</param>
        /// <param name="airFlow">Calculation Airflow</param>
        /// <returns>Calculated Electrical Consuption</returns>
        public static double CalculateElectricalConsuption_Multispeed(UnitInstallationType installationType, double[] curveElectricalConsuption, double airFlow)
        {    
            // Concat builds a new array, so the caller's curve is left unchanged while
            // Routines.GetYCurve receives the curve coefficients followed by the airflow to
            // evaluate.
            return Routines.GetYCurve(curveElectricalConsuption.Concat(new double[] { airFlow }).ToArray());
        }

        /// <summary>
        /// Calculate the unit electrical consuption with Inverter fan
        /// </summary>
        /// <param name="curvesElectricalConsuption">Electrical Consuption curves, one row for each run set</param>
        /// <param name="airFlow">Calculation Airflow</param>
        /// <param name="runsetValue">Inverter run set value</param>
        /// <returns>Calculated Electrical Consuption</returns>
        public static double CalculateElectricalConsuption_Inverter(UnitInstallationType installationType, double[,] curvesElectricalConsuption, double airFlow, double runsetValue)
        {
            // Each row of curvesElectricalConsuption is one run set; the ducted branch reads
            // columns 0 to 2 and the other branch reads only column 2.
            int curvesCount = curvesElectricalConsuption.GetLength(0);

            // Ducted units interpolate a whole curve for the run set and then evaluate it at
            // airFlow; any other installation type interpolates column 2 alone and returns it
            // directly, so airFlow has no effect on that path.
            if (installationType == UnitInstallationType.Ducted)
            {
                var Y1EC = new List<double[]>();
                var Y2EC = new List<double[]>();
                var Y3EC = new List<double[]>();

                // The first row sits at 1.4 on the run set axis rather than 1, and later rows sit
                // at their 1-based index; with three rows the x values are 1.4, 2 and 3, and a
                // runsetValue of 2.5 falls between the second and third rows.
                for (int i = 1; i <= curvesCount; i++)
                {
                    double thX = i;
                    if (i == 1) { thX = 1.4; }
                    Y1EC.Add(new double[] { thX, curvesElectricalConsuption[i - 1, 0] });
                    Y2EC.Add(new double[] { thX, curvesElectricalConsuption[i - 1, 1] });
                    Y3EC.Add(new double[] { thX, curvesElectricalConsuption[i - 1, 2] });
                }

                // Each column gets its own interpolator, so every coefficient of the curve is
                // interpolated independently at runsetValue.
                var Y1 = new NewtonInterpolator();
                Y1.setListSamples(Y1EC);
                double _1A = Y1.Calculate(runsetValue);

                var Y2 = new NewtonInterpolator();
                Y2.setListSamples(Y2EC);
                double _1B = Y2.Calculate(runsetValue);

                var Y3 = new NewtonInterpolator();
                Y3.setListSamples(Y3EC);
                double _1C = Y3.Calculate(runsetValue);

                // The three interpolated coefficients form this run set's curve, and airFlow is
                // appended as the point at which it is evaluated.
                return Routines.GetYCurve(new double[] { _1A, _1B, _1C, airFlow });
            }

            // Non-ducted path: only column 2 of each row is placed on the run set axis.
            var YEC = new List<double[]>();
            for (int i = 1; i <= curvesCount; i++)
            {
                double thX = i;
                if (i == 1) { thX = 1.4; }
                YEC.Add(new double[] { thX, curvesElectricalConsuption[i - 1, 2] });
            }

            var Y = new NewtonInterpolator();
            Y.setListSamples(YEC);

            // The interpolated value itself is the consumption.
            return Y.Calculate(runsetValue);
        }

        #endregion


        #region Sound Power

        /// <summary>
        /// Calculate the unit Sound Power between the Airflow and Prevalence
        /// </summary>
        /// <param name="curveSoundPower">Sound Power Curve 3th grade AFxP</param>
        /// <param name="airFlow">Calculation Airflow</param>
        /// <param name="prevalence">Calculation Prevalence</param>
        /// <returns>Sound Power Calculated</returns>
        public static double CalculateSoundPower_AFP(double[] curveSoundPower, double airFlow, double prevalence)
        {
            // Two-variable cubic in airflow a and prevalence p: index 0 is the constant, 1 and 2
            // are the linear terms in a and p, 3 to 5 are a², a·p and p², and 6 to 9 are a³, a²·p,
            // a·p² and p³. The array needs at least ten elements or indexing throws.
            return curveSoundPower[9] * Math.Pow(prevalence, 3) +
                   curveSoundPower[8] * Math.Pow(airFlow, 1) * Math.Pow(prevalence, 2) +
                   curveSoundPower[7] * Math.Pow(airFlow, 2) * Math.Pow(prevalence, 1) +
                   curveSoundPower[6] * Math.Pow(airFlow, 3) +
                   curveSoundPower[5] * Math.Pow(prevalence, 2) +
                   curveSoundPower[4] * Math.Pow(airFlow, 1) * Math.Pow(prevalence, 1) +
                   curveSoundPower[3] * Math.Pow(airFlow, 2) +
                   curveSoundPower[2] * Math.Pow(prevalence, 1) +
                   curveSoundPower[1] * Math.Pow(airFlow, 1) + curveSoundPower[0];
        }

        /// <summary>
        /// Calculate the NR index given the Sound Power
        /// </summary>
        /// <param name="soundPower">Sound Power value float dB</param>
        /// <returns>NR indec float dB</returns>
        public static double CalculateNRIndex(double soundPower)
        {
            // Fixed offset: a sound power of 50 gives 35.8.
            return soundPower - 14.2;
        }

        #endregion


        #region Airflow and Prevalence

        /// <summary>
        /// Calculate the spline prevalence. using Inverter fan.
        /// </summary>
        /// <param name="curvesAFP">Airflow x Prevalence Curves, one row for each run set</param>
        /// <param name="airFlow">Calculation Airflow</param>
        /// <param name="runsetValue">Inverter run set value</param>
        /// <returns>Prevalence calculated</returns>
        public static double CalculatePrevalence_Inverter(double[,] curvesAFP, double airFlow, double runsetValue)
        {
            // Four interpolators, one per curve column; setSample adds the run set points one at a
            // time instead of as a list.
            var Y1AFP = new NewtonInterpolator();
            var Y2AFP = new NewtonInterpolator();
            var Y3AFP = new NewtonInterpolator();
            var Y4AFP = new NewtonInterpolator();

            double _1A, _1B, _1C, _1D;

            // Same run set axis as the electrical curves: row 0 at x = 1.4 and row i at i + 1.
            // curvesAFP needs at least four columns.
            for (int i = 0; i < curvesAFP.GetLength(0); i++)
            {
                double thX = (i + 1);
                if (i == 0) { thX = 1.4; }
                Y1AFP.setSample(new double[] { thX, curvesAFP[i, 0] });
                Y2AFP.setSample(new double[] { thX, curvesAFP[i, 1] });
                Y3AFP.setSample(new double[] { thX, curvesAFP[i, 2] });
                Y4AFP.setSample(new double[] { thX, curvesAFP[i, 3] });
            }

            // All four coefficients are taken at the same run set.
            _1A = Y1AFP.Calculate(runsetValue);
            _1B = Y2AFP.Calculate(runsetValue);
            _1C = Y3AFP.Calculate(runsetValue);
            _1D = Y4AFP.Calculate(runsetValue);

            // The four interpolated coefficients, followed by airFlow as the final element, make
            // this run set's prevalence curve evaluated at that airflow.
            return Routines.GetYCurve(new double[] { _1A, _1B, _1C, _1D, airFlow });
        }

        /// <summary>
        /// Multi-speed units have a single curve, so no run set interpolation happens; airFlow is
        /// appended as the evaluation point.
        /// </summary>
        public static double CalculatePrevalence_Multispeed(double[] curveAFP, double airFlow)
        {
            return Routines.GetYCurve(curveAFP.Concat(new double[] { airFlow }).ToArray());
        }

        #endregion


        #region Pressure drops on water side

        /// <summary>
        /// Scales the nominal pressure drop by the flow ratio raised to 1.8 and by a density ratio,
        /// then by the glycol pressure factor when glycol is enabled.
        /// </summary>
        public static double CalculatePressureDrop(EnvironmentType etype, double temperatureWaterAVGNominal, double temperatureWaterInPerformance, double temperatureWaterOutPerformance, double waterFlowPerformance, double pressureDropNominal, double waterFlowNominal, bool glycolEnabled, GlycolType glycolType, double glycolPercentage)
        {
            // Mean of the performance inlet and outlet temperatures; the nominal side arrives
            // already as an average.
            double _temperatureWaterAVG = (temperatureWaterInPerformance + temperatureWaterOutPerformance) / 2;
            // The same temperature curve is evaluated at the nominal and at the actual mean
            // temperature, and only their ratio is used, so equal temperatures give a factor of
            // exactly 1.
            double _wDensity_15 = Routines.GetYCurve(new double[] { 1.65812E-05, -0.006117949, 0.02830342, 1000, temperatureWaterAVGNominal });
            double _wDensity = Routines.GetYCurve(new double[] { 1.65812E-05, -0.006117949, 0.02830342, 1000, _temperatureWaterAVG });
            double _cKPdrop = _wDensity / _wDensity_15;
            // With equal densities, a performance flow twice the nominal one gives 2^1.8 ≈ 3.48
            // times the nominal drop. A waterFlowNominal of zero makes the division yield infinity
            // or NaN.
            double pressureDrop = Math.Pow(waterFlowPerformance, 1.8) * _cKPdrop * (pressureDropNominal / Math.Pow(waterFlowNominal, 1.8));

            if (glycolEnabled)
            {
                // Evaluated at the outlet temperature; an EnvironmentType other than Heating or
                // Cooling returns 0, and any glycol type other than Mono throws ArgumentException.
                double kpGlycol = CalculateKGlycolPressureDrop(etype, temperatureWaterOutPerformance, glycolType, glycolPercentage);
                CalculateKGlycolCorrectPower(etype, temperatureWaterOutPerformance, glycolType, glycolPercentage);                
                // A factor of 0 turns the whole drop into 0.
                pressureDrop *= kpGlycol;
            }

            return pressureDrop;
        }

        #endregion


        #region Reynolds Number

        /// <summary>
        /// Calculate Reynolds Number
        /// </summary>
        /// <param name="temperatureWaterAVG">(Water in + Water out) / 2</param>
        /// <param name="coilCircuit">Coil circuit</param>
        /// <param name="coilInternalDiameter">Coil internal diameter in mm</param>
        /// <param name="waterFlow">Water flow, unit: l/h</param>
        /// <returns>Reynolds number</returns>
        public static double CalculateReynoldsNumber(double temperatureWaterAVG, double coilCircuit, double coilInternalDiameter, double waterFlow)
        {
            // Millimetres to metres, before the diameter is used in both the area and the Reynolds
            // formula.
            coilInternalDiameter /= 1000;

            // Density and dynamic viscosity are both curves of the mean water temperature; their
            // ratio is the kinematic viscosity.
            double liquidDensity = Routines.GetYCurve(new double[] { 1.65812E-05, -0.006117949, 0.02830342, 1000, temperatureWaterAVG });
            double liquidDynamicViscosity = Routines.GetYCurve(new double[] { -3.414242E-13, 1.161963E-10, -1.618669E-08, 1.22692E-06, -5.78929E-05, 0.001780343, temperatureWaterAVG });

            double kinematicViscosity = liquidDynamicViscosity / liquidDensity; // Kin

            // Cross-section of one tube, πd²/4, in square metres.
            double circuitArea = Math.Pow(coilInternalDiameter, 2) * Math.PI / 4;
            // waterFlow × 0.001 / 3600 turns l/h into m³/s, dividing by coilCircuit gives the flow
            // per circuit, and dividing by the area gives its velocity; velocity × diameter /
            // kinematic viscosity is the Reynolds number. For example, 360 l/h over one circuit is
            // 1e-4 m³/s before the area division. A coilCircuit of zero divides by zero.
            return (waterFlow * 0.001 / 3600 / coilCircuit / circuitArea) * (coilInternalDiameter / kinematicViscosity);
        }

        #endregion


        #region Water Flow

        public static double CalculateWaterFlowGlycoled(EnvironmentType etype, double temperatureWaterIn, double TemperaturaWaterOut, double power, GlycolType glycolType, double glycolPercentage)
        {
            // Absolute difference, so the order of the two temperatures does not matter; equal
            // temperatures make the division below yield infinity or NaN.
            double _deltaT = Math.Abs(temperatureWaterIn - TemperaturaWaterOut);
            // power / (4186 × ΔT) is a mass flow; dividing by 999.83 gives a volume, and 3600
            // makes it hourly. Example: 1000 W at ΔT 5 gives 0.1720 here and 172.03 after the
            // ×1000 below, before the glycol factor.
            double waterFlowGlycoled = 3600 * (power / (4186 * _deltaT) / 999.83);
            waterFlowGlycoled = waterFlowGlycoled * 1000;
            // The glycol water-flow factor is taken at the outlet temperature; it is 0 for an
            // EnvironmentType other than Heating or Cooling, which makes the result 0.
            return waterFlowGlycoled * CalculateKGlycolCorrectWaterFlow(etype, TemperaturaWaterOut, glycolType, glycolPercentage);
        }

        #endregion


        #region Outlet Air Calulation

        /// <summary>
        /// Converts the powers, delegates to RelativeHumidityCalculator and clears the outputs when
        /// that calculation reports failure.
        /// </summary>
        public static void CalculateOutletAir(double temperatureAirDB, double temperatureAirWB,
                                              double powerTotal, double powerSensible, double airFlow,
                                              ref double outletTemperatureAirDB, ref double outletTemperatureAirWB, ref double outletRelativeHumidity,
                                               ref bool outletCalculationResult)
        {
            var outletCalculator = new RelativeHumidityCalculator();
            // Both powers are divided by 1.163 first, and sensible power is passed before total
            // power, the reverse of this method's own parameter order.
            outletCalculator.CalculateOutletAir(temperatureAirDB, temperatureAirWB,
                                                powerSensible / 1.163, powerTotal / 1.163, airFlow,
                                                out outletTemperatureAirDB, out outletTemperatureAirWB, out outletRelativeHumidity,
                                                out outletCalculationResult);

            // Whenever the flag comes back false, callers see all three outlet values as 0.
            if (!outletCalculationResult)
            {
                outletTemperatureAirDB = 0;
                outletTemperatureAirWB = 0;
                outletRelativeHumidity = 0;
            }
        }

        #endregion


        #region Glycol


        /// <summary>
        /// Calculate Pressure Drop Correction Coefficient
        /// </summary>
        public static double CalculateKGlycolPressureDrop(EnvironmentType etype, double temperatureWaterOut, GlycolType glycolType, double glycolPercentage)
        {
            // Returned unchanged as 0 for an EnvironmentType other than Heating or Cooling; in
            // that case the glycol type is never checked.
            double kPdropG = 0;

            double[] tokPdropGCoefficients = new double[] { };

            if (etype == EnvironmentType.Heating)
            {
                // Only Mono glycol has coefficients; every other glycol type throws, in both
                // heating and cooling.
                if (glycolType == GlycolType.Mono)
                    tokPdropGCoefficients = new double[]
                    {
                        0.0192207256015663,
                        0.236385476944286,
                        0.159967461258587,
                        -0.0244680609173018,
                        0.615062763809214,
                        -10.3009168077034,
                        -0.120006119150481,
                        7.87002973182029,
                        53.5682931465353,
                        922.812310673503
                    };
                else
                    throw new ArgumentException("Invalid glycol type");
            }
            else if (etype == EnvironmentType.Cooling)
            {
                if (glycolType == GlycolType.Mono)
                    tokPdropGCoefficients = new double[]
                    {
                        -0.000569221741766285,
                        -0.00590742616309705,
                        -0.00839775680551476,
                        -0.000680621111359416,
                        -0.00167935653110291,
                        1.14490232524363,
                        0.800173944648479,
                        4.54213117282901,
                        -49.9804170916172,
                        945.735556376252
                    };
                else
                    throw new ArgumentException("Invalid glycol type");
            }
            else
            {
                return kPdropG;
            }

            // Ten-term cubic in outlet temperature T and glycol percentage g: index 0 is T³, 1 is
            // g·T², 2 is g²·T, 3 is g³, 4 is T², 5 is g·T, 6 is g², 7 is T, 8 is g and 9 is the
            // constant. This order differs from CalculateSoundPower_AFP, where index 0 is the
            // constant. At T = 0 and g = 0 only the last coefficient remains.
            kPdropG = (tokPdropGCoefficients[0] * Math.Pow(temperatureWaterOut, 3) +
                        tokPdropGCoefficients[1] * Math.Pow(glycolPercentage, 1) * Math.Pow(temperatureWaterOut, 2) +
                        tokPdropGCoefficients[2] * Math.Pow(glycolPercentage, 2) * Math.Pow(temperatureWaterOut, 1) +
                        tokPdropGCoefficients[3] * Math.Pow(glycolPercentage, 3) +

                        tokPdropGCoefficients[4] * Math.Pow(temperatureWaterOut, 2) +
                        tokPdropGCoefficients[5] * Math.Pow(glycolPercentage, 1) * Math.Pow(temperatureWaterOut, 1) +
                        tokPdropGCoefficients[6] * Math.Pow(glycolPercentage, 2) +

                        tokPdropGCoefficients[7] * Math.Pow(temperatureWaterOut, 1) +
                        tokPdropGCoefficients[8] * Math.Pow(glycolPercentage, 1) +

                        tokPdropGCoefficients[9]);

            // The division by 1000 gives the multiplier that CalculatePressureDrop applies; in
            // heating at T = 0 and g = 0 it is about 0.923.
            kPdropG = kPdropG / 1000d;
            return kPdropG;
        }
        
        /// <summary>
        /// Calculate Power Correction Coefficient
        /// </summary>
        public static double CalculateKGlycolCorrectPower(EnvironmentType etype, double temperatureWaterOut, GlycolType glycolType, double glycolPercentage)
        {
            // Same rules as the pressure factor: 0 for an EnvironmentType other than Heating or
            // Cooling, and an exception for any glycol type other than Mono.
            double kPowG = 0;

            double[] tokPowGCoefficients = new double[] { };

            if (etype == EnvironmentType.Heating)
            {
                if (glycolType == GlycolType.Mono)
                    tokPowGCoefficients = new double[]
                    {
                        -0.00442490943288521,
                        0.0182488549769278,
                        0.0668999762082701,
                        -0.0152419687503862,
                        1.95184306337324,
                        -2.78155254582444,
                        0.214986870823309,
                        -27.2498767678691,
                        4.15016275541014,
                        1148.40732912813
                    };
                else
                    throw new ArgumentException("Invalid glycol type");
            }
            else if (etype == EnvironmentType.Cooling)
            {
                if (glycolType == GlycolType.Mono)
                    tokPowGCoefficients = new double[]
                    {
                        -0.000266637260106004,
                        0.00118748826517121,
                        -0.00352296790894924,
                        0.00525570305706813,
                        -0.0880698579450581,
                        0.115216572933811,
                        -0.0128606186713633,
                        11.7658656662202,
                        -12.2018793243226,
                        717.528016115746
                    };
                else
                    throw new ArgumentException("Invalid glycol type");
            }
            else
            {
                return kPowG;
            }

            // Same term layout as CalculateKGlycolPressureDrop, with its own coefficients for each
            // environment.
            kPowG = (tokPowGCoefficients[0] * Math.Pow(temperatureWaterOut, 3) +
                     tokPowGCoefficients[1] * Math.Pow(glycolPercentage, 1) * Math.Pow(temperatureWaterOut, 2) +
                     tokPowGCoefficients[2] * Math.Pow(glycolPercentage, 2) * Math.Pow(temperatureWaterOut, 1) +
                     tokPowGCoefficients[3] * Math.Pow(glycolPercentage, 3) +

                     tokPowGCoefficients[4] * Math.Pow(temperatureWaterOut, 2) +
                     tokPowGCoefficients[5] * Math.Pow(glycolPercentage, 1) * Math.Pow(temperatureWaterOut, 1) +
                     tokPowGCoefficients[6] * Math.Pow(glycolPercentage, 2) +

                     tokPowGCoefficients[7] * Math.Pow(temperatureWaterOut, 1) +
                     tokPowGCoefficients[8] * Math.Pow(glycolPercentage, 1) +

                     tokPowGCoefficients[9]);

            // Also scaled by 1000; the glycoled coefficient search multiplies its computed water
            // flow by this factor.
            kPowG = kPowG / 1000;
            return kPowG;
        }
        
        /// <summary>
        /// Calculate Water Flow Correction Coefficient
        /// </summary>
        public static double CalculateKGlycolCorrectWaterFlow(EnvironmentType etype, double temperatureWaterOut, GlycolType glycolType, double glycolPercentage)
        {
            // Same structure and error rules as the other two glycol factors.
            double kWFgly = 0;

            double[] tkWFgyrCoefficients = new double[] { };

            if (etype == EnvironmentType.Heating)
            {
                if (glycolType == GlycolType.Mono)
                    tkWFgyrCoefficients = new double[]
                    {
                        0.061307250304779,
                        0.0496503744529887,
                        0.0723539199286415,
                        -0.013210231833208,
                        0.154289593431031,
                        -3.36073168892368,
                        0.0349372047269146,
                        -14.018550661235,
                        12.9600321999378,
                        1076.68542205288
                    };
                else
                    throw new ArgumentException("Invalid glycol type");
            }
            else if (etype == EnvironmentType.Cooling)
            {
                if (glycolType == GlycolType.Mono)
                    tkWFgyrCoefficients = new double[]
                    {
                        -0.00146164975503504,
                        0.00111589926396325,
                        0.000330893922491885,
                        0.00593016481947679,
                        0.116833744959491,
                        -0.076883165099866,
                        -0.206110219203046,
                        2.73555285920883,
                        -1.2287610813316,
                        799.51594493234
                    };
                else
                    throw new ArgumentException("Invalid glycol type");
            }
            else
            {
                return kWFgly;
            }

            // Same term layout; CalculateWaterFlowGlycoled and the glycoled coefficient search
            // both multiply a plain water flow by this value.
            kWFgly = (tkWFgyrCoefficients[0] * Math.Pow(temperatureWaterOut, 3) +
                      tkWFgyrCoefficients[1] * Math.Pow(glycolPercentage, 1) * Math.Pow(temperatureWaterOut, 2) +
                      tkWFgyrCoefficients[2] * Math.Pow(glycolPercentage, 2) * Math.Pow(temperatureWaterOut, 1) +
                      tkWFgyrCoefficients[3] * Math.Pow(glycolPercentage, 3) +

                      tkWFgyrCoefficients[4] * Math.Pow(temperatureWaterOut, 2) +
                      tkWFgyrCoefficients[5] * Math.Pow(glycolPercentage, 1) * Math.Pow(temperatureWaterOut, 1) +
                      tkWFgyrCoefficients[6] * Math.Pow(glycolPercentage, 2) +

                      tkWFgyrCoefficients[7] * Math.Pow(temperatureWaterOut, 1) +
                      tkWFgyrCoefficients[8] * Math.Pow(glycolPercentage, 1) +

                     tkWFgyrCoefficients[9]);

            // In cooling at T = 0 and g = 0 this gives about 0.7995.
            kWFgly = kWFgly / 1000;
            return kWFgly;
        }

        #endregion


        #region Power Sensible From Curve AFxKTotalxKSensible

        /// <summary>
        /// Volume flow from power and the inlet/outlet difference, with water density taken from a
        /// curve of the mean temperature.
        /// </summary>
        public static double CalculateWaterFlow(double temperatureWaterIn, double temperatureWaterOut, double power)
        {
            double _temperatureWaterAVG = (temperatureWaterIn + temperatureWaterOut) / 2.0;

            double specificHeatWater = 4186;
            // This density curve is longer than the one used by CalculatePressureDrop and
            // CalculateReynoldsNumber, and it gives different values.
            double liguidDensity = Routines.GetYCurve(new double[] { -7.54386E-11, 2.150626E-08, -2.498711E-06, 0.0001678761, -0.01092675, 0.09410201, 999.8008, _temperatureWaterAVG });

            double massFlow = 0d;
            // Equal temperatures leave massFlow at 0, so the method returns 0 instead of dividing
            // by zero.
            if (temperatureWaterIn != temperatureWaterOut)
            {
                massFlow = power / (specificHeatWater * Math.Abs(temperatureWaterIn - temperatureWaterOut));
            }

            // massFlow × 1000 × 3600 / density: a power of 4186 with a 1 degree difference gives a
            // mass flow of 1 and a result of 3,600,000 divided by the density.
            return (massFlow * 1000 * 3600) / liguidDensity;
        }

        /// <summary>
        /// Sensible power as a share of total power, capped so that it cannot exceed the total.
        /// </summary>
        public static double CalculatePowerSensibleFrom_CurveAirFlow(double powerTotal, double[] coeffCorrPowerSensible, double airFlow, double coeffRST, double coeffPower)
        {
            // The sensible curve at airFlow is divided by powerTotal / coeffPower and multiplied
            // by coeffRST. Example: a curve value of 5, powerTotal 10, coeffPower 1 and coeffRST 1
            // give kSensible 0.5 and a result of 5. A powerTotal of zero divides by zero.
            double kSensible = Routines.GetYCurve(coeffCorrPowerSensible.Concat(new double[] { airFlow }).ToArray()) / (powerTotal / coeffPower) * coeffRST;
            // A ratio of 1.2 becomes 1, so the result equals powerTotal.
            if (kSensible > 1.0)
            {
                kSensible = 1.0;
            }

            return powerTotal * kSensible;
        }

        /// <summary>
        /// Total power curve evaluated at the given airflow.
        /// </summary>
        public static double CalculateNominalPowerFrom_CurveAirFlow(double[] coeffCorrPowerTotal, double airflow)
        {
            return Routines.GetYCurve(coeffCorrPowerTotal.Concat(new double[] { airflow }).ToArray());
        }

        /// <summary>
        /// Finds the airflow in unitAirFlowMin..unitAirFlowMax at which the total power curve
        /// matches the requested power; if no such point exists, returns the end of the range whose
        /// power is closer.
        /// </summary>
        public static double CalculateAirFlowFrom_Ducted_PowerNominal(double requestedPowerNominalSpeculated, double[] coeffCorrPowerTotal, double unitAirFlowMin, double unitAirFlowMax)
        {
            // The second function is a one-element coefficient array, a constant level at the
            // requested power; 0.1 is the tolerance passed to the search.
            double? airFlow = Routines.GetXIntersectionTwoFunctions(unitAirFlowMin, unitAirFlowMax, Routines.GetYCurve, coeffCorrPowerTotal, Routines.GetYCurve, new double[] { requestedPowerNominalSpeculated }, 0.1);

            // A missing intersection becomes 0, which falls into the out-of-range handling below
            // whenever unitAirFlowMin is above zero.
            if (!airFlow.HasValue)
                airFlow = 0;

            if (airFlow > unitAirFlowMax || airFlow < unitAirFlowMin)
            {
                // The curve is evaluated at both ends of the range; the end whose power is nearer
                // the request is chosen, and on a tie the maximum wins.
                var candidata1 = Routines.GetYCurve(coeffCorrPowerTotal.Concat(new double[] { unitAirFlowMin }).ToArray());
                var candidata2 = Routines.GetYCurve(coeffCorrPowerTotal.Concat(new double[] { unitAirFlowMax }).ToArray());

                if (Math.Abs(requestedPowerNominalSpeculated - candidata1) < Math.Abs(requestedPowerNominalSpeculated - candidata2))
                    airFlow = unitAirFlowMin;
                else
                    airFlow = unitAirFlowMax;
            }

            return airFlow.Value;
        }

        #endregion


        #region Conversion Function

        /// <summary>
        /// Returns {power coefficient, RST coefficient}. Both are interpolated from the matrix on
        /// four inputs: inlet water, |ΔT water|, wet bulb and dry bulb. The RST (sensible to total)
        /// coefficient is filled only for cooling, so heating leaves index 1 at 0.
        /// </summary>
        public static double[] CalculateCoefficientConversion(EnvironmentType etype, double[,] coefficientsMatrix, double tempWaterIn, double tempWaterOut, double tempAirWB, double tempAirDB)
        {
            // Index 0 holds the power coefficient and index 1 the RST coefficient, which stays 0
            // for heating.
            double[] coefficients = new double[2]; //0 Power Nominal, 1 RST
            // One SpatialInterpolator serves both passes; the RST pass replaces the samples and
            // inputs of the power pass.
            var ip = new SpatialInterpolator();

            // Power samples are columns 0 to 4: four input columns followed by the power column.
            ip.SetSamples(GetMatrixCoefficientsPower(coefficientsMatrix));
            // The second input is the absolute temperature difference, so the outlet may lie on
            // either side of the inlet with the same result.
            ip.SetInputs(new double[] { tempWaterIn, Math.Abs(tempWaterIn - tempWaterOut), tempAirWB, tempAirDB });
            coefficients[0] = ip.Calculate();

            if (etype == EnvironmentType.Cooling)
            {
                // RST samples reuse input columns 0 to 3 and take column 5 as output, so cooling
                // needs a matrix with at least six columns.
                ip.SetSamples(GetMatrixCoefficientsRST(coefficientsMatrix));
                ip.SetInputs(new double[] { tempWaterIn, Math.Abs(tempWaterIn - tempWaterOut), tempAirWB, tempAirDB });
                coefficients[1] = ip.Calculate();
            }

            return coefficients;
        }

        /// <summary>
        /// With mass flow in kg/s and specific heat in J/(kg·K), the product is in watts.
        /// </summary>
        public static double CalculatePowerFrom_MassFlow_SpecificHeatWater_DT(double massFlow, double specificHeatWater, double dt)
        {
            return massFlow * specificHeatWater * dt;
        }

        #region Private

        /// <summary>
        /// Rebuilds an outlet temperature from the inlet and a difference, then scales powerNominal
        /// by the power coefficient interpolated at that point.
        /// </summary>
        private static double CalculatePowerFrom_Coeff_PowerNominal(EnvironmentType etype, double[,] coefficientsMatrix, double tempWaterIn, double tempWaterDelta, double tempAirWB, double powerNominal, double tempAirDB)
        {
            // Heating puts the outlet below the inlet; any other EnvironmentType puts it above.
            double tempWaterOut = 0;
            if (etype == EnvironmentType.Heating)
                tempWaterOut = tempWaterIn - tempWaterDelta;
            else
                tempWaterOut = tempWaterIn + tempWaterDelta;

            // Only index 0, the power coefficient, is used; the RST value computed in cooling is
            // dropped.
            return CalculateCoefficientConversion(etype, coefficientsMatrix, tempWaterIn, tempWaterOut, tempAirWB, tempAirDB)[0] * powerNominal;
        }

        #endregion

        #endregion


        #region Conversion Function To Glycoled Machine

        /// <summary>
        /// Searches for the outlet water temperature at which the plain water flow, corrected by
        /// both glycol factors, comes within 5 % of glycoledWaterFlow. Returns {power coefficient,
        /// RST coefficient, that temperature}, or three zeros when the search finds no match.
        /// </summary>
        public static double[] CalculateCoefficientConversion(EnvironmentType etype, double[,] coefficientsMatrix, double tempWaterIn, double tempAirWB, double tempAirDB, double powerNominal, double glycoledWaterFlow, GlycolType glycolType, double glycolPercentage)
        {
            double[] coefficients = new double[3]; //0 Power Nominal, 1 RST, 2 tempWaterOut
            // Stays null unless an estimate is accepted, and then the result array stays all
            // zeros.
            double? tempDelta = null;

            // Each record is {estimated outlet temperature, target flow, computed flow}; the
            // target is the same in every record.
            List<double[]> tempTable = new List<double[]>(); //Contains the water delta temperature sample, the glycoled water flow sample and the water flow sample

            double tempEstimatedDelta = 0; //The water delta value estimated
            int maximumInteractions = 30; //The maximum number of iterations used to make the approximation. For each iteration, the approximation is refined further.
            double tempMaximumDifferenceWaterFlow = 0.05; //The maximum difference tolerated. If the difference between the water flow is <= this value, the findind process is finished. Be carreful: by value>0, the function never finish (infinity loop) if the best water delta temperature is found. The best value is 0 but the loop continues and continues until the maximum numbers of iterations is reached.

            // At most 30 passes; each pass either ends the loop or adds one record and uses up one
            // pass.
            while (maximumInteractions > 0)
            {
                //If is the first iteration, estimate the water delta (+1 or -1)
                if (tempTable.Count() == 0)
                    tempEstimatedDelta = (etype == EnvironmentType.Heating) ? tempWaterIn - 1 : tempWaterIn + 1;

                //If is the second iteration, estimate the water delta (+5 or -5)
                if (tempTable.Count() == 1)
                {
                    // The first two estimates are the inlet moved by 1 and then by 5 degrees,
                    // downward for heating and upward otherwise; a heating inlet of 45 gives 44
                    // and then 40.
                    tempEstimatedDelta = (etype == EnvironmentType.Heating) ? tempWaterIn - 5 : tempWaterIn + 5;
                }

                //If the temp delta table > 2, do a linear interpolation to estimate the water flow delta
                if (tempTable.Count() >= 2)
                {
                    //Get line interception
                    double? xIntersection = Routines.GetXIntersectionTwoStraightLines(
                                                                                            tempTable[tempTable.Count() - 1][0], tempTable[tempTable.Count() - 1][1],
                                                                                            tempTable[tempTable.Count() - 2][0], tempTable[tempTable.Count() - 2][1],
                                                                                            tempTable[tempTable.Count() - 1][0], tempTable[tempTable.Count() - 1][2],
                                                                                            tempTable[tempTable.Count() - 2][0], tempTable[tempTable.Count() - 2][2]
                                                                                          );
                    // The line through the last two (estimate, target) points is intersected with
                    // the line through the last two (estimate, computed flow) points. Since the
                    // target is constant, this is a secant step toward the estimate where the
                    // computed flow meets it. A null intersection ends the search, leaving three
                    // zeros.
                    if (xIntersection == null)
                        break;
                    // From the third pass on, the estimate comes from that intersection.
                    tempEstimatedDelta = xIntersection.Value;
                }

                // The target stays glycoledWaterFlow on every pass.
                double calcWaterGlycoled = glycoledWaterFlow;

                // The estimate serves as the outlet temperature for CalculateWaterFlow and for
                // both glycol factors; a factor of 0 makes the computed flow 0.
                double unglycoledWaterFlow = CalculateWaterFlow(tempWaterIn, tempEstimatedDelta, powerNominal) * CalculateKGlycolCorrectPower(etype, tempEstimatedDelta, glycolType, glycolPercentage) * CalculateKGlycolCorrectWaterFlow(etype, tempEstimatedDelta, glycolType, glycolPercentage);

                //Fine tune the result
                if (unglycoledWaterFlow >= (calcWaterGlycoled - calcWaterGlycoled * tempMaximumDifferenceWaterFlow) && unglycoledWaterFlow <= (calcWaterGlycoled + calcWaterGlycoled * tempMaximumDifferenceWaterFlow))
                {
                    // Accepted when the computed flow lies within ±5 % of the target: a target of
                    // 1000 accepts anything from 950 to 1050.
                    tempDelta = tempEstimatedDelta;
                    break; //If is the best approximation with the minimum precision, coefficient is founded
                }

                // Only rejected estimates are recorded, so each secant step uses the two latest
                // misses.
                tempTable.Add(new double[] { tempEstimatedDelta, calcWaterGlycoled, unglycoledWaterFlow }); //Record the approximation 

                maximumInteractions--;
            }

            //If is the best approximation is record, the value is record
            if (tempDelta.HasValue)
            {
                // The accepted estimate goes to the four-input overload as the outlet temperature
                // and is appended as the third element.
                coefficients = CalculateCoefficientConversion(etype, coefficientsMatrix, tempWaterIn, tempDelta.Value, tempAirWB, tempAirDB).Concat(new double[] { ((double)tempDelta) }).ToArray();
            }

            return coefficients;
        }

        #endregion


        #region Conversion Function To Machine Without Defined Glycol Type and Percentage (Used In Items With Separated Glycol)

        /// <summary>
        /// Supplies default limits for the accepted temperature difference and delegates to the
        /// ranged overload.
        /// </summary>
        public static double[] CalculateCoefficientConversion(EnvironmentType etype, double[,] coefficientsMatrix, double tempWaterIn, double tempAirWB, double tempAirDB, double powerNominal, double waterFlow)
        {
            // Heating accepts differences from 1 to 9 degrees; cooling and any other
            // EnvironmentType accept 0 to 22.
            double rangeMin = (etype == EnvironmentType.Heating) ? 1 : 0;
            double rangeMax = (etype == EnvironmentType.Heating) ? 9 : 22;

            return CalculateCoefficientConversion(etype, coefficientsMatrix, tempWaterIn, tempAirWB, tempAirDB, powerNominal, waterFlow, rangeMin, rangeMax);
        }

        /// <summary>
        /// Searches for the water temperature difference at which the heat carried by waterFlow
        /// equals the power from the coefficient matrix, within 0.1. Returns {power coefficient,
        /// RST coefficient, outlet temperature}, or three zeros when no difference is accepted or
        /// the accepted one lies outside rangeMin..rangeMax.
        /// </summary>
        public static double[] CalculateCoefficientConversion(EnvironmentType etype, double[,] coefficientsMatrix, double tempWaterIn, double tempAirWB, double tempAirDB, double powerNominal, double waterFlow, double rangeMin, double rangeMax)
        {
            double[] coefficients = new double[3]; //0 Power Nominal, 1 RST, 2 tempWaterOut
            double rangeCentered = 0;
            double? tempDelta = null;

            double temp = tempWaterIn;
            double specificHeatWater = 4186; //J/Kg * K
            // Density is taken at the inlet temperature because the outlet is still unknown.
            double liguidDensity = Routines.GetYCurve(new double[] { -7.54386E-11, 2.150626E-08, -2.498711E-06, 0.0001678761, -0.01092675, 0.09410201, 999.8008, temp }); //kg/m3 (Try to correct the density using the previous temperature)
            // At a density of 1000, 360 l/h gives 0.1 kg/s.
            double massFlow = waterFlow * liguidDensity / 1000 / 3600; //Kg/s

            //tempChange is the response variable, the water delta (RST)
            List<double[]> tempTable = new List<double[]>(); //Contains the water delta temperature sample, the glycoled water flow sample and the water flow sample
            double tempEstimatedDelta = 0; //The water delta value estimated
            int maximumInteractions = 30;  //The maximum number of iterations used to make the approximation. For each iteration, the approximation is refined further.
            double tempMaximumDifferencePower = 0.1; //The maximum difference tolerated. If the difference between the water flow is <= this value, the findind process is finished. Be carreful: by value>0, the function never finish (infinity loop) if the best water delta temperature is found. The best value is 0 but the loop continues and continues until the maximum numbers of iterations is reached.
            double powerGlobalDifference = 99999999; //This variable is used for error tracing only

            // The post-decrement allows exactly 30 passes.
            while (maximumInteractions-- > 0)
            {
                if (tempTable.Count() == 0)
                {
                    // The first guess is a 1 degree difference and the second is 8; at 0.1 kg/s
                    // these carry 418.6 W and 3348.8 W.
                    rangeCentered = 1;
                }

                //If is the second iteration, estimate the water flow
                if (tempTable.Count() == 1)
                {
                    rangeCentered = 8;
                }

                //If the temp delta table > 2, do a linear interpolation to estimate the water delta
                if (tempTable.Count() >= 2)
                {
                    //Get line interception
                    double? xIntersection = Routines.GetXIntersectionTwoStraightLines(
                                                                                        tempTable[tempTable.Count() - 1][0], tempTable[tempTable.Count() - 1][1],
                                                                                        tempTable[tempTable.Count() - 2][0], tempTable[tempTable.Count() - 2][1],
                                                                                        tempTable[tempTable.Count() - 1][0], tempTable[tempTable.Count() - 1][2],
                                                                                        tempTable[tempTable.Count() - 2][0], tempTable[tempTable.Count() - 2][2]
                                                                                      );
                    // Secant step as in the glycoled overload: the line through the last two
                    // mass-flow powers meets the line through the last two coefficient powers; a
                    // null result ends the search with zeros.
                    if (xIntersection == null)
                        break;
                    rangeCentered = xIntersection.Value;
                }

                //Try to fit the estimated water delta
                double powerFrom_MassFlow_SpecificHeatWater_DT = CalculatePowerFrom_MassFlow_SpecificHeatWater_DT(massFlow, specificHeatWater, rangeCentered);
                // The sign of ΔT is applied inside the helper: subtracted from the inlet for heating,
                // added for cooling.
                double powerFrom_Coefficients = CalculatePowerFrom_Coeff_PowerNominal(etype, coefficientsMatrix, tempWaterIn, rangeCentered, tempAirWB, powerNominal, tempAirDB);

                //Get the best approximation found
                if (Math.Abs(powerFrom_MassFlow_SpecificHeatWater_DT - powerFrom_Coefficients) < powerGlobalDifference)
                    powerGlobalDifference = Math.Abs(powerFrom_MassFlow_SpecificHeatWater_DT - powerFrom_Coefficients);

                //Fine tune the result
                if (powerFrom_MassFlow_SpecificHeatWater_DT - tempMaximumDifferencePower <= powerFrom_Coefficients && powerFrom_MassFlow_SpecificHeatWater_DT + tempMaximumDifferencePower >= powerFrom_Coefficients)
                {
                    // Accepted when the two powers differ by at most 0.1 in absolute terms, unlike
                    // the relative 5 % of the glycoled overload.
                    tempDelta = rangeCentered;
                    break; //If is the best approximation with the minimum precision, coefficient is founded
                }

                // Only rejected guesses are recorded, and the next secant step reads the two
                // latest ones.
                tempTable.Add(new double[] { rangeCentered, powerFrom_MassFlow_SpecificHeatWater_DT, powerFrom_Coefficients }); //Record the approximation            
            }

            //If is the best approximation is record, the value is used to calculate other unknown coefficient
            if (tempDelta.HasValue)
            {
                //Check if the water delta is withing the range
                if (tempDelta < rangeMin || tempDelta > rangeMax)
                    return new double[3];

                // Same sign rule as CalculatePowerFrom_Coeff_PowerNominal, so the third returned
                // element is an outlet temperature, not the difference.
                double tempWaterOut = 0;
                if (etype == EnvironmentType.Heating)
                    tempWaterOut = tempWaterIn - tempDelta.Value;
                else
                    tempWaterOut = tempWaterIn + tempDelta.Value;

                coefficients = CalculateCoefficientConversion(etype, coefficientsMatrix, tempWaterIn, tempWaterOut, tempAirWB, tempAirDB).Concat(new double[] { tempWaterOut }).ToArray();
            }

            return coefficients;
        }

        #endregion


        #region Private

        #region Matrix Interpolator

        /// <summary>
        /// Copies the four input columns and the power column (column 4) into a five-column table
        /// for SpatialInterpolator; a matrix with fewer than five columns yields null.
        /// </summary>
        private static double[,] GetMatrixCoefficientsPower(double[,] coefficientsMatrix)
        {
            if (coefficientsMatrix.GetLength(1) < 5) //Starts from 5 column
                return null;

            var powCoefficients = new double[coefficientsMatrix.GetLength(0), 5];

            for (int i = 0; i < coefficientsMatrix.GetLength(0); i++)
            {
                powCoefficients[i, 0] = coefficientsMatrix[i, 0];
                powCoefficients[i, 1] = coefficientsMatrix[i, 1];
                powCoefficients[i, 2] = coefficientsMatrix[i, 2];
                powCoefficients[i, 3] = coefficientsMatrix[i, 3];
                powCoefficients[i, 4] = coefficientsMatrix[i, 4];
            }

            return powCoefficients;
        }

        /// <summary>
        /// Same first four columns, with column 5 as the output; a matrix with fewer than six
        /// columns yields null.
        /// </summary>
        private static double[,] GetMatrixCoefficientsRST(double[,] coefficientsMatrix)
        {
            if (coefficientsMatrix.GetLength(1) < 6) //Starts from 5 column
                return null;

            var rstCoefficients = new double[coefficientsMatrix.GetLength(0), 5];

            for (int i = 0; i < coefficientsMatrix.GetLength(0); i++)
            {
                rstCoefficients[i, 0] = coefficientsMatrix[i, 0];
                rstCoefficients[i, 1] = coefficientsMatrix[i, 1];
                rstCoefficients[i, 2] = coefficientsMatrix[i, 2];
                rstCoefficients[i, 3] = coefficientsMatrix[i, 3];
                rstCoefficients[i, 4] = coefficientsMatrix[i, 5];
            }

            return rstCoefficients;
        }

        #endregion

        #endregion


        #region Airflow and Prevalence

        /// <summary>
        /// Calculate the minimum airflow allowed if the unit have NO-Ducted airflow mode.
        /// </summary>
        /// <returns>Minimum airflow allowed.</returns>
        public static double CalculateAirFlowFrom_No_Ducted_Multispeed(double[] curveAFP)
        {
            // Returns element 3 of the curve unchanged, the same column position that the inverter
            // variant interpolates.
            return curveAFP[3];
        }

        /// <summary>
        /// Interpolates column 3 of each run set row at runsetValue on the 1.4, 2, 3, … axis.
        /// </summary>
        public static double CalculateAirFlowFrom_No_Ducted_Inverter(double[,] curvesAFP, double runsetValue)
        {
            var YAFP = new List<double[]>();
            for (int i = 0; i < curvesAFP.GetLength(0); i++)
            {
                double thX = (i + 1);
                // thX is 1 only for the first row, so this matches the i == 0 test of the other
                // inverter methods.
                if (thX == 1) { thX = 1.4; }
                YAFP.Add(new double[] { thX, curvesAFP[i, 3] });
            }

            var Y = new NewtonInterpolator();
            Y.setListSamples(YAFP);

            return Y.Calculate(runsetValue);
        }

        #endregion


        #region Ducted Airflow

        #region Inverter

        /// <summary>
        /// Finds the airflow, within unitAirFlowMin..unitAirFlowMax, where the run set's fan curve
        /// meets a system curve through the forced prevalence at the given airflow; returns 0 when
        /// none is found.
        /// </summary>
        public static double CalculateAirFlowFrom_Ducted_WorkingCurve_Inverter(double prevalenceForced, double airFlow, double[,] curvesAFP, double runsetValue, double unitAirFlowMin, double unitAirFlowMax)
        {
            // System curve constant, prevalence over airflow squared: 100 at an airflow of 1000
            // gives 1e-4. An airflow of 0 gives infinity.
            double kFlow = prevalenceForced / Math.Pow(airFlow, 2);

            #region Tabella

            // Rows are run sets and columns are curve coefficients; both counts go into the flat
            // table so it can be read back.
            int numeroLinee = curvesAFP.GetLength(0);
            int numeroColonne = curvesAFP.GetLength(1);

            // Flat table layout: [rows, columns, runsetValue], then for each row its place on the
            // run set axis (1.4 for the first, i + 1 for the others, as in the other inverter
            // methods) followed by that row's column values. The size is rows × columns + rows + 3.
            var tabellaRuns = new double[numeroLinee * numeroColonne + numeroLinee + 3];
            // The first three slots hold the row count, the column count and the run set at which
            // the table is read.
            tabellaRuns[0] = numeroLinee;
            tabellaRuns[1] = numeroColonne;
            tabellaRuns[2] = runsetValue;

            for (int i = 0; i < numeroLinee; i++)
            {
                // Row i starts at i × (columns + 1) + 3: with four columns, row 0 has its axis
                // value at index 3 and its coefficients at 4 to 7, and row 1 has its axis value at
                // 8 and its coefficients at 9 to 12.
                tabellaRuns[i * (numeroColonne + 1) + 3] = (i == 0) ? 1.4 : (i + 1);
                for (int j = 0; j < numeroColonne; j++)
                {
                    // Coefficient j of row i sits j + 1 slots after that row's axis value.
                    tabellaRuns[j + i * (numeroColonne + 1) + 4] = curvesAFP[i, j];
                }
            }

            #endregion

            #region Test condition

            try
            {
                // The fan side is Routines.GetYCurveCalculated over the flat table; the system
                // side is {kFlow, 0, 0} passed to GetYCurve; 0.1 is the tolerance.
                var flowAFrom_Prevalence = Routines.GetXIntersectionTwoFunctions(unitAirFlowMin, unitAirFlowMax, Routines.GetYCurveCalculated, tabellaRuns, Routines.GetYCurve, new double[] { kFlow, 0, 0 }, 0.1);

                // A null result makes .Value throw InvalidOperationException, and the catch turns
                // that, like any other exception, into 0.
                return flowAFrom_Prevalence.Value;
            }
            catch (Exception)
            {
                return 0;
            }

            #endregion
        }

        #region Calculate Airflow from prevalence (Params: Prevalence, Curve)

        /// <summary>
        /// Interpolates the four curve coefficients at the run set, then finds the airflow in the
        /// unit's range where that curve reaches prevalenceForced; returns 0 when none is found.
        /// </summary>
        public static double CalculateAirFlowFrom_Ducted_Prevalence_Inverter(double prevalenceForced, double[,] curvesAFP, double unitAirFlowMin, double unitAirFlowMax, double runsetValue)
        {

            var Y1AFP = new NewtonInterpolator();
            var Y2AFP = new NewtonInterpolator();
            var Y3AFP = new NewtonInterpolator();
            var Y4AFP = new NewtonInterpolator();

            for (int i = 0; i < curvesAFP.GetLength(0); i++)
            {
                double thX = (i + 1);
                if (i == 0) { thX = 1.4; }
                Y1AFP.setSample(new double[] { thX, curvesAFP[i, 0] });
                Y2AFP.setSample(new double[] { thX, curvesAFP[i, 1] });
                Y3AFP.setSample(new double[] { thX, curvesAFP[i, 2] });
                Y4AFP.setSample(new double[] { thX, curvesAFP[i, 3] });
            }

            double _1A = Y1AFP.Calculate(runsetValue);
            double _1B = Y2AFP.Calculate(runsetValue);
            double _1C = Y3AFP.Calculate(runsetValue);
            double _1D = Y4AFP.Calculate(runsetValue);

            // The second function is a one-element array, a constant level at prevalenceForced.
            var airFlow = Routines.GetXIntersectionTwoFunctions(unitAirFlowMin, unitAirFlowMax, Routines.GetYCurve, new double[] { _1A, _1B, _1C, _1D }, Routines.GetYCurve, new double[] { prevalenceForced }, 0.1, true);

            double tempAirflow = 0;
            // A missing intersection becomes 0 rather than an exception.
            if (airFlow.HasValue) tempAirflow = airFlow.Value;

            return tempAirflow;
        }

        #endregion

        #endregion

        #region Multi-Speed

        #region Calculate Airflow from prevalence (Params: Prevalence, Curve)

        /// <summary>
        /// Same search on the single multi-speed curve, but a missing intersection reaches the
        /// caller as null.
        /// </summary>
        public static double? CalculateAirFlowFrom_Ducted_Prevalence_Multispeed(double prevalenceForced, double[] curveAFP, double unitAirFlowMin, double unitAirFlowMax)
        {
            return Routines.GetXIntersectionTwoFunctions(unitAirFlowMin, unitAirFlowMax, Routines.GetYCurve, curveAFP, Routines.GetYCurve, new double[] { prevalenceForced }, 0.1, true);
        }

        #endregion

        /// <summary>
        /// Multi-speed form of the working-curve search, with the single curve in place of the run
        /// set table.
        /// </summary>
        public static double CalculateAirFlowFrom_Ducted_WorkingCurve_Multispeed(double prevalenceForced, double airFlow, double[] curveAFP, double unitAirFlowMin, double unitAirFlowMax)
        {
            // Same system curve constant as the inverter version.
            double kFlow = prevalenceForced / Math.Pow(airFlow, 2);

            #region Test condition

            try
            {
                var flowAFrom_Prevalence = Routines.GetXIntersectionTwoFunctions(unitAirFlowMin, unitAirFlowMax, Routines.GetYCurve, curveAFP, Routines.GetYCurve, new double[] { kFlow, 0, 0 }, 0.1);

                // A null result makes .Value throw, and the catch returns 0.
                return flowAFrom_Prevalence.Value;
            }
            catch (Exception)
            {
                return 0;
            }

            #endregion
        }

        #endregion

        #endregion


        #region Octave Band

        public static double[] CalculateSoundPowerOctaveBand(double[,] CoeffSoundPowerOctaveBand
                                                             , double AirFlow, double Prevalence)
        {
            // One result per row of the coefficient matrix.
            var OctaveBandSoundPowers = new double[CoeffSoundPowerOctaveBand.GetLength(0)];
            for (int octaveBand = 0; octaveBand < OctaveBandSoundPowers.Length; octaveBand++)
            {
                // Each row holds one octave band's coefficients for CalculateSoundPower_AFP and
                // needs at least ten elements.
                var calc = CalculateSoundPower_AFP(Routines.GetRowMatrix<double>(CoeffSoundPowerOctaveBand, octaveBand)
                                                   , AirFlow, Prevalence);

                // Negative band powers are clamped to 0.
                if (calc < 0)
                    calc = 0;

                OctaveBandSoundPowers[octaveBand] = calc;
            }
            return OctaveBandSoundPowers;
        }

        /// <summary>
        /// Turns band sound powers into band sound pressures for a room by applying a per-band
        /// correction, a room and distance term shared by all bands, and an optional silencer
        /// attenuation.
        /// </summary>
        public static double[] CalculateSoundPressureOctaveBand(double[] OctaveBandSoundPowers
                                                                , double UnitDistanceMeasure, int UnitDirectionFactor
                                                                , double RoomVolume, double RoomHeight, double RoomReverberTime
                                                                , double[] Silencer = null)
        {

            // Seven fixed per-band values, so OctaveBandSoundPowers needs at most seven entries,
            // and a given Silencer needs as many entries as there are bands.
            var taper_correction = new double[] { 16.1, 8.6, 3.2, 0, -1.2, -1.0, 1.1 };
            var soundPressure = new double[OctaveBandSoundPowers.Count()];

            if (Silencer == null)
            {
                // Without a silencer, each of the seven bands gets zero attenuation.
                Silencer = new double[7];
            }

            // V/H is the floor area, counted twice for floor and ceiling; its square root is the
            // side of a square floor, and that side × 4 × H is the wall area. A room of 300 m³ and
            // 3 m height gives 200 + 10 × 3 × 4 = 320 m².
            double StARef = RoomVolume / RoomHeight * 2 + Math.Pow(RoomVolume / RoomHeight, 0.5) * RoomHeight * 4;
            double roomConstant = 0.16 * (RoomVolume / RoomReverberTime) / StARef;
            // 0.16·V/T divided by (1 − 0.16·V/(T·StARef)); this is the room term inside q1 below.
            double N_ConsRevInM2 = 0.16 * (RoomVolume / RoomReverberTime / (1 - 0.16 * RoomVolume / (RoomReverberTime * StARef)));
            var roomConstantRev = roomConstant * StARef / (1 - roomConstant);

            // Total sound power of all bands, summed logarithmically.
            var logPower = Routines.CalculateLogarithmicSum(OctaveBandSoundPowers);

            // q1 is the reverberant field level, 10·log10(4/R), and q2 is the direct field level,
            // 10·log10(Q/(4πr²)); with Q = 2 and r = 1 the direct term is about −7.98 dB.
            double q1 = logPower + 10 * Math.Log10(4 / N_ConsRevInM2);
            double q2 = logPower + 10 * Math.Log10(UnitDirectionFactor / (4 * Math.PI * Math.Pow(UnitDistanceMeasure, 2)));
            // The two fields combined logarithmically give the total level at the listener.
            var q12 = Routines.CalculateLogarithmicSum(new double[] { q1, q2 });

            // The gap between total power and total pressure is taken off every band, so each band
            // keeps its share.
            var tmp = logPower - q12;

            for (int i = 0; i < soundPressure.Count(); i++)
            {
                // Adds the band correction, subtracts the shared gap and the silencer value, then
                // clamps negatives to 0.
                soundPressure[i] = OctaveBandSoundPowers[i] + taper_correction[i] - tmp - Silencer[i];

                if (soundPressure[i] < 0)
                    soundPressure[i] = 0;
            }
            return soundPressure;
        }

        #endregion


        #region Specific Fan Power

        /// <summary>
        /// Electrical consumption per unit of airflow, after MeasureConverter converts airFlow from
        /// Cumh to Ms.
        /// </summary>
        public static double CalculateSpecificFanPower(double electricalConsuption, double airFlow)
        {
            var mc = new MeasureConverter();

            // An airflow of 0 returns 0 instead of dividing by zero.
            if (airFlow != 0)
                return electricalConsuption / mc.convertMeasure(airFlow, MeasureUnitCapacityType.Cumh, MeasureUnitCapacityType.Ms);
            else return 0;
        }

        #endregion


        #region Noise Rating

        /// <summary>
        /// Finds the band whose pressure stands highest against the NR curves, then derives an NR
        /// value from that band's pressure and the curves' levels in that band. NRPoints is keyed
        /// by NR value, each entry maps band frequency to level, and every entry needs all seven
        /// frequencies or a lookup throws KeyNotFoundException.
        /// </summary>
        public static double CalculateNRFromSoundPressure(double[] SoundPressure, SortedDictionary<double, Dictionary<double, double>> NRPoints)
        {
            double nr = 0;
            // Working copy, so the adjustments below leave the caller's array unchanged.
            double[] soundPressureWithSecurity = (double[])SoundPressure.Clone();

            // Bands are matched by position: SoundPressure[0] is 125 Hz and SoundPressure[6] is
            // 8000 Hz, so the array needs at least seven entries.
            double[] octaveValues = new double[] { 125, 250, 500, 1000, 2000, 4000, 8000 };

            //Calculate NR Value
            for (int i = 0; i < octaveValues.Count(); i++)
            {
                double soundPressure = SoundPressure[i];

                double potentialMinimumCurve = 0;
                // SortedDictionary iterates in ascending key order; the first curve whose level in
                // this band is above the measured pressure is chosen, or the last curve when none
                // is. An empty NRPoints leaves the key at 0 and makes the lookup below throw.
                foreach (var curve in NRPoints)
                {
                    // A positive test means the curve lies above the measured level in this band.
                    double test = NRPoints[curve.Key][octaveValues[i]] - SoundPressure[i];
                    potentialMinimumCurve = curve.Key;

                    if (test > 0)
                        break;
                }

                #region Apply a linear point correction

                //Find the previous maximum value in the curve
                double maxCalcCurvePoint = 10000000;
                // maxCalcCurvePoint ends as the lowest level anywhere on the chosen curve.
                foreach (var curvePoint in NRPoints[potentialMinimumCurve])
                    maxCalcCurvePoint = Math.Min(maxCalcCurvePoint, curvePoint.Value);

                // Subtracts how far the chosen curve in this band sits above its lowest point: a
                // curve at 60 in this band and 45 at its lowest takes 15 off the band.
                soundPressureWithSecurity[i] = soundPressureWithSecurity[i] - (NRPoints[potentialMinimumCurve][octaveValues[i]] - maxCalcCurvePoint);

                #endregion                
            }

            //Calculate NR Curve Value
            double max = 0;
            // Band with the largest adjusted value; when none is above 0, band 0 (125 Hz) is used.
            int maxIdx = 0;
            for (int i = 0; i < octaveValues.Count(); i++)
            {
                // Strict comparison, so on equal values the earlier band is kept.
                if (max < soundPressureWithSecurity[i])
                {
                    max = soundPressureWithSecurity[i];
                    maxIdx = i;
                }
            }

            // The raw, unadjusted pressure of that band is the value converted to NR.
            double soundValue = SoundPressure[maxIdx];

            double octveMinValue = 999999;
            double octveMaxValue = -999999;
            double octveCurveMinValue = 999999;
            double octveCurveMaxValue = -999999;
            // Lowest and highest level of any curve in that band, and lowest and highest NR key.
            foreach (var octvSet in NRPoints)
            {
                octveMinValue = Math.Min(octveMinValue, octvSet.Value[octaveValues[maxIdx]]);
                octveMaxValue = Math.Max(octveMaxValue, octvSet.Value[octaveValues[maxIdx]]);
                octveCurveMinValue = Math.Min(octveCurveMinValue, octvSet.Key);
                octveCurveMaxValue = Math.Max(octveCurveMaxValue, octvSet.Key);
            }

            // Inside the curves' level range, the NR value is interpolated with levels as x and NR
            // keys as y.
            if (soundValue >= octveMinValue && soundValue <= octveMaxValue)
            {
                // One point per curve, in ascending key order: the band level paired with the
                // curve's NR key.
                var lstPoints = new List<double[]>();
                for (int i = 0; i < NRPoints.Count(); i++)
                {
                    lstPoints.Add(new double[] { NRPoints.ElementAt(i).Value[octaveValues[maxIdx]] //Sound Values
                                               , NRPoints.ElementAt(i).Key }); //NR Curve
                }

                var interpolation = new NewtonInterpolator();
                interpolation.setListSamples(lstPoints);
                nr = interpolation.Calculate(soundValue);
            }
            else if (soundValue < octveMinValue)
            {
                // Below the range, the lowest curve is scaled in proportion: a curve keyed 10 with
                // level 40 and a pressure of 30 give 7.5.
                nr = octveCurveMinValue * soundValue / NRPoints[octveCurveMinValue][octaveValues[maxIdx]];
            }
            else
            {
                // Above the range, the highest curve is scaled the same way: key 130 with level
                // 120 and a pressure of 126 give 136.5.
                nr = octveCurveMaxValue * soundValue / NRPoints[octveCurveMaxValue][octaveValues[maxIdx]];
            }

            return nr;
        }

        #endregion
    }
}
