/*
 * Gives callers one entry point to the database and to helper calculators. Most methods forward to
 * a DBManager that each instance creates for itself. The two CheckData methods and
 * GetTextLimitsValueRange turn a failed limit check into a localized message. Each check calls the
 * object's own CheckLimits and maps the key it reports in limitsError to an app text, usually
 * followed by the allowed range. The humidity helpers use a fresh RelativeHumidityCalculator per
 * call, and SaveQuickSelection converts a selection to standard units only while the database
 * update runs.
 */
using System;
using System.Collections.Generic;

namespace Aldenex.RalvaNo
{
    public class Procedures
    {
        /// <summary>
        /// Created once in the constructor and shared by every method here, so all queries and text
        /// lookups of one instance go through the same DBManager.
        /// </summary>
        DBManager db;

        public Procedures()
        {
            db = new DBManager();
        }

        #region "Queries"

        /// <summary>
        /// Returns every performance row as the database gives it, with no filtering or ordering
        /// here.
        /// </summary>
        public List<UnitPerformance> ReadAllUnitPerformance()
        {
            return db.GetUnitPerformance();
        }
        
        /// <summary>
        /// Uses the id-filtered overload and returns only the first row; when nothing matches,
        /// indexing the empty list throws ArgumentOutOfRangeException rather than returning null.
        /// </summary>
        public UnitPerformance ReadUnitPerformance(string performanceId)
        {
            List<UnitPerformance> performances = db.GetUnitPerformance(performanceId);
            return performances[0];
        }

        #endregion

