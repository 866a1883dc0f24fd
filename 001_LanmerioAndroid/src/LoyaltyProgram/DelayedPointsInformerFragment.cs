/*
 * Shows a bottom sheet with a title and a description whose links are coloured orange, plus a
 * close button. Commands are subscribed in OnCreate for the fragment's whole lifetime, while the
 * view lookups and the click binding in OnViewCreated end with the view lifecycle. The close
 * button triggers CloseCommand, whose subscription dismisses the sheet.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.Helpers;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase;
using EBind;

namespace Lanmerio.Android.LoyaltyProgram
{
    internal class DelayedPointsInformerFragment : BaseBottomSheetDialogFragment<DelayedPointsInformerViewModel>
    {
        /// <param name="newViewModel"><inheritdoc /></param>
        public DelayedPointsInformerFragment(Func<Fragment, DelayedPointsInformerViewModel> newViewModel) : base(newViewModel)
        {
        }

        /// <inheritdoc />
        protected override int LayoutId => Resource.Layout.fragment_delayed_points_informer;

        /// <inheritdoc />
        public override int Theme => Resource.Style.DialogStyleWrapContent;

        /// <inheritdoc />
        public override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ViewModel.CloseCommand.SafeSubscribe(_ => Dismiss(), this);
            // Dismisses first, then asks the parent, if it is a BaseFragment, to open the info
            // page with the command's parameter; with any other parent only the dismiss happens.
            ViewModel.OpenLoyaltyPolicyCommand.SafeSubscribe(p =>
            {
                Dismiss();
                (ParentFragment as BaseFragment)?.NavigateTo<InfoPages.InfoPageFragment, InfoPageViewModel.Parameter>(p);
            }, this);
        }

        /// <inheritdoc />
        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            var title = view.RequireView<TextView>(Resource.Id.title);
            var description = view.RequireView<TextView>(Resource.Id.description);
            var closeButton = view.RequireView<ImageView>(Resource.Id.closeButton);
            
            title.Text = ViewModel.Title;
            // The description is set through AddLinkedText rather than plain Text so its links get
            // the orange colour from resources.
            description.AddLinkedText(ViewModel.Description, ColorHelper.FromId(RequireContext(), Resource.Color.colorOrange));

            new EBinding()
                .Add(closeButton, nameof(View.Click), ViewModel.CloseCommand.Trigger)
                .AutoDisposeOnDestroy(ViewLifecycleOwner);
        }
    }
}
