using System.IO;
using System.Linq;
using UglyToad.PdfPig;

namespace SELDANOR.Tasks.FileReaders
{
    /// <summary>
    /// Takes the XML file attached (embedded) inside a PDF, such as the declaration XML of an ANAF PDF form.
    /// </summary>
    public class PdfAttachmentReader
    {
        /// <summary>
        /// Saves the first embedded XML file beside the PDF and returns its path; null when the PDF carries none.
        /// </summary>
        public string Convert(string pdfPath)
        {
            using (var document = PdfDocument.Open(pdfPath))
            {
                if (!document.Advanced.TryGetEmbeddedFiles(out var files) || files == null)
                {
                    return null;
                }

                var xml = files.FirstOrDefault(f => (f.Name ?? f.FileSpecification ?? string.Empty).EndsWith(".xml", System.StringComparison.OrdinalIgnoreCase))
                    ?? files.FirstOrDefault();
                if (xml == null)
                {
                    return null;
                }

                var path = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(pdfPath)), Path.GetFileNameWithoutExtension(pdfPath) + ".xml");
                File.WriteAllBytes(path, xml.Bytes.ToArray());
                return path;
            }
        }
    }
}
