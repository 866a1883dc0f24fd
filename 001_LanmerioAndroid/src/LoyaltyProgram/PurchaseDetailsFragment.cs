/*
 * Shows one purchase's details: store, delivery date, sum breakdown, product list and product
 * count, plus a loading view and a network-error view, one of which is shown according to the view
 * model's State. The constructor passes the base class a factory that builds the view model from
 * the fragment's navigation parameter. OnViewCreated finds the views, sets up the sum section and
 * then binds, and that order matters because the later steps read the fields filled by the first.
 * Bindings and subscriptions are handed to the view lifecycle owner. The product list adapter is
 * rebuilt each time the product collection reports a change.
 */
using System;
using System.Linq.Expressions;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Extensions;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Common.LoyaltyProgram.Models;
using Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase;
using CSharpFunctionalExtensions;
using EBind;
using Google.Android.Material.Card;

namespace Lanmerio.Android.LoyaltyProgram
{
    internal sealed class PurchaseDetailsFragment : BaseToolbarFragment<PurchaseDetailsViewModel>
    {
        private TextView _storeName;
        private TextView _storeAddress;
        private SumDetailsSectionView _sumDetailsSectionView;
        private TextView _orderQtyLabel;
        private TextView _deliveryDateLabel;
        private TextView _deliveryDateTextView;
        private View _progress;
        private LinearLayout _defaultView;
        private View _errorView;
        private TextView _errorText;
        private TextView _errorTitle;
        private ImageView _errorImage;
        private ImageView _errorCloseButton;
        
        protected override int LayoutId => Resource.Layout.fragment_purchase_details;

        protected override bool HasNavigationButton() => true;

        /// <summary>
        /// The factory receives the fragment, so RequireNavParam is read from the fragment at the
        /// point the base class builds the view model.
        /// </summary>
        public PurchaseDetailsFragment(Func<PurchaseDetailsViewModel.Parameter, PurchaseDetailsViewModel> newViewModel) : base(thisFragment => newViewModel(thisFragment.RequireNavParam<PurchaseDetailsViewModel.Parameter>()))
        {
        }
        
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            
            // InitializeViews must come first: SetValues and DoBind dereference the fields it
            // assigns and would throw on null otherwise.
            InitializeViews();
            SetValues();
            DoBind();
        }

        private void InitializeViews()
        {
            _progress = View.FindViewById(Resource.Id.loading_data_view);
            _storeName = View.FindViewById<TextView>(Resource.Id.purchase_store_name);
            _storeAddress = View.FindViewById<TextView>(Resource.Id.purchase_store_address);
            _deliveryDateLabel = View.FindViewById<TextView>(Resource.Id.purchase_delivery_date_label);
            _deliveryDateTextView = View.FindViewById<TextView>(Resource.Id.purchase_delivery_date);
            _sumDetailsSectionView = View.FindViewById<SumDetailsSectionView>(Resource.Id.purchase_details_sum_details);
            _orderQtyLabel = View.FindViewById<TextView>(Resource.Id.purchase_order_qty);
            _defaultView = View.FindViewById<LinearLayout>(Resource.Id.default_layout);
            _errorView = View.FindViewById(Resource.Id.network_error_view);
            // The error subviews are searched inside _errorView rather than the whole layout, so
            // these ids only need to be unique within the error view.
            _errorTitle = _errorView.FindViewById<TextView>(Resource.Id.error_description);
            _errorCloseButton = _errorView.FindViewById<ImageView>(Resource.Id.error_close);
            _errorText = _errorView.FindViewById<TextView>(Resource.Id.network_error_text);
            _errorImage = _errorView.FindViewById<ImageView>(Resource.Id.network_error_image);
            
            ToolbarTitle = ViewModel.Title;
        }

        private void SetValues()
        {
            // The sum section gets the fragment's ViewLifecycleOwner, so its own subscriptions
            // follow the view's lifetime rather than the fragment's.
            _sumDetailsSectionView.Setup(ViewModel.SumDetailsViewModel, ViewLifecycleOwner);
        }

