/*
 * Builds a WinForms panel of labelled combo boxes, one per configuration key of a ConfigEngine,
 * and keeps that panel and the engine in step. The constructor loads the engine from a unit code
 * and adds one panel with a label and a combo box per key, plus an optional note. When the user
 * changes a combo, the engine validates the choice, every combo is repopulated from the engine's
 * state, and OptionChanged is raised if the choice held. Most public members forward to the
 * engine, and the ones that change it call ReCheck so the combos show the engine's new state. The
 * supressEvent flag stops the repopulation from re-entering the selection handler.
 */
using MetroFramework;
using MetroFramework.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Aldenex.Configurator;

namespace Magellano.Tools
{
    public class ConfigBuilder : UserControl
    {
        /// <summary>
        /// Null when the constructor got a null or empty unit code, because no engine is created in
        /// that case.
        /// </summary>
        public ConfigEngine engine;
        /// <summary>
        /// Set to true while code assigns SelectedIndex during repopulation, so
        /// ComboOption_SelectedIndexChanged returns at once instead of treating that assignment as
        /// a user choice.
        /// </summary>
        private bool supressEvent = false;
        /// <summary>
        /// Holds one combo per entry of engine.Names, in the same order, so a key index from the
        /// engine is also an index into this list.
        /// </summary>
        private List<MetroComboBox> cfgControls;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Raised after an accepted user choice with the key, option code and index, and by ReCheck
        /// with an empty OptionArgs.
        /// </summary>
        public event EventHandler<OptionArgs> OptionChanged;
        /// <summary>
        /// Write-only; when false, the selection handler shows no message boxes and skips all
        /// engine message handling.
        /// </summary>
        public bool Verbose
        {
            set
            {
                _Verbose = value;
            }
        }
        /// <summary>
        /// The stored value decides whether a user pick goes through engine validation or is
        /// written straight into engine.Indexes; setting it also passes the value to the engine
        /// when one exists.
        /// </summary>
        public bool BindToMatches
        {
            get
            {
                return _BindMatches;
            }
            set
            {
                _BindMatches = value;
                if (engine != null)
                    engine.BindToMatches=value;
            }
        }

        public bool ShowSizes
        {
            get
            {
                return _ShowSizes;
            }
            set
            {
                _ShowSizes = value;
                // cfgControls is only created when the engine loaded, so on a failed load this
                // setter only stores the value.
                if (cfgControls != null && cfgControls.Count > 0 && engine.GetKeyIndex("size")!=-1)
                {                         
                    // The combo's parent is its item panel, so this hides or shows both the label
                    // and the combo of the size key.
                    cfgControls[engine.GetKeyIndex("size")].Parent.Visible = value;
                }
            }
        }

        public string UnitName
        {
            get; private set;
        }

        private Boolean _HidePlumbing = false;
        /// <summary>
        /// True unless it was last set to false; a set changes nothing when the engine has no key
        /// named exactly "plumbing".
        /// </summary>
        public bool ShowHydronicKit
        {
            get
            {
                return !_HidePlumbing;
            }
            set
            {
                if (engine.Names.Contains("plumbing"))
                {
                    _HidePlumbing = !value;
                    for (int i=0; i<engine.Names.Count; i++)
                    {
                        // Substring match, so every key whose name contains "plumbing" has its
                        // panel hidden or shown, not only the exact one.
                        if (engine.Names[i].Contains("plumbing"))
                            cfgControls[i].Parent.Visible = value;
                    }
                }
            }
        }
        /// <summary>
        /// Returns how many options the named key has, or 0 when the engine does not know the key.
        /// </summary>
        public int GetHydronicKitCount(string hydroKitName)
        {
            int kindex = engine.GetKeyIndex(hydroKitName);
            if (kindex < 0) return 0;
            return engine.Options[kindex].Length;
        }
        public bool ShowHiddenSizes
        {
            get
            {
                if (!engine.isLoaded) return false;
                return engine.ShowHiddenSizes;
            }
            // ReCheck repopulates the size combo so hidden sizes appear or disappear at once.
            set
            {
                engine.ShowHiddenSizes = value;
                ReCheck();
            }
        }

        public bool IsCurrentSizeHidden
        {
            get
            {
                // Returns false when no engine is loaded or the configuration has no size key;
                // otherwise it reads the Hidden flag of the size currently chosen.
                if (!engine.isLoaded || engine.ConfigData.GetKey("size") == -1) return false;
                return engine.ConfigData.UnitSizes[engine.OptionIndex("size")].Hidden;
            }
        }

