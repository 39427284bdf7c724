using System;

namespace SoltaVo.Windows.Framework.Services
{
    /// <summary>
    /// The logging service that the framework and MitaTo share; plug-ins find it by its service name.
    /// </summary>
    public interface ILogger
    {
        void Debug(string message);

        void Info(string message);

        void Warn(string message);

        void Warn(string message, Exception ex);

        void Error(string message);

        void Error(string message, Exception ex);

        void Debug<T>(string message);

        void Info<T>(string message);

        void Warn<T>(string message);

        void Warn<T>(string message, Exception ex);

        void Error<T>(string message);

        void Error<T>(string message, Exception ex);
    }
}
