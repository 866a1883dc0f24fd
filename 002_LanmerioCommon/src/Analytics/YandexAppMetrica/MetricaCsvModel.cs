/*
 * One CSV batch of metrica events and whether it was uploaded.
 */
namespace Lanmerio.Common.Analytics.YandexAppMetrica;

public class MetricaCsvModel
{
    public bool IsSent;
    public string CsvData = string.Empty;
}
