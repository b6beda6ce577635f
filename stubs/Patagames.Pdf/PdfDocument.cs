// Stand-in for Pdfium.Net SDK (Patagames.Pdf, Patagames.Pdf.Enums, Patagames.Pdf.Net), over PDFium itself (libpdfium.so
// of the NuGet package bblanchon.PDFium.Linux, next to this assembly): documents, page count, page sizes and page
// images are PDFium's. The pages have no text layer here, and a search finds nothing. PdfCommon.Initialize starts
// PDFium and checks no licence.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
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
    /// <summary>The PDFium functions the stand-in calls (fpdfview.h).</summary>
    internal static class Pdfium
    {
        const string Lib = "pdfium";
        static bool started;

        [DllImport(Lib)] static extern void FPDF_InitLibrary();
        [DllImport(Lib)] internal static extern IntPtr FPDF_LoadMemDocument(IntPtr data, int size, string password);
        [DllImport(Lib)] internal static extern uint FPDF_GetLastError();
        [DllImport(Lib)] internal static extern void FPDF_CloseDocument(IntPtr document);
        [DllImport(Lib)] internal static extern int FPDF_GetPageCount(IntPtr document);
        [DllImport(Lib)] internal static extern int FPDF_GetPageSizeByIndex(IntPtr document, int index, out double width, out double height);
        [DllImport(Lib)] internal static extern IntPtr FPDF_LoadPage(IntPtr document, int index);
        [DllImport(Lib)] internal static extern void FPDF_ClosePage(IntPtr page);
        [DllImport(Lib)] internal static extern IntPtr FPDFBitmap_CreateEx(int width, int height, int format, IntPtr buffer, int stride);
        [DllImport(Lib)] internal static extern void FPDFBitmap_Destroy(IntPtr bitmap);
        [DllImport(Lib)] internal static extern void FPDF_RenderPageBitmap(IntPtr bitmap, IntPtr page, int startX, int startY, int sizeX, int sizeY, int rotate, int flags);

        internal static void Start()
        {
            if (!started)
                FPDF_InitLibrary();
            started = true;
        }
    }

    public static class PdfCommon
    {
        public static void Initialize(string licenseKey = null, string specificPath = null) => Pdfium.Start();
    }

    public class PdfBitmap : IDisposable
    {
        public PdfBitmap(int width, int height, bool isUseAlpha) => Image = new Bitmap(width, height, PixelFormat.Format32bppArgb);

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
        private readonly PdfDocument document;
        private readonly int index;

        internal PdfPage(PdfDocument document, int index)
        {
            this.document = document;
            this.index = index;
            Pdfium.FPDF_GetPageSizeByIndex(document.Handle, index, out double width, out double height);
            Width = (float)width;
            Height = (float)height;
        }

        public float Width { get; }
        public float Height { get; }
        public PageRotate Rotation => PageRotate.Normal;
        public PdfText Text { get; } = new PdfText();

        /// <summary>PDFium draws the page at (startX, startY) in sizeX x sizeY onto the bitmap, over what it holds.</summary>
        public void Render(PdfBitmap bitmap, int startX, int startY, int sizeX, int sizeY, PageRotate rotate, RenderFlags flags)
        {
            IntPtr page = Pdfium.FPDF_LoadPage(document.Handle, index);
            if (page == IntPtr.Zero)
                throw new Exception("The page " + (index + 1) + " cannot be loaded (PDFium error " + Pdfium.FPDF_GetLastError() + ").");
            var image = (Bitmap)bitmap.Image;
            BitmapData bits = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            try
            {
                // FPDFBitmap_BGRA (4): the byte order of Format32bppArgb
                IntPtr target = Pdfium.FPDFBitmap_CreateEx(image.Width, image.Height, 4, bits.Scan0, bits.Stride);
                Pdfium.FPDF_RenderPageBitmap(target, page, startX, startY, sizeX, sizeY, (int)rotate, (int)flags);
                Pdfium.FPDFBitmap_Destroy(target);
            }
            finally
            {
                image.UnlockBits(bits);
                Pdfium.FPDF_ClosePage(page);
            }
        }

        /// <summary>Page points (Y up) to device pixels of a page drawn at (startX, startY) in sizeX x sizeY.</summary>
        public Point PageToDevice(int startX, int startY, int sizeX, int sizeY, PageRotate rotate, float pageX, float pageY) =>
            new Point(startX + (int)(pageX * sizeX / Width), startY + (int)((Height - pageY) * sizeY / Height));
    }

    public class PdfPageCollection : List<PdfPage>
    {
        public int CurrentIndex { get; set; }
        public PdfPage CurrentPage => this[CurrentIndex];
    }

    /// <summary>A document PDFium opened from its bytes, which it reads from memory while the document is open.</summary>
    public class PdfDocument
    {
        private readonly byte[] data;
        private GCHandle pinned;

        private PdfDocument(byte[] data)
        {
            Pdfium.Start();
            this.data = data;
            pinned = GCHandle.Alloc(data, GCHandleType.Pinned);
            Handle = Pdfium.FPDF_LoadMemDocument(pinned.AddrOfPinnedObject(), data.Length, null);
            if (Handle == IntPtr.Zero)
            {
                pinned.Free();
                throw new Exception("File not in PDF format or corrupted (PDFium error " + Pdfium.FPDF_GetLastError() + ").");
            }
            int count = Pdfium.FPDF_GetPageCount(Handle);
            for (int i = 0; i < count; i++)
                Pages.Add(new PdfPage(this, i));
        }

        internal IntPtr Handle { get; private set; }

        /// <summary>Hands the document back to PDFium (the viewer closing it).</summary>
        internal void Close()
        {
            if (Handle == IntPtr.Zero)
                return;
            Pdfium.FPDF_CloseDocument(Handle);
            Handle = IntPtr.Zero;
            pinned.Free();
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

        /// <summary>The document is never changed here: saving writes the bytes it was opened from.</summary>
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
