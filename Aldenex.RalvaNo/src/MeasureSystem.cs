/*
 * Defines a named set of units for the quantities of a unit selection: air and water temperature,
 * water and air flow, cooling, heating and electrical power, pressures, sound power and sizes.
 * MeasureSystem holds one unit object per quantity, and its constructor fills in the standard set.
 * Each nested MeasureUnit class pairs an enum value with an id, a name, two abbreviations and a
 * rounding digit count. The one-argument constructors look these labels up with a switch on the
 * enum, while the six-argument ones take them as given. IsEqual on every unit class compares the
 * enum values only, and whether a user owns the system decides whether it is read-only.
 */
using System;
using Aldenex.Utilities;

namespace Aldenex.RalvaNo{
    [Serializable]
    public class  MeasureSystem
    {
        /// <summary>
        /// Starts at 0 from the constructor; nothing in this class assigns it afterwards.
        /// </summary>
        public long id;
        /// <summary>
        /// Backing field of idUser; it is written only through that property, so isReadonly follows
        /// it.
        /// </summary>
        private long? _idUser;
        public long? idUser { 
            get{ return _idUser;} 
            set
            {
                _idUser=value;
                // A system with no owning user is read-only: null sets isReadonly to true, while
                // any id such as 42 sets it to false. The flag is recomputed on every assignment.
                isReadonly=!_idUser.HasValue;
            }
        }
        /// <summary>
        /// Has its own public setter, so a direct assignment can leave it out of step with idUser
        /// until idUser is next assigned.
        /// </summary>
        public bool    isReadonly { get; set; }
        public string    name { get; set; }
        /// <summary>
        /// Each quantity has its own unit object, so air and water temperatures, or air and water
        /// flows, can be in different units of the same kind.
        /// </summary>
        public MeasureUnitTemperature temperatureAir { get; set; }
        public MeasureUnitTemperature temperatureWater { get; set; }
        public MeasureUnitCapacity    waterFlow { get; set; }
        public MeasureUnitPower       powerCool { get; set; }
        public MeasureUnitPower       powerHeat { get; set; }
        public MeasureUnitPressure    prevalence { get; set; }
        public MeasureUnitCapacity    airFlow { get; set; }
        public MeasureUnitPower       electricalPower { get; set; }
        public MeasureUnitSoundPower  soundPower { get; set; }
        public MeasureUnitSize        size { get; set; }
        public MeasureUnitPressure    pressureDrop { get; set; }

        /* constructor */
        public MeasureSystem()
        {
            // These defaults make up the standard system: PerformanceResults creates a new
            // MeasureSystem whenever it needs standard units as a conversion source or target, so
            // editing any unit here changes what it treats as standard.
            id=0;
            // Goes through the idUser setter, so every system built by this constructor starts
            // with isReadonly true.
            idUser=null;
            name="ALDENEX Standard";
            temperatureAir =new MeasureUnitTemperature(MeasureUnitTemperatureType.Celcius);
            temperatureWater =new MeasureUnitTemperature(MeasureUnitTemperatureType.Celcius);
            // Water flow defaults to liters per hour and air flow, further down, to cubic meters
            // per hour, though both use MeasureUnitCapacity.
            waterFlow =new MeasureUnitCapacity(MeasureUnitCapacityType.LitersHour);
            // Cooling, heating and electrical power all start in Watt, each as a separate object.
            powerCool=new MeasureUnitPower(MeasureUnitPowerType.Watt);
            powerHeat=new MeasureUnitPower(MeasureUnitPowerType.Watt);
            // Prevalence defaults to Pascal while pressure drop defaults to KiloPascal, so the two
            // pressure categories start in different units.
            prevalence =new MeasureUnitPressure(MeasureUnitPressureType.Pascal);
            airFlow =new MeasureUnitCapacity(MeasureUnitCapacityType.CubicMetersHour);
            electricalPower=new MeasureUnitPower(MeasureUnitPowerType.Watt);
            soundPower=new MeasureUnitSoundPower(MeasureUnitSoundPowerType.dB_A);
            size=new MeasureUnitSize(MeasureUnitSizeType.Millimeters);
            pressureDrop =new MeasureUnitPressure(MeasureUnitPressureType.KiloPascal);
        }

       #region " [Class]{MeasureUnitTemperature}"
        /// <summary>
        /// Labels and rounding for one temperature scale. The parameterless constructor leaves the
        /// strings null, roundDecimal 0 and measureUnit at the enum's zero value.
        /// </summary>
        [Serializable]
        public class MeasureUnitTemperature
        {
            /// <summary>
            /// Short code such as "C"; it stays empty when the one-argument constructor finds no
            /// case for the enum value.
            /// </summary>
            public string id;
            private MeasureUnitTemperatureType _measureUnit;

