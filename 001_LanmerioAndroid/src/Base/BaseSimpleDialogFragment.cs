/*
 * A dialog base class that gets its view model from Retain, passing a factory and a dispose
 * callback, and turns the dialog's start, stop and hide changes into OnResumed and OnPaused calls
 * on that view model. Every view model call is fire-and-forget, so lifecycle methods never wait on
 * them.
 */
using System;
using Android.OS;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using Lanmerio.Common.Base;
using AsyncAwaitBestPractices;

namespace Lanmerio.Android.Base
{
    internal abstract class BaseSimpleDialogFragment<T> : DialogFragment where T : ScreenViewModel
    {
        private readonly Func<Fragment, T> _newViewModel;

        protected BaseSimpleDialogFragment(Func<Fragment, T> newViewModel)
        {
            _newViewModel = newViewModel;
        }

        protected T ViewModel { get; private set; }

        public override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel = this.Retain(
                nameof(ViewModel),
                () =>
                {
                    // Start runs inside the factory, right after construction, and is not awaited,
                    // so OnCreate returns before Start finishes.
                    var result = _newViewModel(this);
                    result.Start().SafeFireAndForget();
                    return result;
                },
                vm => vm.Dispose()
            );
        }

        public override void OnStart()
        {
            base.OnStart();

            // A hidden dialog skips this call; OnHiddenChanged sends OnResumed when it is shown
            // again.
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

            // Hiding or showing before OnStart or after OnStop sends nothing, because OnStart and
            // OnStop already cover those states; this avoids pausing or resuming twice.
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
}
