// Stand-in for the Xam.Plugin.Media package (not served by the registry): the media interface and its types.
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        bool IsPickPhotoSupported { get; }

        Task<bool> Initialize();

        /// <summary>The picked photo, or null when the pick was cancelled.</summary>
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default);
    }

    public class PickMediaOptions
    {
    }

    /// <summary>A photo file on the device.</summary>
    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);
    }
}
