using System.Runtime.Serialization;

namespace Lanmerio.Common.InfoPages;

/// <summary>
/// How a tutorial is shown: native text or a web page.
/// </summary>
public enum TutorialContentType
{
    [EnumMember(Value = "native")]
    Native,
    [EnumMember(Value = "web")]
    WebView
}
