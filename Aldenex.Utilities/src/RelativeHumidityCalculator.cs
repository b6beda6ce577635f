/*
 * Computes moist-air states from a pressure and two of dry-bulb temperature, wet-bulb temperature,
 * relative humidity or humidity ratio. Psdbwb, Psdbrh and Psdbw each write into the one shared
 * PRes field P and set its error code, so read a result, through CheckExecution or the getters,
 * before any other calculation overwrites it. All three use Pvsf for the pressure at 100%
 * humidity, and Dpf for the dew point; Psdbrh and Psdbw also use Wbff (built on Xsat) to solve for
 * the wet bulb. The setters store inputs for GetRH, GetTempWB and the parameterless
 * CalculateTemperatureWB. CalculateOutletAir chains several state calculations to find the air
 * left after removing sensible and total heat.
 */
using System;
using System.Collections.Generic;

namespace Aldenex.Utilities
{
    public class RelativeHumidityCalculator
    {
        /// <summary>
        /// Result of the most recent calculation. er is 0 on success and otherwise identifies the
        /// check that stopped it. After an early stop, the other fields hold a mix of earlier
        /// values and the ones already written.
        /// </summary>
        private struct PRes
        {
            /// <summary>
            /// Codes set: 1 when dB is below wb, 2 when wb is below the wet bulb of dry air at dB,
            /// 4 when rh is above 100, 6 when W is negative or above saturation, 8 when the
            /// wet-bulb solver fails, and 200 or higher when a divisor is zero.
            /// </summary>
            public int er;

            /// <summary>
            /// On success all fields describe one consistent state; dB, wb (Psdbrh may lower it to
            /// dB) and pb repeat the inputs.
            /// </summary>
            public double Pv, V, rh, Dp, h, dB, wb, pb, W;
        };

        /// <summary>
        /// Pressure used by GetRH and GetTempWB. Only the constructor assigns it, so those getters
        /// always work at 101300.
        /// </summary>
        private double Gpb;

        private double GdB;

        private double Gwb;

        /// <summary>
        /// Not set by the constructor, so it stays 0 until SetRH is called; Psdbrh then raises it
        /// to 0.001.
        /// </summary>
        private double Grh;

        private PRes P;

        /// <summary>
        /// Reflects the last Ps call of any kind, including calls made inside the getters or
        /// CalculateOutletAir. Before any calculation, er defaults to 0, so this returns true.
        /// </summary>
        public bool CheckExecution()
        {
            return (P.er == 0);
        }

        public RelativeHumidityCalculator()
        {
            this.Gpb = 101300.0;
            this.GdB = 0.0;
            this.Gwb = 0.0;
        }

        /// <summary>
        /// Set value of Temperature.
        /// </summary>
        public void SetTempDB(double val)
        {
            this.GdB = val;
        }

        /// <summary>
        /// Set the value of Temperature WB.
        /// </summary>
        public void SetTempWB(double val)
        {
            this.Gwb = val;
        }

        /// <summary>
        /// Set the value of relative humidity.
        /// </summary>
        public void SetRH(double val)
        {
            this.Grh = val;
        }

