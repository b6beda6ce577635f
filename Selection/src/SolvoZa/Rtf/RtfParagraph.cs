using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;

namespace SolvoZa.Rtf
{
    /// <summary>
    /// A block of the document: a paragraph, table, header, footer or page break.
    /// </summary>
    public abstract class RtfDocumentContentBase
    {
        internal abstract void Write(StringBuilder sb);
    }

    /// <summary>
    /// An item inside a paragraph: text, image, break, tab or field.
    /// </summary>
    public abstract class RtfParagraphContentBase
    {
        internal abstract void Write(StringBuilder sb);
    }

    [Flags]
    public enum RtfCharacterFormatting { Regular = 0, Bold = 1, Italic = 2, Caps = 4 }

    public class RtfParagraphFormatting
    {
        public RtfParagraphFormatting() { }

        public RtfParagraphFormatting(float fontSize) { FontSize = fontSize; }

        public RtfParagraphFormatting(float fontSize, RtfTextAlign align) : this(fontSize) { Align = align; }

        public RtfTextAlign Align { get; set; }
        public int IndentLeft { get; set; }
        public int IndentRight { get; set; }
        public int FirstLineIndent { get; set; }
        public int SpaceBefore { get; set; }
        public int SpaceAfter { get; set; }
        /// <summary>Negative: the document's default font.</summary>
        public int FontIndex { get; set; } = -1;
        /// <summary>Points; zero or less keeps the default size.</summary>
        public float FontSize { get; set; }
        /// <summary>Negative: none. Read by table cells as the cell shading.</summary>
        public int BackgroundColorIndex { get; set; } = -1;
        public int TextColorIndex { get; set; } = -1;

        /// <summary>
        /// Every member is a value type or an enum, so the copy shares nothing with the original.
        /// </summary>
        internal RtfParagraphFormatting Clone() { return (RtfParagraphFormatting)MemberwiseClone(); }

        internal void Write(StringBuilder sb)
        {
            sb.Append(RtfDocumentInfo.EnumControlWord(Align));
            sb.AppendFormat(@"\li{0}\ri{1}\fi{2}\sb{3}\sa{4}", IndentLeft, IndentRight, FirstLineIndent, SpaceBefore, SpaceAfter);
            if (FontIndex >= 0) sb.Append(@"\f").Append(FontIndex);
            // \fs counts half-points: 10.5 pt gives \fs21. Math.Round rounds halves to even, so
            // 10.25 pt gives \fs20.
            if (FontSize > 0) sb.Append(@"\fs").Append((int)Math.Round(FontSize * 2));
            if (TextColorIndex >= 0) sb.Append(@"\cf").Append(TextColorIndex);
        }
    }

    public class RtfTab
    {
        private readonly int position;
        private readonly RtfTabKind kind;

        public RtfTab(int position, RtfTabKind kind)
        {
            this.position = position;
            this.kind = kind;
        }

        internal void Write(StringBuilder sb)
        {
            sb.Append(RtfDocumentInfo.EnumControlWord(kind)).Append(@"\tx").Append(position);
        }
    }

    public abstract class RtfParagraphBase : RtfDocumentContentBase
    {
        public List<RtfParagraphContentBase> Contents { get; } = new List<RtfParagraphContentBase>();
        public List<RtfTab> Tabs { get; } = new List<RtfTab>();
        public RtfParagraphFormatting Formatting { get; set; }

        public void AppendText(string text)
        {
            // With no font and no size, RtfFormattedText writes the escaped text bare, without a
            // group.
            Contents.Add(new RtfFormattedText(text, -1, 0));
        }

        public void AppendText(RtfParagraphContentBase item)
        {
            Contents.Add(item);
        }

        /// <summary>
        /// Ends the current paragraph and starts the next one, with the same formatting, with the item.
        /// </summary>
        public void AppendParagraph(RtfParagraphContentBase item)
        {
            // \pard is not written again at the break, so the next paragraph keeps this
            // paragraph's formatting and tabs.
            Contents.Add(new RtfParagraphBreak());
            Contents.Add(item);
        }

        internal static void WriteParagraph(StringBuilder sb, string start, RtfParagraphFormatting formatting, List<RtfTab> tabs, List<RtfParagraphContentBase> contents, string end)
        {
            sb.Append(start);
            // With null Formatting only \pard\plain applies, which resets everything to the
            // defaults; RtfParagraph leaves it null.
            formatting?.Write(sb);
            tabs.ForEach(t => t.Write(sb));
            // The space ends the last control word, so text starting with a letter or digit is not
            // read as part of it.
            sb.Append(' ');
            contents.ForEach(c => c.Write(sb));
            sb.Append(end);
        }

