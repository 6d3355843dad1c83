/*
 * Joins the message of an exception with the messages of its inner exceptions, one per line.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Common.Extensions
{
    public static class ExceptionExtensions
    {
        public static string GetAllMessages(this Exception exception)
        {
            var messages = new List<string>();
            for (var current = exception; current != null; current = current.InnerException)
            {
                messages.Add(current.Message);
            }
            return string.Join(Environment.NewLine, messages);
        }
    }
}
