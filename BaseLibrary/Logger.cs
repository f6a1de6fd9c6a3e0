/*
 * Writes log entries to a single shared file through a static StreamWriter. Open creates the
 * writer from FileName, Write appends entries at or above LogLevel, and DoFinalize flushes and
 * releases it. Entries written before Open or after DoFinalize are dropped without error. Every
 * access to the writer is locked on sync, so calls from several threads do not interleave within a
 * line.
 */
using System;
using System.IO;

namespace BaseLibrary.Util
{
    /// <summary>
    /// Appends a line with time, level and text to FileName for each entry at or above LogLevel.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Write filters with &lt;, so the declaration order Info, Warning, Error is the severity
        /// order.
        /// </summary>
        public enum LogLevelEnum
        {
            Info,
            Warning,
            Error
        }

        private static readonly object sync = new object();
        private static StreamWriter writer;

        public static string FileName { get; set; }

        /// <summary>
        /// This defaults to Info, the first member, so every entry is kept until it is changed. A
        /// change takes effect at the next Write, even after Open.
        /// </summary>
        public static LogLevelEnum LogLevel { get; set; }

        public static void Open()
        {
            lock (sync)
            {
                // While a writer is open, a second Open keeps it and ignores any new FileName.
                if (writer == null)
                {
                    writer = new StreamWriter(FileName, true);
                }
            }
        }

        /// <summary>
        /// The folder named General.AppFolderName in the user's documents, created when missing.
        /// </summary>
        public static string GetLogPath()
        {
            // Personal is the user's documents folder. CreateDirectory does nothing when the
            // folder already exists.
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), General.AppFolderName);
            Directory.CreateDirectory(path);
            return path;
        }

        public static void Info(string text)
        {
            Write(LogLevelEnum.Info, text, null);
        }

        public static void Warning(string text)
        {
            Write(LogLevelEnum.Warning, text, null);
        }

        public static void Warning(string text, Exception exception)
        {
            Write(LogLevelEnum.Warning, text, exception);
        }

        public static void Error(string text)
        {
            Write(LogLevelEnum.Error, text, null);
        }

        public static void Error(string text, Exception exception)
        {
            Write(LogLevelEnum.Error, text, exception);
        }

        public static void Error(Exception exception)
        {
            Write(LogLevelEnum.Error, null, exception);
        }

        /// <summary>
        /// Flushes and closes the file.
        /// </summary>
        public static void DoFinalize()
        {
            lock (sync)
            {
                if (writer != null)
                {
                    // Entries stay in the StreamWriter's buffer until this point, so the file may
                    // not show them before DoFinalize.
                    writer.Flush();
                    writer.Dispose();
                    // Clearing the field lets a later Open start a new writer.
                    writer = null;
                }
            }
        }

        private static void Write(LogLevelEnum level, string text, Exception exception)
        {
            // The level check runs outside the lock because it does not touch the writer.
            if (level < LogLevel)
            {
                return;
            }

            lock (sync)
            {
                if (writer != null)
                {
                    // A null text or exception is written as empty text. An exception is written
                    // through its ToString, which starts with the type name and message, so "Error
                    // x" with an InvalidOperationException("y") gives a line ending in "Error x
                    // System.InvalidOperationException: y".
                    writer.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2} {3}", DateTime.Now, level, text, exception);
                }
            }
        }
    }
}
