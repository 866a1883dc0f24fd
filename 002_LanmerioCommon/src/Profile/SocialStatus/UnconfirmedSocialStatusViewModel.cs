/*
 * Backs the screen shown when a card's social status is not yet confirmed. It wraps the
 * admin-configured privileges text into an HTML page for display. It raises a close signal from
 * the button or from a link that the universal links service takes over. Resuming the screen logs
 * an analytics event after the base resume finishes.
 */
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lanmerio.Common.Analytics;
using static Lanmerio.Common.Analytics.AppAnalytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.UniversalLinks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Common;

namespace Lanmerio.Common.Profile.SocialStatus
{
	public class UnconfirmedSocialStatusViewModel : ScreenViewModel
	{
		private readonly Subject<Unit> _closeCommand = new();
		private readonly IUniversalLinksService _universalLinksService;

		public UnconfirmedSocialStatusViewModel(IAdminContext adminContext, IUniversalLinksService universalLinksService)
		{
			_universalLinksService = universalLinksService;

			// Missing config at any level gives an empty string, which is still passed to the
			// wrapper.
			var html = adminContext.AppConfig?.LoyaltyConfig?.SocialStatusUnconfirmedText ?? string.Empty;

			Content = HtmlConverter.WrapIntoHtml(html);
		}

		public string ToolbarTitle => "Привилегии для карт ЛОРИКС с социальным статусом:";
		public string ButtonText => "Понятно";
		public string Content { get; }
		public string CloseText => "Закрыть";
		protected override string ScreenName => "social_status_not_confirmed";


		public IObservable<Unit> OnCloseCommand => _closeCommand.Debounce(300);

		public void OnButtonCLick()
		{
			_closeCommand.OnNext(Unit.Default);
		}

		/// <summary>
		/// Returns true only when the universal links service claims the URL; it then hands the
		/// link over and requests a close. False means nothing was done here.
		/// </summary>
		public bool OverrideUrlHandlingIfNeccesary(string url)
		{
			if (_universalLinksService.ShouldHandleLink(url))
			{
				_universalLinksService.HandleLink(url);
				_closeCommand.OnNext(Unit.Default);
				return true;
			}

			return false;
		}

		public override async Task OnResumed()
		{
			await base.OnResumed();
			AppMetrica.SocialStatusNotConfirmed();
		}
	}
}
