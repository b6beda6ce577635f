using System;
using System.Linq;
using System.Windows.Forms;

namespace Magellano.Tools
{
    /// <summary>
    /// Questo controllo usa come controlli figli quelli di classe <see cref="BasicInputRow"/>
    /// </summary>
    /// <remarks>Usato nella scheda dati arie di:
    /// <para>- <see cref="Magellano.Forms.w_heating"/></para>
    /// <para>- <see cref="Magellano.Forms.w_cooldehum"/></para>
    /// <para>- <see cref="Magellano.Forms.w_heatrec"/></para>
    /// <para>- <see cref="Magellano.Forms.w_vent"/></para></remarks>
    public partial class BasicRPairbox : UserControl
    {
        public enum Presets { Fresh, Exhaust }

        /// <summary>
        /// Captions are assigned after InitializeComponent, which creates the rows and gives each
        /// the placeholder caption "caption"; assigning earlier would fail or be overwritten.
        /// </summary>
        public BasicRPairbox()
        {
            InitializeComponent();
            AirTemperature.Caption = valnoLio.Selection.tempAirbsExt;
            RelativeHumidity.Caption = valnoLio.Selection.relHumidity;
            AirFlow.Caption = valnoLio.Selection.AirFlow;
            EffectivePressure.Caption = valnoLio.Selection.EffectivePressure_air;
        }

        /// <summary>Imposta lo stato con parametri predefiniti</summary>
        public Presets Preset
        {
            // The property has only a setter, so the preset cannot be read back. Both presets show
            // all four rows and differ only in the title text.
            set
            {
                // The title height is set before the switch, so a value outside Fresh and Exhaust
                // changes only the height and leaves the text and the rows as they were.
                this.title.Height = 43;
                switch (value)
                {
                    case Presets.Fresh:
                        title.Text = valnoLio.Selection.GroupFreshAirSide;
                        AirTemperature.Visible = true;
                        RelativeHumidity.Visible = true;
                        AirFlow.Visible = true;
                        EffectivePressure.Visible = true;
                        break;
                    case Presets.Exhaust:
                        title.Text = valnoLio.Selection.GroupExhaustSide;
                        AirTemperature.Visible = true;
                        RelativeHumidity.Visible = true;
                        AirFlow.Visible = true;
                        EffectivePressure.Visible = true;
                        break;
                }
            }
        }

        /// <summary>Controllo della presenza di errori nelle caselle di inserimento dati visibili</summary>
        /// <returns></returns>
        /// <remarks>Non effettua nessun controllo di validità utente, per questo caso utilizzare la funzione NextClick (vedere nei form)</remarks>
        public bool HasError() =>
            Controls.OfType<BasicInputRow>().Count(o => o.HasError && o.Visible) > 0;        

        /// <summary>Ricontrolla i dati delle righe di inserimento visibili</summary>
        public void ReCheck()
        {
            // Only direct child rows are rechecked, and hidden rows are skipped, the same rows
            // that HasError counts.
            foreach (Control c in Controls)
                if (c is BasicInputRow && c.Visible)
                    ((BasicInputRow)c).ReCheck();
        }
    }
}
