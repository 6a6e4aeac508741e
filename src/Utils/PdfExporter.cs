using Ac.Mui;
using Microsoft.Win32;
using PdfSharp.Xps;
using System;
using System.IO;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;

namespace Ixvira.SmartRevit.Utils
{
    /// <summary>
    /// Represents an exporter that can export a <see cref="FixedDocument"/> into a Pdf.
    /// </summary>
    public static class PdfExporter
    {
        /// <summary>
        /// Exports the specified <see cref="FixedDocument"/> to a Pdf saving it to a file path chosen by the user.
        /// </summary>
        /// <param name="doc">
        /// An instance of the <see cref="FixedDocument"/> class.
        /// </param>
        /// <param name="defaultFileName">
        /// The file name suggested in the save dialog.
        /// </param>
        public static void ExportToPDF(FixedDocument doc, string defaultFileName = "SmartAssembliesReport")
        {
            // Any failure in the dialog, XPS writing or conversion ends up in one error message
            // built from the exception text.
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.FileName = defaultFileName;
                saveFileDialog.DefaultExt = ".pdf";
                saveFileDialog.Filter = "PDF Documents (.pdf)|*.pdf";

                bool? result = saveFileDialog.ShowDialog();

                // A null result (dialog dismissed) is treated like Cancel, so nothing is written.
                if (result ?? false)
                {
                    string pdfPath = saveFileDialog.FileName;
                    // A GUID file name in the temp folder keeps concurrent exports from colliding
                    // on the intermediate XPS file.
                    string xpsPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".xps");

                    XpsDocument xpsDoc = new XpsDocument(xpsPath, FileAccess.Write);
                    try
                    {
                        XpsDocumentWriter xw = XpsDocument.CreateXpsDocumentWriter(xpsDoc);

                        xw.Write(doc);
                        // The XPS package must be closed before conversion so its contents are
                        // flushed to disk.
                        xpsDoc.Close();

                        // This outputs the PDF
                        XpsConverter.Convert(xpsPath, pdfPath, 0);
                    }
                    finally
                    {
                        // We want to delete the XPS since it's only a temporary file, also when
                        // writing or converting failed
                        xpsDoc.Close();
                        File.Delete(xpsPath);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBoxUtils.ShowErrorMessage(String.Format(Localization.GetString("messagePdfExportFailed", "Pdf export failed.\n{0}"), e.Message));
            }
        }
    }
}
