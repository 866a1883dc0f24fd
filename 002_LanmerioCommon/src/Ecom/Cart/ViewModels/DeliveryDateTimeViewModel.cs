/*
 * Lets the user pick a delivery or pickup date and then a time slot from the dates given in the
 * parameter, and publishes the pair through SaveCommand. The IsSelected flags on the item view
 * models mark the current choice, and the private SelectedDate and SelectedTime hold it. Choosing
 * a date clears any earlier choice and reloads DeliveryTimes with that date's slots. Initialize
 * restores a previous choice only when both a date and one of its times are already flagged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lanmerio.Common.Base;
using Lanmerio.Common.Ecom.Cart.Enums;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Logs;
#nullable disable
namespace Lanmerio.Common.Ecom.Cart.ViewModels
{
    public class DeliveryDateTimeViewModel : ScreenViewModel
    {
        private readonly Parameter _parameter;
        private readonly Subject<SelectedDateTime> _saveSubject = new Subject<SelectedDateTime>();
        private readonly ILogService _logService;
        private readonly IEcomContext _ecomContext;
        private DeliveryDateItemViewModel _selectedDate;
        private DeliveryTimeItemViewModel _selectedTime;

        public DeliveryDateTimeViewModel(Parameter parameter, ILogService logService, IEcomContext ecomComtext)
        {
            _parameter = parameter;
            _ecomContext = ecomComtext;
            // The collection is built from the parameter's list, so the item view models are
            // shared with whoever built the parameter, and IsSelected changes made here show
            // through to them.
            DeliveryDates = new ObservableRangeCollection<DeliveryDateItemViewModel>(parameter.Dates);
            DeliveryTimes = new ObservableRangeCollection<DeliveryTimeItemViewModel>();
            _logService = logService;
            Initialize();
        }

        public string DateTitle => "Дата";

        /// <summary>
        /// The text changes with ReceivingMethod: Delivery gives the delivery wording, and every
        /// other method gives the pickup wording. ReceiveTimeSubTitleString and ReceiveTimeString
        /// follow the same rule.
        /// </summary>
        public string ReceiveTimeTitleString =>
            "Выберите время " + (_ecomContext.ReceivingMethod ==
                                 AddressStoreSelection.ReceivingMethod.Delivery
                ? "доставки"
                : "получения");

        public string ReceiveTimeSubTitleString =>
            (_ecomContext.ReceivingMethod == AddressStoreSelection.ReceivingMethod.Delivery
                ? "Мы доставим ваши покупки в указанный вами временной промежуток"
                : "Мы подготовим ваш заказ к указанному времени") ?? "";

        public string ReceiveTimeString =>
            "Время " + (_ecomContext.ReceivingMethod == AddressStoreSelection.ReceivingMethod.Delivery
                ? "доставки"
                : "получения");

        public string SaveButtonText => "Сохранить выбранное время";

        public string ClearButtonText => "Очистить";

        public ObservableRangeCollection<DeliveryDateItemViewModel> DeliveryDates { get; }

        public ObservableRangeCollection<DeliveryTimeItemViewModel> DeliveryTimes { get; }

        /// <summary>
        /// Stays in sync because both private setters raise PropertyChanged for CanSave whenever
        /// the selection changes.
        /// </summary>
        public bool CanSave => SelectedDate != null && SelectedTime != null;

        public IObservable<SelectedDateTime> SaveCommand => _saveSubject;

        private DeliveryDateItemViewModel SelectedDate
        {
            get => _selectedDate;
            set
            {
                if (Equals(_selectedDate, value))
                    return;
                _selectedDate = value;
                RaisePropertyChanged(nameof(CanSave));
                RaisePropertyChanged(nameof(SelectedDate));
            }
        }

        private DeliveryTimeItemViewModel SelectedTime
        {
            get => _selectedTime;
            set
            {
                if (Equals(_selectedTime, value))
                    return;
                _selectedTime = value;
                RaisePropertyChanged(nameof(CanSave));
                RaisePropertyChanged(nameof(SelectedTime));
            }
        }

        public override async Task OnResumed()
        {
            _logService.LogInfo("DeliveryPickerViewModel", "Открыт блок выбора времени доставки", LogType.UserAction, SystemType.MobileApp);
            await base.Start();
        }

        /// <summary>
        /// Clear runs before DeliveryTimes is replaced, so the old date's time flags are reset
        /// while they are still in the list. After that, the new date is flagged and its slots are
        /// shown with no time selected.
        /// </summary>
        public void OnDateSelected(DeliveryDateItemViewModel selectedDate)
        {
            Clear();
            SelectedDate = selectedDate;
            selectedDate.IsSelected = true;
            DeliveryTimes.ReplaceRange(selectedDate.Times);
        }

        /// <summary>
        /// All listed slots are unflagged first, so at most one time shows as selected.
        /// </summary>
        public void OnTimeSelected(DeliveryTimeItemViewModel selectedTime)
        {
            foreach (var deliveryTimeItemViewModel in DeliveryTimes)
                deliveryTimeItemViewModel.IsSelected = false;
            selectedTime.IsSelected = true;
            SelectedTime = selectedTime;
        }

        /// <summary>
        /// Emits whatever is currently selected. CanSave tells the view whether both parts are set.
        /// </summary>
        public void Save() => _saveSubject.OnNext(new SelectedDateTime(SelectedDate, SelectedTime));

        /// <summary>
        /// Resets the stored selection and the flags of all dates and of the currently listed
        /// times. The contents of DeliveryTimes stay as they are.
        /// </summary>
        public void Clear()
        {
            SelectedDate = null;
            SelectedTime = null;
            foreach (var deliveryDateItemViewModel in DeliveryDates)
                deliveryDateItemViewModel.IsSelected = false;
            foreach (var deliveryTimeItemViewModel in DeliveryTimes)
                deliveryTimeItemViewModel.IsSelected = false;
        }

        /// <summary>
        /// Takes the first flagged date and the first flagged time within it. If either is missing,
        /// the method returns early, leaving DeliveryTimes empty and nothing selected. The date
        /// item's own IsSelected flag is left untouched in that case.
        /// </summary>
        private void Initialize()
        {
            var deliveryDateItemViewModel = _parameter.Dates.FirstOrDefault(x => x.IsSelected);
            var timeItemViewModel = deliveryDateItemViewModel?.Times.FirstOrDefault(x => x.IsSelected);
            if (deliveryDateItemViewModel == null || timeItemViewModel == null)
                return;
            DeliveryTimes.ReplaceRange(deliveryDateItemViewModel.Times);
            SelectedDate = deliveryDateItemViewModel;
            SelectedTime = timeItemViewModel;
        }

        public class Parameter
        {
            public List<DeliveryDateItemViewModel> Dates { get; }

            public Parameter(List<DeliveryDateItemViewModel> dates) => Dates = dates;
        }
    }
}