        /// <summary>
        /// Finds the state from dry bulb and wet bulb at pressure pb. It runs a chain of checks and
        /// returns at the first failure, leaving P partly updated.
        /// </summary>
        public void Psdbwb(double pb, double dB, double wb)
        {
            double Pdbv = 0, Pwbv = 0, ht = 0, wp = 0,
                   wq = 0, wr = 0, ws = 0;

            Pwbv = Pvsf(pb, wb);
            // A dry bulb below the wet bulb sets er 1 without returning. The else branch is
            // skipped, so every other field of P keeps its earlier value.
            if (dB < wb)
            {
                P.er = 1;
            }
            else
            {
                // Equal temperatures mean saturated air: Pv becomes the 100% pressure at wb, and
                // rh works out to 100.
                if (dB == wb)
                {
                    P.Pv = Pwbv;
                }
                else
                {
                    ht = 1.006 * dB;

                    // With W of 0, Wbff gives the lowest wet bulb possible at dB, the one for
                    // perfectly dry air; Pdbv holds that temperature here. Wbff's failure value of
                    // 1000 is caught by the test against 100.
                    Pdbv = Wbff(0.0, dB);

                    if (Pdbv > 100.0)
                    {
                        P.er = 8;
                        return;
                    }

                    // A wet bulb below the dry-air minimum cannot describe real air.
                    if (wb < Pdbv)
                    {
                        P.er = 2;
                        return;
                    }

                    if (pb - Pwbv == 0)
                    {
                        P.er = 200;
                        return;
                    }

                    // wp is the humidity ratio at saturation at wb. wr divided by wq then gives
                    // the humidity ratio of the actual air from the wet-bulb energy balance.
                    wp = 0.62198 * Pwbv / (pb - Pwbv);

                    wq = 2501.0 + 1.83 * dB - 4.194 * wb;
                    wr = 1.006 * (wb - dB) + wp * (2501.0 - 2.364 * wb);

                    if (wq == 0)
                    {
                        P.er = 201;
                        return;
                    }

                    // ws is that humidity ratio divided by 0.62198, and pb·ws/(1+ws) inverts W =
                    // 0.62198·Pv/(pb−Pv). For example, W 0.0062198 gives ws 0.01 and Pv =
                    // 101300·0.01/1.01 ≈ 1003.
                    ws = wr / (wq * 0.62198);
                    if ((1 + ws) == 0)
                    {
                        P.er = 202;
                        return;
                    }
                    P.Pv = Math.Abs(pb * ws / (1.0 + ws));
                }

                if (pb - P.Pv == 0)
                {
                    P.er = 203;
                    return;
                }

                // W is recomputed from Pv so that the saturated branch fills it too.
                P.W = 0.62198 * P.Pv / (pb - P.Pv);

                if (pb == 0)
                {
                    P.er = 204;
                    return;
                }

                // Example: pb 101300, dB 20 and W 0.01 give 0.28705·293.16·1.016078·1000/101300 ≈
                // 0.844.
                P.V = 8.31434 / 28.9645 * (dB + 273.16) * (1 + 1.6078 * P.W) * 1000.0 / pb;

                if (Pvsf(pb, dB) == 0)
                {
                    P.er = 205;
                    return;
                }

                // rh is the percentage of the 100% pressure at the dry bulb.
                P.rh = P.Pv / Pvsf(pb, dB) * 100.0;
                P.Dp = Dpf(P.Pv);

                // Example: dB 20 and W 0.01 give 20.12 + 2537.6·0.01 ≈ 45.5.
                P.h = dB * 1.006 + (2501.0 + 1.83 * dB) * P.W;

                P.dB = dB;
                P.wb = wb;
                P.pb = pb;
                // er is cleared only here, after every field is written.
                P.er = 0;
            }
        }

        /// <summary>
        /// Returns pb·10^e, where e depends only on temp, so the result scales linearly with the pb
        /// argument. Callers use it as the partial pressure at 100% humidity. Trace: with pb 101300
        /// and temp 0, gc and dz are 0, e ≈ −2.21955, and the result is about 611.
        /// </summary>
        public double Pvsf(double pb, double temp)
        {
            double e = 0, lg = 0;
            double pq = 0, as1 = 0, bx = 0, cy = 0;
            double dz = 0, ea = 0, fb = 0, gc = 0;
            double hd = 0, ih = 0;

            hd = temp + 273.16;
            // These guards return pb unchanged instead of dividing by zero.
            if (hd == 0)
                return pb;

            ih = 273.16 / hd;
            gc = 1.0 - ih;
            if (ih == 0)
                return pb;

            dz = 1.0 - 1.0 / ih;
            // A temp of 0 or above uses the first coefficient set; a temp below 0 uses the second.
            if (hd >= 273.16)
            {
                pq = 10.79586 * gc - 2.2195983;
                ea = 5.02808 * Math.Log10(ih);
                fb = 0.00015047 * (1 - Math.Pow(10.0, (8.29692 * dz)));
                cy = 0.00042873 * Math.Pow(10.0, (4.76955 * gc - 1.0));
            }
            else
            {
                pq = 9.096936 * gc;
                ea = -3.36654 * Math.Log10(ih);
                fb = 0.876817 * dz;
                cy = -2.2195983;
            }


            e = pq + ea + fb + cy;
            lg = pb * Math.Pow(10, e);
            return lg;
        }

