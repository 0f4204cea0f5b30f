using System;
using System.IO;

namespace BugsHandlerNameSpace
{
    public enum LogInfoLevel
    {
        Debug,
        Information
    }

    /// <summary>
    /// Writes each entry as one line of BugsHandler.log beside the assembly: time, level, source
    /// and message. Entries from several threads are written one at a time.
    /// </summary>
    public sealed class BugsHandler
    {
        public static readonly BugsHandler Instance = new BugsHandler();

        private readonly object fileLock = new object();
        private readonly string logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BugsHandler.log");

        private BugsHandler()
        {
        }

        public void Log(LogInfoLevel level, string message, string source)
        {
            Write(level.ToString(), message, source);
        }

        public void Log(string message)
        {
            Write(LogInfoLevel.Information.ToString(), message, "");
        }

        public void Log(Exception ex, string source)
        {
            Write("Error", ex.ToString(), source);
        }

        private void Write(string level, string message, string source)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}\t{1}\t{2}\t{3}", DateTime.Now, level, source,
                message.Replace("\r", " ").Replace("\n", " "));
            lock (fileLock)
            {
                File.AppendAllText(logPath, line + Environment.NewLine);
            }
        }
    }
}
