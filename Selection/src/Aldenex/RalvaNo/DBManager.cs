/*
 * Reads unit catalog data from a SQLite database into Unit, UnitPerformance and UnitAccessory
 * objects, and converts stored text codes to and from enum values. GetUnitPerformances filters
 * performance rows, then TranscodingUnitPerformanceFromDB fills each one, calling
 * GetAllUnitsPerformance and GetCoefficientsSoundPowerBands on the same open connection. Prices
 * come from GetRateProduct, which opens its own connection for each call. The two converters both
 * bind query parameters and decode the text read back, so their tables must stay in step. Most
 * failures are caught and printed to the console, giving empty, partial or null results.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Aldenex.RalvaNo
{
    /// <summary>
    /// Holds only a connection string and keeps no state between calls. Each query method either
    /// opens a fresh connection through ConnectionDB for that call or takes one by ref from the
    /// caller. Whoever opened a connection is the one that decides its lifetime.
    /// </summary>
    public class DBManager
    {

        /// <summary>
        /// Connection string handed unchanged to each new SQLiteConnection. It is not checked when
        /// stored, so a bad value surfaces only when ConnectionDB is first called.
        /// </summary>
        string connectionDB;

        /// <summary>
        /// Only stores the string; no connection is opened until a query method needs one.
        /// </summary>
        public DBManager(string db)
        {
            connectionDB = db;
        }

        /// <summary>
        /// The connection is returned even when Open fails, because the exception is swallowed;
        /// callers only see the failure later when a command executes.
        /// </summary>
        SQLiteConnection ConnectionDB()
        {
            // Each call builds a separate connection object, so the caller owns it and is
            // responsible for Close and Dispose. Methods that should share one connection must
            // pass it along instead of calling this again.
            SQLiteConnection conn = new SQLiteConnection(this.connectionDB);
            try
            {
                conn.Open();
            }
            catch (Exception) { }
            return conn;
        }

        /// <summary>
        /// Maps database text to an enum value for the type T, after trimming and upper-casing the
        /// input, so " duct " and "DUCT" both give Ducted. The result is boxed as object; any text
        /// without a match, and any T not listed, gives null.
        /// </summary>
        public static object ConvertStringDBToType<T>(string str)
        {
            // str must not be null: Trim is called on it directly, and the NullReferenceException
            // would escape the method. Upper-casing only affects letters, so codes such as
            // "230/50/1" match as stored while "kpa" becomes "KPA".
            string _str = str.Trim().ToUpper();
            // Each branch tests typeof(T) for exact equality, so T has to be the plain enum type;
            // a nullable such as UnitInstallationType? matches no branch and gives null. Only
            // "ETHYLENE" is mapped for GlycolType, so any other glycol text also returns null.
            if (typeof(T) == typeof(GlycolType) && _str == "ETHYLENE")
            {
                return GlycolType.ethylene;
            }
            else if (typeof(T) == typeof(UnitPowerSupply))
            {
                // Power supply codes must match the whole string after trimming. Inner spaces, for
                // example "230 / 50 / 1", match no case and fall through to null.
                switch (_str)
                {
                    case "120/60/1":
                        return UnitPowerSupply.PS120V60Hz;
                    case "220/60/1":
                        return UnitPowerSupply.PS220V60Hz;
                    case "230/50/1":
                        return UnitPowerSupply.PS230V50Hz;
                    case "230/60/1":
                        return UnitPowerSupply.PS230V60Hz;
                    case "208-230/50/60/1":
                        return UnitPowerSupply.PS208_230V50_60Hz;
                    case "220-230/60/1":
                        return UnitPowerSupply.PS220_230V60Hz;
                    case "110-240/50/60/1":
                        return UnitPowerSupply.PS110_240V50_60Hz;
                    case "110-240/60/1":
                        return UnitPowerSupply.PS110_240V60Hz;
                    case "120/50/60/1":
                        return UnitPowerSupply.PS120V50_60Hz;
                    case "220/50/60/1":
                        return UnitPowerSupply.PS220V50_60Hz;
                }
            }
            else if (typeof(T) == typeof(UnitInstallationType))
            {
                switch (_str)
                {
                    // "DUCT" is also written literally into the performance queries below, which
                    // compare tipo_unita with 'DUCT' directly. Changing this code means changing
                    // that SQL text as well.
                    case "DUCT":
                        return UnitInstallationType.Ducted;
                    case "NO_DUCT":
                        return UnitInstallationType.NotDucted;
                    case "CASSETT":
                        return UnitInstallationType.Cassette;
                    case "WALL":
                        return UnitInstallationType.Wall;
                    case "CONC":
                        return UnitInstallationType.Concealed;
                    case "FLCEIL":
                        return UnitInstallationType.FloorCeiling;
                    case "FLSTAN":
                        return UnitInstallationType.FloorStanding;
                }
            }
            else if (typeof(T) == typeof(UnitEngineType))
            {
                switch (_str)
                {
                    // Only these two engine codes are known. GetUnitPerformances binds the inverse
                    // mapping as its engine-type parameter, so a change here needs the same change
                    // in ConvertTypeToStringDB.
                    case "PL":
                        return UnitEngineType.Multispeed;
                    case "INV":
                        return UnitEngineType.Inverter;
                }
            }
            else if (typeof(T) == typeof(UnitFilterEfficiency))
            {
                switch (_str)
                {
                    case "G1":
                        return UnitFilterEfficiency.G1;
                    case "G2":
                        return UnitFilterEfficiency.G2;
                    case "G3":
                        return UnitFilterEfficiency.G3;
                    case "G4":
                        return UnitFilterEfficiency.G4;
                    case "F6":
                        return UnitFilterEfficiency.F6;
                    // An empty filter code means no filter efficiency is set and returns null,
                    // which is distinct from "NO_FILTRO" mapping to none.
                    case "":
                        return null;
                    case "NO_FILTRO":
                        return UnitFilterEfficiency.NoFilter;
                    // Stored codes such as "PRECARICATO" and "NO_FILTRO" are used as they are.
                    // Because the input is upper-cased first, lower-case spellings in the database
                    // match too.
                    case "PRECARICATO":
                        return UnitFilterEfficiency.Preloaded;
                    case "WASHABLE":
                        return UnitFilterEfficiency.Washable;
                }
            }
            else if (typeof(T) == typeof(UnitSystemPipesType))
            {
                switch (_str)
                {
                    // The underscore is part of the code: "2T_RX" matches, while "2T RX" gives
                    // null.
                    case "2T":
                        return UnitSystemPipesType.twoPipeSystem;
                    case "2T_RX":
                        return UnitSystemPipesType.twoPipeSystemRX;
                    case "4T":
                        return UnitSystemPipesType.fourPipeSystem;
                    case "4T_RX":
                        return UnitSystemPipesType.fourPipeSystemRX;
                }
            }
            else if (typeof(T) == typeof(Utilities.MeasureUnitTemperatureType))
            {
                switch (_str)
                {
                    case "C":
                        return Utilities.MeasureUnitTemperatureType.C;
                    case "F":
                        return Utilities.MeasureUnitTemperatureType.F;
                    case "K":
                        return Utilities.MeasureUnitTemperatureType.K;
                }
            }
            else if (typeof(T) == typeof(Utilities.MeasureUnitCapacityType))
            {
                switch (_str)
                {
                    // The stored capacity codes do not repeat the enum names: "LH" gives m3h, "LS"
                    // gives m3s and "MCH" gives ft3h. These pairs have to be edited together with
                    // the matching cases in ConvertTypeToStringDB.
                    case "LH":
                        return Utilities.MeasureUnitCapacityType.m3h;
                    case "LS":
                        return Utilities.MeasureUnitCapacityType.m3s;
                    case "GPM":
                        return Utilities.MeasureUnitCapacityType.GPM;
                    case "GPH":
                        return Utilities.MeasureUnitCapacityType.GPH;
                    case "MCH":
                        return Utilities.MeasureUnitCapacityType.ft3h;
                    case "CFM":
                        return Utilities.MeasureUnitCapacityType.CFM;
                }
            }
            else if (typeof(T) == typeof(Utilities.MeasureUnitPressureType))
            {
                switch (_str)
                {
                    case "PA":
                        return Utilities.MeasureUnitPressureType.Pa;
                    case "KPA":
                        return Utilities.MeasureUnitPressureType.kPa;
                    case "PSI":
                        return Utilities.MeasureUnitPressureType.PSI;
                    case "FTH2O":
                        return Utilities.MeasureUnitPressureType.ftH2O;
                }
            }
            else if (typeof(T) == typeof(Utilities.MeasureUnitPowerType))
            {
                switch (_str)
                {
                    case "W":
                        return Utilities.MeasureUnitPowerType.W;
                    case "KW":
                        return Utilities.MeasureUnitPowerType.kW;
                    case "MBH":
                        return Utilities.MeasureUnitPowerType.MBH;
                    case "BTU":
                        return Utilities.MeasureUnitPowerType.BTU;
                }
            }
            else if (typeof(T) == typeof(Utilities.MeasureUnitSizeType))
            {
                switch (_str)
                {
                    case "M":
                        return Utilities.MeasureUnitSizeType.m;
                    case "MM":
                        return Utilities.MeasureUnitSizeType.mm;
                    case "INCH":
                        return Utilities.MeasureUnitSizeType.inch;
                }
            }
            else if (typeof(T) == typeof(Utilities.MeasureUnitSoundPowerType))
            {
                switch (_str)
                {
                    // Sound power has a single unit. Any text other than "DB" gives null; "db"
                    // also matches, because the input is upper-cased first.
                    case "DB":
                        return Utilities.MeasureUnitSoundPowerType.dB;
                }
            }
            // Shared fall-through point. It is reached by a listed T whose switch has no matching
            // case and by any T not listed; for example, T = UnitEngineType with "DC" returns
            // null.
            return null;
        }

        /// <summary>
        /// Inverse of ConvertStringDBToType: gives the stored text for an enum value of type T.
        /// Null input, an unlisted value and an unlisted T all give an empty string, so the two
        /// converters round-trip only for the values listed in both.
        /// </summary>
        public static string ConvertTypeToStringDB<T>(object obj)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            // The && short-circuits, so the GlycolType cast runs only when T is GlycolType. In
            // each branch obj is unboxed with the cast for T, so T picks the table and obj must
            // hold a value of that enum. A nullable argument such as uit boxes to its underlying
            // value or to null, which is why the null test comes first.
            if (typeof(T) == typeof(GlycolType) && (GlycolType)obj == GlycolType.ethylene)
            {
                return "ETHYLENE";
            }
            else if (typeof(T) == typeof(UnitPowerSupply))
            {
                // Case order differs from the reading side, but each value maps to the same text.
                // So "208-230/50/60/1" read back gives PS208_230V50_60Hz again.
                switch ((UnitPowerSupply)obj)
                {
                    case UnitPowerSupply.PS220V60Hz:
                        return "220/60/1";
                    case UnitPowerSupply.PS230V50Hz:
                        return "230/50/1";
                    case UnitPowerSupply.PS230V60Hz:
                        return "230/60/1";
                    case UnitPowerSupply.PS120V60Hz:
                        return "120/60/1";
                    case UnitPowerSupply.PS208_230V50_60Hz:
                        return "208-230/50/60/1";
                    case UnitPowerSupply.PS220_230V60Hz:
                        return "220-230/60/1";
                    case UnitPowerSupply.PS110_240V50_60Hz:
                        return "110-240/50/60/1";
                    case UnitPowerSupply.PS110_240V60Hz:
                        return "110-240/60/1";
                    case UnitPowerSupply.PS120V50_60Hz:
                        return "120/50/60/1";
                    case UnitPowerSupply.PS220V50_60Hz:
                        return "220/50/60/1";
                }
            }
            else if (typeof(T) == typeof(UnitInstallationType))
            {
                switch ((UnitInstallationType)obj)
                {
                    case UnitInstallationType.Wall:
                        return "WALL";
                    case UnitInstallationType.Ducted:
                        return "DUCT";
                    case UnitInstallationType.Concealed:
                        return "CONC";
                    case UnitInstallationType.FloorStanding:
                        return "FLSTAN";
                    case UnitInstallationType.FloorCeiling:
                        return "FLCEIL";
                    case UnitInstallationType.Cassette:
                        return "CASSETT";
                    case UnitInstallationType.NotDucted:
                        return "NO_DUCT";
                }
            }
            else if (typeof(T) == typeof(UnitEngineType))
            {
                switch ((UnitEngineType)obj)
                {
                    case UnitEngineType.Multispeed:
                        return "PL";
                    case UnitEngineType.Inverter:
                        return "INV";
                }
            }
            else if (typeof(T) == typeof(UnitFilterEfficiency))
            {
                // Filter efficiency is handled as a nullable so a null value maps to an empty
                // string, matching the "" case on the reading side.
                UnitFilterEfficiency? _val = (UnitFilterEfficiency?)obj;
                if (!_val.HasValue)
                {
                    return string.Empty;
                }
                // Switching on the nullable compares its value with each constant. A value outside
                // the listed cases drops through to the final empty string.
                switch (_val)
                {
                    case UnitFilterEfficiency.G1:
                        return "G1";
                    case UnitFilterEfficiency.G2:
                        return "G2";
                    case UnitFilterEfficiency.G3:
                        return "G3";
                    case UnitFilterEfficiency.G4:
                        return "G4";
                    case UnitFilterEfficiency.F6:
                        return "F6";
                    case UnitFilterEfficiency.Preloaded:
                        return "PRECARICATO";
                    case UnitFilterEfficiency.Washable:
                        return "WASHABLE";
                    case UnitFilterEfficiency.NoFilter:
                        return "NO_FILTRO";
                }
            }
            else if (typeof(T) == typeof(UnitSystemPipesType))
            {
                switch ((UnitSystemPipesType)obj)
                {
                    case UnitSystemPipesType.twoPipeSystem:
                        return "2T";
                    case UnitSystemPipesType.twoPipeSystemRX:
                        return "2T_RX";
                    case UnitSystemPipesType.fourPipeSystem:
                        return "4T";
                    case UnitSystemPipesType.fourPipeSystemRX:
                        return "4T_RX";
                }
            }
            else if (typeof(T) == typeof(Utilities.MeasureUnitTemperatureType))
            {
                switch ((Utilities.MeasureUnitTemperatureType)obj)
                {
                    case Utilities.MeasureUnitTemperatureType.C:
                        return "C";
                    case Utilities.MeasureUnitTemperatureType.F:
                        return "F";
                    case Utilities.MeasureUnitTemperatureType.K:
                        return "K";
                }
            }
            else if (typeof(T) == typeof(Utilities.MeasureUnitCapacityType))
            {
                switch ((Utilities.MeasureUnitCapacityType)obj)
                {
                    case Utilities.MeasureUnitCapacityType.m3h:
                        // Written codes are the inverse of the reading table: m3h is stored as
                        // "LH", and "LH" reads back as m3h.
                        return "LH";
                    case Utilities.MeasureUnitCapacityType.m3s:
                        return "LS";
                    case Utilities.MeasureUnitCapacityType.GPH:
                        return "GPH";
                    case Utilities.MeasureUnitCapacityType.GPM:
                        return "GPM";
                    case Utilities.MeasureUnitCapacityType.ft3h:
                        return "MCH";
                    case Utilities.MeasureUnitCapacityType.CFM:
                        return "CFM";
                }
            }
            else if (typeof(T) == typeof(Utilities.MeasureUnitPressureType))
            {
                switch ((Utilities.MeasureUnitPressureType)obj)
                {
                    case Utilities.MeasureUnitPressureType.Pa:
                        return "PA";
                    case Utilities.MeasureUnitPressureType.kPa:
                        return "KPA";
                    case Utilities.MeasureUnitPressureType.PSI:
                        return "PSI";
                    case Utilities.MeasureUnitPressureType.ftH2O:
                        return "FTH2O";
                }
            }
            else if (typeof(T) == typeof(Utilities.MeasureUnitPowerType))
            {
                switch ((Utilities.MeasureUnitPowerType)obj)
                {
                    case Utilities.MeasureUnitPowerType.W:
                        return "W";
                    case Utilities.MeasureUnitPowerType.kW:
                        return "KW";
                    case Utilities.MeasureUnitPowerType.MBH:
                        return "MBH";
                    case Utilities.MeasureUnitPowerType.BTU:
                        return "BTU";
                }
            }
            else if (typeof(T) == typeof(Utilities.MeasureUnitSizeType))
            {
                switch ((Utilities.MeasureUnitSizeType)obj)
                {
                    case Utilities.MeasureUnitSizeType.m:
                        return "M";
                    case Utilities.MeasureUnitSizeType.mm:
                        return "MM";
                    case Utilities.MeasureUnitSizeType.inch:
                        return "INCH";
                }
            }
            else if (typeof(T) == typeof(Utilities.MeasureUnitSoundPowerType))
            {
                switch ((Utilities.MeasureUnitSoundPowerType)obj)
                {
                    case Utilities.MeasureUnitSoundPowerType.dB:
                        return "DB";
                }
            }
            // Query callers bind this result directly as a parameter. When a value has no case,
            // the filter therefore matches only rows holding empty text.
            return string.Empty;
        }

        /// <summary>
        /// Readable label for a power supply; a value without a case gives an empty string.
        /// </summary>
        public static string ConvertPowerSupplyToHumanString(UnitPowerSupply obj)
        {
            // Labels are for display only and differ from the stored codes. For instance,
            // PS208_230V50_60Hz gives "208-230V 50/60Hz" here but "208-230/50/60/1" in
            // ConvertTypeToStringDB, so a label cannot be passed back to ConvertStringDBToType.
            switch (obj)
            {
                case UnitPowerSupply.PS220V60Hz:
                    return "220V 60Hz";
                case UnitPowerSupply.PS230V50Hz:
                    return "230V 50hz";
                case UnitPowerSupply.PS230V60Hz:
                    return "230V 60Hz";
                case UnitPowerSupply.PS120V60Hz:
                    return "120V 60Hz";
                case UnitPowerSupply.PS208_230V50_60Hz:
                    return "208-230V 50/60Hz";
                case UnitPowerSupply.PS220_230V60Hz:
                    return "220-230V 60Hz";
                case UnitPowerSupply.PS110_240V50_60Hz:
                    return "110-240V 50/60Hz";
                case UnitPowerSupply.PS110_240V60Hz:
                    return "110-240V 60Hz";
                case UnitPowerSupply.PS120V50_60Hz:
                    return "120V 50/60Hz";
                case UnitPowerSupply.PS220V50_60Hz:
                    return "220V 50/60Hz";
            }
            return string.Empty;
        }

        /// <summary>
        /// Mi riporta tutta una serie di dati da una common command.
        /// </summary>
        /// <param name="myReader">Da dove leggere i dati</param>
        /// <returns>Istanza di Unit dei dati</returns>
        public Unit GetCurrentUnitPerformance(ref SQLiteDataReader myReader)
        {
            // On any read error the exception is logged and the partly filled unit is returned, or
            // null if creation itself failed.
            Unit u = null;
            double? rateItaly = null;
            double? rateForeign = null;
            try
            {
                u = new Unit();
                // The reader must already be positioned on a row carrying the unit columns
                // (id_performance_user, item to item_5, height, length, depth, family, size,
                // version); this method never calls Read. GetString and GetDouble are called with
                // no NULL check, so a NULL in any of these columns ends the read through the
                // catch, with the later fields left unset.
                u.idPerformanceUser = myReader.GetString(myReader.GetOrdinal("id_performance_user"));

                u.item = myReader.GetString(myReader.GetOrdinal("item"));
                u.item_2 = myReader.GetString(myReader.GetOrdinal("item_2"));
                u.item_3 = myReader.GetString(myReader.GetOrdinal("item_3"));
                u.item_4 = myReader.GetString(myReader.GetOrdinal("item_4"));
                u.item_5 = myReader.GetString(myReader.GetOrdinal("item_5"));

                u.height = myReader.GetDouble(myReader.GetOrdinal("height"));
                u.length = myReader.GetDouble(myReader.GetOrdinal("length"));
                u.depth = myReader.GetDouble(myReader.GetOrdinal("depth"));
                u.family = myReader.GetString(myReader.GetOrdinal("family"));
                u.size = myReader.GetString(myReader.GetOrdinal("size"));
                u.version = myReader.GetString(myReader.GetOrdinal("version"));


                // The unit price is the sum over its five item codes, but only when item itself
                // has a rate row. If it has none, rateItaly stays null and item_2 to item_5 are
                // never looked up. For example, item at 100, item_2 with no row, item_3 at 25, and
                // item_4 and item_5 with NULL prices (read as 0) give 125. Each lookup opens its
                // own connection, so pricing one unit can open up to ten.
                rateItaly = GetRateProduct(u.item, ProductRateType.Italy);
                if (rateItaly != null)
                {
                    double? rate_2 = GetRateProduct(u.item_2, ProductRateType.Italy);
                    if (rate_2 != null)
                    {
                        rateItaly += rate_2;
                    }

                    double? rate_3 = GetRateProduct(u.item_3, ProductRateType.Italy);
                    if (rate_3 != null)
                    {
                        rateItaly += rate_3;
                    }

                    double? rate_4 = GetRateProduct(u.item_4, ProductRateType.Italy);
                    if (rate_4 != null)
                    {
                        rateItaly += rate_4;
                    }

                    double? rate_5 = GetRateProduct(u.item_5, ProductRateType.Italy);
                    if (rate_5 != null)
                    {
                        rateItaly += rate_5;
                    }
                }
                // The foreign total is computed the same way but independently. A unit can
                // therefore carry an Italy price and a null foreign price, or the reverse.
                rateForeign = GetRateProduct(u.item, ProductRateType.Estero);
                if (rateForeign != null)
                {
                    double? rate_2 = GetRateProduct(u.item_2, ProductRateType.Estero);
                    if (rate_2 != null)
                    {
                        rateForeign += rate_2;
                    }

                    double? rate_3 = GetRateProduct(u.item_3, ProductRateType.Estero);
                    if (rate_3 != null)
                    {
                        rateForeign += rate_3;
                    }

                    double? rate_4 = GetRateProduct(u.item_4, ProductRateType.Estero);
                    if (rate_4 != null)
                    {
                        rateForeign += rate_4;
                    }

                    double? rate_5 = GetRateProduct(u.item_5, ProductRateType.Estero);
                    if (rate_5 != null)
                    {
                        rateForeign += rate_5;
                    }
                }

                // Both totals are stored only after all ten lookups, so an exception part-way
                // leaves the unit without either computed rate.
                u.rateItaly = rateItaly;
                u.rateForeign = rateForeign;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            return u;

        }

        /// <summary>
        /// When connSQLSRV is null a connection is opened here and closed before returning, and the
        /// caller's variable is left pointing at that closed connection; a connection passed in is
        /// left open for the caller.
        /// </summary>
        public List<Unit> GetAllUnitsPerformance(string performanceId, ref SQLiteConnection connSQLSRV, UnitInstallationType? uit = null, string bindToVersion = null)
        {
            // The list is returned on every path. After an error it holds the units read before
            // the failure.
            List<Unit> units = new List<Unit>();
            bool closeDB = false;
            double? rateItaly = null;
            double? rateForeign = null;

            if (connSQLSRV == null)
            {
                closeDB = true;
                connSQLSRV = this.ConnectionDB();
            }

            try
            {
                SQLiteCommand myCommand = new SQLiteCommand();
                myCommand.Parameters.AddWithValue("performanceId", performanceId);
                // The exists subqueries refer to the alias a when tying installation rows to the
                // unit's item codes.
                string cmd = "select * from RalvaNo_unit as a where id_performance_user = @performanceId";
                if(uit != null)
                {
                    // NoDucted widens the filter to every non-ducted installation type (concealed,
                    // floor standing, floor ceiling, cassette, no-duct); any other type must match
                    // exactly.
                    if(uit != UnitInstallationType.NotDucted)
                    {
                        // The unit qualifies when at least one installation row has the same five
                        // item codes, the same performance id and the requested type. Several
                        // matching rows still yield the unit once, since exists does not multiply
                        // rows. The type text is compared as stored, without rtrim.
                        cmd += " and exists (select * from RALVANO_unit_installation_type as b where b.item = a.item and b.item_2 = a.item_2 and b.item_3 = a.item_3 and b.item_4 = a.item_4 and b.item_5 = a.item_5 and a.id_performance_user = b.id_performance_user and id_installation_type = @installationType)";
                        // The enum is turned into its stored code, so Wall binds "WALL". A value
                        // without a case in the converter would bind an empty string.
                        myCommand.Parameters.AddWithValue("installationType", ConvertTypeToStringDB<UnitInstallationType>(uit));
                    }
                    else
                    {
                        // Through the converter, the IN list binds "CONC", "FLSTAN", "FLCEIL",
                        // "CASSETT" and "NO_DUCT". Units whose only installation rows are "WALL"
                        // or "DUCT" are therefore left out.
                        cmd += " and exists (select * from RALVANO_unit_installation_type as b where b.item = a.item and b.item_2 = a.item_2 and b.item_3 = a.item_3 and b.item_4 = a.item_4 and b.item_5 = a.item_5 and a.id_performance_user = b.id_performance_user and id_installation_type in (@uITConcealed, @uITFloorStanding, @uITFloorCeiling, @uITCassette, @uITNoDucted))";
                        myCommand.Parameters.AddWithValue("uITConcealed", ConvertTypeToStringDB<UnitInstallationType>(UnitInstallationType.Concealed));
                        myCommand.Parameters.AddWithValue("uITFloorStanding", ConvertTypeToStringDB<UnitInstallationType>(UnitInstallationType.FloorStanding));
                        myCommand.Parameters.AddWithValue("uITFloorCeiling", ConvertTypeToStringDB<UnitInstallationType>(UnitInstallationType.FloorCeiling));
                        myCommand.Parameters.AddWithValue("uITCassette", ConvertTypeToStringDB<UnitInstallationType>(UnitInstallationType.Cassette));
                        myCommand.Parameters.AddWithValue("uITNoDucted", ConvertTypeToStringDB<UnitInstallationType>(UnitInstallationType.NotDucted));
                    }
                }

                // At 60 Hz the unit list is split by the item suffix "SA": the North American
                // catalog excludes SA items and every other 60 Hz selection keeps only them. At
                // other frequencies no suffix filter applies.
                if (zentaVio.Generic.CountryInfo.Frequency == 60)
                {
                    // is a North american current selection, we could need to filter SA models
                    if (zentaVio.Generic.CountryInfo.IsNordAmericanCatalog(null))
                    {
                        // rtrim strips trailing padding before the suffix test, so an item stored
                        // with trailing spaces is still seen as ending in SA. SQLite LIKE ignores
                        // ASCII case by default, so a lower-case "sa" ending counts as well.
                        cmd += " and rtrim(a.item) not like '%SA'";
                    }
                    else
                    {
                        cmd += " and rtrim(a.item) like '%SA'";
                    }
                }

                if(bindToVersion != null)
                {
                    // Only the column is right-trimmed; the parameter is bound as given. A
                    // bindToVersion with trailing spaces therefore never matches.
                    cmd += " and rtrim(a.version) = @bindedVersion";
                    myCommand.Parameters.AddWithValue("bindedVersion", bindToVersion);
                }

                // The default performance sorts first, which callers rely on when they take the
                // first unit as the default.
                cmd += " order by default_performance desc, item asc, item_2 asc, item_3 asc, item_4 asc";

                myCommand.CommandText = cmd;
                myCommand.Connection = connSQLSRV;

                SQLiteDataReader myReader = myCommand.ExecuteReader();

                while (myReader.Read())
                {
                    // Reads the same columns in the same way as GetCurrentUnitPerformance, so a
                    // column change must be made in both places. A NULL in any of them throws and
                    // ends the whole loop through the catch.
                    Unit u = new Unit();

                    u.idPerformanceUser = myReader.GetString(myReader.GetOrdinal("id_performance_user"));
                    u.item = myReader.GetString(myReader.GetOrdinal("item"));
                    u.item_2 = myReader.GetString(myReader.GetOrdinal("item_2"));
                    u.item_3 = myReader.GetString(myReader.GetOrdinal("item_3"));
                    u.item_4 = myReader.GetString(myReader.GetOrdinal("item_4"));
                    u.item_5 = myReader.GetString(myReader.GetOrdinal("item_5"));

                    u.height = myReader.GetDouble(myReader.GetOrdinal("height"));
                    u.length = myReader.GetDouble(myReader.GetOrdinal("length"));
                    u.depth = myReader.GetDouble(myReader.GetOrdinal("depth"));
                    u.family = myReader.GetString(myReader.GetOrdinal("family"));
                    u.size = myReader.GetString(myReader.GetOrdinal("size"));
                    u.version = myReader.GetString(myReader.GetOrdinal("version"));

                    // rateItaly and rateForeign are declared outside the loop but are reassigned
                    // from the item lookup on each row. No total carries over from the previous
                    // unit.
                    rateItaly = GetRateProduct(u.item, ProductRateType.Italy);
                    if (rateItaly != null)
                    {
                        double? rate_2 = GetRateProduct(u.item_2, ProductRateType.Italy);
                        if (rate_2 != null)
                        {
                            rateItaly += rate_2;
                        }

                        double? rate_3 = GetRateProduct(u.item_3, ProductRateType.Italy);
                        if (rate_3 != null)
                        {
                            rateItaly += rate_3;
                        }

                        double? rate_4 = GetRateProduct(u.item_4, ProductRateType.Italy);
                        if (rate_4 != null)
                        {
                            rateItaly += rate_4;
                        }

                        double? rate_5 = GetRateProduct(u.item_5, ProductRateType.Italy);
                        if (rate_5 != null)
                        {
                            rateItaly += rate_5;
                        }
                    }

                    rateForeign = GetRateProduct(u.item, ProductRateType.Estero);
                    if (rateForeign != null)
                    {
                        double? rate_2 = GetRateProduct(u.item_2, ProductRateType.Estero);
                        if (rate_2 != null)
                        {
                            rateForeign += rate_2;
                        }

                        double? rate_3 = GetRateProduct(u.item_3, ProductRateType.Estero);
                        if (rate_3 != null)
                        {
                            rateForeign += rate_3;
                        }

                        double? rate_4 = GetRateProduct(u.item_4, ProductRateType.Estero);
                        if (rate_4 != null)
                        {
                            rateForeign += rate_4;
                        }

                        double? rate_5 = GetRateProduct(u.item_5, ProductRateType.Estero);
                        if (rate_5 != null)
                        {
                            rateForeign += rate_5;
                        }

                    }

                    u.rateItaly = rateItaly;
                    u.rateForeign = rateForeign;
                    units.Add(u);
                }
                myReader.Close();
                myReader.Dispose();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }

            // The closing step sits after the catch, so it runs after both success and failure. A
            // connection supplied by the caller is never closed here.
            if (closeDB)
            {
                connSQLSRV.Close();
                connSQLSRV.Dispose();
            }

            return units;
        }

        /// <summary>
        /// Returns one row of six values per coefficient record for summer ("RAFFR") or winter
        /// ("RISC"), in the column order temp_acq_in, temp_acq_delta, temp_aria_bu, temp_aria_bs,
        /// ptot, rst. Any other environment type and any read error give null.
        /// </summary>
        public double[,] GetCoefficientsConversion(EnvironmentType ctype)
        {
            double[,] kp;
            SQLiteConnection conn = this.ConnectionDB();
            string type = string.Empty;
            if (ctype == EnvironmentType.summer) type = "RAFFR";
            if (ctype == EnvironmentType.winter) type = "RISC";
            if (type == "") return null;

            try
            {

                // The row count is read first to size the array; the second query has to return
                // the same rows, or the loop would overrun or leave zero rows at the end.
                SQLiteCommand myCommand = new SQLiteCommand("select count(*) as N from RalvaNo_coeff_conv_potenza where tipo = @type", conn);
                myCommand.Parameters.AddWithValue("type", type);
                SQLiteDataReader myReader = myCommand.ExecuteReader();

                // count(*) without grouping yields exactly one row, so this exception is reached
                // only if that read fails. The catch then prints it and returns null.
                if (!myReader.Read())
                    throw new Exception("Connection error.");

                int n = myReader.GetInt32(0);
                myReader.Close();
                myReader.Dispose();

                SQLiteCommand myCommand2 = new SQLiteCommand();
                // With n = 0 the query still succeeds, and an empty 0 by 6 array is returned
                // rather than null. With n = 12 the array is 12 by 6, and row k holds the k-th
                // record read.
                double[,] tempkp = new double[n, 6];
                myCommand2.CommandText = "select temp_acq_in, temp_acq_delta, temp_aria_bu, temp_aria_bs, ptot, rst from RalvaNo_coeff_conv_potenza where tipo = @type";
                myCommand2.Connection = conn;
                myCommand2.Parameters.AddWithValue("type", type);
                myReader = myCommand2.ExecuteReader();

                // temp counts the rows written and serves as the row index. A NULL in any of the
                // six columns makes GetDouble throw, so the catch returns null instead of a partly
                // filled table.
                int temp = 0;
                while (myReader.Read())
                {
                    tempkp[temp, 0] = myReader.GetDouble(0);
                    tempkp[temp, 1] = myReader.GetDouble(1);
                    tempkp[temp, 2] = myReader.GetDouble(2);
                    tempkp[temp, 3] = myReader.GetDouble(3);
                    tempkp[temp, 4] = myReader.GetDouble(4);
                    tempkp[temp, 5] = myReader.GetDouble(5);
                    temp++;
                }
                myReader.Close();
                myReader.Dispose();
                // kp is set only after the full read, so no path returns a partly read array.
                kp = tempkp;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                conn.Close();
                conn.Dispose();
                return null;
            }
            conn.Close();
            conn.Dispose();
            return kp;
        }

        /// <summary>
        /// Reads the noise coefficient rows for one performance id and region, using the caller's
        /// connection, which it neither opens nor closes. TranscodingUnitPerformanceFromDB calls it
        /// three times per performance row while its own reader is still open on that connection.
        /// </summary>
        private double[,] GetCoefficientsSoundPowerBands(string performanceID, string idRegin, ref SQLiteConnection connSQLSRV)
        {
            // The result is always 7 rows by 10 columns; rows beyond those present in the database
            // stay zero, and more than 7 rows would throw on the index and end the read through
            // the catch.
            double[,] cb = new double[7, 10];
            var userCulture = System.Globalization.CultureInfo.InvariantCulture;

            try
            {
                // Commas are replaced by dots in SQL so that values stored with either decimal
                // separator parse under the invariant culture below.
                SQLiteCommand myCommand = new SQLiteCommand("select replace(coefficients, ',', '.') as coefficients from RALVANO_unit_performance_noise where id_performance_user = @id and region = @region order by frequency asc, speed asc, region asc, psa asc, k5 asc, k6 asc");
                // The sort order decides which database row lands in which array row. Row 0 gets
                // the lowest frequency, then the lowest speed, and so on, so the array rows follow
                // that order.
                myCommand.Parameters.AddWithValue("id", performanceID);
                myCommand.Parameters.AddWithValue("region", idRegin);
                myCommand.Connection = connSQLSRV;
                SQLiteDataReader myReader = myCommand.ExecuteReader();

                // e is the next array row to fill; at the end it holds the count of rows copied.
                int e = 0;
                while (myReader.Read())
                {
                    // A NULL column reads as "", and splitting "" gives one element. Such a row
                    // therefore stops the loop like any malformed row.
                    string coeffs = readColumn<string>(ref myReader, "coefficients");
                    // A trailing separator adds an empty eleventh part, so "a;...;j;" is rejected.
                    // An empty part inside a ten-part string passes the count but makes
                    // Double.Parse throw. Earlier rows and the already parsed cells of the current
                    // row then stay in place.
                    string[] cf = coeffs.Split(Convert.ToChar(";"));

                    // The first row without exactly 10 semicolon-separated values stops reading,
                    // so later rows are left at zero even if they are well formed.
                    if (cf.Count() != 10)
                        break;

                    for (int i = 0; i < cf.Count(); i++)
                    {
                        // Parsing with the invariant culture keeps the dot as decimal separator
                        // regardless of the user's regional settings.
                        cb[e, i] = Double.Parse(cf[i], userCulture);
                    }
                    e++;
                }
                myReader.Close();
                myReader.Dispose();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            // The array is returned on every path, never null. Callers cannot tell a missing table
            // from one whose values are all zero.
            return cb;
        }

        /// <summary>
        /// Builds the accessory list for the unit's item, each priced in both rates and marked
        /// selected when its id is already in the given list. Each selected accessory then applies
        /// its constraint row: type "P" makes every listed constrained accessory required, and type
        /// "M" makes it not settable.
        /// </summary>
        public List<UnitAccessory> GetListAccessoriesUnit(Unit unit, List<UnitAccessory> listAccessoryAlreadySelected = null)
        {
            var accessories = new List<UnitAccessory>();
            SQLiteConnection conn = null;
            try
            {
                // The connection is opened inside the try so that a failure here still reaches the
                // catch. conn then stays null, which the check before closing handles.
                conn = this.ConnectionDB();

                SQLiteCommand myCommand = new SQLiteCommand("select * from RALVANO_unit_accessory where rtrim(item_unit) = @item_unit order by item_accessory asc");
                // unit and unit.item must not be null; otherwise the NullReferenceException ends
                // the method through the catch with an empty list. rtrim removes only trailing
                // spaces from the stored item_unit, while the argument is trimmed on both sides.
                myCommand.Parameters.AddWithValue("item_unit", unit.item.Trim());
                myCommand.Connection = conn;
                SQLiteDataReader myReader = myCommand.ExecuteReader();

                while (myReader.Read())
                {
                    // The accessory id is item_accessory exactly as stored, untrimmed. The second
                    // constructor argument is always an empty string here.
                    var unitAccessory = new UnitAccessory(unit, new Accessory(myReader.GetString(myReader.GetOrdinal("item_accessory")), ""));
                    decimal? obbligatory = ReadDBValueGetByte(myReader, "obbligatory");
                    // Only a stored value of 1 marks the accessory as required; NULL and any other
                    // value leave it optional.
                    unitAccessory.required = ((obbligatory.HasValue) && (obbligatory == 1)) ? true : false;
                    // Selection compares ids exactly, without trimming, unlike the constraint
                    // check below. An accessory whose stored id has trailing spaces is marked
                    // selected only if the caller's id carries the same spaces.
                    unitAccessory.selected = listAccessoryAlreadySelected != null && listAccessoryAlreadySelected.Exists(clg => clg.accessory.id == unitAccessory.accessory.id);
                    // Each accessory is priced with two more GetRateProduct calls, each on its own
                    // connection. An accessory without a rate row gets null prices.
                    unitAccessory.accessory.rateItaly = this.GetRateProduct(unitAccessory.accessory.id, ProductRateType.Italy);
                    unitAccessory.accessory.rateForeign = this.GetRateProduct(unitAccessory.accessory.id, ProductRateType.Estero);
                    accessories.Add(unitAccessory);
                }
                myReader.Close();
                myReader.Dispose();

                // Verifica dei vincoli tra accessori
                // inserimento degli accessori
                if (listAccessoryAlreadySelected != null)
                {
                    // Family, size and version are taken once from the unit; only the accessory id
                    // changes between the constraint lookups.
                    string family = unit.family;
                    string size = unit.size;
                    string version = unit.version;

                    for (int j = 0; j < listAccessoryAlreadySelected.Count; j++)
                    {
                        // One constraint query runs per already selected accessory, matched
                        // without trimming on all four columns. Only the first returned row is
                        // applied.
                        myCommand = new SQLiteCommand("select * from RALVANO_unit_accessory_constraints where family = @family and size = @size and version = @version and accessory = @accessory");
                        myCommand.Parameters.AddWithValue("family", family);
                        myCommand.Parameters.AddWithValue("size", size);
                        myCommand.Parameters.AddWithValue("version", version);
                        myCommand.Parameters.AddWithValue("accessory", listAccessoryAlreadySelected[j].accessory.id);
                        myCommand.Connection = conn;
                        myReader = myCommand.ExecuteReader();
                        if (myReader.Read())
                        {
                            // Five constraint slots; a NULL slot reads as an empty string through
                            // ReadDBValueString.
                            string[] constraints = new[]{
                                    ReadDBValueString (myReader, "accessory_constraint_1").Trim(),
                                    ReadDBValueString (myReader, "accessory_constraint_2").Trim(),
                                    ReadDBValueString (myReader, "accessory_constraint_3").Trim(),
                                    ReadDBValueString (myReader, "accessory_constraint_4").Trim(),
                                    ReadDBValueString (myReader, "accessory_constraint_5").Trim(),
                                };

                            // ReadDBValueString trims the type, and the comparison is
                            // case-sensitive, so "P " counts as P while "p" does not. Any other
                            // type leaves the accessories unchanged, even when their ids match.
                            var typeP = ReadDBValueString(myReader, "type") == "P" ? true : false;
                            var typeM = ReadDBValueString(myReader, "type") == "M" ? true : false;

                            //SELEZIONATA X
                            for (int i = 0; i < accessories.Count; i++)
                            {
                                // Matching is on trimmed ids, and the constraint slots are trimmed
                                // too; an empty slot would match only an accessory with an empty
                                // id.
                                if (constraints.Contains(accessories[i].accessory.id.Trim()))
                                {
                                    // Flags are only ever raised here, never cleared. Once any
                                    // selected accessory's P row makes an accessory required,
                                    // later rows cannot undo it, and the same holds for settable
                                    // set to false by an M row. The order of
                                    // listAccessoryAlreadySelected therefore does not change the
                                    // outcome.
                                    if (typeP)
                                    {
                                        accessories[i].required = true;
                                    }

                                    if (typeM)
                                    {
                                        accessories[i].settable = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message is printed here, not the full exception; the list built so far
                // is still returned.
                Console.WriteLine(e.Message);
            }
            if (conn != null)
            {
                conn.Close();
                conn.Dispose();
            }
            return accessories;
        }

        /// <summary>
        /// Looks up one price column by item, trimming on both sides; rate_est is used for Estero
        /// and rate_ita for every other rate type. No row, or any error, gives null, while a NULL
        /// price in an existing row gives 0 through readColumn.
        /// </summary>
        public double? GetRateProduct(string productID, ProductRateType rateType)
        {
            double? rate = null;

            // Each call opens and closes a connection of its own, even when the caller already
            // holds one.
            SQLiteConnection conn = this.ConnectionDB();

            try
            {
                string typeOfRate = rateType == ProductRateType.Estero ? "rate_est" : "rate_ita";
                SQLiteCommand myCommand = new SQLiteCommand();
                // Only the column name is concatenated, and it can only be one of the two fixed
                // names chosen above.
                myCommand.CommandText = "select " + typeOfRate + " from RALVANO_unit_rate where rtrim(item) = @item";
                // A null productID throws on Trim inside the try, so the call returns null, just
                // like a missing row.
                myCommand.Parameters.AddWithValue("item", productID.Trim());
                myCommand.Connection = conn;
                SQLiteDataReader myReader = myCommand.ExecuteReader();

                // Only the first matching row is read. If several rows exist for the same item,
                // the one used is whichever SQLite yields first, since the query has no ordering.
                if (myReader.Read())
                {
                    rate = readColumn<double>(ref myReader, typeOfRate);
                }

                myReader.Close();
                myReader.Dispose();
            }
            catch (Exception) { }

            conn.Close();
            conn.Dispose();
            return rate;
        }

        /// <summary>
        /// Noise-rating curves keyed by NR value, each mapping frequency to dB; a repeated (nr,
        /// frequency) pair keeps the last dB read.
        /// </summary>
        public SortedDictionary<double, Dictionary<double, double>> GetNRPoints()
        {
            // The outer SortedDictionary keeps NR keys in ascending order by itself, independent
            // of the query order.
            var nrPoints = new SortedDictionary<double, Dictionary<double, double>>();
            SQLiteConnection conn = this.ConnectionDB();

            try
            {
                // "order by 1 asc, 2 asc" sorts by column position, that is nr and then frequency.
                SQLiteCommand command = new SQLiteCommand("select [nr], [frequency], [db] from [RALVANO_general_noise_rating] order by 1 asc, 2 asc");
                command.Connection = conn;
                SQLiteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // NULL values read as 0 through readColumn, so a row with a NULL nr is filed
                    // under the curve keyed 0.
                    var nr = readColumn<double>(ref reader, "nr");
                    var frequency = readColumn<double>(ref reader, "frequency");
                    var db = readColumn<double>(ref reader, "db");

                    // The inner dictionary is created the first time an nr value is seen. Later
                    // rows with that nr add their frequencies to it.
                    if (!nrPoints.ContainsKey(nr))
                    {
                        nrPoints.Add(nr, new Dictionary<double, double>());
                    }
                    if (nrPoints[nr].ContainsKey(frequency))
                    {
                        nrPoints[nr][frequency] = db;
                    }
                    else
                    {
                        nrPoints[nr].Add(frequency, db);
                    }
                }
                reader.Close();
                reader.Dispose();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }

            conn.Close();
            // Whatever was read before an error is returned, so the result may be partial or
            // empty, but never null.
            return nrPoints;
        }

        /// <summary>
        /// Returns the first unit after ordering by default performance and then by item codes in
        /// descending order, filled with codes and dimensions only; any error gives null.
        /// </summary>
        public Unit GetUnitDefaultPerformance(string performanceId, ref SQLiteConnection connSQLSRV, UnitInstallationType? uit = null)
        {
            // Connection handling follows GetAllUnitsPerformance. A null argument makes this
            // method open a connection, close it on both paths, and leave the caller's variable on
            // the closed connection.
            bool closeDB = false;

            if (connSQLSRV == null)
            {
                closeDB = true;
                connSQLSRV = this.ConnectionDB();
            }

            try
            {
                SQLiteCommand myCommand = new SQLiteCommand();
                myCommand.Parameters.AddWithValue("performanceId", performanceId);
                string cmd = "select * from RalvaNo_unit as a where id_performance_user = @performanceId";
                if (uit != null)
                {
                    if (uit == UnitInstallationType.NotDucted)
                    {
                        // Unlike the list query, this subquery does not tie id_performance_user,
                        // so a matching installation row from any performance entry with the same
                        // item codes satisfies it.
                        cmd += " and exists (select * from RALVANO_unit_installation_type as b where b.item = a.item and b.item_2 = a.item_2 and b.item_3 = a.item_3 and b.item_4 = a.item_4 and b.item_5 = a.item_5 and id_installation_type in (@uITConcealed, @uITFloorStanding, @uITFloorCeiling, @uITCassette, @uITNoDucted))";
                        myCommand.Parameters.AddWithValue("uITConcealed", ConvertTypeToStringDB<UnitInstallationType>(UnitInstallationType.Concealed));
                        myCommand.Parameters.AddWithValue("uITFloorStanding", ConvertTypeToStringDB<UnitInstallationType>(UnitInstallationType.FloorStanding));
                        myCommand.Parameters.AddWithValue("uITFloorCeiling", ConvertTypeToStringDB<UnitInstallationType>(UnitInstallationType.FloorCeiling));
                        myCommand.Parameters.AddWithValue("uITCassette", ConvertTypeToStringDB<UnitInstallationType>(UnitInstallationType.Cassette));
                        myCommand.Parameters.AddWithValue("uITNoDucted", ConvertTypeToStringDB<UnitInstallationType>(UnitInstallationType.NotDucted));
                    }
                    else
                    {
                        // This exact-type subquery also leaves the installation row untied to
                        // id_performance_user, unlike its counterpart in GetAllUnitsPerformance.
                        cmd += " and exists (select * from RALVANO_unit_installation_type as b where b.item = a.item and b.item_2 = a.item_2 and b.item_3 = a.item_3 and b.item_4 = a.item_4 and b.item_5 = a.item_5 and id_installation_type = @installationType)";
                        myCommand.Parameters.AddWithValue("installationType", ConvertTypeToStringDB<UnitInstallationType>(uit));
                    }
                }
                // No 60 Hz suffix filter and no version filter apply here, and the item codes sort
                // descending. The unit chosen here therefore need not be the first unit
                // GetAllUnitsPerformance returns for the same id.
                cmd += " order by default_performance desc, item desc, item_2 desc, item_3 desc, item_4 desc";
                myCommand.CommandText = cmd;
                myCommand.Connection = connSQLSRV;
                SQLiteDataReader myReader = myCommand.ExecuteReader();

                Unit u = null;

                if (myReader.Read())
                {
                    u = new Unit();
                    u.idPerformanceUser = myReader.GetString(myReader.GetOrdinal("id_performance_user"));
                    u.item = myReader.GetString(myReader.GetOrdinal("item"));
                    u.item_2 = myReader.GetString(myReader.GetOrdinal("item_2"));
                    u.item_3 = myReader.GetString(myReader.GetOrdinal("item_3"));
                    u.item_4 = myReader.GetString(myReader.GetOrdinal("item_4"));
                    u.item_5 = myReader.GetString(myReader.GetOrdinal("item_5"));

                    u.height = myReader.GetDouble(myReader.GetOrdinal("height"));
                    u.length = myReader.GetDouble(myReader.GetOrdinal("length"));
                    u.depth = myReader.GetDouble(myReader.GetOrdinal("depth"));
                }

                myReader.Close();
                myReader.Dispose();

                if (closeDB)
                {
                    connSQLSRV.Close();
                    connSQLSRV.Dispose();
                }

                return u;
            }
            catch (Exception)
            {
                if (closeDB)
                {
                    connSQLSRV.Close();
                    connSQLSRV.Dispose();
                }
                // Null comes back both for a query with no rows and for any failure, so callers
                // cannot tell the two apart.
                return null;
            }
        }

        /// <summary>
        /// Loads at most one performance entry for the unit identified by all five item codes,
        /// limited to ducted or non-ducted performance rows. The entry is built from the joined
        /// row, so the unit data come from the same reader row as the performance data.
        /// </summary>
        public List<UnitPerformance> GetUnitPerformance(string item, string item_2, string item_3, string item_4, string item_5, bool isDucted)
        {
            SQLiteConnection conn = this.ConnectionDB();
            List<UnitPerformance> unitPerf = new List<UnitPerformance>();
            // tipo_Unita stays null unless isDucted is set. It is passed on to the transcoding,
            // but the single-unit path there never uses it.
            UnitInstallationType? tipo_Unita = null;

            try
            {
                SQLiteCommand myCommand = new SQLiteCommand();

                if (isDucted)
                {
                    tipo_Unita = UnitInstallationType.Ducted;
                }

                myCommand.Parameters.AddWithValue("item", item);
                myCommand.Parameters.AddWithValue("item_2", item_2);
                myCommand.Parameters.AddWithValue("item_3", item_3);
                myCommand.Parameters.AddWithValue("item_4", item_4);
                myCommand.Parameters.AddWithValue("item_5", item_5);
                myCommand.Parameters.AddWithValue("tipo", ConvertTypeToStringDB<UnitInstallationType>(tipo_Unita));

                // The columns are right-trimmed, but the parameters are bound as given, so item
                // codes passed with trailing spaces match nothing. select * returns the columns of
                // both tables, which is what lets GetCurrentUnitPerformance read the unit fields
                // from this reader.
                string query = "select * from RalvaNo_unit_performance A inner join RalvaNo_unit B on A.id_performance_user = B.id_performance_user " +
                    "where rtrim(B.item) = @item and rtrim(B.item_2) = @item_2 and rtrim(B.item_3) = @item_3 and rtrim(B.item_4) = @item_4 " +
                    "and rtrim(B.item_5) = @item_5 and rtrim(tipo_unita) ";

                // In SQL, a NULL tipo_unita makes both = and <> unknown. Rows with a NULL type are
                // therefore excluded from both the ducted and the non-ducted result.
                if (isDucted)
                {
                    query += "= 'DUCT';";
                }
                else
                {
                    query += "<> 'DUCT';";
                }

                myCommand.CommandText = query;
                myCommand.Connection = conn;

                SQLiteDataReader myReader = myCommand.ExecuteReader();

                // Only the first row is used, and its result is not checked; if nothing matched,
                // the transcoding read throws and the catch returns the list as it was, normally
                // empty.
                myReader.Read();

                unitPerf.Add(this.TranscodingUnitPerformanceFromDB(ref myReader, ref conn, tipo_Unita, true));

                myReader.Close();
                myReader.Dispose();
            }
            catch (Exception) { }

            conn.Close();
            conn.Dispose();
            // The list holds zero or one entries, since only one Add is ever reached.
            return unitPerf;
        }

        /// <summary>
        /// Finds each performance row that fits the room's pipe system and power supply and the
        /// selection's filter, engine or installation settings. Each row is then turned into a
        /// UnitPerformance carrying its full unit group. Rows whose unit group comes back empty are
        /// left out.
        /// </summary>
        public List<UnitPerformance> GetUnitPerformances(UnitSelection us, EnvironmentSet room, string filterByFamily = null, string filterByVersion = null)
        {
            SQLiteConnection conn = this.ConnectionDB();
            List<UnitPerformance> unitPerf = new List<UnitPerformance>();

            try
            {
                SQLiteCommand myCommand = new SQLiteCommand();

                // whereConditions filter RalvaNo_unit_performance itself. whereUnitsConditions go
                // inside the id subquery on RalvaNo_unit and so restrict which performance ids
                // qualify.
                var whereConditions = new List<string>();
                var whereUnitsConditions = new List<string>();
                // Conditions here trim the stored text on both sides, while the unit queries use
                // rtrim only.
                whereConditions.Add(@"trim(tipo_impianto) = @systemPipesType");
                // A four-pipe room binds "4T", which matches only that stored code; "4T_RX" rows
                // count as a different system.
                myCommand.Parameters.AddWithValue("systemPipesType", ConvertTypeToStringDB<UnitSystemPipesType>(room.systemPipesType));
                whereConditions.Add(@"trim(voltage_frequency) = @powerSupply");
                myCommand.Parameters.AddWithValue("powerSupply", ConvertTypeToStringDB<UnitPowerSupply>(room.powerSupply));
                // If the selection has no filter efficiency, no condition is added and rows with
                // any filter efficiency pass. A set value such as G4 binds "G4".
                if (us.filterEfficiency != null)
                {
                    whereConditions.Add(@"trim(effic_filtro) = @filterEfficiency");
                    myCommand.Parameters.AddWithValue("filterEfficiency", ConvertTypeToStringDB<UnitFilterEfficiency>(us.filterEfficiency));
                }
                // Without a family filter the engine type is matched; with one, the engine type is
                // ignored and only the ducted or non-ducted split of the installation type
                // applies.
                if (String.IsNullOrEmpty(filterByFamily))
                {
                    whereConditions.Add(@"trim(tipo_motore) = @unitEngineType");
                    myCommand.Parameters.AddWithValue("unitEngineType", ConvertTypeToStringDB<UnitEngineType>(us.engineType));
                }
                else
                {
                    if(us.installationType != null)
                    {
                        // Only the fixed operator, = or <>, is concatenated into the text. If the
                        // selection has no installation type, no tipo_unita condition is added at
                        // all.
                        whereConditions.Add(@"trim(tipo_unita) " + ((us.installationType == UnitInstallationType.Ducted) ? "=" : "<>" ) + " 'DUCT'");
                    }
                    whereUnitsConditions.Add(@"trim(family) = @filteredFamily");
                    // The bound value is the result of UnitVersion.GetASfamily applied to
                    // filterByFamily, not the argument itself.
                    myCommand.Parameters.AddWithValue("filteredFamily", Aldenex.Utilities.UnitVersion.GetASfamily(filterByFamily));
                }
                // An empty filterByVersion adds no condition here. It still reaches
                // GetAllUnitsPerformance as "" rather than null, and there only null skips the
                // version filter.
                if (!String.IsNullOrEmpty(filterByVersion))
                {
                    whereUnitsConditions.Add(@"trim(version) = @filteredVersion");
                    myCommand.Parameters.AddWithValue("filteredVersion", filterByVersion);
                }
                
                // Performance rows are restricted to ids whose units pass the user-visibility
                // filter and, when given, the family and version conditions on the unit table.
                string conditionsUnits = "where " + string.Join(" and ", whereConditions.ToArray()) + " and id_performance_user in (" + zentaVio.Generic.FilterTableFromUserID("id_performance_user", "item", "RalvaNo_unit", zentaVio.Generic.FilterListWhatHide.Selection) + ((whereUnitsConditions.Count > 0) ? " and (" + string.Join(" and ", whereUnitsConditions.ToArray()) + ")" : "") + ")";
                // Performance rows come out ordered by unita, then modello, then id, and the
                // result list keeps that order.
                myCommand.CommandText = @"select * from RalvaNo_unit_performance " + conditionsUnits + @" order by unita asc, modello asc, id_performance_user asc;";
                myCommand.Connection = conn;
                SQLiteDataReader myReader = myCommand.ExecuteReader();

                while (myReader.Read())
                {
                    // The selection's installation type and the version filter are passed down, so
                    // each performance row's unit list gets the same filters. conn is passed by
                    // ref and is never null here, so GetAllUnitsPerformance reuses it and leaves
                    // it open.
                    var utp = TranscodingUnitPerformanceFromDB(ref myReader, ref conn, us.installationType, false, filterByVersion);
                    if(utp != null)
                    {
                        unitPerf.Add(utp);
                    }
                }
                myReader.Close();
                myReader.Dispose();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }

            conn.Close();
            conn.Dispose();
            // Performances built before an error are returned; rows after the failure are not
            // read.
            return unitPerf;
        }

        /// <summary>
        /// True only when the first matching unit has flag01 = 'E'; no match gives a null scalar,
        /// which converts to 0 and so false, and errors also give false.
        /// </summary>
        public bool isEUROVENT(string family, string size, string version)
        {
            bool isEurovent = false;
            SQLiteConnection conn = this.ConnectionDB();

            try
            {
                SQLiteCommand myCommand = new SQLiteCommand();

                // Columns are right-trimmed and parameters are bound as given. A NULL flag01 falls
                // to the else branch and gives 0.
                myCommand.CommandText = "select case flag01 when 'E' then 1 else 0 end from RalvaNo_unit where rtrim(family) = @family and rtrim(size) = @size and rtrim(version) = @version;";
                myCommand.Connection = conn;
                myCommand.Parameters.AddWithValue("family", family);
                myCommand.Parameters.AddWithValue("size", size);
                myCommand.Parameters.AddWithValue("version", version);

                isEurovent = Convert.ToInt32(myCommand.ExecuteScalar()) == 1 ? true : false;
            }
            catch (Exception)
            {
                isEurovent = false;
            }

            conn.Close();
            conn.Dispose();
            return isEurovent;
        }

        #region Funzioni readColumn
        /// <summary>
        /// Typed column read that turns NULL into "" for strings (other strings are trimmed) or 0
        /// for doubles; any other T throws ArgumentException.
        /// </summary>
        T readColumn<T>(ref SQLiteDataReader myReader, string columnId)
        {
            if (typeof(T) == typeof(string))
            {
                if (myReader.IsDBNull(myReader.GetOrdinal(columnId)))
                {
                    // Convert.ChangeType with the type code yields an object of type T, which the
                    // (T) cast then unboxes. A direct cast from a string to an unconstrained T
                    // would not compile.
                    return (T)Convert.ChangeType(@"", Type.GetTypeCode(typeof(T)));
                }
                else
                {
                    return (T)Convert.ChangeType(myReader.GetString(myReader.GetOrdinal(columnId)).Trim(), Type.GetTypeCode(typeof(T)));
                }
            }
            else if (typeof(T) == typeof(double))
            {
                if (myReader.IsDBNull(myReader.GetOrdinal(columnId)))
                {
                    // The literal 0 is an int. ChangeType turns it into a double first, because
                    // unboxing a boxed int straight to double would throw InvalidCastException.
                    return (T)Convert.ChangeType(0, Type.GetTypeCode(typeof(T)));
                }
                else
                {
                    return (T)Convert.ChangeType(myReader.GetDouble(myReader.GetOrdinal(columnId)), Type.GetTypeCode(typeof(T)));
                }
            }
            else
            {
                throw new ArgumentException("Bad request");
            }
        }

        /// <summary>
        /// Legge i dati da un database dalla query impostata.
        /// </summary>
        /// <param name="myReader">Lettura dati dal database SQL</param>
        /// <param name="columnName">Nome colonna da leggere</param>
        /// <returns>Il dato letto</returns>
        double ReadDBValueDouble(SQLiteDataReader myReader, string columnName)
        {
            // NULL reads as 0.0, the same rule as readColumn<double>. ReadDBValueDoubleNull is the
            // variant that keeps a missing value distinct from zero.
            double rate = 0.0;

            if (!myReader.IsDBNull(myReader.GetOrdinal(columnName)))
                rate = myReader.GetDouble(myReader.GetOrdinal(columnName));
            return rate;
        }

        double? ReadDBValueDoubleNull(SQLiteDataReader myReader, string columnName)
        {
            // Keeps NULL as null instead of 0, so a stored zero and a missing value can be told
            // apart.
            double? rate = null;

            if (!myReader.IsDBNull(myReader.GetOrdinal(columnName)))
                rate = myReader.GetDouble(myReader.GetOrdinal(columnName));
            return rate;
        }

        /// <summary>
        /// The byte is widened to decimal on return, so callers compare against 1 as a decimal.
        /// </summary>
        decimal? ReadDBValueGetByte(SQLiteDataReader myReader, string columnName)
        {
            byte? rate = null;

            if (!myReader.IsDBNull(myReader.GetOrdinal(columnName)))
                rate = myReader.GetByte(myReader.GetOrdinal(columnName));
            return rate;
        }

        int? ReadDBValueInt16(SQLiteDataReader myReader, string columnName)
        {
            // The 16-bit value is widened to int on return; NULL stays null.
            int? rate = null;

            if (!myReader.IsDBNull(myReader.GetOrdinal(columnName)))
                rate = myReader.GetInt16(myReader.GetOrdinal(columnName));
            return rate;
        }

        long? ReadDBValueInt64(SQLiteDataReader myReader, string columnName)
        {
            // Same NULL-to-null rule, for 64-bit integers.
            long? rate = null;

            if (!myReader.IsDBNull(myReader.GetOrdinal(columnName)))
                rate = myReader.GetInt64(myReader.GetOrdinal(columnName));
            return rate;
        }

        string ReadDBValueString(SQLiteDataReader myReader, string columnName)
        {
            string rate = string.Empty;

            if (!myReader.IsDBNull(myReader.GetOrdinal(columnName)))
                rate = myReader.GetString(myReader.GetOrdinal(columnName));
            // NULL becomes an empty string and any value is returned trimmed.
            return rate.Trim();
        }
        #endregion

        #region Altre funzioni di conversione
        /// <summary>
        /// Deserializza data una stringa un oggetto di tipo T
        /// </summary>
        /// <typeparam name="T">Tipo di ritorno</typeparam>
        /// <param name="xml">Stringa da de serializzare</param>
        /// <returns>Oggetto di tipo T</returns>
        static T SerializeFromString<T>(string xml)
        {
            // A new serializer is built for typeof(T) on every call. Malformed XML, or a root
            // element that does not fit T, makes Deserialize throw InvalidOperationException,
            // which this method does not catch. A null string throws in the StringReader
            // constructor.
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            T ret;
            using (StringReader reader = new StringReader(xml))
            {
                ret = (T)serializer.Deserialize(reader);
            }
            return ret;
        }

        /// <summary>
        /// Serialize un oggetto in una stringa
        /// </summary>
        /// <param name="obj">Oggetto da serializzare</param>
        /// <returns>Stringa che rappresenta l'oggetto</returns>
        static string SerializeToString(object obj)
        {
            string ret;
            // The serializer uses the runtime type of obj, so a derived instance is written with
            // its own members. A null obj throws on GetType.
            XmlSerializer xs = new XmlSerializer(obj.GetType());
            using (var sw = new StringWriter())
            {
                xs.Serialize(sw, obj);
                ret = sw.ToString();
            }
            return ret;
        }
        #endregion
        /// <summary>
        /// Function for automatic transcoding DB->Unit table fields.
        /// </summary>
        private UnitPerformance TranscodingUnitPerformanceFromDB(ref SQLiteDataReader myReader, ref SQLiteConnection connDB, UnitInstallationType? unitInstallationType, bool singleUnit, string bindToVersion = null)
        {
            UnitPerformance unitPerf = new UnitPerformance();
            // idPerformanceUser is read first because it keys both the unit lookup and the three
            // sound-band queries below.
            unitPerf.idPerformanceUser = readColumn<string>(ref myReader, "id_performance_user");
            List<Unit> u = new List<Unit>();

            // In single-unit mode the reader row must also hold the unit columns, as the joined
            // query in GetUnitPerformance provides. The unit is then built from that same row.
            if (singleUnit)
            {
                u.Add(this.GetCurrentUnitPerformance(ref myReader)); // WE USE ONLY THE SINGLE SELECTED unit
            }
            else
            {
                // Every unit sharing this id_performance_user is loaded, so one performance row
                // fans out to a list of units, ordered with default_performance first; that
                // ordering is what makes u[0] the default unit below.
                u = this.GetAllUnitsPerformance(unitPerf.idPerformanceUser, ref connDB, unitInstallationType, bindToVersion); // WE USE ALL IN THE GROUP 
            }

            // A performance row with no matching unit (for example all filtered out by
            // installation type, SA suffix or version) yields null, and callers drop it instead of
            // adding an empty entry.
            if(u.Count == 0)
            {
                return null;
            }

            unitPerf.units = u;
            // unitSet is the first unit of the list, which is the default-performance unit when
            // the list came from GetAllUnitsPerformance.
            unitPerf.unitSet = u[0];

            // The remaining fields all come from the current performance row. NULL numeric columns
            // read as 0 and NULL text as "".
            unitPerf.unitType = readColumn<string>(ref myReader, "unita");
            unitPerf.unitModel = readColumn<string>(ref myReader, "modello");
            // The reader stays positioned on the performance row here because
            // GetAllUnitsPerformance runs its own command on the same connection without moving
            // this reader; the casts unbox the converter's object result, so an unmapped
            // voltage_frequency, tipo_unita or tipo_motore text returns null and the cast throws.
            unitPerf.powerSupply = (UnitPowerSupply)ConvertStringDBToType<UnitPowerSupply>(readColumn<string>(ref myReader, "voltage_frequency"));
            // The three accessory fields are kept as trimmed text codes; no lookup is made for
            // them here.
            unitPerf.accessoryBattery = readColumn<string>(ref myReader, "acc_batteria");
            unitPerf.accessoryKitValve = readColumn<string>(ref myReader, "acc_kit_valvola");
            unitPerf.accessoryFilter = readColumn<string>(ref myReader, "acc_filtro");
            unitPerf.installationType = (UnitInstallationType)ConvertStringDBToType<UnitInstallationType>(readColumn<string>(ref myReader, "tipo_unita"));
            unitPerf.engineType = (UnitEngineType)ConvertStringDBToType<UnitEngineType>(readColumn<string>(ref myReader, "tipo_motore"));
            unitPerf.prevalenceNominal = readColumn<double>(ref myReader, "v_nom_preval");

            unitPerf.cool.nominalAirFlow = readColumn<double>(ref myReader, "cool_port_aria");
            unitPerf.cool.nominalPowerSensible = readColumn<double>(ref myReader, "cool_pcs");
            unitPerf.cool.nominalPowerTotal = readColumn<double>(ref myReader, "cool_pct");
            unitPerf.cool.nominalPressureDrop = readColumn<double>(ref myReader, "cool_dp");
            unitPerf.cool.nominalWaterFlow = readColumn<double>(ref myReader, "cool_qw");
            unitPerf.cool.powerSensibleMax = readColumn<double>(ref myReader, "cool_pcs_max");
            unitPerf.cool.powerSensibleMin = readColumn<double>(ref myReader, "cool_pcs_min");
            unitPerf.cool.powerTotalMax = readColumn<double>(ref myReader, "cool_pct_max");
            unitPerf.cool.powerTotalMin = readColumn<double>(ref myReader, "cool_pct_min");
            // coeffCorrPowerTotal gets columns a to e at indices 0 to 4. A NULL column becomes 0
            // in its slot rather than shortening the array.
            double[] cp = { readColumn<double>(ref myReader, "coeff_corr_pot_t_pa_a"), readColumn<double>(ref myReader, "coeff_corr_pot_t_pa_b"), readColumn<double>(ref myReader, "coeff_corr_pot_t_pa_c"), readColumn<double>(ref myReader, "coeff_corr_pot_t_pa_d"), readColumn<double>(ref myReader, "coeff_corr_pot_t_pa_e") };
            unitPerf.cool.coeffCorrPowerTotal = cp;
            double[] cs = { readColumn<double>(ref myReader, "coeff_corr_pot_s_pa_a"), readColumn<double>(ref myReader, "coeff_corr_pot_s_pa_b"), readColumn<double>(ref myReader, "coeff_corr_pot_s_pa_c"), readColumn<double>(ref myReader, "coeff_corr_pot_s_pa_d"), readColumn<double>(ref myReader, "coeff_corr_pot_s_pa_e") };
            unitPerf.cool.coeffCorrPowerSensible = cs;

            // Heating values come from the heat_70_ columns and from risc_pot_elettr_resist. As
            // with cooling, a NULL becomes 0 instead of marking the value as missing.
            unitPerf.heat.nominalAirFlow = readColumn<double>(ref myReader, "heat_70_port_aria");
            unitPerf.heat.nominalPower = readColumn<double>(ref myReader, "heat_70_ph");
            unitPerf.heat.powerRX = readColumn<double>(ref myReader, "risc_pot_elettr_resist");
            unitPerf.heat.nominalPressureDrop = readColumn<double>(ref myReader, "heat_70_dp");
            unitPerf.heat.nominalWaterFlow = readColumn<double>(ref myReader, "heat_70_qw");
            unitPerf.heat.powerMin = readColumn<double>(ref myReader, "heat_70_pmin");
            unitPerf.heat.powerMax = readColumn<double>(ref myReader, "heat_70_pmax");
            double[] h = { readColumn<double>(ref myReader, "coeff_corr_pot_t_risc_pa_a"), readColumn<double>(ref myReader, "coeff_corr_pot_t_risc_pa_b"), readColumn<double>(ref myReader, "coeff_corr_pot_t_risc_pa_c"), readColumn<double>(ref myReader, "coeff_corr_pot_t_risc_pa_d"), readColumn<double>(ref myReader, "coeff_corr_pot_t_risc_pa_e") };
            unitPerf.heat.coeffCorrPower = h;

            unitPerf.airFlowMin = readColumn<double>(ref myReader, "portata_min");
            unitPerf.airFlowMax = readColumn<double>(ref myReader, "portata_max");
            // The two curve-limit values are read from the port_aria_curva_max and
            // prev_aria_curva_max columns, and they feed the flag set just below.
            unitPerf.airFlowCurveLimitAFPMin = readColumn<double>(ref myReader, "port_aria_curva_max");
            unitPerf.prevalenceCurveLimitAFPMin = readColumn<double>(ref myReader, "prev_aria_curva_max");

            // The curve limit is active when either stored limit is nonzero; readColumn maps NULL
            // to 0, so a NULL pair also leaves the flag off.
            if (unitPerf.airFlowCurveLimitAFPMin != 0.0 || unitPerf.prevalenceCurveLimitAFPMin != 0.0)
            {
                unitPerf.curveLimitAFPMin = true;
            }

            // Nine rows of four coefficients, row i-1 from columns pl_v{i}_a..d; for i = 3 the
            // columns are pl_v3_a, pl_v3_b, pl_v3_c, pl_v3_d.
            unitPerf.coeffCurveAFP = new double[9, 4];
            for (int i = 1; i <= 9; i++)
            {
                unitPerf.coeffCurveAFP[i - 1, 0] = readColumn<double>(ref myReader, "pl_v" + i + "_a");
                unitPerf.coeffCurveAFP[i - 1, 1] = readColumn<double>(ref myReader, "pl_v" + i + "_b");
                unitPerf.coeffCurveAFP[i - 1, 2] = readColumn<double>(ref myReader, "pl_v" + i + "_c");
                unitPerf.coeffCurveAFP[i - 1, 3] = readColumn<double>(ref myReader, "pl_v" + i + "_d");
            }

            // Ten sound power coefficients: columns a to j at indices 0 to 9, with NULL read as 0.
            double[] csps = { readColumn<double>(ref myReader, "pot_sonora_coeff_a"), readColumn<double>(ref myReader, "pot_sonora_coeff_b"), readColumn<double>(ref myReader, "pot_sonora_coeff_c"), readColumn<double>(ref myReader, "pot_sonora_coeff_d"), readColumn<double>(ref myReader, "pot_sonora_coeff_e"), readColumn<double>(ref myReader, "pot_sonora_coeff_f"), readColumn<double>(ref myReader, "pot_sonora_coeff_g"), readColumn<double>(ref myReader, "pot_sonora_coeff_h"), readColumn<double>(ref myReader, "pot_sonora_coeff_i"), readColumn<double>(ref myReader, "pot_sonora_coeff_j") };
            unitPerf.coeffSoundPower = csps;


            // Three octave-band tables read the same id with region codes "T", "A" and "M"; each
            // is a fixed 7x10 array filled by GetCoefficientsSoundPowerBands.
            unitPerf.coeffSoundPowerOctaveBandsTotal = GetCoefficientsSoundPowerBands(unitPerf.idPerformanceUser, "T", ref connDB);
            unitPerf.coeffSoundPowerOctaveBandsSuctionBody = GetCoefficientsSoundPowerBands(unitPerf.idPerformanceUser, "A", ref connDB);
            unitPerf.coeffSoundPowerOctaveBandsDischarge = GetCoefficientsSoundPowerBands(unitPerf.idPerformanceUser, "M", ref connDB);

            // Nine rows of three coefficients, row i-1 from pot_elettr_v{i}_coeff_a..c.
            unitPerf.coeffEletricalConsuption = new double[9, 3];
            for (int i = 1; i <= 9; i++)
            {
                unitPerf.coeffEletricalConsuption[i - 1, 0] = readColumn<double>(ref myReader, "pot_elettr_v" + i + "_coeff_a");
                unitPerf.coeffEletricalConsuption[i - 1, 1] = readColumn<double>(ref myReader, "pot_elettr_v" + i + "_coeff_b");
                unitPerf.coeffEletricalConsuption[i - 1, 2] = readColumn<double>(ref myReader, "pot_elettr_v" + i + "_coeff_c");
            }

            // The four coil values come from the battery_ columns as plain doubles, with NULL read
            // as 0.
            unitPerf.coilMainCircuit = readColumn<double>(ref myReader, "battery_main_circuit");
            unitPerf.coilMainDiameter = readColumn<double>(ref myReader, "battery_main_diameter");
            unitPerf.coilSecondaryCircuit = readColumn<double>(ref myReader, "battery_second_circuit");
            unitPerf.coilSecondaryDiameter = readColumn<double>(ref myReader, "battery_second_diameter");
            // Sound frequencies are shown unless sound_no_freq holds exactly "X" after trimming;
            // NULL is read as empty and so shows them.
            unitPerf.showSoundFrequencies = ((!myReader.IsDBNull(myReader.GetOrdinal("sound_no_freq"))) ? myReader.GetString(myReader.GetOrdinal("sound_no_freq")).Trim() : "") != "X";

            return unitPerf;
        }
    }
}
