/*
 * Selects and checks one chiller family, which Setup marks as air-condensed and cooling-only. One
 * of the two Init overloads binds a configuration engine, and Setup fixes the default and limit
 * temperatures. GetUnitData then parses the commercial code, loads database values, adds pump data
 * and runs the working-mode calculation in calcWorkingModes. The structure passed in by the caller
 * is kept and reused while the commercial code stays the same, so later calls only recalculate.
 * Envelopes, polynomials, diagrams and option searches are all keyed by the size, version, fan
 * group and application keys that the engine returns. When the engine is not linked, the methods
 * that receive a commercial code push it into the engine first.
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
	/// <summary>
	/// Init must run before the other members, because most of them read unitConfig and the
	/// temperature limits without a null check.
	/// </summary>
	internal class NSG_2205_CO : _Base
	{
		/// <summary>
		/// Chosen from the power_supply key in GetUnitData and passed to pump loading and to
		/// AirToWater, so it holds a real value only after a new code has been parsed.
		/// </summary>
		private int unitVolt;
		/// <summary>
		/// Set to 400 in every power_supply branch; it is passed to AirToWater next to unitVolt.
		/// </summary>
		private int nominalVolt;
		/// <summary>
		/// Checking makes UpdateCoolTBS and UpdateCoolTWout take their limits from the loaded
		/// envelopes; any other value keeps the fixed limits from Setup.
		/// </summary>
		private Generic.eSelectionType selType;
		/// <summary>
		/// ".UE" is stripped only from unitCode, which keys the database lookups, while the engine
		/// receives the full code. The engine binds to matches only in checking mode, and leaving
		/// it unlinked lets later calls overwrite its commercial code.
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
		/// The selection type is rebuilt by casting 1 or 0 from the engine's BindToMatches flag.
		/// Marking the engine linked means this class never writes a commercial code into it.
		/// </summary>
		public override void Init(ConfigEngine engine)
		{
			unitCode = engine.UnitCode.Replace(".UE", "");
			selType = (Generic.eSelectionType)(engine.BindToMatches ? 1 : 0);
			unitConfig = engine;
			isEngineLinked = true;
			Setup();
		}
		/// <summary>
		/// A new part_load object is created on every Init. The defaults set here feed the
		/// reference data; for example, the cooling inlet reference becomes 7 + 5 = 12 in
		/// GetUnitData.
		/// </summary>
		private void Setup()
		{
			base.part_load = new partLoad();
			COOLING_AIR_MIN = -10d;
			COOLING_AIR_MAX = 50d;
			COOLING_AIR = 35d;
			COOLING_WATER_OUT_MIN = -8d;
			COOLING_WATER_OUT_MAX = 23d;
			COOLING_WATER_OUT = 7d;
			COOLING_WATER_DT_MIN = 3.5d;
			COOLING_WATER_DT_MAX = 10d;
			COOLING_WATER_DT = 5d;
			RECOVERY_WATER_OUT_MIN = 40d;
			RECOVERY_WATER_OUT_MAX = 60d;
			RECOVERY_WATER_OUT = 45d;
			RECOVERY_WATER_DT_MIN = 3d;
			RECOVERY_WATER_DT_MAX = 15d;
			RECOVERY_WATER_DT = 5d;
			UnitInfo.Family = UnitInfos.Families.AirCondensed;
			UnitInfo.Type = UnitInfos.Types.CoolingOnly;
		}
		/// <summary>
		/// Returns false on a parse or load failure, on messages left after reuse, or on a failed
		/// recovery inlet check. Otherwise it returns true when the final structure's messages hold
		/// no errors.
		/// </summary>
		public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
		{
			// The same code as the last successful parse: no database access is needed, and only
			// the calculation is redone when requested.
			if (oldComCode == unitDS.CommercialCode)
			{
				if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
				if (CalculateToo)
				{
					unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
					// Any message left after the copy is handed to the caller, and the method
					// returns before recalculating.
					if (ke.Messages.Count > 0)
					{
						unitDS.Messages = ke.Messages;
						return false;
					}
				}
			}
			else
			{
				// From here on the caller's structure becomes the cache, and oldComCode is updated
				// before parsing; it is cleared again when parsing or loading fails, so the next
				// call with the same code retries.
				ke = unitDS;
				oldComCode = unitDS.CommercialCode;
				if (!isEngineLinked)
				{
					unitConfig.CommercialCode = ke.CommercialCode;
				}
				ke.UnitSize = unitConfig.GetKey("size");
				if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
				{
					oldComCode = string.Empty;
					return false;
				}
				ke.ClearData();
				ke.rateItaly = unitConfig.UnitRateIta;
				ke.rateForeign = unitConfig.UnitRateExp;
				// Codes "2" and "4" give 230, codes "5" and "9" give 500, and any other value
				// gives 400. The value chosen here is used by the pump list and by AirToWater.
				switch (unitConfig.GetKey("power_supply"))
				{
					case "2":
					case "4":
						unitVolt = 230;
						nominalVolt = 400;
						break;
					case "5":
					case "9":
						unitVolt = 500;
						nominalVolt = 400;
						break;
					default:
						unitVolt = 400;
						nominalVolt = 400;
						break;
				}
				// Each argument is a database version string built by BuildDbVersion from
				// configuration keys. The fourth argument is passed as an empty string when
				// heat_recovery has the value "°".
				if (!ke.LoadValues(unitConfig.GetKey("version"), Generic.BuildDbVersion(new string[] { unitConfig.GetKey("version"), unitConfig.GetKey("fan_group") }), Generic.BuildDbVersion(new string[] { unitConfig.GetKey("application"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing") }), unitConfig.IsValue("heat_recovery", "°") ? "" : Generic.BuildDbVersion(new string[] { unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version") }), unitConfig.GetKey("heat_recovery"), Generic.BuildDbVersion(new string[] { unitConfig.GetKey("version"), unitConfig.GetKey("coil") }), unitConfig.GetKey("version"), Generic.BuildDbVersion(new string[] { unitConfig.GetKey("version"), unitConfig.GetKey("fan_group") }), Generic.BuildDbVersion(new string[] { unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version") }), unitConfig.GetKey("version")))
				{
					oldComCode = string.Empty;
					return false;
				}
				ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
				// The inlet reference is the outlet default plus the design difference: 7 + 5 =
				// 12.
				ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
				ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
				// Becomes 0 when fan_group is "J"; otherwise it is element 0 of the generic
				// diagram with tags "0"/"0".
				ke.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0);
				// "i" is used for more than 10 air exchangers and "e" otherwise, and "_SP" is
				// appended when the technical space is not empty. For example, 12 exchangers with
				// a non-empty space give VBlock_QEi_SP.jpg.
				ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg", ke.GeneralData.Cooling.AirExchanger.Number > 10 ? "i" : "e", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
				// Runs after LoadValues because it adds pump currents and weights to the loaded
				// values. It runs before the overrides below, so those overrides also discard the
				// plumbing weight.
				loadPlumbingData();
				// For coil options "R", "S" and "V", the weights are zeroed and the gas and oil
				// charges are cleared to null; fan_group "J" below zeroes only the weights.
				if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V"))
				{
					ke.GeneralData.Weight_empty = 0;
					ke.GeneralData.Weight_working = 0;
					ke.GeneralData.CoolingCircuit.GasCharge = null;
					ke.GeneralData.CoolingCircuit.OilCharge = null;
				}
				if (unitConfig.IsValue("fan_group", "J"))
				{
					ke.GeneralData.Weight_empty = 0;
					ke.GeneralData.Weight_working = 0;
				}
			}
			// Runs for both the reused and the freshly parsed path.
			if (CalculateToo)
			{
				if (unitConfig.IsValue("heat_recovery", "D") && (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z")))
				{
					// A recovery inlet temperature below 35 puts a message on the caller's
					// structure and returns before calcWorkingModes. At 35 or above, a note is
					// attached to the recovery results instead.
					if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35d)
					{
						unitDS.Messages.Add(new global::zentaVio.Generic.CalculationMessage
						{
							where = global::zentaVio.Generic.eCalcWhere.Recovery,
							message = global::zentaVio.Generic.eCalcMessages.TooLowInletTemp_Recovery
						});
						return false;
					}
					ke.Results.Recovery.Messages.Add(new Tuple<Generic.ResourceManagers, string>(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
				}
				calcWorkingModes();
			}
			// The caller's reference always ends up on the kept structure, whether or not it was
			// recalculated.
			unitDS = ke;
			return !ke.Messages.HasErrors();
		}
		/// <summary>
		/// Returns the model key and a version key. For cooling, the version key joins version and
		/// fan_group; for other modes it is the bare version. An empty pair is returned before Init
		/// or when an unlinked engine fails to parse the code, and for an unlinked engine this call
		/// also replaces the engine's commercial code.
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
			string arg = unitConfig.GetKey("model");
			string arg2 = unitConfig.GetKey("version");
			if (mode == partLoad.OperatingMode.Cooling)
			{
				arg2 = Generic.BuildDbVersion(new string[] { unitConfig.GetKey("version"), unitConfig.GetKey("fan_group") });
			}
			return Tuple.Create(arg, arg2);
		}
		/// <summary>
		/// Expects at least three controls in a fixed order: air temperature, cooling water outlet,
		/// then recovery water outlet.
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
		/// <summary>
		/// A linked engine holding a different code falls back to the base implementation, and the
		/// given parameters are dropped in favour of an empty array.
		/// </summary>
		public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
		{
			if (!isEngineLinked)
			{
				unitConfig.CommercialCode = commercialCode;
			}
			if (unitConfig.CommercialCode == commercialCode)
			{
				return loadEnvelopes(mode);
			}
			return base.GetEnvelopes(commercialCode, mode, System.Array.Empty<double>());
		}
		/// <summary>
		/// Returns nothing unless "air_chiller" is requested. Each database row (size, version) is
		/// then tried with every fan group. For each fan group, only the first application that
		/// passes the configuration check is added, and only if its cooling envelope covers the
		/// reference outlet water temperature.
		/// </summary>
		public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
		{
			List<Tuple<string, string>> result = new List<Tuple<string, string>>();
			if (!searchedKeys.Contains("air_chiller"))
			{
				return result;
			}
			List<string> list = new List<string>();
			if (searchedKeys.Contains("version-standard"))
			{
				list.Add("°");
			}
			if (searchedKeys.Contains("version-highefficiency"))
			{
				list.Add("A");
				list.Add("U");
			}
			if (searchedKeys.Contains("version-lownoise-standard"))
			{
				list.Add("L");
			}
			if (searchedKeys.Contains("version-lownoise-highefficiency"))
			{
				list.Add("E");
				list.Add("N");
			}
			// The version letters are converted into the database version format before the range
			// search.
			for (int i = 0; i < list.Count; i++)
			{
				list[i] = Generic.BuildDbVersion(new string[] { list[i] });
			}
			Tuple<int, int> tuple = new Tuple<int, int>(0, 0);
			// The capacity window applies the tolerance in percent and truncates to int. For
			// example, 100 asked with 10 gives (90, 110); with nothing asked the window stays (0,
			// 0).
			if (referenceDS.Results.Cooling.Capacity_Asked > 0)
			{
				tuple = new Tuple<int, int>((int)((double)referenceDS.Results.Cooling.Capacity_Asked * (1.0 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)), (int)((double)referenceDS.Results.Cooling.Capacity_Asked * (1.0 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)));
			}
			DataTable dataTable = Generic.FindUnitRange(unitCode, list.ToArray(), tuple);
			if (dataTable == null || dataTable.Rows.Count == 0)
			{
				return result;
			}
			// The option list is edited in place on every pass, so any keys not overwritten keep
			// the values of the engine's current configuration.
			List<string> chosenOptions = unitConfig.GetChosenOptions();
			bool flag = false;
			foreach (DataRow dataRow in dataTable.Rows)
			{
				chosenOptions[0] = dataRow["Size"].ToString();
				chosenOptions[unitConfig.GetKeyIndex("version")] = dataRow["Version"].ToString();
				foreach (string text in unitConfig.GetKeyOptionList("fan_group"))
				{
					// Resetting the flag for each fan group limits each size, version and fan
					// group combination to at most one result.
					flag = false;
					chosenOptions[unitConfig.GetKeyIndex("fan_group")] = text;
					foreach (string text2 in unitConfig.GetKeyOptionList("application"))
					{
						if (!flag)
						{
							chosenOptions[unitConfig.GetKeyIndex("application")] = text2;
							if (unitConfig.CheckConfiguration(chosenOptions) && loadEnvelopes(chosenOptions[unitConfig.GetKeyIndex("size")], Generic.BuildDbVersion(new string[] { chosenOptions[unitConfig.GetKeyIndex("application")], chosenOptions[unitConfig.GetKeyIndex("version")], chosenOptions[unitConfig.GetKeyIndex("fan_group")] }), global::zentaVio.Generic.eCalcWhere.Cooling).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
							{
								// Each result pairs the unit code with the unit name followed by
								// all chosen option values concatenated.
								result.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", chosenOptions.ToArray())));
								flag = true;
							}
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// True when fan_group is "J" or version is "L", "E" or "N".
		/// </summary>
		public override bool hasFanSpeedControl()
		{
			if (!unitConfig.IsValue("fan_group", "J"))
			{
				if (!unitConfig.IsValue("version", "L") && !unitConfig.IsValue("version", "E"))
				{
					return unitConfig.IsValue("version", "N");
				}
				return true;
			}
			return true;
		}
		/// <summary>
		/// DCPXon comes from the last calcWorkingModes run. hasCurve can only be true when
		/// hasDiagram is true, and a plumbing value of "00" passes null instead of the "plumbing"
		/// tag.
		/// </summary>
		public override Document.Paragraph[] TechnicalDocument(string language = null)
		{
			if (ke == null || unitConfig == null)
			{
				return null;
			}
			bool hasDiagram = !unitConfig.IsValue("fan_group", "J") && (DCPXon || unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N"));
			bool hasCurve = DCPXon && !unitConfig.IsValue("fan_group", "J") && !unitConfig.IsValue("version", "L") && !unitConfig.IsValue("version", "E") && !unitConfig.IsValue("version", "N");
			return Generic.GetTechnicalDocument(language, unitConfig, "model", hasDiagram, hasCurve, false, ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature, ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(), unitConfig.IsValue("plumbing", "00") ? null : "plumbing", ke.Results.Cooling.Pumps.Count, ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity, mSystem_converter);
		}
		/// <summary>
		/// Produces notes only when warningOnly is true; otherwise the list is returned empty. It
		/// reads results from the last calculation, for example an outlet temperature above 15 or
		/// air below -10.
		/// </summary>
		public override List<Document.baseElement> GetNotes(bool warningOnly, string language = null)
		{
			List<Document.baseElement> list = new List<Document.baseElement>();
			if (ke == null)
			{
				return list;
			}
			if (warningOnly)
			{
				if (unitConfig.IsValue("fan_group", "M"))
				{
					list.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_OversizedFanWithoutHeads", language)));
				}
				if (ke.Results.Cooling.WaterExchanger.OutletTemperature > 15d)
				{
					list.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_thermostaticValve", language)));
				}
				if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
				{
					list.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_valveX", language)));
				}
				if (unitConfig.IsValue("heat_recovery", "D") && (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z")))
				{
					list.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
				}
				if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
				{
					list.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
				}
				if (DCPXon)
				{
					list.Add(new Document.FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
				}
				if (ke.Results.Cooling.AirExchanger.DryTemperature < -10.0)
				{
					list.Add(new Document.FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
				}
				if (unitConfig.IsValue("heat_recovery", "T") && !unitConfig.IsValue("plumbing", "00"))
				{
					list.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_TotalRecoveryAndHydronicKit", language)));
				}
			}
			return list;
		}
		/// <summary>
		/// The mode argument is not used. Any exception from the lookup yields an empty array, so
		/// callers must check the length before indexing.
		/// </summary>
		public override double[] GetGenericDiagram(string mainTag, string subTag, Generic.eCalcWhere mode = Generic.eCalcWhere.None)
		{
			double[] result;
			string version = Generic.BuildDbVersion(new string[] { unitConfig.GetKey("version"), unitConfig.GetKey("fan_group") });
			try
			{
				result = Generic.LoadGenericDiagram_NoCatch(unitCode, unitConfig.GetKey("size"), version, mainTag, subTag);
			}
			catch (Exception)
			{
				result = new double[0];
			}
			return result;
		}
		/// <summary>
		/// The value is rounded to 5 decimals before the range test. In checking mode the limits
		/// are the envelopes' Y extremes, and LINQ Min and Max throw when no envelope is loaded.
		/// With heat_recovery "T" the minimum becomes 0, so -5 falls outside 0..50 and is reset to
		/// 35.
		/// </summary>
		private void UpdateCoolTBS(control_item tbox)
		{
			double num = COOLING_AIR_MIN;
			double num2 = COOLING_AIR_MAX;
			double result = COOLING_AIR;
			double num3 = Math.Round(tbox.value, 5);
			if (selType == Generic.eSelectionType.Checking)
			{
				List<Envelope> list = loadEnvelopes(Generic.eCalcWhere.Cooling);
				num = list.Min((Envelope envelope) => envelope.MinY());
				num2 = list.Max((Envelope envelope) => envelope.MaxY());
			}
			if (unitConfig.IsValue("heat_recovery", "T"))
			{
				num = 0.0;
			}
			if (num3 < num || num3 > num2)
			{
				tbox.value = result;
			}
			tbox.minimum_value = num;
			tbox.maximum_value = num2;
		}
		/// <summary>
		/// In checking mode the limits are the envelopes' X extremes, and the default of 7 is
		/// lowered to the maximum when it lies above it. For example, with a maximum of 5, an
		/// out-of-range value is reset to 5.
		/// </summary>
		private void UpdateCoolTWout(control_item tbox)
		{
			double xmin = COOLING_WATER_OUT_MIN;
			double xmax = COOLING_WATER_OUT_MAX;
			double num = COOLING_WATER_OUT;
			double num2 = Math.Round(tbox.value, 5);
			if (selType == Generic.eSelectionType.Checking)
			{
				List<Envelope> list = loadEnvelopes(Generic.eCalcWhere.Cooling);
				xmin = list.Min((Envelope envelope) => envelope.MinX());
				xmax = list.Max((Envelope envelope) => envelope.MaxX());
				if (num > xmax)
				{
					num = xmax;
				}
			}
			if (num2 < xmin || num2 > xmax)
			{
				tbox.value = num;
			}
			tbox.minimum_value = xmin;
			tbox.maximum_value = xmax;
		}
		/// <summary>
		/// No envelopes are used here. Heat recovery "D" caps the maximum at 55, so 58 is reset to
		/// the default of 45.
		/// </summary>
		private void UpdateRecTwRange(control_item tbox)
		{
			double num = RECOVERY_WATER_OUT_MIN;
			double xmax = RECOVERY_WATER_OUT_MAX;
			double num2 = RECOVERY_WATER_OUT;
			double num3 = Math.Round(tbox.value, 5);
			if (unitConfig.IsValue("heat_recovery", "D"))
			{
				xmax = 55.0;
			}
			if (num3 < num || num3 > xmax)
			{
				tbox.value = num2;
			}
			tbox.minimum_value = num;
			tbox.maximum_value = xmax;
		}
		/// <summary>
		/// The cooling description is always filled. The recovery description is filled only when
		/// recovery is requested, and otherwise it is still passed with its default values.
		/// </summary>
		private void calcWorkingModes()
		{
			AirToWater.UnitInfo unitInfo = new AirToWater.UnitInfo();
			AirToWater.UnitInfo unitInfo2 = new AirToWater.UnitInfo();
			unitInfo.WaterOut_temperature = COOLING_WATER_OUT;
			unitInfo.DT = COOLING_WATER_DT;
			unitInfo.DT_min = COOLING_WATER_DT_MIN;
			unitInfo.DT_max = COOLING_WATER_DT_MAX;
			unitInfo.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
			unitInfo.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
			unitInfo.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
			unitInfo.Capacity = ke.GeneralData.Cooling.Capacity;
			unitInfo.Power = ke.GeneralData.Cooling.Power;
			unitInfo.Current = ke.GeneralData.Cooling.Current;
			unitInfo.Air_temperature = COOLING_AIR;
			// The coefficients are loaded for the current air dry temperature in the results, so
			// the requested conditions must be in place before this runs.
			unitInfo.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
			unitInfo.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
			unitInfo.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
			if (ke.Results.Recovery.ToDo)
			{
				if (unitConfig.IsValue("heat_recovery", "D"))
				{
					unitInfo2.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
					// Recovery is evaluated again after its coefficients are loaded: air below 20
					// turns it off for this run, which GetNotes then reports.
					ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20.0;
				}
				else
				{
					unitInfo2.coeff_capacity = loadPolyData(Generic.ePolyType.TotalRecoveryCapacity);
					unitInfo2.coeff_power = loadPolyData(Generic.ePolyType.TotalRecoveryAbsorbed);
				}
				unitInfo2.Capacity = ke.GeneralData.Recovery.Capacity;
				unitInfo2.Power = ke.GeneralData.Recovery.Power;
				unitInfo2.WaterOut_temperature = RECOVERY_WATER_OUT;
				unitInfo2.DT = RECOVERY_WATER_DT;
				unitInfo2.DT_min = RECOVERY_WATER_DT_MIN;
				unitInfo2.DT_max = RECOVERY_WATER_DT_MAX;
				unitInfo2.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
				unitInfo2.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
				unitInfo2.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
			}
			AirToWater airToWater = new AirToWater(unitInfo, null, null, unitInfo2, nominalVolt, unitVolt, ke.CalculationRule);
			airToWater.IsVBlock = true;
			airToWater.SkipStatusOnErrors = SkipStatusOnErrors;
			airToWater.Run(ke);
			// Stored for TechnicalDocument and GetNotes, which read it later.
			DCPXon = airToWater.IsDCPactive;
			ke.Messages.AddRange(airToWater.Messages);
			// With no calculation mode, the part-load analysis and IPLV are skipped.
			if (CalculationMode == SelectionCalculationMode.None)
			{
				return;
			}
			Tuple<string, string> tuple = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
			// The energy analysis runs only when cooling succeeded and part-load data exists for
			// these search keys.
			if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), tuple.Item1, tuple.Item2, partLoad.OperatingMode.Cooling))
			{
				airToWater.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, tuple.Item1, tuple.Item2, COOLING_WATER_DT, 1.0, double.NaN);
			}
			if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
			{
				// A first part-load point with zero water difference takes the full-load flow.
				if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0.0)
				{
					ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
				}
				part_load.Calculate(unitCode, unitConfig.GetKey("size"), tuple.Item1, tuple.Item2, ke.Results.Cooling.PartLoadData, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, 1.0, ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling, ke.CalculationRule);
				// A 100 % point is overwritten with the full-load capacity, power and ratio, so it
				// matches the main results exactly.
				if (ke.Results.Cooling.PartLoadData[0].Load == 100.0)
				{
					ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
					ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
					ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
				}
			}
			// Computed whenever the mode is not None, even if cooling failed, using the AHRI rule
			// constant for 50 Hz.
			ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), tuple.Item1, tuple.Item2, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), Generic.AHRI_RULE_FOR_50HZ);
		}
		/// <summary>
		/// Picks the temperature and search keys for each polynomial type. Cooling and partial
		/// recovery use the air dry temperature, while water exchanger and total recovery types use
		/// the recovery outlet temperature. Any other type passes NaN and empty keys.
		/// </summary>
		private double[] loadPolyData(Generic.ePolyType unitType)
		{
			double dryTemperature;
			Tuple<string, string> tuple;
			switch (unitType)
			{
				case Generic.ePolyType.CoolingCapacity:
				case Generic.ePolyType.CoolingAbsorbed:
					dryTemperature = ke.Results.Cooling.AirExchanger.DryTemperature;
					tuple = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
					break;
				case Generic.ePolyType.PartialRecoveryCapacity:
					dryTemperature = ke.Results.Cooling.AirExchanger.DryTemperature;
					tuple = PolynomialSearchKeys(partLoad.OperatingMode.Air_Recovery, unitConfig.CommercialCode);
					break;
				case Generic.ePolyType.WaterExchangerCapacity:
				case Generic.ePolyType.WaterExchangerDP:
				case Generic.ePolyType.TotalRecoveryCapacity:
				case Generic.ePolyType.TotalRecoveryAbsorbed:
					dryTemperature = ke.Results.Recovery.WaterExchanger.OutletTemperature;
					tuple = PolynomialSearchKeys(partLoad.OperatingMode.Water_Recovery, unitConfig.CommercialCode);
					break;
				default:
					dryTemperature = double.NaN;
					tuple = Tuple.Create(string.Empty, string.Empty);
					break;
			}
			return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), tuple.Item1, tuple.Item2, unitType, 0, dryTemperature);
		}
		/// <summary>
		/// Plumbing "00" returns at once, so no pumps are loaded and no pump mismatch message is
		/// added.
		/// </summary>
		private void loadPlumbingData()
		{
			if (unitConfig.IsValue("plumbing", "00"))
			{
				return;
			}
			ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing"), unitVolt);
			foreach (pumpData pumpData in ke.Results.Cooling.Pumps)
			{
				// A pump's maximum current is added only to FLA and LRA values that are already
				// positive, so zero ratings stay zero.
				if (ke.GeneralData.Electrics.FLA > 0.0)
				{
					ke.GeneralData.Electrics.FLA += pumpData.MaximumInputCurrent;
				}
				if (ke.GeneralData.Electrics.LRA > 0.0)
				{
					ke.GeneralData.Electrics.LRA += pumpData.MaximumInputCurrent;
				}
			}
			// Only weights that are already positive get the plumbing additions; zeros stay zero.
			bool flag = ke.GeneralData.Weight_empty > 0;
			bool flag2 = ke.GeneralData.Weight_working > 0;
			try
			{
				double[] array = Generic.LoadGenericDiagram_NoCatch(unitCode, string.Empty, string.Empty, "50", unitConfig.GetKey("plumbing"));
				if (flag)
				{
					ke.GeneralData.Weight_empty += (int)array[0];
				}
				if (flag2)
				{
					ke.GeneralData.Weight_working += (int)array[1];
				}
				// With two water exchangers and two circuits, the same additions are applied
				// twice; for example, 1000 empty plus 50 gives 1100. With three circuits, elements
				// 2 and 3 are added instead.
				if (ke.GeneralData.WaterExchanger.Number == 2 && ke.GeneralData.CoolingCircuit.CircuitNumber == 2)
				{
					if (flag)
					{
						ke.GeneralData.Weight_empty += (int)array[0];
					}
					if (flag2)
					{
						ke.GeneralData.Weight_working += (int)array[1];
					}
				}
				if (ke.GeneralData.WaterExchanger.Number == 2 && ke.GeneralData.CoolingCircuit.CircuitNumber == 3)
				{
					if (flag)
					{
						ke.GeneralData.Weight_empty += (int)array[2];
					}
					if (flag2)
					{
						ke.GeneralData.Weight_working += (int)array[3];
					}
				}
			}
			catch (Exception)
			{
				// Any failure, including a diagram that is too short, sets both weights to zero.
				ke.GeneralData.Weight_empty = 0;
				ke.GeneralData.Weight_working = 0;
			}
			// The message is not clearable, so it stays in the results.
			if (!ke.Results.hasPumps())
			{
				ke.Messages.Add(new global::zentaVio.Generic.CalculationMessage
				{
					message = global::zentaVio.Generic.eCalcMessages.PumpMissedMatch,
					Clearable = false
				});
			}
		}
		private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
		{
			// The envelope version joins the application, version and fan_group keys.
			return loadEnvelopes(unitConfig.GetKey("size"), Generic.BuildDbVersion(new string[] { unitConfig.GetKey("application"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group") }), operationMode);
		}
		private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode)
		{
			List<Envelope> list = Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode);
			// With heat recovery "D", the envelope tagged "dcp" is merged into the first standard
			// envelope and removed, but only when both exist.
			if (unitConfig.IsValue("heat_recovery", "D"))
			{
				Envelope envelope = list.Find((Envelope env) => env.Tag == "dcp");
				Envelope envelope2 = list.Find((Envelope env) => env.Type == Envelope.EnvelopeType.Standard);
				if (envelope2 != null && envelope != null)
				{
					envelope2.MergeWith(envelope);
					list.Remove(envelope);
				}
			}
			return list;
		}
		/// <summary>
		/// Type indexes the row of the generic diagram; fan_group "J" always returns 0 without a
		/// lookup.
		/// </summary>
		private double GetEfficiencyRatio(int type)
		{
			if (unitConfig.IsValue("fan_group", "J"))
			{
				return 0.0;
			}
			return Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), "0", "0")[type];
		}
		/// <summary>
		/// Holds the last parsed code; GetUnitData compares it with the incoming code to decide
		/// whether the kept structure can be reused.
		/// </summary>
		private string oldComCode = string.Empty;
	}
}
