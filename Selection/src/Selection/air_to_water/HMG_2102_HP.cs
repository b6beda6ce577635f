/*
 * Selects and calculates one reversible air-to-water heat pump model. Either Init overload must
 * run first: it fixes the unit code and configuration engine, then Setup sets the temperature
 * limits and defaults. GetUnitData loads the unit once per commercial code into ke, remembering
 * that code in oldComCode. When asked to calculate, it calls calcWorkingModes, which builds
 * cooling and heating inputs from polynomials, envelopes and optional diagram data, then runs
 * AirToWater on ke. TechnicalDocument reads the results left in ke, so it returns null until data
 * has been loaded.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Linq;
using PartLoad = Aldenex.ChillerSelector.partLoad;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;

namespace Selection.air_to_water
{
	internal class HMG_2102_HP : _Base
	{
		/// <summary>
		/// Commercial code whose data is held in ke; GetUnitData reloads only when the incoming
		/// code differs, and resets this after a failed parse or load.
		/// </summary>
		private string oldComCode = string.Empty;
		/// <summary>
		/// Both voltages are set to 400 on each fresh load and passed to AirToWater, unitVolt as
		/// the unit voltage and nominalVolt as the nominal one.
		/// </summary>
		private int unitVolt;
		private int nominalVolt;
		private Generic.eSelectionType selType;

		public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
		{
			// Replace drops every ".UE" in the code, so "X.UE" becomes "X"; that trimmed code is
			// used for polynomial, envelope, diagram and range lookups, while the engine gets the
			// full code.
			unitCode = unit_code.Replace(".UE", "");
			selType = sel_type;
			unitConfig = new ConfigEngine(unit_code);
			// Only a Checking selection binds the engine to matches; the engine-based Init maps
			// BindToMatches back to Checking, so the two overloads agree.
			unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
			unitConfig.CommercialCode = commercial_code;
			// An unlinked engine belongs to this class, so later calls may set its commercial code
			// freely.
			isEngineLinked = false;
			Setup();
		}

		public override void Init(ConfigEngine engine)
		{
			unitCode = engine.UnitCode.Replace(".UE", "");
			selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Normal;
			unitConfig = engine;
			// A linked engine is supplied from outside, so the methods below stop writing its
			// commercial code and read whatever code it already holds.
			isEngineLinked = true;
			Setup();
		}

		/// <summary>
		/// Sets the allowed ranges and defaults, in degrees, for cooling and heating air, water
		/// outlet and water temperature difference; GetUnitData and calcWorkingModes read these
		/// values later.
		/// </summary>
		private void Setup()
		{
			COOLING_AIR_MIN = -15.0;
			COOLING_AIR_MAX = 52.0;
			COOLING_AIR = 35.0;
			COOLING_WATER_OUT_MIN = 5.0;
			COOLING_WATER_OUT_MAX = 20.0;
			COOLING_WATER_OUT = 7.0;
			COOLING_WATER_DT_MIN = 3.0;
			COOLING_WATER_DT_MAX = 10.0;
			COOLING_WATER_DT = 5.0;
			HEATING_AIR_MIN = -20.0;
			HEATING_AIR_MAX = 40.0;
			HEATING_AIR = 7.0;
			HEATING_WATER_OUT_MIN = 35.0;
			HEATING_WATER_OUT_MAX = 50.0;
			HEATING_WATER_OUT = 45.0;
			HEATING_WATER_DT_MIN = 3.0;
			HEATING_WATER_DT_MAX = 10.0;
			HEATING_WATER_DT = 5.0;
			UnitInfo.Family = UnitInfos.Families.AirCondensed;
			UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
			UnitInfo.IsGasReversible = true;
		}

		/// <summary>
		/// Returns false on a parse error, a failed load, or when calculation leaves error
		/// messages; unitDS always receives ke on the paths that reach the end.
		/// </summary>
		public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
		{
			// Same code as last time: nothing is reloaded, and only the engine code is refreshed
			// when the engine is owned here.
			if (oldComCode == unitDS.CommercialCode)
			{
				if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
				if (CalculateToo)
				{
					// If this step leaves any message in ke, the call stops early with those
					// messages and skips the working-mode calculation.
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
				// The code is cached before loading and cleared again if the parse or load fails,
				// so the next call with the same code loads it anew.
				oldComCode = unitDS.CommercialCode;
				if (!isEngineLinked)
				{
					unitConfig.CommercialCode = ke.CommercialCode;
				}
				// Setting the commercial code parses it; the size key read here is also the key
				// used by the polynomial, envelope and diagram lookups.
				ke.UnitSize = unitConfig.GetKey("size");
				if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
				{
					oldComCode = string.Empty;
					return false;
				}
				ke.ClearData();
				ke.rateItaly = unitConfig.UnitRateIta;
				ke.rateForeign = unitConfig.UnitRateExp;
				unitVolt = 400;
				nominalVolt = 400;
				if (!ke.LoadValues("", "", "", "", "", "", "", "", "", ""))
				{
					oldComCode = string.Empty;
					return false;
				}
				// The reference water inlet is derived from outlet and difference: 7 + 5 gives 12
				// for cooling, and 45 - 5 gives 40 for heating.
				ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
				ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
				ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
				ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
				// The heating wet-bulb reference is one degree below dry bulb, so 7 gives 6.
				ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1.0;
				ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
				ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;
				// The drawing is "HMG.jpg" when the technical space is empty, otherwise
				// "HMG_SP.jpg".
				ke.GeneralData.Dimensions.DrawingName = $"HMG{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
			}
			if (CalculateToo)
			{
				calcWorkingModes();
			}
			unitDS = ke;
			return !ke.Messages.HasErrors();
		}

		public override bool CanPartload()
		{
			return false;
		}

		/// <summary>
		/// The mode is not read. Once initialised, the keys are ("H", empty) for any valid code,
		/// and two empty strings if the code fails to parse or the instance has no engine.
		/// </summary>
		public override Tuple<string, string> PolynomialSearchKeys(PartLoad.OperatingMode mode, string commercialCode)
		{
			if (unitCode == null || unitConfig == null)
			{
				return Tuple.Create(string.Empty, string.Empty);
			}
			if (!isEngineLinked)
			{
				// When the engine is owned here, the code is applied before the keys are returned.
				// A call from loadPolyData therefore reassigns the engine its own current code.
				unitConfig.CommercialCode = commercialCode;
				if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
				{
					return Tuple.Create(string.Empty, string.Empty);
				}
			}
			return Tuple.Create("H", string.Empty);
		}

		public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
		{
			if (!isEngineLinked)
			{
				unitConfig.CommercialCode = commercialCode;
			}
			// A linked engine keeps its own code, so a different requested code falls through to
			// the base, which receives only the code and mode.
			if (unitConfig.CommercialCode == commercialCode)
			{
				return loadEnvelopes(mode);
			}
			return base.GetEnvelopes(commercialCode, mode);
		}

		public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
		{
			List<Tuple<string, string>> list = new List<Tuple<string, string>>();
			// Only requests that include both the "air_heatpump" and "version-standard" keys get
			// results.
			if (!searchedKeys.Contains("air_heatpump"))
			{
				return list;
			}
			if (!searchedKeys.Contains("version-standard"))
			{
				return list;
			}
			Tuple<int, int> tuple = new Tuple<int, int>(0, 0);
			Tuple<int, int> tuple2 = new Tuple<int, int>(0, 0);
			if (referenceDS.Results.Cooling.Capacity_Asked > 0)
			{
				// The asked capacity widens into an integer range by its percent tolerance: 100
				// with 10% gives (90, 110), and fractions are truncated. If nothing is asked, the
				// range stays (0, 0).
				tuple = new Tuple<int, int>((int)((double)referenceDS.Results.Cooling.Capacity_Asked * (1.0 - (double)referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)), (int)((double)referenceDS.Results.Cooling.Capacity_Asked * (1.0 + (double)referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)));
			}
			if (referenceDS.Results.Heating.Capacity_Asked > 0)
			{
				tuple2 = new Tuple<int, int>((int)((double)referenceDS.Results.Heating.Capacity_Asked * (1.0 - (double)referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0)), (int)((double)referenceDS.Results.Heating.Capacity_Asked * (1.0 + (double)referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0)));
			}
			System.Data.DataTable dataTable = Generic.FindUnitRange(unitCode, null, tuple, tuple2);
			if (dataTable == null || dataTable.Rows.Count == 0)
			{
				return list;
			}
			string currentComCode = unitConfig.CommercialCode;
			foreach (System.Data.DataRow row in dataTable.Rows)
			{
				// Forcing the size changes the shared engine, so after the loop it is set back to
				// its previous commercial code.
				unitConfig.ForceKey("size", row["Size"].ToString());
				list.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.CommercialCode));
			}
			// Restoring the previous code leaves the engine as it was for the unit already loaded.
			unitConfig.CommercialCode = currentComCode;
			return list;
		}

		public override bool hasFanSpeedControl()
		{
			return true;
		}

		public override Paragraph[] TechnicalDocument(string language = null)
		{
			if (ke == null || unitConfig == null)
			{
				return null;
			}
			// All values come from the last calculation held in ke, so this only reflects data
			// from a completed GetUnitData call.
			return Generic.GetTechnicalDocument(language, unitConfig, "model", false, false, false, ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature, ke.Results.Heating.Capacity, ke.Results.Heating.AirExchanger.DryTemperature, ke.Results.Heating.AirExchanger.WetTemperature, ke.Results.Heating.WaterExchanger.InletTemperature, ke.Results.Heating.WaterExchanger.OutletTemperature, ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(), (string)null, ke.Results.Cooling.Pumps.Count, ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity, mSystem_converter);
		}

		public override List<baseElement> GetNotes(bool warningOnly, string language = null)
		{
			List<baseElement> list = new List<baseElement>();
			// The list stays empty whether or not data has been loaded.
			if (ke == null)
			{
				return list;
			}
			return list;
		}

		/// <summary>
		/// Builds the cooling and heating inputs from ke's general data and this model's reference
		/// values, runs AirToWater on ke, then stores the DCP flag and appends the calculation
		/// messages to ke.
		/// </summary>
		private void calcWorkingModes()
		{
			AirToWater.UnitInfo coolingUnit = new AirToWater.UnitInfo();
			AirToWater.UnitInfo heatingUnit = new AirToWater.UnitInfo();
			coolingUnit.Capacity = ke.GeneralData.Cooling.Capacity;
			coolingUnit.Power = ke.GeneralData.Cooling.Power;
			coolingUnit.Current = ke.GeneralData.Cooling.Current;
			coolingUnit.Air_temperature = COOLING_AIR;
			coolingUnit.WaterOut_temperature = COOLING_WATER_OUT;
			coolingUnit.DT = COOLING_WATER_DT;
			coolingUnit.DT_min = COOLING_WATER_DT_MIN;
			coolingUnit.DT_max = COOLING_WATER_DT_MAX;
			coolingUnit.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
			coolingUnit.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
			coolingUnit.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
			coolingUnit.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
			coolingUnit.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
			coolingUnit.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

			// Exact match on 35 °C air, 18 °C outlet and a 5-degree step swaps capacity, power,
			// current and K for the diagram values. Capacity and power are truncated to integers,
			// and the outlet becomes 18.
			if (ke.Results.Cooling.AirExchanger.DryTemperature == COOLING_AIR && ke.Results.Cooling.WaterExchanger.OutletTemperature == 18.0 && ke.Results.Cooling.WaterExchanger.ThermalStep == 5.0)
			{
				double[] floorData = GetFloorData(OperatingMode.Cooling);
				coolingUnit.Capacity = (int)floorData[0];
				coolingUnit.Power = (int)floorData[1];
				coolingUnit.Current = floorData[2];
				coolingUnit.Kcoefficient = floorData[3];
				coolingUnit.WaterOut_temperature = 18.0;
			}

			heatingUnit.Capacity = ke.GeneralData.Heating.Capacity;
			heatingUnit.Power = ke.GeneralData.Heating.Power;
			heatingUnit.Current = ke.GeneralData.Heating.Current;
			heatingUnit.Air_temperature = HEATING_AIR;
			heatingUnit.WaterOut_temperature = HEATING_WATER_OUT;
			heatingUnit.DT = HEATING_WATER_DT;
			heatingUnit.DT_min = HEATING_WATER_DT_MIN;
			heatingUnit.DT_max = HEATING_WATER_DT_MAX;
			// Heating uses the water exchanger's second K coefficient, while both modes share the
			// same minimum and maximum flow.
			heatingUnit.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient2;
			heatingUnit.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
			heatingUnit.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
			heatingUnit.coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity);
			heatingUnit.coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed);
			heatingUnit.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);

			// The heating counterpart: 7 °C air, 35 °C outlet and a 5-degree step take the diagram
			// values, with the outlet set to 35.
			if (ke.Results.Heating.AirExchanger.DryTemperature == HEATING_AIR && ke.Results.Heating.WaterExchanger.OutletTemperature == 35.0 && ke.Results.Heating.WaterExchanger.ThermalStep == 5.0)
			{
				double[] floorData2 = GetFloorData(OperatingMode.Heating);
				heatingUnit.Capacity = (int)floorData2[0];
				heatingUnit.Power = (int)floorData2[1];
				heatingUnit.Current = floorData2[2];
				heatingUnit.Kcoefficient = floorData2[3];
				heatingUnit.WaterOut_temperature = 35.0;
			}
			// Only the first and third unit slots are filled, with cooling and heating; the other
			// two are passed as null.
			AirToWater airToWater = new AirToWater(coolingUnit, (AirToWater.UnitInfo)null, heatingUnit, (AirToWater.UnitInfo)null, nominalVolt, unitVolt, ke.CalculationRule);
			airToWater.SkipStatusOnErrors = SkipStatusOnErrors;
			airToWater.Run(ke);
			DCPXon = airToWater.IsDCPactive;
			ke.Messages.AddRange(airToWater.Messages);
		}

		private double[] loadPolyData(Generic.ePolyType unitType)
		{
			// Keys are fetched with the cooling mode for every polynomial type;
			// PolynomialSearchKeys ignores the mode, so heating gets the same keys.
			Tuple<string, string> tuple = PolynomialSearchKeys(PartLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
			double air;
			// The polynomial is evaluated for the air dry-bulb temperature of the matching mode's
			// results; an unknown type passes NaN.
			switch (unitType)
			{
				case Generic.ePolyType.CoolingCapacity:
				case Generic.ePolyType.CoolingAbsorbed:
					air = ke.Results.Cooling.AirExchanger.DryTemperature;
					break;
				case Generic.ePolyType.HeatingCapacity:
				case Generic.ePolyType.HeatingAbsorbed:
					air = ke.Results.Heating.AirExchanger.DryTemperature;
					break;
				default:
					air = double.NaN;
					break;
			}
			return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), tuple.Item1, tuple.Item2, unitType, 0, air);
		}

		private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
		{
			return Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), "", operationMode);
		}

		private double[] GetFloorData(OperatingMode mode)
		{
			// The operating mode is passed as its integer value in text form, alongside the
			// trimmed unit code and the engine's size key.
			return Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, "80", ((int)mode).ToString());
		}
	}
}
