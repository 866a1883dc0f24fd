// Stand-in for the Android host (AndroidX Fragment / AppCompat): FragmentActivity, whose fragment manager
// moves its fragments along with the activity (created after OnCreate, started, resumed; paused, stopped,
// destroyed on the way down) and pops its back stack on back; AppCompatActivity and its delegate and
// action bar.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Activity;

namespace AndroidX.Fragment.App
{
    [Register("androidx/fragment/app/FragmentActivity")]
    public class FragmentActivity : ComponentActivity
    {
        private FragmentManager _fragmentManager;

        static FragmentActivity() => FragmentContainerView.EnsureRegistered();

        public FragmentActivity()
        {
        }

        public FragmentActivity(int contentLayoutId) => ContentLayoutId = contentLayoutId;

        protected FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        internal int ContentLayoutId { get; }

        public FragmentManager SupportFragmentManager
        {
            get
            {
                if (_fragmentManager == null)
                {
                    _fragmentManager = new FragmentManager(this, null);
                    OnBackPressedDispatcher.AddCallback(_fragmentManager.BackCallback);
                }
                return _fragmentManager;
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (ContentLayoutId != 0)
                SetContentView(ContentLayoutId);
        }

        /// <summary>
        /// Fragments get their views and OnActivityCreated right after the activity's OnCreate;
        /// AndroidX only creates them there and does this when the activity starts.
        /// </summary>
        internal override void AfterCreate()
        {
            base.AfterCreate();
            SupportFragmentManager.MoveHostTo(FragmentState.ViewCreated);
        }

        internal override void AfterStart()
        {
            base.AfterStart();
            SupportFragmentManager.MoveHostTo(FragmentState.Started);
        }

        internal override void AfterResume()
        {
            base.AfterResume();
            SupportFragmentManager.MoveHostTo(FragmentState.Resumed);
        }

        internal override void BeforePause()
        {
            base.BeforePause();
            SupportFragmentManager.MoveHostTo(FragmentState.Started);
        }

        internal override void BeforeStop()
        {
            base.BeforeStop();
            SupportFragmentManager.MoveHostTo(FragmentState.ViewCreated);
        }

        internal override void BeforeDestroy()
        {
            base.BeforeDestroy();
            SupportFragmentManager.MoveHostTo(FragmentState.Initializing);
        }

        public virtual void OnAttachFragment(Fragment fragment)
        {
        }
    }
}

namespace AndroidX.AppCompat.App
{
    using AndroidX.Fragment.App;

    [Register("androidx/appcompat/app/AppCompatActivity")]
    public class AppCompatActivity : FragmentActivity
    {
        private AppCompatDelegate _delegate;

        public AppCompatActivity()
        {
        }

        public AppCompatActivity(int contentLayoutId) : base(contentLayoutId)
        {
        }

        protected AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Null until a toolbar is set; AppCompat otherwise gives the window's own action bar when
        /// the theme has one.
        /// </summary>
        public ActionBar SupportActionBar { get; private set; }

        public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) => SupportActionBar = toolbar == null ? null : new ActionBar(toolbar);
    }

    [Register("androidx/appcompat/app/AppCompatDelegate")]
    public class AppCompatDelegate : Java.Lang.Object
    {
        public const int ModeNightFollowSystem = -1;
        public const int ModeNightNo = 1;

        /// <summary>
        /// Setting this only stores the mode; AppCompat also applies it to activities already
        /// running.
        /// </summary>
        public static int DefaultNightMode { get; set; } = ModeNightFollowSystem;
    }

    [Register("androidx/appcompat/app/ActionBar")]
    public class ActionBar : Java.Lang.Object
    {
        private readonly AndroidX.AppCompat.Widget.Toolbar _toolbar;

        internal ActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) => _toolbar = toolbar;

        public string Title
        {
            get => _toolbar.Title;
            set => _toolbar.Title = value;
        }

        public bool IsShowing => _toolbar.Visibility == ViewStates.Visible;

        public void Show() => _toolbar.Visibility = ViewStates.Visible;

        public void Hide() => _toolbar.Visibility = ViewStates.Gone;
    }
}
