/*
 * Drives the transaction history screen. On Start it builds one filter item per TransactionType
 * value and then loads transactions for the current date range and selected type. Picking a type,
 * saving a period or clearing the period each start a new load as a fire-and-forget task. Every
 * load reads FromDate, ToDate and the selected filter item, then sets State to Error, Empty or
 * Default, and replaces Transactions only on success. The period picker, type clicks and
 * navigation to details reach the view through subjects exposed as observables.
 */
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Cashback.Transactions.Services;
using Lanmerio.Common.Cashback.Transactions.Models;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using System.Reactive.Subjects;
using System.Reactive;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.Cashback.Transactions.Enums;
using Lanmerio.Common.Common.Calendar.Models;
using System;
using Lanmerio.Common.Cashback.Transactions.ViewModels.Details;
using Lanmerio.Common.Cashback.Transactions.Enums.Extensions;
using AsyncAwaitBestPractices;

namespace Lanmerio.Common.Cashback.Transactions.ViewModels.History
{
    public class TransactionsViewModel : ScreenViewModel
    {
        /// <summary>
        /// Replaced in one step on a successful load. After an Error or Empty result the previous
        /// rows are still in the collection.
        /// </summary>
        public ObservableRangeCollection<TransactionItemViewModel> Transactions { get; } = new();

        public ObservableRangeCollection<TransactionTypeItemViewModel> TransactionTypes { get; } = new();

        public TransactionsViewModel(
            ITransactionsService transactionsService,
            DefaultErrorTranslator defaultErrorTranslator,
            Func<TransactionModel, ICollection<IDisposable>, TransactionItemViewModel> transactionViewModelFactory,
            Func<TransactionType, ICollection<IDisposable>, TransactionTypeItemViewModel> filterViewModelFactory) 
        {
            _transactionsService = transactionsService;
            _defaultErrorTranslator = defaultErrorTranslator;
            _transactionViewModelFactory = transactionViewModelFactory;
            _filterViewModelFactory = filterViewModelFactory;
        }

        #region Strings

        public string ErrorButtonText => "Повторить";

        public string PeriodTitle => "Период";

        public string FilterBlockTitle => "Тип операции";

        public string Title => "История операций";

        public string EmptyTitle => "Вы ещё не совершали операций.";
        public string EmptyMessage => "Совершайте покупки или участвуйте в акциях для отображения информации";
        #endregion

        #region Variables
        private VisualState _state = VisualState.Default;

        /// <summary>
        /// Shown until a failed load replaces this text, and the title below, with values from
        /// DefaultErrorTranslator.
        /// </summary>
        private string _errorTitle = "Упс! Что-то пошло не так.";

        private string _errorMessage = "Небольшие технические проблемы,\nпопробуйте обновить экран.";

        private readonly Subject<Unit> _openPeriodSelector = new();

        private readonly Subject<TransactionTypeItemViewModel> _typeClick = new();

        private readonly Subject<TransactionDetailsViewModel.Parameter> _navigateToDetails = new();

        #endregion

        #region Properties           

        public VisualState State
        {
            get => _state;
            private set => Set(ref _state, value);
        }

        public string ErrorTitle
        {
            get => _errorTitle;
            private set => Set(ref _errorTitle, value);
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            private set => Set(ref _errorMessage, value);
        }

        public string PeriodValue
        {
            get => _periodValue;
            private set => Set(ref _periodValue, value);
        }

        public bool IsFilterBlockVisible
        {
            get => _isFilterBlockVisible;
            private set => Set(ref _isFilterBlockVisible, value);
        }

        public bool IsPeriodBlockVisible
        {
            get => _isPeriodBlockVisible;
            private set => Set(ref _isPeriodBlockVisible, value);
        }

        public DateTime? FromDate
        {
            get => _fromDate;
            private set => Set(ref _fromDate, value);
        }

        public DateTime? ToDate
        {
            get => _toDate;
            private set => Set(ref _toDate, value);
        }

        public IObservable<Unit> OnOpenPeriodSelector => _openPeriodSelector.Debounce();
        public IObservable<TransactionTypeItemViewModel> OnTypeClick => _typeClick.Debounce();
        public IObservable<TransactionDetailsViewModel.Parameter> OnNavigateToDetails => _navigateToDetails.Debounce();

        #endregion