        /// <summary>
        /// Searches for the wet bulb at which the wet-bulb energy balance at dry bulb dB yields
        /// humidity ratio W. It starts at dB, steps up by 0.5 while the error is positive, then
        /// walks down by 1 and interpolates across the sign change. Any failure returns 1000, which
        /// callers detect by testing against 100.
        /// </summary>
        public double Wbff(double W, double dB)
        {
            int i = 0, lop = 0, loop1 = 10, loop2 = 100;
            double it = 0, xp1 = 0, xp = 0, xpp1 = 0, xpp = 0, xp1p2 = 0, wxp = 0, wxpp = 0, wxpp1 = 0;


            xp = dB;

            while (true)
            {
                xpp = Xsat(xp);
                if (xpp == 0)
                    return (wxp = 1000.0);

                // The first loop only raises xp, so this branch fires only when dB is −12 or
                // lower. It returns a one-step estimate instead of iterating.
                if (xp <= (-12.0))
                    return (wxp = xp - 2.0 * (xpp - W) / xpp);

                i = i + 1;
                // At most ten evaluations are allowed going up, so xp reaches at most dB+4.5.
                if (i > loop1)
                    return (wxp = 1000.0);

                if ((2501.0) + 1.83 * dB - 4.194 * xp == 0)
                    return (wxp = 1000.0);

                // wxpp is the humidity ratio that air at dB would have if its wet bulb were xp.
                wxpp = (xpp * ((2501.0) - 2.364 * xp) + 1.006 * (xp - dB)) / ((2501.0) + 1.83 * dB - 4.194 * xp);
                it = W - wxpp;

                if (Math.Abs(it) <= 0.00003)
                    return (wxp = xp);

                // A positive error means the trial wet bulb is too low. A negative one means the
                // root lies below xp, so the downward search takes over with "it" holding the
                // error at xp.
                if (it > 0.0)
                    xp += 0.5;
                else
                    break;

            }

            // Walks down in one-degree steps, at most 100 times, until the error at xp1 and the
            // error at xp differ in sign.
            while (true)
            {
                lop = lop + 1;
                if (lop > loop2)
                    return (wxp = 1000.0);

                xp1 = xp - 1.0;
                xpp1 = Xsat(xp1);

                if ((2501.0 + 1.83 * dB - 4.194 * xp1) == 0)
                    return (wxp = 1000.0);

                wxpp1 = (xpp1 * (2501.0 - 2.364 * xp1) + 1.006 * (xp1 - dB)) / ((2501.0) + 1.83 * dB - 4.194 * xp1);
                xp1p2 = W - wxpp1;

                if (Math.Abs(xp1p2) <= 0.00003)
                    return (wxp = xp1);
                if (it * xp1p2 == 0)
                {
                    if (it == 0)
                        return (wxp = xp);
                    else
                        return (wxp = xp1);
                }

                // Linear interpolation between xp and xp1. Example: it 0.002 and xp1p2 −0.006 give
                // a ratio of 1/3, so with xp 20 and xp1 19 the result is (19/3+20)/(4/3) = 19.75.
                if (it * xp1p2 < 0)
                {
                    it /= xp1p2;
                    it = Math.Abs(it);
                    wxp = (xp1 * it + xp) / (1.0 + it);
                    return wxp;
                }
                else
                {
                    // Same sign means no root in this step, so the window slides down one degree.
                    xp = xp1;
                    it = xp1p2;
                }

            }
        }

        /// <summary>
        /// Evaluates a degree-7 polynomial in temp+11 by Horner's rule, from coeff[7] down to
        /// coeff[0]. Wbff uses it as the humidity ratio at saturation. At temp −11 the result is
        /// exactly coeff[0], 0.0015036368.
        /// </summary>
        public double Xsat(double temp)
        {
            List<double> coeff = new List<double>();
            int i = 0;
            double xsatv = 0, xsatp = 0;

            coeff.Add(0.0015036368);
            coeff.Add(8.7755907E-05);
            coeff.Add(1.7497041E-05);
            coeff.Add(-1.1118891E-06);
            coeff.Add(5.6661491E-08);
            coeff.Add(-1.3317505E-09);
            coeff.Add(1.6671702E-11);
            coeff.Add(-8.0607734E-14);

            xsatp = temp + 11.0;

            i = 7;
            xsatv = coeff[7];
            while (i > 0)
            {
                i--;
                xsatv = xsatv * xsatp + coeff[i];
            }

            return xsatv;

        }

        /// <summary>
        /// Returns the dew point for partial pressure Pv. It divides Pv by 3386.389, takes the
        /// natural log t, and evaluates a quadratic in t whose coefficients depend on the 0.18036
        /// threshold. Example: Pv 611 gives 0.18043, above the threshold, t ≈ −1.7124, and b ≈
        /// 0.12.
        /// </summary>
        public double Dpf(double Pv)
        {
            double Pvinhg = 0, t = 0, b = 0;

            Pvinhg = Pv / 3386.389;
            t = Math.Log(Pvinhg);

            if (Pvinhg > 0.18036)
                b = 26.13722 + t * (16.98833 + t * 1.04961);
            else
                b = 22.21111 + t * (13.81833 + t * 0.49594);

            return (b);
        }

