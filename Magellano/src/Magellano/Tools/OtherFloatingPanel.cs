/*
 * Shows a popup of clickable tiles, one row per equipment family with three operations each, and
 * reports the user's choice through ButtonClick before closing itself. The constructor wires the
 * cancel paths (background clicks, row captions and losing focus) and hides the third row. OnLoad
 * then fills the captions from catalog data, tags each tile with its operation, collapses rows
 * that have no visible tiles, and lifts and clamps the form onto the owner's screen. A tile click
 * hides the form, builds a SelectedButton from the tile's name prefix and Tag, invokes ButtonClick
 * and closes. ButtonClick is a public delegate field that is read at click time, so subscribers
 * must attach with += before showing the popup.
 */
using System;
using System.Windows.Forms;

using MetroFramework.Controls;

namespace Magellano.Tools
{
    public class OtherFloatingPanel : Form
    {
        #region Public Events
        /// <summary>
        /// Raised once per tile click with the chosen family and operation; it is not raised when
        /// the popup is closed any other way.
        /// </summary>
        public EventHandler<SelectedButton> ButtonClick;
        #endregion
        #region Constructors
        /// <summary>
        /// The owner keeps the popup above it and sets the screen used when positioning in OnLoad.
        /// </summary>
        public OtherFloatingPanel(Form owner)
        {
            // InitializeComponent has to run first, because the handlers attached below need the
            // controls it creates.
            InitializeComponent();
            this.Owner = owner;
            // closing events
            this.mainPanel.Click += new EventHandler(MainPanel_Click);
            // Clicks on the background or the row captions close the popup without raising
            // ButtonClick.
            this.firstRow_Label.Click += new EventHandler(MainPanel_Click);
            this.secondRow_Label.Click += new EventHandler(MainPanel_Click);
            this.thirdRow_Label.Click += new EventHandler(MainPanel_Click);
            this.thirdRow_Label.Visible = false;
            this.thirdRow_Panel.Visible = false;
            // Losing focus closes the popup, so clicking anywhere outside it acts as a cancel, and
            // the owner is raised again so it does not end up behind other windows.
            this.Deactivate += (b, c) =>
            {
                this.Close();
                // This uses the captured constructor argument rather than the Owner property, so a
                // later change to Owner does not change which form is raised.
                if (owner != null)
                {
                    owner.BringToFront();
                }
            };
        }
        #endregion
        #region Enumerators
        /// <summary>
        /// button_Click reports DryCoolers for tiles whose name starts with "first" and
        /// RemoteCondensers for every other tile.
        /// </summary>
        public enum SelectionFamily
        {
            DryCoolers,
            RemoteCondensers
        }
        /// <summary>
        /// OnLoad stores each value in a tile's Tag and button_Click casts it back; in each visible
        /// row, the three tiles map one to one onto these values.
        /// </summary>
        public enum SelectionOperation
        {
            Check,
            SearchByFeatures,
            SearchBySize
        }
        #endregion
        #region Classes
        /// <summary>
        /// Carries the user's choice to ButtonClick subscribers.
        /// </summary>
        public class SelectedButton : EventArgs
        {
            public SelectionFamily Family { get; set; }
            public SelectionOperation Operation { get; set; }
        }
        #endregion Classes
        #region Used UI Events
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            //Nome famiglia
            this.firstRow_Label.Text = zentaVio.Generic.GetCatalogData("SUBTYPE", "dry_cooler").Rows[0]["Description"].ToString();
            this.secondRow_Label.Text = zentaVio.Generic.GetCatalogData("SUBTYPE", "remote_condenser").Rows[0]["Description"].ToString();
            // The third row has no caption and stays hidden, so its tiles are never shown or wired
            // to a click handler.
            this.thirdRow_Label.Text = "";
            // Raffreddatori di liquido
            Common.MetroTileWrap(this.first_check, valnoLio.LocMain.SelLabel_Check);
            // The Click handlers are attached here rather than in the constructor, so only tiles
            // set up in OnLoad can report a choice.
            this.first_check.Tag = SelectionOperation.Check;
            this.first_check.Click += new EventHandler(button_Click);
            this.toolTip1.SetToolTip(first_check, valnoLio.LocMain.SelLabel_Check);

