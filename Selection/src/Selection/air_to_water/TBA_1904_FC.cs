/*
 * Selects and rates one air-cooled chiller family with free cooling. Each unit is described by a
 * commercial code that the configuration engine breaks into keys such as size, model, version and
 * plumbing. Init must run first: it stores the code, the engine and the selection type, then Setup
 * fixes the default and limit temperatures. GetUnitData loads the data set for a code once and
 * caches it in ke under oldComCode. It then runs calcWorkingModes, which feeds polynomials,
 * envelopes and pumps into an AirToWater model and, unless only results are wanted, adds part-load
 * and IPLV figures.
 */
using zentaVio;
using System;
using System.Collections.Generic;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static PageDocument.Document;
using System.Data;
using System.Linq;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
namespace Selection.air_to_water
{
	/// <summary>
	/// Shares ke, unitConfig, unitCode and the temperature constants with the rest of the selector
	/// through _Base. Most public members rewrite unitConfig.CommercialCode first when the engine
	/// is not linked, so the engine always describes the code being asked about.
	/// </summary>
	class TBA_1904_FC : _Base
	{
		//Old comm code never changes between two getData calls. I use it to cache the call cause the last two steps take the longest time
		string oldComCode = String.Empty;
		#region variables
		//electrical
		private int unitVolt;
		/// <summary>
		/// Both voltages are set to 400 on each fresh load in GetUnitData and are passed unchanged
		/// to the pump list and the AirToWater model.
		/// </summary>
		private int nominalVolt;
		//unit type
		private Generic.eSelectionType selType;

        /// <summary>
        /// Reset to zero by loadPlumbingData on every fresh load, then counted into the pump total
        /// printed by TechnicalDocument.
        /// </summary>
        int standby_pumps = 0;

        #endregion

		/// <summary>
		/// Initialisation called from selection window using unit code
		/// </summary>
		public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
		{
			// The ".UE" suffix is stripped so that unitCode matches the keys used for database
			// lookups. The engine itself still receives the full code.
			unitCode = unit_code.Replace(".UE", "");
			selType = sel_type;
			unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
			// In Checking mode the engine binds to matches, and UpdateCoolTBS later narrows the
			// input limits to the real envelopes.
			unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
			unitConfig.CommercialCode = commercial_code;
			// The engine is owned by this class, so later calls may change its commercial code.
			isEngineLinked = false;

			Setup();
		}

		/// <summary>
		/// Initialisation called from selection window using Configuration_Engine
		/// </summary>
		public override void Init(Aldenex.Configurator.ConfigEngine engine)
		{
			unitCode = engine.UnitCode.Replace(".UE", "");
			// A bound engine means a checking selection; otherwise the enum falls back to its zero
			// value.
			selType = engine.BindToMatches ? Generic.eSelectionType.Checking : 0;
			unitConfig = engine;
			// The engine is shared with the caller, so later calls never overwrite its commercial
			// code.
			isEngineLinked = true;

			Setup();
		}

		private void Setup()
		{
			// Sets the cooling, free-cooling and unit-type defaults that every later calculation
			// reads; both Init overloads run it last.
			part_load = new partLoad();
			COOLING_AIR_MIN = -10;
			COOLING_AIR_MAX = 43;
			COOLING_AIR = 35;

			COOLING_WATER_OUT_MIN = 5;
			COOLING_WATER_OUT_MAX = 25;
			COOLING_WATER_OUT = 7;

			COOLING_WATER_DT_MIN = 3;
			COOLING_WATER_DT_MAX = 10;
			COOLING_WATER_DT = 5;

			// Derived limits for entering water: 5 + 3 = 8 at the minimum and 25 + 10 = 35 at the
			// maximum.
			FREECOOLING_WATER_IN_MIN = COOLING_WATER_OUT_MIN + COOLING_WATER_DT_MIN;
			FREECOOLING_WATER_IN_MAX = COOLING_WATER_OUT_MAX + COOLING_WATER_DT_MAX;
			FREECOOLING_AIR_MIN = -20;
			// With an entering-water maximum of 35, free cooling is allowed up to 33 °C of air, so
			// the air always stays 2 K below the water.
			FREECOOLING_AIR_MAX = FREECOOLING_WATER_IN_MAX - 2; //Remain in free cooling
			FREECOOLING_AIR = 2;

			UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
			UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.FreeCooling;
		}

