/*
 * Selects and rates one cooling-only, air-condensed chiller family from a configuration engine.
 * Init either builds a ConfigEngine from a unit code or adopts a caller's engine, then Setup fixes
 * the default cooling conditions and their limits. GetUnitData loads database values for a
 * commercial code into the shared data set ke, reuses them while the code stays the same, and then
 * calcWorkingModes runs the AirToWater calculation, part-load table and IPLV. The document, note
 * and envelope methods read ke and the configuration keys, so they give useful output only after
 * GetUnitData has run.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using PageDocument;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Selection.air_to_water
{
	internal class TBA_2507_CO : _Base
	{

		/// <summary>
		/// Builds an engine this class owns, so isEngineLinked is false and later calls push
		/// commercial codes into it. The engine gets the full unit code, while unitCode, used for
		/// database lookups, has ".UE" removed, e.g. "ABC.UE" becomes "ABC".
		/// </summary>
		public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
		{
			unitCode = unit_code.Replace(".UE", "");

			selType = sel_type;

			unitConfig = new ConfigEngine(unit_code);
			// Matching is bound only for checking; the other Init maps BindToMatches back to the
			// selection type the same way.
			unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
			unitConfig.CommercialCode = commercial_code;

			base.isEngineLinked = false;
			Setup();

		}

		/// <summary>
		/// Adopts an engine whose commercial code the caller manages, so methods below skip setting
		/// CommercialCode when isEngineLinked is true.
		/// </summary>
		public override void Init(ConfigEngine engine)
		{
			unitCode = engine.UnitCode.Replace(".UE", "");

			selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selection;

			unitConfig = engine;
			base.isEngineLinked = true;
			Setup();

		}

		/// <summary>
		/// Fixes the defaults and limits that UpdateCoolTBS uses as fallbacks and that GetUnitData
		/// and calcWorkingModes use as reference conditions: air -10 to 46 with default 35, water
		/// outlet 5 to 25 with default 7, water difference 3 to 15 with default 5.
		/// </summary>
		private void Setup()
		{
			part_load = new partLoad();

			COOLING_AIR_MIN = -10;
			COOLING_AIR_MAX = 46;
			COOLING_AIR = 35;

			COOLING_WATER_OUT_MIN = 5;
			COOLING_WATER_OUT_MAX = 25;
			COOLING_WATER_OUT = 7;

			COOLING_WATER_DT_MIN = 3;
			COOLING_WATER_DT_MAX = 15;
			COOLING_WATER_DT = 5;

			UnitInfo.Family = UnitInfos.Families.AirCondensed;
			UnitInfo.Type = UnitInfos.Types.CoolingOnly;
		}

		/// <summary>
		/// Commercial code of the last load that completed; empty means the next GetUnitData call
		/// reloads from the database.
		/// </summary>
		string oldComCode = string.Empty;

		private int unitVolt, nominalVolt;
		private Generic.eSelectionType selType;
		/// <summary>
		/// Pumps counted as standby by loadPlumbingData and added to the running pump count in
		/// TechnicalDocument.
		/// </summary>
		private int standby_pumps;

		/// <summary>
		/// Returns true when ke ends with no error messages; the filled data set goes back to the
		/// caller through unitDS.
		/// </summary>
		public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
		{


			// Same code as the last completed load: skip the database and rebuild unitDS from ke,
			// keeping the pump list. Messages left after that copy abort the call with false
			// before any calculation.
			if (oldComCode == unitDS.CommercialCode)
			{
				if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
				if (CalculateToo)
				{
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
				// From here ke is the caller's data set. The code is remembered only once loading
				// completes, so the next call with the same code takes the cached path above.
				ke = unitDS;
				oldComCode = string.Empty;

				if (base.isEngineLinked == false)
				{
					unitConfig.CommercialCode = ke.CommercialCode;
				}

				// The size key is read before the parse check, so UnitSize is set even for a code
				// that fails parsing.
				ke.UnitSize = unitConfig.GetKey("size");

				// A code that fails parsing returns false before ClearData, with oldComCode still
				// empty so the next call retries the load.
				if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return false;

				ke.ClearData();

				ke.rateItaly = unitConfig.UnitRateIta;
				ke.rateForeign = unitConfig.UnitRateExp;

				// Both voltages are fixed at 400; unitVolt selects pumps in loadPlumbingData and
				// both go to AirToWater.
				unitVolt = 400;
				nominalVolt = 400;

				// The heat_recovery value "°" stands for no recovery and sends an empty version
				// for that table. A failed load returns false and leaves the cache key empty.
				if (ke.LoadValues(
				  unitConfig.GetKey("version")
				  , unitConfig.GetKey("version")
				  , Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing"))
				  , unitConfig.IsValue("heat_recovery", "°") ? "" : Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"))
				  , unitConfig.GetKey("heat_recovery")
				  , Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("refrigerant"))
				  , unitConfig.GetKey("version")
				  , unitConfig.GetKey("version")
				  , Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing"))
				  , unitConfig.GetKey("version")) == false) return false;

				// Reference inlet is outlet plus difference, 7 + 5 = 12 with the Setup defaults.
				ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
				ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
				ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

				// The interpolated "i" is a fixed letter; the "_SP" suffix is added only when the
				// technical space is not empty, giving "VBlock_QEi.jpg" or "VBlock_QEi_SP.jpg".
				ke.GeneralData.Dimensions.DrawingName = $"VBlock_QE{"i"}{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";

				// Must follow LoadValues, because pump currents are added to the FLA and LRA
				// values it loads.
				loadPlumbingData();

				// Recorded only after every load step has passed, so a failed load is never
				// reused.
				oldComCode = ke.CommercialCode;

                // For coil options R, S and V the weights and charges are cleared; with
                // Weight_empty at 0 the working weight below is not computed.
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V"))
                {

                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;

                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;

                }

            }

            // Runs on both the cached and the reload path, so each call with CalculateToo
            // recalculates results.
            if (CalculateToo)
            {
                calcWorkingModes();
            }

            // Working weight restarts from the empty weight on each call, so repeated calls do not
            // accumulate, e.g. 2000 empty plus 150 of water content gives 2150. When recovery is
            // fitted its content is added, and a recovery content of 0 sets the working weight to
            // 0. With no water content the previous working weight is left as it was.
            if (ke.GeneralData.Weight_empty > 0)
            {
                if (ke.GeneralData.WaterExchanger.Content > 0)
                {
                    ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)(ke.GeneralData.WaterExchanger.Content);

                    if (unitConfig.IsValue("heat_recovery", "°") == false)
                    {
                        if (ke.GeneralData.RecoveryExchanger.Content == 0)
                        {
                            ke.GeneralData.Weight_working = 0;
                        }
                        else
                        {
                            ke.GeneralData.Weight_working += (int)(ke.GeneralData.RecoveryExchanger.Content);
                        }
                    }
                }
            }

            unitDS = ke;

            return (!ke.Messages.HasErrors());
        }

        /// <summary>
        /// The mode argument is not used; the keys are always the model and version options. An
        /// empty pair comes back when unitCode or the engine is null, or when an owned engine
        /// cannot parse the code.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null | unitConfig == null) return new Tuple<string, string>(string.Empty, string.Empty);

            if (base.isEngineLinked == false)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return new Tuple<string, string>(string.Empty, string.Empty);
            }

            string searchKey1 = unitConfig.GetKey("model");
            string searchKey2 = unitConfig.GetKey("version");

            return new Tuple<string, string>(searchKey1, searchKey2);

        }


        /// <summary>
        /// Expects the air temperature control first and the water outlet control second.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (base.isEngineLinked == false)
            {
                unitConfig.CommercialCode = commercial_code;
            }

            UpdateCoolTBS(ctrls[0], ctrls[1]);
        }


        /// <summary>
        /// Envelopes come from loadEnvelopes without a water temperature, so they are merged per
        /// tag, only when the engine holds the requested code; otherwise the base class handles it.
        /// The extra parameters are not passed on.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {

            if (base.isEngineLinked == false)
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
		/// Returns nothing unless "air_chiller" is requested; each version flag adds its two
		/// version letters, turned into database versions before the range lookup.
		/// </summary>
		public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
		{
			List<Tuple<string, string>> list = new List<Tuple<string, string>>();

			if (searchedKeys.Contains("air_chiller") == false) return list;

			List<string> versions = new List<string>();
			if (searchedKeys.Contains("version-highefficiency"))
			{
				versions.Add("A");
				versions.Add("U");
			}
			if (searchedKeys.Contains("version-lownoise-highefficiency"))
			{
				versions.Add("E");
				versions.Add("N");
			}

			if (versions.Count == 0) return list;

			for (int i = 0; i < versions.Count; i++)
			{
				versions[i] = Generic.BuildDbVersion(versions[i]);
			}

			// --- capacity ---
			Tuple<int, int> chosenCAP = new Tuple<int, int>(0, 0);
			// A requested capacity gives a truncated tolerance window, e.g. 500 with 10 percent
			// gives (450, 550); with no request the window stays (0, 0).
			if (referenceDS.Results.Cooling.Capacity_Asked > 0)
			{
				chosenCAP = new Tuple<int, int>(
					(int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0))),
					(int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)))
					);
			}

			DataTable rng = Generic.FindUnitRange(unitCode, versions.ToArray(), chosenCAP);
			if (rng == null || rng.Rows.Count == 0) return list;

			// One options list is reused for every row: slot 0 takes the size and the version slot
			// takes the row's version, and the engine decides whether that combination is valid.
			// The label is the unit name followed by all option values joined together.
			List<string> options = unitConfig.GetChosenOptions();
			foreach (DataRow row in rng.Rows)
			{
				options[0] = row["Size"].ToString();
				options[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();
				if (unitConfig.CheckConfiguration(options))
				{
					list.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", options.ToArray())));
				}
			}

			return list;
		}

		/// <summary>
		/// Returns null before GetUnitData has filled ke. The pump count includes standby pumps,
		/// and plumbing "00" passes no plumbing label.
		/// </summary>
		public override Document.Paragraph[] TechnicalDocument(string language = null)
			{
				if (ke == null || unitConfig == null) return null;

				return Generic.GetTechnicalDocument(language, unitConfig, "model", false, false, false,
					ke.Results.Cooling.Capacity,
					ke.Results.Cooling.AirExchanger.DryTemperature,
					ke.Results.Cooling.WaterExchanger.InletTemperature,
					ke.Results.Cooling.WaterExchanger.OutletTemperature,
					ke.GeneralData.CoolingCircuit.CircuitNumber,
					ke.GeneralData.CoolingCircuit.CompressorNumber,
					ke.GeneralData.Cooling.AirExchanger.Number,
					ke.GeneralData.WaterExchanger.Connections(),
					unitConfig.IsValue("plumbing", "00") ? null : "plumbing",
					ke.Results.Cooling.Pumps.Count + standby_pumps,
					ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
					ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
					ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
					ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
					mSystem_converter
				);

		}

        /// <summary>
        /// Produces warnings only, so warningOnly false yields an empty list.
        /// </summary>
        public override List<Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<Document.baseElement> list = new List<Document.baseElement>();

            if (ke == null) return list;

            if (warningOnly)
            {

                // Rules on the first cooling envelope trigger the operating-field alert plus one
                // of two temperature notes, split at a water outlet of 14.0.
                if (string.IsNullOrEmpty(ke.Results.Cooling.Envelopes[0].Rules) == false)
                {
                    list.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
                    if (ke.Results.Cooling.WaterExchanger.OutletTemperature > 14.0)
                    {
                        list.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_TurboCor_highTemp", language)));
                    }
                    else
                    {
                        list.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_TurboCor_lowTemp", language)));
                    }
                }

                // Air below 0 adds a note naming the "XLATB" accessory; glycol above 20 adds an
                // exchanger warning.
                if (ke.Results.Cooling.AirExchanger.DryTemperature < 0)
                {
                    list.Add(new Document.FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLATB")));
                }

                if (ke.Results.Cooling.WaterExchanger.Glycol > 20)
                {
                    list.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_VerifyExchangerForTooMuchGlycol", language)));
                }
            }

            return list;
        }

        #region methods

        /// <summary>
        /// In checking mode the limits come from the cooling envelopes instead of Setup: Y bounds
        /// the air temperature and X bounds the water outlet. Values are rounded to 5 decimals
        /// before comparing. Air out of range is reset to the default, while water is clamped, e.g.
        /// 30 with a maximum of 25 becomes 25.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox, control_item wout_tbox)
        {
            double adbMin = COOLING_AIR_MIN;
            double adbMax = COOLING_AIR_MAX;
            double adbVal = COOLING_AIR;
            double wout_Min = COOLING_WATER_OUT_MIN;
            double wout_Max = COOLING_WATER_OUT_MAX;

            double v = 0;

            if (selType == Generic.eSelectionType.Checking)
            {
                List<Envelope> envs = loadEnvelopes(Generic.eCalcWhere.Cooling);

                adbMin = envs.Min(envelope => envelope.MinY());
                adbMax = envs.Max(envelope => envelope.MaxY());

                wout_Min = envs.Min(envelope => envelope.MinX());
                wout_Max = envs.Max(envelope => envelope.MaxX());
            }

            v = Math.Round(tbox.value, 5);

            if ((v < adbMin) | (v > adbMax))
            {
                tbox.value = adbVal;
            }

            tbox.minimum_value = adbMin;
            tbox.maximum_value = adbMax;

            v = Math.Round(wout_tbox.value, 5);
            if (v < wout_Min)
            {
                wout_tbox.value = wout_Min;
            }
            if (v > wout_Max)
            {
                wout_tbox.value = wout_Max;
            }

            wout_tbox.minimum_value = wout_Min;
            wout_tbox.maximum_value = wout_Max;

        }

        /// <summary>
        /// Runs the full-load AirToWater calculation, then the energy analysis, part-load table and
        /// IPLV unless only selection data is wanted.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater.UnitInfo unitCooling = new AirToWater.UnitInfo();
            AirToWater a2w;

            AirToWater.UnitInfo recovering = new AirToWater.UnitInfo();

            unitCooling.WaterOut_temperature = COOLING_WATER_OUT;
            unitCooling.DT = COOLING_WATER_DT;
            unitCooling.DT_min = COOLING_WATER_DT_MIN;
            unitCooling.DT_max = COOLING_WATER_DT_MAX;
            unitCooling.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            unitCooling.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            unitCooling.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            unitCooling.Capacity = ke.GeneralData.Cooling.Capacity;
            unitCooling.Power = ke.GeneralData.Cooling.Power;
            unitCooling.Current = ke.GeneralData.Cooling.Current;
            unitCooling.Air_temperature = COOLING_AIR;
            unitCooling.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            unitCooling.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            // Passing the current outlet temperature makes loadEnvelopes keep only envelopes whose
            // rules hold at that temperature.
            unitCooling.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling, ke.Results.Cooling.WaterExchanger.OutletTemperature);

            if (ke.Results.Recovery.ToDo)
            {
                recovering.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
                recovering.Capacity = ke.GeneralData.Recovery.Capacity;
                recovering.Power = ke.GeneralData.Recovery.Power;
                recovering.WaterOut_temperature = RECOVERY_WATER_OUT;
                recovering.DT = RECOVERY_WATER_DT;
                recovering.DT_min = RECOVERY_WATER_DT_MIN;
                recovering.DT_max = RECOVERY_WATER_DT_MAX;
                recovering.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recovering.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recovering.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // The two null slots are modes this unit does not have; recovering stays empty when
            // recovery is not requested.
            a2w = new AirToWater(unitCooling, null, null, recovering, nominalVolt, unitVolt, ke.CalculationRule);
            a2w.IsVBlock = true;
            a2w.HighPerformanceFan = true;
            a2w.SkipStatusOnErrors = base.SkipStatusOnErrors;
            a2w.Run(ke);

            DCPXon = a2w.IsDCPactive;

            // Calculation messages are appended to ke, where GetUnitData's final error check sees
            // them.
            foreach (Generic.CalculationMessage msg in a2w.Messages)
            {
                ke.Messages.Add(msg);
            }

            // Selection-only mode stops here, leaving the part-load data and IPLV as they were.
            if (CalculationMode == SelectionCalculationMode.OnlySelectionData) return;

            var keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            // Energy analysis runs only for a valid cooling result and when partLoad.CanPartload
            // reports data for this size and keys.
            if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, partLoad.OperatingMode.Cooling))
            {
                a2w.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, keys.Item1, keys.Item2, COOLING_WATER_DT);
            }

            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first row with no water difference takes the full-load flow before the
                // part-load calculation.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                {
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
                }

                part_load.Calculate(
                      unitCode
                    , unitConfig.GetKey("size")
                    , keys.Item1, keys.Item2
                    , ke.Results.Cooling.PartLoadData
                    , ke.GeneralData.Cooling.Capacity
                    , ke.GeneralData.Cooling.Power
                    , COOLING_WATER_DT
                    , ke.GeneralData.WaterExchanger.Kcoefficient
                    , 1.0
                    , ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling, ke.CalculationRule);

                // The 100 percent row is overwritten with the full-load results, so the table
                // agrees with the main result.
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }

            }

            // IPLV is computed with the 50 Hz AHRI rule whether or not part-load rows were filled.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size")
            , keys.Item1, keys.Item2
            , ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), Generic.AHRI_RULE_FOR_50HZ);

        }



        /// <summary>
        /// All three polynomial types are evaluated at the air dry temperature; any other type gets
        /// NaN.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            var keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            double temperature;
            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                case Generic.ePolyType.PartialRecoveryCapacity:
                    temperature = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                default:
                    temperature = double.NaN;
                    break;
            }

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size")
                 , keys.Item1, keys.Item2
                 , unitType, 0, temperature);
        }

        /// <summary>
        /// Resets standby_pumps, and with plumbing "00" loads no pumps and adds no message.
        /// </summary>
        private void loadPlumbingData()
        {
            this.standby_pumps = 0;
            if (unitConfig.IsValue("plumbing", "00")) return;

            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, null, unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);
            this.standby_pumps = 0;
            // Plumbing codes starting with D or J count every loaded pump as standby, so
            // TechnicalDocument reports twice the loaded count.
            if (unitConfig.GetKey("plumbing").StartsWith("D") || unitConfig.GetKey("plumbing").StartsWith("J"))
            {
                this.standby_pumps = ke.Results.Cooling.Pumps.Count;
            }

            foreach (pumpData curPump in ke.Results.Cooling.Pumps)
            {
                // Pump currents are added only to FLA and LRA values that are already positive.
                if (ke.GeneralData.Electrics.FLA > 0) ke.GeneralData.Electrics.FLA += curPump.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0) ke.GeneralData.Electrics.LRA += curPump.MaximumInputCurrent;
            }

            if (ke.Results.hasPumps() == false)
            {
                // The missing-pump message is not clearable, so it stays in ke.Messages.
                ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
            }

        }

        /// <summary>
        /// Without a temperature, each tag keeps one envelope: the first two found are merged into
        /// the first, and a deep copy is returned; a third one is ignored.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode, double waterOutletTemperature = double.NaN)
        {
            List<Envelope> list = Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), operationMode);

            List<Envelope> filtered = new List<Envelope>();

            if (double.IsNaN(waterOutletTemperature))
            {
                Envelope[] v = list.Where(env => env.Tag == "highNoise").ToArray();
                if (v.Length > 1) v[0].MergeWith(v[1]);
                if (v.Length > 0) filtered.Add(v[0].DeepCopy());

                v = list.Where(env => env.Tag == "lowNoise").ToArray();
                if (v.Length > 1) v[0].MergeWith(v[1]);
                if (v.Length > 0) filtered.Add(v[0].DeepCopy());

                v = list.Where(env => env.Tag == "xla").ToArray();
                if (v.Length > 1) v[0].MergeWith(v[1]);
                if (v.Length > 0) filtered.Add(v[0].DeepCopy());

                return filtered;
            }

            // With a temperature, envelopes without rules are always kept. The rules are evaluated
            // by NCalc with "two" set to the outlet temperature and must return a boolean, so a
            // rule that holds only above 14 drops its envelope at an outlet of 7.
            foreach (Envelope env in list)
            {
                if (string.IsNullOrEmpty(env.Rules))
                {
                    filtered.Add(env);
                    continue;
                }

                NCalc.Expression f = new NCalc.Expression(env.Rules);
                f.Parameters["two"] = waterOutletTemperature;
                if ((bool)f.Evaluate())
                {
                    filtered.Add(env);
                }

            }

            return filtered;
        }

        #endregion
    }
}
