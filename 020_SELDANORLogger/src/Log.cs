/*
 * Wraps one log4net logger behind static methods, one family per level: Debug, Info, Warn and
 * Error. Each write checks the log4net level, lets the BeforeAdd hook drop the entry, writes to
 * log4net, calls AfterAdd and can echo the text to the console in a per-type color. The
 * *Serialized variants turn their arguments into JSON and then reuse the formatting overloads. A
 * second group manages log4net logical-thread-context properties, including one property holding
 * the Data dictionary serialized as JSON or XML, which the data methods republish after each
 * change. log4net is configured lazily on the first logger access unless Configure runs earlier.
 */
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Util;
using Newtonsoft.Json;
using SELDANOR.Common.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace SELDANOR.Logger
{
    public static class Log
    {
        /// <summary>
        /// Each read first runs Configure with no XML, unless Configure already ran, so log4net is
        /// set up from the application configuration before any logger is fetched; every call gets
        /// the same logger, named after the Log class itself.
        /// </summary>
        private static ILog logger
        {
            get
            {
                if (!isConfigured)
                {
                    Configure();
                }

                return LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            }
        }

        /// <summary>
        /// Set only by Configure; calling Configure with XML before the first log call keeps the
        /// lazy default configuration from running.
        /// </summary>
        private static bool isConfigured = false;

        /// <summary>
        /// Name of the context property that carries the serialized Data; while it is blank,
        /// SetDataProperty and UpdateDataProperty do nothing.
        /// </summary>
        private static String dataPropertyName = null;

        /// <summary>
        /// Runs after the level check and before anything is written; returning false drops the
        /// entry, so log4net, AfterAdd and the console all skip it.
        /// </summary>
        public static Func<LogItem, Boolean> BeforeAdd { get; set; }
        /// <summary>
        /// Runs after the log4net write and before the console echo, and receives a new LogItem
        /// built from the same text.
        /// </summary>
        public static Action<LogItem> AfterAdd { get; set; }
        /// <summary>
        /// Only controls the echo; the color from Colors is set whether or not this is on, and it
        /// is reset after each entry.
        /// </summary>
        public static Boolean OutputToConsole = false;
        /// <summary>
        /// Debug has no entry here, so Debug writes use the default console color.
        /// </summary>
        public static Dictionary<LogType, ConsoleColor> Colors = null;

        /// <summary>
        /// Also the lock object for its own updates; only changes made through SetDataProperty,
        /// RemoveDataProperty and ClearDataProperties republish the data property.
        /// </summary>
        public static Dictionary<String, String> Data { get; set; }

        /// <summary>
        /// Read by UpdateDataProperty on each republish, so a change takes effect at the next data
        /// update.
        /// </summary>
        private static SerializationTypes serializationType = SerializationTypes.Xml;

        public static SerializationTypes SerializationType
        {
            get { return serializationType; }
            set { serializationType = value; }
        }

        /// <summary>
        /// Root element name for Xml output; when blank, the data property name is used. Neither
        /// name is encoded, so the one used must be a valid XML name.
        /// </summary>
        public static String DataRootElementName { get; set; }
        
        static Log()
        {
            Colors = new Dictionary<LogType, ConsoleColor>();
            Colors.Add(LogType.Info, ConsoleColor.White);
            Colors.Add(LogType.Success, ConsoleColor.Green);
            Colors.Add(LogType.Warn, ConsoleColor.Yellow);
            Colors.Add(LogType.Error, ConsoleColor.Red);
        }
        
        /// <summary>
        /// A blank xml loads the log4net section from the application configuration file; otherwise
        /// the string is read as UTF-8 XML.
        /// </summary>
        public static void Configure(String xml = null)
        {
            if (xml.IsNullOrWhiteSpace())
            {
                XmlConfigurator.Configure();
            }
            else
            {
                using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(xml ?? String.Empty)))
                {
                    XmlConfigurator.Configure(ms);
                }
            }

            // log4net writes SystemInfo.NullText in place of null values; clearing it keeps that
            // placeholder out of the output when a context property such as the data property is
            // absent.
            SystemInfo.NullText = null;

            isConfigured = true;
        }

        public static Boolean IsInfoEnabled
        {
            get { return logger.IsInfoEnabled; }
        }

        public static Boolean IsDebugEnabled
        {
            get { return logger.IsDebugEnabled; }
        }

        public static Boolean IsErrorEnabled
        {
            get { return logger.IsErrorEnabled; }
        }

        public static Boolean IsFatalEnabled
        {
            get { return logger.IsFatalEnabled; }
        }

        public static Boolean IsWarnEnabled
        {
            get { return logger.IsWarnEnabled; }
        }

        /// <summary>
        /// Debug, Error, Info and Warn go to the formatting overloads. Every other type (None,
        /// Success, Custom, TITLE) is written at log4net Info level but keeps its own type for the
        /// hooks and the color, so a Success entry is logged as Info yet shown in green.
        /// </summary>
        public static void LogMessage(LogType type, String message, params Object[] args)
        {
            switch (type)
            {
                case LogType.Debug:
                    Debug(message, args);
                    break;
                case LogType.Error:
                    Error(message, args);
                    break;
                case LogType.Info:
                    Info(message, args);
                    break;
                case LogType.Warn:
                    Warn(message, args);
                    break;
                default:
                    if (IsInfoEnabled)
                    {
                        // FormatWith runs again for each use below, and BeforeAdd and AfterAdd
                        // each get a separate LogItem.
                        if (BeforeAdd != null && !BeforeAdd(new LogItem(message.FormatWith(args), type)))
                        {
                            break;
                        }

                        SetColor(type);
                        logger.Info(message.FormatWith(args));
                        if (AfterAdd != null)
                        {
                            AfterAdd(new LogItem(message.FormatWith(args), type));
                        }

                        if (OutputToConsole)
                        {
                            Console.WriteLine(message.FormatWith(args));
                        }

                        // The reset runs even without console output, because SetColor above has
                        // already changed the console color.
                        Console.ResetColor();
                    }
                    break;
            }
        }

        /// <summary>
        /// Every write method keeps this order: level check, BeforeAdd veto, color, log4net write,
        /// AfterAdd, optional console echo, color reset. This one echoes GetAllMessages, while
        /// Error(Exception) echoes only Message.
        /// </summary>
        public static void Debug(Exception ex)
        {
            if (!logger.IsDebugEnabled)
            {
                return;
            }

            if (BeforeAdd != null && !BeforeAdd(new LogItem(ex, LogType.Debug)))
            {
                return;
            }

            SetColor(LogType.Debug);
            logger.Debug(ex);
            if (AfterAdd != null)
            {
                AfterAdd(new LogItem(ex, LogType.Debug));
            }

            if (OutputToConsole)
            {
                Console.WriteLine(ex.GetAllMessages());
            }

            Console.ResetColor();
        }

        /// <summary>
        /// Chosen when only a message is passed; unlike the params overload it does not run
        /// FormatWith, so braces in the text stay literal.
        /// </summary>
        public static void Debug(String message)
        {
            if (!logger.IsDebugEnabled)
            {
                return;
            }

            if (BeforeAdd != null && !BeforeAdd(new LogItem(message, LogType.Debug)))
            {
                return;
            }

            SetColor(LogType.Debug);
            logger.Debug(message);
            if (AfterAdd != null)
            {
                AfterAdd(new LogItem(message, LogType.Debug));
            }

            if (OutputToConsole)
            {
                Console.WriteLine(message);
            }

            Console.ResetColor();
        }

        public static void Debug(String message, params Object[] args)
        {
            if (!logger.IsDebugEnabled)
            {
                return;
            }

            if (BeforeAdd != null && !BeforeAdd(new LogItem(message.FormatWith(args), LogType.Debug)))
            {
                return;
            }

            SetColor(LogType.Debug);
            logger.Debug(message.FormatWith(args));
            if (AfterAdd != null)
            {
                AfterAdd(new LogItem(message.FormatWith(args), LogType.Debug));
            }

            if (OutputToConsole)
            {
                Console.WriteLine(message.FormatWith(args));
            }

            Console.ResetColor();
        }

        /// <summary>
        /// Arguments are written as their JSON text.
        /// </summary>
        public static void DebugSerialized(String message, params Object[] args)
        {
            // The level check comes before SerializeArguments, so no JSON is built while Debug is
            // off.
            if (!logger.IsDebugEnabled)
            {
                return;
            }
            
            SetColor(LogType.Debug);
            // This call applies BeforeAdd, AfterAdd and the console write.
            Debug(message, SerializeArguments(args));

            Console.ResetColor();
        }

        /// <summary>
        /// The exception goes to log4net and to both hooks, while the console shows only the
        /// message.
        /// </summary>
        public static void Debug(String message, Exception ex)
        {
            if (!logger.IsDebugEnabled)
            {
                return;
            }

            if (BeforeAdd != null && !BeforeAdd(new LogItem(ex, message, LogType.Debug)))
            {
                return;
            }

            SetColor(LogType.Debug);
            logger.Debug(message, ex);
            if (AfterAdd != null)
            {
                AfterAdd(new LogItem(ex, message, LogType.Debug));
            }

            if (OutputToConsole)
            {
                Console.WriteLine(message);
            }

            Console.ResetColor();
        }

        /// <summary>
        /// The console echo shows only ex.Message, while log4net receives the whole exception
        /// object.
        /// </summary>
        public static void Error(Exception ex)
        {
            if (!logger.IsErrorEnabled)
            {
                return;
            }

            if (BeforeAdd != null && !BeforeAdd(new LogItem(ex, LogType.Error)))
            {
                return;
            }

            SetColor(LogType.Error);
            logger.Error(ex);
            if (AfterAdd != null)
            {
                AfterAdd(new LogItem(ex, LogType.Error));
            }

            if (OutputToConsole)
            {
                Console.WriteLine(ex.Message);
            }

            Console.ResetColor();
        }

        public static void Error(String message)
        {
            if (!logger.IsErrorEnabled)
            {
                return;
            }

            if (BeforeAdd != null && !BeforeAdd(new LogItem(message, LogType.Error)))
            {
                return;
            }

            SetColor(LogType.Error);
            logger.Error(message);
            if (AfterAdd != null)
            {
                AfterAdd(new LogItem(message, LogType.Error));
            }

            if (OutputToConsole)
            {
                Console.WriteLine(message);
            }

            Console.ResetColor();
        }

        public static void Error(String message, params Object[] args)
        {
            if (!logger.IsErrorEnabled)
            {
                return;
            }

            if (BeforeAdd != null && !BeforeAdd(new LogItem(message.FormatWith(args), LogType.Error)))
            {
                return;
            }

            SetColor(LogType.Error);
            logger.Error(message.FormatWith(args));
            if (AfterAdd != null)
            {
                AfterAdd(new LogItem(message.FormatWith(args), LogType.Error));
            }

            if (OutputToConsole)
            {
                Console.WriteLine(message.FormatWith(args));
            }

            Console.ResetColor();
        }

        /// <summary>
        /// Works like DebugSerialized at Error level: the returned array binds directly as the
        /// params array, so each JSON string fills one placeholder.
        /// </summary>
        public static void ErrorSerialized(String message, params Object[] args)
        {
            if (!logger.IsErrorEnabled)
            {
                return;
            }

            SetColor(LogType.Error);
            Error(message, SerializeArguments(args));

            Console.ResetColor();
        }

        /// <summary>
        /// ErrorProcessor sends exceptions that are not HandledException here, with their own
        /// message as the text.
        /// </summary>
        public static void Error(String message, Exception ex)
        {
            if (!logger.IsErrorEnabled)
            {
                return;
            }

            if (BeforeAdd != null && !BeforeAdd(new LogItem(ex, message, LogType.Error)))
            {
                return;
            }

            SetColor(LogType.Error);
            logger.Error(message, ex);
            if (AfterAdd != null)
            {
                AfterAdd(new LogItem(ex, message, LogType.Error));
            }

            if (OutputToConsole)
            {
                Console.WriteLine(message);
            }

            Console.ResetColor();
        }

        public static void Info(String message)
        {
            if (!logger.IsInfoEnabled)
            {
                return;
            }

            if (BeforeAdd != null && !BeforeAdd(new LogItem(message, LogType.Info)))
            {
                return;
            }

            SetColor(LogType.Info);
            logger.Info(message);
            if (AfterAdd != null)
            {
                AfterAdd(new LogItem(message, LogType.Info));
            }

            if (OutputToConsole)
            {
                Console.WriteLine(message);
            }

            Console.ResetColor();
        }

        public static void Info(String message, params Object[] args)
        {
            if (!logger.IsInfoEnabled)
            {
                return;
            }

            if (BeforeAdd != null && !BeforeAdd(new LogItem(message.FormatWith(args), LogType.Info)))
            {
                return;
            }

            SetColor(LogType.Info);
            logger.Info(message.FormatWith(args));
            if (AfterAdd != null)
            {
                AfterAdd(new LogItem(message.FormatWith(args), LogType.Info));
            }

            if (OutputToConsole)
            {
                Console.WriteLine(message.FormatWith(args));
            }

            Console.ResetColor();
        }

        /// <summary>
        /// Same shape as ErrorSerialized, at Info level.
        /// </summary>
        public static void InfoSerialized(String message, params Object[] args)
        {
            if (!logger.IsInfoEnabled)
            {
                return;
            }

            SetColor(LogType.Info);
            Info(message, SerializeArguments(args));

            Console.ResetColor();
        }
        
        public static void Warn(String message)
        {
            if (!logger.IsWarnEnabled)
            {
                return;
            }

            if (BeforeAdd != null && !BeforeAdd(new LogItem(message, LogType.Warn)))
            {
                return;
            }

            SetColor(LogType.Warn);
            logger.Warn(message);
            if (AfterAdd != null)
            {
                AfterAdd(new LogItem(message, LogType.Warn));
            }

            if (OutputToConsole)
            {
                Console.WriteLine(message);
            }

            Console.ResetColor();
        }

        public static void Warn(String message, Exception ex)
        {
            if (!logger.IsWarnEnabled)
            {
                return;
            }

            if (BeforeAdd != null && !BeforeAdd(new LogItem(ex, message, LogType.Warn)))
            {
                return;
            }

            SetColor(LogType.Warn);
            logger.Warn(message, ex);
            if (AfterAdd != null)
            {
                AfterAdd(new LogItem(ex, message, LogType.Warn));
            }

            if (OutputToConsole)
            {
                Console.WriteLine(message);
            }

            Console.ResetColor();
        }

        public static void Warn(String message, params Object[] args)
        {
            if (!logger.IsWarnEnabled)
            {
                return;
            }

            if (BeforeAdd != null && !BeforeAdd(new LogItem(message.FormatWith(args), LogType.Warn)))
            {
                return;
            }

            SetColor(LogType.Warn);
            logger.Warn(message.FormatWith(args));
            if (AfterAdd != null)
            {
                AfterAdd(new LogItem(message.FormatWith(args), LogType.Warn));
            }

            if (OutputToConsole)
            {
                Console.WriteLine(message.FormatWith(args));
            }

            Console.ResetColor();
        }

        /// <summary>
        /// Warn counterpart of ErrorSerialized.
        /// </summary>
        public static void WarnSerialized(String message, params Object[] args)
        {
            if (!logger.IsWarnEnabled)
            {
                return;
            }

            SetColor(LogType.Warn);
            Warn(message, SerializeArguments(args));

            Console.ResetColor();
        }

        /// <summary>
        /// Only appenders derived from BufferingAppenderSkeleton hold events back; flushing forces
        /// their pending events out. This path does not read the logger property, so it never
        /// triggers configuration.
        /// </summary>
        public static void FlushBuffers()
        {
            foreach (var appender in LogManager.GetRepository().GetAppenders())
            {
                BufferingAppenderSkeleton buffered = appender as BufferingAppenderSkeleton;

                if (buffered != null)
                {
                    buffered.Flush();
                }
            }
        }

        /// <summary>
        /// Properties live in log4net's LogicalThreadContext, so they follow the current logical
        /// call flow and layouts can read them by name.
        /// </summary>
        public static void SetProperty(String name, Object value)
        {
            if (name.IsNullOrWhiteSpace())
            {
                return;
            }
            // A null value removes the property instead of storing it, so clearing a value and
            // removing it behave the same.
            if (value == null)
            {
                RemoveProperty(name);
                return;
            }

            LogicalThreadContext.Properties[name] = value ?? DBNull.Value;
        }

        public static void RemoveProperty(String name)
        {
            if (name.IsNullOrWhiteSpace())
            {
                return;
            }

            LogicalThreadContext.Properties.Remove(name);
        }

        /// <summary>
        /// Publishes any Data already collected under the new name right away.
        /// </summary>
        public static void InitializeDataProperty(String name)
        {
            dataPropertyName = name;
            UpdateDataProperty();
        }

        /// <summary>
        /// Nothing is stored until InitializeDataProperty has set a name. A blank value removes an
        /// existing key and is ignored for a new one; for example, SetDataProperty("user", "a")
        /// adds user=a, and a later SetDataProperty("user", " ") removes it.
        /// </summary>
        public static void SetDataProperty(String name, String value)
        {
            if (dataPropertyName.IsNullOrWhiteSpace() || name.IsNullOrWhiteSpace())
            {
                return;
            }

            // Created even when the value turns out blank; an empty Data then makes
            // UpdateDataProperty remove the data property.
            if (Data == null)
            {
                Data = new Dictionary<String, String>();
            }

            // Shares its lock with UpdateDataProperty, so no caller changes the dictionary while
            // it is being serialized.
            lock (Data)
            {
                if (Data.ContainsKey(name))
                {
                    if (value.IsNullOrWhiteSpace())
                    {
                        Data.Remove(name);
                    }
                    else
                    {
                        Data[name] = value;
                    }
                }
                else if (!value.IsNullOrWhiteSpace())
                {
                    Data.Add(name, value);
                }
            }

            UpdateDataProperty();
        }

        public static void RemoveDataProperty(String name)
        {
            // A null value takes the removal path of SetDataProperty, which already republishes;
            // the second update gives the same result.
            SetDataProperty(name, null);
            UpdateDataProperty();
        }

        /// <summary>
        /// With Data null, UpdateDataProperty returns early, so the context property is removed
        /// explicitly here. The next SetDataProperty starts a new dictionary.
        /// </summary>
        public static void ClearDataProperties()
        {
            Data = null;
            RemoveProperty(dataPropertyName);
            UpdateDataProperty();
        }

        /// <summary>
        /// Clears every context property, the data property included, but keeps Data, so the next
        /// data change publishes it again.
        /// </summary>
        public static void ClearProperties()
        {
            LogicalThreadContext.Properties.Clear();
        }
        
        /// <summary>
        /// Builds a format string with two placeholders per declared parameter, name then value.
        /// For Save(id, name) called with values (5), the text is "Save called with parameters:
        /// {0}={1} {2}={3} " with arguments id, 5, name and null: a missing value stays null and
        /// extra values are ignored.
        /// </summary>
        public static void LogMethodEntry(MethodBase method, params Object[] values)
        {
            if (!IsDebugEnabled)
            {
                return;
            }

            // A failure while building or writing the entry is logged at Error level instead of
            // reaching the traced method.
            try
            {
                StringBuilder message = new StringBuilder();
                message.Append(method.Name + " called with parameters: ");
                var parameters = method.GetParameters();
                Object[] paramValues = new Object[2 * parameters.Length];
                for (Int32 i = 0, j = 0; i < parameters.Length; ++i)
                {
                    message.Append("{" + j + "}={" + (j + 1) + "} ");
                    paramValues[j] = parameters[i].Name;
                    if (i < values.Length)
                    {
                        paramValues[j + 1] = values[i];
                    }

                    j += 2;
                }

                // paramValues binds as the params array itself, so {0} maps to the first parameter
                // name.
                Debug(message.ToString(), paramValues);
            }
            catch (Exception e)
            {
                Error(e);
            }
        }

        /// <summary>
        /// A null result is written as "no result", anything else as its JSON text.
        /// </summary>
        public static void LogMethodExit(MethodBase method, Object result = null)
        {
            if (!IsDebugEnabled)
            {
                return;
            }

            try
            {
                StringBuilder message = new StringBuilder();
                message.Append(method.Name + " exited with result: ");
                message.Append(result == null ? "no result" : JsonConvert.SerializeObject(result));
                // The one-argument Debug overload skips FormatWith, so the braces in the JSON are
                // not read as placeholders.
                Debug(message.ToString());
            }
            catch (Exception e)
            {
                Error(e);
            }
        }

        /// <summary>
        /// Rebuilds the data property from Data, and leaves the property untouched while no name is
        /// set or Data is null.
        /// </summary>
        private static void UpdateDataProperty()
        {
            if (dataPropertyName.IsNullOrWhiteSpace() || Data == null)
            {
                return;
            }

            String serializedData = null;

            lock (Data)
            {
                // An empty Data leaves serializedData null, which SetProperty turns into removal
                // of the property.
                if (Data.Any())
                {
                    switch (serializationType)
                    {
                        // Json gives a single object, such as {"user":"a"}.
                        case SerializationTypes.Json:
                            {
                                serializedData = JsonConvert.SerializeObject(Data);
                            }
                            break;
                        // Xml gives a root element with one child per key: name ctx and user=a
                        // yield a ctx element containing a user element with text a.
                        // XElement.ToString indents, so the text spans several lines.
                        case SerializationTypes.Xml:
                            {
                                // Keys that are no valid XML names are encoded (a space becomes _x0020_).
                                serializedData = new XElement(DataRootElementName.IsNullOrWhiteSpace() ? dataPropertyName : DataRootElementName,
                                    Data.Select(x => new XElement(System.Xml.XmlConvert.EncodeLocalName(x.Key), x.Value))).ToString();
                            }
                            break;
                    }

                    // A blank result becomes null, so the property is removed rather than set to
                    // blank text.
                    if (serializedData.IsNullOrWhiteSpace())
                    {
                        serializedData = null;
                    }
                }
            }

            // Runs outside the lock; a null value removes the property.
            SetProperty(dataPropertyName, serializedData);
        }

        /// <summary>
        /// A null array is returned unchanged.
        /// </summary>
        private static Object[] SerializeArguments(Object[] args)
        {
            if (args == null)
            {
                return args;
            }

            // A copy is serialized, so the caller's array stays as it was.
            args = (Object[])args.Clone();
            Int32 count = args.Count();
            for (Int32 i = 0; i < count; i++)
            {
                // A null element becomes an empty string rather than the JSON text null; for
                // example, 5 becomes 5, the string a becomes "a" with its JSON quotes, and null
                // becomes empty.
                args[i] = args[i] == null ? String.Empty : JsonConvert.SerializeObject(args[i]);
            }

            return args;
        }

        /// <summary>
        /// Types without an entry, such as Debug, None, Custom and TITLE, and a null Colors all
        /// fall back to the default console color.
        /// </summary>
        private static void SetColor(LogType type)
        {
            if (Colors != null && Colors.ContainsKey(type))
            {
                Console.ForegroundColor = Colors[type];
            }
            else
            {
                Console.ResetColor();
            }
        }
    }
}
