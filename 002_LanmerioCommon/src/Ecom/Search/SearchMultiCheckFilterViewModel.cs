/*
 * A screen view model for choosing several options of one search filter, with a text search over
 * the option titles. The constructor finds the filter by code in the repository's
 * CurrentSearchFiltersCopy and copies its selected item codes into a local list. It also builds
 * the full option list, which is shown by default. Toggle and clear change only that local list.
 * Apply hands the list to the filter through SetSelectedCodes and then triggers close. When no
 * matching multi-check filter is found, setup stops early and Start closes the screen.
 */
using System.Linq;
using System.Reactive;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.Search.FilterViewModels;
using Lanmerio.Common.Ecom.Search.Infrastructure;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Ecom.Search.Models;


namespace Lanmerio.Common.Ecom.Search;


public class SearchMultiCheckFilterViewModel : ScreenViewModel
{
    private readonly Parameter _parameter;
    
    public class Parameter
    {
        public string FilterCode {  get; set; }

        public Parameter(string filterCode)
        {
            FilterCode = filterCode;
        }
    }
    
    /// <summary>
    /// Null when no filter has the requested code, or when the match is not a
    /// MultiCheckFilterItemViewModel, because the lookup uses an `as` cast.
    /// </summary>
    private readonly MultiCheckFilterItemViewModel? _filter;

    public UICommand ClearOptionsCommand {get;} = new();

    public class MultiCheckItemViewModel
    {
        public SearchFilterMultiItem Option { get; set; }


        public MultiCheckItemViewModel(SearchFilterMultiItem option)
        {
            Option = option;
        }

        public string Title => Option.Name;
        public string Count => $"{Option.Counter}";
    }

    private string _searchQuery = string.Empty;
    /// <summary>
    /// Holds every option of the filter. Options holds only the subset that matches the current
    /// search query.
    /// </summary>
    private List<MultiCheckItemViewModel> _allOptions = new ();
    private ObservableRangeCollection<MultiCheckItemViewModel> _options = new ();
    /// <summary>
    /// This is the working selection. Edits here do not reach the filter until ApplyCommand runs.
    /// </summary>
    private ObservableRangeCollection<string> _selectedItemCodes = new();
    private UICommand _closeCommand = new();
    private UICommand<MultiCheckItemViewModel> _toggleOptionCommand = new();
    private UICommand _applyCommand = new();

    public SearchMultiCheckFilterViewModel(Parameter parameter, SearchProductsRepository searchRepository)
    {
        _parameter = parameter;
        
        _filter = searchRepository.CurrentSearchFiltersCopy.FirstOrDefault(f => f.Code == _parameter.FilterCode) as MultiCheckFilterItemViewModel;
        // Returning here skips all command subscriptions, so Clear, Toggle and Apply do nothing.
        // Start then triggers close.
        if (_filter == null)
        {
            return;
        }
        
        SelectedItemCodes.AddRange(_filter.SelectedItems.Select(i => i.Code));

        // The field already holds an empty string, so the ordinal check in the setter returns at
        // once. No filtering runs and NotFound stays false.
        SearchQuery = string.Empty;

        AllOptions.AddRange(_filter.Filter.Items.Select(item =>
            new MultiCheckItemViewModel(item)));

        // Needed because the SearchQuery assignment above did not fill Options.
        Options.ReplaceRange(AllOptions);

        ClearOptionsCommand
            .Subscribe(_ =>
            {
                ClearOptions();
            }).AddTo(CloseDisposable);

        ToggleOptionCommand
            .Subscribe(option =>
            {
                ToggleOption(option.Option);
            }).AddTo(CloseDisposable);
        
        ApplyCommand
            .Subscribe(_ =>
            {
                // _filter cannot be null here, because the constructor returned earlier in that
                // case. Close runs only after the selection has been written.
                _filter.SetSelectedCodes(SelectedItemCodes);
                CloseCommand.Trigger();
            }).AddTo(CloseDisposable);
    }

    private List<MultiCheckItemViewModel> AllOptions
    {
        get => _allOptions;
        set
        {
            if (Equals(_allOptions, value))
            {
                return;
            }

            _allOptions = value;
            RaisePropertyChanged();
        }
    }

    public ObservableRangeCollection<MultiCheckItemViewModel> Options
    {
        get => _options;
        private set
        {
            if (Equals(_options, value))
            {
                return;
            }

            _options = value;
            RaisePropertyChanged();
        }
    }
    
    public ObservableRangeCollection<string> SelectedItemCodes
    {
        get => _selectedItemCodes;
        private set
        {
            if (Equals(_selectedItemCodes, value))
            {
                return;
            }

            _selectedItemCodes = value;
            RaisePropertyChanged();
        }
    }
 
    public UICommand CloseCommand
    {
        get => _closeCommand;
        private set
        {
            if (Equals(_closeCommand, value))
            {
                return;
            }

            _closeCommand = value;
            RaisePropertyChanged();
        }
    }

    public UICommand<MultiCheckItemViewModel> ToggleOptionCommand
    {
        get => _toggleOptionCommand;
        private set
        {
            if (Equals(_toggleOptionCommand, value))
            {
                return;
            }

            _toggleOptionCommand = value;
            RaisePropertyChanged();
        }
    }
    
    public UICommand ApplyCommand
    {
        get => _applyCommand;
        private set
        {
            if (Equals(_applyCommand, value))
            {
                return;
            }

            _applyCommand = value;
            RaisePropertyChanged();
        }
    }
    
    public string SearchQuery
    {
        get => _searchQuery;
        set
        {
            if (string.Equals(_searchQuery, value, StringComparison.Ordinal))
            {
                return;
            }

            _searchQuery = value;

            // A null, empty or whitespace-only query, such as "  ", shows the full list again.
            if (string.IsNullOrWhiteSpace(_searchQuery))
            {
                Options.ReplaceRange(AllOptions);
            }
            else
            {
                // Keeps the options whose title contains the query, matched through
                // ContainsIgnoreCase. For example, the query "bl" keeps a title "Blue".
                Options.ReplaceRange(AllOptions.Where(o =>
                    o.Title.ContainsIgnoreCase(_searchQuery)));
            }

            // Becomes true only when the filtered list is empty, which lets the view show
            // NotFoundText.
            NotFound = !Options.Any();
            
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Falls back to an empty string when the filter, or its inner Filter, is missing.
    /// </summary>
    public string Title => _filter?.Filter?.Name ?? string.Empty;

    public string ApplyText => "Применить";
    public string ResetText => "Сбросить";
    public string SearchPlaceholder => "Поиск";
    public string NotFoundText => "По вашему запросу ничего не найдено";

    private bool _notFound;
    public bool NotFound
    {
        get => _notFound;
        private set
        {
            if (_notFound == value)
            {
                return;
            }

            _notFound = value;
            RaisePropertyChanged();
        }
    }

    public override Task Start()
    {
        // Close is triggered before base.Start runs whenever the constructor found no filter.
        if (_filter == null)
        {
            CloseCommand.Trigger();
        }
        
        return base.Start();
    }

    private void ToggleOption(SearchFilterMultiItem option)
    {
        // Checking first means a code is never added twice. For example, a selected code is
        // removed, and an unselected one is appended.
        if (SelectedItemCodes.Contains(option.Code))
        {
            SelectedItemCodes.Remove(option.Code);
        }
        else
        {
            SelectedItemCodes.Add(option.Code);
        }
    }

    private void ClearOptions()
    {
        // Clears only the local selection. The filter still keeps its old codes until Apply is
        // pressed.
        SelectedItemCodes.Clear();
    }
}
