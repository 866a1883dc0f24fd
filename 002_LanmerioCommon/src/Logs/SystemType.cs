namespace Lanmerio.Common.Logs
{
    /// <summary>
    /// The system a log entry is about.
    /// </summary>
    public enum SystemType
    {
        MobileApp,
        ECom,
        PersonalAccount,
        YandexAppMetrica,
        RocketRetail
    }
}
