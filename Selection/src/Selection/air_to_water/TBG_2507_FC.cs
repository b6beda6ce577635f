/*
 * Configures and calculates an air-cooled chiller with free cooling. It sets fixed operating
 * limits, loads a unit's data for a commercial code, runs the cooling, free-cooling and optional
 * recovery calculations, and serves envelopes, notes, search results and technical text from the
 * loaded result. Init must run first: it fills unitCode, selType and unitConfig, then calls Setup
 * for the limits. GetUnitData is the main entry. It caches by commercial code through oldComCode
 * and the shared ke data set, loads pumps with loadPlumbingData, then calcWorkingModes feeds
 * polynomials from loadPolyData and envelopes from loadEnvelopes into the calculator. When the
 * engine is linked, the engine's commercial code is never rewritten here; otherwise several entry
 * points write the code they receive into it first.
 */
using Aldenex.Configurator;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static zentaVio.Generic;
using NCalc;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Selection.air_to_water
{
    /// <summary>
    /// Each instance holds one loaded unit in ke plus the configuration engine, so its methods
    /// depend on the order Init, GetUnitData, then the query methods.
    /// </summary>
    internal class TBG_2507_FC : _Base
    {
        /// <summary>
        /// Commercial code whose data currently sits in ke; empty means nothing valid is loaded, so
        /// the next GetUnitData call always reloads.
        /// </summary>
        string oldComCode = string.Empty;

        /// <summary>
        /// Both voltages are set to 400 in GetUnitData before loadPlumbingData reads unitVolt, and
        /// both are passed on to the calculator.
        /// </summary>
        int unitVolt;
        int nominalVolt;
        eSelectionType selType;

        /// <summary>
        /// Number of standby pumps added to the running pump count in the technical document; reset
        /// on every plumbing load.
        /// </summary>
        int standby_pumps;

        /// <summary>
        /// Builds a private engine from the code, so isEngineLinked is false and later calls may
        /// overwrite its commercial code.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // Only the stored unitCode loses ".UE"; the engine still receives the full unit_code,
            // so data lookups keyed on unitCode use the shared code.
            unitCode = unit_code.Replace(".UE", ""); //Gestione dei .UE che per ora sono uguali ai .U
            selType = sel_type;
            //
            unitConfig = new ConfigEngine(unit_code);
            // In Checking mode the engine binds to matches; the other Init reads this same flag
            // back to recover the selection type.
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            //
            isEngineLinked = false;
            // Setup must run after the fields above because it only fills limits and unit info and
            // does not touch the engine.
            Setup();
        }

        /// <summary>
        /// Reuses an engine owned by the caller; isEngineLinked true stops this class from changing
        /// that engine's commercial code anywhere below.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            // Selection type is derived from the engine flag: BindToMatches true gives Checking,
            // false gives Selecting.
            selType = (engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selecting);
            //
            unitConfig = engine;
            //
            isEngineLinked = true;
            Setup();
        }

        public void Setup()
        {
            // A fresh part-load helper is created on every Setup, so part-load state never carries
            // over between Init calls.
            part_load = new partLoad();
            //
            COOLING_AIR_MIN = -10;          //min. TBS aria
            COOLING_AIR_MAX = 44;           //max. TBS aria
            COOLING_AIR = 35;            //valore nominale

            COOLING_WATER_OUT_MIN = 5;      //min. Tw uscita
            COOLING_WATER_OUT_MAX = 25;     //max. Tw uscita
            COOLING_WATER_OUT = 7;       //valore nominale

            COOLING_WATER_DT_MIN = 3;      //min. DT
            COOLING_WATER_DT_MAX = 15;     //max. DT
            COOLING_WATER_DT = 5;        //valore nominale

            // Free-cooling water inlet limits follow from the cooling limits: minimum 5 + 3 = 8,
            // maximum 25 + 15 = 40.
            FREECOOLING_WATER_IN_MIN = COOLING_WATER_OUT_MIN + COOLING_WATER_DT_MIN;                             //min. Tw ingresso
            FREECOOLING_WATER_IN_MAX = COOLING_WATER_OUT_MAX + COOLING_WATER_DT_MAX;                            //max. Tw ingresso
            FREECOOLING_AIR_MIN = -20;                                           //min. TBS aria
            // With an inlet maximum of 40 the free-cooling air maximum becomes 38; loadEnvelopes
            // uses these values as the free-cooling envelope corners.
            FREECOOLING_AIR_MAX = FREECOOLING_WATER_IN_MAX - 2;  //max. TBS aria
            FREECOOLING_AIR = 2;                                           //valore nominale

            UnitInfo.Family = Families.AirCondensed;
            UnitInfo.Type = Types.FreeCooling;
        }

        /// <summary>
        /// Returns true when ke holds no error messages; unitDS always receives ke at the end,
        /// including on the cached path.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {   //prendo i dati che premio tasto calcola
            // Same code as last time: the loaded data in ke is reused and only recalculated when
            // CalculateToo is set.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Cached data is copied onto the caller's set before recalculating; any
                    // message then present on ke stops the call with false and hands those
                    // messages back.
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
                // New code: the caller's data set becomes the working set ke for loading and
                // calculating.
                ke = unitDS;
                // The code is remembered before loading. A later failure clears it, so the next
                // request with this code loads it again.
                oldComCode = unitDS.CommercialCode;
                if (!this.isEngineLinked)
                {
                    this.unitConfig.CommercialCode = ke.CommercialCode;         //new code
                }
                // Reading the size key is the first use of the new code; a parse error found by
                // the engine aborts before any data is cleared.
                ke.UnitSize = this.unitConfig.GetKey("size");
                if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }
                //
                ke.ClearData();
                //
                ke.rateItaly = this.unitConfig.UnitRateIta;
                ke.rateForeign = this.unitConfig.UnitRateExp;
                //
                unitVolt = 400;
                // Voltages are set here because loadPlumbingData below loads pumps for unitVolt.
                nominalVolt = 400;
                //
                if (!ke.LoadValues(
                    Generic.BuildDbVersion(this.unitConfig.GetKey("model"), this.unitConfig.GetKey("version")),         //main
                    Generic.BuildDbVersion(this.unitConfig.GetKey("model"), this.unitConfig.GetKey("version")),         //ven
                    Generic.BuildDbVersion(this.unitConfig.GetKey("model"), this.unitConfig.GetKey("version"), this.unitConfig.GetKey("plumbing")),     //plu
                    string.Empty, //pum
                    string.Empty, //noi
                    Generic.BuildDbVersion(this.unitConfig.GetKey("model"), this.unitConfig.GetKey("version"), this.unitConfig.GetKey("refrigerant")),  //str
                    Generic.BuildDbVersion(this.unitConfig.GetKey("model"), this.unitConfig.GetKey("version")),         //key
                    Generic.BuildDbVersion(this.unitConfig.GetKey("model"), this.unitConfig.GetKey("version")),         //com
                    Generic.BuildDbVersion(this.unitConfig.GetKey("model"), this.unitConfig.GetKey("heat_recovery"), this.unitConfig.GetKey("version"), this.unitConfig.GetKey("plumbing")),        //rec
                    Generic.BuildDbVersion(this.unitConfig.GetKey("model"), this.unitConfig.GetKey("version")))                                         //range
                    )
                {
                    // A failed load clears the cache code so the same code is loaded again on the
                    // next call.
                    oldComCode = string.Empty;
                    return false;
                }
                //
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Reference inlet is outlet plus nominal DT: 7 + 5 = 12.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                //
                ke.GeneralData.FreeCooling.referenceAirTemperatureDB = FREECOOLING_AIR;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = FREECOOLING_AIR_MAX;
                ke.GeneralData.FreeCooling.referenceWaterTemperatureIN = this.FREECOOLING_WATER_IN;
                //
                ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg", "i", (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "": "_SP"));
                //
                loadPlumbingData();
                //
                if (this.unitConfig.IsValue("coil", "R") || this.unitConfig.IsValue("coil", "S") || this.unitConfig.IsValue("coil", "V"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                    //
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }
            }

            if (CalculateToo)
            {
                // Runs on both the new-code and cached paths, so recalculation never depends on
                // reloading.
                calcWorkingModes();
            }

            // Working weight is only derived when both empty weight and exchanger water content
            // are known. Example: 2000 empty plus 150 content gives 2150.
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content>0)
            {
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content;
                // A heat-recovery value other than "°" must add the recovery exchanger content; if
                // that content is 0, the working weight is set to 0 instead of a partial figure.
                if (!unitConfig.IsValue("heat_recovery", "°"))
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
        /// Returns the (model, version) pair used to look up polynomials and part-load data; an
        /// empty pair signals an uninitialised unit or a code that fails to parse.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
            {
                return Tuple.Create(string.Empty, string.Empty);
            }
            //
            if (this.isEngineLinked == false)
            {
                // Only an unlinked engine takes the code passed in; a linked engine answers for
                // its current code, whatever was passed.
                this.unitConfig.CommercialCode = commercialCode;    //new code
                if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }
            //
            var model = this.unitConfig.GetKey("model");
            var version = this.unitConfig.GetKey("version");

            return Tuple.Create(model, version);
        }

        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (this.isEngineLinked == false)
            {
                this.unitConfig.CommercialCode = commercial_code;    //new code
            }
            // Expects the air dry-bulb control first and the water-outlet control second.
            UpdateCoolTBS(ctrls[0], ctrls[1]);      //first is COOLING
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (this.isEngineLinked == false)
            {
                this.unitConfig.CommercialCode = commercialCode;    //new code
            }
            // Local envelopes are only returned when the engine now holds the requested code; with
            // a linked engine on another code the base class answers instead.
            if (this.unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }
            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Lists the configurations that meet the searched keys and asked capacities; the list is
        /// empty unless "air_freecooling" and at least one supported version key are present.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> unitList = new List<Tuple<string, string>>();
            List<string> versions = new List<string>();

            if (!searchedKeys.Contains("air_freecooling"))
            {
                return unitList;
            }
            if (searchedKeys.Contains("version-highefficiency"))
            {
                // Version key "version-highefficiency" selects "A" and
                // "version-lownoise-highefficiency" selects "E"; both may be searched together.
                versions.Add("A");
            }
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                versions.Add("E");
            }
            if (versions.Count == 0)
            {
                return unitList;
            }
            //
            DataTable searchset;
            // The nested loop only adds combined versions when plumbings has entries; as built it
            // adds none, so the search uses the version letters alone.
            List<string> models = new List<string>() { "F", "P" };
            List<string> plumbings = new List<string>();
            for (int i = 0; i < models.Count; i++)
            {
                for (int j = 0; j < plumbings.Count; j++)
                {
                    versions.Add(Generic.BuildDbVersion(models[i], plumbings[j]));
                }
            }
            Tuple<int, int> cooling_range = new Tuple<int, int>(0, 0);
            Tuple<int, int> freecooling_range = new Tuple<int, int>(0, 0);
            // Capacity ranges stay (0, 0) when nothing is asked; otherwise they span the asked
            // capacity minus and plus its percentage tolerance.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                cooling_range = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100), referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
            }
            if (referenceDS.Results.FreeCooling.Capacity_Asked > 0)
            {
                freecooling_range = new Tuple<int, int>(referenceDS.Results.FreeCooling.Capacity_Asked * (1 - referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100), referenceDS.Results.FreeCooling.Capacity_Asked * (1 + referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100));
            }
            searchset = Generic.FindUnitRange(unitCode, versions.ToArray(), cooling_range, null, freecooling_range);
            if (searchset == null || searchset.Rows.Count == 0)
            {
                return unitList;
            }
            //
            var options = this.unitConfig.GetChosenOptions();
            //
            foreach (DataRow row in searchset.Rows)
            {
                options[0] = row["Size"].ToString();
                // The Version column is read as space-separated parts, the first written to the
                // model key and the second to the version key.
                var temp = row["Version"].ToString().Split(' ');
                options[this.unitConfig.GetKeyIndex("model")] = temp[0];
                options[this.unitConfig.GetKeyIndex("version")] = temp[1];
                //
                if (this.unitConfig.CheckConfiguration(options))
                {
                    // The display name is the unit name followed by all option values joined with
                    // no separator.
                    unitList.Add(new Tuple<string, string>(this.unitConfig.UnitCode, this.unitConfig.UnitName + string.Join("", options.ToArray())));
                }
            }
            return unitList;
        }

        public override Paragraph[] TechnicalDocument(string language = null)
        {
            // Null is returned until GetUnitData has loaded a unit, since every value below comes
            // from ke.
            if (ke == null || unitConfig == null)
            {
                return null;
            }
            return Generic.GetTechnicalDocument(
                language,
                unitConfig, "model", false, false, false,
                //
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature,
                ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.Results.FreeCooling.Capacity, ke.Results.FreeCooling.AirExchanger.DryTemperature,
                ke.Results.FreeCooling.WaterExchanger.InletTemperature, ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber,
                ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(),
                (!this.unitConfig.IsValue("plumbing", "00") ? "plumbing": null),
                ke.Results.Cooling.Pumps.Count + standby_pumps,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                mSystem_converter);
        }

        /// <summary>
        /// Notes are only produced in warning mode; a call with warningOnly false always returns an
        /// empty list.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language=null)
        {
            var ret = new List<baseElement>();
            if (ke == null)
            {
                return ret;
            }
            if (warningOnly)
            {
                // Rules on the first cooling envelope mean the point needs its operating field
                // checked; the extra note depends on whether the outlet water is above 14.
                if (!string.IsNullOrEmpty(ke.Results.Cooling.Envelopes[0].Rules))
                {
                    ret.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
                    if (ke.Results.Cooling.WaterExchanger.OutletTemperature > 14)
                    {
                        ret.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_TurboCor_highTemp", language)));
                    }
                    else
                    {
                        ret.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_TurboCor_lowTemp", language)));
                    }
                }
                // Air below 0 requires the named accessory.
                if (ke.Results.Cooling.AirExchanger.DryTemperature < 0)
                {
                    ret.Add(new FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLATB")));   //"NOTA: Per avere un design minimo di -20°C è obbligatorio aggiungere l'accessorio {0}.");
                }
                // More than 20 glycol asks for the exchanger to be verified.
                if (ke.Results.Cooling.WaterExchanger.Glycol > 20)
                {
                    ret.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_VerifyExchangerForTooMuchGlycol", language)));
                }
            }
            return ret;
        }

        /// <summary>
        /// Sets the range of both controls and pulls their values back into range, using fixed
        /// limits when selecting and envelope limits when checking.
        /// </summary>
        void UpdateCoolTBS(control_item tbox, control_item wout_tbox)
        {
            double min_value = COOLING_AIR_MIN;
            double max_value = COOLING_AIR_MAX;
            double alt_value = COOLING_AIR;

            double wmin_value = COOLING_WATER_OUT_MIN;
            double wmax_value = COOLING_WATER_OUT_MAX;
            double walt_value = 0;

            if (selType == eSelectionType.Checking)
            {
                // Envelope Y is air dry-bulb and X is water outlet, so the ranges follow the union
                // of all cooling envelopes.
                var envelopes = loadEnvelopes(eCalcWhere.Cooling);
                min_value = envelopes.Min(envelope => envelope.MinY());
                max_value = envelopes.Max(envelope => envelope.MaxY());
                //
                wmin_value = envelopes.Min(envelope => envelope.MinX());
                wmax_value = envelopes.Max(envelope => envelope.MaxX());
            }
            //
            walt_value = Math.Round(tbox.value, 5);
            // An air value out of range is reset to the nominal 35, not clamped: 50 with a maximum
            // of 44 becomes 35.
            if (walt_value < min_value || walt_value > max_value)
            {
                tbox.value = alt_value;
            }
            tbox.minimum_value = min_value;
            tbox.maximum_value = max_value;
            //
            walt_value = Math.Round(wout_tbox.value, 5);
            // Water outlet is clamped to the nearest limit instead: 3 with a minimum of 5 becomes
            // 5.
            if (walt_value < wmin_value)
            {
                wout_tbox.value = wmin_value;
            }
            if (walt_value > wmax_value)
            {
                wout_tbox.value = wmax_value;
            }
            wout_tbox.minimum_value = wmin_value;
            wout_tbox.maximum_value = wmax_value;
        }

        /// <summary>
        /// Builds cooling, free-cooling and recovery inputs from ke, runs the calculator on ke,
        /// then adds part-load and IPLV results unless in TopDown mode.
        /// </summary>
        void calcWorkingModes()
        {
            AirToWater UI;
            AirToWater.UnitInfo cooling = new AirToWater.UnitInfo();
            AirToWater.UnitInfo free_cooling = new AirToWater.UnitInfo();
            AirToWater.UnitInfo heat_recovery = new AirToWater.UnitInfo();
            //
            cooling.Capacity = ke.GeneralData.Cooling.Capacity;
            cooling.Power = ke.GeneralData.Cooling.Power;
            cooling.Current = ke.GeneralData.Cooling.Current;
            cooling.Air_temperature = COOLING_AIR;
            cooling.WaterOut_temperature = COOLING_WATER_OUT;
            cooling.DT = COOLING_WATER_DT;
            cooling.DT_min = COOLING_WATER_DT_MIN;
            cooling.DT_max = COOLING_WATER_DT_MAX;
            cooling.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            cooling.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            cooling.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            //
            cooling.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            cooling.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            //
            cooling.envelopes = loadEnvelopes(eCalcWhere.Cooling, ke.Results.Cooling.WaterExchanger.OutletTemperature);
            //
            free_cooling.Capacity = ke.GeneralData.FreeCooling.Capacity;
            // Free-cooling power is taken from the unit's own free-cooling data, with no separate
            // polynomial for power.
            free_cooling.Power = ke.GeneralData.FreeCooling.Power; //calcolo delle potenze freecooling uguali a quello di funzionamento normale perchè i chiller hanno le stesse potenze
            free_cooling.Air_temperature = FREECOOLING_AIR;
            free_cooling.WaterOut_temperature = FREECOOLING_WATER_IN;
            free_cooling.Kcoefficient = ke.GeneralData.FreeCoolingExchanger.Kcoefficient;
            //
            free_cooling.coeff_capacity = loadPolyData(ePolyType.FreeCoolingCapacity_AirMode);
            //
            free_cooling.envelopes = loadEnvelopes(eCalcWhere.FreeCooling);
            //
            if (ke.Results.Recovery.ToDo)
            {
                heat_recovery.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
                //
                heat_recovery.Capacity = ke.GeneralData.Recovery.Capacity;
                heat_recovery.Power = ke.GeneralData.Recovery.Power;
                heat_recovery.WaterOut_temperature = RECOVERY_WATER_OUT;
                heat_recovery.DT = RECOVERY_WATER_DT;
                heat_recovery.DT_min = RECOVERY_WATER_DT_MIN;
                heat_recovery.DT_max = RECOVERY_WATER_DT_MAX;
                //
                heat_recovery.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                heat_recovery.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                heat_recovery.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }
            //
            UI = new AirToWater(cooling, free_cooling, null, heat_recovery, nominalVolt, unitVolt, ke.CalculationRule);
            UI.IsVBlock = true;
            UI.HighPerformanceFan = true;    //FC, sempre alte performance
            UI.SkipStatusOnErrors = SkipStatusOnErrors;
            UI.Run(ke);
            // The calculator's DCP state is kept on this instance for later use.
            this.DCPXon = UI.IsDCPactive;
            //
            ke.Messages.AddRange(UI.Messages);
            //
            if (CalculationMode == SelectionCalculationMode.TopDown) { return; }   //it goes further only when not in TopDown mode

            var partlKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            // Cooling energy analysis needs a valid cooling result and part-load data for this
            // size, model and version.
            if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), partlKeys.Item1, partlKeys.Item2, partLoad.OperatingMode.Cooling))
            {
                UI.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, partlKeys.Item1, partlKeys.Item2, COOLING_WATER_DT, 1, ke.Results.Cooling.WaterExchanger.InletTemperature);
            }
            if (ke.Results.FreeCooling.Status)
            {
                UI.Calculate_FreeCooling_EnergyAnalysis(ref ke, unitCode, partlKeys.Item1, partlKeys.Item2, COOLING_WATER_DT, 1, free_cooling, cooling, nominalVolt, unitVolt);
            }
            //
            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first part-load row with no water DT takes the full-load exchanger flow.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                {
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
                }
                part_load.Calculate(unitConfig.UnitCode, unitConfig.GetKey("size"), partlKeys.Item1, partlKeys.Item2,
                    ke.Results.Cooling.PartLoadData, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, 1,                     //100% load is from cooling side only
                    ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling, ke.CalculationRule);
                //
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)   //Important to be checked again to avoid issue on still 100% of load with low_noise/gu
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }
            //
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), partlKeys.Item1, partlKeys.Item2, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), Generic.AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Loads the polynomial for one curve type; the chosen value depends on the type and goes
        /// to the lookup with the model and version keys.
        /// </summary>
        double[] loadPolyData(ePolyType unitType)
        {
            double value;
            //
            //get keys
            var keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            //
            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                    // Cooling capacity and absorbed power curves both use the cooling air
                    // dry-bulb.
                    value = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case ePolyType.FreeCoolingCapacity_AirMode:
                    value = 0;  //not used in FC
                    break;
                case ePolyType.PartialRecoveryCapacity:
                    value = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                default:
                    // Unlisted types get NaN as their value.
                    value = double.NaN;
                    break;
            }
            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0, value);
        }

        /// <summary>
        /// Fills pumps for the chosen plumbing kit, counts standby pumps and adds pump current to
        /// the electrical totals.
        /// </summary>
        void loadPlumbingData()
        {
            standby_pumps = 0;
            // "00" means no pump kit: no pumps are loaded and the standby count stays 0.
            if (unitConfig.IsValue("plumbing", "00"))
            {
                return;
            }
            //
            ke.Results.Cooling.Pumps = Generic.LoadPumpList(
                unitCode,
                null,
                unitConfig.GetKey("model"),
                null,
                unitConfig.GetKey("plumbing"),
                unitVolt
            );
            // Free cooling gets its own copy of the pump list, so changes to one mode's pumps do
            // not reach the other.
            ke.Results.FreeCooling.Pumps = ke.Results.Cooling.Pumps.DeepCopy();
            // Kits starting with D or J have one standby pump per running pump.
            if (unitConfig.GetKey("plumbing").StartsWith("D") || unitConfig.GetKey("plumbing").StartsWith("J"))
            {
                standby_pumps = ke.Results.Cooling.Pumps.Count;
            }
            //
            foreach (var pump in ke.Results.Cooling.Pumps)
            {
                // Pump current is added only to FLA and LRA values already above 0. Example: FLA
                // 120 with two pumps of 4 becomes 128.
                if (ke.GeneralData.Electrics.FLA > 0)
                {
                    ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                }
                if (ke.GeneralData.Electrics.LRA > 0)
                {
                    ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
                }
            }
            // A kit that yields no pumps leaves a message that cannot be cleared.
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new CalculationMessage()
                {
                    message = eCalcMessages.PumpMissedMatch,
                    Clearable = false
                });
            }
        }

        /// <summary>
        /// Without an outlet temperature it returns envelopes for drawing and checking; with one it
        /// returns the envelopes whose rules accept that temperature.
        /// </summary>
        List<Envelope> loadEnvelopes(eCalcWhere operationMode, double waterOutletTemperature = double.NaN)
        {
            if (operationMode == eCalcWhere.FreeCooling)
            {
                // The free-cooling envelope is built from the Setup limits as (water inlet, air)
                // points: (8, -20), (8, 6), (40, 38), (40, -20).
                var ret = new List<Envelope>();
                var item = new Envelope();
                item.Add((float)FREECOOLING_WATER_IN_MIN, (float)FREECOOLING_AIR_MIN);
                item.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_WATER_IN_MIN - 2));
                item.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MAX);
                item.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MIN);
                item.LocalizationTag = "std";
                item.Type = Envelope.EnvelopeType.Standard;
                //
                ret.Add(item, eCalcWhere.FreeCooling);
                return ret;
            }
            else
            {
                var data = Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")), operationMode);
                //
                var ret = new List<Envelope>();
                if (double.IsNaN(waterOutletTemperature))
                {
                    //only to draw envelopes on graph and to use them in "Check"
                    var temp = data.Where(env => env.Tag == "highNoise").ToArray();
                    if (temp.Length > 1)
                    {
                        temp[0].MergeWith(temp[1]);
                    }
                    if (temp.Length > 0)
                    {
                        ret.Add(temp[0].DeepCopy());
                    }
                    temp = data.Where(env => env.Tag == "lowNoise").ToArray();
                    if (temp.Length > 1)
                    {
                        temp[0].MergeWith(temp[1]);
                    }
                    if (temp.Length > 0)
                    {
                        ret.Add(temp[0].DeepCopy());
                    }
                    //
                    return ret;
                }
                else
                {
                    //only to find the right envelope on CHECK & SELECT
                    foreach (var envelope in data)
                    {
                        if (!string.IsNullOrEmpty(envelope.Rules))
                        {
                            // Rules are NCalc expressions with the parameter "two" bound to the
                            // outlet temperature; the result is cast to bool.
                            var expr = new Expression(envelope.Rules);
                            expr.Parameters["two"] = waterOutletTemperature;
                            if ((bool)expr.Evaluate())
                            {
                                ret.Add(envelope);
                            }
                        }
                        else
                        {
                            // Envelopes without rules always apply.
                            ret.Add(envelope);
                        }
                    }
                }
                return ret;
            }
        }
    }
}
