/*
 * Drives a screen for editing one multi-choice filter. It copies the item's selected codes and
 * lists the filter's active options with a title search. Toggling or clearing changes only those
 * codes, not the item itself. Apply sets a flag and closes the screen. On Dispose, the parameter's
 * task completes with the filter items whose codes are selected, or with null when Apply never
 * ran.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.ProducModels.Filters;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.Ecom.Products.ViewModels.Filters
{
    public sealed class ProductMultiCheckFilterViewModel : ScreenViewModel<ProductMultiCheckFilterViewModel.Parameter>
    {
        /// <summary>
        /// Carries the item being edited, and through its base a task completion source whose
        /// result is the chosen items.
        /// </summary>
        public sealed class Parameter : BrokeredParameter<IEnumerable<ProductFilterMultiItem>>
        {
            public Parameter(ProductMultiCheckFilterItemViewModel item)
            {
                Item = item;
            }

            public ProductMultiCheckFilterItemViewModel Item { get; }
        }

        public ProductMultiCheckFilterViewModel(BrokerToken parameter) : base(parameter)
        {
            // The working selection is kept as a separate list of codes, so toggles on this screen
            // leave the item's own SelectedItems alone.
            SelectedItemCodes.AddRange(Argument.Item.SelectedItems.Select(i => i.Code));

            SearchQuery = string.Empty;

            // Only options flagged IsForActive are listed. Codes already selected for other items
            // stay in SelectedItemCodes and still reach the result, because Dispose joins against
            // all of Filter.Items.
            AllOptions.AddRange(
                Argument.Item.Filter.Items
                    .Where(i => i.IsForActive)
                    .Select(item => new MultiCheckItemViewModel(item)));
            // Options has to be filled here: _searchQuery already starts empty, so the SearchQuery
            // assignment above returns early and never populates the list.
            Options.ReplaceRange(AllOptions);

            ClearOptionsCommand
                .Subscribe(_ => ClearOptions())
                .AddTo(CloseDisposable);

            ToggleOptionCommand
                .Subscribe(option => ToggleOption(option.Option))
                .AddTo(CloseDisposable);

            // The flag is set before CloseCommand is triggered, since Dispose reports the
            // selection only when the flag is already true.
            ApplyCommand
                .Subscribe(_ =>
                {
                    _applyChanges = true;
                    CloseCommand.Trigger();
                })
                .AddTo(CloseDisposable);
        }

        /// <summary>
        /// False until Apply runs; it is the only thing that turns a close into a result other than
        /// null.
        /// </summary>
        bool _applyChanges;

        List<MultiCheckItemViewModel> AllOptions
        {
            get => allOptions;
            set
            {
                if (Equals(allOptions, value)) return;

                allOptions = value;
                RaisePropertyChanged();
            }
        }

        ObservableRangeCollection<MultiCheckItemViewModel> options = new();
        private string _searchQuery = string.Empty;
        private List<MultiCheckItemViewModel> allOptions = new();

        public ObservableRangeCollection<MultiCheckItemViewModel> Options
        {
            get => options;
            private set
            {
                if (Equals(options, value)) return;
                options = value;
                RaisePropertyChanged();
            }
        }

        ObservableRangeCollection<string> selectedItemCodes = new();

        public ObservableRangeCollection<string> SelectedItemCodes
        {
            get => selectedItemCodes;
            private set
            {
                if (Equals(selectedItemCodes, value)) return;
                selectedItemCodes = value;
                RaisePropertyChanged();
            }
        }

        public UICommand ClearOptionsCommand { get; } = new UICommand();
        UICommand closeCommand = new();

        public UICommand CloseCommand
        {
            get => closeCommand;
            private set
            {
                if (Equals(closeCommand, value)) return;
                closeCommand = value;
                RaisePropertyChanged();
            }
        }

        UICommand<MultiCheckItemViewModel> toggleOptionCommand = new();

        public UICommand<MultiCheckItemViewModel> ToggleOptionCommand
        {
            get => toggleOptionCommand;
            private set
            {
                if (Equals(toggleOptionCommand, value)) return;
                toggleOptionCommand = value;
                RaisePropertyChanged();
            }
        }

        UICommand applyCommand = new();

        public UICommand ApplyCommand
        {
            get => applyCommand;
            private set
            {
                if (Equals(applyCommand, value)) return;
                applyCommand = value;
                RaisePropertyChanged();
            }
        }

        public string SearchQuery
        {
            get => _searchQuery;
            set
            {
                if (string.Equals(_searchQuery, value)) return;
                _searchQuery = value;

                // A blank or whitespace-only query shows every option; otherwise only options
                // whose title passes ContainsIgnoreCase with the query are shown.
                if (string.IsNullOrWhiteSpace(_searchQuery))
                {
                    Options.ReplaceRange(AllOptions);
                }
                else
                {
                    Options.ReplaceRange(
                        AllOptions.Where(
                            o => o.Title.ContainsIgnoreCase(_searchQuery)));
                }

                // NotFound is recomputed on each query change, so it is also true for a blank
                // query when AllOptions is empty.
                NotFound = !Options.Any();
                RaisePropertyChanged();
            }
        }

        public string Title => Argument.Item?.Filter?.Name ?? string.Empty;
        public string ApplyText => "Применить";
        public string ResetText => "Сбросить";
        public string SearchPlaceholder => "Поиск";
        public string NotFoundText => "По вашему запросу ничего не найдено";

        bool notFound;

        public bool NotFound
        {
            get => notFound;
            private set
            {
                if (notFound == value)
                    return;

                notFound = value;
                RaisePropertyChanged();
            }
        }

        public override Task Start()
        {
            // Without an item to edit, the screen closes immediately.
            if (Argument.Item == null)
            {
                CloseCommand.Trigger();
            }

            return base.Start();
        }

        private void ToggleOption(ProductFilterMultiItem option)
        {
            // Toggling works on codes, so this path never adds the same code twice.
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
            SelectedItemCodes.Clear();
        }

        public override void Dispose()
        {
            base.Dispose();
            // Null is the result for any close without Apply.
            IEnumerable<ProductFilterMultiItem> filter = null;
            if (_applyChanges)
            {
                // Join keeps Filter.Items order and emits each item whose code is selected; codes
                // that match no item are dropped. For example, items A, B, C with codes [C, A]
                // give [A, C].
                filter = Argument.Item.Filter.Items.Join(SelectedItemCodes, (i) => i.Code, (j) => j, (i, j) => i)
                    .ToList();
            }

            // TrySetResult leaves an already completed task alone, so a repeated Dispose does not
            // throw.
            Argument.TaskCompletionSource.TrySetResult(filter);
        }

        public sealed class MultiCheckItemViewModel
        {
            /// <summary>
            /// Wraps one option for a list row. ToggleOptionCommand passes this wrapper, and the
            /// screen unwraps Option to toggle its code.
            /// </summary>
            public ProductFilterMultiItem Option { get; }

            public MultiCheckItemViewModel(ProductFilterMultiItem option)
            {
                Option = option;
            }

            public string Title => Option.Name;

            public string Count => $"{Option.Counter}";
        }
    }
}
