using System;

namespace SELDANOR.CSharp.Attributes
{
    /// <summary>
    /// Class OperationInfoAttribute.
    /// Should be used on class methods. Used when we want to provide
    /// display name for some property etc. 
    /// </summary>
    /// <seealso cref="System.Attribute" />
    public class OperationInfoAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        /// <value>The display name.</value>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is shown.
        /// </summary>
        /// <value><c>true</c> if is shown; otherwise, <c>false</c>.</value>
        public bool IsShown { get; set; }
    }
}