        public bool IsCurrentSizeSelectable
        {
            get
            {
                if (!engine.isLoaded || engine.ConfigData.GetKey("size") == -1) return false;
                return engine.ConfigData.UnitSizes[engine.OptionIndex("size")].Selectable;
            }
        }

        private bool _Verbose = true;
        private bool _BindMatches = true;
        private bool _ShowSizes = true;

        /// <summary>
        /// With a null or empty code, only the empty control is set up; if the engine fails to
        /// load, the error is logged and no table or combos are created.
        /// </summary>
        public ConfigBuilder(string unitCode)
        {
            InitializeComponent();
            this.BackColor = Color.White;
            this.AutoSize = true;
            if (string.IsNullOrEmpty(unitCode)) return;
            engine = new ConfigEngine(unitCode);
            if (!engine.isLoaded)
            {
                Logger.WriteLine("Configuration error: " + engine.loadingError,true);
                return;
            }
            UnitName = engine.UnitName;
            cfgControls = new List<MetroComboBox>();
            TableLayoutPanel table = new TableLayoutPanel();
            table.Name = "cfg_table";
            table.Dock = DockStyle.Fill;
            table.AutoSize = true;
            table.ColumnCount = 1;
            table.RowCount = 1;
            table.CellBorderStyle = TableLayoutPanelCellBorderStyle.None;
            table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.Controls.Add(table);

            // Raised for the whole build and lowered only after every combo has been filled.
            supressEvent = true;
            engine.ReloadConfigurationTexts();
            foreach (var nam in engine.Names)
            {
                Panel pan_item = new Panel();
                Label lab_item = new Label();
                MetroComboBox cbo_item = new MetroComboBox();
                pan_item.Name = "pan_" + nam;
                // The table's width is read here while it is still new, so this is only a starting
                // width; the left and right anchors then stretch the panel with its cell.
                pan_item.Width = table.Width;
                pan_item.Anchor = AnchorStyles.Left | AnchorStyles.Right;
                lab_item.Name = "lab_" + nam;
                lab_item.Location = new Point(3, 0);
                lab_item.AutoSize = true;
                lab_item.ForeColor = Color.SteelBlue;
                lab_item.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point);
                lab_item.Text = engine.GetFieldText(nam);
                cbo_item.Name = "cbo_" + nam;
                cbo_item.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                // Places the combo just below the label, 8 pixels in from the left and 16 pixels
                // narrower than the panel.
                cbo_item.Location = new Point(8, lab_item.Height);
                cbo_item.Width = pan_item.Width - 16;
                // The combo's name must already be "cbo_" plus the key here, because
                // PopulateComboBox finds the key from that name.
                PopulateComboBox(cbo_item);
                cfgControls.Add(cbo_item);
                // The 12 pixels give a gap below the combo, e.g. a 16-pixel label and a 29-pixel
                // combo make a 57-pixel panel.
                pan_item.Height = lab_item.Height + 12 + cbo_item.Height;
                pan_item.Controls.Add(lab_item);
                pan_item.Controls.Add(cbo_item);
                // Handlers are attached only after the first fill, so building the list triggers
                // none of them.
                cbo_item.SelectedIndexChanged += ComboOption_SelectedIndexChanged;
                cbo_item.DropDown += ComboOption_DropDown;
                cbo_item.DropDownClosed += ComboOption_DropDownClosed;
                table.Controls.Add(pan_item);
            }

            if (!string.IsNullOrEmpty(engine.ConfiguratorNote))
            {
                Label lab_note = new Label();
                lab_note.Name = "lab_note";
                lab_note.AutoSize = true;
                lab_note.Dock = DockStyle.Fill;
                lab_note.Padding = new Padding(7);
                // The note is passed through Common.ResX before display and is added as the last
                // control of the table.
                lab_note.Text = Common.ResX(engine.ConfiguratorNote);
                lab_note.Font = new Font(lab_note.Font, FontStyle.Bold);
                lab_note.Margin = new Padding(0, 4, 0, 12);
                table.Controls.Add(lab_note);
            }
                      
