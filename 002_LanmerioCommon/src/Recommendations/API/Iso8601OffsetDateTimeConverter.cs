using Newtonsoft.Json.Converters;

namespace Lanmerio.Common.Recommendations.API;

/// <summary>
/// Конвертер формата даты
/// Данный настройка устанавливает формат отправки даты и времени в JSON
/// </summary>
public class Iso8601OffsetDateTimeConverter : IsoDateTimeConverter
{
    /// <summary>
    /// The format writes seven fractional digits and a numeric offset, for example
    /// 2024-01-02T03:04:05.1234567+03:00.
    /// </summary>
    private const string DefaultDateTimeFormat = @"yyyy-MM-ddTHH\:mm\:ss.fffffffzzz";

    /// <inheritdoc />
    public Iso8601OffsetDateTimeConverter() : base()
    {
        DateTimeFormat = DefaultDateTimeFormat;
    }
}
