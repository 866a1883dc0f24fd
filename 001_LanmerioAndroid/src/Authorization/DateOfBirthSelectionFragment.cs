/*
 * Shows a date-of-birth picker made of two horizontal lists for years and months and a
 * seven-column grid for days, all fed by collections on the view model. The view model is built
 * from a navigation parameter read off the fragment. OnCreate hides the parent's toolbar and
 * subscribes to the close and save commands. OnViewCreated wires the adapters and layouts, then an
 * EBinding keeps data sources, initial scroll, save-button state and subtitle in step with the
 * view model. Close and save both restore the toolbar, pop the back stack and hand a DateTime back
 * to the caller.
 */
using EBind;
using Android.OS;
using Android.Widget;
using Android.Views;
using System;
using System.Reactive;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Profile.DateOfBirthSelection;
using System.Reactive.Linq;

namespace Lanmerio.Android.Authorization
{
    internal class DateOfBirthSelectionFragment : BaseFragment<DateOfBirthSelectionViewModel>
    {
        protected override int LayoutId => Resource.Layout.fragment_profile_date_of_birth_selector;

        /// <summary>
        /// The base class gets a factory rather than a view model, so the navigation parameter is
        /// read from the fragment itself when the base invokes it.
        /// </summary>
        public DateOfBirthSelectionFragment(Func<DateOfBirthSelectionViewModel.Parameter, DateOfBirthSelectionViewModel> newViewModel) :
            base((AndroidX.Fragment.App.Fragment thisFragment) => newViewModel(thisFragment.RequireNavParam<DateOfBirthSelectionViewModel.Parameter>()))
        {

        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The toolbar is hidden only when the parent implements IToolbarContainer, and OnClose
            // and OnSave make it visible again under the same check, so these three places must
            // change together.
            if (RequireParentFragment() is IToolbarContainer toolbarContainer)
            {
                toolbarContainer.Toolbar.Visibility = ViewStates.Gone;
            }

            // These subscriptions sit in OnCreate, not OnViewCreated, so a fragment instance
            // subscribes once even if its view is recreated.
            ViewModel.CloseCommand.SafeSubscribe(OnClose, this);
            ViewModel.SaveCommand.SafeSubscribe(OnSave, this);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var screenTitle = view.FindViewById<TextView>(Resource.Id.days_title);
            var closeButton = view.FindViewById<Google.Android.Material.Button.MaterialButton>(Resource.Id.bt_back);

            var subtitleLabel = view.FindViewById<TextView>(Resource.Id.tv_subtitle);
            var yearsList = view.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.rv_selector_years);
            var monthsList = view.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.rv_selector_months);
            var daysList = view.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.rv_selector_days);
            var saveButton = view.FindViewById<Google.Android.Material.Button.MaterialButton>(Resource.Id.bt_save);
            var cancelButton = view.FindViewById<Google.Android.Material.Button.MaterialButton>(Resource.Id.bt_cancel);

            screenTitle.Text = ViewModel.ScreenTitle;
            closeButton.Text = ViewModel.CloseTitle;

            var yearsAdapter = new ObservableRecyclerAdapter<YearSelectorItemViewModel, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.item_calendar_layout,
                BindViewHolderDelegate = OnBindYear,
                ClickCallback = OnYearClicked,
            };

            yearsList.SetAdapter(yearsAdapter);
            yearsList.SetLayoutManager(new LinearLayoutManager(Activity, LinearLayoutManager.Horizontal, false));

            var monthsAdapter = new ObservableRecyclerAdapter<MonthSelectorItemViewModel, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.item_calendar_layout,
                BindViewHolderDelegate = OnBindMonth,
                ClickCallback = OnMonthClicked,
            };

            monthsList.SetAdapter(monthsAdapter);
            monthsList.SetLayoutManager(new LinearLayoutManager(Activity, LinearLayoutManager.Horizontal, false));

            var daysAdapter = new ObservableRecyclerAdapter<DaySelectorItemViewModel, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.item_day_layout,
                BindViewHolderDelegate = OnBindDay,
                ClickCallback = OnDayClicked
            };

            daysList.SetAdapter(daysAdapter);
            // Spacing between the seven day columns is spread over six gaps, after a fixed 40 and
            // 252 dp are taken off the parent's width; for a 360 dp parent this gives 68 / 6,
            // about 11 dp per gap. The parent's view must already be measured, or the width is
            // zero and the offset negative.
            var horizontalOffset = (ParentFragment.View!.MeasuredWidth.PxToDp() - 40 - 252) / 6;
            var verticalOffset = Resources!.GetDimension(Resource.Dimension.spacing_5x);
            // Side padding is 8 dp minus the gap, so it turns negative once a gap passes 8 dp, for
            // example 8 - 11 = -3 dp.
            daysList.SetPadding((8f - horizontalOffset).DpToPx(), daysList.PaddingTop, (8f - horizontalOffset).DpToPx(), daysList.PaddingBottom);
            // The column count of 7 must match the divisor of 6 used for the gap above.
            daysList.SetLayoutManager(new GridLayoutManager(Activity, 7, GridLayoutManager.Vertical, false));
            daysList.AddItemDecoration(new EvenSpacesItemDecoration(verticalOffset.PxToDp(), horizontalOffset));

            saveButton.Text = ViewModel.SaveButtonTitle;
            cancelButton.Text = ViewModel.CancelButtonTitle;

            // Scroll positions are applied through the binding, after the data sources are bound
            // above them; click events go straight to the view model's handlers.
            var binding = new EBinding
            {
                () => yearsAdapter.DataSource == ViewModel.YearsCollection,
                () => monthsAdapter.DataSource == ViewModel.MonthsCollection,
                () => daysAdapter.DataSource == ViewModel.AllDaysCollection,
                () => yearsList.ScrollToPosition(ViewModel.YearCollectionInitialPositionIndex),
                () => monthsList.ScrollToPosition(ViewModel.MonthsCollectionInitialPositionIndex),
                () => saveButton.Enabled == ViewModel.IsSaveButtonEnabled,
                () => subtitleLabel.Text == ViewModel.ScreenSubtitle,

                { closeButton, nameof(closeButton.Click), ViewModel.OnCloseButtonSelected },
                { saveButton, nameof(saveButton.Click), ViewModel.OnSaveButtonSelected },
                { cancelButton, nameof(cancelButton.Click), ViewModel.OnCancelButtonSelected }
            };

            // Tying the binding to the view lifecycle, not the fragment's, drops it when the view
            // is destroyed, so a recreated view does not keep old bindings alive.
            binding.AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        /// <summary>
        /// Each click hands the item and its index to that item's own OnItemsSelected; the view
        /// holder is unused here and in the month and day handlers.
        /// </summary>
        void OnYearClicked(CachingViewHolder vh, YearSelectorItemViewModel vm, int index)
        {
            vm.OnItemsSelected(vm, index);
        }

        void OnMonthClicked(CachingViewHolder vh, MonthSelectorItemViewModel vm, int index)
        {
            vm.OnItemsSelected(vm, index);
        }

        void OnDayClicked(CachingViewHolder vh, DaySelectorItemViewModel vm, int index)
        {
            vm.OnItemsSelected(vm, index);
        }

        /// <summary>
        /// Runs each time a year cell is bound. The binding goes into the disposable passed in for
        /// that cell, so the previous item's binding can be cleared before the holder is reused. A
        /// selected year is Activated and drawn bold.
        /// </summary>
        void OnBindYear(CachingViewHolder vh, YearSelectorItemViewModel vm, int index, System.Reactive.Disposables.CompositeDisposable cd)
        {
            var title = vh.FindCachedView<TextView>(Resource.Id.days_title);

            var binding = new EBinding
            {
                () => title.Text == vm.Title,
                () => title.Activated == vm.IsSelected,
                () => title.SetTypeface(
                    global::Android.Graphics.Typeface.Default, 
                    vm.IsSelected ? global::Android.Graphics.TypefaceStyle.Bold : global::Android.Graphics.TypefaceStyle.Normal)
            };

            binding.AddTo(cd);
        }

        /// <summary>
        /// Same binding as for years: a selected month is Activated and bold.
        /// </summary>
        void OnBindMonth(CachingViewHolder vh, MonthSelectorItemViewModel vm, int index, System.Reactive.Disposables.CompositeDisposable cd)
        {
            var title = vh.FindCachedView<TextView>(Resource.Id.days_title);

            var binding = new EBinding
            {
                () => title.Text == vm.Title,
                () => title.Activated == vm.IsSelected,
                () => title.SetTypeface(
                    global::Android.Graphics.Typeface.Default,
                    vm.IsSelected ? global::Android.Graphics.TypefaceStyle.Bold : global::Android.Graphics.TypefaceStyle.Normal)
            };

            binding.AddTo(cd);
        }

        /// <summary>
        /// Days do not switch to bold. They also bind Enabled, so days the view model marks as not
        /// enabled are shown disabled.
        /// </summary>
        void OnBindDay(CachingViewHolder vh, DaySelectorItemViewModel vm, int index, System.Reactive.Disposables.CompositeDisposable cd)
        {
            var title = vh.FindCachedView<TextView>(Resource.Id.days_title);

            var binding = new EBinding
            {
                () => title.Text == vm.Title,
                () => title.Activated == vm.IsSelected,
                () => title.Enabled == vm.IsEnabled
            };

            binding.AddTo(cd);
        }

        /// <summary>
        /// Closing returns DateTime.MinValue, so the caller must treat that value as "no date
        /// chosen" and not as a real birth date.
        /// </summary>
        private void OnClose(Unit _)
        {
            if (RequireParentFragment() is IToolbarContainer toolbarContainer)
            {
                toolbarContainer.Toolbar.Visibility = ViewStates.Visible;
            }
            ParentFragmentManager.PopBackStack();
            this.ReturnResult<DateTime>(DateTime.MinValue);
        }

        /// <summary>
        /// The date pushed by SaveCommand is passed back unchanged after the picker is popped.
        /// </summary>
        private void OnSave(DateTime result)
        {
            if (RequireParentFragment() is IToolbarContainer toolbarContainer)
            {
                toolbarContainer.Toolbar.Visibility = ViewStates.Visible;
            }
            ParentFragmentManager.PopBackStack();
            this.ReturnResult<DateTime>(result);
        }
    }
}