		/// <summary>
		/// Calculate resulting data for current unit
		/// </summary>
		public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
		{
			//Skip loading of stuff that do not change between getUnitData calls to lower calc time
			if (oldComCode == unitDS.CommercialCode)
			{
				// Fast path: the code is unchanged, so the data set loaded earlier in ke is reused
				// and only the engine is re-aimed.
				if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
				if (CalculateToo)
				{
					// Copies the cached data back into the caller's set while keeping its pumps.
					// Messages already stored on the cache stop the call with false.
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
				// The cached set and the code are recorded before loading, so the next call with
				// the same code takes the fast path above unless the code could not be parsed or
				// loaded.
				ke = unitDS;
				// Fresh load for a new commercial code.
				oldComCode = unitDS.CommercialCode;
				
				#region Load values specific for the unit
				if (!isEngineLinked)
					unitConfig.CommercialCode = ke.CommercialCode;

				
				// The size key is read first because it also shows whether the code parsed. A
				// parse error clears oldComCode, so the next call cannot take the fast path with a
				// bad cache.
				ke.UnitSize = unitConfig.GetKey("size");
				if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
				{
					oldComCode = String.Empty;
					return false;
				}

				//Clear dataset
				ke.ClearData();

				// Italian and export price rates come straight from the engine.
				ke.rateItaly = unitConfig.UnitRateIta;
				ke.rateForeign = unitConfig.UnitRateExp;

				//voltage
				unitVolt = nominalVolt = 400;

				// Ten database version keys, built from model and version plus plumbing,
				// refrigerant or heat recovery where the data depends on them. Both
				// free-cooling-only slots are empty. A failed load clears the cache key and
				// returns false.
				if (!ke.LoadValues(
					Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),                                              //Base
					Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),                                              //Cooling
					Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),                   //Cooling + Plumbing
					string.Empty,                                                     //Cooling - FreeCooling
					string.Empty,                                                     //FreeCooling
					Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("refrigerant")),            //Cooling + Fans + Refrigerant
					Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),                                              //Cooling - FreeCooling + Fans
					Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),                                              //FreeCooling + Fans
					Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")), //Heat recovery
					Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"))))                                              //Heat recovery + Fans
				{ oldComCode = String.Empty; return false; }

				// The rated cooling point is 35 °C air with water entering at 7 + 5 = 12 °C and
				// leaving at 7 °C.
				ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
				ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
				ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                
                ke.GeneralData.FreeCooling.referenceAirTemperatureDB = FREECOOLING_AIR;
				ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = FREECOOLING_AIR_MAX;
				ke.GeneralData.FreeCooling.referenceWaterTemperatureIN = FREECOOLING_WATER_IN;
				
				// The drawing name gets the "_SP" suffix only when the technical space is not
				// empty.
				ke.GeneralData.Dimensions.DrawingName = $"VBlock_QE{"i"}{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";

				// Pumps are loaded once per commercial code, here on the fresh path only. The fast
				// path keeps them through ClearAndCopyDataButKeepingPumps.
				loadPlumbingData();

