/*
 * Static loaders read unit, fan, coil, dimension, price and localization data from the SQLite
 * database named by zentaVio.Generic.DB_GULLIVER. Each method opens its own connection, binds its
 * arguments as named parameters into one of the constant queries, fills a DataTable, and closes
 * everything before returning. No state is kept between calls, so they can run in any order.
 * Failures are swallowed: the table loaders return null, LoadFanSpeeds falls back to default
 * percentages, and LoadRates returns a price list that may be partly filled. Only LoadFanSpeeds
 * and LoadRates derive new values, as speed percentages and summed rates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace Aldenex.RCDCSelector
{
    public static class Loaders
    {
        #region Constants
        /// <summary>
        /// Returns every unit_definitions row for one family code; any family with several fan or
        /// coil variants yields several rows.
        /// </summary>
        private const string SQL_LOADFAMILY = "SELECT UnitFamily, FanFamily, FanSize, FanNumber, CoilRows, installation FROM unit_definitions WHERE UnitFamily = @unitFamily;";
        /// <summary>
        /// The {0} placeholder is filled by string.Format in LoadFamilies with either nothing or an
        /// extra UnitFamily filter. isThreePhases is 0 only when the first matching fan_electricals
        /// row has phases 1, and 1 otherwise, including when no row matches, because NULL never
        /// equals 1. isInverter is 0 only when the fan has exactly one speed row; zero rows or
        /// several rows both give 1.
        /// </summary>
        private const string SQL_LOADFAMILIES = "SELECT UnitFamily, FanFamily, FanSize, FanNumber, CASE (SELECT phases FROM fan_electricals WHERE FanCode = FanFamily AND Size = FanSize LIMIT 1) WHEN 1 THEN 0 ELSE 1 END AS isThreePhases, CASE (SELECT COUNT(Speed) FROM fan_performances WHERE FanCode = FanFamily AND Size = FanSize) WHEN 1 THEN 0 ELSE 1 END AS isInverter, CoilRows, Refrigerant, installation FROM unit_definitions WHERE isDry = @unitType {0} ORDER BY UnitFamily;";
        /// <summary>
        /// The descending order matters: LoadFanSpeeds takes the first row as the fastest speed and
        /// the last row as the slowest.
        /// </summary>
        private const string SQL_LOADFANSPEEDS = "SELECT Speed FROM fan_performances WHERE FanCode = @fanFamily AND Size = @fanDiameter ORDER BY speed DESC;";
        /// <summary>
        /// The inner join keeps only coil matches that also have a performance row, so a match
        /// without performances is silently absent from the result.
        /// </summary>
        private const string SQL_LOADEXCHANGERS = "SELECT * FROM coil_matches AS cm INNER JOIN coil_performances AS cp ON cm.coilCode = cp.coilCode WHERE UnitCode = @unitFamily AND FanNumber = @fanNumber AND FanSize = @fanDiameter AND PaintedCoil = @paintedCoil AND CoilRows = @coilRows;";
        private const string SQL_LOADFANS = "SELECT * FROM fan_electricals AS fe INNER JOIN fan_performances AS fp ON fe.FanCode = fp.FanCode AND fe.Size = fp.Size WHERE fe.FanCode = @fanFamily AND fe.Size = @fanDiameter ORDER BY Speed DESC;";
        /// <summary>
        /// A unit without OxyVap data has no row here, so the result is an empty table, not null.
        /// </summary>
        private const string SQL_LOADOXYVAP = "SELECT FanNumber, checkAirFlow, area from oxyvap where UnitFamily = @unitFamily AND FanNumber = @fanNumber";
        private const string SQL_LOADDIMENSIONS = "SELECT CASE WHEN (@installationType = 0) THEN height_H ELSE height_V END AS A,  CASE WHEN (@installationType = 0) THEN width_H ELSE width_V END AS B,  CASE WHEN (@installationType = 0) THEN length_H ELSE length_V END AS C,  weight FROM unit_definitions WHERE UnitFamily = @unitFamily AND Refrigerant = @refrigerant AND FanSize = @fanDiameter AND FanNumber = @fanNumber AND CoilRows = @coilRows AND FanFamily = @fanFamily;";
        /// <summary>
        /// isInverter follows the same rule as in SQL_LOADFAMILIES: exactly one speed row gives 0,
        /// anything else gives 1.
        /// </summary>
        private const string SQL_LOADUNIT = "SELECT UnitCode, k_air, energyLabel, isDry, CASE (SELECT COUNT(Speed) FROM fan_performances WHERE FanCode = FanFamily AND Size = FanSize) WHEN 1 THEN 0 ELSE 1 END AS isInverter FROM unit_definitions WHERE UnitFamily = @unitFamily AND Refrigerant = @refrigerant AND FanSize = @fanDiameter AND FanNumber = @fanNumber AND CoilRows = @coilRows AND FanFamily = @fanFamily;";
        /// <summary>
        /// Ordering by length first puts rows with a null or empty KeyTo (the base rate) before
        /// accessory codes. Shorter codes then sort ahead of longer ones, so "B2" comes before
        /// "A10".
        /// </summary>
        private const string SQL_LOADRATES = "SELECT * FROM rates WHERE UnitCode = @unitCode ORDER BY length(KeyTo) ASC, KeyTo ASC;";
        /// <summary>
        /// The fallback to 'en' applies only when the chosen language has no rows at all. A
        /// language with some rows gets only those rows, with no per-key fallback to English.
        /// </summary>
        private const string SQL_ACCEXLOCALIZATIONS = "SELECT * FROM accex_localizations WHERE (Lang = @choosedLang OR (Lang = 'en' AND NOT EXISTS (SELECT Lang FROM accex_localizations WHERE Lang = @choosedLang)));";
        #endregion Constants

        /// <summary>
        /// Returns an empty table when the family has no definitions, and null when anything fails,
        /// including opening the database.
        /// </summary>
        public static DataTable LoadFamily(string familyCode)
        {
            DataTable dt = null;
            try
            {
                using (SQLiteConnection myConnection = new SQLiteConnection())
                {
                    // The connection string must be set before Open; every loader repeats this
                    // pair of steps on its own connection.
                    myConnection.ConnectionString = zentaVio.Generic.DB_GULLIVER;
                    myConnection.Open();

                    using (SQLiteCommand myCommand = new SQLiteCommand(SQL_LOADFAMILY, myConnection))
                    {
                        myCommand.Parameters.AddWithValue("@unitFamily", familyCode);

                        // The adapter runs the command on the connection that is already open, so
                        // Fill leaves the connection open for the using block to close.
                        var sqlda = new SQLiteDataAdapter(myCommand);
                        dt = new DataTable();
                        sqlda.Fill(dt);
                        sqlda.Dispose();
                    }
                }
            }
            catch (Exception)
            {
                // Every failure collapses to null, so callers have to tell null (error) apart from
                // an empty table (no data).
                dt = null;
            }
            return dt;
        }

        /// <summary>
        /// Load all available families
        /// </summary>
        /// <param name="familyType"></param>
        /// <returns></returns>
        public static DataTable LoadFamilies(Calculator.FamilyTypes familyType, string restrictTo = null)
        {
            // Returns null on any failure, otherwise the rows for the requested family type
            // ordered by UnitFamily.
            DataTable dt = null;
            try
            {
                using (SQLiteConnection myConnection = new SQLiteConnection())
                {
                    myConnection.ConnectionString = zentaVio.Generic.DB_GULLIVER;
                    myConnection.Open();

                    // Only this fixed SQL fragment is spliced into the query text; the family
                    // value itself stays a bound parameter. An empty string is not null, so it
                    // still adds the clause and matches UnitFamily = ''.
                    string restrictToSql = (restrictTo == null) ? string.Empty : " AND UnitFamily = @restrictTo ";

                    using (SQLiteCommand myCommand = new SQLiteCommand(string.Format(SQL_LOADFAMILIES, restrictToSql), myConnection))
                    {
                        // The enum's integer value is compared directly with the isDry column, so
                        // enum values must line up with the stored numbers.
                        myCommand.Parameters.AddWithValue("@unitType", (int)familyType); //So family only loads what the family should show (dry or liquid, etc)
                        // The parameter is bound only when the clause that uses it was added to
                        // the query.
                        if (restrictTo != null)
                            myCommand.Parameters.AddWithValue("@restrictTo", restrictTo);

                        var sqlda = new SQLiteDataAdapter(myCommand);
                        dt = new DataTable();
                        sqlda.Fill(dt);
                        sqlda.Dispose();
                    }
                }
            }
            catch (Exception)
            {
                dt = null;
            }
            return dt;
        }

        /// <summary>
        /// Load maximums and calculate the speed for Normal and Silenced usage
        /// </summary>
        /// <param name="fanFamily"></param>
        /// <param name="fanDiameter"></param>
        /// <returns></returns>
        public static Tuple<int, int, int> LoadFanSpeeds(string fanFamily, int fanDiameter)
        {
            DataTable dt = null;
            // These defaults (100, 0, 0) are returned unchanged when the query fails or the fan
            // has fewer than two speed rows.
            int MaxSpeed = 100, NormalSpeed = 0, SilenceSpeed = 0;
            try
            {
                using (SQLiteConnection myConnection = new SQLiteConnection())
                {
                    myConnection.ConnectionString = zentaVio.Generic.DB_GULLIVER;
                    myConnection.Open();

                    using (SQLiteCommand myCommand = new SQLiteCommand(SQL_LOADFANSPEEDS, myConnection))
                    {
                        myCommand.Parameters.AddWithValue("@fanFamily", fanFamily);
                        myCommand.Parameters.AddWithValue("@fanDiameter", fanDiameter);

                        var sqlda = new SQLiteDataAdapter(myCommand);
                        dt = new DataTable();
                        sqlda.Fill(dt);
                        sqlda.Dispose();
                    }
                }
            }
            catch (Exception)
            {
                dt = null;
            }
            //count needs to be greater than one because a fan with a speed of 100% is the value we need, not the normal speed or the silenced speed
            if ((dt != null) && (dt.Rows.Count > 1))
            {
                //fan speeds should be shown ordered from MAX to MIN so the MIN is the last one.
                int minSpeed = (int)((long)dt.Rows[dt.Rows.Count - 1][0]);
                // SQLite returns integer columns as Int64, hence the unboxing to long before
                // narrowing to int.
                int maxSpeed = (int)((long)dt.Rows[0][0]);

                // The first tuple item is the slowest speed as a percentage of the fastest,
                // truncated by integer division. Example: min 400 and max 1000 give 40000 / 1000 =
                // 40; min 333 and max 1000 give 33.
                MaxSpeed = ((minSpeed * 100) / maxSpeed);
                // This is halfway between the slowest percentage and 100, truncated. With 40 that
                // is 40 + (int)(60 * 0.5) = 70; with 33 it is 33 + (int)33.5 = 66.
                NormalSpeed = ((minSpeed * 100) / maxSpeed) + ((int)(((100 - ((minSpeed * 100) / maxSpeed)) * 0.5)));
                // This is 70% of the way from the slowest percentage to 100. With 40 that is 40 +
                // (int)(60 * 0.7) = 82; with 33 it is 33 + (int)46.9 = 79.
                SilenceSpeed = ((minSpeed * 100) / maxSpeed) + ((int)(((100 - ((minSpeed * 100) / maxSpeed)) * 0.7)));
            }
            return new Tuple<int, int, int>(MaxSpeed, NormalSpeed, SilenceSpeed);
        }

        /// <summary>
        /// Load combinations
        /// </summary>
        /// <param name="unitFamily"></param>
        /// <param name="fanDiameter"></param>
        /// <param name="fanNumber"></param>
        /// <param name="fins">1 for Painted and 0 so SeaGull :)</param>
        /// <param name="rows"></param>
        /// <returns></returns>
        public static DataTable LoadExchangers(string unitFamily, int fanDiameter, int fanNumber, int fins, int rows)
        {
            // Returns the coil matches joined with their performances for one unit, fan layout,
            // fin type and row count; null on failure.
            DataTable dt = null;
            try
            {
                using (SQLiteConnection myConnection = new SQLiteConnection())
                {
                    myConnection.ConnectionString = zentaVio.Generic.DB_GULLIVER;
                    myConnection.Open();

                    using (SQLiteCommand myCommand = new SQLiteCommand(SQL_LOADEXCHANGERS, myConnection))
                    {
                        myCommand.Parameters.AddWithValue("@unitFamily", unitFamily);
                        myCommand.Parameters.AddWithValue("@fanDiameter", fanDiameter);
                        myCommand.Parameters.AddWithValue("@fanNumber", fanNumber);
                        // The fins value is bound as-is to PaintedCoil, so only rows storing
                        // exactly that integer match.
                        myCommand.Parameters.AddWithValue("@paintedCoil", fins);
                        myCommand.Parameters.AddWithValue("@coilRows", rows);

                        var sqlda = new SQLiteDataAdapter(myCommand);
                        dt = new DataTable();
                        sqlda.Fill(dt);
                        sqlda.Dispose();
                    }
                }
            }
            catch (Exception)
            {
                dt = null;
            }
            return dt;
        }

        /// <summary>
        /// Load the fan remaining speed to use in the interface
        /// </summary>
        /// <param name="fanFamily"></param>
        /// <param name="fanDiameter"></param>
        /// <returns></returns>
        public static DataTable LoadFans(string fanFamily, int fanDiameter)
        {
            // Returns one row per joined electrical/performance pair, fastest speed first; null on
            // failure.
            DataTable dt = null;
            try
            {
                using (SQLiteConnection myConnection = new SQLiteConnection())
                {
                    myConnection.ConnectionString = zentaVio.Generic.DB_GULLIVER;
                    myConnection.Open();

                    using (SQLiteCommand myCommand = new SQLiteCommand(SQL_LOADFANS, myConnection))
                    {
                        myCommand.Parameters.AddWithValue("@fanFamily", fanFamily);
                        myCommand.Parameters.AddWithValue("@fanDiameter", fanDiameter);

                        var sqlda = new SQLiteDataAdapter(myCommand);
                        dt = new DataTable();
                        sqlda.Fill(dt);
                        sqlda.Dispose();
                    }
                }
            }
            catch (Exception)
            {
                dt = null;
            }
            return dt;
        }

        /// <summary>
        /// Load OxyVap data (every unit with no fans od OxyVap, there is no record in the DB)
        /// </summary>
        /// <param name="unitFamily"></param>
        /// <param name="fanNumber"></param>
        /// <returns></returns>
        public static DataTable LoadOxyVapData(string unitFamily, int fanNumber)
        {
            // Returns FanNumber, checkAirFlow and area for the family and fan count; empty when no
            // record exists, null on failure.
            DataTable dt = null;
            try
            {
                using (SQLiteConnection myConnection = new SQLiteConnection())
                {
                    myConnection.ConnectionString = zentaVio.Generic.DB_GULLIVER;
                    myConnection.Open();

                    using (SQLiteCommand myCommand = new SQLiteCommand(SQL_LOADOXYVAP, myConnection))
                    {
                        myCommand.Parameters.AddWithValue("@unitFamily", unitFamily);
                        myCommand.Parameters.AddWithValue("@fanNumber", fanNumber);

                        var sqlda = new SQLiteDataAdapter(myCommand);
                        dt = new DataTable();
                        sqlda.Fill(dt);
                        sqlda.Dispose();
                    }
                }
            }
            catch (Exception)
            {
                dt = null;
            }
            return dt;
        }

        /// <summary>
        /// Load the dimensions
        /// Installation is a VERSION dependant on instalation...
        /// </summary>
        /// <param name="unitFamily"></param>
        /// <param name="refrigerant"></param>
        /// <param name="fanFamily"></param>
        /// <param name="fanDiameter"></param>
        /// <param name="fanNumber"></param>
        /// <param name="coilRows"></param>
        /// <param name="installation"></param>
        /// <returns></returns>
        public static DataTable LoadDimensions(string unitFamily, string refrigerant, string fanFamily, int fanDiameter, int fanNumber, int coilRows, int installation)
        {
            // All six identifying values must match one unit_definitions row. The installation
            // argument only chooses which dimension set is read.
            DataTable dt = null;
            try
            {
                using (SQLiteConnection myConnection = new SQLiteConnection())
                {
                    myConnection.ConnectionString = zentaVio.Generic.DB_GULLIVER;
                    myConnection.Open();

                    using (SQLiteCommand myCommand = new SQLiteCommand(SQL_LOADDIMENSIONS, myConnection))
                    {
                        myCommand.Parameters.AddWithValue("@unitFamily", unitFamily);
                        myCommand.Parameters.AddWithValue("@refrigerant", refrigerant);
                        myCommand.Parameters.AddWithValue("@fanFamily", fanFamily);
                        myCommand.Parameters.AddWithValue("@fanDiameter", fanDiameter);
                        myCommand.Parameters.AddWithValue("@fanNumber", fanNumber);
                        myCommand.Parameters.AddWithValue("@coilRows", coilRows);
                        // Bound as @installationType, which the query's CASE expressions read to
                        // pick the _H or _V columns.
                        myCommand.Parameters.AddWithValue("@installationType", installation);

                        var sqlda = new SQLiteDataAdapter(myCommand);
                        dt = new DataTable();
                        sqlda.Fill(dt);
                        sqlda.Dispose();
                    }
                }
            }
            catch (Exception)
            {
                dt = null;
            }
            return dt;
        }

        /// <summary>
        /// Load the unit
        /// </summary>
        /// <param name="unitFamily"></param>
        /// <param name="refrigerant"></param>
        /// <param name="fanFamily"></param>
        /// <param name="fanDiameter"></param>
        /// <param name="fanNumber"></param>
        /// <param name="coilRows"></param>
        /// <returns></returns>
        public static DataTable LoadUnit(string unitFamily, string refrigerant, string fanFamily, int fanDiameter, int fanNumber, int coilRows)
        {
            // Returns the commercial unit code and related fields for one exact configuration; the
            // filters match those of LoadDimensions.
            DataTable dt = null;
            try
            {
                using (SQLiteConnection myConnection = new SQLiteConnection())
                {
                    myConnection.ConnectionString = zentaVio.Generic.DB_GULLIVER;
                    myConnection.Open();

                    using (SQLiteCommand myCommand = new SQLiteCommand(SQL_LOADUNIT, myConnection))
                    {
                        myCommand.Parameters.AddWithValue("@unitFamily", unitFamily);
                        myCommand.Parameters.AddWithValue("@refrigerant", refrigerant);
                        myCommand.Parameters.AddWithValue("@fanFamily", fanFamily);
                        myCommand.Parameters.AddWithValue("@fanDiameter", fanDiameter);
                        myCommand.Parameters.AddWithValue("@fanNumber", fanNumber);
                        myCommand.Parameters.AddWithValue("@coilRows", coilRows);

                        var sqlda = new SQLiteDataAdapter(myCommand);
                        dt = new DataTable();
                        sqlda.Fill(dt);
                        sqlda.Dispose();
                    }
                }
            }
            catch (Exception)
            {
                dt = null;
            }
            return dt;
        }

        /// <summary>
        /// Splits the rate rows for one unit code into a base price and a list of accessory prices.
        /// The result is never null; a failure yields a partly or wholly default price list.
        /// </summary>
        public static Calculator.PriceList LoadRates(string unitFamily, string unitCode)
        {
            // Created before the try block so the method can still return an object when the
            // database read fails.
            Calculator.PriceList pl = new Calculator.PriceList();
            List<Calculator.PriceList.AccessoriesList> lista = new List<Calculator.PriceList.AccessoriesList>();
            try
            {
                DataTable dt = null;
                using (SQLiteConnection myConnection = new SQLiteConnection())
                {
                    myConnection.ConnectionString = zentaVio.Generic.DB_GULLIVER;
                    myConnection.Open();

                    using (SQLiteCommand myCommand = new SQLiteCommand(SQL_LOADRATES, myConnection))
                    {
                        myCommand.Parameters.AddWithValue("@unitCode", unitCode);

                        var sqlda = new SQLiteDataAdapter(myCommand);
                        dt = new DataTable();
                        sqlda.Fill(dt);
                        sqlda.Dispose();
                    }
                }

                // Each row with no keyTo adds to the base price, and each row with a keyTo becomes
                // one accessory entry.
                foreach (DataRow dr in dt.Rows)
                {
                    // This is set inside the loop, so CommercialCode keeps its default when the
                    // unit has no rate rows.
                    pl.CommercialCode = unitCode;

                    // A DBNull keyTo converts to an empty string, so rows with null and with empty
                    // keys both count toward the base price.
                    if (string.IsNullOrEmpty(dr["keyTo"].ToString()))
                    {
                        // Each row is rounded to two decimals before being added. Example:
                        // 1200.456 and -200 sum to 1200.46 - 200 = 1000.46.
                        pl.Rate_Italy += Math.Round(Convert.ToDouble(dr["Rate"]), 2);
                        pl.Rate_Export += Math.Round(Convert.ToDouble(dr["Rate"]), 2);
                    }
                    else
                    {
                        Calculator.PriceList.AccessoriesList acc = new Calculator.PriceList.AccessoriesList();
                        acc.DeviceCode = dr["keyTo"].ToString();
                        acc.Rate_Italy = Math.Round(Convert.ToDouble(dr["Rate"]), 2);
                        acc.Rate_Export = Math.Round(Convert.ToDouble(dr["Rate"]), 2);
                        // Unboxing to long assumes HideFromList is stored as an integer; 1 hides
                        // the accessory and any other value shows it.
                        acc.HideFromList = ((long)dr["HideFromList"] == 1);
                        lista.Add(acc);
                    }

                    // The clamp runs after every row, not once at the end. A -100 row read before
                    // a 300 row therefore gives 300 instead of 200.
                    if (pl.Rate_Italy < 0)
                        pl.Rate_Italy = 0;

                    if (pl.Rate_Export < 0)
                        pl.Rate_Export = 0;

                }
                // This is reached only if every row converts; if any row throws, Accessories keeps
                // whatever default PriceList gives it.
                pl.Accessories = lista.ToArray();
            }
            catch { }

            // Returns whatever was accumulated before any failure, since the empty catch discards
            // the error.
            return pl;
        }

        /// <summary>
        /// Returns the localization rows for a language, or the English rows when that language has
        /// none; null on failure.
        /// </summary>
        public static DataTable LoadAccexLocalizations(string language)
        {
            DataTable dt = null;
            try
            {
                using (SQLiteConnection myConnection = new SQLiteConnection())
                {
                    myConnection.ConnectionString = zentaVio.Generic.DB_GULLIVER;
                    myConnection.Open();

                    using (SQLiteCommand myCommand = new SQLiteCommand(SQL_ACCEXLOCALIZATIONS, myConnection))
                    {
                        // A null language falls back to the current session's application
                        // language. An empty string is not null, so it is passed through
                        // unchanged.
                        myCommand.Parameters.AddWithValue("@choosedLang", language == null ? zentaVio.MySession.Current.oLang.Application : language);

                        var sqlda = new SQLiteDataAdapter(myCommand);
                        dt = new DataTable();
                        sqlda.Fill(dt);
                        sqlda.Dispose();
                    }
                }
            }
            catch (Exception)
            {
                dt = null;
            }
            return dt;
        }
    }
}
