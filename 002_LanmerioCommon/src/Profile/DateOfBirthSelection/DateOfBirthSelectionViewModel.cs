/*
 * Drives a date-of-birth picker. An optional current date is passed in, the user picks a year,
 * month and day from three lists of item view models, and SaveCommand carries the result out while
 * CloseCommand ends the screen. Item taps arrive in OnDateSelectorItemChanged, which stores the
 * part in _currentYear, _currentMonth or _currentDay, moves the IsSelected mark in the matching
 * list and re-raises the save-button and subtitle properties. Start must run before the lists
 * exist; it first checks the allowed range and the initial date.
 */
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Profile.DateOfBirthSelection.Items.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace Lanmerio.Common.Profile.DateOfBirthSelection;

public partial class DateOfBirthSelectionViewModel : ScreenViewModel
{
    private const int MonthsInYear = 12;

    /// <remarks>
    /// Количество дней в месяце должно быть одинаковым для любого выбора, для выхода за максимальный лимит дней есть валидация
    /// </remarks>
    private const int DaysInMonth = 31;

    private readonly DateTime _minPossibleDate;

    private readonly DateTime _maxPossibleDate;

    private DateTime? _initialDate;

    private int _currentYear;

    private int _currentMonth;

    private int _currentDay;

    private readonly Subject<Unit> _closeCommand;

    private readonly Subject<DateTime> _saveCommand;

    private readonly IInfoMessageService _infoMessageService;

    private VisualState _state;

    private IReadOnlyList<YearSelectorItemViewModel> _allYearsCollection;

    private IReadOnlyList<MonthSelectorItemViewModel> _allMonthsCollection;

    private IReadOnlyList<DaySelectorItemViewModel> _allDaysCollection;

    public DateOfBirthSelectionViewModel(Parameter parameter, IInfoMessageService infoMessageService)
    {
        _minPossibleDate = new DateTime(1900, 1, 1);

        // The latest allowed birth date is 18 years and one day before today's local date: on the
        // 15th of a month it is the 14th of that month 18 years back. On 29 February AddYears
        // lands on 28 February, because the year 18 back is never a leap year, so the limit
        // becomes 27 February.
        _maxPossibleDate = DateTime.Now.Date
            .AddYears(-18)
            .AddDays(-1);

        // -1 marks a part as not chosen, and IsAllDatePartsSelected counts any value not above
        // zero as missing.
        _currentYear = -1;
        _currentMonth = -1;
        _currentDay = -1;
        _closeCommand = new Subject<Unit>();
        _saveCommand = new Subject<DateTime>();

        _state = VisualState.Default;

        _initialDate = parameter.CurrentDate;
        _infoMessageService = infoMessageService;

        InitCurrentDatePartsFromDate();
    }

    private void InitCurrentDatePartsFromDate()
    {
        if (!_initialDate.HasValue)
        {
            return;
        }

        _currentYear = _initialDate.Value.Year;
        _currentMonth = _initialDate.Value.Month;
        _currentDay = _initialDate.Value.Day;
    }

    public VisualState State
    {
        get => _state;
        private set
        {
            if (_state == value)
            {
                return;
            }

            _state = value;
            RaisePropertyChanged(nameof(State));
        }
    }

    public string CloseTitle => "Закрыть";

    public string ScreenTitle => "Дата рождения";

    public string ScreenSubtitle
    {
        get
        {
            if (IsAllDatePartsSelected == false)
            {
                return "Укажите дату";
            }

            return CurrentlySelectedDate.ToLongDateWithFullMonth().ToLower();
        }
    }

    public string SaveButtonTitle => "Сохранить";

    public bool IsSaveButtonEnabled
    {
        // Saving needs all three parts and a date other than the initial one. Comparing with !=
        // true also treats a missing initial date as different, so without one any complete choice
        // enables saving.
        get => IsAllDatePartsSelected && _initialDate?.Date.Equals(CurrentlySelectedDate) != true;
    }

    public string CancelButtonTitle => "Отмена";

    public IReadOnlyList<YearSelectorItemViewModel> YearsCollection
    {
        get => _allYearsCollection;

        private set
        {
            if (Equals(_allYearsCollection, value))
            {
                return;
            }

            _allYearsCollection = value;
            RaisePropertyChanged(nameof(YearsCollection));
        }
    }

    public IReadOnlyList<MonthSelectorItemViewModel> MonthsCollection
    {
        get => _allMonthsCollection;

        private set
        {
            if (Equals(_allMonthsCollection, value))
            {
                return;
            }

            _allMonthsCollection = value;
            RaisePropertyChanged(nameof(MonthsCollection));
        }
    }

    public IReadOnlyList<DaySelectorItemViewModel> AllDaysCollection
    {
        get => _allDaysCollection;

        private set
        {
            if (Equals(_allDaysCollection, value))
            {
                return;
            }

            _allDaysCollection = value;
            RaisePropertyChanged(nameof(AllDaysCollection));
        }
    }

    /// <summary>
    /// Example: an initial year four below the maximum year gives index 4.
    /// </summary>
    public int YearCollectionInitialPositionIndex
    {
        // The year list runs newest first, so it scrolls to the initial year, or to the top if there is none.
        get => _initialDate.HasValue ? _maxPossibleDate.Year - _initialDate.Value.Year : 0;
    }

    /// <summary>
    /// Months run January first, so March maps to index 2. With no initial date the whole
    /// expression is null and falls back to 0.
    /// </summary>
    public int MonthsCollectionInitialPositionIndex
    {
        get => _initialDate?.Month - 1 ?? 0;
    }

    public IObservable<Unit> CloseCommand
    {
        get => _closeCommand.Debounce(300);
    }

    public IObservable<DateTime> SaveCommand
    {
        get => _saveCommand.Debounce(300);
    }

