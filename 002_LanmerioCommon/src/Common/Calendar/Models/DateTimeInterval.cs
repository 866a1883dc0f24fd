using System;

namespace Lanmerio.Common.Common.Calendar.Models;

/// <summary>
/// A chosen period, both ends included.
/// </summary>
public class DateTimeInterval
{
    public DateTimeInterval(DateTime from, DateTime to)
    {
        From = from;
        To = to;
    }

    public DateTime From { get; }

    public DateTime To { get; }
}
