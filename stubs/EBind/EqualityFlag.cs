// Part of the stand-in for the EBind package (not served by the registry); moved here from the project's src/EBind.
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
    NoInitialTrigger = 8,

    /// <summary>Source to target only: the view-model value is assigned to the view, never back.</summary>
    OneWay = ToTarget,

    /// <summary>Assigns the target when the source notifies a change (one way).</summary>
    OnNotify = ToTarget,

    /// <summary>Updates the target from the source (one way); with <see cref="Ui"/> both ways.</summary>
    Update = ToTarget,

    /// <summary>Changes made in the UI (the target) are written to the source.</summary>
    Ui = ToSource,

    /// <summary>The next bindings are two-way.</summary>
    OnlyOneToTwoWay = TwoWay,

    /// <summary>The target is assigned even when it already holds an equal value.</summary>
    Force = 16,

    /// <summary>The equality check is off: every trigger assigns, as with <see cref="Force"/>.</summary>
    Off = Force,

    /// <summary>Text values (a string on either side) are compared by their ToString().</summary>
    AsString = 32,

    /// <summary>Sequences are compared item by item.</summary>
    ContentEquality = 64,

    /// <summary>Reference types are compared by reference.</summary>
    Reference = 128,

    /// <summary>Same as <see cref="Reference"/>.</summary>
    IdentityIsEquality = Reference,

    /// <summary>Values are compared with object.Equals (also what happens without a comparison flag).</summary>
    Equals = 256,

    /// <summary>A null string and an empty string count as equal.</summary>
    IgnoreNullToEmptyString = 512,

    /// <summary>After assigning the target its value is read back; a two-way binding writes a changed
    /// read-back value to the source.</summary>
    RereadValueAfterSet = 1024,

    /// <summary>The observed objects are held by strong references (this engine always does).</summary>
    StrongReference = 2048,
}
