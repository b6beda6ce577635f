/*
 * Holds the shared base for air-to-water unit handlers. It keeps public default operating limits
 * per mode and inlet-temperature properties derived from outlet and DT unless overridden. It also
 * holds a measure-system converter and the protected state subclasses fill: unit code,
 * configuration engine, linked flag and the cached unit data ke. Virtual members return empty,
 * false or null results until a subclass overrides them. _Empty is a handler whose loads always
 * fail.
 */
using System;
using System.Collections.Generic;

using Aldenex.Configurator;
using static Aldenex.Configurator.ConfigHelpers;

using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;

using zentaVio;
using static zentaVio.Generic;
using static PageDocument.Document;

namespace Selection.air_to_water
{
    /// <summary>
    /// Subclasses call an Init overload to set unitConfig and may replace any default limit before
    /// calculating.
    /// </summary>
    public abstract class _Base
    {
        #region public fields
        public double COOLING_AIR_MIN = -15, COOLING_AIR_MAX = 50, COOLING_AIR = 35;
        public double COOLING_EVAPORATING_MIN = -6, COOLING_EVAPORATING_MAX = 15, COOLING_EVAPORATING = 5;
        public double COOLING_WATER_OUT_MIN = -10, COOLING_WATER_OUT_MAX = 18, COOLING_WATER_OUT = 7;
        public double COOLING_WATER_DT_MIN = 3, COOLING_WATER_DT_MAX = 10, COOLING_WATER_DT = 5;
        /// <summary>
        /// Cooling inlet adds DT to the outlet: defaults give min -10 + 3 = -7, max 18 + 10 = 28,
        /// and nominal 7 + 5 = 12. Once a value is set, the getter returns it regardless of later
        /// changes to OUT or DT.
        /// </summary>
        public virtual double COOLING_WATER_IN_MIN { get { return _customCoolInMin ?? (COOLING_WATER_OUT_MIN + COOLING_WATER_DT_MIN); } set { _customCoolInMin = value; } }
        public virtual double COOLING_WATER_IN_MAX { get { return _customCoolInMax ?? (COOLING_WATER_OUT_MAX + COOLING_WATER_DT_MAX); } set { _customCoolInMax = value; } }
        public virtual double COOLING_WATER_IN { get { return _customCoolIn ?? (COOLING_WATER_OUT + COOLING_WATER_DT); } set { _customCoolIn = value; } }

        public double FREECOOLING_AIR_MIN = -20, FREECOOLING_AIR_MAX = 15, FREECOOLING_AIR = 2;
        public double FREECOOLING_WATER_IN_MIN = -12, FREECOOLING_WATER_IN_MAX = 28, FREECOOLING_WATER_IN = 15;
        public double FREECOOLING_GLYCOLFREE_GLYCOL = 30;

        public double HEATING_AIR_MIN = -20, HEATING_AIR_MAX = 45, HEATING_AIR = 7;
        public double HEATING_WATER_OUT_MIN = 25, HEATING_WATER_OUT_MAX = 65, HEATING_WATER_OUT = 45;
        public double HEATING_WATER_DT_MIN = 3, HEATING_WATER_DT_MAX = 10, HEATING_WATER_DT = 5;
        /// <summary>
        /// Heating inlet subtracts DT. The minimum uses the largest DT and the maximum the
        /// smallest: 25 - 10 = 15, 65 - 3 = 62, nominal 45 - 5 = 40.
        /// </summary>
        public virtual double HEATING_WATER_IN_MIN { get { return _customHeatInMin ?? (HEATING_WATER_OUT_MIN - HEATING_WATER_DT_MAX); } set { _customHeatInMin = value; } }
        public virtual double HEATING_WATER_IN_MAX { get { return _customHeatInMax ?? (HEATING_WATER_OUT_MAX - HEATING_WATER_DT_MIN); } set { _customHeatInMax = value; } }
        public virtual double HEATING_WATER_IN { get { return _customHeatIn ?? (HEATING_WATER_OUT - HEATING_WATER_DT); } set { _customHeatIn = value; } }