        /// <summary>
        /// Returns (true, "") when es.CheckLimits passes; otherwise result is false and error holds
        /// the localized text for the key that CheckLimits left in es.limitsError. Example: key
        /// "cool.waterFlow" with limits 0.5 and 10 yields the water flow text followed by a suffix
        /// such as " (min: 0.5 | max: 10)". A key with no case below still gives false, but with an
        /// empty message.
        /// </summary>
        public Tuple<bool, string> CheckDataEnvironmentSet(EnvironmentSet es, Language language = null)
        {
            string error = "";
            bool result = true;
            // A missing language falls back to a new Language whose id is "IT", so every
            // GetAppText call below has an id to pass.
            if (language == null)
            {
                language = new Language();
                language.id = "IT";
            }
            
            // CheckLimits must run before limitsError is read, because the switch relies on it to
            // name the failing field.
            if (!es.CheckLimits())
            {
                result = false;
                switch(es.limitsError)
                {
                    case "coolheatEnabled":
                        // This lookup passes the language id like every other case, but the
                        // message carries no range suffix.
                        error = db.GetAppText("indicare_almeno_una_delle_due_tipologie_dimpianto", language.id);
                        break;

                    case "cool.temperatureAirDryBulb":
                        error = GetTextLimitsValueRange(db.GetAppText("specificare_sul_campo_raffrescamento_temperatura_bs_un_valore_valido", language.id), es.limits.cool.temperatureAirDryBulb.min, es.limits.cool.temperatureAirDryBulb.max, language);
                        break;

                    case "cool.temperatureAirWetBulb":
                        error = GetTextLimitsValueRange(db.GetAppText("specificare_sul_campo_raffrescamento_temperatura_bu_un_valore_valido", language.id), es.limits.cool.temperatureAirWetBulb.min, es.limits.cool.temperatureAirWetBulb.max, language);
                        break;

                    case "cool.relativeHumidity":
                        error = GetTextLimitsValueRange(db.GetAppText("specificare_sul_campo_raffrescamento_umidita_relativa_un_valore_numerico", language.id), es.limits.cool.relativeHumidity.min, es.limits.cool.relativeHumidity.max, language);
                        break;

                    case "cool.temperatureWaterIn":
                        error = GetTextLimitsValueRange(db.GetAppText("specificare_sul_campo_raffrescamento_temperatura_acqua_ingresso_un_valore_numerico", language.id), es.limits.cool.temperatureWaterIn.min, es.limits.cool.temperatureWaterIn.max, language);
                        break;

                    case "cool.temperatureWaterOut":
                        error = GetTextLimitsValueRange(db.GetAppText("specificare_sul_campo_raffrescamento_temperatura_acqua_uscita_un_valore_numerico_valido", language.id), es.limits.cool.temperatureWaterOut.min, es.limits.cool.temperatureWaterOut.max, language);
                        break;

                    // This key and heat.temperatureWaterInOut are looked up without
                    // GetTextLimitsValueRange, so their messages carry no range suffix.
                    case "cool.temperatureWaterInOut":
                        error = db.GetAppText("nel_raffreddamento_la_temperatura_dacqua_in_uscita_non_puo_essere_minore_di_quella_in_ingresso", language.id);
                        break;

                    case "cool.waterFlow":
                        error = GetTextLimitsValueRange(db.GetAppText("specificare_sul_campo_raffrescamento_portata_acqua_un_valore_numerico_valido", language.id), es.limits.cool.waterFlow.min, es.limits.cool.waterFlow.max, language);
                        break;

                    case "cool.glycolPercent":
                        error = GetTextLimitsValueRange(db.GetAppText("specificare_sul_campo_raffrescamento_percentuale_di_glicole_un_valore_valido", language.id), es.limits.cool.glycolPercent.min, es.limits.cool.glycolPercent.max, language);
                        break;

                    case "cool.powerTotal":
                        error = GetTextLimitsValueRange(db.GetAppText("specificare_sul_campo_raffrescamento_potenza_frigorifera_totale_un_valore_numerico_valido", language.id), es.limits.cool.powerTotal.min, es.limits.cool.powerTotal.max, language);
                        break;

                    // The three tolerance cases (this one, cool.powerSensibleTolerance and
                    // heat.powerTolerance) all read the single es.limits.tolerance range instead
                    // of a per-field one.
                    case "cool.powerTotalTolerance":
                        error = GetTextLimitsValueRange(db.GetAppText("specificare_sul_campo_raffrescamento_tolleranza_potenza_frigorifera_totale_un_valore_numerico_valido", language.id), es.limits.tolerance.min, es.limits.tolerance.max, language);
                        break;

                    case "cool.powerSensible":
                        error = GetTextLimitsValueRange(db.GetAppText("specificare_sul_campo_raffrescamento_potenza_frigorifera_sensibile_un_valore_numerico_valido", language.id), es.limits.cool.powerSensible.min, es.limits.cool.powerSensible.max, language);
                        break;

                    case "cool.powerSensibleTolerance":
                        error = GetTextLimitsValueRange(db.GetAppText("specificare_sul_campo_raffrescamento_tolleranza_potenza_frigorifera_sensibile_un_valore_numerico_valido", language.id), es.limits.tolerance.min, es.limits.tolerance.max, language);
                        break;

                    case "heat.temperatureAirDryBulb":
                        error = GetTextLimitsValueRange(db.GetAppText("specificare_sul_campo_riscaldamento_temperatura_aria_bs_un_valore_valido", language.id), es.limits.heat.temperatureAirDryBulb.min, es.limits.heat.temperatureAirDryBulb.max, language);
                        break;

                    case "heat.relativeHumidity":
                        error = GetTextLimitsValueRange(db.GetAppText("specificare_sul_campo_riscaldamento_umidita_relativa_un_valore_numerico_valido", language.id), es.limits.heat.relativeHumidity.min, es.limits.heat.relativeHumidity.max, language);
                        break;

                    case "heat.temperatureWaterIn":
                        error = GetTextLimitsValueRange(db.GetAppText("specificare_sul_campo_riscaldamento_temperatura_acqua_ingresso_un_valore_numerico", language.id), es.limits.heat.temperatureWaterIn.min, es.limits.heat.temperatureWaterIn.max, language);
                        break;

                    case "heat.temperatureWaterOut":
                        error = GetTextLimitsValueRange(db.GetAppText("specificare_sul_campo_riscaldamento_temperatura_acqua_uscita_un_valore_numerico_valido", language.id), es.limits.heat.temperatureWaterOut.min, es.limits.heat.temperatureWaterOut.max, language);
                        break;

                    case "heat.temperatureWaterInOut":
                        error = db.GetAppText("nel_riscaldamento_la_temperatura_dacqua_in_uscita_non_puo_essere_maggiore_di_quella_dingresso", language.id);
                        break;

                    case "heat.waterFlow":
                        error = GetTextLimitsValueRange(db.GetAppText("specificare_sul_campo_riscaldamento_portata_acqua_un_valore_numerico_valido", language.id), es.limits.heat.waterFlow.min, es.limits.heat.waterFlow.max, language);
                        break;

                    case "heat.glycolPercent":
                        error = GetTextLimitsValueRange(db.GetAppText("specificare_sul_campo_riscaldamento_percentuale_di_glicole_un_valore_valido", language.id), es.limits.heat.glycolPercent.min, es.limits.heat.glycolPercent.max, language);
                        break;

                    case "heat.power":
                        error = GetTextLimitsValueRange(db.GetAppText("specificare_sul_campo_riscaldamento_potenza_termica_un_valore_numerico", language.id), es.limits.heat.power.min, es.limits.heat.power.max, language);
                        break;

                    case "heat.powerTolerance":
                        error = GetTextLimitsValueRange(db.GetAppText("specificare_sul_campo_raffrescamento_tolleranza_potenza_termica_un_valore_numerico_valido", language.id), es.limits.tolerance.min, es.limits.tolerance.max, language);
                        break;
                }
            }

            return Tuple.Create(result, error);
        }

