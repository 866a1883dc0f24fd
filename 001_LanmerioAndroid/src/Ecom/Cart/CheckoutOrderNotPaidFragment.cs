/*
 * Shows an order that was placed but not yet paid. It binds the title, price, receive method and
 * time, and whether cancelling is allowed from the view model. It also turns the view model's
 * navigation commands into back-stack changes on the parent fragment manager. The constructor
 * builds the view model from the navigation parameter, OnCreate wires the back-press handler and
 * command subscriptions, and OnViewCreated binds the widgets. To open payment or orders, the code
 * first pops the back stack, then hides whatever fragment ends up on top and adds the next screen
 * above it in one back-stack transaction. The selected bottom-navigation tab decides whether a pop
 * removes only the top entry or the whole back stack.
 */
using System.Linq;
using Android.App;
using System;
using System.Reactive;
using System.Reactive.Linq;

using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Activity;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.BottomNavigation;

using Lanmerio.Android.Base;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Ecom.Product;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.Profile.Orders;
using Lanmerio.Common.Ecom.Cart.ViewModels;

using DryIoc;
using EBind;
using VisibilitySwitch;

namespace Lanmerio.Android.Ecom.Cart;

internal class CheckoutOrderNotPaidFragment : BaseFragment<CheckoutOrderNotPaidViewModel>
{
    private OnBackPressedCallback _backPressCallback;
    protected override int LayoutId => Resource.Layout.included_checkout_order_not_paid;

    public CheckoutOrderNotPaidFragment(Func<CheckoutOrderNotPaidViewModel.Parameter, CheckoutOrderNotPaidViewModel> newViewModel)
        : base(thisFragment => newViewModel(thisFragment.RequireNavParam<CheckoutOrderNotPaidViewModel.Parameter>()))
    {

    }

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        // System back presses go to CloseCommand while this fragment's lifecycle allows it. The
        // callback is kept in a field so OnHiddenChanged can switch it on and off.
        _backPressCallback = RequireActivity().OnBackPressedDispatcher.AddCallback(this, ViewModel.CloseCommand.Trigger);
        // This view is read once from the host activity. The handlers below dereference it with
        // the null-forgiving operator, so they rely on the activity having this view.
        var _bottomNavigation = Activity?.FindViewById<BottomNavigationView>(Resource.Id.tabbar_view);
        ViewModel.ReturnToCheckoutCommand.SafeSubscribe(_ =>
        {
            ParentFragmentManager.PopBackStack();
        }, this);

        ViewModel.ReturnToCartCommand.SafeSubscribe(_ =>
        {
            // On the profile tab, a null name with Inclusive pops every back-stack entry. On any
            // other tab, only the top entry is popped.
            if (_bottomNavigation!.SelectedItemId == Resource.Id.profile_tabbar_item)
            {
                ParentFragmentManager.PopBackStack(null, (int)PopBackStackFlags.Inclusive);
                
            }
            else
            {
                ParentFragmentManager.PopBackStack();
            }

        }, this);

        ViewModel.OpenPaymentCommand.SafeSubscribe(parameter =>
        {
            var manager = ParentFragmentManager;
            // The pop runs immediately so that Fragments already reflects the removal when the top
            // fragment is read below. A deferred pop would leave this fragment as Last().
            manager.PopBackStackImmediate();

            // Last() throws if no fragments remain after the pop.
            var topFragment = manager.Fragments.Last();
            // The previous fragment is hidden rather than replaced, so it keeps its state. The
            // transaction is added to the back stack, so pressing back undoes both the hide and
            // the add.
            manager
                .BeginTransaction()
                .AddToBackStack(null)
                .Hide(topFragment)
                .Add<CheckoutWebViewFragment>(topFragment, parameter.ToNavBundle())
                .Commit();
        }, this);

