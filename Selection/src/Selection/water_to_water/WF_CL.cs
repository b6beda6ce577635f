/*
 * Configures and calculates a cooling-only water chiller whose capacity and power curves are
 * driven by condensing temperature. Init fixes the unit code and the condensing and user outlet
 * limits. CalculateUnit reads the size and supply voltage from the commercial code, loads stored
 * data into the shared DS record, builds one cooling mode with its envelope and runs the
 * WaterToWater calculator on it. Init has to run before CalculateUnit, which relies on the
 * ConfigEngine that Init creates.
 */
using System;
using System.Collections.Generic;
using zentaVio;
using MigraDoc = PageDocument;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.WaterToWater;
namespace Selection.water_to_water
{
	class WF_CL : _Base
	{

		#region private variables


		private string unitVersion;
		private Int32 unitVolt;
		private Int32 nominalVolt;
		private string unitCode;
		private Generic.eSelectionType selType;
		private ConfigEngine unitConfig;
		private const Double cnK = 0.95;
		private sWWchiller DS;


		#endregion


		#region Interface Implementation

		public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
		{
			
			unitCode = "WF";
			selType = sel_type;
			unitConfig = new ConfigEngine(unit_code, Generic.GetUnitShortName(unit_code));
			unitConfig.CommercialCode = commercial_code;

			// These limits match the envelope corners: condensing 20 to 52 and user outlet -6 to
			// 17.
			COOLING_CONDENSING_MIN = 20;
			COOLING_CONDENSING_MAX = 52;

			COOLING_USR_WATER_OUT_MIN = -6;
			COOLING_USR_WATER_OUT_MAX = 17;
		}

