/*
 * Gives the application's name: the app domain's friendly name with ".vshost" and ".exe" removed,
 * e.g. "Tool.vshost.exe" becomes "Tool".
 */
namespace SELDANOR.Common
{
    using System;

    public class Application
    {
        public virtual string GetName()
        {
            return AppDomain.CurrentDomain.FriendlyName.Replace(".vshost", string.Empty).Replace(".exe", string.Empty);
        }
    }
}