    private bool IsAllDatePartsSelected
    {
        get => _currentYear > 0 && _currentMonth > 0 && _currentDay > 0;
    }

    private DateTime CurrentlySelectedDate
    {
        // The DateTime constructor throws for a part still at -1 or for a day past the month's
        // end, such as 31 in April. Read this only once all parts form a real date.
        get => new DateTime(_currentYear, _currentMonth, _currentDay).Date;
    }

    public override async Task Start()
    {
        State = VisualState.InProgress;

        // The range is empty only when the device clock reads no later than the first day of 1918,
        // which pushes the limit below 1 January 1900. The screen then shows the dialog and
        // closes.
        if (_maxPossibleDate < _minPossibleDate)
        {
            await ShowWrongSystemDateError(DateOfBirthSelectorInitializationErrorType.WrongSettings);

            State = VisualState.Default;

            _closeCommand.OnNext(Unit.Default);

            return;
        }

        if (_initialDate.HasValue)
        {
            // A preset date later than the limit is reported and cleared, so the position indexes
            // and the save-button check treat the screen as having no initial date.
            if (_initialDate.Value.Date > _maxPossibleDate)
            {
                await ShowWrongSystemDateError(DateOfBirthSelectorInitializationErrorType.WrongInitialDate);

                _initialDate = null;
            }
        }

        InitYears();
        InitMonths();
        InitDays();

        State = VisualState.Default;
    }

    public void OnCloseButtonSelected()
    {
        _closeCommand.OnNext(Unit.Default);
    }

    public void OnSaveButtonSelected()
    {
        _saveCommand.OnNext(CurrentlySelectedDate);
    }

    public void OnCancelButtonSelected()
    {
        // Clears the mark in each list and resets every part to -1, which disables saving and
        // brings back the prompt subtitle. The initial date is kept.
        RemoveSelectionForDatePartCollection(YearsCollection);
        RemoveSelectionForDatePartCollection(MonthsCollection);
        RemoveSelectionForDatePartCollection(AllDaysCollection);

        _currentYear = _currentMonth = _currentDay = -1;

        RaiseSelectionRelatedProperties();
    }

    /// <summary>
    /// Takes the part and value that an item reports. The properties are re-raised after the
    /// switch, so they see the updated part.
    /// </summary>
    private void OnDateSelectorItemChanged(Enums.DateSelectorItemDatePart datePart, int datePartValue)
    {
        switch (datePart)
        {
            case Enums.DateSelectorItemDatePart.Year:
                OnYearChanged(datePartValue);
                break;
            case Enums.DateSelectorItemDatePart.Month:
                OnMonthChanged(datePartValue);
                break;
            case Enums.DateSelectorItemDatePart.Day:
                OnDayChanged(datePartValue);
                break;
        }

        RaiseSelectionRelatedProperties();
    }

    private void OnMonthChanged(int selectedMonth)
    {
        _currentMonth = selectedMonth;

        UpdateDatePartSelectionProperty(MonthsCollection, _currentMonth);

        // With no year chosen yet the month is only marked; RefreshEnabledDays runs once a year is
        // known.
        if (_currentYear < 0)
        {
            return;
        }

        RefreshEnabledDays();
    }

    private void OnDayChanged(int selectedDay)
    {
        UpdateDatePartSelectionProperty(AllDaysCollection, selectedDay);

        _currentDay = selectedDay;
    }

    private void UpdateDatePartSelectionProperty(
        IReadOnlyList<BaseDateSelectorItemViewModel> datePartItemsCollection,
        int datePartValue)
    {
        RemoveSelectionForDatePartCollection(datePartItemsCollection);

        // First throws InvalidOperationException when no item holds the value, so the value has to
        // come from this same list.
        var item = datePartItemsCollection.First(item => item.DatePartValue == datePartValue);

        item.IsSelected = true;
    }

    private void RemoveSelectionForDatePartCollection(
        IReadOnlyList<BaseDateSelectorItemViewModel> datePartItemsCollection)
    {
        // Clears only the first selected item found. This relies on the selection methods keeping
        // at most one item marked per list.
        var itemWithSelectionReset =
            datePartItemsCollection.FirstOrDefault(item => item.IsSelected);

        if (itemWithSelectionReset != null)
        {
            itemWithSelectionReset.IsSelected = false;
        }
    }

    private void RaiseSelectionRelatedProperties()
    {
        RaisePropertyChanged(nameof(IsSaveButtonEnabled));
        RaisePropertyChanged(nameof(ScreenSubtitle));
    }

    /// <summary>
    /// The second sentence of the message depends on the type: WrongSettings asks the user to check
    /// the device date and time, and any other type says the current birth date holds an invalid
    /// value.
    /// </summary>
    private async Task ShowWrongSystemDateError(DateOfBirthSelectorInitializationErrorType errorType)
    {
        await _infoMessageService.ShowDialogAsync(
            title: "Ошибка",
            message: "Не удалось инициализировать форму выбора даты рождения. " +
                              (errorType == DateOfBirthSelectorInitializationErrorType.WrongSettings
                                  ? "Пожалуйста, проверьте настройки Даты и Времени устройства и убедитесь, что установлена актуальная дата."
                                  : "Текущая дата рождения содержит недопустимое значение!"),
            alertButtons: new[]
            {
                new AlertButton
                {
                    Title = "ОК",
                    Type = ActionType.Positive
                }
            }
        );
    }

    /// <summary>
    /// Carries the date to preselect; null opens the picker with nothing chosen.
    /// </summary>
    public class Parameter
    {
        public Parameter(DateTime? currentDate)
        {
            CurrentDate = currentDate;
        }

        public DateTime? CurrentDate { get; }
    }
}