            supressEvent = false;
            Resize += ConfigBuilder_Resize;
        }
        /// <summary>
        /// Returns the engine's text for the option currently chosen for the key in the given
        /// language, or null when the key is unknown.
        /// </summary>
        public string GetField(string configKey, string language)
        {
            int keyIndex=engine.Names.IndexOf(configKey);
            if (keyIndex == -1) return null;
            return engine.GetFieldText(configKey, engine.Options[keyIndex][engine.Indexes[keyIndex]], language);
        }
        /// <summary>
        /// Gives one pair per key in engine order: Item1 is the engine text for the key with "-" in
        /// place of an option, and Item2 is the chosen option code followed by " - " and its
        /// description, e.g. "A - Standard", or just "A" when the description is empty.
        /// </summary>
        public List<Tuple<string, string>> GetFields(string language = null)
        {
            List<Tuple<string, string>> ret = new List<Tuple<string, string>>();
            Tuple<string, string> _subtitle;
            for (int i=0; i<engine.Names.Count; i++)
            {
                string description = engine.GetFieldText(engine.Names[i], engine.Options[i][engine.Indexes[i]], language);
                _subtitle = new Tuple<string, string>(engine.GetFieldText(engine.Names[i], "-", language), engine.Options[i][engine.Indexes[i]] + (string.IsNullOrEmpty(description)?"":" - "+description));
                ret.Add(_subtitle);
            }
            return ret;
        }

        /// <summary>
        /// The table is the only control added to this control, so it is the last one; the note,
        /// when present, is the last control in the table.
        /// </summary>
        private void ConfigBuilder_Resize(object sender, EventArgs e)
        {
            if (Controls[Controls.Count - 1] is TableLayoutPanel tbl && tbl.Controls.Count>0)
            {
                if (tbl.Controls[tbl.Controls.Count - 1] is Label lab_note)
                lab_note.MaximumSize = new Size(tbl.Width - 16, 0);
            }
        }

        /// <summary>
        /// Refills one combo from the engine's texts for the key named in the combo's name, then
        /// selects the engine's current index, which discards any pick the engine did not keep.
        /// </summary>
        private void PopulateComboBox(ComboBox cbo_item)
        {
            int kindex = engine.Names.IndexOf(cbo_item.Name.Replace("cbo_", ""));
            cbo_item.SuspendLayout();
            cbo_item.Items.Clear();                      
            // Only the size key gets per-entry handling; every other key copies its texts as they
            // are.
            if (kindex == engine.GetKeyIndex("size"))
            {
                for (int i = 0; i < engine.Texts[kindex].Length; i++)
                {
                    // A hidden size is listed with the discontinued suffix only while
                    // ShowHiddenSizes is on and is otherwise left out; a size that cannot be
                    // selected also gets the not-selectable suffix.
                    if (engine.ShowHiddenSizes && engine.ConfigData.UnitSizes[i].Hidden)
                        cbo_item.Items.Add(engine.Texts[kindex][i] + "   " + valnoLio.LocMain.Discontinued_Documentation);
                    else if (!engine.ConfigData.UnitSizes[i].Hidden)
                        cbo_item.Items.Add(engine.Texts[kindex][i]);
                    if (!engine.ConfigData.UnitSizes[i].Selectable)
                        cbo_item.Items[i] = cbo_item.Items[i]?.ToString() + "   " + valnoLio.LocMain.NotSelectable;
                }
            }
            else
                cbo_item.Items.AddRange(engine.Texts[kindex]);
            
            // Assigning SelectedIndex raises SelectedIndexChanged, which is why every caller sets
            // supressEvent around this method.
            cbo_item.SelectedIndex = engine.Indexes[kindex];
            cbo_item.ResumeLayout();
        }

         //Propriety Methods

        public string CommercialCode
        {
            get
            {
                return engine.CommercialCode;
            }
            // The engine takes the new code and ReCheck refreshes every combo and raises
            // OptionChanged.
            set
            {
                engine.CommercialCode = value;
                ReCheck();
            }
        }

        public string GenericModel
        {
            get
            {
                return engine.GenericModel;
            }
        }

        public string[] Finders
        {
            get
            {
                return engine.Finders;
            }
        }

        public string[] NominalDataKeys
        {
            get
            {
                return engine.NominalDataKeys;
            }
        }

        public bool UnitRatePartial
        {
            get
            {
                return engine.UnitRatePartial;
            }
        }

        public double UnitRateIta
        {
            get
            {
                return engine.UnitRateIta;
            }
        }

        public double UnitRateExp
        {
            get
            {
                return engine.UnitRateExp;
            }
        }

