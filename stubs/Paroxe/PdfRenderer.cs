// Plain stand-in of Paroxe PDF Renderer (PDFDocument, PDFPage, PDFRenderer), written for this project; not Paroxe's code.
// Nothing is rendered: a page becomes a blank white A4-shaped PNG.
using System;
using System.IO;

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
        /// <summary>PNG bytes of a blank white 595x842 page.</summary>
        public byte[] RenderPageToByteArray(PDFPage page)
        {
            const int w = 595, h = 842;
            var rgba = new byte[w * h * 4];
            for (int i = 0; i < rgba.Length; i++) rgba[i] = 255;
            return UnityEngine.Texture2D.Png(w, h, rgba);
        }
    }
}
