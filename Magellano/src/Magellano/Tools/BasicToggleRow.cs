/*
 * A white row control that shows a caption label above a BasicToggle and re-raises the toggle's
 * state changes as ToggleChanged, carrying the current Checked value. PullRight moves the toggle
 * between the left and right edges and hides its text in the right-aligned layout.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Magellano.Tools
{
    public class BasicToggleRow : UserControl
    {
        private bool pullRight;

        /// <summary>
        /// This is a public delegate field, not an event, so outside code can also replace or
        /// invoke it directly.
        /// </summary>
        public EventHandler<ToggledItem> ToggleChanged;
        public class ToggledItem : EventArgs
        {
            public bool Checked { get; set; }
        }

        private IContainer components;
        private Label tCaption;
        private BasicToggle tToggle;

        public BasicToggleRow()
        {
            InitializeComponent();
            pullRight = false;
        }

        #region public properties

        public string Caption
        {
            get
            {
                return tCaption.Text;
            }
            set
            {
                tCaption.Text = value;
            }
        }
        /// <summary>
        /// Only the setter is overridden, so reading Text returns the base value, not the caption.
        /// </summary>
        public override string Text
        {
            set { tCaption.Text = value; }
        }
        public bool Checked
        {
            get
            {
                return tToggle.Checked;
            }
            set
            {
                tToggle.Checked = value;
                // Raises ToggleChanged directly from the setter.
                OnItemChanged();
            }
        }
        public bool PullRight
        {
            get
            {
                return pullRight;
            }
            set
            {
                pullRight = value;
                tToggle.HideText = value;
                if (pullRight)
                {
                    // Offset is taken from the current Width: at the minimum width of 430 the
                    // toggle lands at x = 430 - 10 - 45 = 375, and the right anchor keeps that gap
                    // on resize.
                    tToggle.Location = new Point(this.Width - 10 - 45, 26);
                    tToggle.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                }
                else
                {
                    tToggle.Location = new Point(10, 26);
                    tToggle.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                }
                this.Invalidate();
            }
        }

        #endregion public properties



        private void tToggle_CheckedChanged(object sender, EventArgs e)
        {
            OnItemChanged();
            tCaption.Focus();
        }
        protected virtual void OnItemChanged()
        {
            // Copying the delegate to a local first means a handler cleared between the null check
            // and the call cannot cause a null invocation.
            var handler = ToggleChanged;
            var args = new ToggledItem();
            args.Checked = tToggle.Checked;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tCaption = new Label();
            this.tToggle = new BasicToggle();
            this.SuspendLayout();
            // 
            // tCaption
            // 
            this.tCaption.AutoSize = true;
            this.tCaption.BackColor = Color.Transparent;
            this.tCaption.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.tCaption.ForeColor = Color.SteelBlue;
            this.tCaption.Location = new Point(7, 4);
            this.tCaption.Name = "tCaption";
            this.tCaption.Size = new Size(54, 17);
            this.tCaption.TabIndex = 2;
            this.tCaption.Text = "caption";
            // 
            // tToggle
            // 
            this.tToggle.AutoSize = true;
            this.tToggle.HideText = false;
            this.tToggle.Location = new Point(10, 26);
            this.tToggle.Name = "tToggle";
            this.tToggle.Size = new Size(112, 20);
            this.tToggle.TabIndex = 4;
            this.tToggle.Text = "Disattivato";
            this.tToggle.UseVisualStyleBackColor = true;
            this.tToggle.CheckedChanged += new EventHandler(this.tToggle_CheckedChanged);
            // 
            // BasicToggleRow
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.White;
            this.Controls.Add(this.tToggle);
            this.Controls.Add(this.tCaption);
            this.MinimumSize = new Size(430, 52);
            this.Name = "BasicToggleRow";
            this.Padding = new Padding(7, 16, 7, 7);
            this.Size = new Size(430, 52);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
