/*
 * Handles the actions of a selection panel's bottom buttons and of the results panel it opens, and
 * keeps the unit price grid in step with the selected accessories. BottomButtons_Click is the hub:
 * most branches export or hand back result_document or unit data through the event args, while
 * Calculate validates the inputs, runs uCalc into UnitData and builds show_results. show_results
 * routes its own button clicks back into the same handler, so both panels share UnitData,
 * current_language, disableEurovent, mSystem and UnitAccessories. SizeMove steps the configuration
 * to a neighbouring size that calculates and rebuilds the results in place.
 */
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.Configurator.ConfigHelpers;
using zentaVio;
using static zentaVio.Generic;
using valnoLio;
using MetroFramework;
using MetroFramework.Controls;
using MetroFramework.Drawing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PageDocument;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Message = System.Windows.Forms.Message;

namespace Magellano.Tools
{
    using Selection = valnoLio.Selection;
    public partial class Check_WW : BackPanel
    {
        #region property

        /// <summary>
        /// Sets up the cooling capacity row only while isLoaded is false and the current user's
        /// IsCertificatore check returns false; in every other case the row is left as it is.
        /// </summary>
        private void setTargetCapacity()
        {
            if (!isLoaded && !MySession.Current.User.IsCertificatore())
            {
                Cooling.ShowCapacityRow = true;
                Cooling.OutCapacity.ShowPercentage = false;
                Cooling.OutCapacity.Setup(0, 0, null, Common.GetMemberName(() => AldenexSystem.CoolingCapacity_Chiller));
                Cooling.OutCapacity.Text = Selection.TargetCapacity;
                Cooling.OutCapacity.TextNote = Selection.TargetCapacityNote;
            }
        }

        #endregion property

        /// <summary>
        /// Rebuilds the price grid: the partial flag and note come from config, rows of deselected
        /// accessories are pruned, then the unit row is written followed by one row per selected
        /// accessory.
        /// </summary>
        private void UpdatePrices()
        {
            UnitPriceGrid.IsPartial = config.UnitRatePartial;
            string partialInfo = null;
            if (config.UnitRatePartial)
            {
                // Chooses the Italian or export missing-rate list from the active price index;
                // Clone gives a shallow copy, so the loop below reads its own array rather than
                // the engine's.
                string[] parts = (string[])(Settings.Prices.Which == IndexNumbers.Italy ? config.engine.UnitMissingItaRates.Clone() : config.engine.UnitMissingExpRates.Clone());
                // A non-null entry marks a missing rate; when every entry is null, partialInfo
                // stays null even though the grid is flagged partial.
                if (parts.Any(o => o != null))
                {
                    partialInfo = Common.ResX(ResourceManagers.Main, "UnitPartialRate_MissingList", current_language);

                    // i keeps parts aligned with config.engine.Names; for example, with parts
                    // {null, "B"} only index 1 produces a line, "B - " followed by the field text
                    // for Names[1].
                    int i = 0;
                    foreach (string part in parts)
                    {
                        if (part != null)
                        {
                            partialInfo += Environment.NewLine + part + " - " + config.engine.GetFieldText(config.engine.Names[i], part, current_language);
                        }
                        // The counter also advances on null entries, otherwise later names would
                        // pair with the wrong part.
                        i++;
                    }
                }
            }

            // Pruning runs before the rows are rewritten, so accessories no longer selected lose
            // their rows.
            UnitPriceGrid.CleanOrphans(Accessory.GetNameList(Accessory.GetSelected(UnitAccessories)).ToArray());
            // The unit rate is picked by casting the active price index to int; quantity is fixed
            // at 1.
            UnitPriceGrid.Row("unit", config.CommercialCode, 1, 1, false, false, config.UnitRates[(int)Settings.Prices.Which], 0, config.UnitRatePartial, partialInfo);
            foreach (Accessory a in Accessory.GetSelected(UnitAccessories))
            {
                // OR-assignment accumulates the flag, so one accessory with a missing rate marks
                // the whole grid partial, and a later accessory cannot clear it.
                UnitPriceGrid.IsPartial |= a.RateMissing;
                UnitPriceGrid.Row(a.Name, Accessory.GetTitle(a), a.Quantity, a.Quantity, !a.Settable, a.Multipack, a.Rate, a.RateFactoryInstalled, a.RateMissing);
            }
        }

