using System;

namespace Aldenex.RalvaNo
{
    /// <summary>
    /// Value type; copies share the coeffCorrPower array, so changing an element through one copy
    /// shows in all of them.
    /// </summary>
    [Serializable]
    public struct PerformanceHeat
    {
        /// <summary>Heating capacity - nominal condition (KW)
        /// dati da Copy - (in passato chiamato pptNom)</summary>
        public double nominalPower;

        /// <summary>
        /// Dati da performance - Copy [1-2]
        /// </summary>
        public double powerRX;

        /// <summary>Flow rate - nominal condition (l/h) // for wind rating
        /// dati da Performance - Copy [1-2]</summary>
        public double nominalWaterFlow;

        /// <summary>Pressure Drop, only for cold water calculations - nominal condition (kPa)
        /// /// dati da Copy 1 - (in passato chiamato dpcNelp)</summary>
        public double nominalPressureDrop;

        /// <summary>Flow rate air current - nominal condition (m3/h)
        /// dati da Copy 1 - (in passato chiamato piAriaNom)</summary>
        public double nominalAirFlow;

        /// <summary>Heating capacity Maximum - (KW)
        /// dati da Copy 1 - (in passato chiamato pptMax)</summary>
        public double powerMax;

        /// <summary>Heating capacity Minimum - (KW)
        /// dati da Copy 1 - (in passato chiamato pptMin)</summary>
        public double powerMin;

        // in tabella copt abbiamo i coefficienti di correzione tot e sens in funzione delle condizioni di temperatura di immissione aria e delle condizioni di temperatura ingresso aqua del gruppo
        // multipliers correction coefficients Eta 16

        /// <summary>Multiplier coefficient totaleCaptation Power Cooling Capacity for oversizing or Undersize
        /// dati da Copy 1</summary>
        public double[] coeffCorrPower;
    }
}
