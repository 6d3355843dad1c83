/*
 * Describes an operation, by name, that can act as an email source, with two flags:
 * IsDestinationSource and IsEmailToSource. The ContainerProperty attributes give resource keys for
 * the display names and descriptions. The three constructors set nothing, only the operation name,
 * or all three values, so a flag that is not passed stays false.
 */
using SELDANOR.CSharp.Attributes;
using SELDANOR.Tasks.Resources;

namespace SELDANOR.Tasks.Entities
{
    [ContainerProperty(DisplayName = "Source", ResourceType = typeof(Resources.Resources))]
    public class EmailSource
    {
        [ContainerProperty(DisplayName = "OperationName", ResourceType = typeof(Resources.Resources))]
        public string OperationName { get; set; }

        [ContainerProperty(DisplayName = "IsDestinationSource", Description = "IsDestinationSource_desc", ResourceType = typeof(Resources.Resources))]
        public bool IsDestinationSource { get; set; }

        [ContainerProperty(DisplayName = "IsEmailToSource", Description = "IsEmailToSource_desc", ResourceType = typeof(Resources.Resources))]
        public bool IsEmailToSource { get; set; }

        public EmailSource()
        {
        }

        public EmailSource(string operationName)
        {
            OperationName = operationName;
        }

        public EmailSource(string operationName, bool isDestinationSource, bool isEmailToSource)
        {
            OperationName = operationName;
            IsDestinationSource = isDestinationSource;
            IsEmailToSource = isEmailToSource;
        }
    }
}
