/*
 * Daily quota state: successful requests counted since the window's first request.
 */
using System;

namespace Lanmerio.Common.Analytics.YandexAppMetrica;

public class LimitDataModel
{
    public int RequestLimit { get; set; }
    public int RequestsCount { get; set; }
    public DateTime? FirstRequestTime { get; set; }
}
