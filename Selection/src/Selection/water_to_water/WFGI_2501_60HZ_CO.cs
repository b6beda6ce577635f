/*
 * Selects and rates one family of water-to-water units that both cool and heat. Init binds a
 * configuration engine and Setup fills default and limit water temperatures for each circuit.
 * GetUnitData loads unit data for a new commercial code, or reuses what it loaded for the same
 * code, and when asked calcWorkingModes builds cooling, heating and recovery inputs from those
 * defaults, polynomial coefficients and envelopes, then runs the water-to-water calculator on the
 * shared DS. The other overrides adjust input bounds, list matching units within a capacity
 * tolerance, check length, and build technical text and a part-load table. Because DS, unitConfig
 * and oldComCode are shared, Init must run before GetUnitData, and GetUnitData before anything
 * that reads DS results.
 */
using Aldenex.Configurator;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ChillerSelector = Aldenex.ChillerSelector;
using OM = Aldenex.ChillerSelector.Calculator.OperatingMode;

namespace Selection.water_to_water
{
    /// <summary>
    /// Unit-specific implementation of the selection base class; it keeps one configuration engine
    /// and one data set (DS) per instance and reuses them across calls for as long as the
    /// commercial code stays the same.
    /// </summary>
    internal class WFGI_2501_60HZ_CO : _Base
    {
        /// <summary>
        /// Set to 460 together with nominalVolt each time a new commercial code is loaded, and
        /// passed unchanged to the water-to-water calculator.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Selection mode. Checking turns on engine binding in the string Init and makes both
        /// Update*Twout methods take their limits from the envelopes.
        /// </summary>
        private zentaVio.Generic.eSelectionType selType;

