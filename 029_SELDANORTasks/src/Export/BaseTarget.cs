using System.Xml.Schema;
using System.Xml.Serialization;
using SELDANOR.CSharp.Attributes;

namespace SELDANOR.Tasks.Export
{
    /// <summary>
    /// Base target
    /// </summary>
    public class BaseTarget
    {
    }
}
