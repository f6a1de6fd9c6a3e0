/*
 * Checks the Logger's level filter and its output format by logging three entries to a temporary
 * file, then reading the file back after DoFinalize.
 */
using System;
using System.IO;
using BaseLibrary.Util;
using Xunit;

namespace Tests
{
    public class LoggerTests
    {
        [Fact]
        public void EntriesBelowTheLevelAreSkippedAndTheRestAreInTheFileAfterDoFinalize()
        {
            var file = Path.GetTempFileName();
            try
            {
                Logger.FileName = file;
                Logger.Open();
                // This is set after Open, which works because the level is checked on each Write.
                Logger.LogLevel = Logger.LogLevelEnum.Warning;
                Logger.Info("below the level");
                Logger.Warning("at the level");
                Logger.Error("above the level", new InvalidOperationException("the cause"));
                // DoFinalize flushes and releases the file, so ReadAllText sees every entry and
                // Delete can remove the file.
                Logger.DoFinalize();

                var text = File.ReadAllText(file);
                Assert.DoesNotContain("below the level", text);
                Assert.Contains("Warning at the level", text);
                // The exception is written through its ToString, which begins with its type name
                // and message.
                Assert.Contains("Error above the level System.InvalidOperationException: the cause", text);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
