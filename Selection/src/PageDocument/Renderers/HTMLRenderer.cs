/*
 * Turns a Document's element list into HTML, either as a complete page or as a body fragment.
 * Render copies the CSS and JavaScript gathered by AddCSS, AddJavaScript, InjectCSS and
 * InjectJavascript, adds the embedded library and style resources picked by the Use flags, and
 * fills the page template with them and with the markup from RenderBodyOnly. RenderBodyOnly hands
 * each element to a Parse method chosen by its type, and those methods build tags with small
 * Format helpers that turn margins, padding, font sizes, colours and borders into CSS classes and
 * inline styles. Charts become a canvas plus an inline script that builds a Chart.js object and
 * passes its drawn image to an updateChartImage function when the animation completes.
 * RenderBodyOnly stores the document's title, owner and default font size in fields that later
 * calls read, so one instance carries state from one render to the next.
 */
using zentaVio.Properties;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using static zentaVio.Generic;
using static PageDocument.Document;

namespace PageDocument.Renderers
{

    /// <summary>
    /// An instance keeps its settings and its injected CSS and JavaScript between calls, so a
    /// reused renderer repeats any injected text in every later page. The Parse methods are public
    /// and can be called one at a time, but ParseChart and ParseTable then use whatever owner and
    /// font size the last RenderBodyOnly left behind.
    /// </summary>
    public class HtmlRenderer
    {

        #region Private Attributes

        /// <summary>
        /// Language code passed to the page template as its first argument; it is not checked, so
        /// any string given to IsoLanguage is written out as is.
        /// </summary>
        private string _iso;

        /// <summary>
        /// Title for the template; RenderBodyOnly overwrites it with a document's non-empty title,
        /// and that value stays for later renders until PageTitle or another titled document
        /// changes it.
        /// </summary>
        private string _title;
        private string _body;
        /// <summary>
        /// Copied from Document.Owner on each RenderBodyOnly and null before the first one;
        /// ParseChart uses it to choose which updateChartImage call the chart's animation callback
        /// makes.
        /// </summary>
        private string _owner;
        /// <summary>
        /// When set, Render appends the style resource after any CSS added through AddCSS or
        /// InjectCSS; only Render reads this flag, so RenderBodyOnly output is the same either way.
        /// </summary>
        private bool _defaultCSS;
        /// <summary>
        /// jQuery is also added whenever _useBootstrap is set, so clearing this flag alone does not
        /// remove it from the page.
        /// </summary>
        private bool _useJQuery;
        /// <summary>
        /// Adds the Bootstrap stylesheet at the front of the CSS and the Bootstrap script after the
        /// injected JavaScript.
        /// </summary>
        private bool _useBootstrap;
        /// <summary>
        /// Adds the chart and chart_stuff scripts; ParseChart writes its script whether or not this
        /// is set, and that script calls new Chart, so the library has to reach the page through
        /// this flag or through injected code.
        /// </summary>
        private bool _useCharts;

        /// <summary>
        /// Buffers for caller-supplied CSS and JavaScript; Render works on copies of them, so the
        /// library resources it adds never build up here and repeated renders do not duplicate
        /// them.
        /// </summary>
        private StringBuilder _css;
        private StringBuilder _js;

        /// <summary>
        /// Base font size in em for table header and body cells; RenderBodyOnly replaces it with
        /// document.FontSize_Default, and tables with the Notes rendering style use 85 percent of
        /// it, so 1.0 becomes 0.85em.
        /// </summary>
        private float _defaultFontSize = 1.0f; // used for table

        /// <summary>
        /// Fallback palette for chart series whose colour is Color.Empty; ParseChartColor picks the
        /// entry at the series index modulo the array length, so with these 17 entries the series
        /// at index 17 reuses the first colour.
        /// </summary>
        private static Color[] customColors = new Color[]
        {
            Color.FromArgb(79, 129, 189),
            Color.FromArgb(192, 80, 77),
            Color.FromArgb(155, 187, 89),
            Color.FromArgb(110, 84, 141),
            Color.FromArgb(61, 150, 174),
            Color.FromArgb(219, 132, 61),
            Color.FromArgb(142, 165, 203),
            Color.FromArgb(145, 232, 225),
            Color.FromArgb(124, 181, 236),
            Color.FromArgb(67, 67, 72),
            Color.FromArgb(144, 237, 125),
            Color.FromArgb(247, 163, 92),
            Color.FromArgb(128, 133, 233),
            Color.FromArgb(241, 92, 128),
            Color.FromArgb(228, 211, 84),
            Color.FromArgb(43, 144, 143),
            Color.FromArgb(244, 91, 91)
        };

        #endregion

        #region Constructors

        /// <summary>
        /// Starts with every optional resource off, empty CSS and JavaScript buffers, an empty
        /// title and en as the language; _owner stays null until a document is rendered.
        /// </summary>
        public HtmlRenderer()
        {

            _defaultCSS = false;
            _useJQuery = false;
            _useBootstrap = false;
            _useCharts = false;

            _css = new StringBuilder(string.Empty);
            _js = new StringBuilder(string.Empty);
            _body = string.Empty;
            _iso = "en";
            _title = string.Empty;

        }

        #endregion

        #region HTML Properties

        /// <summary>
        /// HTML page language. Default is "en".
        /// </summary>
        public string IsoLanguage
        {
            get { return _iso; }
            set { _iso = value; }
        }

        /// <summary>
        /// Page title.
        /// </summary>
        public string PageTitle
        {
            get { return _title; }
            set { _title = value; }
        }

        /// <summary>
        /// Including or not the provided CSS that helps display the HTML page with nice rendering.
        /// </summary>
        public bool UseDefaultCSS
        {
            get { return _defaultCSS; }
            set { _defaultCSS = value; }
        }

        /// <summary>
        /// Including or not the JQuery scripts.
        /// </summary>
        public bool UseJQuery
        {
            get { return _useJQuery; }
            set { _useJQuery = value; }
        }

        /// <summary>
        /// Including or not the CSS and JS scripts for Bootstrap.
        /// </summary>
        public bool UseBootstrap
        {
            get { return _useBootstrap; }
            set { _useBootstrap = value; }
        }

        /// <summary>
        /// Including or not the JS script for Charts.
        /// </summary>
        public bool UseCharts
        {
            get { return _useCharts; }
            set { _useCharts = value; }
        }

        /// <summary>
        /// For encapsulated document, allows to clear the body, so it could be used later (if repeating renders). For performance, use with caution.
        /// </summary>
        public void ClearBody()
        {
            // Only _body is reset here; injected CSS and JavaScript, the title and the Use flags
            // are all kept.
            _body = string.Empty;
        }

        #endregion

        #region HTML Public Methods

        /// <summary>
        /// Inject some CSS code into the resulting HTML page.
        /// </summary>
        public void AddCSS(string value)
        {
            // Null or empty text is ignored, and each accepted piece is followed by a line break
            // so consecutive additions stay separate, unlike InjectCSS, which appends the text
            // directly.
            if (!string.IsNullOrEmpty(value))
            {
                _css.AppendLine(value);
            }
        }

        /// <summary>
        /// Inject some JavaScript code into the resulting HTML page.
        /// </summary>
        public void AddJavaScript(string value)
        {
            // Same rules as AddCSS: null or empty text is skipped and each piece ends with a line
            // break, which keeps one added statement from running into the next.
            if (!string.IsNullOrEmpty(value))
            {
                _js.AppendLine(value);
            }
        }

