/*
 * Sizes and calculates one family of ducted, cooling-only air-cooled chillers for the selection
 * engine, on top of _Base. Either Init overload must run first: it binds a ConfigEngine, and Setup
 * resets the default temperatures and limits. GetUnitData caches the loaded unit in ke, keyed by
 * the commercial code held in oldComCode, and reloads only when that code changes. When a
 * calculation is requested, calcWorkingModes builds the cooling and recovery inputs, runs
 * AirToWater on ke, then adds part-load results and IPLV. The other overrides read the same
 * unitConfig and ke for UI limits, envelopes, unit search, the technical document and notes.
 */
using Aldenex.ChillerSelector;
using Aldenex.Configurator;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static Aldenex.ChillerSelector.AirToWater;
using static Aldenex.ChillerSelector.partLoad;
using static zentaVio.Generic;

namespace Selection.air_to_water
{
	/// <summary>
	/// NLC
	/// </summary>
	class NLC_1508_CO : _Base
	{
		/// <summary>
		/// Both voltages are set to 400 each time a new commercial code is loaded in GetUnitData.
		/// unitVolt selects the pump list, and both are passed to the AirToWater calculation.
		/// </summary>
		private int unitVolt;
		private int nominalVolt;


		#region - object properties -
		/// <summary>
		/// Checking or Selection. In Checking mode the UpdateCool* and UpdateAirHeads methods take
		/// their limits from the unit's envelopes and diagram instead of the fixed ranges set in
		/// Setup.
		/// </summary>
		private eSelectionType selType;
		/// <summary>
		/// Reset to zero by loadPlumbingData and added to the active pump count passed to
		/// TechnicalDocument.
		/// </summary>
		private int standby_pumps;
		#endregion

		#region - methods/functions -
		/// <summary>
		/// Builds a private, unlinked engine, so later calls push their own commercial code into it
		/// before reading keys. BindToMatches is true only for Checking.
		/// </summary>
		public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
		{
			// Only the database key unitCode loses ".UE"; the ConfigEngine still receives the full
			// unit_code.
			unitCode = unit_code.Replace(".UE", "");
			selType = sel_type;
			unitConfig = new ConfigEngine(unit_code);
			unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
			unitConfig.CommercialCode = commercial_code;
			isEngineLinked = false;

			Setup();
		}

		/// <summary>
		/// Adopts an engine owned elsewhere and derives the selection type back from its
		/// BindToMatches flag. isEngineLinked stops this class from overwriting the engine's
		/// CommercialCode in the methods below.
		/// </summary>
		public override void Init(ConfigEngine engine)
		{
			unitCode = engine.UnitCode.Replace(".UE", "");
			selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selection;
			unitConfig = engine;
			isEngineLinked = true;

			Setup();
		}

		/// <summary>
		/// Called by both Init overloads. It creates a fresh partLoad and resets the default °C
		/// values and ranges read by the UI updaters and calcWorkingModes.
		/// </summary>
		private void Setup()
		{
			part_load = new partLoad();
			
			COOLING_AIR_MIN = -10d;
			COOLING_AIR_MAX = 44d;
			COOLING_AIR = 35d;
			COOLING_WATER_OUT_MIN = -10d;
			COOLING_WATER_OUT_MAX = 18d;
			COOLING_WATER_OUT = 7d;
			COOLING_WATER_DT_MIN = 3d;
			COOLING_WATER_DT_MAX = 10d;
			COOLING_WATER_DT = 5d;
			RECOVERY_WATER_OUT_MIN = 35d;
			RECOVERY_WATER_OUT_MAX = 55d;
			RECOVERY_WATER_OUT = 45d;
			RECOVERY_WATER_DT_MIN = 3d;
			RECOVERY_WATER_DT_MAX = 15d;
			RECOVERY_WATER_DT = 5d;

			UnitInfo.Family = Calculator.UnitInfos.Families.AirCondensed;
			UnitInfo.Type = Calculator.UnitInfos.Types.CoolingOnly;
			UnitInfo.IsDucted = true;
			UnitInfo.HasAirStaticPressure = true;
		}

