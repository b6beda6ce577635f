namespace Aldenex.Utilities
{
    /// <summary>
    /// Specifies identifiers to indicate the current measure unit of a temperature.
    /// </summary>
    public enum MeasureUnitTemperatureType
    {
        Celsius,

        Fahrenheit,

        Kelvin,

        Celcius = Celsius, C = Celsius, F = Fahrenheit, K = Kelvin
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

        MillimeterOfWater,

        Pa = Pascal, kPa = KiloPascal, PSI = PoundsPerSquareInch, ftH2O = FeetWater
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
        BritishThermalUnit,

        W = Watt, kW = KiloWatt, MBH = MegaBTU, BTU = BritishThermalUnit
    }


    /// <summary>
    /// Specifies identifiers to indicate the current measure unit of a size.
    /// </summary>
    public enum MeasureUnitSizeType
    {
        Meters,

        Millimeters,

        Inches,

        Feets,

        m = Meters, mm = Millimeters, inch = Inches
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

        LitersHour = LitersPerHour, LitersSecond = LitersPerSecond, GphUS = GallonsPerHourUS, GpmUS = GallonsPerMinutesUS,
        CubicMetersHour = CubicMetersPerHour, CubicFoot = CubicFootPerMinute, Cumh = CubicMetersPerHour, Ms = CubicMetersPerSecond,
        // database codes: LH, LS, GPH, GPM, MCH, CFM
        m3h = LitersPerHour, m3s = LitersPerSecond, GPH = GallonsPerHourUS, GPM = GallonsPerMinutesUS, ft3h = CubicMetersPerHour, CFM = CubicFootPerMinute
    }


    /// <summary>
    /// Specifies identifiers to indicate the current measure unit of a sound power.
    /// </summary>
    public enum MeasureUnitSoundPowerType
    {
        /// <summary>
        /// Decibel [dB]
        /// </summary>
        Decibel,

        dB = Decibel, dB_A = Decibel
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
