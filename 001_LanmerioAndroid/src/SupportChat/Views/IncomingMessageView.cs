/*
 * A chat row for an operator message that inflates the incoming-message layout and places a
 * left-aligned MessageView inside its card. The header, avatar and bubble corners are set from the
 * message's position in a run of consecutive messages. Bind fills the MessageView, recolours its
 * background for received messages, hides the error icon, and then applies the layout through an
 * EBinding added to the caller's disposables.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.SupportChat.ItemViewModels;
using EBind;

using View = Android.Views.View;
using ViewGroup = Android.Views.ViewGroup;

namespace Lanmerio.Android.SupportChat.Views
{
	public sealed class IncomingMessageView : ConstraintLayout, IChatContentView
	{
		public const int IconMargin = 8;
		public const int IconSize = 40;//dp

		readonly TextView _headerView;
		readonly ImageView _icon;
		readonly View _avatarImageContainer;

		public MessageView MessageView { get; }

		public IncomingMessageView(Context context) : base(context)
		{
			// Inflate returns the root it attached to; a null result becomes an exception.
			var view = Inflate(context, Resource.Layout.view_incoming_message_row, this) ?? throw new InvalidOperationException("can't inflate layout");
			LayoutParameters = new ViewGroup.LayoutParams(-1, -2);

			_avatarImageContainer = view.RequireView<View>(Resource.Id.avatarImageContainer);
			_icon = view.RequireView<ImageView>(Resource.Id.iconImageView);
			_headerView = view.RequireView<TextView>(Resource.Id.HeaderTextView);
			var messageViewContainer = view.RequireView<CardView>(Resource.Id.card_view);
			MessageView = new MessageView(context, MessageView.Alignment.Left);
			var oldLayoutParams = MessageView.LayoutParameters;
			// The card is a FrameLayout, so the view's width and height are carried over into
			// FrameLayout.LayoutParams before it is added.
			MessageView.LayoutParameters = new FrameLayout.LayoutParams(oldLayoutParams.Width, oldLayoutParams.Height);
			messageViewContainer.AddView(MessageView);
		}

		public void SetMessageLayout(MessageLayoutType layout, IncomingMessageViewModel message)
		{
			_headerView.Text = message.OperatorName;
			// The operator name shows only for a single message or the first one of a run.
			_headerView.Visibility = (layout == MessageLayoutType.Single || layout == MessageLayoutType.First).ToVisibility();

			// The avatar shows for a single message or the last one of a run; other rows make it
			// Invisible rather than Gone, so the bubbles keep the same indent.
			if (layout == MessageLayoutType.Single || layout == MessageLayoutType.Last)
			{
				_avatarImageContainer.Visibility = ViewStates.Visible;
				// The value "Default" selects the bundled operator avatar, and any other value is
				// loaded as a URL.
				if (message.OperatorImageUrl == "Default")
				{
					_icon.SetImageDrawable(ContextCompat.GetDrawable(Context!, Resource.Drawable.chat_avatar_operator));
				}
				else
				{
					_icon.FromUrl(message.OperatorImageUrl);
				}
			}
			else
			{
				_avatarImageContainer.Visibility = ViewStates.Invisible;
			}

			// Each position gets its own corner set, with Single sharing First's; any other layout
			// value throws.
			switch (layout)
			{
				case MessageLayoutType.Single:
				case MessageLayoutType.First:
					MessageView.SetCornersRounded(true, true, true, false);
					break;
				case MessageLayoutType.Middle:
					MessageView.SetCornersRounded(false, true, true, false);
					break;
				case MessageLayoutType.Last:
					MessageView.SetCornersRounded(false, true, true, true);
					break;
				default: throw new NotImplementedException();
			}
		}

		public void Bind(IncomingMessageViewModel message, ICollection<IDisposable> disposables)
		{
			MessageView.Bind(message);

			// Mutate gives this view its own drawable state, so setting the received colour does
			// not change other views that share the same background resource.
			GradientDrawable background = (GradientDrawable)MessageView.MessageBackground.Mutate();
			background.SetColor(MessageView.ReceivedMessageBackgroundArgbColor);
			MessageView.MessageBackground = background;

			// Incoming messages never show the send-error icon.
			MessageView.ErrorImageView.Visibility = ViewStates.Gone;

			// The binding is owned by disposables, so disposing that collection ends it.
			new EBinding()
				.Add(() => SetMessageLayout(message.Layout, message))
				.AddTo(disposables);
		}
	}
}
