// Part of the stand-in for the EBind package (not served by the registry); moved here from the project's src/EBind.
using System;

namespace EBind;

public delegate void ActionHandler(Action assignmentAction);
public delegate void AssignmentHandler(Action assignmentAction);

/// <summary>
/// T must be a delegate type, and the accessor returns the same type T.
/// </summary>
public delegate T CreateDelegateWithItsGetter<T>(Func<T> selfAccessor) where T : Delegate;
