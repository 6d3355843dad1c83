using System;

namespace SELDANOR.CSharp.Attributes
{
    /// <summary>
    /// Class SubClassAttribute.
    /// Should be used on custom configuration class. If set on
    /// class successors will be shown as extended total container.
    /// </summary>
    /// <seealso cref="System.Attribute" />
    public class SubClassAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the whitelist.
        /// </summary>
        /// <value>The whitelist.</value>
        public string Whitelist { get; set; }
    }
}
