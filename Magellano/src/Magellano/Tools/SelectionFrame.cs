/*
 * Shows three groups of tiles (fan, air and water), each with a header tile followed by action
 * tiles, and fills in their localized captions and tooltips. Each action tile gets a Tag of the
 * form "group|action" and a Click handler, button_Click, which re-raises the click through the
 * public ButtonClick event. Header tiles only get text and a tooltip, so clicking them raises
 * nothing.
 */
using System;
using System.Windows.Forms;

namespace Magellano.Tools
{
    public partial class SelectionFrame : UserControl
    {
        /// <summary>
        /// Raised for each action tile click. The sender is the clicked MetroTile, so a handler can
        /// read its Tag, for example "air|bypump", to tell which tool was chosen.
        /// </summary>
        public event EventHandler ButtonClick;

        public SelectionFrame()
        {
            // Must run first, because it creates the tiles and toolTip1 that every line below
            // sets.
            InitializeComponent();

            #region Linguaggio
            fan_header.Text = Common.ResX(valnoLio.LocMain.Selection_AirHandling);
            // The tooltip uses the raw localized string with each literal backslash-n pair
            // replaced by a space, while the caption goes through Common.ResX.
            toolTip1.SetToolTip(this.fan_header, valnoLio.LocMain.Selection_AirHandling.Replace("\\n", " "));

            fan_check.Text = valnoLio.LocMain.SelLabel_Check;
            // The part before the pipe names the group and the part after names the action; the
            // same action, such as "check", repeats across groups, so both parts are needed.
            fan_check.Tag = "fan|check";
            fan_check.Click += button_Click;
            toolTip1.SetToolTip(this.fan_check, valnoLio.LocMain.SelLabel_Check);

            fan_calc.Text = valnoLio.LocMain.SelLabel_Calc;
            fan_calc.Tag = "fan|calc";
            fan_calc.Click += button_Click;
            toolTip1.SetToolTip(this.fan_calc, valnoLio.LocMain.SelLabel_Calc);

            air_header.Text = Common.ResX(valnoLio.LocMain.Selection_AirCooled);
            toolTip1.SetToolTip(this.air_header, valnoLio.LocMain.Selection_AirCooled.Replace("\\n", " "));

            air_check.Text = valnoLio.LocMain.SelLabel_Check;
            air_check.Tag = "air|check";
            air_check.Click += button_Click;
            toolTip1.SetToolTip(this.air_check, valnoLio.LocMain.SelLabel_Check);

            air_cycler.Text = valnoLio.LocMain.CapacityCycler;
            air_cycler.Tag = "air|cycler";
            air_cycler.Click += button_Click;
            toolTip1.SetToolTip(this.air_cycler, valnoLio.LocMain.CapacityCycler);

            air_calc.Text = valnoLio.LocMain.SelLabel_Calc;
            air_calc.Tag = "air|calc";
            air_calc.Click += button_Click;
            toolTip1.SetToolTip(this.air_calc, valnoLio.LocMain.SelLabel_Calc);

            air_size.Text = valnoLio.LocMain.SelLabel_CalcByUnit;
            air_size.Tag = "air|byunit";
            air_size.Click += button_Click;
            toolTip1.SetToolTip(this.air_size, valnoLio.LocMain.SelLabel_CalcByUnit);

            // Only the air group has this "bypump" tile.
            air_hydro.Text = valnoLio.LocMain.SelLabel_CalcByPump;
            air_hydro.Tag = "air|bypump";
            air_hydro.Click += button_Click;
            toolTip1.SetToolTip(this.air_hydro, valnoLio.LocMain.SelLabel_CalcByPump);

            water_header.Text = Common.ResX(valnoLio.LocMain.Selection_WaterCooled);
            toolTip1.SetToolTip(this.water_header, valnoLio.LocMain.Selection_WaterCooled.Replace("\\n", " "));

            water_check.Text = valnoLio.LocMain.SelLabel_Check;
            water_check.Tag = "water|check";
            water_check.Click += button_Click;
            toolTip1.SetToolTip(this.water_check, valnoLio.LocMain.SelLabel_Check);

            water_cycler.Text = valnoLio.LocMain.CapacityCycler;
            water_cycler.Tag = "water|cycler";
            water_cycler.Click += button_Click;
            toolTip1.SetToolTip(this.water_cycler, valnoLio.LocMain.CapacityCycler);

            water_calc.Text = valnoLio.LocMain.SelLabel_Calc;
            water_calc.Tag = "water|calc";
            water_calc.Click += button_Click;
            toolTip1.SetToolTip(this.water_calc, valnoLio.LocMain.SelLabel_Calc);

            water_size.Text = valnoLio.LocMain.SelLabel_CalcByUnit;
            water_size.Tag = "water|byunit";
            water_size.Click += button_Click;
            toolTip1.SetToolTip(this.water_size, valnoLio.LocMain.SelLabel_CalcByUnit);
            #endregion
        }

        private void button_Click(object sender, EventArgs e)
        {
            // The null check keeps a click with no subscribers from throwing; sender and e are
            // passed on unchanged.
            if (ButtonClick != null)
                ButtonClick(sender, e);
        }
    }
}