        #region ScreenViewModel
        public override async Task Start()
        {
            await base.Start();

            InitFilters();

            await LoadTransactionsAsync();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// When no filter item is selected, selectedType is null and the type filter is sent as
        /// null. For example, after TypeClick on an item whose Id is 2, filters is 2.
        /// </summary>
        public async Task LoadTransactionsAsync()
        {
            State = VisualState.InProgress;

            var selectedType = TransactionTypes.FirstOrDefault(c => c.IsSelected);

            var response = await _transactionsService.GetTransactionsAsync(FromDate, ToDate, selectedType?.Id);

            if (response.IsFailure)
            {
                State = VisualState.Error;
                (ErrorTitle, ErrorMessage) = _defaultErrorTranslator.Translate(response.Error);
                return;
            }

            // IsNullOrEmpty covers both a null list and a list with zero items, and both lead to
            // the Empty state.
            if (response.Value.Transactions.IsNullOrEmpty())
            {
                State = VisualState.Empty;
                return;
            }

            // Every row and every filter item receives the same CloseDisposable collection through
            // its factory.
            Transactions.ReplaceRange(response.Value.Transactions.Select(c => _transactionViewModelFactory(c, CloseDisposable)));

            State = VisualState.Default;
        }

        public void OpenPeriodSelector()
        {
            _openPeriodSelector.OnNext(Unit.Default);
        }

        /// <summary>
        /// Hides the filter block, shows the period block and clears any selected type, so the
        /// reload that follows filters by dates only. PeriodValue joins the two dates, each
        /// formatted by ToLongDateWithFullMonth, with " — " between them.
        /// </summary>
        public void SavePeriod(DateTimeInterval interval)
        {
            IsFilterBlockVisible = false;
            IsPeriodBlockVisible = true;
            PeriodValue = $"{interval.From.ToLongDateWithFullMonth()} — {interval.To.ToLongDateWithFullMonth()}";
            FromDate = interval.From;
            ToDate = interval.To;

            var selectedType = TransactionTypes.FirstOrDefault(c => c.IsSelected);
            if (selectedType is not null)
                selectedType.IsSelected = false;

            LoadTransactionsAsync().SafeFireAndForget();
        }

        /// <summary>
        /// Resets the range to the same three months ending now in UTC that the field initializers
        /// use, then reloads. It does not set IsFilterBlockVisible back to true.
        /// </summary>
        public void ClearPeriod()
        {
            IsPeriodBlockVisible = false;
            PeriodValue = string.Empty;
            FromDate = DateTime.UtcNow.AddMonths(-3);
            ToDate = DateTime.UtcNow;

            LoadTransactionsAsync().SafeFireAndForget();
        }

        /// <summary>
        /// Has to run before the first load, because LoadTransactionsAsync reads TransactionTypes,
        /// and Start keeps that order. Calling it again would replace every item and lose the
        /// current selection.
        /// </summary>
        private void InitFilters()
        {
            var types = EnumHelper.GetEnumList<TransactionType>();
            TransactionTypes.ReplaceRange(types.Select(c => _filterViewModelFactory(c, CloseDisposable)));

            IsFilterBlockVisible = true;
        }

        /// <summary>
        /// Afterwards exactly the item equal to vm is selected, or none if vm is not in the list.
        /// Tapping the already selected item keeps it selected. The period is left unchanged, so
        /// the reload uses both the dates and the new type.
        /// </summary>
        public void TypeClick(TransactionTypeItemViewModel vm)
        {
            foreach (var item in TransactionTypes)
            {
                item.IsSelected = item == vm;
            }

            _typeClick.OnNext(vm);
            LoadTransactionsAsync().SafeFireAndForget();
        }

        public void NavigateToDetails(TransactionItemViewModel vm)
        {
            _navigateToDetails.OnNext(new(vm.TransactionId));
        }
        #endregion

        #region Services

        private readonly ITransactionsService _transactionsService;

        private readonly DefaultErrorTranslator _defaultErrorTranslator;

        #endregion

        #region Private variables
        private readonly Func<TransactionModel, ICollection<IDisposable>, TransactionItemViewModel> _transactionViewModelFactory;

        private readonly Func<TransactionType, ICollection<IDisposable>, TransactionTypeItemViewModel> _filterViewModelFactory;

        private bool _isFilterBlockVisible;

        private bool _isPeriodBlockVisible;

        private string _periodValue = string.Empty;

        /// <summary>
        /// The initial range is three months back from construction time, in UTC; AddMonths clamps
        /// the day when the target month is shorter.
        /// </summary>
        private DateTime? _fromDate = DateTime.UtcNow.AddMonths(-3);

        private DateTime? _toDate = DateTime.UtcNow;
        #endregion
    }
}
