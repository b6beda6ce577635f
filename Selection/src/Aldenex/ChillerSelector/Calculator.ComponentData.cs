/*
 * Holds the plain data objects that a chiller selection fills in and reads back: component
 * specifications, calculation results, dimensions, electrical data and sound data, each grouped
 * inside the partial static Calculator. Most classes set every field to a neutral value in their
 * constructor. An IsEmpty check then treats those values as "not filled", so each IsEmpty depends
 * on the defaults its own constructor sets. The result classes also have ClearData methods that
 * reset only the computed outputs, so a new calculation can reuse the inputs. SoundData and its
 * nested SoundSpectrum go further: they derive sound pressure from sound power and convert octave
 * spectra between dB, dBA, total level and a noise rating.
 */
using Aldenex.RalvaNo;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using static zentaVio.Generic;

namespace Aldenex.ChillerSelector
{
    public static partial class Calculator
    {
        public partial class Envelope
        {
            /// <summary>
            /// Only the three member names are defined here; their values are the default 0, 1 and
            /// 2.
            /// </summary>
            public enum EnvelopeType
            {
                Standard,
                LowTemperature,
                HighTemperature
            }

            public enum EnvelopeColor
            {
                Cooling,
                LowTemperature,
                ExtraLowTemperature,
                HyperLowTemperature,
                Heating,
                HighTemperature,
                ExtraHighTemperature,
                HyperHighTemperature
            }
            /// <summary>
            /// A line segment given by two points. Every coordinate starts as NaN, so a Cutter
            /// built with the parameterless constructor counts as toxic until all four values are
            /// set.
            /// </summary>
            public class Cutter
            {
                public float X1 = float.NaN, X2 = float.NaN, Y1 = float.NaN, Y2 = float.NaN;
                public Cutter() { }
                /// <summary>
                /// Builds a vertical segment at xValue that runs from y = -100 to y = 100. For
                /// example, new Cutter(25) gives (25, -100) to (25, 100), which passes IsToxic
                /// because the two ends differ in Y.
                /// </summary>
                public Cutter(double xValue)
                {
                    X1 = X2 = (float)xValue;
                    Y1 = -100;
                    Y2 = 100;
                }
                /// <summary>
                /// Returns true when the segment cannot be used. That happens when any coordinate
                /// is NaN, or when both ends are the same point, which gives a zero-length line.
                /// </summary>
                public bool IsToxic()
                {
                    // undefined coordinates
                    if (float.IsNaN(X1) || float.IsNaN(X2) || float.IsNaN(Y1) || float.IsNaN(Y2)) return true;
                    // line with no length
                    if (X1 == X2 && Y1 == Y2) return true;
                    // every other condition, safe for calculation
                    return false;
                }
            }

            /// <summary>
            /// Eight fixed colours, the same count as the members of EnvelopeColor.
            /// </summary>
            private static Color[] _colors = {  Color.FromArgb(56, 136, 194),
                                                Color.FromArgb(29, 88, 154),
                                                Color.FromArgb(188, 121, 227),
                                                Color.FromArgb(152, 50, 214),
                                                Color.FromArgb(226, 99, 88),
                                                Color.FromArgb(184, 38, 31),
                                                Color.FromArgb(239, 149, 14),
                                                Color.FromArgb(183, 145, 13) };

        }

        public class WaterExchangerResultsData
        {
            /// <summary>
            /// There are only four distinct values. Every other member is an alias that shares one
            /// of those four values, so CalcMethod == CalcWith.Flow is true exactly when CalcMethod
            /// == CalcWith.WaterFlow.
            /// </summary>
            public enum CalcWith
            {
                WaterStep, WaterFlow, OutWaterTemperature, WaterFlowAsCooling,
                // The names the screens and models use for these four.
                Thermal = WaterStep, Step = WaterStep, DeltaT = WaterStep, By_deltaT = WaterStep, eDeltaTexplicit = WaterStep,
                Temperature = WaterStep, Method1 = WaterStep, InputCapacity = WaterStep, NotUsed = WaterStep,
                Flow = WaterFlow, FlowRate = WaterFlow, MassFlow = WaterFlow, ForceFlow = WaterFlow, By_GPM = WaterFlow,
                Method2 = WaterFlow, OutputCapacity = WaterFlow, PressureDrops = WaterFlow,
                ByTin = OutWaterTemperature, InletTemperature = OutWaterTemperature,
                OutputFlowRates = WaterFlowAsCooling, CondensingTemperature = WaterFlowAsCooling, AHRICorrection = WaterFlowAsCooling,
                By_AHRI = WaterFlowAsCooling, PlateExchanger = WaterFlowAsCooling, Hydronic = WaterFlowAsCooling,
            }

