/*
 * Advances a ViewPager2 one page at a time on a timer, wrapping back to InitialPosition after the
 * last page, and pauses while the user touches it. The constructor starts the timer at once, so
 * property values set afterwards only take effect on the next Start. OnTouch stops the timer on
 * finger down and restarts it with InterruptedDelay on lift or cancel.
 * ViewPager2OnPageChangeCallback forwards page events to optional delegates.
 */
using Android.Views;
using AndroidX.ViewPager2.Widget;
using Lanmerio.Common.Helpers;
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace Lanmerio.Android.Common.UiUtils;

public class ViewPager2AutoScroller : Java.Lang.Object, View.IOnTouchListener
{
    // ViewPager to be changed automatically
    readonly ViewPager2 _viewPager;

    IDisposable? _autoScrollDisposable;

    public ViewPager2AutoScroller(ViewPager2 viewPager)
    {
        _viewPager = viewPager;
        Start(Interval);
    }

    #region Public properties

    public Func<int> InitialPosition { get; set; } = () => 0;

    public TimeSpan Interval { get; set; } = TimeSpan.FromSeconds(3);

    public TimeSpan InterruptedDelay { get; set; } = TimeSpan.FromSeconds(3);

    #endregion

    #region Public methods

    public void Start(TimeSpan? initialInterval = null)
    {
        // Disposing the previous subscription first keeps one timer running, however many times
        // Start is called.
        Stop();

        _autoScrollDisposable = Observable
            // First tick, iterval and other ticks
            .Concat(Observable.Timer(initialInterval ?? Interval), Observable.Interval(Interval))
            // To the main thread
            .ObserveOn(MainThread.Scheduler)
            .Subscribe(_ =>
            {
                var currentPosition = _viewPager.CurrentItem;
                // Last page is the last item
                var lastPage = _viewPager.Adapter.ItemCount - 1;
                // Calculate the next position
                var nextPosition = currentPosition < lastPage ? currentPosition + 1 : InitialPosition();
                // Scrolls to next position
                // Direction is forward if the next position is more than the current, or backward if it is in the beginning
                _viewPager.SetCurrentItem(nextPosition, nextPosition > currentPosition);
            });
    }

    public void Stop()
    {
        _autoScrollDisposable?.Dispose();
    }

    #endregion

    #region Implemented interfaces

    public bool OnTouch(View v, MotionEvent e)
    {
        switch (e.Action)
        {
            case MotionEventActions.Down:
                Stop();
                break;
            case MotionEventActions.Move:
                // A drag leaves the timer stopped until the finger lifts.
                break;
            case MotionEventActions.Up:
            case MotionEventActions.Cancel:
                Start(InterruptedDelay);
                break;
        }

        // return True to not handle the View.IOnClickListener event if any on the child views
        return true;
    }

    #endregion
}

public class ViewPager2OnPageChangeCallback : ViewPager2.OnPageChangeCallback
{
    readonly Action<int> _pageSelected;
    readonly Action<int, float, float> _pageScrolled;
    readonly Action<int> _pageScrollStateChanged;

    /// <summary>
    /// Each delegate is optional and null ones are skipped; the pixel offset reaches the delegate
    /// as a float.
    /// </summary>
    public ViewPager2OnPageChangeCallback(Action<int> pageSelected = null, Action<int, float, float> pageScrolled = null, Action<int> pageScrollStateChanged = null)
    {
        _pageSelected = pageSelected;
        _pageScrolled = pageScrolled;
        _pageScrollStateChanged = pageScrollStateChanged;
    }

    #region Overridden methods

    public override void OnPageSelected(int position)
    {
        _pageSelected?.Invoke(position);
    }

    public override void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
    {
        _pageScrolled?.Invoke(position, positionOffset, positionOffsetPixels);
    }

    public override void OnPageScrollStateChanged(int state)
    {
        _pageScrollStateChanged?.Invoke(state);
    }

    #endregion
}
