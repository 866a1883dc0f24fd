/*
 * Four message states: Default at 0, followed by three colours.
 */
namespace Lanmerio.Common.Ecom.PriceChecker;

public enum MessageState
{
    Default,
    Red,
    Yellow,
    Green
}