            public double InletTemperature;
            public double OutletTemperature;
            public double CondensingTemperature;
            public double ThermalStep;
            public int Flow;
            public int Flow_no_glycol;
            public int Glycol;
            public glycolData.GlycolType GlycolType;
            public double Fouling;
            public double PressureDrops;
            public double PressureDrops_no_glycol;
            public double EffectivePressure;
            public AttributeResult EffectivePressure_Status;
            /// <summary>
            /// Chooses which water quantity is the input and which one ClearData treats as a result
            /// to discard.
            /// </summary>
            public CalcWith CalcMethod;
            /// <summary>
            /// ClearData runs first, while CalcMethod still holds its default value of 0, which is
            /// WaterStep. The assignments after it then set every input to zero anyway, and the
            /// method ends as WaterStep.
            /// </summary>
            public WaterExchangerResultsData()
            {
                ClearData();
                Glycol = 0;
                GlycolType = glycolData.GlycolType.Ethylene;
                Fouling = 0;
                CondensingTemperature = 0;
                InletTemperature = 0;
                OutletTemperature = 0;
                ThermalStep = 0;
                Flow = 0;
                Flow_no_glycol = 0;
                CalcMethod = CalcWith.WaterStep;
            }
            /// <summary>
            /// Resets the computed outputs and keeps the inputs. The pressure results are always
            /// zeroed. Which of flow and thermal step gets cleared depends on CalcMethod.
            /// </summary>
            public void ClearData()
            {
                PressureDrops = 0;
                PressureDrops_no_glycol = 0;
                EffectivePressure = 0;
                EffectivePressure_Status = 0;
                // With a temperature-step input, the flows are the result and are cleared. With
                // any other method, the thermal step is treated as the result and is zeroed
                // instead.
                if (CalcMethod == CalcWith.WaterStep) {
                    Flow = 0;
                    Flow_no_glycol = 0;
                } else
                    ThermalStep = 0;
            }
        }

        public class fanResultsData
        {
            public int Power;
            public double Current;
            public int Flow;
            public double EffectivePressure;
            public int Speed;
            public string FanType;
            public string AdditionalInfo;
            public fanResultsData()
            {
                Power = 0;
                Current = 0;
                Flow = 0;
                EffectivePressure = 0;
                Speed = 0;
                FanType = string.Empty;
                AdditionalInfo = string.Empty;
            }
        }

        /// <summary>
        /// Air-side results. The temperatures are inputs that survive ClearData, and FanUnit holds
        /// the fan results.
        /// </summary>
        public class AirExchangerResultsData
        {
            public double DryTemperature;
            public double WetTemperature;
            public double EvaporatingTemperature;
            public fanResultsData FanUnit;
            public AirExchangerResultsData()
            {
                ClearData();
                DryTemperature = 0;
                WetTemperature = 0;
                EvaporatingTemperature = 0;
            }
            /// <summary>
            /// Replaces FanUnit with a new object rather than zeroing the old one. Any caller still
            /// holding the previous fanResultsData keeps the old values.
            /// </summary>
            public void ClearData()
            {
                FanUnit = new fanResultsData();
            }
        }

        /// <summary>
        /// Sound data for one operating point. NaN in a Reference field marks a reference condition
        /// that has not been set.
        /// </summary>
        public class SoundData
        {
            /// <summary>
            /// Only three distinct values exist. Every name after ScopPointC is an alias of
            /// Nominal.
            /// </summary>
            public enum SoundTypes { Nominal, FullFanSpeed, ScopPointC, A = Nominal, dBA = Nominal, Power = Nominal, NPower = Nominal, PowerDb_a = Nominal, A_Calculated = Nominal, TotalDependent_dBA_calculated = Nominal }
            public SoundTypes Type;
            public double Power;
            public double Pressure;
            /// <summary>
            /// Distance used by BoxMethod to derive Pressure. It defaults to 10.
            /// </summary>
            public int PressureDistance;
            public SoundSpectrum Spectrum;
            public double ReferenceAirTemperatureDB;
            public double ReferenceCondensingTemperature;
            public double ReferenceEvaporatingTemperature;
            public double ReferenceSourceWaterTemperatureIN;
            public double ReferenceSourceWaterTemperatureOUT;
            public double ReferencePlantWaterTemperatureIN;
            public double ReferencePlantWaterTemperatureOUT;

            public SoundData()
            {
                Type = SoundTypes.Nominal;
                Power = 0;
                Pressure = 0;
                PressureDistance = 10;
                Spectrum = new SoundSpectrum();
                ReferenceAirTemperatureDB = double.NaN;
                ReferenceCondensingTemperature = double.NaN;
                ReferenceEvaporatingTemperature = double.NaN;
                ReferenceSourceWaterTemperatureIN = double.NaN;
                ReferenceSourceWaterTemperatureOUT = double.NaN;
                ReferencePlantWaterTemperatureIN = double.NaN;
                ReferencePlantWaterTemperatureOUT = double.NaN;
            }

            /// <summary>
            /// Empty only when both totals are zero and the spectrum also reports itself empty.
            /// </summary>
            public bool IsEmpty()
            {
                return true &&
                       Power == 0 &&
                       Pressure == 0 &&
                       Spectrum.IsEmpty();
            }

