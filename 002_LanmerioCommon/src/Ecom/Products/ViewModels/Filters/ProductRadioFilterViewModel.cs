/*
 * Drives a single-choice filter screen: it lists the active items of the filter passed in through
 * the broker parameter, narrows them by a search query and tracks the chosen item by its code.
 * View commands set the selected code, reset it, or mark the result as applied and trigger close.
 * On Dispose the parameter's task completion source receives either the filter item matching the
 * selected code or a failure result, depending on whether Apply was pressed.
 */
namespace Lanmerio.Common.Ecom.Products.ViewModels.Filters;

using Base;
using CSharpFunctionalExtensions;
using Common;
using Common.Binding;
using Lanmerio.Common.Extensions;
using ProducModels.Filters;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

public sealed class ProductRadioFilterViewModel : ScreenViewModel<ProductRadioFilterViewModel.Parameter>
{
    /// <summary>
    /// Set only by ApplyCommand; Dispose reads it to choose between a success and a failure result.
    /// </summary>
    private bool _applyChanges;

    private string _searchQuery = string.Empty;
    /// <summary>
    /// Full list of active options; Options holds the subset shown for the current query.
    /// </summary>
    private List<RadioItemViewModel> _allOptions = new();

    private ObservableRangeCollection<RadioItemViewModel> _options = new();
    private UICommand _closeCommand = new();
    private UICommand<RadioItemViewModel> _toggleOptionCommand = new();
    private UICommand _applyCommand = new();
    private UICommand _clearAllCommand = new();


    public ProductRadioFilterViewModel(BrokerToken parameter) : base(parameter)
    {
        // Starts from the code already selected on the filter item, or null when none is.
        SelectedItemCode = Argument.Item.SelectedItem?.Code;
        SearchQuery = string.Empty;
        // Only items with IsForActive become options, and Options starts as the full list because
        // the query is empty.
        AllOptions.AddRange(Argument.Item.Filter.Items.Where(i => i.IsForActive).Select(item => new RadioItemViewModel(item)));
        Options.ReplaceRange(AllOptions);
        // Subscriptions are tied to CloseDisposable so they end with the screen.
        ToggleOptionCommand.Subscribe(option => ToggleOption(option.Option)).AddTo(CloseDisposable);
        // Clearing sets the selected code to the filter item's own Code rather than to null.
        ClearOptionCommand.Subscribe(_ => SelectedItemCode = Argument.Item.Code).AddTo(CloseDisposable);
        // The flag is set before close is triggered; Dispose later reads it to build the result.
        ApplyCommand.Subscribe(_ =>
        {
            _applyChanges = true;
            CloseCommand.Trigger();
        });

    }

    public override Task Start()
    {
        return base.Start();
    }

    public ObservableRangeCollection<RadioItemViewModel> Options
    {
        get => _options;
        private set
        {
            if (Equals(_options, value))
            {
                return;
            }

            _options = value;
            RaisePropertyChanged(nameof(Options));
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
            RaisePropertyChanged(nameof(CloseCommand));
        }
    }

    public UICommand<RadioItemViewModel> ToggleOptionCommand
    {
        get => _toggleOptionCommand;
        private set
        {
            if (Equals(_toggleOptionCommand, value))
            {
                return;
            }

            _toggleOptionCommand = value;
            RaisePropertyChanged(nameof(ToggleOptionCommand));
        }
    }

    private List<RadioItemViewModel> AllOptions
    {
        get => _allOptions;
        set
        {
            if (Equals(_allOptions, value))
            {
                return;
            }

            _allOptions = value;
            RaisePropertyChanged(nameof(AllOptions));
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
            RaisePropertyChanged(nameof(ApplyCommand));
        }
    }

    public UICommand ClearOptionCommand
    {
        get => _clearAllCommand;
        private set
        {
            if (Equals(_clearAllCommand, value))
            {
                return;
            }

            _clearAllCommand = value;
            RaisePropertyChanged(nameof(ClearOptionCommand));
        }
    }

    public string Title => Argument.Item?.Filter?.Name ?? string.Empty;
    public string ApplyText => "Применить";
    public string ResetText => "Сбросить";
    public string NotFoundText => "По вашему запросу ничего не найдено";

    private bool _notFound;
    private string _selectedItemCode;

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
            RaisePropertyChanged(nameof(NotFound));
        }
    }

    public string SelectedItemCode
    {
        get => _selectedItemCode;
        private set
        {
            if (string.Equals(_selectedItemCode, value))
            {
                return;
            }

            _selectedItemCode = value;
            RaisePropertyChanged(nameof(SelectedItemCode));
        }
    }

    public string SearchQuery
    {
        get => _searchQuery;
        set
        {
            if (string.Equals(_searchQuery, value))
            {
                return;
            }

            _searchQuery = value;
            // A blank or whitespace query shows every option; otherwise only options whose Title
            // passes ContainsIgnoreCase against the query stay.
            if (string.IsNullOrWhiteSpace(_searchQuery))
            {
                Options.ReplaceRange(AllOptions);
            }
            else
            {
                Options.ReplaceRange(AllOptions.Where(o => o.Title.ContainsIgnoreCase(_searchQuery)));
            }

            // Recomputed on every query change, true when no option remains; raised before
            // SearchQuery itself.
            NotFound = !Options.Any();
            RaisePropertyChanged(nameof(SearchQuery));
        }
    }

    /// <summary>
    /// Only the code is kept; Dispose looks the item up again by this code.
    /// </summary>
    private void ToggleOption(ProductFilterMultiItem option)
    {
        SelectedItemCode = option.Code;
    }


    public override void Dispose()
    {
        base.Dispose();
        // TrySetResult leaves an already completed task unchanged, so a second Dispose does not
        // throw. On success the value is the first item of all filter items, active or not, with
        // the selected code, or null wrapped in Success when none matches.
        Argument.TaskCompletionSource.TrySetResult(_applyChanges
            ? Result.Success(Argument.Item.Filter.Items.FirstOrDefault(f => f.Code == SelectedItemCode))
            : Result.Failure<ProductFilterMultiItem>("no result"));
    }
    public sealed class Parameter : BrokeredParameter<Result<ProductFilterMultiItem>>
    {
        public Parameter(ProductRadioFilterItemViewModel item) : base(default)
        {
            Item = item;
        }

        public ProductRadioFilterItemViewModel Item { get; }
    }

    /// <summary>
    /// Row wrapper showing the option's name as Title and its counter as text.
    /// </summary>
    public sealed class RadioItemViewModel
    {
        public ProductFilterMultiItem Option { get; set; }

        public RadioItemViewModel(ProductFilterMultiItem option)
        {
            Option = option;
        }

        public string Title => Option.Name;
        public string Count => $"{Option.Counter}";
    }
}