        /// <summary>
        /// Create an HTML page based on the provided document using default template.
        /// </summary>
        public string Render(Document document)
        {

            string page;
            // Fixed rule passed to the template as its third argument: no margin, 20 pixels of
            // padding on each side and text selection turned off in WebKit-based browsers.
            string body = "body { margin: 0; padding-left: 20px; padding-right: 20px; -webkit-user-select:none; }";

            // Any exception during assembly, including one thrown by ParseChart, reaches the
            // caller.
            try
            {

                // Works on copies so the resources inserted below stay out of _css and _js; every
                // Render starts again from only the caller-supplied text.
                StringBuilder css = new StringBuilder(_css.ToString());
                StringBuilder js = new StringBuilder(_js.ToString());

                if (_useBootstrap)
                {
                    // Bootstrap goes first, so injected CSS and the default style, which come
                    // after it, win over Bootstrap rules of equal specificity.
                    css.Insert(0, Resources.bootstrap_css);
                }

                if (_defaultCSS)
                {
                    // The default style is appended after the injected CSS and so overrides it
                    // where rules of equal specificity collide.
                    css.Append(Resources.style);
                }

                if (_useJQuery || _useBootstrap)
                {
                    // jQuery is placed before everything else so it is defined before the
                    // Bootstrap script and any injected code that uses it.
                    js.Insert(0, Resources.jquery);
                }

                if (_useBootstrap)
                {
                    // Bootstrap's script follows the injected JavaScript, which gives the order
                    // jQuery, injected code, Bootstrap, chart scripts, page scripts.
                    js.Append(Resources.bootstrap_js);
                }

                if (_useCharts)
                {
                    // The chart library comes before chart_stuff and the page scripts; the code
                    // from ParseChart calls chart_disableLegend, cursorsDraw, cursorsUpdate and
                    // extractMeasureLabel, none of which this class defines, so they have to come
                    // from the script resources or from injected code.
                    js.Append(Resources.chart);
                    js.Append(Resources.chart_stuff);
                }

                // We'll always use our scripts...
                js.Append(Resources.scripts);

                // The template is a composite format string whose slots 0 to 5 take the language,
                // title, body rule, CSS, JavaScript and body markup, so any literal brace in the
                // template itself has to be doubled.
                page = string.Format(Resources.page,
                    _iso,
                    _title,
                    body,
                    css.ToString(),
                    js.ToString(),
                    RenderBodyOnly(document));

            }
            catch
            {
                // The bare rethrow keeps the original stack trace, so a caller sees, for example,
                // the empty chart name exception from ParseChart unchanged, and the file overload
                // can catch it.
                throw;
            }

            return page;

        }

        /// <summary>
        /// Create a *.htm file based on the provided document using default template.
        /// </summary>
        public bool Render(Document document, string filePath)
        {

            // File.WriteAllText replaces an existing file or creates a missing one, and
            // Encoding.UTF8 writes a byte order mark at the start.
            try
            {
                // The file is always written as UTF-8. A render or I/O failure returns false
                // instead of throwing, and a failed render writes no file.
                File.WriteAllText(filePath, Render(document), Encoding.UTF8);
            }
            catch
            {
                // Every exception is swallowed, so a false result does not tell the caller whether
                // rendering, the path or file access failed.
                return false;
            }

            return true;

        }

        /// <summary>
        /// Create an HTML body structure only.
        /// </summary>
        public string RenderBodyOnly(Document document)
        {

            StringBuilder body = new StringBuilder(string.Empty);

            // A null or empty element list gives an empty string without the preview wrapper, and
            // the title, owner and font size fields keep their earlier values.
            if (document._results == null) { return string.Empty; }
            if (document._results.Count == 0) { return string.Empty; }
            // A document without a title leaves any earlier title in place instead of clearing it.
            if (!string.IsNullOrEmpty(document.Title)) { _title = document.Title; }

            // Stored before any element is parsed, because ParseChart reads _owner and ParseTable
            // reads _defaultFontSize while the loop below runs.
            _owner = document.Owner;
            _defaultFontSize = document.FontSize_Default;

            // All content goes into one div with id preview; the matching close tag is added after
            // the loop.
            body.Append("<div id='preview'>");

            foreach (object element in document._results)
            {

                // Screen-only elements are left out of this output; an object that is not a
                // baseElement is never skipped by this test.
                if (element is baseElement && ((baseElement)element).ShowOnScreenOnly)
                {
                    continue;
                }

                // The type checks run in this order and the first match wins, each ending with
                // continue; an element of a type not listed here adds nothing and raises no error.
                if (element is Box)
                {
                    body.Append(ParseBox((Box)element));
                    continue;
                }

                if (element is Chart)
                {
                    body.Append(ParseChart((Chart)element));
                    continue;
                }

                if (element is FormattedText)
                {
                    body.Append(ParseFormattedText((FormattedText)element));
                    continue;
                }

                // HtmlText markup is inserted without encoding, so its text becomes live HTML in
                // the page.
                if (element is PageDocument.Document.HtmlText)
                {
                    body.Append(ParseHTML((HtmlText)element));
                    continue;
                }

                if (element is Document.Image)
                {
                    body.Append(ParseImage((Document.Image)element));
                    continue;
                }

                // NewLine and PageBreak carry no data, so their markup is fixed text.
                if (element is NewLine)
                {
                    body.Append(ParseNewLine());
                    continue;
                }

                if (element is PageBreak)
                {
                    body.Append(ParsePageBreak());
                    continue;
                }

                if (element is Paragraph)
                {
                    body.Append(ParseParagraph((Paragraph)element));
                    continue;
                }

                if (element is Section)
                {
                    body.Append(ParseSection((Section)element));
                    continue;
                }

                if (element is Table)
                {
                    body.Append(ParseTable((Table)element));
                    continue;
                }

            }

            body.Append("</div>");

            return body.ToString();

        }

        #endregion

        #region HTML Public static Methods

        /// <summary>
        /// Return jQuery code.
        /// </summary>
        public static string GetJQuery
        {
            // These static getters return raw resource text regardless of any instance's Use
            // flags, so a page assembled around RenderBodyOnly output can include the same
            // libraries.
            get { return Resources.jquery; }
        }

        /// <summary>
        /// Return Chart.js code.
        /// </summary>
        public static string GetChart
        {
            // Unlike Render, which appends the two chart resources with no separator, this joins
            // them with Environment.NewLine.
            get { return Resources.chart + Environment.NewLine + Resources.chart_stuff; }
        }

        /// <summary>
        /// Return Bootstrap JS code.
        /// </summary>
        public static string GetBootstrapJS
        {
            get { return Resources.bootstrap_js; }
        }

        /// <summary>
        /// Return JavaScript code for preview.
        /// </summary>
        public static string GetPreviewJS
        {
            get { return Resources.scripts; }
        }

        /// <summary>
        /// Return CSS code for preview.
        /// </summary>
        public static string GetPreviewCSS
        {
            get { return Resources.style; }
        }

        /// <summary>
        /// Return Bootstrap CSS code.
        /// </summary>
        public static string GetBootstrapCSS
        {
            get { return Resources.bootstrap_css; }
        }

        /// <summary>
        /// Return a formatted string with all the javascripts settled in, ready for head of the HTML.
        /// </summary>
        public static string GetFormattedAllJavascripts
        {
            get
            {
                StringBuilder builder = new StringBuilder();

                // Every script resource is included whatever the flags, and no injected JavaScript
                // is; the order also differs from Render, which puts Bootstrap's script before the
                // chart scripts.
                builder.AppendLine("<script type=\"text / javascript\">");
                builder.AppendLine(Resources.jquery);
                builder.AppendLine(Resources.chart);
                builder.AppendLine(Resources.chart_stuff);
                builder.AppendLine(Resources.bootstrap_js);
                builder.AppendLine(Resources.scripts);
                builder.AppendLine("</script>");

                return builder.ToString();
            }
        }

        /// <summary>
        /// Return a formatted string with all the CSS settled in, ready for head of the HTML.
        /// </summary>
        public static string GetFormattedAllCSSs
        {
            get
            {
                StringBuilder builder = new StringBuilder();

                // Bootstrap CSS comes before the default style, the same order Render uses when
                // both flags are set, but injected CSS is not included.
                builder.AppendLine("<style>");

                builder.AppendLine(Resources.bootstrap_css);
                builder.AppendLine(Resources.style);

                builder.AppendLine("</style>");

                return builder.ToString();
            }

        }

        #endregion

        #region Inject stuff into the body

        /// <summary>
        /// Appends with no line break and no empty check, unlike AddCSS, so text from two calls
        /// runs together unless the caller ends each piece with its own separator.
        /// </summary>
        public void InjectCSS(string css)
        {
            _css.Append(css);
        }

        public void InjectJavascript(string javascript)
        {
            // Same as InjectCSS for scripts: a statement without a trailing semicolon or newline
            // can merge with the next injected piece.
            _js.Append(javascript);
        }

        #endregion

        #region Parsing

        #region Parse elements

