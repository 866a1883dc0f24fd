namespace Lanmerio.Common.HardUpdate;

/// <summary>
/// Shown when the backend refuses this app version: the platform opens the hard update screen
/// with the backend's message.
/// </summary>
public interface IHardUpdateManager
{
    void OnHardUpdateRequired(HardUpdateViewModel.Parameter parameter);
}
