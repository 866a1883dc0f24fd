using System;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.SupportChat.ItemViewModels;

/// <summary>
/// Date header above the first message of a day.
/// </summary>
public class DateItemViewModel : BaseSupportChatItemViewModel
{
    public DateItemViewModel(DateTime date)
    {
        Date = date.Date;
    }

    public DateTime Date { get; }

    public string DateText => Date == DateTime.Now.Date ? "Сегодня" : DateTimeExtensions.ToDayAndMonth(Date);
}
