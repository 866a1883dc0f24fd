using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Networking;
using Environment = Lanmerio.Common.Networking.Environment;

namespace Lanmerio.Common.DeveloperMenu
{
	/// <summary>
	/// Developer menu: picks the backend environment and resets cached state. Both actions end
	/// with a restart of the app, so every screen is built again against the new state.
	/// </summary>
	public class DevMenuViewModel : ScreenViewModel
	{
		private readonly IEnvironmentManager _environmentManager;
		private readonly ChangeEnvironmentUseCase _changeEnvironmentUseCase;
		private readonly IAdminContext _adminContext;
		private readonly IEcomContext _ecomContext;
		private readonly Cart _cart;

		private int _selectedEnvironment;
		private bool _canResetCache = true;

		public DevMenuViewModel(
			IEnvironmentManager environmentManager,
			ChangeEnvironmentUseCase changeEnvironmentUseCase,
			IAdminContext adminContext,
			IEcomContext ecomContext,
			Cart cart)
		{
			_environmentManager = environmentManager;
			_changeEnvironmentUseCase = changeEnvironmentUseCase;
			_adminContext = adminContext;
			_ecomContext = ecomContext;
			_cart = cart;
			_selectedEnvironment = CurrentEnvironment;
		}

		public UICommand RestartAppCommand { get; } = new();

		public string ScreenTitle => "Меню разработчика";

		public string SaveButtonText => "Сохранить";

		public string OpenLogsButtonText => "Логи";

		public string ResetCacheButtonText => "Сбросить кэш";

		/// <summary>
		/// Environment names in enum order, so a position in this list is the environment's value.
		/// </summary>
		public IList<string> EnvironmentVariants { get; } = Enum.GetNames(typeof(Environment)).ToList();

		public int CurrentEnvironment => (int)_environmentManager.CurrentEnvironment;

		public int SelectedEnvironment
		{
			get => _selectedEnvironment;
			set
			{
				if (Set(ref _selectedEnvironment, value))
					RaisePropertyChanged(nameof(HaveChanges));
			}
		}

		public bool HaveChanges => SelectedEnvironment != CurrentEnvironment;

		public bool CanResetCache
		{
			get => _canResetCache;
			private set => Set(ref _canResetCache, value);
		}

		public async Task SaveChanges()
		{
			if (!HaveChanges)
				return;

			await _changeEnvironmentUseCase.Execute((Environment)SelectedEnvironment);
			RaisePropertyChanged(nameof(HaveChanges));
			RestartAppCommand.Trigger();
		}

		/// <summary>
		/// Drops the admin config, the shop and address state and the stored basket; the user stays
		/// signed in and the environment stays as it is.
		/// </summary>
		public async Task ResetCache()
		{
			CanResetCache = false;

			await _adminContext.CleanDeinitialize();
			await _ecomContext.CleanDeinitialize();
			await _cart.ClearCache();

			RestartAppCommand.Trigger();
		}
	}
}
