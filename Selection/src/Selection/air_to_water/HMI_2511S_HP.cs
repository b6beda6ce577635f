/*
 * Models an air-to-water reversible heat pump for the selection framework by overriding the _Base
 * hooks. Init binds a configuration engine and calls Setup, which fixes the default and allowed
 * temperatures. GetUnitData then loads the unit into the shared field ke for a commercial code and
 * caches that code in oldComCode, so a repeat call with the same code only recalculates.
 * calcWorkingModes feeds ke and full-load performance tables into an AirToWater run, then replaces
 * results at fixed rating points with declared data. The document, diagram and envelope methods
 * all read the size and power supply that unitConfig currently holds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using zentaVio;

namespace Selection.air_to_water
{
	internal class HMI_2511S_HP : _Base
	{
		/// <summary>
		/// Each member's integer value, turned into a string, is the main tag that GetDeclaredData
		/// looks up: Standard serves cooling and 45 °C heating, Floor serves 35 °C heating and
		/// HighTemperature serves 55 °C heating with an 8 K step.
		/// </summary>
		private enum DeclaredData
		{
			Standard = 80,
			Floor = 81,
			HighTemperature = 82
		}

		/// <summary>
		/// Set to 230 on a fresh load in GetUnitData and to 400 when power_supply is "T"; it
		/// selects the pump list and goes to AirToWater, and cached calls reuse the value from the
		/// last load.
		/// </summary>
		private int unitVolt;

		/// <summary>
		/// Always set to the same value as unitVolt; AirToWater receives both.
		/// </summary>
		private int nominalVolt;

		private Generic.eSelectionType selType;

		/// <summary>
		/// Commercial code currently loaded into ke; an empty value forces the next GetUnitData
		/// call to load from scratch.
		/// </summary>
		private string oldComCode = string.Empty;

		/// <summary>
		/// unitCode loses the twin suffix but the engine is built from the raw unit_code;
		/// BindToMatches is true only for Checking selections, and an unlinked engine has its
		/// commercial code overwritten by later calls.
		/// </summary>
		public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
		{
			unitCode = Aldenex.Configurator.ConfigHelpers.RemoveTwinSuffix(unit_code);
			selType = sel_type;
			unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
			unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
			unitConfig.CommercialCode = commercial_code;
			isEngineLinked = false;
			Setup();
		}

		/// <summary>
		/// A linked engine keeps its own commercial code, because GetUnitData and GetEnvelopes
		/// write CommercialCode only when isEngineLinked is false.
		/// </summary>
		public override void Init(Aldenex.Configurator.ConfigEngine engine)
		{
			unitCode = Aldenex.Configurator.ConfigHelpers.RemoveTwinSuffix(engine.UnitCode);
			selType = (engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Generic);
			unitConfig = engine;
			isEngineLinked = true;
			Setup();
		}

		/// <summary>
		/// These defaults become the reference conditions in GetUnitData: cooling inlet 7 + 5 = 12
		/// °C, and heating inlet 45 - 5 = 40 °C.
		/// </summary>
		private void Setup()
		{
			part_load = new Aldenex.ChillerSelector.partLoad();
			COOLING_AIR_MIN = -15.0;
			COOLING_AIR_MAX = 48.0;
			COOLING_AIR = 35.0;
			COOLING_WATER_OUT_MIN = 5.0;
			COOLING_WATER_OUT_MAX = 25.0;
			COOLING_WATER_OUT = 7.0;
			COOLING_WATER_DT_MIN = 3.0;
			COOLING_WATER_DT_MAX = 10.0;
			COOLING_WATER_DT = 5.0;
			HEATING_AIR_MIN = -25.0;
			HEATING_AIR_MAX = 35.0;
			HEATING_AIR = 7.0;
			HEATING_WATER_OUT_MIN = 20.0;
			HEATING_WATER_OUT_MAX = 65.0;
			HEATING_WATER_OUT = 45.0;
			HEATING_WATER_DT_MIN = 3.0;
			HEATING_WATER_DT_MAX = 10.0;
			HEATING_WATER_DT = 5.0;
			base.UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
			base.UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;
			base.UnitInfo.IsGasReversible = true;
		}

		/// <summary>
		/// When the code matches oldComCode the cached ke is reused and only recalculated, and a
		/// message from ClearAndCopyDataButKeepingPumps fails the call. Otherwise ke is rebuilt
		/// from unitDS and the configuration engine before calcWorkingModes runs.
		/// </summary>
		public override bool GetUnitData(ref Aldenex.ChillerSelector.Calculator.sAWchiller unitDS, bool CalculateToo = true)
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
				// ke is assigned to unitDS before anything is loaded. An early return false below
				// therefore leaves ke only partly loaded, so oldComCode is cleared there and the next
				// call reloads.
				ke = unitDS;
				oldComCode = unitDS.CommercialCode;
				if (!isEngineLinked)
				{
					unitConfig.CommercialCode = ke.CommercialCode;
				}
				// If the commercial code cannot be parsed, oldComCode is cleared so the next call
				// does not take the cached path with a broken ke.
				ke.UnitSize = unitConfig.GetKey("size");
				if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
				{
					oldComCode = string.Empty;
					return false;
				}
				// ClearData runs only after the code has parsed, so a parse failure leaves ke's
				// earlier contents untouched.
				ke.ClearData();
				ke.rateItaly = unitConfig.UnitRateIta;
				ke.rateForeign = unitConfig.UnitRateExp;
				unitVolt = 230;
				nominalVolt = 230;
				// Any power_supply value other than "T" keeps 230 V.
				if (unitConfig.IsValue("power_supply", "T"))
				{
					unitVolt = 400;
					nominalVolt = 400;
				}
				// The power_supply key is passed in two argument positions and every other key is
				// empty; a load failure resets the cache, as the parse failure does.
				if (!ke.LoadValues(unitConfig.GetKey("power_supply"), "", "", "", "", "", unitConfig.GetKey("power_supply"), "", "", ""))
				{
					oldComCode = string.Empty;
					return false;
				}
				ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
				ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
				ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
				ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
				// Heating wet bulb is one degree below dry bulb, 7 - 1 = 6 °C with the defaults.
				ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1.0;
				ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
				ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;
				// A non-empty technical space selects the "_SP" drawing, FrontFans_One_SP.jpg, and
				// otherwise FrontFans_One.jpg.
				ke.GeneralData.Dimensions.DrawingName = $"FrontFans_One{((!ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty()) ? "_SP" : "")}.jpg";
				// Runs after the voltage is decided, because the pump list is chosen by unitVolt.
				loadPlumbingData();
				ke.EnergyData.IsLowHeatCertified = false;
				// The flag is cleared on the main energy data and on each extra entry.
				ke.EnergyData.Extras.ToList().ForEach((Aldenex.ChillerSelector.Calculator.EnergyData.ExtraData e) => e.IsLowHeatCertified = false);
			}
			if (CalculateToo)
			{
				calcWorkingModes();
			}
			// Working weight is set only when both values are positive, and the water content is
			// truncated: 150 kg empty plus 3.8 content gives 153.
			if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0.0)
			{
				ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content;
			}
			unitDS = ke;
			// The call reports success unless an error is among the messages, so warnings alone
			// still return true.
			return !ke.Messages.HasErrors();
		}

		public override bool CanPartload()
		{
			return false;
		}

		/// <summary>
		/// A linked engine is never re-pointed, so this model's envelopes come back only if the
		/// engine already holds commercialCode; otherwise the base class answers. The extra
		/// parameters are not passed on.
		/// </summary>
		public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
		{
			if (!isEngineLinked)
			{
				unitConfig.CommercialCode = commercialCode;
			}
			if (unitConfig.CommercialCode == commercialCode)
			{
				return loadEnvelopes(mode);
			}
			return base.GetEnvelopes(commercialCode, mode);
		}

		/// <summary>
		/// An empty list is returned unless both "air_heatpump" and "version-standard" are
		/// searched. For each mode that asks for a capacity, the range is that capacity ± its
		/// tolerance, truncated; a mode that asks for none keeps (0, 0).
		/// </summary>
		public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, Aldenex.ChillerSelector.Calculator.sAWchiller referenceDS)
		{
			List<Tuple<string, string>> list = new List<Tuple<string, string>>();
			Tuple<int, int> tuple = new Tuple<int, int>(0, 0);
			Tuple<int, int> tuple2 = new Tuple<int, int>(0, 0);
			if (!searchedKeys.Contains("air_heatpump"))
			{
				return list;
			}
			if (!searchedKeys.Contains("version-standard"))
			{
				return list;
			}
			if (referenceDS.Results.Cooling.Capacity_Asked > 0)
			{
				// Example: an asked capacity of 20 with a tolerance of 10 gives (18, 22).
				tuple = new Tuple<int, int>((int)((double)referenceDS.Results.Cooling.Capacity_Asked * (1.0 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)), (int)((double)referenceDS.Results.Cooling.Capacity_Asked * (1.0 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)));
			}
			if (referenceDS.Results.Heating.Capacity_Asked > 0)
			{
				tuple2 = new Tuple<int, int>((int)((double)referenceDS.Results.Heating.Capacity_Asked * (1.0 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0)), (int)((double)referenceDS.Results.Heating.Capacity_Asked * (1.0 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0)));
			}
			DataTable dataTable = Generic.FindUnitRange(unitCode, null, tuple, tuple2, null);
			if (dataTable == null || dataTable.Rows.Count == 0)
			{
				return list;
			}
			// Saved because ForceKey below changes the shared engine's size on every row.
			string currentComCode = unitConfig.CommercialCode;
			foreach (DataRow row in dataTable.Rows)
			{
				// Forcing each size onto the shared unitConfig changes its current size. After the
				// loop, the configuration is set back to its previous commercial code.
				unitConfig.ForceKey("size", row["Size"].ToString());
				list.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.CommercialCode));
			}
			// Puts the engine back on the code it held before, so later calls still see the unit
			// that was loaded.
			unitConfig.CommercialCode = currentComCode;
			return list;
		}

		public override bool hasFanSpeedControl()
		{
			return true;
		}

		/// <summary>
		/// Returns null until GetUnitData has set ke; otherwise it reports the results of the last
		/// calculation with the "model" key and the unit's circuit, exchanger and hydro-kit counts.
		/// </summary>
		public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
		{
			if (ke == null || unitConfig == null)
			{
				return null;
			}
			return Generic.GetTechnicalDocument(language, unitConfig, "model", false, false, false, ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature, ke.Results.Heating.Capacity, ke.Results.Heating.AirExchanger.DryTemperature, ke.Results.Heating.AirExchanger.WetTemperature, ke.Results.Heating.WaterExchanger.InletTemperature, ke.Results.Heating.WaterExchanger.OutletTemperature, ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(), null, ke.Results.Cooling.Pumps.Count, ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity, mSystem_converter);
		}

		/// <summary>
		/// Returns an empty list in every case, whether or not ke is loaded.
		/// </summary>
		public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
		{
			List<PageDocument.Document.baseElement> list = new List<PageDocument.Document.baseElement>();
			if (ke == null)
			{
				return list;
			}
			return list;
		}

		/// <summary>
		/// The size and power supply come from unitConfig; mode is not used, and any exception is
		/// swallowed so the caller receives null.
		/// </summary>
		public override double[] GetGenericDiagram(string mainTag, string subTag, Generic.eCalcWhere mode = Generic.eCalcWhere.None)
		{
			try
			{
				return Generic.LoadGenericDiagram_NoCatch(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("power_supply"), mainTag, subTag);
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// Returns 1.0 only when mainTag is "11300" and 0.0 otherwise; subTag and mode are ignored.
		/// </summary>
		public override double GetGenericDiagramValue(string mainTag, string subTag, Generic.eCalcWhere mode)
		{
			if (mainTag == "11300")
			{
				return 1.0;
			}
			return 0.0;
		}

		/// <summary>
		/// Cooling and heating each get a UnitInfo built from ke's nominal data, the Setup defaults
		/// and full-load capacity and absorbed-power tables for the current size, and both share
		/// the water exchanger coefficient and flow limits.
		/// </summary>
		private void calcWorkingModes()
		{
			Aldenex.ChillerSelector.AirToWater.UnitInfo unitInfo = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
			unitInfo.Capacity = ke.GeneralData.Cooling.Capacity;
			unitInfo.Power = ke.GeneralData.Cooling.Power;
			unitInfo.Current = ke.GeneralData.Cooling.Current;
			unitInfo.Air_temperature = COOLING_AIR;
			unitInfo.WaterOut_temperature = COOLING_WATER_OUT;
			unitInfo.DT = COOLING_WATER_DT;
			unitInfo.DT_min = COOLING_WATER_DT_MIN;
			unitInfo.DT_max = COOLING_WATER_DT_MAX;
			unitInfo.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
			unitInfo.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
			unitInfo.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
			unitInfo.pt_capacity = Aldenex.ChillerSelector.PerformanceTables.LoadPerformanceTables(unitConfig.UnitCode, unitConfig.GetKey("size"), string.Empty, Generic.ePolyType.CoolingCapacity, Aldenex.ChillerSelector.PerformanceTables.LoadingType.FullLoad);
			unitInfo.pt_power = Aldenex.ChillerSelector.PerformanceTables.LoadPerformanceTables(unitConfig.UnitCode, unitConfig.GetKey("size"), string.Empty, Generic.ePolyType.CoolingAbsorbed, Aldenex.ChillerSelector.PerformanceTables.LoadingType.FullLoad);
			unitInfo.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
			Aldenex.ChillerSelector.AirToWater.UnitInfo unitInfo2 = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
			unitInfo2.Capacity = ke.GeneralData.Heating.Capacity;
			unitInfo2.Power = ke.GeneralData.Heating.Power;
			unitInfo2.Current = ke.GeneralData.Heating.Current;
			unitInfo2.Air_temperature = HEATING_AIR;
			unitInfo2.WaterOut_temperature = HEATING_WATER_OUT;
			unitInfo2.DT = HEATING_WATER_DT;
			unitInfo2.DT_min = HEATING_WATER_DT_MIN;
			unitInfo2.DT_max = HEATING_WATER_DT_MAX;
			unitInfo2.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
			unitInfo2.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
			unitInfo2.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
			unitInfo2.pt_capacity = Aldenex.ChillerSelector.PerformanceTables.LoadPerformanceTables(unitConfig.UnitCode, unitConfig.GetKey("size"), string.Empty, Generic.ePolyType.HeatingCapacity, Aldenex.ChillerSelector.PerformanceTables.LoadingType.FullLoad);
			unitInfo2.pt_power = Aldenex.ChillerSelector.PerformanceTables.LoadPerformanceTables(unitConfig.UnitCode, unitConfig.GetKey("size"), string.Empty, Generic.ePolyType.HeatingAbsorbed, Aldenex.ChillerSelector.PerformanceTables.LoadingType.FullLoad);
			unitInfo2.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);
			Aldenex.ChillerSelector.AirToWater airToWater = new Aldenex.ChillerSelector.AirToWater(unitInfo, null, unitInfo2, null, nominalVolt, unitVolt, ke.CalculationRule);
			airToWater.HasPerformanceTable = true;
			airToWater.SkipStatusOnErrors = SkipStatusOnErrors;
			airToWater.Run(ke);
			// The DCP state and all AirToWater messages are copied out after the run, so the
			// messages sit on ke for GetUnitData's error check.
			base.DCPXon = airToWater.IsDCPactive;
			ke.Messages.AddRange(airToWater.Messages);
			// At the cooling rating point (air 35 °C, 5 K step, no glycol, 7 °C outlet) the
			// declared capacity and power replace the calculated ones, truncated to int. The
			// calculated effective pressure moves into PressureDrops, and declared index 2 becomes
			// the new effective pressure.
			if (ke.Results.Cooling.AirExchanger.DryTemperature == COOLING_AIR && ke.Results.Cooling.WaterExchanger.ThermalStep == 5.0 && ke.Results.Cooling.WaterExchanger.Glycol == 0 && ke.Results.Cooling.WaterExchanger.OutletTemperature == 7.0)
			{
				double[] declaredData = GetDeclaredData(DeclaredData.Standard, Aldenex.ChillerSelector.Calculator.OperatingMode.Cooling);
				ke.Results.Cooling.Capacity = (int)declaredData[0];
				ke.Results.Cooling.Power = (int)declaredData[1];
				ke.Results.Cooling.WaterExchanger.PressureDrops = ke.Results.Cooling.WaterExchanger.EffectivePressure;
				ke.Results.Cooling.WaterExchanger.EffectivePressure = declaredData[2];
			}
			// At 7 °C air, a 5 K step and no glycol, a 35 °C outlet takes the Floor data and a 45
			// °C outlet the Standard data; any other outlet keeps the calculated values.
			if (ke.Results.Heating.AirExchanger.DryTemperature == HEATING_AIR && ke.Results.Heating.WaterExchanger.ThermalStep == 5.0 && ke.Results.Heating.WaterExchanger.Glycol == 0)
			{
				if (ke.Results.Heating.WaterExchanger.OutletTemperature == 35.0)
				{
					double[] declaredData2 = GetDeclaredData(DeclaredData.Floor, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
					ke.Results.Heating.Capacity = (int)declaredData2[0];
					ke.Results.Heating.Power = (int)declaredData2[1];
					ke.Results.Heating.WaterExchanger.PressureDrops = ke.Results.Heating.WaterExchanger.EffectivePressure;
					ke.Results.Heating.WaterExchanger.EffectivePressure = declaredData2[2];
				}
				else if (ke.Results.Heating.WaterExchanger.OutletTemperature == 45.0)
				{
					double[] declaredData3 = GetDeclaredData(DeclaredData.Standard, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
					ke.Results.Heating.Capacity = (int)declaredData3[0];
					ke.Results.Heating.Power = (int)declaredData3[1];
					ke.Results.Heating.WaterExchanger.PressureDrops = ke.Results.Heating.WaterExchanger.EffectivePressure;
					ke.Results.Heating.WaterExchanger.EffectivePressure = declaredData3[2];
				}
			}
			// This is a separate rating point with an 8 K step and a 55 °C outlet, and it takes
			// the HighTemperature data.
			if (ke.Results.Heating.AirExchanger.DryTemperature == HEATING_AIR && ke.Results.Heating.WaterExchanger.ThermalStep == 8.0 && ke.Results.Heating.WaterExchanger.Glycol == 0 && ke.Results.Heating.WaterExchanger.OutletTemperature == 55.0)
			{
				double[] declaredData4 = GetDeclaredData(DeclaredData.HighTemperature, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
				ke.Results.Heating.Capacity = (int)declaredData4[0];
				ke.Results.Heating.Power = (int)declaredData4[1];
				ke.Results.Heating.WaterExchanger.PressureDrops = ke.Results.Heating.WaterExchanger.EffectivePressure;
				ke.Results.Heating.WaterExchanger.EffectivePressure = declaredData4[2];
			}
			_ = CalculationMode;
		}

		/// <summary>
		/// Pumps are chosen by unit code, size and unitVolt, and heating is given a DeepCopy of the
		/// cooling list. If no pumps are found, a PumpMissedMatch message that cannot be cleared is
		/// added.
		/// </summary>
		private void loadPlumbingData()
		{
			ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, null, unitVolt);
			ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();
			if (!ke.Results.hasPumps())
			{
				ke.Messages.Add(new Generic.CalculationMessage
				{
					message = Generic.eCalcMessages.PumpMissedMatch,
					Clearable = false
				});
			}
		}

		/// <summary>
		/// Envelopes are read for the size that unitConfig currently holds, with an empty variant
		/// and no secondary mode.
		/// </summary>
		private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
		{
			return Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), "", operationMode, Generic.eCalcWhere.None);
		}

		/// <summary>
		/// Example: DeclaredData.Floor with heating looks up main tag "81" and the heating mode's
		/// integer as the sub tag; callers read indexes 0, 1 and 2 as capacity, power and pressure.
		/// </summary>
		private double[] GetDeclaredData(DeclaredData whichData, Aldenex.ChillerSelector.Calculator.OperatingMode mode)
		{
			return Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("power_supply"), ((int)whichData).ToString(), ((int)mode).ToString());
		}
	}
}
