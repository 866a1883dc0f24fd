using Lanmerio.Common.Base;

namespace Lanmerio.Common.Controls.ListPicker;

/// <summary>
/// Row of the single-choice list picker; changes to Selected notify the view.
/// </summary>
public class ListPickerItemViewModel : BaseItemViewModel
{
    private bool _selected;

    public string Text { get; }

    public bool Selected
    {
        get => _selected;
        set
        {
            if (_selected == value)
            {
                return;
            }
            _selected = value;
            RaisePropertyChanged(nameof(Selected));
        }
    }

    public ListPickerItemViewModel(string text, bool selected = false)
    {
        Text = text;
        Selected = selected;
    }
}
