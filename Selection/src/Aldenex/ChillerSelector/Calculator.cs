/*
 * Fills a chiller unit's data structures from the SQLite database named by Generic.DB_CHILLER and
 * builds the low-temperature operating envelopes. Each loader looks up rows for the unit code
 * (with its twin suffix removed), the size and the load pattern through Generic.FindUnit, then
 * copies columns into the ref structure with Generic.ReadUnitValue. Every loader accepts an open
 * connection to share across calls, or opens its own and closes it before returning. The
 * air-to-water performance loader reports through linkToCool whether heating or free-cooling rows
 * were found. LoadFanData then uses that flag, so the performance loader must run first.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Aldenex.Configurator;
using zentaVio;
using PageDocument;
using PageDocument.Charting;

namespace Aldenex.ChillerSelector
{
    public static partial class Calculator
    {
        /// <summary>
        /// Returns one or two envelopes. The first is always a copy of envelope split at
        /// valve.EnvelopeIndex using valve.Slicers. A second, dashed and unfilled copy, split one
        /// index lower and typed LowTemperature, is added only when outletTemperature is strictly
        /// below the first slicer. For example, with Slicers[0] = 5, an outlet of 2 gives two
        /// envelopes and an outlet of 5 gives one.
        /// </summary>
        public static Envelope[] SetLowTemperatureEnvelopes(Envelope envelope, ThermostaticValve valve, Color borderColor, string localizationTag, double outletTemperature)
        {
            var envelopes = new List<Envelope>();

            // The split below is applied to the object returned by DeepCopy, not to the envelope
            // that was passed in.
            envelopes.Add(envelope.DeepCopy());             // Main envelope
            envelopes[0].SplitFromXvalue(valve.Slicers, valve.EnvelopeIndex);

            // The comparison is strict, so an outlet temperature exactly equal to the first slicer
            // produces no low-temperature envelope.
            if (outletTemperature < valve.Slicers[0])   // Low temperature envelope
            {
                envelopes.Add(envelope.DeepCopy());
                // This copy is split at the index just below the main one, which gives the
                // low-temperature region its own outline drawn beside the main envelope.
                envelopes[1].SplitFromXvalue(valve.Slicers, valve.EnvelopeIndex - 1);
                envelopes[1].BorderColor = borderColor;
                envelopes[1].BorderWidth = 3;
                envelopes[1].BorderDashStyle = PageDocument.Charting.DashStyleType.Dash;
                envelopes[1].Type = Envelope.EnvelopeType.LowTemperature;
                envelopes[1].LocalizationTag = localizationTag;
                envelopes[1].Description = string.Empty;
                envelopes[1].Fill = false;
            }

            return envelopes.ToArray();
        }
        /// <summary>
        /// Reads the air-to-water cooling, heating, free-cooling and recovery figures from the
        /// Performances table, one row per mode. linkToCool comes out true when any heating or
        /// free-cooling row was read. An unknown mode, or no rows at all, raises an exception.
        /// </summary>
        public static void LoadPerformanceData(string unitCode, string unitSize, string loadPattern, string recoveryCode,
            out bool linkToCool, ref AirToWaterGeneralData gData, ref SQLiteConnection connection)
        {
            // This is true only when the method opened the connection itself. In that case it also
            // closes it. Because connection is passed by ref, the caller's variable then refers to
            // that closed connection.
            bool closeConnection = false;

            if (connection == null)
            {
                closeConnection = true;
                connection = new SQLiteConnection(Generic.DB_CHILLER);
                connection.Open();
            }

            // An out parameter must be assigned on every path. Starting from false means only a
            // heating or free-cooling row can turn the flag on.
            linkToCool = false;

            var dr = Generic.FindUnit(ref connection, "Performances", unitCode.RemoveTwinSuffix(), unitSize, loadPattern, null, null, null);

            if (dr != null && dr.HasRows)
            {
                while (dr.Read())
                {
                    // Each row's Mode column decides which part of gData receives the values. If
                    // two rows share a mode, the later row overwrites the earlier one.
                    switch (dr["Mode"].ToString())
                    {
                        case "cooling":
                            Generic.ReadUnitValue(ref dr, out gData.Cooling.Capacity, "Capacity");
                            Generic.ReadUnitValue(ref dr, out gData.Cooling.Power, "Power");
                            Generic.ReadUnitValue(ref dr, out gData.Cooling.Current, "Current", 3);
                            break;

                        case "heating":
                            Generic.ReadUnitValue(ref dr, out gData.Heating.Capacity, "Capacity");
                            Generic.ReadUnitValue(ref dr, out gData.Heating.Power, "Power");
                            Generic.ReadUnitValue(ref dr, out gData.Heating.Current, "Current", 3);
                            // This marks that a mode other than cooling was read. LoadFanData
                            // checks this flag before it shares the cooling fans with free
                            // cooling.
                            linkToCool = true;
                            break;

                        case "freecooling":
                            Generic.ReadUnitValue(ref dr, out gData.FreeCooling.Capacity, "Capacity");
                            Generic.ReadUnitValue(ref dr, out gData.FreeCooling.Power, "Power");
                            Generic.ReadUnitValue(ref dr, out gData.FreeCooling.Current, "Current", 3);
                            linkToCool = true;
                            break;

                        case "desuperheater":
                            // Desuperheater and total-recovery rows both write into
                            // gData.Recovery. The recovery code picks which one is kept ("D" here,
                            // "T" below), and rows of the other kind are skipped without error.
                            if (recoveryCode == "D")
                            {
                                Generic.ReadUnitValue(ref dr, out gData.Recovery.Capacity, "Capacity");
                                Generic.ReadUnitValue(ref dr, out gData.Recovery.Power, "Power");
                                Generic.ReadUnitValue(ref dr, out gData.Recovery.Current, "Current", 3);
                            }
                            break;

                        case "total_recovery":
                            if (recoveryCode == "T")
                            {
                                Generic.ReadUnitValue(ref dr, out gData.Recovery.Capacity, "Capacity");
                                Generic.ReadUnitValue(ref dr, out gData.Recovery.Power, "Power");
                                Generic.ReadUnitValue(ref dr, out gData.Recovery.Current, "Current", 3);
                            }
                            break;

                        default:
                            // Any mode string not listed above stops the load, rather than leaving
                            // that row's values unread.
                            throw new Exception("No such performance mode.");
                    }
                }
            }
            else
                throw new Exception("Load unit: no performances");

            if (dr != null) dr.Close();

            if (closeConnection)
                connection.Close();
        }
        /// <summary>
        /// Reads capsule-unit figures from Generic rows selected with the code "10". Each row's sp
        /// value, from 0 to 6, picks which combination of cooling, recovery and booster data is
        /// filled. The Value_n columns carry different quantities depending on that combination.
        /// </summary>
        public static void LoadPerformanceData(string unitCode, string unitSize, string loadPattern,
            ref CapsuleGeneralData gData, ref SQLiteConnection connection)
        {
            bool closeConnection = false;

            if (connection == null)
            {
                closeConnection = true;
                connection = new SQLiteConnection(Generic.DB_CHILLER);
                connection.Open();
            }

            var dr = Generic.FindUnit(ref connection, "Generic", unitCode.RemoveTwinSuffix(), unitSize, loadPattern, "10", null, "sp");

            if (dr != null && dr.HasRows)
            {
                while (dr.Read())
                {
                    // int.Parse throws if sp is not an integer. Integer values outside 0–6 fall
                    // through to the default case and are ignored, unlike the string-keyed
                    // overloads, which throw on an unknown mode.
                    switch (int.Parse(dr["sp"].ToString()))
                    {
                        case 0: // Cooling
                            Generic.ReadUnitValue(ref dr, out gData.Cooling.CoolingCapacity, "Value_0");
                            Generic.ReadUnitValue(ref dr, out gData.Cooling.CoolingPower, "Value_1");
                            Generic.ReadUnitValue(ref dr, out gData.Cooling.Current, "Value_2", 3);
                            break;

                        case 1: // Recovery
                            Generic.ReadUnitValue(ref dr, out gData.Recovery.RecoveryCapacity, "Value_0");
                            Generic.ReadUnitValue(ref dr, out gData.Recovery.RecoveryPower, "Value_1");
                            Generic.ReadUnitValue(ref dr, out gData.Recovery.Current, "Value_2", 3);
                            break;

                        case 2: // Booster
                            Generic.ReadUnitValue(ref dr, out gData.Booster.BoosterCapacity, "Value_0");
                            Generic.ReadUnitValue(ref dr, out gData.Booster.BoosterPower, "Value_1");
                            Generic.ReadUnitValue(ref dr, out gData.Booster.Current, "Value_2", 3);
                            break;

                        case 3: // Cooling-Booster
                            // Combined modes store cooling (or recovery) figures in Value_0 to
                            // Value_2 and booster figures in Value_3 and Value_4.
                            Generic.ReadUnitValue(ref dr, out gData.Cooling_Booster.CoolingCapacity, "Value_0");
                            Generic.ReadUnitValue(ref dr, out gData.Cooling_Booster.CoolingPower, "Value_1");
                            Generic.ReadUnitValue(ref dr, out gData.Cooling_Booster.Current, "Value_2", 3);
                            Generic.ReadUnitValue(ref dr, out gData.Cooling_Booster.BoosterCapacity, "Value_3");
                            Generic.ReadUnitValue(ref dr, out gData.Cooling_Booster.BoosterPower, "Value_4");
                            break;

                        case 4: // Recovery-Booster
                            Generic.ReadUnitValue(ref dr, out gData.Recovery_Booster.RecoveryCapacity, "Value_0");
                            Generic.ReadUnitValue(ref dr, out gData.Recovery_Booster.RecoveryPower, "Value_1");
                            Generic.ReadUnitValue(ref dr, out gData.Recovery_Booster.Current, "Value_2", 3);
                            Generic.ReadUnitValue(ref dr, out gData.Recovery_Booster.BoosterCapacity, "Value_3");
                            Generic.ReadUnitValue(ref dr, out gData.Recovery_Booster.BoosterPower, "Value_4");
                            break;

                        case 5: // Cooling-Recovery
                            // The column order here differs from the other combined modes:
                            // recovery capacity comes first in Value_0, and cooling capacity comes
                            // last in Value_3.
                            Generic.ReadUnitValue(ref dr, out gData.Cooling_Recovery.RecoveryCapacity, "Value_0");
                            Generic.ReadUnitValue(ref dr, out gData.Cooling_Recovery.RecoveryPower, "Value_1");
                            Generic.ReadUnitValue(ref dr, out gData.Cooling_Recovery.Current, "Value_2", 3);
                            Generic.ReadUnitValue(ref dr, out gData.Cooling_Recovery.CoolingCapacity, "Value_3");
                            break;

                        case 6: // Cooling-Recovery-Booster
                            // This mode uses all six columns: recovery figures in Value_0 to
                            // Value_2, booster figures in Value_3 and Value_4, and cooling
                            // capacity in Value_5.
                            Generic.ReadUnitValue(ref dr, out gData.Cooling_Recovery_Booster.RecoveryCapacity, "Value_0");
                            Generic.ReadUnitValue(ref dr, out gData.Cooling_Recovery_Booster.RecoveryPower, "Value_1");
                            Generic.ReadUnitValue(ref dr, out gData.Cooling_Recovery_Booster.Current, "Value_2", 3);
                            Generic.ReadUnitValue(ref dr, out gData.Cooling_Recovery_Booster.BoosterCapacity, "Value_3");
                            Generic.ReadUnitValue(ref dr, out gData.Cooling_Recovery_Booster.BoosterPower, "Value_4");
                            Generic.ReadUnitValue(ref dr, out gData.Cooling_Recovery_Booster.CoolingCapacity, "Value_5");
                            break;
                        default:
                            break;
                    }
                }
            }
            else
                throw new Exception("Load unit: no performances");

            if (dr != null) dr.Close();

            if (closeConnection)
                connection.Close();
        }
        /// <summary>
        /// This is the water-to-water counterpart of the air-to-water loader. It handles the same
        /// modes except free cooling and has no linkToCool output, so a heating row only fills
        /// gData.Heating.
        /// </summary>
        public static void LoadPerformanceData(string unitCode, string unitSize, string loadPattern, string recoveryCode,
            ref WaterToWaterGeneralData gData, ref SQLiteConnection connection)
        {
            bool closeConnection = false;

            if (connection == null)
            {
                closeConnection = true;
                connection = new SQLiteConnection(Generic.DB_CHILLER);
                connection.Open();
            }

            var dr = Generic.FindUnit(ref connection, "Performances", unitCode.RemoveTwinSuffix(), unitSize, loadPattern, null, null, null);

            if (dr != null && dr.HasRows)
            {
                while (dr.Read())
                {
                    switch (dr["Mode"].ToString())
                    {
                        case "cooling":
                            Generic.ReadUnitValue(ref dr, out gData.Cooling.Capacity, "Capacity");
                            Generic.ReadUnitValue(ref dr, out gData.Cooling.Power, "Power");
                            Generic.ReadUnitValue(ref dr, out gData.Cooling.Current, "Current", 3);
                            break;

                        case "heating":
                            Generic.ReadUnitValue(ref dr, out gData.Heating.Capacity, "Capacity");
                            Generic.ReadUnitValue(ref dr, out gData.Heating.Power, "Power");
                            Generic.ReadUnitValue(ref dr, out gData.Heating.Current, "Current", 3);
                            break;

                        // As in the air-to-water loader, the recovery code decides whether
                        // desuperheater or total-recovery rows fill the shared gData.Recovery.
                        case "desuperheater":
                            if (recoveryCode == "D")
                            {
                                Generic.ReadUnitValue(ref dr, out gData.Recovery.Capacity, "Capacity");
                                Generic.ReadUnitValue(ref dr, out gData.Recovery.Power, "Power");
                                Generic.ReadUnitValue(ref dr, out gData.Recovery.Current, "Current", 3);
                            }
                            break;

                        case "total_recovery":
                            if (recoveryCode == "T")
                            {
                                Generic.ReadUnitValue(ref dr, out gData.Recovery.Capacity, "Capacity");
                                Generic.ReadUnitValue(ref dr, out gData.Recovery.Power, "Power");
                                Generic.ReadUnitValue(ref dr, out gData.Recovery.Current, "Current", 3);
                            }
                            break;

                        default:
                            // Free-cooling rows are not accepted for water-to-water units and end
                            // up here, raising an exception.
                            throw new Exception("No such performance mode.");
                    }
                }
            }
            else
                throw new Exception("Load unit: no performances");

            if (dr != null) dr.Close();

            if (closeConnection)
                connection.Close();
        }

        /// <summary>
        /// Reads fan data from the Fans table into the cooling or heating air exchanger of an
        /// air-to-water unit. It then may give free cooling the cooling fans. linkToCool should be
        /// the value produced by the air-to-water LoadPerformanceData.
        /// </summary>
        public static void LoadFanData(string unitCode, string unitSize, string loadPattern, bool linkToCool,
            ref AirToWaterGeneralData gData, ref SQLiteConnection connection)
        {
            // ibuffer receives raw integer codes, which are turned into enum values only after
            // they are checked.
            int ibuffer;
            bool closeConnection = false;
            
            if (connection == null)
            {
                closeConnection = true;
                connection = new SQLiteConnection(Generic.DB_CHILLER);
                connection.Open();
            }

            var dr = Generic.FindUnit(ref connection, "Fans", unitCode.RemoveTwinSuffix(), unitSize, loadPattern, null, null, null);

            if (dr != null && dr.HasRows)
            {
                while (dr.Read())
                {
                    // A row goes to the cooling data unless its Mode is exactly "heating". Any
                    // other mode text is therefore treated as cooling.
                    var n = (AirToWaterNominalData)gData.Cooling;

                    if (dr["Mode"].ToString() == "heating") n = (AirToWaterNominalData)gData.Heating;

                    Generic.ReadUnitValue(ref dr, out ibuffer, "Driver");
                    // If the code is not a defined MotorDrivers value, the driver is left
                    // unchanged instead of holding an out-of-range value. The fan type below is
                    // checked the same way.
                    if (Enum.IsDefined(typeof(Calculator.MotorDrivers), ibuffer))
                        n.AirExchanger.Driver = (Calculator.MotorDrivers)ibuffer;

                    Generic.ReadUnitValue(ref dr, out ibuffer, "Type");
                    if (Enum.IsDefined(typeof(Calculator.AirExchangerType.FanType), ibuffer))
                        n.AirExchanger.Type = (Calculator.AirExchangerType.FanType)ibuffer;

                    Generic.ReadUnitValue(ref dr, out n.AirExchanger.Number, "Number");
                    Generic.ReadUnitValue(ref dr, out n.AirExchanger.AirFlow, "Flow");
                    Generic.ReadUnitValue(ref dr, out n.AirExchanger.Power, "Power");
                    Generic.ReadUnitValue(ref dr, out n.AirExchanger.PlatePower, "PlatePower");
                    Generic.ReadUnitValue(ref dr, out n.AirExchanger.NominalStaticPressure, "AvailablePressure", 3);
                }

                // Free cooling takes the cooling air exchanger only when all three hold:
                // free-cooling data is not empty, its own air exchanger is empty, and linkToCool
                // is set. All three sub-conditions are evaluated, because & is used rather than
                // &&.
                if (!gData.FreeCooling.IsEmpty() && gData.FreeCooling.AirExchanger.IsEmpty() & linkToCool)
                    gData.FreeCooling.AirExchanger = gData.Cooling.AirExchanger;
            }
            else
                throw new Exception("Load unit: no fans");

            if (dr != null) dr.Close();

            if (closeConnection)
                connection.Close();
        }
        /// <summary>
        /// Reads Fans rows into a single air exchanger structure. Each row overwrites the previous
        /// one, so with several rows the last row's values remain. Throws when no rows are found.
        /// </summary>
        public static void LoadFanData(string unitCode, string unitSize, string loadPattern,
            ref AirExchangerType gAir, ref SQLiteConnection connection)
        {
            int ibuffer;
            bool closeConnection = false;

            if (connection == null)
            {
                closeConnection = true;
                connection = new SQLiteConnection(Generic.DB_CHILLER);
                connection.Open();
            }

            var dr = Generic.FindUnit(ref connection, "Fans", unitCode.RemoveTwinSuffix(), unitSize, loadPattern, null, null, null);

            if (dr != null && dr.HasRows)
            {
                while (dr.Read())
                {
                    Generic.ReadUnitValue(ref dr, out ibuffer, "Driver");
                    // Enum codes that are not defined leave the current value of gAir in place.
                    if (Enum.IsDefined(typeof(Calculator.MotorDrivers), ibuffer))
                        gAir.Driver = (Calculator.MotorDrivers)ibuffer;

                    Generic.ReadUnitValue(ref dr, out ibuffer, "Type");
                    if (Enum.IsDefined(typeof(Calculator.AirExchangerType.FanType), ibuffer))
                        gAir.Type = (Calculator.AirExchangerType.FanType)ibuffer;

                    Generic.ReadUnitValue(ref dr, out gAir.Number, "Number");
                    Generic.ReadUnitValue(ref dr, out gAir.AirFlow, "Flow");
                    Generic.ReadUnitValue(ref dr, out gAir.Power, "Power");
                    Generic.ReadUnitValue(ref dr, out gAir.PlatePower, "PlatePower");
                    Generic.ReadUnitValue(ref dr, out gAir.NominalStaticPressure, "AvailablePressure", 3);
                }
            }
            else
                throw new Exception("Load unit: no fans");

            if (dr != null) dr.Close();

            if (closeConnection)
                connection.Close();
        }

        /// <summary>
        /// Builds the refrigerant line table from Generic rows selected with the code "71". Each
        /// row becomes one line holding its circuit (from sp), a From–To distance range, gas and
        /// liquid line values and the charge per meter. Unlike the loaders above, it raises no
        /// exception when nothing is found.
        /// </summary>
        public static void LoadCoolingLineData(string unitCode, string unitSize, string loadPattern,
            ref CoolingCircuitType gCircuit, ref SQLiteConnection connection)
        {
            bool closeConnection = false;

            if (connection == null)
            {
                closeConnection = true;
                connection = new SQLiteConnection(Generic.DB_CHILLER);
                connection.Open();
            }

            var dr = Generic.FindUnit(ref connection, "Generic", unitCode.RemoveTwinSuffix(), unitSize, loadPattern, "71", null, "Value_0, sp");
            var lines = new List<CoolingCircuitType.RefrigerantLine>();
            // This one variable is refilled on every row and then added to the list.
            CoolingCircuitType.RefrigerantLine line = default(CoolingCircuitType.RefrigerantLine);

            if (dr != null && dr.HasRows)
            {
                while (dr.Read())
                {
                    Generic.ReadUnitValue(ref dr, out line.Circuit, "sp");
                    Generic.ReadUnitValue(ref dr, out line.DistanceFrom, "Value_0");
                    Generic.ReadUnitValue(ref dr, out line.DistanceTo, "Value_1");
                    Generic.ReadUnitValue(ref dr, out line.GasLine, "Value_2", 2);
                    Generic.ReadUnitValue(ref dr, out line.LiquidLine, "Value_3", 2);
                    Generic.ReadUnitValue(ref dr, out line.ChargePerMeter, "Value_4", 2);
                    // The charge per meter is rounded to three decimals, so a stored 0.12345
                    // becomes 0.123.
                    line.ChargePerMeter = Math.Round(line.ChargePerMeter, 3);

                    lines.Add(line);
                }

                // RefrigerantLines is replaced only when at least one row was read. Otherwise
                // gCircuit keeps whatever lines it already had.
                if (lines.Count > 0) gCircuit.RefrigerantLines = lines.ToArray();
            }
            
            if (dr != null) dr.Close();

            if (closeConnection)
                connection.Close();
        }
        /// <summary>
        /// Fills a water exchanger from the Exchangers table, using only rows whose IsCondenser
        /// value equals exchangerMode. If several rows match, the last one wins. If none match,
        /// gExchanger stays as it was. An exception is raised only when the pattern has no rows at
        /// all.
        /// </summary>
        public static void LoadWaterExchangerData(string unitCode, string unitSize, string loadPattern, int exchangerMode,
            ref WaterExchangerType gExchanger, ref SQLiteConnection connection)
        {
            int ibuffer;
            bool closeConnection = false;

            if (connection == null)
            {
                closeConnection = true;
                connection = new SQLiteConnection(Generic.DB_CHILLER);
                connection.Open();
            }

            var dr = Generic.FindUnit(ref connection, "Exchangers", unitCode.RemoveTwinSuffix(), unitSize, loadPattern, null, null, null);

            if (dr != null && dr.HasRows)
            {
                while (dr.Read())
                {
                    Generic.ReadUnitValue(ref dr, out ibuffer, "IsCondenser");

                    // Rows for the other exchanger role are skipped entirely, so one query serves
                    // both the evaporator side and the condenser side.
                    if (ibuffer == exchangerMode)
                    {
                        Generic.ReadUnitValue(ref dr, out ibuffer, "Type");
                        if (Enum.IsDefined(typeof(WaterExchangerType.ExchangerType), ibuffer))
                            gExchanger.Type = (WaterExchangerType.ExchangerType)ibuffer;

                        Generic.ReadUnitValue(ref dr, out gExchanger.Number, "Number");

                        Generic.ReadUnitValue(ref dr, out ibuffer, "ConnectionsType");
                        if (Enum.IsDefined(typeof(WaterExchangerType.ConnectionType), ibuffer))
                            gExchanger.ConnectionsType = (WaterExchangerType.ConnectionType)ibuffer;

                        Generic.ReadUnitValue(ref dr, out gExchanger.ConnectionsIn, "ConnectionsIn");
                        Generic.ReadUnitValue(ref dr, out gExchanger.ConnectionsOut, "ConnectionsOut");
                        Generic.ReadUnitValue(ref dr, out gExchanger.Content, "Content", 2);

                        Generic.ReadUnitValue(ref dr, out gExchanger.MinimumFlow, "MinFlow", 2);
                        Generic.ReadUnitValue(ref dr, out gExchanger.MaximumFlow, "MaxFlow", 2);
                        // A stored flow limit of 0 is turned into NaN, so a missing limit cannot
                        // be mistaken for a real flow of zero.
                        if (gExchanger.MinimumFlow == 0) gExchanger.MinimumFlow = double.NaN;
                        if (gExchanger.MaximumFlow == 0) gExchanger.MaximumFlow = double.NaN;

                        Generic.ReadUnitValue(ref dr, out gExchanger.Kcoefficient, "Kcoefficient", -1);
                        Generic.ReadUnitValue(ref dr, out gExchanger.Kcoefficient2, "Kcoefficient2", -1);
                        // Only the second coefficient gets the zero-to-NaN conversion. A zero
                        // Kcoefficient stays 0.
                        if (gExchanger.Kcoefficient2 == 0) gExchanger.Kcoefficient2 = double.NaN;

                        Generic.ReadUnitValue(ref dr, out gExchanger.HydroKit.ExpansionNumber, "ExpansionNumber");
                        Generic.ReadUnitValue(ref dr, out gExchanger.HydroKit.ExpansionCapacity, "ExpansionCapacity", 2);
                        Generic.ReadUnitValue(ref dr, out gExchanger.HydroKit.TankNumber, "TankNumber");
                        Generic.ReadUnitValue(ref dr, out gExchanger.HydroKit.TankCapacity, "TankCapacity", 2);

                        // A connection stored as "0" is turned into an empty string, so it shows
                        // as absent rather than as the text "0".
                        if (gExchanger.ConnectionsIn == "0") gExchanger.ConnectionsIn = string.Empty;
                        if (gExchanger.ConnectionsOut == "0") gExchanger.ConnectionsOut = string.Empty;
                    }
                }
            }
            else
                throw new Exception("Load unit: no data for '" + loadPattern + "' pattern");

            if (dr != null) dr.Close();

            if (closeConnection)
                connection.Close();
        }

        /// <summary>
        /// Reads compressor and circuit details from the first CoolingCircuits row. It then reads
        /// per-circuit gas and oil charges from two Generic rows, selected with code "70" and
        /// sub-codes "0" and "1". No exception is raised when rows are missing; fields that are not
        /// found keep their prior values.
        /// </summary>
        public static void LoadCoolingCircuitData(string unitCode, string unitSize, string loadPattern,
            ref CoolingCircuitType gCircuit, ref SQLiteConnection connection)
        {
            int ibuffer;
            bool thereAreValues;
            bool closeConnection = false;

            if (connection == null)
            {
                closeConnection = true;
                connection = new SQLiteConnection(Generic.DB_CHILLER);
                connection.Open();
            }

            var dr = Generic.FindUnit(ref connection, "CoolingCircuits", unitCode.RemoveTwinSuffix(), unitSize, loadPattern, null, null, null);

            if (dr != null && dr.HasRows)
            {
                // Only the first returned row is used. Any further rows for the same pattern are
                // ignored.
                dr.Read();

                Generic.ReadUnitValue(ref dr, out ibuffer, "CompressorDriver");
                if (Enum.IsDefined(typeof(Calculator.MotorDrivers), ibuffer))
                    gCircuit.Driver = (Calculator.MotorDrivers)ibuffer;

                Generic.ReadUnitValue(ref dr, out ibuffer, "CompressorType");
                // Compressor type and gas type are assigned only for defined enum codes, just like
                // the driver above.
                if (Enum.IsDefined(typeof(CoolingCircuitType.CompressorTypes), ibuffer))
                    gCircuit.Compressor = (CoolingCircuitType.CompressorTypes)ibuffer;

                Generic.ReadUnitValue(ref dr, out gCircuit.CompressorNumber, "CompressorNumber");
                Generic.ReadUnitValue(ref dr, out gCircuit.OnOffMaximumPower, "OnOffMaximumPower");
                Generic.ReadUnitValue(ref dr, out gCircuit.InverterMaximumPower, "InverterMaximumPower");
                // CircuitNumber sets the size of both charge arrays below and how many Value_n
                // columns are read. When it is 0 or less, both charge loads are skipped.
                Generic.ReadUnitValue(ref dr, out gCircuit.CircuitNumber, "CircuitNumber");
                Generic.ReadUnitValue(ref dr, out gCircuit.ThermalDispersion, "CompressorEfficiency", 2);

                Generic.ReadUnitValue(ref dr, out ibuffer, "GasType");
                if (Enum.IsDefined(typeof(CoolingCircuitType.GasTypes), ibuffer))
                    gCircuit.GasType = (CoolingCircuitType.GasTypes)ibuffer;

                
                // Loading gas charge
                dr = Generic.FindUnit(ref connection, "Generic", unitCode.RemoveTwinSuffix(), unitSize, loadPattern, "70", "0", null);
               
                if (dr != null && dr.HasRows && gCircuit.CircuitNumber > 0)
                {
                    dr.Read();

                    thereAreValues = false;
                    // One entry per circuit is read from Value_0 upward. For example,
                    // CircuitNumber 2 with stored 12.5 and 0 gives [12.5, 0]. If every entry is 0
                    // (or below), the array is set to null instead, so a caller sees no gas charge
                    // data at all.
                    gCircuit.GasCharge = new double[gCircuit.CircuitNumber];

                    for (int i = 0; i < gCircuit.CircuitNumber; i++)
                    {
                        Generic.ReadUnitValue(ref dr, out gCircuit.GasCharge[i], "Value_" + i.ToString(), 2);
                        thereAreValues |= (gCircuit.GasCharge[i] > 0);
                    }

                    if (!thereAreValues)
                        gCircuit.GasCharge = null;
                }


                // Loading oil charge
                dr = Generic.FindUnit(ref connection, "Generic", unitCode.RemoveTwinSuffix(), unitSize, loadPattern, "70", "1", null);

                if (dr != null && dr.HasRows && gCircuit.CircuitNumber > 0)
                {
                    dr.Read();

                    thereAreValues = false;
                    // Oil charge follows the same rule as gas charge: one Value_n per circuit, and
                    // null when no entry is above zero.
                    gCircuit.OilCharge = new double[gCircuit.CircuitNumber];

                    for (int i = 0; i < gCircuit.CircuitNumber; i++)
                    {
                        Generic.ReadUnitValue(ref dr, out gCircuit.OilCharge[i], "Value_" + i.ToString(), 2);
                        thereAreValues |= (gCircuit.OilCharge[i] > 0);
                    }

                    if (!thereAreValues)
                        gCircuit.OilCharge = null;
                }
            }

            // Only the reader from the last lookup is still held in dr at this point, so that is
            // the one closed here.
            if (dr != null) dr.Close();

            if (closeConnection)
                connection.Close();
        }
        /// <summary>
        /// Fills the electrical data in two independent steps. First come the current ratings (FLA,
        /// LRA, MCA, MOP, SCCR) from the first Currents row for the pattern. Then come the supply
        /// characteristics from a Generic row with code "3". Either step is skipped silently when
        /// its query returns nothing.
        /// </summary>
        public static void LoadElectricData(string unitCode, string unitSize, string loadPattern,
            ref Calculator.ElectricData gElectrics, ref SQLiteConnection connection)
        {
            int ibuffer;
            bool closeConnection = false;

            if (connection == null)
            {
                closeConnection = true;
                connection = new SQLiteConnection(Generic.DB_CHILLER);
                connection.Open();
            }

            var dr = Generic.FindUnit(ref connection, "Currents", unitCode.RemoveTwinSuffix(), unitSize, loadPattern, null, null, null);

            if (dr != null && dr.HasRows)
            {
                dr.Read();

                Generic.ReadUnitValue(ref dr, out gElectrics.FLA, "FLA", 3);
                Generic.ReadUnitValue(ref dr, out gElectrics.LRA, "LRA", 3);
                Generic.ReadUnitValue(ref dr, out gElectrics.MCA, "MCA", 3);
                Generic.ReadUnitValue(ref dr, out gElectrics.MOP, "MOP", 3);
                Generic.ReadUnitValue(ref dr, out gElectrics.SCCR, "SCCR", 0);
            }

            // Load electrical supply data
            dr = Generic.FindUnit(ref connection, "Generic", unitCode.RemoveTwinSuffix(), unitSize, String.Empty, "3", null, null);

            if (dr != null && dr.HasRows)
            {
                dr.Read();

                Generic.ReadUnitValue(ref dr, out gElectrics.Volt, "Value_0");
                Generic.ReadUnitValue(ref dr, out gElectrics.Frequency, "Value_1");
                Generic.ReadUnitValue(ref dr, out gElectrics.Phases, "Value_2");

                Generic.ReadUnitValue(ref dr, out ibuffer, "Value_3");
                // Any nonzero stored value means a neutral conductor is present. Only 0 gives
                // false.
                gElectrics.WithNeutral = ibuffer != 0;

                Generic.ReadUnitValue(ref dr, out ibuffer, "Value_4");
                // The protection type is assigned only for a defined ProtectionType code.
                // Otherwise gElectrics keeps its previous protection value.
                if (Enum.IsDefined(typeof(Calculator.ElectricData.ProtectionType), ibuffer))
                    gElectrics.Protection = (Calculator.ElectricData.ProtectionType)ibuffer;
            }

            if (dr != null) dr.Close();

            if (closeConnection)
                connection.Close();
        }
    }
}
