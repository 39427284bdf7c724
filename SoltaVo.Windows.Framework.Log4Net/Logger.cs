/*
 * Forwards messages to log4net at the Debug, Info, Warn and Error levels. The plain methods share
 * one static logger named "MitaTo". The generic overloads look up a logger named after the type
 * argument on every call, so appenders can filter output per type. Deriving from
 * MarshalByRefObject lets callers in another application domain use it by reference. Returning
 * null from InitializeLifetimeService keeps that remote object from expiring.
 */
using SoltaVo.Windows.Framework.Services;
using log4net;
using log4net.Config;
using System;

namespace SoltaVo.Windows.Framework.Log4Net
{
    public class Logger : MarshalByRefObject, ILogger
    {
        private static object _lock = new object();
        /// <summary>
        /// Static and readonly, so every Logger instance writes through the same named logger.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger("MitaTo");

        public string savePath { get; private set; }
        public void Debug(string message)
        {
            logger.Debug(message);
        }

        public void Info(string message)
        {
            logger.Info(message);
        }

        public void Warn(string message)
        {
            logger.Warn(message);
        }

        public void Warn(string message, Exception ex)
        {
            logger.Warn(message, ex);
        }

        public void Error(string message)
        {
            logger.Error(message);
        }

        public void Error(string message, Exception ex)
        {
            logger.Error(message, ex);
        }

        public void Debug<T>(string message)
        {
            // log4net names this logger after the type's full name; for T = Logger that is
            // SoltaVo.Windows.Framework.Log4Net.Logger.
            LogManager.GetLogger(typeof(T)).Debug(message);
        }

        public void Info<T>(string message)
        {
            LogManager.GetLogger(typeof(T)).Info(message);
        }

        public void Warn<T>(string message)
        {
            LogManager.GetLogger(typeof(T)).Warn(message);
        }

        public void Warn<T>(string message, Exception ex)
        {
            LogManager.GetLogger(typeof(T)).Warn(message, ex);
        }

        public void Error<T>(string message)
        {
            LogManager.GetLogger(typeof(T)).Error(message);
        }

        public void Error<T>(string message, Exception ex)
        {
            LogManager.GetLogger(typeof(T)).Error(message, ex);
        }

        public override object InitializeLifetimeService()
        {
            // A null lease gives the remoted object an unlimited lifetime, so it is not
            // disconnected while idle.
            return null;
        }
    }
}