        /// <summary>
        /// Builds a private engine from unit_code, while unitCode, used for every table lookup,
        /// drops ".NA". Because isEngineLinked is false, the later methods push each commercial
        /// code they receive into this engine before reading keys from it.
        /// </summary>
        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".NA", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // BindToMatches is true only in Checking mode; the engine-based Init below reverses
            // this mapping.
            unitConfig.BindToMatches = (selType == zentaVio.Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Adopts an engine that someone else owns. isEngineLinked = true stops GetUnitData,
        /// PolynomialSearchKeys, UpdateOptions and GetEnvelopes from overwriting its commercial
        /// code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".NA", "");
            // BindToMatches true is cast to enum value 1 and false to 0, so the selection type is
            // rebuilt only from that flag.
            selType = (zentaVio.Generic.eSelectionType)(engine.BindToMatches ? 1 : 0);
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Resets part-load support and the default and limit temperatures; both Init overloads
        /// call it last, after the engine is set.
        /// </summary>
        private void Setup()
        {
            //** INIT GLOBAL VARIABLES **
            part_load = new Aldenex.ChillerSelector.partLoad();

            // Outer (source) circuit in cooling: allowed outlet range, default outlet and
            // allowed/default temperature difference. UpdateCondenserTwout and calcWorkingModes
            // read these values.
            COOLING_GEO_WATER_OUT_MIN = 20;
            COOLING_GEO_WATER_OUT_MAX = 70;
            COOLING_GEO_WATER_OUT = 34.61;
            COOLING_GEO_WATER_DT_MIN = 2;
            COOLING_GEO_WATER_DT_MAX = 20;
            COOLING_GEO_WATER_DT = 5.17;

            // Inner (user) circuit in cooling; its range goes below zero, down to -8.
            COOLING_USR_WATER_OUT_MIN = -8;
            COOLING_USR_WATER_OUT_MAX = 20;
            COOLING_USR_WATER_OUT = 6.67;
            COOLING_USR_WATER_DT_MIN = 3;
            COOLING_USR_WATER_DT_MAX = 15;
            COOLING_USR_WATER_DT = 5.55;

            // The heating source circuit reuses the cooling user circuit's limits and only sets
            // its own default outlet (7) and difference (3).
            HEATING_GEO_WATER_OUT_MIN = COOLING_USR_WATER_OUT_MIN;
            HEATING_GEO_WATER_OUT_MAX = COOLING_USR_WATER_OUT_MAX;
            HEATING_GEO_WATER_OUT = 7;
            HEATING_GEO_WATER_DT_MIN = COOLING_USR_WATER_DT_MIN;
            HEATING_GEO_WATER_DT_MAX = COOLING_USR_WATER_DT_MAX;
            HEATING_GEO_WATER_DT = 3;

            // In the same way, the heating user circuit reuses the cooling source limits (outlet
            // 20 to 70, difference 2 to 20) with its own defaults of 45 and 5.
            HEATING_USR_WATER_OUT_MIN = COOLING_GEO_WATER_OUT_MIN;
            HEATING_USR_WATER_OUT_MAX = COOLING_GEO_WATER_OUT_MAX;
            HEATING_USR_WATER_OUT = 45;
            HEATING_USR_WATER_DT_MIN = COOLING_GEO_WATER_DT_MIN;
            HEATING_USR_WATER_DT_MAX = COOLING_GEO_WATER_DT_MAX;
            HEATING_USR_WATER_DT = 5;

            // Recovery circuit limits. UpdateRecoveryTwout starts from them and replaces them with
            // envelope limits only in Checking mode with heat_recovery "T".
            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 50;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 20;
            RECOVERY_WATER_DT = 5;

            // Marks the unit as water-condensed, cooling-and-heating and not gas-reversible for
            // the calculator base.
            UnitInfo.Family = ChillerSelector.Calculator.UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = false;
        }

        /// <summary>
        /// Two paths. For the commercial code it loaded last it skips reloading. For any other code
        /// it adopts the caller's data set, parses the code and loads the values. When CalculateToo
        /// is true it then runs calcWorkingModes, and it returns false if loading fails or the
        /// results hold errors.
        /// </summary>
        public override bool GetUnitData(ref ChillerSelector.Calculator.sWWchiller unitDS, bool CalculateToo = true)
        {
            //se ricalcolare lo stesso
            if (this.oldComCode == unitDS.CommercialCode)
            {
                // Same code as before: only a private engine needs the code set again, since
                // another call may have left a different code in it.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                //se l'utente ha richiesto una ricalcolo ma nessuna delle chiavi commerciali ha legami
                //con questa libreria, allora usciamo
                if (CalculateToo == true)
                {
                    // Reconciles the caller's data set with the cached DS while keeping the pumps.
                    // Messages already present in DS are handed back and the method stops with
                    // false, without recalculating.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);
                    if (this.DS.Messages.Count > 0)
                    {
                        unitDS.Messages = this.DS.Messages;
                        return false;
                    }
                }
            }
            //descrimina l'inizializzazione della libreria
            else
            {
                // New code: DS becomes the caller's object. oldComCode is cleared first, so every
                // early return below leaves the next call on this reload path.
                DS = unitDS;
                this.oldComCode = string.Empty;

                if (!isEngineLinked)
                    unitConfig.CommercialCode = DS.CommercialCode;

                // The size key must be read before the parse check because DrawingName later
                // depends on its last character.
                DS.UnitSize = unitConfig.GetKey("size");
                // If the code cannot be parsed, the method stops before ClearData, so DS keeps
                // whatever it held. oldComCode stays empty, so the next call parses again.
                if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return false;
                // Reached only for a parsed code: clears stale results before loading fresh values
                // and rates.
                DS.ClearData();
                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;
                // The nominal and unit voltage fields are set only here, so a calculation on the
                // cached path reuses the values from the last load.
                nominalVolt = 460; unitVolt = 460;

                // Loads the unit's data from the application, heat_recovery and setup keys, plus a
                // database version built from setup and heat_recovery. The fourth argument is
                // empty when heat_recovery is "°" and is the key itself otherwise. A failed load
                // returns false with oldComCode still empty.
                if (!DS.LoadValues(String.Empty, String.Empty, unitConfig.GetKey("application"), ((unitConfig.IsValue("heat_recovery", "°") == true) ? "" : unitConfig.GetKey("heat_recovery")), unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("application"), String.Empty, unitConfig.GetKey("setup"), zentaVio.Generic.BuildDbVersion(new[] { unitConfig.GetKey("setup"), unitConfig.GetKey("heat_recovery") }), string.Empty)) return false;
                // With heat recovery (not "°"), the outer exchanger connection text is blanked, as
                // in the sister models, so documents built later show no connections for it.
                if (!unitConfig.IsValue("heat_recovery", "°"))
                {
                    DS.GeneralData.OuterExchanger.ConnectionsIn = string.Empty;
                    DS.GeneralData.OuterExchanger.ConnectionsOut = string.Empty;
                }
                // Sizes whose key ends in "1" or "2" use the small drawing and all others the big
                // one; "_SP" is added when the technical space is not empty. Example: a size
                // ending in "2" with a technical space gives "WF_Small_SP.jpg".
                if (DS.UnitSize.EndsWith("1"))
                {
                    DS.GeneralData.Dimensions.DrawingName = string.Format("WF_Small{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else if (DS.UnitSize.EndsWith("2"))
                {
                    DS.GeneralData.Dimensions.DrawingName = string.Format("WF_Small{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else
                {
                    DS.GeneralData.Dimensions.DrawingName = string.Format("WF_Big{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                // Recorded only after a full successful load, so a second call with the same code
                // takes the cached path.
                this.oldComCode = unitDS.CommercialCode;
            }

            // Both paths reach this point, so a recalculation runs after a fresh load as well as
            // for a cached code.
            if (CalculateToo == true)
            {
                calcWorkingModes();
            }

            // Hands DS back through the ref parameter; the result is true unless DS holds error
            // messages.
            unitDS = DS;
            return !DS.Messages.HasErrors();
        }

        /// <summary>
        /// Gives the polynomial lookup keys: the model key as the first item and an empty second
        /// item, whatever the mode. It returns two empty strings when the instance was never
        /// initialised or when a private engine cannot parse the code. As a side effect it leaves
        /// the code in a private engine, which loadPolyData and calcWorkingModes depend on.
        /// </summary>
        public override System.Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            //chiave commerciale non ha legami
            if (unitCode == null || unitConfig == null)
                return new System.Tuple<string, string>(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return new System.Tuple<string, string>(string.Empty, string.Empty);
            }

            string yKey = unitConfig.GetKey("model");
            string xKey = string.Empty;

            return new System.Tuple<string, string>(yKey, xKey);
        }

        /// <summary>
        /// Expects ctrls to hold at least four items: [0] and [1] are the source-circuit inlet and
        /// outlet, [2] and [3] the recovery inlet and outlet. The engine code is set first because
        /// UpdateRecoveryTwout reads heat_recovery from it.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;
            UpdateCondenserTwout(ctrls[0], ctrls[1]);
            UpdateRecoveryTwout(ctrls[2], ctrls[3]);
        }

        /// <summary>
        /// A private engine always ends up holding the requested code, so it always uses this
        /// unit's envelopes. A linked engine holding a different code falls back to the base
        /// implementation.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, zentaVio.Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;
            if (unitConfig.CommercialCode == commercialCode)
                return this.loadEnvelopes(mode);
            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Builds (unit code, full commercial code) pairs for every catalogue size and version
        /// whose capacity falls within the requested tolerance, that the configurator accepts, and
        /// whose envelopes cover the requested water outlets. Without "water_chiller" in
        /// searchedKeys, or without any table rows, it returns an empty list.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sWWchiller referenceDS)
        {
            var results = new List<Tuple<string, string>>();

            DataTable foundUnits;
            List<string> selectionKeys = new List<string>();
            List<string> heatRecoveyKeys = new List<string>();
            Tuple<int, int> capacityCooling = new Tuple<int, int>(0, 0);
            Tuple<int, int> capacityHeating = new Tuple<int, int>(0, 0);

            //interessa solo l'acqua
            if (!searchedKeys.Contains("water_chiller")) return results;

            //recuperiamo il tipo recupero ricercato (totale (standard & HE) - parziale)
            if (searchedKeys.Contains("version-highefficiency") || searchedKeys.Contains("version-lownoise-highefficiency"))
                heatRecoveyKeys.Add("H A");

            //recuperiamo la versione ricercata (standard - HE)
            if (searchedKeys.Contains("version-standard") || searchedKeys.Contains("version-highefficiency"))
                selectionKeys.Add("°");

            //recuperiamo la versione ricercata (low noise - HE low noise)
            if (searchedKeys.Contains("version-lownoise-standard") || searchedKeys.Contains("version-lownoise-highefficiency"))
                selectionKeys.Add("L");

            //tolleranze
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                capacityCooling = new Tuple<int, int>(
                    (int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)),
                    (int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100))
                );
            }

            if (referenceDS.Results.Heating.Capacity_Asked > 0)
            {
                capacityHeating = new Tuple<int, int>(
                    (int)(referenceDS.Results.Heating.Capacity_Asked * (1.0 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)),
                    (int)(referenceDS.Results.Heating.Capacity_Asked * (1.0 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100))
                    );
            }

            // The catalogue lookup filters on unitCode, the recovery keys and both capacity
            // windows.
            foundUnits = zentaVio.Generic.FindUnitRange(unitCode, heatRecoveyKeys.ToArray(), capacityCooling, capacityHeating);
            if (foundUnits == null || foundUnits.Rows.Count == 0) return results;

            //combinazione di chiavi commerciali disponibili (configurator logic)
            List<string> suggestedKey = unitConfig.GetChosenOptions();
            List<Envelope> env;
            bool found = false;
            foreach (DataRow rw in foundUnits.Rows)
            {
                suggestedKey[0] = rw["Size"].ToString();
                // "Version" is split on a space: the first word fills the model key and the second
                // fills the version key.
                string[] parts = rw["Version"].ToString().Split(' ');
                suggestedKey[unitConfig.GetKeyIndex("model")] = parts[0];
                suggestedKey[unitConfig.GetKeyIndex("version")] = parts[1];
                foreach (string setup in selectionKeys)
                {
                    suggestedKey[unitConfig.GetKeyIndex("setup")] = setup;
                    // found is reset for each setup, so each size, version and setup adds at most
                    // one result: the first application that passes both checks.
                    found = false;
                    foreach (string application in unitConfig.GetKeyOptionList("application"))
                    {
                        if (found == false)
                        {
                            suggestedKey[unitConfig.GetKeyIndex("application")] = application;
                            if (unitConfig.CheckConfiguration(suggestedKey) == true)
                            {
                                //controllo se la condizione rispetta le temperature richieste dal cliente
                                var envCool = loadEnvelopes(suggestedKey[unitConfig.GetKeyIndex("size")], suggestedKey[unitConfig.GetKeyIndex("application")], zentaVio.Generic.eCalcWhere.Cooling);
                                env = loadEnvelopes(suggestedKey[unitConfig.GetKeyIndex("size")], suggestedKey[unitConfig.GetKeyIndex("application")], zentaVio.Generic.eCalcWhere.Heating);
                                // The requested user-side cooling outlet must lie within the
                                // cooling envelope's X range, and the requested source-side
                                // heating outlet within the heating envelope's Y range.
                                if (envCool.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.InnerExchanger.OutletTemperature) && env.IsInRangeOfYaxis((float)referenceDS.Results.Heating.OuterExchanger.OutletTemperature))
                                {
                                    // The commercial code is the unit name followed by every
                                    // option value joined with no separator.
                                    results.Add(new Tuple<string, string>(
                                                unitConfig.UnitCode,
                                                unitConfig.UnitName + string.Join("", suggestedKey.ToArray())));
                                    found = true;
                                }
                            }
                        }
                    }
                }
            }
            
            return results;
        }

        /// <summary>
        /// Compares dimension C against maxLength converted by the unit system. Example: maxLength
        /// 12 gives a limit of 12000 in metric and 3657.6 otherwise. A C of 0 never counts as too
        /// long.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            int length = DS.GeneralData.Dimensions.C;
            if (length == 0) return false;
            return (zentaVio.MySession.Current.AppSystem.IsMetricLength() ? length > (maxLength * 1000) : length > (maxLength * 304.8));
        }

