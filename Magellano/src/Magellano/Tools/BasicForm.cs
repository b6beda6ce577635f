/*
 * Provides a base window whose content sits in a scrollable panel above a bottom button bar. After
 * construction, each control added directly to the form is moved into that panel unless its Text
 * is exactly one character, and top- or bottom-docked content is width-capped whenever the panel
 * resizes. ShowButtons and ShowControls are write-only and are applied once by the constructor, so
 * later assignments override them. Show always opens the form modally.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Magellano.Tools
{
    public partial class BasicForm : Form
    {
        public enum ControlsBox { None, CloseOnly, All }
        /// <summary>
        /// The two Custom values take their button texts from SetCustomOk and SetCustomCancel.
        /// </summary>
        public enum Buttons { None, Cancel, Close, Ok, OkCancel, YesNo, CustomCancel, CustomOkCancel }

        /// <summary>
        /// Defaults to an empty caption, OK and Cancel buttons and all title-bar buttons.
        /// </summary>
        public BasicForm() : this(string.Empty, BasicForm.Buttons.OkCancel, ControlsBox.All)
        {
        }
        public BasicForm(string caption, Buttons ShowButtons, ControlsBox ShowControls)
        {
            InitializeComponent();
            this.Text = caption;
            this.ShowButtons = ShowButtons;
            this.ShowControls = ShowControls;
            // Subscribed after InitializeComponent, so the designer's own panels stay on the form
            // and only later additions are redirected.
            ControlAdded += BasicForm_ControlAdded;

            // Re-caps docked content widths each time the panel size changes, including when the
            // form is resized through its anchors.
            container.Resize += Container_Resize;

        }

        private void Container_Resize(object sender, EventArgs e)
        {
            // Suspending layout batches the size changes below into a single relayout on
            // ResumeLayout.
            container.SuspendLayout();

            foreach (Control c in container.Controls)
            {
                if (c.Dock == DockStyle.Bottom || c.Dock == DockStyle.Top)
                {
                    // Height 0 leaves height unbounded; width is the panel width less the scroll
                    // bar width and 10 pixels, e.g. 731 - (17 + 10) = 704 with a 17-pixel scroll
                    // bar, so docked content fits beside a vertical scroll bar; Fill, Left, Right
                    // and undocked children are untouched.
                    c.MaximumSize = new Size(container.Width - (SystemInformation.VerticalScrollBarWidth + 10), 0);
                }
            }

            container.ResumeLayout();
        }

        private void BasicForm_ControlAdded(object sender, ControlEventArgs e)
        {
            // Controls whose Text has exactly one character stay on the form itself; all others
            // move into container.
            if (e.Control.Text.Length == 1)
                return;
            // Removal raises ControlRemoved rather than ControlAdded, and adding to container
            // raises the panel's own event, so the move does not re-enter this handler.
            this.Controls.Remove(e.Control);
            container.Controls.Add(e.Control);
        }

        /// <summary>
        /// Blocks until the form closes and discards ShowDialog's result, so callers read
        /// DialogResult afterwards.
        /// </summary>
        public void Show(IWin32Window owner)
        {
            base.ShowDialog(owner);
        }

        public ControlsBox ShowControls
        {
            set
            {
                if (value == ControlsBox.None)
                {
                    // Turning ControlBox off hides the title-bar buttons as a whole, so the
                    // minimize and maximize flags are left as they were.
                    this.ControlBox = false;
                }
                else if (value == ControlsBox.CloseOnly)
                {
                    this.ControlBox = true;
                    this.MinimizeBox = false;
                    this.MaximizeBox = false;
                }
                else if (value == ControlsBox.All)
                {
                    this.ControlBox = true;
                    this.MinimizeBox = true;
                    this.MaximizeBox = true;
                }
            }
        }

        /// <summary>
        /// Read only when ShowButtons is assigned a Custom value, so set these first and then
        /// assign ShowButtons again; null or empty falls back to the localized text.
        /// </summary>
        public string SetCustomCancel { get; set; }
        public string SetCustomOk { get; set; }
        public Buttons ShowButtons
        {
            set
            {
                // Each branch sets visibility, text, returned result and the Enter and Escape
                // buttons together, so none of them carries over from an earlier setting.
                if (value == Buttons.Cancel)
                {
                    this.button_accept.Visible = false;
                    this.button_cancel.Visible = true;
                    this.button_cancel.Text = valnoLio.LocMain.button_Cancel;
                    this.button_cancel.DialogResult = DialogResult.Cancel;
                    this.AcceptButton = null;
                    this.CancelButton = this.button_cancel;
                }
                if (value == Buttons.Close)
                {
                    this.button_accept.Visible = false;
                    this.button_cancel.Visible = true;
                    this.button_cancel.Text = valnoLio.LocMain.button_Close;
                    this.button_cancel.DialogResult = DialogResult.Cancel;
                    // Enter triggers the close button and returns DialogResult.Cancel, while
                    // Escape is left unbound.
                    this.AcceptButton = this.button_cancel;
                    this.CancelButton = null;
                }
                if (value == Buttons.Ok)
                {
                    this.button_accept.Visible = true;
                    this.button_cancel.Visible = false;
                    this.button_accept.Text = valnoLio.LocMain.button_OK;
                    this.button_accept.DialogResult = DialogResult.OK;
                    this.AcceptButton = this.button_accept;
                    this.CancelButton = null;
                }
                if (value == Buttons.OkCancel)
                {
                    this.button_accept.Visible = true;
                    this.button_cancel.Visible = true;
                    this.button_accept.Text = valnoLio.LocMain.button_OK;
                    this.button_cancel.Text = valnoLio.LocMain.button_Cancel;
                    this.button_accept.DialogResult = DialogResult.OK;
                    this.button_cancel.DialogResult = DialogResult.Cancel;
                    this.AcceptButton = this.button_accept;
                    this.CancelButton = this.button_cancel;
                }
                // The same two buttons are reused, so Enter returns Yes and Escape returns No.
                if (value == Buttons.YesNo)
                {
                    this.button_accept.Visible = true;
                    this.button_cancel.Visible = true;
                    this.button_accept.Text = valnoLio.LocMain.button_Yes;
                    this.button_cancel.Text = valnoLio.LocMain.button_No;
                    this.button_accept.DialogResult = DialogResult.Yes;
                    this.button_cancel.DialogResult = DialogResult.No;
                    this.AcceptButton = this.button_accept;
                    this.CancelButton = this.button_cancel;
                }
                if (value == Buttons.CustomCancel)
                {
                    this.button_accept.Visible = false;
                    this.button_cancel.Visible = true;
                    this.button_cancel.Text = string.IsNullOrEmpty(this.SetCustomCancel) ? valnoLio.LocMain.button_Cancel : this.SetCustomCancel;
                    this.button_cancel.DialogResult = DialogResult.Cancel;
                    this.AcceptButton = null;
                    this.CancelButton = this.button_cancel;
                }
                if (value == Buttons.CustomOkCancel)
                {
                    this.button_accept.Visible = true;
                    this.button_cancel.Visible = true;
                    this.button_accept.Text = string.IsNullOrEmpty(this.SetCustomOk) ? valnoLio.LocMain.button_OK : this.SetCustomOk;
                    this.button_cancel.Text = string.IsNullOrEmpty(this.SetCustomCancel) ? valnoLio.LocMain.button_Cancel : this.SetCustomCancel;
                    this.button_accept.DialogResult = DialogResult.OK;
                    this.button_cancel.DialogResult = DialogResult.Cancel;
                    this.AcceptButton = this.button_accept;
                    this.CancelButton = this.button_cancel;
                }
                if (value == Buttons.None)
                {
                    // Hides the whole button row; the grey strip it sits on stays.
                    this.tableLayoutPanel1.Visible = false;
                    this.AcceptButton = null;
                    this.CancelButton = null;
                }
            }
        }
        public bool isDialog
        {
            // True only for FixedDialog; assigning false always picks Sizable rather than any
            // earlier style.
            get { return this.FormBorderStyle == FormBorderStyle.FixedDialog; }
            set { this.FormBorderStyle = value ? FormBorderStyle.FixedDialog : FormBorderStyle.Sizable; }
        }
        public Color ContainerBackColor
        {
            get { return this.container.BackColor; }
            set { this.container.BackColor = value; }
        }

        /// <summary>
        /// Controls scrolling of the content panel, not of the form's own client area.
        /// </summary>
        public bool AutoScroll
        {
            get { return this.container.AutoScroll; }
            set { this.container.AutoScroll = value; }
        }
    }
}
