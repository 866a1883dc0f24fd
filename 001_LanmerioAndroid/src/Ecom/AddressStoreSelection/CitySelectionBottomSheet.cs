/*
 * Shows a bottom sheet listing cities as radio buttons with a title, a close button and a save
 * button. The view model is built from the navigation parameter, and OnCreate subscribes its
 * ReturnCommand to send a result back and its DismissCommand to close the sheet. OnViewCreated
 * fills a recycler from ViewModel.Cities, where a tap forwards the row position to the view model
 * and each row's checked state is bound to its item's Selected. Save and Close only call the view
 * model, which then drives the commands above.
 */
using Android.OS;
using Android.Views;
using Android.Widget;

using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Ecom.AddressStoreSelection.ViewModels;
using Lanmerio.Common.Extensions;
using EBind;

using Google.Android.Material.Button;
using Google.Android.Material.RadioButton;

using System;
using System.Reactive.Disposables;


namespace Lanmerio.Android.Ecom.AddressStoreSelection;

internal class CitySelectionBottomSheet : BaseBottomSheetDialogFragment<CitySelectorViewModel>
{
    public override int Theme => Resource.Style.OwBottomSheetDialog;

    protected override int LayoutId => Resource.Layout.city_selector_bottom_sheet_fragment;

    /// <summary>
    /// The factory reads a required CitySelectorViewModel.Parameter from this fragment's navigation
    /// arguments.
    /// </summary>
    public CitySelectionBottomSheet(Func<CitySelectorViewModel.Parameter, CitySelectorViewModel> newViewModel) : base(thisFragment => newViewModel(thisFragment.RequireNavParam<CitySelectorViewModel.Parameter>())) { }

    /// <summary>
    /// The chosen city goes back to the target fragment before the sheet closes.
    /// </summary>
    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        ViewModel.ReturnCommand.SafeSubscribe(result => this.ReturnResult(result), this);
        ViewModel.DismissCommand.SafeSubscribe(OnCloseRequested, this);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var titleText = view.FindViewById<TextView>(Resource.Id.title_text);
        var closeButton = view.FindViewById<View>(Resource.Id.close_button);
        var citiesRecyclerView = view.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.cities_recycler_view);
        var saveButton = view.FindViewById<MaterialButton>(Resource.Id.save_button);

        // Rows are inflated from item_select_option; OnBindCity casts each row's root to
        // MaterialRadioButton.
        var adapter = new ObservableRecyclerAdapter<CityItemViewModel, CachingViewHolder>
        {
            CellLayoutId = Resource.Layout.item_select_option,
            DataSource = ViewModel.Cities,
            BindViewHolderDelegate = OnBindCity,
            ClickCallback = OnCitySelected
        };

        citiesRecyclerView.SetAdapter(adapter);

        titleText.Text = ViewModel.Title;
        saveButton.Text = ViewModel.SaveButtonText;

        // set up binding
        var eBinding = new EBinding();
        // Save stays enabled only while the view model's SaveButtonEnabled is true.
        eBinding.Add(() => saveButton.Enabled == ViewModel.SaveButtonEnabled);
        eBinding.Add(saveButton, "Click", ViewModel.Save);
        eBinding.Add(closeButton, "Click", ViewModel.Close);
        eBinding.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    /// <summary>
    /// The row binding goes into the adapter-supplied disposable, so its lifetime follows that row
    /// binding rather than the view lifecycle.
    /// </summary>
    private static void OnBindCity(CachingViewHolder holder, CityItemViewModel item, int position, CompositeDisposable disposable)
    {
        // Throws InvalidCastException if the row layout's root is not a MaterialRadioButton.
        var element = (MaterialRadioButton)holder.ItemView;

        element.Text = item.Name;

        EBinding eBinding = new EBinding();
        eBinding.Add(() => element.Checked == item.Selected);
        eBinding.AddTo(disposable);
    }

    private void OnCitySelected(CachingViewHolder cachingViewHolder,
        CityItemViewModel cityItemViewModel, int position)
    {
        // Only the position is forwarded, so the view model must map it onto its Cities list.
        ViewModel.OnCitySelected(position);
    }

    private void OnCloseRequested(System.Reactive.Unit unit)
    {
        // The Unit value carries no data; any DismissCommand emission closes the sheet.
        Dismiss();
    }
}
