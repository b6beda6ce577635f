/*
 * Converts a raw value for one quantity from a source measure system into a target one and renders
 * it as text; SignificantDigits rounds a number to a fixed count of significant digits. The
 * constructor takes its defaults from Generic.AldenexSystem and the session's application system.
 * SetConversions and ParseCertifications can then change the systems and the certification.
 * Convert picks a unit pair by the base Units value and stores the result in Value, Symbol, format
 * and what, which ToString and RoundedValue read later. Under an AHRI certification with the
 * matching target system, ToString either fixes the temperature decimals or hands the value to
 * SignificantDigits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace zentaVio
{
   public class FloatingDot
   {
      /// <summary>
      /// Starts with no certification and a one-decimal format, so ToString before any Convert
      /// prints Value 0 as "0.0".
      /// </summary>
      public FloatingDot()
      {
         Certification = Certifications.None;
         format = "0.0";

         // Convert reads both systems, so any SetConversions call must come before Convert to take
         // effect.
         from_system = Generic.AldenexSystem;
         to_system = MySession.Current.AppSystem;
      }

      /// <summary>
      /// Set directly or by ParseCertifications; Convert and ToString act on the AHRI values only
      /// when the target system matches them.
      /// </summary>
      public Certifications Certification { get; set; }

      /// <summary>
      /// Filled by Convert from the chosen unit, or from valnoLio.Selection for voltage, current,
      /// frequency and percentage.
      /// </summary>
      public string Symbol { get; internal set; }
      /// <summary>
      /// The converted value, or the input itself for the quantities Convert passes through
      /// unchanged.
      /// </summary>
      public Double Value { get; internal set; }
      /// <summary>
      /// Counts the characters after the first '.' in format as decimal places: with "0.00" and
      /// Value 3.14159 it returns 3.14, and with "000" it rounds to a whole number. Math.Round with
      /// no mode rounds midpoints to even.
      /// </summary>
      public Double RoundedValue
      {
         get
         {
            int decimalPlaces = 0;
            if (format.Contains("."))
            {
               decimalPlaces = format.Substring(format.IndexOf(".") + 1).Length;
            }
            return Math.Round(Value, decimalPlaces);
         }
      }

      /// <summary>
      /// Set by Convert, but ToString may overwrite it for AHRI temperatures or forced decimals,
      /// and that change stays for later ToString calls and for RoundedValue.
      /// </summary>
      private string format;
      /// <summary>
      /// Base quantity of the last conversion that produced a result; ToString indexes
      /// ahri_standard with it.
      /// </summary>
      private Units what;
      private Generic.MeasureSystem from_system;
      private Generic.MeasureSystem to_system;

      /// <summary>
      /// Goes through the overload that uses the current culture with no forced decimals.
      /// </summary>
      public string ToString()
      { return ToString(-1); }
      /// <summary>real: the value as it is, without the unit's format (0 °C gives "0", not "0.0").</summary>
      public string ToString(int forceDecimals = -1, bool real = false)
      { return real ? Value.ToString() : ToString(System.Globalization.CultureInfo.CurrentCulture, forceDecimals); }
      /// <summary>
      /// Same as passing forceDecimals -1, which keeps the stored format.
      /// </summary>
      public string ToString(IFormatProvider provider)
      { return ToString(provider, -1); }
      /// <summary>
      /// The AHRI rules run first, then forceDecimals, then .NET custom formatting of Value with
      /// format.
      /// </summary>
      public string ToString(IFormatProvider provider, int forceDecimals)
      {
         // AHRI 550 rules apply only when the target system is imperial.
         if (Certification == Certifications.AHRI_550 && to_system.UsedMeasureSystem == Generic.MeasureSystems.Imperial)
         {
            if (what == Units.AirTemperature
               || what == Units.WaterTemperature)
            {
               // Pads "0." with as many zeros as the table gives for that quantity: AirTemperature
               // (index 6) gives "0.0", WaterTemperature (index 8) gives "0.00". The code then
               // goes on to the forceDecimals step, which can still replace these decimals.
               format = "0."; format = format.PadRight(format.Length + ahri_standard[(int)what], '0');
            }
            else if ((int)what < 15)
            {
              // AHRI 550 in imperial units formats every unit below index 15 with the table's
              // significant digits, always with the provider's decimal separator. This bypasses
              // forceDecimals and format.
              return SignificantDigits.Format(Value, ahri_standard[(int)what], true, true, true, false).Replace(System.Globalization.NumberFormatInfo.InvariantInfo.NumberDecimalSeparator, System.Globalization.NumberFormatInfo.GetInstance(provider).NumberDecimalSeparator);               
            }
         }
         else if (Certification == Certifications.AHRI_551 && to_system.UsedMeasureSystem == Generic.MeasureSystems.International)
         {
            // AHRI 551 uses the same table and the same two paths, but only when the target system
            // is International.
            if (what == Units.AirTemperature
               || what == Units.WaterTemperature)
            {
                  // Same padding as the AHRI 550 temperature branch, so a water temperature again
                  // gets "0.00".
                  format = "0."; format = format.PadRight(format.Length + ahri_standard[(int)what], '0');
            }
            else if ((int)what < 15)
            {
               // Same significant-digit path as under AHRI 550, here for SI output.
               return SignificantDigits.Format(Value, ahri_standard[(int)what], true, true, true, false).Replace(System.Globalization.NumberFormatInfo.InvariantInfo.NumberDecimalSeparator, System.Globalization.NumberFormatInfo.GetInstance(provider).NumberDecimalSeparator);
            }
         }

         // Keeps the integer part of format and appends exactly forceDecimals zeros: "0.0" with 3
         // becomes "0.000".
         if (forceDecimals >= 0)
         {
            format = format.Split('.')[0];
            format += ".".PadRight(forceDecimals + 1, '0');
         }
         // Applies the format with the provider's culture, so the decimal separator follows the
         // provider.
         return Value.ToString(format, provider);
      }

      /// <summary>
      /// Appends a space and Symbol; with an empty Symbol the text ends in a trailing space.
      /// </summary>
      public string ToString(bool withSymbol)
      { return ToString(System.Globalization.CultureInfo.CurrentCulture) + (withSymbol ? " " + Symbol : ""); }
      public string ToString(bool withSymbol, IFormatProvider provider)
      { return ToString(provider) + (withSymbol ? " " + Symbol : ""); }

      /// <summary>
      /// Resets the source to Generic.AldenexSystem, so only the target changes.
      /// </summary>
      public void SetConversions(Generic.MeasureSystem toSystem)
      {
         from_system = Generic.AldenexSystem;
         to_system = toSystem;
      }
      public void SetConversions(Generic.MeasureSystem fromSystem, Generic.MeasureSystem toSystem)
      {
         from_system = fromSystem;
         to_system = toSystem;
      }

      /// <summary>
      /// An empty or null language falls back to the session's application language. ConvertInit is
      /// called only for a language the session reports as supported; otherwise nothing happens.
      /// </summary>
      public void SetLocalization(string language = null)
      {
         if (String.IsNullOrEmpty(language))
            language = MySession.Current.oLang.Application;
         if (MySession.Current.oLang.IsSupported(language, Generic.LanguageObject.WhichArea.Application))
            Generic.ConvertInit(language);
      }

      /// <summary>
      /// The base members are numbered 0 to 38 in order; each alias below equals a base value, so
      /// Convert and ToString only ever see base values. The chiller block 0 to 14 matches the 15
      /// entries of ahri_standard, which is why ToString tests (int)what &lt; 15.
      /// </summary>
      public enum Units
      {
         // CHILLER (14 variables)(includes basic information) /////////
         CoolingCapacity_chiller,
         CoolingPower_chiller,
         CoolingCOP_chiller,

         HeatingCapacity_chiller,
         HeatingPower_chiller,
         HeatingCOP_chiller,

         AirTemperature,
         FanPower, // (at Pext=0) now coincident with CoolingPower_chiller

         WaterTemperature,
         WaterFlow,
         WaterPressureDrops,
         Fouling,

         Altitude,
         Voltage,
         Frequency,

         // TERMINAL (7 variables)(includes additional information) /////////
         AirFlow,
         FanRevolution,
         AirPressureDrops,
         AirEffectivePressure,

         WaterVolume,
         SpaceVolume,
         WaterEffectivePressure,

         Length,
         Weight,

         CoolingCapacity_terminal,
         CoolingPower_terminal,
         CoolingCOP_terminal,
         HeatingCapacity_terminal,
         HeatingPower_terminal,
         HeatingCOP_terminal,

      // ELECTRIC HEATER /////////
      Current,

      // DEHUMIDIFIER////////
      Percentage,

      BoxMethod,
      AirSpeed,
      WaterSpeed,
      WaterTemperatureDiff,
      WaterMass,
      AirTemperatureDiff,
      LengthMeters, // a length given in metres (heights above sea level, distances)

      // The names the screens use, each for the quantity its callers convert
      Capacity = CoolingCapacity_chiller, CoolingCapacity = CoolingCapacity_chiller, Power = CoolingCapacity_chiller, KW = CoolingCapacity_chiller, Power_kW = CoolingCapacity_chiller, Effect_kW = CoolingCapacity_chiller, C0 = CoolingCapacity_chiller, float3Decimal = CoolingCapacity_chiller,
      HeatingCapacity = HeatingCapacity_chiller, Kcal_H = HeatingCapacity_chiller, C3 = HeatingCapacity_chiller, E = HeatingCapacity_chiller,
      CoolingPower = CoolingPower_chiller, PowerInput = CoolingPower_chiller, kW = CoolingPower_chiller, AbsorbedPower_kW = CoolingPower_chiller, Effect_kWx = CoolingPower_chiller,
      HeatingPower = HeatingPower_chiller, HeatingPowerInput = HeatingPower_chiller,
      /// <summary>
      /// None resolves to CoolingCOP_chiller, so passing Units.None converts as a cooling
      /// efficiency.
      /// </summary>
      Efficiency = CoolingCOP_chiller, Efficiency2 = CoolingCOP_chiller, EER = CoolingCOP_chiller, C2 = CoolingCOP_chiller, None = CoolingCOP_chiller,
      COP = HeatingCOP_chiller, HeatingCOP = HeatingCOP_chiller, HeatingEfficiency = HeatingCOP_chiller, COPw = HeatingCOP_chiller, C5 = HeatingCOP_chiller, C = HeatingCOP_chiller, float5Decimal = HeatingCOP_chiller,
      HeatPower = HeatingCapacity_terminal, ElectricPower = CoolingPower_terminal, W = CoolingPower_terminal, PowerW = CoolingPower_terminal, HeatingElectricPower = HeatingPower_terminal,
      /// <summary>
      /// F and Celsius both resolve to AirTemperature, so the alias name does not pick the scale;
      /// the target system's AirTemperature unit does.
      /// </summary>
      Temperature = AirTemperature, Temperature_OutdoorUnit = AirTemperature, Temperature_C = AirTemperature, TEMP = AirTemperature, Celsius = AirTemperature, degC = AirTemperature, F = AirTemperature,
      /// <summary>
      /// Fahrenheit and degC_delta resolve to WaterTemperature and are converted like any water
      /// temperature.
      /// </summary>
      Temperature2 = WaterTemperature, Temp = WaterTemperature, Temperature_Water = WaterTemperature, WATER = WaterTemperature, D = WaterTemperature, D3 = WaterTemperature, degC_delta = WaterTemperature, Fahrenheit = WaterTemperature,
      TemperatureDiff = WaterTemperatureDiff, DeltaTemperature = WaterTemperatureDiff, NA = WaterTemperatureDiff,
      Flow = WaterFlow, FlowRate = WaterFlow, WaterFlow_Q = WaterFlow, WaterFlow_m3f = WaterFlow,
      AirFlow_QV = AirFlow, AirFlow_m3f = AirFlow, m3H = AirFlow, H = AirFlow,
      WaterDrops = WaterPressureDrops, DropPressure = WaterPressureDrops, WaterPressure = WaterPressureDrops, Temperature_DT = WaterPressureDrops,
      Pressure = WaterEffectivePressure, Other = WaterEffectivePressure,
      Prevalenza = AirEffectivePressure, AirPressure = AirEffectivePressure, Pa = AirEffectivePressure, K = AirEffectivePressure,
      Humidity = Percentage, RelativeHumidity = Percentage, RelativeHumidity_Perc = Percentage,
      AmperageFLA = Current, ElectricityCurrent_A = Current, AngularSpeed = FanRevolution, Velocity_rpm = FanRevolution,
      MediumSmall = Length, LengthMillimeters = Length, FanDiameter = Length, Weight_Kg = Weight, Volume = SpaceVolume,
      Length_m = LengthMeters, Length_M2 = LengthMeters, Distance = LengthMeters,
      };

      /// <summary>
      /// In this class Eurovent is only recorded; Convert and ToString act only on the two AHRI
      /// values.
      /// </summary>
      public enum Certifications
      {
         None,
         AHRI_550,
         AHRI_551,
         Eurovent
      }
      /// <summary>
      /// Indexed by the base Units value from 0 to 14. Each entry is the count of significant
      /// digits for that quantity, or, for the two temperatures, the count of decimal places.
      /// </summary>
      int[] ahri_standard = { 4, 4, 4, 4, 4, 4, 1, 4, 2, 4, 3, 3, 3, 3, 3 }; // COP, 550/590, SI metric, 2022.07

      /// <summary>
      /// Parses the certification for units
      /// </summary>
      /// <param name="certifications">The certifications of the unit</param>
      public void ParseCertifications(string[] certifications)
      {
         // A null array leaves the current certification unchanged.
         if (certifications == null)
            return;

         // The tests run in order and later matches overwrite earlier ones, so AHRI 551 wins over
         // AHRI 550, which wins over Eurovent. Matching is exact and case-sensitive.
         Certification = Certifications.None;
         if (certifications.Contains("EUROVENT"))
            Certification = Certifications.Eurovent;
         if (certifications.Contains("AHRI-air-550") || certifications.Contains("AHRI-water-550"))
            Certification = Certifications.AHRI_550;
         if (certifications.Contains("AHRI-air-551") || certifications.Contains("AHRI-water-551"))
            Certification = Certifications.AHRI_551;
      }

      /// <summary>
      /// Resets the outputs, picks the unit pair for the base value of what, and stores the
      /// converted value, symbol and format. The default what is the kW alias, that is
      /// CoolingPower_chiller.
      /// </summary>
      public void Convert(Double value, Units what = Units.kW)
      {
         UnitsConversion.Unit some_unit = null;

         // If no branch below yields a result, Value stays 0, Symbol stays empty, format stays
         // "0", and the previous what is kept.
         format = "0"; Symbol = ""; Value = 0.0;

         // For AHRI 551 in SI, forces the target efficiency units to kW/kW and fouling to m²K/kW
         // before the COP and fouling branches read them.
         if (to_system.UsedMeasureSystem == Generic.MeasureSystems.International
            && Certification == Certifications.AHRI_551)
         {
            to_system.CoolingCOP_Chiller = UnitsConversion.Unit.Efficiency.KiloWattPerKiloWatt;
            to_system.HeatingCOP_Chiller = UnitsConversion.Unit.Efficiency.KiloWattPerKiloWatt;
            to_system.Fouling = UnitsConversion.Unit.Fouling.SquareMetersForKelvinPerKiloWatt;
         }

         #region UnitsConversion index
         // 0 - CoolingCapacity_chiller
         // 1 - CoolingPower_chiller
         // 2 - CoolingCOP_chiller
         // 3 - HeatingCapacity_chiller
         // 4 - HeatingPower_chiller
         // 5 - HeatingCOP_chiller
         // 6 - AirTemperature
         // 7 - FanPower
         // 8 - WaterTemperature
         // 9 - WaterFlow
         // 10 - WaterPressureDrops
         // 11 - Fouling
         // 12 - Altitude
         // 13 - Voltage
         // 14 - Frequency
         // 15 - AirFlow
         // 16 - FanRevolution
         // 17 - AirPressureDrops
         // 18 - AirEffectivePressure
         // 19 - WaterVolume
         // 20 - SpaceVolume
         // 21 - WaterEffectivePressure
         // 22 - Length
         // 23 - Weight
         // 24 - CoolingCapacity_terminal
         // 25 - CoolingPower_terminal
         // 26 - CoolingCOP_terminal
         // 27 - HeatingCapacity_terminal
         // 28 - HeatingPower_terminal
         // 29 - HeatingCOP_terminal
         // 30 - Current
         // 31 - Percentage
         #endregion

         #region TERMINAL (7 variables)
         if (what == Units.CoolingCapacity_terminal)
         {
            some_unit = Generic.ConvertTo(value, from_system.CoolingCapacity_Terminal, to_system.CoolingCapacity_Terminal);

         }
         if (what == Units.HeatingCapacity_terminal)
         {
            some_unit = Generic.ConvertTo(value, from_system.HeatingCapacity_Terminal, to_system.HeatingCapacity_Terminal);
         }
         if (what == Units.CoolingPower_terminal)
         {
            some_unit = Generic.ConvertTo(value, from_system.CoolingAbsorbedPower_Terminal, to_system.CoolingAbsorbedPower_Terminal);
         }
         if (what == Units.HeatingPower_terminal)
         {
            some_unit = Generic.ConvertTo(value, from_system.HeatingAbsorbedPower_Terminal, to_system.HeatingAbsorbedPower_Terminal);
         }
         if (what == Units.CoolingCOP_terminal)
         {
            some_unit = Generic.ConvertTo(value, from_system.CoolingCOP_Terminal, to_system.CoolingCOP_Terminal);
         }
         if (what == Units.HeatingCOP_terminal)
         {
            some_unit = Generic.ConvertTo(value, from_system.HeatingCOP_Terminal, to_system.HeatingCOP_Terminal);
         }
         #endregion

         #region CHILLER (14 variables)/////////
         // The tests are separate ifs, not else-ifs; since each base value is tested once and
         // aliases share base values, at most one branch runs.
         if (what == Units.CoolingCapacity_chiller)
         {
            some_unit = Generic.ConvertTo(value, from_system.CoolingCapacity_Chiller, to_system.CoolingCapacity_Chiller);

         }
         if (what == Units.HeatingCapacity_chiller)
         {
            some_unit = Generic.ConvertTo(value, from_system.HeatingCapacity_Chiller, to_system.HeatingCapacity_Chiller);
         }
         if (what == Units.CoolingPower_chiller)
         {
            some_unit = Generic.ConvertTo(value, from_system.CoolingAbsorbedPower_Chiller, to_system.CoolingAbsorbedPower_Chiller);
         }
         if (what == Units.HeatingPower_chiller)
         {
            some_unit = Generic.ConvertTo(value, from_system.HeatingAbsorbedPower_Chiller, to_system.HeatingAbsorbedPower_Chiller);
         }
         if (what == Units.CoolingCOP_chiller)
         {
            some_unit = Generic.ConvertTo(value, from_system.CoolingCOP_Chiller, to_system.CoolingCOP_Chiller);
         }
         if (what == Units.HeatingCOP_chiller)
         {
            some_unit = Generic.ConvertTo(value, from_system.HeatingCOP_Chiller, to_system.HeatingCOP_Chiller);
         }
         if (what == Units.WaterTemperature)
         {
            some_unit = Generic.ConvertTo(value, from_system.WaterTemperature, to_system.WaterTemperature);
         }
         if (what == Units.WaterTemperatureDiff)
         {
            some_unit = Generic.ConvertTo(value, from_system.WaterTemperatureDiff, to_system.WaterTemperatureDiff);
         }
         if (what == Units.WaterFlow)
         {
            some_unit = Generic.ConvertTo(value, from_system.WaterFlow, to_system.WaterFlow);
         }
         if (what == Units.WaterMass)
         {
            some_unit = Generic.ConvertTo(value, from_system.WaterMass, to_system.WaterMass);
         }
         if (what == Units.WaterPressureDrops)
         {
            some_unit = Generic.ConvertTo(value, from_system.WaterPressureDrops, to_system.WaterPressureDrops);
         }
         if (what == Units.WaterEffectivePressure)
         {
            some_unit = Generic.ConvertTo(value, from_system.WaterEffectivePressure, to_system.WaterEffectivePressure);
         }
         if (what == Units.Fouling)
         {
            some_unit = Generic.ConvertTo(value, from_system.Fouling, to_system.Fouling);
         }
         if (what == Units.WaterVolume)
         {
            some_unit = Generic.ConvertTo(value, from_system.WaterVolume, to_system.WaterVolume);
         }
         if (what == Units.WaterSpeed)
         {
            some_unit = Generic.ConvertTo(value, from_system.WaterSpeed, to_system.WaterSpeed);
         }
         if (what == Units.FanPower)
         {
            // Fan power is converted with the chiller's cooling absorbed-power units.
            some_unit = Generic.ConvertTo(value, from_system.CoolingAbsorbedPower_Chiller, to_system.CoolingAbsorbedPower_Chiller);
         }
         if (what == Units.AirTemperature)
         {
            some_unit = Generic.ConvertTo(value, from_system.AirTemperature, to_system.AirTemperature);
         }
         if (what == Units.AirTemperatureDiff)
         {
            some_unit = Generic.ConvertTo(value, from_system.AirTemperatureDiff, to_system.AirTemperatureDiff);
         }
         if (what == Units.AirFlow)
         {
            some_unit = Generic.ConvertTo(value, from_system.AirFlow, to_system.AirFlow);
         }
         if (what == Units.AirPressureDrops)
         {
            some_unit = Generic.ConvertTo(value, from_system.AirPressureDrops, to_system.AirPressureDrops);
         }
         if (what == Units.AirEffectivePressure)
         {
            some_unit = Generic.ConvertTo(value, from_system.AirEffectivePressure, to_system.AirEffectivePressure);
         }
         if (what == Units.FanRevolution)
         {
            some_unit = Generic.ConvertTo(value, from_system.FanRevolution, to_system.FanRevolution);
         }
         if (what == Units.SpaceVolume)
         {
            some_unit = Generic.ConvertTo(value, from_system.SpaceVolume, to_system.SpaceVolume);
         }
         if (what == Units.AirSpeed)
         {
            some_unit = Generic.ConvertTo(value, from_system.AirSpeed, to_system.AirSpeed);
         }
         // The input is taken as millimetres; a metric target keeps millimetres, any other target
         // gets inches.
         if (what == Units.Altitude || what == Units.BoxMethod)
         {
            if (to_system.IsMetricLength())
               some_unit = Generic.ConvertTo(value, UnitsConversion.Unit.Length.Millimeter, UnitsConversion.Unit.Length.Millimeter);
            else
               some_unit = Generic.ConvertTo(value, UnitsConversion.Unit.Length.Millimeter, UnitsConversion.Unit.Length.Inch);
         }
         // The input is taken as metres and becomes feet when the target length is not metric.
         if (what == Units.LengthMeters)
            some_unit = Generic.ConvertTo(value, UnitsConversion.Unit.Length.Meter, to_system.IsMetricLength() ? UnitsConversion.Unit.Length.Meter : UnitsConversion.Unit.Length.Foot);
         if (what == Units.Length)
         {
            some_unit = Generic.ConvertTo(value, from_system.Length, to_system.Length);
         }
         if (what == Units.Weight)
         {
            some_unit = Generic.ConvertTo(value, from_system.Weight, to_system.Weight);
         }
         // Voltage, current, frequency and percentage are not converted: Value is the input, and
         // the symbol comes from valnoLio.Selection. The format "000" pads 5 to "005".
         if (what == Units.Voltage)
         {
            this.what = what;
               format = "000"; Symbol = valnoLio.Selection.MSU_V; Value = value;
         }
         if (what == Units.Current)
         {
            this.what = what;
            format = "0.0";
            Symbol = valnoLio.Selection.MSU_A; Value = value;
         }
         if (what == Units.Frequency)
         {
            this.what = what;
            // "00" prints a 50 as "50" and a 5 as "05".
            format = "00";
            Symbol = valnoLio.Selection.MSU_Hz; Value = value;
         }
         if (what == Units.Percentage)
         {
            this.what = what;
            format = "0";
            Symbol = valnoLio.Selection.MSU_Percentage; Value = value;
         }
         #endregion

         // Copies format, symbol and value from the converted unit; this is the only place what is
         // set for converted quantities.
         if (some_unit != null)
         {
            this.what = what;
            format = some_unit.UnitFormat;
            Symbol = some_unit.UnitSymbol; Value = some_unit.FullValue;
         }
      }
   }

   // DIGITS NUMBER FORMAT //
   public static class SignificantDigits
   {
      /// <summary>
      /// Used when a Format call does not ask for the invariant separator; since it is public and
      /// static, any assignment changes it for every caller.
      /// </summary>
      public static String DecimalSeparator;

      /// <summary>
      /// Captures the separator of the thread that first uses the class; later culture changes do
      /// not update it.
      /// </summary>
      static SignificantDigits()
      {
         DecimalSeparator = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
      }

      /// <summary>
      /// Returns number rounded to digits significant digits as plain decimal text, without
      /// exponent notation. Callers in this file pass invariant true and then swap in their
      /// provider's separator.
      /// </summary>
      public static string Format(double number, int digits, bool
        invariant = false, bool formatZeroAlso = true, bool
        showTrailingZeros = true, bool alwaysShowDecimalSeparator = false)
      {
         // NaN and infinities are returned through double.ToString with the current culture.
         if (double.IsNaN(number) || double.IsInfinity(number))
            return number.ToString();
         string decimalSeparator = DecimalSeparator;
         if (invariant) decimalSeparator = System.Globalization.NumberFormatInfo.InvariantInfo.NumberDecimalSeparator;

         string sign = "";
         string integerPart = "0";
         string decimalPart = "";
         string result;
         // Zero skips this block, so digits is validated only for non-zero input.
         if (number != 0)
         {
            if (digits < 1)
               throw new ArgumentException("The digits parameter must be greater than zero.");
            // Formats the magnitude and adds the minus sign back at the end.
            if (number < 0)
            {
               sign = "-";
               number = Math.Abs(number);
            }

            // Builds a format of digits '#' placeholders followed by E0, so the scientific string
            // is expected to hold digits mantissa characters, then 'E', then the exponent.
            string exponent = string.Format("{0:" + new string('#', digits) + "E0}", number);
            // For the string "500E-3" with digits 3, the significand is "500" and the power is -3.
            string significand = exponent.Substring(0, digits);
            int numberOfDigitsToRestore = Int32.Parse(exponent.Substring(digits + 1));

            StringBuilder numberString = new StringBuilder(significand);
            // Trims trailing zeros and raises the power to match: "500" with -3 becomes "5" with
            // -1. This loop ends because the significand of a non-zero number has a non-zero
            // digit.
            if (!showTrailingZeros)
            {
               while (numberString[numberString.Length - 1] == '0')
               {
                  numberString.Length--;
                  numberOfDigitsToRestore++;
               }
            }
            int decimalIndex = 0;
            // If length plus power is below 1, the value is under 1, so leading zeros are added
            // and the point goes after the first digit. "500" with -3 gives "0500" and decimal
            // index 1, so "0.500"; "5" with -1 gives "05", so "0.5".
            if (numberString.Length + numberOfDigitsToRestore < 1)
            {
               numberString.Insert(0, "0", 1 - numberString.Length -
                 numberOfDigitsToRestore);
               decimalIndex = 1;
            }
            else if (numberOfDigitsToRestore > 0)
            {
               // A positive power appends zeros and leaves no decimals: "123" with 1 gives "1230".
               numberString.Append('0', numberOfDigitsToRestore);
               decimalIndex = numberString.Length;
            }
            else decimalIndex = numberString.Length + numberOfDigitsToRestore;
            integerPart = numberString.ToString();
            // Splits at the decimal index: "123" with -1 gives index 2, so "12" and "3", printed
            // as "12.3".
            if (decimalIndex < integerPart.Length)
            {
               decimalPart = integerPart.Substring(decimalIndex);
               integerPart = integerPart.Remove(decimalIndex);
            }
         }
         else if (number == 0 & formatZeroAlso & showTrailingZeros)
         { decimalPart = string.Empty.PadLeft(digits, '0'); }
         // Zero reaches here with "0" as integer part. Only when formatZeroAlso and
         // showTrailingZeros are both true does it get digits zeros as decimals, so digits 3
         // prints "0.000"; otherwise it prints "0".
         result = sign + integerPart;
         // With alwaysShowDecimalSeparator, a result with no decimals still ends in the separator
         // and "0": "1230" becomes "1230.0".
         if (decimalPart == "")
         { if (alwaysShowDecimalSeparator) result += decimalSeparator + "0"; }
         else result += decimalSeparator + decimalPart;
         return result;
      }

   }
}
