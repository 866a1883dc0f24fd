// Stand-in for the Android host (Mono.Android): Android.Graphics rectangles and points.
using Android.Runtime;

namespace Android.Graphics
{
    /// <summary>
    /// Unlike Android's Rect, Equals is not overridden here, so two rectangles with the same edges
    /// are not equal.
    /// </summary>
    [Register("android/graphics/Rect")]
    public sealed class Rect : Java.Lang.Object
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public Rect()
        {
        }

        public Rect(int left, int top, int right, int bottom) => Set(left, top, right, bottom);

        public Rect(Rect r) => Set(r.Left, r.Top, r.Right, r.Bottom);

        public void Set(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Width() => Right - Left;

        public int Height() => Bottom - Top;

        public bool Contains(int x, int y) => x >= Left && x < Right && y >= Top && y < Bottom;

        /// <summary>Whether the rectangle (left, top, right, bottom) lies inside this one; an empty one never does.</summary>
        public bool Contains(int left, int top, int right, int bottom) =>
            Left < Right && Top < Bottom && Left <= left && Top <= top && Right >= right && Bottom >= bottom;

        public void Offset(int dx, int dy)
        {
            Left += dx;
            Right += dx;
            Top += dy;
            Bottom += dy;
        }

        public void OffsetTo(int newLeft, int newTop) => Offset(newLeft - Left, newTop - Top);

        public void Inset(int dx, int dy) => Set(Left + dx, Top + dy, Right - dx, Bottom - dy);

        public bool Intersect(Rect r)
        {
            if (Left >= r.Right || r.Left >= Right || Top >= r.Bottom || r.Top >= Bottom)
                return false;
            Set(System.Math.Max(Left, r.Left), System.Math.Max(Top, r.Top), System.Math.Min(Right, r.Right), System.Math.Min(Bottom, r.Bottom));
            return true;
        }
    }

    [Register("android/graphics/RectF")]
    public sealed class RectF : Java.Lang.Object
    {
        public float Left;
        public float Top;
        public float Right;
        public float Bottom;

        public RectF()
        {
        }

        public RectF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public RectF(Rect r) : this(r.Left, r.Top, r.Right, r.Bottom)
        {
        }

        public float Width() => Right - Left;

        public float Height() => Bottom - Top;

        public void Inset(float dx, float dy)
        {
            Left += dx;
            Top += dy;
            Right -= dx;
            Bottom -= dy;
        }
    }

    /// <summary>
    /// As with Rect, Equals here compares references, not X and Y as in Android.
    /// </summary>
    [Register("android/graphics/Point")]
    public class Point : Java.Lang.Object
    {
        public int X;
        public int Y;

        public Point()
        {
        }

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    [Register("android/graphics/PointF")]
    public class PointF : Java.Lang.Object
    {
        public float X;
        public float Y;

        public PointF()
        {
        }

        public PointF(float x, float y)
        {
            X = x;
            Y = y;
        }
    }
}
