/*
 * Builds an in-memory page document: a Document keeps an ordered list of content elements
 * (sections, paragraphs, text, HTML, images, charts, boxes, tables, line and page breaks) along
 * with a title and print options. FindByName searches that list and the content nested in boxes,
 * paragraphs and table cells. Static style fields on Document act as process-wide defaults that
 * element constructors copy when an element is built, so styles must be set before the elements
 * that should use them are created. A Table owns a column collection and a row collection. Each
 * row made by NewRow copies the table's current columns and gets fresh cells typed after the
 * column classes, which ItemArray then fills with one value per column. Cells, paragraphs and
 * boxes store their contents as object lists, with text split into lines separated by NewLine
 * markers.
 */
using static zentaVio.Generic;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;

namespace PageDocument
{
    public class Document
    {
        #region Internal variables

        /// <summary>
        /// Ordered top-level content. The typed Add overloads and AddRange append to it, and
        /// Controls hands out this same list, so callers can also insert or remove items directly.
        /// </summary>
        internal List<object> _results;
        internal string _title;

        /// <summary>
        /// These static defaults are shared by every Document in the process. Element constructors
        /// (Chart, FormattedText, Paragraph, Section, Table) read them at the moment an element is
        /// built, so a change reaches only elements created afterwards.
        /// </summary>
        internal static float _tableCaptionSize = 1f;
        internal static float _chartAxisSize = 0.8f;
        internal static float _chartTitleSize = 1f;

        internal static float _normalSize = 0.8f;
        internal static float _noteSize = 0.75f;

        internal static float _sectionSize = 1.1f;
        
        /// <summary>
        /// Copied into Section.Margin by the Section constructor. Unlike the sizes it has no
        /// positive-value guard, so any Padding, including all zeros, replaces it.
        /// </summary>
        internal static Padding _sectionMargin = new Padding(0, 8, 0, 8);
        /// <summary>
        /// These two colours have no setter in this class. New Section and Table objects copy them
        /// as starting values, which each element can then override through its own BackgroundColor
        /// or CaptionBackgroundColor.
        /// </summary>
        internal static Color _sectionBackgroundColor = Color.FromArgb(226, 239, 217);
        internal static Color _tableCaptionBackgroundColor = Color.FromArgb(255, 242, 204);

        #endregion

        #region Public constants
        public static readonly Color TableColumnGray = Color.FromArgb(246, 246, 246);
        public static readonly Color TableColumnBlue = Color.FromArgb(222, 234, 246);
        public static readonly Color TableColumnRed = Color.FromArgb(251, 228, 213);
        #endregion

        /// <summary>
        /// Starts with an empty content list and an empty title. Header and footer, page numbers
        /// and date printing are switched on, while the footnote, language and owner strings stay
        /// null until set.
        /// </summary>
        public Document()
        {
            _results = new List<object>();
            _title = string.Empty;
            sidCode = null;
            SelectionData = null;
            PrintPageNumbers = true;
            PrintHeaderAndFooter = true;
            CustomizeHeaderSection = null;
            PrintDate = true;
        }

        /// <summary>
        /// Returns the live internal list, not a copy. Pass it to FindByName to search the whole
        /// document. Edits made through it bypass the Add overloads, including the automatic
        /// Section naming.
        /// </summary>
        public List<object> Controls
        {
            get
            {
                return _results;
            }
        }
       
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }

        public string sidCode { get; set; }

        public string SelectionData { get; set; }


        /// <summary>
        /// Each size is replaced only when the new value is greater than zero, so 0 or a negative
        /// number keeps the current one. For example, SetStyles(0, 0.7f, 0, 0, 0, 1.2f, m) changes
        /// only the note size, the section size and the margins. Margins are always replaced.
        /// Because the targets are static, the change applies to every Document and only to
        /// elements constructed after the call.
        /// </summary>
        public void SetStyles(float defaultSize, float noteSize, float tableCaptionSize, float chartAxisSize, float chartTitleSize, float sectionSize, Padding sectionMargins)
        {
            _normalSize = defaultSize > 0 ? defaultSize : _normalSize;
            _noteSize = noteSize > 0 ? noteSize : _noteSize;
            _tableCaptionSize = tableCaptionSize > 0 ? tableCaptionSize : _tableCaptionSize;
            _chartAxisSize = chartAxisSize > 0 ? chartAxisSize : _chartAxisSize;
            _chartTitleSize = chartTitleSize > 0 ? chartTitleSize : _chartTitleSize;
            _sectionSize = sectionSize > 0 ? sectionSize : _sectionSize;
            _sectionMargin = sectionMargins;
        }

        /// <summary>
        /// Like the other FontSize_ properties, this reads and writes a static field through an
        /// instance, so setting it on one Document changes the default for all of them. Zero and
        /// negative values are silently ignored.
        /// </summary>
        public float FontSize_TableCaption
        {
            get { return _tableCaptionSize; }
            set { _tableCaptionSize = value > 0 ? value : _tableCaptionSize; }
        }

        public float FontSize_ChartAxis
        {
            get { return _chartAxisSize; }
            set { _chartAxisSize = value > 0 ? value : _chartAxisSize; }
        }

        public float FontSize_ChartTitle
        {
            get { return _chartTitleSize; }
            set { _chartTitleSize = value > 0 ? value : _chartTitleSize; }
        }

        public float FontSize_Section
        {
            get { return _sectionSize; }
            set { _sectionSize = value > 0 ? value : _sectionSize; }
        }

        public float FontSize_Default
        {
            get { return _normalSize; }
            set { _normalSize = value > 0 ? value : _normalSize; }
        }

        public float FontSize_Notes
        {
            get { return _noteSize; }
            set { _noteSize = value > 0 ? value : _noteSize; }
        }

        /// <summary>
        /// No guard here: any Padding replaces the static default, and only Sections created
        /// afterwards pick it up.
        /// </summary>
        public Padding SectionMargins
        {
            get { return _sectionMargin; }
            set { _sectionMargin = value; }
        }

        /// <summary>
        /// Counts only top-level items, so a document holding one empty Paragraph or Table is not
        /// empty.
        /// </summary>
        public bool IsEmpty()
        {
            return _results.Count == 0;
        }

        
        public string PrintEuroventFootNote { get; set; }

        public string PrintDisclaimerFootNote { get; set; }

        public string Language { get; set; }

        public string Owner { get; set; }

        public bool PrintPageNumbers { get; set; }

        public bool PrintHeaderAndFooter { get; set; }

        /// <summary>
        /// This string will replace the default header section.
        /// </summary>
        public string CustomizeHeaderSection { get; set; }

        public bool PrintDate { get; set; }


        /// <summary>
        /// Each typed overload appends at the end, so list order is call order. Only the Section
        /// overload does extra work before appending.
        /// </summary>
        public void Add(Box element)
        {
            _results.Add(element);
        }

        public void Add(Chart element)
        {
            _results.Add(element);
        }

        public void Add(FormattedText element)
        {
            _results.Add(element);
        }

        public void Add(HtmlText element)
        {
            _results.Add(element);
        }

        public void Add(Image element)
        {
            _results.Add(element);
        }

        public void Add(NewLine element)
        {
            _results.Add(element);
        }

        public void Add(PageBreak element)
        {
            _results.Add(element);
        }

        public void Add(Paragraph element)
        {
            _results.Add(element);
        }

        /// <summary>
        /// An untitled section is named after the number of Section objects already in the
        /// top-level list. The first untitled one becomes "Section 0", and after two earlier
        /// sections of any title the next becomes "Section 2". Sections added through AddRange or
        /// Controls skip this naming.
        /// </summary>
        public void Add(Section element)
        {
            if (string.IsNullOrEmpty(element.Text))
                element.Text = "Section " + _results.FindAll(o => o is Section).Count.ToString();

            _results.Add(element);
        }

        public void Add(Table element)
        {
            _results.Add(element);
        }

        /// <summary>
        /// A null array adds nothing. Items are appended exactly as given, including null entries
        /// and Sections without text, since no typed Add overload runs for them.
        /// </summary>
        public void AddRange(baseElement[] elements)
        {
            if (elements != null)
            {
                foreach (baseElement element in elements)
                    _results.Add(element);
            }
        }

        public void AddRange(List<baseElement> elements)
        {
            if (elements != null)
            {
                foreach (baseElement element in elements)
                    _results.Add(element);
            }
        }

        /// <summary>
        /// Depth-first search that returns the first baseElement whose Name equals name, using
        /// case-sensitive string equality. At each level items are tested in list order. A Box or
        /// Paragraph is searched through its Value contents, and a Table cell by cell (row by row,
        /// left to right) before the next sibling is examined. Items that are not baseElement, such
        /// as plain strings in a paragraph, are skipped. Returns null when nothing matches or
        /// controls is null.
        /// </summary>
        public object FindByName(string name, List<object> controls)
        {
            object found = null;

            if (controls == null)
                return null;

