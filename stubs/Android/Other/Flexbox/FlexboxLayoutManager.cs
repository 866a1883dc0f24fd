// Stand-in for Google's FlexboxLayout library (com.google.android.flexbox): the RecyclerView layout manager
// that lines items up in wrapping rows (or columns), and its direction and justification constants. With
// rows the list grows, and scrolls, vertically; with columns horizontally.
using Android.Content;
using Android.Runtime;
using AndroidX.RecyclerView.Widget;

namespace Google.Flexbox
{
    [Register("com/google/android/flexbox/FlexDirection")]
    public static class FlexDirection
    {
        public const int Row = 0;
        public const int RowReverse = 1;
        public const int Column = 2;
        public const int ColumnReverse = 3;
    }

    [Register("com/google/android/flexbox/FlexWrap")]
    public static class FlexWrap
    {
        public const int Nowrap = 0;
        public const int Wrap = 1;
        public const int WrapReverse = 2;
    }

    [Register("com/google/android/flexbox/JustifyContent")]
    public static class JustifyContent
    {
        public const int FlexStart = 0;
        public const int FlexEnd = 1;
        public const int Center = 2;
        public const int SpaceBetween = 3;
        public const int SpaceAround = 4;
        public const int SpaceEvenly = 5;
    }

    /// <summary>
    /// No OnLayoutChildren is overridden, so unlike the library, which measures items and places
    /// them in flex lines, this manager lays out no items, and JustifyContent is stored but read
    /// nowhere.
    /// </summary>
    [Register("com/google/android/flexbox/FlexboxLayoutManager")]
    public class FlexboxLayoutManager : RecyclerView.LayoutManager
    {
        public FlexboxLayoutManager(Context context) : this(context, Google.Flexbox.FlexDirection.Row, Google.Flexbox.FlexWrap.Wrap)
        {
        }

        public FlexboxLayoutManager(Context context, int flexDirection) : this(context, flexDirection, Google.Flexbox.FlexWrap.Wrap)
        {
        }

        public FlexboxLayoutManager(Context context, int flexDirection, int flexWrap)
        {
            FlexDirection = flexDirection;
            FlexWrap = flexWrap;
        }

        public int FlexDirection { get; set; }

        public int FlexWrap { get; set; }

        public int JustifyContent { get; set; } = Google.Flexbox.JustifyContent.FlexStart;

        private bool MainAxisHorizontal => FlexDirection == Google.Flexbox.FlexDirection.Row || FlexDirection == Google.Flexbox.FlexDirection.RowReverse;

        public override RecyclerView.LayoutParams GenerateDefaultLayoutParams() =>
            new RecyclerView.LayoutParams(global::Android.Views.ViewGroup.LayoutParams.WrapContent, global::Android.Views.ViewGroup.LayoutParams.WrapContent);

        public override bool CanScrollHorizontally() => !MainAxisHorizontal || FlexWrap == Google.Flexbox.FlexWrap.Nowrap;

        public override bool CanScrollVertically() => MainAxisHorizontal || FlexWrap == Google.Flexbox.FlexWrap.Nowrap;
    }
}
