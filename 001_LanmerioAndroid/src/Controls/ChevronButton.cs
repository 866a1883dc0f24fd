/*
 * Button-like constraint layout that inflates a label and an icon, then fills them from XML:
 * android:text goes to the label and navigate_icon to the icon, which is hidden when no icon is
 * given. Text reads and writes the label directly.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using _Microsoft.Android.Resource.Designer;

namespace Lanmerio.Android.Controls;

[Register("lanmerio.ChevronButton")]
public class ChevronButton : ConstraintLayout
{
    private const int DefIconResId = 0;

    private TextView _label;
    private ImageView _icon;

    /// <summary>
    /// The JNI handle path skips Init, so the child views are not looked up here.
    /// </summary>
    protected ChevronButton(IntPtr handle, JniHandleOwnership jniHandleOwnership) : base(handle, jniHandleOwnership)
    {
    }

    public ChevronButton(Context context) : this(context, null)
    {
    }

    /// <summary>
    /// DefIconResId doubles as defStyleAttr here; 0 means no default style attribute.
    /// </summary>
    public ChevronButton(Context context, IAttributeSet attrs) : this(context, attrs, DefIconResId)
    {
    }
        
    public ChevronButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
        Init(context, attrs, defStyleAttr);
    }

    /// <summary>
    /// <see cref="TextView.Text"/>
    /// </summary>
    public string Text
    {
        get => _label.Text;
        set => _label.Text = value;
    }

    private void Init(Context context, IAttributeSet? attrs, in int defStyleAttr)
    {
        // Inflation comes first so FindChildViews can find the label and icon, and attributes come
        // last because they write into those views.
        Inflate(context, Resource.Layout.layout_chevron_button, this);
        FindChildViews();
        ObtainStyledAttributes(context, attrs);
    }

    private void FindChildViews()
    {
        _label = FindViewById<TextView>(Resource.Id.label);
        _icon = FindViewById<ImageView>(Resource.Id.icon);
    }

    private void ObtainStyledAttributes(Context context, IAttributeSet attrs)
    {
        if (attrs == null)
            return;

        var a = context.ObtainStyledAttributes(attrs, Resource.Styleable.ChevronButton);
        var iconResId = a.GetResourceId(Resource.Styleable.ChevronButton_navigate_icon, DefIconResId);

        // 0 is both the fallback and an absent resource, so a missing attribute collapses the icon
        // with Gone, which takes no layout space.
        if (iconResId == DefIconResId)
        {
            _icon.Visibility = ViewStates.Gone;
        }
        else
        {
            _icon.SetImageResource(iconResId);
        }
            
        _label.Text = a.GetText(Resource.Styleable.ChevronButton_android_text);
            
        a.Recycle();
    }
}
