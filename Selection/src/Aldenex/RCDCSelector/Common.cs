/*
 * Computes sizing data for air-cooled coils: properties of water–glycol mixtures, a fin heat
 * transfer coefficient, connection sizes, a pressure-equipment category, adiabatic spray results,
 * fan electrical totals and the operating airflow where the fan and coil curves meet. For Ethylene
 * and Propylene, each mixture-property method evaluates twelve temperature polynomials, one per
 * glycol percentage from 0 to 60, and passes the resulting table to
 * Calculator.InterpolazioneLineare with the requested percentage. The connection, category and
 * coefficient methods are plain lookups on exact values or on inclusive capacity bands.
 * calcSpraySystem and CalculationAirFlow are stepwise searches: they move a temperature or a
 * velocity in fixed increments until a balance falls within tolerance. No static field is ever
 * written, so each method works only from its arguments and the calls it makes.
 */
using Aldenex.ChillerSelector;
using System;
using System.Xml.Serialization;

namespace Aldenex.RCDCSelector
{
    public static class Common
    {
        /// <summary>
        /// Because this is a compile-time constant, its value is copied into every assembly that
        /// reads it. Changing it therefore means rebuilding those callers as well.
        /// </summary>
        public const int AxiTopExtraHeight = 250;
        /// <summary>
        /// Prandtl number of the glycol mixture. Each of the 12 entries is a temperature polynomial
        /// for one concentration from 0 to 60%, and the result is interpolated linearly on the
        /// Glycol percentage. An unlisted glycol type leaves both arrays at zero.
        /// </summary>
        public static double CalculationPrandtl(double Temperature, glycolData.GlycolType tipoGlicole, int Glycol)
        {
            // Both arrays are allocated on each call and filled slot by slot. x holds the glycol
            // percentage and y holds the property at the given Temperature for that percentage.
            // All temperature dependence is resolved before any interpolation on concentration
            // takes place.
            double[] xPrandtl = new double[12], yPrandtl = new double[12];
            // Only Ethylene and Propylene have cases. Any other enum value skips the switch
            // without a default branch and without an exception.
            switch (tipoGlicole)
            {
                case glycolData.GlycolType.Ethylene:
                    // The 0% curve is plain water and is the same for both glycol types.
                    xPrandtl[0] = 0;
                    // The water curve is a fifth-degree polynomial, while the curves from 10% to
                    // 60% below are sixth-degree. At Temperature 0 every term except the constant
                    // vanishes. This entry then gives 13.39976, and the 10% ethylene entry gives
                    // 15.99167.
                    yPrandtl[0] = (-3.89316E-09) * Math.Pow(Temperature, 5) + (1.237276E-06) * Math.Pow(Temperature, 4) - (0.0001607369) * Math.Pow(Temperature, 3) + (0.01134042) * Math.Pow(Temperature, 2) - (0.4922503) * Temperature + 13.39976;

                    xPrandtl[1] = 10;
                    // Worked case: with Glycol 5 and Temperature 0, the neighbouring points are
                    // 13.39976 at 0% and 15.99167 at 10%. A linear blend halfway between them is
                    // about 14.70.
                    yPrandtl[1] = (2.7727E-11) * Math.Pow(Temperature, 6) - (1.078775E-08) * Math.Pow(Temperature, 5) + (1.814064E-06) * Math.Pow(Temperature, 4) - (0.0001779111) * Math.Pow(Temperature, 3) + (0.0116174) * Math.Pow(Temperature, 2) - (0.5314933) * Temperature + 15.99167;

                    // The percentage grid is uneven. It goes from 0 to 10 in one step and then
                    // rises in steps of 5. So 0–10% is a single wide interval, while 10–60% is
                    // covered by 5% intervals.
                    xPrandtl[2] = 15;
                    yPrandtl[2] = (5.600077E-11) * Math.Pow(Temperature, 6) - (2.068536E-08) * Math.Pow(Temperature, 5) + (3.24719E-06) * Math.Pow(Temperature, 4) - (0.0002923457) * Math.Pow(Temperature, 3) + (0.01735655) * Math.Pow(Temperature, 2) - (0.7247197) * Temperature + 20.26813;

                    xPrandtl[3] = 20;
                    yPrandtl[3] = (7.089139E-11) * Math.Pow(Temperature, 6) - (2.622532E-08) * Math.Pow(Temperature, 5) + (4.120572E-06) * Math.Pow(Temperature, 4) - (0.0003701136) * Math.Pow(Temperature, 3) + (0.02177715) * Math.Pow(Temperature, 2) - (0.895215) * Temperature + 24.3229;

                    xPrandtl[4] = 25;
                    yPrandtl[4] = (1.165362E-10) * Math.Pow(Temperature, 6) - (4.077751E-08) * Math.Pow(Temperature, 5) + (5.99903E-06) * Math.Pow(Temperature, 4) - (0.0005018298) * Math.Pow(Temperature, 3) + (0.02774713) * Math.Pow(Temperature, 2) - (1.098023) * Temperature + 28.97844;

                    xPrandtl[5] = 30;
                    yPrandtl[5] = (1.551321E-10) * Math.Pow(Temperature, 6) - (5.401522E-08) * Math.Pow(Temperature, 5) + (7.886951E-06) * Math.Pow(Temperature, 4) - (0.0006517415) * Math.Pow(Temperature, 3) + (0.03535869) * Math.Pow(Temperature, 2) - (1.365146) * Temperature + 34.89783;

                    xPrandtl[6] = 35;
                    yPrandtl[6] = (2.189178E-10) * Math.Pow(Temperature, 6) - (7.573482E-08) * Math.Pow(Temperature, 5) + (1.093478E-05) * Math.Pow(Temperature, 4) - (0.0008860914) * Math.Pow(Temperature, 3) + (0.04659385) * Math.Pow(Temperature, 2) - (1.727568) * Temperature + 42.37438;

                    xPrandtl[7] = 40;
                    yPrandtl[7] = (3.229677E-10) * Math.Pow(Temperature, 6) - (1.102618E-07) * Math.Pow(Temperature, 5) + (1.561254E-05) * Math.Pow(Temperature, 4) - (0.001228702) * Math.Pow(Temperature, 3) + (0.061973) * Math.Pow(Temperature, 2) - (2.186205) * Temperature + 51.26796;

                    xPrandtl[8] = 45;
                    yPrandtl[8] = (4.556825E-10) * Math.Pow(Temperature, 6) - (1.54134E-07) * Math.Pow(Temperature, 5) + (2.150878E-05) * Math.Pow(Temperature, 4) - (0.001653676) * Math.Pow(Temperature, 3) + (0.08050451) * Math.Pow(Temperature, 2) - (2.717154) * Temperature + 61.16779;

                    xPrandtl[9] = 50;
                    yPrandtl[9] = (5.969166E-10) * Math.Pow(Temperature, 6) - (2.007751E-07) * Math.Pow(Temperature, 5) + (2.777146E-05) * Math.Pow(Temperature, 4) - (0.00210526) * Math.Pow(Temperature, 3) + (0.1003285) * Math.Pow(Temperature, 2) - (3.296735) * Temperature + 71.9945;

                    xPrandtl[10] = 55;
                    yPrandtl[10] = (7.221268E-10) * Math.Pow(Temperature, 6) - (2.432161E-07) * Math.Pow(Temperature, 5) + (3.369644E-05) * Math.Pow(Temperature, 4) - (0.002557818) * Math.Pow(Temperature, 3) + (0.1219576) * Math.Pow(Temperature, 2) - (3.997014) * Temperature + 85.50937;

                    xPrandtl[11] = 60;
                    // 60 is the highest tabled percentage. What a larger Glycol value returns is
                    // decided by the interpolation routine, not by this method.
                    yPrandtl[11] = (8.306678E-10) * Math.Pow(Temperature, 6) - (2.829165E-07) * Math.Pow(Temperature, 5) + (3.984458E-05) * Math.Pow(Temperature, 4) - (0.003097152) * Math.Pow(Temperature, 3) + (0.152496) * Math.Pow(Temperature, 2) - (5.138629) * Temperature + 108.1168;
                    break;

                // The propylene case fills all twelve slots with its own fits. Only slot 0 repeats
                // the ethylene branch.
                case glycolData.GlycolType.Propylene:

                    xPrandtl[0] = 0;
                    // Since slot 0 matches the ethylene branch, a Glycol of 0 reads the same
                    // tabled point for both types at any Temperature.
                    yPrandtl[0] = (-3.89316E-09) * Math.Pow(Temperature, 5) + (1.237276E-06) * Math.Pow(Temperature, 4) - (0.0001607369) * Math.Pow(Temperature, 3) + (0.01134042) * Math.Pow(Temperature, 2) - (0.4922503) * Temperature + 13.39976;

                    xPrandtl[1] = 10;
                    // At Temperature 0 the 10% propylene entry is 21.08725, already above the 10%
                    // ethylene value of 15.99167. The gap widens with concentration: the 60%
                    // constants are 323.496 for propylene against 108.1168 for ethylene.
                    yPrandtl[1] = (5.824731E-11) * Math.Pow(Temperature, 6) - (2.238073E-08) * Math.Pow(Temperature, 5) + (3.655563E-06) * Math.Pow(Temperature, 4) - (0.0003388737) * Math.Pow(Temperature, 3) + (0.02016595) * Math.Pow(Temperature, 2) - (0.8139935) * Temperature + 21.08725;

                    xPrandtl[2] = 15;
                    yPrandtl[2] = (9.879584E-11) * Math.Pow(Temperature, 6) - (3.586902E-08) * Math.Pow(Temperature, 5) + (5.505753E-06) * Math.Pow(Temperature, 4) - (0.0004799147) * Math.Pow(Temperature, 3) + (0.02722015) * Math.Pow(Temperature, 2) - (1.066304) * Temperature + 26.57667;

                    xPrandtl[3] = 20;
                    yPrandtl[3] = (1.376336E-10) * Math.Pow(Temperature, 6) - (5.004963E-08) * Math.Pow(Temperature, 5) + (7.673632E-06) * Math.Pow(Temperature, 4) - (0.0006648924) * Math.Pow(Temperature, 3) + (0.0372251) * Math.Pow(Temperature, 2) - (1.427409) * Temperature + 34.26155;

                    xPrandtl[4] = 25;
                    yPrandtl[4] = (2.378493E-10) * Math.Pow(Temperature, 6) - (8.534177E-08) * Math.Pow(Temperature, 5) + (1.283588E-05) * Math.Pow(Temperature, 4) - (0.001079592) * Math.Pow(Temperature, 3) + (0.0577416) * Math.Pow(Temperature, 2) - (2.078786) * Temperature + 46.07437;

                    xPrandtl[5] = 30;
                    yPrandtl[5] = (6.183802E-10) * Math.Pow(Temperature, 6) - (2.081687E-07) * Math.Pow(Temperature, 5) + (2.877718E-05) * Math.Pow(Temperature, 4) - (0.002170743) * Math.Pow(Temperature, 3) + (0.1021419) * Math.Pow(Temperature, 2) - (3.235002) * Temperature + 63.72736;

                    xPrandtl[6] = 35;
                    yPrandtl[6] = (1.190995E-09) * Math.Pow(Temperature, 6) - (3.95237E-07) * Math.Pow(Temperature, 5) + (5.337911E-05) * Math.Pow(Temperature, 4) - (0.003872384) * Math.Pow(Temperature, 3) + (0.1711111) * Math.Pow(Temperature, 2) - (4.964284) * Temperature + 88.10731;

                    xPrandtl[7] = 40;
                    yPrandtl[7] = (1.973341E-09) * Math.Pow(Temperature, 6) - (6.49778E-07) * Math.Pow(Temperature, 5) + (8.661116E-05) * Math.Pow(Temperature, 4) - (0.006140326) * Math.Pow(Temperature, 3) + (0.2608956) * Math.Pow(Temperature, 2) - (7.142901) * Temperature + 117.982;

                    xPrandtl[8] = 45;
                    yPrandtl[8] = (2.747758E-09) * Math.Pow(Temperature, 6) - (9.005281E-07) * Math.Pow(Temperature, 5) + (0.0001191821) * Math.Pow(Temperature, 4) - (0.008356014) * Math.Pow(Temperature, 3) + (0.3490437) * Math.Pow(Temperature, 2) - (9.341739) * Temperature + 150.1943;

                    xPrandtl[9] = 50;
                    yPrandtl[9] = (3.206594E-09) * Math.Pow(Temperature, 6) - (1.054123E-06) * Math.Pow(Temperature, 5) + (0.0001401367) * Math.Pow(Temperature, 4) - (0.00989144) * Math.Pow(Temperature, 3) + (0.4172137) * Math.Pow(Temperature, 2) - (11.3094) * Temperature + 183.9179;

                    xPrandtl[10] = 55;
                    yPrandtl[10] = (3.810775E-09) * Math.Pow(Temperature, 6) - (1.256045E-06) * Math.Pow(Temperature, 5) + (0.0001676765) * Math.Pow(Temperature, 4) - (0.01191465) * Math.Pow(Temperature, 3) + (0.5077496) * Math.Pow(Temperature, 2) - (13.94883) * Temperature + 228.6675;

                    xPrandtl[11] = 60;
                    yPrandtl[11] = (6.665628E-09) * Math.Pow(Temperature, 6) - (2.182235E-06) * Math.Pow(Temperature, 5) + (0.0002880768) * Math.Pow(Temperature, 4) - (0.02007262) * Math.Pow(Temperature, 3) + (0.8265573) * Math.Pow(Temperature, 2) - (21.47036) * Temperature + 323.496;

                    break;
            }

            // The x values rise from 0 to 60 in the order the interpolation relies on.
            return ChillerSelector.Calculator.InterpolazioneLineare(xPrandtl, yPrandtl, Glycol);

        }

