/*
 * Host that owns a toolbar with a title and a close button, lets a fragment install a disposable
 * custom back action, and switches soft input between resize and pan.
 */
using Android.Views;
using AndroidX.AppCompat.Widget;
using System;
using System.Reactive;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Lanmerio.Android.Authorization;

internal interface IToolbarContainer
{
    string? Title { set; }
    string CloseButtonText { set; }
    View? CloseButton { get; }
    Toolbar Toolbar { get; }
    IDisposable CustomBackAction(Action<Unit> action);
    void SetAdjustResizeOrPan(bool resize);    
}