            /// <summary>
            /// The only member IsEqual looks at; changing it does not update id, name or the
            /// abbreviations.
            /// </summary>
            public MeasureUnitTemperatureType measureUnit 
            { 
                get{ return _measureUnit;} 
                set{ _measureUnit =value;}
            }
            public string name { get; set; }
            public string abbreviation { get; set; }
            public string abbreviation2 { get; set; }
            /// <summary>
            /// A property in this class, while the other unit classes declare roundDecimal as a
            /// public field.
            /// </summary>
            public int roundDecimal { get; set; }

            #region " [Method]{MeasureUnitTemperature} "
            /// <summary>
            /// Compares the enum values only, via CompareTo: a Celsius object made with custom
            /// labels through the six-argument constructor still equals a plain Celsius one. A null
            /// argument throws NullReferenceException.
            /// </summary>
            public bool IsEqual(MeasureUnitTemperature secondMeasureUnit)
            {
                if(this.measureUnit.CompareTo(secondMeasureUnit.measureUnit)==0){
                    return true;
                }
                return false;
            }
            #endregion

            /* constructor */
            public MeasureUnitTemperature(){}
            /// <summary>
            /// Sets generic defaults first, then lets the switch overwrite them for the three
            /// listed scales, so an enum value without a case keeps an empty id, empty
            /// abbreviations and 2 decimals.
            /// </summary>
            public MeasureUnitTemperature(MeasureUnitTemperatureType mu)
            {
                measureUnit = mu;
                id="";
                // Unlike the other unit classes, name falls back to the enum identifier here, so
                // an uncovered value still gets a name.
                name=mu.ToString();
                abbreviation="";
                abbreviation2="";
                // Every listed scale sets 1 decimal, so this 2 only survives for values without a
                // case.
                roundDecimal=2;

                switch (mu){
                    case MeasureUnitTemperatureType.Celcius:{
                        id = "C";
                        name="Celsius";
                        // abbreviation carries the degree sign, while abbreviation2 is the bare
                        // letter.
                        abbreviation ="°C";
                        abbreviation2 ="C";
                        roundDecimal=1;
                    break;
                    }
                    case MeasureUnitTemperatureType.Fahrenheit:{
                        id = "F";
                        name="Fahrenheit";
                        abbreviation ="°F";
                        abbreviation2 ="F";
                        roundDecimal=1;
                    break;
                    }
                    case MeasureUnitTemperatureType.Kelvin:{
                        id = "K";
                        name="Kelvin";
                        abbreviation ="°K";
                        abbreviation2 ="K";
                        roundDecimal=1;
                    break;
                    }
                }
            }
            /// <summary>
            /// Takes every label as given with no check against mu, so the labels can disagree with
            /// the enum value that IsEqual compares.
            /// </summary>
            public MeasureUnitTemperature(MeasureUnitTemperatureType mu, string idr, string text, string abbrev, string abbrev2, int roundDec)
            {

                id=idr;
                measureUnit=mu;
                name=text;
                abbreviation =abbrev ;
                abbreviation2 =abbrev2 ;
                roundDecimal=roundDec;
            }
        }
       #endregion

       #region " [Class]{MeasureUnitCapacity}"
        /// <summary>
        /// Labels and rounding for a flow unit, used for both water flow and air flow.
        /// </summary>
        [Serializable]
        public class MeasureUnitCapacity
        {
            public string id;
            private MeasureUnitCapacityType _measureUnit;
            public MeasureUnitCapacityType measureUnit 
            { 
                get{ return _measureUnit;} 
                set{ _measureUnit =value;}
            }
            public string name { get; set; }
            public string abbreviation { get; set; }
            public string abbreviation2 { get; set; }
            /// <summary>
            /// A public field here, unlike the auto-properties around it.
            /// </summary>
            public int roundDecimal ;

            #region " [Method]{MeasureUnitCapacity} "
            /// <summary>
            /// Equal exactly when both measureUnit values match; id, labels and roundDecimal are
            /// ignored, and a null argument throws NullReferenceException.
            /// </summary>
            public bool IsEqual(MeasureUnitCapacity secondMeasureUnit)
            {
                if(this.measureUnit.CompareTo(secondMeasureUnit.measureUnit)==0){
                    return true;
                }
                return false;
            }
            #endregion