            Common.MetroTileWrap(this.first_features, valnoLio.LocMain.SelLabel_Calc);
            this.first_features.Tag = SelectionOperation.SearchByFeatures;
            this.first_features.Click += new EventHandler(button_Click);
            this.toolTip1.SetToolTip(first_features, valnoLio.LocMain.SelLabel_Calc);

            Common.MetroTileWrap(this.first_size, valnoLio.LocMain.SelLabel_CalcByUnit);
            this.first_size.Tag = SelectionOperation.SearchBySize;
            this.first_size.Click += new EventHandler(button_Click);
            this.toolTip1.SetToolTip(first_size, valnoLio.LocMain.SelLabel_CalcByUnit);

            // Condensatori remoti
            Common.MetroTileWrap(this.second_check, valnoLio.LocMain.SelLabel_Check);
            this.second_check.Tag = SelectionOperation.Check;
            this.second_check.Click += new EventHandler(button_Click);
            this.toolTip1.SetToolTip(second_check, valnoLio.LocMain.SelLabel_Check);

            Common.MetroTileWrap(this.second_features, valnoLio.LocMain.SelLabel_Calc);
            this.second_features.Tag = SelectionOperation.SearchByFeatures;
            this.second_features.Click += new EventHandler(button_Click);
            this.toolTip1.SetToolTip(second_features, valnoLio.LocMain.SelLabel_Calc);

