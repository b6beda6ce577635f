/*
 * Corrects chiller and water-circuit values for glycol mixtures: it works out the minimum glycol
 * percentage from an air or water temperature, and multiplying coefficients for water flow,
 * capacity, absorbed power and pressure drop. Every calculation first loads a coefficient set into
 * the static poly array, chosen by glycol type, operating mode and sometimes water temperature. It
 * then evaluates that set with one of the two polyCalc overloads. Because poly is static and
 * shared by every instance and by the static methods, the set-then-evaluate pair must run back to
 * back. The instance coefficients return 1 when GlycolPercentage is 0, so plain water leaves
 * values unchanged.
 */
using System;

namespace Aldenex.ChillerSelector
{
    public class glycolData
    {
        /// <summary>
        /// Bounds enforced by the GlycolPercentage setter; stored percentages always stay within
        /// 0..55.
        /// </summary>
        public const int GLYCOL_VALUE_MIN = 0;
        public const int GLYCOL_VALUE_MAX = 55;

        /// <summary>
        /// Defaults to Ethylene, the enum's zero value, until Glycol is set.
        /// </summary>
        private GlycolType usedGlycol;
        private int glycolQuantity;

        /// <summary>Returns or sets the used glycol.</summary>
        public GlycolType Glycol
        {
            get { return usedGlycol; }
            set { usedGlycol = value; }
        }
        /// <summary>Returns or sets the percentage of glycol.</summary>
        public int GlycolPercentage
        {
            get { return glycolQuantity; }
            set
            {
                // Out-of-range input is clamped rather than rejected, e.g. 60 is stored as 55 and
                // -5 as 0.
                if (value < GLYCOL_VALUE_MIN) value = GLYCOL_VALUE_MIN;
                else if (value > GLYCOL_VALUE_MAX) value = GLYCOL_VALUE_MAX;
                glycolQuantity = value;
            }
        }
        /// <summary>
        /// Write-only: any mode other than Cooling clears coolingMode. This makes
        /// GetCapacityCoefficient return 1 and makes SetPolyByPower pick the non-cooling cubic
        /// sets. Until it is set, cooling is assumed.
        /// </summary>
        public Calculator.OperatingMode OperatingMode { set { coolingMode = value == Calculator.OperatingMode.Cooling; } }

        #region Polynomial for parameters calculation
        // Polinomials are saved in ascending order.
        private bool coolingMode = true;
        /// <summary>
        /// Shared by all instances and overwritten by every SetPoly method and by the inline sets
        /// in GetFlowCoefficient and GetDropsCoefficient. Its length must suit the overload used:
        /// the one-variable polyCalc uses the whole array, while the two-variable one reads exactly
        /// ten entries.
        /// </summary>
        private static double[] poly;
        #endregion

        /// <summary>
        /// Cubic in air temperature; static because it depends only on the glycol type passed in,
        /// not on instance state.
        /// </summary>
        private static void SetPolyByAirTemperature(GlycolType glycol_type)
        {
            if (glycol_type == GlycolType.Ethylene)
            {
                poly = new double[] { 10.853893, -1.9670202, -0.03460373, -0.00032665113 };
            }
            else
            {
                poly = new double[] { 11.966946, -2.2425758, -0.044135198, -0.000397669 };
            }
        }

        /// <summary>
        /// Quadratic in water temperature, used only at 4 degrees and below.
        /// </summary>
        private static void SetPolyByWaterTemperature(GlycolType glycol_type)
        {
            if (glycol_type == GlycolType.Ethylene)
            {
                poly = new double[] { 17.191332, -1.686665, -0.025898118 };
            }
            else
            {
                poly = new double[] { 19.75626, -2.1691479, -0.062104056 };
            }
        }