        /// <summary>
        /// Parse Box element.
        /// </summary>
        public string ParseBox(Box box)
        {

            // Box content is built by concatenating the HTML of each value in list order.
            string content = string.Empty;

            if (box.Value.Count != 0)
            {
                foreach (object data in box.Value)
                {

                    // Values may be FormattedText, Image, NewLine or a plain string; strings are
                    // HTML-encoded, and any other object type makes the string cast throw
                    // InvalidCastException.
                    if (data is FormattedText)
                    {
                        content += ParseFormattedText((FormattedText)data);
                    }
                    else if (data is Document.Image)
                    {
                        content += ParseImage((Document.Image)data);
                    }
                    else if (data is NewLine)
                    {
                        content += ParseNewLine();
                    }
                    else
                    {
                        content += HtmlText.HtmlEncode((string)data);
                    }

                    // With GapBetweenValues, each value except a NewLine and the last one is
                    // followed by two line breaks; for values A and B the content becomes A, two
                    // break tags, then B.
                    if (box.GapBetweenValues && !(data is NewLine))
                    {
                        if (data != box.Value[box.Value.Count - 1])
                        {
                            content += ParseNewLine();
                            content += ParseNewLine();
                        }
                    }
                }
            }

            string cssClass;
            string cssStyle;

            // The four presets use Bootstrap alert classes and no inline colours; any other preset
            // uses no class and takes foreground, background and border colours from the box,
            // written by ColorTranslator.ToHtml as a hex value or a colour name.
            switch (box.Preset)
            {
                case Box.Presets.danger:
                    cssClass = "alert alert-danger";
                    cssStyle = string.Empty;
                    break;

                case Box.Presets.info:
                    cssClass = "alert alert-info";
                    cssStyle = string.Empty;
                    break;

                case Box.Presets.success:
                    cssClass = "alert alert-success";
                    cssStyle = string.Empty;
                    break;

                case Box.Presets.warning:
                    cssClass = "alert alert-warning";
                    cssStyle = string.Empty;
                    break;

                default:

                    cssClass = string.Empty;

                    cssStyle = string.Format("color: {0}; background-color: {1}; border-color: {2}; ",
                        System.Drawing.ColorTranslator.ToHtml(box.ForeColor),
                        System.Drawing.ColorTranslator.ToHtml(box.BackgroundColor),
                        System.Drawing.ColorTranslator.ToHtml(box.BorderColor));
                    break;
            }

            // Margin and padding styles are added in every case after the preset style, so alert
            // boxes also get inline spacing; the whole box becomes one p element.
            return string.Format("<p class=\"{0}\" style=\"{1}\">{2}</p>",
                cssClass,
                cssStyle + FormatStyleMargin(box.Margin) + FormatStylePadding(box.Padding),
                content
                );
        }

