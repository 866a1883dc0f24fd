/*
 * Shows a screen that offers to activate a plastic loyalty card or create a virtual one, inside a
 * parent that supplies the toolbar. The view model is built from a SignUpViewModel.Parameter read
 * from this fragment's navigation arguments. OnViewCreated sets the toolbar, binds texts and
 * clicks one way to the view model, and subscribes four view model streams for the life of the
 * view. Each handler then either replaces this fragment in the parent fragment manager or shows a
 * dialog fragment. When this fragment is hosted by LoyaltyRolloutCardOptionsDialogFragment, the
 * dialog's own manager is used and the dialog is dismissed first.
 */
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Lanmerio.Android.Authorization;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.LoyaltyProgram.ViewModels.CardRollout;
using Lanmerio.Common.PersonalCabinet.Authorization;
using EBind;
using AndroidX.Lifecycle;
using LifecycleList = System.Collections.Generic.IEnumerable<(AndroidX.Lifecycle.Lifecycle.Event Event, System.Action Handler)>;
using Google.Android.Material.Button;
using R = Lanmerio.Android.Resource;
using Android.Views;
using System;
using System.Reactive;
using Android.Widget;

namespace Lanmerio.Android.LoyaltyProgram
{
    internal class LoyaltyRolloutCardOptionsFragment : BaseToolbarFragment<LoyaltyRolloutCardOptionsViewModel>
    {
        /// <summary>
        /// Request code given with SetTargetFragment when the reattached screen is shown outside
        /// the dialog host.
        /// </summary>
        private const int FinalDialogRequestCode = 68854;

        protected override int LayoutId => R.Layout.loyalty_rollout_card_options_fragment;
        private readonly FragmentFactory _fragmentFactory;
        
        /// <summary>
        /// The base receives a factory rather than a view model: it reads the navigation parameter
        /// from the fragment it is given and passes it to newViewModel. The arguments must
        /// therefore carry a SignUpViewModel.Parameter bundle.
        /// </summary>
        public LoyaltyRolloutCardOptionsFragment(
            Func<SignUpViewModel.Parameter, LoyaltyRolloutCardOptionsViewModel> newViewModel,
            FragmentFactory fragmentFactory) : base(
            thisFragment => newViewModel(thisFragment.RequireNavParam<SignUpViewModel.Parameter>()))
        {
            _fragmentFactory = fragmentFactory;
        }
        
        protected override bool HasNavigationButton() => true;

        public override void OnViewCreated(global::Android.Views.View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The parent fragment must implement IToolbarContainer, since the title and back
            // behaviour are set on it and not on this fragment.
            var toolbarContainer = RequireParentFragment<IToolbarContainer>();
            toolbarContainer.Title = ViewModel.ScreenTitle;
            
            // Back presses go to the view model's authorization step instead of the default pop.
            // The handler is tied to the view lifecycle, so a recreated view registers a fresh
            // one.
            toolbarContainer
                .CustomBackAction(_ => ViewModel.GoToAuthorization())
                .AutoDisposeOnDestroy(ViewLifecycleOwner);

            var messageText = view.FindViewById<TextView>(R.Id.card_rollout_loyalty_message_text);
            var activatePlasticCardButton = view.FindViewById<MaterialButton>(R.Id.activate_plastic_card_button);
            var createVirtualCardButton = view.FindViewById<MaterialButton>(R.Id.create_virtual_card_button);

            // The one-way flag lets texts flow from the view model to the views only. Clicks call
            // view model methods, which answer through the commands subscribed below.
            new EBinding()
                .Add(EqualityFlag.OneWay)
                .Add(() => messageText.Text, () => ViewModel.DoYouHaveACardMessage)
                .Add(() => activatePlasticCardButton.Text, () => ViewModel.ActivatePlasticCardButtonText)
                .Add(() => createVirtualCardButton.Text, () => ViewModel.CreateVirtualCardButtonText)
                .Add(activatePlasticCardButton, nameof(activatePlasticCardButton.Click), () => ViewModel.OnActivatePlastic())
                .Add(createVirtualCardButton, nameof(createVirtualCardButton.Click), () => ViewModel.OnCreateVirtual())
                .AutoDispose(ViewLifecycleOwner);

            // These subscriptions use ViewLifecycleOwner, so they are bound to each view instance.
            // The step fragments instead subscribe once in OnCreate.
            ViewModel.GoToPersonalProfileCommand.SafeSubscribe(OpenPersonalProfile, ViewLifecycleOwner);
            ViewModel.GoToReattachPlasticCardCommand.SafeSubscribe(OpenReattachCard, ViewLifecycleOwner);
            ViewModel.NavigateToAuthorization.SafeSubscribe(GoToAuthorization, ViewLifecycleOwner);
            ViewModel.ShowSuccessfullyReattachedCommand.SafeSubscribe(ShowSuccessfullyReattached, ViewLifecycleOwner);
        }

