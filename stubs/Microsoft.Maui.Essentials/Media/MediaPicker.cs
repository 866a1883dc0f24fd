// Stand-in for Microsoft.Maui.Essentials (its plain net10.0 build throws for device APIs): camera and
// gallery. This host has neither: nothing is taken or picked, as when the user cancels (null).
using System.Threading.Tasks;
using Microsoft.Maui.Storage;

namespace Microsoft.Maui.Media
{
    public static class MediaPicker
    {
        public static Task<FileResult> CapturePhotoAsync() => Task.FromResult<FileResult>(null);

        public static Task<FileResult> PickPhotoAsync() => Task.FromResult<FileResult>(null);
    }
}