		/// <summary>
		/// When unitDS carries the cached code, unitDS is merged into ke and any messages then on
		/// ke abort the call. Otherwise ke is reloaded from the database. Returns false on a parse
		/// error, a LoadValues failure or a too-low recovery inlet; otherwise true unless ke holds
		/// error messages.
		/// </summary>
		public override bool GetUnitData(ref Calculator.sAWchiller unitDS, bool CalculateToo = true)
		{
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
				ke = unitDS;
				// oldComCode is updated before loading. If parsing or LoadValues fails, it is
				// cleared so the next call with the same code loads again.
				oldComCode = unitDS.CommercialCode;
				if (!isEngineLinked)
				{
					unitConfig.CommercialCode = ke.CommercialCode;
				}
				// UnitSize is read before the parse check below, so it is set even when that check
				// fails.
				ke.UnitSize = unitConfig.GetKey("size");
				Tuple<List<string>, string, ConfigEngine.MessageTypes> messages = unitConfig.Message;
				if (messages.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
				{
					oldComCode = string.Empty;
					return false;
				}

				ke.ClearData();
				ke.rateItaly = unitConfig.UnitRateIta;
				ke.rateForeign = unitConfig.UnitRateExp;
				unitVolt = 400;
				nominalVolt = 400;
				// Most arguments are the version key alone. Two are version+plumbing, and the
				// fourth is empty when heat_recovery is "°" or else
				// heat_recovery+version+plumbing.
				if (!ke.LoadValues(unitConfig.GetKey("version"),
											unitConfig.GetKey("version"),
											BuildDbVersion(new string[] { unitConfig.GetKey("version"), unitConfig.GetKey("plumbing") }),
											unitConfig.IsValue("heat_recovery", "°") ? "" : BuildDbVersion(new string[] { unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing") }),
											unitConfig.GetKey("heat_recovery"),
											unitConfig.GetKey("version"),
											unitConfig.GetKey("version"),
											unitConfig.GetKey("version"),
											BuildDbVersion(new string[] { unitConfig.GetKey("version"), unitConfig.GetKey("plumbing") }),
											unitConfig.GetKey("version")))
				{
					oldComCode = string.Empty;
					return false;
				}

				// With the Setup defaults, the reference inlet water is 7 + 5 = 12 and the outlet
				// is 7.
				ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
				ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
				ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
				ke.GeneralData.Cooling.AirExchanger.Efficiency = 0.62;

				// Index 0 is read as nominal and index 1 as maximum static pressure.
				// UpdateAirHeads makes the same call to set the air head limits.
				double[] data = LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), "50", "0");
				ke.GeneralData.Cooling.AirExchanger.NominalStaticPressure = data[0];
				ke.GeneralData.Cooling.AirExchanger.MaximumStaticPressure = data[1];

				// Gives "NLC.jpg" when the technical space is empty, otherwise "NLC_SP.jpg".
				ke.GeneralData.Dimensions.DrawingName = $"NLC{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
				// Must follow LoadValues, because it adds pump currents onto the FLA and LRA
				// values just loaded.
				loadPlumbingData();
			}


			// Reached for both cached and freshly loaded codes, so every calculating call
			// recalculates.
			if (CalculateToo)
			{
				// For heat_recovery "D" with application Y or Z, a recovery inlet of 34.9 fails
				// with the message put on unitDS. An inlet of 35 passes and only attaches a note
				// to the recovery results.
				if (unitConfig.IsValue("heat_recovery", "D"))
				{
					if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z")) // 990408 - Condensed + Heat Recovery not possible below 35C (in)
					{
						if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
						{
							unitDS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Recovery, message = eCalcMessages.TooLowInletTemp_Recovery });
							return false;
						}
						ke.Results.Recovery.Messages.Add(new Tuple<ResourceManagers, string>(ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
					}
				}
				calcWorkingModes();
			}


			// unitDS ends up holding ke even when CalculateToo is false.
			unitDS = ke;
			return !ke.Messages.HasErrors();
		}

