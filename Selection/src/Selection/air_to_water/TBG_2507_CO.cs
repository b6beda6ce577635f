/*
 * Sizes and calculates one air-cooled, cooling-only chiller model from a commercial code, keeping
 * one configuration engine (unitConfig) and the last loaded unit data (ke) as state that every
 * other member reads. Init binds the engine, either one it builds from a unit code or one passed
 * in, and Setup fixes the default and limit temperatures. GetUnitData loads table data for a
 * commercial code, caches it under oldComCode, and then runs calcWorkingModes. That method feeds
 * polynomials, envelopes and exchanger data to the AirToWater calculator and can add part-load and
 * IPLV figures. The envelope, option-limit, unit-list, document and note members depend on
 * GetUnitData having run first. On an engine the class built itself, most public members also
 * write their commercial code into the shared engine, which changes what later GetKey calls
 * return.
 */
namespace Selection.air_to_water
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Aldenex.ChillerSelector;
    using static Aldenex.ChillerSelector.Calculator;
    using Aldenex.Configurator;
    using zentaVio;
    using ConfigEngine = Aldenex.Configurator.ConfigEngine;
    using static PageDocument.Document;

    /// <summary>
    /// The class that represents the air to water selection product 'TBG-2 507/CO' that inherits from the abstract _Base class.
    /// </summary>
    internal class TBG_2507_CO : _Base
    {
        /// <summary>
        /// Supply voltage of the unit. GetUnitData sets it to 400 on a full load, and it is passed
        /// to LoadPumpList and to the AirToWater calculator.
        /// </summary>
        private int unitVolt;
        /// <summary>
        /// Nominal voltage handed to the AirToWater calculator together with unitVolt. It is also
        /// set to 400 on a full load.
        /// </summary>
        private int nominalVolt;
        /// <summary>
        /// Selection type. When it is Checking, UpdateCoolTBS takes its control limits from the
        /// loaded envelopes instead of the fixed constants set in Setup.
        /// </summary>
        private zentaVio.Generic.eSelectionType selType;
        /// <summary>
        /// Pumps counted as standby. TechnicalDocument adds this to the number of calculated pumps,
        /// and loadPlumbingData resets it on every full load.
        /// </summary>
        private int standby_pumps;
        /// <summary>
        /// Commercial code of the data held in ke. GetUnitData compares against it to skip a full
        /// reload, and it is reset to empty on any failed load so the next call retries.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// Initializes the selection manager.
        /// </summary>
        /// <param name="unit_code">The unit code of the selection.</param>
        /// <param name="sel_type">The selection type.</param>
        /// <param name="commercial_code">The commercial code of the selection.</param>
        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
        {
            // unitCode, used for database lookups, drops the ".UE" suffix, while the engine below
            // still receives the full unit_code.
            this.unitCode = unit_code.Replace(".UE", string.Empty);
            this.selType = sel_type;
            this.unitConfig = new ConfigEngine(unit_code);
            // The engine binds to matches only when checking. The other Init overload reads this
            // flag back to work out the selection type.
            this.unitConfig.BindToMatches = sel_type == zentaVio.Generic.eSelectionType.Checking;
            this.unitConfig.CommercialCode = commercial_code;
            // Not linked means this class owns the engine, so later members push their commercial
            // code into it before they read keys.
            this.isEngineLinked = false;
            this.Setup();
        }

        /// <summary>
        /// Initializes the selection manager.
        /// </summary>
        /// <param name="engine">The configuration engine.</param>
        public override void Init(ConfigEngine engine)
        {
            this.unitCode = engine.UnitCode.Replace(".UE", string.Empty);
            // Reverses the mapping used by the other overload: BindToMatches true gives Checking,
            // and false gives Sizing.
            this.selType = engine.BindToMatches ? zentaVio.Generic.eSelectionType.Checking : zentaVio.Generic.eSelectionType.Sizing;
            this.unitConfig = engine;
            // Linked engines are driven by the caller. Members below never assign CommercialCode
            // on them and read whatever code the engine already holds.
            this.isEngineLinked = true;
            this.Setup();
        }

        /// <summary>
        /// Sets flags that are different to the _Base class.
        /// </summary>
        private void Setup()
        {
            // A new partLoad calculator is created for each Init, so part-load state is not shared
            // between initialisations.
            this.part_load = new partLoad();
            this.COOLING_AIR_MIN = -10;
            this.COOLING_AIR_MAX = 46;
            // These air and water values are the reference point. calcWorkingModes copies them
            // into the calculator input, and UpdateCoolTBS uses them as limits when sizing.
            this.COOLING_AIR = 35;

            this.COOLING_WATER_OUT_MIN = 5;
            this.COOLING_WATER_OUT_MAX = 25;
            this.COOLING_WATER_OUT = 7;
            this.COOLING_WATER_DT_MIN = 3;
            this.COOLING_WATER_DT_MAX = 15;
            // The default water inlet is outlet plus DT, so 7 + 5 gives 12 (see GetUnitData).
            this.COOLING_WATER_DT = 5;

            this.UnitInfo.Family = UnitInfos.Families.AirCondensed;
            this.UnitInfo.Type = UnitInfos.Types.CoolingOnly;
        }

        /// <summary>
        /// Fetches all the unit data and puts it into the <see cref="sAWchiller"/> object.
        /// </summary>
        /// <param name="unitDS">The object to put the fetched data into.</param>
        /// <param name="CalculateToo">Whether or not to calculate the rows too.</param>
        /// <returns>True if the fetch didn't find any error.</returns>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last successful load: the database data in ke is reused and only
            // the caller's input is copied over it.
            if (this.oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Copies the caller's data into the cached ke while keeping its pump list. If
                    // that copy produces messages, they go back to the caller and no calculation
                    // runs.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref this.ke);
                    if (this.ke.Messages.Count > 0)
                    {
                        unitDS.Messages = this.ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // The caller's object becomes the cached data, and oldComCode is updated straight
                // away, so a later call with the same code takes the cheaper branch above, unless
                // the code could not be parsed or loading below returns early.
                this.ke = unitDS;
                this.oldComCode = unitDS.CommercialCode;

                // setup the configuration
                if (!this.isEngineLinked)
                {
                    this.unitConfig.CommercialCode = this.ke.CommercialCode;
                }

                // The size key drives the drawing-name choice and the polynomial, envelope and
                // part-load lookups below.
                this.ke.UnitSize = this.unitConfig.GetKey("size");

                // set our reason d'etre, hopefully commercial code is ok
                if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    // Clearing the cache key makes the next call with this code retry the full
                    // load instead of reusing half-filled data.
                    this.oldComCode = string.Empty;
                    return false;
                }

                this.ke.ClearData();
                this.ke.rateItaly = this.unitConfig.UnitRateIta;
                this.ke.rateForeign = this.unitConfig.UnitRateExp;

                // set custom options
                this.unitVolt = 400;
                this.nominalVolt = 400;

                // Each table lookup gets a label built from configuration keys. A heat_recovery
                // value of "°" means no recovery, so the recovery label is empty. If any load
                // fails, the cache key is cleared and false is returned.
                if (!this.ke.LoadValues(
                this.unitConfig.GetKey("version"), // airLabel
                this.unitConfig.GetKey("version"), // waterLabel
                Generic.BuildDbVersion(this.unitConfig.GetKey("version"), this.unitConfig.GetKey("plumbing")), // pumpLabel
                this.unitConfig.IsValue("heat_recovery", "°") ? string.Empty : Generic.BuildDbVersion(this.unitConfig.GetKey("heat_recovery"), this.unitConfig.GetKey("version")), // recoveryLabel
                this.unitConfig.GetKey("heat_recovery"),
                Generic.BuildDbVersion(this.unitConfig.GetKey("version"), this.unitConfig.GetKey("refrigerant")),
                this.unitConfig.GetKey("version"), // coolingLabel
                this.unitConfig.GetKey("version"), // compressorsLabel
                Generic.BuildDbVersion(this.unitConfig.GetKey("heat_recovery"), this.unitConfig.GetKey("version"), this.unitConfig.GetKey("plumbing")), // drawingLabel
                this.unitConfig.GetKey("version"))) // pressureLabel
                {
                    this.oldComCode = string.Empty;
                    return false;
                }

                this.ke.GeneralData.Cooling.referenceAirTemperatureDB = this.COOLING_AIR;
                // Example: with the defaults, OUT 7 and DT 5 give an inlet reference of 12.
                this.ke.GeneralData.Cooling.referenceWaterTemperatureIN = this.COOLING_WATER_OUT + this.COOLING_WATER_DT;
                this.ke.GeneralData.Cooling.referenceWaterTemperatureOUT = this.COOLING_WATER_OUT;

                string electroFan = "i";
                // The external fan variant "e" applies only to sizes 1230, 1310 and 2230 in
                // version A or E. Every other combination keeps "i".
                if (ke.UnitSize == "1230" || ke.UnitSize == "1310" || ke.UnitSize == "2230")
                {
                    if (unitConfig.IsValue("version", "A") || unitConfig.IsValue("version", "E"))
                    {
                        electroFan = "e";
                    }
                }

                // Example: size 1310, version A, with a non-empty technical space gives
                // "VBlock_QEe_SP.jpg". Another size with an empty space gives "VBlock_QEi.jpg".
                ke.GeneralData.Dimensions.DrawingName = $"VBlock_QE{electroFan}{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? string.Empty : "_SP")}.jpg";

                // Runs after LoadValues because it adds pump currents onto the FLA and LRA values
                // that loading filled in.
                this.loadPlumbingData();

                // For coil options R, S and V, weights and charges are blanked. A zero empty
                // weight also makes the working-weight step below leave Weight_working at zero.
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }
            }

            // Both the cached and the fresh branch reach this point, so results are recalculated
            // for every call that asks for them.
            if (CalculateToo)
            {
                this.calcWorkingModes();
            }

            // Calculate the working weight
            if (this.ke.GeneralData.Weight_empty > 0 && this.ke.GeneralData.WaterExchanger.Content > 0)
            {
                this.ke.GeneralData.Weight_working = this.ke.GeneralData.Weight_empty + (int)this.ke.GeneralData.WaterExchanger.Content;

                if (!this.unitConfig.IsValue("heat_recovery", "°"))
                {
                    if (this.ke.GeneralData.RecoveryExchanger.Content == 0)
                    {
                        this.ke.GeneralData.Weight_working = 0;
                    }
                    else
                    {
                        this.ke.GeneralData.Weight_working += (int)this.ke.GeneralData.RecoveryExchanger.Content;
                    }
                }
            }

            // The caller's reference now points at the cached object, so later changes through
            // either reference affect both.
            unitDS = this.ke;

            // The data is returned even on failure. The result is false only when the messages
            // collected by loading and calculation include errors.
            return !this.ke.Messages.HasErrors();
        }

        /// <summary>
        /// Gets the polynomial search keys depending on the operating mode.
        /// </summary>
        /// <param name="mode">The mode.</param>
        /// <param name="commercialCode">The commercial code.</param>
        /// <returns>Touple with two keys to use in GetPolynomial function.</returns>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            // Returns two empty keys when no Init has run, and also (below) when an owned engine
            // cannot parse the code.
            if (this.unitCode == null || this.unitConfig == null)
            {
                return Tuple.Create(string.Empty, string.Empty);
            }

            if (!this.isEngineLinked)
            {
                // Side effect: the shared engine switches to this commercial code, which changes
                // every later GetKey result.
                this.unitConfig.CommercialCode = commercialCode;
                if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }

            // The model and version keys are the pair used to find polynomials and part-load data.
            string searchKey1 = this.unitConfig.GetKey("model");
            string searchKey2 = this.unitConfig.GetKey("version");

            return Tuple.Create(searchKey1, searchKey2);
        }

        /// <summary>
        /// Updates the options controls' limits after a unit load.
        /// </summary>
        /// <param name="commercial_code">The commercial code of the unit.</param>
        /// <param name="ctrls">The list of control items.</param>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!this.isEngineLinked)
            {
                this.unitConfig.CommercialCode = commercial_code;
            }

            // ctrls must hold at least two items. The first is the air temperature control and the
            // second is the water outlet control.
            this.UpdateCoolTBS(ctrls[0], ctrls[1]);
        }

        /// <summary>
        /// Gets the operational envelope of the current unit load, whether the reference is heating or cooling.
        /// </summary>
        /// <param name="commercialCode">The commercial code of the unit.</param>
        /// <param name="mode">The colling/heating mode.</param>
        /// <param name="parameters">The list of parameters.</param>
        /// <returns>Envelope list with data about operating envelope.</returns>
        public override List<Envelope> GetEnvelopes(string commercialCode, zentaVio.Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!this.isEngineLinked)
            {
                this.unitConfig.CommercialCode = commercialCode;
            }

            // When the engine holds this code, the unit's own merged selection envelopes are
            // returned. Otherwise the _Base implementation handles the request.
            return this.unitConfig.CommercialCode == commercialCode
                ? this.loadEnvelopes(mode)
                : base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Get the avaliable units in the combo box whene filter are used.
        /// </summary>
        /// <param name="searchedKeys">Searched keys!!!</param>
        /// <param name="referenceDS">Reference data.</param>
        /// <returns>List of applicable units.</returns>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            var alist = new List<Tuple<string, string>>();

            // Only requests that include the "air_chiller" filter can match this model. Anything
            // else gets an empty list.
            if (!searchedKeys.Contains("air_chiller"))
            {
                return alist;
            }

            DataTable found = null;
            var hres = new List<string>();
            var capRange = new Tuple<int, int>(0, 0);

            // Each efficiency filter adds two version letters. With neither filter there is no
            // version to search, so the list stays empty.
            if (searchedKeys.Contains("version-highefficiency"))
            {
                hres.Add("A");
                hres.Add("U");
            }

            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                hres.Add("E");
                hres.Add("N");
            }

            if (hres.Count == 0)
            {
                return alist;
            }

            for (int i = 0; i < hres.Count; i++)
            {
                // Converts each letter to its database version form before the range search.
                hres[i] = Generic.BuildDbVersion(hres[i]);
            }

            // The capacity window is asked capacity plus or minus the tolerance percent,
            // truncated. Example: 500 with 10 gives (450, 550). Without an asked capacity, (0, 0)
            // is passed on.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                capRange = new Tuple<int, int>(
                    (int)(referenceDS.Results.Cooling.Capacity_Asked * (1 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0))),
                    (int)(referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0))));
            }

            found = Generic.FindUnitRange(this.unitCode, hres.ToArray(), capRange, null, null);

            if (found == null || found.Rows.Count == 0)
            {
                return alist;
            }

            // One options array is reused for every row. Only the size (index 0) and the version
            // position are overwritten, so all other options stay as currently chosen.
            var array = this.unitConfig.GetChosenOptions();
            foreach (DataRow idr in found.Rows)
            {
                array[0] = idr["Size"].ToString();
                array[this.unitConfig.GetKeyIndex("version")] = idr["Version"].ToString();

                // A row is listed only if the engine accepts the combined configuration. The
                // display text is the unit name followed by the joined option codes.
                if (this.unitConfig.CheckConfiguration(array))
                {
                    alist.Add(Tuple.Create(this.unitConfig.UnitCode, this.unitConfig.UnitName + string.Join(string.Empty, array.ToArray())));
                }
            }

            return alist;
        }

        /// <summary>
        /// Creates the technical document to produce and add to Proposal.
        /// </summary>
        /// <param name="language">The chosen language.</param>
        /// <returns>The technical document as a Paragraph array.</returns>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null until GetUnitData has loaded data.
            if (this.ke == null || this.unitConfig == null)
            {
                return null;
            }

            // The document reads the last calculated results. The plumbing label is omitted for
            // code "00", and the pump count includes standby pumps.
            return Generic.GetTechnicalDocument(
               language,
               this.unitConfig,
               "model",
               false,
               false,
               false,
               this.ke.Results.Cooling.Capacity,
               this.ke.Results.Cooling.AirExchanger.DryTemperature,
               this.ke.Results.Cooling.WaterExchanger.InletTemperature,
               this.ke.Results.Cooling.WaterExchanger.OutletTemperature,
               this.ke.GeneralData.CoolingCircuit.CircuitNumber,
               this.ke.GeneralData.CoolingCircuit.CompressorNumber,
               this.ke.GeneralData.Cooling.AirExchanger.Number,
               this.ke.GeneralData.WaterExchanger.Connections(),
               this.unitConfig.IsValue("plumbing", "00") ? null : "plumbing",
               this.ke.Results.Cooling.Pumps.Count + this.standby_pumps,
               this.ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
               this.ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
               this.ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
               this.ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
               this.mSystem_converter);
        }

        /// <summary>
        /// Creates the list of notes according to user selections.
        /// </summary>
        /// <param name="warningOnly">Whether to fetch only warnings or not.</param>
        /// <param name="language">The chosen language.</param>
        /// <returns>The list of notes.</returns>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            // Notes come only from the warning path. A call with warningOnly false, or before any
            // load, returns an empty list.
            var alist = new List<baseElement>();

            if (this.ke == null)
            {
                return alist;
            }

            if (warningOnly)
            {
                // A non-empty rule on the first cooling envelope adds the operating-field alert. A
                // second note is then chosen by leaving water temperature: above 14 gives the
                // high-temperature note, and 14 or below gives the low-temperature note.
                if (!string.IsNullOrEmpty(this.ke.Results.Cooling.Envelopes[0].Rules))
                {
                    alist.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
                    if (ke.Results.Cooling.WaterExchanger.OutletTemperature > 14)
                    {
                        alist.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_TurboCor_highTemp", language)));
                    }
                    else
                    {
                        alist.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_TurboCor_lowTemp", language)));
                    }
                }

                // Below zero air dry-bulb, the note names the XLATB accessory.
                if (this.ke.Results.Cooling.AirExchanger.DryTemperature < 0)
                {
                    alist.Add(new FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLATB")));
                }

                // Glycol above 20 asks for the exchanger to be checked. Exactly 20 gives no note.
                if (this.ke.Results.Cooling.WaterExchanger.Glycol > 20)
                {
                    alist.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_VerifyExchangerForTooMuchGlycol", language)));
                }
            }

            return alist;
        }

        /// <summary>
        /// Updates the air/water temperature control in terms of limits.
        /// </summary>
        /// <param name="tbox">The air temperature control.</param>
        /// <param name="wout_tbox">The water temperature control.</param>
        private void UpdateCoolTBS(control_item tbox, control_item wout_tbox)
        {
            // Sizing uses the fixed limits from Setup. Checking replaces them with the outer
            // bounds of all cooling envelopes, where Y is air temperature and X is leaving water
            // temperature.
            double low = this.COOLING_AIR_MIN;
            double high = this.COOLING_AIR_MAX;
            double def = this.COOLING_AIR;
            double lowW = this.COOLING_WATER_OUT_MIN;
            double highW = this.COOLING_WATER_OUT_MAX;

            if (this.selType == zentaVio.Generic.eSelectionType.Checking)
            {
                List<Envelope> envelopes = this.loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);
                low = envelopes.Min(envelope => envelope.MinY());
                high = envelopes.Max(envelope => envelope.MaxY());

                lowW = envelopes.Min(envelope => envelope.MinX());
                highW = envelopes.Max(envelope => envelope.MaxX());
            }

            // Reviews the air temperature
            double currentValue = Math.Round(tbox.value, 5);
            // An air value out of range is reset to the default rather than clamped. Example: 50
            // with a maximum of 46 becomes 35.
            if (currentValue < low | currentValue > high)
            {
                tbox.value = def;
            }

            tbox.minimum_value = low;
            tbox.maximum_value = high;

            // Reviews the water temperatures
            currentValue = Math.Round(wout_tbox.value, 5);

            if (currentValue < lowW)
            {
                wout_tbox.value = lowW;
            }

            if (currentValue > highW)
            {
                wout_tbox.value = highW;
            }

            wout_tbox.minimum_value = lowW;
            wout_tbox.maximum_value = highW;
        }

        /// <summary>
        /// Calculate all the working modes. Is distinguished in a few steps: <para/>
        /// 1. Prepares the data. <para/>
        /// 2. Runs the calculator according to the selected working mode. <para/>
        /// 3. Fetches the results. <para/>
        /// 4. Calculates the energy analysis for cooling and/or heating. <para/>
        /// </summary>
        private void calcWorkingModes()
        {
            var air_knob = new AirToWater.UnitInfo();
            var reco_knob = new AirToWater.UnitInfo();

            // The calculator input combines the reference temperatures from Setup with the
            // exchanger and nominal data loaded by GetUnitData.
            air_knob.WaterOut_temperature = this.COOLING_WATER_OUT;
            air_knob.DT = this.COOLING_WATER_DT;
            air_knob.DT_min = this.COOLING_WATER_DT_MIN;
            air_knob.DT_max = this.COOLING_WATER_DT_MAX;
            air_knob.Kcoefficient = this.ke.GeneralData.WaterExchanger.Kcoefficient;
            air_knob.Qmin = this.ke.GeneralData.WaterExchanger.MinimumFlow;
            air_knob.Qmax = this.ke.GeneralData.WaterExchanger.MaximumFlow;
            air_knob.Capacity = this.ke.GeneralData.Cooling.Capacity;
            air_knob.Power = this.ke.GeneralData.Cooling.Power;
            air_knob.Current = this.ke.GeneralData.Cooling.Current;
            air_knob.Air_temperature = this.COOLING_AIR;
            air_knob.coeff_capacity = this.loadPolyData(Generic.ePolyType.CoolingCapacity);
            air_knob.coeff_power = this.loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            // Passing the current leaving water temperature makes loadEnvelopes keep only the
            // envelopes whose rules accept it, instead of the merged selection set.
            air_knob.envelopes = this.loadEnvelopes(Generic.eCalcWhere.Cooling, this.ke.Results.Cooling.WaterExchanger.OutletTemperature);

            // Recovery is turned off when air dry-bulb is below 20, even though its capacity
            // polynomial has already been loaded. Its other inputs are still filled in.
            if (this.ke.Results.Recovery.ToDo)
            {
                reco_knob.coeff_capacity = this.loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                this.ke.Results.Recovery.ToDo = this.ke.Results.Cooling.AirExchanger.DryTemperature >= 20;

                reco_knob.Capacity = this.ke.GeneralData.Recovery.Capacity;
                reco_knob.Power = this.ke.GeneralData.Recovery.Power;
                reco_knob.WaterOut_temperature = this.RECOVERY_WATER_OUT;
                reco_knob.DT = this.RECOVERY_WATER_DT;
                reco_knob.DT_min = this.RECOVERY_WATER_DT_MIN;
                reco_knob.DT_max = this.RECOVERY_WATER_DT_MAX;
                reco_knob.Kcoefficient = this.ke.GeneralData.RecoveryExchanger.Kcoefficient;
                reco_knob.Qmin = this.ke.GeneralData.RecoveryExchanger.MinimumFlow;
                reco_knob.Qmax = this.ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // The calculator also receives the nominal and unit voltages and the calculation rule
            // held by ke.
            var ac = new AirToWater(air_knob, null, null, reco_knob, this.nominalVolt, this.unitVolt, this.ke.CalculationRule)
            {
                IsVBlock = true,
                HighPerformanceFan = true,
                SkipStatusOnErrors = this.SkipStatusOnErrors
            };

            // Run writes its results into ke. Its messages are then added to ke's own.
            ac.Run(this.ke);

            this.DCPXon = ac.IsDCPactive;
            this.ke.Messages.AddRange(ac.Messages);

            // In plain Calculation mode, part-load data and IPLV are skipped and only the main
            // results are kept.
            if (this.CalculationMode == SelectionCalculationMode.Calculation)
            {
                return;
            }

            // setup polynomail search keys
            Tuple<string, string> search_keys = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, this.unitConfig.CommercialCode);

            // Looking for 100% load
            if (this.ke.Results.Cooling.Status && partLoad.CanPartload(this.unitCode, this.unitConfig.GetKey("size"), search_keys.Item1, search_keys.Item2, partLoad.OperatingMode.Cooling))
            {
                ac.Calculate_Cooling_EnergyAnalysis(ref this.ke, this.unitCode, search_keys.Item1, search_keys.Item2, this.COOLING_WATER_DT, 1, double.NaN);
            }

            if (this.ke.Results.Cooling.PartLoadData.Count > 0 && this.ke.Results.Cooling.Status)
            {
                // A first part-load row without a water DT takes the flow of the main result.
                if (this.ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                {
                    this.ke.Results.Cooling.PartLoadData[0].WaterFlow = this.ke.Results.Cooling.WaterExchanger.Flow;
                }

                this.part_load.Calculate(this.unitCode, this.unitConfig.GetKey("size"), search_keys.Item1, search_keys.Item2, this.ke.Results.Cooling.PartLoadData, this.ke.GeneralData.Cooling.Capacity, this.ke.GeneralData.Cooling.Power, this.COOLING_WATER_DT, this.ke.GeneralData.WaterExchanger.Kcoefficient, 1, this.ke.Results.Cooling.Pumps.DeepCopy<List<pumpData>>(), partLoad.OperatingMode.Cooling, this.ke.CalculationRule);

                // A 100 percent row is overwritten with the main results, so that it matches the
                // full calculation exactly.
                if (this.ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    this.ke.Results.Cooling.PartLoadData[0].Capacity = this.ke.Results.Cooling.Capacity;
                    this.ke.Results.Cooling.PartLoadData[0].Power = this.ke.Results.Cooling.Power;
                    this.ke.Results.Cooling.PartLoadData[0].EER = this.ke.Results.Cooling.COP();
                }
            }

            // IPLV is computed with the AHRI rule for 50 Hz, outside the status check above.
            this.ke.GeneralData.Cooling.IPLV = this.part_load.IPLV(this.unitCode, this.unitConfig.GetKey("size"), search_keys.Item1, search_keys.Item2, this.ke.GeneralData.Cooling.Capacity, this.ke.GeneralData.Cooling.Power, this.COOLING_WATER_DT, this.ke.GeneralData.WaterExchanger.Kcoefficient, this.ke.Results.Cooling.Pumps.DeepCopy<List<pumpData>>(), Generic.AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Fetches the polynomial data depending on the type.
        /// </summary>
        /// <param name="unitType">The type of unit.</param>
        /// <returns>The array of polynomial data.</returns>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            // Types that are not listed stay NaN. All three listed types use the cooling air
            // dry-bulb temperature of the current results.
            double drybulbTemperature = double.NaN;

            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    drybulbTemperature = this.ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;

                case Generic.ePolyType.PartialRecoveryCapacity:
                    drybulbTemperature = this.ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;

                default:
                    break;
            }

            // Coefficients are looked up by the model and version keys. This also re-sets the
            // commercial code on an owned engine.
            Tuple<string, string> search_keys = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, this.unitConfig.CommercialCode);
            return Generic.LoadPolynomial(
                this.unitCode,
                this.unitConfig.GetKey("size"),
                search_keys.Item1,
                search_keys.Item2,
                unitType,
                0, // LWT: Yes I know it cannot be 0
                drybulbTemperature);
        }

        /// <summary>
        /// Fetches correct data for the plumbing pumps and calculates correct data for power, current and weight.
        /// </summary>
        private void loadPlumbingData()
        {
            // Reset on every full load so a previous unit's standby count never carries over.
            this.standby_pumps = 0;
            // "00" means no plumbing: no pumps are loaded and standby_pumps stays at zero.
            if (this.unitConfig.IsValue("plumbing", "00"))
            {
                return;
            }

            this.ke.Results.Cooling.Pumps = Generic.LoadPumpList(
                this.unitCode,
                null,
                this.unitConfig.GetKey("model"),
                null,
                this.unitConfig.GetKey("plumbing"),
                this.unitVolt);

            this.standby_pumps = 0;
            // Plumbing codes starting with D or J count every loaded pump as standby, so
            // TechnicalDocument reports twice the list size.
            if (this.unitConfig.GetKey("plumbing").StartsWith("D") || this.unitConfig.GetKey("plumbing").StartsWith("J"))
            {
                this.standby_pumps = this.ke.Results.Cooling.Pumps.Count;
            }

            // Look through all pumps to calculate the FLA and LRA
            foreach (var pump in this.ke.Results.Cooling.Pumps)
            {
                // Pump current is added only to an FLA or LRA that is already positive, so a zero
                // value stays zero. Example: FLA 120 with two pumps of 4.5 becomes 129.
                if (this.ke.GeneralData.Electrics.FLA > 0)
                {
                    this.ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                }

                if (this.ke.GeneralData.Electrics.LRA > 0)
                {
                    this.ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
                }
            }

            // Check for pressure mismatch
            if (!this.ke.Results.hasPumps())
            {
                this.ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        /// <summary>
        /// Loads the polynomial envelopes.
        /// </summary>
        /// <param name="operationMode">The operation mode of the application.</param>
        /// <param name="waterOutletTemperature">The water temperature at the outlet.</param>
        /// <returns>The list of envelope, already filtered.</returns>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode, double waterOutletTemperature = double.NaN)
        {
            // Loads every envelope for the size and version keys in the given mode. The filtering
            // below depends on whether a leaving water temperature was given.
            var envelopes = Generic.LoadEnvelopes(
                this.unitCode,
                this.unitConfig.GetKey("size"),
                this.unitConfig.GetKey("version"),
                operationMode,
                Generic.eCalcWhere.None);

            var filtered = new List<Envelope>();

            // selection
            if (double.IsNaN(waterOutletTemperature))
            {
                var env_xla = envelopes.Where(env => env.Tag == "highNoise").ToArray();
                if (env_xla.Length > 1)
                {
                    env_xla[0].MergeWith(env_xla[1]);
                }

                if (env_xla.Length != 0)
                {
                    filtered.Add(env_xla[0].DeepCopy());
                }

                env_xla = envelopes.Where(env => env.Tag == "lowNoise").ToArray();
                if (env_xla.Length > 1)
                {
                    env_xla[0].MergeWith(env_xla[1]);
                }

                if (env_xla.Length != 0)
                {
                    filtered.Add(env_xla[0].DeepCopy());
                }

                env_xla = envelopes.Where(env => env.Tag == "xla").ToArray();
                if (env_xla.Length > 1)
                {
                    env_xla[0].MergeWith(env_xla[1]);
                }

                if (env_xla.Length != 0)
                {
                    filtered.Add(env_xla[0].DeepCopy());
                }

                return filtered;
            }

            // check
            foreach (var envelope in envelopes)
            {
                if (string.IsNullOrEmpty(envelope.Rules))
                {
                    filtered.Add(envelope);
                    continue;
                }

                var expression = new NCalc.Expression(envelope.Rules);
                expression.Parameters["two"] = waterOutletTemperature; // LWT
                // The rule result is cast to bool. Example: a rule comparing two against 14 keeps
                // the envelope for 16 but drops it for 10.
                if ((bool)expression.Evaluate())
                {
                    filtered.Add(envelope);
                }
            }

            return filtered;
        }
    }
}
