/*
 * Part of the main window that opens product screens in tabs, restores saved selections and talks
 * to other running copies of the program. A saved selection goes from openSelectionFromDisk, which
 * checks a PDF and pulls out its embedded text, to openSelectionFromData, which parses that text
 * as a JSON array and hands it to the matching Check_* form inside a new tab. openOthers does the
 * same kind of dispatch for dry coolers and remote condensers, using a control's Tag. SendMessage
 * and WndProc exchange custom window messages between copies, and WndProc and the wiring-diagram
 * dialog both read Updater.IsPending. The remaining members build utility tabs and drive tiles,
 * tooltips and the wintip alert.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Magellano.Tools;
using TradeWright.UI.Forms;


namespace Magellano
{
    public partial class MainForm : Form
    {

        /// <summary>
        /// Resize handler that keeps every Label in the panel as wide as the panel itself. Other
        /// kinds of control are left untouched.
        /// </summary>
        private void BooksFlowLayoutPanel_Resize(object sender, EventArgs e)
        {
            // Casts the sender, so this handler only works when it is wired to a FlowLayoutPanel.
            var obj = (FlowLayoutPanel)sender;
            foreach (Control control in obj.Controls)
            {
                if (control is Label)
                {
                    control.Width = obj.Width;
                    // Moccasin labels end up 30 px narrower than the panel. With a 400 px panel,
                    // plain labels get 400 and Moccasin labels get 370.
                    if (control.BackColor == Color.Moccasin)
                        control.Width -= 30;
                }
            }
        }

        /// <summary>
        /// Mostra la schermata di inizio per le casistiche previste (unit o remote cond o drycooler)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="unitCode"></param>
        public void openOthers(object sender, string unitCode)
        {
            string noun = null;
            string title = null;
            string verb = null;
            object remote = null;
            Control control = (Control)sender;
            // A Tag that is missing or is not an array means the control does not ask for a
            // screen, and the method returns silently.
            if (control.Tag == null || !(control.Tag is Array))
                return;
            try
            {
                // The Tag is read as {verb, noun} or {verb, noun, remote}. A Tag with fewer than
                // two items, or an array that is not object[], throws and is swallowed by the
                // catch below.
                object[] tagArray = (object[])control.Tag;
                verb = tagArray[0].ToString();
                noun = tagArray[1].ToString();
                if (tagArray.Length == 3)
                    remote = tagArray[2];
                // Only "check" and "size" work on a specific unit, so only they need a unit code
                // and a title built from the unit's full name. "calc" goes ahead with an empty
                // unitCode.
                if (verb == "check" || verb == "size")
                {
                    if (string.IsNullOrEmpty(unitCode))
                        return;
                    title = zentaVio.Generic.GetUnitFullName(unitCode);
                }
            }
            catch
            {
                // A bad Tag ends the method before the wait cursor is set, so no cursor needs
                // restoring here.
                return;
            }
            if (sender == null)
                sender = this;
            Cursor = Cursors.WaitCursor;
            // Any noun other than "dry_cooler" or "remote_condenser", or any other verb, opens
            // nothing but still falls through to reset the cursor.
            if (noun == "dry_cooler")
            {
                switch (verb ?? "")
                {
                    case "check":
                        {
                            var frm = new Check_DC(unitCode) { Title = title };
                            // The form is shown in the TabPage that Common.FindControl returns for
                            // the sender.
                            frm.Show(Common.FindControl<TabPage>(sender));
                            break;
                        }

                    // Passing a null key opens the calculation with no unit preselected. The
                    // optional third Tag item is cast to Calc_DC.remoteCalculations.
                    case "calc":
                        {
                            // without preselection
                            var frm = new Calc_DC(null, (Calc_DC.remoteCalculations)remote) { Title = valnoLio.LocMain.SelLabel_Calc };
                            frm.Show(Common.FindControl<TabPage>(sender));
                            break;
                        }

                    case "size":
                        {
                            // selected key
                            var frm = new Calc_DC(unitCode, (Calc_DC.remoteCalculations)remote) { Title = title };
                            frm.Show(Common.FindControl<TabPage>(sender));
                            break;
                        }
                }
            }
            else if (noun == "remote_condenser")
            {
                // Mirrors the dry-cooler branch one for one, using the Check_RC and Calc_RC forms
                // and the Calc_RC.remoteCalculations cast.
                switch (verb ?? "")
                {
                    case "check":
                        {
                            var frm = new Check_RC(unitCode) { Title = title };
                            frm.Show(Common.FindControl<TabPage>(sender));
                            break;
                        }

                    case "calc":
                        {
                            // without preselection
                            var frm = new Calc_RC(null, (Calc_RC.remoteCalculations)remote) { Title = valnoLio.LocMain.SelLabel_Calc };
                            frm.Show(Common.FindControl<TabPage>(sender));
                            break;
                        }

                    case "size":
                        {
                            // selected key
                            var frm = new Calc_RC(unitCode, (Calc_RC.remoteCalculations)remote) { Title = title };
                            frm.Show(Common.FindControl<TabPage>(sender));
                            break;
                        }
                }
            }
            // fine
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Prende in input un file da disco che rappresenta una scheda di prodotti con la scelta dei parametri di progetto già eseguita.
        /// Apre nella schermata check specifica per il prodotto dopo aver verificato la possibilità di aprire il file
        /// </summary>
        /// <param name="mainForm">form di riferimento che apre il file</param>
        public void openSelectionFromDisk(IWin32Window mainForm)
        {
            string theFileContent = null;
            var fileDialog = new OpenFileDialog();
            {
                // The dialog accepts a single existing PDF. The extension check below still
                // applies to whatever name comes back.
                fileDialog.CheckFileExists = true;            // must pre-exist
                fileDialog.CheckPathExists = true;            // must pre-exist in file system
                fileDialog.Multiselect = false;               // one file at a time
                fileDialog.Filter = "pdf files (*.pdf)|*.pdf";
                fileDialog.FilterIndex = 1;
            }
            if (fileDialog.ShowDialog(mainForm) == DialogResult.OK)
            {

                // from PDF and verify
                if (fileDialog.FileName.ToLower().EndsWith(".pdf"))
                {
                    // leggere quanto è stato impostato in side su pdf
                    var pdf = new PageDocument.Renderers.PdfRenderer();

                    // verifica se il documento è genuino
                    if (!pdf.IsGenuineDocument(fileDialog.FileName))
                    {
                        // If the renderer reports the PDF as not genuine, the method stops here,
                        // before any content is read.
                        MessageBox.Show(mainForm, valnoLio.LocMain.OpenFromDiskError_NotGenuine, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        return;
                    }

                    theFileContent = pdf.GetUnitSelection(fileDialog.FileName); // leggo contenuto
                }
                else
                {
                    MessageBox.Show(mainForm, valnoLio.LocMain.OpenFromDiskError_NotAllowed, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }

                // Reached only for a genuine PDF. The text it carries is parsed by
                // openSelectionFromData.
                openSelectionFromData(mainForm, theFileContent);
            }
        }

        /// <summary>
        /// Opens a saved selection (from a PDF or from the cloud) in the check page of its product.
        /// </summary>
        public void openSelectionFromData(IWin32Window mainForm, string theFileContent)
        {
            {
                // try to restore the calculations with this formaat
                try
                {
                    TabControlExtra mainTC = null;
                    TabPage selPage;
                    // The content must be a JSON array. Item 0 is a header with version, selName,
                    // unitCode, unitCatalog, unitType and an optional button_superuser. Item 1
                    // holds the saved calculation data.
                    var chain = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Newtonsoft.Json.Linq.JToken>>(theFileContent);

                    // read the embedded data as a short form
                    if ((int)chain[0]["version"] == 1)
                        throw new Exception();
            
                    string code = (string)chain[0]["selName"];
                    string unitCode = (string)chain[0]["unitCode"];
                    string unitCatalog = (string)chain[0]["unitCatalog"];
                    string unitType = (string)chain[0]["unitType"];


                    // gestisce il caso che il file è emesso nel nuovo formato, ma i dati derivano da calcoli fatti prima di v3x, tra cui c'è filtro SecurityArea
                    if ((int)chain[0]["version"] < 3)
                    {
                        if(unitType.StartsWith("air") || unitType.StartsWith("water"))
                        {
                            var jo = Newtonsoft.Json.Linq.JObject.Parse(chain[1].ToString());
                            var joGen = ((Newtonsoft.Json.Linq.JObject)jo.SelectToken("GeneralData"));
                            if (joGen.ContainsKey("SecurityArea")) joGen.Property("SecurityArea").Remove();
                            if (joGen.ContainsKey("Mixed")) joGen.Property("Mixed").Remove();
                            // Item 1 is swapped for the edited object so the Check_* constructor
                            // receives the cleaned data.
                            chain[1] = jo;
                        }
                    }

                    // check superuser
                    if (chain[0]["button_superuser"] != null && (bool)chain[0]["button_superuser"] == true && Common.showSuperUser == false)
                        throw new Exception();

                    // step 0 ... check catalog
                    if (zentaVio.Generic.CountryInfo.Catalog != unitCatalog)
                    {
                        MessageBox.Show(mainForm, string.Format(Common.ResX(valnoLio.LocMain.Load_UnitCatalogMismatch), zentaVio.Generic.CountryInfo.GetCatalogDescriptionByValue(unitCatalog)), Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        return;
                    }

                    // check if this item is really selectable
                    if (!zentaVio.Generic.IsSelectable(unitCode))
                    {
                        MessageBox.Show(mainForm, Common.ResX(valnoLio.LocMain.Load_UnitNoMoreAvailable), Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }

                    // if OOP, show a strong warning
                    if (zentaVio.Generic.IsOOP(unitCode))
                    {
                        MessageBox.Show(mainForm, Common.ResX(valnoLio.LocMain.Load_UnitIsNowObsolete), Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }

                    // init a new container tab
                    foreach (Control control in Controls)
                    {
                        if (control is TabControlExtra)
                        {
                            mainTC = (TabControlExtra)control;
                        }
                    }

                    BackPanel obj = null;
                    // The tab is added and selected before the form is built, so the form can be
                    // shown inside it.
                    selPage = new TabPage() { Tag = "selection", BackColor = SystemColors.Control, Padding = new Padding(20) };
                    mainTC.TabPages.Add(selPage);
                    mainTC.SelectedTab = selPage;

                    // open a calculation page
                    Cursor = Cursors.WaitCursor;
                    // Each check form accepts both its own name and, for some products, an older
                    // mask name. For example, "awMask" and "Check_AW" both open Check_AW.
                    if (code == "Check_AW" || code == "awMask")
                    {
                        var frm = new Check_AW(chain); // pagina di visualizzazione dei risultati tecnici e possibile scelta delle opzioni
                        obj = frm;                               // start the object to read later
                        frm.Show(selPage);
                    }
                    else if (code == "Check_CB")
                    {
                        var frm = new Check_CB(chain);
                        obj = frm;
                        frm.Show(selPage);
                    }
                    else if (code == "Check_DC")
                    {
                        var frm = new Check_DC(chain);
                        obj = frm;
                        frm.Show(selPage);
                    }
                    else if (code == "Check_FC" || code == "fcMask")
                    {
                        var frm = new Check_FC(chain);
                        obj = frm;
                        frm.Show(selPage);
                    }
                    else if (code == "Check_RC")
                    {
                        var frm = new Check_RC(chain);
                        obj = frm;
                        frm.Show(selPage);
                    }
                    else if (code == "Check_RP" || code == "hrMask")
                    {
                        var frm = new Check_RP(chain);
                        obj = frm;
                        frm.Show(selPage);
                    }
                    else if (code == "Check_UP")
                    {
                        var frm = new Check_UP(chain);
                        obj = frm;
                        frm.Show(selPage);
                    }
                    else if (code == "Check_WW" || code == "wwMask")
                    {
                        var frm = new Check_WW(chain);
                        obj = frm;
                        frm.Show(selPage);
                    }
                    else
                    {
                        // An unknown selName goes to the catch. By this point the new empty tab
                        // has already been added.
                        throw new Exception();
                    }

                    Cursor = Cursors.Default;
                }
                catch
                {
                    // Any exception from the block above, including the deliberate ones, resets
                    // the cursor and shows the one wrong-version message.
                    Cursor = Cursors.Default;
                    MessageBox.Show(mainForm, valnoLio.LocMain.OpenFromDiskError_WrongVersion, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            }
        }

        private void ExplodeConfigs_Click(object sender, EventArgs e)
        {
            // Builds a scrolling white tab tagged "expCfg" with a localized title. The tab is
            // added and selected before the ExplodeConfigurations form is shown inside it, and the
            // form uses the tab's text as its title.
            var selPage = new TabPage();
            {
                selPage.Text = Common.ResX(zentaVio.Generic.ResourceManagers.Local, "ExpCfg_Title");
                selPage.Tag = "expCfg";
                selPage.BackColor = Color.White;
                selPage.AutoScroll = true;
                selPage.AutoScrollMargin = new Size(20, 20);
                selPage.Padding = new Padding(20);
                mainTabControl.TabPages.Add(selPage);
                mainTabControl.SelectedTab = selPage;
                var frm = new ExplodeConfigurations() { Title = selPage.Text };
                // add the form inside the TabPage
                frm.Show(selPage);
            }
        }

        /// <summary>
        /// Finds the tile's position relative to its nearest TableLayoutPanel ancestor by adding up
        /// the Location offsets of each container in between.
        /// </summary>
        private System.Drawing.Point GetMetroTilePosition(MetroFramework.Controls.MetroTile tile)
        {
            // if the tile has been hidden  
            if (tile is null || (tile.Parent is null))
            {
                // A null tile, or one with no parent, gives the origin.
                return new Point(0, 0);
            }

            // evaluate x and y
            int x = tile.Location.X;
            int y = tile.Location.Y;

            // walk up into the container until found the TableLayout container
            Control parentControl = tile.Parent;
            // The TableLayoutPanel's own Location is not added. For example, a tile at (10,5)
            // inside a panel at (100,50) inside the table gives (110,55). With no TableLayoutPanel
            // ancestor, the walk stops at the topmost parent and includes that parent's offset as
            // well.
            while (!(parentControl is TableLayoutPanel))
            {
                x = x + parentControl.Location.X;
                y = y + parentControl.Location.Y;
                if (parentControl.Parent is null)
                    break;
                parentControl = parentControl.Parent;
            }

            // return the position found
            return new Point(x, y);
        }

        /// <summary>
        /// Sends the message to the other copies with a zero wparam.
        /// </summary>
        public int[] SendMessage(int wm_message)
        {
            return SendMessage(wm_message, 0);
        }

        /// <summary>
        /// Sends wm_message to the main window of every other process with the same name and
        /// returns one int per copy, taken from the four-argument SendMessage.
        /// </summary>
        public int[] SendMessage(int wm_message, int sc_parameter)
        {
            Process currentProcess = Process.GetCurrentProcess();
            // Copies are found by the process name fenlavik, so a renamed executable is not seen.
            // The current process is skipped, so the result holds one reply per other copy and is
            // empty when only this one runs.
            Process[] runningProcesses = Process.GetProcessesByName("fenlavik"); // by itself
            var results = new List<int>();

            // only send notification if there is more that 1 instances
            if (runningProcesses.Length > 1)
            {
                // A zero parameter becomes IntPtr.Zero. Any other value is wrapped as the wparam.
                IntPtr wparameter = sc_parameter == 0 ? IntPtr.Zero : (IntPtr)sc_parameter;

                for (int i = 0, loopTo = runningProcesses.Length - 1; i <= loopTo; i++)
                {
                    if (runningProcesses[i].Id != currentProcess.Id)
                    {
                        results.Add((int)SendMessage(runningProcesses[i].MainWindowHandle, wm_message, wparameter, IntPtr.Zero));
                    }
                }

            }

            return results.ToArray();
        }

        /// <summary>
        /// Default processing runs first, and then the Result is overwritten for the two custom
        /// messages.
        /// </summary>
        protected override void WndProc(ref Message message)
        {
            // check if there is a request from updater to know if PDF are being downloaded
            base.WndProc(ref message);
            if(message.Msg == WM_UPDATER_REQUEST_STATUS)
            {
                // The reply to the updater's status request is 2 while Updater.IsPending is set
                // and 0 otherwise.
                if(Updater.IsPending)
                    message.Result = new IntPtr(2);
                else
                    message.Result = new IntPtr(0);
            }

            // update blocco superuser
            if (message.Msg == WM_SYNC_OPTIONS)
            {
                // Reloads user data. If the user is no longer logged in, or has level 0, the open
                // tabs are cleared and the form drops into demo mode. The reply is 1 either way.
                Common.LoadUserData(true);
                if (!zentaVio.MySession.Current.User.isLogged || zentaVio.MySession.Current.User.Level == 0)
                {
                    CleanTabs();
                    demoMode = true;
                }
                message.Result = new IntPtr(1);
            }
        }

        /// <summary>
        /// Wraps the tile text through Common.MetroTileWrap and sets a tooltip.
        /// </summary>
        private void MetroTileWrap(MetroFramework.Controls.MetroTile tile, string text, string tooltipText = null)
        {
            Common.MetroTileWrap(tile, text);
            if (string.IsNullOrEmpty(tooltipText))
                tooltipText = tile.Text.Replace(Environment.NewLine, " ");
            toolTip1.SetToolTip(tile, tooltipText);

        }

        private void showAttentionLabel(bool show)
        {
            alertbox.Visible = show;
        }

        private void WinTip(bool show)
        {
            // The alert is shown only when asked and when it has text. An empty wintip stays
            // hidden even for show = true.
            if(show && wintip.Text.Length > 0)
                wintip.Visible = true;
            else
                wintip.Visible = false;
        }
        
        /// <summary>
        /// Sets text, style and close button without changing visibility, so call this before
        /// WinTip(true).
        /// </summary>
        private void WinTip(string text, Common.AlertColorTypes style, bool showCloseButton)
        {
            wintip.Text = text;
            wintip.Style = style;
            wintip.ShowCloseButton = showCloseButton;
        }
        
        private void WinTip_Closing(object sender, EventArgs e)
        {
            // Closing only hides the alert. Its text stays, so a later WinTip(true) shows it
            // again.
            wintip.Visible = false;
        }

        private void EGRtile_Click(object sender, EventArgs e)
        {
            // Same pattern as ExplodeConfigs_Click, but the tab is tagged "CalcEGR" and the
            // CalcEGR form gets the fixed title "EGR" instead of the tab's text.
            var selPage = new TabPage();
            {
                selPage.Text = Common.ResX(zentaVio.Generic.ResourceManagers.Local, "EGR_Title");
                selPage.Tag = "CalcEGR";
                selPage.BackColor = Color.White;
                selPage.AutoScroll = true;
                selPage.AutoScrollMargin = new Size(20, 20);
                selPage.Padding = new Padding(20);
                mainTabControl.TabPages.Add(selPage);
                mainTabControl.SelectedTab = selPage;
                var frm = new CalcEGR() { Title = "EGR" };
                // add the form inside the TabPage
                frm.Show(selPage);
            }
        }

        private void WiringDiagrams_Click(object sender, EventArgs e)
        {

            // A modal OK/Cancel dialog that asks for a key and explains, through labels, what to
            // enter and where to find it.
            var frm = new BasicForm(valnoLio.LocMain.WiringDiagram, BasicForm.Buttons.OkCancel, BasicForm.ControlsBox.CloseOnly) { isDialog = true, ShowIcon = false, ShowInTaskbar = false };

            // inside the dialog
            var flp = new FlowLayoutPanel() { Dock = DockStyle.Top, AutoSize = true, FlowDirection = FlowDirection.TopDown, WrapContents = false };
            frm.Controls.Add(flp);
            // The dialog starts at 40% of this form's width and 60% of its height, and MaximumSize
            // caps it at 600x500.
            frm.Size = new System.Drawing.Size((int)(Width * 0.4), (int)(Height * 0.6));
            frm.MaximumSize = new System.Drawing.Size(600, 500);

            // contenuti
            flp.Controls.Add(new Label() { AutoSize = true, Text= valnoLio.LocMain.WiringDiagram_API_Title });
            flp.Controls.Add(new Label() { AutoSize = true, Text = valnoLio.LocMain.WiringDiagram_API_Input, Padding=new Padding(0,12,0,3) });
            // Input is limited to 16 characters and is sent to the API as typed.
            var tx = new System.Windows.Forms.TextBox() { MaxLength=16, Size = new System.Drawing.Size(300, 29) };             
            flp.Controls.Add(tx);
            flp.Controls.Add(new Label() { AutoSize = true, Text = valnoLio.LocMain.WiringDiagram_API_Commessa_What, Padding = new Padding(0, 12, 0, 3) });
            flp.Controls.Add(new Label() { AutoSize = true, Text = Common.ResX(valnoLio.LocMain.WiringDiagram_API_Commessa_What_desc)});
            flp.Controls.Add(new Label() { AutoSize = true, Text = valnoLio.LocMain.WiringDiagram_API_Commessa_Where, Padding = new Padding(0, 6, 0, 3) });
            flp.Controls.Add(new Label() { AutoSize = true, Text = Common.ResX(valnoLio.LocMain.WiringDiagram_API_Commessa_Where_desc)});
            flp.Controls.Add(new Label() { AutoSize = true, Text = valnoLio.LocMain.WiringDiagram_API_Matricola_What, Padding = new Padding(0, 18, 0, 3)  });
            flp.Controls.Add(new Label() { AutoSize = true, Text = Common.ResX(valnoLio.LocMain.WiringDiagram_API_Matricola_What_desc)});
            flp.Controls.Add(new Label() { AutoSize = true, Text = valnoLio.LocMain.WiringDiagram_API_Matricola_Where, Padding = new Padding(0, 6, 0, 3) });
            flp.Controls.Add(new Label() { AutoSize = true, Text = Common.ResX(valnoLio.LocMain.WiringDiagram_API_Matricola_Where_desc)});

            // mostra la maschera
            if (frm.ShowDialog(this) == DialogResult.OK)
            {
                // Add HourGlass cursor
                Cursor = Cursors.WaitCursor;

                // get wiring diagram list
                try
                {
                    // No lookup starts while Updater.IsPending is set. The cursor is reset before
                    // the message, because the return skips the reset at the end.
                    if (Updater.IsPending)
                    {
                        Cursor = Cursors.Default;
                        MessageBox.Show(this, valnoLio.LocMain.DocumentOnlineNoConcurrent, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        return;
                    }
                    // Only Item2 of the returned tuple, the string grid of documents, is passed
                    // on. The typed key becomes the tab description of the docList dialog.
                    Tuple<string, string[,]> cache = zentaVio.Generic.GetWiringDiagramsFromAPI(tx.Text);
                    var frmw = new Magellano.Tools.docList();                    // pagina di visualizzazione di tutti i documenti module-drawing
                    {
                        frmw.Documents = cache.Item2;
                        frmw.DocumentsType = Magellano.Tools.docList.documentType.WiringDiagram;
                        frmw.OptionalTabDescription = tx.Text;
                        frmw.ShowDialog(FindForm());
                    }
                }
                catch
                {
                    // Remove HourGlass cursor
                    Cursor = Cursors.Default;
                    // Any failure in the lookup or in showing the list ends with this message,
                    // after the cursor has been restored.
                    MessageBox.Show(this, valnoLio.LocMain.WiringDiagram_API_Error, valnoLio.LocMain.WiringDiagram, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                // Remove HourGlass cursor
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// dispose the explicit referenced objects
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer's components are disposed only on an explicit Dispose, not when called
            // from a finalizer. Base disposal runs in both cases.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