		/// <summary>
		/// Returns the (model, version) pair used as the polynomial and part-load key. The pair is
		/// empty before Init or when an unlinked engine cannot parse the code.
		/// </summary>
		public override Tuple<string, string> PolynomialSearchKeys(OperatingMode mode, string commercialCode)
		{
			if (unitCode == null || unitConfig == null)
			{
				return new Tuple<string, string>(string.Empty, string.Empty);
			}
			if (!isEngineLinked)
			{
				unitConfig.CommercialCode = commercialCode;
				if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
				{
					return new Tuple<string, string>(string.Empty, string.Empty);
				}
			}

			string model = unitConfig.GetKey("model");
			string version = unitConfig.GetKey("version");


			return new Tuple<string, string>(model, version);
		}

		/// <summary>
		/// ctrls[0] is always the air head control. When more controls are passed, index 1 is the
		/// air dry-bulb temperature and index 2 the outlet water temperature.
		/// </summary>
		public override void UpdateOptions(string commercial_code, List<Calculator.control_item> ctrls)
		{
			if (!isEngineLinked)
			{
				unitConfig.CommercialCode = commercial_code;
			}
			UpdateAirHeads(ctrls[0]);
			if (ctrls.Count == 1) return;

			UpdateCoolTBS(ctrls[1]);
			UpdateCoolTWout(ctrls[2]);
		}

		/// <summary>
		/// An unlinked engine is set to commercialCode first, so its own envelopes are returned. A
		/// linked engine gets them only if its code already matches; otherwise the base method is
		/// called with no parameters.
		/// </summary>
		public override List<Calculator.Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
		{
			if (!isEngineLinked)
			{
				unitConfig.CommercialCode = commercialCode;
			}

			if (unitConfig.CommercialCode == commercialCode)
			{
				return loadEnvelopes(mode);
			}

			return base.GetEnvelopes(commercialCode, mode, Array.Empty<double>());
		}

		/// <summary>
		/// Returns pairs of (UnitCode, UnitName plus the concatenated options). The list is empty
		/// unless "air_chiller" and at least one version key are searched and the database returns
		/// rows.
		/// </summary>
		public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, Calculator.sAWchiller referenceDS)
		{
			List<Tuple<string, string>> rList = new List<Tuple<string, string>>();
			DataTable dt;
			List<string> searchedVersions = new List<string>();
			Tuple<int, int> coolingCapacityRange = new Tuple<int, int>(0, 0);


			if (!searchedKeys.Contains("air_chiller"))
			{
				return rList;
			}

			if (searchedKeys.Contains("version-standard"))
			{
				searchedVersions.Add("°");
			}
			if (searchedKeys.Contains("version-highefficiency"))
			{
				searchedVersions.Add("A");
			}
			if (searchedKeys.Contains("version-lownoise-highefficiency"))
			{
				searchedVersions.Add("E");
			}
			if (searchedVersions.Count == 0)
			{
				return rList;
			}
			for (int i = 0; i < searchedVersions.Count; i++)
			{
				searchedVersions[i] = BuildDbVersion(new string[] { searchedVersions[i] });
			}

			// Example: 100 asked with a tolerance of 10 gives (int)90.0 = 90 and
			// (int)110.00000000000001 = 110. With nothing asked the range stays (0, 0).
			if (referenceDS.Results.Cooling.Capacity_Asked > 0)
			{
				coolingCapacityRange = new Tuple<int, int>((int)(referenceDS.Results.Cooling.Capacity_Asked * (1.00 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.00))),
														(int)(referenceDS.Results.Cooling.Capacity_Asked * (1.00 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.00)));
			}
			dt = zentaVio.Generic.FindUnitRange(unitCode, searchedVersions.ToArray(), coolingCapacityRange);
			if (dt == null || dt.Rows.Count == 0)
			{
				return rList;
			}

