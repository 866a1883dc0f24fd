/*
 * Shows a bottom-sheet list of product modifications, where each row has a title, the chosen value
 * or a hint, and a nested list of tappable value tiles. The outer adapter takes its rows from
 * ViewModel.Modifications and binds each one through OnBindPicker, which picks a tile layout and a
 * tile binder from the modification's ViewType. Tile binders mirror each value's Selected state
 * onto its card and pass every OnSelect event to the row's view model and then to the dialog's
 * WriteSelected. Every subscription and binding goes into the CompositeDisposable the adapter
 * hands to that cell.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.Products.Modifications;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using EBind;
using Google.Android.Material.Button;
using Google.Flexbox;
using Object = Java.Lang.Object;
using View = Android.Views.View;

namespace Lanmerio.Android.Catalog;

internal class PopupProductModifications : BaseBottomSheetDialogFragment<PopupModificationsViewModel>
{
    /// <summary>
    /// The base class gets a factory that reads the navigation parameter from the fragment and
    /// passes it to newViewModel, so the view model is built from the arguments this dialog was
    /// opened with.
    /// </summary>
    public PopupProductModifications(
        Func<PopupModificationsViewModel.Parameter, PopupModificationsViewModel> newViewModel
    ) : base(thisFragment =>
        newViewModel(thisFragment.RequireNavParam<PopupModificationsViewModel.Parameter>()))
    {
    }

    protected override int LayoutId => Resource.Layout.FragmentPopupModifications;

    public override int Theme => Resource.Style.BaseTheme_BottomSheetDialog_MinHeight;

    private void ConfigureModifications(View view)
    {
        // The null-forgiving operator means the dialog layout must contain this RecyclerView.
        var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.modificationsRecyclerView)!;
        // Each IModificationItemViewModel gets one ModificationItemCell, and OnBindPicker fills it
        // in.
        var adapter = new ObservableRecyclerAdapter<IModificationItemViewModel, CachingViewHolder>
        {
            CellLayoutId = Resource.Layout.ModificationItemCell,
            BindViewHolderDelegate = OnBindPicker,
            DataSource = ViewModel.Modifications,
        };
        recyclerView.SetAdapter(adapter);
        recyclerView.SetLayoutManager(new LinearLayoutManager(Context, (int)Orientation.Vertical, false));
    }

    private void OnBindPicker(
        CachingViewHolder vh,
        IModificationItemViewModel vm,
        int position,
        CompositeDisposable disposable
    )
    {
        // A ViewType with no case here throws ArgumentOutOfRangeException when its row is bound,
        // so each new view type needs its own case with a layout and a binder.
        switch (vm.Modification.ViewType)
        {
            case ProductModificationViewType.Color:
                // The closure keeps the row's vm so that a tile selection can reach its parent
                // picker as well as the tile's own value.
                BindPicker(vh, vm, disposable,
                    Resource.Layout.ModificationColorCell,
                    (itemVh, itemVm, _, itemDisposables) =>
                        OnBindEnumModification(vm, itemVh, itemVm, itemDisposables));
                break;
            case ProductModificationViewType.GiftCardType:
                BindPicker(vh, vm, disposable,
                    Resource.Layout.ModificationImageCell,
                    (itemVh, itemVm, _, itemDisposables) =>
                        OnBindImageModification(vm, itemVh, itemVm, itemDisposables));
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void BindPicker(
        CachingViewHolder vh,
        IModificationItemViewModel vm,
        CompositeDisposable disposable,
        int cellLayoutId,
        Action<CachingViewHolder, ModificationValueViewModel, int, CompositeDisposable> bindViewHolderDelegate)
    {
        var modificationNameTextView = vh.RequireCachedView<TextView>(Resource.Id.pickerTitleTextView);
        var modificationValueTextView = vh.RequireCachedView<TextView>(Resource.Id.chosenTextView);
        var recyclerView = vh.RequireCachedView<RecyclerView>(Resource.Id.modificationsRecyclerView);

        // The colors are saved before any binding changes them, so the warning color can be
        // replaced by the original one once the warning clears.
        var originalValueColor = modificationValueTextView.TextColors;

        var adapter = new ObservableRecyclerAdapter<ModificationValueViewModel, CachingViewHolder>
        {
            CellLayoutId = cellLayoutId,
            BindViewHolderDelegate = bindViewHolderDelegate,
            DataSource = (System.Collections.Generic.IReadOnlyList<ModificationValueViewModel>)vm.Values
        };

        recyclerView.SetAdapter(adapter);
        // The tiles are laid out along a row and packed from the start edge.
        recyclerView.SetLayoutManager(new FlexboxLayoutManager(Context)
        {
            FlexDirection = (int)FlexDirection.Row,
            JustifyContent = (int)JustifyContent.FlexStart
        });

        // While the warning is visible, the value line shows the hint instead of the chosen value.
        // It turns red only if this row also has no value selected, so with the warning on and a
        // value chosen, the text keeps its original color.
        new EBinding
            {
                () => modificationNameTextView.Text == vm.ModificationTitle,
                () => modificationValueTextView.Text ==
                    (ViewModel.IsWarningVisible
                        ? vm.ModificationHint
                        : vm.ModificationValue),
                () => modificationValueTextView.SetTextColor(
                    ViewModel.IsWarningVisible && !vm.IsValueSelected
                        ? ContextCompat.GetColorStateList(Context!, Resource.Color.colorBackgroundRedState)
                        : originalValueColor!)
            }
            .AddTo(disposable);
    }

    private void OnBindEnumModification(
        IModificationItemViewModel parentPickerVm,
        CachingViewHolder vh,
        ModificationValueViewModel vm,
        CompositeDisposable disposables
    )
    {
        var view = vh.ItemView;
        var textView = vh.RequireCachedView<TextView>(Resource.Id.buttonTextView);
        var card = vh.RequireCachedView<View>(Resource.Id.buttonCardView);
        textView.Text = vm.Text;
        // Before the Selected stream reports anything, the card starts in the unselected look,
        // which is Activated and not Selected.
        card.Activated = true;
        // Updates are moved to the main thread because they touch views. Selected and Activated
        // are always set as opposites, and Hovered is reset so no leftover hover state shows after
        // a change.
        vm.OnPropertyChanges(c => c.Selected)
            .ObserveOn(MainThread.Scheduler)
            .Subscribe(selected =>
            {
                card.Selected = selected;
                card.Activated = !selected;
                card.Hovered = false;
                card.Invalidate();
            })
            .AddTo(disposables);
        // The row's view model learns of the selection first, and the dialog's WriteSelected runs
        // after it with the same row and value.
        vm.OnSelect.ObserveOn(MainThread.Scheduler)
            .Subscribe(selected =>
            {
                parentPickerVm.OnSelectValue(selected);
                ViewModel.WriteSelected(parentPickerVm, selected);
            })
            .AddTo(disposables);
        // A click anywhere on the tile's item view runs the value's Tap.
        new EBinding
            {
                { view, nameof(view.Click), vm.Tap }
            }
            .AddTo(disposables);
    }

    private void OnBindImageModification(
        IModificationItemViewModel parentPickerVm,
        CachingViewHolder vh,
        ModificationValueViewModel vm,
        CompositeDisposable disposable
    )
    {
        var imageView = vh.RequireCachedView<ImageView>(Resource.Id.buttonImageView);
        var card = vh.RequireCachedView<View>(Resource.Id.buttonCardView);

        // Tiles without a preview URL cancel any pending load and clear the image, so a recycled
        // tile does not keep the previous image.
        if (!string.IsNullOrEmpty(vm.Preview))
            imageView.FromUrl(vm.Preview, false);
        else
        {
            Bumptech.Glide.Glide.With(imageView.Context).Clear(imageView);
            imageView.SetImageDrawable(null);
        }

        // Selection is handled the same way as for the text tiles: the card starts unselected,
        // then follows the Selected stream on the main thread.
        card.Activated = true;
        vm.OnPropertyChanges(c => c.Selected)
            .ObserveOn(MainThread.Scheduler)
            .Subscribe(selected =>
            {
                card.Selected = selected;
                card.Activated = !selected;
                card.Hovered = false;
                card.Invalidate();
            })
            .AddTo(disposable);
        // The row is updated before WriteSelected records the value, which matches the order used
        // for text tiles.
        vm.OnSelect.ObserveOn(MainThread.Scheduler)
            .Subscribe(selected =>
            {
                parentPickerVm.OnSelectValue(selected);
                ViewModel.WriteSelected(parentPickerVm, selected);
            })
            .AddTo(disposable);
        // Unlike the text tiles, only a click on the image view itself runs Tap here.
        new EBinding
            {
                { imageView, nameof(imageView.Click), vm.Tap }
            }
            .AddTo(disposable);
    }
}
