/*
 * Shows a category's promotional banners as a swipeable pager with a page indicator, plus a title,
 * a description and underlined link text that all come from the first banner. The constructor
 * inflates the layout and wires an endless adapter into the pager once. SyncBanners then pushes
 * each new banner list into that adapter, resets the page and the indicator, and rebinds the link
 * tap to the click callback.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Lifecycle;
using AndroidX.ViewPager2.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.AdminTool;
using Me.Relex.CircleIndicatorLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanmerio.Android.Promotions;

public class BannersInCategory : FrameLayout
{
    /// <summary>
    /// Called with the first banner of the latest sync when its link text is tapped.
    /// </summary>
    private Action<SalesAndNewsItemViewModel> _bannerClick;
    /// <summary>
    /// Stays null until the first sync that has at least one banner.
    /// </summary>
    private EBind.EBinding? _linkBinding;
    
    private SliderView _sliderView;
    private TextView _salesAndNewsTitle;
    private TextView _salesAndNewsDescription;
    private TextView _salesAndNewsLinkTextView;

    public BannersInCategory(Context context, Action<SalesAndNewsItemViewModel> bannerClick) : base(context)
    {
        _bannerClick = bannerClick;
        Initialize(context);
    }

    private void Initialize(Context context, IAttributeSet? attrs = null, int defStyleAttr = 0, int defStyleRes = 0)
    {
        this.SetClipChildren(false);
        this.SetClipToPadding(false);

        // Passing this as root attaches the inflated layout to this FrameLayout, so the lookups
        // below search inside it, and each id is required to exist there.
        var view = Inflate(context, Resource.Layout.banners_in_category, this);

        _sliderView = view.RequireView<SliderView>(Resource.Id.sliderView);
        _salesAndNewsTitle = view.RequireView<TextView>(Resource.Id.salesAndNewsTitle);
        _salesAndNewsDescription = view.RequireView<TextView>(Resource.Id.salesAndNewsDescription);
        _salesAndNewsLinkTextView = view.RequireView<TextView>(Resource.Id.salesAndNewsLinkTextView);

        SetupBannerPager(_sliderView);
    }

    private void SetupBannerPager(SliderView slider)
    {
        var pager = slider.ViewPager;
        slider.RequestLayout();

        // The adapter is created only once, here; SyncBanners later swaps its DataSource and gets
        // it back from the pager with a cast.
        var salesAndNewsBannerAdapter = new EndlessRecyclerAdapter<SalesAndNewsItemViewModel>
        {
            CellLayoutId = Resource.Layout.top_banner_image_view,
            BindViewHolderDelegate = OnBindBanner,
            MinItemsForEndless = 3
        };

        // Keeps two pages on each side of the current one laid out, so neighbouring banners are
        // ready during a swipe.
        pager.OffscreenPageLimit = 2;
        // Adds a 20dp gap between pages as they move.
        pager.SetPageTransformer(new MarginPageTransformer(Converter.DpToPx(20)));
        
        pager.Adapter = salesAndNewsBannerAdapter;
        pager.RegisterOnPageChangeCallback(
            new ViewPager2OnPageChangeCallback(null, (position, positionOffset, _) =>
            {
                // Pager positions are adapter positions, so they go through RealPosition to give
                // the indicator an index into the banner list.
                var realPosition = salesAndNewsBannerAdapter.RealPosition(position);
                slider.Indicator.AnimatePageSelected(realPosition);
            }));
    }

    private void OnBindBanner(global::Lanmerio.Android.Base.CachingViewHolder holder, SalesAndNewsItemViewModel model,
        int position, System.Reactive.Disposables.CompositeDisposable disposable)
    {
        // Each page loads only its banner image from the model's URL; the texts come from the
        // first banner in SyncBanners.
        holder.RequireCachedView<ImageView>(Resource.Id.bannerImage).FromUrl(model.ImageUrl);
    }

    public void SyncBanners(IReadOnlyList<SalesAndNewsItemViewModel> newBanners,
        ILifecycleOwner lifecycleOwner)
    {
        // The sync is skipped when the slider view was never assigned.
        if (_sliderView is null)
            return;

        // For example, one banner shows the slider but hides the indicator, and two or more show
        // both. With none, the slider is hidden and the method returns before the texts, the link
        // binding or the adapter are touched.
        var hasBanners = newBanners.Count > 0;
        var hasMultipleBanners = newBanners.Count > 1;

        _sliderView.Visibility = Converter.BoolToVisible(hasBanners);

        if (!hasBanners)
        {
            return;
        }

        // The title, description and link all come from the first banner, not from the page being
        // shown, and each is set and made visible only when its text is non-blank.
        if (!string.IsNullOrWhiteSpace(newBanners[0].Name))
        {
            _salesAndNewsTitle.SetText(newBanners[0].Name, TextView.BufferType.Normal);
            _salesAndNewsTitle.Visibility = ViewStates.Visible;
        }

        if (!string.IsNullOrWhiteSpace(newBanners[0].Description))
        {
            _salesAndNewsDescription.SetText(newBanners[0].Description, TextView.BufferType.Normal);
            _salesAndNewsDescription.Visibility = ViewStates.Visible;
        }

        if (!string.IsNullOrWhiteSpace(newBanners[0].PromotionLinkText))
        {
            // The |= adds underlining and keeps the paint flags already on the view.
            _salesAndNewsLinkTextView.PaintFlags |= PaintFlags.UnderlineText;
            _salesAndNewsLinkTextView.SetText(newBanners[0].PromotionLinkText, TextView.BufferType.Normal);
            _salesAndNewsLinkTextView.Visibility = ViewStates.Visible;
        }

        // The previous click binding is released on every sync, so only the latest one handles
        // clicks; the current one lives until the owner is destroyed.
        _linkBinding?.Dispose();
        // The handler captures this call's list, so a tap always passes its first item, whatever
        // page is showing.
        _linkBinding = new EBind.EBinding
            {
                { _salesAndNewsLinkTextView, nameof(_salesAndNewsLinkTextView.Click),
                    () => { _bannerClick(newBanners[0]); } }
            };
        _linkBinding.AutoDisposeOnDestroy(lifecycleOwner);

        var pager = _sliderView.ViewPager;
        // The cast relies on the adapter assigned in SetupBannerPager.
        var adapter = (EndlessRecyclerAdapter<SalesAndNewsItemViewModel>)_sliderView.ViewPager.Adapter;
        adapter.DataSource = newBanners;
        // Jumps without animation to the adapter's first-item position, so each new list starts on
        // its first banner.
        pager.SetCurrentItem(adapter.FirstItemAdapterPosition, false);
        // пересчитываем высоту
        _sliderView.TouchListener.SetHeight(-2);

        var indicator = _sliderView.Indicator;
        indicator.Visibility = Converter.BoolToVisible(hasMultipleBanners);
        if (hasMultipleBanners)
        {
            // Creates one dot per banner, with the first selected to match the page set above.
            indicator.CreateIndicators(adapter.DataSource.Count, 0);
        }
    }
}
