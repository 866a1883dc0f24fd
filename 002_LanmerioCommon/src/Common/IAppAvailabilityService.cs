namespace Lanmerio.Common.Common
{
    /// <summary>
    /// Which third-party apps the device can open; the platform head implements it.
    /// </summary>
    public interface IAppAvailabilityService
    {
        bool MirPayAvailable { get; }
    }
}
