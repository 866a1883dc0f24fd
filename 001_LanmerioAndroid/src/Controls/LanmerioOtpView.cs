/*
 * OTP entry field built on the bound OtpView base. It is set up for numeric input with long press,
 * cursor and text selection turned off, and it acts as its own selection action-mode callback.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Com.Mukesh;
using Android.Widget;
using Lanmerio.Android.Extensions;
using AView = Android.Views.View;

namespace Lanmerio.Android.Controls;

/// <summary>
/// Preserve keeps every member from being trimmed by the linker, and Register gives the Java name
/// used in layouts.
/// </summary>
[Preserve(AllMembers = true)]
[Register("lanmerio.OtpView")]
public class LanmerioOtpView : OtpView, ActionMode.ICallback
{
    public LanmerioOtpView(Context context) : base(context)
    {
        Init(context);
    }

    public LanmerioOtpView(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        Init(context);
    }

    public LanmerioOtpView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
        Init(context);
    }

    protected LanmerioOtpView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }
        
    private void Init(Context context)
    {
        // Requests a numeric keyboard that may also offer a decimal separator.
        InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
        LongClickable = false;
        SetCursorVisible(false);
        SetTextIsSelectable(false);
            
        SetTextSelectHandleCompat(Resource.Drawable.handleless_handle);
        CustomSelectionActionModeCallback = this;
    }
    
    public bool OnActionItemClicked(ActionMode? mode, IMenuItem? item)
    {
        return false;
    }

    public bool OnCreateActionMode(ActionMode? mode, IMenu? menu)
    {
        // Returning false aborts the selection action mode, so no copy or paste toolbar is shown.
        return false;
    }

    public void OnDestroyActionMode(ActionMode? mode)
    {
    }

    public bool OnPrepareActionMode(ActionMode? mode, IMenu? menu)
    {
        return false;
    }
}
