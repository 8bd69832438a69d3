// Stand-in for NReco.PdfGenerator (wkhtmltopdf wrapper), not served here: only what src/ calls, written from the
// callers. No job of this program's configuration (Office 365 source, delete job) reaches it, so its one method is
// compile-only and throws NotSupportedException.
using System;

namespace NReco.PdfGenerator
{
    public class HtmlToPdfConverter
    {
        public HtmlToPdfConverter() { }
        public void GeneratePdfFromFile(string htmlFilePath, string coverHtml, string outputPdfFilePath) => throw new NotSupportedException("HtmlToPdfConverter.GeneratePdfFromFile");
    }
}
