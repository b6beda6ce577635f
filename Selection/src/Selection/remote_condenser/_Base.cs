/*
 * Holds the default input limits and current values for remote condenser selection (air and
 * low-air temperature, humidity, evaporating temperature), a measure-system converter, and virtual
 * hooks for subclasses. Feature and verification hooks answer false or an empty list by default.
 * The connection hooks throw unless a subclass overrides them. The two SetMinimum methods read a
 * filled unit structure to pick AIR_MIN and LOWAIR_MIN, so those limits only reflect a unit after
 * those calls.
 */
using System;
using System.Collections.Generic;
using zentaVio;
using static PageDocument.Document;
using static zentaVio.Generic;
using Newtonsoft.Json.Linq;


namespace Selection.remote_condenser
{
    public abstract class _Base
    {
        public double LOWAIR = 0.0;
        protected internal Aldenex.RCDCSelector.Calculator.sRCDC DS;
        /// <summary>
        /// The getter reports the converter's current system. Aldenex, Imperial and International
        /// reconfigure the existing converter in place, and any other enum value does nothing.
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
                        // Custom replaces the converter with a copy of the session's user system instead of
                        // reconfiguring it.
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
        /// The ref parameter lets an override change the caller's unit structure while checking it.
        /// </summary>
        public virtual bool VerifyUnit(ref Aldenex.RCDCSelector.Calculator.sRCDC unitDS)
        {
            return false;
        }
        /// <summary>
        /// Returns an empty list whatever warningOnly or language is passed.
        /// </summary>
        public virtual List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            return new List<baseElement>();
        }

        /// <summary>
        /// This and the three feature queries below answer false for any input unless overridden.
        /// </summary>
        public virtual bool IsVerticallyInstallable(int fanDiameter, int fanNumber)
        {
            return false;
        }

        public virtual bool HasAxiTop(int fanDiameter)
        {
            return false;
        }

        public virtual bool HasSpraySystem(int fanDiameter)
        {
            return false;
           
        }

        public virtual bool HasOxyVap(int fanDiameter)
        {
            return false;

        }

        /// <summary>
        /// These are the two candidates for AIR_MIN. AIR_MIN starts equal to the standard value,
        /// 10.0, until SetMinimumAirTemperature runs.
        /// </summary>
        internal double AIR_MIN_OXYVAP_SPRAYSYSTEM = 20.0;
        internal double AIR_MIN_STANDARD = 10.0;
        public double AIR_MIN = 10.0;
        public double AIR_MAX = 50.0;
        public double AIR = 35.0;
        /// <summary>
        /// These are the two candidates for LOWAIR_MIN, which starts at the EC value, -50.0.
        /// </summary>
        internal double LOWAIR_MIN_EC = -50.0;
        internal double LOWAIR_MIN_OO = -25.0;
        public double LOWAIR_MIN = -50.0;
        public double LOWAIR_MAX = 10.0;
        public double HUMIDITY_MIN = 15.0;
        public double HUMIDITY_MAX = 70.0;
        public double HUMIDITY = 50.0;
        public double EVAPORATING_MIN = 30.0;
        public double EVAPORATING_MAX = 60.0;
        public double EVAPORATING = 50.0;


        /// <summary>
        /// This and the outlet method throw unless a subclass overrides them.
        /// </summary>
        public virtual int CustomizeInletConnections(Aldenex.RCDCSelector.Calculator.RefrigerantTypes refrigerant, string coilCode, int coilNumber, int capacity)
        {
            throw new Exception("It's mandatory to define this method!");
        }

        public virtual int CustomizeOutletConnections(Aldenex.RCDCSelector.Calculator.RefrigerantTypes refrigerant, string coilCode, int coilNumber, int capacity)
        {
            throw new Exception("It's mandatory to define this method!");
        }

        public virtual void SetMinimumAirTemperature(ref Aldenex.RCDCSelector.Calculator.sRCDC unitDS)
        {
            // For example, OxyVap on board gives 20.0, spray on board gives 20.0, and neither
            // gives 10.0.
            AIR_MIN = unitDS.Results.OxyVap.isOnBoard || unitDS.Results.SpraySystem.isOnBoard ? AIR_MIN_OXYVAP_SPRAYSYSTEM : AIR_MIN_STANDARD;
        }

        public virtual void SetMinimumLowAirTemperature(ref Aldenex.RCDCSelector.Calculator.sRCDC unitDS)
        {
            // Inverter fans give -50.0, and any other fans give -25.0.
            LOWAIR_MIN = unitDS.Fans.isInverter ? LOWAIR_MIN_EC : LOWAIR_MIN_OO;
        }

        /// <summary>
        /// The field is set from the session's AppSystem when the object is built, and the
        /// MeasureSystem setter later changes or replaces it.
        /// </summary>
        protected MeasureSystem mSystem_converter = MySession.Current.AppSystem;
    }
}