            foreach (object item in controls)
            {
                baseElement element = item as baseElement;
                if (element == null)
                    continue;

                if (element.Name == name)
                    return element;

                if (element is Box)
                {
                    // Value is a non-generic CollectionBase, so its items are copied into a new
                    // List<object> to reuse the same recursive signature.
                    found = FindByName(name, ((Box)element).Value.Cast<object>().ToList());
                    if (found != null)
                        return found;
                }
                else if (element is Paragraph)
                {
                    found = FindByName(name, ((Paragraph)element).Value.Cast<object>().ToList());
                    if (found != null)
                        return found;
                }
                else if (element is Table)
                {
                    Table table = (Table)element;
                    // Row and column counts come from the table, but each cell is read through the
                    // row's own column copy, whose Cell holds that row's contents.
                    for (int rowIndex = 0; rowIndex < table.Rows.Count; rowIndex++)
                    {
                        for (int columnIndex = 0; columnIndex < table.Columns.Count; columnIndex++)
                        {
                            found = FindByName(name, table.Rows[rowIndex][columnIndex].Cell.Get());
                            if (found != null)
                                return found;
                        }
                    }
                }
            }

            return found;
        }


        public enum VerticalAlignment { None, Top, Middle, Bottom }

        /// <summary>
        /// use_vertical and CursorX carry the same value as Vertical, so once assigned they cannot
        /// be told apart from it.
        /// </summary>
        public enum GridCursors { None, Both, Horizontal, Vertical, use_vertical = Vertical, CursorX = Vertical }

        /// <summary>
        /// Members are sequential integers, not single bits. Small equals Normal, LowerCase is 3
        /// (the bits of Bold and Italic) and Capitalize is 5 (the bits of Bold and UpperCase). The
        /// HasFlag checks in the Format setters rely on these values.
        /// </summary>
        public enum TextFormat { Normal, Bold, Italic, LowerCase, UpperCase, Capitalize, NoWrap, Small = Normal }
       
        /// <summary>
        /// TableRow's indexers pass the numeric value of each member as the record number to
        /// TableColumn's internal positional indexer. CellValue (5) reaches that indexer's cell
        /// branch.
        /// </summary>
        public enum ColumnData { ColumnName, Width, Class, Alignment, Format, CellValue}

        public enum TableRadioButtonState { Checked, UnChecked }


        /// <summary>
        /// Each side is tri-state: null means unspecified, while true or false is an explicit
        /// choice. HasValues reports whether any side was specified, so a new Table (all four sides
        /// false) reports true while a new TableCell (all null) reports false.
        /// </summary>
        public class Borders
        {
            public bool? Bottom;
            public bool? Left;
            public bool? Right;
            public bool? Top;

            public bool HasValues()
            {
                return Bottom != null || Left != null || Right != null || Top != null;
            }
        }

        
        /// <summary>
        /// Settings common to every element. The constructor assigns Padding and Margin through the
        /// virtual properties, so subclasses that override them with auto-properties still start
        /// with zero Padding in the override's own storage.
        /// </summary>
        public class baseElement
        {
            public baseElement()
            {
                Name = string.Empty;
                ShowOnScreenOnly = false;
                ShowOnPrintOnly = false;
                Padding = new Padding(0);
                Margin = new Padding(0);
            }

            /// <summary>
            /// This field is useful to find the element by Name
            /// </summary>
            public string Name { get; set; }

            public bool ShowOnScreenOnly { get; set; }

            public bool ShowOnPrintOnly { get; set; }

            public virtual Padding Padding { get; set; }

            public virtual Padding Margin { get; set; }
        }


        /// <summary>
        /// A framed container whose Value collection holds nested content: strings split into
        /// lines, formatted text, images, charts and line breaks. Its colours come either from
        /// explicit constructor arguments or from a Preset, and FindByName searches inside it.
        /// </summary>
        public class Box : baseElement
        {
            /// <summary>
            /// Warning, Alert, Smart, bigFrame and showFrame all carry the value of warning.
            /// Choosing any of them applies the warning colours and reads back as warning.
            /// </summary>
            public enum Presets { none, danger , info, success , warning, Warning = warning, Alert = warning, Smart = warning, bigFrame = warning, showFrame = warning };


            private Color _backColor;
            private Color _borderColor;
            private Color _foreColor;
            private int _borderWidth;

            private Presets _preset;

            private bool _valuesGap = false;

            private ContentCollection _controls;


            public Color BackgroundColor
            {
                get { return _backColor; }
                set { _backColor = value; }
            }

            public Color BorderColor
            {
                get { return _borderColor; }
                set { _borderColor = value; }
            }

            public Color ForeColor
            {
                get { return _foreColor; }
                set { _foreColor = value; }
            }

            public int BorderWidth
            {
                get { return _borderWidth; }
                set { _borderWidth = value; }
            }

            /// <summary>
            /// Setting a preset overwrites all three colours and resets BorderWidth to 1,
            /// discarding earlier colour or width settings, so custom colours must be set after the
            /// preset. Any value without its own case, such as none, gives a white background with
            /// black border and text.
            /// </summary>
            public Presets Preset
            {
                get { return _preset; }
                set
                {
                    _preset = value;
                    switch (value)
                    {
                        case Presets.danger:
                            _backColor = ColorTranslator.FromHtml("#f2dede");
                            _borderColor = ColorTranslator.FromHtml("#ebccd1");
                            _foreColor = ColorTranslator.FromHtml("#a94442");
                            break;
                        case Presets.info:
                            _backColor = ColorTranslator.FromHtml("#d9edf7");
                            _borderColor = ColorTranslator.FromHtml("#bce8f1");
                            _foreColor = ColorTranslator.FromHtml("#31708f");
                            break;
                        case Presets.success:
                            _backColor = ColorTranslator.FromHtml("#dff0d8");
                            _borderColor = ColorTranslator.FromHtml("#d6e9c6");
                            _foreColor = ColorTranslator.FromHtml("#3c763d");
                            break;
                        case Presets.warning:
                            _backColor = ColorTranslator.FromHtml("#fcf8e3");
                            _borderColor = ColorTranslator.FromHtml("#faebcc");
                            _foreColor = ColorTranslator.FromHtml("#8a6d3b");
                            break;
                        default:
                            _backColor = Color.White;
                            _borderColor = Color.Black;
                            _foreColor = Color.Black;
                            break;
                    }
                    _borderWidth = 1;
                }
            }

            public ContentCollection Value
            {
                get { return _controls; }
            }

            public bool GapBetweenValues
            {
                get { return _valuesGap; }
                set { _valuesGap = value; }
            }

            /// <summary>
            /// Delegates to the explicit-colour constructor. Preset keeps its default value, none,
            /// without running the Preset setter.
            /// </summary>
            public Box()
                : this(Color.White, 1, Color.Black, Color.Black, new Padding(0), new Padding(0))
            {
            }

            /// <summary>
            /// The content collection is created first, then the Preset setter fills the colours
            /// and border width. GapBetweenValues keeps its initializer value, false.
            /// </summary>
            public Box(Presets preset, Padding margin, Padding padding)
            {
                if (_controls == null)
                    _controls = new ContentCollection();
                
                Preset = preset;                
                Margin = margin;
                Padding = padding;
            }

            /// <summary>
            /// Assigns the colour fields directly, so Preset stays none whatever colours are
            /// passed.
            /// </summary>
            public Box(Color background, int borderWidth, Color borderColor, Color foreColor, Padding margin, Padding padding)
            {
                if (_controls == null)
                    _controls = new ContentCollection();
                
                _backColor = background;
                _borderWidth = borderWidth;
                _borderColor = borderColor;
                _foreColor = foreColor;
                _valuesGap = false;
                
                Margin = margin;
                Padding = padding;
            }
        }


        /// <summary>
        /// Describes a chart as a list of series plus legend, cursor, axis, title and size
        /// settings. The nullable interval, minimum and maximum settings stay null until assigned.
        /// </summary>
        public class Chart : baseElement
        {
            private List<ChartSerie> _series;

            private Charting.Docking _legendDock;
            private StringAlignment _legendAlign;
            private GridCursors _cursors;
            private bool _cursorsOnDataPointsOnly;
            private bool _showTooltipsWithCursor;

            private System.Drawing.Image _alternateImage;

            private int _width;
            private int _height;

            private float _axisFontSize;
            private float _titleFontSize;

            private int? _axisXMajorGridInterval;
            private int? _axisYMajorGridInterval;

            private int? _axisXMajorTickMarkInterval;
            private int? _axisYMajorTickMarkInterval;

            private int? _axisXLabelStyleInterval;
            private int? _axisYLabelStyleInterval;

            private double? _axisXMinimum;
            private double? _axisYMinimum;

            private double? _axisXMaximum;
            private double? _axisYMaximum;

            private string _title;

            private string _axisXTitle;
            private string _axisYTitle;

            private bool _showAxisXTitle;
            private bool _showAxisYTitle;
                      
            public List<ChartSerie> Series
            {
                get { return _series; }
            }

