/*
 * Selects and calculates one water-to-water unit family. Init binds a configuration engine, either
 * built from a unit code or passed in, and Setup fills the default and limit water temperatures,
 * the unit flags and three thermostatic valves. GetUnitData loads unit, pump and diagram data into
 * the shared DS once per commercial code, then, when asked, checks recovery limits and runs
 * calcWorkingModes, which feeds polynomial coefficients and envelopes into a WaterToWater
 * calculator. The voltages, EERs, DS and showValveChange that the load and calculation paths set
 * are later read by the envelope, document and notes overrides, so GetUnitData must have loaded a
 * code first.
 */
namespace Selection.water_to_water
{
	using Aldenex;
	using Aldenex.Configurator;
	using ConfigEngine = Aldenex.Configurator.ConfigEngine;
	using Aldenex.ChillerSelector;
	using static Aldenex.ChillerSelector.Calculator;
	using static Aldenex.ChillerSelector.Calculator.UnitInfos;
	using zentaVio;
	using static zentaVio.Generic;
	using PageDocument.Charting;
	using PageDocument;
	using static PageDocument.Document;
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Per-unit selector built on _Base; the fields below keep state between calls, so the order in
	/// which the overrides are called matters.
	/// </summary>
	class NXW_1611_60HZ_CO : _Base
	{
		#region "Variables"

		/// <summary>
		/// Commercial code whose data DS currently holds; GetUnitData compares against it to skip
		/// reloading, and it is blanked while a load is in progress.
		/// </summary>
		string oldComCode = string.Empty;

		/// <summary>
		/// Set together with nominalVolt from the power_supply key; every switch branch gives both
		/// the same value, which goes to WaterToWater and, for unitVolt, to the pump lookup.
		/// </summary>
		int unitVolt;
		int nominalVolt;
		/// <summary>
		/// Checking when the engine binds to matches, Selection otherwise.
		/// </summary>
		eSelectionType selType;

		/// <summary>
		/// Looked up by the application key value, so a valve's name must equal an application
		/// option; its Slicers[0] bounds the user outlet temperature and splits envelopes.
		/// </summary>
		ThermostaticValveCollection tValves = new ThermostaticValveCollection();
		/// <summary>
		/// Raised by loadEnvelopes when the X valve cannot be used, reset at the start of each
		/// calcWorkingModes, and read by GetNotes to add a warning.
		/// </summary>
		bool showValveChange;
		/// <summary>
		/// Filled by LoadGenericDiagram on the load path: index 0 feeds IPLV, indexes 1 to 4 the
		/// EER column of the part-load table, so at least five values are read.
		/// </summary>
		double[] EERs;

		#endregion "Variables"

		#region "Init"

		/// <summary>
		/// Builds a private engine, so every later method may overwrite its commercial code; in
		/// Checking mode the engine binds to matches.
		/// </summary>
		public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
		{
			// The ".NA" suffix is stripped from the stored unit code only; the engine still
			// receives the full unit_code.
			unitCode = unit_code.Replace(".NA", string.Empty);
			selType = sel_type;

			unitConfig = new ConfigEngine(unit_code);
			unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
			unitConfig.CommercialCode = commercial_code;
			// False means the methods below set unitConfig.CommercialCode from their own argument
			// before reading keys.
			isEngineLinked = false;

			Setup();
		}

		/// <summary>
		/// Shares an outside engine; with isEngineLinked true no method here ever writes its
		/// commercial code, and the selection type follows the engine's BindToMatches.
		/// </summary>
		public override void Init(ConfigEngine engine)
		{
			unitCode = engine.UnitCode.Replace(".NA", string.Empty); ;
			selType = (engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selection);
			unitConfig = engine;
			isEngineLinked = true;

			Setup();
		}