        /// <summary>
        /// Dynamic viscosity of the mixture. It is built the same way as the Prandtl table, from
        /// per-concentration temperature fits interpolated on the glycol percentage.
        /// </summary>
        public static double CalculationViscosity(double Temperature, glycolData.GlycolType tipoGlicole, int Glycol)
        {
            // The table layout matches the Prandtl method: percentages 0, 10, 15 … 60 in x, and
            // the viscosity at Temperature in y.
            double[] xVisc = new double[12], yVisc = new double[12];
            // There is no default case. For any type other than the two handled, both arrays stay
            // at zero, as in the Prandtl method.
            switch (tipoGlicole)
            {
                case glycolData.GlycolType.Ethylene:

                    xVisc[0] = 0;
                    // Both branches use this same water fit. At Temperature 0 it gives
                    // 0.001783773. The 10% ethylene fit gives 0.002068896 there, so viscosity
                    // rises with concentration at a fixed temperature.
                    yVisc[0] = (-4.303457E-13) * Math.Pow(Temperature, 5) + (1.372837E-10) * Math.Pow(Temperature, 4) - (1.797343E-08) * Math.Pow(Temperature, 3) + (1.291959E-06) * Math.Pow(Temperature, 2) - (5.885236E-05) * Temperature + 0.001783773;

                    xVisc[1] = 10;
                    // This entry and its propylene twin are fourth-degree, while later entries
                    // move to fifth and then sixth degree. The terms therefore do not line up by
                    // power from one entry to the next.
                    yVisc[1] = (3.022828E-11) * Math.Pow(Temperature, 4) - (8.595744E-09) * Math.Pow(Temperature, 3) + (9.789621E-07) * Math.Pow(Temperature, 2) - (5.919136E-05) * Temperature + 0.002068896;

                    xVisc[2] = 15;
                    // Some fits in this method write exponents with a lower-case e. C# reads
                    // 2.412300e-08 and 2.412300E-08 as the same double.
                    yVisc[2] = (-5.707363E-13) * Math.Pow(Temperature, 5) + (1.818585E-10) * Math.Pow(Temperature, 4) - (2.412300e-08) * Math.Pow(Temperature, 3) + (1.784512e-06) * Math.Pow(Temperature, 2) - (8.381317e-05) * Temperature + 0.002573016;

                    xVisc[3] = 20;
                    yVisc[3] = (-7.256842E-13) * Math.Pow(Temperature, 5) + (2.308443E-10) * Math.Pow(Temperature, 4) - (3.042907E-08) * Math.Pow(Temperature, 3) + (2.221552E-06) * Math.Pow(Temperature, 2) - (1.022671e-04) * Temperature + 0.003023108;

                    xVisc[4] = 25;
                    yVisc[4] = (-1.119527E-12) * Math.Pow(Temperature, 5) + (3.389431E-10) * Math.Pow(Temperature, 4) - (4.203305E-08) * Math.Pow(Temperature, 3) + (2.873459E-06) * Math.Pow(Temperature, 2) - (1.252598e-04) * Temperature + 0.003535227;

                    xVisc[5] = 30;
                    // From 30% upward the ethylene fits add a sixth-power term. At Temperature 0
                    // this one gives 0.004173121, about 2.34 times the water value.
                    yVisc[5] = (1.526291E-14) * Math.Pow(Temperature, 6) - (5.361795E-12) * Math.Pow(Temperature, 5) + (7.943925E-10) * Math.Pow(Temperature, 4) - (6.725431E-08) * Math.Pow(Temperature, 3) + (3.783226E-06) * Math.Pow(Temperature, 2) - (1.533449E-04) * Temperature + 0.004173121;

                    xVisc[6] = 35;
                    yVisc[6] = (2.192190E-14) * Math.Pow(Temperature, 6) - (7.633666E-12) * Math.Pow(Temperature, 5) + (1.114625E-09) * Math.Pow(Temperature, 4) - (9.208383E-08) * Math.Pow(Temperature, 3) + (4.987962E-06) * Math.Pow(Temperature, 2) - (1.926921E-04) * Temperature + 0.004986552;

                    xVisc[7] = 40;
                    yVisc[7] = (3.271504E-14) * Math.Pow(Temperature, 6) - (1.123562E-11) * Math.Pow(Temperature, 5) + (1.606566E-09) * Math.Pow(Temperature, 4) - (1.285127E-07) * Math.Pow(Temperature, 3) + (6.643632E-06) * Math.Pow(Temperature, 2) - (2.425243E-04) * Temperature + 0.005949138;

                    xVisc[8] = 45;
                    yVisc[8] = (4.723710E-14) * Math.Pow(Temperature, 6) - (1.602404E-11) * Math.Pow(Temperature, 5) + (2.248741E-09) * Math.Pow(Temperature, 4) - (1.747498E-07) * Math.Pow(Temperature, 3) + (8.660328E-06) * Math.Pow(Temperature, 2) - (3.002933E-04) * Temperature + 0.007013265;

                    xVisc[9] = 50;
                    yVisc[9] = (6.215661E-14) * Math.Pow(Temperature, 6) - (2.097722E-11) * Math.Pow(Temperature, 5) + (2.918542E-09) * Math.Pow(Temperature, 4) - (2.234629E-07) * Math.Pow(Temperature, 3) + (1.081651E-05) * Math.Pow(Temperature, 2) - (3.635609E-04) * Temperature + 0.008175554;

                    xVisc[10] = 55;
                    yVisc[10] = (7.607564E-14) * Math.Pow(Temperature, 6) - (2.568535E-11) * Math.Pow(Temperature, 5) + (3.574032E-09) * Math.Pow(Temperature, 4) - (2.733679E-07) * Math.Pow(Temperature, 3) + (1.319638E-05) * Math.Pow(Temperature, 2) - (4.405747E-04) * Temperature + 0.009638220;

                    xVisc[11] = 60;
                    yVisc[11] = (8.820389E-14) * Math.Pow(Temperature, 6) - (3.011561E-11) * Math.Pow(Temperature, 5) + (4.258925E-09) * Math.Pow(Temperature, 4) - (3.333649E-07) * Math.Pow(Temperature, 3) + (1.659510E-05) * Math.Pow(Temperature, 2) - (5.677540E-04) * Temperature + 0.012128900;

                    break;
                case glycolData.GlycolType.Propylene:
                    xVisc[0] = 0;
                    // This is the ethylene water fit again, so the two branches agree at Glycol 0.
                    yVisc[0] = (-4.303457E-13) * Math.Pow(Temperature, 5) + (1.372837E-10) * Math.Pow(Temperature, 4) - (1.797343E-08) * Math.Pow(Temperature, 3) + (1.291959E-06) * Math.Pow(Temperature, 2) - (5.885236E-05) * Temperature + 0.001783773;

                    xVisc[1] = 10;
                    yVisc[1] = (5.498915E-11) * Math.Pow(Temperature, 4) - (1.502973E-08) * Math.Pow(Temperature, 3) + (1.604254E-06) * Math.Pow(Temperature, 2) - (8.771208E-05) * Temperature + 0.002646280;

                    xVisc[2] = 15;
                    yVisc[2] = (-9.241648E-13) * Math.Pow(Temperature, 5) + (2.918011E-10) * Math.Pow(Temperature, 4) - (3.793355E-08) * Math.Pow(Temperature, 3) + (2.709395E-06) * Math.Pow(Temperature, 2) - (1.198200E-04) * Temperature + 0.003245800;

                    xVisc[3] = 20;
                    yVisc[3] = (-1.283247E-12) * Math.Pow(Temperature, 5) + (4.023528E-10) * Math.Pow(Temperature, 4) - (5.174899E-08) * Math.Pow(Temperature, 3) + (3.636143E-06) * Math.Pow(Temperature, 2) - (1.567843e-04) * Temperature + 0.004054048;

                    xVisc[4] = 25;
                    // Propylene moves to a sixth-degree fit at 25%, one step earlier than
                    // ethylene.
                    yVisc[4] = (2.293171E-14) * Math.Pow(Temperature, 6) - (8.295512E-12) * Math.Pow(Temperature, 5) + (1.264104E-09) * Math.Pow(Temperature, 4) - (1.085794E-07) * Math.Pow(Temperature, 3) + (5.994084E-06) * Math.Pow(Temperature, 2) - (2.253159E-04) * Temperature + 0.005280722;

                    xVisc[5] = 30;
                    yVisc[5] = (5.973328E-14) * Math.Pow(Temperature, 6) - (2.023280E-11) * Math.Pow(Temperature, 5) + (2.825354E-09) * Math.Pow(Temperature, 4) - (2.167632E-07) * Math.Pow(Temperature, 3) + (1.047672E-05) * Math.Pow(Temperature, 2) - (3.443312E-04) * Temperature + 0.007100938;

                    xVisc[6] = 35;
                    yVisc[6] = (1.156559E-13) * Math.Pow(Temperature, 6) - (3.856089E-11) * Math.Pow(Temperature, 5) + (5.247520E-09) * Math.Pow(Temperature, 4) - (3.855556E-07) * Math.Pow(Temperature, 3) + (1.739063E-05) * Math.Pow(Temperature, 2) - (5.195127E-04) * Temperature + 0.009560362;

                    xVisc[7] = 40;
                    yVisc[7] = (1.923110E-13) * Math.Pow(Temperature, 6) - (6.351336E-11) * Math.Pow(Temperature, 5) + (8.508509E-09) * Math.Pow(Temperature, 4) - (6.085273E-07) * Math.Pow(Temperature, 3) + (2.624409E-05) * Math.Pow(Temperature, 2) - (7.348452E-04) * Temperature + 0.012485940;

                    xVisc[8] = 45;
                    yVisc[8] = (2.650141E-13) * Math.Pow(Temperature, 6) - (8.711833E-11) * Math.Pow(Temperature, 5) + (1.158561E-08) * Math.Pow(Temperature, 4) - (8.187759E-07) * Math.Pow(Temperature, 3) + (3.464464E-05) * Math.Pow(Temperature, 2) - (9.446832E-04) * Temperature + 0.015527720;

                    xVisc[9] = 50;
                    yVisc[9] = (3.068810E-13) * Math.Pow(Temperature, 6) - (1.011485E-10) * Math.Pow(Temperature, 5) + (1.350220E-08) * Math.Pow(Temperature, 4) - (9.594001E-07) * Math.Pow(Temperature, 3) + (4.089459E-05) * Math.Pow(Temperature, 2) - (1.125199E-03) * Temperature + 0.018600370;

                    xVisc[10] = 55;
                    yVisc[10] = (3.642747E-13) * Math.Pow(Temperature, 6) - (1.202479E-10) * Math.Pow(Temperature, 5) + (1.609338E-08) * Math.Pow(Temperature, 4) - (1.148559E-06) * Math.Pow(Temperature, 3) + (4.930158E-05) * Math.Pow(Temperature, 2) - (1.368655E-03) * Temperature + 0.022664500;

                    xVisc[11] = 60;
                    // At Temperature 0 the 60% propylene fit gives 0.031518530. That is about 17.7
                    // times the water value and 2.6 times the 60% ethylene value of 0.012128900.
                    yVisc[11] = (6.388318E-13) * Math.Pow(Temperature, 6) - (2.093114E-10) * Math.Pow(Temperature, 5) + (2.766863E-08) * Math.Pow(Temperature, 4) - (1.932390E-06) * Math.Pow(Temperature, 3) + (7.987372e-05) * Math.Pow(Temperature, 2) - (2.085446E-03) * Temperature + 0.031518530;

                    break;
            }


            // The x percentages and their order are the same as in every other property method, so
            // one Glycol value selects matching points in each table.
            return ChillerSelector.Calculator.InterpolazioneLineare(xVisc, yVisc, Glycol);

        }



