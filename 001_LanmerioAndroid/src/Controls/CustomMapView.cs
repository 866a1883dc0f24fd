/*
 * Map view whose touch handling can be switched off. While untouchable it intercepts every touch,
 * so events go to this view instead of its children. While touchable it stops parents from taking
 * over a gesture between its Down and Up. The isTouchable XML attribute defaults to true.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Com.Yandex.Mapkit.Mapview;
using _Microsoft.Android.Resource.Designer;

namespace Lanmerio.Android.Controls;

[Register("lanmerio.controls.CustomMapView")]
internal sealed class CustomMapView : MapView
{
    /// <summary>
    /// False unless the XML sets it or SetTouchable is called, so views made without attributes
    /// start untouchable.
    /// </summary>
    private bool _isTouchable;

    public CustomMapView(Context context) : base(context)
    {

    }

    public CustomMapView(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        ObtainStyledAttributes(context, attrs);
    }

    public CustomMapView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
    {
        ObtainStyledAttributes(context, attrs);
    }

    protected CustomMapView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {

    }

    public override bool OnInterceptTouchEvent(MotionEvent ev)
    {
        if (!_isTouchable)
        {
            return true;
        }

        switch (ev.Action) 
        { 
            case MotionEventActions.Down: 
                // Keeps a scrolling parent from taking over a pan that starts on the map.
                Parent!.RequestDisallowInterceptTouchEvent(true); 
                break; 
            case MotionEventActions.Up: 
                // Lets the parent intercept again once the finger lifts.
                Parent!.RequestDisallowInterceptTouchEvent(false);
                break; 
        }

        return base.OnInterceptTouchEvent(ev);
    }
        
    public void SetTouchable(bool isTouchable)
    {
        _isTouchable = isTouchable;
    }

    private void ObtainStyledAttributes(Context context, IAttributeSet attrs)
    {
        if (attrs is null)
            return;

        var a = context.ObtainStyledAttributes(attrs, Resource.Styleable.CustomMapView);
        _isTouchable = a.GetBoolean(Resource.Styleable.CustomMapView_isTouchable, true);
        a.Recycle();
    }
}