        /// <summary>
        /// Works like CheckDataEnvironmentSet but on a UnitSelection: us.CheckLimits sets
        /// us.limitsError, and that key picks both the message and the us.limits range appended to
        /// it. Passing checks return (true, ""); a key with no matching case returns false with an
        /// empty message.
        /// </summary>
        public Tuple<bool, string> CheckDataUnitSelection(UnitSelection us, Language language = null)
        {
            string error = "";
            bool result = true;
            if (language == null)
            {
                language = new Language();
                language.id = "IT";
            }

            if (!us.CheckLimits())
            {
                result = false;
                switch (us.limitsError)
                {
                    case "airFlow":
                        error = GetTextLimitsValueRange(db.GetAppText("il_valore_della_portata_aria_deve_essere_numerico", language.id), us.limits.airFlow.min, us.limits.airFlow.max, language);
                        break;

                    case "airFlowTolerance":
                        error = GetTextLimitsValueRange(db.GetAppText("il_valore_della_tolleranza_portata_aria_deve_essere_numerico_e_compreso_tra_1_e_50", language.id), us.limits.airFlowTolerance.min, us.limits.airFlowTolerance.max, language);
                        break;

                    case "prevalence":
                        error = GetTextLimitsValueRange(db.GetAppText("il_valore_della_prevalenza_deve_essere_numerico", language.id), us.limits.prevalence.min, us.limits.prevalence.max, language);
                        break;

                    case "prevalenceTolerance":
                        error = GetTextLimitsValueRange(db.GetAppText("il_valore_della_tolleranza_della_prevalenza_deve_essere_numerico_e_compreso_tra_1_e_50", language.id), us.limits.prevalenceTolerance.min, us.limits.prevalenceTolerance.max, language);
                        break;

                    // prevalenceForced reuses both the prevalence message and the
                    // us.limits.prevalence range, so the user sees the same text as for
                    // prevalence.
                    case "prevalenceForced":
                        error = GetTextLimitsValueRange(db.GetAppText("il_valore_della_prevalenza_deve_essere_numerico", language.id), us.limits.prevalence.min, us.limits.prevalence.max, language);
                        break;

                    // Both water flow cases return the bare app text with no range suffix, unlike
                    // the other cases of this switch.
                    case "cool.waterFlow":
                        error = db.GetAppText("specificare_sul_campo_raffrescamento_portata_acqua_un_valore_numerico_valido", language.id);
                        break;

                    case "heat.waterFlow":
                        error = db.GetAppText("specificare_sul_campo_riscaldamento_portata_acqua_un_valore_numerico_valido", language.id);
                        break;

                    case "electricalPowerConsumption":
                        error = GetTextLimitsValueRange(db.GetAppText("il_valore_della_potenza_elettrica_assorbita_deve_essere_numerico", language.id), us.limits.electricalPowerConsumption.min, us.limits.electricalPowerConsumption.max, language);
                        break;

                    case "electricalPowerConsumptionTolerance":
                        error = GetTextLimitsValueRange(db.GetAppText("il_valore_della_tolleranza_della_potenza_elettrica_assorbita_deve_essere_numerico_e_compreso_tra_1_e_50", language.id), us.limits.electricalPowerConsumptionTolerance.min, us.limits.electricalPowerConsumptionTolerance.max, language);
                        break;

                    case "soundPowerGlobal":
                        error = GetTextLimitsValueRange(db.GetAppText("il_valore_della_potenza_sonora_globale_deve_essere_numerico", language.id), us.limits.soundPowerGlobal.min, us.limits.soundPowerGlobal.max, language);
                        break;

                    case "soundPowerGlobalTolerance":
                        error = GetTextLimitsValueRange(db.GetAppText("il_valore_della_tolleranza_della_potenza_sonora_globale_deve_essere_numerico_e_compreso_tra_1_e_20", language.id), us.limits.soundPowerGlobalTolerance.min, us.limits.soundPowerGlobalTolerance.max, language);
                        break;

                    case "height":
                        error = GetTextLimitsValueRange(db.GetAppText("il_valore_della_altezza_deve_essere_numerico", language.id), us.limits.height.min, us.limits.height.max, language);
                        break;

                    case "heightTolerance":
                        error = GetTextLimitsValueRange(db.GetAppText("il_valore_della_tolleranza_della_altezza_deve_essere_numerico_e_compreso_tra_1_e_50", language.id), us.limits.heightTolerance.min, us.limits.heightTolerance.max, language);
                        break;

                    case "length":
                        error = GetTextLimitsValueRange(db.GetAppText("il_valore_della_lunghezza_deve_essere_numerico", language.id), us.limits.length.min, us.limits.length.max, language);
                        break;

                    case "lengthTolerance":
                        error = GetTextLimitsValueRange(db.GetAppText("il_valore_della_tolleranza_della_lunghezza_deve_essere_numerico_e_compreso_tra_1_e_50", language.id), us.limits.lengthTolerance.min, us.limits.lengthTolerance.max, language);
                        break;

                    case "depth":
                        error = GetTextLimitsValueRange(db.GetAppText("il_valore_della_profondita_deve_essere_numerico", language.id), us.limits.depth.min, us.limits.depth.max, language);
                        break;

                    case "depthTolerance":
                        error = GetTextLimitsValueRange(db.GetAppText("il_valore_della_tolleranza_della_profondita_deve_essere_numerico_e_compreso_tra_1_e_50", language.id), us.limits.depthTolerance.min, us.limits.depthTolerance.max, language);
                        break;
                }
            }

            return Tuple.Create(result, error);
        }