        /// <summary>
        /// Returns 0 on any error, so use CheckExecution to tell a failure from a real 0.
        /// </summary>
        public double GetRH()
        {
            Psdbwb(this.Gpb, this.GdB, this.Gwb);

            if (P.er == 0)
                return P.rh;
            else
                return 0;
        }

        public double GetTempWB()
        {
            Psdbrh(this.GdB, this.Grh, this.Gpb);

            if (P.er == 0)
                return P.wb;
            else
                return 0;
        }

        /// <summary>
        /// Finds the state from dry bulb and relative humidity. rh is floored at 0.001. A value
        /// above 100 sets er 4; the else branch is skipped, but there is no return.
        /// </summary>
        public void Psdbrh(double dB, double rh, double pb = 101300)
        {
            double drh, Pdbv;

            if (rh < 0.001)
                rh = 0.001;

            if (rh > 100.0)
                P.er = 4;
            else
            {
                Pdbv = Pvsf(pb, dB);
                drh = rh - 100.0;
                // Since values above 100 were already rejected, only 99.91 to 100 snap to exactly
                // 100, which makes Pv the full 100% pressure.
                if (Math.Abs(drh) <= 0.09)
                    rh = 100.0;

                /**
                      Calculate Pv.  If Pdbv is less than atmospheric, Pv > atmospheric
          and error 3 results for some relation between dB and rh.
         **/

                P.Pv = rh / 100.0 * Pdbv;

                if (pb - P.Pv == 0)
                {
                    P.er = 219;
                    return;
                }

                // W, V, h and Dp are written before Wbff runs, so a solver failure still leaves
                // them updated.
                P.W = 0.62198 * P.Pv / (pb - P.Pv);

                if (pb == 0)
                {
                    P.er = 220;
                    return;
                }

                P.V = 8.31434 / 28.9645 * (dB + 273.16) * (1 + 1.6078 * P.W) * 1000.0 / pb;
                P.h = dB * 1.006 + (2501.0 + 1.83 * dB) * P.W;
                P.Dp = Dpf(P.Pv);

                P.wb = Wbff(P.W, dB);

                if (P.wb > 100.0)
                {
                    P.er = 8;
                    return;
                }


                P.dB = dB;
                // The clamp keeps wb at or below dB, the order Psdbwb requires.
                if (P.wb > P.dB)
                    P.wb = P.dB;         /* Handles problems when dB and wb are close */

                // Stores the floored or snapped rh, not the raw argument.
                P.rh = rh;
                P.pb = pb;
                P.er = 0;
            }

        }

        /// <summary>
        /// Finds the state from humidity ratio W. A negative W gets er 6. A W of zero is raised to
        /// 1e-7, so Pv and the logarithm in Dpf stay positive.
        /// </summary>
        public void Psdbw(double pb, double dB, double W)
        {
            double Pdbv, Ws;

            if (W < 0)
            {
                P.er = 6;
                return;
            }

            if (W < 0.0000001)
                W = 0.0000001;

            Pdbv = Pvsf(pb, dB);

            if (pb - Pdbv == 0)
            {
                P.er = 214;
                return;
            }

            // Ws is the humidity ratio at saturation at dB. A W above it gets the same code 6 as a
            // negative W.
            Ws = 0.62198 * Pdbv / (pb - Pdbv);
            if (W > Ws)
            {
                P.er = 6;
                return;
            }

            P.h = dB * 1.006 + (2501.0 + 1.83 * dB) * W;

            if (pb == 0)
            {
                P.er = 215;
                return;
            }

            P.V = 8.31434 / 28.9645 * (dB + 273.16) * (1.0 + 1.6078 * W) * 1000.0 / pb;

            if (0.62198 + W == 0)
            {
                P.er = 216;
                return;
            }

            // Inverts W = 0.62198·Pv/(pb−Pv). Example: W 0.01 at 101300 gives 1013/0.63198 ≈ 1603.
            P.Pv = W * pb / (0.62198 + W);

            Pdbv = Pvsf(pb, dB);
            if (Pdbv == 0)
            {
                P.er = 217;
                return;
            }

            P.rh = P.Pv / Pdbv * 100.0;

            P.wb = Wbff(W, dB);

            if (P.wb > 100.0)
            {
                P.er = 8;
                return;
            }

            P.Dp = Dpf(P.Pv);
            P.pb = pb;
            P.dB = dB;
            // Stores the floored W, not the raw argument.
            P.W = W;

            P.er = 0;
        }


