/*
 * Shows a scrolling list of sales and news entries from SalesAndNewsViewModel, along with a
 * loading bar and an empty-or-error view. OnCreate subscribes to the view model's commands for
 * opening a promotion screen or resolving a deeplink. OnViewCreated looks up the views, builds the
 * list adapter and binds view-model properties to them for the lifetime of the view. Taps on a
 * list cell are passed back to the view model through OnSalesOrNewsClicked.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Deeplinks;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Deeplinks;
using Lanmerio.Common.Profile.SalesAndNews;
using AsyncAwaitBestPractices;
using EBind;
using VisibilitySwitch;

namespace Lanmerio.Android.Profile.SalesAndNews
{
    internal class SalesAndNewsFragment : BaseToolbarFragment<SalesAndNewsViewModel>
    {
        private RecyclerView _salesAndNewsList;
        /// <summary>
        /// Supplied through the constructor and used only by the OpenDeeplinkCommand subscription.
        /// </summary>
        private readonly IDeeplinkManager _deeplinkManager;
        /// <summary>
        /// Created in OnViewCreated, so SetupBannersList and the cell bind and click delegates can
        /// only run once a view exists.
        /// </summary>
        private ObservableRecyclerAdapter<SalesAndNewsItemViewModel, CachingViewHolder> salesAndNewsListAdapter;

        protected override int LayoutId => Resource.Layout.fragment_sales_and_news;

        protected override bool HasNavigationButton()
        {
            return true;
        }

        public SalesAndNewsFragment(Func<Fragment, SalesAndNewsViewModel> newViewModel, IDeeplinkManager deeplinkManager) : base(newViewModel)
        {
            _deeplinkManager = deeplinkManager;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // These subscriptions are made in OnCreate, which runs once per fragment instance, so
            // they are not repeated when the view is recreated; the fragment is passed as the
            // subscription's owner.
            ViewModel.OpenPromotionCommand.SafeSubscribe(p =>
            {
                NavigateTo<Promotions.PromotionFragment, global::Lanmerio.Common.Promotions.PromotionViewModel.Parameter>(p);
            }, this);

            ViewModel.OpenDeeplinkCommand.SafeSubscribe((link) =>
            {
                // The resolve task is not awaited; SafeFireAndForget starts it without blocking
                // the command callback.
                _deeplinkManager.ResolveDeeplink(this, link).SafeFireAndForget();
            }, this);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            AndroidX.AppCompat.Widget.Toolbar toolbar = view.RequireView<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.navigation_toolbar);

            var contentLoadingBar = view.RequireView<View>(Resource.Id.content_loading_bar);

            View emptyOrErrorView = view.RequireView<View>(Resource.Id.empty_or_error_view);
            TextView description = view.RequireView<TextView>(Resource.Id.no_new_offers_notification);

            TextView offersCounter = view.RequireView<TextView>(Resource.Id.new_offers_counter_text);

            _salesAndNewsList = view.RequireView<RecyclerView>(Resource.Id.sales_and_news_list);

            salesAndNewsListAdapter = new ObservableRecyclerAdapter<SalesAndNewsItemViewModel, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.cell_sales_and_news,
                BindViewHolderDelegate = OnBindSalesAndNewsInList,
                ClickCallback = OnSalesAndNewsClicked,
            };
            _salesAndNewsList.SetAdapter(salesAndNewsListAdapter);

            ToolbarTitle = ViewModel.Title;

            description.Text = ViewModel.ErrorOrEmptyDescription;

            // Maps each VisualState to the view that represents it: the list for DidLoaded, the
            // loading bar for Loading and the empty-or-error view for Error.
            var viewSwitch = new VisibilitySwitch<SalesAndNewsViewModel.VisualState>(ViewModel.State)
            {
                {
                    SalesAndNewsViewModel.VisualState.DidLoaded,
                    _salesAndNewsList
                },

                {
                    SalesAndNewsViewModel.VisualState.Loading,
                    contentLoadingBar
                },

                {
                    SalesAndNewsViewModel.VisualState.Error,
                    emptyOrErrorView
                }
            };

            // Each entry keeps its left side in step with the view-model expression. The
            // empty-or-error view's visibility is set both here, from HasSalesAndNews, and by
            // viewSwitch. The bindings are disposed with the view lifecycle, so a recreated view
            // gets a fresh set.
            new EBinding
            {
                {
                    () => viewSwitch.State == ViewModel.State
                },

                {
                    () => emptyOrErrorView.Visibility == (ViewModel.HasSalesAndNews == false).ToVisibility()
                },

                {
                    () => offersCounter.Text == ViewModel.NewOffersCountText
                },

                {
                    () => SetupBannersList(ViewModel.SalesAndNewsList)
                },

            }.AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        /// <summary>
        /// Runs from the binding whenever SalesAndNewsList changes; the adapter's whole DataSource
        /// is replaced with the new list.
        /// </summary>
        private void SetupBannersList(IReadOnlyList<SalesAndNewsItemViewModel> sales)
        {
            salesAndNewsListAdapter.DataSource = sales;
        }

        private void OnSalesAndNewsClicked(CachingViewHolder vh, SalesAndNewsItemViewModel vm, int pos)
        {
            // The holder and position are ignored; only the tapped item's view model is forwarded.
            ViewModel.OnSalesOrNewsClicked(vm);
        }

        /// <summary>
        /// Fills a recycled cell with the entry's image, name and description, finding the child
        /// views through the holder's cache.
        /// </summary>
        private void OnBindSalesAndNewsInList(CachingViewHolder holder, SalesAndNewsItemViewModel entry, int position, System.Reactive.Disposables.CompositeDisposable disposable)
        {
            holder.FindCachedView<ImageView>(Resource.Id.sale_image).FromUrl(entry.ImageUrl);
            holder.FindCachedView<TextView>(Resource.Id.header).Text = entry.Name;
            holder.FindCachedView<TextView>(Resource.Id.text).Text = entry.Description;
        }
    }
}