        /// <summary>
        /// Raised with the name of an accessory removed from the grid; that accessory is
        /// deselected, then so is every paired accessory whose key starts with "+" or "*", and the
        /// grid is pruned again. A null or empty name does nothing.
        /// </summary>
        private void UnitPriceGrid_ItemChanged(object sender, string e)
        {
            if (!string.IsNullOrEmpty(e))
            {
                int index = UnitAccessories.FindIndex(o => o.Name == e);
                UnitAccessories[index].Selected = false;  // search fired box and deselect it

                foreach (Tuple<string, string, bool> pair in UnitAccessories[index].Pairs)
                {
                    // The first character of the pair key is the prefix symbol, so it is dropped
                    // before matching names; the result is -1 when no accessory has that name.
                    int index_second = UnitAccessories.FindIndex(o => o.Name == pair.Item1.Substring(1));
                    // Pairs without a "+" or "*" prefix are left as they are.
                    if (pair.Item1.StartsWith("+") || pair.Item1.StartsWith("*"))  // exclude the fired box checked... 'cause already checked
                    {
                        if (index_second != -1)
                        {
                            UnitAccessories[index_second].Selected = false; // and the others too
                            // Factory installation is cleared together with the selection, so no
                            // deselected item keeps that request.
                            UnitAccessories[index_second].RequestFactoryInstallation = false;
                        }
                    }
                }

                UnitPriceGrid.CleanOrphans(Accessory.GetNameList(Accessory.GetSelected(UnitAccessories)).ToArray());
            }
        }

