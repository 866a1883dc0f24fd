/*
 * SearchView with a replaceable, hideable magnifier icon and a 16sp query text. The icon drawable
 * comes from the searchIcon attribute or from SetSearchIconImage, and IsSearchIconVisible clears
 * or restores it. When click listeners are set, the whole view acts as a button: the Down is taken
 * from the children and the Up performs the click.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.AppCompat.Widget;

using AccessibilityEvent = Android.Views.Accessibility.AccessibilityEvent;
using AutoCompleteTextView = Android.Widget.AutoCompleteTextView;
using View = Android.Views.View;
using ImageView = Android.Widget.ImageView;
using _Microsoft.Android.Resource.Designer;

namespace Lanmerio.Android.Controls;

[Register("lanmerio.CustomSearchView")]
public class CustomSearchView : SearchView
{
    private readonly ImageView _searchIconImage;

    /// <summary>
    /// Stays null when neither the attribute nor SetSearchIconImage supplied a drawable; showing
    /// the icon then sets a null drawable.
    /// </summary>
    private Drawable _searchIconDrawable = null!;

    public bool IsSearchIconVisible
    {
        get => _isSearchIconVisible;
        // Acts only on a change of state: hiding clears the image and collapses the view, while
        // showing puts back the saved drawable. Setting the same value again changes nothing.
        set
        {
            if (!value && _isSearchIconVisible)
            {
                _searchIconImage.SetImageDrawable(null);
                _searchIconImage.Visibility = ViewStates.Gone;
            }

            if (value && !_isSearchIconVisible)
            {
                _searchIconImage.SetImageDrawable(_searchIconDrawable);
                _searchIconImage.Visibility = ViewStates.Visible;
            }
            _isSearchIconVisible = value;
        }
    }
    /// <summary>
    /// Field initialisers run before the base constructor, so this is already true when
    /// ObtainStyledAttributes checks it.
    /// </summary>
    private bool _isSearchIconVisible = true;

    protected CustomSearchView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    public CustomSearchView(Context context) : this(context, null)
    {
    }

    public CustomSearchView(Context context, IAttributeSet? attrs) : this(context, attrs, 0)
    {
    }

    public CustomSearchView(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
        // The icon has to be looked up before ObtainStyledAttributes, which writes the drawable
        // into it.
        _searchIconImage = (ImageView)FindViewById(Resource.Id.search_mag_icon)!;
        Init();
        ObtainStyledAttributes(context, attrs);
    }

    private void ObtainStyledAttributes(Context context, IAttributeSet? attrs)
    {
        if (attrs == null)
            return;

        var a = context.ObtainStyledAttributes(attrs, Resource.Styleable.CustomSearchView);
        _searchIconDrawable = a.GetDrawable(Resource.Styleable.CustomSearchView_searchIcon)!;
        if (_searchIconDrawable != null && _isSearchIconVisible)
            _searchIconImage.SetImageDrawable(_searchIconDrawable);
        a.Recycle();
    }

    private void Init()
    {
        var searchTextView = FindViewById<AutoCompleteTextView>(Resource.Id.search_src_text);
        searchTextView!.SetTextSize(ComplexUnitType.Sp, 16);
    }

    public void SetSearchIconImage(int drawableResourceId)
    {
        // The image is set even while hidden; it stays Gone until IsSearchIconVisible becomes
        // true.
        _searchIconDrawable = Context!.GetDrawable(drawableResourceId)!;
        _searchIconImage.SetImageDrawable(_searchIconDrawable);
    }
        
    public override bool OnInterceptTouchEvent(MotionEvent? ev)
    {
        // Taking the Down only when a listener exists routes the rest of the gesture to
        // OnTouchEvent instead of the query field.
        if (ev!.Action == MotionEventActions.Down && HasOnClickListeners)
        {
            return true;
        }

        return base.OnInterceptTouchEvent(ev);
    }
        
    public override bool OnTouchEvent(MotionEvent? e)
    {
        if (e!.Action == MotionEventActions.Up)
        {
            // Any Up that reaches this view fires the click and reports whether a listener ran.
            return CallOnClick();
        }

        return base.OnTouchEvent(e);
    }
}
