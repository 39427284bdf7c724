/*
 * Tests the log4net wrappers from start to finish: console and file appenders set up by
 * InitAppender, LogHelper's config loading and shared logger, and SoltaVoLogManager's appender
 * setup. Each test gets its own temp folder and a reset log4net repository. It writes through a
 * Logger, then reads back the console output or today's log file and checks which levels were kept
 * and how the lines are laid out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using log4net;
using SoltaVo.Windows.Framework.Log4Net;
using SoltaVo.Windows.Framework.Services;
using Xunit;

namespace SoltaVo.Windows.Framework.Log4Net.Tests
{
    /// <summary>log4net's root is shared, so every test resets it and they run one after another.</summary>
    public class LogTests : IDisposable
    {
        /// <summary>
        /// A GUID in the name keeps each test's files apart from other tests and runs.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "log4net-tests-" + Guid.NewGuid().ToString("N"));

        public LogTests()
        {
            LogManager.GetRepository().ResetConfiguration();
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            LogManager.GetRepository().ResetConfiguration();
            // Clearing the shared logger stops a logger set by one test from carrying over into
            // the next.
            LogHelper.SetLogger(null);
        }

        private string TodaysFile()
        {
            // Log files are named after the current local date, so the reads below expect the file
            // written today in this test's folder.
            return Path.Combine(folder, DateTime.Now.ToString("yyyy-MM-dd") + ".log");
        }

        [Fact]
        public void ConsoleAppenderDropsLinesBelowItsLevel()
        {
            var console = new StringWriter();
            var previous = Console.Out;
            // Console.Out is swapped before the appender is set up and put back in finally, so the
            // output is captured and later tests get the real console even if logging throws.
            Console.SetOut(console);
            try
            {
                new LogConsoleAppender(LogLevel.Warn).InitAppender();
                var logger = new Logger();
                logger.Info("info line");
                logger.Warn("warn line");
                logger.Error<LogTests>("error line");
            }
            finally
            {
                Console.SetOut(previous);
            }

            var text = console.ToString();
            Assert.DoesNotContain("info line", text);
            // The level is padded to five characters; calls without a type argument log under the
            // name MitaTo, while the generic overload uses the type's full name, as the next
            // assert checks.
            Assert.Contains("WARN  MitaTo [(null)] - warn line", text);
            Assert.Contains("ERROR " + typeof(LogTests).FullName, text);
        }

        [Fact]
        public void FileAppenderWritesTodaysFileFromItsLevelUp()
        {
            new LogFileAppender(LogLevel.Error, folder, true).InitAppender();
            var logger = new Logger();
            logger.Warn("warn line", new Exception("warn cause"));
            logger.Error("error line", new InvalidOperationException("error cause"));

            var text = File.ReadAllText(TodaysFile());
            // The lowercase check covers both the Warn message and its exception text, so nothing
            // of the below-level event may reach the file.
            Assert.DoesNotContain("warn", text);
            Assert.Contains("error line", text);
            Assert.Contains("InvalidOperationException: error cause", text);
        }

        [Fact]
        public void SetConfigReadsTheLog4NetSectionOfTheGivenFile()
        {
            var configPath = Path.Combine(folder, "test.config");
            File.WriteAllText(configPath,
                "<configuration><configSections><section name=\"log4net\" type=\"log4net.Config.Log4NetConfigurationSectionHandler, log4net\"/></configSections>" +
                "<log4net><appender name=\"File\" type=\"log4net.Appender.FileAppender\"><file value=\"" + TodaysFile() + "\"/>" +
                "<layout type=\"log4net.Layout.PatternLayout\"><conversionPattern value=\"%-5p %m%n\"/></layout></appender>" +
                "<root><level value=\"INFO\"/><appender-ref ref=\"File\"/></root></log4net></configuration>");
            LogHelper.SetLogger(null);
            LogHelper.SetConfig(configPath);

            // With root at INFO and the pattern %-5p %m%n, Debug is dropped and Info writes "INFO
            // info line".
            LogHelper.LogInstance.Debug("debug line");
            LogHelper.LogInstance.Info("info line");
            // Shutting the repository down closes the file appender, flushing its output before
            // the file is read.
            LogManager.GetRepository().Shutdown();

            var text = File.ReadAllText(TodaysFile());
            Assert.DoesNotContain("debug line", text);
            Assert.Contains("INFO  info line", text);
        }

        [Fact]
        public void SetLoggerReplacesTheSharedLogger()
        {
            var replacement = new Logger();
            LogHelper.SetLogger(replacement);
            Assert.Same(replacement, LogHelper.LogInstance);
        }

        [Fact]
        public void LogManagerSetsUpItsAppendersAndHandsOutOneLogger()
        {
            var manager = new SoltaVoLogManager();
            manager.logAppenders = new List<AbstractLog4Net> { new LogFileAppender(LogLevel.Info, folder) };
            manager.InitLogAppender();

            Assert.Same(manager.LoggerInstance, manager.LoggerInstance);
            manager.LoggerInstance.Debug("debug line");
            // The appender was built at Info, so Debug is dropped while the generic Info writes
            // under SoltaVoLogManager's full name.
            manager.LoggerInstance.Info<SoltaVoLogManager>("info line");

            var text = File.ReadAllText(TodaysFile());
            Assert.DoesNotContain("debug line", text);
            Assert.Contains("INFO  " + typeof(SoltaVoLogManager).FullName + " [(null)] - info line", text);
        }
    }
}
