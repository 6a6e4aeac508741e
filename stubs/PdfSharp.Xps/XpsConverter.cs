// Stand-in for PdfSharp.Xps's XpsConverter (the XPS-to-PDF add-on of PDFsharp 1.x): the conversion
// is not available, so Convert always throws.
using System;

namespace PdfSharp.Xps
{
    public static class XpsConverter
    {
        public static void Convert(string xpsFilename, string pdfFilename, int docIndex)
        {
            throw new NotSupportedException("XPS-to-PDF conversion is not available in this stand-in.");
        }
    }
}
