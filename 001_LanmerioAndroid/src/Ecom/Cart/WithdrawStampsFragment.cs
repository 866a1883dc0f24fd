/*
 * Shows a full-screen bottom sheet that asks whether to apply collected stamps, listing the
 * affected products. The view model is built from the fragment's navigation token. Once the view
 * exists, the fragment fetches its widgets, fills them with view model text, then wires the
 * buttons and the product list. The view model's close command dismisses the sheet.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Widget;
using AndroidX.Core.Content;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.Cart;
using Microsoft.Maui.Devices;
using Android.Graphics;
using Google.Android.Material.Button;
using AndroidX.RecyclerView.Widget;

namespace Lanmerio.Android.Ecom.Cart
{
    sealed class WithdrawStampsFragment : BaseBottomSheetDialogFragment<StampsWithdrawViewModel.StampsWithdrawProductsViewModel>
    {
        TextView _title;
        TextView _collectedStamps;
        TextView _descripion;
        MaterialButton _continueButton;
        MaterialButton _dontApplyButton;
        RecyclerView _productsRecyclerView;
        ObservableRecyclerAdapter<StampsWithdrawViewModel.StampsWithdrawProductItemViewModel, CachingViewHolder> _productsAdapter;

        /// <summary>
        /// Upper bound on visible product rows; the list is sized to at most this many, even when
        /// the screen has room for more.
        /// </summary>
        int MaxRows => 3;

        /// <summary>
        /// The base receives a factory, so the view model is created from whatever navigation token
        /// the fragment holds.
        /// </summary>
        public WithdrawStampsFragment(Func<BrokerToken, StampsWithdrawViewModel.StampsWithdrawProductsViewModel> newViewModel) : base(thisFragment =>
            newViewModel(thisFragment.RequireNavToken()))
        {
        }

        protected override int LayoutId => Resource.Layout.fragment_withdraw_stamps_products;
        public override int Theme => Resource.Style.FullScreenBottomSheetTheme;

        public override void OnViewCreated(global::Android.Views.View view, global::Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Must run first: SetValues and DoBind read the fields assigned here.
            InitializeViews();
            SetValues();
            DoBind();
        }

        void InitializeViews()
        {
            _title = View.RequireView<TextView>(Resource.Id.WithdrawStampsVIewTitle);
            _descripion = View.RequireView<TextView>(Resource.Id.WithdrawStampsDetails);
            _collectedStamps = View.RequireView<TextView>(Resource.Id.WithdrawStampsCollectedStamps);
            _continueButton = View.RequireView<MaterialButton>(Resource.Id.WithdrawStampsContinueButton);
            _dontApplyButton = View.RequireView<MaterialButton>(Resource.Id.WithdrawStampsDontApplyButton);
            _productsRecyclerView = View.FindViewById<RecyclerView>(Resource.Id.WithdrawStampsProductsRecyclerView);

            // Whenever the view model emits a close, the sheet is dismissed, whichever button led
            // to it.
            ViewModel.CloseCommand.SafeSubscribe(_ => Dismiss(), this);
        }

        void SetValues()
        {
            _title.Text = ViewModel.ScreenTitle;
            // The collected-stamps label is styled with the theme's accent colour rather than
            // assigned as plain text.
            _collectedStamps.AddLinkedText(ViewModel.CollectedStampsLabel, new Color(ContextCompat.GetColor(Context!, Resource.Color.textAccentColor)));
            _descripion.Text = ViewModel.DetailsLabel;
            _continueButton.Text = ViewModel.ApplyButtonText;
            _dontApplyButton.Text = ViewModel.DontApplyButtonText;
        }

        void DoBind()
        {
            // Both buttons forward clicks to the view model, which decides the outcome; the
            // binding is tied to the view lifecycle, not the fragment's.
            var binding = new EBind.EBinding()
                .Add(_dontApplyButton, nameof(_dontApplyButton.Click), ViewModel.OnNoTapped)
                .Add(_continueButton, nameof(_dontApplyButton.Click), ViewModel.OnYesTapped);
            binding.AutoDisposeOnDestroy(ViewLifecycleOwner);

            _productsAdapter = new ObservableRecyclerAdapter<StampsWithdrawViewModel.StampsWithdrawProductItemViewModel, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.cell_stamps_withdraw_product,
                BindViewHolderDelegate = BindProduct,
                DataSource = ViewModel.Products
            };
            // The list height is fixed up front. If 95% of the display comes to 760 dp,
            // subtracting 340 dp for the surrounding content leaves 420 dp. At 120 dp a row, 420 /
            // 120 = 3.5, truncated to 3. The result is then capped by MaxRows and the product
            // count, so 2 products give 240 dp.
            var oneItemHeightDp = 120;
            var displayHeightDp = Converter.PxToDp((float)DeviceDisplay.MainDisplayInfo.Height) * 0.95;
            var headerHeightDp = displayHeightDp - 340;
            var maxRowsBySpace = (int)Math.Truncate(headerHeightDp / oneItemHeightDp);
            var rowCount = Math.Min(Math.Min(MaxRows, maxRowsBySpace), ViewModel.Products.Count);
            var newHeight = rowCount * Converter.DpToPx(oneItemHeightDp);
            _productsRecyclerView.LayoutParameters!.Height = newHeight;
            // The adapter is attached only after the height is set, so the first layout already
            // uses the capped size.
            _productsRecyclerView.SetAdapter(_productsAdapter);
        }

        void BindProduct(CachingViewHolder viewHolder, StampsWithdrawViewModel.StampsWithdrawProductItemViewModel item, int index, CompositeDisposable disposable)
        {
            var spacer = viewHolder.RequireCachedView<global::Android.Views.View>(Resource.Id.WithdrawStampsItemSpacer);
            var productPhoto = viewHolder.FindCachedView<ImageView>(Resource.Id.WithdrawStampsItemProductImageView);
            var productTitle = viewHolder.FindCachedView<TextView>(Resource.Id.WithdrawStampsVIewTitle);
            var productPrice = viewHolder.FindCachedView<TextView>(Resource.Id.WithdrawStampsItemNewPriceTextView);
            var productOldPrice = viewHolder.FindCachedView<TextView>(Resource.Id.WithdrawStampsItemOldPriceTextView);

            // The first row has no spacer, so gaps appear only between products.
            spacer.Visibility = index == 0 ? global::Android.Views.ViewStates.Gone : global::Android.Views.ViewStates.Visible;

            productTitle.Text = item.Title;
            productPrice.Text = item.Price;
            productOldPrice.Visibility = item.HasOldPrice.ToVisibility();
            // The old price text is filled only when present; otherwise the view is hidden by the
            // line above.
            if(item.HasOldPrice)
                productOldPrice.Text = item.OldPrice;
            productPhoto.FromUrl(item.ImageUrl);
        }
    }
}