        /// <summary>
        /// Calculate the outlet air.
        /// </summary>
        public void CalculateOutletAir(double TBSi, double TBUi, double Qs, double Qt, double par,
            out double TBSu, out double TBUu, out double umru, out bool ok)
        {
            double tempw, hu, s, h1, h2, a, b, h;

            // Pressure is fixed at 101300 here, whatever Gpb holds. Any failed step sets ok false
            // and umru 0 and returns.
            double PA = 101300.0;
            double p, c, W;

            /*
            C                  Inlet air                         
            C -------------------------------------------------- 
            C  TBS  =  air dry bulb temperature (°C)             
            C  TBU  =  air wet bulb temperature (°C)             
            C  UMR  =  air relative humidity (%)                 
            C  Qs   =  ambient sensible heat (W)                 
            C  Qt   =  ambient total heat    (W)                 
            C  p    =  atmospheric pressure  (Pa) 

             C          Output Air 
             C-------------------------------------------------
             C  TBSu = air dry bulb temperature (°C)
             C  TBUu = air wet bulb temperature (°C)
             C  umru = air relative humidity (%)

             */

            TBSu = TBSi;
            // Both outputs start as the inlet values, so every early return leaves them assigned.
            // TBSu may already hold the new dry bulb when a later step fails.
            TBUu = TBUi;
            Psdbwb(PA, TBSi, TBUi);
            if (this.P.er != 0) { ok = false; umru = 0; return; }
            // h1, h2 and hu are all enthalpies divided by 4.186, so they compare on one scale.
            h1 = this.P.h / 4.186;

            p = PA;
            // c is the reciprocal of the inlet V, so both drops below shrink as par or c grows.
            c = 1 / this.P.V;
            TBSu = TBSi - (Qs / (par * c * 0.240));
            h2 = h1 - (Qt / (par * c));

            // The saturated state at the new dry bulb gives hu, the highest enthalpy air at TBSu
            // can have.
            Psdbwb(p, TBSu, TBSu);
            if (this.P.er != 0) { ok = false; umru = 0; return; }
            hu = this.P.h / 4.186;
            tempw = TBSu;

            // If hu exceeds the target h2, the outlet is unsaturated at TBSu. Its humidity ratio
            // is solved from the enthalpy formula, and Psdbw supplies wb and rh.
            if (hu > h2)
            {
                // Multiplies by 4.186 to undo the scaling, then solves h = 1.006·dB +
                // (2501+1.83·dB)·W for W.
                W = (h2 * 4.186 - TBSu * 1.006) / (2501 + TBSu * 1.83);
                Psdbw(p, TBSu, W);
                if (this.P.er != 0) { ok = false; umru = 0; return; }

                TBUu = this.P.wb;
                umru = this.P.rh;
            }
            else
            {
                // Otherwise the outlet lies on the saturation curve, and the temperature is
                // refined by a secant-like step of at most 2000 iterations.
                int n = 2000;
                do
                {
                    n--;
                    s = 1.0;
                    a = h1 - h2;
                    b = h1 - hu;
                    if (b != 0)
                        s = a / b;
                    // Scales the temperature drop by the enthalpy ratio. Example: h1 20, h2 15 and
                    // hu 18 give s = 2.5; with TBSi 25 and tempw 20, the next trial is 25 − 5·2.5
                    // = 12.5.
                    h = TBSi - (TBSi - tempw) * s;
                    Psdbwb(p, h, h);
                    if (this.P.er != 0) { ok = false; umru = 0; return; }
                    hu = this.P.h / 4.186;
                    tempw = h;

                    // Stops when hu overshoots h2, comes within 0.01 of it, or the count runs out.
                    // In each case it reports the last saturated state.
                    if (hu > h2 || Math.Abs(hu - h2) < 0.01 || n <= 0)
                    {
                        TBSu = this.P.dB;
                        TBUu = this.P.wb;
                        umru = this.P.rh;
                        break;
                    }

                }
                while (true);
            }

            // ok is true even when the loop ended only because the iteration count ran out.
            ok = true;
        }

        /// <summary>
        /// Calculate the temperature wet bulb.
        /// </summary>
        public double CalculateTemperatureWB(double AirDb, double AirRh)
        {
            // Uses Psdbrh's default pressure of 101300. Rounding through decimal takes two places,
            // with midpoints rounding to even. Returns 0 on any error.
            Psdbrh(AirDb, AirRh);
            if (this.P.er == 0)
                return (double)Math.Round((decimal)this.P.wb, 2);
            else
                return 0.0;
        }


        public double CalculateTemperatureWB()
        {
            // Works from the values stored by SetTempDB and SetRH.
            return this.CalculateTemperatureWB(this.GdB, this.Grh);
        }
    }



}
