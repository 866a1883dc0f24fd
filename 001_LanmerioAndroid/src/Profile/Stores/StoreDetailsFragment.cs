/*
 * Shows one store's details: a Yandex map with a placemark, the store's name, type, distance,
 * address, schedule, services and an expandable description, plus loader and error states. The
 * view model is built from a navigation parameter, and MapKit is set up in OnCreate behind the
 * MainActivity.MapKitInitialized flag. OnViewCreated then wires the screen in a fixed order: views
 * and state switching, property bindings, command subscriptions, then the services list. Clicks go
 * to view-model actions, whose commands come back as parameters that the fragment turns into
 * bottom sheets or an external route chooser. The map view and the MapKit instance are started and
 * stopped with the fragment.
 */
using AndroidX.Fragment.App;
using System;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Text.Method;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AsyncAwaitBestPractices;
using Lanmerio.Android.Base;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Common.Profile.Stores;
using EBind;
using System.Linq.Expressions;
using Lanmerio.Android.Common.UiUtils;
using Microsoft.Maui.Devices.Sensors;
using Lanmerio.Android.Helpers;
using VisibilitySwitch;

namespace Lanmerio.Android.Profile.Stores
{
    /// <summary>
    /// Fragment for a single store, driven by StoreDetailsViewModel and shown with a toolbar and
    /// back navigation.
    /// </summary>
    internal sealed class StoreDetailsFragment : BaseToolbarFragment<StoreDetailsViewModel>
    {
        /// <summary>
        /// Used to create the services and public transport bottom sheets, so they are built the
        /// same way as other fragments.
        /// </summary>
        private readonly FragmentFactory _fragmentFactory;
        /// <summary>
        /// Assigned in BaseConfigure and read by the visibility binding in BindProperties, so
        /// BaseConfigure must run first.
        /// </summary>
        private NavigationCellView _publicTransportCell;
        /// <summary>
        /// Assigned in BaseConfigure; OnStart, OnStop and SetPointToMap all use it after the view
        /// exists.
        /// </summary>
        private CustomMapView _mapView;
        /// <summary>
        /// Assigned in BindProperties before the description binding that calls
        /// SetupExpandableDescription.
        /// </summary>
        private TextView _descriptionTextView;

        /// <summary>
        /// The base class is handed a factory, so the view model is created from the
        /// StoreDetailsViewModel.Parameter in this fragment's navigation arguments.
        /// </summary>
        public StoreDetailsFragment(
            Func<StoreDetailsViewModel.Parameter, StoreDetailsViewModel> newViewModel,
            FragmentFactory fragmentFactory)
            : base(thisFragment => newViewModel(thisFragment.RequireNavParam<StoreDetailsViewModel.Parameter>()))
        {
            _fragmentFactory = fragmentFactory;
        }

        protected override int LayoutId => Resource.Layout.store_details;

        protected override bool HasNavigationButton() => true;

        public override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // MapKit is set up only when the flag is still false, so fragments created later skip
            // it; the API key is set before Initialize.
            if (!MainActivity.MapKitInitialized)
            {
                MainActivity.MapKitInitialized = true;
                Com.Yandex.Mapkit.MapKitFactory.SetApiKey(ViewModel.YandexMapKey);
                Com.Yandex.Mapkit.MapKitFactory.Initialize(RequireActivity());
            }
        }

        /// <summary>
        /// The calls below run in order because each one relies on views and fields that the
        /// earlier steps assign.
        /// </summary>
        public override void OnViewCreated(global::Android.Views.View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            BaseConfigure(view);
            BindProperties(view);
            ConfigureReactive();
            ConfigureAdapter(view);
        }

        public override void OnStart()
        {
            base.OnStart();
            // The map view and the shared MapKit instance are started here and stopped in OnStop,
            // in step with the fragment.
            _mapView.OnStart();
            Com.Yandex.Mapkit.MapKitFactory.Instance.OnStart();
        }

        public override void OnStop()
        {
            base.OnStop();
            _mapView.OnStop();
            Com.Yandex.Mapkit.MapKitFactory.Instance.OnStop();
        }

