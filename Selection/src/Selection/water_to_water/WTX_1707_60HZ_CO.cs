/*
 * Sizes and calculates a water-cooled, cooling-only water-to-water chiller for selection or
 * checking. Init binds a configuration engine from a commercial code or takes a linked one, and
 * Setup sets the default water temperature ranges and unit flags. GetUnitData is the main entry:
 * on a new commercial code it parses the code, picks the voltage, loads database values and the
 * drawing name, then calcWorkingModes runs the WaterToWater calculator into DS and checks
 * part-load points against the operating envelopes. DS, oldComCode, the voltages and EERs are
 * shared between calls, so GetUnitData must run before GetNotes builds its part-load table.
 */
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using PageDocument.Charting;
using PageDocument;
using static PageDocument.Document;
using static zentaVio.Generic;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Selection.water_to_water
{
    class WTX_1707_60HZ_CO : _Base
    {
		/// <summary>
		/// Commercial code whose data is currently loaded in DS; while empty, the next GetUnitData
		/// call reloads everything.
		/// </summary>
		string oldComCode = string.Empty;
		/// <summary>
		/// Both are set together from the power_supply option (460 for option "7", otherwise 380)
		/// and passed to the WaterToWater calculator.
		/// </summary>
		int unitVolt, nominalVolt;
        eSelectionType selType;
        /// <summary>
        /// Efficiency values read from the generic diagram by GetUnitData: element 0 becomes the
        /// cooling IPLV, and elements 1 to 4 fill the part-load rows in GetNotes.
        /// </summary>
        double[] EERs;

        /// <summary>
        /// The ".NA" suffix is stripped so database lookups use the base unit code. An own engine
        /// (isEngineLinked false) receives each commercial code from this class, and in Checking
        /// mode it binds to matches.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".NA", string.Empty);
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

		/// <summary>
		/// The engine is shared with the caller, so the selection type is read from its
		/// BindToMatches flag, and later calls never overwrite its commercial code.
		/// </summary>
		public override void Init(ConfigEngine engine)
		{
			unitCode = engine.UnitCode.Replace(".NA", string.Empty);
			selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selecting;
			unitConfig = engine;
			isEngineLinked = true;
			Setup();
		}

		/// <summary>
		/// GEO values feed the outer exchanger and USR values the inner one in calcWorkingModes.
		/// Each group has a minimum, a maximum and a default, e.g. user outlet water 5 to 25 with
		/// default 7, and a delta-T of 3 to 15 with default 5.
		/// </summary>
		void Setup()
		{
			part_load = new partLoad();
			COOLING_GEO_WATER_OUT_MIN = 15;
			COOLING_GEO_WATER_OUT_MAX = 50;
			COOLING_GEO_WATER_OUT = 35;
			COOLING_GEO_WATER_DT_MIN = 3;
			COOLING_GEO_WATER_DT_MAX = 20;
			COOLING_GEO_WATER_DT = 5;
			COOLING_USR_WATER_OUT_MIN = 5;
			COOLING_USR_WATER_OUT_MAX = 25;
			COOLING_USR_WATER_OUT = 7;
			COOLING_USR_WATER_DT_MIN = 3;
			COOLING_USR_WATER_DT_MAX = 15;
			COOLING_USR_WATER_DT = 5;
			UnitInfo.Family = Calculator.UnitInfos.Families.WaterCondensed;
			UnitInfo.Type = Calculator.UnitInfos.Types.CoolingOnly;
			UnitInfo.IsGasReversible = false;
			UnitInfo.DisableEN14511 = true;
		}

		/// <summary>
		/// With the code already loaded, only the calculation is repeated; otherwise the unit data
		/// is reloaded first. Returns false on a parse or load failure, on messages from the
		/// refresh step, or when DS ends up holding error messages.
		/// </summary>
		public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
		{
			if (oldComCode == unitDS.CommercialCode)
			{
				if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
				if (CalculateToo)
				{
					// Refreshes DS from the already loaded data before recalculating; any message
					// from this step is handed back to the caller and the method stops with false.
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
				// A new code binds DS to the caller's structure and reloads everything. oldComCode
				// is set only once loaded, so a code that fails to parse or load is parsed again on
				// the next call.
				DS = unitDS;
				oldComCode = string.Empty;
				if (!isEngineLinked)
				{
					unitConfig.CommercialCode = DS.CommercialCode;
				}
				// The size is read right after the code is set; a parsing error stops here, before
				// DS is cleared, leaving oldComCode empty.
				DS.UnitSize = unitConfig.GetKey("size");
				if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
				{
					return false;
				}
				DS.ClearData();
				// Only option "7" selects 460; every other power supply value falls back to 380.
				if (unitConfig.IsValue("power_supply", "7"))
				{
					unitVolt = 460;
					nominalVolt = 460;
				}
				else
				{
					unitVolt = 380;
					nominalVolt = 380;
				}
				// Each table key is built from the model plus one option key. The heating and
				// cooling outlet-limit slots are passed empty because the unit is cooling only; a
				// load failure returns false with oldComCode still empty.
				if (!DS.LoadValues(BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("exchanger"), unitConfig.GetKey("power_supply")),
									BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("exchanger")),
									BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("exchanger")),
									string.Empty, string.Empty,	// heating code
									unitConfig.GetKey("model"),
									BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("power_supply")), // electrical data
									BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")), // operating limits
									BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")), // operating limits for Heating HPHT
									string.Empty)) // operating limits for Cooling LWT
				{
					return false;
				}
				// Sizes up to "2350" use the small drawing, larger ones the big drawing, and the
				// "_SP" suffix is added when the technical space is not empty, e.g. size 2350 with
				// a technical space gives "WTX_Small_SP.jpg".
				if (unitConfig.IsSizeEqualToOrLessThan("2350"))
				{
					DS.GeneralData.Dimensions.DrawingName = string.Format("WTX_Small{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
				}
				else
				{
					DS.GeneralData.Dimensions.DrawingName = string.Format("WTX_Big{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
				}
				oldComCode = unitDS.CommercialCode;
			}
			if (CalculateToo)
			{
				calcWorkingModes();
			}
			// Working weight is set only when all three values are positive; exchanger contents
			// are truncated to int, e.g. 1200 + 45.7 + 30.2 gives 1200 + 45 + 30 = 1275.
			if (DS.GeneralData.Weight_empty > 0 && DS.GeneralData.OuterExchanger.Content > 0 && DS.GeneralData.InnerExchanger.Content > 0)
			{
				DS.GeneralData.Weight_working = DS.GeneralData.Weight_empty + (int)DS.GeneralData.OuterExchanger.Content + (int)DS.GeneralData.InnerExchanger.Content;
			}
			// Efficiency data is reloaded on every call, even without calculation; a zero first
			// value leaves the IPLV as it was.
			EERs = GetEfficiencyData("0", "0");
			if (EERs[0] != 0)
			{
				DS.GeneralData.Cooling.IPLV = EERs[0];
			}
			// The caller receives DS, which on a newly loaded code is the structure the caller
			// passed in.
			unitDS = DS;
			return !DS.Messages.HasErrors();
		}

		/// <summary>
		/// Yields an empty pair when the class is not initialised or the code fails to parse;
		/// otherwise a fixed type string and the model key. For an own engine it also sets the
		/// engine's commercial code as a side effect.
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
			string sType, sVersion;
			sType = "°";
			sVersion = unitConfig.GetKey("model");
			return Tuple.Create(sType, sVersion);
		}

		/// <summary>
		/// When the engine holds the requested code, the merged envelopes for all load steps are
		/// returned (NaN selects merging instead of outlet filtering); otherwise the base
		/// implementation is used.
		/// </summary>
		public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
		{
			if (!isEngineLinked)
			{
				unitConfig.CommercialCode = commercialCode;
			}
			if (unitConfig.CommercialCode == commercialCode)
			{
				return loadEnvelopes(double.NaN);
			}
			return base.GetEnvelopes(commercialCode, mode);
		}

		/// <summary>
		/// The B dimension is compared in millimetres: a metric limit is taken as metres (times
		/// 1000) and an imperial one as feet (times 304.8). E.g. 6 gives 6000 mm and 20 gives 6096
		/// mm; a zero length counts as unknown and is never too long.
		/// </summary>
		public override bool IsTooLong(int maxLength)
		{
			int unitLength = DS.GeneralData.Dimensions.B;
			if (unitLength == 0)
			{
				return false;
			}
			return	MySession.Current.AppSystem.IsMetricLength() 
					? unitLength > maxLength * 1000
					: unitLength > maxLength * 304.8;
		}

		/// <summary>
		/// Null until data and engine exist. Only cooling results and exchanger data are passed,
		/// and the remaining groups are filled with nulls and zeros.
		/// </summary>
		public override Document.Paragraph[] TechnicalDocument(string language = null)
		{
			if (DS == null || unitConfig == null)
				return null;
            return Generic.GetTechnicalDocument(language, unitConfig, "model",
							false,
							DS.Results.Cooling.Capacity,
							DS.Results.Cooling.OuterExchanger.InletTemperature,
							DS.Results.Cooling.OuterExchanger.OutletTemperature,
							DS.Results.Cooling.InnerExchanger.InletTemperature,
							DS.Results.Cooling.InnerExchanger.OutletTemperature,
							DS.GeneralData.CoolingCircuit.CircuitNumber,
							DS.GeneralData.CoolingCircuit.CompressorNumber,
							DS.GeneralData.OuterExchanger.Connections(),
							DS.GeneralData.InnerExchanger.Connections(),
							null, 0, 0, 0d, 0, 0d,
							null, 0, 0, 0d, 0, 0d,
							mSystem_converter);
		}

		/// <summary>
		/// With warningOnly, rule-bound first cooling envelopes raise an operating-field alert plus
		/// a high or low temperature note (inner outlet above 14 or not), and glycol above 20 adds
		/// an exchanger alert. Otherwise the part-load efficiency table is built.
		/// </summary>
		public override List<Document.baseElement> GetNotes(bool warningOnly, string language = null)
		{
			List<Document.baseElement> list = new List<Document.baseElement>();
			if (DS == null)
				return list;
			if (warningOnly)
			{
				if (!string.IsNullOrEmpty(DS.Results.Cooling.Envelopes[0].Rules))
				{
					list.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
					if (DS.Results.Cooling.InnerExchanger.OutletTemperature > 14)
						list.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_TurboCor_highTemp", language)));
					else
						list.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_TurboCor_lowTemp", language)));
				}
				if (DS.Results.Cooling.InnerExchanger.Glycol > 20)
				{
					list.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_VerifyExchangerForTooMuchGlycol", language)));
				}

			}
			else
			{
				// The table is built only when all four part-load values are nonzero. Its rows are
				// 100, 75, 50 and 25 percent load with entering water of 30, 24.5, 19 and 19
				// (converted for display) and weights 1, 42, 45 and 12, which add up to 100.
				if (EERs[1] != 0 && EERs[2] != 0 && EERs[3] != 0 && EERs[4] != 0)
				{
					FloatingDot FD = new FloatingDot();
					FD.SetConversions(mSystem_converter);
					FD.SetLocalization(language);
					FD.ParseCertifications(this.DS.Certifications);
					var TB = new Document.Table(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_TitleIPLV", language));
					TB.Margin = new Padding(0, 0, 0, 25);
					TB.BorderedRows = true;
					TB.ShowHeaderText = true;
					TB.Columns.Add(new Document.TableTextColumn("step", 25, StringAlignment.Center));
					TB.Columns.Add(new Document.TableTextColumn("water", 25, StringAlignment.Center));
					TB.Columns.Add(new Document.TableTextColumn("weight", 25, StringAlignment.Center));
					TB.Columns.Add(new Document.TableTextColumn("eer", 25, StringAlignment.Center));
					TB.Columns[0].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_LoadSteps", language);
					TB.Columns[0].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
					// Converting 1 serves only to obtain the unit symbol for the column header;
					// the same is done for the EER column.
					FD.Convert(1, FloatingDot.Units.WaterTemperature);
					TB.Columns[1].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "tempWaterIn", language);
					TB.Columns[1].HeaderUnit = FD.Symbol;
					TB.Columns[2].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
					TB.Columns[2].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
					FD.Convert(1, FloatingDot.Units.CoolingCOP_chiller);
					TB.Columns[3].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "EER", language);
					TB.Columns[3].HeaderUnit = FD.Symbol;
					var row = TB.NewRow();
					row[0].Cell.Add("100");
					FD.Convert(30, FloatingDot.Units.WaterTemperature);
					row[1].Cell.Add(FD.ToString());
					row[2].Cell.Add("1");
					FD.Convert(EERs[1], FloatingDot.Units.CoolingCOP_chiller);
					row[3].Cell.Add(FD.ToString());
					TB.Rows.Add(row);
					row = TB.NewRow();
					row[0].Cell.Add("75");
					FD.Convert(24.5, FloatingDot.Units.WaterTemperature);
					row[1].Cell.Add(FD.ToString());
					row[2].Cell.Add("42");
					FD.Convert(EERs[2], FloatingDot.Units.CoolingCOP_chiller);
					row[3].Cell.Add(FD.ToString());
					TB.Rows.Add(row);
					row = TB.NewRow();
					row[0].Cell.Add("50");
					FD.Convert(19, FloatingDot.Units.WaterTemperature);
					row[1].Cell.Add(FD.ToString());
					row[2].Cell.Add("45");
					FD.Convert(EERs[3], FloatingDot.Units.CoolingCOP_chiller);
					row[3].Cell.Add(FD.ToString());
					TB.Rows.Add(row);
					row = TB.NewRow();
					row[0].Cell.Add("25");
					FD.Convert(19, FloatingDot.Units.WaterTemperature);
					row[1].Cell.Add(FD.ToString());
					row[2].Cell.Add("12");
					FD.Convert(EERs[4], FloatingDot.Units.CoolingCOP_chiller);
					row[3].Cell.Add(FD.ToString());
					TB.Rows.Add(row);
					list.Add(TB);
				}
			}
			return list;
		}


		/// <summary>
		/// Builds the calculator from the default water settings, the exchanger data in DS, the
		/// capacity and power polynomials, the nominal ratings and the envelopes valid for the
		/// current inner outlet temperature, then runs it on DS and collects its messages.
		/// </summary>
		void calcWorkingModes()
		{
			WaterToWater wwc = new WaterToWater(new WaterToWater.UnitInfo
				{
					outer_exchanger =
					{
						WaterOut_temperature	= COOLING_GEO_WATER_OUT,
						DT						= COOLING_GEO_WATER_DT,
						DT_min					= COOLING_GEO_WATER_DT_MIN,
						DT_max					= COOLING_GEO_WATER_DT_MAX,
						Kcoefficient			= DS.GeneralData.OuterExchanger.Kcoefficient,
						Qmin					= DS.GeneralData.OuterExchanger.MinimumFlow,
						Qmax					= DS.GeneralData.OuterExchanger.MaximumFlow
					},
					inner_exchanger =
					{
						WaterOut_temperature	= COOLING_USR_WATER_OUT,
						DT						= COOLING_USR_WATER_DT,
						DT_min					= COOLING_USR_WATER_DT_MIN,
						DT_max					= COOLING_USR_WATER_DT_MAX,
						Kcoefficient			= DS.GeneralData.InnerExchanger.Kcoefficient,
						Qmin					= DS.GeneralData.InnerExchanger.MinimumFlow,
						Qmax					= DS.GeneralData.InnerExchanger.MaximumFlow
					},
					coeff_capacity	= loadPolyData(ePolyType.CoolingCapacity),
					coeff_power		= loadPolyData(ePolyType.CoolingAbsorbed),
					Capacity		= DS.GeneralData.Cooling.Capacity,
					Power			= DS.GeneralData.Cooling.Power,
					Current			= DS.GeneralData.Cooling.Current,
					envelopes		= loadEnvelopes(DS.Results.Cooling.InnerExchanger.OutletTemperature)
				}, null, null, null, null, nominalVolt, unitVolt, DS.CalculationRule);
			wwc.SkipStatusOnErrors = SkipStatusOnErrors;
			wwc.Run(DS);
			DS.Messages.AddRange(wwc.Messages);
			// With calculation mode None, only the full-load point is calculated and part load is
			// skipped.
			if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.None)
				return;
			Tuple<string, string> keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
			if (DS.Results.Cooling.PartLoadData.Count > 0)
			{
				// The first part-load row takes the nominal capacity and power before the
				// part-load calculation. Pump lists are passed as copies so the calculation does
				// not change the pumps held in DS.
				DS.Results.Cooling.PartLoadData[0].Capacity = DS.GeneralData.Cooling.Capacity;
				DS.Results.Cooling.PartLoadData[0].Power = DS.GeneralData.Cooling.Power;
				part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2,
					DS.Results.Cooling.PartLoadData,
					DS.GeneralData.OuterExchanger.Kcoefficient,
					DS.GeneralData.InnerExchanger.Kcoefficient,
					DS.GeneralData.CoolingCircuit.ThermalDispersion,
					DS.Results.Cooling.OuterPumps.DeepCopy(), DS.Results.Cooling.InnerPumps.DeepCopy(),
					wwc.IsWaterReversible, partLoad.OperatingMode.Cooling);
				// The first part-load row found outside its envelope becomes a single message with
				// its load percent, outer inlet and inner outlet temperature, converted to the
				// session's temperature units.
				var partLoadFiltered = checkPartLoadEnvelopes();
				if (partLoadFiltered != null)
				{
					string[] str = new string[]
						{
							partLoadFiltered.Load + "%",
							ConvertTo(partLoadFiltered.OuterWaterIn, AldenexSystem.WaterTemperature, MySession.Current.AppSystem.WaterTemperature).ToString(false),
							ConvertTo(partLoadFiltered.InnerWaterOut, AldenexSystem.WaterTemperature, MySession.Current.AppSystem.WaterTemperature).ToString(false)
						};
					DS.Messages.Add(new CalculationMessage
					{
						where = eCalcWhere.Cooling,
						message = eCalcMessages.PartLoadPointOutOfEnvelope,
						AdditionalInfo = str
					});
				}
			}
		}

		/// <summary>
		/// The outer exchanger outlet temperature used as the polynomial argument is derived from
		/// the current outer results, the default geo delta-T and the thermal step.
		/// </summary>
		double[] loadPolyData(ePolyType unitType)
		{
			Tuple<string, string> keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
			double outWaterOut = WaterToWater.CalculatePolynomialOutletWater(
				DS.Results.Cooling.OuterExchanger.InletTemperature,
				DS.Results.Cooling.OuterExchanger.OutletTemperature,
				COOLING_GEO_WATER_DT,
				DS.Results.Cooling.OuterExchanger.ThermalStep,
				OperatingMode.Cooling
				);
			return LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0, outWaterOut);
		}

		/// <summary>
		/// Envelope j covers loads above Step[j+1] and up to Step[j], so with steps 1.0 and 0.5 a
		/// 60% row (0.6) is checked against envelope 0. The tested point is the inner outlet
		/// against the outer inlet plus outer delta-T, each rounded to one decimal. Returns the
		/// first failing row, or null when none fails.
		/// </summary>
		partLoad.WaterToWaterGridRow checkPartLoadEnvelopes()
		{
			List<Envelope> basicEnvelope = LoadEnvelopes(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), eCalcWhere.Cooling);
			for (int i = 0; i < DS.Results.Cooling.PartLoadData.Count; i++)
			{
				partLoad.WaterToWaterGridRow row = DS.Results.Cooling.PartLoadData[i];
				double rowLoad = (double)row.Load / 100;
				for (int j = 0; j < basicEnvelope.Count - 1; j++)
				{
					if (string.IsNullOrEmpty(basicEnvelope[j].Rules))
					{
						if (rowLoad <= basicEnvelope[j].Step && rowLoad > basicEnvelope[j + 1].Step
							&& !basicEnvelope[j].Contains(new PointF(
							(float)Math.Round(row.InnerWaterOut, 1),
							(float)(Math.Round(row.OuterWaterIn, 1) + Math.Round(row.OuterWaterDt, 1)))))
						{
							return row;
						}
					}
					else
					{
						// A rule-bound envelope applies only when its NCalc expression, with
						// "utwo" set to the row's inner outlet temperature, evaluates true.
						NCalc.Expression ex = new NCalc.Expression(basicEnvelope[j].Rules);
						ex.Parameters["utwo"] = row.InnerWaterOut;
						if ((bool)ex.Evaluate() && rowLoad <= basicEnvelope[j].Step && rowLoad > basicEnvelope[j + 1].Step
							&& !basicEnvelope[j].Contains(new PointF(
							(float)Math.Round(row.InnerWaterOut, 1),
							(float)(Math.Round(row.OuterWaterIn, 1) + Math.Round(row.OuterWaterDt, 1)))))
						{
							return row;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Without a temperature, envelopes with OrderBy below 10 are the base set; each one merges
		/// in the OrderBy 10-or-higher envelope with the same Step and is added as a copy. With a
		/// temperature, envelopes are kept when they have no rule or their rule holds for that
		/// outlet value.
		/// </summary>
		List<Envelope> loadEnvelopes(double waterOutletTemperature = double.NaN)
		{
			List<Envelope> envelopes = new List<Envelope>();
			List<Envelope> baseData = LoadEnvelopes(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), eCalcWhere.Cooling);
			Color[] CL = new Color[] { Envelope.GetSystemColor(Envelope.EnvelopeColor.Cooling), Color.DarkKhaki, Color.LightPink, Color.RosyBrown, Color.Thistle };
			MarkerStyle[] MS = new MarkerStyle[] { PageDocument.Charting.MarkerStyle.Triangle, PageDocument.Charting.MarkerStyle.Star4, PageDocument.Charting.MarkerStyle.Star5, PageDocument.Charting.MarkerStyle.Star6, PageDocument.Charting.MarkerStyle.Star10 };
			if (double.IsNaN(waterOutletTemperature))
			{
				var original = baseData.Where(env => env.OrderBy < 10).ToArray();
				var additional = baseData.Where(env => env.OrderBy >= 10).ToArray();
				foreach (var env in original)
				{
					var match = additional.FirstOrDefault(x => x.Step == env.Step);
					if (match != null)
					{
						env.MergeWith(match);
					}
					envelopes.Add(env.DeepCopy());
				}
			}
			else
			{
				for (int i = 0; i < baseData.Count; i++)
				{
					if (string.IsNullOrEmpty(baseData[i].Rules))
					{
						envelopes.Add(baseData[i]);
					}
					else
					{
						NCalc.Expression ex = new NCalc.Expression(baseData[i].Rules);
						ex.Parameters["utwo"] = waterOutletTemperature;
						if ((bool)ex.Evaluate())
						{
							envelopes.Add(baseData[i]);
						}
					}
				}
			}
			// Styling goes by position: envelope i takes color and marker i, and its label comes
			// from the step, e.g. 0.75 gives "75%". The first envelope stays solid and the others
			// are dashed.
			for (int i = 0; i < envelopes.Count; i++)
			{
				envelopes[i].LocalizationTag = null;
				envelopes[i].Description = (int)(envelopes[i].Step * 100) + "%";
				envelopes[i].Fill = false;
				envelopes[i].BorderColor = CL[i];
				envelopes[i].MarkerSize = 15;
				envelopes[i].MarkerStyle = MS[i];
				if (i > 0)
				{
					envelopes[i].BorderDashStyle = DashStyleType.Dash;
				}
			}
			return envelopes;
		}

		private double GetEfficiencyRatio()
		{
			return GetEfficiencyData("0", "0")[0];
		}

		private double[] GetEfficiencyData(string curve_type, string sp_type)
		{
			// The size and model keys of the current configuration select the diagram, and the
			// curve and sp types pick the data within it.
			return LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), curve_type, sp_type);
		}
    }
}