        /// <summary>
        /// Pops the current top back-stack entry first, then replaces this fragment with
        /// SignUpFragment in a new entry, so Back from sign-up skips the popped entry.
        /// CommitAllowingStateLoss lets the commit run even after state has been saved.
        /// </summary>
        private void OpenPersonalProfile(SignUpViewModel.Parameter parameter)
        {
            ParentFragmentManager.PopBackStack();

            ParentFragmentManager
                .BeginTransaction()
                .Replace<SignUpFragment>(this, parameter.ToNavBundle())
                .AddToBackStack(null)
                .CommitAllowingStateLoss();
        }

        /// <summary>
        /// Inside the dialog host, this fragment's ParentFragmentManager belongs to the dialog that
        /// is about to be dismissed. The reattach dialog is therefore shown on the manager that
        /// owns the host dialog.
        /// </summary>
        private void OpenReattachCard(LoyaltyCardReattachPlasticCardNavigationParameter parameter)
        {
            var fragmentManager = ParentFragmentManager;
            if (ParentFragment is LoyaltyRolloutCardOptionsDialogFragment dialog)
            {
                fragmentManager = dialog.ParentFragmentManager;
                dialog.Dismiss();
            }
            
            var fragment = _fragmentFactory.Instantiate<LoyaltyCardReattachPlasticFragment>();
            fragment.Arguments = parameter.ToNavBundle();
            fragment.Show(fragmentManager, null);
        }
        
        /// <summary>
        /// A null name with the inclusive flag clears every back-stack entry. The replacement is
        /// not added to the back stack, so Back cannot return to this screen or the ones before it.
        /// </summary>
        private void GoToAuthorization(AuthOrRegisterViewModel.Parameter parameter)
        {
            ParentFragmentManager.PopBackStack(null, FragmentManager.PopBackStackInclusive);
            ParentFragmentManager
                .BeginTransaction()
                .Replace<AuthOrRegisterFragment>(this, parameter.ToNavBundle())
                .Commit();
        }

        /// <summary>
        /// Uses the same host check as OpenReattachCard. The target fragment and request code are
        /// set only when this fragment is not a child of a dialog being dismissed.
        /// </summary>
        private void ShowSuccessfullyReattached(LoyaltyCardReattachPlasticCardNavigationParameter parameter)
        {
            LoyaltyCardReattachedFragment fragment = _fragmentFactory.Instantiate<LoyaltyCardReattachedFragment>();
            var fragmentManager = ParentFragmentManager;

            if (ParentFragment is LoyaltyRolloutCardOptionsDialogFragment dialog)
            {
                fragmentManager = dialog.ParentFragmentManager;
                dialog.Dismiss();
            }
            else
            {
                fragment.SetTargetFragment(this, FinalDialogRequestCode);
            }
            
            fragment.Arguments = parameter.ToNavBundle();
            fragment.Show(fragmentManager, null);
        }
    }
}