            public Charting.Docking LegendDocking
            {
                get { return _legendDock; }
                set { _legendDock = value; }
            }

            public StringAlignment LegendAlignment
            {
                get { return _legendAlign; }
                set { _legendAlign = value; }
            }

            public GridCursors ShowCursors
            {
                get { return _cursors; }
                set { _cursors = value; }
            }

            public bool BindVerticalCursorToDataPoints
            {
                get { return _cursorsOnDataPointsOnly; }
                set { _cursorsOnDataPointsOnly = value; }
            }

            public bool ShowTooltipsWithCursor
            {
                get { return _showTooltipsWithCursor; }
                set { _showTooltipsWithCursor = value; }
            }

            int axisXangle= 0;
            public int AxisXLabelsAngle
            {
                get { return axisXangle; }
                set { axisXangle = value; }
            }

            public override Padding Padding
            {
                get;
                set;
            }

            public System.Drawing.Image AlternateImage
            {
                get { return _alternateImage; }
                set { _alternateImage = value; }
            }

            /// <summary>
            /// Both percentages start at 100 in the constructor.
            /// </summary>
            public int PercentageHeight
            {
                get { return _height; }
                set { _height = value; }
            }

            public int PercentageWidth
            {
                get { return _width; }
                set { _width = value; }
            }

            public int? AxisXMajorGridInterval
            {
                get { return _axisXMajorGridInterval; }
                set { _axisXMajorGridInterval = value; }
            }

            public int? AxisYMajorGridInterval
            {
                get { return _axisYMajorGridInterval; }
                set { _axisYMajorGridInterval = value; }
            }

            public int? AxisXMajorTickMarkInterval
            {
                get { return _axisXMajorTickMarkInterval; }
                set { _axisXMajorTickMarkInterval = value; }
            }

            public int? AxisYMajorTickMarkInterval
            {
                get { return _axisYMajorTickMarkInterval; }
                set { _axisYMajorTickMarkInterval = value; }
            }

            public int? AxisXLabelStyleInterval
            {
                get { return _axisXLabelStyleInterval; }
                set { _axisXLabelStyleInterval = value; }
            }

            public int? AxisYLabelStyleInterval
            {
                get { return _axisYLabelStyleInterval; }
                set { _axisYLabelStyleInterval = value; }
            }

            public double? AxisXMinimum
            {
                get { return _axisXMinimum; }
                set { _axisXMinimum = value; }
            }

            public double? AxisYMinimum
            {
                get { return _axisYMinimum; }
                set { _axisYMinimum = value; }
            }

            public double? AxisXMaximum
            {
                get { return _axisXMaximum; }
                set { _axisXMaximum = value; }
            }

            public double? AxisYMaximum
            {
                get { return _axisYMaximum; }
                set { _axisYMaximum = value; }
            }

            public string Title
            {
                get { return _title; }
                set { _title = value; }
            }

            public float TitleFontSize
            {
                get { return _titleFontSize; }
                set { _titleFontSize = value; }
            }

            public string AxisXTitle
            {
                get { return _axisXTitle; }
                set { _axisXTitle = value; }
            }

            public string AxisYTitle
            {
                get { return _axisYTitle; }
                set { _axisYTitle = value; }
            }

            public bool ShowAxisXTitle
            {
                get { return _showAxisXTitle; }
                set { _showAxisXTitle = value; }
            }

            public bool ShowAxisYTitle
            {
                get { return _showAxisYTitle; }
                set { _showAxisYTitle = value; }
            }

            /// <summary>
            /// Outputs that cannot draw the chart live (RTF) add a table of its values below it.
            /// </summary>
            public bool AppendValuesTable { get; set; }

            public float AxisFontSize
            {
                get { return _axisFontSize; }
                set { _axisFontSize = value; }
            }


            /// <summary>
            /// Font sizes are copied from the static chart defaults at construction, so a later
            /// SetStyles call does not reach an existing chart. The legend starts docked right with
            /// Far alignment, and cursors and tooltips start off.
            /// </summary>
            public Chart(string title, string axisXTitle, string axisYTitle, bool restrictXAxisMargins = false, bool autoXCustomLabels = false, bool multilineToolTip = false)
            {
                _series = new List<ChartSerie>();

                _legendDock = Charting.Docking.Right;
                _legendAlign = StringAlignment.Far;
                _cursors = GridCursors.None;
                _cursorsOnDataPointsOnly = false;
                _showTooltipsWithCursor = false;
                _alternateImage = null;
                _height = 100;
                _width = 100;

                _titleFontSize = _chartTitleSize;
                _axisFontSize = _chartAxisSize;

                axisXangle = 0;

                _axisXMajorGridInterval = null;
                _axisYMajorGridInterval = null;
                _axisXMajorTickMarkInterval = null;
                _axisYMajorTickMarkInterval = null;
                _axisXLabelStyleInterval = null;
                _axisYLabelStyleInterval = null;
                _axisXMinimum = null;
                _axisYMinimum = null;
                _axisXMaximum = null;
                _axisYMaximum = null;

                _title = title;
                _axisXTitle = axisXTitle;
                _axisYTitle = axisYTitle;
                // An axis title is shown only when its text is non-empty. For example, passing
                // null for axisYTitle leaves ShowAxisYTitle false until it is set explicitly.
                _showAxisXTitle = !string.IsNullOrEmpty(axisXTitle);
                _showAxisYTitle = !string.IsNullOrEmpty(axisYTitle);
            }
        }



        //Only text with singular format choosen from TextFormat enum.
        //Using TextFormat enum with format flags could lead to wrong results.
        public class FormattedText : baseElement
        {
            private TextFormat _format;
            private string _text;
            private float _fontSize;
            private Color _fontColor;
            
            public override Padding Padding
            {
                get;
                set;
            }

            public override Padding Margin
            {
                get;
                set;
            }

            public string Text
            {
                get { return _text; }
                set { _text = value; }
            }

            public TextFormat Format
            {
                get { return _format; }
                set { _format = value; }
            }

            public float FontSize
            {
                get { return _fontSize; }
                set { _fontSize = value; }
            }

            public Color FontColor
            {
                get { return _fontColor; }
                set { _fontColor = value; }
            }

            /// <summary>
            /// Every constructor funnels into the three-argument one. Without an explicit size, the
            /// static normal size is read at that moment. The colour always starts black, and the
            /// parameterless form leaves Text null.
            /// </summary>
            public FormattedText()
                : this(null, TextFormat.Normal)
            {
            }

            public FormattedText(string text)
                : this(text, TextFormat.Normal)
            {
            }

            public FormattedText(TextFormat format)
                : this(null, format)
            {
            }

            public FormattedText(string text, TextFormat format)
                : this(text, format, _normalSize)
            {
            }

            public FormattedText(string text, TextFormat format, float fontSize)
            {
                _text = text;
                _format = format;
                _fontSize = fontSize;
                _fontColor = Color.Black;
            }
        }


        public class HtmlText : baseElement
        {
            private string _text; // HTML string

            public string Text
            {
                get { return _text; }
                set { _text = value; }
            }

            public override Padding Padding
            {
                get;
                set;
            }

            public override Padding Margin
            {
                get;
                set;
            }

            //Alert: set these attributes only when you are sure about HTML syntax

            public HtmlText(string htmlText)
            {
                // A null or empty argument leaves Text null rather than empty.
                if (!string.IsNullOrEmpty(htmlText))
                {
                    _text = htmlText;                    
                }
            }

           
            // Encode non ascii characters
            public static string HtmlEncode(string text)
            {
                // Every UTF-16 char above 127 becomes a decimal numeric character reference; for
                // example 'é' (233) becomes "&#233;". Characters 0 to 127, including <, > and &,
                // are copied unchanged, so any markup in the text survives as markup.
                StringBuilder sb = new StringBuilder();

                foreach (char c in text)
                {
                    if (Convert.ToInt32(c) > 127)
                        sb.Append(string.Format("&#{0};", Convert.ToInt32(c)));
                    else
                        sb.Append(c);
                }

                return sb.ToString();
            }
        }


        /// <summary>
        /// An image supplied either as a file path or as an in-memory System.Drawing.Image. The
        /// Path and Value setters each clear the other, so only one source is set at a time.
        /// </summary>
        public class Image : baseElement 
        {
            private string _path;
            private System.Drawing.Image _image;
            private int _width;
            private int _height;

            private VerticalAlignment _valign;

            public string Path
            {
                get { return _path; }
                set
                {
                    _path = value;
                    _image = null;
                }
            }

            public System.Drawing.Image Value
            {
                get { return _image; }
                set
                {
                    _image = value;
                    _path = null;
                }
            }

            public VerticalAlignment VerticalAlign
            {
                get { return _valign; }
                set { _valign = value; }
            }
                       
            public int Width
            {
                get { return _width; }
                set { _width = value; }
            }

            public int Height
            {
                get { return _height; }
                set { _height = value; }
            }

            public int MaxWidth
            {
                get; 
                set;
            }

            public int MaxHeight
            {
                get;
                set;
            }            

