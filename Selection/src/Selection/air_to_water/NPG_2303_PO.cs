/*
 * Selects and calculates a polyvalent air-to-water unit. A ConfigEngine turns the commercial code
 * into keys such as size, version, fan_group, plumbing, rec_plumbing and application, and those
 * keys choose the database values, envelopes, polynomials and pump lists. Init stores the engine
 * and Setup fixes the design-condition ranges. GetUnitData must run before TechnicalDocument,
 * IsTooLong or the private helpers, because it fills the shared ke record that they all read. It
 * loads data once per commercial code, then calcWorkingModes runs the AirToWater calculator and
 * adds part-load, water-to-water recovery and IPLV results. When the engine is not linked, most
 * public methods first write their commercial code into it, so each call changes the state that
 * the next call sees.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.AirToWater;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.partLoad;
using Aldenex.Configurator;
using zentaVio;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
namespace Selection.air_to_water
{
    /// <summary>
    /// Unit handler built on _Base. The design constants it sets are the defaults and limits that
    /// the option, envelope and calculation methods below read back.
    /// </summary>
    class NPG_2303_PO : _Base
    {
        /// <summary>
        /// Supply voltage passed to the pump lookup and the calculator; GetUnitData sets it to 400
        /// on each fresh load.
        /// </summary>
        int unitVolt;
        /// <summary>
        /// Nominal voltage given to AirToWater next to unitVolt; also set to 400 on each fresh
        /// load.
        /// </summary>
        int nominalVolt;
        /// <summary>
        /// Commercial code of the last successful load. GetUnitData skips reloading from the
        /// database while the requested code equals it.
        /// </summary>
        string oldComCode = string.Empty;
        /// <summary>
        /// Checking or Matching. In Checking mode UpdateCoolTBS and UpdateHeatTWout take their
        /// limits from the envelopes instead of the Setup constants.
        /// </summary>
        zentaVio.Generic.eSelectionType selType;
        /// <summary>
        /// Extra main-side pumps added to the pump count in TechnicalDocument; set by
        /// loadPlumbingData from the plumbing code.
        /// </summary>
        int standby_pumps;
        /// <summary>
        /// Extra recovery-side pumps added to the recovery pump count in TechnicalDocument; set
        /// when rec_plumbing starts with "S".
        /// </summary>
        int rec_standby_pumps;
        #region overriden methods
        /// <summary>
        /// Creates and owns a new engine. unitCode loses any ".UE" but the engine receives the full
        /// code. BindToMatches is switched on only for Checking selections.
        /// </summary>
        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
        {
			unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;

			// With isEngineLinked false, this class writes the commercial code into the engine
			// itself in GetUnitData, PolynomialSearchKeys, UpdateOptions and GetEnvelopes.
			unitConfig = new ConfigEngine(unit_code);
			unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
			unitConfig.CommercialCode = commercial_code;
            this.isEngineLinked = false;
			Setup();
        }
        /// <summary>
        /// Uses an engine supplied by the caller. The selection type is read back from
        /// BindToMatches, the reverse of the other overload, and the caller stays in charge of the
        /// engine's commercial code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
			unitCode = engine.UnitCode.Replace(".UE", "");
			selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Matching;
			unitConfig = engine;
			this.isEngineLinked = true;
			Setup();
        }
		/// <summary>
		/// Must run after unitCode and unitConfig are set. It creates a fresh partLoad helper and
		/// writes the min/max/default design conditions that later calls use, for example a cooling
		/// default of 35 air, 7 water out and a 5 degree step.
		/// </summary>
		void Setup()
		{
			part_load = new partLoad();

			// Setup generic design conditions : cooling
			COOLING_AIR_MIN = -10;
			COOLING_AIR_MAX = 49;
			COOLING_AIR = 35;

			COOLING_WATER_OUT_MIN = 4;
			COOLING_WATER_OUT_MAX = 20;
			COOLING_WATER_OUT = 7;

			COOLING_WATER_DT_MIN = 3.0;
			COOLING_WATER_DT_MAX = 10.0;
			COOLING_WATER_DT = 5;

			// Setup generic design conditions : heating
			HEATING_AIR_MIN = -15;
			HEATING_AIR_MAX = 42;
			HEATING_AIR = 7;

			HEATING_WATER_OUT_MIN = 25;
			HEATING_WATER_OUT_MAX = 60;
			HEATING_WATER_OUT = 45;

			HEATING_WATER_DT_MIN = 3;
			HEATING_WATER_DT_MAX = 10;
			HEATING_WATER_DT = 5;

			RECOVERY_WATER_OUT_MIN = 25;
			RECOVERY_WATER_OUT_MAX = 60;
			RECOVERY_WATER_OUT = 45;

			RECOVERY_WATER_DT_MIN = 3;
			RECOVERY_WATER_DT_MAX = 15;
			RECOVERY_WATER_DT = 5;
			// Marks the unit as polyvalent, air condensed and gas reversible for the code that
			// reads UnitInfo.
			UnitInfo.Family = UnitInfos.Families.AirCondensed;
			UnitInfo.Type = UnitInfos.Types.Polyvalent;

			UnitInfo.IsGasReversible = true;
		}
		/// <summary>
		/// Fills unitDS for the configured commercial code and returns false on a parse error, a
		/// failed load, copy messages or calculation errors. The database load runs only when the
		/// code differs from oldComCode. The calculation runs only when CalculateToo is true.
		/// </summary>
		public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {

            // Same code as the last successful load: the loaded data in ke is reused and only a
            // calculation-ready copy is refreshed.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Keeps the pump selections already held while clearing the rest. Any message
                    // raised by the copy stops the call before anything is calculated.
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
                // ke and unitDS now refer to the same object. oldComCode is cleared here and set
                // again only once loading succeeds, so a failed load is tried again on the next call.
                ke = unitDS; oldComCode = string.Empty;
                if (!this.isEngineLinked)
                {
					unitConfig.CommercialCode = ke.CommercialCode;
				}
				// The size key is read right after the code is set, and the engine's parse result
				// is checked before any data is cleared. A code that fails to parse leaves ke's
				// loaded data untouched.
				ke.UnitSize = unitConfig.GetKey("size");
				if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return false;
                }
                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;
				// Both voltages are fixed at 400 here, before loadPlumbingData uses unitVolt for
				// the pump lookup.
				unitVolt = 400;
                nominalVolt = 400;
			
				// Each data group is looked up by a version key built from the configuration, such
				// as version plus fan_group, or "M"/"R" with version and the main or recovery
				// plumbing. The last key uses "00","00" only when both plumbing keys are "00", and
				// "__","__" otherwise.
				if (!ke.LoadValues(unitConfig.GetKey("version"),
							Generic.BuildDbVersion(
								unitConfig.GetKey("version"),
		                        unitConfig.GetKey("fan_group")),
							Generic.BuildDbVersion(
								"M",
								unitConfig.GetKey("version"),
								unitConfig.GetKey("plumbing")),
							Generic.BuildDbVersion(
								"R",
								unitConfig.GetKey("version"),
								unitConfig.GetKey("rec_plumbing")),
							"D",
							unitConfig.GetKey("version"),
							unitConfig.GetKey("version"),
							unitConfig.GetKey("version"),
							unitConfig.IsValue("plumbing", "00") && unitConfig.IsValue("rec_plumbing", "00") ?
								Generic.BuildDbVersion(unitConfig.GetKey("version"), "00", "00") :
								Generic.BuildDbVersion(unitConfig.GetKey("version"), "__", "__"), string.Empty))
                    return false;
                // Set only after LoadValues succeeds, so every earlier return leaves the cache
                // empty.
                oldComCode = unitDS.CommercialCode;

                // ThermalDispersion is later read by the water-to-water part-load and by the
                // recovery cooling-capacity formula in calcWorkingModes.
                ke.GeneralData.CoolingCircuit.ThermalDispersion = 0.95;
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
				// Inlet temperatures come from the outlet and the thermal step. With the Setup
				// defaults, cooling gives 7 + 5 = 12 in, heating gives 45 - 5 = 40 in, and the
				// heating wet bulb is 7 - 1 = 6.
				ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

				// The large drawing is chosen for size 1800 or when half the air exchanger count
				// is above 5. The name built just below replaces whichever name this branch sets.
				if(unitConfig.IsSizeEqualTo("1800") || ke.GeneralData.Cooling.AirExchanger.Number / 2 > 5)
				{
					ke.GeneralData.Dimensions.DrawingName = "VBlock_QEl.jpg";
				}
				else
				{
					ke.GeneralData.Dimensions.DrawingName = "VBlock_QEc.jpg";
				}
				// The final name uses "e" for the large case and "i" otherwise, plus "_SP" when
				// the technical space is not empty. Size 1800 with a technical space, for example,
				// gives "VBlock_QEe_SP.jpg".
				ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg",
					(unitConfig.IsSizeEqualTo("1800") || ke.GeneralData.Cooling.AirExchanger.Number / 2 > 5) ? "e" : "i",
					ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
				// Runs only on a fresh load, so pump lists and the FLA/LRA additions happen once
				// per commercial code and are not added again on cached calls.
				loadPlumbingData();
			}

            // Cleared on every call. Only calcWorkingModes turns it back on, so it stays false
            // when CalculateToo is false.
            DCPXon = false;

            if (CalculateToo)
                calcWorkingModes();

            // Hands the shared working record back to the caller whether or not a calculation ran.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }
        /// <summary>
        /// Returns the polynomial subgroup and version keys. The subgroup is always "H". The
        /// version is the plain version key, or version plus fan_group when fan_group is "J". A
        /// null unit, a missing engine or a code that fails to parse gives two empty strings.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
			if (unitCode == null || unitConfig == null)
				return Tuple.Create(string.Empty, string.Empty);

			if (!this.isEngineLinked)
			{
				// When not linked, this call moves the engine to the given code as a side effect,
				// which calcWorkingModes and loadPolyData rely on.
				unitConfig.CommercialCode = commercialCode;
				if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
				{
					return Tuple.Create(string.Empty, string.Empty);
				}
			}

            string subgroup = "H";
			string version = unitConfig.GetKey("version");
			if (unitConfig.IsValue("fan_group", "J"))
			{
				version = Generic.BuildDbVersion(
							unitConfig.GetKey("version"),
							unitConfig.GetKey("fan_group"));
			}
			return Tuple.Create(subgroup, version);
		}
        /// <summary>
        /// ctrls must hold at least three items: item 0 is the cooling air temperature, and items 1
        /// and 2 both get the heating water-out range.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
			if (!this.isEngineLinked)
			{
				unitConfig.CommercialCode = commercial_code;
			}
			//Aggiorno il range dei controlli seguendo l'inviluppo
			UpdateCoolTBS(ctrls[0]);
			UpdateHeatTWout(ctrls[1]);
			UpdateHeatTWout(ctrls[2]);
		}
		#endregion
		#region GetEnvelopes()
		/// <summary>
		/// Loads this unit's own envelopes only when the engine holds the requested code. A linked
		/// engine set to a different code falls back to the base implementation.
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
            return base.GetEnvelopes(commercialCode, mode);
        }
		#endregion
		#region GetAvaliableUnits()
		/// <summary>
		/// Lists the configurations matching the searched features and the asked capacities. It
		/// needs "air_multifunction" plus at least one version key, and maps the version keys to
		/// "A" and "E" before building database versions.
		/// </summary>
		public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
		{
			List<Tuple<string, string>> foundUnits = new List<Tuple<string, string>>();
			DataTable dt;
			List<string> versions = new List<string>();
			// A range of (0, 0) is passed when no capacity is asked for that mode.
			Tuple<int, int> qrangecool = new Tuple<int, int>(0, 0);
			Tuple<int, int> qrangeheat = new Tuple<int, int>(0, 0);

			if (!searchedKeys.Contains("air_multifunction") || (!searchedKeys.Contains("version-highefficiency") && !searchedKeys.Contains("version-lownoise-highefficiency")))
				return foundUnits;

			if (searchedKeys.Contains("version-highefficiency"))
				versions.Add("A");
			if (searchedKeys.Contains("version-lownoise-highefficiency"))
				versions.Add("E");

			if (versions.Count == 0)
				return foundUnits;

			for (int i = 0; i < versions.Count; i++)
            {
				versions[i] = Generic.BuildDbVersion(versions[i]);
			}

			// Asked capacity is widened by the percentage tolerance on both sides to form the
			// search range.
			if (referenceDS.Results.Cooling.Capacity_Asked > 0)
			{
				int tmin = referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100);
				int tmax = referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100);
				qrangecool = new Tuple<int, int>(tmin, tmax);
			}

			if (referenceDS.Results.Heating.Capacity_Asked > 0)
			{
				int tmin = referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100);
				int tmax = referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100);
				qrangeheat = new Tuple<int, int>(tmin, tmax);
			}

			// Unit sizes and versions come from the database within the capacity ranges. No table
			// or an empty table ends the search with an empty list.
			dt = Generic.FindUnitRange(unitCode, versions.ToArray(), qrangecool, qrangeheat);

			if (dt == null || dt.Rows.Count == 0)
				return foundUnits;

			// The same options list is reused and overwritten for each candidate. Index 0 is
			// assumed to hold the size, and the other slots are found by key name.
			List<string> options = unitConfig.GetChosenOptions();
			foreach (DataRow row in dt.Rows)
			{
				options[0] = row["Size"].ToString();
				options[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();
				// Every database row is tried with every fan_group and every application option.
				// For example, 2 rows, 3 fan groups and 2 applications give 12 CheckConfiguration
				// calls.
				foreach (string fans in unitConfig.GetKeyOptionList("fan_group"))
				{
					options[unitConfig.GetKeyIndex("fan_group")] = fans;
					foreach (string application in unitConfig.GetKeyOptionList("application"))
					{

						options[unitConfig.GetKeyIndex("application")] = application;

						if (unitConfig.CheckConfiguration(options))
						{
							// Each valid combination is stored as the unit code and the unit name
							// followed by all option values joined with no separator.
							foundUnits.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", options.ToArray())));
						}
					}
				}
			}

			return foundUnits;
		}

		#endregion
		#region IsTooLong()
		/// <summary>
		/// ke must already be loaded. A length of 0 means no dimension is known and never counts as
		/// too long.
		/// </summary>
		public override bool IsTooLong(int maxLength)
        {
            int v = ke.GeneralData.Dimensions.C;
            if (v == 0)
                return false;

            // maxLength is compared with the C dimension in millimetres, scaled by 1000 in metric
            // or 304.8 per foot otherwise. For example, 12 gives 12000 mm metric or 3657.6 mm
            // imperial.
            if (MySession.Current.AppSystem.IsMetricLength())
                return v > maxLength * 1000;

            return v > (maxLength * 304.8);
        }
		#endregion
		/// <summary>
		/// Fan speed control is reported only for fan_group "J", the same test that chooses the
		/// polynomial version key.
		/// </summary>
		public override bool hasFanSpeedControl()
		{
            return unitConfig.IsValue("fan_group", "J");
        }
		/// <summary>
		/// Returns null until GetUnitData has filled ke. Pump counts on the sheet include the
		/// standby counts set by loadPlumbingData.
		/// </summary>
		public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null)
                return null;

			// fan_group "°" marks the EEV as external on the document.
			bool isEEVExternal = unitConfig.IsValue("fan_group", "°");
			return zentaVio.Generic.GetTechnicalDocument(language, unitConfig, "model", !unitConfig.IsValue("fan_group", "J"), isEEVExternal, false,
				ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
				ke.Results.Heating.Capacity, ke.Results.Heating.AirExchanger.DryTemperature, ke.Results.Heating.AirExchanger.WetTemperature, ke.Results.Heating.WaterExchanger.InletTemperature, ke.Results.Heating.WaterExchanger.OutletTemperature,
				ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number,
				ke.GeneralData.WaterExchanger.Connections(), unitConfig.IsValue("plumbing", "00") ? null : "plumbing",
				ke.Results.Cooling.Pumps.Count + standby_pumps, ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
				ke.GeneralData.RecoveryExchanger.Connections(), unitConfig.IsValue("rec_plumbing", "00") ? null : "rec_plumbing",
				ke.Results.Recovery.Pumps.Count + rec_standby_pumps, ke.GeneralData.RecoveryExchanger.HydroKit.ExpansionNumber, ke.GeneralData.RecoveryExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.RecoveryExchanger.HydroKit.TankNumber, ke.GeneralData.RecoveryExchanger.HydroKit.TankCapacity,
				mSystem_converter);
		}
		/// <summary>
		/// Returns an empty list in every case, including when ke is null.
		/// </summary>
		public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<PageDocument.Document.baseElement> ret = new List<PageDocument.Document.baseElement>();
            if (ke == null)
                return ret;

            return ret;
        }
		#region Private methods
		/// <summary>
		/// Sets the control's range and resets its value to the default when it falls outside. In
		/// Checking mode the range is the lowest MinY and highest MaxY over the cooling envelopes,
		/// so at least one envelope is needed, since Min and Max throw on an empty list.
		/// </summary>
		void UpdateCoolTBS(control_item tbox)
		{
			double max = COOLING_AIR_MAX, min = COOLING_AIR_MIN, def = COOLING_AIR;

			if (selType == Generic.eSelectionType.Checking)
			{
				List<Envelope> envs = loadEnvelopes(Generic.eCalcWhere.Cooling);
				min = envs.Min(envelope => envelope.MinY());
				max = envs.Max(envelope => envelope.MaxY());
			}

			// Rounding to 5 decimals keeps float noise in range: 49.000001 becomes 49.0 and is not
			// reset against a maximum of 49.
			double val = Math.Round(tbox.value, 5);
			if (val < min || val > max)
				tbox.value = def;

			tbox.minimum_value = min;
			tbox.maximum_value = max;
		}
		/// <summary>
		/// Same clamping as UpdateCoolTBS, using the heating water-out constants and, in Checking
		/// mode, the heating envelopes.
		/// </summary>
		void UpdateHeatTWout(control_item tbox)
		{
			double max = HEATING_WATER_OUT_MAX, min = HEATING_WATER_OUT_MIN, def = HEATING_WATER_OUT;

			if (selType == Generic.eSelectionType.Checking)
			{
				List<Envelope> envs = loadEnvelopes(Generic.eCalcWhere.Heating);
				min = envs.Min(envelope => envelope.MinY());
				max = envs.Max(envelope => envelope.MaxY());
			}

			double val = Math.Round(tbox.value, 5);
			if (val < min || val > max)
				tbox.value = def;

			tbox.minimum_value = min;
			tbox.maximum_value = max;
		}
		/// <summary>
		/// Builds one calculator input per mode from the loaded nominal data and the Setup
		/// constants. It runs AirToWater on ke, then adds part-load curves, water-to-water recovery
		/// rows and IPLV unless CalculationMode is None. GetUnitData must have loaded ke first.
		/// </summary>
		void calcWorkingModes()
        {
            UnitInfo ui_cooling = new UnitInfo();
            AirToWater coatCalc;
            UnitInfo ui_heating = new UnitInfo();
            UnitInfo ui_freecooling = new UnitInfo();
            UnitInfo ui_recovery = new UnitInfo();

            ui_cooling.Capacity = ke.GeneralData.Cooling.Capacity;
            ui_cooling.Power = ke.GeneralData.Cooling.Power;
            ui_cooling.Current = ke.GeneralData.Cooling.Current;
            ui_cooling.Air_temperature = COOLING_AIR;
            ui_cooling.WaterOut_temperature = COOLING_WATER_OUT;
            ui_cooling.DT = COOLING_WATER_DT;
            ui_cooling.DT_min = COOLING_WATER_DT_MIN;
            ui_cooling.DT_max = COOLING_WATER_DT_MAX;
            ui_cooling.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            ui_cooling.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            ui_cooling.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            // loadPolyData reads temperatures from ke.Results, so all polynomials are loaded here,
            // before the Results swap below replaces Heating and Recovery.
            ui_cooling.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            ui_cooling.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            ui_cooling.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
            // The free-cooling input uses the heating constants, the main exchanger's
            // Kcoefficient2 and the heating polynomials and envelopes.
            ui_freecooling.Capacity = ke.GeneralData.FreeCooling.Capacity;
            ui_freecooling.Power = ke.GeneralData.FreeCooling.Power;
            ui_freecooling.Current = ke.GeneralData.FreeCooling.Current;
            ui_freecooling.Air_temperature = HEATING_AIR;
            ui_freecooling.WaterOut_temperature = HEATING_WATER_OUT;
            ui_freecooling.DT = HEATING_WATER_DT;
            ui_freecooling.DT_min = HEATING_WATER_DT_MIN;
            ui_freecooling.DT_max = HEATING_WATER_DT_MAX;
            ui_freecooling.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient2;
            ui_freecooling.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            ui_freecooling.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            ui_freecooling.coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity);
            ui_freecooling.coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed);
            ui_freecooling.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);
            ui_heating.Capacity = ke.GeneralData.Heating.Capacity;
            ui_heating.Power = ke.GeneralData.Heating.Power;
            ui_heating.Current = ke.GeneralData.Heating.Current;
            ui_heating.Air_temperature = HEATING_AIR;
            ui_heating.WaterOut_temperature = HEATING_WATER_OUT;
            ui_heating.DT = HEATING_WATER_DT;
            ui_heating.DT_min = HEATING_WATER_DT_MIN;
            ui_heating.DT_max = HEATING_WATER_DT_MAX;
			// The heating input combines the recovery exchanger's coefficient with the main
			// exchanger's flow limits and the air-mode recovery polynomials.
			ui_heating.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient2;
            ui_heating.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            ui_heating.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            ui_heating.coeff_capacity = loadPolyData(Generic.ePolyType.PolivalentCapacity_AirModeRecovery);
            ui_heating.coeff_power = loadPolyData(Generic.ePolyType.PolivalentAbsorbed_AirModeRecovery);
            ui_heating.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);
			ui_recovery.Capacity = ke.GeneralData.Recovery.Capacity;
            ui_recovery.Power = ke.GeneralData.Recovery.Power;
            ui_recovery.Current = ke.GeneralData.Recovery.Current;
            // The recovery input has no air temperature and uses the water-mode recovery
            // polynomials and the recovery exchanger's limits.
            ui_recovery.WaterOut_temperature = RECOVERY_WATER_OUT;
            ui_recovery.DT = RECOVERY_WATER_DT;
            ui_recovery.DT_min = RECOVERY_WATER_DT_MIN;
            ui_recovery.DT_max = RECOVERY_WATER_DT_MAX;
            ui_recovery.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient2;
            ui_recovery.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
            ui_recovery.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            ui_recovery.coeff_capacity = loadPolyData(Generic.ePolyType.PolivalentCapacity_WaterModeRecovery);
            ui_recovery.coeff_power = loadPolyData(Generic.ePolyType.PolivalentAbsorbed_WaterModeRecovery);

            // Application "2": FreeCooling takes the current Heating results with the cooling
            // pumps, and Heating becomes a copy of Recovery. Any other application drops the
            // free-cooling input, gives Heating the recovery pumps and copies Heating into
            // Recovery.
            if (unitConfig.IsValue("application", "2"))
            {
				ke.Results.FreeCooling = ke.Results.Heating.DeepCopy();
				ke.Results.FreeCooling.Pumps = ke.Results.Cooling.Pumps;
				ke.Results.Heating = ke.Results.Recovery.DeepCopy();
			}
			else
			{
				ui_freecooling = null;

				ke.Results.Heating.Pumps = ke.Results.Recovery.Pumps.DeepCopy();
				ke.Results.Recovery = ke.Results.Heating.DeepCopy();
			}

            // The calculator is built from the four inputs, with a null free-cooling input outside
            // application "2".
            coatCalc = new AirToWater(ui_cooling, ui_freecooling, ui_heating, ui_recovery,
                nominalVolt, unitVolt, ke.CalculationRule);
            coatCalc.IsPolyvalent = true;
            coatCalc.IsVBlock = true;
            coatCalc.SkipStatusOnErrors = SkipStatusOnErrors;
            coatCalc.Run(ke);
            // Exposes the calculator's DCP flag to GetUnitData's caller, and its messages join
            // ke's so that GetUnitData's error check sees them.
            DCPXon = coatCalc.IsDCPactive;
            ke.Messages.AddRange(coatCalc.Messages);

            // With calculation mode None, the part-load analysis and IPLV are skipped and only the
            // main results remain.
            if (CalculationMode == SelectionCalculationMode.None)
                return;

            //Partialization
            Tuple<string, string> poly_key_cool = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            Tuple<string, string> poly_key_heat = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);
            // Each energy analysis runs only when its mode succeeded and partLoad reports curves
            // for the unit size and keys. The free-cooling analysis also needs application "2".
            if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), poly_key_cool.Item1, poly_key_cool.Item2, partLoad.OperatingMode.Cooling))
            {
                //Cooling Mode
                coatCalc.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode,
                                                        poly_key_cool.Item1,
                                                        poly_key_cool.Item2,
                                                        COOLING_WATER_DT, 1d);
            }

            if (ke.Results.Heating.Status && unitConfig.IsValue("application", "2") && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), poly_key_heat.Item1, poly_key_heat.Item2, partLoad.OperatingMode.Heating))
            {
                //Free Cooling Mode

                coatCalc.Calculate_2PipesHeating_EnergyAnalysis(ref ke, unitCode,
                                                              poly_key_heat.Item1,
                                                              poly_key_heat.Item2,
                                                              HEATING_WATER_DT, 1d);
            }

            if (ke.Results.Heating.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), poly_key_heat.Item1, poly_key_heat.Item2, partLoad.OperatingMode.Air_Recovery))
            {
                //Heating Mode
				coatCalc.Calculate_Heating_EnergyAnalysis(ref ke, unitCode,
					                                      poly_key_heat.Item1,
					                                      poly_key_heat.Item2,
					                                      HEATING_WATER_DT, 1d,
                                                          partLoad.OperatingMode.Air_Recovery);
            }

            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first part-load row with a zero water step takes the full-load water flow,
                // giving the part-load step a starting flow.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;

				// Recomputes the cooling part-load rows in place from nominal capacity and power,
				// using a copy of the pump list.
				part_load.Calculate(unitCode,
					unitConfig.GetKey("size"),
					poly_key_cool.Item1, poly_key_cool.Item2,
					ke.Results.Cooling.PartLoadData,
					ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power,
                    COOLING_WATER_DT,
					ke.GeneralData.WaterExchanger.Kcoefficient, 1,
					ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling, ke.CalculationRule);

                //aggiungo questa parte per evitare che certi modelli, davvero borderline, vadano in EER differenti (punto 100% dell'inviluppo e aggiornamento del risultato di targa)
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            // Free-cooling part load uses the heating keys, the heating water step and
            // Kcoefficient2.
            if (ke.Results.FreeCooling.PartLoadData.Count > 0 && unitConfig.IsValue("application", "2") && ke.Results.FreeCooling.Status)
            {
                if (ke.Results.FreeCooling.PartLoadData[0].WaterDT == 0)
                    ke.Results.FreeCooling.PartLoadData[0].WaterFlow = ke.Results.FreeCooling.WaterExchanger.Flow;

				part_load.Calculate(unitCode,
                    unitConfig.GetKey("size"),
                    poly_key_heat.Item1, poly_key_heat.Item2,
                    ke.Results.FreeCooling.PartLoadData,
                    ke.GeneralData.FreeCooling.Capacity, ke.GeneralData.FreeCooling.Power,
                    HEATING_WATER_DT,
                    ke.GeneralData.WaterExchanger.Kcoefficient2, 1,
                    ke.Results.FreeCooling.Pumps.DeepCopy(), partLoad.OperatingMode.Heating, ke.CalculationRule);

                //aggiungo questa parte per evitare che certi modelli, davvero borderline, vadano in EER differenti (punto 100% dell'inviluppo e aggiornamento del risultato di targa)
                if (ke.Results.FreeCooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.FreeCooling.PartLoadData[0].Capacity = ke.Results.FreeCooling.Capacity;
                    ke.Results.FreeCooling.PartLoadData[0].Power = ke.Results.FreeCooling.Power;
                    ke.Results.FreeCooling.PartLoadData[0].EER = ke.Results.FreeCooling.COP();
                }
            }

            if (ke.Results.Heating.PartLoadData.Count > 0 && ke.Results.Heating.Status)
            {
                if (ke.Results.Heating.PartLoadData[0].WaterDT == 0)
                    ke.Results.Heating.PartLoadData[0].WaterFlow = ke.Results.Heating.WaterExchanger.Flow;

				// Heating part load is computed in Air_Recovery mode with the recovery water step
				// and the recovery exchanger's Kcoefficient2.
				part_load.Calculate(unitCode,
					unitConfig.GetKey("size"),
					poly_key_heat.Item1, poly_key_heat.Item2,
					ke.Results.Heating.PartLoadData,
					ke.GeneralData.Heating.Capacity, ke.GeneralData.Heating.Power,
                    RECOVERY_WATER_DT,
					ke.GeneralData.RecoveryExchanger.Kcoefficient2, 1,
					ke.Results.Heating.Pumps.DeepCopy(), partLoad.OperatingMode.Air_Recovery, ke.CalculationRule);

                //aggiungo questa parte per evitare che certi modelli, davvero borderline, vadano in EER differenti (punto 100% dell'inviluppo e aggiornamento del risultato di targa)
                if (ke.Results.Heating.PartLoadData[0].Load == 100)
                {
                    ke.Results.Heating.PartLoadData[0].Capacity = ke.Results.Heating.Capacity;
                    ke.Results.Heating.PartLoadData[0].Power = ke.Results.Heating.Power;
                    ke.Results.Heating.PartLoadData[0].EER = ke.Results.Heating.COP();
                }
            }

			// A failed recovery result drops its part-load rows, so the water-to-water block below
			// does not run.
			if (!ke.Results.Recovery.Status)
				ke.Results.Recovery.PartLoadData.Clear();

            if (ke.Results.Recovery.PartLoadData.Count > 0)
            {
                //Load Profiling - Recupero totale
                List<WaterToWaterGridRow> waterToWaterRows = new List<WaterToWaterGridRow>();
                // One water-to-water row per recovery part-load row. The outer side always comes
                // from the cooling full-load results, and the inner side from the recovery row,
                // all weighted 100.
                foreach (AirToWaterGridRow row in ke.Results.Recovery.PartLoadData)
                {
                    WaterToWaterGridRow wtwr = new WaterToWaterGridRow();
                    wtwr.Weight = 100;
                    wtwr.OuterWaterIn = ke.Results.Cooling.WaterExchanger.InletTemperature;
                    wtwr.OuterWaterOut = ke.Results.Cooling.WaterExchanger.OutletTemperature;
                    wtwr.OuterWaterDt = ke.Results.Cooling.WaterExchanger.ThermalStep;
                    wtwr.OuterWaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
                    wtwr.OuterFouling = ke.Results.Cooling.WaterExchanger.Fouling;
                    wtwr.OuterGlycol = ke.Results.Cooling.WaterExchanger.Glycol;
                	wtwr.OuterGlycolType = ke.Results.Cooling.WaterExchanger.GlycolType;
                    wtwr.OuterDrops = ke.Results.Cooling.WaterExchanger.PressureDrops_no_glycol;
                    wtwr.OuterHeads = ke.Results.Cooling.WaterExchanger.EffectivePressure;
					wtwr.Load = row.Load;
                    wtwr.InnerWaterIn = row.WaterIn;
                    wtwr.InnerWaterOut = row.WaterOut;
                    wtwr.InnerWaterDt = row.WaterDT;
                    wtwr.InnerWaterFlow = ke.Results.Recovery.WaterExchanger.Flow;
                    wtwr.InnerFouling = row.Fouling;
                    wtwr.InnerGlycol = row.Glycol;
                	wtwr.InnerGlycolType = row.GlycolType;
                    wtwr.InnerDrops = row.Drops;
                    wtwr.InnerHeads = row.Heads;
                    waterToWaterRows.Add(wtwr);
                }
                // Two passes are made: one on a copy with no calculation rule, whose capacities
                // and powers feed Recovery_CoolData, and one on the original rows with ke's rule,
                // which feeds the Recovery rows. isProblem keeps only the second pass's value.
                List<WaterToWaterGridRow> selectedWaterPartLoad = waterToWaterRows.DeepCopy();
                part_load.Calculate(unitCode,
                    unitConfig.GetKey("size"),
                    poly_key_heat.Item1,
                    poly_key_heat.Item2,
                    selectedWaterPartLoad,
                    ke.GeneralData.Recovery.Capacity,
                    ke.GeneralData.Recovery.Power,
                    COOLING_WATER_DT,
                    RECOVERY_WATER_DT,
                    RECOVERY_WATER_OUT_MIN,
                    out bool isProblem,
                    ke.GeneralData.WaterExchanger.Kcoefficient, ke.GeneralData.RecoveryExchanger.Kcoefficient2,
                    ke.GeneralData.CoolingCircuit.ThermalDispersion,
                    1,
					ke.Results.Cooling.Pumps.DeepCopy(),
					ke.Results.Recovery.Pumps.DeepCopy(),
                    false,
                    partLoad.OperatingMode.Water_Recovery,
                    CalculationRules.none);

                part_load.Calculate(unitCode,
                    unitConfig.GetKey("size"),
                    poly_key_heat.Item1,
                    poly_key_heat.Item2,
                    waterToWaterRows,
                    ke.GeneralData.Recovery.Capacity,
                    ke.GeneralData.Recovery.Power,
                    COOLING_WATER_DT,
                    RECOVERY_WATER_DT,
                    RECOVERY_WATER_OUT_MIN,
                    out isProblem,
                    ke.GeneralData.WaterExchanger.Kcoefficient, ke.GeneralData.RecoveryExchanger.Kcoefficient2,
                    ke.GeneralData.CoolingCircuit.ThermalDispersion,
                    1,
					ke.Results.Cooling.Pumps.DeepCopy(), 
					ke.Results.Recovery.Pumps.DeepCopy(), 
                    false,
                    partLoad.OperatingMode.Water_Recovery,
                    ke.CalculationRule);

                if (isProblem)
                    ke.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Heating, message = Generic.eCalcMessages.OutOfLimits });

				//non salvo le righe della seconda simulazione nei dati, ma sintetizzo
				AirToWaterGridRow refRow = new AirToWaterGridRow();

				// All outer values are equal across rows, so the first row gives the shared
				// template for every Recovery_CoolData entry.
				refRow.WaterIn = waterToWaterRows[0].OuterWaterIn;
				refRow.WaterOut = waterToWaterRows[0].OuterWaterOut;
				refRow.WaterDT = waterToWaterRows[0].OuterWaterDt;
				refRow.WaterFlow = waterToWaterRows[0].OuterWaterFlow;
				refRow.Fouling = waterToWaterRows[0].OuterFouling;
                refRow.Glycol = waterToWaterRows[0].OuterGlycol;
                refRow.GlycolType = waterToWaterRows[0].OuterGlycolType;
                refRow.Drops = waterToWaterRows[0].OuterDrops;
				refRow.Heads = waterToWaterRows[0].OuterHeads;

				// Rebuilt on each run so entries from an earlier calculation do not pile up.
				ke.Results.Recovery_CoolData.PartLoadData.Clear();
				// Recovery.PartLoadData has one entry per water-to-water row, since the rows were
				// built from it, so index i is valid in both.
				for (int i = 0; i < waterToWaterRows.Count; i++)
				{
					// The cooling-side capacity is the first pass's capacity minus its power times
					// ThermalDispersion, plus Recovery_CoolData.Current, cut to an int. For
					// example, 100 - 30 × 0.95 = 71.5 before the current term and the cast.
					refRow.Capacity = (int)(selectedWaterPartLoad[i].Capacity - selectedWaterPartLoad[i].Power * ke.GeneralData.CoolingCircuit.ThermalDispersion + ke.Results.Recovery_CoolData.Current);

					// refRow is reused for every row and added through DeepCopy, so only Capacity
					// differs between entries.
					ke.Results.Recovery_CoolData.PartLoadData.Add(refRow.DeepCopy());

					ke.Results.Recovery.PartLoadData[i].Load = waterToWaterRows[i].Load;
					ke.Results.Recovery.PartLoadData[i].WaterIn = waterToWaterRows[i].InnerWaterIn;
					ke.Results.Recovery.PartLoadData[i].WaterOut = waterToWaterRows[i].InnerWaterOut;
					ke.Results.Recovery.PartLoadData[i].WaterDT = waterToWaterRows[i].InnerWaterDt;
					ke.Results.Recovery.PartLoadData[i].WaterFlow = waterToWaterRows[i].InnerWaterFlow;
					ke.Results.Recovery.PartLoadData[i].Fouling = waterToWaterRows[i].InnerFouling;
                    ke.Results.Recovery.PartLoadData[i].Glycol = waterToWaterRows[i].InnerGlycol;
                    ke.Results.Recovery.PartLoadData[i].GlycolType = waterToWaterRows[i].InnerGlycolType;
					ke.Results.Recovery.PartLoadData[i].Drops = waterToWaterRows[i].InnerDrops;
					ke.Results.Recovery.PartLoadData[i].Heads = waterToWaterRows[i].InnerHeads;

					ke.Results.Recovery.PartLoadData[i].Capacity = waterToWaterRows[i].Capacity;
					ke.Results.Recovery.PartLoadData[i].Cycling = waterToWaterRows[i].Cycling;
					ke.Results.Recovery.PartLoadData[i].EER = waterToWaterRows[i].EER;
					ke.Results.Recovery.PartLoadData[i].Power = waterToWaterRows[i].Power;
				}
			}

			// IPLV is computed from the cooling nominal data under the AHRI 50 Hz rule whenever
			// calculation mode is not None, whatever the cooling status.
			ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), poly_key_cool.Item1, poly_key_cool.Item2, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), Generic.AHRI_RULE_FOR_50HZ);
        }
        /// <summary>
        /// Loads the coefficients for one polynomial type. Keys always come from the cooling-mode
        /// search. mainSide is the air dry temperature of the matching mode, or the heating water
        /// outlet for water-mode recovery, and NaN for any other type.
        /// </summary>
        double[] loadPolyData(Generic.ePolyType unitType)
        {
            double mainSide;
            Tuple<string, string> poly_keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    mainSide = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case Generic.ePolyType.HeatingCapacity:
                case Generic.ePolyType.HeatingAbsorbed:
                    mainSide = ke.Results.Heating.AirExchanger.DryTemperature;
                    break;
                case Generic.ePolyType.PolivalentCapacity_AirModeRecovery:
                case Generic.ePolyType.PolivalentAbsorbed_AirModeRecovery:
                    mainSide = ke.Results.Heating.AirExchanger.DryTemperature;
                    break;
                case Generic.ePolyType.PolivalentCapacity_WaterModeRecovery:
                case Generic.ePolyType.PolivalentAbsorbed_WaterModeRecovery:
                    mainSide = ke.Results.Heating.WaterExchanger.OutletTemperature;
                    break;

                default:
                    mainSide = double.NaN;
                    break;
            }
            return zentaVio.Generic.LoadPolynomial(unitCode,
                                           unitConfig.GetKey("size"),
                                           poly_keys.Item1,
                                           poly_keys.Item2,
                                           unitType,
                                           0,
                                           mainSide,
                                           0);
        }
		/// <summary>
		/// Resets both standby counts and then loads pump lists for each side whose plumbing key is
		/// not "00". Each pump's maximum input current is added to FLA and LRA only when those
		/// values are already positive, so a zero stays zero.
		/// </summary>
		void loadPlumbingData()
		{
			standby_pumps = 0;
			rec_standby_pumps = 0;
			// Aggiungo i dati sugli accessori idraulici
			if (!unitConfig.IsValue("plumbing", "00"))
			{
				ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, plumbing: unitConfig.GetKey("plumbing"), unitVoltage: unitVolt);
				// Heating receives its own copy of the cooling pump list, so later changes to one
				// list leave the other unchanged.
				ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();

				// A main plumbing code starting with "D" doubles the pump count on the sheet.
				if (unitConfig.GetKey("plumbing").StartsWith("D"))
					standby_pumps = ke.Results.Cooling.Pumps.Count;

				foreach (var pumpData in ke.Results.Cooling.Pumps)
				{
					if (ke.GeneralData.Electrics.FLA > 0)
						ke.GeneralData.Electrics.FLA += pumpData.MaximumInputCurrent;
					if (ke.GeneralData.Electrics.LRA > 0)
						ke.GeneralData.Electrics.LRA += pumpData.MaximumInputCurrent;
				}

				// A non-clearable PumpMissedMatch message is added when the pump lookup leaves no
				// pumps in the results.
				if (!ke.Results.hasPumps())
					ke.Messages.Add(new Generic.CalculationMessage { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
			}

			if (!unitConfig.IsValue("rec_plumbing", "00"))
			{
				// Recovery pumps come from rec_plumbing. Their current is added to FLA/LRA in the
				// same way as the main pumps.
				ke.Results.Recovery.Pumps = Generic.LoadPumpList(unitCode, plumbing: unitConfig.GetKey("rec_plumbing"), unitVoltage: unitVolt);

				if (unitConfig.GetKey("rec_plumbing").StartsWith("S"))
					rec_standby_pumps = ke.Results.Recovery.Pumps.Count;

				foreach (var pumpData in ke.Results.Recovery.Pumps)
				{
					if (ke.GeneralData.Electrics.FLA > 0)
						ke.GeneralData.Electrics.FLA += pumpData.MaximumInputCurrent;
					if (ke.GeneralData.Electrics.LRA > 0)
						ke.GeneralData.Electrics.LRA += pumpData.MaximumInputCurrent;
				}

				if (!ke.Results.hasPumps())
					ke.Messages.Add(new Generic.CalculationMessage { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
			}
		}
		/// <summary>
		/// Envelopes are always keyed by version plus fan_group, unlike the polynomial keys, which
		/// include fan_group only for "J".
		/// </summary>
		List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
			return Generic.LoadEnvelopes(unitCode,
				unitConfig.GetKey("size"),
				Generic.BuildDbVersion(
					unitConfig.GetKey("version"),
					unitConfig.GetKey("fan_group")), operationMode);
        }
		#endregion
	}
}