			// opt is the currently chosen option list, overwritten in place for each candidate.
			// Slots other than size, version, fan_group and application keep their current
			// choices.
			List<string> opt = unitConfig.GetChosenOptions();
			bool recordFound = false;
			foreach (DataRow dr in dt.Rows)
			{
				opt[0] = dr["Size"].ToString();
				opt[unitConfig.GetKeyIndex("version")] = dr["Version"].ToString();
				// recordFound resets per fan option, so each size/version/fan adds at most the
				// first application that passes CheckConfiguration and whose cooling envelopes
				// cover the requested outlet water on the X axis. If applications A and B both
				// qualify, only A is added.
				foreach (string fan in unitConfig.GetKeyOptionList("fan_group"))
				{
					recordFound = false;
					opt[unitConfig.GetKeyIndex("fan_group")] = fan;
					foreach (string app in unitConfig.GetKeyOptionList("application"))
					{
						if (!recordFound)
						{
							opt[unitConfig.GetKeyIndex("application")] = app;
							if (!unitConfig.CheckConfiguration(opt))
							{
								continue;
							}
							List<Calculator.Envelope> envs = loadEnvelopes(opt[unitConfig.GetKeyIndex("size")],
																			BuildDbVersion(new string[] { opt[unitConfig.GetKeyIndex("application")], opt[unitConfig.GetKeyIndex("version")] }),
																			eCalcWhere.Cooling);
							if (envs.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
							{
								rList.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", opt.ToArray())));
								recordFound = true;
							}
						}
					}
				}
			}

			return rList;
		}


		/// <summary>
		/// Always reports fan speed control for this family.
		/// </summary>
		public override bool hasFanSpeedControl()
		{
			return true;
		}

		/// <summary>
		/// Returns null until a unit has been loaded. The pump figure is active plus standby pumps,
		/// and plumbing "00" passes a null plumbing detail key.
		/// </summary>
		public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
		{
			if (ke == null || unitConfig == null)
			{
				return null;
			}

			return zentaVio.Generic.GetTechnicalDocument(language,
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
													unitConfig.IsValue("plumbing", "00") ? null : "plumbing", //434741 - Std version plumbing detail returns another value compared to other versions
													ke.Results.Cooling.Pumps.Count + standby_pumps,
													ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
													ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
													ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
													ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
													mSystem_converter);
		}

		/// <summary>
		/// Adds the single operating-field alert only when warningOnly is set and the unit has the
		/// same heat_recovery "D" / application Y or Z combination that GetUnitData checks.
		/// </summary>
		public override List<baseElement> GetNotes(bool warningOnly, string language = null)
		{
			List<baseElement> notes = new List<baseElement>();
			if (ke == null)
			{
				return notes;
			}

			if (warningOnly && unitConfig.IsValue("heat_recovery", "D"))
			{
				if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z")) // 990408 - Condensed + Heat Recovery not possible below 35C (in)
				{
					notes.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_checkOperatingField", language)));
				}
			}

			return notes;
		}
		#endregion

		#region - private methods / functions -

		/// <summary>
		/// Starts empty and is compared with the incoming commercial code in GetUnitData to decide
		/// whether ke must be reloaded.
		/// </summary>
		private string oldComCode = string.Empty;

