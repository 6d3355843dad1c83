/*
 * Exposes the application domain's base directory through a static property whose setter does
 * nothing.
 */
using System;

namespace SELDANOR.Tasks
{
    public class AssemblyHelpers
    {
        public static String AssemblyDirectory
        {
            get
            {
                return AppDomain.CurrentDomain.BaseDirectory;
            }
            private set
            {
            }
        }
    }
}
