/*
 * Bottom-sheet dialog with a title, description, continue button and close icon, whose view model
 * is built from the navigation token. When the view is created, views are looked up, texts are
 * copied from the view model, and then taps are forwarded to the view model; the view model's
 * close command dismisses the dialog.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Lanmerio.Common.Extensions;
using Google.Android.Material.Button;

namespace Lanmerio.Android.Ecom.Cart
{
    internal sealed partial class StampsComarchNoConnectFragment : BaseBottomSheetDialogFragment<StampsComarchNoConnectViewModel>
    {
        public StampsComarchNoConnectFragment(Func<BrokerToken, StampsComarchNoConnectViewModel> newViewModel)
            : base(thisFragment => newViewModel(thisFragment.RequireNavToken())) { }

        protected override int LayoutId => Resource.Layout.fragment_stamps_comarch_no_connect;

        public override int Theme => Resource.Style.RoundTopCornerBottomSheetDialogTheme;

        private TextView _title;
        private TextView _descripion;
        private MaterialButton _continueButton;
        private ImageView _closeButton;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Order matters: SetValues and DoBind read the fields InitializeViews assigns, so
            // calling them first would hit null fields.
            InitializeViews();
            SetValues();
            DoBind();
        }

        private void InitializeViews()
        {
            _title = View.RequireView<TextView>(Resource.Id.title);
            _descripion = View.RequireView<TextView>(Resource.Id.description);
            _continueButton = View.RequireView<MaterialButton>(Resource.Id.btn_continue);
            _closeButton = View.RequireView<ImageView>(Resource.Id.btn_close);

            // Dismissal is driven by the view model through CloseCommand rather than directly by
            // the close icon's click.
            ViewModel.CloseCommand.SafeSubscribe<Unit>(_ =>
            {
                Dismiss();
            }, this);
        }

        private void SetValues()
        {
            // Texts are assigned once, not bound, so later changes in the view model do not reach
            // these views.
            _title.Text = ViewModel.TitleText;
            _descripion.Text = ViewModel.DescriptionText;
            _continueButton.Text = ViewModel.ContinueText;
        }

        private void DoBind()
        {
            // Both click handlers are released when the view lifecycle reaches OnDestroy.
            new EBind.EBinding()
                .Add(_continueButton, nameof(_continueButton.Click), ViewModel.ContinueWithoutWithdrawalTapped)
                .Add(_closeButton, nameof(_closeButton.Click), ViewModel.OnClose)
                .AutoDisposeOnDestroy(ViewLifecycleOwner);
        }
    }
}
