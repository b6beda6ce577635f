/*
 * Sets up and computes selection data for one air-to-water, cooling-only unit family, using a
 * ConfigEngine that parses a commercial code into keyed options (size, version, fan_group,
 * plumbing, application, heat_recovery, coil). Init wires the engine and Setup fixes the default
 * temperature ranges. GetUnitData then loads catalogue values and pumps into the cached ke only
 * when the commercial code changes, and calcWorkingModes feeds polynomials and envelopes into an
 * AirToWater calculator, followed by optional part-load and IPLV analysis. When the engine is not
 * linked, most public methods first write their commercial code into it, so they all share and
 * overwrite the same engine state.
 */
namespace Selection.air_to_water
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;

	using Aldenex.Configurator;
	using Aldenex.ChillerSelector;
	using static Aldenex.ChillerSelector.Calculator;
	using zentaVio;
	using ConfigEngine = Aldenex.Configurator.ConfigEngine;
	using PageDocument;

	class NRB_2205_ST_CO : _Base
	{
		private int unitVolt;
		private int nominalVolt;
		/// <summary>
		/// Commercial code whose data is cached in ke; it is reset to empty on every load failure
		/// so that the next GetUnitData call reparses instead of reusing a half-filled object.
		/// </summary>
		private string oldComCode = string.Empty;
		private Generic.eSelectionType selType;

		/// <summary>
		/// Standby pump count added to the running pumps in TechnicalDocument; loadPlumbingData
		/// sets it to the whole pump list count when the plumbing key starts with "D", otherwise to
		/// 0.
		/// </summary>
		private int standby_pumps;


		/// <summary>
		/// Builds and owns a new engine, so later calls may overwrite its CommercialCode;
		/// BindToMatches is enabled only for Checking selections.
		/// </summary>
		public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
		{
			unitCode = unit_code.Replace(".UE", "");
			selType = sel_type;

			unitConfig = new ConfigEngine(unit_code);
			unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
			unitConfig.CommercialCode = commercial_code;

			isEngineLinked = false;

			Setup();
		}

		/// <summary>
		/// Adopts an external engine as linked, so no other method writes CommercialCode into it;
		/// the selection type is taken from BindToMatches converted to 0 or 1.
		/// </summary>
		public override void Init(ConfigEngine engine)
		{
			unitCode = engine.UnitCode.Replace(".UE", "");
			selType = (Generic.eSelectionType)(Convert.ToInt32(engine.BindToMatches));

			unitConfig = engine;
			isEngineLinked = true;

			Setup();
		}

		/// <summary>
		/// Sets the fixed cooling and recovery limits and presets that UpdateCool*,
		/// UpdateRecTwRange and calcWorkingModes read as defaults.
		/// </summary>
		private void Setup()
		{
			part_load = new partLoad();

			// Cooling
			COOLING_AIR_MIN = -20;
			COOLING_AIR_MAX = 50;
			COOLING_AIR = 35;
			COOLING_WATER_OUT_MIN = -8;
			COOLING_WATER_OUT_MAX = 18;
			COOLING_WATER_OUT = 7;
			COOLING_WATER_DT_MIN = 3;
			COOLING_WATER_DT_MAX = 10;
			COOLING_WATER_DT = 5;

			// Recovery
			RECOVERY_WATER_OUT_MIN = 35; 
			RECOVERY_WATER_OUT_MAX = 65;
			RECOVERY_WATER_OUT = 45;
			RECOVERY_WATER_DT_MIN = 3;
			RECOVERY_WATER_DT_MAX = 15;
			RECOVERY_WATER_DT = 5;


			UnitInfo.Family = UnitInfos.Families.AirCondensed;
			UnitInfo.Type = UnitInfos.Types.CoolingOnly;
		}

		/// <summary>
		/// Has two paths: for an unchanged commercial code it reuses the cached ke, and for a new
		/// code it parses the code, loads values and pumps, and stores the result in ke. In both
		/// cases, CalculateToo runs the calculation, and the caller's unitDS finally receives ke.
		/// </summary>
		public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
		{
			if (oldComCode == unitDS.CommercialCode)
			{
				if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
				if (CalculateToo)
				{
					// On the cached path the caller's pumps are kept and the rest is copied from
					// ke; messages already present in ke end the call with false.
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
				ke = unitDS;
				oldComCode = unitDS.CommercialCode;
				if (!isEngineLinked)
				{
					unitConfig.CommercialCode = ke.CommercialCode;
				}
			
				ke.UnitSize = unitConfig.GetKey("size");
				// A parse error of the new code clears oldComCode so a retry with the same code is
				// not treated as cached.
				if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
				{
					oldComCode = string.Empty;
					return false;
				}
				ke.ClearData();
				ke.rateItaly = unitConfig.UnitRateIta;
				ke.rateForeign = unitConfig.UnitRateExp;
				// Both voltages are fixed at 400, so the calculator always receives equal nominal
				// and unit voltages.
				unitVolt = 400;
				nominalVolt = 400;

				// Version keys are combined with fan_group or plumbing through BuildDbVersion.
				// When heat_recovery is "°", the recovery argument is an empty string instead of a
				// combined key.
				if (
					!ke.LoadValues
					(
						unitConfig.GetKey("version"),
						Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
						Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
						unitConfig.IsValue("heat_recovery", "°") ? string.Empty : Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
						unitConfig.GetKey("heat_recovery"),
						unitConfig.GetKey("version"),
						unitConfig.GetKey("version"),
						Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
						Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
						unitConfig.GetKey("version")
					)
				)
				{
					oldComCode = string.Empty;
					return false;
				}

				// update global parameters
				ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
				// Inlet reference is outlet plus DT, e.g. 7 + 5 = 12 with the Setup defaults.
				ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
				ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

				// Four air exchangers give "VBlock_2B00.jpg" or "VBlock_2BXX.jpg" depending on
				// plumbing "00". Otherwise a C dimension divisible by 1190 (e.g. 2380) selects
				// "VBlock_QEi", else "VBlock_QEe". "_SP" is appended when the technical space is
				// not empty.
				if (ke.GeneralData.Cooling.AirExchanger.Number == 4)
				{
					ke.GeneralData.Dimensions.DrawingName = $"VBlock_2B{(unitConfig.IsValue("plumbing", "00") ? "00" : "XX")}{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
				}
				else
				{
					ke.GeneralData.Dimensions.DrawingName = $"VBlock_QE{(ke.GeneralData.Dimensions.C % 1190 == 0 ? "i" : "e")}{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
				}

				// Pumps must be loaded here, before calcWorkingModes, because the part-load and
				// IPLV steps take deep copies of this pump list.
				loadPlumbingData();
				// For coil options I, R, S or V, gas and oil charges are nulled rather than left
				// at catalogue values.
				if (unitConfig.IsValue("coil", "I") || unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V"))
				{
					ke.GeneralData.CoolingCircuit.GasCharge = null;
					ke.GeneralData.CoolingCircuit.OilCharge = null;
				}
			}

			if (CalculateToo)
			{
				// With heat_recovery D and application Y or Z, a recovery inlet temperature below
				// 35 aborts before any calculation and adds the error to unitDS. At 35 or above,
				// only a note is attached.
				if (unitConfig.IsValue("heat_recovery", "D"))
				{
					if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
					{
						if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
						{
							unitDS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Recovery, message = Generic.eCalcMessages.TooLowInletTemp_Recovery });
							return false;
						}
						ke.Results.Recovery.Messages.Add(new Tuple<Generic.ResourceManagers, string>(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
					}
				}

				calcWorkingModes();
			}

			unitDS = ke;

			// Returns true only when no message in ke is flagged as an error; warnings alone still
			// succeed.
			return !ke.Messages.HasErrors();
		}

		/// <summary>
		/// Gives the (model, version) pair used for polynomial and part-load lookups, or two empty
		/// strings when the object is not initialised or the code does not parse. Only Cooling mode
		/// combines version with fan_group; the recovery modes use the plain version.
		/// </summary>
		public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
		{
			if (unitCode == null || unitConfig == null)
			{
				return Tuple.Create(string.Empty, string.Empty);
			}

			if (!isEngineLinked)
			{
				unitConfig.CommercialCode = commercialCode;
				if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
				{
					return Tuple.Create(string.Empty, string.Empty);
				}
			}

			string keyModel = unitConfig.GetKey("model");
			string keyVersion = unitConfig.GetKey("version");
			if (mode == partLoad.OperatingMode.Cooling)
			{
				keyVersion = Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"));
			}

			return Tuple.Create(keyModel, keyVersion);
		}

		/// <summary>
		/// Expects at least three controls in fixed order: index 0 air dry-bulb, index 1
		/// chilled-water outlet, index 2 recovery-water outlet.
		/// </summary>
		public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
		{
			if (!isEngineLinked)
			{
				unitConfig.CommercialCode = commercial_code;
			}

			UpdateCoolTBS(ctrls[0]);
			UpdateCoolTWout(ctrls[1]);
			UpdateRecTwRange(ctrls[2]);
		}

		public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
		{
			if (!isEngineLinked)
			{
				unitConfig.CommercialCode = commercialCode;
			}

			// The codes differ only when a linked engine holds another code; base envelopes are
			// used then. Recovery requests are served with the Heating envelopes.
			if (unitConfig.CommercialCode == commercialCode)
			{
				if (mode == Generic.eCalcWhere.Recovery)
				{
					return loadEnvelopes(Generic.eCalcWhere.Heating);
				}

				return loadEnvelopes(mode);
			}
			return base.GetEnvelopes(commercialCode, mode);
		}

		/// <summary>
		/// Lists, for each catalogue size and version row, the configurations whose cooling
		/// envelope covers the reference chilled-water outlet temperature. Each entry pairs the
		/// unit code with the name plus the concatenated option codes.
		/// </summary>
		public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
		{
			List<Tuple<string, string>> list = new List<Tuple<string, string>>();

			if (!searchedKeys.Contains("air_chiller")) return list;

			DataTable data;
			List<string> versionList = new List<string>();
			Tuple<int, int> range = new Tuple<int, int>(0, 0);

			// Each requested version group maps to one or two version codes, which are then
			// converted through BuildDbVersion.
			if (searchedKeys.Contains("version-standard")) versionList.Add("°");
			if (searchedKeys.Contains("version-highefficiency"))
			{
				versionList.Add("A");
				versionList.Add("U");
			}
			if (searchedKeys.Contains("version-lownoise-standard")) versionList.Add("L");
			if (searchedKeys.Contains("version-lownoise-highefficiency"))
			{
				versionList.Add("E");
				versionList.Add("N");
			}
			for (int i = 0; i < versionList.Count; i++)
				versionList[i] = Generic.BuildDbVersion(versionList[i]);
			// With a positive asked capacity, the search range is the asked capacity scaled by (1
			// − tolerance/100) and (1 + tolerance/100). Otherwise the range stays (0, 0).
			if (referenceDS.Results.Cooling.Capacity_Asked > 0)
				range = new Tuple<int, int>(
					referenceDS.Results.Cooling.Capacity_Asked * (1 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)),
					referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)));
			data = Generic.FindUnitRange(unitCode, versionList.ToArray(), range); 

			if (data == null || data.Rows.Count == 0) return list;

			// The engine's chosen options are reused as a template and overwritten in place for
			// every row; index 0 receives the size.
			List<string> uc = unitConfig.GetChosenOptions();
			bool isMatching = false;

			foreach (DataRow dr in data.Rows)
			{
				uc[0] = dr["Size"].ToString();
				uc[unitConfig.GetKeyIndex("version")] = dr["Version"].ToString();

				// isMatching is reset per fan_group option, so each fan group contributes at most
				// one entry: the first application option that passes CheckConfiguration and whose
				// cooling envelope covers the outlet temperature.
				foreach (string mapOpt in unitConfig.GetKeyOptionList("fan_group"))
				{
					isMatching = false;
					uc[unitConfig.GetKeyIndex("fan_group")] = mapOpt;
					foreach (string appOpt in unitConfig.GetKeyOptionList("application"))
					{
						if (!isMatching)
						{
							uc[unitConfig.GetKeyIndex("application")] = appOpt;
							if (unitConfig.CheckConfiguration(uc) && loadEnvelopes(uc[unitConfig.GetKeyIndex("size")], Generic.BuildDbVersion(uc[unitConfig.GetKeyIndex("application")], uc[unitConfig.GetKeyIndex("heat_recovery")], uc[unitConfig.GetKeyIndex("version")], uc[unitConfig.GetKeyIndex("fan_group")]), Generic.eCalcWhere.Cooling).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
							{
								list.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + String.Join("", uc.ToArray())));
								isMatching = true;
							}
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// True when fan_group is J, heat_recovery is D, or version is L, E or N.
		/// </summary>
		public override bool hasFanSpeedControl()
		{
			return unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("heat_recovery", "D") || unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N");
		}

		/// <summary>
		/// Returns null until GetUnitData has filled ke. DCPXon reflects the last calcWorkingModes
		/// run, so the two flags depend on that calculation.
		/// </summary>
		public override Document.Paragraph[] TechnicalDocument(string language = null)
		{
			if (ke == null || unitConfig == null) return null;

			// sentenceON excludes fan_group J; DCP_alone is true only when DCPXon is set and none
			// of the other speed-control options are present.
			bool sentenceON = !unitConfig.IsValue("fan_group", "J") && (DCPXon || unitConfig.IsValue("heat_recovery", "D") || unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N"));
			bool DCP_alone = DCPXon && !unitConfig.IsValue("fan_group", "J") && !unitConfig.IsValue("heat_recovery", "D") && !unitConfig.IsValue("version", "L") && !unitConfig.IsValue("version", "E") && !unitConfig.IsValue("version", "N");

			return Generic.GetTechnicalDocument
			(
				language,
				unitConfig,
				"model",
				sentenceON,
				DCP_alone,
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
				mSystem_converter
			);
		}

		/// <summary>
		/// Notes are produced only when warningOnly is true; otherwise the list is always empty.
		/// </summary>
		public override List<Document.baseElement> GetNotes(bool warningOnly, string language = null)
		{
			List<Document.baseElement> output = new List<Document.baseElement>();

			if (ke == null)
			{
				return output;
			}

			if (warningOnly)
			{
				if (unitConfig.IsValue("fan_group", "M"))
				{
					output.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_OversizedFanWithoutHeads", language)));
				}
				if (unitConfig.IsValue("heat_recovery", "D"))
				{
					if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
					{
						output.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
					}
				}
				if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
				{
					output.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
				}
				if (DCPXon)
				{
					output.Add(new Document.FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
				}
				// Air dry temperatures below -10 add the XLA accessory note.
				if (ke.Results.Cooling.AirExchanger.DryTemperature < -10)
				{
					output.Add(new Document.FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
				}
				if (!string.IsNullOrEmpty(unitConfig.ConfiguratorNote))
				{
					output.Add(new Document.FormattedText(unitConfig.GetFieldText("note", "", language)));
				}
			}

			return output;
		}

		/// <summary>
		/// Default range is -20..50. In Checking mode, the range comes from the cooling envelopes'
		/// Y extremes, and heat_recovery T raises the minimum to 0. A value outside the range after
		/// rounding to 5 decimals is reset to the preset, e.g. 55 becomes 35.
		/// </summary>
		private void UpdateCoolTBS(control_item tbox)
		{
			double min = COOLING_AIR_MIN;
			double max = COOLING_AIR_MAX;
			double preset = COOLING_AIR;
			double candidate = Math.Round(tbox.value, 5);
			if (selType == Generic.eSelectionType.Checking)
			{
				List<Envelope> ev = loadEnvelopes(Generic.eCalcWhere.Cooling);
				min = ev.Min(envelope => envelope.MinY());
				max = ev.Max(envelope => envelope.MaxY());
			}
			if (unitConfig.IsValue("heat_recovery", "T"))
			{
				min = 0d;
			}
			if (candidate < min || candidate > max)
			{
				tbox.value = preset;
			}

			tbox.minimum_value = min;
			tbox.maximum_value = max;
		}

		/// <summary>
		/// In Checking mode, the range is the envelopes' X extremes, and the preset is lowered to
		/// the maximum when it exceeds it. For example, an envelope maximum of 5 turns the reset
		/// value 7 into 5.
		/// </summary>
		private void UpdateCoolTWout(control_item tbox)
		{
			double min = COOLING_WATER_OUT_MIN;
			double max = COOLING_WATER_OUT_MAX;
			double preset = COOLING_WATER_OUT;
			double candidate = Math.Round(tbox.value, 5);
			if (selType == Generic.eSelectionType.Checking)
			{
				List<Envelope> ev = loadEnvelopes(Generic.eCalcWhere.Cooling);
				min = ev.Min(envelope => envelope.MinX());
				max = ev.Max(envelope => envelope.MaxX());
				if (preset > max)
				{
					preset = max;
				}
			}
			if (candidate < min || candidate > max)
			{
				tbox.value = preset;
			}

			tbox.minimum_value = min;
			tbox.maximum_value = max;
		}

		/// <summary>
		/// heat_recovery T lowers the maximum from 65 to 55, so an entry of 60 is reset to 45
		/// there.
		/// </summary>
		private void UpdateRecTwRange(control_item tbox)
		{
			double min = RECOVERY_WATER_OUT_MIN;
			double max = RECOVERY_WATER_OUT_MAX;
			double preset = RECOVERY_WATER_OUT;
			double candidate = Math.Round(tbox.value, 5);
			if (unitConfig.IsValue("heat_recovery", "T"))
			{
				max = 55;
			}
			if (candidate < min || candidate > max)
			{
				tbox.value = preset;
			}

			tbox.minimum_value = min;
			tbox.maximum_value = max;
		}


		private void calcWorkingModes()
		{
			#region Preparing unitInfos
			AirToWater.UnitInfo chillUInfo = new AirToWater.UnitInfo();
			AirToWater.UnitInfo heatpUInfo = new AirToWater.UnitInfo();

			// chiller setup
			chillUInfo.Capacity = ke.GeneralData.Cooling.Capacity;
			chillUInfo.Power = ke.GeneralData.Cooling.Power;
			chillUInfo.Current = ke.GeneralData.Cooling.Current;

			chillUInfo.Air_temperature = COOLING_AIR;
			chillUInfo.WaterOut_temperature = COOLING_WATER_OUT;
			chillUInfo.DT = COOLING_WATER_DT;
			chillUInfo.DT_min = COOLING_WATER_DT_MIN;
			chillUInfo.DT_max = COOLING_WATER_DT_MAX;
			chillUInfo.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
			chillUInfo.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
			chillUInfo.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

			chillUInfo.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
			chillUInfo.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
			chillUInfo.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

			// heat pump setup
			if (ke.Results.Recovery.ToDo)
			{
				// Partial recovery (D) loads only a capacity polynomial, with no power polynomial
				// or envelopes, and stays active only for air dry temperatures of 20 or more;
				// other recovery types load capacity, absorbed power and Heating envelopes.
				if (unitConfig.IsValue("heat_recovery", "D"))
				{
					heatpUInfo.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
					ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
				}
				else
				{
					heatpUInfo.coeff_capacity = loadPolyData(Generic.ePolyType.TotalRecoveryCapacity);
					heatpUInfo.coeff_power = loadPolyData(Generic.ePolyType.TotalRecoveryAbsorbed);
					heatpUInfo.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);
				}

				heatpUInfo.Capacity = ke.GeneralData.Recovery.Capacity;
				heatpUInfo.Power = ke.GeneralData.Recovery.Power;

				heatpUInfo.WaterOut_temperature = RECOVERY_WATER_OUT;
				heatpUInfo.DT = RECOVERY_WATER_DT;
				heatpUInfo.DT_min = RECOVERY_WATER_DT_MIN;
				heatpUInfo.DT_max = RECOVERY_WATER_DT_MAX;
				heatpUInfo.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
				heatpUInfo.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
				heatpUInfo.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
			}
			#endregion

			AirToWater calc = new AirToWater(chillUInfo, null, null, heatpUInfo, nominalVolt, unitVolt, ke.CalculationRule);
			calc.IsVBlock = true;
			calc.SkipStatusOnErrors = SkipStatusOnErrors;
			calc.Run(ke);
			// DCPXon is stored here and later read by TechnicalDocument and GetNotes.
			DCPXon = calc.IsDCPactive;
			ke.Messages.AddRange(calc.Messages);

			if (CalculationMode == SelectionCalculationMode.Classic) return;

			Tuple<string, string> usedKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

			// The energy analysis needs a successful cooling result and part-load support for this
			// size and the cooling keys.
			if (
				ke.Results.Cooling.Status &&
				partLoad.CanPartload
				(	unitCode,
					unitConfig.GetKey("size"),
					usedKeys.Item1, usedKeys.Item2,
					partLoad.OperatingMode.Cooling
				)
			)
			{
				calc.Calculate_Cooling_EnergyAnalysis(
					ref ke,
					unitCode,
					usedKeys.Item1,
					usedKeys.Item2,
					COOLING_WATER_DT
				);
			}

			if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
			{
				// A first part-load row without a water DT takes the full-load flow before
				// part_load.Calculate runs.
				if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
				{
					ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
				}

				part_load.Calculate
				(
					unitCode,
					unitConfig.GetKey("size"),
					usedKeys.Item1,
					usedKeys.Item2,
					ke.Results.Cooling.PartLoadData,
					ke.GeneralData.Cooling.Capacity,
					ke.GeneralData.Cooling.Power,
					COOLING_WATER_DT,
					ke.GeneralData.WaterExchanger.Kcoefficient,
					1,
					ke.Results.Cooling.Pumps.DeepCopy(),
					partLoad.OperatingMode.Cooling,
					ke.CalculationRule
				);

				// The 100% row is overwritten with the full-load results so it matches the main
				// cooling figures exactly.
				if (ke.Results.Cooling.PartLoadData[0].Load == 100)
				{
					ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
					ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
					ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
				}
			}

			// IPLV is computed whenever the mode is not Classic, including when cooling status is
			// false.
			ke.GeneralData.Cooling.IPLV = part_load.IPLV
			(
					unitCode,
					unitConfig.GetKey("size"),
					usedKeys.Item1,
					usedKeys.Item2,
				ke.GeneralData.Cooling.Capacity,
				ke.GeneralData.Cooling.Power,
				COOLING_WATER_DT,
				ke.GeneralData.WaterExchanger.Kcoefficient,
				ke.Results.Cooling.Pumps.DeepCopy(),
				Generic.AHRI_RULE_FOR_50HZ
			);
		}

		/// <summary>
		/// Picks the reference temperature and search keys per polynomial type: cooling and partial
		/// recovery use the air dry temperature, and total recovery uses the recovery outlet water
		/// temperature. Pressure, Flow and unlisted types pass NaN and empty keys.
		/// </summary>
		private double[] loadPolyData(Generic.ePolyType unitType)
		{
			double evap_temp;
			Tuple<string, string> usedKeys;
			switch (unitType)
			{
				case Generic.ePolyType.CoolingCapacity:
				case Generic.ePolyType.CoolingAbsorbed:
				{
					evap_temp = ke.Results.Cooling.AirExchanger.DryTemperature;
					usedKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
				}
				break;
				case Generic.ePolyType.PartialRecoveryCapacity:
				{
					evap_temp = ke.Results.Cooling.AirExchanger.DryTemperature;
					usedKeys = PolynomialSearchKeys(partLoad.OperatingMode.Air_Recovery, unitConfig.CommercialCode);
				}
				break;
				case Generic.ePolyType.TotalRecoveryCapacity:
				case Generic.ePolyType.TotalRecoveryAbsorbed:
				{
					evap_temp = ke.Results.Recovery.WaterExchanger.OutletTemperature;
					usedKeys = PolynomialSearchKeys(partLoad.OperatingMode.Water_Recovery, unitConfig.CommercialCode);
				}
				break;
				case Generic.ePolyType.Pressure:
				case Generic.ePolyType.Flow:
				default:
				{
					evap_temp = double.NaN;
					usedKeys = Tuple.Create(string.Empty, string.Empty);
				}
				break;
			}
			return Generic.LoadPolynomial(
				unitCode,
				unitConfig.GetKey("size"),
				usedKeys.Item1,
				usedKeys.Item2,
				unitType,
				0,
				evap_temp
			);
		}

		/// <summary>
		/// Plumbing "00" loads no pumps and only zeroes standby_pumps; the existing pump list is
		/// left as it is.
		/// </summary>
		private void loadPlumbingData()
		{
			if (unitConfig.IsValue("plumbing", "00"))
			{
				standby_pumps = 0;
				return;
			}

			ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, null, unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);
			standby_pumps = 0;
			if (unitConfig.GetKey("plumbing").StartsWith("D"))
			{
				standby_pumps = ke.Results.Cooling.Pumps.Count;
			}
			foreach (pumpData p in ke.Results.Cooling.Pumps)
			{
				// Each pump's maximum input current is added only to FLA or LRA values that are
				// already positive, e.g. FLA 120 with two 5 A pumps becomes 130.
				if (ke.GeneralData.Electrics.FLA > 0)
				{
					ke.GeneralData.Electrics.FLA += p.MaximumInputCurrent;
				}
				if (ke.GeneralData.Electrics.LRA > 0)
				{
					ke.GeneralData.Electrics.LRA += p.MaximumInputCurrent;
				}
			}

			// A non-clearable PumpMissedMatch message is added when the lookup yields no pumps.
			if (!ke.Results.hasPumps())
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
			// Builds the envelope version key from application, heat_recovery, version and
			// fan_group of the current engine state.
			return loadEnvelopes(unitConfig.GetKey("size"), Generic.BuildDbVersion(unitConfig.GetKey("application"), unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), operationMode);
		}

		private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode)
		{
			List<Envelope> envelopes = Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode, Generic.eCalcWhere.None);

			// handles different envelope with partial recovery
			if (unitConfig.IsValue("heat_recovery", "D"))
			{
				Envelope dcpEnvelope = envelopes.Find(env => env.Tag == "dcp");
				Envelope standard = envelopes.Find(env => env.Type == Envelope.EnvelopeType.Standard);
				if (standard != null & dcpEnvelope != null)
				{
					standard.MergeWith(dcpEnvelope);
					envelopes.Remove(dcpEnvelope);
				}
			}

			return envelopes;
		}

	}
}
