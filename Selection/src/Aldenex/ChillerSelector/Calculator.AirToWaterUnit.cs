/*
 * Defines the data holders for an air-to-water unit and for a capsule unit, together with the
 * energy-analysis containers and the energy application enum they use. An air-to-water unit is
 * filled in one of two ways. LoadValues opens one SQLite connection and runs a fixed sequence of
 * loaders into a fresh GeneralData. LoadOldValues reads a single row from a second database and
 * derives exchanger coefficients from it. ClearData resets results, messages and energy analysis,
 * and ClearAndCopyDataButKeepingPumps moves computed results into a target unit while the target
 * keeps its own pump selections and non-clearable messages.
 */
using Aldenex.Configurator;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using static zentaVio.Generic;
using Newtonsoft.Json;
using System.Data;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.Calculator.EnergyData;
using System.Linq;

namespace Aldenex.ChillerSelector
{
    public static partial class Calculator
    {

        /// <summary>
        /// Classe usata per allocare tutti gli XX-EE del catalogo.
        /// </summary>
        public partial class EnergyData
        {
            public enum EnergyApplication
            {
                None = 0,
                Comfort_LowTemp = 2,
                Comfort_HighTemp = 4,
                Process_HighTemp = 8,
                Heating_LowTemp = 16,
                Heating_MidTemp = 32,
                /// <summary>
                /// The three CooledWater names are aliases that share the values 2, 4 and 8 with
                /// the Comfort and Process names. Calling ToString on such a value may give either
                /// name, so compare these members by value rather than by their text.
                /// </summary>
                CooledWater_low_temp = Comfort_LowTemp, CooledWater_high_temp = Comfort_HighTemp, CooledWater_medium_temp = Process_HighTemp,
            }

            /// <summary>
            /// Classe per allocare i dati presenti su file .json "..\Grids\Energy\XXX-EE.json" (_EL, _EF, _EQ, _EY).
            /// </summary>
            public partial class ExtraData
            {
                /// <summary>
                /// Resets one record to its empty state: text fields become empty strings, numeric
                /// fields become zero and both variable-flow flags become false. The three
                /// certification flags are set to true, so a cleared record counts as certified for
                /// cooling, low-temperature heating and medium-temperature heating until loaded
                /// data says otherwise.
                /// </summary>
                private void ClearData()
                {
                    FAMI = string.Empty;
                    ITEM = string.Empty;
                    BASTEM = 0;
                    PNOMIN = 0;
                    ETAS = 0;
                    LABEL = string.Empty;
                    CLASSEM = string.Empty;
                    PRATMA = 0;
                    NSMA = 0;
                    CLASSEB = string.Empty;
                    PRATBA = 0;
                    NSBA = 0;
                    PRATMC = 0;
                    NSMC = 0;
                    PRATBC = 0;
                    NSBC = 0;
                    PRATMW = 0;
                    NSMW = 0;
                    PRATBW = 0;
                    NSBW = 0;
                    MODENE = string.Empty;
                    SourceVariableFlow = false;
                    SourceFlowPattern = string.Empty;
                    PlantVariableFlow = false;
                    PlantFlowPattern = string.Empty;
                    IsCoolCertified = true;
                    IsLowHeatCertified = true;
                    IsMediumHeatCertified = true;
                }
            }
        }

        /// <summary>
        /// Classe usata per allocare i risultati di EN14825 (Global analysis of the unit on defined EVS considering technical/regulation limits)
        /// </summary>
        public class AirEnergyAnalysis
        {
            public AirEnergyAnalysis() { }
            /// <summary>
            /// Each mode keeps a list of row lists; IsEmpty below looks only at these outer lists,
            /// never at the rows inside them.
            /// </summary>
            public List<List<partLoad.AirToWaterGridRow>> Cooling = new List<List<partLoad.AirToWaterGridRow>>();
            public List<List<partLoad.AirToWaterGridRow>> Heating = new List<List<partLoad.AirToWaterGridRow>>();
            public List<List<partLoad.AirToWaterGridRow>> Polyvalent_2Pipes = new List<List<partLoad.AirToWaterGridRow>>();
            public List<List<partLoad.AirToWaterGridRow>> FreeCooling = new List<List<partLoad.AirToWaterGridRow>>();