		/// <summary>
		/// Must run after unitConfig is set; it resets part_load and all temperature defaults and
		/// limits, so calling Init again discards earlier values.
		/// </summary>
		void Setup()
		{
			part_load = new partLoad();

			COOLING_GEO_WATER_OUT_MIN = 25d;
			COOLING_GEO_WATER_OUT_MAX = 55d;
			COOLING_GEO_WATER_OUT = 34.61d;
			COOLING_GEO_WATER_DT_MIN = 3d;
			COOLING_GEO_WATER_DT_MAX = 20d;
			COOLING_GEO_WATER_DT = 5.17d;
			COOLING_USR_WATER_OUT_MIN = -10d;
			COOLING_USR_WATER_OUT_MAX = 18d;
			COOLING_USR_WATER_OUT = 6.67d;
			COOLING_USR_WATER_DT_MIN = 3d;
			COOLING_USR_WATER_DT_MAX = 15d;
			COOLING_USR_WATER_DT = 5.56d;

			// Heating swaps the water sides: the geo side in heating takes the cooling user
			// limits, e.g. -10 to 18 for the outlet, and the user side takes the cooling geo
			// limits, 25 to 55.
			HEATING_GEO_WATER_OUT_MIN = COOLING_USR_WATER_OUT_MIN;
			HEATING_GEO_WATER_OUT_MAX = COOLING_USR_WATER_OUT_MAX;
			HEATING_GEO_WATER_OUT = 5.0;
			HEATING_GEO_WATER_DT_MIN = COOLING_USR_WATER_DT_MIN;
			HEATING_GEO_WATER_DT_MAX = COOLING_USR_WATER_DT_MAX;
			HEATING_GEO_WATER_DT = 5.0;
			HEATING_USR_WATER_OUT_MIN = COOLING_GEO_WATER_OUT_MIN;
			HEATING_USR_WATER_OUT_MAX = COOLING_GEO_WATER_OUT_MAX;
			HEATING_USR_WATER_OUT = 45d;
			HEATING_USR_WATER_DT_MIN = COOLING_GEO_WATER_DT_MIN;
			HEATING_USR_WATER_DT_MAX = COOLING_GEO_WATER_DT_MAX;
			HEATING_USR_WATER_DT = 5.0;

			RECOVERY_WATER_OUT_MIN = 40.0;
			RECOVERY_WATER_OUT_MAX = 60.0;
			RECOVERY_WATER_OUT = 45d;
			RECOVERY_WATER_DT_MIN = 3d;
			RECOVERY_WATER_DT_MAX = 15d;
			RECOVERY_WATER_DT = 5d;

			// These flags describe the unit to the shared calculator; EN14511 figures are switched
			// off for this family.
			UnitInfo.Family = Families.WaterCondensed;
			UnitInfo.Type = Types.CoolingAndHeating;
			UnitInfo.IsGasReversible = false;
			UnitInfo.DisableEN14511 = true;

			// Valve names "°", "X" and "Y" are application option values; "X" gets the
			// dashed-envelope treatment in loadEnvelopes.
			showValveChange = false;
			tValves.Add(new ThermostaticValve("°", 4d, 1));
			tValves.Add(new ThermostaticValve("X", 4d, 1));
			tValves.Add(new ThermostaticValve("Y", 4d, 0));
		}

		#endregion "Init"

		#region "Base Functions"

