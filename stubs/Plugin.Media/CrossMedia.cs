// Stand-in for the Xam.Plugin.Media package (not served by the registry): the photo gallery of the
// device. This host has no gallery to show, so a pick ends as when the user cancels it (null).
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        private static readonly Lazy<IMedia> Implementation = new Lazy<IMedia>(() => new NoGalleryMedia());

        public static IMedia Current => Implementation.Value;

        private sealed class NoGalleryMedia : IMedia
        {
            public bool IsPickPhotoSupported => true;

            public Task<bool> Initialize() => Task.FromResult(true);

            public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default) =>
                Task.FromResult<MediaFile>(null);
        }
    }
}
