// Small working replacement for the maker's CodeWriter.Logging library, written from its callers
// here: debug lines go to standard error behind the logger's name.
namespace CodeWriter.Logging
{
    using System;

    public interface ILog
    {
        bool isDebugEnabled { get; }
        void Debug(string message);
        void DebugFormat(string format, params object[] args);
    }

    public static class LogManager
    {
        public static ILog GetLogger(Type type)
        {
            return GetLogger(type.Name);
        }

        public static ILog GetLogger(string name)
        {
            return new ConsoleLog(name);
        }

        private sealed class ConsoleLog : ILog
        {
            private readonly string m_name;

            public ConsoleLog(string name)
            {
                m_name = name;
            }

            public bool isDebugEnabled
            {
                get { return true; }
            }

            public void Debug(string message)
            {
                Console.Error.WriteLine("[" + m_name + "] " + message);
            }

            public void DebugFormat(string format, params object[] args)
            {
                Debug(string.Format(format, args));
            }
        }
    }
}