            /// <summary>
            /// Derives sound pressure from sound power by spreading Power over the area of a box
            /// that surrounds the unit at PressureDistance. Dimensions are read in millimetres and
            /// converted to metres.
            /// </summary>
            public void BoxMethod(Dimensions dimensions)
            {
                // A zero distance or power, or any missing main dimension, gives no box to work
                // with. Pressure is then set to 0 instead of being computed.
                if (PressureDistance == 0 || Power == 0 || dimensions.IsEmpty())
                {
                    Pressure = 0;
                    return;
                }
                double A;
                double D = PressureDistance;
                double LW = Power;
                double I = (double)dimensions.B / 1000d;
                double H = (double)dimensions.C / 1000d;
                double L = (double)dimensions.A / 1000d;

                // Area of the enclosing box. Example: D = 10 and A, B, C = 2000, 1000, 1500 mm
                // give L = 2, I = 1, H = 1.5. That yields 21.5 × 21 = 451.5 plus 2 × (12 × 42.5) =
                // 1020, so A = 1471.5 m².
                A = (2 * D + H) * (2 * D + I) + 2 * ((D + L) * (4 * D + H + I));
                // Continuing the example: 10·log10(1471.5) ≈ 31.7, so a Power of 80 gives a
                // Pressure of about 48.3.
                Pressure = LW - 10 * Math.Log10(A);
            }

            /// <summary>
            /// An eight-band octave spectrum from 63 Hz to 8000 Hz. Index 0 is 63 Hz, matching the
            /// order of OctaveBands and OctaveBandValues.
            /// </summary>
            public class SoundSpectrum
            {
                public enum OctaveBands { Hz_0063, Hz_0125, Hz_0250, Hz_0500, Hz_1000, Hz_2000, Hz_4000, Hz_8000 }
                /// <summary>
                /// Centre frequencies in the same order as OctaveBands, so (int)band indexes this
                /// array.
                /// </summary>
                public static readonly int[] OctaveBandValues = new int[] { 63, 125, 250, 500, 1000, 2000, 4000, 8000 };

                public double[] spectrum = new double[8];
                /// <summary>
                /// The standard A-weighting offsets per octave band. Adding one converts a dB level
                /// to dBA, and subtracting it converts back.
                /// </summary>
                private static double[] corrections = new double[]
                {
                    -26.2,  // Hz_0063
                    -16.1,  // Hz_0125
                    -8.6,   // Hz_0250
                    -3.2,   // Hz_0500
                    0.0,    // Hz_1000
                    1.2,    // Hz_2000
                    1.0,    // Hz_4000
                    -1.1    // Hz_8000
                };
                public SoundSpectrum()
                {
                    spectrum = new double[8];
                }
                /// <summary>
                /// Range-checked access to the eight bands. An index outside 0 to 7 throws instead
                /// of returning a value.
                /// </summary>
                public double this[int index]
                {
                    get
                    {
                        if (index < 0 || index >= spectrum.Length)
                            throw new Exception("Sound spectrum index out of range");
                        return spectrum[index];
                    }
                    set
                    {
                        if (index < 0 || index >= spectrum.Length)
                            throw new Exception("Sound spectrum index out of range");
                        spectrum[index] = value;
                    }
                }

                /// <summary>
                /// Returns true when any band from 125 Hz to 8000 Hz is zero. The 63 Hz band at
                /// index 0 is not checked.
                /// </summary>
                public bool IsEmpty()
                {
                    return false
                       || spectrum[1] == 0 || spectrum[2] == 0 || spectrum[3] == 0 || spectrum[4] == 0
                       || spectrum[5] == 0 || spectrum[6] == 0 || spectrum[7] == 0;
                }

                /// <summary>
                /// Total level of this spectrum, or 0 when IsEmpty reports a zero band.
                /// </summary>
                public double CalculateSoundPower()
                {
                    if (IsEmpty()) return 0;
                    return CalculateSoundPower(this.spectrum);
                }

                /// <summary>
                /// Energetic sum of the bands, rounded to one decimal. Example: eight bands at 70
                /// give 10·log10(8·10^7) = 79.0.
                /// </summary>
                private static double CalculateSoundPower(double[] soundSpectrum)
                {
                    double Lw = 0;
                    for (int i = 0; i < soundSpectrum.Length; i++)
                        Lw += Math.Pow(10, (soundSpectrum[i]) / 10);
                    return Math.Round(10 * Math.Log10(Lw), 1);
                }


                /// <summary>
                /// Converts the bands from dBA back to dB by removing the A-weighting from each
                /// non-zero band. The conversion is skipped when the current total already exceeds
                /// soundPower by more than 1.
                /// </summary>
                public void NormalizeSpectrum(double soundPower)
                {
                    // Example: with soundPower 80, a current total of 81.5 returns here unchanged,
                    // while 78 goes on to convert.
                    if (CalculateSoundPower() > soundPower + 1) return;

                    for (int i = 0; i < this.spectrum.Length; i++)
                    {
                        // Zero bands stay at zero, so an unset band is not turned into a level.
                        if (this.spectrum[i] == 0) continue;
                        // Subtracts the offset. For example, 63 Hz at 50 dBA becomes 50 + 26.2 =
                        // 76.2 dB.
                        this.spectrum[i] += (corrections[i] * -1);
                    }
                }