        public double RECOVERY_AIR_MIN = -20, RECOVERY_AIR_MAX = 45, RECOVERY_AIR = 7;
        public double RECOVERY_WATER_OUT_MIN = 35, RECOVERY_WATER_OUT_MAX = 55, RECOVERY_WATER_OUT = 50;
        public double RECOVERY_WATER_DT_MIN = 3, RECOVERY_WATER_DT_MAX = 15, RECOVERY_WATER_DT = 5;
        /// <summary>
        /// Same rule as heating: 35 - 15 = 20, 55 - 3 = 52, nominal 50 - 5 = 45, until a value is
        /// assigned.
        /// </summary>
        public virtual double RECOVERY_WATER_IN_MIN { get { return _customRecInMin ?? (RECOVERY_WATER_OUT_MIN - RECOVERY_WATER_DT_MAX); } set { _customRecInMin = value; } }
        public virtual double RECOVERY_WATER_IN_MAX { get { return _customRecInMax ?? (RECOVERY_WATER_OUT_MAX - RECOVERY_WATER_DT_MIN); } set { _customRecInMax = value; } }
        public virtual double RECOVERY_WATER_IN { get { return _customRecIn ?? (RECOVERY_WATER_OUT - RECOVERY_WATER_DT); } set { _customRecIn = value; } }

        public double BOOSTER_INTERNAL_WATER_OUT_MIN = 25, BOOSTER_INTERNAL_WATER_OUT_MAX = 55, BOOSTER_INTERNAL_WATER_OUT = 45;
        public double BOOSTER_INTERNAL_WATER_DT_MIN = 3, BOOSTER_INTERNAL_WATER_DT_MAX = 10, BOOSTER_INTERNAL_WATER_DT = 5;

        public double BOOSTER_WATER_OUT_MIN = 50, BOOSTER_WATER_OUT_MAX = 75, BOOSTER_WATER_OUT = 55;
        public double BOOSTER_WATER_DT_MIN = 3, BOOSTER_WATER_DT_MAX = 20, BOOSTER_WATER_DT = 10;
        /// <summary>
        /// Booster inlet defaults: 50 - 20 = 30, 75 - 3 = 72, nominal 55 - 10 = 45.
        /// </summary>
        public virtual double BOOSTER_WATER_IN_MIN { get { return _customBoostInMin ?? (BOOSTER_WATER_OUT_MIN - BOOSTER_WATER_DT_MAX); } set { _customBoostInMin = value; } }
        public virtual double BOOSTER_WATER_IN_MAX { get { return _customBoostInMax ?? (BOOSTER_WATER_OUT_MAX - BOOSTER_WATER_DT_MIN); } set { _customBoostInMax = value; } }
        public virtual double BOOSTER_WATER_IN { get { return _customBoostIn ?? (BOOSTER_WATER_OUT - BOOSTER_WATER_DT); } set { _customBoostIn = value; } }

        public SelectionCalculationMode CalculationMode = SelectionCalculationMode.Full;
        public UnitInfos UnitInfo = new UnitInfos();

