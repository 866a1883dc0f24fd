/*
 * Position of a chat bubble within a group; First and Last alias Upper and Lower.
 */
namespace Lanmerio.Common.SupportChat.ItemViewModels;

public enum MessageLayoutType
{
    Upper,
    Lower,
    Middle,
    Single,
    First = Upper,
    Last = Lower
}
