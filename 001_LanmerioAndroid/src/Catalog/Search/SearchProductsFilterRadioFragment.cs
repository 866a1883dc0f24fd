/*
 * Shows a single-choice filter as a slide-in dialog that uses the same layout as the multi-select
 * filter. Options fill a recycler list, a row's checkbox is checked when its code equals the view
 * model's single selected code, and tapping a row triggers the toggle command. The search text is
 * bound to the query, which drives the not-found label and the row highlighting. The close, reset
 * and apply buttons trigger their commands, and the close command dismisses the dialog.
 */
using System;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Ecom.Search;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Java.Lang;
using EBind;
using static Lanmerio.Common.Ecom.Search.SearchRadioFilterViewModel;

namespace Lanmerio.Android.Catalog.Search
{
    class SearchProductsFilterRadioFragment : BaseDialogFragment<SearchRadioFilterViewModel>
    {
        /// <summary>
        /// The base class calls this factory with the fragment, which reads the required navigation
        /// Parameter to build the view model.
        /// </summary>
        public SearchProductsFilterRadioFragment(Func<SearchRadioFilterViewModel.Parameter, SearchRadioFilterViewModel> newViewModel)
            : base(thisFragment => newViewModel(thisFragment.RequireNavParam<SearchRadioFilterViewModel.Parameter>()))
        {
        }

        public override int Theme => Resource.Style.DialogSlideAnim;

        protected override int LayoutId => Resource.Layout.fragment_search_filter_check;
        
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var dialog = base.OnCreateDialog(savedInstanceState);
            // AdjustPan shifts the window when the keyboard opens for the search box, instead of
            // resizing the layout.
            dialog.Window.SetSoftInputMode(SoftInput.AdjustPan);

            return dialog;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var title = view.RequireView<TextView>(Resource.Id.titleView);
            var closeView = view.RequireView<ImageView>(Resource.Id.closeView);
            var resetText = view.RequireView<TextView>(Resource.Id.resetText);
            var searchView = view.RequireView<AndroidX.AppCompat.Widget.SearchView>(Resource.Id.searchView);
            var recyclerView = view.RequireView<RecyclerView>(Resource.Id.recyclerView);
            var applyView = view.RequireView<Button>(Resource.Id.applyView);

            var searchViewText = searchView.RequireView<EditText>(Resource.Id.search_src_text);
            var notFoundText = view.RequireView<TextView>(Resource.Id.notFoundText);

            // Rows use the radio cell layout, yet OnBind still finds a CheckBox in them by the
            // checkView id.
            var adapter = new ObservableRecyclerAdapter<RadioItemViewModel, CachingViewHolder>()
            {
                CellLayoutId = Resource.Layout.cell_search_filter_radio_item,
                DataSource = ViewModel.Options,
                BindViewHolderDelegate = OnBind
            };
            
            recyclerView.SetLayoutManager(new LinearLayoutManager(Context));
            recyclerView.SetAdapter(adapter);

            // Unlike the multi-select dialog, no query hint is set on the search box here.
            title.Text = ViewModel.Title;
            resetText.Text = ViewModel.ResetText;
            applyView.Text = ViewModel.ApplyText;
            notFoundText.Text = ViewModel.NotFoundText;

            // The reset button triggers ClearOptionCommand here, and the other bindings match the
            // multi-select dialog. All of them are disposed with the view lifecycle.
            new EBinding(BindingMode.Delayed)
                .Add<bool>(() => adapter.DataSource == ViewModel.Options)
                .Add<bool>(() => notFoundText.Visibility == ViewModel.NotFound.ToVisibility())
                .Add(closeView, nameof(closeView.Click), ViewModel.CloseCommand.Trigger)
                .Add(resetText, nameof(resetText.Click), ViewModel.ClearOptionCommand.Trigger)
                .Add(applyView, nameof(applyView.Click), ViewModel.ApplyCommand.Trigger)
                .Add(EqualityFlag.StrongReference)
                .Add<bool>(() => searchViewText.Text == ViewModel.SearchQuery)
                .AutoDisposeOnDestroy(ViewLifecycleOwner);

            // Any trigger of CloseCommand dismisses the dialog while its view exists.
            ViewModel.CloseCommand.SafeSubscribe(_ => Dismiss(), ViewLifecycleOwner);
        }

        void OnBind(CachingViewHolder vh, RadioItemViewModel vm, int position, System.Reactive.Disposables.CompositeDisposable disposable)
        {
            var checkbox = vh.RequireCachedView<CheckBox>(Resource.Id.checkView);
            var counterView = vh.RequireCachedView<TextView>(Resource.Id.counterView);
            var roundCorner = vh.RequireCachedView<View>(Resource.Id.roundCorner);
            roundCorner.Visibility = vm.Option.Disabled.ToVisibility();
            counterView.Text = vm.Count;
            // Each bound row compares against one selected code. When SelectedItemCode changes,
            // every row's subscription fires on the main thread, so the previously chosen row
            // unchecks itself. StartWithDefault sets the state once at bind time.
            ViewModel
                .OnPropertyChanges(x => x.SelectedItemCode)
                .ObserveOn(MainThread.Scheduler)
                .StartWithDefault()
                .Subscribe(_ => checkbox.Checked = ViewModel.SelectedItemCode == vm.Option.Code)
                .AddTo(disposable);
            // The label is rebuilt from the title and the current query through SetBoldSpan, once
            // at bind time and after query changes.
            ViewModel
                .OnPropertyChanges(x => x.SearchQuery)
                .StartWithDefault()
                .PerformDebouncingTask(_ =>
                {
                    checkbox.SetBoldSpan(Context, vm.Title, ViewModel.SearchQuery);
                    return Task.CompletedTask;
                })
                .Subscribe()
                .AddTo(disposable);
            // A tap on the row triggers the toggle command, and the checkbox follows only through
            // the SelectedItemCode subscription above.
            new EBinding
            {
                {vh.ItemView, nameof(vh.ItemView.Click), new System.Action(() => ViewModel.ToggleOptionCommand.Trigger(vm))}
            }.AddTo(disposable);
        }
    }
}