        internal override void Write(StringBuilder sb)
        {
            // \pard\plain resets paragraph and character properties, so nothing carries over from
            // the previous block.
            WriteParagraph(sb, @"\pard\plain", Formatting, Tabs, Contents, "\\par\r\n");
        }
    }

    public class RtfParagraph : RtfParagraphBase
    {
        public RtfParagraph() { }

        public RtfParagraph(RtfParagraphContentBase item) { AppendText(item); }
    }

    public class RtfFormattedParagraph : RtfParagraphBase
    {
        public RtfFormattedParagraph() { Formatting = new RtfParagraphFormatting(); }

        public RtfFormattedParagraph(RtfParagraphContentBase item) : this() { AppendText(item); }
    }

    public class RtfHeader : RtfParagraphBase
    {
        public RtfHeader(RtfParagraphFormatting formatting) { Formatting = formatting; }

        internal override void Write(StringBuilder sb)
        {
            // The braces keep the header's text and formatting out of the body.
            WriteParagraph(sb, @"{\header\pard\plain", Formatting, Tabs, Contents, "\\par}\r\n");
        }
    }

    /// <summary>
    /// The page footer; its formatting and tabs apply to each of its paragraphs.
    /// </summary>
    public class RtfFooter : RtfDocumentContentBase
    {
        public RtfFooter(RtfParagraphFormatting formatting) { Formatting = formatting; }

        public RtfParagraphFormatting Formatting { get; set; }
        public List<RtfTab> Tabs { get; } = new List<RtfTab>();
        public List<RtfParagraph> Paragraphs { get; } = new List<RtfParagraph>();

        internal override void Write(StringBuilder sb)
        {
            sb.Append(@"{\footer");
            // Each paragraph repeats the footer's Formatting and Tabs after its own \pard\plain
            // reset. Nothing separates one \par from the next \pard.
            Paragraphs.ForEach(p => RtfParagraphBase.WriteParagraph(sb, @"\pard\plain", Formatting, Tabs, p.Contents, @"\par"));
            sb.Append("}\r\n");
        }
    }

    public class RtfPageBreak : RtfDocumentContentBase
    {
        internal override void Write(StringBuilder sb) { sb.Append("\\page\r\n"); }
    }

    public class RtfFormattedText : RtfParagraphContentBase
    {
        private readonly string text;
        private readonly RtfCharacterFormatting format;
        private readonly int fontIndex;
        private readonly float fontSize;

        public RtfFormattedText(string text, int fontIndex, float fontSize) : this(text, RtfCharacterFormatting.Regular, fontIndex, fontSize) { }

        public RtfFormattedText(string text, RtfCharacterFormatting format, int fontIndex, float fontSize)
        {
            this.text = text;
            this.format = format;
            this.fontIndex = fontIndex;
            this.fontSize = fontSize;
        }

        internal override void Write(StringBuilder sb)
        {
            // Plain text needs no group, since nothing has to be scoped.
            if (format == RtfCharacterFormatting.Regular && fontIndex < 0 && fontSize <= 0)
            {
                sb.Append(RtfWriter.Escape(text));
                return;
            }
            // The braces limit the bold, italic, caps, font and size to this text.
            sb.Append('{');
            if (format.HasFlag(RtfCharacterFormatting.Bold)) sb.Append(@"\b");
            if (format.HasFlag(RtfCharacterFormatting.Italic)) sb.Append(@"\i");
            if (format.HasFlag(RtfCharacterFormatting.Caps)) sb.Append(@"\caps");
            if (fontIndex >= 0) sb.Append(@"\f").Append(fontIndex);
            if (fontSize > 0) sb.Append(@"\fs").Append((int)Math.Round(fontSize * 2));
            sb.Append(' ').Append(RtfWriter.Escape(text)).Append('}');
        }
    }

    /// <summary>
    /// One list item on its own line: a number (index above zero) or a bullet, a tab, the text.
    /// </summary>
    public class RtfList : RtfParagraphContentBase
    {
        private readonly RtfFormattedText text;
        private readonly int index;

