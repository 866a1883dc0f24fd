/*
 * Renders the points-payment section of checkout in its active state, where the user picks how
 * many points to pay with, either in a text field or on a seek bar. Initialize inflates the layout
 * and caches the child views. Setup must run after it: it wires event handlers and EBind bindings
 * to a CheckoutViewModel, and all of them are disposed when the given lifecycle owner is
 * destroyed. The text, the seek bar and the model value are kept in step, with guards that stop a
 * focused control from being overwritten.
 */
using System;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Android.Base.WidgetBases;
using Lanmerio.Android.Common.UiExtensions;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using EBind;
using Google.Android.Material.TextField;

namespace Lanmerio.Android.Ecom.Cart.CheckoutAccordionViews
{
    public class PointsViewActivated : ConstraintLayoutWidgetBase
    {
        private TextView _titleText = null!;
        private TextView _availableText = null!;
        private TextView _burningText = null!;
        private TextInputLayout _inputLayout = null!;
        private EditText _editText = null!;
        private AppCompatSeekBar _pointsSeekbar = null!;
        private TextView _pointsStartText = null!;
        private TextView _pointsEndText = null!;
        private View _minusButton = null!;
        private ImageView _infoButton = null!;

        public TextInputLayout InputLayout => _inputLayout;

        /// <summary>
        /// This constructor does not call Initialize, so the cached view fields stay unassigned
        /// when the view is created from a handle.
        /// </summary>
        public PointsViewActivated(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public PointsViewActivated(Context context)
            : base(context)
        {
            Initialize(context);
        }

        public PointsViewActivated(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize(context);
        }

        public PointsViewActivated(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            Initialize(context);
        }

        public PointsViewActivated(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize(context);
        }

        /// <summary>
        /// Each context constructor calls this. It inflates the layout into this widget and looks
        /// up each child by id, and the ! operators assume the layout holds every one of them. The
        /// edit text is taken from the input layout, not looked up by its own id.
        /// </summary>
        public void Initialize(Context context)
        {
            var resourceId = Resource.Layout.points_view_activated;
            var view = View.Inflate(context, resourceId, this)!;

            _titleText = view.FindViewById<TextView>(Resource.Id.points_title_text)!;
            _availableText = view.FindViewById<TextView>(Resource.Id.points_available_text)!;
            _burningText = view.FindViewById<TextView>(Resource.Id.points_burning_text)!;
            _inputLayout = view.FindViewById<TextInputLayout>(Resource.Id.points_value_input_layout)!;
            _editText = _inputLayout!.EditText!;
            _pointsSeekbar = view.FindViewById<AppCompatSeekBar>(Resource.Id.points_seekbar)!;
            _pointsStartText = view.FindViewById<TextView>(Resource.Id.points_start_text)!;
            _pointsEndText = view.FindViewById<TextView>(Resource.Id.points_end_text)!;
            _minusButton = view.FindViewById<View>(Resource.Id.points_remove_button)!;
            _infoButton = view.FindViewById<ImageView>(Resource.Id.points_info_button)!;
        }

        public void Setup(CheckoutViewModel viewModel, ILifecycleOwner viewLifecycleOwner)
        {
            _titleText.Text = viewModel.PointsPaymentTitle;
            // The end icon clears both the model value and the field. Clearing the text also fires
            // the AfterTextChanged handler below, which resets the model a second time because the
            // text is now empty.
            _inputLayout!.SetEndIconOnClickListener(new ViewOnClickListener(action: _ =>
            {
                viewModel.ResetPointsPaymentValue();
                _editText!.Text = string.Empty;
            }).AutoDisposeOnDestroy(viewLifecycleOwner));

            // When the field gains or loses focus, it is rewritten from the model, so whatever was
            // typed is replaced by the value the model actually holds.
            _editText!.FocusChange += new DisposableDelegate<EventHandler<FocusChangeEventArgs>>((_, _) => _editText.Text = viewModel.PointsPaymentValue.ToString(),
                d => _editText.FocusChange -= d).AutoDisposeOnDestroy(viewLifecycleOwner);
            _editText!.AfterTextChanged += new DisposableDelegate<EventHandler<global::Android.Text.AfterTextChangedEventArgs>>(
                (_, _) =>
                {
                    // Blank or whitespace text resets the model instead of being passed to
                    // SetPointsPaymentValue.
                    if (string.IsNullOrWhiteSpace(_editText.Text))
                    {
                        viewModel.ResetPointsPaymentValue();
                        return;
                    }

                    viewModel.SetPointsPaymentValue(_editText.Text);
                },
                d => _editText.AfterTextChanged -= d).AutoDisposeOnDestroy(viewLifecycleOwner);
            _pointsSeekbar!.StartTrackingTouch += new DisposableDelegate<EventHandler<SeekBar.StartTrackingTouchEventArgs>>(
                (_, _) =>
                {
                    // Starting a drag on the seek bar takes focus from the field and hides the
                    // keyboard. Once the field is unfocused, SetPointsIfNeeded can again write
                    // model changes into its text.
                    if (_editText!.HasFocus)
                    {
                        _editText.ClearFocus();
                        this.HideKeyboard(Context!);
                    }
                },
                d => _pointsSeekbar.StartTrackingTouch -= d).AutoDisposeOnDestroy(viewLifecycleOwner);

            // Seeds the field with the current value before the bindings start.
            _editText!.Text = viewModel.PointsPaymentValue.ToString();
            new EBinding()
                .Add(() => _availableText!.Text == viewModel.PointsAvailableText)
                .Add(() => _burningText!.Text == viewModel.PointsBurnableText)
                .Add(() => _pointsStartText!.Text == (viewModel.PointsPaymentMinValue).ToString())
                .Add(() => _pointsEndText!.Text == (viewModel.PointsPaymentMaxValue).ToString())
                .Add(() => UpdateSeekbar(viewModel, viewModel.PointsPaymentMinValue))
                .Add(() => UpdateSeekbar(viewModel, viewModel.PointsPaymentMaxValue))
                .Add(() => UpdateSeekbar(viewModel, viewModel.PointsPaymentValue))
                .Add(() => _infoButton!.Visibility == Converter.BoolToVisible(viewModel.IsAdultWarningVisible))
                .Add(() => SetPointsIfNeeded(viewModel.PointsPaymentValue))
                .Add(_infoButton, nameof(_infoButton.Click), viewModel.OnPointsPaymentInfoClick)
                .Add(_minusButton, nameof(_minusButton.Click), viewModel.OnPointsPaymentRemove)
                .Add(_minusButton, nameof(_minusButton.Click), () => { this.HideKeyboard(Context!); })
                .Add(() => viewModel.PointsPaymentValue == _pointsSeekbar!.Progress)
                .AutoDisposeOnDestroy(viewLifecycleOwner);
        }

        /// <summary>
        /// Model changes reach the text only while the user is not typing. Otherwise each keystroke
        /// would call SetPointsPaymentValue, and this binding would then rewrite the field
        /// mid-edit.
        /// </summary>
        private void SetPointsIfNeeded(int points)
        {
            if (_editText!.HasFocus == false)
            {
                _editText.Text = points.ToString();
            }
        }

        /// <summary>
        /// Reads the minimum, maximum and progress directly from the view model. Min exists only
        /// from API 26, so on older versions the bar runs from 0 to the maximum: for example, min
        /// 100 and max 500 give a 0–500 range there. Progress is left alone while the bar has
        /// focus, so the bound value does not fight the user's drag.
        /// </summary>
        private void UpdateSeekbar(CheckoutViewModel vm, int trackedValue)
        {
            if (OperatingSystem.IsAndroidVersionAtLeast(26))
            {
                _pointsSeekbar!.Min = vm.PointsPaymentMinValue;
            }
            // Max is set before Progress so that the new value is not clamped to an old, smaller
            // maximum.
            _pointsSeekbar!.Max = vm.PointsPaymentMaxValue;

            if (_pointsSeekbar.HasFocus == false)
            {
                _pointsSeekbar.Progress = vm.PointsPaymentValue;
            }
        }
    }
}
