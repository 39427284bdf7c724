/*
 * Builds a log4net file appender that writes UTF-8 lines at or above a chosen level into a file
 * named for the current day, and registers it through basic configuration; the constructors only
 * store settings, and InitAppender does the work.
 */
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Filter;
using log4net.Layout;
using System;
using System.IO;
using System.Text;

namespace SoltaVo.Windows.Framework.Log4Net
{
	public class LogFileAppender : AbstractLog4Net
	{
		private string savePath { get; set; }

		private bool isAbsolutePath { get; set; }

		private Level level { get; set; }

		public LogFileAppender() : this(LogLevel.Debug)
		{
		}

		public LogFileAppender(LogLevel level) : this(level, string.Empty)
		{
		}

		public LogFileAppender(LogLevel level, string savePath) : this(level, savePath, false)
		{
		}

		public LogFileAppender(LogLevel level, string savePath, bool isAbsolutePath)
		{
			this.savePath = savePath;
			this.isAbsolutePath = isAbsolutePath;
			this.level = ConvertLogLevel2Level(level);
		}

		public override void InitAppender()
		{
			FileAppender fileAppender = new FileAppender();
			fileAppender.File = GetLogsavePath();
			fileAppender.Name = "NorthwindDeskHelper";
			fileAppender.AppendToFile = true;
			fileAppender.Encoding = Encoding.UTF8;
			// MinimalLock holds the file only during each write, so other processes can open it
			// between writes.
			fileAppender.LockingModel = new FileAppender.MinimalLock();
			PatternLayout patternLayout = new PatternLayout();
			patternLayout.ConversionPattern = "%d{yyyy-MM-dd HH:mm:ss} [%t] %-5p %c [%x] - %m%n";
			patternLayout.ActivateOptions();
			fileAppender.Layout = patternLayout;
			LevelRangeFilter levelRangeFilter = new LevelRangeFilter();
			levelRangeFilter.LevelMin = level;
			levelRangeFilter.ActivateOptions();
			fileAppender.AddFilter(levelRangeFilter);
			// Properties take effect only once ActivateOptions runs, so it comes after every
			// setting.
			fileAppender.ActivateOptions();
			BasicConfigurator.Configure(fileAppender);
		}

		private string GetLogsavePath()
		{
			// Flagged paths and non-empty paths are joined as given; only an empty, unflagged
			// savePath falls back to the logs folder below.
			if (isAbsolutePath)
			{
				// The date is read once per InitAppender call, so a process running past midnight
				// keeps writing to its first file.
				return Path.Combine(savePath, DateTime.Now.ToString("yyyy-MM-dd") + ".log");
			}
			if (string.IsNullOrEmpty(savePath))
			{
				return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs", DateTime.Now.ToString("yyyy-MM-dd") + ".log");
			}
			return Path.Combine(savePath, DateTime.Now.ToString("yyyy-MM-dd") + ".log");
		}
	}
}
