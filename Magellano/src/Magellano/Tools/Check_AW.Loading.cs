/*
 * Builds the Check_AW panel when it loads. It stacks five mode sections in the container and
 * prepares the price grid, then applies the saved form options JSON if there is one. Those options
 * restore the bottom buttons, the measure system and the stored prices, and the user is warned
 * when stored prices differ from current ones. The change handlers are attached only after Setup
 * and price restoring, so values set during loading do not trigger them, and isLoaded is set last.
 * A resize handler keeps the rendered results fitted to the container width.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Magellano.Tools
{
    public partial class Check_AW : BackPanel
    {
        protected override void OnLoad(EventArgs e)
        {
            Common.ApplyResourceToControl(zentaVio.Generic.ResourceManagers.TOOLS, control_container);

            Description_Caption.Text = valnoLio.LocMain.Cloud_Description_Watermark;

            // Each section docks to the top with its width capped at MAX_PANEL_WIDTH; a height of
            // 0 in MaximumSize leaves the height unlimited, and the OutCapacity part is hidden.
            Cooling.Dock = DockStyle.Top;
            Cooling.MaximumSize = new Size(MAX_PANEL_WIDTH, 0);
            Cooling.OutCapacity.Visible = false;
            control_container.Controls.Add(Cooling);

            EvaporatorLess.Dock = DockStyle.Top;
            EvaporatorLess.MaximumSize = new Size(MAX_PANEL_WIDTH, 0);
            EvaporatorLess.OutCapacity.Visible = false;
            control_container.Controls.Add(EvaporatorLess);

            FreeCooling.Dock = DockStyle.Top;
            FreeCooling.MaximumSize = new Size(MAX_PANEL_WIDTH, 0);
            FreeCooling.OutCapacity.Visible = false;
            control_container.Controls.Add(FreeCooling);

            Heating.Dock = DockStyle.Top;
            Heating.MaximumSize = new Size(MAX_PANEL_WIDTH, 0);
            Heating.OutCapacity.Visible = false;
            Heating.AddFlowAsCooling();
            control_container.Controls.Add(Heating);

            Recovery.Dock = DockStyle.Top;
            Recovery.MaximumSize = new Size(MAX_PANEL_WIDTH, 0);
            Recovery.OutCapacity.Visible = false;
            control_container.Controls.Add(Recovery);

            // Top-docked controls are laid out from the back of the z-order, so bringing them
            // forward in this sequence stacks them Cooling, EvaporatorLess, FreeCooling, Heating,
            // Recovery from top to bottom; without it the last-added section would sit on top.
            Cooling.BringToFront();
            EvaporatorLess.BringToFront();
            FreeCooling.BringToFront();
            Heating.BringToFront();
            Recovery.BringToFront();

            // Prices show only when the user has ShowIndexes and IsOOP returns false for
            // unit_code.
            UnitPriceGrid.ShowPrices = zentaVio.MySession.Current.User.ShowIndexes && !zentaVio.Generic.IsOOP(unit_code);
            UnitPriceGrid.Setup(Settings.Prices.Multiplier, Settings.Prices.PercentOff_AW, Settings.Prices.Currency);
            UnitPriceGrid.ItemChanged += new EventHandler<string>(this.UnitPriceGrid_ItemChanged);

            base.OnLoad(e);

            // Without saved options, the measure system comes from the settings instead. The casts
            // throw if button_techdoc, button_compact, measure_system or req_pressure are missing.
            if (jsonFormOptions != null)
            {
                JObject o = JObject.Parse(jsonFormOptions);
                BottomButtonState(BottomButtons.TechnicalDoc, (bool)(o["button_techdoc"]));
                // Only the presence of button_superuser counts, not its value, and the button is
                // only ever turned on here.
                if (o.ContainsKey("button_superuser") && Common.showSuperUser)
                {
                    BottomButtonState(BottomButtons.SuperUser, true);
                }
                BottomButtonState(BottomButtons.CompactOutput, (bool)(o["button_compact"]));
                // The measure system is stored as an integer and cast straight to the enum.
                mSystem = (zentaVio.Generic.MeasureSystems)(int)(o["measure_system"]);
                RequiredPressure.Visible = (bool)(o["req_pressure"]);
            }
            else
            {
                // SI is the fallback; the American and Russian settings override it, and any other
                // setting keeps SI.
                mSystem = zentaVio.Generic.MeasureSystems.SI;

                if (Settings.MeasureSystem.SystemIndex == zentaVio.Generic.MeasureSystem.Systems.American)
                {
                    mSystem = zentaVio.Generic.MeasureSystems.US;
                }
                if (Settings.MeasureSystem.SystemIndex == zentaVio.Generic.MeasureSystem.Systems.Russian)
                {
                    mSystem = zentaVio.Generic.MeasureSystems.RUS;
                }
            }
            Setup();
            // For type G units the height above sea level is forced to 0 and hidden, after Setup
            // so Setup cannot bring it back.
            if (uCalc.UnitInfo.Type == Aldenex.ChillerSelector.Calculator.UnitInfos.Types.G)
            {
                Cooling.HeightASL.InputValue = 0;
                Cooling.HeightASL.Visible = false;
            }
            // The same JSON is parsed again because stored prices must be applied after Setup has
            // filled the grid and UnitAccessories.
            if (jsonFormOptions != null)
            {
                JObject o = JObject.Parse(jsonFormOptions);
                if (o.ContainsKey("prices") && zentaVio.MySession.Current.User.ShowIndexes)
                {
                    UnitPriceGrid.IsPartial = (bool)(o["prices"]["is_partial"]);
                    UnitPriceGrid.UpdateInfo((double)(o["prices"]["multiplier"]), ((string)(o["prices"]["currency"])));
                    // Collects the display labels of rows whose stored values no longer match the
                    // current ones.
                    List<string> changed = new List<string>();

                    var Items = UnitPriceGrid.GetItems();
                    // Each row holds a key (row 0, "unit" or an accessory name), a label (row 1),
                    // a stored rate (row 2) and two integers (rows 3 and 4). For example, a row
                    // "unit", "X", 100 is flagged when the grid's first item has a label other
                    // than "X" or a value other than 100.
                    foreach (JArray row in o["prices"]["rows"])
                    {
                        if (row[0].ToString() == "unit")
                        {
                            if (Items[0].Item2 != ((string)row[1]) || Items[0].Item3 != (double)(row[2]))
                            {
                                changed.Add(((string)row[1]));
                            }
                        }
                        else
                        {
                            // An accessory counts as changed if it is missing, no longer selected,
                            // or its rate is not exactly equal to the stored one.
                            var item = UnitAccessories.Find(o1 => o1.Name == ((string)row[0]) && o1.Selected);
                            if (item == null)
                            {
                                changed.Add(((string)row[1]));
                            }
                            else if (item.Rate != ((double)row[2]))
                            {
                                changed.Add(((string)row[1]));
                            }

                        }
                        // Every row is applied to the grid whether or not it changed; the integers
                        // are passed as row 4, then row 3.
                        UnitPriceGrid.UpdateRow(((string)row[0]),((int)row[4]),((int)row[3]));
                    }
                    if (changed.Count > 0)
                    {
                        #region prices_changed
                        // The cursor is reset to the default before the modal message appears.
                        this.Cursor = Cursors.Default;
                        // The message is the PricesChanged text followed by the changed labels,
                        // one per line, owned by the enclosing MainForm.
                        MessageBox.Show(Common.FindControl<MainForm>(this), Common.ResX(valnoLio.LocMain.PricesChanged + String.Join("\n", changed.ToArray())), valnoLio.LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        #endregion
                    }
                }
            }

            // Handlers are attached only now, so the values set above during loading raise no
            // change events.
            Glycol.ItemChanged += new EventHandler<BasicComboRow.SelectedItem>(this.Glycols_ItemChanged);
            Cooling.LowAirTemperature.ValueChanged += new EventHandler<BasicInputRow.ValidatingErrors>(this.BIR_ValueChanged);
            Cooling.AirTemperature.ValueChanged += new EventHandler<BasicInputRow.ValidatingErrors>(this.BIR_ValueChanged);
            Cooling.WaterInTemperature.ValueChanged += new EventHandler<BasicInputRow.ValidatingErrors>(this.BIR_ValueChanged);
            Cooling.WaterOutTemperature.ValueChanged += new EventHandler<BasicInputRow.ValidatingErrors>(this.BIR_ValueChanged);
            Cooling.Glycol.ValueChanged += new EventHandler<BasicInputRow.ValidatingErrors>(this.BIR_ValueChanged);
            Cooling.PartloadToggle.ToggleChanged += new EventHandler<BasicToggleRow.ToggledItem>(partloadToggle_CheckedChange);
            Cooling.PartloadBox.RowChanged += new EventHandler<BasicAWPartloadBox.ValidatingRows>(this.partload_RowChanged);

            FreeCooling.AirTemperature.ValueChanged += new EventHandler<BasicInputRow.ValidatingErrors>(this.BIR_ValueChanged);

            Heating.AirTemperature.ValueChanged += new EventHandler<BasicInputRow.ValidatingErrors>(this.BIR_ValueChanged);
            Heating.WaterInTemperature.ValueChanged += new EventHandler<BasicInputRow.ValidatingErrors>(this.BIR_ValueChanged);
            Heating.WaterOutTemperature.ValueChanged += new EventHandler<BasicInputRow.ValidatingErrors>(this.BIR_ValueChanged);
            Heating.Glycol.ValueChanged += new EventHandler<BasicInputRow.ValidatingErrors>(this.BIR_ValueChanged);
            Heating.PartloadToggle.ToggleChanged += new EventHandler<BasicToggleRow.ToggledItem>(partloadToggle_CheckedChange);
            Heating.PartloadBox.RowChanged += new EventHandler<BasicAWPartloadBox.ValidatingRows>(this.partload_RowChanged);

            // Recovery's air temperature is hooked only for polyvalent units, while its water and
            // glycol inputs are always hooked.
            if (isPolyvalent)
            {
                Recovery.AirTemperature.ValueChanged += new EventHandler<BasicInputRow.ValidatingErrors>(this.BIR_ValueChanged);
            }

            Recovery.WaterInTemperature.ValueChanged += new EventHandler<BasicInputRow.ValidatingErrors>(this.BIR_ValueChanged);
            Recovery.WaterOutTemperature.ValueChanged += new EventHandler<BasicInputRow.ValidatingErrors>(this.BIR_ValueChanged);
            Recovery.Glycol.ValueChanged += new EventHandler<BasicInputRow.ValidatingErrors>(this.BIR_ValueChanged);
            Recovery.PartloadToggle.ToggleChanged += new EventHandler<BasicToggleRow.ToggledItem>(partloadToggle_CheckedChange);
            Recovery.PartloadBox.RowChanged += new EventHandler<BasicAWPartloadBox.ValidatingRows>(this.partload_RowChanged);
            operationMode.ItemChanged +=new EventHandler<BasicComboRow.SelectedItem>(this.operationMode_ItemChanged);
            optionalGasChoose.ItemChanged += new EventHandler<BasicComboRow.SelectedItem>(this.optionalXP10_ItemChanged);

            // Set last, so code that checks isLoaded sees the panel as ready only after every
            // handler is attached.
            isLoaded = true;
        }

        /// <summary>
        /// Re-lays out the results to the container width only when they exist, a renderer exists
        /// and the results are visible.
        /// </summary>
        private void Check_SizeChanged(object sender, EventArgs e)
        {
            if (show_results != null && winRender != null)
            {
                if (show_results.Visible)
                {
                    winRender.ResizeControls(control_container.Width);
                }
            }
        }
    }
}
