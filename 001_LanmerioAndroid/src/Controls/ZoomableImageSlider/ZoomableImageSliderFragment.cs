/*
 * A full-screen pager of zoomable photos with a dot indicator. It opens on a chosen page and
 * closes on a downward drag while the photo is not zoomed in. The caller fills ImageItemViewModels
 * and sets CurrentIndex before the view is created, because OnViewCreated reads both to build the
 * adapter, select the start page and size the indicator. Each page gets its own double-tap
 * listener, which toggles between minimum and maximum zoom at the tapped point.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using AndroidX.ViewPager2.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Common;
using Lanmerio.Common.Controls.ZoomableImageSlider;
using Lanmerio.Common.Extensions;
using ImageViews.Photo;
using Me.Relex.CircleIndicatorLib;
using Math = System.Math;

namespace Lanmerio.Android.Controls.ZoomableImageSlider
{
    internal class ZoomableImageSliderFragment : BaseBottomSheetDialogFragment<ZoomableImageSliderViewModel>
    {
        /// <summary>
        /// Start page, read once in OnViewCreated; it is not updated as the user pages.
        /// </summary>
        public int CurrentIndex;
        protected override int LayoutId => Resource.Layout.zoomable_image_slider_layout;
        public override int Theme => Resource.Style.AppTheme_DarkBackground_FullScreenDialogStyle;
        public readonly List<ImageItemViewModel> ImageItemViewModels = new();

        public ZoomableImageSliderFragment(Func<Fragment, ZoomableImageSliderViewModel> newViewModel) : base(newViewModel)
        {
        }

        protected override bool FullScreen => true;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var pager = view.FindViewById<ViewPager2>(Resource.Id.zoomable_image_pager);
            var indicator = view.FindViewById<CircleIndicator>(Resource.Id.zoomable_image_indicator);

            pager.Adapter = new ObservableRecyclerAdapter<ImageItemViewModel, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.zoomable_image_item,
                DataSource = ImageItemViewModels,
                BindViewHolderDelegate = OnBindBanner,
            };
            // Passing false jumps straight to the page without a scroll animation.
            pager.SetCurrentItem(CurrentIndex, false);
            // Moves the indicator's highlighted dot whenever a new page is selected.
            pager.RegisterOnPageChangeCallback(new ViewPager2OnPageChangeCallback(pageSelected: indicator.AnimatePageSelected));
            indicator.CreateIndicators(ImageItemViewModels.Count, CurrentIndex);
        }

        void OnBindBanner(CachingViewHolder holder, ImageItemViewModel model, int position, CompositeDisposable disposable)
        {
            var image = holder.FindCachedView<PhotoView>(Resource.Id.image_view);
            image.FromUrl(model.ImageUrl, false);

            var doubleTapListener = new PhotoViewDoubleTapListener
            {
                PhotoView = image
            };

            image.SetOnDoubleTapListener(doubleTapListener);
            // The drag handler is added to the row's disposable, and disposing it removes the
            // handler from ViewDrag.
            image.Attacher.ViewDrag += new EBind.DisposableDelegate<EventHandler<ViewDragEventArgs>>((s, args) =>
            {
                var x = args.DeltaX;
                var y = args.DeltaY;

                // Above a scale of 1.0 a drag pans the photo, so it must not dismiss.
                if (image.Scale > 1.0f)
                    return;

                // Positive Y points down. DeltaX 3 with DeltaY 10 dismisses; DeltaY -10, or DeltaX
                // 12 with DeltaY 10, does not.
                if (y > Math.Abs(x))
                    Dismiss();
            }, h => image.Attacher.ViewDrag -= h).AddTo(disposable);
        }

        private class PhotoViewDoubleTapListener : Java.Lang.Object, GestureDetector.IOnDoubleTapListener
        {
            public PhotoView PhotoView { get; set; }
            private readonly TaskQueue _setScaleQueue = new();

            public bool OnDoubleTap(MotionEvent e)
            {
                // Not consumed here; the zoom toggle is done in OnDoubleTapEvent.
                return false;
            }

            public bool OnDoubleTapEvent(MotionEvent ev)
            {
                try
                {
                    var oldScale = PhotoView.Scale;
                    var x = ev.GetX();
                    var y = ev.GetY();

                    // Below MaximumScale the photo zooms in to MaximumScale; otherwise it zooms
                    // back out to MinimumScale. Both are centred on the tap point.
                    if (oldScale < PhotoView.MaximumScale)
                    {
                        // The tap coordinates are captured now, so the queued work does not read
                        // the MotionEvent after the delay.
                        _setScaleQueue.Enqueue(() => ChangeScaleAfterDelay(PhotoView.MaximumScale, x, y));
                    }
                    else
                    {
                        _setScaleQueue.Enqueue(() => ChangeScaleAfterDelay(PhotoView.MinimumScale, x, y));
                    }
                }
                catch (Exception)
                {
                    // ignored
                }

                return false;
            }

            public bool OnSingleTapConfirmed(MotionEvent e)
            {
                // Single taps are consumed.
                return true;
            }

            private async Task ChangeScaleAfterDelay(float targetScale, float x, float y)
            {
                // Waits 100 ms before animating to the target scale around the captured point.
                await Task.Delay(100);
                PhotoView.SetScale(targetScale, x, y, true);
            }
        }
    }
}
