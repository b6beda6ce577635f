/*
 * Configures and calculates one air-to-water heat pump for the selection tool, driving a
 * ConfigEngine to read keys such as size, version, fan_group, plumbing and heat_recovery. One of
 * the Init overloads must run first: it sets unitCode, unitConfig and isEngineLinked, and Setup
 * then fixes the default and limit temperatures. GetUnitData loads the unit's data into ke and
 * reuses it while the commercial code in oldComCode stays the same. It then runs calcWorkingModes,
 * which feeds polynomials, envelopes and nominal values into an AirToWater calculator and then
 * into the part-load and IPLV routines. TechnicalDocument and GetNotes read ke and DCPXon, so they
 * reflect the last GetUnitData call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static PageDocument.Document;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.ChillerSelector;
using Aldenex.Configurator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;

namespace Selection.air_to_water
{
	class NRG_2002_HP : _Base
	{
		//######################################################## CLASSE NRG 2002 HEATPUMP ################################################//

		#region Attributes

		#region Private

		private int unitVolt;
		/// <summary>
		/// Both voltages are set to 400 on each fresh load in GetUnitData and are handed to the
		/// AirToWater calculator; unitVolt also selects the pump list in loadPlumbingData.
		/// </summary>
		private int nominalVolt;

		/// <summary>
		/// When this is Checking, the Update* methods narrow the text box limits to the unit's
		/// envelopes instead of the fixed Setup limits.
		/// </summary>
		private Generic.eSelectionType selType;

		/// <summary>
		/// Commercial code of the last load; it is emptied when parsing or LoadValues fails, so the
		/// next GetUnitData call with the same code loads again instead of reusing ke.
		/// </summary>
		private string oldComCode = string.Empty;

		/// <summary>
		/// Set by loadPlumbingData to 1 or 0 and added to the running pump count in
		/// TechnicalDocument.
		/// </summary>
		private int standby_pumps;

		#endregion

		#endregion



		/// <summary>
		/// The ".UE" suffix is stripped so database lookups use the bare unit code. With
		/// isEngineLinked false, later calls push their commercial code into this engine
		/// themselves.
		/// </summary>
		public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
		{
			unitCode = unit_code.Replace(".UE", "");
			selType = sel_type;

			unitConfig = new ConfigEngine(unit_code);
			// Only a Checking selection binds the engine to matches.
			unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
			unitConfig.CommercialCode = commercial_code;

			isEngineLinked = false;

			Setup();
		}

		/// <summary>
		/// The selection type is inferred from the engine: BindToMatches gives Checking, anything
		/// else gives FreeCooling. Because the engine is linked, the other methods never overwrite
		/// its CommercialCode.
		/// </summary>
		public override void Init(ConfigEngine engine)
		{
			unitCode = engine.UnitCode.Replace(".UE", "");
			selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.FreeCooling;
			unitConfig = engine;

			isEngineLinked = true;

			Setup();
		}

		/// <summary>
		/// Setup fixes the limits and defaults used by the Update* methods and by calcWorkingModes.
		/// Reference inlets are derived later: in cooling, 7 + 5 = 12 at the inlet; in heating, 45
		/// − 5 = 40.
		/// </summary>
		private void Setup()
		{
			// A new partLoad is created on every Init, so part-load state does not carry over
			// between engines.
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


			HEATING_AIR_MIN = -15;
			HEATING_AIR_MAX = 42;
			HEATING_AIR = 7;

			HEATING_WATER_OUT_MIN = 25;
			HEATING_WATER_OUT_MAX = 60;
			HEATING_WATER_OUT = 45;

			HEATING_WATER_DT_MIN = 3;
			HEATING_WATER_DT_MAX = 10;
			HEATING_WATER_DT = 5;


			RECOVERY_WATER_OUT_MIN = 35;
			RECOVERY_WATER_OUT_MAX = 65;
			RECOVERY_WATER_OUT = 45;

			RECOVERY_WATER_DT_MIN = 3;
			RECOVERY_WATER_DT_MAX = 15;
			RECOVERY_WATER_DT = 5;


			UnitInfo.Family = UnitInfos.Families.AirCondensed;
			UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
			UnitInfo.IsGasReversible = true;
		}

		/// <summary>
		/// Two paths lead here. If the same commercial code was already loaded, unitDS's
		/// ClearAndCopyDataButKeepingPumps is called with ke and the loaded data is reused.
		/// Otherwise ke is taken from unitDS and filled from the configurator and database. In both
		/// cases CalculateToo decides whether calcWorkingModes runs. Returns false on parse or load
		/// failure, on copy messages, or on a too-cold recovery inlet; otherwise it returns true
		/// only when ke has no error messages.
		/// </summary>
		public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
		{
			if(oldComCode == unitDS.CommercialCode)
			{
				if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
				if (CalculateToo)
				{
					// Any message raised by the copy aborts the calculation and is handed back on
					// unitDS.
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
				// oldComCode is updated before parsing so that each failure path below can reset
				// it.
				ke = unitDS;
				oldComCode = unitDS.CommercialCode;

				if (!isEngineLinked)
				{
					unitConfig.CommercialCode = ke.CommercialCode;
				}

				// Reading the size is the first configurator access after setting the code, so
				// Message reports whether the code parsed; on a parse error the cache is reset and
				// nothing else is loaded.
				ke.UnitSize = unitConfig.GetKey("size");
				if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
				{
					oldComCode = string.Empty;
					return false;
				}

				ke.ClearData();

				ke.rateItaly = unitConfig.UnitRateIta;
				ke.rateForeign = unitConfig.UnitRateExp;

				// Nominal and unit voltage are the same here, so the calculator sees no voltage
				// correction between them.
				unitVolt = 400;
				nominalVolt = 400;

				//carico i dati della macchina
				if (!ke.LoadValues(unitConfig.GetKey("version"),
								   Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
								   Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
								   unitConfig.IsValue("heat_recovery", "°") ? "" : Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
								   unitConfig.GetKey("heat_recovery"), 
								   unitConfig.GetKey("version"),
								   unitConfig.GetKey("version"),
								   unitConfig.GetKey("version"),
								   unitConfig.GetKey("version"),
								   ""))
				{
					// A failed LoadValues also resets the cache, so a retry with the same code
					// reloads rather than using partial data.
					oldComCode = string.Empty;
					return false;
				}

				// Reference conditions come from the Setup defaults: cooling at air 35 with water
				// 12 → 7, and heating at air 7 DB / 6 WB with water 40 → 45.
				ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
				ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
				ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

				ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
				ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
				ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
				ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;


				// Sizes from 0502 upward use the inline-fan drawing and smaller sizes the recessed
				// one; "_SP" is appended whenever the technical space is not empty.
				if (unitConfig.IsSizeEqualToOrGreaterThan("0502"))
				{//inline
					ke.GeneralData.Dimensions.DrawingName = string.Format("Square_InlineFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
				}
				else
				{//recessed
					ke.GeneralData.Dimensions.DrawingName = string.Format("Square_RecessedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
				}


				// Plumbing data must load before the filter below. For plumbing 00 and 09, extras
				// whose ITEM ends in "0_" are removed.
				loadPlumbingData();
				if(unitConfig.IsValue("plumbing", "00") || unitConfig.IsValue("plumbing", "09"))
				{
					ke.EnergyData.Extras.RemoveAll(m => m.ITEM.EndsWith("0_"));
				}
			}

			// With CalculateToo false, the loaded data is returned without running the
			// working-mode calculation.
			if (CalculateToo)
			{
				//se unità con recupero scambio dovrà essere calcolato il flag "ToDo" del recupero
				if (unitConfig.IsValue("heat_recovery", "D"))
				{
					// For heat_recovery D, a recovery inlet below 35 stops the calculation with a
					// message before calcWorkingModes runs; at 35 or above only a note key is
					// attached.
					if(ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
					{
						unitDS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Recovery, message = Generic.eCalcMessages.TooLowInletTemp_Recovery });
						return false;
					}

					ke.Results.Recovery.Messages.Add(new Tuple<Generic.ResourceManagers, string>(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
				}

				calcWorkingModes();
			}

			// The caller's reference is set to ke, so it receives the calculated results and
			// messages.
			unitDS = ke;

			return !ke.Messages.HasErrors();
		}

		/// <summary>
		/// Returns (model, version) as polynomial search keys; the version is extended with the fan
		/// group only for fan_group J. The mode parameter does not change the result. When the
		/// engine is not linked, the engine's code is switched to commercialCode as a side effect.
		/// The method yields an empty pair before Init or on a parse error.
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

				if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
				{
					return Tuple.Create(string.Empty, string.Empty);
				}
			}

			string model = unitConfig.GetKey("model");
			string version = unitConfig.GetKey("version");

			if (unitConfig.IsValue("fan_group", "J"))
			{
				version = Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"));
			}

			return Tuple.Create(model, version);
		}


		//aggrega le versioni filtrate
		public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
		{
			// The controls are expected in a fixed order: cooling air, cooling water outlet,
			// heating water outlet. At least three items are required.
			if (!isEngineLinked)
			{
				unitConfig.CommercialCode = commercial_code;
			}

			UpdateCoolTBS(ctrls[0]);
			UpdateCoolTWout(ctrls[1]);
			UpdateHeatTWout(ctrls[2]);
		}

		public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
		{
			if (!isEngineLinked)
			{
				unitConfig.CommercialCode = commercialCode;
			}

			// Envelopes come from this class only when the engine ends up holding the requested
			// code; a linked engine with another code falls back to the base, and the parameters
			// are not passed on.
			if (unitConfig.CommercialCode == commercialCode)
			{
				return loadEnvelopes(mode);
			}

			return base.GetEnvelopes(commercialCode, mode);
		}

		/// <summary>
		/// Lists matching units only when "air_heatpump" was searched. Candidates come from the
		/// database by version and capacity window. For each size/version row, the engine's chosen
		/// options are overwritten in place to try every fan group except M with each application.
		/// A candidate is kept when it passes CheckConfiguration and its cooling and heating
		/// envelopes contain the reference outlet temperatures.
		/// </summary>
		public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
		{
			List<Tuple<string, string>> availableUnits = new List<Tuple<string, string>>();

			if (!searchedKeys.Contains("air_heatpump")) return availableUnits;

			List<string> targetApplication = new List<string>(), fanGroup;
			List<Envelope> environments, environmentsHeat;
			Tuple<int, int> rangeCooling = new Tuple<int, int>(0, 0), rangeHeating = new Tuple<int, int>(0, 0);

			if (searchedKeys.Contains("version-standard")) targetApplication.Add("°");
			if (searchedKeys.Contains("version-highefficiency")) targetApplication.Add("A");
			if (searchedKeys.Contains("version-lownoise-standard")) targetApplication.Add("L");
			if (searchedKeys.Contains("version-lownoise-highefficiency")) targetApplication.Add("E");

			for (int i = 0; i < targetApplication.Count; i++)
			{
				targetApplication[i] = Generic.BuildDbVersion(targetApplication[i]);
			}

			// Each window is Capacity_Asked scaled by (1 ± tolerance/100); a mode with nothing
			// asked keeps the (0, 0) pair.
			if (referenceDS.Results.Cooling.Capacity_Asked > 0)
			{
				rangeCooling = new Tuple<int, int>(
					referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
					referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
			}

			if (referenceDS.Results.Heating.Capacity_Asked > 0)
			{
				rangeHeating = new Tuple<int, int>(
					referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100),
					referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100));
			}

			//cerco combinazioni per la versione
			DataTable possibleCombinations = Generic.FindUnitRange(unitCode, targetApplication.ToArray(), rangeCooling, rangeHeating);

			if (possibleCombinations == null || possibleCombinations.Rows.Count == 0) return availableUnits;
			
			// fanGroup is a template built from the engine's current options. Index 0 and the
			// version slot are replaced per database row, and the other slots are replaced in the
			// loops below.
			fanGroup = unitConfig.GetChosenOptions();

			bool added = false;
			foreach (DataRow dr in possibleCombinations.Rows)
			{
				fanGroup[0] = dr["Size"].ToString();
				fanGroup[unitConfig.GetKeyIndex("version")] = dr["Version"].ToString();

				foreach (string fan in unitConfig.GetKeyOptionList("fan_group"))
				{
					if (fan == "M")
					{
						continue;
					}
					// Reset for each fan group, so at most one application is added per
					// size/version/fan combination: the first one that passes all checks.
					added = false;

					fanGroup[unitConfig.GetKeyIndex("fan_group")] = fan;

					foreach (string app in unitConfig.GetKeyOptionList("application"))
					{
						if (added) break;

						fanGroup[unitConfig.GetKeyIndex("application")] = app;

						//deve passare le verifiche, se non passa controlla prossime combinazioni
						if (!unitConfig.CheckConfiguration(fanGroup))
						{
							continue;
						}

						environments = loadEnvelopes(fanGroup[unitConfig.GetKeyIndex("size")], Generic.BuildDbVersion(fanGroup[unitConfig.GetKeyIndex("application")], fanGroup[unitConfig.GetKeyIndex("version")], fanGroup[unitConfig.GetKeyIndex("fan_group")]), Generic.eCalcWhere.Cooling);
						environmentsHeat = loadEnvelopes(fanGroup[unitConfig.GetKeyIndex("size")], Generic.BuildDbVersion(fanGroup[unitConfig.GetKeyIndex("application")], fanGroup[unitConfig.GetKeyIndex("version")], fanGroup[unitConfig.GetKeyIndex("fan_group")]), Generic.eCalcWhere.Heating);

						//le temperature fornite devono ricadere nelle envelopes di ogni unità
						if (environments.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature)
							&& environmentsHeat.IsInRangeOfYaxis((float)referenceDS.Results.Heating.WaterExchanger.OutletTemperature))
						{
							// The cooling outlet is tested against the X axis of the cooling
							// envelopes and the heating outlet against the Y axis of the heating
							// envelopes. The displayed name is UnitName followed by all option
							// codes joined.
							availableUnits.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", fanGroup.ToArray())));

							added = true;
						}

					}
				}
			}

			return availableUnits;
		}

		/// <summary>
		/// True for versions L and E above size 0352, and always for fan_group J or heat_recovery
		/// D.
		/// </summary>
		public override bool hasFanSpeedControl()
		{
			bool retVal = false;

			//dal 0352H curva di rumorosità differnte
			if (unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E"))
			{
				retVal = unitConfig.IsSizeGreaterThan("0352");
			}

			retVal = retVal || unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("heat_recovery", "D");

			return retVal;
		}

		public override Paragraph[] TechnicalDocument(string language = null)
		{
			// Returns null until GetUnitData has set ke.
			if (ke == null || unitConfig == null)
			{
				return null;
			}

			// DCP output is shown when the calculator activated DCPX, or when the unit has fan
			// speed control without fan_group J.
			bool dcpOut = this.DCPXon || (hasFanSpeedControl() && !unitConfig.IsValue("fan_group", "J"));

			return Generic.GetTechnicalDocument(language, unitConfig, "model", dcpOut, this.DCPXon, false, ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature,
				ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature, ke.Results.Heating.Capacity,
				ke.Results.Heating.AirExchanger.DryTemperature, ke.Results.Heating.AirExchanger.WetTemperature, ke.Results.Heating.WaterExchanger.InletTemperature,
				ke.Results.Heating.WaterExchanger.OutletTemperature, ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber,
				ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(), unitConfig.IsValue("plumbing", "00") ? null : "plumbing",
				ke.Results.Cooling.Pumps.Count + this.standby_pumps, ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
				ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity, mSystem_converter);
		}

		/// <summary>
		/// Builds warning notes only when warningOnly is set; otherwise, and before any data is
		/// loaded, it returns an empty list.
		/// </summary>
		public override List<baseElement> GetNotes(bool warningOnly, string language = null)
		{
			List<baseElement> retVal = new List<baseElement>();

			if (ke == null)
			{
				return retVal;
			}

			if (warningOnly)
			{
				// Warns when a D recovery unit ended with recovery not done. calcWorkingModes
				// clears that flag when the cooling air is below 20.
				if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
				{
					retVal.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
				}

				if (this.DCPXon)
				{
					retVal.Add(new FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
				}

				// A cooling air dry temperature below −10 asks for the XLA accessory.
				if(ke.Results.Cooling.AirExchanger.DryTemperature < -10)
				{
					retVal.Add(new FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
				}
			}

			return retVal;
		}

		#region Private Methods

		/// <summary>
		/// A value outside the limits is reset to the default, not clamped. For example, 50 against
		/// the fixed 48 maximum becomes 35. For Checking, the limits come from the Y axis of the
		/// cooling envelopes. Rounding to 5 decimals keeps float noise from tripping the bounds
		/// test.
		/// </summary>
		private void UpdateCoolTBS(control_item tbox)
		{
			double min = COOLING_AIR_MIN;
			double max = COOLING_AIR_MAX;
			double act = COOLING_AIR;

			double value = Math.Round(tbox.value, 5);

			if (selType == Generic.eSelectionType.Checking)
			{
				List<Envelope> envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
				min = envelopes.Min(envelope => envelope.MinY());
				max = envelopes.Max(envelope => envelope.MaxY());
			}

			if (value < min | value > max)
			{
				tbox.value = act;
			}

			tbox.minimum_value = min;
			tbox.maximum_value = max;
		}

		/// <summary>
		/// For Checking, the cooling outlet limits come from the X axis of the cooling envelopes,
		/// and the default is lowered to the envelope maximum when it exceeds it. For example, with
		/// max 5, an out-of-range value is reset to 5 rather than 7.
		/// </summary>
		private void UpdateCoolTWout(control_item tbox)
		{
			double min = COOLING_WATER_OUT_MIN;
			double max = COOLING_WATER_OUT_MAX;
			double act = COOLING_WATER_OUT;

			double value = Math.Round(tbox.value, 5);

			if (selType == Generic.eSelectionType.Checking)
			{
				List<Envelope> envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
				min = envelopes.Min(envelope => envelope.MinX());
				max = envelopes.Max(envelope => envelope.MaxX());
				if (act > max)
				{
					act = max;
				}
			}

			if (value < min | value > max)
			{
				tbox.value = act;
			}

			tbox.minimum_value = min;
			tbox.maximum_value = max;
		}

		/// <summary>
		/// The heating outlet limits come from the Y axis of the heating envelopes when Checking.
		/// Unlike cooling, the default of 45 is not adjusted.
		/// </summary>
		private void UpdateHeatTWout(control_item tbox)
		{
			double min = HEATING_WATER_OUT_MIN;
			double max = HEATING_WATER_OUT_MAX;
			double act = HEATING_WATER_OUT;

			double value = Math.Round(tbox.value, 5);

			if (selType == Generic.eSelectionType.Checking)
			{
				List<Envelope> envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);
				min = envelopes.Min((envelope => envelope.MinY()));
				max = envelopes.Max((envelope => envelope.MaxY()));
			}

			if (value < min | value > max)
			{
				tbox.value = act;
			}

			tbox.minimum_value = min;
			tbox.maximum_value = max;
		}

		#region Calcolo delle problematiche

		/// <summary>
		/// Assembles the cooling, heating and recovery inputs for AirToWater from nominal data,
		/// Setup defaults, polynomials and envelopes. It runs the calculator on ke, then, unless
		/// only selection is wanted, runs the energy analysis, part load and IPLV. Cooling uses the
		/// water exchanger's Kcoefficient and heating uses Kcoefficient2.
		/// </summary>
		private void calcWorkingModes()
		{
			AirToWater hpCalc;

			AirToWater.UnitInfo cooling = new AirToWater.UnitInfo();
			AirToWater.UnitInfo heating = new AirToWater.UnitInfo();
			AirToWater.UnitInfo recovery = new AirToWater.UnitInfo();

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
			cooling.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
			cooling.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
			cooling.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

			heating.Capacity = ke.GeneralData.Heating.Capacity;
			heating.Power = ke.GeneralData.Heating.Power;
			heating.Current = ke.GeneralData.Heating.Current;
			heating.Air_temperature = HEATING_AIR;
			heating.WaterOut_temperature = HEATING_WATER_OUT;
			heating.DT = HEATING_WATER_DT;
			heating.DT_min = HEATING_WATER_DT_MIN;
			heating.DT_max = HEATING_WATER_DT_MAX;
			heating.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient2;
			heating.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
			heating.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
			heating.coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity);
			heating.coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed);
			heating.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);

			// For plumbing 09, the diagram's first value (truncated to int) and second value are
			// added to both modes' power and current.
			if(unitConfig.IsValue("plumbing", "09"))//pump insert
			{
				double[] diag = Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, "20", "0");
				cooling.Power += (int)diag[0];
				cooling.Current += diag[1];
				heating.Power += (int)diag[0];
				heating.Current += diag[1];
			}

			if (ke.Results.Recovery.ToDo)
			{
				recovery.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
				recovery.Capacity = ke.GeneralData.Recovery.Capacity;
				recovery.Power = ke.GeneralData.Recovery.Power;
				recovery.WaterOut_temperature = RECOVERY_WATER_OUT;
				recovery.DT = RECOVERY_WATER_DT;
				recovery.DT_min = RECOVERY_WATER_DT_MIN;
				recovery.DT_max = RECOVERY_WATER_DT_MAX;
				recovery.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
				recovery.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
				recovery.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;

				//limito recupero per temperature ambiente superiori a 20°
				ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
			}

			hpCalc = new AirToWater(cooling, null, heating, recovery, this.nominalVolt, this.unitVolt, ke.CalculationRule);
			hpCalc.SkipStatusOnErrors = this.SkipStatusOnErrors;

			hpCalc.Run(ke);

			//accessori su unità
			this.DCPXon = hpCalc.IsDCPactive;

			ke.Messages.AddRange(hpCalc.Messages);

			// In OnlySelection mode, energy analysis, part load and IPLV are all skipped.
			if (CalculationMode == SelectionCalculationMode.OnlySelection)//only selection
			{
				return;
			}

			// The search keys are computed once and reused by every part-load call below.
			Tuple<string, string> cool_tuple = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode), heat_tuple = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);

			// Each energy analysis runs only if that mode's calculation succeeded and part-load
			// data exists for the unit.
			if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), cool_tuple.Item1, cool_tuple.Item2, partLoad.OperatingMode.Cooling))
			{
				hpCalc.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, cool_tuple.Item1, cool_tuple.Item2, COOLING_WATER_DT);
			}
			if (ke.Results.Heating.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), heat_tuple.Item1, heat_tuple.Item2, partLoad.OperatingMode.Heating))
			{
				hpCalc.Calculate_Heating_EnergyAnalysis(ref ke, unitCode, heat_tuple.Item1, heat_tuple.Item2, HEATING_WATER_DT, 1, partLoad.OperatingMode.Heating);
			}

			// A first row with WaterDT 0 takes the full-load water flow. After the part-load
			// calculation, a 100% row is overwritten with the full-load capacity, power and COP so
			// it matches the main result.
			if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
			{
				if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
				{
					ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
				}

				part_load.Calculate(unitCode, unitConfig.GetKey("size"), cool_tuple.Item1, cool_tuple.Item2, ke.Results.Cooling.PartLoadData,
					ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient,
					1, ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling, ke.CalculationRule);

				if (ke.Results.Cooling.PartLoadData[0].Load == 100)
				{
					ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
					ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
					ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
				}
			}

			// The heating part load mirrors cooling with Kcoefficient2. After it, the cooling IPLV
			// is computed under the 50 Hz AHRI rule whenever this point is reached.
			if (ke.Results.Heating.PartLoadData.Count > 0 && ke.Results.Heating.Status)
			{
				if (ke.Results.Heating.PartLoadData[0].WaterDT == 0)
				{
					ke.Results.Heating.PartLoadData[0].WaterFlow = ke.Results.Heating.WaterExchanger.Flow;
				}

				part_load.Calculate(unitCode, unitConfig.GetKey("size"), heat_tuple.Item1, heat_tuple.Item2, ke.Results.Heating.PartLoadData,
					ke.GeneralData.Heating.Capacity, ke.GeneralData.Heating.Power, HEATING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient2,
					1, ke.Results.Heating.Pumps.DeepCopy(), partLoad.OperatingMode.Heating, ke.CalculationRule);

				if (ke.Results.Heating.PartLoadData[0].Load == 100)
				{
					ke.Results.Heating.PartLoadData[0].Capacity = ke.Results.Heating.Capacity;
					ke.Results.Heating.PartLoadData[0].Power = ke.Results.Heating.Power;
					ke.Results.Heating.PartLoadData[0].EER = ke.Results.Heating.COP();
				}
			}

			//calcolo IPLV
			ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), cool_tuple.Item1, cool_tuple.Item2, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power,
				COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), Generic.AHRI_RULE_FOR_50HZ);
		}

		/// <summary>
		/// Picks the outdoor air temperature and search keys per polynomial type: cooling types and
		/// partial recovery use the cooling air dry temperature, and heating types use the heating
		/// one. Any other type loads with NaN and empty keys.
		/// </summary>
		private double[] loadPolyData(Generic.ePolyType unitType)
		{
			double outTemp = double.NaN;
			Tuple<string, string> searchKeys;

			switch (unitType)
			{
				case Generic.ePolyType.CoolingCapacity:
				case Generic.ePolyType.CoolingAbsorbed:
					{
						outTemp = ke.Results.Cooling.AirExchanger.DryTemperature;
						searchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
						break;
					}
				case Generic.ePolyType.HeatingCapacity:
				case Generic.ePolyType.HeatingAbsorbed:
					{
						outTemp = ke.Results.Heating.AirExchanger.DryTemperature;
						searchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);
						break;
					}
				case Generic.ePolyType.PartialRecoveryCapacity:
					{
						outTemp = ke.Results.Cooling.AirExchanger.DryTemperature;
						searchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Air_Recovery, unitConfig.CommercialCode);
						break;
					}
				default:
					{
						outTemp = double.NaN;
						searchKeys = Tuple.Create(string.Empty, string.Empty);
						break;
					}
			}

			return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), searchKeys.Item1, searchKeys.Item2, unitType, 0, outTemp, 0);
		}

		/// <summary>
		/// Resets standby_pumps on every load and returns early for plumbing 00 and 09. Otherwise
		/// heating gets a deep copy of the cooling pump list, so later changes to one do not affect
		/// the other.
		/// </summary>
		private void loadPlumbingData()
		{
			standby_pumps = 0;
			if (unitConfig.IsValue("plumbing", new string[] { "00", "09" }))
			{ return; }

			//versione pompa SERVE DA PARTE DEL CLIENTE
			ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);
			ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();

			if (ke.Results.Cooling.Pumps.Count > 0)
			{
				int stdby = 0;
				// The digits after the plumbing code's first character decide standby: an even
				// number gives 1 and an odd one 0. For example, "03" parses to 3 and gives 0.
				if (int.TryParse(unitConfig.GetKey("plumbing").Substring(1), out stdby))
				{
					standby_pumps = (stdby % 2 == 0 ? 1 : 0);
				}
			}

			foreach (pumpData pump in ke.Results.Cooling.Pumps)
			{
				// Each pump's maximum current is added to FLA and LRA only when that value is
				// already positive.
				if (ke.GeneralData.Electrics.FLA > 0)
				{ ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent; }

				if (ke.GeneralData.Electrics.LRA > 0)
				{ ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent; }
			}

			//se problema pompe
			if (ke.Results.hasPumps() == false)
			{ ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false }); }
		}

		/// <summary>
		/// The envelope version combines application, version and fan group from the engine's
		/// current options.
		/// </summary>
		private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
		{
			return loadEnvelopes(unitConfig.GetKey("size"), Generic.BuildDbVersion(unitConfig.GetKey("application"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), operationMode);
		}

		/// <summary>
		/// For heat_recovery D, the envelope tagged "dcp" is merged into the standard envelope and
		/// removed from the list. The check reads the engine's current option, not the size and
		/// version passed in.
		/// </summary>
		private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode)
		{
			List<Envelope> envelopes = Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode, Generic.eCalcWhere.None);

			//solo per unità con recupero scambio la dcp diventa una delle envelopes
			if (unitConfig.IsValue("heat_recovery", "D"))
			{
				Envelope dcp = envelopes.Find(env => env.Tag == "dcp");
				Envelope standard = envelopes.Find(env => env.Type == Envelope.EnvelopeType.Standard);

				if (standard != null & dcp != null)
				{
					standard.MergeWith(dcp);
					envelopes.Remove(dcp);
				}
			}

			return envelopes;
		}

		#endregion

		#endregion

	}
}
