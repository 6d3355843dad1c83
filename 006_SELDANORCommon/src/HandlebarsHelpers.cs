/*
 * Registers the suite's Handlebars helpers once per process (Task.Run calls RegisterAll before
 * every run). No template kept in the repository calls a helper, so only two general ones are
 * given: {{formatDate value "yyyy-MM-dd"}} and the block {{#ifEquals a b}}...{{else}}...{{/ifEquals}}.
 */
using System;
using HandlebarsDotNet;

namespace SELDANOR.Common
{
    public static class HandlebarsHelpers
    {
        private static readonly object sync = new object();
        private static bool registered;

        public static void RegisterAll()
        {
            lock (sync)
            {
                if (registered)
                {
                    return;
                }

                Handlebars.RegisterHelper("formatDate", (writer, context, arguments) =>
                {
                    if (arguments.Length > 0 && arguments[0] is DateTime date)
                    {
                        writer.WriteSafeString(date.ToString(arguments.Length > 1 ? arguments[1]?.ToString() : "yyyy-MM-dd HH:mm:ss"));
                    }
                    else if (arguments.Length > 0)
                    {
                        writer.Write(arguments[0]);
                    }
                });

                Handlebars.RegisterHelper("ifEquals", (writer, options, context, arguments) =>
                {
                    if (arguments.Length > 1 && string.Equals(arguments[0]?.ToString(), arguments[1]?.ToString()))
                    {
                        options.Template(writer, context);
                    }
                    else
                    {
                        options.Inverse(writer, context);
                    }
                });

                registered = true;
            }
        }
    }
}
