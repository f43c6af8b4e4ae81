// Plain stand-in of Paroxe PDF Renderer (PDFDocument, PDFPage, PDFRenderer), written for this project; not Paroxe's code.
// Nothing is rendered: a page becomes a blank white PNG of the size its document's MediaBox gives (A4 when none does).
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Paroxe.PdfRenderer
{
    public class PDFDocument : IDisposable
    {
        public PDFDocument(byte[] buffer) { Bytes = buffer; }
        public PDFDocument(string filePath) : this(File.ReadAllBytes(filePath)) { }

        internal byte[] Bytes { get; }
        public PDFRenderer Renderer { get; } = new PDFRenderer();

        public PDFPage GetPage(int index) { return new PDFPage(this, index); }

        public void Dispose() { }
    }

    public class PDFPage : IDisposable
    {
        internal PDFPage(PDFDocument document, int index) { Document = document; PageIndex = index; }

        internal PDFDocument Document { get; }
        internal int PageIndex { get; }

        public void Dispose() { }
    }

    public class PDFRenderer
    {
        /// <summary>PNG bytes of a blank white page, one pixel a point of the first MediaBox in the document.</summary>
        public byte[] RenderPageToByteArray(PDFPage page)
        {
            var box = Regex.Match(Encoding.ASCII.GetString(page.Document.Bytes), @"/MediaBox\s*\[\s*([-\d.]+)\s+([-\d.]+)\s+([-\d.]+)\s+([-\d.]+)");
            Func<int, double> n = i => double.Parse(box.Groups[i].Value, CultureInfo.InvariantCulture);
            int w = box.Success ? (int)(n(3) - n(1)) : 595, h = box.Success ? (int)(n(4) - n(2)) : 842;
            var rgba = new byte[w * h * 4];
            for (int i = 0; i < rgba.Length; i++) rgba[i] = 255;
            return UnityEngine.Texture2D.Png(w, h, rgba);
        }
    }
}
