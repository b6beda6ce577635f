namespace Selection.air_to_water
{
	using Aldenex.ChillerSelector;
	using static Aldenex.ChillerSelector.Calculator;
	using zentaVio;
	using static PageDocument.Document;
	using static zentaVio.Generic;
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;

	/// <summary>
	/// Implement si unità dotata di coil V-Block, con DCPX opzionale se il coil é SOLO CLASSICO.
	/// </summary>
	/// <remarks>In casi di dubbio, ignorare la presenza/assenza del DCPX.</remarks>
	internal class NRB_2205L_CO : _Base
	{
		/// <summary>
		/// Supply voltage of the configured unit; set to 400 on every fresh load and passed with
		/// nominalVolt to the calculator and to pump lookup.
		/// </summary>
		private int unitVolt;
		private int nominalVolt;
		private eSelectionType selType;
		/// <summary>
		/// Pumps counted in addition to Results.Cooling.Pumps in the technical document; equals the
		/// loaded pump count for plumbing options starting with D or B, otherwise 0.
		/// </summary>
		private int standby_pumps;
		/// <summary>
		/// Commercial code of the last full load; a matching code lets GetUnitData skip reloading
		/// tables and pumps.
		/// </summary>
		private string oldComCode = string.Empty;

		/// <summary>
		/// Metodo di inizializzazione in caso di unità di CONTROLLO
		/// </summary>
		/// <param name="unit_code"></param>
		/// <param name="sel_type"></param>
		/// <param name="commercial_code"></param>
		public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
		{
			//------------ INIT INIZIALI -------
			unitCode = unit_code.Replace(".UE", "");
			// Stored separately because loadEnvelopes and the input range methods switch to
			// envelope limits only in Checking mode.
			selType = sel_type;
			unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
			// Only checking binds the engine to matches; the linked Init reverses this, deriving
			// the selection type from BindToMatches.
			unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
			unitConfig.CommercialCode = commercial_code;
			// While not linked, this instance owns the engine and rewrites its CommercialCode
			// before each lookup.
			isEngineLinked = false;
			//----------------------------------------

			Setup();
			//----------------------------------------
		}

		/// <summary>
		/// Metodo di inizializzazione in caso di engine linkato
		/// </summary>
		/// <param name="engine">Istanza di engine</param>
		public override void Init(Aldenex.Configurator.ConfigEngine engine)
		{
			//------------ INIT INIZIALI -------
			unitCode = engine.UnitCode.Replace(".UE", "");
			// A linked engine is never rewritten here; its BindToMatches flag decides between
			// checking and selection.
			selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selection;
			unitConfig = engine;
			isEngineLinked = true;
			//----------------------------------------

			Setup();
			//----------------------------------------
		}

		/// <summary>
		/// Settaggio parametri di default in caso di selezione
		/// </summary>
		private void Setup()
		{
			// A new part-load instance on every Init, so part-load state is never carried over
			// from a previous unit.
			part_load = new partLoad();

			// Defaults and ranges in °C: cooling air −20..50 (default 35), chilled water out
			// −10..18 (default 7), DT 3..10 (default 5).
			COOLING_AIR_MIN = -20;
			COOLING_AIR_MAX = 50;
			COOLING_AIR = 35;

			COOLING_WATER_OUT_MIN = -10;
			COOLING_WATER_OUT_MAX = 18;
			COOLING_WATER_OUT = 7;

			COOLING_WATER_DT_MIN = 3;
			COOLING_WATER_DT_MAX = 10;
			COOLING_WATER_DT = 5;

			// Recovery water out 35..65 (default 45); UpdateRecTwRange lowers the maximum to 55
			// for heat_recovery T.
			RECOVERY_WATER_OUT_MIN = 35;
			RECOVERY_WATER_OUT_MAX = 65;
			RECOVERY_WATER_OUT = 45;

			RECOVERY_WATER_DT_MIN = 3;
			RECOVERY_WATER_DT_MAX = 15;
			RECOVERY_WATER_DT = 5;

			UnitInfo.Family = UnitInfos.Families.AirCondensed;
			UnitInfo.Type = UnitInfos.Types.CoolingOnly;
		}

		/// <summary>
		/// Compilazione sAWchiller con tutti i dati necessari ai calcoli. Per i dati di pompa, verrà presa la prima disponibile
		/// </summary>
		/// <param name="unitDS"></param>
		/// <param name="CalculateToo"></param>
		public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
		{
			// Same code as the previous call: tables, pumps and drawing are kept, and only the
			// results are refreshed from the cached ke.
			if (oldComCode == unitDS.CommercialCode)
			{
				if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
				// SKIPPO IL LOAD DEI VALORI
				if (CalculateToo)
				{
					// Copies the input conditions into the cached ke while keeping its pumps, so a
					// PumpMissedMatch from the first load is reported again below.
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
				// From here ke and unitDS are the same object, so messages added to either end up
				// in the returned data.
				ke = unitDS;
				// Cleared before the parse check and stored once the values have loaded, so a bad
				// code is loaded again on the next call with the same code.
				oldComCode = string.Empty;

				// aggiorno engine in caso di unità already-linked
				if (!isEngineLinked)
				{
					unitConfig.CommercialCode = ke.CommercialCode;
				}
				// Read before the parse check; on a parsing error, UnitSize holds whatever the
				// engine returns and the method exits.
				ke.UnitSize = unitConfig.GetKey("size");

				// bail-out immediato in caso di parsing key errato
				if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
				{
					return false;
				}

				// Clears old values before LoadValues; rates are set after this so they are not
				// wiped.
				ke.ClearData();

				ke.rateItaly = unitConfig.UnitRateIta;
				ke.rateForeign = unitConfig.UnitRateExp;

				// Both fixed at 400, so the voltage ratio given to AirToWater is 1.
				unitVolt = 400;
				nominalVolt = 400;

				// load buffonissimo di tutti i dati dell'unità
				if (!ke.LoadValues(
					unitConfig.GetKey("version"),
					Generic.BuildDbVersion(new[] { unitConfig.GetKey("version"), unitConfig.GetKey("fan_group") }),
					Generic.BuildDbVersion(new[] { unitConfig.GetKey("version"), unitConfig.GetKey("plumbing") }),

					!unitConfig.IsValue("heat_recovery", "°") ?
						Generic.BuildDbVersion(new[] { unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version") }) : "",

					unitConfig.GetKey("heat_recovery"),
					unitConfig.GetKey("version"),
					unitConfig.GetKey("version"),
					Generic.BuildDbVersion(new[] { unitConfig.GetKey("version"), unitConfig.GetKey("fan_group") }),
					Generic.BuildDbVersion(new[] { unitConfig.GetKey("version"), unitConfig.GetKey("plumbing") }),
					unitConfig.GetKey("version")
					))
				{
					return false;
				}
				oldComCode = unitDS.CommercialCode;

				// store dei dati non presenti nelle tabelle (volendo si può bypassare ma non farlo)
				ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
				// The reference inlet is the outlet plus DT; with the defaults, 7 + 5 = 12 °C.
				ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
				ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
				//----------------------------------------

				// disegni quotati (hardcoded ma cambiano a seconda della configurazione V-Block vs en-V-Block)
				if (ke.GeneralData.Cooling.AirExchanger.Number == 4)
				{
					// Four air exchangers use the 2B drawing: "00" without plumbing, "XX" with it,
					// and "_SP" when the technical space is not empty.
					ke.GeneralData.Dimensions.DrawingName = $"VBlock_2B{(unitConfig.IsValue("plumbing", "00") ? "00" : "XX")}{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
				}
				else
				{
					// A C dimension that is a whole multiple of 1190 selects the "i" drawing,
					// otherwise "e"; for example, 2380 gives "i" and 2500 gives "e".
					ke.GeneralData.Dimensions.DrawingName = $"VBlock_QE{(ke.GeneralData.Dimensions.C % 1190 == 0 ? "i" : "e")}{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
				}
				//----------------------------------------

				// caricamento dati pompe
				loadPlumbingData();
				//----------------------------------------

				// reset dati di carica per coil speciali
				if (unitConfig.IsValue("coil", "I")
					|| unitConfig.IsValue("coil", "R")
					|| unitConfig.IsValue("coil", "S")
					|| unitConfig.IsValue("coil", "V")
					)
				{
					// For coil options I, R, S and V, gas and oil charges are nulled so that no
					// table value is reported.
					ke.GeneralData.CoolingCircuit.GasCharge = null;
					ke.GeneralData.CoolingCircuit.OilCharge = null;
				}
			}

			//------------ CALCOLO -------
			if (CalculateToo)
			{
				// check recupero DCP + applicazione Y/Z: temperatura ingresso recupero
				if (unitConfig.IsValue("heat_recovery", "D")
					&& (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z")))
				{
					// With the D recovery and application Y or Z, recovery inlet below 35 °C stops
					// the calculation before calcWorkingModes runs.
					if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
					{
						unitDS.Messages.Add(new CalculationMessage()
						{
							where = eCalcWhere.Recovery,
							message = eCalcMessages.TooLowInletTemp_Recovery
						});
						return false;
					}
					else
					{
						ke.Results.Recovery.Messages.Add(Tuple.Create(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
					}
				}

				// Calcolo effettivo
				calcWorkingModes();
			}

			// Hands back the shared ke, so later calls on the same code keep working on this
			// object.
			unitDS = ke;

			// se non ci sono errori, torna true
			return !unitDS.Messages.HasErrors();
		}

		/// <summary>
		/// Restituisce i dati da utilizzare per reperire polinomi, mapping e pompe.
		/// </summary>
		/// <param name="mode"></param>
		/// <param name="commercialCode"></param>
		/// <returns></returns>
		public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
		{
			// Before Init, returns empty keys instead of throwing.
			if (unitCode == null || unitConfig == null || part_load == null)
			{
				return Tuple.Create(string.Empty, string.Empty);
			}

			// aggiorno engine
			if (!isEngineLinked)
			{
				unitConfig.CommercialCode = commercialCode;
				// When unlinked, a code the engine can't parse gives empty keys, and the
				// polynomial and part-load lookups then find nothing.
				if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
				{
					return Tuple.Create(string.Empty, string.Empty);
				}
			}

			string modelKey = unitConfig.GetKey("model");
			string versionKey = unitConfig.GetKey("version");

			// versione *fan-group* solo per cooling
			if (mode == partLoad.OperatingMode.Cooling)
			{
				// Only cooling tables are keyed by version plus fan_group; the recovery modes use
				// the version alone.
				versionKey = Generic.BuildDbVersion(new[] { unitConfig.GetKey("version"), unitConfig.GetKey("fan_group") });
			}

			return Tuple.Create(modelKey, versionKey);
		}

		/// <summary>
		/// Inizializza opzioni utente.
		/// </summary>
		/// <param name="commercial_code"></param>
		/// <param name="ctrls"></param>
		public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
		{
			// aggiorno engine con nuovo codice commerciale
			if (!isEngineLinked)
			{
				unitConfig.CommercialCode = commercial_code;
			}

			// manipolo input dell'utente
			UpdateCoolTBS(ctrls[0]);
			UpdateCoolTWout(ctrls[1]);
			UpdateRecTwRange(ctrls[2]);
		}

		/// <summary>
		/// Restituisce inviluppi funzionali coincidenti con il commercial code in input
		/// </summary>
		/// <param name="commercialCode"></param>
		/// <param name="mode"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
		{
			// aggiorno engine
			if (!isEngineLinked)
			{
				unitConfig.CommercialCode = commercialCode;
			}

			// A linked engine keeps its own code; if that code differs from the one asked for, the
			// base envelopes are used instead of this model's.
			if (unitConfig.CommercialCode == commercialCode)
			{
				// Recovery uses the heating envelopes, the same ones calcWorkingModes loads for
				// total recovery.
				return mode == eCalcWhere.Recovery ? loadEnvelopes(eCalcWhere.Heating) : loadEnvelopes(mode);
			}
			else
			{
				return base.GetEnvelopes(commercialCode, mode);
			}
		}

		/// <summary>
		/// Eseguire query di ricerca definita nelle Derived Classes e aggiungere un codice commerciale con descrizione unità alla lista restituita
		/// </summary>
		/// <param name="searchedKeys"></param>
		/// <param name="referenceDS"></param>
		/// <returns></returns>
		public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
		{
			List<Tuple<string, string>> units = new List<Tuple<string, string>>();

			// check no unità trovate
			if (!searchedKeys.Contains("air_chiller"))
			{
				// Without the "air_chiller" key, this model is never offered.
				return units;
			}

			// loading delle sole versioni incluse nel link key
			List<string> versions = new List<string>();
			if (searchedKeys.Contains("version-standard")) { versions.Add("°"); }
			// One search key can map to two version letters; each is turned into DB form below.
			if (searchedKeys.Contains("version-highefficiency")) { versions.Add("A"); versions.Add("U"); }
			if (searchedKeys.Contains("version-lownoise-standard")) { versions.Add("L"); }
			if (searchedKeys.Contains("version-lownoise-highefficiency")) { versions.Add("E"); versions.Add("N"); }

			for (int i = 0; i < versions.Count; i++)
			{
				versions[i] = Generic.BuildDbVersion(versions[i]);
			}

			// lettura unità da DB
			Tuple<int, int> roundedRange = new Tuple<int, int>(0, 0);

			// ho un carico da soddisfare...
			if (referenceDS.Results.Cooling.Capacity_Asked > 0)
			{
				// Range is truncated to whole units; for example, 100 asked with 10% tolerance
				// gives 90..110. With no load asked, it stays (0,0).
				roundedRange = new Tuple<int, int>(
					(int)(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100d)),
					(int)(referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100d))
					);
			}

			DataTable dtbl = Generic.FindUnitRange(unitCode, versions.ToArray(), roundedRange);
			if (dtbl == null || dtbl.Rows.Count == 0)
			{
				return units;
			}

			List<string> unitChosenOptions = unitConfig.GetChosenOptions();
			bool outlets_ok = false;

			foreach (DataRow row in dtbl.Rows)
			{
				// override di size e version
				unitChosenOptions[0] = row["Size"].ToString(); // size
				// unitChosenOptions is modified in place, so options from one row remain for the
				// next row except those overwritten here and in the loops.
				unitChosenOptions[unitConfig.GetKeyIndex("version")] = row["Version"].ToString(); // version

				// loop on fan_group
				foreach (string fan in unitConfig.GetKeyOptionList("fan_group"))
				{
					// Reset for each fan group, so each fan group adds at most one entry, with the
					// first application whose cooling envelope covers the requested outlet
					// temperature.
					outlets_ok = false;
					unitChosenOptions[unitConfig.GetKeyIndex("fan_group")] = fan; // fan_group

					// loop on application
					foreach (string app in unitConfig.GetKeyOptionList("application"))
					{
						if (!outlets_ok)
						{
							unitChosenOptions[unitConfig.GetKeyIndex("application")] = app; // application

							if (unitConfig.CheckConfiguration(unitChosenOptions)
							&& loadEnvelopes(unitChosenOptions[unitConfig.GetKeyIndex("size")],
								Generic.BuildDbVersion(new[] { unitChosenOptions[unitConfig.GetKeyIndex("application")], unitChosenOptions[unitConfig.GetKeyIndex("heat_recovery")], unitChosenOptions[unitConfig.GetKeyIndex("version")], unitChosenOptions[unitConfig.GetKeyIndex("fan_group")] }),
								eCalcWhere.Cooling).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
							{
								units.Add(Tuple.Create(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", unitChosenOptions.ToArray())));
								outlets_ok = true;
							}
						}
					}
				}
			}

			return units;
		}

		/// <summary>
		/// Indica se è possibile o meno lavorare sul fan-speed o lato aria per l'unità configurata.
		/// </summary>
		/// <returns></returns>
		public override bool hasFanSpeedControl()
		{
			// The D recovery and versions L, E and N are included as well as fan group J.
			return (unitConfig.IsValue("fan_group", "J")
				|| unitConfig.IsValue("heat_recovery", "D")
				|| unitConfig.IsValue("version", "L")
				|| unitConfig.IsValue("version", "E")
				|| unitConfig.IsValue("version", "N"));
		}

		/// <summary>
		/// Restituisce paragrafi per la creazione dinamica della documentazione tecnica.
		/// </summary>
		public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
		{
			if (ke == null || unitConfig == null)
			{
				return null;
			}

			// DCP applies when fan group is not J and DCPX was active after calculation, or when
			// the configuration has the D recovery or version L, E or N.
			bool dcpActive = (!unitConfig.IsValue("fan_group", "J")
				&& (DCPXon
				|| unitConfig.IsValue("heat_recovery", "D")
					|| unitConfig.IsValue("version", "L")
					|| unitConfig.IsValue("version", "E")
					|| unitConfig.IsValue("version", "N")
				));

			// DCPX is reported only when DCPXon is set and none of the DCP conditions (J, D, L, E,
			// N) holds, so the two flags are never true together.
			bool dcpxActive = DCPXon
				&& (!unitConfig.IsValue("fan_group", "J")
					&& !unitConfig.IsValue("heat_recovery", "D")
					&& !unitConfig.IsValue("version", "L")
					&& !unitConfig.IsValue("version", "E")
					&& !unitConfig.IsValue("version", "N"));

			return Generic.GetTechnicalDocument(language, unitConfig,
				"model",
				dcpActive,
				dcpxActive,
				false,
				ke.Results.Cooling.Capacity,
				ke.Results.Cooling.AirExchanger.DryTemperature,
				ke.Results.Cooling.WaterExchanger.InletTemperature,
				ke.Results.Cooling.WaterExchanger.OutletTemperature,
				ke.GeneralData.CoolingCircuit.CircuitNumber,
				ke.GeneralData.CoolingCircuit.CompressorNumber,
				ke.GeneralData.Cooling.AirExchanger.Number,
				ke.GeneralData.WaterExchanger.Connections(),
				unitConfig.IsValue("plumbing", "00") ? null : "plumbing",
				ke.Results.Cooling.Pumps.Count + standby_pumps,
				ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
				ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
				ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
				ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
				mSystem_converter);
		}

		/// <summary>
		/// Restituisce avvisi di cui tenere conto in fase di valutazione progetto per l'unità configurata.
		/// Al momento mancano solo messaggi specifici per componentistica opzionale.
		/// </summary>
		/// <remarks>Overridare per implementare in ogni modello.</remarks>
		public override List<baseElement> GetNotes(bool warningOnly, string language = null)
		{
			List<baseElement> notes = new List<baseElement>();

			if (ke == null)
			{
				return notes;
			}

			if (warningOnly)
			{
				// in caso di fan-group M
				if (unitConfig.IsValue("fan_group", "M"))
				{
					notes.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_OversizedFanWithoutHeads", language)));
				}

				// heat-recovery + application <> specific cooling
				if (unitConfig.IsValue("heat_recovery", "D"))
				{
					if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
					{
						notes.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
					}
				}

				// heat-recovery + deadBand
				if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
				{
					notes.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
				}

				// DCPX e XLA se necessari
				if (DCPXon)
				{
					notes.Add(new FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
				}
				// Air below −10 °C adds an XLA accessory note.
				if (ke.Results.Cooling.AirExchanger.DryTemperature < -10)
				{
					notes.Add(new FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
				}
			}
			else
			{
				// in caso di no plumbing
				if (unitConfig.IsValue("plumbing", "00"))
				{
					notes.Add(new FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_PressureDropsWithoutFilter", language))));
				}
			}

			return notes;
		}

		/// <summary>
		/// Restituisce dati di un diagramma o una tabella rilevate dal PDF Generico in base ai tag in input.
		/// Il primo valore restituito nell'array sarà sempre il numero di valori trovati nel diagramma con i tag richiesti.
		/// </summary>
		public override double[] GetGenericDiagram(string mainTag, string subTag, eCalcWhere mode = eCalcWhere.None)
		{
			double[] values;

			try
			{
				// The version key includes fan_group, so the diagram lookup matches the cooling
				// polynomial keys.
				string unitVersion = Generic.BuildDbVersion(new[] { unitConfig.GetKey("version"), unitConfig.GetKey("fan_group") });

				values = Generic.LoadGenericDiagram_NoCatch(unitCode, unitConfig.GetKey("size"), unitVersion, mainTag, subTag);
			}
			catch (Exception)
			{
				values = new double[] { };
			}

			return values;
		}

		/// <summary>
		/// Restituisce valore da un diagramma o una tabella rilevate dal PDF Generico in base ai tag in input
		/// </summary>
		/// <param name="mainTag"></param>
		/// <param name="subTag"></param>
		/// <param name="mode"></param>
		/// <returns></returns>
		public override double GetGenericDiagramValue(string mainTag, string subTag, eCalcWhere mode = eCalcWhere.Cooling)
		{
			double dp0 = 0;

			try
			{
				// Only diagram "1" in cooling without plumbing is computed; every other request,
				// and any exception, returns 0.
				if (mainTag == "1"
					&& unitConfig.IsValue("plumbing", "00")
					&& mode == eCalcWhere.Cooling
				   )
				{
					// This lookup uses version only, without fan_group, unlike GetGenericDiagram.
					string unitVersion = Generic.BuildDbVersion(new[] { unitConfig.GetKey("version") });
					dp0 = Generic.LoadGenericDiagram_NoCatch(unitCode, unitConfig.GetKey("size"), unitVersion, mainTag, subTag)[0];
					// The first diagram value is passed with the current cooling water flow to
					// CalcDPx.
					return CalcDPx(ke.Results.Cooling.WaterExchanger.Flow, dp0);
				}
			}
			catch (Exception)
			{
				dp0 = 0;
			}

			return dp0;
		}

		#region _Setting user inputs

		private void UpdateCoolTBS(control_item tbox)
		{
			double TBS_MIN = COOLING_AIR_MIN;
			double TBS_MAX = COOLING_AIR_MAX;
			double defaultTbs = COOLING_AIR;
			// Rounded to 5 decimals so floating-point noise at the limits doesn't reset the value.
			double value = Math.Round(tbox.value, 5);

			if (selType == eSelectionType.Checking)
			{
				var envelopes = loadEnvelopes(eCalcWhere.Cooling);
				// In checking mode, the air range is the widest Y extent of all cooling envelopes;
				// with none loaded, Min throws.
				TBS_MIN = envelopes.Min(envelope => envelope.MinY());
				TBS_MAX = envelopes.Max(envelope => envelope.MaxY());
			}

			if (unitConfig.IsValue("heat_recovery", "T"))
			{
				// Applied after the envelope limits, so for heat_recovery T the minimum is 0 °C in
				// both modes.
				TBS_MIN = 0;
			}

			// cambio tbs
			if (value < TBS_MIN || value > TBS_MAX)
			{
				// Out-of-range input goes to the static default, even when in checking mode that
				// default lies outside the envelope range.
				tbox.value = defaultTbs;
			}

			// aggiorno range
			tbox.minimum_value = TBS_MIN;
			tbox.maximum_value = TBS_MAX;
		}

		private void UpdateCoolTWout(control_item tbox)
		{
			double TIN_MIN = COOLING_WATER_OUT_MIN;
			double TIN_MAX = COOLING_WATER_OUT_MAX;
			double defaultTwout = COOLING_WATER_OUT;
			double value = Math.Round(tbox.value, 5);

			// in caso di verifica ricalcolo min e max su inviluppo principale
			if (selType == eSelectionType.Checking)
			{
				// load envelope
				var envelopes = loadEnvelopes(eCalcWhere.Cooling);
				TIN_MIN = envelopes.Min(envelope => envelope.MinX());
				TIN_MAX = envelopes.Max(envelope => envelope.MaxX());

				// default in caso di errore lettura da DB
				if (defaultTwout > TIN_MAX)
				{
					// Only the upper side is clamped; a default below the envelope minimum is left
					// unchanged.
					defaultTwout = TIN_MAX;
				}
			}

			// cambio twout
			if (value < TIN_MIN || value > TIN_MAX)
			{
				tbox.value = defaultTwout;
			}

			// aggiorno range
			tbox.minimum_value = TIN_MIN;
			tbox.maximum_value = TIN_MAX;
		}

		private void UpdateRecTwRange(control_item tbox)
		{
			double TIN_MIN = RECOVERY_WATER_OUT_MIN;
			double TIN_MAX = RECOVERY_WATER_OUT_MAX;
			double defaultTwout = RECOVERY_WATER_OUT;
			double value = Math.Round(tbox.value, 5);
			bool is_T = unitConfig.IsValue("heat_recovery", "T");

			// valori che dipendono da opzione heat_recovery
			if (is_T)
			{
				// The T recovery caps recovery water out at 55 °C instead of 65.
				TIN_MAX = 55;
			}

			// cambio twin
			if (value < TIN_MIN || value > TIN_MAX)
			{
				tbox.value = defaultTwout;
			}

			// aggiorno range
			tbox.minimum_value = TIN_MIN;
			tbox.maximum_value = TIN_MAX;
		}

		#endregion _Setting user inputs

		/// <summary>
		/// Valuta modalità operative secondo DB : Air to Water
		/// </summary>
		private void calcWorkingModes()
		{
			AirToWater.UnitInfo coolingInputInfo = new AirToWater.UnitInfo();
			AirToWater.UnitInfo recoveryInfo = new AirToWater.UnitInfo();

			// COOLING
			coolingInputInfo.Capacity = ke.GeneralData.Cooling.Capacity;
			coolingInputInfo.Power = ke.GeneralData.Cooling.Power;
			coolingInputInfo.Current = ke.GeneralData.Cooling.Current;
			coolingInputInfo.Air_temperature = COOLING_AIR;
			coolingInputInfo.WaterOut_temperature = COOLING_WATER_OUT;
			coolingInputInfo.DT = COOLING_WATER_DT;
			coolingInputInfo.DT_min = COOLING_WATER_DT_MIN;
			coolingInputInfo.DT_max = COOLING_WATER_DT_MAX;
			coolingInputInfo.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
			coolingInputInfo.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
			coolingInputInfo.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
			coolingInputInfo.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
			coolingInputInfo.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
			coolingInputInfo.envelopes = loadEnvelopes(eCalcWhere.Cooling);
			//----------------------------------------

			// RECOVERY
			if (ke.Results.Recovery.ToDo)
			{
				if (unitConfig.IsValue("heat_recovery", "D"))
				{
					recoveryInfo.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
					ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
				}
				else
				{
					recoveryInfo.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);
					recoveryInfo.coeff_power = loadPolyData(ePolyType.TotalRecoveryAbsorbed);
					recoveryInfo.envelopes = loadEnvelopes(eCalcWhere.Heating);
				}

				recoveryInfo.Capacity = ke.GeneralData.Recovery.Capacity;
				recoveryInfo.Power = ke.GeneralData.Recovery.Power;
				recoveryInfo.WaterOut_temperature = RECOVERY_WATER_OUT;
				recoveryInfo.DT = RECOVERY_WATER_DT;
				recoveryInfo.DT_min = RECOVERY_WATER_DT_MIN;
				recoveryInfo.DT_max = RECOVERY_WATER_DT_MAX;
				recoveryInfo.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
				recoveryInfo.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
				recoveryInfo.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
			}
			//----------------------------------------

			AirToWater calculatedUnitData = new AirToWater(coolingInputInfo, null, null, recoveryInfo, nominalVolt, unitVolt, ke.CalculationRule);
			calculatedUnitData.IsVBlock = true;
			calculatedUnitData.SkipStatusOnErrors = SkipStatusOnErrors;

			calculatedUnitData.Run(ke);

			// forzatura discriminanti DCPX in caso di doppio-kit
			DCPXon = calculatedUnitData.IsDCPactive;
			//----------------------------------------

			// aggiorna messaggi globali con quelli calcolati localmente
			ke.Messages.AddRange(calculatedUnitData.Messages);

			// Standard Calculation
			if (CalculationMode == SelectionCalculationMode.Design)
			{
				// Design mode stops here: no part-load data and IPLV left untouched.
				return;
			}
			//----------------------------------------

			// chiavi di ricerca
			Tuple<string, string> searchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

			// standard calc
			if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), searchKeys.Item1, searchKeys.Item2, partLoad.OperatingMode.Cooling))
			{
				// part-load calc
				calculatedUnitData.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, searchKeys.Item1, searchKeys.Item2, COOLING_WATER_DT, 1);
			}

			if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
			{
				// With zero water DT on the first point, the flow calculated for full load is used
				// in its place.
				if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
				{
					ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
				}

				// calcolo efficienze
				part_load.Calculate(unitCode, unitConfig.GetKey("size"), searchKeys.Item1, searchKeys.Item2, ke.Results.Cooling.PartLoadData, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, 1, ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling, ke.CalculationRule);

				// A 100% point uses the full-load results, so its EER matches the cooling result.
				if (ke.Results.Cooling.PartLoadData[0].Load == 100)
				{
					ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
					ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
					ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
				}
			}

			// Calculated whenever not in Design mode, even when the cooling status failed, always
			// following the 50 Hz AHRI rule.
			ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), searchKeys.Item1, searchKeys.Item2, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), Generic.AHRI_RULE_FOR_50HZ);
		}

		#region _Inviluppo Polinomi dei Mapping

		/// <summary>
		/// Carica polinomi di interesse in base al compressore e alla modalità operativa richiesta
		/// </summary>
		private double[] loadPolyData(ePolyType unitType)
		{
			double temperature;
			Tuple<string, string> searchKeys;

			switch (unitType)
			{
				case ePolyType.CoolingCapacity:
				case ePolyType.CoolingAbsorbed:
					// Cooling
					temperature = ke.Results.Cooling.AirExchanger.DryTemperature;
					searchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
					break;

				case ePolyType.PartialRecoveryCapacity:
					// Air Recovery
					temperature = ke.Results.Cooling.AirExchanger.DryTemperature;
					searchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Air_Recovery, unitConfig.CommercialCode);
					break;

				case ePolyType.TotalRecoveryCapacity:
				case ePolyType.TotalRecoveryAbsorbed:
					// Water Recovery
					temperature = ke.Results.Recovery.WaterExchanger.OutletTemperature;
					searchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Water_Recovery, unitConfig.CommercialCode);
					break;

				default: // per prevenire warnings
					// An unknown type gives a NaN bind temperature and empty keys.
					temperature = double.NaN;
					searchKeys = Tuple.Create(string.Empty, string.Empty);
					break;
			}

			// caricamento
			return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), searchKeys.Item1, searchKeys.Item2, unitType, 0, temperature);
		}
		#endregion _Inviluppo Polinomi dei Mapping

		#region _Inviluppo Range Funzionamento

		/// <summary>
		/// Caricamento dati di plumbing da database
		/// </summary>
		private void loadPlumbingData()
		{
			standby_pumps = 0;
			// se non ci sono opzioni, skippa
			if (unitConfig.IsValue("plumbing", "00"))
			{
				return;
			}

			// The voltage fixed in GetUnitData is the one used for pump lookup.
			ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, null, unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);

			if (unitConfig.GetKey("plumbing").StartsWith("D") || unitConfig.GetKey("plumbing").StartsWith("B"))
			{
				standby_pumps = ke.Results.Cooling.Pumps.Count;
			}

			// - aggiunge alleimentazione pompe a participatingFla e LRA senza calcolare i fattori di contemporaneità per quanto riguarda l'unità
			foreach (pumpData pump in ke.Results.Cooling.Pumps)
			{
				// Pump current is added only to values that are already positive; zero stays zero,
				// with no diversity factor applied.
				if (ke.GeneralData.Electrics.FLA > 0)
				{
					ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
				}

				if (ke.GeneralData.Electrics.LRA > 0)
				{
					ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
				}
			}

			// Raised only when plumbing is present; marked not clearable so it remains in the
			// messages.
			if (!ke.Results.hasPumps())
			{
				ke.Messages.Add(new CalculationMessage()
				{
					message = eCalcMessages.PumpMissedMatch,
					Clearable = false
				});
			}
		}

		private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
		{
			return loadEnvelopes(unitConfig.GetKey("size"), Generic.BuildDbVersion(new[] { unitConfig.GetKey("application"), unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group") }), operationMode);
		}

		private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, eCalcWhere operationMode)
		{
			var envelopes = Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode);

			// in caso di doppio-kit accodo DCP
			if (unitConfig.IsValue("heat_recovery", "D"))
			{
				var dcp = envelopes.Find(env => env.Tag == "dcp");
				var std = envelopes.Find(env => env.Type == Envelope.EnvelopeType.Standard);
				// Requires both envelopes; the DCP one is merged into the standard one and then
				// removed so it isn't counted twice.
				if (std != null & dcp != null)
				{
					std.MergeWith(dcp);
					envelopes.Remove(dcp);
				}
			}

			return envelopes;
		}

		#endregion _Inviluppo Range Funzionamento
	}
}
