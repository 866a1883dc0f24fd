using Lanmerio.Android.Base;
using System;
using System.Reactive.Disposables;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.Lifecycle;
using Lanmerio.Android.Extensions;

namespace Lanmerio.Android.Catalog.FilterItemViews
{
    /// <summary>
    /// A row of the filters list: the filter's title and the controls of its kind (the others stay
    /// hidden).
    /// </summary>
    public abstract class FilterItemView : LinearLayout
    {
        protected FilterItemView(Context context) : base(context)
        {
            Orientation = Orientation.Vertical;
            Inflate(context, Resource.Layout.filter_item_view, this);

            TitleView = FindViewById<TextView>(Resource.Id.filterTitle)!;
            ValueView = FindViewById<TextView>(Resource.Id.filterValue)!;
            CheckView = FindViewById<CheckBox>(Resource.Id.filterCheck)!;
            MinInput = FindViewById<EditText>(Resource.Id.filterMin)!;
            MaxInput = FindViewById<EditText>(Resource.Id.filterMax)!;

            ValueView.Visibility = ViewStates.Gone;
            CheckView.Visibility = ViewStates.Gone;
            MinInput.Visibility = ViewStates.Gone;
            MaxInput.Visibility = ViewStates.Gone;
        }

        protected TextView TitleView { get; }

        protected TextView ValueView { get; }

        protected CheckBox CheckView { get; }

        protected EditText MinInput { get; }

        protected EditText MaxInput { get; }

        /// <summary>
        /// Binds through the given bind call and disposes the bindings when the view lifecycle ends.
        /// </summary>
        protected static void BindFor(ILifecycleOwner lifecycleOwner, Action<CompositeDisposable> bind)
        {
            var disposables = new CompositeDisposable();
            bind(disposables);
            disposables.AutoDispose(lifecycleOwner, Lifecycle.Event.OnDestroy);
        }
    }
}
