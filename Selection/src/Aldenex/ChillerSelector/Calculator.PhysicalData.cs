/*
 * Loads physical data for air-to-water, capsule and water-to-water units from the DB_CHILLER
 * SQLite database into their general-data objects. The data covers main and transport-kit
 * dimensions, security areas, sound data per operating mode and weights, plus dimension overrides
 * from EuroventExceptionData. Every loader except PerformEuroventExceptionData takes a connection
 * by reference, opens one itself when given null and closes only a connection it opened, so
 * callers can share one open connection across several loads. Call order matters: LoadWeights
 * builds the transport weight from the Weight_empty that LoadDimensionData stored, and the sound
 * loaders pass gData.Dimensions to BoxMethod when a row has zero pressure.
 */
using System;
using System.Windows.Forms;
using System.Windows;
using System.Data.SQLite;

namespace Aldenex.ChillerSelector
{
    public static partial class Calculator
    {

        /// <summary>
        /// Fills gData.Dimensions or gData.TransportKit, plus the empty and working weights, from
        /// the SizeWeights rows that FindUnit returns for this unit code, size and load pattern. If
        /// connection is null, a connection to DB_CHILLER is opened here and closed at the end;
        /// because the parameter is by reference, the caller's variable then holds that closed
        /// connection. A connection passed in open is left open, and when there are no rows gData
        /// is left untouched.
        /// </summary>
        public static void LoadDimensionData(string unitCode, string unitSize, string loadPattern, ref AirToWaterGeneralData gData, ref SQLiteConnection connection)
        {
            // Records whether this method created the connection, so that only a connection it
            // opened gets closed at the end.
            bool closingConnection = false;

            if (connection == null)
            {
                closingConnection = true;
                connection = new SQLiteConnection(zentaVio.Generic.DB_CHILLER);
                connection.Open();
            }
            // FindUnit receives the table name and the code returned by RemoveTwinSuffix rather
            // than the raw unitCode, together with size and load pattern; the null check below
            // covers the case where no reader comes back.
            SQLiteDataReader dReader = zentaVio.Generic.FindUnit(ref connection, "SizeWeights", Aldenex.Configurator.ConfigHelpers.RemoveTwinSuffix(unitCode), unitSize, loadPattern);
            if (dReader != null && dReader.HasRows)
            {
                // Rows are read in turn and later rows overwrite what earlier ones wrote, so
                // Weight_empty ends with the value from the last row read, whichever branch that
                // row took.
                while (dReader.Read())
                {
                    int transkit = 0;
                    Dimensions dimensions = null;
                    // The Wworking column doubles as a marker: a value of -1 means the row holds
                    // transport-kit measures rather than the unit's own, and it carries no working
                    // weight to store.
                    zentaVio.Generic.ReadUnitValue(ref dReader, out transkit, "Wworking");
                    if (transkit == -1)
                    {
                        // Transport-kit row: the twelve measures below go into gData.TransportKit,
                        // and only the empty weight is kept, leaving Weight_working as it was.
                        dimensions = gData.TransportKit;
                        zentaVio.Generic.ReadUnitValue(ref dReader, out gData.Weight_empty, "Wempty");
                    }
                    else
                    {
                        // Regular row: measures go into gData.Dimensions and both weights are
                        // stored. Example: a table with one -1 row and one regular row fills both
                        // Dimensions objects in one call.
                        dimensions = gData.Dimensions;
                        zentaVio.Generic.ReadUnitValue(ref dReader, out gData.Weight_empty, "Wempty");
                        zentaVio.Generic.ReadUnitValue(ref dReader, out gData.Weight_working, "Wworking");
                    }
                    
                    // The same twelve columns are read whichever object was chosen. They are
                    // written straight into the object gData holds, so gData.TransportKit and
                    // gData.Dimensions must already be non-null before the call.
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.A, "A");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.A1, "A1");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.A2, "A2");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.B, "B");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.B1, "B1");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.B2, "B2");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.C, "C");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.C1, "C1");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.C2, "C2");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.D, "D");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.E, "E");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.F, "F");
                }
            }
            // The reader is closed on every path that reaches here, whether or not it had rows;
            // the connection is closed only when this method opened it.
            if (dReader != null) dReader.Close();
            if (closingConnection) connection.Close();
        }

        /// <summary>
        /// Capsule variant, matching the air-to-water overload step for step. A Wworking of -1
        /// sends the row's measures to TransportKit with only the empty weight; any other value
        /// sends them to Dimensions with both weights.
        /// </summary>
        public static void LoadDimensionData(string unitCode, string unitSize, string loadPattern, ref CapsuleGeneralData gData, ref System.Data.SQLite.SQLiteConnection connection)
        {
            bool closingConnection = false;

            if (connection == null)
            {
                closingConnection = true;
                connection = new SQLiteConnection(zentaVio.Generic.DB_CHILLER);
                connection.Open();
            }
            SQLiteDataReader dReader = zentaVio.Generic.FindUnit(ref connection, "SizeWeights", Aldenex.Configurator.ConfigHelpers.RemoveTwinSuffix(unitCode), unitSize, loadPattern);
            if (dReader != null && dReader.HasRows)
            {
                while (dReader.Read())
                {
                    int transkit = 0;
                    Dimensions dimensions = null;
                    zentaVio.Generic.ReadUnitValue(ref dReader, out transkit, "Wworking");
                    if (transkit == -1)
                    {
                        dimensions = gData.TransportKit;
                        zentaVio.Generic.ReadUnitValue(ref dReader, out gData.Weight_empty, "Wempty");
                    }
                    else
                    {
                        dimensions = gData.Dimensions;
                        zentaVio.Generic.ReadUnitValue(ref dReader, out gData.Weight_empty, "Wempty");
                        zentaVio.Generic.ReadUnitValue(ref dReader, out gData.Weight_working, "Wworking");
                    }

                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.A, "A");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.A1, "A1");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.A2, "A2");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.B, "B");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.B1, "B1");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.B2, "B2");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.C, "C");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.C1, "C1");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.C2, "C2");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.D, "D");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.E, "E");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.F, "F");
                }
            }
            if (dReader != null) dReader.Close();
            if (closingConnection) connection.Close();
        }

        /// <summary>
        /// Water-to-water variant of the same lookup; only the type of gData differs, so any change
        /// to the SizeWeights column handling has to be made in all three overloads.
        /// </summary>
        public static void LoadDimensionData(string unitCode, string unitSize, string loadPattern, ref WaterToWaterGeneralData gData, ref SQLiteConnection connection)
        {
            bool closingConnection = false;

            if (connection == null)
            {
                closingConnection = true;
                connection = new System.Data.SQLite.SQLiteConnection(zentaVio.Generic.DB_CHILLER);
                connection.Open();
            }
            SQLiteDataReader dReader = zentaVio.Generic.FindUnit(ref connection, "SizeWeights", Aldenex.Configurator.ConfigHelpers.RemoveTwinSuffix(unitCode), unitSize, loadPattern);
            if (dReader != null && dReader.HasRows)
            {
                while (dReader.Read())
                {
                    int transkit = 0;
                    Dimensions dimensions = null;
                    zentaVio.Generic.ReadUnitValue(ref dReader, out transkit, "Wworking");
                    if (transkit == -1)
                    {
                        dimensions = gData.TransportKit;
                        zentaVio.Generic.ReadUnitValue(ref dReader, out gData.Weight_empty, "Wempty");
                    }
                    else
                    {
                        dimensions = gData.Dimensions;
                        zentaVio.Generic.ReadUnitValue(ref dReader, out gData.Weight_empty, "Wempty");
                        zentaVio.Generic.ReadUnitValue(ref dReader, out gData.Weight_working, "Wworking");
                    }

                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.A, "A");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.A1, "A1");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.A2, "A2");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.B, "B");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.B1, "B1");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.B2, "B2");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.C, "C");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.C1, "C1");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.C2, "C2");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.D, "D");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.E, "E");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out dimensions.F, "F");
                }
            }
            if (dReader != null) dReader.Close();
            if (closingConnection) connection.Close();
        }

        /// <summary>
        /// Reads the eight SecurityAreas values D to L (there is no I) into gData. With several
        /// matching rows, each value ends with the last row read; with none, gData keeps its
        /// previous values.
        /// </summary>
        public static void LoadSecurityData(string unitCode, string unitSize, string loadPattern, ref SecurityAreas gData, ref SQLiteConnection connection)
        {
            bool closingConnection = false;

            if (connection == null)
            {
                closingConnection = true;
                connection = new SQLiteConnection(zentaVio.Generic.DB_CHILLER);
                connection.Open();
            }
            SQLiteDataReader dReader = zentaVio.Generic.FindUnit(ref connection, "SecurityAreas", Aldenex.Configurator.ConfigHelpers.RemoveTwinSuffix(unitCode), unitSize, loadPattern);
            if (dReader != null && dReader.HasRows)
            {
                while (dReader.Read())
                {
                    zentaVio.Generic.ReadUnitValue(ref dReader, out gData.D, "D");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out gData.E, "E");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out gData.F, "F");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out gData.G, "G");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out gData.H, "H");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out gData.J, "J");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out gData.K, "K");
                    zentaVio.Generic.ReadUnitValue(ref dReader, out gData.L, "L");
                }
            }
            if (dReader != null) dReader.Close();
            if (closingConnection) connection.Close();
        }


        /// <summary>
        /// Rebuilds the cooling and heating sound lists of an air-to-water unit from its SoundData
        /// rows. Each row becomes a new SoundData, is routed by its Mode column, and is filled with
        /// reference temperatures, power, pressure and an eight-band spectrum. It is then passed to
        /// AddUnique. The zero-pressure fallback uses gData.Dimensions, so it only sees the unit's
        /// sizes if they were loaded before this call.
        /// </summary>
        public static void LoadSoundData(string unitCode, string unitSize, string loadPattern, int pressureDistance, ref AirToWaterGeneralData gData, ref System.Data.SQLite.SQLiteConnection connection)
        {
            bool closingConnection = false;

            if (connection == null)
            {
                closingConnection = true;
                connection = new SQLiteConnection(zentaVio.Generic.DB_CHILLER);
                connection.Open();
            }

            // Both lists are cleared before the lookup, even when no rows are found, so calling
            // this again replaces the sound data instead of appending to it.
            gData.Cooling.SoundData.Clear();
            gData.Heating.SoundData.Clear();

            SQLiteDataReader dReader = zentaVio.Generic.FindUnit(ref connection, "SoundData", Aldenex.Configurator.ConfigHelpers.RemoveTwinSuffix(unitCode), unitSize, loadPattern);

            if (dReader != null && dReader.HasRows)
            {
                while (dReader.Read())
                {
                    // Only the exact text heating selects the heating list; cooling or any other
                    // value, including an empty one, goes to the cooling list.
                    AirToWaterNominalData nominalData = gData.Cooling;
                    if (dReader["Mode"].ToString() == "heating") nominalData = gData.Heating;

                    SoundData soundData = new SoundData();
                    SoundData.SoundTypes soundType;
                    // Type is parsed case-insensitively into the SoundTypes enum; text that fails
                    // to parse gives the enum's default member instead of an error.
                    soundData.Type = Enum.TryParse<SoundData.SoundTypes>(dReader["Type"]?.ToString(), true, out soundType) ? soundType : default(SoundData.SoundTypes);
                    zentaVio.Generic.ReadUnitValue(ref dReader, out soundData.ReferenceAirTemperatureDB, "RefTemp1_IN", -1);
                    // The suffix test uses the raw unitCode, not the twin-stripped code used for
                    // the lookup. Codes ending in EL read RefTemp2_IN as a condensing temperature,
                    // and other codes read RefTemp2_IN and RefTemp2_OUT as plant water inlet and
                    // outlet.
                    if (unitCode.EndsWith("EL"))
                        zentaVio.Generic.ReadUnitValue(ref dReader, out soundData.ReferenceCondensingTemperature, "RefTemp2_IN", -1);
                    else
                    {
                        zentaVio.Generic.ReadUnitValue(ref dReader, out soundData.ReferencePlantWaterTemperatureIN, "RefTemp2_IN", -1);
                        zentaVio.Generic.ReadUnitValue(ref dReader, out soundData.ReferencePlantWaterTemperatureOUT, "RefTemp2_OUT", -1);
                    }

                    // Power is read before the spectrum normalization below, which takes it as
                    // input.
                    zentaVio.Generic.ReadUnitValue(ref dReader, out soundData.Power, "SoundPower", 2);
                    zentaVio.Generic.ReadUnitValue(ref dReader, out soundData.Pressure, "SoundPressure", 2);
                    // The columns SoundSpectrum_63 through SoundSpectrum_8000 map in ascending
                    // order to spectrum indices 0 to 7.
                    zentaVio.Generic.ReadUnitValue(ref dReader, out soundData.Spectrum.spectrum[0], "SoundSpectrum_63", 2);
                    zentaVio.Generic.ReadUnitValue(ref dReader, out soundData.Spectrum.spectrum[1], "SoundSpectrum_125", 2);
                    zentaVio.Generic.ReadUnitValue(ref dReader, out soundData.Spectrum.spectrum[2], "SoundSpectrum_250", 2);
                    zentaVio.Generic.ReadUnitValue(ref dReader, out soundData.Spectrum.spectrum[3], "SoundSpectrum_500", 2);
                    zentaVio.Generic.ReadUnitValue(ref dReader, out soundData.Spectrum.spectrum[4], "SoundSpectrum_1000", 2);
                    zentaVio.Generic.ReadUnitValue(ref dReader, out soundData.Spectrum.spectrum[5], "SoundSpectrum_2000", 2);
                    zentaVio.Generic.ReadUnitValue(ref dReader, out soundData.Spectrum.spectrum[6], "SoundSpectrum_4000", 2);
                    zentaVio.Generic.ReadUnitValue(ref dReader, out soundData.Spectrum.spectrum[7], "SoundSpectrum_8000", 2);

                    // Normalization runs only after all eight bands and the power are set.
                    soundData.Spectrum.NormalizeSpectrum(soundData.Power);

                    // The caller's distance is stored on every row before BoxMethod, so that call
                    // runs with it already set.
                    soundData.PressureDistance = pressureDistance;

                    // A stored pressure of exactly zero triggers BoxMethod with the unit's main
                    // Dimensions (not the transport kit); a non-zero pressure from the row is kept
                    // as read.
                    if (soundData.Pressure == 0)
                        soundData.BoxMethod(gData.Dimensions);

                    nominalData.SoundData.AddUnique(soundData);
                }
            }

            if (dReader != null) dReader.Close();
            if (closingConnection) connection.Close();
        }

        /// <summary>
        /// Capsule variant: each row is routed by Mode to one of seven nominal-data objects, and
        /// each object holds a single SoundData rather than a list. A row replaces that object's
        /// SoundData, so with several rows for one mode the last row read is kept. Modes without
        /// rows keep whatever they held, since nothing is cleared beforehand.
        /// </summary>
        public static void LoadSoundData(string unitCode, string unitSize, string loadPattern, int pressureDistance, ref CapsuleGeneralData gData, ref System.Data.SQLite.SQLiteConnection connection)
        {
            bool closingConnection = false;

            if (connection == null)
            {
                closingConnection = true;
                connection = new SQLiteConnection(zentaVio.Generic.DB_CHILLER);
                connection.Open();
            }

            SQLiteDataReader dReader = zentaVio.Generic.FindUnit(ref connection, "SoundData", Aldenex.Configurator.ConfigHelpers.RemoveTwinSuffix(unitCode), unitSize, loadPattern);

            if (dReader != null && dReader.HasRows)
            {
                while (dReader.Read())
                {
                    CapsuleNominalData nominalData = null;
                    // Mode has to match one of the seven texts exactly, case included; combined
                    // modes are written with plus signs, as in cooling+recovery+dhw.
                    switch (dReader["Mode"].ToString())
                    {
                        case "cooling":
                            nominalData = gData.Cooling;
                            break;
                        case "booster":
                            nominalData = gData.Booster;
                            break;
                        case "recovery":
                            nominalData = gData.Recovery;
                            break;
                        case "cooling+dhw":
                            nominalData = gData.Cooling_Booster;
                            break;
                        case "recovery+dhw":
                            nominalData = gData.Recovery_Booster;
                            break;
                        case "cooling+recovery":
                            nominalData = gData.Cooling_Recovery;
                            break;
                        case "cooling+recovery+dhw":
                            nominalData = gData.Cooling_Recovery_Booster;
                            break;
                    }
                    // A fresh SoundData is created for each row before any value is read into it,
                    // so no value from an earlier row for the same mode survives.
                    nominalData.SoundData = new SoundData();
                    zentaVio.Generic.ReadUnitValue(ref dReader, out nominalData.referenceSoundAirTemperatureDB, "RefTemp1_IN", -1);
                    int packedTemperatures;
                    // RefTemp1_OUT packs two temperatures into one integer: the first four digits
                    // give the inlet and the remaining digits give the outlet, each in hundredths.
                    // Example: 12000700 gives 1200 / 100 = 12.0 inlet and 0700 / 100 = 7.0 outlet.
                    // Values of 999 or less leave both fields unchanged.
                    zentaVio.Generic.ReadUnitValue(ref dReader, out packedTemperatures, "RefTemp1_OUT");
                    if (packedTemperatures > 999)
                    {
                        nominalData.referenceSoundCoolingWaterTemperatureIN = double.Parse(packedTemperatures.ToString().Substring(0, 4)) / 100;
                        nominalData.referenceSoundCoolingWaterTemperatureOUT = double.Parse(packedTemperatures.ToString().Substring(4)) / 100;
                    }
                    // RefTemp2_IN uses the same packing for the recovery water inlet and outlet
                    // pair.
                    zentaVio.Generic.ReadUnitValue(ref dReader, out packedTemperatures, "RefTemp2_IN");
                    if (packedTemperatures > 999)
                    {
                        nominalData.referenceSoundRecoveryWaterTemperatureIN = double.Parse(packedTemperatures.ToString().Substring(0, 4)) / 100;
                        nominalData.referenceSoundRecoveryWaterTemperatureOUT = double.Parse(packedTemperatures.ToString().Substring(4)) / 100;
                    }
                    // packedTemperatures is overwritten by each read, so the three decodings are
                    // independent. RefTemp2_OUT carries the booster water pair.
                    zentaVio.Generic.ReadUnitValue(ref dReader, out packedTemperatures, "RefTemp2_OUT");
                    if (packedTemperatures > 999)
                    {
                        nominalData.referenceSoundBoosterWaterTemperatureIN = double.Parse(packedTemperatures.ToString().Substring(0, 4)) / 100;
                        nominalData.referenceSoundBoosterWaterTemperatureOUT = double.Parse(packedTemperatures.ToString().Substring(4)) / 100;
                    }
                    // From here the steps follow the air-to-water overload: power, pressure and
                    // eight bands, then normalization, distance and the zero-pressure BoxMethod
                    // call.
                    zentaVio.Generic.ReadUnitValue(ref dReader, out nominalData.SoundData.Power, "SoundPower", 2);
                    zentaVio.Generic.ReadUnitValue(ref dReader, out nominalData.SoundData.Pressure, "SoundPressure", 2);
                    zentaVio.Generic.ReadUnitValue(ref dReader, out nominalData.SoundData.Spectrum.spectrum[0], "SoundSpectrum_63", 2);
                    zentaVio.Generic.ReadUnitValue(ref dReader, out nominalData.SoundData.Spectrum.spectrum[1], "SoundSpectrum_125", 2);
                    zentaVio.Generic.ReadUnitValue(ref dReader, out nominalData.SoundData.Spectrum.spectrum[2], "SoundSpectrum_250", 2);
                    zentaVio.Generic.ReadUnitValue(ref dReader, out nominalData.SoundData.Spectrum.spectrum[3], "SoundSpectrum_500", 2);
                    zentaVio.Generic.ReadUnitValue(ref dReader, out nominalData.SoundData.Spectrum.spectrum[4], "SoundSpectrum_1000", 2);
                    zentaVio.Generic.ReadUnitValue(ref dReader, out nominalData.SoundData.Spectrum.spectrum[5], "SoundSpectrum_2000", 2);
                    zentaVio.Generic.ReadUnitValue(ref dReader, out nominalData.SoundData.Spectrum.spectrum[6], "SoundSpectrum_4000", 2);
                    zentaVio.Generic.ReadUnitValue(ref dReader, out nominalData.SoundData.Spectrum.spectrum[7], "SoundSpectrum_8000", 2);

                    nominalData.SoundData.Spectrum.NormalizeSpectrum(nominalData.SoundData.Power);

                    nominalData.SoundData.PressureDistance = pressureDistance;

                    // The same gData.Dimensions object is passed for all seven modes.
                    if (nominalData.SoundData.Pressure == 0)
                        nominalData.SoundData.BoxMethod(gData.Dimensions);
                }
            }

            if (dReader != null) dReader.Close();
            if (closingConnection) connection.Close();
        }

        /// <summary>
        /// Water-to-water variant: it clears both lists and routes rows to Heating or Cooling by
        /// Mode, as the air-to-water overload does. It then fills the source and plant water
        /// reference temperatures before the same power, pressure and spectrum steps.
        /// </summary>
        public static void LoadSoundData(string unitCode, string unitSize, string loadPattern, int pressureDistance, ref WaterToWaterGeneralData gData, ref System.Data.SQLite.SQLiteConnection connection)
        {
            bool closingConnection = false;

            if (connection == null)
            {
                closingConnection = true;
                connection = new SQLiteConnection(zentaVio.Generic.DB_CHILLER);
                connection.Open();
            }

            gData.Cooling.SoundData.Clear();
            gData.Heating.SoundData.Clear();

            SQLiteDataReader dReader = zentaVio.Generic.FindUnit(ref connection, "SoundData", Aldenex.Configurator.ConfigHelpers.RemoveTwinSuffix(unitCode), unitSize, loadPattern);

            if (dReader != null && dReader.HasRows)
            {
                while (dReader.Read())
                {
                    WaterToWaterNominalData nominalData = gData.Cooling;
                    if (dReader["Mode"].ToString() == "heating") nominalData = gData.Heating;

                    SoundData soundData = new SoundData();
                    SoundData.SoundTypes soundType;
                    soundData.Type = Enum.TryParse<SoundData.SoundTypes>(dReader["Type"]?.ToString(), true, out soundType) ? soundType : default(SoundData.SoundTypes);

                    // Codes ending in CL (the raw unitCode) read RefTemp1_IN as an evaporating
                    // temperature; all other codes read RefTemp1_IN and RefTemp1_OUT as source
                    // water inlet and outlet. The plant water pair below is read for every code.
                    if (unitCode.EndsWith("CL"))
                        zentaVio.Generic.ReadUnitValue(ref dReader, out soundData.ReferenceEvaporatingTemperature, "RefTemp1_IN", -1);
                    else
                    {
                        zentaVio.Generic.ReadUnitValue(ref dReader, out soundData.ReferenceSourceWaterTemperatureIN, "RefTemp1_IN", -1);
                        zentaVio.Generic.ReadUnitValue(ref dReader, out soundData.ReferenceSourceWaterTemperatureOUT, "RefTemp1_OUT", -1);
                    }

                    zentaVio.Generic.ReadUnitValue(ref dReader, out soundData.ReferencePlantWaterTemperatureIN, "RefTemp2_IN", -1);
                    zentaVio.Generic.ReadUnitValue(ref dReader, out soundData.ReferencePlantWaterTemperatureOUT, "RefTemp2_OUT", -1);
                    zentaVio.Generic.ReadUnitValue(ref dReader, out soundData.Power, "SoundPower", 2);
                    zentaVio.Generic.ReadUnitValue(ref dReader, out soundData.Pressure, "SoundPressure", 2);
                    zentaVio.Generic.ReadUnitValue(ref dReader, out soundData.Spectrum.spectrum[0], "SoundSpectrum_63", 2);
                    zentaVio.Generic.ReadUnitValue(ref dReader, out soundData.Spectrum.spectrum[1], "SoundSpectrum_125", 2);
                    zentaVio.Generic.ReadUnitValue(ref dReader, out soundData.Spectrum.spectrum[2], "SoundSpectrum_250", 2);
                    zentaVio.Generic.ReadUnitValue(ref dReader, out soundData.Spectrum.spectrum[3], "SoundSpectrum_500", 2);
                    zentaVio.Generic.ReadUnitValue(ref dReader, out soundData.Spectrum.spectrum[4], "SoundSpectrum_1000", 2);
                    zentaVio.Generic.ReadUnitValue(ref dReader, out soundData.Spectrum.spectrum[5], "SoundSpectrum_2000", 2);
                    zentaVio.Generic.ReadUnitValue(ref dReader, out soundData.Spectrum.spectrum[6], "SoundSpectrum_4000", 2);
                    zentaVio.Generic.ReadUnitValue(ref dReader, out soundData.Spectrum.spectrum[7], "SoundSpectrum_8000", 2);

                    soundData.Spectrum.NormalizeSpectrum(soundData.Power);

                    soundData.PressureDistance = pressureDistance;

                    if (soundData.Pressure == 0)
                        soundData.BoxMethod(gData.Dimensions);

                    // AddUnique receives the object only after BoxMethod has run, so the stored
                    // entry is the one BoxMethod was applied to.
                    nominalData.SoundData.AddUnique(soundData);
                }
            }

            if (dReader != null) dReader.Close();
            if (closingConnection) connection.Close();
        }

        /// <summary>
        /// Sums the component weights of an air-to-water unit from the Weights table and derives
        /// transport, empty and working weights. It reads the previous gData.Weight_empty and the
        /// exchanger contents, so those need to be set before the call for the results to include
        /// them. A null connection is opened and closed here, as in the other loaders.
        /// </summary>
        public static void LoadWeights(string unitCode, string recoveryCode, string commercialCode, ref AirToWaterGeneralData gData, ref System.Data.SQLite.SQLiteConnection connection)
        {
            bool closingConnection = false;
            // Running total of matching Weight values. If it is still zero after the query, either
            // because there were no rows or because the catch below ran, the derivation block is
            // skipped.
            int complexWeight = 0;


            if (connection == null)
            {
                closingConnection = true;
                connection = new System.Data.SQLite.SQLiteConnection(zentaVio.Generic.DB_CHILLER);
                connection.Open();
            }

            #region Weight Calculation
            try
            {
                // The LIKE puts the parameter on the left and the ComCode column on the right, so
                // each table entry is a pattern tested against the commercial code. An entry with
                // % or _ wildcards can apply to many codes, and every matching row is added to the
                // total. A null commercialCode is sent as an empty string.
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT `Weight` FROM Weights WHERE `Code` = @code AND @ccode LIKE `ComCode`;", connection))
                {
                    cmd.Parameters.AddWithValue("@code", Aldenex.Configurator.ConfigHelpers.RemoveTwinSuffix(unitCode));
                    cmd.Parameters.AddWithValue("@ccode", commercialCode ?? "");
                    using (SQLiteDataReader dr = cmd.ExecuteReader())
                    {
                        if (dr.HasRows)
                        {
                            while (dr.Read())
                            {
                                // A Weight of -1 in any matching row aborts the whole sum; the
                                // exception is caught below, which zeroes the weights instead of
                                // keeping a partial total.
                                if (Convert.ToInt32(dr[0]) == -1)
                                    throw new Exception("weight not available");

                                complexWeight += Convert.ToInt32(dr[0]);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Any failure ends here, whether it is the -1 marker, a query error or a
                // conversion error. Empty and working weights become 0, complexWeight becomes 0 so
                // the block below is skipped, and Weight_transport keeps its previous value.
                complexWeight = 0;
                gData.Weight_empty = 0;
                gData.Weight_working = 0;
            }

            if (complexWeight != 0)
            {
                // Order matters: the transport weight adds the old Weight_empty before that field
                // is overwritten with the sum. Example: a sum of 1200 and an old empty weight of
                // 150 give a transport weight of 1350 and an empty weight of 1200.
                gData.Weight_transport = complexWeight + gData.Weight_empty;
                gData.Weight_empty = complexWeight;
                // Contents are rounded with Math.Round's default to-even rule. Example: 1200 +
                // 45.6 (rounds to 46) + recovery content 0 gives 1246; a content of 44.5 would
                // round to 44.
                gData.Weight_working = complexWeight + (int)Math.Round(gData.WaterExchanger.Content) + (int)Math.Round(gData.RecoveryExchanger.Content);
                // The working weight is set to 0 when recoveryCode is anything other than "°" and
                // the recovery exchanger content is 0.
                if (recoveryCode != "°" && gData.RecoveryExchanger.Content == 0) gData.Weight_working = 0;
                // The working weight is also set to 0 when the water exchanger has a non-default
                // type but zero content; a default type with zero content leaves the sum in place.
                if (gData.WaterExchanger.Content == 0 && gData.WaterExchanger.Type != default(WaterExchangerType.ExchangerType))
                    gData.Weight_working = 0;
            }

            #endregion

            // Only a connection opened by this method is closed; the command and reader were
            // already disposed by their using blocks.
            if (closingConnection) connection.Close();
        }

        /// <summary>
        /// Capsule variant of the weight derivation, using three exchangers and taking no recovery
        /// code.
        /// </summary>
        public static void LoadWeights(string unitCode, string commercialCode, ref CapsuleGeneralData gData, ref System.Data.SQLite.SQLiteConnection connection)
        {
            bool closingConnection = false;
            int complexWeight = 0;

            if (connection == null)
            {
                closingConnection = true;
                connection = new System.Data.SQLite.SQLiteConnection(zentaVio.Generic.DB_CHILLER);
                connection.Open();
            }

            #region Weight Calculation
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT `Weight` FROM Weights WHERE `Code` = @code AND @ccode LIKE `ComCode`;", connection))
                {
                    cmd.Parameters.AddWithValue("@code", Aldenex.Configurator.ConfigHelpers.RemoveTwinSuffix(unitCode));
                    cmd.Parameters.AddWithValue("@ccode", commercialCode ?? "");
                    using (SQLiteDataReader dr = cmd.ExecuteReader())
                    {
                        if (dr.HasRows)
                        {
                            while (dr.Read())
                            {
                                if (Convert.ToInt32(dr[0]) == -1)
                                    throw new Exception("weight not available");

                                complexWeight += Convert.ToInt32(dr[0]);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                complexWeight = 0;
                gData.Weight_empty = 0;
                gData.Weight_working = 0;
            }

            if (complexWeight != 0)
            {
                gData.Weight_transport = complexWeight + gData.Weight_empty;
                gData.Weight_empty = complexWeight;
                gData.Weight_working = complexWeight + (int)Math.Round(gData.CoolingExchanger.Content) + (int)Math.Round(gData.RecoveryExchanger.Content) + (int)Math.Round(gData.BoosterExchanger.Content);
                // Unlike the other overloads, a zero content in any of the three exchangers zeroes
                // the working weight, whatever the exchanger type. Example: contents 30, 20 and 0
                // give a working weight of 0, while empty and transport weights are still set.
                if (gData.CoolingExchanger.Content == 0 || gData.RecoveryExchanger.Content == 0 || gData.BoosterExchanger.Content == 0)
                    gData.Weight_working = 0;
            }

            #endregion

            if (closingConnection) connection.Close();
        }

        /// <summary>
        /// Water-to-water variant: the working weight sums the inner, outer and recovery exchanger
        /// contents.
        /// </summary>
        public static void LoadWeights(string unitCode, string recoveryCode, string commercialCode, ref WaterToWaterGeneralData gData, ref System.Data.SQLite.SQLiteConnection connection)
        {
            bool closingConnection = false;
            int complexWeight = 0;

            if (connection == null)
            {
                closingConnection = true;
                connection = new System.Data.SQLite.SQLiteConnection(zentaVio.Generic.DB_CHILLER);
                connection.Open();
            }

            #region Weight Calculation
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT `Weight` FROM Weights WHERE `Code` = @code AND @ccode LIKE `ComCode`;", connection))
                {
                    cmd.Parameters.AddWithValue("@code", Aldenex.Configurator.ConfigHelpers.RemoveTwinSuffix(unitCode));
                    cmd.Parameters.AddWithValue("@ccode", commercialCode ?? "");
                    using (SQLiteDataReader dr = cmd.ExecuteReader())
                    {
                        if (dr.HasRows)
                        {
                            while (dr.Read())
                            {
                                if (Convert.ToInt32(dr[0]) == -1)
                                    throw new Exception("weight not available");

                                complexWeight += Convert.ToInt32(dr[0]);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                complexWeight = 0;
                gData.Weight_empty = 0;
                gData.Weight_working = 0;
            }

            if (complexWeight != 0)
            {
                gData.Weight_transport = complexWeight + gData.Weight_empty;
                gData.Weight_empty = complexWeight;
                gData.Weight_working = complexWeight + (int)Math.Round(gData.InnerExchanger.Content) + (int)Math.Round(gData.OuterExchanger.Content) + (int)Math.Round(gData.RecoveryExchanger.Content);
                // The zeroing rules are checked in turn for the recovery, inner and outer
                // exchangers; any one of them can zero the working weight, and none of the later
                // checks restores it.
                if (recoveryCode != "°" && gData.RecoveryExchanger.Content == 0) gData.Weight_working = 0;
                if (gData.InnerExchanger.Content == 0 && gData.InnerExchanger.Type != default(WaterExchangerType.ExchangerType))
                    gData.Weight_working = 0;
                if (gData.OuterExchanger.Content == 0 && gData.OuterExchanger.Type != default(WaterExchangerType.ExchangerType))
                    gData.Weight_working = 0;
            }

            #endregion

            if (closingConnection) connection.Close();
        }

        /// <summary>
        /// Overrides the A, B and C dimensions of a unit with values from EuroventExceptionData
        /// rows whose CommercialCode pattern matches commercial_code, but only for a session user
        /// where IsEurovent is true. It opens and disposes its own connection instead of taking a
        /// shared one. The Dimensions to change are found by testing unitDS against sCapsule,
        /// sAWchiller and sWWchiller. Exceptions are caught and dropped, so a failure stops further
        /// overrides without telling the caller.
        /// </summary>
        public static void PerformEuroventExceptionData(string commercial_code, object unitDS)
        {
            // If IsEurovent is false, the method returns before touching the database and applies
            // no overrides.
            if (!zentaVio.MySession.Current.User.IsEurovent()) return;

            try
            {
                using (SQLiteConnection connection = new SQLiteConnection())
                {
                    connection.ConnectionString = zentaVio.Generic.DB_CHILLER;
                    connection.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(connection))
                    {
                        // As in LoadWeights, the stored column is the LIKE pattern and the code is
                        // the value tested, so one table row can cover many commercial codes.
                        cmd.CommandText = "SELECT * FROM EuroventExceptionData WHERE @ccode LIKE `CommercialCode`";
                        cmd.Parameters.AddWithValue("@ccode", commercial_code);
                        using (SQLiteDataReader dr = cmd.ExecuteReader())
                        {
                            if (dr.HasRows)
                            {
                                while (dr.Read())
                                {

                                    // Only rows whose Field is size are applied; every other row
                                    // is read and skipped.
                                    if (dr["Field"].ToString() == "size")
                                    {
                                        /* correct data according to eurovent */
                                        Dimensions dim = null;
                                        if (unitDS is sCapsule)
                                            dim = (unitDS as sCapsule).GeneralData.Dimensions;
                                        if (unitDS is sAWchiller)
                                            dim = (unitDS as sAWchiller).GeneralData.Dimensions;
                                        if (unitDS is sWWchiller)
                                            dim = (unitDS as sWWchiller).GeneralData.Dimensions;

                                        // Key picks the dimension to replace, and keys other than
                                        // A, B and C are ignored. With several rows for one key,
                                        // the last row read wins. Value goes through
                                        // Convert.ToInt32, so it has to hold something convertible
                                        // to an integer.
                                        switch (dr["Key"].ToString())
                                        {
                                            case "A":
                                                dim.A = Convert.ToInt32(dr["Value"]);
                                                break;
                                            case "B":
                                                dim.B = Convert.ToInt32(dr["Value"]);
                                                break;
                                            case "C":
                                                dim.C = Convert.ToInt32(dr["Value"]);
                                                break;
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }
            catch(Exception exc)
            {

            }
        }

    }

}
