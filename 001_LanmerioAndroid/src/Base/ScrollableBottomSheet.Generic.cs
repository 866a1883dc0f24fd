/*
 * Gives a scrollable bottom sheet a screen view model and reports its visibility to it. In
 * OnCreate the view model is obtained through Retain under the key "ViewModel". A newly made one
 * is started without waiting, and the second lambda disposes it. OnStart and OnStop report resume
 * and pause only while the sheet is not hidden. OnHiddenChanged covers hide and show while the
 * sheet is started, so the view model hears about each visible period from one place only.
 */
using System;
using Android.OS;
using AndroidX.Lifecycle;
using AsyncAwaitBestPractices;
using Lanmerio.Common.Base;

namespace Lanmerio.Android.Base;

/// <summary>
/// Scrollable bottom sheet with a screen view model, kept across recreation and told when the
/// sheet is shown or hidden, as in BaseBottomSheetDialogFragment&lt;T&gt;.
/// </summary>
internal abstract class ScrollableBottomSheet<T> : ScrollableBottomSheet where T : ScreenViewModel
{
    /// <summary>
    /// The factory receives this fragment, so it can read the sheet's own arguments.
    /// </summary>
    private readonly Func<AndroidX.Fragment.App.Fragment, T> _newViewModel;

    protected T ViewModel { get; private set; }

    protected ScrollableBottomSheet(Func<AndroidX.Fragment.App.Fragment, T> newViewModel)
    {
        _newViewModel = newViewModel;
    }

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        ViewModel = this.Retain("ViewModel", () =>
        {
            var vm = _newViewModel(this);
            vm.Start().SafeFireAndForget();

            return vm;
        },
        vm =>
        {
            vm.Dispose();
        });
    }

    public override void OnStart()
    {
        base.OnStart();
        // A hidden sheet already reported OnPaused from OnHiddenChanged, so reporting a resume
        // here would be wrong.
        if (!IsHidden)
        {
            ViewModel.OnResumed().SafeFireAndForget();
        }
    }

    public override void OnStop()
    {
        base.OnStop();
        if (!IsHidden)
        {
            ViewModel.OnPaused().SafeFireAndForget();
        }
    }

    public override void OnHiddenChanged(bool hidden)
    {
        base.OnHiddenChanged(hidden);
        // Before start or after stop, OnStart or OnStop reports the change instead, which avoids a
        // second call.
        if (Lifecycle.CurrentState.IsAtLeast(Lifecycle.State.Started))
        {
            if (hidden)
            {
                ViewModel.OnPaused().SafeFireAndForget();
            }
            else
            {
                ViewModel.OnResumed().SafeFireAndForget();
            }
        }
    }
}
