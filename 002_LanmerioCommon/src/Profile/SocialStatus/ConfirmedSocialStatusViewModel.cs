/*
 * Backs the screen shown when a card's social status is already confirmed. It reads the
 * confirmation message from the admin app config and greets the user by first name. It raises a
 * close signal when the button is pressed or when a tapped link is handled. Both paths push into
 * one subject, which subscribers see through a debounced sequence, and each resume logs an
 * analytics event.
 */
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lanmerio.Common.Analytics;
using static Lanmerio.Common.Analytics.AppAnalytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.AdminTool;
using System.Web;

namespace Lanmerio.Common.Profile.SocialStatus
{
	public class ConfirmedSocialStatusViewModel : ScreenViewModel
	{
		private readonly IUserContext _userContext;
		private readonly Subject<Unit> _closeCommand = new();
		private readonly UrlNavigationHandler _urlNavigationHandler;

		public ConfirmedSocialStatusViewModel(
			IUserContext userContext,
			IAdminContext adminContext,
			UrlNavigationHandler urlNavigationHandler)
		{
			_userContext = userContext;
			_urlNavigationHandler = urlNavigationHandler;

			// A missing link anywhere in the config chain yields an empty string, so Message is
			// never null; any HTML entities in the text are decoded once here.
			var socialStatusConfirmedText = adminContext.AppConfig?.LoyaltyConfig?.SocialStatusConfirmedText ?? string.Empty;
			Message = HttpUtility.HtmlDecode(socialStatusConfirmedText);
		}

		public string Title => "У вас уже подтверждён социальный статус карты ЛОРИКС";
		public string Message { get; }
		public string ToolbarTitle => "Привет, " + (_userContext.Profile?.FirstName ?? "пользователь") + "!";
		public string ButtonText => "Понятно";
		protected override string ScreenName => "social_status_confirmed";

		/// <summary>
		/// Each read builds a new Debounce wrapper over the shared subject, so a view should
		/// subscribe once and keep that subscription.
		/// </summary>
		public IObservable<Unit> OnCloseCommand => _closeCommand.Debounce(300);

		public void OnButtonCLick()
		{
			_closeCommand.OnNext(Unit.Default);
		}

		public void HandleLink(string url)
		{
			var result = _urlNavigationHandler.HandleUrl(url);
			// Only a true result closes the screen; false or any other result leaves it open.
			if (result == true)
			{
				_closeCommand.OnNext(Unit.Default);
			}
		}

		public override async Task OnResumed()
		{
			await base.OnResumed();
			AppMetrica.SocialStatusConfirmed();
		}
	}
}
