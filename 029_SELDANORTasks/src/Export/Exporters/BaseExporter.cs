/*
 * Base for exporters that take stored procedure results row by row through ReadRow and an XML
 * template through ReadTemplate, both supplied by subclasses. It keeps the request and an optional
 * sheet, adds up a row progress percentage and raises it to MessagePercentage subscribers. Dispose
 * calls the virtual Clear, so subclasses release their own resources there.
 */
using SELDANOR.Tasks.ViewClasses;
using System;
using System.Data.SqlClient;
using System.Xml;
using System.Xml.Serialization;

namespace SELDANOR.Tasks.Export.Exporters
{
    public abstract class BaseExporter : IDisposable
    {
        public ExportStoredProcedureResultsRequest Request { get; private set; }
        public TaskSheet TaskSheet { get; set; }

        /// <summary>
        /// Running progress in percent, increased by GetRowPercentage.
        /// </summary>
        internal float rowPercentage = 0;

        public BaseExporter(ExportStoredProcedureResultsRequest request, TaskSheet taskSheet = null)
        {
            Request = request;
            TaskSheet = taskSheet;
        }

        /// <summary>
        /// Adds 100/rowsNo to the running percentage, so with rowsNo 4 successive calls give 25,
        /// 50, 75 and 100. A rowsNo of 0 gives float infinity rather than throwing.
        /// </summary>
        internal void GetRowPercentage(int rowsNo)
        {
            float percentage = 100F / rowsNo;
            if (rowPercentage == 0)
            {
                rowPercentage = percentage;
            }
            else
            {
                rowPercentage = rowPercentage + percentage;
            }
        }

        public abstract void ReadRow(SqlDataReader reader, PaginatedViewResultModel paginatedViewResultModel = null);

        /// <summary>
        /// Subclasses override Clear, not Dispose, to release what they hold.
        /// </summary>
        public void Dispose()
        {
            Clear();
        }
        public virtual void Clear()
        {

        }

        public event MessageHandler MessagePercentage;

        public delegate void MessageHandler(object source, Messager.Message e);

        public abstract void ReadTemplate(XmlDocument template);

        /// <summary>
        /// With no subscribers nothing is raised; the message carries only the percentage.
        /// </summary>
        internal void SendPercentage(float percentage)
        {
            if (MessagePercentage != null)
            {
                MessagePercentage(this, new Messager.Message { Percentage = percentage });
            }
        }
        /// <summary>
        /// Has the MessageHandler signature, so it can be subscribed to another exporter's event
        /// and re-raise that percentage from this instance.
        /// </summary>
        void CallSendPercentageFromAnotherHandler(object source, Messager.Message message)
        {
            SendPercentage(message.Percentage);
        }
        /// <summary>
        /// Only XmlException is turned into false; any other exception from LoadXml propagates to
        /// the caller.
        /// </summary>
        protected bool VerifyIfAStringIsXML(string xmlString)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xmlString);

                return true;
            }
            catch (XmlException)
            {
                return false;
            }
        }
    }
}