            public override Padding Padding
            {
                get;
                set;
            }

            public Image(string path)
                : this(path, VerticalAlignment.None, new Padding(0), 0, 0)
            {
            }

            public Image(string path, VerticalAlignment vAlign)
                : this(path, vAlign, new Padding(0), 0, 0)
            {
            }

            /// <summary>
            /// Width and height are treated as a pair: if either is 0, both become 100, so (200, 0)
            /// turns into 100 by 100. The non-short-circuit | evaluates both comparisons but gives
            /// the same result as ||.
            /// </summary>
            public Image(string path, VerticalAlignment vAlign, Padding margin, int width, int height)
            {
                _path = path;
                _image = null;

                _valign = vAlign;

                Margin = margin;

                if (width == 0 | height == 0)
                {
                    width = 100;
                    height = 100;
                }

                _width = width;
                _height = height;
            }

            public Image(System.Drawing.Image image)
                : this(image, VerticalAlignment.None, new Padding(0), 0, 0)
            {
            }

            public Image(System.Drawing.Image image, VerticalAlignment vAlign)
                : this(image, vAlign, new Padding(0), 0, 0)
            {
            }

            public Image(System.Drawing.Image image, VerticalAlignment vAlign, Padding margin, int width, int height)
            {
                _path = null;
                _image = image;

                _valign = vAlign;

                Margin = margin;

                // | binds tighter than &&, so this reads (width is 0 or height is 0) and image is
                // not null. A missing dimension is replaced by the image's own pixel size; for
                // example (0, 50) with a 640×480 bitmap gives 640 by 480. With a null image the
                // zeros are kept.
                if (width == 0 | height == 0 && image != null)
                {
                    width = image.Width;
                    height = image.Height;
                }

                _width = width;
                _height = height;
            }

        }


        /// <summary>
        /// A line-break marker with no data. ContentCollection and TableTextCell insert it between
        /// the lines they split.
        /// </summary>
        public class NewLine : baseElement
        {
            public override Padding Padding
            {
                get;
                set;
            }

            public override Padding Margin
            {
                get;
                set;
            }
           
            public NewLine()
            {
            }
        }


        /// <summary>
        /// A page-break marker element with no data of its own.
        /// </summary>
        public class PageBreak : baseElement
        {
            public override Padding Padding
            {
                get;
                set;
            }

            public override Padding Margin
            {
                get;
                set;
            }

            public PageBreak()
            {
            }
        }


        /// <summary>
        /// A block of mixed content held in Value. Strings passed in are split into lines with
        /// NewLine markers between them, and FindByName searches the contents. Align, Format,
        /// FontSize and FontColor apply to the whole paragraph.
        /// </summary>
        public class Paragraph : baseElement
        {
            private StringAlignment _align;
            private TextFormat _format;
            private ContentCollection _rows;
            private float _fontSize;
            private Color _fontColor;

            public ContentCollection Value
            {
                get { return _rows; }
            }
            
            public StringAlignment Align
            {
                get { return _align; }
                set { _align = value; }
            }

            public TextFormat Format
            {
                get { return _format; }
                set { _format = value; }
            }

            public float FontSize
            {
                get { return _fontSize; }
                set { _fontSize = value; }
            }

            public Color FontColor
            {
                get { return _fontColor; }
                set { _fontColor = value; }
            }

            public bool KeepWithNext
            {
                get;
                set;
            }

            public bool AvoidAutomaticListLines
            {
                get;
                set;
            }

            /// <summary>
            /// Every public constructor ends in the internal object-typed one, and those without a
            /// size read the static normal size at construction. A string argument binds to the
            /// object overload, not the Paragraph one, because string does not convert to
            /// Paragraph.
            /// </summary>
            public Paragraph()
                : this(null, new Padding(0), new Padding(0), StringAlignment.Near, TextFormat.Normal, _normalSize) 
            {
            }

            public Paragraph(string content)
                : this(content, new Padding(0), new Padding(0), StringAlignment.Near, TextFormat.Normal, _normalSize) 
            {
            }

            public Paragraph(string content, StringAlignment align)
                : this(content, new Padding(0), new Padding(0), align, TextFormat.Normal, _normalSize) 
            {
            }

            public Paragraph(string content, TextFormat format) 
                : this(content, new Padding(0), new Padding(0), StringAlignment.Near, format, _normalSize) 
            {
            }

            public Paragraph(string content, TextFormat format, float fontSize) 
                : this(content, new Padding(0), new Padding(0), StringAlignment.Near, format, fontSize) 
            {
            }


            public Paragraph(string content, StringAlignment align, TextFormat format)
                : this(content, new Padding(0), new Padding(0), align, format, _normalSize) 
            {
            }

            public Paragraph(HtmlText content, Padding margin, Padding padding, StringAlignment align, TextFormat format) 
                : this(content, margin, padding, align, format, _normalSize) 
            {
            }

            public Paragraph(Image content, Padding margin, Padding padding, StringAlignment align, TextFormat format) 
                : this(content, margin, padding, align, format, _normalSize) 
            {
            }

            public Paragraph(Paragraph content, Padding margin, Padding padding, StringAlignment align, TextFormat format)
                : this(content, margin, padding, align, format, _normalSize)
            {
            }

            /// <summary>
            /// The cast to object selects the internal constructor; without it the call would bind
            /// to this same constructor.
            /// </summary>
            public Paragraph(Paragraph content, Padding margin, Padding padding, StringAlignment align, TextFormat format, float fontSize)
                : this((object)content, margin, padding, align, format, fontSize)
            {
            }

            /// <summary>
            /// Null content gives an empty paragraph. Strings go through
            /// ContentCollection.Add(object), which splits them into lines. Any other object,
            /// including HtmlText, Image or a nested Paragraph, is stored as a single item.
            /// KeepWithNext and AvoidAutomaticListLines start false.
            /// </summary>
            internal Paragraph(object content, Padding margin, Padding padding, StringAlignment align, TextFormat format, float fontSize)
            {
                if (_rows == null)
                    _rows = new ContentCollection();
                
                if (content != null)
                    _rows.Add(content);

                Margin = margin;
                Padding = padding;
                _align = align;
                _format = format;
                _fontSize = fontSize;
                _fontColor = Color.Black;
                KeepWithNext = false;
                AvoidAutomaticListLines = false;
            }
        }


        /// <summary>
        /// A heading bar. The constructor copies font size, background and margin from the static
        /// defaults and fixes inner padding at 2, 3, 2, 3. An untitled Section receives its text
        /// when it is passed to Document.Add.
        /// </summary>
        public class Section : baseElement 
        {
            private string _text;
            private float _fontSize;
            private Color _background;

            public override Padding Padding
            {
                get;
                set;
            }

            public string Text
            {
                get { return _text; }
                set { _text = value; }
            }

            public float FontSize
            {
                get { return _fontSize; }
                set { _fontSize = value; }
            }

            public Color BackgroundColor
            {
                get { return _background; }
                set { _background = value; }
            }

            public Section()
                : this(null)
            {
            }

            public Section(string text)
            {
                _text = text;
                _fontSize = _sectionSize;
                _background = _sectionBackgroundColor;
                Padding = new Padding(2, 3, 2, 3);
                Margin = _sectionMargin;
            }
        }

        
        /// <summary>
        /// A grid built from a column collection and a row collection, both bound to this table.
        /// Define columns before creating rows: each row copies the table's columns when it is
        /// created and does not see columns added later.
        /// </summary>
        public class Table : baseElement 
        {
            private string _caption;
            private float _captionFontSize;
            private Color _captionBackgroundColor;

            internal TableColumnCollection _columns;
            internal TableRowCollection _rows;

            private bool _showHeader;
            private bool _alternateRows;
            private bool _borderedRows;
            private bool _fullRowSelect;
            private bool _dontBreak;

            /// <summary>
            /// Starts at -1, which lies outside the range of any row index.
            /// </summary>
            private int _fixedSelectedRowIndex;


            public Table()
                : this(string.Empty, _tableCaptionSize)
            {
            }

            public Table(string caption) : this(caption, _tableCaptionSize)
            {
            }

            /// <summary>
            /// Caption size and background are taken from the static defaults at this moment.
            /// Borders start with all four sides explicitly false, so Borders.HasValues() is
            /// already true for a new table.
            /// </summary>
            public Table(string caption, float captionFontSize)
            {
                _columns = new TableColumnCollection(this);
                _rows = new TableRowCollection(this);

                _caption = caption;
                _captionFontSize = captionFontSize;
                _captionBackgroundColor = _tableCaptionBackgroundColor;
                _showHeader = false;
                _alternateRows = false;
                _borderedRows = false;
                _fullRowSelect = false;
                _dontBreak = false;
                _fixedSelectedRowIndex = -1;

                Borders = new Borders { Bottom = false, Left = false, Right = false, Top = false };

                RawTable = false;
            }

            public TableColumnCollection Columns
            {
                get { return _columns; }
            }

            public TableRowCollection Rows
            {
                get { return _rows; }
            }

