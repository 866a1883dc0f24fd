// Stand-in for the Android host (AndroidX Fragment): FragmentContainerView, the layout's container of
// fragments. A <fragment> or <FragmentContainerView android:name="..."> in a layout adds that fragment to
// the activity's fragment manager, in this view, as AndroidX does.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.Fragment.App
{
    [Register("androidx/fragment/app/FragmentContainerView")]
    public sealed class FragmentContainerView : FrameLayout
    {
        static FragmentContainerView() => LayoutInflater.FragmentTagHandler = AddFromLayout;

        public FragmentContainerView(Context context) : base(context)
        {
        }

        public FragmentContainerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public FragmentContainerView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public T GetFragment<T>() where T : Fragment => (Context as FragmentActivity)?.SupportFragmentManager.FindFragmentById(Id) as T;

        internal static void EnsureRegistered()
        {
        }

        private static void AddFromLayout(Context context, string className, View container)
        {
            if (context is not FragmentActivity activity)
                throw new InflateException($"Fragment {className} in a layout needs a FragmentActivity, not {context?.GetType().Name}");
            if (container.Id == View.NoId)
                throw new Java.Lang.IllegalStateException($"FragmentContainerView must have an android:id to add Fragment {className}");
            var manager = activity.SupportFragmentManager;
            var fragment = manager.FragmentFactory.Instantiate(activity.ClassLoader, className);
            fragment.InLayout = true;
            // Commit queues the add, so FindFragmentById does not find it until pending
            // transactions run; AndroidX commits at once with commitNowAllowingStateLoss.
            manager.BeginTransaction().SetReorderingAllowed(true).Add(container.Id, fragment, (container.Tag as Java.Lang.Object)?.ToString()).Commit();
        }
    }
}
