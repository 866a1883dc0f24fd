/*
 * Builds support links from the admin context's app config: a mailto link whose body is the
 * collected device data, and tel links.
 */
using System;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Feedback;

namespace Lanmerio.Common.Navigation;

/// <summary>
/// Takes the support phone and e-mail from the app config.
/// </summary>
public class ExternalAppsLinkCreator : IExternalAppsLinkCreator
{
    private readonly IAdminContext _adminContext;
    private readonly IFeedbackUserDataCollector _feedbackUserDataCollector;

    public ExternalAppsLinkCreator(IAdminContext adminContext, IFeedbackUserDataCollector feedbackUserDataCollector)
    {
        _adminContext = adminContext;
        _feedbackUserDataCollector = feedbackUserDataCollector;
    }

    /// <summary>
    /// With no config the address is empty, which gives "mailto:?body=...". The body is escaped so
    /// that spaces and line breaks survive in the link.
    /// </summary>
    public string FeedbackMessageWithAppAndDeviceData =>
        $"mailto:{_adminContext.AppConfig?.FeedbackConfig?.Email}?body={Uri.EscapeDataString(_feedbackUserDataCollector.InformationForFeedback)}";

    public string CallToLanmerioSupport => CallTo(_adminContext.AppConfig?.FeedbackConfig?.PhoneNumber);

    /// <summary>
    /// The number goes in unescaped, and null gives a bare "tel:".
    /// </summary>
    public string CallTo(string number) => $"tel:{number}";
}