            /// <summary>
            /// Returns true only when all four outer lists have no entries. The inner lists are not
            /// inspected, so a Cooling list holding a single empty inner list (Count 1) already
            /// makes the analysis count as non-empty.
            /// </summary>
            public bool IsEmpty()
            {
                return !(
                      0 != 0
                    || Cooling.Count() > 0
                    || Heating.Count() > 0
                    || Polyvalent_2Pipes.Count() > 0
                    || FreeCooling.Count() > 0
                    );
            }
        }

        /// <summary>
        /// Classe usata per allocare i risultati di EN14825 (Global analysis of the unit on defined EVS considering technical/regulation limits)
        /// </summary>
        public class WaterEnergyAnalysis
        {
            public WaterEnergyAnalysis() { }
            public List<List<partLoad.WaterToWaterGridRow>> Cooling = new List<List<partLoad.WaterToWaterGridRow>>();
            public List<List<partLoad.WaterToWaterGridRow>> Heating = new List<List<partLoad.WaterToWaterGridRow>>();
            public List<List<partLoad.WaterToWaterGridRow>> Polyvalent_2Pipes = new List<List<partLoad.WaterToWaterGridRow>>();

            /// <summary>
            /// Same test as the air analysis, but over three modes; this class has no free-cooling
            /// list.
            /// </summary>
            public bool IsEmpty()
            {
                return !(
                      0 != 0
                    || Cooling.Count() > 0
                    || Heating.Count() > 0
                    || Polyvalent_2Pipes.Count() > 0
                    );
            }
        }

        /// <summary>
        /// Holds one air-to-water unit: its identity codes, catalog data in GeneralData and
        /// EnergyData, computed Results, the energy analysis and messages. Data comes in through
        /// LoadValues or LoadOldValues, and a calculated instance hands its results to a cached one
        /// through ClearAndCopyDataButKeepingPumps.
        /// </summary>
        public class sAWchiller
        {
            public sAWchiller()
            {
                CommercialCode = string.Empty;
                UnitCode = string.Empty;
                UnitSize = string.Empty;
                Messages = new List<CalculationMessage>();
                rateItaly = 0;
                rateForeign = 0;
                CalculationRule = CalculationRules.none;
                // Certifications stays null until one of the load methods fills it from
                // GetUnitCertifications.
                Certifications = null;
                Results = new AirToWaterResults();
                GeneralData = new AirToWaterGeneralData();
                EnergyData = new Calculator.EnergyData();
                EnergyAnalysis = new AirEnergyAnalysis();
                Description = string.Empty;
            }

            public string CommercialCode;
            public string UnitCode;
            public string UnitSize;
            public List<CalculationMessage> Messages;
            public double rateItaly, rateForeign;
            public CalculationRules CalculationRule;
            public string[] Certifications;
            public AirToWaterResults Results;
            public AirToWaterGeneralData GeneralData;
            public Calculator.EnergyData EnergyData;
            public AirEnergyAnalysis EnergyAnalysis;
            public string Description;

            /// <summary>
            /// Resets calculation output but not input. Messages, the four energy-analysis lists,
            /// the five result sections and ElectricHeaterPower are cleared. Identity codes,
            /// GeneralData, EnergyData and other Results fields, such as the pressures and
            /// SoundPressureDistance, keep their values.
            /// </summary>
            public void ClearData()
            {
                Messages.Clear();
                EnergyAnalysis.Cooling.Clear();
                EnergyAnalysis.Heating.Clear();
                EnergyAnalysis.Polyvalent_2Pipes.Clear();
                EnergyAnalysis.FreeCooling.Clear();
                Results.Cooling.ClearData();
                Results.Heating.ClearData();
                Results.FreeCooling.ClearData();
                Results.Recovery.ClearData();
                Results.Recovery_CoolData.ClearData();
                Results.ElectricHeaterPower = 0;
            }

