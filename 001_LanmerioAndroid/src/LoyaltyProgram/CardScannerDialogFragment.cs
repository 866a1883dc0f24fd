/*
 * Hosts the card scanner as a bottom sheet that back presses and outside taps can't cancel, with
 * the scanner placed as a child fragment in the base container layout. SetResult dismisses the
 * sheet and then passes the scanned string back.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Google.Android.Material.BottomSheet;

namespace Lanmerio.Android.LoyaltyProgram;

public class CardScannerDialogFragment : BaseBottomSheetDialogFragment
{
    protected override int LayoutId => Resource.Layout.fragment_bsd_base_container;

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        Cancelable = false;

        // The child fragment is added only on first creation, because after a restore the child
        // manager brings the scanner back itself and adding it again would stack a second one.
        if (savedInstanceState == null)
        {
            ChildFragmentManager.Replace<CardScannerFragment>(Resource.Id.bsdBaseContainer)
                .Commit();
        }
    }
    
    public void SetResult(string result)
    {
        Dismiss();
        
        this.ReturnResult(result);
    }

    public override global::Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
    {
        var dialog = (BottomSheetDialog)base.OnCreateDialog(savedInstanceState);
        dialog.SetCanceledOnTouchOutside(false);
        return dialog;
    }

    public override void OnShow(IDialogInterface dialog)
    {
        base.OnShow(dialog);
        Behavior.AddBottomSheetCallback(new Common.LockableBottomSheetCallback(Behavior));
    }
}
