// Stand-in for the Android host (Material Components: com.google.android.material.radiobutton
// .MaterialRadioButton and .checkbox.MaterialCheckBox), the Material-styled radio button and check box.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Google.Android.Material.RadioButton
{
    /// <summary>
    /// Only passes its arguments on; Material's version also applies theme colors
    /// (useMaterialThemeColors), as MaterialCheckBox below does.
    /// </summary>
    [Register("com/google/android/material/radiobutton/MaterialRadioButton")]
    public class MaterialRadioButton : global::Android.Widget.RadioButton
    {
        public MaterialRadioButton(Context context) : base(context)
        {
        }

        public MaterialRadioButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public MaterialRadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected MaterialRadioButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}

namespace Google.Android.Material.CheckBox
{
    [Register("com/google/android/material/checkbox/MaterialCheckBox")]
    public class MaterialCheckBox : AndroidX.AppCompat.Widget.AppCompatCheckBox
    {
        public MaterialCheckBox(Context context) : base(context)
        {
        }

        public MaterialCheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public MaterialCheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected MaterialCheckBox(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
