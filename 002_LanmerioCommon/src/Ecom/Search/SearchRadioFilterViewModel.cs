/*
 * Drives a single-choice picker for one search filter. The constructor finds the filter by code in
 * the repository's CurrentSearchFiltersCopy, wraps each option in a RadioItemViewModel inside
 * AllOptions and mirrors them into Options, which SearchQuery then narrows by title. Tapping an
 * option changes only the local SelectedItemCode; ApplyCommand writes the matching option back
 * into the filter's SelectedItem and closes. If no radio filter matches the code, nothing is wired
 * up and Start closes the screen at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.Search.FilterViewModels;
using Lanmerio.Common.Ecom.Search.Infrastructure;
using Lanmerio.Common.Ecom.Search.Models;
using Lanmerio.Common.Extensions;
using DryIoc;
using System.Threading.Tasks;

namespace Lanmerio.Common.Ecom.Search
{
    public class SearchRadioFilterViewModel : ScreenViewModel
    {
        private readonly Parameter _parameter;
        private readonly RadioFilterItemViewModel _filter;

        public SearchRadioFilterViewModel(Parameter parameter, SearchProductsRepository searchRepository)
        {
            _parameter = parameter;

            // A filter whose code matches but which is not a RadioFilterItemViewModel also ends up
            // null here through the as cast.
            _filter = searchRepository.CurrentSearchFiltersCopy
                .FirstOrDefault(f => f.Code == _parameter.FilterCode)
                as RadioFilterItemViewModel;

            // Returning early leaves the options empty and the commands unsubscribed; Start checks
            // the same null and closes.
            if (_filter == null)
            {
                return;
            }


            SelectedItemCode = _filter.SelectedItem?.Code;
            // _searchQuery already starts empty, so this assignment returns early in the setter;
            // Options is filled explicitly below instead.
            SearchQuery = string.Empty;

            AllOptions.AddRange(_filter.Filter.Items.Select(item => new RadioItemViewModel(item)));
            Options.ReplaceRange(AllOptions);

            // Toggling only records the code; nothing reaches the filter until ApplyCommand runs.
            ToggleOptionCommand.Subscribe(option => ToggleOption(option.Option)).AddTo(CloseDisposable);
            ClearOptionCommand.Subscribe(_ =>
            {
                SelectedItemCode = _parameter.FilterCode;
            }).AddTo(CloseDisposable);

            ApplyCommand.Subscribe(_ =>
            {
                // Looks up the chosen code among the filter's items with ==; if nothing matches,
                // SelectedItem becomes null.
                _filter.SelectedItem = _filter.Filter.Items.FirstOrDefault(f => f.Code == SelectedItemCode);
                CloseCommand.Trigger();
            });
        }

        public override Task Start()
        {
            if (_filter == null)
            {
                CloseCommand.Trigger();
            }

            return base.Start();
        }

        public ObservableRangeCollection<RadioItemViewModel> Options { get; private set; } = new ObservableRangeCollection<RadioItemViewModel>();

        public UICommand CloseCommand { get; private set; } = new UICommand();

        public UICommand<RadioItemViewModel> ToggleOptionCommand { get; private set; } = new UICommand<RadioItemViewModel>();

        public UICommand ApplyCommand { get; private set; } = new UICommand();

        public UICommand ClearOptionCommand { get; private set; } = new UICommand();

        /// <summary>
        /// Empty when the constructor found no filter.
        /// </summary>
        public string Title => _filter?.Filter?.Name ?? string.Empty;

        public string ApplyText => "Применить";

        public string ResetText => "Сбросить";

        public string NotFoundText => "По вашему запросу ничего не найдено";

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
                // Codes that differ only in case count as equal, so such a change raises no
                // notification.
                if (string.Equals(_selectedItemCode, value, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                _selectedItemCode = value;
                RaisePropertyChanged(nameof(SelectedItemCode));
            }
        }

        /// <summary>
        /// Full, unfiltered option list; Options always holds either all of it or a filtered
        /// subset.
        /// </summary>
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
                RaisePropertyChanged();
            }
        }

        public string SearchQuery
        {
            get => _searchQuery;
            set
            {
                // A query that differs from the current one only in case is ignored, so Options is
                // not filtered again.
                if (string.Equals(_searchQuery, value, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                _searchQuery = value;

                // A blank or whitespace-only query restores every option; otherwise only options
                // whose Title passes ContainsIgnoreCase against the query remain.
                if (string.IsNullOrWhiteSpace(_searchQuery))
                {
                    Options.ReplaceRange(AllOptions);
                }
                else
                {
                    Options.ReplaceRange(AllOptions.Where(o => o.Title.ContainsIgnoreCase(_searchQuery)));
                }

                // Recomputed after every refilter, so NotFound is true only when the current query
                // leaves no options.
                NotFound = !Options.Any();

                RaisePropertyChanged();
            }
        }

        private void ToggleOption(SearchFilterMultiItem option)
        {
            SelectedItemCode = option.Code;
        }

        public class Parameter
        {
            public string FilterCode { get; set; }

            public Parameter(string filterCode)
            {
                FilterCode = filterCode;
            }
        }

        private string _searchQuery = string.Empty;

        private List<RadioItemViewModel> _allOptions = new List<RadioItemViewModel>();

        private bool _notFound;

        private string _selectedItemCode;

        /// <summary>
        /// Wraps one SearchFilterMultiItem for the list: Title reads its Name, and Count renders
        /// its Counter as a string, so 12 becomes "12".
        /// </summary>
        public class RadioItemViewModel
        {
            public SearchFilterMultiItem Option { get; set; }

            public RadioItemViewModel(SearchFilterMultiItem option)
            {
                Option = option;
            }

            public string Title => Option.Name;

            public string Count => $"{Option.Counter}";
        }
    }
}
