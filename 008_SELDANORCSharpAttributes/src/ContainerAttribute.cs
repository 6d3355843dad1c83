using System;

namespace SELDANOR.CSharp.Attributes
{
    /// <summary>
    /// Class ContainerAttribute.
    /// Should be used on custom configuration class. Can be used for 
    /// forcing properties synchronization. 
    /// </summary>
    /// <seealso cref="System.Attribute" />
    public class ContainerAttribute : Attribute
    {
    }
}
