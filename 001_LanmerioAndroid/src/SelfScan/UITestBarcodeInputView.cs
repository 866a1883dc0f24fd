/*
 * A vertical layout with a text field and a red "IMITATE SCAN" button. The attribute-taking
 * constructors build both children. Setup makes the view visible and binds the button so each
 * click passes the field's text to the supplied action until the lifecycle owner is destroyed.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Utils;
using AndroidX.Lifecycle;
using EBind;

namespace Lanmerio.Android.SelfScan {
    /// <summary>
    /// Register sets the Java class name, which lets XML layouts inflate the view by that name.
    /// </summary>
    [Register("lanmerio.Android.SelfScan.UITestBarcodeInputView")]
    public class UITestBarcodeInputView : LinearLayout {

        private EditText _barcodeTextField;
        private Button _imitateScanButton;

        protected UITestBarcodeInputView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer) { }

        /// <summary>
        /// This constructor does not call Initialize, so the view has no children when built this
        /// way.
        /// </summary>
        public UITestBarcodeInputView(Context context) : base(context) { }

        public UITestBarcodeInputView(Context context, IAttributeSet attrs) : base(context, attrs) {
            Initialize(context);
        }

        public UITestBarcodeInputView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) {
            Initialize(context);
        }

        public void Setup(Action<string> imitateScanAction, ILifecycleOwner lifecycleOwner) {
            Visibility = ViewStates.Visible;
            new EBinding {
                { _imitateScanButton, "Click", delegate { imitateScanAction(_barcodeTextField.Text ?? string.Empty); } }
            }
                .AutoDisposeOnDestroy(lifecycleOwner);
        }

        private void Initialize(Context context) {
            Orientation = Orientation.Vertical;
            _barcodeTextField = new EditText(context);
 
            _barcodeTextField.SetBackgroundColor(Color.White);
            // Sizes are given in dp and converted to pixels.
            _barcodeTextField.SetHeight(Util.ConvertDpToPixels(60));
            _barcodeTextField.SetWidth(Util.ConvertDpToPixels(200));

            _imitateScanButton = new Button(context);

            _imitateScanButton.SetBackgroundColor(Color.Red);
            _imitateScanButton.SetHeight(Util.ConvertDpToPixels(50));
            _imitateScanButton.SetWidth(Util.ConvertDpToPixels(200));
            _imitateScanButton.SetTextColor(Color.White);
            _imitateScanButton.Text = "IMITATE SCAN";

            AddView(_barcodeTextField);
            AddView(_imitateScanButton);
        }
    }
}
