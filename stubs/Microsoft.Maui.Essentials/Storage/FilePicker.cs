// Stand-in for Microsoft.Maui.Essentials (its plain net10.0 build throws for device APIs): the system file
// picker. It needs a user at a device screen: here no file is picked, as when the user cancels (null).
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Maui.Devices;

namespace Microsoft.Maui.Storage
{
    public static class FilePicker
    {
        public static Task<FileResult> PickAsync(PickOptions options = null) => Task.FromResult<FileResult>(null);
    }

    public class PickOptions
    {
        public string PickerTitle { get; set; }

        public FilePickerFileType FileTypes { get; set; }
    }

    /// <summary>The file types (MIME types or extensions) the picker offers, per platform.</summary>
    public class FilePickerFileType
    {
        private readonly IDictionary<DevicePlatform, IEnumerable<string>> _fileTypes;

        public FilePickerFileType(IDictionary<DevicePlatform, IEnumerable<string>> fileTypes)
        {
            _fileTypes = fileTypes;
        }

        public IEnumerable<string> Value =>
            _fileTypes.TryGetValue(DeviceInfo.Platform, out var types) ? types : new string[0];
    }
}
