/*
 * Shows an informational screen with a header, a description and an OK button, all with texts
 * taken from the view model. The view model is built from a navigation parameter stored in the
 * fragment's arguments. The OK click goes to the view model. When the view model raises
 * OpenCardRolloutCommand, the parent's back stack is cleared and the loyalty rollout options
 * screen replaces this one.
 */
using System;
using System.Reactive;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Common.PersonalCabinet.Authorization;
using EBind;
using AndroidXFragment = AndroidX.Fragment.App.Fragment;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;

namespace Lanmerio.Android.Authorization;

internal class AttentionNewAccountFragment : BaseFragment<AttentionNewAccountViewModel>
{
    protected override int LayoutId => Resource.Layout.attention_new_account;
    
    /// <summary>
    /// Adapts a factory that takes the parameter into the base class's factory that takes the
    /// fragment, reading the parameter from this fragment's navigation arguments when the view
    /// model is created.
    /// </summary>
    public AttentionNewAccountFragment(Func<AttentionNewAccountViewModel.Parameter, AttentionNewAccountViewModel> newViewModel)
        : base(thisFragment => newViewModel(thisFragment.RequireNavParam<AttentionNewAccountViewModel.Parameter>()))
    {
    }

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        
        ViewModel.OpenCardRolloutCommand.SafeSubscribe(GoToRegister, this);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        
        // Cast throws if the parent fragment is not an IToolbarContainer.
        var toolbarContainerFragment = (IToolbarContainer)RequireParentFragment();
        
        var header = view.FindViewById<TextView>(Resource.Id.header);
        var description = view.FindViewById<TextView>(Resource.Id.description);
        var okButton = view.FindViewById<Button>(Resource.Id.ok);
        
        toolbarContainerFragment.Title = ViewModel.Title;
        header.Text = ViewModel.Header;
        description.Text = ViewModel.Description;
        okButton.Text = ViewModel.ButtonTitle;

        var bindings = new EBinding
        {
            { okButton, nameof(Button.Click), ViewModel.OkClicked }
        };
        
        bindings.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    private void GoToRegister(SignUpViewModel.Parameter parameter)
    {
        // Same clear-then-replace sequence as in AttachToEmailFragment, except that AddToBackStack
        // records this replacement, so back in the parent manager can reverse it.
        ParentFragmentManager.PopBackStack(null, (int)FragmentManager.PopBackStackInclusive);
        ParentFragmentManager.BeginTransaction()
            .Replace<LoyaltyRolloutCardOptionsFragment>(this, parameter.ToNavBundle())
            .AddToBackStack(null)
            .CommitAllowingStateLoss();
    }
}
