/*
 * Shows a bottom sheet where the user picks a delivery date from a horizontal list and a time slot
 * from a two-column grid, both filled from collections on the view model. A tap on any cell is
 * passed to the view model, and each cell watches its item's IsSelected to switch its background
 * and text colour. The Save and Clear buttons call the view model, and Save is enabled only while
 * CanSave is true. When SaveCommand emits, the result goes back to the caller and the sheet is
 * hidden. The time header is shown only while the time collection has items.
 */
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using EBind;
using Google.Android.Material.BottomSheet;
using System;
using System.Reactive.Linq;
using Converter = Lanmerio.Android.Base.Converter;

namespace Lanmerio.Android.Ecom.Cart
{
    internal class DeliveryDateTimeDialog : BaseBottomSheetDialogFragment<DeliveryDateTimeViewModel>
    {
        private TextView _title;
        private TextView _description;
        /// <summary>
        /// Kept as a field because CheckHeader writes to it on every change of DeliveryTimes, long
        /// after OnViewCreated returns.
        /// </summary>
        private TextView _timeHeader;
        private ObservableRecyclerAdapter<DeliveryDateItemViewModel, CachingViewHolder> _datesAdapter;
        private ObservableRecyclerAdapter<DeliveryTimeItemViewModel, CachingViewHolder> _timeAdapter;

        protected override int LayoutId => Lanmerio.Cart.Droid.Resource.Layout.delivery_date_time_dialog;

        public override int Theme => Resource.Style.LanmerioBottomSheetDialogStyle;

        /// <summary>
        /// The base class runs this factory against the fragment, so the view model is built from
        /// the navigation parameter attached to this fragment.
        /// </summary>
        public DeliveryDateTimeDialog(Func<DeliveryDateTimeViewModel.Parameter, DeliveryDateTimeViewModel> newViewModel) : base(thisFragment => newViewModel(thisFragment.NavParam<DeliveryDateTimeViewModel.Parameter>()))
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Subscribed in OnCreate and disposed on OnDestroy, so the subscription lasts for the
            // fragment's whole life rather than for one view.
            ViewModel
                .SaveCommand
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(result =>
                {
                    // The result is handed back first, and then the bottom sheet behaviour is set
                    // to hidden, which closes the sheet.
                    this.ReturnResult(result);
                    Behavior.State = BottomSheetBehavior.StateHidden;
                })
                .AutoDispose(this, Lifecycle.Event.OnDestroy);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            _title = view.FindViewById<TextView>(Lanmerio.Cart.Droid.Resource.Id.tvTitle);
            _description = view.FindViewById<TextView>(Lanmerio.Cart.Droid.Resource.Id.tvDescription);
            _timeHeader = view.FindViewById<TextView>(Lanmerio.Cart.Droid.Resource.Id.tvTimeHeader);
            var dateHeader = view.FindViewById<TextView>(Lanmerio.Cart.Droid.Resource.Id.tvDateHeader);
            var dates = view.FindViewById<RecyclerView>(Lanmerio.Cart.Droid.Resource.Id.rvDates);
            var times = view.FindViewById<RecyclerView>(Lanmerio.Cart.Droid.Resource.Id.rvTimes);
            var save = view.FindViewById<Button>(Lanmerio.Cart.Droid.Resource.Id.btnSave);
            var clear = view.FindViewById<Button>(Lanmerio.Cart.Droid.Resource.Id.btnClear);

            _title.Text = ViewModel.ReceiveTimeTitleString;
            _description.Text = ViewModel.ReceiveTimeSubTitleString;
            _timeHeader.Text = ViewModel.ReceiveTimeString;
            dateHeader.Text = ViewModel.DateTitle;
            save.Text = ViewModel.SaveButtonText;
            clear.Text = ViewModel.ClearButtonText;

            // Both adapters take the view model's collections as their DataSource, and each cell
            // is bound by BindDate or BindTime.
            _datesAdapter = new ObservableRecyclerAdapter<DeliveryDateItemViewModel, CachingViewHolder>
            {
                CellLayoutId = Lanmerio.Cart.Droid.Resource.Layout.delivery_date_item,
                DataSource = ViewModel.DeliveryDates,
                BindViewHolderDelegate = BindDate,
            };
            _timeAdapter = new ObservableRecyclerAdapter<DeliveryTimeItemViewModel, CachingViewHolder>
            {
                CellLayoutId = Lanmerio.Cart.Droid.Resource.Layout.delivery_time_item,
                DataSource = ViewModel.DeliveryTimes,
                BindViewHolderDelegate = BindTime,
            };
            dates.SetLayoutManager(new LinearLayoutManager(Context, LinearLayoutManager.Horizontal, false));
            // Adds 8 pixels to the right of and below every date cell (see DeliveryTimeDivider).
            dates.AddItemDecoration(new DeliveryTimeDivider { Offset = 8 });
            dates.SetAdapter(_datesAdapter);
            // Time slots are laid out two per row. The same divider spaces the columns and rows.
            times.SetLayoutManager(new GridLayoutManager(Context, 2));
            times.AddItemDecoration(new DeliveryTimeDivider { Offset = 8 });
            times.SetAdapter(_timeAdapter);