		/// <summary>
		/// Method for setting the cooling air temperature limits of this chiller. If this method is called when not in selection mode
		/// it corrects the value inside the drop down field when different than allowed.
		/// </summary>
		/// <param name="tbox">Drop down box object to update.</param>
		private void UpdateCoolTBS(Calculator.control_item tbox)
		{
			// In Checking mode the limits come from the Y axis of the cooling envelopes. Rounding
			// to 5 decimals keeps float noise from forcing a reset, and a value of 46 against a
			// maximum of 44 is reset to 35.
			double min = COOLING_AIR_MIN;
			double max = COOLING_AIR_MAX;
			double d_def = COOLING_AIR;
			double d_value = Math.Round(tbox.value, 5);

			if (selType == eSelectionType.Checking)
			{
				List<Calculator.Envelope> env = loadEnvelopes(eCalcWhere.Cooling);
				min = env.Min(envelope => envelope.MinY());
				max = env.Max(envelope => envelope.MaxY());
			}

			// Applied after the envelope limits, so total recovery always lowers the minimum to 0.
			if (unitConfig.IsValue("heat_recovery", "T")) // total heat recovery operations are not displayed on the diagram
			{
				min = 0;
			}

			if (d_value < min || d_value > max)
			{
				tbox.value = d_def;
			}
			tbox.minimum_value = min;
			tbox.maximum_value = max;
		}
		/// <summary>
		/// Method for setting the cooling outlet water temperature limits of this chiller. If this method is called when not in selection mode
		/// it corrects the value inside the drop down field when different than allowed.
		/// </summary>
		/// <param name="tbox">Drop down box object to update.</param>
		private void UpdateCoolTWout(Calculator.control_item tbox)
		{
			// In Checking mode the limits come from the X axis of the cooling envelopes. An
			// out-of-range value is reset to 7, or to the envelope maximum for application Y or Z.
			double min = COOLING_WATER_OUT_MIN;
			double max = COOLING_WATER_OUT_MAX;
			double d_def = COOLING_WATER_OUT;
			double d_value = Math.Round(tbox.value, 5);

			if (selType == eSelectionType.Checking)
			{
				List<Calculator.Envelope> env = loadEnvelopes(eCalcWhere.Cooling);
				min = env.Min(envelope => envelope.MinX());
				max = env.Max(envelope => envelope.MaxX());

				// For particular application, the default pick has to be the max value of the set
				if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
				{
					d_def = max;
				}
			}

			if (d_value < min || d_value > max)
			{
				tbox.value = d_def;
			}
			tbox.minimum_value = min;
			tbox.maximum_value = max;
		}
		/// <summary>
		/// Method for setting the available air heads of this chiller. If this method is called when not in selection mode
		/// it corrects the value inside the drop down field when different than allowed.
		/// </summary>
		/// <param name="tbox">Drop down box object to update.</param>
		private void UpdateAirHeads(Calculator.control_item tbox)
		{
			// Limits are in Pa: 0–600 with a default of 120. In Checking mode, and only when both
			// diagram values are positive, the default becomes the nominal and the maximum the
			// diagram maximum. A control with no min or max yet is also reset to the default.
			double min = 0;
			double max = 600; //[Pa]
			double d_def = 120; //[Pa]

			if (selType == eSelectionType.Checking)
			{
				double[] lims = LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), "50", "0");
				if (lims[0] > 0 && lims[1] > 0)
				{
					d_def = lims[0];
					max = lims[1];
				}
			}

			if (tbox.value < min || tbox.value > max || !tbox.minimum_value.HasValue || !tbox.maximum_value.HasValue)
			{
				tbox.value = d_def;
			}
			tbox.minimum_value = min;
			tbox.maximum_value = max;
		}

		/// <summary>
		/// Method for calculating the unit data.
		/// </summary>
		private void calcWorkingModes()
		{
			// Fills the cooling inputs from the loaded data and polynomials, and the recovery
			// inputs only when recovery is requested. It then runs AirToWater on ke and, unless in
			// NoLoad mode, computes part load and IPLV.
			AirToWater.UnitInfo cLoad, hLoad;
			cLoad = new AirToWater.UnitInfo();
			hLoad = new AirToWater.UnitInfo();
			cLoad.Capacity = ke.GeneralData.Cooling.Capacity;
			cLoad.Power = ke.GeneralData.Cooling.Power; // Compressor Absorption
			cLoad.Current = ke.GeneralData.Cooling.Current;
			cLoad.AirFlow = ke.GeneralData.Cooling.AirExchanger.AirFlow;
			cLoad.Air_temperature = COOLING_AIR;
			cLoad.FanPower = ke.GeneralData.Cooling.AirExchanger.Power;
			cLoad.WaterOut_temperature = COOLING_WATER_OUT;
			cLoad.DT = COOLING_WATER_DT;
			cLoad.DT_min = COOLING_WATER_DT_MIN;
			cLoad.DT_max = COOLING_WATER_DT_MAX;
			cLoad.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
			cLoad.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
			cLoad.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
			cLoad.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
			cLoad.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
			cLoad.envelopes = loadEnvelopes(eCalcWhere.Cooling);
			cLoad.coeff_dcpx = loadPolyData(ePolyType.CoolingDcpxFanAbsorbed);
			cLoad.coeff_psu = loadPolyData(ePolyType.CoolingPsuFanAbsorbed);
			cLoad.coeff_airflow = null;

			if (ke.Results.Recovery.ToDo)
			{
				if (unitConfig.IsValue("heat_recovery", "D"))
				{
					hLoad.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
					// [955833 S-955931] - With Heat Rec. partialized and Heating AirTemp < 20°C compressors work alone and doesn't work during cooling cycle
					ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
				}
				else
				{
					hLoad.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);
					hLoad.coeff_power = loadPolyData(ePolyType.TotalRecoveryAbsorbed);
				}
				hLoad.Capacity = ke.GeneralData.Recovery.Capacity;
				hLoad.Power = ke.GeneralData.Recovery.Power;
				hLoad.WaterOut_temperature = RECOVERY_WATER_OUT;
				hLoad.DT = RECOVERY_WATER_DT;
				hLoad.DT_min = RECOVERY_WATER_DT_MIN;
				hLoad.DT_max = RECOVERY_WATER_DT_MAX;
				hLoad.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
				hLoad.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
				hLoad.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
			}

			// A negative requested pressure is clamped to 0 before use by AirToWater, part load
			// and IPLV.
			if (ke.Results.FanRequestedAvailablePressure < 0)
			{
				ke.Results.FanRequestedAvailablePressure = 0;
			}

			AirToWater ex = new AirToWater(cLoad, null, null, hLoad, 0, ke.Results.FanRequestedAvailablePressure, nominalVolt, unitVolt, ke.CalculationRule)
			{
				DuctedFan = true,
				SkipStatusOnErrors = SkipStatusOnErrors
			};
			ex.Run(ke);
			// DCPXon and the calculation messages are taken from the run before the part-load
			// steps.
			DCPXon = ex.IsDCPactive;
			ke.Messages.AddRange(ex.Messages);

			// In NoLoad mode the part-load data and IPLV are not updated.
			if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.NoLoad)
			{
				return;
			}

			//>>>> PART LOAD CALCULATION <<<<
			Tuple<string, string> keys;
			keys = PolynomialSearchKeys(OperatingMode.Cooling, unitConfig.CommercialCode);
			if (ke.Results.Cooling.Status) // The section is calculated only if the nominal section is runned
			{
				if (partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, OperatingMode.Cooling))
				{
					ex.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, keys.Item1, keys.Item2, COOLING_WATER_DT, 1d, double.NaN);
				}
			}

			// Entry 0 is patched. With WaterDT 0 it takes the nominal water flow. After the
			// calculation, a 100% load entry is overwritten with the nominal capacity, power and
			// COP, so the full-load row matches the nominal result.
			if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
			{
				if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0) // No evidence of delta t was found during energy calcs so it takes the results calculated at AHRI point
				{
					ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
				}
				part_load.Calculate(unitConfig.UnitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2,
					ke.Results.Cooling.PartLoadData, // | Dati dei given carichi
					ke.GeneralData.Cooling.Capacity, // FullLoad
					ke.GeneralData.Cooling.Power, // FullLoad
					COOLING_WATER_DT,
					ke.GeneralData.WaterExchanger.Kcoefficient,
					1d,
					ke.Results.Cooling.Pumps.DeepCopy(),
					OperatingMode.Cooling, ke.CalculationRule,
					ke.GeneralData.Cooling.AirExchanger.Power,
					ke.GeneralData.Cooling.AirExchanger.AirFlow,
					ke.Results.FanRequestedAvailablePressure,
					ke.GeneralData.Cooling.AirExchanger.Efficiency
					);
				if (ke.Results.Cooling.PartLoadData[0].Load == 100)
				{
					ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
					ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
					ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
				}
			}

			// Calculated even when the cooling status is false, using the AHRI_RULE_FOR_50HZ rule
			// and a DeepCopy of the pump list.
			ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2,
				ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT,
				ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(),
				AHRI_RULE_FOR_50HZ,
				ke.GeneralData.Cooling.AirExchanger.Power,
				ke.GeneralData.Cooling.AirExchanger.AirFlow,
				ke.Results.FanRequestedAvailablePressure,
				ke.GeneralData.Cooling.AirExchanger.Efficiency
				);
		}

		/// <summary>
		/// Picks the reference temperature for the polynomial: air dry-bulb for cooling and partial
		/// recovery, recovery outlet water for total recovery, NaN otherwise. The keys are fetched
		/// anew on every call.
		/// </summary>
		private double[] loadPolyData(ePolyType unitType)
		{
			Tuple<string, string> keys;
			keys = PolynomialSearchKeys(OperatingMode.Cooling, unitConfig.CommercialCode);

			double temperature_reference;

			switch (unitType)
			{
				case ePolyType.CoolingCapacity:
				case ePolyType.CoolingAbsorbed:
				case ePolyType.CoolingDcpxFanAbsorbed:
				case ePolyType.CoolingPsuFanAbsorbed:
					temperature_reference = ke.Results.Cooling.AirExchanger.DryTemperature;
					break;
				case ePolyType.PartialRecoveryCapacity:
					temperature_reference = ke.Results.Cooling.AirExchanger.DryTemperature;
					break;
				case ePolyType.TotalRecoveryCapacity:
				case ePolyType.TotalRecoveryAbsorbed:
					temperature_reference = ke.Results.Recovery.WaterExchanger.OutletTemperature;
					break;
				default:
					temperature_reference = double.NaN;
					break;
			}


			return LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0, temperature_reference, 0); // Item1 -> model - Item2 -> version
		}

		/// <summary>
		/// Plumbing "00" leaves no pumps. A plumbing code containing 2, 4, 6 or 8 counts every
		/// loaded pump as standby, so two pumps report 2 + 2 = 4 in TechnicalDocument.
		/// </summary>
		private void loadPlumbingData()
		{
			standby_pumps = 0;
			if (unitConfig.IsValue("plumbing", "00"))
			{
				return;
			}

			ke.Results.Cooling.Pumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);
			if (unitConfig.GetKey("plumbing").IndexOfAny(new char[] { '2', '4', '6', '8' }) != -1)
			{
				standby_pumps = ke.Results.Cooling.Pumps.Count;
			}
			// Pump currents are added only where FLA or LRA is already positive; FLA 120 with two
			// 3.5 A pumps becomes 127. An empty pump result adds a non-clearable PumpMissedMatch
			// message.
			foreach (pumpData pd in ke.Results.Cooling.Pumps)
			{
				if (ke.GeneralData.Electrics.FLA > 0)
				{
					ke.GeneralData.Electrics.FLA = ke.GeneralData.Electrics.FLA + pd.MaximumInputCurrent;
				}
				if (ke.GeneralData.Electrics.LRA > 0)
				{
					ke.GeneralData.Electrics.LRA = ke.GeneralData.Electrics.LRA + pd.MaximumInputCurrent;
				}
			}
			if (!ke.Results.hasPumps())
			{
				ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false});
			}
		}
		/// <summary>
		/// Envelopes are keyed by size and the combined application+version. GetAvailableUnits
		/// calls the second overload directly with candidate options instead of the current
		/// configuration.
		/// </summary>
		private List<Calculator.Envelope> loadEnvelopes(eCalcWhere operationMode)
		{
			return loadEnvelopes(unitConfig.GetKey("size"), BuildDbVersion(new string[] { unitConfig.GetKey("application"), unitConfig.GetKey("version") }), operationMode);
		}
		private List<Calculator.Envelope> loadEnvelopes(string unitSize, string unitVersion, eCalcWhere operationMode)
		{
			return zentaVio.Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode);
		}
		#endregion
	}
}
