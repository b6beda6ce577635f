using System;
using System.Drawing;
using System.Windows.Forms;
using valnoLio;
using SoundPressureParameters = Aldenex.RalvaNo.Extensions.SoundPressureParameters;

namespace Magellano.Tools
{
    /// <summary>
    /// Edits the room of the sound pressure calculation (volume, height, distance, reverberation
    /// time, direction factor); OK writes the values back into the parameters given.
    /// </summary>
    public class SoundSettings : Form
    {
        public SoundSettings(SoundPressureParameters parameters)
        {
            Text = LocMain.BackPanel_SoundSettings;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new Size(360, 200);
            int row = 0;
            NumericUpDown Add(string caption, double value, double min, double max, int decimals)
            {
                Controls.Add(new Label { Text = caption, Location = new Point(10, 14 + row * 28), Size = new Size(220, 20) });
                // Increment is one unit of the last shown decimal, e.g. 2 decimals step by 0.01.
                // Rows are 28 px apart, and row++ advances only after the box is placed.
                var box = new NumericUpDown { Location = new Point(240, 12 + row++ * 28), Width = 100, DecimalPlaces = decimals, Minimum = (decimal)min, Maximum = (decimal)max,
                                              Increment = (decimal)Math.Pow(10, -decimals) };
                // NumericUpDown.Value throws outside Minimum..Maximum, so the stored value is
                // clamped first: a height of 150 shows as 100.
                box.Value = Math.Max(box.Minimum, Math.Min(box.Maximum, (decimal)value));
                Controls.Add(box);
                return box;
            }
            var volume = Add(LocMain.SoundParameters_Volume, parameters.RoomVolume, 1, 100000, 1);
            var height = Add(LocMain.SoundParameters_Height, parameters.RoomHeight, 0.5, 100, 2);
            var distance = Add(LocMain.SoundParameters_DistanceFrom, parameters.DistanceFrom, 0.1, 100, 2);
            var reverb = Add(LocMain.SoundParameters_ReverbTime, parameters.ReverberationTime, 0.1, 10, 2);
            // Uses the row left after the four Add calls, so the direction factor takes the fifth
            // row.
            Controls.Add(new Label { Text = LocMain.SoundParameters_DirFactor, Location = new Point(10, 14 + row * 28), Size = new Size(220, 20) });
            var q = new ComboBox { Location = new Point(240, 12 + row * 28), Width = 100, DropDownStyle = ComboBoxStyle.DropDownList };
            q.Items.AddRange(new object[] { 1, 2, 4, 8 });
            // Items are boxed ints, so Contains matches by value; a direction factor other than 1,
            // 2, 4 or 8 falls back to 2.
            q.SelectedItem = q.Items.Contains(parameters.DirectionFactor) ? (object)parameters.DirectionFactor : 2;
            var ok = new Button { Text = "OK", Location = new Point(184, 166), DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", Location = new Point(265, 166), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { q, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            // Runs before the OK DialogResult closes the form; Cancel leaves the parameters as
            // given.
            ok.Click += (s, e) =>
            {
                parameters.RoomVolume = (double)volume.Value;
                parameters.RoomHeight = (double)height.Value;
                parameters.DistanceFrom = (double)distance.Value;
                parameters.ReverberationTime = (double)reverb.Value;
                parameters.DirectionFactor = (int)q.SelectedItem;
            };
        }
    }
}