		/// <summary>
		/// Returns false on parse errors, load failures, a too-low recovery inlet or calculation
		/// errors; on success unitDS is replaced by DS.
		/// </summary>
		public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
		{
			// Cached path: the same commercial code as last load skips the database work and only
			// recalculates.
			if (oldComCode == unitDS.CommercialCode)
			{
				// The engine is still re-fed the code so key lookups below match the requested
				// unit.
				if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
				if (CalculateToo)
				{
					// On the cached path, messages left on DS after the copy (only non-clearable
					// ones are kept) block the result.
					unitDS.ClearAndCopyDataButKeepingPumps(ref DS);
					if (DS.Messages.Count > 0)
					{
						unitDS.Messages = DS.Messages;
						return false;
					}
				}
			}
			else
			{
				//first we load the DS from the db file
				//the DS comes with cooling pump data only
				DS = unitDS;
				// The cache key is set only after loading has succeeded, so a load that fails below
				// is retried for the same code.
				oldComCode = string.Empty;

				if (!isEngineLinked) { unitConfig.CommercialCode = DS.CommercialCode; }
				// Reading a key is what surfaces a parse error, so the error check comes right
				// after it and leaves oldComCode empty.
				DS.UnitSize = unitConfig.GetKey("size");
				if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) { return false; }

				//FIRST PART - we load data from files and db (what does not need to know if it's cooling or heating)
				DS.ClearData();

				#region power_supply

				// Any power_supply value other than "6", "8" or "9", including a missing one,
				// falls to 460.
				switch (unitConfig.GetKey("power_supply"))
				{
					case "6": // 230V/3/60Hz
						unitVolt = 230;
						nominalVolt = 230;
						break;

					case "8": // 575V/3/60Hz
						unitVolt = 575;
						nominalVolt = 575;
						break;

					case "9": // 208V/3/60Hz
						unitVolt = 208;
						nominalVolt = 208;
						break;

					default: //460V-3-60Hz
						unitVolt = 460;
						nominalVolt = 460;
						break;
				}

				#endregion power_supply

				// power_supply and heat_recovery are each passed twice; BuildDbVersion gets the
				// four keys in the order heat_recovery, power_supply, pump_user, pump_geo. A
				// failed load returns with oldComCode still empty.
				if (!DS.LoadValues(
					unitConfig.GetKey("power_supply"),
					unitConfig.GetKey("pump_geo"),
					unitConfig.GetKey("pump_user"),
					unitConfig.GetKey("heat_recovery"),
					unitConfig.GetKey("heat_recovery"),
					string.Empty,
					unitConfig.GetKey("power_supply"),
					string.Empty,
					BuildDbVersion(new string[] {
						unitConfig.GetKey("heat_recovery"),
						unitConfig.GetKey("power_supply"),
						unitConfig.GetKey("pump_user"),
						unitConfig.GetKey("pump_geo")
					}),
					string.Empty,
					false
					)) { return false; }

				// Picks the frame drawing: "WaterFrames_Small.jpg" when the technical space is
				// empty, "WaterFrames_Small_SP.jpg" otherwise.
				DS.GeneralData.Dimensions.DrawingName = string.Format("WaterFrames_Small{0}.jpg", (DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"));
				// Must follow LoadValues and the voltage switch, since it adds pump currents and
				// weights to the loaded figures and looks pumps up by unitVolt.
				loadPlumbingData();
				// The cache key is stored last, after all loading steps succeeded.
				EERs = LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, "0", "0");
				oldComCode = unitDS.CommercialCode;
			}

			if (CalculateToo)
			{
				//if we are checking, we have to check recovery operating field
				if (unitConfig.IsValue("heat_recovery", "D"))
				{
					// Partial recovery with application Y or Z: an inlet of 34 °C stops here with
					// a message on unitDS before any calculation, while 35 or above only attaches
					// a note to the recovery results.
					if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
					{
						if (DS.Results.Recovery.InnerExchanger.InletTemperature < 35d)
						{
							unitDS.Messages.Add(new CalculationMessage { where = eCalcWhere.Recovery, message = eCalcMessages.TooLowInletTemp_Recovery });
							return false;
						}
						else
						{
							DS.Results.Recovery.Messages.Add(new Tuple<ResourceManagers, string>(ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
						}
					}
				}

				// Runs only when CalculateToo is set; otherwise DS keeps its loaded data with no
				// results recalculated.
				calcWorkingModes();
			}

			#region add exchanger content to weights

			// Working weight is empty weight plus both exchanger contents truncated to int, e.g.
			// 500 + 40.7 + 30.2 gives 570; any zero among the three leaves Weight_working
			// untouched.
			if (DS.GeneralData.Weight_empty > 0 && DS.GeneralData.OuterExchanger.Content > 0 && DS.GeneralData.InnerExchanger.Content > 0)
			{
				DS.GeneralData.Weight_working = DS.GeneralData.Weight_empty + (int)DS.GeneralData.OuterExchanger.Content + (int)DS.GeneralData.InnerExchanger.Content;
				// With a recovery option fitted its content is added too, e.g. 570 + 12 gives 582,
				// while a zero recovery content forces 0.
				if (!unitConfig.IsValue("heat_recovery", "°"))
				{
					if (DS.GeneralData.RecoveryExchanger.Content == 0)
					{ DS.GeneralData.Weight_working = 0; } //this means that unit weight is not available
					else
					{ DS.GeneralData.Weight_working += (int)DS.GeneralData.RecoveryExchanger.Content; }
				}
			}

			#endregion add exchanger content to weights

			#region additional cooling figures

			//IPLV is already one in the db, but we don't know if there are pumps inside the unit, so we recalculate it
			if (EERs[0] != 0 && unitConfig.IsValue("pump_user", "°") && unitConfig.IsValue("pump_geo", "°"))
			{ unitDS.GeneralData.Cooling.IPLV = EERs[0]; }

			#endregion additional cooling figures

			// The caller receives the working structure; success means no error-level messages,
			// warnings do not fail the call.
			unitDS = DS;
			return !DS.Messages.HasErrors();
		}

		/// <summary>
		/// Returns the model key with an empty option key; the pair is empty when the class is not
		/// initialised or, for a private engine, the code fails to parse.
		/// </summary>
		public override Tuple<string, string>
			PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
		{
			if (unitCode == null || unitConfig == null)
			{ return Tuple.Create<string, string>(string.Empty, string.Empty); }

			if (!isEngineLinked)
			{
				unitConfig.CommercialCode = commercialCode;
				if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
				{ return Tuple.Create<string, string>(string.Empty, string.Empty); }
			}

			string model = unitConfig.GetKey("model");
			string option_key = string.Empty;
			return Tuple.Create<string, string>(model, option_key);
		}

		/// <summary>
		/// Needs at least two controls: index 0 is the cooling user outlet, index 1 the recovery
		/// outlet; a shorter list throws ArgumentOutOfRangeException.
		/// </summary>
		public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
			//modifies slicers value (if needed) and produces outlet ranges without any check against an actual DS
			//it doesn't matter if it's cooling or heating because this method is always called from PrepareTemplate
			//so it covers all possible cases
		{
			if (!isEngineLinked) { unitConfig.CommercialCode = commercial_code; }

			UpdateCoolUsrTwout(ctrls[0]);
			UpdateRecoveryTwout(ctrls[1]);
		}

		/// <summary>
		/// Local envelopes are built only when the engine's code equals the requested one, using
		/// parameters[0] as outlet temperature, so at least one parameter is needed on that path;
		/// other codes go to the base class.
		/// </summary>
		public override List<Envelope>
			GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
		{
			if (!isEngineLinked) { unitConfig.CommercialCode = commercialCode; }

			if (unitConfig.CommercialCode == commercialCode)
			{ return loadEnvelopes(mode, parameters[0]); }
			else
			{ return base.GetEnvelopes(commercialCode, mode); }
		}

		/// <summary>
		/// Lists, for each size in the capacity window, the first application option whose
		/// configuration is valid and whose envelopes contain the reference temperatures.
		/// </summary>
		public override List<Tuple<string, string>>
			GetAvailableUnits(List<string> searchedKeys, sWWchiller referenceDS)
		{
			List<Tuple<string, string>> available_units = new List<Tuple<string, string>>();

			// Both the "water_chiller" key and the "version-lownoise-standard" key must be
			// searched for, otherwise the list is empty.
			if (!searchedKeys.Contains("water_chiller")) { return available_units; }
			DataTable sizes;
			List<string> pump_keys = new List<string>();
			Tuple<int, int> cooling_Q = new Tuple<int, int>(0, 0);
			Tuple<int, int> heating_Q = new Tuple<int, int>(0, 0);

			if (searchedKeys.Contains("version-lownoise-standard")) { pump_keys.Add("L"); }
			if (pump_keys.Count == 0) { return available_units; }

			#region capacity ranges

			// A window stays (0, 0) when no capacity is asked for that mode; otherwise it spans
			// the asked capacity minus and plus its tolerance percentage.
			if (referenceDS.Results.Cooling.Capacity_Asked > 0)
			{ cooling_Q = new Tuple<int, int>(
				referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
				referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)); }
			if (referenceDS.Results.Heating.Capacity_Asked > 0)
			{ heating_Q = new Tuple<int, int>(
				referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100),
				referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)); }

