/*
 * Shows recommendation sections as a vertical list and reports show-all taps, product taps and row
 * views to the view model. Each row holds a title, a show-all button and a horizontal list of
 * products. Setup has to run before rows bind, because binding reads the view model, the metrics
 * screen model and the visibility notifier that Setup stores. The notifier turns a row's view into
 * a stream of on-screen flags, and SetupWithScrollView and SetupWithRecyclerView build it from the
 * scroll events of the surrounding container. HideWhenEmpty separately ties the block's visibility
 * to whether the view model has items.
 */
using System.Linq;
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Catalog;
using Lanmerio.Android.Common;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Analytics.YandexAppMetrica;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using Lanmerio.Common.Recommendations.ViewModels;
using Lanmerio.Common.Extensions;
using ProductItemViewHolder = Lanmerio.Android.Catalog.ProductItemViewHolder;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using EBind;

namespace Lanmerio.Android.Recommendations
{
    [Register("lanmerio.RecommendationsView")]
    public class RecommendationsView : FrameLayout 
    {
        private RecyclerView _recyclerView;

        private RecommendationsViewModel _viewModel;

        private IYandexMetricaScreenViewModel _screenViewModel;
        
        private Func<View, IObservable<bool>> _notifier;

        /// <summary>
        /// Runtime constructor that wraps an existing Java object; unlike the others, it does not
        /// inflate the layout.
        /// </summary>
        protected RecommendationsView(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public RecommendationsView(Context context) : base(context)
        {
            Initialize(context);
        }

        public RecommendationsView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context, attrs);
        }