        /// <summary>
        /// Polynomial in glycol percentage; for ethylene it is simply 1 - 0.001·x, so 30 % gives
        /// 0.97.
        /// </summary>
        private void SetPolyByCapacity()
        {
            if (usedGlycol == GlycolType.Ethylene)
            {
                poly = new double[] { 1d, -0.001 };
            }
            else
            {
                poly = new double[] { 1.0004191, -0.0014822105, -0.0000010796253 };
            }
        }

        /// <summary>
        /// In cooling mode both glycol types share the same linear polynomial, about 1 - 0.0004·x;
        /// in the other mode each type has its own cubic.
        /// </summary>
        private void SetPolyByPower()
        {
            if (usedGlycol == GlycolType.Ethylene)
            {
                if (coolingMode)
                {
                    poly = new double[] { 0.99999833, -0.0004000802 };
                }
                else
                {
                    poly = new double[] { 1.0000105, 0.0002054126, -0.0000015571038, 0.000000068810181 };
                }
            }
            else
            {
                if (coolingMode)
                {
                    poly = new double[] { 0.99999833, -0.0004000802 };
                }
                else
                {
                    poly = new double[] { 1.0000884, 0.0002861127, -0.0000051787729, 0.00000017119788 };
                }
            }
        }

        /// <summary>
        /// Ten coefficients for the bivariate cubic in polyCalc(x, y), with x the glycol percentage
        /// and y the water temperature.
        /// </summary>
        private void SetPolyByWaterFlow()
        {
            if (usedGlycol == GlycolType.Ethylene)
            {
                poly = new double[] { 1.02665459573896, 0.00192672753356419, -0.000480265986517135, 2.82470049693464E-05, -1.23471110531006E-05, 2.4429893307262E-06, 1.69147133461189E-07, -1.72338930286343E-07, 4.36263486715261E-08, -3.88675833228227E-09 };
            }
            else
            {
                poly = new double[] { 1.01710918857622, 0.000609788539901916, -0.000467542926267778, 3.13223063646026E-05, -6.49504669839198E-06, 2.3766474958824E-06, 2.46793073537817E-07, -1.75348961833712E-07, 3.69921052137604E-08, -1.67132456238802E-09 };
            }
        }

        /// <summary>
        /// A water temperature strictly above 20 selects the first set of each type; exactly 20 or
        /// below selects the second.
        /// </summary>
        private void SetPolyByPressureDrops(double WaterAverageTemperature)
        {
            if (usedGlycol == GlycolType.Ethylene)
            {
                if (WaterAverageTemperature > 20)
                {
                    poly = new double[] { 1.04041734234396, 0.0103513437247407, -0.0016864947776606, 0.000103669663832318, -0.000128809906062893, 4.375308508907E-05, 1.41607038019983E-06, -1.76384054414105E-06, 1.16674006554228E-06, -4.59669087888937E-07 };
                }
                else
                {
                    poly = new double[] { 1.03878333156103, 0.010522983305559, -0.00102548024782103, 6.11534923090057E-05, -4.80356263513316E-05, -7.15459712464958E-05, 2.9259207870445E-06, -6.89815023947588E-06, 7.86639998122872E-06, -1.26598393103486E-06 };
                }
            }
            else
            {
                if (WaterAverageTemperature > 20)
                {
                    poly = new double[] { 0.917910804335055, 0.0128303919772604, 0.00474242718006289, 0.000174639449888899, -0.000408466895404503, -6.13759734362499E-05, -1.73636697579659E-07, -4.46480611285533E-07, 3.40511723473343E-06, 1.24008456279324E-07 };
                }
                else
                {
                    poly = new double[] { 1.1400471508738, -0.00825565517762764, 0.00176037108427617, 0.000844291555643677, -0.000139798467916322, -0.000370338098247842, -4.9847166053224E-06, -1.47895834429328E-05, 2.12059071403799E-05, 2.39786086753009E-06 };
                }
            }
        }

