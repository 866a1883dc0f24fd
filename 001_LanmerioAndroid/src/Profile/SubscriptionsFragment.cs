/*
 * Shows a list of subscriptions whose switches turn each one on or off through the view model, and
 * swaps between list, full-screen loader and error cell as the view model's state changes.
 * OnCreate links the back-press callback to the view model's IsLocked flag. OnViewCreated builds
 * the adapter, visibility switch and bindings, all disposed with the view lifecycle. Each bound
 * row adds its bindings and switch handler to the CompositeDisposable the adapter passes in. A
 * command from the view model opens the system notification settings for this app.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Profile;
using VisibilitySwitch;
using static Lanmerio.Common.Profile.SubscriptionsViewModel;
using AndroidX.Activity;
using Lanmerio.Android.Base;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Android.Extensions;
using Button = Android.Widget.Button;

namespace Lanmerio.Android.Profile
{
    internal class SubscriptionsFragment : BaseToolbarFragment<SubscriptionsViewModel>
    {
        private OnBackPressedCallback _backPressCallback = null!;

        public SubscriptionsFragment(Func<AndroidX.Fragment.App.Fragment, SubscriptionsViewModel> newViewModel)
            : base(newViewModel)
        {
        }

        protected override int LayoutId => Resource.Layout.subscriptions_screen_layout;

        protected override bool HasNavigationButton()
        {
            return true;
        }

        public override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Registers OnNavigationButtonClick as the back handler for this fragment's lifecycle
            // and keeps the callback so its Enabled flag can be changed later.
            _backPressCallback = RequireActivity().OnBackPressedDispatcher.AddCallback(this, OnNavigationButtonClick);

            // The callback is enabled only while IsLocked is false; the value is applied on the
            // main thread because Android callback state is changed from UI code.
            ViewModel.OnPropertyChanges(p => p.IsLocked)
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(l => _backPressCallback.Enabled = !l)
                .AutoDispose(this);
        }

        public override void OnViewCreated(global::Android.Views.View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.subscriptions_list)!;
            var loadingView = view.FindViewById<ViewGroup>(Resource.Id.loading_view)!;
            var errorCell = view.FindViewById<ConstraintLayout>(Resource.Id.error_cell)!;
            var fullScreenLoader = view.FindViewById<FrameLayout>(Resource.Id.loading_view)!;
            var errorTitle = view.FindViewById<TextView>(Resource.Id.error_title)!;
            var errorMessage = view.FindViewById<TextView>(Resource.Id.error_message)!;

            var errorButton = view.FindViewById<AndroidX.AppCompat.Widget.AppCompatButton>(Resource.Id.retry_button)!;
            // The loyalty button is looked up inside the error cell, so it exists only as part of
            // the error layout.
            var loyaltyCardButton = errorCell.RequireView<Button>(Resource.Id.loyalty_button);

            var subscriptionsAdapter = new ObservableRecyclerAdapter<SubscriptionItemViewModel, CachingViewHolder>
            {
                CreateViewHolderDelegate = CreateViewHolderDelegate,
                GetItemViewTypeDelegate = GetItemViewTypeDelegate,
                BindViewHolderDelegate = OnBindSubscription
            };

            recyclerView.SetAdapter(subscriptionsAdapter);

            errorButton.Text = ViewModel.ErrorButtonText;

            // Each visual state maps to one view; the switch starts from the current
            // ViewModel.State.
            var viewSwitch = new VisibilitySwitch<SubscriptionsViewModel.VisualState>(ViewModel.State)
            {
                { SubscriptionsViewModel.VisualState.List, recyclerView },
                { SubscriptionsViewModel.VisualState.Loading, fullScreenLoader },
                { SubscriptionsViewModel.VisualState.Error, errorCell },
            };

            ToolbarTitle = ViewModel.ScreenTitle;

            // The lambda entry reruns SwitchState when State changes, the == entries keep view
            // properties equal to view model values, and the three-part entries route Click
            // events. Disposing on view destroy means a recreated view gets fresh bindings.
            new EBind.EBinding
            {
                { () => viewSwitch.SwitchState(ViewModel.State) },
                { () => errorTitle.Text == ViewModel.ErrorTitle },
                { () => errorMessage.Text == ViewModel.ErrorMessage },
                { () => subscriptionsAdapter.DataSource == ViewModel.Subscriptions },
                { errorButton, nameof(errorButton.Click), ViewModel.OnRetry },
                { loyaltyCardButton, nameof(loyaltyCardButton.Click), () => Show<LoyaltyCardPdf417PortraitFragment>() }
            }
            .AutoDisposeOnDestroy(ViewLifecycleOwner);

            // The subscription is tied to the view lifecycle, so it ends with this view like the
            // bindings above.
            ViewModel.NavigateToSettingsCommand.SafeSubscribe(_ => GoToSettings(), ViewLifecycleOwner);

            ToolbarTitle = ViewModel.ScreenTitle;
        }

        protected override void OnNavigationButtonClick()
        {
            // While locked, the toolbar navigation button does nothing.
            if (!ViewModel.IsLocked)
            {
                base.OnNavigationButtonClick();
            }
        }

        CachingViewHolder CreateViewHolderDelegate(ViewGroup recyclerView, int cellLayoutId)
        {
            // attachToRoot is false because the RecyclerView attaches item views itself.
            return new CachingViewHolder(LayoutInflater.Inflate(cellLayoutId, recyclerView, false)!);
        }

        int GetItemViewTypeDelegate(int position)
        {
            var cellModel = ViewModel.Subscriptions[position];
            // Every position returns the same layout id, which the adapter passes to
            // CreateViewHolderDelegate as cellLayoutId to inflate.
            return Resource.Layout.subscription_list_item;
        }

        void OnBindSubscription(CachingViewHolder viewHolder, SubscriptionItemViewModel item, int position, CompositeDisposable disposable)
        {
            BindDefaultListItem(viewHolder, item, position, disposable);
        }

        void BindDefaultListItem(CachingViewHolder viewHolder, SubscriptionItemViewModel item, int position, CompositeDisposable disposable)
        {
            var textView = viewHolder.FindCachedView<TextView>(Resource.Id.subscription_title)!;
            var subSwitch = viewHolder.FindCachedView<Switch>(Resource.Id.sub_switch)!;

            textView.Text = item.SubscriptionTitle;

            // Both bindings go into the row's disposable, so disposing it stops this item from
            // driving the switch; the switch is disabled whenever the screen is locked.
            new EBind.EBinding()
            {
                { () => subSwitch.Checked == item.Enabled},
                { () => subSwitch.Enabled == !ViewModel.IsLocked}
            }
            .AddTo(disposable);

            // The handler is wrapped so disposing the row's set removes it from CheckedChange, and
            // a recycled holder stops reporting toggles for the item it showed before.
            subSwitch.CheckedChange += new EBind.DisposableDelegate<EventHandler<CompoundButton.CheckedChangeEventArgs>>(
                (object? sender, CompoundButton.CheckedChangeEventArgs args) =>
                {
                    ViewModel.OnSwitchSubscription(item, args.IsChecked);
                },
                d => subSwitch.CheckedChange -= d).AddTo(disposable);
        }

        private void GoToSettings()
        {
            // Opens the system notification settings screen; NewTask is added so the settings
            // activity starts in its own task, and the extras identify this app by its package
            // name.
            Intent intent = new Intent("android.settings.APP_NOTIFICATION_SETTINGS");
            intent.AddFlags(ActivityFlags.NewTask);
            intent.PutExtra("android.provider.extra.APP_PACKAGE", Context!.PackageName);
            intent.PutExtra("android.provider.extra.CHANNEL_ID", Context.ApplicationInfo!.Uid);
            StartActivity(intent);
        }
    }
}