            /* constructor */
            public MeasureUnitCapacity(){}
            public MeasureUnitCapacity(MeasureUnitCapacityType mu)
            {
                measureUnit = mu;
                // name gets no default before the switch, so for an enum value without a case it
                // stays null, while id and the abbreviations are empty and roundDecimal is 2.
                id="";
                abbreviation="";
                abbreviation2="";
                roundDecimal=2;

                // All six listed units set roundDecimal to 3.
                switch (mu){
                    case MeasureUnitCapacityType.LitersHour:{
                        id = "LH";
                        name="Liters/Hour";
                        abbreviation ="l/h";
                        // abbreviation2 drops the slash of abbreviation, giving "lh" and "ls" for
                        // the liter units; the other units use the same text for both.
                        abbreviation2 ="lh";
                        roundDecimal=3;
                    break;
                    }
                    case MeasureUnitCapacityType.LitersSecond:{
                        id = "LS";
                        name="Liters/Second";
                        abbreviation ="l/s";
                        abbreviation2 ="ls";
                        roundDecimal=3;
                    break;
                    }
                    case MeasureUnitCapacityType.GpmUS:{
                        id = "GPM";
                        name="Gallons/Minute U.S.";
                        abbreviation ="GPM";
                        abbreviation2 ="GPM";
                        roundDecimal=3;
                    break;
                    }
                    case MeasureUnitCapacityType.GphUS:{
                        id = "GPH";
                        name="Gallons/Hour U.S.";
                        abbreviation ="GPH";
                        abbreviation2 ="GPH";
                        roundDecimal=3;
                    break;
                    }
                    case MeasureUnitCapacityType.CubicMetersHour:{
                        id = "MCH";
                        name="Cube Meters / Hour";
                        abbreviation ="MCH";
                        abbreviation2 ="MCH";
                        roundDecimal=3;
                    break;
                    }
                    case MeasureUnitCapacityType.CubicFoot:{
                        id = "CFM";
                        name="Cubic Foot / Minute";
                        abbreviation ="CFM";
                        abbreviation2 ="CFM";
                        roundDecimal=3;
                    break;
                    }
                }
            }
            /// <summary>
            /// Copies the arguments as given; nothing ties them to mu.
            /// </summary>
            public MeasureUnitCapacity(MeasureUnitCapacityType mu, string idr, string text, string abbrev, string abbrev2, int roundDec)
            {
                id=idr;
                measureUnit=mu;
                name=text;
                abbreviation=abbrev;
                abbreviation2=abbrev2;
                roundDecimal=roundDec;
            }
        }
       #endregion

       #region " [Class]{MeasureUnitPressure}"
        /// <summary>
        /// Labels and rounding for a pressure unit, used for both prevalence and pressure drop in
        /// MeasureSystem.
        /// </summary>
        [Serializable]
        public class MeasureUnitPressure
        {
            public string id;
            private MeasureUnitPressureType _measureUnit;
            public MeasureUnitPressureType measureUnit 
            { 
                get{ return _measureUnit;} 
                set{ _measureUnit =value;}
            }
            public string name { get; set; }
            public string abbreviation { get; set; }
            public string abbreviation2 { get; set; }
            public int roundDecimal ;
            #region " [Method]{MeasureUnitPressure} "
            /// <summary>
            /// Compares measureUnit only, so two objects with different labels for the same enum
            /// value are equal.
            /// </summary>
            public bool IsEqual(MeasureUnitPressure secondMeasureUnit)
            {
                if(this.measureUnit.CompareTo(secondMeasureUnit.measureUnit)==0){
                    return true;
                }
                return false;
            }
            #endregion
            /* constructor */
            public MeasureUnitPressure(){}
            /// <summary>
            /// Defaults first, then the switch overrides them for Pascal, KiloPascal, PSI and
            /// FeetWater, each with 3 decimals; any other value keeps a null name and 2 decimals.
            /// </summary>
            public MeasureUnitPressure(MeasureUnitPressureType mu)
            {
                measureUnit = mu;
                id="";
                abbreviation="";
                abbreviation2="";
                roundDecimal=2;

                switch (mu){
                    case MeasureUnitPressureType.Pascal:{
                        id = "PA";
                        name="Pascal";
                        abbreviation ="Pa";
                        abbreviation2 ="Pa";
                        roundDecimal=3;
                    break;
                    }
                    case MeasureUnitPressureType.KiloPascal:{
                        id = "KPA";
                        name="KiloPascal";
                        abbreviation ="KPa";
                        // abbreviation2 is the upper-case "KPA" here, while abbreviation keeps
                        // "KPa".
                        abbreviation2 ="KPA";
                        roundDecimal=3;
                    break;
                    }
                    case MeasureUnitPressureType.PSI:{
                        id = "PSI";
                        name="Pounds per square inch";
                        abbreviation ="PSI";
                        abbreviation2 ="PSI";
                        roundDecimal=3;
                    break;
                    }
                    case MeasureUnitPressureType.FeetWater:{
                        id = "FTH2O";
                        name="Feet Water";
                        abbreviation ="FTH2O";
                        abbreviation2 ="FTH2O";
                        roundDecimal=3;
                    break;
                    }
                }
            }
            /// <summary>
            /// Labels and rounding are taken as passed, with no lookup.
            /// </summary>
            public MeasureUnitPressure(MeasureUnitPressureType mu, string idr, string text, string abbrev, string abbrev2, int roundDec)
            {
                id=idr;
                measureUnit=mu;
                name=text;
                abbreviation=abbrev;
                abbreviation2=abbrev2;
                roundDecimal=roundDec;
            }
        }
       #endregion

