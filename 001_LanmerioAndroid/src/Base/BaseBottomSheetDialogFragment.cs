/*
 * Ties a screen view model's lifetime to a bottom-sheet fragment's lifecycle. OnCreate gets the
 * view model from Retain, passing a factory and a disposal callback. Start, stop and hidden-change
 * callbacks then forward resume and pause to it without awaiting, so each visible start is matched
 * by a pause on stop or hide.
 */
using System;
using Android.OS;
using AndroidX.Lifecycle;
using AsyncAwaitBestPractices;
using Lanmerio.Common.Base;
using Lanmerio.Common.Navigation;

namespace Lanmerio.Android.Base;

internal abstract class BaseBottomSheetDialogFragment<T> : BaseBottomSheetDialogFragment, IOnNavigateFrom where T : ScreenViewModel
{
    private readonly Func<AndroidX.Fragment.App.Fragment, T> _newViewModel;

    protected T ViewModel { get; private set; }

    protected BaseBottomSheetDialogFragment(Func<AndroidX.Fragment.App.Fragment, T> newViewModel)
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
        if (!IsHidden)
        {
            // A sheet that starts while hidden is not resumed here; OnHiddenChanged resumes it
            // once it is shown, which keeps resume and pause paired.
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

    public NavigationPossibilityType OnNavigateFrom()
    {
        // Before OnCreate has set ViewModel, navigating away is reported as possible.
        return ViewModel?.OnNavigateFrom() ?? NavigationPossibilityType.Possible;
    }
}