        /// <summary>
        /// Thermal conductivity of the mixture. The 0% entry is a quartic water fit and the others
        /// are quadratics in temperature.
        /// </summary>
        public static double CalculationConductivity(double Temperature, glycolData.GlycolType tipoGlicole, int Glycol)
        {
            // The table layout is the same again: x holds the percentages and y holds the
            // conductivity at Temperature.
            double[] xCond = new double[12], yCond = new double[12];
            switch (tipoGlicole)
            {
                case glycolData.GlycolType.Ethylene:

                    xCond[0] = 0;
                    // Worked value at Temperature 20: the four terms are about 0.000108,
                    // −0.001102, −0.000199 and 0.038779. Added to 0.5609011 they give roughly
                    // 0.5985.
                    yCond[0] = (6.744941E-10) * Math.Pow(Temperature, 4) - (1.377071E-07) * Math.Pow(Temperature, 3) - (4.968213E-07) * Math.Pow(Temperature, 2) + 0.001938959 * Temperature + 0.5609011;

                    xCond[1] = 10;
                    // Above 0%, each entry is a quadratic with a negative square term. At
                    // Temperature 0 the constants fall from 0.5108865 at 10% to 0.3361956 at 60%,
                    // so conductivity drops as glycol is added.
                    yCond[1] = (-8.386421E-06) * Math.Pow(Temperature, 2) + 0.001857823 * Temperature + 0.5108865;

                    xCond[2] = 15;
                    yCond[2] = (-7.721953E-06) * Math.Pow(Temperature, 2) + 0.001718976 * Temperature + 0.4889758;

                    xCond[3] = 20;
                    yCond[3] = (-7.086986E-06) * Math.Pow(Temperature, 2) + 0.001585179 * Temperature + 0.4679573;

                    xCond[4] = 25;
                    yCond[4] = (-6.480237E-06) * Math.Pow(Temperature, 2) + 0.001457404 * Temperature + 0.4479769;

                    xCond[5] = 30;
                    // Worked value for 30% ethylene at Temperature 20: −0.0023626 + 0.0267061 +
                    // 0.4291618 ≈ 0.4535.
                    yCond[5] = (-5.906550E-06) * Math.Pow(Temperature, 2) + 0.001335304 * Temperature + 0.4291618;

                    xCond[6] = 35;
                    yCond[6] = (-5.370412E-06) * Math.Pow(Temperature, 2) + 0.001219647 * Temperature + 0.4114238;

                    xCond[7] = 40;
                    yCond[7] = (-4.844156E-06) * Math.Pow(Temperature, 2) + 0.001109201 * Temperature + 0.3946786;

                    xCond[8] = 45;
                    yCond[8] = (-4.340203E-06) * Math.Pow(Temperature, 2) + 0.001004118 * Temperature + 0.3788182;

                    xCond[9] = 50;
                    yCond[9] = (-3.856014E-06) * Math.Pow(Temperature, 2) + 0.0009043168 * Temperature + 0.3637934;

                    xCond[10] = 55;
                    yCond[10] = (-3.388199E-06) * Math.Pow(Temperature, 2) + 0.0008098602 * Temperature + 0.349533;

                    xCond[11] = 60;
                    yCond[11] = (-2.946076E-06) * Math.Pow(Temperature, 2) + 0.0007208399 * Temperature + 0.3361956;

                    break;
                case glycolData.GlycolType.Propylene:
                    xCond[0] = 0;
                    // This is the same water fit as in the ethylene branch.
                    yCond[0] = (6.744941E-10) * Math.Pow(Temperature, 4) - (1.377071E-07) * Math.Pow(Temperature, 3) - (4.968213E-07) * Math.Pow(Temperature, 2) + 0.001938959 * Temperature + 0.5609011;

                    xCond[1] = 10;
                    // Propylene linear terms shrink faster with concentration than ethylene ones.
                    // At 60% the slope is 0.0004865076 against 0.0007208399, so the two types move
                    // further apart as Temperature rises.
                    yCond[1] = (-8.452951E-06) * Math.Pow(Temperature, 2) + 0.001830369 * Temperature + 0.5095560;

                    xCond[2] = 15;
                    yCond[2] = (-7.786621E-06) * Math.Pow(Temperature, 2) + 0.001669887 * Temperature + 0.4864655;

                    xCond[3] = 20;
                    yCond[3] = (-7.152486E-06) * Math.Pow(Temperature, 2) + 0.001515178 * Temperature + 0.4641810;

                    xCond[4] = 25;
                    yCond[4] = (-6.548308E-06) * Math.Pow(Temperature, 2) + 0.001366439 * Temperature + 0.4429018;

                    xCond[5] = 30;
                    yCond[5] = (-5.956522E-06) * Math.Pow(Temperature, 2) + 0.001222939 * Temperature + 0.4226778;

                    xCond[6] = 35;
                    yCond[6] = (-5.416996E-06) * Math.Pow(Temperature, 2) + 0.001087119 * Temperature + 0.4033782;

                    xCond[7] = 40;
                    yCond[7] = (-4.854602E-06) * Math.Pow(Temperature, 2) + 0.0009540528 * Temperature + 0.3848336;

                    xCond[8] = 45;
                    yCond[8] = (-4.347261E-06) * Math.Pow(Temperature, 2) + 0.0008296979 * Temperature + 0.3668600;

                    xCond[9] = 50;
                    yCond[9] = (-3.863636E-06) * Math.Pow(Temperature, 2) + 0.0007114582 * Temperature + 0.3494159;

                    xCond[10] = 55;
                    yCond[10] = (-3.382835E-06) * Math.Pow(Temperature, 2) + 0.0005967222 * Temperature + 0.3325899;

                    xCond[11] = 60;
                    yCond[11] = (-2.932242E-06) * Math.Pow(Temperature, 2) + 0.0004865076 * Temperature + 0.3167067;

                    break;
            }


            // Interpolation on Glycol happens only after all twelve entries have been evaluated at
            // the single Temperature passed in.
            return ChillerSelector.Calculator.InterpolazioneLineare(xCond, yCond, Glycol);

        }

        /// <summary>
        /// Specific heat of the mixture. Above 0% each curve is linear in temperature. For example,
        /// 30% ethylene at 10 °C gives 2.835946·10+3588.64 ≈ 3617.
        /// </summary>
        public static double CalculationThermalCap(double Temperature, glycolData.GlycolType tipoGlicole, int Glycol)
        {
            // The percentage grid is the same, and y holds the specific heat at Temperature.
            double[] xCP = new double[12], yCP = new double[12];
            switch (tipoGlicole)
            {
                case glycolData.GlycolType.Ethylene:
                    xCP[0] = 0;
                    // Water is a sixth-degree fit that gives 4219.229 at Temperature 0. The
                    // remaining entries are straight lines, so at each concentration the value
                    // changes at a fixed rate with temperature.
                    yCP[0] = (3.7561E-10) * Math.Pow(Temperature, 6) - (1.435648E-07) * Math.Pow(Temperature, 5) + (2.329878E-05) * Math.Pow(Temperature, 4) - (0.002057522) * Math.Pow(Temperature, 3) + (0.1118305) * Math.Pow(Temperature, 2) - (3.338363) * Temperature + 4219.229;

                    xCP[1] = 10;
                    // At Temperature 0, 10% ethylene gives 3936.921, below water. The slope grows
                    // with concentration, from 1.746075 here to 4.360881 at 60%.
                    yCP[1] = 1.746075 * Temperature + 3936.921;

                    xCP[2] = 15;
                    yCP[2] = 2.026623 * Temperature + 3855.050;

                    xCP[3] = 20;
                    yCP[3] = 2.301247 * Temperature + 3768.701;

                    xCP[4] = 25;
                    yCP[4] = 2.570966 * Temperature + 3679.611;

                    xCP[5] = 30;
                    yCP[5] = 2.835946 * Temperature + 3588.640;

                    xCP[6] = 35;
                    yCP[6] = 3.097109 * Temperature + 3495.868;

                    xCP[7] = 40;
                    yCP[7] = 3.354557 * Temperature + 3400.986;

                    xCP[8] = 45;
                    yCP[8] = 3.609633 * Temperature + 3303.550;

                    xCP[9] = 50;
                    yCP[9] = 3.861909 * Temperature + 3203.369;

                    xCP[10] = 55;
                    yCP[10] = 4.112626 * Temperature + 3100.682;

                    xCP[11] = 60;
                    yCP[11] = 4.360881 * Temperature + 2996.581;

                    break;
                case glycolData.GlycolType.Propylene:

                    xCP[0] = 0;
                    // This is the same water fit as in the ethylene branch.
                    yCP[0] = (3.7561E-10) * Math.Pow(Temperature, 6) - (1.435648E-07) * Math.Pow(Temperature, 5) + (2.329878E-05) * Math.Pow(Temperature, 4) - (0.002057522) * Math.Pow(Temperature, 3) + (0.1118305) * Math.Pow(Temperature, 2) - (3.338363) * Temperature + 4219.229;

                    xCP[1] = 10;
                    // At each concentration the propylene intercepts stay above the ethylene ones,
                    // for example 3792.978 against 3588.640 at 30%.
                    yCP[1] = 1.607444 * Temperature + 4042.501;

                    xCP[2] = 15;
                    yCP[2] = 1.900338 * Temperature + 3988.704;

                    xCP[3] = 20;
                    yCP[3] = 2.186364 * Temperature + 3928.828;

                    xCP[4] = 25;
                    yCP[4] = 2.468260 * Temperature + 3863.509;

                    xCP[5] = 30;
                    // Worked value for 30% propylene at Temperature 10: 27.47363 + 3792.978 ≈
                    // 3820.5. That is about 203 above the 30% ethylene value given in the summary.
                    yCP[5] = 2.747363 * Temperature + 3792.978;

                    xCP[6] = 35;
                    yCP[6] = 3.025872 * Temperature + 3717.087;

                    xCP[7] = 40;
                    yCP[7] = 3.303399 * Temperature + 3635.596;

                    xCP[8] = 45;
                    yCP[8] = 3.581355 * Temperature + 3548.188;

                    xCP[9] = 50;
                    yCP[9] = 3.858035 * Temperature + 3454.756;

                    xCP[10] = 55;
                    yCP[10] = 4.134918 * Temperature + 3355.307;

                    xCP[11] = 60;
                    yCP[11] = 4.410830 * Temperature + 3250.435;

                    break;
            }


            // No rounding is applied, so the caller receives the interpolated value unchanged.
            return ChillerSelector.Calculator.InterpolazioneLineare(xCP, yCP, Glycol);

        }

