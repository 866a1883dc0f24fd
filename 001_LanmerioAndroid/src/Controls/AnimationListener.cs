/*
 * Forwards an Android animator's end event to an ICustomAnimationListener, passing the dot
 * direction and position fixed at construction. The start, repeat and cancel callbacks do nothing.
 */
using System;
using Android.Animation;
using Java.Lang;

namespace Lanmerio.Android.Controls;

public class AnimationListener : Java.Lang.Object, Animator.IAnimatorListener
{
    private readonly ICustomAnimationListener _listener;
    private readonly int _position;
    private readonly DotDirection _dotDirection;

    public AnimationListener(ICustomAnimationListener listener, int position, DotDirection dotDirection)
    {
        _listener = listener;
        _position = position;
        _dotDirection = dotDirection;
    }

    public void OnAnimationCancel(Animator animation)
    {

    }

    public void OnAnimationEnd(Animator animation)
    {
        // A null listener turns the end event into a no-op instead of throwing.
        if (_listener != null)
            _listener.OnAnimationEnd(_dotDirection, _position);
    }

    public void OnAnimationRepeat(Animator animation)
    {

    }

    public void OnAnimationStart(Animator animation)
    {

    }
}