        /// <summary>
        /// Appends the range to the message. Example: mess "X", min 5, max 30 gives "X (min: 5 |
        /// max: 30)", with the "min"/"max" labels fetched from the app texts in the given language,
        /// and the numbers in the current culture's ToString format.
        /// </summary>
        private string GetTextLimitsValueRange(string mess, double min, double max, Language language)
        {
            // Makes two more GetAppText calls per message, one for each label, in the same
            // language as the message itself.
            return mess + " (" + db.GetAppText("min", language.id) + ": " + min.ToString() + " | " + db.GetAppText("max", language.id) + ": " + max.ToString() + ")";
        }

        /// <summary>
        /// A fresh calculator is created on each call, so no inputs carry over between calls; both
        /// temperatures must be set before GetRH is called.
        /// </summary>
        public Tuple<bool, double> CalculateRelativeHumidity(double temperatureAirDryBulb, double temperatureAirWetBulb)
        {
            double RH = 0;
            Utilities.RelativeHumidityCalculator humCalc = new Utilities.RelativeHumidityCalculator();
            humCalc.SetTempDB(temperatureAirDryBulb);
            humCalc.SetTempWB(temperatureAirWetBulb);
            // Rounds to two decimals, so 45.678 becomes 45.68. The flag is read only after GetRH,
            // so it reflects this computation, and the rounded value is returned even when the
            // flag is false.
            RH = Math.Round(humCalc.GetRH(), 2);
            return Tuple.Create(humCalc.CheckExecution(), RH);
        }

