/*
 * A wait-list banner that shows a product's count, name and animated image from a
 * WaitListNotificationBanner, and lets the user close it or open it. Bind does nothing for a null
 * banner. Otherwise Setup builds one binding and hands its lifetime to the given lifecycle owner.
 * Closing and tapping both set the model's Visible to false; tapping first runs
 * OnNotificationClicked.
 */
using System.Linq.Expressions;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Home;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using Android.Util;
using Android.Widget;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Android.Controls
{
    public class WaitListNotificationBannerView : ConstraintLayout
    {
        readonly TextView _productCount;
        readonly TextView _productName;
        readonly ImageView _productIcon;
        readonly ImageView _closeButton;

        /// <summary>
        /// All four child views are required, and a missing one throws at construction.
        /// </summary>
        public WaitListNotificationBannerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var rootView = Inflate(context, Resource.Layout.wait_list_banner_layout, this);

            if (rootView?.FindViewById<TextView>(Resource.Id.waitlist_banner_product_count) is not { } productCount)
                throw new Resources.NotFoundException();
            _productCount = productCount;

            if (rootView?.FindViewById<TextView>(Resource.Id.waitlist_banner_product_name) is not { } productName)
                throw new Resources.NotFoundException();
            _productName = productName;
            
            if (rootView?.FindViewById<ImageView>(Resource.Id.waitlist_banner_image) is not { } productIcon)
                throw new Resources.NotFoundException();
            _productIcon = productIcon;
            
            if (rootView?.FindViewById<ImageView>(Resource.Id.close_button) is not { } closeButton)
                throw new Resources.NotFoundException();
            _closeButton = closeButton;
        }
        
        public void Bind(WaitListNotificationBanner banner, ILifecycleOwner lifeCycleOwner)
        {
            if (banner == null) return;
            Setup(banner, lifeCycleOwner);
        }
        
        void Setup(WaitListNotificationBanner banner,  ILifecycleOwner lifeCycleOwner)
        {
            EBind.EBinding binding = new();

            // Expression bindings push the model's count, image URL and name into the views.
            binding.Add(() => _productCount.Text == banner.ProductCount);
            binding.Add(() => _productIcon.FromUrlAnimated(banner.ImageUrl));
            binding.Add(() => _productName.Text == banner.ProductName);
            
            // The close button only sets the model flag; nothing here hides the view directly.
            binding.Add(_closeButton, nameof(Click), () => banner.Visible = false);
            // The callback runs before Visible is cleared, so a handler still sees the banner as
            // visible.
            binding.Add(this, nameof(Click), () => { banner.OnNotificationClicked?.Invoke(); banner.Visible = false; });
            // The binding is not returned, so its disposal rests on lifeCycleOwner alone.
            binding.AutoDisposeOnDestroy(lifeCycleOwner);
        }
    }
}
