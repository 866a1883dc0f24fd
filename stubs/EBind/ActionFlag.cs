// Part of the stand-in for the EBind package (not served by the registry); moved here from the project's src/EBind.
using System;

namespace EBind;

[Flags]
public enum ActionFlag
{
    /// <summary>
    /// Zero, so Default sets no option. OneTime | NoInitialTrigger equals 3.
    /// </summary>
    Default = 0,
    OneTime = 1,
    NoInitialTrigger = 2,
}