        private void DoBind()
        {
            // These two labels are set once here and not bound. The product count is refreshed
            // again in the collection-change handler below.
            _deliveryDateLabel.Text = ViewModel.ReceiveDateTimeTitle;
            _orderQtyLabel.Text = ViewModel.ProductCount;
            
            // Each visual state is paired with the view shown for it. The switch starts from the
            // current State, and the binding further down keeps it in step when State changes.
            var viewSwitch = new VisibilitySwitch.VisibilitySwitch<PurchaseDetailsViewModel.VisualState>(ViewModel.State)
            {
                { PurchaseDetailsViewModel.VisualState.Full, _defaultView },
                { PurchaseDetailsViewModel.VisualState.Loading, _progress },
                { PurchaseDetailsViewModel.VisualState.NetworkError, _errorView }
            };
            
            // The error text is rendered with links, and tapped links go to ViewModel.HandleLink.
            // The returned handle is tied to the view lifecycle owner.
            _errorText
                .SetLinkedHtml(ViewModel.ConnectionErrorText, ViewModel.HandleLink)
                .AutoDisposeAllOnDestroy(ViewLifecycleOwner);
            
            _errorText.AddScrollBehaviour(true);

            // Within each expression, the view property on the left of == is paired with the view
            // model value it follows. Method calls such as SetStoreInfo are passed the current
            // value of their arguments.
            new EBinding()
                .Add(() => _errorTitle.Text == ViewModel.Title)
                .Add(() => _errorImage.FromUrlWithPlaceholder(ViewModel.ConnectionErrorImage, Resource.Drawable.image_placeholder))
                .Add(() => SetStoreInfo(ViewModel.HasStoreInfo))
                .Add(() => _deliveryDateTextView.Text == ViewModel.ReceiveDateTime)
                .Add(() => viewSwitch.State == ViewModel.State)
                .Add(_sumDetailsSectionView.DelayedPointsInfoIcon, nameof(_sumDetailsSectionView.DelayedPointsInfoIcon.Click), ViewModel.OpenDelayedPointsInfoCommand.Trigger)
                .AutoDisposeOnDestroy(ViewLifecycleOwner);
            
            // On every change to the product collection, the count label is refreshed and a new
            // adapter is built and set on the list.
            ViewModel.LoyaltyProducts.SafeSubscribeToCollectionChanged(_ =>
            {
                _orderQtyLabel.Text = ViewModel.ProductCount;
                ConfigureAdapter(View);
            }, ViewLifecycleOwner);

            ViewModel.OpenDelayedPointsInfoCommand.SafeSubscribe(_ => 
                Show<DelayedPointsInformerFragment>(), ViewLifecycleOwner);
        }
        
        /// <summary>
        /// Only the true case is handled. When hasStoreInfo is false, nothing is touched, and the
        /// name and address views keep whatever text and visibility they already had.
        /// </summary>
        private void SetStoreInfo(bool hasStoreInfo)
        {
            if (hasStoreInfo)
            {
                _storeName.Text = ViewModel.StoreAddressTitle;
                _storeAddress.Text = ViewModel.StoreAddress;
                _storeName.Visibility = _storeAddress.Visibility =  ViewStates.Visible;
            }
        }

        /// <summary>
        /// The RecyclerView is looked up in the given view on each call. A tap on a row passes that
        /// row's model to ViewModel.ProductSelected, and each cell is filled by OnBindProduct.
        /// </summary>
        private void ConfigureAdapter(View view)
        {
            var rvProducts = view.FindViewById<RecyclerView>(Resource.Id.purchase_products);
            var adapter = new ObservableRecyclerAdapter<LoyaltyProductViewModel, CachingViewHolder>()
            {
                ClickCallback = (_, model, _) => ViewModel.ProductSelected(model),
                CellLayoutId = Resource.Layout.cell_my_purchase_product,
                DataSource = ViewModel.LoyaltyProducts,
                BindViewHolderDelegate = OnBindProduct
            };
            rvProducts.SetAdapter(adapter);
        }

