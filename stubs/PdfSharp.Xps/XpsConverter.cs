// Stand-in for PdfSharp.Xps's XpsConverter (the XPS-to-PDF add-on of PDFsharp 1.x): a small converter
// that reads the XPS package itself and writes the PDF with PdfSharpCore 1.3.67. Each FixedPage becomes
// a PDF page of the same size holding the UnicodeString of its Glyphs elements at their origins and
// sizes, with the RenderTransform attributes of enclosing Canvas elements and of the Glyphs applied.
// Left out: lines, paths and shapes, images, brushes and colours (text is black), clips, opacity,
// transforms kept in resource dictionaries ("{StaticResource ...}"),
// the documents' own (embedded) fonts and their glyph indices and advances, bold/italic simulations,
// sideways or right-to-left text, and links. All text uses one common font, Arial (where it is not
// installed, PdfSharpCore's font resolver takes an installed one).
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace PdfSharp.Xps
{
    /// <summary>
    /// Converts an XPS file into a PDF file.
    /// </summary>
    public static class XpsConverter
    {
        private static readonly XNamespace Xps = "http://schemas.microsoft.com/xps/2005/06";
        private static readonly XNamespace Rels = "http://schemas.openxmlformats.org/package/2006/relationships";

        /// <summary>
        /// Converts document number <paramref name="docIndex"/> (0-based) of the XPS file's document sequence
        /// into a PDF file, one page for each fixed page.
        /// </summary>
        public static void Convert(string xpsFilename, string pdfFilename, int docIndex)
        {
            if (!File.Exists(xpsFilename))
            {
                throw new FileNotFoundException("The XPS file was not found.", xpsFilename);
            }

            using (ZipArchive zip = ZipFile.OpenRead(xpsFilename))
            using (PdfDocument pdf = new PdfDocument())
            {
                // The package relationship of type .../fixedrepresentation names the FixedDocumentSequence.
                string seqPath = LoadPart(zip, "/_rels/.rels").Root.Elements(Rels + "Relationship")
                    .Where(r => ((string)r.Attribute("Type") ?? "").EndsWith("/fixedrepresentation", StringComparison.OrdinalIgnoreCase))
                    .Select(r => Resolve("/", (string)r.Attribute("Target")))
                    .FirstOrDefault() ?? throw new InvalidDataException("The XPS file has no fixed document sequence.");
                XElement[] docRefs = LoadPart(zip, seqPath).Root.Elements(Xps + "DocumentReference").ToArray();
                if (docIndex < 0 || docIndex >= docRefs.Length)
                {
                    throw new ArgumentOutOfRangeException(nameof(docIndex), docIndex, $"The XPS file has no document number {docIndex}.");
                }

                string docPath = Resolve(seqPath, (string)docRefs[docIndex].Attribute("Source"));
                foreach (XElement pageContent in LoadPart(zip, docPath).Root.Elements(Xps + "PageContent"))
                {
                    XElement fixedPage = LoadPart(zip, Resolve(docPath, (string)pageContent.Attribute("Source"))).Root;
                    PdfPage page = pdf.AddPage();
                    // XPS lengths are in 1/96 inch, PDF points in 1/72 inch.
                    page.Width = XUnit.FromPoint(Number(fixedPage, "Width") * 0.75);
                    page.Height = XUnit.FromPoint(Number(fixedPage, "Height") * 0.75);
                    using (XGraphics gfx = XGraphics.FromPdfPage(page))
                    {
                        gfx.ScaleTransform(0.75);
                        DrawChildren(gfx, fixedPage);
                    }
                }

                if (pdf.PageCount == 0)
                {
                    throw new InvalidDataException($"Document number {docIndex} of the XPS file has no pages.");
                }

                pdf.Save(pdfFilename);
            }
        }

        /// <summary>
        /// Draws the Glyphs among the children of <paramref name="parent"/>, going down into Canvas elements.
        /// </summary>
        private static void DrawChildren(XGraphics gfx, XElement parent)
        {
            foreach (XElement e in parent.Elements())
            {
                bool isGlyphs = e.Name == Xps + "Glyphs";
                if (!isGlyphs && e.Name != Xps + "Canvas")
                {
                    continue;
                }

                XGraphicsState state = gfx.Save();
                gfx.MultiplyTransform(Transform(e));
                if (isGlyphs)
                {
                    string text = (string)e.Attribute("UnicodeString") ?? "";
                    // "{}" only escapes a string that starts with "{".
                    text = text.StartsWith("{}") ? text.Substring(2) : text;
                    double size = Number(e, "FontRenderingEmSize");
                    if (text.Length > 0 && size > 0)
                    {
                        XFont font = new XFont("Arial", size);
                        gfx.DrawString(text, font, XBrushes.Black, Number(e, "OriginX"), Number(e, "OriginY"), XStringFormats.BaseLineLeft);
                    }
                }
                else
                {
                    DrawChildren(gfx, e);
                }

                gfx.Restore(state);
            }
        }

        /// <summary>
        /// Gets the RenderTransform attribute of a Canvas or Glyphs element; the identity when there is
        /// none or it cannot be read.
        /// </summary>
        private static XMatrix Transform(XElement e)
        {
            double[] m = ((string)e.Attribute("RenderTransform") ?? "").Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : double.NaN)
                .ToArray();
            return m.Length == 6 && !m.Any(double.IsNaN) ? new XMatrix(m[0], m[1], m[2], m[3], m[4], m[5]) : XMatrix.Identity;
        }

        /// <summary>
        /// Reads a number attribute written in the invariant culture; 0 when it is missing.
        /// </summary>
        private static double Number(XElement e, string name)
        {
            string text = (string)e.Attribute(name);
            return text == null ? 0 : double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Resolves a part name, absolute or relative to the part <paramref name="basePart"/>, to an absolute part name.
        /// </summary>
        private static string Resolve(string basePart, string target)
        {
            if (string.IsNullOrEmpty(target))
            {
                throw new InvalidDataException($"A reference in the XPS part {basePart} has no source.");
            }

            return new Uri(new Uri("http://package" + basePart), target).AbsolutePath;
        }

        /// <summary>
        /// Loads the XML of a part of the package; part names are matched without regard to case or escaping.
        /// </summary>
        private static XDocument LoadPart(ZipArchive zip, string partName)
        {
            string name = Uri.UnescapeDataString(partName).TrimStart('/');
            ZipArchiveEntry entry = zip.Entries.FirstOrDefault(z => string.Equals(Uri.UnescapeDataString(z.FullName), name, StringComparison.OrdinalIgnoreCase))
                ?? throw new InvalidDataException($"The XPS file has no part {partName}.");
            using (Stream stream = entry.Open())
            {
                return XDocument.Load(stream);
            }
        }
    }
}
