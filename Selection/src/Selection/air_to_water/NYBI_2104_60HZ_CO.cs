/*
 * Selects and rates one air-cooled, cooling-only chiller from a commercial code. Init either
 * builds its own configuration engine or adopts a linked one, and Setup fills in default and limit
 * temperatures. GetUnitData caches the loaded unit data in ke, with oldComCode recording which
 * code it holds. A new code triggers a database load keyed by power supply, fan group, heat
 * recovery and version, plus sound and weight adjustments. A repeated code only copies the cached
 * data. calcWorkingModes then feeds polynomials and envelopes into an AirToWater calculation, so
 * Init must precede GetUnitData, and GetUnitData must precede the document and notes methods that
 * read ke.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using Aldenex.Configurator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using PageDocument;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;

namespace Selection.air_to_water
{
    internal class NYBI_2104_60HZ_CO : _Base
    {
        #region "Constants"

        #endregion

        #region "Fields"
        /// <summary>
        /// Commercial code whose data is currently held in ke. Empty means nothing valid is loaded,
        /// so the next GetUnitData call reloads. It is cleared on every parse or load failure.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// Supply voltage chosen from the power_supply key in GetUnitData and passed to AirToWater
        /// in calcWorkingModes. It stays 0 until a code has been loaded.
        /// </summary>
        private int unitVolt;

        /// <summary>
        /// Always set to the same value as unitVolt by each power_supply case.
        /// </summary>
        private int nominalVolt;

        /// <summary>
        /// Checking when the engine binds to matches, otherwise Normal. Both Init overloads set it.
        /// </summary>
        private Generic.eSelectionType selType;

        /// <summary>
        /// Upper end of the available fan pressure range. It is the second x point of the sound
        /// interpolation and the maximum offered by UpdateAirHeads.
        /// </summary>
        private const double MAX_AIR_HEADS = 260;
        #endregion

        /// <summary>
        /// Builds a private configuration engine from the full unit_code, so isEngineLinked is
        /// false and later calls push commercial codes into it. Only unitCode, which is used for
        /// database lookups, loses the ".NA" suffix. BindToMatches is on only for Checking
        /// selections.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".NA", string.Empty);
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Adopts an engine owned elsewhere. With isEngineLinked true, no method here overwrites
        /// its CommercialCode. The selection type is derived back from BindToMatches.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".NA", string.Empty);
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Normal;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }
        
        /// <summary>
        /// Called last by both Init overloads, so part_load is recreated on every Init.
        /// </summary>
        private void Setup()
        {
            part_load = new Aldenex.ChillerSelector.partLoad();
            COOLING_AIR_MIN = (double)-10;
            COOLING_AIR_MAX = (double)46;
            COOLING_AIR = (double)35;
            COOLING_WATER_OUT_MIN = (double)4;
            COOLING_WATER_OUT_MAX = (double)18;
            // With the DT below, the default cooling inlet set in GetUnitData is 6.7 + 5.56 =
            // 12.26.
            COOLING_WATER_OUT = 6.7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = (double)10;
            COOLING_WATER_DT = 5.56;
            RECOVERY_WATER_OUT_MIN = (double)40;
            RECOVERY_WATER_OUT_MAX = (double)55;
            RECOVERY_WATER_OUT = (double)45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = (double)15;
            RECOVERY_WATER_DT = (double)5;
            // unit info
            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingOnly;
            UnitInfo.DisableEN14511 = true;
        }

        /// <summary>
        /// Returns false on a parse or load failure, or when the cached copy reports messages.
        /// Otherwise it returns true unless ke holds errors after calculation. On the paths that
        /// reach the end, unitDS is assigned from ke.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // il valore delle eventuali colonne aggiuntive fan_group S e accessibility D devono essere copiate dal precedente unitDS
            // le pompe devono essere copiate dal precedente unitDS
            if (oldComCode == unitDS.CommercialCode)
            {
                // Same code as the cached one: the database load is skipped and only the engine's
                // code is refreshed when it is not linked.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Refreshes the caller's data from cached ke. Any message here stops before
                    // calcWorkingModes and is handed back in unitDS.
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
                // New code: ke starts from the caller's data. oldComCode is recorded before
                // loading, so every failure below must clear it again.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                // Read before the parse check; on a parse error the size may be stale, but the
                // method returns immediately anyway.
                ke.UnitSize = unitConfig.GetKey("size");

                // A code that cannot be parsed leaves ke unloaded, so oldComCode is cleared and
                // the next call reloads.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                } // ERRORE: Sul codice commerciale da cui estraggo i dati della macchina

                // Data is cleared only once the code is known to parse, so a bad code leaves ke
                // untouched.
                ke.ClearData();

                // Any key other than 6, 8 or 9, including an empty one, falls to 460.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "6":
                        unitVolt = 230;
                        nominalVolt = 230;
                        break;
                    case "8":
                        unitVolt = 575;
                        nominalVolt = 575;
                        break;
                    case "9":
                        unitVolt = 208;
                        nominalVolt = 208;
                        break;
                    default: // Case "5"
                        unitVolt = 460;
                        nominalVolt = 460;
                        break;
                }

                // The third argument is blanked when heat_recovery is "°", while other
                // heat_recovery arguments pass the key as is. The database version string is built
                // from fan group and power supply. A false result clears oldComCode so the next
                // call retries the load.
                if (!ke.LoadValues(unitConfig.GetKey("power_supply"), unitConfig.GetKey("fan_group"), string.Empty, unitConfig.IsValue("heat_recovery", "°") ? "" : unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("heat_recovery"), string.Empty, zentaVio.Generic.BuildDbVersion(new[] { unitConfig.GetKey("fan_group"), unitConfig.GetKey("power_supply") }), string.Empty, unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")))
                {
                    oldComCode = string.Empty;
                    return false;
                }

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Reference inlet is outlet plus DT, for example 6.7 + 5.56 = 12.26.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                string jsonEdit = "MonoVBlock{0}.jpg";
                // Gives "MonoVBlock.jpg", or "MonoVBlock_SP.jpg" when the technical space is not
                // empty.
                ke.GeneralData.Dimensions.DrawingName = string.Format(jsonEdit, ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // ventilatori:
                if (ke.Results.FanRequestedAvailablePressure > 0)
                {
                    // Each sound value is treated as a line over fan pressure. At 0 the value is
                    // the stored nominal one, and at MAX_AIR_HEADS it comes from the diagram. The
                    // line is then evaluated at the requested pressure.
                    double[] xAxis = { 0.0, MAX_AIR_HEADS };
                    double[] yAxis = new double[2];
                    // Entry 0 pairs with the total power and entry j+1 with spectrum band j, so
                    // the diagram must hold one more value than the spectrum.
                    double[] sound = zentaVio.Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, "80", "0");
                    SoundData sd = ke.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.Nominal);

                    yAxis[0] = sd.Power;
                    yAxis[1] = sound[0];
                    sd.Power = InterpolazioneLineare(xAxis, yAxis, ke.Results.FanRequestedAvailablePressure);
                    for (int j = 0; j <= sd.Spectrum.spectrum.Length - 1; j++)
                    {
                        yAxis[0] = sd.Spectrum.spectrum[j];
                        yAxis[1] = sound[j + 1];
                        sd.Spectrum.spectrum[j] = InterpolazioneLineare(xAxis, yAxis, ke.Results.FanRequestedAvailablePressure);
                    }

                    // Runs once after power and every band have been replaced.
                    sd.BoxMethod(ke.GeneralData.Dimensions);
                }

                // se la batteria è in 316 con rivestimento i pesi vengono resettati

                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }
            }

            // Runs on both branches; on the cached branch only when the copy raised no messages.
            if (CalculateToo)
                calcWorkingModes();

            // Working weight is empty weight plus water content, each content truncated to int.
            // For example, 1200 + 45.8 gives 1245. When heat_recovery is not "°", a recovery
            // content of 0 zeroes the result instead of adding it.
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0d)
            {
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content;
                if (!unitConfig.IsValue("heat_recovery", "°"))
                {
                    if (ke.GeneralData.RecoveryExchanger.Content == 0d)
                        ke.GeneralData.Weight_working = 0;
                    else
                        ke.GeneralData.Weight_working += (int)ke.GeneralData.RecoveryExchanger.Content;
                }
            }

            unitDS = ke;

            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the model key and an always empty version, or an empty pair before Init or on a
        /// parse error. When unlinked, it also reassigns the engine's code, so callers see the
        /// engine switched to commercialCode.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;

                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }

            string model = unitConfig.GetKey("model");
            string version = string.Empty;
            return Tuple.Create(model, version);
        }

        #region "Options handling"

        /// <summary>
        /// Only the first control is read, so ctrls must hold at least one item.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            // air/water: update key
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;

            // air/water: update airheads max value
            UpdateAirHeads(ctrls[0]);
        }

        /// <summary>
        /// Uses this unit's envelopes when the engine holds the requested code, otherwise the base
        /// lookup. A linked engine on another code takes the base path.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode);
            else
                return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Returns nothing unless "air_chiller" is searched. Without an asked capacity, the range
        /// stays (0, 0). Each size row is tried with every fan_group option. A combination is
        /// listed when the configuration is valid and the cooling water outlet temperature lies
        /// within the size's cooling envelope x-axis.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> list = new List<Tuple<string, string>>();
            Tuple<int, int> capacity = new Tuple<int, int>(0, 0);
            DataTable dt;

            if (!searchedKeys.Contains("air_chiller"))
                return list;

            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                capacity = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100), referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));

            dt = Generic.FindUnitRange(this.unitCode, null, capacity, null);
            if (dt == null || dt.Rows.Count == 0)
                return list;

            var keys = unitConfig.GetChosenOptions();
            foreach (DataRow r in dt.Rows)
            {
                // Slot 0 is overwritten with the size, while the envelope lookup reads the slot
                // returned for "size". The same keys list is mutated on every iteration.
                keys[0] = r["Size"].ToString();
                foreach (string alt in unitConfig.GetKeyOptionList("fan_group"))
                {
                    keys[unitConfig.GetKeyIndex("fan_group")] = alt;
                    if (unitConfig.CheckConfiguration(keys) && loadEnvelopes(keys[unitConfig.GetKeyIndex("size")], string.Empty, Generic.eCalcWhere.Cooling).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                        list.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", keys.ToArray())));
                }
            }

            return list;
        }

        /// <summary>
        /// Fan speed control is reported for every configuration.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            return true;
        }
        #endregion

        #region "Documents functions"

        /// <summary>
        /// Null until GetUnitData has loaded ke. The figures come from the last calculation stored
        /// in ke.
        /// </summary>
        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke is null || unitConfig is null)
                return null;

            bool withWL = false;
            bool withSH = false;

            return zentaVio.Generic.GetTechnicalDocument(language, unitConfig, "model", withWL, withSH, false, ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature, ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(), null, 0, 0, 0d, 0, 0d, mSystem_converter);
        }

        /// <summary>
        /// Warning mode adds at most one note: no recovery capacity when heat_recovery is "D" and
        /// recovery was not done. calcWorkingModes clears recovery below a dry air temperature of
        /// 20. Full mode builds a four-row part-load table from the efficiency diagram.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> notes = new List<baseElement>();
            FloatingDot conv = new FloatingDot();
            double[] eff;
            Table t;
            TableRow r;

            if (ke is null)
                return notes;

            // Only warnings notes
            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                    notes.Add(new FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));

                return notes;
            }

            // Standard notes (complete list)
            eff = GetEfficiencyData("0", "0");
            // Entries 1 to 4 fill the four rows (entry 0 feeds IPLV). If any of them is zero, the
            // table is dropped and an empty list is returned.
            if (eff[1] == 0 || eff[2] == 0 || eff[3] == 0 || eff[4] == 0)
                return notes;

            conv.SetConversions(mSystem_converter);
            conv.SetLocalization(language);
            conv.ParseCertifications(ke.Certifications);

            t = new Table(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "PartLoad_Title", language));
            t.Margin = new System.Windows.Forms.Padding(0, 0, 0, 25);
            t.BorderedRows = true;
            t.ShowHeaderText = true;
            t.Columns.Add(new TableTextColumn("step", 25, StringAlignment.Center));
            t.Columns.Add(new TableTextColumn("air", 25, StringAlignment.Center));
            t.Columns.Add(new TableTextColumn("weight", 25, StringAlignment.Center));
            t.Columns.Add(new TableTextColumn("eer", 25, StringAlignment.Center));
            t.Columns[0].HeaderText = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "PartLoad_LoadSteps", language);
            t.Columns[0].HeaderUnit = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "MSU_Percentage", language);
            // Converting 1 only sets conv.Symbol for the header unit; the same trick is repeated
            // for the EER column.
            conv.Convert(1d, FloatingDot.Units.AirTemperature);
            t.Columns[1].HeaderText = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "tempAir", language);
            t.Columns[1].HeaderUnit = conv.Symbol;
            t.Columns[2].HeaderText = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
            t.Columns[2].HeaderUnit = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "MSU_Percentage", language);
            conv.Convert(1d, FloatingDot.Units.CoolingCOP_chiller);
            t.Columns[3].HeaderText = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "EER", language);
            t.Columns[3].HeaderUnit = conv.Symbol;

            r = t.NewRow();
            r[0].Cell.Add("100");
            // Each row pairs a fixed load step, air temperature and weight with one diagram entry.
            // Only the temperature and EER pass through the unit conversion.
            conv.Convert(35d, FloatingDot.Units.AirTemperature);
            r[1].Cell.Add(conv.ToString());
            r[2].Cell.Add("1");
            conv.Convert(eff[1], FloatingDot.Units.CoolingCOP_chiller);
            r[3].Cell.Add(conv.ToString());
            t.Rows.Add(r);

            r = t.NewRow();
            r[0].Cell.Add("75");
            conv.Convert(26.65, FloatingDot.Units.AirTemperature);
            r[1].Cell.Add(conv.ToString());
            r[2].Cell.Add("42");
            conv.Convert(eff[2], FloatingDot.Units.CoolingCOP_chiller);
            r[3].Cell.Add(conv.ToString());
            t.Rows.Add(r);

            r = t.NewRow();
            r[0].Cell.Add("50");
            conv.Convert(18.35, FloatingDot.Units.AirTemperature);
            r[1].Cell.Add(conv.ToString());
            r[2].Cell.Add("45");
            conv.Convert(eff[3], FloatingDot.Units.CoolingCOP_chiller);
            r[3].Cell.Add(conv.ToString());
            t.Rows.Add(r);

            r = t.NewRow();
            r[0].Cell.Add("25");
            conv.Convert(12.8, FloatingDot.Units.AirTemperature);
            r[1].Cell.Add(conv.ToString());
            r[2].Cell.Add("12");
            conv.Convert(eff[4], FloatingDot.Units.CoolingCOP_chiller);
            r[3].Cell.Add(conv.ToString());
            t.Rows.Add(r);

            notes.Add(t);

            return notes;
        }

        #endregion

        #region "Other functions"
        /// <summary>
        /// Allowed range is 0 to MAX_AIR_HEADS, or 0 to 0 for fan group J. A value outside the
        /// range, or a control with no bounds yet, resets to 0. For example, 300 becomes 0, and 120
        /// with J becomes 0.
        /// </summary>
        private void UpdateAirHeads(control_item tbox)
        {
            double min, max, _default, x;

            // cerco le prevalenze minime, massime e default del ventilatore
            min = 0d;
            max = MAX_AIR_HEADS;
            _default = 0;

            // clampo il valore dentro il range di default
            x = System.Math.Round(tbox.value, 5);
            if (unitConfig.IsValue("fan_group", "J"))
                max = 0;
            if (x < min | x > max | !tbox.minimum_value.HasValue | !tbox.maximum_value.HasValue)
                tbox.value = _default;

            // update estremi
            tbox.minimum_value = min;
            tbox.maximum_value = max;


        }

        /// <summary>
        /// Builds cooling input a, plus recovery input g, which stays default when no recovery is
        /// requested. It runs AirToWater on ke, appends its messages, and sets IPLV from diagram
        /// entry 0. Part load is skipped when CalculationMode is None.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater.UnitInfo a;
            AirToWater.UnitInfo g;

            a = new AirToWater.UnitInfo();
            a.Capacity = ke.GeneralData.Cooling.Capacity;
            a.Power = ke.GeneralData.Cooling.Power;
            a.Current = ke.GeneralData.Cooling.Current;
            a.Air_temperature = COOLING_AIR;
            a.WaterOut_temperature = COOLING_WATER_OUT;
            a.DT = COOLING_WATER_DT;
            a.DT_min = COOLING_WATER_DT_MIN;
            a.DT_max = COOLING_WATER_DT_MAX;
            a.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            a.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            a.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            // The polynomials read the dry air temperature already stored in ke.Results, so it
            // must be set before this runs.
            a.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            a.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            a.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            g = new AirToWater.UnitInfo();
            if (ke.Results.Recovery.ToDo)
            {
                g.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                // The recovery polynomial is loaded before the flag can be cleared. For example,
                // at a dry temperature of 18 recovery is switched off, but g is still filled.
                ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20d;
                g.Capacity = ke.GeneralData.Recovery.Capacity;
                g.Power = ke.GeneralData.Recovery.Power;
                g.WaterOut_temperature = RECOVERY_WATER_OUT;
                g.DT = RECOVERY_WATER_DT;
                g.DT_min = RECOVERY_WATER_DT_MIN;
                g.DT_max = RECOVERY_WATER_DT_MAX;
                g.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                g.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                g.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            AirToWater airToWater = new AirToWater(a, null, null, g, 0d, ke.Results.FanRequestedAvailablePressure, nominalVolt, unitVolt, ke.CalculationRule);
            // Fan group M marks the fans as ducted axial.
            if (unitConfig.IsValue("fan_group", "M"))
            {
                airToWater.DuctedFan = true;
                airToWater.IsAxialDucted = true;
            }

            airToWater.IsVBlock = true;
            airToWater.SkipStatusOnErrors = SkipStatusOnErrors;
            airToWater.Run(ke);
            this.DCPXon = airToWater.IsDCPactive;
            ke.Messages.AddRange(airToWater.Messages);

            // SET EER
            ke.GeneralData.Cooling.IPLV = GetEfficiencyRatio();

            if (CalculationMode == SelectionCalculationMode.None)
                return;

            // part load calc
            Tuple<string, string> keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            // The first part-load entry is overwritten with nominal capacity and power before the
            // part-load calculation uses the list.
            if (ke.Results.Cooling.PartLoadData.Count > 0)
            {
                ke.Results.Cooling.PartLoadData[0].Capacity = ke.GeneralData.Cooling.Capacity;
                ke.Results.Cooling.PartLoadData[0].Power = ke.GeneralData.Cooling.Power;
                part_load.Calculate4AHRI(this.unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, ke.Results.Cooling.PartLoadData, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling);
            }
        }

        /// <summary>
        /// Every handled type uses the cooling dry air temperature, and any other type gets NaN.
        /// The keys come from PolynomialSearchKeys, which reassigns an unlinked engine's code.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double airTemperature;
            Tuple<string, string> keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType)
            {
                case Generic.ePolyType.CoolingAbsorbed:
                case Generic.ePolyType.CoolingCapacity:
                    {
                        airTemperature = ke.Results.Cooling.AirExchanger.DryTemperature;
                        break;
                    }

                case Generic.ePolyType.PartialRecoveryCapacity:
                    {
                        airTemperature = ke.Results.Cooling.AirExchanger.DryTemperature;
                        break;
                    }

                default:
                    {
                        airTemperature = double.NaN;
                        break;
                    }
            }

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0, airTemperature, 0);
        }

        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), string.Empty, operationMode);
        }

        /// <summary>
        /// The version is empty for every caller in this class.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode)
        {
            return Generic.LoadEnvelopes(this.unitCode, unitSize, unitVersion, operationMode);
        }

        /// <summary>
        /// Entry 0 of the efficiency diagram becomes the IPLV.
        /// </summary>
        private double GetEfficiencyRatio()
        {
            return GetEfficiencyData("0", "0")[0];
        }

        /// <summary>
        /// Both callers pass "0", "0", and the diagram is looked up by unit code and size.
        /// </summary>
        private double[] GetEfficiencyData(string curve_type, string sp_type)
        {
            return Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, curve_type, sp_type);
        }

        #endregion
    }
}
