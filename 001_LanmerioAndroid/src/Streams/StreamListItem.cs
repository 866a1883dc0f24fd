/*
 * Provides the two row views of the stream list: a block title row and a stream banner row. The
 * banner's image is loaded from a URL, and clicks on it go to the list view model. Each row
 * inflates its layout into itself in the constructor.
 */
using Android.Content;
using Android.Widget;
using Lanmerio.Android.Base.WidgetBases;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Streams;
using static Android.Views.View;

namespace Lanmerio.Android.Streams;

public class BlockTitleListItem: ConstraintLayoutWidgetBase
{
    public BlockTitleListItem(Context context, StreamItemViewModel itemViewModel) : base(context)
    {
        // The title is set once at construction; later changes to the item model do not update it.
        Inflate(context, Resource.Layout.StreamBlockTitleItem, this)
            .FindViewById<TextView>(Resource.Id.tvBlockTitle).Text = itemViewModel.BlockTitle;
    }
}

public class StreamListItem : ConstraintLayoutWidgetBase
{
    /// <summary>
    /// Holds the image click binding for the lifetime of the row.
    /// </summary>
    private readonly EBind.EBinding _bindings;

    public StreamListItem(
        Context context,
        StreamItemViewModel streamItemViewModel,
        StreamListViewModel streamListViewModel)
                : base(context)
    {
        var view = Inflate(context, Resource.Layout.StreamListItem, this);
        var image = view.FindViewById<ImageView>(Resource.Id.streamImage);
        image.FromUrl(streamItemViewModel.ImageUrl);
        _bindings = new EBind.EBinding
        {
            { image, nameof(Button.Click),() =>
                {
                    // Passes this row's own item so the list view model knows which stream was
                    // tapped.
                    streamListViewModel.OnStreamClicked(streamItemViewModel);
                } }
        };
    }
}
