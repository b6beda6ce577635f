/*
 * Decides whether a unit can cool or heat, and defines the shared enumerations that classify
 * units, exchangers, drivers and calculation modes. HasCoolingMode and HasHeatingMode read the
 * unit's NotAllowedOperatingMode first, which can veto a mode, and then decide from Type. Most
 * enums give several names to one value, so names from the screens parse to a small set of
 * numbers; "HeatPump" parses to Types.CoolingAndHeating (3), which both checks accept.
 */
namespace Aldenex.ChillerSelector
{
    using System;

    public static partial class Calculator
    {
        public partial class UnitInfos
        {
            /// <summary>
            /// NaN marks an unset lock; every &lt;, &gt; or == comparison with NaN is false, so a
            /// range test against an unset value fails unless double.IsNaN is checked.
            /// </summary>
            public double MinimumLockCoolingAir = double.NaN;
            public double MinimumLockHeatingAir = double.NaN;

            /// <summary>
            /// Every type except Undefined and HeatingOnly counts as cooling-capable, including
            /// FreeCooling, CondenserLess and EvaporatorLess, unless cooling is explicitly blocked.
            /// </summary>
            public bool HasCoolingMode()
            {
                // The block is tested before the type, so a CoolingOnly unit with Cooling blocked
                // returns false.
                if (NotAllowedOperatingMode == NotAllowedOperatingModes.Cooling)
                    return false;

                if (Type == Types.Undefined || Type == Types.HeatingOnly)
                    return false;

                // Reached by every other named type and by any unnamed value cast to Types, so
                // (Types)42 counts as cooling-capable.
                return true;
            }

            /// <summary>
            /// Only HeatingOnly, CoolingAndHeating and Polyvalent can heat; a blocked heating mode
            /// overrides even those.
            /// </summary>
            public bool HasHeatingMode()
            {
                if (NotAllowedOperatingMode == NotAllowedOperatingModes.Heating)
                    return false;

                switch (Type)
                {
                    // The stacked labels share one return; Undefined, CoolingOnly, GlycolFree and
                    // any unnamed value fall through to false.
                    case Types.HeatingOnly:
                    case Types.CoolingAndHeating:
                    case Types.Polyvalent:
                        return true;
                }
                return false;
            }

            /// <summary>
            /// Explicit values are kept so that stored numeric codes keep mapping to the same
            /// members.
            /// </summary>
            public enum Families
            {
                Undefined = 0,
                AirCondensed = 1,
                WaterCondensed = 2,
            }

            public enum NotAllowedOperatingModes
            {
                /// <summary>
                /// A single field holds the block, so at most one mode is vetoed; None leaves both
                /// checks to the type test.
                /// </summary>
                None = 0,
                Cooling = 1,
                Heating = 2,
            }

            /// <summary>
            /// Explicit values are kept so that stored numeric codes keep mapping to the same
            /// members; adding a type means deciding whether HasCoolingMode and HasHeatingMode
            /// should include it.
            /// </summary>
            public enum Types
            {
                Undefined = 0,
                CoolingOnly = 1,
                HeatingOnly = 2,
                CoolingAndHeating = 3,
                FreeCooling = 4,
                GlycolFree = 5,
                Polyvalent = 6,
                CondenserLess = 7,
                EvaporatorLess = 8,
                // the screens' names
                HeatPump = CoolingAndHeating, HeatPumpInverter = HeatingOnly, HeatOnly = HeatingOnly,
                /// <summary>
                /// TEV2 and G parse to GlycolFree (5), giving cooling true and heating false;
                /// ToString on a shared value may return any of its names.
                /// </summary>
                Free = GlycolFree, Brine_to_brine = GlycolFree, G = GlycolFree, TCW2 = FreeCooling, TEV2 = GlycolFree,
            }
        }

        public class control_item
        {
            public double value;
            public int decimals;
            /// <summary>
            /// Null means no limit on that side, while value always holds a number.
            /// </summary>
            public double? minimum_value;
            public double? maximum_value;
        }

        public enum CalculationRules
        {
            none = 0,
            EN14511_2004 = 1,
            EN14511_2011 = 2,
            EN14511_2013 = 3,
            /// <summary>
            /// Both spellings parse to 3 and compare equal.
            /// </summary>
            EN_14511_2013 = EN14511_2013,
            EN14511_2018 = 4,
            EN14511_2022 = 5,
            // the screens' names for a calculation outside EN14511
            None = none, Undefined = none, Automatic = none, Compliant = none, UserDefined = none, SpecificData = none, NearParameters = none,
            /// <summary>
            /// Every name here is 0, so after parsing they can no longer be told apart, and a test
            /// for none also matches Automatic, LegacyAHRI and the rest.
            /// </summary>
            LegacyAHRI = none, EN14511_OLD = none, EUROVENT = none, HTM = none, UNI_CEI = none,
        }

        public enum ChillerType
        {
            /// <summary>
            /// NotDefined is 0, so a default-initialized ChillerType reads as NotDefined.
            /// </summary>
            NotDefined = 0,
            AirToWater = 1,
            WaterToWater = 2,
        }