        public double[] UnitRates
        {
            get
            {
                return engine.UnitRates;
            }
        }

        public double[] UnitSplittedItaRates
        {
            get
            {
                return engine.UnitSplittedItaRates;
            }
        }

        public double[] UnitSplittedExpRates
        {
            get
            {
                return engine.UnitSplittedExpRates;
            }
        }

       public string UnitCode
        {
            get
            {
                return engine.UnitCode;
            }
        }

        public int OptionIndex(string configKey)
        {
            return engine.OptionIndex(configKey);
        }

        /// <summary>
        /// Setting by key name or by position goes to the engine and then runs ReCheck; reading by
        /// position reads engine.Indexes directly.
        /// </summary>
        public void OptionIndex(string configKey,int value)
        {
            engine.OptionIndex(configKey, value);
            ReCheck();
        }

        public int OptionIndex(int index)
        {
            return engine.Indexes[index];
        }

        public void OptionIndex(int index, int value)
        {
            engine.OptionIndex(index, value);
            ReCheck();
        }

        public int SizeIndex
        {
            get
            {
                return engine.SizeIndex;
            }
        }

        public int SizesNumber
        {
            get
            {
                return engine.SizesNumber;
            }
        }

        public bool IsThisSizeHidden
        {
            get
            {
                return engine.IsThisSizeHidden;
            }
        }

        public void ForceDefaultOptions()
        {
             engine.ForceDefaultOptions();
             ReCheck();
        }

        public string[,] ReadKeyList()
        {
            return engine.ReadKeyList();
        }

        public string[] ReadSizeList()
        {
            return engine.ReadSizeList();
        }

        public bool IsValue(string configKey,string configValue)
        {
            return engine.IsValue(configKey, configValue);
        }

        public bool IsSizeLessThan(string size)
        {
            return engine.IsSizeLessThan(size);
        }

        public bool IsSizeEqualToOrLessThan(string size)
        {
            return engine.IsSizeEqualToOrLessThan(size);
        }

        public bool IsSizeEqualTo(string size)           
        {
            return engine.IsSizeEqualTo(size);
        }

        public bool IsSizeGreaterThan(string size)           
        {
            return engine.IsSizeGreaterThan(size);
        }

        public bool IsSizeEqualToOrGreaterThan(string size)
        {
            return engine.IsSizeEqualToOrGreaterThan(size);
        }

        public bool IsSizeInRange(string fromSize, string toSize)
        {
            return engine.IsSizeInRange(fromSize, toSize);
        }

        public bool IsSizeHidden()
        {
            return engine.IsSizeHidden();
        }

        public bool IsSizeHidden(String size)
        {
            return engine.IsSizeHidden(size);
        }

        public string GetKeyDescription(string configKey)
        {
            return engine.GetKeyDescription(configKey);
        }

        public string GetKey(string configKey)
        {
            return engine.GetKey(configKey);
        }

        public int GetKeyIndex(string configKey)
        {
            return engine.GetKeyIndex(configKey);
        }

        public string[] GetKeyOptionList(string configKey)
        {
            return engine.GetKeyOptionList(configKey);
        }

        /// <summary>
        /// Both ForceKey overloads return the engine's result but run ReCheck either way, so the
        /// combos show the engine's state whether or not the change took.
        /// </summary>
        public bool ForceKey(string configKey, string configValue)
        {
            bool res = engine.ForceKey(configKey, configValue);
            ReCheck();
            return res;
        }

        public bool ForceKey(string configKey, int optionIndex)
        {
            bool res = engine.ForceKey(configKey, optionIndex);
            ReCheck();
            return res;
        }

        public bool ExistKey(string configKey)
        {
            return engine.ExistKey(configKey);
        }
     
        public bool SetKey(string configKey,string configValue)
        {
            bool res = engine.SetKey(configKey, configValue);
            ReCheck();
            return res;
        }

        /// <summary>
        /// Unlike the string overload, this returns the engine's result without running ReCheck, so
        /// the combos keep their old selection.
        /// </summary>
        public bool SetKey(string configKey, int optionIndex)
        {
            return engine.SetKey(configKey, optionIndex);
        }

        public bool SizePrevious(bool loopToFirst = false)
        {
            return engine.SizePrevious(loopToFirst);
        }

        public bool SizeNext(bool loopToLast = false)
        {
            return engine.SizeNext(loopToLast);
        }

