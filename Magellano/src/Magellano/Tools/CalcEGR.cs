using System;
using System.Linq;
using System.Windows.Forms;
using SettingsManager;
using zentaVio;
using static Aldenex.ChillerSelector.Calculator;

namespace Magellano.Tools
{
    /// <summary>
    /// EGR prices of a chiller: for the unit code, its list price (Italian) and the compressors of
    /// its circuit, the price of each EGR the unit offers (Calculator.GetAvailableEGRs / GetEGRprice).
    /// </summary>
    public class CalcEGR : BackPanel
    {
        private readonly TextBox unitCode = new TextBox { Dock = DockStyle.Top, CharacterCasing = CharacterCasing.Upper };
        private readonly BasicInputRow unitRate = new BasicInputRow { Dock = DockStyle.Top };
        private readonly BasicInputRow compressors = new BasicInputRow { Dock = DockStyle.Top };
        private readonly ListView prices = new ListView { Dock = DockStyle.Top, View = View.Details, HeaderStyle = ColumnHeaderStyle.None, Height = 200 };

        public CalcEGR()
        {
            unitRate.Setup(valnoLio.LocMain.Price, 0d, 0d, null, "€");
            compressors.Setup(valnoLio.Selection.calc_UnitCompressor, 1, 1, 9, string.Empty);
            prices.Columns.Add(string.Empty, 300);
            prices.Columns.Add(string.Empty, 120, HorizontalAlignment.Right);
            // docked at the top in reverse order
            control_container.Controls.AddRange(new Control[] { prices, compressors, unitRate, unitCode, new Label { Text = valnoLio.LocMain.UnitCode, Dock = DockStyle.Top } });
            ShowButtons = BottomButtons.Calculate;
            ClickedButton += (s, e) => { if (e.FiredButton == BottomButtons.Calculate) Calculate(); };
        }

        private void Calculate()
        {
            // Cleared first so that rejected input leaves an empty list instead of the previous
            // prices.
            prices.Items.Clear();
            string code = unitCode.Text.Trim();
            // An unknown code (no full name) or an invalid input row stops the calculation
            // silently.
            if (unitRate.HasError || compressors.HasError || string.IsNullOrEmpty(Generic.GetUnitFullName(code)))
                return;
            // Prices are always taken for the Italy index, whatever the user's market.
            foreach (var egr in GetAvailableEGRs(code, Generic.IndexNumbers.Italy))
                prices.Items.Add(new ListViewItem(new[] {
                    Common.ResX(Generic.ResourceManagers.Bookmarks, egr).Replace("#", string.Empty),
                    GetEGRprice(code, unitRate.InputValue ?? 0, (int)(compressors.InputValue ?? 0), egr).ToString("N2") }));
            // A single placeholder row marks a unit with no EGR.
            if (prices.Items.Count == 0)
                prices.Items.Add(valnoLio.LocMain.button_No);
        }
    }
}
