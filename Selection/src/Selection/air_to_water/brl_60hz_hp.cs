/*
 * Configures and calculates one 60 Hz air-to-water heat pump family for the chiller selector. Init
 * binds or creates a ConfigEngine and Setup fixes the temperature limits and unit flags.
 * GetUnitData then parses the commercial code, loads the catalogue data set, fills the reference
 * conditions, and optionally runs calcWorkingModes. calcWorkingModes feeds the polynomial
 * coefficients from loadPolyData and the envelopes from loadEnvelopes to an AirToWater solver. The
 * shared data set field ke carries results between calls, and the cached commercial code decides
 * whether GetUnitData reparses or only recalculates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aldenex.Configurator;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using static zentaVio.Generic;
using Selection.air_to_water;

namespace Selection.air_to_water
{
	internal class BRL_60HZ_HP : _Base
	{
		/// <summary>
		/// Database search version read from the configuration on each fresh parse and passed to
		/// LoadOldValues.
		/// </summary>
		private string unitVersion;
		/// <summary>
		/// Actual and nominal supply voltage, both chosen from the power_supply key and passed
		/// together to AirToWater.
		/// </summary>
		private int unitVolt;
		private int nominalVolt;
		private eSelectionType selType;
		/// <summary>
		/// Last commercial code whose data loaded successfully; an equal code lets GetUnitData skip
		/// reparsing and reloading.
		/// </summary>
		private string oldComCode = string.Empty;
		/// <summary>
		/// Valves keyed by application code; loadEnvelopes looks one up to get the slicers and
		/// envelope index used to split the cooling envelope.
		/// </summary>
		private ThermostaticValveCollection tValves = new ThermostaticValveCollection();

		public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
		{
			// The data-set key is fixed here, whatever unit_code the engine is built from.
			unitCode = "BRL_60HZ";

			selType = sel_type;
			unitConfig = new ConfigEngine(unit_code);
			// Checking mode binds the engine to matches; Init(ConfigEngine) later derives selType
			// back from this same flag.
			unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
			unitConfig.CommercialCode = commercial_code;
			// An unlinked engine owns its commercial code, so later calls rewrite it from the code
			// they are given.
			isEngineLinked = false;

			Setup();
		}

		public override void Init(ConfigEngine engine)
		{
			unitCode = "BRL_60HZ";

			selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selection;
			unitConfig = engine;
			isEngineLinked = true;

			Setup();
		}

		private void Setup()
		{
			// Limits and defaults in degrees; the Update* methods validate controls against them,
			// and GetUnitData derives the reference inlet temperatures from the defaults.
			COOLING_AIR_MIN = -10;
			COOLING_AIR_MAX = 46;
			COOLING_AIR = 35;

			COOLING_WATER_OUT_MIN = -6;
			COOLING_WATER_OUT_MAX = 18;
			COOLING_WATER_OUT = 7;

			COOLING_WATER_DT_MIN = 3;
			COOLING_WATER_DT_MAX = 10;
			COOLING_WATER_DT = 5;

			HEATING_AIR_MIN = -15;
			HEATING_AIR_MAX = 42;
			HEATING_AIR = 7;

			HEATING_WATER_OUT_MIN = 20;
			HEATING_WATER_OUT_MAX = 55;
			HEATING_WATER_OUT = 45;

			HEATING_WATER_DT_MIN = 3;
			HEATING_WATER_DT_MAX = 10;
			HEATING_WATER_DT = 5;

			UnitInfo.Family = Families.AirCondensed;
			UnitInfo.Type = Types.CoolingAndHeating;
			UnitInfo.IsGasReversible = true;
			UnitInfo.DisableEN14511 = true;

			// FAKES
			tValves.Add(new ThermostaticValve("°", 4, 1));
			tValves.Add(new ThermostaticValve("X", 4, 1));
		}

		// ************************************************
		// ***** PUBLIC METHODS
		// ************************************************
		public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
		{
			// Same code as the last successful load: only the working point is recalculated, and
			// the heavy parsing branch is skipped.
			if (oldComCode == unitDS.CommercialCode)
			{
				if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
				if (CalculateToo)
				{
					// A non-empty message list on ke after this copy aborts the call, and those
					// messages are handed back through unitDS.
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
				// ke now refers to the caller's data set. The commercial code is cached only once
				// parsing and data loading succeed, so a failed code is processed again on a
				// repeat call.
				ke = unitDS;
				oldComCode = string.Empty;
				if (!isEngineLinked) unitConfig.CommercialCode = ke.CommercialCode;
				ke.UnitSize = unitConfig.GetKey("size");

				// A parsing error stops here before the cache is set, leaving oldComCode empty so
				// the next call parses again.
				if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return false;

				unitVersion = unitConfig.ReadDbSearchVersion();
				ke.ClearData();
				// Supply option "6" gives 220 V, "7" gives 440 V, and any other value, including
				// an empty key, falls back to 380 V.
				switch (unitConfig.GetKey("power_supply"))
				{
					case "6":
						unitVolt = 220;
						nominalVolt = 220;
						break;

					case "7":
						unitVolt = 440;
						nominalVolt = 440;
						break;

					default:
						unitVolt = 380;
						nominalVolt = 380;
						break;
				}
				if (!ke.LoadOldValues(unitCode, unitVersion, String.Empty))
				{
					ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.DataLoading, Clearable = false });
					return false;
				}
				// Cached only after data loads, so a failed load is retried on the next call.
				oldComCode = unitDS.CommercialCode;

				ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
				// Inlet temperatures follow from the defaults: cooling inlet 7 + 5 = 12, heating
				// inlet 45 - 5 = 40, and heating wet bulb 7 - 1 = 6.
				ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
				ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
				ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
				ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
				ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
				ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

				// Sizes up to "04100" use an inline-fan drawing unless the version is A or E,
				// while larger sizes always use the exposed-fan drawing. The "_SP" suffix is added
				// whenever the technical space is not empty.
				if (unitConfig.IsSizeEqualToOrLessThan("04100"))
				{
					if (unitConfig.IsValue("version", "A") | unitConfig.IsValue("version", "E"))
					{
						ke.GeneralData.Dimensions.DrawingName = $"Square_ExposedFans_QEe{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
					}
					else
					{
						ke.GeneralData.Dimensions.DrawingName = $"Square_InlineFans_QEe{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
					}
				}
				else
				{
					ke.GeneralData.Dimensions.DrawingName = $"Square_ExposedFans_QEe{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
				}

				// Coil options R and S, and fan group J, each zero both weights.
				if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
				{
					ke.GeneralData.Weight_empty = 0;
					ke.GeneralData.Weight_working = 0;
				}

				if (unitConfig.IsValue("fan_group", "J"))
				{
					ke.GeneralData.Weight_empty = 0;
					ke.GeneralData.Weight_working = 0;
				}

			}

			if (CalculateToo)
			{
				// Runs for both cached and fresh codes, and sets DCPXon from the solver's DCP
				// state.
				calcWorkingModes();
			}

			// Disabilita DCPX per pompa ad alta prevalenza
			if (unitConfig.IsValue("fan_group", "J") | unitConfig.IsValue("version", "E"))
			{
				DCPXon = false;
			}

			unitDS = ke;


			// Warnings alone do not fail the call; only messages counted as errors make it return
			// false.
			return !ke.Messages.HasErrors();
		}

		public override bool CanPartload()
		{
			return false;
		}

		public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
		{
			if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;

			// The control list must hold at least three items in this fixed order: cooling air,
			// cooling water outlet, heating water outlet.
			UpdateCoolTBS(ctrls[0]);
			UpdateCoolTwout(ctrls[1]);
			UpdateHeatTwout(ctrls[2]);
		}

		public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
		{
			// For an unlinked engine the code is overwritten first, so the comparison always holds
			// and the local envelopes are returned. A linked engine holding a different code falls
			// back to the base implementation.
			if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;

			if (unitConfig.CommercialCode == commercialCode)
			{
				return loadEnvelopes(mode);
			}
			else
			{
				return base.GetEnvelopes(commercialCode, mode);
			}
		}

		public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
		{
			List<Tuple<string, string>> result = new List<Tuple<string, string>>();
			List<string> searchedVersions = new List<string>();

			// used to avoid unwanted unit for 60 Hz
			if (!searchedKeys.Contains("air_heatpump")) return result;

			// needed to adapt hh_version to cmmercial code logic
			if (searchedKeys.Contains("version-standard")) searchedVersions.Add("°");
			if (searchedKeys.Contains("version-highefficiency")) searchedVersions.Add("A");
			if (searchedKeys.Contains("version-lownoise-standard")) searchedVersions.Add("L");
			if (searchedKeys.Contains("version-lownoise-highefficiency")) searchedVersions.Add("E");

			List<string> chosenOptions = unitConfig.GetChosenOptions();
			List<Envelope> filterEnvelope;
			bool alreadyFound = false;

			foreach (string size in unitConfig.ReadSizeList())
			{
				// The size is written at index 0 of the option list, while the other keys use
				// looked-up indexes.
				chosenOptions[0] = size;
				foreach (string version in searchedVersions)
				{
					chosenOptions[unitConfig.GetKeyIndex("version")] = version;
					foreach (string fan_group in unitConfig.GetKeyOptionList("fan_group"))
					{
						// Reset for each fan group, so at most one application, the first that
						// fits, is listed per size, version and fan group.
						alreadyFound = false;
						chosenOptions[unitConfig.GetKeyIndex("fan_group")] = fan_group;
						foreach (string application in unitConfig.GetKeyOptionList("application"))
						{
							if (!alreadyFound)
							{
								chosenOptions[unitConfig.GetKeyIndex("application")] = application;
								if (unitConfig.CheckConfiguration(chosenOptions))
								{
									// Let's verify reference DS
									List<Envelope> _filterOnCool;
									// The cooling envelope split reads the cooling outlet
									// temperature from ke. ke is therefore pointed at the
									// reference data set for that one call and restored in
									// finally, even when loading throws.
									var savedKe = ke;
									try
									{
										ke = referenceDS;
										_filterOnCool = loadEnvelopes(chosenOptions[unitConfig.GetKeyIndex("size")], chosenOptions[unitConfig.GetKeyIndex("application")], eCalcWhere.Cooling);
									}
									finally
									{
										ke = savedKe;
									}
									// The heating envelope does not read ke, so it is loaded
									// without swapping.
									filterEnvelope = loadEnvelopes(chosenOptions[unitConfig.GetKeyIndex("size")], chosenOptions[unitConfig.GetKeyIndex("application")], eCalcWhere.Heating);
									// Cooling envelopes take water outlet on the X axis and
									// heating envelopes on the Y axis, matching the point order in
									// loadEnvelopes.
									if (_filterOnCool.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature) &&
										filterEnvelope.IsInRangeOfYaxis((float)referenceDS.Results.Heating.WaterExchanger.OutletTemperature))
									{
										// The unit name is followed by every chosen option
										// concatenated with no separator.
										result.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", chosenOptions.ToArray())));
										alreadyFound = true;
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		public override bool hasFanSpeedControl()
		{
			return unitConfig.IsValue("fan_group", "J");
		}

		public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
		{
			List<PageDocument.Document.baseElement> result = new List<PageDocument.Document.baseElement>();
			// Before any GetUnitData call ke is null, and no notes are produced.
			if (ke == null) return result;

			if (warningOnly)
			{
				// Only application X with cooling requested and a chilled water outlet below 4 °C
				// gives this alert.
				if (unitConfig.IsValue("application", "X") && ke.Results.Cooling.ToDo && ke.Results.Cooling.WaterExchanger.OutletTemperature < 4)
				{
					result.Add(new PageDocument.Document.FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_valveX", language)));
				}

				if (DCPXon)
				{
					result.Add(new PageDocument.Document.FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
				}
			}

			return result;
		}

		// ************************************************
		// ***** PRIVATE METHODS
		// ************************************************
		private void UpdateCoolTBS(control_item tbox)
		{
			double min_value = COOLING_AIR_MIN;
			double max_value = COOLING_AIR_MAX;
			double defval = COOLING_AIR;
			// Rounding to five decimals avoids rejecting a value that differs from a limit only by
			// floating-point noise.
			double val = Math.Round(tbox.value, 5);

			// Checking
			if (selType == eSelectionType.Checking)
			{
				// In checking mode, versions ° and L lower the upper air limit from 46 to 42 °C.
				if (unitConfig.IsValue("version", "°") | unitConfig.IsValue("version", "L"))
				{
					max_value = 42;
				}
			}

			// An out-of-range value is reset to the default instead of clamped: 44 °C with version
			// L while checking becomes 35.
			if ((val < min_value) | (val > max_value))
			{
				tbox.value = defval;
			}
			tbox.minimum_value = min_value;
			tbox.maximum_value = max_value;
		}

		private void UpdateCoolTwout(control_item tbox)
		{
			double min_value = COOLING_WATER_OUT_MIN;
			double max_value = COOLING_WATER_OUT_MAX;
			double defval = COOLING_WATER_OUT;
			double val = Math.Round(tbox.value, 5);

			// Checking
			if (selType == eSelectionType.Checking)
			{
				// In checking mode, application ° raises the minimum from -6 to 4 °C, so an
				// entered 2 °C is reset to 7.
				if (unitConfig.IsValue("application", "°"))
				{
					min_value = 4;
				}
			}

			if ((val < min_value) | (val > max_value))
			{
				tbox.value = defval;
			}
			tbox.minimum_value = min_value;
			tbox.maximum_value = max_value;
		}

		private void UpdateHeatTwout(control_item tbox)
		{
			double min_value = HEATING_WATER_OUT_MIN;
			double max_value = HEATING_WATER_OUT_MAX;
			double defval = HEATING_WATER_OUT;
			double val = Math.Round(tbox.value, 5);

			// Checking
			if (selType == eSelectionType.Checking)
			{
				// In checking mode, versions ° and L lower the heating outlet maximum from 55 to
				// 50 °C, so 52 is reset to 45.
				if (unitConfig.IsValue("version", "°") | unitConfig.IsValue("version", "L"))
				{
					max_value = 50;
				}
			}

			if ((val < min_value) | (val > max_value))
			{
				tbox.value = defval;
			}
			tbox.minimum_value = min_value;
			tbox.maximum_value = max_value;
		}

		/// <summary>
		/// Builds the cooling and heating operating points from the limits and ke's general data,
		/// runs the solver on ke, and appends its messages to ke.
		/// </summary>
		private void calcWorkingModes()
		{
			AirToWater.UnitInfo Cooling = new AirToWater.UnitInfo();
			AirToWater atw;
			AirToWater.UnitInfo Heating = new AirToWater.UnitInfo();

			Cooling.WaterOut_temperature = COOLING_WATER_OUT;
			Cooling.DT = COOLING_WATER_DT;
			Cooling.DT_min = COOLING_WATER_DT_MIN;
			Cooling.DT_max = COOLING_WATER_DT_MAX;
			Cooling.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
			Cooling.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
			Cooling.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
			Cooling.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
			Cooling.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
			Cooling.Capacity = ke.GeneralData.Cooling.Capacity;
			Cooling.Power = ke.GeneralData.Cooling.Power;
			Cooling.Current = ke.GeneralData.Cooling.Current;
			Cooling.Air_temperature = COOLING_AIR;
			// DCP setpoints are 10 for cooling and 30 for heating.
			Cooling.DCPsetpoint = 10;
			Cooling.envelopes = loadEnvelopes(eCalcWhere.Cooling);
			Heating.Capacity = ke.GeneralData.Heating.Capacity;
			Heating.Power = ke.GeneralData.Heating.Power;
			Heating.Current = ke.GeneralData.Heating.Current;
			Heating.Air_temperature = HEATING_AIR;
			Heating.DCPsetpoint = 30;
			Heating.WaterOut_temperature = HEATING_WATER_OUT;
			Heating.DT = HEATING_WATER_DT;
			Heating.DT_min = HEATING_WATER_DT_MIN;
			Heating.DT_max = HEATING_WATER_DT_MAX;
			Heating.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
			Heating.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
			Heating.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
			// The heating coefficients are chosen from the heating air dry temperature already in
			// ke's results when this runs.
			Heating.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
			Heating.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);
			Heating.envelopes = loadEnvelopes(eCalcWhere.Heating);

			// The two null arguments leave those inputs to AirToWater unset.
			atw = new AirToWater(Cooling, null, Heating, null, nominalVolt, unitVolt, ke.CalculationRule);
			atw.SkipStatusOnErrors = SkipStatusOnErrors;
			atw.Run(ke);

			DCPXon = atw.IsDCPactive;

			ke.Messages.AddRange(atw.Messages);
		}

		private double[] loadPolyData(ePolyType unitType)
		{
			// Polynomio x10 pi complesso
			double[] result = new double[10];
			// Each case fills all ten coefficients; an unhandled type leaves ten zeros.
			switch (unitType)
			{
				case ePolyType.CoolingCapacity: //BRL_60HZ
					result[0] = 1230.53020404231;
					result[1] = 41.791442303753;
					result[2] = -25.8655387023733;
					result[3] = 0.208777493679238;
					result[4] = -0.201964369485873;
					result[5] = 0.528765995606891;
					result[6] = -0.00526245999585591;
					result[7] = 0.000730973170650038;
					result[8] = -0.000797817932745706;
					result[9] = -0.00524444443919264;
					break;
				case ePolyType.CoolingAbsorbed: //BRL_60HZ
					result[0] = 519.786990273254;
					result[1] = 1.12417182910501;
					result[2] = 26.6035893560681;
					result[3] = 0.0111292961793247;
					result[4] = 0.0341199942420396;
					result[5] = -0.622852293505578;
					result[6] = 0.00033929764892342;
					result[7] = -0.00116841265355377;
					result[8] = 0.00286396181335105;
					result[9] = 0.00634074073759165;
					break;
				case ePolyType.HeatingCapacity: //BRL_60HZ
					// Heating capacity uses three air-temperature bands: above 5, above 2 up to 5,
					// and 2 or below.
					if (ke.Results.Heating.AirExchanger.DryTemperature > 5)
					{
						result[0] = 918.335761888297;
						result[1] = 45.6189944930384;
						result[2] = -6.21545591131078;
						result[3] = -1.3646001588328;
						result[4] = 0.102713514106275;
						result[5] = 0.113265303892334;
						result[6] = 0.0142978607310214;
						result[7] = -0.00110621982340229;
						result[8] = -0.000612244890135402;
						result[9] = -0.00177777776228696;
					}
					else if (ke.Results.Heating.AirExchanger.DryTemperature > 2)
					{
						result[0] = 652.116793180272;
						result[1] = 40.0968199080802;
						result[2] = -2.38631648725801;
						result[3] = 8.06305303029908;
						result[4] = -0.218551632175472;
						result[5] = 0.0520656384220829;
						result[6] = 0.36208333333329;
						result[7] = -0.0213363636362931;
						result[8] = -0.00247104247077162;
						result[9] = -0.00100000001000727;
					}
					else
					{
						result[0] = 656.29016717697;
						result[1] = 14.5510549824852;
						result[2] = 2.16795552316531;
						result[3] = 1.10222593512835;
						result[4] = 0.199543603066286;
						result[5] = 0.00209325685832283;
						result[6] = 0.00282980599901198;
						result[7] = -0.0199256433644285;
						result[8] = -0.00676587301571167;
						result[9] = -0.00100000002137778;
					}
					break;
				case ePolyType.HeatingAbsorbed: //BRL_60HZ
					// Heating absorbed power has only two bands, split at 5.
					if (ke.Results.Heating.AirExchanger.DryTemperature > 5)
					{
						result[0] = -395.743070535742;
						result[1] = 0.174961698704707;
						result[2] = 65.7201023579214;
						result[3] = 0.0954823732108099;
						result[4] = -0.00976278744291037;
						result[5] = -1.2597550045069;
						result[6] = -0.00224884666178873;
						result[7] = -0.000164318387676329;
						result[8] = 0.000188080239899625;
						result[9] = 0.0108000105173802;
					}
					else
					{
						result[0] = -408.192581157641;
						result[1] = 2.88348360920318;
						result[2] = 64.3013430725925;
						result[3] = 0.677568181833568;
						result[4] = 0.0349286333849151;
						result[5] = -1.2342857142583;
						result[6] = 0.0316666666666666;
						result[7] = -0.000501515151856319;
						result[8] = -0.000408163266597864;
						result[9] = 0.0106666666664312;
					}
					break;
			}

			// Every coefficient is divided by 1000, so 1230.53020404231 becomes 1.23053020404231.
			for (int i = 0; i <= 9; i++)
				result[i] /= 1000;

			return result;
		}

		private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
		{
			// Uses the currently configured size and application.
			return loadEnvelopes(unitConfig.GetKey("size"), unitConfig.GetKey("application"), operationMode);
		}

		/// <summary>
		/// The third-from-last parameter named unitVersion receives the application code, and that
		/// code selects the thermostatic valve.
		/// </summary>
		private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, eCalcWhere operationMode)
		{
			List<Envelope> result = new List<Envelope>();
			Envelope bound;
			ThermostaticValve val = tValves.Find(unitVersion);
			if (operationMode == eCalcWhere.Heating)
			{
				bound = new Envelope();
				// The ordinal-looking test is true when unitSize sorts after "08160"; for example,
				// "10200" takes the first branch, while "08160" itself and smaller sizes take the
				// second.
				if (string.Compare("08160", unitSize) < 0)
				{
					// Heating points are (air, water outlet); sizes above "08160" top out at 50 °C
					// water and the rest at 55 °C.
					bound.Add(-15, 25);
					bound.Add(-15, 35);
					bound.Add(-3, 50);
					bound.Add(42, 50);
					bound.Add(42, 25);
				}
				else
				{
					bound.Add(-15, 25);
					bound.Add(-15, 40);
					bound.Add(-3, 55);
					bound.Add(42, 55);
					bound.Add(42, 25);
				}
				bound.LocalizationTag = "std";
				bound.Type = Envelope.EnvelopeType.Standard;
				result.Add(bound, operationMode);
			}
			else
			{

				bound = new Envelope();
				if (string.Compare("08160", unitSize) < 0)
				{
					// Cooling points are (water outlet, air); the two size groups differ only at
					// -6 °C water, reaching 36 or 37 °C air.
					bound.Add(-6, -10);
					bound.Add(-6, 36);
					bound.Add(0, 46);
					bound.Add(7, 46);
					bound.Add(18, 42);
					bound.Add(18, -10);
				}
				else
				{
					bound.Add(-6, -10);
					bound.Add(-6, 37);
					bound.Add(0, 46);
					bound.Add(7, 46);
					bound.Add(18, 42);
					bound.Add(18, -10);
				}
				bound.LocalizationTag = "std";
				bound.Type = Envelope.EnvelopeType.Standard;
				result.Add(bound, operationMode);

				// The list holds the single cooling envelope, which is split at the selected
				// valve's slicers.
				foreach (Envelope bnd in result)
				{
					if (unitVersion == "X")
					{
						// For application X the envelope index drops by one when the cooling
						// outlet temperature in ke is below the first slicer; at or above it the
						// valve's own index is kept.
						if (ke.Results.Cooling.WaterExchanger.OutletTemperature >= val.Slicers[0])
						{
							bnd.SplitFromXvalue(val.Slicers, val.EnvelopeIndex);
						}
						else
						{
							bnd.SplitFromXvalue(val.Slicers, val.EnvelopeIndex - 1);
						}
					}
					else
					{
						bnd.SplitFromXvalue(val.Slicers, val.EnvelopeIndex);
					}
				}
			}

			return result;
		}

	}
}
