/*
 * Drives a WinForms control where the user picks a flange or an opening for each of twelve
 * positions drawn around an FCY unit, checks the combination against layout rules, and publishes
 * it as code arrays and a picture. UpdateUnit stores the ConfigEngine and, through unitSetup, lays
 * out the unit outline, decides which positions show, presets some positions and limits each
 * position's context-menu choices. Every change, whether from a menu click or the FlangesPattern
 * setter, runs checkCompatibility. That call fills the shared messages list, lets showMessages set
 * IsValid and the tip and error boxes, and renders ConfigurationBitmap through saveBitmap.
 * ItemChanged fires only when that pass finds no error, and every per-position array uses the
 * Flanges_type index order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Aldenex.Configurator;
using valnoLio;

namespace Magellano.Tools
{
    using Selection = valnoLio.Selection;
    public partial class FlangeConfigurator : UserControl
    {
        #region Main fields

        /// <summary>
        /// Indexed by Flanges_legend, this holds the nominal diameter in millimetres for each
        /// choice. The two apertures reuse 200 and 125, so this table cannot tell a flange from an
        /// aperture; it is used only for display text, array lengths and the empty test.
        /// </summary>
        public static readonly int[] Flanges_sizes = new int[] { 0, 200, 160, 125, 100, 200, 125 };
        /// <summary>
        /// Also indexed by Flanges_legend, this is the value actually stored per position and
        /// exchanged through the patterns. Flanges use their diameter, but the 200 and 125
        /// apertures use 2 and 1, so every choice has a distinct code. Array.IndexOf on this table
        /// maps a stored code back to its legend index: code 2, for example, gives index 5,
        /// Aperture_200.
        /// </summary>
        public static readonly int[] Flanges_codes = new int[] { 0, 200, 160, 125, 100, 2, 1 };
        /// <summary>
        /// Display colour per Flanges_legend index, shared by the position panels, the legend
        /// swatches and the menu icons. Index 0 is white, so a closed position shows as blank.
        /// </summary>
        private static readonly Color[] Flanges_colors = new Color[] { Color.White, Color.Gold, Color.YellowGreen, Color.MistyRose, Color.IndianRed, Color.Plum, Color.SandyBrown };

        /// <summary>
        /// Position index used by every per-position array and by flanges_controls. Values run
        /// along the top (delivery) row from left to right and then back along the bottom (suction)
        /// row from right to left. Indexes 0 to 5 are therefore the top row and 6 to 11 the bottom
        /// row, which the Take(6) and Skip(6) queries rely on. Indexes 1 to 4 and 7 to 10 are the
        /// four inline positions of each row.
        /// </summary>
        public enum Flanges_type {
            top_left, top_1, top_2, top_3, top_4, top_right,
            bottom_right, bottom_4, bottom_3, bottom_2, bottom_1, bottom_left
        };

        /// <summary>
        /// Choice index shared by Flanges_sizes, Flanges_codes, Flanges_colors, the legend rows and
        /// the order of items in every context menu. Reordering it shifts all of these at once.
        /// </summary>
        public enum Flanges_legend {
            Empty, Flange_200, Flange_160, Flange_125, Flange_100, Aperture_200, Aperture_125
        };

        /// <summary>
        /// Side tag for a message. None, the default, means the message concerns the whole unit and
        /// gets no side prefix when shown.
        /// </summary>
        public enum Flanges_operation {
            None, Delivery, Suction
        }

        /// <summary>
        /// Rule results raised by checkCompatibility. showMessages treats IfOneMiddlePosition,
        /// PleaseOpenAll and ConfigurationNotAvailable as tips, and every other value except None
        /// as an error that makes the configuration invalid.
        /// </summary>
        public enum Flanges_messages {
            None,
            AtLeastBigOne, AtLeastAllMinusOne, IfOneMiddlePosition, IfOneBothOne, H_ConfigurationOnly, HI_ConfigurationOnly,
            PleaseOpenAll, TooMuchAirIntake, AtLeastTwo, SideTooMuchPopulated, ConfigurationNotAvailable
        }

        /// <summary>
        /// Side of the unit that carries the electric or water connections, derived from the
        /// engine's setup key in UpdateUnit.
        /// </summary>
        public enum ConnectionPositions { Left, Right }

        /// <summary>
        /// One rule result. checkCompatibility sets Where and Message; isError starts false and is
        /// set by showMessages when the message counts as an error.
        /// </summary>
        public class MessageType
        {
            public Flanges_operation Where;
            public Flanges_messages Message;
            public bool isError;
        }

        /// <summary>
        /// The twelve flange panels in Flanges_type order, filled only at run time by the
        /// constructor. A position index means the same thing in this array and in the three arrays
        /// below.
        /// </summary>
        private Control[] flanges_controls;

        /// <summary>
        /// Whether each position exists for the current unit. unitSetup sets it, updateVisibility
        /// copies it to the controls, and the pattern getters and setter report zero for any hidden
        /// position.
        /// </summary>
        private bool[] flanges_visibility = new bool[12];
        /// <summary>
        /// Colour per position, kept by unitSetup and the pattern setter and pushed to the panels
        /// by updateVisibility. Menu clicks paint the panel directly and do not update this array.
        /// </summary>
        private Color[] flanges_color = new Color[] { Color.White, Color.White, Color.White, Color.White, Color.White, Color.White, Color.White, Color.White, Color.White, Color.White, Color.White, Color.White };
        /// <summary>
        /// Stored choice per position as a Flanges_codes value, not a diameter; 0 means closed.
        /// </summary>
        private int[] flanges_size = new int[12];
        /// <summary>
        /// Rule results of the last check. checkCompatibility clears and rebuilds it each time, and
        /// Messages hands out this same list instance.
        /// </summary>
        private List<MessageType> messages = new List<MessageType>();

        /// <summary>
        /// Width in pixels of the unit outline for sizes 4 and 5, matching the designer width of
        /// unit_delivery. Sizes 2 and 3 use UNIT_WIDTH - UNIT_WIDTH_DIFF, which is 207, and sizes 6
        /// and 7 use UNIT_WIDTH + UNIT_WIDTH_DIFF, which is 427.
        /// </summary>
        private const int UNIT_WIDTH = 317;
        /// <summary>
        /// Height of the suction outline for C versions; the bottom inline flanges are placed just
        /// under it.
        /// </summary>
        private const int UNIT_HEIGHT_C = 20;
        /// <summary>
        /// Height of the suction outline for U versions, equal to the designer height of
        /// unit_suction.
        /// </summary>
        private const int UNIT_HEIGHT_U = 85;
        private const int UNIT_WIDTH_DIFF = 110;
        /// <summary>
        /// Full height of panelUnit for U versions. C versions shrink it by 60 because their
        /// suction outline is shorter.
        /// </summary>
        private const int PANEL_UNIT = 329;
        /// <summary>
        /// Horizontal shift in pixels that saveBitmap applies to a lone inline flange so it sits
        /// centred under a small unit. With the designer X values, bottom_1 moves from 93 to 147
        /// and bottom_2 moves from 203 to 149. Both land close to 148, where a 61-pixel flange is
        /// centred on the 207-pixel outline starting at 75.
        /// </summary>
        private const int FLUSH_MONO_FLANGES = 54;

        /// <summary>
        /// Set together with waterConnections in UpdateUnit. unitSetup reads both for layout and
        /// presets, and checkCompatibility reads both for the crowded-side rule.
        /// </summary>
        private ConnectionPositions electricConnections;
        private ConnectionPositions waterConnections;

        /// <summary>
        /// Unit being configured. It is null until UpdateUnit receives one, and while it is null
        /// the FlangesPattern setter ignores its input.
        /// </summary>
        private ConfigEngine engine;

        #endregion

        #region Main API

        /// <summary>
        /// Creates the designer controls, then, only outside the Windows Forms designer, wires the
        /// twelve flange panels, builds their menus and fills the legend from the shared tables.
        /// IsValid starts false and stays so until a check passes.
        /// </summary>
        public FlangeConfigurator()
        {
            this.InitializeComponent();

            this.IsValid = false;
            this.engine = null;

            // LicenseManager.UsageMode reports Designtime when the designer constructs the
            // control, which keeps this setup and its resource lookups out of design view.
            if (LicenseManager.UsageMode != LicenseUsageMode.Designtime) {

                // Initialize Flanges
                this.flanges_controls = new Control[] {
                    this.fl_top_left, this.fl_top_1, this.fl_top_2, this.fl_top_3, this.fl_top_4, this.fl_top_right,
                    this.fl_bottom_right, this.fl_bottom_4, this.fl_bottom_3, this.fl_bottom_2, this.fl_bottom_1, this.fl_bottom_left
                };

                // The array above must follow Flanges_type order, because every index-based lookup
                // treats the two as the same. All panels start hidden until unitSetup decides
                // visibility. Each panel's first child is the label that fills it, so clicks
                // usually land on the label and are routed through FlangeLabel_MouseClick.
                foreach (Control c in this.flanges_controls)
                {
                    c.Visible = false;
                    c.MouseClick += Flange_MouseClick;
                    c.Controls[0].MouseClick += FlangeLabel_MouseClick;
                }

                // Must come after the array assignment, because createContextMenu attaches one
                // menu to each element of flanges_controls.
                this.createContextMenu();

                // showMessages rewrites both texts on the first check; clearing them here hides
                // the designer placeholders until then.
                this.label_tips.Text = string.Empty;
                this.label_errors.Text = string.Empty;

                this.tipsBox.Text = Configurator.Flanges_TipsBox;
                this.errorsBox.Text = Configurator.Flanges_ErrorBox;
                this.legendBox.Text = Configurator.Flanges_Legend;
                // Legend rows are filled by Flanges_legend index, so row n shows colour
                // Flanges_colors[n] beside the description of Flanges_codes[n]. Index 5, for
                // example, pairs Plum with code 2, which is described through the
                // Flanges_OpeningForRecycle resource with a size of 200.
                this.legend_fl_null.BackColor = Flanges_colors[0];
                this.legend_label_null.Text = this.FlangeDescription(Flanges_codes[0]);
                this.legend_fl_200.BackColor = Flanges_colors[1];
                this.legend_label_fl_200.Text = this.FlangeDescription(Flanges_codes[1]);
                this.legend_fl_160.BackColor = Flanges_colors[2];
                this.legend_label_fl_160.Text = this.FlangeDescription(Flanges_codes[2]);
                this.legend_fl_125.BackColor = Flanges_colors[3];
                this.legend_label_fl_125.Text = this.FlangeDescription(Flanges_codes[3]);
                this.legend_fl_100.BackColor = Flanges_colors[4];
                this.legend_label_fl_100.Text = this.FlangeDescription(Flanges_codes[4]);
                this.legend_ap_200.BackColor = Flanges_colors[5];
                this.legend_label_ap_200.Text = this.FlangeDescription(Flanges_codes[5]);
                this.legend_ap_125.BackColor = Flanges_colors[6];
                this.legend_label_ap_125.Text = this.FlangeDescription(Flanges_codes[6]);

                this.legend_label_sce.Text = Configurator.Flanges_ElectricBox;
                this.legend_label_scw.Text = Configurator.Flanges_WaterConnections;        
            }
        }

        public string Caption {
            set { this.tCaption.Text = value; }
            get { return this.tCaption.Text; }
        }

        /// <summary>
        /// Only the setter is overridden. Assigning Text changes the caption, but reading Text
        /// still returns the base control's own Text, so use Caption to read the caption back.
        /// </summary>
        public override string Text {
            set {
                this.tCaption.Text = value;
            }
        }

        /// <summary>
        /// Result of the last showMessages pass: false when any error message was raised, and false
        /// from construction until the first check.
        /// </summary>
        public bool IsValid { get; private set; }

        /// <summary>
        /// Exchanges all positions as a 16-slot array keyed by engine slot rather than by
        /// Flanges_type. Slots 0 to 3 are bottom_1 to bottom_4, 4 to 7 are top_1 to top_4, 8 is
        /// bottom_left, 9 is top_left, 12 is bottom_right and 13 is top_right. Slots 10, 11, 14 and
        /// 15 are always 0. A stored top_left of 200, for example, is read from and written to slot
        /// 9.
        /// </summary>
        public int[] FlangesPattern
        {
            set {
                // Without an engine, unitSetup has not run and there is no visibility to apply, so
                // the value is dropped. A null array is dropped the same way.
                if ((value == null) || (this.engine == null)) return;
                // The array must have exactly 16 entries, twelve positions plus four spare slots;
                // any other length is dropped without a message.
                if (value.Length != this.flanges_size.Length + 4) return;

                // Every entry must be a Flanges_codes value, because the colour lookup below uses
                // Array.IndexOf on that table. Any exception in this block ends the setter in the
                // empty catch and skips the remaining steps, including checkCompatibility.
                try
                {
                    // Clearing first means that if a later step in the block fails, no stale
                    // messages from the previous pattern remain.
                    this.messages.Clear();

                    // Must be zero among all the hidden flanges
                    for (int i = 0; i < this.flanges_size.Length; i++)
                    {
                        // The index skips two slots once i passes bottom_2, so i of 10 and 11 read
                        // slots 12 and 13, and slots 10 and 11 are never looked at. The loop only
                        // logs and changes nothing; the zeroing happens in the assignments that
                        // follow.
                        var index = (i > (int)Flanges_type.bottom_2) ? i + 2 : i;
                        if ((!this.flanges_visibility[i]) && (value[index] != 0))
                            Logger.WriteLine(string.Format("[FlangeConfigurator] inconsistency in Pattern.set for {0}: flange #{1} has value {2} instead of zero! Zeroing before proceed!", this.engine.CommercialCode, index, value[index]), true);
                    }

                    // Sets all the flanges for the selected unit
                    this.flanges_size[(int)Flanges_type.top_left] = this.flanges_visibility[(int)Flanges_type.top_left] ? value[9] : 0;
                    // Each position takes its slot from the incoming array only if unitSetup made
                    // it visible, and 0 otherwise, which clears a hidden position whatever the
                    // caller sent. This also replaces any presets unitSetup made, such as a
                    // Flange_200 on top_left.
                    this.flanges_size[(int)Flanges_type.top_1] = this.flanges_visibility[(int)Flanges_type.top_1] ? value[4] : 0;
                    this.flanges_size[(int)Flanges_type.top_2] = this.flanges_visibility[(int)Flanges_type.top_2] ? value[5] : 0;
                    this.flanges_size[(int)Flanges_type.top_3] = this.flanges_visibility[(int)Flanges_type.top_3] ? value[6] : 0;
                    this.flanges_size[(int)Flanges_type.top_4] = this.flanges_visibility[(int)Flanges_type.top_4] ? value[7] : 0;
                    this.flanges_size[(int)Flanges_type.top_right] = this.flanges_visibility[(int)Flanges_type.top_right] ? value[13] : 0;
                    this.flanges_size[(int)Flanges_type.bottom_right] = this.flanges_visibility[(int)Flanges_type.bottom_right] ? value[12] : 0;
                    this.flanges_size[(int)Flanges_type.bottom_4] = this.flanges_visibility[(int)Flanges_type.bottom_4] ? value[3] : 0;
                    this.flanges_size[(int)Flanges_type.bottom_3] = this.flanges_visibility[(int)Flanges_type.bottom_3] ? value[2] : 0;
                    this.flanges_size[(int)Flanges_type.bottom_2] = this.flanges_visibility[(int)Flanges_type.bottom_2] ? value[1] : 0;
                    this.flanges_size[(int)Flanges_type.bottom_1] = this.flanges_visibility[(int)Flanges_type.bottom_1] ? value[0] : 0;
                    this.flanges_size[(int)Flanges_type.bottom_left] = this.flanges_visibility[(int)Flanges_type.bottom_left] ? value[8] : 0;

                    // Refreshes both the stored colours and the panels from the new codes.
                    // Array.IndexOf turns a code into its legend index; code 125, for example,
                    // gives index 3 and MistyRose.
                    foreach (var i in Enum.GetValues(typeof(Flanges_type)))
                    {
                        this.flanges_color[(int)i] = Flanges_colors[Array.IndexOf(Flanges_codes, this.flanges_size[(int)i])];
                        this.flanges_controls[(int)i].BackColor = Flanges_colors[Array.IndexOf(Flanges_codes, this.flanges_size[(int)i])];
                    }

                    // Validates the new pattern, which also refreshes messages, IsValid and
                    // ConfigurationBitmap and may raise ItemChanged.
                    this.checkCompatibility();
                }
                catch { }
            }
            // Builds the same 16-slot layout the setter reads, with hidden positions and the four
            // spare slots reported as 0. A value read here can therefore be passed back to the
            // setter unchanged while the visibility stays the same.
            get
            {
                // Only logs; the pattern below applies its own visibility test.
                for (int i = 0; i < Flanges_sizes.Length; i++)
                {
                    if ((!this.flanges_visibility[i]) && (this.flanges_size[i] != 0))
                        Logger.WriteLine(string.Format("[FlangeConfigurator] inconsistency in Pattern.get for {0}: flange #{1} has value {2} instead of zero! Zeroing before proceed!", this.engine.CommercialCode, i, this.flanges_size[i]), true);
                }

                int[] pattern = new int[] {
                    this.flanges_visibility[(int)Flanges_type.bottom_1]      ? this.flanges_size[(int)Flanges_type.bottom_1]      : 0,
                    this.flanges_visibility[(int)Flanges_type.bottom_2]      ? this.flanges_size[(int)Flanges_type.bottom_2]      : 0,
                    this.flanges_visibility[(int)Flanges_type.bottom_3]      ? this.flanges_size[(int)Flanges_type.bottom_3]      : 0,
                    this.flanges_visibility[(int)Flanges_type.bottom_4]      ? this.flanges_size[(int)Flanges_type.bottom_4]      : 0,
                    this.flanges_visibility[(int)Flanges_type.top_1]         ? this.flanges_size[(int)Flanges_type.top_1]         : 0,
                    this.flanges_visibility[(int)Flanges_type.top_2]         ? this.flanges_size[(int)Flanges_type.top_2]         : 0,
                    this.flanges_visibility[(int)Flanges_type.top_3]         ? this.flanges_size[(int)Flanges_type.top_3]         : 0,
                    this.flanges_visibility[(int)Flanges_type.top_4]         ? this.flanges_size[(int)Flanges_type.top_4]         : 0,
                    this.flanges_visibility[(int)Flanges_type.bottom_left]   ? this.flanges_size[(int)Flanges_type.bottom_left]   : 0,
                    this.flanges_visibility[(int)Flanges_type.top_left]      ? this.flanges_size[(int)Flanges_type.top_left]      : 0,
                    0,
                    0,
                    this.flanges_visibility[(int)Flanges_type.bottom_right]  ? this.flanges_size[(int)Flanges_type.bottom_right]  : 0,
                    this.flanges_visibility[(int)Flanges_type.top_right]     ? this.flanges_size[(int)Flanges_type.top_right]     : 0,
                    0,
                    0
                };
                return pattern;
            }
        }

        /// <summary>
        /// Delivery row only: six entries in the order top_1 to top_4, top_left, top_right, with
        /// hidden positions read as 0.
        /// </summary>
        public int[] DeliveryFlangesPattern
        {
            get {
                for (int i = 0; i < this.flanges_size.Length; i++)
                {
                    if ((!this.flanges_visibility[i]) && (this.flanges_size[i] != 0))
                        Logger.WriteLine(string.Format("[FlangeConfigurator] inconsistency in Pattern.get for {0}: flange #{1} has value {2} instead of zero! Zeroing before proceed!", this.engine.CommercialCode, i, this.flanges_size[i]), true);
                }

                int[] pattern = new int[] {
                    this.flanges_visibility[(int)Flanges_type.top_1]         ? this.flanges_size[(int)Flanges_type.top_1]         : 0,
                    this.flanges_visibility[(int)Flanges_type.top_2]         ? this.flanges_size[(int)Flanges_type.top_2]         : 0,
                    this.flanges_visibility[(int)Flanges_type.top_3]         ? this.flanges_size[(int)Flanges_type.top_3]         : 0,
                    this.flanges_visibility[(int)Flanges_type.top_4]         ? this.flanges_size[(int)Flanges_type.top_4]         : 0,
                    this.flanges_visibility[(int)Flanges_type.top_left]      ? this.flanges_size[(int)Flanges_type.top_left]      : 0,
                    this.flanges_visibility[(int)Flanges_type.top_right]     ? this.flanges_size[(int)Flanges_type.top_right]     : 0
                };
                return pattern;
            }
        }
        /// <summary>
        /// Suction row only: six entries in the order bottom_1 to bottom_4, bottom_left,
        /// bottom_right, with hidden positions read as 0.
        /// </summary>
        public int[] SuctionFlangesPattern
        {
            get {
                for (int i = 0; i < this.flanges_size.Length; i++)
                {
                    if ((!this.flanges_visibility[i]) && (this.flanges_size[i] != 0))
                        Logger.WriteLine(string.Format("[FlangeConfigurator] inconsistency in Pattern.get for {0}: flange #{1} has value {2} instead of zero! Zeroing before proceed!", this.engine.CommercialCode, i, this.flanges_size[i]), true);
                }

                int[] pattern = new int[] {
                    this.flanges_visibility[(int)Flanges_type.bottom_1]      ? this.flanges_size[(int)Flanges_type.bottom_1]      : 0,
                    this.flanges_visibility[(int)Flanges_type.bottom_2]      ? this.flanges_size[(int)Flanges_type.bottom_2]      : 0,
                    this.flanges_visibility[(int)Flanges_type.bottom_3]      ? this.flanges_size[(int)Flanges_type.bottom_3]      : 0,
                    this.flanges_visibility[(int)Flanges_type.bottom_4]      ? this.flanges_size[(int)Flanges_type.bottom_4]      : 0,
                    this.flanges_visibility[(int)Flanges_type.bottom_left]   ? this.flanges_size[(int)Flanges_type.bottom_left]   : 0,
                    this.flanges_visibility[(int)Flanges_type.bottom_right]  ? this.flanges_size[(int)Flanges_type.bottom_right]  : 0
                };
                return pattern;
            }
        }

        /// <summary>
        /// Counts top-row positions, indexes 0 to 5, holding a large choice: Flange_200, Flange_160
        /// or Aperture_200, which are codes 200, 160 and 2. These are the codes FlangeDescription
        /// labels with the recycle resources. For example, top_left at 200 and top_2 at 160 with
        /// the rest closed gives 2.
        /// </summary>
        public int DeliveryRecycles
        {
            get
            {
                var test = this.flanges_size.Take(6).Where(o => { return o == Flanges_codes[1] || o == Flanges_codes[2] || o == Flanges_codes[5]; });
                return test.Count();
            }
        }
        /// <summary>
        /// Same count for the bottom row, indexes 6 to 11.
        /// </summary>
        public int SuctionRecycles
        {
            get
            {
                var test = this.flanges_size.Skip(6).Where(o => { return o == Flanges_codes[1] || o == Flanges_codes[2] || o == Flanges_codes[5]; });
                return test.Count();
            }
        }
        /// <summary>
        /// Number of top inline positions, top_1 to top_4, whose panels are currently visible. For
        /// a size 4 or 5 unit, where top_4 is hidden, this is 3.
        /// </summary>
        public int MaxInlineFlanges
        {
            get
            {
                return this.flanges_controls.Skip(1).Take(4).Where(o => { return o.Visible == true; }).Count();                
            }
        }

        /// <summary>
        /// Returns the live list, not a copy. The next check clears and refills it, so callers that
        /// keep entries should copy them first.
        /// </summary>
        public List<MessageType> Messages {
            get {
                return this.messages;
            }
        }

        /// <summary>
        /// Picture of panelUnit that saveBitmap renders after each check; it stays null until the
        /// first check runs.
        /// </summary>
        public Bitmap ConfigurationBitmap { get; private set; }

        /// <summary>
        /// Maps a stored code, not a diameter, to localized text from the configurator resources.
        /// The flange and aperture cases pick a resource by kind and insert the diameter from
        /// Flanges_sizes through FormatFlangeDescription. Code 2, for example, uses
        /// Flanges_OpeningForRecycle with 200 formatted in mm or inches. Code 0 returns the closed
        /// text and any other value returns null. A null language is passed on to Common.ResX
        /// unchanged.
        /// </summary>
        public string FlangeDescription(int flange_size, string language = null)
        {
            switch (flange_size)
            {
                case 200:
                    return string.Format(Common.ResX(zentaVio.Generic.ResourceManagers.CONFIGURATOR, "Flanges_FlangeForRecycle", language), this.FormatFlangeDescription(FlangeConfigurator.Flanges_sizes[(int)FlangeConfigurator.Flanges_legend.Flange_200]));
                case 160:
                    return string.Format(Common.ResX(zentaVio.Generic.ResourceManagers.CONFIGURATOR, "Flanges_FlangeForRecycle", language), this.FormatFlangeDescription(FlangeConfigurator.Flanges_sizes[(int)FlangeConfigurator.Flanges_legend.Flange_160]));
                case 125:
					return string.Format(Common.ResX(zentaVio.Generic.ResourceManagers.CONFIGURATOR, "Flanges_FlangeForFresh", language), this.FormatFlangeDescription(FlangeConfigurator.Flanges_sizes[(int)FlangeConfigurator.Flanges_legend.Flange_125]));
                case 100:
					return string.Format(Common.ResX(zentaVio.Generic.ResourceManagers.CONFIGURATOR, "Flanges_FlangeForFresh", language), this.FormatFlangeDescription(FlangeConfigurator.Flanges_sizes[(int)FlangeConfigurator.Flanges_legend.Flange_100]));
                case 2:
					return string.Format(Common.ResX(zentaVio.Generic.ResourceManagers.CONFIGURATOR, "Flanges_OpeningForRecycle", language), this.FormatFlangeDescription(FlangeConfigurator.Flanges_sizes[(int)FlangeConfigurator.Flanges_legend.Aperture_200]));
                case 1:
                    return string.Format(Common.ResX(zentaVio.Generic.ResourceManagers.CONFIGURATOR, "Flanges_OpeningForFresh", language), this.FormatFlangeDescription(FlangeConfigurator.Flanges_sizes[(int)FlangeConfigurator.Flanges_legend.Aperture_125]));
                case 0:
					return Common.ResX(zentaVio.Generic.ResourceManagers.CONFIGURATOR, "Flanges_Closed", language);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Stores the engine and rebuilds the layout, but only for unit codes starting with FCY.
        /// Other units still replace the engine, yet leave the previous layout, choices and
        /// messages as they were. A null engine is ignored entirely.
        /// </summary>
        public void UpdateUnit(ConfigEngine configEngine)
        {
            if (configEngine == null) return;
            this.engine = configEngine;

            if (this.engine.UnitCode.StartsWith("FCY"))
            {
                // When IsSizeGreaterThan("5") holds for a U version, the method returns before
                // unitSetup. The control then keeps showing the previous unit even though engine
                // already points to the new one.
                if (this.engine.IsSizeGreaterThan("5") && this.engine.IsValue("version", "U")) // No flanges for FCY U V6 and upper
                {
                    return;
                }

                // Electric connections
                this.electricConnections = ConnectionPositions.Right;
                // Setup R or G puts electric connections on the left, and setup L or G puts water
                // connections on the left. So G gives both on the left, R gives electric left and
                // water right, L gives electric right and water left, and any other setup leaves
                // both on the right.
                if (this.engine.IsValue("setup", "R") || this.engine.IsValue("setup", "G")) this.electricConnections = ConnectionPositions.Left;

                // Water connections
                this.waterConnections = ConnectionPositions.Right;
                if (this.engine.IsValue("setup", "L") || this.engine.IsValue("setup", "G")) this.waterConnections = ConnectionPositions.Left;

                this.unitSetup();
            }
        }

        #endregion

        #region Delivery/Suction flanges setup

        /// <summary>
        /// Rebuilds the view for the current size and version. It resets every choice to closed,
        /// sizes the outline, moves the right-hand controls, chooses visible positions and presets,
        /// limits each menu, then shows and validates the result. The switch key joins the size and
        /// version keys, so size 4 with version C gives "4 C".
        /// </summary>
        private void unitSetup()
        {
            string current = string.Format("{0} {1}", this.engine.GetKey("size"), this.engine.GetKey("version"));

            // Cleared here so that the default case, which returns before any check, leaves no
            // messages from the previous unit.
            this.messages.Clear();

            // Reset visible colors
            this.flanges_color = this.flanges_color.ToList().ConvertAll(o => { return Color.White; }).ToArray();
            // All choices go back to closed and white before presets are applied, so a unit change
            // never carries choices over from the previous unit.
            this.flanges_size = this.flanges_size.ToList().ConvertAll(o => { return 0; }).ToArray();

            // Hiding/showing electric and water connections
            this.sce_left.Visible = (this.electricConnections == ConnectionPositions.Left);
            // Only one control of each left/right pair is shown, on the side chosen in UpdateUnit.
            this.sce_right.Visible = (this.electricConnections == ConnectionPositions.Right);
            this.scw_left.Visible = (this.waterConnections == ConnectionPositions.Left);
            this.scw_right.Visible = (this.waterConnections == ConnectionPositions.Right);

            switch (current)
            {
                // Sizes 2 and 3 narrow the outline to 207 pixels. Right-side controls move to the
                // outline's right edge minus one pixel so their border overlaps it: with the
                // designer Left of 75, X becomes 75 + 317 - 110 - 1 = 281.
                case "2 C":
                case "3 C":
                    this.unit_delivery.Size = new Size(207, this.unit_delivery.Height);
                    this.unit_suction.Size = new Size(207, UNIT_HEIGHT_C);

                    // Electric connections
                    this.sce_right.Location = new System.Drawing.Point(this.unit_delivery.Left + UNIT_WIDTH - UNIT_WIDTH_DIFF - 1, this.sce_right.Top);

                    // Water connections
                    this.scw_right.Location = new System.Drawing.Point(this.unit_delivery.Left + UNIT_WIDTH - UNIT_WIDTH_DIFF - 1, this.scw_right.Top);

                    // Delivery/Suction primary
                    this.flanges_controls[(int)Flanges_type.top_right].Location = new System.Drawing.Point(this.unit_delivery.Left + UNIT_WIDTH - UNIT_WIDTH_DIFF - 1, this.flanges_controls[(int)Flanges_type.top_right].Top);
                    this.flanges_controls[(int)Flanges_type.bottom_right].Location = new System.Drawing.Point(this.unit_delivery.Left + UNIT_WIDTH - UNIT_WIDTH_DIFF - 1, this.flanges_controls[(int)Flanges_type.bottom_right].Top);

                    // Delivery/Suction flanges
                    this.flanges_controls[(int)Flanges_type.bottom_2].Location = new System.Drawing.Point(this.flanges_controls[(int)Flanges_type.bottom_2].Location.X, this.unit_suction.Location.Y + this.unit_suction.Size.Height - 1);
                    // The four bottom inline flanges hang one pixel into the lower edge of the
                    // suction outline. For a C unit with the designer Top of 196, that puts them
                    // at 196 + 20 - 1 = 215.
                    this.flanges_controls[(int)Flanges_type.bottom_3].Location = new System.Drawing.Point(this.flanges_controls[(int)Flanges_type.bottom_3].Location.X, this.unit_suction.Location.Y + this.unit_suction.Size.Height - 1);
                    this.flanges_controls[(int)Flanges_type.bottom_4].Location = new System.Drawing.Point(this.flanges_controls[(int)Flanges_type.bottom_4].Location.X, this.unit_suction.Location.Y + this.unit_suction.Size.Height - 1);
                    this.flanges_controls[(int)Flanges_type.bottom_1].Location = new System.Drawing.Point(this.flanges_controls[(int)Flanges_type.bottom_1].Location.X, this.unit_suction.Location.Y + this.unit_suction.Size.Height - 1);

                    // Starts from all positions visible and hides the ones this size lacks. For
                    // sizes 2 and 3 C, that leaves top_left, top_1, top_2, top_right, bottom_2 and
                    // bottom_1. C units get no presets, so every position starts closed.
                    this.flanges_visibility = this.flanges_visibility.ToList().ConvertAll(o => { return true; }).ToArray();
                    this.flanges_visibility[(int)Flanges_type.top_3] = false;
                    this.flanges_visibility[(int)Flanges_type.top_4] = false;
                    this.flanges_visibility[(int)Flanges_type.bottom_right] = false;
                    this.flanges_visibility[(int)Flanges_type.bottom_3] = false;
                    this.flanges_visibility[(int)Flanges_type.bottom_4] = false;
                    this.flanges_visibility[(int)Flanges_type.bottom_left] = false;

                    break;
                // Sizes 4 and 5 keep the designer width, so right-side controls land at 75 + 317 -
                // 1 = 391, the designer X.
                case "4 C":
                case "5 C":
                    this.unit_delivery.Size = new Size(UNIT_WIDTH, this.unit_delivery.Height);
                    this.unit_suction.Size = new Size(UNIT_WIDTH, UNIT_HEIGHT_C);

                    // Electric connections
                    this.sce_right.Location = new System.Drawing.Point(this.unit_delivery.Left + UNIT_WIDTH - 1, this.sce_right.Top);

                    // Water connections
                    this.scw_right.Location = new System.Drawing.Point(this.unit_delivery.Left + UNIT_WIDTH - 1, this.scw_right.Top);

                    // Delivery/Suction primary
                    this.flanges_controls[(int)Flanges_type.top_right].Location = new System.Drawing.Point(this.unit_delivery.Left + UNIT_WIDTH - 1, this.flanges_controls[(int)Flanges_type.top_right].Top);
                    this.flanges_controls[(int)Flanges_type.bottom_right].Location = new System.Drawing.Point(this.unit_delivery.Left + UNIT_WIDTH - 1, this.flanges_controls[(int)Flanges_type.bottom_right].Top);

                    // Delivery/Suction flanges
                    this.flanges_controls[(int)Flanges_type.bottom_2].Location = new System.Drawing.Point(this.flanges_controls[(int)Flanges_type.bottom_2].Location.X, this.unit_suction.Location.Y + this.unit_suction.Size.Height - 1);
                    this.flanges_controls[(int)Flanges_type.bottom_3].Location = new System.Drawing.Point(this.flanges_controls[(int)Flanges_type.bottom_3].Location.X, this.unit_suction.Location.Y + this.unit_suction.Size.Height - 1);
                    this.flanges_controls[(int)Flanges_type.bottom_4].Location = new System.Drawing.Point(this.flanges_controls[(int)Flanges_type.bottom_4].Location.X, this.unit_suction.Location.Y + this.unit_suction.Size.Height - 1);
                    this.flanges_controls[(int)Flanges_type.bottom_1].Location = new System.Drawing.Point(this.flanges_controls[(int)Flanges_type.bottom_1].Location.X, this.unit_suction.Location.Y + this.unit_suction.Size.Height - 1);

                    // Hides top_4, bottom_4 and both bottom side positions, leaving three inline
                    // positions per row.
                    this.flanges_visibility = this.flanges_visibility.ToList().ConvertAll(o => { return true; }).ToArray();
                    this.flanges_visibility[(int)Flanges_type.top_4] = false;
                    this.flanges_visibility[(int)Flanges_type.bottom_right] = false;
                    this.flanges_visibility[(int)Flanges_type.bottom_4] = false;
                    this.flanges_visibility[(int)Flanges_type.bottom_left] = false;

                    break;
                // Sizes 6 and 7 widen the outline by 110 to 427 pixels, and the right-side
                // controls move to 75 + 427 - 1 = 501.
                case "6 C":
                case "7 C":
                    this.unit_delivery.Size = new Size(UNIT_WIDTH + UNIT_WIDTH_DIFF, this.unit_delivery.Height);
                    this.unit_suction.Size = new Size(UNIT_WIDTH + UNIT_WIDTH_DIFF, UNIT_HEIGHT_C);

                    // Electric connections
                    this.sce_right.Location = new System.Drawing.Point(this.unit_delivery.Left + UNIT_WIDTH + UNIT_WIDTH_DIFF - 1, this.sce_right.Top);

                    // Water connections
                    this.scw_right.Location = new System.Drawing.Point(this.unit_delivery.Left + UNIT_WIDTH + UNIT_WIDTH_DIFF - 1, this.scw_right.Top);

                    // Delivery/Suction primary
                    this.flanges_controls[(int)Flanges_type.top_right].Location = new System.Drawing.Point(this.unit_delivery.Left + UNIT_WIDTH + UNIT_WIDTH_DIFF - 1, this.flanges_controls[(int)Flanges_type.top_right].Top);
                    this.flanges_controls[(int)Flanges_type.bottom_right].Location = new System.Drawing.Point(this.unit_delivery.Left + UNIT_WIDTH + UNIT_WIDTH_DIFF - 1, this.flanges_controls[(int)Flanges_type.bottom_right].Top);

                    // Delivery/Suction flanges
                    this.flanges_controls[(int)Flanges_type.bottom_2].Location = new System.Drawing.Point(this.flanges_controls[(int)Flanges_type.bottom_2].Location.X, this.unit_suction.Location.Y + this.unit_suction.Size.Height - 1);
                    this.flanges_controls[(int)Flanges_type.bottom_3].Location = new System.Drawing.Point(this.flanges_controls[(int)Flanges_type.bottom_3].Location.X, this.unit_suction.Location.Y + this.unit_suction.Size.Height - 1);
                    this.flanges_controls[(int)Flanges_type.bottom_4].Location = new System.Drawing.Point(this.flanges_controls[(int)Flanges_type.bottom_4].Location.X, this.unit_suction.Location.Y + this.unit_suction.Size.Height - 1);
                    this.flanges_controls[(int)Flanges_type.bottom_1].Location = new System.Drawing.Point(this.flanges_controls[(int)Flanges_type.bottom_1].Location.X, this.unit_suction.Location.Y + this.unit_suction.Size.Height - 1);

                    // Every inline position is shown; only the two bottom side positions are
                    // hidden.
                    this.flanges_visibility = this.flanges_visibility.ToList().ConvertAll(o => { return true; }).ToArray();
                    this.flanges_visibility[(int)Flanges_type.bottom_right] = false;
                    this.flanges_visibility[(int)Flanges_type.bottom_left] = false;
                    break;
                // U versions use the taller 85-pixel suction outline, so the bottom inline flanges
                // land at 196 + 85 - 1 = 280, the designer Top.
                case "2 U":
                case "3 U":
                    this.unit_delivery.Size = new Size(207, this.unit_delivery.Height);
                    this.unit_suction.Size = new Size(207, UNIT_HEIGHT_U);
                    
                    // Electric connections
                    this.sce_right.Location = new System.Drawing.Point(this.unit_delivery.Left + UNIT_WIDTH - UNIT_WIDTH_DIFF - 1, this.sce_right.Top);

                    // Water connections
                    this.scw_right.Location = new System.Drawing.Point(this.unit_delivery.Left + UNIT_WIDTH - UNIT_WIDTH_DIFF - 1, this.scw_right.Top);

                    // Delivery/Suction primary
                    this.flanges_controls[(int)Flanges_type.top_right].Location = new System.Drawing.Point(this.unit_delivery.Left + UNIT_WIDTH - UNIT_WIDTH_DIFF - 1, this.flanges_controls[(int)Flanges_type.top_right].Top);
                    this.flanges_controls[(int)Flanges_type.bottom_right].Location = new System.Drawing.Point(this.unit_delivery.Left + UNIT_WIDTH - UNIT_WIDTH_DIFF - 1, this.flanges_controls[(int)Flanges_type.bottom_right].Top);

                    // Delivery/Suction flanges
                    this.flanges_controls[(int)Flanges_type.bottom_2].Location = new System.Drawing.Point(this.flanges_controls[(int)Flanges_type.bottom_2].Location.X, this.unit_suction.Location.Y + this.unit_suction.Size.Height - 1);
                    this.flanges_controls[(int)Flanges_type.bottom_3].Location = new System.Drawing.Point(this.flanges_controls[(int)Flanges_type.bottom_3].Location.X, this.unit_suction.Location.Y + this.unit_suction.Size.Height - 1);
                    this.flanges_controls[(int)Flanges_type.bottom_4].Location = new System.Drawing.Point(this.flanges_controls[(int)Flanges_type.bottom_4].Location.X, this.unit_suction.Location.Y + this.unit_suction.Size.Height - 1);
                    this.flanges_controls[(int)Flanges_type.bottom_1].Location = new System.Drawing.Point(this.flanges_controls[(int)Flanges_type.bottom_1].Location.X, this.unit_suction.Location.Y + this.unit_suction.Size.Height - 1);

                    // Unlike the C cases, every side position stays visible here, while top_3,
                    // top_4, bottom_3 and bottom_4 are hidden.
                    this.flanges_visibility = this.flanges_visibility.ToList().ConvertAll(o => { return true; }).ToArray();
                    this.flanges_visibility[(int)Flanges_type.top_3] = false;
                    this.flanges_visibility[(int)Flanges_type.top_4] = false;
                    this.flanges_visibility[(int)Flanges_type.bottom_3] = false;
                    this.flanges_visibility[(int)Flanges_type.bottom_4] = false;

                    // With filter G, the right side positions are preset to Aperture_200 and every
                    // inline position is hidden, leaving only the four side positions. The
                    // capacity step below then empties the menus of the right-hand ones.
                    if ((engine.IsValue("filter", "G")))
                    {
                        this.flanges_size[(int)Flanges_type.top_right] = Flanges_codes[(int)Flanges_legend.Aperture_200];
                        this.flanges_color[(int)Flanges_type.top_right] = Flanges_colors[(int)Flanges_legend.Aperture_200];
                        this.flanges_size[(int)Flanges_type.bottom_right] = Flanges_codes[(int)Flanges_legend.Aperture_200];
                        this.flanges_color[(int)Flanges_type.bottom_right] = Flanges_colors[(int)Flanges_legend.Aperture_200];

                        // Hides delivery/suction flanges
                        this.flanges_visibility[(int)Flanges_type.top_1] = false;
                        this.flanges_visibility[(int)Flanges_type.top_2] = false;
                        this.flanges_visibility[(int)Flanges_type.bottom_2] = false;
                        this.flanges_visibility[(int)Flanges_type.bottom_1] = false;
                    }
                    else if ((this.electricConnections == ConnectionPositions.Right) && (this.waterConnections == ConnectionPositions.Right))
                    {
                        // Delivery/Suction primary
                        this.flanges_size[(int)Flanges_type.top_left] = Flanges_codes[(int)Flanges_legend.Flange_200];
                        // When both connection kinds are on the right, the primary 200 flanges are
                        // preset on the left side positions; in every other case they go on the
                        // right side positions.
                        this.flanges_color[(int)Flanges_type.top_left] = Flanges_colors[(int)Flanges_legend.Flange_200];
                        this.flanges_size[(int)Flanges_type.bottom_left] = Flanges_codes[(int)Flanges_legend.Flange_200];
                        this.flanges_color[(int)Flanges_type.bottom_left] = Flanges_colors[(int)Flanges_legend.Flange_200];
                    }
                    else
                    {
                        // Delivery/Suction primary
                        this.flanges_size[(int)Flanges_type.top_right] = Flanges_codes[(int)Flanges_legend.Flange_200];
                        this.flanges_color[(int)Flanges_type.top_right] = Flanges_colors[(int)Flanges_legend.Flange_200];
                        this.flanges_size[(int)Flanges_type.bottom_right] = Flanges_codes[(int)Flanges_legend.Flange_200];
                        this.flanges_color[(int)Flanges_type.bottom_right] = Flanges_colors[(int)Flanges_legend.Flange_200];
                    }
                    break;
                // Same preset rule as sizes 2 and 3 but without the filter G branch; only top_4
                // and bottom_4 are hidden.
                case "4 U":
                case "5 U":
                    this.unit_delivery.Size = new Size(UNIT_WIDTH, this.unit_delivery.Height);
                    this.unit_suction.Size = new Size(UNIT_WIDTH, UNIT_HEIGHT_U);
                    
                    // Electric connections
                    this.sce_right.Location = new System.Drawing.Point(this.unit_delivery.Left + UNIT_WIDTH - 1, this.sce_right.Top);

                    // Water connections
                    this.scw_right.Location = new System.Drawing.Point(this.unit_delivery.Left + UNIT_WIDTH - 1, this.scw_right.Top);

                    // Delivery/Suction primary
                    this.flanges_controls[(int)Flanges_type.top_right].Location = new System.Drawing.Point(this.unit_delivery.Left + UNIT_WIDTH - 1, this.flanges_controls[(int)Flanges_type.top_right].Top);
                    this.flanges_controls[(int)Flanges_type.bottom_right].Location = new System.Drawing.Point(this.unit_delivery.Left + UNIT_WIDTH - 1, this.flanges_controls[(int)Flanges_type.bottom_right].Top);

                    // Delivery/Suction flanges
                    this.flanges_controls[(int)Flanges_type.bottom_2].Location = new System.Drawing.Point(this.flanges_controls[(int)Flanges_type.bottom_2].Location.X, this.unit_suction.Location.Y + this.unit_suction.Size.Height - 1);
                    this.flanges_controls[(int)Flanges_type.bottom_3].Location = new System.Drawing.Point(this.flanges_controls[(int)Flanges_type.bottom_3].Location.X, this.unit_suction.Location.Y + this.unit_suction.Size.Height - 1);
                    this.flanges_controls[(int)Flanges_type.bottom_4].Location = new System.Drawing.Point(this.flanges_controls[(int)Flanges_type.bottom_4].Location.X, this.unit_suction.Location.Y + this.unit_suction.Size.Height - 1);
                    this.flanges_controls[(int)Flanges_type.bottom_1].Location = new System.Drawing.Point(this.flanges_controls[(int)Flanges_type.bottom_1].Location.X, this.unit_suction.Location.Y + this.unit_suction.Size.Height - 1);

                    this.flanges_visibility = this.flanges_visibility.ToList().ConvertAll(o => { return true; }).ToArray();
                    this.flanges_visibility[(int)Flanges_type.top_4] = false;
                    this.flanges_visibility[(int)Flanges_type.bottom_4] = false;

                    if ((this.electricConnections == ConnectionPositions.Right) && (this.waterConnections == ConnectionPositions.Right))
                    {
                        // Delivery/Suction primary
                        this.flanges_size[(int)Flanges_type.top_left] = Flanges_codes[(int)Flanges_legend.Flange_200];
                        this.flanges_color[(int)Flanges_type.top_left] = Flanges_colors[(int)Flanges_legend.Flange_200];
                        this.flanges_size[(int)Flanges_type.bottom_left] = Flanges_codes[(int)Flanges_legend.Flange_200];
                        this.flanges_color[(int)Flanges_type.bottom_left] = Flanges_colors[(int)Flanges_legend.Flange_200];
                    }
                    else
                    {
                        // Delivery/Suction primary
                        this.flanges_size[(int)Flanges_type.top_right] = Flanges_codes[(int)Flanges_legend.Flange_200];
                        this.flanges_color[(int)Flanges_type.top_right] = Flanges_colors[(int)Flanges_legend.Flange_200];
                        this.flanges_size[(int)Flanges_type.bottom_right] = Flanges_codes[(int)Flanges_legend.Flange_200];
                        this.flanges_color[(int)Flanges_type.bottom_right] = Flanges_colors[(int)Flanges_legend.Flange_200];
                    }
                    break;
                // Any other combination returns after the reset. The panels keep their previous
                // visibility and colours while every stored choice is already 0, and no check
                // runs.
                default:
                    return;
            }

            // C units get a panel 60 pixels shorter, 269 instead of 329, which also sets the
            // height of the saved bitmap.
            if (this.engine.IsValue("version", "C")) this.panelUnit.Height = PANEL_UNIT - 60;
            else this.panelUnit.Height = PANEL_UNIT;

            // Menu filter indexed by Flanges_legend: entry n decides whether menu item n is shown.
            // The pattern true,true,true,false,false,true,false keeps closed, 200, 160 and the 200
            // aperture. The pattern true,false,false,true,true,false,true keeps closed, 125, 100
            // and the 125 aperture.
            bool[] capacities = new bool[Flanges_sizes.Length];

            // Only visible positions get a filter. The variable is not reset between positions, so
            // a position that no case below matches keeps the previous position's filter.
            for (int i = 0; i < this.flanges_controls.Length; i++)
            {
                if (this.flanges_visibility[i])
                {
                    // For C units, the inline top positions take only large choices and both top
                    // side positions only small ones. Bottom inline positions allow everything
                    // unless the size narrows them: bottom_2 on sizes 4 to 7 and bottom_3 on sizes
                    // 6 and 7.
                    if (this.engine.IsValue("version", "C"))
                    {
                        switch ((Flanges_type)i)
                        {
                            case Flanges_type.top_1:
                            case Flanges_type.top_2:
                            case Flanges_type.top_3:
                            case Flanges_type.top_4:
                                capacities = new bool[] { true, true, true, false, false, true, false };
                                break;
                            case Flanges_type.top_right:
                                capacities = new bool[] { true, false, false, true, true, false, true };
                                break;
                            case Flanges_type.bottom_1:
                                capacities = new bool[] { true, true, true, true, true, true, true };
                                break;
                            case Flanges_type.bottom_2:
                                switch (this.engine.GetKey("size"))
                                {
                                    case "2":
                                    case "3":
                                        capacities = new bool[] { true, true, true, true, true, true, true };
                                        break;
                                    case "4":
                                    case "5":
                                    case "6":
                                    case "7":
                                        capacities = new bool[] { true, true, true, false, false, true, false };
                                        break;
                                }
                                break;
                            case Flanges_type.bottom_3:
                                switch (this.engine.GetKey("size"))
                                {
                                    case "4":
                                    case "5":
                                        capacities = new bool[] { true, true, true, true, true, true, true };
                                        break;
                                    case "6":
                                    case "7":
                                        capacities = new bool[] { true, true, true, false, false, true, false };
                                        break;
                                }
                                break;
                            case Flanges_type.bottom_4:
                                capacities = new bool[] { true, true, true, true, true, true, true };
                                break;
                            case Flanges_type.top_left:
                                capacities = new bool[] { true, false, false, true, true, false, true };
                                break;
                        }
                    }
                    else
                    {
                        // For U units, the second inline position of each row is limited to large
                        // choices on sizes 4 and 5, and every other position allows all choices.
                        if ((Flanges_type)i == Flanges_type.top_2 || (Flanges_type)i == Flanges_type.bottom_2)
                            switch (this.engine.GetKey("size"))
                            {
                                case "2":
                                case "3":
                                    capacities = new bool[] { true, true, true, true, true, true, true };
                                    break;
                                case "4":
                                case "5":
                                    capacities = new bool[] { true, true, true, false, false, true, false };
                                    break;
                            }
                        else capacities = new bool[] { true, true, true, true, true, true, true };

                        // Filter G keeps only small choices on the left side positions and hides
                        // every menu item on the others. This leaves the preset right-hand
                        // apertures with no alternatives to pick.
                        if (this.engine.IsValue("filter", "G"))
                        {
                            if ((Flanges_type)i == Flanges_type.top_left || (Flanges_type)i == Flanges_type.bottom_left)
                                capacities = new bool[] { true, false, false, true, true, false, true };
                            else capacities = capacities.ToList().ConvertAll(o => { return false; }).ToArray();
                        }
                    }

                    // Relies on the menus that createContextMenu built in the constructor.
                    this.setContextMenuItemsAvailability(i, capacities);
                }
            }

            // Visibility must reach the controls before the check, because the C rules count
            // visible panels.
            this.updateVisibility();
            this.checkCompatibility();
        }

        /// <summary>
        /// Pushes flanges_visibility and flanges_color onto the twelve panels, by index.
        /// </summary>
        private void updateVisibility()
        {
            for (int i = 0; i < this.flanges_visibility.Length; i++)
            {
                this.flanges_controls[i].Visible = this.flanges_visibility[i];
                this.flanges_controls[i].BackColor = this.flanges_color[i];
            }
        }

        /// <summary>
        /// Renders panelUnit into ConfigurationBitmap. For a C unit of size 3 or less where each
        /// row has exactly one of its two inline positions filled, it first hides the empty panel
        /// and slides the filled one by FLUSH_MONO_FLANGES toward the centre. It then draws and
        /// undoes exactly those moves, so the on-screen layout is unchanged.
        /// </summary>
        private void saveBitmap()
        {
            bool flushing = false;

            if ((this.engine.IsValue("version", "C")) && this.engine.IsSizeEqualToOrLessThan("3"))
            {
                // Exclusive-or test: true when exactly one of bottom_1 and bottom_2 is non-zero.
                // The top pair must pass the same test before the picture is adjusted.
                if ((this.flanges_size[(int)Flanges_type.bottom_1] != 0 && this.flanges_size[(int)Flanges_type.bottom_2] == 0) ||
                   (this.flanges_size[(int)Flanges_type.bottom_1] == 0 && this.flanges_size[(int)Flanges_type.bottom_2] != 0))
                {
                    if ((this.flanges_size[(int)Flanges_type.top_1] != 0 && this.flanges_size[(int)Flanges_type.top_2] == 0) ||
                        (this.flanges_size[(int)Flanges_type.top_1] == 0 && this.flanges_size[(int)Flanges_type.top_2] != 0))
                    {
                        flushing = true;
                        // bottom_1 sits left of bottom_2. An empty bottom_1 therefore moves the
                        // filled bottom_2 left, and an empty bottom_2 moves bottom_1 right; the
                        // top pair follows the same rule.
                        if (this.flanges_size[(int)Flanges_type.bottom_1] == 0)
                        {
                            this.fl_bottom_1.Visible = false;
                            this.fl_bottom_2.Left -= FLUSH_MONO_FLANGES;
                        }
                        else
                        {
                            this.fl_bottom_2.Visible = false;
                            this.fl_bottom_1.Left += FLUSH_MONO_FLANGES;
                        }
                        if (this.flanges_size[(int)Flanges_type.top_1] == 0)
                        {
                            this.fl_top_1.Visible = false;
                            this.fl_top_2.Left -= FLUSH_MONO_FLANGES;
                        }
                        else
                        {
                            this.fl_top_2.Visible = false;
                            this.fl_top_1.Left += FLUSH_MONO_FLANGES;
                        }
                    }
                }
            }

            Bitmap bitmap = new Bitmap(this.panelUnit.Width, this.panelUnit.Height);
            // Changes only the DPI stored with the image; the pixel size stays that of the panel.
            bitmap.SetResolution(144, 144);
            this.panelUnit.DrawToBitmap(bitmap, new Rectangle(0, 0, this.panelUnit.Width, this.panelUnit.Height));
            this.ConfigurationBitmap = bitmap;

            // Repeats the same condition and reads the unchanged flanges_size, so each move made
            // above is reversed by its mirror here.
            if ((this.engine.IsValue("version", "C")) && this.engine.IsSizeEqualToOrLessThan("3"))
                if (flushing)
                {
                    if (this.flanges_size[(int)Flanges_type.bottom_1] == 0)
                    {
                        this.fl_bottom_1.Visible = true;
                        this.fl_bottom_2.Left += FLUSH_MONO_FLANGES;
                    }
                    else
                    {
                        this.fl_bottom_2.Visible = true;
                        this.fl_bottom_1.Left -= FLUSH_MONO_FLANGES;
                    }
                    if (this.flanges_size[(int)Flanges_type.top_1] == 0)
                    {
                        this.fl_top_1.Visible = true;
                        this.fl_top_2.Left += FLUSH_MONO_FLANGES;
                    }
                    else
                    {
                        this.fl_top_2.Visible = true;
                        this.fl_top_1.Left -= FLUSH_MONO_FLANGES;
                    }
                }
        }

        #endregion

        #region ContextMenu Events

        /// <summary>
        /// Gives each flange panel its own menu of seven items in Flanges_legend order, each
        /// showing a description and a colour swatch. The strip's Name holds the position index and
        /// each item's Name its legend index. MenuItem_Click parses both back, and
        /// setContextMenuItemsAvailability relies on item i matching legend index i.
        /// </summary>
        private void createContextMenu()
        {
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime) return;

            for (int i = 0; i < this.flanges_controls.Length; i++)
            {
                ContextMenuStrip m = new ContextMenuStrip();

                ToolStripMenuItem item = new ToolStripMenuItem(this.FlangeDescription(Flanges_codes[(int)Flanges_legend.Empty]), this.CreateFlangeBox(Flanges_legend.Empty));
                item.Name = ((int)Flanges_legend.Empty).ToString();
                item.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                item.Click += new EventHandler(MenuItem_Click);
                m.Items.Add(item);

                item = new ToolStripMenuItem(this.FlangeDescription(Flanges_codes[(int)Flanges_legend.Flange_200]), this.CreateFlangeBox(Flanges_legend.Flange_200));
                item.Name = ((int)Flanges_legend.Flange_200).ToString();
                item.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                item.Click += new EventHandler(MenuItem_Click);
                m.Items.Add(item);

                item = new ToolStripMenuItem(this.FlangeDescription(Flanges_codes[(int)Flanges_legend.Flange_160]), this.CreateFlangeBox(Flanges_legend.Flange_160));
                item.Name = ((int)Flanges_legend.Flange_160).ToString();
                item.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                item.Click += new EventHandler(MenuItem_Click);
                m.Items.Add(item);

                item = new ToolStripMenuItem(this.FlangeDescription(Flanges_codes[(int)Flanges_legend.Flange_125]), this.CreateFlangeBox(Flanges_legend.Flange_125));
                item.Name = ((int)Flanges_legend.Flange_125).ToString();
                item.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                item.Click += new EventHandler(MenuItem_Click);
                m.Items.Add(item);

                item = new ToolStripMenuItem(this.FlangeDescription(Flanges_codes[(int)Flanges_legend.Flange_100]), this.CreateFlangeBox(Flanges_legend.Flange_100));
                item.Name = ((int)Flanges_legend.Flange_100).ToString();
                item.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                item.Click += new EventHandler(MenuItem_Click);
                m.Items.Add(item);

                item = new ToolStripMenuItem(this.FlangeDescription(Flanges_codes[(int)Flanges_legend.Aperture_200]), this.CreateFlangeBox(Flanges_legend.Aperture_200));
                item.Name = ((int)Flanges_legend.Aperture_200).ToString();
                item.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                item.Click += new EventHandler(MenuItem_Click);
                m.Items.Add(item);

                item = new ToolStripMenuItem(this.FlangeDescription(Flanges_codes[(int)Flanges_legend.Aperture_125]), this.CreateFlangeBox(Flanges_legend.Aperture_125));
                item.Name = ((int)Flanges_legend.Aperture_125).ToString();
                item.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                item.Click += new EventHandler(MenuItem_Click);
                m.Items.Add(item);

                m.Name = i.ToString();
                this.flanges_controls[i].ContextMenuStrip = m;
            }
        }

        /// <summary>
        /// Draws a 16 by 16 swatch in the choice's colour with a one-pixel black frame. The frame
        /// is drawn with width - 1 and height - 1 because DrawRectangle covers one pixel beyond the
        /// size it is given.
        /// </summary>
        private Bitmap CreateFlangeBox(Flanges_legend type)
        {
            Bitmap bitmap = new Bitmap(16, 16);

            Graphics graphics = Graphics.FromImage(bitmap);
            graphics.FillRectangle(new SolidBrush(Flanges_colors[(int)type]), 0, 0, bitmap.Width, bitmap.Height);
            graphics.DrawRectangle(new Pen(Color.Black), 0, 0, bitmap.Width - 1, bitmap.Height - 1);

            return bitmap;
        }

        /// <summary>
        /// Formats a diameter given in millimetres: the number with the mm unit when the session
        /// uses metric lengths, otherwise the value converted to inches with the inch unit.
        /// </summary>
        private string FormatFlangeDescription(int flangeSize)
        {
            if (zentaVio.MySession.Current.AppSystem.IsMetricLength()) return flangeSize.ToString() + " " + valnoLio.Selection.MSU_mm;
            else return (zentaVio.Generic.ConvertTo(flangeSize, UnitsConversion.Unit.Length.Millimeter, UnitsConversion.Unit.Length.Inch).Value.ToString() + " " + valnoLio.Selection.MSU_inch);
        }

        /// <summary>
        /// Shows or hides menu item i according to availability[i]. The array needs at least as
        /// many entries as the menu has items, which is seven.
        /// </summary>
        private void setContextMenuItemsAvailability(int controlIndex, bool[] availability)
        {
            for (int i = 0; i < this.flanges_controls[controlIndex].ContextMenuStrip.Items.Count; i++)
                this.flanges_controls[controlIndex].ContextMenuStrip.Items[i].Visible = availability[i];
        }

        /// <summary>
        /// The clicked item's Owner is the strip built in createContextMenu, so the strip's Name
        /// gives the position and the item's Name the legend index. Choosing the 125 flange on
        /// strip 9 (bottom_2), for example, stores code 125 at flanges_size[9], paints the panel
        /// MistyRose and re-runs the checks.
        /// </summary>
        private void MenuItem_Click(object sender, EventArgs e)
        {
            ToolStripItem item = (ToolStripItem)sender;
            int fl_position = Int32.Parse(((ContextMenuStrip)item.Owner).Name);
            int fl_type = Int32.Parse(item.Name);
            this.flanges_size[fl_position] = Flanges_codes[fl_type];
            this.flanges_controls[fl_position].BackColor = Flanges_colors[fl_type];
            this.checkCompatibility();
        }

        #endregion

        #region Flanges Events

        /// <summary>
        /// Opens the panel's menu on any mouse button, not just the right one, at the click point
        /// converted to screen coordinates.
        /// </summary>
        private void Flange_MouseClick(object sender, MouseEventArgs e)
        {
            Control c = (Control)sender;
            c.ContextMenuStrip.Show(c.PointToScreen(e.Location));
        }

        /// <summary>
        /// The label docks to fill its panel at 0,0, so coordinates relative to the label match the
        /// panel's, and the parent's PointToScreen places the menu under the cursor.
        /// </summary>
        private void FlangeLabel_MouseClick(object sender, MouseEventArgs e)
        {
            Control c = ((Control)sender).Parent;
            c.ContextMenuStrip.Show(c.PointToScreen(e.Location));
        }

        #endregion

        #region Intelligence

        /// <summary>
        /// Validates the stored choices, rebuilds messages, then calls showMessages and saveBitmap,
        /// so every change path ends here. Large choices are Flange_200, Flange_160 and
        /// Aperture_200; small ones are Flange_125, Flange_100 and Aperture_125. C units are judged
        /// on the inline positions of each row, while U units are judged on whole rows plus a ban
        /// on inline choices. The same message can be added more than once, and each copy is shown.
        /// </summary>
        private void checkCompatibility()
        {
            this.messages.Clear();

            // Small choices are counted over all twelve positions. Two or more anywhere raise
            // TooMuchAirIntake; for example, a 125 flange on top and a 125 aperture on the bottom.
            int primaryAirIntakes = 0;
            for (int i = 0; i < this.flanges_size.Length; i++)
                if ((this.flanges_size[i] == Flanges_codes[(int)Flanges_legend.Aperture_125]) || 
                    (this.flanges_size[i] == Flanges_codes[(int)Flanges_legend.Flange_100]) ||
                    (this.flanges_size[i] == Flanges_codes[(int)Flanges_legend.Flange_125]))
                    primaryAirIntakes += 1;
            if (primaryAirIntakes > 1) this.messages.Add(new MessageType { Message = Flanges_messages.TooMuchAirIntake });

            if (this.engine.IsValue("version", "C"))
            {
                #region Suction side

                // For C units the suction side covers the bottom inline indexes 7 to 10, bottom_4
                // to bottom_1.
                int se_first = ((int)Flanges_type.bottom_4);
                int se_last = ((int)Flanges_type.bottom_1);

                int se_counter = 0;
                int se_biggest = 0;
                // Stays true while every large suction choice is a 200 flange or a 200 aperture; a
                // single 160 flange makes it false. With no large choice at all, it stays true.
                bool se_flops_first = true;

                // Counts small choices on the bottom inline positions; several rules below apply
                // only when it is 0.
                int se_ip_counter = 0;

                // Number of visible bottom inline panels, which the all-but-one rules measure
                // against: 2, 3 or 4 for sizes 2-3, 4-5 and 6-7.
                int sde_size = this.flanges_controls.Skip((int)Flanges_type.bottom_4).Take(4).Where(o => { return o.Visible == true; }).Count();

                #endregion

                #region Delivery side

                // The delivery side covers top_1 to top_4, indexes 1 to 4; small choices there are
                // not counted separately.
                int sw_first = ((int)Flanges_type.top_1);
                int sw_last = ((int)Flanges_type.top_4);

                int sw_counter = 0;
                int sw_biggest = 0;
                bool sw_flops_first = true;

                // Visible top inline panels, 2, 3 or 4 by size, like the suction count.
                int swe_size = this.flanges_controls.Skip((int)Flanges_type.top_1).Take(4).Where(o => { return o.Visible == true; }).Count();

                #endregion

                for (int i = se_first; i <= se_last; i++)
                {
                    if ((this.flanges_size[i] == Flanges_codes[(int)Flanges_legend.Flange_200]) ||
                        (this.flanges_size[i] == Flanges_codes[(int)Flanges_legend.Flange_160]) ||
                        (this.flanges_size[i] == Flanges_codes[(int)Flanges_legend.Aperture_200]))
                    {
                        se_counter += 1;
                        se_biggest = Math.Max(se_biggest, this.flanges_size[i]);
                        se_flops_first &= (this.flanges_size[i] == Flanges_codes[(int)Flanges_legend.Flange_200]) || (this.flanges_size[i] == Flanges_codes[(int)Flanges_legend.Aperture_200]);
                    }
                    if ((this.flanges_size[i] == Flanges_codes[(int)Flanges_legend.Flange_125]) ||
                        (this.flanges_size[i] == Flanges_codes[(int)Flanges_legend.Flange_100]) ||
                        (this.flanges_size[i] == Flanges_codes[(int)Flanges_legend.Aperture_125]))
                    {
                        se_ip_counter += 1;
                    }
                }

                for (int i = sw_first; i <= sw_last; i++)
                {
                    if ((this.flanges_size[i] == Flanges_codes[(int)Flanges_legend.Flange_200]) ||
                        (this.flanges_size[i] == Flanges_codes[(int)Flanges_legend.Flange_160]) ||
                        (this.flanges_size[i] == Flanges_codes[(int)Flanges_legend.Aperture_200]))
                    {
                        sw_counter += 1;
                        sw_biggest = Math.Max(sw_biggest, this.flanges_size[i]);
                        sw_flops_first &= (this.flanges_size[i] == Flanges_codes[(int)Flanges_legend.Flange_200]) || (this.flanges_size[i] == Flanges_codes[(int)Flanges_legend.Aperture_200]);
                    }
                }

                // When all but one visible inline position is large, a 160 among them is refused.
                // For example, a size 4 C unit has three bottom inline positions; a 200 and a 160
                // give se_counter 2 = 3 - 1 with se_flops_first false, so Suction AtLeastBigOne is
                // added.
                if ((se_counter == (sde_size - 1)) && (!se_flops_first))
                {
                    this.messages.Add(new MessageType { Where = Flanges_operation.Suction, Message = Flanges_messages.AtLeastBigOne });
                }

                if ((sw_counter == (swe_size - 1)) && (!sw_flops_first))
                {
                    this.messages.Add(new MessageType { Where = Flanges_operation.Delivery, Message = Flanges_messages.AtLeastBigOne });
                }

                // Sizes up to 3 have two inline positions per row. Unless one row holds one large
                // choice and the other holds two, a single large choice on either row, with no
                // small suction choice, raises the IfOneMiddlePosition tip. If the two row counts
                // also differ, it adds the IfOneBothOne error. One large on top and none below
                // gives both messages; one on each row gives only the tip.
                if (this.engine.IsSizeEqualToOrLessThan("3"))
                {
                    if (!((se_counter == 1) && (sw_counter == 2)) && !((se_counter == 2) && (sw_counter == 1)) &&
                        ((se_counter == 1) || (sw_counter == 1)) && (se_ip_counter == 0))
                    {
                        this.messages.Add(new MessageType { Message = Flanges_messages.IfOneMiddlePosition });
                        if (se_counter != sw_counter)
                            this.messages.Add(new MessageType { Message = Flanges_messages.IfOneBothOne });
                    }

                    // With option H, each row needs at least one large choice.
                    if (engine.IsValue("option", "H") && (se_counter == 0 || sw_counter == 0))
                        this.messages.Add(new MessageType { Message = Flanges_messages.AtLeastAllMinusOne });
                }
                else if (this.engine.IsSizeEqualToOrGreaterThan("6"))
                {
                    // Sizes 6 and 7, when exactly one delivery inline position is not large: size
                    // 7 gets the PleaseOpenAll tip, and a filled top_3 gives the
                    // HI_ConfigurationOnly error. The suction rule uses bottom_3 and is skipped
                    // while small suction choices exist. Option H requires at least three large
                    // choices per row.
                    if ((sw_counter == (swe_size - 1)) && this.engine.IsSizeEqualTo("7"))
                        this.messages.Add(new MessageType { Message = Flanges_messages.PleaseOpenAll });

                    if ((sw_counter == (swe_size - 1)) && (this.flanges_size[(int)Flanges_type.top_3] != 0))
                        this.messages.Add(new MessageType { Where = Flanges_operation.Delivery, Message = Flanges_messages.HI_ConfigurationOnly });

                    if ((se_counter == (sde_size - 1)) && (this.flanges_size[(int)Flanges_type.bottom_3] != 0) && (se_ip_counter == 0))
                        this.messages.Add(new MessageType { Where = Flanges_operation.Suction, Message = Flanges_messages.HI_ConfigurationOnly });

                    if (engine.IsValue("option", "H") && (se_counter < 3 || sw_counter < 3))
                        this.messages.Add(new MessageType { Message = Flanges_messages.AtLeastAllMinusOne });
                }
                else
                {
                    // Sizes 4 and 5 use the same rules, with size 5 for the tip, top_2 and
                    // bottom_2 for H_ConfigurationOnly, and a minimum of one large choice per row
                    // under option H.
                    if ((sw_counter == (swe_size - 1)) && this.engine.IsSizeEqualTo("5"))
                        this.messages.Add(new MessageType { Message = Flanges_messages.PleaseOpenAll });

                    if ((sw_counter == (swe_size - 1)) && (this.flanges_size[(int)Flanges_type.top_2] != 0))
                        this.messages.Add(new MessageType { Where = Flanges_operation.Delivery, Message = Flanges_messages.H_ConfigurationOnly });

                    if ((se_counter == (sde_size - 1)) && (this.flanges_size[(int)Flanges_type.bottom_2] != 0) && (se_ip_counter == 0))
                        this.messages.Add(new MessageType { Where = Flanges_operation.Suction, Message = Flanges_messages.H_ConfigurationOnly });

                    if (engine.IsValue("option", "H"))
                    {
                        if (se_counter == 0 || sw_counter == 0)
                            this.messages.Add(new MessageType { Message = Flanges_messages.AtLeastAllMinusOne });
                    }
                }

                // Once any large choice exists, each row must have large choices on every visible
                // inline position but at most one. The suction side is exempt while it holds a
                // small choice. Example: a size 6 C unit with two large delivery choices gives 2 +
                // 1 < 4 and a Delivery AtLeastAllMinusOne.
                if ((se_counter > 0) || (sw_counter > 0))
                {
                    if ((se_counter + 1 < sde_size) && (se_ip_counter == 0))
                        this.messages.Add(new MessageType { Where = Flanges_operation.Suction, Message = Flanges_messages.AtLeastAllMinusOne });

                    if (sw_counter + 1 < swe_size)
                        this.messages.Add(new MessageType { Where = Flanges_operation.Delivery, Message = Flanges_messages.AtLeastAllMinusOne });
                }

                // A small suction choice requires all but one bottom inline position to be large.
                // Otherwise, when no row has a large choice, any small choice anywhere raises the
                // general AtLeastAllMinusOne.
                if ((se_counter < (sde_size - 1)) && (se_ip_counter > 0))
                    this.messages.Add(new MessageType { Where = Flanges_operation.Suction, Message = Flanges_messages.AtLeastAllMinusOne });
                else if ((se_counter == 0) && (sw_counter == 0) && (primaryAirIntakes > 0))
                    this.messages.Add(new MessageType { Message = Flanges_messages.AtLeastAllMinusOne });
            }
            else
            {
                #region Flange Top

                // U units count over whole rows, side positions included: top indexes 0 to 5 and
                // bottom indexes 6 to 11.
                int fl_top_first = ((int)Flanges_type.top_left);
                int fl_top_last = ((int)Flanges_type.top_right);

                int fl_top_counter = 0;
                int fl_top_biggest = 0;
                // Set by a 200 flange or 200 aperture on a side position: fl_top_flops_left by
                // top_right and fl_top_flops_right by top_left. The bottom pair follows its own
                // side names.
                bool fl_top_flops_left = false, fl_top_flops_right = false;

                #endregion

                #region Flange Bottom

                int fl_bottom_first = ((int)Flanges_type.bottom_right);
                int fl_bottom_last = ((int)Flanges_type.bottom_left);

                int fl_bottom_counter = 0;
                int fl_bottom_biggest = 0;
                bool fl_bottom_flops_left = false, fl_bottom_flops_right = false;

                #endregion

                #region Inner positions

                // Non-closed choices on the inline positions; any one of them raises the
                // ConfigurationNotAvailable tip below. The comparison uses Flanges_sizes[Empty],
                // which is 0, the same as the closed code.
                var inner_bottom_count = this.flanges_size.Skip((int)Flanges_type.bottom_4).Take(4).Where(o => { return o != Flanges_sizes[(int)Flanges_legend.Empty]; }).Count();
                var inner_top_count = this.flanges_size.Skip((int)Flanges_type.top_1).Take(4).Where(o => { return o != Flanges_sizes[(int)Flanges_legend.Empty]; }).Count();

                #endregion

                for (int i = fl_top_first; i <= fl_top_last; i++)
                {
                    if ((this.flanges_size[i] == Flanges_codes[(int)Flanges_legend.Flange_200]) ||
                        (this.flanges_size[i] == Flanges_codes[(int)Flanges_legend.Flange_160]) ||
                        (this.flanges_size[i] == Flanges_codes[(int)Flanges_legend.Aperture_200]))
                    {
                        fl_top_counter += 1;
                        fl_top_biggest = Math.Max(fl_top_biggest,this.flanges_size[i]);
                        if ((this.flanges_size[i] == Flanges_codes[(int)Flanges_legend.Flange_200]) || (this.flanges_size[i] == Flanges_codes[(int)Flanges_legend.Aperture_200]))
                        {
                            fl_top_flops_left |= (i == ((int)Flanges_type.top_right));
                            fl_top_flops_right |= (i == ((int)Flanges_type.top_left));
                        }
                    }
                }

                for (int i = fl_bottom_first; i <= fl_bottom_last; i++)
                {
                    if ((this.flanges_size[i] == Flanges_codes[(int)Flanges_legend.Flange_200]) ||
                        (this.flanges_size[i] == Flanges_codes[(int)Flanges_legend.Flange_160]) ||
                        (this.flanges_size[i] == Flanges_codes[(int)Flanges_legend.Aperture_200]))
                    {
                        fl_bottom_counter += 1;
                        fl_bottom_biggest = Math.Max(fl_bottom_biggest,this.flanges_size[i]);
                        if ((this.flanges_size[i] == Flanges_codes[(int)Flanges_legend.Flange_200]) || (this.flanges_size[i] == Flanges_codes[(int)Flanges_legend.Aperture_200]))
                        {
                            fl_bottom_flops_left |= i == ((int)Flanges_type.bottom_left);
                            fl_bottom_flops_right |= i == ((int)Flanges_type.bottom_right);
                        }
                    }
                }

                // A row with exactly one large choice needs that choice to be a 200 flange or a
                // 200 aperture; a lone 160 gives AtLeastBigOne for that side. Because only one
                // value was counted, fl_bottom_biggest is that value.
                if ((fl_bottom_counter == 1) && ((fl_bottom_biggest != Flanges_codes[(int)Flanges_legend.Aperture_200]) && (fl_bottom_biggest != Flanges_codes[(int)Flanges_legend.Flange_200])))
                {
                    // Suction not compatible
                    this.messages.Add(new MessageType { Where = Flanges_operation.Suction, Message = Flanges_messages.AtLeastBigOne });
                }

                if ((fl_top_counter == 1) && ((fl_top_biggest != Flanges_codes[(int)Flanges_legend.Aperture_200]) && (fl_top_biggest != Flanges_codes[(int)Flanges_legend.Flange_200])))
                {
                    // Delivery not compatible
                    this.messages.Add(new MessageType { Where = Flanges_operation.Delivery, Message = Flanges_messages.AtLeastBigOne });
                }

                // Large choices on one row only give AtLeastTwo; rows that are both empty or both
                // used pass.
                if (((fl_top_counter == 0) && (fl_bottom_counter != 0)) || ((fl_top_counter != 0) && (fl_bottom_counter == 0)))
                {
                    this.messages.Add(new MessageType { Message = Flanges_messages.AtLeastTwo });
                }

                // && binds tighter than ||, so this covers two cases. One is both connection kinds
                // on the right with 200-class choices on top_right and bottom_right; the other is
                // both on the left with them on top_left and bottom_left. Units with filter G are
                // exempt.
                if ((this.electricConnections == ConnectionPositions.Right) && (this.waterConnections == ConnectionPositions.Right) && fl_top_flops_left && fl_bottom_flops_right ||
                    ((this.electricConnections == ConnectionPositions.Left) &&  (this.waterConnections == ConnectionPositions.Left)) && fl_top_flops_right && fl_bottom_flops_left)
                {
                    if (!this.engine.IsValue("filter", "G"))
                        this.messages.Add(new MessageType { Message = Flanges_messages.SideTooMuchPopulated });
                }

                // Option H needs at least one large choice in each row.
                if (engine.IsValue("option", "H"))
                {
                    if (fl_top_counter == 0 || fl_bottom_counter == 0)
                        this.messages.Add(new MessageType { Message = Flanges_messages.AtLeastAllMinusOne });
                }

                if ((inner_top_count != 0) || (inner_bottom_count != 0)) this.messages.Add(new MessageType { Message = Flanges_messages.ConfigurationNotAvailable });
            }

            // Messages must be complete before showMessages decides validity. The bitmap is
            // rendered last, after the panels already show the final colours.
            this.showMessages();
            this.saveBitmap();
        }

        /// <summary>
        /// Turns messages into text. IfOneMiddlePosition, PleaseOpenAll and
        /// ConfigurationNotAvailable become tips, the other handled values become errors, and each
        /// is prefixed with the side name when Where is set. Any error clears IsValid and marks its
        /// entry with isError. ItemChanged is raised only when no error was found, so invalid
        /// states are never announced.
        /// </summary>
        private void showMessages()
        {
            bool isValid = true;

            List<string> tips = new List<string>();
            List<string> err = new List<string>();

            // The unit view hint is always the first tip, so the tips box is shown after every
            // check.
            tips.Add(Configurator.Flanges_UnitView);

            foreach (MessageType message in this.messages)
            {
                string where;
                // Where stays None for messages built without it, which gives an empty prefix.
                switch (message.Where)
                {
                    case Flanges_operation.Delivery: where = Configurator.Flanges_Delivery + ": "; break;
                    case Flanges_operation.Suction: where = Configurator.Flanges_Suction + ": "; break;
                    default: where = string.Empty; break;
                }

                // None and any value not listed here add no text and leave validity unchanged.
                switch (message.Message)
                {
                    case Flanges_messages.IfOneMiddlePosition:
                        tips.Add(where + Configurator.Flanges_IfOneMiddlePosition);
                        break;
                    case Flanges_messages.PleaseOpenAll:
                        tips.Add(where + Configurator.Flanges_PleaseOpenAll);
                        break;
                    case Flanges_messages.ConfigurationNotAvailable:
                        tips.Add(where + Configurator.Flanges_ConfigurationNotAvailable);
                        break;
                    case Flanges_messages.IfOneBothOne:
                        isValid = false;
                        message.isError = true;
                        err.Add(where + Configurator.Flanges_IfOneBothOne);
                        break;
                    case Flanges_messages.TooMuchAirIntake:
                        isValid = false;
                        message.isError = true;
                        err.Add(where + Configurator.Flanges_TooMuchAirIntake);
                        break;
                    case Flanges_messages.H_ConfigurationOnly:
                        isValid = false;
                        message.isError = true;
                        err.Add(where + Configurator.Flanges_H_ConfigurationOnly);
                        break;
                    case Flanges_messages.HI_ConfigurationOnly:
                        isValid = false;
                        message.isError = true;
                        err.Add(where + Configurator.Flanges_HI_ConfigurationOnly);
                        break;
                    case Flanges_messages.AtLeastBigOne:
                        isValid = false;
                        message.isError = true;
                        err.Add(where + Configurator.Flanges_AtLeastBigOne);
                        break;
                    case Flanges_messages.AtLeastAllMinusOne:
                        isValid = false;
                        message.isError = true;
                        err.Add(where + Configurator.Flanges_AtLeastAllMinusOne);
                        break;
                    case Flanges_messages.AtLeastTwo:
                        isValid = false;
                        message.isError = true;
                        err.Add(where + Configurator.Flanges_AtLeastTwo);
                        break;
                    case Flanges_messages.SideTooMuchPopulated:
                        isValid = false;
                        message.isError = true;
                        err.Add(where + Configurator.Flanges_SideTooMuchPopulated);
                        break;
                }
            }

            // Each tip and each error goes on its own line of its label.
            if (tips.Count == 0) this.label_tips.Text = string.Empty;
            else this.label_tips.Text = string.Join(Environment.NewLine, tips.ToArray());

            if (err.Count == 0) this.label_errors.Text = string.Empty;
            else this.label_errors.Text = string.Join(Environment.NewLine, err.ToArray());

            this.tipsBox.Visible = (tips.Count > 0);
            this.errorsBox.Visible = (err.Count > 0);

            // IsValid is set before the event so that handlers read the new state.
            this.IsValid = isValid;
            if (this.IsValid) this.OnItemChanged();
        }

        #endregion

        #region Events

        /// <summary>
        /// A public delegate field rather than an event, so outside code can also assign or invoke
        /// it directly; handlers receive an empty EventArgs.
        /// </summary>
        public EventHandler<EventArgs> ItemChanged;
        protected virtual void OnItemChanged()
        {
            // Copying to a local first means the null test and the call use the same delegate,
            // even if the field changes in between.
            EventHandler<EventArgs> e = this.ItemChanged;
            if (e != null) e(this, new EventArgs());
        }

        #endregion
    }
}