                /// <summary>
                /// A-weighted level of one band. The result is 0 for an index outside 0 to 7 and
                /// for a zero band.
                /// </summary>
                public double TodBA(int index)
                {
                    if(index < 0 || index >= this.spectrum.Length)
                        return 0;
                    if(this.spectrum[index] != 0)
                        return this.spectrum[index] + corrections[index];
                    return 0;
                }
                /// <summary>
                /// Same as the int overload but without a range check, so an out-of-range cast of
                /// OctaveBands throws from the array access.
                /// </summary>
                public double TodBA(OctaveBands band)
                {
                    if (this.spectrum[(int)band] != 0)
                        return this.spectrum[(int)band] + corrections[(int)band];
                    return 0;
                }
                public double[] TodBA()
                {
                    return TodBA(this.spectrum);
                }
                /// <summary>
                /// Returns an A-weighted copy, and the input array is left unchanged. Arrays
                /// shorter than eight bands are aligned to the high-frequency end.
                /// </summary>
                public static double[] TodBA(double[] soundSpectrum)
                {
                    // Offset that aligns a shorter array with the corrections. Example: a 7-band
                    // array gives index = 1, so its element 0 is treated as 125 Hz and gets -16.1.
                    int index = corrections.Length - soundSpectrum.Length;
                    double[] ret = soundSpectrum.ToArray();
                    for (int i = 0; i < ret.Length; i++)
                    {
                        if (ret[i] != 0)
                            ret[i] += corrections[i + index];
                        // Clamps negative dBA values to 0, so a low band that drops below zero
                        // after weighting reads as 0.
                        if (ret[i] < 0)
                            ret[i] = 0;
                    }
                    return ret;
                }
                //SPECTRUM DA DBA A DB
                public static double[] TodB(double[] soundSpectrum)
                {
                    // The inverse of the static TodBA. It uses the same alignment to the
                    // high-frequency end, removes the A-weighting from non-zero bands, and does
                    // not clamp the result.
                    int index = corrections.Length - soundSpectrum.Length;
                    double[] ret = soundSpectrum.ToArray();
                    for (int i = 0; i < ret.Length; i++)
                    {
                        if (ret[i] != 0)
                            ret[i] += (corrections[i + index] * -1);
                    }
                    return ret;
                }
                /// <summary>
                /// Total level of the bands using the same energetic sum as CalculateSoundPower. It
                /// has no IsEmpty check, and a negative result is clamped to 0.
                /// </summary>
                public double CalculateLp()
                {
                    return CalculateLp(this.spectrum);
                }
                public static double CalculateLp(double[] soundSpectrum)
                {
                    double Lw = 0;
                    double result = 0;
                    for (int i = 0; i < soundSpectrum.Length; i++)
                    {
                        Lw += Math.Pow(10, (soundSpectrum[i]) / 10);
                    }
                    result = Math.Round(10 * Math.Log10(Lw), 1);
                    if (result < 0)
                        return 0;
                    return result;
                }

                public double CalculateNR()
                {
                    return CalculateNR(this.spectrum);
                }
                /// <summary>
                /// Noise rating of a spectrum. NRPoints maps each NR value, in ascending order, to
                /// that curve's level per band frequency. The method picks the band that stands out
                /// most against the curves, then reads the NR value at that band's level.
                /// </summary>
                public static double CalculateNR(double[] soundSpectrum, SortedDictionary<double, Dictionary<double, double>> NRPoints = null)
                {
                    double ret = 0;

                    // A spectrum with no non-zero band returns 0 before the curves are loaded.
                    if (!soundSpectrum.Any(v => { return v != 0; }))
                        return 0;

                    try
                    {
                        //Recupero i diagrammi NR se non mi vengono forniti in input
                        if (NRPoints == null)
                            NRPoints = new DBManager(DB_FANCOIL).GetNRPoints();

                        // Aligns the spectrum to the high end of the band list. Example: curves
                        // with 9 bands and an 8-band spectrum give idx = 1, so spectrum[0] pairs
                        // with 63 Hz and 31.5 Hz is skipped.
                        int idx = NRPoints.ElementAt(0).Value.Count - soundSpectrum.Length;
                        double[] soundSpectrum_corrected = (double[])soundSpectrum.Clone();
                        double[] bands = { 31.5, 63, 125, 250, 500, 1000, 2000, 4000, 8000 };
                        // For each band, finds the first curve in ascending NR order whose level
                        // is above the spectrum's level. If no curve is above it, the last curve
                        // is used. The band is then lowered by how far that curve sits above its
                        // own lowest point.
                        for (int i = idx; i < bands.Count(); i++)
                        {
                            double maxNR = 0;
                            foreach (var kvp in NRPoints)
                            {
                                double dOffset = NRPoints[kvp.Key][bands[i]] - soundSpectrum[i - idx];
                                maxNR = kvp.Key;
                                if (dOffset > 0)
                                    break;
                            }

                            // Lowest level anywhere on the chosen curve. Subtracting it measures
                            // the band against that curve's own shape.
                            double curveMinimum = 10000000;
                            foreach (var kvp in NRPoints[maxNR])
                                curveMinimum = Math.Min(curveMinimum, kvp.Value);

                            soundSpectrum_corrected[i - idx] -= (NRPoints[maxNR][bands[i]] - curveMinimum);
                        }
                        // Finds the band whose corrected value is the largest positive one. That
                        // band alone decides the rating.
                        double dMax_ = 0;
                        int dMax_idx = 0;
                        for (int i = idx; i < bands.Count(); i++)
                        {
                            if (dMax_ < soundSpectrum_corrected[i - idx])
                            {
                                dMax_ = soundSpectrum_corrected[i - idx];
                                dMax_idx = i;
                            }
                        }

                        // The rating uses the original, uncorrected level of the winning band.
                        double dMax_value = soundSpectrum[dMax_idx - idx];
                        double dMinNR = 999999;
                        double dMaxNR = -999999;
                        double dMinNR_Value = 999999;
                        double dMaxNR_Value = -999999;
                        // Collects the range of curve levels at the winning band and the lowest
                        // and highest NR keys. These decide between interpolation and linear
                        // scaling.
                        foreach (var kvp in NRPoints)
                        {
                            dMinNR = Math.Min(dMinNR, kvp.Value[bands[dMax_idx]]);
                            dMaxNR = Math.Max(dMaxNR, kvp.Value[bands[dMax_idx]]);
                            dMinNR_Value = Math.Min(dMinNR_Value, kvp.Key);
                            dMaxNR_Value = Math.Max(dMaxNR_Value, kvp.Key);
                        }
                        // When the level falls inside the span of the curves, the NR value is
                        // interpolated from the (level, NR) pairs of all curves at that band.
                        if (dMax_value >= dMinNR && dMax_value <= dMaxNR)
                        {
                            //INTERPOLATORE NR
                            List<double[]> sample = new List<double[]>();
                            for (int i = 0; i < NRPoints.Count(); i++)
                            {
                                sample.Add(new double[] { NRPoints.ElementAt(i).Value[bands[dMax_idx]], NRPoints.ElementAt(i).Key });
                            }
                            Aldenex.Utilities.NewtonInterpolator interpolator = new Aldenex.Utilities.NewtonInterpolator();
                            interpolator.setListSamples(sample);
                            ret = interpolator.Calculate(dMax_value);
                        }
                        else if (dMax_value < dMinNR)
                        {
                            // Below every curve, the NR value is scaled linearly from the
                            // lowest-key curve. Example: a lowest curve of NR 10 at 40 dB and a
                            // level of 30 give 10 × 30 / 40 = 7.5.
                            ret = dMinNR_Value * dMax_value / NRPoints[dMinNR_Value][bands[dMax_idx]];
                        }
                        else
                        {
                            // Above every curve, the same linear scaling is applied using the
                            // highest-key curve.
                            ret = dMaxNR_Value * dMax_value / NRPoints[dMaxNR_Value][bands[dMax_idx]];
                        }
                    }
                    catch
                    {
                        // Any failure, such as a missing band key or an index outside the arrays,
                        // gives a rating of 0.
                        ret = 0;
                    }
                    if (ret < 0)
                        return 0;
                    return ret;
                }
            }
        }

