/*
 * A small label-based picker for a plus-or-minus percentage from the fixed list 10 to 90. Clicking
 * the label opens or closes a ToolStripDropDown whose items are built from values in the same
 * order, so one index serves both lists. Picking an item sets the label text and index,
 * SelectedItem maps that index back to its number, and OnPaint draws a small triangle in the fore
 * colour.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Magellano.Tools
{
    public class PlusMinComboBox : UserControl
    {
        /// <summary>
        /// Each member's number equals the position of its percentage in values, e.g. percentage_40
        /// = 5 and values[5] = 40.
        /// </summary>
        public enum percentages
        {
            percentage_10       =   0,
            percentage_15       =   1,
            percentage_20       =   2,
            percentage_25       =   3,
            percentage_30       =   4,
            percentage_40       =   5,
            percentage_50       =   6,
            percentage_60       =   7,
            percentage_70       =   8,
            percentage_80       =   9,
            percentage_90       =   10,
        }

        /// <summary>
        /// Tracks whether the list is shown so a second click on the label closes it; the Closing
        /// handler clears it when the list closes any other way.
        /// </summary>
        private bool isOpened;
        private int index;
        private System.ComponentModel.IContainer components = null;
        private Label percentage;

        public int SelectedItem
        {
            get
            {
                return values[index];
            }
            // Picks the first value that is at least the given number, e.g. 33 selects index 5
            // (40); a number above 90 matches nothing and keeps the old index.
            set
            {
                for(int i=0; i<values.Length; i++)
                {
                    if (value<=values[i])
                    {
                        index = i;
                        break;
                    }
                }                    
                percentage.Text = ddown.Items[index].Text;
            }
        }

        public int SelectedIndex
        {
            get
            {
                return index;
            }
            set
            {
                // Out-of-range indexes are ignored, leaving the selection and label unchanged.
                if (value < 0 || value >= values.Length) return;
                index = value;
                percentage.Text = ddown.Items[index].Text;
            }
        }

        private ToolStripDropDown ddown = new ToolStripDropDown();
        private int[] values = { 10, 15, 20, 25, 30, 40, 50, 60, 70, 80, 90 };

        public PlusMinComboBox()
        {
            InitializeComponent();
            ddown.Width = percentage.Width;
            ddown.ForeColor = ForeColor;
            ddown.Padding = new Padding(3);
            ddown.Items.Clear();
            // Items are added in values order with text such as "±10%", so item i always shows
            // values[i].
            foreach (int value in values) ddown.Items.Add("±" + value.ToString() + "%");
            ddown.ItemClicked += ddown_ItemClicked;
            ddown.Closing += ddown_OnClosing;
        }

        private void PlusMinComboBox_ForeColorChanged(object sender, System.EventArgs e)
        {
            percentage.ForeColor = this.ForeColor;
            ddown.ForeColor = this.ForeColor;
            Invalidate();
        }

        /// <summary>
        /// Draws a filled triangle at x 32 to 37 and y 5 to 8 in the current fore colour, pointing
        /// down.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graph = e.Graphics;
            int xPos = 32;
            int yPos = 5;
            Point[] arrow = new Point[3];
            arrow[0] = new Point(xPos, yPos);
            arrow[1] = new Point(xPos + 5, yPos);
            arrow[2] = new Point(xPos + 3, yPos + 3);
            graph.SmoothingMode = SmoothingMode.AntiAlias;
            graph.FillPolygon(new SolidBrush(ForeColor), arrow);
            base.OnPaint(e);
        }

        private void percentage_Click(object sender, System.EventArgs e)
        {           
            // A second click while open closes the list instead of showing it again.
            if (isOpened)
            {              
                isOpened = false;
                ddown.Close();
                return;
            }            
            isOpened = true;
            ddown.Show(percentage, new Point(0, percentage.Height + 3));
        }

        private void ddown_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            percentage.Text = e.ClickedItem.Text;
            // The index is found by matching the clicked text; since values holds no duplicates,
            // each text matches exactly one position.
            for (int i = 0; i < ddown.Items.Count; i++)
            {
                if (e.ClickedItem.Text == ddown.Items[i].Text)
                {
                    index = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Runs however the list closes, including an item click or a click outside it, so the next
        /// click on the label opens it again.
        /// </summary>
        private void ddown_OnClosing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            isOpened = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.percentage = new Label();
            this.SuspendLayout();
            this.percentage.BackColor = Color.Transparent;
            this.percentage.Location = new Point(0, 0);
            this.percentage.Margin = new Padding(0);
            this.percentage.Name = "percentage";
            this.percentage.Size = new Size(43, 12);
            this.percentage.TabIndex = 0;
            this.percentage.Text = "±10%";
            this.percentage.Click += new System.EventHandler(this.percentage_Click);
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.Transparent;
            this.Controls.Add(this.percentage);
            this.ForeColor = Color.CornflowerBlue;
            this.Name = "PlusMinComboBox";
            this.Size = new Size(43, 12);
            this.ForeColorChanged += new System.EventHandler(this.PlusMinComboBox_ForeColorChanged);
            this.ResumeLayout(false);
        }
    }
}