        /// <summary>
        /// Density of the mixture from the same concentration table layout. For example, water at 0
        /// °C gives about 999.9.
        /// </summary>
        public static double CalculationDensity(double Temperature, glycolData.GlycolType tipoGlicole, int Glycol)
        {
            // The percentage grid is the same, and y holds the density at Temperature.
            double[] xDens = new double[12], yDens = new double[12];
            switch (tipoGlicole)
            {
                case glycolData.GlycolType.Ethylene:
                    xDens[0] = 0;
                    // The quartic water fit has a small positive linear term and a negative square
                    // term. The value therefore rises slightly above its Temperature 0 level of
                    // 999.8959 and then falls as Temperature grows.
                    yDens[0] = (-1.341371E-07) * Math.Pow(Temperature, 4) + (4.174310E-05) * Math.Pow(Temperature, 3) - (0.007492582) * Math.Pow(Temperature, 2) + (0.04973428) * Temperature + 999.8959;

                    xDens[1] = 10;
                    // Worked value for 10% ethylene at Temperature 20: 1018.725 − 4.434838 −
                    // 0.967418 ≈ 1013.32.
                    yDens[1] = (-0.002418546) * Math.Pow(Temperature, 2) - (0.2217419) * Temperature + 1018.725;

                    xDens[2] = 15;
                    yDens[2] = (-0.0024255700) * Math.Pow(Temperature, 2) - (0.23543900) * Temperature + 1027.259;

                    xDens[3] = 20;
                    yDens[3] = (-0.002420577) * Math.Pow(Temperature, 2) - (0.2497584) * Temperature + 1035.688;

                    xDens[4] = 25;
                    yDens[4] = (-0.002429418) * Math.Pow(Temperature, 2) - (0.2635503) * Temperature + 1043.884;

                    xDens[5] = 30;
                    // Across the ethylene entries the square coefficient stays near −0.0024. The
                    // change with concentration is carried mostly by the linear term and the
                    // constant.
                    yDens[5] = (-0.002446358) * Math.Pow(Temperature, 2) - (0.2764639) * Temperature + 1051.776;

                    xDens[6] = 35;
                    yDens[6] = (-0.002426313) * Math.Pow(Temperature, 2) - (0.2929164) * Temperature + 1059.409;

                    xDens[7] = 40;
                    yDens[7] = (-0.002431395) * Math.Pow(Temperature, 2) - (0.3074252) * Temperature + 1066.799;

                    xDens[8] = 45;
                    yDens[8] = (-0.002432242) * Math.Pow(Temperature, 2) - (0.3227795) * Temperature + 1074.018;

                    xDens[9] = 50;
                    yDens[9] = (-0.002424619) * Math.Pow(Temperature, 2) - (0.3386505) * Temperature + 1081.080;

                    xDens[10] = 55;
                    yDens[10] = (-0.002428571) * Math.Pow(Temperature, 2) - (0.3543845) * Temperature + 1087.992;

                    xDens[11] = 60;
                    yDens[11] = (-0.002452005) * Math.Pow(Temperature, 2) - (0.3683837) * Temperature + 1094.625;

                    break;
                case glycolData.GlycolType.Propylene:
                    xDens[0] = 0;
                    // This is the same water fit as in the ethylene branch.
                    yDens[0] = (-1.341371E-07) * Math.Pow(Temperature, 4) + (4.174310E-05) * Math.Pow(Temperature, 3) - (0.007492582) * Math.Pow(Temperature, 2) + (0.04973428) * Temperature + 999.8959;


                    xDens[1] = 10;
                    // At equal concentration, propylene entries give lower values than ethylene
                    // ones. At Temperature 0 the 60% constants are 1058.997 against 1094.625.
                    yDens[1] = (-0.002440419) * Math.Pow(Temperature, 2) - (0.2375286) * Temperature + 1013.852;

                    xDens[2] = 15;
                    yDens[2] = (-0.002488217) * Math.Pow(Temperature, 2) - (0.2642423) * Temperature + 1020.049;

                    xDens[3] = 20;
                    yDens[3] = (-0.002516687) * Math.Pow(Temperature, 2) - (0.2909527) * Temperature + 1025.825;

                    xDens[4] = 25;
                    yDens[4] = (-0.002529941) * Math.Pow(Temperature, 2) - (0.3182533) * Temperature + 1031.245;

                    xDens[5] = 30;
                    yDens[5] = (-0.002543761) * Math.Pow(Temperature, 2) - (0.3440288) * Temperature + 1036.230;

                    xDens[6] = 35;
                    yDens[6] = (-0.002563523) * Math.Pow(Temperature, 2) - (0.3685714) * Temperature + 1040.856;

                    xDens[7] = 40;
                    yDens[7] = (-0.002570017) * Math.Pow(Temperature, 2) - (0.3929433) * Temperature + 1045.115;

                    xDens[8] = 45;
                    yDens[8] = (-0.002564370) * Math.Pow(Temperature, 2) - (0.4172741) * Temperature + 1049.069;

                    xDens[9] = 50;
                    yDens[9] = (-0.002566347) * Math.Pow(Temperature, 2) - (0.4405280) * Temperature + 1052.699;

                    xDens[10] = 55;
                    yDens[10] = (-0.002562112) * Math.Pow(Temperature, 2) - (0.4629884) * Temperature + 1056.010;

                    xDens[11] = 60;
                    yDens[11] = (-0.002544608) * Math.Pow(Temperature, 2) - (0.4863961) * Temperature + 1058.997;

                    break;
            }


            // Like the other property methods, this one takes Glycol as an integer percentage and
            // returns the interpolated value without rounding.
            return ChillerSelector.Calculator.InterpolazioneLineare(xDens, yDens, Glycol);

        }

        /// <summary>
        /// Fin-side heat transfer coefficient as a power law of air speed, chosen by tube pitch,
        /// row pitch and outside diameter. preverniciato selects 0, 1 or 2. Values are compared
        /// exactly, so any geometry not listed keeps the default of 40. The checks run in order and
        /// later matches overwrite earlier ones, so a row-pitch match wins over a tube-pitch match.
        /// </summary>
        public static double CoeffScambioAlette(double passoTubi, double passoRanghi, double dimEst, int preverniciato, double VelAria)
        {
            // Default coefficient used when no geometry or preverniciato value matches.
            double CoeffScambio = 40;
            // The comparison is an exact double test. 31.75 matches only when the caller passes
            // exactly that value, so a computed 31.7500001 misses and the default stays.
            if (passoTubi == 31.75)
            {
                if (preverniciato == 1)
                {
                    // The 0.95 and 0.96 factors scale the same base curve. As a result,
                    // preverniciato 2 gives a value about 1.05% higher than preverniciato 1 at any
                    // air speed.
                    CoeffScambio = 45.54 * Math.Pow(VelAria, 0.385) * 0.95;
                }
                else if (preverniciato == 0)
                {
                    // Worked value at VelAria 1: the power term is 1, so the coefficient is 56.6 ×
                    // 0.95 = 53.77.
                    CoeffScambio = 56.6 * Math.Pow(VelAria, 0.3) * 0.95;
                }
                else if (preverniciato == 2)
                {
                    CoeffScambio = 45.54 * Math.Pow(VelAria, 0.385) * 0.96;
                }

            }

            // This is not an else-if, but one value cannot equal both 31.75 and 30, so at most one
            // of these two blocks assigns. The row-pitch blocks below still run afterwards and can
            // overwrite either result.
            if (passoTubi == 30)
            {
                if (preverniciato == 1)
                {
                    CoeffScambio = 36.208 * Math.Pow(VelAria, 0.503);
                }
                else if (preverniciato == 0)
                {
                    // Worked value at VelAria 2: 2^0.469 ≈ 1.384, so the coefficient is about
                    // 43.329 × 1.384 ≈ 60.0.
                    CoeffScambio = 43.329 * Math.Pow(VelAria, 0.469);
                }
                else if (preverniciato == 2)
                {
                    // In this block, case 2 multiplies the case 1 curve by 1.01. The 31.75 block
                    // uses the 0.95/0.96 pair instead.
                    CoeffScambio = 36.2080 * Math.Pow(VelAria, 0.503) * 1.01;
                }
            }

            // Each row-pitch check needs both passoRanghi and dimEst to match exactly. A matching
            // pitch with any other diameter skips the block.
            if (passoRanghi == 21.65 && dimEst == 10)
            {
                if (preverniciato == 1)
                {
                    CoeffScambio = 50.109 * Math.Pow(VelAria, 0.383) * 0.95;
                }
                else if (preverniciato == 0)
                {
                    // Worked value at VelAria 1: 61.827 × 0.95 ≈ 58.74.
                    CoeffScambio = 61.827 * Math.Pow(VelAria, 0.4144) * 0.95;
                }
                else if (preverniciato == 2)
                {
                    CoeffScambio = 50.109 * Math.Pow(VelAria, 0.383) * 0.96;
                }
            }

            if (passoRanghi == 21.65 && dimEst == 8.5)
            {
                if (preverniciato == 1)
                {
                    // In this block, cases 1 and 2 use the same curve, and no scaling factor is
                    // applied.
                    CoeffScambio = 33.2978 * Math.Pow(VelAria, 0.5135);
                }
                else if (preverniciato == 0)
                {
                    CoeffScambio = 40.6705 * Math.Pow(VelAria, 0.494);
                }
                else if (preverniciato == 2)
                {
                    CoeffScambio = 33.2978 * Math.Pow(VelAria, 0.5135);
                }
            }

            // In every block, VelAria 0 makes each power law return 0, because 0 raised to a
            // positive exponent is 0. A negative VelAria with these fractional exponents makes
            // Math.Pow return NaN.
            if (passoRanghi == 19 && dimEst == 10)
            {
                if (preverniciato == 1)
                {
                    CoeffScambio = 44.2 * Math.Pow(VelAria, 0.53) * 0.95;
                }
                else if (preverniciato == 0)
                {
                    // Worked value at VelAria 1: 67.15 × 0.95 = 63.79.
                    CoeffScambio = 67.15 * Math.Pow(VelAria, 0.49) * 0.95;
                }
                else if (preverniciato == 2)
                {
                    CoeffScambio = 44.2 * Math.Pow(VelAria, 0.53) * 0.96;
                }
            }

            // This is the last check in the chain. With passoRanghi 19 and dimEst 8.5, its result
            // replaces any tube-pitch value set earlier.
            if (passoRanghi == 19 && dimEst == 8.5)
            {
                if (preverniciato == 1)
                {
                    CoeffScambio = 48.869 * Math.Pow(VelAria, 0.434) * 0.95;
                }
                else if (preverniciato == 0)
                {
                    CoeffScambio = 55.842 * Math.Pow(VelAria, 0.456) * 0.95;
                }
                else if (preverniciato == 2)
                {
                    CoeffScambio = 48.869 * Math.Pow(VelAria, 0.434) * 0.96;
                }
            }


            // A preverniciato value other than 0, 1 or 2 skips every inner assignment, so the
            // result is 40 whatever the geometry.
            return CoeffScambio;

        }

