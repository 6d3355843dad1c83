namespace SELDANOR.Tasks.Smtp
{
    /// <summary>
    /// Where copies of an email go: no copy, CC or BCC.
    /// </summary>
    public enum CcTypes
    {
        NONE,
        CC,
        BCC
    }

    /// <summary>
    /// SMTP settings of an Email operation (the designer's view of SELDANOR.Mailer.SmtpConfiguration).
    /// </summary>
    public class SmtpConfigurationAttrs : SELDANOR.Mailer.SmtpConfiguration
    {
    }
}
