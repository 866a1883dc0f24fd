/*
 * Shows the user's loyalty offers as a list of banners and switches between content, loading,
 * empty and not-registered views. OnCreate subscribes to two view-model commands: one opens a
 * promotion screen, the other resolves a deeplink. OnViewCreated finds the views, sets the toolbar
 * and empty-state texts, and pairs each visual state with one view. An EBinding then keeps the
 * state switch, empty view, banner adapter and new-offers counter updated from the view model.
 * Banner rows are bound one item at a time, and a tap passes the banner back to the view model.
 */
using Lanmerio.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Controls.EmptyView;
using Lanmerio.Android.Deeplinks;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.Promotions;
using Lanmerio.Common.Home;
using Lanmerio.Common.LoyaltyProgram;
using Lanmerio.Common.Promotions;
using EBind;
using VisibilitySwitch;

namespace Lanmerio.Android.LoyaltyProgram
{
    class MyOffersFragment : BaseToolbarFragment<MyOffersViewModel>
    {
        /// <summary>
        /// Used only when the view model raises OpenDeeplinkCommand, with this fragment passed as
        /// the navigation context.
        /// </summary>
        readonly IDeeplinkManager _deeplinkManager;

        RecyclerView _bannersList;

        protected override int LayoutId => Resource.Layout.fragment_my_offers;

        protected override bool HasNavigationButton() => true;

        public MyOffersFragment(
            Func<Fragment, MyOffersViewModel> newViewModel,            
            IDeeplinkManager deeplinkManager) : base(newViewModel)
        {            
            _deeplinkManager = deeplinkManager;
        }

        #region Внутренняя реализация

        /// <summary>
        /// Subscriptions are made here rather than in OnViewCreated, so they are set up once per
        /// fragment instance and not again each time the view is recreated.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ViewModel
                .OpenPromotionDetailsCommand
                .SafeSubscribe(OpenPromotion, this);

            ViewModel
                .OpenDeeplinkCommand
                .SafeSubscribe(link => ViewModel.RunTask(_deeplinkManager.ResolveDeeplink(this, link)), this);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var toolbar = view.FindViewById<Toolbar>(Resource.Id.toolbar);
            var header = view.FindViewById(Resource.Id.header);
            var viewBanners = view.FindViewById(Resource.Id.viewBanners);
            var emptyView = view.FindViewById<AisEmptyView>(Resource.Id.empty_view);

            var emptyTitle = view.FindViewById<TextView>(Resource.Id.empty_title);
            var emptyDescription = view.FindViewById<TextView>(Resource.Id.empty_description);
            var wantToJoin = view.FindViewById(Resource.Id.wantToJoin);
            // The subscribe button is looked up inside the wantToJoin panel, which is the view
            // used for the NotRegistered state.
            var subscribe = wantToJoin.RequireView<Button>(Resource.Id.subscribe);

            var offersCounter = view.FindViewById<ConstraintLayout>(Resource.Id.offersCounter);
            var offersCounterText = view.FindViewById<TextView>(Resource.Id.offersCounterText);

            _bannersList = view.FindViewById<RecyclerView>(Resource.Id.banners_list);

            (Activity as AppCompatActivity)?.SetSupportActionBar(toolbar);
            ToolbarTitle = ViewModel.Title;

            emptyTitle.Text = ViewModel.EmptyTitle;
            emptyDescription.Text = ViewModel.EmptyDescription;

            // Loading is paired with viewBanners rather than with the list, so the list view
            // belongs only to the Content state.
            var viewSwitch = new VisibilitySwitch<MyOffersViewModel.VisualState>(ViewModel.State);

            viewSwitch
                .Add(MyOffersViewModel.VisualState.Content, _bannersList)
                .Add(MyOffersViewModel.VisualState.Loading, viewBanners)
                .Add(MyOffersViewModel.VisualState.Empty, emptyView)
                .Add(MyOffersViewModel.VisualState.NotRegistered, wantToJoin);

            // The binding is disposed with ViewLifecycleOwner, so it ends when the view is
            // destroyed even if the fragment stays on the back stack.
            new EBinding()
                .Add(() => viewSwitch.State == ViewModel.State)
                .Add(() => emptyView.Visibility == Converter.BoolToVisible(ViewModel.State == MyOffersViewModel.VisualState.Empty))
                .Add(() => SetupBannersList(ViewModel.BannerList))
                .Add(() => offersCounter.Visibility == Converter.BoolToVisible(!string.IsNullOrEmpty(ViewModel.NewOffersCountText)))
                .Add(() => offersCounterText.Text == ViewModel.NewOffersCountText)
                .Add(subscribe, nameof(subscribe.Click), () => this.Show<LoyaltyCardPdf417PortraitFragment>())
                .AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        /// <summary>
        /// Each call replaces the adapter. The same list instance becomes the DataSource, and click
        /// handling is routed to OnBannerClicked.
        /// </summary>
        void SetupBannersList(IReadOnlyList<BannerItemViewModel> banners)
        {
            var adapter = new ObservableRecyclerAdapter<BannerItemViewModel, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.item_banner_full,
                DataSource = banners,
                BindViewHolderDelegate = OnBindBannerInList,
                ClickCallback = OnBannerClicked
            };
            _bannersList.SetAdapter(adapter);
        }

        void OnBannerClicked(CachingViewHolder vh, BannerItemViewModel vm, int pos)
        {
            ViewModel.OnBannerClicked(vm);
        }

        /// <summary>
        /// The row's EBinding is added to the disposable supplied for this bind, so its lifetime
        /// follows that row binding.
        /// </summary>
        void OnBindBannerInList(CachingViewHolder holder,
            BannerItemViewModel entry,
            int position, CompositeDisposable disposable)
        {
            var imgBanner = holder.FindCachedView<ImageView>(Resource.Id.imgBanner);
            imgBanner.FromUrl(entry.ImageUrl, false);

            var txtBannerName = holder.FindCachedView<TextView>(Resource.Id.txtBannerName);
            txtBannerName.SetText(entry.Name, TextView.BufferType.Normal);

            var txtBannerDate = holder.FindCachedView<TextView>(Resource.Id.txtBannerDate);
            txtBannerDate.SetText(entry.TimePeriod, TextView.BufferType.Normal);

            var indicator = holder.FindCachedView<FrameLayout>(Resource.Id.offersCounter);
            // The visibility is set immediately and then bound, so an unviewed entry shows the
            // indicator at once and hides it after IsViewed changes.
            indicator.Visibility = Converter.BoolToVisible(!entry.IsViewed);

            new EBinding()
                .Add(() => indicator.Visibility == Converter.BoolToVisible(!entry.IsViewed))
                .AddTo(disposable);
        }

        /// <summary>
        /// This fragment is hidden rather than removed, and the transaction is put on the back
        /// stack, so Back returns to this list with its state intact.
        /// </summary>
        void OpenPromotion(PromotionViewModel.Parameter parameter)
        {
            ParentFragmentManager
                .BeginTransaction()
                .Hide(this)
                .Add<PromotionFragment>(this, parameter.ToNavBundle())
                .AddToBackStack(null)
                .Commit();
        }

        #endregion
    }
}
