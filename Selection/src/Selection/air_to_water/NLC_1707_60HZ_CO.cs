/*
 * Configures and calculates one ducted, cooling-only air-cooled chiller family for the selection
 * tool. Init stores the unit code and configuration engine, and Setup fills in the default
 * temperatures, their limits, the unit flags and the thermostatic valve table. GetUnitData parses
 * a commercial code once, caching it in oldComCode, and loads catalogue values, voltages and pumps
 * into ke. On request it runs calcWorkingModes, which feeds polynomial coefficients and envelopes
 * into the AirToWater calculator. UpdateOptions, GetEnvelopes and GetAvailableUnits share one
 * envelope loader, whose dropping of a leading envelope must stay in step with the fanHeads
 * indexing in UpdateAirHeads. GetNotes and TechnicalDocument only read what GetUnitData left in
 * ke.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace Selection.air_to_water
{
    internal class NLC_1707_60HZ_CO : _Base
    {
        //Unit properties
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Commercial code last fully loaded into ke. GetUnitData skips the parse and catalogue
        /// load when the incoming code matches it, and resets it to empty on a load failure so that
        /// the next call reloads.
        /// </summary>
        private string oldComCode = string.Empty;

        //Thermostatic valve properties
        private readonly Aldenex.ChillerSelector.Calculator.ThermostaticValveCollection tValves = new Aldenex.ChillerSelector.Calculator.ThermostaticValveCollection();

        //User Control properties
        private zentaVio.Generic.eSelectionType selType;
        /// <summary>
        /// Set by loadPlumbingData and added to the running pump count that TechnicalDocument
        /// reports.
        /// </summary>
        private int standby_pumps = 0;
        /// <summary>
        /// Null until GetUnitData or UpdateOptions loads it for the current size and power supply.
        /// </summary>
        private double[] fanHeads;

        /// <summary>
        /// Builds a configuration engine owned by this object, so later methods may push commercial
        /// codes into it. "ABC.NA" gives unitCode "ABC", while the engine still receives the full
        /// "ABC.NA".
        /// </summary>
        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
        {
            this.unitCode = unit_code.Replace(".NA", string.Empty);
            this.selType = sel_type;
            this.unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            // Init(engine) reads this flag back to rebuild selType, so the two stay consistent
            // across both overloads.
            this.unitConfig.BindToMatches = sel_type == zentaVio.Generic.eSelectionType.Checking;
            this.unitConfig.CommercialCode = commercial_code;
            // False lets GetUnitData, PolynomialSearchKeys, UpdateOptions and GetEnvelopes write
            // CommercialCode into the engine.
            this.isEngineLinked = false;
            Setup();
        }
        /// <summary>
        /// Wraps an engine set up elsewhere: the selection type is inferred from BindToMatches, and
        /// with isEngineLinked true no method here changes that engine's CommercialCode.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            this.unitCode = engine.UnitCode.Replace(".NA", string.Empty);
            this.selType = engine.BindToMatches ? zentaVio.Generic.eSelectionType.Checking : zentaVio.Generic.eSelectionType.Selection;
            this.unitConfig = engine;
            this.isEngineLinked = true;
            Setup();
        }
        /// <summary>
        /// Called at the end of both Init overloads, after unitCode and unitConfig are set.
        /// </summary>
        private void Setup()
        {
            //API member object for calculation
            this.part_load = new Aldenex.ChillerSelector.partLoad();

            // Cooling defaults and limits: air 35 within -10..46, water outlet 6.67 within -8..18,
            // water ΔT 5.56 within 3..10. UpdateCoolTBS and UpdateCoolTWout fall back to these
            // defaults when a control value is out of range.
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 46;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = -8;
            COOLING_WATER_OUT_MAX = 18;
            COOLING_WATER_OUT = 6.67;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5.56;
            // Recovery outlet and ΔT defaults and limits; calcWorkingModes copies them into the
            // recovery inputs.
            RECOVERY_WATER_OUT_MIN = 35;
            RECOVERY_WATER_OUT_MAX = 55;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;
            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingOnly;
            UnitInfo.DisableEN14511 = true;
            // The ducted flags go with the DuctedFan setting and the requested fan pressure that
            // calcWorkingModes hands to the calculator.
            UnitInfo.IsDucted = true;
            UnitInfo.HasAirStaticPressure = true;

            // "°" and "X" get the same arguments. "Z" is the only entry built from an array;
            // UpdateCoolTWout reads its first two slicers as the lower and upper water outlet
            // limits.
            tValves.Add(new Aldenex.ChillerSelector.Calculator.ThermostaticValve("°", 4, 1));
            tValves.Add(new Aldenex.ChillerSelector.Calculator.ThermostaticValve("X", 4, 1));
            tValves.Add(new Aldenex.ChillerSelector.Calculator.ThermostaticValve("Y", 0, 0));
            tValves.Add(new Aldenex.ChillerSelector.Calculator.ThermostaticValve("Z", new double[] { 0, 4 }, 1));
        }
        /// <summary>
        /// Returns true when ke holds no error message. A repeated commercial code reuses the
        /// catalogue data already in ke. A new code triggers the full parse, load and pump
        /// selection. With CalculateToo false on an unchanged code, the stored data is just handed
        /// back.
        /// </summary>
        public override bool GetUnitData(ref Aldenex.ChillerSelector.Calculator.sAWchiller unitDS, bool CalculateToo = true)
        {
            if (oldComCode == unitDS.CommercialCode)
            {
                // Other methods may have switched an unlinked engine to another code since the
                // last call, so it is set back here.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // loadPlumbingData does not run on this path. Messages raised while copying
                    // are returned on unitDS and stop the call before any calculation.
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
                // From here ke holds the incoming data set. oldComCode is set early, so each
                // failure below has to clear it again.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;
                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                // The size lookup is the first read after the code change, so the parse error from
                // setting the code is checked right after it.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    // An empty cache forces the next call down the full load path again instead of
                    // reusing a half-loaded ke.
                    oldComCode = string.Empty;
                    return false;
                }
                ke.ClearData();

                // "6" gives 230, "8" gives 575, "9" gives 208, and any other key gives 460. The
                // voltage has to be known before loadPlumbingData, which picks pumps by unitVolt.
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
                    default:
                        unitVolt = 460;
                        nominalVolt = 460;
                        break;
                }
                // When heat_recovery is "°", the fourth argument is an empty string while the
                // fifth still carries the raw key. A false result leaves oldComCode empty.
                if (!ke.LoadValues(unitConfig.GetKey("power_supply"), unitConfig.GetKey("power_supply"), unitConfig.GetKey("plumbing"), unitConfig.IsValue("heat_recovery", "°") ? "" : unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("heat_recovery"), string.Empty, unitConfig.GetKey("power_supply")
                    , string.Empty, unitConfig.GetKey("plumbing"), string.Empty))
                {
                    oldComCode = string.Empty;
                    return false;
                }
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Reference inlet is outlet plus ΔT: 6.67 + 5.56 = 12.23 with the Setup defaults.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // fanHeads holds the maximum external static pressure per envelope; UpdateAirHeads
                // indexes it, so it must be loaded before that runs.
                fanHeads = zentaVio.Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("power_supply"), "1", "0");
                // Same default 120 and ceiling 400 that UpdateAirHeads uses outside checking mode.
                ke.GeneralData.Cooling.AirExchanger.NominalStaticPressure = 120;
                ke.GeneralData.Cooling.AirExchanger.MaximumStaticPressure = 400;
                // Gives "NLC.jpg" when the technical space is empty and "NLC_SP.jpg" otherwise.
                ke.GeneralData.Dimensions.DrawingName = string.Format("NLC{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                // Runs after LoadValues and the voltage switch, because it adds pump currents to
                // the electrical data just loaded and selects pumps by unitVolt.
                loadPlumbingData();

                // Secondo disposizioni dell'ufficio tecnico il peso dell'unità con coil R (LCZ) ed S (ICZ) deve essere riportato a 0
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    // With Weight_empty at 0, the working weight step further down is skipped, so
                    // both weights stay 0 in the returned data.
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }
            // calcola le condizioni di lavoro se richiesto
            if (CalculateToo)
            {
                // This check uses the recovery inlet temperature already present in ke. A false
                // return here also skips calcWorkingModes and the weight step.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    // se applicazione snow-melting o glycol, la temperatura del recupero dev'essere verificata di almeno 35°C
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                        {
                            unitDS.Messages.Add(new zentaVio.Generic.CalculationMessage { where = zentaVio.Generic.eCalcWhere.Recovery, message = zentaVio.Generic.eCalcMessages.TooLowInletTemp_Recovery });
                            return false;
                        }

                        // A passing inlet still attaches a localized reminder note to the recovery
                        // results.
                        ke.Results.Recovery.Messages.Add(new Tuple<zentaVio.Generic.ResourceManagers, string>(zentaVio.Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }
                calcWorkingModes();
            }

            // somma del peso netto + l'acqua contenuta nello scambiatore principale (più quella nello scambiatore di recupero)
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0)
            {
                // Example: Weight_empty 1500 with a main exchanger content of 40.9 gives 1540,
                // because the content is cast to int before adding.
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content;

                if (!unitConfig.IsValue("heat_recovery", "°"))
                {
                    // se il contenuto dello scambiatore di recupero è zero soluzione aggiunta con Glicole, annulla peso in funzionamento
                    if (ke.GeneralData.RecoveryExchanger.Content == 0)
                    {
                        ke.GeneralData.Weight_working = 0;
                    }
                    else
                    {
                        // Example: continuing from 1540, a recovery content of 12 gives 1552.
                        ke.GeneralData.Weight_working += (int)ke.GeneralData.RecoveryExchanger.Content;
                    }
                }
            }
            // Cleared on every path that reaches here, after calcWorkingModes has already copied
            // it into the cooling inputs as FanPower.
            ke.GeneralData.Cooling.AirExchanger.Power = 0;
            // Hands the updated data set back through the ref parameter, including the messages
            // added during calculation.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }
        /// <summary>
        /// Returns the model and version keys used to look up polynomials; mode is not read. Both
        /// parts are empty when no unit or engine is set, or when an unlinked engine cannot parse
        /// commercialCode. A linked engine keeps its own code and ignores commercialCode.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null | unitConfig == null) { return Tuple.Create(string.Empty, string.Empty); }

            if (!isEngineLinked)
            {
                this.unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }

            string search_key = unitConfig.GetKey("model");
            string model = unitConfig.GetKey("version");
            return Tuple.Create(search_key, model);
        }
        /// <summary>
        /// ctrls needs at least three items: [0] static pressure, [1] outdoor air temperature and
        /// [2] water outlet temperature. The pressure limit is computed first, from the two
        /// temperatures as they arrive; only then are those temperatures clamped.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<Aldenex.ChillerSelector.Calculator.control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                this.unitConfig.CommercialCode = commercial_code;
            }
            // This call may come before GetUnitData has loaded fanHeads for the code just applied.
            fanHeads = zentaVio.Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("power_supply"), "1", "0");


            UpdateAirHeads(ctrls[0], ctrls[1], ctrls[2]);
            UpdateCoolTBS(ctrls[1]);
            UpdateCoolTWout(ctrls[2]);
        }
        /// <summary>
        /// The extra parameters are not passed on. An unlinked engine takes commercialCode first
        /// and so always uses the local loader. A linked engine holding a different code falls back
        /// to the base class.
        /// </summary>
        public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, zentaVio.Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                this.unitConfig.CommercialCode = commercialCode;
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
        /// Returns (unit code, unit name plus joined option values) pairs. Only the high-efficiency
        /// version "A" can be offered, and only when "air_chiller" is also among the keys;
        /// otherwise the list is empty.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, Aldenex.ChillerSelector.Calculator.sAWchiller referenceDS)
        {
            var ret = new List<Tuple<string, string>>();
            DataTable dTable;
            var versions = new List<string>();
            var capa_rng = new Tuple<int, int>(0, 0);

            if (!searchedKeys.Contains("air_chiller"))
            {
                return ret;
            }

            if (searchedKeys.Contains("version-highefficiency")) { versions.Add("A"); }

            if (versions.Count == 0)
            {
                return ret;
            }
            for (int i = 0; i < versions.Count; i++)
            {
                versions[i] = zentaVio.Generic.BuildDbVersion(versions[i]);
            }

            // With no requested capacity the range stays (0, 0) and is passed on as is. Otherwise
            // it spans the asked capacity reduced and raised by the tolerance percentage.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                capa_rng = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100), referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
            }

            dTable = zentaVio.Generic.FindUnitRange(unitCode, versions.ToArray(), capa_rng);
            if (dTable == null || dTable.Rows.Count == 0)
            {
                return ret;
            }

            // One array is reused and overwritten for every size, version, fan group and
            // application tried. Position 0 is written as the size and later read back through
            // GetKeyIndex("size").
            var chosenOptions = unitConfig.GetChosenOptions();
            bool found;

            // itera tutte le taglie disponibili
            foreach (DataRow dr in dTable.Rows)
            {
                chosenOptions[0] = dr["Size"].ToString();
                chosenOptions[unitConfig.GetKeyIndex("version")] = dr["Version"].ToString();

                // itera tutte le opzioni del fan_group
                foreach (string optFG in unitConfig.GetKeyOptionList("fan_group"))
                {
                    // found is reset per fan group, so each size and fan group yields at most one
                    // entry. That entry is the first application whose configuration is valid and
                    // whose cooling envelope covers the reference water outlet.
                    found = false;
                    chosenOptions[unitConfig.GetKeyIndex("fan_group")] = optFG;

                    // itera tutte le opzioni dell'application
                    foreach (string optApp in unitConfig.GetKeyOptionList("application"))
                    {
                        if (found) { continue; /* evita di aggiungere lo stesso modello più volte */ }

                        chosenOptions[unitConfig.GetKeyIndex("application")] = optApp;

                        // se la configurazione è valida e la T.out acqua è inclusa nelle envelope disponibili aggiunge il modello
                        if (unitConfig.CheckConfiguration(chosenOptions))
                        {
                            // Candidates are checked against the envelopes of their own size,
                            // power supply and application, not those of the engine's current
                            // code.
                            if (loadEnvelopes(chosenOptions[unitConfig.GetKeyIndex("size")]
                                            , chosenOptions[unitConfig.GetKeyIndex("power_supply")]
                                            , chosenOptions[unitConfig.GetKeyIndex("application")]
                                            , zentaVio.Generic.eCalcWhere.Cooling).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                            {
                                // Option values are joined without a separator: options "10" and
                                // "A" give UnitName + "10A".
                                ret.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", chosenOptions.ToArray())));
                                found = true;
                            }
                        }
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Always true for this unit.
        /// </summary>
        public override bool hasFanSpeedControl() { return true; }
        /// <summary>
        /// Returns null until both ke and the engine exist. The pump count passed includes the
        /// standby pumps, and a plumbing key of "00" passes null in place of "plumbing".
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null | unitConfig == null) { return null; }
            return zentaVio.Generic.GetTechnicalDocument(language, unitConfig, "model", false, false, false, ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(), unitConfig.IsValue("plumbing", "00") ? null : "plumbing", ke.Results.Cooling.Pumps.Count + this.standby_pumps,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity, mSystem_converter);
        }
        /// <summary>
        /// With warningOnly, returns only the operating-field alert for partial recovery with
        /// application Y or Z. Otherwise returns the part-load efficiency table, or an empty list
        /// if any of the four part-load values is zero.
        /// </summary>
        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var ret = new List<PageDocument.Document.baseElement>();
            if (ke == null)
            {
                return ret;
            }
            if (warningOnly)
            {
                // controllo downstream per unità in recupero in una delle due configurazioni:
                if (unitConfig.IsValue("heat_recovery", "D") && (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z")))
                {
                    ret.Add(new PageDocument.Document.FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
                }
            }
            else
            {
                // Visualizza tabelle efficienza ai carichi parziali
                double[] effData = GetEfficiencyData("0", "0");
                if (effData[1] != 0f && effData[2] != 0f && effData[3] != 0f && effData[4] != 0f)
                {
                    // Before each header, Convert is called with 1 only to get the unit symbol for
                    // that quantity. The row cells call Convert with the real value right before
                    // ToString.
                    var uconv = new zentaVio.FloatingDot();
                    uconv.SetConversions(mSystem_converter);
                    uconv.SetLocalization(language);

                    uconv.ParseCertifications(ke.Certifications);
                    var tbl = new PageDocument.Document.Table(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "PartLoad_Title", language));
                    tbl.Margin = new Padding(0, 0, 0, 25);
                    tbl.BorderedRows = true;
                    tbl.ShowHeaderText = true;
                    tbl.Columns.Add(new PageDocument.Document.TableTextColumn("step", 25, System.Drawing.StringAlignment.Center));
                    tbl.Columns.Add(new PageDocument.Document.TableTextColumn("air", 25, System.Drawing.StringAlignment.Center));
                    tbl.Columns.Add(new PageDocument.Document.TableTextColumn("weight", 25, System.Drawing.StringAlignment.Center));
                    tbl.Columns.Add(new PageDocument.Document.TableTextColumn("eer", 25, System.Drawing.StringAlignment.Center));

                    // colonna passo di carico
                    tbl.Columns[0].HeaderText = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                    tbl.Columns[0].HeaderUnit = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "MSU_Percentage", language);

                    // colonna temperatura aria esterna
                    uconv.Convert(1, zentaVio.FloatingDot.Units.AirTemperature);
                    tbl.Columns[1].HeaderText = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "tempAir", language);
                    tbl.Columns[1].HeaderUnit = uconv.Symbol;

                    // colonna coefficiente di peso
                    tbl.Columns[2].HeaderText = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                    tbl.Columns[2].HeaderUnit = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "MSU_Percentage", language);

                    // colonna indice di efficienza
                    uconv.Convert(1, zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    tbl.Columns[3].HeaderText = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "EER", language);
                    tbl.Columns[3].HeaderUnit = uconv.Symbol;

                    // Step and weight texts are fixed strings; only the air temperatures and the
                    // EER values go through the unit converter.
                    PageDocument.Document.TableRow tbl_row = tbl.NewRow();
                    tbl_row[0].Cell.Add("100");
                    uconv.Convert(35, zentaVio.FloatingDot.Units.AirTemperature);
                    tbl_row[1].Cell.Add(uconv.ToString());
                    tbl_row[2].Cell.Add("1");
                    uconv.Convert(effData[1], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    tbl_row[3].Cell.Add(uconv.ToString());

                    tbl.Rows.Add(tbl_row);
                    tbl_row = tbl.NewRow();
                    tbl_row[0].Cell.Add("75");
                    uconv.Convert(26.65, zentaVio.FloatingDot.Units.AirTemperature);
                    tbl_row[1].Cell.Add(uconv.ToString());
                    tbl_row[2].Cell.Add("42");
                    uconv.Convert(effData[2], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    tbl_row[3].Cell.Add(uconv.ToString());

                    tbl.Rows.Add(tbl_row);
                    tbl_row = tbl.NewRow();
                    tbl_row[0].Cell.Add("50");
                    uconv.Convert(18.35, zentaVio.FloatingDot.Units.AirTemperature);
                    tbl_row[1].Cell.Add(uconv.ToString());
                    tbl_row[2].Cell.Add("45");
                    uconv.Convert(effData[3], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    tbl_row[3].Cell.Add(uconv.ToString());

                    tbl.Rows.Add(tbl_row);
                    tbl_row = tbl.NewRow();
                    tbl_row[0].Cell.Add("25");
                    uconv.Convert(12.8, zentaVio.FloatingDot.Units.AirTemperature);
                    tbl_row[1].Cell.Add(uconv.ToString());
                    tbl_row[2].Cell.Add("12");
                    uconv.Convert(effData[4], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    tbl_row[3].Cell.Add(uconv.ToString());

                    tbl.Rows.Add(tbl_row);
                    ret.Add(tbl);
                }
            }
            return ret;
        }

        /// <summary>
        /// aggiorna il controllo Temperatura aria esterna
        /// </summary>
        /// <param name="tbox">riferimento all'oggetto da aggiornare</param>
        private void UpdateCoolTBS(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            double rT_min = this.COOLING_AIR_MIN;
            double rT_max = this.COOLING_AIR_MAX;
            double def = this.COOLING_AIR;
            // Rounding to five decimals keeps floating-point noise just past a limit from
            // resetting the value.
            double set = Math.Round(tbox.value, 5);

            if (selType == zentaVio.Generic.eSelectionType.Checking)
            {
                var envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);
                // Enumerable.Min and Max throw on an empty sequence, so checking mode expects at
                // least one cooling envelope.
                rT_min = envelopes.Min(envelope => envelope.MinY());
                rT_max = envelopes.Max(envelope => envelope.MaxY());
            }

            if (set < rT_min | set > rT_max)
            {
                tbox.value = def;
            }

            tbox.minimum_value = rT_min;
            tbox.maximum_value = rT_max;
        }

        /// <summary>
        /// aggiorna il controllo Temperatura acqua in uscita
        /// </summary>
        /// <param name="tbox">riferimento all'oggetto da aggiornare</param>
        private void UpdateCoolTWout(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            double rT_min = this.COOLING_WATER_OUT_MIN;
            double rT_max = this.COOLING_WATER_OUT_MAX;
            double def = this.COOLING_WATER_OUT;
            double set = Math.Round(tbox.value, 5);

            if (selType == zentaVio.Generic.eSelectionType.Checking)
            {
                if (unitConfig.IsValue("application", "Y"))
                {
                    // snow melting
                    rT_max = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                    def = rT_max;
                }
                else if (unitConfig.IsValue("application", "Z"))
                {
                    // glycol
                    rT_min = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                    rT_max = tValves.Find(unitConfig.GetKey("application")).Slicers[1];
                    def = rT_max;
                }
                else
                {
                    // std & z19
                    rT_min = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                }
            }
            if (set < rT_min | set > rT_max)
            {
                tbox.value = def;
            }
            tbox.minimum_value = rT_min;
            tbox.maximum_value = rT_max;
        }

        /// <summary>
        /// aggiorna il controllo Pressione statica utile
        /// </summary>
        /// <param name="tbox">riferimento all'oggetto da aggiornare</param>
        /// <param name="abox">riferimento all'oggetto Temperatura esterna</param>
        /// <param name="wbox">riferimento all'oggetto Temperatura acqua in uscita</param>
        private void UpdateAirHeads(Aldenex.ChillerSelector.Calculator.control_item tbox, Aldenex.ChillerSelector.Calculator.control_item abox, Aldenex.ChillerSelector.Calculator.control_item wbox)
        {
            double rP_min = 0;
            double rP_max = 400;
            double def = 120;

            if (selType == zentaVio.Generic.eSelectionType.Checking)
            {
                int envIdx = EnvelopeIndexByEsp(abox.value, wbox.value, zentaVio.Generic.eCalcWhere.Cooling);
                // loadEnvelopes drops the first envelope when the first two heads are equal, so
                // the index is shifted back onto fanHeads. Example: heads {400, 400, 250} leave
                // two envelopes; a point in envelope 1 reads fanHeads[2] = 250.
                if (fanHeads.Length > 1 && fanHeads[0] == fanHeads[1]) { envIdx++; }
                rP_max = fanHeads[envIdx];
            }

            if (tbox.value < rP_min | tbox.value > rP_max | !tbox.minimum_value.HasValue | !tbox.maximum_value.HasValue)
            {
                tbox.value = def;
            }

            tbox.minimum_value = rP_min;
            tbox.maximum_value = rP_max;
        }

        /// <summary>
        /// Collects cooling and recovery inputs from ke and the Setup defaults, runs the AirToWater
        /// calculator on ke, then sets IPLV and, unless in SimpleCalc mode, the part-load results.
        /// It needs catalogue data, pumps and the voltages already loaded by GetUnitData.
        /// </summary>
        private void calcWorkingModes()
        {
            //SECTION COOLING
            var Qcooling = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Qcooling.Capacity = ke.GeneralData.Cooling.Capacity;
            Qcooling.Power = ke.GeneralData.Cooling.Power;
            Qcooling.Current = ke.GeneralData.Cooling.Current;
            Qcooling.AirFlow = ke.GeneralData.Cooling.AirExchanger.AirFlow;
            Qcooling.Air_temperature = this.COOLING_AIR;
            Qcooling.FanPower = ke.GeneralData.Cooling.AirExchanger.Power;
            Qcooling.WaterOut_temperature = this.COOLING_WATER_OUT;
            Qcooling.DT = this.COOLING_WATER_DT;
            Qcooling.DT_min = this.COOLING_WATER_DT_MIN;
            Qcooling.DT_max = this.COOLING_WATER_DT_MAX;
            Qcooling.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            Qcooling.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            Qcooling.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            // Each polynomial is evaluated at the variable that loadPolyData selects for its type,
            // here the air dry-bulb temperature from the results.
            Qcooling.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.CoolingCapacity);

            Qcooling.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.CoolingAbsorbed);
            Qcooling.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);

            // prelevo i dati relativi all'assorbimento dei motoventilatori
            Qcooling.coeff_dcpx = loadPolyData(zentaVio.Generic.ePolyType.CoolingDcpxFanAbsorbed);
            Qcooling.coeff_psu = loadPolyData(zentaVio.Generic.ePolyType.CoolingPsuFanAbsorbed);
            Qcooling.coeff_airflow = null;


            //SECTION RECOVERY
            var Qrecovery = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            // Qrecovery is always passed to the calculator; when no recovery is requested it keeps
            // its newly constructed values.
            if (ke.Results.Recovery.ToDo)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    // Aggiunge alle curve polinomiali per il calcolo Recupero parziale
                    Qrecovery.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.PartialRecoveryCapacity);

                    // l'unità lavora in recupero parziale solo se la T.B.S. è maggiore di 20°C
                    ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
                }
                else
                {
                    // Aggiunge alle curve polinomiali per il calcolo Recupero totale richieste per calcolare se funziona o no
                    Qrecovery.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.TotalRecoveryCapacity);
                    Qrecovery.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.TotalRecoveryAbsorbed);
                }

                Qrecovery.Capacity = ke.GeneralData.Recovery.Capacity;
                Qrecovery.Power = ke.GeneralData.Recovery.Power;
                Qrecovery.WaterOut_temperature = this.RECOVERY_WATER_OUT;
                Qrecovery.DT = this.RECOVERY_WATER_DT;
                Qrecovery.DT_min = this.RECOVERY_WATER_DT_MIN;
                Qrecovery.DT_max = this.RECOVERY_WATER_DT_MAX;
                Qrecovery.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                Qrecovery.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                Qrecovery.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            //SECTION OTHERS

            if (ke.Results.FanRequestedAvailablePressure < 0)
            {
                var wbox = new Aldenex.ChillerSelector.Calculator.control_item();
                var abox = new Aldenex.ChillerSelector.Calculator.control_item { value = ke.Results.Cooling.AirExchanger.DryTemperature };
                var tbox = new Aldenex.ChillerSelector.Calculator.control_item { value = ke.Results.Cooling.WaterExchanger.OutletTemperature };
                UpdateAirHeads(wbox, abox, tbox);
                ke.Results.FanRequestedAvailablePressure = wbox.value;
            }

            var calcCorrection = new Aldenex.ChillerSelector.AirToWater(Qcooling, null, null, Qrecovery, 0, ke.Results.FanRequestedAvailablePressure, this.nominalVolt, this.unitVolt, ke.CalculationRule);
            calcCorrection.DuctedFan = true;
            calcCorrection.SkipStatusOnErrors = SkipStatusOnErrors;
            calcCorrection.Run(ke);
            // Run writes its results into ke. DCPXon keeps the calculator's IsDCPactive flag, and
            // its messages join ke's own.
            DCPXon = calcCorrection.IsDCPactive;
            ke.Messages.AddRange(calcCorrection.Messages);
            // IPLV comes from index 0 of the efficiency diagram, not from the part-load results
            // computed below.
            ke.GeneralData.Cooling.IPLV = GetEfficiencyRatio();

            // SimpleCalc stops here, leaving the part-load data untouched.
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.SimpleCalc) { return; }

            var poly = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            if (ke.Results.Cooling.PartLoadData.Count > 0) // XCR-1173
            {
                // The first part-load entry is overwritten with the full-load capacity and power
                // before the part-load calculation uses the list.
                ke.Results.Cooling.PartLoadData[0].Capacity = ke.GeneralData.Cooling.Capacity;
                ke.Results.Cooling.PartLoadData[0].Power = ke.GeneralData.Cooling.Power;
                part_load.Calculate4AHRI(unitCode
                                    , unitConfig.GetKey("size")
                                    , poly.Item1
                                    , poly.Item2
                                    , ke.Results.Cooling.PartLoadData
                                    , ke.GeneralData.WaterExchanger.Kcoefficient
                                    , ke.Results.Cooling.Pumps.DeepCopy()
                                    , Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling
                                    );
            }
        }
        /// <summary>
        /// Loads the coefficients for one polynomial type at the current size and model/version
        /// keys. Cooling and partial recovery types are evaluated at the air dry-bulb temperature,
        /// total recovery types at the recovery water outlet, and any other type gets NaN.
        /// </summary>
        private double[] loadPolyData(zentaVio.Generic.ePolyType unitType)
        {
            double par;
            var poly = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            switch (unitType)
            {
                case zentaVio.Generic.ePolyType.CoolingCapacity:
                case zentaVio.Generic.ePolyType.CoolingAbsorbed:
                case zentaVio.Generic.ePolyType.CoolingDcpxFanAbsorbed:
                case zentaVio.Generic.ePolyType.CoolingPsuFanAbsorbed:
                    par = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case zentaVio.Generic.ePolyType.PartialRecoveryCapacity:
                    par = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case zentaVio.Generic.ePolyType.TotalRecoveryCapacity:
                case zentaVio.Generic.ePolyType.TotalRecoveryAbsorbed:
                    par = ke.Results.Recovery.WaterExchanger.OutletTemperature;
                    break;
                default:
                    par = double.NaN;
                    break;
            }
            return zentaVio.Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), poly.Item1, poly.Item2, unitType, 0, par);
        }
        /// <summary>
        /// Selects pumps for the plumbing option, counts standby pumps and adds each pump's maximum
        /// input current to the unit's electrical data. Plumbing "00" returns with no pumps loaded
        /// and zero standby pumps.
        /// </summary>
        private void loadPlumbingData()
        {
            this.standby_pumps = 0;
            if (unitConfig.IsValue("plumbing","00")) { return; }
            ke.Results.Cooling.Pumps = zentaVio.Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);
            standby_pumps = 0;
            // A plumbing key containing '2' or '4' counts every selected pump again as standby.
            // Example: one pump gives standby_pumps 1, and TechnicalDocument reports two.
            if (unitConfig.GetKey("plumbing").IndexOfAny(new char[] { '2', '4' }) != -1)
            {
                standby_pumps = ke.Results.Cooling.Pumps.Count;
            }

            // somma l'assorbimento delle pompe a quello della macchina
            foreach (Aldenex.ChillerSelector.pumpData pd in ke.Results.Cooling.Pumps)
            {
                // Only values already above zero grow. Example: FLA 50 with two pumps of 3.2 gives
                // 56.4, while an MCA of 0 stays 0.
                if (ke.GeneralData.Electrics.FLA > 0)
                {
                    ke.GeneralData.Electrics.FLA += pd.MaximumInputCurrent;
                }

                if (ke.GeneralData.Electrics.LRA > 0)
                {
                    ke.GeneralData.Electrics.LRA += pd.MaximumInputCurrent;
                }

                if (ke.GeneralData.Electrics.MCA > 0)
                {
                    ke.GeneralData.Electrics.MCA += pd.MaximumInputCurrent;
                }

                if (ke.GeneralData.Electrics.MOP > 0)
                {
                    ke.GeneralData.Electrics.MOP += pd.MaximumInputCurrent;
                }
            }
            // No matching pump leaves a message that Clearable=false keeps from being cleared, so
            // GetUnitData reports errors for this code.
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new zentaVio.Generic.CalculationMessage { message = zentaVio.Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }
        /// <summary>
        /// restituisce le curve di funzionamento disponibili
        /// </summary>
        /// <param name="operationMode">il tipo di operatività richiesta</param>
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(zentaVio.Generic.eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), unitConfig.GetKey("power_supply"), unitConfig.GetKey("application"), operationMode);
        }
        /// <summary>
        /// Loads the envelopes for the given size and power supply (both callers pass the
        /// power_supply key as unitVersion). When the first two head values are equal, it drops the
        /// first envelope, then styles each remaining envelope and splits it at the slicers of the
        /// application's valve.
        /// </summary>
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(string unitSize, string unitVersion, string unitApplication, zentaVio.Generic.eCalcWhere operationMode)
        {
            var ret = zentaVio.Generic.LoadEnvelopes(this.unitCode, unitSize, unitVersion, operationMode, zentaVio.Generic.eCalcWhere.None);
            var tv = tValves.Find(unitApplication);

            var heads = zentaVio.Generic.LoadGenericDiagram(unitCode, unitSize, unitVersion, "1", "0");
            if (ret.Count > 1 && heads != null && heads[0] == heads[1]) { ret.RemoveAt(0); }

            // fraziona l'aspetto delle singole envelopes in base al tipo di applicazione
            foreach (var env in ret)
            {
                env.Fill = false;
                // Envelopes tagged "std" are dashed and all others dotted; none are filled.
                env.BorderDashStyle = (env.Tag == "std") ? PageDocument.Charting.DashStyleType.Dash : PageDocument.Charting.DashStyleType.Dot;
                env.SplitFromXvalue(tv.Slicers, tv.EnvelopeIndex);
            }
            return ret;
        }
        /// <summary>
        /// Returns the index of the last envelope containing the point with water on the X axis and
        /// air on the Y axis, or 0 when none contains it. The index refers to the list after
        /// loadEnvelopes has possibly dropped its first entry.
        /// </summary>
        private int EnvelopeIndexByEsp(double air_temperature, double water_temperature, zentaVio.Generic.eCalcWhere operationMode)
        {
            int envIndx = 0;
            var envs = loadEnvelopes(operationMode);
            for (int i = 0; i < envs.Count; i++)
            {
                if (envs[i].Contains(new System.Drawing.PointF((float)water_temperature, (float)air_temperature)))
                {
                    envIndx = i;
                }
            }
            return envIndx;
        }
        /// <summary>
        /// Index 0 of the same efficiency data whose indices 1 to 4 GetNotes shows per load step.
        /// </summary>
        private double GetEfficiencyRatio()
        {
            return GetEfficiencyData("0", "0")[0];
        }
        /// <summary>
        /// Passes an empty power supply, unlike the fanHeads load, so the efficiency data depends
        /// only on unit code, size and the two curve selectors.
        /// </summary>
        private double[] GetEfficiencyData(string curve_type, string sp_type)
        {
            return zentaVio.Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, curve_type, sp_type);
        }
    }
}
