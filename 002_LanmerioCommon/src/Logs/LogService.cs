/*
 * Writes application log events as delimited text files through NLog, reads them back (including
 * zipped archives), and turns them into an Excel workbook that is either shared from the device or
 * uploaded as a feedback attachment. Each Log call builds an event and queues a write; the first
 * write configures NLog lazily and clears files from older log versions first. Reading suspends
 * logging, walks the archives and then the current file, parses rows with a column map that
 * mirrors the write layout's column order, and appends two records describing file sizes and the
 * app and device. Sending chains token, upload, config lookup and feedback post.
 */
using Newtonsoft.Json;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Text.Json;
using CSharpFunctionalExtensions;
using AsyncAwaitBestPractices;
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;
using NLog.Targets.Wrappers;
using System.Globalization;
using NLog.LayoutRenderers;
using System.Text.Json.Serialization;
using System.IO.Compression;
using Polly;
using System.IO;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Base.Errors.Service;
using Lanmerio.Common.Feedback;
using Lanmerio.Common.Feedback.DTO;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using ApplicationModelDI = Microsoft.Maui.ApplicationModel;
using CsvHelper;
using CsvHelper.Configuration;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Networking;
using Lanmerio.Common.DependencyInjection;
using NLog.LayoutRenderers.Wrappers;
using static Microsoft.Maui.ApplicationModel.Permissions;
using Refit;
using DryIoc;
using Unit = System.Reactive.Unit;
using Environment = System.Environment;

namespace Lanmerio.Common.Logs
{
    internal class LogService : ILogService
    {
        /// <summary>
        /// Bytes per megabyte as a double so that sizes divided by it keep their fraction, e.g.
        /// 1,572,864 bytes gives 1.50 MB.
        /// </summary>
        const double ONE_MEGABYTE = 1024 * 1024;

        const string ARCHIVE_EXTENSION = ".zip";

        const bool COLLECT_FILE_STATISTICS = false;              // отключили для оптимизации

        /// <summary>
        /// Both name and description are cut to this many characters before logging, so one
        /// oversized message fits a single worksheet cell.
        /// </summary>
        const int MAX_INFO_PER_CELL = 32_768;       // ограничение эксель на 32к запись в ячейке

        /// <summary>
        /// The version is part of every log file name (log1.csv, log1.zip, log1.N.zip), and files
        /// of lower versions are deleted when the logger is first set up.
        /// </summary>
        const int _logVersion = 1;                  // увеличиваем номер версии

        /// <summary>
        /// A multi-character separator shared by the NLog writer layout and the CsvHelper reader;
        /// if the two disagree, columns no longer line up when reading.
        /// </summary>
        const string _logCsvDelimiter = "-!-";

        private readonly IFeedbackApi _api;

        private readonly IAdminToolAuthorizer _authorizer;

        private readonly IExcelService _excelService;

        private readonly IPolicyProvider _policyProvider;

        /// <summary>
        /// Writes are handed to this queue instead of being done on the calling thread.
        /// </summary>
        private readonly TaskQueue _logWriteQueue = new TaskQueue();

        private readonly string _logFilepath;

        private readonly string _logExcelFilepath;

        private readonly string _directory;

        /// <summary>
        /// Stays null until the first queued write runs InitLogger.
        /// </summary>
        private Logger? _logger = null;

        public LogService(
            IFeedbackApi api,
            IAdminToolAuthorizer authorizer,
            IExcelService excelService,
            IPolicyProvider policyProvider)
        {
            _api = api;
            _authorizer = authorizer;
            _excelService = excelService;
            _policyProvider = policyProvider;

            // Logs and the exported workbook all live in the user's documents folder.
            _directory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            // With version 1 this is <documents>/log1.csv.
            _logFilepath = GetLogFileNameOfVersion(_directory, _logVersion);
            _logExcelFilepath = Path.Combine(_directory, "log.xlsx");
        }

