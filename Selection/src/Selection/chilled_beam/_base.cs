/*
 * Defines a common base for chilled-beam models. It holds public default limits for cooling and
 * heating inputs, plus a measure-system converter taken from the current session. Subclasses
 * implement Init and CalculateUnit. The MeasureSystem property reads and reconfigures that shared
 * converter. The remaining virtual hooks return empty or null results unless a subclass overrides
 * them.
 */
using System.Collections.Generic;
using static Aldenex.ChillerSelector.Calculator;

namespace Selection.chilled_beam {
    /// <summary>
    /// Common contract for chilled-beam models, with default input limits for both modes and a
    /// selectable measure system.
    /// </summary>
    public abstract class _Base {
        /// <summary>
        /// Set once per instance from the session's application system. The MeasureSystem setter
        /// may later reconfigure this object in place or swap in the session user system.
        /// </summary>
        internal zentaVio.Generic.MeasureSystem mSystem_converter = zentaVio.MySession.Current.AppSystem;

        /// <summary>
        /// Each quantity has a minimum, a maximum and a default that lies between them; the water
        /// step minimum of 0.1 keeps the step-based divisions finite.
        /// </summary>
        public double
            COOLING_ROOM_AIR_MIN = 22,
            COOLING_ROOM_AIR_MAX = 30,
            COOLING_ROOM_AIR = 26,
            COOLING_ROOM_HUMIDITY_MIN = 30,
            COOLING_ROOM_HUMIDITY_MAX = 70,
            COOLING_ROOM_HUMIDITY = 50,
            COOLING_FRESH_FLOW_MIN = 1,
            COOLING_FRESH_FLOW_MAX = 1000,
            COOLING_FRESH_FLOW = 17,
            COOLING_FRESH_AIR_MIN = 10,
            COOLING_FRESH_AIR_MAX = 30,
            COOLING_FRESH_AIR = 16,
            COOLING_WATER_IN_MIN = 12,
            COOLING_WATER_IN_MAX = 20,
            COOLING_WATER_IN = 16,
            COOLING_WATER_DT_MIN = 0.1,
            COOLING_WATER_DT_MAX = 10,
            COOLING_WATER_DT = 4.5,
            COOLING_MASSFLOW_MIN = 0.001,
            COOLING_MASSFLOW_MAX = 5,
            COOLING_MASSFLOW = 0.04,
            HEATING_ROOM_AIR_MIN = 15,
            HEATING_ROOM_AIR_MAX = 35,
            HEATING_ROOM_AIR = 22,
            HEATING_ROOM_HUMIDITY_MIN = 30,
            HEATING_ROOM_HUMIDITY_MAX = 70,
            HEATING_ROOM_HUMIDITY = 50,
            HEATING_FRESH_FLOW_MIN = 1,
            HEATING_FRESH_FLOW_MAX = 1000,
            HEATING_FRESH_FLOW = 17,
            HEATING_FRESH_AIR_MIN = 15,
            HEATING_FRESH_AIR_MAX = 45,
            HEATING_FRESH_AIR = 22,
            HEATING_WATER_IN_MIN = 28,
            HEATING_WATER_IN_MAX = 70,
            HEATING_WATER_IN = 50,
            HEATING_WATER_DT_MIN = 0.1,
            HEATING_WATER_DT_MAX = 10,
            HEATING_WATER_DT = 4.5,
            HEATING_MASSFLOW_MIN = 0.001,
            HEATING_MASSFLOW_MAX = 5,
            HEATING_MASSFLOW = 0.04,
            SOUNDPOWER_THRESHOLD = 25;

        public abstract void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code);
        /// <summary>
        /// The model data is passed by ref, so an implementation can hand a replaced or updated
        /// structure back to the caller along with the success flag.
        /// </summary>
        public abstract bool CalculateUnit(ref zentaVio.Generic.sChilledBeam unitDS);

        public zentaVio.Generic.MeasureSystems MeasureSystem {
            get {
                // Reads the setting from the converter itself rather than storing the assigned
                // value, so after a Custom swap it reports whatever the user system holds.
                return mSystem_converter.UsedMeasureSystem;
            }
            set {
                // A value outside these four cases matches no branch and leaves the converter
                // untouched.
                switch (value) {
                    case zentaVio.Generic.MeasureSystems.International: mSystem_converter.SetInternationalSystem(); break;
                    case zentaVio.Generic.MeasureSystems.Imperial: mSystem_converter.SetImperialSystem(); break;
                    // Custom replaces the converter with a copy of the session user system instead of
                    // reconfiguring the current one.
                    case zentaVio.Generic.MeasureSystems.Custom: mSystem_converter = zentaVio.MySession.Current.UserSystem; break;
                    case zentaVio.Generic.MeasureSystems.Aldenex: mSystem_converter.SetAldenexSystem(); break;
                }
            }
        }

        /// <summary>
        /// By default this does nothing, so the controls keep their current values and limits.
        /// </summary>
        public virtual void UpdateOptions(string commercial_code, List<control_item> ctrls) { }
        public virtual PageDocument.Document.Paragraph[] TechnicalDocument(string language = null) {
            // Returns null rather than an empty array when a subclass supplies no technical
            // document.
            return null;
        }

        public virtual List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null) {
            // A new list is built on each call, so callers may add to it without affecting later
            // calls.
            return new List<PageDocument.Document.baseElement>();
        }

        public virtual double[] GetGenericDiagram(string mainTag, string subTag) {
            // An empty array signals that the model has no diagram data for the given tags.
            return new double[] { };
        }
    }
}
