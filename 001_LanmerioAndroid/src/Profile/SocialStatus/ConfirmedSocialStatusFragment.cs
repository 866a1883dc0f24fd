/*
 * Shows a full-screen bottom sheet dialog for a confirmed social status. The toolbar and button
 * texts are copied from the view model once, the message is rendered as HTML with its links sent
 * to the view model's link handler, and the title stays bound to the view model. Button clicks go
 * to the view model, and each OnCloseCommand emission dismisses the dialog. All wiring happens in
 * OnViewCreated, after the base call.
 */
using System;
using System.Linq.Expressions;
using System.Reactive;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Profile.SocialStatus;
using AndroidX.Fragment.App;
using EBind;
using Google.Android.Material.Button;
using IObservableExtensions = Lanmerio.Android.Extensions.ObservableExtensions;

namespace Lanmerio.Android.Profile.SocialStatus;

class ConfirmedSocialStatusFragment : BaseBottomSheetDialogFragment<ConfirmedSocialStatusViewModel>
{
    public ConfirmedSocialStatusFragment(Func<Fragment, ConfirmedSocialStatusViewModel> newViewModel) : base(newViewModel)
    {
    }

    public override int Theme => Resource.Style.BottomSheetModifiedDialogTheme;

    protected override int LayoutId => Resource.Layout.social_status_confirmed;

    protected override bool FullScreen => true;

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var titleView = view.FindViewById<TextView>(Resource.Id.title_text)!;
        var messageView = view.FindViewById<TextView>(Resource.Id.message_text)!;
        var toolbarTitle = view.FindViewById<TextView>(Resource.Id.toolbar_title_view)!;
        var buttonTitle = view.FindViewById<MaterialButton>(Resource.Id.button_title)!;

        toolbarTitle.Text = ViewModel.ToolbarTitle;
        // The disposables returned for the linked HTML are handed to the view lifecycle owner, so
        // link handling is released when the view is destroyed rather than living as long as the
        // fragment.
        messageView.SetLinkedHtml(ViewModel.Message, ViewModel.HandleLink)
            .AutoDisposeAllOnDestroy(this.ViewLifecycleOwner);

        buttonTitle.Text = ViewModel.ButtonText;
        
        var viewBinding = new EBinding();
        // Unlike the toolbar and button texts, the title is an EBind expression binding, so it is
        // re-applied whenever ViewModel.Title reports a change.
        viewBinding.Add(() => titleView.Text == ViewModel.Title);
        
        viewBinding.Add(buttonTitle, "Click", ViewModel.OnButtonCLick);

        // Bindings are disposed at the view's OnDestroy, so a recreated view starts without the
        // old click handler.
        viewBinding.AutoDispose(this.ViewLifecycleOwner, AndroidX.Lifecycle.Lifecycle.Event.OnDestroy);
        
        ViewModel.OnCloseCommand.SafeSubscribe(_ => Dismiss(), ViewLifecycleOwner);
    }
}
