/*
 * Launcher activity that shows the splash screen and routes the app to its next screen. It
 * resolves a SplashViewModel and subscribes to its navigation and animation-cache commands before
 * starting it. It then inflates the layout, wires the QR code card and the error panel to the view
 * model through an EBinding, initializes Firebase, and hands the launching intent, which may be
 * one of the deep links matched by the intent filters, to AppIntentHandler. Each navigation
 * handler opens another screen and finishes this activity, so the splash does not stay in the back
 * stack.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Lifecycle;
using AsyncAwaitBestPractices;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.Helpers;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Android.SafeEntrance;
using Lanmerio.Android.Utils;
using Lanmerio.Common.Cache;
using Lanmerio.Common.DependencyInjection;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.SafeEntrance.Managers;
using Lanmerio.Common.Splash;
using DryIoc;
using EBind;
using Firebase;
using DI = Lanmerio.Common.DependencyInjection.DI;
using WindowManagerFlags = Android.Views.WindowManagerFlags;

namespace Lanmerio.Android
{
    [Activity(Label = "@string/app_name",
        Theme = "@style/AppTheme.Splash",
        ScreenOrientation = ScreenOrientation.Portrait,
        MainLauncher = true,
        Exported = true)]
    [IntentFilter(new []{ Intent.ActionView },
        AutoVerify = true,
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataSchemes = new [] { "lanmerio" })]
    [IntentFilter(new []{ Intent.ActionView },
        AutoVerify = true,
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataSchemes = new [] { "http", "https" },
        DataHosts = new [] { "test.mlnk.shop.example", "mlnk.shop.example", "test.mlnks.shop.example", "mlnks.shop.example" })]
    [SuppressMessage("ReSharper", "AsyncVoidMethod")]
    internal class StartActivity : BaseActivity
    {
        // Set to true once OnCreate has run past base.OnCreate, and never reset here, so it stays
        // true for the rest of the process.
        public static bool WasLaunched { get; private set; }

        private SplashViewModel vm = null!;
        private ImageView _errorImage = null!;
        private View _errorLayout = null!;
        private View _qrCodeSplashLayout = null!;

        private void MindBoxTest()
        {
        }

        protected override void OnCreate(Bundle? savedInstanceState)
        {
            // Android creates the activity itself, so the view model is taken from the container
            // instead of a constructor.
            vm = DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<SplashViewModel>();

            // Subscribed before vm.Start below, so that navigation the view model raises while
            // starting already has a handler.
            vm.OpenMainScreenCommand.SafeSubscribe(GoToMainActivity, this);
            vm.OpenQRCodeCommand.SafeSubscribe(OpenQRCode, this);
            vm.OpenAskForExtraSafeScreenCommand.SafeSubscribe(OpenAskSafeEntrance, this);
            vm.OpenSafeEntranceScreenCommand.SafeSubscribe(OpenEnterPinCode, this);
            
            // The returned cache is discarded; the call only has the container build it at this
            // point.
            DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<ICache>();

            // URLs pushed by the view model are debounced and passed to LottieHelper to cache the
            // animation; the subscription is disposed when the activity is destroyed.
            vm.CacheAnimationCommand.PerformDebouncingTask(url => LottieHelper.CacheAnimation(url))
                .ObserveOn(MainThread.Scheduler)
                .Subscribe()
                .AutoDisposeOnDestroy(this);

            vm.UncacheAnimationCommand.PerformDebouncingTask(url => LottieHelper.RemoveAnimation(url))
                .ObserveOn(MainThread.Scheduler)
                .Subscribe()
                .AutoDisposeOnDestroy(this);

            // Each change of State is delivered on the main thread to OnStateSet, which swaps the
            // QR card for the error panel.
            vm.OnPropertyChanges(x => x.State)
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(OnStateSet)
                .AutoDispose(this, Lifecycle.Event.OnDestroy);

            // Runs without being awaited; its exceptions are handled by SafeFireAndForget rather
            // than thrown into OnCreate.
            vm.Start().SafeFireAndForget();
            
            // The layout id is set before base.OnCreate, and the views are only looked up after
            // that call.
            SetLayoutId(Resource.Layout.activity_start);

            base.OnCreate(savedInstanceState);

            WasLaunched = true;

            // Lets the window draw under the system bars.
            Window?.AddFlags(WindowManagerFlags.LayoutInScreen |
                             WindowManagerFlags.LayoutNoLimits);

            _qrCodeSplashLayout = FindViewById<View>(Resource.Id.qr_code_splash_layout)!;
            _errorLayout = FindViewById<View>(Resource.Id.error_layout)!;
           
            _errorImage = _errorLayout.FindViewById<ImageView>(Resource.Id.icon)!;

            var qrCodeText = _qrCodeSplashLayout.RequireView<LinearLayout>(Resource.Id.qr_code_text);
            
            var errorTitle = _errorLayout.FindViewById<TextView>(Resource.Id.title)!;
            var errorMessage = _errorLayout.FindViewById<TextView>(Resource.Id.message)!;
            var errorRetryButton = _errorLayout.FindViewById<Button>(Resource.Id.action_button)!;
            var qrCodeButton = _errorLayout.FindViewById<Button>(Resource.Id.qr_code_button)!;
            
            var progressBar = _errorLayout.FindViewById<View>(Resource.Id.progress_bar)!;

            // The Skottie view loads the animation from the view model's URL; the card text is
            // brought to the front so it is drawn above the animation.
            if (vm.IsCustomSplashAnimationEnabled)
            {
                var animationView = _qrCodeSplashLayout.RequireView<SkottieAnimationView>(Resource.Id.qr_code_skottie_view);
                animationView.FromUrl(vm.CustomSplashAnimationUrl);
                animationView.Visibility = ViewStates.Visible;
                qrCodeText.BringToFront();
            }
                        
            qrCodeButton.Text = vm.QRCodeButtonText;
            
            // The progress indicator inside the error panel starts hidden.
            progressBar.Visibility = ViewStates.Gone;

            // The lambdas that compare properties assign the view model value to the view and are
            // re-run when those properties change; the call lambdas re-run SetQrCode and
            // OnStateSet; the last two entries route button clicks to the view model. All of it is
            // disposed on destroy.
            new EBinding
                {
                    () => SetQrCode(vm.QrCode),
                    () => errorRetryButton.Text == vm.RetryButtonText,
                    () => qrCodeButton.Visibility == Converter.BoolToVisible(vm.IsQRCodeButtonVisible),
                    () => OnStateSet(vm.State),
                    () => errorTitle.Text == vm.ErrorTitle,
                    () => errorMessage.Text == vm.ErrorMessage,
                    { errorRetryButton, nameof(errorRetryButton.Click), vm.OnRetryClick },
                    { qrCodeButton, nameof(qrCodeButton.Click), vm.OnQRCodeClick },
                }
                .AutoDispose(this, Lifecycle.Event.OnDestroy);

            FirebaseApp.InitializeApp(this);

            // Passes the intent that started the activity, which may carry one of the deep links
            // matched above.
            AppIntentHandler.HandleIntent(Intent);

            MindBoxTest();
        }

        protected override void OnStop()
        {
            base.OnStop();
            // Records that the app left the foreground, for the safe entrance manager to use
            // later.
            DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<ISafeEntranceManager>().MarkBackgroundTransitionForSafeEntrance();
        }

        // Does nothing while the view model reports an empty code, whatever qrCode holds;
        // otherwise it shows the barcode, the card number and a sub text.
        private void SetQrCode(string? qrCode)
        {
            if (vm.IsQrCodeEmpty)
            {
                return;
            }

            var qrCodeImageView = _qrCodeSplashLayout.RequireView<ImageView>(Resource.Id.qr_code_barcode);
            var qrCodeText = _qrCodeSplashLayout.RequireView<TextView>(Resource.Id.qr_code_card_number);
            var qrCodeSubText = _qrCodeSplashLayout.RequireView<TextView>(Resource.Id.qr_code_sub_text);
                     
            // Displays at most 640 dp tall, after PxToDp converts the height, get the short sub
            // text; if the resources or metrics are null, the height falls back to int.MaxValue
            // and is treated as a large display.
            qrCodeSubText.Text = Converter.PxToDp(Resources?.DisplayMetrics?.HeightPixels ?? int.MaxValue) <= 640 
                ? vm.LoyaltyCardSubTextForSmallDisplays 
                : vm.LoyaltyCardSubText;
            
            qrCodeImageView.Visibility = ViewStates.Visible;
            qrCodeText.Text = qrCode;
            qrCodeText.Visibility = ViewStates.Visible;
            qrCodeSubText.Visibility = ViewStates.Visible;
            
            // Renders the code as a PDF417 barcode into the image view.
            qrCodeImageView.SetPDF417Code(qrCode!);
        }
        
        // State None leaves the layout unchanged; every other state hides the QR card and shows
        // the error panel, with the cross icon only for NoInternetConnection and the generic error
        // icon otherwise.
        private void OnStateSet(SplashViewModel.VisualState visualState)
        {
            if (visualState == SplashViewModel.VisualState.None)
            {
                return;
            }

            _qrCodeSplashLayout.Visibility = ViewStates.Gone;
            _errorLayout.Visibility = ViewStates.Visible;

            var imageId = visualState == SplashViewModel.VisualState.NoInternetConnection
                ? Resource.Drawable.error_cross
                : Resource.Drawable.error;

            _errorImage.SetImageResource(imageId);
        }

        private void OpenQRCode(Unit unit)
        {
            var loyaltyCardPdf417PortraitFragment = DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<LoyaltyCardPdf417PortraitFragment>();
            loyaltyCardPdf417PortraitFragment.Show(SupportFragmentManager, loyaltyCardPdf417PortraitFragment.Tag);
        }

        // ClearTop with NewTask starts MainActivity as the new root, and Finish removes the
        // splash.
        private void GoToMainActivity(Unit unit)
        {
            var intent = new Intent(this, typeof(MainActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            intent.AddFlags(ActivityFlags.NewTask);
            StartActivity(intent);
            Finish();
        }

        // Opens the safe entrance offer page and then finishes the splash.
        private void OpenAskSafeEntrance(Unit unit)
        {
            SafeEntranceHelper.OpenAskForSafeEntrancePageFromSpash(this);
            Finish();
        }
        
        // Opens PIN entry and then finishes the splash.
        private void OpenEnterPinCode(Unit unit)
        {
            SafeEntranceHelper.OpenEnterPinPageFromSplash(this);
            Finish();
        }
    }
}
