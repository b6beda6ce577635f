/*
 * Groups the input and choice rows for a water side, with captions read from valnoLio.Selection.
 * The calculation method choice decides which of two rows is shown: index 0 shows
 * WaterOutTemperature and hides WaterFlow, index 1 does the reverse. ReCheck and HasError look
 * only at visible BasicInputRow children, so the hidden row is neither rechecked nor counted as an
 * error.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.glycolData;
using Magellano.Tools;

namespace Magellano.Tools
{
    public partial class BasicRPwaterbox : UserControl
    {
        public BasicRPwaterbox()
        {
            InitializeComponent();
            title.Height = 43;
            title.Text = valnoLio.Selection.GroupDeliveryPlenum;
            DeltaT.Caption = valnoLio.Selection.PlenumDeltaTtemp;
            WaterInTemperature.Caption = valnoLio.Selection.tempWaterIn;
            CalculationMethod.Caption = valnoLio.Selection.Use4Calc;
            WaterFlow.Caption = valnoLio.Selection.WaterFlow_noGLycol;
            WaterOutTemperature.Caption = valnoLio.Selection.tempWaterOut;
            GlycolType.Caption = valnoLio.Selection.Glycol;
           
            CalculationMethod.Setup(new string[] { valnoLio.Selection.DeltaT, valnoLio.Selection.WaterFlow }, 0);
            CalculationMethod.ItemChanged += CalculationMethod_ItemChanged;
            // Matches the first method selected by Setup above, because the ItemChanged handler is
            // attached only after that Setup call.
            WaterFlow.Visible = false;
            GlycolType.Setup(new string[] { valnoLio.Selection.Glycol_Ethylene, valnoLio.Selection.Glycol_Propylene }, 0);
            Glycol.ShowCaption = false;
        }

        public void ReCheck()
        {
            foreach (Control c in Controls)
                if (c is BasicInputRow && c.Visible) ((BasicInputRow)c).ReCheck();
        }
        /// <summary>
        /// Any single visible row with an error makes the whole box report an error.
        /// </summary>
        public bool HasError()
        {
            return Controls.OfType<BasicInputRow>().Count(o => o.HasError && o.Visible) > 0;
        }
        /// <summary>
        /// Index 0 reads as Ethylene and any other index, including -1, as Propylene; writing any
        /// value but Ethylene selects index 1.
        /// </summary>
        public Aldenex.ChillerSelector.glycolData.GlycolType TypeOfGlycol { 
            get
            {
                return GlycolType.SelectedIndex == 0 ? Aldenex.ChillerSelector.glycolData.GlycolType.Ethylene : Aldenex.ChillerSelector.glycolData.GlycolType.Propylene;
            }
            set
            {
                GlycolType.SelectedIndex = value == Aldenex.ChillerSelector.glycolData.GlycolType.Ethylene ? 0 : 1;
            }

        }

        private void CalculationMethod_ItemChanged(object sender, BasicComboRow.SelectedItem e)
        {
            WaterOutTemperature.Visible = e.NewIndex == 0;
            WaterFlow.Visible = e.NewIndex == 1;
        }
    }
}
