using Lanmerio.Common.AdminTool;

namespace Lanmerio.Common.Feedback;

/// <summary>
/// Takes the support phone from the remote app config; empty until the config is loaded.
/// </summary>
public class FeedbackContactsProvider : IFeedbackContactsProvider
{
    private readonly IAdminContext _adminContext;

    public FeedbackContactsProvider(IAdminContext adminContext)
    {
        _adminContext = adminContext;
    }

    public string Phone => _adminContext.AppConfig?.FeedbackConfig?.PhoneNumber ?? string.Empty;
}
