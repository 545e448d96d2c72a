/*
 * Framework.Log: the program's log over Serilog, written to a daily file under the user's local
 * application data folder (Da/logs).
 */
using System;
using System.IO;
using Serilog;

namespace Framework
{
    public static class Log
    {
        static Lazy<ILogger> logger = newLogger();

        static Lazy<ILogger> newLogger() => new(() => new LoggerConfiguration()
            .WriteTo.File(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Da", "logs", "da-.log"),
                          rollingInterval: RollingInterval.Day, shared: true)
            .CreateLogger());

        public static void Information(string messageTemplate, params object[] values) => logger.Value.Information(messageTemplate, values);

        public static void Error(string messageTemplate, params object[] values) => logger.Value.Error(messageTemplate, values);

        /// <summary>Writes out what the log holds and closes its file; a later entry opens it again.</summary>
        public static void Flush()
        {
            var flushed = System.Threading.Interlocked.Exchange(ref logger, newLogger());
            if (flushed.IsValueCreated)
                (flushed.Value as IDisposable)?.Dispose();
        }

        public static void Error(Exception exception, string messageTemplate, params object[] values) => logger.Value.Error(exception, messageTemplate, values);
    }
}
