namespace Lanmerio.Common.AdminTool.Models
{
    /// <summary>
    /// Recommendation service section of the app settings; the app reads none of its fields yet.
    /// </summary>
    public class RocketRetailModel
    {
    }
}
