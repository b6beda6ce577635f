/*
 * Selects and rates an air-cooled, cooling-only chiller from a configuration code, using the
 * shared selection framework. Init binds a configuration engine and sets the working limits.
 * GetUnitData then parses the commercial code, loads catalogue values, pumps and weights, and runs
 * the calculation. The loaded values are kept in ke, and oldComCode holds the code they came from,
 * so a repeated call with the same code only recalculates. The envelope, polynomial and option
 * helpers all read size, version, model and plumbing keys from the same engine, so its commercial
 * code must be set before they are used.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Serialization;
using zentaVio;
using Utilities;
using Aldenex;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using NCalc;

namespace Selection.air_to_water
{
    /// <summary>
    /// Unit handler whose state (ke, oldComCode, volts, standby_pumps) is filled by GetUnitData and
    /// then read by TechnicalDocument, GetNotes and the calculation helpers.
    /// </summary>
    internal class TBA_1903_CO : _Base
    {
        /// <summary>
        /// Commercial code that ke was last loaded from. It is cleared on every failed load so the
        /// next call reloads instead of reusing partial data.
        /// </summary>
        private string oldComCode = string.Empty;
        private int unitVolt, nominalVolt;
        private Generic.eSelectionType selType;
        private int standby_pumps;

        /// <summary>
        /// The ".UE" suffix is stripped from the key used for database lookups, but the engine
        /// still gets the full unit_code. In Checking mode the engine binds to matches; that same
        /// flag is read back by the other Init overload.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            this.unitCode = unit_code.Replace(".UE", string.Empty);
            this.selType = sel_type;

            this.unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            this.unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
            this.unitConfig.CommercialCode = commercial_code;

            // When the engine is not linked, this class owns it and writes the commercial code
            // into it before each lookup.
            this.isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Adopts an external engine and derives the selection type from its BindToMatches flag,
        /// the reverse of the mapping in the other overload. Because isEngineLinked is true, later
        /// methods never overwrite the engine's commercial code.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            this.unitCode = engine.UnitCode.Replace(".UE", string.Empty);
            this.selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Browsing;
            this.unitConfig = engine;
            this.isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Sets the default cooling limits. In Browsing mode UpdateCoolTBS uses them as control
        /// ranges, and GetUnitData writes them as the rating reference, e.g. water in = 7 + 5 = 12
        /// and water out = 7.
        /// </summary>
        private void Setup()
        {
            this.part_load = new partLoad();

            this.COOLING_AIR_MIN = -10;
            this.COOLING_AIR_MAX = 43;
            this.COOLING_AIR = 35;

            this.COOLING_WATER_OUT_MIN = 5;
            this.COOLING_WATER_OUT_MAX = 25;
            this.COOLING_WATER_OUT = 7;
            this.COOLING_WATER_DT_MIN = 3;
            this.COOLING_WATER_DT_MAX = 10;
            this.COOLING_WATER_DT = 5;

            this.UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            this.UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingOnly;

            return;
        }

        /// <summary>
        /// Has two paths. With the same commercial code as last time, it only recalculates from the
        /// stored values. With a new code, it fully reloads catalogue data, pumps and weights. Both
        /// paths then refresh the working weight and copy ke back to unitDS. Returns false on a
        /// parse or load failure, on messages left after the copy, or on calculation errors.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            if (oldComCode == unitDS.CommercialCode)
            {
                // The engine code is re-applied because another method may have pointed the engine
                // at a different code since the last load.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                //we may need to recalculate
                if (CalculateToo)
                {
                    // Any message left in ke after this copy stops the call before recalculating,
                    // and those messages are handed back through unitDS.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                //we have to reload values
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;

                if (!this.isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                // Reading the size key is also what reveals a parse failure, which the engine
                // reports through Message.Item3.
                ke.UnitSize = unitConfig.GetKey("size");
                // Reloading stops when the code cannot be parsed. oldComCode is cleared, so a
                // later call with the same code reloads again.
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }

                // ClearData must run before the rates and LoadValues fill ke again.
                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                // Both volt values are set before LoadValues, and loadPlumbingData reads unitVolt
                // to pick the pump list.
                unitVolt = 400;
                nominalVolt = 400;

                // Each argument is a database version key built from configuration keys. The heat
                // recovery slot is empty when heat_recovery has the "°" value.
                if (!ke.LoadValues(
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"),
                    Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                    unitConfig.IsValue("heat_recovery", "°") ? string.Empty : Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
                    unitConfig.GetKey("heat_recovery"),
                    Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("refrigerant")),
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"),
                    Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                    unitConfig.GetKey("version")
                 ))
                {
                    oldComCode = string.Empty;
                    return false;
                }

                //update standard rating
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // The "_SP" suffix is added only when the technical space dimensions are not
                // empty.
                ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg", "i", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // Pumps are loaded after LoadValues because their currents are added to the FLA
                // and LRA values that it loaded.
                loadPlumbingData();

                // For coil values R, S and V, the weights are zeroed and the charges nulled. The
                // working-weight step below only runs when Weight_empty > 0, so these weights stay
                // zero.
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }
            }

            if (CalculateToo)
            {
                calcWorkingModes();
            }

            // Working weight = empty weight + water content, e.g. 1000 + 50 = 1050. If
            // heat_recovery is not "°", the recovery content is added too, or the working weight
            // is zeroed when that content is 0.
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0)
            {
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content;
                if (!(unitConfig.IsValue("heat_recovery", "°")))
                {
                    if (ke.GeneralData.RecoveryExchanger.Content == 0)
                    {
                        ke.GeneralData.Weight_working = 0;
                    }
                    else
                    {
                        ke.GeneralData.Weight_working += (int)ke.GeneralData.RecoveryExchanger.Content;
                    }
                }
            }

            unitDS = ke;
            return !ke.Messages.HasErrors();
        }
        



        /// <summary>
        /// Returns the model and version keys that select polynomial and part-load data. It gives
        /// an empty pair if Init has not run or if the code cannot be parsed; the parse check only
        /// applies when this class owns the engine.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (this.unitCode == null || this.unitConfig == null)
            {
                return Tuple.Create<string, string>(string.Empty, string.Empty);
            }

            if (!this.isEngineLinked)
            {
                this.unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create<string, string>(string.Empty, string.Empty);
                }
            }

            string part_code = unitConfig.GetKey("model");
            string part_version = unitConfig.GetKey("version");


            return Tuple.Create(part_code, part_version);
        }
        




        /// <summary>
        /// Assumes ctrls holds at least two items: the air dry-bulb box first, then the water
        /// outlet box.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!this.isEngineLinked)
            {
                this.unitConfig.CommercialCode = commercial_code;
            }

            UpdateCoolTBS(ctrls[0], ctrls[1]);
            return;
        }








        /// <summary>
        /// Envelopes are loaded locally only when the engine's code matches the requested one. A
        /// linked engine keeps its own code, so a different request falls back to the base
        /// implementation.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!this.isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }
            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }
            else
            {
                return base.GetEnvelopes(commercialCode, mode);
            }
        }




        /// <summary>
        /// Lists the unit sizes and versions that match the searched keys and the asked capacity.
        /// Each entry is the unit code paired with the unit name plus the concatenated option
        /// values. The result is empty without "air_chiller", without any efficiency key, or when
        /// no database row matches.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> availableUnits = new List<Tuple<string, string>>();
            DataTable m_dTable = null;
            List<string> availableUnitVersions = new List<string>();
            Tuple<int, int> unitsPowerRange = new Tuple<int, int>(0, 0);

            if (!searchedKeys.Contains("air_chiller"))
            {
                return availableUnits;
            }
            if (searchedKeys.Contains("version-highefficiency"))
            {
                availableUnitVersions.Add("A");
                availableUnitVersions.Add("U");
            }
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                availableUnitVersions.Add("E");
                availableUnitVersions.Add("N");
            }
            if (availableUnitVersions.Count == 0)
            {
                return availableUnits;
            }

            // Versions are converted to their database form before querying the unit range.
            for (int a = 0; a < availableUnitVersions.Count; a++)
            {
                availableUnitVersions[a] = Generic.BuildDbVersion(availableUnitVersions[a]);
            }

            // The range stays (0, 0) when no capacity is asked, and that value is passed to
            // FindUnitRange as is.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                unitsPowerRange = new Tuple<int, int>(
                    referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)
                );
            }

            m_dTable = Generic.FindUnitRange(unitCode, availableUnitVersions.ToArray(), unitsPowerRange);
            if (m_dTable == null || m_dTable.Rows.Count == 0)
            {
                return availableUnits;
            }

            // One option list is reused for all rows. Each row overwrites only the size, at index
            // 0, and the version, so the other chosen options are kept while each candidate is
            // checked.
            List<string> backupOptions = unitConfig.GetChosenOptions();
            foreach (DataRow dRow in m_dTable.Rows)
            {
                backupOptions[0] = dRow["Size"].ToString();
                backupOptions[unitConfig.GetKeyIndex("version")] = dRow["Version"].ToString();
                if (unitConfig.CheckConfiguration(backupOptions))
                {
                    availableUnits.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", backupOptions.ToArray())));
                }
            }

            return availableUnits;
        }



        /// <summary>
        /// Returns null until GetUnitData has filled ke. The pump count passed on adds
        /// standby_pumps to the duty pumps, and the plumbing label is dropped for plumbing "00".
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (this.ke == null || this.unitConfig == null)
            {
                return null;
            }

            return Generic.GetTechnicalDocument(language, this.unitConfig,
                "model", false, false, false,
                this.ke.Results.Cooling.Capacity,
                this.ke.Results.Cooling.AirExchanger.DryTemperature,
                this.ke.Results.Cooling.WaterExchanger.InletTemperature,
                this.ke.Results.Cooling.WaterExchanger.OutletTemperature,
                this.ke.GeneralData.CoolingCircuit.CircuitNumber,
                this.ke.GeneralData.CoolingCircuit.CompressorNumber,
                this.ke.GeneralData.Cooling.AirExchanger.Number,
                this.ke.GeneralData.WaterExchanger.Connections(),
                this.unitConfig.IsValue("plumbing", "00") ? null : "plumbing",
                this.ke.Results.Cooling.Pumps.Count + standby_pumps,
                this.ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                this.ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                this.ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                this.ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                this.mSystem_converter);
        }

        /// <summary>
        /// Warnings are only produced when warningOnly is true. An envelope with rules adds the
        /// operating-field alert plus a high- or low-temperature note, split at an outlet of 14. A
        /// negative air dry-bulb adds the accessory note.
        /// </summary>
        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<PageDocument.Document.baseElement> notes = new List<PageDocument.Document.baseElement>();
            if (this.ke == null)
            {
                return notes;
            }

            if (warningOnly)
            {
                if (!String.IsNullOrEmpty(this.ke.Results.Cooling.Envelopes[0].Rules))
                {
                    notes.Add(new PageDocument.Document.FormattedText(zentaVio.Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
                    if (this.ke.Results.Cooling.WaterExchanger.OutletTemperature > 14)
                    {
                        notes.Add(new PageDocument.Document.FormattedText(zentaVio.Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_TurboCor_highTemp", language)));
                    }
                    else
                    {
                        notes.Add(new PageDocument.Document.FormattedText(zentaVio.Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_TurboCor_lowTemp", language)));
                    }
                }
                if (this.ke.Results.Cooling.AirExchanger.DryTemperature < 0)
                {
                    notes.Add(new PageDocument.Document.FormattedText(String.Format(zentaVio.Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLATB")));
                }
            }

            return notes;
        }





        /// <summary>
        /// Out-of-range air values are reset to the default, e.g. 50 becomes 35 with limits
        /// -10..43. Water outlet values are clamped instead, e.g. 3 becomes 5. Values are rounded
        /// to 5 decimals before comparing, so small float noise is not counted as out of range.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox, control_item wout_tbox)
        {
            double min_val = COOLING_AIR_MIN;
            double max_val = COOLING_AIR_MAX;
            double def_val = COOLING_AIR;
            double min_wout = COOLING_WATER_OUT_MIN;
            double max_wout = COOLING_WATER_OUT_MAX;

            double val;

            // In Checking mode the limits are the outer bounds of all merged cooling envelopes.
            // Their Y axis bounds the air temperature and their X axis bounds the water outlet.
            if (this.selType == Generic.eSelectionType.Checking)
            {
                //in checking m_TBS is controlled by constructus limits and polynomials
                List<Envelope> envelopes = this.loadEnvelopes(Generic.eCalcWhere.Cooling);
                min_val = envelopes.Min(envelope => envelope.MinY());
                max_val = envelopes.Max(envelope => envelope.MaxY());
                min_wout = envelopes.Min(envelope => envelope.MinX());
                max_wout = envelopes.Max(envelope => envelope.MaxX());
            }

            val = Math.Round(tbox.value, 5);
            if (val < min_val || val > max_val)
            {
                tbox.value = def_val;
            }
            tbox.minimum_value = min_val;
            tbox.maximum_value = max_val;

            val = Math.Round(wout_tbox.value, 5);
            if (val < min_wout)
            {
                wout_tbox.value = min_wout;
            }
            if (val > max_wout)
            {
                wout_tbox.value = max_wout;
            }
            wout_tbox.minimum_value = min_wout;
            wout_tbox.maximum_value = max_wout;

            return;
        }

        /// <summary>
        /// Builds the cooling inputs, and the recovery inputs when requested, then runs the
        /// single-point calculation on ke. Unless CalculationMode is NoneMode, it also computes the
        /// part-load table and the IPLV.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater.UnitInfo cooling, recovery;
            AirToWater calculator;
        
            cooling = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            recovery = new Aldenex.ChillerSelector.AirToWater.UnitInfo();

            cooling.WaterOut_temperature = this.COOLING_WATER_OUT;
            cooling.DT = this.COOLING_WATER_DT;
            cooling.DT_min = this.COOLING_WATER_DT_MIN;
            cooling.DT_max = this.COOLING_WATER_DT_MAX;
            cooling.Kcoefficient = this.ke.GeneralData.WaterExchanger.Kcoefficient;
            cooling.Qmin = this.ke.GeneralData.WaterExchanger.MinimumFlow;
            cooling.Qmax = this.ke.GeneralData.WaterExchanger.MaximumFlow;
            cooling.Capacity = this.ke.GeneralData.Cooling.Capacity;
            cooling.Power = this.ke.GeneralData.Cooling.Power;
            cooling.Current = this.ke.GeneralData.Cooling.Current;
            cooling.Air_temperature = this.COOLING_AIR;
            cooling.coeff_capacity = this.loadPolyData(Generic.ePolyType.CoolingCapacity);
            cooling.coeff_power = this.loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            // Passing the current outlet temperature keeps only the envelopes whose rules accept
            // it (see loadEnvelopes).
            cooling.envelopes = this.loadEnvelopes(Generic.eCalcWhere.Cooling, this.ke.Results.Cooling.WaterExchanger.OutletTemperature);

            if (this.ke.Results.Recovery.ToDo)
            {
                recovery.coeff_capacity = this.loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                // Recovery stays requested only when the air dry-bulb is at least 20. Its capacity
                // polynomial is loaded just before this check.
                this.ke.Results.Recovery.ToDo = (this.ke.Results.Cooling.AirExchanger.DryTemperature >= 20);
                recovery.Capacity = this.ke.GeneralData.Recovery.Capacity;
                recovery.Power = this.ke.GeneralData.Recovery.Power;
                recovery.WaterOut_temperature = this.RECOVERY_WATER_OUT;
                recovery.DT = this.RECOVERY_WATER_DT;
                recovery.DT_min = this.RECOVERY_WATER_DT_MIN;
                recovery.DT_max = this.RECOVERY_WATER_DT_MAX;
                recovery.Kcoefficient = this.ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recovery.Qmin = this.ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recovery.Qmax = this.ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            calculator = new AirToWater(cooling, null, null, recovery, this.nominalVolt, this.unitVolt, this.ke.CalculationRule);
            calculator.IsVBlock = true;
            calculator.SkipStatusOnErrors = SkipStatusOnErrors;

            // Run works on ke directly. Its messages are appended to ke so that the HasErrors
            // check in GetUnitData sees them.
            calculator.Run(ke);
            DCPXon = calculator.IsDCPactive;
            this.ke.Messages.AddRange(calculator.Messages);

            if (this.CalculationMode == SelectionCalculationMode.NoneMode)
            {
                return;
            }

            Tuple<string, string> keys = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, this.unitConfig.CommercialCode);
            // Part load is calculated only when the single-point cooling result has a good status
            // and part-load data exists for this size, model and version.
            if (ke.Results.Cooling.Status && Aldenex.ChillerSelector.partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling))
            {
                //if COOLING is not in error state and we can calculate partload, then do it
                //NOTE: flow compensation is 1 because all the dt are aleady changed in unitDS during single point calc
                calculator.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, keys.Item1, keys.Item2, this.COOLING_WATER_DT, 1, double.NaN);
            }
            // If the first row has a water DT of 0, it takes the flow from the single-point result
            // before part_load.Calculate uses the table.
            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                {
                    //it happens with RG series
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
                }
                this.part_load.Calculate(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, ke.Results.Cooling.PartLoadData,
                                         ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, this.COOLING_WATER_DT,
                                         ke.GeneralData.WaterExchanger.Kcoefficient, 1, ObjectExtensions.DeepCopy(ke.Results.Cooling.Pumps),
                                         partLoad.OperatingMode.Cooling, this.ke.CalculationRule);
                //manually adding the 100% values as workaround to a possible inconsistency of line 100 in part_load_data_2021
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    // A 100% row is overwritten with the single-point capacity, power and COP, so
                    // the full-load row matches the main result.
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            // IPLV is computed whenever CalculationMode is not NoneMode, even when part load was
            // skipped. It uses the 50 Hz AHRI rule.
            ke.GeneralData.Cooling.IPLV = this.part_load.IPLV(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2,
                ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, this.COOLING_WATER_DT,
                ke.GeneralData.WaterExchanger.Kcoefficient,
                ObjectExtensions.DeepCopy(ke.Results.Cooling.Pumps), Generic.AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Each of the named polynomial types is evaluated at the current air dry-bulb; any other
        /// type gets NaN. The keys come from PolynomialSearchKeys, so the engine must already hold
        /// the unit's code.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double m_TBS;
            Tuple<string, string> keys = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, this.unitConfig.CommercialCode);

            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    m_TBS = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case Generic.ePolyType.PartialRecoveryCapacity:
                    m_TBS = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                default:
                    m_TBS = double.NaN;
                    break;
            }

            return Generic.LoadPolynomial(this.unitCode, this.unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0, m_TBS);
        }

        /// <summary>
        /// Resets standby_pumps, then returns at once for plumbing "00". Otherwise it loads pumps
        /// for the model and plumbing at unitVolt.
        /// </summary>
        private void loadPlumbingData()
        {
            standby_pumps = 0;
            if (unitConfig.IsValue("plumbing", "00"))
            {
                return;
            }

            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, null, unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);
            // For plumbing codes starting with D or J, every loaded pump is counted as a standby
            // pump as well, so TechnicalDocument reports twice the list size.
            if (unitConfig.GetKey("plumbing").StartsWith("D") || unitConfig.GetKey("plumbing").StartsWith("J"))
            {
                //manage standby pumps
                standby_pumps = ke.Results.Cooling.Pumps.Count;
            }
            foreach (pumpData data in ke.Results.Cooling.Pumps)
            {
                //add FLA current whenever it is available
                if (ke.GeneralData.Electrics.FLA > 0)
                {
                    ke.GeneralData.Electrics.FLA += data.MaximumInputCurrent;
                }
                if (ke.GeneralData.Electrics.LRA > 0)
                {
                    ke.GeneralData.Electrics.LRA += data.MaximumInputCurrent;
                }
            }

            // A non-clearable PumpMissedMatch message makes GetUnitData return false through
            // HasErrors.
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new Generic.CalculationMessage()
                {
                    message = Generic.eCalcMessages.PumpMissedMatch,
                    Clearable = false
                });
            }
        }

        /// <summary>
        /// Has two modes. With NaN it returns one merged copy per noise tag, for drawing and for
        /// the limits in UpdateCoolTBS. With a temperature it returns the envelopes with no rules
        /// plus those whose rule expression is true for that outlet temperature.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode, double waterOutletTemperature = double.NaN)
        {
            List<Envelope> allEnv = Generic.LoadEnvelopes(this.unitCode, this.unitConfig.GetKey("size"), this.unitConfig.GetKey("version"), operationMode);
            if (Double.IsNaN(waterOutletTemperature))
            {
                //used for envelope picture drawing, so we need them all
                List<Envelope> outEnvs = new List<Envelope>();
                Envelope[] envs;

                // At most the first two envelopes per tag are merged; MergeWith appends the second
                // to the first. A tag with no envelopes adds nothing.
                envs = allEnv.Where(env => env.Tag == "highNoise").ToArray();
                if (envs.Length > 1)
                {
                    envs[0].MergeWith(envs[1]); //append B to A
                }
                if (envs.Length > 0)
                {
                    // The merged result is deep copied, so callers get their own copy.
                    outEnvs.Add(ObjectExtensions.DeepCopy(envs[0]));
                }
                envs = allEnv.Where(env => env.Tag == "lowNoise").ToArray();
                if (envs.Length > 1)
                {
                    envs[0].MergeWith(envs[1]);
                }
                if (envs.Length > 0)
                {
                    outEnvs.Add(ObjectExtensions.DeepCopy(envs[0]));
                }
                envs = allEnv.Where(env => env.Tag == "xla").ToArray();

                if (envs.Length > 1)
                {
                    envs[0].MergeWith(envs[1]); //append B to A
                }
                if (envs.Length > 0)
                {
                    outEnvs.Add(ObjectExtensions.DeepCopy(envs[0]));
                }

                return outEnvs;
            }

            NCalc.Expression exp;
            List<Envelope> availableEnv = new List<Envelope>();

            foreach (Envelope env in allEnv)
            {
                if (String.IsNullOrEmpty(env.Rules))
                {
                    availableEnv.Add(env);
                }
                else
                {
                    // The rules are an NCalc expression that reads the outlet temperature through
                    // the parameter "two". Its result is cast to bool, so a rule must evaluate to
                    // a boolean.
                    exp = new NCalc.Expression(env.Rules);
                    exp.Parameters["two"] = waterOutletTemperature;

                    if ((bool)exp.Evaluate())
                    {
                        availableEnv.Add(env);
                    }
                }
            }
            return availableEnv;
        }

    }
}