        /// <summary>
        /// Returns null when there is no data set or engine; otherwise it passes the rated
        /// capacities, the inlet/outlet temperatures of both exchangers in cooling and heating,
        /// circuit and compressor counts and connections to the shared document builder.
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            //se non risulta dimensionata, allora non visualizzare nulla
            if (DS == null || unitConfig == null) return null;
            return zentaVio.Generic.GetTechnicalDocument(language, unitConfig, "model",
                false,
                DS.Results.Cooling.Capacity, DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature,
                DS.Results.Cooling.InnerExchanger.InletTemperature, DS.Results.Cooling.InnerExchanger.OutletTemperature,
                DS.Results.Heating.Capacity, DS.Results.Heating.InnerExchanger.InletTemperature, DS.Results.Heating.InnerExchanger.OutletTemperature,
                DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
                DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber,
                DS.GeneralData.OuterExchanger.Connections(), DS.GeneralData.InnerExchanger.Connections(), mSystem_converter);
        }

        /// <summary>
        /// Returns an empty list when DS is missing or warningOnly is true. Otherwise it adds a
        /// fixed certification note and, if the diagram has data, a four-row part-load table.
        /// </summary>
        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<PageDocument.Document.baseElement> el = new List<PageDocument.Document.baseElement>();

            if (DS == null)
                return el;