        /// <summary>
        /// Works in the inverse direction of CalculateRelativeHumidity: dry bulb and relative
        /// humidity go in, CalculateTemperatureWB gives the wet bulb rounded to two decimals, and
        /// CheckExecution supplies the success flag.
        /// </summary>
        public Tuple<bool, double> CalculateTemperatureWetBulb(double temperatureAirDryBulb, double relativeHumidity)
        {
            double temperatureWetBulb = 0;
            Utilities.RelativeHumidityCalculator humCalc = new Utilities.RelativeHumidityCalculator();
            humCalc.SetTempDB(temperatureAirDryBulb);
            humCalc.SetRH(relativeHumidity);
            temperatureWetBulb = Math.Round(humCalc.CalculateTemperatureWB(), 2);
            return Tuple.Create(humCalc.CheckExecution(), temperatureWetBulb);
        }

        /// <summary>
        /// Only language.id is passed on, so language must not be null here, unlike in the
        /// CheckData methods, which supply a default.
        /// </summary>
        public Dictionary<string, string> GetAllDictionary(Language language)
        {
            return db.GetAllDictionary(language.id);
        }

        /// <summary>
        /// Makes one GetAppText call per id and keys each result by that id. Dictionary.Add throws
        /// ArgumentException if ids holds the same id twice, and an empty array gives an empty
        /// dictionary.
        /// </summary>
        public Dictionary<string, string> GetDictionary(string[] ids, Language language)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (string id in ids)
            {
                result.Add(id, db.GetAppText(id, language.id));
            }
            return result;
        }

        public List<Language> GetAllLanguages()
        {
            List<string[]> languagesDB = db.GetAllLanguages();
            List<Language> result = new List<Language>();
            // Each database row is a string array read as [0] id and [1] name; text is set to the
            // name, so both fields show the same label.
            for (int i = 0; i < languagesDB.Count; i++)
            {
                Language l = new Language();
                l.id = languagesDB[i][0];
                l.name = languagesDB[i][1];
                l.text = l.name;
                result.Add(l);
            }
            return result;
        }

        public List<MeasureSystem> GetMeasureSystems(long idUser)
        {
            return db.GetMeasureSystems(idUser);
        }

        /// <summary>
        /// Hands the credentials to db.GetIDUser and returns its nullable user id unchanged; this
        /// class adds no checks of its own.
        /// </summary>
        public long? LoginUser(string username, string password)
        {
            return db.GetIDUser(username, password);
        }

        public List<MeasureSystem.MeasureUnitTemperature> GetListTemperatureMeasureUnit()
        {
            return db.GetListTemperatureMeasureUnitType();
        }

        public List<MeasureSystem.MeasureUnitCapacity> GetListWaterFlowMeasureUnit()
        {
            return db.GetListWaterFlowMeasureUnitType();
        }

        public List<MeasureSystem.MeasureUnitPower> GetListPowerMeasureUnit()
        {
            return db.GetListPowerMeasureUnitType();
        }

        public List<MeasureSystem.MeasureUnitPressure> GetListPrevalenceMeasureUnit()
        {
            return db.GetListPrevalenceMeasureUnitType();
        }

        public List<MeasureSystem.MeasureUnitCapacity> GetListAirFlowMeasureUnit()
        {
            return db.GetListAirFlowMeasureUnitType();
        }

        public List<MeasureSystem.MeasureUnitPower> GetListElectricalPowerMeasureUnit()
        {
            return db.GetListElectricalPowerMeasureUnitType();
        }

        public List<MeasureSystem.MeasureUnitSoundPower> GetListSoundPowerMeasureUnit()
        {
            return db.GetListSoundPowerMeasureUnitType();
        }

        public List<MeasureSystem.MeasureUnitSize> GetListSizeMeasureUnit()
        {
            return db.GetListSizeMeasureUnitType();
        }

        public List<MeasureSystem.MeasureUnitPressure> GetListPressureDropMeasureUnit()
        {
            return db.GetListPressureDropMeasureUnitType();
        }

        public List<ItemUnitSystemPipesType> GetListUnitSystemPipes()
        {
            return db.GetListUnitSystemPipes();
        }

