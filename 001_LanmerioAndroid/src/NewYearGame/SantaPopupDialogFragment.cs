/*
 * Shows an animated full-screen popup whose animation, close button and optional closing animation
 * come from the view model. OnCreate subscribes to the view model's close, immediate-close and
 * go-to-game commands. Only when hosted by MainActivity, OnViewCreated lifts both animations above
 * the tab bar, pins them to the root layout by the configured position, and puts the close button
 * on a corner of the main animation with dp offsets. Taps on either animation go to the play
 * handler, and taps on the cross or the root view go to the close handler. Closing plays the close
 * animation for its duration when one is loaded, then dismisses. Going to the game dismisses the
 * popup and adds the game fragment over the activity's first fragment.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.AdminTool.Models;
using Lanmerio.Common.NewYearGame;
using EBind;
using CardView = AndroidX.CardView.Widget.CardView;
using View = Android.Views.View;

namespace Lanmerio.Android.NewYearGame;

internal class SantaPopupDialogFragment
    : BaseDialogFragment<SantaPopupDialogViewModel>
{
    private ImageView _closeButton;
    private SkottieAnimationView _animationView;
    private SkottieAnimationView _closeAnimationView;
    
    protected override int LayoutId => Resource.Layout.fragment_santa_popup;
    public override int Theme => Resource.Style.SantaDialog_Popup;

    public SantaPopupDialogFragment(Func<SantaPopupDialogViewModel.Parameter, SantaPopupDialogViewModel> newViewModel)
        : base(fragment => newViewModel(fragment.RequireNavParam<SantaPopupDialogViewModel.Parameter>()))
    {
    }

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        // These are subscribed in OnCreate with the fragment as owner, so they follow the fragment
        // rather than its view. The task from OnClose isn't awaited here, so its delay and dismiss
        // run on their own.
        ViewModel.CloseCommand
            .SafeSubscribe(_ => OnClose(), this);

        ViewModel.CloseImmediateCommand
            .SafeSubscribe(_ => Dismiss(), this);

        ViewModel.GoToGameCommand
            .SafeSubscribe(GoToGame, this);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        
        _closeButton = view.FindViewById<ImageView>(Resource.Id.crossIV);
        _animationView = view.FindViewById<SkottieAnimationView>(Resource.Id.congratulationAnimationView);
        _closeAnimationView = view.FindViewById<SkottieAnimationView>(Resource.Id.closeAnimationView);

        // All layout changes below happen only under MainActivity. Under any other host, the views
        // keep their layout XML constraints and the cross keeps its XML visibility.
        if (Activity != null)
        {
            if (Activity is MainActivity mainActivity)
            {
                var navBar = mainActivity.FindViewById(Resource.Id.tabbar_view);
                var mainView = view.FindViewById<ConstraintLayout>(Resource.Id.rootCL);

                var animationLayoutParams = _animationView.LayoutParameters as ConstraintLayout.LayoutParams;
                var closeAnimationLayoutParams = _closeAnimationView.LayoutParameters as ConstraintLayout.LayoutParams;
                // The `!` assumes ConstraintLayout params and a present tab bar. The bar height is
                // added to the existing bottom margins: a 16 px margin with a 56 px bar becomes 72
                // px. This happens before Clone, so the set captures the raised margins.
                animationLayoutParams!.BottomMargin += navBar!.Height;
                closeAnimationLayoutParams!.BottomMargin += navBar.Height;

                // Clone copies the root's current constraints. Connect calls only change the set
                // until ApplyTo below, and each call replaces only that one anchor, so connections
                // from the XML on other sides stay.
                var constraints = new ConstraintSet();
                constraints.Clone(mainView);
                
                // Bottom ties bottom, start and end. Top and Center both tie top and bottom edges
                // and differ only in using start or end, so their vertical placement depends on
                // any bias kept from the XML.
                if (ViewModel.Position == GameAnimationPosition.Bottom) 
                {
                    constraints.Connect(Resource.Id.congratulationAnimationView, (int)ConstraintSet.Bottom, mainView.Id, (int)ConstraintSet.Bottom);
                    constraints.Connect(Resource.Id.congratulationAnimationView, (int)ConstraintSet.Start, mainView.Id, (int)ConstraintSet.Start);
                    constraints.Connect(Resource.Id.congratulationAnimationView, (int)ConstraintSet.End, mainView.Id, (int)ConstraintSet.End);
                    
                    constraints.Connect(Resource.Id.closeAnimationView, (int)ConstraintSet.Bottom, mainView.Id, (int)ConstraintSet.Bottom);
                    constraints.Connect(Resource.Id.closeAnimationView, (int)ConstraintSet.Start, mainView.Id, (int)ConstraintSet.Start);
                    constraints.Connect(Resource.Id.closeAnimationView, (int)ConstraintSet.End, mainView.Id, (int)ConstraintSet.End);
                }
                
                if (ViewModel.Position == GameAnimationPosition.Top) 
                {
                    constraints.Connect(Resource.Id.congratulationAnimationView, (int)ConstraintSet.Top, mainView.Id, (int)ConstraintSet.Top);
                    constraints.Connect(Resource.Id.congratulationAnimationView, (int)ConstraintSet.Bottom, mainView.Id, (int)ConstraintSet.Bottom);
                    constraints.Connect(Resource.Id.congratulationAnimationView, (int)ConstraintSet.Start, mainView.Id, (int)ConstraintSet.Start);

                    constraints.Connect(Resource.Id.closeAnimationView, (int)ConstraintSet.Top, mainView.Id, (int)ConstraintSet.Top);
                    constraints.Connect(Resource.Id.closeAnimationView, (int)ConstraintSet.Bottom, mainView.Id, (int)ConstraintSet.Bottom);
                    constraints.Connect(Resource.Id.closeAnimationView, (int)ConstraintSet.Start, mainView.Id, (int)ConstraintSet.Start);
                }
                
                if (ViewModel.Position == GameAnimationPosition.Center) 
                {
                    constraints.Connect(Resource.Id.congratulationAnimationView, (int)ConstraintSet.Top, mainView.Id, (int)ConstraintSet.Top);
                    constraints.Connect(Resource.Id.congratulationAnimationView, (int)ConstraintSet.Bottom, mainView.Id, (int)ConstraintSet.Bottom);
                    constraints.Connect(Resource.Id.congratulationAnimationView, (int)ConstraintSet.End, mainView.Id, (int)ConstraintSet.End);
                    
                    constraints.Connect(Resource.Id.closeAnimationView, (int)ConstraintSet.Top, mainView.Id, (int)ConstraintSet.Top);
                    constraints.Connect(Resource.Id.closeAnimationView, (int)ConstraintSet.Bottom, mainView.Id, (int)ConstraintSet.Bottom);
                    constraints.Connect(Resource.Id.closeAnimationView, (int)ConstraintSet.End, mainView.Id, (int)ConstraintSet.End);
                }

                // Reassigning the params makes the view pick up the raised bottom margin.
                _animationView.LayoutParameters = animationLayoutParams;
                
                _closeButton.Visibility = ViewModel.CloseButtonEnabled.BoolToVisible();
                if (ViewModel.CloseButtonEnabled)
                {
                    _closeButton.FromUrl(ViewModel.CloseButtonImageUrl, true);

                    // Each corner ties two sides of the cross to the same sides of the main
                    // animation. A value outside these four adds nothing, and the cross keeps its
                    // XML constraints.
                    switch (ViewModel.CloseButtonPosition)
                    {
                        case GameAnimationClosePosition.Up_Left:
                            constraints.Connect(Resource.Id.crossIV, (int)ConstraintSet.Top, Resource.Id.congratulationAnimationView,(int)ConstraintSet.Top);
                            constraints.Connect(Resource.Id.crossIV, (int)ConstraintSet.Start, Resource.Id.congratulationAnimationView,(int)ConstraintSet.Start);
                            break;
                        case  GameAnimationClosePosition.Up_Right:
                            constraints.Connect(Resource.Id.crossIV, (int)ConstraintSet.Top, Resource.Id.congratulationAnimationView,(int)ConstraintSet.Top);
                            constraints.Connect(Resource.Id.crossIV, (int)ConstraintSet.End, Resource.Id.congratulationAnimationView,(int)ConstraintSet.End);
                            break;
                        case GameAnimationClosePosition.Down_Left:
                            constraints.Connect(Resource.Id.crossIV, (int)ConstraintSet.Bottom, Resource.Id.congratulationAnimationView,(int)ConstraintSet.Bottom);
                            constraints.Connect(Resource.Id.crossIV, (int)ConstraintSet.Start, Resource.Id.congratulationAnimationView,(int)ConstraintSet.Start);
                            break;
                        case GameAnimationClosePosition.Down_Right:
                            constraints.Connect(Resource.Id.crossIV, (int)ConstraintSet.Bottom, Resource.Id.congratulationAnimationView,(int)ConstraintSet.Bottom);
                            constraints.Connect(Resource.Id.crossIV, (int)ConstraintSet.End, Resource.Id.congratulationAnimationView,(int)ConstraintSet.End);
                            break;
                    }

                    // The close animation is loaded only when both the close button and close
                    // animation flags are on. Otherwise OnClose finds no animation and dismisses
                    // at once.
                    if (ViewModel.CloseAnimationEnabled)
                    {
                        _closeAnimationView.LayoutParameters = closeAnimationLayoutParams;
                        _closeAnimationView.FromUrl(ViewModel.CloseAnimationUrl, $"{ViewModel.CloseAnimationUrl}-lottie_animation");
                    }
                }
                
                constraints.ApplyTo(mainView);
                
                // Margins are set after ApplyTo, which writes the set's margins into each child's
                // params, so these dp offsets aren't overwritten. Every side gets an offset, but
                // ConstraintLayout uses margins only on connected sides, so one pair fits any
                // corner. For example, 8 dp at density 2 is 16 px.
                if (ViewModel.CloseButtonEnabled)
                {
                    var closeButtonLayoutParams = _closeButton.LayoutParameters as ConstraintLayout.LayoutParams;
                    closeButtonLayoutParams!.TopMargin = ViewModel.CloseButtonVerticalOffset.DpToPx();
                    closeButtonLayoutParams!.MarginEnd = ViewModel.CloseButtonHorizontalOffset.DpToPx();
                    closeButtonLayoutParams!.MarginStart = ViewModel.CloseButtonHorizontalOffset.DpToPx();
                    closeButtonLayoutParams!.BottomMargin = ViewModel.CloseButtonVerticalOffset.DpToPx();
                    _closeButton.LayoutParameters = closeButtonLayoutParams;
                }
            }
        }

        // These run on every view creation under any host: the main animation starts visible and
        // the close animation hidden until OnClose swaps them.
        _animationView.Visibility = ViewStates.Visible;
        _closeAnimationView.Visibility = ViewStates.Gone;
        
        _animationView.FromUrl(ViewModel.AnimationUrl, $"{ViewModel.AnimationUrl}-lottie_animation");
        _animationView.Play();
        
        var binding = new EBinding();
        // Both animation views send taps to OnPlayButton. The close animation is visible only
        // while closing.
        binding.Add(_animationView, nameof(View.Click), ViewModel.OnPlayButton);
        binding.Add(_closeAnimationView, nameof(View.Click), ViewModel.OnPlayButton);
        binding.Add(_closeButton, nameof(View.Click), ViewModel.OnCloseButton);
        // Taps on the root view close the popup. Taps on the animations or the cross are consumed
        // by those views first.
        binding.Add(View, nameof(View.Click), ViewModel.OnCloseButton);
        
        binding.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }
    
    public override Dialog OnCreateDialog(Bundle savedInstanceState)
    {
        var dialog = base.OnCreateDialog(savedInstanceState);
        var window = dialog.Window;
        // The status bar is made transparent on every version. The navigation bar is made
        // transparent only from API 26, and below that it keeps the theme color.
        window.SetStatusBarColor(Color.Transparent);
        if (OperatingSystem.IsAndroidVersionAtLeast(26))
        {
            window.SetNavigationBarColor(Color.Transparent);
        }
        return dialog;
    }

    private async Task OnClose()
    {
        // With the close animation off or not loaded, the popup is dismissed at once.
        if (!ViewModel.CloseAnimationEnabled || _closeAnimationView.Animation == null)
        {
            Dismiss();
            return;
        }

        _animationView.Visibility = ViewStates.Gone;
        _closeAnimationView.Visibility = ViewStates.Visible;
        // The cross is hidden so it can't start a second close while the animation plays.
        _closeButton.Visibility = ViewStates.Gone;
        _closeAnimationView.Play();
        // The wait uses the animation's own duration, not a completion callback, so a playback
        // that runs long or short doesn't change when the popup closes.
        await Task.Delay(_closeAnimationView.Animation.Duration);
        Dismiss();
    }

    private void GoToGame(System.Reactive.Unit _)
    {
        Dismiss();
        
        // First throws if the activity's manager holds no fragments. The popup is already
        // dismissed by then, and back removes the game fragment and shows this fragment again.
        var currentFragment = Activity.SupportFragmentManager.Fragments.First();

        Activity.SupportFragmentManager.BeginTransaction()
            .Hide(currentFragment)
            .Add<NewYearGameFragment>(currentFragment)
            .AddToBackStack(null)
            .Commit();
    }
}