        /// <summary>
        /// Fan specification for the air-side exchanger.
        /// </summary>
        public class AirExchangerType
        {
            public enum FanType { None, Axial, Centrifugal, Radial }
            public MotorDrivers Driver;
            public FanType Type;
            public int Power;
            public int PlatePower;
            public int Number;
            public int AirFlow;
            public double NominalStaticPressure;
            public double MaximumStaticPressure;
            public double Efficiency;
            public AirExchangerType()
            {
                Driver = MotorDrivers.None;
                Type = FanType.None;
                Power = 0;
                PlatePower = 0;
                Number = 0;
                AirFlow = 0;
                NominalStaticPressure = 0;
                MaximumStaticPressure = 0;
                Efficiency = 0;
            }
            /// <summary>
            /// MaximumStaticPressure and Efficiency are not checked, so a fan with only those set
            /// still counts as empty.
            /// </summary>
            public bool IsEmpty()
            {
                return true &&
                       Driver == MotorDrivers.None &&
                       Type == FanType.None &&
                       Power == 0 &&
                       PlatePower == 0 &&
                       Number == 0 &&
                       AirFlow == 0 &&
                       NominalStaticPressure == 0;
            }
        }

        /// <summary>
        /// Specification of the water-side exchanger, including its connections and hydraulic kit.
        /// </summary>
        public class WaterExchangerType
        {
            public enum ExchangerType { None, Plate, ShellAndTube }
            public enum ConnectionType { NotSpecified, Gas_male, Gas_female, GroovedJoints, SolderJoints }
            public ExchangerType Type;
            public int Number;
            public ConnectionType ConnectionsType;
            public string ConnectionsIn;
            public string ConnectionsOut;
            public double Content;
            public double MinimumFlow;
            public double MaximumFlow;
            public double Kcoefficient;
            public double Kcoefficient2;
            public TankData HydroKit;
            public WaterExchangerType()
            {
                Type = ExchangerType.None;
                Number = 0;
                ConnectionsType = ConnectionType.NotSpecified;
                ConnectionsIn = string.Empty;
                ConnectionsOut = string.Empty;
                Content = 0;
                // NaN marks the flow limits and K coefficients as unset.
                MinimumFlow = double.NaN;
                MaximumFlow = double.NaN;
                Kcoefficient = double.NaN;
                Kcoefficient2 = double.NaN;
                HydroKit = new TankData();
            }
            /// <summary>
            /// MinimumFlow, MaximumFlow and both K coefficients are not checked. They start at NaN,
            /// which never equals 0. The connection strings count as empty when they are null or
            /// "".
            /// </summary>
            public bool IsEmpty()
            {
                return true &&
                       Type == ExchangerType.None &&
                       Number == 0 &&
                       ConnectionsType == ConnectionType.NotSpecified &&
                       (ConnectionsIn == null | ConnectionsIn == string.Empty) &&
                       (ConnectionsOut == null | ConnectionsOut == string.Empty) &&
                       Content == 0 &&
                       HydroKit.IsEmpty();
            }
            /// <summary>
            /// Returns "in - out", for example "1\" - 1\"". It returns null when either side is
            /// null or empty.
            /// </summary>
            public string Connections()
            {
                if (string.IsNullOrEmpty(ConnectionsIn) || string.IsNullOrEmpty(ConnectionsOut))
                    return null;
                return ConnectionsIn + " - " + ConnectionsOut;
            }
        }

