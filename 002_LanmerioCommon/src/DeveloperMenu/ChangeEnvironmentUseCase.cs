/*
 * Resets the app's signed-in and commerce state and then switches the active backend environment.
 * Execute awaits four teardown steps one after another: admin context, user logout, ecom context,
 * then the cart cache. It then clears the extra-onboarding flag. Because the environment is
 * assigned last, an exception from any awaited step leaves the current environment unchanged.
 */
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet;
using System.Threading.Tasks;
using Environment = Lanmerio.Common.Networking.Environment;

namespace Lanmerio.Common.DeveloperMenu
{
	public class ChangeEnvironmentUseCase
	{
		private readonly IEnvironmentManager _environmentManager;
		private readonly IAdminContext _adminContext;
		private readonly IUserContext _userContext;
		private readonly IEcomContext _ecomContext;
		
		private readonly INavigationContext _navigationContext;
		private readonly Cart _cart;

		public ChangeEnvironmentUseCase(IEnvironmentManager environmentManager, IAdminContext adminContext, IUserContext userContext, IEcomContext ecomContext, INavigationContext navigationContext, Cart cart)
		{
			_environmentManager = environmentManager;
			_adminContext = adminContext;
			_userContext = userContext;
			_ecomContext = ecomContext;
			_navigationContext = navigationContext;
			_cart = cart;
		}

		public async Task Execute(Environment environment)
		{
			await _adminContext.CleanDeinitialize();
			await _userContext.LogOut();
			await _ecomContext.CleanDeinitialize();
			await _cart.ClearCache();

			// This flag is reset so the start screen for extra onboardings can show again after
			// the switch.
			_navigationContext.IsStartForExtraOnboardingsShowed = false;
			
			_environmentManager.CurrentEnvironment = environment;
		}
	}
}
