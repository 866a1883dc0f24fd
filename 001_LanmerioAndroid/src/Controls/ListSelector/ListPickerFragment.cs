/*
 * Shows a full-screen bottom sheet of choices as radio buttons and passes the user's pick back
 * through ListPickerViewModel. The constructor's factory builds the view model from the navigation
 * parameter attached to this fragment. The view model's DismissCommand closes the sheet, and its
 * ReturnCommand hands results to ResultAction. OnViewCreated connects the list adapter to
 * ViewModel.Items, so a row tap goes to ViewModel.OnItemSelected by position and each row's
 * checked state follows its item's Selected flag.
 */
using Android.OS;
using AndroidX.Fragment.App;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Controls.ListPicker;
using AndroidX.RecyclerView.Widget;
using System;
using Lanmerio.Common.Extensions;
using Google.Android.Material.Button;
using Google.Android.Material.RadioButton;

namespace Lanmerio.Android.Controls.ListSelector
{
    class ListPickerFragment : BaseBottomSheetDialogFragment<ListPickerViewModel>
    {
        /// <summary>
        /// Set by whoever shows the picker; it receives every value ReturnCommand emits.
        /// </summary>
        public Action<ListPickerViewModel.Result> ResultAction;

        /// <summary>
        /// The factory is called with the fragment itself, so the parameter is read from this
        /// fragment's own navigation arguments.
        /// </summary>
        public ListPickerFragment(Func<ListPickerViewModel.Parameter, ListPickerViewModel> newViewModel) : base(
            thisFragment => newViewModel(thisFragment.RequireNavParam<ListPickerViewModel.Parameter>()))
        {
        }

        protected override int LayoutId => Resource.Layout.list_picker_view_layout;
        
        protected override bool FullScreen => true;

        public override int Theme => Resource.Style.AppTheme_DarkBackground_FullScreenDialogStyle;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // These subscriptions are made once per fragment creation rather than once per view,
            // with the fragment passed as owner.
            ViewModel.DismissCommand.SafeSubscribe(_ => { Dismiss(); }, this);
            ViewModel.ReturnCommand.SafeSubscribe(x =>
            {
                ResultAction(x);
            }, this);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            
            var title = view.FindViewById<TextView>(Resource.Id.screen_title);
            var closeButton = view.FindViewById(Resource.Id.close_button);
            var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.list_picker_list);
            var okButton = view.FindViewById<MaterialButton>(Resource.Id.ok_button);
            
            recyclerView.SetAdapter(new ObservableRecyclerAdapter<ListPickerItemViewModel, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.list_picker_item_layout,
                DataSource = ViewModel.Items,
                BindViewHolderDelegate = OnBindItem,
                ClickCallback = OnItemSelected
            });

            title.Text = ViewModel.ScreenTitle;
            // The OK button in the layout is hidden, so a choice is reported only by tapping an
            // item.
            okButton.Visibility = ViewStates.Gone;

            EBind.EBinding binding = new();
            binding.Add(closeButton, nameof(View.Click), ViewModel.Close);
            binding.AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        /// <summary>
        /// The row view is cast straight to MaterialRadioButton, so the root of
        /// list_picker_item_layout must be one. The binding goes into the row's disposable and ends
        /// when that is disposed.
        /// </summary>
        static void OnBindItem(CachingViewHolder holder, ListPickerItemViewModel item, int position, System.Reactive.Disposables.CompositeDisposable disposable)
        {
            var element = (MaterialRadioButton)holder.ItemView;

            element.Text = item.Text;
            
            EBind.EBinding binding = new();
            // Expression binding that keeps the radio button's Checked in step with item.Selected.
            binding.Add(() => element.Checked == item.Selected);
            binding.AddTo(disposable);
        }

        /// <summary>
        /// Only the position is forwarded; the holder and the item are ignored.
        /// </summary>
        void OnItemSelected(CachingViewHolder cachingViewHolder, ListPickerItemViewModel listPickerItemViewModel, int position)
        {
            ViewModel.OnItemSelected(position);
        }
    }
}
