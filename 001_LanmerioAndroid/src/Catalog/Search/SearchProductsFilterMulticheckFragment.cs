/*
 * Shows a multi-select filter as a slide-in dialog. The view model is built from the navigation
 * parameter, and its Options fill a recycler list. Each row's checkbox shows whether that option's
 * code is in the view model's selected codes, and tapping a row triggers the toggle command. The
 * search box text is bound to the view model's query, which drives the not-found label and the
 * bold highlighting in rows. The close, reset and apply buttons trigger their commands, and the
 * close command dismisses the dialog.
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
using static Lanmerio.Common.Ecom.Search.SearchMultiCheckFilterViewModel;

namespace Lanmerio.Android.Catalog.Search
{
    class SearchProductsFilterMulticheckFragment : BaseDialogFragment<SearchMultiCheckFilterViewModel>
    {
        /// <summary>
        /// The base class calls this factory with the fragment itself, which reads the required
        /// navigation Parameter. The fragment must therefore be opened with one.
        /// </summary>
        public SearchProductsFilterMulticheckFragment(Func<SearchMultiCheckFilterViewModel.Parameter, SearchMultiCheckFilterViewModel> newViewModel)
            : base(thisFragment => newViewModel(thisFragment.RequireNavParam<SearchMultiCheckFilterViewModel.Parameter>()))
        {
        }

        public override int Theme => Resource.Style.DialogSlideAnim;

        protected override int LayoutId => Resource.Layout.fragment_search_filter_check;
        
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var dialog = base.OnCreateDialog(savedInstanceState);
            // AdjustPan shifts the window when the soft keyboard opens for the search box, instead
            // of resizing the layout.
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

            // The SearchView's inner EditText is found by its AppCompat id so its text can be
            // bound straight to the query.
            var searchViewText = searchView.RequireView<EditText>(Resource.Id.search_src_text);
            var notFoundText = view.RequireView<TextView>(Resource.Id.notFoundText);

            var adapter = new ObservableRecyclerAdapter<MultiCheckItemViewModel, CachingViewHolder>()
            {
                CellLayoutId = Resource.Layout.cell_search_filter_check_item,
                DataSource = ViewModel.Options,
                BindViewHolderDelegate = OnBind
            };
            
            recyclerView.SetLayoutManager(new LinearLayoutManager(Context));
            recyclerView.SetAdapter(adapter);

            searchView.QueryHint = ViewModel.SearchPlaceholder;
            title.Text = ViewModel.Title;
            resetText.Text = ViewModel.ResetText;
            applyView.Text = ViewModel.ApplyText;
            notFoundText.Text = ViewModel.NotFoundText;

            // These delayed bindings keep the adapter's source equal to Options and the not-found
            // label's visibility in step with NotFound. They also send each button click to its
            // command and link the search text with SearchQuery. All of them are disposed with the
            // view lifecycle.
            new EBinding(BindingMode.Delayed)
                .Add<bool>(() => adapter.DataSource == ViewModel.Options)
                .Add<bool>(() => notFoundText.Visibility == ViewModel.NotFound.ToVisibility())
                .Add(closeView, nameof(closeView.Click), ViewModel.CloseCommand.Trigger)
                .Add(resetText, nameof(resetText.Click), ViewModel.ClearOptionsCommand.Trigger)
                .Add(applyView, nameof(applyView.Click), ViewModel.ApplyCommand.Trigger)
                .Add(EqualityFlag.StrongReference)
                .Add<bool>(() => searchViewText.Text == ViewModel.SearchQuery)
                .AutoDisposeOnDestroy(ViewLifecycleOwner);
            
            // Any trigger of CloseCommand, from the close button or from the view model, dismisses
            // the dialog while the view exists.
            ViewModel.CloseCommand.SafeSubscribe(_ => Dismiss(), ViewLifecycleOwner);
        }

        void OnBind(CachingViewHolder vh, MultiCheckItemViewModel vm, int position, System.Reactive.Disposables.CompositeDisposable disposable)
        {
            var checkbox = vh.RequireCachedView<CheckBox>(Resource.Id.checkView);
            var counterView = vh.RequireCachedView<TextView>(Resource.Id.counterView);
            var roundCorner = vh.RequireCachedView<View>(Resource.Id.roundCorner);
            // Disabled options show the roundCorner view, with its visibility taken from Disabled
            // through ToVisibility.
            roundCorner.Visibility = vm.Option.Disabled.ToVisibility();
            counterView.Text = vm.Count;
            // The checked state is recomputed on the main thread at every change to
            // SelectedItemCodes. StartWithDefault makes it fire once at bind time, so a reused row
            // shows its current state at once.
            ViewModel.SelectedItemCodes
                .CollectionChangedAsObservable()
                .ObserveOn(MainThread.Scheduler)
                .StartWithDefault()
                .Subscribe(_ => checkbox.Checked = ViewModel.SelectedItemCodes.Contains(vm.Option.Code))
                .AddTo(disposable);
            // The checkbox label is rebuilt from the title and the current query through
            // SetBoldSpan, once at bind time and after query changes.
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

            // A tap anywhere on the row toggles the option in the view model, and the checkbox
            // then follows through the selected-codes subscription above. Every subscription goes
            // into the row's disposable.
            new EBinding
            {
                {vh.ItemView, nameof(vh.ItemView.Click), new System.Action(() => ViewModel.ToggleOptionCommand.Trigger(vm))}
            }.AddTo(disposable);
        }
    }
}
