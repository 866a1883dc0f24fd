using System.Runtime.Serialization;

namespace Lanmerio.Common.InfoPages;

/// <summary>
/// How an info page is shown: native text or a web page; None until loaded.
/// </summary>
public enum InfoContentType
{
    None,
    [EnumMember(Value = "native")]
    Native,
    [EnumMember(Value = "web")]
    Webview,
    WebView = Webview
}
