/*
 * Widget kinds numbered from 1, so an unset value is 0, which matches no member.
 */
namespace SELDANOR.Platform.Entities.Widgets
{
    public enum WidgetTypes
    {
        ServerMetrics = 1,
        ApplicationSessions = 2,
        NumberOfApplicationErrors = 3,
        SessionStateService = 4
    }
}