        /// <summary>
        /// Parse Chart element into HTML form.
        /// </summary>
        public string ParseChart(Chart chart)
        {

            // A chart with no series produces nothing at all, not even its title or canvas, and
            // skips the name check below.
            if (chart.Series.Count == 0) { return string.Empty; }

            // The name is written unquoted after var and inside the canvas id, so it has to be a
            // valid JavaScript identifier and unique on the page, or the script fails or two
            // charts share one variable.
            if (string.IsNullOrEmpty(chart.Name))
            {
                throw new Exception("Chart Name is empty");
            }

            StringBuilder str = new StringBuilder(string.Empty);

            if (!string.IsNullOrEmpty(chart.Title))
            {

                // This paragraph only adds space above the chart and holds a single space as text;
                // the visible title is drawn by Chart.js from the title option. Its top margin is
                // Margin.Top in tenths of an em, so 15 gives 1.5em.
                str.Append(string.Format("<p class=\"text-left\" style=\"{0}\">{1}</p>",
                    "margin-top: " + (chart.Margin.Top / 10.0).ToString("N1", CultureInfo.InvariantCulture) + "em; " +
                    "margin-bottom: 1em;",
                    " "
                    ));
            }

            // Here the margins are used as raw pixels, not as tenths of an em like in
            // FormatStyleMargin, so a left margin of 20 becomes 20px.
            str.Append(string.Format("<div style=\"margin-left: {0}px; margin-top: {1}px; margin-right: {2}px; margin-bottom: {3}px\">",
                chart.Margin.Left,
                chart.Margin.Top,
                chart.Margin.Right,
                chart.Margin.Bottom
                ));

            // The inner div sets the chart width to PercentageWidth percent of its container and
            // centres it; Chart.js then derives the height from the aspectRatio set in the
            // options.
            str.Append("<div style=\"width: " + chart.PercentageWidth.ToString() + "%; margin: auto;\">");
            // The canvas id is canvas_of_ plus the chart name, and the generated script looks the
            // canvas up by this same string.
            str.Append("<canvas id=\"canvas_of_" + chart.Name + "\"></canvas>");
            str.Append("</div></div>");

            str.Append("<script type=\"text/javascript\">");

            // JavaScript numbers need a dot as decimal separator, so every value below is
            // formatted with the invariant culture; 1.5 stays 1.5 even where the current culture
            // would write 1,5.
            CultureInfo invariant = CultureInfo.InvariantCulture;

            bool draw_bar_chart = false;

            // The legend is shown when any series has a non-null Legend; entries whose text is
            // empty are then removed by the labels filter in the options.
            bool show_legend = chart.Series.Where(
                        o => { return o.Legend != null; }
                    ).ToArray().Length != 0;

            // One JavaScript dataset literal per series, filled in series order.
            string[] datasets = new string[chart.Series.Count];
            // Stays null unless some series has string x values, in which case the last such
            // series supplies the category labels.
            string[] labels = null;

            // The Chart.js type and x-axis type come from the first series only; later series
            // become datasets of that same chart type and differ only in their per-series options.
            Tuple<string, string> chart_type = ParseChartType(chart.Series);

            // ParseChartType returns null only for a null or empty list; returning here also
            // discards the markup already built above.
            if (chart_type == null)
            {
                return string.Empty;
            }

            for (int index = 0; index < chart.Series.Count; index++)
            {

                // Y values are unboxed as double, so each has to be a boxed double, since a boxed
                // int makes Cast throw, and they are rounded to seven decimals, so 0.123456789
                // becomes 0.1234568.
                double[] yLabel = chart.Series[index].yValue.Cast<double>().
                    Select(
                        o => { return Math.Round(o, 7); }
                    ).ToArray();

                // Holds one JavaScript value per y value, filled differently for category and
                // numeric x data.
                string[] data = new string[yLabel.Length];

                // String x values become quoted, escaped category labels and the data is just the
                // y numbers; x values A and B with y values 1 and 2.5 give labels 'A', 'B' and
                // data 1, 2.5.
                if (chart.Series[index].XValueType == typeof(string))
                {

                    labels = chart.Series[index].xValue.Cast<string>().
                        Select(
                            o => { return "'" + EscapeQuote(o) + "'"; }
                        ).ToArray();

                    for (int i = 0; i < yLabel.Length; ++i)
                    {
                        data[i] = yLabel[i].ToString(invariant);
                    }

                }
                else
                {

                    // Numeric x values become point objects such as { x: 2, y: 3.5 }; the loop
                    // runs over the x count, so it needs at least as many y values, and any extra
                    // y slots stay null and join as empty entries.
                    double[] xLabel = chart.Series[index].xValue.Cast<double>().ToArray();

                    for (int i = 0; i < xLabel.Length; ++i)
                    {
                        data[i] = "{ " +
                                    "x: " + xLabel[i].ToString(invariant) + ", " +
                                    "y: " + yLabel[i].ToString(invariant) + " }";
                    }

                }

                // See if a bar chart is involved
                draw_bar_chart = yLabel.Where(p => p < 0.0d).Count() == 0 && !chart.AxisYMinimum.HasValue;

                // Fill and border colours use alpha 0.5 here, so the series colour's own alpha is
                // not used. The order value, 150 plus the series index, is written only when
                // DisableLegendBehavior is set. Each dataset also carries excludeFromTooltips,
                // which the tooltip filter in the options reads, and a dash array from
                // ParseChartDash.
                double alpha = 0.5;
                int serie_index = 150;

                // Point series are drawn opaque and use order base 100, so with
                // DisableLegendBehavior series 0 gets order 100 where a line would get 150; their
                // dot radius is BorderWidth plus 5, so 2 gives 7, drawn with no border.
                if (chart.Series[index].ChartType == Charting.SeriesChartType.Point)
                {
                    alpha = 1.0;
                    serie_index = 100;
                }

                // Line style options can be found here: https://www.chartjs.org/docs/latest/configuration/elements.html
                // also here: https://developer.mozilla.org/en-US/docs/Web/API/CanvasRenderingContext2D/setLineDash
                datasets[index] = "{ label: '" + EscapeQuote(chart.Series[index].Legend) + "', " +
                                  ParseChartData(chart.Series[index]) +
                                  "backgroundColor: '" + ParseChartColor(chart.Series[index].Color, index, alpha) + "', " +
                                  "borderColor: '" + ParseChartColor(chart.Series[index].BorderColor, index, alpha) + "', " +
                                  "borderDash: " + ParseChartDash(chart.Series[index].BorderStyle) + ", " +
                                  (chart.Series[index].DisableLegendBehavior ? "order: " + (serie_index + index).ToString() + ", " : "") +
                                  ((chart.Series[index].FillLines && !chart_type.Item2.Contains("fill")) ? "fill: true, " : "") +
                                  "excludeFromTooltips: " + (chart.Series[index].ShowToolTip ? "false, " : "true, ") +
                                  (chart.Series[index].ChartType == Charting.SeriesChartType.Spline ? "pointRadius: 1, " : "") +
                                  ((chart.Series[index].ChartType == Charting.SeriesChartType.Point) ?
                                    string.Format("pointRadius: {0}, pointHoverRadius: {1}, borderWidth: 0, ",
                                           chart.Series[index].BorderWidth + 5, chart.Series[index].BorderWidth + 5) : "") +
                                  "data: [" + string.Join(", ", data) + "] }";
            }


            // Axis options are collected as text fragments and joined with commas; an axis block,
            // and the scales option itself, is written only when it has at least one fragment.
            List<string> scales = new List<string>(),
                         axisX = new List<string>(),
                         axisY = new List<string>(),
                         ticksX = new List<string>(),
                         ticksY = new List<string>();

            // Numeric chart types set a linear x-axis; otherwise no type is given and Chart.js
            // uses its default axis for the chart type.
            if (!string.IsNullOrEmpty(chart_type.Item2))
            {
                axisX.Add("type: '" + chart_type.Item2 + "'");
            }

            if (!string.IsNullOrEmpty(chart.AxisXTitle))
            {
                // bool.ToString gives True or False, so it is lower-cased into a JavaScript
                // literal; the title goes into a double-quoted string, which EscapeQuote keeps
                // valid.
                axisX.Add("scaleLabel: { display: " + chart.ShowAxisXTitle.ToString().ToLowerInvariant() + ", " +
                    "labelString: \"" + EscapeQuote(chart.AxisXTitle) + "\" }");
            }

            // Axis limits are written as suggestedMin and suggestedMax, soft bounds that Chart.js
            // widens when the data goes beyond them.
            if (chart.AxisXMinimum.HasValue)
            {
                ticksX.Add("suggestedMin: " + chart.AxisXMinimum.Value.ToString(invariant));
            }

            if (chart.AxisXMaximum.HasValue)
            {
                ticksX.Add("suggestedMax: " + chart.AxisXMaximum.Value.ToString(invariant));
            }

            if (ticksX.Count > 0)
            {
                axisX.Add("ticks: { " + string.Join(", ", ticksX.ToArray()) + " }");
            }

            if (axisX.Count > 0)
            {
                scales.Add("xAxes: [{ " + string.Join(", ", axisX.ToArray()) + " }]");
            }

            // The y-axis title follows the same pattern as the x-axis title above.
            if (!string.IsNullOrEmpty(chart.AxisYTitle))
            {
                axisY.Add("scaleLabel: { display: " + chart.ShowAxisYTitle.ToString().ToLowerInvariant() + ", " +
                    "labelString: \"" + EscapeQuote(chart.AxisYTitle) + "\" }");
            }

            // draw_bar_chart is computed inside the series loop from there being no negative y
            // values and no y minimum; when it is true the y-axis starts at zero.
            if (draw_bar_chart)
            {
                ticksY.Add("beginAtZero: true");
            }

            if (chart.AxisYMinimum.HasValue)
            {
                ticksY.Add("suggestedMin: " + chart.AxisYMinimum.Value.ToString(invariant));
            }

            if (chart.AxisYMaximum.HasValue)
            {
                ticksY.Add("suggestedMax: " + chart.AxisYMaximum.Value.ToString(invariant));
            }

            if (ticksY.Count > 0)
            {
                axisY.Add("ticks: { " + string.Join(", ", ticksY.ToArray()) + " }");
            }

            if (axisY.Count > 0)
            {
                scales.Add("yAxes: [{ " + string.Join(", ", axisY.ToArray()) + " }]");
            }

            // The chart object is assigned to a global variable named after the chart and bound to
            // its canvas, and labels are included only for category data. aspectRatio is width
            // over height rounded to one decimal, so 100 and 60 give 1.666 and then 1.7. Legend
            // clicks go to chart_disableLegend. Extra tooltip title and label callbacks are added
            // when the name contains envelope or fanperformances, water_chart, or soundpower.
            str.Append("var " + chart.Name +
                " = new Chart(" +
                "document.getElementById('canvas_of_" + chart.Name + "'), " +
                    "{ type: '" + chart_type.Item1 + "', " +
                        "data: { " + ((labels == null) ? "" : "labels: [" + string.Join(", ", labels) + "], ") + "datasets: [" + string.Join(", ", datasets) + "] }, " +
                        "options: { " +
                            "responsive: true, " +
                            "aspectRatio: " + Math.Round(((float)chart.PercentageWidth / (float)chart.PercentageHeight), 1).ToString(invariant) + ", " +
                            "title: { display: " + (string.IsNullOrEmpty(chart.Title) ? "false" : "true") + ", " +
                            "text: \"" + (string.IsNullOrEmpty(chart.Title) ? "" : EscapeQuote(chart.Title)) + "\"}, " +
                            ((scales.Count > 0) ? "scales: { " + string.Join(", ", scales.ToArray()) + " }, " : "") +
                            "legend: { display: " + (show_legend ? "true" : "false") + ", " +
                            "position: '" + ParseChartLegendDock(chart.LegendDocking) + "', " +
                            "align: '" + ParseChartLegendAlignment(chart.LegendAlignment) + "', " +
                            "onClick: chart_disableLegend, " +
                            "labels: { " +
                                "filter: function(legendItem, chartData) { if (legendItem.text === '') return false; return true; } " +
                            "} }, " +
                            "tooltips: { filter: function(tooltipItem, data) { return !data.datasets[tooltipItem.datasetIndex].excludeFromTooltips; }, callbacks: { " +
                                (chart.Name.Contains("envelope") || chart.Name.Contains("fanperformances") ?
                                    "title: function(tooltipItem, data) { " +
                                        "if (tooltipItem.length === 0) return; " +
                                        "var scales = this._chart.config.options.scales; " +
                                        "var text = tooltipItem[0].xLabel.toLocaleString() + extractMeasureLabel(scales.xAxes[0].scaleLabel.labelString); " +
                                        "if (!this._chart.options.cursors.showTooltips || data.datasets[tooltipItem[0].datasetIndex].data.length === 1) " +
                                            "text += ', ' + tooltipItem[0].yLabel.toLocaleString() + extractMeasureLabel(scales.yAxes[0].scaleLabel.labelString); " +
                                        "return text; " +
                                    "}, " +
                                    "label: function(tooltipItem, data) { " +
                                        "if (data.datasets[tooltipItem.datasetIndex].data.length - 1 !== tooltipItem.index && data.datasets[tooltipItem.datasetIndex].data.length > 1) { " +
                                            "var scales = this._chart.config.options.scales; " +
                                            "if (this._chart.options.cursors.showTooltips) " +
                                                "return \" \" + data.datasets[tooltipItem.datasetIndex].label + \" \" + tooltipItem.yLabel.toLocaleString() + extractMeasureLabel(scales.yAxes[0].scaleLabel.labelString); " +
                                            "else " +
                                                "return \" \" + data.datasets[tooltipItem.datasetIndex].label; " +
                                        "} else if (data.datasets[tooltipItem.datasetIndex].data.length === 1) { " +
                                                "return \" \" + data.datasets[tooltipItem.datasetIndex].label; " +
                                        "} " +
                                    "} " : "") +
                                    (chart.Name.Contains("water_chart") ?
                                    "title: function(tooltipItem, data) { " +
                                        "if (data.datasets.length > 1) " +
                                        "{\t" +
                                            "return data.datasets[tooltipItem[0].datasetIndex].label; " +
                                        "} " +
                                    "}, " +
                                    "label: function(tooltipItem, data) { " +
                                        "var scales = this._chart.config.options.scales; " +
                                        "return \" \" + tooltipItem.xLabel.toLocaleString() + " +
                                            "extractMeasureLabel(scales.xAxes[0].scaleLabel.labelString) + \", \" + " +
                                            "tooltipItem.yLabel.toLocaleString() + " +
                                            "extractMeasureLabel(scales.yAxes[0].scaleLabel.labelString); " +
                                    "} " : "") +
                                    (chart.Name.Contains("soundpower") ?
                                    "title: function(tooltipItem, data) { " +
                                    "}, " +
                                    "label: function(tooltipItem, data) { " +
                                        "var scales = this._chart.config.options.scales; " +
                                        "return tooltipItem.xLabel.toLocaleString() + " +
                                            "\" \" + scales.xAxes[0].scaleLabel.labelString + \", \" + " +
                                            "tooltipItem.yLabel.toLocaleString() + " +
                                            "\" \" + scales.yAxes[0].scaleLabel.labelString; " +
                                    "} " : "") +
                                "} }, " +
                                "cursors: { " +
                                    "mouseX: 0, " +
                                    "mouseY: 0, " +
                                    "showHorizontal: " + ((chart.ShowCursors == Document.GridCursors.Both ||
                                                           chart.ShowCursors == Document.GridCursors.Horizontal) ? "true" : "false") + ", " +
                                    "showVertical: " + ((chart.ShowCursors == Document.GridCursors.Both ||
                                                         chart.ShowCursors == Document.GridCursors.Vertical) ? "true" : "false") + ", " +
                                    "onDataPointsOnly: " + (chart.BindVerticalCursorToDataPoints ? "true" : "false") + ", " +
                                    "showTooltips: " + (chart.ShowTooltipsWithCursor ? "true" : "false") + " }, " +
                                ((string.IsNullOrEmpty(_owner)) ?
                                    "animation: { onComplete: function(animation) { " +
                                        "window.external.updateChartImage('" + chart.Name + "', animation.chart.toBase64Image()); } } "
                                :
                                    "animation: { onComplete: function(animation) { " +
                                        "updateChartImage('" + _owner + "', '" + chart.Name + "', animation.chart.toBase64Image()); } } ") +
                        "}, " +
                    "plugins: [{ afterDraw: function(chart) { cursorsDraw(chart)(); }, afterEvent: function(chart, evt) { cursorsUpdate(chart, evt)(); } }] });");

            // The cursors option hands the cursor settings to the plugin hooks, which call
            // cursorsDraw and cursorsUpdate and run the functions they return. When the animation
            // completes, the drawn chart goes as a base64 PNG to window.external.updateChartImage
            // if there is no owner, or to a page function updateChartImage with the owner as its
            // first argument.
            str.AppendLine("</script>");

            return str.ToString();

        }