        public void LogInfo(string name, string description, LogType logType, SystemType systemType)
        {
            Log(name, description, LogLevel.Info, logType, systemType);
        }

        public void LogError(string name, string description, LogType logType, SystemType systemType)
        {
            Log(name, description, LogLevel.Error, logType, systemType);
        }

        public void Log(string name, string description, LogLevel logLevel, LogType logType, SystemType systemType)
        {
            string EnsureMaxLength(string message)
            {
                if (message.Length <= MAX_INFO_PER_CELL)
                    return message;

                return message.Substring(0, MAX_INFO_PER_CELL);
            }

            // The layout renders only the event properties added below, so the message text here
            // never reaches the file; only the Info/Error level mapping matters to NLog.
            var logEvent = new LogEventInfo((logLevel == LogLevel.Info) ? NLog.LogLevel.Info : NLog.LogLevel.Error, "MainLogTarget", System.Globalization.CultureInfo.InvariantCulture, "CustomValue", Array.Empty<object?>());

            // The time is taken in UTC; it is converted only when the workbook is built.
            logEvent.Properties.Add("date", DateTime.UtcNow);
            // A 40,000-character name is stored as its first 32,768 characters; shorter values
            // pass through unchanged.
            logEvent.Properties.Add("name", EnsureMaxLength(name));
            logEvent.Properties.Add("logLevel", logLevel);
            logEvent.Properties.Add("logType", logType);
            logEvent.Properties.Add("systemType", systemType);
            logEvent.Properties.Add("description", EnsureMaxLength(description));

            System.Console.WriteLine($"Log Event>> {DateTime.UtcNow} {name} {logLevel} {logType} {systemType} {description}");

            // The caller returns at once; exceptions raised by the queued write are not rethrown
            // to it.
            _logWriteQueue.Enqueue(() => LogAsync(logEvent)).SafeFireAndForget();
        }

