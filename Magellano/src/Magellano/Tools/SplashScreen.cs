/*
 * Shows one borderless window in two modes: a startup splash and an about dialog. As a splash it
 * is opened with Show, and the caller pushes progress text through SetStatus. As an about dialog
 * it is opened with ShowDialog, which reveals the version note, the machine ID, the help buttons
 * and a localized EULA, and grows the window. Both entry points call setLogo first, and all
 * colours, logos and switches are read from Common.ApplicationInfo. The nested CloseButton paints
 * its own X, following the mouse hover and press state.
 */
using Magellano.Properties;
using zentaVio;
using valnoLio;
using MetroFramework;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.IO.Compression;
using System.IO;

namespace Magellano.Tools
{
    public class SplashScreen : Form
    {
        private IContainer components;
        private PictureBox productLogo;
        private Label productName;
        private PictureBox companyLogo;
        private Label status;
        private Label aboutBox_Note;
        private SplashScreen.CloseButton close_box;
        private Button help_mail;
        private ToolTip toolTip1;
        private Button help_tweet;
        private Panel EulaPanel;
        private RichTextBox EulaText;
        private FlowLayoutPanel flowLayoutPanel1;
        private Button help_info;

        /// <summary>
        /// Starts in the compact splash layout: controls used only by the about dialog are hidden,
        /// the designer's "label2" placeholder is cleared, and a height of 300 cuts the window off
        /// just above the EULA panel at y 299.
        /// </summary>
        public SplashScreen()
        {
            InitializeComponent();
            this.aboutBox_Note.Visible = false;
            this.close_box.Visible = false;
            this.help_info.Visible = false;
            this.help_mail.Visible = false;
            this.help_tweet.Visible = false;
            this.status.Text = string.Empty;
            this.EulaPanel.Visible = false;

            this.BackColor = Common.ApplicationInfo.SplashBackColor;
            this.ForeColor = Common.ApplicationInfo.SplashForeColor;
            this.Height = 300;
        }

        /// <summary>
        /// Write-only. DoEvents pumps pending messages so the label repaints while the caller keeps
        /// the UI thread busy, and each assignment then blocks for 150 ms.
        /// </summary>
        public string SetStatus
        {
            set
            {
                status.Text = value;
                Application.DoEvents();
                System.Threading.Thread.Sleep(150);
            }
        }

        /// <summary>
        /// Declared with new, so setLogo and the product name only run when Show is called through
        /// a SplashScreen reference; a call through a Form reference goes straight to Form.Show.
        /// </summary>
        public new void Show()
        {
            setLogo();
            productName.Text = MainForm.betaMode ? "magobeta" : Common.ApplicationInfo.ProductName;
            base.Show();
            Application.DoEvents();
        }

