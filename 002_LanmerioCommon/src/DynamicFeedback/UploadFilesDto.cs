/*
 * Wraps picked media files so that Json.NET writes them under the "files" key, keeping the list as
 * given.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Plugin.Media.Abstractions;

namespace Lanmerio.Common.DynamicFeedback
{
    public class UploadFilesDto
    {
        public UploadFilesDto(List<MediaFile> files)
        {
            Files = files;
        }

        [JsonProperty("files")] public List<MediaFile> Files { get; }
    }
}
