using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnitsConversion;

namespace zentaVio
{
    public static partial class Generic
    {
        /// <summary>The units the data and the calculations are written in.</summary>
        public static MeasureSystem AldenexSystem = new MeasureSystem(MeasureSystems.Aldenex);

        /// <summary>
        /// A measure system: the unit of each quantity the program shows. A value: a screen that takes the application's
        /// or the user's system has its own copy, so switching it to SI or Imperial leaves those as they are.
        /// </summary>
        public struct MeasureSystem
        {
            /// <summary>The systems the user may choose (their order is the order of the menu).</summary>
            public enum Systems
            {
                /// <summary>
                /// The names after Russian are aliases and share the values of the five choices.
                /// </summary>
                International, Imperial, Customized, Mixed, Russian,
                INTERNATIONAL_SYSTEM = International, SI = International, Metric = International,
                IMPERIAL_SYSTEM = Imperial, USA = Imperial, American = Imperial, Inch = Imperial,
                USERDEFINED_SYSTEM = Customized, User = Customized, UserStd = Customized, Custom = Customized, Personalized = Customized
            }

            public MeasureSystems UsedMeasureSystem;
            public Unit.Temperature WaterTemperature, AirTemperature;
            public Unit.TemperatureDiff WaterTemperatureDiff, AirTemperatureDiff;
            public Unit.FlowRate WaterFlow, AirFlow;
            public Unit.FlowMass WaterMass;
            public Unit.Pressure WaterPressureDrops, WaterEffectivePressure, AirPressureDrops, AirEffectivePressure;
            public Unit.Power CoolingCapacity_Chiller, HeatingCapacity_Chiller, CoolingAbsorbedPower_Chiller, HeatingAbsorbedPower_Chiller,
                CoolingCapacity_Terminal, HeatingCapacity_Terminal, CoolingAbsorbedPower_Terminal, HeatingAbsorbedPower_Terminal;
            public Unit.Efficiency CoolingCOP_Chiller, HeatingCOP_Chiller, CoolingCOP_Terminal, HeatingCOP_Terminal;
            public Unit.Fouling Fouling;
            public Unit.Length Length;
            public Unit.Weight Weight;
            public Unit.Volume WaterVolume, SpaceVolume;
            public Unit.Revolution FanRevolution;
            public Unit.Speed WaterSpeed, AirSpeed;

            /// <summary>
            /// new MeasureSystem() runs this, but default(MeasureSystem) and the elements of a new
            /// array do not: every field of those holds its enum's zero value.
            /// </summary>
            public MeasureSystem() { SetInternationalSystem(); }
            public MeasureSystem(MeasureSystems system)
            {
                // Every other system, such as ImperialMixed, Metric or RUS, gets the international
                // units.
                if (system == MeasureSystems.Imperial) SetImperialSystem();
                else if (system == MeasureSystems.Aldenex) SetAldenexSystem();
                else if (system == MeasureSystems.UserDefined) SetDefaultUserSystem();
                else SetInternationalSystem();
            }

            /// <summary>
            /// True for Millimeter and for every Unit.Length value below it; the order of that enum
            /// decides.
            /// </summary>
            public bool IsMetricLength() => Length <= Unit.Length.Millimeter;

            /// <summary>The units of the data: W, l/h, kPa (water), Pa (air), m³/h (air), mm, kg.</summary>
            public void SetAldenexSystem()
            {
                // Differs from the international system in water flow (l/h instead of m³/h),
                // chiller powers (W instead of kW) and the units of COP and fouling.
                Set(MeasureSystems.Aldenex, Unit.Temperature.Celsius, Unit.TemperatureDiff.Kelvin, Unit.FlowRate.LiterPerHour, Unit.FlowRate.CubicMeterPerHour,
                    Unit.FlowMass.KilogramPerSecond, Unit.Pressure.KiloPascal, Unit.Pressure.Pascal, Unit.Power.Watt, Unit.Power.Watt, Unit.Power.Watt,
                    Unit.Efficiency.WattPerWatt, Unit.Fouling.SquareMetersForKelvinPerWatt, Unit.Length.Millimeter, Unit.Weight.Kilogram,
                    Unit.Volume.Liter, Unit.Volume.CubicMeter, Unit.Revolution.RevolutionPerMinute, Unit.Speed.MeterPerSecond);
            }