        /// <summary>
        /// Parse FormattedText element into HTML form.
        /// </summary>
        public string ParseFormattedText(FormattedText formattedText)
        {

            // Empty text yields nothing, so a FormattedText that carries only styling leaves no
            // span behind.
            if (string.IsNullOrEmpty(formattedText.Text))
            {
                return string.Empty;
            }

            // The font colour is always written, and Color.Empty has zero red, green and blue, so
            // an unset colour comes out as rgb(0,0,0).
            return string.Format("<span class=\"{0}\" style=\"{1}\">{2}</span>",
                FormatCSSTextFormat(formattedText.Format),
                FormatStyleFontSize(formattedText.FontSize) + FormatStyleColor(formattedText.FontColor),
                HtmlText.HtmlEncode(formattedText.Text)
                );

        }

        /// <summary>
        /// Parse HtmlText element into HTML format.
        /// </summary>
        public string ParseHTML(HtmlText code)
        {
            // The stored text is returned verbatim, with no encoding or checking.
            return code.Text;
        }

        /// <summary>
        /// Parse Image element into HTML format.
        /// </summary>
        public string ParseImage(Document.Image image)
        {

            // An in-memory image, when present, wins over Path and is embedded as a PNG data URI;
            // otherwise Path becomes the src as it is. The width and height attributes come
            // straight from the element.
            string imageFormat = "<img src=\"{0}\" style=\"{1}\" width=\"{2}\" height=\"{3}\" alt=\"\" />";

            // An image with neither a bitmap nor a path produces no tag at all.
            if (image.Value == null && string.IsNullOrEmpty(image.Path))
            {
                return string.Empty;
            }

            string max_size = string.Empty;

            // A positive maximum is written as half its value in em, so a MaxWidth of 40 becomes
            // 20em.
            if (image.MaxWidth > 0)
            {
                max_size = "max-width: " + (image.MaxWidth / 2).ToString() + "em; ";
            }

            if (image.MaxHeight > 0)
            {
                max_size = "max-height: " + (image.MaxHeight / 2).ToString() + "em; ";
            }

            return string.Format(imageFormat,
                (image.Value != null) ? GetImageBase64(image.Value) : image.Path,
                max_size + FormatStyleVerticalAlignment(image.VerticalAlign) + FormatStyleMargin(image.Margin),
                image.Width,
                image.Height
                );

        }

        /// <summary>
        /// Parse Image element into HTML format.
        /// </summary>
        public string ParseImage(System.Drawing.Image image)
        {

            // Overload for a bare bitmap, used for table image cells: a fixed style limits the
            // width to 90 percent of the container and centres it vertically, and the pixel size
            // becomes the width and height attributes.
            string imageFormat = "<img src=\"{0}\" style=\"max-width: 90%; vertical-align: middle;\" width=\"{1}\" height=\"{2}\" alt=\"\" />";

            if (image == null)
            {
                return string.Empty;
            }

            return string.Format(imageFormat,
                GetImageBase64(image),
                image.Width,
                image.Height
                );

        }

        /// <summary>
        /// Parse NewLine element into HTML format.
        /// </summary>
        public string ParseNewLine()
        {
            return "<br />";
        }

        /// <summary>
        /// Parse PageBreak element into HTML format.
        /// </summary>
        public string ParsePageBreak()
        {
            // The span holds no content; any page break comes from the CSS that the page defines
            // for the page-break class.
            return "<span class=\"page-break\"></span>";
        }

        /// <summary>
        /// Parse Paragraph element into HTML format.
        /// </summary>
        /// <remarks>Does not work very well for certain cases... Warning!</remarks>
        public string ParseParagraph(Paragraph paragraph)
        {

            string content = string.Empty;

            // An empty paragraph gets a non-breaking space, because browsers give an empty p no
            // height and the blank line would vanish.
            if (paragraph.Value.Count == 0)
            {
                content = "&nbsp;";
            }
            else
            {
                // Items may be Image, Chart, NewLine or string; any other object type makes the
                // string casts below throw InvalidCastException.
                foreach (object data in paragraph.Value)
                {

                    if (data is Document.Image)
                    {
                        content += ParseImage((Document.Image)data);
                    }
                    else
                    if (data is Chart)
                    {
                        content += ParseChart((Chart)data);
                    }
                    else
                    if (data is NewLine)
                    {
                        content += "<br />";
                    }
                    else
                    if (((string)data) == " ")
                    {
                        // A string that is a single space becomes a non-breaking space, so a lone
                        // space between inline items is kept instead of being collapsed.
                        content += "&nbsp;";
                    }
                    else
                    {
                        content += HtmlText.HtmlEncode((string)data);
                    }

                }
            }

            // Alignment and format classes go into class, and spacing, size and colour into style;
            // a centred bold paragraph gets the classes text-center and strong, with a trailing
            // space.
            return string.Format("<p class=\"{0}\" style=\"{1}\">{2}</p>",
                FormatCSSTextAlignment(paragraph.Align) + FormatCSSTextFormat(paragraph.Format),
                FormatStyleMargin(paragraph.Margin) +
                FormatStylePadding(paragraph.Padding) +
                FormatStyleFontSize(paragraph.FontSize) +
                FormatStyleColor(paragraph.FontColor),
                content
                );
            

        }

        /// <summary>
        /// Parse Section element into HTML format.
        /// </summary>
        public string ParseSection(Section section)
        {
            // A section is a left-aligned bold p with the section class; it takes no colour, and
            // its text is HTML-encoded.
            return string.Format("<p class=\"section text-left strong\" style=\"{0}\">{1}</p>",
                FormatStyleMargin(section.Margin) + FormatStylePadding(section.Padding) + FormatStyleFontSize(section.FontSize),
                HtmlText.HtmlEncode(section.Text)
                );
        }

