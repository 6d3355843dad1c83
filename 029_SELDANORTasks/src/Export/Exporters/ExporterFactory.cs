/*
 * Creates a new exporter for the request's output file type on every call. It returns null for a
 * null request, a null output or an unlisted type. Csv and Txt both use TxtExporter, and only the
 * Xlsx exporter receives the task sheet.
 */
using SELDANOR.Tasks.Entities;

namespace SELDANOR.Tasks.Export.Exporters
{
    public static class ExporterFactory
    {
        /// <summary>
        /// Each static field is overwritten on every matching call, so it holds the most recently
        /// created exporter of its kind.
        /// </summary>
        private static XmlExporter xmlExporter;
        private static TxtExporter csvExporter;
        private static XlsxExporter xlsxExporter;
        private static TxtExporter txtExporter;
        private static DbfExporter dbfExporter;
        private static XlsExporter xlsExporter;

        public static BaseExporter GetExporter(ExportStoredProcedureResultsRequest request, TaskSheet taskSheet = null)
        {
            if (request == null || request.Output == null)
            {
                return null;
            }
            switch (request.Output.FileType)
            {
                case FileTypes.Xml:
                    return xmlExporter = new XmlExporter(request);
                case FileTypes.Csv:
                    return csvExporter = new TxtExporter(request);
                case FileTypes.Xlsx:
                    return xlsxExporter = new XlsxExporter(request, taskSheet);
                case FileTypes.Txt:
                    return txtExporter = new TxtExporter(request);
                case FileTypes.Dbf:
                    return dbfExporter = new DbfExporter(request);
                case FileTypes.Xls:
                    return xlsExporter = new XlsExporter(request);
                default: return null;
            }
        }
    }
}
