// Stand-in for Microsoft.Maui.Essentials (its plain net10.0 build throws for device APIs): a picked file.
using System.IO;
using System.Threading.Tasks;

namespace Microsoft.Maui.Storage
{
    public class FileResult
    {
        public FileResult(string fullPath, string contentType = null)
        {
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
            ContentType = contentType;
        }

        public string FullPath { get; }

        public string FileName { get; set; }

        public string ContentType { get; set; }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }
}
