/*
 * Shows a small dialog offering two tools for a chosen chiller: a conditions check, and a
 * hydronic-kit search by pump. The caller assigns UnitData, which stores the unit and its code and
 * colours or greys the two tiles. OnLoad then finds the owner's tab control. A tile click disables
 * both tiles, adds the form's own tab page to that control, selects it, shows the matching air- or
 * water-cooled tool inside it titled with the unit's full name, and closes the dialog. The dialog
 * needs an owner, since OnLoad reads Owner.Controls.
 */
#region

using System;
using System.ComponentModel;
using System.Windows.Forms;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using valnoLio;
using MetroFramework.Controls;
using TradeWright.UI.Forms;

#endregion

namespace Magellano.Tools
{
    public class Calc_OpenWith : Form
    {
        private IContainer components;
        private MetroTile check;
        private MetroTile hydro;
        private ToolTip toolTip1;
        private string _unitCode;
        private object _unitData;

        /// <summary>
        /// Localized texts replace the designer defaults set by InitializeComponent, and each
        /// tooltip repeats its tile's label. The page is tagged "selection" and scrolls with a
        /// 20-pixel margin and padding, so the tool it hosts can overflow it.
        /// </summary>
        public Calc_OpenWith()
        {
            InitializeComponent();
            Text = LocMain.button_OpenWith;

            check.Text = LocMain.SelLabel_Check;
            check.Click += checkButton_Click;
            toolTip1.SetToolTip(check, LocMain.SelLabel_Check);

            hydro.Text = LocMain.SelLabel_CalcByPump;
            hydro.Click += hydroButton_Click;
            toolTip1.SetToolTip(hydro, LocMain.SelLabel_CalcByPump);

            page.Text = LocMain.SelLabel;
            page.Tag = "selection";
            page.BackColor = System.Drawing.Color.White;
            page.AutoScroll = true;
            page.AutoScrollMargin = new System.Drawing.Size(20, 20);
            page.Padding = new Padding(20);
        }

        /// <summary>
        /// Write-only. Each assignment restyles the tiles at once and also sets the unit that the
        /// click handlers later open.
        /// </summary>
        public object UnitData
        {
            set
            {
                _unitData = value;
                // Air-cooled units get orange tiles and "air|..." tags, water-cooled a purple
                // check tile and "water|..."; any other value disables both tiles and clears the stored unit.
                if (value is sAWchiller)
                {
                    check.Tag = "air|check";
                    check.Style = MetroFramework.MetroColorStyle.Orange;
                    hydro.Tag = "air|bypump";
                    hydro.Style = MetroFramework.MetroColorStyle.Orange;
                    _unitCode = ((sAWchiller)value).UnitCode;
                    // An air-cooled unit keeps the pump tile enabled only when Generic.HasPumps
                    // accepts its code; otherwise the tile is disabled and turned silver.
                    if (!Generic.HasPumps(_unitCode))
                    {
                        hydro.Enabled = false;
                        hydro.Style = MetroFramework.MetroColorStyle.Silver;
                    }
                }
                else if (value is sWWchiller)
                {
                    check.Tag = "water|check";
                    check.Style = MetroFramework.MetroColorStyle.Purple;
                    hydro.Tag = "water|bypump";
                    _unitCode = ((sWWchiller)value).UnitCode;
                    // No pump tool takes a water-cooled unit (the selection panel hides its pump
                    // tile), so the tile is greyed even when the code has a pump kit.
                    hydro.Enabled = false;
                    hydro.Style = MetroFramework.MetroColorStyle.Silver;
                }
                else
                {
                    _unitCode = null;
                    _unitData = null;
                    check.Enabled = false;
                    check.Style = MetroFramework.MetroColorStyle.Silver;
                    hydro.Enabled = false;
                    hydro.Style = MetroFramework.MetroColorStyle.Silver;
                }
            }
        }

        /// <summary>
        /// Built with the dialog but only placed in the owner's tab control when a tile is clicked,
        /// where it then hosts the chosen tool.
        /// </summary>
        private System.Windows.Forms.TabPage page = new System.Windows.Forms.TabPage();
        private TabControlExtra tabControl;