            if (!warningOnly)
            {
                el.Add(new PageDocument.Document.FormattedText("AHRI certification in progress"));

                // The same diagram read with curve "0" and type "0" also feeds GetEfficiencyRatio,
                // which uses element [0]. Elements [1] to [4] are the efficiencies for the 100,
                // 75, 50 and 25 percent steps.
                double[] heatingValues = zentaVio.Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, "0", "0");
                // The table is added only when all four step values are non-zero, so a single
                // missing step drops the whole table while the note stays.
                if (heatingValues[1] != 0 && heatingValues[2] != 0 && heatingValues[3] != 0 && heatingValues[4] != 0)
                {
                    // One converter is reused: each Convert call changes the value and unit it
                    // holds, so Symbol and ToString must be read right after the Convert they
                    // belong to.
                    var f = new zentaVio.FloatingDot();
                    f.SetConversions(mSystem_converter);
                    f.SetLocalization(language);
                    f.ParseCertifications(DS.Certifications);

                    PageDocument.Document.Table tblPartLoad = new PageDocument.Document.Table(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "PartLoad_Title", language));
                    tblPartLoad.Margin = new Padding(0, 0, 0, 25);
                    tblPartLoad.BorderedRows = true;
                    tblPartLoad.ShowHeaderText = true;
                    tblPartLoad.Columns.Add(new PageDocument.Document.TableTextColumn("step", 25, StringAlignment.Center));
                    tblPartLoad.Columns.Add(new PageDocument.Document.TableTextColumn("air", 25, StringAlignment.Center));
                    tblPartLoad.Columns.Add(new PageDocument.Document.TableTextColumn("weight", 25, StringAlignment.Center));
                    tblPartLoad.Columns.Add(new PageDocument.Document.TableTextColumn("eer", 25, StringAlignment.Center));
                    tblPartLoad.Columns[0].HeaderText = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                    tblPartLoad.Columns[0].HeaderUnit = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    // Converting a dummy 1 exists only to get the display unit symbol for the
                    // column header.
                    f.Convert(1, zentaVio.FloatingDot.Units.AirTemperature);
                    tblPartLoad.Columns[1].HeaderText = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "tempAir", language);
                    tblPartLoad.Columns[1].HeaderUnit = f.Symbol;
                    tblPartLoad.Columns[2].HeaderText = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                    tblPartLoad.Columns[2].HeaderUnit = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    f.Convert(1, zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    tblPartLoad.Columns[3].HeaderText = zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "EER", language);
                    tblPartLoad.Columns[3].HeaderUnit = f.Symbol;

                    //99 (100)		35 (35)		1.00	3.824
                    PageDocument.Document.TableRow tr = tblPartLoad.NewRow();
                    tr[0].Cell.Add(100.ToString());
                    f.Convert(35, zentaVio.FloatingDot.Units.AirTemperature);
                    tr[1].Cell.Add(f.ToString());
                    tr[2].Cell.Add(1.ToString());
                    f.Convert(heatingValues[1], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    tr[3].Cell.Add(f.ToString());
                    tblPartLoad.Rows.Add(tr);
                    //74 (75)		26.65 (26.7)	0.42	4.514
                    tr = tblPartLoad.NewRow();
                    tr[0].Cell.Add(75.ToString());
                    f.Convert(26.65, zentaVio.FloatingDot.Units.AirTemperature);
                    tr[1].Cell.Add(f.ToString());
                    tr[2].Cell.Add(42.ToString());
                    f.Convert(heatingValues[2], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    tr[3].Cell.Add(f.ToString());
                    tblPartLoad.Rows.Add(tr);
                    //49 (50)		18.35 (18.4)	0.45	3.925
                    tr = tblPartLoad.NewRow();
                    tr[0].Cell.Add(50.ToString());
                    f.Convert(18.35, zentaVio.FloatingDot.Units.AirTemperature);
                    tr[1].Cell.Add(f.ToString());
                    tr[2].Cell.Add(45.ToString());
                    f.Convert(heatingValues[3], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    tr[3].Cell.Add(f.ToString());
                    tblPartLoad.Rows.Add(tr);
                    //24 (25)		12.8 (12.8)		0.12	4.535
                    tr = tblPartLoad.NewRow();
                    tr[0].Cell.Add(25.ToString());
                    f.Convert(12.8, zentaVio.FloatingDot.Units.AirTemperature);
                    tr[1].Cell.Add(f.ToString());
                    tr[2].Cell.Add(12.ToString());
                    f.Convert(heatingValues[4], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    tr[3].Cell.Add(f.ToString());
                    tblPartLoad.Rows.Add(tr);

                    el.Add(tblPartLoad);
                }
            }

            return el;
        }

        /// <summary>
        /// Chiave commerciale univoca per la determinazione del funzionamento condensatrice.
        /// </summary>
        private string oldComCode = string.Empty;

        /* L'aggiornamento delle temperature di mandata evaporatore e condensatore
         * va gestito partendo dalla mandata per montare poi la partenza, fino ad
         * arrivare a definire anche il deltaT.
         */

        private void UpdateCondenserTwout(control_item tbox_win, control_item tbox_wout)
        {
            // Starts from the source-circuit cooling limits and default, and rounds the current
            // outlet to 5 decimals before comparing.
            double min = COOLING_GEO_WATER_OUT_MIN;
            double max = COOLING_GEO_WATER_OUT_MAX;
            double value = COOLING_GEO_WATER_OUT;
            double current_value = Math.Round(tbox_wout.value, 5);

            // In Checking mode the upper limit becomes the highest Y value of the heating
            // envelopes, and the default is lowered to it if it would exceed that limit.
            if (selType == zentaVio.Generic.eSelectionType.Checking)
            {
                //inquinamento inteferenza
                //reperiamo i valori massimi
                max = loadEnvelopes(zentaVio.Generic.eCalcWhere.Heating).Max(envelope => envelope.MaxY());
                if (value > max)
                    value = max;
            }

            // An outlet outside [min, max] is reset to the default and the inlet is moved so the
            // difference is kept. Example: outlet 80 and inlet 75 with max 70 keep a difference of
            // 5, so they become 34.61 and 29.61.
            if (current_value < min | current_value > max)
            {
                double deltaT = Math.Round(tbox_wout.value - tbox_win.value, 2);

                tbox_wout.value = value;
                tbox_win.value = value - deltaT;
            }

            tbox_wout.minimum_value = min;
            tbox_wout.maximum_value = max;

            //aggiorna la temperatura di equilibrio 
            tbox_win.maximum_value = max - COOLING_GEO_WATER_DT_MIN;
        }

        private void UpdateRecoveryTwout(control_item tbox_win, control_item tbox_wout)
        {
            // Same procedure as UpdateCondenserTwout, for the recovery circuit with limits 40 to
            // 50 and default 45.
            double min = RECOVERY_WATER_OUT_MIN;
            double max = RECOVERY_WATER_OUT_MAX;
            double value = RECOVERY_WATER_OUT;
            double current_value = Math.Round(tbox_wout.value, 5);

            // Only Checking mode with heat_recovery "T" takes both min and max from the Y range of
            // the cooling envelopes; in every other case the fixed recovery limits stay.
            if (selType == zentaVio.Generic.eSelectionType.Checking && unitConfig.IsValue("heat_recovery", "T"))
            {
                //inquinamento inteferenza
                //prendiamo in analisi i valori dei parametri di limite massimi in raffreddamento
                var envs = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);
                min = envs.Min(envelope => envelope.MinY());
                max = envs.Max(envelope => envelope.MaxY());
                if (value > max)
                    value = max;
            }

            if (current_value < min | current_value > max)
            {
                double deltaT = Math.Round(tbox_wout.value - tbox_win.value, 2);

                tbox_wout.value = value;
                tbox_win.value = value - deltaT;
            }

            tbox_wout.minimum_value = min;
            tbox_wout.maximum_value = max;

            //aggiorna la temperatura di equilibrio 
            tbox_win.maximum_value = max - RECOVERY_WATER_DT_MIN;
        }

        /// <summary>
        /// Gathers calculator inputs from the Setup defaults and DS general data, runs the
        /// calculator on DS, turns some flow messages into warnings, sets IPLV and, unless only
        /// standard results are requested, the part-load data.
        /// </summary>
        private void calcWorkingModes()
        {
            ChillerSelector.WaterToWater chiller;
            ChillerSelector.WaterToWater.UnitInfo cooling = new ChillerSelector.WaterToWater.UnitInfo();
            ChillerSelector.WaterToWater.UnitInfo heating = new ChillerSelector.WaterToWater.UnitInfo();
            ChillerSelector.WaterToWater.UnitInfo recovery = new ChillerSelector.WaterToWater.UnitInfo();

            // Exchanger targets come from the Setup defaults and limits, while K coefficients,
            // flow limits and rated values come from the data that LoadValues filled in.
            cooling.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            cooling.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            cooling.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            cooling.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            cooling.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            cooling.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            cooling.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;
            cooling.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            cooling.inner_exchanger.DT = COOLING_USR_WATER_DT;
            cooling.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            cooling.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            cooling.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            cooling.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            cooling.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;
            // loadPolyData reads DS results temperatures, so these coefficients reflect the
            // conditions present in DS before Run.
            cooling.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.CoolingCapacity);
            cooling.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.CoolingAbsorbed);
            cooling.Capacity = DS.GeneralData.Cooling.Capacity;
            cooling.Power = DS.GeneralData.Cooling.Power;
            cooling.Current = DS.GeneralData.Cooling.Current;
            cooling.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);

            // Heating starts as a deep copy of cooling, so it keeps the cooling defaults for
            // exchangers and rated values; only coefficients and envelopes are replaced. When
            // heating is not requested an empty UnitInfo is passed.
            if (DS.Results.Heating.ToDo == true)
            {
                heating = cooling.DeepCopy();
                heating.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.HeatingCapacity);
                heating.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.HeatingAbsorbed);
                heating.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Heating);
            }

            if (DS.Results.Recovery.ToDo == true)
            {
                // partial recovery page 128-129 EER values correspond to max recovery capacity (HP-Heating)
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    recovery.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.PartialRecoveryCapacity);
                    recovery.Power = -1;
                }
                else
                {
                    recovery.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.TotalRecoveryCapacity);
                }

                // Only the inner exchanger is filled for recovery, using the recovery defaults and
                // the recovery exchanger's data.
                recovery.Capacity = DS.GeneralData.Recovery.Capacity;
                recovery.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                recovery.inner_exchanger.DT = RECOVERY_WATER_DT;
                recovery.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                recovery.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                recovery.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                recovery.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                recovery.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // The two null arguments are left empty for this unit. Run writes the results and
            // messages into DS.
            chiller = new ChillerSelector.WaterToWater(cooling, null, heating, recovery, null, nominalVolt, unitVolt, DS.CalculationRule);
            chiller.IsWaterReversible = true;
            chiller.GasType = DS.GeneralData.CoolingCircuit.GasType;
            chiller.EvaporatorType = DS.GeneralData.InnerExchanger.Type;
            chiller.SkipStatusOnErrors = this.SkipStatusOnErrors;
            chiller.Run(DS);

            // The calculator's messages are appended to any already in DS, so the checks below
            // also see those.
            DS.Messages.AddRange(chiller.Messages);

            if (DS.Messages.Count() > 0)
            {
                // Loops over a snapshot. A flow message becomes a warning only when its limit is a
                // number, the exchanger's thermal step is between 3 and 10 inclusive and the flow
                // is really past the limit. Example: step 5, flow 1.2 and minimum 1.5 make it a
                // warning; step 12 leaves it an error.
                foreach (zentaVio.Generic.CalculationMessage message in DS.Messages.ToList())
                {
                    if (DS.Results.Cooling.ToDo == true && message.where == zentaVio.Generic.eCalcWhere.Cooling)
                    {
                        if (message.message == zentaVio.Generic.eCalcMessages.MinWaterFlow_Condenser
                            && !double.IsNaN(DS.GeneralData.OuterExchanger.MinimumFlow)
                            && DS.Results.Cooling.OuterExchanger.ThermalStep >= 3
                            && DS.Results.Cooling.OuterExchanger.ThermalStep <= 10
                            && DS.Results.Cooling.OuterExchanger.Flow < DS.GeneralData.OuterExchanger.MinimumFlow)
                        {
                            DS.Messages.Find((m) => m == message).IsWarning = true;
                        }

                        if (message.message == zentaVio.Generic.eCalcMessages.MaxWaterFlow_Condenser
                            && !double.IsNaN(DS.GeneralData.OuterExchanger.MaximumFlow)
                            && DS.Results.Cooling.OuterExchanger.ThermalStep >= 3
                            && DS.Results.Cooling.OuterExchanger.ThermalStep <= 10
                            && DS.Results.Cooling.OuterExchanger.Flow > DS.GeneralData.OuterExchanger.MaximumFlow)
                        {
                            DS.Messages.Find((m) => m == message).IsWarning = true;
                        }

                        if (message.message == zentaVio.Generic.eCalcMessages.MinWaterFlow_Evaporator
                            && !double.IsNaN(DS.GeneralData.InnerExchanger.MinimumFlow)
                            && DS.Results.Cooling.InnerExchanger.ThermalStep >= 3
                            && DS.Results.Cooling.InnerExchanger.ThermalStep <= 10
                            && DS.Results.Cooling.InnerExchanger.Flow < DS.GeneralData.InnerExchanger.MinimumFlow)
                        {
                            DS.Messages.Find((m) => m == message).IsWarning = true;
                        }

                        if (message.message == zentaVio.Generic.eCalcMessages.MaxWaterFlow_Evaporator
                            && !double.IsNaN(DS.GeneralData.InnerExchanger.MaximumFlow)
                            && DS.Results.Cooling.InnerExchanger.ThermalStep >= 3
                            && DS.Results.Cooling.InnerExchanger.ThermalStep <= 10
                            && DS.Results.Cooling.InnerExchanger.Flow > DS.GeneralData.InnerExchanger.MaximumFlow)
                        {
                            DS.Messages.Find((m) => m == message).IsWarning = true;
                        }

                        // Recomputed after each cooling message: cooling counts as passed only
                        // while no cooling message remains a non-warning.
                        DS.Results.Cooling.Status = DS.Messages.Where((m) => m.where == zentaVio.Generic.eCalcWhere.Cooling && m.IsWarning == false).Count() == 0;
                    }

                    // Same rules for heating, using heating results but the same exchanger flow
                    // limits.
                    if (DS.Results.Heating.ToDo == true && message.where == zentaVio.Generic.eCalcWhere.Heating)
                    {
                        if (message.message == zentaVio.Generic.eCalcMessages.MinWaterFlow_Condenser
                            && !double.IsNaN(DS.GeneralData.OuterExchanger.MinimumFlow)
                            && DS.Results.Heating.OuterExchanger.ThermalStep >= 3
                            && DS.Results.Heating.OuterExchanger.ThermalStep <= 10
                            && DS.Results.Heating.OuterExchanger.Flow < DS.GeneralData.OuterExchanger.MinimumFlow)
                        {
                            DS.Messages.Find((m) => m == message).IsWarning = true;
                        }

                        if (message.message == zentaVio.Generic.eCalcMessages.MaxWaterFlow_Condenser
                            && !double.IsNaN(DS.GeneralData.OuterExchanger.MaximumFlow)
                            && DS.Results.Heating.OuterExchanger.ThermalStep >= 3
                            && DS.Results.Heating.OuterExchanger.ThermalStep <= 10
                            && DS.Results.Heating.OuterExchanger.Flow > DS.GeneralData.OuterExchanger.MaximumFlow)
                        {
                            DS.Messages.Find((m) => m == message).IsWarning = true;
                        }

                        if (message.message == zentaVio.Generic.eCalcMessages.MinWaterFlow_Evaporator
                            && !double.IsNaN(DS.GeneralData.InnerExchanger.MinimumFlow)
                            && DS.Results.Heating.InnerExchanger.ThermalStep >= 3
                            && DS.Results.Heating.InnerExchanger.ThermalStep <= 10
                            && DS.Results.Heating.InnerExchanger.Flow < DS.GeneralData.InnerExchanger.MinimumFlow)
                        {
                            DS.Messages.Find((m) => m == message).IsWarning = true;
                        }

                        if (message.message == zentaVio.Generic.eCalcMessages.MaxWaterFlow_Evaporator
                            && !double.IsNaN(DS.GeneralData.InnerExchanger.MaximumFlow)
                            && DS.Results.Heating.InnerExchanger.ThermalStep >= 3
                            && DS.Results.Heating.InnerExchanger.ThermalStep <= 10
                            && DS.Results.Heating.InnerExchanger.Flow > DS.GeneralData.InnerExchanger.MaximumFlow)
                        {
                            DS.Messages.Find((m) => m == message).IsWarning = true;
                        }

                        DS.Results.Heating.Status = DS.Messages.Where((m) => m.where == zentaVio.Generic.eCalcWhere.Heating && m.IsWarning == false).Count() == 0;
                    }
                }
            }

            // IPLV is element [0] of the diagram that GetNotes also reads, and it is set before
            // the StandardOnly early return, so it is always filled.
            DS.GeneralData.Cooling.IPLV = GetEfficiencyRatio();

            //se non sono richieste le part load data, usciamo subito
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.StandardOnly) return;

            // The search keys also push the engine code for a private engine, so the part-load
            // lookup uses the current model.
            System.Tuple<string, string> searchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            // The first part-load point is given the full-load cooling capacity and power before
            // the part-load calculation for cooling runs.
            if (DS.Results.Cooling.PartLoadData.Count > 0)
            {
                DS.Results.Cooling.PartLoadData[0].Capacity = DS.GeneralData.Cooling.Capacity;
                DS.Results.Cooling.PartLoadData[0].Power = DS.GeneralData.Cooling.Power;

                part_load.Calculate4AHRI(
                    unitCode,
                    unitConfig.GetKey("size"),
                    searchKeys.Item1,
                    searchKeys.Item2,
                    DS.Results.Cooling.PartLoadData,
                    DS.GeneralData.OuterExchanger.Kcoefficient,
                    DS.GeneralData.InnerExchanger.Kcoefficient,
                    DS.GeneralData.CoolingCircuit.ThermalDispersion,
                    null, null,
                    chiller.IsWaterReversible,
                    partLoad.OperatingMode.Cooling);
            }

            if (DS.Results.Heating.PartLoadData.Count > 0)
            {
                // The heating part-load list also starts from the cooling capacity and power, and
                // is then computed in heating mode with the same keys and exchanger coefficients.
                DS.Results.Heating.PartLoadData[0].Capacity = DS.GeneralData.Cooling.Capacity;
                DS.Results.Heating.PartLoadData[0].Power = DS.GeneralData.Cooling.Power;

                part_load.Calculate4AHRI(
                    unitCode,
                    unitConfig.GetKey("size"),
                    searchKeys.Item1,
                    searchKeys.Item2,
                    DS.Results.Heating.PartLoadData,
                    DS.GeneralData.OuterExchanger.Kcoefficient,
                    DS.GeneralData.InnerExchanger.Kcoefficient,
                    DS.GeneralData.CoolingCircuit.ThermalDispersion,
                    null, null,
                    chiller.IsWaterReversible,
                    partLoad.OperatingMode.Heating);
            }
        }

        /// <summary>
        /// Finds the water temperature at which to read the polynomial from the DS results of the
        /// mode involved, then loads coefficients for the model key. Heating types are mapped to
        /// their cooling table types, so heating reads cooling tables at a heating-derived
        /// temperature.
        /// </summary>
        private double[] loadPolyData(zentaVio.Generic.ePolyType unitType)
        {
            double DT;
            var searchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType)
            {
                case zentaVio.Generic.ePolyType.CoolingCapacity:
                case zentaVio.Generic.ePolyType.CoolingAbsorbed:
                    // Uses the source-circuit inlet and outlet with the cooling default difference
                    // and thermal step in cooling mode.
                    DT = ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(
                        DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature,
                        COOLING_GEO_WATER_DT, DS.Results.Cooling.OuterExchanger.ThermalStep, OM.Cooling);
                    break;

                case zentaVio.Generic.ePolyType.HeatingCapacity:
                    // The type is changed before the lookup, so LoadPolynomial receives
                    // CoolingCapacity.
                    unitType = zentaVio.Generic.ePolyType.CoolingCapacity;
                    DT = ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(
                        DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
                        HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, OM.Heating);
                    break;

                case zentaVio.Generic.ePolyType.HeatingAbsorbed:
                    unitType = zentaVio.Generic.ePolyType.CoolingAbsorbed;
                    DT = ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(
                        DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
                        HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, OM.Heating);
                    break;

                case zentaVio.Generic.ePolyType.PartialRecoveryCapacity:
                case zentaVio.Generic.ePolyType.TotalRecoveryCapacity:
                    // Recovery uses the recovery inner-exchanger temperatures and thermal step in
                    // heating mode; partial and total recovery keep their own types.
                    DT = ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(
                        DS.Results.Recovery.InnerExchanger.InletTemperature, DS.Results.Recovery.InnerExchanger.OutletTemperature,
                        RECOVERY_WATER_DT, DS.Results.Recovery.InnerExchanger.ThermalStep, OM.Heating);
                    break;

                default:
                    // Any other type gives NaN as the temperature for the lookup.
                    DT = double.NaN;
                    break;
            }

            return zentaVio.Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), searchKeys.Item1, searchKeys.Item2, unitType, 0, DT, 0);
        }

        /// <summary>
        /// Uses the engine's current size and application, so the engine's code must already be
        /// set.
        /// </summary>
        private List<Envelope> loadEnvelopes(zentaVio.Generic.eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), unitConfig.GetKey("application"), operationMode);
        }

        /// <summary>
        /// Always passes Cooling as the fixed fourth argument and the requested mode as the fifth;
        /// the unitVersion parameter receives the application value in every caller.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, zentaVio.Generic.eCalcWhere operationMode)
        {
            return zentaVio.Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, zentaVio.Generic.eCalcWhere.Cooling, operationMode);
        }

        /// <summary>
        /// Element [0] of the curve "0" / type "0" diagram; GetNotes reads elements [1] to [4] of
        /// that diagram.
        /// </summary>
        private double GetEfficiencyRatio()
        {
            return GetEfficiencyData("0", "0")[0];
        }

        /// <summary>
        /// Reads the generic diagram for the current size with an empty third key and the given
        /// curve and type.
        /// </summary>
        private double[] GetEfficiencyData(string curve_type, string sp_type)
        {
            return zentaVio.Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, curve_type, sp_type);
        }
    }
}