        public RtfList(string text, int fontIndex, float fontSize) : this(0, text, fontIndex, fontSize) { }

        public RtfList(int index, string text, int fontIndex, float fontSize)
        {
            this.index = index;
            this.text = new RtfFormattedText(text, fontIndex, fontSize);
        }

        internal override void Write(StringBuilder sb)
        {
            // Index 3 writes "3."; zero or a negative index writes a bullet. The item ends with
            // \line, not \par, so all items stay in the enclosing paragraph.
            sb.Append(index > 0 ? index + "." : @"\bullet").Append(@"\tab ");
            text.Write(sb);
            sb.Append(@"\line ");
        }
    }

    public class RtfLineBreak : RtfParagraphContentBase
    {
        internal override void Write(StringBuilder sb) { sb.Append(@"\line "); }
    }

    public class RtfTabCharacter : RtfParagraphContentBase
    {
        internal override void Write(StringBuilder sb) { sb.Append(@"\tab "); }
    }

    internal class RtfParagraphBreak : RtfParagraphContentBase
    {
        internal override void Write(StringBuilder sb) { sb.Append("\\par\r\n"); }
    }

    public class RtfPageNumber : RtfParagraphContentBase
    {
        /// <summary>
        /// The \fldrslt value is only the cached result, shown until the reader updates the field.
        /// </summary>
        internal override void Write(StringBuilder sb) { sb.Append(@"{\field{\*\fldinst PAGE}{\fldrslt 1}}"); }
    }

    public class RtfTotalPageNumber : RtfParagraphContentBase
    {
        internal override void Write(StringBuilder sb) { sb.Append(@"{\field{\*\fldinst NUMPAGES}{\fldrslt 1}}"); }
    }

    /// <summary>
    /// A picture, stored as the bytes of the given format and shown at Width x Height twips
    /// (by default its pixel size at its resolution).
    /// </summary>
    [RtfControlWord("pict"), RtfEnclosingBraces]
    public class RtfImage : RtfParagraphContentBase
    {
        private readonly byte[] data;
        private float dpiX = 96, dpiY = 96;
        private int width = -1, height = -1;

        public RtfImage(Bitmap image, RtfImageFormat format)
        {
            // Any format other than Jpeg is stored as PNG, so Format is only ever Jpeg or Png.
            Format = format == RtfImageFormat.Jpeg ? RtfImageFormat.Jpeg : RtfImageFormat.Png;
            PixelWidth = image.Width;
            PixelHeight = image.Height;
            using (var ms = new MemoryStream())
            {
                // The image is encoded once, here; later changes to the Bitmap are not picked up.
                image.Save(ms, Format == RtfImageFormat.Jpeg ? ImageFormat.Jpeg : ImageFormat.Png);
                data = ms.ToArray();
            }
        }

        [RtfControlWord]
        public RtfImageFormat Format { get; }

        [RtfControlWord("picw")]
        public int PixelWidth { get; }

        [RtfControlWord("pich")]
        public int PixelHeight { get; }

        [RtfControlWord("picwgoal")]
        public int Width
        {
            // By default the pixel size is scaled to twips at the current dpi: 192 px at 96 dpi
            // gives 2880 twips. The cast truncates.
            get { return width >= 0 ? width : (int)(PixelWidth * 1440 / dpiX); }
            set { width = value; }
        }

        [RtfControlWord("pichgoal")]
        public int Height
        {
            get { return height >= 0 ? height : (int)(PixelHeight * 1440 / dpiY); }
            set { height = value; }
        }

        [RtfTextData(RtfTextDataType.Raw, SpaceBefore = true)]
        public string Data
        {
            // Two lowercase hex digits per byte, so the text is twice the size of the encoded
            // image.
            get { return string.Concat(data.Select(b => b.ToString("x2"))); }
        }

        public void SetDpi(float horizontal, float vertical)
        {
            // A value of zero or less is ignored and the previous dpi stays.
            if (horizontal > 0) dpiX = horizontal;
            if (vertical > 0) dpiY = vertical;
        }

        internal override void Write(StringBuilder sb)
        {
            // "{{" is an escaped literal brace in the format string.
            sb.AppendFormat(@"{{\pict{0}\picw{1}\pich{2}\picwgoal{3}\pichgoal{4} ", RtfDocumentInfo.EnumControlWord(Format), PixelWidth, PixelHeight, Width, Height);
            sb.Append(Data).Append('}');
        }
    }
}