        public bool IsKeyChanged(string configKey)
        {
            return engine.IsKeyChanged(configKey);
        }

        public List<string> GetChosenOptions()
        { 
           return engine.GetChosenOptions();
        }

        public bool CheckConfiguration(List<string> newConfig)
        {
            return engine.CheckConfiguration(newConfig);
        }

        public bool SetConfiguration(List<string> newConfig)
        {
            return engine.SetConfiguration(newConfig);
        }

        /// <summary>
        /// Reloads engine texts, refills every combo with events suppressed, then raises
        /// OptionChanged with an empty OptionArgs, so FiredKey and NewOption are null and NewIndex
        /// is 0.
        /// </summary>
        public void ReCheck()
        {
            supressEvent = true;
            engine.ReloadConfigurationTexts();
            foreach (var cbo_item in cfgControls) PopulateComboBox(cbo_item);
            supressEvent = false;
            OnChanged(new OptionArgs());
        }

        /// <summary>
        /// Matches on the combo name, so an unknown option name changes nothing; a locked combo is
        /// disabled but still repopulated by ReCheck.
        /// </summary>
        public void LockOption(string optionName,bool locked)
        {
            foreach (var cbo_item in cfgControls)
            {
                if (cbo_item.Name == "cbo_"+optionName) cbo_item.Enabled = !locked;
            }
        }

        //Event Methods

