/*
 * Full-screen, non-cancelable dialog bases. The plain class inflates LayoutId and fixes the theme
 * and cancelability. The generic class adds a retained screen view model: OnCreate builds it
 * through Retain and starts it without awaiting. Start, stop and hidden-change callbacks then
 * forward resume and pause to it while the dialog is visible.
 */
using System;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AsyncAwaitBestPractices;
using Lanmerio.Common.Base;
using Lanmerio.Common.Navigation;
using Android.OS;
using Android.Views;

namespace Lanmerio.Android.Base
{
    internal abstract class BaseDialogFragment : DialogFragment
    {
        protected abstract int LayoutId { get; }

        /// <summary>
        /// A new binding for the caller to fill and dispose.
        /// </summary>
        protected EBind.EBinding Bind => new EBind.EBinding();

        public override int Theme => Resource.Style.FullscreenDialog;
        public override bool Cancelable => false;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The base setter is called so the stored flag matches the overridden getter; with it
            // false, back presses and touches outside do not dismiss the dialog.
            base.Cancelable = false;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            return inflater.Inflate(LayoutId, container, false);
        }
    }
    
    internal abstract class BaseDialogFragment<T> : BaseDialogFragment where T : ScreenViewModel
    {
        private readonly Func<Fragment, T> _newViewModel;

        protected T ViewModel { get; private set; }

        protected BaseDialogFragment(Func<Fragment, T> newViewModel)
        {
            _newViewModel = newViewModel;
        }
        
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Start runs inside the factory and is not awaited, so OnCreate does not wait for the
            // view model to finish starting.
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
            // Only a started dialog forwards hide and show here; before start or after stop,
            // OnStart and OnStop decide instead, based on IsHidden.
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
