// Stand-in for PdfSharp.Xps (XpsModel.XpsDocument, XpsConverter): reads the fixed pages of an XPS package and writes
// them to PDF with PDFsharp. Carried over: page size (XPS units of 1/96 inch to PDF points) and the text of each
// Glyphs element at its origin and size. Paths, images and brushes are not drawn.
using System;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml.Linq;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace PdfSharp.Xps.XpsModel
{
    /// <summary>An XPS package opened for reading.</summary>
    public class XpsDocument
    {
        private XpsDocument(Package package)
        {
            Package = package;
        }

        internal Package Package { get; }

        public static XpsDocument Open(Stream stream)
        {
            stream.Position = 0;
            return new XpsDocument(Package.Open(stream, FileMode.Open, FileAccess.Read));
        }

        public void Close() => Package.Close();
    }
}

namespace PdfSharp.Xps
{
    using PdfSharp.Xps.XpsModel;

    public static class XpsConverter
    {
        private const double PointsPerXpsUnit = 72.0 / 96.0;

        /// <summary>Writes the document's pages (in part order) to a PDF file; docIndex is kept for the caller's form.</summary>
        public static void Convert(XpsDocument xpsDocument, string pdfFilename, int docIndex)
        {
            var pdf = new PdfDocument();
            var pages = xpsDocument.Package.GetParts()
                .Where(p => p.ContentType == "application/vnd.ms-package.xps-fixedpage+xml")
                .OrderBy(p => p.Uri.OriginalString, StringComparer.Ordinal);
            foreach (var part in pages)
            {
                XDocument xml;
                using (var s = part.GetStream(FileMode.Open, FileAccess.Read))
                    xml = XDocument.Load(s);
                var root = xml.Root;
                var page = pdf.AddPage();
                page.Width = XUnit.FromPoint(Number(root?.Attribute("Width")?.Value, 816) * PointsPerXpsUnit);
                page.Height = XUnit.FromPoint(Number(root?.Attribute("Height")?.Value, 1056) * PointsPerXpsUnit);
                using (var gfx = XGraphics.FromPdfPage(page))
                {
                    foreach (var glyphs in root?.Descendants().Where(e => e.Name.LocalName == "Glyphs") ?? Enumerable.Empty<XElement>())
                    {
                        var text = glyphs.Attribute("UnicodeString")?.Value;
                        if (string.IsNullOrEmpty(text))
                            continue;
                        var size = Number(glyphs.Attribute("FontRenderingEmSize")?.Value, 12) * PointsPerXpsUnit;
                        var font = new XFont("Arial", size);
                        gfx.DrawString(text, font, XBrushes.Black,
                            Number(glyphs.Attribute("OriginX")?.Value, 0) * PointsPerXpsUnit,
                            Number(glyphs.Attribute("OriginY")?.Value, 0) * PointsPerXpsUnit);
                    }
                }
            }
            if (pdf.PageCount == 0)
                pdf.AddPage();
            pdf.Save(pdfFilename);
        }

        private static double Number(string value, double fallback) =>
            double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : fallback;
    }
}