            public void ClearAndCopyDataButKeepingPumps(ref sAWchiller copyTo)
            {
                // The target's pump lists are deep-copied before ClearData runs, so they reflect
                // the target's state before any reset and do not share list instances with it.
                List<pumpData> CoolingPumps = ObjectExtensions.DeepCopy(copyTo.Results.Cooling.Pumps);
                List<pumpData> HeatingPumps = ObjectExtensions.DeepCopy(copyTo.Results.Heating.Pumps);
                List<pumpData> RecoveryPumps = ObjectExtensions.DeepCopy(copyTo.Results.Recovery.Pumps);
                // This clears the source instance, not copyTo: its messages, energy analysis,
                // section results and ElectricHeaterPower are reset before the copy. The fields
                // copied afterwards (pressures, height, low air temperature, sound distance,
                // description, rule) are not touched by ClearData, so they still hold the source
                // values.
                // The messages copyTo keeps are taken first: when the caller passes the cached
                // object itself, ClearData would empty them.
                var keptMessages = copyTo.Messages.Where(x => !x.Clearable).ToList();
                ClearData();
                // The target's energy analysis is emptied but not refilled here; it has to be
                // computed again for the copied results.
                copyTo.EnergyAnalysis.Cooling.Clear();
                copyTo.EnergyAnalysis.Heating.Clear();
                copyTo.EnergyAnalysis.Polyvalent_2Pipes.Clear();
                copyTo.EnergyAnalysis.FreeCooling.Clear();
                copyTo.Description = Description;
                copyTo.Messages = keptMessages; // Conserva solo i messaggi rilevanti per il layout tecnico (BTI+schema)
                copyTo.CalculationRule = CalculationRule;
                // The saved pumps are written into this instance's sections, and each
                // CopyToKeepingPumps call below then carries its section to the target. The
                // target's cooling pumps feed Cooling, FreeCooling and Recovery_CoolData, each
                // with its own deep copy so no two sections share a list. Heating and Recovery get
                // their own saved pumps.
                Results.Cooling.Pumps = ObjectExtensions.DeepCopy(CoolingPumps);
                Results.FreeCooling.Pumps = ObjectExtensions.DeepCopy(CoolingPumps);
                Results.Recovery_CoolData.Pumps = ObjectExtensions.DeepCopy(CoolingPumps);
                Results.Heating.Pumps = ObjectExtensions.DeepCopy(HeatingPumps);
                Results.Recovery.Pumps = ObjectExtensions.DeepCopy(RecoveryPumps);
                copyTo.Results.ElectricHeaterPower = Results.ElectricHeaterPower;
                copyTo.Results.FanRequestedAvailablePressure = Results.FanRequestedAvailablePressure;
                copyTo.Results.PlantPressureDrops = Results.PlantPressureDrops;
                copyTo.Results.PlantPressureDrops_Tolerance = Results.PlantPressureDrops_Tolerance;
                copyTo.Results.HeightASL = Results.HeightASL;
                copyTo.Results.LowAirTemperature = Results.LowAirTemperature;
                // The target's own dimensions are captured once and reused for the sound
                // recalculation of both the cooling and heating sections.
                Dimensions unitDimensions = copyTo.GeneralData.Dimensions;
                Results.Cooling.CopyToKeepingPumps(ref copyTo.Results.Cooling);
                copyTo.Results.SoundPressureDistance = Results.SoundPressureDistance;
                // After the cooling section is copied, every cooling sound entry of the target
                // gets the new pressure distance. BoxMethod is then rerun with the target's
                // dimensions so its values match that distance; the heating sound data is handled
                // the same way below.
                copyTo.GeneralData.Cooling.SoundData.ForEach(s =>
                {
                    s.PressureDistance = Results.SoundPressureDistance;
                    s.BoxMethod(unitDimensions);
                });
                Results.Heating.CopyToKeepingPumps(ref copyTo.Results.Heating);
                copyTo.GeneralData.Heating.SoundData.ForEach(s =>
                {
                    s.PressureDistance = Results.SoundPressureDistance;
                    s.BoxMethod(unitDimensions);
                });
                Results.FreeCooling.CopyToKeepingPumps(ref copyTo.Results.FreeCooling);
                Results.Recovery.CopyToKeepingPumps(ref copyTo.Results.Recovery);
                Results.Recovery_CoolData.CopyToKeepingPumps(ref copyTo.Results.Recovery_CoolData);
            }

