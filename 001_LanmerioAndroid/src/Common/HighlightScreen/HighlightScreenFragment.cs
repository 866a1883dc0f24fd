/*
 * Displays a full-screen dialog that draws highlights over views of the host activity and places
 * invisible clickable views exactly over them. The fragment arguments name a container view and
 * carry a JSON map of view ids to corner radius and optional margin. While the dialog exists the
 * activity window is flagged NotTouchable, and the flag is cleared in OnDestroy. UpdateBackground
 * runs shortly after the view is created and again on every ReceiveMethodsSelectUpdated event: it
 * re-finds the targets, removes the previous overlay views, redraws and adds new ones. The close
 * button, a tap on the background and the Back key all trigger CloseCommand, whose subscription
 * dismisses the dialog.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.Address;
using AndroidX.Lifecycle;
using EBind;
using Newtonsoft.Json;
using static Android.Widget.RelativeLayout;
using static Lanmerio.Android.Extensions.ObservableExtensions;
using static Lanmerio.Android.Extensions.RequireViewExtensions;
using AndroidX.ConstraintLayout.Widget;
using ViewGroup = Android.Views.ViewGroup;
using ActivityExtensions = Lanmerio.Android.Base.ActivityExtensions;

namespace Lanmerio.Android.Common.HighlightScreen;

internal class HighlightScreenFragment :
    BaseDialogFragment<HighlightScreenViewModel>,
    IDialogInterfaceOnKeyListener
{
    /// <summary>
    /// Argument key for the JSON map of view id to corner radius and optional margin that
    /// GetTargetViews reads.
    /// </summary>
    public const string ViewsKey = "highlight_fragment_views_key";
    /// <summary>
    /// Argument key for the int id of the container that targets are searched in: 0 means search
    /// the whole activity, and a missing or negative value makes GetTargetView throw.
    /// </summary>
    public const string TargetKey = "highlight_fragment_target_key";

    private List<(View View, float CornerRadius, float? Margin)> _targets;
    private ViewGroup _targetView;

    /// <summary>
    /// Overlay views added by the last UpdateBackground; kept so the next run can remove them
    /// before adding new ones.
    /// </summary>
    private readonly List<View> _buttons = [];
    /// <summary>
    /// Reused for every GetGlobalVisibleRect call in UpdateBackground.
    /// </summary>
    private readonly global::Android.Graphics.Rect _cacheRect = new();

    private HighlightDrawerView _drawerView;
    private RelativeLayout _defaultLayout;

    public HighlightScreenFragment(
        Func<BrokerToken, HighlightScreenViewModel> newViewModel)
        : base((thisFragment) => newViewModel(thisFragment.RequireNavToken()))
    {
    }

    protected override int LayoutId => Resource.Layout.fragment_highlight;
    public override int Theme => Resource.Style.HighlightStyle;

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        var activity = RequireActivity();
        var rootView = activity.GetRootView();
        // Pending input on the activity is cancelled and its window is made non-touchable, so taps
        // are not delivered to the screen underneath while the highlight is shown.
        rootView?.CancelPendingInputEvents();
        activity.Window?.AddFlags(WindowManagerFlags.NotTouchable);

        ViewModel.CloseCommand.SafeSubscribe(
            _ => Dismiss(),
            this);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        _drawerView = view.RequireView<HighlightDrawerView>(Resource.Id.drawerView);
        _defaultLayout = view.RequireView<RelativeLayout>(Resource.Id.cl_highlight);
        var bottomSheetLayout = view.RequireView<ConstraintLayout>(Resource.Id.cl_highlight_bottom_sheet);
        var closeButton = bottomSheetLayout.RequireView<View>(Resource.Id.bottomClosePopupButton);
        var titleText = bottomSheetLayout.RequireView<TextView>(Resource.Id.txt_highlight_title);
        var descriptionDescription = bottomSheetLayout.RequireView<TextView>(Resource.Id.txt_highlight_description);

        titleText.Text = ViewModel.Title;
        descriptionDescription.Text = ViewModel.Description;

        // Posted to the view's queue with a 10 ms delay instead of being called here, so the first
        // draw happens after this method has returned.
        this.View.PostDelayed(UpdateBackground, 10);

        // Redraws whenever the receive-method selection changes; the subscription ends with the
        // view lifecycle.
        ReceiveMethodSelectElementViewModel.ReceiveMethodsSelectUpdated.SafeSubscribe(_ => UpdateBackground(),
            ViewLifecycleOwner);

        var binded = new EBinding();

        // A no-op click handler on the bottom sheet, so its taps are handled there and do not
        // reach the background layout, where a click closes the dialog.
        binded.Add(bottomSheetLayout, "Click", () => { });
        binded.Add(closeButton, "Click", ViewModel.CloseCommand.Trigger);
        binded.Add(_defaultLayout, "Click", ViewModel.CloseCommand.Trigger);

        binded.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    void UpdateBackground()
    {
        _targetView = GetTargetView();
        _targets = GetTargetViews(_targetView);

        // Old overlays must go first; otherwise each update would stack another clickable view on
        // every target.
        _buttons.ForEach(b => _defaultLayout!.RemoveView(b));
        _buttons.Clear();

        _drawerView!.DrawOverViews(_targets.ToArray());

        // Overlay ids start at 1 and only advance for targets that actually get a view.
        var id = 1;

        _targets.ForEach(t =>
        {
            // Targets with no visible part on screen get no overlay. For those that do, _cacheRect
            // holds the visible bounds: a rect starting at (40, 300) produces LeftMargin 40 and
            // TopMargin 300, while the size is the target's full Width and Height.
            if (!t.View.GetGlobalVisibleRect(_cacheRect))
            {
                return;
            }

            var button = new View(RequireContext())
            {
                Id = id++,
            };

            var btnLayoutParams = new LayoutParams(t.View.Width, t.View.Height)
            {
                TopMargin = _cacheRect.Top,
                LeftMargin = _cacheRect.Left
            };

            btnLayoutParams.AddRule(LayoutRules.AlignParentTop);
            btnLayoutParams.AddRule(LayoutRules.AlignParentLeft);

            _defaultLayout!.AddView(button, btnLayoutParams);
            _buttons.Add(button);

            var binding = new EBinding();

            // Sends the target's own view id as a string (id 42 becomes "42"), not the overlay's
            // id.
            binding.Add(button, "Click", () => ViewModel.ViewClickCommand.Trigger(t.View.Id.ToString()));
            // Each run creates new bindings, and these are released only when the view is
            // destroyed.
            binding.AutoDisposeOnDestroy(ViewLifecycleOwner);
        });
    }

    public override global::Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
    {
        var dialog = base.OnCreateDialog(savedInstanceState);
        var window = dialog.Window;

        dialog.SetOnKeyListener(this);

        // Content is laid out behind the status and navigation bars and both bars are made
        // transparent, so the overlay can cover the whole screen.
        const int uiOption = (int) (
            SystemUiFlags.LayoutStable |
            SystemUiFlags.LayoutFullscreen |
            SystemUiFlags.LayoutHideNavigation);

        window!.DecorView.SystemUiVisibility = (StatusBarVisibility) uiOption;
        window.SetStatusBarColor(Color.Transparent);

        if ((int) Build.VERSION.SdkInt >= (int) BuildVersionCodes.O)
        {
            window.SetNavigationBarColor(Color.Transparent);
        }

        return dialog;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // Restores touch input on the activity window that OnCreate blocked.
        RequireActivity().Window?.ClearFlags(WindowManagerFlags.NotTouchable);
        _targetView = null;
        _targets = null;
        _drawerView = null;
    }

    /// <summary>
    /// Back triggers CloseCommand and returns true, so the key is consumed; every other key returns
    /// false and gets the default handling.
    /// </summary>
    public bool OnKey(IDialogInterface dialog, [GeneratedEnum] Keycode keyCode, KeyEvent e)
    {
        if (keyCode != Keycode.Back)
        {
            return false;
        }

        ViewModel.CloseCommand.Trigger();
        return true;
    }

    /// <summary>
    /// Находим вью по id из аргументов
    /// (id вью и ее "закругленность и отступы" в формате json)
    /// </summary>
    private List<(View View, float CornerRadius, float? Margin)> GetTargetViews(ViewGroup rootView)
    {
        // A missing or blank argument throws, because without targets there is nothing to
        // highlight.
        var parameterValue = Arguments?.GetString(ViewsKey);
        if (string.IsNullOrWhiteSpace(parameterValue))
        {
            throw new InvalidOperationException(
                "No views found with key 'highlight_fragment_views_key'");
        }

        // Keys are view ids. The value tuple is read by Newtonsoft from Item1 and Item2 fields,
        // because tuple element names are not part of the JSON.
        var viewsDictionary = JsonConvert
            .DeserializeObject<Dictionary<int, (float CornerRadius, float? Margin)>>(parameterValue);

        var result = new List<(View View, float CornerRadius, float? Margin)>(viewsDictionary!.Count);

        foreach (var (viewId, data) in viewsDictionary)
        {
            // Searches the container when GetTargetView returned one, and the whole activity
            // otherwise. Ids that are not found are skipped, so the list can be shorter than the
            // map.
            var view = rootView != null
                ? rootView.FindViewById(viewId)
                : RequireActivity().FindViewById(viewId);

            if (view != null)
            {
                result.Add((view, data.CornerRadius, data.Margin));
            }
        }

        return result;
    }

    private ViewGroup GetTargetView()
    {
        // With the default of -1 a missing key ends up in the throw below, and null Arguments give
        // null, which throws as well; 0 is the explicit signal to search the whole activity.
        var targetId = Arguments?.GetInt(TargetKey, -1);
        if (targetId == 0)
        {
            return null;
        }

        if (targetId == null || targetId < 0)
        {
            throw new InvalidOperationException(
                "Failed to find target view");
        }

        // If no view has this id, the null result makes GetTargetViews search the whole activity
        // instead.
        return RequireActivity().FindViewById<ViewGroup>(targetId.Value);
    }
}
