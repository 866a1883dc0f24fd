/*
 * Shows the order-confirmation screen after checkout: a message, a hint, a list of checked-out
 * orders and two buttons. Button clicks reach the view model through EBinding. The view model
 * answers through two observables subscribed in OnCreate: one clears the back stack and selects
 * the home tab, the other stacks the orders screen on top of this one. Texts are copied once from
 * the view model when the view is created, while the list follows ViewModel.Items through an
 * observable adapter.
 */
using System;
using System.Reactive;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Google.Android.Material.BottomNavigation;
using Lanmerio.Android.Profile.Orders;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.Helpers;
using EBind;

namespace Lanmerio.Android.Ecom.Cart;

[Register("lanmerio.Android.Ecom.Cart.CheckoutSuccessDialogFragment")]
class CheckoutSuccessFragment : BaseFragment<CheckoutSuccessViewModel>
{
    private BottomNavigationView _bottomNavigation;
    
    protected override int LayoutId => Resource.Layout.fragment_checkout_success;

    /// <summary>
    /// The view-model factory is called with the navigation parameter carried by this fragment, so
    /// the screen must be opened with a CheckoutSuccessViewModel.Parameter bundle, as the web-view
    /// checkout screen does.
    /// </summary>
    public CheckoutSuccessFragment(Func<CheckoutSuccessViewModel.Parameter, CheckoutSuccessViewModel> newViewModel) : base(thisFragment => newViewModel(thisFragment.RequireNavParam<CheckoutSuccessViewModel.Parameter>()))
    {
    }

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        // Subscribed in OnCreate with the fragment as owner rather than per view, so each
        // navigation request keeps a single subscription across view recreation.
        ViewModel.NavigateToHomeCommand
            .SafeSubscribe(_ => NavigateToHome(), this);
        ViewModel.NavigateToOrders
            .SafeSubscribe(NavigateToOrders, this);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        // The bottom bar belongs to the activity, not to this layout. It is null when the fragment
        // has no activity or the id is absent, and NavigateToHome checks for that.
        _bottomNavigation = Activity?.FindViewById<BottomNavigationView>(Resource.Id.tabbar_view);

        var messageTextView = view.FindViewById<TextView>(Resource.Id.tvMessage);
        var hintTextView = view.FindViewById<TextView>(Resource.Id.tvHint);
            
        var buttonContinueAction = view.FindViewById<Button>(Resource.Id.buttonAction);
        var buttonTrackAction = view.FindViewById<Button>(Resource.Id.buttonTrack);
        
        var itemsRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.rvItems);
        var listAdapter = new ObservableRecyclerAdapter<CheckoutItemViewModel, CachingViewHolder>
        {
            CellLayoutId = Resource.Layout.item_checkout_order,
            DataSource = ViewModel.Items,
            BindViewHolderDelegate = OnBindItem
        };
        itemsRecyclerView.SetAdapter(listAdapter);
        
        // These are plain assignments, not bindings, so later changes to these view-model strings
        // do not reach the views until the view is created again.
        messageTextView.Text = ViewModel.MessageText;
        hintTextView.Text = ViewModel.HintText;

        buttonContinueAction.Text = ViewModel.ActionButtonText;
        buttonTrackAction.Text = ViewModel.TrackButtonText;

        new EBinding
        {
            { buttonContinueAction, nameof(Button.Click), ViewModel.OnContinueClick },
            { buttonTrackAction, nameof(Button.Click), ViewModel.OnTrackClick }
        }.AutoDispose(ViewLifecycleOwner);
    }

    /// <summary>
    /// Fills one order cell, whose captions show delivery type and time, price and shop name. The
    /// disposable argument is not used here.
    /// </summary>
    void OnBindItem(CachingViewHolder viewHolder, CheckoutItemViewModel item, int position, System.Reactive.Disposables.CompositeDisposable disposable)
    {
        var nameTextView = viewHolder.FindCachedView<TextView>(Resource.Id.tvName);
        var statusTextView = viewHolder.FindCachedView<TextView>(Resource.Id.tvStatus);
        var dateTextView = viewHolder.FindCachedView<TextView>(Resource.Id.tvCaption1);
        var costTextView = viewHolder.FindCachedView<TextView>(Resource.Id.tvCaption2);
        var addressTextView = viewHolder.FindCachedView<TextView>(Resource.Id.tvCaption);
        var rootLayout = (View)viewHolder.FindCachedView<FrameLayout>(Resource.Id.body);
        var iconImageView = viewHolder.FindCachedView<ImageView>(Resource.Id.ivProductImage);

        nameTextView.Text = item.Name;
        statusTextView.Text = item.Status;
        dateTextView.Text = item.DeliveryTypeAndTime;
        costTextView.Text = item.Price;
        addressTextView.Text = item.ShopName;
        // BoolToInts chooses between the two order backgrounds from IsPayed, the same flag that
        // picks the status colour below.
        rootLayout.SetBackgroundResource(Converter.BoolToInts(item.IsPayed, Resource.Drawable.background_order, Resource.Drawable.background_order_unpaid));
        iconImageView.SetImageResource(ReceiveMethodConverter.FromReceiveMethodToIcon(item.ReceivingMethod));
        
        // Colour is chosen from IsPayed alone: paid status text is green and unpaid is red, so
        // changing the rule must be checked against the background choice above.
        var colorRes = item.IsPayed ? Resource.Color.appGreen : Resource.Color.appRed;
        var color = AndroidX.Core.Content.ContextCompat.GetColor(Context, colorRes);
        statusTextView.SetTextColor(global::Android.Content.Res.ColorStateList.ValueOf(new global::Android.Graphics.Color(color)));
        
        rootLayout.SetRoundedCorners(radiusDp: 10f);
    }
    
    private void NavigateToHome()
    {
        // PopBackStack only queues a pop, so the count stays the same inside the loop and one pop
        // is queued per entry, emptying the stack; for example, with 3 entries, 3 pops are queued.
        for (int i = 0; i < ParentFragmentManager.BackStackEntryCount; i++)
        {
            ParentFragmentManager.PopBackStack();
        }

        if (_bottomNavigation != null)
        {
            _bottomNavigation.SelectedItemId = Resource.Id.home_tabbar_item;
        }
    }

    /// <summary>
    /// Hides rather than replaces this fragment and records the transaction, so Back from the
    /// orders screen pops it and shows this confirmation again.
    /// </summary>
    private void NavigateToOrders(Unit _)
    {
        ParentFragmentManager
            .BeginTransaction()
            .Hide(this)
            .Add<OrdersFragment>(this)
            .AddToBackStack(null)
            .Commit();
    }
}