            public string Caption
            {
                get { return _caption; }
                set { _caption = value; }
            }

            public float CaptionFontSize
            {
                get { return _captionFontSize; }
                set { _captionFontSize = value; }
            }

            public Color CaptionBackgroundColor
            {
                get { return _captionBackgroundColor; }
                set { _captionBackgroundColor = value; }
            }

            public string RenderingStyle
            {
                get;
                set;
            }

            public Borders Borders
            {
                get;
                set;
            }

            public override Padding Padding
            {
                get;
                set;
            }

            public bool ShowHeaderText
            {
                get { return _showHeader; }
                set { _showHeader = value; }
            }

            public bool AlternateRows
            {
                get { return _alternateRows; }
                set { _alternateRows = value; }
            }

            /// <summary>
            /// Rewrites the shared Borders object: left and right become false, and top and bottom
            /// follow the new value. Earlier side settings are lost, so set individual Borders
            /// sides after this property if they must differ.
            /// </summary>
            public bool BorderedRows
            {
                get { return _borderedRows; }
                set
                {
                    _borderedRows = value;
                    Borders.Left = false;
                    Borders.Right = false;
                    Borders.Top = value;
                    Borders.Bottom = value;
                }
            }

            public bool FullRowSelect
            {
                get { return _fullRowSelect; }
                set { _fullRowSelect = value; }
            }

            public bool DontBreak
            {
                get { return _dontBreak; }
                set { _dontBreak = value; }
            }

            public bool RawTable
            {
                get;
                set;
            }

            public int FixedSelectedRowIndex
            {
                get { return _fixedSelectedRowIndex; }
                set { _fixedSelectedRowIndex = value; }
            }

            /// <summary>
            /// Builds a row sized to the current columns and gives each position a fresh cell typed
            /// after the table's column class. The row is not added to Rows; use Rows.Add or the
            /// params overload for that. Text and generic cells inherit the column's alignment,
            /// while checkbox, radio, image and chart cells keep the TableCell default, Near.
            /// </summary>
            public TableRow NewRow()
            {
                TableRow row = new TableRow(this);

                for (int i = 0; i < _columns.Count; i++)
                {
                    // TableRadioButtonColumn derives from TableCheckBoxColumn, so the checkbox
                    // test must exclude it explicitly; otherwise radio columns would get plain
                    // checkbox cells.
                    if (_columns[i] is TableCheckBoxColumn && !(_columns[i] is TableRadioButtonColumn))
                        row[i, ColumnData.CellValue] = new TableCheckBoxCell();
                    else if (_columns[i] is TableImageColumn)
                        row[i, ColumnData.CellValue] = new TableImageCell();
                    else if (_columns[i] is TableChartColumn)
                        row[i, ColumnData.CellValue] = new TableChartCell();
                    else if (_columns[i] is TableRadioButtonColumn)
                        row[i, ColumnData.CellValue] = new TableRadioButtonCell();
                    else if (_columns[i] is TableTextColumn)
                    {
                        row[i, ColumnData.CellValue] = new TableTextCell();
                        ((TableCell)row[i, ColumnData.CellValue]).Align = _columns[i].Align;
                    }
                    else 
                    {
                        // Columns created by the TableColumnCollection.Add(name, width, ...)
                        // overloads are plain TableColumn objects. They land here with an untyped
                        // TableCell that accepts any object.
                        row[i, ColumnData.CellValue] = new TableCell();
                        ((TableCell)row[i, ColumnData.CellValue]).Align = _columns[i].Align;
                    }
                }

                return row;
            }

            /// <summary>
            /// Creates a row, fills it through ItemArray (which needs exactly one value per column)
            /// and appends it, returning it for further styling. If ItemArray throws, the row is
            /// never added.
            /// </summary>
            public TableRow NewRow(params object[] columns_values)
            {
                TableRow newRow = NewRow();
                newRow.ItemArray(columns_values);
                Rows.Add(newRow);
                return newRow;
            }
        }



        #region Columns classes
        /// <summary>
        /// Describes a column of a Table object.
        /// </summary>
        public class TableColumn
        {
            private int _colspan;
            private int _rowspan;
            private int _width; //in %
            private string _name;
            /// <summary>
            /// A template cell supplied by the subclass constructors, which NewRow does not use. In
            /// a row's column copy, this field holds that row's actual cell.
            /// </summary>
            private TableCell _content;
            private StringAlignment _align;
            private VerticalAlignment _valign;
            private TextFormat _format;
            private Color _headerBackColor;
            private Color _headerForeColor;
            private Color _cellBackColor;
            private string _headerText;
            private string _headerUnit;
            private bool _isSortable; // only for HTML not for MIGRADOC
            public bool Hide { get; set; }

            public int PercentageWidth
            {
                get { return _width; }
                set { _width = value; }
            }

            public int ColSpan
            {
                get { return _colspan; }
                set { _colspan = value; }
            }

            public int RowSpan
            {
                get { return _rowspan; }
                set { _rowspan = value; }
            }
            
            /// <summary>
            /// Renaming is not checked against the other columns; name uniqueness is enforced only
            /// when a column passes through TableColumnCollection.Add.
            /// </summary>
            public string ColumnName
            {
                get { return _name; }
                set
                {
                    _name = value;
                    
                }
            }

            /// <summary>
            /// Please make sure to call ColumnName property before calling Cell property to avoid inconsistencies.
            /// </summary>
            [Browsable(false)] 
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            [EditorBrowsable(EditorBrowsableState.Advanced)]
            public virtual TableCell Cell
            { get { return _content; } set { _content = value; } }

            public StringAlignment Align
            {
                get { return _align; }
                set { _align = value; }
            }

            public virtual VerticalAlignment VerticalAlign
            {
                get { return _valign; }
                set { _valign = value; }
            }

            /// <summary>
            /// HasFlag tests bit overlap on sequential values. With the members as declared, each
            /// check trips only for values containing all the bits of 7, such as LowerCase |
            /// UpperCase (3 | 4 = 7) or Capitalize | LowerCase (5 | 3 = 7). Plain Capitalize (5)
            /// contains UpperCase's bit, hence the value != Capitalize exclusion in the second
            /// check.
            /// </summary>
            public TextFormat HeaderFormat
            {
                get { return _format; }
                set
                {
                    if (value.HasFlag(TextFormat.Capitalize) && value.HasFlag(TextFormat.LowerCase))
                        throw new Exception("Capitalize and LowerCase aren't compatible together.");
                    if (value.HasFlag(TextFormat.Capitalize) && value.HasFlag(TextFormat.UpperCase) && value != TextFormat.Capitalize)
                        throw new Exception("Capitalize and UpperCase aren't compatible together.");
                    if (value.HasFlag(TextFormat.LowerCase) && value.HasFlag(TextFormat.UpperCase))
                        throw new Exception("LowerCase and UpperCase aren't compatible together.");

                    _format = value;
                }
            }

            public Color HeaderBackgroundColor
            {
                get { return _headerBackColor; }
                set { _headerBackColor = value; }
            }

            public Color HeaderForeColor
            {
                get { return _headerForeColor; }
                set { _headerForeColor = value; }
            }

            public Color CellBackgroundColor
            {
                get { return _cellBackColor; }
                set { _cellBackColor = value; }
            }

            public string HeaderText
            {
                get { return _headerText; }
                set { _headerText = value; }
            }

            public string HeaderUnit
            {
                get { return _headerUnit; }
                set { _headerUnit = value; }
            }

            /// <summary>
            /// This property affects only web pages.
            /// Because of migradoc technical impossibility, sortable tables produced 
            /// by MIGRADOC and HTML will have dis-homogeneus appearance.
            /// </summary>
            public virtual bool IsSortable
            {
                get { return _isSortable; }
                set { _isSortable = value; }
            }

            public TableColumn() : this(null) { }

            /// <summary>
            /// Defaults: span 1 by 1, width 100, Near alignment, Normal header format, transparent
            /// header and cell backgrounds, black header text, sorting off. The template may be
            /// null, as with the parameterless constructor.
            /// </summary>
            public TableColumn(TableCell template)
            {
                _colspan = 1;
                _rowspan = 1;
                _name = string.Empty;
                _headerBackColor = Color.Transparent;
                _headerForeColor = Color.Black;
                _cellBackColor = Color.Transparent;
                _headerText = string.Empty;
                _headerUnit = string.Empty;
                _width = 100;
                _align = StringAlignment.Near;
                _format = TextFormat.Normal;
                _content = template;
                _isSortable = false;
            }

            /// <summary>
            /// Used when a row copies the table's columns. Copies alignment, header format,
            /// vertical alignment, name and width; spans, colours, header text, unit, Hide and
            /// sorting are left at the new column's defaults. Cell contents are copied only into an
            /// existing destination cell, and a fresh TableColumn has none, so row copies start
            /// with a null Cell until NewRow assigns one.
            /// </summary>
            public void CopyTo(TableColumn new_column)
            {
                new_column.Align = _align;
                if (_content != null)
                    _content.CopyTo(new_column.Cell);
                new_column.HeaderFormat = _format;
                new_column.VerticalAlign = _valign;
                new_column.ColumnName = _name;
                new_column.PercentageWidth = _width;
            }