        /// <summary>
        /// Compressor and refrigerant-circuit specification.
        /// </summary>
        public class CoolingCircuitType
        {
            public enum CompressorTypes { None, Reciprocating, Scroll, Rotary, Screw, Centrifugal }
            /// <summary>
            /// R134A_P is an alias with the same value as R513A, so both select the same entry in
            /// GasGWP.
            /// </summary>
            public enum GasTypes { None, R22, R407C, R410A, R134a, R1234ze, R32, R513A, R515B, R454B, R290, R134A_P = R513A }
            public struct RefrigerantLine
            {
                public int Circuit;           // Circuit number
                public int DistanceFrom;      // Starting distance
                public int DistanceTo;        // Ending distance
                public double GasLine;       // Gas line diameter
                public double LiquidLine;     // Liquid line diameter
                public double ChargePerMeter; // Charge per meter
            }
            public MotorDrivers Driver;
            public CompressorTypes Compressor;
            public int CompressorNumber;
            public int OnOffMaximumPower;
            public int InverterMaximumPower;
            public double ThermalDispersion;
            public int CircuitNumber;
            public GasTypes GasType;
            public double[] GasCharge;
            public double[] OilCharge;
            public WaterExchangerType.ConnectionType RefrigerantLinesType;
            public RefrigerantLine[] RefrigerantLines;
            /// <summary>
            /// One entry per distinct GasTypes value, in declaration order, with index 0 for None.
            /// </summary>
            private readonly double[] GasGWP = new double[11] { 0, 1810, 1774, 2088, 1430, 7, 675, 630, 293, 466, 3 };
            
            public CoolingCircuitType()
            {
                Driver = MotorDrivers.None;
                Compressor = CompressorTypes.None;
                CompressorNumber = 0;
                OnOffMaximumPower = 0;
                InverterMaximumPower = 0;
                ThermalDispersion = 0;
                CircuitNumber = 0;
                GasType = GasTypes.None;
                GasCharge = null;
                OilCharge = null;
                RefrigerantLinesType = WaterExchangerType.ConnectionType.SolderJoints;
                RefrigerantLines = null;
            }
            /// <summary>
            /// ThermalDispersion, RefrigerantLines and RefrigerantLinesType are not checked.
            /// RefrigerantLinesType defaults to SolderJoints rather than NotSpecified.
            /// </summary>
            public bool IsEmpty()
            {
                return true &&
                       Driver == MotorDrivers.None &&
                       Compressor == CompressorTypes.None &&
                       CompressorNumber == 0 &&
                       OnOffMaximumPower == 0 &&
                       InverterMaximumPower == 0 &&
                       CircuitNumber == 0 &&
                       GasType == GasTypes.None &&
                       GasCharge == null &&
                       OilCharge == null;
            }
            /// <summary>
            /// Total charge across all circuits times the gas's GasGWP entry, divided by 1000 and
            /// rounded to two decimals. Example: charges {10, 15} with an entry of 1000 give 25 ×
            /// 1000 / 1000 = 25.00. The result is 0 when there is no charge array or no gas type.
            /// </summary>
            public double tonOfCO2()
            {
                if (GasCharge == null || GasType == GasTypes.None) return 0;
                return Math.Round(GasCharge.Sum() * GasGWP[(int)GasType] / 1000, 2);
            }
        }

        /// <summary>
        /// Unit dimensions in millimetres. BoxMethod reads A as length, B as width and C as height.
        /// </summary>
        public class Dimensions
        {
            public int A;
            public int A1;
            public int A2;
            public int B;
            public int B1;
            public int B2;
            public int C;
            public int C1;
            public int C2;
            public int D;
            public int E;
            public int F;
            public string DrawingName;
            public Dimensions()
            {
                A = 0;
                A1 = 0;
                A2 = 0;
                B = 0;
                B1 = 0;
                B2 = 0;
                C = 0;
                C1 = 0;
                C2 = 0;
                D = 0;
                E = 0;
                F = 0;
                DrawingName = string.Empty;
            }
            /// <summary>
            /// Returns true when any one of A, B or C is zero, meaning the main size is incomplete,
            /// not only when all three are missing.
            /// </summary>
            public bool IsEmpty()
            {
                return false ||
                       A == 0 ||
                       B == 0 ||
                       C == 0;
            }
            /// <summary>
            /// Returns true when none of A1, A2, B1, B2, C1 or C2 is positive, so zero and negative
            /// values both count as no technical space.
            /// </summary>
            public bool IsTechnicalSpaceEmpty()
            {
                return (false ||
                        A1 > 0 ||
                        A2 > 0 ||
                        B1 > 0 ||
                        B2 > 0 ||
                        C1 > 0 ||
                        C2 > 0)
                       == false;
            }

