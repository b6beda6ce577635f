/*
 * Handles the bottom-bar buttons of the Check_UP selection panel and of the results panel it
 * opens. BottomButtons_Click switches on the fired button. Export, print, clipboard, mail and
 * cloud actions work on UnitData and result_document. Calculate validates the inputs, runs
 * uCalc.GetUnitData and builds a new BackPanel in show_results, whose own clicks come back to the
 * same handler. SizeMove steps to the nearest size that calculates. Clone opens a fresh Check_UP
 * on a new tab, and SaveSelectionData turns the selection into the JSON that UploadToCloud sends.
 */
using System.Windows.Forms;
using System;
using System.Linq;
using zentaVio;
using System.Drawing.Printing;
using static Aldenex.ChillerSelector.Calculator;
using Newtonsoft.Json;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.IO;

namespace Magellano.Tools
{
    public partial class Check_UP : BackPanel
    {

        /// <summary>
        /// Shared by this panel and the results panel. Buttons handled here set e.handled. Buttons
        /// that only need data (BIM, DWG, documentation, print, antivibration kits, and wiring
        /// diagrams when fetched or cached) fill e.Data and leave e.handled as it was, so whatever
        /// raised the event can use that data.
        /// </summary>
        void BottomButtons_Click(object sender, ButtonsArgs e)
        {
            System.Windows.Forms.Control pressedButton = (System.Windows.Forms.Control)sender;
            // Calculate disables the sender while it works, so a click that arrives while the
            // control is disabled is ignored.
            if (pressedButton.Enabled == false) { return; }
            #region FiredButtons
            if (e.FiredButton == BottomButtons.SaveToDisk)
            {
                e.handled = true;
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                // Slashes are not allowed in file names, so a commercial code such as "AB/12" is
                // offered as "AB-12".
                saveFileDialog.FileName = UnitData.CommercialCode.Replace("/", "-");
                saveFileDialog.DefaultExt = "pdf";
                saveFileDialog.Filter = "Adobe PDF (*.pdf)|*.pdf|Rich Text Format (*.rtf)|*.rtf|Microsoft Excel (*.xlsx)|*.xlsx";
                if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    Cursor = Cursors.WaitCursor;
                    // FilterIndex is 1-based and follows the order of the Filter entries: 1 is
                    // PDF, 2 is RTF, 3 is xlsx. Any other value writes nothing.
                    switch (saveFileDialog.FilterIndex)
                    {
                        case 1:
                            // PDF
                            Common.SavePDF(saveFileDialog.FileName, UnitData.CommercialCode, result_document);
                            break;
                        case 2:
                            // RTF
                            Common.SaveRTF(saveFileDialog.FileName, UnitData.CommercialCode, result_document);
                            break;
                        case 3:
                            Common.SaveXLS(saveFileDialog.FileName, UnitData.CommercialCode, result_document);
                            break;
                    }
                    Cursor = Cursors.Default;
                }
            } else if (e.FiredButton == BottomButtons.exportBIM) {
                // Only the CAD document for the unit and its chosen options is put in e.Data; the
                // export itself is left to the receiver.
                e.Data = zentaVio.Generic.GetCadDocument(unit_code, "BIM", config.GetChosenOptions().ToArray());
            } else if(e.FiredButton == BottomButtons.exportDWG) {
                e.Data = zentaVio.Generic.GetCadDocument(unit_code, "DWG", config.GetChosenOptions().ToArray());
            }
            else if (e.FiredButton == BottomButtons.SendViaMail)
            {
                e.handled = true;
                Common.SendViaMail(UnitData.CommercialCode, result_document, null);
            }
            else if (e.FiredButton == BottomButtons.CloudUpload)
            {
                e.handled = true;
                // Cloud saving needs a logged-in user; otherwise a warning is shown and nothing is
                // sent.
                if (MySession.Current.User.isLogged == false)
                {
                    System.Windows.Forms.MessageBox.Show(this, valnoLio.LocMain.Cloud_NotLogged, valnoLio.LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                // chiedo conferma 
                if (System.Windows.Forms.MessageBox.Show(this, valnoLio.LocMain.Cloud_SaveTo, valnoLio.LocMain.Cloud_Title, MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No) return;

                // UploadToCloud returns -1 both when the service reports -1 and when the call
                // throws, so any other value counts as success.
                if (UploadToCloud() != -1) System.Windows.Forms.MessageBox.Show(this, valnoLio.LocMain.Cloud_SaveOk, valnoLio.LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Question);
                else System.Windows.Forms.MessageBox.Show(this, valnoLio.LocMain.Cloud_SaveError, valnoLio.LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (e.FiredButton == BottomButtons.SuperUser)
            {
                // Toggling super-user makes every visible BasicAWbox re-check itself. The Eurovent
                // flag and the hidden-size setting then follow the new toggle state.
                foreach (System.Windows.Forms.Control item in control_container.Controls)
                {
                    if(item is BasicAWbox && item.Visible) ((BasicAWbox)item).ReCheck();
                }
                disableEurovent = BottomButtonState(BackPanel.BottomButtons.SuperUser);
                config.ShowHiddenSizes = BottomButtonState(BackPanel.BottomButtons.SuperUser);
            }
            else if (e.FiredButton == BottomButtons.CopyToClipboard)
            {
                e.handled = true;
                // The clipboard gets both RTF and plain text. The hidden RichTextBox only turns
                // the RTF into plain text for applications that cannot paste RTF.
                string strRTF = Common.SaveRTF(UnitData.CommercialCode, result_document);

                RichTextBox RtfCopy = new RichTextBox();
                RtfCopy.Rtf = strRTF;
                DataObject DataObjCopy = new DataObject();
                DataObjCopy.SetText(strRTF, TextDataFormat.Rtf);
                DataObjCopy.SetText(RtfCopy.Text, TextDataFormat.Text);
                Clipboard.SetDataObject(DataObjCopy);
            }
            else if (e.FiredButton == BottomButtons.ShowDocumentation)
            {
                // Passes the unit code and the caption of the TabPage that Common.FindControl
                // finds for this panel.
                e.Data = new string[] { unit_code, Common.FindControl<TabPage>(this).Text };
            }
            else if (e.FiredButton == BottomButtons.Print)
            {
                // The PDF is rendered into memory for printing. If SavePDF returns false, e.Data
                // is left untouched.
                MemoryStream oDocument = new MemoryStream();
                if (Common.SavePDF(oDocument, false, UnitData.CommercialCode, result_document))
                {
                    e.Data = oDocument;
                }
            }
            else if (e.FiredButton == BottomButtons.ChangeMeasureSystem)
            {
                e.handled = true;
                // A null e.Data means no system was chosen. Picking the system already active
                // returns early, so UpdateMeasureSystem runs only on a real change.
                if (e.Data != null)
                {
                    if (mSystem == Generic.MeasureSystems.International && (Generic.MeasureSystems)e.Data == Generic.MeasureSystems.International) return;
                    if (mSystem == Generic.MeasureSystems.IP && (Generic.MeasureSystems)e.Data == Generic.MeasureSystems.IP) return;
                    if (mSystem == Generic.MeasureSystems.US && (Generic.MeasureSystems)e.Data == Generic.MeasureSystems.US) return;

                    mSystem = (Generic.MeasureSystems)e.Data;
                    UpdateMeasureSystem();
                }
            }
            else if (e.FiredButton == BottomButtons.AntivibrationKits)
            {
                // Hands the panel title and the stored antivibration kits to the receiver.
                e.Data = new object[] { this.Title, anti_vibrations };
            }
            else if (e.FiredButton == BottomButtons.WiringDiagrams)
            {
                // When no wiring diagrams are stored, the user is asked for a code of at most 16
                // characters, and the diagrams are fetched from the online API. On success e.Data
                // is {code, table}. On cancel or failure it is {Title, null} and e.handled is set.
                if (wiring_diagrams == null) {

                    BasicForm oDialog = new BasicForm(valnoLio.LocMain.WiringDiagram, BasicForm.Buttons.OkCancel, BasicForm.ControlsBox.CloseOnly) { isDialog = true, ShowIcon = false, ShowInTaskbar = false };
                    FlowLayoutPanel oHolder = new FlowLayoutPanel() { Dock = DockStyle.Top, AutoSize = true, FlowDirection = FlowDirection.TopDown, WrapContents = false };

                    oDialog.Controls.Add(oHolder);
                    oDialog.Size = new System.Drawing.Size((int)(this.Width * .4), (int)(this.Height * .5));
                    oDialog.MaximumSize = new System.Drawing.Size(600, 500);

                    oHolder.Controls.Add(new Label() { AutoSize = true, Text = valnoLio.LocMain.WiringDiagram_API_Title });
                    oHolder.Controls.Add(new Label() { AutoSize = true, Text = valnoLio.LocMain.WiringDiagram_API_Input, Padding = new Padding(0, 12, 0, 3) });
                    TextBox txtCode = new TextBox() { MaxLength = 16, Size = new System.Drawing.Size(300, 29) };
                    oHolder.Controls.Add(txtCode);
                    oHolder.Controls.Add(new Label() { AutoSize = true, Text = valnoLio.LocMain.WiringDiagram_API_Commessa_What, Padding = new Padding(0, 12, 0, 3) });
                    oHolder.Controls.Add(new Label() { AutoSize = true, Text = Common.ResX(valnoLio.LocMain.WiringDiagram_API_Commessa_What_desc) });
                    oHolder.Controls.Add(new Label() { AutoSize = true, Text = valnoLio.LocMain.WiringDiagram_API_Commessa_Where, Padding = new Padding(0, 6, 0, 3) });
                    oHolder.Controls.Add(new Label() { AutoSize = true, Text = Common.ResX(valnoLio.LocMain.WiringDiagram_API_Commessa_Where_desc) }); 
                    oHolder.Controls.Add(new Label() { AutoSize = true, Text = valnoLio.LocMain.WiringDiagram_API_Matricola_What, Padding = new Padding(0, 18, 0, 3) });
                    oHolder.Controls.Add(new Label() { AutoSize = true, Text = Common.ResX(valnoLio.LocMain.WiringDiagram_API_Matricola_What_desc) });
                    oHolder.Controls.Add(new Label() { AutoSize = true, Text = valnoLio.LocMain.WiringDiagram_API_Matricola_Where, Padding = new Padding(0, 6, 0, 3) });
                    oHolder.Controls.Add(new Label() { AutoSize = true, Text = Common.ResX(valnoLio.LocMain.WiringDiagram_API_Matricola_Where_desc) });

                    if (oDialog.ShowDialog(this) == DialogResult.OK) {
                        Cursor = Cursors.WaitCursor;
                        try {
                            

                            // While Updater.IsPending is true the online request is refused, and
                            // the same {Title, null} result as a cancel is returned.
                            if (Updater.IsPending) {
                                e.handled = true;
                                e.Data = new object[] { this.Title, null };
                                MessageBox.Show(this, valnoLio.LocMain.DocumentOnlineNoConcurrent, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }

                            Tuple<string, string[,]> oAPI = Generic.GetWiringDiagramsFromAPI(txtCode.Text);

                            // A different unit name from the API only produces a notice; the
                            // fetched table is still used.
                            if (oAPI.Item1 != this.Title) MessageBox.Show(this, valnoLio.LocMain.WiringDiagram_API_Mismatch, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                            e.Data = new object[] { txtCode.Text, oAPI.Item2 };

                        } catch {

                            e.handled = true;
                            e.Data = new object[] { this.Title, null };
                            // The cursor is reset here because the return skips the reset after
                            // the try block.
                            Cursor = Cursors.Default;
                            MessageBox.Show(this, valnoLio.LocMain.WiringDiagram_API_Error, valnoLio.LocMain.WiringDiagram, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                        Cursor = Cursors.Default;
                    } else {
                        e.handled = true;
                        e.Data = new object[] { this.Title, null };
                    }
                }
                else
                {
                    // Diagrams already held in wiring_diagrams are passed on without asking the
                    // API.
                    e.Data = new object[] { this.Title, wiring_diagrams };
                }
            }
            else if (e.FiredButton == BottomButtons.ChangeApplicationLanguage)
            {
                e.handled = true;
                if (e.Data != null) 
                {
                    // Choosing the application's own language stores null instead of the code. Any
                    // other choice is stored as is, and the results are rebuilt with it.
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
                // The toggle shows Eurovent data when checked, so the stored flag is its inverse.
                disableEurovent = !e.isChecked;
                buildResults();
            }
            #endregion
            // Every button except Calculate stops here; only Calculate goes on to run the
            // selection.
            if (e.FiredButton != BottomButtons.Calculate) return;

            #region Seleziono
            // check min / max
            if (config.IsCurrentSizeSelectable == false)
            {
                // A size that cannot be selected stops the calculation before any input is
                // validated.
                System.Windows.Forms.MessageBox.Show(this.FindForm(), valnoLio.Selection.noSelection, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // mi assicuro che tutto sia confermato
            config_Changed(null, new ConfigBuilder.OptionArgs { FiredKey = "calculation" });

            // In super-user mode, input fields with errors do not block the calculation.
            if (BottomButtonState(BottomButtons.SuperUser) == false)
            {
                // Any single visible box or input row with an error is enough to stop the
                // calculation.
                if (control_container.Controls.OfType<BasicAWbox>().Count(o => o.HasError() && o.Visible) > 0 ||
                    control_container.Controls.OfType<BasicInputRow>().Count(o => o.HasError && o.Visible) > 0)
                {
                    System.Windows.Forms.MessageBox.Show(this.FindForm(), valnoLio.LocMain.Selection_MaskErrors, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            // The sender stays disabled until the calculation ends, and every exit path below
            // re-enables it. This, together with the check at the top, stops a second click from
            // starting a parallel calculation.
            pressedButton.Enabled = false;
            e.handled = true;
            Cursor = Cursors.WaitCursor;
            
            // compio i vari step della selezione

            UnitData = new sCapsule
            {
                UnitCode = unit_code,
                CommercialCode = config.CommercialCode,
            };

            // The non-short-circuit | evaluates all three conditions. A part-load box blocks the
            // calculation only when its toggle is checked and it fails IsValidated.
            if ((Cooling.PartloadToggle.Checked && Cooling.PartloadBox.IsValidated() == false) | (Recovery.PartloadToggle.Checked && Recovery.PartloadBox.IsValidated() == false) | (Booster.PartloadToggle.Checked && Booster.PartloadBox.IsValidated() == false))
            {
                Cursor = Cursors.Default;
                System.Windows.Forms.MessageBox.Show(FindForm(), valnoLio.Selection.PartLoad_BadValues, valnoLio.Selection.PartLoad_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                pressedButton.Enabled = true;
                return;
            }

            // entro nel motore di calcolo
            SetOperatingData(UnitData);

            // In super-user mode the engine skips status on errors, and a failed GetUnitData below
            // is ignored, so results are built even for a failing unit.
            uCalc.SkipStatusOnErrors = BottomButtonState(BackPanel.BottomButtons.SuperUser);

            if (uCalc.GetUnitData(ref UnitData) == false && BottomButtonState(BackPanel.BottomButtons.SuperUser) == false)
            {
                Cursor = Cursors.Default;
                // The error box joins the text of every message in UnitData.Messages below the
                // no-selection line.
                System.Windows.Forms.MessageBox.Show(FindForm(), valnoLio.Selection.noSelection + Environment.NewLine + Environment.NewLine + String.Join(Environment.NewLine, Common.GetErrorText(UnitData.Messages, null).ToArray()), valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
                pressedButton.Enabled = true;
                return;
            }

            #endregion

            // A new results panel is built on each calculation with the fixed set of output
            // buttons; optional buttons are added below.
            show_results = new BackPanel();
            show_results.Title = UnitData.CommercialCode;
            show_results.ShowButtons = BottomButtons.Print | BottomButtons.SendViaMail | BottomButtons.CopyToClipboard | BottomButtons.SaveToDisk | BottomButtons.TechnicalDoc | BottomButtons.CompactOutput | BottomButtons.SuperUser;
            
            // Cloud, measure-system and documentation buttons appear only when their feature flags
            // allow it, and documentation also needs its button enabled on this panel.
            if (AppFeatures.ShowCloud) show_results.ShowButtons |= BottomButtons.CloudUpload;
            if (AppFeatures.ShowMeasures) show_results.ShowButtons |= BottomButtons.ChangeMeasureSystem;
            if(BottomButtonEnable(BottomButtons.ShowDocumentation) && AppFeatures.ShowDocumentation) show_results.ShowButtons |= BottomButtons.ShowDocumentation;
            // The Eurovent toggle appears only when the super-user button is enabled and the unit
            // has a Eurovent certification. Its initial check state is the inverse of
            // disableEurovent.
            if (BottomButtonEnable(BottomButtons.SuperUser) && Generic.CheckCertification(config.UnitCode, "EUROVENT")) {
                show_results.ShowButtons |= BottomButtons.ShowEurovent;
                show_results.BottomButtonState(BottomButtons.ShowEurovent, !disableEurovent);
            }
            
            // Menu item 0 moves to the previous size and item 1 to the next. For example, with 5
            // sizes at index 4, only "previous" stays enabled; with SizesNumber equal to 1 no menu
            // is added.
            if (config.SizesNumber != 1)
            {
                show_results.MenuAdd("movePrevious", valnoLio.LocMain.Selection_SizePrevious, SizeMove);
                show_results.MenuAdd("moveNext", valnoLio.LocMain.Selection_SizeNext, SizeMove);
                show_results.MenuEnabled(0, config.SizeIndex != 0);
                show_results.MenuEnabled(1, config.SizeIndex != config.SizesNumber - 1);
            }
            // Results-panel clicks come back through this same method, and Tag points back to this
            // panel.
            show_results.ClickedButton += BottomButtons_Click;
            show_results.ClosingPanel += ClosingResults;
            show_results.Tag = this;

            // Every new results panel starts in the application's language.
            current_language = null;
            buildResults();
            Cursor = Cursors.Default;
            show_results.Show(Parent);

            pressedButton.Enabled = true;
        }

        /// <summary>
        /// Disposes the first control of the results container as a WebBrowser. Any exception, for
        /// example when that control is not a WebBrowser, is swallowed.
        /// </summary>
        void ClosingResults(object sender, EventArgs e)
        {
            // Ho un ottima ragione per fare ciò, vi prego non giudicatemi: https://social.msdn.microsoft.com/Forums/en-US/b5e7a83a-a377-42e2-9728-e9d4b24cff23/webbrowser-control-uncaught-javascript-error-elementhandocalllong-returned-an-error?forum=ieextensiondevelopment
            try { ((WebBrowser)(show_results.control_container.Controls[0])).Dispose(); } catch { }
        }

        /// <summary>
        /// Builds a two-element JSON array. The first element is a version-2 object with the
        /// selection settings; the second is UnitData serialised by Json.NET. The super-user flag
        /// is written only when on, and prices only when the price grid is visible.
        /// </summary>
        string SaveSelectionData()
        {
            JObject oSelection = new JObject {
                new JProperty("version", 2),
                new JProperty("selName", this.Name),
                new JProperty("unitCode", unit_code),
                new JProperty("comCode", config.CommercialCode),
                new JProperty("unitCatalog", Generic.CountryInfo.Catalog),
                new JProperty("unitType", Generic.GetSubType(unit_code)),
                new JProperty("button_techdoc", BottomButtonState(BottomButtons.TechnicalDoc)),
                new JProperty("button_compact", BottomButtonState(BottomButtons.CompactOutput)),
                new JProperty("measure_system", mSystem)
            };
            if (BottomButtonState(BottomButtons.SuperUser)) oSelection.Add(new JProperty("button_superuser", true));
            if (UnitPriceGrid.Visible)
            {
                // Each price row becomes an array of the six values of the grid item, in tuple
                // order.
                JProperty oPriceList = new JProperty("prices", new JObject {
                        new JProperty("multiplier", UnitPriceGrid.Multiplier),
                        new JProperty("currency", UnitPriceGrid.Currency),
                        new JProperty("is_partial", UnitPriceGrid.IsPartial),
                        new JProperty("rows", new JArray(UnitPriceGrid.GetItems().Select(c => new JArray {
                                                                                                   new JValue(c.Item1),
                                                                                                   new JValue(c.Item2),
                                                                                                   new JValue(c.Item3),
                                                                                                   new JValue(c.Item4),
                                                                                                   new JValue(c.Item5),
                                                                                                   new JValue(c.Item6)
                                })
                            ))
                });
                oSelection.Add(oPriceList);
            }

            // Recupero gli eventuali errori
            JObject messages = JObject.Parse(JsonConvert.SerializeObject(UnitData));

            // devo compilare gli array in una lista
            List<JToken> oDoc = new List<JToken>() {
                oSelection,
                messages
            };

            // Formatting.None gives a single-line string shaped like [{"version":2,...},{...}].
            return JsonConvert.SerializeObject(oDoc, Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// Returns the value from the cloud service's AddSelection, or -1 when the call throws; the
        /// exception message is logged. The password goes through Generic.EncryptString before it
        /// is sent.
        /// </summary>
        int UploadToCloud()
        {
            int result = -1;
            try
            {
                Magellano.CloudingService.magCloud ws = new Magellano.CloudingService.magCloud();

                // The payload carries the product version, the unit's subtype, code, catalog,
                // commercial code, description and the JSON from SaveSelectionData.
                result = ws.AddSelection(MySession.Current.User.Email, Generic.EncryptString(MySession.Current.User.Password, Generic.Fmt_3d(-1d, null)),
                                                    Common.ApplicationInfo.ProductFullVersion,
                                                    Generic.GetSubType(unit_code),
                                                    unit_code,
                                                    Generic.CountryInfo.Catalog,
                                                    config.CommercialCode,
                                                    UnitData.Description,
                                                    SaveSelectionData());

                    
                   

            }
            catch (System.Exception ex)
            {
                Logger.WriteLine("Check_UP -> Saving to Cloud: " + ex.Message, true);
                return -1;
            }
            return result;
        }

        /// <summary>
        /// A menu item named "moveNext" moves forward; any other sender moves back.
        /// </summary>
        void SizeMove(object sender, EventArgs e)
        {
            if (((System.Windows.Forms.Control)sender).Name == "moveNext") SizeMove(true);
            else SizeMove(false);
        }

        /// <summary>
        /// Steps through sizes in one direction until one calculates, or until super-user mode
        /// accepts the first size reached. Sizes that fail are skipped. Operating data is set on
        /// pass once, and only its commercial code changes per step.
        /// </summary>
        public void SizeMove(bool next)
        {
            Cursor = Cursors.WaitCursor;
            bool calc = false;
            string previous_cc = config.CommercialCode;
            sCapsule pass = new sCapsule
            {
                UnitCode = unit_code,
                CommercialCode = config.CommercialCode,
            };
            SetOperatingData(pass);

            // Without a results panel attached to a parent there is nothing to refresh, so no size
            // change is made.
            if (show_results == null || show_results.Parent == null)
            {
                Cursor = Cursors.Default;
                return;
            }

            if (next)
            {
                // SizeNext returns false when no size is left. For example, from index 2 of 5, if
                // size 3 fails and size 4 calculates, the loop stops at 4.
                while (config.SizeNext(true))
                {
                    pass.CommercialCode = config.CommercialCode;
                    if (uCalc.GetUnitData(ref pass) || BottomButtonState(BottomButtons.SuperUser))
                    {
                        calc = true;
                        break;
                    }
                }
            }
            else
            {
                while (config.SizePrevious(true))
                {
                    pass.CommercialCode = config.CommercialCode;
                    if (uCalc.GetUnitData(ref pass) || BottomButtonState(BottomButtons.SuperUser))
                    {
                        calc = true;
                        break;
                    }
                }
            }

            // Nothing is copied to UnitData on failure, so the open results still show the
            // previous size.
            if (calc == false)
            {
                // No size in the chosen direction could be calculated, so the configuration goes
                // back to the commercial code it had before the move. The error text comes from
                // the last size tried.
                config.CommercialCode = previous_cc;
                Cursor = Cursors.Default;
                System.Windows.Forms.MessageBox.Show(this, valnoLio.Selection.noSelection + Environment.NewLine + Environment.NewLine + String.Join(Environment.NewLine, Common.GetErrorText(pass.Messages, null).ToArray()), valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // UnitData takes a DeepCopy of pass rather than the same reference.
            UnitData = pass.DeepCopy();

            // Same menu rule as after Calculate, now using the new SizeIndex.
            show_results.MenuEnabled(0, config.SizeIndex != 0);
            show_results.MenuEnabled(1, config.SizeIndex != config.SizesNumber - 1);

            // The configuration re-checks against the new size before the title and results are
            // refreshed.
            config.ReCheck(); 
            show_results.Title = UnitData.CommercialCode;
            buildResults();

            Cursor = Cursors.Default;

        }

        /// <summary>
        /// Adds a new tab to the first TabControlExtra found among the form's direct child
        /// controls. It shows a new Check_UP seeded with the current unit code, commercial code and
        /// operating data.
        /// </summary>
        public void Clone()
        {
            sCapsule cloneData = new sCapsule();

            TabPage _customPage = new TabPage();
            TradeWright.UI.Forms.TabControlExtra _tabControlExtra = null;

            foreach (System.Windows.Forms.Control oCon in this.FindForm().Controls)
            {
                if (oCon is TradeWright.UI.Forms.TabControlExtra)
                {
                    _tabControlExtra = (TradeWright.UI.Forms.TabControlExtra)oCon;
                    break;
                }

            }

            cloneData.UnitCode = unit_code;
            cloneData.CommercialCode = config.CommercialCode;
            SetOperatingData(cloneData);

            _customPage.Text = valnoLio.LocMain.SelLabel;
            _customPage.Tag = "selection";
            _customPage.BackColor = System.Drawing.Color.White;
            _customPage.AutoScroll = true;
            _customPage.AutoScrollMargin = new System.Drawing.Size(20, 20);
            _customPage.Padding = new Padding(20);

            _tabControlExtra.TabPages.Add(_customPage);
            _tabControlExtra.SelectedTab = _customPage;
            // The clone's title is this panel's UnitFullName, and it is shown inside the new,
            // selected tab page.
            new Check_UP(cloneData) { Title = this.UnitFullName }.Show(_customPage);
        }

    }
}
