/*
 * Holds the default temperature limits and design points for water-to-water unit selection, plus a
 * base class whose virtual members return neutral results (false, empty strings or lists, null)
 * until a subclass overrides them. Each inlet-temperature property returns its stored override
 * once set; otherwise it derives the value from the matching outlet and temperature-difference
 * fields, so edits to those fields change it. MeasureSystem reads and switches the unit converter
 * taken from the current session. A minimal subclass leaves its initialisation, unit-data lookup
 * and option update empty.
 */
using Aldenex;
using Aldenex.ChillerSelector;
using zentaVio;
using static zentaVio.Generic;
using static PageDocument.Document;
using Selection.water_to_water;
using System;
using System.Collections.Generic;

namespace Selection.water_to_water {
    public abstract class _Base {
        /// <summary>
        /// Each of these nullable fields backs the inlet property of the same meaning. Null means
        /// the inlet is derived from its outlet and DT fields. The property setters only store
        /// non-null doubles, so an override stays fixed unless a subclass clears the field.
        /// </summary>
        protected double? _customCoolGeoInMin;
        protected double? _customCoolGeoInMax;
        protected double? _customCoolGeoIn;
        protected double? _customCoolUsrInMin;
        protected double? _customCoolUsrInMax;
        protected double? _customCoolUsrIn;
        protected double? _customHeatGeoInMin;
        protected double? _customHeatGeoInMax;
        protected double? _customHeatGeoIn;
        protected double? _customHeatUsrInMin;
        protected double? _customHeatUsrInMax;
        protected double? _customHeatUsrIn;
        protected double? _customRecInMin;
        protected double? _customRecInMax;
        protected double? _customRecIn;
        /// <summary>
        /// These are public, mutable MIN/MAX/default triplets. The inlet properties below read them
        /// on every get, so changing them at run time moves every inlet that has not been
        /// overridden.
        /// </summary>
        public double COOLING_CONDENSING_MIN = 30, COOLING_CONDENSING_MAX = 58, COOLING_CONDENSING = 45;
        public double COOLING_GEO_WATER_OUT_MIN = 25, COOLING_GEO_WATER_OUT_MAX = 55, COOLING_GEO_WATER_OUT = 35;
        public double COOLING_USR_WATER_OUT_MIN = -10, COOLING_USR_WATER_OUT_MAX = 18, COOLING_USR_WATER_OUT = 7;
        public double PVALVE_WATER_DT_MIN = 10, PVALVE_WATER_DT_MAX = 22, PVALVE_WATER_DT = 22;
        public double COOLING_GEO_WATER_DT_MIN = 3, COOLING_GEO_WATER_DT_MAX = 20, COOLING_GEO_WATER_DT = 5;
        public double COOLING_USR_WATER_DT_MIN = 3, COOLING_USR_WATER_DT_MAX = 10, COOLING_USR_WATER_DT = 5;
        public double HEATING_GEO_WATER_OUT_MIN = 4, HEATING_GEO_WATER_OUT_MAX = 18, HEATING_GEO_WATER_OUT = 5;
        public double HEATING_USR_WATER_OUT_MIN = 25, HEATING_USR_WATER_OUT_MAX = 80, HEATING_USR_WATER_OUT = 45;
        public double HEATING_GEO_WATER_DT_MIN = 3, HEATING_GEO_WATER_DT_MAX = 10, HEATING_GEO_WATER_DT = 5;
        public double HEATING_USR_WATER_DT_MIN = 3, HEATING_USR_WATER_DT_MAX = 20, HEATING_USR_WATER_DT = 5;
        public double RECOVERY_WATER_OUT_MIN = 25, RECOVERY_WATER_OUT_MAX = 55, RECOVERY_WATER_OUT = 50;
        public double RECOVERY_WATER_DT_MIN = 3, RECOVERY_WATER_DT_MAX = 15, RECOVERY_WATER_DT = 5;
        public double WST_DRYCOOLER_WATER_MAX = 20, WST_DRYCOOLER_WATER = 10, WST_DRYCOOLER_DT_MIN = 2, WST_DRYCOOLER_DT_MAX = 20, WST_DRYCOOLER_DT = 3.3;
        public double WST_FREECOOLING_WATER_IN_MIN = 4, WST_FREECOOLING_WATER_IN_MAX = 20, WST_FREECOOLING_WATER_IN = 14.5;
        /// <summary>
        /// No initialiser here, so this holds the field default of 0 unless a subclass or caller
        /// sets it.
        /// </summary>
        public double WST_DRYCOOLER_WATER_MIN;
        public bool SkipStatusOnErrors;
        public bool hasOptionalXP10;
        /// <summary>
        /// Lowest outlet minus largest DT gives the widest lower bound. With the defaults: 25 - 20
        /// = 5.
        /// </summary>
        public virtual double COOLING_GEO_WATER_IN_MIN {
            get {
                return _customCoolGeoInMin ?? (COOLING_GEO_WATER_OUT_MIN - COOLING_GEO_WATER_DT_MAX);
            }
            set {
                _customCoolGeoInMin = value;
            }
        }
        /// <summary>
        /// Highest outlet minus smallest DT gives 55 - 3 = 52.
        /// </summary>
        public virtual double COOLING_GEO_WATER_IN_MAX {
            get {
                return _customCoolGeoInMax ?? (COOLING_GEO_WATER_OUT_MAX - COOLING_GEO_WATER_DT_MIN);
            }
            set {
                _customCoolGeoInMax = value;
            }
        }
        /// <summary>
        /// Design outlet minus design DT gives 35 - 5 = 30.
        /// </summary>
        public virtual double COOLING_GEO_WATER_IN {
            get {
                return _customCoolGeoIn ?? (COOLING_GEO_WATER_OUT - COOLING_GEO_WATER_DT);
            }
            set {
                _customCoolGeoIn = value;
            }
        }
        /// <summary>
        /// On this side the inlet is above the outlet, so the DT is added. Minimum: -10 + 3 = -7.
        /// </summary>
        public virtual double COOLING_USR_WATER_IN_MIN {
            get {
                return _customCoolUsrInMin ?? (COOLING_USR_WATER_OUT_MIN + COOLING_USR_WATER_DT_MIN);
            }
            set {
                _customCoolUsrInMin = value;
            }
        }
        /// <summary>
        /// 18 + 10 = 28.
        /// </summary>
        public virtual double COOLING_USR_WATER_IN_MAX {
            get {
                return _customCoolUsrInMax ?? (COOLING_USR_WATER_OUT_MAX + COOLING_USR_WATER_DT_MAX);
            }
            set {
                _customCoolUsrInMax = value;
            }
        }
        /// <summary>
        /// 7 + 5 = 12.
        /// </summary>
        public virtual double COOLING_USR_WATER_IN {
            get {
                return _customCoolUsrIn ?? (COOLING_USR_WATER_OUT + COOLING_USR_WATER_DT);
            }
            set {
                _customCoolUsrIn = value;
            }
        }
        /// <summary>
        /// The DT is added here too. Minimum: 4 + 3 = 7.
        /// </summary>
        public virtual double HEATING_GEO_WATER_IN_MIN {
            get {
                return _customHeatGeoInMin ?? (HEATING_GEO_WATER_OUT_MIN + HEATING_GEO_WATER_DT_MIN);
            }
            set {
                _customHeatGeoInMin = value;
            }
        }
        /// <summary>
        /// 18 + 10 = 28.
        /// </summary>
        public virtual double HEATING_GEO_WATER_IN_MAX {
            get {
                return _customHeatGeoInMax ?? (HEATING_GEO_WATER_OUT_MAX + HEATING_GEO_WATER_DT_MAX);
            }
            set {
                _customHeatGeoInMax = value;
            }
        }
        /// <summary>
        /// 5 + 5 = 10.
        /// </summary>
        public virtual double HEATING_GEO_WATER_IN {
            get {
                return _customHeatGeoIn ?? (HEATING_GEO_WATER_OUT + HEATING_GEO_WATER_DT);
            }
            set {
                _customHeatGeoIn = value;
            }
        }
        /// <summary>
        /// The DT is subtracted, with the largest DT used for the minimum: 25 - 20 = 5.
        /// </summary>
        public virtual double HEATING_USR_WATER_IN_MIN {
            get {
                return _customHeatUsrInMin ?? (HEATING_USR_WATER_OUT_MIN - HEATING_USR_WATER_DT_MAX);
            }
            set {
                _customHeatUsrInMin = value;
            }
        }
        /// <summary>
        /// 80 - 3 = 77.
        /// </summary>
        public virtual double HEATING_USR_WATER_IN_MAX {
            get {
                return _customHeatUsrInMax ?? (HEATING_USR_WATER_OUT_MAX - HEATING_USR_WATER_DT_MIN);
            }
            set {
                _customHeatUsrInMax = value;
            }
        }
        /// <summary>
        /// 45 - 5 = 40.
        /// </summary>
        public virtual double HEATING_USR_WATER_IN {
            get {
                return _customHeatUsrIn ?? (HEATING_USR_WATER_OUT - HEATING_USR_WATER_DT);
            }
            set {
                _customHeatUsrIn = value;
            }
        }
        /// <summary>
        /// 25 - 15 = 10.
        /// </summary>
        public virtual double RECOVERY_WATER_IN_MIN {
            get {
                return _customRecInMin ?? (RECOVERY_WATER_OUT_MIN - RECOVERY_WATER_DT_MAX);
            }
            set {
                _customRecInMin = value;
            }
        }
        /// <summary>
        /// 55 - 3 = 52.
        /// </summary>
        public virtual double RECOVERY_WATER_IN_MAX {
            get {
                return _customRecInMax ?? (RECOVERY_WATER_OUT_MAX - RECOVERY_WATER_DT_MIN);
            }
            set {
                _customRecInMax = value;
            }
        }
        /// <summary>
        /// 50 - 5 = 45.
        /// </summary>
        public virtual double RECOVERY_WATER_IN {
            get {
                return _customRecIn ?? (RECOVERY_WATER_OUT - RECOVERY_WATER_DT);
            }
            set {
                _customRecIn = value;
            }
        }
        /// <summary>
        /// The getter reports whatever system the converter currently uses. Custom swaps in the
        /// session's user converter object. The other three cases reconfigure the existing
        /// converter in place. Any other value leaves it unchanged.
        /// </summary>
        public MeasureSystems MeasureSystem {
            get {
                return mSystem_converter.UsedMeasureSystem;
            }
            set {
                switch (value) {
                    case MeasureSystems.Aldenex:
                        mSystem_converter.SetAldenexSystem();
                        break;
                    case MeasureSystems.Custom:
                        mSystem_converter = MySession.Current.UserSystem;
                        break;
                    case MeasureSystems.Imperial:
                        mSystem_converter.SetImperialSystem();
                        break;
                    case MeasureSystems.International:
                        mSystem_converter.SetInternationalSystem();
                        break;
                }
            }
        }
        /// <summary>
        /// Taken from the session when the object is constructed. It is replaced only when
        /// MeasureSystem is set to Custom.
        /// </summary>
        internal zentaVio.Generic.MeasureSystem mSystem_converter = MySession.Current.AppSystem;
        public Calculator.SelectionCalculationMode CalculationMode = Calculator.SelectionCalculationMode.Full;
        public Calculator.UnitInfos UnitInfo = new Calculator.UnitInfos();
        public Calculator.sWaterStation WSTdata;
        protected string unitCode;
        protected Aldenex.Configurator.ConfigEngine unitConfig;
        protected bool isEngineLinked;
        /// <summary>
        /// Neither this nor DS is assigned in the base class; subclasses fill them during their own
        /// setup.
        /// </summary>
        protected partLoad part_load;
        protected Calculator.sWWchiller DS;
        /// <summary>
        /// Empty by default. A subclass that skips overriding both Init overloads leaves unitCode
        /// and unitConfig unset.
        /// </summary>
        public virtual void Init(Aldenex.Configurator.ConfigEngine engine) {
        }
        public virtual void Init(string unit_code, eSelectionType sel_type, string commercial_code) {
        }
        /// <summary>
        /// Returning false signals that no unit data was produced, and unitDS is left as passed in.
        /// </summary>
        public virtual bool GetUnitData(ref Calculator.sWWchiller unitDS, bool CalculateToo = true) {
            return false;
        }
        /// <summary>
        /// Passes unitCode straight to partLoad.CanPartload, so the answer depends on an Init
        /// override having set it first.
        /// </summary>
        public virtual bool CanPartload() {
            return partLoad.CanPartload(unitCode);
        }
        /// <summary>
        /// Both search keys are empty strings unless a subclass supplies its own.
        /// </summary>
        public virtual Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode) {
            return Tuple.Create(string.Empty, string.Empty);
        }
        public virtual void UpdateOptions(string commercial_code, List<Calculator.control_item> ctrls) {
        }
        public virtual List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, Calculator.sWWchiller referenceDS) {
            return new List<Tuple<string, string>>();
        }
        /// <summary>
        /// Returns null, not an empty array, so callers must check before iterating.
        /// </summary>
        public virtual PageDocument.Document.Paragraph[] TechnicalDocument(string language = null) {
            return null;
        }
        public virtual List<baseElement> GetNotes(bool warningOnly, string language = null) {
            return new List<baseElement>();
        }
        /// <summary>
        /// This virtual overload answers false; the two-argument overload below does the actual
        /// size check.
        /// </summary>
        public virtual bool IsTooLong(int maxLength) {
            return false;
        }
        /// <summary>
        /// A depth of 0 is taken as "not given" and never counts as too long. Otherwise the
        /// session's app system decides the scale: metric multiplies maxLength by 1000, imperial by
        /// 304.8, the millimetres in a foot. Example: maxLength 3 gives a limit of 3000 (metric) or
        /// 914.4 (imperial), so a depth of 1000 is too long only in imperial.
        /// </summary>
        public bool IsTooLong(int maxLength, int depth) {
            if (depth == 0) {
                return false;
            }

            return zentaVio.MySession.Current.AppSystem.IsMetricLength() ? depth > maxLength * 1000 : depth > maxLength * 304.8;
        }
        /// <summary>
        /// The params array is ignored here; the default is an empty envelope list.
        /// </summary>
        public virtual List<Calculator.Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters) {
            return new List<Calculator.Envelope>();
        }
    }

    /// <summary>
    /// Overrides Init, GetUnitData and UpdateOptions with bodies that do nothing and report no
    /// data. Every other member keeps the base behaviour.
    /// </summary>
    class _Empty : _Base {
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code) {
        }
        public override bool GetUnitData(ref Calculator.sWWchiller unitDS, bool CalculateToo = true) {
            return false;
        }
        public override void UpdateOptions(string commercial_code, List<Calculator.control_item> ctrls) {
        }
    }
}
