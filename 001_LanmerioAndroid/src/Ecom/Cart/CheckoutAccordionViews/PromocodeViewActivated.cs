/*
 * Shows the promo code section when it is active. Each constructor that takes a Context inflates a
 * layout with a title, an input with OK, clear, cancel and info controls, a minus button and an
 * error area. Setup writes the fixed labels once. It moves keyboard focus to the input on focus
 * requests while the accordion item is expanded. It binds the input state, button visibility and
 * error display to the view model and routes clicks to view model handlers and commands. The info
 * control hides the keyboard, then opens PromocodeInfoPopup.
 */
using System;
using System.Threading.Tasks;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Util;
using Lanmerio.Android.Base.WidgetBases;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Lanmerio.Android.Controls;
using AndroidX.Lifecycle;
using Lanmerio.Android.Extensions;
using AsyncAwaitBestPractices;
using Lanmerio.Android.Base;
using System.Reactive;
using Lanmerio.Android.Common.UiExtensions;
using EBind;
using Lanmerio.Android.Ecom.Cart.CheckoutAccordionViews.PromocodeView;
using AndroidX.Core.Text;

namespace Lanmerio.Android.Ecom.Cart.CheckoutAccordionViews
{
    public class PromocodeViewActivated : ConstraintLayoutWidgetBase
    {
        private TextView _titleText = null;
        private TextViewWithOk _textViewWithOk = null;
        private global::Android.Views.View _minusButton = null;
        private TextView _promocodeErrorTextView = null;
        private TextView _promocodeErrorLinkTextView = null;
        private global::Android.Views.View _promocodeErrorContainer = null;

        /// <summary>
        /// Exposes the inner input control so callers can reach it directly.
        /// </summary>
        public TextViewWithOk TextViewWithOk => _textViewWithOk;

        public PromocodeViewActivated(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public PromocodeViewActivated(Context context) : base(context)
        {
            Initialize(context);
        }

        public PromocodeViewActivated(Context context, IAttributeSet? attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public PromocodeViewActivated(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize(context);
        }

        public PromocodeViewActivated(Context context, IAttributeSet? attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            var resourceId = Resource.Layout.CheckoutItem_PromocodeActivated;
            var view = Inflate(context, resourceId, this);

            _titleText = view.FindViewById<TextView>(Resource.Id.item_promocode_activated_title);
            _textViewWithOk = view.FindViewById<TextViewWithOk>(Resource.Id.item_promocode_activated_textWithOk);
            _minusButton = view.FindViewById<global::Android.Views.View>(Resource.Id.item_promocode_activated_minus);
            _promocodeErrorTextView = view.RequireView<TextView>(Resource.Id.item_promocode_activated_promocode_error_text);
            _promocodeErrorLinkTextView = view.RequireView<TextView>(Resource.Id.item_promocode_activated_promocode_error_link);
            _promocodeErrorContainer = view.RequireView<global::Android.Views.View>(Resource.Id.item_promocode_activated_promocode_error_container);
        }

        public void Setup(CheckoutViewModel viewModel, ILifecycleOwner lifecycleOwner)
        {
            // The title and button captions are assigned once and do not follow later view model
            // changes.
            _titleText.Text = viewModel.PromocodeTitle;
            _textViewWithOk.IsEnabled = true;
            _textViewWithOk.OkButton.Text = viewModel.PromocodeButtonOk;
            _textViewWithOk.CancelButton.Text = viewModel.PromocodeButtonCancel;


            // Focus requests are ignored unless the promo code accordion element is expanded; the
            // subscription ends with the lifecycle owner.
            viewModel.PromocodeFocusCommand
                .Where(_ => viewModel.PromocodeState == Lanmerio.Common.Controls.Accordion.AccordionElementState.Expanded)
                .SafeSubscribe(_ => FocusKeyboard(), lifecycleOwner);

            EBinding binding = new()
            {
                () => _textViewWithOk.Input.Text == viewModel.PromocodeValue,
                () => _textViewWithOk.Hint == viewModel.PromocodeEditTextHint,
                () => _textViewWithOk.IsError == viewModel.PromocodeError,
                () => _textViewWithOk.IsPromocodeEntered == viewModel.PromocodeEntered,
                () => _textViewWithOk.IsPromocodeInfoExists == !string.IsNullOrEmpty(viewModel.PromocodeInfo),
                () => _textViewWithOk.OkButton.Visibility == (viewModel.PromocodeValue.Length > 0 && !viewModel.PromocodeEntered).ToVisibility(),
                () => _textViewWithOk.ClearButton.Visibility == (viewModel.PromocodeValue.Length > 0 && !viewModel.PromocodeEntered).ToVisibility(),
                () => _textViewWithOk.CancelButton.Visibility == viewModel.PromocodeEntered.ToVisibility(),
                () => _promocodeErrorContainer.Visibility == viewModel.PromocodeError.ToVisibility(),
                () => _promocodeErrorTextView.Text == viewModel.PromocodeErrorMessage,
                () => _promocodeErrorLinkTextView.TextFormatted == HtmlCompat.FromHtml(viewModel.PromocodeErrorLink, HtmlCompat.FromHtmlModeLegacy),

                { _textViewWithOk.OkButton, nameof(_textViewWithOk.OkButton.Click), viewModel.OnPromocodeOkClicked },
                { _minusButton, nameof(_minusButton.Click), viewModel.OnPromocodeRemoveClicked },
                { _textViewWithOk.OkInfoView, nameof(_textViewWithOk.OkInfoView.Click), () => ShowPopupAsync(viewModel).SafeFireAndForget() },
                { _promocodeErrorContainer, nameof(_promocodeErrorContainer.Click), () => viewModel.PromocodeErrorCommand.Trigger() },
                { _textViewWithOk.CancelButton, nameof(_textViewWithOk.CancelButton.Click), () => viewModel.PromocodeCancelCommand.Trigger() },
            };

            binding.AutoDisposeOnDestroy(lifecycleOwner);
        }

        private void FocusKeyboard()
        {
            _textViewWithOk.Input.ForceFocusKeyboard();
        }

        /// <summary>
        /// If an EditText in this view has focus, it loses focus and the keyboard is hidden. The
        /// 500 ms wait lets that finish before the popup measures against the root view and anchors
        /// itself. With nothing focused, the popup opens at once.
        /// </summary>
        private async Task ShowPopupAsync(CheckoutViewModel viewModel)
        {
            if (FindFocus() is EditText editText)
            {
                editText.ClearFocus();
                editText.HideKeyboard(editText.Context);
                await Task.Delay(500);
            }

            PromocodeInfoPopup.Show(viewModel, _textViewWithOk.OkInfoView);
        }
    }
}