        private void ConfigureAdapter(global::Android.Views.View view)
        {
            var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.store_details_services_items);
            // Rows come from ViewModel.Services, and OnBindService fills each row's text and icon.
            var adapter = new ObservableRecyclerAdapter<StoreDetailsServicesItemViewModel, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.store_details_services_item,
                DataSource = ViewModel.Services,
                BindViewHolderDelegate = OnBindService
            };

            recyclerView.SetAdapter(adapter);
        }

        private void BaseConfigure(global::Android.Views.View view)
        {
            var toolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar)!;
            var appBar = view.FindViewById<Google.Android.Material.AppBar.AppBarLayout>(Resource.Id.appbar_layout);
            var loaderView = view.FindViewById(Resource.Id.loader)!;
            var contentView = view.FindViewById(Resource.Id.store_details_content)!;
            var errorView = view.FindViewById(Resource.Id.error)!;
            (Activity as AndroidX.AppCompat.App.AppCompatActivity)?.SetSupportActionBar(toolbar);

            var errorMessage = errorView.FindViewById<TextView>(Resource.Id.error_message);
            var errorHint = errorView.FindViewById<TextView>(Resource.Id.error_hint);
            var errorButton = errorView.FindViewById<Button>(Resource.Id.actionButton);
            var contactSupportButton = errorView.RequireView<Button>(Resource.Id.support_button);
            // The retry button's text is set once here and is not bound.
            errorButton.Text = ViewModel.ErrorButtonText;

            _publicTransportCell = view.FindViewById<NavigationCellView>(Resource.Id.store_details_public_transport)!;
            var popupServices = view.FindViewById<LinearLayout>(Resource.Id.store_details_services);
            var addressCell = view.FindViewById<NavigationCellView>(Resource.Id.store_details_address);
            var scheduleCell = view.FindViewById<NavigationCellView>(Resource.Id.store_details_schedule);
            _mapView = view.FindViewById<CustomMapView>(Resource.Id.store_details_map);

            // InProgress is the starting state, so only the loader is visible until the view model
            // reports Default or Error.
            var visibilitySwitch = new VisibilitySwitch<StoreDetailsViewModel.VisualState>(StoreDetailsViewModel.VisualState.InProgress)
            {
                { StoreDetailsViewModel.VisualState.Default, contentView },
                { StoreDetailsViewModel.VisualState.InProgress, loaderView },
                { StoreDetailsViewModel.VisualState.Error, errorView },
            };

            // The listener shows the toolbar title only when the app bar is collapsed; the direct
            // call right after applies the Expanded state at once, which hides the title.
            appBar.AddOnOffsetChangedListener(new AppBarStateChangeListener(OnStateChanged));
            OnStateChanged(AppBarStateChangeListener.State.Expanded);

            var ebind = new EBinding();
            ebind.Add(() => errorMessage.Text == ViewModel.ErrorMessage);
            ebind.Add(() => errorHint.Text == ViewModel.ErrorHint);
            // Retry starts LoadStore again without awaiting it.
            ebind.Add(errorButton, nameof(Button.Click), () => ViewModel.LoadStore().SafeFireAndForget());
            // In the error state, the support button opens the loyalty card screen.
            ebind.Add(contactSupportButton, nameof(Button.Click), () => Show<LoyaltyCardPdf417PortraitFragment>());

            // Re-evaluated whenever ViewModel.State changes, so the loader, content and error
            // views stay in step with the view model.
            ebind.Add(() => visibilitySwitch.SwitchState(ViewModel.State));
            ebind.Add(popupServices, nameof(Button.Click), ViewModel.OpenPopupServices);
            ebind.Add(addressCell, nameof(Button.Click), ViewModel.BuildRoute);
            ebind.Add(scheduleCell, nameof(Button.Click), ViewModel.MakeCall);
            ebind.Add(_publicTransportCell, nameof(Button.Click), ViewModel.NavigateToPublicTransport);
            // These bindings are tied to the view lifecycle and are released with the view.
            ebind.AutoDispose(ViewLifecycleOwner);
        }

        private void BindProperties(global::Android.Views.View view)
        {
            var nameTextView = view.FindViewById<TextView>(Resource.Id.store_details_name);
            var addressLabel = view.FindViewById<TextView>(Resource.Id.store_details_address_label);
            var typeTextView = view.FindViewById<TextView>(Resource.Id.store_details_type);
            var distanceTextView = view.FindViewById<TextView>(Resource.Id.store_details_distance);
            var distanceLayout = view.FindViewById<LinearLayout>(Resource.Id.store_details_distance_layout);
            var addressTextView = view.FindViewById<TextView>(Resource.Id.store_details_address_text);
            var scheduleLabel = view.FindViewById<TextView>(Resource.Id.store_details_schedule_label);
            var scheduleTextView = view.FindViewById<TextView>(Resource.Id.store_details_schedule_text);
            var scheduleLayout = view.FindViewById<LinearLayout>(Resource.Id.store_details_schedule_layout);
            var scheduleSeparator = view.FindViewById<global::Android.Views.View>(Resource.Id.store_details_schedule_separator);
            var serviceLabel = view.FindViewById<TextView>(Resource.Id.store_details_services_label);
            var servicesLabel = view.FindViewById<TextView>(Resource.Id.store_details_services_all_label);
            var descriptionLabel = view.FindViewById<TextView>(Resource.Id.store_details_description_label);
            _descriptionTextView = view.FindViewById<TextView>(Resource.Id.store_details_description_text);
            var contactsLabel = view.FindViewById<TextView>(Resource.Id.store_details_contacts_label);

            // Section labels are fixed texts, set once rather than bound.
            addressLabel.Text = ViewModel.AddressLabel;
            scheduleLabel.Text = ViewModel.ScheduleLabel;
            servicesLabel.Text = ViewModel.AllServicesLabel;
            descriptionLabel.Text = ViewModel.DescriptionLabel;
            contactsLabel.Text = ViewModel.ContactsLabel;

            var ebind = new EBinding();
            ebind.Add(EqualityFlag.IgnoreNullToEmptyString);
            ebind.Add(() => nameTextView.Text == ViewModel.NameText);
            ebind.Add(() => typeTextView.Text == ViewModel.StoreTypeText);
            ebind.Add(() => distanceTextView.Text == ViewModel.DistanceText);
            ebind.Add(() => addressTextView.Text == ViewModel.AddressText);
            ebind.Add(() => scheduleTextView.Text == ViewModel.ScheduleText);
            ebind.Add(() => serviceLabel.Text == ViewModel.ServicesLabel);
            // The public transport row, the schedule row with its separator, and the distance row
            // each show only when the matching view-model flag is true.
            ebind.Add(() => _publicTransportCell.Visibility == Converter.BoolToVisible(ViewModel.IsPublicTransportExist));
            ebind.Add(() => scheduleLayout.Visibility == Converter.BoolToVisible(ViewModel.IsScheduleExist));
            ebind.Add(() => scheduleSeparator.Visibility == Converter.BoolToVisible(ViewModel.IsScheduleExist));
            ebind.Add(() => distanceLayout.Visibility == Converter.BoolToVisible(ViewModel.IsLocationGetted));
            // Runs again each time StoreLocation changes; each non-null value adds one more
            // placemark and moves the camera to it.
            ebind.Add(() => SetPointToMap(ViewModel.StoreLocation));
            ebind.Add(() => ToolbarTitle == ViewModel.NameText);
            // Re-run when DescriptionText changes, so the collapsed form is rebuilt from the new
            // text.
            ebind.Add(() => SetupExpandableDescription(ViewModel.DescriptionText));
            ebind.AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        public void SetupExpandableDescription(string description)
        {
            // Texts of 165 characters or fewer are shown in full. Longer ones are cut to 165
            // characters, followed by "... " and the "more" text. For example, a 200-character
            // description with a 4-character more text gives 173 characters, and the span runs
            // from 169 to 173.
            if (description.Length <= 165)
            {
                _descriptionTextView.Text = description;
                return;
            }

            var descriptionMoreText = ViewModel.DescriptionMoreText;
            var textForDiplay = description.Substring(0, 165) + "... " + descriptionMoreText;

            var spannableString = new SpannableString(textForDiplay);
            // Tapping the "more" part swaps in the full plain description, which also removes both
            // spans.
            spannableString.SetSpan(new ClearClickableSpan(() => _descriptionTextView.Text = description),
                textForDiplay.IndexOf(descriptionMoreText), textForDiplay.Length, SpanTypes.ExclusiveExclusive);
            // The "more" part is coloured with the same start and end as the clickable span.
            spannableString.SetSpan(
                new ForegroundColorSpan(new global::Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(Context, Resource.Color.loyaltyTextViewAdditionalInfo))),
                textForDiplay.IndexOf(descriptionMoreText), textForDiplay.Length,
                SpanTypes.ExclusiveExclusive);

            _descriptionTextView.TextFormatted = spannableString;
            // LinkMovementMethod is needed for the ClickableSpan to receive taps.
            _descriptionTextView.MovementMethod = LinkMovementMethod.Instance;
        }

        private void OnStateChanged(AppBarStateChangeListener.State state)
        {
            // The title label can be null, so visibility is changed only when it exists.
            if (ToolbarTitleLabel != null)
            {
                ToolbarTitleLabel.Visibility = state == AppBarStateChangeListener.State.Collapsed
                    ? global::Android.Views.ViewStates.Visible
                    : global::Android.Views.ViewStates.Gone;
            }
        }

        private void SetPointToMap(Location storeLocation)
        {
            // The binding can run before a location is known, so a null location leaves the map as
            // it is.
            if (storeLocation == null)
            {
                return;
            }

            // A plain view with the store icon as its background serves as the placemark image.
            var viewIcon = new global::Android.Views.View(Context)
            {
                Background = Context.GetDrawable(Resource.Drawable.svg_store_locator_icon)
            };

            var pointLocation = new Com.Yandex.Mapkit.Geometry.Point(storeLocation.Latitude, storeLocation.Longitude);
            _mapView.Map.MapObjects.AddPlacemark(pointLocation, new Com.Yandex.Runtime.Ui_view.ViewProvider(viewIcon));
            // The camera is centred on the store with the view model's zoom, azimuth and tilt,
            // using a smooth animation with a duration of 0.
            _mapView.Map.Move(
                     new Com.Yandex.Mapkit.Map.CameraPosition(pointLocation, ViewModel.MapZoom, ViewModel.Azimuth, ViewModel.Tilt),
                     new Com.Yandex.Mapkit.Animation(Com.Yandex.Mapkit.Animation.Type.Smooth, 0),
                     null);
        }

        private void ConfigureReactive()
        {
            // Each command is tied to the view lifecycle, so handlers stop when the view is
            // destroyed.
            ViewModel.OpenPopupServicesCommand.SafeSubscribe(OpenPopupServices, ViewLifecycleOwner);
            ViewModel.NavigateToPublicTransportCommand.SafeSubscribe(OnPublicTransportClick, ViewLifecycleOwner);
            // The command gives a location, and only its latitude and longitude are passed on to
            // the route intent.
            ViewModel.BuildRouteCommand.SafeSubscribe(location => BuildRoute(location.Latitude, location.Longitude), ViewLifecycleOwner);
        }

        private void OnBindService(CachingViewHolder viewHolder, StoreDetailsServicesItemViewModel item, int position, System.Reactive.Disposables.CompositeDisposable disposable)
        {
            // Holders are marked not recyclable, so each row keeps the views bound for its own
            // item.
            viewHolder.IsRecyclable = false;

            var textView = viewHolder.FindCachedView<TextView>(Resource.Id.store_details_service_item_text);
            var imageView = viewHolder.FindCachedView<ImageView>(Resource.Id.store_details_service_item_icon);
            textView.Text = item.NameText;

            // An icon is loaded only when the item has a path; otherwise the image is hidden so no
            // old icon stays visible.
            if (!string.IsNullOrEmpty(item.IconPath))
            {
                imageView.FromUrl(item.IconPath);
                imageView.Visibility = global::Android.Views.ViewStates.Visible;
            }
            else
            {
                imageView.Visibility = global::Android.Views.ViewStates.Gone;
            }
        }

        private void OpenPopupServices(StoreDetailsServicesViewModel.Parameter parameter)
        {
            // The sheet gets its view-model parameter through Arguments and has this fragment as
            // its target (request code 0) before it is shown.
            var bottomSheet = _fragmentFactory.Instantiate<StoreDetailsServicesBottomSheet>();
            bottomSheet.Arguments = parameter.ToNavBundle();
            bottomSheet.SetTargetFragment(this, 0);
            bottomSheet.Show(ParentFragmentManager, null);
        }

        private void OnPublicTransportClick(PublicTransportViewModel.Parameter parameter)
        {
            // Built the same way as the services sheet, but with the public transport parameter.
            var bottomsheet = _fragmentFactory.Instantiate<PublicTransportBottomSheet>();
            bottomsheet.Arguments = parameter.ToNavBundle();
            bottomsheet.SetTargetFragment(this, 0);
            bottomsheet.Show(ParentFragmentManager, null);
        }

        private void BuildRoute(double latitude, double longitude)
        {
            // The route intent is wrapped in a chooser titled with ExternalAppChooseText, so the
            // user picks the app that opens the route.
            var intent = Intent.CreateChooser(IntentHelper.GetBuildRouteIntent(latitude, longitude), ViewModel.ExternalAppChooseText);
            RequireContext().StartActivity(intent);
        }
    }
}
