/*
 * Chiller model for a 60 Hz air-cooled unit with free cooling, plugged into the selector through
 * the _Base overrides. Init binds or builds a ConfigEngine, then Setup fixes the cooling and
 * free-cooling limits and the unit family. GetUnitData loads the catalogue data into the shared ke
 * dataset once per commercial code and then runs calcWorkingModes. calcWorkingModes feeds
 * polynomials and envelopes to an AirToWater solver, then part-load and free-cooling energy
 * analysis. Notes, technical documents, envelopes and equivalent units all read the same ke and
 * unitConfig state, so they reflect the last GetUnitData call.
 */
using Aldenex.Configurator;

using System;
using System.Data;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using zentaVio;
using static zentaVio.Generic;

using static PageDocument.Document;

using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;


namespace Selection.air_to_water
{
	internal class BSM_2607_60HZ_FC: _Base
	{
		#region Variables
		/// <summary>
		/// Commercial code whose data is cached in ke; cleared on a load failure so the next call
		/// reloads instead of reusing a half-filled dataset.
		/// </summary>
		private string oldComCode = string.Empty;
		/// <summary>
		/// Supply and nominal voltages, set in GetUnitData and passed to the AirToWater solver and
		/// to the free-cooling energy analysis.
		/// </summary>
		private int unitVolt;
		private int nominalVolt;
		#endregion

		/// <summary>
		/// Selecting or Checking; in Checking mode UpdateCoolTBS narrows the air temperature range
		/// to the catalogue envelopes.
		/// </summary>
		private Generic.eSelectionType selType;

		#region InitUnitData
		/// <summary>
		/// Builds a private engine for the unit code, so isEngineLinked is false and this class
		/// pushes each new commercial code into the engine itself.
		/// </summary>
		public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
		{
			unitCode = unit_code;

			selType = sel_type;
			unitConfig = new ConfigEngine(unit_code);
			// Checking mode binds the engine to matches; the other Init overload reverses this
			// mapping to recover selType.
			unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
			unitConfig.CommercialCode = commercial_code;

			isEngineLinked = false;
			Setup();
		}

		/// <summary>
		/// Adopts an engine owned elsewhere; with isEngineLinked true the commercial code is never
		/// overwritten here, and later calls use whatever code the engine already holds.
		/// </summary>
		public override void Init(ConfigEngine engine)
		{
			unitCode = engine.UnitCode;

			selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selecting;
			unitConfig = engine;

			isEngineLinked = true;
			Setup();
		}

