/*
 * Builds a hidden image button, pins it to the container's bottom end, and toggles its visibility
 * from a scroll listener on the list, whose subscription is tied to the given lifecycle owner. The
 * second overload only swaps the order of the arguments.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;

namespace Lanmerio.Android.Extensions;

/// <summary>
/// A button in the bottom corner of a list's container that shows once the list is scrolled
/// away from its top; tapping it runs the given action (scrolling back to the top).
/// </summary>
public static class GoToTopButtonExtensions
{
    public static void AddGoToTopButton(this ViewGroup container, RecyclerView list, Action onClick, ILifecycleOwner viewLifecycleOwner)
    {
        var button = new ImageButton(container.Context)
        {
            Visibility = ViewStates.Gone,
            // The chevron points right; turned a quarter back it points up.
            Rotation = -90f
        };
        button.SetImageResource(Resource.Drawable.ic_shevron_right_small);
        // onClick runs as given; the button itself does not scroll the list.
        button.Click += (_, _) => onClick();

        var gravity = GravityFlags.Bottom | GravityFlags.End;
        // CoordinatorLayout takes its own LayoutParams, whose Gravity is an int; every other
        // container gets FrameLayout params.
        ViewGroup.LayoutParams layoutParams = container is CoordinatorLayout
            ? new CoordinatorLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent) { Gravity = (int)gravity }
            : new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent) { Gravity = gravity };
        container.AddView(button, layoutParams);

        list.AddScrollListener(new ScrollListener(recyclerView =>
            {
                // A missing layout manager, or one that is not a LinearLayoutManager, gives 0 and
                // keeps the button hidden; for example, first visible item 3 shows it and item 0
                // hides it.
                var firstVisible = (recyclerView.GetLayoutManager() as LinearLayoutManager)?.FindFirstVisibleItemPosition() ?? 0;
                button.Visibility = firstVisible > 0 ? ViewStates.Visible : ViewStates.Gone;
            }))
            .AutoDisposeOnDestroy(viewLifecycleOwner);
    }

    public static void AddGoToTopButton(this RecyclerView list, ViewGroup container, Action onClick, ILifecycleOwner viewLifecycleOwner)
    {
        container.AddGoToTopButton(list, onClick, viewLifecycleOwner);
    }

    private sealed class ScrollListener : RecyclerView.OnScrollListener
    {
        private readonly Action<RecyclerView> _onScrolled;

        public ScrollListener(Action<RecyclerView> onScrolled)
        {
            _onScrolled = onScrolled;
        }

        /// <summary>
        /// Runs on every scroll step, so visibility is recomputed after each movement in either
        /// direction.
        /// </summary>
        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            base.OnScrolled(recyclerView, dx, dy);
            _onScrolled(recyclerView);
        }
    }
}
