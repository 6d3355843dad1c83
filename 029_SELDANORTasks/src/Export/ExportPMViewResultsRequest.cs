using Newtonsoft.Json;
using SELDANOR.CSharp.Attributes;
using SELDANOR.Tasks.Calls;
using System.Net.Http;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace SELDANOR.Tasks.Export
{
    /// <summary>
    /// Represents the object which contains the request to generate PM views result files
    /// </summary>
    public class ExportPMViewResultsRequest
    {
        public PmAPICall PmAPICall { get; set; }
    }
}
