using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Google.Android.Material.BottomSheet;

namespace Lanmerio.Android.Base;

/// <summary>
/// Base of the app's bottom sheets: inflates LayoutId, and when the dialog shows it exposes the
/// sheet and its behavior, opens the sheet expanded (full height for FullScreen sheets) and keeps
/// it from being dragged closed unless IsDragToCloseEnabled.
/// </summary>
public abstract class BaseBottomSheetDialogFragment : BottomSheetDialogFragment, IDialogInterfaceOnShowListener
{
    protected abstract int LayoutId { get; }

    protected virtual bool FullScreen => false;

    protected virtual bool IsDragToCloseEnabled => !FullScreen;

    /// <summary>
    /// The sheet that holds the content; set once the dialog shows.
    /// </summary>
    protected FrameLayout BottomSheet { get; private set; }

    /// <summary>
    /// The behavior of the sheet; set once the dialog shows.
    /// </summary>
    protected BottomSheetBehavior Behavior { get; private set; }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        return inflater.Inflate(LayoutId, container, false);
    }

    public override Dialog OnCreateDialog(Bundle savedInstanceState)
    {
        var dialog = base.OnCreateDialog(savedInstanceState);
        dialog.SetOnShowListener(this);
        return dialog;
    }

    public virtual void OnShow(IDialogInterface dialog)
    {
        if (dialog is not BottomSheetDialog bottomSheetDialog)
        {
            return;
        }

        BottomSheet = bottomSheetDialog.FindViewById<FrameLayout>(Resource.Id.design_bottom_sheet);
        if (BottomSheet == null)
        {
            return;
        }

        Behavior = BottomSheetBehavior.From(BottomSheet);

        if (FullScreen)
        {
            var layoutParams = BottomSheet.LayoutParameters;
            layoutParams.Height = ViewGroup.LayoutParams.MatchParent;
            BottomSheet.LayoutParameters = layoutParams;
        }

        Behavior.State = BottomSheetBehavior.StateExpanded;

        if (!IsDragToCloseEnabled)
        {
            Behavior.AddBottomSheetCallback(new BottomSheetBehaviorCallback());
        }
    }
}