            Common.MetroTileWrap(this.second_size, valnoLio.LocMain.SelLabel_CalcByUnit);
            this.second_size.Tag = SelectionOperation.SearchBySize;
            this.second_size.Click += new EventHandler(button_Click);
            this.toolTip1.SetToolTip(second_size, valnoLio.LocMain.SelLabel_CalcByUnit);
            // hide the currently unused buttons
            bool visible = false;
            // A row with no visible tiles is hidden and the rows below are moved up into its
            // place; the third row is already hidden by the constructor, so in practice this only
            // compacts the first two.
            if (this.firstRow_Panel.Visible)
            {
                foreach (Control control in this.firstRow_Panel.Controls)
                {
                    // One visible tile is enough to keep the row.
                    visible |= control.Visible;
                }
                if (!visible)
                {
                    this.firstRow_Label.Visible = false;
                    this.firstRow_Panel.Visible = false;
                    // These locations are swapped in order, each move reading a position before it
                    // is overwritten.
                    this.thirdRow_Label.Location = this.secondRow_Label.Location;
                    this.thirdRow_Panel.Location = this.secondRow_Panel.Location;
                    this.secondRow_Label.Location = this.firstRow_Label.Location;
                    this.secondRow_Panel.Location = this.firstRow_Panel.Location;
                }
            }
            if (this.secondRow_Panel.Visible)
            {
                visible = false;
                foreach (Control control in this.secondRow_Panel.Controls)
                {
                    visible |= control.Visible;
                }
                if (!visible)
                {
                    this.secondRow_Label.Visible = false;
                    this.secondRow_Panel.Visible = false;
                    // By this point the first block may already have moved secondRow_Label up, so
                    // the third row follows the second row's current position, not its designer
                    // position.
                    this.thirdRow_Label.Location = this.secondRow_Label.Location;
                    this.thirdRow_Panel.Location = this.secondRow_Panel.Location;
                }
            }
            if (this.thirdRow_Panel.Visible)
            {
                visible = false;
                foreach (Control control in this.thirdRow_Panel.Controls)
                {
                    visible |= control.Visible;
                }
                if (!visible)
                {
                    this.thirdRow_Label.Visible = false;
                    this.thirdRow_Panel.Visible = false;
                }
            }
            // check position not too external
            int x = this.Location.X;
            // The panel is lifted by a third of its height, e.g. a 551 px tall form placed at
            // Y=600 moves to Y=417, before being clamped to the screen.
            int y = this.Location.Y - this.Bounds.Height / 3;
            // Location is applied before the check so that Bounds in the Contains test reflects
            // the lifted position.
            this.Location = new System.Drawing.Point(x, y);
            // GetWorkingArea(Owner) picks the screen holding the owner form, so the popup is
            // clamped to that monitor; a null owner cannot be passed here.
            System.Drawing.Rectangle workingArea = System.Windows.Forms.Screen.GetWorkingArea(Owner);
            // Each edge is checked on its own and pushed 20 px inside the working area; when the
            // form is larger than the area, the right and bottom checks win over the left and top
            // ones.
            if (!workingArea.Contains(this.Bounds))
            {
                if (this.Location.X < workingArea.X)
                    x = workingArea.X + 20;
                if (this.Location.Y < workingArea.Y)
                    y = workingArea.Y + 20;
                if (this.Location.X + this.Width > workingArea.Right)
                    x = workingArea.Right - this.Width - 20;
                if (this.Location.Y + this.Height > workingArea.Bottom)
                    y = workingArea.Bottom - this.Height - 20;
            }
            // When the bounds already fit, x and y still hold the lifted values. Example: the
            // working area ends at Bottom=1040 and the form is at Y=900; it is lifted to 717, then
            // 717+551=1268 is past 1040, so y becomes 1040-551-20=469.
            this.Location = new System.Drawing.Point(x, y);
        }
        private void MainPanel_Click(object sender, EventArgs e)
        {
            // Closes without raising ButtonClick, so subscribers see this the same as a cancel.
            this.Close();
        }
        private void button_Click(object sender, EventArgs e)
        {
            SelectedButton retVal = new SelectedButton();
            // The form is hidden before the handlers run, so work done by the caller happens with
            // the popup already off screen.
            this.Visible = false;
            // The sender is the tile that raised Click; its Name and Tag carry the whole choice.
            Control button = sender as Control;
            // The family comes only from the control name prefix: any tile not named "first..." is
            // reported as RemoteCondensers, so new tiles must follow this naming.
            retVal.Family = button.Name.StartsWith("first") ? SelectionFamily.DryCoolers : SelectionFamily.RemoteCondensers;
            // Tag must hold a SelectionOperation; a tile wired to this handler without one makes
            // the cast throw.
            retVal.Operation = (SelectionOperation)button.Tag;
            // With no subscriber, the click still hides and closes the popup, and the choice is
            // dropped.
            if (ButtonClick != null)
            {
                // Subscribers receive the tile as the sender, not this form.
                ButtonClick(sender, retVal);
            }
            // Close runs only after every handler has returned, so handlers can still read the
            // form while they run.
            this.Close();
        }
        #endregion Used UI Events
        #region Designer
        /// <summary>
        /// Owns toolTip1, which is constructed with this container and released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private FlowLayoutPanel mainPanel;
        private MetroLabel firstRow_Label;
        private FlowLayoutPanel firstRow_Panel;
        private MetroTile first_check;
        private MetroTile first_features;
        private MetroLabel secondRow_Label;
        private FlowLayoutPanel secondRow_Panel;
        private MetroTile second_check;
        private MetroTile second_features;
        private MetroTile second_size;
        private MetroLabel thirdRow_Label;
        private FlowLayoutPanel thirdRow_Panel;
        /// <summary>
        /// These five tiles belong to the hidden third row and get no Tag or Click handler, so
        /// clicking them could not produce a SelectedButton.
        /// </summary>
        private MetroTile rules_ts11300;
        private MetroTile rules_detfisc65;
        private MetroTile rules_detfisc110;
        private MetroTile rules_ct20;
        private MetroTile rules_valCEE;
        private ToolTip toolTip1;
        private MetroTile first_size;