            new global::EBind.EBinding
                {
                    { save, nameof(View.Click), ViewModel.Save },
                    { clear, nameof(View.Click), ViewModel.Clear },
                    () => save.Enabled == ViewModel.CanSave,
                }
                .AutoDisposeOnDestroy(ViewLifecycleOwner);

            // CheckHeader runs only when DeliveryTimes changes. Until the first change, the header
            // keeps the visibility it has in the layout.
            ViewModel.DeliveryTimes.SafeSubscribeToCollectionChanged(_ => CheckHeader(), ViewLifecycleOwner);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Drops the header reference once the view is gone, because CheckHeader writes to it.
            _timeHeader = null;
        }

        private void CheckHeader()
        {
            // With zero time slots the header is hidden. With one or more it is visible.
            _timeHeader.Visibility = Converter.BoolToVisible(ViewModel.DeliveryTimes.Count > 0);
        }

        /// <summary>
        /// The click binding and the selection subscription are both added to the disposable the
        /// adapter supplies, so they are released together with it.
        /// </summary>
        private void BindDate(CachingViewHolder viewHolder, DeliveryDateItemViewModel item, int index, System.Reactive.Disposables.CompositeDisposable disposable)
        {
            var root = viewHolder.ItemView;
            var dayOfWeek = viewHolder.FindCachedView<TextView>(Lanmerio.Cart.Droid.Resource.Id.tvDayOfWeek);
            var date = viewHolder.FindCachedView<TextView>(Lanmerio.Cart.Droid.Resource.Id.tvMonthDay);

            dayOfWeek.Text = item.DayOfWeek;
            date.Text = item.DayOfMonth;

            new global::EBind.EBinding
                {
                    { root, nameof(View.Click), () => ViewModel.OnDateSelected(item) },
                }
                .AddTo(disposable);

            // StartWith applies the current selection at once instead of waiting for the next
            // IsSelected change. ObserveOn keeps the view updates on the main thread.
            item
                .OnPropertyChanges(x => x.IsSelected)
                .StartWith(item.IsSelected)
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(selected => UpdateView(selected, root, dayOfWeek, date))
                .AddTo(disposable);
        }

        /// <summary>
        /// Same scheme as BindDate, but for a single time-range label.
        /// </summary>
        private void BindTime(CachingViewHolder viewHolder, DeliveryTimeItemViewModel item, int index, System.Reactive.Disposables.CompositeDisposable disposable)
        {
            var root = viewHolder.ItemView;
            var time = viewHolder.FindCachedView<TextView>(Lanmerio.Cart.Droid.Resource.Id.tvTime);

            time.Text = item.TimeRange;

            new global::EBind.EBinding
                {
                    { root, nameof(View.Click), () => ViewModel.OnTimeSelected(item) },
                }
                .AddTo(disposable);

            item
                .OnPropertyChanges(x => x.IsSelected)
                .StartWith(item.IsSelected)
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(selected => UpdateView(selected, root, time))
                .AddTo(disposable);
        }

        /// <summary>
        /// Shared by date cells (two labels) and time cells (one label). A selected cell gets
        /// bg_date_selected and main_color, and an unselected one gets bg_date_unselected and
        /// text_black.
        /// </summary>
        void UpdateView(bool isSelected, View root, params TextView[] textViews)
        {
            root.Background = ContextCompat.GetDrawable(Context, isSelected ? Resource.Drawable.bg_date_selected : Resource.Drawable.bg_date_unselected);
            var selectedColor = new Color(ContextCompat.GetColor(Context, isSelected ? Resource.Color.main_color : Resource.Color.text_black));
            foreach (var textView in textViews)
            {
                textView.SetTextColor(selectedColor);
            }
        }
    }


    /// <summary>
    /// Sets only the right and bottom offsets of every item to Offset and leaves left and top as
    /// they are. With Offset 8, each item gets 8 pixels of space after it and below it.
    /// </summary>
    public class DeliveryTimeDivider : RecyclerView.ItemDecoration
    {
        public int Offset { get; set; }

        public override void GetItemOffsets(global::Android.Graphics.Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            outRect.Right = outRect.Bottom = Offset;
        }
    }
}
