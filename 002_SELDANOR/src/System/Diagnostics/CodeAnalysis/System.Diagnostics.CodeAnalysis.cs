/*
 * Declares the nullable-analysis attributes in the System.Diagnostics.CodeAnalysis namespace, so
 * annotated code builds on .NET Framework 4.7.2, which does not ship them. The C# compiler
 * recognizes these attributes by full name, not by assembly. They are internal, so they stay
 * private to this assembly and do not clash with other copies. They only carry the constructor
 * argument as a read-only property and add no runtime behavior.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>Specifies that an output is not <see langword="null"/> even if the corresponding type allows it.
    ///  Specifies that an input argument was not <see langword="null"/> when the call returns.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.ReturnValue, AllowMultiple = true)]
    internal sealed class NotNullAttribute : Attribute
    {
        /// <summary>Initializes the attribute.</summary>
        public NotNullAttribute() { }
    }

    /// <summary>Specifies that when a method returns <see cref="ReturnValue"/>, the parameter will not be <see langword="null"/> even if the corresponding type allows it.</summary>
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false)]
    internal sealed class NotNullWhenAttribute : Attribute
    {
        /// <summary>Initializes the attribute with the specified return value condition.</summary>
        public NotNullWhenAttribute(bool returnValue)
        {
            // The value stored here is the return value, true or false, after which the parameter
            // is treated as not null.
            ReturnValue = returnValue;
        }

        /// <summary>Gets the return value condition.</summary>
        public bool ReturnValue { get; }
    }


    /// <summary>Specifies that an output may be <see langword="null"/> even if the corresponding type disallows it.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.ReturnValue, Inherited = false)]
    internal sealed class MaybeNullAttribute : Attribute
    {
        /// <summary>Initializes the attribute.</summary>
        public MaybeNullAttribute() { }
    }

    /// <summary>Specifies that null is allowed as an input even if the corresponding type disallows it.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, Inherited = false)]
    internal sealed class AllowNullAttribute : Attribute
    {
        /// <summary>Initializes the attribute.</summary>
        public AllowNullAttribute() { }
    }

    /// <summary>Specifies that the attributed method is a method that will not return if the associated <see cref="ParameterValue"/> is passed.</summary>
    [AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
    internal class DoesNotReturnIfAttribute : Attribute
    {
        /// <summary>
        /// Flow analysis treats a call as not returning when the argument for the marked parameter
        /// equals parameterValue. For example, with true, a call passing true is treated as ending
        /// there.
        /// </summary>
        public DoesNotReturnIfAttribute(bool parameterValue)
        {
            // This is the only state the attribute has.
            ParameterValue = parameterValue;
        }

        /// <summary>Gets the condition parameter value.</summary>
        public bool ParameterValue { get; }
    }
}
