/*
 * Declares two Newtonsoft.Json attribute types in the library's own namespace. JsonArrayAttribute
 * marks a class or interface to be handled as a JSON array and carries an AllowNullItems flag.
 * JsonConstructorAttribute marks the constructor to use during deserialization.
 */
using System;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Utilities;

#nullable enable
namespace Newtonsoft.Json
{
    /// <summary>
    /// It applies only to classes and interfaces, once per type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = false)]
    public sealed class JsonArrayAttribute : JsonContainerAttribute
    {
        /// <summary>
        /// Backing field for AllowNullItems. It stays false unless the bool constructor or the
        /// setter changes it.
        /// </summary>
        private bool _allowNullItems;

        /// <summary>
        /// Gets or sets a value indicating whether null items are allowed in the JSON array.
        /// </summary>
        /// <value><c>true</c> if null items are allowed in the JSON array; otherwise, <c>false</c>.</value>
        public bool AllowNullItems
        {
            get { return _allowNullItems; }
            set { _allowNullItems = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="JsonArrayAttribute"/> class.
        /// </summary>
        public JsonArrayAttribute()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="JsonArrayAttribute"/> class with a flag indicating whether null items are allowed in the JSON array.
        /// </summary>
        /// <param name="allowNullItems">Whether null items are allowed in the JSON array.</param>
        public JsonArrayAttribute(bool allowNullItems)
        {
            // The string-id constructor passes the id to the base class and leaves this flag
            // false.
            _allowNullItems = allowNullItems;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="JsonArrayAttribute"/> class with the specified container Id.
        /// </summary>
        /// <param name="id">The container Id.</param>
        public JsonArrayAttribute(string id)
            : base(id)
        {
        }
    }

    /// <summary>
    /// It takes no arguments and can mark at most one place per constructor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor, AllowMultiple = false)]
    public sealed class JsonConstructorAttribute : Attribute
    {
    }
}