		public override Boolean CalculateUnit(ref sWWchiller unitDS)
		{

			Boolean validationResult;
			String sVolt;

			DS = unitDS;
			unitConfig.CommercialCode = DS.CommercialCode;
			DS.UnitSize = unitConfig.GetKey("size");

			if (unitConfig.Message.iCode == ConfigEngine.MessageTypes.ParsingCode)
				return false;

			unitVersion = unitConfig.ReadDbSearchVersion();

			DS.ClearData();

			sVolt = unitConfig.GetKey("power_supply");
			// Supply codes 5 and 9 run the calculator at 500 V while the mode reports 400 V; any
			// other code uses 400 V for both.
			switch (sVolt)
			{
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

			// No heat_recovery key is read for this unit, so an empty string is passed in its
			// place.
			validationResult = DS.LoadOldValues(unitCode, unitVersion, string.Empty);
			if (!validationResult)
			{

				DS.Messages.Add(new Generic.CalculationMessage { where = Generic.eCalcWhere.None, message = Generic.eCalcMessages.DataLoading });
				return validationResult;
			}
			// The gas type is switched before calcWorkingModes runs, so the calculator sees it.
			if (hasOptionalXP10)
			DS.GeneralData.CoolingCircuit.GasType = CoolingCircuitType.GasTypes.XP10;

			DS.GeneralData.Dimensions.DrawingName = "WF.jpg";

			this.calcWorkingModes();

			// This runs after calcWorkingModes has run the calculator. When the inner outlet
			// temperature is below 4, the valve alert note is added.
			if (DS.Results.Cooling.InnerExchanger.OutletTemperature < 4)
				DS.Notes.Add(new MigraDoc.Document.Paragraph(valnoLio.Selection.alert_valveX));

			unitDS = DS;
			return !DS.Messages.HasErrors();



		}

		#endregion

		#region Private methods

		/// <summary>
		/// Forces CalculationRule to none before the calculator is built from it, overriding
		/// whatever the caller set.
		/// </summary>
		private void calcWorkingModes()
		{
			UnitInfo coolingMode = new UnitInfo();

			DS.CalculationRule = CalculationRules.none;

			#region COOLING MODE

			coolingMode.Condensing_temperature = COOLING_CONDENSING;

			
			coolingMode.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
			coolingMode.inner_exchanger.DT = COOLING_USR_WATER_DT;
			coolingMode.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
			coolingMode.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
			coolingMode.inner_exchanger.Kcoefficient = DS.GeneralData.Evaporator.Kcoefficient;
			coolingMode.inner_exchanger.Qmin = DS.GeneralData.Evaporator.MinimumFlow;
			coolingMode.inner_exchanger.Qmax = DS.GeneralData.Evaporator.MaximumFlow;

			coolingMode.coeff_capacity = this.loadPolyData(Generic.ePolyType.CondensingCapacity);
			coolingMode.coeff_power = this.loadPolyData(Generic.ePolyType.CondensingAbsorbed);

			coolingMode.Capacity = DS.GeneralData.CoolingData.Capacity;
			coolingMode.Power = DS.GeneralData.CoolingData.Power;
			coolingMode.Current = DS.GeneralData.CoolingData.Current;
			coolingMode.Voltage = nominalVolt;

			// Set for the condensing curves loaded here. Only cooling is given to the calculator;
			// every other mode slot is null.
			coolingMode.hasReversedPolinomial = true;

			coolingMode.envelopes = loadEnvelopes();
			
			WaterToWater WWCalculator = new WaterToWater(coolingMode, null, null, null, null, unitVolt, DS.CalculationRule);
			WWCalculator.hasOptionalXP10 = this.hasOptionalXP10;
			WWCalculator.Run(DS);
			// The calculator's messages replace DS.Messages, so the error check in CalculateUnit
			// sees only them.
			DS.Messages = WWCalculator.Messages;
			#endregion

		}

		/// <summary>
		/// Returns ten condensing-curve coefficients, each divided by 1000; for example,
		/// 562.787101882975 becomes 0.562787101882975. Any other curve type returns ten zeros.
		/// </summary>
		private Double[] loadPolyData(Generic.ePolyType unitType)
		{
			Double[] tMatrix = new Double[10];

			switch (unitType)
			{
				case Generic.ePolyType.CondensingCapacity: //WF_CL
					
					tMatrix[0] = 1020.20123791436;
					tMatrix[1] = 3.53572876897743;
					tMatrix[2] = 31.3140542717154;
					tMatrix[3] = -0.256416421713244;
					tMatrix[4] = 0.0663529586459995;
					tMatrix[5] = 0.436629176749156;
					tMatrix[6] = 0.00115250224133405;
					tMatrix[7] = -0.00156680305220839;
					tMatrix[8] = -0.00204620403682352;
					tMatrix[9] = 0.000445183253101478;

					break;

				case Generic.ePolyType.CondensingAbsorbed: //WF_CL

					tMatrix[0] = 562.787101882975;
					tMatrix[1] = -9.47148057970864;
					tMatrix[2] = -0.487055167755931;
					tMatrix[3] = 0.513746882771998;
					tMatrix[4] = 0.0319079504699385;
					tMatrix[5] = 0.0397091564026127;
					tMatrix[6] = -0.0019654055419946;
					tMatrix[7] = -0.00045822816610194;
					tMatrix[8] = 0.000298217412330958;
					tMatrix[9] = -0.00136790965366818;


					break;


			}

			for (int i = 0; i <= 9; i++)
			{
				tMatrix[i] = tMatrix[i] / 1000;
			}

			return tMatrix;

		}

		/// <summary>
		/// Returns a single cooling envelope. No valve lookup or slicer split is applied to it.
		/// </summary>
		private List<Envelope> loadEnvelopes()
		{
			List<Envelope> result = new List<Envelope>();

			#region CONDENSING ENVELOPE

			Envelope env = new Envelope();

			env.Add(-6, 20);
			env.Add(-6, 52);
			env.Add(17, 52);
			env.Add(17, 28);
			env.Add(3, 20);
			env.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.Standard;
			result.Add(env,Generic.eCalcWhere.Cooling);

			#endregion


			return result;
		}
		#endregion
	}
}