        /// <summary>
        /// A fixed first entry with an empty id, a null second argument and the label "- Tutti -"
        /// is placed ahead of the database rows, so it always sits at index 0.
        /// </summary>
        public List<ItemUnitInstallationType> GetListUnitInstallationType()
        {
            List<ItemUnitInstallationType> result = new List<ItemUnitInstallationType>()
            {
                new ItemUnitInstallationType("", null, "- Tutti -")
            };
            result.AddRange(db.GetListUnitInstallationType());

            return result;
        }

        public List<ItemUnitEngineType> GetListUnitEngine()
        {
            return db.GetListUnitEngine();
        }

        /// <summary>
        /// Copies the database rows into a new list with no placeholder entry, unlike the
        /// installation type and filter efficiency lists.
        /// </summary>
        public List<ItemGlycolType> GetListGlycol()
        {
            List<ItemGlycolType> result = new List<ItemGlycolType>();
            result.AddRange(db.GetListGlycol());
            return result;

        }

        /// <summary>
        /// Same layout as GetListUnitInstallationType: the placeholder entry at index 0, then the
        /// database rows.
        /// </summary>
        public List<ItemUnitFilterEfficiency> GetListUnitFilterEfficiency()
        {
            List<ItemUnitFilterEfficiency> result = new List<ItemUnitFilterEfficiency>()
            {
                new ItemUnitFilterEfficiency("", null, "- Tutti -")
            };
            result.AddRange(db.GetListUnitFilterEfficiency());
            return result;
        }

        public List<ItemUnitPowerSupply> GetListUnitPowerSupply()
        {
            return db.GetListUnitPowerSupply();
        }

        /// <summary>
        /// idUser is nullable here and passed on as is; what a null id selects is decided inside
        /// DBManager.
        /// </summary>
        public List<QuickSelection> GetListQuickSelection(long? idUser)
        {
            return db.GetListQuickSelection(idUser);
        }

        /// <summary>
        /// Builds a new QuickSelection that holds only the name, owner and results language, and
        /// returns the nullable id from db.AddQuickSelection as is.
        /// </summary>
        public long? AddQuickSelection(long idUser, string name, Language languageResults)
        {
            QuickSelection qs = new QuickSelection();
            qs.name = name;
            qs.idUser = idUser;
            qs.languageResults = languageResults;
            return db.AddQuickSelection(qs);
        }

        /// <summary>
        /// Forwards the string id; the bool is whatever db.DeleteQuickSelection reports.
        /// </summary>
        public bool DeleteQuickSelection(string id)
        {
            return db.DeleteQuickSelection(id);
        }

        /// <summary>
        /// Makes a deep copy by serializing myObj with BinaryFormatter into memory and reading it
        /// back, so the copy shares no references with the original. Every type in the object graph
        /// must be marked serializable, or Serialize throws SerializationException.
        /// </summary>
        public T CloneObject<T>(T myObj)
        {
            System.IO.MemoryStream mStream = new System.IO.MemoryStream();
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

            //serialize it...
            binFormatter.Serialize(mStream, myObj);
            // The stream must be rewound to the start after writing, or Deserialize would begin
            // reading at the end of the data.
            mStream.Position = 0;

            object obj = binFormatter.Deserialize(mStream);
            mStream.Close();
            return (T)obj;
        }

        /// <summary>
        /// The selection is stored in standard units: it is converted in place, written, then
        /// converted back with the measure system captured beforehand. The caller's object
        /// therefore ends in the units it arrived in, and the returned bool is the update result.
        /// </summary>
        public bool SaveQuickSelection(QuickSelection qs)
        {
            // Captured before ConvertToStandardMeasureSystem runs, so the restore step gets the
            // values that were active on entry.
            MeasureSystem oldMeasureSystemValues = qs.measureSystemValues;
            qs.ConvertToStandardMeasureSystem();
            bool result = db.UpdateQuickSelection(qs);
            qs.ConvertToCustomMeasureSystem(oldMeasureSystemValues);
            return result;
        }

        /// <summary>
        /// listAccessoryAlreadySelected defaults to null and is passed through unchanged along with
        /// the unit.
        /// </summary>
        public List<UnitAccessory> GetListAccessoriesUnit(Unit unit, List<UnitAccessory> listAccessoryAlreadySelected = null)
        {
            return db.GetListAccessoriesUnit(unit, listAccessoryAlreadySelected);
        }
    }
}
