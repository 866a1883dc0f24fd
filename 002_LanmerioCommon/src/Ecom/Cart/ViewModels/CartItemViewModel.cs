/*
 * Wraps one cart line (a ProductOffer) for display and editing: it keeps the price, quantity,
 * badges, stamp text and the line's comment, and raises property changes so bound views refresh.
 * The constructor copies the offer's values, picks which badges to show and wires three
 * subscriptions into Disposables: quantity changes drive the tooltip stream, cart count changes
 * refresh IncreaseEnabled, and save requests run the comment save. Comment editing works on two
 * strings: CommentInput is the user's edit buffer and Comment is the last value accepted by the
 * cart, with CommentState tracking which view is shown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.Extensions;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.Profile;

namespace Lanmerio.Common.Ecom.Cart.ViewModels;

public sealed class CartItemViewModel : BaseItemViewModel
{
    public const int CommentInputMaxLenght = 255;
    private const int BadgesLimit = 2;

    private readonly Cart _cart;
    /// <summary>
    /// Per-unit price; TotalPrice and OldPrice scale it and _oldPrice by QtyValue on every read
    /// rather than storing totals.
    /// </summary>
    private readonly double _price;
    private readonly double? _oldPrice;
    private readonly ProductUnitType _unitType;
    private readonly IAdminContext _adminContext;
    /// <summary>
    /// Feeds ShowToolTipCommand; a null item pushed here hides the tooltip.
    /// </summary>
    private readonly Subject<AttributedText> _subject = new ();
    private readonly Subject<Unit> _saveCommentCommand = new ();
    private double qtyValue;
    private string nPlusOneText;
    private string stampsAmount;
    public string ManualInputQty;
    private string comment = string.Empty;
    private string commentInput = string.Empty;
    private bool isCommentAvailable;
    private CommentVisualState commentState = CommentVisualState.Default;
    private List<ProductBadge> visibleBadges = new ();
    private IDisposable? _timerHandle;
    public readonly FavoritesButtonViewModel FavoritesButtonViewModel;
            
    public double QtyValue 
    {
        get => qtyValue;
        set
        {
            // Exact double comparison; any different value, however small the difference,
            // re-raises all the quantity-dependent properties below.
            if (qtyValue == value)
            {
                return;
            }
            qtyValue = value;
            RaisePropertyChanged(nameof(TotalPrice));
            RaisePropertyChanged(nameof(OldPrice));
            RaisePropertyChanged(nameof(Qty));
            RaisePropertyChanged(nameof(QtyValue));
        }
    }
    
    public double BasketStep { get; }

    public long? Id { get; }

    public string Title { get; }

    public string ImageUrl { get; }

    public string TotalPrice => $"{_price * QtyValue:C2}";

    public string ItemPrice { get; }

    /// <summary>
    /// Formatted with F2, so unlike TotalPrice it carries no currency symbol; empty when the offer
    /// has no old price.
    /// </summary>
    public string OldPrice => _oldPrice.HasValue ? $"{(_oldPrice.Value * QtyValue):F2}" : string.Empty;

    public bool IsSaleActive { get; }
    
    public bool IsNPlusOneBadgeSmall { get; }

    public string DiscountPercentage { get; } = string.Empty;

    public string DiscountEndDate { get; } = string.Empty;

    private Cashback? CashbackInfo { get; }

    public string CashbackAmount => $"{CashbackInfo?.Amount}%";

    public bool IsDelayedCashback => CashbackInfo?.IsDelayed ?? false;

    /// <summary>
    /// Depends on VisibleBadges, so the VisibleBadges setter raises this as well.
    /// </summary>
    public bool IsDelayedCashbackBadgeVisible => VisibleBadges.Contains(ProductBadge.Cashback) && IsDelayedCashback;

    public string NPlusOneText
    {
        get => nPlusOneText;
        private set
        {
            if (string.Equals(nPlusOneText, value, StringComparison.Ordinal))
            {
                return;
            }

            nPlusOneText = value;
            RaisePropertyChanged(nameof(NPlusOneText));
        }
    }

    public CollectibleInfo? Collectible { get; }

    public string StampsAmount
    {
        get => stampsAmount;
        private set
        {
            if (string.Equals(stampsAmount, value, StringComparison.Ordinal))
            {
                return;
            }
            
            stampsAmount = value;
            RaisePropertyChanged(nameof(StampsAmount));
        }
    }

    public string Qty => QtyValue.FromProductToQty(_unitType);

    public bool IsAdult { get; }

    public string Comment
    {
        get => comment;
        private set
        {
            if (string.Equals(comment, value, StringComparison.Ordinal))
            {
                return;
            }

            comment = value;
            RaisePropertyChanged(nameof(Comment));
        }
    }

    public string CommentInput
    {
        get => commentInput;
        set
        {
            if (string.Equals(commentInput, value, StringComparison.Ordinal))
            {
                return;
            }

            commentInput = value;
            RaisePropertyChanged(nameof(CommentInput));
        }
    }

    public bool IsCommentAvailable
    {
        get => isCommentAvailable;
        private set
        {
            if (isCommentAvailable == value)
            {
                return;
            }

            isCommentAvailable = value;
            RaisePropertyChanged(nameof(IsCommentAvailable));
        }
    }

    public CommentVisualState CommentState
    {
        get => commentState;
        private set
        {
            if (commentState == value)
            {
                return;
            }

            commentState = value;
            RaisePropertyChanged(nameof(CommentState));
        }
    }

    public string CheckboxTitle => "Указать в штуках";

    public bool IsCheckboxChecked { get; private set; }

    public void OnCheckboxClicked()
    {
        IsCheckboxChecked = !IsCheckboxChecked;
        RaisePropertyChanged(nameof(IsCheckboxChecked));
    }

    public string NewProductText => "новинка";

    public string ByLoyaltyProgramText => "по карте магазина";

    /// <summary>
    /// Re-evaluated through the cart count subscription made in the constructor.
    /// </summary>
    public bool IncreaseEnabled => _cart.CanBeAdded(Id);

    public bool DecreaseEnabled => true;

    public string Code { get; }

    public List<SelectedModification> ProductSelectedModifications { get; }

    /// <summary>
    /// Короткая информация о товаре (НЕ modification ProductOffer)
    /// </summary>
    public ProductOffer ProductOffer { get; }

    public List<ProductBadge> VisibleBadges
    {
        get => visibleBadges;
        private set
        {
            // List comparison is by reference, so assigning any newly built list always raises the
            // notifications.
            if (Equals(visibleBadges, value))
            {
                return;
            }

            visibleBadges = value;
            RaisePropertyChanged(nameof(IsDelayedCashbackBadgeVisible));
            RaisePropertyChanged(nameof(VisibleBadges));
        }
    }

    /// <summary>
    /// Every tooltip push from ShowTooltip passes through Debounce(300) before subscribers see it.
    /// </summary>
    public IObservable<AttributedText> ShowToolTipCommand => _subject.Debounce(300);

    public CartItemViewModel(
        ProductOffer model, 
        Cart cart, 
        IAdminContext adminContext, 
        IEcomImageLinkProvider imageLinkProvider, 
        Func<Product, FavoritesButtonViewModel> favoritesButtonViewModelFactory)
    {
        _cart = cart;
        _adminContext = adminContext;
        var mappedModel = Mapper.Map(model);
        FavoritesButtonViewModel = favoritesButtonViewModelFactory(mappedModel);
        _price = model.Price;
        _oldPrice = model.OldPrice;
        _unitType = model.UnitType;
        Id = model.Id;
        Title = model.Name;
        BasketStep = model.BasketStep;
        ImageUrl = imageLinkProvider.BuildLink(model.ImageId);
        // Assigned before the OnPropertyChanges subscription below is created.
        QtyValue = model.Qty;
        CashbackInfo = model.Cashback;
        Collectible = model.Collectible;

        // The first selected modification that has a preview image replaces the offer's own image
        // in ImageUrl.
        var modOrder = model.SelectedModifications?
            .FirstOrDefault(c => !string.IsNullOrEmpty(c.Value?.PreviewImageId))?.Value?.PreviewImageId ?? string.Empty;

        if (!string.IsNullOrEmpty(modOrder))
        {
            ImageUrl = imageLinkProvider.BuildLink(modOrder);
        }

        // Requires both Discount and OldPrice; the null-forgiving access to Discount further down
        // relies on this.
        IsSaleActive = model is { Discount: not null, OldPrice: not null };
        var stampsCount = Collectible?.Stamps ?? 0;
        var grammar = GrammarHelper.DeclineNoun(stampsCount, "марка", "марки", "марок");
        StampsAmount = $"+{stampsCount} {grammar} ";
        // Badges are added in a fixed priority: cashback, n-plus-one, discount, new product,
        // stamps.
        var badgeList = new List<ProductBadge>();
        if (model.Cashback != null)
        {
            badgeList.Add(ProductBadge.Cashback);
        }
        
        if (model.PlusOnePromotion != null)
        {
            badgeList.Add(ProductBadge.NPlusOne);
        }

        if (IsSaleActive)
        {
            badgeList.Add(ProductBadge.Discount);
        }

        if (model.IsNew)
        {
            badgeList.Add(ProductBadge.NewProduct);
        }

        if (_adminContext.AppConfig?.StampsConfig?.ShowStampsToCurrentUser == true && stampsCount > 0)
        {
            badgeList.Add(ProductBadge.Stamps);
        }
        
        // NPlusOne can be first only when there is no cashback badge. Otherwise NPlusOne is
        // dropped and the first two remaining are kept, e.g. cashback, discount and new product
        // show as cashback and discount.
        if (badgeList.FirstOrDefault() is not ProductBadge.NPlusOne)
        {
            VisibleBadges = badgeList
                .Where(b => b is not ProductBadge.NPlusOne)
                .Take(BadgesLimit)
                .ToList();
        }
        else
        {
            // Keeps at most NPlusOne and NewProduct, so the count reaches BadgesLimit only when
            // the product is also new.
            VisibleBadges = badgeList
                .Where(b => b is ProductBadge.NPlusOne or ProductBadge.NewProduct)
                .ToList();

            IsNPlusOneBadgeSmall = VisibleBadges.Count == BadgesLimit;

            //Новинка не входит в условие набора бейджа n-плюс-один
            //Поэтому нет необходимости при вычислени 1ши по акции проверять наличие новинки ( -1 )
            if (!IsNPlusOneBadgeSmall)
            {
                // With a promotion Value of 2 the text starts with 3 and ends with 2; the shorter
                // wording below is used when the badge shares space with the new-product badge.
                NPlusOneText = $"{model.PlusOnePromotion?.Value + 1} по цене {model.PlusOnePromotion?.Value}";
            }
            else
            {
                NPlusOneText = $"{model.PlusOnePromotion?.Value + 1} за {model.PlusOnePromotion?.Value}";
            }
        }

        if (IsSaleActive)
        {
            DiscountPercentage = $"-{model.Discount!.ValueInPercent}";
            DiscountEndDate = $"до {model.Discount.EndDate:dd/MM}";
        }
        
        ItemPrice = model.FromProductOfferToPricePerUnit();
        ManualInputQty = model.Qty.FromProductToQty(model.UnitType);
        IsAdult = model.IsAdult;
        // Per-kilo items never offer a comment.
        IsCommentAvailable = model.UnitType != ProductUnitType.PerKilo;
        var serverComment = model.Comment ?? string.Empty;
        Comment = serverComment;
        // Both strings start from the server value, so there are no unsaved edits at construction.
        CommentInput = serverComment;

        // An existing saved comment opens directly in the input state.
        if (IsCommentAvailable && Comment != string.Empty)
        {
            CommentState = CommentVisualState.Input;
        }

        ProductSelectedModifications = model.SelectedModifications ?? new List<SelectedModification>();
        Code = model.Code;
        ProductOffer = model;
        this.OnPropertyChanges(x => x.QtyValue)
            .Subscribe(ShowTooltip)
            .AddTo(Disposables);

        cart.SubscribeCountChanged(_ => { RaisePropertyChanged(nameof(IncreaseEnabled)); })
            .AddTo(Disposables);
            
        // Save requests go through PerformDebouncingTask, which is handed SaveCommentAsync.
        _saveCommentCommand
            .PerformDebouncingTask(SaveCommentAsync)
            .Subscribe()
            .AddTo(Disposables);
    }

    public void OpenCommentInput()
    {
        CommentState = CommentVisualState.Input;
    }

    public void SaveComment()
    {
        _saveCommentCommand.OnNext(Unit.Default);
    }

    public void DeleteComment()
    {
        // With nothing saved there is nothing to delete on the cart, so only the edit buffer is
        // restored.
        if (string.IsNullOrEmpty(Comment))
        {
            ResetCommentChanges();
            return;
        }

        // Clearing the buffer and then saving sends an empty comment to the cart.
        CommentInput = string.Empty;
        _saveCommentCommand.OnNext(Unit.Default);
    }

    public void ResetCommentChanges()
    {
        // Returns early when a non-empty buffer already matches the saved comment; an empty buffer
        // still falls through so the state can drop back to Default.
        if (!string.IsNullOrEmpty(CommentInput) && string.Equals(CommentInput, Comment))
        {
            return;
        }

        CommentInput = Comment;
        // Raised explicitly so views re-read Comment even though its value did not change.
        RaisePropertyChanged(nameof(Comment));

        if (string.IsNullOrEmpty(CommentInput))
        {
            CommentState = CommentVisualState.Default;
        }
    }

    public enum CommentVisualState
    {
        Default = 0,
        Input = 1,
        InProgress = 2,
        /// <summary>
        /// Filled and None are aliases of InProgress and Default, so they compare equal to those
        /// members.
        /// </summary>
        Filled = InProgress,
        None = Default,
    }
    
    private async Task SaveCommentAsync()
    {
        var noComment = string.IsNullOrEmpty(CommentInput);
        var commentChanged = !string.Equals(CommentInput, Comment);
        
        // With no edit there is no cart call; an empty, unchanged buffer just returns the view to
        // Default.
        if (!commentChanged)
        {
            if (noComment)
            {
                CommentState = CommentVisualState.Default;
            }

            return;
        }
        
        // A non-empty buffer of only whitespace is discarded and replaced by the saved comment
        // instead of being sent.
        if (!noComment && string.IsNullOrWhiteSpace(CommentInput))
        {
            ResetCommentChanges();
            return;
        }
        
        CommentState = CommentVisualState.InProgress;
        var oldComment = Comment;
        // Comment is set before the cart call, so views show the new text while it is in progress;
        // on failure it is put back below while CommentInput keeps the user's text.
        Comment = CommentInput;

        var commentChangeSuccessfull = await _cart.AddCommentToItem(ProductOffer, Comment);

        if (!commentChangeSuccessfull)
        {
            Comment = oldComment;
        }

        var commentExistNow = !string.IsNullOrEmpty(Comment);
        // Ends in Input when any comment remains after the save attempt, otherwise in Default.
        CommentState = commentExistNow ? CommentVisualState.Input : CommentVisualState.Default;
    }

    private void ShowTooltip(double qty)
    {
        var qtyValue = qty.FromProductToQty(ProductOffer.UnitType, true);
        // When the cart refuses further additions the tooltip shows the out-of-stock text instead
        // of quantity and total.
        var attributedText = IncreaseEnabled
            ? new AttributedText($"{qtyValue} на {TotalPrice:C2}", qtyValue)
            : new AttributedText("Товар закончился!");
        _subject.OnNext(attributedText);

        // Disposing the previous timer means rapid quantity changes leave only the latest 3-second
        // hide pending.
        _timerHandle?.Dispose();

        _timerHandle = Observable.Timer(TimeSpan.FromSeconds(3))
            .Take(1)
            .Subscribe(_ => { _subject.OnNext(null); })
            .AddTo(Disposables);
    }
}
