// Stand-in for the maker's logging library (namespace Logger): ExceptionLogger writes through log4net, the
// real package. When the application has not configured log4net, the first ExceptionLogger configures it
// once with a file appender writing to Logs/NSFReader.log under AppDomain.CurrentDomain.BaseDirectory.
// Each line carries the logger's name and, where the caller gives them, the class and method names.
using System;
using System.IO;
using System.Reflection;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using log4net.Repository;

namespace Logger
{
    public class ExceptionLogger
    {
        private static readonly object s_objConfigLock = new object();
        private readonly ILog m_objLog;

        public ExceptionLogger(string p_strName)
        {
            ConfigureOnce();
            m_objLog = LogManager.GetLogger(Assembly.GetExecutingAssembly(),
                string.IsNullOrEmpty(p_strName) ? "ExceptionLogger" : p_strName);
        }

        public void LogError(string p_strClassName, string p_strMethodName, string p_strMessage)
        {
            m_objLog.Error(Line(p_strClassName, p_strMethodName, p_strMessage));
        }

        public void LogError(string p_strClassName, string p_strMethodName, Exception p_objException)
        {
            m_objLog.Error(Line(p_strClassName, p_strMethodName, p_objException == null ? null : p_objException.Message),
                p_objException);
        }

        public void LogError(string p_strClassName, string p_strMethodName, string p_strMessage, Exception p_objException)
        {
            m_objLog.Error(Line(p_strClassName, p_strMethodName, p_strMessage), p_objException);
        }

        public void LogDebug(string p_strMessage)
        {
            m_objLog.Debug(p_strMessage);
        }

        public void LogInformation(string p_strMessage)
        {
            m_objLog.Info(p_strMessage);
        }

        private static string Line(string p_strClassName, string p_strMethodName, string p_strMessage)
        {
            return string.Format("[{0}] [{1}] {2}", (p_strClassName ?? string.Empty).Trim(' ', '-', '>'),
                (p_strMethodName ?? string.Empty).Trim(' ', ':'), p_strMessage);
        }

        private static void ConfigureOnce()
        {
            lock (s_objConfigLock)
            {
                ILoggerRepository objRepository = LogManager.GetRepository(Assembly.GetExecutingAssembly());
                if (objRepository.Configured)
                    return;

                PatternLayout objLayout = new PatternLayout("%date [%thread] %-5level %logger - %message%newline%exception");
                objLayout.ActivateOptions();
                FileAppender objAppender = new FileAppender
                {
                    File = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs", "NSFReader.log"),
                    AppendToFile = true,
                    Layout = objLayout,
                };
                objAppender.ActivateOptions();
                BasicConfigurator.Configure(objRepository, objAppender);
            }
        }
    }
}
