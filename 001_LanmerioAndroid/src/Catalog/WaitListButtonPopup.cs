using Android.Views;
using Android.Widget;

namespace Lanmerio.Android.Catalog
{
    /// <summary>
    /// The note shown at the bell once a product is put on the wait list; a touch outside closes it.
    /// </summary>
    public static class WaitListButtonPopup
    {
        public static void Show(View anchor, bool showAsDropDown)
        {
            var text = new TextView(anchor.Context)
            {
                Text = anchor.Context.GetString(Resource.String.wait_list_popup_text)
            };

            var popup = new PopupWindow(text, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, true)
            {
                OutsideTouchable = true
            };

            if (showAsDropDown)
                popup.ShowAsDropDown(anchor);
            else
                popup.ShowAsDropDown(anchor, 0, -anchor.Height - text.Height);
        }
    }
}
