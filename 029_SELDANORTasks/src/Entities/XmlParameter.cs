/*
 * Holds XML content with an optional alias. Errors starts as null, because the constructor sets
 * only Content and Alias.
 */
using System.Collections.Generic;

namespace SELDANOR.Tasks.Entities
{
    public class XmlParameter
    {
        public XmlParameter(string content, string alias = null)
        {
            Content = content;
            Alias = alias;
        }

        public string Alias { get; set; }
        public string Content { get; set; }
        public List<string> Errors { get; set; }
    }
}
