/*
 * Bindable item for one wait-list category, filled from a WaitListCategoryPreview DTO. Each setter
 * raises a change only when the value actually differs. Selected is never set by the constructor,
 * so it starts false until the owner sets it.
 */
using Lanmerio.Common.Base;
using static Lanmerio.Common.Profile.WaitList.Api.WaitListDtos;

namespace Lanmerio.Common.Profile;

public class WaitListCategoryItemViewModel : BaseItemViewModel
{
    private bool _selected;
    private string _title;
    private string _code;
    private int? _counter;

    public bool Selected
    {
        get => _selected;
        set
        {
            if (_selected == value)
                return;
            _selected = value;
            RaisePropertyChanged();
        }
    }

    public string Title
    {
        get => _title;
        set
        {
            if (string.Equals(_title, value))
                return;
            _title = value;
            RaisePropertyChanged();
        }
    }

    public string Code
    {
        get => _code;
        set
        {
            if (string.Equals(_code, value))
                return;
            _code = value;
            RaisePropertyChanged();
        }
    }
    
    public int? Counter
    {
        get => _counter;
        set
        {
            // Equals on int? compares boxed values. Two nulls count as equal, while null and 0
            // differ, so a change from null to 0 still raises a notification.
            if (Equals(_counter, value))
                return;
            _counter = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// The values go through the setters, so any non-default value raises PropertyChanged before
    /// any listener can be attached.
    /// </summary>
    public WaitListCategoryItemViewModel(WaitListCategoryPreview categoryPreview)
    {
        Title = categoryPreview.Name;
        Counter = categoryPreview.ProductsCounter;
        Code = categoryPreview.Code;
    }
}