        /// <summary>
        /// Ctrl+L, while the price grid is shown, opens FastPrice preloaded with the current
        /// multiplier and currency. Returning true marks the key as consumed even when the dialog
        /// is cancelled; every other key goes to the base handling.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (UnitPriceGrid.Visible && keyData == (Keys.Control | Keys.L))
            {
                FastPrice fp = new FastPrice(UnitPriceGrid.Multiplier, UnitPriceGrid.Currency);
                if (fp.ShowDialog(this) == DialogResult.OK)
                {
                    UnitPriceGrid.UpdateInfo(fp.Multiplier, fp.Currency);
                }
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Eevent handler for bottom buttons
        /// </summary>
        private void BottomButtons_Click(object sender, BackPanel.ButtonsArgs e)
        {
            // A disabled button is ignored; Calculate disables its button while it runs, so
            // repeated clicks during a calculation are dropped.
            Control cButton = (Control)sender;
            if (!cButton.Enabled) return;

            if (e.FiredButton == BottomButtons.SaveToDisk)
            {
                // Branches that set e.handled finish the job here; branches that only fill e.Data
                // leave it for the caller through the event args.
                e.handled = true;
                SaveFileDialog sf = new SaveFileDialog();
                // A slash cannot appear in a Windows file name, so commercial codes such as "A/B"
                // are suggested as "A-B".
                sf.FileName = UnitData.CommercialCode.Replace("/", "-");
                sf.DefaultExt = "pdf";
                sf.Filter = "Adobe PDF (*.pdf)|*.pdf|Rich Text Format (*.rtf)|*.rtf|Microsoft Excel (*.xlsx)|*.xlsx";
                if (sf.ShowDialog(this) == DialogResult.OK)
                {
                    Cursor = Cursors.WaitCursor;
                    // FilterIndex is 1-based and follows the order of the filter string: PDF, RTF,
                    // then Excel.
                    switch (sf.FilterIndex)
                    {
                        case 1: // Adobe PDF
                            Common.SavePDF(sf.FileName, UnitData.CommercialCode, result_document);
                            break;

                        case 2: // Rich Text Format
                            Common.SaveRTF(sf.FileName, UnitData.CommercialCode, result_document);
                            break;

                        case 3: // Microsoft Excel
                            Common.SaveXLS(sf.FileName, UnitData.CommercialCode, result_document);
                            break;
                    }
                    Cursor = Cursors.Default;
                }
            }

            // load BIM content
            else if (e.FiredButton == BottomButtons.exportBIM)
            {
                // BIM and DWG differ only in the format string; both send the unit code and the
                // currently chosen options.
                e.Data = Generic.GetCadDocument(unit_code, "BIM", config.GetChosenOptions().ToArray());
            }

            // load DWG content
            else if (e.FiredButton == BottomButtons.exportDWG)
            {
                e.Data = Generic.GetCadDocument(unit_code, "DWG", config.GetChosenOptions().ToArray());
            }

            // open mail client to deliver result
            else if (e.FiredButton == BottomButtons.SendViaMail)
            {
                e.handled = true;
                Common.SendViaMail(UnitData.CommercialCode, result_document);
            }

            // save on remote server to be viewed on web or mobile clients
            else if (e.FiredButton == BottomButtons.CloudUpload)
            {
                e.handled = true;
                // Upload needs a logged-in user and an explicit Yes; either refusal returns before
                // any network call.
                if (!MySession.Current.User.isLogged)
                {
                    MessageBox.Show(this, LocMain.Cloud_NotLogged, LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                if (MessageBox.Show(this, LocMain.Cloud_SaveTo, LocMain.Cloud_Title, MessageBoxButtons.YesNo) == DialogResult.No)
                {
                    return;
                }

                // UploadToCloud returns -1 for any failure, including a caught exception, so any
                // other value is treated as success.
                if (UploadToCloud() != -1)
                {
                    MessageBox.Show(this, LocMain.Cloud_SaveOk, LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Question);
                }
                else
                {
                    MessageBox.Show(this, LocMain.Cloud_SaveError, LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            // refresh permissions with certificatore rules
            else if (e.FiredButton == BottomButtons.SuperUser)
            {
                // Every BasicAWbox directly in the container re-runs its checks, then the Eurovent
                // and hidden-size switches both follow the new SuperUser toggle state.
                foreach (Control c in control_container.Controls)
                {
                    if (c is BasicAWbox)
                        ((BasicAWbox)c).ReCheck();
                }
                disableEurovent = BottomButtonState(BottomButtons.SuperUser);
                config.ShowHiddenSizes = BottomButtonState(BottomButtons.SuperUser);
            }

            // copy to clipboard
            else if (e.FiredButton == BottomButtons.CopyToClipboard)
            {
                e.handled = true;
                // The RTF is produced once and placed on the clipboard twice: as RTF and as plain
                // text taken from an offscreen RichTextBox, so targets that refuse RTF still get
                // readable text.
                string data = Common.SaveRTF(UnitData.CommercialCode, result_document);
                RichTextBox dummy = new RichTextBox();
                dummy.Rtf = data;
                DataObject clBoard = new DataObject();
                clBoard.SetText(data, TextDataFormat.Rtf);
                clBoard.SetText(dummy.Text, TextDataFormat.Text);
                Clipboard.SetDataObject(clBoard);
            }

            // show techinical doc for unit
            else if (e.FiredButton == BottomButtons.ShowDocumentation)
            {
                // Hands back the unit code together with the caption of the TabPage that contains
                // this panel.
                e.Data = new object[] { unit_code, Common.FindControl<TabPage>(this).Text };
            }

            // print directly
            else if (e.FiredButton == BottomButtons.Print)
            {
                // The PDF is rendered into memory and the stream is passed on only when SavePDF
                // reports success.
                MemoryStream ms = new MemoryStream();
                if (Common.SavePDF(ms, false, UnitData.CommercialCode, result_document))
                {
                    e.Data = ms;
                }
            }

            // change unit of measure system
            else if (e.FiredButton == BottomButtons.ChangeMeasureSystem)
            {
                e.handled = true;
                if (e.Data != null)
                {
                    // SI and SI_MIXED both count as SI: asking for SI while in SI_MIXED changes
                    // nothing, but asking for SI_MIXED while in SI does switch and refresh.
                    if ((mSystem == MeasureSystems.SI || mSystem == MeasureSystems.SI_MIXED) && (MeasureSystems)e.Data == MeasureSystems.SI) return;
                    if (mSystem == MeasureSystems.IP && (MeasureSystems)e.Data == MeasureSystems.IP) return;
                    if (mSystem == MeasureSystems.MKS && (MeasureSystems)e.Data == MeasureSystems.MKS) return;
                    mSystem = (MeasureSystems)e.Data;
                    UpdateMeasureSystem();
                }
            }

            // show avaialable kits of anti-vibration
            else if (e.FiredButton == BottomButtons.AntivibrationKits)
            {
                // Hands back the panel title with the anti-vibration kit list.
                e.Data = new object[] { Title, anti_vibrations };
            }

            // show wiring diagrams, asking the online service when none are known
            else if (e.FiredButton == BottomButtons.WiringDiagrams)
            {
                // With no known diagrams the user is asked for a code, up to 16 characters, which
                // is sent to the online service; otherwise the stored diagrams are returned
                // directly.
                if (wiring_diagrams == null)
                {
                    BasicForm wd = new BasicForm(LocMain.WiringDiagram, BasicForm.Buttons.OkCancel, BasicForm.ControlsBox.CloseOnly) { isDialog = true, ShowIcon = false, ShowInTaskbar = false };
                    FlowLayoutPanel fp = new FlowLayoutPanel() { Dock = DockStyle.Top, AutoSize = true, FlowDirection = FlowDirection.TopDown, WrapContents = false };
                    wd.Controls.Add(fp);
                    // The dialog takes 40% of the panel width and 50% of its height, capped at
                    // 600×500: a 1200×800 panel gives 480×400, while 2000×1200 gives 800×600, cut
                    // down to 600×500.
                    wd.Size = new Size((int)(Width * 0.4), (int)(Height * 0.5));
                    wd.MaximumSize = new Size(600, 500);

                    fp.Controls.Add(new Label() { AutoSize = true, Text = LocMain.WiringDiagram_API_Title });
                    fp.Controls.Add(new Label() { AutoSize = true, Text = LocMain.WiringDiagram_API_Input, Padding = new Padding(0, 12, 0, 3) });
                    TextBox tb = new TextBox() { MaxLength = 16, Size = new Size(300, 29) };
                    fp.Controls.Add(tb);
                    fp.Controls.Add(new Label() { AutoSize = true, Text = LocMain.WiringDiagram_API_Commessa_What, Padding = new Padding(0, 12, 0, 3) });
                    fp.Controls.Add(new Label() { AutoSize = true, Text = Common.ResX(LocMain.WiringDiagram_API_Commessa_What_desc) });
                    fp.Controls.Add(new Label() { AutoSize = true, Text = LocMain.WiringDiagram_API_Commessa_Where, Padding = new Padding(0, 6, 0, 3) });
                    fp.Controls.Add(new Label() { AutoSize = true, Text = Common.ResX(LocMain.WiringDiagram_API_Commessa_Where_desc) });
                    fp.Controls.Add(new Label() { AutoSize = true, Text = LocMain.WiringDiagram_API_Matricola_What, Padding = new Padding(0, 18, 0, 3) });
                    fp.Controls.Add(new Label() { AutoSize = true, Text = Common.ResX(LocMain.WiringDiagram_API_Matricola_What_desc) });
                    fp.Controls.Add(new Label() { AutoSize = true, Text = LocMain.WiringDiagram_API_Matricola_Where, Padding = new Padding(0, 6, 0, 3) });
                    fp.Controls.Add(new Label() { AutoSize = true, Text = Common.ResX(LocMain.WiringDiagram_API_Matricola_Where_desc) });

                    if (wd.ShowDialog(this) == DialogResult.OK)
                    {
                        Cursor = Cursors.WaitCursor;
                        try
                        {
                            // While an update is pending the lookup is refused and the caller
                            // receives the title with a null list.
                            if (Updater.IsPending)
                            {
                                e.handled = true;
                                e.Data = new object[] { Title, null };
                                MessageBox.Show(this, LocMain.DocumentOnlineNoConcurrent, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }

                            Tuple<string, string[,]> responses = Generic.GetWiringDiagramsFromAPI(tb.Text);

                            // A returned title that differs from this panel's only raises a
                            // notice; the diagrams are still returned, keyed by the typed code.
                            if (responses.Item1 != Title)
                            {
                                MessageBox.Show(this, LocMain.WiringDiagram_API_Mismatch, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            e.Data = new object[] { tb.Text, responses.Item2 };
                        }
                        catch
                        {
                            // Any failure in the lookup resets the cursor and returns the title
                            // with a null list, just as a cancelled dialog does.
                            e.handled = true;
                            e.Data = new object[] { Title, null };
                            Cursor = Cursors.Default;
                            MessageBox.Show(this, LocMain.WiringDiagram_API_Error, LocMain.WiringDiagram, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                        Cursor = Cursors.Default;
                    }
                    else
                    {
                        e.handled = true;
                        e.Data = new object[] { Title, null };
                    }
                }
                else
                {
                    e.Data = new object[] { Title, wiring_diagrams };
                }
            }

            // show available accessories
            else if (e.FiredButton == BottomButtons.Accessories)
            {
                e.handled = true;
                // The dialog works on the engine and the current accessory list; FillList must run
                // after both are assigned and before the dialog opens.
                Accessories accs = new Accessories();
                accs.engine = config.engine;
                accs.UnitAccessories = UnitAccessories;
                accs.FillList();
                if (accs.ShowDialog(this) == DialogResult.OK)
                {
                    UpdatePrices();
                }
                else
                {
                    UnitAccessories = accs.UnitAccessories;
                }
            }

            // change language for application menu & controls
            else if (e.FiredButton == BottomButtons.ChangeApplicationLanguage)
            {
                e.handled = true;

                if (e.Data != null)
                {
                    // Picking the language the application already uses stores null instead of the
                    // code; Calculate also resets it to null before the first build.
                    if ((string)e.Data == MySession.Current.oLang.Application)
                    {
                        current_language = null;
                    }
                    else
                    {
                        current_language = (string)e.Data;
                    }

                    buildResults();
                }
            }

            // toggle Eurovent data in results
            else if (e.FiredButton == BottomButtons.ShowEurovent)
            {
                e.handled = true;
                // Eurovent data is hidden whenever the toggle is unchecked, and the results are
                // rebuilt at once.
                disableEurovent = !e.isChecked;
                buildResults();
            }

            // Calculate checks, in order: a selectable size, the cooling and heating part-load
            // boxes, then mask errors; each failure shows a message and returns before any state
            // changes.
            if (e.FiredButton == BottomButtons.Calculate)
            {
                if(!config.IsCurrentSizeSelectable)
                {
                    MessageBox.Show(FindForm(), Selection.noSelection, Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // The configuration is notified with the "calculation" key before the part-load
                // inputs are validated.
                config_Changed(null, new ConfigBuilder.OptionArgs() { FiredKey = "calculation" });
                if (Cooling.PartloadToggle.Checked)
                {
                    if (Cooling.PartloadBox.Visible)
                        if (!Cooling.PartloadBox.IsValidated())
                            return;

                    if(Cooling.PartloadBox4AHRI.Visible)
                    {
                        if (!Cooling.PartloadBox4AHRI.IsValidated())
                            return;

                        // AHRI part-load input needs at least two rows; a single row is rejected
                        // even when it validates.
                        if(Cooling.PartloadBox4AHRI.GetRowsCount < 2)
                        {
                            MessageBox.Show(FindForm(), Selection.partload_Min2RowsForAHRI, Selection.PartLoad_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                    }
                }
                if (Heating.PartloadToggle.Checked)
                {
                    if (Heating.PartloadBox.Visible)
                        if (!Heating.PartloadBox.IsValidated())
                            return;

                    if (Heating.PartloadBox4AHRI.Visible)
                    {
                        if (!Heating.PartloadBox4AHRI.IsValidated())
                            return;

                        if (Heating.PartloadBox4AHRI.GetRowsCount < 2)
                        {
                            MessageBox.Show(FindForm(), Selection.partload_Min2RowsForAHRI, Selection.PartLoad_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                    }
                }

                // In super-user mode visible mask errors do not block the calculation; otherwise
                // one visible BasicWWbox or BasicInputRow with an error is enough to stop.
                if (!BottomButtonState(BottomButtons.SuperUser))
                {
                    if (control_container.Controls.OfType<BasicWWbox>().Count(o => o.HasError() && o.Visible) > 0 || control_container.Controls.OfType<BasicInputRow>().Count(o => o.HasError && o.Visible) > 0)
                    {
                        MessageBox.Show(FindForm(), LocMain.Selection_MaskErrors, Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }

                // From here the button is disabled, and each return below re-enables it.
                cButton.Enabled = false;
                e.handled = true;
                Cursor = Cursors.WaitCursor;
                // Each calculation starts from a fresh unit record holding only the unit and
                // commercial codes.
                UnitData = new sWWchiller();
                UnitData.UnitCode = unit_code;
                UnitData.CommercialCode = config.CommercialCode;

                // The part-load boxes are checked again, this time only for a visible Cooling or
                // Heating section.
                if ((Cooling.Visible && Cooling.PartloadToggle.Checked && !Cooling.PartloadBox.IsValidated()) | (Heating.Visible && Heating.PartloadToggle.Checked && !Heating.PartloadBox.IsValidated()))
                {
                    Cursor = Cursors.Default;
                    MessageBox.Show(this, Selection.PartLoad_BadValues, Selection.PartLoad_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    cButton.Enabled = true;
                    return;
                }

                SetOperatingData(UnitData);
                // In super-user mode the calculator skips status errors, and a failed GetUnitData
                // still goes on to the results.
                uCalc.SkipStatusOnErrors = BottomButtonState(BottomButtons.SuperUser);
                if (!uCalc.GetUnitData(ref UnitData) && !BottomButtonState(BottomButtons.SuperUser))
                {
                    Cursor = Cursors.Default;
                    // The message shows the no-selection text, a blank line, then one line per
                    // error taken from the unit's messages.
                    MessageBox.Show(FindForm(), Selection.noSelection + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, Common.GetErrorText(UnitData.Messages).ToArray()), Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    cButton.Enabled = true;
                    return;
                }
                else
                {
                    // When the capacity tolerance comes back as zero, the capacity input is reset
                    // to 0.
                    if (Cooling.OutCapacity.Visible && UnitData.Results.Cooling.Capacity_Asked_Tolerance == 0)
                    {
                        Cooling.OutCapacity.InputValue = 0d;
                    }

                    // A new results panel is built on each calculation; its buttons are a fixed
                    // set plus those turned on by feature flags and button state.
                    show_results = new BackPanel();
                    show_results.Title = UnitData.CommercialCode;
                    show_results.ShowButtons =
                          BottomButtons.Print
                        | BottomButtons.CopyToClipboard
                        | BottomButtons.Accessories
                        | BottomButtons.SuperUser
                        | BottomButtons.SaveToDisk
                        ;
                    if (AppFeatures.ShowCloud) show_results.ShowButtons |= BottomButtons.CloudUpload;
                    if (AppFeatures.ShowMeasures) show_results.ShowButtons |= BottomButtons.ChangeMeasureSystem;
                    if (BottomButtonEnable(BottomButtons.ShowDocumentation) && AppFeatures.ShowDocumentation) show_results.ShowButtons |= BottomButtons.ShowDocumentation;

                    // The Eurovent toggle appears only when SuperUser is enabled and the unit has
                    // EUROVENT certification; it starts checked unless Eurovent is disabled.
                    if (BottomButtonEnable(BottomButtons.SuperUser) && Generic.CheckCertification(config.UnitCode, "EUROVENT"))
                    {
                        show_results.ShowButtons |= BottomButtons.ShowEurovent;
                        show_results.BottomButtonState(BottomButtons.ShowEurovent, ! disableEurovent);
                    }

                    // Size navigation appears only when there is more than one size; item 0 is
                    // previous and item 1 is next. With three sizes, index 0 disables previous and
                    // index 2 disables next.
                    if (config.SizesNumber != 1)
                    {
                        show_results.MenuAdd("movePrevious", LocMain.Selection_SizePrevious, SizeMove, false, null);
                        show_results.MenuAdd("moveNext", LocMain.Selection_SizeNext, SizeMove, false, null);
                        show_results.MenuEnabled(0, config.SizeIndex != 0);
                        show_results.MenuEnabled(1, !(config.SizeIndex == config.SizesNumber - 1));
                        show_results.MenuAddSpace(25);
                    }

                    // The results panel raises this same handler, so its buttons act on this
                    // panel's state; Tag links it back here.
                    show_results.ClickedButton += new EventHandler<ButtonsArgs>(BottomButtons_Click);
                    show_results.ClosingPanel += ClosingResults;
                    show_results.Tag = this;

                    // Language is reset before the first build, so results always open in the
                    // default language.
                    current_language = null;
                    buildResults();
                    Cursor = Cursors.Default;
                    show_results.Show(Parent);
                    cButton.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Disposes the first control of the results container as a WebBrowser; any exception, such
        /// as a different control type or an empty container, is ignored.
        /// </summary>
        private void ClosingResults(object sender, EventArgs e)
        {
            try 
            {
                ((WebBrowser)show_results.control_container.Controls[0]).Dispose();
            }
            catch { }
        }

        /// <summary>
        /// Creates a string containing a JSON strings elaboration of the current selection
        /// </summary>
        private string SaveSelectionData()
        {
            // The root object carries format version 3, the unit identity, button states, measure
            // system and EGR choice, plus one nested array holding the operation mode index and
            // the visibility of five sections in a fixed order.
            JObject root = new JObject
            {
                new JProperty("version", 3),
                new JProperty("selName", this.Name),
                new JProperty("unitCode", unit_code),
                new JProperty("comCode", config.CommercialCode),
                new JProperty("unitCatalog", CountryInfo.Catalog),
                new JProperty("unitType", Generic.GetSubType(unit_code)),

                new JProperty("button_techdoc", BottomButtonState(BottomButtons.TechnicalDoc)),
                new JProperty("button_compact", BottomButtonState(BottomButtons.CompactOutput)),
                new JProperty("measure_system", mSystem),
                new JProperty("EGRtype", EGR.SelectedValue),

                new JProperty("op_visibility", new JArray (
                    new JArray (
                        new JValue(operationMode.SelectedIndex),
                        new JValue(Cooling.Visible),
                        new JValue(CondenserLess.Visible),
                        new JValue (WaterStation.Visible), 
                        new JValue(Heating.Visible), 
                        new JValue(Recovery.Visible)
                        )
                    )
                )
            };

            // The super-user flag is written only when set, so a missing property means it was
            // off.
            if (BottomButtonState(BottomButtons.SuperUser))
            {
                root.Add(new JProperty("button_superuser", true));
            }

            // Prices are stored only while the grid is visible; each row becomes a six-value array
            // taken from the grid item tuple.
            if (UnitPriceGrid.Visible)
            {
                JProperty price = new JProperty("prices", new JObject {
                            new JProperty("multiplier", UnitPriceGrid.Multiplier),
                            new JProperty("currency", UnitPriceGrid.Currency),
                            new JProperty("is_partial", UnitPriceGrid.IsPartial),
                            new JProperty("rows", new JArray(UnitPriceGrid.GetItems().Select(c => new JArray() {
                                new JValue(c.Item1),
                                new JValue(c.Item2),
                                new JValue(c.Item3),
                                new JValue(c.Item4),
                                new JValue(c.Item5),
                                new JValue(c.Item6),
                            }).ToArray()))
                        });
                root.Add(price);
            }

            // The payload is a three-element array of metadata, unit data and accessories; the
            // last two are parsed back into tokens so they nest as JSON rather than as quoted
            // strings.
            List<JToken> ans = new List<JToken>() { root, JObject.Parse (JsonConvert.SerializeObject(UnitData)), JArray.Parse (JsonConvert.SerializeObject(UnitAccessories))};
            return JsonConvert.SerializeObject(ans, Formatting.None);
        }

        private int UploadToCloud()
        {
            // -1 marks failure and stays the result if the service call never completes.
            int result = -1;

            try
            {
                // The using block disposes the client even when AddSelection throws.
                using (var client = new CloudingService.magCloud())
                {
                    // The password goes through Generic.EncryptString before it is sent; the
                    // selection payload comes from SaveSelectionData.
                    result = client.AddSelection(
                        MySession.Current.User.Email,
                        Generic.EncryptString(MySession.Current.User.Password, Generic.Fmt_3d(-1)),
                        Common.ApplicationInfo.ProductFullVersion,
                        Generic.GetSubType(unit_code),
                        unit_code,
                        CountryInfo.Catalog,
                        config.CommercialCode,
                        UnitData.Description,
                        SaveSelectionData());
                }
            }
            catch (Exception ex)
            {
                // Failures are logged with the exception message and reported as -1, the same
                // value a failed call yields.
                Logger.WriteLine("Check_WW -> Saving to Cloud: " + ex.Message, true);
                return -1;
            }

            return result;
        }

        /// <summary>
        /// Any sender whose name is not "moveNext" moves to the previous size.
        /// </summary>
        private void SizeMove(object sender, EventArgs e)
        {
            if (((Control)sender).Name == "moveNext") SizeMove(true);
            else SizeMove(false);
        }

        /// <summary>
        /// Builds a probe unit with the current operating data, then steps size by size in one
        /// direction until a size calculates, or super-user accepts the first step; if none does,
        /// the commercial code is restored and the errors shown.
        /// </summary>
        public void SizeMove(bool next)
        {
            Cursor = Cursors.WaitCursor;
            bool ok = false;
            // The starting commercial code is kept so it can be restored when no neighbouring size
            // works.
            string backupCommCode = config.CommercialCode;
            sWWchiller backupUnit = new sWWchiller();
            backupUnit.UnitCode = unit_code;
            backupUnit.CommercialCode = config.CommercialCode;
            SetOperatingData(backupUnit);
            if (show_results == null || show_results.Parent == null) return;

            if (next)
            {
                // Sizes that fail to calculate are skipped: from A, with B failing and C working,
                // the loop stops on C. A false return from the step ends the search.
                while (config.SizeNext(true))
                {
                    // The same probe object is reused on every step, so the error box shows the
                    // messages it holds after the last failed attempt.
                    backupUnit.CommercialCode = config.CommercialCode;
                    if (uCalc.GetUnitData(ref backupUnit) || BottomButtonState(BottomButtons.SuperUser))
                    {
                        ok = true;
                        break;
                    }
                }
            }
            else
            {
                while (config.SizePrevious(true))
                {
                    backupUnit.CommercialCode = config.CommercialCode;
                    if (uCalc.GetUnitData(ref backupUnit) || BottomButtonState(BottomButtons.SuperUser))
                    {
                        ok = true;
                        break;
                    }
                }
            }

            if (!ok)
            {
                config.CommercialCode = backupCommCode;
                Cursor = Cursors.Default;
                MessageBox.Show(this, Selection.noSelection + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, Common.GetErrorText(backupUnit.Messages).ToArray()), Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            else
            {
                // A deep copy keeps UnitData apart from the probe object used for the search.
                UnitData = backupUnit.DeepCopy();
                show_results.MenuEnabled(0, config.SizeIndex != 0);
                show_results.MenuEnabled(1, !(config.SizeIndex == config.SizesNumber - 1));
                // Navigation items, checks, title and results are all refreshed for the newly
                // chosen size.
                config.ReCheck();
                show_results.Title = UnitData.CommercialCode;
                buildResults();
            }
            Cursor = Cursors.Default;
        }
    }
}
