using Android.Content;
using Android.Util;
using Android.Widget;

namespace Lanmerio.Android.Drive;

/// <summary>
/// The "add a new car" row shown when no car is saved; the holder handles its click.
/// </summary>
public class AddNewCarCell : FrameLayout
{
    public AddNewCarCell(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        var view = Inflate(context, Resource.Layout.item_add_car, this);
        var text = view.FindViewById<TextView>(Resource.Id.add_new_car_button_text);
        if (text is not null)
            text.Text = context.GetString(Resource.String.add_new_car);
    }
}
