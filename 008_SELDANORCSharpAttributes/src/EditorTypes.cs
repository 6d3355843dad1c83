namespace SELDANOR.CSharp.Attributes
{
    /// <summary>
    /// Enum EditorTypes. Informs about editor type.
    /// </summary>
    public enum EditorTypes
    {
        /// <summary>
        /// The none
        /// </summary>
        None,
        /// <summary>
        /// The text
        /// </summary>
        Text,
        /// <summary>
        /// The text area
        /// </summary>
        TextArea,
        /// <summary>
        /// The password type
        /// </summary>
        Password,
        /// <summary>
        /// XML text (e.g. a query or a columns configuration)
        /// </summary>
        Xml,
        /// <summary>
        /// A code editor for templates and expressions
        /// </summary>
        CodeEditor,
        /// <summary>
        /// An XML editor
        /// </summary>
        XmlEditor
    }
}
