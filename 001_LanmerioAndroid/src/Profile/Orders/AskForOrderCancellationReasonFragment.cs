/*
 * Shows a bottom-sheet dialog where the user picks an order cancellation reason from a list and
 * can type a comment, then reports the choice to whoever awaits Execute. OnViewCreated wires the
 * list, texts and EBind bindings to the view model, and subscribes to item selection and global
 * layout changes for the lifetime of the view. Selection goes through OnItemSelected to the view
 * model, whose OnItemSelectedCommand may open the keyboard for reasons that need a comment. The
 * result is delivered through one TaskCompletionSource: proceed passes the view model's result,
 * close passes null, and destruction passes default if nothing was set yet.
 */
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Base;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Profile.Orders;
using Lanmerio.Common.Profile.Orders.Dto;
using EBind;
using Google.Android.Material.RadioButton;
using Google.Android.Material.TextField;
using System;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading.Tasks;

namespace Lanmerio.Android.Profile.Orders
{
	internal class AskForOrderCancellationReasonFragment
		: BaseBottomSheetDialogFragment<AskForOrderCancellationReasonViewModel>
	{
		/// <summary>
		/// The base class calls this factory with the fragment itself, so the view model is built
		/// from the navigation parameter passed to the fragment.
		/// </summary>
		public AskForOrderCancellationReasonFragment(Func<PossibleOrderCancellationReasonsDto, AskForOrderCancellationReasonViewModel> newViewModel)
			: base(thisFragment => newViewModel(thisFragment
				.NavParam<PossibleOrderCancellationReasonsDto>()))
		{ }

		protected override int LayoutId => Resource.Layout.ask_for_order_cancellation_reason_dialog;
		public override int Theme => Resource.Style.RawDialogTheme;

		public override void OnViewCreated(View view, Bundle? savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			// AdjustResize lets the window shrink when the soft keyboard opens, which is what
			// OnGlobalLayout detects through the visible frame.
			Dialog.Window.SetSoftInputMode(SoftInput.AdjustResize);

			var title = view.FindViewById<TextView>(Resource.Id.title);
			var close = view.FindViewById<View>(Resource.Id.close);
			var proceedButton = view.FindViewById<Button>(Resource.Id.proceed_button);
			var reasonDescriptionTextInputLayout =
				view.FindViewById<TextInputLayout>(Resource.Id.reason_description_text_input_layout);
			var reasonDescriptionTextEdit = view.FindViewById<TextInputEditText>(Resource.Id.reason_description_text_edit);
			var reasons = view.FindViewById<RecyclerView>(Resource.Id.cancel_reasons);
			reasons.AddItemDecoration(new VerticalSpaceItemDecoration(-6, true));
			reasons.SetAdapter(new ObservableRecyclerAdapter<SelectionItemViewModel<CancellationReasonDto?>,
				CachingViewHolder>
			{
				CellLayoutId = Resource.Layout.ask_for_cancel_order_cell,
				DataSource = ViewModel.Items,
				BindViewHolderDelegate = OnBindItem,
				ClickCallback = OnItemSelected,
			});

			title.Text = ViewModel.ScreenTitle;
			proceedButton.Text = ViewModel.ProceedButtonText;
			reasonDescriptionTextInputLayout.Hint = ViewModel.TextEditHint;
			// A length filter caps the comment at the view model's MaxTextLength characters while
			// typing.
			reasonDescriptionTextInputLayout.EditText.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(ViewModel.MaxTextLength) });
			reasonDescriptionTextEdit.ImeOptions = ImeAction.Done;
			reasonDescriptionTextEdit.SetRawInputType(InputTypes.ClassText);

			var binding = new EBinding();
			binding.Add(close, nameof(close.Click), () => OnAnswer(null));
			binding.Add(proceedButton, nameof(proceedButton.Click), () => OnAnswer(ViewModel.GetResult()));
			binding.Add(() => proceedButton.Enabled == ViewModel.IsCanProceed);

			// Keeps the view model's ReasonDescription and the comment field text in sync through
			// EBind.
			binding.Add(() => ViewModel.ReasonDescription == reasonDescriptionTextInputLayout.EditText.Text);