            /// <summary>
            /// Positional access used by TableRow: 0 is the name, 1 the width, 2 the alignment, 3
            /// the header format, and any other number the cell. The setter casts to the slot's
            /// type and rethrows a failed cast as a general Exception naming the record and value.
            /// HeaderFormat's compatibility checks are not applied on this path.
            /// </summary>
            internal object this[int record]
            {
                get
                {
                    switch (record)
                    {
                        case 0: return _name;
                        case 1: return _width;
                        case 2: return _align;
                        case 3: return _format;
                        default: return _content;
                    }
                }
                set
                {
                    try
                    {
                        switch (record)
                        {
                            case 0: _name = (string)value; break;
                            case 1: _width = (int)value; break;
                            case 2: _align = (StringAlignment)value; break;
                            case 3: _format = (TextFormat)value; break;
                            default: _content = (TableCell)value; break;
                        }
                    }
                    catch { throw new Exception(string.Format("Wrong column assignment: record {0}, value {1}", record.ToString(), value.ToString())); }
                }
            }
        }


        /// <summary>
        /// Column whose rows get TableCheckBoxCell cells holding bool values, with sorting off. The
        /// parameterless form passes a null name and width -1.
        /// </summary>
        public class TableCheckBoxColumn : TableColumn
        {
            //CheckBox is centered only by default, but can be changed by user.
            public override VerticalAlignment VerticalAlign { get; set; }

            public override bool IsSortable
            {
                get;
                set;
            }

            public TableCheckBoxColumn() : this(null, -1) { }

            /// <summary>
            /// Lets TableRadioButtonColumn supply its own cell type while still deriving from this
            /// class.
            /// </summary>
            internal TableCheckBoxColumn(TableCell cellType) : base(cellType) { }

            public TableCheckBoxColumn(string columnName, int percentageWidth)
                : base(new TableCheckBoxCell())
            {
                ColumnName = columnName;
                PercentageWidth = percentageWidth;
                IsSortable = false;
            }
        }


        /// <summary>
        /// Image column whose rows get TableImageCell cells. Vertical alignment starts at Middle,
        /// and horizontal alignment takes the given value (Center for the parameterless
        /// constructor).
        /// </summary>
        public class TableImageColumn : TableColumn
        {
            //image is centered only by default, but can be changed by user.
            public override VerticalAlignment VerticalAlign { get; set; }

            public override bool IsSortable
            {
                get;
                set;
            }

            public TableImageColumn() : this(null, -1, StringAlignment.Center) { }

            public TableImageColumn(string columnName, int percentageWidth, StringAlignment align)
                : base(new TableImageCell())
            {
                ColumnName = columnName;
                PercentageWidth = percentageWidth;
                Align = align;
                IsSortable = false;
                VerticalAlign = VerticalAlignment.Middle;
            }
        }


        /// <summary>
        /// Chart column whose rows get TableChartCell cells, with vertical alignment Middle. It
        /// does not override IsSortable, so it uses the base field, which the base constructor sets
        /// to false.
        /// </summary>
        public class TableChartColumn : TableColumn
        {
            //chart is centered only by default, but can be changed by user.
            public override VerticalAlignment VerticalAlign { get; set; }

            public TableChartColumn() : this(null, -1) { }

            public TableChartColumn(string columnName, int percentageWidth)
                : base(new TableChartCell())
            {
                ColumnName = columnName;
                PercentageWidth = percentageWidth;
                VerticalAlign = VerticalAlignment.Middle;
            }
        }


        /// <summary>
        /// Radio-button column. NewRow gives its rows TableRadioButtonCell cells, which store a
        /// checked flag followed by a group name for each entry.
        /// </summary>
        public class TableRadioButtonColumn : TableCheckBoxColumn
        {
            //RadioButton is centered only by default, but can be changed by user.
            public override VerticalAlignment VerticalAlign { get; set; }

            public override bool IsSortable
            {
                get;
                set;
            }

            public TableRadioButtonColumn() : this(null, -1) { }

            public TableRadioButtonColumn(string columnName, int percentageWidth)
                : base(new TableRadioButtonCell())
            {
                ColumnName = columnName;
                PercentageWidth = percentageWidth;
                IsSortable = false;
            }
        }


        /// <summary>
        /// Text column whose rows get TableTextCell cells, which split text on line-break markers.
        /// The format goes through the validating HeaderFormat setter, so an incompatible
        /// combination throws during construction.
        /// </summary>
        public class TableTextColumn : TableColumn
        {
            public override VerticalAlignment VerticalAlign { get; set; }

            public TableTextColumn() : this(null, -1, StringAlignment.Near, TextFormat.Normal) { }

            public TableTextColumn(string columnName, int percentageWidth) : this(columnName, percentageWidth, StringAlignment.Near, TextFormat.Normal) { }

            public TableTextColumn(string columnName, int percentageWidth, StringAlignment align)
                : this(columnName, percentageWidth, align, TextFormat.Normal) { }

            public TableTextColumn(string columnName, int percentageWidth, TextFormat format)
                : this(columnName, percentageWidth, StringAlignment.Near, format) { }

            public TableTextColumn(string columnName, int percentageWidth, StringAlignment align, TextFormat format)
                : base(new TableTextCell())
            {
                ColumnName = columnName;
                PercentageWidth = percentageWidth;
                Align = align;
                HeaderFormat = format;
            }
        }
        #endregion

        #region Table's Row class
        /// <summary>
        /// Describes a row of a Table object.
        /// </summary>
        public class TableRow
        {
            /// <summary>
            /// This row's own copy of the table's columns. Each copy's Cell carries this row's
            /// content, so per-row cell settings live here and not on the table's columns.
            /// </summary>
            internal TableColumnCollection _columns;
            private Color _back;
            private TextFormat _format;

            /// <summary>
            /// Copies the table's columns as they are at this moment, adding them one by one
            /// through TableColumnCollection.Add. Column names must therefore still be unique,
            /// because the copies go through the same duplicate check.
            /// </summary>
            internal TableRow(Table owner)
            {
                _columns = new TableColumnCollection(owner);
                owner._columns.CopyTo(_columns);
            }

            /// <summary>
            /// Hides table's row from table.
            /// </summary>  
            public bool Hide { get; set; }

            /// <summary>
            /// Pushes the colour into every cell of the row at the time of the call; a cell
            /// assigned later does not receive it. Every column copy needs a cell, as NewRow
            /// provides, otherwise the loop dereferences a null Cell.
            /// </summary>
            public Color BackgroundColor
            {
                get { return _back; }
                set
                {
                    _back = value;
                    for (int i = 0; i < _columns.Count; i++)
                        this[i].Cell.BackgroundColor = _back;
                }
            }

            /// <summary>
            /// Runs the same compatibility checks as TableColumn.HeaderFormat, then applies the
            /// format to every cell, where TableCell.Format checks it again.
            /// </summary>
            public virtual TextFormat Format
            {
                get { return _format; }
                set
                {
                    if (value.HasFlag(TextFormat.Capitalize) && value.HasFlag(TextFormat.LowerCase))
                        throw new Exception("Capitalize and LowerCase aren't compatible together.");
                    if (value.HasFlag(TextFormat.Capitalize) && value.HasFlag(TextFormat.UpperCase) && value != TextFormat.Capitalize)
                        throw new Exception("Capitalize and UpperCase aren't compatible together.");
                    if (value.HasFlag(TextFormat.LowerCase) && value.HasFlag(TextFormat.UpperCase))
                        throw new Exception("LowerCase and UpperCase aren't compatible together.");

                    _format = value;
                    for (int i = 0; i < _columns.Count; i++)
                        this[i].Cell.Format = _format;
                }
            }

            public TableColumn this[int columnIndex]
            {
                get
                {
                    return _columns[columnIndex];
                }
            }

            /// <summary>
            /// Converts the ColumnData value to its number and hands it to TableColumn's internal
            /// positional indexer.
            /// </summary>
            public object this[int columnIndex, ColumnData record]
            {
                get
                {
                    return _columns[columnIndex][(int)record];
                }
                set
                {
                    _columns[columnIndex][(int)record] = value;
                }
            }

            /// <summary>
            /// Looks the column up by case-sensitive name and throws if no column has that name.
            /// </summary>
            public object this[string columnName, ColumnData record]
            {
                get
                {
                    return _columns[columnName][(int)record];
                }
                set
                {
                    _columns[columnName][(int)record] = value;
                }
            }

            /// <summary>
            /// Called by TableColumnCollection for each row when a column is removed; out-of-range
            /// indexes are ignored. The cast reaches CollectionBase.RemoveAt rather than
            /// TableColumnCollection.RemoveAt, which would walk all the table's rows again; here
            /// only this row's copy is removed.
            /// </summary>
            internal void RemoveColumn(int columnIndex)
            {
                if (columnIndex < 0 || columnIndex >= _columns.Count)
                    return;

                ((System.Collections.CollectionBase)_columns).RemoveAt(columnIndex);
            }


