/*
 * Provides the base for heat recovery models: default values and limits for exhaust and fresh air
 * temperature, humidity, flow and pressure and for plenum water, plus hooks a model fills in. Init
 * and CalculateUnit must be implemented. The other hooks default to doing nothing, throwing, or
 * returning no notes.
 */
using System.Collections.Generic;
using static Aldenex.ChillerSelector.Calculator;
using static zentaVio.Generic;
using static PageDocument.Document;



namespace Selection.heat_recovery
{

    public abstract class _Base
    {
        public double EXHAUST_TEMPERATURE_MIN = 10.0;

        public double EXHAUST_TEMPERATURE_MAX = 50.0;

        public double EXHAUST_TEMPERATURE = 20.0;

        public double EXHAUST_RELATIVE_HUMIDITY = 50.0;

        /// <summary>
        /// Fields without an initializer, such as this minimum, the pressure values and PLENUM_DT,
        /// start at 0, and the string fields start as null.
        /// </summary>
        public double EXHAUST_FLOW_MIN;

        public double EXHAUST_FLOW_MAX = 1000.0;

        public double EXHAUST_FLOW = 100.0;

        public double EXHAUST_PRESSURE_MIN;

        public double EXHAUST_PRESSURE_MAX = 100.0;

        public double EXHAUST_PRESSURE;

        public double FRESH_TEMPERATURE_MIN = -10.0;

        public double FRESH_TEMPERATURE_MAX = 50.0;

        public double FRESH_TEMPERATURE = 10.0;

        public string FreshSideFilter;

        public double FRESH_RELATIVE_HUMIDITY = 80.0;

        public double FRESH_FLOW_MIN;

        public double FRESH_FLOW_MAX = 1000.0;

        public double FRESH_FLOW = 100.0;

        public double FRESH_PRESSURE_MIN;

        public double FRESH_PRESSURE_MAX = 100.0;

        public double FRESH_PRESSURE;

        public double PLENUM_WATER_IN_MIN = 5.0;

        public double PLENUM_WATER_IN_MAX = 17.0;

        public double PLENUM_WATER_IN = 7.0;

        public double PLENUM_WATER_OUT_MIN = 8.0;

        public double PLENUM_WATER_OUT_MAX = 24.0;

        public double PLENUM_WATER_OUT = 12.0;

        public double PLENUM_DT;

        public string unitDrawing;

        public string selectionNote;

        public abstract void Init(string unit_code, eSelectionType sel_type, string commercial_code);

        public abstract bool CalculateUnit(sAirRecovery unitDS);

        /// <summary>
        /// Empty by default, so a model without options leaves the given controls as they are.
        /// </summary>
        public virtual void UpdateOptions(string unit_size, List<control_item> ctrls)
        {
        }

        /// <summary>
        /// Calling this on a model that does not override it throws NotImplementedException.
        /// </summary>
        public virtual OperatingMode SetPlenumMode(double freshAirTemperature, double exhaustAirTemperature)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// The base returns a new empty list, so a model without notes yields nothing whether or
        /// not only warnings are asked for.
        /// </summary>
        public virtual List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            return new List<baseElement>();
        }
    }
}
