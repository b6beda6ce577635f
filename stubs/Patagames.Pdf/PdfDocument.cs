// Stand-in for Pdfium.Net SDK (Patagames.Pdf, Patagames.Pdf.Enums, Patagames.Pdf.Net): no PDF renderer here.
// A document reads its page count and page size from the file; pages render as blank (white) bitmaps, have
// no text layer, and a search finds nothing. PdfCommon.Initialize loads nothing and checks no licence.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Patagames.Pdf.Enums;
using Patagames.Pdf.Net.EventArguments;

namespace Patagames.Pdf
{
    public struct FS_RECTF
    {
        public float left, top;
    }
}

namespace Patagames.Pdf.Enums
{
    [Flags]
    public enum RenderFlags { FPDF_ANNOT = 0x01, FPDF_LCD_TEXT = 0x02, FPDF_PRINTING = 0x800 }

    public enum SaveFlags { Incremental = 1 }

    public enum FindFlags { None = 0 }

    public enum PageRotate { Normal = 0 }
}

namespace Patagames.Pdf.Net.EventArguments
{
    public class FoundTextAddedEventArgs : EventArgs
    {
        public PdfSearch.FoundText FoundText { get; }
    }
}

namespace Patagames.Pdf.Net
{
    public static class PdfCommon
    {
        public static void Initialize(string licenseKey = null, string specificPath = null) { }
    }

    public class PdfBitmap : IDisposable
    {
        public PdfBitmap(int width, int height, bool isUseAlpha) => Image = new Bitmap(width, height);

        public Image Image { get; private set; }

        public void FillRect(int left, int top, int width, int height, Color color)
        {
            using (var g = Graphics.FromImage(Image))
            using (var b = new SolidBrush(color))
                g.FillRectangle(b, left, top, width, height);
        }

        public void Dispose() => Image.Dispose();
    }

    public class PdfTextInfo
    {
        public IList<FS_RECTF> Rects { get; } = new List<FS_RECTF>();
    }

    /// <summary>The text layer of a page: the stand-in reads none.</summary>
    public class PdfText
    {
        public PdfTextInfo GetTextInfo(int index, int count) => new PdfTextInfo();
    }

    public class PdfPage
    {
        internal PdfPage(float width, float height) { Width = width; Height = height; }

        public float Width { get; }
        public float Height { get; }
        public PageRotate Rotation => PageRotate.Normal;
        public PdfText Text { get; } = new PdfText();

        /// <summary>A blank page: the area the page covers in the bitmap is filled white.</summary>
        public void Render(PdfBitmap bitmap, int startX, int startY, int sizeX, int sizeY, PageRotate rotate, RenderFlags flags) =>
            bitmap.FillRect(startX, startY, sizeX, sizeY, Color.White);

        /// <summary>Page points (Y up) to device pixels of a page drawn at (startX, startY) in sizeX x sizeY.</summary>
        public Point PageToDevice(int startX, int startY, int sizeX, int sizeY, PageRotate rotate, float pageX, float pageY) =>
            new Point(startX + (int)(pageX * sizeX / Width), startY + (int)((Height - pageY) * sizeY / Height));
    }

    public class PdfPageCollection : List<PdfPage>
    {
        public int CurrentIndex { get; set; }
        public PdfPage CurrentPage => this[CurrentIndex];
    }

    public class PdfDocument
    {
        private readonly byte[] data;

        private PdfDocument(byte[] data)
        {
            this.data = data;
            string text = Encoding.GetEncoding(28591).GetString(data);
            if (!text.StartsWith("%PDF-") && text.IndexOf("%PDF-", 0, Math.Min(text.Length, 1024), StringComparison.Ordinal) < 0)
                throw new Exception("File not in PDF format or corrupted.");
            text += ObjectStreams(text);
            int count = Regex.Matches(text, @"/Type\s*/Page\b(?!s)").Count;
            if (count == 0)
                count = Regex.Matches(text, @"/Count\s+(\d+)").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).DefaultIfEmpty(0).Max();
            Match box = Regex.Match(text, @"/MediaBox\s*\[\s*([-\d.]+)\s+([-\d.]+)\s+([-\d.]+)\s+([-\d.]+)\s*\]");
            float[] b = box.Success ? Enumerable.Range(1, 4).Select(i => float.Parse(box.Groups[i].Value, CultureInfo.InvariantCulture)).ToArray() : new[] { 0f, 0f, 612f, 792f };
            for (int i = 0; i < count; i++)
                Pages.Add(new PdfPage(Math.Abs(b[2] - b[0]), Math.Abs(b[3] - b[1])));
        }

        /// <summary>The inflated text of the compressed object streams, where page objects may lie.</summary>
        private string ObjectStreams(string text)
        {
            var sb = new StringBuilder();
            foreach (Match m in Regex.Matches(text, @"/Type\s*/ObjStm[^>]*>>\s*stream\r?\n"))
            {
                int start = m.Index + m.Length, end = text.IndexOf("endstream", start, StringComparison.Ordinal);
                if (end < start + 2)
                    continue;
                try
                {
                    using (var z = new DeflateStream(new MemoryStream(data, start + 2, end - start - 2), CompressionMode.Decompress))
                    using (var r = new StreamReader(z, Encoding.GetEncoding(28591)))
                        sb.Append(r.ReadToEnd());
                }
                catch (InvalidDataException) { }
            }
            return sb.ToString();
        }

        internal static PdfDocument Load(string path)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException("File not found or could not be opened.", path);
            return new PdfDocument(File.ReadAllBytes(path));
        }

        internal static PdfDocument Load(byte[] pdf) => new PdfDocument(pdf);

        internal static PdfDocument Load(Stream stream)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            return new PdfDocument(ms.ToArray());
        }

        public PdfPageCollection Pages { get; } = new PdfPageCollection();

        public void Save(string filename, SaveFlags flags, int version) => File.WriteAllBytes(filename, data);
    }

    /// <summary>Searches the text of a document; the stand-in has no text, so a search completes with nothing found.</summary>
    public class PdfSearch
    {
        public class FoundText
        {
            public int PageIndex { get; set; }
            public int CharIndex { get; set; }
            public int CharsCount { get; set; }
        }

        public PdfSearch(PdfDocument document) { }

        public event EventHandler<FoundTextAddedEventArgs> FoundTextAdded;
        public event RunWorkerCompletedEventHandler SearchCompleted;

        public bool IsBusy => false;

        public void Start(string text, FindFlags flags) => SearchCompleted?.Invoke(this, new RunWorkerCompletedEventArgs(null, null, false));

        public void End() { }
    }
}
