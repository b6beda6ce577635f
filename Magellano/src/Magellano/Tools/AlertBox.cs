/*
 * A Label that paints itself as a colored alert with a border and can show a close image in its
 * top-right corner. Setting Style picks the background, text and border colors through
 * Common.AlertColorsToRGB, and OnPaintBackground repaints with them. Turning ShowCloseButton on
 * chooses an image matching the current style and hooks a mouse handler. That handler hit-tests
 * the image area and raises ClosingBox. GetPreferredSize widens the label by the image width so
 * the text does not run under it, and Text turns each <br> into a line break.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Magellano.Properties;
using Common = Magellano.Common;

namespace Magellano.Tools
{

    /// <summary>
    /// Label with color style and close button functions
    /// </summary>
    public partial class AlertBox : Label
    {

        private Common.AlertColorTypes _style;
        private bool _showCloseButton;
        /// <summary>
        /// Raised only by a click inside the close image area, always with this label as sender.
        /// </summary>
        public event EventHandler<EventArgs> ClosingBox;

        public AlertBox()
        {

            InitializeComponent();

            //Setting the default values
            MinimumSize = new Size(250, 34);
            AutoSize = true;
            Padding = new Padding(7);
            Font = new Font(Font.FontFamily, 10);
            // Goes through the Style setter, so the colors are applied at construction.
            Style = Common.AlertColorTypes.Primary;
            TextAlign = ContentAlignment.MiddleLeft;
            ImageAlign = ContentAlignment.TopRight;
            // Set on the field directly, so no close image or click handler is attached by
            // default.
            _showCloseButton = false;


        }

        /// <summary>
        /// Changes the color style of the label
        /// </summary>
        public Common.AlertColorTypes Style
        {
            get { return _style; }
            set
            {
                _style = value;
                BackColor = Common.AlertColorsToRGB(_style, Common.AlertColorElements.Background);
                ForeColor = Common.AlertColorsToRGB(_style, Common.AlertColorElements.Text);
            }
        }

        /// <summary>
        /// Hidden from the designer's property grid; the constructor sets a 10-point font through
        /// it.
        /// </summary>
        [Browsable(false)]
        public new Font Font
        {
            get { return base.Font; }
            set
            {
                //Meant for hiding this member
                base.Font = value;
            }
        }

        /// <summary>
        /// Does the same thing as System.Windows.Forms.Label.AutoSize
        /// </summary>
        public new bool AutoSize
        {
            get { return base.AutoSize; }
            set { base.AutoSize = value; }
        }

        /// <summary>
        /// Enables or Disables the x button
        /// </summary>
        public bool ShowCloseButton
        {
            get { return _showCloseButton; }
            set
            {
                _showCloseButton = value;
                if (value)
                {
                    // The image is chosen only here, so changing Style afterwards keeps the old
                    // image until ShowCloseButton is set again.
                    setCloseButtonStyle();
                    // Removing before adding keeps exactly one handler attached even if true is
                    // assigned repeatedly.
                    MouseClick -= ClickEvent;
                    MouseClick += ClickEvent;
                    // Toggling AutoSize off and on makes the label re-measure, so GetPreferredSize
                    // includes the new image width.
                    if (AutoSize)
                    {
                        AutoSize = false;
                        AutoSize = true;
                    }
                }
                else
                {
                    Image = null;
                    MouseClick -= ClickEvent;
                }
            }
        }

        private void setCloseButtonStyle()
        {
            // A style without a case here leaves Image as it was.
            switch (_style)
            {
                case Common.AlertColorTypes.Primary:
                    {
                        Image = Resources.wintip_buttons_primary;
                        break;
                    }

                case Common.AlertColorTypes.Secondary:
                    {
                        Image = Resources.wintip_buttons_secondary;
                        break;
                    }

                case Common.AlertColorTypes.Success:
                    {
                        Image = Resources.wintip_buttons_success;
                        break;
                    }

                case Common.AlertColorTypes.Danger:
                    {
                        Image = Resources.wintip_buttons_danger;
                        break;
                    }

                case Common.AlertColorTypes.Warning:
                    {
                        Image = Resources.wintip_buttons_warning;
                        break;
                    }

                case Common.AlertColorTypes.Info:
                    {
                        Image = Resources.wintip_buttons_info;
                        break;
                    }
            }
        }

        private void ClickEvent(object sender, MouseEventArgs e)
        {
            if (Image == null)
                return;

            // Hit box for the close image. With Width 250 and a 16x16 image, a click counts when X
            // is between 222 and 240 and Y is between 9 and 26, bounds excluded.
            int BUTTONXOFFSET = Width - Image.Width - 12;
            int BUTTONXOFFSETMAX = Width - 10;

            int BUTTONYOFFSET = 9;
            int BUTTONYOFFSETMAX = 10 + Image.Height;

            if (e.X > BUTTONXOFFSET && e.X < BUTTONXOFFSETMAX && e.Y > BUTTONYOFFSET && e.Y < BUTTONYOFFSETMAX)
            {
                OnClosingBox(this, new EventArgs());
            }
        }

        //To interpret the breakline character
        public new string Text
        {
            get { return base.Text; }
            set
            {
                // Null becomes empty so the Replace call has a string to work on.
                if (value == null)
                    value = string.Empty;

                base.Text = value.Replace("<br>", Environment.NewLine);
            }
        }

        //Draws the border and the background color
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // The border is drawn with a 2-pixel pen on a rectangle inset by one pixel and sized
            // from the clip rectangle, after the whole clip area is filled with the background
            // color.
            Rectangle border = new Rectangle(new Point(1, 1), new Size(pevent.ClipRectangle.Width - 2, pevent.ClipRectangle.Height - 2));
            Graphics f = pevent.Graphics;
            f.FillRectangle(new SolidBrush(Common.AlertColorsToRGB(_style, Common.AlertColorElements.Background)), pevent.ClipRectangle);
            f.DrawRectangle(new Pen(Common.AlertColorsToRGB(_style, Common.AlertColorElements.Border), 2), border);
        }

        private void OnClosingBox(object sender, EventArgs e)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            var ClosingBoxEvent = ClosingBox;
            if (ClosingBoxEvent != null)
            {
                // The sender argument is ignored; subscribers always receive this label.
                ClosingBoxEvent(this, e);
            }
        }

        //Changed the GetPreferredSize to handle the width of the button.
        public override Size GetPreferredSize(Size proposedSize)
        {
            Size suggestedSize = base.GetPreferredSize(proposedSize); ;

            if (Image != null)
            {
                // Adds the image width plus 3 pixels. For example, 240 pixels of text with a
                // 16-pixel image asks for a width of 259.
                suggestedSize = new Size(suggestedSize.Width + 3 + Image.Width, suggestedSize.Height);
            }

            return suggestedSize;
        }
    }
}
