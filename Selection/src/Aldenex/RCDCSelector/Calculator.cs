/*
 * Holds the selection data for one condenser or dry-cooler unit and fills it from lookup tables.
 * Callers set the choices on an sRCDC object: fan code, diameter and count, coil rows, fins type,
 * refrigerant, installation and accessory quantities. LoadValues then reads the fan, custom spray
 * data, exchanger, dimension, unit and price tables in that order, returning false at the first
 * required lookup that yields no rows. FanData keeps either one set of pressure-drop coefficients
 * or one set per speed, and LoadSpeed interpolates between speeds. SoundData turns per-fan sound
 * power into a total, two pressure values and an eight-band spectrum, while static helpers clone,
 * classify efficiency, map refrigerant codes and load accessory descriptions.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Aldenex.RCDCSelector
{
    /// <summary>
    /// The class must be static and non-generic so that the Clone extension method at the end can
    /// be declared inside it.
    /// </summary>
    public static class Calculator
    {
        /// <summary>
        /// Water has value 0, so it is the default for a new sRCDC, and it is the only refrigerant
        /// LoadValues accepts for units whose row is flagged isDry.
        /// </summary>
        public enum RefrigerantTypes
        {
            Water,
            R410A,
            R134a,
            R1234yf,
            R1234ze,
            R513A,
            R404A,
            R407A,
            R407C,
            R407F,
            R422D,
            R22
        }

        public enum PEDcertifications
        {
            Art3_Par3,
            Cat_I
        }

        /// <summary>
        /// FAMILY and ONLY_UNIT share the values of RemoteCondenser and DryCooler, so either name
        /// parses to the same number; ToString on such a value may return either alias.
        /// </summary>
        public enum FamilyTypes
        {
            RemoteCondenser,
            DryCooler,
            FAMILY = RemoteCondenser, ONLY_UNIT = DryCooler
        }

        /// <summary>
        /// OutletTemperature and Flow are aliases with the same values as the first two members, so
        /// comparisons treat them as identical.
        /// </summary>
        public enum CalculationMethods
        {
            WaterOutTemperature,
            WaterFlow,
            OutletTemperature = WaterOutTemperature, Flow = WaterFlow
        }

        public enum InstallationTypes
        {
            Horizontal,
            Vertical
        }

        public enum FinsTypes
        {
            Standard,
            Painted
        }

        public enum ConnectionsPerCollectors
        {
            Single,
            Double
        }

        /// <summary>
        /// The attribute is required by Clone, which throws for types without it, and it makes the
        /// JSON round trip copy fields, including the private oldCommercialCode.
        /// </summary>
        [Serializable]
        public class sRCDC
        {
            /// <summary>
            /// Holds the commercial code seen by the previous LoadValues call. When the newly
            /// loaded code differs, the accessory list is rebuilt from the price list; when it
            /// matches, the existing list and quantities are kept.
            /// </summary>
            private string oldCommercialCode;
            public string CommercialCode;
            public string UnitFamily;
            public string Description;
            /// <summary>
            /// Cleared at the start of every LoadValues call, including calls that later return
            /// false.
            /// </summary>
            public List<zentaVio.Generic.CalculationMessage> Messages;
            public string[] Certifications;

            /// <summary>
            /// Set only when the price list is reloaded after a change of commercial code; the
            /// export rate is the one copied.
            /// </summary>
            public double Rate;
            public List<Accessory> Accessories;

            public InstallationTypes Installation;
            public string EnergyLabel;
            public RefrigerantTypes Refrigerant;
            public Results Results;
            public DimensionalData Dimensions;
            public SoundData Sounds;
            public ExchangerData Exchangers;
            public FanData Fans;


            /// <summary>
            /// Every nested object is created here so that LoadValues and the Results checks can
            /// write and read through them without null tests.
            /// </summary>
            public sRCDC()
            {
                oldCommercialCode = string.Empty;
                CommercialCode = string.Empty;
                UnitFamily = string.Empty;
                Refrigerant = RefrigerantTypes.Water;
                Messages = new List<zentaVio.Generic.CalculationMessage>();
                Accessories = new List<Accessory>();
                Installation = InstallationTypes.Horizontal;
                Rate = 0;
                EnergyLabel = string.Empty;
                Results = new Results();
                Dimensions = new DimensionalData();
                Sounds = new SoundData();
                Exchangers = new ExchangerData();
                Fans = new FanData();
                Description = string.Empty;
            }



            /// <summary>
            /// Load prices list, accessories, certifications and unit dimensions
            /// </summary>
            public bool LoadValues()
            {
                // The early returns below leave every field written before them updated, so a
                // false result can still leave partially refreshed data.
                Messages.Clear();

                // The fan rows are keyed by FanCode and Diameter; one row per speed is returned,
                // so more than one row marks an inverter fan. Integer columns are unboxed as long
                // before the int cast, so they must arrive as Int64 or the unboxing throws
                // InvalidCastException.
                DataTable xfan = Loaders.LoadFans(Fans.FanCode, Fans.Diameter);
                if (xfan == null || xfan.Rows.Count == 0)
                    return false;

                // Electrical data, nominal values and the power, current and sound coefficients
                // all come from the first row, which for inverter fans is also allSpeeds[0], the
                // speed SetSpeed treats as the top one.
                Fans.volt = (int)(long)xfan.Rows[0]["volt"];
                Fans.phases = (int)(long)xfan.Rows[0]["phases"];
                Fans.hertz = (int)(long)xfan.Rows[0]["hertz"];
                Fans.hasNeutral = ((long)xfan.Rows[0]["Neutral"]) == 1;
                Fans.isInverter = xfan.Rows.Count > 1;
                Fans.Speed = (int)(long)xfan.Rows[0]["Speed"];
                Fans.soundSafeCoefficient = Math.Round((double)xfan.Rows[0]["soundSafeCoefficient"], 2);
                Fans.maxAbsorbedPower = Math.Round((double)xfan.Rows[0]["nominalAbsorbedPower"], 2);
                Fans.maxCurrent = Math.Round((double)xfan.Rows[0]["nominalCurrent"], 3);
                // The bound is the length of polynomial_Drops (four) and is also used to index the
                // power, current and sound arrays, so all four arrays must keep the same length as
                // the AP_, CU_ and SP_ columns.
                for (int j = 0; j < Fans.polynomial_Drops.Length; j++)
                {
                    Fans.polynomial_Power[j] = (double)xfan.Rows[0]["AP_" + j.ToString()];
                    Fans.polynomial_Current[j] = (double)xfan.Rows[0]["CU_" + j.ToString()];
                    Fans.polynomial_Sound[j] = (double)xfan.Rows[0]["SP_" + j.ToString()];
                }

                // With a single row the drop coefficients are read directly. allSpeeds is set to
                // null so LoadSpeed skips interpolation, and the fan runs at its stored speed at
                // 100 percent.
                if (xfan.Rows.Count == 1)
                {
                    Fans.allSpeeds = null;
                    for (int k = 0; k < Fans.polynomial_Drops.Length; k++)
                    {
                        Fans.polynomial_Drops[k] = (double)xfan.Rows[0]["polynomial" + k.ToString()];
                    }

                    Fans.LoadSpeed(Fans.Speed, 100);
                }
                else
                {
                    // Each row's speed and drop coefficients are stored in row order. SetSpeed and
                    // LoadSpeed treat the first entry as the highest speed and the last as the
                    // lowest, so the rows are expected in descending speed order.
                    Fans.allSpeeds = new FanData.AllSpeeds[xfan.Rows.Count];
                    for (int j = 0; j < xfan.Rows.Count; j++)
                    {
                        Fans.allSpeeds[j].Speed = (int)(long)xfan.Rows[j]["Speed"];
                        Fans.allSpeeds[j].polynomial = new double[Fans.polynomial_Drops.Length];
                        for (int k = 0; k < Fans.polynomial_Drops.Length; k++)
                        {
                            Fans.allSpeeds[j].polynomial[k] = (double)xfan.Rows[j]["polynomial" + k.ToString()];
                        }
                    }

                    // WorkPercentage is still 0 on a fresh object, so SetSpeed raises it to the
                    // lowest stored speed. For example, with speeds from 1000 down to 500 it loads
                    // 500 at 50 percent.
                    Fans.SetSpeed(Fans.WorkPercentage);
                }


                // Custom spray data is keyed by family and fan count. When no row is found it is
                // reset to a zeroed struct instead of failing the load.
                DataTable oxyVap = Loaders.LoadOxyVapData(UnitFamily, Fans.Number);
                if (oxyVap == null || oxyVap.Rows.Count == 0)
                {
                    Fans.OxyVap_CustomData = new FanData.OxyVap_CustomDatas();
                }
                else
                {
                    Fans.OxyVap_CustomData.FanNumber = (int)(long)oxyVap.Rows[0]["FanNumber"];
                    Fans.OxyVap_CustomData.AirFlow = (int)(long)oxyVap.Rows[0]["checkAirFlow"];
                    Fans.OxyVap_CustomData.Area = Math.Round((double)oxyVap.Rows[0]["area"], 7);
                }


                // The fins type is passed as its integer value (Standard 0, Painted 1) as part of
                // the exchanger key.
                DataTable xexch = Loaders.LoadExchangers(UnitFamily, Fans.Diameter, Fans.Number, (int)Exchangers.FinsType, Exchangers.CoilRows);
                if (xexch == null || xexch.Rows.Count == 0)
                    return false;

                Exchangers.ConnectionsType = (Aldenex.ChillerSelector.Calculator.WaterExchangerType.ConnectionType)(int)(long)xexch.Rows[0]["connectionType"];
                Exchangers.N_coil = (int)(long)xexch.Rows[0]["N_coil"];
                Exchangers.H_coil = Math.Round((double)xexch.Rows[0]["H_coil"], 2);
                Exchangers.unitSizeSound = (int)(long)xexch.Rows[0]["unitSizeSound"];
                Exchangers.pipesSpacing = (int)(long)xexch.Rows[0]["pipesSpacing"];
                Exchangers.rowsSpacing = Math.Round((double)xexch.Rows[0]["rowsSpacing"], 2);
                Exchangers.extDim = Math.Round((double)xexch.Rows[0]["extDim"], 2);
                Exchangers.intDim = Math.Round((double)xexch.Rows[0]["intDim"], 2);
                Exchangers.pipesThickness = Math.Round((double)xexch.Rows[0]["pipesThickness"], 2);
                Exchangers.finsSpacing = Math.Round((double)xexch.Rows[0]["finsSpacing"], 1);
                Exchangers.pipesLength = (int)(long)xexch.Rows[0]["pipesLength"];
                Exchangers.internalVolume = Math.Round((double)xexch.Rows[0]["internalVolume"], 2);
                Exchangers.coilCode = xexch.Rows[0]["coilCode"].ToString();
                Exchangers.coilDescription = xexch.Rows[0]["coilDescription"].ToString();
                // Reads the four columns polynomial0 to polynomial3 into the coefficients created
                // by the ExchangerData constructor.
                for (int m = 0; m < Exchangers.polynomial.Length; m++)
                {
                    Exchangers.polynomial[m] = (double)xexch.Rows[0]["polynomial" + m.ToString()];
                }


                // The refrigerant is passed as the one-character code from ConvertGasType, so
                // every refrigerant except R410A selects the same rows. The installation is passed
                // as 0 for Horizontal or 1 for Vertical.
                DataTable xsize = Loaders.LoadDimensions(UnitFamily, ConvertGasType(Refrigerant), Fans.FanCode, Fans.Diameter, Fans.Number, Exchangers.CoilRows, (int)Installation);
                if (xsize == null || xsize.Rows.Count == 0)
                    return false;

                Dimensions.A = (int)(long)xsize.Rows[0]["A"];
                Dimensions.B = (int)(long)xsize.Rows[0]["B"];
                Dimensions.C = (int)(long)xsize.Rows[0]["C"];
                Dimensions.Weight = (int)(long)xsize.Rows[0]["weight"];

                //Aggiorna il modello

                DataTable xunit = Loaders.LoadUnit(UnitFamily, ConvertGasType(Refrigerant), Fans.FanCode, Fans.Diameter, Fans.Number, Exchangers.CoilRows);
                if (xunit == null || xunit.Rows.Count == 0)
                    return false;

                // The unit code read here drives the price-list reload further down.
                CommercialCode = xunit.Rows[0]["UnitCode"].ToString();
                EnergyLabel = xunit.Rows[0]["energyLabel"].ToString();
                Fans.Kair = Math.Round((double)xunit.Rows[0]["k_air"], 2);

                // A unit flagged as dry only accepts Water. This return happens after
                // CommercialCode, EnergyLabel and Kair have already been overwritten.
                if ((long)xunit.Rows[0]["isDry"] == 1 && Refrigerant != RefrigerantTypes.Water)
                    return false;

                //Solo per unità incassabili 400V, aggiorno lo stato della presenza del neutro
                if (Fans.volt == 400)
                {
                    // For 400 V fans, a WH accessory with a positive quantity forces hasNeutral to
                    // true. Otherwise the value read from the fan table stays.
                    if (Accessories.Where(o => o.code == "WH" && o.quantity > 0).Count() > 0)
                        Fans.hasNeutral = true;//Se ho wire harness=> sicuramente ho il neutro dalla dogana..
                }


                // The accessory list is rebuilt only when the commercial code changes, so repeated
                // loads of the same unit keep the user's quantities.
                if (oldCommercialCode != CommercialCode)
                {
                    oldCommercialCode = CommercialCode;

                    // Visible accessories with a positive quantity are kept before the list is
                    // cleared and are reapplied by code to the new list. Codes missing from the
                    // new price list are dropped, and hidden accessories start again at zero.
                    List<Accessory> acc = Accessories.Where(o => o.hideFromList == false && o.quantity > 0).ToList();
                    Accessories.Clear();
                    PriceList price = Loaders.LoadRates(UnitFamily, CommercialCode);
                    // When no price list is found the method returns with the accessory list
                    // already cleared.
                    if (price == null)
                        return false;
                    Rate = price.Rate_Export;
                    foreach (PriceList.AccessoriesList item in price.Accessories)
                    {
                        Accessories.Add(new Accessory()
                        {
                            code = item.DeviceCode,
                            quantity = 0,
                            rate = item.Rate_Export,
                            hideFromList = item.HideFromList
                        });
                    }



                    foreach (Accessory ax in acc)
                    {
                        UpdateAccessoryQuantity(ax.code, ax.quantity);
                    }

                    // Codes longer than five characters form a group in which at least one entry
                    // must be selected. If any exists and none has a nonzero quantity, the first
                    // one in price-list order is set to 1.
                    Accessory single = Accessories.Where(o => o.code.Length > 5).FirstOrDefault();
                    if (single != null)
                    {
                        if (Accessories.Where(o => o.code.Length > 5 && o.quantity != 0).Count() == 0)
                        {
                            UpdateAccessoryQuantity(single.code, 1);
                        }
                    }
                }

                // The painted-fins accessory follows FinsType on every call, regardless of what
                // the caller set.
                UpdateAccessoryQuantity(PaintedFinsAccessory, Exchangers.FinsType == FinsTypes.Painted ? 1 : 0);

                // Exactly one of the two mounting accessories ends up with quantity 1, matching
                // Installation.
                if (Installation == InstallationTypes.Vertical)
                {
                    UpdateAccessoryQuantity(HorizontalMountAccessory, 0);
                    UpdateAccessoryQuantity(VerticalMountAccessory, 1);
                }
                else
                {
                    UpdateAccessoryQuantity(VerticalMountAccessory, 0);
                    UpdateAccessoryQuantity(HorizontalMountAccessory, 1);
                }

                UpdateAccessoryQuantity(Results.AxiTop.AccessoryCode, Results.AxiTop.isOnBoard ? 1 : 0);
                // The spray count depends on the air-flow range computed by the Common helpers,
                // and only the minimum flow is used. The local s exists because `this` cannot be
                // passed by ref inside a class.
                if (Results.SpraySystem.isOnBoard)
                {
                    sRCDC s = this;
                    Common.CalculationAirFlow(ref s, out double min_Flow, out double max_Flow);
                    Results.SpraySystem.numero_spraysystem = Common.calcSpraySystem(Results.Fans.InletTemperature, Results.Fans.Humidity, min_Flow).numero_spraysystem;
                    UpdateAccessoryQuantity(Results.SpraySystem.AccessoryCode, Results.SpraySystem.numero_spraysystem);
                }
                else
                {
                    UpdateAccessoryQuantity(Results.SpraySystem.AccessoryCode, 0);
                }
                // The OxyVap code holds two codes separated by a space, and
                // UpdateAccessoryQuantity sets both.
                UpdateAccessoryQuantity(Results.OxyVap.AccessoryCode, Results.OxyVap.isOnBoard ? 1 : 0);

                // Certifications are refreshed only when every required lookup has succeeded.
                Certifications = zentaVio.Generic.GetUnitCertifications(UnitFamily);
                return true;
            }


            /// <summary>
            /// The code string is split on spaces, and the first accessory matching each part gets
            /// the quantity. Parts with no match are ignored, and null or empty input does nothing.
            /// The neutral flag follows the quantity only when the whole argument equals "WH" and
            /// the fans run at 400 V.
            /// </summary>
            public void UpdateAccessoryQuantity(string code, int quantity = 1)
            {
                if (string.IsNullOrEmpty(code))
                    return;

                string[] codes = code.Split(' ');
                foreach (var item in codes)
                {
                    Calculator.Accessory accessory = Accessories.Find(o => o.code == item);
                    if (accessory != null)
                    {
                        accessory.quantity = quantity;

                        if (code == "WH" && Fans.volt == 400)
                        {
                            Fans.hasNeutral = quantity > 0;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// FanSide and ExchangerSide are structs, so copying Results.Fans into a local and changing
        /// it leaves Results unchanged; write through the field itself. The three side classes
        /// carry fixed accessory codes that LoadValues toggles from their isOnBoard flags.
        /// </summary>
        public class Results
        {
            public struct FanSide
            {
                public double InletTemperature;
                public double OutletTemperature;
                public double Humidity;
                public int Flow;
                public int HeightASL;
                public double LowTemperature;
                public double customKair;
                public int MaxAbsorbedPower;
                public double MaxAbsorbedCurrent;
            }

            public struct ExchangerSide
            {
                public string CoilDescription;
                public int Feeders;
                public double InletTemperature;
                public double OutletTemperature;
                public double CondensingTemperature;
                public CalculationMethods CalculationMethod;
                public ChillerSelector.glycolData.GlycolType GlycolType;
                public int Glycol;
                public int Flow;
                public double PressureDrops;
                public int Collectors;
                public ConnectionsPerCollectors ConnectionsPerCollector;
                public object ConnectionsIn;
                public object ConnectionsOut;
                public bool ConnectionsOnOppositeSides;
                public double ExternalArea;
                public double customFinsSpacing;
                public int customFeeders;
            }


            public class AxiTopSide
            {
                public readonly string AccessoryCode = "AT";
                public bool isOnBoard;
                public int ExtraHeight;
            }
            public class SpraySystemSide
            {
                public readonly string AccessoryCode = "SS";
                public readonly string UVlampAccessoryCode = "UV";
                public bool isOnBoard;
                public double OutletAirTemperature;
                public int WaterFlow;
                public int numero_spraysystem;
            }
            public class OxyVapSide
            {
                /// <summary>
                /// Two accessory codes in one string, split by UpdateAccessoryQuantity so that both
                /// are switched together.
                /// </summary>
                public readonly string AccessoryCode = "OV SK";
                public bool isOnBoard;
                public double OutletAirTemperature;
                public int WaterFlow;
                public int ExtraWeight;
            }


            public int Capacity;
            public int AbsorbedPower;
            public double Current;
            public FanSide Fans;
            public ExchangerSide Exchangers;
            public AxiTopSide AxiTop;
            public SpraySystemSide SpraySystem;
            public OxyVapSide OxyVap;


            /// <summary>
            /// All five sides are created so that LoadValues can read isOnBoard and the accessory
            /// codes without null checks.
            /// </summary>
            public Results()
            {
                Fans = new FanSide();
                Exchangers = new ExchangerSide();
                AxiTop = new AxiTopSide();
                SpraySystem = new SpraySystemSide();
                OxyVap = new OxyVapSide();
            }
        }
        /// <summary>
        /// LoadValues fills A, B, C and Weight from the dimension table; DrawingName is not set by
        /// it.
        /// </summary>
        public class DimensionalData
        {
            public int A;
            public int B;
            public int C;
            public int Weight;
            public string DrawingName;
        }

        public class SoundData
        {
            /// <summary>
            /// The eight entries hold one value per band; CalculateSpectrums overwrites all three
            /// arrays together.
            /// </summary>
            public double[] PowerSpectrum = new double[8];
            public double[] PressureQ1Spectrum = new double[8];
            public double[] PressureQ2Spectrum = new double[8];
            public double Power;
            public double PressureQ1;
            public double PressureQ2;
            /// <summary>
            /// Added to the unit size to give the distance used for pressure; a value of 0 turns
            /// the calculation off.
            /// </summary>
            public int PressureDistance;

            /// <summary>
            /// Total power is 10·log10(n·10^(Lw·k/10)), which equals Lw·k + 10·log10(n). For
            /// example, 4 fans at 80 with coefficient 1 give 80 + 6.02 = 86.02. The zero case
            /// clears the three totals but leaves the spectrum arrays holding their previous
            /// values.
            /// </summary>
            public void CalculateSoundPressure(int fanNumber, double unitSizeSound, double soundPower, double safeCoefficient)
            {
                if (PressureDistance == 0 || soundPower == 0)
                {
                    Power = 0;
                    PressureQ1 = 0;
                    PressureQ2 = 0;
                    return;
                }

                this.Power = (10 * (Math.Log(fanNumber * Math.Pow(10, soundPower * safeCoefficient / 10)) / Math.Log(10)));

                // The unit size is divided by 1000 and added to PressureDistance; for example,
                // 2000 and 10 give a distance of 12.
                double soundDistance = (unitSizeSound / 1000) + this.PressureDistance;
                this.PressureQ1 = CalculatePressureValue(1, this.Power, soundDistance);
                this.PressureQ2 = CalculatePressureValue(2, this.Power, soundDistance);
                CalculateSpectrums(this.Power, soundDistance);
            }

            /// <summary>
            /// Each of the eight bands is a linear fit of the total Power, rounded to 0.1. The
            /// bands are then energy-summed, and every band is shifted by the same delta so that
            /// their energy sum equals totalPower. A shift of delta dB on all bands moves their
            /// energy sum by exactly delta.
            /// </summary>
            private void CalculateSpectrums(double totalPower, double soundDistance)
            {
                double sumAllPower;
                double delta;

                double[] spectrum = new double[]
                {
                    Math.Round(0.3457142857142860 * Power + 21.02574637541930, 1),  //Spettro 1
                    Math.Round(0.3542857142857140 * Power + 26.66177609635820, 1),  //Spettro 2
                    Math.Round(0.3828571428571430 * Power + 32.61946201367300, 1),  //Spettro 3
                    Math.Round(0.4428571428571430 * Power + 31.86649254154600, 1),  //Spettro 4
                    Math.Round(0.4685714285714290 * Power + 30.72305572992630, 1),  //Spettro 5
                    Math.Round(0.5000000000000000 * Power + 27.10189793149760, 1),  //Spettro 6
                    Math.Round(0.4885714285714290 * Power + 24.22728488516210, 1),  //Spettro 7
                    Math.Round(0.4828571428571430 * Power + 18.34997687719690, 1)   //Spettro 8
                };

                sumAllPower = 10 * Math.Log10(Math.Pow(10, spectrum[0] / 10) + Math.Pow(10, spectrum[1] / 10) +
                                              Math.Pow(10, spectrum[2] / 10) + Math.Pow(10, spectrum[3] / 10) +
                                              Math.Pow(10, spectrum[4] / 10) + Math.Pow(10, spectrum[5] / 10) +
                                              Math.Pow(10, spectrum[6] / 10) + Math.Pow(10, spectrum[7] / 10));

                delta = totalPower - sumAllPower;

                for (int i = 0; i < PowerSpectrum.Length; i++)
                {
                    PowerSpectrum[i] = spectrum[i] + delta;
                    // Bands pushed below zero are clamped to 0, so after clamping the band sum can
                    // exceed totalPower.
                    if (PowerSpectrum[i] < 0)
                    {
                        PowerSpectrum[i] = 0;
                    }
                    PressureQ1Spectrum[i] = CalculatePressureValue(1, PowerSpectrum[i], soundDistance);
                    PressureQ2Spectrum[i] = CalculatePressureValue(2, PowerSpectrum[i], soundDistance);
                }
            }

            /// <summary>
            /// Pressure equals power plus 10·log10(Q), minus 20·log10(distance), minus 11, so Q2
            /// adds about 3.01 dB over Q1. For example, with power 86.02 and distance 12 the result
            /// is 86.02 − 21.58 − 11 = 53.44 for Q1 and 56.45 for Q2.
            /// </summary>
            private double CalculatePressureValue(int Qvalue, double totalPower, double soundDistance)
            {
                return totalPower + (10 * Math.Log(Qvalue) / Math.Log(10)) - (20 * Math.Log(soundDistance) / Math.Log(10)) - 11.0;
            }
        }



        /// <summary>
        /// CoilRows and FinsType are inputs used as the lookup key; every other field is filled by
        /// LoadValues from the first exchanger row.
        /// </summary>
        public class ExchangerData
        {
            public int CoilRows;
            public FinsTypes FinsType;

            public ChillerSelector.Calculator.WaterExchangerType.ConnectionType ConnectionsType;

            public int N_coil;
            public double H_coil;
            public int unitSizeSound;
            public int pipesSpacing;
            public double rowsSpacing;
            public double extDim;
            public double intDim;
            public double pipesThickness;
            public double finsSpacing;
            public int pipesLength;
            public double internalVolume;
            public string coilCode;
            public string coilDescription;
            public double[] polynomial;

            public ExchangerData()
            {
                FinsType = FinsTypes.Standard;
                coilCode = string.Empty;
                coilDescription = string.Empty;
                polynomial = new double[4];
            }
        }




        /// <summary>
        /// FanCode, Diameter, Number and WorkPercentage are inputs. Electrical data, coefficients
        /// and the per-speed table are filled by LoadValues, and the working values are filled by
        /// LoadSpeed.
        /// </summary>
        public class FanData
        {
            public struct AllSpeeds
            {
                public int Speed;
                public double[] polynomial;
            }
            public struct OxyVap_CustomDatas
            {
                public int FanNumber;
                public int AirFlow;
                public double Area;
            }

            public string FanCode;
            public int Diameter;
            public int Number;
            public int Speed;


            public int volt;
            public int phases;
            public int hertz;
            public bool hasNeutral;
            public int WorkPercentage;
            public bool isInverter;



            public double Kair;
            public double soundPower;
            public double soundSafeCoefficient;
            public double workAbsorbedPower;
            public double workCurrent;
            public double maxAbsorbedPower;
            public double maxCurrent;
            public double[] polynomial_Drops;
            public double[] polynomial_Power;
            public double[] polynomial_Current;
            public double[] polynomial_Sound;
            public OxyVap_CustomDatas OxyVap_CustomData;


            /// <summary>
            /// Null for single-speed fans; otherwise one entry per table row, from the highest
            /// speed to the lowest.
            /// </summary>
            public AllSpeeds[] allSpeeds;


            public FanData()
            {
                FanCode = string.Empty;
                polynomial_Drops = new double[4];
                polynomial_Power = new double[4];
                polynomial_Current = new double[4];
                polynomial_Sound = new double[4];
                OxyVap_CustomData = new OxyVap_CustomDatas();
            }

            /// <summary>
            /// The target speed is the top speed scaled by the percentage, raised to the lowest
            /// stored speed when it falls below it, with the percentage then recomputed. For
            /// example, with a top speed of 1000 and a lowest of 600, 80 percent loads 800 at 80,
            /// while 40 percent loads 600 at 60.
            /// </summary>
            public void SetSpeed(int percentage)
            {
                if (!isInverter || allSpeeds == null || allSpeeds.Length == 0)
                    return;

                int speed = (int)(allSpeeds[0].Speed * (percentage / 100.0));
                if (speed < allSpeeds[allSpeeds.Length - 1].Speed)
                {
                    speed = allSpeeds[allSpeeds.Length - 1].Speed;
                    percentage = ((speed * 100) / allSpeeds[0].Speed);
                }

                LoadSpeed(speed, percentage);
            }

            /// <summary>
            /// Non-inverter fans return only 100. Otherwise the percentage is clamped to 50..100,
            /// and the result lists the 5-percent steps equal to it or at least 3 below it. For
            /// example, 72 gives 65, 60, 55 and 50, while 70 gives 70 down to 50.
            /// </summary>
            public int[] GetSpeedPercentages(int percentage)
            {
                if (!isInverter)
                    return new int[] { 100 };

                //Fisso il limite a 50%--
                int[] fixedLimit = new int[] { 100, 95, 90, 85, 80, 75, 70, 65, 60, 55, 50 };
                if (percentage < fixedLimit[fixedLimit.Length - 1])
                    percentage = fixedLimit[fixedLimit.Length - 1];
                if (percentage > fixedLimit[0])
                    percentage = fixedLimit[0];

                int j = 0;
                List<int> list = new List<int>();
                for (j = 0; j < fixedLimit.Length; j++)
                {
                    if (percentage == fixedLimit[j] || (percentage - 3) >= fixedLimit[j])
                        list.Add(fixedLimit[j]);
                }

                return list.ToArray();
            }

            /// <summary>
            /// Sound, power and current are evaluated at the new speed from the first-row
            /// coefficients. For inverter fans the loop finds the first pair whose lower speed is
            /// at or below the target; for speeds 1000, 800 and 600, a target of 700 picks the pair
            /// 600/800. Each drop coefficient is then interpolated at that speed. allSpeeds must
            /// hold at least two entries, as LoadValues ensures.
            /// </summary>
            internal void LoadSpeed(int speed, int percentage)
            {
                Speed = speed;
                WorkPercentage = percentage;

                soundPower = Common.CalculatePolynomial(speed, polynomial_Sound);
                workAbsorbedPower = Common.CalculatePolynomial(speed, polynomial_Power);
                workCurrent = Common.CalculatePolynomial(speed, polynomial_Current);

                if (allSpeeds != null)
                {
                    int index = 0;
                    for (index = 0; index < (allSpeeds.Length - 1); index++)
                    {
                        if (speed >= allSpeeds[index + 1].Speed)
                            break;
                    }

                    double[] x = new double[] { allSpeeds[index + 1].Speed, allSpeeds[index].Speed };
                    for (int j = 0; j < polynomial_Drops.Length; j++)
                    {
                        polynomial_Drops[j] = Aldenex.ChillerSelector.Calculator.InterpolazioneLineare(x, new double[] { allSpeeds[index + 1].polynomial[j], allSpeeds[index].polynomial[j] }, Speed);
                    }
                }
            }
        }

        /// <summary>
        /// Price data returned by the rate lookup; LoadValues reads only the export rates and the
        /// hide flags.
        /// </summary>
        public class PriceList
        {
            public string CommercialCode { get; set; }
            public double Rate_Italy { get; set; }
            public double Rate_Export { get; set; }
            public AccessoriesList[] Accessories { get; set; }
            public class AccessoriesList
            {
                public string DeviceCode { get; set; }
                public double Rate_Italy { get; set; }
                public double Rate_Export { get; set; }
                public bool HideFromList { get; set; }
            }
        }

        public class Accessory
        {
            public string code;
            /// <summary>
            /// Zero means not selected; LoadValues reapplies only positive quantities of visible
            /// entries after a rebuild.
            /// </summary>
            public int quantity;
            public double rate;
            public bool hideFromList;
        }

        public const string PaintedFinsAccessory = "PC";
        public const string HorizontalMountAccessory = "OM";
        public const string VerticalMountAccessory = "VM";

        /// <summary>
        /// Shared by all callers, so each reload replaces the descriptions for everyone.
        /// </summary>
        public static Dictionary<string, string> AccexDescriptions = new Dictionary<string, string>();


        #region Utils
        /// <summary>
        /// Deep copy through a JSON round trip. IgnoreSerializableAttribute set to false makes
        /// [Serializable] types serialize their fields, private ones included. Replace makes
        /// deserialization build new lists instead of appending to those the constructors created.
        /// The attribute check runs before the null check, so a null source of a type without the
        /// attribute still throws.
        /// </summary>
        public static T Clone<T>(this T source)
        {
            // Don't serialize a null object, simply return the default for that object
            if (!typeof(T).IsSerializable)
            {
                throw new ArgumentException("The type must be serializable.", nameof(source));
            }
            if (ReferenceEquals(source, null)) return default(T);

            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                ContractResolver = new DefaultContractResolver { IgnoreSerializableAttribute = false },
                ObjectCreationHandling = ObjectCreationHandling.Replace
            };
            string serialized = JsonConvert.SerializeObject(source, settings);
            return JsonConvert.DeserializeObject<T>(serialized, settings);
        }

        /// <summary>
        /// The ratio is capacity divided by absorbed power; for example, 50000 over 500 gives 100,
        /// which is "B". A zero absorbed power gives infinity or NaN, and both fall through every
        /// test to "A++".
        /// </summary>
        public static string EnergyEfficiencyClass(int capacity, int absorbedPower)
        {
            //NON CI SERVE LA CLASSE…SERVE SOLO LA CAPACITY E PWR
            double eer = capacity / (double)absorbedPower;

            if (eer < 30)
                return "E";

            if (eer < 45)
                return "D";

            if (eer < 70)
                return "C";

            if (eer < 110)
                return "B";

            if (eer <= 160)
                return "A";

            if (eer <= 240)
                return "A+";
            else
                return "A++";
        }

        /// <summary>
        /// Only R410A has its own code; every other refrigerant, Water included, maps to the same
        /// other code used as a lookup key.
        /// </summary>
        public static string ConvertGasType(RefrigerantTypes refrigerant)
        {
            if (refrigerant == RefrigerantTypes.R410A)
                return "X";
            else
                return "°";
        }

        /// <summary>
        /// The dry flag takes precedence and gives Water; any code other than "X" gives R407C. A
        /// round trip from R134a through the other overload therefore returns R407C.
        /// </summary>
        public static RefrigerantTypes ConvertGasType(string refrigerant, bool isDry)
        {
            if (isDry)
                return RefrigerantTypes.Water;

            if (refrigerant == "X")
                return RefrigerantTypes.R410A;

            return RefrigerantTypes.R407C;
        }

        /// <summary>
        /// The dictionary is cleared first, so an empty lookup leaves it empty. Add throws on a
        /// repeated code, which leaves the entries added before it in place.
        /// </summary>
        public static void LoadLocalizationsForAccessories(string language)
        {
            AccexDescriptions.Clear();

            DataTable x = Loaders.LoadAccexLocalizations(language);
            if (x == null || x.Rows.Count == 0)
                return;

            foreach (DataRow row in x.Rows)
            {
                AccexDescriptions.Add(row["code"].ToString(), row["description"].ToString());
            }
        }
        #endregion
    }
}
