/*
 * Holds the database call used for provisioning; its SubClass attribute sets Whitelist to None for
 * that nested call.
 */
using SELDANOR.CSharp.Attributes;
using System.ComponentModel;

namespace SELDANOR.Tasks.Entities
{
    public class Provisioning
    {
        [ContainerProperty(DisplayName = "DatabaseCall", ResourceType = typeof(Resources.Resources))]
        [SubClass(Whitelist = "None")]
        public SELDANOR.Tasks.Calls.DatabaseCall DatabaseCall { get; set; }
    }
}
