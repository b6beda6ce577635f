/*
 * Holds the chiller-selection arithmetic and the operating-envelope polygon. The static Calculator
 * part evaluates fixed polynomial corrections (defrost, evaporator and condenser factors,
 * pressure-drop temperature factor, free-cooling ratio). It also relates capacity, water flow,
 * temperature step and pressure drop, through Q = f(P, ΔT) and DP = k·Q², and offers table
 * interpolation and extrapolation. The iterative CalcDTx builds on CalcQx, the factor functions
 * and AverageWaterTemperature. Envelope keeps its vertices in one list that Parse, MergeWith, the
 * split methods and even the Points getter replace or mutate. Containment, union and splitting all
 * rest on the private segment-intersection and orientation helpers at the end.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using PageDocument.Charting;
using Utilities;

namespace Aldenex.ChillerSelector
{
    public static partial class Calculator
    {
        /// <summary>
        /// Function for calculate the frost delay factor 
        /// </summary>
        /// <param name="airTemperature"></param>
        /// <returns></returns>
        public static Tuple<double, double> CalculateDefrostRates(double airTemperature)
        {
            double speedRateDem = 0.0;
            double powerRateDem = 0.0;
            // Coefficients are in ascending power order, so index i multiplies airTemperature^i.
            // At airTemperature 0 only index 0 survives (Math.Pow(0, 0) is 1), giving about 0.8163
            // for speed and 0.9822 for power.
            double[] rateSpeedDef = { 0.816320940028105, -0.00867859691461917, 0.00499940055406616, 0.000625983454049365, -8.4549461058151E-06, -8.15129825720342E-06, -5.087729864834E-07};
            double[] ratePowerDef = { 0.982160580913578, -0.000424470580988981, 0.00060711633229208, 4.44171975887748E-05, -5.45899035186968E-06, -6.09717658448887E-07, -9.10179083712687E-09};
            for (int i = 0; i < rateSpeedDef.Length; i++)
            {
                speedRateDem = speedRateDem + (rateSpeedDef[i] * Math.Pow(airTemperature, i));

            }
            for (int i = 0; i < ratePowerDef.Length; i++)
            {
                powerRateDem = powerRateDem + (ratePowerDef[i] * Math.Pow(airTemperature, i));

            }
            // Item1 is the speed polynomial and Item2 the power polynomial; nothing is rounded or
            // clamped.
            return new Tuple<double, double>(speedRateDem, powerRateDem);
        }

        /// <summary>
        /// Quadratic correction in dt whose coefficient set is picked by nominal_dt. Any nominal_dt
        /// other than exactly 3.0, 5.56 or 5.96 (including the default 5.0) keeps the first set.
        /// The nominal values are compared with ==, so a nominal of 5.5600001 falls back to the
        /// default set.
        /// </summary>
        public static double fcPf_Evap(double dt, double nominal_dt = 5.0)
        {
            double[] coeffs = { 0.970901403303057, 0.00579755685513765, 4.43249685018711E-06 };
            // Returns exactly 1.0 at the nominal step, rather than the polynomial value, which is
            // only close to 1 there.
            if (dt == nominal_dt) return 1.0;
            if (nominal_dt == 3.0)
                coeffs = new double[] { 0.982787457387103, 0.00586763671705498, -4.32630598075328E-05 };
            else if (nominal_dt == 5.56)
                coeffs = new double[] { 0.967734160505235, 0.00577864425481394, 4.41803730395784E-06 };
            else if (nominal_dt == 5.96)
                coeffs = new double[] { 0.965482832172243, 0.0057652008670861, 4.40775922040499E-06 };
            // Example with the default set and dt 7: 0.9709 + 0.0406 + 0.0002 = 1.0117, rounded to
            // 1.012.
            return Math.Round(coeffs[0] + coeffs[1] * dt + coeffs[2] * Math.Pow(dt, 2), 3);
        }

        /// <summary>
        /// Same scheme as fcPf_Evap with its own coefficient sets: exact 1.0 at the nominal step,
        /// default set unless nominal_dt is 3.0, 5.56 or 5.96, result rounded to three decimals.
        /// </summary>
        public static double fcPa_Evap(double dt, double nominal_dt = 5.0)
        {
            double[] coeffs = { 0.97917579588519, 0.00417858106483826, -2.74804837524464E-06 };
            if (dt == nominal_dt) return 1.0;
            if (nominal_dt == 3.0)
                coeffs = new double[] { 0.9869558242224, 0.00421177124872793, 4.54291146019632E-05 };
            else if (nominal_dt == 5.56)
                coeffs = new double[] { 0.976905706816326, 0.00416889357946688, -2.74167738996951E-06 };
            else if (nominal_dt == 5.96)
                coeffs = new double[] { 0.975291673431214, 0.00416200577712394, -2.7371476192785E-06 };
            return Math.Round(coeffs[0] + coeffs[1] * dt + coeffs[2] * Math.Pow(dt, 2), 3);
        }

        /// <summary>
        /// Condenser counterpart with nominal sets 8.0, 5.17 and 5.96; any other nominal value,
        /// including 5.0, uses the first set.
        /// </summary>
        public static double fcPf_Cond(double dt, double nominal_dt = 5.0)
        {
            double[] coeffs = { 0.961694487415961, 0.00935877835444103, -0.000339495263211436 };
            if (dt == nominal_dt) return 1.0;
            if (nominal_dt == 8.0)
                coeffs = new double[] { 0.947519897509648, 0.00924266202046405, -0.000335331151146252 };
            else if (nominal_dt == 5.17)
                coeffs = new double[] { 0.960640880770623, 0.00937065174814798, -0.000339974720566417 };
            else if (nominal_dt == 5.96)
                coeffs = new double[] { 0.965482832, 0.005765201, 4.40776E-06 };
            return Math.Round(coeffs[0] + coeffs[1] * dt + coeffs[2] * Math.Pow(dt, 2), 3);
        }

        /// <summary>
        /// Same selection rules as fcPf_Cond, with one coefficient set per recognised nominal step
        /// and rounding to three decimals.
        /// </summary>
        public static double fcPa_Cond(double dt, double nominal_dt = 5.0)
        {
            double[] coeffs = { 1.03779235611266, -0.00919388847178074, 0.000327083449850179 };
            if (dt == nominal_dt) return 1.0;
            if (nominal_dt == 8.0)
                coeffs = new double[] { 1.05326963691256, -0.00930823989012415, 0.000331191909506774 };
            else if (nominal_dt == 5.17)
                coeffs = new double[] { 1.03872905870296, -0.00917973795161506, 0.0003266197451779097 };
            else if (nominal_dt == 5.96)
                coeffs = new double[] { 0.975291673, 0.004162006, -2.73715E-06 };
            return Math.Round(coeffs[0] + coeffs[1] * dt + coeffs[2] * Math.Pow(dt, 2), 3);
        }

        /// <summary>
        /// Flow from capacity and step with a fixed 0.86 multiplier, truncated toward zero.
        /// Example: Pt 10000, Dt 5 gives 10000 × 0.86 / 5 = 1720. A Dt of 0 makes the double
        /// infinite, and the int cast of that is not a usable flow.
        /// </summary>
        public static int CalcQx(int Pt, double Dt)
        {
            return (int)(Pt * 0.86 / Dt);
        }

        /// <summary>
        /// Overload that replaces the fixed multiplier with density and specific heat, each a cubic
        /// in the mean water temperature Twm.
        /// </summary>
        public static int CalcQx(int Pt, double Dt, double Twm)
        {
            double density = 1001.092 - 0.07939288 * Twm - 0.003836555 * Math.Pow(Twm, 2) + 3.431995E-06 * Math.Pow(Twm, 3);
            double specificHeat = 4199.307 - 1.056339 * Twm + 0.01579935 * Math.Pow(Twm, 2) - 3.691886E-05 * Math.Pow(Twm, 3);
            // The result is rounded, not truncated as in the two-argument overload, so the two
            // overloads can differ by one for the same inputs.
            return (int)Math.Round(Pt / (density * specificHeat * Dt) * 1000.0 * 3600.0, 0);
        }

        /// <summary>
        /// Scales nominal flow by 5/DTmax and truncates. Example: Qnom 1000, DTmax 8 gives 625.
        /// </summary>
        public static int CalcQmin(int Qnom, double DTmax)
        {
            return (int)(Qnom * (5.0 / DTmax));
        }

        /// <summary>
        /// Scales nominal flow by 5/DTmin and truncates. Example: Qnom 1000, DTmin 3 gives 1666.67,
        /// truncated to 1666.
        /// </summary>
        public static int CalcQmax(int Qnom, double DTmin)
        {
            return (int)(Qnom * (5.0 / DTmin));
        }

        /// <summary>
        /// Quadratic pressure-drop law. Example: Qx 100, Kcoeff 0.002 gives 10000 × 0.002 = 20.00.
        /// </summary>
        public static double CalcDPx(int Qx, double Kcoeff)
        {
            return Math.Round(Math.Pow(Qx, 2) * Kcoeff, 2);
        }

        /// <summary>
        /// Same quadratic law, multiplied by a temperature factor that is quadratic in Twm. Heating
        /// selects the second coefficient set and every other mode keeps the first. At Twm 0 the
        /// factor is about 1.028 for cooling and 1.105 for heating.
        /// </summary>
        public static double CalcDPx(int Qx, double kCoef, double Twm, OperatingMode opMode)
        {
            double[] coeffs = { 1.02848372427646, -0.00318361520275683, 1.97221295856115E-05 };
            double factor = 0.0;
            if (opMode == OperatingMode.Heating)
                coeffs = new double[] { 1.10523026475524, -0.00333043238351524, 1.99580653084052E-05 };
            factor = coeffs[0] + coeffs[1] * Twm + coeffs[2] * Math.Pow(Twm, 2);
            return Math.Round(kCoef * Math.Pow(Qx, 2) * factor, 2);
        }

        /// <summary>
        /// Derives k from a nominal point and then applies the temperature-corrected law. A zero
        /// Qnom or DPnom yields k = 0 and therefore a zero drop.
        /// </summary>
        public static double CalcDPx(int Qx, int Qnom, double DPnom, double Twm, OperatingMode opMode)
        {
            return CalcDPx(Qx, CalcKcoeff(Qnom, DPnom), Twm, opMode);
        }

        /// <summary>
        /// Inverse of the two-argument CalcQx, rounded to two decimals. A Qx of 0 gives infinity,
        /// or NaN when Pt is also 0.
        /// </summary>
        public static double CalcDTx(int Pt, int Qx)
        {
            return Math.Round(Pt * 0.86 / Qx, 2);
        }

        /// <summary>
        /// Searches for the temperature step at which the glycol-corrected flow computed from Pt
        /// matches Qx. It starts from the plain inverse formula and then moves the step in 0.001
        /// increments. The evaporator moves down and stops once the computed flow exceeds Qx. Any
        /// other mode moves up and stops once Qx exceeds the computed flow.
        /// </summary>
        public static double CalcDTx(int Pt, int Qx, double Tw, double nominalDT, int glycol, glycolData.GlycolType glycolType, ExchangersAs mode, bool isOutletWater = true)
        {
            glycolData glycolInfo = new glycolData();
            glycolInfo.Glycol = glycolType;
            glycolInfo.GlycolPercentage = glycol;
            // Initial guess: Qx is divided by the glycol flow coefficient at Tw before the plain
            // inverse formula is applied.
            double deltaT = CalcDTx(Pt, (int)(Qx / glycolInfo.GetFlowCoefficient(Tw, true)));
            double avgTemp;
            int flow;
            // At most 1000 steps of 0.001, so the result moves at most 1.0 from the initial guess.
            // If no stop condition is met, the last value reached is returned.
            for (int i = 0; i < 1000; i++)
            {
                // The mean temperature is recomputed every pass because it depends on the current
                // deltaT.
                avgTemp = AverageWaterTemperature(Tw, deltaT, mode, isOutletWater);
                if (mode == ExchangersAs.Evaporator)
                {
                    glycolInfo.OperatingMode = OperatingMode.Cooling;
                    // OperatingMode is set before GetCapacityCoefficient is read, so the capacity
                    // correction follows the exchanger side. Pt is corrected by fcPf_Evap and the
                    // glycol capacity coefficient, truncated to int, turned into flow at the mean
                    // temperature, then scaled by the glycol flow coefficient and truncated again.
                    flow = (int)(CalcQx((int)(Pt * fcPf_Evap(deltaT, nominalDT) * glycolInfo.GetCapacityCoefficient()), deltaT, avgTemp) * glycolInfo.GetFlowCoefficient(avgTemp, false));
                    if (Qx < flow) break;
                    deltaT -= 0.001;
                }
                else
                {
                    glycolInfo.OperatingMode = OperatingMode.Heating;
                    // Condenser path: the same chain as the evaporator, but with fcPf_Cond,
                    // Heating mode and the opposite search direction.
                    flow = (int)(CalcQx((int)(Pt * fcPf_Cond(deltaT, nominalDT) * glycolInfo.GetCapacityCoefficient()), deltaT, avgTemp) * glycolInfo.GetFlowCoefficient(avgTemp, false));
                    if (Qx > flow) break;
                    deltaT += 0.001;
                }
            }
            return Math.Round(deltaT, 2);
        }

        /// <summary>
        /// Either input at zero returns 0 instead of dividing. Example: Qx 100, DP 20 gives 20 /
        /// 10000 = 0.002.
        /// </summary>
        public static double CalcKcoeff(int Qx, double DP)
        {
            if (Qx == 0 || DP == 0.0) return 0.0;
            return DP / Math.Pow(Qx, 2);
        }

        /// <summary>
        /// Computes the flow from capacity, step and mean temperature through the density overload,
        /// then fits k to that flow and DP.
        /// </summary>
        public static double CalcKcoeff(int Pt, double Dt, double Twm, double DP)
        {
            return CalcKcoeff(CalcQx(Pt, Dt, Twm), DP);
        }

        /// <summary>
        /// The water temperature is shifted by half the step toward the other end of the exchanger.
        /// Evaporator outlet 7 with step 5 gives 9.5. Condenser outlet 45 with step 5 gives 42.5.
        /// When isOutletWater is false, the sign of the shift reverses.
        /// </summary>
        public static double AverageWaterTemperature(double waterTemperature, double waterStep, ExchangersAs exchangerMode, bool isOutletWater = true)
        {
            double avgTemperature = 0.0;
            double halfStep = waterStep / 2.0;
            if (exchangerMode == ExchangersAs.Evaporator)
                avgTemperature = isOutletWater ? waterTemperature + halfStep : waterTemperature - halfStep;
            else
                avgTemperature = isOutletWater ? waterTemperature - halfStep : waterTemperature + halfStep;
            return avgTemperature;
        }

        /// <summary>
        /// Evaluates a seventh-degree polynomial in Pt_mech / Pt_free. HighPerformanceFan selects
        /// the first coefficient set.
        /// </summary>
        public static double CalcFreeCoolingVBlock(int Pt_mech, int Pt_free, bool HighPerformanceFan)
        {
            double[] coeffs;
            if (HighPerformanceFan)
                coeffs = new double[] { 1.20041305823326E-06, 0.373066739691291, -2.40524629970766, 16.7171914129255, -62.2606704033289, 122.135475519919, -110.254211014926, 36.6944714884635 };
            else
                coeffs = new double[] { 3.00321275922616E-06, 0.445958511000717, -1.54142454440066, 7.22599948881673, -10.4089174254777, 7.23998706638739, -2.06230117440358, 0.100699684030885 };
            // Both values are cast to double, so the division is not integer division. A Pt_free
            // of 0 gives infinity or NaN, and that passes straight into the polynomial.
            double ratio = (double)Pt_mech / (double)Pt_free;
            double result = 0.0;
            for (int i = coeffs.Length - 1; i >= 0; i--)
                result += coeffs[i] * Math.Pow(ratio, i);
            return result;
        }

        /// <summary>
        /// Piecewise-linear lookup; V must be ascending and z at least as long as V. Inputs outside
        /// the range are clamped to the end values. Example: V {0,10,20}, z {0,100,400}, Xv 15
        /// stops at index 2 and gives 100 + 300 × 5/10 = 250.
        /// </summary>
        public static double InterpolazioneLineare(double[] V, double[] z, double Xv)
        {
            int index = 0;
            int last = V.Length - 1;
            if (Xv <= V[0]) return z[0];
            if (Xv >= V[last]) return z[last];
            // Finds the first breakpoint at or above Xv, so that Xv lies between V[index-1] and
            // V[index].
            for (index = 1; index <= last; index++)
            {
                if (Xv <= V[index]) break;
            }
            return z[index - 1] + (z[index] - z[index - 1]) * (Xv - V[index - 1]) / (V[index] - V[index - 1]);
        }

        /// <summary>
        /// Extends the end segment of the table linearly. Example: V {0,10,20}, z {0,100,400}. Xv
        /// 30 uses the last two points: 100 + (20/10) × 300 = 700. Xv −5 uses the first two points:
        /// 100 + 1.5 × (−100) = −50.
        /// </summary>
        public static double EstrapolazioneLineare(double[] V, double[] z, double Xv)
        {
            if (V.Length < 2 || z.Length < 2)
            {
                if (Xv < V[0]) return V[0];
                return V[V.Length - 1];
            }
            int last = V.Length - 1;
            // Beyond the V[0] end of the table (below it when V ascends, above it when V descends)
            // the line through the first two points is used. Otherwise the line through the last
            // two points is used.
            if ((Xv - V[0]) * (V[last] - V[0]) < 0)
                return z[1] + (Xv - V[1]) / (V[0] - V[1]) * (z[0] - z[1]);
            return z[last - 1] + (Xv - V[last - 1]) / (V[last] - V[last - 1]) * (z[last] - z[last - 1]);
        }

        /// <summary>
        /// Pairs a name with one or more slice values and an envelope index. The GearNames members
        /// give the positions inside Slicers.
        /// </summary>
        public class ThermostaticValve
        {
            /// <summary>Indexes in Slicers of the temperatures where a valve opens and closes.</summary>
            public enum GearNames { Open, Close }

            public string Name;

            public double[] Slicers;

            public int EnvelopeIndex;

            /// <summary>
            /// Single-value constructor; wraps the slice in a one-element array so Slicers is never
            /// a scalar.
            /// </summary>
            public ThermostaticValve(string name, double slice, int envelopeIndex) : this(name, new double[] { slice }, envelopeIndex) { }
            public ThermostaticValve(string name, double[] slicers, int envelopeIndex)
            {
                this.Name = name;
                this.Slicers = slicers;
                this.EnvelopeIndex = envelopeIndex;
            }
        }

        /// <summary>
        /// Collection of valves that adds lookup by name.
        /// </summary>
        public class ThermostaticValveCollection : System.Collections.ObjectModel.Collection<ThermostaticValve>
        {
            /// <summary>
            /// Linear scan with ordinal, case-sensitive string equality. If names repeat, the first
            /// match wins. Returns null when no valve has that name.
            /// </summary>
            public ThermostaticValve Find(string name)
            {
                ThermostaticValve tValve = null;
                foreach (var item in this.Items)
                {
                    if (item.Name == name)
                    {
                        tValve = item;
                        break;
                    }
                }
                return tValve;
            }
        }

        /// <summary>
        /// Calcolo dei paramentri per il Conto Termico per le pompe di calore ai sensi del DM 16/02/2016 
        /// </summary>
        public class SimulazioneContoTermico20
        {

            /// <summary>
            /// The trailing aliases share the numeric values of the four base members, so
            /// AirAir_VRF, Inverter and AirToAir_Split are equal and interchangeable in comparisons
            /// and switch statements.
            /// </summary>
            public enum HeatPumpTypes
            {
                AirToWater = 0,
                WaterToWater = 1,
                AirToAir = 2,
                AirToAir_Split = 3,
                AirWater = AirToWater, WaterWater = WaterToWater, AirAir = AirToAir, Inverter = AirToAir_Split, AirAir_VRF = AirToAir_Split
            }


            public int IdProvincia;
            public int IdComune;
            public double Pn;
            public double COP;

            public HeatPumpTypes UnitType;
            public string ZonaClimatica;

            public double Quf;
            public double Qu;
            public double Ei;
            public double Ci;

            public double IaTot;

            public int Years;
            public double Itot;
        }


        /// <summary>
        /// Calcolo dei parametri per il Conto Termico 2.0 ai sensi del DNP 07/11/2023 per le pompe di calore elettriche reversibili condensate ad aria
        /// </summary>
        public class SimulazioneContoTermico30
        {
            /// <summary>
            /// The same four numeric values as in the other simulation class, with their own alias
            /// set. The two enums are distinct types, so values need an explicit cast to move
            /// between them.
            /// </summary>
            public enum HeatPumpTypes
            {
                AirToWater = 0,
                WaterToWater = 1,
                AirToAir = 2,
                AirToAir_Split = 3,
                AW = AirToWater, WW = WaterToWater, AA = AirToAir, AC = AirToAir_Split, AirToAirMulti = AirToAir_Split
            }




            public int IdProvincia;
            public int IdComune;
            public double Prated;
            public double SCOP;
            public double ETAS;
            
            public double SCOP_min;
            public double ETAS_min;

            public HeatPumpTypes UnitType;
            public string ZonaClimatica;

            public double Quf;
            public double Qu;
            public double Ei;
            public double Ci;

            public double kp;
            public double IaTot;

            public int Years;
            public double Itot;
        }

        /// <summary>
        /// Envelope della macchina
        /// </summary>
        public partial class Envelope
        {
            /// <summary>
            /// Vertex storage shared by every member. Points, Parse, MergeWith and the split
            /// methods may replace or extend it.
            /// </summary>
            private List<PointF> _list;
            /// <summary>
            /// Decimal places used when rounding parsed, queried and bounding coordinates.
            /// SplitFrom rounds its output to 3 instead.
            /// </summary>
            public const int DECIMAL_DEPTH = 5;

            public List<PointF> Points
            {
                get
                {
                    // Reading Points mutates the list. With more than two vertices it appends the
                    // first vertex when the ring is open. With two or fewer it clears the list, so
                    // a short envelope is lost simply by reading this property.
                    if (_list.Count > 2)
                    {
                        if (_list[_list.Count - 1] != _list[0])
                            _list.Add(_list[0]);
                    }
                    else
                        _list.Clear();
                    return _list;
                }
            }

            private EnvelopeType _type;
            public EnvelopeType Type
            {
                get
                {
                    return _type;
                }
                // Palette and tag defaults are only filled when still empty. The constructor
                // writes _type directly, so these defaults apply only when Type is assigned
                // through this property.
                set
                {
                    _type = value;
                    if (_fillColor == Color.Empty) _fillColor = _colors[(int)value];
                    if (string.IsNullOrEmpty(_tag) && value != EnvelopeType.Standard) _tag = "dcp";
                }
            }

            private string _tag;
            public string Tag
            {
                get { return _tag; }
                set { _tag = value; }
            }

            public string LocalizationTag { get; set; }

            private string _text;
            public string Description
            {
                get { return _text; }
                set { _text = value; }
            }

            public string Rules { get; set; }

            public int OrderBy { get; set; }

            private double _step;
            public double Step
            {
                get { return _step; }
                set { _step = value; }
            }

            private bool _hide;
            public bool Hide
            {
                get { return _hide; }
                set { _hide = value; }
            }

            private bool _fill;
            public bool Fill
            {
                get { return _fill; }
                set
                {
                    // When filling is off, the fill colour is forced to the border colour.
                    // BorderColor and the Set* setters re-run this setter to keep the two in step.
                    _fill = value;
                    if (!value)
                        _fillColor = _borderColor;
                }
            }

            private int _borderWidth;
            public int BorderWidth
            {
                get { return _borderWidth; }
                set { _borderWidth = value; }
            }

            private int _markerSize;
            public int MarkerSize
            {
                get { return _markerSize; }
                set { _markerSize = value; }
            }


            private Color _borderColor;
            private Color _fillColor;
            public Color FillColor
            {
                get { return _fillColor; }
                set { _fillColor = value; }
            }

            public EnvelopeColor SetFillColor
            {

                set
                {
                    // Sets both colours from the palette, then re-applies Fill so an unfilled
                    // envelope keeps its fill equal to its border.
                    _fillColor = _colors[(int)value];
                    _borderColor = _colors[(int)value];
                    this.Fill = _fill;
                }
            }

            public Color BorderColor
            {
                get { return _borderColor; }
                set
                {
                    // Re-applying Fill makes an unfilled envelope follow its new border colour. A
                    // FillColor assigned afterwards still overrides it.
                    _borderColor = value;
                    this.Fill = _fill;
                }
            }

            public EnvelopeColor SetBorderColor
            {
                set
                {
                    _borderColor = _colors[(int)value];
                    this.Fill = _fill;
                }
            }

            private DashStyleType _dashType;
            public DashStyleType BorderDashStyle
            {
                get { return _dashType; }
                set { _dashType = value; }
            }

            private MarkerStyle _markerStyle;
            public MarkerStyle MarkerStyle
            {
                get { return _markerStyle; }
                set { _markerStyle = value; }
            }

            public Envelope() : this(EnvelopeType.Standard, string.Empty, string.Empty) { }
            public Envelope(EnvelopeType type, string tag, string description)
            {
                // Defaults: filled, solid border of width 3, marker size 10, no marker, empty
                // colours. The empty colours let the Type setter supply a palette colour later.
                this.Rules = string.Empty;
                _list = new List<PointF>();
                _tag = tag;
                _text = description;
                _step = 0.0;
                _hide = false;
                _fill = true;
                _borderWidth = 3;
                _markerSize = 10;
                _borderColor = Color.Empty;
                _fillColor = Color.Empty;
                _type = type;
                _dashType = DashStyleType.Solid;
                _markerStyle = MarkerStyle.None;
            }

            /// <summary>
            /// Add a point in the actual envelope
            /// </summary>
            /// <param name="point">The Point</param>
            public void Add(PointF point)
            {
                // Adding does not close the ring; closing happens on the next read of Points or in
                // Parse.
                _list.Add(point);
            }

            /// <summary>
            /// Add a point in the actual envelope
            /// </summary>
            /// <param name="x">The x coordinate</param>
            /// <param name="y">The y coordinate</param>
            public void Add(float x, float y)
            {
                this._list.Add(new PointF(x, y));
            }


            /// <summary>
            /// Aggiunge un array di punti nella envelope attuale
            /// </summary>
            /// <param name="array">Array di punti da aggiungere</param>
            public void AddRange(PointF[] array)
            {
                this._list.AddRange(array);
            }


            /// <summary>
            /// Ritorna il codice della racchiesto color di sistema 
            /// </summary>
            /// <param name="color"></param>
            /// <returns></returns>
            public static Color GetSystemColor(EnvelopeColor color)
            {
                return Envelope._colors[(int)color];
            }

            /// <summary>
            /// Restituisce true se la point è contenuta nella envelope attuale
            /// </summary>
            /// <param name="point">the PointF</param>
            /// <returns></returns>
            public bool Contains(PointF point)
            {
                // Tests the raw list, open or closed, against the point rounded to DECIMAL_DEPTH.
                // Fewer than three vertices always gives false.
                return this.isInside(_list.ToArray(), new PointF((float)Math.Round(point.X, DECIMAL_DEPTH), (float)Math.Round(point.Y, DECIMAL_DEPTH)));
            }

            /// <summary>
            /// Effettua il merging di tue envelope e restituisce true in caso abbia successo
            /// </summary>
            /// <param name="envelope">The second envelope</param>
            /// <returns>true se ue poligoni si intersecano</returns>
            public bool MergeWith(Envelope envelope)
            {
                List<PointF>[] polygons = new List<PointF>[]
                {new List<PointF>(),new List<PointF>()};
                // Reading Points here closes, or clears, both lists as a side effect, even when
                // the merge then fails.
                if (this.Points.Count == 0 || envelope.Points.Count == 0)  return false;
                polygons[0] = this.Points;
                polygons[1] = envelope.Points;
                List<PointF> newEnvelope = this.FindPolygonUnion(polygons);
                if (newEnvelope.Count == 0) return false;
                // The list is replaced only on success. A failed union returns false and leaves
                // the (possibly just closed) list in place.
                _list = newEnvelope;
                return true;
            }


            /// <summary>
            /// Ritorna il valore minimo di x dell'envelope attuale
            /// </summary>
            /// <returns></returns>
            public double MinX()
            {
                // On an empty list the initial float.MaxValue is returned, so callers must check
                // Points.Count before trusting the bounds. MaxX, MinY and MaxY behave the same
                // way, with float.MinValue for the maxima.
                float minValue = float.MaxValue;
                foreach (PointF point in _list)
                    minValue = Math.Min(minValue, point.X);
                return Math.Round(minValue, DECIMAL_DEPTH);
            }

            /// <summary>
            /// Ritorna il valore massimo di x dell'envelope attuale
            /// </summary>
            /// <returns></returns>
            public double MaxX()
            {
                float maxValue = float.MinValue;
                foreach (PointF point in _list)
                    maxValue = Math.Max(maxValue, point.X);
                return Math.Round(maxValue, DECIMAL_DEPTH);
            }

            /// <summary>
            /// Ritorna il valore minimo di y dell'envelope attuale
            /// </summary>
            /// <returns></returns>
            public double MinY()
            {
                float minValue = float.MaxValue;
                foreach (PointF point in _list)
                    minValue = Math.Min(minValue, point.Y);
                return Math.Round(minValue, DECIMAL_DEPTH);
            }

            /// <summary>
            /// Ritorna il valore massimo di y dell'envelope attuale
            /// </summary>
            /// <returns></returns>
            public double MaxY()
            {
                float maxValue = float.MinValue;
                foreach (PointF point in _list)
                    maxValue = Math.Max(maxValue, point.Y);
                return Math.Round(maxValue, DECIMAL_DEPTH);
            }

            /// <summary>
            /// Parse the string envelope in the current envelope
            /// </summary>
            /// <param name="envelope"></param>
            public void Parse(string envelope)
            {
                List<PointF> list = new List<PointF>();
                if (string.IsNullOrEmpty(envelope)) throw new Exception("Envelope is empty.");
                // Expected form is "x y, x y, x y" with invariant-culture numbers. Example: "0 10,
                // 5 20, 10 10" gives three vertices, and the ring is then closed with (0,10).
                string[] arr = envelope.Split(new char[] { ',' });
                if (arr.Length < 3) throw new Exception("Too few points parsing the envelope.");
                foreach (string str in arr)
                {
                    string[] coords = str.Trim().Split(new char[] { ' ' });
                    // The tokens are split on single spaces after trimming, so two spaces between
                    // x and y produce an empty token and throw here.
                    if (coords.Length != 2) throw new Exception("A envelope point must have two coordinates.");
                    if (float.TryParse(coords[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float x) &&
                        float.TryParse(coords[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
                    {
                        list.Add(new PointF((float)Math.Round(x, DECIMAL_DEPTH), (float)Math.Round(y, DECIMAL_DEPTH)));
                    }
                    else
                        throw new Exception("Error parsing the coordinates of a envelope point.");
                }
                // The current list is replaced only after every point has parsed; any exception
                // leaves the envelope unchanged.
                this._list = new List<PointF>(list);
                if (_list.Count > 2)
                {
                    if (_list[_list.Count - 1] != _list[0])
                        _list.Add(_list[0]);
                }
                else
                    _list.Clear();
            }

            /// <summary>
            /// Effettua un taglio sull'envelope attuale rendendo completa quella index passata. Gli indici iniziano a partire da 0.
            /// Usato per ottenere le envelope temporanee dove sono presenti dei files di limiti
            /// 
            /// </summary>
            /// <param name="xValue">Il valore x da cui effettuare il taglio</param>
            /// <param name="keepIndex">Indice dell'envelope tagliata da mantenere</param>
            public void SplitFromXvalue(double xValue, int keepIndex)
            {
                this.SplitFromXvalue(new double[] { xValue }, keepIndex);
            }

            /// <summary>
            /// Effettua un taglio sull'envelope attuale rendendo completa quella index passata. Gli indici iniziano a partire da 0.
            /// Usato per ottenere le envelope temporanee dove sono presenti dei files di limiti
            /// 
            /// </summary>
            /// <param name="xValues">I valori x da cui effettuare il taglio</param>
            /// <param name="keepIndex">Indice dell'envelope tagliata da mantenere</param>
            public void SplitFromXvalue(double[] xValues, int keepIndex)
            {
                // One Cutter per value, built with its single-value constructor.
                List<Cutter> cutters = new List<Cutter>();
                foreach (double xVal in xValues)
                {
                    cutters.Add(new Cutter(xVal));
                }

                List<List<PointF>> envs;
                envs = this.SplitFrom(cutters.ToArray());
                // An out-of-range keepIndex keeps the current vertices. When SplitFrom falls back
                // to the whole polygon, index 0 keeps that unchanged copy.
                if (keepIndex >= 0 && keepIndex < envs.Count) _list = new List<PointF>(envs[keepIndex]);
            }


            /// <summary>
            /// Effettua un taglio sull'envelope attuale rendendo completa quella index passata. Gli indici iniziano a partire da 0.
            /// Usato per ottenere le envelope temporanee dove sono presenti dei files di limiti
            /// 
            /// </summary>
            /// <param name="yValue">Il valore y da cui effettuare il taglio</param>
            /// <param name="keepIndex">Indice dell'envelope tagliata da mantenere</param>
            public void SplitFromYvalue(double yValue, int keepIndex)
            {
                this.SplitFromYvalue(new double[] { yValue }, keepIndex);
            }

            /// <summary>
            /// Effettua un taglio sull'envelope attuale rendendo completa quella index passata. Gli indici iniziano a partire da 0.
            /// Usato per ottenere le envelope temporanee dove sono presenti dei files di limiti
            /// 
            /// </summary>
            /// <param name="yValues">I valori y da cui effettuare il taglio</param>
            /// <param name="keepIndex">Indice dell'envelope tagliata da mantenere</param>
            public void SplitFromYvalue(double[] yValues, int keepIndex)
            {
                List<Cutter> cutters = new List<Cutter>();
                foreach (double yVal in yValues)
                {
                    // Horizontal cutter segments span only x from −100 to +100. Envelope edges
                    // outside that x range are never cut.
                    cutters.Add(new Cutter() { X1 = -100F, Y1 = (float)yVal, X2 = +100F, Y2 = (float)yVal });
                }

                List<List<PointF>> envs;
                envs = this.SplitFrom(cutters.ToArray());
                if (keepIndex >= 0 && keepIndex < envs.Count) _list = new List<PointF>(envs[keepIndex]);
            }


            /// <summary>
            /// Effettua un taglio lungo le rette definite dai cutters e ritorna l'envelope spezzettata. Ritorna una collection di liste di PointF
            /// </summary>
            /// <returns></returns>
            public List<List<PointF>> SplitFrom(Cutter[] cutters)
            {
                // Working copy of the closed ring; crossing points are inserted here while _list
                // stays as the reference for edge walking.
                List<PointF> src = new List<PointF>(this.Points);
                List<PointF>[] envs;
                var bPoints = new List<PointF>();
                int envIndex1 = 0;
                int offset = 0;
                bool fromOpen = true;
                float x1 = src[0].X;
                float x2 = src[0].X; float y1; float y2;
                y1 = y2 = src[0].Y;
                for (int i = 1; i < src.Count; ++i)
                {
                    var pnt = src[i];
                    x1 = Math.Min(pnt.X, x1);
                    x2 = Math.Max(pnt.X, x2);
                    y1 = Math.Min(pnt.Y, y1);
                    y2 = Math.Max(pnt.Y, y2);
                }
                // With null cutters, the unsplit polygon is the single result.
                if (cutters == null) return new List<List<PointF>>() { _list };

                for (int j = 0; j < cutters.Length; j++)
                {
                    if (cutters[j].IsToxic())
                        return new List<List<PointF>>() { _list };

                    // A vertical cutter lying on the left or right bounding x would only touch the
                    // outline, so it is skipped.
                    if (cutters[j].X1 == cutters[j].X2 && (cutters[j].X1 == x1 || cutters[j].X1 == x2))
                        continue;

                    // Each edge of _list, including the wrap from the last vertex to the first, is
                    // tested against the current cutter segment.
                    for (int i = 0; i < this._list.Count; ++i)
                    {
                        x2 = Math.Max(this._list[i].X, x2);
                        int sx, ex;
                        sx = i;
                        ex = i + 1;
                        if (sx == this._list.Count - 1) ex = 0;
                        PointF p1 = this._list[sx];
                        PointF p2 = this._list[ex];

                        this.FindIntersection(p1, p2, new PointF(cutters[j].X1, cutters[j].Y1), new PointF(cutters[j].X2, cutters[j].Y2), out _, out bool segments_intersection, out var closeP, out _, out _, out _, out _);
                        if (segments_intersection)
                        {
                            bPoints.Add(closeP);

                            // When the crossing shares its X with the edge's end vertex, the
                            // crossing is recorded but not inserted, and the next edge is skipped.
                            if (this._list[ex].X == closeP.X)
                            {
                                i++;
                                continue;
                            }
                            // The insert position is shifted by the crossings already added to src
                            // (src.Count − _list.Count) and reduced by offset, which grows by one
                            // per finished cutter.
                            src.Insert(i + 1 + (src.Count - this._list.Count) - offset, closeP);
                        }
                    }
                    offset++;
                }

                // An odd number of crossings cannot be paired into cuts, so the whole polygon is
                // returned unsplit.
                if (bPoints.Count % 2 != 0)
                    return new List<List<PointF>>() { _list };

                // k crossing pairs yield k + 1 pieces.
                envs = new List<PointF>[bPoints.Count / 2 + 1];
                for (int i = 0; i < envs.Length; i++)
                    envs[i] = new List<PointF>();

                // Walks src once, filing points into pieces. Each crossing ends the current piece
                // and also starts the next. With two crossings, the points before the first go to
                // piece 0. Later points go to piece 1 until the walk passes the max-x vertex,
                // after which the next crossing steps back to piece 0.
                for (int i = 0; i < src.Count; ++i)
                {
                    // Once the rightmost x is reached the walk is returning along the other side,
                    // so crossings now step the piece index down instead of up.
                    if (src[i].X == x2)
                        fromOpen = false;

                    if (bPoints.Contains(src[i]))
                    {
                        envs[envIndex1].Add(src[i]);
                        if (fromOpen)
                            envIndex1++;
                        else
                            envIndex1--;
                        envs[envIndex1].Add(src[i]);
                    }
                    else
                    {
                        envs[envIndex1].Add(src[i]);
                    }
                }
                // Output coordinates are rounded to 3 decimals, coarser than DECIMAL_DEPTH.
                for (int k = 0; k < envs.Length; k++)
                    for (int p = 0; p < envs[k].Count; p++)
                        envs[k][p] = new PointF((float)Math.Round(envs[k][p].X, 3), (float)Math.Round(envs[k][p].Y, 3));
                return new List<List<PointF>>(envs);
            }

            /// <summary>
            /// True when q lies inside the closed bounding box of p and r. Callers use it only
            /// after establishing collinearity, so that box test amounts to being on the segment.
            /// </summary>
            private bool onSegment(PointF p, PointF q, PointF r)
            {
                if (q.X <= Math.Max(p.X, r.X) && q.X >= Math.Min(p.X, r.X) &&
                    q.Y <= Math.Max(p.Y, r.Y) && q.Y >= Math.Min(p.Y, r.Y))
                    return true;

                return false;
            }

            private int orientation(PointF p, PointF q, PointF r)
            {
                // The cross product is truncated to int, so magnitudes below 1 count as collinear
                // (0). 1 and 2 are the two opposite turn directions.
                int val = (int)((q.Y - p.Y) * (r.X - q.X) - (q.X - p.X) * (r.Y - q.Y));
                if (val == 0) return 0;
                return (val > 0) ? 1 : 2;
            }

            private bool doIntersect(PointF p1, PointF q1, PointF p2, PointF q2)
            {
                int o1 = orientation(p1, q1, p2);
                int o2 = orientation(p1, q1, q2);
                int o3 = orientation(p2, q2, p1);
                int o4 = orientation(p2, q2, q1);

                // The general case: each segment's endpoints fall on opposite sides of the other
                // segment.
                if (o1 != o2 && o3 != o4)
                    return true;


                // Collinear special cases: an endpoint lying on the other segment counts as an
                // intersection.
                if (o1 == 0 && onSegment(p1, p2, q1)) return true;
                if (o2 == 0 && onSegment(p1, q2, q1)) return true;
                if (o3 == 0 && onSegment(p2, p1, q2)) return true;
                if (o4 == 0 && onSegment(p2, q1, q2)) return true;
                return false;
            }

            /// <summary>
            /// Ray casting: counts edge crossings of a horizontal ray from p to x = 10000. An odd
            /// count means inside.
            /// </summary>
            private bool isInside(PointF[] polygon, PointF p)
            {
                if (polygon.Length < 3)
                    return false;

                float miny = polygon[0].Y;
                float maxy = polygon[0].Y;
                foreach (var p_ in polygon)
                {
                    miny = miny < p_.Y ? miny : p_.Y;
                    maxy = maxy > p_.Y ? maxy : p_.Y;
                }

                // p is a copy, so this nudge only affects the test. Moving p off a vertex height
                // reduces double counting where the ray would pass exactly through a vertex.
                if (p.Y == miny) p.Y += 0.0005f;
                else if (p.Y > miny && p.Y <= maxy) p.Y -= 0.0005f;

                // Points at or beyond x = 10000 produce no ray length and are never reported
                // inside.
                PointF extreme = new PointF(10000, p.Y);

                int count = 0, i = 0;
                do
                {
                    int next = (i + 1) % polygon.Length;
                    if (doIntersect(polygon[i], polygon[next], p, extreme))
                    {
                        // A point collinear with a crossed edge is decided by whether it lies on
                        // that edge, so boundary points count as inside.
                        if (orientation(polygon[i], p, polygon[next]) == 0)
                            return onSegment(polygon[i], p, polygon[next]);

                        count++;
                    }
                    i = next;
                } while (i != 0);

                return (count % 2 == 1);
            }

            /// <summary>
            /// Traces the outer boundary of two rings. It starts at the leftmost vertex (ties go to
            /// the larger Y) and follows edges of the current polygon. At the nearest crossing with
            /// the other polygon it switches over and continues along the crossed edge. Returns an
            /// empty list if the walk does not close within 1000 steps.
            /// </summary>
            private List<PointF> FindPolygonUnion(List<PointF>[] polygons)
            {
                int polygon_index = 0;
                int point_index = 0;
                int iterations = 0;
                PointF p1 = polygons[polygon_index][point_index];

                for (int poly = 0; poly < 2; poly++)
                    for (int pt = 0; pt < polygons[poly].Count; pt++)
                    {
                        PointF pt2 = polygons[poly][pt];
                        if (pt2.X < p1.X || (pt2.X == p1.X && pt2.Y > p1.Y))
                        {
                            polygon_index = poly;
                            point_index = pt;
                            p1 = polygons[polygon_index][point_index];
                        }
                    }

                var results = new List<PointF>();
                PointF start_point = p1;
                results.Add(start_point);
                // Each pass advances one edge. The walk ends when the next vertex of the current
                // polygon is the start point.
                while (true)
                {
                    int pt1 = (point_index + 1) % polygons[polygon_index].Count;
                    PointF p2 = polygons[polygon_index][pt1];

                    if (p2 == start_point)
                        break;

                    if (iterations++ > 999)
                        return new List<PointF>();

                    int polygon1 = (polygon_index + 1) % 2;
                    PointF close_point = new PointF(0, 0);
                    int close_pt0 = -1;
                    // 2 works as a "none found" marker because an intersection's t1 is always
                    // within 0..1.
                    float smallest = 2;
                    for (int pt0 = 0; pt0 < polygons[polygon1].Count; pt0++)
                    {
                        int pt1o = (pt0 + 1) % polygons[polygon1].Count;
                        // See if this line segment intersects.
                        this.FindIntersection(p1, p2, polygons[polygon1][pt0], polygons[polygon1][pt1o],
                            out _, out bool seg_inter, out PointF intersection,
                            out _, out _,
                            out float t1, out _);
                        // t1 above 0.001 ignores the crossing at the current position. That
                        // crossing would otherwise be found again right after switching polygons.
                        if (seg_inter && t1 > 0.001 && t1 < smallest && t1 < smallest)
                        {
                            smallest = t1;
                            close_pt0 = pt0;
                            close_point = intersection;
                        }
                    }

                    if (smallest < 2)
                    {
                        results.Add(close_point);
                        polygon_index = (polygon_index + 1) % 2;
                        p1 = close_point;
                        // Continuing from the crossed edge's first vertex makes the next pass use
                        // that edge's far end as its target.
                        point_index = close_pt0;
                    }
                    else
                    {
                        p1 = p2;
                        point_index = pt1;
                        // Consecutive duplicates are dropped, so reaching a vertex just after
                        // switching does not repeat it.
                        if (p1 != results.Last())
                            results.Add(p1);
                    }
                }

                // The result is returned as a closed ring, last point equal to the first, like
                // Points.
                if (results.Count > 0 && results.Last() != start_point)
                    results.Add(start_point);

                return results;
            }

            /// <summary>
            /// Parametric intersection of line p1→p2 with line p3→p4. t1 and t2 are positions along
            /// each segment (0 at start, 1 at end). Example: (0,0)→(10,0) against (5,−5)→(5,5)
            /// gives t1 = 0.5, t2 = 0.5 and intersection (5,0).
            /// </summary>
            private void FindIntersection(PointF p1, PointF p2, PointF p3, PointF p4,
                out bool lines_intersect, out bool segments_intersect,
                out PointF intersection,
                out PointF close_p1, out PointF close_p2, out float t1, out float t2)
            {
                float dx12 = p2.X - p1.X;
                float dy12 = p2.Y - p1.Y;
                float dx34 = p4.X - p3.X;
                float dy34 = p4.Y - p3.Y;

                // A zero denominator means the lines are parallel, which makes t1 infinite below.
                float denominator = dy12 * dx34 - dx12 * dy34;

                t1 = ((p1.X - p3.X) * dy34 + (p3.Y - p1.Y) * dx34) / denominator;
                if (float.IsInfinity(t1))
                {
                    lines_intersect = false;
                    segments_intersect = false;
                    intersection = new PointF(float.NaN, float.NaN);
                    close_p1 = new PointF(float.NaN, float.NaN);
                    close_p2 = new PointF(float.NaN, float.NaN);
                    t2 = float.PositiveInfinity;
                    return;
                }
                lines_intersect = true;

                t2 = ((p3.X - p1.X) * dy12 + (p1.Y - p3.Y) * dx12) / -denominator;

                // intersection uses the unclamped t1, so it is the point where the lines meet even
                // when the segments do not.
                intersection = new PointF(p1.X + dx12 * t1, p1.Y + dy12 * t1);
                // The segments meet only when both parameters lie in 0..1 inclusive. Touching at
                // an endpoint counts.
                segments_intersect = ((t1 >= 0) && (t1 <= 1) &&
                    (t2 >= 0) && (t2 <= 1));

                    
                // Find the closest points on the segments.
                if (t1 < 0) t1 = 0;
                else if (t1 > 1) t1 = 1;

                if (t2 < 0) t2 = 0;
                else if (t2 > 1) t2 = 1;

                // t1 and t2 were clamped just above, so the out values are the clamped parameters
                // and these points are the nearest points on each segment.
                close_p1 = new PointF(p1.X + dx12 * t1, p1.Y + dy12 * t1);
                close_p2 = new PointF(p3.X + dx34 * t2, p3.Y + dy34 * t2);

            }
        }
    }
}