            public void SetInternationalSystem()
            {
                Set(MeasureSystems.International, Unit.Temperature.Celsius, Unit.TemperatureDiff.Kelvin, Unit.FlowRate.CubicMeterPerHour, Unit.FlowRate.CubicMeterPerHour,
                    Unit.FlowMass.KilogramPerSecond, Unit.Pressure.KiloPascal, Unit.Pressure.Pascal, Unit.Power.KiloWatt, Unit.Power.KiloWatt, Unit.Power.Watt,
                    Unit.Efficiency.KiloWattPerKiloWatt, Unit.Fouling.SquareMetersForKelvinPerKiloWatt, Unit.Length.Millimeter, Unit.Weight.Kilogram,
                    Unit.Volume.Liter, Unit.Volume.CubicMeter, Unit.Revolution.RevolutionPerMinute, Unit.Speed.MeterPerSecond);
            }

            public void SetImperialSystem()
            {
                // The chiller capacities are in tons of refrigeration while their absorbed powers
                // stay in kW.
                Set(MeasureSystems.Imperial, Unit.Temperature.Fahrenheit, Unit.TemperatureDiff.Fahrenheit, Unit.FlowRate.USGallonPerMinute, Unit.FlowRate.CubicFootPerMinute,
                    Unit.FlowMass.PoundPerSecond, Unit.Pressure.FeetOfWater, Unit.Pressure.InchOfWaterColumn, Unit.Power.TonOfRefrigeration, Unit.Power.KiloWatt, Unit.Power.BtuPerHour,
                    Unit.Efficiency.BtuPerWatt, Unit.Fouling.HoursForSquareFeetForFahrenheitPerBtu, Unit.Length.Inch, Unit.Weight.Pound,
                    Unit.Volume.USGallon, Unit.Volume.CubicFoot, Unit.Revolution.RevolutionPerMinute, Unit.Speed.MilePerHour);
            }

            /// <summary>The user's own system starts as the international one.</summary>
            public void SetDefaultUserSystem()
            {
                SetInternationalSystem();
                // Set first writes International, so the user system must be marked after it.
                UsedMeasureSystem = MeasureSystems.UserDefined;
            }

            void Set(MeasureSystems system, Unit.Temperature t, Unit.TemperatureDiff dt, Unit.FlowRate water, Unit.FlowRate air, Unit.FlowMass mass,
                Unit.Pressure waterP, Unit.Pressure airP, Unit.Power capacity, Unit.Power absorbed, Unit.Power terminal, Unit.Efficiency cop,
                Unit.Fouling fouling, Unit.Length length, Unit.Weight weight, Unit.Volume waterV, Unit.Volume spaceV, Unit.Revolution rev, Unit.Speed speed)
            {
                UsedMeasureSystem = system;
                // One unit per parameter covers both the cooling and heating fields, or both water
                // and air, of a pair.
                WaterTemperature = AirTemperature = t;
                WaterTemperatureDiff = AirTemperatureDiff = dt;
                WaterFlow = water; AirFlow = air; WaterMass = mass;
                WaterPressureDrops = WaterEffectivePressure = waterP;
                AirPressureDrops = AirEffectivePressure = airP;
                CoolingCapacity_Chiller = HeatingCapacity_Chiller = capacity;
                CoolingAbsorbedPower_Chiller = HeatingAbsorbedPower_Chiller = absorbed;
                // terminal sets all four terminal powers, capacities and absorbed alike.
                CoolingCapacity_Terminal = HeatingCapacity_Terminal = CoolingAbsorbedPower_Terminal = HeatingAbsorbedPower_Terminal = terminal;
                CoolingCOP_Chiller = HeatingCOP_Chiller = CoolingCOP_Terminal = HeatingCOP_Terminal = cop;
                Fouling = fouling; Length = length; Weight = weight;
                WaterVolume = waterV; SpaceVolume = spaceV; FanRevolution = rev; WaterSpeed = AirSpeed = speed;
            }

