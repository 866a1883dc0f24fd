/*
 * Shows zero, one or two order photos in a shared layout and reports taps by image index.
 * FindAllViewsById looks up the views and hides both inner layouts. Setup then shows the
 * single-image card or the two-image row, loads the URLs and binds clicks. Setup only makes views
 * visible, so it relies on FindAllViewsById having run first on the same view.
 */
using Android.Content;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.UiExtensions;
using Lanmerio.Android.Extensions;
using CSharpFunctionalExtensions;
using System;
using System.Linq;
using System.Reactive.Disposables;

namespace Lanmerio.Android.Profile.Orders;

public class OneTwoImages
{
    FrameLayout _oneTwoImagesLayout;
    ImageView _oneImage;
    LinearLayout _twoImagesLayout;
    ImageView _firstImage;
    ImageView _secondImage;
    CardView _oneImageCardView;

    /// <summary>
    /// This resets the state: the container is visible and both the one-image and two-image layouts
    /// are hidden until Setup picks one.
    /// </summary>
    public void FindAllViewsById(global::Android.Views.View view)
    {
        _oneTwoImagesLayout = view.FindViewById<FrameLayout>(Resource.Id.oneTwoImagesLayout);
        _oneImageCardView = view.FindViewById<CardView>(Resource.Id.oneImageCardView);
        _oneImage = view.FindViewById<ImageView>(Resource.Id.one_image);
        _twoImagesLayout = view.FindViewById<LinearLayout>(Resource.Id.twoImagesLayout);
        _firstImage = view.FindViewById<ImageView>(Resource.Id.firstImage);
        _secondImage = view.FindViewById<ImageView>(Resource.Id.secondImage);
        _oneTwoImagesLayout.Visibility = global::Android.Views.ViewStates.Visible;
        _oneImageCardView.Visibility = global::Android.Views.ViewStates.Gone;
        _twoImagesLayout.Visibility = global::Android.Views.ViewStates.Gone;
    }

    public void Setup(string[] imageUrls, ILifecycleOwner lifecycleOwner, Action<int> onImageClicked)
    {
        // The whole container is hidden when there are no URLs or every URL is blank. For example,
        // { "", " " } counts as empty.
        if (imageUrls.Length == 0 || imageUrls.All(x => string.IsNullOrWhiteSpace(x)))
        {
            _oneTwoImagesLayout.Visibility = global::Android.Views.ViewStates.Gone;
        }
        else
        {
            _oneTwoImagesLayout.Visibility = global::Android.Views.ViewStates.Visible;
        }

        // Only counts of exactly one or two get an inner layout. For any other count, the
        // container's visibility is the only change.
        if (imageUrls.Length == 1)
        {
            _oneImageCardView.Visibility = global::Android.Views.ViewStates.Visible;

            _oneImage.FromUrl(imageUrls.First(), false);

            // The click bindings are disposed when the given lifecycle owner is destroyed.
            new EBind.EBinding()
                .Add(_oneImage, nameof(_oneImage.Click), () => onImageClicked(0))
                .AutoDisposeOnDestroy(lifecycleOwner);
        }

        if (imageUrls.Length == 2)
        {
            _twoImagesLayout.Visibility = global::Android.Views.ViewStates.Visible;

            _firstImage.FromUrl(imageUrls.First(), false);
            // With two URLs, Last() is the second one, and a tap on it reports index 1.
            _secondImage.FromUrl(imageUrls.Last(), false);

            new EBind.EBinding()
                .Add(_firstImage, nameof(_firstImage.Click), () => onImageClicked(0))
                .Add(_secondImage, nameof(_secondImage.Click), () => onImageClicked(1))
                .AutoDisposeOnDestroy(lifecycleOwner);
        }
    }
}