       #region " [Class]{MeasureUnitPower}"
        /// <summary>
        /// Labels and rounding for a power unit; MeasureSystem uses it for cooling, heating and
        /// electrical power.
        /// </summary>
        [Serializable]
        public class MeasureUnitPower
        {
            public string id;
            private MeasureUnitPowerType _measureUnit;
            public MeasureUnitPowerType measureUnit 
            { 
                get{ return _measureUnit;} 
                set{ _measureUnit =value;}
            }
            public string name { get; set; }
            public string abbreviation { get; set; }
            public string abbreviation2 { get; set; }
            public int roundDecimal ;
            #region " [Method]{MeasureUnitPower} "
            /// <summary>
            /// Equality by enum value alone, through CompareTo; the other fields are not compared.
            /// </summary>
            public bool IsEqual(MeasureUnitPower secondMeasureUnit)
            {
                if(this.measureUnit.CompareTo(secondMeasureUnit.measureUnit)==0){
                    return true;
                }
                return false;
            }
            #endregion
            /* constructor */
            public MeasureUnitPower(){}
            /// <summary>
            /// After the defaults, the switch sets labels for the four listed units; an uncovered
            /// value is left with a null name, empty codes and 2 decimals.
            /// </summary>
            public MeasureUnitPower(MeasureUnitPowerType mu)
            {
                measureUnit = mu;
                id="";
                abbreviation="";
                abbreviation2="";
                roundDecimal=2;

                switch (mu){
                    case MeasureUnitPowerType.Watt:{
                        id = "W";
                        name="Watt";
                        abbreviation ="W";
                        abbreviation2 ="W";
                        // Watt is the only power unit with 0 decimals; KiloWatt, MBH and BTU use
                        // 3.
                        roundDecimal=0;
                    break;
                    }
                    case MeasureUnitPowerType.KiloWatt:{
                        id = "KW";
                        name="KiloWatt";
                        abbreviation ="KW";
                        abbreviation2 ="KW";
                        roundDecimal=3;
                    break;
                    }
                    case MeasureUnitPowerType.MBH:{
                        id = "MBH";
                        name="Mega BTU";
                        abbreviation ="MBH";
                        abbreviation2 ="MBH";
                        roundDecimal=3;
                    break;
                    }
                    case MeasureUnitPowerType.BTU:{
                        id = "BTU";
                        name="British Thermal Unit";
                        abbreviation ="BTU";
                        abbreviation2 ="BTU";
                        roundDecimal=3;
                    break;
                    }
                }
            }
            /// <summary>
            /// Stores the given values without consulting the switch, so roundDecimal can be any
            /// int the caller passes.
            /// </summary>
            public MeasureUnitPower(MeasureUnitPowerType mu, string idr, string text, string abbrev, string abbrev2, int roundDec)
            {
                id=idr;
                measureUnit=mu;
                name=text;
                abbreviation=abbrev;
                abbreviation2=abbrev2;
                roundDecimal=roundDec;
            }
        }
       #endregion

