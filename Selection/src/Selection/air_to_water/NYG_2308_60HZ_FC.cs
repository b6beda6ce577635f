/*
 * Sizes and calculates one family of air-cooled chillers with free cooling from a commercial code
 * parsed by a configuration engine. Init creates or adopts the engine, and Setup fixes the
 * temperature limits and defaults. GetUnitData loads catalogue data into ke whenever the code
 * changes, then derives the voltage, drawing and pumps, and runs calcWorkingModes for cooling,
 * free cooling, optional recovery, part load and energy analysis. The limits from Setup feed the
 * option boxes, the synthetic free-cooling envelope and the calculation conditions alike.
 * TechnicalDocument and GetNotes read ke, so they return content only after GetUnitData has run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.AirToWater;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static PageDocument.Document;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;

namespace Selection.air_to_water
{
	/// <summary>
	/// Every assignment of the commercial code into the engine is guarded by isEngineLinked, so
	/// this class never re-codes an engine handed to Init(ConfigEngine).
	/// </summary>
	internal class NYG_2308_60HZ_FC : _Base
	{
		/// <summary>
		/// Commercial code whose data currently sits in ke. It is empty when nothing is loaded, and
		/// it is reset to empty on every parse or load failure so the next call reloads instead of
		/// reusing bad data.
		/// </summary>
		private string oldComCode = string.Empty;
		/// <summary>
		/// Set together from the power_supply key in GetUnitData and passed to AirToWater and the
		/// pump loader; on cached calls both keep the values of the last loaded code.
		/// </summary>
		private int unitVolt;
		private int nominalVolt;
		private Generic.eSelectionType selType;
		/// <summary>
		/// Extra pumps counted by TechnicalDocument; loadPlumbingData resets it to 0 and sets it to
		/// the loaded pump count when the plumbing key contains '2' or '4'.
		/// </summary>
		private int standby_pumps = 0;

		public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
		{
			this.unitCode = unit_code;
			selType = sel_type;
			this.unitConfig = new ConfigEngine(unit_code);
			// BindToMatches is true only in Checking mode; Init(ConfigEngine) inverts this same
			// mapping to recover selType from an adopted engine.
			this.unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
			this.unitConfig.CommercialCode = commercial_code;
			this.isEngineLinked = false;
			Setup();
		}

		public override void Init(ConfigEngine engine)
		{
			this.unitCode = engine.UnitCode;
			selType = (engine.BindToMatches == true) ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selection;
			this.unitConfig = engine;
			isEngineLinked = true;
			Setup();
		}

		private void Setup()
		{
			this.part_load = new partLoad();
			COOLING_AIR_MIN = -10d;
			COOLING_AIR_MAX = 46.11112d;
			COOLING_AIR = 35d;
			COOLING_WATER_OUT_MIN = -10d;
			COOLING_WATER_OUT_MAX = 18d;
			COOLING_WATER_OUT = 6.67d;
			COOLING_WATER_DT_MIN = 3d;
			COOLING_WATER_DT_MAX = 10d;
			COOLING_WATER_DT = 5.56d;
			// Derived values must follow the base values they read: free-cooling inlet 6.67 + 5.56
			// = 12.23, inlet range -10 + 3 = -7 up to 18 + 10 = 28, and the maximum free-cooling
			// air temperature 28 - 2 = 26.
			FREECOOLING_WATER_IN = COOLING_WATER_OUT + COOLING_WATER_DT;
			FREECOOLING_WATER_IN_MIN = COOLING_WATER_OUT_MIN + COOLING_WATER_DT_MIN;
			FREECOOLING_WATER_IN_MAX = COOLING_WATER_OUT_MAX + COOLING_WATER_DT_MAX;
			FREECOOLING_AIR_MIN = -20d;
			FREECOOLING_AIR_MAX = FREECOOLING_WATER_IN_MAX - 2d;
			FREECOOLING_AIR = 2d;
			RECOVERY_WATER_OUT_MIN = 40d;
			RECOVERY_WATER_OUT_MAX = 65d;
			RECOVERY_WATER_OUT = 45d;
			RECOVERY_WATER_DT_MIN = 3d;
			RECOVERY_WATER_DT_MAX = 15d;
			RECOVERY_WATER_DT = 5d;
			UnitInfo.Family = Families.AirCondensed;
			UnitInfo.Type = Types.FreeCooling;
			UnitInfo.DisableEN14511 = true;
		}

		public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
		{
			// Same code as the loaded one, so parsing and catalogue loading are skipped. When
			// recalculating, ClearAndCopyDataButKeepingPumps is called on unitDS with ke by
			// reference, and any message left in ke aborts with those messages given to the
			// caller.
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
				// The code is remembered before parsing, so each failure path below has to clear
				// oldComCode again.
				ke = unitDS;
				oldComCode = unitDS.CommercialCode;
				if (!isEngineLinked) unitConfig.CommercialCode = ke.CommercialCode;
				ke.UnitSize = unitConfig.GetKey("size");

				// A parse error returns before ClearData, leaving ke otherwise untouched.
				if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
				{
					oldComCode = string.Empty;
					return false;
				}
				ke.ClearData();
				ke.rateItaly = unitConfig.UnitRateIta;
				ke.rateForeign = unitConfig.UnitRateExp;
				// Voltage example: key "8" gives 575 V for both fields, and any key other than
				// "6", "8" or "9", empty included, gives 460 V.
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

				// LoadValues receives the supply key, two version strings built from fan group,
				// supply and plumbing, and the heat_recovery key twice, the first of them blanked
				// when the key equals "°". A false result clears oldComCode so the same code is
				// retried.
				if (!(ke.LoadValues(unitConfig.GetKey("power_supply"),
						   Generic.BuildDbVersion(unitConfig.GetKey("fan_group"), unitConfig.GetKey("power_supply")),
						   unitConfig.GetKey("plumbing"),
						   unitConfig.IsValue("heat_recovery" , "°") ? "" : unitConfig.GetKey("heat_recovery"),
						   unitConfig.GetKey("heat_recovery"),
						   string.Empty,
						   Generic.BuildDbVersion(unitConfig.GetKey("fan_group"), unitConfig.GetKey("power_supply"), unitConfig.GetKey("plumbing")),
						   string.Empty,
						   unitConfig.GetKey("fan_group"),
						   string.Empty)))
				{ oldComCode = string.Empty; return false; }

				ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
				// The inlet reference is outlet plus DT: 6.67 + 5.56 = 12.23 by default.
				ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
				ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

				ke.GeneralData.FreeCooling.referenceAirTemperatureDB = FREECOOLING_AIR;
				ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = FREECOOLING_AIR_MAX;
				ke.GeneralData.FreeCooling.referenceWaterTemperatureIN = FREECOOLING_WATER_IN;

				// Example: with four air exchangers, plumbing "00" and an empty technical space
				// the name is "VBlock_2B00.jpg"; otherwise a C of 2380, a multiple of 1190, with a
				// non-empty space gives "VBlock_QEi_SP.jpg".
				if (ke.GeneralData.Cooling.AirExchanger.Number == 4)
					ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_2B{0}{1}.jpg", (unitConfig.IsValue("plumbing", "00") ? "00" : "XX"), (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? string.Empty : "_SP"));
				else
					ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg", (ke.GeneralData.Dimensions.C % 1190 == 0 ? "i" : "e"), (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? string.Empty : "_SP"));
				// Pumps are loaded before calcWorkingModes because its part-load step copies
				// ke.Results.Cooling.Pumps.
				loadPlumbingData();
			}

			// Runs on both the cached and the fresh path, so a repeated code with CalculateToo
			// still recalculates.
			if (CalculateToo) calcWorkingModes();

			unitDS = ke;
			// ke is handed back even when errors exist; the result depends only on HasErrors of
			// its messages.
			return ke.Messages.HasErrors() == false;
		}

		public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
		{
			if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;
			// ctrls needs at least two items in fixed order: index 0 the air temperature box,
			// index 1 the water outlet box.
			UpdateCoolTBS(ctrls[0]);
			UpdateCoolTWout(ctrls[1]);
		}

		public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
		{
			// Returns two empty keys before Init or on a parse error. For an unlinked engine it
			// also recodes the engine as a side effect, and the record key is always empty.
			if (this.unitCode == null || this.unitConfig == null) return new Tuple<string, string>(string.Empty, string.Empty);
			if (!isEngineLinked)
			{
				this.unitConfig.CommercialCode = commercialCode;
				if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return new Tuple<string, string>(string.Empty, string.Empty);
			}
			string tableKey = this.unitConfig.GetKey("model");
			string recordKey = string.Empty;
			return new Tuple<string, string>(tableKey, recordKey);
		}

		public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
		{
			if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;
			// A linked engine keeps its own code, so when that differs from commercialCode the
			// base implementation answers instead.
			return (unitConfig.CommercialCode == commercialCode) ? loadEnvelopes(mode) : base.GetEnvelopes(commercialCode, mode);
		}

		public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
		{
			var ret = new List<Tuple<string, string>>();
			DataTable rng;
			Tuple<int, int> cooling_asked_range = new Tuple<int, int>(0, 0);
			Tuple<int, int> freecooling_asked_range = new Tuple<int, int>(0, 0);

			// Without the air_freecooling key in the search, no unit is offered.
			if (!searchedKeys.Contains("air_freecooling")) return ret;

			// Example: asked 100 with tolerance 5 gives the range (95, 105), truncated to int; a
			// non-positive request leaves (0, 0).
			if (referenceDS.Results.Cooling.Capacity_Asked > 0)
				cooling_asked_range = new Tuple<int, int>(
					(int)(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100d)),
					(int)(referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100d))
					);

			if (referenceDS.Results.FreeCooling.Capacity_Asked > 0)
				freecooling_asked_range = new Tuple<int, int>(
					(int)(referenceDS.Results.FreeCooling.Capacity_Asked * (1 - referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100d)),
					(int)(referenceDS.Results.FreeCooling.Capacity_Asked * (1 + referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100d))
					);

			rng = Generic.FindUnitRange(unitCode, null, cooling_asked_range, null, freecooling_asked_range);
			if (rng == null || rng.Rows.Count == 0) return ret;
			List<string> searchable = unitConfig.GetChosenOptions();
			foreach (DataRow rw in rng.Rows)
			{
				// Each candidate row's Size overwrites element 0 of the chosen options, and
				// combinations rejected by CheckConfiguration are skipped.
				searchable[0] = rw["Size"].ToString();
				if (!unitConfig.CheckConfiguration(searchable)) continue;
				// A size is kept only if the requested cooling outlet temperature lies on the X
				// axis of its cooling envelopes. The entry pairs the unit code with the unit name
				// followed by all option values joined.
				if (loadEnvelopes(
							searchable [unitConfig.GetKeyIndex("size")],
							Generic.BuildDbVersion(searchable[unitConfig.GetKeyIndex("application")], searchable[unitConfig.GetKeyIndex("fan_group")]),
							Generic.eCalcWhere.Cooling).
						IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
					ret.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join <string>(string.Empty, searchable.ToArray())));
			}
			return ret;
		}

		public override bool hasFanSpeedControl() { return true; }

		public override Paragraph[] TechnicalDocument(string language = null)
		{
			if (ke == null || unitConfig == null) return null;
			// Null until GetUnitData has loaded ke. The pump count includes standby_pumps, so
			// three pumps with a '2' or '4' plumbing key report six, and the plumbing argument is
			// null for "00".
			return Generic.GetTechnicalDocument(
				language,
				unitConfig,
				"model",
				false,
				false,
				false,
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
				mSystem_converter);
		}

		public override List<baseElement> GetNotes(bool warningOnly, string language = null)
		{
			var ret = new List<baseElement>();

			// Returns an empty list before any unit is loaded.
			if (ke == null) return ret;

			if (warningOnly)
			{
				// This warning appears when calcWorkingModes switched recovery off for
				// heat_recovery "D", which happens at cooling air below 20.
				if (unitConfig.IsValue("heat_recovery", "D"))
				{
					if (!ke.Results.Recovery.ToDo)
						ret.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
				}
			}
			else
			{
				// Element 0 of this diagram is what GetEfficiencyRatio stores as IPLV, and
				// elements 1 to 4 are the EER values of the four rows. The table is built only
				// when all four are non-zero.
				double[] part_loads = Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, "0", "0");
				if (part_loads[1] != 0 && part_loads[2] != 0 && part_loads[3] != 0 && part_loads[4] != 0)
				{
					FloatingDot dot = new FloatingDot();
					dot.SetConversions(mSystem_converter);
					dot.SetLocalization(language);
					dot.ParseCertifications(ke.Certifications);
					TableRow rw;
					Table avg = new Table(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_Title", language));
					avg.Margin = new Padding(0, 0, 0, 25);
					avg.BorderedRows = true;
					avg.ShowHeaderText = true;
					avg.Columns.Add(new TableTextColumn("step", 25, StringAlignment.Center));
					avg.Columns.Add(new TableTextColumn("air", 25, StringAlignment.Center));
					avg.Columns.Add(new TableTextColumn("weight", 25, StringAlignment.Center));
					avg.Columns.Add(new TableTextColumn("eer", 25, StringAlignment.Center));

					avg.Columns[0].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_LoadSteps", language);
					avg.Columns[0].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
					// Converting 1 serves only to obtain the unit symbol for the column header.
					dot.Convert(1, FloatingDot.Units.AirTemperature);
					avg.Columns[1].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "tempAir", language);
					avg.Columns[1].HeaderUnit = dot.Symbol;
					avg.Columns[2].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
					avg.Columns[2].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
					dot.Convert(1, FloatingDot.Units.CoolingCOP_chiller);
					avg.Columns[3].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "EER", language);
					avg.Columns[3].HeaderUnit = dot.Symbol;

					// Rows are fixed load steps of 100, 75, 50 and 25 percent with air
					// temperatures given in °C and converted by dot; for example the 75 row shows
					// 26.65, weight 42 and part_loads[2].
					rw = avg.NewRow();
					rw[0].Cell.Add("100");
					dot.Convert(35, FloatingDot.Units.AirTemperature);
					rw[1].Cell.Add(dot.ToString());
					rw[2].Cell.Add("1");
					dot.Convert(part_loads[1], FloatingDot.Units.CoolingCOP_chiller);
					rw[3].Cell.Add(dot.ToString());
					avg.Rows.Add(rw);

					rw = avg.NewRow();
					rw [0].Cell.Add("75");
					dot.Convert(26.65, FloatingDot.Units.AirTemperature);
					rw [1].Cell.Add(dot.ToString());
					rw [2].Cell.Add("42");
					dot.Convert(part_loads[2], FloatingDot.Units.CoolingCOP_chiller);
					rw [3].Cell.Add(dot.ToString());
					avg.Rows.Add(rw);

					rw = avg.NewRow();
					rw [0].Cell.Add("50");
					dot.Convert(18.35, FloatingDot.Units.AirTemperature);
					rw [1].Cell.Add(dot.ToString());
					rw [2].Cell.Add("45");
					dot.Convert(part_loads[3], FloatingDot.Units.CoolingCOP_chiller);
					rw [3].Cell.Add(dot.ToString());
					avg.Rows.Add(rw);

					rw = avg.NewRow();
					rw [0].Cell.Add("25");
					dot.Convert(12.8, FloatingDot.Units.AirTemperature);
					rw [1].Cell.Add(dot.ToString());
					rw [2].Cell.Add("12");
					dot.Convert(part_loads[4], FloatingDot.Units.CoolingCOP_chiller);
					rw [3].Cell.Add(dot.ToString());
					avg.Rows.Add(rw);

					ret.Add(avg);
				}
			}
			return ret;
		}

		private void UpdateCoolTBS(control_item tbox)
		{
			double _min = COOLING_AIR_MIN;
			double _max = COOLING_AIR_MAX;
			double _def = COOLING_AIR;
			// Rounding to five decimals keeps float noise from pushing an edge value out of range.
			double _val = Math.Round(tbox.value, 5);
			// In Checking mode the limits come from the Y extent of the cooling envelopes. An
			// out-of-range value resets to 35; for example 50 exceeds 46.11112 and becomes 35.
			if (selType == Generic.eSelectionType.Checking)
			{
				List<Envelope> curves = loadEnvelopes(Generic.eCalcWhere.Cooling);
				_min = curves.Min(envelope => envelope.MinY());
				_max = curves.Max(envelope => envelope.MaxY());
			}
			if (_val < _min || _val > _max) tbox.value = _def;
			tbox.minimum_value = _min;
			tbox.maximum_value = _max;
		}

		private void UpdateCoolTWout(control_item tbox)
		{

			double _min = COOLING_WATER_OUT_MIN;
			double _max = COOLING_WATER_OUT_MAX;
			double _def = COOLING_WATER_OUT;
			double _val = Math.Round(tbox.value, 5);
			// In Checking mode, application "Z" takes the envelope X extent and uses its maximum
			// as default. Other applications raise the minimum to 4, so an entry of 3 resets to
			// 6.67.
			if (selType == Generic.eSelectionType.Checking)
			{
				if (unitConfig.IsValue("application", "Z"))
				{
					List<Envelope> curves = loadEnvelopes(Generic.eCalcWhere.Cooling);
					_min = curves.Min(envelope => envelope.MinX());
					_max = curves.Max(envelope => envelope.MaxX());
					_def = _max;
				}
				else
				{
					_min = 4d;
				}
			}
			if (_val < _min || _val > _max) tbox.value = _def;
			tbox.minimum_value = _min;
			tbox.maximum_value = _max;
		}

		private void calcWorkingModes()
		{
			// Builds cooling, free-cooling and recovery conditions from ke and the Setup
			// constants, runs AirToWater on ke, then adds IPLV, part load and free-cooling energy
			// analysis unless only nominal values are wanted.
			AirToWater unit;
			var cooling_condition = new AirToWater.UnitInfo();
			var freecooling_condition = new AirToWater.UnitInfo();
			var recovery_condition = new AirToWater.UnitInfo();

			cooling_condition.Capacity = ke.GeneralData.Cooling.Capacity;
			cooling_condition.Power = ke.GeneralData.Cooling.Power;
			cooling_condition.Current = ke.GeneralData.Cooling.Current;
			cooling_condition.Air_temperature = COOLING_AIR;
			cooling_condition.WaterOut_temperature = COOLING_WATER_OUT;
			cooling_condition.DT = COOLING_WATER_DT;
			cooling_condition.DT_min = COOLING_WATER_DT_MIN;
			cooling_condition.DT_max = COOLING_WATER_DT_MAX;
			cooling_condition.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
			cooling_condition.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
			cooling_condition.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
			cooling_condition.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
			cooling_condition.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
			cooling_condition.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

			//  this is done for NYG in order to disable summer test code env check!
			ke.CalculationRule = CalculationRules.none;

			// Free cooling uses the water inlet temperature, 12.23 by default, in the field the
			// cooling condition fills with the outlet.
			freecooling_condition.Capacity = ke.GeneralData.FreeCooling.Capacity;
			freecooling_condition.Power = ke.GeneralData.FreeCooling.Power;
			freecooling_condition.Air_temperature = FREECOOLING_AIR;
			freecooling_condition.WaterOut_temperature = FREECOOLING_WATER_IN;
			freecooling_condition.Kcoefficient = ke.GeneralData.FreeCoolingExchanger.Kcoefficient;
			freecooling_condition.coeff_capacity = loadPolyData(Generic.ePolyType.FreeCoolingCapacity_AirMode);
			freecooling_condition.envelopes = loadEnvelopes(Generic.eCalcWhere.FreeCooling);

			// Without recovery, recovery_condition stays empty but is still passed to AirToWater.
			if (ke.Results.Recovery.ToDo)
			{
				if (unitConfig.IsValue("heat_recovery", "D"))
				{
					recovery_condition.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
					ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
				}
				else
				{
					recovery_condition.coeff_capacity = loadPolyData(Generic.ePolyType.TotalRecoveryCapacity);
					recovery_condition.coeff_power = loadPolyData(Generic.ePolyType.TotalRecoveryAbsorbed);
				}
				recovery_condition.Capacity = ke.GeneralData.Recovery.Capacity;
				recovery_condition.Power = ke.GeneralData.Recovery.Power;
                
				recovery_condition.WaterOut_temperature = RECOVERY_WATER_OUT;
				recovery_condition.DT = RECOVERY_WATER_DT;
				recovery_condition.DT_min = RECOVERY_WATER_DT_MIN;
				recovery_condition.DT_max = RECOVERY_WATER_DT_MAX;

				recovery_condition.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
				recovery_condition.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
				recovery_condition.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
			}
			// The third condition is null. The voltages are those set by the last fresh load in
			// GetUnitData.
			unit = new AirToWater(cooling_condition, freecooling_condition, null, recovery_condition, this.nominalVolt, this.unitVolt, ke.CalculationRule);
			unit.IsVBlock = true;
			unit.SkipStatusOnErrors = SkipStatusOnErrors;
			unit.Run(ke);
			DCPXon = unit.IsDCPactive;
			ke.Messages.AddRange(unit.Messages);

			// IPLV is element 0 of the generic efficiency diagram and is stored before the
			// nominalOnly exit, so it is present in both modes.
			ke.GeneralData.Cooling.IPLV = GetEfficiencyRatio();

			if (CalculationMode == SelectionCalculationMode.nominalOnly) return;

			Tuple<string, string> keys = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, this.unitConfig.CommercialCode);
			if (ke.Results.Cooling.PartLoadData.Count > 0)
			{
				// Step 0 is overwritten with the nominal capacity and power before the part-load
				// steps are calculated.
				ke.Results.Cooling.PartLoadData[0].Capacity = ke.GeneralData.Cooling.Capacity;
				ke.Results.Cooling.PartLoadData[0].Power = ke.GeneralData.Cooling.Power;
				// A DeepCopy of the pump list is passed rather than ke's list itself.
				part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, ke.Results.Cooling.PartLoadData, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling);
			}

			//calculate energy ratings
			if (ke.Results.FreeCooling.Status)
			{
				// Energy analysis runs only when free cooling calculated with a true status, using
				// the default cooling DT of 5.56.
				unit.Calculate_FreeCooling_EnergyAnalysis(
					ref ke,
					this.unitCode,
					keys.Item1,
					keys.Item2,
					COOLING_WATER_DT,
					1d,
					freecooling_condition,
					cooling_condition,
					nominalVolt,
					unitVolt);
			}
		}

		private double[] loadPolyData(Generic.ePolyType unitType)
		{
			// NaN remains for the total recovery types, which match no case below.
			double air_temp = double.NaN;

			Tuple<string, string> keys = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, this.unitConfig.CommercialCode);

			switch (unitType)
			{
				case Generic.ePolyType.CoolingCapacity:
				case Generic.ePolyType.CoolingAbsorbed:
					// Reads the cooling air temperature already in ke, so ke must hold results
					// before this call.
					air_temp = ke.Results.Cooling.AirExchanger.DryTemperature;
					break;

				case Generic.ePolyType.FreeCoolingCapacity_AirMode:
					// Free-cooling capacity in air mode is loaded at an air temperature of 0.
					air_temp = 0d;
					break;

				case Generic.ePolyType.PartialRecoveryCapacity:
					air_temp = ke.Results.Cooling.AirExchanger.DryTemperature;
					break;
			}
			return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0, air_temp, 0);
		}

		private void loadPlumbingData()
		{
			//check for plumbing
			standby_pumps = 0;
			// Plumbing "00" or "2T" means no pump list, and standby_pumps stays 0.
			if (unitConfig.IsValue("plumbing", "00") || unitConfig.IsValue("plumbing", "2T")) return;

			ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("plumbing"), unitVolt);
			// Free cooling gets its own DeepCopy of the cooling pump list.
			ke.Results.FreeCooling.Pumps = ke.Results.Cooling.Pumps.DeepCopy();
			if (unitConfig.GetKey("plumbing").IndexOfAny(new char[] { '2', '4' }) != -1) standby_pumps = ke.Results.Cooling.Pumps.Count;

			// A missing pump match adds a non-clearable message, which keeps it across clearing of
			// messages.
			if (ke.Results.hasPumps() == false)
			{
				ke.Messages.Add(new Generic.CalculationMessage()
				{
					message = Generic.eCalcMessages.PumpMissedMatch,
					Clearable = false
				});
			}
		}

		private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
		{
			return loadEnvelopes(unitConfig.GetKey("size"), Generic.BuildDbVersion(unitConfig.GetKey("application"), unitConfig.GetKey("fan_group")), operationMode);
		}

		private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode)
		{
			// Cooling envelopes are loaded for every mode; the free-cooling mode replaces them
			// below.
			List<Envelope> ret = Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, Generic.eCalcWhere.Cooling, Generic.eCalcWhere.None);
			if (operationMode == Generic.eCalcWhere.FreeCooling)
			{
				// With the Setup values the corners are (-7, -20), (-7, -9), (28, 26) and (28,
				// -20), water inlet on X and air on Y.
				Envelope fc_env = new Envelope();
				fc_env.Add((float)FREECOOLING_WATER_IN_MIN, (float)FREECOOLING_AIR_MIN);
				fc_env.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_WATER_IN_MIN - 2));
				fc_env.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MAX);
				fc_env.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MIN);
				fc_env.LocalizationTag = "std";
				fc_env.Type = Envelope.EnvelopeType.Standard;

				// Example: if the standard cooling envelope spans X from -10 to 18, applications
				// "Y" and "Z" split at 18 + 10 = 28 with side 0, and others split at -10 + 3 = -7
				// with side 1.
				if (unitConfig != null)
					if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
						fc_env.SplitFromXvalue(ret.Find(e => e.Type == Envelope.EnvelopeType.Standard).MaxX() + COOLING_WATER_DT_MAX, 0);
					else
						fc_env.SplitFromXvalue(ret.Find(e => e.Type == Envelope.EnvelopeType.Standard).MinX() + COOLING_WATER_DT_MIN, 1);
				// Only the synthetic free-cooling envelope is returned for this mode.
				ret.Clear();
				ret.Add(fc_env, Generic.eCalcWhere.FreeCooling);
			}
			return ret;
		}

		/// <summary>
		/// Returns element 0 of the generic efficiency diagram for curve "0" and type "0".
		/// </summary>
		private double GetEfficiencyRatio() { return GetEfficiencyData("0", "0")[0]; }

		private double[] GetEfficiencyData(string curve_type, string sp_type)
		{
			return Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, curve_type, sp_type);
		}
	}
}
