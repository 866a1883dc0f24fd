using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using EBind;

namespace Lanmerio.Android.Drive;

/// <summary>
/// Exposes the class to Java under this name, so layouts can reference it as lanmerio.drive.car_cell.
/// </summary>
[Register("lanmerio.drive.car_cell")]
public class UserCarCell : ConstraintLayout
{
    private TextView? _carNumber;
    private TextView? _carDescription;

    public string? CarNumber { get; set; }
    public string? CarDescription { get; set; }

    /// <summary>
    /// The runtime uses this constructor when wrapping an existing Java object. Its layout is
    /// already inflated, so only the existing views are looked up.
    /// </summary>
    public UserCarCell(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
        _carNumber = FindViewById<TextView>(Resource.Id.car_number);
        _carDescription = FindViewById<TextView>(Resource.Id.car_description);
    }

    public UserCarCell(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        Init(context);
    }

    public UserCarCell(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
        Init(context);
    }
    
    /// <summary>
    /// Setting the properties alone does not touch the views, so call this afterwards. It does
    /// nothing if either view was not found.
    /// </summary>
    public void ForceChangeData()
    {
        if (_carNumber is null || _carDescription is null) return;

        _carNumber.Text = CarNumber;
        _carDescription.Text = CarDescription;
    }

    private void Init(Context? context)
    {
        // attachToRoot is true, so the layout's children are added to this cell.
        var view = LayoutInflater.From(context)
            ?.Inflate(Resource.Layout.item_user_car, this, true);

        _carNumber = view?.FindViewById<TextView>(Resource.Id.car_number);
        _carDescription = view?.FindViewById<TextView>(Resource.Id.car_description);
    }
}
