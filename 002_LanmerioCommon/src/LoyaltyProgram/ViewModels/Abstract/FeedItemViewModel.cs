using Lanmerio.Common.Base;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.Abstract;

/// <summary>
/// Base of the rows of a feed list; a row that reacts to taps overrides OnItemsSelected.
/// </summary>
public abstract class FeedItemViewModel : NotifyPropertyChanged
{
    public virtual void OnItemsSelected(FeedItemViewModel item, int position)
    {
    }
}