        public RecommendationsView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize(context, attrs, defStyleAttr);
        }

        public RecommendationsView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize(context, attrs, defStyleAttr, defStyleRes);
        }

        private void Initialize(Context context, IAttributeSet attrs = null, int defStyleAttr = 0, int defStyleRes = 0)
        {
            this.SetClipChildren(false);
            this.SetClipToPadding(false);
            
            // Inflates into this view and keeps the inner RecyclerView that Setup fills with
            // section rows.
            var view = View.Inflate(context, Resource.Layout.recommendations_view, this);
            _recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);
        }

        public void Setup(IYandexMetricaScreenViewModel screenViewModel, RecommendationsViewModel viewModel, ILifecycleOwner owner, Func<View, IObservable<bool>> notifier)
        {
            _screenViewModel = screenViewModel;
            _viewModel = viewModel;
            _notifier = notifier;

            // Each entry of viewModel.Sections becomes one row, bound by BindRecommendation.
            var adapter = new ObservableRecyclerAdapter<SectionItemViewModel, CachingViewHolder>
                {
                    CellLayoutId = Resource.Layout.item_recommendation_section,
                    DataSource = viewModel.Sections,
                    BindViewHolderDelegate = BindRecommendation
                };
            // The disposable returned by DisposeViewHolders is tied to the owner's destruction.
            adapter.DisposeViewHolders()
                .AutoDisposeOnDestroy(owner);

            _recyclerView.SetAdapter(adapter);

            _recyclerView.AddItemDecoration(new VerticalSpaceItemDecoration(22, true));

        }

        /// <summary>
        /// Rows inside a scroll view count as seen while they are on screen as it scrolls.
        /// </summary>
        public void SetupWithScrollView(IYandexMetricaScreenViewModel screenViewModel, RecommendationsViewModel viewModel, ILifecycleOwner owner, AndroidX.Core.Widget.NestedScrollView scrollView)
        {
            // Each scroll change becomes a Unit tick. Subscribing attaches a handler and disposing
            // detaches it, so every row subscription adds its own handler.
            var scrolls = Observable.FromEventPattern<AndroidX.Core.Widget.NestedScrollView.ScrollChangeEventArgs>(
                    h => scrollView.ScrollChange += h,
                    h => scrollView.ScrollChange -= h)
                .Select(_ => System.Reactive.Unit.Default);
            // Setup receives a notifier that rechecks a row's visibility on every tick of this
            // scroll stream.
            Setup(screenViewModel, viewModel, owner, view => VisibleWhileScrolling(view, scrolls));
        }

        /// <summary>
        /// Rows below a product list count as seen while they are on screen as the list scrolls.
        /// </summary>
        public void SetupWithRecyclerView(IYandexMetricaScreenViewModel screenViewModel, RecommendationsViewModel viewModel, ILifecycleOwner owner, RecyclerView recyclerView)
        {
            // Observable.Create registers a fresh ScrollListener for each subscriber and removes
            // it when that subscription is disposed.
            var scrolls = Observable.Create<System.Reactive.Unit>(observer =>
            {
                var listener = new ScrollListener(() => observer.OnNext(System.Reactive.Unit.Default));
                recyclerView.AddOnScrollListener(listener);
                return Disposable.Create(() => recyclerView.RemoveOnScrollListener(listener));
            });
            Setup(screenViewModel, viewModel, owner, view => VisibleWhileScrolling(view, scrolls));
        }

        /// <summary>
        /// The block is shown only while it has sections.
        /// </summary>
        public void HideWhenEmpty(RecommendationsViewModel viewModel, ILifecycleOwner owner)
        {
            // StartWith applies the visibility once at subscription, and each later change to
            // Sections re-evaluates HasItems. SafeSubscribe ties the subscription to the owner.
            Observable.FromEventPattern<System.Collections.Specialized.NotifyCollectionChangedEventHandler, System.Collections.Specialized.NotifyCollectionChangedEventArgs>(
                    h => viewModel.Sections.CollectionChanged += h,
                    h => viewModel.Sections.CollectionChanged -= h)
                .Select(_ => System.Reactive.Unit.Default)
                .StartWith(System.Reactive.Unit.Default)
                .SafeSubscribe(_ => Visibility = Converter.BoolToVisible(viewModel.HasItems), owner);
        }

        /// <summary>
        /// StartWith checks visibility at once, without waiting for a scroll, and
        /// GetGlobalVisibleRect is true when any part of the view is on screen.
        /// </summary>
        private static IObservable<bool> VisibleWhileScrolling(View view, IObservable<System.Reactive.Unit> scrolls) =>
            scrolls
                .StartWith(System.Reactive.Unit.Default)
                .Select(_ => view.GetGlobalVisibleRect(new global::Android.Graphics.Rect()));

        /// <summary>
        /// Turns RecyclerView scroll callbacks into a plain action and ignores the scroll deltas.
        /// </summary>
        private sealed class ScrollListener : RecyclerView.OnScrollListener
        {
            private readonly Action _scrolled;

            public ScrollListener(Action scrolled) => _scrolled = scrolled;

            public override void OnScrolled(RecyclerView recyclerView, int dx, int dy) => _scrolled();
        }

        private void BindRecommendation(CachingViewHolder viewHolder, SectionItemViewModel itemViewModel, int position, CompositeDisposable disposables)
        {
            var titleTv = viewHolder.FindCachedView<TextView>(Resource.Id.titleTextView);
            var showAllButton = viewHolder.FindCachedView<ViewGroup>(Resource.Id.showAllButton);

            // The show-all button appears only when both ShowAllButton and ShowShevronButton are
            // set.
            showAllButton.Visibility = (itemViewModel.ShowAllButton && itemViewModel.ShowShevronButton).ToInvisibleVisibility();

            titleTv.Text = itemViewModel.Title;

            // The handler is wrapped so that disposing this bind's disposables removes it, which
            // keeps a recycled button from acting for an earlier section.
            showAllButton.Click += new DisposableDelegate<EventHandler>((_, args) =>
            {
                _viewModel.ShowAll(itemViewModel);
            }, h => showAllButton.Click -= h).AddTo(disposables);

            
            var recyclerView = viewHolder.FindCachedView<RecyclerView>(Resource.Id.rowRecyclerView);

            // A recycled holder already carries an adapter from an earlier bind, so only the data
            // source, bind delegate and click callback are replaced below.
            var adapter = recyclerView.GetAdapter() as ObservableRecyclerAdapter<ProductItemViewModel, ProductItemViewHolder>;

            // On a holder's first bind, the product adapter is created and the divider is added
            // once, so later rebinds do not stack decorations.
            if (adapter == null)
            {
                adapter = new ObservableRecyclerAdapter<ProductItemViewModel, ProductItemViewHolder>()
                {
                    CellLayoutId = Resource.Layout.item_custom_recommendation,
                    BindViewHolderDelegate = (holder, model, positions, disposabless) =>
                    {
                        // The captured itemViewModel belongs to the first bind of this holder;
                        // the delegate is reassigned on every bind below so BindProduct reads
                        // Preview.Count and ShowAllButton from the current section.
                        BindProduct(holder, _screenViewModel, model, positions, disposabless, itemViewModel);
                    }
                };
                adapter.DisposeViewHolders().AddTo(disposables);

                recyclerView.SetAdapter(adapter);

                var recyclerViewDivider = new RecyclerViewDivider()
                {
                    Offset = Converter.DpToPx(8)
                };

                recyclerView.AddItemDecoration(recyclerViewDivider);
            }

            adapter.BindViewHolderDelegate = (holder, model, positions, disposabless) =>
            {
                BindProduct(holder, _screenViewModel, model, positions, disposabless, itemViewModel);
            };

            // With the show-all card, the last preview item is appended a second time to make room
            // for an extra cell. For example, three previews give four items, and BindProduct
            // turns position 3 into the see-all card.
            if (itemViewModel.ShowAllButton)
            {
                var products = itemViewModel.Preview.ToList();
                products.Add(itemViewModel.Preview.Last());
                adapter.DataSource = products;
            }
            else
            {
                adapter.DataSource = itemViewModel.Preview;
            }

            // Reassigned on each bind so that taps report the section currently bound.
            adapter.ClickCallback = (holder, model, pos) => { _viewModel.Clicked(itemViewModel, model); };

            // Post defers the subscription until after this bind returns, so the first visibility
            // check from StartWith runs after the current layout work instead of during binding.
            Post(() =>
            {
                // DistinctUntilChanged and Where keep only changes to visible, so each appearance
                // gives one true. Debounce(2000) passes that value on once no newer appearance
                // arrives within its window, and Viewed then fires for the section. The
                // subscription goes into this bind's disposables.
                _notifier?.Invoke(viewHolder.ItemView)
                    .DistinctUntilChanged()
                    .Where(x => x)
                    .Debounce(2000)
                    .SafeSubscribe(_ =>
                    {
                        _viewModel.Viewed(itemViewModel);
                    }, disposables);
            }); 
        }

        private void BindProduct(ProductItemViewHolder vh, IYandexMetricaScreenViewModel screenViewModel, ProductItemViewModel vm, int position,
            CompositeDisposable disposables, SectionItemViewModel sectionItemViewModel)
        {
            var seeAllButton = vh.FindCachedView<CardView>(Resource.Id.seeAllButton);
            var productContainer = vh.FindCachedView<ConstraintLayout>(Resource.Id.productContainer);

            // Both visibilities are reset first, because a recycled holder may have shown the
            // see-all card before.
            seeAllButton.Visibility = ViewStates.Gone;
            productContainer.Visibility = ViewStates.Visible;
            
            // A position equals Preview.Count only for the cell appended when ShowAllButton is
            // set; every other position is a real product.
            if (position == sectionItemViewModel.Preview.Count && sectionItemViewModel.ShowAllButton)
            {
                seeAllButton.Visibility = ViewStates.Visible;
                productContainer.Visibility = ViewStates.Gone;;
                // The click binding joins this bind's disposables, so it is released along with
                // them.
                new EBinding {
                        EqualityFlag.Reference,
                        { seeAllButton, nameof(seeAllButton.Click), () =>
                        {
                            _viewModel.ShowAll(sectionItemViewModel);
                        } }
                       
                    }
                    .AddTo(disposables);
                
            }
            else
            {
                // The view's Context has to be a FragmentActivity, and the holder gets its
                // fragment manager before BindData.
                vh.AddFragmentManager(((AndroidX.Fragment.App.FragmentActivity)Context).SupportFragmentManager);
                // Binds the product cell and passes the quantity dialog command from the
                // recommendations view model.
                vh.BindData(screenViewModel, vm, disposables, _viewModel.ShowQtyDialogCommand);
            }
        }
    }
}