            /// <summary>
            /// Every public field whose type is an enum declared in Unit; UsedMeasureSystem is left
            /// out, as its type belongs to Generic. A new field of that kind joins the saved text
            /// by itself, and older texts without it then fail to load.
            /// </summary>
            static FieldInfo[] Quantities => typeof(MeasureSystem).GetFields().Where(f => f.FieldType.IsEnum && f.FieldType.DeclaringType == typeof(Unit)).ToArray();

            /// <summary>The units of the system as text ("WaterTemperature=1;..."), for the settings.</summary>
            public string SaveCustomization() { object units = this; return string.Join(";", Quantities.Select(f => f.Name + "=" + (int)f.GetValue(units))); }

            /// <summary>Reads the units written by SaveCustomization; false (and nothing changed) when the text is not such.</summary>
            public bool LoadCustomization(string text)
            {
                if (string.IsNullOrEmpty(text)) return false;
                // Pieces without exactly one "=" are dropped; a name written twice makes
                // ToDictionary throw ArgumentException.
                var values = text.Split(';').Select(p => p.Split('=')).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
                FieldInfo[] fields = Quantities;
                // Every field is checked before any is set, so a text that fails changes nothing.
                if (fields.Any(f => !values.ContainsKey(f.Name) || !int.TryParse(values[f.Name], out int code) || !Enum.IsDefined(f.FieldType, code)))
                    return false;
                // SetValue on a struct works on a boxed copy: the fields are set on one box and
                // copied back into this.
                object units = this;
                foreach (FieldInfo f in fields) f.SetValue(units, Enum.ToObject(f.FieldType, int.Parse(values[f.Name])));
                this = (MeasureSystem)units;
                // Loaded units always make a user-defined system, whatever system they came from.
                UsedMeasureSystem = MeasureSystems.UserDefined;
                return true;
            }
        }

        #region conversions
        /// <summary>
        /// The table must belong to the same quantity as the enum the integers come from.
        /// </summary>
        static Unit ConvertUnit(double value, int src, int dest, UnitTable table) => new Unit(src, value, table).Convert(dest);

        public static Unit ConvertTo(double value, Unit.Efficiency src, Unit.Efficiency dest) => ConvertUnit(value, (int)src, (int)dest, UnitTable.EfficiencyTable);
        public static Unit ConvertTo(double value, Unit.FlowMass src, Unit.FlowMass dest) => ConvertUnit(value, (int)src, (int)dest, UnitTable.FlowMassTable);
        public static Unit ConvertTo(double value, Unit.FlowRate src, Unit.FlowRate dest) => ConvertUnit(value, (int)src, (int)dest, UnitTable.FlowRateTable);
        public static Unit ConvertTo(double value, Unit.Fouling src, Unit.Fouling dest) => ConvertUnit(value, (int)src, (int)dest, UnitTable.FoulingTable);
        public static Unit ConvertTo(double value, Unit.Length src, Unit.Length dest) => ConvertUnit(value, (int)src, (int)dest, UnitTable.LengthTable);
        public static Unit ConvertTo(double value, Unit.Power src, Unit.Power dest) => ConvertUnit(value, (int)src, (int)dest, UnitTable.PowerTable);
        public static Unit ConvertTo(double value, Unit.Pressure src, Unit.Pressure dest) => ConvertUnit(value, (int)src, (int)dest, UnitTable.PressureTable);
        public static Unit ConvertTo(double value, Unit.Revolution src, Unit.Revolution dest) => ConvertUnit(value, (int)src, (int)dest, UnitTable.RevolutionTable);
        public static Unit ConvertTo(double value, Unit.Speed src, Unit.Speed dest) => ConvertUnit(value, (int)src, (int)dest, UnitTable.SpeedTable);
        public static Unit ConvertTo(double value, Unit.Temperature src, Unit.Temperature dest) => ConvertUnit(value, (int)src, (int)dest, UnitTable.TemperatureTable);
        public static Unit ConvertTo(double value, Unit.TemperatureDiff src, Unit.TemperatureDiff dest) => ConvertUnit(value, (int)src, (int)dest, UnitTable.TemperatureDiffTable);
        public static Unit ConvertTo(double value, Unit.Volume src, Unit.Volume dest) => ConvertUnit(value, (int)src, (int)dest, UnitTable.VolumeTable);
        public static Unit ConvertTo(double value, Unit.Weight src, Unit.Weight dest) => ConvertUnit(value, (int)src, (int)dest, UnitTable.WeightTable);