        /// <summary>
        /// Modal about mode: reuses the same form, fills in the about-only controls, and returns
        /// only after the window closes. The DialogResult is not passed back to the caller.
        /// </summary>
        public void ShowDialog(Form owner)
        {
            setLogo();
            this.status.ForeColor = Common.ApplicationInfo.SplashForeColor;
            // In about mode the status label shows the machine ID instead of progress text.
            this.status.Text = "ID: " + Settings.Application.MachineId;
            this.productName.Text = MainForm.betaMode ? "magobeta" : Common.ApplicationInfo.ProductName;
            this.productName.ForeColor = Common.ApplicationInfo.SplashForeColor;
            // The localized note's {0} takes the full product version and {1} the current year.
            this.aboutBox_Note.Text = string.Format(Common.ResX(LocMain.aboutBox_Note), Common.ApplicationInfo.ProductFullVersion, DateTime.Now.Year.ToString());
            this.aboutBox_Note.ForeColor = Common.ApplicationInfo.SplashForeColor;

            this.toolTip1.SetToolTip(this.help_mail, LocMain.Support_Request_mail);
            this.toolTip1.SetToolTip(this.help_tweet, LocMain.Support_Request_tweet);
            this.aboutBox_Note.Visible = true;

            this.help_info.Text = LocMain.SplashScreen_Details;
            this.help_info.Visible = true;
            // The mail and tweet buttons appear only when the application settings enable them,
            // while the info and close buttons always appear.
            this.help_mail.Visible = Common.ApplicationInfo.SplashShowMail;
            this.help_tweet.Visible = Common.ApplicationInfo.SplashShowTweet;
            this.close_box.Visible = true;

            //
            // Load the localized EULA
            switch (MySession.Current.oLang.Application)
            {
                case "de": this.EulaText.Rtf = Properties.Resources.EULA_de; break;
                case "es": this.EulaText.Rtf = Properties.Resources.EULA_es; break;
                case "fr": this.EulaText.Rtf = Properties.Resources.EULA_fr; break;
                case "it": this.EulaText.Rtf = Properties.Resources.EULA_it; break;
                case "nl": this.EulaText.Rtf = Properties.Resources.EULA_nl; break;
                case "pl": this.EulaText.Rtf = Properties.Resources.EULA_pl; break;
                case "ru": this.EulaText.Rtf = Properties.Resources.EULA_ru; break;
                case "ko": this.EulaText.Rtf = Properties.Resources.EULA_ko; break;
                // Any language code not listed above falls back to English; a null code also lands
                // here, because a string switch sends null to default.
                default: this.EulaText.Rtf = Properties.Resources.EULA_en; break;
            }

            //
            // Shows again everything with the right color
            this.EulaText.SelectionStart = 0;
            // Selecting the whole text and setting SelectionColor recolours every run, overriding
            // any colours carried inside the RTF resource.
            this.EulaText.SelectionLength = this.EulaText.Text.Length;
            this.EulaText.SelectionColor = Common.ApplicationInfo.SplashForeColor;
            this.EulaText.BackColor = Common.ApplicationInfo.SplashBackColor;
            this.EulaPanel.Visible = true;
            // Restores the designer height so the EULA panel fits: it starts at y 299 and is 189
            // high, ending at 488.
            this.Height = 500;

            base.ShowDialog(owner);
        }

        /// <summary>
        /// Order matters: the beta logo is applied after any custom product logo, so beta mode
        /// wins. BackgroundImage is cleared so the designer's default logo does not show behind the
        /// replacement Image.
        /// </summary>
        private void setLogo()
        {
            // if the company logo has been customized overwrite the current logo
            if (!string.IsNullOrEmpty(Common.ApplicationInfo.SplashCompanyLogo))
            {
                this.companyLogo.BackgroundImage = null;
                this.companyLogo.Image = Generic.GetImage(Generic.ImageSource.wmf, Common.ApplicationInfo.SplashCompanyLogo);
            }

            // if the product logo has been customized overwrite the current logo
            if (!string.IsNullOrEmpty(Common.ApplicationInfo.SplashProductLogo))
            {
                this.productLogo.BackgroundImage = null;
                this.productLogo.Image = Generic.GetImage(Generic.ImageSource.wmf, Common.ApplicationInfo.SplashProductLogo);
            }

            // for the beta version the beta logo is used
            if (MainForm.betaMode)
            {
                this.productLogo.BackgroundImage = null;
                this.productLogo.Image = Resources.beta_logo;
            }

            // Black and Gray pick matching icons; any other icon colour setting falls through to
            // the white icons.
            if (Common.ApplicationInfo.SplashIconColor == Common.ApplicationInfo.SplashIconColors.Black)
            {
                this.help_mail.Image = Resources.mail_black;
                this.help_tweet.Image = Resources.tweet_black;
            }
            else
            if (Common.ApplicationInfo.SplashIconColor == Common.ApplicationInfo.SplashIconColors.Gray)
            {
                this.help_mail.Image = Resources.mail_gray;
                this.help_tweet.Image = Resources.tweet_gray;
            }
            else
            {
                this.help_mail.Image = Resources.mail_white;
                this.help_tweet.Image = Resources.tweet_white;
            }
        }

        private void close_box_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void help_info_Click(object sender, EventArgs e)
        {
            // ApplicationDetails is shown one entry per line.
            MessageBox.Show(this, string.Join(Environment.NewLine, Common.ApplicationInfo.ApplicationDetails), LocMain.SplashScreen_Details);
        }