        /// <summary>
        /// Parse Table element into HTML format.
        /// </summary>
        public string ParseTable(Table table)
        {

            StringBuilder table_structure = new StringBuilder(string.Empty);

            // rows holds, per column index, how many further rows are still covered by a cell
            // above that spans rows; columns counts how many further cells in the current row are
            // still covered by a cell to the left.
            int[] rows = new int[table.Columns.Count];
            int columns = 0;

            string class_name = string.Empty;

            float row_font_size = _defaultFontSize;

            // Only the exact, case-sensitive style name Notes shrinks body rows to 85 percent;
            // header cells keep the default size.
            if (!string.IsNullOrEmpty(table.RenderingStyle) && table.RenderingStyle.Equals("Notes"))
            {
                row_font_size = _defaultFontSize * 0.85f;
            }

            // A table with a caption but no rows renders just the caption as a p, with top and
            // bottom margins in tenths of an em, so 5 and 10 give 0.5em and 1.0em.
            if (!string.IsNullOrEmpty(table.Caption) && table.Rows.Count == 0)
            {
                return string.Format("<p class=\"caption text-left\" style=\"{0}\">{1}</p>",
                    "margin-top: " + (table.Margin.Top / 10.0).ToString("N1", CultureInfo.InvariantCulture) + "em; " +
                    "margin-bottom: " + (table.Margin.Bottom / 10.0).ToString("N1", CultureInfo.InvariantCulture) + "em;" +
                    FormatStyleFontSize(table.CaptionFontSize) + FormatStyleBackColor(table.CaptionBackgroundColor),
                    HtmlText.HtmlEncode(table.Caption));
            }

            // With no rows and no caption the table produces no markup.
            if (table.Rows.Count == 0)
            {
                return string.Empty;
            }

            // Each optional class starts with a space so it can follow table table-sm; a striped,
            // borderless table gets table table-sm no-borders table-borderless-cell table-striped.
            if (!table.BorderedRows)
            {
                class_name += " no-borders table-borderless-cell";
            }
            if (table.AlternateRows)
            {
                class_name += " table-striped";
            }
            if (table.FullRowSelect)
            {
                class_name += " full-row-selected";
            }

            // The id attribute is added only for a named table, and the name is written without
            // encoding.
            table_structure.Append(string.Format("<table {0} class=\"table table-sm{1}\" style=\"{2}\">",
                   (string.IsNullOrEmpty(table.Name)) ? "" : "id=\"" + table.Name + "\"",
                   class_name,
                   FormatStyleMargin(table.Margin)
                ));

            if (!string.IsNullOrEmpty(table.Caption))
            {
                table_structure.Append(string.Format("<caption style=\"{0}\">{1}</caption>",
                    FormatStyleBackColor(table.CaptionBackgroundColor),
                    HtmlText.HtmlEncode(table.Caption)));
            }

            // Header cells skip hidden columns and use the column's header colours and the default
            // font size, never the Notes reduction.
            if (table.ShowHeaderText)
            {

                table_structure.Append("<thead>");
                table_structure.Append("<tr>");

                for (int i = 0; i < table.Columns.Count; i++)
                {

                    TableColumn column = table.Columns[i];

                    if (table.Columns[i].Hide)
                    {
                        continue;
                    }

                    // A null HeaderText gives an empty header cell, and the bracketed unit is
                    // added only when there is header text and HeaderUnit is not empty.
                    table_structure.Append(string.Format("<th class=\"{0}\" style=\"{1}\">{2}</th>",
                        FormatCSSTextAlignment(column.Align) + FormatCSSTextFormat(column.HeaderFormat),
                        FormatStyleBackColor(column.HeaderBackgroundColor) +
                        FormatStyleColor(column.HeaderForeColor) +
                        FormatStyleVerticalAlignment(column.VerticalAlign) +
                        FormatStyleFontSize(_defaultFontSize),
                        (column.HeaderText == null ? string.Empty : HtmlText.HtmlEncode(column.HeaderText.Replace(Environment.NewLine, "<br>") +
                                                   (string.IsNullOrEmpty(column.HeaderUnit) ? string.Empty : "<br>[" + column.HeaderUnit + "]")))
                        ));

                }
                table_structure.Append("</tr>");
                table_structure.Append("</thead>");
            }


            table_structure.Append("<tbody>");

            // Clears the row-span counters before the first body row, when no spanned rows are
            // pending yet.
            Array.Clear(rows, 0, rows.Length);

            foreach (TableRow row in table.Rows)
            {

                // Hidden rows are still written, with the hidden class, and their cells still go
                // through the span bookkeeping below, so a span that starts in a hidden row still
                // covers the rows after it.
                if (row.Hide)
                {
                    table_structure.Append(string.Format("<tr{0}>", " class=\"hidden\""));
                }
                else
                {
                    // The selected class goes to the row whose list index equals
                    // FixedSelectedRowIndex; IndexOf returns the first equal row in the list.
                    table_structure.Append(string.Format("<tr{0}>",
                        (table.Rows.IndexOf(row) == table.FixedSelectedRowIndex) ? " class=\"selected\"" : string.Empty));
                }

                // The column-span counter starts fresh on each row, since a column span never
                // crosses into the next row.
                columns = 0;

                for (int j = 0; j < table.Columns.Count; j++)
                {

                    if (table.Columns[j].Hide)
                    {
                        continue;
                    }

                    // A cell covered by a row span from above is skipped and its counter drops;
                    // with RowSpan 3 in row 0 at column 1, rows[1] becomes 2 and column 1 is
                    // skipped in rows 1 and 2.
                    if (rows[j] > 0)
                    {
                        rows[j]--;
                        continue;
                    }
                    // A cell covered by a column span to its left is skipped; ColSpan 2 at column
                    // 0 sets columns to 1, so column 1 of that row is skipped.
                    if (columns > 0)
                    {
                        columns--;
                        continue;
                    }


                    // The row indexer gives the per-cell entry for column j, which carries the
                    // cell, its spans, its width and its colours.
                    TableColumn column = row[j];

                    // Width is a percentage; a cell that spans columns adds the widths of the
                    // cells it covers.
                    int width = column.PercentageWidth;

                    System.Drawing.Color cell_background_color = System.Drawing.Color.Transparent;

                    if (column.RowSpan > 1)
                    {
                        rows[j] = column.RowSpan - 1;
                    }

                    // Sums the widths of the ColSpan minus 1 cells to the right; widths 30, 20 and
                    // 10 with ColSpan 3 at column 0 give 60 percent.
                    if (column.ColSpan > 1 & columns == 0)
                    {
                        columns = column.ColSpan - 1;
                        for (int temp_j = j + 1; temp_j <= column.ColSpan - 1 + j; temp_j++)
                        {
                            width += row[temp_j].PercentageWidth;
                        }
                    }

                    // Background precedence is the column default, then the row entry's
                    // CellBackgroundColor, then the cell's own BackgroundColor, the last
                    // non-transparent one winning; with AlternateRows no colour is set so the
                    // stripes show.
                    if (!table.AlternateRows)
                    {
                        if (table.Columns[j].CellBackgroundColor != System.Drawing.Color.Transparent)
                        {
                            cell_background_color = table.Columns[j].CellBackgroundColor;
                        }

                        if (row[j].CellBackgroundColor != System.Drawing.Color.Transparent)
                        {
                            cell_background_color = row[j].CellBackgroundColor;
                        }

                        if (row[j].Cell.BackgroundColor != System.Drawing.Color.Transparent)
                        {
                            cell_background_color = row[j].Cell.BackgroundColor;
                        }
                    }

                    // Each td gets alignment, format and border classes, then width, vertical
                    // alignment, font size and background styles, span attributes only for spans
                    // above 1, and its content from the overridable ParseCell.
                    table_structure.Append(string.Format("<td class=\"{0}\" style=\"{1}\" {2} {3}>{4}</td>",
                        FormatCSSTextAlignment(row[j].Cell.Align) + FormatCSSTextFormat(column.Cell.Format) +
                            FormatCSSeCellBorders(row[j].Cell.Borders),
                        FormatStyleWidth(width) + FormatStyleVerticalAlignment(column.VerticalAlign) +
                            FormatStyleFontSize(row_font_size) + FormatStyleBackColor(cell_background_color),
                        (column.ColSpan > 1) ? "colspan=\"" + column.ColSpan.ToString() + "\"" : string.Empty,
                        (column.RowSpan > 1) ? "rowspan=\"" + column.RowSpan.ToString() + "\"" : string.Empty,
                        ParseCell(column.Cell)
                        ));

                }
                table_structure.Append("</tr>");

            }

            table_structure.Append("</tbody></table>");

            return table_structure.ToString();

        }

