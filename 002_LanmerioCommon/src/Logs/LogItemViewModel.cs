/*
 * Wraps one Log record as read-only display properties for a list row: the text fields pass
 * through, the level is exposed both as its raw value and as an error flag, and the timestamp is
 * formatted through the UTCToMoscow and ToLongDate extension methods.
 */
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.Logs
{
	public class LogItemViewModel
	{
		Log _item;

		public string Name
		{
			get
			{
				return _item.Name;
			}
		}

		public string Description
		{
			get
			{
				return _item.Description;
			}
		}

		public string LogType
		{
			get
			{
				return _item.LogType.ToString();
			}
		}

		public LogLevel LogLevel
		{
			get
			{
				return _item.LogLevel;
			}
		}

		public string LogTime
		{
			get
			{
				return _item.DateTime.UTCToMoscow().ToLongDate();
			}
		}

		public bool IsErrorEntry
		{
			get
			{
				return _item.LogLevel == Lanmerio.Common.Logs.LogLevel.Error;
			}
		}

		public bool IsDescriptionVisible
		{
			get
			{
				// A null or empty description both count as absent, so a record left at its
				// default empty text hides the description.
				return !string.IsNullOrEmpty(_item.Description);
			}
		}

		public LogItemViewModel(Log item)
		{
			_item = item;
		}
	}
}
