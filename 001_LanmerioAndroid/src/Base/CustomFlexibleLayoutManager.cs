/*
 * A flexbox layout manager whose scrolling can be switched off once, at construction: either
 * direction scrolls only if the base allows it and the readonly flag passed in is true.
 */
using Google.Flexbox;
using Android.Content;

namespace Lanmerio.Android.Base
{
    public class CustomFlexibleLayoutManager: FlexboxLayoutManager
    {
        public CustomFlexibleLayoutManager(Context context, int flexDirection, bool isScrollable) : base(context, flexDirection)
        {
            _isScrollable = isScrollable;
        }

        public override bool CanScrollVertically()
        {
            return base.CanScrollVertically() && _isScrollable;
        }

        public override bool CanScrollHorizontally()
        {
            return base.CanScrollHorizontally() && _isScrollable;
        }     
        
        private readonly bool _isScrollable;
    }
}
