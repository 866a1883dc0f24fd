/*
 * Supplies the MAUI PickOptions used when choosing files for chat.
 */
using Microsoft.Maui.Storage;

namespace Lanmerio.Common.SupportChat;

public interface IPickerOptionsProvider
{
    PickOptions FilePickOptions { get; }
}
