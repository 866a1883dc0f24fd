using System;
using AndroidX.Activity;

namespace Lanmerio.Android.Base;

/// <summary>
/// An enabled back-press callback that runs the given action.
/// </summary>
public class DelegateOnBackPressedCallback : OnBackPressedCallback
{
    private readonly Action _onBackPressed;

    public DelegateOnBackPressedCallback(Action onBackPressed) : base(true)
    {
        _onBackPressed = onBackPressed;
    }

    public override void HandleOnBackPressed()
    {
        _onBackPressed();
    }
}
