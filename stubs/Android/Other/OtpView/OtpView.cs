// Stand-in for the OtpView library (com.mukesh.OtpView): a one-time-code input, an edit text drawn as a
// row of code cells; the text, input type and selection settings are the edit text's.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using AndroidX.AppCompat.Widget;

namespace Com.Mukesh
{
    [Register("com/mukesh/OtpView")]
    public class OtpView : AppCompatEditText
    {
        public OtpView(Context context) : base(context)
        {
        }

        public OtpView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public OtpView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected OtpView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The drawable of the text selection handle (on every API level).</summary>
        public int TextSelectHandleRes { get; private set; }

        public void SetTextSelectHandleCompat(int textSelectHandle) => TextSelectHandleRes = textSelectHandle;
    }
}
