/*
 * Shows a step-by-step tooltip overlay as a full-screen dialog above an activity, drawing over
 * views of that activity's screen. OnCreate reads view ids from the fragment arguments: a scroll
 * view id, an optional container id, and a JSON map from view id to step data. It resolves them in
 * the activity and blocks touches to the activity window until OnDestroy. The view model's target
 * type and icon type drive DrawTooltip and SwitchIcon through bindings, and again one second after
 * each redraw command. The close command, reached by the skip button or Back, dismisses the dialog
 * and scrolls the host back to the top.
 */
using AndroidX.ConstraintLayout.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Tooltips;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Widget;
using Google.Android.Material.Button;
using Newtonsoft.Json;

namespace Lanmerio.Android.Tooltips
{
    internal class TooltipFragment : BaseDialogFragment<TooltipViewModel>, IDialogInterfaceOnKeyListener
    {
        /// <summary>
        /// Argument keys: ViewsKey holds the JSON map of targets, ScrollKey the id of the host
        /// NestedScrollView, and TargetKey the id of a container to search for targets, where 0
        /// means use the scroll view.
        /// </summary>
        public const string ViewsKey = "tooltip_fragment_views_key";
        public const string ScrollKey = "tooltip_fragment_scroll_key";
        public const string TargetKey = "tooltip_fragment_target_key";

        protected override int LayoutId => Resource.Layout.tooltip;
        public override int Theme => Resource.Style.NoBackgroundDialogTheme;

        /// <summary>
        /// Gap in pixels, used both above the scrolled-to target and as the overlap of the card
        /// with its target.
        /// </summary>
        private readonly int Offset = Converter.DpToPx(12);
        /// <summary>
        /// One entry per step type, filled in OnCreate and cleared in OnDestroy; posted draw
        /// callbacks check it for null.
        /// </summary>
        private Dictionary<TooltipTargetType, (View View, float TailOffset, float? ContentOffset, View ScrollView)>? _targets;

        TooltipDrawerView? _drawerView;
        NestedScrollView? _scrollView;
        ConstraintLayout? _defaultLayout;
        ViewGroup? _targetView;
        AppCompatImageView? _topHeaderIcon;
        AppCompatImageView? _headerIcon;
        MaterialButton? _nextButton;
        ViewGroup? _headerLayout;
        AppCompatTextView? _description;
        ViewGroup? _cardLayout;
        TextView? _cardTitle;
        TextView? _cardDescription;
        Button? _cardButton;

        /// <summary>
        /// The view model is built from the navigation parameter of this fragment, handed to the
        /// base class as a factory.
        /// </summary>
        public TooltipFragment(Func<TooltipViewModel.Parameter, TooltipViewModel> newViewModel) :
            base(thisFragment => newViewModel(thisFragment.RequireNavParam<TooltipViewModel.Parameter>()))
        {
        }

        public override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.CloseCommand.SafeSubscribe(DismissAndResetScroll, this);
            // The redraw runs one second after the command fires, and then queues its own work on
            // the view through DrawTooltip.
            ViewModel.RedrawCommand.Delay(TimeSpan.FromSeconds(1)).SafeSubscribe(_ =>
            {
                DrawTooltip(ViewModel.TitleTargetType);
                SwitchIcon(ViewModel.TitleIconType);
            }, this);
            var activity = RequireActivity();
            // Pending input on the activity is dropped and its window made untouchable, so taps
            // reach only the dialog; OnDestroy clears the flag.
            activity.GetRootView()?.CancelPendingInputEvents();
            activity.Window?.AddFlags(WindowManagerFlags.NotTouchable);
            _scrollView = GetScrollView();
            _targetView = GetTargetView();
            // Targets are looked up inside the container when one was given, otherwise inside the
            // scroll view; all lookups happen here, before this fragment's own view exists.
            _targets = GetTargetViews(_targetView ?? _scrollView);
            _scrollView.CancelPendingInputEvents();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            RequireActivity().Window?.ClearFlags(WindowManagerFlags.NotTouchable);
            // Assumes OnCreate ran and filled the map.
            _targets!.Clear();
            _targets = null;
            _scrollView = null;
        }

        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            _defaultLayout = view.RequireView<ConstraintLayout>(Resource.Id.tooltip_layout);
            var header = view.RequireView<AppCompatTextView>(Resource.Id.tooltip_header);
            _description = view.RequireView<AppCompatTextView>(Resource.Id.tooltip_description);
            var progress = view.RequireView<AppCompatTextView>(Resource.Id.tooltip_progress);
            var skipButton = view.RequireView<MaterialButton>(Resource.Id.tooltip_skip);
            _nextButton = view.RequireView<MaterialButton>(Resource.Id.tooltip_next);
            _headerLayout = view.RequireView<ViewGroup>(Resource.Id.tooltip_header_layout);
            _headerIcon = view.RequireView<AppCompatImageView>(Resource.Id.tooltip_header_icon);
            _topHeaderIcon = view.RequireView<AppCompatImageView>(Resource.Id.tooltip_top_header_icon);
            _drawerView = view.RequireView<TooltipDrawerView>(Resource.Id.tooltip_drawer_view);
            _cardLayout = view.RequireView<ViewGroup>(Resource.Id.tooltip_card_layout);
            _cardTitle = view.RequireView<TextView>(Resource.Id.tooltip_card_title);
            _cardDescription = view.RequireView<TextView>(Resource.Id.tooltip_card_description);
            _cardButton = view.RequireView<Button>(Resource.Id.tooltip_card_button);