			binding
				.AutoDisposeOnDestroy(ViewLifecycleOwner);

			ViewModel.OnItemSelectedCommand.SafeSubscribe(
					_ => ShowKeyboardIfNeed()
					, ViewLifecycleOwner);

			// The handler is wrapped so that disposing it unsubscribes from GlobalLayout, and that
			// disposal is tied to the view lifecycle.
			View.ViewTreeObserver.GlobalLayout +=
				(EventHandler)new DisposableDelegate<EventHandler>(OnGlobalLayout,
						h => View.ViewTreeObserver.GlobalLayout -= h)
				.AutoDisposeOnDestroy(ViewLifecycleOwner);
		}

		/// <summary>
		/// Compares the bottom of the visible window frame with the previous layout pass; the first
		/// call only records a baseline.
		/// </summary>
		private void OnGlobalLayout(object sender, EventArgs e)
		{
			var rect = new global::Android.Graphics.Rect();
			View.GetWindowVisibleDisplayFrame(rect);
			if (_previousViewBottom != null)
			{
				if (_previousViewBottom != rect.Bottom) View.RequestLayout();
				// A larger bottom means the visible area grew, for example when the keyboard
				// closed; a smaller one means it shrank.
				if (_previousViewBottom < rect.Bottom) View.RequestFocus();
				else if (_previousViewBottom > rect.Bottom)
				{
					var reasonList = View.FindViewById<RecyclerView>(Resource.Id.cancel_reasons);
					var selectedIndex = ViewModel.SelectedIndex;
					var lm = (LinearLayoutManager)reasonList.GetLayoutManager();
					// Scrolls when the selected index is at or beyond either visible edge: with
					// items 3 to 7 visible, index 5 stays put while index 7 or 9 is scrolled to.
					if (lm.FindFirstVisibleItemPosition() >= selectedIndex ||
					    selectedIndex >= lm.FindLastVisibleItemPosition())
						lm.ScrollToPosition(selectedIndex);
				}
			}

			_previousViewBottom = rect.Bottom;
		}

		private void ShowKeyboardIfNeed()
		{
			// Only reasons with obligatory commentary focus the comment field and request the soft
			// keyboard.
			if (ViewModel.SelectedItem?.Item.IsCommentaryObligatory == true)
			{
				var reasonCommentInput = View.FindViewById<TextInputEditText>(Resource.Id.reason_description_text_edit);
				reasonCommentInput.RequestFocus();
				var manager = InputMethodManager.FromContext(reasonCommentInput.Context);
				manager.ShowSoftInput(reasonCommentInput, ShowFlags.Implicit);
			}
		}

		/// <summary>
		/// Each cell is a radio button whose checked state follows item.Selected; the binding is
		/// added to the cell's disposable so it ends with that binding.
		/// </summary>
		static void OnBindItem(CachingViewHolder holder, SelectionItemViewModel<CancellationReasonDto?> item, int position, CompositeDisposable disposable)
		{
			var element = (MaterialRadioButton)holder.ItemView;
			element.Text = item.Item.Reason;
			new EBinding()
				.Add(() => element.Checked == item.Selected)
				.AddTo(disposable);
		}

		private void OnItemSelected(CachingViewHolder cachingViewHolder,
			SelectionItemViewModel<CancellationReasonDto?> listPickerItemViewModel, int position)
		{
			ViewModel.OnItemSelected(position);
		}

		/// <summary>
		/// Completed at most once: whichever of OnAnswer or OnDestroy runs first decides the
		/// result, later calls are ignored.
		/// </summary>
		private readonly TaskCompletionSource<AskForOrderCancellationReasonViewModel.Result> _tcs = new();

		public Task<AskForOrderCancellationReasonViewModel.Result> Execute()
		{
			return _tcs.Task;
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			// If the dialog is destroyed without an answer, awaiting callers still finish,
			// receiving default.
			_tcs.TrySetResult(default);
		}

		private void OnAnswer(AskForOrderCancellationReasonViewModel.Result result)
		{
			_tcs.TrySetResult(result);
			Dismiss();
		}

		/// <summary>
		/// Null until the first global layout pass.
		/// </summary>
		private int? _previousViewBottom;
	}
}
