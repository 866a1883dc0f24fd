/*
 * An abstract ConstraintLayout that adds no behaviour of its own: each constructor only forwards
 * its arguments to the matching ConstraintLayout constructor.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using AndroidX.ConstraintLayout.Widget;

namespace Lanmerio.Android.Base.WidgetBases;

/// <summary>
/// Base of the compound widgets that inflate their own layout into a ConstraintLayout root.
/// </summary>
public abstract class ConstraintLayoutWidgetBase : ConstraintLayout
{
    /// <summary>
    /// Used by the Android runtime when it wraps an existing Java object rather than creating a new
    /// one.
    /// </summary>
    protected ConstraintLayoutWidgetBase(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    protected ConstraintLayoutWidgetBase(Context context) : base(context)
    {
    }

    /// <summary>
    /// The form the layout inflater calls for a view declared in XML.
    /// </summary>
    protected ConstraintLayoutWidgetBase(Context context, IAttributeSet attrs) : base(context, attrs)
    {
    }

    protected ConstraintLayoutWidgetBase(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
    }

    protected ConstraintLayoutWidgetBase(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
    {
    }
}
