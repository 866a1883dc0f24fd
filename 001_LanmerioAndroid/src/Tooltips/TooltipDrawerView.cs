/*
 * Draws a mask over its whole area with a rounded-rectangle hole cut over a chosen view. The mask
 * colour and default corner radius come from layout attributes. DrawOverView rebuilds the cut-out
 * path and invalidates the view, and OnDraw then fills everything outside that path.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Lanmerio.Android.Tooltips;

[Register("lanmerio.TooltipDrawerView")]
public class TooltipDrawerView : View
{
    private readonly Rect _cacheRect = new();
    private Paint _maskPaint;
    private Path _maskPath;
    private float _cornerRadius;

    public TooltipDrawerView(Context context) : base(context)
    {
        Initialize(context, null);
    }

    public TooltipDrawerView(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        Initialize(context, attrs);
    }

    public TooltipDrawerView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
        defStyleAttr)
    {
        Initialize(context, attrs);
    }

    public TooltipDrawerView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context,
        attrs,
        defStyleAttr, defStyleRes)
    {
        Initialize(context, attrs);
    }

    private void Initialize(Context context, IAttributeSet attrs)
    {
        // When hardware acceleration is off, the view is drawn on a software layer.
        if (!IsHardwareAccelerated)
        {
            SetLayerType(LayerType.Software, null);
        }

        var attributes = context.ObtainStyledAttributes(attrs, Resource.Styleable.TooltipDrawerView);
        
        var maskColor = attributes.GetColor(Resource.Styleable.TooltipDrawerView_tooltip_mask_color, Color.Transparent);
        // A missing radius attribute leaves -1, which is used whenever DrawOverView gets no custom
        // radius.
        var cornerRadius = attributes.GetDimension(Resource.Styleable.TooltipDrawerView_tooltip_corner_radius, -1);
        
        attributes.Recycle();

        _cornerRadius = cornerRadius;
        _maskPaint = new Paint(PaintFlags.AntiAlias)
        {
            Color = maskColor
        };
        _maskPath = new Path();
    }

    public void DrawOverView(View view, float inset, float? customRadius)
    {
        view.GetGlobalVisibleRect(_cacheRect);

        var rect = new RectF(_cacheRect);
        // A positive inset shrinks the hole on every side: a 0,0,100,50 rect with inset 4 becomes
        // 4,4,96,46, while a negative inset enlarges it.
        rect.Inset(inset, inset);
        _maskPath.Reset();
        _maskPath.AddRoundRect(rect, customRadius ?? _cornerRadius, customRadius ?? _cornerRadius, Path.Direction.Cw);
        // Inverse fill paints outside the rounded rect, so the target view stays visible through
        // the mask.
        _maskPath.SetFillType(Path.FillType.InverseWinding);
        Invalidate();
    }

    protected override void OnDraw(Canvas canvas)
    {
        if (_maskPath is not null)
        {
            canvas.DrawPath(_maskPath, _maskPaint);
        }
    }
}
