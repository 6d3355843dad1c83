/*
 * Checks an email address against a comma- or semicolon-separated whitelist. Entries match
 * case-insensitively as a full address, or as "@host" for a whole domain. An empty whitelist
 * allows every address.
 */
namespace SELDANOR.Common
{
    using System;
    using System.Net.Mail;

    public static class EmailHelper
    {
        public static bool ValidateEmailAddressAgainstWhitelist(MailAddress mailAddress, string whitelist)
        {
            if (mailAddress == null)
            {
                throw new ArgumentNullException("mailAddress");
            }
            if (string.IsNullOrEmpty(whitelist))
            {
                return true;
            }
            string str = string.Concat(new object[] { "@", mailAddress.Host });
            string[] strArray = whitelist.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < strArray.Length; i++)
            {
                if (string.Equals(strArray[i], mailAddress.Address, StringComparison.CurrentCultureIgnoreCase) || string.Equals(strArray[i], str, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
