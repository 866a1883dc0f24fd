/*
 * Drives a go-to-top button from RecyclerView scroll events. The button is hidden once the list
 * reaches the very top, left alone within the first screen of content, hidden after a short
 * downward scroll and shown after a longer upward one. Scroll distances add up in two counters
 * that reset only when the button toggles. SetAutoScrollingToTop stops the button from showing
 * during a programmatic scroll until the list reaches the top or the user scrolls down.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Microsoft.Maui.Devices;
using System;

namespace Lanmerio.Android.Common.ScrollListeners;

sealed class GoToTopButtonScrollListener : RecyclerView.OnScrollListener
{
    /// <summary>
    /// Thresholds are fractions of _screenHeight: on a 2000 px tall display the button shows after
    /// 400 px of upward scrolling and hides after 100 px of downward scrolling.
    /// </summary>
    const float ScreenMultiplierToShowButton = 0.2f;
    const float ScreenMultilpierToHideButton = 0.05f;

    readonly double _screenHeight = DeviceDisplay.MainDisplayInfo.Height;

    View _button;

    readonly Action _buttonShowAction;
    readonly Action _buttonHideAction;

    bool _isAutoScrollingToTop;

    int _scrollUpDistance;
    int _scrollDownDistance;

    #region Properties

    /// <summary>
    /// Read back from the view, so the show and hide actions must change its Visibility, or the
    /// counters keep accumulating and the actions keep firing.
    /// </summary>
    bool IsButtonVisible => _button.Visibility == ViewStates.Visible;

    #endregion

    public GoToTopButtonScrollListener(View button, Action buttonShowAction, Action buttonHideAction)
    {
        if (button is null || buttonShowAction is null || buttonHideAction is null)
        {
            throw new ArgumentNullException();
        }
        _button = button;

        _buttonShowAction = buttonShowAction;
        _buttonHideAction = buttonHideAction;
    }


    public void SetAutoScrollingToTop() => _isAutoScrollingToTop = true;

    public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
    {
        var currentOffset = recyclerView.ComputeVerticalScrollOffset();

        if (currentOffset == 0)
        {
            _isAutoScrollingToTop = false;

            // Avoid delayed hiding
            HideButtonIfNeeded();

            return;
        }

        if (currentOffset < _screenHeight)
        {
            return;
        }

        // A zero dy goes to CheckScrollUp, where Math.Abs(0) adds nothing.
        if (dy > 0)
        {
            CheckScrollDown(dy);
        }
        else
        {
            CheckScrollUp(dy);
        }
    }

    void HideButtonIfNeeded()
    {
        if (IsButtonVisible)
        {
            _buttonHideAction();
        }
    }

    void CheckScrollDown(int dy)
    {
        _isAutoScrollingToTop = false;

        if (!IsButtonVisible)
        {
            return;
        }

        _scrollDownDistance += dy;
        if (_scrollDownDistance < _screenHeight * ScreenMultilpierToHideButton)
        {
            return;
        }

        _buttonHideAction();
        _scrollUpDistance = _scrollDownDistance = 0;
    }

    void CheckScrollUp(int dy)
    {
        if (IsButtonVisible || _isAutoScrollingToTop)
        {
            return;
        }

        _scrollUpDistance += Math.Abs(dy);
        if (_scrollUpDistance < _screenHeight * ScreenMultiplierToShowButton)
        {
            return;
        }

        _buttonShowAction();
        _scrollUpDistance = _scrollDownDistance = 0;
    }
}
