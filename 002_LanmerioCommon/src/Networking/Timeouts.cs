/*
 * Holds the internal timeout constants. DEFAULT_REQUEST is used as seconds by IPolicyProvider.
 * From longest to shortest: 60, 30, 20, 15, 10, 5, 3.
 */
namespace Lanmerio.Common.Networking;

internal static class Timeouts
{
    public const int MAX_REQUEST = 60;
    public const int EXTENDED_REQUEST = 20;
    public const int DEFAULT_REQUEST = 15;
    public const int SHORT_REQUEST = 10;
    public const int TINY_REQUEST = 5;
    public const int WEBSOCKET_CONNECTION = 30;
    public const int TINIEST_REQUEST = 3;
}
