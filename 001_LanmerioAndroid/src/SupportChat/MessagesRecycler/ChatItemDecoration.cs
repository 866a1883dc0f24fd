/*
 * Sets vertical spacing between chat rows by looking up each row's item view model and the one
 * before it in the view model's list. Message rows get 4dp above, or 16dp where the sender side
 * switches between incoming and outgoing. Date and status rows get 24dp above and below. Rows that
 * do not implement IChatContentView get 4dp on top and left.
 */
using System.Linq;
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.SupportChat.Views;
using Lanmerio.Common.SupportChat;
using Lanmerio.Common.SupportChat.ItemViewModels;

namespace Lanmerio.Android.SupportChat.MessagesRecycler;

internal class ChatItemDecoration : RecyclerView.ItemDecoration
{
    private readonly SupportChatViewModel _viewModel;

    public ChatItemDecoration(SupportChatViewModel viewModel)
    {
        _viewModel = viewModel;
    }

    public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
    {
        base.GetItemOffsets(outRect, view, parent, state);
        if (view is IChatContentView)
        {
            var position = parent.GetChildAdapterPosition(view);
            // ElementAtOrDefault returns null for an index outside the list, such as -1 before the
            // first row, so row 0 never matches the side-switch arms.
            var itemViewModel = _viewModel.ItemViewModels.ElementAtOrDefault(position);
            var prevItemViewModel = _viewModel.ItemViewModels.ElementAtOrDefault(position - 1);
            // Arms are tried in order, so the side-switch checks come before the general message
            // arm. A null or unmatched item keeps the offset left by the base call.
            outRect.Top = itemViewModel switch
            {
                IncomingMessageViewModel when prevItemViewModel is OutgoingMessageViewModel => Converter.DpToPx(16),
                OutgoingMessageViewModel when prevItemViewModel is IncomingMessageViewModel => Converter.DpToPx(16),
                BaseMessageViewModel => Converter.DpToPx(4),
                DateItemViewModel => Converter.DpToPx(24),
                StatusItemViewModel => Converter.DpToPx(24),
                _ => outRect.Top
            };
            if (itemViewModel is DateItemViewModel or StatusItemViewModel)
            {
                outRect.Bottom = Converter.DpToPx(24);
            }
        }
        else
        {
            outRect.Top = Converter.DpToPx(4);
            outRect.Left = Converter.DpToPx(4);
        }
    }
}