        /// <summary>
        /// Runs on the write queue; the first call configures NLog before writing, later calls
        /// write straight through.
        /// </summary>
        private Task LogAsync(LogEventInfo logEvent)
        {
            if (_logger is null)
            {
                InitLogger();
                // InitLogger assigns _logger before returning, so it is set here.
                _logger.Log(logEvent);
            
                return Task.CompletedTask;
            }

            _logger.Log(logEvent);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Sets up NLog once: clears old log versions, ensures the current file exists, and
        /// installs a global configuration that routes every level from Debug to Fatal into an
        /// async-wrapped file target.
        /// </summary>
        void InitLogger()
        {
            if (!Directory.Exists(_directory))
            {
                Directory.CreateDirectory(_directory);
            }

            // Runs before the current file is created and before NLog starts writing, so only
            // stale files are removed.
            ClearOldLogVersions();

            if (!File.Exists(_logFilepath))
            {
                File.Create(_logFilepath).Close();
            }

            var fileTarget = new FileTarget()
            {
                Name = "MainLogTarget",
                FileName = _logFilepath
            };

            // Columns are written in the order date, name, logLevel, logType, systemType,
            // description; LogMap reads them back by these same indexes 0 to 5.
            var csvColumnCSV = new CsvLayout()
            {
                WithHeader = false,
                Columns =
                {
                    new CsvColumn("date","${event-context:item=date}"),
                    new CsvColumn("name","${event-context:item=name}"),
                    new CsvColumn("logLevel","${event-context:item=logLevel}"),
                    new CsvColumn("logType","${event-context:item=logType}"),
                    new CsvColumn("systemType","${event-context:item=systemType}"),
                    new CsvColumn("description","${event-context:item=description}"),
                },  
                Delimiter = CsvColumnDelimiterMode.Custom,
                CustomColumnDelimiter = _logCsvDelimiter
            };

            fileTarget.Layout = csvColumnCSV;

            // The file is reopened for each write rather than held open, so the reader can open it
            // between writes.
            fileTarget.ConcurrentWrites = true;
            fileTarget.KeepFileOpen = false;
            // Above 5 × 1,048,576 = 5,242,880 bytes the file is rolled into a compressed archive,
            // and at most 10 archives are kept.
            fileTarget.ArchiveAboveSize = (long)(5L * ONE_MEGABYTE);
            fileTarget.MaxArchiveFiles = 10;
            fileTarget.EnableArchiveFileCompression = true;

            // Buffers events and writes them on a background thread instead of on the queue's
            // task.
            var asyncWarperTarget = new AsyncTargetWrapper(fileTarget);

            var config = new LoggingConfiguration();
            
            config.AddRule(NLog.LogLevel.Debug, NLog.LogLevel.Fatal, asyncWarperTarget);

            // Replaces any NLog configuration already set for the whole process, not only for this
            // logger.
            NLog.LogManager.Configuration = config;

#pragma warning disable CS8600
            _logger = NLog.LogManager.GetCurrentClassLogger() as NLog.Logger;
#pragma warning restore CS8600

            // Goes through Log and the queue like any other record; _logger is already set, so
            // that later write does not initialise again.
            LogInfo("Запуск приложения", "Запущено приложение и служба логирования", LogType.UserAction, SystemType.MobileApp);
        }

        /// <summary>
        /// Collects every record of the current version, archives first and the live CSV last, then
        /// appends a size-statistics record and an app/device record stamped with the current UTC
        /// time.
        /// </summary>
        private async Task<List<Log>> ReadLogAsync()
        {
            var records = new List<Log>();
            var totalDataLength = 0L;
#pragma warning disable S1751
            var filesWithLength = new StringBuilder();
#pragma warning restore S1751

            // NLog output is suspended while the files are read, so they are not appended to
            // mid-parse; disposing the handle resumes it.
            using (LogManager.SuspendLogging())
            {
                var files = GetLogsOfVersion(_directory, _logVersion);

                foreach (var file in files)
                {
                    // Entries from GetLogsOfVersion may not exist, notably the live CSV before the
                    // first write.
                    if (!File.Exists(file))
                        continue;

                    using (var stream = File.OpenRead(file))
                    {
                        totalDataLength += stream.Length;

                        filesWithLength.AppendLine($"{file} : {stream.Length / ONE_MEGABYTE:F2} MB == {stream.Length} bytes");

                        if (Path.GetExtension(file) == ARCHIVE_EXTENSION)
                        {
                            try
                            {
                                // leaveOpen is true, so the outer using closes the file stream,
                                // not the archive.
                                using (var archive = new ZipArchive(stream, ZipArchiveMode.Read, true))
                                {
                                    foreach (var entry in archive.Entries)
                                    {
                                        using (var entryStream = entry.Open())
                                        {
                                            // Each archive entry is parsed as its own CSV stream,
                                            // in the order the entries appear.
                                            await ReadLogRecordsAsync(records, entryStream);
                                        }
                                    }
                                }
                            }
                            catch (Exception exc)
                            {
                                // A damaged archive is reported inside the statistics record and
                                // skipped, and any records already read from it are kept; failures
                                // while reading the plain CSV are not caught here and reach the
                                // caller.
                                filesWithLength.AppendLine($"got exception while reading archive file: [{file}]");
                                filesWithLength.AppendLine(exc.Message);
                            }
                            
                            continue;
                        }

                        await ReadLogRecordsAsync(records, stream);
                    }
                }
            }

            filesWithLength.AppendLine($"total: {totalDataLength / ONE_MEGABYTE:F2} MB == {totalDataLength} bytes");

            records.Add(new Log()
            {
                DateTime = DateTime.UtcNow,
                Name = "Log usage statistics",
                Description = filesWithLength.ToString(),
                LogLevel = LogLevel.Info,
                LogType = LogType.UserAction,
                SystemType = SystemType.MobileApp
            });

            records.Add(new Log()
            {
                DateTime = DateTime.UtcNow,
                Name = "App And Device Info",
                Description = "App Version " + (DeviceInfo.Platform == DevicePlatform.Android ? 
                                                                    ApplicationModelDI.AppInfo.VersionString : 
                                                                    ApplicationModelDI.AppInfo.BuildString) + ", " +
                              $"OS {DeviceInfo.Platform} {DeviceInfo.VersionString}, " +
                              "Device " + DeviceInfo.Manufacturer + " " + DeviceInfo.Model,
                LogLevel = LogLevel.Info,
                LogType = LogType.UserAction,
                SystemType = SystemType.MobileApp
            });

            return records;
        }

#pragma warning disable CS8604
        /// <summary>
        /// Appends the parsed rows of one CSV stream to the shared list; the reader and stream are
        /// disposed when it finishes.
        /// </summary>
        private static async Task ReadLogRecordsAsync(List<Log> records, Stream stream)
        {
            using (var reader = new StreamReader(stream))
            using (var csv = new CsvReader(reader, new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                HasHeaderRecord = false,
                Delimiter = _logCsvDelimiter
            }))
            {
                // для CsvHelper обнаружено, что при неправильных данных, код атрибутов [Name("nickname")]
                // достаточно медленный. Заменили на ClassMap
                csv.Context.RegisterClassMap<LogMap>();

                await foreach (var log in csv.GetRecordsAsync<Log>())
                {
                    records.Add(log);
                }
            }
        }
#pragma warning restore CS8604

