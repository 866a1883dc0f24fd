/*
 * Shows the checkout points message for the no-points case. Each constructor that takes a Context
 * inflates the layout into this widget and keeps its title TextView. The IntPtr/JniHandleOwnership
 * constructor does not call Initialize, so _titleText stays null on that path. Setup must run
 * after inflation. It binds the view model's NoPointsText to the title as linked text, and the
 * binding is disposed when the lifecycle owner is destroyed.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using Android.Views;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Android.Base.WidgetBases;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Extensions;
using DryIoc.ImTools;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using EBind;
using AndroidX.Core.Text;
using Lanmerio.Android.Common.UiExtensions;

namespace Lanmerio.Android.Ecom.Cart.CheckoutAccordionViews
{
    public class PointsViewNoPoints : ConstraintLayoutWidgetBase
    {
        private TextView _titleText = null;

        public PointsViewNoPoints(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public PointsViewNoPoints(Context context) : base(context)
        {
            Initialize(context);
        }

        public PointsViewNoPoints(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public PointsViewNoPoints(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize(context);
        }

        public PointsViewNoPoints(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            var resourceId = Resource.Layout.CheckoutItem_Points_NoPoints;
            // Passing this as the root attaches the inflated children to this widget; the returned
            // view is then searched for the title.
            var view = Inflate(context, resourceId, this);

            _titleText = view.FindViewById<TextView>(Resource.Id.item_points_no_points_title);

        }

        public void Setup(CheckoutViewModel viewModel, ILifecycleOwner viewLifecycleOwner)
        {
            // The entry is a call rather than an equality, so EBind runs SetLinkedText with the
            // current NoPointsText instead of assigning a property.
            EBinding binding = new()
            {
                () => SetLinkedText(viewModel.NoPointsText)
            };
            // The binding's lifetime follows the given lifecycle owner, not this widget.
            binding.AutoDisposeOnDestroy(viewLifecycleOwner);
        }

        private void SetLinkedText(Lanmerio.Common.Common.LinkedText linkedText)
        {
            _titleText.AddLinkedText(linkedText);
            // The red link colour is applied again each time the linked text is set, after
            // AddLinkedText has run.
            _titleText.SetLinkTextColor(Color.Red);
        }
    }
}
