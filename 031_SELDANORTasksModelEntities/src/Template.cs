using System.Collections.Generic;

namespace SELDANOR.Tasks.Model.Entities
{
    public class Template
    {
        /// <summary>
        /// Content.
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// Footer.
        /// </summary>
        public string Footer { get; set; }

        /// <summary>
        /// Records.
        /// </summary>
        public List<string> Records { get; set; }
    }
}
