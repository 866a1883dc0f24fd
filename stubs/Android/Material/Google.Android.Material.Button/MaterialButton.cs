// Stand-in for the Android host (Material Components: com.google.android.material.button.MaterialButton),
// a button that can also be checkable; Checked only changes while it is checkable, as on Android.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using AndroidX.AppCompat.Widget;

namespace Google.Android.Material.Button
{
    [Register("com/google/android/material/button/MaterialButton")]
    public class MaterialButton : AppCompatButton
    {
        private bool _checked;

        public MaterialButton(Context context) : base(context)
        {
        }

        public MaterialButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Checkable = attrs?.GetAttributeValue("http://schemas.android.com/apk/res-auto", "checkable") == "true"
                || attrs?.GetAttributeValue(global::Android.Views.LayoutInflater.AndroidNamespace, "checkable") == "true";
        }

        public MaterialButton(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        protected MaterialButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public bool Checkable { get; set; }

        public bool Checked
        {
            get => _checked;
            // A click never toggles it here, unlike Material's checkable button, which toggles
            // itself on performClick.
            set
            {
                if (Checkable)
                    _checked = value;
            }
        }
    }
}
