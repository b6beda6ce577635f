/*
 * Groups four input rows for one air side under a title, giving each row a caption from the
 * Selection resources when the control is built. Setting Preset only chooses the title text and
 * shows the rows. ReCheck is forwarded to each visible BasicInputRow among the direct child
 * controls.
 */
using System;
using System.Windows.Forms;
using valnoLio;

namespace Magellano.Tools
{
    using Selection = valnoLio.Selection;
    public partial class BasicRCairbox : UserControl
    {
        #region Properties
        /// <summary>
        /// Write-only. Both presets show the same four rows and differ only in the title text. Any
        /// other value still sets the title height but leaves text and visibility unchanged.
        /// </summary>
        public Presets Preset
        {
            set
            {
                title.Height = 43;

                if (value == Presets.Fresh)
                {
                    title.Text = Selection.GroupFreshAirSide;
                    AirTemperature.Visible = true;
                    RelativeHumidity.Visible = true;
                    AirFlow.Visible = true;
                    EffectivePressure.Visible = true;
                }
                // This is a separate if rather than an else; the two values are distinct, so at
                // most one branch runs.
                if (value == Presets.Exhaust)
                {
                    title.Text = Selection.GroupExhaustSide;
                    AirTemperature.Visible = true;
                    RelativeHumidity.Visible = true;
                    AirFlow.Visible = true;
                    EffectivePressure.Visible = true;
                }
            }
        }
        #endregion

        #region Enum
        public enum Presets
        {
            Fresh,
            Exhaust
        }
        #endregion

        #region Costructors
        public BasicRCairbox()
        {
            // The captions are assigned after this call because the rows are created here.
            InitializeComponent();

            AirTemperature.Caption = Selection.tempAirbsExt;
            RelativeHumidity.Caption = Selection.relHumidity;
            AirFlow.Caption = Selection.AirFlow;
            EffectivePressure.Caption = Selection.EffectivePressure_air;
        }
        #endregion

        #region Public methods
        public void ReCheck()
        {
            // Only direct children are scanned, so a row inside a nested container is not
            // rechecked.
            foreach (Control c in Controls)
                if (c is BasicInputRow && c.Visible == true)
                    ((BasicInputRow)c).ReCheck();
        }
        #endregion
    }
}
