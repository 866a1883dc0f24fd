namespace Lanmerio.Common.Navigation;

/// <summary>
/// Makes the links that open other apps: the dialer and the mail app.
/// </summary>
public interface IExternalAppsLinkCreator
{
    /// <summary>
    /// A mailto link to support whose body carries the app, OS and device data.
    /// </summary>
    string FeedbackMessageWithAppAndDeviceData { get; }

    /// <summary>
    /// A tel link to the support line.
    /// </summary>
    string CallToLanmerioSupport { get; }

    string CallTo(string number);
}
