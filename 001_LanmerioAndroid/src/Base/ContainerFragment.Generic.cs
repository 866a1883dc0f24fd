/*
 * Hosts one root child fragment of type T in its own child manager and turns back presses into
 * pops of that child back stack. OnCreate registers the back callback, subscribes to back stack
 * changes and adds the root only on a fresh start; each change or hide then re-checks whether the
 * callback is enabled. Hiding the container hides the root child and notifies the last child.
 */
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.Activity;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.Home;
using Lanmerio.Common.Navigation;
using System;
using System.Linq;

namespace Lanmerio.Android.Base
{
    internal abstract class ContainerFragment<T> : ContainerFragment
        where T : Fragment
    {
        protected override int LayoutId => Resource.Layout.container_fragment_layout;

        private OnBackPressedCallback _backPressCallback;
        /// <summary>
        /// True only while the child stack has entries and the container is visible; with zero
        /// entries, or while this container is hidden, back presses pass to other handlers.
        /// </summary>
        private bool CapturesBackPress => ChildFragmentManager.BackStackEntryCount > 0 && !IsHidden;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _backPressCallback = RequireActivity().OnBackPressedDispatcher.AddCallback(this, () => ChildFragmentManager.PopBackStack());
            ChildFragmentManager.BackStackChanged += OnBackStackChanged;
            // The root fragment is added only on first creation; after recreation the child manager restores it.
            if (savedInstanceState == null)
                ChildFragmentManager.Replace<T>(Resource.Id.fragcontainer).Commit();
            // After recreation the restored child stack may already hold entries, so the callback
            // state is set here rather than waiting for a change event.
            UpdateBackPressCapture();
        }

        public override void OnDestroy()
        {
            // Removes the handler added in OnCreate so the child manager stops calling into this
            // fragment.
            UnsubscribeBackStackChanged(OnBackStackChanged);
            base.OnDestroy();
        }

        private void UpdateBackPressCapture()
        {
            _backPressCallback.Enabled = CapturesBackPress;
        }

        private void NotifyLastChildHiddenChanged(bool hidden)
        {
            if (!IsAdded)
                return;
            // The last entry in the child list gets the hidden flag directly, without a
            // transaction; with no children nothing is called.
            ChildFragmentManager.Fragments.LastOrDefault()?.OnHiddenChanged(hidden);
        }

        public override void OnHiddenChanged(bool hidden)
        {
            base.OnHiddenChanged(hidden);
            UpdateBackPressCapture();
            var fragment = ChildFragmentManager.FindFragmentById(Resource.Id.fragcontainer);
            if (fragment != null) {
                var transaction = ChildFragmentManager.BeginTransaction();
                if (hidden)
                    transaction.Hide(fragment);
                else
                    transaction.Show(fragment);
                // CommitNow is not allowed after the manager has saved its state, so the change
                // may be lost then; otherwise it applies at once, before the children are
                // notified.
                if (ChildFragmentManager.IsStateSaved)
                    transaction.CommitAllowingStateLoss();
                else
                    transaction.CommitNow();
            }
            NotifyLastChildHiddenChanged(hidden);
        }

        private void OnBackStackChanged(object sender, EventArgs e)
        {
            UpdateBackPressCapture();
        }

        private void UnsubscribeBackStackChanged(EventHandler handler)
        {
            ChildFragmentManager.BackStackChanged -= handler;
        }
    }

    [Register("lanmerio.Android.Base.HomeContainerFragment")]
    internal class HomeContainerFragment : ContainerFragment<HomeFragment>
    {
    }

    internal class CatalogContainerFragment : ContainerFragment<Catalog.CatalogFragment>
    {
    }

    internal class CartContainerFragment : ContainerFragment<Ecom.Cart.CartFragment>
    {
    }

    internal class LoyaltyContainerFragment : ContainerFragment<LoyaltyProgram.LoyaltyTabFragment>
    {
    }

    [Register("lanmerio.Android.Base.ProfileContainerFragment")]
    internal class ProfileContainerFragment : ContainerFragment<Profile.ProfileFragment>
    {
    }

    [Register("lanmerio.Android.Base.UnauthorizedCatalogContainerFragment")]
    internal class UnauthorizedCatalogContainerFragment : ContainerFragment<Catalog.UnauthorizedCatalogFragment>
    {
    }
}
