/*
 * Lists Eurovent certification documents and opens the chosen one in a new tab. OnLoad fills in
 * the localized texts, tags each of the two buttons with a key and wires both to one shared click
 * handler. The handler maps the key to a title and URL, refuses to run while an update is pending,
 * and downloads the file. It then adds a page to the enclosing tab control and shows the file in
 * it.
 */
using System;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json;
using TradeWright.UI.Forms;


namespace Magellano.Tools
{
    public partial class Certifications : BackPanel
    {
        public Certifications()
        {
            InitializeComponent();
        }
        protected override void OnLoad(EventArgs e)
        {
            this.Title = valnoLio.LocMain.Certifications;
            DescLabel.Text = string.Format(valnoLio.LocMain.Certifications_Description, Common.ApplicationInfo.ProductName);
            Eurovent_title.Text = valnoLio.LocMain.Eurovent_Certification;
            Eurovent_description.Text = string.Format(Common.ResX(valnoLio.LocMain.Eurovent_Certification_Description), Common.ApplicationInfo.CompanyName, Common.ApplicationInfo.ProductName);
            Eurovent_FCU.Text = valnoLio.LocMain.Eurovent_Certification_FCU;
            Eurovent_LCP.Text = valnoLio.LocMain.Eurovent_Certification_LCP;
            // The Tag is the key the shared handler switches on, so a new certification button
            // needs both a tag and a matching case there.
            Eurovent_FCU.Tag = "FCU";
            Eurovent_FCU.Click += Certifications_Click;
            Eurovent_LCP.Tag = "LCP";
            Eurovent_LCP.Click += Certifications_Click;
            base.OnLoad(e);
        }

        /// <summary>
        /// Identifies which button was pressed only through its Tag; a missing tag or an unknown
        /// key returns without doing anything.
        /// </summary>
        private void Certifications_Click(object sender, EventArgs e)
        {
            string file, url, title;
            var tag = ((Button) sender).Tag;
            if (tag == null)
                return;
            switch (tag.ToString())
            {
                case "FCU":
                    title = valnoLio.LocMain.Eurovent_Certification_FCU;
                    url = "https://www.certificates.example/files/certifications/EUROVENT_FCU_Certification.pdf";
                    break;
                case "LCP":
                    title = valnoLio.LocMain.Eurovent_Certification_LCP;
                    url = "https://www.certificates.example/files/certifications/EUROVENT_LCP_Certification.pdf";
                    break;
                default:
                    return;

            }

            // A download is refused while the updater reports pending work, and an error box is
            // shown instead.
            if (Updater.IsPending)
            {
                MessageBox.Show(this, valnoLio.LocMain.DocumentOnlineNoConcurrent, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            this.Cursor = Cursors.WaitCursor;
            // The download blocks the UI thread, hence the wait cursor around it; a null result is
            // treated as failure.
            file = Updater.DownloadFile(url, null);
            this.Cursor = Cursors.Default;
            if (file == null)
            {
                MessageBox.Show(this, string.Format(Common.ResX(valnoLio.LocMain.DocumentDownloadError), Common.ApplicationInfo.ProductName), Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // New tab
            var tpage = new TabPage();
            tpage.Text = title;
            tpage.Tag = "certification";
            tpage.BackColor = Color.White;
            tpage.AutoScroll = true;
            tpage.AutoScrollMargin = new Size(20, 20);
            tpage.Padding = new Padding(20);
            // The page is added and selected before the preview is shown into it.
            var tctrl = (TabControl)Common.FindControl<TabControlExtra>(this);
            tctrl.TabPages.Add(tpage);
            tctrl.SelectedTab = tpage;
            // Show preview
            var btpanel = new BackPanel();
            btpanel.Show(tpage, file, title);
        }
    }
}
