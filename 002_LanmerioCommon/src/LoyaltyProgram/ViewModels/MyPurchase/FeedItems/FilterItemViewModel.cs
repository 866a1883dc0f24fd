/*
 * Represents one operation-type filter chip in the purchase history feed. A chip wraps one or more
 * operation types, shows a label taken from the first of them, and raises change notifications for
 * its selection state. Selection events from the list are passed back to the owner through the
 * handler given to the constructor.
 */
using System;
using System.Linq;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.ViewModels.Abstract;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase.FeedItems;

public class FilterItemViewModel : FeedItemViewModel
{
    private readonly Action<FilterItemViewModel, int> _itemSelectedHandler;
    private bool _isSelected;

    public FilterItemViewModel(Action<FilterItemViewModel, int> itemSelectedHandler, params QualifiedLoyaltyOperationType[] operationTypes)
    {
        _itemSelectedHandler = itemSelectedHandler;
        OperationTypes = operationTypes;
    }

    public QualifiedLoyaltyOperationType[] OperationTypes { get; }

    /// <summary>
    /// At least one type is required. With none, First() throws on the empty params array.
    /// </summary>
    public string OperationTypeName => GetName(OperationTypes.First());

    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            // Assigning the current value raises no notification.
            if (_isSelected == value)
                return;

            _isSelected = value;
            RaisePropertyChanged(nameof(IsSelected));
        }
    }

    private string GetName(QualifiedLoyaltyOperationType operationType)
    {
        // Several types share one label, so a filter holding both PointsRecieved and
        // PointsGivenAway still shows a single name. Undefined gets the catch-all label, and an
        // unlisted value gets an empty string.
        return operationType switch
        {
            QualifiedLoyaltyOperationType.Purchase => "Покупка",
            QualifiedLoyaltyOperationType.Order => "Заказ",
            QualifiedLoyaltyOperationType.PointsRecieved => "Перевод и получение баллов",
            QualifiedLoyaltyOperationType.PointsGivenAway => "Перевод и получение баллов",
            QualifiedLoyaltyOperationType.PointsCorrected => "Корректировка баллов",
            QualifiedLoyaltyOperationType.PointsExpired => "Сгорание баллов",
            QualifiedLoyaltyOperationType.StampsRecieved => "Операции с марками",
            QualifiedLoyaltyOperationType.StampsGivenAway => "Операции с марками",
            QualifiedLoyaltyOperationType.StampsExpired => "Операции с марками",
            QualifiedLoyaltyOperationType.StampsCorrecred => "Операции с марками",
            QualifiedLoyaltyOperationType.DelayedPoints => "Неактивные баллы",
            QualifiedLoyaltyOperationType.Undefined => "Все",
            _ => ""
        };
    }

    public override void OnItemsSelected(FeedItemViewModel item, int position)
    {
        // Only filter items are passed on, and the item received is forwarded, not this instance.
        // With no handler, nothing happens.
        if (item is FilterItemViewModel filter)
        {
            _itemSelectedHandler?.Invoke(filter, position);
        }
    }
}
