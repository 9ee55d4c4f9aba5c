// Stand-in for the absent product logger (Torritix.DordeTor.Client.Logger): leveled lines to the console, or to the file the host names.
namespace Torritix.DordeTor.Client.Logger
{
    public interface ILogger
    {
        void Debug(string message);
        void Info(string message);
        void Warning(string message);
        void Error(string message);
    }

    public static class LogManager
    {
        private static readonly object SyncObj = new();

        /// <summary>
        /// File the lines go to; the console when unset.
        /// </summary>
        public static string LogFilePath { get; set; }

        public static ILogger GetLogger(Type type)
        {
            return new TypeLogger(type.Name);
        }

        internal static void Write(string level, string source, string message)
        {
            string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {source}: {message}";
            lock (SyncObj)
            {
                if (string.IsNullOrEmpty(LogFilePath))
                {
                    Console.Error.WriteLine(line);
                }
                else
                {
                    File.AppendAllText(LogFilePath, line + Environment.NewLine);
                }
            }
        }

        private sealed class TypeLogger : ILogger
        {
            private readonly string _source;

            public TypeLogger(string source)
            {
                _source = source;
            }

            public void Debug(string message) => Write("DEBUG", _source, message);
            public void Info(string message) => Write("INFO", _source, message);
            public void Warning(string message) => Write("WARN", _source, message);
            public void Error(string message) => Write("ERROR", _source, message);
        }
    }
}