        /// <summary>
        /// Maps columns by position, because rows carry no header, and converts fields leniently so
        /// a malformed value becomes a default rather than a parse error.
        /// </summary>
        private sealed class LogMap : ClassMap<Log>
        {
            public LogMap()
            {
                Map(m => m.DateTime).Index(0)
                                    .Convert(args => ParseDateTime(args.Row.GetField(0)));
                Map(m => m.Name).Index(1);
                Map(m => m.LogLevel).Index(2)
                                    .Convert(args => ParseEnum<LogLevel>(args.Row.GetField(2)));
                Map(m => m.LogType).Index(3)
                                    .Convert(args => ParseEnum<LogType>(args.Row.GetField(3)));
                Map(m => m.SystemType).Index(4)
                                    .Convert(args => ParseEnum<SystemType>(args.Row.GetField(4)));
                Map(m => m.Description).Index(5);
            }

            /// <summary>
            /// Tries the invariant culture first and the device culture second; empty or
            /// unparseable text yields DateTime.MinValue, which sorts last in the descending
            /// export.
            /// </summary>
            private DateTime ParseDateTime(string v)
            {
                if (string.IsNullOrEmpty(v))
                    return default;

                if (DateTime.TryParse(v, CultureInfo.InvariantCulture, DateTimeStyles.None, out var result))
                    return result;

                if (DateTime.TryParse(v, out result))
                    return result;

                // skip invalid values
                return default;
            }

            /// <summary>
            /// Empty or unrecognised text yields default(T), the enum member with value 0.
            /// </summary>
            private T ParseEnum<T>(string input) where T: struct
            {
                if (!string.IsNullOrEmpty(input) && Enum.TryParse<T>(input, out var result))
                    return result;

                return default(T);
            }
        }

        /// <summary>
        /// Reversing puts the two appended summary records first and the live-file rows before the
        /// archived ones.
        /// </summary>
        public async Task<List<Log>> ReadLogAsyncBackwards()
        {
            var records = await ReadLogAsync();

            records.Reverse();

            return records;
        }

        /// <summary>
        /// Builds the workbook and opens the platform share sheet with it; success is returned
        /// regardless of what the user does in the sheet.
        /// </summary>
        public async Task<Result<Unit, DomainError>> ExportLogs()
        {
            await CreateLogFile(_logExcelFilepath);

            await Share.RequestAsync(new ShareFileRequest(
                                        new ShareFile(
                                            _logExcelFilepath,
                                            "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"
                                            )
                                        ));

            return Result.Success<Unit, DomainError>(Unit.Default);
        }