        /// <summary>
        /// Sums poly[i]·x^i over the whole array, so the degree follows the array length; e.g. { 1,
        /// -0.001 } at x = 30 gives 1 - 0.03 = 0.97.
        /// </summary>
        private static double polyCalc(double valueX)
        {
            double result = 0d;
            for (int i = 0; i <= poly.GetUpperBound(0); i++)
            {
                result += poly[i] * Math.Pow(valueX, i);
            }
            return result;
        }

        private static double polyCalc(double valueX, double valueY)
        {
            // Full cubic in two variables with terms ordered 1, x, y, x², xy, y², x³, x²y, xy²,
            // y³; coefficients beyond index 9 are ignored.
            return poly[0] + poly[1] * valueX + poly[2] * valueY + poly[3] * Math.Pow(valueX, 2d) + poly[4] * valueX * valueY + poly[5] * Math.Pow(valueY, 2d) + poly[6] * Math.Pow(valueX, 3d) + poly[7] * Math.Pow(valueX, 2d) * valueY + poly[8] * valueX * Math.Pow(valueY, 2d) + poly[9] * Math.Pow(valueY, 3d);
        }

        public enum GlycolType
        {
            /// <summary>
            /// Only these two underlying values exist, and every alias below equals one of them, so
            /// comparisons elsewhere see just Ethylene or Propylene.
            /// </summary>
            Ethylene = 0,
            Propylene = 1,
            // the screens' names; water (no glycol) is the default type, read with 0 % glycol
            ETHYLENE = Ethylene, Ethylene_Glycol = Ethylene, EG_Ethylene = Ethylene, ETHYL_EG = Ethylene, EthilenicGlycol = Ethylene, Etilenico = Ethylene,
            None = Ethylene, NoGlycol = Ethylene, NO_GLYCOL = Ethylene, Water = Ethylene,
            PROPYLENE = Propylene, Propylene_Glycol = Propylene, PG = Propylene, PG_Propylene = Propylene, Propilene = Propylene, PropilenicGlycol = Propylene, Propilenico = Propylene, Monopropylene = Propylene, Glycol = Propylene
        }

        /// <summary>
        /// Gets the minimum percentage of glycol based on the outside air temperature.
        /// </summary>
        /// <param name="AirTemperature">Air temperature.</param>
        /// <param name="glycol_type">Glycol type.</param>
        /// <returns>Minimum glycol percentage.</returns>
        public static int GetMinimumGlycolByAir(double AirTemperature, GlycolType glycol_type)
        {
            // Example, ethylene at -10: 10.853893 + 19.670202 - 3.460373 + 0.326651 ≈ 27.39,
            // returned as 27.
            SetPolyByAirTemperature(glycol_type);
            double fValue = polyCalc(AirTemperature);
            // Negative results become 0; positive ones are truncated toward zero, not rounded.
            return (int)(fValue < 0 ? 0 : fValue);
        }

        /// <summary>
        /// Gets the minimum percentage of glycol based on the water temperature.
        /// </summary>
        /// <param name="WaterTemperature">Water temperature.</param>
        /// <param name="glycol_type">Glycol type.</param>
        /// <returns>Minimum glycol percentage.</returns>
        public static int GetMinimumGlycolByWater(double WaterTemperature, GlycolType glycol_type)
        {
            // Above 4 degrees no glycol is required and the polynomial is skipped; exactly 4 is
            // still evaluated. For ethylene that gives about 10.
            if (WaterTemperature > 4d)
            {
                return 0;
            }
            SetPolyByWaterTemperature(glycol_type);
            // Example, ethylene at -5: 17.191332 + 8.433325 - 0.647453 ≈ 24.98, truncated to 24.
            double fValue = polyCalc(WaterTemperature);
            return (int)(fValue < 0 ? 0 : fValue);
        }

