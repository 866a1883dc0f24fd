/*
 * Pager adapter that shows each string of Items as one page of HTML text with clickable links. A
 * CircleIndicator is kept in step with the item count. Each page is a freshly inflated TextView,
 * and that view is also the page's key object.
 */
using Android.Content;
using Android.Runtime;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Text;
using AndroidX.ViewPager.Widget;
using Me.Relex.CircleIndicatorLib;
using System;
using System.Collections.Generic;
using Lanmerio.Android.Base;

namespace Lanmerio.Android.LoyaltyProgram
{
    internal class LoyaltyPagerAdapter : PagerAdapter
    {
        private readonly int _px20;
        private readonly Context _context;
        private readonly CircleIndicator _indicator;
        private List<string>? _items;
        public LoyaltyPagerAdapter(Context context, CircleIndicator indicator)
        {
            _px20 = Converter.DpToPx(20);
            _context = context;
            _indicator = indicator;
            Items = new List<string>(0);
        }

        public List<string> Items
        {
            get => _items;
            set
            {
                // A null list is replaced by an empty one; the indicator is rebuilt with the new
                // count and position 0 selected, so three strings give three dots with the first
                // one active.
                _items = value ?? new List<string>(0);
                _indicator.CreateIndicators(_items.Count, 0);
                NotifyDataSetChanged();
            }
        }

        public override int Count => Items.Count;

        public override bool IsViewFromObject(View view, Java.Lang.Object @object)
        {
            // The page object returned by InstantiateItem is the view itself, so identity is the
            // match.
            return view == @object;
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var textView = (TextView)LayoutInflater.FromContext(_context).Inflate(Resource.Layout.loyalty_order_text_page, null);
            // Flag 0 is the legacy HTML mode, and LinkMovementMethod makes links in the text
            // respond to taps.
            textView.TextFormatted = HtmlCompat.FromHtml(Items[position],0);
            textView.MovementMethod = LinkMovementMethod.Instance;
            // The pager requires the page view to be added to the container before it is returned.
            container.AddView(textView);
            return textView;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            // Removes the same view that InstantiateItem added and returned.
            container.RemoveView(@object as View);
        }
    }
}