            skipButton.Text = ViewModel.SkipText;

            // Text fields follow the view model's title, description, progress and next texts;
            // DrawTooltip and SwitchIcon rerun as the target and icon types change; the bindings
            // are disposed with the view lifecycle.
            new EBind.EBinding()
                .Add(() => header.Text == ViewModel.TitleText)
                .Add(() => _cardTitle.Text == ViewModel.TitleText)
                .Add(() => _description.Text == ViewModel.DescriptionText)
                .Add(() => _cardDescription.Text == ViewModel.DescriptionText)
                .Add(() => progress.Text == ViewModel.TooltipNumberText)
                .Add(() => _nextButton.Text == ViewModel.NextText)
                .Add(() => _cardButton.Text == ViewModel.NextText)
                .Add(() => skipButton.Visibility == Converter.BoolToInvisibleVisibility(ViewModel.TitleTargetType != TooltipTargetType.MappingButton))
                .Add(() => DrawTooltip(ViewModel.TitleTargetType))
                .Add(() => SwitchIcon(ViewModel.TitleIconType))
                .Add(skipButton, "Click", ViewModel.CloseCommand.Trigger)
                .Add(_nextButton, "Click", ViewModel.NextCommand.Trigger)
                .Add(_cardButton, "Click", ViewModel.NextCommand.Trigger)
                .AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            _drawerView = null;
            _headerIcon = null;
            _topHeaderIcon = null;
        }

        public override Dialog OnCreateDialog(Bundle? savedInstanceState)
        {
            var dialog = base.OnCreateDialog(savedInstanceState);
            var window = dialog.Window;

            dialog.SetOnKeyListener(this);
            // The dialog window draws under the status and navigation bars, which are made
            // transparent; the navigation bar colour is set only on API 26 and later.
            var uiVisibility = (StatusBarVisibility)(SystemUiFlags.LayoutStable | SystemUiFlags.LayoutHideNavigation | SystemUiFlags.LayoutFullscreen);
            window.DecorView.SystemUiVisibility = uiVisibility;
            window.SetStatusBarColor(Color.Transparent);
            if (OperatingSystem.IsAndroidVersionAtLeast(26))
            {
                window.SetNavigationBarColor(Color.Transparent);
            }

            return dialog;
        }

        /// <summary>
        /// Deserializes the JSON map and resolves each view id and scroll target id under rootView.
        /// A missing string or any id not found throws, and a step type that appears twice throws
        /// from Add. For example, an entry keyed by a card view id with type Card and scroll id S
        /// maps Card to that view, scrolled via S.
        /// </summary>
        private Dictionary<TooltipTargetType, (View View, float TailOffset, float? ContentOffset, View ScrollView)> GetTargetViews(ViewGroup rootView)
        {
            var bundle = Arguments?.GetString(ViewsKey);
            if (string.IsNullOrWhiteSpace(bundle))
            {
                throw new InvalidOperationException($"No views found with key '{ViewsKey}'");
            }

            var json = JsonConvert.DeserializeObject<Dictionary<int, (TooltipTargetType targetType, float tailOffset, float? contentOffset, int ScrollViewId)>>(bundle);
            var targetViews = new Dictionary<TooltipTargetType, (View View, float TailOffset, float? ContentOffset, View ScrollView)>(json.Count);

            foreach (var (viewId, item) in json)
            {
                View targetView = rootView.FindViewById(viewId)
                    ?? throw new InvalidOperationException($"View '{viewId}' is not found!");
                View scrollTarget = rootView.FindViewById(item.ScrollViewId)
                    ?? throw new InvalidOperationException($"ScrollTarget '{viewId}' is not found!");
                targetViews.Add(item.targetType, (targetView, item.tailOffset, item.contentOffset, scrollTarget));
            }

            return targetViews;
        }

        private ViewGroup? GetTargetView()
        {
            // A missing key or absent Arguments yields -1 and throws; 0 returns null so the scroll
            // view is searched instead; a positive id is looked up in the activity.
            var targetId = Arguments?.GetInt(TargetKey, -1);
            if (targetId is 0)
                return null;

            return (targetId ?? -1) < 0
                ? throw new InvalidOperationException("Failed to find target view")
                : RequireActivity().FindViewById<ViewGroup>(targetId.Value);
        }

        private NestedScrollView GetScrollView()
        {
            // A missing, zero or negative id throws.
            var scrollViewId = Arguments?.GetInt(ScrollKey, -1);
            return (scrollViewId ?? -1) <= 0
                ? throw new InvalidOperationException("Failed to find scroll view")
                : RequireActivity().FindViewById<NestedScrollView>(scrollViewId.Value);
        }

        private void DrawTooltip(TooltipTargetType target)
        {
            // Work is posted so it runs after the view has been laid out and sizes are known.
            View.Post(() =>
            {
                // The fragment may already be destroyed by the time this runs, and a step whose
                // type is not in the passed map has no view on this screen to draw over.
                if (_targets is null || !_targets.TryGetValue(target, out var step)) return;

                var (targetView, tailOffset, contentOffset, scrollTarget) = step;
                // With the scroll target 500 px below the scroll view's top and Offset 36 px, the
                // scroll goes to 464. A target 20 px down clamps to 0.
                var topOffset = scrollTarget.GetTopRelativeTo(_scrollView);
                var scrollY = Math.Max(0, topOffset - Offset);
                _scrollView!.ScrollTo(0, scrollY);
                _drawerView!.DrawOverView(targetView, tailOffset, contentOffset);

                // A Card step shows the card layout and hides the header, description and next
                // button; every other step does the reverse.
                var isCard = target == TooltipTargetType.Card;
                _cardLayout!.Visibility = isCard.ToVisibility();
                _topHeaderIcon!.Visibility = (!isCard).ToVisibility();
                _headerLayout!.Visibility = (!isCard).ToVisibility();
                _description!.Visibility = (!isCard).ToVisibility();
                _nextButton!.Visibility = (!isCard).ToVisibility();

                // The card is placed so its top sits Offset pixels above the target's bottom edge.
                // A target at screen y 300 and 200 px tall gives a margin of 300 + 200 - 36 = 464.
                if (isCard && _cardLayout.LayoutParameters is ConstraintLayout.LayoutParams layoutParameters)
                {
                    var outLocation = new int[2];
                    targetView.GetLocationOnScreen(outLocation);
                    layoutParameters.TopMargin = outLocation[1] + targetView.Height - Offset;
                    _cardLayout.RequestLayout();
                }
            });

            // Repeats the card margin calculation 100 ms later, reading the target's screen
            // position again so that a position changed after the first pass is picked up.
            View.PostDelayed(() =>
            {
                if (_targets is null || !_targets.TryGetValue(target, out var step)) return;

                var (targetView, _, _, _) = step;
                if (target == TooltipTargetType.Card && _cardLayout!.LayoutParameters is ConstraintLayout.LayoutParams layoutParameters)
                {
                    var outLocation = new int[2];
                    targetView.GetLocationOnScreen(outLocation);
                    layoutParameters.TopMargin = outLocation[1] + targetView.Height - Offset;
                    _cardLayout.RequestLayout();
                }
            }, 100);
        }

        private void SwitchIcon(TooltipTitleIconType iconType)
        {
            // Unknown icon types give null, which hides both icons.
            var icon = iconType switch
            {
                TooltipTitleIconType.Rocket => ContextCompat.GetDrawable(Context, Resource.Mipmap.ic_tooltip_rocket),
                TooltipTitleIconType.Noamron => ContextCompat.GetDrawable(Context, Resource.Mipmap.ic_tooltip_noamron),
                TooltipTitleIconType.Superhero => ContextCompat.GetDrawable(Context, Resource.Mipmap.ic_tooltip_super_hero),
                TooltipTitleIconType.Map => ContextCompat.GetDrawable(Context, Resource.Mipmap.ic_tooltip_map),
                _ => null
            };

            if (icon is null)
            {
                _topHeaderIcon!.Visibility = ViewStates.Gone;
                _headerIcon!.Visibility = ViewStates.Gone;
                return;
            }

            // The Map icon goes in the top header icon; all other icons go in the inline header
            // icon.
            if (iconType == TooltipTitleIconType.Map)
            {
                _topHeaderIcon!.Visibility = ViewStates.Visible;
                _headerIcon!.Visibility = ViewStates.Gone;
                _topHeaderIcon.SetImageDrawable(icon);
                return;
            }

            // DrawTooltip sets _topHeaderIcon visibility inside a posted block, which runs after
            // this method when both are triggered together.
            _topHeaderIcon!.Visibility = ViewStates.Gone;
            _headerIcon!.Visibility = ViewStates.Visible;
            _headerIcon.SetImageDrawable(icon);
        }

        /// <summary>
        /// The host scroll view is reset to the top after dismissing, so the screen behind returns
        /// to its start position.
        /// </summary>
        private void DismissAndResetScroll(System.Reactive.Unit _)
        {
            Dismiss();
            _scrollView?.ScrollTo(0, 0);
        }

        /// <summary>
        /// Back is consumed and routed through the close command so it dismisses exactly like the
        /// skip button; other keys return false and keep their default handling.
        /// </summary>
        public bool OnKey(IDialogInterface dialog, Keycode keyCode, KeyEvent? e)
        {
            if (keyCode == Keycode.Back)
            {
                ViewModel.CloseCommand.Trigger();
                return true;
            }

            return false;
        }
    }
}
