/*
 * Selects and rates one ducted, gas-reversible air-to-water heat pump family from a commercial
 * code. Init stores the unit code without its ".NA" suffix, picks Checking or Selection mode and
 * attaches a configuration engine; Setup then fixes the operating limits, unit flags and
 * thermostatic valve entries. GetUnitData parses the code and reloads catalogue data only when the
 * code differs from the cached one. It then runs calcWorkingModes, which feeds polynomials,
 * envelopes and pump data into an AirToWater calculation and a part-load pass. The working data
 * set ke, the engine, fanHeads, tValves and standby_pumps are shared by the toolbox, envelope,
 * documentation and notes members.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.partLoad;
using Aldenex.Configurator;
using zentaVio;
using static Aldenex.ChillerSelector.AirToWater;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using static zentaVio.Generic;
using PageDocument.Charting;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using OperatingMode = Aldenex.ChillerSelector.partLoad.OperatingMode;

namespace Selection.air_to_water
{
	/// <summary>
	/// Every member reads unitConfig, and most read selType, both of which Init sets, so Init must
	/// run before any other call on an instance.
	/// </summary>
	class NLC_1707_60HZ_HP : _Base
	{
		#region "Properties"

		string oldComCode = string.Empty;     // Comparto il codice commerciale per non ricaricare ACI dal DB se non serve
		/// <summary>
		/// Set with nominalVolt from the power_supply key; unitVolt also picks the pump list in
		/// loadPlumbingData, and both go to the AirToWater constructor.
		/// </summary>
		private int unitVolt;                 // Tensione dell'unità utilizzata da alcuni componenti (e.g.: pompe)
		private int nominalVolt;
		/// <summary>
		/// Checking narrows the toolbox limits to the loaded envelopes and fan heads; Selection
		/// keeps the fixed limits from Setup.
		/// </summary>
		private eSelectionType selType;
		/// <summary>
		/// Added to the running pump count in TechnicalDocument; reset to 0 at the start of every
		/// plumbing load.
		/// </summary>
		private int standby_pumps;
		/// <summary>
		/// Looked up by the application option code in loadEnvelopes; GetNotes reads the first
		/// entry for its low-temperature alert.
		/// </summary>
		ThermostaticValveCollection tValves = new ThermostaticValveCollection();
		/// <summary>
		/// Indexed by the envelope index from EnvelopeIndexByEsp to give the maximum air head in
		/// Checking mode; reloaded in GetUnitData and UpdateOptions.
		/// </summary>
		private double[] fanHeads;

		#endregion

		#region "Constructors"

		/// <summary>
		/// Default constructor
		/// </summary>
		public NLC_1707_60HZ_HP() {
		}

		#endregion

		#region "Methods"
		/// <summary>
		/// BindToMatches is true only in Checking mode. isEngineLinked is false because this
		/// instance owns the engine, so later calls write the commercial code into it themselves.
		/// </summary>
		public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
		{
			unitCode = unit_code.Replace(".NA", string.Empty);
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
		/// Maps the engine's BindToMatches back to the selection type. Because the engine is
		/// supplied from outside, later members never overwrite its CommercialCode.
		/// </summary>
		public override void Init(ConfigEngine engine)
		{
			unitCode = engine.UnitCode.Replace(".NA", string.Empty);
			selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selection;
			unitConfig = engine;
			isEngineLinked = true;
			Setup();
		}

		private void Setup()
		{
			#region "Dati di default"

			// A fresh part-load calculator per setup; calcWorkingModes uses it for the AHRI
			// part-load rows.
			part_load = new Aldenex.ChillerSelector.partLoad();

			#region "Chiller - Operating limits"

			// These defaults seed the toolbox ranges and the reference conditions in GetUnitData;
			// for example the cooling reference inlet is 6.67 + 5.56 = 12.23 °C.
			COOLING_AIR_MIN = -10d; // °C, OK
			COOLING_AIR_MAX = 44d; // °C, OK
			COOLING_AIR = 35d; // °C, OK
			COOLING_WATER_OUT_MIN = 4d; // °C, OK
			COOLING_WATER_OUT_MAX = 18d; // °C, OK
			COOLING_WATER_OUT = 6.67; // °C, OK
			COOLING_WATER_DT_MIN = 3d; // K, OK
			COOLING_WATER_DT_MAX = 10d; // K, OK
			COOLING_WATER_DT = 5.56; // K, OK

			HEATING_AIR_MIN = -15d; // °C, OK
			HEATING_AIR_MAX = 42d; // °C, OK
			HEATING_AIR = 7d; // °C, OK
			HEATING_WATER_OUT_MIN = 25d; // °C, OK
			HEATING_WATER_OUT_MAX = 55d; // °C
			HEATING_WATER_DT_MIN = 3d; // K
			HEATING_WATER_DT_MAX = 10d; // K
			HEATING_WATER_DT = 5d; // K

			RECOVERY_WATER_OUT_MIN = 35d; // °C
			RECOVERY_WATER_OUT_MAX = 55d; // °C
			RECOVERY_WATER_OUT = 45d; // °C
			RECOVERY_WATER_DT_MIN = 3d;
			RECOVERY_WATER_DT_MAX = 15d;
			RECOVERY_WATER_DT = 5d;

			#endregion

			#region "Unità - specifiche (Informative)"

			// Defines the unit characteristics as a whole
			UnitInfo.Family = Families.AirCondensed; // APP-191
			// These flags describe the unit as ducted with available static pressure, which is why
			// fan heads and the requested available pressure are handled below.
			UnitInfo.Type = Types.CoolingAndHeating;
			UnitInfo.IsGasReversible = true;
			UnitInfo.DisableEN14511 = true;
			UnitInfo.IsDucted = true;
			UnitInfo.HasAirStaticPressure = true;
			#endregion

			// Two valves with codes "°" and "X" and the same arguments; loadEnvelopes picks one by
			// the application key, and the "°" entry is also the one GetNotes reads as tValves[0].
			var NLC_09z17 = new ThermostaticValve("°", 4d, 1);
			tValves.Add(NLC_09z17);
			var NLC_9z33 = new ThermostaticValve("X", 4d, 1);
			tValves.Add(NLC_9z33);
			#endregion
		}

		/// <summary>
		/// Has two paths: on a cached code it reuses ke and resets options, keeping pumps; on a new
		/// code it reparses, reloads and rebuilds ke. It returns false on a parse error, a failed
		/// load or messages after the reset; otherwise it writes ke back and returns true unless ke
		/// holds errors.
		/// </summary>
		public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
		{
			#region "Load DATA only when using a different commercial code"

			// Same code as the last successful load, so catalogue data in ke is still valid and
			// only the options need resetting.
			if (oldComCode == unitDS.CommercialCode)
			{
				// Keeps an owned engine on the requested code even on the cached path, because
				// calcWorkingModes reads keys from it.
				if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
				if (CalculateToo)
				{
					// Ripristino tutte le opzioni ai valori di default (no options) e mantengo i soli valori inseriti dal'utente
					unitDS.ClearAndCopyDataButKeepingPumps(ref ke);

					// On this early return ke is not copied back to unitDS; only its messages are.
					if (ke.Messages.Count > 0)
					{
						// Se mi arriva solo un messaggio è sicuramente un errore, altrimenti mi arriverebbe prima dal parsing.
						unitDS.Messages = ke.Messages;
						return false;
					}
				}
			}
			else
			{
				// ke becomes the working data set for the rest of the call; unitDS is assigned
				// from it again at the end.
				ke = unitDS;
				// The cached code is cleared before parsing and set only once the data is loaded,
				// so a code that fails to parse or load here is parsed again on the next call.
				oldComCode = string.Empty;
				if (!isEngineLinked)
				{
					unitConfig.CommercialCode = ke.CommercialCode;
				}
				// The size key is read before the parse check, so on a parse error UnitSize may
				// already be set when false is returned.
				ke.UnitSize = unitConfig.GetKey("size");
				if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
				{
					return false;
					// Ad ogni errore restituire il valore False.
				}

				// Cancello tutti i valori presenti nella struttura ma non resetto la modalità di calcolo e la potenza asked
				ke.ClearData();

				#region "Valori di selezione ad hoc"

				// Example mapping: power_supply "6" gives 230 V, "8" gives 575 V, "9" gives 208 V,
				// and any other value, including an unknown one, gives 460 V for both fields.
				switch (unitConfig.GetKey("power_supply"))
				{
					// Valori letti dal catalogo.
					case "6":
					{
						unitVolt = 230;
						nominalVolt = 230;
						break;
					}
					case "8":
					{
						unitVolt = 575;
						nominalVolt = 575;
						break;
					}
					case "9":
					{
						unitVolt = 208;
						nominalVolt = 208;
                            break;
                        }
					default:
					{
						unitVolt = 460;
						nominalVolt = 460;
						break;
					}
				}

				#endregion
				#region "UnitDS - Identification Data (load new data from DB)"

				// The power_supply key fills three slots and plumbing fills two; the heat_recovery
				// slot gets an empty string when heat_recovery is "°" and the key itself
				// otherwise. A false result leaves oldComCode empty.
				if (!ke.LoadValues(unitConfig.GetKey("power_supply"), unitConfig.GetKey("power_supply"), unitConfig.GetKey("plumbing"),unitConfig.IsValue("heat_recovery", "°") ? "" : unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("heat_recovery"),
						string.Empty, unitConfig.GetKey("power_supply"), string.Empty, unitConfig.GetKey("plumbing"), string.Empty))

				{
					return false;
				}
				// Set only after a successful load, so the next call with this code takes the
				// cached path.
				oldComCode = unitDS.CommercialCode;

				// Loads all the unit specific conditions, befor parameter calculation
				ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
				// Reference conditions are derived from the limits: cooling inlet = outlet + DT,
				// heating inlet = outlet − DT, and heating wet bulb = dry bulb − 1 (7 °C gives 6
				// °C).
				ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
				ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
				ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
				ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
				ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
				ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

				// Fan heads come from a generic diagram read with curve "1" and type "0". The
				// fixed 120 and 400 static pressures match the default and maximum used in
				// UpdateAirHeads.
				fanHeads = LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("power_supply"), "1", "0");
				ke.GeneralData.Cooling.AirExchanger.NominalStaticPressure = 120;
				ke.GeneralData.Cooling.AirExchanger.MaximumStaticPressure = 400;
				ke.GeneralData.Heating.AirExchanger.NominalStaticPressure = 120;
				ke.GeneralData.Heating.AirExchanger.MaximumStaticPressure = 400;

				// Gives "NLC.jpg" when the technical space is empty and "NLC_SP.jpg" otherwise.
				ke.GeneralData.Dimensions.DrawingName = string.Format("NLC{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

				#endregion
				#region "Plumbing"

				// Runs after the voltage switch because the pump list is chosen by unitVolt, and
				// after LoadValues because it adds pump currents to the loaded electrical values.
				loadPlumbingData();

				#endregion

				// Zeroing Weight_empty here also makes the later water-content correction skip
				// these coils, since it runs only when Weight_empty is above 0.
				if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
				{
					// Per le macchine di tipo R il dato è nullo per indicare all'utente che va richiesto
					ke.GeneralData.Weight_empty = 0;
					ke.GeneralData.Weight_working = 0;
				}
			}

			#endregion

			// Calcola anche a pacchetto precedentemente caricato
			if (CalculateToo)
			{
				// Runs on both the cached and the reload path, so every call with CalculateToo
				// recalculates performance.
				calcWorkingModes();
			}

			#region "Correzioni valori peso a contenuto acqua"

			// Weight_working is assigned, not incremented, so repeated calls do not accumulate.
			// Example: empty 1500 and water 80 give 1580; if heat_recovery is not "°", recovery
			// content 20 gives 1600, and recovery content 0 gives 0.
			if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0)
			{
				// Aggiorno il peso funzionante con il contenuto totale del circuito idraulico
				ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content;

				if (!unitConfig.IsValue("heat_recovery", "°"))
				{
					if (ke.GeneralData.RecoveryExchanger.Content == 0)
					{
						// ...se non c'è il recupero totale allora si rimane senza dati di spedizione...
						ke.GeneralData.Weight_working = 0;
					}
					else
					{
						// ...altrimenti lo si somma.
						ke.GeneralData.Weight_working += (int)ke.GeneralData.RecoveryExchanger.Content;
					}
				}
			}

			#endregion

			// Cleared after calcWorkingModes has copied these powers into the FanPower inputs, so
			// the returned data set carries zero air-exchanger power.
			ke.GeneralData.Cooling.AirExchanger.Power = 0;
			ke.GeneralData.Heating.AirExchanger.Power = 0;
			unitDS = ke;

			// Compilato correttamente
			return !ke.Messages.HasErrors();
		}

		/// <summary>
		/// Returns the model and version keys used to look up polynomials. It returns a pair of
		/// empty strings when no unit or engine is set, or when an owned engine fails to parse the
		/// code.
		/// </summary>
		public override Tuple<string, string> PolynomialSearchKeys(OperatingMode mode, string commercialCode)
		{
			if (unitCode == null || unitConfig == null)
			{
				// Se non ho questo dato non devo fare calcoli di sorta perché sicuramente il catalogo ACI non era caricato.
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

			string model = unitConfig.GetKey("model");
			string version = unitConfig.GetKey("version");

			return Tuple.Create(model, version);
		}

		/// <summary>
		/// Aggiorna il valore del parametro ad una modifica di opzione (solo opzioni modificanti).
		/// </summary>
		/// <param name="commercial_code">Codice commerciale dell'unità.</param>
		/// <param name="ctrls">Direttiva.</param>
		public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
		{
			// ctrls must hold at least four items: [0] air head, [1] cooling air temperature, [2]
			// cooling water outlet, [3] heating water outlet.
			if (!isEngineLinked)
			{
				unitConfig.CommercialCode = commercial_code;
			}
			fanHeads = LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("power_supply"), "1", "0");
			// Runs first, so the envelope lookup for the air head uses the values of ctrls[1] and
			// ctrls[2] before they are range-checked below.
			UpdateAirHeads(ctrls[0], ctrls[1], ctrls[2]);
			UpdateCoolTBS(ctrls[1]);
			UpdateCoolTWout(ctrls[2]);
			UpdateHeatTWout(ctrls[3]);
		}

		public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
		
		{
			// With an owned engine the code is set just above, so the check below passes and local
			// envelopes are returned. A linked engine on a different code falls back to the base
			// implementation.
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
		/// Restituisce tutte le unità disponibli in catalogo compatibili con le condizioni richieste.
		/// </summary>
		/// <returns>Restituisce una lista di coppie contenenti il codice e la descrizione delle unità trovate.</returns>
		public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
		{
			// Filters catalogue units in stages: heat-pump type, version keys, capacity range,
			// option compatibility, then cooling and heating envelopes. Any empty stage returns an
			// empty list.
			var unitsFound = new List<Tuple<string, string>>();

			#region "Tipologia macchina non ammissibile"

			if (!searchedKeys.Contains("air_heatpump"))
			{
				// Not an air-source heat pump
				return unitsFound;
			}
			#endregion
			#region "Verifica presenza diagramma"

			// "version-highefficiency" maps to "A" and "version-lownoise-highefficiency" to "E";
			// with neither key there is nothing to search.
			List<string> matchingVersion = new List<string>();
			if (searchedKeys.Contains("version-highefficiency"))
			{
				matchingVersion.Add("A");
			}

			if (searchedKeys.Contains("version-lownoise-highefficiency"))
			{
				matchingVersion.Add("E");
			}

			
			if(matchingVersion.Count == 0)
			{
				// Non ho dati di selezione per questa tipologia di versione.
				return unitsFound;
			}

			#endregion

			for (int i = 0; i < matchingVersion.Count; i++)
			{
				// Replaced in place with the database form before the range search.
				matchingVersion[i] = BuildDbVersion(matchingVersion[i]);
			}

			// A range of (0, 0) is passed for a mode with no asked capacity.
			var RequestedPowerRange_cooling = new Tuple<int, int>(0, 0);
			var RequestedPowerRange_heating = new Tuple<int, int>(0, 0);

			if (referenceDS.Results.Cooling.Capacity_Asked > 0)
			{
				// Bounds are the asked capacity times (1 − tolerance/100) and (1 + tolerance/100).
				RequestedPowerRange_cooling = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)),
																 referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)));
			}

			if (referenceDS.Results.Heating.Capacity_Asked > 0)
			{
				RequestedPowerRange_heating = new Tuple<int, int>(referenceDS.Results.Heating.Capacity_Asked * (1 - (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)),
                                                                  referenceDS.Results.Heating.Capacity_Asked * (1 + (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)));
			}

			var units = FindUnitRange(unitCode, matchingVersion.ToArray(), RequestedPowerRange_cooling, RequestedPowerRange_heating);

			#region "Nessuna unità ottenuta da ricerca di portata"

			if (units == null || units.Rows.Count == 0)
			{
				// Non c'è nessuna unità e non posso proseguire.
				return unitsFound;
			}
			#endregion
			
			// One option array from the current engine is reused and overwritten for every
			// candidate: size at slot 0, then version, fan group and application at their key
			// indexes.
			var optionCodes = unitConfig.GetChosenOptions();
			bool breakIteration = false;

			// Trovate determinate unità cercare quelle compatibili con le condizioni di lavoro.
			foreach (DataRow row in units.Rows)
			{
				optionCodes[0] = row["Size"].ToString();
				optionCodes[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();
				//ricerca in fan_group
				var fanOptions = unitConfig.GetKeyOptionList("fan_group");
				// For each fan-group option, application options are tried until one passes every
				// check, so each catalogue row adds at most one result per fan group.
				foreach (var option in fanOptions)
				{
					breakIteration = false;
					optionCodes[unitConfig.GetKeyIndex("fan_group")] = option;
					var applicationOptions = unitConfig.GetKeyOptionList("application");
					foreach (var app in applicationOptions)
					{
						if (!breakIteration)
						{
							optionCodes[unitConfig.GetKeyIndex("application")] = app;

							#region "Controlli di compatibilità"
							// Combinations the engine rejects are skipped before any envelope is
							// loaded.
							if (!unitConfig.CheckConfiguration(optionCodes))
							{
								// Unità non compatibili con la configurazione impostata.
								continue;
							}
							#endregion
							#region "Le unità trovate non rispettano le condizioni ambientali."

							// The power_supply code goes into the unitVersion parameter of
							// loadEnvelopes, matching what the one-argument overload does.
							var envelopes_cooling = loadEnvelopes(optionCodes[unitConfig.GetKeyIndex("size")], optionCodes[unitConfig.GetKeyIndex("power_supply")], optionCodes[unitConfig.GetKeyIndex("application")], eCalcWhere.Cooling);
							var envelopes_hp = loadEnvelopes(optionCodes[unitConfig.GetKeyIndex("size")], optionCodes[unitConfig.GetKeyIndex("power_supply")], optionCodes[unitConfig.GetKeyIndex("application")], eCalcWhere.Heating);

							// Cooling envelopes have water outlet on the X axis and heating
							// envelopes have it on the Y axis, as in EnvelopeIndexByEsp and
							// UpdateHeatTWout.
							if (!envelopes_cooling.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
							{
								// Non compatibile con la temperatura di mandata.
								continue;
							}

							if (!envelopes_hp.IsInRangeOfYaxis((float)referenceDS.Results.Heating.WaterExchanger.OutletTemperature))
							{
								// Non compatibile con la temperatura di mandata in riscaldamento.
								continue;
							}

							#endregion

							// Unità trovata
							unitsFound.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + String.Join("", optionCodes)));
							breakIteration = true;
							break;
						}
					}
				}
			}

			return unitsFound;
		}

		public override bool hasFanSpeedControl()
		{
			return true;
		}

		public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
		{
			// Returns null until GetUnitData has filled ke. The pump count includes standby pumps,
			// and plumbing "00" passes null for the plumbing entry.
			if (ke == null || unitConfig == null)
			{
				// Nulla da scrivere in documentazione tecnica.
				return null;
			}

			return GetTechnicalDocument(language, unitConfig, "model", false, false, false, ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature, ke.Results.Heating.Capacity, ke.Results.Heating.AirExchanger.DryTemperature, ke.Results.Heating.AirExchanger.WetTemperature, ke.Results.Heating.WaterExchanger.InletTemperature, ke.Results.Heating.WaterExchanger.OutletTemperature, ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(), unitConfig.IsValue("plumbing", "00") ? null : "plumbing", ke.Results.Cooling.Pumps.Count + standby_pumps, ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity, mSystem_converter);
		}

		public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
		{
			var outputElements = new List<PageDocument.Document.baseElement>();

			if (ke == null)
			{
				return outputElements;
			}

			if (warningOnly)
			{
				// Warning mode adds only the low-temperature alert: cooling is requested and its
				// outlet is below the first slicer of the first valve.
				if (ke.Results.Cooling.ToDo && ke.Results.Cooling.WaterExchanger.OutletTemperature < (tValves[0].Slicers[0]))
				{
					outputElements.Add(new PageDocument.Document.FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_LowTemperatureHeatPump", language)));
				}
			}
			else
			{
				#region "Part-Load data"
				// Index 0 of this diagram is the IPLV used by GetEfficiencyRatio; indexes 1 to 4
				// are the EER values for the 100, 75, 50 and 25 % rows. The table is built only
				// when all four are nonzero.
				var effData = GetEfficiencyData("0", "0");

				if (effData[1] != 0 && effData[2] != 0 && effData[3] != 0 && effData[4] != 0)
				{
					// fd converts every figure to the selected measurement system and
					// localisation; Convert(1, …) is called only to get the unit symbol for a
					// header.
					FloatingDot fd = new FloatingDot();
					fd.SetConversions(mSystem_converter);
					fd.SetLocalization(language);
					fd.ParseCertifications(ke.Certifications);

					PageDocument.Document.Table tbl = new PageDocument.Document.Table(GetLocalizedString(ResourceManagers.Selection, "PartLoad_Title", language));
					tbl.Margin = new Padding(0, 0, 0, 25);
					tbl.BorderedRows = true;
					tbl.ShowHeaderText = true;
					tbl.Columns.Add(new PageDocument.Document.TableTextColumn("step", 25, StringAlignment.Center));
					tbl.Columns.Add(new PageDocument.Document.TableTextColumn("air", 25, StringAlignment.Center));
					tbl.Columns.Add(new PageDocument.Document.TableTextColumn("weight", 25, StringAlignment.Center));
					tbl.Columns.Add(new PageDocument.Document.TableTextColumn("eer", 25, StringAlignment.Center));
					tbl.Columns[0].HeaderText = GetLocalizedString(ResourceManagers.Selection, "PartLoad_LoadSteps", language);
					tbl.Columns[0].HeaderUnit = GetLocalizedString(ResourceManagers.Selection, "MSU_Percentage", language);
					fd.Convert(1, FloatingDot.Units.AirTemperature);
					tbl.Columns[1].HeaderText = GetLocalizedString(ResourceManagers.Selection, "tempAir", language);
					tbl.Columns[1].HeaderUnit = fd.Symbol;
					tbl.Columns[2].HeaderText = GetLocalizedString(ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
					tbl.Columns[2].HeaderUnit = GetLocalizedString(ResourceManagers.Selection, "MSU_Percentage", language);
					fd.Convert(1, FloatingDot.Units.CoolingCOP_chiller);
					tbl.Columns[3].HeaderText = GetLocalizedString(ResourceManagers.Selection, "EER", language);
					tbl.Columns[3].HeaderUnit = fd.Symbol;

					// Each row writes fixed load step, air temperature and weight values, then the
					// matching EER from effData.
					var row = tbl.NewRow();
					row[0].Cell.Add("100");
					fd.Convert(35, FloatingDot.Units.AirTemperature);
					row[1].Cell.Add(fd.ToString());
					row[2].Cell.Add("1");
					fd.Convert(effData[1], FloatingDot.Units.CoolingCOP_chiller);
					row[3].Cell.Add(fd.ToString());
					tbl.Rows.Add(row);

					row = tbl.NewRow();
					row[0].Cell.Add("75");
					fd.Convert(26.65, FloatingDot.Units.AirTemperature);
					row[1].Cell.Add(fd.ToString());
					row[2].Cell.Add("42");
					fd.Convert(effData[2], FloatingDot.Units.CoolingCOP_chiller);
					row[3].Cell.Add(fd.ToString());
					tbl.Rows.Add(row);

					row = tbl.NewRow();
					row[0].Cell.Add("50");
					fd.Convert(18.35, FloatingDot.Units.AirTemperature);
					row[1].Cell.Add(fd.ToString());
					row[2].Cell.Add("45");
					fd.Convert(effData[3], FloatingDot.Units.CoolingCOP_chiller);
					row[3].Cell.Add(fd.ToString());
					tbl.Rows.Add(row);

					row = tbl.NewRow();
					row[0].Cell.Add("25");
					fd.Convert(12.8, FloatingDot.Units.AirTemperature);
					row[1].Cell.Add(fd.ToString());
					row[2].Cell.Add("12");
					fd.Convert(effData[4], FloatingDot.Units.CoolingCOP_chiller);
					row[3].Cell.Add(fd.ToString());
					tbl.Rows.Add(row);

					outputElements.Add(tbl);
				}
				#endregion
			}

			return outputElements;
		}

		#endregion

		#region "ToolBox updating"

		private void UpdateCoolTBS(control_item tbox)
		{
			var minBoxTBSCooling = COOLING_AIR_MIN;
			var maxBoxTBSCooling = COOLING_AIR_MAX;
			var defBoxTBSCooling = COOLING_AIR;

			// Rounded to 5 decimals so float noise from the control does not push a boundary value
			// out of range.
			double temperature = Math.Round(tbox.value, 5);

			// In Checking mode the limits become the lowest and highest air temperature (Y axis)
			// over all cooling envelopes.
			if (selType == eSelectionType.Checking)
			{
				var envelope = loadEnvelopes(eCalcWhere.Cooling);

				minBoxTBSCooling = envelope.Min(env => env.MinY());
				maxBoxTBSCooling = envelope.Max(env => env.MaxY());
			}

			// Out-of-range values are reset to the default, not clamped: with a 44 °C maximum, an
			// entry of 50 becomes 35.
			if (temperature < minBoxTBSCooling || temperature > maxBoxTBSCooling)
			{
				tbox.value = defBoxTBSCooling;
			}

			tbox.minimum_value = minBoxTBSCooling;
			tbox.maximum_value = maxBoxTBSCooling;
		}

		private void UpdateCoolTWout(control_item tbox)
		{
			// --------------------------
			// Min/Max/Def temperature of water out BOX in COOLING mode
			var minBoxTWCooling = COOLING_WATER_OUT_MIN;
			var maxBoxTWCooling = COOLING_WATER_OUT_MAX;
			var defBoxTWCooling = COOLING_WATER_OUT;
			// --------------------------
			// Get the current value from BOX control
			double temperature = Math.Round(tbox.value, 5);
			// --------------------------
			// Assegnamento del valore minimo raggiungibile quando R = selezionatrice
			if (unitConfig.IsValue("application", "°") && selType == eSelectionType.Checking)
			{
				minBoxTWCooling = 4;
			}
			// --------------------------
			// Remove incorrect values
			if (temperature < minBoxTWCooling | temperature > maxBoxTWCooling)
			{
				tbox.value = defBoxTWCooling;
			}
			tbox.minimum_value = minBoxTWCooling;
			tbox.maximum_value = maxBoxTWCooling;
			// --------------------------
		}

		private void UpdateHeatTWout(control_item tbox)
		{
			// --------------------------
			// Min/Max/Def temperature of water BOX in HEATING mode
			var minBoxTWHeating = HEATING_WATER_OUT_MIN;
			var maxBoxTWHeating = HEATING_WATER_OUT_MAX;
			var defBoxTWHeating = HEATING_WATER_OUT;
			// --------------------------
			// Get the current value from BOX control
			double temperature = Math.Round(tbox.value, 5);

			// In Checking mode the heating water limits span the Y range of all heating envelopes.
			if (selType == eSelectionType.Checking)
			{
				var envelope = loadEnvelopes(eCalcWhere.Heating);

				minBoxTWHeating = envelope.Min(env => env.MinY());
				maxBoxTWHeating = envelope.Max(env => env.MaxY());
			}
			// --------------------------
			// Remove incorrect values
			if (temperature < minBoxTWHeating | temperature > maxBoxTWHeating)
			{
				// As with the other boxes, an out-of-range value goes back to the default instead
				// of to the nearest limit.
				tbox.value = defBoxTWHeating;
			}
			tbox.minimum_value = minBoxTWHeating;
			tbox.maximum_value = maxBoxTWHeating;
			// --------------------------
		}

		/// <summary>
		/// tbox is the air head; abox and wbox give the cooling air and water temperatures used
		/// only in Checking mode to choose the fan head limit.
		/// </summary>
		private void UpdateAirHeads(control_item tbox, control_item abox, control_item wbox)
		{
			// --------------------------
			// Min/Max/Def values of AIR HEADS
			double minAirHead = 0;
			double maxAirHead = 400;
			double defAirHead = 120;
			// --------------------------
			if (selType == eSelectionType.Checking)
			{
				// The fan head at the index of the cooling envelope containing (water, air) sets
				// the maximum; index 0 is used when none contains it.
				maxAirHead = fanHeads[EnvelopeIndexByEsp(abox.value, wbox.value, eCalcWhere.Cooling)];
			}
			// --------------------------
			// Remove incorrect values
			if (tbox.value < minAirHead | tbox.value > maxAirHead | !tbox.minimum_value.HasValue | !tbox.maximum_value.HasValue)
			{
				tbox.value = defAirHead;
			}
			// --------------------------
			tbox.minimum_value = minAirHead;
			tbox.maximum_value = maxAirHead;
			// --------------------------
		}
		#endregion

		#region "Private methods"

		/// <summary>
		/// Builds cooling, heating and optional recovery inputs from ke, the limits and the
		/// catalogue polynomials and envelopes. It runs AirToWater on ke, then stores the IPLV and,
		/// outside Eurovent mode, part-load results.
		/// </summary>
		private void calcWorkingModes()
		{

            
			// Variabili "Strong typed" a seconda della modalità di targatura ARI
			// richiesta dal cliente
			var temp_unit_cooling = new UnitInfo();
			var temp_unit_heating = new UnitInfo();
            var temp_unit_recovery = new UnitInfo();

            // Dati per l'unità (genericità macchina)
            temp_unit_cooling.Capacity = ke.GeneralData.Cooling.Capacity;
			temp_unit_cooling.Power = ke.GeneralData.Cooling.Power;
			temp_unit_cooling.Current = ke.GeneralData.Cooling.Current;
			temp_unit_cooling.AirFlow = ke.GeneralData.Cooling.AirExchanger.AirFlow;
			temp_unit_cooling.Air_temperature = COOLING_AIR;
            temp_unit_cooling.FanPower = ke.GeneralData.Cooling.AirExchanger.Power;
            temp_unit_cooling.WaterOut_temperature = COOLING_WATER_OUT;
			temp_unit_cooling.DT = COOLING_WATER_DT;
			temp_unit_cooling.DT_min = COOLING_WATER_DT_MIN;
			temp_unit_cooling.DT_max = COOLING_WATER_DT_MAX;
			temp_unit_cooling.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
			temp_unit_cooling.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
			temp_unit_cooling.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
		
			temp_unit_cooling.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
			temp_unit_cooling.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            temp_unit_cooling.envelopes = loadEnvelopes(eCalcWhere.Cooling);
            temp_unit_cooling.coeff_dcpx = loadPolyData(ePolyType.CoolingDcpxFanAbsorbed);
            temp_unit_cooling.coeff_psu = loadPolyData(ePolyType.CoolingPsuFanAbsorbed);
            temp_unit_cooling.coeff_airflow = null;

			temp_unit_heating.Capacity = ke.GeneralData.Heating.Capacity;
			temp_unit_heating.Power = ke.GeneralData.Heating.Power;
			temp_unit_heating.Current = ke.GeneralData.Heating.Current;
			// Heating reuses the cooling air flow and cooling fan power.
			temp_unit_heating.AirFlow = ke.GeneralData.Cooling.AirExchanger.AirFlow;
			temp_unit_heating.Air_temperature = HEATING_AIR;
            temp_unit_heating.FanPower = ke.GeneralData.Cooling.AirExchanger.Power;
            temp_unit_heating.WaterOut_temperature = HEATING_WATER_OUT;
			temp_unit_heating.DT = HEATING_WATER_DT;
			temp_unit_heating.DT_min = HEATING_WATER_DT_MIN;
			temp_unit_heating.DT_max = HEATING_WATER_DT_MAX;
			temp_unit_heating.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
			temp_unit_heating.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
			temp_unit_heating.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
			temp_unit_heating.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
			temp_unit_heating.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);
            temp_unit_heating.envelopes = loadEnvelopes(eCalcWhere.Heating);
            temp_unit_heating.coeff_dcpx = loadPolyData(ePolyType.HeatingDcpxFanAbsorbed);
            temp_unit_heating.coeff_psu = loadPolyData(ePolyType.HeatingPsuFanAbsorbed);
            temp_unit_heating.coeff_airflow = null;

			// Recovery inputs are filled only when recovery is requested; otherwise an empty
			// UnitInfo is passed.
			if (ke.Results.Recovery.ToDo) {
                temp_unit_recovery.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
    			temp_unit_recovery.Capacity = ke.GeneralData.Recovery.Capacity;
				temp_unit_recovery.Power = ke.GeneralData.Recovery.Power;
				temp_unit_recovery.WaterOut_temperature = RECOVERY_WATER_OUT; 
				temp_unit_recovery.DT = RECOVERY_WATER_DT;
				temp_unit_recovery.DT_min = RECOVERY_WATER_DT_MIN;
				temp_unit_recovery.DT_max = RECOVERY_WATER_DT_MAX;
				temp_unit_recovery.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
				temp_unit_recovery.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
				temp_unit_recovery.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;

				// Recovery stays on only at a cooling air dry temperature of 20 °C or more; at 18
				// °C it is switched off.
				ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
            }

			// Imposta il giusto valore di Esp disponibile.
			if (ke.Results.FanRequestedAvailablePressure < 0) {
				var tmpBox = new control_item();
				var boxTAMPcool = new control_item() { value = ke.Results.Cooling.AirExchanger.DryTemperature };
				var boxTWOUTcool = new control_item() { value = ke.Results.Cooling.WaterExchanger.OutletTemperature };

				if (!ke.Results.Cooling.ToDo) {
					boxTAMPcool.value = COOLING_AIR;
					boxTWOUTcool.value = COOLING_WATER_OUT;
				}

				UpdateAirHeads(tmpBox, boxTAMPcool, boxTWOUTcool);

				ke.Results.FanRequestedAvailablePressure = tmpBox.value;
			}

			// Lancio selezione e calcolo prestazioni
			AirToWater unit = new AirToWater(temp_unit_cooling,null, temp_unit_heating, temp_unit_recovery, 0, ke.Results.FanRequestedAvailablePressure, nominalVolt, unitVolt, ke.CalculationRule);

			unit.DuctedFan = true;
            unit.SkipStatusOnErrors = SkipStatusOnErrors;
            unit.Run(ke);

            DCPXon = unit.IsDCPactive;
            ke.Messages.AddRange(unit.Messages);

            // Read from index 0 of the efficiency diagram, the same source as the part-load notes
            // table.
            ke.GeneralData.Cooling.IPLV = GetEfficiencyRatio();

            // Calcolo prestazioni ai carichi parziali
            if (CalculationMode != SelectionCalculationMode.Eurovent)
            {
                var ccx_model = PolynomialSearchKeys(OperatingMode.Cooling, unitConfig.CommercialCode);
                var ccx_versio = PolynomialSearchKeys(OperatingMode.Heating, unitConfig.CommercialCode);

                if (ke.Results.Cooling.PartLoadData.Count > 0)
                {
                    // The first part-load entry is set to full-load capacity and power before the
                    // part-load routine fills the rest.
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.GeneralData.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.GeneralData.Cooling.Power;
                    part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), ccx_model.Item1, ccx_model.Item2, ke.Results.Cooling.PartLoadData, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), OperatingMode.Cooling);
                }

                if (ke.Results.Heating.PartLoadData.Count > 0)
                {
                    ke.Results.Heating.PartLoadData[0].Capacity = ke.GeneralData.Heating.Capacity;
                    ke.Results.Heating.PartLoadData[0].Power = ke.GeneralData.Heating.Power;
                    part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), ccx_versio.Item1, ccx_versio.Item2, ke.Results.Heating.PartLoadData, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Heating.Pumps.DeepCopy(), OperatingMode.Heating);
                }
            }
        }

		/// <summary>
		/// Picks the air dry temperature passed with the polynomial lookup: cooling for cooling and
		/// recovery types, heating for heating types, and NaN for any other type.
		/// </summary>
		private double[] loadPolyData(ePolyType unitType)
		{
			// --------------------------
			Tuple<string, string> searchKeys = PolynomialSearchKeys(OperatingMode.Cooling, unitConfig.CommercialCode);

			double EEVreference;

			switch (unitType)
			{
				case ePolyType.CoolingCapacity:
				case ePolyType.CoolingAbsorbed:
                case ePolyType.CoolingDcpxFanAbsorbed:
                case ePolyType.CoolingPsuFanAbsorbed:
                    EEVreference = ke.Results.Cooling.AirExchanger.DryTemperature;
					break;
				case ePolyType.HeatingCapacity:
				case ePolyType.HeatingAbsorbed:
                case ePolyType.HeatingDcpxFanAbsorbed:
                case ePolyType.HeatingPsuFanAbsorbed:
					EEVreference = ke.Results.Heating.AirExchanger.DryTemperature;
					break;
				case ePolyType.PartialRecoveryCapacity:
				case ePolyType.TotalRecoveryCapacity:
				case ePolyType.TotalRecoveryAbsorbed:
					EEVreference = ke.Results.Cooling.AirExchanger.DryTemperature;
					break;
				default:
					EEVreference = Double.NaN;
					break;
			}

			return LoadPolynomial(unitCode, unitConfig.GetKey("size"), searchKeys.Item1, searchKeys.Item2, unitType, 0,EEVreference,0);
		}

		private void loadPlumbingData()
		{
			// Reset first so a plumbing change to "00" leaves no standby count from an earlier
			// load.
			standby_pumps = 0;
			if (unitConfig.IsValue("plumbing", "00"))
			{
				// Nessuna pompa necessaria.
				return;
			}

			ke.Results.Cooling.Pumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"),null, unitConfig.GetKey("plumbing"), unitVolt);
			ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();

			// Standby se ce ne sono 4 o 6, ovvero se è vero QUIC o ci sono pompe di rilancio
			standby_pumps = unitConfig.GetKey("plumbing").IndexOfAny(new[] { '2', '4' }) != -1 ? ke.Results.Cooling.Pumps.Count : 0;

			// Aggiorna dati elettrici
			foreach (var pump in ke.Results.Cooling.Pumps)
			{
				// Each pump's maximum current is added only to electrical values already above 0.
				// Example: FLA 50 with two 3.2 A pumps gives 56.4, while an FLA of 0 stays 0.
				if (ke.GeneralData.Electrics.FLA > 0)
				{
					ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
				}

				if (ke.GeneralData.Electrics.LRA > 0)
				{
					ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
				}

				if (ke.GeneralData.Electrics.MCA > 0)
				{
					ke.GeneralData.Electrics.MCA += pump.MaximumInputCurrent;
				}

				if (ke.GeneralData.Electrics.MOP > 0)
				{
					ke.GeneralData.Electrics.MOP += pump.MaximumInputCurrent;
				}
			}

			if (!ke.Results.hasPumps())
			{
				// Marked not clearable, so this message survives option resets and makes
				// GetUnitData return false through HasErrors.
				ke.Messages.Add(new CalculationMessage { message = eCalcMessages.PumpMissedMatch, Clearable = false });
			}
		}

		private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
		{
			// Uses the engine's current size, power_supply and application keys.
			return loadEnvelopes(unitConfig.GetKey("size"), unitConfig.GetKey("power_supply"), unitConfig.GetKey("application"), operationMode);
		}

		private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, string unitapplication, eCalcWhere operationMode)
		{
			var outputEnvelopes = new List<Envelope>();
			var tValve = tValves.Find(unitapplication);

			// Heating envelopes are returned as loaded. Cooling envelopes are drawn unfilled, with
			// a solid border only when tagged "std", and are split by the application's valve once
			// ke exists.
			if (operationMode == eCalcWhere.Heating)
			{
				outputEnvelopes.AddRange(LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode));
			}
			else
			{
				foreach (var item in LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode))
				{
					item.Fill = false;
					item.BorderDashStyle = item.Tag == "std" ? DashStyleType.Solid : DashStyleType.Dash;

					if (ke == null)
					{
						outputEnvelopes.Add(item);
					}
					else
					{
						// Before ke is loaded the cooling envelope is added unchanged, since the
						// split needs the current cooling outlet temperature.
						outputEnvelopes.AddRange(SetLowTemperatureEnvelopes(item, tValve, Color.Black, "lowTemp", ke.Results.Cooling.WaterExchanger.OutletTemperature), operationMode);
					}
				}
			}

			return outputEnvelopes;
		}

		/// <summary>
		/// Tests the point (water, air) against each envelope; the last one containing it wins, and
		/// 0 is returned if none does.
		/// </summary>
		private int EnvelopeIndexByEsp(double air_temperature, double water_temperature, eCalcWhere operationMode)
		{
			// --------------------------
			int iInd = 0;
			List<Envelope> Envelopes = loadEnvelopes(operationMode);
			// --------------------------
			for (int i = 0; i < Envelopes.Count; i++)
			{
				if (Envelopes[i].Contains(new PointF((float)water_temperature, (float)air_temperature)))
				{
					iInd = i;
				}
			}
			// --------------------------
			return iInd;
		}

		private double GetEfficiencyRatio()
		{
			double[] data = GetEfficiencyData("0", "0");
			return data[0];
		}

		private double[] GetEfficiencyData(string curve_type, string sp_type)
		{
			// Called with an empty power supply, so it reads the size-level efficiency diagram.
			return LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, curve_type, sp_type);
		}
		#endregion
	}
}
