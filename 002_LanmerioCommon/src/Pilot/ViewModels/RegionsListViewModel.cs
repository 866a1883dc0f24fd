/*
 * Shows the loaded cities as selectable items and reports the chosen one through a callback from
 * its owner. LoadRegions rebuilds the items and ticks the one whose FiasId matches.
 * Selected(index) keeps a single item ticked and enables the choose button. OnNext emits
 * SelectCommand, passes the ticked item to the callback and logs an analytics event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Ecom.Address.Models;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Profile.Stores;
using Lanmerio.Common.Profile.Stores.Models;
using Microsoft.Maui.ApplicationModel;

namespace Lanmerio.Common.Pilot.ViewModels;

public class RegionsListViewModel : ScreenViewModel
{
    private readonly IEnumerable<City>        _regions;
    private readonly Action<Result>           _onResult;
    private readonly Subject<Unit>            _onSelect = new();
    public ObservableRangeCollection<StoresFilterRegionItemViewModel>   Regions { get; } = [];

    public RegionsListViewModel(IEnumerable<City> regions, Action<Result> onResult)
    {
        _regions  = regions;
        _onResult = onResult;
    }

    public IObservable<Unit> SelectCommand => _onSelect.Debounce();

    public string SelectButtonText => "Выбрать";

    public string Title => "Укажите свой регион";

    private bool _choseButtonEnabled;

    public bool ChoseButtonEnabled
    {
        get => _choseButtonEnabled;
        set
        {
            if (_choseButtonEnabled == value)
            {
                return;
            }

            _choseButtonEnabled = value;
            RaisePropertyChanged(nameof(ChoseButtonEnabled));
        }
    }


    public void OnNext()
    {
        if (ChoseButtonEnabled)
        {
            _onSelect.OnNext(Unit.Default);
            // With nothing ticked, FirstOrDefault yields null and the callback receives a Result
            // whose Region is null. Selected() can enable the button without ticking anything.
            _onResult(new Result(Regions.FirstOrDefault(r => r.Selected)));
            AppAnalytics.Firebase.ButtonClick("entry_region_saved", "entry_enter_your_region");
        }
    }

    public void LoadRegions(string selectedRegionId)
    {
        ChoseButtonEnabled = false;
        // ReplaceRange discards the previous items along with their Selected flags. Only the match
        // found below starts ticked.
        Regions.ReplaceRange(_regions.Select(c => new StoresFilterRegionItemViewModel(new RegionModel { RegionFias = c.FiasId, Name = c.Name })));

        var selectedRegion = Regions.FirstOrDefault(r => r.FiasId == selectedRegionId);
        if (selectedRegion != null)
        {
            selectedRegion.Selected = true;
            ChoseButtonEnabled      = true;
        }
    }

    public void Selected()
    {
        ChoseButtonEnabled = true;
    }
    /// <summary>
    /// Every item is reassigned, so exactly one stays ticked. For index 2 of 5, only the third item
    /// is Selected. An out-of-range index unticks all items but still enables the button.
    /// </summary>
    public void Selected(int index)
    {
        for (int i = 0; i < Regions.Count; i++)
        {
            Regions[i].Selected = i == index;
        }
        ChoseButtonEnabled = true;
    }

    public class Result
    {
        public Result(StoresFilterRegionItemViewModel region)
        {
            Region = region;
        }

        public StoresFilterRegionItemViewModel Region { get; }
    }
}