            /// <summary>
            /// Loads catalog data for the unit in a fixed order on one SQLite connection, passing
            /// each string argument to the loader for its data kind. Returns true on success. On
            /// any exception it logs the message, replaces Messages with a single non-clearable
            /// DataLoading entry carrying that message, closes the connection if it is open and
            /// returns false. GeneralData is left partly filled in that case.
            /// </summary>
            public bool LoadValues(
                string performances,
                string fans,
                string exchangers,
                string recoveries,
                string recoveryCode,
                string coolingCircuits,
                string currents,
                string soundData,
                string sizeWeights,
                string securityArea)
            {
                // SQLite connection init
                SQLiteConnection db_conn = new SQLiteConnection(DB_CHILLER);

                // Cambiamento di gestione dati per ventilatori, All'interno di Performance viene passato la versione completa dell'unità
                bool FanCoilUnit = false;

                // The energy analysis is replaced on every load. EnergyData is loaded only for
                // unit codes without the "_60HZ_" marker; for other codes the existing EnergyData
                // is left as it is.
                EnergyAnalysis = new AirEnergyAnalysis();
                if (!UnitCode.Contains("_60HZ_")) {
                    EnergyData.LoadValues(CommercialCode, UnitCode.GetSubType(), UnitCode);
                }

                try
                {
                    GeneralData = new AirToWaterGeneralData();
                    db_conn.Open();
                    // LoadPerformanceData must run first because it sets FanCoilUnit, which
                    // LoadFanData needs. Since GeneralData was just replaced, the free-cooling
                    // data checked below can only have been filled by these two loaders.
                    LoadPerformanceData(UnitCode, UnitSize, performances, recoveryCode, out FanCoilUnit, ref GeneralData, ref db_conn);
                    LoadFanData(UnitCode, UnitSize, fans, FanCoilUnit, ref GeneralData, ref db_conn);
                    // Units whose code, with the twin suffix removed, ends in "_EL" load
                    // cooling-line data in place of water exchangers. Every other unit loads the
                    // water exchanger and, when free-cooling data is present, the free-cooling
                    // exchanger. LoadCoolingCircuitData then runs for all units.
                    if (ConfigHelpers.RemoveTwinSuffix(UnitCode).EndsWith("_EL"))
                    {
                        LoadCoolingLineData(UnitCode, UnitSize, coolingCircuits, ref GeneralData.CoolingCircuit, ref db_conn);
                    }
                    else
                    {
                        if (!GeneralData.FreeCooling.IsEmpty()) LoadWaterExchangerData(UnitCode, UnitSize, exchangers, (int)SectionType.FreeCooling, ref GeneralData.FreeCoolingExchanger, ref db_conn);
                        LoadWaterExchangerData(UnitCode, UnitSize, exchangers, (int)SectionType.Water, ref GeneralData.WaterExchanger, ref db_conn);
                    }
                    // Recovery exchanger data is loaded only when a recoveries argument is given.
                    // When it is null or empty, RecoveryExchanger keeps whatever the new
                    // GeneralData holds.
                    if (!string.IsNullOrEmpty(recoveries)) LoadWaterExchangerData(UnitCode, UnitSize, recoveries, (int)SectionType.Recovery, ref GeneralData.RecoveryExchanger, ref db_conn);
                    LoadCoolingCircuitData(UnitCode, UnitSize, coolingCircuits, ref GeneralData.CoolingCircuit, ref db_conn);
                    LoadElectricData(UnitCode, UnitSize, currents, ref GeneralData.Electrics, ref db_conn);
                    LoadDimensionData(UnitCode, UnitSize, sizeWeights, ref GeneralData, ref db_conn);
                    LoadWeights(UnitCode, recoveryCode, CommercialCode, ref GeneralData, ref db_conn);
                    LoadSecurityData(UnitCode, UnitSize, securityArea, ref GeneralData.SecurityArea, ref db_conn);
                    // Sound data is computed at the current Results.SoundPressureDistance, which
                    // neither this method nor ClearData resets.
                    LoadSoundData(UnitCode, UnitSize, soundData, Results.SoundPressureDistance, ref GeneralData, ref db_conn);
                    db_conn.Close();
                    // These two steps run after the connection is closed but still inside the try,
                    // so a failure here is reported like a loading failure. The State check in the
                    // handler then skips the second Close.
                    Certifications = GetUnitCertifications(UnitCode);
                    PerformEuroventExceptionData(CommercialCode, this);
                    return true;
                }
                catch (Exception Err)
                {
                    Magellano.Logger.WriteLine("AW LoadValues: " + Err.Message, true);
                    Messages = new List<CalculationMessage>() { new CalculationMessage() { message = eCalcMessages.DataLoading, Clearable = false, AdditionalInfo = new string[] { Err.Message } } };
                    if (db_conn.State == ConnectionState.Open) db_conn.Close();
                }
                return false;
            }