        /// <summary>
        /// Returns the kit size one step above the first listed size found in the input, searching
        /// from 4" downward. Searching from the top matters because "1\"" is contained in "1\"1/4"
        /// and "1\"1/2". 5" itself is never searched. Null input, or input with no listed size,
        /// gives "5\"".
        /// </summary>
        public static string DiametroKitConnessione(string connectionsDiameter)
        {
            // The entries are ordered from smallest to largest. The result is always the entry
            // after the match, so this order defines what "one size up" means.
            string[] diameterItems = { "3/4\"", "1\"", "1\"1/4", "1\"1/2", "2\"", "2\"1/2", "3\"", "4\"", "5\"" };
            if (connectionsDiameter != null)
            {
                // Starts one before the last entry so that i + 1 stays inside the array.
                for (int i = diameterItems.Length - 2; i >= 0; i--)
                {
                    // For every index except 0, the search runs on a copy with each 3/4" removed,
                    // because 3/4" contains 4" and would otherwise match the 4" entry. Index 0
                    // uses the untouched string so 3/4" can still be found. Example: 1"1/2 misses
                    // 4", 3", 2"1/2 and 2", matches at index 3 and returns 2". Example: 3/4"
                    // matches nothing above index 0, then matches there and returns 1".
                    if ((i > 0 ? connectionsDiameter.Replace(diameterItems[0], "") : connectionsDiameter).Contains(diameterItems[i]))
                    {
                        // Example: input 4" matches at index 7 and returns 5". Because 5" is never
                        // searched, an input of 5" falls through to the default below and also
                        // returns 5".
                        return diameterItems[i + 1];
                    }
                }
            }
            return "5\"";
        }

        /// <summary>
        /// Dry-cooler connection size from coil flow, using inclusive upper bounds. Anything above
        /// 34600 gives 4".
        /// </summary>
        public static string DiametroAttacchiDryCoolers(int coilFlow)
        {
            // The bounds are inclusive and checked from smallest upward, so 2400 gives 3/4" and
            // 2401 gives 1". Zero and negative flows also land in this first branch.
            if (coilFlow <= 2400)
            {
                return "3/4\"";
            }
            else if (coilFlow <= 4100)
            {
                return "1\"";
            }
            else if (coilFlow <= 7000)
            {
                return "1\"1/4";
            }
            else if (coilFlow <= 9000)
            {
                return "1\"1/2";
            }
            else if (coilFlow <= 14800)
            {
                // Example: every flow from 9001 to 14800 gives 2".
                return "2\"";
            }
            else if (coilFlow <= 24500)
            {
                return "2\"1/2";
            }
            else if (coilFlow <= 34600)
            {
                return "3\"";
            }
            else
            {
                return "4\"";
            }
        }

        /// <summary>
        /// Picks the inlet connection diameter in mm from refrigerant and capacity, using inclusive
        /// upper bounds. A refrigerant with no branch leaves the diameter at 0. For microchannel
        /// coils that 0 is then raised to 35.
        /// </summary>
        public static int DiametroAttacchiIngressoCondRemoti(Calculator.RefrigerantTypes refrigerant, string coilCode, int capacity)
        {
            // The value stays 0 unless one refrigerant block below assigns it. The blocks are
            // separate ifs, but they test distinct enum values, so at most one of them runs.
            int connsDiameter = 0;
            // R134a and R513A share one table. The upper bounds are inclusive: 10000 gives 12 and
            // 10001 gives 16. Zero or negative capacity gives 12.
            if (refrigerant == Calculator.RefrigerantTypes.R134a || refrigerant == Calculator.RefrigerantTypes.R513A)
            {
                if (capacity <= 10000)
                {
                    connsDiameter = 12;
                }
                else if (capacity <= 20000)
                {
                    connsDiameter = 16;
                }
                else if (capacity <= 30000)
                {
                    connsDiameter = 18;
                }
                else if (capacity <= 45000)
                {
                    connsDiameter = 22;
                }
                else if (capacity <= 70000)
                {
                    connsDiameter = 28;
                }
                else if (capacity <= 120000)
                {
                    connsDiameter = 35;
                }
                else if (capacity <= 185000)
                {
                    connsDiameter = 42;
                }
                else if (capacity <= 250000)
                {
                    connsDiameter = 48;
                }
                else if (capacity <= 315000)
                {
                    connsDiameter = 54;
                }
                else if (capacity <= 400000)
                {
                    connsDiameter = 60;
                }
                else if (capacity <= 465000)
                {
                    connsDiameter = 67;
                }
                else if (capacity <= 550000)
                {
                    connsDiameter = 70;
                }
                else if (capacity <= 665000)
                {
                    connsDiameter = 76;
                }
                else
                {
                    // Any capacity above 665000 gives 80, with no upper limit.
                    connsDiameter = 80;
                }
            }

            if (refrigerant == Calculator.RefrigerantTypes.R404A)
            {
                if (capacity <= 15000)
                {
                    connsDiameter = 12;
                }
                else if (capacity <= 30000)
                {
                    connsDiameter = 16;
                }
                else if (capacity <= 40000)
                {
                    connsDiameter = 18;
                }
                else if (capacity <= 65000)
                {
                    connsDiameter = 22;
                }
                else if (capacity <= 105000)
                {
                    connsDiameter = 28;
                }
                else if (capacity <= 170000)
                {
                    connsDiameter = 35;
                }
                else if (capacity <= 255000)
                {
                    connsDiameter = 42;
                }
                else if (capacity <= 345000)
                {
                    connsDiameter = 48;
                }
                else if (capacity <= 435000)
                {
                    connsDiameter = 54;
                }
                else if (capacity <= 550000)
                {
                    connsDiameter = 60;
                }
                else if (capacity <= 635000)
                {
                    connsDiameter = 67;
                }
                else
                {
                    connsDiameter = 70;
                }
            }

            // Example: R410A at 60000 passes the 25000, 40000 and 55000 bounds and stops at 85000,
            // giving 22. This table tops out at 54.
            if (refrigerant == Calculator.RefrigerantTypes.R410A)
            {
                if (capacity <= 25000)
                {
                    connsDiameter = 12;
                }
                else if (capacity <= 40000)
                {
                    connsDiameter = 16;
                }
                else if (capacity <= 55000)
                {
                    connsDiameter = 18;
                }
                else if (capacity <= 85000)
                {
                    connsDiameter = 22;
                }
                else if (capacity <= 135000)
                {
                    connsDiameter = 28;
                }
                else if (capacity <= 225000)
                {
                    connsDiameter = 35;
                }
                else if (capacity <= 345000)
                {
                    connsDiameter = 42;
                }
                else if (capacity <= 465000)
                {
                    connsDiameter = 48;
                }
                else
                {
                    connsDiameter = 54;
                }
            }

            // R407C, R404A, R407A and R407F all give 12 up to 15000, but their bands diverge
            // further up, so each table has to be read on its own.
            if (refrigerant == Calculator.RefrigerantTypes.R407C)
            {
                if (capacity <= 15000)
                {
                    connsDiameter = 12;
                }
                else if (capacity <= 30000)
                {
                    connsDiameter = 16;
                }
                else if (capacity <= 45000)
                {
                    connsDiameter = 18;
                }
                else if (capacity <= 65000)
                {
                    connsDiameter = 22;
                }
                else if (capacity <= 95000)
                {
                    connsDiameter = 28;
                }
                else if (capacity <= 170000)
                {
                    connsDiameter = 35;
                }
                else if (capacity <= 265000)
                {
                    connsDiameter = 42;
                }
                else if (capacity <= 355000)
                {
                    connsDiameter = 48;
                }
                else if (capacity <= 450000)
                {
                    connsDiameter = 54;
                }
                else if (capacity <= 570000)
                {
                    connsDiameter = 60;
                }
                else if (capacity <= 665000)
                {
                    connsDiameter = 67;
                }
                else
                {
                    connsDiameter = 70;
                }
            }

            if (refrigerant == Calculator.RefrigerantTypes.R422D)
            {
                if (capacity <= 15000)
                {
                    connsDiameter = 12;
                }
                else if (capacity <= 25000)
                {
                    connsDiameter = 16;
                }
                else if (capacity <= 30000)
                {
                    connsDiameter = 18;
                }
                else if (capacity <= 50000)
                {
                    connsDiameter = 22;
                }
                else if (capacity <= 75000)
                {
                    connsDiameter = 28;
                }
                else if (capacity <= 130000)
                {
                    connsDiameter = 35;
                }
                else if (capacity <= 195000)
                {
                    connsDiameter = 42;
                }
                else if (capacity <= 260000)
                {
                    connsDiameter = 48;
                }
                else if (capacity <= 325000)
                {
                    connsDiameter = 54;
                }
                else if (capacity <= 415000)
                {
                    connsDiameter = 60;
                }
                else if (capacity <= 480000)
                {
                    connsDiameter = 67;
                }
                else
                {
                    connsDiameter = 70;
                }
            }

            // Example for R22: 150000 is the inclusive bound for 35, so 150001 gives 42.
            if (refrigerant == Calculator.RefrigerantTypes.R22)
            {
                if (capacity <= 15000)
                {
                    connsDiameter = 12;
                }
                else if (capacity <= 25000)
                {
                    connsDiameter = 16;
                }
                else if (capacity <= 35000)
                {
                    connsDiameter = 18;
                }
                else if (capacity <= 55000)
                {
                    connsDiameter = 22;
                }
                else if (capacity <= 90000)
                {
                    connsDiameter = 28;
                }
                else if (capacity <= 150000)
                {
                    connsDiameter = 35;
                }
                else if (capacity <= 230000)
                {
                    connsDiameter = 42;
                }
                else if (capacity <= 315000)
                {
                    connsDiameter = 48;
                }
                else if (capacity <= 395000)
                {
                    connsDiameter = 54;
                }
                else if (capacity <= 505000)
                {
                    connsDiameter = 60;
                }
                else if (capacity <= 585000)
                {
                    connsDiameter = 67;
                }
                else
                {
                    connsDiameter = 70;
                }
            }

            if (refrigerant == Calculator.RefrigerantTypes.R407A)
            {
                if (capacity <= 15000)
                {
                    connsDiameter = 12;
                }
                else if (capacity <= 30000)
                {
                    connsDiameter = 16;
                }
                else if (capacity <= 40000)
                {
                    connsDiameter = 18;
                }
                else if (capacity <= 65000)
                {
                    connsDiameter = 22;
                }
                else if (capacity <= 100000)
                {
                    connsDiameter = 28;
                }
                else if (capacity <= 170000)
                {
                    connsDiameter = 35;
                }
                else if (capacity <= 255000)
                {
                    connsDiameter = 42;
                }
                else if (capacity <= 345000)
                {
                    connsDiameter = 48;
                }
                else if (capacity <= 430000)
                {
                    connsDiameter = 54;
                }
                else if (capacity <= 545000)
                {
                    connsDiameter = 60;
                }
                else if (capacity <= 630000)
                {
                    connsDiameter = 67;
                }
                else
                {
                    connsDiameter = 70;
                }
            }

            if (refrigerant == Calculator.RefrigerantTypes.R407F)
            {
                if (capacity <= 15000)
                {
                    connsDiameter = 12;
                }
                else if (capacity <= 25000)
                {
                    connsDiameter = 16;
                }
                else if (capacity <= 40000)
                {
                    connsDiameter = 18;
                }
                else if (capacity <= 65000)
                {
                    connsDiameter = 22;
                }
                else if (capacity <= 105000)
                {
                    connsDiameter = 28;
                }
                else if (capacity <= 180000)
                {
                    connsDiameter = 35;
                }
                else if (capacity <= 270000)
                {
                    connsDiameter = 42;
                }
                else if (capacity <= 365000)
                {
                    connsDiameter = 48;
                }
                else if (capacity <= 460000)
                {
                    connsDiameter = 54;
                }
                else if (capacity <= 580000)
                {
                    connsDiameter = 60;
                }
                else if (capacity <= 670000)
                {
                    connsDiameter = 67;
                }
                else
                {
                    connsDiameter = 70;
                }
            }

            // R1234yf and R1234ze, like R134a/R513A, go up to 80. The other tables cap at 70,
            // except R410A, which caps at 54.
            if (refrigerant == Calculator.RefrigerantTypes.R1234yf)
            {
                if (capacity <= 10000)
                {
                    connsDiameter = 12;
                }
                else if (capacity <= 20000)
                {
                    connsDiameter = 16;
                }
                else if (capacity <= 25000)
                {
                    connsDiameter = 18;
                }
                else if (capacity <= 40000)
                {
                    connsDiameter = 22;
                }
                else if (capacity <= 65000)
                {
                    connsDiameter = 28;
                }
                else if (capacity <= 115000)
                {
                    connsDiameter = 35;
                }
                else if (capacity <= 175000)
                {
                    connsDiameter = 42;
                }
                else if (capacity <= 235000)
                {
                    connsDiameter = 48;
                }
                else if (capacity <= 295000)
                {
                    connsDiameter = 54;
                }
                else if (capacity <= 380000)
                {
                    connsDiameter = 60;
                }
                else if (capacity <= 440000)
                {
                    connsDiameter = 67;
                }
                else if (capacity <= 520000)
                {
                    connsDiameter = 70;
                }
                else if (capacity <= 625000)
                {
                    connsDiameter = 76;
                }
                else
                {
                    connsDiameter = 80;
                }
            }

            // R1234ze has the narrowest low bands in this method: 12 ends at 10000 and 16 ends at
            // 15000.
            if (refrigerant == Calculator.RefrigerantTypes.R1234ze)
            {
                if (capacity <= 10000)
                {
                    connsDiameter = 12;
                }
                else if (capacity <= 15000)
                {
                    connsDiameter = 16;
                }
                else if (capacity <= 20000)
                {
                    connsDiameter = 18;
                }
                else if (capacity <= 35000)
                {
                    connsDiameter = 22;
                }
                else if (capacity <= 55000)
                {
                    connsDiameter = 28;
                }
                else if (capacity <= 95000)
                {
                    connsDiameter = 35;
                }
                else if (capacity <= 145000)
                {
                    connsDiameter = 42;
                }
                else if (capacity <= 195000)
                {
                    connsDiameter = 48;
                }
                else if (capacity <= 245000)
                {
                    connsDiameter = 54;
                }
                else if (capacity <= 315000)
                {
                    connsDiameter = 60;
                }
                else if (capacity <= 365000)
                {
                    connsDiameter = 67;
                }
                else if (capacity <= 430000)
                {
                    connsDiameter = 70;
                }
                else if (capacity <= 520000)
                {
                    connsDiameter = 76;
                }
                else
                {
                    connsDiameter = 80;
                }
            }


            // Microchannel coils accept only the sizes 35, 42, 54 and 76, so each size from the
            // table snaps into one of these bands. For example, 28 becomes 35 and 60 becomes 54.
            if (coilCode == "microcanale")
            {
                // Worked cases: 0 from an unlisted refrigerant becomes 35, 48 becomes 42, 70
                // becomes 54 and 80 becomes 76.
                if (connsDiameter <= 35)
                {
                    connsDiameter = 35;
                }
                else if (connsDiameter >= 42 && connsDiameter < 54)
                {
                    connsDiameter = 42;
                }
                else if (connsDiameter >= 54 && connsDiameter < 76)
                {
                    connsDiameter = 54;
                }
                else
                {
                    // This branch is reached for 76 and 80, and also for any value from 36 to 41,
                    // although no table above produces those values.
                    connsDiameter = 76;
                };

            }

            // For any other coilCode, including null, the tabled size is returned unchanged. The
            // string test is exact and case-sensitive.
            return connsDiameter;
        }