		/// <summary>
		/// Must run after either Init, since GetUnitData and the envelope and polynomial helpers
		/// read these limits.
		/// </summary>
		private void Setup()
		{
			part_load = new partLoad();

			#region COOLING DATA
			COOLING_AIR_MIN = -20;
			COOLING_AIR_MAX = 44;
			COOLING_AIR = 35;
			COOLING_WATER_OUT_MIN = 4;
			COOLING_WATER_OUT_MAX = 18;
			COOLING_WATER_OUT = 7;
			COOLING_WATER_DT_MIN = 3.5;
			COOLING_WATER_DT_MAX = 10.0;
			COOLING_WATER_DT = 5.0;
			// Derived from the cooling limits: nominal free-cooling inlet 7 + 5 = 12, range 4 +
			// 3.5 = 7.5 to 18 + 10 = 28.
			FREECOOLING_WATER_IN = COOLING_WATER_OUT + COOLING_WATER_DT;
			FREECOOLING_WATER_IN_MIN = COOLING_WATER_OUT_MIN + COOLING_WATER_DT_MIN;
			FREECOOLING_WATER_IN_MAX = COOLING_WATER_OUT_MAX + COOLING_WATER_DT_MAX;
			FREECOOLING_AIR_MIN = -20;
			// Keeps the air at least 2 degrees below the highest inlet water: 28 - 2 = 26.
			FREECOOLING_AIR_MAX = (FREECOOLING_WATER_IN_MAX - 2);
			FREECOOLING_AIR = 2;
			#endregion

			UnitInfo.Family = Families.AirCondensed;
			UnitInfo.Type = Types.FreeCooling;
			UnitInfo.DisableEN14511 = true;
		}
		#endregion
		#region Recalculation
		/// <summary>
		/// Returns the loaded and calculated dataset through unitDS and reports success when it
		/// holds no error messages.
		/// </summary>
		public override bool GetUnitData(ref Aldenex.ChillerSelector.Calculator.sAWchiller unitDS, bool CalculateToo = true)
		{
			// Same commercial code as last time: the catalogue data in ke is reused and only the
			// calculation is repeated.
			if (oldComCode == unitDS.CommercialCode)
			{
				if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
				if (CalculateToo)
				{
					// On a failed copy the messages gathered in ke are handed back to the caller
					// and no calculation runs.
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
				// New code: unitDS becomes the shared dataset, and the size key is read before
				// anything is cleared so a parse error aborts early.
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

				// Done after the parse check so a rejected code leaves the earlier data untouched.
				ke.ClearData();

				unitVolt = 440; // FAKE DATA
				nominalVolt = 440; // FAKE DATA
				if (!ke.LoadValues("", "", "", "", "", "", "", "", "", ""))
				{
					oldComCode = string.Empty;
					return false;
				}

				ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
				// Reference inlet is outlet plus nominal delta T: 7 + 5 = 12.
				ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
				ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

				ke.GeneralData.FreeCooling.referenceAirTemperatureDB = FREECOOLING_AIR;
				ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = FREECOOLING_AIR_MAX;
				ke.GeneralData.FreeCooling.referenceWaterTemperatureIN = FREECOOLING_WATER_IN;

				// Picks "i" when there are more than 10 air exchangers, else "e", and adds "_SP"
				// when the technical space is not empty; 12 exchangers with an empty space give
				// "VBlock_QEi.jpg".
				ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg", (ke.GeneralData.Cooling.AirExchanger.Number > 10) ? "i" : "e", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
			}

			// With CalculateToo false only the data is loaded or reused; results keep their
			// previous values.
			if (CalculateToo) calcWorkingModes();

			unitDS = ke;
			return !ke.Messages.HasErrors();
		}
		#endregion

		#region Polynomial Search Keys
		/// <summary>
		/// Only the model key is used as the polynomial search key; mode is ignored and the second
		/// key is always empty.
		/// </summary>
		public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
		{
			// Empty keys also come back when the engine cannot parse the code, so callers must
			// handle an empty pair.
			if (unitCode == null || unitConfig == null)
				return Tuple.Create(string.Empty, string.Empty);

			if (!isEngineLinked)
			{
				unitConfig.CommercialCode = commercialCode;
				if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
				{
					return Tuple.Create(string.Empty, string.Empty);
				}
			}

			return Tuple.Create(unitConfig.GetKey("model"), string.Empty);
		}
		#endregion

		#region Options
		/// <summary>
		/// Only the first control is handled, and it is checked against the cooling air temperature
		/// limits.
		/// </summary>
		public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
		{
			if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;

			UpdateCoolTBS(ctrls[0]);
		}
		#endregion

		#region Envelopes
		/// <summary>
		/// A linked engine keeps its own code, so when it differs from the requested one the base
		/// class supplies the envelopes.
		/// </summary>
		public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
		{
			if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;

			if (unitConfig.CommercialCode == commercialCode) return loadEnvelopes(mode);
			else return base.GetEnvelopes(commercialCode, mode);
		}
		#endregion

		#region Equivalents
		/// <summary>
		/// Lists equivalent units as (unit code, full name) pairs; an empty list comes back when
		/// the search is not for air chillers or asks for neither supported version.
		/// </summary>
		public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
		{
			List<Tuple<string, string>> units = new List<Tuple<string, string>>();

			DataTable allModels;
			List<string> models_version = new List<string>();
			Tuple<int, int> capacity = new Tuple<int, int>(0, 0);

			if (!searchedKeys.Contains("air_chiller")) return units;

			if (searchedKeys.Contains("version-highefficiency")) models_version.Add("A");
			if (searchedKeys.Contains("version-lownoise-highefficiency")) models_version.Add("E");

			if (models_version.Count == 0) return units;

			for (int i = 0; i < models_version.Count; i++)
			{
				models_version[i] = Generic.BuildDbVersion(models_version[i]);
			}

			// Without an asked capacity the range stays (0, 0); otherwise it spans the asked
			// capacity minus and plus its percentage tolerance.
			if (referenceDS.Results.Cooling.Capacity_Asked > 0)
			{
				capacity = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
											   referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
			}

			allModels = Generic.FindUnitRange(unitCode, models_version.ToArray(), capacity);
			if (allModels == null || allModels.Rows.Count == 0) return units;

			// Starts from the current options and rewrites only size and version for each
			// catalogue row; size is written to index 0.
			List<string> updatedOptions = unitConfig.GetChosenOptions();
			foreach (DataRow equivalentRow in allModels.Rows)
			{
				updatedOptions[0] = equivalentRow["Size"].ToString();
				updatedOptions[unitConfig.GetKeyIndex("version")] = equivalentRow["Version"].ToString();

				// The name is the unit name followed by all option values joined with no
				// separator.
				units.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", updatedOptions.ToArray())));
			}

			return units;
		}
		#endregion

		#region Fan Speed
		/// <summary>
		/// True for fan group J or version E.
		/// </summary>
		public override bool hasFanSpeedControl()
		{
			return unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("version", "E");
		}
		#endregion

		#region Technical Documentation
		public override Paragraph[] TechnicalDocument(string language = null)
		{
			if (ke == null || unitConfig == null) return null;

			// Fixed speed needs a fan group other than J plus either version E or DCPXon, which is
			// set by the last calcWorkingModes run.
			bool isFixSpeed = !unitConfig.IsValue("fan_group", "J") && (DCPXon || unitConfig.IsValue("version", "E"));
			bool hasDedicatedPump = false;

			return GetTechnicalDocument(language, unitConfig, "model",
										isFixSpeed,
										hasDedicatedPump,
										hasOptionalXP10,
										ke.Results.Cooling.Capacity,
										ke.Results.Cooling.AirExchanger.DryTemperature,
										ke.Results.Cooling.WaterExchanger.InletTemperature,
										ke.Results.Cooling.WaterExchanger.OutletTemperature,
										ke.GeneralData.CoolingCircuit.CircuitNumber,
										ke.GeneralData.CoolingCircuit.CompressorNumber,
										ke.GeneralData.Cooling.AirExchanger.Number,
										ke.GeneralData.WaterExchanger.Connections(),
										mSystem_converter);
		}
		#endregion

		#region Notes
		public override List<baseElement> GetNotes(bool warningOnly, string language = null)
		{
			List<baseElement> res = new List<baseElement>();

			// No dataset loaded yet, so there is nothing to note.
			if (ke == null) return res;
			if (!warningOnly)
			{
				// Part Load
				double[] loadSteps = Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), "", "0", "0");
				// Entries 1 to 4 of the generic diagram are the EER values for the 100, 75, 50 and
				// 25 percent rows; the table is built only when all four are non-zero.
				if (loadSteps[1] != 0 && loadSteps[2] != 0 && loadSteps[3] != 0 && loadSteps[4] != 0)
				{
					FloatingDot conv = new FloatingDot();
					conv.SetConversions(mSystem_converter);
					conv.SetLocalization(language);
					conv.ParseCertifications(ke.Certifications);

					Table table = new Table(GetLocalizedString(ResourceManagers.Selection, "PartLoad_Title", language));
					table.Margin = new System.Windows.Forms.Padding(0, 0, 0, 25);
					table.BorderedRows = true;
					table.ShowHeaderText = true;

					table.Columns.Add(new TableTextColumn("step", 25, StringAlignment.Center));
					table.Columns.Add(new TableTextColumn("air", 25, StringAlignment.Center));
					table.Columns.Add(new TableTextColumn("weight", 25, StringAlignment.Center));
					table.Columns.Add(new TableTextColumn("eer", 25, StringAlignment.Center));

					// LOAD STEP
					table.Columns[0].HeaderText = GetLocalizedString(ResourceManagers.Selection, "PartLoad_LoadSteps", language);
					table.Columns[0].HeaderUnit = GetLocalizedString(ResourceManagers.Selection, "MSU_Percentage", language);

					// AIR TEMPERATURE
					conv.Convert(1, FloatingDot.Units.AirTemperature);
					table.Columns[1].HeaderText = GetLocalizedString(ResourceManagers.Selection, "tempAir", language);
					table.Columns[1].HeaderUnit = conv.Symbol;

					// WEIGHT | EER
					table.Columns[2].HeaderText = GetLocalizedString(ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
					table.Columns[2].HeaderUnit = GetLocalizedString(ResourceManagers.Selection, "MSU_Percentage", language);

					conv.Convert(1, FloatingDot.Units.CoolingCOP_chiller);
					table.Columns[3].HeaderText = GetLocalizedString(ResourceManagers.Selection, "EER", language);
					table.Columns[3].HeaderUnit = conv.Symbol;

					// 100 | 35 | 1
					TableRow row = table.NewRow();
					row[0].Cell.Add("100");
					// The air temperatures and weights of each row are fixed constants; only the
					// temperature and EER go through the unit converter.
					conv.Convert(35, FloatingDot.Units.AirTemperature);
					row[1].Cell.Add(conv.ToString());
					row[2].Cell.Add("1");
					conv.Convert(loadSteps[1], FloatingDot.Units.CoolingCOP_chiller);
					row[3].Cell.Add(conv.ToString());
					table.Rows.Add(row);

					// 75 | 26.65 | 42
					row = table.NewRow();
					row[0].Cell.Add("75");
					conv.Convert(26.65, FloatingDot.Units.AirTemperature);
					row[1].Cell.Add(conv.ToString());
					row[2].Cell.Add("42");
					conv.Convert(loadSteps[2], FloatingDot.Units.CoolingCOP_chiller);
					row[3].Cell.Add(conv.ToString());
					table.Rows.Add(row);

					// 50 | 18.35 | 45
					row = table.NewRow();
					row[0].Cell.Add("50");
					conv.Convert(18.35, FloatingDot.Units.AirTemperature);
					row[1].Cell.Add(conv.ToString());
					row[2].Cell.Add("45");
					conv.Convert(loadSteps[3], FloatingDot.Units.CoolingCOP_chiller);
					row[3].Cell.Add(conv.ToString());
					table.Rows.Add(row);

					// 25 | 12.80 | 12
					row = table.NewRow();
					row[0].Cell.Add("25");
					conv.Convert(12.80, FloatingDot.Units.AirTemperature);
					row[1].Cell.Add(conv.ToString());
					row[2].Cell.Add("12");
					conv.Convert(loadSteps[4], FloatingDot.Units.CoolingCOP_chiller);
					row[3].Cell.Add(conv.ToString());
					table.Rows.Add(row);

					res.Add(table);
				}
			}

			return res;
		}
		#endregion

