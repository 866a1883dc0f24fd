/*
 * Newtonsoft.Json ISO date converter whose fixed format writes whole seconds with no fraction,
 * followed by the character Z.
 */
using Newtonsoft.Json.Converters;

namespace Lanmerio.Common.Recommendations.API;

/// <summary>
/// Конвертер даты
/// </summary>
public class Iso8601DateTimeConverter : IsoDateTimeConverter
{
    private const string DefaultDateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ssZ";

    /// <inheritdoc />
    public Iso8601DateTimeConverter() : base()
    {
        DateTimeFormat = DefaultDateTimeFormat;
    }
}