        private void ComboOption_SelectedIndexChanged(object sender, EventArgs e)
        {                     
            if (supressEvent) return;
            bool done;
            ComboBox cbo_item = (ComboBox)sender;
            // The key is recovered from the combo name given in the constructor, e.g. "cbo_size"
            // gives "size".
            string configKey = cbo_item.Name.Replace("cbo_", "");
            int kindex = engine.Names.IndexOf(configKey);
            // Taken before the combos are refilled, because refilling resets this combo to the
            // engine's index; opindex therefore keeps the user's actual pick.
            int opindex = cbo_item.SelectedIndex;    
            if (_BindMatches)
            {
                // The engine may reject or change the pick, so done is true only when the engine's
                // stored index equals the combo's index, and it is compared before the refill
                // overwrites the combo.
                engine.OptionIndex(kindex, cbo_item.SelectedIndex);
                engine.ReloadConfigurationTexts();                
                supressEvent = true;
                done = engine.Indexes[kindex] == cbo_item.SelectedIndex;
                foreach (var combo_item in cfgControls) PopulateComboBox(combo_item);
                supressEvent = false;
                if (_Verbose)
                {
                    string declarations = string.Empty;
                    // Item3 of the engine message picks the reaction: NOMATCH and NOREGENERATION
                    // stop here without raising OptionChanged, while NOTAVAILABLE only warns and
                    // falls through to the normal ending.
                    switch (engine.Message.Item3)
                    {
                        case ConfigEngine.MessageTypes.NOMATCH:
                            if (!string.IsNullOrEmpty( engine.Message.Item2)) declarations = Environment.NewLine + Environment.NewLine + Common.ResX(zentaVio.Generic.ResourceManagers.configurator,  engine.Message.Item2);
                            MessageBox.Show(this,
                            string.Format(valnoLio.Configurator.Error_Size,  engine.Message.Item1[0])+declarations,
                            valnoLio.Configurator.Warning,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                            return;
                        case ConfigEngine.MessageTypes.NOREGENERATION:
                            // The check_recovery message uses the first two entries of Item1 as
                            // format arguments and ends handling.
                            if (engine.Message.Item2 == "check_recovery")
                            {
                                MessageBox.Show(this, 
                                string.Format(valnoLio.Configurator.check_recovery,  engine.Message.Item1[0], engine.Message.Item1[1]),
                                valnoLio.Configurator.Warning, 
                                MessageBoxButtons.OK, 
                                MessageBoxIcon.Error);
                                return;
                            }
                            if (!string.IsNullOrEmpty( engine.Message.Item2)) declarations = Environment.NewLine + Environment.NewLine + Common.ResX(zentaVio.Generic.ResourceManagers.configurator,  engine.Message.Item2);
                            // The error dialogs below take their text from this copy, made before
                            // the later engine calls run.
                            Tuple<List<string>, string, ConfigEngine.MessageTypes> message_bak = engine.Message.DeepCopy();
                            List<string> tempConfig = engine.GetChosenOptions();
                            //Trying to solve api limitations
                            tempConfig[kindex] =  engine.GetKeyOptionList(configKey)[opindex]; 
                            int offendingKeyIndex = engine.FindOffendingOption(tempConfig);
                            if (offendingKeyIndex !=-1)
                            {
                                // When the first entry of the engine message starts with the
                                // changed key, the error is shown and no other key is adjusted.
                                if (engine.Message.Item1[0].StartsWith(configKey))
                                {
                                    MessageBox.Show(this,
                                    string.Format(valnoLio.Configurator.Error_With, message_bak.Item1[0], message_bak.Item1[1]) + declarations,
                                    valnoLio.Configurator.Warning,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                                    return;
                                }
                                //Trying to adjust the offending key
                                string[] offendingKeyOptions = engine.GetKeyOptionList( engine.Names[offendingKeyIndex]);
                                // Tries each option of the offending key in list order and applies
                                // the first full configuration the engine accepts, e.g. if options
                                // "A", "B", "C" exist and only "B" passes, "B" is set, the combos
                                // are refilled and OptionChanged is raised.
                                foreach(string item in offendingKeyOptions)
                                {
                                    List<string> adjConfig = new List<string>(tempConfig);
                                    adjConfig[offendingKeyIndex] = item;
                                    if (engine.CheckConfiguration(adjConfig))
                                    {
                                        engine.SetConfiguration(adjConfig);                                        
                                        supressEvent = true;
                                        foreach (var combo_item in cfgControls) PopulateComboBox(combo_item);
                                        supressEvent = false;
                                        FireEvent(configKey,kindex);
                                        return;
                                    }
                                }
                                //Not able to change the option
                                return;
                            }
                            // Reached when no offending key was found, so the error is shown and
                            // nothing is changed.
                            MessageBox.Show(this,
                            string.Format(valnoLio.Configurator.Error_With, message_bak.Item1[0], message_bak.Item1[1])+ declarations,
                            valnoLio.Configurator.Warning,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                            return;
                        case ConfigEngine.MessageTypes.NOTAVAILABLE:
                            MessageBox.Show(this,
                            Common.ResX(zentaVio.Generic.ResourceManagers.configurator,  engine.Message.Item2),
                            valnoLio.Configurator.Warning,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                            break;
                        default:
                            break;
                    }
                }
            }
            else
            {
                // Without binding, the pick is written straight into engine.Indexes with no
                // validation and always counts as accepted.
                done = true;
                engine.Indexes[kindex] = cbo_item.SelectedIndex;
            }            
            // Walks up the parents and focuses the first Panel with AutoScroll on, so the combo
            // loses focus and later key or wheel input goes to that panel; if none exists, focus
            // stays where it is.
            for (Control ctl = this.Parent; ctl != null; ctl = ctl.Parent)
            {
                if (ctl is Panel && ((Panel)ctl).AutoScroll)
                {
                    ctl.Focus();
                    break;
                }
            }
            if (done) FireEvent(configKey,kindex);
        }

        /// <summary>
        /// While a list is open, MainForm.disableMouseWheelScroller holds true and this control;
        /// closing the list sets it back to null.
        /// </summary>
        private void ComboOption_DropDown(object sender, EventArgs e)
        {
            MainForm.disableMouseWheelScroller = new Tuple<bool, Control>(true, this);
        }

        private void ComboOption_DropDownClosed(object sender, EventArgs e)
        {
            MainForm.disableMouseWheelScroller = null;
        }
                
        /// <summary>
        /// The key's position is looked up again from configKey, and the option code and index sent
        /// come from the engine's current state, not from the combo.
        /// </summary>
        private void FireEvent(string configKey, int index)
        {
            OptionArgs data = new OptionArgs();
            data.FiredKey = configKey;
            index =  engine.Names.IndexOf(configKey);
            data.NewOption =  engine.Options[index][ engine.Indexes[index]];
            data.NewIndex =  engine.Indexes[index];
            this.OnChanged(data);
        }

        protected virtual void OnChanged(OptionArgs e)
        {
            OptionChanged?.Invoke(this, e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleMode = AutoScaleMode.None;
            this.Name = "ConfigBuilder";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Event data for OptionChanged; all three properties are left at their defaults when
        /// ReCheck raises the event.
        /// </summary>
        public class OptionArgs : EventArgs
        {
            public string FiredKey { get; set; }
            public string NewOption { get; set; }
            public int NewIndex { get; set; }
        }
    }
}
