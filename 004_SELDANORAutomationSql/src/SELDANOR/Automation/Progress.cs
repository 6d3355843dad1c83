/*
 * Carries one progress message text to callbacks; the parameterless constructor leaves Message
 * null until it is set.
 */
using System;
using System.Data.SqlClient;
using System.IO.Compression;

namespace SELDANOR.Automation
{
    public class Progress
    {
        public string Message { get; set; }
        public Progress()
        {

        }

        public Progress(string message)
        {
            this.Message = message;
        }
    }
}
