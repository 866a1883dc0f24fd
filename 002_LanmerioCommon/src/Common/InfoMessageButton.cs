/*
 * Describes a dialog button as a title, an optional callback and an ActionType, and provides
 * preset button sets for common dialogs.
 */
using System;

namespace Lanmerio.Common.Common
{
	public class AlertButton
	{
		public string Title { get; set; }

		public Action Action { get; set; }

		public ActionType Type { get; set; }
	}

	/// <summary>
	/// Presets are shared static instances with settable properties, so changing one changes it for
	/// every dialog that uses it later. All presets except Settings leave Action null.
	/// </summary>
	public static class AlertButtons
	{
		public static readonly AlertButton[] Confirm = new[]
		{
			new AlertButton {Title = "Ок", Type = ActionType.Positive},
		};
		
		public static readonly AlertButton[] Close = new[]
		{
			new AlertButton {Title = "Закрыть", Type = ActionType.Positive},
		};

		public static readonly AlertButton[] YesNo = new[]
		{
			new AlertButton {Title = "Да", Type = ActionType.Positive},
			new AlertButton {Title = "Нет", Type = ActionType.Negative},
		};

		/// <summary>
		/// A single button rather than an array; its action opens the app's system settings page.
		/// </summary>
		public static readonly AlertButton Settings = new AlertButton {Title = "Настройки", Type = ActionType.Positive, Action = Microsoft.Maui.ApplicationModel.AppInfo.ShowSettingsUI };

		public static readonly AlertButton[] ConfirmDecline = new[]
		{
			new AlertButton {Title = "Подтвердить", Type = ActionType.Positive},
			new AlertButton {Title = "Отмена", Type = ActionType.Negative},
		};
	}
}