				// For coil options R, S and V the weights are set to 0 and the gas and oil charges
				// to null.
				if (unitConfig.IsValue("coil","R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V"))
				{
					// Put 0 cause if dims are not in 0, weights needs to be zero as well
					ke.GeneralData.Weight_empty = 0;
					ke.GeneralData.Weight_working = 0;
					ke.GeneralData.CoolingCircuit.GasCharge = null;
					ke.GeneralData.CoolingCircuit.OilCharge = null;
				}
				#endregion
			}

			#region Calculation
			// With CalculateToo false only the load and weight steps run, which lets callers read
			// catalogue data cheaply.
			if (CalculateToo)
				calcWorkingModes();
			#endregion

			//working weight
			if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0d)
			{
				// Working weight is empty weight plus water content, for example 1200 + 80 = 1280
				// kg. Unless heat_recovery is "°", recovery content is added too (15 gives 1295),
				// and a zero recovery content sets the working weight to 0.
				ke.GeneralData.Weight_working = (int)(ke.GeneralData.Weight_empty + ke.GeneralData.WaterExchanger.Content);
				if (!unitConfig.IsValue("heat_recovery", "°"))
				{
					if(ke.GeneralData.RecoveryExchanger.Content == 0d)
						ke.GeneralData.Weight_working = 0;
					else
						ke.GeneralData.Weight_working += (int)ke.GeneralData.RecoveryExchanger.Content;
				}
			}

			// The caller always gets back the cached set, and success means no error messages are
			// present.
			unitDS = ke;
			return !ke.Messages.HasErrors();
		}

		public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
		{
			// Returns empty keys before Init or when the code does not parse. The operating mode
			// argument does not change the result.
			if (unitCode == null || unitConfig == null)
				return Tuple.Create(string.Empty, string.Empty);

			if (!isEngineLinked)
			{
				unitConfig.CommercialCode = commercialCode;
				if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
					return Tuple.Create(string.Empty, string.Empty);
			}

			// The model and version keys identify the polynomial and part-load tables, both here
			// and in loadPolyData and calcWorkingModes.
			return Tuple.Create(
				unitConfig.GetKey("model"),
				unitConfig.GetKey("version"));
		}

		public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
		{
			if (!isEngineLinked)
				unitConfig.CommercialCode = commercial_code;

			// Expects at least two controls: the first is air temperature and the second is
			// leaving water temperature.
			UpdateCoolTBS(ctrls[0], ctrls[1]);
		}

		public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
		{
			if (!isEngineLinked)
				unitConfig.CommercialCode = commercialCode;

			// Unit envelopes are built here only when the engine holds this code. A linked engine
			// that holds a different code sends the request to the base class.
			if (unitConfig.CommercialCode == commercialCode)
				return loadEnvelopes(mode);

			return base.GetEnvelopes(commercialCode, mode);
		}

		public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
		{
			var toRet = new List<Tuple<string, string>>();

			DataTable dtResult;

			List<string> potentialSizes = new List<string>();
			List<string> potentialVersions = new List<string>();
			List<string> potentialPlumbings = new List<string>();
			Tuple<int, int> potentialCapacity = new Tuple<int, int>(0, 0);
			Tuple<int, int> potentialFCCapacity = new Tuple<int, int>(0, 0);

			//Be sure version is corresponding
			if (!searchedKeys.Contains("air_freecooling"))
				return toRet;

			potentialSizes.Add("F");
			potentialSizes.Add("P");

			if (searchedKeys.Contains("version-highefficiency"))
				potentialVersions.Add("A");
			if (searchedKeys.Contains("version-lownoise-highefficiency"))
				potentialVersions.Add("E");

			if (potentialVersions.Count == 0)
				return toRet;


			for (int i = 0; i < potentialSizes.Count; i++)
				for (int j = 0; j < potentialPlumbings.Count; j++)
					potentialVersions.Add(Generic.BuildDbVersion(potentialSizes[i], potentialPlumbings[j]));

			// The tolerance is a percentage: the range is asked × (1 − tol/100) to asked × (1 +
			// tol/100). A zero request keeps (0, 0).
			if (referenceDS.Results.Cooling.Capacity_Asked > 0)
				potentialCapacity = new Tuple<int, int>(
					referenceDS.Results.Cooling.Capacity_Asked * (1 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)),
					referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)));

			if (referenceDS.Results.FreeCooling.Capacity_Asked > 0)
                potentialFCCapacity = new Tuple<int, int>(
					referenceDS.Results.FreeCooling.Capacity_Asked * (1 - (referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100)),
					referenceDS.Results.FreeCooling.Capacity_Asked * (1 + (referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100)));

			dtResult = Generic.FindUnitRange(unitCode, potentialVersions.ToArray(), potentialCapacity, null, potentialFCCapacity);

			if (dtResult == null || dtResult.Rows.Count == 0)
				return toRet;

			// The chosen options are reused as a template. For each database row the size goes to
			// position 0, and the "Version" column, split on a space, fills model and version. For
			// example "M V" gives model M and version V.
			List<string> configuration = unitConfig.GetChosenOptions();

			foreach (DataRow dr in dtResult.Rows)
			{
				configuration[0] = dr["Size"].ToString();
				var vNplumbing = dr["Version"].ToString().Split(' ');
				configuration[unitConfig.GetKeyIndex("model")] = vNplumbing[0];
				configuration[unitConfig.GetKeyIndex("version")] = vNplumbing[1];

				// Only configurations the engine accepts are returned, as unit code plus unit name
				// followed by the joined option codes.
				if (unitConfig.CheckConfiguration(configuration))
					toRet.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", configuration.ToArray())));
			}

			return toRet;
		}

		public override Paragraph[] TechnicalDocument(string language = null)
		{
			// Needs a loaded data set; before the first GetUnitData it returns null.
			if (ke == null || unitConfig == null)
				return null;

			return Generic.GetTechnicalDocument(language, unitConfig, "model", false, false, false,
				ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
				ke.Results.FreeCooling.Capacity, ke.Results.FreeCooling.AirExchanger.DryTemperature, ke.Results.FreeCooling.WaterExchanger.InletTemperature,
				ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number,
				ke.GeneralData.WaterExchanger.Connections(),
				unitConfig.IsValue("plumbing", "00") ? null : "plumbing", ke.Results.Cooling.Pumps.Count + standby_pumps,
				ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
				ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity, mSystem_converter);
		}

		public override List<baseElement> GetNotes(bool warningOnly, string language = null)
		{
			var toRet = new List<baseElement>();
			if (ke == null)
				return toRet;

			// Non-warning notes are never produced, so that call returns an empty list.
			if (warningOnly)
			{
				// A rule on the first cooling envelope means the point depends on water
				// temperature. The note switches at 14 °C leaving water.
				if (!string.IsNullOrEmpty(ke.Results.Cooling.Envelopes[0].Rules))
				{
					toRet.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
					if (ke.Results.Cooling.WaterExchanger.OutletTemperature > 14d)
						toRet.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_TurboCor_highTemp", language)));
					else
						toRet.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_TurboCor_lowTemp", language)));
				}
				// Air below 0 °C adds the accessory note, with "XLATB" put into the localized
				// format string.
				if (ke.Results.Cooling.AirExchanger.DryTemperature < 0d)
					toRet.Add(new FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLATB")));
			}

			return toRet;
		}

		/// <summary>
		/// Checks the two input boxes against the limits. Outside Checking mode the fixed Setup
		/// limits apply; in Checking mode the limits are the union of all cooling envelopes, with Y
		/// as air and X as water.
		/// </summary>
		void UpdateCoolTBS(control_item tbox, control_item wout_tbox)
		{
			double availableMinAirTemp = COOLING_AIR_MIN;
			double availableMaxAirTemp = COOLING_AIR_MAX;
			double availableAirTemp = COOLING_AIR;
			double availableMinWaterTemp = COOLING_WATER_OUT_MIN;
			double availableMaxWaterTemp = COOLING_WATER_OUT_MAX;

			double currentValue = 0;

			if (selType == Generic.eSelectionType.Checking)
			{
				var envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

				availableMinAirTemp = envelopes.Min(envelope => envelope.MinY());
				availableMaxAirTemp = envelopes.Max(envelope => envelope.MaxY());
				availableMinWaterTemp = envelopes.Min(envelope => envelope.MinX());
				availableMaxWaterTemp = envelopes.Max(envelope => envelope.MaxX());
			}

			// check air
			currentValue = Math.Round(tbox.value, 5);
			// An air value out of range resets to the 35 °C default instead of being clamped. For
			// example 50 with a maximum of 43 becomes 35.
			if (currentValue < availableMinAirTemp || currentValue > availableMaxAirTemp)
				tbox.value = availableAirTemp;
			tbox.minimum_value = availableMinAirTemp;
			tbox.maximum_value = availableMaxAirTemp;

			// check water
			currentValue = Math.Round(wout_tbox.value, 5);
			// Water is clamped to the nearest limit instead, so 3 with a minimum of 5 becomes 5.
			// Rounding to five decimals keeps float noise from tripping the test.
			if (currentValue < availableMinWaterTemp)
				wout_tbox.value = availableMinWaterTemp;
			if (currentValue > availableMaxWaterTemp)
				wout_tbox.value = availableMaxWaterTemp;
			wout_tbox.minimum_value = availableMinWaterTemp;
			wout_tbox.maximum_value = availableMaxWaterTemp;
		}

		void calcWorkingModes()
		{
			AirToWater mUnit;
			var coolingModeData = new AirToWater.UnitInfo();
			var freecoolingModeData = new AirToWater.UnitInfo();
			var recoveryModeData = new AirToWater.UnitInfo();

			#region Prepare DataSets

			//Set user data.
			coolingModeData.Capacity = ke.GeneralData.Cooling.Capacity;
			coolingModeData.Power = ke.GeneralData.Cooling.Power;
			coolingModeData.Current = ke.GeneralData.Cooling.Current;
			coolingModeData.Air_temperature = COOLING_AIR;
			coolingModeData.WaterOut_temperature = COOLING_WATER_OUT;
			coolingModeData.DT = COOLING_WATER_DT;
			coolingModeData.DT_min = COOLING_WATER_DT_MIN;
			coolingModeData.DT_max = COOLING_WATER_DT_MAX;
			coolingModeData.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
			coolingModeData.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
			coolingModeData.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

			//Set other data
			coolingModeData.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
			coolingModeData.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
			// Cooling envelopes are filtered by the current leaving water temperature, so their
			// rules are evaluated, unlike the merged set used for limits.
			coolingModeData.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling, ke.Results.Cooling.WaterExchanger.OutletTemperature);

			//Set user data
			freecoolingModeData.Capacity = ke.GeneralData.FreeCooling.Capacity;
			freecoolingModeData.Power = ke.GeneralData.FreeCooling.Power;
			freecoolingModeData.Air_temperature = FREECOOLING_AIR;
			// In free cooling the water "out" slot carries the entering water temperature.
			freecoolingModeData.WaterOut_temperature = FREECOOLING_WATER_IN;
			freecoolingModeData.Kcoefficient = ke.GeneralData.FreeCoolingExchanger.Kcoefficient;

			//Set other data
			freecoolingModeData.coeff_capacity = loadPolyData(Generic.ePolyType.FreeCoolingCapacity_AirMode);
			freecoolingModeData.envelopes = loadEnvelopes(Generic.eCalcWhere.FreeCooling);
			
			if (ke.Results.Recovery.ToDo)
			{
				recoveryModeData.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
				ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
				
				//Set user data
				recoveryModeData.Capacity = ke.GeneralData.Recovery.Capacity;
				recoveryModeData.Power = ke.GeneralData.Recovery.Power;
				recoveryModeData.WaterOut_temperature = RECOVERY_WATER_OUT;
				recoveryModeData.DT = RECOVERY_WATER_DT;
				recoveryModeData.DT_min = RECOVERY_WATER_DT_MIN;
				recoveryModeData.DT_max = RECOVERY_WATER_DT_MAX;
				recoveryModeData.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
				recoveryModeData.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
				recoveryModeData.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
			}
			#endregion

			#region Calculate unit results

			// Heating is not modelled. The recovery data stays empty when recovery was not
			// requested.
			mUnit = new AirToWater(
				cooling: coolingModeData,
				freecooling: freecoolingModeData,
				heating: null,
				recovery: recoveryModeData,
				nominalVolt: nominalVolt,
				unitVolt: unitVolt,
				calculationRule: ke.CalculationRule);

			mUnit.IsVBlock = true;
			mUnit.SkipStatusOnErrors = SkipStatusOnErrors;
			mUnit.Run(ke);
			
			// The DCP flag and the model's messages are copied out before any early return, so the
			// results-only mode still reports them.
			this.DCPXon = mUnit.IsDCPactive;
			ke.Messages.AddRange(mUnit.Messages);

			// Results mode stops here and skips part-load and IPLV work.
			if (CalculationMode == SelectionCalculationMode.Results)
				return;

			#endregion

			#region Calculate Energy Analysis
			// Get keys to calculate energy analysis
			var keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
			string partLoadModelKey = keys.Item1;
			string partLoadUnitVersionKey = keys.Item2;

			// Calc Energy analysis (if status hasErrors set out of software limits)
			if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), partLoadModelKey, partLoadUnitVersionKey, partLoad.OperatingMode.Cooling))
				mUnit.Calculate_Cooling_EnergyAnalysis(ref ke,
				unitCode, partLoadModelKey, partLoadUnitVersionKey, 
				COOLING_WATER_DT, 1, ke.Results.Cooling.WaterExchanger.InletTemperature);

			if (ke.Results.FreeCooling.Status)
				mUnit.Calculate_FreeCooling_EnergyAnalysis(ref ke, 
					unitCode, partLoadModelKey, partLoadUnitVersionKey, 
					COOLING_WATER_DT, 1, 
					freecoolingModeData, coolingModeData, nominalVolt, unitVolt);

			if(ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
			{
				// A first part-load row with no water ΔT takes the full-load flow.
				if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
				   ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;

				part_load.Calculate(
					unitConfig.UnitCode,
					unitConfig.GetKey("size"),
					partLoadModelKey,
					partLoadUnitVersionKey,
					ke.Results.Cooling.PartLoadData,
					ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power,
					COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, 1, ke.Results.Cooling.Pumps.DeepCopy(),
					Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, ke.CalculationRule);

				// A 100 % row is overwritten with the full-load model results so that it matches
				// the main rating exactly.
				if (ke.Results.Cooling.PartLoadData[0].Load == 100)
					{
						ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
						ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    	ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
					}
			}

			// IPLV is recomputed each time under the 50 Hz rule, using a copy of the pumps so the
			// stored list is not disturbed.
			ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"),
			   partLoadModelKey, partLoadUnitVersionKey,
			   ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT,
			   ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), Generic.AHRI_RULE_FOR_50HZ);
			#endregion
		}

		double[] loadPolyData(Generic.ePolyType unitType)
		{
			var keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
			string partLoadModelKey = keys.Item1;
			string partLoadUnitVersionKey = keys.Item2;

			double dt;
			// The extra polynomial argument is the cooling air dry temperature for cooling and
			// recovery, 0 for free cooling, and NaN for any other type.
			switch (unitType)
			{
				case Generic.ePolyType.CoolingAbsorbed:
				case Generic.ePolyType.CoolingCapacity:
					dt = ke.Results.Cooling.AirExchanger.DryTemperature;
					break;
				case Generic.ePolyType.FreeCoolingCapacity_AirMode:
					dt = 0.0;
					break;
				case Generic.ePolyType.PartialRecoveryCapacity:
					dt = ke.Results.Cooling.AirExchanger.DryTemperature;
					break;
				default:
					dt = double.NaN;
					break;
			}
			return Generic.LoadPolynomial(unitCode,
				unitConfig.GetKey("size"), partLoadModelKey, partLoadUnitVersionKey, unitType, 0, dt, 0);
		}

		void loadPlumbingData()
		{
			// Resets the standby count before the "00" check, so a unit without pumps reports
			// none.
			standby_pumps = 0;
			if (unitConfig.IsValue("plumbing", "00"))
				return;

			ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, null,
				unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);

			// Free cooling gets its own copy of the cooling pump list.
			ke.Results.FreeCooling.Pumps = ke.Results.Cooling.Pumps.DeepCopy();

            // Plumbing codes starting with D or J double the count printed in the document:
            // standby pumps equal the running ones.
            if (unitConfig.GetKey("plumbing").StartsWith("D") || unitConfig.GetKey("plumbing").StartsWith("J"))
                standby_pumps = ke.Results.Cooling.Pumps.Count;

			foreach (var p in ke.Results.Cooling.Pumps)
			{
				// Pump current is added to FLA and LRA only when those values were already loaded
				// as positive.
				if (ke.GeneralData.Electrics.FLA > 0d)
					ke.GeneralData.Electrics.FLA += p.MaximumInputCurrent;
				if (ke.GeneralData.Electrics.LRA > 0d)
					ke.GeneralData.Electrics.LRA += p.MaximumInputCurrent;
			}

			// A missing pump match is recorded as a non-clearable message.
			if (!ke.Results.hasPumps())
				ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
		}

		List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode, double waterOutletTemperature = double.NaN)
		{
			//Free cooling Envelope is the same for everybody
			if (operationMode == Generic.eCalcWhere.FreeCooling)
			{
				// The polygon with water-in on X and air on Y is (8, −20), (8, 6), (35, 33), (35,
				// −20). Along the top edge air stays 2 K below entering water.
				var envelopes = new List<Envelope>();
				var envelope = new Envelope();
				envelope.Add((float)FREECOOLING_WATER_IN_MIN, (float)FREECOOLING_AIR_MIN);
				envelope.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_WATER_IN_MIN-2));
				envelope.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MAX);
				envelope.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MIN);
				envelope.LocalizationTag = "std"; //Set standard to not let prosper stuff like coil or whatsoever
				envelope.Type = Envelope.EnvelopeType.Standard;
				envelopes.Add(envelope, Generic.eCalcWhere.FreeCooling);
				return envelopes;
			}

			List<Envelope> response = Generic.LoadEnvelopes(unitCode, this.unitConfig.GetKey("size"),
				Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")), 
				operationMode);

			//In this case return entire range cause values are not finals
			var toRet = new List<Envelope>();

			// Without a water temperature the rules cannot be evaluated. Envelopes of each tag are
			// then merged pairwise (only the first two are used) and copied, giving the widest
			// range for input limits.
			if (double.IsNaN(waterOutletTemperature))
            {
				var tmp = response.Where(env => env.Tag == "highNoise").ToArray();
				if (tmp.Length > 1)
                    tmp[0].MergeWith(tmp[1]);
				
				if (tmp.Length != 0)
					toRet.Add(tmp[0].DeepCopy());

				tmp = response.Where(env => env.Tag == "lowNoise").ToArray();
				if (tmp.Length > 1)
					tmp[0].MergeWith(tmp[1]);

				if (tmp.Length != 0)
					toRet.Add(tmp[0].DeepCopy());

				return toRet;
			}   
			else
				//Take envelopes in function of requested temperature
				foreach (var env in response) {
					// Envelopes without rules are always kept. The others are kept when their
					// NCalc rule is true with "two" bound to the leaving water temperature.
					if (string.IsNullOrEmpty(env.Rules))
						toRet.Add(env);
					else if ((bool)new NCalc.Expression(env.Rules) { Parameters = { { "two", waterOutletTemperature } } }.Evaluate())
						toRet.Add(env); }

			return toRet;
		}

	}
}