        public double GetFlowCoefficient(double WaterAverageTemperature, bool isOutletTemperature = false)
        {
            // Zero glycol returns the neutral factor 1 and leaves poly untouched.
            if (glycolQuantity == 0)
            {
                return 1d;
            }

            // When isOutletTemperature is true, two ten-coefficient sets assigned here replace
            // those from SetPolyByWaterFlow; the 20-degree split used for pressure drops does not
            // apply to flow.
            if (isOutletTemperature)
            {
                if (usedGlycol == GlycolType.Ethylene)
                {
                    poly = new double[] { 0.997697330332995, -0.000398533618392175, 0.000132750546272775, 9.99087992655566E-05, 3.00468474641033E-06, 1.42069206704762E-06, -4.85452867907991E-07, -3.67802911539108E-07, 3.32285698359517E-10, 1.55599074551347E-09 };
                }
                else
                {
                    poly = new double[] { 0.984246040080982, 0.000924360049597174, 0.000327446798204267, 2.0620971446728E-05, -6.74048746923775E-06, 1.42478301258557E-06, 3.55772814007293E-07, -2.35900038411803E-07, 5.77080831177914E-08, -1.30296374561028E-08 };
                }
            }
            else
            {
                SetPolyByWaterFlow();
            }

            // x is the glycol percentage and y the supplied water temperature.
            return polyCalc(glycolQuantity, WaterAverageTemperature);
        }

        public double GetCapacityCoefficient()
        {
            // Outside cooling mode, or with no glycol, capacity is not corrected.
            if (coolingMode == false || glycolQuantity == 0)
                return 1d;

            SetPolyByCapacity();
            return polyCalc(glycolQuantity);
        }

        /// <summary>
        /// Unlike capacity, power is corrected in both modes; only the coefficient set changes with
        /// the mode.
        /// </summary>
        public double GetPowerCoefficient()
        {
            if (glycolQuantity == 0)
                return 1d;

            SetPolyByPower();
            return polyCalc(glycolQuantity);
        }

        public double GetDropsCoefficient(double WaterAverageTemperature, bool isOutletTemperature = false)
        {
            if (glycolQuantity == 0)
            {
                return 1d;
            }

            // Same structure as GetFlowCoefficient, except that both branches also split at 20
            // degrees; the final evaluation again uses glycol percentage as x and temperature as
            // y.
            if (isOutletTemperature)
            {
                if (usedGlycol == GlycolType.Ethylene)
                {
                    if (WaterAverageTemperature > 20)
                    {
                        poly = new double[] { 1.05555176552511, 0.00361337393055417, -0.00259631017387959, 0.000286180810536154, -2.87970668841729E-05, 4.97767237129672E-05, 3.24709936022246E-07, -2.86959770892359E-06, 8.15779638416792E-07, -3.55313968259291E-07 };
                    }
                    else
                    {
                        poly = new double[] { 1.03124527035697, 0.00454765523504039, -0.0016977552994926, 0.000213842538725093, -2.56111522994033E-05, 0.000175636041747295, 2.50524108994752E-06, -8.74103358787377E-06, 1.07605625385002E-05, -1.07842838945384E-05 };
                    }
                }
                else
                {
                    if (WaterAverageTemperature > 20)
                    {
                        poly = new double[] { 1.00155869807812, 0.00917763359121214, -0.00292834701186512, 0.000111201332174848, -0.000165185962968698, 7.54055384722453E-05, 1.87741984360728E-07, -2.05084944056248E-06, 1.5175788867793E-06, -5.67797954066297E-07 };
                    }
                    else
                    {
                        poly = new double[] { 1.01103885163227, 0.00770402976399196, -0.00443973524036493, 0.000160575348829647, -0.000188615265318114, 0.000329257714924501, 3.08389814675869E-07, -4.96416118235819E-06, 7.16458260841843E-06, -1.1300722234499E-05 };
                    }
                }
            }
            else
            {
                SetPolyByPressureDrops(WaterAverageTemperature);
            }

            return polyCalc(glycolQuantity, WaterAverageTemperature);
        }
    }
}
