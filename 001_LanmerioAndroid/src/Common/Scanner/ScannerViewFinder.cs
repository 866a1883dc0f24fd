using Android.Content;
using Android.Graphics;
using Android.Views;

namespace Lanmerio.Android.Common.Scanner;

/// <summary>
/// Draws the frame of the scan area over the camera preview, in the focus colour, which the
/// scanner screens change to tell how a scan went.
/// </summary>
public class ScannerViewFinder : View
{
    private const float FrameWidthPx = 6f;

    private readonly Paint _paint = new Paint();
    private Rect _scanArea;
    private Color _focusColor = Color.White;

    public ScannerViewFinder(Context context) : base(context)
    {
        _paint.SetStyle(Paint.Style.Stroke);
        _paint.StrokeWidth = FrameWidthPx;
        _paint.Color = _focusColor;
    }

    public Color FocusColor
    {
        get => _focusColor;
        set
        {
            _focusColor = value;
            _paint.Color = value;
            Invalidate();
        }
    }

    public Rect ScanArea
    {
        get => _scanArea;
        set
        {
            _scanArea = value;
            Invalidate();
        }
    }

    protected override void OnDraw(Canvas canvas)
    {
        base.OnDraw(canvas);
        if (_scanArea != null)
        {
            canvas.DrawRect(_scanArea, _paint);
        }
    }
}
