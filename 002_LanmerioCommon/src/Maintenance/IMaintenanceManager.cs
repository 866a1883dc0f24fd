namespace Lanmerio.Common.Maintenance;

/// <summary>
/// Maintenance check, to run before normal work.
/// </summary>
public interface IMaintenanceManager
{
    #region Методы
    
    /// <summary>
    /// Получить флаг - требуются технические работы
    /// </summary>
    public Task<bool> CheckMaintenance();

    #endregion
}
