/*
 * Shows a bottom sheet listing regions as radio buttons, bound through an observable recycler
 * adapter fed by the view model's Regions collection. One shared subject holds the checked
 * position, and every bound row subscribes to it, so only the row whose position matches the
 * latest value appears checked. Clicking a row publishes its position, stores its region in the
 * filter and applies the filter.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.Profile.Stores;
using EBind;
using Google.Android.Material.RadioButton;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Lanmerio.Android.Profile.Stores;

internal sealed class RegionsBottomSheet : BaseBottomSheetDialogFragment<StoresFilterRegionsViewModel>
{
    #region Properties

    /// <summary>
    /// Starts at -1 so that no row is checked until a row matching the filter's region is bound or
    /// a row is clicked; as a BehaviorSubject it replays the latest position to rows that subscribe
    /// later.
    /// </summary>
    private BehaviorSubject<int> _selectedPosition = new BehaviorSubject<int>(-1);

    public override int Theme => Resource.Style.Lanmerio_BottomSheetDialog;

    protected override int LayoutId => Resource.Layout.fragment_regions_bottom_sheet;

    #endregion

    #region ctor

    public RegionsBottomSheet(Func<AndroidX.Fragment.App.Fragment, StoresFilterRegionsViewModel> newViewModel) : base(newViewModel)
    {
    }

    #endregion

    public override void OnViewCreated(View view, global::Android.OS.Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var regionsList = view.FindViewById<RecyclerView>(Resource.Id.regions_list)!;
        regionsList.SetAdapter(new ObservableRecyclerAdapter<StoresFilterRegionItemViewModel, CachingViewHolder>
        {
            CellLayoutId = Resource.Layout.store_filter_region_item,
            DataSource = ViewModel.Regions,
            BindViewHolderDelegate = OnBindRegion
        });
    }

    private void OnBindRegion(CachingViewHolder viewHolder, StoresFilterRegionItemViewModel vm, int position, CompositeDisposable disposable)
    {
        var element = viewHolder.ItemView as MaterialRadioButton;
        element.Text = vm.Name;
        // Marks the pre-selected region when its row is bound, e.g. a match at position 3 emits 3.
        if (ViewModel.Filter.RegionId == vm.Id)
        {
            _selectedPosition.OnNext(position);
        }

        // The subscription is tied to the disposable passed for this binding, which ends its
        // lifetime together with the click binding.
        _selectedPosition
            .ObserveOn(MainThread.Scheduler)
            .Subscribe(pos =>
            {
                element.Checked = position == pos;
            })
            .AddTo(disposable);
        
        new EBinding()
            .Add(element, nameof(CompoundButton.Click), () =>
            {
                // Emitting first makes every subscribed row recompute Checked, so the previously
                // checked row clears before the filter changes.
                _selectedPosition.OnNext(position);
                ViewModel.SetRegionsId(vm.Id, vm.Name);
                ViewModel.ApplyFilter();                
            })
            .AddTo(disposable);
    }
}
