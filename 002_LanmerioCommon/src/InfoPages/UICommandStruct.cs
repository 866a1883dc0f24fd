using Lanmerio.Common.Common.Binding;

namespace Lanmerio.Common.InfoPages;

/// <summary>
/// A UI command carrying a value type (an enum, a flag).
/// </summary>
public class UICommandStruct<T> : UICommand<T> where T : struct
{
}
