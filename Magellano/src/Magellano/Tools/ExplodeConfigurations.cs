/*
 * Lets the user pick a unit code and a folder, then lists every option combination the
 * configuration engine accepts for that unit, size by size, and saves the resulting names as a CSV
 * file. OnLoad fills the unit combo and wires the background worker. Calculate_Click checks the
 * folder, starts the worker and shows a modal progress dialog. bWorker_DoWork builds the option
 * lists and walks their Cartesian product for each size, collecting accepted names in foundUnits.
 * bWorker_RunWorkerCompleted closes the dialog and calls saveToCSV unless the run was cancelled or
 * found nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Aldenex.Configurator;
using static zentaVio.Generic;
using valnoLio;

namespace Magellano.Tools
{
    using Selection = valnoLio.Selection;
    public partial class ExplodeConfigurations : BackPanel
    {

        /// <summary>
        /// A new dialog is created for each run in Calculate_Click; the cancel handler and the
        /// completion handler both close it.
        /// </summary>
        private ProgressBarForm pBar;
        private BackgroundWorker bWorker = new BackgroundWorker();
        /// <summary>
        /// Filled on the worker thread and read on the UI thread only after RunWorkerCompleted. It
        /// is replaced by a de-duplicated list at the end of DoWork and emptied after a successful
        /// save.
        /// </summary>
        private List<string> foundUnits = new List<string>();

        public ExplodeConfigurations() : base()
        {
            InitializeComponent();
            this.ShowButtons = BottomButtons.Calculate;
            this.ClickedButton += Calculate_Click;
        }

        protected override void OnLoad(EventArgs e)
        {

            Common.ApplyResourceToControl(ResourceManagers.ValnoLio, this.control_container);

            this.folderBrowse.Caption = LocMain.folderSelect_Desc;

            this.DescLabel.Text = Common.ResX(ResourceManagers.Language, "ExpCfg_Desc", "it");
            this.calc_UnitCode.Text = LocMain.UnitCode;

            this.populateCodes();

            // The handlers are attached on load, so they are in place before any Calculate click
            // can start the worker.
            this.bWorker.WorkerReportsProgress = true;
            this.bWorker.WorkerSupportsCancellation = true;
            this.bWorker.DoWork += bWorker_DoWork;
            this.bWorker.ProgressChanged += bWorker_ProgressChanged;
            this.bWorker.RunWorkerCompleted += bWorker_RunWorkerCompleted;

            base.OnLoad(e);

        }

        private void populateCodes()
        {

            List<string> cDesc = new List<string>();
            List<string> cCode = new List<string>();

            // DataTable descrittivo
            DataTable descr = GetCatalogData("ALLSELECTABLEUNITS", "");

            // With no catalog data the combo keeps its designer defaults: no items and
            // SelectedIndex -1.
            if (descr == null)
                return;

            foreach (DataRow riga in descr.Rows)
            {
                cDesc.Add(riga["FullName"].ToString());
                cCode.Add(riga["Code"].ToString());
            }

            this.calc_UnitCode.Setup(cDesc.ToArray(), cCode.ToArray(), 0);

        }

        private void Calculate_Click(object sender, BackPanel.ButtonsArgs e)
        {

            e.handled = true;

            // The folder is checked before the worker starts, so saveToCSV has an existing
            // directory to write into.
            if (!(Directory.Exists(this.folderBrowse.Text)))
            {
                MessageBox.Show(this, LocMain.folderSelect_Empty, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The IsBusy check stops a second run from starting. RunWorkerAsync must come before
            // ShowDialog, because ShowDialog blocks here until the progress dialog is closed.
            if (!this.bWorker.IsBusy)
            {

                this.pBar = new ProgressBarForm();
                this.pBar.Canceled += this.cancelAsyncButton_Click;
                this.pBar.ShowIndexes = false;
                this.pBar.Message = LocMain.JS_PleaseWait;
                this.bWorker.RunWorkerAsync();
                this.pBar.ShowDialog(this);

            }

        }

        private void cancelAsyncButton_Click(object sender, EventArgs e)
        {

            // Cancel the asynchronous operation.
            if (this.bWorker.WorkerSupportsCancellation)
            {
                // CancelAsync only sets CancellationPending. The worker stops at its next check
                // inside the combination loop, and the completion handler then sees Cancelled and
                // saves nothing.
                this.bWorker.CancelAsync();
                this.pBar.Close();
            }

        }

        private void bWorker_DoWork(object sender, DoWorkEventArgs e)
        {

            string unit_code = string.Empty;
            foundUnits.Clear();
            
            // Controls must not be touched from the worker thread. Invoke runs this block on the
            // UI thread and waits for it, so unit_code is set before ConfigEngine is built.
            this.Invoke((MethodInvoker)(() => {
                unit_code = ConfigHelpers.RemoveTwinSuffix( (string)this.calc_UnitCode.SelectedValue );
                this.pBar.Value = 0;
                this.pBar.Message = LocMain.JS_PleaseWait;
            }));

            // Init the ConfigEngine class and get all options from the database
            ConfigEngine engine = new ConfigEngine(unit_code);
            // Slot 0 stays null here because the loop starts at 1; each size pass below puts that
            // size into slot 0 of its copy.
            string[][] all_options = new string[engine.Names.Count][];
            for (int index = 1; index < engine.Names.Count; index++)
            {
                all_options[index] = engine.GetKeyOptionList(engine.Names[index]);
            }

            // we get the sizes at the end, to avoid array rights issues while precedently calculated options could be changed by a size change
            this.Invoke((MethodInvoker)(() =>
            {
                this.pBar.Maximum = engine.SizesNumber; // pass the maximum size for the progress bar
            }));

            string[] sizes_list = engine.ReadSizeList();
            for (var cicle = 0; cicle < sizes_list.Length; cicle++)
            {

                // Clone copies only the outer array, so replacing slot 0 leaves all_options
                // unchanged while the inner option arrays are shared.
                string[][] actual_options = (string[][])all_options.Clone();
                engine.ForceKey("size", sizes_list[cicle]);
                actual_options[0] = new string[] { sizes_list[cicle] }; // as we have already selected the size we cannot change it, so put it as unique possibility in actual_options[0]

                // Calculate possible options combination from actual sizes to the max unit size
                foreach (IEnumerable<string> single_case in actual_options.CartesianProduct())
                {

                    // get cancellation pending by the secondary (UI) thread
                    if (bWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // for each specific case we must determine the unit name, the actual price and put them together in the db table UnitConfig
                    List<string> mysingle = single_case.ToList();

                    // A result of -1 means no option in the combination conflicts, so the
                    // combination is kept.
                    if (engine.FindOffendingOption(single_case.ToList()) == -1)
                    { // if true we have finally found a possible combination

                        string uName = engine.UnitName + string.Join(string.Empty, mysingle);
                        foundUnits.Add(uName);

                    }

                    // One report is made for each combination tested, whether it was accepted or
                    // not; each report becomes one PerformStep in the progress dialog.
                    this.bWorker.ReportProgress(1);
                }

            }

            // cleaning the found units
            foundUnits = foundUnits.Distinct().ToList();

        }

        private void bWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.pBar.PerformStep();
        }

        private void bWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            this.pBar.Close();

            // After a cancelled run nothing is written; foundUnits keeps its partial content until
            // the next DoWork clears it.
            if (e.Cancelled)
                return;

            if (foundUnits.Count == 0)
            {
                MessageBox.Show(this, valnoLio.Selection.noSelection, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (saveToCSV())
                MessageBox.Show(this, LocMain.CapacityCycler_SaveCompleted, Common.ResX(ResourceManagers.Language, "ExpCfg_Title", "it"), MessageBoxButtons.OK, MessageBoxIcon.None);
            else
                MessageBox.Show(this, LocMain.CapacityCycler_SaveError, Common.ResX(ResourceManagers.Language, "ExpCfg_Title", "it"), MessageBoxButtons.OK, MessageBoxIcon.Warning); ;

        }

        private bool saveToCSV()
        {

            try
            {

                // Slashes in the code are replaced, so a code "AB/12" gives the file name
                // "Exploded_AB-12.csv" instead of a subfolder path.
                string fName = string.Format("Exploded_{0}.csv", this.calc_UnitCode.SelectedValue).Replace('\\', '-').Replace('/', '-');
                string fPath = Path.Combine(this.folderBrowse.Text, fName);

                // Passing true makes the writer emit a UTF-8 byte order mark at the start of the
                // file.
                UTF8Encoding utf8WithBom = new UTF8Encoding(true);

                // With append set to false, an existing file with the same name is overwritten.
                using (var csv = new StreamWriter(fPath, false, utf8WithBom))
                {

                    // Intestazioni
                    csv.WriteLine("CommercialCode");

                    // Dati
                    foreach (string str in foundUnits)
                    {
                        csv.WriteLine(str);
                        csv.Flush();
                    }

                }

            }
            catch (Exception ex)
            {
                // Any failure while writing returns false and leaves foundUnits unchanged.
                return false;
            }

            // After a successful save, the list is replaced by an empty one.
            foundUnits = null;
            GC.Collect();
            foundUnits = new List<string>();

            return true;

        }

    }

}