        /// <summary>
        /// Pulls delivery address and user profile from the container and substitutes fixed
        /// placeholder texts for anything missing before sending.
        /// </summary>
        public Task<Result<Unit, DomainError>> SendLogs()
        {
            var ecomContext = DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<IEcomContext>();
            var userContext = DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<PersonalCabinet.IUserContext>();

            var feedbackCity = ecomContext.DeliveryAddress is null
                ? new FeedbackCity(0, "Address not selected", "Address not selected")
                : new FeedbackCity(0,
                    ecomContext.DeliveryAddress?.City ?? "City not specified", 
                    ecomContext.DeliveryAddress
                               ?.CityGuid
                               ?.ToString() 
                    ?? "City not specified");

            // An authorized user with a blank email gets "Email not specified"; an unauthorized
            // user gets "User not authorized" for both email and name.
            var email = userContext.Authorized
                ? string.IsNullOrWhiteSpace(userContext.Profile?.Email) 
                    ? "Email not specified" 
                    : userContext.Profile.Email
                : "User not authorized";

            var fullName = userContext.Authorized
                ? string.IsNullOrWhiteSpace(userContext.Profile?.FullName) 
                    ? "Name not specified" 
                    : userContext.Profile.FullName
                : "User not authorized";
            
            return SendLogs(feedbackCity, email, fullName);
        }

        /// <summary>
        /// Steps depend on each other in order: a device token, then the workbook upload, then the
        /// feedback config for the category id, then the feedback message carrying the attachment
        /// id; the first failure returns its mapped error.
        /// </summary>
        public async Task<Result<Unit, DomainError>> SendLogs(FeedbackCity feedbackCity, string email, string fullName)
        {
            var tokenResult = await _authorizer.UdidKey();
            if (tokenResult.IsFailure)
                return tokenResult.Error.ToBaseDomainError();

            await CreateLogFile(_logExcelFilepath);

            Result<FeedbackAttachmentResponseDto, ServiceError> apiAttachmentResult;

            // The stream is closed before the deletion below, which removes the temporary workbook
            // whether or not the upload succeeded.
            using (FileStream stream = new FileStream(_logExcelFilepath, FileMode.Open))
            {
                // The upload runs under the shared retry policy, with CatchErrors turning
                // exceptions into a failed Result.
                apiAttachmentResult = await _policyProvider.DefaultPolicy<FeedbackAttachmentResponseDto>().ExecuteAsync(async ct =>
                    await _api.FeedbackAttachment(new StreamPart(stream, "log.xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"), tokenResult.Value, ct)
                .CatchErrors<FeedbackAttachmentResponseDto>(), CancellationToken.None).ConfigureAwait(false);
            }

            if (File.Exists(_logExcelFilepath))
            {
                File.Delete(_logExcelFilepath);
            }

            if (apiAttachmentResult.IsFailure)
                return apiAttachmentResult.Error.ToFeedbackAttachmentError();

            var resultConfig = await _policyProvider.DefaultPolicy<FeedbackConfigResponseDto>().ExecuteAsync(async ct =>
                await _api.Config(tokenResult.Value, ct)
                .CatchErrors<FeedbackConfigResponseDto>()
            , CancellationToken.None).ConfigureAwait(false);

            if (resultConfig.IsFailure)
                return resultConfig.Error.ToBaseDomainError();

            // Looks up the category by its display name; if the server lacks it, id 0 is sent with
            // the same name.
            var category = resultConfig.Value.Categories.FirstOrDefault(x => x.Name == "Логи");
            var categoryName = "Логи";
            
            var feedback = new FeedbackMessage(feedbackCity, email, fullName, category?.Id ?? 0, categoryName, false, default, default, default, 
                new FeedbackAttachment(apiAttachmentResult.Value.Id));

            var resultApi = await _policyProvider.DefaultPolicy<FeedbackResponseDto>().ExecuteAsync(async ct =>
                await _api.Feedback(feedback, tokenResult.Value, ct)
                .CatchErrors<FeedbackResponseDto>()
            , CancellationToken.None).ConfigureAwait(false);

            if (resultApi.IsFailure)
                return resultApi.Error.ToFeedbackError();

            return Result.Success<Unit, DomainError>(Unit.Default);
        }

