/*
 * Draws a translucent dark overlay with holes cut out over chosen views. DrawOverViews rebuilds
 * one path from the on-screen rectangles of those views and asks for a redraw. OnDraw then fills
 * everything outside that path.
 */
namespace Lanmerio.Android.Common.HighlightScreen;

using global::Android.Runtime;
using Java.Interop;
using global::Android.Content;
using global::Android.Graphics;
using global::Android.Util;
using global::Android.Views;

[Register("lanmerio.HighlightDrawerView")]
public class HighlightDrawerView : View
{
    private Paint _maskPaint;
    private Path _maskPath;
    private readonly Rect _cacheRect = new();

    public HighlightDrawerView(Context context) : base(context)
    {
        Initialize(context, null);
    }

    public HighlightDrawerView(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        Initialize(context, attrs);
    }

    public HighlightDrawerView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
        defStyleAttr)
    {
        Initialize(context, attrs);
    }

    public HighlightDrawerView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context,
        attrs,
        defStyleAttr, defStyleRes)
    {
        Initialize(context, attrs);
    }

    /// <summary>
    /// Views that are not hardware accelerated are switched to a software layer before the paint
    /// and path are created.
    /// </summary>
    private void Initialize(Context context, IAttributeSet? attrs)
    {
        if (!IsHardwareAccelerated)
            SetLayerType(LayerType.Software, null);
        
        _maskPaint = new Paint(PaintFlags.AntiAlias)
        {
            Color = Color.Argb(153, 0, 0, 0)
        };

        _maskPath = new Path();
    }

    public void DrawOverViews(params (View view, float insets, float? radius)[] views)
    {
        _maskPath.Reset();

        foreach (var (view, insets, radius) in views)
        {
            // Views with no visible part on screen return false and get no hole.
            if (view.GetGlobalVisibleRect(_cacheRect))
            {
                var rect = new RectF(_cacheRect);
                // Positive insets shrink the hole and negative ones grow it, e.g. an inset of 4 on
                // a 100x40 rect leaves 92x32.
                rect.Inset(insets, insets);

                _maskPath.AddRoundRect(rect, radius ?? 0f, radius ?? 0f, Path.Direction.Cw);
            }
        }

        // Inverse winding fills the area outside the added rectangles, so they become the holes.
        // If no view is visible, the whole view is dimmed.
        _maskPath.SetFillType(Path.FillType.InverseWinding);
        Invalidate();
    }

    protected override void OnDraw(Canvas canvas)
    {
        // Before the first DrawOverViews the path is empty with normal fill, so nothing is drawn.
        if (_maskPath is not null)
            canvas.DrawPath(_maskPath, _maskPaint);
    }
}
