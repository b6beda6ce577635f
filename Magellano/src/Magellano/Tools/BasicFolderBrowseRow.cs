/*
 * A WinForms user control for picking a folder, showing a caption, a label that works as a browse
 * button, and a borderless text box holding the path. Clicking the label opens a folder dialog
 * seeded with the current path and writes the chosen folder back into the text box. The Text
 * property reads and writes that same text box. ShowCaption hides or restores the caption row by
 * moving both panels and resizing the control, tracked by a stored flag. The constructor runs the
 * designer setup first and then overrides fonts, localized texts and the starting path.
 */
using MetroFramework;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Magellano.Tools
{
    public class BasicFolderBrowseRow : UserControl
    {
        private IContainer components;

        private Panel pSystem;

        private Label tSystem;

        private Panel pValue;

        private TextBox tValue;

        private Label tCaption;

        private ToolTip toolTip1;

        /// <summary>
        /// Starts true because the designer layout shows the caption; ShowCaption's shifts rely on
        /// this flag matching the caption's real visibility.
        /// </summary>
        private bool show_caption = true;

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

        public bool ShowCaption
        {
            get
            {
                return show_caption;
            }
            set
            {
                // Vertical space the caption takes. Hiding moves both panels and the height up by
                // it: height 61 becomes 40 and panel tops 26 become 5.
                int num = 21;
                // Both guards compare against the stored state, so setting the same value twice
                // shifts nothing.
                if (value && !show_caption)
                {
                    pSystem.Top += num;
                    pValue.Top += num;
                    tCaption.Visible = true;
                    base.MinimumSize = new Size(base.MinimumSize.Width, base.MinimumSize.Height + num);
                    base.Height += num;
                }
                if (!value && show_caption)
                {
                    pSystem.Top -= num;
                    pValue.Top -= num;
                    tCaption.Visible = false;
                    // The minimum is lowered before the height, otherwise the shrink would be
                    // clamped to the old minimum.
                    base.MinimumSize = new Size(base.MinimumSize.Width, base.MinimumSize.Height - num);
                    base.Height -= num;
                }
                show_caption = value;
            }
        }

        /// <summary>
        /// Text is the chosen folder path, not the caption.
        /// </summary>
        public override string Text
        {
            get
            {
                return tValue.Text;
            }
            set
            {
                tValue.Text = value;
            }
        }

        public BasicFolderBrowseRow()
        {
            // Must run first, since the following lines replace values on the controls it creates.
            InitializeComponent();
            tSystem.Font = MetroFonts.TextBox(MetroTextBoxSize.Small, MetroTextBoxWeight.Regular);
            tValue.Font = MetroFonts.TextBox(MetroTextBoxSize.Small, MetroTextBoxWeight.Regular);
            // The caption and button texts come from valnoLio.LocMain, replacing the designer's
            // "caption" and "..." placeholders.
            tCaption.Text = valnoLio.LocMain.folderSelect_Desc;
            tSystem.Text = valnoLio.LocMain.button_Browse;
            // Replaces the designer placeholder so the field starts at the user's documents
            // folder.
            tValue.Text = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // The handler is wired here rather than in the designer method, so the plain label
            // acts as the browse button.
            tSystem.Click += TSystem_Click;
        }

        private void TSystem_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.ShowNewFolderButton = true;
            // The dialog opens at the current path, and cancelling leaves the field unchanged.
            folderBrowserDialog.SelectedPath = tValue.Text;
            // Passing FindForm() makes the dialog modal to whichever form currently holds this
            // row.
            if (folderBrowserDialog.ShowDialog(FindForm()) == DialogResult.OK)
            {
                tValue.Text = folderBrowserDialog.SelectedPath;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only the container holding toolTip1 is disposed here; the base call handles the
            // child controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout places the caption on top, with the browse panel at x 10 and the path
        /// panel at x 105, both at y 26, in a 430 by 61 control.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            pSystem = new System.Windows.Forms.Panel();
            tSystem = new System.Windows.Forms.Label();
            pValue = new System.Windows.Forms.Panel();
            tValue = new System.Windows.Forms.TextBox();
            tCaption = new System.Windows.Forms.Label();
            toolTip1 = new System.Windows.Forms.ToolTip(components);
            pSystem.SuspendLayout();
            pValue.SuspendLayout();
            SuspendLayout();
            pSystem.BackColor = System.Drawing.Color.WhiteSmoke;
            pSystem.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pSystem.Controls.Add(tSystem);
            pSystem.Location = new System.Drawing.Point(10, 26);
            pSystem.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            pSystem.Name = "pSystem";
            pSystem.Padding = new System.Windows.Forms.Padding(7);
            pSystem.Size = new System.Drawing.Size(96, 29);
            pSystem.TabIndex = 10;
            tSystem.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            tSystem.AutoEllipsis = true;
            tSystem.BackColor = System.Drawing.Color.WhiteSmoke;
            tSystem.CausesValidation = false;
            tSystem.Cursor = System.Windows.Forms.Cursors.Default;
            tSystem.Location = new System.Drawing.Point(7, 3);
            tSystem.Margin = new System.Windows.Forms.Padding(0);
            tSystem.Name = "tSystem";
            tSystem.Size = new System.Drawing.Size(80, 21);
            tSystem.TabIndex = 5;
            tSystem.Text = "...";
            tSystem.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            pValue.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            pValue.BackColor = System.Drawing.Color.White;
            pValue.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pValue.Controls.Add(tValue);
            pValue.Location = new System.Drawing.Point(105, 26);
            pValue.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            pValue.Name = "pValue";
            pValue.Padding = new System.Windows.Forms.Padding(7);
            pValue.Size = new System.Drawing.Size(315, 29);
            pValue.TabIndex = 9;
            tValue.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            tValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
            tValue.Location = new System.Drawing.Point(7, 7);
            tValue.Margin = new System.Windows.Forms.Padding(0);
            tValue.Name = "tValue";
            tValue.Size = new System.Drawing.Size(299, 13);
            tValue.TabIndex = 5;
            tValue.Text = "35.0";
            tCaption.AutoSize = true;
            tCaption.BackColor = System.Drawing.Color.Transparent;
            tCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            tCaption.ForeColor = System.Drawing.Color.SteelBlue;
            tCaption.Location = new System.Drawing.Point(7, 4);
            tCaption.Name = "tCaption";
            tCaption.Size = new System.Drawing.Size(54, 17);
            tCaption.TabIndex = 8;
            tCaption.Text = "caption";
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            BackColor = System.Drawing.Color.White;
            Controls.Add(pSystem);
            Controls.Add(pValue);
            Controls.Add(tCaption);
            Name = "BasicFolderBrowseRow";
            Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            Size = new System.Drawing.Size(430, 61);
            pSystem.ResumeLayout(false);
            pValue.ResumeLayout(false);
            pValue.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
