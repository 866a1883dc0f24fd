/*
 * Base view model for feed screens. It holds an observable item collection and a load flag, and
 * IsEmpty combines the two.
 */
using System.Linq;
using Lanmerio.Common.Base;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.Abstract;

public abstract class FeedViewModel<TItemViewModel> : ScreenViewModel
    where TItemViewModel : FeedItemViewModel
{
    private bool _isDataLoaded;


    public FeedViewModel()
    {
        ItemsCollection = new ObservableRangeCollection<TItemViewModel>();
    }

    public ObservableRangeCollection<TItemViewModel> ItemsCollection { get; }
    /// <summary>
    /// IsEmpty stays false until loading finishes, so an empty collection during loading is not
    /// reported as empty.
    /// </summary>
    public bool IsEmpty => IsDataLoaded && !ItemsCollection.Any();

    public bool IsDataLoaded
    {
        get => _isDataLoaded;
        set
        {
            if (_isDataLoaded == value)
            {
                return;
            }

            _isDataLoaded = value;
            // IsEmpty depends on IsDataLoaded, so both change notifications are raised together.
            RaisePropertyChanged(nameof(IsEmpty));
            RaisePropertyChanged(nameof(IsDataLoaded));
        }
    }
}
