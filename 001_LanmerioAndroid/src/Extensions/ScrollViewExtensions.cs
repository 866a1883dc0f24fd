/*
 * Reports as a stream of booleans whether a child view lies entirely on screen while its
 * NestedScrollView or RecyclerView scrolls. A synthetic event with the current scroll position
 * comes first, so the check runs once on subscribe. Events pass through Debounce, and each
 * remaining event triggers a fresh bounds check of the child. Equal results in a row are not
 * filtered, so subscribers may get the same value repeatedly.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.Versioning;
using Android.App;
using Android.Graphics;
using Android.Util;
using Android.Views;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Android.Extensions {
    public static class ScrollViewExtensions {
        public static IObservable<EventPattern<NestedScrollView.ScrollChangeEventArgs>> ScrollAsObservable(
            this NestedScrollView scrollView) => Observable.FromEventPattern<NestedScrollView.ScrollChangeEventArgs>(
            h => scrollView.ScrollChange += h,
            h => scrollView.ScrollChange -= h);

        /// <summary>
        /// View.ScrollChange needs API 23, so this overload and the RecyclerView BecameVisible
        /// carry the platform attribute.
        /// </summary>
        [SupportedOSPlatform("android23.0")]
        public static IObservable<EventPattern<View.ScrollChangeEventArgs>> ScrollAsObservable(
            this RecyclerView scrollView) => Observable.FromEventPattern<View.ScrollChangeEventArgs>(
            h => scrollView.ScrollChange += h,
            h => scrollView.ScrollChange -= h);

        public static IObservable<bool> BecameVisible(this NestedScrollView container, View child) {
            // The screen rectangle is measured once, when BecameVisible is called, and reused for
            // every later check.
            DisplayMetrics metrics = Application.Context.Resources.DisplayMetrics;
            int width = metrics.WidthPixels;
            int height = metrics.HeightPixels;
            Rect screen = new Rect(0, 0, width, height);

            return ScrollAsObservable(container)
                .StartWith(new EventPattern<NestedScrollView.ScrollChangeEventArgs>(container, new NestedScrollView.ScrollChangeEventArgs(container, container.ScrollX, container.ScrollY, 0, 0)))
                .Debounce(100)
                .Select(s => IsVisible(child, screen));
        }

        [SupportedOSPlatform("android23.0")]
        public static IObservable<bool> BecameVisible(this RecyclerView container, View child) {
            DisplayMetrics metrics = Application.Context.Resources.DisplayMetrics;
            int width = metrics.WidthPixels;
            int height = metrics.HeightPixels;
            Rect screen = new Rect(0, 0, width, height);

            return ScrollAsObservable(container)
                .StartWith(new EventPattern<View.ScrollChangeEventArgs>(container, new View.ScrollChangeEventArgs(container, container.ScrollX, container.ScrollY, 0, 0)))
                .Debounce(100)
                .Select(s => IsVisible(child, screen));
        }

        /// <summary>
        /// True only when the view is shown, meaning it and its ancestors are visible, and its
        /// whole box fits inside screen. On a 1080x1920 screen, a view at y 1800 with height 200
        /// ends at 2000, so Contains fails and this returns false.
        /// </summary>
        private static bool IsVisible(View view, Rect screen) {
            if (view == null || !view.IsShown)
                return false;
            
            var xy = new int[2];
            view.GetLocationOnScreen(xy);

            var global_x = xy[0];
            var global_y = xy[1];

            // A view whose top is already below the screen fails early without reading its size.
            if (global_y > screen.Height())
                return false;

            int width_view = view.Width;
            int height_view = view.Height;

            var visible = screen.Contains(global_x, global_y, global_x + width_view, global_y + height_view);
            if (visible) {
                return true;
            }

            return false;
        }
    }
}
