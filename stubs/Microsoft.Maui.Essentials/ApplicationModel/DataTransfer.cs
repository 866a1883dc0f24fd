// Stand-in for Microsoft.Maui.Essentials (its plain net10.0 build throws for device APIs): the clipboard
// and the share sheet. The clipboard keeps its text in memory; sharing hands the file to another app,
// which this host doesn't have, so the share is logged.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Microsoft.Maui.ApplicationModel.DataTransfer
{
    public static class Clipboard
    {
        private static string _text;

        public static Task SetTextAsync(string text)
        {
            _text = text;
            return Task.CompletedTask;
        }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareFileRequest request)
        {
            Console.WriteLine($"[Share] {request.File.FullPath} ({request.File.ContentType})");
            return Task.CompletedTask;
        }
    }

    public class ShareFileRequest
    {
        public ShareFileRequest(ShareFile file) => File = file;

        public ShareFile File { get; set; }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath, string contentType)
        {
            FullPath = fullPath;
            ContentType = contentType;
        }

        public string FullPath { get; }

        public string ContentType { get; }

        public string FileName => Path.GetFileName(FullPath);
    }
}
