/*
 * A fragment base class that adds an optional toolbar, title label, navigation button and right
 * button to BaseFragment. OnCreateView inflates LayoutId and looks each view up by an ID that
 * subclasses can override. If a toolbar is found, SetupToolbar sets each found button's visibility
 * and click handler. OnDestroyView disposes the wrappers and clears them. All four views may be
 * null, and the members check for that.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Base;
using AndroidX.AppCompat.Widget;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using AndroidX.Fragment.App;
using AsyncAwaitBestPractices;

namespace Lanmerio.Android.Base
{
    internal abstract class BaseToolbarFragment<T> : BaseFragment<T> where T : ScreenViewModel
    {
        protected BaseToolbarFragment(Func<Fragment, T> newViewModel) : base(newViewModel)
        {
        }

        public string ToolbarTitle
        {
            // The label takes priority over the toolbar's own title. If neither view exists, the
            // getter returns an empty string and the setter does nothing.
            get => ToolbarTitleLabel?.Text ?? Toolbar?.Title ?? string.Empty;
            set
            {
                if (ToolbarTitleLabel != null)
                {
                    ToolbarTitleLabel.Text = value;
                }
                else if (Toolbar != null)
                {
                    Toolbar.Title = value;
                }
            }
        }

        protected Toolbar Toolbar { get; private set; }

        protected TextView ToolbarTitleLabel { get; private set; }

        protected View NavigationButton { get; private set; }

        protected View RightButton { get; private set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle? savedInstanceState)
        {
            var view = inflater.Inflate(LayoutId, container, false);

            var toolbarId = GetToolbarId();
            var toolbarTitleId = GetToolbarTitleId();
            var navigationButtonId = GetNavigationButtonId();
            var rightButtonId = GetRightButtonId();

            // FindViewById gives null when the layout has no such ID, so every later use of these
            // four properties checks for null.
            Toolbar = view.FindViewById<Toolbar>(toolbarId);
            ToolbarTitleLabel = view.FindViewById<TextView>(toolbarTitleId);
            NavigationButton = view.FindViewById<View>(navigationButtonId);
            RightButton = view.FindViewById<View>(rightButtonId);

            // Button setup lives inside SetupToolbar, so in a layout with no toolbar, any buttons
            // that are found keep their layout visibility and get no click handlers.
            if (Toolbar != null)
            {
                SetupToolbar(Toolbar);
            }

            return view;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // Each wrapper is disposed and nulled so nothing holds the destroyed view; the next
            // OnCreateView looks them up again.
            Toolbar?.Dispose();
            Toolbar = null;

            ToolbarTitleLabel?.Dispose();
            ToolbarTitleLabel = null;

            NavigationButton?.Dispose();
            NavigationButton = null;

            RightButton?.Dispose();
            RightButton = null;
        }

        protected virtual int GetToolbarId() => Resource.Id.toolbar;

        protected virtual int GetToolbarTitleId() => Resource.Id.toolbar_title;

        /// <summary>
        /// Both buttons default to Gone; a subclass must override these to show a button.
        /// </summary>
        protected virtual bool HasNavigationButton() => false;

        protected virtual bool HasRightButton() => false;

        protected virtual int GetNavigationButtonId() => Resource.Id.back_button;

        protected virtual int GetRightButtonId() => Resource.Id.right_button;

        /// <summary>
        /// The button's ID alone does not make it visible: a button found in the layout is still
        /// Gone unless its Has method returns true.
        /// </summary>
        protected virtual void SetupToolbar(Toolbar toolbar)
        {
            toolbar.Elevation = 0f;

            if (NavigationButton != null)
            {
                NavigationButton.Visibility = HasNavigationButton() ? ViewStates.Visible : ViewStates.Gone;
                NavigationButton?.SetOnClickListener(new ViewOnClickListener(v => OnNavigationButtonClick()));
            }

            if (RightButton != null)
            {
                RightButton.Visibility = HasRightButton() ? ViewStates.Visible : ViewStates.Gone;
                RightButton?.SetOnClickListener(new ViewOnClickListener(v => OnRightButtonClick()));
            }
        }

        /// <summary>
        /// By default this pops one entry from the parent fragment manager, after awaiting it.
        /// Errors in that task are not raised here, because the call is fire-and-forget.
        /// </summary>
        protected virtual void OnNavigationButtonClick() => GoBackAsync().SafeFireAndForget();

        private async System.Threading.Tasks.Task GoBackAsync()
        {
            var parentFragmentManager = await this.GetParentFragmentManagerAsync();
            parentFragmentManager.PopBackStack();
        }

        /// <summary>
        /// This is an empty hook, so the right button does nothing unless a subclass overrides it.
        /// </summary>
        protected virtual void OnRightButtonClick()
        {
        }
    }
}