        ViewModel.OpenOrdersCommand.SafeSubscribe(_ =>
        {
            var manager = ParentFragmentManager;
            // On the profile or basket tab, the whole back stack is cleared before the orders
            // screen opens. On other tabs, only the top entry is removed.
            if (_bottomNavigation!.SelectedItemId == Resource.Id.profile_tabbar_item ||
                _bottomNavigation!.SelectedItemId == Resource.Id.basket_tabbar_item)
            {
                manager.PopBackStackImmediate(null, (int)PopBackStackFlags.Inclusive);
            }
            else
            {
                manager.PopBackStackImmediate();
            }

            // The same Last() rule applies here: the immediate pop must finish before the fragment
            // to hide is read.
            var topFragment = manager.Fragments.Last();
            manager
                .BeginTransaction()
                .AddToBackStack(null)
                .Hide(topFragment)
                .Add<OrdersFragment>(topFragment)
                .Commit();

        }, this);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        
        var content = view.RequireView<ViewGroup>(Resource.Id.checkoutOrderPaid);
        var loading = view.RequireView<ViewGroup>(Resource.Id.shimmerViewLayout);
        var title = view.RequireView<TextView>(Resource.Id.title);
        var closeBtn = view.RequireView<View>(Resource.Id.close);
        var payBtn = view.RequireView<Button>(Resource.Id.payButton);
        var cancelOrderButton = view.RequireView<Button>(Resource.Id.cancelOrderButton);
        var orderPriceTitle = view.RequireView<TextView>(Resource.Id.orderPriceTitle);
        var orderPriceText = view.RequireView<TextView>(Resource.Id.orderPriceText);
        var receiveMethodTitle = view.RequireView<TextView>(Resource.Id.receiveMethodTitle);
        var receiveMethodText = view.RequireView<TextView>(Resource.Id.receiveMethodText);
        var receiveTimeTitle = view.RequireView<TextView>(Resource.Id.receiveTimeTitle);
        var receiveTimeText = view.RequireView<TextView>(Resource.Id.receiveTimeText);
        var snackView = view.RequireView<SnackView>(Resource.Id.snackView);

        // These texts are set once. The fields that can change are kept in sync by the binding
        // below.
        payBtn.Text = ViewModel.ReturnToPaymentText;
        cancelOrderButton.Text = ViewModel.CancelOrderText;
        orderPriceTitle.Text = ViewModel.OrderPriceTitle;

        snackView.TextView.SetTextAppearance(Resource.Style.Domowoy_Body_2);
        snackView.Text = ViewModel.InfoText;

        // Content is the initial state. State then switches visibility between the content group
        // and the loading layout.
        var visibilitySwitch = new VisibilitySwitch<CheckoutOrderNotPaidViewModel.VisualState>(CheckoutOrderNotPaidViewModel.VisualState.Content)
        {
            {CheckoutOrderNotPaidViewModel.VisualState.Content, content},
            {CheckoutOrderNotPaidViewModel.VisualState.Loading, loading},
        };


        // Lambdas that compare a view property with a view-model property keep the view in sync
        // with the view model. Click entries route taps to the matching command's Trigger.
        var binding = new EBinding
        {
            {() => visibilitySwitch.SwitchState(ViewModel.State)},
            {() => title.Text == ViewModel.TitleText},
            {closeBtn, nameof(closeBtn.Click), ViewModel.CloseButtonClickCommand.Trigger},

            {payBtn, nameof(payBtn.Click), ViewModel.ReturnToPaymentCommand.Trigger},


            {() => cancelOrderButton.Visibility == ViewModel.CancelOrderAvailable.ToVisibility()},
            {cancelOrderButton, nameof(cancelOrderButton.Click), ViewModel.CancelOrderCommand.Trigger},

            {() => orderPriceText.Text == ViewModel.OrderPriceText},

            {() => receiveMethodTitle.Text == ViewModel.ReceiveMethodTitle},
            {() => receiveMethodText.Text == ViewModel.ReceiveMethodText},

            {() => receiveTimeTitle.Text == ViewModel.ReceiveTimeTitle},
            {() => receiveTimeText.Text == ViewModel.ReceiveTimeText},
            
        };
        // The binding is tied to the view lifecycle rather than the fragment, so a recreated view
        // gets a fresh binding.
        binding.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    public override void OnHiddenChanged(bool hidden)
    {
        base.OnHiddenChanged(hidden);

        // While another fragment hides this one, back presses are not intercepted here. They reach
        // the next enabled handler or the default behaviour instead.
        _backPressCallback.Enabled = !hidden;
    }
}
