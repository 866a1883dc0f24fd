/*
 * Runs the support chat screen: a message list with four item kinds, a grid of macro buttons two
 * per line, an input field and three state layouts. OnViewCreated finds the views and builds both
 * adapters, then calls Bind. Bind wires the view model's commands, state and message text to the
 * UI, all disposed with the view lifecycle. While resumed, the fragment forces AdjustResize and
 * hides the activity's tab bar, and OnPause puts both back. Layout changes and height drops keep
 * the scroll view pinned to the bottom. OnDestroyView triggers the view model's close command.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.UiExtensions;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.SupportChat.MessagesRecycler;
using Lanmerio.Android.SupportChat.Views;
using Lanmerio.Common.DynamicFeedback;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.SupportChat;
using Lanmerio.Common.SupportChat.ItemViewModels;
using AsyncAwaitBestPractices;
using EBind;
using Google.Android.Material.TextField;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Disposables;
using Android.Graphics.Drawables;
using VisibilitySwitch;
using Math = System.Math;
using System.Linq;
using Lanmerio.Common.Common;

namespace Lanmerio.Android.SupportChat;

[Register("lanmerio.Android.SupportChat.SupportChatFragment")]
internal class ChatFragment : BaseToolbarFragment<SupportChatViewModel>
{
    private AndroidX.Core.Widget.NestedScrollView _scrollView = null!;
    private AndroidX.RecyclerView.Widget.RecyclerView _chatRecyclerView = null!;
    private AndroidX.RecyclerView.Widget.RecyclerView _macroRecyclerView = null!;
    /// <summary>
    /// Belongs to the activity, not this fragment; it is hidden in OnResume and shown again in
    /// OnPause.
    /// </summary>
    private global::Android.Views.View? _bottomNavPanel = null!;
    private LinearLayoutManager _layoutManager = null!;

    private ChatInputLayout _chatInputLayout = null!;
    private ViewGroup _errorLayout = null!;
    private ViewGroup _progressLayout = null!;
    private ViewGroup _defaultLayout = null!;

    /// <summary>
    /// Soft input mode read from the window in OnResume, so OnPause can restore it after
    /// AdjustResize was forced.
    /// </summary>
    private SoftInput? _softInputMode;

    private ObservableRecyclerAdapter<BaseSupportChatItemViewModel, CachingViewHolder> _chatAdapter = null!;
    private ObservableRecyclerAdapter<MacroItemViewModel, CachingViewHolder> _macroAdapter = null!;

    /// <summary>
    /// Last scroll range scrolled to. It starts at -1, which no measured range equals, so the first
    /// layout change always scrolls.
    /// </summary>
    private int _previousLayoutHeight = -1;
    /// <summary>
    /// Fragment view height seen at the last global layout; a drop in this value triggers a scroll
    /// to the bottom.
    /// </summary>
    private int _lastViewHeight;

    public ChatFragment(Func<AndroidX.Fragment.App.Fragment, SupportChatViewModel> viewModel) : base(viewModel)
    {
    }

    protected override int LayoutId => Resource.Layout.fragment_support_chat;

    protected override bool HasNavigationButton() => true;

    protected override void OnNavigationButtonClick()
    {
        (Activity as Activity)!.OnBackPressed();
    }

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        
        // Read before any layout pass, so this may be 0. A later larger height then does not count
        // as shrinking.
        _lastViewHeight = View!.Height;

        _bottomNavPanel = Activity!.RequireView<global::Android.Views.View>(Resource.Id.tabbar_view);
        ToolbarTitle = ViewModel.Title;

        _scrollView = view.RequireView<NestedScrollView>(Resource.Id.messages_scroll_view);
        _chatRecyclerView = view.RequireView<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.messages_list);
        _macroRecyclerView = view.RequireView<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.macros_list);
        _chatInputLayout = view.RequireView<ChatInputLayout>(Resource.Id.message_layout);
        
        _defaultLayout = view.RequireView<ViewGroup>(Resource.Id.chat_layout);
        _errorLayout = view.RequireView<ViewGroup>(Resource.Id.error_layout);
        _progressLayout = view.RequireView<ViewGroup>(Resource.Id.progress_layout);

        _chatInputLayout.SetEndIconActivated(true);

        // GetViewHolderType and CreateViewHolder must agree through ViewHolderType, or a view
        // model reaches a view that BindMessageViewHolder rejects.
        _chatAdapter = new ObservableRecyclerAdapter<BaseSupportChatItemViewModel, CachingViewHolder>
        {
            GetItemViewTypeDelegate = GetViewHolderType,
            CreateViewHolderDelegate = CreateViewHolder,
            DataSource = ViewModel.ItemViewModels,
            BindViewHolderDelegate = BindMessageViewHolder,
        };

        _chatRecyclerView.SetAdapter(_chatAdapter);
        // A null animator means list changes are applied without item animations.
        _chatRecyclerView.SetItemAnimator(null);
        _chatRecyclerView.AddItemDecoration(new ChatItemDecoration(ViewModel));

        _layoutManager = new LinearLayoutManager(Context!);
        _chatRecyclerView.SetLayoutManager(_layoutManager);

        // Every macro uses the same cell layout, so no view type delegate is needed here.
        _macroAdapter = new ObservableRecyclerAdapter<MacroItemViewModel, CachingViewHolder>
        {
            CellLayoutId = Resource.Layout.item_macro_button,
            DataSource = ViewModel.MacroItemViewModels,
            BindViewHolderDelegate = BindMacroViewHolder,
        };

        _macroRecyclerView.SetAdapter(_macroAdapter);
        _macroRecyclerView.SetItemAnimator(null);
        _macroRecyclerView.AddItemDecoration(new ChatItemDecoration(ViewModel));

        _macroRecyclerView.SetLayoutManager(new SupportChatLayoutManager(Context!)
        { 
            ItemsPerLine = 2,
            MacroButtons = ViewModel.MacroItemViewModels
        });

        // Bind runs last because it uses the views and the input layout found above.
        Bind();
    }

    public override void OnResume()
    {
        base.OnResume();

        _softInputMode = Activity?.Window?.Attributes?.SoftInputMode;
        // AdjustResize lets the window shrink for the keyboard, which the GlobalLayout handler in
        // Bind detects as a height drop.
        RequireActivity().Window?.SetSoftInputMode(SoftInput.AdjustResize);
        if (_bottomNavPanel != null)
            _bottomNavPanel.Visibility = ViewStates.Gone;
    }

    public override void OnPause()
    {
        base.OnPause();

        // Falls back to AdjustPan when no mode could be read in OnResume.
        RequireActivity().Window?.SetSoftInputMode(_softInputMode ?? SoftInput.AdjustPan);
        if (_bottomNavPanel != null)
            _bottomNavPanel.Visibility = ViewStates.Visible;
    }

    public override void OnDestroyView()
    {
        base.OnDestroyView();

        ViewModel.CloseCommand.Trigger();
    }

    /// <summary>
    /// Maps an item to its view type. For example, a DateItemViewModel at position 3 gives 2, which
    /// CreateViewHolder turns into a DateView. Any other item type throws.
    /// </summary>
    private int GetViewHolderType(int position)
    {
        return ViewModel.ItemViewModels[position] switch
        {
            IncomingMessageViewModel => (int) ViewHolderType.IncomingMessage,
            OutgoingMessageViewModel => (int) ViewHolderType.OutgoingMessage,
            DateItemViewModel => (int) ViewHolderType.DateItem,
            StatusItemViewModel => (int) ViewHolderType.StatusItem,
            _ => throw new ArgumentException($"Unknown data type {ViewModel.ItemViewModels[position].GetType()} at positon {position}", nameof(position)),
        };
    }

    private CachingViewHolder CreateViewHolder(ViewGroup parent, int type)
    {
        var viewHolderType = (ViewHolderType) type;
        return viewHolderType switch
        {
            ViewHolderType.IncomingMessage => new CachingViewHolder(new IncomingMessageView(Context!)),
            ViewHolderType.OutgoingMessage =>
                new CachingViewHolder(new MessageView(Context!, MessageView.Alignment.Right)),
            ViewHolderType.DateItem => new CachingViewHolder(new DateView(Context!)),
            ViewHolderType.StatusItem => new CachingViewHolder(new StatusView(Context!)),
            _ => throw new ArgumentException($"Unknown message type {viewHolderType}", nameof(type)),
        };
    }

    /// <summary>
    /// Each case also checks the holder's view type, so a view model never binds to the wrong view.
    /// A mismatch throws InvalidDataException. Message views register their subscriptions in the
    /// disposables passed in.
    /// </summary>
    private void BindMessageViewHolder(CachingViewHolder viewHolder, BaseSupportChatItemViewModel viewModel, int position,
        ICollection<IDisposable> disposables)
    {
        switch (viewModel)
        {
            case IncomingMessageViewModel incomingMessageViewModel when viewHolder.ItemView is IncomingMessageView incomingMessageView:
                incomingMessageView.Bind(incomingMessageViewModel, disposables);
                break;
                
            case OutgoingMessageViewModel outgoingMessageViewModel when viewHolder.ItemView is MessageView outgoingMessageView:
                outgoingMessageView.Bind(outgoingMessageViewModel, disposables);
                break;
            
            case DateItemViewModel dateItemViewModel when viewHolder.ItemView is DateView dateView:
                dateView.DateTextView.Text = dateItemViewModel.DateText;
                break;

            case StatusItemViewModel statusItemViewModel when viewHolder.ItemView is StatusView statusView:
                statusView.StatusTextView.Text = statusItemViewModel.Status;
                break;
                
            default:
                throw new InvalidDataException(
                    $"can't bind {viewModel.GetType()} to {viewHolder.ItemView.GetType()}");
        }
    }

    private void BindMacroViewHolder(CachingViewHolder viewHolder, MacroItemViewModel viewModel, int position,
        CompositeDisposable disposables)
    {
        var label = viewHolder.RequireCachedView<TextView>(Resource.Id.button_text);
        label.Text = viewModel.MacroText;

        // The click binding goes into the per-bind disposables, so it lives only as long as this
        // binding of the holder. It passes the tapped item to MacroSelectedCommand.
        new EBinding
        {
            { viewHolder.ItemView, nameof(viewHolder.ItemView.Click), () => ViewModel.MacroSelectedCommand.Trigger(viewModel) },
        }
            .AddTo(disposables);
    }

    private void Bind()
    {
        // Keeps the end icon in step with SendButtonEnabled for the view's lifetime.
        _chatInputLayout.Setup(Context!, ViewModel).AutoDisposeOnDestroy(ViewLifecycleOwner);
        ViewModel.OpenResendCommand.SafeSubscribe(NavigateToResend, ViewLifecycleOwner);
        ViewModel.OpenFileSendErrorCommand.SafeSubscribe(NavigateToFileUpload, ViewLifecycleOwner);
        ViewModel.NavigateToFeedbackCommand.SafeSubscribe(NavigateToFeedback, ViewLifecycleOwner);

        // Any change to the macro collection hides the keyboard.
        ViewModel.MacroItemViewModels.SafeSubscribeToCollectionChanged(
            _ => View!.HideKeyboard(Activity!),
            ViewLifecycleOwner);

        _chatInputLayout.EditText!.Hint = ViewModel.MessagePlaceholder;

        // Shows one of the three layouts, starting with Default.
        var visibilitySwitch = new VisibilitySwitch<SupportChatViewModel.VisualState>(SupportChatViewModel.VisualState.Default)
        {
            {SupportChatViewModel.VisualState.Default, _defaultLayout},
            {SupportChatViewModel.VisualState.Error, _errorLayout},
            {SupportChatViewModel.VisualState.Progress, _progressLayout}
        };

        // Switches layouts whenever ViewModel.State changes and links the input text with
        // ViewModel.Message.
        new EBinding
        {
            { () => visibilitySwitch.SwitchState(ViewModel.State) },
            EqualityFlag.ContentEquality,
            { () => _chatInputLayout.EditText!.Text == ViewModel.Message },
        }.AutoDisposeOnDestroy(ViewLifecycleOwner);

        // Scrolls to the bottom only when the fragment view gets shorter. For example, 1800 to
        // 1100 scrolls and 1100 to 1800 does not. The handler is detached when the view is
        // destroyed.
        Activity!.Window!.DecorView.ViewTreeObserver!.GlobalLayout += new DisposableDelegate<EventHandler>((_, _) =>
        {
            var newHeight = View!.Height;
            if (_lastViewHeight > newHeight)
            {
                ScrollToBottom();
            }

            _lastViewHeight = newHeight;
        },
            d => Activity!.Window!.DecorView.ViewTreeObserver!.GlobalLayout -= d).AutoDisposeOnDestroy(ViewLifecycleOwner);

        // One icon serves two roles: it sends when sending is enabled. Otherwise it opens the
        // attach popup anchored to the icon, with the fragment view used for measuring.
        _chatInputLayout.SetEndIconOnClickListener(new ViewOnClickListener(view =>
        {
            if (ViewModel.SendButtonEnabled)
            {
                ViewModel.SendCommand.Trigger();
            }
            else
            {
                AttachButtonPopupWindow.Show(ViewModel, View!, view);
            }
        }));

        // Each scroll view layout change checks whether the scroll range moved.
        _scrollView.LayoutChange += new DisposableDelegate<EventHandler<View.LayoutChangeEventArgs>>(ScrollToBottom,
            eh => _scrollView.LayoutChange -= eh).AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    /// <summary>
    /// Scrolls only when the range differs from the last one scrolled to. For example, going from
    /// 2400 to 2600 scrolls and stores 2600, and a later layout still at 2600 does nothing.
    /// </summary>
    private void ScrollToBottom(object? sender, View.LayoutChangeEventArgs args)
    {
        var updatedScrollPosition = ScrollRange;
        if (_previousLayoutHeight != updatedScrollPosition)
        {
            ScrollToBottom();
        }
    }

    private void ScrollToBottom()
    {
        // Stored before scrolling so the layout handler can compare against it on the next change.
        _previousLayoutHeight = ScrollRange;
        _scrollView.ScrollTo(0, _previousLayoutHeight);
    }

    /// <summary>
    /// Takes the larger of the macro list's bottom edge and the content range. For example, a
    /// bottom of 1500 and a range of 2000 gives 2000.
    /// </summary>
    private int ScrollRange => Math.Max(_macroRecyclerView.Bottom, _scrollView.ComputeVerticalScrollRange());

    /// <summary>
    /// Builds the sheet through the activity's fragment factory, passes the parameter as its
    /// arguments and shows it with no tag.
    /// </summary>
    private void NavigateToResend(SupportChatSendErrorViewModel.Parameter parameter)
    {
        var fragmentManager = RequireActivity().SupportFragmentManager;
        var sheet = fragmentManager.FragmentFactory!.Instantiate<SupportChatSendErrorFragment>();
        sheet.Arguments = parameter.ToNavBundle();
        sheet.Show(fragmentManager, null);
    }
    
    private void NavigateToFileUpload(BrokerToken parameter)
    {
        // Started without awaiting, so the command handler returns at once.
        ShowAsync<SupportChatSendFileFragment, BrokerToken>(parameter).SafeFireAndForget();
    }

    private void NavigateToFeedback(DynamicFeedbackViewModel.Parameter parameter)
    {
        NavigateTo<DynamicFeedback.DynamicFeedbackFragment, DynamicFeedbackViewModel.Parameter>(parameter);
    }

    [Register("Lanmerio.Android.SupportChat.ChatInputLayout")]
    internal class ChatInputLayout : TextInputLayout
    {
        public ChatInputLayout(global::Android.Content.Context context, IAttributeSet? attrs) : base(context, attrs)
        {
        }

        public ChatInputLayout(global::Android.Content.Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        /// <summary>
        /// Loads both icons once and throws if either is missing. The returned binding swaps the
        /// end icon whenever SendButtonEnabled changes, matching the click handler set in Bind.
        /// </summary>
        public IDisposable Setup(global::Android.Content.Context context, SupportChatViewModel vm)
        {
            var sendMessageDrawable = context.GetDrawable(Resource.Drawable.ic_send_message) ?? throw new NullReferenceException("ic_send_message");
            var attachClipDrawable = context.GetDrawable(Resource.Drawable.ic_attach_clip) ?? throw new NullReferenceException("ic_attach_clip");
            return new EBind.EBinding { { () => EndIconDrawable == (vm.SendButtonEnabled ? sendMessageDrawable : attachClipDrawable) } };
        }
    }

    private enum MenuItemId
    {
        Gallery = 0,
        Photo = 1,
        File = 2,
    }

    /// <summary>
    /// Integer values returned by GetViewHolderType and cast back in CreateViewHolder.
    /// </summary>
    private enum ViewHolderType
    {
        IncomingMessage = 0,
        OutgoingMessage = 1,
        DateItem = 2,
        StatusItem = 3
    }
}