            /// <summary>
            /// Counts the filled fields. A, B, C, D, E and F count only when positive. The
            /// technical-space fields count when they are non-zero, so a negative value is counted
            /// here while IsTechnicalSpaceEmpty ignores it.
            /// </summary>
            public int NotEmptyFieldsCount()
            {
                int count = 0;
                if (A > 0) count++;
                if (A1 != 0) count++;
                if (A2 != 0) count++;
                if (B > 0) count++;
                if (B1 != 0) count++;
                if (B2 != 0) count++;
                if (C > 0) count++;
                if (C1 != 0) count++;
                if (C2 != 0) count++;
                if (D > 0) count++;
                if (E > 0) count++;
                if (F > 0) count++;
                return count;
            }
        }

        /// <summary>
        /// Clearance areas around the unit. Each of the eight entries holds a value with optional
        /// prefix and suffix text.
        /// </summary>
        public class SecurityAreas
        {
            public class Values
            {
                public string prefix;
                public string suffix;
                public int value;
                public Values() { }            
            }
            public Values D;
            public Values E;
            public Values F;
            public Values G;
            public Values H;
            public Values J;
            public Values K;
            public Values L;
            public string DrawingName;
            public List<baseElement> Notes;

            public SecurityAreas()
            {
                D = new Values();
                E = new Values();
                F = new Values();
                G = new Values();
                H = new Values();
                J = new Values();
                K = new Values();
                L = new Values();

                DrawingName = string.Empty; Notes = new List<baseElement>();
            }
            /// <summary>
            /// Returns true when all eight values are zero. Prefixes, suffixes, DrawingName and
            /// Notes do not affect the result.
            /// </summary>
            public bool IsEmpty()
            {
                return (false || D.value != 0 || E.value != 0 || F.value != 0 || G.value != 0 || H.value != 0 || J.value != 0 || K.value != 0 || L.value != 0) == false;
            }
        }

        /// <summary>
        /// Expansion-vessel and tank counts and capacities for a hydraulic kit.
        /// </summary>
        public class TankData
        {
            public int ExpansionNumber;
            public double ExpansionCapacity;
            public int TankNumber;
            public double TankCapacity;
            public TankData()
            {
                ExpansionNumber = 0;
                ExpansionCapacity = 0;
                TankNumber = 0;
                TankCapacity = 0;
            }
            /// <summary>
            /// Empty only when all four fields are zero. WaterExchangerType.IsEmpty relies on this
            /// for its HydroKit.
            /// </summary>
            public bool IsEmpty()
            {
                return true &&
                       ExpansionNumber == 0 &&
                       ExpansionCapacity == 0 &&
                       TankNumber == 0 &&
                       TankCapacity == 0;
            }
        }

        /// <summary>
        /// Power-supply and electrical-protection data for a unit.
        /// </summary>
        public class ElectricData
        {
            public enum ProtectionType { None, Fuses, CircuitBreakers }
            public int Volt;
            public int Frequency;            
            public int Phases;
            public bool WithNeutral;
            public ProtectionType Protection;
            public double FLA;
            public double LRA;
            public double MCA;
            public double MOP;
            public double SCCR;
            public ElectricData()
            {
                Volt = 0;
                Frequency = 0;
                Phases = 0;
                WithNeutral = false;
                Protection = ProtectionType.None;
                FLA = 0;
                LRA = 0;
                MCA = 0;
                MOP = 0;
                SCCR = 0;
            }
            /// <summary>
            /// WithNeutral, Protection and SCCR are not checked.
            /// </summary>
            public bool IsEmpty()
            {
                return true &&
                       Volt == 0 &&
                       Frequency == 0 &&
                       Phases == 0 &&
                       FLA == 0 &&
                       LRA == 0 &&
                       MCA == 0 &&
                       MOP == 0;
            }

            /// <summary>
            /// True only when voltage, frequency and phase count are all set.
            /// </summary>
            public bool HasPowerSupplyData() => true && Volt != 0 && Frequency != 0 && Phases != 0;
        }


