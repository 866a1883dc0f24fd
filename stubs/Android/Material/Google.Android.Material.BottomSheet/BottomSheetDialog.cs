// Stand-in for the Android host (Material Components): BottomSheetDialog, a dialog whose content sits in a
// bottom sheet (a FrameLayout with the id design_bottom_sheet inside a CoordinatorLayout, as in Material's
// own layout; a sheet put in its hidden state cancels the dialog, as Material's does), and BottomSheetDialogFragment, the dialog fragment that shows one.
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.CoordinatorLayout.Widget;

namespace Google.Android.Material.BottomSheet
{
    [Register("com/google/android/material/bottomsheet/BottomSheetDialog")]
    public class BottomSheetDialog : AppCompatDialog
    {
        private readonly FrameLayout _bottomSheet;

        public BottomSheetDialog(Context context) : this(context, 0)
        {
        }

        public BottomSheetDialog(Context context, int theme) : base(context, theme)
        {
            var coordinator = new CoordinatorLayout(context);
            _bottomSheet = new FrameLayout(context) { Id = ResourceTable.GetId("id", "design_bottom_sheet") };
            coordinator.AddView(_bottomSheet, new CoordinatorLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
            base.SetContentView(coordinator);
            // A cancelable dialog's sheet can be swiped away, as Android sets it.
            Behavior.Hideable = true;
            Behavior.AddBottomSheetCallback(new CancelWhenHidden(this));
        }

        protected BottomSheetDialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public BottomSheetBehavior Behavior => BottomSheetBehavior.From(_bottomSheet);

        public override void SetContentView(View view)
        {
            _bottomSheet.RemoveAllViews();
            _bottomSheet.AddView(view);
        }

        public override void SetContentView(int layoutResID)
        {
            _bottomSheet.RemoveAllViews();
            LayoutInflater.From(Context).Inflate(layoutResID, _bottomSheet, true);
        }

        private sealed class CancelWhenHidden(BottomSheetDialog dialog) : BottomSheetBehavior.BottomSheetCallback
        {
            public override void OnSlide(View bottomSheet, float slideOffset)
            {
            }

            public override void OnStateChanged(View bottomSheet, int newState)
            {
                if (newState == BottomSheetBehavior.StateHidden)
                    dialog.Cancel();
            }
        }
    }

    [Register("com/google/android/material/bottomsheet/BottomSheetDialogFragment")]
    public class BottomSheetDialogFragment : AppCompatDialogFragment
    {
        public BottomSheetDialogFragment()
        {
        }

        public BottomSheetDialogFragment(int contentLayoutId) : base(contentLayoutId)
        {
        }

        protected BottomSheetDialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState) => new BottomSheetDialog(RequireContext(), Theme);
    }
}
