/*
 * Bottom sheet that lists regions as radio buttons and keeps their checked state in step with
 * RegionsListViewModel. When a row is clicked, the view model learns the row's position, and then
 * a shared signal fires so that every bound row re-reads its own Selected flag.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.Widget;
using AndroidX.Core.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.Pilot.ViewModels;
using Lanmerio.Common.Profile.Stores;
using Google.Android.Material.Button;
using Google.Android.Material.RadioButton;
using Java.Lang;

namespace Lanmerio.Android.Pilot;

internal class RegionsBottomSheetFragment : BaseBottomSheetDialogFragment<RegionsListViewModel>
{
    public RegionsBottomSheetFragment(Func<AndroidX.Fragment.App.Fragment, RegionsListViewModel> newViewModel) : base(newViewModel)
    {
    }

    public override int Theme => Resource.Style.BottomSheetDialogTheme;

    protected override int LayoutId => Resource.Layout.regions_bottom_sheet_layout;

    /// <summary>
    /// Seeded with a value, so each row's subscription fires as soon as it is bound and sets the
    /// row's initial checked state.
    /// </summary>
    private readonly BehaviorSubject<Unit> _selectedPosition = new(Unit.Default);

    private void OnBindRegion(CachingViewHolder viewHolder, StoresFilterRegionItemViewModel vm,
        int position, CompositeDisposable disposable)
    {
        var element = (MaterialRadioButton)viewHolder.ItemView;

        element.Text = vm.Name;

        // The subscription is tied to the per-bind disposable, so a recycled holder stops updating
        // an element it no longer represents.
        _selectedPosition
            .ObserveOn(MainThread.Scheduler)
            .Subscribe(_ => element.Checked = vm.Selected)
            .AddTo(disposable);
        
        var binding = new EBind.EBinding();
        binding.Add(element, nameof(element.Click), () =>
        {
            ViewModel.Selected(position);
            // Fired after ViewModel.Selected so that the rows read flags that are already updated.
            _selectedPosition.OnNext(Unit.Default);
        });
        
        binding.AddTo(disposable);
    }
}