       #region " [Class]{MeasureUnitSize}"
        /// <summary>
        /// Labels and rounding for a length unit, used for unit dimensions.
        /// </summary>
        [Serializable]
        public class MeasureUnitSize
        {
            public string id;
            private MeasureUnitSizeType _measureUnit;
            public MeasureUnitSizeType measureUnit 
            { 
                get{ return _measureUnit;} 
                set{ _measureUnit =value;}
            }
            public string name { get; set; }
            public string abbreviation { get; set; }
            public string abbreviation2 { get; set; }
            public int roundDecimal ;
            #region " [Method]{MeasureUnitSize} "
            /// <summary>
            /// True when both hold the same MeasureUnitSizeType, whatever their labels.
            /// </summary>
            public bool IsEqual(MeasureUnitSize secondMeasureUnit)
            {
                if(this.measureUnit.CompareTo(secondMeasureUnit.measureUnit)==0){
                    return true;
                }
                return false;
            }
            #endregion
            /* constructor */
            public MeasureUnitSize(){}
            /// <summary>
            /// Meters and millimeters both round to 3 decimals, so a 1.25 m dimension keeps all its
            /// digits, as does 1250 mm.
            /// </summary>
            public MeasureUnitSize(MeasureUnitSizeType mu)
            {
                measureUnit = mu;
                id="";
                abbreviation="";
                abbreviation2="";
                // This fallback of 2 applies only to enum values with no case, since all three
                // listed units set 3.
                roundDecimal=2;

                switch (mu){
                    case MeasureUnitSizeType.Meters:{
                        id = "M";
                        name="Meters";
                        abbreviation ="m";
                        abbreviation2 ="M";
                        roundDecimal=3;
                    break;
                    }
                    case MeasureUnitSizeType.Millimeters:{
                        id = "MM";
                        name="Millimeters";
                        abbreviation ="mm";
                        abbreviation2 ="MM";
                        roundDecimal=3;
                    break;
                    }
                    // Inches uses "Inch" as abbreviation and "INCH" as abbreviation2, keeping the
                    // size pattern of mixed-case display text and upper-case code.
                    case MeasureUnitSizeType.Inches: {
                        id = "INCH";
                        name="Inches";
                        abbreviation ="Inch";
                        abbreviation2 ="INCH";
                        roundDecimal=3;
                    break;
                    }
                }
            }
            /// <summary>
            /// Copies the given labels as they are.
            /// </summary>
            public MeasureUnitSize(MeasureUnitSizeType mu, string idr, string text, string abbrev, string abbrev2, int roundDec)
            {
                id=idr;
                measureUnit=mu;
                name=text;
                abbreviation=abbrev;
                abbreviation2=abbrev2;
                roundDecimal=roundDec;
            }
        }
       #endregion

       #region " [Class]{MeasureUnitSoundPower}"
        /// <summary>
        /// Labels and rounding for sound power; only dB_A gets labels from the one-argument
        /// constructor.
        /// </summary>
        [Serializable]
        public class MeasureUnitSoundPower
        {
            public string id;

            private MeasureUnitSoundPowerType _measureUnit;
            public MeasureUnitSoundPowerType measureUnit 
            { 
                get{ return _measureUnit;} 
                set{ _measureUnit =value;}
            }
            public string name { get; set; }
            public string abbreviation { get; set; }
            public string abbreviation2 { get; set; }
            public int roundDecimal ;
            #region " [Method]{MeasureUnitSoundPower} "
            /// <summary>
            /// Matches on measureUnit only.
            /// </summary>
            public bool IsEqual(MeasureUnitSoundPower secondMeasureUnit)
            {
                if(this.measureUnit.CompareTo(secondMeasureUnit.measureUnit)==0){
                    return true;
                }
                return false;
            }
            #endregion
            /* constructor */
            public MeasureUnitSoundPower(){}
            /// <summary>
            /// Starts from the same defaults as the other unit classes; any value other than dB_A
            /// keeps them, with name left null.
            /// </summary>
            public MeasureUnitSoundPower(MeasureUnitSoundPowerType mu)
            {
                measureUnit = mu;
                id="";
                abbreviation="";
                abbreviation2="";
                roundDecimal=2;

                // The labels set in this branch are the decibel A labels, so whatever is shown for
                // sound power comes from these values.
                if(mu==MeasureUnitSoundPowerType.dB_A){
                        id = "M";
                        name="Decibel A";
                        abbreviation ="dB(A)";
                        abbreviation2 ="DBA";
                        // Decibel values use 0 decimals.
                        roundDecimal=0;
                }
            }
            /// <summary>
            /// Copies the given values, as in the other unit classes.
            /// </summary>
            public MeasureUnitSoundPower(MeasureUnitSoundPowerType mu, string idr, string text, string abbrev, string abbrev2, int roundDec)
            {
                id=idr;
                measureUnit=mu;
                name=text;
                abbreviation=abbrev;
                abbreviation2=abbrev2;
                roundDecimal=roundDec;
            }
        }
       #endregion
    }

}
