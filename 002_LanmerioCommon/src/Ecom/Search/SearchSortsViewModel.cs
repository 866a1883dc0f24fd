/*
 * Lets the user pick one sort order from the repository's CurrentSearchSorts and apply it. The
 * constructor seeds SelectedSort; Start then mirrors the repository's list into Sorts and keeps it
 * in step with collection changes. Choosing a sort changes only SelectedSort, and ApplyCommand
 * copies that choice onto the shared items' IsSelected flags and starts a new product search
 * through SearchProductsManager.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.Search.Infrastructure;
using Lanmerio.Common.Extensions;
using DryIoc;
using AsyncAwaitBestPractices;

namespace Lanmerio.Common.Ecom.Search
{
    public class SearchSortsViewModel : ScreenViewModel
    {
        private readonly SearchProductsRepository _searchRepository;

        private readonly SearchProductsManager _searchManager;

        private SortItemViewModel _selectedSort;

        public SearchSortsViewModel(SearchProductsRepository repository,
            SearchProductsManager manager)
        {
            _searchRepository = repository;
            _searchManager = manager;

            // First throws if no sort is marked selected, so the repository must hold a selected
            // item before this screen is built.
            SelectedSort = _searchRepository.CurrentSearchSorts.First(s => s.IsSelected);
        }

        public string Title => "Сортировка";

        public string ApplyText => "Применить";

        public ObservableRangeCollection<SortItemViewModel> Sorts { get; private set; } = new ObservableRangeCollection<SortItemViewModel>();

        public SortItemViewModel SelectedSort
        {
            get => _selectedSort;
            private set
            {
                if (Equals(_selectedSort, value))
                {
                    return;
                }

                _selectedSort = value;
                RaisePropertyChanged();
            }
        }

        public UICommand CloseCommand { get; private set; } = new UICommand();

        public UICommand ApplyCommand { get; private set; } = new UICommand();

        public UICommand<SortItemViewModel> SelectSortCommand { get; private set; } = new UICommand<SortItemViewModel>();

        public override async Task Start()
        {
            await base.Start();

            // StartWithDefault runs the handler once right away, which fills Sorts before any
            // change arrives; if no item is selected afterwards, the previous SelectedSort is
            // kept.
            _searchRepository.CurrentSearchSorts.CollectionChangedAsObservable().StartWithDefault().Subscribe(a =>
            {
                Sorts.ReplaceRange(_searchRepository.CurrentSearchSorts);
                SelectedSort = _searchRepository.CurrentSearchSorts.FirstOrDefault(s => s.IsSelected) ?? SelectedSort;
            }).AddTo(CloseDisposable);

            SelectSortCommand.PerformDebouncingTask(ivm =>
            {
                SelectedSort = ivm;
                return Task.CompletedTask;
            }).Subscribe().AddTo(CloseDisposable);
            
            ApplyCommand.Subscribe(_ => 
            {
                var current = _searchRepository.CurrentSearchSorts.FirstOrDefault(s => s.IsSelected);

                // Applying the sort that is already active, compared by Value, just closes without
                // starting a new search.
                if (current != null && current.Value == SelectedSort.Value)
                {
                    CloseCommand.Trigger();
                    return;
                }
                
                // Sets IsSelected on each sort whose Value equals the choice and clears it on the
                // rest; for example, switching from "price" to "rating" clears price and sets
                // rating.
                _searchRepository.CurrentSearchSorts.ForEach(s =>
                {
                    s.IsSelected = s.Value == SelectedSort.Value;
                });

                // The search is not awaited, so the screen closes while it is still running.
                _searchManager.ProductsBySearchQuery().SafeFireAndForget();
                CloseCommand.Trigger();
            }).AddTo(CloseDisposable);
        }
    }
}