        /// <summary>
        /// Only direct children of the owner are searched, and the first TabControlExtra found
        /// wins. The click handlers depend on this field having been set here.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            foreach (Control c in Owner.Controls)
            {
                if (c is TabControlExtra)
                {
                    tabControl = (TabControlExtra)c;
                    break;
                }
            }

            base.OnLoad(e);
        }

        /// <summary>
        /// Both tiles are disabled first, so the dialog accepts a single action before it closes.
        /// </summary>
        private void checkButton_Click(object sender, EventArgs e)
        {
            check.Enabled = false;
            hydro.Enabled = false;

            if (_unitData is sAWchiller)
            {
                tabControl.TabPages.Add(page);
                tabControl.SelectedTab = page;
                new Check_AW((sAWchiller)_unitData) { Title = Generic.GetUnitFullName(_unitCode) }.Show(page);
            }
            if (_unitData is sWWchiller)
            {
                tabControl.TabPages.Add(page);
                tabControl.SelectedTab = page;
                new Check_WW((sWWchiller)_unitData) { Title = Generic.GetUnitFullName(_unitCode) }.Show(page);
            }
            Close();
        }

        /// <summary>
        /// For a unit that is not air-cooled, no tool opens and the dialog simply closes.
        /// </summary>
        private void hydroButton_Click(object sender, EventArgs e)
        {
            check.Enabled = false;
            hydro.Enabled = false;

            // Only air-cooled units have a pump tool; the tile is greyed for water-cooled ones.
            if (_unitData is sAWchiller)
            {
                tabControl.TabPages.Add(page);
                tabControl.SelectedTab = page;
                new CalcByPump_AW((sAWchiller)_unitData) { Title = Generic.GetUnitFullName(_unitCode) }.Show(page);
            }

            Close();
        }

        /// <summary>
        /// Here components holds only the tooltip, so disposing it releases the tooltip with the
        /// form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out two 150-pixel tiles side by side at x 23 and 201 in a fixed 374×194 client area
        /// centred on the parent. The tile images come from the form's resources, and the
        /// constructor overwrites the texts set here.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Calc_OpenWith));
            check = new MetroTile();
            hydro = new MetroTile();
            toolTip1 = new ToolTip(components);
            SuspendLayout();
            // 
            // check
            // 
            check.ActiveControl = null;
            check.Location = new System.Drawing.Point(23, 23);
            check.Margin = new Padding(14);
            check.Name = "check";
            check.Size = new System.Drawing.Size(150, 150);
            check.Style = MetroFramework.MetroColorStyle.Orange;
            check.TabIndex = 5;
            check.Text = "verifica condizioni";
            check.TileImage = (System.Drawing.Image)resources.GetObject("check.TileImage");
            check.TileImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            check.TileTextFontSize = MetroFramework.MetroTileTextSize.Small;
            check.TileTextFontWeight = MetroFramework.MetroTileTextWeight.Regular;
            check.UseSelectable = true;
            check.UseStyleColors = true;
            check.UseTileImage = true;
            // 
            // hydro
            // 
            hydro.ActiveControl = null;
            hydro.Location = new System.Drawing.Point(201, 23);
            hydro.Margin = new Padding(14);
            hydro.Name = "hydro";
            hydro.Size = new System.Drawing.Size(150, 150);
            hydro.Style = MetroFramework.MetroColorStyle.Orange;
            hydro.TabIndex = 9;
            hydro.Text = "cerca il kit idronico";
            hydro.TileImage = (System.Drawing.Image)resources.GetObject("hydro.TileImage");
            hydro.TileImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            hydro.TileTextFontSize = MetroFramework.MetroTileTextSize.Small;
            hydro.TileTextFontWeight = MetroFramework.MetroTileTextWeight.Regular;
            hydro.UseSelectable = true;
            hydro.UseStyleColors = true;
            hydro.UseTileImage = true;
            // 
            // Calc_OpenWith
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = System.Drawing.Color.White;
            ClientSize = new System.Drawing.Size(374, 194);
            Controls.Add(hydro);
            Controls.Add(check);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Calc_OpenWith";
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Hide;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Calc_OpenWith";
            ResumeLayout(false);
        }
    }
}
