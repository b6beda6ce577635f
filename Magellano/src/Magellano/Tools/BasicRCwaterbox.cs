/*
 * A panel of stacked input rows for a water circuit, with captions taken from the Selection
 * strings. A calculation-method combo lets the user enter either the outlet water temperature or
 * the water flow, and only the matching row is shown. A second combo picks the glycol type, which
 * TypeOfGlycol exposes.
 */
using System;
using System.Windows.Forms;
using static Aldenex.ChillerSelector.glycolData;
using valnoLio;

namespace Magellano.Tools
{
    using Selection = valnoLio.Selection;
    public partial class BasicRCwaterbox : UserControl
    {
        public BasicRCwaterbox()
        {
            InitializeComponent();

            // Overrides the designer height of 25.
            title.Height = 43;
            title.Text = Selection.GroupDeliveryPlenum;
            DeltaT.Caption = Selection.PlenumDeltaTtemp;
            WaterInTemperature.Caption = Selection.tempWaterIn;
            CalculationMethod.Caption = Selection.Use4Calc;
            WaterFlow.Caption = Selection.WaterFlow_noGLycol;
            WaterOutTemperature.Caption = Selection.tempWaterOut;
            GlycolType.Caption = Selection.Glycol;
            // Index 0 is delta T and index 1 is water flow; CalculationMethod_ItemChanged depends
            // on this order.
            CalculationMethod.Setup(new string[] { Selection.DeltaT, Selection.WaterFlow}, 0);
            CalculationMethod.ItemChanged += new EventHandler<BasicComboRow.SelectedItem>(CalculationMethod_ItemChanged);
            // The handler is subscribed after Setup, so the starting visibility for index 0 is set
            // here by hand.
            WaterFlow.Visible = false;

            GlycolType.Setup(new string[] { Selection.Glycol_Ethylene, Selection.Glycol_Propylene}, 0);
            Glycol.ShowCaption = false;
        }

        public void ReCheck()
        {
            foreach (Control c in Controls)
            {
                // Only visible input rows are rechecked, so the hidden row (outlet temperature or
                // flow) is skipped; combo rows are not touched.
                if (c is BasicInputRow && c.Visible) ((BasicInputRow)c).ReCheck();
            }
        }

        public Aldenex.ChillerSelector.glycolData.GlycolType TypeOfGlycol
        {
            // Any index other than 0, including -1 for no selection, reads as Propylene.
            get { return GlycolType.SelectedIndex == 0 ? Aldenex.ChillerSelector.glycolData.GlycolType.Ethylene : Aldenex.ChillerSelector.glycolData.GlycolType.Propylene; }
            set { GlycolType.SelectedIndex = (value == Aldenex.ChillerSelector.glycolData.GlycolType.Ethylene) ? 0 : 1; }
        }

        private void CalculationMethod_ItemChanged(object sender, BasicComboRow.SelectedItem e)
        {
            // Index 0 or 1 shows exactly one of the two rows; any other index hides both.
            WaterOutTemperature.Visible = (e.NewIndex == 0);
            WaterFlow.Visible = (e.NewIndex == 1);
        }
    }
}