        /// <summary>
        /// Picks the outlet connection diameter in mm. The rules match the inlet method, including
        /// 0 for an unlisted refrigerant, but the capacity bands are per refrigerant and mostly
        /// wider.
        /// </summary>
        public static int DiametroAttacchiUscitaCondRemoti(Calculator.RefrigerantTypes refrigerant, string coilCode, int capacity)
        {
            // The default is 0 again. The refrigerant blocks come in a different order from the
            // inlet method, which has no effect because at most one of them matches.
            int connsDiameter = 0;

            // R404A, R410A, R422D, R407A and R407F use exactly the same bands as in the inlet
            // method, so their inlet and outlet sizes always come out equal.
            if (refrigerant == Calculator.RefrigerantTypes.R404A)
            {
                if (capacity <= 15000)
                {
                    connsDiameter = 12;
                }
                else if (capacity <= 30000)
                {
                    connsDiameter = 16;
                }
                else if (capacity <= 40000)
                {
                    connsDiameter = 18;
                }
                else if (capacity <= 65000)
                {
                    connsDiameter = 22;
                }
                else if (capacity <= 105000)
                {
                    connsDiameter = 28;
                }
                else if (capacity <= 170000)
                {
                    connsDiameter = 35;
                }
                else if (capacity <= 255000)
                {
                    connsDiameter = 42;
                }
                else if (capacity <= 345000)
                {
                    connsDiameter = 48;
                }
                else if (capacity <= 435000)
                {
                    connsDiameter = 54;
                }
                else if (capacity <= 550000)
                {
                    connsDiameter = 60;
                }
                else if (capacity <= 635000)
                {
                    connsDiameter = 67;
                }
                else
                {
                    connsDiameter = 70;
                }
            }

            if (refrigerant == Calculator.RefrigerantTypes.R410A)
            {
                if (capacity <= 25000)
                {
                    connsDiameter = 12;
                }
                else if (capacity <= 40000)
                {
                    connsDiameter = 16;
                }
                else if (capacity <= 55000)
                {
                    connsDiameter = 18;
                }
                else if (capacity <= 85000)
                {
                    connsDiameter = 22;
                }
                else if (capacity <= 135000)
                {
                    connsDiameter = 28;
                }
                else if (capacity <= 225000)
                {
                    connsDiameter = 35;
                }
                else if (capacity <= 345000)
                {
                    connsDiameter = 42;
                }
                else if (capacity <= 465000)
                {
                    connsDiameter = 48;
                }
                else
                {
                    connsDiameter = 54;
                }
            }

            // The R407C bands differ from its inlet table. For example, 25000 gives 12 here but 16
            // at the inlet, and this table stops at 60.
            if (refrigerant == Calculator.RefrigerantTypes.R407C)
            {
                if (capacity <= 25000)
                {
                    connsDiameter = 12;
                }
                else if (capacity <= 45000)
                {
                    connsDiameter = 16;
                }
                else if (capacity <= 65000)
                {
                    connsDiameter = 18;
                }
                else if (capacity <= 95000)
                {
                    connsDiameter = 22;
                }
                else if (capacity <= 145000)
                {
                    connsDiameter = 28;
                }
                else if (capacity <= 240000)
                {
                    connsDiameter = 35;
                }
                else if (capacity <= 365000)
                {
                    connsDiameter = 42;
                }
                else if (capacity <= 495000)
                {
                    connsDiameter = 48;
                }
                else if (capacity <= 620000)
                {
                    connsDiameter = 54;
                }
                else
                {
                    connsDiameter = 60;
                }
            }

            // Example: R134a at 100000 gives 28 here (bound 150000) against 35 at the inlet (bound
            // 120000). The largest size here is 60 instead of 80.
            if (refrigerant == Calculator.RefrigerantTypes.R134a || refrigerant == Calculator.RefrigerantTypes.R513A)
            {
                if (capacity <= 25000)
                {
                    connsDiameter = 12;
                }
                else if (capacity <= 45000)
                {
                    connsDiameter = 16;
                }
                else if (capacity <= 60000)
                {
                    connsDiameter = 18;
                }
                else if (capacity <= 95000)
                {
                    connsDiameter = 22;
                }
                else if (capacity <= 150000)
                {
                    connsDiameter = 28;
                }
                else if (capacity <= 250000)
                {
                    connsDiameter = 35;
                }
                else if (capacity <= 380000)
                {
                    connsDiameter = 42;
                }
                else if (capacity <= 515000)
                {
                    connsDiameter = 48;
                }
                else if (capacity <= 640000)
                {
                    connsDiameter = 54;
                }
                else
                {
                    connsDiameter = 60;
                }
            }

            if (refrigerant == Calculator.RefrigerantTypes.R422D)
            {
                if (capacity <= 15000)
                {
                    connsDiameter = 12;
                }
                else if (capacity <= 25000)
                {
                    connsDiameter = 16;
                }
                else if (capacity <= 30000)
                {
                    connsDiameter = 18;
                }
                else if (capacity <= 50000)
                {
                    connsDiameter = 22;
                }
                else if (capacity <= 75000)
                {
                    connsDiameter = 28;
                }
                else if (capacity <= 130000)
                {
                    connsDiameter = 35;
                }
                else if (capacity <= 195000)
                {
                    connsDiameter = 42;
                }
                else if (capacity <= 260000)
                {
                    connsDiameter = 48;
                }
                else if (capacity <= 325000)
                {
                    connsDiameter = 54;
                }
                else if (capacity <= 415000)
                {
                    connsDiameter = 60;
                }
                else if (capacity <= 480000)
                {
                    connsDiameter = 67;
                }
                else
                {
                    connsDiameter = 70;
                }
            }

            // The R22 outlet bands start at 20000 rather than 15000, and the table caps at 60.
            if (refrigerant == Calculator.RefrigerantTypes.R22)
            {
                if (capacity <= 20000)
                {
                    connsDiameter = 12;
                }
                else if (capacity <= 35000)
                {
                    connsDiameter = 16;
                }
                else if (capacity <= 45000)
                {
                    connsDiameter = 18;
                }
                else if (capacity <= 75000)
                {
                    connsDiameter = 22;
                }
                else if (capacity <= 120000)
                {
                    connsDiameter = 28;
                }
                else if (capacity <= 200000)
                {
                    connsDiameter = 35;
                }
                else if (capacity <= 300000)
                {
                    connsDiameter = 42;
                }
                else if (capacity <= 405000)
                {
                    connsDiameter = 48;
                }
                else if (capacity <= 505000)
                {
                    connsDiameter = 54;
                }
                else
                {
                    connsDiameter = 60;
                }
            }

            if (refrigerant == Calculator.RefrigerantTypes.R407A)
            {
                if (capacity <= 15000)
                {
                    connsDiameter = 12;
                }
                else if (capacity <= 30000)
                {
                    connsDiameter = 16;
                }
                else if (capacity <= 40000)
                {
                    connsDiameter = 18;
                }
                else if (capacity <= 65000)
                {
                    connsDiameter = 22;
                }
                else if (capacity <= 100000)
                {
                    connsDiameter = 28;
                }
                else if (capacity <= 170000)
                {
                    connsDiameter = 35;
                }
                else if (capacity <= 255000)
                {
                    connsDiameter = 42;
                }
                else if (capacity <= 345000)
                {
                    connsDiameter = 48;
                }
                else if (capacity <= 430000)
                {
                    connsDiameter = 54;
                }
                else if (capacity <= 545000)
                {
                    connsDiameter = 60;
                }
                else if (capacity <= 630000)
                {
                    connsDiameter = 67;
                }
                else
                {
                    connsDiameter = 70;
                }
            }

            if (refrigerant == Calculator.RefrigerantTypes.R407F)
            {
                if (capacity <= 15000)
                {
                    connsDiameter = 12;
                }
                else if (capacity <= 25000)
                {
                    connsDiameter = 16;
                }
                else if (capacity <= 40000)
                {
                    connsDiameter = 18;
                }
                else if (capacity <= 65000)
                {
                    connsDiameter = 22;
                }
                else if (capacity <= 105000)
                {
                    connsDiameter = 28;
                }
                else if (capacity <= 180000)
                {
                    connsDiameter = 35;
                }
                else if (capacity <= 270000)
                {
                    connsDiameter = 42;
                }
                else if (capacity <= 365000)
                {
                    connsDiameter = 48;
                }
                else if (capacity <= 460000)
                {
                    connsDiameter = 54;
                }
                else if (capacity <= 580000)
                {
                    connsDiameter = 60;
                }
                else if (capacity <= 670000)
                {
                    connsDiameter = 67;
                }
                else
                {
                    connsDiameter = 70;
                }
            }

            // Above 755000, R1234yf ends at 76 here, while its inlet table ends at 80.
            if (refrigerant == Calculator.RefrigerantTypes.R1234yf)
            {
                if (capacity <= 15000)
                {
                    connsDiameter = 12;
                }
                else if (capacity <= 30000)
                {
                    connsDiameter = 16;
                }
                else if (capacity <= 40000)
                {
                    connsDiameter = 18;
                }
                else if (capacity <= 65000)
                {
                    connsDiameter = 22;
                }
                else if (capacity <= 100000)
                {
                    connsDiameter = 28;
                }
                else if (capacity <= 170000)
                {
                    connsDiameter = 35;
                }
                else if (capacity <= 260000)
                {
                    connsDiameter = 42;
                }
                else if (capacity <= 350000)
                {
                    connsDiameter = 48;
                }
                else if (capacity <= 435000)
                {
                    connsDiameter = 54;
                }
                else if (capacity <= 550000)
                {
                    connsDiameter = 60;
                }
                else if (capacity <= 640000)
                {
                    connsDiameter = 67;
                }
                else if (capacity <= 755000)
                {
                    connsDiameter = 70;
                }
                else
                {
                    connsDiameter = 76;
                }
            }

            // Above 795000, R1234ze ends at 70 here.
            if (refrigerant == Calculator.RefrigerantTypes.R1234ze)
            {
                if (capacity <= 20000)
                {
                    connsDiameter = 12;
                }
                else if (capacity <= 40000)
                {
                    connsDiameter = 16;
                }
                else if (capacity <= 50000)
                {
                    connsDiameter = 18;
                }
                else if (capacity <= 80000)
                {
                    connsDiameter = 22;
                }
                else if (capacity <= 125000)
                {
                    connsDiameter = 28;
                }
                else if (capacity <= 215000)
                {
                    connsDiameter = 35;
                }
                else if (capacity <= 320000)
                {
                    connsDiameter = 42;
                }
                else if (capacity <= 435000)
                {
                    connsDiameter = 48;
                }
                else if (capacity <= 540000)
                {
                    connsDiameter = 54;
                }
                else if (capacity <= 690000)
                {
                    connsDiameter = 60;
                }
                else if (capacity <= 795000)
                {
                    connsDiameter = 67;
                }
                else
                {
                    connsDiameter = 70;
                }
            }

            // Same band snapping as for the inlet connection.
            if (coilCode == "microcanale")
            {
                // The same snapping applies here: 60, 67 and 70 become 54, and 76 stays 76.
                if (connsDiameter <= 35)
                {
                    connsDiameter = 35;
                }
                else if (connsDiameter >= 42 && connsDiameter < 54)
                {
                    connsDiameter = 42;
                }
                else if (connsDiameter >= 54 && connsDiameter < 76)
                {
                    connsDiameter = 54;
                }
                else
                {
                    connsDiameter = 76;
                };

            }

            return connsDiameter;

        }

