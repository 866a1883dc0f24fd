/*
 * Maps each deployment environment to the base URL of the support chat file service. Production
 * gets its own host, while Test, Dev and Stage_1 through Stage_14 all share one non-production
 * host.
 */
using Lanmerio.Common.Networking;
using System;
using Environment = Lanmerio.Common.Networking.Environment;

namespace Lanmerio.Common.SupportChat;

internal sealed class BeesenderFileServiseUrlProvider : IEnvironmentBaseUrlProvider
{
    /// <summary>
    /// The discard arm makes the switch exhaustive, so adding an Environment member without a case
    /// still compiles but throws NotSupportedException when that environment is asked for.
    /// </summary>
    public string BaseUrlForEnvironment(Environment env) => env switch
    {
        Environment.Production => "https://fs.support-files.example",
        Environment.Test => "https://dev2-fs.support-files.example",
        Environment.Dev => "https://dev2-fs.support-files.example",
        Environment.Stage_1 => "https://dev2-fs.support-files.example",
        Environment.Stage_2 => "https://dev2-fs.support-files.example",
        Environment.Stage_3 => "https://dev2-fs.support-files.example",
        Environment.Stage_4 => "https://dev2-fs.support-files.example",
        Environment.Stage_5 => "https://dev2-fs.support-files.example",
        Environment.Stage_6 => "https://dev2-fs.support-files.example",
        Environment.Stage_7 => "https://dev2-fs.support-files.example",
        Environment.Stage_8 => "https://dev2-fs.support-files.example",
        Environment.Stage_9 => "https://dev2-fs.support-files.example",
        Environment.Stage_10 => "https://dev2-fs.support-files.example",
        Environment.Stage_11 => "https://dev2-fs.support-files.example",
        Environment.Stage_12 => "https://dev2-fs.support-files.example",
        Environment.Stage_13 => "https://dev2-fs.support-files.example",
        Environment.Stage_14 => "https://dev2-fs.support-files.example",
        _ => throw new NotSupportedException()
    };
}