        /// <summary>
        /// Results of an air-to-water calculation, with one Data block per operating mode plus
        /// shared plant conditions.
        /// </summary>
        public class AirToWaterResults
        {
            public class Data
            {
                public bool ToDo;
                public bool Status;
                public int Capacity;                
                public int Capacity_no_glycol;                
                public int Capacity_Asked;
                public int Capacity_Asked_Tolerance;
                public AttributeResult Capacity_Status;
                public int Power;
                public int Power_no_glycol;
                public int Power_no_pumps;
                public double Current;
                public AirExchangerResultsData AirExchanger;
                public WaterExchangerResultsData WaterExchanger;
                public List<Envelope> Envelopes;
                public List<partLoad.AirToWaterGridRow> PartLoadData;
                public List<pumpData> Pumps;
                public List<Tuple<ResourceManagers, string>> Messages;
                /// <summary>
                /// Capacity divided by power. Example: 10000 / 3000 = 3.33. It returns 0 when
                /// either value is zero rather than dividing by zero.
                /// </summary>
                public double COP()
                {
                    if (Capacity != 0 && Power != 0)
                        return (double)Capacity / (double)Power;
                    return 0;
                }
                /// <summary>
                /// The lists and sub-objects are created before ClearData is called, because
                /// ClearData calls methods on them.
                /// </summary>
                public Data()
                {
                    ToDo = false;
                    Capacity_Asked = 0;
                    Capacity_Asked_Tolerance = 0;
                    Capacity_Status = 0;
                    AirExchanger = new AirExchangerResultsData();
                    WaterExchanger = new WaterExchangerResultsData();
                    Envelopes = new List<Envelope>();
                    PartLoadData = new List<partLoad.AirToWaterGridRow>();
                    Pumps = new List<pumpData>();
                    Messages = new List<Tuple<ResourceManagers, string>>();
                    ClearData();
                }
                /// <summary>
                /// Resets status, capacities, powers, current, both exchanger results, pumps and
                /// messages for a new calculation.
                /// </summary>
                public void ClearData()
                {
                    Status = false;
                    Capacity = 0;
                    Capacity_no_glycol = 0;
                    Capacity_Status = 0;
                    Power = 0;
                    Power_no_glycol = 0;
                    Power_no_pumps = 0;
                    Current = 0;
                    AirExchanger.ClearData();
                    WaterExchanger.ClearData();
                    Pumps.Clear();
                    Messages.Clear();
                }
                /// <summary>
                /// Replaces the caller's variable with a deep copy of this object, but keeps the
                /// pump list the target already had. Because copyTo is passed by ref, the caller
                /// ends up holding the new object, not the old one.
                /// </summary>
                public void CopyToKeepingPumps(ref Data copyTo)
                {
                    // Saved before the assignment, because the assignment replaces copyTo and
                    // would lose its pumps.
                    List<pumpData> keepPumps = copyTo.Pumps;
                    copyTo = this.DeepCopy();
                    copyTo.Pumps = keepPumps;
                }
            }

            public Data Cooling;
            public Data Heating;
            public Data FreeCooling;
            public Data Recovery;
            public Data Recovery_CoolData;
            public int ElectricHeaterPower;
            public double FanRequestedAvailablePressure;
            public int SoundPressureDistance;
            public double PlantPressureDrops;
            public int PlantPressureDrops_Tolerance;
            public double HeightASL;
            public double LowAirTemperature;

            public AirToWaterResults()
            {
                Cooling = new Data();
                Heating = new Data();
                FreeCooling = new Data();
                Recovery = new Data();
                Recovery_CoolData = new Data();
                ElectricHeaterPower = 0;
                FanRequestedAvailablePressure = 0;
                SoundPressureDistance = 0;
                PlantPressureDrops = 0;
                PlantPressureDrops_Tolerance = 0;
                HeightASL = 0;
                LowAirTemperature = 0;
            }
            /// <summary>
            /// True when any of Cooling, Heating, FreeCooling or Recovery has pumps.
            /// Recovery_CoolData is not checked.
            /// </summary>
            public bool hasPumps()
            {
                bool ret = false;
                if (Cooling.Pumps.Count != 0 || Heating.Pumps.Count != 0 || FreeCooling.Pumps.Count != 0 || Recovery.Pumps.Count != 0)
                    ret = true;
                return ret;
            }
        }


        public partial class WaterToWaterResults
        {
            /// <summary>
            /// Each mode holds a Data block defined in the Data type nested in WaterToWaterResults,
            /// which keeps outer and inner pump lists separately.
            /// </summary>
            public Data Cooling;
            public Data Heating;
            public Data JollyData;
            public Data Recovery;
            public Data Recovery_CoolData;
            public int ElectricHeaterPower;
            public int SoundPressureDistance;
            public double OuterPlantPressureDrops;
            public double InnerPlantPressureDrops;
            public int OuterPlantPressureDrops_Tolerance;
            public int InnerPlantPressureDrops_Tolerance;

            public WaterToWaterResults()
            {
                Cooling = new Data();
                Heating = new Data();
                JollyData = new Data();
                Recovery = new Data();
                Recovery_CoolData = new Data();
                ElectricHeaterPower = 0;
                SoundPressureDistance = 0;
                OuterPlantPressureDrops = 0;
                InnerPlantPressureDrops = 0;
                OuterPlantPressureDrops_Tolerance = 0;
                InnerPlantPressureDrops_Tolerance = 0;
            }

            /// <summary>
            /// True when either the outer or the inner side has any pumps.
            /// </summary>
            public bool hasPumps()
            {
                return hasOuterPumps() || hasInnerPumps();
            }

            /// <summary>
            /// Checks the outer pumps of Cooling, Heating and JollyData.
            /// </summary>
            public bool hasOuterPumps()
            {
                bool ret = false;
                if (Cooling.OuterPumps.Count != 0 || Heating.OuterPumps.Count != 0 || JollyData.OuterPumps.Count != 0)
                    ret = true;
                return ret;
            }

            /// <summary>
            /// Checks the inner pumps of Cooling, Heating, JollyData and Recovery.
            /// </summary>
            public bool hasInnerPumps()
            {
                bool ret = false;
                if (Cooling.InnerPumps.Count != 0 || Heating.InnerPumps.Count != 0 || JollyData.InnerPumps.Count != 0 || Recovery.InnerPumps.Count != 0)
                    ret = true;
                return ret;
            }
        }
    }
}
