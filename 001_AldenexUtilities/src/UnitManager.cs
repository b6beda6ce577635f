namespace Aldenex.Utilities
{
    /// <summary>
    /// Specifies identifiers to indicate the current measure unit of a temperature.
    /// </summary>
    public enum MeasureUnitTemperatureType
    {
        Celsius,

        Fahrenheit,

        Kelvin
    }


    /// <summary>
    /// Specifies identifiers to indicate the current measure unit of a speed.
    /// </summary>
    public enum MeasureUnitSpeedType
    {
        MetersPerSecond,

        FeetsPerMinute
    }


    /// <summary>
    /// Specifies identifiers to indicate the current measure unit of a pressure.
    /// </summary>
    public enum MeasureUnitPressureType
    {
        Pascal,

        KiloPascal,

        PoundsPerSquareInch,

        FeetWater,

        Bar,

        Atmosphere,

        MillimeterOfWater
    }


    /// <summary>
    /// Specifies identifiers to indicate the current measure unit of a power.
    /// </summary>
    public enum MeasureUnitPowerType
    {
        /// <summary>
        /// Watt [W]
        /// </summary>
        Watt,

        /// <summary>
        /// Kilowatt [kW]
        /// </summary>
        KiloWatt,

        /// <summary>
        /// Megabtu (British Thermal Unit) [MBTU]
        /// </summary>
        MegaBTU,

        /// <summary>
        /// Kilowbtu (British Thermal Unit) [kBTU]
        /// </summary>
        KiloBTU,

        /// <summary>
        /// Tons
        /// </summary>
        Tons,

        /// <summary>
        /// Thermal Unit (British Thermal Unit)
        /// </summary>
        BritishThermalUnit
    }


    /// <summary>
    /// Specifies identifiers to indicate the current measure unit of a size.
    /// </summary>
    public enum MeasureUnitSizeType
    {
        Meters,

        Millimeters,

        Inches,

        Feets
    }


    /// <summary>
    /// Specifies identifiers to indicate the current measure unit of a capacity.
    /// </summary>
    public enum MeasureUnitCapacityType
    {
        LitersPerHour = 0,

        LitersPerMinute,

        LitersPerSecond,

        GallonsPerHourUS,

        GallonsPerMinutesUS,

        CubicMetersPerHour,

        CubicMetersPerMinute,

        CubicMetersPerSecond,

        CubicFootPerMinute,

    }


    /// <summary>
    /// Specifies identifiers to indicate the current measure unit of a sound power.
    /// </summary>
    public enum MeasureUnitSoundPowerType
    {
        /// <summary>
        /// Decibel [dB]
        /// </summary>
        Decibel
    }


    /// <summary>
    /// Specifies identifiers to indicate the current measure unit of a weight.
    /// </summary>
    public enum MeasureUnitWeightType
    {
        Grams,

        KiloGrams,

        Pounds
    }


    /// <summary>
    /// Specifies identifiers to indicate the current measure unit of a volume.
    /// </summary>
    public enum MeasureUnitVolumeType
    {
        CubicDecimeters,

        CubicInches,

        CubicFeets,

        Liters
    }


}
