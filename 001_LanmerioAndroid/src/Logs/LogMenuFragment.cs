/*
 * Builds the log menu screen: a toolbar page that lists the view model's log items and offers
 * buttons to send or export the logs. OnViewCreated connects a recycler adapter to
 * ViewModel.LogItemViewModels and a visibility switch driven by ViewModel.State. It also adds the
 * click handlers, and puts the switch and the handlers into one EBinding tied to the view's
 * lifecycle. OnBindLog fills each row from its LogItemViewModel, using LogMenuConverter to turn
 * IsErrorEntry into text colours and error indicator visibility.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using AsyncAwaitBestPractices;
using Lanmerio.Android.Base;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Common.Common;
using Lanmerio.Common.Logs;
using EBind;
using VisibilitySwitch;

namespace Lanmerio.Android.Logs
{
	/// <summary>
	///     Страница меню со списком логов.
	/// </summary>
	internal class LogMenuFragment : BaseToolbarFragment<LogMenuViewModel>
	{
		private List<LogItemViewModel> _logItemViewModels = new();

		/// <summary>
		/// The view model factory takes a Fragment and is passed unchanged to BaseToolbarFragment.
		/// </summary>
		public LogMenuFragment(Func<AndroidX.Fragment.App.Fragment, LogMenuViewModel> viewModel) : base(viewModel)
		{
		}

		protected override int LayoutId => Resource.Layout.log_menu_page;

		protected override bool HasNavigationButton()
		{
			return true;
		}

		protected override bool HasRightButton()
		{
			return true;
		}

		public override void OnViewCreated(global::Android.Views.View view, global::Android.OS.Bundle? savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			ToolbarTitle = ViewModel.ScreenTitle;

			var emptyLogs = view.FindViewById<global::Android.Widget.FrameLayout>(Resource.Id.emptyLogsLayout);
			var progressBar = view.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(Resource.Id.progressBarLayout);

			// The status button is looked up inside the progress layout, not in the whole page
			// view.
			var progressBarStatus = progressBar.RequireView<global::Android.Widget.Button>(Resource.Id.progressBarStatus);

			var sendLogButton = view.FindViewById<global::Android.Widget.Button>(Resource.Id.sendLogButton);
			var logsView = view.FindViewById<BottomFadeEdgeRecyclerView>(Resource.Id.logsList);
			// Rows come from ViewModel.LogItemViewModels, with log_menu_list_item inflated for
			// each cell and OnBindLog filling it in.
			var adapter = new ObservableRecyclerAdapter<LogItemViewModel, CachingViewHolder>
						  {
							  CellLayoutId = Resource.Layout.log_menu_list_item,
							  DataSource = ViewModel.LogItemViewModels,
							  BindViewHolderDelegate = OnBindLog
						  };
			logsView.SetAdapter(adapter);

			var exportLogsButton = view.FindViewById(Resource.Id.exportLogsButton);
			sendLogButton.Text = ViewModel.SendLogsButtonText;

			// Maps each VisualState to the view shown for it: Loading has no view of its own,
			// Empty reveals the empty-logs placeholder and InProgress reveals the progress layout.
			var visibilitySwitch = new VisibilitySwitch<VisualState>(ViewModel.State)
			                       {
				                       { VisualState.Loading },
				                       { VisualState.Empty, emptyLogs },
				                       { VisualState.InProgress, progressBar }
			                       };

			// The bindings are disposed with ViewLifecycleOwner, so they end with this view rather
			// than with the fragment, and a recreated view gets a fresh set on its next
			// OnViewCreated. The first entry reapplies SwitchState from ViewModel.State.
			LifecycleDisposeExtensions.AutoDispose(new EBinding
			                                       {
				                                       { () => visibilitySwitch.SwitchState(ViewModel.State) },
				                                       { sendLogButton, nameof(sendLogButton.Click), () => this.ViewModel.SendLogsAsync().SafeFireAndForget() },
				                                       { exportLogsButton, nameof(exportLogsButton.Click), () => this.ViewModel.ExportLogsClick() },
				                                       { progressBarStatus, nameof(progressBarStatus.Click), () => Show<LoyaltyCardPdf417PortraitFragment>() }
			                                       }, this.ViewLifecycleOwner);
		}

		/// <summary>
		/// Called for each row the adapter binds. Holders are recycled, so every text, visibility
		/// and colour is reassigned on each call, and a row never keeps the state of the item it
		/// showed before.
		/// </summary>
		private void OnBindLog(CachingViewHolder holder, LogItemViewModel itemViewModel, int position,
			CompositeDisposable disposable)
		{
			var logEntryTypeTextView = holder.FindCachedView<global::Android.Widget.TextView>(Resource.Id.LogEntryTypeTextView);
			var logEntryDateTextView = holder.FindCachedView<global::Android.Widget.TextView>(Resource.Id.LogEntryDateTextView);
			// Only the date, name title, type title and description views get text from the item;
			// the type, name and internal views here only receive a colour.
			logEntryDateTextView.SetText(itemViewModel.LogTime, global::Android.Widget.TextView.BufferType.Normal);
			var logEntryNameTextView = holder.FindCachedView<global::Android.Widget.TextView>(Resource.Id.LogEntryNameTextView);
			var logEntryNameTitleTextView = holder.FindCachedView<global::Android.Widget.TextView>(Resource.Id.LogEntryNameTitleTextView);
			logEntryNameTitleTextView.SetText(itemViewModel.Name, global::Android.Widget.TextView.BufferType.Normal);
			var logEntryIsInternalTextView = holder.FindCachedView<global::Android.Widget.TextView>(Resource.Id.LogEntryIsInternalTextView);
			var logEntryIsInternalTitleTextView = holder.FindCachedView<global::Android.Widget.TextView>(Resource.Id.LogEntryIsInternalTitleTextView);
			logEntryIsInternalTitleTextView.SetText(itemViewModel.LogType, global::Android.Widget.TextView.BufferType.Normal);
			var logLogEntryDescriptionLayout = holder.FindCachedView<global::Android.Views.View>(Resource.Id.logEntryDescriptionLayout);
			var logEntryDescriptionTitleTextView = holder.FindCachedView<global::Android.Widget.TextView>(Resource.Id.LogEntryDescriptionTitleTextView);
			var logEntryDescriptionTextView = holder.FindCachedView<global::Android.Widget.TextView>(Resource.Id.LogEntryDescriptionTextView);
			// The description block is shown or hidden for each item from IsDescriptionVisible
			// through the converter.
			logLogEntryDescriptionLayout.Visibility = LogMenuConverter.ViewStateFromIsDescriptionVisible(itemViewModel.IsDescriptionVisible);
			logEntryDescriptionTextView.SetText(itemViewModel.Description, global::Android.Widget.TextView.BufferType.Normal);
			var logEntryErrorIndicator = holder.FindCachedView<global::Android.Views.View>(Resource.Id.logEntryErrorIndicator);
			// All eight text views take the same colour from IsErrorEntry. For an error entry
			// every one of them switches to the error colour, and logEntryErrorIndicator's
			// visibility is set from the same flag.
			logEntryTypeTextView.SetTextColor(LogMenuConverter.ColorFromIsError(itemViewModel.IsErrorEntry));
			logEntryNameTextView.SetTextColor(LogMenuConverter.ColorFromIsError(itemViewModel.IsErrorEntry));
			logEntryDateTextView.SetTextColor(LogMenuConverter.ColorFromIsError(itemViewModel.IsErrorEntry));
			logEntryDescriptionTitleTextView.SetTextColor(LogMenuConverter.ColorFromIsError(itemViewModel.IsErrorEntry));
			logEntryNameTitleTextView.SetTextColor(LogMenuConverter.ColorFromIsError(itemViewModel.IsErrorEntry));
			logEntryIsInternalTextView.SetTextColor(LogMenuConverter.ColorFromIsError(itemViewModel.IsErrorEntry));
			logEntryIsInternalTitleTextView.SetTextColor(LogMenuConverter.ColorFromIsError(itemViewModel.IsErrorEntry));
			logEntryDescriptionTextView.SetTextColor(LogMenuConverter.ColorFromIsError(itemViewModel.IsErrorEntry));
			logEntryErrorIndicator.Visibility = LogMenuConverter.ViewStateFromIsError(itemViewModel.IsErrorEntry);
		}
	}
}
