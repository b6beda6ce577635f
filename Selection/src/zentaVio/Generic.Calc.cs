using System;
using Newtonsoft.Json;

namespace zentaVio
{
    public static partial class Generic
    {
        /// <summary>Relative humidity of the air of the heating rating points (EN 14511: 7 °C dry bulb, 6 °C wet bulb).</summary>
        const double HEATING_AIR_RH = 87;

        /// <summary>The AHRI standard the part loads (IPLV) of 50 Hz units follow: 551/591, the SI one, unless set otherwise.</summary>
        public static FloatingDot.Certifications AHRI_RULE_FOR_50HZ = FloatingDot.Certifications.AHRI_551;

        /// <summary>The wet-bulb temperature of heating air at the given dry-bulb temperature.</summary>
        public static double CalculateWetAirTemperature(double dryBulb) => new Aldenex.Utilities.RelativeHumidityCalculator().CalculateTemperatureWB(dryBulb, HEATING_AIR_RH);

        /// <summary>
        /// SCOP from the seasonal space heating efficiency ηs (%), EU 813/2013: ηs = SCOP / 2.5 − 3% (− 5% more for
        /// water or brine source heat pumps).
        /// </summary>
        public static double CalculateSCOP(double etas, bool waterSource = false) => (etas + 3 + (waterSource ? 5 : 0)) * 2.5 / 100;

        /// <summary>SEER from the seasonal space cooling efficiency ηs,c (%), EU 2016/2281: ηs,c = SEER / 2.5 − 3%.</summary>
        public static double CalculateSEER(double etas) => (etas + 3) * 2.5 / 100;

        /// <summary>True when both objects are equal or hold the same values (of the same type).</summary>
        public static bool DeepCompare(object a, object b)
        {
            if (Equals(a, b)) return true;
            if (a == null || b == null || a.GetType() != b.GetType()) return false;
            return JsonConvert.SerializeObject(a) == JsonConvert.SerializeObject(b);
        }

        /// <summary>The text encrypted with the pass phrase key, as the services that receive it read it.</summary>
        public static string EncryptString(string text, string key) => Aldenex.Utilities.StringCipher.Encrypt(text, key);

        /// <summary>Quantities of the unit symbols of the program: their indexes in Common.Usymb (the order of Common.ForceUnits).</summary>
        public static class Units
        {
            public enum Type { Frequency = 27, Distance_mm = 28, Distance = 30, Distance_FT = 32, Area = 36, Volume = 37, SoundLevel = 39, RelativeHumidity = 42, ConnectionDiameter = 43, Adimensional = 44 }
        }
    }
}
