/*
 * Holds the shared base for dry cooler models: default values and min/max limits for air, low air,
 * humidity and water temperatures, a switchable measure-system converter, and virtual hooks. Each
 * model overrides these hooks to describe its feeders, option support and connection sizes. Two
 * methods narrow the lower air limits from a unit's data. _Empty does the same from plain flags
 * when no unit data is at hand.
 */
using System.Collections.Generic;
using static Aldenex.RCDCSelector.Calculator;
using System;
using static PageDocument.Document;
using zentaVio;
using static zentaVio.Generic;


namespace Selection.dry_cooler
{

    public abstract class _Base
    {
        /// <summary>
        /// Reads and switches the units of measure through mSystem_converter; any value outside the
        /// four handled cases leaves the converter as it is.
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
                        {
                            mSystem_converter.SetAldenexSystem();
                            break;
                        }

                    // Custom replaces the converter object with the session's user system instead
                    // of reconfiguring the current one, so later calls go to that object.
                    case MeasureSystems.Custom:
                        {
                            mSystem_converter = MySession.Current.UserSystem;
                            break;
                        }

                    case MeasureSystems.Imperial:
                        {
                            mSystem_converter.SetImperialSystem();
                            break;
                        }

                    case MeasureSystems.International:
                        {
                            mSystem_converter.SetInternationalSystem();
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// These two internal values are the candidates SetMinimumAirTemperature chooses between;
        /// AIR_MIN keeps its -20 start value until that method runs.
        /// </summary>
        internal double AIR_MIN_OXYVAP_SPRAYSYSTEM = 20.0;
        internal double AIR_MIN_STANDARD = 10.0;

        public double AIR_MIN = -20.0;
        public double AIR_MAX = 50.0;
        public double AIR = 35.0;

        /// <summary>
        /// Inverter fans allow -50 and other fans -25; SetMinimumLowAirTemperature copies one of
        /// these into LOWAIR_MIN.
        /// </summary>
        internal double LOWAIR_MIN_EC = -50.0;
        internal double LOWAIR_MIN_OO = -25.0;
        public double LOWAIR_MIN = -50.0;
        public double LOWAIR_MAX = 10.0;
        public double LOWAIR = 5.0;

        public double HUMIDITY_MIN = 15.0;
        public double HUMIDITY_MAX = 70.0;
        public double HUMIDITY = 50.0;

        public double WATER_IN_MIN = -15.0;
        public double WATER_IN_MAX = 95.0;
        public double WATER_IN = 45.0;

        public double WATER_OUT_MIN = -15.0;
        public double WATER_OUT_MAX = 90.0;
        public double WATER_OUT = 40.0;

        protected internal sRCDC DS;

        public int[] MaxRangeFeeders;
        /// <summary>
        /// Starts as the session's application system and is replaced only when MeasureSystem is
        /// set to Custom.
        /// </summary>
        protected MeasureSystem mSystem_converter = MySession.Current.AppSystem;

        /// <summary>
        /// The base answer is false, so a model that does not override verification never passes.
        /// </summary>
        public virtual bool VerifyUnit(ref sRCDC unitDS)
        {
            return false;
        }

        public virtual List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            return new List<baseElement>();
        }

        /// <summary>
        /// The default is a one-element array holding 0.
        /// </summary>
        public virtual int[] AvailableFeeders(int fanDiameter, int fanNumber, int coilRows)
        {
            return new int[1];
        }

        public virtual bool IsVerticallyInstallable(int fanDiameter, int fanNumber)
        {
            return false;
        }

        public virtual bool UnitWithRestrictedFeeders(int fanDiameter, int fanNumber)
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
        /// Throws for any model that does not override it, so each model asked for connection sizes
        /// has to supply its own.
        /// </summary>
        public virtual string CustomizeConnections(int coilFlow)
        {
            throw new Exception("It's mandatory to define this method!");
        }


        public virtual void SetMinimumLowAirTemperature(ref sRCDC unitDS)
        {
            LOWAIR_MIN = unitDS.Fans.isInverter ? LOWAIR_MIN_EC : LOWAIR_MIN_OO;
        }

        public virtual void SetMinimumAirTemperature(ref sRCDC unitDS)
        {
            // Example: a unit with OxyVap or the spray system on board gets AIR_MIN 20; a unit
            // with neither gets 10.
            AIR_MIN = (unitDS.Results.OxyVap.isOnBoard || unitDS.Results.SpraySystem.isOnBoard) ? AIR_MIN_OXYVAP_SPRAYSYSTEM : AIR_MIN_STANDARD;
        }
    }


    /// <summary>
    /// Applies the same limit choices as the base from plain flags, for use without a unit data
    /// set; these methods take bools, so they sit beside the ref-taking base versions rather than
    /// replacing them.
    /// </summary>
    public class _Empty : _Base
    {
        public void SetMinimumAirTemperature(bool hasAdiabatic)
        {
            AIR_MIN = hasAdiabatic ? AIR_MIN_OXYVAP_SPRAYSYSTEM : AIR_MIN_STANDARD;
        }

        public void SetMinimumLowAirTemperature(bool isInverter)
        {
            LOWAIR_MIN = isInverter ? LOWAIR_MIN_EC : LOWAIR_MIN_OO;
        }
    }
}
