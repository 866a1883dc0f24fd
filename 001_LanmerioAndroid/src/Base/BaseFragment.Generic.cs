/*
 * Screen fragment base that owns a retained screen view model and keeps the activity's tab bar and
 * keyboard mode in step with it. OnCreate builds the view model through Retain and starts it
 * without awaiting. Start, stop and hidden changes forward resume and pause to it. Resume and
 * unhide also reapply the tab bar visibility from ViewModel.TabBarVisible, but only when this
 * fragment is the top one of the visible tab. Resume and pause switch the window's soft-input mode
 * for subclasses that opt in.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.Lifecycle;
using AsyncAwaitBestPractices;
using Lanmerio.Common.Base;
using Lanmerio.Common.Navigation;
using Google.Android.Material.BottomNavigation;
using Microsoft.Maui.ApplicationModel;
using System.Linq;

namespace Lanmerio.Android.Base;

internal abstract class BaseFragment<T> : BaseFragment, INavigator, IOnNavigateFrom where T : ScreenViewModel
{
	private readonly Func<AndroidX.Fragment.App.Fragment, T> _newViewModel;

	public T ViewModel { get; private set; }
	
	protected virtual bool NeedToAdjustScreenToKeyboardMoves => false;

	protected BaseFragment(Func<AndroidX.Fragment.App.Fragment, T> newViewModel)
	{
		_newViewModel = newViewModel;
	}

	public override void OnCreate(Bundle savedInstanceState)
	{
		base.OnCreate(savedInstanceState);
		ViewModel = this.Retain("ViewModel", () =>
		{
			var vm = _newViewModel(this);
			vm.Start().SafeFireAndForget();

			return vm;
		},
		vm =>
		{
			vm.Dispose();
		});
	}
	
	public override void OnStart()
	{
		base.OnStart();
		if (!IsHidden)
		{
			ViewModel.OnResumed().SafeFireAndForget();
		}
	}
    
	public override void OnStop()
	{
		base.OnStop();
		if (!IsHidden)
		{
			ViewModel.OnPaused().SafeFireAndForget();
		}
	}

	public override void OnHiddenChanged(bool hidden)
	{
		base.OnHiddenChanged(hidden);
		if (Lifecycle.CurrentState.IsAtLeast(AndroidX.Lifecycle.Lifecycle.State.Started))
		{
			if (hidden)
			{
				ViewModel.OnPaused().SafeFireAndForget();
			}
			else
			{
				// The tab bar is reapplied here because showing a hidden fragment does not call
				// OnResume.
				UpdateTabBarVisibility();
				ViewModel.OnResumed().SafeFireAndForget();
			}
		}
	}

	public virtual NavigationPossibilityType OnNavigateFrom()
	{
		return ViewModel?.OnNavigateFrom() ?? NavigationPossibilityType.Possible;
	}

	public override void OnResume()
	{
		base.OnResume();
		UpdateTabBarVisibility();
		AdjustScreenToKeyboardMovesIfNeeded(enable: true);
	}

	public override void OnPause()
	{
		base.OnPause();
		// Pausing switches back to AdjustResize, so a following screen does not inherit AdjustPan.
		AdjustScreenToKeyboardMovesIfNeeded(enable: false);
	}

	/// <summary>
	/// Returns false for a blank url, or when parsing or starting the activity throws, for example
	/// when no app handles the view intent. Otherwise it returns true.
	/// </summary>
	protected bool LaunchSystemBrowser(string url)
	{
		if (string.IsNullOrWhiteSpace(url))
		{
			return false;
		}

		try
		{
			var uri = global::Android.Net.Uri.Parse(url);
			var intent = new Intent(Intent.ActionView, uri);
			Platform.CurrentActivity?.StartActivity(intent);
		}
		catch (Exception)
		{
			return false;
		}

		return true;
	}
	
	private void AdjustScreenToKeyboardMovesIfNeeded(bool enable)
	{
		if (!NeedToAdjustScreenToKeyboardMoves)
			return;

		RequireActivity().Window?.SetSoftInputMode(enable ? SoftInput.AdjustPan : SoftInput.AdjustResize);
	}
	
	protected bool IsVisibleInCurrentTab()
	{
		// Ищем родителя – BottomNavigationHostFragment
		AndroidX.Fragment.App.Fragment parent = this;
		// Stops at the nearest BottomNavigationHostFragment ancestor. If there is none, parent
		// ends as null and the fragment counts as not visible.
		while (parent != null && !(parent is BottomNavigationHostFragment))
			parent = parent.ParentFragment;

		if (parent == null)
			return false;

		var host = (BottomNavigationHostFragment)parent;
		var visibleContainer = host.GetContainer();

		// Проверяем, что текущий фрагмент лежит в этом контейнере
		bool inContainer = false;
		AndroidX.Fragment.App.Fragment current = this;
		while (current != null)
		{
			if (current == visibleContainer)
			{
				inContainer = true;
				break;
			}
			current = current.ParentFragment;
		}

		// Проверяем, что этот фрагмент – верхний в стеке контейнера
		var topFragment = visibleContainer?.ChildFragmentManager?.Fragments?.LastOrDefault();
		// Only a direct child of the visible container can match, because the last entry of the
		// container's child fragment manager is compared with this. For example, a fragment nested
		// one level below that child returns false even though inContainer is true.
		bool isTopFragment = topFragment != null && topFragment == this;

		return inContainer && isTopFragment;
	}

	private void UpdateTabBarVisibility()
	{
		if (!IsVisibleInCurrentTab())
			return;

		// ищем BottomNavigationView в Activity
		if (Activity?.FindViewById<BottomNavigationView>(Resource.Id.tabbar_view) is { } bottomNav)
			bottomNav.Visibility = Converter.BoolToVisible(ViewModel.TabBarVisible);
	}
}