        /// <summary>
        /// Called for each visible row, including recycled holders. Every property is written for
        /// both branches of each condition, so no value is left over from an earlier row.
        /// </summary>
        private void OnBindProduct(CachingViewHolder viewHolder, LoyaltyProductViewModel item, int position, System.Reactive.Disposables.CompositeDisposable disposable)
        {
            var productImg = viewHolder.FindCachedView<ImageView>(Resource.Id.purchase_product_photo);
            var productName = viewHolder.FindCachedView<TextView>(Resource.Id.purchase_product_name);
            var productPrice = viewHolder.FindCachedView<TextView>(Resource.Id.purchase_product_price);
            
            var pointsContainer = viewHolder.FindCachedView<MaterialCardView>(Resource.Id.purchase_product_points_container);
            var pointsText = viewHolder.FindCachedView<TextView>(Resource.Id.purchase_product_points);
            
            var stampsContainer = viewHolder.FindCachedView<MaterialCardView>(Resource.Id.purchase_product_stamp_container);
            var stampsText = viewHolder.FindCachedView<TextView>(Resource.Id.purchase_product_stamps);
            
            var productQuantity = viewHolder.FindCachedView<TextView>(Resource.Id.purchase_product_quantity);
            var separator = viewHolder.FindCachedView<View>(Resource.Id.dividerView);

            // These two views are fetched with RequireCachedView, unlike the ones above that use
            // FindCachedView.
            var pointsExpressContainer = viewHolder.RequireCachedView<View>(Resource.Id.purchase_product_points_express_container);
            var pointsExpressText = viewHolder.RequireCachedView<TextView>(Resource.Id.purchase_product_points_express);

            // With no image a pending load is cancelled and the picture is cleared, so a recycled
            // holder does not keep the previous row's picture.
            if (item.HasImage)
            {
                productImg.FromUrl(item.ImageUrl, false);
            }
            else
            {
                Bumptech.Glide.Glide.With(productImg.Context).Clear(productImg);
                productImg.SetImageDrawable(null);
            }

            productName.Text = item.Name;
            productPrice.Text = item.Price;

            pointsContainer.Visibility = item.HasPoints.BoolToVisible();
            pointsText.Text = item.Points;
            // ContextCompat.GetColor returns a packed ARGB int, which is wrapped in a Color.
            // Negative values use tomato and others use colorAccentDarker. The same rule applies
            // to express points and stamps below.
            pointsText.SetTextColor(new global::Android.Graphics.Color(ContextCompat.GetColor(Context, item.NegativePoints ? Resource.Color.tomato : Resource.Color.colorAccentDarker)));

            pointsExpressContainer.Visibility = item.HasExpressPoints.BoolToVisible();
            pointsExpressText.Text = item.ExpressPoints;
            pointsExpressText.SetTextColor(
                new global::Android.Graphics.Color(ContextCompat.GetColor(Context, item.NegativeExpressPoints ? Resource.Color.tomato : Resource.Color.colorAccentDarker)));

            stampsContainer.Visibility = item.HasStamps.BoolToVisible();
            stampsText.Text = item.Stamps;
            stampsText.SetTextColor(new global::Android.Graphics.Color(ContextCompat.GetColor(Context, item.NegativeStamps ? Resource.Color.tomato : Resource.Color.colorAccentDarker)));
            
            productQuantity.Text = item.UnitPriceAndQuantity;
            
            // The divider is hidden only on the final row. For example, with 3 products, positions
            // 0 and 1 show it and position 2 hides it.
            var isLastItem = position == ViewModel.LoyaltyProducts.Count - 1;
            separator.Visibility = (!isLastItem).BoolToVisible();
        }
    }
}