            /// <summary>
            /// Reads one unit row from the older database and converts it into GeneralData. DTset
            /// and Twm default to four entries, used by position: 0 for cooling, 1 for free
            /// cooling, 2 for heating and 3 for recovery. Each exchanger coefficient comes from
            /// CalcKcoeff using a capacity, the DT and mean temperature at its position, and the
            /// nominal pressure drop read into dp. For example, the cooling coefficient uses the
            /// RefPFrig capacity, DT 5, 9.5 and RefDPnom. Returns false on any exception, without
            /// adding a message.
            /// </summary>
            public bool LoadOldValues(string unitCode, string unitVersion, string recuperatorCode, double[] DTset = null, double[] Twm = null)
            {
                SQLiteConnection db_conn = new SQLiteConnection(DB_OLDCHILLER);
                DTset = DTset ?? new double[] { 5, 5, 5, 5 };
                Twm = Twm ?? new double[] { 9.5, 9.5, 42.5, 42.5 };

                // EnergyData is loaded before the try, so an exception here propagates to the
                // caller instead of producing false.
                EnergyData.LoadValues(CommercialCode, UnitCode.GetSubType(), unitCode);

                try {
                    db_conn.Open();
                    SQLiteDataReader reader = FindUnit(ref db_conn, "Data", unitCode, UnitSize, unitVersion, string.Empty, string.Empty);
                    reader.Read();
                    GeneralData = new AirToWaterGeneralData();
                    ReadUnitValue(ref reader, out GeneralData.Cooling.Capacity, "RefPFrig");
                    ReadUnitValue(ref reader, out GeneralData.Cooling.Power, "RefPAss");
                    ReadUnitValue(ref reader, out GeneralData.Cooling.Current, "RefCurr", -1);
                    ReadUnitValue(ref reader, out GeneralData.Cooling.ESEER, "RefEseer", -1);
                    // dp is reused: each read overwrites it just before the coefficient that needs
                    // it.
                    double dp;
                    ReadUnitValue(ref reader, out dp, "RefDPnom", -1);
                    GeneralData.WaterExchanger.Kcoefficient = CalcKcoeff(GeneralData.Cooling.Capacity, DTset[0], Twm[0], dp);
                    ReadUnitValue(ref reader, out GeneralData.Heating.Capacity, "RisPTerm");
                    ReadUnitValue(ref reader, out GeneralData.Heating.Power, "RisPAss");
                    ReadUnitValue(ref reader, out GeneralData.Heating.Current, "RisCurr", -1);
                    ReadUnitValue(ref reader, out dp, "RisDPnom", -1);
                    GeneralData.WaterExchanger.Kcoefficient2 = CalcKcoeff(GeneralData.Heating.Capacity, DTset[2], Twm[2], dp);
                    ReadUnitValue(ref reader, out GeneralData.FreeCooling.Capacity, "RecTotPTerm");
                    ReadUnitValue(ref reader, out GeneralData.FreeCooling.Power, "RecTotPAss");
                    ReadUnitValue(ref reader, out dp, "RecTotDPnom", -1);
                    GeneralData.FreeCoolingExchanger.Kcoefficient = CalcKcoeff(GeneralData.Cooling.Capacity, DTset[1], Twm[1], dp);
                    ReadUnitValue(ref reader, out GeneralData.WaterExchanger.MinimumFlow, "Qmin", -1);
                    ReadUnitValue(ref reader, out GeneralData.WaterExchanger.MaximumFlow, "Qmax", -1);
                    // A stored flow limit of 0 is turned into NaN. Every ordered comparison
                    // against NaN is false, so a check such as flow < MinimumFlow never triggers
                    // for that limit.
                    if (GeneralData.WaterExchanger.MinimumFlow == 0) GeneralData.WaterExchanger.MinimumFlow = double.NaN;
                    if (GeneralData.WaterExchanger.MaximumFlow == 0) GeneralData.WaterExchanger.MaximumFlow = double.NaN;
                    // The recovery code picks the columns. "T" reads the RecTot columns, including
                    // absorbed power, which are the same columns read for FreeCooling above. "D"
                    // reads the RecDes columns without power. Any other code leaves the recovery
                    // data at its defaults.
                    if (recuperatorCode == "T")
                    {
                        ReadUnitValue(ref reader, out GeneralData.Recovery.Capacity, "RecTotPTerm");
                        ReadUnitValue(ref reader, out GeneralData.Recovery.Power, "RecTotPAss");
                        ReadUnitValue(ref reader, out dp, "RecTotDPnom", -1);
                        GeneralData.RecoveryExchanger.Kcoefficient = CalcKcoeff(GeneralData.Recovery.Capacity, DTset[3], Twm[3], dp);
                        ReadUnitValue(ref reader, out GeneralData.RecoveryExchanger.MinimumFlow, "RecTotQmin", -1);
                        ReadUnitValue(ref reader, out GeneralData.RecoveryExchanger.MaximumFlow, "RecTotQmax", -1);
                        if (GeneralData.RecoveryExchanger.MinimumFlow == 0) GeneralData.RecoveryExchanger.MinimumFlow = double.NaN;
                        if (GeneralData.RecoveryExchanger.MaximumFlow == 0) GeneralData.RecoveryExchanger.MaximumFlow = double.NaN;
                    }
                    if (recuperatorCode == "D")
                    {
                        ReadUnitValue(ref reader, out GeneralData.Recovery.Capacity, "RecDesPTerm");
                        ReadUnitValue(ref reader, out dp, "RecDesDPnom", -1);
                        GeneralData.RecoveryExchanger.Kcoefficient = CalcKcoeff(GeneralData.Recovery.Capacity, DTset[3], Twm[3], dp);
                        ReadUnitValue(ref reader, out GeneralData.RecoveryExchanger.MinimumFlow, "RecDesQmin", -1);
                        ReadUnitValue(ref reader, out GeneralData.RecoveryExchanger.MaximumFlow, "RecDesQmax", -1);
                        if (GeneralData.RecoveryExchanger.MinimumFlow == 0) GeneralData.RecoveryExchanger.MinimumFlow = double.NaN;
                        if (GeneralData.RecoveryExchanger.MaximumFlow == 0) GeneralData.RecoveryExchanger.MaximumFlow = double.NaN;
                    }
                    reader.Close();
                    SynthBox.ConvertGeneralData(UnitCode, unitCode, CommercialCode, GeneralData);
                    // Ri-Calcolo valori dBA (perchè la pressione sonora è stata variata)
                    if (GeneralData.Cooling.SoundData.Count() > 0)
                    {
                        // Only the nominal sound entry is recalculated, using the current
                        // Results.SoundPressureDistance and the unit dimensions; other sound
                        // entries keep the values they already had.
                        GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.Nominal).PressureDistance = Results.SoundPressureDistance;
                        GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.Nominal).BoxMethod(GeneralData.Dimensions);
                    }
                    // Ri-Calcolo valori dBA (perchè la pressione sonora è stata variata)
                    if (GeneralData.Heating.SoundData.Count() > 0)
                    {
                        GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.Nominal).PressureDistance = Results.SoundPressureDistance;
                        GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.Nominal).BoxMethod(GeneralData.Dimensions);
                    }

