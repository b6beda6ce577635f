/*
 * Handles pricing, the bottom buttons and the Calculate workflow for the Check_AW selection panel.
 * UpdatePrices and UnitPriceGrid_ItemChanged keep the price grid in line with the selected
 * UnitAccessories. BottomButtons_Click is wired to this panel and, in the Calculate branch, to the
 * results panel it creates, so export, print, mail, cloud and language actions from both come back
 * to it. Calculate validates the part-load boxes and input masks, fills UnitData via
 * SetOperatingData and uCalc.GetUnitData, then builds and shows show_results. UploadToCloud and
 * GetDwgConfig supply the data payloads for the cloud and CAD exports.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Windows.Forms;
using System.Xml;
using Aldenex.ChillerSelector;
using static Aldenex.Configurator.ConfigHelpers;
using zentaVio;
using MetroFramework.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NHyphenator;
using static Magellano.Common;
using static zentaVio.Generic;
using static zentaVio.MySession;
using static System.Environment;
using static System.Windows.Forms.DialogResult;
using Font = System.Drawing.Font;
using Point = System.Drawing.Point;

namespace Magellano.Tools
{
    public partial class Check_AW : BackPanel

    {
        /// <summary>
        /// Shows the cooling target-capacity row, but only when isLoaded is false and the current
        /// user is not a certificatore. In every other case the row is left as it was.
        /// </summary>
        private void setTargetCapacity()
        {
            if (!isLoaded && !MySession.Current.User.IsCertificatore())
            {
                // Turns on the capacity row and hides the percentage, so the field holds an
                // absolute target. Setup is given the member name of
                // AldenexSystem.CoolingCapacity_Chiller, and the label text and note are then
                // taken from the valnoLio.Selection resources.
                Cooling.ShowCapacityRow = true;
                Cooling.OutCapacity.ShowPercentage = false;
                Cooling.OutCapacity.Setup(0, 0, null, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.CoolingCapacity_Chiller));
                Cooling.OutCapacity.Text = valnoLio.Selection.TargetCapacity;
                Cooling.OutCapacity.TextNote = valnoLio.Selection.TargetCapacityNote;
            }
        }
        /// <summary>
        /// Rebuilds the unit price grid: one "unit" row for the machine, then one row for each
        /// selected accessory. When the unit rate is partial, a tooltip-style text listing the
        /// missing rates is attached to the unit row.
        /// </summary>
        private void UpdatePrices()
        {
            // Starts the grid's partial flag from the unit rate. Accessory rows below can only
            // raise it, never clear it.
            UnitPriceGrid.IsPartial = config.UnitRatePartial;

            string partialInfo = null;
            if (config.UnitRatePartial)
            {
                // Picks the missing-rate list that matches the active price list, ITA or export,
                // and works on a clone so the engine's array is not changed. A null entry means
                // that field has its rate.
                var missing = (string[])(Settings.Prices.Which == zentaVio.Generic.IndexNumbers.ITA ? config.engine.UnitMissingItaRates.Clone() : config.engine.UnitMissingExpRates.Clone());
                if (missing.Any(o => o != null))
                {
                    partialInfo = Common.ResX(ResourceManagers.UM, "UnitPartialRate_MissingList", current_language);
                    // count is kept in step with the array position so each missing value is
                    // labelled with config.engine.Names at the same index. For example, a non-null
                    // entry at index 2 adds a line with that value and the field text for
                    // Names[2].
                    var count = 0;
                    foreach (var text in missing)
                    {
                        if (text != null)
                        {
                            partialInfo += Environment.NewLine + text + " - " + config.engine.GetFieldText(config.engine.Names[count], text, current_language);
                        }
                        count++;
                    }
                }
            }

            //Cleanup del gruppo di accessori precedentemente presenti
            UnitPriceGrid.CleanOrphans(
                Accessory.GetNameList(
                    Accessory.GetSelected(UnitAccessories)
                    ).ToArray()
                );

            // The unit row has quantity 1. Its rate is picked from config.UnitRates by the integer
            // value of the active price list, so the order of UnitRates must match the
            // Settings.Prices.Which enum.
            UnitPriceGrid.Row("unit", config.CommercialCode, 1, 1, false, false, config.UnitRates[(int)Settings.Prices.Which], 0D, config.UnitRatePartial, partialInfo);

            foreach (var o in Accessory.GetSelected(UnitAccessories))
            {
                // OR-ing keeps the grid partial once any row is missing a rate. For example, unit
                // complete plus one accessory with RateMissing gives IsPartial true.
                UnitPriceGrid.IsPartial = UnitPriceGrid.IsPartial | o.RateMissing;
                // Rows that are not Settable are passed as locked. Quantity is given twice, and
                // the factory-installed rate is given alongside the normal rate.
                UnitPriceGrid.Row(o.Name, Accessory.GetTitle(o), o.Quantity, o.Quantity, !o.Settable, o.Multipack, o.Rate, o.RateFactoryInstalled, o.RateMissing, null);
            }

        }

        /// <summary>
        /// Runs when a row is removed from the price grid; e carries the accessory name, and an
        /// empty name is ignored. It deselects that accessory and the grouped accessories linked to
        /// it, then drops the grid rows that no longer match any selection.
        /// </summary>
        private void UnitPriceGrid_ItemChanged(object sender, string e)
        {
            if (!string.IsNullOrEmpty(e))
            {
                var i = UnitAccessories.FindIndex(o => o.Name == e);
                UnitAccessories[i].Selected = false;
                //Guardo i componenti del gruppo
                foreach(var pair in UnitAccessories[i].Pairs)
                {
                    // Pair names carry a one-character prefix, so Substring(1) strips it before
                    // the lookup. Only pairs prefixed "+" or "*" are cleared, and any name not
                    // found in UnitAccessories (index -1) is skipped.
                    var j = UnitAccessories.FindIndex(o => o.Name == pair.Item1.Substring(1));
                    if (pair.Item1.StartsWith("+")||pair.Item1.StartsWith("*"))
                    {
                        if (j != -1)
                        {
                            UnitAccessories[j].Selected = false;
                            // Factory installation is reset together with selection, so a linked
                            // accessory is not left flagged for factory fitting once it is
                            // removed.
                            UnitAccessories[j].RequestFactoryInstallation = false;
                        }
                    }
                }
                //Cleanup
                UnitPriceGrid.CleanOrphans(
                Accessory.GetNameList(
                    Accessory.GetSelected(UnitAccessories)
                    ).ToArray()
                );



            }
        }

        /// <summary>
        /// Ctrl+L opens the FastPrice dialog, but only while the price grid is visible. It is
        /// seeded with the current multiplier and currency, and the grid is updated only when the
        /// user confirms.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {

            if (UnitPriceGrid.Visible)
            {
                if (keyData == (Keys.Control | Keys.L))
                {
                    var diag = new FastPrice(UnitPriceGrid.Multiplier, UnitPriceGrid.Currency) { };
                    if (diag.ShowDialog(this) == DialogResult.OK)
                    {
                        UnitPriceGrid.UpdateInfo(diag.Multiplier, diag.Currency);
                    }
                    // Returning true consumes Ctrl+L whether or not the dialog was confirmed, so
                    // the base class never sees it. Every other key goes to base.ProcessCmdKey.
                    return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        /// <summary>
        /// Single dispatcher for every bottom button of this panel and of the results panel it
        /// opens. Branches that set e.handled act fully here. The exportBIM, exportDWG,
        /// ShowDocumentation, Print and AntivibrationKits branches only fill e.Data and leave
        /// e.handled unset. Only Calculate goes past the if/else chain.
        /// </summary>
        private void BottomButtons_Click(object sender, ButtonsArgs e)
        {
            Control obj = (Control)sender;
            // A disabled sender is ignored. Calculate disables its button while running, so a
            // second click during a calculation does nothing.
            if (!obj.Enabled)// for : "no active calc"
            {
                return;
            }
            if (e.FiredButton == BottomButtons.SaveToDisk)
            {

                e.handled = true;

                SaveFileDialog f_save = new SaveFileDialog();
                // "/" cannot appear in a Windows file name, so it is replaced in the suggested
                // name. For example, "ABC/12" becomes "ABC-12".
                f_save.FileName = UnitData.CommercialCode.Replace("/", "-");
                f_save.DefaultExt = "pdf";
                f_save.Filter = "Adobe PDF (*.pdf)|*.pdf|Rich Text Format (*.rtf)|*.rtf|Microsoft Excel (*.xlsx)|*.xlsx";
                if (f_save.ShowDialog(this) == DialogResult.OK)
                {
                    this.Cursor = Cursors.WaitCursor;
                    // FilterIndex is 1-based and follows the order of the Filter string: 1 is PDF,
                    // 2 is RTF and 3 is XLSX.
                    switch (f_save.FilterIndex)
                    {
                        case 1:
                            {
                                Common.SavePDF(f_save.FileName, UnitData.CommercialCode, result_document);
                                break;
                            }
                        case 2:
                            {
                                Common.SaveRTF(f_save.FileName, UnitData.CommercialCode, result_document);
                                break;
                            }
                        case 3:
                            {
                                Common.SaveXLS(f_save.FileName, UnitData.CommercialCode, result_document);
                                break;
                            }
                    }
                    this.Cursor = Cursors.Default;
                }
            }
            else if (e.FiredButton == BottomButtons.exportBIM)
            {

                // BIM export gets the raw chosen options, whereas DWG export gets them remapped by
                // GetDwgConfig.
                e.Data = zentaVio.Generic.GetCadDocument(unit_code, "BIM", config.GetChosenOptions().ToArray());
            }
            else if (e.FiredButton == BottomButtons.exportDWG)
            {
                e.Data = zentaVio.Generic.GetCadDocument(unit_code, "DWG", GetDwgConfig());
            }
            else if (e.FiredButton == BottomButtons.SendViaMail)
            {
                e.handled = true;
                Common.SendViaMail(UnitData.CommercialCode, result_document);
            }
            else if (e.FiredButton == BottomButtons.CloudUpload)
            {
                e.handled = true;
                // Cloud upload requires a logged-in user and an explicit Yes; otherwise nothing is
                // sent.
                if (!MySession.Current.User.isLogged)
                {
                    MessageBox.Show(this, valnoLio.LocMain.Cloud_NotLogged, valnoLio.LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                if (MessageBox.Show(this, valnoLio.LocMain.Cloud_SaveTo, valnoLio.LocMain.Cloud_Title, MessageBoxButtons.YesNo) == DialogResult.No)
                {
                    return;
                }
                // UploadToCloud returns -1 on any failure, so any other ID counts as success.
                if (UploadToCloud() != -1)
                {
                    MessageBox.Show(this, valnoLio.LocMain.Cloud_SaveOk, valnoLio.LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Question);
                }
                else
                {
                    MessageBox.Show(this, valnoLio.LocMain.Cloud_SaveError, valnoLio.LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else if (e.FiredButton == BottomButtons.SuperUser)
            {
                // Toggling super-user mode re-runs the checks of every visible BasicAWbox. It then
                // mirrors the button state into disableEurovent and into whether hidden sizes are
                // offered.
                foreach (Control cntrl in control_container.Controls)
                    if (cntrl is BasicAWbox && cntrl.Visible)
                        ((BasicAWbox)cntrl).ReCheck();

                disableEurovent = BottomButtonState(BottomButtons.SuperUser);
                config.ShowHiddenSizes = BottomButtonState(BottomButtons.SuperUser);
            }
            else if (e.FiredButton == BottomButtons.CopyToClipboard)
            {
                e.handled = true;
                // The RTF string is loaded into a throwaway RichTextBox only to get its plain
                // text. The clipboard then holds both RTF and plain-text formats, and paste
                // targets pick whichever they support.
                string rtf = Common.SaveRTF(UnitData.CommercialCode, result_document);

                var richTextBox = new RichTextBox();
                richTextBox.Rtf = rtf;

                var clipboard_obj = new DataObject();
                clipboard_obj.SetText(rtf, TextDataFormat.Rtf);
                clipboard_obj.SetText(richTextBox.Text, TextDataFormat.Text);
                Clipboard.SetDataObject(clipboard_obj);
            }
            else if (e.FiredButton == BottomButtons.ShowDocumentation)
            {
                // Supplies the unit code and the caption of the TabPage that hosts this panel.
                e.Data = new string[] { unit_code, FindControl<TabPage>(this).Text };
            }
            else if (e.FiredButton == BottomButtons.Print)
            {
                var ms = new MemoryStream();
                // The PDF is rendered into memory, and e.Data is set only when SavePDF reports
                // success. On failure e.Data keeps whatever it had.
                if (Common.SavePDF((Stream)ms, false, UnitData.CommercialCode, result_document))
                {
                    e.Data = ms;
                }
            }
            else if (e.FiredButton == BottomButtons.ChangeMeasureSystem)
            {
                e.handled = true;
                if (e.Data != null)
                {
                    // Choosing the measure system already in use returns early, so
                    // UpdateMeasureSystem runs only on a real change.
                    if (mSystem == MeasureSystems.EngUS && (MeasureSystems)e.Data == MeasureSystems.EngUS)
                        return;
                    if (mSystem == MeasureSystems.Met_Imp && (MeasureSystems)e.Data == MeasureSystems.Met_Imp)
                        return;
                    if (mSystem == MeasureSystems.SI_EU && (MeasureSystems)e.Data == MeasureSystems.SI_EU)
                        return;

                    mSystem = (MeasureSystems)e.Data;
                    UpdateMeasureSystem();
                }
            }
            else if (e.FiredButton == BottomButtons.AntivibrationKits)
            {
                e.Data = new object[] { Title, anti_vibrations };
            }
            else if (e.FiredButton == BottomButtons.WiringDiagrams)
            {
                // When no wiring diagrams are held yet, a dialog asks for a code of up to 16
                // characters and the diagrams are fetched from the API. When they are held, they
                // are returned directly with the panel Title.
                if (wiring_diagrams == null)
                {
                    var diag = new BasicForm(valnoLio.LocMain.WiringDiagram, BasicForm.Buttons.OkCancel, BasicForm.ControlsBox.CloseOnly)
                    {
                        isDialog = true,
                        ShowIcon = false,
                        ShowInTaskbar = false
                    };
                    var panel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, FlowDirection = FlowDirection.TopDown, WrapContents = false, };

                    diag.Controls.Add(panel);

                    // The dialog is sized from this panel and capped at 600x500. For example, a
                    // 1200x900 panel gives 480x540, which is capped to 480x500.
                    diag.Size = new System.Drawing.Size((int)(Width * 0.4), (int)(Height * 0.6));
                    diag.MaximumSize = new System.Drawing.Size(600, 500);


                    panel.Controls.Add(new Label() { AutoSize = true, Text = valnoLio.LocMain.WiringDiagram_API_Title });
                    panel.Controls.Add(new Label() { AutoSize = true, Text = valnoLio.LocMain.WiringDiagram_API_Input, Padding = new Padding(0, 12, 0, 3) });
                    var inp = new TextBox() { MaxLength = 16, Size = new System.Drawing.Size(300, 29) };
                    panel.Controls.Add(inp);
                    panel.Controls.Add(new Label() { AutoSize = true, Text = valnoLio.LocMain.WiringDiagram_API_Commessa_What, Padding = new Padding(0, 12, 0, 3) });
                    panel.Controls.Add(new Label() { AutoSize = true, Text = Common.ResX(valnoLio.LocMain.WiringDiagram_API_Commessa_What_desc) });
                    panel.Controls.Add(new Label() { AutoSize = true, Text = valnoLio.LocMain.WiringDiagram_API_Commessa_Where, Padding = new Padding(0, 6, 0, 3) });
                    panel.Controls.Add(new Label() { AutoSize = true, Text = Common.ResX(valnoLio.LocMain.WiringDiagram_API_Commessa_Where_desc) });
                    panel.Controls.Add(new Label() { AutoSize = true, Text = valnoLio.LocMain.WiringDiagram_API_Matricola_What, Padding = new Padding(0, 18, 0, 3) });
                    panel.Controls.Add(new Label() { AutoSize = true, Text = Common.ResX(valnoLio.LocMain.WiringDiagram_API_Matricola_What_desc) });
                    panel.Controls.Add(new Label() { AutoSize = true, Text = valnoLio.LocMain.WiringDiagram_API_Matricola_Where, Padding = new Padding(0, 6, 0, 3) });
                    panel.Controls.Add(new Label() { AutoSize = true, Text = Common.ResX(valnoLio.LocMain.WiringDiagram_API_Matricola_Where_desc) });

                    if (diag.ShowDialog(this) == DialogResult.OK)
                    {
                        Cursor = Cursors.WaitCursor;
                        try {
                            // No API request is made while an update is pending. Like cancel and
                            // errors, this returns { Title, null } with e.handled set.
                            if (Updater.IsPending)
                            {
                                e.handled = true;
                                e.Data = new object[] { Title, null };
                                MessageBox.Show(this, valnoLio.LocMain.DocumentOnlineNoConcurrent, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }

                            var api = zentaVio.Generic.GetWiringDiagramsFromAPI(inp.Text);
                            // The API result is used even when it belongs to a different unit
                            // title. The user is only told about the mismatch.
                            if (api.Item1 != Title)
                            {
                                MessageBox.Show(this, valnoLio.LocMain.WiringDiagram_API_Mismatch, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            // On success the typed code, not the Title, is passed on together with
                            // the diagrams.
                            e.Data = new object[] { inp.Text, api.Item2 };
                        } catch (Exception) {
                            e.handled = true;
                            e.Data = new object[] { Title, null };
                            Cursor = Cursors.Default;
                            MessageBox.Show(this, valnoLio.LocMain.WiringDiagram_API_Error, valnoLio.LocMain.WiringDiagram, MessageBoxButtons.OK, MessageBoxIcon.Warning);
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
            else if (e.FiredButton == BottomButtons.Accessories)
            {
                // The accessory dialog works on UnitAccessories. Prices are rebuilt only on OK; on
                // any other result the list the dialog holds is copied back.
                e.handled = true;
                var customBox = new Accessories{
                    engine = config.engine,
                    UnitAccessories = UnitAccessories,
                };
                customBox.FillList();
                if (customBox.ShowDialog(this) == DialogResult.OK)
                {
                    UpdatePrices();
                }
                else
                {
                    UnitAccessories = customBox.UnitAccessories;
                }
            }
            else if (e.FiredButton == BottomButtons.ChangeApplicationLanguage)
            {
                e.handled = true;
                if (e.Data != null)
                {
                    // Choosing the application's own language stores null, which buildResults
                    // treats as the default. Any other language code is kept and the results are
                    // rebuilt.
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
            else if (e.FiredButton == BottomButtons.ShowEurovent)
            {
                e.handled = true;
                // The checkbox shows Eurovent data, so its inverse is stored as disableEurovent
                // before the results are rebuilt.
                disableEurovent = !e.isChecked;
                buildResults();
            }

            // Everything below runs only for Calculate. All other buttons have finished by this
            // point.
            if (e.FiredButton != BottomButtons.Calculate)
            {
                return;
            }

            // A calculation is refused when the current size cannot be selected.
            if (!config.IsCurrentSizeSelectable)
            {
                MessageBox.Show(FindForm(), valnoLio.Selection.noSelection, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Pushes the current option choices into the configuration before the inputs are
            // validated.
            config_Changed(null, new ConfigBuilder.OptionArgs() { FiredKey = "calculation" });// background update of user choices

            // For each enabled part-load section, any visible box must validate. A visible AHRI
            // box also needs at least two rows, so a single-row AHRI table stops the calculation
            // with an error.
            if (Cooling.PartloadToggle.Checked)
            {
                if (Cooling.PartloadBox.Visible)
                    if (!Cooling.PartloadBox.IsValidated())
                        return;

                if (Cooling.PartloadBox4AHRI.Visible)
                {
                    if (!Cooling.PartloadBox4AHRI.IsValidated())
                        return;
                    if (Cooling.PartloadBox4AHRI.GetRowsCount < 2) // controllo su parziali per AHRI
                    {
                        MessageBox.Show(FindForm(), valnoLio.Selection.partload_Min2RowsForAHRI, valnoLio.Selection.PartLoad_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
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
                    if (Heating.PartloadBox4AHRI.GetRowsCount < 2) // controllo su parziali per AHRI
                    {
                        MessageBox.Show(FindForm(), valnoLio.Selection.partload_Min2RowsForAHRI, valnoLio.Selection.PartLoad_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
            }

            if (Recovery.PartloadToggle.Checked)
            {
                if (Recovery.PartloadBox.Visible)
                    if (!Recovery.PartloadBox.IsValidated())
                        return;

                if (Recovery.PartloadBox4AHRI.Visible)
                {
                    if (!Recovery.PartloadBox4AHRI.IsValidated())
                        return;
                    if (Recovery.PartloadBox4AHRI.GetRowsCount < 2) // controllo su parziali per AHRI
                    {
                        MessageBox.Show(FindForm(), valnoLio.Selection.partload_Min2RowsForAHRI, valnoLio.Selection.PartLoad_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
            }


            // Outside super-user mode, any visible BasicAWbox or BasicInputRow with an error
            // blocks the calculation. Super users skip this mask check.
            if (!BottomButtonState(BottomButtons.SuperUser))
            {
                var errorCount = control_container.Controls.OfType<BasicAWbox>().Count(o => o.HasError() && o.Visible);
                errorCount += control_container.Controls.OfType<BasicInputRow>().Count(o => o.HasError && o.Visible);

                if (errorCount > 0)
                {
                    MessageBox.Show(FindForm(), valnoLio.LocMain.Selection_MaskErrors, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            // The button is disabled during the calculation. Each return below re-enables it, as
            // does the end of the method.
            obj.Enabled = false;
            e.handled = true;

            Cursor = Cursors.WaitCursor;

            // A fresh UnitData is built for every calculation, so nothing from a previous result
            // carries over.
            UnitData = new Calculator.sAWchiller { UnitCode = unit_code, CommercialCode = config.CommercialCode };
            // Cooling and heating part-load boxes are checked again, now together with section
            // visibility. Recovery is not part of this check.
            if ((Cooling.Visible & Cooling.PartloadToggle.Checked && !Cooling.PartloadBox.IsValidated()) | (Heating.Visible & Heating.PartloadToggle.Checked && !Heating.PartloadBox.IsValidated()))
            {
                Cursor = Cursors.Default;
                MessageBox.Show(FindForm(), valnoLio.Selection.PartLoad_BadValues, valnoLio.Selection.PartLoad_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                obj.Enabled = true;
                return;
            }

            SetOperatingData(UnitData);

            // In super-user mode the calculator is told to skip status errors, and a failed
            // GetUnitData does not stop the flow. Otherwise the error messages are joined under
            // the noSelection text and the calculation ends.
            uCalc.SkipStatusOnErrors = BottomButtonState(BottomButtons.SuperUser);
            if (!uCalc.GetUnitData(ref UnitData) && !BottomButtonState(BottomButtons.SuperUser))
            {
                Cursor = Cursors.Default;
                MessageBox.Show(FindForm(), valnoLio.Selection.noSelection + NewLine + NewLine + string.Join(NewLine, Common.GetErrorText(UnitData.Messages).ToArray()), valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
                obj.Enabled = true;

                return;
            }

            // A zero tolerance for the asked cooling capacity resets the visible target-capacity
            // input to 0.
            if (Cooling.OutCapacity.Visible && UnitData.Results.Cooling.Capacity_Asked_Tolerance == 0)
                Cooling.OutCapacity.InputValue = 0;

            // The results panel always offers print, save, clipboard and mail. Cloud and
            // measure-system buttons depend on AppFeatures, documentation also needs the button
            // enabled here, and Eurovent needs super-user enabled plus a EUROVENT certification
            // for the unit.
            show_results = new BackPanel
            {
                Title = UnitData.CommercialCode,
                ShowButtons = BottomButtons.Print | BottomButtons.SaveToDisk | BottomButtons.CopyToClipboard | BottomButtons.SendViaMail
            };
            if (AppFeatures.ShowCloud)
            {
                show_results.ShowButtons |= BottomButtons.CloudUpload;
            }
            if (AppFeatures.ShowMeasures)
            {
                show_results.ShowButtons |= BottomButtons.ChangeMeasureSystem;
            }
            if (BottomButtonEnable(BottomButtons.ShowDocumentation) && AppFeatures.ShowDocumentation)
            {
                show_results.ShowButtons |= BottomButtons.ShowDocumentation;
            }

            if (BottomButtonEnable(BottomButtons.SuperUser) && CheckCertification(config.UnitCode, "EUROVENT"))
            {
                show_results.ShowButtons |= BottomButtons.ShowEurovent;
                show_results.BottomButtonState(BottomButtons.ShowEurovent, !disableEurovent);
            }

            // Previous and next size entries appear only when there is more than one size, and
            // each is enabled by the index bounds. For example, with 3 sizes at index 2, previous
            // is enabled and next is disabled.
            if (config.SizesNumber != 1)
            {
                show_results.MenuAdd("movePrevious", valnoLio.LocMain.Selection_SizePrevious, SizeMove, false);
                show_results.MenuAdd("moveNext", valnoLio.LocMain.Selection_SizeNext, SizeMove, false);
                show_results.MenuEnabled(0, config.SizeIndex != 0);
                show_results.MenuEnabled(1, config.SizeIndex != config.SizesNumber - 1);
            }

            // Buttons on the results panel are routed back to this same handler, and its closing
            // is routed to ClosingResults.
            show_results.ClickedButton += BottomButtons_Click;
            show_results.ClosingPanel += ClosingResults;

            show_results.Tag = this;

            // The results always open in the default language, whatever language was chosen on a
            // previous results panel.
            current_language = null;
            buildResults();

            Cursor = Cursors.Default;
            show_results.Show(this.Parent);
            obj.Enabled = true;


        }

        /// <summary>
        /// On closing, the first control of the results container is disposed as a WebBrowser. Any
        /// exception, such as an empty container or a different control type, is ignored.
        /// </summary>
        private void ClosingResults(object sender, EventArgs e)
        {
            try
            {
                ((WebBrowser)show_results.control_container.Controls[0]).Dispose();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds the option list for DWG export. For the listed NRG codes and for any NPG unit,
        /// the first letter of "plumbing" is remapped by position I, J, C, K to P, D, A, B. For NPG
        /// units, "rec_plumbing" is also remapped M, N to R, S. For example, "J2" becomes "D2"; a
        /// first letter outside the list is kept.
        /// </summary>
        private string[] GetDwgConfig()
        {
            var config = this.config.GetChosenOptions();
            if (unit_code.IsWithin("NRG_2106_CO", "NRG_2205L_CO", "NRG_2307_FC", "NRG_2109_HP", "NRG_2607_HP") || unit_code.StartsWith("NPG"))
            {
                var p = new[] { "P", "D", "A", "B" };
                // Only the first character is mapped; the rest of the option value is appended
                // unchanged.
                var x = Array.IndexOf(new[] { "I", "J", "C", "K" }, config[this.config.GetKeyIndex("plumbing")].Substring(0, 1));
                if (x != -1)
                    config[this.config.GetKeyIndex("plumbing")] = p[x] + config[this.config.GetKeyIndex("plumbing")].Substring(1);
            }
            if (unit_code.StartsWith("NPG"))
            {
                var p = new[] { "R", "S" };
                var x = Array.IndexOf(new[] { "M", "N" }, config[this.config.GetKeyIndex("rec_plumbing")].Substring(0, 1));
                if (x != -1)
                    config[this.config.GetKeyIndex("rec_plumbing")] = p[x] + config[this.config.GetKeyIndex("rec_plumbing")].Substring(1);
            }
            return config.ToArray();
        }


        /// <summary>
        /// Serializes the selection as a compact JSON array of three items. The first is a header
        /// object holding format version 3, codes, button states, measure system, the EGR choice
        /// and the operation-mode visibility. The second is UnitData and the third is
        /// UnitAccessories.
        /// </summary>
        private string SaveSelectionData()
        {
            var config_part = new JObject(
                new JProperty("version", 3),
                new JProperty("selName", Name),
                new JProperty("unitCode", unit_code),
                new JProperty("comCode", this.config.CommercialCode),
                new JProperty("unitCatalog", CountryInfo.Catalog),
                new JProperty("unitType", zentaVio.Generic.GetSubType(unit_code)),
                new JProperty("button_techdoc", BottomButtonState(BottomButtons.TechnicalDoc)),
                new JProperty("button_compact", BottomButtonState(BottomButtons.CompactOutput)),
                new JProperty("measure_system", mSystem),
                new JProperty("req_pressure", RequiredPressure.Visible),
                new JProperty("EGRtype", EGR.SelectedValue),
                new JProperty("op_visibility", new JArray(new JArray(operationMode.SelectedIndex, new JValue(Cooling.Visible), new JValue(EvaporatorLess.Visible), new JValue(FreeCooling.Visible), new JValue(Heating.Visible), new JValue(Recovery.Visible))))
                );
            // The superuser key is written only when super-user mode is on, so its absence means
            // off.
            if (BottomButtonState(BottomButtons.SuperUser))
            {
                config_part.Add(new JProperty("button_superuser", BottomButtonState(BottomButtons.SuperUser)));
            }
            // Prices are stored only while the grid is visible. Each row is saved as a six-element
            // array taken from the grid items.
            if (UnitPriceGrid.Visible)
            {
                var pricegrid = new JProperty("prices", new JObject(
                    new JProperty("multiplier", UnitPriceGrid.Multiplier),
                    new JProperty("currency", UnitPriceGrid.Currency),
                    new JProperty("is_partial", UnitPriceGrid.IsPartial),
                    new JProperty("rows", new JArray(
                        UnitPriceGrid.GetItems().Select(c => new JArray(c.Item1, c.Item2, c.Item3, c.Item4, c.Item5, c.Item6))
                        ))
                    ));
                config_part.Add(pricegrid);
            }

            return JsonConvert.SerializeObject(
                new List<JToken>() {
                    config_part,
                    JObject.Parse(JsonConvert.SerializeObject(UnitData)),
                    JArray.Parse(JsonConvert.SerializeObject(UnitAccessories))
                }
                , Newtonsoft.Json.Formatting.None);
        }
        /// <summary>
        /// Sends the selection to the cloud service and returns the ID it assigns. Any exception is
        /// logged and turned into -1, which the CloudUpload branch reports as a save error.
        /// </summary>
        private int UploadToCloud()
        {
            var ID = -1;
            try
            {
                var client = new CloudingService.magCloud();
                // Credentials go with the request: the email, and the password passed through
                // EncryptString. Unit code, subtype, catalog, commercial code, description and the
                // JSON from SaveSelectionData travel with them.
                ID = client.AddSelection(
                    Current.User.Email,
                    zentaVio.Generic.EncryptString(Current.User.Password, zentaVio.Generic.Fmt_3d(-1, null)),
                    Common.ApplicationInfo.ProductFullVersion,
                    zentaVio.Generic.GetSubType(unit_code),
                    unit_code,
                    CountryInfo.Catalog,
                    config.CommercialCode,
                    UnitData.Description,
                    SaveSelectionData()
                    );
            }
            catch (Exception ex)
            {
                Logger.WriteLine("Check_AW -> Saving to Cloud: " + ex.Message, true);
                return -1;
            }
            return ID;
        }
        /// <summary>
        /// Menu handler for the size entries. A sender named "moveNext" steps forward; any other
        /// sender, including "movePrevious", steps back.
        /// </summary>
        private void SizeMove(object sender, EventArgs e)
        {
            if (((Control)sender).Name == "moveNext")
            {
                SizeMove(true);
            }
            else
            {
                SizeMove(false);
            }
        }

    }
}
