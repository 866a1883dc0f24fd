using System;

namespace EBind;

/// <summary>
/// These are bit flags. NoInitialTrigger (8) can be combined with a direction, e.g. TwoWay |
/// NoInitialTrigger = 14.
/// </summary>
[Flags]
public enum EqualityFlag
{
    /// <summary>
    /// No binding happens, source and target are independent.
    /// </summary>
    Disabled = 0,

    OneTime = 1,

    ToTarget = 2,

    ToSource = 4,

    /// <summary>
    /// A two-way binding is activated.
    /// </summary>
    TwoWay = ToTarget | ToSource,

    /// <summary>
    /// The default behavior. Same as <see cref="TwoWay"/>
    /// </summary>
    Default = TwoWay,

    /// <summary>
    /// Overrides the default behavior of equality being enabled immediately after registration of a binding.
    /// </summary>
    NoInitialTrigger = 8
}
