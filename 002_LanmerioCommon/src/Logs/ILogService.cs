using System.Collections.Generic;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors.Domain;
using Unit = System.Reactive.Unit;

namespace Lanmerio.Common.Logs
{
    /// <summary>
    /// The app's own log: written to a file on the device, read back, exported and sent to support.
    /// </summary>
    public interface ILogService
    {
        void LogInfo(string name, string description, LogType logType, SystemType systemType = SystemType.MobileApp);

        void LogError(string name, string description, LogType logType, SystemType systemType = SystemType.MobileApp);

        void Log(string name, string description, LogLevel logLevel, LogType logType, SystemType systemType);

        Task<List<Log>> ReadLogAsyncBackwards();

        Task<Result<Unit, DomainError>> ExportLogs();

        Task<Result<Unit, DomainError>> SendLogs();
    }
}