        /// <summary>
        /// Disposing the container releases the tooltip, and the base call disposes the child
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// The rows stack top to bottom in mainPanel without wrapping. Each tile is 120 px wide
        /// with 2 px margins, so it takes 124 px: three tiles give the 372 px row panels and five
        /// give the 620 px third row. Layout is suspended while properties are set and resumed at
        /// the end.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OtherFloatingPanel));
            mainPanel = new FlowLayoutPanel();
            firstRow_Label = new MetroLabel();
            firstRow_Panel = new FlowLayoutPanel();
            first_check = new MetroTile();
            first_features = new MetroTile();
            first_size = new MetroTile();
            secondRow_Label = new MetroLabel();
            secondRow_Panel = new FlowLayoutPanel();
            second_check = new MetroTile();
            second_features = new MetroTile();
            second_size = new MetroTile();
            thirdRow_Label = new MetroLabel();
            thirdRow_Panel = new FlowLayoutPanel();
            rules_ts11300 = new MetroTile();
            rules_detfisc65 = new MetroTile();
            rules_detfisc110 = new MetroTile();
            rules_ct20 = new MetroTile();
            rules_valCEE = new MetroTile();
            toolTip1 = new ToolTip(components);
            mainPanel.SuspendLayout();
            firstRow_Panel.SuspendLayout();
            secondRow_Panel.SuspendLayout();
            thirdRow_Panel.SuspendLayout();
            SuspendLayout();
            // 
            // mainPanel
            // 
            mainPanel.AutoSize = true;
            mainPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            mainPanel.Controls.Add(firstRow_Label);
            mainPanel.Controls.Add(firstRow_Panel);
            mainPanel.Controls.Add(secondRow_Label);
            mainPanel.Controls.Add(secondRow_Panel);
            mainPanel.Controls.Add(thirdRow_Label);
            mainPanel.Controls.Add(thirdRow_Panel);
            mainPanel.FlowDirection = FlowDirection.TopDown;
            mainPanel.Location = new System.Drawing.Point(0, 0);
            mainPanel.Margin = new Padding(3, 0, 3, 0);
            mainPanel.Name = "mainPanel";
            mainPanel.Padding = new Padding(20, 15, 20, 15);
            mainPanel.Size = new System.Drawing.Size(666, 549);
            mainPanel.TabIndex = 1;
            mainPanel.WrapContents = false;
            // 
            // firstRow_Label
            // 
            firstRow_Label.AutoSize = true;
            firstRow_Label.FontSize = MetroFramework.MetroLabelSize.Small;
            firstRow_Label.FontWeight = MetroFramework.MetroLabelWeight.Bold;
            firstRow_Label.Location = new System.Drawing.Point(20, 30);
            firstRow_Label.Margin = new Padding(0, 15, 0, 0);
            firstRow_Label.Name = "firstRow_Label";
            firstRow_Label.Size = new System.Drawing.Size(136, 15);
            firstRow_Label.TabIndex = 0;
            firstRow_Label.Text = "Raffreddatori di liquido";
            firstRow_Label.UseCustomBackColor = true;
            // 
            // firstRow_Panel
            // 
            firstRow_Panel.AutoSize = true;
            firstRow_Panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            firstRow_Panel.Controls.Add(first_check);
            firstRow_Panel.Controls.Add(first_features);
            firstRow_Panel.Controls.Add(first_size);
            firstRow_Panel.Location = new System.Drawing.Point(23, 48);
            firstRow_Panel.Margin = new Padding(3, 3, 3, 15);
            firstRow_Panel.MinimumSize = new System.Drawing.Size(0, 125);
            firstRow_Panel.Name = "firstRow_Panel";
            firstRow_Panel.Size = new System.Drawing.Size(372, 125);
            firstRow_Panel.TabIndex = 1;
            firstRow_Panel.WrapContents = false;
            // 
            // first_check
            // 
            first_check.ActiveControl = null;
            first_check.BackColor = System.Drawing.Color.WhiteSmoke;
            first_check.ForeColor = System.Drawing.Color.DimGray;
            first_check.Location = new System.Drawing.Point(2, 2);
            first_check.Margin = new Padding(2);
            first_check.Name = "first_check";
            first_check.Size = new System.Drawing.Size(120, 120);
            first_check.Style = MetroFramework.MetroColorStyle.Purple;
            first_check.TabIndex = 37;
            first_check.Text = "Verifica";
            first_check.TileImage = (System.Drawing.Image)resources.GetObject("first_check.TileImage");
            first_check.TileImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            first_check.TileTextFontSize = MetroFramework.MetroTileTextSize.Small;
            first_check.TileTextFontWeight = MetroFramework.MetroTileTextWeight.Bold;
            first_check.UseCustomBackColor = true;
            first_check.UseCustomForeColor = true;
            first_check.UseSelectable = true;
            first_check.UseStyleColors = true;
            first_check.UseTileImage = true;
            // 
            // first_features
            // 
            first_features.ActiveControl = null;
            first_features.BackColor = System.Drawing.Color.WhiteSmoke;
            first_features.ForeColor = System.Drawing.Color.DimGray;
            first_features.Location = new System.Drawing.Point(126, 2);
            first_features.Margin = new Padding(2);
            first_features.Name = "first_features";
            first_features.Size = new System.Drawing.Size(120, 120);
            first_features.Style = MetroFramework.MetroColorStyle.Green;
            first_features.TabIndex = 38;
            first_features.Text = "Per caratteristiche";
            first_features.TileImage = (System.Drawing.Image)resources.GetObject("first_features.TileImage");
            first_features.TileImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            first_features.TileTextFontSize = MetroFramework.MetroTileTextSize.Small;
            first_features.TileTextFontWeight = MetroFramework.MetroTileTextWeight.Bold;
            first_features.UseCustomBackColor = true;
            first_features.UseCustomForeColor = true;
            first_features.UseSelectable = true;
            first_features.UseStyleColors = true;
            first_features.UseTileImage = true;
            // 
            // first_size
            // 
            first_size.ActiveControl = null;
            first_size.BackColor = System.Drawing.Color.WhiteSmoke;
            first_size.ForeColor = System.Drawing.Color.DimGray;
            first_size.Location = new System.Drawing.Point(250, 2);
            first_size.Margin = new Padding(2);
            first_size.Name = "first_size";
            first_size.Size = new System.Drawing.Size(120, 120);
            first_size.Style = MetroFramework.MetroColorStyle.Green;
            first_size.TabIndex = 39;
            first_size.Text = "Per potenza resa";
            first_size.TileImage = (System.Drawing.Image)resources.GetObject("first_size.TileImage");
            first_size.TileImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            first_size.TileTextFontSize = MetroFramework.MetroTileTextSize.Small;
            first_size.TileTextFontWeight = MetroFramework.MetroTileTextWeight.Bold;
            first_size.UseCustomBackColor = true;
            first_size.UseCustomForeColor = true;
            first_size.UseSelectable = true;
            first_size.UseStyleColors = true;
            first_size.UseTileImage = true;
            // 
            // secondRow_Label
            // 
            secondRow_Label.AutoSize = true;
            secondRow_Label.FontSize = MetroFramework.MetroLabelSize.Small;
            secondRow_Label.FontWeight = MetroFramework.MetroLabelWeight.Bold;
            secondRow_Label.Location = new System.Drawing.Point(23, 203);
            secondRow_Label.Margin = new Padding(3, 15, 3, 0);
            secondRow_Label.Name = "secondRow_Label";
            secondRow_Label.Size = new System.Drawing.Size(121, 15);
            secondRow_Label.TabIndex = 2;
            secondRow_Label.Text = "Condensatori remoti";
            secondRow_Label.UseCustomBackColor = true;
            // 
            // secondRow_Panel
            // 
            secondRow_Panel.AutoSize = true;
            secondRow_Panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            secondRow_Panel.Controls.Add(second_check);
            secondRow_Panel.Controls.Add(second_features);
            secondRow_Panel.Controls.Add(second_size);
            secondRow_Panel.Location = new System.Drawing.Point(23, 221);
            secondRow_Panel.Margin = new Padding(3, 3, 3, 15);
            secondRow_Panel.MinimumSize = new System.Drawing.Size(0, 125);
            secondRow_Panel.Name = "secondRow_Panel";
            secondRow_Panel.Size = new System.Drawing.Size(372, 125);
            secondRow_Panel.TabIndex = 3;
            secondRow_Panel.WrapContents = false;
            // 
            // second_check
            // 
            second_check.ActiveControl = null;
            second_check.BackColor = System.Drawing.Color.WhiteSmoke;
            second_check.ForeColor = System.Drawing.Color.DimGray;
            second_check.Location = new System.Drawing.Point(2, 2);
            second_check.Margin = new Padding(2);
            second_check.Name = "second_check";
            second_check.Size = new System.Drawing.Size(120, 120);
            second_check.Style = MetroFramework.MetroColorStyle.Purple;
            second_check.TabIndex = 40;
            second_check.Text = "Verifica";
            second_check.TileImage = (System.Drawing.Image)resources.GetObject("second_check.TileImage");
            second_check.TileImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            second_check.TileTextFontSize = MetroFramework.MetroTileTextSize.Small;
            second_check.TileTextFontWeight = MetroFramework.MetroTileTextWeight.Bold;
            second_check.UseCustomBackColor = true;
            second_check.UseCustomForeColor = true;
            second_check.UseSelectable = true;
            second_check.UseStyleColors = true;
            second_check.UseTileImage = true;
            // 
            // second_features
            // 
            second_features.ActiveControl = null;
            second_features.BackColor = System.Drawing.Color.WhiteSmoke;
            second_features.ForeColor = System.Drawing.Color.DimGray;
            second_features.Location = new System.Drawing.Point(126, 2);
            second_features.Margin = new Padding(2);
            second_features.Name = "second_features";
            second_features.Size = new System.Drawing.Size(120, 120);
            second_features.Style = MetroFramework.MetroColorStyle.Green;
            second_features.TabIndex = 41;
            second_features.Text = "Per caratteristiche";
            second_features.TileImage = (System.Drawing.Image)resources.GetObject("second_features.TileImage");
            second_features.TileImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            second_features.TileTextFontSize = MetroFramework.MetroTileTextSize.Small;
            second_features.TileTextFontWeight = MetroFramework.MetroTileTextWeight.Bold;
            second_features.UseCustomBackColor = true;
            second_features.UseCustomForeColor = true;
            second_features.UseSelectable = true;
            second_features.UseStyleColors = true;
            second_features.UseTileImage = true;
            // 
            // second_size
            // 
            second_size.ActiveControl = null;
            second_size.BackColor = System.Drawing.Color.WhiteSmoke;
            second_size.ForeColor = System.Drawing.Color.DimGray;
            second_size.Location = new System.Drawing.Point(250, 2);
            second_size.Margin = new Padding(2);
            second_size.Name = "second_size";
            second_size.Size = new System.Drawing.Size(120, 120);
            second_size.Style = MetroFramework.MetroColorStyle.Green;
            second_size.TabIndex = 43;
            second_size.Text = "Per potenza resa";
            second_size.TileImage = (System.Drawing.Image)resources.GetObject("second_size.TileImage");
            second_size.TileImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            second_size.TileTextFontSize = MetroFramework.MetroTileTextSize.Small;
            second_size.TileTextFontWeight = MetroFramework.MetroTileTextWeight.Bold;
            second_size.UseCustomBackColor = true;
            second_size.UseCustomForeColor = true;
            second_size.UseSelectable = true;
            second_size.UseStyleColors = true;
            second_size.UseTileImage = true;
            // 
            // thirdRow_Label
            // 
            thirdRow_Label.AutoSize = true;
            thirdRow_Label.FontSize = MetroFramework.MetroLabelSize.Small;
            thirdRow_Label.FontWeight = MetroFramework.MetroLabelWeight.Bold;
            thirdRow_Label.Location = new System.Drawing.Point(23, 376);
            thirdRow_Label.Margin = new Padding(3, 15, 3, 0);
            thirdRow_Label.Name = "thirdRow_Label";
            thirdRow_Label.Size = new System.Drawing.Size(128, 15);
            thirdRow_Label.TabIndex = 4;
            thirdRow_Label.Text = "Normative e incentivi";
            thirdRow_Label.UseCustomBackColor = true;
            // 
            // thirdRow_Panel
            // 
            thirdRow_Panel.AutoSize = true;
            thirdRow_Panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            thirdRow_Panel.Controls.Add(rules_ts11300);
            thirdRow_Panel.Controls.Add(rules_detfisc65);
            thirdRow_Panel.Controls.Add(rules_detfisc110);
            thirdRow_Panel.Controls.Add(rules_ct20);
            thirdRow_Panel.Controls.Add(rules_valCEE);
            thirdRow_Panel.Location = new System.Drawing.Point(23, 394);
            thirdRow_Panel.Margin = new Padding(3, 3, 3, 15);
            thirdRow_Panel.MinimumSize = new System.Drawing.Size(0, 125);
            thirdRow_Panel.Name = "thirdRow_Panel";
            thirdRow_Panel.Size = new System.Drawing.Size(620, 125);
            thirdRow_Panel.TabIndex = 5;
            thirdRow_Panel.WrapContents = false;
            // 
            // rules_ts11300
            // 
            rules_ts11300.ActiveControl = null;
            rules_ts11300.BackColor = System.Drawing.Color.WhiteSmoke;
            rules_ts11300.ForeColor = System.Drawing.Color.DimGray;
            rules_ts11300.Location = new System.Drawing.Point(2, 2);
            rules_ts11300.Margin = new Padding(2);
            rules_ts11300.Name = "rules_ts11300";
            rules_ts11300.Size = new System.Drawing.Size(120, 120);
            rules_ts11300.Style = MetroFramework.MetroColorStyle.Purple;
            rules_ts11300.TabIndex = 50;
            rules_ts11300.Text = "UNI TS 11300";
            rules_ts11300.TileImage = (System.Drawing.Image)resources.GetObject("rules_ts11300.TileImage");
            rules_ts11300.TileImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            rules_ts11300.TileTextFontSize = MetroFramework.MetroTileTextSize.Small;
            rules_ts11300.TileTextFontWeight = MetroFramework.MetroTileTextWeight.Bold;
            rules_ts11300.UseCustomBackColor = true;
            rules_ts11300.UseCustomForeColor = true;
            rules_ts11300.UseSelectable = true;
            rules_ts11300.UseStyleColors = true;
            rules_ts11300.UseTileImage = true;
            // 
            // rules_detfisc65
            // 
            rules_detfisc65.ActiveControl = null;
            rules_detfisc65.BackColor = System.Drawing.Color.WhiteSmoke;
            rules_detfisc65.ForeColor = System.Drawing.Color.DimGray;
            rules_detfisc65.Location = new System.Drawing.Point(126, 2);
            rules_detfisc65.Margin = new Padding(2);
            rules_detfisc65.Name = "rules_detfisc65";
            rules_detfisc65.Size = new System.Drawing.Size(120, 120);
            rules_detfisc65.Style = MetroFramework.MetroColorStyle.Green;
            rules_detfisc65.TabIndex = 51;
            rules_detfisc65.Text = "Detrazione\r\nfiscale del 65%";
            rules_detfisc65.TileImage = (System.Drawing.Image)resources.GetObject("rules_detfisc65.TileImage");
            rules_detfisc65.TileImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            rules_detfisc65.TileTextFontSize = MetroFramework.MetroTileTextSize.Small;
            rules_detfisc65.TileTextFontWeight = MetroFramework.MetroTileTextWeight.Bold;
            rules_detfisc65.UseCustomBackColor = true;
            rules_detfisc65.UseCustomForeColor = true;
            rules_detfisc65.UseSelectable = true;
            rules_detfisc65.UseStyleColors = true;
            rules_detfisc65.UseTileImage = true;
            // 
            // rules_detfisc110
            // 
            rules_detfisc110.ActiveControl = null;
            rules_detfisc110.BackColor = System.Drawing.Color.WhiteSmoke;
            rules_detfisc110.ForeColor = System.Drawing.Color.DimGray;
            rules_detfisc110.Location = new System.Drawing.Point(250, 2);
            rules_detfisc110.Margin = new Padding(2);
            rules_detfisc110.Name = "rules_detfisc110";
            rules_detfisc110.Size = new System.Drawing.Size(120, 120);
            rules_detfisc110.Style = MetroFramework.MetroColorStyle.Green;
            rules_detfisc110.TabIndex = 52;
            rules_detfisc110.Text = "Superbonus 110%";
            rules_detfisc110.TileImage = (System.Drawing.Image)resources.GetObject("rules_detfisc110.TileImage");
            rules_detfisc110.TileImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            rules_detfisc110.TileTextFontSize = MetroFramework.MetroTileTextSize.Small;
            rules_detfisc110.TileTextFontWeight = MetroFramework.MetroTileTextWeight.Bold;
            rules_detfisc110.UseCustomBackColor = true;
            rules_detfisc110.UseCustomForeColor = true;
            rules_detfisc110.UseSelectable = true;
            rules_detfisc110.UseStyleColors = true;
            rules_detfisc110.UseTileImage = true;
            // 
            // rules_ct20
            // 
            rules_ct20.ActiveControl = null;
            rules_ct20.BackColor = System.Drawing.Color.WhiteSmoke;
            rules_ct20.ForeColor = System.Drawing.Color.DimGray;
            rules_ct20.Location = new System.Drawing.Point(374, 2);
            rules_ct20.Margin = new Padding(2);
            rules_ct20.Name = "rules_ct20";
            rules_ct20.Size = new System.Drawing.Size(120, 120);
            rules_ct20.Style = MetroFramework.MetroColorStyle.Green;
            rules_ct20.TabIndex = 53;
            rules_ct20.Text = "Conto Termico 2.0";
            rules_ct20.TileImage = (System.Drawing.Image)resources.GetObject("rules_ct20.TileImage");
            rules_ct20.TileImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            rules_ct20.TileTextFontSize = MetroFramework.MetroTileTextSize.Small;
            rules_ct20.TileTextFontWeight = MetroFramework.MetroTileTextWeight.Bold;
            rules_ct20.UseCustomBackColor = true;
            rules_ct20.UseCustomForeColor = true;
            rules_ct20.UseSelectable = true;
            rules_ct20.UseStyleColors = true;
            rules_ct20.UseTileImage = true;
            // 
            // rules_valCEE
            // 
            rules_valCEE.ActiveControl = null;
            rules_valCEE.BackColor = System.Drawing.Color.WhiteSmoke;
            rules_valCEE.ForeColor = System.Drawing.Color.DimGray;
            rules_valCEE.Location = new System.Drawing.Point(498, 2);
            rules_valCEE.Margin = new Padding(2);
            rules_valCEE.Name = "rules_valCEE";
            rules_valCEE.Size = new System.Drawing.Size(120, 120);
            rules_valCEE.Style = MetroFramework.MetroColorStyle.Green;
            rules_valCEE.TabIndex = 54;
            rules_valCEE.Text = "Certificati CEE";
            rules_valCEE.TileImage = (System.Drawing.Image)resources.GetObject("rules_valCEE.TileImage");
            rules_valCEE.TileImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            rules_valCEE.TileTextFontSize = MetroFramework.MetroTileTextSize.Small;
            rules_valCEE.TileTextFontWeight = MetroFramework.MetroTileTextWeight.Bold;
            rules_valCEE.UseCustomBackColor = true;
            rules_valCEE.UseCustomForeColor = true;
            rules_valCEE.UseSelectable = true;
            rules_valCEE.UseStyleColors = true;
            rules_valCEE.UseTileImage = true;
            // 
            // OtherFloatingPanel
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            BackColor = System.Drawing.Color.White;
            ClientSize = new System.Drawing.Size(668, 551);
            ControlBox = false;
            Controls.Add(mainPanel);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximumSize = new System.Drawing.Size(700, 600);
            Name = "OtherFloatingPanel";
            Opacity = 0.98D;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            mainPanel.ResumeLayout(false);
            mainPanel.PerformLayout();
            firstRow_Panel.ResumeLayout(false);
            secondRow_Panel.ResumeLayout(false);
            thirdRow_Panel.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