			#endregion capacity ranges

			sizes = FindUnitRange(unitCode, null, cooling_Q, heating_Q, null);

			// No matching sizes, or a null table, yields an empty list.
			if (sizes == null || sizes.Rows.Count == 0) { return available_units; }

			List<string> temp_config = unitConfig.GetChosenOptions();
			List<Envelope> envs;
			bool addedUnit = false;

			foreach (DataRow r in sizes.Rows)
			{
				// Slot 0 of the option list receives each candidate size in turn.
				temp_config[0] = r["Size"].ToString();
				addedUnit = false;

				// addedUnit makes the remaining application options skip once one has matched, so
				// each size appears at most once.
				foreach (string vKey in unitConfig.GetKeyOptionList("application"))
				{
					if (!addedUnit)
					{
						temp_config[unitConfig.GetKeyIndex("application")] = vKey;

						if (unitConfig.CheckConfiguration(temp_config))
						{
							List<Envelope> coolingEnvs = loadEnvelopes(
								temp_config[unitConfig.GetKeyIndex("size")],
								string.Empty,
								temp_config[unitConfig.GetKeyIndex("application")],
								eCalcWhere.Cooling,
								referenceDS.Results.Cooling.InnerExchanger.OutletTemperature);

							envs = loadEnvelopes(
								temp_config[unitConfig.GetKeyIndex("size")],
								string.Empty,
								temp_config[unitConfig.GetKeyIndex("application")],
								eCalcWhere.Heating,
								referenceDS.Results.Heating.InnerExchanger.OutletTemperature);

							// Cooling envelopes are tested on the X axis with the cooling user
							// outlet, heating envelopes on the Y axis with the heating geo outlet;
							// both must pass.
							if (coolingEnvs.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.InnerExchanger.OutletTemperature) &&
								envs.IsInRangeOfYaxis((float)referenceDS.Results.Heating.OuterExchanger.OutletTemperature))
							{
								// The second item is the unit name followed by all chosen option
								// values joined with no separator.
								available_units.Add(new Tuple<string, string>(
									unitConfig.UnitCode, unitConfig.UnitName + string.Join("", temp_config.ToArray())));
								addedUnit = true;
							}
						}
					}
				}
			}