		/// <summary>
		/// Values outside the allowed range are reset to the nominal 35; in Selecting mode an input
		/// of 50 is above 44 and becomes 35.
		/// </summary>
		private void UpdateCoolTBS(control_item tbox)
		{
			double minValue = COOLING_AIR_MIN, maxValue = COOLING_AIR_MAX, nominalValue = COOLING_AIR;
			double input = Math.Round(tbox.value, 5);
			if (selType == Generic.eSelectionType.Checking)
			{
				// In Checking mode the limits come from the lowest and highest Y of the cooling
				// envelopes instead of the fixed constants.
				List<Envelope> envelopes = loadEnvelopes(eCalcWhere.Cooling);
				minValue = envelopes.Min(envelope => envelope.MinY());
				maxValue = envelopes.Max(envelope => envelope.MaxY());
			}
			if (input < minValue | input > maxValue) tbox.value = nominalValue;

			tbox.minimum_value = minValue;
			tbox.maximum_value = maxValue;
		}

		/// <summary>
		/// Builds the cooling (unitHP) and free-cooling (unitFC) descriptions from ke, solves them,
		/// then adds part-load and free-cooling energy results to ke.
		/// </summary>
		private void calcWorkingModes()
		{
			AirToWater atw;
			AirToWater.UnitInfo unitFC = new AirToWater.UnitInfo();
			AirToWater.UnitInfo unitHP = new AirToWater.UnitInfo();

			#region #### Cooling mode ####
			unitHP.WaterOut_temperature = COOLING_WATER_OUT;
			unitHP.DT = COOLING_WATER_DT;
			unitHP.DT_min = COOLING_WATER_DT_MIN;
			unitHP.DT_max = COOLING_WATER_DT_MAX;
			unitHP.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
			unitHP.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
			unitHP.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
			unitHP.Capacity = ke.GeneralData.Cooling.Capacity;
			unitHP.Power = ke.GeneralData.Cooling.Power;
			unitHP.Current = ke.GeneralData.Cooling.Current;
			unitHP.Air_temperature = COOLING_AIR;
			// The cooling polynomials are loaded at the dry temperature already stored in
			// ke.Results, since atw.Run has not yet run here.
			unitHP.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
			unitHP.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
			unitHP.envelopes = loadEnvelopes(eCalcWhere.Cooling);
			#endregion

			#region #### Free Cooling mode ####
			unitFC.Capacity = ke.GeneralData.FreeCooling.Capacity;
			unitFC.Power = ke.GeneralData.FreeCooling.Power;
			unitFC.Air_temperature = FREECOOLING_AIR;
			unitFC.WaterOut_temperature = FREECOOLING_WATER_IN;
			unitFC.Kcoefficient = ke.GeneralData.FreeCoolingExchanger.Kcoefficient;
			unitFC.coeff_capacity = loadPolyData(ePolyType.FreeCoolingCapacity_AirMode);
			unitFC.envelopes = loadEnvelopes(eCalcWhere.FreeCooling);
			#endregion

			#region ##### Get part-load calculation parameters #####
			ke.CalculationRule = CalculationRules.none;
			// No extra unit descriptions are passed; the null arguments leave those slots empty.
			atw = new AirToWater(unitHP, unitFC, null, null, nominalVolt, unitVolt, ke.CalculationRule);
			#endregion

			atw.IsVBlock = true;
			atw.SkipStatusOnErrors = SkipStatusOnErrors;
			atw.Run(ke);

			#region ### DCPX ###
			// By default on VBlock
			DCPXon = atw.IsDCPactive;
			#endregion

			ke.Messages.AddRange(atw.Messages);

			// EER NOMINAL VALUE VBLOCK
			ke.GeneralData.Cooling.IPLV = GetEfficiencyRatio();

			#region ##### Part-Load calculation #####
			// In None mode the solver results and messages are kept, but part-load and
			// free-cooling energy analysis are skipped.
			if (CalculationMode == SelectionCalculationMode.None) return;

			Tuple<string, string> searchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
			part_load.hasOptionalXP10 = hasOptionalXP10;
			if (ke.Results.Cooling.PartLoadData.Count > 0)
			{
				// Update nominal values as a first step (VBlock)
				ke.Results.Cooling.PartLoadData[0].Capacity = ke.GeneralData.Cooling.Capacity;
				ke.Results.Cooling.PartLoadData[0].Power = ke.GeneralData.Cooling.Power;
				part_load.Calculate4AHRI(unitCode,
										 unitConfig.GetKey("size"),
										 searchKeys.Item1,
										 searchKeys.Item2,
										 ke.Results.Cooling.PartLoadData,
										 ke.GeneralData.WaterExchanger.Kcoefficient,
										 ke.Results.Cooling.Pumps.DeepCopy(),
										 partLoad.OperatingMode.Cooling);
			}

			// Energy analysis runs only when the solver marked free cooling as working.
			if (ke.Results.FreeCooling.Status)
			{
				atw.Calculate_FreeCooling_EnergyAnalysis(ref ke,
														 unitCode,
														 searchKeys.Item1,
														 searchKeys.Item2,
														 COOLING_WATER_DT,
														 1.0,
														 unitFC, unitHP,
														 nominalVolt,
														 unitVolt);
			}

			#endregion
		}