        /// <summary>What a unit's exchanger serves (the IsCondenser column of Exchangers).</summary>
        public enum ExchangerTypes { Cooling, Heating, Desuperheater, FreeCooling }
        /// <summary>
        /// Water is 0, Recovery 2 and FreeCooling 3, so casting between the two enums keeps
        /// meaning; ExchangerTypes.Heating (1) casts to an unnamed SectionType.
        /// </summary>
        public enum SectionType { Water = ExchangerTypes.Cooling, Recovery = ExchangerTypes.Desuperheater, FreeCooling = ExchangerTypes.FreeCooling }

        public enum ExchangersAs
        {
            Evaporator = 0,
            Condenser = 1,
        }

        public enum MotorDrivers
        {
            None = 0,
            OnOff = 1,
            Inverter = 2,
            OnOff_Inverter = 3,
            SlideValveModulation = 4,
            SpeedRegulation = 5,
            // the screens' names of the three speed-controlled drivers
            DCBrushLess = Inverter, onSeries = Inverter, Hybrid = OnOff_Inverter, MagInverter = OnOff_Inverter, ECDCBrushLess = OnOff_Inverter, Brushness = OnOff_Inverter, TW_QDIRECT = OnOff_Inverter,
            /// <summary>
            /// Every alias lands on Inverter (2), OnOff_Inverter (3) or SpeedRegulation (5);
            /// parsing IE4 yields 5.
            /// </summary>
            IES = SpeedRegulation, Transinverter = SpeedRegulation, ECConstant = SpeedRegulation, IE4 = SpeedRegulation, NN_QDIRECT = SpeedRegulation,
        }

        public enum OperatingMode
        {
            Cooling = 0,
            Heating = 1,
            /// <summary>
            /// HeatPump here is Heating (1), unlike Types.HeatPump, which is CoolingAndHeating (3).
            /// </summary>
            HeatPump = Heating,
        }

        public enum SelectionCalculationMode
        {
            Simply = 0,
            Full = 1,
            // The names the unit models and the screens use for these two modes.
            Normal = Simply, None = Simply, none = Simply, NONE = Simply, BaseData = Simply, Nominal = Simply, nominalOnly = Simply,
            /// <summary>
            /// None, none and NONE are distinct names differing only in case, all 0, so a
            /// case-insensitive parse of any spelling still gives 0.
            /// </summary>
            NominalOnly = Simply, OnlyNominal = Simply, CalcNominal = Simply, AHRI365 = Simply, Speed = Simply, Fast = Simply,
            FastCalculation = Simply, QuickMode = Simply, QuickSelection = Simply, QuickAHRI = Simply, SelectionDataOnly = Simply,
            Electronic = Simply, NoCalc = Simply, NoCalculation = Simply, SkipAllCalculations = Simply, OnlySelection = Simply,
            SelectionOnly = Simply, OnlySelectionData = Simply, OnlyChosenUnit = Simply, JustSelect = Simply, Selection = Simply,
            SelectionPotential = Simply, NoLoad = Simply, SimpleCalc = Simply, Simple = Simply, Simplified = Simply,
            SimpleSelection = Simply, Basic = Simply, BasicInfo = Simply, Eurovent = Simply, EUROVENT = Simply,
            ONLY_POWERSELECTION = Simply, PartLoad_Disabled = Simply, PartLoadOff = Simply, NoPartLoad = Simply,
            SkipPartialLoads = Simply, ForceOff = Simply, Off = Simply, Disabled = Simply, NoneMode = Simply, NO_AHRI = Simply,
            FullLoad = Simply, OnlyFullLoad = Simply, Standard = Simply, StandardOnly = Simply, StandardCalc = Simply,
            UseStandard = Simply, Classic = Simply, Design = Simply, OnlyMainDS = Simply, OperatingPoint = Simply,
            OnlyOperatingPoint = Simply, ParametersOnly = Simply, OnlyCompleteCalculation = Simply, FirstOnly = Simply,
            Static = Simply, ForRating = Simply, Calculate = Simply, Calculation = Simply, CalculationOnly = Simply,
            PerformanceVerification = Simply, PerformanceCalculator = Simply, Results = Simply, TopDown = Simply,
            Datasheet = Simply, DataOnly = Simply, JustWorkingModes = Simply, Extended = Simply, Manual = Simply, Rough = Simply,
            NoSeasonalEfficiency = Simply, Checking = Simply, CatalogFull = Simply, FreeCooling = Simply,
            CalculationModeEN14511 = Simply, SoundCheck = Simply, UseOuterFluidTemps = Simply, FixedSpeed_LowTonnes = Simply,
            CapacityCycler = Simply, CALCOLA_PORTATA_ACQUA = Simply,
            Complete = Simply, // a water-to-water name
            /// <summary>
            /// Only Full, Year and DataDegradation carry 1; Complete, Extended and FullLoad are 0,
            /// so a test for Full is true only for those three names.
            /// </summary>
            Year = Full, DataDegradation = Full,
        }
    }
}
