/*
 * Loads one transaction by id when the screen starts and exposes it as display strings. Start
 * awaits base.Start and then the load. The load sets State to InProgress and asks
 * ITransactionsService for the id carried by Parameter. On success it fills Name, TransactionDate,
 * Amount, AppName and IsPositiveTransaction and sets State back to Default. On failure it shows an
 * error snackbar and pushes a dismiss signal. Both the public Dismiss method and a failed load
 * feed the single dismiss subject that the view observes through OnDismiss.
 */
using System;
using System.Threading.Tasks;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors;
using Lanmerio.Common.Cashback.Transactions.Services;
using Lanmerio.Common.Cashback.Transactions.Models;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using System.Reactive.Subjects;
using System.Reactive;
using Lanmerio.Common.Cashback.Transactions.Enums;
using Lanmerio.Common.Cashback.Transactions.Enums.Extensions;

namespace Lanmerio.Common.Cashback.Transactions.ViewModels.Details
{
    public class TransactionDetailsViewModel : ScreenViewModel
    {
        public TransactionDetailsViewModel(
            Parameter parameter,
            ITransactionsService transactionsService,
            IInfoMessageService infoMessageService) 
        {
            _parameter = parameter;
            _transactionsService = transactionsService;
            _infoMessageService = infoMessageService;
        }

        #region Strings

        public string LanmerioAppTitle => "Приложение ТОРГСИТИ";

        public string CommonError => "Произошла ошибка. Пожалуйста, повторите попытку позже.";
        #endregion

        #region Variables
        private VisualState _state = VisualState.Default;

        private string _name = string.Empty;

        private string _transactionDate = string.Empty;

        private string _amount = string.Empty;

        private string _appName = string.Empty;

        private bool _isPositiveTransaction;

        /// <summary>
        /// Shared by Dismiss and the failure branch of the load, so a failed load closes the screen
        /// the same way a user dismissal does.
        /// </summary>
        private readonly Subject<Unit> _dismiss = new();

        #endregion

        #region Properties           

        public VisualState State
        {
            get => _state;
            private set => Set(ref _state, value);
        }

        public string Name
        {
            get => _name;
            private set => Set(ref _name, value);
        }

        public string TransactionDate
        {
            get => _transactionDate;
            private set => Set(ref _transactionDate, value);
        }

        public string Amount
        {
            get => _amount;
            private set => Set(ref _amount, value);
        }

        public string AppName
        {
            get => _appName;
            private set => Set(ref _appName, value);
        }

        public bool IsPositiveTransaction
        {
            get => _isPositiveTransaction;
            private set => Set(ref _isPositiveTransaction, value);
        }

        public IObservable<Unit> OnDismiss => _dismiss.Debounce();

        #endregion

        #region ScreenViewModel
        /// <summary>
        /// The returned task finishes only after the details load completes, whether it succeeded
        /// or failed.
        /// </summary>
        public override async Task Start()
        {
            await base.Start();

            await LoadTransactionDetailsAsync();
        }
        #endregion

        #region Public Methods
        public void Dismiss()
        {
            _dismiss.OnNext(Unit.Default);
        }


        #endregion

        #region Private Methods
        /// <summary>
        /// On failure State is left at InProgress, because the method returns before reaching the
        /// reset to Default.
        /// </summary>
        private async Task LoadTransactionDetailsAsync()
        {
            State = VisualState.InProgress;

            var response = await _transactionsService.GetTransactionDetailsAsync(_parameter.TransactionId);

            if (response.IsFailure)
            {
                _infoMessageService.ShowSnackbar(CommonError, SnackbarImage.Error);

                _dismiss.OnNext(Unit.Default);
                return;
            }

            // Each assignment raises its own change notification through Set. State returns to
            // Default only after all five values are set.
            Name = response.Value.TransactionType.GetDescription();
            TransactionDate = response.Value.TransactionDate.ToTransactionDateTime();
            // The text depends on both the type and the amount, so two transactions with the same
            // amount but different types can display differently.
            Amount = response.Value.TransactionType.GetAmountString(response.Value.PaymentAmount);
            AppName = GetAppName(response.Value.TerminalId);
            IsPositiveTransaction = response.Value.TransactionType.IsPositiveTransaction();

            State = VisualState.Default;
        }

        /// <summary>
        /// Matches the exact terminal id string. Any other value, null included, falls to the
        /// discard case. For example, the mock details with "00555511" give the site-purchase
        /// label.
        /// </summary>
        private string GetAppName(string terminalId) =>
            terminalId switch
            {
                "00555511" => "Покупка на сайте shop.example",
                "00555522" => "Пополнение ТоргСити Pay",
                _ => "Покупка в магазине ТоргСити"
            };
        #endregion

        #region Services

        #endregion

        #region Navigation
        /// <summary>
        /// Navigation argument for this screen. TransactionsViewModel.NavigateToDetails creates it
        /// from a list row's TransactionId.
        /// </summary>
        public class Parameter
        {
            public Parameter(long transactionId)
            {
                TransactionId = transactionId;
            }

            /// <summary>
            /// The private setter means only the constructor assigns it.
            /// </summary>
            public long TransactionId { get; private set; }
        }

        private readonly Parameter _parameter;

        private readonly ITransactionsService _transactionsService;

        private readonly IInfoMessageService _infoMessageService;
        #endregion
    }
}
