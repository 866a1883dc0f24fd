/*
 * RecyclerView registered under a Java name for layout files. It overrides only the top fading
 * edge strength, so any edge fade is drawn at the bottom.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using AndroidX.RecyclerView.Widget;

namespace Lanmerio.Android.Controls;

[Register("lanmerio.BottomFadeEdgeRecyclerView")]
public class BottomFadeEdgeRecyclerView : RecyclerView
{
    public BottomFadeEdgeRecyclerView(Context? context, IAttributeSet? attrs)
        : base(context!, attrs)
    {

    }

    public BottomFadeEdgeRecyclerView(Context? context)
        : base(context!)
    {
    }

    public BottomFadeEdgeRecyclerView(IntPtr handle, JniHandleOwnership transfer)
        : base(handle, transfer)
    {
    }

    public BottomFadeEdgeRecyclerView(Context? context, IAttributeSet? attrs, int defStyle)
        : base(context!, attrs, defStyle)
    {

    }

    /// <summary>
    /// Zero tells the base drawing code to paint no fade along the top edge.
    /// </summary>
    protected override float TopFadingEdgeStrength => 0f;
}
