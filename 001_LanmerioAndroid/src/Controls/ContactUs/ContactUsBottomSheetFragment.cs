/*
 * Bottom sheet with write and call actions. When the view is created it fills the title and button
 * texts from the view model, routes close, write and call clicks to its Close, Write and Call
 * methods, and dismisses itself when CloseCommand emits. The click bindings and the subscription
 * are scoped to ViewLifecycleOwner.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Controls.ContactUs;
using EBind;
using Google.Android.Material.Button;

namespace Lanmerio.Android.Controls.ContactUs
{
    class ContactUsBottomSheetFragment : BaseBottomSheetDialogFragment<ContactUsBottomSheetViewModel>
    {
        public ContactUsBottomSheetFragment(Func<Fragment, ContactUsBottomSheetViewModel> newViewModel) : base(newViewModel)
        {
        }

        protected override int LayoutId => Resource.Layout.bottom_sheet_contact_us_layout;

        public override int Theme => Resource.Style.BottomSheetModifiedDialogThemeTransparent;

        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // The null-forgiving lookups assume these ids exist in the layout.
            var title = view.FindViewById<TextView>(Resource.Id.title)!;
            var close = view.FindViewById<ImageView>(Resource.Id.close)!;
            var write = view.FindViewById<AppCompatButton>(Resource.Id.writeButton)!;
            var call = view.FindViewById<MaterialButton>(Resource.Id.callButton)!;

            // Texts are copied once rather than bound, so later view-model changes do not reach
            // them.
            title.Text = ViewModel.SheetTitle;
            write.Text = ViewModel.WriteButtonTitle;
            call.Text = ViewModel.CallButtonTitle;

            new EBinding()
                .Add(close, nameof(View.Click), () =>
                {
                    ViewModel.Close();
                })
                .Add(write, nameof(View.Click), () =>
                {
                    ViewModel.Write();
                })
                .Add(call, nameof(View.Click), () =>
                {
                    ViewModel.Call();
                })
                .AutoDisposeOnDestroy(ViewLifecycleOwner);

            // Dismissal happens only here; the close click itself just calls ViewModel.Close.
            ViewModel.CloseCommand.SafeSubscribe(_ => Dismiss(), ViewLifecycleOwner);
        }
    }
}
