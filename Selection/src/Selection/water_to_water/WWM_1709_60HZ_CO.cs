/*
 * Sizes and calculates one water-to-water model for the selection software, using a bound
 * ConfigEngine and database lookups. One of the Init overloads runs first: it binds the
 * configuration engine and calls Setup, which sets default water temperatures and their limits.
 * GetUnitData then loads database values into the shared working set DS once per commercial code,
 * with oldComCode as the cache key, and calls calcWorkingModes. That method feeds polynomials from
 * loadPolyData and envelopes from loadEnvelopes into a WaterToWater calculation and then into the
 * part-load routines. TechnicalDocument, GetNotes and IsTooLong read DS and EERs, so they need a
 * completed GetUnitData. GetAvailableUnits searches database rows by capacity and keeps only the
 * sizes and versions the engine accepts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using zentaVio;
using PageDocument;
using Utilities;
using UnitsConversion;
using System.Drawing;

namespace Selection.water_to_water
{
    /// <summary>
    /// Derives from _Base. From it come DS, unitConfig, part_load, isEngineLinked and the
    /// COOLING_/HEATING_ temperature fields that Setup fills.
    /// </summary>
    internal class WWM_1709_60HZ_CO: _Base
    {
        /// <summary>
        /// Commercial code whose database values are now loaded in DS. An empty value forces the
        /// next GetUnitData call to reload.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Voltage taken from the "power_supply" key in GetUnitData. It is passed to the
        /// WaterToWater constructor together with nominalVolt, and each switch case gives both the
        /// same value.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        private Generic.eSelectionType selType;
        /// <summary>
        /// Result of LoadGenericDiagram. Index 0 becomes the IPLV when it is nonzero. Indices 1 to
        /// 4 are the EER values for the 100, 75, 50 and 25 percent rows in GetNotes.
        /// </summary>
        private double[] EERs;

        #region Setup

        /// <summary>
        /// unitCode has ".NA" removed, but the engine gets the full code. The engine binds to
        /// matches only in Checking mode. The engine is not linked here, so later calls set its
        /// CommercialCode themselves.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".NA", string.Empty);
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// The selection type comes from the engine's BindToMatches flag, mirroring the other
        /// overload. Because the engine is marked as linked, this class never overwrites its
        /// commercial code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            this.unitCode = engine.UnitCode.Replace(".NA", string.Empty);
            this.selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selection;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Sets the default outlet temperatures, temperature differences and their bounds for each
        /// exchanger in both modes, then sets the unit family flags.
        /// </summary>
        private void Setup()
        {
            // A new partLoad object is created on every Init, so part-load state from an earlier
            // unit does not carry over.
            part_load = new partLoad();

            COOLING_GEO_WATER_OUT_MIN = 25;
            COOLING_GEO_WATER_OUT_MAX = 55;
            COOLING_GEO_WATER_OUT = 34.61;
            COOLING_GEO_WATER_DT_MIN = 3;
            COOLING_GEO_WATER_DT_MAX = 20;
            COOLING_GEO_WATER_DT = 5.17;
            COOLING_USR_WATER_OUT_MIN = 4;
            COOLING_USR_WATER_OUT_MAX = 18;
            COOLING_USR_WATER_OUT = 6.67;
            COOLING_USR_WATER_DT_MIN = 3;
            COOLING_USR_WATER_DT_MAX = 15;
            COOLING_USR_WATER_DT = 5.56;

            // Heating source-side bounds reuse the cooling user-side bounds, for example outlet 4
            // to 18 and DT 3 to 15. Only the defaults are set separately.
            HEATING_GEO_WATER_OUT_MIN = COOLING_USR_WATER_OUT_MIN;
            HEATING_GEO_WATER_OUT_MAX = COOLING_USR_WATER_OUT_MAX;
            HEATING_GEO_WATER_OUT = 6.67;
            HEATING_GEO_WATER_DT_MIN = COOLING_USR_WATER_DT_MIN;
            HEATING_GEO_WATER_DT_MAX = COOLING_USR_WATER_DT_MAX;
            HEATING_GEO_WATER_DT = 5.56;
            // Heating user-side bounds reuse the cooling source-side bounds: outlet 25 to 55 and
            // DT 3 to 20.
            HEATING_USR_WATER_OUT_MIN = COOLING_GEO_WATER_OUT_MIN;
            HEATING_USR_WATER_OUT_MAX = COOLING_GEO_WATER_OUT_MAX;
            HEATING_USR_WATER_OUT = 48.89;
            HEATING_USR_WATER_DT_MIN = COOLING_GEO_WATER_DT_MIN;
            HEATING_USR_WATER_DT_MAX = COOLING_GEO_WATER_DT_MAX;
            HEATING_USR_WATER_DT = 8.33;

            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = false;
            UnitInfo.DisableEN14511 = true;
        }

        #endregion

        #region Overrides
        /// <summary>
        /// Has two paths. When the commercial code is unchanged, the values already in DS are
        /// reused. On the new-code path, DS is rebuilt from the database. Both paths can then
        /// recalculate and hand DS back through unitDS.
        /// </summary>
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            if (this.oldComCode == unitDS.CommercialCode)
            {
                // PolynomialSearchKeys and GetEnvelopes can point an unlinked engine at another
                // code, so the engine is reset to this code first.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                //il codice è stato lanciato, tutti gli accessori sono stati calcolati, non vi sono stati errori
                if (CalculateToo)
                {
                    // On the cached path, any message already in DS stops the call before
                    // recalculation. The final return, by contrast, tests only for errors.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);
                    if (DS.Messages.Count > 0)
                    {
                        unitDS.Messages = DS.Messages;
                        return (false);
                    }
                }
            }
            else
            {
                // The caller's set becomes the working set and the code is remembered only once
                // loaded. A parse or load error leaves oldComCode empty, so a retry with the same
                // code loads again.
                DS = unitDS;
                this.oldComCode = string.Empty;
                if (!this.isEngineLinked)
                {
                    unitConfig.CommercialCode = DS.CommercialCode;
                }

                // UnitSize is read before the parse check, so it is set even when the call then
                // fails.
                DS.UnitSize = unitConfig.GetKey("size");

                // A parse error returns false before DS is cleared, and oldComCode stays empty.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return false;

                DS.ClearData();

                //reset external parameters
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "6": //230V single phase
                        unitVolt = 230;
                        nominalVolt = 230;
                        break;
                    case "8": //575V three phase
                        unitVolt = 575;
                        nominalVolt = 575;
                        break;
                    case "9": //208V three phase
                        unitVolt = 208;
                        nominalVolt = 208;
                        break;
                    // A missing or unrecognized "power_supply" key falls back to 460 V for both
                    // voltages.
                    default:
                        unitVolt = 460; //460V three phase
                        nominalVolt = 460;
                        break;
                }

                // The "power_supply" key is passed in two argument positions. The database version
                // is built from the "hydro_kit" and "power_connection" keys. On failure,
                // oldComCode stays empty, so the load is retried on the next call.
                if (!DS.LoadValues(unitConfig.GetKey("power_supply"),
                        string.Empty,
                        string.Empty,
                        string.Empty,
                        string.Empty,
                        string.Empty,
                        unitConfig.GetKey("power_supply"),
                        string.Empty,
                        Generic.BuildDbVersion(unitConfig.GetKey("hydro_kit"), 
                                               unitConfig.GetKey("power_connection")
                        ),
                        string.Empty,
                        false))
                {
                    return (false);
                }

                // Gives "WWM.jpg" when the technical space is empty and "WWM_SP.jpg" otherwise.
                DS.GeneralData.Dimensions.DrawingName = string.Format("WWM{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // Loaded once per commercial code, keyed by unitCode and the size key. GetNotes
                // uses the result later without reloading it.
                EERs = Generic.LoadGenericDiagram(unitCode,
                                    unitConfig.GetKey("size"),
                                    string.Empty, //only used in 1710 models
                                    "0", "0"
                                    );
                // Set only after every load step has succeeded, which is what makes the cached
                // path valid.
                this.oldComCode = unitDS.CommercialCode;
            }

            //Continue with the calcs
            if (CalculateToo)
            {
                // Runs on both paths, so each call with CalculateToo recalculates from the current
                // DS inputs.
                calcWorkingModes();
            }

            // A zero first entry leaves the existing IPLV untouched.
            if (EERs[0] != 0)
            {
                unitDS.GeneralData.Cooling.IPLV = EERs[0];
            }

            // Returns the working set to the caller. The result is true only when DS holds no
            // error messages.
            unitDS = DS;
            return (!DS.Messages.HasErrors());
        }

        /// <summary>
        /// Returns an empty pair when the class is not initialized or the code fails to parse.
        /// Otherwise it returns the fixed "°" and the "model" key. When the engine is unlinked,
        /// this call also changes the engine's commercial code.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if ((unitCode == null) || (unitConfig == null))
            {
                return Tuple.Create<string, string>(string.Empty, string.Empty);
            }
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return Tuple.Create<string, string>(string.Empty, string.Empty);
            }

            string v = "°";
            string otherModels = unitConfig.GetKey("model");
            return Tuple.Create<string, string>(v, otherModels);
        }

        /// <summary>
        /// Loads envelopes from the database only when the engine holds the requested code
        /// afterwards. A linked engine holding another code falls back to the base implementation.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            if (unitConfig.CommercialCode == commercialCode) return loadEnvelopes(mode);

            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Answers only searches that include both "water_chiller" and "version-standard"; any
        /// other search returns an empty list. Each capacity window is the asked capacity plus or
        /// minus its tolerance percent. A mode with no asked capacity keeps the (0,0) range.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sWWchiller referenceDS)
        {
            List<Tuple<string, string>> result = new List<Tuple<string, string>>();
            DataTable dtUnit;
            List<string> modelIndex = new List<string>();
            Tuple<int, int> coolingRange = new Tuple<int, int>(0, 0);
            Tuple<int, int> heatingRange = new Tuple<int, int>(0, 0);

            //it's not our gig if this has no problem with refrigerant searches
            if (!searchedKeys.Contains("water_chiller")) return result;

            //we are not able to filter on other characteristics
            if (!searchedKeys.Contains("version-standard")) return result;

            //GUI already check that something is requested
            //correction factors are already applied to requests

            //search for which models to search for capacity
            modelIndex.Add("1");
            // Rows are searched for model indexes "1" and "2" only.
            modelIndex.Add("2");

            //cooling tolerance is ignored if reference is 0 or user didn't request one
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                coolingRange = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100), referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
            }

            //heating tolerance is ignored if reference is 0 or user didn't request one
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
            {
                heatingRange = new Tuple<int, int>(referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100), referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100));
            }

            //actual search
            dtUnit = Generic.FindUnitRange(unitCode,
                modelIndex.ToArray(),
                coolingRange,
                heatingRange,
                null);

            // A null or empty table gives an empty result instead of an error.
            if ((dtUnit == null) || (dtUnit.Rows.Count == 0))
            {
                return result;
            }

            // The same option list is reused for every row. Slot 0 and the "model" slot are
            // overwritten each time, and the other options stay as currently chosen. A row is kept
            // only if the engine accepts the resulting combination. It is returned as the unit
            // code and the unit name followed by all option values joined together.
            List<string> modified = unitConfig.GetChosenOptions();

            foreach (DataRow r in dtUnit.Rows)
            {
                modified[0] = r["Size"].ToString();
                modified[unitConfig.GetKeyIndex("model")] = r["Version"].ToString();

                if (unitConfig.CheckConfiguration(modified))
                    result.Add(Tuple.Create(unitConfig.UnitCode, unitConfig.UnitName + string.Join(string.Empty, modified.ToArray())));
            }

            return result;
        }

        /// <summary>
        /// B is compared in millimetres. A zero width counts as unknown and never as too long. In
        /// metric, maxLength is in metres (×1000). Otherwise it is in feet (×304.8), so maxLength
        /// 40 allows up to 12192 mm.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            var w = DS.GeneralData.Dimensions.B;
            if (w == 0)
                return false;

            if (MySession.Current.AppSystem.IsMetricLength())
                return w > maxLength * 1000;

            return w > maxLength * 304.8;
        }

        /// <summary>
        /// Returns null until both DS and the engine exist. Cooling passes the outer exchanger
        /// temperatures before the inner ones, while heating passes the inner ones first. The two
        /// trailing groups are passed as nulls and zeros.
        /// </summary>
        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if ((DS == null) || (unitConfig == null))
            {
                return null;
            }

            return (Generic.GetTechnicalDocument(language,
                                                 unitConfig,
                                                 "model",
                                                 false,
                                                 //
                                                 DS.Results.Cooling.Capacity,
                                                 DS.Results.Cooling.OuterExchanger.InletTemperature,
                                                 DS.Results.Cooling.OuterExchanger.OutletTemperature,
                                                 DS.Results.Cooling.InnerExchanger.InletTemperature,
                                                 DS.Results.Cooling.InnerExchanger.OutletTemperature,
                                                 //
                                                 DS.Results.Heating.Capacity,
                                                 DS.Results.Heating.InnerExchanger.InletTemperature,
                                                 DS.Results.Heating.InnerExchanger.OutletTemperature,
                                                 DS.Results.Heating.OuterExchanger.InletTemperature,
                                                 DS.Results.Heating.OuterExchanger.OutletTemperature,
                                                 //
                                                 DS.GeneralData.CoolingCircuit.CircuitNumber,
                                                 DS.GeneralData.CoolingCircuit.CompressorNumber,
                                                 DS.GeneralData.OuterExchanger.Connections(),
                                                 DS.GeneralData.InnerExchanger.Connections(),
                                                 //
                                                 null, 0, 0, 0d, 0, 0d,
                                                 null, 0, 0, 0d, 0, 0d,
                                                 mSystem_converter));
        }

        /// <summary>
        /// Builds the part-load EER table only when notes are not limited to warnings and all four
        /// EER entries are nonzero. Otherwise the list is empty. The weights 1, 42, 45 and 12 total
        /// 100.
        /// </summary>
        public override List<Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<Document.baseElement> result = new List<Document.baseElement>();
            if (DS == null) return result;

            if (!warningOnly && (EERs[1] != 0) && (EERs[2] != 0) && (EERs[3] != 0) && (EERs[4] != 0))
            {
                // The converter is given the unit system, language and certifications before any
                // Convert call, so symbols and values match the output settings.
                FloatingDot converter = new FloatingDot();
                converter.SetConversions(mSystem_converter);
                converter.SetLocalization(language);
                converter.ParseCertifications(DS.Certifications);

                Document.TableRow row;
                Document.Table table = new Document.Table(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_TitleIPLV", language));
                table.Margin = new Padding(0, 0, 0, 25);
                table.BorderedRows = true;
                table.ShowHeaderText = true;
                table.Columns.Add(new Document.TableTextColumn("step", 25, StringAlignment.Center));
                table.Columns.Add(new Document.TableTextColumn("water", 25, StringAlignment.Center));
                table.Columns.Add(new Document.TableTextColumn("weight", 25, StringAlignment.Center));
                table.Columns.Add(new Document.TableTextColumn("eer", 25, StringAlignment.Center));
                table.Columns[0].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                table.Columns[0].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                // Converting the value 1 here only sets the unit symbol used in the column header.
                converter.Convert(1, FloatingDot.Units.WaterTemperature);
                table.Columns[1].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "tempWaterIn", language);
                table.Columns[1].HeaderUnit = converter.Symbol;
                table.Columns[2].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                table.Columns[2].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                converter.Convert(1, FloatingDot.Units.CoolingCOP_chiller);
                table.Columns[3].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "EER", language);
                table.Columns[3].HeaderUnit = converter.Symbol;

                row = table.NewRow();
                row[0].Cell.Add("100");
                // ToString returns the value from the last Convert call, so each Convert must come
                // right before its ToString.
                converter.Convert(29.444, FloatingDot.Units.WaterTemperature);
                row[1].Cell.Add(converter.ToString());
                row[2].Cell.Add("1");
                converter.Convert(EERs[1], FloatingDot.Units.CoolingCOP_chiller);
                row[3].Cell.Add(converter.ToString());
                table.Rows.Add(row);

                row = table.NewRow();
                row[0].Cell.Add("75");
                converter.Convert(23.888, FloatingDot.Units.WaterTemperature);
                row[1].Cell.Add(converter.ToString());
                row[2].Cell.Add("42");
                converter.Convert(EERs[2], FloatingDot.Units.CoolingCOP_chiller);
                row[3].Cell.Add(converter.ToString());
                table.Rows.Add(row);

                row = table.NewRow();
                row[0].Cell.Add("50");
                converter.Convert(18.333, FloatingDot.Units.WaterTemperature);
                row[1].Cell.Add(converter.ToString());
                row[2].Cell.Add("45");
                converter.Convert(EERs[3], FloatingDot.Units.CoolingCOP_chiller);
                row[3].Cell.Add(converter.ToString());
                table.Rows.Add(row);

                row = table.NewRow();
                row[0].Cell.Add("25");
                converter.Convert(18.333, FloatingDot.Units.WaterTemperature);
                row[1].Cell.Add(converter.ToString());
                row[2].Cell.Add("12");
                converter.Convert(EERs[4], FloatingDot.Units.CoolingCOP_chiller);
                row[3].Cell.Add(converter.ToString());
                table.Rows.Add(row);

                result.Add(table);
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Builds the cooling UnitInfo from the Setup defaults and the exchanger data in DS, then
        /// derives a heating copy if heating is requested. It runs WaterToWater into DS and appends
        /// its messages. Unless the mode is free cooling, it then runs the part-load calculation
        /// for each mode that has part-load points.
        /// </summary>
        private void calcWorkingModes()
        {
            WaterToWater selection;

            // Stays an empty UnitInfo when heating is not requested, and is passed to WaterToWater
            // that way.
            WaterToWater.UnitInfo heatData = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo coldData = new WaterToWater.UnitInfo();

            //** outer exchanger
            coldData.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            coldData.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            coldData.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            coldData.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            // Exchanger K coefficients and flow limits come from the database values loaded in
            // GetUnitData, so DS must already be loaded.
            coldData.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            coldData.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            coldData.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            //** inner exchanger
            coldData.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            coldData.inner_exchanger.DT = COOLING_USR_WATER_DT;
            coldData.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            coldData.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            coldData.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            coldData.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            coldData.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            //** compressor parameters
            coldData.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            coldData.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            coldData.Capacity = DS.GeneralData.Cooling.Capacity;
            coldData.Power = DS.GeneralData.Cooling.Power; //with correction factor
            coldData.Current = DS.GeneralData.Cooling.Current; //with correction factor

            //envelope
            coldData.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            // The deep copy keeps the cooling exchanger setpoints for heating while letting
            // heating replace its own polynomials and envelopes without changing coldData.
            if (DS.Results.Heating.ToDo)
            {
                // **** creo l'oggetto per la modalita heating ****
                heatData = coldData.DeepCopy();

                heatData.coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity);
                heatData.coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed);

                heatData.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);
            }
            //la possibilita di modificare la temperatura e prevista anche in questo tipo di macchina (altezza, glicole)
            selection = new WaterToWater(coldData, null, heatData, null, null, nominalVolt, unitVolt, DS.CalculationRule);
            // This flag is also passed to both part-load calculations below.
            selection.IsWaterReversible = true;

            selection.SkipStatusOnErrors = this.SkipStatusOnErrors;
            selection.Run(this.DS);

            // Messages are appended to any already in DS, not replacing them.
            DS.Messages.AddRange(selection.Messages);

            // Free cooling stops here, after the messages are added and before any part-load
            // calculation.
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.FreeCooling) return;

            var searchKey = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            // The first part-load point is overwritten with the full-load capacity and power
            // before Calculate4AHRI. The pump sets are deep-copied so the part-load calculation
            // cannot change the result pumps.
            if (DS.Results.Cooling.PartLoadData.Count > 0)
            {
                DS.Results.Cooling.PartLoadData[0].Capacity = DS.GeneralData.Cooling.Capacity;
                DS.Results.Cooling.PartLoadData[0].Power = DS.GeneralData.Cooling.Power;
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"),
                                         searchKey.Item1, searchKey.Item2,
                                         DS.Results.Cooling.PartLoadData,
                                         DS.GeneralData.OuterExchanger.Kcoefficient,
                                         DS.GeneralData.InnerExchanger.Kcoefficient,
                                         DS.GeneralData.CoolingCircuit.ThermalDispersion,
                                         DS.Results.Cooling.OuterPumps.DeepCopy(),
                                         DS.Results.Cooling.InnerPumps.DeepCopy(),
                                         selection.IsWaterReversible,
                                         partLoad.OperatingMode.Cooling);
            }

            if (DS.Results.Heating.PartLoadData.Count > 0)
            {
                DS.Results.Heating.PartLoadData[0].Capacity = DS.GeneralData.Cooling.Capacity;
                DS.Results.Heating.PartLoadData[0].Power = DS.GeneralData.Cooling.Power;
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"),
                                         searchKey.Item1, searchKey.Item2,
                                         DS.Results.Heating.PartLoadData,
                                         DS.GeneralData.OuterExchanger.Kcoefficient,
                                         DS.GeneralData.InnerExchanger.Kcoefficient,
                                         DS.GeneralData.CoolingCircuit.ThermalDispersion,
                                         DS.Results.Heating.OuterPumps.DeepCopy(),
                                         DS.Results.Heating.InnerPumps.DeepCopy(),
                                         selection.IsWaterReversible,
                                         partLoad.OperatingMode.Heating);
            }
        }

        /// <summary>
        /// First picks the reference outlet water temperature tgl for the mode from the outer
        /// exchanger results, then loads the polynomial by size and search keys. Heating types are
        /// looked up under the matching cooling type but with heating temperatures and
        /// HEATING_GEO_WATER_DT.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double tgl;

            var searchKey = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            if (unitType == Generic.ePolyType.CoolingCapacity || unitType == Generic.ePolyType.CoolingAbsorbed)
            {
                tgl = WaterToWater.CalculatePolynomialOutletWater(
                    DS.Results.Cooling.OuterExchanger.InletTemperature,
                    DS.Results.Cooling.OuterExchanger.OutletTemperature,
                    this.COOLING_GEO_WATER_DT,
                    DS.Results.Cooling.OuterExchanger.ThermalStep,
                    OperatingMode.Cooling);
            }
            else if (unitType == Generic.ePolyType.HeatingCapacity)
            {
                // HeatingCapacity is mapped to CoolingCapacity, and HeatingAbsorbed to
                // CoolingAbsorbed, for the database lookup.
                unitType = Generic.ePolyType.CoolingCapacity;
                tgl = WaterToWater.CalculatePolynomialOutletWater(
                    DS.Results.Heating.OuterExchanger.InletTemperature,
                    DS.Results.Heating.OuterExchanger.OutletTemperature,
                    this.HEATING_GEO_WATER_DT,
                    DS.Results.Heating.OuterExchanger.ThermalStep,
                    OperatingMode.Heating);
            }
            else if (unitType == Generic.ePolyType.HeatingAbsorbed)
            {
                unitType = Generic.ePolyType.CoolingAbsorbed;
                tgl = WaterToWater.CalculatePolynomialOutletWater(
                    DS.Results.Heating.OuterExchanger.InletTemperature,
                    DS.Results.Heating.OuterExchanger.OutletTemperature,
                    this.HEATING_GEO_WATER_DT,
                    DS.Results.Heating.OuterExchanger.ThermalStep,
                    OperatingMode.Heating);
            }
            else
            {
                // Any other polynomial type is loaded with a NaN temperature.
                tgl = double.NaN;
            }

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), searchKey.Item1, searchKey.Item2, unitType, 0, tgl, 0);
        }

		/// <summary>
		/// The database is always read with the Cooling selector. Only useAs changes between calls,
		/// and it states how the envelopes are applied.
		/// </summary>
		private List<Envelope> loadEnvelopes(Generic.eCalcWhere useAs)
		{
			return Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), string.Empty, Generic.eCalcWhere.Cooling, useAs);
		}
	}
}
