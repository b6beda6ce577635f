/*
 * Sets up, checks and calculates one water-to-water cooling and heating unit family from its
 * commercial code. Init binds a ConfigEngine, either built from the unit code or supplied by the
 * caller, and Setup sets the default water temperatures and their limits. GetUnitData parses the
 * code, loads the unit's database values into DS and remembers the code in oldComCode, so later
 * calls with the same code reuse DS instead of loading it again. calcWorkingModes then builds
 * cooling, heating and recovery inputs from polynomials and envelopes, runs the WaterToWater
 * calculator and, outside Normal mode, adds part-load results. The other overrides serve option
 * limits, envelopes, unit searches, notes and the technical document from the same engine; when
 * isEngineLinked is false, each of them pushes its own commercial code into the engine before
 * reading keys.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Aldenex.Configurator;

using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using zentaVio;
using PageDocument;
using static PageDocument.Document;

namespace Selection.water_to_water
{
	/// <summary>
	/// Works on state shared with _Base (DS, unitConfig, unitCode, isEngineLinked, part_load and
	/// the water temperature constants), so Init must run before any other member, and GetUnitData
	/// before calcWorkingModes.
	/// </summary>
	internal class HWS_2610_CO : _Base
	{
		/// <summary>
		/// Set in GetUnitData from the power_supply key and passed to the WaterToWater calculator
		/// together with nominalVolt, which is 400 in every branch.
		/// </summary>
		private int unitVolt;
		private int nominalVolt;
		private Generic.eSelectionType selType;
		/// <summary>
		/// Commercial code whose data currently sits in DS; an empty value means no code has passed
		/// loading and validation yet.
		/// </summary>
		private string oldComCode = string.Empty;

		/// <summary>
		/// unitCode loses the ".UE" suffix, but the engine gets the full code, so
		/// unitConfig.UnitCode keeps it; the ".UE" size checks elsewhere depend on reading it from
		/// the engine. The engine binds to matches only for a Checking selection.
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
		/// A linked engine keeps its own commercial code: with isEngineLinked true, no method here
		/// overwrites CommercialCode. The selection type is rebuilt by casting true to 1 and false
		/// to 0.
		/// </summary>
		public override void Init(ConfigEngine engine)
		{
			unitCode = engine.UnitCode.Replace(".UE", "");
			selType = (Generic.eSelectionType) (engine.BindToMatches ? 1 : 0);
			unitConfig = engine;
			isEngineLinked = true;

			Setup();
		}

		/// <summary>
		/// Order matters here: the heating limits are copied from the cooling limits assigned just
		/// above, with geo and user sides swapped. For example, HEATING_GEO_WATER_OUT_MIN takes
		/// COOLING_USR_WATER_OUT_MIN, which is -8, while HEATING_USR_WATER_OUT_MAX takes
		/// COOLING_GEO_WATER_OUT_MAX, which is 60.
		/// </summary>
		private void Setup()
		{
			part_load = new Aldenex.ChillerSelector.partLoad();

			COOLING_GEO_WATER_OUT_MIN = 20;
			COOLING_GEO_WATER_OUT_MAX = 60;
			COOLING_GEO_WATER_OUT = 35;
			COOLING_GEO_WATER_DT_MIN = 3;
			COOLING_GEO_WATER_DT_MAX = 20;
			COOLING_GEO_WATER_DT = 5;

			COOLING_USR_WATER_OUT_MIN = -8;
			COOLING_USR_WATER_OUT_MAX = 16;
			COOLING_USR_WATER_OUT = 7;
			COOLING_USR_WATER_DT_MIN = 3;
			COOLING_USR_WATER_DT_MAX = 10;
			COOLING_USR_WATER_DT = 5;

			HEATING_GEO_WATER_OUT_MIN = COOLING_USR_WATER_OUT_MIN;
			HEATING_GEO_WATER_OUT_MAX = COOLING_USR_WATER_OUT_MAX;
			HEATING_GEO_WATER_OUT = 7;
			HEATING_GEO_WATER_DT_MIN = COOLING_USR_WATER_DT_MIN;
			HEATING_GEO_WATER_DT_MAX = COOLING_USR_WATER_DT_MAX;
			HEATING_GEO_WATER_DT = 3;

			HEATING_USR_WATER_OUT_MIN = COOLING_GEO_WATER_OUT_MIN;
			HEATING_USR_WATER_OUT_MAX = COOLING_GEO_WATER_OUT_MAX;
			HEATING_USR_WATER_OUT = 45;
			HEATING_USR_WATER_DT_MIN = COOLING_GEO_WATER_DT_MIN;
			HEATING_USR_WATER_DT_MAX = COOLING_GEO_WATER_DT_MAX;
			HEATING_USR_WATER_DT = 5;

			RECOVERY_WATER_OUT_MIN = 40;
			RECOVERY_WATER_OUT_MAX = 60;
			RECOVERY_WATER_OUT = 45;
			RECOVERY_WATER_DT_MIN = 3;
			RECOVERY_WATER_DT_MAX = 15;
			RECOVERY_WATER_DT = 5;

			// Heating comes from reversal on the water side, not from the gas circuit;
			// calcWorkingModes sets IsWaterReversible to match.
			UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.WaterCondensed;
			UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;
			UnitInfo.IsGasReversible = false;
		}

		/// <summary>
		/// With the cached code, DS is reused: unitDS is refreshed from it by
		/// ClearAndCopyDataButKeepingPumps, and any message at all on DS returns false before
		/// calculating. With a new code, the caller's data is parsed, loaded and validated. Either
		/// path can then calculate, update the working weight and hand DS back through unitDS.
		/// </summary>
		public override bool GetUnitData(ref Aldenex.ChillerSelector.Calculator.sWWchiller unitDS, bool CalculateToo = true)
		{
			if (oldComCode == unitDS.CommercialCode)
			{
				// The engine is re-pointed at this code even on the cached path, because other
				// calls may have set a different code on the shared engine in the meantime.
				if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
				if (CalculateToo)
				{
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
				// The caller's data becomes the working set that LoadValues, calcWorkingModes and
				// the other members read from now on.
				DS = unitDS;
				// The code is recorded only once parsing and validation have passed. If a check
				// returns false, the next call with the same code runs those checks again.
				oldComCode = string.Empty;
				if (!isEngineLinked)
				{
					unitConfig.CommercialCode = DS.CommercialCode;
				}

				//--- Common unit operations
				DS.UnitSize = unitConfig.GetKey("size");
				// Message is checked after GetKey, so it reflects parsing of the code just
				// assigned; returning here leaves oldComCode empty.
				if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
				{
					return false;
				}

				DS.ClearData();

				DS.rateItaly = unitConfig.UnitRateIta;
				DS.rateForeign = unitConfig.UnitRateExp;

				// Example: power_supply "5" gives unitVolt 500 and nominalVolt 400. The same key
				// also feeds the database version passed to LoadValues below, where a
				// heat_recovery value of "°" is sent as an empty string in one argument. If
				// LoadValues fails, the method returns false and oldComCode stays empty.
				switch (unitConfig.GetKey("power_supply"))
				{
					case "2": case "4":
						unitVolt = 230;
						nominalVolt = 400;
						break;
					case "5": case "9":
						unitVolt = 500;
						nominalVolt = 400;
						break;
					default:
						unitVolt = 400;
						nominalVolt = 400;
						break;
				}
				//---

				if (!DS.LoadValues(Generic.BuildDbVersion(unitConfig.GetKey("power_supply"), unitConfig.GetKey("refrigerant")), string.Empty, string.Empty,
					(unitConfig.IsValue("heat_recovery", "°") ? "" : unitConfig.GetKey("heat_recovery")), unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("refrigerant"),
					Generic.BuildDbVersion(unitConfig.GetKey("power_supply"), unitConfig.GetKey("refrigerant")), unitConfig.GetKey("version"),
					Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")), string.Empty)) return false;

				// An empty technical space gives "WaterFrames_Big.jpg"; any other gives
				// "WaterFrames_Big_SP.jpg".
				DS.GeneralData.Dimensions.DrawingName = string.Format("WaterFrames_Big{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

				//--- Validate the Unit Configuration
				if (unitConfig.UnitCode.EndsWith(".UE") && unitConfig.IsSizeGreaterThan("1402"))
				{
					// ".UE" units above size 1402 cannot cool, so cooling is switched off. If
					// heating was not requested either, nothing is left to calculate and the code
					// is not cached. UpdateOptions and GetNotes apply the same rule.
					DS.Results.Cooling.ToDo = false;
					if (!DS.Results.Heating.ToDo)
					{
						return false;
					}
				}
				//---
				oldComCode = unitDS.CommercialCode;
			}

			// calcWorkingModes writes its results and messages straight into DS and reads voltages
			// that were set on the load path.
			if (CalculateToo)
			{
				calcWorkingModes();
			}

			// Working weight is the empty weight plus both exchangers' water content, with each
			// content truncated to int, for example 1200 + 35.7 + 28.2 gives 1263. If any of the
			// three is zero, Weight_working keeps its previous value.
			if (DS.GeneralData.Weight_empty > 0 && DS.GeneralData.OuterExchanger.Content > 0 && DS.GeneralData.InnerExchanger.Content > 0)
			{
				DS.GeneralData.Weight_working = DS.GeneralData.Weight_empty + (int)DS.GeneralData.OuterExchanger.Content + (int)DS.GeneralData.InnerExchanger.Content;
			}
			unitDS = DS;
			// Messages that are not errors still count as success here, unlike the cached path
			// above, which fails on any message.
			return !DS.Messages.HasErrors();
		}

		/// <summary>
		/// The mode argument is not used: the pair is always the model key plus "°". When the
		/// engine is not linked, the call also resets the engine's commercial code, which is why
		/// calcWorkingModes and loadPolyData pass unitConfig.CommercialCode back in. An
		/// uninitialised object or a code that fails to parse gives two empty strings.
		/// </summary>
		public override Tuple<string, string> PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode mode, string commercialCode)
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

			string searchedModel = unitConfig.GetKey("model");
			string searchedVersion = "°";

			return Tuple.Create(searchedModel, searchedVersion);
		}

		/// <summary>
		/// Needs at least two controls: ctrls[0] is the cooling geo outlet temperature and ctrls[1]
		/// is the recovery outlet temperature. NotAllowedOperatingMode is reset on each call, so
		/// only the current code decides whether cooling is blocked.
		/// </summary>
		public override void UpdateOptions(string commercial_code, List<Aldenex.ChillerSelector.Calculator.control_item> ctrls)
		{
			if (!isEngineLinked)
			{
				unitConfig.CommercialCode = commercial_code;
			}

			UnitInfo.NotAllowedOperatingMode = Aldenex.ChillerSelector.Calculator.UnitInfos.NotAllowedOperatingModes.None;
			if (unitConfig.UnitCode.EndsWith(".UE") && unitConfig.IsSizeGreaterThan("1402"))
			{
				UnitInfo.NotAllowedOperatingMode = Aldenex.ChillerSelector.Calculator.UnitInfos.NotAllowedOperatingModes.Cooling;
			}

			UpdateCoolGeoTwout(ctrls[0]);
			UpdateRecoveryTwout(ctrls[1]);
		}

		public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
		{
			if (!isEngineLinked)
			{
				unitConfig.CommercialCode = commercialCode;
			}

			// For a linked engine, envelopes load only when the engine already holds the requested
			// code; otherwise the base class answers, and it gets an empty parameter array, not
			// the caller's parameters.
			if (unitConfig.CommercialCode == commercialCode)
			{
				return loadEnvelopes(mode);
			}

			return base.GetEnvelopes(commercialCode, mode, new double[] { });
		}

		/// <summary>
		/// Returns nothing unless "water_chiller" is among the searched keys. Standard and
		/// high-efficiency keys map to version "°" and low-noise keys to "L", so the version list
		/// can hold zero, one or two entries. A capacity range stays (0, 0) when no capacity was
		/// asked for that mode.
		/// </summary>
		public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, Aldenex.ChillerSelector.Calculator.sWWchiller referenceDS)
		{
			List<Tuple<string, string>> ret = new List<Tuple<string, string>>();

			if (!searchedKeys.Contains("water_chiller"))
			{
				return ret;
			}

			List<string> searchedVersions = new List<string>();
			if (searchedKeys.Contains("version-standard") || searchedKeys.Contains("version-highefficiency"))
			{
				searchedVersions.Add("°");
			}
			if (searchedKeys.Contains("version-lownoise-standard") || searchedKeys.Contains("version-lownoise-highefficiency"))
			{
				searchedVersions.Add("L");
			}

			Tuple<int, int> searchedCoolingCapacityRange = new Tuple<int, int>(0, 0);
			if (referenceDS.Results.Cooling.Capacity_Asked > 0)
			{
				searchedCoolingCapacityRange = new Tuple<int, int>(
					referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
					referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)
				);
			}

			Tuple<int, int> searchedHeatingCapacityRange = new Tuple<int, int>(0, 0);
			if (referenceDS.Results.Heating.Capacity_Asked > 0)
			{
				searchedHeatingCapacityRange = new Tuple<int, int>(
					referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100),
					referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)
				);
			}

			DataTable searchResult = Generic.FindUnitRange(unitCode, searchedVersions.ToArray(), searchedCoolingCapacityRange, searchedHeatingCapacityRange);
			if (searchResult == null || searchResult.Rows.Count == 0)
			{
				return ret;
			}

			// configuration starts as the engine's chosen options and is rewritten in place: index
			// 0 takes each row's size, then each version and application in turn. For each size
			// and version, applications are tried in list order, and the first one that passes
			// CheckConfiguration and both envelope tests adds one entry and stops the search. An
			// application that fails an envelope test falls through to the next one.
			List<string> configuration = unitConfig.GetChosenOptions();
			bool featureOk = false;
			List<Aldenex.ChillerSelector.Calculator.Envelope> coolingEnvelopeBoundaries;
			List<Aldenex.ChillerSelector.Calculator.Envelope> heatingEnvelopeBoundaries;
			foreach (DataRow row in searchResult.Rows)
			{
				configuration[0] = row["Size"].ToString();
				foreach (string version in searchedVersions)
				{
					configuration[unitConfig.GetKeyIndex("version")] = version;
					featureOk = false;
					foreach (string application in unitConfig.GetKeyOptionList("application"))
					{
						if (featureOk)
						{
							break;
						}
						configuration[unitConfig.GetKeyIndex("application")] = application;
						if (unitConfig.CheckConfiguration(configuration))
						{
							coolingEnvelopeBoundaries = loadEnvelopes(configuration[unitConfig.GetKeyIndex("size")], configuration[unitConfig.GetKeyIndex("application")], Generic.eCalcWhere.Cooling);
							heatingEnvelopeBoundaries = loadEnvelopes(configuration[unitConfig.GetKeyIndex("size")], configuration[unitConfig.GetKeyIndex("application")], Generic.eCalcWhere.Heating);

							//--- If found to the minimum outlet temperature
							if (!coolingEnvelopeBoundaries.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.InnerExchanger.OutletTemperature))
							{
								continue;
							}
							if (!heatingEnvelopeBoundaries.IsInRangeOfYaxis((float)referenceDS.Results.Heating.OuterExchanger.OutletTemperature))
							{
								continue;
							}
							//---

							ret.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", configuration.ToArray())));
							featureOk = true;
						}
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// Dimension C is compared in the same unit in both branches, while maxLength is in metres
		/// or feet. Example: maxLength 3 gives a limit of 3000 when metric and 914.4 otherwise. A
		/// length of 0 means no dimension is known and never counts as too long.
		/// </summary>
		public override bool IsTooLong(int maxLength)
		{
			int length = DS.GeneralData.Dimensions.C;
			if (length == 0)
			{
				return false;
			}

			if (MySession.Current.AppSystem.IsMetricLength())
			{
				return length > maxLength * 1000;
			}
			return length > maxLength * 304.8;
		}

		public override Document.Paragraph[] TechnicalDocument(string language = null)
		{
			// Returns null until GetUnitData has given DS a value. Both recovery blocks are sent
			// as nulls and zeros, so the document shows no recovery data.
			if (DS == null || unitConfig == null)
			{
				return null;
			}

			return Generic.GetTechnicalDocument(
				language,
				unitConfig,
				// Model
				"model",
				hasOptionalXP10,
				// Cooling
				DS.Results.Cooling.Capacity,
				DS.Results.Cooling.OuterExchanger.InletTemperature,
				DS.Results.Cooling.OuterExchanger.OutletTemperature,
				DS.Results.Cooling.InnerExchanger.InletTemperature,
				DS.Results.Cooling.InnerExchanger.OutletTemperature,
				// Heating
				DS.Results.Heating.Capacity,
				DS.Results.Heating.InnerExchanger.InletTemperature,
				DS.Results.Heating.InnerExchanger.OutletTemperature,
				DS.Results.Heating.OuterExchanger.InletTemperature,
				DS.Results.Heating.OuterExchanger.OutletTemperature,
				// Circuit
				DS.GeneralData.CoolingCircuit.CircuitNumber,
				DS.GeneralData.CoolingCircuit.CompressorNumber,
				DS.GeneralData.OuterExchanger.Connections(),
				DS.GeneralData.InnerExchanger.Connections(),
				// Recovery
				null, 0, 0, 0, 0, 0,
				null, 0, 0, 0, 0, 0,
				// Measures/System
				mSystem_converter
			);
		}

		/// <summary>
		/// Only the warning-only call produces notes: a heating-only alert for ".UE" units above
		/// size 1402, and a valve alert when application is "X" and the cooling user outlet is
		/// below 4.
		/// </summary>
		public override List<baseElement> GetNotes(bool warningOnly, string language = null)
		{
			List<baseElement> notes = new List<baseElement>();
			if (DS == null)
			{
				return notes;
			}

			if (warningOnly)
			{
				if (unitConfig.UnitCode.EndsWith(".UE") && unitConfig.IsSizeGreaterThan("1402"))
				{
					notes.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_heatingOnly", language)));
				}

				if (unitConfig.IsValue("application", "X") && DS.Results.Cooling.InnerExchanger.OutletTemperature < 4)
				{
					notes.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_valveX", language)));
				}
			}

			return notes;
		}

		/// <summary>
		/// Rounding to 5 decimals stops floating-point noise at a bound from resetting the value. A
		/// value outside the range goes back to the default, not to the nearest bound. Example: 57
		/// on size 2802, where the maximum drops to 55, becomes 35.
		/// </summary>
		private void UpdateCoolGeoTwout(Aldenex.ChillerSelector.Calculator.control_item tbox)
		{
			var min_val = COOLING_GEO_WATER_OUT_MIN;
			double max_val = COOLING_GEO_WATER_OUT_MAX;
			var default_val = COOLING_GEO_WATER_OUT;
			double current_val = Math.Round(tbox.value, 5);

			if (unitConfig.IsSizeEqualTo("2802"))
			{
				max_val = 55;
			}

			if (current_val < min_val | current_val > max_val)
			{
				tbox.value = default_val;
			}
			tbox.minimum_value = min_val;
			tbox.maximum_value = max_val;
		}

		/// <summary>
		/// Same reset rule as the cooling control, with the maximum lowered to 50 for heat_recovery
		/// "D"; for example, 55 with "D" becomes 45.
		/// </summary>
		private void UpdateRecoveryTwout(Aldenex.ChillerSelector.Calculator.control_item tbox)
		{
			var min_val = RECOVERY_WATER_OUT_MIN;
			double max_val = RECOVERY_WATER_OUT_MAX;
			var default_val = RECOVERY_WATER_OUT;
			double current_val = Math.Round(tbox.value, 5);

			if (unitConfig.IsValue("heat_recovery", "D"))
			{
				max_val = 50;
			}

			if (current_val < min_val | current_val > max_val)
			{
				tbox.value = default_val;
			}
			tbox.minimum_value = min_val;
			tbox.maximum_value = max_val;
		}

		/// <summary>
		/// Builds the inputs for each mode from the defaults in Setup and the exchanger data loaded
		/// into DS, runs the calculator, and only outside Normal mode adds energy analysis,
		/// part-load rows and IPLV. Heating and recovery inputs stay as empty UnitInfo objects when
		/// their mode is not requested.
		/// </summary>
		private void calcWorkingModes()
		{
			//---
			// COOLING operatingMode
			Aldenex.ChillerSelector.WaterToWater.UnitInfo iCooling = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
			Aldenex.ChillerSelector.WaterToWater.UnitInfo iHeating = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
			Aldenex.ChillerSelector.WaterToWater.UnitInfo iRecovery = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
			// Passed as the compressor nominal power to both part_load.Calculate calls below.
			double compressorNominalPower = 1;

			// Cooling setting inputs
			iCooling.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
			iCooling.outer_exchanger.DT = COOLING_GEO_WATER_DT;
			iCooling.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
			iCooling.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
			iCooling.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
			iCooling.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
			iCooling.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

			iCooling.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
			iCooling.inner_exchanger.DT = COOLING_USR_WATER_DT;
			iCooling.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
			iCooling.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
			iCooling.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
			iCooling.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
			iCooling.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

			iCooling.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
			iCooling.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);

			iCooling.Capacity = DS.GeneralData.Cooling.Capacity;
			iCooling.Power = DS.GeneralData.Cooling.Power;
			iCooling.Current = DS.GeneralData.Cooling.Current;

			iCooling.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

			//---
			// HEATING operatingMode
			// Heating setting inputs
			if (DS.Results.Heating.ToDo)
			{
				// Heating starts as a deep copy of the cooling inputs, so it keeps the cooling
				// exchanger temperatures and flows; only the polynomials and envelopes are
				// replaced.
				iHeating = iCooling.DeepCopy();
				iHeating.coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity);
				iHeating.coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed);
				iHeating.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);
			}

			//---
			// RECOVERY operatingMode
			// Recovery setting inputs
			if (DS.Results.Recovery.ToDo)
			{
				// heat_recovery "D" uses the partial-recovery polynomial and sets Power to -1; any
				// other value uses the total-recovery polynomial.
				if (unitConfig.IsValue("heat_recovery", "D"))
				{
					iRecovery.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
					iRecovery.Power = -1;
				}
				else
				{
					iRecovery.coeff_capacity = loadPolyData(Generic.ePolyType.TotalRecoveryCapacity);
				}
				iRecovery.Capacity = DS.GeneralData.Recovery.Capacity;

				iRecovery.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
				iRecovery.inner_exchanger.DT = RECOVERY_WATER_DT;
				iRecovery.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
				iRecovery.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
				iRecovery.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
				iRecovery.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
				iRecovery.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
			}

			//---
			var chls = new Aldenex.ChillerSelector.WaterToWater(iCooling, null, iHeating, iRecovery, null, nominalVolt, unitVolt, DS.CalculationRule);
			chls.IsWaterReversible = true;
			chls.SkipStatusOnErrors = SkipStatusOnErrors;
			chls.Run(DS);
			DS.Messages.AddRange(chls.Messages);

			//---
			// PART LOAD
			if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.Normal)
			{
				return;
			}
			// The same cooling keys are used for both cooling and heating analysis, since
			// PolynomialSearchKeys ignores the mode.
			Tuple<string, string> keys = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
			// Energy analysis runs per mode only when that mode's main result succeeded and
			// partLoad.CanPartload allows this size and model.
			if (DS.Results.Cooling.Status)
			{
				if (Aldenex.ChillerSelector.partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling))
				{
					chls.Calculate_Cooling_EnergyAnalysis(ref DS, unitCode, keys.Item1, keys.Item2, COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN, 1, true);
				}
			}
			if (DS.Results.Heating.Status)
			{
				if (Aldenex.ChillerSelector.partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, Aldenex.ChillerSelector.partLoad.OperatingMode.Heating))
				{
					chls.Calculate_Heating_EnergyAnalysis(ref DS, unitCode, keys.Item1, keys.Item2, HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_GEO_WATER_OUT_MIN, 1, true);
				}
			}

			part_load.hasOptionalXP10 = hasOptionalXP10;
			// Before Calculate, the first part-load row takes the full-load water conditions from
			// the main result. If that row is at Load 100, its capacity, power and EER are then
			// overwritten with the main result, so the 100% row always matches it.
			if (DS.Results.Cooling.PartLoadData.Count > 0 && DS.Results.Cooling.Status)
			{
				DS.Results.Cooling.PartLoadData[0].OuterWaterFlow = DS.Results.Cooling.OuterExchanger.Flow;
				DS.Results.Cooling.PartLoadData[0].OuterWaterIn = DS.Results.Cooling.OuterExchanger.InletTemperature;
				DS.Results.Cooling.PartLoadData[0].OuterWaterOut = DS.Results.Cooling.OuterExchanger.OutletTemperature;
				DS.Results.Cooling.PartLoadData[0].OuterWaterDt = DS.Results.Cooling.OuterExchanger.ThermalStep;
				DS.Results.Cooling.PartLoadData[0].InnerWaterFlow = DS.Results.Cooling.InnerExchanger.Flow;
				DS.Results.Cooling.PartLoadData[0].InnerWaterIn = DS.Results.Cooling.InnerExchanger.InletTemperature;
				DS.Results.Cooling.PartLoadData[0].InnerWaterOut = DS.Results.Cooling.InnerExchanger.OutletTemperature;
				DS.Results.Cooling.PartLoadData[0].InnerWaterDt = DS.Results.Cooling.InnerExchanger.ThermalStep;

				bool mustCheckLowTemperature;
				part_load.Calculate(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, DS.Results.Cooling.PartLoadData, DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power,
					COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN, out mustCheckLowTemperature,
					DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion,
					compressorNominalPower, null, null, true, Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, DS.CalculationRule);

				if (DS.Results.Cooling.PartLoadData[0].Load == 100)
				{
					DS.Results.Cooling.PartLoadData[0].Capacity = DS.Results.Cooling.Capacity;
					DS.Results.Cooling.PartLoadData[0].Power = DS.Results.Cooling.Power;
					DS.Results.Cooling.PartLoadData[0].EER = DS.Results.Cooling.COP();
				}
				if (mustCheckLowTemperature)
				{
					DS.Messages.Add(new Generic.CalculationMessage { where = Generic.eCalcWhere.Cooling, message = Generic.eCalcMessages.PartLoadLowTemperature_Condenser });
				}
			}
			if (DS.Results.Heating.PartLoadData.Count > 0 && DS.Results.Heating.Status)
			{
				DS.Results.Heating.PartLoadData[0].OuterWaterFlow = DS.Results.Heating.OuterExchanger.Flow;
				DS.Results.Heating.PartLoadData[0].OuterWaterIn = DS.Results.Heating.OuterExchanger.InletTemperature;
				DS.Results.Heating.PartLoadData[0].OuterWaterOut = DS.Results.Heating.OuterExchanger.OutletTemperature;
				DS.Results.Heating.PartLoadData[0].OuterWaterDt = DS.Results.Heating.OuterExchanger.ThermalStep;
				DS.Results.Heating.PartLoadData[0].InnerWaterFlow = DS.Results.Heating.InnerExchanger.Flow;
				DS.Results.Heating.PartLoadData[0].InnerWaterIn = DS.Results.Heating.InnerExchanger.InletTemperature;
				DS.Results.Heating.PartLoadData[0].InnerWaterOut = DS.Results.Heating.InnerExchanger.OutletTemperature;
				DS.Results.Heating.PartLoadData[0].InnerWaterDt = DS.Results.Heating.InnerExchanger.ThermalStep;

				bool mustCheckLowTemperature;
				part_load.Calculate(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, DS.Results.Heating.PartLoadData, DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power,
					HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_USR_WATER_OUT_MIN, out mustCheckLowTemperature,
					DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion,
					compressorNominalPower, null, null, true, Aldenex.ChillerSelector.partLoad.OperatingMode.Heating, DS.CalculationRule);

				if (DS.Results.Heating.PartLoadData[0].Load == 100)
				{
					DS.Results.Heating.PartLoadData[0].Capacity = DS.Results.Heating.Capacity;
					DS.Results.Heating.PartLoadData[0].Power = DS.Results.Heating.Power;
					DS.Results.Heating.PartLoadData[0].EER = DS.Results.Heating.COP();
				}
				if (mustCheckLowTemperature)
				{
					DS.Messages.Add(new Generic.CalculationMessage { where = Generic.eCalcWhere.Heating, message = Generic.eCalcMessages.PartLoadLowTemperature_Condenser });
				}
			}
			// IPLV is computed in every non-Normal run from the cooling data, under the AHRI 50 Hz
			// rule, whether or not cooling succeeded.
			DS.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power,
				COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT,
				DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion,
				DS.Results.Cooling.OuterPumps.DeepCopy(), DS.Results.Cooling.InnerPumps.DeepCopy(), true, Generic.AHRI_RULE_FOR_50HZ);
		}

		/// <summary>
		/// Heating types are looked up as their cooling counterparts, but with the water
		/// temperature derived from the heating outer exchanger. Partial recovery uses the cooling
		/// outer exchanger. An unlisted type searches with NaN. The method reads DS.Results, so it
		/// returns data only after GetUnitData has given DS a value.
		/// </summary>
		private double[] loadPolyData(Generic.ePolyType unitType)
		{
			double searchedWater;
			Tuple<string, string> keys = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

			switch (unitType)
			{
				case Generic.ePolyType.HeatingCapacity:
					unitType = Generic.ePolyType.CoolingCapacity;
					searchedWater = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
						HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
					break;

				case Generic.ePolyType.HeatingAbsorbed:
					unitType = Generic.ePolyType.CoolingAbsorbed;
					searchedWater = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
						HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
					break;

				case Generic.ePolyType.TotalRecoveryCapacity:
					searchedWater = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(DS.Results.Recovery.InnerExchanger.InletTemperature, DS.Results.Recovery.InnerExchanger.OutletTemperature,
						RECOVERY_WATER_DT, DS.Results.Recovery.InnerExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
					break;

				case Generic.ePolyType.CoolingCapacity:
				case Generic.ePolyType.CoolingAbsorbed:
				case Generic.ePolyType.PartialRecoveryCapacity:
					searchedWater = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature,
						COOLING_GEO_WATER_DT, DS.Results.Cooling.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Cooling);
					break;

				default:
					searchedWater = double.NaN;
					break;
			}

			double[] pp = Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2,
				unitType, 0, searchedWater);
			return pp;
		}

		private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
		{
			// Takes the size and application from the engine's current code.
			return loadEnvelopes(unitConfig.GetKey("size"), unitConfig.GetKey("application"), operationMode);
		}
		private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode)
		{
			// unitVersion actually receives an application key. Generic.LoadEnvelopes always gets
			// eCalcWhere.Cooling in one argument and the requested mode in the other.
			return Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, Generic.eCalcWhere.Cooling, operationMode);
		}
	}
}