        /// <summary>
        /// Chooses the pressure-equipment category from the refrigerant and the connection size.
        /// Below the refrigerant's size limit, 50 or 46, it gives Art3_Par3; otherwise it gives
        /// Cat_I. The microchannel coil is always Art3_Par3. connections must be a boxed int, or
        /// the cast throws.
        /// </summary>
        public static Calculator.PEDcertifications PEDcategory(Calculator.RefrigerantTypes refrigerant, string coilCode, object connections)
        {
            // Refrigerants with no branch below keep Cat_I.
            Calculator.PEDcertifications PED = Calculator.PEDcertifications.Cat_I;

            // Each listed refrigerant unboxes connections with (int). A refrigerant without a
            // block below never reads connections at all, so any object, even null, then yields
            // Cat_I or the microchannel result.
            if (refrigerant == Calculator.RefrigerantTypes.R134a || refrigerant == Calculator.RefrigerantTypes.R513A)
            {
                // The test is strictly less-than. In this group 48 gives Art3_Par3, while 50 gives
                // Cat_I.
                if ((int)connections < 50)
                {
                    PED = Calculator.PEDcertifications.Art3_Par3;
                }
            }

            if (refrigerant == Calculator.RefrigerantTypes.R404A)
            {
                if ((int)connections < 50)
                {
                    PED = Calculator.PEDcertifications.Art3_Par3;
                }
            }

            if (refrigerant == Calculator.RefrigerantTypes.R407C)
            {
                // With the 46 limit, 42 gives Art3_Par3 for R407C and 48 gives Cat_I.
                if ((int)connections < 46)
                {
                    PED = Calculator.PEDcertifications.Art3_Par3;
                }
            }


            // R407C, R410A, R407A, R407F, R422D and R22 use the 46 limit. R134a, R513A, R404A,
            // R1234yf and R1234ze use 50.
            if (refrigerant == Calculator.RefrigerantTypes.R410A)
            {
                if ((int)connections < 46)
                {
                    PED = Calculator.PEDcertifications.Art3_Par3;
                }
            }

            if (refrigerant == Calculator.RefrigerantTypes.R407A)
            {
                if ((int)connections < 46)
                {
                    PED = Calculator.PEDcertifications.Art3_Par3;
                }
            }

            if (refrigerant == Calculator.RefrigerantTypes.R407F)
            {
                if ((int)connections < 46)
                {
                    PED = Calculator.PEDcertifications.Art3_Par3;
                }
            }

            if (refrigerant == Calculator.RefrigerantTypes.R422D)
            {
                if ((int)connections < 46)
                {
                    PED = Calculator.PEDcertifications.Art3_Par3;
                }
            }

            if (refrigerant == Calculator.RefrigerantTypes.R22)
            {
                if ((int)connections < 46)
                {
                    PED = Calculator.PEDcertifications.Art3_Par3;
                }
            }

            if (refrigerant == Calculator.RefrigerantTypes.R1234yf)
            {
                if ((int)connections < 50)
                {
                    PED = Calculator.PEDcertifications.Art3_Par3;
                }
            }

            if (refrigerant == Calculator.RefrigerantTypes.R1234ze)
            {
                if ((int)connections < 50)
                {
                    PED = Calculator.PEDcertifications.Art3_Par3;
                }
            }

            // This overrides any result from the refrigerant branches.
            if (coilCode == "microcanale")
            {
                // For a listed refrigerant the cast above runs first. A connections value that is
                // not a boxed int therefore throws before this line, even though the answer would
                // be Art3_Par3.
                PED = Calculator.PEDcertifications.Art3_Par3;
            }

            return PED;
        }



        /// <summary>
        /// Result of calcSpraySystem. It holds the spray system count, outlet air temperature and
        /// water flow. Count and flow stay 0 when no airflow is given.
        /// </summary>
        public struct SpraySystem
        {

            /// <summary>
            /// This is 0 when no positive airflow is given, and otherwise one of 1, 2, 3, 4 or 6.
            /// </summary>
            public int numero_spraysystem;
            /// <summary>
            /// This field is always filled, whether or not an airflow is given, and holds a value
            /// rounded up to a tenth of a degree.
            /// </summary>
            public double OutletAirTemperature;
            /// <summary>
            /// This field holds a whole multiple of 5, because the demand is rounded up to a
            /// multiple of 5 before the cast.
            /// </summary>
            public int WaterFlow;
        }

        /// <summary>
        /// Estimates the outlet air temperature of an adiabatic water spray by holding enthalpy
        /// constant. It then sizes the water flow and the number of spray systems for the given
        /// airflow.
        /// </summary>
        public static SpraySystem calcSpraySystem(double tempAriaDrybulb, double umidAriaPrimaSpray, double portataAriaMacchinaConSpray = 0)
        {
            SpraySystem results;
            // new SpraySystem() zeroes every field. This is what leaves the count and the flow at
            // 0 when the airflow branch is skipped.
            results = new SpraySystem();

            double outletAirTemp;

            // The fixed outlet humidity is used for every outlet guess. The inlet humidity affects
            // the outlet state only through the enthalpy target.
            double outletRelativeHumidity = 80;
            // Standard atmospheric pressure in Pa. It is used for both the inlet humidity ratio
            // and the guessed outlet humidity ratio.
            double P = 101325;
            // Saturation vapour pressure in Pa from an exponential fit in °C. For example, at 25
            // °C this gives 1000·e^(16.6536−4030.183/260) ≈ 3.17 kPa.
            double Pvs_1 = 1000 * Math.Exp(16.6536 - (4030.183 / (tempAriaDrybulb + 235)));
            // Humidity ratio in g/kg dry air at standard pressure. The relative humidity is a
            // percentage, so 50 means 0.5. A value that makes the denominator zero or negative
            // gives an infinite or negative result.
            double p_1 = (0.622 * (umidAriaPrimaSpray / 100) * Pvs_1) / (P - (umidAriaPrimaSpray / 100) * Pvs_1) * 1000;
            // Moist-air enthalpy in kJ/kg from dry-bulb temperature and humidity ratio. This is
            // the constant-enthalpy target for the spray process.
            double inletEnthalpy = (1.005 * tempAriaDrybulb) + ((p_1 / 1000) * (2501.3 + 1.82 * tempAriaDrybulb));
            // Polynomial in inlet enthalpy that gives a starting outlet temperature for the search
            // below, so the upward scan does not begin from zero.
            double x = (-5.134377e-13 * Math.Pow(inletEnthalpy, 6)) + (4.651848e-10 * Math.Pow(inletEnthalpy, 5)) - (1.807704e-07 * Math.Pow(inletEnthalpy, 4)) + (4.023722e-05 * Math.Pow(inletEnthalpy, 3)) - (0.005923231 * Math.Pow(inletEnthalpy, 2)) + (0.6900102 * inletEnthalpy) - 5.999171;
            // p_Guess starts at 0 because it is read after the loop for the water demand. It holds
            // the outlet humidity ratio of the last temperature tried.
            double Pvs_Guess, p_Guess = 0;
            double hCalculatedGuess = 0;
            // h starts far from any realistic enthalpy, so the loop runs at least once whenever
            // inletEnthalpy is positive. With a negative inletEnthalpy the relative error is
            // negative, the test passes at once, and the loop never runs: the outlet temperature
            // stays at x − 0.01 and p_Guess stays 0. A zero inletEnthalpy makes the error
            // infinite, so the loop runs to its cap.
            double h = 100000;
            // Pass counter, held as a double and compared against 30000.
            double i = 0;
            // Starts 0.01 below the fitted guess so that the first loop pass evaluates exactly x.
            outletAirTemp = x - 0.01;
            // Iterates upward in 0.01 steps from the polynomial starting guess until the computed
            // enthalpy is within 0.1% of the inlet enthalpy, capped at 30001 passes. If no match
            // is found, the last temperature reached is kept. Because the search only moves
            // upward, a starting guess already above the answer never converges.
            while (!(Math.Abs(h - inletEnthalpy) / inletEnthalpy * 100 < 0.1) && i <= 30000)
            {
                // Worked case: at 25 °C and 50% inlet humidity, p_1 ≈ 9.88 g/kg and inletEnthalpy
                // ≈ 50.3 kJ/kg. The loop stops at the first outlet temperature whose enthalpy at
                // 80% humidity lies within about ±0.05 of 50.3.
                outletAirTemp = outletAirTemp + 0.01;
                // The saturation fit is the same one used for the inlet, evaluated now at the
                // trial outlet temperature.
                Pvs_Guess = 1000 * Math.Exp(16.6536 - (4030.183 / (outletAirTemp + 235)));
                // The humidity term here is outletRelativeHumidity (80) taken as a percentage, not the
                // inlet humidity. The outlet state is therefore evaluated at a fixed 80% relative
                // humidity.
                p_Guess = ((0.622 * (outletRelativeHumidity / 100) * Pvs_Guess) / (P - (outletRelativeHumidity / 100) * Pvs_Guess) * 1000);
                // The enthalpy formula is the same one used for the inlet, so the search compares
                // like with like.
                hCalculatedGuess = 1.005 * outletAirTemp + p_Guess / 1000 * (2501.3 + 1.82 * (outletAirTemp));
                // h carries this pass's enthalpy into the while test.
                h = hCalculatedGuess;
                i++;
            }

            // Rounds the outlet temperature up to the next tenth of a degree. For example, 21.63
            // becomes 21.7.
            results.OutletAirTemperature = Math.Round(Math.Ceiling(outletAirTemp * 10) / 10, 2);

            // With zero or negative airflow, WaterFlow and numero_spraysystem keep their default
            // of 0. Only the outlet temperature is filled in.
            if (portataAriaMacchinaConSpray > 0)
            {
                // Quadratic fit in dry-bulb temperature, used as the air mass per unit volume. At
                // 0 °C it is about 1.293.
                double airDensity = 0.00001431369 * Math.Pow(tempAriaDrybulb, 2) - 0.004722877 * tempAriaDrybulb + 1.292968;

                // Water demand equals airflow times an air density factor times the rise in
                // humidity ratio, expressed in kg/kg. It is rounded up to the next multiple of 5.
                // For example, a result of 1147.2 becomes 1150.
                double totalWater = Math.Ceiling(portataAriaMacchinaConSpray * airDensity * Math.Abs(p_Guess - p_1) / 1000 / 5) * 5;

                // Math.Abs makes a fall in humidity ratio count the same as a rise. Worked case:
                // airflow 20000, airDensity about 1.184 at 25 °C and a 4 g/kg rise give 94.7,
                // which rounds up to 95. The rounding here only turns that whole multiple of 5
                // into an int.
                results.WaterFlow = (int)Math.Round(totalWater, 0);

                // Maximum water flow handled by one spray system. The count steps 1 to 4 per
                // multiple of this value, then jumps straight to 6 above 4600. Five is never
                // returned.
                int maxFlow = 1150;

                // Examples: 1150 gives 1, 1151 gives 2, 3450 gives 3 and 4601 gives 6.
                if (results.WaterFlow <= maxFlow)
                {
                    results.numero_spraysystem = 1;
                }

                else if (results.WaterFlow > maxFlow && results.WaterFlow <= 2 * maxFlow)
                {
                    results.numero_spraysystem = 2;
                }

                else if (results.WaterFlow > 2 * maxFlow && results.WaterFlow <= 3 * maxFlow)
                {
                    results.numero_spraysystem = 3;
                }

                else if (results.WaterFlow > 3 * maxFlow && results.WaterFlow <= 4 * maxFlow)
                {
                    results.numero_spraysystem = 4;
                }

                else
                {
                    results.numero_spraysystem = 6;
                }

            }

            // The struct is returned by value, so the caller gets its own copy of the three
            // fields.
            return results;
        }

