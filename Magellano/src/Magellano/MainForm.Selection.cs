/*
 * Handles the selection entry points of the main window. A tile click opens a floating panel next
 * to the tile, and the button chosen there opens a new "selection" tab with the matching tool for
 * terminal units, air- or water-source chillers, dry coolers or remote condensers. Subtype lists
 * are shown in a paginated BackPanel: the caller puts six objects into pagination.DataObjects in a
 * fixed order (table, tag, labels, symbols, check type, click callback), and
 * Pagination_ClickedButton reads them back by index to build one page of UnitBoxes. Clicking a
 * unit box leads to openSelection or openOthers, which open a check view for that unit.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO.Compression;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Windows.Forms;
using Magellano.Tools;

using Aldenex.Configurator;

using Newtonsoft.Json;
using Patagames.Pdf.Net.Controls.WinForms;
using TradeWright.UI.Forms;

using zentaVio;
using valnoLio;

using SettingsManager;

using MetroFramework.Controls;

using NHyphenator;

using static Magellano.Common;

#endregion

namespace Magellano
{
	public partial class MainForm : Form
	{
        /// <summary>
		/// Perform some check and open the custom selection panel
		/// </summary>
		private void SelLabel_Click(object sender, EventArgs e)
		{
			// The sender is cast to MetroTile further down for positioning, so this handler needs
			// a MetroTile sender; any other control throws an InvalidCastException there.
			Control senderControl = (Control) sender;

			// A disabled tile is ignored, so a click that arrives while the panel is being built
			// (between the disable and re-enable below) does nothing.
			if(!senderControl.Enabled)
				return;
			
			// Demo mode blocks selection unless beta mode is also on; the warning is shown and no
			// panel is created.
			if(demoMode && !betaMode)
			{
				MessageBox.Show(this, LocMain.demoMode_Alert, ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			
			senderControl.Enabled = false;
			
			SelectionFloatingPanel sp;
			// The panel family is chosen from the control's Name; any other name throws, so a new
			// tile needs a new case here.
			switch(senderControl.Name)
			{
				case "SelLabel_fc":
					sp = new SelectionFloatingPanel(SelectionFloatingPanel.SelectionFamily.Terminal, this);
					break;
				case "SelLabel_aw":
					sp = new SelectionFloatingPanel(SelectionFloatingPanel.SelectionFamily.AWchillers, this);
					break;
				case "SelLabel_ww":
					sp = new SelectionFloatingPanel(SelectionFloatingPanel.SelectionFamily.WWchillers, this);
					break;
				default:
					throw(new Exception("Invalid tile caller for selection panels!"));
			}
			
			Point tilePoint = GetMetroTilePosition((MetroTile)sender);
			
			// The panel's location is the tile's centre converted to screen coordinates; e.g. a
			// tile at (100, 40) sized 120x80 gives the client point (160, 80) before
			// PointToScreen.
			sp.Location = this.PointToScreen(new Point(tilePoint.X + senderControl.Width / 2, tilePoint.Y + senderControl.Height / 2));
            // The user's choice on the panel is routed to SelectionFloatingPanel_Button, which
            // builds the new tab.
            sp.ButtonClick += new EventHandler<SelectionFloatingPanel.SelectedButton>(SelectionFloatingPanel_Button);
			sp.Show();

			// The tile is re-enabled once Show returns, so it stays disabled only while the panel
			// is being set up.
			senderControl.Enabled = true;
			
		}
		
		/// <summary>
		/// Same flow as SelLabel_Click, but there is only one panel type, and its choice goes to
		/// OtherFloatingPanel_Button.
		/// </summary>
		private void SelLabelOthers_Click(object sender, EventArgs e)
		{
			Control senderControl = (Control) sender;

			if(!senderControl.Enabled)
				return;
			
			if(demoMode && !betaMode)
			{
				MessageBox.Show(this, LocMain.demoMode_Alert, ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			
			senderControl.Enabled = false;
			
			OtherFloatingPanel sp = new OtherFloatingPanel(this);
			
			Point tilePoint = GetMetroTilePosition((MetroTile)sender);
			
			sp.Location = this.PointToScreen(new Point(tilePoint.X + senderControl.Width / 2, tilePoint.Y + senderControl.Height / 2));
            sp.ButtonClick += new EventHandler<OtherFloatingPanel.SelectedButton>(OtherFloatingPanel_Button);
			sp.Show();

			senderControl.Enabled = true;
			
		}
		
		void SelectionFloatingPanel_Button(object sender, SelectionFloatingPanel.SelectedButton e)
		{
			// The tab is added and selected before the family and operation dispatch, so each
			// branch shows its view into a tab that is already current; an operation with no view
			// below leaves the tab with only its header.
			TabPage newTab = new TabPage();
			newTab.Text = LocMain.SelLabel;
			newTab.Tag = "selection";
			newTab.BackColor = Color.White;
			newTab.AutoScroll = true;
			newTab.AutoScrollMargin = new Size(20, 20);
			newTab.Padding = new Padding(20);

			mainTabControl.TabPages.Add(newTab);
			mainTabControl.SelectedTab = newTab;

			switch(e.Family)
			{
				case SelectionFloatingPanel.SelectionFamily.Terminal:
					switch(e.Operation)
					{
						case SelectionFloatingPanel.SelectionOperation.Check:
							// The check view is a BackPanel whose control container is hidden and
							// whose data container holds the book buttons built by getFamilyChecks
							// for the "fan" catalog family.
							BackPanel bp = new BackPanel();
							
							Cursor = Cursors.WaitCursor;		
							
							bp.Title = LocMain.SelLabel_Check;
							
							bp.ShrinkLeftbar();
							
							bp.control_container.Visible = false;
							// Only the top and bottom padding are changed to 20; left and right
							// keep the data container's current values.
							bp.data_container.Padding = new Padding(bp.data_container.Padding.Left, 20, bp.data_container.Padding.Right, 20);
							
							// Layout is suspended while the flow panel is added, so the BackPanel
							// lays it out once on ResumeLayout.
							bp.SuspendLayout();
							
							bp.data_container.Controls.Add(getFamilyChecks("fan"));
							
							bp.ResumeLayout();
							
							bp.Show(newTab);

							Cursor = Cursors.Default;
							break;
						case SelectionFloatingPanel.SelectionOperation.SearchByFeatures:
							new Calc_FC() { Title = LocMain.SelLabel_Calc }.Show(newTab);
							break;
						case SelectionFloatingPanel.SelectionOperation.SearchBySize:
							new CalcByUnit_FC() { Title = LocMain.SelLabel_CalcByUnit }.Show(newTab);
							break;
						// These two operations have no view for terminal units, so the tab stays
						// empty.
						case SelectionFloatingPanel.SelectionOperation.PerformanceTables:
						case SelectionFloatingPanel.SelectionOperation.NominalDataTables:
							break;
					}
					break;
				case SelectionFloatingPanel.SelectionFamily.AWchillers:
					switch(e.Operation)
					{
						case SelectionFloatingPanel.SelectionOperation.Check:
							BackPanel bp = new BackPanel();
							
							Cursor = Cursors.WaitCursor;
	
							// The chained assignment gives the tab text and the panel title the
							// same string.
							newTab.Text = bp.Title = LocMain.SelLabel_Check;
							
							bp.ShrinkLeftbar();
							
							bp.control_container.Visible = false;
							bp.data_container.Padding = new Padding(bp.data_container.Padding.Left, 20, bp.data_container.Padding.Right, 20);
							
							bp.SuspendLayout();
							
							bp.data_container.Controls.Add(getFamilyChecks("air"));
							
							bp.ResumeLayout();
							
							bp.Show(newTab);
							
							Cursor = Cursors.Default;
							break;
						case SelectionFloatingPanel.SelectionOperation.PerformanceTables:
							CapacityCycler_AW bp_cc = new CapacityCycler_AW();
							newTab.Text = bp_cc.Title = LocMain.CapacityCycler;
							bp_cc.Show(newTab);
							break;
						case SelectionFloatingPanel.SelectionOperation.NominalDataTables:
							NominalDataCycler_AW bp_er = new NominalDataCycler_AW();
							// The title is looked up through ResX with the LocTools resource
							// manager, a key and a culture name; these keys pass "it", while the
							// CEE title below passes "fr".
							newTab.Text = bp_er.Title = ResX(Generic.ResourceManagers.LocTools, "NoD_Title", "it");
							bp_er.Show(newTab);
							break;
						case SelectionFloatingPanel.SelectionOperation.SearchByFeatures:
							Calc_AW cfs = new Calc_AW();
							newTab.Text = cfs.Title = LocMain.SelLabel_Calc;
							cfs.Show(newTab);
							break;
						case SelectionFloatingPanel.SelectionOperation.SearchBySize:
							CalcByUnit_AW cfg = new CalcByUnit_AW();
							newTab.Text = cfg.Title = LocMain.SelLabel_CalcByUnit;
							cfg.Show(newTab);
							break;
						// Search by pump exists only for air-source chillers; the water-source
						// branch has no case for it.
						case SelectionFloatingPanel.SelectionOperation.SearchByPump:
							CalcByPump_AW cfp = new CalcByPump_AW();
							newTab.Text = cfp.Title = LocMain.SelLabel_CalcByPump;
							cfp.Show(newTab);
							break;
						case SelectionFloatingPanel.SelectionOperation.UniTS11300:
							TS11300_air fse = new TS11300_air();
							newTab.Text = fse.Title = ResX(Generic.ResourceManagers.LocTools, "SelLabel_11300", "it");
							fse.Show(newTab);
							break;
						case SelectionFloatingPanel.SelectionOperation.IncentiviPubblici:
							DetFisc_air dfa = new DetFisc_air();
							newTab.Text = dfa.Title = ResX(Generic.ResourceManagers.LocTools, "SelLabel_DetFisc", "it");
							dfa.Show(newTab);
							break;
						case SelectionFloatingPanel.SelectionOperation.ContoTermico:
							ContoTermico30_air cta_new = new ContoTermico30_air();
							newTab.Text = cta_new.Title = ResX(Generic.ResourceManagers.LocTools, "SelLabel_ContoTermico30", "it");
							cta_new.Show(newTab);
							break;
						case SelectionFloatingPanel.SelectionOperation.CertificatsCEE:
							ValCEE_air cee_air = new ValCEE_air();
							newTab.Text = cee_air.Title = ResX(Generic.ResourceManagers.LocTools, "ValCEE_Title", "fr");
							cee_air.Show(newTab);
							break;
					}
					break;
				case SelectionFloatingPanel.SelectionFamily.WWchillers:
					switch(e.Operation)
					{
						case SelectionFloatingPanel.SelectionOperation.Check:
							BackPanel bp = new BackPanel();
							
							Cursor = Cursors.WaitCursor;
	
							newTab.Text = bp.Title = LocMain.SelLabel_Check;
	
							bp.ShrinkLeftbar();
							
							bp.control_container.Visible = false;
							bp.data_container.Padding = new Padding(bp.data_container.Padding.Left, 20, bp.data_container.Padding.Right, 20);
	
							bp.SuspendLayout();
							
							bp.data_container.Controls.Add(getFamilyChecks("water"));
							
							bp.ResumeLayout();
							
							bp.Show(newTab);
							
							Cursor = Cursors.Default;
							break;
						case SelectionFloatingPanel.SelectionOperation.PerformanceTables:
							CapacityCycler_WW bp_cc = new CapacityCycler_WW();
							newTab.Text = bp_cc.Title = LocMain.CapacityCycler;
							bp_cc.Show(newTab);
							break;
						case SelectionFloatingPanel.SelectionOperation.NominalDataTables:
							NominalDataCycler_WW bp_er = new NominalDataCycler_WW();
							newTab.Text = bp_er.Title = ResX(Generic.ResourceManagers.LocTools, "NoD_Title", "it");
							bp_er.Show(newTab);
							break;
						case SelectionFloatingPanel.SelectionOperation.SearchByFeatures:
							Calc_WW cfs = new Calc_WW();
							newTab.Text = cfs.Title = LocMain.SelLabel_Calc;
							cfs.Show(newTab);
							break;
						case SelectionFloatingPanel.SelectionOperation.SearchBySize:
							CalcByUnit_WW cfg = new CalcByUnit_WW();
							newTab.Text = cfg.Title = LocMain.SelLabel_CalcByUnit;
							cfg.Show(newTab);
							break;
						case SelectionFloatingPanel.SelectionOperation.UniTS11300:
							TS11300_water fse = new TS11300_water();
							newTab.Text = fse.Title = ResX(Generic.ResourceManagers.LocTools, "SelLabel_11300", "it");
							fse.Show(newTab);
							break;
						case SelectionFloatingPanel.SelectionOperation.IncentiviPubblici:
							DetFisc_water dfw = new DetFisc_water();
							newTab.Text = dfw.Title = ResX(Generic.ResourceManagers.LocTools, "SelLabel_DetFisc", "it");
							dfw.Show(newTab);
							break;
						case SelectionFloatingPanel.SelectionOperation.ContoTermico:
							ContoTermico30_water cta_new = new ContoTermico30_water();
							newTab.Text = cta_new.Title = ResX(Generic.ResourceManagers.LocTools, "SelLabel_ContoTermico30", "it");
							cta_new.Show(newTab);
							break;
						case SelectionFloatingPanel.SelectionOperation.CertificatsCEE:
							ValCEE_water cee_water = new ValCEE_water();
							newTab.Text = cee_water.Title = ResX(Generic.ResourceManagers.LocTools, "ValCEE_Title", "fr");
							cee_water.Show(newTab);
							break;
					}
					break;
			}
		}
		
		void OtherFloatingPanel_Button(object sender, OtherFloatingPanel.SelectedButton e)
		{
			// Passes no page title, so the tab gets the generic selection label, and no remote
			// object.
			viewOtherFamilies(e.Operation, e.Family, null, null);
		}
		
		private void selFamily_MouseClick(object sender, System.EventArgs e)
		{
			// The sender's Tag holds the subtype code that getFamilyChecks stored on each book
			// button; it keys every catalog query below.
			string family = (string)((Control)sender).Tag;
			
			BackPanel bp = new BackPanel();
			// Bottom buttons are flags: OpenFromDisk is always shown, and CloudDownload is OR-ed
			// in when the cloud feature is on.
			bp.ShowButtons = BackPanel.BottomButtons.OpenFromDisk;
			if (zentaVio.AppFeatures.ShowCloud)
				bp.ShowButtons = bp.ShowButtons | BackPanel.BottomButtons.CloudDownload;
			bp.Tag = family;
						
			DataTable dt = Generic.GetCatalogData("SUBTYPE", family);
			
			// The first row's Description becomes the title, so a returned SUBTYPE table is
			// expected to have at least one row.
			if(dt != null)
				bp.Title = dt.Rows[0]["Description"].ToString();
			
			// taken as DataTables params to avoid continuous Queries
			Dictionary<string, string> labels = new Dictionary<string, string>();
			Dictionary<string, string> na_symbols = new Dictionary<string, string>();
			
			// Labels and symbols are read once here and handed to the pagination, so each page
			// rebuilt later reuses these dictionaries; Dictionary.Add throws if a Code repeats.
			dt = Generic.GetCatalogData("LABEL");
			if(dt != null)
			{
				foreach(DataRow row in dt.Rows)
				labels.Add(row["Code"].ToString(), row["Description"].ToString());
			}
			dt = Generic.GetCatalogData("SYMBOL");
			if(dt != null)
			{
				foreach(DataRow row in dt.Rows)
				na_symbols.Add(row["Code"].ToString(), row["Description"].ToString());
			}
			
			Cursor = Cursors.WaitCursor;
			
			// SELECTION_UNIT_LIST
			dt = Generic.GetCatalogData("SELECTION_UNIT_LIST", family);
			if(dt != null)
			{
				// Each page change rebuilds the unit boxes through Pagination_ClickedButton.
				bp.pagination.ClickedButton += new EventHandler<int>(Pagination_ClickedButton);
				
				Action<object, EventArgs> callback = selFamilyUnit_MouseClick;

				// The order of these six objects is the contract with Pagination_ClickedButton,
				// which casts them by index 0 to 5; here index 1 is the plain subtype string.
				bp.pagination.DataObjects.Add(dt);
				bp.pagination.DataObjects.Add(family);
				bp.pagination.DataObjects.Add(labels);
				bp.pagination.DataObjects.Add(na_symbols);
				bp.pagination.DataObjects.Add(UnitBox.CheckType.Selection);
				bp.pagination.DataObjects.Add(callback);
				
		        // Ceiling division: if MAX_PAGINATION_UNITS were 20, 45 rows give 45 / 20 = 2 with
		        // remainder 5, so 3 pages; the pager is shown only for more than one page.
		        int pagesCount = dt.Rows.Count / MAX_PAGINATION_UNITS;
		        if(dt.Rows.Count % MAX_PAGINATION_UNITS != 0)
				    pagesCount++;
				bp.ShowPagination = pagesCount > 1;

				bp.pagination.Setup(pagesCount);
			}

			// The list is shown in the TabPage that FindControl resolves from the clicked book
			// button.
			bp.Show(FindControl<TabPage>((Control)sender));
			
			Cursor = Cursors.Default;
			return;
		}
		
		private void selFamilyUnit_MouseClick(object sender, System.EventArgs e)
		{
			// The unit box is disabled while openSelection runs, so repeated clicks during the
			// load are ignored.
			var child = (UnitBox)sender;
			
			if(!child.Enabled)
				return;
			
			child.Enabled = false;
			
			openSelection(sender, child.UnitCode);

			child.Enabled = true;
		}
		        
        /// <summary>
        /// Public entry for dry cooler and remote condenser views; an empty or null pageTitle falls
        /// back to the generic label, and remoteObj is kept as the third element of the tab's tag
        /// for calc and size.
        /// </summary>
        public void viewOtherFamilies(OtherFloatingPanel.SelectionOperation operation, OtherFloatingPanel.SelectionFamily family,
                                      string pageTitle, object remoteObj)
        {
			TabPage newTab = new TabPage();
			newTab.Text = string.IsNullOrEmpty(pageTitle) ? LocMain.SelLabel : pageTitle;
			newTab.BackColor = Color.White;
			newTab.AutoScroll = true;
			newTab.AutoScrollMargin = new Size(20, 20);
			newTab.Padding = new Padding(20);
			newTab.Tag = "selection";

			mainTabControl.TabPages.Add(newTab);
			mainTabControl.SelectedTab = newTab;

			// The panel is created before the dispatch but is not used on the feature-search
			// paths, which return early.
			BackPanel bp = new BackPanel();

            switch(family)
            {
                case OtherFloatingPanel.SelectionFamily.DryCoolers:
                    switch(operation)
                    {
                        case OtherFloatingPanel.SelectionOperation.Check:
							// The tab's Tag becomes an object array: mode, subtype and, for calc
							// and size, remoteObj; index 1 is read below as the subtype.
							newTab.Tag = new object[] { "check", "dry_cooler"};
                            break;
                        case OtherFloatingPanel.SelectionOperation.SearchByFeatures:
							newTab.Tag = new object[] { "calc", "dry_cooler", remoteObj };
				            // Feature search hands the tab to openOthers with no unit code and
				            // skips the unit list entirely.
				            openOthers(newTab, null);
				            return;
                        case OtherFloatingPanel.SelectionOperation.SearchBySize:
							newTab.Tag = new object[] { "size", "dry_cooler", remoteObj };
                            break;
                    }
                    break;
                case OtherFloatingPanel.SelectionFamily.RemoteCondensers:
                    switch(operation)
                    {
                        case OtherFloatingPanel.SelectionOperation.Check:
							newTab.Tag = new object[] { "check", "remote_condenser" };
                            break;
                        case OtherFloatingPanel.SelectionOperation.SearchByFeatures:
							newTab.Tag = new object[] { "calc", "remote_condenser", remoteObj };
				            openOthers(newTab, null);
				            return;
                        case OtherFloatingPanel.SelectionOperation.SearchBySize:
							newTab.Tag = new object[] { "size", "remote_condenser", remoteObj };
                            break;
                    }
                    break;
            }
			
			// Family and operation must match one of the cases above; otherwise Tag is still the
			// string "selection" and this cast throws an InvalidCastException.
			string othersType = ((object[]) newTab.Tag)[1].ToString();
			
			bp.ShowButtons = BackPanel.BottomButtons.OpenFromDisk;
			if (zentaVio.AppFeatures.ShowCloud)
				bp.ShowButtons = bp.ShowButtons | BackPanel.BottomButtons.CloudDownload;
						
			DataTable dt = Generic.GetCatalogData("SUBTYPE", othersType);
			
			if(dt != null)
				bp.Title = dt.Rows[0]["Description"].ToString();
			
			// taken as DataTables params to avoid continuous Queries
			Dictionary<string, string> labels = new Dictionary<string, string>();
			Dictionary<string, string> na_symbols = new Dictionary<string, string>();
			
			dt = Generic.GetCatalogData("LABEL");
			if(dt != null)
			{
				foreach(DataRow row in dt.Rows)
				labels.Add(row["Code"].ToString(), row["Description"].ToString());
			}
			dt = Generic.GetCatalogData("SYMBOL");
			if(dt != null)
			{
				foreach(DataRow row in dt.Rows)
				na_symbols.Add(row["Code"].ToString(), row["Description"].ToString());
			}
			
			Cursor = Cursors.WaitCursor;
			
			// SELECTION_UNIT_LIST
			dt = Generic.GetCatalogData("SELECTION_UNIT_LIST", othersType);
			if(dt != null)
			{
				bp.pagination.ClickedButton += new EventHandler<int>(Pagination_ClickedButton);
				
				// Clicks on these unit boxes go to calcOtherUnit_MouseClick and then to openOthers
				// instead of openSelection.
				Action<object, EventArgs> callback = calcOtherUnit_MouseClick;
				
				bp.pagination.DataObjects.Add(dt);
				// Index 1 here is the whole tag array; Pagination_ClickedButton copies it
				// unchanged onto each UnitBox, because it is not a "table#" string.
				bp.pagination.DataObjects.Add(newTab.Tag);
				bp.pagination.DataObjects.Add(labels);
				bp.pagination.DataObjects.Add(na_symbols);
				bp.pagination.DataObjects.Add(UnitBox.CheckType.Selection);
				bp.pagination.DataObjects.Add(callback);
				
		        int pagesCount = dt.Rows.Count / MAX_PAGINATION_UNITS;
		        if(dt.Rows.Count % MAX_PAGINATION_UNITS != 0)
				    pagesCount++;
				bp.ShowPagination = pagesCount > 1;

				bp.pagination.Setup(pagesCount);
			}

			bp.Show(newTab);
			
			Cursor = Cursors.Default;
			return;
		}

		private void calcOtherUnit_MouseClick(object sender, System.EventArgs e)
		{
			// The unit box is disabled while openOthers runs, so repeated clicks are ignored.
			var child = (UnitBox)sender;
			
			if(!child.Enabled)
				return;
			
			child.Enabled = false;
			
			openOthers(sender, child.UnitCode);

			child.Enabled = true;
		}
		
		void Pagination_ClickedButton(object sender, int pageIndex)
		{
			Pagination pagination = (Pagination)sender;
			// The owning BackPanel is found from the pager control, and its unit area is cleared
			// before the new page is built.
			BackPanel bpOwner = FindControl<BackPanel>(pagination);
			
			bpOwner.SuspendLayout();
			
			bpOwner.control_container.Controls.Clear();

			// The casts rely on the order in which the callers filled DataObjects: table, tag,
			// labels, symbols, check type, then the click callback at index 5.
			DataTable dt = (DataTable)(pagination.DataObjects)[0];
            object unitTag = (pagination.DataObjects)[1];
			Dictionary<string, string> labelDetails = (Dictionary<string, string>)(pagination.DataObjects)[2];
			Dictionary<string, string> naSymbolsDetails = (Dictionary<string, string>)(pagination.DataObjects)[3];
			UnitBox.CheckType cType = (UnitBox.CheckType)(pagination.DataObjects)[4];

			if(pageIndex < 0 || pageIndex >= MAX_PAGINATION_UNITS || dt == null || dt.Rows.Count == 0)
				return;
			
			// Page rows run from begin to end, clamped to the row count; e.g. with 20 per page,
			// page 2 covers rows 40 to 59, and with 45 rows it stops at 45.
			int begin = pageIndex * MAX_PAGINATION_UNITS;
			int end = begin + MAX_PAGINATION_UNITS;
			
			if(end > dt.Rows.Count)
				end = dt.Rows.Count;
			
			for(int i = begin; i < end; i++)
			{
				UnitBox unit = new UnitBox();
				
				// The stored Action is wrapped in a new EventHandler for each box, so each box
				// calls the same click handler.
				unit.ClickedButton += new EventHandler<EventArgs>((Action<object, EventArgs>)pagination.DataObjects[5]);

				// A tag such as "table#SubType" makes each unit's Tag the row's value in the
				// column named after the '#'; any other tag is shared by all units on the page.
				if(unitTag is string && unitTag.ToString().StartsWith("table#"))
					unit.Tag = dt.Rows[i][unitTag.ToString().Substring(unitTag.ToString().IndexOf("#") + 1)];
				else
					unit.Tag = unitTag;

				unit.Setup(dt.Rows[i], labelDetails, naSymbolsDetails, cType);
				
				// Only boxes that report IsLoaded after Setup are added, so a page can show fewer
				// units than the page size.
				if(unit.IsLoaded)
					bpOwner.Add(unit);
			}
			
			bpOwner.ResumeLayout();
		}
		
		private Control getFamilyChecks(string family)
		{
			// Builds a flow panel that groups subtypes by product family: for each distinct
			// family, its subtype book buttons are added first, followed by a coloured full-width
			// family label.
			var mainPanel = new FlowLayoutPanel();

			var dt = Generic.GetCatalogData("SELECTION_FAMILY_LIST", family);
			
			if(dt != null)
			{
				// ToTable with distinct set to true keeps one row per unique combination of code,
				// description and colour, so a family listed with two colours would appear twice.
				var countFamilies = dt.DefaultView.ToTable(true, "familyCode", "familyDesc", "familyColor").Rows;

				foreach(DataRow proFamily in countFamilies)
				{
					// The full table is scanned once for each family, and rows are matched by
					// familyCode.
					foreach(DataRow subFamily in dt.Rows)
					{
						if(subFamily["familyCode"].ToString() == proFamily["familyCode"].ToString())
						{
						    var newBook = new BookButton();
						    newBook.BookStyle = BookStyle.CopyBook;
						    newBook.Tag = subFamily["SubType"].ToString();
						    // Hyphens in the description are replaced by an em dash before the
						    // text is passed to hyphenator.
						    newBook.Text = hyphenator.HyphenateText(subFamily["subtypeDesc"].ToString().Replace("-", "—"));
						    // FromHtml parses the colour string from the catalog, e.g. "#FF8000".
						    newBook.BookColor = System.Drawing.ColorTranslator.FromHtml(subFamily["familyColor"].ToString());
						    // Each book opens the subtype's unit list through
						    // selFamily_MouseClick, which reads the SubType stored in Tag.
						    newBook.MouseClick += new System.Windows.Forms.MouseEventHandler(this.selFamily_MouseClick);
						    mainPanel.Controls.Add(newBook);
						}
					}
					
					var newLabel = new Label();
					newLabel.AutoSize = false;
					newLabel.Margin = new Padding(0, 0, 0, 34);
					// The label's width is taken from the panel's width at the time the label is
					// created.
					newLabel.Size = new Size(mainPanel.Width, 34);
					newLabel.Font = new Font("Microsoft Sans Serif", 14, FontStyle.Bold);
					newLabel.BackColor = System.Drawing.ColorTranslator.FromHtml(proFamily["familyColor"].ToString());
					newLabel.ForeColor = System.Drawing.Color.DimGray;
					newLabel.Text = proFamily["familyDesc"].ToString().ToUpperInvariant();
					newLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
					mainPanel.Controls.Add(newLabel);
				}
			
				// Auto-size, docking and the resize handler are set only when catalog data was
				// returned; otherwise an empty panel is returned.
				mainPanel.AutoSize = true;
				mainPanel.Dock = DockStyle.Top;
				mainPanel.Resize += new EventHandler(BooksFlowLayoutPanel_Resize);
			}
			
			return mainPanel;

		}

        public void openSelection(object sender, string unitCode)
        {
            // The subtype and the full name are both looked up from the unit code; if the code or
            // either result is empty, nothing opens.
            string subtype = Generic.GetSubType(unitCode);
            string unitName = Generic.GetUnitFullName(unitCode);

            if (string.IsNullOrEmpty(unitCode) || string.IsNullOrEmpty(subtype) || string.IsNullOrEmpty(unitName))
                return;

            // With a null sender, the form itself is used as the starting point when FindControl
            // looks for the target TabPage.
            if (sender == null)
                sender = this;

            Cursor = Cursors.WaitCursor;

            // Exact subtype names are tested first, then prefixes, so the first matching branch
            // decides the view; a subtype that matches no branch opens nothing, but the cursor is
            // still reset.
            if (subtype == "fancoil" || subtype == "compact")
                new Check_FC(unitCode) { Title = unitName }.Show(FindControl<TabPage>(sender));
            else if (subtype == "chilledbeam")
                new Check_CB(unitCode) { Title = unitName }.Show(FindControl<TabPage>(sender));
            else if (subtype == "recup")
                new Check_RP(unitCode) { Title = unitName }.Show(FindControl<TabPage>(sender));
            else if (subtype.StartsWith("air"))
            {
                // Air units whose code ends in "_UP" once the twin suffix is removed open
                // Check_UP, and all other air units open Check_AW.
                if (ConfigHelpers.RemoveTwinSuffix(unitCode).EndsWith("_UP"))
                    new Check_UP(unitCode) { Title = unitName }.Show(FindControl<TabPage>(sender));
                else
                    new Check_AW(unitCode) { Title = unitName }.Show(FindControl<TabPage>(sender));
            }
            else if (subtype.StartsWith("water"))
                new Check_WW(unitCode) { Title = unitName }.Show(FindControl<TabPage>(sender));
            else if (subtype.StartsWith("dry_cooler"))
                new Check_DC(unitCode) { Title = unitName }.Show(FindControl<TabPage>(sender));
            else if (subtype.StartsWith("remote_condenser"))
                new Check_RC(unitCode) { Title = unitName }.Show(FindControl<TabPage>(sender));

            Cursor = Cursors.Default;
        }
		
	}//end class
}
