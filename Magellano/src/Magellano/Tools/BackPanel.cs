/*
 * Provides a full-window panel with a left bar and a scrolling data area on the right. The left
 * bar holds the title, a back arrow, a menu of link buttons and a grid of action buttons, and the
 * data area stacks caller-supplied controls one under another. Callers pick the action buttons
 * through the ShowButtons flag mask, add menu entries with MenuAdd, fill the data area with Add or
 * AddRange, and then dock the panel into a parent with one of the Show overloads; Close puts back
 * the parent's text and auto-scroll and removes the panel, dropping a TabPage it leaves empty.
 * Each click on an action button is packed into ButtonsArgs and raised through ClickedButton, and
 * if no subscriber sets handled, built-in code saves, mails, prints, downloads or opens
 * documentation. Keyboard shortcuts in ProcessCmdKey reach the same buttons through
 * BottomButtonPerformClick. Every lookup depends on each action button being named "bb" plus its
 * enum name and tagged with its enum value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

using valnoLio;
using zentaVio;
using Magellano.Properties;

using TradeWright.UI.Forms;

namespace Magellano.Tools
{
    using Selection = valnoLio.Selection;
    /// <summary>
    /// fornisce un container per controlli messo nel frame principale dell'applicazione con animazioni
    /// e uno stack di pannelli
    /// </summary>
    public class BackPanel : UserControl
    {
        #region | Class ButtonsArgs |

        /// <summary>
        /// Evento cliccata di un bottone
        /// </summary>
        public class ButtonsArgs : EventArgs
        {
            /// <summary>
            /// pulsante clicciato
            /// </summary>
            public BottomButtons FiredButton { get; set; }
            /// <summary>
            /// dati associato
            /// </summary>
            public object Data { get; set; }
            /// <summary>
            /// True when the clicked control is one of the CheckBox-style toggle buttons, so
            /// subscribers know whether isChecked carries a meaningful state.
            /// </summary>
            public bool isCheckBoxButton;
            /// <summary>
            /// Read inside the Click handler; a CheckBox toggles itself before raising Click, so
            /// this is the state after the click.
            /// </summary>
            public bool isChecked;
            /// <summary>
            /// A ClickedButton subscriber sets this to true to skip the built-in switch in
            /// BottomButton_Click; it is read only after every subscriber has returned.
            /// </summary>
            public bool handled;
        }

        #endregion

        #region | Enum BottomButtons |

        /// <summary>
        /// Mostra quali pulsanti sono visibili sul fondo del pannello sinistro
        /// </summary>
        public enum BottomButtons
        {
            /// <summary>
            /// Nessun pulsante
            /// </summary>
            None = 0x00000001,
            /// <summary>
            /// Salva su disco
            /// </summary>
            SaveToDisk = 0x00000002,
            /// <summary>
            /// Spedisci per posta elettronica
            /// </summary>
            SendViaMail = 0x00000004,
            /// <summary>
            /// Salva nella cloud
            /// </summary>
            CloudUpload = 0x00000008,
            /// <summary>
            /// Scarica dalla cloud
            /// </summary>
            CloudDownload = 0x00000010,
            /// <summary>
            /// Controlla le normative EN14511
            /// </summary>
            EN14511 = 0x00000020,
            /// <summary>
            /// Mostra la documentazione tecnica
            /// </summary>
            TechnicalDoc = 0x00000040,
            /// <summary>
            /// Mostra righe potenza sonora
            /// </summary>
            SoundPower = 0x00000080,
            /// <summary>
            /// Mostra righe pressione sonora
            /// </summary>
            SoundPressure = 0x00000100,
            /// <summary>
            /// Mostra impostazioni grafici
            /// </summary>
            SoundSettings = 0x00000200,
            /// <summary>
            /// Modalità SuperUser
            /// </summary>
            SuperUser = 0x00000400,
            /// <summary>
            /// Copia negli appunti
            /// </summary>
            CopyToClipboard = 0x00000800,
            /// <summary>
            /// Mostra/scarica la documentazione
            /// </summary>
            ShowDocumentation = 0x00001000,
            /// <summary>
            /// Stampa il documento visualizzato
            /// </summary>
            Print = 0x00002000,
            /// <summary>
            /// Apri con visualizzatore predefinito
            /// </summary>
            OpenWith = 0x00004000,
            /// <summary>
            /// Verifica gamma
            /// </summary>
            OpenCheck = 0x00008000,
            /// <summary>
            /// Schemi elettrici
            /// </summary>
            WiringDiagrams = 0x00010000,
            /// <summary>
            /// Antivibranti
            /// </summary>
            AntivibrationKits = 0x00020000,
            /// <summary>
            /// Esporta documento DWG
            /// </summary>
            exportDWG = 0x00040000,
            /// <summary>
            /// Esporta documento BIM
            /// </summary>
            exportBIM = 0x00080000,
            /// <summary>
            /// Cambia il sistema di misura
            /// </summary>
            ChangeMeasureSystem = 0x00100000,
            /// <summary>
            /// Cambia il linguaggio dell'applicazione
            /// </summary>
            ChangeApplicationLanguage = 0x00200000,
            /// <summary>
            /// Cambia il linguaggio dei documenti
            /// </summary>
            ChangeDocumentationLanguage = 0x00400000,
            /// <summary>
            /// Accessori
            /// </summary>
            Accessories = 0x00800000,
            /// <summary>
            /// Visualizza dati in forma compatta
            /// </summary>
            CompactOutput = 0x01000000,
            /// <summary>
            /// apri una selezione salvata
            /// </summary>
            OpenFromDisk = 0x02000000,
            /// <summary>
            /// Mostra lo stato di certificazione Eurovent
            /// </summary>
            ShowEurovent = 0x04000000,
            /// <summary>
            /// bottone Ricalcola
            /// </summary>
            Calculate = 0x08000000,
            // Buttons some screens ask for that this panel has none of: they add nothing.
            PrintPreview = 0, DataSheet = 0, Exit = 0, OK = 0, Anteprima = 0, Close = 0, Reset = 0, ZoomIn = 0,
            /// <summary>
            /// A zero member adds nothing when OR-ed into a mask. Because (mask &amp; 0) == 0 is
            /// always true, the ShowButtons setter passes each of these to AddBottomButton, whose
            /// default branch returns without creating a control.
            /// </summary>
            EnterLCD = 0, ShowPrices = 0, ShowPrintOptions = 0, ShowDrawing = 0, NoiseLevel = 0, Fullscreen = 0,
            PrintButton = 0, SendButton = 0, BackButton = 0, NextButton = 0, T28 = 0, T29 = 0, T30 = 0, T31 = 0
        }

        #endregion

        #region | Private Field |

        /// <summary>
        /// Backing store for ShowButtons; ExpandLeftBar also reads it to decide whether the bottom
        /// grid comes back.
        /// </summary>
        private BottomButtons bbuttons = BottomButtons.None;
        private List<Button> _buttons = new List<Button>();
        /// <summary>
        /// Maps control names such as "bbPrint" to the enabled state last set through
        /// BottomButtonEnable. An entry is added when a button is created and removed when it is
        /// taken away; bbCalculate never gets one, so the getter reports false for Calculate.
        /// </summary>
        private Dictionary<string, bool> _buttonsEnabled = new Dictionary<string, bool>();
        /// <summary>
        /// Path or URL of the document behind Save, OpenWith and SendViaMail. It is set by the
        /// file-viewing Show overload or by Tuple data on a save, and a successful download
        /// replaces it with the local path.
        /// </summary>
        private string _filePath = null;
        /// <summary>
        /// Parent state captured by Show(owner) and given back by Close.
        /// </summary>
        private bool 
              parentAutoScroll;
        private string 
              parentText;
        /// <summary>
        /// Set once a PDF is shown; from then on ProcessCmdKey passes every key except Escape to
        /// the base handler, so the viewer keeps arrows and Ctrl shortcuts.
        /// </summary>
        private bool
              isPdfViewer = false;

        // larghezza barra pulsanti a sinistra quando espansa
        private const int FULLLEFTBAR = 333;
        // larghezza barra pulsanti a sinistra quando collassata
        private const int SMALLLEFTBAR = 61;

        /// <summary>
        /// larghezza massima del contenitore dati
        /// </summary>
        public const int MAX_PANEL_WIDTH = 2048;
        #endregion 
            
        /// <summary>
        /// Evento per cliccata di uno dei pulsanti
        /// </summary>
        public EventHandler<ButtonsArgs> ClickedButton;

        /// <summary>
        /// Generato quando il pannello sar chiuso o nascosto
        /// </summary>
        public EventHandler<EventArgs> ClosingPanel;

        #region | Public Property |

        /// <summary>
        /// Quali pulsanti sono mostrati
        /// </summary>
        [Browsable(false), ReadOnly(true)]
        public BottomButtons ShowButtons
        {
            // Returns the stored mask, including the zero-valued names OR-ed into it, which add no
            // bits.
            get { return bbuttons; }
            set
            {
                bbuttons = value;
                // Example: None | SaveToDisk is 0x3; 0x3 & 0x1 gives None while the value is not
                // None, so this throws. None alone passes.
                if ((value & BottomButtons.None) == BottomButtons.None && value != BottomButtons.None)
                {
                    throw new Exception("None value must be alone in the button configuration");
                }
                // Every enum member is visited, so assigning a mask replaces the whole set:
                // visible flags are added (the duplicate check makes a re-add harmless) and the
                // rest are removed. Use |= to keep the buttons already shown.
                foreach (BottomButtons button in Enum.GetValues(typeof(BottomButtons)))
                {
                    if (button == BottomButtons.Calculate)
                    {
                        // bbCalculate comes from the designer and stays in flowBottomMenu for
                        // good; only its visibility follows the Calculate flag.
                        this.bbCalculate.Visible = ((value & BottomButtons.Calculate) == BottomButtons.Calculate);
                    }
                    else
                    {
                        if ((value & button) == button)
                        {
                            AddBottomButton(button);
                        }
                        else
                        {
                            RemoveBottomMenu(button);
                        }
                    }
                }
                // With the mask None the whole bottom grid is hidden, which hides bbCalculate too,
                // because it sits inside the grid.
                flowBottomMenu.Visible = !((value & BottomButtons.None) == BottomButtons.None);
            }
        }
        #endregion


        #region | Class CloseButton |

        /// <summary>
        /// Crea il pulsante chiudi 
        /// </summary>
        class CloseButton : Control
        {
            /// <summary>
            /// Set by a left mouse-down and cleared on mouse-up. While it is true, OnPaint returns
            /// before drawing, so only the background shows.
            /// </summary>
            private bool isPressed = false;
            /// <summary>
            /// Toggled by enter and leave; each change calls Invalidate so the hover fill shows or
            /// disappears.
            /// </summary>
            private bool isHovered = false;

            protected override void OnMouseDown(MouseEventArgs e)
            {
                // Only the left button arms the pressed state; other buttons still reach
                // base.OnMouseDown.
                if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
                {
                    isPressed = true;
                }

                base.OnMouseDown(e);
            }

            protected override void OnMouseEnter(EventArgs e)
            {
                isHovered = true;
                // Forces a repaint so the silver hover background and black glyph show at once.
                Invalidate();

                base.OnMouseEnter(e);
            }

            protected override void OnMouseLeave(EventArgs e)
            {
                isHovered = false;
                Invalidate();

                base.OnMouseLeave(e);
            }

            protected override void OnMouseUp(MouseEventArgs e)
            {
                isPressed = false;

                base.OnMouseUp(e);
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                // While the button is held down the glyph is not drawn at all.
                if (isPressed)
                {
                    return;
                }

                Graphics g = e.Graphics;

                // Covers the client area offset by 2 pixels and is drawn after the scale
                // transform, so it is scaled with the glyph.
                Rectangle r = new Rectangle(2, 2, this.ClientSize.Width, this.ClientSize.Height);

                g.SmoothingMode = SmoothingMode.AntiAlias;

                try
                {
                    // Integer division: a 32x32 control scales by 1 and a 64x64 one by 2. A side
                    // below 32 gives 0, and if GDI+ rejects that, the catch falls back to a unit
                    // scale.
                    g.ScaleTransform(this.ClientSize.Width / 32, this.ClientSize.Height / 32);
                }
                catch
                {
                    g.ScaleTransform(1, 1);
                }
                
                // Both polygons are laid out on a 32-unit grid. arrow2 is arrow1 moved 10 units
                // right, which gives two left-pointing chevrons side by side.
                Point[] arrow1 = { new Point(5, 16),  new Point(12, 23), new Point(16, 23),  new Point(9, 16),  new Point(16, 9), new Point(12, 9) };
                Point[] arrow2 = { new Point(15, 16), new Point(22, 23), new Point(26, 23), new Point(19, 16), new Point(26, 9), new Point(22, 9) };

                // Hover paints a silver square behind the chevrons before they are drawn.
                if (isHovered)
                {
                    g.FillRectangle(new SolidBrush(Color.Silver), r);
                }

                if (isPressed)
                {
                    g.FillRectangle(new SolidBrush(Color.DarkGray), r);
                }

                // Hovered or pressed chevrons are black; otherwise they take ForeColor, which the
                // designer sets for goBack.
                if (isHovered || isPressed)
                {
                    g.FillPolygon(new SolidBrush(Color.Black), arrow1);
                    g.FillPolygon(new SolidBrush(Color.Black), arrow2);
                }
                else
                {
                    g.FillPolygon(new SolidBrush(this.ForeColor), arrow1);
                    g.FillPolygon(new SolidBrush(this.ForeColor), arrow2);
                }

                base.OnPaint(e);
            }
        }

        #endregion

        #region | Class LinkButton |

        /// <summary>
        /// crea un bottone
        /// </summary>
        private class LinkButton : RadioButton
        {
            /// <summary>
            /// A RadioButton drawn as a flat button. With radioButtonBehavior, the checked entry
            /// stays highlighted and WinForms unchecks its sibling radio buttons in flowMidMenu.
            /// </summary>
            public LinkButton(bool radioButtonBehavior)
            {
                this.Appearance = Appearance.Button;
                this.FlatAppearance.BorderSize = 0;
                this.FlatAppearance.CheckedBackColor = Color.LightGray;
                this.FlatAppearance.MouseDownBackColor = Color.DarkGray;
                this.FlatAppearance.MouseOverBackColor = Color.Silver;
                this.FlatStyle = FlatStyle.Flat;
                this.ForeColor = Color.Black;
                this.ImageAlign = ContentAlignment.MiddleLeft;
                this.Margin = new Padding(0);
                this.Padding = new Padding(25, 0, 0, 0);
                // The width matches the expanded left bar, so each menu entry spans it; the
                // 25-pixel left padding indents the text or image.
                this.Size = new Size(BackPanel.FULLLEFTBAR, 43);
                this.TabStop = true;
                this.TextAlign = ContentAlignment.MiddleLeft;
                this.TextImageRelation = TextImageRelation.ImageBeforeText;
                this.UseVisualStyleBackColor = true;

                // Without radio behaviour, leaving the button unchecks it, so the LightGray
                // checked colour lasts only while the pointer is over it.
                if (!radioButtonBehavior)
                {
                    this.MouseLeave += LinkButton_MouseLeave;
                }
            }

            private void LinkButton_MouseLeave(object sender, EventArgs e)
            {
                this.Checked = false;
            }
        }

        #endregion

        public BackPanel()
        {
            InitializeComponent();

            // The panel starts hidden; Show makes it visible, and that change runs
            // BackPanel_VisibleChanged.
            this.Visible = false;
            // control_container grows with the controls stacked in it, so data_container's
            // scrollbars can reach all of them.
            this.control_container.AutoSize = true;

            _filePath = null;

            // Runs the setter with false, which stretches data_container down over the hidden
            // pagination area when it ends above pagination's top.
            ShowPagination = false;

            // aggiungi tutti i pulsanti in fondo a sinistra
            bbCalculate.Text = valnoLio.Selection.Calculate;
            // The tooltip names Ctrl+E, but ProcessCmdKey here has no Ctrl+E branch.
            basicToolTip1.SetToolTip(bbCalculate, valnoLio.LocMain.BackPanel_Calculate + "  (CTRL + E)");
            // The tag must be set before ShowButtons is assigned below, because AddBottomButton
            // and RemoveBottomMenu unbox every child's Tag to BottomButtons, and a null Tag would
            // throw there.
            bbCalculate.Tag = BottomButtons.Calculate; 
            // Calculate shares the common click handler, but its hover handlers are its own so the
            // border matches its white designer style.
            bbCalculate.Click += this.BottomButton_Click;
            bbCalculate.MouseEnter += this.CalculateButton_MouseEnter;
            bbCalculate.MouseLeave += this.CalculateButton_MouseLeave;
            // Puts bbCalculate first; adding other buttons later reorders the grid by flag value.
            this.flowBottomMenu.Controls.SetChildIndex(this.bbCalculate, 0);

            // MouseClick fires for any mouse button, so any click on the back arrow closes the
            // panel.
            this.goBack.MouseClick += BackButton_Click;


            // modalità SuperUser
            this.VisibleChanged += BackPanel_VisibleChanged;

            // non mostra i pulsanti 
            this.ShowButtons = BottomButtons.None;
        }


        /// <summary>
        /// gestione visualizzazione del backpanel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackPanel_VisibleChanged(object sender, EventArgs e)
        {
            // Each time the panel is shown or hidden, an existing and enabled SuperUser toggle
            // copies its checked state into the session.
            if (this.BottomButtonEnable(BottomButtons.SuperUser))
            {
                MySession.Current.SuperUser = this.BottomButtonState(BottomButtons.SuperUser);
            }
        }


        /// <summary>
        /// Inhibit layout of its child controls until needed again
        /// </summary>
        public void SuspendInnerLayout()
        {
            // Suspends the outer container first; ResumeInnerLayout resumes in reverse order so
            // the calls nest.
            data_container.SuspendLayout();
            control_container.SuspendLayout();
        }

        /// <summary>
        /// Enables the control to redraw using the current layout logic 
        /// </summary>
        public void ResumeInnerLayout()
        {
            // The inner container resumes first so its size is settled before data_container lays
            // out and updates its scroll range.
            control_container.ResumeLayout();
            data_container.ResumeLayout();
        }

        /// <summary>
        /// do the layout of the contained controls inside the container
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // The base call raises Load before the width is fixed, so Load handlers still see the
            // designer width.
            base.OnLoad(e);

            // Example: with data_container 437 wide and right padding 16 the width is 421; a
            // 3000-pixel container is capped at MAX_PANEL_WIDTH, 2048.
            int newWidth = data_container.Width - data_container.Padding.Right;
            if (newWidth > MAX_PANEL_WIDTH)
            {
                newWidth = MAX_PANEL_WIDTH;
            }
            // Equal minimum and maximum widths lock the width; a maximum height of 0 leaves the
            // height unlimited, so AutoSize can still grow it.
            control_container.MinimumSize = new Size(newWidth, 0);
            control_container.MaximumSize = new Size(newWidth, 0);
        }

        #region | Public method |

        /// <summary>
        /// titolo del pannello
        /// </summary>
        public string Title
        {
            get
            {
                return title.Text;
            }
            set
            {
                title.Text = value;
                // The title label uses AutoEllipsis, so the tooltip shows the full text when a
                // long title is cut off.
                basicToolTip1.SetToolTip(title, value);
            }
        }


        /// <summary>
        /// aggiungi un bottone in fondo alla barra di sinistra
        /// </summary>
        /// <param name="button"></param>
        private void AddBottomButton(BottomButtons button)
        {
            // ButtonBase, because action buttons are created as Button and toggles as CheckBox.
            ButtonBase _newElement;
            // Every enum value as an int, used only to accept child tags that are real enum
            // members during reordering.
            int[] values = (int[])Enum.GetValues(typeof(BottomButtons));
            int inserted = 0;
            // Sized as the current child count plus one, so after the Add below there is one slot
            // per child, bbCalculate included.
            int[] elementsArr = new int[this.flowBottomMenu.Controls.Count + 1];

            // evita di aggiungere due volte lo stesso pulsante
            foreach (Control bottomButton in this.flowBottomMenu.Controls)
            {
                // Stops here if a child already carries this tag; this also keeps
                // _buttonsEnabled.Add from meeting a duplicate key.
                if ((BottomButtons)bottomButton.Tag == button)
                {
                    return;
                }
            }

            // Toggles (EN14511, TechnicalDoc, SoundPower, SoundPressure, SuperUser, CompactOutput,
            // ShowEurovent) become CheckBox; every other case becomes a plain Button.
            switch (button)
            {
                case BottomButtons.OpenFromDisk:
                    _newElement = new Button()
                    {
                        Text = valnoLio.LocMain.button_Open,
                        Image = Resources.backpanel_save,
                    };

                    basicToolTip1.SetToolTip(_newElement, valnoLio.LocMain.BackPanel_Open);

                    break;

                case BottomButtons.SaveToDisk:
                    _newElement = new Button()
                    {
                        Text = valnoLio.LocMain.button_Export,
                        Image = Resources.backpanel_save,
                    };

                    basicToolTip1.SetToolTip(_newElement, valnoLio.LocMain.BackPanel_Save + "  (CTRL + S)");

                    break;

                case BottomButtons.SendViaMail:
                    _newElement = new Button()
                    {
                        Text = valnoLio.LocMain.SendViaMail,
                        Image = Resources.backpanel_mail,
                    };

                    basicToolTip1.SetToolTip(_newElement, valnoLio.LocMain.BackPanel_SendViaMail + "  (CTRL + M)");

                    break;


                case BottomButtons.CloudUpload:
                    _newElement = new Button
                    {
                        Text = valnoLio.LocMain.Cloud_Upload,
                        Image = Resources.backpanel_cloudto
                    };

                    basicToolTip1.SetToolTip(_newElement, valnoLio.LocMain.BackPanel_CloudUpload);

                    break;

                case BottomButtons.CloudDownload:
                    _newElement = new Button
                    {
                        Text = valnoLio.LocMain.Cloud_Download,
                        Image = Resources.backpanel_cloudfrom
                    };

                    basicToolTip1.SetToolTip(_newElement, valnoLio.LocMain.BackPanel_CloudDownload);

                    break;

                case BottomButtons.EN14511:
                    // The caption comes from the standard chosen in the session, and the tooltip
                    // below formats that same caption into its text.
                    _newElement = new CheckBox()
                    {
                        Text = Common.GetEN14511label(MySession.Current.whichEN14511, null),
                        Image = Resources.backpanel_regulations
                    };

                    basicToolTip1.SetToolTip(_newElement, string.Format(valnoLio.LocMain.BackPanel_EN14511, _newElement.Text) + "  (CTRL + R)");

                    break;

                case BottomButtons.TechnicalDoc:
                    _newElement = new CheckBox
                    {
                        Text = valnoLio.LocMain.Section_TechnicalDescription,
                        Image = Resources.backpanel_techdoc
                    };

                    basicToolTip1.SetToolTip(_newElement, valnoLio.LocMain.BackPanel_TechnicalDoc + "  (CTRL + T)");

                    break;

                case BottomButtons.SoundPower:
                    _newElement = new CheckBox
                    {
                        Text = valnoLio.Selection.SoundPower,
                        Image = Resources.backpanel_graph
                    };

                    basicToolTip1.SetToolTip(_newElement, valnoLio.LocMain.BackPanel_SoundPower);

                    break;

                case BottomButtons.SoundPressure:
                    _newElement = new CheckBox
                    {
                        Text = valnoLio.Selection.SoundPressure,
                        Image = Resources.backpanel_graph
                    };

                    basicToolTip1.SetToolTip(_newElement, valnoLio.LocMain.BackPanel_SoundPressure);

                    break;

                case BottomButtons.SoundSettings:
                    _newElement = new Button
                    {
                        Text = valnoLio.LocMain.SoundParameters,
                        Image = Resources.backpanel_settings
                    };

                    basicToolTip1.SetToolTip(_newElement, valnoLio.LocMain.BackPanel_SoundSettings);

                    break;

                // SuperUser gets a fixed caption and no tooltip.
                case BottomButtons.SuperUser:
                    _newElement = new CheckBox
                    {
                        Text = "SuperUser",
                        Image = Resources.backpanel_superuser
                    };
                    break;

                case BottomButtons.CopyToClipboard:
                    _newElement = new Button()
                    {
                        Text = valnoLio.LocMain.Clipboard_To,
                        Image = Resources.backpanel_copy
                    };

                    basicToolTip1.SetToolTip(_newElement, valnoLio.LocMain.BackPanel_CopyToClipboard + "  (CTRL + C)");

                    break;

                case BottomButtons.ShowDocumentation:
                    _newElement = new Button()
                    {
                        Text = valnoLio.LocMain.Documentation,
                        Image = Resources.backpanel_documentation
                    };

                    basicToolTip1.SetToolTip(_newElement, valnoLio.LocMain.Documentation + "  (CTRL + D)");

                    break;

                case BottomButtons.Print:
                    _newElement = new Button
                    {
                        Text = valnoLio.LocMain.button_Print,
                        Image = Resources.backpanel_printer
                    };

                    basicToolTip1.SetToolTip(_newElement, valnoLio.LocMain.button_Print + "  (CTRL + P)");

                    break;

                case BottomButtons.OpenWith:
                    _newElement = new Button()
                    {
                        Text = valnoLio.LocMain.button_OpenWith,
                        Image = Resources.backpanel_showing
                    };

                    basicToolTip1.SetToolTip(_newElement, valnoLio.LocMain.BackPanel_OpenWith);

                    break;

                case BottomButtons.OpenCheck:
                    _newElement = new Button()
                    {
                        Text = valnoLio.LocMain.SelLabel_Check,
                        Image = Resources.backpanel_opencheck
                    };

                    basicToolTip1.SetToolTip(_newElement, valnoLio.LocMain.BackPanel_OpenCheck + "  (CTRL + G)");

                    break;

                case BottomButtons.WiringDiagrams:
                    _newElement = new Button()
                    {
                        Text = valnoLio.LocMain.WiringDiagram,
                        Image = Resources.backpanel_eschema
                    };

                    basicToolTip1.SetToolTip(_newElement, valnoLio.LocMain.BackPanel_WiringDiagram + "  (CTRL + W)");

                    break;

                case BottomButtons.AntivibrationKits:
                    _newElement = new Button()
                    {
                        Text = valnoLio.LocMain.AntivibrationKits,
                        Image = Resources.backpanel_apads
                    };

                    basicToolTip1.SetToolTip(_newElement, valnoLio.LocMain.BackPanel_AntivibrationKits + "  (CTRL + K)");

                    break;

                case BottomButtons.ChangeMeasureSystem:
                    _newElement = new Button()
                    {
                        Text = valnoLio.LocMain.MeasureSystem,
                        Image = Resources.backpanel_measuresystem
                    };

                    basicToolTip1.SetToolTip(_newElement, valnoLio.LocMain.MeasureSystem_Change + "  (CTRL + B)");

                    break;

                case BottomButtons.ChangeApplicationLanguage:
                    _newElement = new Button()
                    {
                        Text = valnoLio.LocMain.ChangeLanguage,
                        Image = Resources.backpanel_language
                    };

                    basicToolTip1.SetToolTip(_newElement, valnoLio.LocMain.BackPanel_ChangeLanguage + "  (CTRL + H)");

                    break;

                case BottomButtons.ChangeDocumentationLanguage:
                    _newElement = new Button()
                    {
                        Text = valnoLio.LocMain.ChangeLanguage,
                        Image = Resources.backpanel_language
                    };

                    basicToolTip1.SetToolTip(_newElement, valnoLio.LocMain.BackPanel_ChangeLanguage);

                    break;

                case BottomButtons.exportDWG:

                    _newElement = new Button()
                    {
                        Text = valnoLio.LocMain.exportDWG,
                        Image = Resources.backpanel_exportDWG
                    };

                    basicToolTip1.SetToolTip(_newElement, valnoLio.LocMain.BackPanel_exportDWG);

                    break;


                case BottomButtons.exportBIM:
                    _newElement = new Button()
                    {
                        Text = valnoLio.LocMain.exportBIM,
                        Image = Resources.backpanel_exportBIM
                    };

                    basicToolTip1.SetToolTip(_newElement, valnoLio.LocMain.BackPanel_exportBIM);

                    break;

                case BottomButtons.Accessories:

                    _newElement = new Button()
                    {
                        Text = valnoLio.LocMain.Accessories,
                        Image = Resources.backpanel_accessories
                    };

                    basicToolTip1.SetToolTip(_newElement, valnoLio.LocMain.BackPanel_Accessories + "  (CTRL + A)");

                    break;

                case BottomButtons.CompactOutput:
                    _newElement = new CheckBox()
                    {
                        Text = valnoLio.LocMain.CompactForm,
                        Image = Resources.backpanel_compact
                    };

                    basicToolTip1.SetToolTip(_newElement, string.Format(valnoLio.LocMain.BackPanel_CompactForm, _newElement.Text));

                    break;

                // Built as a CheckBox, but BottomButtonState does not list ShowEurovent, so
                // reading its state through that method gives false.
                case BottomButtons.ShowEurovent:
                    _newElement = new CheckBox()
                    {
                        Text = "Eurovent",
                        Image = Resources.backpanel_eurovent
                    };

                    basicToolTip1.SetToolTip(_newElement, "Show/Hide Eurovent certification");
                    break;

                // None, Calculate and the zero-valued names end here with no control; Calculate
                // already exists as bbCalculate.
                default:
                    return;
            }

            // Example: BottomButtons.Print gives "bbPrint". Find in the other methods and the
            // _buttonsEnabled key both rely on this name.
            _newElement.Name = "bb" + Enum.GetName(typeof(BottomButtons), button);
            _newElement.BackColor = Color.Gainsboro;
            _newElement.FlatAppearance.BorderColor = Color.Gainsboro;
            _newElement.FlatAppearance.BorderSize = 2;
            // A CheckBox drawn as a button shows LightGray while checked, so the toggle state is
            // visible.
            if (_newElement is CheckBox)
            {
                (_newElement as CheckBox).Appearance = Appearance.Button;
                _newElement.FlatAppearance.CheckedBackColor = Color.LightGray;
            }
            _newElement.FlatAppearance.MouseDownBackColor = Color.DarkGray;
            _newElement.FlatAppearance.MouseOverBackColor = Color.Gainsboro;
            _newElement.FlatStyle = FlatStyle.Flat;
            _newElement.ForeColor = Color.DimGray;
            _newElement.ImageAlign = ContentAlignment.TopCenter;
            // Example: the grid is 333 wide less 12 + 12 padding, which leaves 309. With the
            // default 3-pixel margins each button takes 103, so three fit in a row.
            _newElement.Size = new Size(97, 77);
            _newElement.TextAlign = ContentAlignment.BottomCenter;
            _newElement.UseVisualStyleBackColor = false;
            // The enum value stored here is what BottomButton_Click, the reordering and
            // OnHandleDestroyed read back.
            _newElement.Tag = button; // manteniamo un riferimento al pulsante



            // Every new button starts enabled; BottomButtonEnable may change this later.
            _buttonsEnabled.Add(_newElement.Name, true);

            _newElement.Click += this.BottomButton_Click;

            _newElement.MouseEnter += this.BottomButton_MouseEnter;
            _newElement.MouseLeave += this.BottomButton_MouseLeave;

            // Appended at the end first; the loops below then move it into place.
            flowBottomMenu.Controls.Add(_newElement);

            // test logic for reordering element
            for (int i = 0; i < flowBottomMenu.Controls.Count; i++)
            {
                // Checks each child's tag against the enum values; since no child carries a zero
                // tag, each child matches once.
                foreach (int value in values)
                {
                    if (value == (int)flowBottomMenu.Controls[i].Tag)
                    {
                        elementsArr[inserted] = (int)flowBottomMenu.Controls[i].Tag;
                        inserted++;
                    }
                }
            }
            // Ascending flag order: SaveToDisk (0x2) ends up before Print (0x2000), and Calculate
            // (0x08000000) after both.
            Array.Sort(elementsArr);
            for (int i = flowBottomMenu.Controls.Count - 1; i >= 0; i--)
            {
                // Example: children [Calculate, Print] give the sorted array {0x2000, 0x08000000},
                // so Print goes to index 0 and Calculate to index 1.
                flowBottomMenu.Controls.SetChildIndex(flowBottomMenu.Controls[i], Array.IndexOf(elementsArr, (int)flowBottomMenu.Controls[i].Tag));
            }
        }


        /// <summary>
        /// rimuove un pulsante da flowBottomMenu
        /// </summary>
        /// <param name="button"></param>
        private void RemoveBottomMenu(BottomButtons button)
        {
            // Indices are collected first so the collection is not changed while it is being
            // scanned.
            List<int> toRemove = new List<int>();

            // individua gli indici dei pulsanti da rimuovere
            for (int i = 0; i < flowBottomMenu.Controls.Count; i++)
            {
                // Calculate is skipped explicitly, so bbCalculate is never removed, matching the
                // setter's visibility-only handling.
                if ((BottomButtons)flowBottomMenu.Controls[i].Tag != BottomButtons.Calculate &&
                    (BottomButtons)flowBottomMenu.Controls[i].Tag == button)
                {
                    toRemove.Add(i);
                }
            }

            // rimuove partendo da quelli che hanno indice superiore nel flowLayout cosi' da evitare
            // che la rimozione ne sposti uno.
            for (int i = toRemove.Count - 1; i >= 0; i--)
            {
                // Handlers are detached before removal so the removed control no longer calls back
                // into this panel.
                Control control = flowBottomMenu.Controls[toRemove[i]];

                control.Click -= this.BottomButton_Click;

                control.MouseEnter -= this.BottomButton_MouseEnter;
                control.MouseLeave -= this.BottomButton_MouseLeave;
                // Dropping the entry lets a later AddBottomButton add the same key again without
                // an exception.
                _buttonsEnabled.Remove(control.Name);

                // RemoveAt takes the control out of the grid; it is not disposed here.
                flowBottomMenu.Controls.RemoveAt(toRemove[i]);
            }
        }


        /// <summary>
        /// ritorna lo stato di abilitazione di un pulsante della barra di sinistra
        /// </summary>
        /// <param name="button"></param>
        /// <returns></returns>
        public bool BottomButtonEnable(BottomButtons button)
        {
            // Searches only the grid's direct children, by the "bb" plus enum name scheme.
            Control[] controls = flowBottomMenu.Controls.Find("bb" + Enum.GetName(typeof(BottomButtons), button), false);

            // A button that is not shown, or bbCalculate with no entry, reports false.
            if ((controls != null) &&
                (controls.Length == 1) && 
                _buttonsEnabled.ContainsKey(controls[0].Name))
            {
                // Returns the stored flag, which mirrors the control's Enabled as last set by the
                // setter overload.
                return _buttonsEnabled[controls[0].Name];
            }

            return false;
        }


        /// <summary>
        /// cambia lo stato di abilitazione di un pulsante della barra di sinistra
        /// </summary>
        /// <param name="button"></param>
        /// <param name="state"></param>
        public void BottomButtonEnable(BottomButtons button, bool enable)
        {
            Control[] controls = flowBottomMenu.Controls.Find("bb" + Enum.GetName(typeof(BottomButtons), button), false);

            if ((controls != null) &&
                (controls.Length == 1) &&
                _buttonsEnabled.ContainsKey(controls[0].Name))
            {
                // A button whose flag is not in ShowButtons is forced disabled even when enable is
                // true.
                if ((ShowButtons & button) == button)
                {
                    controls[0].Enabled = enable;
                }
                else
                {
                    controls[0].Enabled = false;
                }

                // Stores the control's actual Enabled, so the map follows what the forcing above
                // decided.
                _buttonsEnabled[controls[0].Name] = controls[0].Enabled;
            }
        }


        /// <summary>
        /// ritorna lo stato di pressione se il pulsante è normale o di un pulsante di tipo checkbox.
        /// Se il pulsante è normale ritorna sempre false
        /// </summary>
        /// <param name="whichButton"></param>
        /// <returns></returns>
        public bool BottomButtonState(BottomButtons whichButton)
        {
            // Same lookup as the other accessors; when no single button matches, the state is
            // false.
            Control[] controls = flowBottomMenu.Controls.Find("bb" + Enum.GetName(typeof(BottomButtons), whichButton), false);
            if (controls == null)
            {
                return false;
            }

            if (controls.Length != 1)
            {
                return false;
            }

            // Only the six toggle kinds listed here return a checked state; a plain Button always
            // gives false.
            switch (whichButton)
            {
                case BottomButtons.EN14511:
                case BottomButtons.TechnicalDoc:
                case BottomButtons.SoundPower:
                case BottomButtons.SoundPressure:
                case BottomButtons.SuperUser:
                case BottomButtons.CompactOutput:
                    // These kinds are created as CheckBox in AddBottomButton, so the cast matches
                    // them.
                    return (controls[0] as CheckBox).Checked;

                default:
                    return false;
            }
        }


        /// <summary>
        /// imposta lo stato di pressione su di un pulsante di tipo checkbox. Se il tipo
        /// di pulsante è sbagliato non fa nulla
        /// </summary>
        /// <param name="whichButton"></param>
        /// <param name="newState"></param>
        public void BottomButtonState(BottomButtons whichButton, bool newState)
        {
            // Setting Checked raises CheckedChanged, not Click, so BottomButton_Click and
            // ClickedButton do not run from this call.
            Control[] controls = flowBottomMenu.Controls.Find("bb" + Enum.GetName(typeof(BottomButtons), whichButton), false);
            
            if (controls == null)
            {
                return;
            }

            if (controls.Length != 1)
            {
                return;
            }

            switch (whichButton)
            {
                case BottomButtons.EN14511:
                case BottomButtons.TechnicalDoc:
                case BottomButtons.SoundPower:
                case BottomButtons.SoundPressure:
                case BottomButtons.SuperUser:
                case BottomButtons.CompactOutput:

                    (controls[0] as CheckBox).Checked = newState;
                    break;
            }
        }


        /// <summary>
        /// eseguie il click sul pulsante della barra di sinistra(bottom)
        /// </summary>
        /// <param name="button"></param>
        public void BottomButtonPerformClick(BottomButtons button)
        {
            // An absent button makes the call do nothing.
            Control[] controls = flowBottomMenu.Controls.Find("bb" + Enum.GetName(typeof(BottomButtons), button), false);

            if (controls == null)
            {
                return;
            }

            if (controls.Length != 1)
            {
                return;
            }

            // Toggles change Checked directly and only while enabled; as in the setter above, this
            // does not raise Click. Plain buttons use PerformClick, which raises Click only when
            // the button is visible and enabled.
            CheckBox checkbox = controls[0] as CheckBox;
            if (checkbox != null)
            {
                if (checkbox.Enabled)
                {
                    // Flips the current state, so one shortcut press alternates between on and
                    // off.
                    checkbox.Checked = !checkbox.Checked;
                }
            }
            else
            {
                (controls[0] as Button).PerformClick();
            }
        }


        /// <summary>
        /// cambia il testo del pulsante e il tooltip
        /// </summary>
        public void BottomButtonTextChange(BottomButtons whichButton, string text, string tooltip = null)
        {
            // Any failure is swallowed, including a button that is not shown, where [0] on the
            // empty Find result throws. Passing no tooltip clears the button's tooltip.
            try
            {
                Control button = flowBottomMenu.Controls.Find("bb" + Enum.GetName(typeof(BottomButtons), whichButton), false)[0];

                button.Text = text;

                // change the tool tip on the specified button
                basicToolTip1.SetToolTip(button, tooltip);
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Aggiungi un bottone di link al menu
        /// </summary>
        public void MenuAdd(string name, string text, EventHandler handler, bool radioButtonBehavior = false, string tooltip = null)
        {
            // Entries go into flowMidMenu, which stacks top-down without wrapping.
            LinkButton newButton = new LinkButton(radioButtonBehavior)
            {
                Name = name,
                Text = text
            };
            // The handler is wrapped in a new delegate; MenuClear later removes it through
            // RemoveClickEvent.
            newButton.Click += handler.Invoke;

            // A null or empty tooltip leaves the entry without one.
            if (!String.IsNullOrEmpty(tooltip))
            {
                basicToolTip1.SetToolTip(newButton, tooltip);
            }

            flowMidMenu.Controls.Add(newButton);
        }


        /// <summary>
        /// Aggiungi un bottone di link al menu
        /// </summary>
        public void MenuAdd(string name, string text, Image image, EventHandler handler, bool radioButtonBehavior, string tooltip = null)
        {
            // The image is scaled to 32x32, and the leading space in the text keeps the caption
            // off the image.
            LinkButton newButton = new LinkButton(radioButtonBehavior)
            {
                Name = name,
                Image = Generic.ScaleImage(image, 32, 32),
                Text = " " + text
            };
            newButton.Click += handler.Invoke;

            if (!String.IsNullOrEmpty(tooltip))
            {
                basicToolTip1.SetToolTip(newButton, tooltip);
            }

            flowMidMenu.Controls.Add(newButton);
        }


        /// <summary>
        /// spazio flle del menu verticale
        /// </summary>
        public void MenuAddSpace(int height)
        {
            // An empty Panel serves as a vertical spacer; the minimum height keeps it from
            // collapsing when the flow auto-sizes.
            Panel newEmptyPanel = new Panel();
            newEmptyPanel.Height = height;
            newEmptyPanel.MinimumSize = new System.Drawing.Size(newEmptyPanel.MinimumSize.Width, height);

            flowMidMenu.Controls.Add(newEmptyPanel);
        }


        /// <summary>
        /// abilita o disabilita un menu in base al suo indice
        /// </summary>
        public void MenuEnabled(int index, bool state)
        {
            // The index counts every child of flowMidMenu, spacers included; an index out of range
            // is ignored.
            if (index >= 0 && index < flowMidMenu.Controls.Count)
            {
                // Only LinkButton entries are changed; pointing at a spacer does nothing.
                if (flowMidMenu.Controls[index] as LinkButton != null)
                    flowMidMenu.Controls[index].Enabled = state;
            }
        }


        /// <summary>
        /// Elimina gli elementi del menu a sinistra 
        /// </summary>
        public void MenuClear()
        {
            // Works on a ToList snapshot because removing from Controls while enumerating it would
            // break the enumeration.
            foreach (Control innerControl in flowMidMenu.Controls.Cast<Control>().ToList())
            {
                LinkButton button = innerControl as LinkButton;
                if (button != null)
                {
                    // Click handlers are detached before the control is removed and disposed.
                    RemoveClickEvent(button);
                }

                flowMidMenu.Controls.Remove(innerControl);
                innerControl.Dispose();
            }
        }


        /// <summary>
        /// Places the new control just below the last one in control_container, using the same
        /// stacking rule BackPanel_SizeChanged applies on resize.
        /// </summary>
        public void Add(Control control)
        {
            // The first control starts at the container's top padding, 25 in the designer.
            if (control_container.Controls.Count == 0)
            {
                control.Location = new Point(control.Left, control_container.Padding.Top);
            }
            else
            {
                // Example: the previous control at top 25, height 100 and bottom margin 3, with a
                // new top margin of 3, puts the new control at 131.
                int newTop = control_container.Controls[control_container.Controls.Count - 1].Top +
                             control_container.Controls[control_container.Controls.Count - 1].Height +
                             control_container.Controls[control_container.Controls.Count - 1].Margin.Bottom +
                             control.Margin.Top;
                control.Location = new Point(control.Left, newTop);
            }

            // A Fill-docked control turns the layout into one full-size scrolling area:
            // data_container stops scrolling and loses its padding, and control_container docks
            // and scrolls instead.
            if (control.Dock == DockStyle.Fill)
            {
                data_container.AutoScroll = false;
                data_container.Padding = new Padding(0);

                control_container.Padding = new Padding(0);
                control_container.Dock = DockStyle.Fill;
                control_container.AutoScroll = true;
                control_container.Controls.Add(control);
            }
            else
            {
                // Other controls restack everything whenever their size changes, so growing
                // content pushes the controls below it down.
                control.SizeChanged += BackPanel_SizeChanged;
                control_container.Controls.Add(control);
            }
        }


        /// <summary>
        /// aggiungi tanti controlli 
        /// </summary>
        public void AddRange(Control[] controls)
        {
            // Null or empty input does nothing.
            if (controls == null || controls.Length == 0)
            {
                return;
            }

            foreach (Control c in controls)
            {
                // Each control goes through Add in order, so each position chains from the one
                // before.
                this.Add(c);
            }
        }


        /// <summary>
        /// elimina tutti i controlli inseriti
        /// </summary>
        public void Clear()
        {
            // Removes the hosted controls from the container; they are not disposed here.
            control_container.Controls.Clear();
        }


        /// <summary>
        /// individua ricorsivamente un controllo nei figli a partire da un controllo radice
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Control FindByName(string name)
        {
            // Searches from data_container, so it also finds the DWG preview or PDF viewer added
            // there directly, not only controls in control_container.
            return FindByNameRecursive(data_container, name);
        }

        /// <summary>
        /// Depth-first and pre-order: the root is checked before its children, and the first match
        /// wins. The result is null when nothing matches.
        /// </summary>
        private Control FindByNameRecursive(Control root, string name)
        {
            if (root.Name == name)
            {
                return root;
            }

            foreach (Control control in root.Controls)
            {
                Control ret = FindByNameRecursive(control, name);
                if (ret != null)
                {
                    return ret;
                }
            }

            return null;
        }


        /// <summary>
        /// mostra il pannello specificando la posizione e la dimensione del pannello per le animazioni
        /// </summary>
        public void Show(Point location, Size size)
        {
            // Location and size are applied first, so the panel starts where the caller put it.
            this.Location = location;
            this.Size = size;
            // Anchored on all sides, the panel follows the parent's resizing.
            this.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            this.BringToFront();
            this.Visible = true;
            // Focus goes to data_container so keys and the mouse wheel reach the content.
            data_container.Focus();
            // Moves the panel to x 0 and keeps its Y; Show(owner) passes an x equal to the
            // parent's width, so the panel lands at the left edge.
            this.Location = new Point(0, location.Y);
        }


        /// <summary>
        /// mostra il pannello specificando la posizione e la dimensione del pannello per le animazioni
        /// </summary>
        public void Show(IWin32Window owner)
        {
            // mettilo in primo piano
            this.Dock = DockStyle.Fill;

            // owner must be a Control; otherwise Parent is null and the lines below throw.
            this.Parent = owner as System.Windows.Forms.Control;

            // parenteresiamo il pannello
            this.Parent.Controls.Add(this);

            // facciamo in modo di memorizzare il nome del controllo genitore per ristabilirlo quando
            // il pannello sara chiuso
            this.parentText = this.Parent.Text;

            // se il genitore ha l'autoscroll abilitato memorizziamo la condizione per ristabilirla poi alla chiusura del pannello
            if (this.Parent is ScrollableControl)
            {
                // The parent's AutoScroll is saved and then turned off so the parent does not
                // scroll underneath the filled panel; Close restores it.
                this.parentAutoScroll = (this.Parent as ScrollableControl).AutoScroll;
                (this.Parent as ScrollableControl).AutoScroll = false;
            }

            // Passes a start just past the parent's right edge and the parent's full size;
            // Show(Point, Size) then moves the panel to x 0.
            Show(new Point(this.Parent.Width, 0), new Size(this.Parent.Width, this.Parent.Height));
        }


        /// <summary>
        /// mostra il pannello specificando la posizione e la dimensione del pannello per le animazioni ma carica un documento dwg o pdf per visualizzarlo
        /// </summary>
        public void Show(IWin32Window owner, string filePath, string fileTitle = null)
        {
            // A missing file shows an error message and the panel is not shown.
            if (!File.Exists(filePath))
            {
                MessageBox.Show(this, Common.ResX(valnoLio.LocMain.PdfError_Missing), valnoLio.LocMain.PdfError_Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The stacked-control area is hidden; the preview or viewer goes into data_container
            // directly.
            control_container.Visible = false;

            (owner as System.Windows.Forms.Control).FindForm().Cursor = System.Windows.Forms.Cursors.WaitCursor;

            // The extension is lower-cased, so ".PDF" and ".Dwg" match too.
            switch (Path.GetExtension(filePath).ToLower())
            {
                case ".dwg":
                    {
                        // Example: "plan.dwg" looks for "plan.jpg" in the same folder as its
                        // preview.
                        var jpgPreviewName = Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath) + ".jpg");
                        this._filePath = filePath;
                        // With an empty title, Save later names the file after _filePath instead.
                        this.title.Text = string.Empty;
                        var box = new Label() { AutoSize = false, Size = new System.Drawing.Size(800, 600) };
                        if (File.Exists(jpgPreviewName))
                        {
                            box.Text = string.Empty;
                            // The JPG preview fills the 800x600 label as its background.
                            box.BackgroundImage = new Bitmap(Image.FromFile(jpgPreviewName));
                        }
                        else
                        {
                            // With no preview, the label shows the NoPreview text centred.
                            box.Text = valnoLio.LocMain.NoPreview;
                            box.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                        }
                        data_container.Controls.Add(box);
                        // The label is added before Show so the panel appears with its content.
                        this.Show(owner);
                        break;
                    }

                case ".pdf":
                    {
                        var viewer = new PdfViewer()
                        {
                            Dock = DockStyle.Fill
                        };

                        // The left bar is collapsed to give the viewer more width; ExpandLeftBar
                        // reverses this.
                        this.ShrinkLeftbar();
                        // The 16-pixel top padding keeps the viewer below the panel's top edge.
                        this.data_container.Padding = new Padding(0, 16, 0, 0);
                        this.data_container.Controls.Add(viewer);
                        // From here on ProcessCmdKey leaves keys to the viewer.
                        this.isPdfViewer = true;

                        // On success the path is kept, the panel is shown, and the page is fitted
                        // to the width. On failure _filePath is cleared, the panel is not shown,
                        // and the cursor is reset before the error box appears.
                        if (viewer.OpenDocument(filePath, fileTitle))
                        {
                            this._filePath = filePath;
                            this.Show(owner);
                            viewer.FitWidth();
                            viewer.Focus();
                        }
                        else
                        {
                            this._filePath = null;
                            (owner as System.Windows.Forms.Control).FindForm().Cursor = Cursors.Default;

                            MessageBox.Show(this, Common.ResX(valnoLio.LocMain.PdfError_Text), valnoLio.LocMain.PdfError_Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        break;
                    }
            }

            (owner as System.Windows.Forms.Control).FindForm().Cursor = Cursors.Default;
        }



        /// <summary>
        /// mostra o nasconde il controllo di paginazione
        /// </summary>
        public bool ShowPagination
        {
            // At run time UsageMode is Runtime, so the getter returns false whatever
            // pagination.Visible is; only the designer sees true.
            get { return (LicenseManager.UsageMode == LicenseUsageMode.Designtime) && pagination.Visible; }
            set
            {
                if (value) // mostra il pagination control
                {
                    // Example: if data_container reaches y 497 and pagination starts at 380 with
                    // height 120 and top margin 3, the height shrinks by 123; the hide branch
                    // below grows it back by the same amount.
                    if (data_container.Height > pagination.Location.Y)
                    {
                        data_container.Height -= pagination.Height + pagination.Margin.Top;
                    }
                }

                if (!value)
                {
                    if (data_container.Height < pagination.Location.Y)
                    {
                        data_container.Height += pagination.Height + pagination.Margin.Top;
                    }
                }

                // Visibility is set last, after data_container has been resized to make room or to
                // take the space back.
                this.pagination.Visible = value;
            }
        }



        /// <summary>
        /// nasconde il pannello chiudendolo
        /// </summary>
        public void Close()
        {
            // The panel must be hosted in a form; FindForm and Parent are used without null checks
            // here.
            this.FindForm().Cursor = Cursors.WaitCursor;

            // prima di chiudere il pannello rimustizione le condizioni del genitore iniziali
            this.Anchor = AnchorStyles.None;

            // AutoScroll is restored only when it was true, the only case in which Show(owner)
            // turned it off.
            if (this.parentAutoScroll)
            {
                (this.Parent as ScrollableControl).AutoScroll = this.parentAutoScroll;
            }

            // Puts back the parent text saved by Show(owner).
            this.Parent.Text = this.parentText;

            // nel caso in cui il supercommisioning sia ativo lo disabilitiamo
            if (this.Name.Contains("Check"))
            {
                // A panel whose Name contains "Check" turns the session's SuperUser mode off when
                // it closes.
                MySession.Current.SuperUser = false;
            }

            // genera l'evento di chiusura pannello
            OnClosingPanel(this, new EventArgs());

            // The cursor is reset once ClosingPanel handlers have returned, and before the panel
            // leaves its parent.
            this.FindForm().Cursor = Cursors.Default;

           

            // The parent is captured before Remove, because removal clears this.Parent.
            Control parent = this.Parent;
            if (parent != null)
            {
                // togli il padre al pannello corrente
                parent.Controls.Remove(this);

                // se abbiamo una tabpage se non ci sono altri controlli la toglie
                if (parent is TabPage)
                {
                    // The tab becomes empty only when this panel was its last control. Example:
                    // closing on tab 2 selects tab 1 and then removes tab 2; on tab 0 the tab is
                    // simply removed.
                    if (parent.Controls.Count == 0)
                    {
                        TabControl tabControl = (TabControl)(parent as TabPage).Parent;
                        int i = tabControl.TabPages.IndexOf(parent as TabPage);
                        if (i > 0)
                        {
                            tabControl.SelectedIndex = i = i - 1;
                        }
                        tabControl.TabPages.Remove(parent as TabPage);
                    }
                    else // cerca un Backpanel e ne mette il focus
                    {
                        // When other controls remain, the first BackPanel still on the tab gets
                        // focus on its data area.
                        BackPanel[] array = parent.Controls.OfType<BackPanel>().ToArray();
                        if (array.Length > 0)
                        {
                            array[0].data_container.Focus();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// gestore cambiamento di tabella stagione o unità nel backpanel. Se è finestra di controllo gamma genera il
        /// delegate DelTableRowIndexChanged per disabilitare o meno l'alimentazione elettrica
        /// </summary>
        public virtual void TableRowIndexChanged(string tablename, int newRowIndex)
        {
            // fake
        }


        #endregion // Public Method

        #region | Protected Method |

        /// <summary>
        /// do the cleaning activities when the control is destroyed
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            // Detaches the stacking handler that Add attached to each non-Fill child.
            foreach (var control in this.control_container.Controls)
            {
                (control as Control).SizeChanged -= BackPanel_SizeChanged;
            }

            // Disposes the menu entries and removes their click handlers.
            this.MenuClear();

            // Unhooks the bottom buttons, bbCalculate included, from this panel's handlers.
            foreach (Control c in this.flowBottomMenu.Controls)
            {
                c.Click -= this.BottomButton_Click;

                // bbCalculate has its own hover handlers, so the matching ones are removed.
                if ((BottomButtons)c.Tag == BottomButtons.Calculate)
                {
                    c.MouseEnter -= this.CalculateButton_MouseEnter;
                    c.MouseLeave -= this.CalculateButton_MouseLeave;
                }
                else
                {
                    c.MouseEnter -= this.BottomButton_MouseEnter;
                    c.MouseLeave -= this.BottomButton_MouseLeave;
                }
            }

            // do the clean-up specific to this user control
            if (ClickedButton != null)
            {
                // Removes every subscriber one by one, so no outside handler is left attached
                // after the handle is destroyed.
                foreach (EventHandler<ButtonsArgs> singCast in this.ClickedButton.GetInvocationList())
                {
                    ClickedButton -= singCast;
                }
            }
            if (ClosingPanel != null)
            {
                // Same for ClosingPanel subscribers.
                foreach (EventHandler<EventArgs> singCast in ClosingPanel.GetInvocationList())
                {
                    ClosingPanel -= singCast;
                }
            }

            // pass it on
            base.OnHandleDestroyed(e);
        }

        /// <summary>
        /// gestione tasti di scorciatoia solo quando il pannello è visibile
        /// </summary>
        /// <param name="m"></param>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Escape closes the panel only while the back arrow is visible (see ShowBackButton);
            // otherwise it goes on to the checks below.
            if (keyData == Keys.Escape)
            {
                if (goBack.Visible)
                {
                    Close();
                    return true;
                }
            }

            // In PDF mode every other key goes to the base handler, so the shortcuts below are
            // off.
            if (this.isPdfViewer)
                return base.ProcessCmdKey(ref msg, keyData);

            // F3 or Left calls SizeMove(false) on a Tag of one of the four listed types. Only then
            // is the key consumed; otherwise it falls through to the base handler.
            if (keyData == Keys.F3 || keyData == Keys.Left)
            {
                Check_AW cw_AW = this.Tag as Check_AW;
                if (cw_AW != null)
                {
                    cw_AW.SizeMove(false);
                    return true;
                }
                Check_FC cw_FC = this.Tag as Check_FC;
                if (cw_FC != null)
                {
                    cw_FC.SizeMove(false);
                    return true;
                }
                Check_RP cw_RP = this.Tag as Check_RP;
                if (cw_RP != null)
                {
                    cw_RP.SizeMove(false);
                    return true;
                }
                Check_WW cw_WW = this.Tag as Check_WW;
                if (cw_WW != null)
                {
                    cw_WW.SizeMove(false);
                    return true;
                }
            }
            else if (keyData == Keys.F4 || keyData == Keys.Right)
            {
                Check_AW cw_AW = this.Tag as Check_AW;
                if (cw_AW != null)
                {
                    cw_AW.SizeMove(true);
                    return true;
                }
                Check_FC cw_FC = this.Tag as Check_FC;
                if (cw_FC != null)
                {
                    cw_FC.SizeMove(true);
                    return true;
                }
                Check_RP cw_RP = this.Tag as Check_RP;
                if (cw_RP != null)
                {
                    cw_RP.SizeMove(true);
                    return true;
                }
                Check_WW cw_WW = this.Tag as Check_WW;
                if (cw_WW != null)
                {
                    cw_WW.SizeMove(true);
                    return true;
                }
            }
            else if (keyData == Keys.F9)
            {
                // F9 calls Clone on the panel itself when it is one of the six listed types. No
                // branch returns true, so the key also reaches the base handler.
                Check_AW cw_AW = this as Check_AW;
                if (cw_AW != null)
                {
                    cw_AW.Clone();
                }
                else
                {
                    Check_CB cw_CB = this as Check_CB;
                    if (cw_CB != null)
                    {
                        cw_CB.Clone();
                    }
                    else
                    {
                        Check_DC cw_DC = this as Check_DC;
                        if (cw_DC != null)
                        {
                            cw_DC.Clone();
                        }
                        else
                        {
                            Check_RC cw_RC = this as Check_RC;
                            if (cw_RC != null)
                            {
                                cw_RC.Clone();
                            }
                            else
                            {
                                Check_UP cw_UP = this as Check_UP;
                                if (cw_UP != null)
                                {
                                    cw_UP.Clone();
                                }
                                else
                                {
                                    Check_WW cw_WW = this as Check_WW;
                                    if (cw_WW != null)
                                    {
                                        cw_WW.Clone();
                                    }
                                }
                            }
                        }
                    }
                }

            }
            else if (keyData == (Keys.Control | Keys.B))
            {
                // Shortcuts go through BottomButtonPerformClick, which does nothing when the panel
                // lacks that button, yet the key is still consumed.
                BottomButtonPerformClick(BottomButtons.ChangeMeasureSystem);
                return true;
            }
            else if (keyData == (Keys.Control | Keys.C))
            {
                // gestiamo da qua la copia negli appunti dei soli risultati di check
                // il metodo della bottonera gestisce altri tipi di dati
                if ((flowBottomMenu.Controls.IndexOfKey("bb" + Enum.GetName(typeof(BottomButtons), BottomButtons.CopyToClipboard)) == -1) &&
                    this.Name.StartsWith("Check_"))
                {
                    // copia il titolo negli appunti
                    DataObject data = new DataObject();
                    // Used only when the panel has no CopyToClipboard button and its Name starts
                    // with "Check_"; otherwise the grid button handles the copy.
                    data.SetText(this.title.Text, TextDataFormat.Text);
                    Clipboard.SetDataObject(data);
                }
                else
                {
                    // il metodo della bottoniera già gestisce i dati 
                    BottomButtonPerformClick(BottomButtons.CopyToClipboard);
                }
                // Ctrl+C is consumed in both branches, so focused child controls such as text
                // boxes never receive it outside PDF mode.
                return true;
            }
            else if (keyData == (Keys.Control | Keys.H))
            {
                // Opens the application-language menu through the grid button.
                BottomButtonPerformClick(BottomButtons.ChangeApplicationLanguage);
                return true;
            }
            else if (keyData == (Keys.Control | Keys.M))
            {
                // Mail goes through the grid button and its built-in handling.
                BottomButtonPerformClick(BottomButtons.SendViaMail);
                return true;
            }
            else if (keyData == (Keys.Control | Keys.O))
            {
                // Ctrl+O works without an OpenFromDisk button, as long as the hosting form is a
                // MainForm.
                MainForm mainfrom = this.FindForm() as MainForm;
                mainfrom?.openSelectionFromDisk(mainfrom);
                return true;
            }
            else if (keyData == (Keys.Control | Keys.P))
            {
                // Print goes through the grid button; PerformClick raises Click only when it is
                // visible and enabled.
                this.BottomButtonPerformClick(BottomButtons.Print);
                return true;
            }
            else if (keyData == (Keys.Control | Keys.S))
            {
                // Save goes through the grid button, which raises ClickedButton before the
                // built-in save.
                BottomButtonPerformClick(BottomButtons.SaveToDisk);
                return true;
            }
            else if (keyData == (Keys.Control | Keys.T))
            {
                // TechnicalDoc is a toggle, so this flips its Checked state without raising Click.
                BottomButtonPerformClick(BottomButtons.TechnicalDoc);
                return true;
            }
            else if (keyData == (Keys.Control | Keys.W))
            {
                // Toggles CompactOutput, then clicks bbCalculate; that click raises Click only
                // while bbCalculate is visible and enabled.
                this.BottomButtonPerformClick(BottomButtons.CompactOutput);
                BottomButtonPerformClick(BottomButtons.Calculate);
                return true;
            }

            // Keys not handled above go to the normal WinForms processing.
            return base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion //Protected Method

        /// <summary>
        /// Collapsa la barra pulsanti a sinistra se è completamente aperta
        /// </summary>
        public void ShrinkLeftbar()
        {
            // Acts only when the bar is at exactly the full width, so repeated calls do nothing.
            if (this.panel_left.Width == FULLLEFTBAR)
            {
                this.title.Visible = false;
                this.flowMidMenu.Visible = false;
                this.flowBottomMenu.Visible = false;
                this.panel_left.Width = SMALLLEFTBAR;
                // 91 is SMALLLEFTBAR (61) plus the same 30-pixel gap that 363 leaves after
                // FULLLEFTBAR (333).
                this.data_container.Left = 91;
                // The data area takes all the width to the right of the gap.
                this.data_container.Width = this.Width - this.data_container.Left;
            }
        }

        /// <summary>
        /// Espande la barra pulsanti a sinistra se è completamente ridotta
        /// </summary>
        public void ExpandLeftBar()
        {
            // Acts only from exactly the collapsed width.
            if (this.panel_left.Width == SMALLLEFTBAR)
            {
                this.title.Visible = true;
                // The menu comes back only if it has entries, and the grid only if the mask is not
                // None.
                this.flowMidMenu.Visible = (this.flowMidMenu.Controls.Count > 0);
                this.flowBottomMenu.Visible = !(bbuttons == BottomButtons.None);
                this.panel_left.Width = FULLLEFTBAR;
                this.data_container.Left = 363;
                this.data_container.Width = this.Width - this.data_container.Left;
            }
        }

        /// <summary>
        /// Nasconde il pulsante per tornare indietro
        /// </summary>
        /// <param name="show"></param>
        public void ShowBackButton(bool show)
        {
            // Escape closing in ProcessCmdKey depends on this visibility.
            this.goBack.Visible = show;
            // The back arrow is 32 wide and starts at x 13 like the title, so the title is padded
            // 30 pixels to keep its text clear of the arrow.
            this.title.Padding = new Padding(show ? 30 : 0, 0, 0, 0);
        }

        #region | Private Method |

        /// <summary>
        /// do the layout when the size changed
        /// </summary>
        private void BackPanel_SizeChanged(object sender, EventArgs e)
        {
            // refresh the layout only if container is visible
            if (control_container.Visible)
            {
                // gestisci la larghezza massima indipendentemente dal resize
                int newWidth = data_container.Width - data_container.Padding.Right;
                // Caps the width at MAX_PANEL_WIDTH, as OnLoad does.
                if (newWidth > MAX_PANEL_WIDTH)
                {
                    newWidth = MAX_PANEL_WIDTH;
                }
                // Locks the width; a maximum height of 0 leaves the height free.
                control_container.MinimumSize = new Size(newWidth, 0);
                control_container.MaximumSize = new Size(newWidth, 0);


                // do new layout for controls inside
                for (int i = 0; i < control_container.Controls.Count; i++)
                {

                    // Restacks all children in Controls order with the same rule as Add, so a
                    // child that changed height moves the ones below it.
                    if (i == 0)
                    { 
                        // la prima sta in alto
                        control_container.Controls[i].Location = new Point(control_container.Controls[i].Left, control_container.Padding.Top);
                    }
                    else
                    {
                        // le altre vengono impilate una dietro l'altra con il giusto margin in mezzo
                        int newTop = control_container.Controls[i - 1].Top +
                                     control_container.Controls[i - 1].Height +
                                     control_container.Controls[i - 1].Margin.Bottom +
                                     control_container.Controls[i].Margin.Top;

                        // Only the top changes; each child's Left stays where it was.
                        control_container.Controls[i].Location = new Point(control_container.Controls[i].Left, newTop);
                    }

                    // gestisci i sotto oggetti interni nella unit box
                    if (control_container.Controls[i] as UnitBox != null)
                        (control_container.Controls[i] as UnitBox).Resize();

                    // This check is false at run time (see the ShowPagination getter), so the
                    // pagination width is only adjusted here in the designer.
                    if (this.ShowPagination)
                    {
                        pagination.Width = data_container.Width;
                    }
                }

            }
        }

        /// <summary>
        /// clichato il pulsante indietro
        /// </summary>
        private void BackButton_Click(object sender, EventArgs e)
        {
            // Any click on the back arrow runs the full Close sequence.
            Close();
        }

        #region | Context menu management |

        /// <summary>
        /// avvisa che il pannello sta per essere chiuso
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClosingPanel(object sender, EventArgs e)
        {
            // Raised by Close before the panel leaves its parent, so handlers can still reach
            // Parent and FindForm.
            if (ClosingPanel != null)
            {
                ClosingPanel(this, e);
            }
        }


        /// <summary>
        /// inizializza un context menu con le proprietà desiderate
        /// </summary>
        private void SetContextMenu(ContextMenuStrip menu, ButtonsArgs buttonArgs)
        {
            // AutoClose lets the menu close itself, which ends the DoEvents wait in
            // BottomButton_Click.
            menu.AutoClose = true;
            menu.AutoSize = true;
            menu.Font = new Font(menu.Font.FontFamily, 12);
            menu.Opacity = 0.9;
            menu.ShowImageMargin = false;
            // The Tag carries the click's ButtonsArgs, so StripItem_Click can write the choice
            // where BottomButton_Click will read it.
            menu.Tag = buttonArgs;
            // Opening resizes the menu to its longest text each time it opens.
            menu.Opening += ContextMenuStrip_Opening;
        }


        /// <summary>
        /// crea gli item del context menu
        /// </summary>
        private void FillContextMenu(ContextMenuStrip menu, string caption, string[] items, object[] tags)
        {
            menu.SuspendLayout();
            // Clearing first makes refilling the same menu start from scratch.
            menu.Items.Clear();

            // A non-empty caption adds an italic label and a separator before the choices.
            if (!String.IsNullOrEmpty(caption))
            {
                Font captionFont = new Font(menu.Font.FontFamily, menu.Font.Size, FontStyle.Italic);
                ToolStripLabel itemLabel = new ToolStripLabel(caption)
                {
                    Font = captionFont
                };
                menu.Items.Add(itemLabel);
                menu.Items.Add(new ToolStripSeparator());
            }

            for (int i = 0; i < items.Length; i++)
            {
                ToolStripMenuItem toolStripItem = new ToolStripMenuItem();
                toolStripItem.Text = items[i];
                // When tags is shorter than items, the remaining entries have a null Tag, so
                // choosing one leaves Data null.
                if (tags != null && i < tags.Length)
                {
                    toolStripItem.Tag = tags[i];
                }
                // Each entry reports back through StripItem_Click.
                toolStripItem.Click += StripItem_Click;
                menu.Items.Add(toolStripItem);
            }

            menu.ResumeLayout();
        }


        /// <summary>
        /// scegliendo una voce del menu
        /// </summary>
        private void StripItem_Click(object sender, EventArgs e)
        {
            // Owner is the ContextMenuStrip whose Tag holds the ButtonsArgs; the chosen entry's
            // Tag becomes Data. Closing the menu without choosing leaves Data null.
            ToolStripMenuItem chosen = (ToolStripMenuItem)sender;
            (chosen.Owner.Tag as ButtonsArgs).Data = chosen.Tag;
        }


        private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            ToolStripItem item = null;

            ContextMenuStrip menu = (ContextMenuStrip)sender;
            // The Graphics object is used only to measure text in the menu's font.
            Graphics g = menu.CreateGraphics();

            SizeF size;
            float longestText = 0F;
            for (int i = 0; i < menu.Items.Count; i++)
            {
                item = menu.Items[i];
                // Every item is measured, the caption label included, and the widest one wins.
                size = g.MeasureString(item.Text, item.Font);
                if (size.Width > longestText)
                    longestText = size.Width;
            }

            menu.AutoSize = false;
            // Example: a longest text of 150.4 pixels gives a width of 170 (150 plus 20).
            menu.Width = (int)longestText + 20;

            // The check and image margins add the height of the last item measured.
            if (menu.ShowCheckMargin)
                menu.Width += item.Height;

            if (menu.ShowImageMargin)
                menu.Width += item.Height;

        }


        /// <summary>
        /// quando premi uno dei pulsanti della barra pulsanti in basso
        /// </summary>
        private void BottomButton_Click(object sender, EventArgs e)
        {
            String _unitCode;
            MainForm main;
            BackPanel bp;

            // A fresh ButtonsArgs for each click, so the handled flag and Data never carry over.
            ButtonsArgs _args = new ButtonsArgs();

            Control senderControl = sender as Control;

            // se il pulsante non è abilitato non fare nulla
            if (!senderControl.Enabled)
            {
                return;
            }

            // distingui se c'è click su un pulsante di un checkbox
            CheckBox myCheckbox = sender as CheckBox;
            // A CheckBox has already toggled by the time Click fires, so this reads the new state.
            if (myCheckbox != null)
            {
                _args.isCheckBoxButton = true;
                _args.isChecked = myCheckbox.Checked;
            }
            else
            {
                _args.isCheckBoxButton = false;
                _args.isChecked = false;
            }

            // identifica quale pulsante ha generato l'evento, l'identificativo viene messo
            // nella property FiredButton
            _args.FiredButton = (BottomButtons)(sender as Control).Tag;

            // The measure-system menu offers ISU, IP and User as tags. This branch has no else, so
            // once the menu closes, control reaches the final else below and raises ClickedButton
            // with Data set to the chosen system, or null if nothing was chosen.
            if (_args.FiredButton == BottomButtons.ChangeMeasureSystem)
            {
                var menu = new ContextMenuStrip();
                SetContextMenu(menu, _args);

                string[] items = new string[] { valnoLio.LocMain.MeasureSystem_InternationalSys, valnoLio.LocMain.MeasureSystem_ImperialSys, valnoLio.LocMain.MeasureSystem_CustomizedSys };
                object[] tags = new object[] { Generic.MeasureSystems.ISU, Generic.MeasureSystems.IP, Generic.MeasureSystems.User };

                FillContextMenu(menu, valnoLio.LocMain.MeasureSystem_Change, items, tags);

                // Opens 36 pixels in from the button's bottom-right corner.
                menu.Show(senderControl, new Point(senderControl.Width - 36, senderControl.Height - 36));

                menu.Focus();

                // Pumps messages until the menu closes, so the handler pauses here until
                // _args.Data holds the user's choice.
                while (menu.Visible)
                    Application.DoEvents();

                this.data_container.Focus();
            }


            // Same wait pattern with the application languages; ClickedButton is then raised with
            // the chosen language object in Data.
            if (_args.FiredButton == BottomButtons.ChangeApplicationLanguage)
            {
                var menu = new ContextMenuStrip();
                SetContextMenu(menu, _args);

                string[] items = MySession.Current.oLang.ToEnglishNameArray(Generic.LanguageObject.WhichArea.Application);
                object[] tags = MySession.Current.oLang.ToArray(Generic.LanguageObject.WhichArea.Application);

                FillContextMenu(menu, string.Empty, items, tags);

                menu.Show(senderControl, new Point(senderControl.Width - 36, senderControl.Height - 36));

                menu.Focus();

                while (menu.Visible)
                    Application.DoEvents();

                this.data_container.Focus();
            }

            // Documentation language is handled here and raises no ClickedButton. It rebuilds the
            // content for the unit code kept in Tag, which the ShowDocumentation branch stores on
            // the panel it creates.
            if (_args.FiredButton == BottomButtons.ChangeDocumentationLanguage)
            {
                var menu = new ContextMenuStrip();
                SetContextMenu(menu, _args);

                string[] items = MySession.Current.oLang.ToEnglishNameArray(Generic.LanguageObject.WhichArea.Documentation);
                object[] tags = MySession.Current.oLang.ToArray(Generic.LanguageObject.WhichArea.Documentation);

                FillContextMenu(menu, string.Empty, items, tags);

                menu.Show(senderControl, new Point(senderControl.Width - 36, senderControl.Height - 36));

                menu.Focus();

                while (menu.Visible)
                    Application.DoEvents();

                // rigenera il pannello della documentazione
                if (_args.Data != null)
                {
                    this.FindForm().Cursor = Cursors.WaitCursor;

                    // Old content is cleared before the documentation is regenerated in the chosen
                    // language.
                    this.control_container.Controls.Clear();
                    this.AddRange((this.FindForm() as MainForm).FillUnitDocumentation(this.Tag as string, _args.Data.ToString()));

                    this.FindForm().Cursor = Cursors.Default;
                }
                this.data_container.Focus();
            }
            else if (_args.FiredButton == BottomButtons.OpenFromDisk)
            {
                // Opening from disk is handled here directly and raises no ClickedButton.
                MainForm mainfrom = this.FindForm() as MainForm;
                mainfrom?.openSelectionFromDisk(mainfrom);
            }
            else
            {
                // Subscribers see the click first and may set handled or fill Data before the
                // built-in handling below.
                OnClickedButton(sender, _args);

                // vediamo se si è impostato a "handled" il flag relativo all'argomento evento
                // nel caso non occorra proseguire scorrendo il case per individuare i vari pulanti quali
                // "Open", "SaveToDisk", "SendViaMail", ecc. Il tutto viene circoscritto IN questa sessione
                // per evitare confusioni se ad esempio same BottomButtons.Prin viene lasciato
                // al momento non elaborato.
                if (!_args.handled)
                {
                    // Reached only when no subscriber set handled; buttons without a case here do
                    // nothing more.
                    switch (_args.FiredButton)
                    {

                        // this event will be handled within this method
                            
                            
                        case BottomButtons.exportDWG:
                        case BottomButtons.exportBIM:
                        case BottomButtons.SaveToDisk:
                            {
                                SaveFileDialog sfd = new SaveFileDialog();
                                MemoryStream nestedStream = null;
                                // Example: with _filePath null, GetExtension returns null, so the
                                // calc_results branch below turns it into ".xlsx" and the Excel
                                // filter is chosen.
                                String filterExt = Path.GetExtension(this._filePath);

                                // ricava il nome del file dal pulsante o dall'oggetto toolstrip che ha generato l'evento
                                if (this.title.Text.Length > 0)
                                {
                                    sfd.FileName = this.title.Text;
                                }
                                else
                                {
                                    sfd.FileName = Path.GetFileName(this._filePath);
                                }

                                // verifica filtro
                                if (this.Name == "calc_results")
                                {
                                    // ottieni il blocco xls da salvare
                                    filterExt += ".xlsx";
                                    // The last child of data_container must be a BasicGrid.
                                    // Otherwise this break leaves the outer switch and no dialog
                                    // is shown, and the same happens when SaveXLS fails below.
                                    if (!(data_container.Controls[data_container.Controls.Count - 1] is BasicGrid))
                                        break;

                                    nestedStream = new MemoryStream();
                                    PageDocument.Document doc = new PageDocument.Document();
                                    PageDocument.Document.Table table = ((BasicGrid)data_container.Controls[data_container.Controls.Count - 1]).ToTable();
                                    doc.Add(table);
                                    if (!Common.SaveXLS(nestedStream, false, "titolo", doc))
                                        break;
                                }

                                // verifica se il parametro di aper è un tuple path e nome file
                                if ((_args.Data as Tuple<string, string>) != null)
                                {
                                    // Subscribers can pass a (folder, file name) pair, where the
                                    // folder "bim" or "dwg" picks the document source.
                                    Tuple<string, string> dirAndFileName = (Tuple<string, string>)_args.Data;
                                    if (dirAndFileName == null)
                                        return;

                                    // The web address is resolved against DocumentationWebPath by
                                    // Uri rules, so the base's last path segment is kept only if
                                    // it ends with a slash.
                                    Uri webPath = new Uri(Settings.Application.DocumentationWebPath);

                                    // apri un bim locale oppure dal web
                                    if (dirAndFileName.Item1 == "bim")
                                    {
                                        // With the local BIM update turned on, the file is taken
                                        // from the product documents folder; otherwise the web URL
                                        // is used and downloaded after the dialog.
                                        if (Settings.Updater.UpdateBIM)
                                        {
                                            this._filePath = Path.Combine(Generic.PRODUCT_DOCUMENTS, dirAndFileName.Item1, dirAndFileName.Item2);
                                        }
                                        else
                                        {
                                            this._filePath = new Uri(webPath, dirAndFileName.Item1 + "/" + dirAndFileName.Item2).ToString();
                                        }
                                    }

                                    // apri un dwg locale oppure dal web
                                    if (dirAndFileName.Item1 == "dwg")
                                    {
                                        // Same choice for DWG files, controlled by UpdateDWG.
                                        if (Settings.Updater.UpdateDWG)
                                        {
                                            this._filePath = Path.Combine(Generic.PRODUCT_DOCUMENTS, dirAndFileName.Item1, dirAndFileName.Item2);
                                        }
                                        else
                                        {
                                            this._filePath = new Uri(webPath, dirAndFileName.Item1 + "/" + dirAndFileName.Item2).ToString();
                                        }
                                    }

                                    // The filter follows the resolved path, so it also fits a web
                                    // URL.
                                    filterExt = Path.GetExtension(this._filePath);
                                }

                                // imposta filtro per visualizzazione file da salvare
                                switch (filterExt)
                                {
                                    // A ".zip" path gets the Revit family filter.
                                    case ".zip":
                                        sfd.DefaultExt = "zip";
                                        sfd.Filter = "Autodesk Revit files (*.rfa/*.txt)|*.zip";
                                        break;

                                    case ".dwg":
                                        sfd.DefaultExt = "dwg";
                                        sfd.Filter = "AutoCAD DWG files (*.dwg)|*.dwg";
                                        break;

                                    case ".pdf":
                                        sfd.DefaultExt = "pdf";
                                        sfd.Filter = "Acrobat PDF files (*.pdf)|*.pdf";
                                        break;

                                    case ".xlsx":
                                        sfd.DefaultExt = "xlsx";
                                        sfd.Filter = "Microsoft Excel (*.xlsx)|*.xlsx";
                                        break;

                                    // Unknown extensions get an all-files filter with no default
                                    // extension.
                                    default:
                                        sfd.DefaultExt = "";
                                        sfd.Filter = "All files (*.*)|*.*";
                                        break;
                                }


                                // visualizza dialog per salvataggio file
                                if (sfd.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                                {
                                    try
                                    {
                                        // file del sistema
                                        if (!String.IsNullOrEmpty(this._filePath))
                                        {
                                            // se il file è un url effettua il download
                                            if (this._filePath.StartsWith("http"))
                                            {
                                                // avvisa che il documento non è disponibile per utente non loggato
                                                if (AppFeatures.IsLoginNeeded)
                                                {
                                                    // When login is required, a user who is not logged
                                                    // in gets a message and the download is skipped.
                                                    if (!MySession.Current.User.isLogged)
                                                    {
                                                        MessageBox.Show(this, valnoLio.LocMain.NotLogged, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                        break;
                                                    }
                                                }

                                                // While an update is pending, the online document is
                                                // not fetched.
                                                if (Updater.IsPending)
                                                {
                                                    MessageBox.Show(this, valnoLio.LocMain.DocumentOnlineNoConcurrent, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                    break;
                                                }

                                                this.Cursor = Cursors.WaitCursor;
                                                // _filePath is replaced by the local copy, or by
                                                // null when the download fails, so a later click
                                                // reuses the downloaded file.
                                                this._filePath = Updater.DownloadFile(this._filePath);
                                                this.Cursor = Cursors.Default;

                                                if (this._filePath == null)
                                                {
                                                    MessageBox.Show(this, String.Format(Common.ResX(valnoLio.LocMain.DocumentDownloadError), Common.ApplicationInfo.ProductName), Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                                    break;
                                                }
                                            }

                                            // Copies the source over the chosen name, replacing
                                            // any file already there.
                                            File.Copy(_filePath, sfd.FileName, true);
                                        }


                                        // genera un file Microsoft Excel nell'apposito stream nested
                                        if (nestedStream != null)
                                        {
                                            // FileMode.Create truncates the file, so if a path was
                                            // copied above, the Excel stream replaces it.
                                            using (FileStream fs = new FileStream(sfd.FileName, FileMode.Create, FileAccess.Write))
                                            {
                                                // copia lo stream nested nel filestream
                                                byte[] buffer = new byte[16 * 1024];

                                                // Rewound so the copy starts at the first byte,
                                                // wherever SaveXLS left the position.
                                                nestedStream.Seek(0, SeekOrigin.Begin);
                                                int read;
                                                // Copies in 16 KB chunks until Read returns 0.
                                                while ((read = nestedStream.Read(buffer, 0, buffer.Length)) > 0)
                                                {
                                                    fs.Write(buffer, 0, read);
                                                }

                                                // chiudi lo stream nested
                                                nestedStream.Close();
                                                nestedStream.Dispose();
                                            }

                                        }

                                    }
                                    catch (Exception exc) { Logger.WriteLine("Error saving file: " + exc.Message, true); }
                                }

                                // Leaves the save case after the dialog, whatever the outcome.
                                break;
                            }

                        // Passes the title as the subject text and _filePath as the attachment
                        // path to the mail helper.
                        case BottomButtons.SendViaMail:
                            {
                                // Apri il programma di posta predefinito dell'utente
                                Common.SendViaMail(this.title.Text, this._filePath, null);
                                break;
                            }

                        case BottomButtons.CloudDownload:
                            {
                                // Logged-in users get the cloud list for the selection type stored
                                // in Tag; others get a warning.
                                if (MySession.Current.User.isLogged)
                                {
                                    var list = new CloudList()
                                    {
                                        SelectionType = this.Tag as string
                                    };
                                    list.ShowDialog(this.FindForm());
                                }
                                else
                                {
                                    MessageBox.Show(this, valnoLio.LocMain.Cloud_NotLogged, valnoLio.LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                }
                                break;
                            }

                        case BottomButtons.ShowDocumentation:
                            {
                                try
                                {
                                    // Needs a TabPage among the panel's ancestors; without one,
                                    // nothing happens.
                                    var whereControlIs = Common.FindControl<TabPage>(this);
                                    if (whereControlIs != null)
                                    {
                                        // disabilitiamo il pulsante per evitare che premendolo
                                        // apra più pannelli di documentazione
                                        senderControl.Enabled = false;

                                        // rileviamo il codice unità dal Tag oppure dall'array generato presso MainForm.frmCover_ClickedButton
                                        _unitCode = ((String[])_args.Data)[0];
                                        // Data must be a string array holding the unit code and
                                        // then its display text; any other shape throws and is
                                        // logged by the catch.
                                        string unitText = ((String[])_args.Data)[1];

                                        // individua il tabcontrol dove è ospitato il pulsante                                  
                                        TabControlExtra tc = whereControlIs.Parent as TabControlExtra;
                                        // The hosting form must be a MainForm, because main is
                                        // used to fill the documentation and to open selections.
                                        main = this.FindForm() as MainForm;

                                        //crea la tab dei risultati
                                        whereControlIs = new TabPage()
                                        {
                                            BackColor = Color.White,
                                            Tag = "documentation",
                                            Text = valnoLio.LocMain.Documentation + " (" + unitText + ")"
                                        };

                                        // crea il back pannel
                                        bp = new BackPanel()
                                        {
                                            Title = unitText,
                                            ShowButtons = BackPanel.BottomButtons.ChangeDocumentationLanguage
                                        };

                                        // se l'unità può essere selezionata (abbiamo i tempi di funzionamento) inserisci il pulsante Open
                                        if (Generic.IsSelectable(_unitCode) && !MainForm.demoMode)
                                        {
                                            // |= keeps the ChangeDocumentationLanguage button and
                                            // adds OpenCheck, and the setter creates the new
                                            // control.
                                            bp.ShowButtons |= BottomButtons.OpenCheck;
                                            // The lambda runs for every ClickedButton raised by
                                            // the new panel. Its language button never raises that
                                            // event, so in practice only OpenCheck reaches it.
                                            bp.ClickedButton += (object d, ButtonsArgs a) =>
                                            {
                                                main.openSelection(bp, _unitCode);
                                            };
                                        }

                                        // memorizza il codice unità
                                        bp.Tag = _unitCode;

                                        // attacca il backpanel alla tab
                                        tc.TabPages.Add(whereControlIs);
                                        // The new tab is selected before the panel docks into it
                                        // through Show(owner).
                                        tc.SelectedTab = whereControlIs;
                                        bp.Show(whereControlIs);

                                        // ora che il backpanel è pronto riempilo di informazioni
                                        this.FindForm().Cursor = Cursors.WaitCursor;
                                        // Content is added after the panel is shown, and the
                                        // stacking then uses its real width.
                                        bp.AddRange(main.FillUnitDocumentation(_unitCode, null));
                                        this.FindForm().Cursor = Cursors.Default;

                                        // Re-enables the button once the documentation tab is
                                        // built.
                                        senderControl.Enabled = true;
                                    }
                                }
                                catch (Exception exc) { Logger.WriteLine("Error showing documentation list: " + exc.Message, true); }

                                break;
                            }

                        case BottomButtons.Print:
                            {
                                // controlla se l'opzione _args.Data è un MemoryStream nel qual caso
                                // generalo con il viewer PDF e mandalo in stampa
                                if (_args.Data is MemoryStream)
                                {
                                    // Only a MemoryStream in Data is printed, through a PdfViewer
                                    // that is never shown on screen.
                                    try
                                    {
                                        PdfViewer pdfViewer = new PdfViewer();
                                        pdfViewer.OpenDocument(_args.Data as MemoryStream);
                                        pdfViewer.Print();
                                    }
                                    catch (Exception exc) { Logger.WriteLine("Error printing pdf: " + exc.Message, true); }

                                    // Data is cleared after printing.
                                    _args.Data = null;
                                }

                                break;
                            }

                        case BottomButtons.OpenWith:
                            {
                                try
                                {
                                    if (this._filePath.StartsWith("url://"))
                                    {
                                        this.Cursor = Cursors.WaitCursor;
                                        this._filePath = Updater.DownloadFile(this._filePath.Substring(this._filePath.IndexOf("//") + 2));
                                        this.Cursor = Cursors.Default;

                                        if (this._filePath == null)
                                        {
                                            MessageBox.Show(this, String.Format(Common.ResX(valnoLio.LocMain.DocumentDownloadError), Common.ApplicationInfo.ProductName), Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                            break;
                                        }
                                    }
                                    // Opens the file with the program the system associates with
                                    // it.
                                    System.Diagnostics.Process.Start(this._filePath);
                                }
                                catch (Exception exc) { Logger.WriteLine("Open pdf with system default viewer error: " + exc.Message, true); }

                                break;
                            }
                        case BottomButtons.WiringDiagrams:
                            {
                                // Data is an object array of {tab description, documents}; null
                                // documents skip the dialog.
                                if (((object[])_args.Data)[1] == null)
                                {
                                    break;
                                }
                                new docList()
                                {
                                    Documents = ((object[])_args.Data)[1],
                                    DocumentsType = docList.documentType.WiringDiagram,
                                    OptionalTabDescription = ((object[])_args.Data)[0] as string
                                }.ShowDialog(this.FindForm());
                                break;
                            }


                        case BottomButtons.AntivibrationKits:
                            {
                                new docList {
                                    // Same Data shape as WiringDiagrams, but here the documents
                                    // are cast to a string array.
                                    Documents = (string[])((object[])_args.Data)[1],
                                    DocumentsType = docList.documentType.AntiVibrationPad,
                                    OptionalTabDescription = (string)((object[])_args.Data)[0]
                                }.ShowDialog(this.FindForm());
                                break;
                            }

                    case BottomButtons.SuperUser:
                            {
                                // Copies the toggle's new state into the session.
                                MySession.Current.SuperUser = this.BottomButtonState(BottomButtons.SuperUser);
                                break;
                            }
                    }
                }
            }
        }


        /// <summary>
        /// The panel, not the clicked control, is the event sender; the button is identified by
        /// FiredButton.
        /// </summary>
        private void OnClickedButton(object sender, ButtonsArgs e)
        {
            // sends the event to the outside as an event is called from inside so use the -sender- field
            // for the original object sender
            ClickedButton?.Invoke(this, e);

        }

        #endregion

        /// <summary>
        /// rimuove il gestore dell'evento click da un bottone LinkButton
        /// </summary>
        private void RemoveClickEvent(LinkButton b)
        {
            // The handler given to MenuAdd is wrapped in a new delegate (handler.Invoke), so it
            // cannot be unsubscribed by reference. Instead, the Click entry is fetched from the
            // control's private event list through Control's static EventClick key (ClickEvent under Mono).
            BindingFlags eventFlags = BindingFlags.Static | BindingFlags.NonPublic;
            // Looks up the static key WinForms uses for Click in a control's event list.
            object click = (typeof(Control).GetField("EventClick", eventFlags) ?? typeof(Control).GetField("ClickEvent", eventFlags)).GetValue(b);
            PropertyInfo list = b.GetType().GetProperty("Events", BindingFlags.Instance | BindingFlags.NonPublic);
            EventHandlerList eventHandlerList = (EventHandlerList)list.GetValue(b, null);
            // The indexer returns the combined delegate stored under that key, so this removes
            // every Click handler on the button at once.
            eventHandlerList.RemoveHandler(click, eventHandlerList[click]);
        }



        /// <summary>
        /// do the layout manipulations when the mouse goes over a control
        /// </summary>
        private void BottomButton_MouseEnter(object sender, EventArgs e)
        {
            (sender as ButtonBase).FlatAppearance.BorderColor = Color.Silver;
        }


        /// <summary>
        /// do the layout manipulations when the mouse leaves a control
        /// </summary>
        private void BottomButton_MouseLeave(object sender, EventArgs e)
        {
            // Restores the border when the pointer leaves a grid button.
            ButtonBase button = (ButtonBase)sender;

            // se il controllo è un checkbox che è checked e quindi button-like allora resterà
            // flatstyle tinti di grigio chiaro ed il tinteggio del contrno resterà scuro 
            // altrimenti NESSUN tinteggio bordo e tinteggio superfici di grigio chiaro
            CheckBox check = sender as CheckBox;
            if (check !=null)
            {
                // A checked toggle keeps the Silver border after the pointer leaves, marking it as
                // on; an unchecked one goes back to Gainsboro.
                button.FlatAppearance.BorderColor = check.Checked ? Color.Silver : Color.Gainsboro;
                return;
            }

            // A plain button's border blends back into the Gainsboro background.
            button.FlatAppearance.BorderColor = Color.Gainsboro;
        }


        /// <summary>
        /// do the layout manipulations when the mouse goes over a control
        /// </summary>
        private void CalculateButton_MouseEnter(object sender, EventArgs e)
        {
            (sender as ButtonBase).FlatAppearance.BorderColor = Color.DarkGray;
        }


        /// <summary>
        /// do the layout manipulations when the mouse leaves a control
        /// </summary>
        private void CalculateButton_MouseLeave(object sender, EventArgs e)
        {
            (sender as ButtonBase).FlatAppearance.BorderColor = Color.White;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer components container when there is one.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BackPanel));
            this.title = new System.Windows.Forms.Label();
            this.panel_left = new System.Windows.Forms.Panel();
            this.flowBottomMenu = new System.Windows.Forms.FlowLayoutPanel();
            this.bbCalculate = new System.Windows.Forms.Button();
            this.flowMidMenu = new System.Windows.Forms.FlowLayoutPanel();
            this.data_container = new System.Windows.Forms.Panel();
            this.control_container = new System.Windows.Forms.Panel();
            this.goBack = new CloseButton();
            this.basicToolTip1 = new BasicToolTip();
            this.pagination = new Pagination();
            this.panel_left.SuspendLayout();
            this.flowBottomMenu.SuspendLayout();
            this.data_container.SuspendLayout();
            this.SuspendLayout();
            // 
            // title
            // 
            this.title.AutoEllipsis = true;
            this.title.BackColor = System.Drawing.Color.Gainsboro;
            this.title.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F);
            this.title.ForeColor = System.Drawing.Color.Black;
            this.title.Location = new System.Drawing.Point(13, 26);
            this.title.Name = "title";
            this.title.Padding = new System.Windows.Forms.Padding(30, 0, 0, 0);
            this.title.Size = new System.Drawing.Size(310, 70);
            this.title.TabIndex = 1;
            this.title.Text = "label1";
            // 
            // panel_left
            // 
            this.panel_left.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.panel_left.BackColor = System.Drawing.Color.Gainsboro;
            this.panel_left.Controls.Add(this.flowBottomMenu);
            this.panel_left.Controls.Add(this.flowMidMenu);
            this.panel_left.Location = new System.Drawing.Point(0, 0);
            this.panel_left.Margin = new System.Windows.Forms.Padding(0);
            this.panel_left.Name = "panel_left";
            this.panel_left.Size = new System.Drawing.Size(333, 500);
            this.panel_left.TabIndex = 4;
            // 
            // flowBottomMenu
            // 
            this.flowBottomMenu.AutoSize = true;
            this.flowBottomMenu.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowBottomMenu.Controls.Add(this.bbCalculate);
            this.flowBottomMenu.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.flowBottomMenu.Location = new System.Drawing.Point(0, 438);
            this.flowBottomMenu.Name = "flowBottomMenu";
            this.flowBottomMenu.Padding = new System.Windows.Forms.Padding(12, 0, 12, 12);
            this.flowBottomMenu.Size = new System.Drawing.Size(333, 62);
            this.flowBottomMenu.TabIndex = 3;
            // 
            // bbCalculate
            // 
            this.bbCalculate.BackColor = System.Drawing.Color.White;
            this.bbCalculate.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.bbCalculate.FlatAppearance.BorderSize = 2;
            this.bbCalculate.FlatAppearance.MouseDownBackColor = System.Drawing.Color.WhiteSmoke;
            this.bbCalculate.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.bbCalculate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bbCalculate.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(77)))), ((int)(((byte)(130)))), ((int)(((byte)(184)))));
            this.bbCalculate.Location = new System.Drawing.Point(15, 3);
            this.bbCalculate.Name = "bbCalculate";
            this.bbCalculate.Size = new System.Drawing.Size(303, 44);
            this.bbCalculate.TabIndex = 15;
            this.bbCalculate.Text = "calculate";
            this.bbCalculate.UseVisualStyleBackColor = false;
            // 
            // flowMidMenu
            // 
            this.flowMidMenu.AutoSize = true;
            this.flowMidMenu.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowMidMenu.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowMidMenu.Location = new System.Drawing.Point(0, 99);
            this.flowMidMenu.MinimumSize = new System.Drawing.Size(333, 33);
            this.flowMidMenu.Name = "flowMidMenu";
            this.flowMidMenu.Size = new System.Drawing.Size(333, 33);
            this.flowMidMenu.TabIndex = 2;
            this.flowMidMenu.WrapContents = false;
            // 
            // data_container
            // 
            this.data_container.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.data_container.AutoScroll = true;
            this.data_container.Controls.Add(this.control_container);
            this.data_container.Location = new System.Drawing.Point(363, 0);
            this.data_container.Name = "data_container";
            this.data_container.Padding = new System.Windows.Forms.Padding(0, 0, 16, 0);
            this.data_container.Size = new System.Drawing.Size(437, 374);
            this.data_container.TabIndex = 5;
            // 
            // control_container
            // 
            this.control_container.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.control_container.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.control_container.Location = new System.Drawing.Point(0, 0);
            this.control_container.MinimumSize = new System.Drawing.Size(285, 100);
            this.control_container.Name = "control_container";
            this.control_container.Padding = new System.Windows.Forms.Padding(0, 25, 0, 16);
            this.control_container.Size = new System.Drawing.Size(419, 100);
            this.control_container.TabIndex = 0;
            // 
            // goBack
            // 
            this.goBack.BackColor = System.Drawing.Color.Gainsboro;
            this.goBack.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(77)))), ((int)(((byte)(130)))), ((int)(((byte)(184)))));
            this.goBack.Location = new System.Drawing.Point(13, 23);
            this.goBack.Name = "goBack";
            this.goBack.Size = new System.Drawing.Size(32, 32);
            this.goBack.TabIndex = 0;
            this.goBack.Text = "backButton1";
            // 
            // basicToolTip1
            // 
            this.basicToolTip1.BackColor = System.Drawing.Color.White;
            this.basicToolTip1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.basicToolTip1.ForeColor = System.Drawing.Color.Black;
            this.basicToolTip1.MaximumSize = new System.Drawing.Size(600, 600);
            this.basicToolTip1.OwnerDraw = true;
            // 
            // pagination
            // 
            this.pagination.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pagination.BackColor = System.Drawing.Color.White;
            this.pagination.DataObjects = ((System.Collections.Generic.List<object>)(resources.GetObject("pagination.DataObjects")));
            this.pagination.Location = new System.Drawing.Point(363, 380);
            this.pagination.Name = "pagination";
            this.pagination.SelectIndex = 0;
            this.pagination.Size = new System.Drawing.Size(437, 120);
            this.pagination.TabIndex = 6;
            this.pagination.Visible = false;
            // 
            // BackPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.pagination);
            this.Controls.Add(this.goBack);
            this.Controls.Add(this.title);
            this.Controls.Add(this.data_container);
            this.Controls.Add(this.panel_left);
            this.Name = "BackPanel";
            this.Padding = new System.Windows.Forms.Padding(0, 15, 0, 0);
            this.Size = new System.Drawing.Size(800, 500);
            this.SizeChanged += new System.EventHandler(this.BackPanel_SizeChanged);
            this.panel_left.ResumeLayout(false);
            this.panel_left.PerformLayout();
            this.flowBottomMenu.ResumeLayout(false);
            this.data_container.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// The panel title; the Title property also keeps its tooltip in step, and ProcessCmdKey
        /// and Save read its text.
        /// </summary>
        protected System.Windows.Forms.Label title;
        protected System.Windows.Forms.Panel panel_left;
        /// <summary>
        /// The back arrow; its visibility also decides whether Escape closes the panel.
        /// </summary>
        private CloseButton goBack;
        /// <summary>
        /// The link-button menu filled by MenuAdd and emptied by MenuClear.
        /// </summary>
        protected System.Windows.Forms.FlowLayoutPanel flowMidMenu;
        /// <summary>
        /// Holds the controls stacked by Add; its width is locked to the capped data width.
        /// </summary>
        public System.Windows.Forms.Panel control_container;
        /// <summary>
        /// The scrolling viewport around control_container; previews and PDF viewers are added to
        /// it directly.
        /// </summary>
        public System.Windows.Forms.Panel data_container;
        /// <summary>
        /// The action-button grid; lookups search only its direct children.
        /// </summary>
        private System.Windows.Forms.FlowLayoutPanel flowBottomMenu;
        /// <summary>
        /// The permanent Calculate button, shown or hidden through the Calculate flag.
        /// </summary>
        private System.Windows.Forms.Button bbCalculate;
        private BasicToolTip basicToolTip1;
        /// <summary>
        /// The pagination control, shown and hidden through ShowPagination.
        /// </summary>
        public Pagination pagination;
    }
}