        /// <summary>
        /// Totals the per-fan power and current over all fans. The result holds power rounded to a
        /// whole number first, then current rounded to 2 decimals.
        /// </summary>
        public static Tuple<double, double> FansElectricalData(double absorbedPower, double absorbedCurrent, int fanNumber)
        {
            double fansConsum;
            double fansCurr;

            // Math.Round with no mode rounds halves to even. A current total of 3.125 therefore
            // becomes 3.12, and a power total of 2.5 on the next line becomes 2.
            fansCurr = Math.Round(absorbedCurrent * fanNumber, 2);
            // Example: 550 per fan × 4 fans gives 2200. A zero or negative fanNumber gives a zero
            // or negative total, since nothing checks it.
            fansConsum = Math.Round(absorbedPower * fanNumber, 0);

            // Item1 is the power total and Item2 the current total, in the same order as the
            // arguments.
            return new Tuple<double, double>(fansConsum, fansCurr);
        }


        /// <summary>
        /// Finds the airflow and face speed where the fan curve meets the coil pressure drop. The
        /// evaporative panel drop and a Kair correction are applied when relevant.
        /// </summary>
        public static void CalculationAirFlow(ref Calculator.sRCDC unit, out double airFlow, out double frontSpeed)
        {
            // The search starts at a face velocity of 0.5. The step is added before use, so the
            // first pass evaluates 0.5001.
            double tempVel = 0.5;
            int counter = 1;
            // delta starts above the 0.1 threshold so the first loop runs at least once.
            double delta = 100;

            // This holds the per-fan airflow from the last pass of whichever loop ran last. The
            // Kair step below builds on that value, so both loops must finish before it.
            double VelAriaSuCoil = 0;
            double p_aria = 0;
            double p_tubi = 0;
            // Raises the coil face velocity in 0.0001 steps from 0.5 until the fan curve pressure
            // minus the coil drop is at most 0.1. This is the operating point. The loop is capped
            // at 100000 steps, so the velocity never goes past about 10.5. If the curves cross
            // below 0.5, the loop stops on its first pass.
            while (!(delta <= 0.1) && counter <= 100000)
            {
                tempVel += 0.0001;
                // Turns face velocity into airflow per fan in m³/h. It uses coil height times pipe
                // length in mm², times velocity times 3600, times 1e-6, divided by fans per coil.
                // A zero N_coil or zero fan count gives a division by zero, which yields infinity
                // or NaN.
                VelAriaSuCoil = unit.Exchangers.H_coil * unit.Exchangers.pipesLength * tempVel * 3600 * 0.000001 / (((double)unit.Fans.Number / unit.Exchangers.N_coil));
                // The cubic coefficients are ordered from highest power to lowest, the same order
                // CalculatePolynomial uses.
                p_aria = Math.Pow(tempVel, 3) * unit.Exchangers.polynomial[0] + Math.Pow(tempVel, 2) * unit.Exchangers.polynomial[1] + tempVel * unit.Exchangers.polynomial[2] + unit.Exchangers.polynomial[3];
                // The Fans polynomial is evaluated at the per-fan airflow, while p_aria uses the
                // Exchangers polynomial at the face velocity. Worked airflow: H_coil 1000 and
                // pipesLength 2000 at velocity 2 give 2e6 × 2 × 3600 × 1e-6 = 14400. With 4 fans
                // on 2 coils that is divided by 2, giving 7200 per fan.
                p_tubi = Math.Pow(VelAriaSuCoil, 3) * unit.Fans.polynomial_Drops[0] + Math.Pow(VelAriaSuCoil, 2) * unit.Fans.polynomial_Drops[1] + VelAriaSuCoil * unit.Fans.polynomial_Drops[2] + unit.Fans.polynomial_Drops[3];

                // A positive delta above 0.1 means the Fans-polynomial value still exceeds the
                // Exchangers value by more than the tolerance, so the velocity keeps rising.
                delta = p_tubi - p_aria;
                counter++;
            }

            //SUBTRACT THE AIR VELOCITY BECAUSE OF THE VELOCITIES GENERATED BY THE OXYVAP ON THE EXCHANGER -
            if (unit.Results.OxyVap.isOnBoard)
            {
                // Resets delta above the threshold so that the second loop runs at least once.
                delta = 10000;
                // The counter restarts at 0, so the descent gets its own budget of 100001 steps,
                // whatever the first loop used.
                counter = 0;

                // With the evaporative panel on board, the velocity steps back down from the first
                // operating point. It stops when the coil drop plus the panel drop reaches the fan
                // curve. This extra resistance lowers the velocity.
                while (!(delta <= 0.1) && counter <= 100000)
                {
                    tempVel -= 0.0001;
                    // AdiabaticPanels supplies the panel drop at the current face velocity, using
                    // the panel area from the fan data. The drop is added on the Exchangers side
                    // of the balance.
                    double deltaP_OxyVap = AdiabaticPanels.OxyVapDeltaP(tempVel, unit.Fans.OxyVap_CustomData.Area);

                    // The airflow and polynomial formulas are the same as in the first loop,
                    // recomputed at the lowered velocity.
                    VelAriaSuCoil = unit.Exchangers.H_coil * unit.Exchangers.pipesLength * tempVel * 3600 * 0.000001 / (((double)unit.Fans.Number / unit.Exchangers.N_coil));
                    p_aria = Math.Pow(tempVel, 3) * unit.Exchangers.polynomial[0] + Math.Pow(tempVel, 2) * unit.Exchangers.polynomial[1] + tempVel * unit.Exchangers.polynomial[2] + unit.Exchangers.polynomial[3];
                    p_tubi = Math.Pow(VelAriaSuCoil, 3) * unit.Fans.polynomial_Drops[0] + Math.Pow(VelAriaSuCoil, 2) * unit.Fans.polynomial_Drops[1] + VelAriaSuCoil * unit.Fans.polynomial_Drops[2] + unit.Fans.polynomial_Drops[3];

                    // The sign is reversed from the first loop. Here the loop stops once the
                    // Exchangers value plus the panel drop is no more than 0.1 above the
                    // Fans-polynomial value.
                    delta = p_aria + deltaP_OxyVap - p_tubi;
                    counter++;
                }

            }


            double Val_Kair;
            Val_Kair = unit.Fans.Kair;

            // The Kair correction is fixed at 1.010 when the panel is on board. A custom Kair
            // above 0.1, set after this, overrides both that value and the fan's own Kair.
            if (unit.Results.OxyVap.isOnBoard)
            {
                Val_Kair = 1.010;
            }

            if (unit.Results.Fans.customKair > 0.1)
            {
                Val_Kair = unit.Results.Fans.customKair;
            }

            // The correction scales the per-fan airflow from the last loop pass, after both loops,
            // so it is applied once to the final operating point. Worked value: 7200 per fan with
            // Kair 1.01 becomes 7272.
            VelAriaSuCoil = VelAriaSuCoil * Val_Kair;

            // Total airflow equals the flow per fan times the fan count. The two N_coil factors
            // cancel.
            airFlow = VelAriaSuCoil * ((double)unit.Fans.Number / unit.Exchangers.N_coil) * unit.Exchangers.N_coil;
            // Recomputes the face velocity from the corrected airflow, so the reported front speed
            // includes the Kair factor.
            tempVel = airFlow / (unit.Exchangers.H_coil * unit.Exchangers.pipesLength * 3600 * 0.000001 * unit.Exchangers.N_coil);

            // Rounds the airflow up to the next multiple of 50 m³/h. For example, 12321 becomes
            // 12350.
            airFlow = Math.Ceiling(airFlow / 50);
            // Worked continuation: 7272 per fan × 4 fans = 29088. Then ceil(29088 / 50) = 582, and
            // 582 × 50 = 29100. The (int) cast only drops the fractional part of a value that is
            // already whole.
            airFlow = (int)(Math.Round(airFlow * 50, 0));
            // frontSpeed comes from the airflow as it was before the two rounding lines, so it
            // does not exactly match the returned airFlow. In the example it is 29088 / 14400 =
            // 2.02.
            frontSpeed = tempVel;
        }

        /// <summary>
        /// Evaluates a polynomial whose coefficients run from the highest power down to the
        /// constant. For example, {2,3,4} at X=2 gives 2·4+3·2+4=18. A NaN input or a null array
        /// returns 0, and an empty array also returns 0.
        /// </summary>
        public static double CalculatePolynomial(double X, double[] polynomial)
        {
            double result = 0;
            int exponent = 0;

            // Only NaN is tested for X. An infinite X, or NaN or infinite coefficients, pass
            // through and can produce infinity or NaN.
            if (double.IsNaN(X) || polynomial == null)
            {
                return 0;
            }

            // The first coefficient gets the highest power. exponent counts down once per term and
            // reaches 0 on the last term.
            exponent = polynomial.Length - 1;
            for (int term = 0; term < polynomial.Length; term++)
            {
                // The post-decrement uses the current exponent and then lowers it. Math.Pow(X, 0)
                // is 1 even when X is 0, so the constant term is always added unchanged. Example:
                // {1, 0, -4} at X = 3 gives 9 + 0 − 4 = 5.
                result += polynomial[term] * Math.Pow(X, exponent--);
            }

            return result;
        }
    }
}
