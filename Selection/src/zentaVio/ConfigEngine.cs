namespace zentaVio
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text.RegularExpressions;
    using UnitsConversion;
    using System.Globalization;

    /// <summary>
    /// Para la configuración de usuario. Se conecta con la base de datos 'configurator.sqlite'
    /// </summary>
    public class ConfigEngine
    {
        /// <summary>
        /// Estructura con los datos completos del conjunto unidad-tamaño.
        /// </summary>
        public struct sConfigData
        {
            public string UnitCode;                 // Código del producto + tamaño (p.ej: 38MBR024000)
            public string UnitName;                 // Nombre del producto sin tamaño (p.ej. 38MB)
            public string Finders;                  // Lista de directores -> Formato: p.ej.: "#### _ _ _ _ _ _"

            public string OldSynth_Ref;             // Nombre del equivalente en la nomenclatura antigua

            public int StartIndex;                  // Posición en el código interno a partir de la cual buscar las claves de configuración

            public List<string> UnitSizes;          // Listado de tamaños existentes
            public List<string> UnitHiddenSizes;    // Listado de tamaños que están ocultos por la bandera HIDE en la base de datos (son obsoletos)
            public List<string> SizeDefault;        // Listado de conversiones por defecto para cada tamaño {'000 0 0 0', '000 0 0 0',...}
            // primer nº = cantidad de opciones de la clave de configuración (definida por 'Finders')
            // segundo nº = en qué clave de configuración va esa opción (cada clave con la misma opción, ej. 0, comienza desde 0)
            // tercer nº = título que se muestra en la lista de opciones

            public List<List<Tuple<string, int, string>>> SizePairs;   // Listado de Tuplas de definiciones de combinaciones de claves para cada tamaño
            // primer nº idem anterior
            // segundo nº = cantidad de opciones de la clave de configuración (definida por 'Finders')
            // tercer nº = lista de elementos -> Name:Value que no todas las unidades de cada tamaño tienen porque son obsoletos
            //                                -> p.ej.: Modulation:C Modulation:H


            public List<ConfigOption> ConfigOptions;     // Listado de claves de configuración y posibles opciones

            public string ConfigurationError;       // Último error de carga de la configuración

            private void LoadConfigString(string ConfigString)
            {
                ConfigOptions = new List<ConfigOption>();

                // An empty definition leaves the unit with no configuration keys, only sizes.
                if (ConfigString.Length == 0)
                    return;

                // Each space-separated token has the form "name|opt:opt:...". A token without '|'
                // makes Substring throw, and LoadUnitData then catches it as a load error.
                string[] ConfigStrings = ConfigString.Split(' ');

                for (int i = 0; i < ConfigStrings.Length; i++)
                {
                    ConfigOptions.Add(new ConfigOption { name = ConfigStrings[i].Substring(0, ConfigStrings[i].IndexOf("|")), options = ConfigStrings[i].Substring(ConfigStrings[i].IndexOf("|") + 1).Split(':') });
                }
            }

            // Devuelve el valor de la clave de configuración por defecto para el tamaño
            public int DefaultValue(int sizeIndex, int configKey)
            {
                // The default string is read at the summed widths of the preceding keys, taking as many characters as the
                // key's first option has. When that text matches no option, index 0 is used.
                int offset = 0;
                for (int k = 0; k < configKey; k++)
                    offset += ConfigOptions[k].options[0].Length;
                string dv = this.SizeDefault[sizeIndex].Substring(offset, ConfigOptions[configKey].options[0].Length);
                for (int i = 0; i < ConfigOptions[configKey].options.Length; i++)
                {
                    if (dv == ConfigOptions[configKey].options[i])
                        return i;
                }

                return 0;
            }

            // Devuelve el valor de la configuración dado el índice de la clave y valor
            public string GetValue(int configKey, int configValue)
            {
                if (configKey < 0 || configKey >= ConfigOptions.Count) return string.Empty;
                if (configValue < 0 || configValue >= ConfigOptions[configKey].options.Length) return string.Empty;

                return ConfigOptions[configKey].options[configValue];
            }

            // Devuelve el índice del valor de configuración dado el índice de la clave y el valor
            public int GetValue(int configKey, string configValue)
            {
                if (configKey < 0 || configKey >= ConfigOptions.Count) return -1;

                for (int i = 0; i < ConfigOptions[configKey].options.Length; i++)
                {
                    if (ConfigOptions[configKey].options[i] == configValue)
                        return i;
                }

                return -1;
            }

            // Devuelve el índice de la clave de configuración
            public int GetKey(string configKey)
            {
                for (int i = 0; i < ConfigOptions.Count; i++)
                {
                    if (ConfigOptions[i].name == configKey)
                        return i;
                }

                return -1;
            }

            // Devuelve el nombre de la clave de configuración
            public string GetKey(int configKey)
            {
                if (configKey < 0 || configKey >= ConfigOptions.Count) return string.Empty;

                return ConfigOptions[configKey].name;
            }

            // Devuelve el índice de la clave de configuración que contiene el valor
            public int SearchValue(string configValue)
            {
                for (int i = 0; i < ConfigOptions.Count; i++)
                {
                    if (Array.IndexOf(ConfigOptions[i].options, configValue) != -1)
                        return i;
                }

                // Returns 0 both when the value is in the first key and when it is in no key.
                return 0;
            }

            /// <summary>
            /// Carga las máscaras de las claves de configuración y los datos de los tamaños hacia la estructura.
            /// </summary>
            public bool LoadUnitData(bool showHiddenSizes)
            {
                UnitSizes = new List<string>();
                UnitHiddenSizes = new List<string>();
                SizeDefault = new List<string>();
                SizePairs = new List<List<Tuple<string, int, string>>>();
                ConfigurationError = string.Empty;

                try
                {
                    // Only the first DEFINITION row is used. An empty table throws here and is
                    // reported through ConfigurationError.
                    DataTable reader = Aldenex.Configurator.ConfigHelpers.GetConfiguratorTable("DEFINITION", UnitCode);
                    LoadConfigString(reader.Rows[0]["Config"].ToString());
                    Finders = reader.Rows[0]["Finders"].ToString();
                    OldSynth_Ref = reader.Rows[0]["OldSynth_Ref"].ToString();

                    reader = Aldenex.Configurator.ConfigHelpers.GetConfiguratorTable("SIZES", UnitCode);
                    foreach (DataRow dr in reader.Rows)
                    {
                        // Hidden sizes are skipped entirely unless requested. When shown they are
                        // still added to UnitSizes, so UnitHiddenSizes is a subset of UnitSizes.
                        if (Convert.ToInt32(dr["Hide"]) == 1)
                        {
                            if (!showHiddenSizes) continue;
                            UnitHiddenSizes.Add(dr["Size"].ToString());
                        }
                        UnitSizes.Add(dr["Size"].ToString());
                        SizeDefault.Add(dr["Default"].ToString());
                    }

                    reader = Aldenex.Configurator.ConfigHelpers.GetConfiguratorTable("PAIRS", UnitCode);
                    foreach (string size in UnitSizes)
                    {
                        List<Tuple<string, int, string>> tempPair = new List<Tuple<string, int, string>>();

                        // Pair rules are grouped per size in UnitSizes order, which keeps
                        // SizePairs aligned with the size option index.
                        reader.DefaultView.RowFilter = "Size = '" + size + "'";
                        foreach (DataRowView dr in reader.DefaultView)
                        {
                            DataRow row = dr.Row;
                            tempPair.Add(new Tuple<string, int, string>(row["Pair"].ToString(), Convert.ToInt32(row["Type"]), row["Message"].ToString()));
                        }

                        SizePairs.Add(tempPair);
                    }

                    // This assumes every size has the length of the first one. For example, a
                    // 4-character name with 3-character sizes gives 4 + 3 + 1 = 8.
                    this.StartIndex = this.UnitName.Length + this.UnitSizes[0].Length + 1;
                }
                catch (Exception e)
                {
                    // Any exception during loading is turned into a message and a false result,
                    // leaving the lists partly filled.
                    ConfigurationError = "Code: " + UnitCode + ", Name: " + UnitName + ", Error: " + e.Message;
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Separa un código comercial en UnitName + size + "claves" y devuelve una lista con los valores.
            /// </summary>
            public List<string> ParseCommercialCode(string comCode)
            {
                List<string> comList = new List<string>();
                string origUnit = string.Empty;
                string unitSize = string.Empty;
                string unitKeys = string.Empty;
                int iKeys = 0;

                int iSize = -1;

                if (string.IsNullOrEmpty(comCode))
                    return null;

                // The unit name prefix is optional and matched case-insensitively. What remains
                // must start with the size.
                if (comCode.StartsWith(this.UnitName, StringComparison.CurrentCultureIgnoreCase))
                    comCode = comCode.Substring(this.UnitName.Length);

                // The size is cut to the length of the first size. A code shorter than that
                // throws, and an unknown size returns null.
                unitSize = comCode.TrimStart().Substring(0, this.UnitSizes[0].Length);

                iSize = this.UnitSizes.IndexOf(unitSize);
                if (iSize == -1)
                    return null;


                unitKeys = comCode.TrimStart().Substring(unitSize.Length).Trim();

                comList.Add(unitSize);

                if (this.ConfigOptions.Count > 0)
                {
                    // A code with no option part falls back to the size's default options.
                    if (unitKeys.Length == 0) unitKeys = this.SizeDefault[iSize];

                    if (string.IsNullOrEmpty(this.Finders))
                    {
                        // Without Finders the list is [size, "", keys], and keys are added only
                        // when they are exactly one option of the first key.
                        comList.Add(string.Empty);
                        if (!string.IsNullOrEmpty(unitKeys) && Array.IndexOf(this.ConfigOptions[0].options, unitKeys) != -1)
                            comList.Add(unitKeys);
                    }
                    else
                    {
                        for (int i = 0; i < this.ConfigOptions.Count; i++)
                        {
                            // Each key takes a fixed width equal to the length of its first
                            // option. For example, widths 1 and 2 split "AB1" into "A" and "B1".
                            comList.Add(unitKeys.Substring(iKeys, this.ConfigOptions[i].options[0].Length));
                            iKeys += this.ConfigOptions[i].options[0].Length;
                        }
                    }
                }

                return comList;
            } // Termina ParseCommercialCode

            public class ConfigOption
            {
                public string name;
                public string[] options;
            }
        }


        #region Variables

        /// <summary>
        /// Names, Options, Texts, Indexes and PrevIndexes are parallel lists. Index 0 is the size,
        /// and index i is ConfigOptions[i-1].
        /// </summary>
        public List<string> Names = new List<string>();
        public List<string[]> Options = new List<string[]>();
        public List<string[]> Texts = new List<string[]>();
        public List<int> Indexes = new List<int>();
        /// <summary>
        /// PrevIndexes holds the last accepted option of each key and is used to undo a rejected
        /// change.
        /// </summary>
        public List<int> PrevIndexes = new List<int>();

        private List<string> changedList = new List<string>();

        private sConfigData ConfigData;

        private DataView dvTxt = new DataView();                // Tabla global con to_do el texto de las claves del producto

        private string _CommercialCode = string.Empty;

        private Tuple<List<string>, string, MessageTypes> _msg;
        
        public bool isLoaded;
        public string loadingError;
        private bool _ShowHiddenSizes;
        public enum MessageTypes
        {
            None = 0,
            IncompatibleSize = 1,
            IncompatibleOption = 2,
            ParsingCode = 3,
            Warning = 4
        }

        private string _config_note = "";

        #endregion
        
        #region Propiedades
        /// <summary>
        /// Vuelve con el código comercial dependiendo de los parámetros de configuración.
        /// </summary>
        public string CommercialCode
        {
            get
            {
                // Reading the code also rebuilds every option text, so each read runs the label
                // lookups.
                UpdateConfigLabel();
                return _CommercialCode;
            }
            set
            {
                List<string> comCode = ConfigData.ParseCommercialCode(value);
                // A code that cannot be parsed is ignored silently and keeps the current
                // configuration and message.
                if (comCode == null)
                    return;

                // Without Finders the parsed list holds an empty entry before the keys.
                if (string.IsNullOrEmpty(ConfigData.Finders) && comCode.Count > 1)
                    comCode.RemoveAt(1);

                ClearMessage();
                if (CheckConfiguration(comCode))
                {
                    this.Indexes[0] = Array.IndexOf(this.Options[0], comCode[0]);
                    for (int i = 1; i < comCode.Count; i++)
                        this.Indexes[i] = Array.IndexOf(this.Options[i], comCode[i]);

                    UpdateConfigLabel();
                }
                else
                {
                    List<string> tempMessage = new List<string>();
                    tempMessage.Add(value);
                    // A code that breaks the compatibility rules leaves the selection untouched
                    // and reports the input as a ParsingCode message.
                    SetMessage(tempMessage, string.Empty, MessageTypes.ParsingCode);
                }
            }
        }

        /// <summary>
        /// Acceso de sólo lectura al código interno (unidad).
        /// </summary>
        public string UnitCode
        {
            get
            {
                return this.ConfigData.UnitCode;
            }
        }
        public string ConfiguratorNote
        {
            get { return _config_note; }
        }

        public Tuple<List<string>, string, MessageTypes> Message
        {
            get { return _msg; }
        }
        #endregion

        #region Constructores

        /// <summary>
        /// Crea un nuevo objeto de configuración dependiendo de la unidad.
        /// </summary>
        /// <param name="unit_code">Código de la unidad.</param>
        /// <param name="unit_name">Nombre de la unidad.</param>
        /// <remarks></remarks>
        public ConfigEngine(string unit_code, string unit_name)
            : this(unit_code, unit_name, MySession.Current.showOOP)
        {
        }

        public ConfigEngine(string unit_code, string unit_name, bool showHiddenSizes)
        {
            this.isLoaded = false;
            this.loadingError = string.Empty;
            this._config_note = string.Empty;

            this._ShowHiddenSizes = showHiddenSizes;
            ClearMessage();
            PrevIndexes.Clear();
            changedList.Clear();

            // With a missing code or name the object stays unloaded and loadingError stays empty.
            if (string.IsNullOrEmpty(unit_code) | string.IsNullOrEmpty(unit_name))
                return;

            ConfigData.UnitCode = unit_code;
            ConfigData.UnitName = unit_name;

            dvTxt.Table = Aldenex.Configurator.ConfigHelpers.GetConfiguratorTable("LABEL", null); // Cargamos las etiquetas asociadas al idioma
            if (dvTxt.Table == null)
            {
                this.loadingError = "Error: localization table is null for the given language.";
                return;
            }

            if (!ConfigData.LoadUnitData(showHiddenSizes))
            {
                this.loadingError = "Code: " + unit_code + ", Name: " + unit_name + ", Error: " + ConfigData.ConfigurationError;
                return;
            }

            this._CommercialCode = string.Empty;

            this.Names.Add("size");
            this.Options.Add(ConfigData.UnitSizes.ToArray());
            // The sizes act as their own texts. UpdateConfigLabel never rewrites index 0.
            this.Texts.Add(ConfigData.UnitSizes.ToArray());
            this.Indexes.Add(0);
            this.PrevIndexes.Add(0);

            for (int i = 0; i < ConfigData.ConfigOptions.Count; i++)
            {
                this.Names.Add(ConfigData.ConfigOptions[i].name);
                this.Options.Add(ConfigData.ConfigOptions[i].options);
                this.Texts.Add(new string[this.Options[i+1].Length]);
                this.Indexes.Add(0);
                this.PrevIndexes.Add(0);
            }
            // Defaults must be loaded before the first label update so that the initial code
            // reflects the size's defaults.
            this.LoadSizeDefaults();
            this.UpdateConfigLabel();
            this._config_note = GetFieldText("note");

            this.isLoaded = true;
        } // Termina Crear Plantilla Configuración 
        
        #endregion

        #region Métodos
        // --------------------------------------------------------------------------------
        // Refresca el modelo resultante a partir de los indexes internos cambiados
        // --------------------------------------------------------------------------------
        /// <summary>
        /// Reset configuration data based on current values.
        /// </summary>
        /// <remarks></remarks>
        public void ForceDefaultOptions()
        {
            // Does nothing until a commercial code has been built, which happens only after a
            // successful load.
            if (string.IsNullOrEmpty(this._CommercialCode)) return;

            this.LoadSizeDefaults();
            this.UpdateConfigLabel();
        } //End Function ForceDefaultOptions

        /// <summary>
        /// Devuelve si es el valor recibido para la clave.
        /// </summary>
        /// <param name="configKey">Nombre de la clave.</param>
        /// <param name="configValue">Valor.</param>
        /// <returns>True si es el valor es el mismo.</returns>
        /// <remarks></remarks>
        public bool IsValue(string configKey, string configValue)
        {
            int i = this.Names.IndexOf(configKey);
            if (string.IsNullOrEmpty(this._CommercialCode) | i == -1) return false;

            return this.Indexes[i] == Array.IndexOf(this.Options[i], configValue);
        }

        public bool IsSizeLessThan(string size)
        {
            try
            {
                // Sizes are compared as integers. A size or argument that is not numeric makes
                // this and the other comparisons below return false.
                return int.Parse(this.Options[0][this.Indexes[0]]) < int.Parse(size);
            }
            catch (Exception)
            {
                return false;
            }
        }
        public bool IsSizeEqualToOrLessThan(string size)
        {
            try
            {
                return int.Parse(this.Options[0][this.Indexes[0]]) <= int.Parse(size);
            }
            catch (Exception)
            {
                return false;
            }
        }
        public bool IsSizeEqualTo(string size)
        {
            try
            {
                return int.Parse(this.Options[0][this.Indexes[0]]) == int.Parse(size);
            }
            catch (Exception)
            {
                return false;
            }
        }
        public bool IsSizeGreaterThan(string size)
        {
            try
            {
                return int.Parse(this.Options[0][this.Indexes[0]]) > int.Parse(size);
            }
            catch (Exception)
            {
                return false;
            }
        }
        public bool IsSizeEqualToOrGreaterThan(string size)
        {
            try
            {
                return int.Parse(this.Options[0][this.Indexes[0]]) >= int.Parse(size);
            }
            catch (Exception)
            {
                return false;
            }
        }
        public bool IsSizeInRange(string fromSize, string toSize)
        {
            try
            {
                int size = int.Parse(this.Options[0][this.Indexes[0]]);
                int s_from = int.Parse(fromSize);
                int s_to = int.Parse(toSize);

                return (size>=s_from && size<=s_to);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool IsSizeHidden()
        {
            return IsSizeHidden(this.Options[0][this.Indexes[0]]);
        }
        public bool IsSizeHidden(string size)
        {
            return ConfigData.UnitHiddenSizes.Contains(size);
        }
        /// <summary>
        /// Devuelve el párrafo asociado a la opción elegida de la clave.
        /// </summary>
        /// <param name="configKey">Nombre de la clave.</param>
        /// <returns>El texto descriptivo.</returns>
        /// <remarks></remarks>
        public string GetKeyDescription(string configKey)
        {
            int i = this.Names.IndexOf(configKey);
            if (i == -1) return string.Empty;

            // Skips up to the first '-' and the following space of the "option - text" form.
            return this.Texts[i][this.Indexes[i]].Substring(this.Texts[i][this.Indexes[i]].IndexOf('-') + 2);
        }

        /// <summary>
        /// Vuelve con la opción actual de la clave de configuración.
        /// </summary>
        /// <param name="configKey">Nombre de la clave.</param>
        /// <returns>La opción elegida.</returns>
        /// <remarks></remarks>
        public string GetKey(string configKey)
        {
            int i = this.Names.IndexOf(configKey);
            if (i == -1) return string.Empty;

            return this.Options[i][this.Indexes[i]];
        }

        public int GetKeyIndex(string configKey)
        {
            return this.Names.IndexOf(configKey);
        }

        /// <summary>
        /// Devuelve el listado de posibles opciones para la clave.
        /// </summary>
        /// <param name="configKey">Nombre de la clave.</param>
        /// <returns>Lista de opciones.</returns>
        /// <remarks></remarks>
        public string[] GetKeyOptionList(string configKey)
        {
            int i = this.Names.IndexOf(configKey);
            if (i == -1) return null;

            return Options[i].ToArray();
        }
        
        /// <summary>
        /// Intenta forzar la clave de configuración a la opción deseada. Sólo vuelve con éxito cuando se cumplen las restricciones de configuración y no necesita modificar alguna otra clave forzosamente.
        /// </summary>
        /// <param name="configKey">Nombre de la clave.</param>
        /// <param name="configValue">Valor deseado.</param>
        /// <returns>True si fue posible cambiar la clave.</returns>
        /// <remarks></remarks>
        public bool ForceKey(string configKey, string configValue)
        {
            int iKey = this.Names.IndexOf(configKey);
            int iValue = iKey == -1 ? -1 : Array.IndexOf(this.Options[iKey], configValue);

            if (iKey == -1 | iValue == -1) return false;


            this.Indexes[iKey] = iValue;

            if (iKey == 0)
                size_IndexChanged();
            else
                option_IndexChanged(iKey);


            // The change handlers may revert the index, so true means the option was kept.
            return this.Indexes[iKey] == iValue;
        }
        /// <summary>
        /// Intenta forzar la clave de configuración a la opción deseada. Sólo vuelve con éxito cuando se cumplen las restricciones de configuración y no necesita modificar alguna otra clave forzosamente.
        /// </summary>
        /// <param name="configKey">Nombre de la clave.</param>
        /// <param name="optionIndex">Valor índice deseado.</param>
        /// <returns>True si fue posible cambiar la clave.</returns>
        /// <remarks></remarks>
        public bool ForceKey(string configKey, int optionIndex)
        {
            int iKey = this.Names.IndexOf(configKey);
            if (iKey == -1) return false;

            if (optionIndex<0 | optionIndex >= this.Options[iKey].Length)
                return false;

            
            return ForceKey(configKey, this.Options[iKey][optionIndex]);
        }

        /// <summary>
        /// Indica si una determinada clave existe.
        /// </summary>
        /// <param name="configKey">Nombre de la clave.</param>
        /// <returns>True si existe.</returns>
        /// <remarks></remarks>
        public bool ExistKey(string configKey)
        {
            return !(this.Names.IndexOf(configKey) == -1);
        }
        
        /// <summary>
        /// Intenta cambiar la clave de configuración y ajusta en consecuencia el resto de claves si es necesario. Sólo vuelve con éxito cuando se cumplen las restricciones de configuración.
        /// </summary>
        /// <param name="configKey">Nombre de la clave.</param>
        /// <param name="configValue">Valor deseado.</param>
        /// <returns>True si fue posible cambiar la clave.</returns>
        /// <remarks></remarks>
        public bool SetKey(string configKey, string configValue)
        {
            List<string> newConfig = new List<string>();
            int i = this.Names.IndexOf(configKey);

            if (i == -1) return false;

            int v = Array.IndexOf(this.Options[i], configValue);
            if (v == -1) return false;

            this.Indexes[i] = v;

            for (int j = 0; j < this.Indexes.Count; j++)
                newConfig.Add(this.Options[j][this.Indexes[j]]);

            // A rejected option is rolled back to the last accepted one, and the message is
            // cleared in either case.
            if (!CheckConfiguration(newConfig))
                this.Indexes[i] = this.PrevIndexes[i];

            this.PrevIndexes[i] = this.Indexes[i];
            this.UpdateConfigLabel();
            this.ClearMessage();

            return (this.Indexes[i] == v);
        }
        /// <summary>
        /// Intenta cambiar la clave de configuración y ajusta en consecuencia el resto de claves si es necesario. Sólo vuelve con éxito cuando se cumplen las restricciones de configuración.
        /// </summary>
        /// <param name="configKey">Nombre de la clave.</param>
        /// <param name="optionIndex">Valor índice deseado.</param>
        /// <returns>True si fue posible cambiar la clave.</returns>
        /// <remarks></remarks>
        public bool SetKey(string configKey, int optionIndex)
        {
            int iKey = this.Names.IndexOf(configKey);
            if (iKey < 0) return false;
            if (optionIndex < 0 || optionIndex >= this.Options[iKey].Length) return false;

            return SetKey(configKey, this.Options[iKey][optionIndex]);
        }

        /// <summary>
        /// Intenta cambiar el tamaño anterior al actual en base a las restricciones de configuración. Sólo vuelve con éxito cuando se cumplen las restricciones de configuración.
        /// </summary>
        /// <param name="loopToFirst">Habilita recorrido circular de los tamaños.</param>
        /// <returns>True si fue posible cambiar la clave.</returns>
        /// <remarks></remarks>
        public bool SizePrevious(bool loopToFirst)
        {
            int iSize = this.Indexes[0] - 1;
            int iFirst = 0;

            if (iSize < iFirst) return false;
            // With loopToFirst only the adjacent smaller size is tried. Without it, sizes are
            // walked down to the first compatible one.
            if (loopToFirst) iFirst = iSize;

            List<string> newConfig = GetChosenOptions();

            for (int i = iSize; i >= iFirst; i--)
            {
                newConfig[0] = this.Options[0][i];
                if (CheckConfiguration(newConfig))
                {
                    this.Indexes[0] = i;
                    this.PrevIndexes[0] = this.Indexes[0];
                    UpdateConfigLabel();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Intenta cambiar el tamaño siguiente al actual en base a las restricciones de configuración. Sólo vuelve con éxito cuando se cumplen las restricciones de configuración.
        /// </summary>
        /// <param name="loopToLast">Habilita recorrido circular de los tamaños.</param>
        /// <returns>True si fue posible cambiar la clave.</returns>
        public bool SizeNext(bool loopToLast)
        {
            int iSize = this.Indexes[0] + 1;
            int iLast = this.Options[0].Length;

            if (iSize >= iLast) return false;
            // With loopToLast only the adjacent larger size is tried. Without it, sizes are walked
            // up to the first compatible one.
            if (loopToLast) iLast = iSize + 1;

            List<string> newConfig = GetChosenOptions();

            for (int i = iSize; i < iLast; i++)
            {
                newConfig[0] = this.Options[0][i];
                if (CheckConfiguration(newConfig))
                {
                    this.Indexes[0] = i;
                    this.PrevIndexes[0] = this.Indexes[0];
                    UpdateConfigLabel();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Indica si el valor de la clave fue cambiado por la última modificación del modelo.
        /// </summary>
        /// <param name="configKey">Name of the key.</param>
        /// <returns>True or false.</returns>
        /// <remarks></remarks>
        public bool IsKeyChanged(string configKey)
        {
            return this.changedList.Contains(configKey);
        }

        /// <summary>
        /// Obtiene el valor del índice de la opción de la clave.
        /// </summary>
        /// <param name="configKey"></param>
        /// <returns></returns>
        public int OptionIndex(string configKey)
        {
            // An unknown key gives index -1 here and throws.
            return Indexes[Names.IndexOf(configKey)];
        }
        public int OptionIndex(int index)
        {
            return Indexes[index];
        }
        public void OptionIndex(int index, int value)
        {
            // The bound is the key's text count, which always equals its option count.
            if (value >= 0 & value < Texts[index].Length)
            {
                Indexes[index] = value;
                if (index == 0)
                    this.size_IndexChanged();
                else
                    this.option_IndexChanged(index);
            }
        }
            
        /// <summary>
        /// Obtiene el índice del tamaño seleccionado.
        /// </summary>
        public int SizeIndex
        {
            get { return Indexes[0]; }
        }

        /// <summary>
        /// Devuelve el número total de tamaños.
        /// </summary>
        public int SizesNumber
        {
            get{return this.Options[0].Length;}
        }

        /// <summary>
        /// Devuelve la bandera que indica si se mostrarán los tamaños ocultos.
        /// </summary>
        public bool ShowHiddenSizes
        {
            get { return this._ShowHiddenSizes; }
        }

        /// <summary>
        /// Lee todos los valores de configuración Clave/Valor sin el tamaño
        /// </summary>
        /// <returns>Matriz de String con los valores [0] = Key ; [1] = Value</returns>
        /// <remarks></remarks>
        public string[,] ReadKeyList()
        {
            // StartIndex stays 0 when loading failed, so null here means the unit is not loaded.
            if (this.ConfigData.StartIndex == 0) return null;

            string[,] Characteristics = new string[2, this.Names.Count - 1];
            for (var i = 1; i < this.Names.Count; i++)
            {
                Characteristics[0, i - 1] = this.Names[i];
                Characteristics[1, i - 1] = this.Options[i][this.Indexes[i]];
            }

            return Characteristics;
        }

        public string[] ReadSizeList()
        {
            return this.Options[0];
        }

        /// <summary>
        /// Genera el código de búsqueda limpio de todos los directores (#) y de aquellas claves que no tienen una opción seleccionada (_).
        /// </summary>
        /// <returns></returns>
        public string ReadDbSearchVersion()
        {
            string[] tokens;

            List<string> tempData = GetChosenOptions();

            tokens = ConfigData.Finders.Split(' ');
            // Finders must have one token per key (size excluded). Otherwise an empty search
            // string is returned.
            if (tokens.Length != tempData.Count - 1) return string.Empty;

            for (int i = 0; i < tokens.Length; i++)
            {
                // '#' tokens are dropped. A token made only of '_' keeps the chosen option. Any
                // other token keeps the option only when it equals it.
                if (tokens[i] == "#" | tokens[i] == "##")
                    tempData[i + 1] = string.Empty;
                else if (tokens[i] != "_".PadLeft(tokens[i].Length, '_') & tokens[i] != tempData[i + 1])
                    tempData[i + 1] = string.Empty;
            }

            tempData[0] = "";

            // Quitamos todas las cadenas vacías de la lista de opciones
            tempData.RemoveAll(v => v == string.Empty);

            if (string.IsNullOrEmpty(ConfigData.OldSynth_Ref))
                return string.Join(" ", tempData.ToArray());

            // With an old-style reference the parts are joined without spaces and degree signs are
            // removed.
            return string.Join("", tempData.ToArray()).Replace("°", "");
        } // Termina ReadDbSearchVersion


        /// <summary>
        /// Devuelve los índices de las claves que no son directores (#).
        /// </summary>
        /// <returns></returns>
        public int[] GetDbSearchKeyIndexes()
        {
            List<int> tempData = new List<int>();
            
            string[] tokens = ConfigData.Finders.Split(' ');
            for (int i = 0; i < tokens.Length; i++)
            {
                // Indexes are counted among the keys only, starting at 0 and excluding the size.
                if (!tokens[i].StartsWith("#")) tempData.Add(i);
            }

            return tempData.ToArray();
        } // Termina GetDbSearchKeyIndexes

        /// <summary>
        /// Devuelve las claves (posible código comercial) seleccionadas.
        /// </summary>
        /// <returns></returns>
        public List<string> GetChosenOptions()
        {
            List<string> tempData = new List<string>();

            for (int i = 0; i < this.Indexes.Count; i++)
                tempData.Add(this.Options[i][this.Indexes[i]]);

            return tempData;
        } // Termina GetChosenOptions

        #region Privados

        // --------------------------------------------------------------------------------
        // Refresca la clave de configuración cuando el tamaño cambia
        // --------------------------------------------------------------------------------
        private void size_IndexChanged()
        {
            if (this.Indexes[0] == -1)
                return;

            this.changedList.Add(this.Names[0]);

            List<string> newConfig = GetChosenOptions();
            newConfig[0] = this.Options[0][this.Indexes[0]];

            // When the options chosen so far are not valid for the new size, all of them are reset
            // to that size's defaults.
            if (!CheckConfiguration(newConfig))
                LoadSizeDefaults();

            this.UpdateConfigLabel();
        } //End Function cbm_Size_IndexChanged

        // --------------------------------------------------------------------------------
        // Refresca la clave de configuración cuando otra clave cambia
        // --------------------------------------------------------------------------------
        private void option_IndexChanged(int index)
        {
            // An accepted option becomes the new rollback point. A rejected one is restored from
            // PrevIndexes.
            if (UpdateConfiguration(this.Names[index], this.Indexes[index]))
                this.PrevIndexes[index] = this.Indexes[index];
            else
                this.Indexes[index] = this.PrevIndexes[index];

            UpdateConfigLabel();
        } //Termina opciones_IndexChanged

        // --------------------------------------------------------------------------------
        // Carga los valores por defecto
        // --------------------------------------------------------------------------------
        private void LoadSizeDefaults()
        {
            changedList.Clear();
            ClearMessage();

            for (int i = 1; i < this.Names.Count; i++)
                this.Indexes[i] = ConfigData.DefaultValue(this.Indexes[0], i - 1);

            // Rollback points are reset to the defaults, which is also why the changed list is
            // cleared above.
            this.PrevIndexes = Indexes.ToList();
        } //Termina cbm_Size_IndexChanged
        
        /// <summary>
        /// Vuelve con el texto de la clave de configuración consultada en el lenguaje seleccionado.
        /// </summary>
        /// <param name="configKey">Nombre de la clave.</param>
        /// <returns>El nombre de la clave.</returns>
        /// <remarks></remarks>
        public string GetFieldText(string configKey)
        {
            return GetFieldText(configKey, string.Empty);
        }
        /// <summary>
        /// Vuelve con el texto del valor de la clave de configuración consultada en el lenguaje seleccionado.
        /// </summary>
        /// <param name="configKey">Nombre de la clave.</param>
        /// <param name="configValue">Valor de la clave.</param>
        /// <returns>El nombre de la clave.</returns>
        /// <remarks></remarks>
        public string GetFieldText(string configKey, string configValue)
        {
            // Texts are looked up by unit code with ".UE" removed, so both code variants share the
            // same labels.
            string strFiltro = "Code='" + ConfigData.UnitCode.Replace(".UE", "") + "' AND Item='" + configKey + "' AND Option='" + configValue +"'";
            string fieldText = string.Empty;

            #region Existe specialLabel en la base de datos para el Code pasado...
            dvTxt.RowFilter = strFiltro;
            // Sorting by OnlyIF puts rows with an empty condition first. The reverse loop below
            // therefore tries conditional rows before unconditional ones.
            dvTxt.Sort = "OnlyIF ASC";
            switch (dvTxt.Count)
            {
                #region CASO 0: No se encuentra el texto -> Buscar un texto por defecto pasando un Code vacío
                // When the unit has no text, a row with an empty Code acts as the generic default.
                case 0:
                    strFiltro = "Code='' AND Item='" + configKey + "' AND Option='" + configValue + "'";
                    dvTxt.RowFilter = strFiltro;
                    if (dvTxt.Count != 0)
                        fieldText = dvTxt[0]["Text"].ToString();
                    break;
                #endregion

                #region CASO 1: Se encuentra una sola opción.
                case 1:
                    fieldText = dvTxt[0]["Text"].ToString();
                    break;
                #endregion

                #region CASO 2 o mayor: Hay varias especificaciones.
                default:
                    bool bDefault = true;

                    bool bMatch = true;
                    string strOnlyIF = string.Empty;

                    //Recorremos en orden inverso la lista, es decir, por el final
                    try
                    {
                        List<string> lstOptions;
                        List<string> lstFilter;
                        for (int i = dvTxt.Count - 1; i >= 0; i--)
                        {
                            strOnlyIF = dvTxt[i]["OnlyIF"].ToString();

                            if (string.IsNullOrEmpty(strOnlyIF))
                            {
                                // An unconditional row only gives a candidate text. A later row
                                // (lower index) overwrites it, and a matching conditional row ends
                                // the loop with its own text.
                                fieldText = dvTxt[i]["Text"].ToString();
                            }
                            else 
                            {
                                bDefault = false;
                                lstOptions = GetChosenOptions();
                                // A leading '#' in the condition stands for the current size, so
                                // the condition can be parsed like a commercial code.
                                if (strOnlyIF.StartsWith("#")) 
                                    strOnlyIF = strOnlyIF.Replace("#", lstOptions[0]);
                                
                                lstFilter = ConfigData.ParseCommercialCode(strOnlyIF);

                                // Me aseguro que el código inicia con el mismo UnitName_Size
                                if (lstOptions[0] == lstFilter[0])
                                {
                                    bMatch = true;
                                    // Vamos comparando cada clave con el filtro
                                    for (int j = 1; j < lstOptions.Count; j++)
                                    {
                                        // A run of dots as long as the option acts as a wildcard
                                        // for that key.
                                        if (lstFilter[j] != ".".PadLeft(lstOptions[j].Length, '.'))
                                        {
                                            bMatch = (lstFilter[j] == lstOptions[j]);
                                            if (!bMatch) break;
                                        }
                                    }
                                    if (bMatch)
                                    {
                                        fieldText = dvTxt[i]["Text"].ToString();
                                        break;
                                    }

                                }
                            }
                        } // Termina For

                    }
                    catch
                    {
                        // Any failure while evaluating the conditions is handled as if there were
                        // no conditional rows.
                        bDefault = true;
                    }

                    // No cumple ningún requisito y no tiene especificación por defecto
                    if (bDefault)
                        return "txt+1";
                    // Reaching here with bDefault still true means that every row lacked a
                    // condition, or that evaluation failed. In that case the fixed text "txt+1" is
                    // returned instead of fieldText.
                    break;
                #endregion
            }
            #endregion

            #region Conversiones de unidades. Adaptar las cadenas de los textos a las unidades seleccionadas por el usuario
            // A parse or conversion failure leaves the text as converted so far, without raising
            // an error.
            try
            {
                // Conversion happens only when both air and water temperatures use the target
                // unit. With mixed settings, texts keep their original units.
                if (fieldText.Contains("°F") && MySession.Current.AppSystem.AirTemperature == Unit.Temperature.Celsius && MySession.Current.AppSystem.WaterTemperature == Unit.Temperature.Celsius) 
                {    foreach (Match strValue in Regex.Matches(fieldText, @"\s[\+-]*\d+\.*\d*\s*°F"))
                    {
                        // A match needs whitespace before the number, so a temperature at the very
                        // start of the text is not converted. Numbers are parsed with the
                        // invariant culture, so the decimal point must be '.'.
                        Unit value = Generic.ConvertTo(double.Parse(strValue.Value.Replace("°F", "").Trim(), CultureInfo.InvariantCulture), Unit.Temperature.Fahrenheit, Unit.Temperature.Celsius); 
                        // Replace swaps every copy of the matched text, so a repeated value is
                        // converted in one pass.
                        fieldText = fieldText.Replace(strValue.Value, " " + value.ToString(true));
                    }
                } 
                
                // Mirrors the block above for °C texts when both settings are Fahrenheit.
                if (fieldText.Contains("°C") && MySession.Current.AppSystem.AirTemperature == Unit.Temperature.Fahrenheit && MySession.Current.AppSystem.WaterTemperature == Unit.Temperature.Fahrenheit)
                {    foreach (Match strValue in Regex.Matches(fieldText, @"\s[\+-]*\d+\.*\d*\s*°C"))
                    {
                        Unit value = Generic.ConvertTo(double.Parse(strValue.Value.Replace("°C", "").Trim(), CultureInfo.InvariantCulture), Unit.Temperature.Celsius, Unit.Temperature.Fahrenheit);
                        fieldText = fieldText.Replace(strValue.Value, " " + value.ToString(true));
                    }
                }
            }
            catch (Exception)
            {
            }
            #endregion

            return fieldText;
        } // Termina GetFieldText

        private void ClearMessage()
        {
            SetMessage(new List<string>(), string.Empty, MessageTypes.None);
        }

        private void SetMessage(List<string> text, string message, MessageTypes type)
        {
            this._msg = new Tuple<List<string>, string, MessageTypes>(text, message, type);
        }

        /// <summary>
        /// Actualiza el código comercial basándose en las selecciones de usuario. Vuelve a componer los textos de las claves de configuración a partir de su posible código.
        /// </summary>
        private void UpdateConfigLabel()
        {
            // Column | unit name + size
            this._CommercialCode = this.ConfigData.UnitName + this.Options[0][this.Indexes[0]];

            // Without Finders the code is the name, the size and only the first key's option. With
            // Finders every key's option is appended with no separator.
            for (int i = 1; i < this.Indexes.Count; i++)
            {
                this._CommercialCode += this.Options[i][this.Indexes[i]];
                if (this.ConfigData.Finders.Length == 0) break;
            }

            if (string.IsNullOrEmpty(this.ConfigData.Finders))
                this._CommercialCode = this._CommercialCode.Replace("°", string.Empty);

            // Crea las cadenas explicativas para cada clave de configuración
            for (int i = 1; i < this.Options.Count; i++)
            {
                // Every option text of every key is rebuilt on each call, one GetFieldText lookup
                // per option. The result has the form "option - text", which GetKeyDescription
                // relies on.
                for (int j = 0; j < this.Options[i].Length; j++)
                    this.Texts[i][j] = this.Options[i][j] + " - " + GetFieldText(this.Names[i], this.Options[i][j]);
            }
        } // Termina UpdateConfigLabel

        /// <summary>
        /// Gets the key index inside the configuration key list.
        /// </summary>
        /// <param name="configKey">Key to look.</param>
        /// <returns>Index of the key.</returns>
        private int GetPairIndex(string configKey)
        {
            int iInit = 0;
            // The Substring length is the colon position minus the prefix length. For example,
            // "+Fan:H" gives start 1 and colon at 4, so length 3 and name "Fan".
            int iEnd = configKey.Length;

            if (configKey.StartsWith("+") || configKey.StartsWith("-"))
                iInit = 1;
            if (configKey.Contains(":"))
                iEnd = configKey.IndexOf(":") - iInit;
            
            // Returns -1 for an unknown name. The callers use the result directly as a list index.
            return Names.IndexOf(configKey.Substring(iInit, iEnd));
        }

        /// <summary>
        /// Gets the key name inside the configuration key list.
        /// </summary>
        /// <param name="pairKey">Key to look.</param>
        /// <returns>Name of the key.</returns>
        private string GetPairName(string pairKey)
        {
            int iInit = 0;
            int iEnd = pairKey.Length;

            if (pairKey.StartsWith("+") || pairKey.StartsWith("-"))
                iInit = 1;
            if (pairKey.Contains(":"))
                iEnd = pairKey.IndexOf(":") - iInit;

            return pairKey.Substring(iInit, iEnd);
        }

        /// <summary>
        /// Gets the key value inside the configuration key list.
        /// </summary>
        /// <param name="pairKey">Key to look.</param>
        /// <returns>Value of the key.</returns>
        private string GetPairValue(string pairKey)
        {
            if (!pairKey.Contains(":")) return string.Empty;

            // Everything after the first colon, so "Fan:H|C" yields "H|C", and the '|'
            // alternatives stay in the value.
            return pairKey.Substring(pairKey.IndexOf(":") + 1);
        }

        /// <summary>
        /// Checks the changed key against the size pairs and updates the indexes if it is allowed.
        /// </summary>
        /// <param name="configKey">Changed key.</param>
        /// <returns>True if the change is allowed.</returns>
        private bool UpdateConfiguration(string configKey, int valueIndex)
        {
            List<string> newConfig = GetChosenOptions();
            
            ClearMessage();

            Tuple<List<string>, int, string> tplMessage;
            // The key is checked in "Name:Option" form, the same form the rule tokens use.
            string keyToCheck = configKey + ":" + this.GetKey(configKey);
            string strMessage = string.Empty;
            // 1. Camprueba si el tamaño y opción cumplen las condiciones del tamaño
            tplMessage = CheckPairs(newConfig, keyToCheck);
            if (tplMessage.Item1.Count == 0)
            {
                // Dejamos pasar el mensaje informativo
                ClearMessage();
            }
            else
            {
                if(tplMessage.Item1.Contains("size"))
                {
                    List<string> tempMessage = new List<string>();
                    tempMessage.Add(GetFieldText(GetPairName(keyToCheck)) + " (" + GetPairValue(keyToCheck) + ")");
                    SetMessage(tempMessage, string.Empty, MessageTypes.IncompatibleSize);
                    return false;
                }
                else 
                {
                    List<string> tempMessage = new List<string>();
                    tempMessage.Add(GetFieldText(GetPairName(keyToCheck)) + " (" + GetPairValue(keyToCheck) + ")");

                    strMessage = string.Empty;
                    foreach (string messageOptions in tplMessage.Item1)
                    {
                        // Intenta unir
                        if (strMessage.Length > 0) strMessage += ", ";
                        strMessage += GetFieldText(GetPairName(messageOptions)) + " (" + GetPairValue(messageOptions) + ")";
                    }
                    tempMessage.Add(strMessage);
                    SetMessage(tempMessage, tplMessage.Item3, tplMessage.Item2 == 0 ? MessageTypes.IncompatibleOption : MessageTypes.Warning);
                    if (tplMessage.Item2 == 0)
                        return false;
                }
            }

            // Only keys whose option differs from the last accepted index are recorded as changed.
            // PrevIndexes is then synced, so the next change compares against this state.
            changedList.Clear();
            //2. Actualiza
            this.Indexes[0] = Array.IndexOf(this.Options[0], newConfig[0]);
            for (int i = 1; i < newConfig.Count; i++)
            {
                if(this.PrevIndexes[i] != Array.IndexOf(this.Options[i], newConfig[i]))
                    this.changedList.Add(this.Names[i]);
                
                this.Indexes[i] = Array.IndexOf(this.Options[i], newConfig[i]);
                this.PrevIndexes[i] = Array.IndexOf(this.Options[i], newConfig[i]);
            }

            return true;
        }

        /// <summary>
        /// Comprueba la integridad del model actual respecto a la nueva opción elegida y sus dependencias.
        /// </summary>
        /// <param name="newConfig">Nuevo código de configuración.</param>
        /// <returns>True si es compatible.</returns>
        /// <remarks></remarks>
        public bool CheckConfiguration(List<string> newConfig)
        {
            // A size that is not in the list makes the configuration invalid before any rules are
            // looked up.
            if (Array.IndexOf(this.Options[0], newConfig[0]) == -1) return false; // Tamaño incorrecto

            string keyToCheck;

            // 2. Mira si las condiciones entre el resto de claves son válidas
            for (int i = 1; i < newConfig.Count; i++)
            {
                // Busca las claves que hacen de par en el array de tamaño en cuestión. Es decir, combinaciones
                // incompatibles con un tamaño específico.

                if (Array.IndexOf(this.Options[i], newConfig[i]) == -1) return false;

                keyToCheck = this.Names[i] + ":" + newConfig[i];

                // Every key is checked in turn against the rules of the new size. The first
                // conflict rejects the whole configuration.
                if (CheckPairs(newConfig, keyToCheck).Item1.Count > 0) return false;
            }

            return true;
        }

        /// <summary>
        /// Comprueba la integridad del model actual respecto a la nueva opción elegida y sus dependencias.
        /// </summary>
        /// <param name="newConfig">Nuevo código de configuración.</param>
        /// <returns>True si es compatible.</returns>
        /// <remarks></remarks>
        public bool SetConfiguration(List<string> newConfig)
        {
            // Returns false when the configuration breaks the rules, and then leaves the current
            // selection unchanged.
            if (newConfig == null) return false;

            if (CheckConfiguration(newConfig))
            {
                this.Indexes[0] = Array.IndexOf(this.Options[0], newConfig[0]);
                for (int i = 1; i < newConfig.Count; i++)
                    this.Indexes[i] = Array.IndexOf(this.Options[i], newConfig[i]);

                this.UpdateConfigLabel();
                return true;
            }

            return false;
        } // Termina SetConfiguration

        /// <summary>
        /// Comprueba la integridad del model actual respecto a la nueva opción elegida y sus dependencias.
        /// </summary>
        /// <param name="newConfiguration">Nuevo código de configuración.</param>
        /// <param name="newMapKey">Clave a comprobar.</param>
        /// <returns>Lista de claves incompatibles, tipo y mensaje.</returns>
        /// <remarks></remarks>
        private Tuple<List<string>, int, string> CheckPairs(List<string> newConfiguration, string newMapKey)
        {
            List<string> lstTempReturn = new List<string>();
            List<Tuple<string, int, string>> tempMaps;
            Tuple<List<string>, int, string> tplReturn = new Tuple<List<string>, int, string>(new List<string>(), 0, string.Empty);

            // The size table has one rule list per size, in the same order as the size options, so
            // the size's option index selects the rules. A size with no rules, or an empty key,
            // yields an empty conflict list, which means compatible.
            if (ConfigData.SizePairs[Array.IndexOf(this.Options[0], newConfiguration[0])].Count == 0 || string.IsNullOrEmpty(newMapKey)) return new Tuple<List<string>, int, string>(new List<string>(), 0, string.Empty);

            // Rules are picked when their text contains the key name as a substring, so a name
            // that is part of another key's name also picks up that key's rules.
            tempMaps = ConfigData.SizePairs[Array.IndexOf(this.Options[0], newConfiguration[0])].FindAll(o => 
            {
                return o.Item1.Contains(GetPairName(newMapKey));
            });

            if (tempMaps.Count == 0) return new Tuple<List<string>, int, string>(new List<string>(), 0, string.Empty);

            // A rule made of a single token equal to the key (for example "Fan:H") bans that
            // option for the whole size. The caller receives the marker "size" instead of a list
            // of conflicting keys.
            if (tempMaps.Find(o =>
            {
                return o.Item1.Contains(newMapKey) && (o.Item1.Trim().Split(' ')).Length == 1;
            }) != null)
            {
                List<string> tempList = new List<string>();
                tempList.Add("size");

                return new Tuple<List<string>, int, string>(tempList, 0, string.Empty);
            }

            // Plain tokens are conditions that must all match the configuration. A token starting
            // with '+' requires its value and one starting with '-' forbids it. When one of these
            // is broken, every token of the rule that does not contain the checked key's name is
            // listed as a conflict, together with its current value.
            foreach (Tuple<string, int, string> maps in tempMaps)
            {
                string[] keys = maps.Item1.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                bool blnCumplePar = false;
                foreach (string key in keys)
                {
                    if (key.StartsWith("+"))
                    {
                        // When the value lists alternatives joined by '|' and the current option
                        // is not among them, the rest of this rule's tokens are skipped.
                        if (key.Contains("|") && !GetPairValue(key).Contains(newConfiguration[GetPairIndex(key)])) break;

                        if (!GetPairValue(key).Split('|').Contains(newConfiguration[GetPairIndex(key)]))
                        {
                            foreach (string action in keys.Where(o => { return !o.Contains(GetPairName(newMapKey)); }))
                            {
                                lstTempReturn.Add(GetPairName(action) + ":" + newConfiguration[GetPairIndex(action)]);
                            }
                        }
                    }
                    else if (key.StartsWith("-"))
                    {
                        if (key.Contains("|") && !GetPairValue(key).Contains(newConfiguration[GetPairIndex(key)])) break;

                        if (GetPairValue(key).Split('|').Contains(newConfiguration[GetPairIndex(key)]))
                        {
                            foreach (string action in keys.Where(o => { return !o.Contains(GetPairName(newMapKey)); }))
                            {
                                lstTempReturn.Add(GetPairName(action) + ":" + newConfiguration[GetPairIndex(action)]);
                            }
                        }
                    }
                    else
                    {
                        // A failed plain condition makes the whole rule inapplicable, so any
                        // conflicts gathered from it are discarded.
                        if (!GetPairValue(key).Split('|').Contains(newConfiguration[GetPairIndex(key)]))
                        {
                            blnCumplePar = false;
                            lstTempReturn.Clear();
                            break;
                        }
                        else
                        {
                            blnCumplePar = true;
                        }
                    }
                }

                // A rule is reported only when at least one plain condition held and there are
                // conflicts. The first such rule wins and supplies its type (0 = blocking) and its
                // message.
                if (blnCumplePar && lstTempReturn.Count > 0)
                {
                        tplReturn = new Tuple<List<string>, int, string>(lstTempReturn, maps.Item2, maps.Item3);   
                        break;
                }
            }

            return tplReturn;
        } 
        #endregion Privados

        #endregion Métodos
    } // Finaliza Class ConfigEngine
} // Finaliza Namespace zentaVio
