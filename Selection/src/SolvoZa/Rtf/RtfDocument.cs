using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

namespace SolvoZa.Rtf
{
    /// <summary>
    /// An RTF document: font and colour tables, page setup and the block contents in order.
    /// </summary>
    public class RtfDocument
    {
        // Slot 0 exists from the start, so it can be replaced by index.
        public List<RtfColor> ColorTable { get; } = new List<RtfColor> { new RtfColor(Color.Black) };
        public List<RtfFont> FontTable { get; } = new List<RtfFont>();
        public List<RtfDocumentContentBase> Contents { get; } = new List<RtfDocumentContentBase>();
        /// <summary>
        /// Twips, as \paperw and \paperh expect; 1440 twips make one inch, so each default margin
        /// is one inch.
        /// </summary>
        public int PageWidth { get; set; } = 11906;
        public int PageHeight { get; set; } = 16838;
        public int MarginTop { get; set; } = 1440;
        public int MarginRight { get; set; } = 1440;
        public int MarginBottom { get; set; } = 1440;
        public int MarginLeft { get; set; } = 1440;
    }

    public class RtfColor
    {
        internal readonly int R, G, B;

        public RtfColor(Color color) : this(color.R, color.G, color.B) { }

        public RtfColor(int red, int green, int blue)
        {
            R = red; G = green; B = blue;
        }
    }

    public class RtfFont
    {
        internal readonly string Name;

        public RtfFont(string name)
        {
            Name = name;
        }
    }

    /// <summary>
    /// Writes an RtfDocument as RTF text.
    /// </summary>
    public class RtfWriter
    {
        public void Write(TextWriter writer, RtfDocument document)
        {
            // \deff0 makes the first font-table entry the default, which is what a negative
            // FontIndex falls back to.
            var sb = new StringBuilder(@"{\rtf1\ansi\ansicpg1252\deff0").AppendLine();
            sb.Append(@"{\fonttbl");
            // A font's \fN number is its position in FontTable, so every FontIndex elsewhere
            // refers to this order.
            for (int i = 0; i < document.FontTable.Count; i++)
                sb.Append(@"{\f").Append(i).Append(@"\fnil ").Append(Escape(document.FontTable[i].Name)).Append(";}");
            sb.AppendLine("}").Append(@"{\colortbl");
            // A colour's index is its position in this list, starting at 0; \cf and \clcbpat
            // values refer to this order.
            foreach (var color in document.ColorTable)
                sb.AppendFormat(@"\red{0}\green{1}\blue{2};", color.R, color.G, color.B);
            sb.AppendLine("}");
            // The arguments are in \margl, \margr, \margt, \margb order, not the order the
            // properties are declared in.
            sb.AppendFormat(@"\paperw{0}\paperh{1}\margl{2}\margr{3}\margt{4}\margb{5}", document.PageWidth, document.PageHeight,
                document.MarginLeft, document.MarginRight, document.MarginTop, document.MarginBottom).AppendLine();
            foreach (var content in document.Contents)
                content.Write(sb);
            sb.AppendLine("}");
            // The whole document is built in memory and handed to the writer in one call.
            writer.Write(sb.ToString());
        }

        /// <summary>
        /// Escapes RTF's special characters; line breaks and tabs become control words and
        /// characters outside ASCII are written as \uN?.
        /// </summary>
        internal static string Escape(string text)
        {
            var sb = new StringBuilder();
            // Null text writes nothing.
            foreach (char c in text ?? string.Empty)
            {
                if (c == '\\' || c == '{' || c == '}') sb.Append('\\').Append(c);
                else if (c == '\n') sb.Append(@"\line ");
                else if (c == '\t') sb.Append(@"\tab ");
                else if (c == '\r') continue;
                else if (c > 127) sb.Append(@"\u").Append((short)c).Append('?');
                else sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
