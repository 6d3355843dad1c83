/*
 * An error the program expects and reports to the user (or a caller over WCF/JSON) instead of a
 * crash. Message may be a format string with arguments; Code carries a number callers compare
 * (e.g. licensing 123/124/125) and travels with the exception when it is serialized.
 */
using System;
using System.Runtime.Serialization;

namespace SELDANOR.Common
{
    [Serializable]
    public class HandledException : Exception
    {
        public HandledException()
        {
        }

        public HandledException(string message)
            : base(message)
        {
        }

        public HandledException(string message, int code)
            : base(message)
        {
            Code = code;
        }

        public HandledException(string format, params object[] args)
            : base(Format(format, args))
        {
        }

        protected HandledException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Code = info.GetInt32("Code");
        }

        public int Code { get; set; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Code", Code);
        }

        private static string Format(string format, object[] args)
        {
            if (format == null || args == null || args.Length == 0)
            {
                return format;
            }
            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                // A message that is not a format string (e.g. holds "{") is kept as it is.
                return format;
            }
        }
    }
}
