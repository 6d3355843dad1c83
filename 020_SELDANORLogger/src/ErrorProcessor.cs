/*
 * Routes exceptions to the static Log: a HandledException is written at Debug level, any other
 * exception at Error level with its own message. The generic overloads log the same way, then
 * return a Response<T> holding a new HandledException built from the message and GetAllMessages,
 * copying Code only from a HandledException input.
 */
using System;
using SELDANOR.Common;
using SELDANOR.Common.Extensions;

namespace SELDANOR.Logger
{
    public class ErrorProcessor
    {
        public virtual void ProcessError(Exception ex)
        {
            if (ex == null)
            {
                return;
            }

            // Checked at run time, because an argument typed as Exception always selects this
            // overload.
            if (ex as HandledException != null)
            {
                ProcessError(ex as HandledException);
                return;
            }

            Log.Error(ex.Message, ex);
        }

        public virtual void ProcessError(HandledException ex)
        {
            if (ex == null)
            {
                return;
            }

            Log.Debug(ex.Message, ex);
        }

        public virtual Response<T> ProcessError<T>(Exception ex)
        {
            if (ex != null && ex as HandledException != null)
            {
                return ProcessError<T>(ex as HandledException);
            }

            ProcessError(ex);
            return new Response<T>(new HandledException(ex.Message, ex.GetAllMessages()));
        }

        public virtual Response<T> ProcessError<T>(HandledException ex)
        {
            ProcessError(ex);
            return new Response<T>(new HandledException(ex.Message, ex.GetAllMessages()) { Code = ex.Code });
        }
    }
}
