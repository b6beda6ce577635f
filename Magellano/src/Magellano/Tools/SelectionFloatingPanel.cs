/*
 * Shows a grid of tiles for one product family and reports which tile was picked. The constructor
 * hides tiles based on the family and the current user, and sends clicks on the background or
 * group titles to a plain close. OnLoad then runs in this order: it gives each tile its caption,
 * its SelectionOperation Tag, its click handler and its tooltip; it hides feature-flagged tiles;
 * it collapses groups left with no visible tile; and it moves the form up and back inside the
 * screen's working area. A tile click hides the form, raises ButtonClick with the stored family
 * and the tile's Tag, then closes it. Losing activation also closes the form.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;

using zentaVio;
using static zentaVio.Generic;
using valnoLio;
using MetroFramework;
using MetroFramework.Controls;


namespace Magellano.Tools
{
    /// <summary>
    /// Floating tile menu for one product family. Picking a tile reports the family and operation
    /// through ButtonClick, then the form closes.
    /// </summary>
    public class SelectionFloatingPanel : Form
    {
        /// <summary>
        /// Chosen by the caller and kept for the form's lifetime. The constructor's switch uses it
        /// to decide which tiles start hidden.
        /// </summary>
        public enum SelectionFamily
        {
            Terminal,
            AWchillers,
            WWchillers,
        }

        /// <summary>
        /// There is one value per tile, ten in all. OnLoad stores each value in its tile's Tag, and
        /// button_Click casts the Tag back to this type.
        /// </summary>
        public enum SelectionOperation
        {
            Check,
            PerformanceTables,
            NominalDataTables,
            SearchByFeatures,
            SearchBySize,
            SearchByPump,
            UniTS11300,
            IncentiviPubblici,
            ContoTermico,
            CertificatsCEE,
        }

        /// <summary>
        /// Created only in button_Click, once per tile click.
        /// </summary>
        public class SelectedButton : EventArgs
        {
            public SelectionFamily Family { get; set; }

            public SelectionOperation Operation { get; set; }
        }
        /// <summary>
        /// Subscribers get the clicked tile as sender and the family plus operation in the args.
        /// </summary>
        public EventHandler<SelectedButton> ButtonClick;


        /// <summary>
        /// Set once in the constructor and copied into every SelectedButton that is raised.
        /// </summary>
        private SelectionFamily Family;

        /// <summary>
        /// Owns toolTip1, which is created with this container in InitializeComponent. It is
        /// released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private FlowLayoutPanel mainPanel;
        private MetroLabel firstRow_Label;
        private FlowLayoutPanel firstRow_Panel;
        private MetroTile check_check;
        private MetroTile check_tables;
        private MetroLabel secondRow_Label;
        private FlowLayoutPanel secondRow_Panel;
        private MetroTile calc_features;
        private MetroTile calc_size;
        private MetroTile calc_pump;
        private MetroLabel thirdRow_Label;
        private FlowLayoutPanel thirdRow_Panel;
        private MetroTile rules_ts11300;
        private MetroTile rules_detfisc;
        private MetroTile rules_ct;
        private MetroTile rules_valCEE;
        private ToolTip toolTip1;
        private MetroTile check_nominalData;

        #region Windows Handlers

        // constructor
        public SelectionFloatingPanel(SelectionFamily family, Form owner)
        {
            // This must run first, because every control field stays null until
            // InitializeComponent creates it.
            InitializeComponent();

            this.Owner = owner;
            this.Family = family;

            // Clicking the background or a group title closes the panel without raising
            // ButtonClick.
            this.mainPanel.Click += MainPanel_Click;
            this.firstRow_Label.Click += MainPanel_Click;
            this.secondRow_Label.Click += MainPanel_Click;
            this.thirdRow_Label.Click += MainPanel_Click;

            // There is no default branch, so a family value outside these three cases leaves every
            // tile as the designer built it.
            switch (family)
            {
                case SelectionFamily.WWchillers:
                    // The nominal-data tile stays visible only for users who pass isSSP or isMe,
                    // or who have this exact ID. Everyone else has it hidden.
                    this.check_nominalData.Visible = MySession.Current.User.isSSP() || MySession.Current.User.isMe() ||
                                                     MySession.Current.User.ID == 52789;
                    // Water-water chillers also lose the pump tile. Air-water chillers below keep
                    // it.
                    this.calc_pump.Visible = false;
                    break;
                case SelectionFamily.AWchillers:
                    // The same user gate as the water-water case, but calc_pump stays visible
                    // here.
                    this.check_nominalData.Visible = MySession.Current.User.isSSP() || MySession.Current.User.isMe() ||
                                                     MySession.Current.User.ID == 52789;
                    break;
                case SelectionFamily.Terminal:
                    this.check_tables.Visible = false;
                    this.check_nominalData.Visible = false;
                    this.calc_pump.Visible = false;
                    // For Terminal the whole third group is hidden here, so the blank-group pass
                    // in OnLoad never inspects it.
                    this.thirdRow_Label.Visible = false;
                    this.thirdRow_Panel.Visible = false;
                    break;
            }

            // closes the form when deactivated
            this.Deactivate += (b, c) =>
            {
                // Clicking outside the panel closes it, and the owner is brought back to the
                // front. The owner may be null, in which case only the close happens.
                this.Close();
                if (owner != null)
                    owner.BringToFront();
            };

        }

        // raises the protected form load override
        protected override void OnLoad(EventArgs e)
        {
            // The base call comes first, so Load subscribers run while the group labels still show
            // the designer's text.
            base.OnLoad(e);

            // These overwrite the designer's fixed group titles with localized strings.
            this.firstRow_Label.Text = LocMain.FloatSelectionPanel_Checks;
            this.secondRow_Label.Text = LocMain.FloatSelectionPanel_Calcs;
            this.thirdRow_Label.Text = LocMain.FloatSelectionPanel_Rules;


            // Each tile goes through the same four steps: caption, Tag, click handler, and a
            // tooltip that repeats the caption.
            Common.MetroTileWrap(this.check_check, LocMain.SelLabel_Check);
            this.check_check.Tag = SelectionOperation.Check;
            this.check_check.Click += new EventHandler(this.button_Click);
            this.toolTip1.SetToolTip(this.check_check, LocMain.SelLabel_Check);

            Common.MetroTileWrap(this.check_tables, LocMain.CapacityCycler);
            this.check_tables.Tag = SelectionOperation.PerformanceTables;
            this.check_tables.Click += new EventHandler(this.button_Click);
            this.toolTip1.SetToolTip(this.check_tables, LocMain.CapacityCycler);

            // This text is read from the Italian resources whatever the UI culture is. The CEE
            // tile further down reads its text with "fr".
            Common.MetroTileWrap(this.check_nominalData, Common.ResX(ResourceManagers.DefaultIT, "NoD_Title", "it"));
            this.check_nominalData.Tag = SelectionOperation.NominalDataTables;
            this.check_nominalData.Click += new EventHandler(this.button_Click);
            this.toolTip1.SetToolTip(this.check_nominalData, Common.ResX(ResourceManagers.DefaultIT, "NoD_Title", "it"));


            Common.MetroTileWrap(this.calc_features, LocMain.SelLabel_Calc);
            this.calc_features.Tag = SelectionOperation.SearchByFeatures;
            this.calc_features.Click += new EventHandler(this.button_Click);
            this.toolTip1.SetToolTip(this.calc_features, LocMain.SelLabel_Calc);

            Common.MetroTileWrap(this.calc_size, LocMain.SelLabel_CalcByUnit);
            this.calc_size.Tag = SelectionOperation.SearchBySize;
            this.calc_size.Click += new EventHandler(this.button_Click);
            this.toolTip1.SetToolTip(this.calc_size, LocMain.SelLabel_CalcByUnit);

            Common.MetroTileWrap(this.calc_pump, LocMain.SelLabel_CalcByPump);
            this.calc_pump.Tag = SelectionOperation.SearchByPump;
            this.calc_pump.Click += new EventHandler(this.button_Click);
            this.toolTip1.SetToolTip(this.calc_pump, LocMain.SelLabel_CalcByPump);


            // All four rules tiles take their caption from the Italian resources, whatever the UI
            // culture is.
            Common.MetroTileWrap(this.rules_ts11300, Common.ResX(ResourceManagers.DefaultIT, "SelLabel_11300", "it"));
            this.rules_ts11300.Tag = SelectionOperation.UniTS11300;
            this.rules_ts11300.Click += new EventHandler(this.button_Click);
            // The feature flags below can hide every rules tile, which leaves the third group
            // empty for the blank-group pass.
            this.rules_ts11300.Visible = AppFeatures.ShowTS11300;
            this.toolTip1.SetToolTip(this.rules_ts11300, Common.ResX(ResourceManagers.DefaultIT, "SelLabel_11300", "it"));


            Common.MetroTileWrap(this.rules_detfisc, Common.ResX(ResourceManagers.DefaultIT, "SelLabel_DetFisc", "it"));
            this.rules_detfisc.Tag = SelectionOperation.IncentiviPubblici;
            this.rules_detfisc.Click += new EventHandler(this.button_Click);
            this.rules_detfisc.Visible = AppFeatures.ShowDetFisc;
            this.toolTip1.SetToolTip(this.rules_detfisc, Common.ResX(ResourceManagers.DefaultIT, "SelLabel_DetFisc", "it"));

            Common.MetroTileWrap(this.rules_ct, Common.ResX(ResourceManagers.DefaultIT, "SelLabel_ContoTermico30", "it"));
            this.rules_ct.Tag = SelectionOperation.ContoTermico;
            this.rules_ct.Click += new EventHandler(this.button_Click);
            this.rules_ct.Visible = AppFeatures.ShowContoTermico;
            this.toolTip1.SetToolTip(this.rules_ct, Common.ResX(ResourceManagers.DefaultIT, "SelLabel_ContoTermico30", "it"));


            Common.MetroTileWrap(this.rules_valCEE, Common.ResX(ResourceManagers.DefaultIT, "ValCEE_Title", "fr"));
            this.rules_valCEE.Tag = SelectionOperation.CertificatsCEE;
            this.rules_valCEE.Click += new EventHandler(this.button_Click);
            this.rules_valCEE.Visible = AppFeatures.ShowValCEE;
            this.toolTip1.SetToolTip(this.rules_valCEE, Common.ResX(ResourceManagers.DefaultIT, "ValCEE_Title", "fr"));


            // remove blank groups
            bool visible = false;

            // A group counts as blank when none of its tiles is visible. The flag starts false and
            // is OR-ed over the children.
            if (this.firstRow_Panel.Visible)
            {
                // Hidden tiles include the ones the constructor turned off for the family or user,
                // and the ones the feature flags above turned off.
                foreach (Control elem in this.firstRow_Panel.Controls)
                    visible = visible || elem.Visible;
                if (!visible)
                {
                    this.firstRow_Label.Visible = false;
                    this.firstRow_Panel.Visible = false;
                    // The order matters: the third group takes the second group's old spot before
                    // the second group moves into the first group's spot.
                    this.thirdRow_Label.Location = this.secondRow_Label.Location;
                    this.thirdRow_Panel.Location = this.secondRow_Panel.Location;
                    this.secondRow_Label.Location = this.firstRow_Label.Location;
                    this.secondRow_Panel.Location = this.firstRow_Panel.Location;
                }
            }

            // The second group is checked after any shift from the first group, so the check sees
            // the moved controls.
            if (this.secondRow_Panel.Visible)
            {
                // The shared flag is reset, so the previous group's result does not carry over.
                visible = false;
                foreach (Control elem in this.secondRow_Panel.Controls)
                    visible = visible || elem.Visible;
                if (!visible)
                {
                    this.secondRow_Label.Visible = false;
                    this.secondRow_Panel.Visible = false;
                    // Only the third group moves here. The first group's position is not involved.
                    this.thirdRow_Label.Location = this.secondRow_Label.Location;
                    this.thirdRow_Panel.Location = this.secondRow_Panel.Location;
                }
            }

            // For Terminal this group is already hidden, so the block is skipped.
            if (this.thirdRow_Panel.Visible)
            {
                visible = false;
                foreach (Control elem in this.thirdRow_Panel.Controls)
                    visible = visible || elem.Visible;
                if (!visible)
                {
                    this.thirdRow_Label.Visible = false;
                    this.thirdRow_Panel.Visible = false;
                }
            }


            // check if it stays in the screen
            int x = this.Location.X;
            // The panel is raised by a third of its height. For example, a height of 540 moves it
            // up by 180 px.
            int y = this.Location.Y - this.Bounds.Height / 3;
            // The raised position is applied before the working area is looked up. Without an
            // owner, the screen is therefore chosen from the raised bounds.
            this.Location = new Point(x, y);
            // This is the working area of the screen that shows the owner, or the panel itself
            // when there is no owner, so the taskbar is excluded.
            Rectangle sizebounds = this.Owner != null ? Screen.GetWorkingArea(this.Owner) : Screen.GetWorkingArea(this.Bounds);

            // check if out of bounds
            if (!sizebounds.Contains(this.Bounds))
            {
                // The left and top checks come first. The right and bottom checks below overwrite
                // x or y, so a panel wider or taller than the area ends up 20 px inside the right
                // or bottom edge.
                if (this.Location.X < sizebounds.X)
                    x = sizebounds.X + 20;
                if (this.Location.Y < sizebounds.Y)
                    y = sizebounds.Y + 20;
                // For example, with a right edge of 1920 and a width of 542, x becomes 1358.
                if (this.Location.X + this.Width > sizebounds.Right)
                    x = sizebounds.Right - this.Width - 20;
                // For example, with a bottom edge of 1040 and a height of 540, y becomes 480.
                if (this.Location.Y + this.Height > sizebounds.Bottom)
                    y = sizebounds.Bottom - this.Height - 20;
            }

            // finalize
            this.Location = new Point(x, y);
        }

        /// <summary>
        /// components owns the tooltip, so disposing it releases the tooltip as well.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is null only if InitializeComponent never ran. The check stops Dispose
            // from failing in that case.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #endregion


        #region Private Handlers

        // closes the form on mainPanel click
        private void MainPanel_Click(object sender, EventArgs e)
        {
            // No SelectedButton is built here, so subscribers never learn that the panel was
            // dismissed.
            this.Close();
        }

        // handles the button click
        private void button_Click(object sender, EventArgs e)
        {
            // Runs for any of the ten tiles. OnLoad wires only those tiles to this handler.
            var selArgs = new SelectedButton();
            // The panel is hidden before the event is raised, so whatever the handler opens is not
            // covered by it.
            this.Visible = false;

            // The family comes from the constructor argument, not from the tile, so every tile
            // reports the same family.
            selArgs.Family = this.Family;
            // OnLoad sets every tile's Tag to a SelectionOperation. The cast relies on the sender
            // being one of those tiles.
            selArgs.Operation = (SelectionOperation)((Control)sender).Tag;

            // With no subscriber, the choice is dropped and the panel still closes.
            if (ButtonClick != null)
                ButtonClick(sender, selArgs);

            // The close happens after all ButtonClick handlers have returned, because the event is
            // invoked synchronously above.
            this.Close();
        }
        #endregion


        #region Windows Form Designer generated code

        /// <summary>
        /// Builds three label-and-panel pairs stacked top to bottom in mainPanel. Each group panel
        /// holds 120×120 tiles in one unwrapped row. StartPosition is Manual, so the Location the
        /// caller sets is kept, and OnLoad then shifts it. The form grows and shrinks with its
        /// content, up to a maximum size of 700×600.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectionFloatingPanel));
            this.mainPanel = new FlowLayoutPanel();
            this.firstRow_Label = new MetroLabel();
            this.firstRow_Panel = new FlowLayoutPanel();
            this.check_check = new MetroTile();
            this.check_tables = new MetroTile();
            this.check_nominalData = new MetroTile();
            this.secondRow_Label = new MetroLabel();
            this.secondRow_Panel = new FlowLayoutPanel();
            this.calc_features = new MetroTile();
            this.calc_size = new MetroTile();
            this.calc_pump = new MetroTile();
            this.thirdRow_Label = new MetroLabel();
            this.thirdRow_Panel = new FlowLayoutPanel();
            this.rules_ts11300 = new MetroTile();
            this.rules_detfisc = new MetroTile();
            this.rules_ct = new MetroTile();
            this.rules_valCEE = new MetroTile();
            this.toolTip1 = new ToolTip(this.components);
            this.mainPanel.SuspendLayout();
            this.firstRow_Panel.SuspendLayout();
            this.secondRow_Panel.SuspendLayout();
            this.thirdRow_Panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.AutoSize = true;
            this.mainPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.mainPanel.Controls.Add(this.firstRow_Label);
            this.mainPanel.Controls.Add(this.firstRow_Panel);
            this.mainPanel.Controls.Add(this.secondRow_Label);
            this.mainPanel.Controls.Add(this.secondRow_Panel);
            this.mainPanel.Controls.Add(this.thirdRow_Label);
            this.mainPanel.Controls.Add(this.thirdRow_Panel);
            this.mainPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.mainPanel.Location = new Point(0, 0);
            this.mainPanel.Margin = new Padding(3, 0, 3, 0);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Padding = new Padding(20, 15, 20, 15);
            this.mainPanel.Size = new Size(542, 549);
            this.mainPanel.TabIndex = 1;
            this.mainPanel.WrapContents = false;
            // 
            // firstRow_Label
            // 
            this.firstRow_Label.AutoSize = true;
            this.firstRow_Label.FontSize = MetroLabelSize.Small;
            this.firstRow_Label.FontWeight = MetroLabelWeight.Bold;
            this.firstRow_Label.Location = new Point(20, 30);
            this.firstRow_Label.Margin = new Padding(0, 15, 0, 0);
            this.firstRow_Label.Name = "firstRow_Label";
            this.firstRow_Label.Size = new Size(57, 15);
            this.firstRow_Label.TabIndex = 0;
            this.firstRow_Label.Text = "Verifiche";
            this.firstRow_Label.UseCustomBackColor = true;
            // 
            // firstRow_Panel
            // 
            this.firstRow_Panel.AutoSize = true;
            this.firstRow_Panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.firstRow_Panel.Controls.Add(this.check_check);
            this.firstRow_Panel.Controls.Add(this.check_tables);
            this.firstRow_Panel.Controls.Add(this.check_nominalData);
            this.firstRow_Panel.Location = new Point(23, 48);
            this.firstRow_Panel.Margin = new Padding(3, 3, 3, 15);
            this.firstRow_Panel.MinimumSize = new Size(0, 125);
            this.firstRow_Panel.Name = "firstRow_Panel";
            this.firstRow_Panel.Size = new Size(372, 125);
            this.firstRow_Panel.TabIndex = 1;
            this.firstRow_Panel.WrapContents = false;
            // 
            // check_check
            // 
            this.check_check.ActiveControl = null;
            this.check_check.BackColor = Color.WhiteSmoke;
            this.check_check.ForeColor = Color.DimGray;
            this.check_check.Location = new Point(2, 2);
            this.check_check.Margin = new Padding(2);
            this.check_check.Name = "check_check";
            this.check_check.Size = new Size(120, 120);
            this.check_check.Style = MetroColorStyle.Purple;
            this.check_check.TabIndex = 37;
            this.check_check.Text = "Verifica";
            this.check_check.TileImage = (Image)resources.GetObject("check_check.TileImage");
            this.check_check.TileImageAlign = ContentAlignment.MiddleCenter;
            this.check_check.TileTextFontSize = MetroTileTextSize.Small;
            this.check_check.TileTextFontWeight = MetroTileTextWeight.Bold;
            this.check_check.UseCustomBackColor = true;
            this.check_check.UseCustomForeColor = true;
            this.check_check.UseSelectable = true;
            this.check_check.UseStyleColors = true;
            this.check_check.UseTileImage = true;
            // 
            // check_tables
            // 
            this.check_tables.ActiveControl = null;
            this.check_tables.BackColor = Color.WhiteSmoke;
            this.check_tables.ForeColor = Color.DimGray;
            this.check_tables.Location = new Point(126, 2);
            this.check_tables.Margin = new Padding(2);
            this.check_tables.Name = "check_tables";
            this.check_tables.Size = new Size(120, 120);
            this.check_tables.Style = MetroColorStyle.Green;
            this.check_tables.TabIndex = 38;
            this.check_tables.Text = "Tabelle\r\nprestazionali";
            this.check_tables.TileImage = (Image)resources.GetObject("check_tables.TileImage");
            this.check_tables.TileImageAlign = ContentAlignment.MiddleCenter;
            this.check_tables.TileTextFontSize = MetroTileTextSize.Small;
            this.check_tables.TileTextFontWeight = MetroTileTextWeight.Bold;
            this.check_tables.UseCustomBackColor = true;
            this.check_tables.UseCustomForeColor = true;
            this.check_tables.UseSelectable = true;
            this.check_tables.UseStyleColors = true;
            this.check_tables.UseTileImage = true;
            // 
            // check_nominalData
            // 
            this.check_nominalData.ActiveControl = null;
            this.check_nominalData.BackColor = Color.WhiteSmoke;
            this.check_nominalData.ForeColor = Color.DimGray;
            this.check_nominalData.Location = new Point(250, 2);
            this.check_nominalData.Margin = new Padding(2);
            this.check_nominalData.Name = "check_nominalData";
            this.check_nominalData.Size = new Size(120, 120);
            this.check_nominalData.Style = MetroColorStyle.Green;
            this.check_nominalData.TabIndex = 39;
            this.check_nominalData.Text = "Dati nominali";
            this.check_nominalData.TileImage = (Image)resources.GetObject("check_nominalData.TileImage");
            this.check_nominalData.TileImageAlign = ContentAlignment.MiddleCenter;
            this.check_nominalData.TileTextFontSize = MetroTileTextSize.Small;
            this.check_nominalData.TileTextFontWeight = MetroTileTextWeight.Bold;
            this.check_nominalData.UseCustomBackColor = true;
            this.check_nominalData.UseCustomForeColor = true;
            this.check_nominalData.UseSelectable = true;
            this.check_nominalData.UseStyleColors = true;
            this.check_nominalData.UseTileImage = true;
            // 
            // secondRow_Label
            // 
            this.secondRow_Label.AutoSize = true;
            this.secondRow_Label.FontSize = MetroLabelSize.Small;
            this.secondRow_Label.FontWeight = MetroLabelWeight.Bold;
            this.secondRow_Label.Location = new Point(23, 203);
            this.secondRow_Label.Margin = new Padding(3, 15, 3, 0);
            this.secondRow_Label.Name = "secondRow_Label";
            this.secondRow_Label.Size = new Size(56, 15);
            this.secondRow_Label.TabIndex = 2;
            this.secondRow_Label.Text = "Ricerche";
            this.secondRow_Label.UseCustomBackColor = true;
            // 
            // secondRow_Panel
            // 
            this.secondRow_Panel.AutoSize = true;
            this.secondRow_Panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.secondRow_Panel.Controls.Add(this.calc_features);
            this.secondRow_Panel.Controls.Add(this.calc_size);
            this.secondRow_Panel.Controls.Add(this.calc_pump);
            this.secondRow_Panel.Location = new Point(23, 221);
            this.secondRow_Panel.Margin = new Padding(3, 3, 3, 15);
            this.secondRow_Panel.MinimumSize = new Size(0, 125);
            this.secondRow_Panel.Name = "secondRow_Panel";
            this.secondRow_Panel.Size = new Size(372, 125);
            this.secondRow_Panel.TabIndex = 3;
            this.secondRow_Panel.WrapContents = false;
            // 
            // calc_features
            // 
            this.calc_features.ActiveControl = null;
            this.calc_features.BackColor = Color.WhiteSmoke;
            this.calc_features.ForeColor = Color.DimGray;
            this.calc_features.Location = new Point(2, 2);
            this.calc_features.Margin = new Padding(2);
            this.calc_features.Name = "calc_features";
            this.calc_features.Size = new Size(120, 120);
            this.calc_features.Style = MetroColorStyle.Purple;
            this.calc_features.TabIndex = 40;
            this.calc_features.Text = "Per caratteristiche";
            this.calc_features.TileImage = (Image)resources.GetObject("calc_features.TileImage");
            this.calc_features.TileImageAlign = ContentAlignment.MiddleCenter;
            this.calc_features.TileTextFontSize = MetroTileTextSize.Small;
            this.calc_features.TileTextFontWeight = MetroTileTextWeight.Bold;
            this.calc_features.UseCustomBackColor = true;
            this.calc_features.UseCustomForeColor = true;
            this.calc_features.UseSelectable = true;
            this.calc_features.UseStyleColors = true;
            this.calc_features.UseTileImage = true;
            // 
            // calc_size
            // 
            this.calc_size.ActiveControl = null;
            this.calc_size.BackColor = Color.WhiteSmoke;
            this.calc_size.ForeColor = Color.DimGray;
            this.calc_size.Location = new Point(126, 2);
            this.calc_size.Margin = new Padding(2);
            this.calc_size.Name = "calc_size";
            this.calc_size.Size = new Size(120, 120);
            this.calc_size.Style = MetroColorStyle.Green;
            this.calc_size.TabIndex = 41;
            this.calc_size.Text = "Per potenza resa";
            this.calc_size.TileImage = (Image)resources.GetObject("calc_size.TileImage");
            this.calc_size.TileImageAlign = ContentAlignment.MiddleCenter;
            this.calc_size.TileTextFontSize = MetroTileTextSize.Small;
            this.calc_size.TileTextFontWeight = MetroTileTextWeight.Bold;
            this.calc_size.UseCustomBackColor = true;
            this.calc_size.UseCustomForeColor = true;
            this.calc_size.UseSelectable = true;
            this.calc_size.UseStyleColors = true;
            this.calc_size.UseTileImage = true;
            // 
            // calc_pump
            // 
            this.calc_pump.ActiveControl = null;
            this.calc_pump.BackColor = Color.WhiteSmoke;
            this.calc_pump.ForeColor = Color.DimGray;
            this.calc_pump.Location = new Point(250, 2);
            this.calc_pump.Margin = new Padding(2);
            this.calc_pump.Name = "calc_pump";
            this.calc_pump.Size = new Size(120, 120);
            this.calc_pump.Style = MetroColorStyle.Green;
            this.calc_pump.TabIndex = 43;
            this.calc_pump.Text = "Kit idronico";
            this.calc_pump.TileImage = (Image)resources.GetObject("calc_pump.TileImage");
            this.calc_pump.TileImageAlign = ContentAlignment.MiddleCenter;
            this.calc_pump.TileTextFontSize = MetroTileTextSize.Small;
            this.calc_pump.TileTextFontWeight = MetroTileTextWeight.Bold;
            this.calc_pump.UseCustomBackColor = true;
            this.calc_pump.UseCustomForeColor = true;
            this.calc_pump.UseSelectable = true;
            this.calc_pump.UseStyleColors = true;
            this.calc_pump.UseTileImage = true;
            // 
            // thirdRow_Label
            // 
            this.thirdRow_Label.AutoSize = true;
            this.thirdRow_Label.FontSize = MetroLabelSize.Small;
            this.thirdRow_Label.FontWeight = MetroLabelWeight.Bold;
            this.thirdRow_Label.Location = new Point(23, 376);
            this.thirdRow_Label.Margin = new Padding(3, 15, 3, 0);
            this.thirdRow_Label.Name = "thirdRow_Label";
            this.thirdRow_Label.Size = new Size(128, 15);
            this.thirdRow_Label.TabIndex = 4;
            this.thirdRow_Label.Text = "Normative e incentivi";
            this.thirdRow_Label.UseCustomBackColor = true;
            // 
            // thirdRow_Panel
            // 
            this.thirdRow_Panel.AutoSize = true;
            this.thirdRow_Panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.thirdRow_Panel.Controls.Add(this.rules_ts11300);
            this.thirdRow_Panel.Controls.Add(this.rules_detfisc);
            this.thirdRow_Panel.Controls.Add(this.rules_ct);
            this.thirdRow_Panel.Controls.Add(this.rules_valCEE);
            this.thirdRow_Panel.Location = new Point(23, 394);
            this.thirdRow_Panel.Margin = new Padding(3, 3, 3, 15);
            this.thirdRow_Panel.MinimumSize = new Size(0, 125);
            this.thirdRow_Panel.Name = "thirdRow_Panel";
            this.thirdRow_Panel.Size = new Size(496, 125);
            this.thirdRow_Panel.TabIndex = 5;
            this.thirdRow_Panel.WrapContents = false;
            // 
            // rules_ts11300
            // 
            this.rules_ts11300.ActiveControl = null;
            this.rules_ts11300.BackColor = Color.WhiteSmoke;
            this.rules_ts11300.ForeColor = Color.DimGray;
            this.rules_ts11300.Location = new Point(2, 2);
            this.rules_ts11300.Margin = new Padding(2);
            this.rules_ts11300.Name = "rules_ts11300";
            this.rules_ts11300.Size = new Size(120, 120);
            this.rules_ts11300.Style = MetroColorStyle.Purple;
            this.rules_ts11300.TabIndex = 50;
            this.rules_ts11300.Text = "UNI TS 11300";
            this.rules_ts11300.TileImage = (Image)resources.GetObject("rules_ts11300.TileImage");
            this.rules_ts11300.TileImageAlign = ContentAlignment.MiddleCenter;
            this.rules_ts11300.TileTextFontSize = MetroTileTextSize.Small;
            this.rules_ts11300.TileTextFontWeight = MetroTileTextWeight.Bold;
            this.rules_ts11300.UseCustomBackColor = true;
            this.rules_ts11300.UseCustomForeColor = true;
            this.rules_ts11300.UseSelectable = true;
            this.rules_ts11300.UseStyleColors = true;
            this.rules_ts11300.UseTileImage = true;
            // 
            // rules_detfisc
            // 
            this.rules_detfisc.ActiveControl = null;
            this.rules_detfisc.BackColor = Color.WhiteSmoke;
            this.rules_detfisc.ForeColor = Color.DimGray;
            this.rules_detfisc.Location = new Point(126, 2);
            this.rules_detfisc.Margin = new Padding(2);
            this.rules_detfisc.Name = "rules_detfisc";
            this.rules_detfisc.Size = new Size(120, 120);
            this.rules_detfisc.Style = MetroColorStyle.Green;
            this.rules_detfisc.TabIndex = 51;
            this.rules_detfisc.Text = "Incentivi pubblici";
            this.rules_detfisc.TileImage = (Image)resources.GetObject("rules_detfisc.TileImage");
            this.rules_detfisc.TileImageAlign = ContentAlignment.MiddleCenter;
            this.rules_detfisc.TileTextFontSize = MetroTileTextSize.Small;
            this.rules_detfisc.TileTextFontWeight = MetroTileTextWeight.Bold;
            this.rules_detfisc.UseCustomBackColor = true;
            this.rules_detfisc.UseCustomForeColor = true;
            this.rules_detfisc.UseSelectable = true;
            this.rules_detfisc.UseStyleColors = true;
            this.rules_detfisc.UseTileImage = true;
            // 
            // rules_ct
            // 
            this.rules_ct.ActiveControl = null;
            this.rules_ct.BackColor = Color.WhiteSmoke;
            this.rules_ct.ForeColor = Color.DimGray;
            this.rules_ct.Location = new Point(250, 2);
            this.rules_ct.Margin = new Padding(2);
            this.rules_ct.Name = "rules_ct";
            this.rules_ct.Size = new Size(120, 120);
            this.rules_ct.Style = MetroColorStyle.Green;
            this.rules_ct.TabIndex = 53;
            this.rules_ct.Text = "Conto Termico";
            this.rules_ct.TileImage = (Image)resources.GetObject("rules_ct.TileImage");
            this.rules_ct.TileImageAlign = ContentAlignment.MiddleCenter;
            this.rules_ct.TileTextFontSize = MetroTileTextSize.Small;
            this.rules_ct.TileTextFontWeight = MetroTileTextWeight.Bold;
            this.rules_ct.UseCustomBackColor = true;
            this.rules_ct.UseCustomForeColor = true;
            this.rules_ct.UseSelectable = true;
            this.rules_ct.UseStyleColors = true;
            this.rules_ct.UseTileImage = true;
            // 
            // rules_valCEE
            // 
            this.rules_valCEE.ActiveControl = null;
            this.rules_valCEE.BackColor = Color.WhiteSmoke;
            this.rules_valCEE.ForeColor = Color.DimGray;
            this.rules_valCEE.Location = new Point(374, 2);
            this.rules_valCEE.Margin = new Padding(2);
            this.rules_valCEE.Name = "rules_valCEE";
            this.rules_valCEE.Size = new Size(120, 120);
            this.rules_valCEE.Style = MetroColorStyle.Green;
            this.rules_valCEE.TabIndex = 54;
            this.rules_valCEE.Text = "Certificati CEE";
            this.rules_valCEE.TileImage = (Image)resources.GetObject("rules_valCEE.TileImage");
            this.rules_valCEE.TileImageAlign = ContentAlignment.MiddleCenter;
            this.rules_valCEE.TileTextFontSize = MetroTileTextSize.Small;
            this.rules_valCEE.TileTextFontWeight = MetroTileTextWeight.Bold;
            this.rules_valCEE.UseCustomBackColor = true;
            this.rules_valCEE.UseCustomForeColor = true;
            this.rules_valCEE.UseSelectable = true;
            this.rules_valCEE.UseStyleColors = true;
            this.rules_valCEE.UseTileImage = true;
            // 
            // SelectionFloatingPanel
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.BackColor = Color.White;
            this.ClientSize = new Size(659, 542);
            this.ControlBox = false;
            this.Controls.Add(this.mainPanel);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximumSize = new Size(700, 600);
            this.Name = "SelectionFloatingPanel";
            this.Opacity = 0.98D;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            this.firstRow_Panel.ResumeLayout(false);
            this.secondRow_Panel.ResumeLayout(false);
            this.thirdRow_Panel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