        /// <summary>Converts every value of an array from the unit src to the unit dest (of one Unit quantity).</summary>
        public static double[] convertArray<T>(double[] values, T src, T dest) where T : Enum
        {
            // Picks the ConvertTo overload taking two T; for a T with no such overload GetMethod
            // gives null and Invoke throws NullReferenceException.
            MethodInfo convert = typeof(Generic).GetMethod(nameof(ConvertTo), new[] { typeof(double), typeof(T), typeof(T) });
            // Reflection runs once per value.
            return values.Select(v => ((Unit)convert.Invoke(null, new object[] { v, src, dest })).FullValue).ToArray();
        }

        /// <summary>
        /// Converts points of temperatures: x and y are "air" or "water" temperatures (else left as they are), from the
        /// data's units to system, or back from system to the data's units (toAldenex).
        /// </summary>
        public static System.Drawing.PointF[] convertArray(System.Drawing.PointF[] points, string xConverter, string yConverter, MeasureSystem system, bool toAldenex = false)
        {
            Func<double, string, double> convert = (v, what) =>
            {
                // Any other text, null included, leaves the coordinate unconverted.
                if (what != "air" && what != "water") return v;
                Unit.Temperature unit = what == "air" ? system.AirTemperature : system.WaterTemperature;
                Unit.Temperature data = what == "air" ? AldenexSystem.AirTemperature : AldenexSystem.WaterTemperature;
                // Air and water may have different units in both systems, so each side picks its
                // own pair.
                return toAldenex ? ConvertTo(v, unit, data).FullValue : ConvertTo(v, data, unit).FullValue;
            };
            // The converted values are narrowed back to float.
            return points.Select(p => new System.Drawing.PointF((float)convert(p.X, xConverter), (float)convert(p.Y, yConverter))).ToArray();
        }

        /// <summary>
        /// Makes the unit tables, with the unit names in language (null: the application's language).
        /// The names are read once, so the first call settles them.
        /// </summary>
        public static void ConvertInit(string language)
        {
            // The thread's UI culture is restored in finally, even when the language is unknown or
            // the tables throw.
            CultureInfo ui = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // An unknown code throws CultureNotFoundException.
                Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(language ?? MySession.Current.oLang.Application);
                // The static constructor runs at most once, on this thread, under the culture just
                // set; calls after the first change no names.
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(UnitTable).TypeHandle);
            }
            finally { Thread.CurrentThread.CurrentUICulture = ui; }
        }
        #endregion
    }

    /// <summary>The conversions in the forms the screens call them: value.ConvertTo(src, dest) and src.ConvertTo(value, dest).</summary>
    public static class UnitConversionExtensions
    {
        public static Unit ConvertTo(this double value, Unit.Power src, Unit.Power dest) => Generic.ConvertTo(value, src, dest);
        public static Unit ConvertTo(this double value, Unit.Weight src, Unit.Weight dest) => Generic.ConvertTo(value, src, dest);
        public static Unit ConvertTo(this Unit.FlowRate src, double value, Unit.FlowRate dest) => Generic.ConvertTo(value, src, dest);
        public static Unit ConvertTo(this Unit.Pressure src, double value, Unit.Pressure dest) => Generic.ConvertTo(value, src, dest);
    }
}