        private void help_mail_Click(object sender, EventArgs e)
        {
            // Stays null when the user declines, so no log archive is built and null is passed as
            // the attachment.
            string tempFile = null;
            if (MessageBox.Show(this, Common.ResX(LocMain.Support_Request_addLogFile), string.Empty, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // create a zip file with all log files
                tempFile = Path.Combine(Path.GetTempPath(), Common.ApplicationInfo.ProductName + string.Format("_{0}{1:00}{2:00}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day) + ".zip");

                // The logger is suspended around the zip and resumed afterwards, so the log folder
                // is archived while logging is paused. The old archive is deleted first because
                // ZipFile.CreateFromDirectory throws when the target file already exists;
                // File.Delete does not throw when the file is missing.
                Logger.WriteLine("Closing the logger to zip the log folder", true);
                Logger.Suspend();
                File.Delete(tempFile);
                ZipFile.CreateFromDirectory(Logger.GetLogFolder(), tempFile);
                Logger.Resume();
                Logger.WriteLine("Reopening the logger after zip the log folder", true);

            }

            // send the mail with the zip attached file
            Common.SendViaMail("support request", string.Join(Environment.NewLine, Common.ApplicationInfo.ApplicationDetails), tempFile, Common.ApplicationInfo.SupportMail);

            // The window closes after the mail request, whether or not logs were attached.
            this.Close();
        }

        private void help_tweet_Click(object sender, EventArgs e)
        {
            // SupportTweet is handed straight to Process.Start, then the window closes.
            Process.Start(Common.ApplicationInfo.SupportTweet);
            this.Close();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The optional 1-pixel border is inset by one pixel; on a 550×300 client it is drawn
            // from (1,1) with size 548×298.
            if (Common.ApplicationInfo.SplashShowBorder)
            {
                var rect = new Rectangle(1, 1, this.ClientRectangle.Width - 2, this.ClientRectangle.Height - 2);
                e.Graphics.DrawRectangle(new Pen(Common.ApplicationInfo.SplashForeColor, 1f), rect);
            }
            base.OnPaint(e);
        }

        protected override void Dispose(bool disposing)
        {
            // components only holds the tooltip, which was created with this container.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout for the 550×500 about size. The colours and images set here are defaults
        /// that the constructor, setLogo and ShowDialog overwrite.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SplashScreen));
            this.productLogo = new PictureBox();
            this.productName = new Label();
            this.companyLogo = new PictureBox();
            this.status = new Label();
            this.aboutBox_Note = new Label();
            this.close_box = new SplashScreen.CloseButton();
            this.help_mail = new Button();
            this.toolTip1 = new ToolTip(this.components);
            this.help_tweet = new Button();
            this.EulaPanel = new Panel();
            this.EulaText = new RichTextBox();
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.help_info = new Button();
            ((ISupportInitialize)(this.productLogo)).BeginInit();
            ((ISupportInitialize)(this.companyLogo)).BeginInit();
            this.EulaPanel.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            //
            // productLogo
            //
            this.productLogo.BackgroundImage = ((Image)(resources.GetObject("productLogo.BackgroundImage")));
            this.productLogo.BackgroundImageLayout = ImageLayout.Center;
            this.productLogo.Location = new Point(86, 78);
            this.productLogo.Name = "productLogo";
            this.productLogo.Size = new Size(99, 99);
            this.productLogo.TabIndex = 0;
            this.productLogo.TabStop = false;
            //
            // productName
            //
            this.productName.Font = new Font("Microsoft Sans Serif", 34F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.productName.ForeColor = Color.White;
            this.productName.Location = new Point(179, 67);
            this.productName.Name = "productName";
            this.productName.Size = new Size(344, 110);
            this.productName.TabIndex = 1;
            this.productName.Text = "magellano";
            this.productName.TextAlign = ContentAlignment.MiddleLeft;
            //
            // companyLogo
            //
            this.companyLogo.BackgroundImage = ((Image)(resources.GetObject("companyLogo.BackgroundImage")));
            this.companyLogo.BackgroundImageLayout = ImageLayout.None;
            this.companyLogo.Location = new Point(12, 12);
            this.companyLogo.MaximumSize = new Size(350, 60);
            this.companyLogo.MinimumSize = new Size(90, 35);
            this.companyLogo.Name = "companyLogo";
            this.companyLogo.Size = new Size(90, 35);
            this.companyLogo.SizeMode = PictureBoxSizeMode.AutoSize;
            this.companyLogo.TabIndex = 2;
            this.companyLogo.TabStop = false;
            //
            // status
            //
            this.status.AutoSize = true;
            this.status.ForeColor = Color.White;
            this.status.Location = new Point(23, 267);
            this.status.Name = "status";
            this.status.Size = new Size(35, 13);
            this.status.TabIndex = 3;
            this.status.Text = "label2";
            //
            // aboutBox_Note
            //
            this.aboutBox_Note.ForeColor = Color.White;
            this.aboutBox_Note.Location = new Point(193, 178);
            this.aboutBox_Note.Name = "aboutBox_Note";
            this.aboutBox_Note.Size = new Size(330, 86);
            this.aboutBox_Note.TabIndex = 4;
            this.aboutBox_Note.Text = "label2";
            //
            // close_box
            //
            this.close_box.ForeColor = Color.White;
            this.close_box.Location = new Point(519, 12);
            this.close_box.Name = "close_box";
            this.close_box.Size = new Size(19, 19);
            this.close_box.TabIndex = 5;
            this.close_box.Text = "closeButton1";
            this.close_box.Click += new EventHandler(this.close_box_Click);
            //
            // help_mail
            //
            this.help_mail.FlatAppearance.BorderSize = 0;
            this.help_mail.FlatStyle = FlatStyle.Flat;
            this.help_mail.Image = Resources.mail_white;
            this.help_mail.Location = new Point(131, 3);
            this.help_mail.Name = "help_mail";
            this.help_mail.Size = new Size(33, 27);
            this.help_mail.TabIndex = 6;
            this.help_mail.UseVisualStyleBackColor = true;
            this.help_mail.Click += new EventHandler(this.help_mail_Click);
            //
            // help_tweet
            //
            this.help_tweet.FlatAppearance.BorderSize = 0;
            this.help_tweet.FlatStyle = FlatStyle.Flat;
            this.help_tweet.Image = Resources.tweet_white;
            this.help_tweet.Location = new Point(170, 3);
            this.help_tweet.Name = "help_tweet";
            this.help_tweet.Size = new Size(27, 27);
            this.help_tweet.TabIndex = 7;
            this.help_tweet.UseVisualStyleBackColor = true;
            this.help_tweet.Click += new EventHandler(this.help_tweet_Click);
            //
            // EulaPanel
            //
            this.EulaPanel.AutoScroll = true;
            this.EulaPanel.Controls.Add(this.EulaText);
            this.EulaPanel.Location = new Point(12, 299);
            this.EulaPanel.Name = "EulaPanel";
            this.EulaPanel.Size = new Size(525, 189);
            this.EulaPanel.TabIndex = 8;
            //
            // EulaText
            //
            this.EulaText.BackColor = Color.OliveDrab;
            this.EulaText.BorderStyle = BorderStyle.None;
            this.EulaText.Dock = DockStyle.Fill;
            this.EulaText.ForeColor = Color.White;
            this.EulaText.Location = new Point(0, 0);
            this.EulaText.Name = "EulaText";
            this.EulaText.ReadOnly = true;
            this.EulaText.Size = new Size(525, 189);
            this.EulaText.TabIndex = 2;
            this.EulaText.Text = "EULA";
            //
            // flowLayoutPanel1
            //
            this.flowLayoutPanel1.Controls.Add(this.help_tweet);
            this.flowLayoutPanel1.Controls.Add(this.help_mail);
            this.flowLayoutPanel1.Controls.Add(this.help_info);
            this.flowLayoutPanel1.FlowDirection = FlowDirection.RightToLeft;
            this.flowLayoutPanel1.Location = new Point(338, 264);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new Size(200, 33);
            this.flowLayoutPanel1.TabIndex = 9;
            //
            // help_info
            //
            this.help_info.FlatAppearance.BorderColor = Color.White;
            this.help_info.FlatStyle = FlatStyle.Flat;
            this.help_info.ForeColor = Color.White;
            this.help_info.Location = new Point(55, 3);
            this.help_info.Name = "help_info";
            this.help_info.Size = new Size(70, 25);
            this.help_info.TabIndex = 8;
            this.help_info.Text = "info...";
            this.help_info.UseVisualStyleBackColor = true;
            this.help_info.Click += new EventHandler(this.help_info_Click);
            //
            // SplashScreen
            //
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.OliveDrab;
            this.ClientSize = new Size(550, 500);
            this.ControlBox = false;
            this.Controls.Add(this.productLogo);
            this.Controls.Add(this.aboutBox_Note);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.EulaPanel);
            this.Controls.Add(this.close_box);
            this.Controls.Add(this.status);
            this.Controls.Add(this.companyLogo);
            this.Controls.Add(this.productName);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SplashScreen";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            ((ISupportInitialize)(this.productLogo)).EndInit();
            ((ISupportInitialize)(this.companyLogo)).EndInit();
            this.EulaPanel.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// This is the editable Custom button control for this application
        /// </summary>
        public class CloseButton : Control
        {
            /// <summary>
            /// These flags are the only state OnPaint reads. Hover is cleared when the mouse leaves
            /// unless isFocused is set, and a press begins only on the left button but ends on any
            /// button release.
            /// </summary>
            private bool isPressed = false;
            private bool isHovered = false;
            private bool isFocused = false;

            protected override void OnMouseDown(MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Left)
                {
                    isPressed = true;
                    this.Invalidate();
                }
                base.OnMouseDown(e);
            }

            protected override void OnMouseEnter(EventArgs e)
            {
                isHovered = true;
                this.Invalidate();

                base.OnMouseEnter(e);
            }

            protected override void OnMouseLeave(EventArgs e)
            {
                if (!isFocused) isHovered = false;
                this.Invalidate();

                base.OnMouseLeave(e);
            }

            protected override void OnMouseUp(MouseEventArgs e)
            {
                isPressed = false;
                this.Invalidate();

                base.OnMouseUp(e);
            }

            /// <summary>
            /// Draws in a fixed 19×19 logical square scaled to the control size; the designer size
            /// of 19×19 gives a scale of 1.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e)
            {
                Graphics g = e.Graphics;
                float penWidth = 2.0F;
                int alpha = 52;   //0 - 255
                Rectangle paintArea = new Rectangle(0, 0, 19, 19); // x,y, width, height

                g.SmoothingMode = SmoothingMode.AntiAlias;

                try
                { g.ScaleTransform(ClientSize.Width / paintArea.Width, (ClientSize.Height / paintArea.Height)); }
                catch { g.ScaleTransform(1, 1); }

                // Hover lays a translucent fill of the foreground colour, alpha 52 out of 255,
                // under the X.
                if (isHovered)
                {
                    g.FillRectangle(new SolidBrush(Color.FromArgb(alpha, Common.ApplicationInfo.SplashForeColor)), paintArea);
                }
                // A press fills the square solid, so the X is then drawn in the background colour
                // to stay visible, inverting the button.
                if (isPressed)
                {
                    g.FillRectangle(new SolidBrush(Common.ApplicationInfo.SplashForeColor), paintArea);
                }

                if (isPressed)
                {
                    g.DrawLine(new Pen(Color.FromArgb(Common.ApplicationInfo.SplashBackColor.ToArgb()), penWidth), new Point(5, 5), new Point(14, 14));
                    g.DrawLine(new Pen(Color.FromArgb(Common.ApplicationInfo.SplashBackColor.ToArgb()), penWidth), new Point(14, 5), new Point(5, 14));

                }
                else
                {
                    g.DrawLine(new Pen(Color.FromArgb(Common.ApplicationInfo.SplashForeColor.ToArgb()), penWidth), new Point(5, 5), new Point(14, 14));
                    g.DrawLine(new Pen(Color.FromArgb(Common.ApplicationInfo.SplashForeColor.ToArgb()), penWidth), new Point(14, 5), new Point(5, 14));
                }
                g.Dispose();
                base.OnPaint(e);
            }
        }
    }
}
