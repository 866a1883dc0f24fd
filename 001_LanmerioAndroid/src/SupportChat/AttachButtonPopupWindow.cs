/*
 * Shows a small popup with three attach options (gallery, photo or video, file) and turns a tap on
 * any of them into the matching view model command. The static Show method inflates the layout and
 * measures it within the root view's size. It then builds the window at that measured size and
 * drops it down beside the anchor view. The constructor fills the labels and binds the three
 * clicks into one CompositeDisposable. Dismissing the window disposes that set, so the bindings
 * live exactly as long as the popup is open.
 */
using System;
using System.Reactive.Disposables;
using Android.Content.Res;
using Android.Widget;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.SupportChat;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Android.SupportChat;

internal sealed class AttachButtonPopupWindow : PopupWindow
{
    /// <summary>
    /// Supplies the label texts and the three commands the menu items trigger.
    /// </summary>
    private readonly SupportChatViewModel _viewModel;
    /// <summary>
    /// Holds the click bindings; disposed once in OnDismissEvent.
    /// </summary>
    private readonly CompositeDisposable _disposables = new();
    public AttachButtonPopupWindow(SupportChatViewModel viewModel, global::Android.Views.View contentView, int width, int height) : base(contentView, width, height)
    {
        _viewModel = viewModel;
        // Focusable and OutsideTouchable let a back press or a touch outside the popup close it.
        Focusable = true;
        OutsideTouchable = true;
        Touchable = true;
        SetBackgroundDrawable(new global::Android.Graphics.Drawables.ColorDrawable(global::Android.Graphics.Color.Transparent));
        DismissEvent += OnDismissEvent;

        // RequireView is used for every item, so a layout missing one of these ids fails here
        // instead of leaving a dead button.
        var galleryItem = contentView.RequireView<global::Android.Views.ViewGroup>(Resource.Id.gallery_item);
        var galleryLabel = contentView.RequireView<TextView>(Resource.Id.gallery_label);
        var takePhotoItem = contentView.RequireView<global::Android.Views.ViewGroup>(Resource.Id.take_photo_item);
        var takePhotoLabelLabel = contentView.RequireView<TextView>(Resource.Id.take_photo_label);
        var fileItem = contentView.RequireView<global::Android.Views.ViewGroup>(Resource.Id.file_item);
        var fileLabel = contentView.RequireView<TextView>(Resource.Id.file_label);

        galleryLabel.Text = _viewModel.SelectFromGalleryText;
        takePhotoLabelLabel.Text = _viewModel.TakePhoteOrVideoText;
        fileLabel.Text = _viewModel.SelectFileText;

        new EBind.EBinding
        {
            {galleryItem, nameof(galleryItem.Click), () => TriggerAndDimiss(_viewModel.SelectFromGalleryCommand)},
            {takePhotoItem, nameof(takePhotoItem.Click), () => TriggerAndDimiss(_viewModel.TakePhotoOrVideoCommand)},
            {fileItem, nameof(fileItem.Click), () => TriggerAndDimiss(_viewModel.SelectFileCommand)},
        }
            .AddTo(_disposables);
    }

    /// <summary>
    /// Triggers the command first and then closes the window; closing leads to OnDismissEvent,
    /// which disposes the bindings that called this method.
    /// </summary>
    private void TriggerAndDimiss(Lanmerio.Common.Common.Binding.UICommand command)
    {
        command.Trigger();
        Dismiss();
    }

    private void OnDismissEvent(object? sender, EventArgs e)
    {
        _disposables.Dispose();
    }

    public static void Show(SupportChatViewModel viewModel, global::Android.Views.View rootView,
        global::Android.Views.View atTopOf)
    {
        // Inflated with no parent and attachToRoot false, because the PopupWindow owns the view
        // rather than any layout in the hierarchy.
        var contentView = global::Android.Views.LayoutInflater.From(rootView.Context)
            .Inflate(Resource.Layout.popup_support_chat_attach_media, default(global::Android.Views.ViewGroup),
                false)!;

        // Call this method to measure size of your View
        contentView.Measure(global::Android.Views.View.MeasureSpec.MakeMeasureSpec(rootView.Width,
                global::Android.Views.MeasureSpecMode.AtMost),
            global::Android.Views.View.MeasureSpec.MakeMeasureSpec(rootView.Height,
                global::Android.Views.MeasureSpecMode.AtMost));

        // Offsets are derived from the anchor: for a 120x80 anchor the x offset is -60, and the y
        // offset is 40 on API 24 and later or -40 below it, with right gravity.
        new AttachButtonPopupWindow(viewModel, contentView, contentView.MeasuredWidth,
                contentView.MeasuredHeight)
            .ShowAsDropDown(
                atTopOf,
                -atTopOf.Width / 2,
                atTopOf.Height / (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.N
                    ? 2
                    : -2),
                global::Android.Views.GravityFlags.Right);
    }
}