                    db_conn.Close();
                    Certifications = GetUnitCertifications(UnitCode);
                    PerformEuroventExceptionData(CommercialCode, this);
                    return true;
                } catch {
                    return false;
                } finally { db_conn.Close(); } 
            }
        }

        public partial class sCapsule
        {
            /// <summary>
            /// Uses the same defaults as the air-to-water unit, with capsule-specific Results and
            /// GeneralData types and the same AirEnergyAnalysis.
            /// </summary>
            public sCapsule()
            {
                CommercialCode = string.Empty;
                UnitCode = string.Empty;
                UnitSize = string.Empty;
                Messages = new List<CalculationMessage>();
                rateItaly = 0;
                rateForeign = 0;
                CalculationRule = CalculationRules.none;
                Certifications = null;
                Results = new CapsuleResults();
                GeneralData = new CapsuleGeneralData();
                EnergyData = new Calculator.EnergyData();
                EnergyAnalysis = new AirEnergyAnalysis();
                Description = string.Empty;
            }

            public string CommercialCode;
            public string UnitCode;
            public string UnitSize;
            public List<CalculationMessage> Messages;
            public double rateItaly, rateForeign;
            public CalculationRules CalculationRule;
            public string[] Certifications;
            public CapsuleResults Results;
            public CapsuleGeneralData GeneralData;
            public Calculator.EnergyData EnergyData;
            public AirEnergyAnalysis EnergyAnalysis;
            public string Description;

            /// <summary>
            /// Clears messages and every section of every working mode in Results: thirteen calls
            /// across the seven mode combinations. Unlike the air-to-water ClearData, it leaves
            /// EnergyAnalysis untouched.
            /// </summary>
            public void ClearData()
            {
                Messages.Clear();
                Results.WorkingModes.CoolingOnly.Cooling.ClearData();
                Results.WorkingModes.RecoveryOnly.Recovery.ClearData();
                Results.WorkingModes.BoosterOnly.Recovery.ClearData();
                Results.WorkingModes.BoosterOnly.Booster.ClearData();
                Results.WorkingModes.CoolingAndRecovery.Cooling.ClearData();
                Results.WorkingModes.CoolingAndRecovery.Recovery.ClearData();
                Results.WorkingModes.CoolingAndBooster.Cooling.ClearData();
                Results.WorkingModes.CoolingAndBooster.Booster.ClearData();
                Results.WorkingModes.RecoveryAndBooster.Recovery.ClearData();
                Results.WorkingModes.RecoveryAndBooster.Booster.ClearData();
                Results.WorkingModes.CoolingAndRecoveryAndBooster.Cooling.ClearData();
                Results.WorkingModes.CoolingAndRecoveryAndBooster.Recovery.ClearData();
                Results.WorkingModes.CoolingAndRecoveryAndBooster.Booster.ClearData();
            }
        }
    }
}
