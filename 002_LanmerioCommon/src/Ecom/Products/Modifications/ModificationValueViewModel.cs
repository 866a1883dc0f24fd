/*
 * Represents one selectable value of a product modification: its key, description text, preview
 * link, image links and a selected flag. Image links are built once in the constructor from the
 * value's image ids through the link provider, while Preview builds its link on every read. Tap
 * marks the value selected and pushes it into a subject, whose Debounce-wrapped stream is exposed
 * as OnSelect.
 */
namespace Lanmerio.Common.Ecom.Products.Modifications;

using Base;
using Lanmerio.Common.Extensions;
using ProducModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;

public class ModificationValueViewModel : BaseItemViewModel
{
    private readonly IEcomImageLinkProvider _ecomImageLinkProvider;
    private bool _selected;
    private List<string> _imageUrls;

    public ModificationValueViewModel(ProductModificationValue value, bool selected,
        IEcomImageLinkProvider  ecomImageLinkProvider)
    {
        Value = value;
        Selected = selected;
        _ecomImageLinkProvider = ecomImageLinkProvider;
        ImageUrls = value.ImageIds.Select(c => ecomImageLinkProvider.BuildLink(c)).ToList();
    }

    public ProductModificationValue Value { get; }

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

    public List<string> ImageUrls
    {
        get => _imageUrls;
        private set
        {
            if (Equals(_imageUrls, value))
            {
                return;
            }

            _imageUrls = value;
            RaisePropertyChanged(nameof(ImageUrls));
        }
    }

    public string Text => Value.Description;

    public string Key => Value.Key;

    public string Preview => _ecomImageLinkProvider.BuildLink(Value.PreviewImageId);

    private readonly Subject<ModificationValueViewModel> _select = new();

    /// <summary>
    /// Debounce(300) is applied anew on each read of this property; Tap sets Selected before
    /// emitting, so subscribers see the value already marked.
    /// </summary>
    public IObservable<ModificationValueViewModel> OnSelect => _select.Debounce(300);

    public void Tap()
    {
        Selected = true;
        _select.OnNext(this);
    }
}