			return available_units;
		}

		/// <summary>
		/// Compares frame dimension C with maxLength scaled by 1000 for metric sessions and by
		/// 304.8 otherwise; a C of zero means no dimension and never counts as too long.
		/// </summary>
		public override bool IsTooLong(int maxLength)
		{
			int unitDimC = DS.GeneralData.Dimensions.C;

			if (unitDimC == 0) { return false; }
			if (MySession.Current.AppSystem.IsMetricLength())
			{ return unitDimC > maxLength * 1000; }
			else
			{ return unitDimC > maxLength * 304.8; }
		}

		/// <summary>
		/// Null when no data or engine is loaded; pump names are passed only for sides whose pump
		/// option is not "°", and the fixed zeros fill slots this unit does not use.
		/// </summary>
		public override Document.Paragraph[] TechnicalDocument(string language = null)
		{
			if (DS == null || unitConfig == null)
			{ return null; }

			return GetTechnicalDocument(
				language, unitConfig, "model", false,
				DS.Results.Cooling.Capacity,
				DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature,
				DS.Results.Cooling.InnerExchanger.InletTemperature, DS.Results.Cooling.InnerExchanger.OutletTemperature,
				DS.Results.Heating.Capacity,
				DS.Results.Heating.InnerExchanger.InletTemperature, DS.Results.Heating.InnerExchanger.OutletTemperature,
				DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
				DS.GeneralData.CoolingCircuit.CircuitNumber,
				DS.GeneralData.CoolingCircuit.CompressorNumber,
				DS.GeneralData.OuterExchanger.Connections(), DS.GeneralData.InnerExchanger.Connections(),
				unitConfig.IsValue("pump_geo", "°") ? null : "pump_geo",
				DS.Results.Cooling.OuterPumps.Count,
				DS.GeneralData.OuterExchanger.HydroKit.ExpansionNumber,
				DS.GeneralData.OuterExchanger.HydroKit.ExpansionCapacity,
				0, 0,
				unitConfig.IsValue("pump_user", "°") ? null : "pump_user",
				DS.Results.Cooling.InnerPumps.Count,
				DS.GeneralData.InnerExchanger.HydroKit.ExpansionNumber,
				DS.GeneralData.InnerExchanger.HydroKit.ExpansionCapacity,
				0, 0,
				mSystem_converter
				);
		}

		/// <summary>
		/// warningOnly returns alerts; otherwise it returns the part-load EER table, and an empty
		/// list when no data is loaded.
		/// </summary>
		public override List<Document.baseElement> GetNotes(bool warningOnly, string language = null)
		{
			List<Document.baseElement> noteList = new List<Document.baseElement>();
			if (DS == null) { return noteList; }

			if (warningOnly)
			{
				#region recovery

				// Same condition as the recovery inlet check in GetUnitData, so the
				// operating-field alert accompanies every partial recovery with application Y or
				// Z.
				if (unitConfig.IsValue("heat_recovery", "D"))
				{
					if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
					{ noteList.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_checkOperatingField", language))); }
				}

				#endregion recovery

				if (showValveChange)
				{ noteList.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_valveX", language))); }
			}
			else
			{
				// The table needs all four step EERs non-zero and no pump option on either side,
				// matching the IPLV rule in GetUnitData.
				if (EERs[1] != 0 && EERs[2] != 0 && EERs[3] != 0 && EERs[4] != 0 && unitConfig.IsValue("pump_user", "°") && unitConfig.IsValue("pump_geo", "°"))
				{
					FloatingDot fd = new FloatingDot();
					fd.SetConversions(mSystem_converter);
					fd.SetLocalization(language);
					fd.ParseCertifications(DS.Certifications);

					TableRow row;

					Table aTbl = new Table(GetLocalizedString(ResourceManagers.Selection, "PartLoad_TitleIPLV", language));
					aTbl.Margin = new Padding(0, 0, 0, 25);
					aTbl.BorderedRows = true;
					aTbl.ShowHeaderText = true;
					aTbl.Columns.Add(new TableTextColumn("step", 25, StringAlignment.Center));
					aTbl.Columns.Add(new TableTextColumn("water", 25, StringAlignment.Center));
					aTbl.Columns.Add(new TableTextColumn("weight", 25, StringAlignment.Center));
					aTbl.Columns.Add(new TableTextColumn("eer", 25, StringAlignment.Center));

					aTbl.Columns[0].HeaderText = GetLocalizedString(ResourceManagers.Selection, "PartLoad_LoadSteps", language);
					aTbl.Columns[0].HeaderUnit = GetLocalizedString(ResourceManagers.Selection, "MSU_Percentage", language);
					// Converting 1.0 serves only to set fd.Symbol for the column header unit; the
					// same is done for the EER column below.
					fd.Convert(1.0, FloatingDot.Units.WaterTemperature);
					aTbl.Columns[1].HeaderText = GetLocalizedString(ResourceManagers.Selection, "tempWaterIn", language);
					aTbl.Columns[1].HeaderUnit = fd.Symbol;
					aTbl.Columns[2].HeaderText = GetLocalizedString(ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
					aTbl.Columns[2].HeaderUnit = GetLocalizedString(ResourceManagers.Selection, "MSU_Percentage", language);
					fd.Convert(1.0, FloatingDot.Units.CoolingCOP_chiller);
					aTbl.Columns[3].HeaderText = GetLocalizedString(ResourceManagers.Selection, "EER", language);
					aTbl.Columns[3].HeaderUnit = fd.Symbol;

					// Four fixed rows for load steps 100, 75, 50 and 25 percent with weights 1,
					// 42, 45 and 12; each water temperature is converted to the session's units.
					row = aTbl.NewRow();
					row[0].Cell.Add("100");
					fd.Convert(29.444, FloatingDot.Units.WaterTemperature);
					row[1].Cell.Add(fd.ToString());
					row[2].Cell.Add("1");
					fd.Convert(EERs[1], FloatingDot.Units.CoolingCOP_chiller);
					row[3].Cell.Add(fd.ToString());
					aTbl.Rows.Add(row);

					row = aTbl.NewRow();
					row[0].Cell.Add("75");
					fd.Convert(23.888, FloatingDot.Units.WaterTemperature);
					row[1].Cell.Add(fd.ToString());
					row[2].Cell.Add("42");
					fd.Convert(EERs[2], FloatingDot.Units.CoolingCOP_chiller);
					row[3].Cell.Add(fd.ToString());
					aTbl.Rows.Add(row);

					row = aTbl.NewRow();
					row[0].Cell.Add("50");
					fd.Convert(18.333, FloatingDot.Units.WaterTemperature);
					row[1].Cell.Add(fd.ToString());
					row[2].Cell.Add("45");
					fd.Convert(EERs[3], FloatingDot.Units.CoolingCOP_chiller);
					row[3].Cell.Add(fd.ToString());
					aTbl.Rows.Add(row);

					// The 25 percent step uses the same inlet temperature as the 50 percent step.
					row = aTbl.NewRow();
					row[0].Cell.Add("25");
					fd.Convert(18.333, FloatingDot.Units.WaterTemperature);
					row[1].Cell.Add(fd.ToString());
					row[2].Cell.Add("12");
					fd.Convert(EERs[4], FloatingDot.Units.CoolingCOP_chiller);
					row[3].Cell.Add(fd.ToString());
					aTbl.Rows.Add(row);

					noteList.Add(aTbl);
				}
			}

			return noteList;
		}

		#endregion "Base Functions"

		#region "Slicers"

		/// <summary>
		/// Narrows the cooling user outlet range by valve and resets an out-of-range value to the
		/// default rather than clamping it.
		/// </summary>
		void UpdateCoolUsrTwout(control_item tbox)
		{
			#region min max def

			double minConst = COOLING_USR_WATER_OUT_MIN;
			double maxConst = COOLING_USR_WATER_OUT_MAX;
			double defConst = COOLING_USR_WATER_OUT;

			#endregion min max def

			// Rounding to five decimals keeps floating noise from pushing a value on the boundary
			// out of range.
			double toCheck = Math.Round(tbox.value, 5);

			// Application "°" or total recovery "T" raises the minimum to the "°" valve's first
			// slicer; application "Y" lowers the maximum to the "Y" valve's.
			if (unitConfig.IsValue("application", "°") || unitConfig.IsValue("heat_recovery", "T"))
			{ minConst = tValves.Find("°").Slicers[0]; }
			else if (unitConfig.IsValue("application", "Y"))
			{ maxConst = tValves.Find(unitConfig.GetKey("application")).Slicers[0]; }

			// E.g. a value of 20 against a maximum of 18 becomes 6.67, the default, not 18.
			if (toCheck < minConst | toCheck > maxConst)
			{ tbox.value = defConst; }

			tbox.minimum_value = minConst;
			tbox.maximum_value = maxConst;
		}

		/// <summary>
		/// Recovery outlet defaults to 40 to 60; total recovery caps it at 55, so a value of 58
		/// resets to 45.
		/// </summary>
		void UpdateRecoveryTwout(control_item tbox)
		{
			#region min max def

			double minConst = RECOVERY_WATER_OUT_MIN;
			double maxConst = RECOVERY_WATER_OUT_MAX;
			double defConst = RECOVERY_WATER_OUT;

			#endregion min max def

			double toCheck = Math.Round(tbox.value, 5);

			if (unitConfig.IsValue("heat_recovery", "T"))
			{ maxConst = 55; } // this is a fixed value for total recovery, as it is for cooling

			if (toCheck < minConst | toCheck > maxConst)
			{ tbox.value = defConst; }

			tbox.minimum_value = minConst;
			tbox.maximum_value = maxConst;
		}

		#endregion "Slicers"

		#region "Calc Functions"

		/// <summary>
		/// Builds cooling, heating and recovery inputs, runs WaterToWater on DS, then adds
		/// part-load figures unless the mode is Extended.
		/// </summary>
		void calcWorkingModes()
		{
			WaterToWater unitObj;
			WaterToWater.UnitInfo coolingInfo = new WaterToWater.UnitInfo();
			WaterToWater.UnitInfo heatingInfo = new WaterToWater.UnitInfo();

			WaterToWater.UnitInfo recoveryInfo = new WaterToWater.UnitInfo();

			//no need to clean DS's messages, they are cleaned on GetUnitData()
			showValveChange = false;

			#region parameters setting

			// Cooling geo and user settings come from the defaults set in Setup and the exchanger
			// data loaded into DS.
			coolingInfo.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
			coolingInfo.outer_exchanger.DT = COOLING_GEO_WATER_DT;
			coolingInfo.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
			coolingInfo.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
			coolingInfo.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
			coolingInfo.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
			coolingInfo.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

			coolingInfo.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
			coolingInfo.inner_exchanger.DT = COOLING_USR_WATER_DT;
			coolingInfo.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
			coolingInfo.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
			coolingInfo.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
			coolingInfo.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
			coolingInfo.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

			#endregion parameters setting

			#region cooling

			coolingInfo.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
			coolingInfo.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
			coolingInfo.Capacity = DS.GeneralData.Cooling.Capacity;
			coolingInfo.Power = DS.GeneralData.Cooling.Power;
			coolingInfo.Current = DS.GeneralData.Cooling.Current;
			// Envelopes use the requested cooling user outlet, so they can set showValveChange.
			coolingInfo.envelopes = loadEnvelopes(eCalcWhere.Cooling, DS.Results.Cooling.InnerExchanger.OutletTemperature);

			#endregion cooling

			#region heating

			if (DS.Results.Heating.ToDo)
			{
				// Heating starts from a deep copy of the cooling inputs, so it shares the
				// exchanger settings without changing them; when heating is not requested
				// heatingInfo stays a blank UnitInfo.
				heatingInfo = coolingInfo.DeepCopy();
				heatingInfo.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
				heatingInfo.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);
				heatingInfo.envelopes = loadEnvelopes(eCalcWhere.Heating, DS.Results.Heating.InnerExchanger.OutletTemperature);
			}

			#endregion heating

			#region recovery

			if (DS.Results.Recovery.ToDo)
			{
				// Partial recovery gets its own capacity polynomial and a power of -1; total
				// recovery uses its own polynomial and leaves power unset.
				if (unitConfig.IsValue("heat_recovery", "D")) // Partial Recovery 
				{
					recoveryInfo.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
					recoveryInfo.Power = -1;
				}
				else // Total Recovery
				{
					recoveryInfo.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);
				}
				recoveryInfo.Capacity = DS.GeneralData.Recovery.Capacity;
				recoveryInfo.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
				recoveryInfo.inner_exchanger.DT = RECOVERY_WATER_DT;
				recoveryInfo.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
				recoveryInfo.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
				recoveryInfo.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
				recoveryInfo.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
				recoveryInfo.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
			}

			#endregion recovery

			#region common stuff

			// The two null slots are inputs this unit does not provide.
			unitObj = new WaterToWater(
				coolingInfo,
				null,
				heatingInfo,
				recoveryInfo,
				null,
				nominalVolt,
				unitVolt,
				DS.CalculationRule);

			unitObj.IsWaterReversible = true;
			unitObj.SkipStatusOnErrors = SkipStatusOnErrors;
			unitObj.Run(DS);
			// Calculator messages are appended to those already on DS, such as a pump mismatch
			// from loading.
			DS.Messages.AddRange(unitObj.Messages);

			// Extended mode stops after the main run, leaving part-load data unchanged.
			if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.Extended) { return; }

			Tuple<string, string> search_keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
			if (DS.Results.Cooling.PartLoadData.Count > 0)
			{
				// The first part-load entry is overwritten with the nominal values before the AHRI
				// calculation; pump lists are deep-copied so it cannot alter DS's pumps.
				DS.Results.Cooling.PartLoadData[0].Capacity = DS.GeneralData.Cooling.Capacity;
				DS.Results.Cooling.PartLoadData[0].Power = DS.GeneralData.Cooling.Power;
				part_load.Calculate4AHRI(
					unitCode,
					unitConfig.GetKey("size"), search_keys.Item1, search_keys.Item2,
					DS.Results.Cooling.PartLoadData,
					DS.GeneralData.OuterExchanger.Kcoefficient,
					DS.GeneralData.InnerExchanger.Kcoefficient,
					DS.GeneralData.CoolingCircuit.ThermalDispersion,
					DS.Results.Cooling.OuterPumps.DeepCopy(),
					DS.Results.Cooling.InnerPumps.DeepCopy(),
					unitObj.IsWaterReversible,
					partLoad.OperatingMode.Cooling);
			}

			// Heating part-load repeats the steps with the heating pump lists and the Heating
			// mode.
			if (DS.Results.Heating.PartLoadData.Count > 0)
			{
				DS.Results.Heating.PartLoadData[0].Capacity = DS.GeneralData.Cooling.Capacity;
				DS.Results.Heating.PartLoadData[0].Power = DS.GeneralData.Cooling.Power;
				part_load.Calculate4AHRI(
					unitCode,
					unitConfig.GetKey("size"), search_keys.Item1, search_keys.Item2,
					DS.Results.Heating.PartLoadData,
					DS.GeneralData.OuterExchanger.Kcoefficient,
					DS.GeneralData.InnerExchanger.Kcoefficient,
					DS.GeneralData.CoolingCircuit.ThermalDispersion,
					DS.Results.Heating.OuterPumps.DeepCopy(),
					DS.Results.Heating.InnerPumps.DeepCopy(),
					unitObj.IsWaterReversible,
					partLoad.OperatingMode.Heating);
			}

			#endregion common stuff
		}

		/// <summary>
		/// Works out the outer-water outlet temperature that indexes the polynomial, then loads the
		/// coefficients for the size and model key.
		/// </summary>
		double[] loadPolyData(ePolyType unitType)
		{
			double twout;
			Tuple<string, string> search_keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

			switch (unitType)
			{
				case ePolyType.CoolingCapacity:
				case ePolyType.CoolingAbsorbed:
				case ePolyType.PartialRecoveryCapacity:
				case ePolyType.TotalRecoveryCapacity:
					twout = WaterToWater.CalculatePolynomialOutletWater(
						DS.Results.Cooling.OuterExchanger.InletTemperature,
						DS.Results.Cooling.OuterExchanger.OutletTemperature,
						COOLING_GEO_WATER_DT, DS.Results.Cooling.OuterExchanger.ThermalStep,
						OperatingMode.Cooling);
					break;

				// Heating types are remapped to the cooling polynomial types and evaluated at the
				// heating-side temperature, so one table serves both modes.
				case ePolyType.HeatingCapacity:
					unitType = ePolyType.CoolingCapacity;
					twout = WaterToWater.CalculatePolynomialOutletWater(
						DS.Results.Heating.OuterExchanger.InletTemperature,
						DS.Results.Heating.OuterExchanger.OutletTemperature,
						HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep,
						OperatingMode.Heating);
					break;

				case ePolyType.HeatingAbsorbed:
					unitType = ePolyType.CoolingAbsorbed;
					twout = WaterToWater.CalculatePolynomialOutletWater(
						DS.Results.Heating.OuterExchanger.InletTemperature,
						DS.Results.Heating.OuterExchanger.OutletTemperature,
						HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep,
						OperatingMode.Heating);
					break;

				// Any other type gets NaN as its outlet temperature.
				default: // should not reach
					twout = double.NaN;
					break;
			}

			return LoadPolynomial(
				unitCode,
				unitConfig.GetKey("size"),
				search_keys.Item1,
				search_keys.Item2,
				unitType,
				0, twout,
				0);
		}

		/// <summary>
		/// Loads user and geo pumps and adds their current and weight to the unit figures; with no
		/// pump options at all it returns before any of this.
		/// </summary>
		void loadPlumbingData()
		{
			//this does not need to be checked
			if (unitConfig.IsValue("pump_user", "°") && unitConfig.IsValue("pump_geo", "°")) { return; }

			DS.Results.Cooling.InnerPumps = LoadPumpList(unitCode,
				unitConfig.GetKey("size"),
				unitConfig.GetKey("model"),
				null,
				unitConfig.GetKey("pump_user"),
				unitVolt);
			DS.Results.Cooling.OuterPumps = LoadPumpList(unitCode,
				unitConfig.GetKey("size"),
				unitConfig.GetKey("model"),
				null,
				unitConfig.GetKey("pump_geo"),
				unitVolt);

			#region message pump data for heating

			// Heating reuses deep copies of the cooling pump lists, so later changes to one mode
			// do not affect the other.
			DS.Results.Heating.InnerPumps = DS.Results.Cooling.InnerPumps.DeepCopy();
			DS.Results.Heating.OuterPumps = DS.Results.Cooling.OuterPumps.DeepCopy();

			#endregion message pump data for heating

			#region pumps addition to electrics and weights

			foreach (pumpData p in DS.Results.Cooling.InnerPumps)
			{
				// Only figures already above zero grow, e.g. FLA 50 with a 3.2 pump becomes 53.2,
				// while a zero, meaning not available, stays zero.
				if (DS.GeneralData.Electrics.FLA > 0) { DS.GeneralData.Electrics.FLA += p.MaximumInputCurrent; }
				if (DS.GeneralData.Electrics.LRA > 0) { DS.GeneralData.Electrics.LRA += p.MaximumInputCurrent; }
				if (DS.GeneralData.Electrics.MCA > 0) { DS.GeneralData.Electrics.MCA += p.MaximumInputCurrent; }
				if (DS.GeneralData.Electrics.MOP > 0) { DS.GeneralData.Electrics.MOP += p.MaximumInputCurrent; }
				if (DS.GeneralData.Weight_empty > 0)
				{
					DS.GeneralData.Weight_empty += (int)p.Weight;
					if (unitConfig.IsValue("pump_user", "N") | unitConfig.IsValue("pump_user", "P")) //tank must be included
					{ DS.GeneralData.Weight_empty += (int)p.Weight; }
				}
			}

			foreach (pumpData p in DS.Results.Cooling.OuterPumps)
			{
				if (DS.GeneralData.Electrics.FLA > 0) { DS.GeneralData.Electrics.FLA += p.MaximumInputCurrent; }
				if (DS.GeneralData.Electrics.LRA > 0) { DS.GeneralData.Electrics.LRA += p.MaximumInputCurrent; }
				if (DS.GeneralData.Electrics.MCA > 0) { DS.GeneralData.Electrics.MCA += p.MaximumInputCurrent; }
				if (DS.GeneralData.Electrics.MOP > 0) { DS.GeneralData.Electrics.MOP += p.MaximumInputCurrent; }
				if (DS.GeneralData.Weight_empty > 0)
				{
					DS.GeneralData.Weight_empty += (int)p.Weight;
					if (unitConfig.IsValue("pump_geo", "V") | unitConfig.IsValue("pump_geo", "Z")) //tank must be included
					{ DS.GeneralData.Weight_empty += (int)p.Weight; }
				}
			}

			// The message is not clearable, so it survives the copy on the cached path of
			// GetUnitData and keeps blocking results for this code.
			if (!DS.Results.hasPumps())
			{ DS.Messages.Add(new CalculationMessage { message = eCalcMessages.PumpMissedMatch, Clearable = false }); }

			#endregion pumps addition to electrics and weights
		}

		/// <summary>
		/// Shortcut using the engine's current size and application with an empty version.
		/// </summary>
		List<Envelope> loadEnvelopes(eCalcWhere operationMode, double outletTemperature)
		{ return loadEnvelopes(unitConfig.GetKey("size"), string.Empty, unitConfig.GetKey("application"), operationMode, outletTemperature); }

		/// <summary>
		/// Loads envelopes for the size and mode, then shapes them by the valve matching the
		/// application; with no matching valve they are returned as loaded.
		/// </summary>
		List<Envelope> loadEnvelopes(string unitSize, string unitVersion, string unitApplication, eCalcWhere operationMode, double outletTemperature)
		{
			List<Envelope> envs = LoadEnvelopes(unitCode, unitSize, unitVersion, eCalcWhere.Cooling, operationMode);

			ThermostaticValve valveToUse = tValves.Find(unitApplication);

			// Valve X below its first slicer marks every envelope dashed and unfilled and raises
			// showValveChange, which only happens when at least one envelope exists; at or above
			// it, envelopes are split like any other valve.
			if (valveToUse != null && valveToUse.Name == "X")
			{
				if (outletTemperature < valveToUse.Slicers[0])
				{
					foreach (Envelope e in envs)
					{
						e.BorderDashStyle = DashStyleType.Dash;
						e.Fill = false;
						showValveChange = true;
					}
				}
				else
				{
					foreach (Envelope e in envs)
					{ e.SplitFromXvalue(valveToUse.Slicers, valveToUse.EnvelopeIndex); }
				}
			}
			else if (valveToUse != null)
			{
				foreach (Envelope e in envs)
				{ e.SplitFromXvalue(valveToUse.Slicers, valveToUse.EnvelopeIndex); }
			}

			return envs;
		}

		#endregion "Calc Functions"
	}
}
