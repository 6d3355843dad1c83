using System;

namespace SELDANOR.CSharp.Attributes
{
    /// <summary>
    /// Class ContainerPropertyAttribute.
    /// Should be used on custom configuration properties that can
    /// be synchronized. 
    /// </summary>
    /// <seealso cref="System.Attribute" />
    public class ContainerPropertyAttribute : Attribute
    {

        /// <summary>
        /// Gets or sets a value indicating whether the field is mandatory
        /// </summary>
        /// <value><c>true</c> if required; otherwise, <c>false</c>.</value>
        public bool IsRequired { get; set; }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        /// <value>The display name.</value>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the resource type that can be used to select a display name from a resource file (e.g. for multi language support)
        /// </summary>
        /// <value>The resource type.</value>
        public Type ResourceType { get; set; }

        /// <summary>
        /// Gets or sets the description of this configuration field.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the type of the editor.
        /// </summary>
        /// <value>The type of the editor.</value>
        public EditorTypes EditorType { get; set; }

        /// <summary>
        /// Gets or sets the allowed values.
        /// </summary>
        /// <value>The allowed values.</value>
        public string AllowedValues { get; set; }

        /// <summary>
        /// Gets or sets the default value.
        /// </summary>
        /// <value>The default value.</value>
        public string DefaultValue { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is collapsed.
        /// </summary>
        /// <value><c>true</c> if this instance is collapsed; otherwise, <c>false</c>.</value>
        public bool IsCollapsed { get; set; }

        /// <summary>
        /// Gets or sets the example data.
        /// </summary>
        /// <value>The example data.</value>
        public string ExampleData { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has XML schema definition.
        /// </summary>
        /// <value><value>true</value> if this instance has XML schema definition; otherwise, <value>false</value>.</value>
        public bool HasXMLSchemaDefinition { get; set; }

        /// <summary>
        /// Gets or sets the name of the XML root node.
        /// </summary>
        /// <value>The name of the XML root node.</value>
        public string XMLRootName { get; set; }

        /// <summary>
        /// Gets or sets the name of the XML node.
        /// </summary>
        /// <value>The name of the XML node.</value>
        public string XMLNodeName { get; set; }

        /// <summary>
        /// Gets or sets the XML node selected properties.
        /// </summary>
        /// <value>The XML node properties.</value>
        public string XMLNodeProperties { get; set; }

        /// <summary>
        /// Gets or sets the XML node mandatory fields.
        /// </summary>
        /// <value>The XML node mandatory fields.</value>
        public string XMLNodeMandatoryFields { get; set; }

        /// <summary>
        /// Gets or sets the XML node default values.
        /// </summary>
        /// <value>The XML node default values.</value>
        public string XMLNodeDefaultValues { get; set; }

    }
}
