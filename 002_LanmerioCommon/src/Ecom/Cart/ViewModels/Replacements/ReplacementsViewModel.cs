/*
 * Lists the replacement options for an out-of-stock product. SelectedItem reads the first item
 * whose IsSelected is set, and writes by matching Id across the collection, falling back to each
 * item's default flag when no Id matches. Any collection change raises a notification for
 * IsVisible.
 */
using Lanmerio.Common.Base;
using System.ComponentModel;
using System.Linq;

namespace Lanmerio.Common.Ecom.Cart.ViewModels.Replacements;

public class ReplacementsViewModel : INotifyPropertyChanged
{
    public ObservableRangeCollection<ReplacementItemViewModel> ReplacementItemViewModels { get; } 
        = new ObservableRangeCollection<ReplacementItemViewModel>();

    /// <summary>
    /// Shown only when there are two or more options, since zero or one option leaves nothing to
    /// choose.
    /// </summary>
    public bool IsVisible => ReplacementItemViewModels.Count > 1;

    public static string Header => "Если товара нет в наличии";

    public ReplacementsViewModel()
    {
        ReplacementItemViewModels.CollectionChanged += CollectionChangedHandler;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void CollectionChangedHandler(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs __)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisible)));
    }

    public ReplacementItemViewModel? SelectedItem 
    {
        get => GetSelectedItem();
        set
        {
            // This is a reference comparison because the item type does not override Equals, so
            // setting the already-selected instance does nothing and raises no event.
            if (Equals(SelectedItem, value))
            {
                return;
            }

            // SetSelectedItem ignores a null value, but the change event below is still raised.
            SetSelectedItem(value!);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedItem)));
        }
    }

    private ReplacementItemViewModel? GetSelectedItem()
    {
        return ReplacementItemViewModels
            .FirstOrDefault(x => x.IsSelected);
    }

    private void SetSelectedItem(ReplacementItemViewModel paymentItemViewModel)
    {
        var isAnySetToTrue = false;

        if (paymentItemViewModel == null)
        {
            return;
        }

        foreach (var itemViewModel in ReplacementItemViewModels)
        {
            itemViewModel.IsSelected = paymentItemViewModel.Id == itemViewModel.Id;
            isAnySetToTrue = isAnySetToTrue || itemViewModel.IsSelected;
        }

        // Example: items with Ids 1, 2 and 3, where 2 is the default. Passing an item with Id 7
        // clears all three, then this loop reselects Id 2.
        if (!isAnySetToTrue)
        {
            foreach (var itemViewModel in ReplacementItemViewModels)
            {
                itemViewModel.IsSelected = itemViewModel.IsDefault;
            }
        }
    }
}
