#define LOCATION_TRACK_TEST


using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Runtime;
using AndroidX.Core.App;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common;
using Lanmerio.Android.Ecom.PriceChecker;
using Lanmerio.Common;
using Lanmerio.Common.Common;
using Lanmerio.Common.DependencyInjection;
using static Android.Transitions.Visibility;
using Android.Content.PM;
using Android.Locations;
using Android.Accounts;
using Android.Graphics;
using DryIoc;
 
namespace Lanmerio.Android;



[Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = global::Android.Content.PM.LaunchMode.SingleTask, WindowSoftInputMode = SoftInput.AdjustPan)]

internal class MainActivity : BaseActivity
{
	private LinkerPleaseInclude _linkerPleaseInclude;

	public static bool MapKitInitialized { get; set; } = false;

	protected override void OnCreate(Bundle? savedInstanceState)
	{
		MapKitInitialized = false;
		if (!global::Lanmerio.Android.StartActivity.WasLaunched)
		{
			DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<IRestartService>().Restart();
			return;
		}

		base.OnCreate(savedInstanceState);
		SetContentView(Resource.Layout.ActivityMain);

		SupportFragmentManager.RegisterFragmentLifecycleCallbacks(new ScannerFragmentListener(), true);

		Lifecycle.AddObserver(DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<ActivityCallbackResponder>());

		TryToSetLightTheme();
#if LOCATION_TRACK_TEST

		try
		{
		var t = new IntentFilter();
			t.AddAction(LocationManager.ProvidersChangedAction);
		t.AddAction("android.location.MODE_CHANGED");
		}
		catch { }
#endif

		if (DateTime.UtcNow.Ticks < 0)
		{
			_linkerPleaseInclude = new LinkerPleaseInclude();
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		try
		{
			if (Build.VERSION.SdkInt < BuildVersionCodes.S)
			{
				SendBroadcast(new Intent(Intent.ActionCloseSystemDialogs));
			}
		}
		catch
		{

		}
	}

	public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] global::Android.Content.PM.Permission[] grantResults)
	{
		Microsoft.Maui.ApplicationModel.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
		base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
	}

	/// <summary>
	/// Установка светлой темы.
	/// </summary>
	private void TryToSetLightTheme()
	{
		if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
		{
			var uiOptions = (int)Window.DecorView.SystemUiVisibility;
			uiOptions |= (int)StatusBarVisibility.LightStatusBar;
			Window.DecorView.SystemUiVisibility = (StatusBarVisibility)uiOptions;
		}
	}
}