        /// <summary>
        /// Get reports the converter's current system. Set changes the existing converter in place
        /// for the fixed systems. For Custom it swaps in the session's user system object, and any
        /// unlisted value leaves it unchanged.
        /// </summary>
        public MeasureSystems MeasureSystem
        {
            get
            {
                return mSystem_converter.UsedMeasureSystem;
            }
            set
            {
                switch (value)
                {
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

        public bool SkipStatusOnErrors;
        public bool DCPXon;
        public bool ACSon;
        public double GlycolFreeSidePercentage;
        public bool hasOptionalXP10;
        #endregion

        #region public methods
        public virtual void Init(string unit_code, eSelectionType sel_type, string commercial_code) { }
        public virtual void Init(Aldenex.Configurator.ConfigEngine engine) { }

        public List<Accessory> Accessories { get { return unitAccessories; } set { unitAccessories = value; } }
        public virtual bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true) { return false; }
        public virtual bool GetUnitData(ref sCapsule unitDS, bool CalculateToo = true) { return false; }
        /// <summary>
        /// Defaults to the part-load table lookup for unitCode, so unitCode must be set by Init
        /// before this is called.
        /// </summary>
        public virtual bool CanPartload() { return partLoad.CanPartload(unitCode); }

        public virtual System.Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode) { return System.Tuple.Create(string.Empty, string.Empty); }

        public virtual void UpdateOptions(string commercial_code, List<Calculator.control_item> ctrls) { }

        public virtual List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        { return (new List<Tuple<string, string>>()); }
        public virtual List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sCapsule referenceDS)
        { return (new List<Tuple<string, string>>()); }

        public virtual PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        { return (null); }

        public virtual List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        { return (new List<baseElement>()); }

        /// <summary>
        /// Uses the C dimension of the loaded unit data as the depth, so ke must be loaded first.
        /// </summary>
        public virtual bool IsTooLong(int maxLength) { return (IsTooLong(maxLength, ke.GeneralData.Dimensions.C)); }

        /// <summary>
        /// Depth is in millimetres and maxLength in metres or feet, depending on the session's
        /// length system. A depth of 0 is treated as unknown and never too long.
        /// </summary>
        public bool IsTooLong(int maxLength, int depth)
        {
            if (depth == 0) { return false; }

            if (MySession.Current.AppSystem.IsMetricLength())
            {
                // Metric example: maxLength 12 gives a limit of 12000, so a depth of 12001 is too
                // long.
                return (depth > (maxLength * 1000));
            }
            else
            {
                // One foot is 304.8 mm: maxLength 12 gives 3657.6.
                return (depth > (maxLength * 304.8));
            }
        }

        public virtual bool hasFanSpeedControl() { return (false); }

        #endregion

        protected string unitCode;
        protected Aldenex.Configurator.ConfigEngine unitConfig;
        protected List<Accessory> unitAccessories;
        /// <summary>
        /// Starts as the session's application system; the MeasureSystem setter can reconfigure or
        /// replace it.
        /// </summary>
        protected MeasureSystem mSystem_converter = MySession.Current.AppSystem;
        /// <summary>
        /// True when the engine came from the caller; subclasses then leave its commercial code
        /// alone.
        /// </summary>
        protected bool isEngineLinked;

        protected partLoad part_load;

        /// <summary>
        /// Unit data from the last load, shared by the calculation, document and length checks;
        /// null until a subclass loads it.
        /// </summary>
        protected sAWchiller ke;

        public virtual double[] GetGenericDiagram(string mainTag, string subTag = null, eCalcWhere mode = eCalcWhere.None) { return (new double[0]); }
        public virtual double GetGenericDiagramValue(string mainTag, string subTag = null, eCalcWhere mode = eCalcWhere.None) { return (0); }
        public virtual List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters) { return (new List<Envelope>()); }

        /// <summary>
        /// Override slots for the inlet properties above; null means the value is derived from OUT
        /// and DT.
        /// </summary>
        protected double? _customCoolInMin, _customCoolInMax, _customCoolIn;
        protected double? _customHeatInMin, _customHeatInMax, _customHeatIn;
        protected double? _customRecInMin, _customRecInMax, _customRecIn;
        protected double? _customBoostInMin, _customBoostInMax, _customBoostIn;
    }

    /// <summary>
    /// Placeholder handler: Init does nothing and both GetUnitData overloads report failure.
    /// </summary>
    class _Empty : _Base
    {
        #region implemented
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
        }

        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true) { return false; }
        public override bool GetUnitData(ref sCapsule unitDS, bool CalculateToo = true) { return false; }

        public override void UpdateOptions(string commercial_code, List<control_item> ctrls) { }
        #endregion
    }
}
