using System;

namespace Aldenex.RalvaNo
{
    /// <summary>
    /// Value type: copying a PerformanceCool copies the numbers, but the two coefficient arrays are
    /// shared references between copies.
    /// </summary>
    [Serializable]
    public struct PerformanceCool
    {
        /// <summary>Cooling Capacity - nominal condition (KW)
        /// dati da Copy - (in passato chiamato pptNom)</summary>
        public double nominalPowerTotal;

        /// <summary>Sensible Cooling Capacity - nominal condition (KW)
        /// dati da Copy - (in passato chiamato psNom)</summary>
        public double nominalPowerSensible;

        /// <summary>Flow rate air current - nominal condition (m³/h) // for wind rating
        /// dati da Performance - Copy [1-2] - numero prestazioni
        /// scenario aria consegnata uguale ad aria trattata</summary>
        public double nominalWaterFlow;

        /// <summary>Pressure Drop, only for cold water calculations - nominal condition (kPa)
        /// /// dati da Copy 1 - (in passato chiamato dpcNelp)</summary>
        public double nominalPressureDrop;

        /// <summary>Flow rate air current - nominal condition (m3/h)
        /// dati da Copy 1 - (in passato chiamato piAriaNom)</summary>
        public double nominalAirFlow;

        /// <summary>Cooling capacity Minimum - (KW)
        /// dati da Copy 1 - (in passato chiamato pptMin)</summary>
        public double powerTotalMin;

        /// <summary>Cooling capacity Maximum - (KW)
        /// dati da Copy 1 - (in passato chiamato pptMax)</summary>
        public double powerTotalMax;

        /// <summary>Cooling capacity sensible Minimum (KW)
        /// dati da Copy 1 - (in passato chiamato psMin)</summary>
        public double powerSensibleMin;

        /// <summary>Cooling capacity sensible Maximum - (KW)
        /// dati da Copy 1 - (in passato chiamato psMax)</summary>
        public double powerSensibleMax;

        // in tabella copt abbiamo i coefficienti di correzione tot e sens in funzione delle condizioni di temperatura di immissione aria e delle condizioni di temperatura ingresso aqua del gruppo
        // multipliers correction coefficients Eta 16

        /// <summary>Multiplier coefficient totaleCaptation Power Cooling Capacity for oversizing or Undersize
        /// dati da Copy 1</summary>
        public double[] coeffCorrPowerTotal;

        /// <summary>Multiplier coefficient sensible Power Cooling Capacity for oversizing or Undersize
        /// dati da Copy 1 - sia sensibile che totale</summary>
        public double[] coeffCorrPowerSensible;
    }
}
