/*
 * Holds the result, nominal and general data containers that the chiller selection Calculator
 * fills and reads, plus an energy-class data loader. Result classes pair a constructor that builds
 * every nested object and list with a ClearData that resets only computed values, so one instance
 * can be reused between calculations while requested capacity, tolerances and nominal figures
 * persist. Capsule results keep one set of circuit results per operating mode, and each mode gets
 * its efficiency ratio by dividing summed capacities by the mode's total absorbed power. The
 * air-to-water and water-to-water nominal data classes move legacy sound reference temperatures
 * from old JSON into their SoundData entries after deserialization, and the general data classes
 * report IsEmpty only when every nested part is empty and every weight is zero.
 * EnergyData.LoadValues clears its fields, then fills them from the energy table or, when that
 * fails, from the main and extras loaders.
 */
using Aldenex.RalvaNo;
using Aldenex.Configurator;
using UnitsConversion;
using Aldenex.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Aldenex.ChillerSelector
{
    public static partial class Calculator
    {
        public partial class WaterToWaterResults
        {
            /// <summary>
            /// Results for one water-to-water calculation with an outer and an inner exchanger,
            /// each with its own pump list. Computed values live in plain public fields; ClearData
            /// resets them between runs, while the request fields and the envelope and part-load
            /// lists are set up only by the constructor.
            /// </summary>
            public class Data
            {
                public bool ToDo; // true se prevedo calcolo parziale

                public bool Status;			//true for floiwmeter on unit
                public int Capacity;
                public int Capacity_no_glycol;
                /// <summary>
                /// Along with Capacity_Asked_Tolerance and Capacity_Status, this is initialised
                /// only in the constructor; ClearData leaves it untouched, so a requested capacity
                /// survives repeated recalculations on the same instance.
                /// </summary>
                public int Capacity_Asked;
                public int Capacity_Asked_Tolerance;
                public AttributeResult Capacity_Status;
                public int Power;
                public int Power_no_glycol;
                public int Power_no_pumps;
                public double Current;

                public WaterExchangerResultsData OuterExchanger;
                public WaterExchangerResultsData InnerExchanger;

                /// <summary>
                /// Neither Envelopes nor PartLoadData is emptied by ClearData; only a new Data or
                /// direct clearing by the caller resets them.
                /// </summary>
                public List<Envelope> Envelopes;

                public List<partLoad.WaterToWaterGridRow> PartLoadData;
                public List<pumpData> OuterPumps;
                public List<pumpData> InnerPumps;

                /// <summary>
                /// Each message is a pair of resource manager and lookup key rather than final
                /// text; ClearData empties the list, so after a reset it holds only messages added
                /// since.
                /// </summary>
                public List<Tuple<zentaVio.Generic.ResourceManagers, string>> Messages;

                /// <summary>
                /// Restituisce il valore di EER di questi dati.
                /// </summary>
                public double COP()
                {
                    // Returns 0 instead of dividing when either capacity or power is zero, so an
                    // uncalculated result gives 0. For example, Capacity 30000 and Power 7500 give
                    // 4.0, while Capacity 30000 and Power 0 give 0.
                    if(Capacity != 0 && Power != 0) return (double)Capacity / (double)Power;
                    return 0;
                }
                /// <summary>
                /// Creates every nested object and list before anything reads them, so no reference
                /// field of a new Data is null.
                /// </summary>
                public Data()
                {
                    ToDo = false;
                    Capacity_Asked = 0;
                    Capacity_Asked_Tolerance = 0;
                    Capacity_Status = AttributeResult.Default;
                    OuterExchanger = new WaterExchangerResultsData();
                    InnerExchanger = new WaterExchangerResultsData();

                    Envelopes = new List<Envelope>();
                    PartLoadData = new List<partLoad.WaterToWaterGridRow>();
                    OuterPumps = new List<pumpData>();
                    InnerPumps = new List<pumpData>();
                    Messages = new List<Tuple<zentaVio.Generic.ResourceManagers, string>>();

                    // ClearData has to run after the exchangers and the pump and message lists
                    // exist, because it calls ClearData and Clear on them; called any earlier it
                    // would throw NullReferenceException.
                    ClearData();
                }
                public void ClearData()
                {
                    Status = false;
                    Capacity = 0;
                    Capacity_no_glycol = 0;
                    Power = 0;
                    Power_no_glycol = 0;
                    Power_no_pumps = 0;
                    Current = 0;

                    OuterExchanger.ClearData();
                    OuterPumps.Clear();
                    InnerExchanger.ClearData();
                    InnerPumps.Clear();

                    Messages.Clear();
                }
                /// <summary>
                /// Vengono copiati i dati dell'oggetto attuale tranne le pompe. Copia in copyTo e non restituisce niente per problemi di Deep Copy (molto probabilmente devo convertire le
                /// virgole nei punti).
                /// </summary>
                /// <param name="copyTo"></param>
                public void CopyToKeepingPumps(ref WaterToWaterResults.Data copyTo)
                {
                    // The caller's current pump lists are saved first because the next line
                    // replaces copyTo with a new object; a null copyTo throws here before any copy
                    // is made.
                    List<pumpData> tempPumps1 = copyTo.OuterPumps;
                    List<pumpData> tempPumps2 = copyTo.InnerPumps;
                    // Because copyTo is passed by ref, the caller's variable now points to the new
                    // copy of this instance, not to the object it held before.
                    copyTo = this.DeepCopy<WaterToWaterResults.Data>();
                    // Putting the saved list references back means the result carries the caller's
                    // own pump list instances, not the ones produced for the copy.
                    copyTo.OuterPumps = tempPumps1;
                    copyTo.InnerPumps = tempPumps2;
                }
            }
        }
        /// <summary>
        /// Results for a capsule unit: one working-mode bundle plus plant-side values shared by all
        /// modes, such as plant pressure drops and their tolerance, height above sea level and low
        /// air temperature, all zero until set.
        /// </summary>
        public class CapsuleResults
        {
            public CapsuleResults.OperatingData WorkingModes;
            public double PlantPressureDrops;
            /// <summary>
            /// The pressure drop is a double while its tolerance is an int, matching the int
            /// tolerance used for capacity in the result classes.
            /// </summary>
            public int PlantPressureDrops_Tolerance;
            public double HeightASL;
            public double LowAirTemperature;

            public CapsuleResults()
            {
                WorkingModes = new CapsuleResults.OperatingData();
                PlantPressureDrops = 0;
                PlantPressureDrops_Tolerance = 0;
                HeightASL = 0;
                LowAirTemperature = 0;
            }
            /// <summary>
            /// Looks only at the pump list of the cooling-only mode; pumps stored under any other
            /// working mode do not affect the answer. Returns true when that list holds one or more
            /// entries.
            /// </summary>
            public bool hasPumps()
            {
                return WorkingModes.CoolingOnly.Cooling.Pumps.Count != 0;
            }

            /// <summary>
            /// One result object per combination of cooling, recovery and booster, seven in all;
            /// the constructor creates each, so every mode is non-null even when it is never
            /// calculated.
            /// </summary>
            public class OperatingData
            {
                public CapsuleResults.OperatingData.Cooling_Data CoolingOnly;
                public CapsuleResults.OperatingData.Recovery_Data RecoveryOnly;
                public CapsuleResults.OperatingData.Booster_Data BoosterOnly;
                public CapsuleResults.OperatingData.CoolingAndRecovery_Data CoolingAndRecovery;
                public CapsuleResults.OperatingData.CoolingAndBooster_Data CoolingAndBooster;
                public CapsuleResults.OperatingData.RecoveryAndBooster_Data RecoveryAndBooster;
                public CapsuleResults.OperatingData.CoolingAndRecoveryAndBooster_Data CoolingAndRecoveryAndBooster;

                public OperatingData()
                {
                    CoolingOnly = new CapsuleResults.OperatingData.Cooling_Data();
                    RecoveryOnly = new CapsuleResults.OperatingData.Recovery_Data();
                    BoosterOnly = new CapsuleResults.OperatingData.Booster_Data();
                    CoolingAndRecovery = new CapsuleResults.OperatingData.CoolingAndRecovery_Data();
                    CoolingAndBooster = new CapsuleResults.OperatingData.CoolingAndBooster_Data();
                    RecoveryAndBooster = new CapsuleResults.OperatingData.RecoveryAndBooster_Data();
                    CoolingAndRecoveryAndBooster = new CapsuleResults.OperatingData.CoolingAndRecoveryAndBooster_Data();
                }
                /// <summary>
                /// Each mode class keeps its circuit results together with a total absorbed power
                /// and total current for the whole mode, separate from the power stored inside the
                /// circuit results themselves.
                /// </summary>
                public class Cooling_Data // Modalità di solo Cooling
                {
                    public AirToWaterResults.Data Cooling;
                    public int TotalAbsorbedPower;
                    public double TotalCurrent;

                    /// <summary>
                    /// Ritorna il valore di Cooling ESEER = Cooling capacity / ass. el. power.
                    /// </summary>
                    public double EER()
                    {
                        // Divides the cooling circuit capacity by the mode's total absorbed power,
                        // not by the circuit's own Power. Both ints are cast to double first, so
                        // 45000 / 15000 gives 3.0, and a zero total power gives infinity, or NaN
                        // when capacity is also zero, rather than an exception.
                        return (double)Cooling.Capacity / (double)TotalAbsorbedPower;
                    }

                    public Cooling_Data()
                    {
                        Cooling = new AirToWaterResults.Data();
                        TotalAbsorbedPower = 0;
                        TotalCurrent = 0;
                    }
                }
                public class Recovery_Data // Modalità di solo Recovery
                {
                    public AirToWaterResults.Data Recovery;
                    public int TotalAbsorbedPower;
                    public double TotalCurrent;

                    /// <summary>
                    /// Ritorna il valore di Recovery Heating = Recovery capacity / ass. el. power.
                    /// </summary>
                    public double COP()
                    {
                        // Same division as the cooling ratio but with the recovery circuit
                        // capacity as numerator, for example 52000 / 13000 giving 4.0.
                        return (double)Recovery.Capacity / (double)TotalAbsorbedPower;
                    }

                    public Recovery_Data()
                    {
                        Recovery = new AirToWaterResults.Data();
                        TotalAbsorbedPower = 0;
                        TotalCurrent = 0;
                    }
                }
                public class Booster_Data // Modalità di solo Booster
                {
                    public AirToWaterResults.Data Recovery; // Non c'è potenza su questo circuito
                    public WaterToWaterResults.Data Booster;
                    public int TotalAbsorbedPower;
                    public double TotalCurrent;

                    /// <summary>
                    /// Ritorna il valore di Cooling ESEER = Cooling capacity / ass. el. power.
                    /// </summary>
                    public double COP()
                    {
                        // Only the booster capacity is the numerator; the Recovery results held
                        // alongside add nothing here. With Booster.Capacity 60000 and
                        // TotalAbsorbedPower 20000 the result is 3.0.
                        return (double)Booster.Capacity / (double)TotalAbsorbedPower;
                    }

                    public Booster_Data()
                    {
                        Recovery = new AirToWaterResults.Data();
                        Booster = new WaterToWaterResults.Data();
                        TotalAbsorbedPower = 0;
                        TotalCurrent = 0;
                    }
                }
                public class CoolingAndRecovery_Data // Modalità Cooling + Recovery
                {
                    public AirToWaterResults.Data Cooling;
                    public AirToWaterResults.Data Recovery;
                    public int TotalAbsorbedPower;
                    public double TotalCurrent;

                    /// <summary>
                    /// Ritorna il valore di TER = Recovery capacity / ass. el. power.
                    /// </summary>
                    public double TER()
                    {
                        // Adds both capacities before dividing by the single total power: Cooling
                        // 40000 and Recovery 50000 over 18000 give 90000 / 18000 = 5.0. The int
                        // sum is taken before the cast to double.
                        return (double)(Cooling.Capacity + Recovery.Capacity) / (double)TotalAbsorbedPower;
                    }

                    public CoolingAndRecovery_Data()
                    {
                        Cooling = new AirToWaterResults.Data();
                        Recovery = new AirToWaterResults.Data();
                        TotalAbsorbedPower = 0;
                        TotalCurrent = 0;
                    }
                }
                public class CoolingAndBooster_Data // Modalità Cooling + Booster
                {
                    public AirToWaterResults.Data Cooling;
                    public WaterToWaterResults.Data Booster;
                    public int TotalAbsorbedPower;
                    public double TotalCurrent;

                    /// <summary>
                    /// Ritorna il valore di TER = Recovery capacity / ass. el. power.
                    /// </summary>
                    public double TER()
                    {
                        // Same summed ratio as the other combined modes, here cooling plus booster
                        // capacity over total absorbed power, for example (40000 + 20000) / 15000
                        // = 4.0.
                        return (double)(Cooling.Capacity + Booster.Capacity) / (double)TotalAbsorbedPower;
                    }

                    public CoolingAndBooster_Data()
                    {
                        Cooling = new AirToWaterResults.Data();
                        Booster = new WaterToWaterResults.Data();
                        TotalAbsorbedPower = 0;
                        TotalCurrent = 0;
                    }
                }
                public class RecoveryAndBooster_Data // Modalità Recovery + Booster
                {
                    public AirToWaterResults.Data Recovery;
                    public WaterToWaterResults.Data Booster;
                    public int TotalAbsorbedPower;
                    public double TotalCurrent;

                    /// <summary>
                    /// Ritorna il valore di TER = Recovery capacity / ass. el. power.
                    /// </summary>
                    public double TER()
                    {
                        // Recovery plus booster capacity over total absorbed power, for example
                        // (50000 + 30000) / 20000 = 4.0.
                        return (double)(Recovery.Capacity + Booster.Capacity) / (double)TotalAbsorbedPower;
                    }

                    public RecoveryAndBooster_Data()
                    {
                        Recovery = new AirToWaterResults.Data();
                        Booster = new WaterToWaterResults.Data();
                        TotalAbsorbedPower = 0;
                        TotalCurrent = 0;
                    }
                }
                public class CoolingAndRecoveryAndBooster_Data // Modalità Cooling + Recovery
                {
                    public AirToWaterResults.Data Cooling;
                    public AirToWaterResults.Data Recovery;
                    public WaterToWaterResults.Data Booster;
                    public int TotalAbsorbedPower;
                    public double TotalCurrent;

                    /// <summary>
                    /// Ritorna il valore di TER = Recovery capacity / ass. el. power.
                    /// </summary>
                    public double TER()
                    {
                        // All three circuit capacities are summed before the division, so 40000,
                        // 50000 and 30000 over 24000 give a ratio of 5.0.
                        return (double)(Cooling.Capacity + Recovery.Capacity + Booster.Capacity) / (double)TotalAbsorbedPower;
                    }

                    public CoolingAndRecoveryAndBooster_Data()
                    {
                        Cooling = new AirToWaterResults.Data();
                        Recovery = new AirToWaterResults.Data();
                        Booster = new WaterToWaterResults.Data();
                        TotalAbsorbedPower = 0;
                        TotalCurrent = 0;
                    }
                }
            }
        }
        /// <summary>
        /// Results of a water station for cooling and free cooling, each with dry-cooler and plant
        /// sides, plus two pump kit lists kept outside the per-mode data.
        /// </summary>
        public class WaterStationResults
        {
            public WaterStationResults.Data Cooling;
            public WaterStationResults.Data FreeCooling;
            /// <summary>
            /// The pump kits belong to the station, not to a mode, so Data.ClearData never empties
            /// them.
            /// </summary>
            public List<pumpData> Plant_PumpKit;
            public List<pumpData> DryCooler_PumpKit;

            public WaterStationResults()
            {
                Cooling = new WaterStationResults.Data();
                FreeCooling = new WaterStationResults.Data();
                Plant_PumpKit = new List<pumpData>();
                DryCooler_PumpKit = new List<pumpData>();
            }

            /// <summary>
            /// Per-mode station figures. ClearData resets capacity, power, current and the pressure
            /// values on both sides; NominalCapacity is set only by the constructor and survives
            /// clearing.
            /// </summary>
            public class Data
            {
                public int Capacity;
                public int NominalCapacity;
                public int Power;
                public double Current;

                public WaterStationResults.Data.waterSide DryCooler;
                public WaterStationResults.Data.waterSide Plant;

                /// <summary>
                /// Ritorna il valore di EER di Cooling = Capacity / (Comp.Pow. + Pumps.Power).
                /// </summary>
                public double COP()
                {
                    // Plain division of the int fields cast to double: Capacity 20000 over Power
                    // 5000 gives 4.0.
                    return (double)Capacity / (double)Power;
                }

                public Data()
                {
                    NominalCapacity = 0;
                    DryCooler = new WaterStationResults.Data.waterSide();
                    Plant = new WaterStationResults.Data.waterSide();

                    // Runs after DryCooler and Plant are created, since ClearData calls ClearData
                    // on both.
                    ClearData();
                }
                public void ClearData()
                {
                    Capacity = 0;
                    Power = 0;
                    Current = 0;

                    DryCooler.ClearData();
                    Plant.ClearData();
                }

                /// <summary>
                /// State of one water circuit: temperatures, thermal step, flows, glycol and
                /// pressures. Only the pressure values are treated as computed output; ClearData
                /// resets them and nothing else.
                /// </summary>
                public class waterSide
                {
                    public double OutletTemperature;
                    public double InletTemperature;
                    public double ThermalStep;
                    public int Flow;
                    public int Flow_nogly;
                    public int NominalFlow;
                    public int Glycol;
                    public glycolData.GlycolType GlycolType;
                    public double PressureDrops;
                    public double PressureDrops_nogly;
                    public double NominalPressureDrops;
                    public double EffectivePressure;

                    public waterSide()
                    {
                        // ClearData resets the pressure drops and effective pressure, then the
                        // remaining fields get their defaults: no glycol, ethylene type, zero
                        // temperatures and flows. NominalPressureDrops is set here only, not in
                        // ClearData.
                        ClearData();
                        Glycol = 0;
                        GlycolType = glycolData.GlycolType.Ethylene;
                        InletTemperature = 0d;
                        OutletTemperature = 0d;
                        ThermalStep = 0d;
                        Flow = 0;
                        Flow_nogly = 0;
                        NominalFlow = 0;
                        NominalPressureDrops = 0d;
                    }
                    /// <summary>
                    /// Flows, temperatures, glycol settings and NominalPressureDrops are kept, so a
                    /// cleared side still carries the inputs of the last setup.
                    /// </summary>
                    public void ClearData()
                    {
                        PressureDrops = 0;
                        PressureDrops_nogly = 0;
                        EffectivePressure = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Classe contenente i dati nominali di unità AU, DU, HP.
        /// </summary>
        public class AirToWaterNominalData
        {
            /// <summary>
            /// Nominal performance of an air-to-water unit for one operating mode. IsEmpty looks
            /// only at Capacity, Power and Current, so a value in ESEER or IPLV alone still counts
            /// as empty.
            /// </summary>
            public int Capacity;
            public int Power;
            public double Current;
            public double ESEER;
            public double IPLV;

            /// <summary>
            /// Reference conditions start as NaN rather than 0, so an unset temperature can be told
            /// apart from a real 0 degree value; testing for it needs double.IsNaN, since NaN never
            /// compares equal, not even to itself.
            /// </summary>
            public double referenceCondensingTemperature;
			public double referenceAirTemperatureDB;
            public double referenceAirTemperatureWB;
            public double referenceAirTemperatureDBmin;
            public double referenceAirTemperatureDBmax;
            public double referenceWaterTemperatureIN;
			public double referenceWaterTemperatureOUT;

            /// <summary>
            /// These private nullable fields only receive legacy JSON keys through JsonProperty;
            /// they stay null when the key is absent, which lets OnDeserializedMethod tell an
            /// old-format document from a new one.
            /// </summary>
            [JsonProperty("referenceSoundCondensingTemperature")]
            private double? _oldReferenceSoundCondensingTemperature;
            [JsonProperty("referenceSoundAirTemperatureDB")]
            private double? _oldReferenceSoundAirTemperatureDB;
            [JsonProperty("referenceSoundWaterTemperatureIN")]
            private double? _oldReferenceSoundWaterTemperatureIN;
            [JsonProperty("referenceSoundWaterTemperatureOUT")]
            private double? _oldReferenceSoundWaterTemperatureOUT;

            public AirExchangerType AirExchanger;
            /// <summary>
            /// SoundData is read through SingleOrArrayConverter; after deserialization its entries
            /// receive any legacy reference temperatures.
            /// </summary>
            [JsonConverter(typeof(SingleOrArrayConverter<SoundData>))]
            public List<SoundData> SoundData;

            public AirToWaterNominalData()
            {
                Capacity = 0;
                Power = 0;
                Current = 0;
                ESEER = 0;
                IPLV = 0;

                // NaN marks each reference temperature as not given until data is loaded.
                referenceCondensingTemperature = Double.NaN;
                referenceAirTemperatureDB = Double.NaN;
                referenceAirTemperatureWB = Double.NaN;
                referenceAirTemperatureDBmin = Double.NaN;
                referenceAirTemperatureDBmax = Double.NaN;
                referenceWaterTemperatureIN = Double.NaN;
                referenceWaterTemperatureOUT = Double.NaN;

                AirExchanger = new AirExchangerType();
                SoundData = new List<SoundData>();
            }
            /// <summary>
            /// The leading true only anchors the chained conditions; the result is true when
            /// Capacity, Power and Current are all zero. A unit with only reference temperatures or
            /// sound data set still reports empty.
            /// </summary>
            public bool IsEmpty()
            {
                return true
                       && Capacity == 0
                       && Power == 0
                       && Current == 0;
            }

            // Moves old-format data to new format if it exists
            [System.Runtime.Serialization.OnDeserialized]
            internal void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
            {
                // Newtonsoft.Json calls this after filling the object. Migration and clearing run
                // only when at least one sound entry exists; with no entries the legacy values are
                // left as read.
                if(SoundData != null && SoundData.Count > 0)
                {
                    if(_oldReferenceSoundCondensingTemperature.HasValue || _oldReferenceSoundAirTemperatureDB.HasValue || _oldReferenceSoundWaterTemperatureIN.HasValue || _oldReferenceSoundWaterTemperatureOUT.HasValue)
                    {
                        foreach(SoundData data in SoundData)
                        {
                            // Every sound entry receives the same four values, and a legacy key
                            // that was absent becomes NaN on each entry, overwriting what that
                            // entry held. For example, with only referenceSoundAirTemperatureDB
                            // present, each entry gets that DB value and NaN for the other three.
                            data.ReferenceCondensingTemperature = _oldReferenceSoundCondensingTemperature ?? Double.NaN;
                            data.ReferenceAirTemperatureDB = _oldReferenceSoundAirTemperatureDB ?? Double.NaN;
                            data.ReferencePlantWaterTemperatureIN = _oldReferenceSoundWaterTemperatureIN ?? Double.NaN;
                            data.ReferencePlantWaterTemperatureOUT = _oldReferenceSoundWaterTemperatureOUT ?? Double.NaN;
                        }
                    }
                    // Clearing the legacy fields after migration keeps them from being applied a
                    // second time.
                    _oldReferenceSoundCondensingTemperature = null;
                    _oldReferenceSoundAirTemperatureDB = null;
                    _oldReferenceSoundWaterTemperatureIN = null;
                    _oldReferenceSoundWaterTemperatureOUT = null;
                }
            }
        }

        /// <summary>
        /// Classe contenente i dati nominali di unità WA, WD, WW.
        /// </summary>
        public class WaterToWaterNominalData
        {
            public int Capacity;
            public int Power;
            public double Current;
            public double ESEER;
            public double IPLV;

            public double referenceEvaporatingTemperature;
            public double referenceSourceTemperatureIN;
            public double referenceSourceTemperatureOUT;
            public double referencePlantTemperatureIN;
            public double referencePlantTemperatureOUT;

            /// <summary>
            /// The legacy JSON key feeding the evaporating temperature is
            /// referenceSoundCondensingTemperature, so old documents storing that key fill this
            /// field.
            /// </summary>
            [JsonProperty("referenceSoundCondensingTemperature")]
            private double? _oldReferenceSoundEvaporatingTemperature;
            [JsonProperty("referenceSoundSourceWaterTemperatureIN")]
            private double? _oldReferenceSoundSourceWaterTemperatureIN;
            [JsonProperty("referenceSoundSourceWaterTemperatureOUT")]
            private double? _oldReferenceSoundSourceWaterTemperatureOUT;
            [JsonProperty("referenceSoundPlantWaterTemperatureIN")]
            private double? _oldReferenceSoundPlantWaterTemperatureIN;
            [JsonProperty("referenceSoundPlantWaterTemperatureOUT")]
            private double? _oldReferenceSoundPlantWaterTemperatureOUT;

            [JsonConverter(typeof(SingleOrArrayConverter<SoundData>))]
            public List<SoundData> SoundData;

            public WaterToWaterNominalData()
            {
                Capacity = 0;
                Power = 0;
                Current = 0;
                ESEER = 0;
                IPLV = 0;

                referenceEvaporatingTemperature = Double.NaN;
                referenceSourceTemperatureIN = Double.NaN;
                referenceSourceTemperatureOUT = Double.NaN;
                referencePlantTemperatureIN = Double.NaN;
                referencePlantTemperatureOUT = Double.NaN;

                SoundData = new List<SoundData>();
            }
            public bool IsEmpty()
            {
                return true
                       && Capacity == 0
                       && Power == 0
                       && Current == 0;
            }

            // Moves old-format data to new format if it exists
            [System.Runtime.Serialization.OnDeserialized]
            internal void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
            {
                // Same migration as the air-to-water data but with five legacy values: evaporating
                // temperature and source and plant water in and out temperatures. Entries are
                // rewritten only when SoundData has at least one entry and one or more legacy
                // values arrived.
                if(SoundData != null && SoundData.Count > 0)
                {
                    if(_oldReferenceSoundEvaporatingTemperature.HasValue || _oldReferenceSoundSourceWaterTemperatureIN.HasValue || _oldReferenceSoundSourceWaterTemperatureOUT.HasValue || _oldReferenceSoundPlantWaterTemperatureIN.HasValue || _oldReferenceSoundPlantWaterTemperatureOUT.HasValue)
                    {
                        foreach(SoundData data in SoundData)
                        {
                            // An absent legacy key becomes NaN on every entry, so even a single
                            // present value overwrites the other four reference temperatures of
                            // each entry.
                            data.ReferenceEvaporatingTemperature = _oldReferenceSoundEvaporatingTemperature ?? Double.NaN;
                            data.ReferenceSourceWaterTemperatureIN = _oldReferenceSoundSourceWaterTemperatureIN ?? Double.NaN;
                            data.ReferenceSourceWaterTemperatureOUT = _oldReferenceSoundSourceWaterTemperatureOUT ?? Double.NaN;
                            data.ReferencePlantWaterTemperatureIN = _oldReferenceSoundPlantWaterTemperatureIN ?? Double.NaN;
                            data.ReferencePlantWaterTemperatureOUT = _oldReferenceSoundPlantWaterTemperatureOUT ?? Double.NaN;
                        }
                    }
                    // Nulling the fields after the check means a later call finds no legacy values
                    // and leaves the entries unchanged.
                    _oldReferenceSoundEvaporatingTemperature = null;
                    _oldReferenceSoundSourceWaterTemperatureIN = null;
                    _oldReferenceSoundSourceWaterTemperatureOUT = null;
                    _oldReferenceSoundPlantWaterTemperatureIN = null;
                    _oldReferenceSoundPlantWaterTemperatureOUT = null;
                }
            }
        }

        /// <summary>
        /// Classe contenente i dati nominali di unità CU, HU, CH.
        /// </summary>
        public class CapsuleNominalData
		{
            /// <summary>
            /// Capsule nominal data keeps separate cooling, recovery and booster capacity and
            /// power. Sound reference temperatures are ordinary public fields here beside a single
            /// SoundData object, and this class has no migration step after deserialization.
            /// </summary>
            public int CoolingCapacity;
            public int RecoveryCapacity;
            public int BoosterCapacity;
            public int CoolingPower;
            public int RecoveryPower;
            public int BoosterPower;
            public double Current;
			
			public double referenceAirTemperatureDB;
            public double referenceAirTemperatureWB;

            public double referenceCoolingWaterTemperatureIN;
            public double referenceCoolingWaterTemperatureOUT;
            public double referenceRecoveryWaterTemperatureIN;
            public double referenceRecoveryWaterTemperatureOUT;
            public double referenceBoosterWaterTemperatureIN;
            public double referenceBoosterWaterTemperatureOUT;

            public double referenceSoundAirTemperatureDB;
            public double referenceSoundCoolingWaterTemperatureIN;
            public double referenceSoundCoolingWaterTemperatureOUT;
            public double referenceSoundRecoveryWaterTemperatureIN;
            public double referenceSoundRecoveryWaterTemperatureOUT;
            public double referenceSoundBoosterWaterTemperatureIN;
            public double referenceSoundBoosterWaterTemperatureOUT;

            public SoundData SoundData;

            public CapsuleNominalData()
            {
                CoolingCapacity = 0;
                RecoveryCapacity = 0;
                BoosterCapacity = 0;
                CoolingPower = 0;
                RecoveryPower = 0;
                BoosterPower = 0;
                Current = 0;

                referenceAirTemperatureDB = Double.NaN;
                referenceAirTemperatureWB = Double.NaN;

                referenceCoolingWaterTemperatureIN = Double.NaN;
                referenceCoolingWaterTemperatureOUT = Double.NaN;
                referenceRecoveryWaterTemperatureIN = Double.NaN;
                referenceRecoveryWaterTemperatureOUT = Double.NaN;
                referenceBoosterWaterTemperatureIN = Double.NaN;
                referenceBoosterWaterTemperatureOUT = Double.NaN;

                referenceSoundAirTemperatureDB = Double.NaN;
                referenceSoundCoolingWaterTemperatureIN = Double.NaN;
                referenceSoundCoolingWaterTemperatureOUT = Double.NaN;
                referenceSoundRecoveryWaterTemperatureIN = Double.NaN;
                referenceSoundRecoveryWaterTemperatureOUT = Double.NaN;
                referenceSoundBoosterWaterTemperatureIN = Double.NaN;
                referenceSoundBoosterWaterTemperatureOUT = Double.NaN;

                SoundData = new SoundData();
            }
            /// <summary>
            /// Empty means all three capacities, cooling and booster power, and current are zero;
            /// RecoveryPower is not checked, so a value there alone still counts as empty.
            /// </summary>
            public bool IsEmpty()
            {
                return true
                       && (CoolingCapacity == 0 && RecoveryCapacity == 0 && BoosterCapacity == 0)
                       && (CoolingPower == 0 && BoosterPower == 0) // Normal units have one single power (assumed in cooling)
                       && Current == 0;
            }
        }

        /// <summary>
        /// Classe contenente i dati generali di unità AU, DU, HP.
        /// </summary>
        public class AirToWaterGeneralData
        {
            /// <summary>
            /// General data for air-to-water units: one nominal block per mode, circuit and
            /// exchanger types, electrics, dimensions, security area and three weights. The
            /// constructor creates every part, so IsEmpty can call each without null checks.
            /// </summary>
            public AirToWaterNominalData Cooling;
            public AirToWaterNominalData Heating;
            public AirToWaterNominalData FreeCooling;
            public AirToWaterNominalData Recovery;

            public CoolingCircuitType CoolingCircuit;
            public CoolingCircuitType CoolingCircuit_2ndUnit;
            public WaterExchangerType WaterExchanger;
            public WaterExchangerType FreeCoolingExchanger;
            public WaterExchangerType RecoveryExchanger;

            public ElectricData Electrics;
            public Dimensions Dimensions;
            public Dimensions TransportKit;
            public SecurityAreas SecurityArea;

            public int Weight_empty;
            public int Weight_working;
            public int Weight_transport;

            public AirToWaterGeneralData()
            {
                Cooling = new AirToWaterNominalData();
                Heating = new AirToWaterNominalData();
                FreeCooling = new AirToWaterNominalData();
                Recovery = new AirToWaterNominalData();

                CoolingCircuit = new CoolingCircuitType();
                CoolingCircuit_2ndUnit = new CoolingCircuitType();
                WaterExchanger = new WaterExchangerType();
                FreeCoolingExchanger = new WaterExchangerType();
                RecoveryExchanger = new WaterExchangerType();

                Electrics = new ElectricData();
                Dimensions = new Dimensions();
                TransportKit = new Dimensions();
                SecurityArea = new SecurityAreas();

                Weight_empty = 0;
                Weight_working = 0;
                Weight_transport = 0;
            }
            public bool IsEmpty()
            {
                // Written as not-any-non-empty, this is true only when all four nominal blocks,
                // both circuits, all three exchangers, electrics, both dimension sets and the
                // security area report empty and all three weights are zero. Evaluation stops at
                // the first non-empty part.
                return !(false
                         || !Cooling.IsEmpty()
						 || !Heating.IsEmpty() 
			             || !FreeCooling.IsEmpty()								 
                         || !Recovery.IsEmpty()								 
						 || !CoolingCircuit.IsEmpty() 
						 || !CoolingCircuit_2ndUnit.IsEmpty() 
                         || !WaterExchanger.IsEmpty() 
						 || !FreeCoolingExchanger.IsEmpty() 
						 || !RecoveryExchanger.IsEmpty() 
                         || !Electrics.IsEmpty() 
						 || !Dimensions.IsEmpty() 
						 || !TransportKit.IsEmpty() 
						 || !SecurityArea.IsEmpty() 
                         || Weight_empty != 0 
						 || Weight_working != 0 
						 || Weight_transport != 0);
            }                    
        }                        
                                 
        /// <summary>            
        /// Classe contenente i dati generali di unità CU, HU, CH.
        /// </summary>           
        public class CapsuleGeneralData
        {                        
            /// <summary>
            /// One nominal block for each of the seven capsule operating modes, matching the mode
            /// combinations of CapsuleResults, plus main and booster circuits and four exchangers.
            /// </summary>
            public CapsuleNominalData Cooling;
            public CapsuleNominalData Recovery;
            public CapsuleNominalData Booster;
            public CapsuleNominalData Cooling_Booster;
            public CapsuleNominalData Recovery_Booster;
            public CapsuleNominalData Cooling_Recovery;
            public CapsuleNominalData Cooling_Recovery_Booster;
            public CoolingCircuitType CoolingCircuit_mainUnit;
            public CoolingCircuitType CoolingCircuit_boosterUnit;

            public AirExchangerType AirExchanger;
            public WaterExchangerType CoolingExchanger;
            public WaterExchangerType RecoveryExchanger;
            public WaterExchangerType BoosterExchanger;

            public ElectricData Electrics;
            public Dimensions Dimensions;
            public Dimensions TransportKit;

            public int Weight_empty;
            public int Weight_working;
            public int Weight_transport;

            public CapsuleGeneralData()
            {
                Cooling = new CapsuleNominalData();
                Recovery = new CapsuleNominalData();
                Booster = new CapsuleNominalData();
                Cooling_Booster = new CapsuleNominalData();
                Recovery_Booster = new CapsuleNominalData();
                Cooling_Recovery = new CapsuleNominalData();
                Cooling_Recovery_Booster = new CapsuleNominalData();
                CoolingCircuit_mainUnit = new CoolingCircuitType();
                CoolingCircuit_boosterUnit = new CoolingCircuitType();

                AirExchanger = new AirExchangerType();
                CoolingExchanger = new WaterExchangerType();
                RecoveryExchanger = new WaterExchangerType();
                BoosterExchanger = new WaterExchangerType();

                Electrics = new ElectricData();
                Dimensions = new Dimensions();
                TransportKit = new Dimensions();

                Weight_empty = 0;
                Weight_working = 0;
                Weight_transport = 0;
            }
            public bool IsEmpty()
            {
                // True only when every nominal block, both circuits, all four exchangers,
                // electrics, both dimension sets and all weights are empty or zero; this class has
                // no security area to check.
                return !(false
                         || !Cooling.IsEmpty()
                         || !Recovery.IsEmpty()
                         || !Booster.IsEmpty()
                         || !Cooling_Booster.IsEmpty()
                         || !Recovery_Booster.IsEmpty()
                         || !Cooling_Recovery.IsEmpty()
                         || !Cooling_Recovery_Booster.IsEmpty()
                         || !CoolingCircuit_mainUnit.IsEmpty()
                         || !CoolingCircuit_boosterUnit.IsEmpty()
                         || !AirExchanger.IsEmpty()
                         || !CoolingExchanger.IsEmpty()
                         || !RecoveryExchanger.IsEmpty()
                         || !BoosterExchanger.IsEmpty()
                         || !Electrics.IsEmpty()
                         || !Dimensions.IsEmpty()
                         || !TransportKit.IsEmpty()
                         || Weight_empty != 0
                         || Weight_working != 0
                         || Weight_transport != 0);
            }
        }

        /// <summary>
        /// Classe contenente i dati generali di unità WA, WD, WW.
        /// </summary>
        public class WaterToWaterGeneralData
        {
            /// <summary>
            /// Water-to-water general data: nominal blocks for cooling, heating and recovery, a
            /// single circuit, inner, outer and recovery exchangers, electrics, dimensions,
            /// security area and weights.
            /// </summary>
            public WaterToWaterNominalData Cooling;
            public WaterToWaterNominalData Heating;
            public WaterToWaterNominalData Recovery;

            public CoolingCircuitType CoolingCircuit;

            public WaterExchangerType InnerExchanger;
            public WaterExchangerType OuterExchanger;
            public WaterExchangerType RecoveryExchanger;
            public ElectricData Electrics;

            public Dimensions Dimensions;
            public Dimensions TransportKit;
            public SecurityAreas SecurityArea;

            public int Weight_empty;
            public int Weight_working;
            public int Weight_transport;

            public WaterToWaterGeneralData()
            {
                Cooling = new WaterToWaterNominalData();
                Heating = new WaterToWaterNominalData();
                Recovery = new WaterToWaterNominalData();

                CoolingCircuit = new CoolingCircuitType();

                InnerExchanger = new WaterExchangerType();
                OuterExchanger = new WaterExchangerType();
                RecoveryExchanger = new WaterExchangerType();
                Electrics = new ElectricData();

                Dimensions = new Dimensions();
                TransportKit = new Dimensions();
                SecurityArea = new SecurityAreas();

                Weight_empty = 0;
                Weight_working = 0;
                Weight_transport = 0;
            }
            public bool IsEmpty()
            {
                // Same pattern as the other general data: any non-empty part or non-zero weight
                // makes the whole object non-empty.
                return !(false
                         || !Cooling.IsEmpty()
                         || !Heating.IsEmpty()
                         || !Recovery.IsEmpty()
                         || !CoolingCircuit.IsEmpty()
                         || !InnerExchanger.IsEmpty()
                         || !OuterExchanger.IsEmpty()
                         || !RecoveryExchanger.IsEmpty()
                         || !Electrics.IsEmpty()
                         || !Dimensions.IsEmpty()
                         || !TransportKit.IsEmpty()
                         || !SecurityArea.IsEmpty()
                         || Weight_empty != 0
                         || Weight_working != 0
                         || Weight_transport != 0);
            }
        }

        public partial class EnergyData
        {
            /// <summary>
            /// Set by LoadValues from the subtype; it stays false until LoadValues runs.
            /// </summary>
            bool isW2W;
            public List<EnergyData.ExtraData> Extras;
            public string FAMI;
            public string ITEM;
            /// <summary>
            /// Only this class can assign the flags; outside callers read them, and
            /// RemoveCoolingEnergyApplications clears some of them.
            /// </summary>
            public EnergyApplication EnergyApplications { get; private set; }
            public double BASTEM;
            public double PNOMIN;
            public double ETAS;
            public string LABEL;
            public string CLASSEM;
            public double PRATMA;
            public double NSMA;
            public string CLASSEB;
            public double PRATBA;
            public double NSBA;
            public double PRATMC;
            public double NSMC;
            public double PRATBC;
            public double NSBC;
            public double PRATMW;
            public double NSMW;
            public double PRATBW;
            public double NSBW;
            public string MODENE;
            public bool SourceVariableFlow;
            public string SourceFlowPattern;
            public bool PlantVariableFlow;
            public string PlantFlowPattern;
            public bool IsCoolCertified;
            public bool IsLowHeatCertified;
            public bool IsMediumHeatCertified;

            /// <summary>
            /// ClearData runs while Extras is still null, then the list is created and the flags
            /// are set to None.
            /// </summary>
            public EnergyData()
            {
                ClearData();
                Extras = new List<EnergyData.ExtraData>();
                EnergyApplications = EnergyApplication.None;
            }
            public bool IsEmpty()
            {
                // Treats the data as empty when FAMI is null or empty and ETAS is zero; any other
                // field set on its own does not count.
                return String.IsNullOrEmpty(FAMI) && ETAS == 0;
            }
            /// <summary>
            /// Returns -1 for a null or empty modene without scanning, and -1 also when no extra
            /// matches.
            /// </summary>
            public int IndexOfExtras(string modene)
            {
                int index = -1;
                if(String.IsNullOrEmpty(modene))
                {
                    return -1;
                }
                // The loop does not stop at a match, so with duplicate MODENE values the index of
                // the last match is returned. For Extras with MODENE values A, B, A and modene A
                // the result is 2. The string == operator compares ordinally and case-sensitively.
                for(int extraIdx = 0; extraIdx < Extras.Count; extraIdx++)
                {
                    if(Extras[extraIdx].MODENE == modene)
                    {
                        index = extraIdx;
                    }
                }
                return index;
            }

            /// <summary>
            /// Rimuove le applicazioni colle temperature del circuito impianto di cooling (foot note *h e *i) dal significato dei simboli in nota.
            /// </summary>
            public void RemoveCoolingEnergyApplications()
            {
                // When no flags are set there is nothing to remove, so the masking is skipped.
                if(EnergyApplications != EnergyApplication.None)
                {
                    //Punto ii. Rimuovo i saltuarissimi campi colle caratteristiche di cooling per l'impianto utenze
                    EnergyApplications &= ~EnergyApplication.CooledWater_high_temp;
                    // Each step clears one flag with AND NOT, leaving every other application flag
                    // as it was.
                    EnergyApplications &= ~EnergyApplication.CooledWater_medium_temp;
                    EnergyApplications &= ~EnergyApplication.CooledWater_low_temp;
                }
            }

            /// <summary>
            /// Carica i valori standard di EER, TER e stepInCode per la configurazione impostata per calcolare la classe energetica.
            /// Estrae queste quatro info da Database Condor.
            /// </summary>
            public void LoadValues(string commercialCode, string subtype, string unitCode)
            {
                // Fields are reset first so values from a previous unit cannot survive into this
                // one. A null subtype throws on the StartsWith call that follows.
                ClearData();
                // Any subtype beginning with "water" marks a water-to-water unit; the check is
                // case-sensitive, so a subtype starting "Water" does not match.
                isW2W = subtype.StartsWith("water");

                //EE 2018: per essere certi che sia corretta, punto 1: per calcolare i parametri devo filtrare con i codici senza la "T"
                unitCode = ConfigHelpers.RemoveTwinSuffix(unitCode);

                // The energy table is tried first; only when it reports failure are the extras
                // cleared and the data loaded from the two fallback loaders, main fields before
                // extras.
                if(LoadEnergyTable(commercialCode, unitCode) == false)
                {
                    Extras.Clear();
                    LoadBaanMain(commercialCode);
                    LoadBaanExtras(commercialCode);
                }
                // SetEnergyApplications is called only when MODENE came back non-empty from either
                // source; otherwise it is not called for this unit.
                if(!String.IsNullOrEmpty(MODENE))
                {
                    SetEnergyApplications(subtype);
                }
            }
        }

    }
}
