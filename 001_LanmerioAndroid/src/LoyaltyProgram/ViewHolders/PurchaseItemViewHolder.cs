/*
 * Binds one entry of the loyalty purchase feed to a recycled row view. The constructor that takes
 * the item view looks up the child views once and keeps them in fields, and DoBind fills them from
 * a PurchaseItemViewModel each time the row is bound. Rows flagged IsOrderOrPurchase use a compact
 * points layout next to a purchase total, and all other rows use a larger points layout. In either
 * layout, the points, e-points and stamps values are shown only when the model has that kind.
 * SetOperationType colors the icon card and chooses its drawable from a static table keyed by
 * operation type.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase.FeedItems;
using Google.Android.Material.Card;
using System.Reactive.Disposables;

namespace Lanmerio.Android.LoyaltyProgram.ViewHolders;

public class PurchaseItemViewHolder : Base.CachingViewHolder
{
    /// <summary>
    /// This constructor is used from the Java side and looks up no views, so every view field stays
    /// null until a holder is made with the View constructor.
    /// </summary>
    public PurchaseItemViewHolder(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
        : base(javaReference, transfer)
    {
    }

    private MaterialCardView iconCard;
    private ImageView icon;

    private TextView nameLabel;
    private TextView purchaseTotalLabel;
    private TextView timeLabel;
    private ViewGroup pointsLayout;
    private TextView expressPointsValueLabel;
    private TextView pointsValueLabel;
    private TextView stampsValueLabel;
    private ImageView pointsIcon;
    private ImageView epointsIcon;
    private ImageView stampsIcon;

    /// <summary>
    /// This layout replaces pointsLayout for items that are not orders or purchases, and DoBind
    /// sets the two layouts' visibility from opposite conditions.
    /// </summary>
    private ViewGroup bigPointsLayout;
    private TextView bigPointsValueLabel;
    private TextView bigEPointsValueLabel;
    private TextView bigStampsValueLabel;
    private ImageView bigPointsIcon;
    private ImageView bigEPointsIcon;
    private ImageView bigStampsIcon;

    public PurchaseItemViewHolder(View itemView)
        : base(itemView)
    {
        iconCard = itemView.FindViewById<MaterialCardView>(Resource.Id.iconCard);
        icon = itemView.FindViewById<ImageView>(Resource.Id.icon);
        nameLabel = itemView.FindViewById<TextView>(Resource.Id.name);
        purchaseTotalLabel = itemView.FindViewById<TextView>(Resource.Id.purchaseTotal);

        timeLabel = itemView.FindViewById<TextView>(Resource.Id.time);

        pointsLayout = itemView.FindViewById<ViewGroup>(Resource.Id.pointsLayout);
        expressPointsValueLabel = itemView.FindViewById<TextView>(Resource.Id.expressPointsValue);
        pointsValueLabel = itemView.FindViewById<TextView>(Resource.Id.pointsValue);
        stampsValueLabel = itemView.FindViewById<TextView>(Resource.Id.stampsValue);
        pointsIcon = itemView.FindViewById<ImageView>(Resource.Id.pointsIcon);
        epointsIcon = itemView.FindViewById<ImageView>(Resource.Id.epointsIcon);
        stampsIcon = itemView.FindViewById<ImageView>(Resource.Id.stampsIcon);

        bigPointsLayout = itemView.FindViewById<ViewGroup>(Resource.Id.bigPointsLayout);
        bigPointsValueLabel = itemView.FindViewById<TextView>(Resource.Id.bigPointsValue);
        bigEPointsValueLabel = itemView.FindViewById<TextView>(Resource.Id.bigEPointsValue);
        bigStampsValueLabel = itemView.FindViewById<TextView>(Resource.Id.bigStampsValue);
        bigPointsIcon = itemView.FindViewById<ImageView>(Resource.Id.bigPointsIcon);
        bigEPointsIcon = itemView.FindViewById<ImageView>(Resource.Id.bigEPointsIcon);
        bigStampsIcon = itemView.FindViewById<ImageView>(Resource.Id.bigStampsIcon);
    }

    public void DoBind(Context context, PurchaseItemViewModel model, CompositeDisposable disposable)
    {
        // The flag selects green for Increment and ExpiredExchanged and grey for every other
        // operation type.
        bool usePositivePointsSuffix = model.OperationType is QualifiedLoyaltyOperationType.Increment or QualifiedLoyaltyOperationType.ExpiredExchanged;

        // GetColor turns the color resource id into a color int, and the points label is the only
        // label recolored.
        pointsValueLabel.SetTextColor(new global::Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(context,
            usePositivePointsSuffix
                    ? Resource.Color.green
                    : Resource.Color.grey)));

        nameLabel.Text = model.OperationName;
        purchaseTotalLabel.Text = model.Amount;
        timeLabel.Text = model.FormattedTime;
        pointsValueLabel.Text = model.Points;
        expressPointsValueLabel.Text = model.EPoints;
        stampsValueLabel.Text = model.Stamps;
        bigPointsValueLabel.Text = model.Amount;
        bigEPointsValueLabel.Text = model.Amount;
        bigStampsValueLabel.Text = model.Amount;

        var isOrderOrPurchase = model.IsOrderOrPurchase;

        // The purchase total appears only for orders and purchases, alongside the compact layout.
        purchaseTotalLabel.Visibility = Converter.BoolToVisible(isOrderOrPurchase);

        pointsLayout.Visibility = Converter.BoolToVisible(isOrderOrPurchase);
        // The chained assignment gives each value label and its icon the same visibility. For
        // example, with IsOrderOrPurchase true, HasPoints true and HasStamps false, the compact
        // points pair is shown, the stamps pair is hidden and the whole big layout is hidden.
        pointsValueLabel.Visibility = pointsIcon.Visibility = Converter.BoolToVisible(isOrderOrPurchase && model.HasPoints);
        expressPointsValueLabel.Visibility = epointsIcon.Visibility = Converter.BoolToVisible(isOrderOrPurchase && model.HasEPoints);
        stampsValueLabel.Visibility = stampsIcon.Visibility = Converter.BoolToVisible(isOrderOrPurchase && model.HasStamps);

        // These use the same flags with IsOrderOrPurchase negated, so when it is false only the
        // big layout can be visible, along with the pairs for the kinds the model has.
        bigPointsLayout.Visibility = Converter.BoolToVisible(!isOrderOrPurchase);
        bigPointsValueLabel.Visibility = bigPointsIcon.Visibility = Converter.BoolToVisible(!isOrderOrPurchase && model.HasPoints);
        bigEPointsValueLabel.Visibility = bigEPointsIcon.Visibility = Converter.BoolToVisible(!isOrderOrPurchase && model.HasEPoints);
        bigStampsValueLabel.Visibility = bigStampsIcon.Visibility = Converter.BoolToVisible(!isOrderOrPurchase && model.HasStamps);

        // This runs last, and for operation types missing from the table it leaves the icon card
        // and icon untouched.
        SetOperationType(model.OperationType);
    }

    /// <summary>
    /// This static table is shared by all holders. In each array, index 0 is the color resource for
    /// the icon card and index 1 is the drawable for the icon. Several types share a pair, such as
    /// ReceiptAccruals and ReceiptAccrualsExpress.
    /// </summary>
    private static Dictionary<QualifiedLoyaltyOperationType, int[]> OperationTypesColorAndIcon = new Dictionary<QualifiedLoyaltyOperationType, int[]>
    {
        { QualifiedLoyaltyOperationType.ReceiptAccruals, [Resource.Color.blue, Resource.Drawable.ic_list_item_sale] },
        { QualifiedLoyaltyOperationType.ReceiptAccrualsExpress, [Resource.Color.blue, Resource.Drawable.ic_list_item_sale] },
        { QualifiedLoyaltyOperationType.ReturnAccruedPurchase, [Resource.Color.blue, Resource.Drawable.list_item_receipt] },
        { QualifiedLoyaltyOperationType.ReturnAccruedPurchaseExpress, [Resource.Color.blue, Resource.Drawable.list_item_receipt_express] },
        { QualifiedLoyaltyOperationType.Increment, [Resource.Color.lanmerioTheme, Resource.Drawable.ic_list_item_income] },
        { QualifiedLoyaltyOperationType.ExpiredExchanged, [Resource.Color.lanmerioTheme, Resource.Drawable.ic_list_item_income] },
        { QualifiedLoyaltyOperationType.Decrement, [Resource.Color.error, Resource.Drawable.ic_list_item_outcome] },
        { QualifiedLoyaltyOperationType.ExpiredAccrued, [Resource.Color.error, Resource.Drawable.list_item_expired] },
        { QualifiedLoyaltyOperationType.Activation, [Resource.Color.lanmerioGreenMedium, Resource.Drawable.ic_list_item_stamp] },
        { QualifiedLoyaltyOperationType.Deactivation, [Resource.Color.lanmerioGreenMedium, Resource.Drawable.ic_list_item_stamp] },
        { QualifiedLoyaltyOperationType.ChargingExpressPointsCumbersomeTransactions, [Resource.Color.pitaya, Resource.Drawable.ic_list_item_croissant] },
        { QualifiedLoyaltyOperationType.ReturnChargePointsBonusCumbersome, [Resource.Color.pitaya, Resource.Drawable.ic_list_item_croissant] }
    };

    private void SetOperationType(QualifiedLoyaltyOperationType operationType)
    {
        // TryGetValue sets colorAndIcon to null when the type is not a key, and the null check
        // below turns that into an early return.
        OperationTypesColorAndIcon.TryGetValue(operationType, out int[] colorAndIcon);

        if (colorAndIcon == null)
            return;

        // The color id is resolved through the card's own context, not the context DoBind
        // receives.
        iconCard.SetCardBackgroundColor(AndroidX.Core.Content.ContextCompat.GetColor(iconCard.Context, colorAndIcon[0]));
        icon.SetImageResource(colorAndIcon[1]);
    }
}