            /// <summary>
            /// Overwrites this row's column copies position by position, and the count must match
            /// exactly. The cell is assigned by reference, so the row then shares the cell object
            /// with the passed column, along with its contents and any later changes.
            /// </summary>
            public void ItemArray(TableColumn[] columns)
            {
                if (columns == null)
                    throw new Exception("ItemArray array is null");
                if (columns.Length != _columns.Count)
                    throw new Exception("ItemArray doesn't match with columns count");

                for (int i = 0; i < columns.Length; i++)
                {
                    this[i, ColumnData.ColumnName] = columns[i].ColumnName;
                    this[i, ColumnData.Width] = columns[i].PercentageWidth;
                    _columns[i].Align = columns[i].Align;
                    this[i, ColumnData.CellValue] = columns[i].Cell;
                }
            }

            /// <summary>
            /// Routes each value by the cell type NewRow created: bool for checkbox, Image for
            /// image, a two-element object[] {bool, string} for radio, any object via ToString for
            /// text, Chart for chart, and raw objects otherwise. A value of the wrong type fails at
            /// its cast.
            /// </summary>
            public void ItemArray(params object[] values)
            {
                if (values == null)
                    throw new Exception("ItemArray array is null");
                if (values.Length != _columns.Count)
                    throw new Exception("ItemArray doesn't match with columns count");

                for (int i = 0; i < values.Length; i++)
                {
                    TableCell cell = (TableCell)this[i, ColumnData.CellValue];

                    // Radio cells are also checkbox cells, so they are excluded here and handled
                    // in their own branch below.
                    if (cell is TableCheckBoxCell && !(cell is TableRadioButtonCell))
                        ((TableCheckBoxCell)cell).Add((bool)values[i]);
                    else if (cell is TableImageCell)
                        ((TableImageCell)cell).Add((Image)values[i]);
                    else if (cell is TableRadioButtonCell)
                    {
                        object[] value = (object[])values[i];
                        ((TableRadioButtonCell)cell).Add((bool)value[0], (string)value[1]);
                    }
                    else if (cell is TableTextCell)
                        ((TableTextCell)cell).Add(values[i].ToString());
                    else if (cell is TableChartCell)
                        ((TableChartCell)cell).Add((Chart)values[i]);
                    else
                        cell.Add(values[i]);

                    // A null after a value, where the next cell is a text cell, merges the two.
                    // The next value becomes an empty string, which TableTextCell.Add ignores, and
                    // this row's column copy gets ColSpan 2. For example, ("Total", null, 5)
                    // leaves column 1 empty and spans column 0 over two. The empty string is
                    // written into the values array, which is the caller's own array when one is
                    // passed.
                    if (i < values.Length - 1 && values[i + 1] == null && (TableCell)this[i + 1, ColumnData.CellValue] is TableTextCell)
                    {
                        values[i + 1] = string.Empty;
                        _columns[i].ColSpan = 2;
                    }

                }
            }
        }
        #endregion

        #region Cells classes
        /// <summary>
        /// Base cell: an ordered list of content objects plus background, tooltip, text format,
        /// alignment and per-side Borders (all unspecified at first). Subclasses restrict what Add
        /// accepts.
        /// </summary>
        public class TableCell
        {
            /// <summary>
            /// Subclasses append to this list directly, and Get returns this same list, not a copy.
            /// </summary>
            internal List<object> _cell;
            private Color _back;
            private string _ttip;
            private TextFormat _format;
            private StringAlignment _align;

            public virtual TextFormat Format
            {
                get { return _format; }
                set
                {
                    if (value.HasFlag(TextFormat.Capitalize) && value.HasFlag(TextFormat.LowerCase))
                        throw new Exception("Capitalize and LowerCase aren't compatible together.");
                    if (value.HasFlag(TextFormat.Capitalize) && value.HasFlag(TextFormat.UpperCase) && value != TextFormat.Capitalize)
                        throw new Exception("Capitalize and UpperCase aren't compatible together.");
                    if (value.HasFlag(TextFormat.LowerCase) && value.HasFlag(TextFormat.UpperCase))
                        throw new Exception("LowerCase and UpperCase aren't compatible together.");

                    _format = value;
                }
            }

            public virtual StringAlignment Align
            {
                get { return _align; }
                set { _align = value; }
            }

            public Color BackgroundColor
            {
                get { return _back; }
                set { _back = value; }
            }

            public string ToolTip
            {
                get { return _ttip; }
                set { _ttip = value; }
            }

            public Borders Borders
            {
                get;
                set;
            }

            public TableCell()
            {
                _cell = new List<object>();

                _back = Color.Transparent;
                _ttip = null;
                _format = TextFormat.Normal;
                _align = StringAlignment.Near;

                Borders = new Borders();
            }

            public virtual void Add(object element)
            {
                _cell.Add(element);
            }

            public List<object> Get()
            {
                return _cell;
            }

            /// <summary>
            /// Empties the destination's current list object, then gives the destination a new
            /// shallow copy of this cell's list. The contained items are shared, and any code still
            /// holding the old list from Get sees it empty. Format, alignment, colours and borders
            /// are not copied. A null destination is ignored.
            /// </summary>
            public void CopyTo(TableCell destination)
            {
                if (destination == null)
                    return;

                destination._cell.Clear();
                destination._cell = _cell.ToList();
            }
        }


        /// <summary>
        /// Stores bool values only. Add(object) casts its argument, so a value that is not a bool
        /// throws.
        /// </summary>
        public class TableCheckBoxCell : TableCell
        {

            public TableCheckBoxCell()
            { }

            public virtual void Add(bool checkedStatus)
            {
                _cell.Add(checkedStatus);
            }

            public override void Add(object element)
            {
                Add((bool)element);
            }

        }


        /// <summary>
        /// Image here is the nested Document.Image element, not System.Drawing.Image, so a bitmap
        /// must be wrapped first. Image() returns the first stored item, or null when the cell is
        /// empty.
        /// </summary>
        public class TableImageCell : TableCell
        {
            public TableImageCell()
            { }

            public void Add(Image image)
            {
                _cell.Add(image);
            }

            public Image Image()
            {
                if (_cell.Count == 0)
                    return null;

                return (Image)_cell[0];
            }

            public override void Add(object element)
            {
                Add((Image)element);
            }
        }

        /// <summary>
        /// Stores Chart elements. Chart() returns the first stored item, or null when the cell is
        /// empty.
        /// </summary>
        public class TableChartCell : TableCell
        {
            public TableChartCell()
            { }

            public void Add(Chart chart)
            {
                _cell.Add(chart);
            }

            public Chart Chart()
            {
                if (_cell.Count == 0)
                    return null;

                return (Chart)_cell[0];
            }

            public override void Add(object element)
            {
                Add((Chart)element);
            }
        }


        /// <summary>
        /// Both single-argument Adds are overridden to do nothing, so entries enter only through
        /// Add(bool, string), which appends two items: the checked flag, then the group name. A
        /// cell with one button therefore holds [true, "groupA"], and ItemArray reaches this
        /// through its radio branch.
        /// </summary>
        public class TableRadioButtonCell : TableCheckBoxCell
        {
            public TableRadioButtonCell()
            { }

            public void Add(bool checkedStatus, string groupName)
            {
                _cell.Add(checkedStatus);
                _cell.Add(groupName);
            }

            public override void Add(bool checkedStatus)
            { }

            public override void Add(object element)
            { }

        }


        /// <summary>
        /// Holds text split into lines with NewLine items between them. Breaks are the &lt;br&gt;
        /// variants, real CR/LF breaks, and the literal two-character text \n or \r\n; empty pieces
        /// are dropped, so "a\n\nb" gives "a", NewLine, "b". The string constructor stores its
        /// value as a single item without splitting.
        /// </summary>
        public class TableTextCell : TableCell
        {
            public TableTextCell()
            { }

            public TableTextCell(string value)
            {
                _cell.Add(value);
            }

            public void Add(string text)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    string[] lines = text.Split(new string[] { "<br>", "<br />", "<br/>", @"\n", "\n", "\r\n", @"\r\n" }, StringSplitOptions.RemoveEmptyEntries);

