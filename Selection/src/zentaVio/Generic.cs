/*
 * Generic collects the shared vocabulary of the selection code. It holds enums that name
 * calculation places, modes, messages, measure systems, resource sets and price lists, and
 * serializable holders for calculation messages, chart series, chilled beams and air recovery
 * units. The holders are plain field bags: callers fill the operating conditions, a calculation
 * writes results and messages into the same instance, and the reset methods clear results while
 * keeping the conditions. ChartSerie converts between its untyped value arrays and point pairs.
 * sidKey turns its own fields into one line of text through JSON, a per-character shift and
 * Base64, and reads such a line back into an existing instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace zentaVio
{
    /// <summary>
    /// Shared types, units, texts and helpers of the selection programs. Split by purpose:
    /// Generic.Units.cs, Generic.Text.cs, Generic.Calc.cs, Generic.Data.cs (database access).
    /// </summary>
    public static partial class Generic
    {
        public enum eCalcWhere { None, AHU_Cooling, AHU_Heating, AxR, AxW, CPS_HighHeating, CPS_MediumHeating, Cooling, FreeCooling, GASCOOL, GroupRec, HR, Heating, Hidden, MediumHeating, Recovery, Script, Unknown, WATERCOOL, WST, onBoosterAge, onCoolingAge, onRecoveryAge,
            /// <summary>
            /// These names are aliases: COOLING, cool and cooling hold the same number as Cooling,
            /// and the same goes for the others. Code that compares values can't tell aliases
            /// apart, and a switch can't list two of them as separate cases. ToString on such a
            /// value returns one of the names, and which one is not defined. Enum.Parse accepts
            /// every alias.
            /// </summary>
            COOLING = Cooling, cool = Cooling, cooling = Cooling, HEATING = Heating, heat = Heating, heating = Heating, RECOVERY = Recovery, recovery = Recovery }
        public enum eSelectionType { None, Adding, Advanced, AerBase, AutoSearch, Browsing, ByCapacity, ByUnit, CandidateChecking, Catalog, Checked, Checking, Combinations, Commercial, Comparison, Default, Design, Easy, Editing, Evolution, FindingNear, Free, FreeCooling, FreeSelection, Freeselecting, Full, Generic, Installation, Linear, Lineup, List, Manual, Matches, Matching, Normal, Offline, OnlyCoolingHeatingCapacity, Ordinary, Performance, Precise, Printing, Product, Product_Selection, Proposal, Quick, Quotation, QuotationTable, RatingAHRI, Reporting, Search, Searching, Select, Selecting, Selection, SelectionByCapacity, SelectionPotential, Simple, SingleUnit, SizeSearch, Sizing, SizingStandard, Speed, Standard, Unit, Unknown, Upgrade, Validation, Verification, WhatIf, none, normal_catalog,
            /// <summary>
            /// Heat_Recovery is only another name for Checking, so a value parsed from
            /// "Heat_Recovery" equals Checking and behaves as it everywhere.
            /// </summary>
            Heat_Recovery = Checking }
        public enum ePolyType { ARI360AbsorbedPower, ARI540AbsorbedPower, ARI550AbsorbedPower, AbsorbedByESP, AbsorbedCurrent, AirFlowByESP, CapacityByESP, CapsuleAbsorbed_Booster, CapsuleAbsorbed_CoolingBooster, CapsuleAbsorbed_CoolingRecovery, CapsuleAbsorbed_Recovery, CapsuleCapacity_Booster, CapsuleCapacity_CoolingBooster, CapsuleCapacity_CoolingRecovery, CapsuleCapacity_Recovery, CompleteHeatingAbsorbed, CompleteHeatingCapacity, CompletePartialHeatingCapacity, CondensingAbsorbed, Cooling, CoolingAbsorbed, CoolingCapacity, CoolingDcpxFanAbsorbed, CoolingEER, CoolingPsuFanAbsorbed, EvaporatingAbsorbed, EvaporatingCapacity, ExhaustAirFlow, FanAirFlow, Flow, FreeCoolingAbsorbedByESP, FreeCoolingAbsorbed_ChillerMode, FreeCoolingCapacity_AboveWaterLimit, FreeCoolingCapacity_AirMode, FreeCoolingCapacity_ChillerMode, FreeCoolingCapacity_GlycolFree, FreeCoolingCapacity_WaterMode, FreshAirFlow, HeatRecoveryCapacity, HeatRecoveryCapacityECO, HeatRecoveryCapacityHT, HeatingAbsorbed, HeatingCOP, HeatingCapacity, HeatingDcpxFanAbsorbed, HeatingPsuFanAbsorbed, HotCapacity, CondensingCapacity, PartialCoolingAbsorbed, PartialCoolingCapacity, PartialCoolingCapacityLowNoise, PartialHeatingAbsorbed, PartialHeatingCOP, PartialHeatingCapacity, PartialRecoveryCapacity, PolivalentAbsorbed_AirModeRecovery, PolivalentAbsorbed_WaterModeRecovery, PolivalentCapacity_AirModeRecovery, PolivalentCapacity_WaterModeRecovery, Pressure, RecoveryAbsorbed, RecoveryCapacity, TotalRecoveryAbsorbed, TotalRecoveryCapacity, WaterExchangerCapacity, WaterExchangerDP, WaterRecoveryBothHeads, WaterRecoverySingleHead }
        public enum eCalcMessages { None, AbsorbedPower, AbsorbedPowerPump, AirFlow, AirFlowRates, B_FlwWt_BelowMinimumPermittedForExchanger, B_FlwWt_BelowMinimumPermittedForPump, B_FlwWt_IsOutOfTheRangeOfExchanger, B_FlwWt_IsOutOfTheRangeOfPump, B_TooFewChts, B_TooLowDeltaT, CannotHandleLowVoltages, Capacity, CapacityPower, Cascade, CheckConditions, CheckOperatingConditions, DataLoading, DefaultNoError, DeltaT, DewAlert, EffPressure, EffPressurePump, EvaporatorTooLowOutletTemperature, ExcessiveGlycol_forPump, ExchangerTooHighFlow, ExchangerTooHighFlowOutSimulatedBoundaries, ExchangerTooHighPressureDrops, ExchangerTooHighPressureDropsOutSimulatedBoundaries, ExchangerTooLowFlow, ExchangerTooLowFlowLongContact, ExchangerTooLowFlowLongContactOutSimulatedBoundaries, ExchangerTooLowFlowOutSimulatedBoundaries, FansTooHot, FlowRate_InvalidForSelectedUnit, FlowRate_overmaximum, FlowRate_underminimum, FrostAlert, Generic, InMaxBoundariesFlow, InMinBoundariesFlow, MaxAirFlow, MaxWaterFlow_Condenser, MaxWaterFlow_Evaporator, MaxWaterFlow_Pump, MinAirFlow, MinWaterFlow_Condenser, MinWaterFlow_Evaporator, MinWaterFlow_Pump, NeedFlowControl, NozzleDropsTooHigh, OutMaxBoundariesFlow, OutMinBoundariesFlow, OutOfLimits, PartLoadLowTempCondenser, PartLoadPointOutOfEnvelope, PressureDrops, PumpDataLoading, PumpMissedMatch, ReachedMaxFeeders, RecoveryMinimumTemperature, RelativeHumidity_InvalidForSelectedUnit, RipartAcqu, RoomTemperatureGreaterThanPrimary, RoomTemperatureLowerThanPrimary, SoundPower, Temperature_InvalidForSelectedUnit, TooLessGlycol, TooLowInletTemp_Recovery, UsingMaxAllowedFeeder, WarmLab_CoolingMode, WaterFlow, WaterFlowOrTemperature, WaterFlowOutOfRange, WaterFlowTooHigh, WaterPressureDropTooHigh, calcMethodNotRespected, coolingExchangerMaxWater, coolingExchangerMinWater, cooling_outOfAHRIBoundaries, evaporatorAirflowIncompatible, generic_outOfAHRIBoundaries, heatingExchangerMaxFlow, heatingExchangerMaxWater, heatingExchangerMinFlow, heatingExchangerMinWater, heating_outOfAHRIBoundaries, maxWatFlow, maxWatFlowRecovery, minWatFlow, minWatFlowRecovery, outOfAHRIBoundaries, rangeOut,
            /// <summary>
            /// This line only adds aliases: for example, dataLoadingPump and PumpDataLoading are
            /// one value. A message made with either name therefore compares equal in
            /// CalculationMessage.Equals.
            /// </summary>
            dataLoading = DataLoading, dataLoadingPump = PumpDataLoading, frostAlert = FrostAlert, tooLessGlycol = TooLessGlycol, maxAirFlow = MaxAirFlow, minAirFlow = MinAirFlow, maxWatFlow_Evaporator = MaxWaterFlow_Evaporator, maxWatFlow_Condenser = MaxWaterFlow_Condenser, minWatFlow_Evaporator = MinWaterFlow_Evaporator, minWatFlow_Condenser = MinWaterFlow_Condenser, maxWatFlowPump = MaxWaterFlow_Pump, minWatFlowPump = MinWaterFlow_Pump, reachedMaxFeeders = ReachedMaxFeeders, usingMaxAllowedFeeder = UsingMaxAllowedFeeder, missingMatchPump = PumpMissedMatch, RoomTempLowerThanPrimary = RoomTemperatureLowerThanPrimary, RoomTempGreaterThanPrimary = RoomTemperatureGreaterThanPrimary, PartLoadLowTemperature_Condenser = PartLoadLowTempCondenser, AbsorbedPower_Pump = AbsorbedPowerPump, EffectivePressure_Pump = EffPressurePump, EffectivePressure = EffPressure, ExcessiveGlycol_Pump = ExcessiveGlycol_forPump }
        public enum eCalculationMode { None, AHRI365, CJARM, CalcNominal, Checking, Classic, DataDegradation, ESEER, Electronic, Extended, Fast, FastCalculation, FullLoad, JustWorkingModes, NoCalculation, NoLoad, NoPartLoad, Nominal, NominalOnly, Normal, ONLY_POWERSELECTION, OnlyFullLoad, OnlySelection, PartLoadOff, PartLoad_Disabled, PerformanceCalculator, QuickMode, QuickSelection, Simple, Simplified, SkipAllCalculations, Speed, Standard, StandardCalc, StandardOnly }
        /// <summary>
        /// Both eCalculationMode and eCalcMode start at None, so an unset field of either type
        /// holds None.
        /// </summary>
        public enum eCalcMode { None, Calculation, Complete, DataOnly, EUROVENT, Eurovent, Fast, Nominal, Normal, OnlyNominal, OnlyOperatingPoint, OnlySelectionData, OperatingPoint, Standard, TopDown, none }
        /// <summary>The measure systems; names of one system stand for the same value.</summary>
        public enum MeasureSystems
        {
            /// <summary>
            /// Only the eleven names on this line make distinct values, International 0 through
            /// SI_MIXED 10. The lines below add aliases of four of them.
            /// </summary>
            International, Imperial, UserDefined, Aldenex, ImperialMixed, Load, Met_Imp, Metric, RUS, S, SI_MIXED,
            INTERNATIONAL = International, SI = International, Internationa = International, ISU = International, MKS = International, SI_EU = International, international_ITpreview2015 = International,
            IMPERIAL = Imperial, IP = Imperial, imperial = Imperial, EngUS = Imperial, US = Imperial, MIPE = Imperial,
            /// <summary>
            /// NotSet and the other names here equal UserDefined (2). A field left at its default
            /// holds International (0), not NotSet.
            /// </summary>
            Custom = UserDefined, User = UserDefined, USER_SYSTEM = UserDefined, Users = UserDefined, UserStd = UserDefined, Personalized = UserDefined, myCompanySystem = UserDefined, Mixed = UserDefined, Predefined = UserDefined, NotSet = UserDefined,
            /// <summary>
            /// Enum.Parse is case-sensitive by default, so "International" gives International
            /// while "international" gives Aldenex. "imperial", by contrast, gives Imperial.
            /// </summary>
            ALDENEX_SYSTEM = Aldenex, AldenexSystem = Aldenex, International2 = Aldenex, international = Aldenex, AldenexUnit = Aldenex, Aemec = Aldenex
        }
        /// <summary>
        /// Values run by position from 0. Names that differ only by case, such as Configurator,
        /// CONFIGURATOR and configurator, are separate members here, unlike the aliases above.
        /// </summary>
        public enum ResourceManagers { AldenexClimaticData, AldenexGeneralData, Bookmarks, CALCULUS, CONFIGURATOR, CatalogData, Cloud, Common, Configurator, DefaultIT, Envelope, ExtendedResXRM, FanCoil, Form, GeneralData, Help, Home, LOCAL, Language, LocMag, LocMain, LocSel, LocSys, LocTools, Local, Localization, MagSettings, Magellano, MagellanoGlobalResources, Main, Messages, Options, Page, Point, Report_Offer, Selection, SelectionWiz, Side, System, TITLES, TOOLS, Text, Tip, Tools, UI, UM, UserInterface, VARIE4, ValnoLio, accessory_manager, calc_details, calc_form, chiller_manager, common_manager, config, configurator, constant, explainerTxt, fc_manager, generic_template, infotexts, keywords, location, magellano, magellano_desc, main, messages, prw_manager, resm_p_generic_4, selection, valnoLio, zentaVio }
        /// <summary>The price list shown: none, the Italian list (index 1 of the rates) or the export one (index 2).</summary>
        public enum IndexNumbers
        {
            /// <summary>
            /// none is 0, Italy is 1 and FOREIGN is 2, so casting to int gives the rate index the
            /// summary names.
            /// </summary>
            none, Italy, FOREIGN,
            /// <summary>
            /// Every name on this line and the next is an alias: Euro and euro both give Italy, and
            /// dollar gives FOREIGN.
            /// </summary>
            NONE = none, ITALY = Italy, Italia = Italy, ITA = Italy, ItalianList = Italy, I01 = Italy, euro = Italy, Euro = Italy, PriceList = Italy,
            dollar = FOREIGN, China = FOREIGN, EGR = FOREIGN
        }
        public enum ImageSource { CERTIFICATION, Certification, Certifications, DWG, Drawing, DrawingPath, Logos, MarkString, Model, PRODUCT, UnitPicture, wmf }
        /// <summary>
        /// eStandardRegulation and the other one-member enums below have only the value 0. A field
        /// of those types left at its default therefore already holds that member.
        /// </summary>
        public enum eStandardRegulation { EN14511 }
        public enum ePlumbingRegulation { NoPump, WithHigherPump, WithLowerPump }
        public enum eSelectionMode { Standard, Manual, Nominal, Rough }
        public enum eMinMaxValues { T_AIN, T_HLWT, T_LWTOUT }
        public enum eESEER { Eurovent }
        public enum eKcoefficient { Cooling, Heating }
        public enum eCapacity { Standard }
        public enum eCalculationModes { JustSelect, OnlyNominal, PerformanceVerification, SkipPartialLoads }
        public enum eWorkingMode { OnlyMainDS }
        public enum eUserMode { Selection }
        public enum eUnitMode { Normal }
        public enum eSelectionPerformed { OnlyChosenUnit }
        public enum eSelectionCalculation { Design }
        public enum ePLVspeedMode { QuickAHRI }
        public enum eCoreCalcMethods { SimpleCalc }
        public enum eCalcMethod { CalculationOnly }
        public enum eAhriCalcMode { None }

        /// <summary>A message of a calculation: what went wrong (or is worth a warning) and where.</summary>
        [Serializable]
        public class CalculationMessage
        {
            /// <summary>
            /// where and message identify the message; together with IsWarning and AdditionalInfo
            /// they decide equality.
            /// </summary>
            public eCalcWhere where;
            public eCalcMessages message;
            /// <summary>
            /// Clearable starts true and plays no part in Equals or GetHashCode, so two messages
            /// differing only in it count as the same.
            /// </summary>
            public bool Clearable = true;
            public bool IsWarning;
            /// <summary>
            /// AdditionalInfo may stay null. Equals and GetHashCode treat null as an empty array,
            /// so null and new string[0] compare equal.
            /// </summary>
            public string[] AdditionalInfo;

            /// <summary>
            /// Content equality makes List Contains, Remove and IndexOf on the Messages lists match
            /// by these fields. The order of AdditionalInfo counts: {"a","b"} differs from
            /// {"b","a"}.
            /// </summary>
            public override bool Equals(object obj) => obj is CalculationMessage m && m.where == where && m.message == message && m.IsWarning == IsWarning && (m.AdditionalInfo ?? new string[0]).SequenceEqual(AdditionalInfo ?? new string[0]);
            /// <summary>
            /// The hash multiplies where by 397, XORs in message, then XORs in the hash of the
            /// extra texts joined with "|". For example, where 3 and message 5 give 1191 ^ 5 = 1186
            /// before the texts are mixed in. IsWarning is left out, and every input used here is
            /// also compared in Equals, so equal messages get equal hashes.
            /// </summary>
            public override int GetHashCode() => ((int)where * 397) ^ (int)message ^ string.Join("|", AdditionalInfo ?? new string[0]).GetHashCode();
        }

        /// <summary>A series of a report chart: its values (xValue numbers or texts, yValue numbers) and its look.</summary>
        [Serializable]
        public class ChartSerie
        {
            public string Name, Legend;
            /// <summary>
            /// xValue and yValue are untyped arrays: xValue holds either numbers or texts, and
            /// yValue holds numbers.
            /// </summary>
            public Array xValue, yValue;
            public PageDocument.Charting.SeriesChartType ChartType;
            public System.Drawing.Color Color, BorderColor;
            public PageDocument.Charting.DashStyleType BorderStyle;
            public int BorderWidth = 1, MarkerSize = 5;
            public PageDocument.Charting.MarkerStyle MarkerStyle, FixedMarkerStyle;
            /// <summary>The point drawn with FixedMarkerStyle; negative: none.</summary>
            public int FixedMarkerAt = -1;
            public bool ShowToolTip = true, DisableLegendBehavior, FillLines;

            /// <summary>
            /// This is the element type of the array actually stored: string for texts, double
            /// after xyValues is set, or null while xValue is unset. An object[] reports object
            /// even if it holds numbers.
            /// </summary>
            public Type XValueType => xValue?.GetType().GetElementType();

            public System.Drawing.PointF[] xyValues
            {
                // Points are built for the first min(length of x, length of y) indices, so 3 x
                // values and 2 y values yield 2 points, and a null array yields none. Each element
                // goes through Convert.ToSingle, so doubles lose precision, and text x values must
                // parse as numbers in the current culture or the conversion throws. Every get
                // returns a fresh array, so editing it leaves the series unchanged.
                get => Enumerable.Range(0, Math.Min(xValue?.Length ?? 0, yValue?.Length ?? 0)).Select(i => new System.Drawing.PointF(Convert.ToSingle(xValue.GetValue(i)), Convert.ToSingle(yValue.GetValue(i)))).ToArray();
                // Setting replaces both arrays with double[] copies of the points' coordinates, so
                // any text x values are gone and XValueType becomes double.
                set { xValue = value.Select(p => (double)p.X).ToArray(); yValue = value.Select(p => (double)p.Y).ToArray(); }
            }
        }

        /// <summary>A chilled beam: its data and the results of its cooling and heating calculation.</summary>
        [Serializable]
        public class sChilledBeam
        {
            public string UnitCode, CommercialCode, UnitSize;
            /// <summary>
            /// The list starts empty, calculations add to it, and ClearData empties it.
            /// </summary>
            public List<CalculationMessage> Messages = new List<CalculationMessage>();
            public double rateItaly, rateForeign;
            public int Weight_empty;
            /// <summary>
            /// Dimensions and Results exist from construction, so they are never null unless
            /// assigned. ClearData replaces Dimensions but keeps Results.
            /// </summary>
            public DimensionData Dimensions = new DimensionData();
            public UnitResults Results = new UnitResults();

            [Serializable]
            public class DimensionData { public int A, B, C; public string DrawingName; }

            [Serializable]
            public class UnitResults
            {
                public Data Cooling = new Data(), Heating = new Data();

                /// <summary>The operating point of one mode (inputs) and what the calculation gives for it.</summary>
                [Serializable]
                public class Data
                {
                    public enum CalcWith { ThermalStep, MassFlow }
                    public CalcWith CalcMethod;
                    public bool ToDo, Status;
                    public double RoomTemperature, RoomHumidity, FreshAirTemperature, WaterInletTemperature, WaterOutletTemperature, DewTemperature,
                        ThermalStep, MassFlow, NominalLength, ActiveLength, InductionRatio, PressureDrops;
                    public int FreshAirFlow, NozzleSpacing, PlenumPressure, CapacityAir, CapacityWater, SoundPower;
                    public string NozzleRodType;
                }
            }

            /// <summary>Forgets the messages, the rates and the dimensions; the operating points stay (the model reads them next).</summary>
            public void ClearData()
            {
                Messages.Clear();
                rateItaly = rateForeign = 0;
                Weight_empty = 0;
                // A fresh DimensionData is assigned rather than the old one zeroed, so any
                // reference to the old object held elsewhere still shows the old sizes and
                // drawing.
                Dimensions = new DimensionData();
            }
        }

        /// <summary>An air heat recovery unit: both air sides, the optional water plenum and the results.</summary>
        [Serializable]
        public class sAirRecovery
        {
            public string UnitCode, CommercialCode, UnitSize, Description;
            public string[] Certifications;
            public List<CalculationMessage> Messages = new List<CalculationMessage>();
            public bool Status;
            public int ExchangerHeight, Efficiency, Capacity, AbsorbedPower;
            public double Moisture;
            /// <summary>RoomSide: the exhaust air from the room; AmbientSide: the fresh air from outside.</summary>
            public AirSide RoomSide = new AirSide(), AmbientSide = new AirSide();
            /// <summary>
            /// Plenum is always allocated, whether or not HasPlenum is set.
            /// </summary>
            public WaterPlenum Plenum = new WaterPlenum();

            [Serializable]
            public class FanData { public int FanSpeed, AirFlow; public double EffectivePressure, SoundPower; }

            [Serializable]
            public class AirSide
            {
                public int Flow;
                public double DryTemperature, RelativeHumidity, EffectivePressure, OutletDryTemperature, OutletRelativeHumidity;
                /// <summary>The fan speeds that deliver the flow, fastest first.</summary>
                public List<FanData> OutletFanData = new List<FanData>();

                /// <summary>
                /// The new entry is appended with no sorting, so the list keeps the order of the
                /// calls.
                /// </summary>
                public void AddFanData(int fanSpeed, int airFlow, double effectivePressure, double soundPower) =>
                    OutletFanData.Add(new FanData { FanSpeed = fanSpeed, AirFlow = airFlow, EffectivePressure = effectivePressure, SoundPower = soundPower });

                /// <summary>Forgets what was calculated, keeping the asked conditions.</summary>
                public void ResetButConditions()
                {
                    // Only the outlet results and the fan list are cleared; Flow, DryTemperature,
                    // RelativeHumidity and EffectivePressure stay as asked.
                    OutletDryTemperature = OutletRelativeHumidity = 0;
                    OutletFanData.Clear();
                }

                public void ResetAll()
                {
                    // ResetAll reuses ResetButConditions for the results, then zeroes the four
                    // inputs that ResetButConditions keeps.
                    ResetButConditions();
                    Flow = 0;
                    DryTemperature = RelativeHumidity = EffectivePressure = 0;
                }
            }

            /// <summary>The water coil after the unit on the fresh air: its room, its selection and its fan-coil results.</summary>
            [Serializable]
            public class WaterPlenum
            {
                public bool HasPlenum;
                public double DTplenum;
                public Aldenex.RalvaNo.EnvironmentSet room = new Aldenex.RalvaNo.EnvironmentSet();
                public Aldenex.RalvaNo.UnitSelection selection = new Aldenex.RalvaNo.UnitSelection();
                public Aldenex.RalvaNo.PerformanceResults results = new Aldenex.RalvaNo.PerformanceResults();

                public void ResetAll()
                {
                    HasPlenum = false;
                    DTplenum = 0;
                    // New objects replace the room, selection and results instead of clearing
                    // them. Anything still holding the old ones sees the old values.
                    room = new Aldenex.RalvaNo.EnvironmentSet();
                    selection = new Aldenex.RalvaNo.UnitSelection();
                    results = new Aldenex.RalvaNo.PerformanceResults();
                }
            }
        }

        /// <summary>A diagram read from the data (wLetturaCurva): its head and its curves.</summary>
        public class ISDIAGRAMS
        {
            /// <summary>
            /// Head and Curv are created with the diagram, so both can be read before any data is
            /// loaded.
            /// </summary>
            public HEAD Head = new HEAD();
            public CURV Curv = new CURV();

            public class HEAD { public double Pmax, Pmin, pmaxe, pmine; }
            public class CURV
            {
                /// <summary>
                /// Every array starts with length 0 rather than null, so Length checks and loops
                /// work before a curve is read. C has three dimensions.
                /// </summary>
                public double[,,] C = new double[0, 0, 0];
                public double[] P = new double[0], XMax = new double[0], XMin = new double[0], YMax = new double[0], YMin = new double[0],
                    XMaxE = new double[0], XMinE = new double[0], YMaxE = new double[0], YMinE = new double[0];
            }
        }

        /// <summary>
        /// The configuration key a report carries (Document.sidCode, the PDF's comments): version, user, catalogue,
        /// codes, flanges, prices and messages. Encode gives it as one line of text, Decode reads such a line back.
        /// ShiftText moves each character of a text by a number of places (+n written, -n read back).
        /// </summary>
        public class sidKey
        {
            /// <summary>
            /// sidVersion starts at 1 and UserId at 0 until set.
            /// </summary>
            public int sidVersion = 1, UserId;
            public string AppVersion, Catalog, UnitCode, CommercialCode, GenericModel;
            /// <summary>
            /// The time is taken when the key is built and is written by Encode. Decode overwrites
            /// it with the value read.
            /// </summary>
            public DateTime DateTime = DateTime.Now;
            public int[] FlangeConfigurations = new int[0];
            /// <summary>
            /// Newtonsoft writes each Tuple as an object with fields Item1 to Item6, and reads it
            /// back the same way.
            /// </summary>
            public List<Tuple<string, string, double, int, int, double>> Prices = new List<Tuple<string, string, double, int, int, double>>();
            public List<string> Messages = new List<string>();

            /// <summary>
            /// Encode serializes the public fields to JSON and moves each character up 9 (for
            /// example 'A', 65, becomes 'J', 74). It then takes the UTF-8 bytes and returns them as
            /// Base64. The success flag is discarded because the JSON text is never null.
            /// </summary>
            public string Encode() => Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(ShiftText(Newtonsoft.Json.JsonConvert.SerializeObject(this), 9, out _)));

            public bool Decode(string text)
            {
                // Decode runs the steps backwards: trim, Base64, UTF-8, a shift of -9, then
                // PopulateObject onto this instance, so fields absent from the text keep their
                // current values. With Newtonsoft's default settings, items read for Prices and
                // Messages are added to the lists already there, so decoding into a new sidKey
                // keeps them apart. Null text, bad Base64 or bad JSON makes it return false, but
                // fields filled before the failure stay changed.
                try { Newtonsoft.Json.JsonConvert.PopulateObject(ShiftText(System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(text.Trim())), -9, out _), this); return true; }
                catch { return false; }
            }

            public static string ShiftText(string text, int shift, out bool success)
            {
                // success is false only for null; an empty string gives true and an empty result.
                success = text != null;
                // Char arithmetic wraps modulo 65536 in the default unchecked context, so a shift
                // of -9 exactly undoes +9 for every character, including those below 9.
                return success ? new string(text.Select(c => (char)(c + shift)).ToArray()) : string.Empty;
            }
        }
    }
}