		#region Utilities
		/// <summary>
		/// Chooses the temperature for the polynomial lookup: the current cooling dry temperature
		/// for capacity and absorbed power, 0 for free-cooling capacity; any other type gets NaN
		/// and empty search keys.
		/// </summary>
		private double[] loadPolyData(ePolyType unitType)
		{
			double dryTemp = double.NaN;
			Tuple<string, string> searchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

			switch (unitType)
			{
				case ePolyType.CoolingCapacity:
				case ePolyType.CoolingAbsorbed:
					dryTemp = ke.Results.Cooling.AirExchanger.DryTemperature;
					break;

				case ePolyType.FreeCoolingCapacity_AirMode:
					dryTemp = 0;
					break;

				default:
					dryTemp = double.NaN;
					searchKeys = Tuple.Create(string.Empty, string.Empty);
					break;
			}

			return LoadPolynomial(unitCode, unitConfig.GetKey("size"), searchKeys.Item1, searchKeys.Item2, unitType, temperature: dryTemp);
		}

		/// <summary>
		/// Free cooling replaces the catalogue envelopes with one quadrilateral built from the
		/// Setup limits: (7.5, -20), (7.5, 5.5), (28, 26), (28, -20), with the upper edge 2 degrees
		/// below the inlet water.
		/// </summary>
		private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
		{
			List<Envelope> envelopes = LoadEnvelopes(unitCode, unitConfig.GetKey("size"), "", operationMode);

			if (operationMode == eCalcWhere.FreeCooling) // Override limits
			{
				Envelope free_envelope = new Envelope();
				free_envelope.Add((float)FREECOOLING_WATER_IN_MIN, (float)FREECOOLING_AIR_MIN);
				free_envelope.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_WATER_IN_MIN - 2));
				free_envelope.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MAX);
				free_envelope.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MIN);
				free_envelope.LocalizationTag = "std";
				free_envelope.Type = Envelope.EnvelopeType.Standard;

				envelopes.Clear();
				envelopes.Add(free_envelope, eCalcWhere.FreeCooling);
			}

			return envelopes;
		}
		#endregion
		#region "Efficiency"
		/// <summary>
		/// First value of the generic diagram for curve type "0" and sp type "0"; used as the
		/// nominal IPLV.
		/// </summary>
		private double GetEfficiencyRatio()
		{
			return GetEfficiencyData("0", "0")[0];
		}

		private double[] GetEfficiencyData(string curve_type, string sp_type)
		{
			return LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), "", curve_type, sp_type);
		}
		#endregion

	}
}
