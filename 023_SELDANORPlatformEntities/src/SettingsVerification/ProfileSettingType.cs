/*
 * Kinds of profile setting to verify; HttpCall, SqlStatement and NumericVlaue are extra names for
 * the values 2, 3 and 6.
 */
namespace SELDANOR.Platform.Entities.SettingsVerification
{
    public enum ProfileSettingType
    {
        Constant = 0,
        Path = 1,
        Http = 2,
        Sql = 3,
        WindowsService = 4,
        SMTP = 5,
        Numeric = 6,
        ManualConfig = 7,
        Netwrok = 8,
        HttpCall = Http,
        SqlStatement = Sql,
        NumericVlaue = Numeric
    }
}