        /// <summary>
        /// Parse TableCell into HTML format.
        /// </summary>
        public virtual string ParseCell(TableCell cell)
        {

            // Virtual so a subclass can render cells differently; the result is the markup placed
            // inside one td.
            string str = string.Empty;

            // Image and chart cells are rendered only when they hold exactly one item; otherwise
            // the later checks run and such a cell may come out empty.
            if (cell is TableImageCell && (cell as TableImageCell)._cell.Count == 1)
            {
                str += ParseImage((cell as TableImageCell).Image());
            }
            else
            if (cell is TableChartCell && (cell as TableChartCell)._cell.Count == 1)
            {
                str += ParseChart((cell as TableChartCell).Chart());
            }
            else
            if (cell is TableCheckBoxCell)
            {
                // The radio test comes first inside the checkbox branch, since a radio cell also
                // passes the checkbox test above.
                if (cell is TableRadioButtonCell)
                {
                    // For a radio cell, _cell[0] is the checked flag and _cell[1] is the group
                    // name. Radios that share a name act as one choice group in the browser.
                    str = string.Format("<input type=\"radio\" name=\"{0}\" value=\"\"{1} />", (string)cell._cell[1],
                        ((bool)cell._cell[0]) ? " checked" : string.Empty);
                }
                else
                {
                    // A checkbox gets no name, so its ticked state shows in the page but is not
                    // sent with any form.
                    str = string.Format("<input type=\"checkbox\" value=\"\"{0} />", ((bool)cell._cell[0]) ? " checked" : string.Empty);
                }
            }
            else
            if (cell is TableTextCell)
            {

                // Text cells hold strings and NewLine items; each string has the marker sequence
                // in the Replace call stripped before encoding, and any other object type makes
                // the cast throw.
                foreach (object element in cell._cell)
                {
                    if (element is PageDocument.Document.NewLine)
                    {
                        str += ParseNewLine();
                    }
                    else
                    {
                        str += HtmlText.HtmlEncode(((string)element).Replace("<!>", ""));
                    }
                }

            }

            // A cell type none of the branches recognise returns an empty string.
            return str;

        }

        #endregion

        #region Parsing tools

        /// <summary>
        /// CSS class for text alignment.
        /// </summary>
        private string FormatCSSTextAlignment(StringAlignment align)
        {

            // Near and any other value give text-left; each class ends with a space so format
            // classes can follow, as in text-right strong.
            string str;

            switch (align)
            {
                case StringAlignment.Center:
                    str = "text-center ";
                    break;
                case StringAlignment.Far:
                    str = "text-right ";
                    break;
                default:
                    str = "text-left ";
                    break;
            }


            return str;
        }

        /// <summary>
        /// CSS class for text format.
        /// </summary>
        private string FormatCSSTextFormat(TextFormat format)
        {

            // A format matching none of the six checks below yields an empty string and so adds no
            // class.
            string str = string.Empty;

            // The values are not flags, so one format is matched whole. Each class ends with a
            // space so the results can be joined.
            if (format == TextFormat.Bold)
            {
                str += "strong ";
            }

            if (format == TextFormat.Capitalize)
            {
                str += "text-capitalize ";
            }

            if (format == TextFormat.Italic)
            {
                str += "italic ";
            }

            if (format == TextFormat.LowerCase)
            {
                str += "text-lowercase ";
            }

            if (format == TextFormat.NoWrap)
            {
                str += "text-nowrap ";
            }

            if (format == TextFormat.UpperCase)
            {
                str += "text-uppercase ";
            }

            return str;

        }

        /// <summary>
        /// CSS Style for vertical alignment.
        /// </summary>
        private string FormatStyleVerticalAlignment(VerticalAlignment align)
        {
            // Anything other than Top or Bottom, including Center, gives middle.
            string str;

            switch (align)
            {
                case VerticalAlignment.Top:
                    str = "vertical-align: top; ";
                    break;
                case VerticalAlignment.Bottom:
                    str = "vertical-align: bottom; ";
                    break;
                default:
                    str = "vertical-align: middle; ";
                    break;
            }

            return str;

        }

