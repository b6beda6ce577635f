/*
 * Selects and calculates one polyvalent, air-condensed unit family. A commercial code is parsed
 * through a configuration engine, and the unit's rated data, pumps and reference conditions are
 * loaded into the shared result set ke. Full-load and part-load calculations then run for cooling,
 * heating, recovery and, in one application, free cooling. GetUnitData is the main entry: a new
 * commercial code triggers a full reload that oldComCode remembers, while a repeated code only
 * refreshes ke before recalculating. Init must run first, because Setup fills the limits and
 * defaults that later calls read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using static PageDocument.Document;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using Aldenex.ChillerSelector;

using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static zentaVio.Generic;
using System.Windows.Forms;
using static Aldenex.Configurator.ConfigEngine;

namespace Selection.air_to_water
{
	/// <summary>
	/// Unit selector for one polyvalent family, built on _Base. It relies on the inherited fields
	/// ke, unitConfig, unitCode and isEngineLinked, and overrides only the steps that differ for
	/// this family.
	/// </summary>
	class PNP_2607_PO : _Base
	{
		/// <summary>
		/// Supply voltage passed to LoadPumpList and AirToWater. GetUnitData sets it to 400 before
		/// loadPlumbingData reads it, so that order must be kept.
		/// </summary>
		private int unitVolt;
		/// <summary>
		/// Nominal voltage passed with unitVolt to AirToWater; GetUnitData sets it to 400.
		/// </summary>
		private int nominalVolt;
		private eSelectionType selType;
		/// <summary>
		/// Number of standby pumps on the main water side. TechnicalDocument adds it to the working
		/// pump count, and loadPlumbingData resets and recomputes it.
		/// </summary>
		private int standby_pumps = 0;
		/// <summary>
		/// Number of standby pumps on the recovery water side. TechnicalDocument uses it the same
		/// way as standby_pumps.
		/// </summary>
		private int rec_standby_pumps = 0;
		/// <summary>
		/// Commercial code of the last successful full load. While it matches the incoming code,
		/// GetUnitData skips reloading data; it is cleared on any load failure so the next call
		/// reloads.
		/// </summary>
		private string oldComCode = string.Empty;

		/// <summary>
		/// Builds a private configuration engine from the unit code, so isEngineLinked is false.
		/// Later calls may then write a commercial code into that engine. BindToMatches is turned
		/// on only for Checking selections.
		/// </summary>
		public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
		{
			// The ".UE" suffix is stripped for unitCode, but the engine is still built from the
			// full unit_code.
			unitCode = unit_code.Replace(".UE", "");
			selType = sel_type;
			unitConfig = new ConfigEngine(unit_code)
			{
				BindToMatches = sel_type == eSelectionType.Checking,
				CommercialCode = commercial_code
			};
			isEngineLinked = false;
			Setup();
		}

		/// <summary>
		/// Adopts an engine owned by the caller, so isEngineLinked is true. From then on this class
		/// never overwrites the engine's commercial code, and the selection type is derived back
		/// from BindToMatches.
		/// </summary>
		public override void Init(ConfigEngine engine)
		{
			unitCode = engine.UnitCode.Replace(".UE", "");
			selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Normal;
			unitConfig = engine;
			isEngineLinked = true;
			Setup();
		}

		/// <summary>
		/// Fills the inherited limits and defaults, in °C, that GetUnitData and calcWorkingModes
		/// read. Both Init overloads call it, so it must stay free of any dependency on ke.
		/// </summary>
		private void Setup()
		{
			// base set
			part_load = new partLoad();
			COOLING_AIR_MIN = -10;
			COOLING_AIR_MAX = 48;
			COOLING_AIR = 35;
			COOLING_WATER_OUT_MIN = -10;
			COOLING_WATER_OUT_MAX = 20;
			COOLING_WATER_OUT = 7;
			COOLING_WATER_DT_MIN = 3;
			COOLING_WATER_DT_MAX = 10;
			COOLING_WATER_DT = 5;
			HEATING_AIR_MIN = -20;
			HEATING_AIR_MAX = 42;
			HEATING_AIR = 7;
			HEATING_WATER_OUT_MIN = 25;
			HEATING_WATER_OUT_MAX = 75;
			HEATING_WATER_OUT = 45;
			HEATING_WATER_DT_MIN = 3;
			HEATING_WATER_DT_MAX = 10;
			HEATING_WATER_DT = 5;
			RECOVERY_WATER_OUT_MIN = 25;
			RECOVERY_WATER_OUT_MAX = 75;
			RECOVERY_WATER_OUT = 45;
			RECOVERY_WATER_DT_MIN = 3;
			RECOVERY_WATER_DT_MAX = 15;
			RECOVERY_WATER_DT = 5;
			// Specific set
			UnitInfo.Family = UnitInfos.Families.AirCondensed;
			UnitInfo.Type = UnitInfos.Types.Polyvalent;
			UnitInfo.IsGasReversible = true;
		}

		/// <summary>
		/// Fills unitDS with data for its commercial code and, when CalculateToo is set, runs the
		/// calculations; it returns false on parse, load or calculation errors. With a repeated
		/// code the loaded data in ke is reused and only refreshed from unitDS. A new code takes
		/// unitDS as ke and reloads everything.
		/// </summary>
		public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
		{
			// Cache hit: the data loaded for this code is still in ke, so nothing is reloaded.
			if (oldComCode == unitDS.CommercialCode)
			{
				// A private engine may meanwhile have been set to another code by
				// PolynomialSearchKeys or GetEnvelopes, so it is pointed back at this one.
				if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
				if (CalculateToo)
				{
					// Refreshes ke from the caller's data while keeping the pump lists chosen at
					// load time. Any messages produced here stop the call before calculating.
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
				// ke now holds the caller's object, so everything loaded below lands in the
				// caller's data set.
				ke = unitDS;
				oldComCode = unitDS.CommercialCode;

				if (!this.isEngineLinked)
				{
					unitConfig.CommercialCode = ke.CommercialCode;
				}

				// Reading a key is what exposes a parse failure. Checking Message right after it
				// decides whether the code is usable.
				ke.UnitSize = unitConfig.GetKey("size");

				if (unitConfig.Message.Item3 == MessageTypes.ParsingCodeError)
				{
					// Clearing the cache key forces a full reload on the next call with any code,
					// including this one.
					oldComCode = string.Empty;
					return false;
				}

				ke.ClearData();
				ke.rateItaly = unitConfig.UnitRateIta;
				ke.rateForeign = unitConfig.UnitRateExp;

				unitVolt = 400;

				nominalVolt = 400;

				// Loads the rated data for the unit. The version key is combined with the prefixes
				// "M" and "R", with the plumbing keys and with the application key to build the
				// database versions. A failed load resets the cache key, just like a parse error.
				if (!ke.LoadValues(unitConfig.GetKey("version"),
						  unitConfig.GetKey("version"),
						  BuildDbVersion("M", unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
						  BuildDbVersion("R", unitConfig.GetKey("version"), unitConfig.GetKey("rec_plumbing")),
						  "D",
						  BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("application")),
						  unitConfig.GetKey("version"),
						  unitConfig.GetKey("version"),
						  unitConfig.GetKey("version"),
						  string.Empty))
				{
					oldComCode = string.Empty;
					return false;
				}

				// Reference conditions come from the Setup defaults. For example, cooling inlet =
				// 7 + 5 = 12, heating inlet = 45 - 5 = 40, and heating wet bulb = 7 - 1 = 6.
				ke.GeneralData.CoolingCircuit.ThermalDispersion = 0.95;
				ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
				ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
				ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
				ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
				ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
				ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
				ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

				// Sizes from "0504" upward get the inline-fan drawing and smaller ones the
				// recessed-fan drawing. The "_SP" suffix is added when the technical space is not
				// empty.
				if (unitConfig.IsSizeEqualToOrGreaterThan("0504"))
					ke.GeneralData.Dimensions.DrawingName = string.Format("Square_InlineFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
				else
					ke.GeneralData.Dimensions.DrawingName = string.Format("Square_RecessedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

				ke.GeneralData.SecurityArea.DrawingName = "PRM_security.jpg";

				// la logica standard delle pompe non vale per questa famiglia
				loadPlumbingData();
			}

			// This is reset on every call, before calcWorkingModes sets it.
			DCPXon = false;
			if (CalculateToo)
				calcWorkingModes();

			// On the new-code path ke already is unitDS; on the cached path this hands the
			// refreshed ke back to the caller.
			unitDS = ke;

			return !ke.Messages.HasErrors();
		}

		/// <summary>
		/// Returns the plumbing and version keys used to look up polynomials. Plumbing is fixed to
		/// "H" and mode is not used, so every operating mode gets the same pair. An empty pair is
		/// returned when there is no engine or the code fails to parse.
		/// </summary>
		public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
		{
			if (unitCode == null || unitConfig == null)
				return Tuple.Create(string.Empty, string.Empty);

			// Only a private engine is switched to the requested code. A linked engine keeps its
			// own code, so the keys then describe that code instead.
			if (!isEngineLinked)
			{
				unitConfig.CommercialCode = commercialCode;
				if (unitConfig.Message.Item3 == MessageTypes.ParsingCodeError)
				{
					return Tuple.Create(string.Empty, string.Empty);
				}
			}

			var plumbing = "H";
			var version = unitConfig.GetKey("version");
			return Tuple.Create(plumbing, version);
		}

		/// <summary>
		/// Returns this family's envelopes when the engine holds the requested code. Otherwise it
		/// falls back to the base lookup, as happens with a linked engine set to a different code.
		/// </summary>
		public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
		{
			if (!isEngineLinked)
			{
				unitConfig.CommercialCode = commercialCode;
			}

			if (unitConfig.CommercialCode == commercialCode)
				return loadEnvelopes(mode);
			else
				return base.GetEnvelopes(commercialCode, mode);
		}

		/// <summary>
		/// Lists the unit codes and full names of this family that match the searched keys and the
		/// capacities asked for in referenceDS. Sizes come from a database range query, and each
		/// application option is then tried against the configuration rules.
		/// </summary>
		public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
		{
			var ret = new List<Tuple<string, string>>();
			List<string> versions;
			DataTable dt;
			var sizes = new List<string>();
			Tuple<int, int> coolingRange = new Tuple<int, int>(0, 0);
			Tuple<int, int> heatingRange = new Tuple<int, int>(0, 0);

			// The multifunction key must be present. The versions asked for are checked below.
			if (!searchedKeys.Contains("air_multifunction"))
			{
				return ret;
			}

			// Each searched version key maps to a one-letter version code. With neither key
			// present, sizes stays empty and nothing is returned.
			if (searchedKeys.Contains("version-highefficiency"))
				sizes.Add("A");
			if (searchedKeys.Contains("version-lownoise-highefficiency"))
				sizes.Add("E");

			if (sizes.Count == 0)
				return ret;

			for (int i = 0; i < sizes.Count; i++)
				sizes[i] = BuildDbVersion(sizes[i]);

			// A range stays (0, 0) when no capacity is asked for in that mode.
			if (referenceDS.Results.Cooling.Capacity_Asked > 0)
				coolingRange = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
								referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
			if (referenceDS.Results.Heating.Capacity_Asked > 0)
				heatingRange = new Tuple<int, int>(referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100),
								referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100));

			dt = FindUnitRange(unitCode, sizes.ToArray(), coolingRange, heatingRange, null);

			if (dt == null || dt.Rows.Count == 0)
				return ret;

			// Takes the engine's current options as a template. Slot 0 and the version slot are
			// overwritten for each database row, while the other slots keep the current choices.
			versions = unitConfig.GetChosenOptions();

			foreach (DataRow size in dt.Rows)
			{
				versions[0] = size["Size"].ToString();
				versions[unitConfig.GetKeyIndex("version")] = size["Version"].ToString();

				// ci metto applicazioni e fan_group a mano perchè su searchedKeys ci possono essere problemi di combinazione
				foreach (var application in unitConfig.GetKeyOptionList("application"))
				{
					versions[unitConfig.GetKeyIndex("application")] = application;
					if (unitConfig.CheckConfiguration(versions))
					{
						// The name is the unit name followed by the chosen option codes joined
						// with no separator.
						ret.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + String.Join("", versions)));
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// Compares the loaded length C, read here as millimetres, with maxLength in metres or
		/// feet. The factors are 1000 mm per metre and 304.8 mm per foot. For example, maxLength 12
		/// in metric gives a limit of 12000; in feet it gives 3657.6. A length of 0 is treated as
		/// unknown and never too long.
		/// </summary>
		public override bool IsTooLong(int maxLength)
		{
			int length = ke.GeneralData.Dimensions.C;

			if (length == 0)
				return false;
			else
			{
				if (MySession.Current.AppSystem.IsMetricLength())
					return (length > (maxLength * 1000));
				else
					return (length > (maxLength * 304.8));
			}
		}

		/// <summary>
		/// True only when the fan_group option is "J".
		/// </summary>
		public override bool hasFanSpeedControl()
		{
			return unitConfig.IsValue("fan_group", "J");
		}

		/// <summary>
		/// Builds the technical sheet from the engine's options and the current results in ke; it
		/// returns null before any data is loaded. The pump counts passed in include the standby
		/// pumps counted by loadPlumbingData.
		/// </summary>
		public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
		{
			if (ke == null || unitConfig == null)
				return null;

			bool isVfanModActive = false;
			// metto una colonna in più legata al tipo di ventilatori sulla tabella delle caratteristiche
			bool outputFansData = !unitConfig.IsValue("fan_group", "J");

			return Generic.GetTechnicalDocument(language, unitConfig, "model", outputFansData, isVfanModActive, false,
										// cooling data
										ke.Results.Cooling.Capacity,
										ke.Results.Cooling.AirExchanger.DryTemperature,
										ke.Results.Cooling.WaterExchanger.InletTemperature,
										ke.Results.Cooling.WaterExchanger.OutletTemperature,
										// heating data
										ke.Results.Heating.Capacity,
										ke.Results.Heating.AirExchanger.DryTemperature,
										ke.Results.Heating.AirExchanger.WetTemperature,
										ke.Results.Heating.WaterExchanger.InletTemperature,
										ke.Results.Heating.WaterExchanger.OutletTemperature,
										// liquid numbers
										ke.GeneralData.CoolingCircuit.CircuitNumber,
										ke.GeneralData.CoolingCircuit.CompressorNumber,
										ke.GeneralData.Cooling.AirExchanger.Number,
										ke.GeneralData.WaterExchanger.Connections(),
										// cooling data w hydraulic kit
										unitConfig.IsValue("plumbing", "00") ? null : "plumbing",
										ke.Results.Cooling.Pumps.Count + standby_pumps,
										ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
										ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
										ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
										ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
										// evacuation numbers
										ke.GeneralData.RecoveryExchanger.Connections(),
										// heating data w hydraulic kit
										unitConfig.IsValue("rec_plumbing", "00") ? null : "rec_plumbing",
										ke.Results.Recovery.Pumps.Count + rec_standby_pumps,
										ke.GeneralData.RecoveryExchanger.HydroKit.ExpansionNumber,
										ke.GeneralData.RecoveryExchanger.HydroKit.ExpansionCapacity,
										ke.GeneralData.RecoveryExchanger.HydroKit.TankNumber,
										ke.GeneralData.RecoveryExchanger.HydroKit.TankCapacity,
										// converter
										mSystem_converter);
		}

		public override List<baseElement> GetNotes(bool warningOnly, string language = null)
		{
			var ret = new List<baseElement>();

			if (ke == null)
				return ret;

			return ret;
		}

		/// <summary>
		/// Runs the full-load calculation for all modes, then the energy analyses, part loads and
		/// IPLV, writing everything into ke. It is called only from GetUnitData, after data and
		/// pumps are loaded. Application "2" decides how the heating, recovery and free-cooling
		/// results are mapped before the run.
		/// </summary>
		private void calcWorkingModes()
		{
			var cooling = new AirToWater.UnitInfo();
			AirToWater xCalc;
			var heating = new AirToWater.UnitInfo();
			var free = new AirToWater.UnitInfo();
			var recovery = new AirToWater.UnitInfo();

			// Cooling mode uses the main water exchanger and the cooling reference point and
			// polynomials.
			cooling.Capacity = ke.GeneralData.Cooling.Capacity;
			cooling.Power = ke.GeneralData.Cooling.Power;
			cooling.Current = ke.GeneralData.Cooling.Current;
			cooling.Air_temperature = COOLING_AIR;
			cooling.WaterOut_temperature = COOLING_WATER_OUT;
			cooling.DT = COOLING_WATER_DT;
			cooling.DT_min = COOLING_WATER_DT_MIN;
			cooling.DT_max = COOLING_WATER_DT_MAX;
			cooling.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
			cooling.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
			cooling.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
			cooling.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
			cooling.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
			cooling.envelopes = loadEnvelopes(eCalcWhere.Cooling);

			// The free-cooling mode uses the heating reference temperatures with the main
			// exchanger's second coefficient. It is discarded unless application is "2".
			free.Capacity = ke.GeneralData.FreeCooling.Capacity;
			free.Power = ke.GeneralData.FreeCooling.Power;
			free.Current = ke.GeneralData.FreeCooling.Current;
			free.Air_temperature = HEATING_AIR;
			free.WaterOut_temperature = HEATING_WATER_OUT;
			free.DT = HEATING_WATER_DT;
			free.DT_min = HEATING_WATER_DT_MIN;
			free.DT_max = HEATING_WATER_DT_MAX;
			free.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient2;
			free.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
			free.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
			free.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
			free.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);
			free.envelopes = loadEnvelopes(eCalcWhere.Heating);

			// Heating mode takes its coefficient from the recovery exchanger but its flow limits
			// from the main exchanger.
			heating.Capacity = ke.GeneralData.Heating.Capacity;
			heating.Power = ke.GeneralData.Heating.Power;
			heating.Current = ke.GeneralData.Heating.Current;
			heating.Air_temperature = HEATING_AIR;
			heating.WaterOut_temperature = HEATING_WATER_OUT;
			heating.DT = HEATING_WATER_DT;
			heating.DT_min = HEATING_WATER_DT_MIN;
			heating.DT_max = HEATING_WATER_DT_MAX;
			heating.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient2;
			heating.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
			heating.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
			heating.coeff_capacity = loadPolyData(ePolyType.PolivalentCapacity_AirModeRecovery);
			heating.coeff_power = loadPolyData(ePolyType.PolivalentAbsorbed_AirModeRecovery);
			heating.envelopes = loadEnvelopes(eCalcWhere.Heating);

			// Recovery has no air temperature, because its polynomials are looked up at a water
			// outlet temperature (see loadPolyData).
			recovery.Capacity = ke.GeneralData.Recovery.Capacity;
			recovery.Power = ke.GeneralData.Recovery.Power;
			recovery.Current = ke.GeneralData.Recovery.Current;
			recovery.WaterOut_temperature = RECOVERY_WATER_OUT;
			recovery.DT = RECOVERY_WATER_DT;
			recovery.DT_min = RECOVERY_WATER_DT_MIN;
			recovery.DT_max = RECOVERY_WATER_DT_MAX;
			recovery.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient2;
			recovery.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
			recovery.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
			recovery.coeff_capacity = loadPolyData(ePolyType.PolivalentCapacity_WaterModeRecovery);
			recovery.coeff_power = loadPolyData(ePolyType.PolivalentAbsorbed_WaterModeRecovery);

			// THIS!! se heating e recovery sono lo stesso circuito allora
			if (unitConfig.IsValue("application", "2"))
			{
				ke.Results.FreeCooling = ke.Results.Heating.DeepCopy();
				ke.Results.FreeCooling.Pumps = ke.Results.Cooling.Pumps;
				free.checkMinimumFlowEnvelope = true;
				ke.Results.Heating = ke.Results.Recovery.DeepCopy();
				heating.checkMinimumFlowEnvelope = false;
			}
			else
			{
				// Any other application has no free-cooling mode. Heating takes a copy of the
				// recovery pumps, and recovery then mirrors the whole heating result.
				free = null;
				ke.Results.Heating.Pumps = ke.Results.Recovery.Pumps.DeepCopy();
				ke.Results.Recovery = ke.Results.Heating.DeepCopy();
				heating.checkMinimumFlowEnvelope = true;
			}

			// The unit is marked as polyvalent before Run, so the calculator treats the recovery
			// side as a separate working mode.
			var xc = new AirToWater(cooling, free, heating, recovery, nominalVolt, unitVolt, ke.CalculationRule);
			xc.IsPolyvalent = true;
			xc.IsVBlock = true;
			xc.SkipStatusOnErrors = this.SkipStatusOnErrors;
			xCalc = xc;

			// run the calulations and send back eventual errors/warnings
			xCalc.Run(ke);

			//aggiornamento messaggio con aggiunta compressore aggiunto;
			DCPXon = xCalc.IsDCPactive;

			// Calculator messages are appended to ke's own messages, so GetUnitData's HasErrors
			// check also sees them.
			ke.Messages.AddRange(xCalc.Messages);

			// With no energy calculation requested, the method stops after the full-load results,
			// leaving part loads and IPLV untouched.
			if (CalculationMode == SelectionCalculationMode.NONE)
				return; // no calcoli energetici

			// Both pairs come out equal, because PolynomialSearchKeys ignores the mode. They are
			// kept apart so the calls read per mode.
			var polyKeysForCooling = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
			var polyKeysForHeating = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);

			// Each energy analysis runs only when its mode succeeded and part-load data exists for
			// this size and key pair. The two-pipe heating analysis also requires application "2".
			if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polyKeysForCooling.Item1, polyKeysForCooling.Item2, partLoad.OperatingMode.Cooling))
			{
				xCalc.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, polyKeysForCooling.Item1, polyKeysForCooling.Item2, COOLING_WATER_DT, 1, double.NaN);
			}

			if (ke.Results.Heating.Status && unitConfig.IsValue("application", "2") && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polyKeysForHeating.Item1, polyKeysForHeating.Item2, partLoad.OperatingMode.Heating))
			{
				xCalc.Calculate_2PipesHeating_EnergyAnalysis(ref ke, unitCode, polyKeysForHeating.Item1, polyKeysForHeating.Item2, HEATING_WATER_DT, 1);
			}

			if (ke.Results.Heating.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polyKeysForHeating.Item1, polyKeysForHeating.Item2, partLoad.OperatingMode.Air_Recovery))
			{
				xCalc.Calculate_Heating_EnergyAnalysis(ref ke, unitCode, polyKeysForHeating.Item1, polyKeysForHeating.Item2, HEATING_WATER_DT, 1, partLoad.OperatingMode.Air_Recovery);
			}

			/*********************** other partiload **********************/
			if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
			{
				// A first row without a water DT gets the full-load flow, so part_load has a flow
				// to work from.
				if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
				{
					ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
				}

				part_load.Calculate(unitCode,
									unitConfig.GetKey("size"),
									polyKeysForCooling.Item1,
									polyKeysForCooling.Item2,
									ke.Results.Cooling.PartLoadData,
									ke.GeneralData.Cooling.Capacity,
									ke.GeneralData.Cooling.Power,
									COOLING_WATER_DT,
									ke.GeneralData.WaterExchanger.Kcoefficient,
									1,
									ke.Results.Cooling.Pumps.DeepCopy<List<pumpData>>(),
									partLoad.OperatingMode.Cooling,
									ke.CalculationRule);

				// After the part-load run, the 100% row is overwritten with the full-load results.
				// This keeps it identical to the selection values.
				if (ke.Results.Cooling.PartLoadData[0].Load == 100)
				{
					ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
					ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
					ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
				}
			}

			// Free-cooling part loads exist only with application "2"; in other applications free
			// was discarded before the run.
			if (ke.Results.FreeCooling.PartLoadData.Count > 0 && unitConfig.IsValue("application", "2") && ke.Results.FreeCooling.Status)
			{
				if (ke.Results.FreeCooling.PartLoadData[0].WaterDT == 0)
				{
					ke.Results.FreeCooling.PartLoadData[0].WaterFlow = ke.Results.FreeCooling.WaterExchanger.Flow;
				}

				part_load.Calculate(unitCode,
									unitConfig.GetKey("size"),
									polyKeysForHeating.Item1,
									polyKeysForHeating.Item2,
									ke.Results.FreeCooling.PartLoadData,
									ke.GeneralData.FreeCooling.Capacity,
									ke.GeneralData.FreeCooling.Power,
									HEATING_WATER_DT,
									ke.GeneralData.WaterExchanger.Kcoefficient2,
									1,
									ke.Results.FreeCooling.Pumps.DeepCopy<List<pumpData>>(),
									partLoad.OperatingMode.Heating,
									ke.CalculationRule);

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
				{
					ke.Results.Heating.PartLoadData[0].WaterFlow = ke.Results.Heating.WaterExchanger.Flow;
				}

				// Heating part loads use the recovery DT and the recovery exchanger's coefficient,
				// matching the heating mode built above.
				part_load.Calculate(unitCode,
									unitConfig.GetKey("size"),
									polyKeysForHeating.Item1,
									polyKeysForHeating.Item2,
									ke.Results.Heating.PartLoadData,
									ke.GeneralData.Heating.Capacity,
									ke.GeneralData.Heating.Power,
									RECOVERY_WATER_DT,
									ke.GeneralData.RecoveryExchanger.Kcoefficient2,
									1,
									ke.Results.Heating.Pumps.DeepCopy<List<pumpData>>(),
									partLoad.OperatingMode.Air_Recovery,
									ke.CalculationRule);

				if (ke.Results.Heating.PartLoadData[0].Load == 100)
				{
					ke.Results.Heating.PartLoadData[0].Capacity = ke.Results.Heating.Capacity;
					ke.Results.Heating.PartLoadData[0].Power = ke.Results.Heating.Power;
					ke.Results.Heating.PartLoadData[0].EER = ke.Results.Heating.COP();
				}
			}

			// A failed recovery mode leaves no part-load rows, so the whole water-to-water block
			// below is skipped.
			if (!ke.Results.Recovery.Status)
				ke.Results.Recovery.PartLoadData.Clear();

			if (ke.Results.Recovery.PartLoadData.Count > 0)
			{
				bool outOfLimits;
				var datasToSimulate = new List<partLoad.WaterToWaterGridRow>();

				// One grid row per recovery part-load row, in the same order. The outer side
				// always repeats the full-load cooling exchanger, while the inner side takes each
				// row's own water data with the full-load recovery flow.
				foreach (var data in ke.Results.Recovery.PartLoadData)
				{
					var row = new partLoad.WaterToWaterGridRow();
					row.Weight = 100;
					row.OuterWaterIn = ke.Results.Cooling.WaterExchanger.InletTemperature;
					row.OuterWaterOut = ke.Results.Cooling.WaterExchanger.OutletTemperature;
					row.OuterWaterDt = ke.Results.Cooling.WaterExchanger.ThermalStep;
					row.OuterWaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
					row.OuterFouling = ke.Results.Cooling.WaterExchanger.Fouling;
					row.OuterGlycol = ke.Results.Cooling.WaterExchanger.Glycol;
					row.OuterGlycolType = ke.Results.Cooling.WaterExchanger.GlycolType;
					row.OuterDrops = ke.Results.Cooling.WaterExchanger.PressureDrops_no_glycol;
					row.OuterHeads = ke.Results.Cooling.WaterExchanger.EffectivePressure;

					row.Load = data.Load;
					row.InnerWaterIn = data.WaterIn;
					row.InnerWaterOut = data.WaterOut;
					row.InnerWaterDt = data.WaterDT;
					row.InnerWaterFlow = ke.Results.Recovery.WaterExchanger.Flow;
					row.InnerFouling = data.Fouling;
					row.InnerGlycol = data.Glycol;
					row.InnerGlycolType = data.GlycolType;
					row.InnerDrops = data.Drops;
					row.InnerHeads = data.Heads;
					datasToSimulate.Add(row);
				}

				// scopo del blocco è fornire a AWG il COP al variare del load dell'unità PO
				var datasWorkingWithAwg = datasToSimulate.DeepCopy<List<partLoad.WaterToWaterGridRow>>();
				part_load.Calculate(unitCode,
									unitConfig.GetKey("size"),
									polyKeysForHeating.Item1,
									polyKeysForHeating.Item2,
									datasWorkingWithAwg,
									ke.GeneralData.Recovery.Capacity,
									ke.GeneralData.Recovery.Power,
									COOLING_WATER_DT,
									RECOVERY_WATER_DT,
									RECOVERY_WATER_OUT_MIN,
									out outOfLimits,
									ke.GeneralData.WaterExchanger.Kcoefficient,
									ke.GeneralData.RecoveryExchanger.Kcoefficient2,
									ke.GeneralData.CoolingCircuit.ThermalDispersion,
									1,
									ke.Results.Cooling.Pumps.DeepCopy<List<pumpData>>(),
									ke.Results.Recovery.Pumps.DeepCopy<List<pumpData>>(),
									false,
									partLoad.OperatingMode.Water_Recovery,
									CalculationRules.none);

				// questo chiamo valorizza le datasets utilizzando il corretto coefficiente calcolato in automatico da zentaVio
				part_load.Calculate(unitCode,
									unitConfig.GetKey("size"),
									polyKeysForHeating.Item1,
									polyKeysForHeating.Item2,
									datasToSimulate,
									ke.GeneralData.Recovery.Capacity,
									ke.GeneralData.Recovery.Power,
									COOLING_WATER_DT,
									RECOVERY_WATER_DT,
									RECOVERY_WATER_OUT_MIN,
									out outOfLimits,
									ke.GeneralData.WaterExchanger.Kcoefficient,
									ke.GeneralData.RecoveryExchanger.Kcoefficient2,
									ke.GeneralData.CoolingCircuit.ThermalDispersion,
									1,
									ke.Results.Cooling.Pumps.DeepCopy<List<pumpData>>(),
									ke.Results.Recovery.Pumps.DeepCopy<List<pumpData>>(),
									false,
									partLoad.OperatingMode.Water_Recovery,
									ke.CalculationRule);

				// outOfLimits is overwritten by each call, so this check reflects only the second
				// calculation, the one made with ke's rule.
				if (outOfLimits)
				{
					ke.Messages.Add(new CalculationMessage() { where = eCalcWhere.Heating, message = eCalcMessages.OutOfLimits });
				}

				// Gestione dati caso PO come recupero AWG
				// mentre per il recupero del PO utilto i valori di source calcolati tramite awg
				var row_reducted = new partLoad.AirToWaterGridRow();
				// datasToSimulate has at least one row here, because this block runs only when
				// recovery has part-load rows. Its outer side is the same in every row, so row 0
				// stands for all.
				row_reducted.WaterIn = datasToSimulate[0].OuterWaterIn;
				row_reducted.WaterOut = datasToSimulate[0].OuterWaterOut;
				row_reducted.WaterDT = datasToSimulate[0].OuterWaterDt;
				row_reducted.WaterFlow = datasToSimulate[0].OuterWaterFlow;
				row_reducted.Fouling = datasToSimulate[0].OuterFouling;
				row_reducted.Glycol = datasToSimulate[0].OuterGlycol;
				row_reducted.GlycolType = datasToSimulate[0].OuterGlycolType;
				row_reducted.Drops = datasToSimulate[0].OuterDrops;
				row_reducted.Heads = datasToSimulate[0].OuterHeads;
				ke.Results.Recovery_CoolData.PartLoadData.Clear();

				// Index i matches across datasToSimulate, datasWorkingWithAwg and
				// Recovery.PartLoadData, since all three come from the same loop over the recovery
				// rows.
				for (int i = 0; i < datasToSimulate.Count; i++)
				{
					// questi sono i dati che servono per il dettaglio della caratteristica
					row_reducted.Capacity = (int)(datasWorkingWithAwg[i].Capacity - datasWorkingWithAwg[i].Power * ke.GeneralData.CoolingCircuit.ThermalDispersion + ke.Results.Recovery_CoolData.Current);
					// row_reducted is one object reused on every pass, so each entry is added
					// through DeepCopy rather than as the same reference.
					ke.Results.Recovery_CoolData.PartLoadData.Add(row_reducted.DeepCopy<partLoad.AirToWaterGridRow>());

					// questi sono i dati che servono per i grafici, COP, dettaglio puntuale
					ke.Results.Recovery.PartLoadData[i].Load = datasToSimulate[i].Load;
					ke.Results.Recovery.PartLoadData[i].WaterIn = datasToSimulate[i].InnerWaterIn;
					ke.Results.Recovery.PartLoadData[i].WaterOut = datasToSimulate[i].InnerWaterOut;
					ke.Results.Recovery.PartLoadData[i].WaterDT = datasToSimulate[i].InnerWaterDt;
					ke.Results.Recovery.PartLoadData[i].WaterFlow = datasToSimulate[i].InnerWaterFlow;
					ke.Results.Recovery.PartLoadData[i].Fouling = datasToSimulate[i].InnerFouling;
					ke.Results.Recovery.PartLoadData[i].Glycol = datasToSimulate[i].InnerGlycol;
					ke.Results.Recovery.PartLoadData[i].GlycolType = datasToSimulate[i].InnerGlycolType;
					ke.Results.Recovery.PartLoadData[i].Drops = datasToSimulate[i].InnerDrops;
					ke.Results.Recovery.PartLoadData[i].Heads = datasToSimulate[i].InnerHeads;

					ke.Results.Recovery.PartLoadData[i].Capacity = datasToSimulate[i].Capacity;
					ke.Results.Recovery.PartLoadData[i].Cycling = datasToSimulate[i].Cycling;
					ke.Results.Recovery.PartLoadData[i].EER = datasToSimulate[i].EER;
					ke.Results.Recovery.PartLoadData[i].Power = datasToSimulate[i].Power;
				}
			}
			/*********************** other partiload **********************/

			// IPLV
			ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode,
														 unitConfig.GetKey("size"),
														 polyKeysForCooling.Item1,
														 polyKeysForCooling.Item2,
														 ke.GeneralData.Cooling.Capacity,
														 ke.GeneralData.Cooling.Power,
														 COOLING_WATER_DT,
														 ke.GeneralData.WaterExchanger.Kcoefficient,
														 ke.Results.Cooling.Pumps.DeepCopy<List<pumpData>>(),
														 AHRI_RULE_FOR_50HZ);
		}

		/// <summary>
		/// Returns the polynomial coefficients for one type at a working point taken from ke's
		/// current results. Cooling types use the cooling air temperature, air-side heating types
		/// the heating air temperature, and water-recovery types the heating water outlet. Any
		/// other type gets NaN.
		/// </summary>
		private double[] loadPolyData(ePolyType unitType)
		{
			double tempWorkingPoint;
			// The cooling keys serve every type; PolynomialSearchKeys gives the same pair for all
			// modes.
			var polyKeysForCooling = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

			switch (unitType)
			{
				case ePolyType.CoolingCapacity:
				case ePolyType.CoolingAbsorbed:
					tempWorkingPoint = ke.Results.Cooling.AirExchanger.DryTemperature;
					break;
				case ePolyType.HeatingCapacity:
				case ePolyType.HeatingAbsorbed:
					tempWorkingPoint = ke.Results.Heating.AirExchanger.DryTemperature;
					break;
				case ePolyType.PolivalentCapacity_AirModeRecovery:
				case ePolyType.PolivalentAbsorbed_AirModeRecovery:
					tempWorkingPoint = ke.Results.Heating.AirExchanger.DryTemperature;
					break;
				case ePolyType.PolivalentCapacity_WaterModeRecovery:
				case ePolyType.PolivalentAbsorbed_WaterModeRecovery:
					tempWorkingPoint = ke.Results.Heating.WaterExchanger.OutletTemperature;
					break;
				default:
					tempWorkingPoint = Double.NaN;
					break;
			}

			return LoadPolynomial(unitCode, unitConfig.GetKey("size"), polyKeysForCooling.Item1, polyKeysForCooling.Item2, unitType, 0, tempWorkingPoint, 0);
		}

		/// <summary>
		/// Loads the pumps for both water sides and recomputes the standby counts from the plumbing
		/// codes. A code of "00" leaves that side's pump list untouched. Each pump's maximum input
		/// current is added to FLA and LRA, but only when that value is already above zero.
		/// </summary>
		private void loadPlumbingData()
		{
			int i;

			standby_pumps = 0;
			rec_standby_pumps = 0;

			// general check
			if (!unitConfig.IsValue("plumbing", "00"))
			{
				ke.Results.Cooling.Pumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("plumbing"), unitVolt);
				// Heating gets its own copy of the cooling pumps, so later changes to one list are
				// kept apart from the other.
				ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy<List<pumpData>>();

				// A main plumbing code starting with "D" counts every loaded pump once more as
				// standby. For example, 2 pumps give a total of 4 on the technical sheet.
				if (unitConfig.GetKey("plumbing").StartsWith("D"))
				{
					standby_pumps = ke.Results.Cooling.Pumps.Count;
				}

				for (i = 0; i < ke.Results.Cooling.Pumps.Count; i++)
				{
					if (ke.GeneralData.Electrics.FLA > 0)
					{
						ke.GeneralData.Electrics.FLA = ke.GeneralData.Electrics.FLA + ke.Results.Cooling.Pumps[i].MaximumInputCurrent;
					}
					if (ke.GeneralData.Electrics.LRA > 0)
					{
						ke.GeneralData.Electrics.LRA = ke.GeneralData.Electrics.LRA + ke.Results.Cooling.Pumps[i].MaximumInputCurrent;
					}
				}

				// An empty pump match adds a message that cannot be cleared. The check runs on the
				// results as a whole, after each side's pumps are loaded.
				if (!ke.Results.hasPumps())
				{
					ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });
				}
			}

			if (!unitConfig.IsValue("rec_plumbing", "00"))
			{
				ke.Results.Recovery.Pumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("rec_plumbing"), unitVolt);

				// On the recovery side the standby case is a code starting with "S".
				if (unitConfig.GetKey("rec_plumbing").StartsWith("S"))
				{
					rec_standby_pumps = ke.Results.Recovery.Pumps.Count;
				}

				for (i = 0; i < ke.Results.Recovery.Pumps.Count; i++)
				{
					if (ke.GeneralData.Electrics.FLA > 0)
					{
						ke.GeneralData.Electrics.FLA = ke.GeneralData.Electrics.FLA + ke.Results.Recovery.Pumps[i].MaximumInputCurrent;
					}
					if (ke.GeneralData.Electrics.LRA > 0)
					{
						ke.GeneralData.Electrics.LRA = ke.GeneralData.Electrics.LRA + ke.Results.Recovery.Pumps[i].MaximumInputCurrent;
					}
				}

				if (!ke.Results.hasPumps())
				{
					ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });
				}
			}
		}

		/// <summary>
		/// Envelopes are looked up by unit code, size and version only, with no secondary mode.
		/// </summary>
		private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
		{
			string version;

			version = unitConfig.GetKey("version");
			return LoadEnvelopes(unitCode, unitConfig.GetKey("size"), version, operationMode, eCalcWhere.None);
		}
	}
}
