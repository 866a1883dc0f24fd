/*
 * Shows a list of products to be replaced, each row carrying a nested list of recommended
 * products, and turns view-model commands into fragment navigation. OnCreate subscribes to the
 * navigate and go-back commands for the fragment's whole life, while OnViewCreated wires the
 * views, bindings and outer adapter for each view instance. Each outer row creates its nested
 * adapter once and swaps its data source on later binds. Navigating hides this fragment and adds
 * the product list on the back stack, so popping returns here.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android;
using Lanmerio.Android.Base;
using Lanmerio.Android.Catalog;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using EBind;
using VisibilitySwitch;

namespace Lanmerio.Android.Ecom.Cart
{
    internal class ProductsReplacementFragment : BaseToolbarFragment<ProductsReplacementViewModel>
    {
        protected override int LayoutId => Resource.Layout.fragment_products_replacement;

        protected override bool HasNavigationButton()
        {
            return true;
        }

        /// <summary>
        /// The base class calls this factory with the fragment itself, which reads the navigation
        /// parameter from it and passes it to newViewModel.
        /// </summary>
        public ProductsReplacementFragment(Func<ProductsReplacementViewModel.Parameter, ProductsReplacementViewModel> newViewModel)
            : base(thisFragment => newViewModel(thisFragment.RequireNavParam<ProductsReplacementViewModel.Parameter>())) { }

        public override void OnCreate(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Commands are subscribed here rather than in OnViewCreated and disposed on the
            // fragment's OnDestroy, so they outlive any single view instance; ObserveOn moves the
            // handlers onto the main thread, where the fragment transactions run.
            ViewModel.NavigateToListCommand
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(Navigate)
                .AutoDispose(this, global::AndroidX.Lifecycle.Lifecycle.Event.OnDestroy);

            ViewModel.GoBackCommand
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(GoBack)
                .AutoDispose(this, global::AndroidX.Lifecycle.Lifecycle.Event.OnDestroy);
        }

        public override void OnViewCreated(global::Android.Views.View view, global::Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            this.ToolbarTitle = ViewModel.Title;

            var toolbarCount = view.FindViewById<global::Android.Widget.TextView>(Resource.Id.toolbar_count);

            var contentPanel = view.FindViewById<global::Android.Widget.LinearLayout>(Resource.Id.content_panel);
            var errorPanel = view.FindViewById<global::Android.Widget.FrameLayout>(Resource.Id.error_panel);
            var errorTitle = view.FindViewById<global::Android.Widget.TextView>(Resource.Id.error_title);
            var errorMessage = view.FindViewById<global::Android.Widget.TextView>(Resource.Id.error_message);
            var retryButton = view.FindViewById<global::Android.Widget.Button>(Resource.Id.retry_button);
            var lpCardButton = errorPanel.RequireView<global::Android.Widget.Button>(Resource.Id.lp_card_button);

            var list = view.FindViewById<RecyclerView>(Resource.Id.list);

            // Error and Empty both show the same error panel; only the bound title and message
            // texts tell them apart.
            var viewSwitch = new VisibilitySwitch<VisualState>(ViewModel.State)
            {
                { VisualState.Content, contentPanel },
                { VisualState.Error, errorPanel },
                { VisualState.Empty, errorPanel }
            };

            // These bindings and click handlers belong to this view instance and are disposed on
            // its OnDestroy, so a recreated view gets fresh ones.
            new EBinding()
            {
                { () => viewSwitch.SwitchState(ViewModel.State) },
                { () => errorTitle.Text == ViewModel.ErrorTitle },
                { () => errorMessage.Text == ViewModel.ErrorMessage },
                { retryButton, nameof(global::Android.Widget.Button.Click), ViewModel.Retry },
                { lpCardButton, nameof(global::Android.Widget.Button.Click), () => Show<LoyaltyCardPdf417PortraitFragment>() },
                { () => toolbarCount.Text == ViewModel.ItemCount },
            }.AutoDispose(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);

            var adapter = new ObservableRecyclerAdapter<ProductReplacementItemViewModel, CachingViewHolder> {
                DataSource = ViewModel.Items,
                BindViewHolderDelegate = BindReplacement,
                CellLayoutId = Resource.Layout.cell_replacement
            };

            list.HasFixedSize = true;
            list.SetAdapter(adapter);

            // Disposal of the adapter's view holders is tied to the view's OnDestroy as well.
            adapter.DisposeViewHolders().AutoDispose(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);
        }

        /// <summary>
        /// Binds one replacement row: text and image are set directly, click handlers go into the
        /// row's disposables so they are released with that binding, and the nested recommendations
        /// list is reused across rebinds.
        /// </summary>
        private void BindReplacement(Lanmerio.Android.Base.CachingViewHolder viewHolder, ProductReplacementItemViewModel item, int position, System.Reactive.Disposables.CompositeDisposable disposables)
        {
            var icon = viewHolder.FindCachedView<global::Android.Widget.ImageView>(Resource.Id.icon);
            var name = viewHolder.FindCachedView<global::Android.Widget.TextView>(Resource.Id.name);
            var subheader = viewHolder.FindCachedView<global::Android.Widget.TextView>(Resource.Id.subheader);
            var removeButton = viewHolder.FindCachedView<global::Android.Widget.TextView>(Resource.Id.remove);
            var addButton = viewHolder.FindCachedView<global::Android.Widget.TextView>(Resource.Id.add);
            var list = viewHolder.FindCachedView<RecyclerView>(Resource.Id.list);

            icon.FromUrlDownsample(item.ImageUrl);
            name.Text = item.Name;
            subheader.Text = item.Subheader;

            new EBinding()
            {
                { removeButton, nameof(global::Android.Widget.Button.Click), () => ViewModel.Delete(item) },
                { addButton, nameof(global::Android.Widget.Button.Click), () => ViewModel.ShowRecommended(item) }
            }.AddTo(disposables);

            // A recycled holder already carries its nested adapter; creating the adapter and
            // adding the divider only when none exists keeps a rebind from stacking a second
            // decoration, so later binds just swap DataSource.
            var adapter = list.GetAdapter() as ObservableRecyclerAdapter<ProductItemViewModel, CachingViewHolder>;
            if (adapter == null)
            {
                adapter = new ObservableRecyclerAdapter<ProductItemViewModel, CachingViewHolder>
                {
                    CellLayoutId = Resource.Layout.cell_product,
                    BindViewHolderDelegate = BindProducts
                };

                list.HasFixedSize = true;
                list.SetAdapter(adapter);

                // MarginStart stays at 0 here, so the first recommendation gets no extra left
                // padding, and each one gets 8 dp, converted to pixels, on its right.
                list.AddItemDecoration(new DeliveryDateDivider
                {
                    Offset = Converter.DpToPx(8f)
                });
            }

            adapter.DataSource = item.Recommendations;
        }

        void BindProducts(CachingViewHolder viewHolder, ProductItemViewModel item, int position, CompositeDisposable disposables)
        {
            var icon = viewHolder.FindCachedView<global::Android.Widget.ImageView>(Resource.Id.icon);

            var imageUrl = item.ImageUrl;

            // Null, empty or whitespace URLs fall back to the placeholder drawable; the return
            // keeps a loaded image from being overwritten by it.
            if (!string.IsNullOrWhiteSpace(imageUrl))
            {
                icon.FromUrlDownsample(imageUrl);
                return;
            }

            icon.SetImageResource(Resource.Drawable.bg_image_empty);
        }

        /// <summary>
        /// Hide keeps this fragment and its state alive under the added list fragment, and
        /// AddToBackStack lets a back press undo both steps and show this fragment again.
        /// </summary>
        void Navigate(StaticProductListViewModel.Parameter parameter)
        {
            ParentFragmentManager
                .BeginTransaction()
                .Hide(this)
                .Add<StaticProductListFragment>(
                    this,
                    parameter.ToNavBundle()
                )
                .AddToBackStack(null)
                .Commit();
        }

        /// <summary>
        /// Pops the latest entry from the parent fragment manager's back stack; the Unit payload
        /// carries nothing.
        /// </summary>
        void GoBack(Unit unit)
        {
            ParentFragmentManager.PopBackStack();
        }
    }
}