                    for (int i = 0; i < lines.Length; i++)
                    {
                        _cell.Add(lines[i]);

                        if (i < lines.Length - 1)
                            _cell.Add(new NewLine());
                    }
                }
            }

            public void Add(NewLine text)
            {
                _cell.Add(text);
            }

            /// <summary>
            /// NewLine objects are kept as markers; anything else is cast to string, so a
            /// non-string value throws. ItemArray avoids this by calling ToString first.
            /// </summary>
            public override void Add(object element)
            {
                if (element is NewLine)
                    Add((NewLine)element);
                else
                    Add((string)element);
            }
        }
        #endregion

        #region Collection classes

        //This is an object that collects characteristics about the Paragraph and Filling Cell object
        public class ContentCollection : System.Collections.CollectionBase
        {
            /// <summary>
            /// Uses the same separators as TableTextCell but with StringSplitOptions.None, so blank
            /// lines survive as empty strings: "a\n\nb" gives "a", NewLine, "", NewLine, "b". A
            /// null or empty string adds nothing.
            /// </summary>
            public void Add(string content)
            {
                if (!string.IsNullOrEmpty(content))
                {
                    string[] lines = content.Split(new string[] { "<br>", "<br />", "<br/>", @"\n", "\n", "\r\n", @"\r\n" }, StringSplitOptions.None);

                    for (int i = 0; i < lines.Length; i++)
                    {
                        List.Add(lines[i]);

                        if (i < lines.Length - 1)
                            List.Add(new NewLine());
                    }
                }
            }

            public void Add(FormattedText content)
            {
                if (content != null)
                    List.Add(content);
            }

            public void Add(Image content)
            {
                if (content != null)
                    List.Add(content);
            }

            public void Add(Chart content)
            {
                if (content != null)
                    List.Add(content);
            }

            public void Add(NewLine content)
            {
                if (content != null)
                    List.Add(content);
            }

            /// <summary>
            /// Entry point for Paragraph's constructor and CopyTo. Strings are split as above, and
            /// any other non-null object, of any type, is stored whole.
            /// </summary>
            internal void Add(object content)
            {
                if (content != null)
                {
                    if (content is string)
                        Add((string)content);
                    else
                        List.Add(content);
                }
            }

            /// <summary>
            /// Appends rather than replaces. Each item goes through Add(object), so the target
            /// keeps its existing contents.
            /// </summary>
            public void CopyTo(ContentCollection collection)
            {
                foreach (object item in List)
                    collection.Add(item);
            }

            /// <summary>
            /// An out-of-range index is rethrown as a general Exception carrying the index. The
            /// setter stores any object as is, without splitting strings.
            /// </summary>
            public object this[int index]
            {
                get
                {
                    try { return List[index]; }
                    catch { throw new Exception("Paragraph content Out Of Range: " + index.ToString()); }
                }
                set
                {
                    try { List[index] = value; }
                    catch { throw new Exception("Paragraph content Out Of Range: " + index.ToString()); }
                }
            }
        }

        /// <summary>
        /// Decribes which columns are settable in a Table object.
        /// </summary>
        public class TableColumnCollection : System.Collections.CollectionBase
        {
            /// <summary>
            /// The owning table, whose rows Remove(string) and RemoveAt walk to drop the same
            /// column index. A row's own collection points at the same table.
            /// </summary>
            private readonly Table table;

            public TableColumnCollection(Table table)
            {
                this.table = table;
            }

            /// <summary>
            /// Throws on a second column with an equal name (case-sensitive, with null equal to
            /// null). The duplicate check is a linear scan.
            /// </summary>
            public void Add(TableColumn column)
            {
                TableColumn existing;
                if (TryGetValue(column.ColumnName, out existing))
                    throw new Exception("Column name already exist");

                List.Add(column);
            }

            /// <summary>
            /// These overloads build a plain TableColumn, so NewRow gives it an untyped TableCell.
            /// </summary>
            public TableColumn Add(string columnName, int percentageWidth, StringAlignment align)
            {
                TableColumn newColumn = new TableColumn();
                newColumn.ColumnName = columnName;
                newColumn.PercentageWidth = percentageWidth;
                newColumn.Align = align;

                Add(newColumn);

                return newColumn;
            }

            public TableColumn Add(string columnName, int percentageWidth, TextFormat style)
            {
                TableColumn newColumn = new TableColumn();
                newColumn.ColumnName = columnName;
                newColumn.PercentageWidth = percentageWidth;
                // HeaderFormat's setter validates the style and may throw before the column is
                // added.
                newColumn.HeaderFormat = style;

                Add(newColumn);

                return newColumn;
            }

            public TableColumn Add(string columnName, int percentageWidth, StringAlignment align, TextFormat style)
            {
                TableColumn newColumn = new TableColumn();
                newColumn.ColumnName = columnName;
                newColumn.PercentageWidth = percentageWidth;
                newColumn.Align = align;
                newColumn.HeaderFormat = style;

                Add(newColumn);

                return newColumn;
            }

            /// <summary>
            /// Null entries are skipped. A duplicate name throws partway through, leaving the
            /// earlier columns already added.
            /// </summary>
            public void AddRange(TableColumn[] columns)
            {
                for (int i = 0; i < columns.Length; i++)
                    if (columns[i] != null)
                        Add(columns[i]);
            }

            public int IndexOf(TableColumn column)
            {
                return List.IndexOf(column);
            }

            /// <summary>
            /// Goes through the name indexer, so an unknown name throws instead of returning -1.
            /// </summary>
            public int IndexOf(string columnName)
            {
                return List.IndexOf(this[columnName]);
            }

            /// <summary>
            /// Removes from this collection only; existing rows keep their copy of the column.
            /// Remove(string) and RemoveAt also update the rows.
            /// </summary>
            public void Remove(TableColumn column)
            {
                List.Remove(column);
            }

            /// <summary>
            /// The index is read before removal and then removed from every row. This relies on
            /// rows holding their columns in the table's order, which is how the row constructor
            /// copies them.
            /// </summary>
            public void Remove(string columnName)
            {
                TableColumn column = this[columnName];
                if (column != null)
                {
                    int columnIndex = IndexOf(column);
                    Remove(column);
                    foreach (TableRow row in table.Rows)
                        row.RemoveColumn(columnIndex);
                }
            }

            /// <summary>
            /// An out-of-range index throws from the indexer before anything is removed.
            /// </summary>
            public void RemoveAt(int columnIndex)
            {
                TableColumn column = this[columnIndex];
                if (column != null)
                {
                    Remove(column);
                    foreach (TableRow row in table.Rows)
                        row.RemoveColumn(columnIndex);
                }
            }

            /// <summary>
            /// Fills the target with fresh plain TableColumn copies, so column subclasses are not
            /// kept in a row. That is why NewRow checks the table's columns, not the row's, to
            /// choose cell types.
            /// </summary>
            public void CopyTo(TableColumnCollection collection)
            {
                foreach (TableColumn column in List)
                {
                    TableColumn new_column = new TableColumn();
                    column.CopyTo(new_column);
                    collection.Add(new_column);
                }
            }

            public TableColumn this[int index]
            {
                get
                {
                    try { return (TableColumn)List[index]; }
                    catch { throw new Exception("Column Out Of Range: " + index.ToString()); }
                }
            }

            public TableColumn this[string name]
            {
                get
                {
                    if (name == null)
                        throw new Exception("Column name is null");

                    TableColumn cRet;
                    if (!TryGetValue(name, out cRet))
                        throw new Exception("Column not found. Names are case sensitive: " + name);
                    return cRet;
                }
            }

            /// <summary>
            /// Scans every column and keeps the last match. Since Add refuses duplicates, there is
            /// at most one match unless a column is renamed afterwards.
            /// </summary>
            private bool TryGetValue(string name, out TableColumn column)
            {
                column = null;
                foreach (TableColumn candidate in List)
                    if (candidate.ColumnName == name)
                        column = candidate;

                return column != null;
            }
        }


        /// <summary>
        /// Describes each row in the Table object.
        /// </summary>
        public class TableRowCollection : System.Collections.CollectionBase
        {
            private readonly Table table;

            public TableRowCollection(Table table)
            {
                this.table = table;
            }


            /// <summary>
            /// Appends without checking which table created the row or whether it is already
            /// present.
            /// </summary>
            public void Add(TableRow row)
            {
                List.Add(row);
            }

            /// <summary>
            /// A row not in the collection is ignored.
            /// </summary>
            public void Remove(TableRow row)
            {
                if (List.Contains(row))
                    List.Remove(row);
            }

            /// <summary>
            /// Out-of-range indexes are ignored, unlike TableColumnCollection.RemoveAt, which
            /// throws.
            /// </summary>
            public void Remove(int rowIndex)
            {
                if (rowIndex < 0 || rowIndex >= List.Count)
                    return;

                List.RemoveAt(rowIndex);
            }


            public int IndexOf(TableRow row)
            {
                return List.IndexOf(row);
            }

            /// <summary>
            /// Hides CollectionBase's non-generic enumerator, so foreach over Rows yields TableRow
            /// directly, as TableColumnCollection.Remove relies on.
            /// </summary>
            public new IEnumerator<TableRow> GetEnumerator()
            {
                return List.Cast<TableRow>().GetEnumerator();
            }

            /// <summary>
            /// An out-of-range index is rethrown as a general Exception carrying the index.
            /// </summary>
            public TableRow this[int index]
            {
                get
                {
                    try { return (TableRow)List[index]; }
                    catch { throw new Exception("Row Out Of Range: " + index.ToString()); }
                }
            }
        }
        #endregion
    }
}
