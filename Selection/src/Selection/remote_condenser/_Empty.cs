/*
 * Concrete subclass whose overloads set AIR_MIN and LOWAIR_MIN from plain flags instead of a unit
 * structure, keeping every other base default.
 */
namespace Selection.remote_condenser
{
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
