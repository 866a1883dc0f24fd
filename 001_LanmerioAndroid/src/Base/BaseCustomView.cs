/*
 * Base compound view that inflates its layout into itself when it is built and later binds an
 * element view model. Each context constructor runs DoInit. DoInit inflates LayoutId, reads styled
 * attributes through LoadAttributes when both attrs and AttributeIds are present, and calls Init
 * outside the layout editor. Bind then stores the view model and a disposables collection before
 * calling DoBind, so subclasses can use both inside DoBind.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using Lanmerio.Common.Base;

namespace Lanmerio.Android.Base
{
    public abstract class BaseCustomView<TElementViewModel> : LinearLayout where TElementViewModel : ElementViewModel
    {
        protected abstract int LayoutId { get; }
        protected abstract void DoBind();
        protected virtual int[] AttributeIds { get; } = null;

        protected TElementViewModel ViewModel { get; private set; }
        protected ICollection<IDisposable> Disposables { get; private set; }
        protected Fragment ParentFragment { get; private set; }
        protected View View { get; private set; }
        
        /// <summary>
        /// DoInit is not called on this path, so nothing is inflated, View stays null and Init does
        /// not run.
        /// </summary>
        protected BaseCustomView(nint javaReference, global::Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer) { }

        public BaseCustomView(Context context) : base(context)
        {
            DoInit(context);
        }

        public BaseCustomView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            DoInit(context, attrs);
        }
        
        public BaseCustomView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            defStyleAttr)
        {
            DoInit(context, attrs);
        }

        public BaseCustomView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context,
            attrs, defStyleAttr, defStyleRes)
        {
            DoInit(context, attrs);
        }

        /// <summary>
        /// Runs from the base constructors, before any derived constructor body. Overrides of
        /// LayoutId, AttributeIds, LoadAttributes and Init must therefore not depend on fields a
        /// subclass sets in its own constructor.
        /// </summary>
        private void DoInit(Context context, IAttributeSet attrs = null)
        {
            View = Inflate(context, LayoutId, this);

            if (attrs != null && AttributeIds != null)
            {
                var typedArray = context.ObtainStyledAttributes(attrs, AttributeIds);
                LoadAttributes(typedArray);
                // The typed array is recycled right after LoadAttributes returns, so overrides
                // must copy the values they need rather than keep the array.
                typedArray.Recycle();
            }

            if (!IsInEditMode)
            {
                Init(context, attrs);
            }
        }

        protected virtual void Init(Context context, IAttributeSet attrs = null)
        {
        }

        protected virtual void LoadAttributes(TypedArray attributes)
        {
        }

        public virtual void Bind(TElementViewModel viewModel, ILifecycleOwner lifecycleOwner)
        {
            ViewModel = viewModel;
            Disposables = new CompositeDisposable();
            // This overload creates its own collection and hands it to AutoDisposeAllOnDestroy
            // with the lifecycle owner. The overload below uses the caller's collection and leaves
            // its disposal to the caller.
            Disposables.AutoDisposeAllOnDestroy(lifecycleOwner);
            DoBind();
        }
        /// <summary>
        /// A second Bind call replaces ViewModel and Disposables; it does not dispose the
        /// collection set by an earlier call.
        /// </summary>
        public virtual void Bind(TElementViewModel viewModel, ICollection<IDisposable> disposables)
        {
            ViewModel = viewModel;
            Disposables = disposables;
            DoBind();
        }

        public void SetParentFragment(Fragment parent)
        {
            ParentFragment = parent;
        }
    }
}
