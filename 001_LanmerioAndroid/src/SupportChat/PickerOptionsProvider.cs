/*
 * Supplies the Android file-picker options for the support chat, limiting selectable files to a
 * fixed list of MIME types for images, video, text and office documents, PDF, CSV, audio, and ZIP
 * or RAR archives.
 */
using Lanmerio.Common.SupportChat;
using Microsoft.Maui.Storage;
using System;
using System.Collections.Generic;

namespace Lanmerio.Android.SupportChat
{
	internal sealed class PickerOptionsProvider : IPickerOptionsProvider
	{
		/// <summary>
		/// The filter has an entry only for DevicePlatform.Android. Several formats are listed
		/// under more than one name, such as four for the older Excel format and six for WAV, so a
		/// file reporting any of them passes.
		/// </summary>
		readonly Lazy<PickOptions> _lazyPickOptions = new Lazy<PickOptions>(new PickOptions
		{
			FileTypes = new FilePickerFileType(
				new Dictionary<Microsoft.Maui.Devices.DevicePlatform, IEnumerable<string>>
				{
					{
						Microsoft.Maui.Devices.DevicePlatform.Android,
						new[]
						{
							// images
							"image/jpeg",
							"image/heic",
							"image/png",
							"image/gif",

							// video
							"video/x-ms-wmv",
							"video/mp4",
							"video/x-msvideo",
							"video/quicktime",
							"application/x-troff-msvideo",
							"video/avi",
							"video/msvideo",
							"video/x-msvideo",

							// document
							"text/html",
							"text/plain",

							// microsoft word
							"application/msword",
							"application/vnd.openxmlformats-officedocument.wordprocessingml.document",

							// vnd
							"application/pdf",
							"application/vnd.oasis.opendocument.text",

							// excel
							"application/vnd.ms-excel",
							"application/excel",
							"application/x-excel",
							"application/x-msexcel",
							"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
							"application/vnd.oasis.opendocument.spreadsheet",

							// csv
							"text/csv",
							"text/comma-separated-values",

							"application/vnd.ms-powerpoint",
							"application/vnd.openxmlformats-officedocument.presentationml.presentation",

							//audio
							"audio/wav",
							"audio/vnd.wav",
							"audio/vnd.wave",
							"audio/wave",
							"audio/x-pn-wav",
							"audio/x-wav",
							"audio/mpeg",
							"audio/flac",
							"audio/x-flac",
							"audio/aac",

							// archives
							"application/zip",

							// archives
							"application/vnd.rar",
							"application/rar",
							"application/x-rar",
							"application/x-rar-compressed",
						}
					},
				})
		});

		/// <summary>
		/// Returns the same PickOptions instance on every access, so a change made through one
		/// caller is seen by all others.
		/// </summary>
		public PickOptions FilePickOptions => _lazyPickOptions.Value;
	}
}
