/*
 * A reusable header view for the last order. It inflates its own layout and shows the order
 * number, the status, a "changed" label, the delivery time and the price. Status and change-label
 * styling go to a shared OrderItemHeaderUtils instance, so this header renders them the same way
 * as other order headers using that helper.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Lanmerio.Android.Common.UiExtensions;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Profile.Orders;

namespace Lanmerio.Android.Profile.Orders;

public class LastOrderHeaderLayout : ConstraintLayout
{
    readonly TextView _deliveryTimeTextView;
    readonly LinearLayout _isChangedLayout;
    readonly TextView _isChangedTextView;
    readonly TextView _numberTextView;
    readonly LinearLayout _statusLayout;
    readonly TextView _statusTextView;
    readonly TextView _priceTextView;

    readonly OrderItemHeaderUtils _orderItemHeaderUtils = new OrderItemHeaderUtils();

    public LastOrderHeaderLayout(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        // Inflation has to come first, because each RequireView call below looks up a child
        // created by it.
        this.InflateFromLayoutAttribute(context, attrs);

        _statusLayout = this.RequireView<LinearLayout>(Resource.Id.statusLayout);
        _statusTextView = this.RequireView<TextView>(Resource.Id.statusTextView);
        _isChangedLayout = this.RequireView<LinearLayout>(Resource.Id.isChangedLayout);
        _isChangedTextView = this.RequireView<TextView>(Resource.Id.isChangedTextView);
        _numberTextView = this.RequireView<TextView>(Resource.Id.numberTextView);
        _priceTextView = this.RequireView<TextView>(Resource.Id.priceTextView);
        _deliveryTimeTextView = this.RequireView<TextView>(Resource.Id.deliveryTimeTextView);
    }

    /// <summary>
    /// Can be called again for a new order. Each call overwrites the number, status, change label,
    /// delivery time and price.
    /// </summary>
    public void Bind(LastOrderHeaderViewModel vm)
    {
        _numberTextView.Text = vm.NumberText;
        // The helper gets the whole view model, not just a text, and sets both the status text and
        // its layout.
        _orderItemHeaderUtils.SetupStatus(vm, _statusTextView, _statusLayout);
        _orderItemHeaderUtils.SetupHasChangesLabel(vm.IsChangedLabelText, _isChangedLayout, _isChangedTextView);
        SetDeliveryTime(vm.DeliveryTimeText);
        _priceTextView.Text = vm.PriceText;
    }

    /// <summary>
    /// The text is assigned exactly as given, with no formatting or visibility change.
    /// </summary>
    void SetDeliveryTime(string deliveryTime)
    {
        _deliveryTimeTextView.Text = deliveryTime;
    }
}