        /// <summary>
        /// Rebuilds the workbook from scratch, newest first, with local time formatted as
        /// day.month.year and four fractional second digits.
        /// </summary>
        private async Task CreateLogFile(string filepath)
        {
            if (File.Exists(filepath))
            {
                File.Delete(filepath);
            }

            // Column order here is date, name, type, system, level, description, matching the
            // headers passed below rather than the CSV order.
            var log = (await ReadLogAsync()).OrderByDescending(t => t.DateTime)
                                                .Select(x => new List<string>()
                                                {
                                                    x.DateTime.UTCToMoscow().ToString("dd.MM.yyyy HH:mm:ss.ffff"),
                                                    x.Name,
                                                    x.LogType.ToString(),
                                                    x.SystemType.ToString(),
                                                    x.LogLevel.ToString(),
                                                    x.Description
                                                })
                                                .ToList();

            _excelService.CreateExcelDoc(filepath, new List<string>()
                {
                    "Дата",
                    "Событие",
                    "Тип",
                    "Система",
                    "Уровень",
                    "Описание"
                }, log);
        }

        /// <summary>
        /// Removes the pre-versioning log.csv, every file of versions below the current one, and
        /// loose indexed CSVs such as log1.2.csv for versions 0 through the current one.
        /// </summary>
        void ClearOldLogVersions()
        {
            void DeleteFiles(IEnumerable<string> files)
            {
                foreach (var file in files)
                {
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                    }
                }
            }

            IReadOnlyList<string> GetUncompressedArchiveLogsOfVersion(string directory, int version)
            {
                var prefix = GetPrefix(version);
                return Directory.EnumerateFiles(directory, $"{prefix}.*.csv").ToList();
            }

            var currentLogFilePath = Path.Combine(_directory, "log.csv");
            if (File.Exists(currentLogFilePath))
            {
                File.Delete(currentLogFilePath);
            }

            // With _logVersion at 1 this loop does not run; it deletes versions 1 up to
            // _logVersion - 1 once the version is raised.
            for (int version = 1; version < _logVersion; version++)
            {
                DeleteFiles(GetLogsOfVersion(_directory, version));
            }

            for (int version = 0; version <= _logVersion; version++)
            {
                DeleteFiles(GetUncompressedArchiveLogsOfVersion(_directory, version));
            }
        }

        static string GetPrefix(int version)
        {
            return $"log{version}";
        }

        /// <summary>
        /// Lists the files of one version in read order: log1.zip, then log1.N.zip by ascending N,
        /// then the live log1.csv, which is added even when it does not exist.
        /// </summary>
        static IReadOnlyList<string> GetLogsOfVersion(string directory, int version)
        {
            int FileIndex(string filePath)
            {
                // For "log1.3.zip" the name without extension is "log1.3", whose extension ".3"
                // gives index 3; a non-numeric middle part throws.
                return int.Parse(Path.GetExtension(Path.GetFileNameWithoutExtension(filePath)).Substring(1));
            }

            var prefix = GetPrefix(version);
            var archiveFiles = Directory.EnumerateFiles(directory, prefix + ARCHIVE_EXTENSION);
            var prefixedArchiveFiles = Directory.EnumerateFiles(directory, prefix + ".*.zip")
                                                .OrderBy(FileIndex);
            var list = archiveFiles.Concat(prefixedArchiveFiles).ToList();

            list.Add(GetLogFileNameOfVersion(directory, version));

            return list;
        }

        static string GetLogFileNameOfVersion(string directory, int version)
        {
            return Path.Combine(directory, GetPrefix(version) + ".csv");
        }
    }
}