        /// <summary>
        /// CSS Style for margin in em.
        /// </summary>
        /// <summary>
        /// The image as a PNG data URI, or an empty string when it cannot be saved.
        /// </summary>
        private string GetImageBase64(System.Drawing.Image image)
        {
            // Re-encodes the image as PNG in memory and wraps the bytes in a data URI; if saving
            // fails, the empty string leaves the img tag with an empty src.
            try
            {
                using (var memory = new MemoryStream())
                {
                    image.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                    return "data:image/png;base64," + Convert.ToBase64String(memory.ToArray());
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Values are tenths of an em with one decimal in the invariant culture, so a Padding with
        /// Left 15 and Top 5 gives margin-left: 1.5em and margin-top: 0.5em.
        /// </summary>
        private string FormatStyleMargin(System.Windows.Forms.Padding margin)
        {
            return string.Format(CultureInfo.InvariantCulture, "margin-left: {0:N1}em; margin-top: {1:N1}em; margin-right: {2:N1}em; margin-bottom: {3:N1}em; ",
                margin.Left / 10.0, margin.Top / 10.0, margin.Right / 10.0, margin.Bottom / 10.0);

        }

        /// <summary>
        /// CSS Style for padding in em.
        /// </summary>
        private string FormatStylePadding(System.Windows.Forms.Padding padding)
        {
            // Same tenths-of-an-em scale as margins, so 10 becomes 1.0em.
            return string.Format(CultureInfo.InvariantCulture, "padding-left: {0:N1}em; padding-top: {1:N1}em; padding-right: {2:N1}em; padding-bottom: {3:N1}em; ",
                padding.Left / 10.0, padding.Top / 10.0, padding.Right / 10.0, padding.Bottom / 10.0);
        }

        /// <summary>
        /// CSS Style for font size in em.
        /// </summary>
        private string FormatStyleFontSize(float fontSize)
        {
            // Invariant formatting keeps the decimal point, so 0.85f gives 0.85em and 1.0f gives
            // 1em.
            return string.Format("font-size: {0}em; ", fontSize.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// CSS Style for backaground color
        /// </summary>
        private string FormatStyleBackColor(Color color)
        {
            // Color equality also compares how the colour was made, so only the named Transparent
            // value counts as unset here; any other colour is written as an opaque rgb value with
            // its alpha dropped.
            if (color == Color.Transparent)
            {
                return string.Empty;
            }

            return string.Format("background-color: rgb({0},{1},{2}); ", color.R, color.G, color.B);
        }

        /// <summary>
        /// CSS Style for color.
        /// </summary>
        private string FormatStyleColor(Color color)
        {
            // Always writes a colour and ignores alpha; Color.Transparent has red, green and blue
            // of 255, so it comes out as white.
            return string.Format("color: rgb({0},{1},{2}); ", color.R, color.G, color.B);
        }

        /// <summary>
        /// CSS Style for table cell borders.
        /// </summary>
        private string FormatCSSeCellBorders(Borders cellBorders)
        {

            // Each border is tri-state: true adds a border class, false adds a no-border class for
            // top and bottom only, and null adds nothing; Top true and Bottom false give
            // no-border-bottom border-top.
            string str = string.Empty;

            if (cellBorders.Bottom.HasValue && cellBorders.Bottom.Value)
            {
                str += " border-bottom";
            }

            if (cellBorders.Bottom.HasValue && !cellBorders.Bottom.Value)
            {
                str += " no-border-bottom";
            }

            if (cellBorders.Left.HasValue && cellBorders.Left.Value)
            {
                str += " border-left";
            }

            if (cellBorders.Right.HasValue && cellBorders.Right.Value)
            {
                str += " border-right";
            }

            if (cellBorders.Top.HasValue && cellBorders.Top.Value)
            {
                str += " border-top";
            }

            if (cellBorders.Top.HasValue && !cellBorders.Top.Value)
            {
                str += " no-border-top";
            }


            return str;

        }

        /// <summary>
        /// CSS Style for width.
        /// </summary>
        private string FormatStyleWidth(int width)
        {
            // Writes an integer percentage, so 35 gives width: 35%.
            return string.Format("width: {0}%; ", width);
        }

        /// <summary>
        /// Wrap long length text into multiple lines, based on char counting.
        /// </summary>
        private string WrapText(string text, int WrapEveryChar = 16)
        {

            // Splits on single spaces after turning break tags into spaces, keeps a running count
            // of word length plus one, and puts a break tag before a word once the count passes
            // 16. The count resets at the second-to-last word when the last word is shorter than 5
            // characters, so that short word stays on the same line.
            int WordLenghtSum;
            string[] words;
            StringBuilder expression = new StringBuilder(string.Empty);

            // A null text comes back as null.
            if (text == null) { return text; }

            words = text.Replace("<br />", " ").Split(' ');

            WordLenghtSum = 0;

            for (int i = 0; i < words.Length; i++)
            {

                WordLenghtSum += words[i].Length + 1; // length + space

                if (i == (words.Length - 2) && words[i + 1].Length < 5)
                {
                    WordLenghtSum = 0;
                }

                if (WordLenghtSum > 16)
                {
                    expression.Append("<br />");
                    // Return white space + Keep reading current word, because we're still inside reading the word until space is triggered.
                    expression.Append(words[i]);
                    WordLenghtSum = 0;
                }
                else
                {
                    expression.Append(words[i]);
                    expression.Append(" ");
                }

            }

            return expression.ToString().TrimEnd();

        }


        /// <summary>
        /// Parse a list of ChartSeri general values.
        /// </summary>
        /// <returns>JS fromat chart type.</returns>
        private Tuple<string, string> ParseChartType(List<ChartSerie> series)
        {

            // Returns the Chart.js chart type and the x-axis type, judged from the first series
            // only; an empty axis type leaves the axis to the Chart.js default.
            string axis_type = string.Empty;
            string chart_type = "line";

            if (series == null) { return null; }
            if (series.Count == 0) { return null; }

            // Point, Area and Line keep the line type on a linear x-axis, Spline becomes scatter
            // on a linear axis, SplineArea scatter with no axis type, Bar, Pie, Doughnut, Radar
            // and PolarArea map to their own names, and any other type stays line with no axis
            // type.
            switch (series[0].ChartType)
            {
                case Charting.SeriesChartType.Point:
                    axis_type = "linear";
                    break;
                case Charting.SeriesChartType.Spline:
                    chart_type = "scatter";
                    axis_type = "linear";
                    break;
                case Charting.SeriesChartType.SplineArea:
                    chart_type = "scatter";
                    break;
                case Charting.SeriesChartType.Bubble:
                    chart_type = "bubble";
                    axis_type = "linear";
                    break;
                case Charting.SeriesChartType.Bar:
                    chart_type = "bar";
                    break;
                case Charting.SeriesChartType.Area:
                    axis_type = "linear";
                    break;

                case Charting.SeriesChartType.Pie:
                    chart_type = "pie";
                    break;
                case Charting.SeriesChartType.Doughnut:
                    chart_type = "doughnut";
                    break;
                case Charting.SeriesChartType.Radar:
                    chart_type = "radar";
                    break;
                case Charting.SeriesChartType.PolarArea:
                    chart_type = "polarArea";
                    break;
                case Charting.SeriesChartType.Line:
                    axis_type = "linear";
                    break;
            }

            return new Tuple<string, string>(chart_type, axis_type);

        }

        /// <summary>
        /// Parse a list of ChartSeri data values.
        /// </summary>
        /// <returns>JS fromat chart data.</returns>
        private string ParseChartData(ChartSerie serie)
        {

            string data_format = string.Empty;

            // Point hides the connecting line, Spline and SplineArea curve it with tension 0.3,
            // Area and Line draw straight segments, and Area and SplineArea fill below the line;
            // types without options here, such as Bar or Pie, add nothing.
            switch (serie.ChartType)
            {
                case Charting.SeriesChartType.Point:
                    data_format = "showLine: false, fill: false, ";
                    break;
                case Charting.SeriesChartType.Spline:
                    data_format = "showLine: true, fill: false, lineTension: 0.3, ";
                    break;
                case Charting.SeriesChartType.SplineArea:
                    data_format = "showLine: true, fill: true, lineTension: 0.3, ";
                    break;
                case Charting.SeriesChartType.Area:
                    data_format = "showLine: true, fill: true, lineTension: 0, ";
                    break;
                case Charting.SeriesChartType.Line:
                    data_format = "showLine: true, fill: false, lineTension: 0, ";
                    break;
                case Charting.SeriesChartType.Doughnut:
                    break;
                case Charting.SeriesChartType.Pie:
                    break;
                case Charting.SeriesChartType.Radar:
                    break;
                case Charting.SeriesChartType.PolarArea:
                    break;
            }

            return data_format;

        }

        /// <summary>
        /// Parse a array of ChartSeri as JS stil [>,<>,-,...].
        /// </summary>
        /// <returns>JS fromat chart dash.</returns>
        private string ParseChartDash(Charting.DashStyleType borderDash)
        {

            // Each array alternates dash and gap lengths in pixels for the canvas line dash, so
            // DashDot gives a 15-pixel dash, a 3-pixel gap, a 3-pixel dot and a 3-pixel gap; the
            // empty array draws a solid line.
            switch (borderDash)
            {

                case Charting.DashStyleType.Dash:
                    return "[10, 10]";
                case Charting.DashStyleType.DashDot:
                    return "[15, 3, 3, 3]";
                case Charting.DashStyleType.DashDotDot:
                    return "[15, 3, 3, 3, 3, 3, 3, 3]";
                case Charting.DashStyleType.Dot:
                    return "[3, 3]";
                default:
                    return "[]";

            }

        }

        /// <summary>
        /// Parse ARGB value to RGBA as is needed by Chart JS.
        /// </summary>
        /// <param name="alpha">Always given by last single alpha value, NaN for safe</param>
        /// <returns>RBGA in JS friendly form</returns>
        private string ParseChartColor(Color color, int colorIndex, double alpha = double.NaN)
        {

            // Alter alpha?
            if ((color == Color.Empty) && Double.IsNaN(alpha))
            {
                // With no colour and no alpha given, the palette colour chosen below is drawn
                // opaque.
                alpha = 1.0;
            }

            // If alpha is NaN, then it's taken from Color.A
            if ((color != Color.Empty) && Double.IsNaN(alpha))
            {
                // A given colour without an explicit alpha takes its own A channel scaled from
                // 0-255 to 0-1, so an A of 128 gives about 0.502.
                alpha = ((color.A - 0.0) * (1.0 - 0.0) / (255.0 - 0.0)) + 0.0;
            }

            // Explicit alphas are clamped into the range 0 to 1, so 1.5 becomes 1 and -0.2 becomes
            // 0.
            if (alpha < 0.0)
            {
                alpha = 0.0;
            }

            if (alpha > 1.0)
            {
                alpha = 1.0;
            }

            // A negative index would give a negative remainder and point outside the palette, so
            // it is raised to 0.
            if (colorIndex < 0)
            {
                colorIndex = 0;
            }

            if (color == Color.Empty)
            {
                // The palette wraps around, so index 18 picks entry 1 of the 17.
                color = customColors[colorIndex % customColors.Length];
            }

            // Alpha is written in the invariant culture so the rgba value keeps a dot, as in an
            // alpha of 0.5.
            return string.Format("rgba({0}, {1}, {2}, {3})", color.R, color.G, color.B,
                                alpha.ToString(CultureInfo.InvariantCulture));

        }

        /// <summary>
        /// Convert custom Chart.Docking value to its JS variant.
        /// </summary>
        private string ParseChartLegendDock(Charting.Docking dockLegend)
        {

            // Any docking other than Bottom, Left or Right, including Top, puts the legend at the
            // top.
            switch (dockLegend)
            {
                case Charting.Docking.Bottom:
                    return "bottom";
                case Charting.Docking.Left:
                    return "left";
                case Charting.Docking.Right:
                    return "right";
                default:
                    return "top";
            }
        }

        /// <summary>
        /// Convert custom Drawing.StringAlignment value to its JS variant for Charts.Legend alignment.
        /// </summary>
        private string ParseChartLegendAlignment(StringAlignment alignLegend)
        {

            // Near and any other value map to start, Center to center and Far to end, the keywords
            // Chart.js uses for legend alignment.
            switch (alignLegend)
            {
                case StringAlignment.Center:
                    return "center";
                case StringAlignment.Far:
                    return "end";
                default:
                    return "start";
            }
        }

        /// <summary>
        /// Escape single quote symbol to meet JS friendly string form.
        /// </summary>
        private string EscapeQuote(string text)
        {

            // Backslashes and both quote symbols are escaped, because the results go inside
            // single- or double-quoted JavaScript strings. A null value becomes an empty string.
            if (text == null) { return string.Empty; }

            // Backslashes are doubled first; doing that after the quotes would also double the
            // backslashes just added before each quote. For example It's becomes It\'s.
            return text.Replace(@"\", @"\\").Replace("'", @"\'").Replace("\"", "\\\"");

        }

        #endregion

        #endregion

    }

}
