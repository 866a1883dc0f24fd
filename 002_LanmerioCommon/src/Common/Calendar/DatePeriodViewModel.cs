using System;
using System.Reactive.Subjects;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common.Calendar.Enums;
using Lanmerio.Common.Common.Calendar.Models;

namespace Lanmerio.Common.Common.Calendar;

/// <summary>
/// Dialog that picks a from/to period: each end opens a date picker, OK is allowed only once both
/// ends are set and "from" is not after "to", and OK hands the period back.
/// </summary>
public class DatePeriodViewModel : ScreenViewModel
{
    private readonly Subject<IntervalPoint> _openCalendar = new();
    private readonly Subject<DateTimeInterval> _ok = new();

    private DateTime? _from;
    private DateTime? _to;

    public string Title => "Период";

    public string Message => "Выберите даты начала и конца периода";

    public string OkButtonText => "Применить";

    public string CancelButtonText => "Отмена";

    public IObservable<IntervalPoint> OnOpenCalendar => _openCalendar;

    public IObservable<DateTimeInterval> OnOk => _ok;

    public string FromText => _from?.ToString("dd.MM.yyyy") ?? "С";

    public string ToText => _to?.ToString("dd.MM.yyyy") ?? "По";

    public bool IsValid => _from.HasValue && _to.HasValue && _from.Value <= _to.Value;

    public void OpenCalendar(IntervalPoint point)
    {
        _openCalendar.OnNext(point);
    }

    /// <summary>
    /// The picker opens on today, which is also the latest date it allows.
    /// </summary>
    public DateTime GetInitDateTime() => DateTime.Today;

    public void SetValue(DateTime date, IntervalPoint point)
    {
        if (point == IntervalPoint.From)
        {
            _from = date.Date;
            RaisePropertyChanged(nameof(FromText));
        }
        else
        {
            // The end of the period takes in the whole last day.
            _to = date.Date.AddDays(1).AddTicks(-1);
            RaisePropertyChanged(nameof(ToText));
        }

        RaisePropertyChanged(nameof(IsValid));
    }

    public void Ok()
    {
        if (!IsValid)
        {
            return;
        }

        _ok.OnNext(new DateTimeInterval(_from!.Value, _to!.Value));
    }
}
