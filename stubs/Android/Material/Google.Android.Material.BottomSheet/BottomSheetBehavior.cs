// Stand-in for the Android host (Material Components: com.google.android.material.bottomsheet
// .BottomSheetBehavior), the behaviour that lets a view slide up from the bottom. There is no finger to
// drag it: it keeps its state and settings, and each state change goes to the bottom-sheet callbacks.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.CoordinatorLayout.Widget;

namespace Google.Android.Material.BottomSheet
{
    [Register("com/google/android/material/bottomsheet/BottomSheetBehavior")]
    public class BottomSheetBehavior : CoordinatorLayout.Behavior
    {
        public const int StateDragging = 1;
        public const int StateSettling = 2;
        public const int StateExpanded = 3;
        public const int StateCollapsed = 4;
        public const int StateHidden = 5;
        public const int StateHalfExpanded = 6;

        private static readonly ConditionalWeakTable<View, BottomSheetBehavior> Behaviors = new ConditionalWeakTable<View, BottomSheetBehavior>();

        private readonly List<BottomSheetCallback> _callbacks = new List<BottomSheetCallback>();
        private View _view;
        private int _state = StateCollapsed;

        public BottomSheetBehavior()
        {
        }

        public BottomSheetBehavior(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected BottomSheetBehavior(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The behaviour of a bottom-sheet view (its CoordinatorLayout params' behaviour, made on first use).</summary>
        public static BottomSheetBehavior From(View view)
        {
            // Material throws IllegalArgumentException when the view is not in a CoordinatorLayout
            // or has another behaviour; this stub attaches a new one instead, or keeps one per
            // view in a weak table.
            if (view.LayoutParameters is CoordinatorLayout.LayoutParams coordinatorParams)
            {
                if (coordinatorParams.Behavior is not BottomSheetBehavior)
                    coordinatorParams.Behavior = new BottomSheetBehavior();
                var behavior = (BottomSheetBehavior)coordinatorParams.Behavior;
                behavior._view = view;
                return behavior;
            }
            var own = Behaviors.GetValue(view, _ => new BottomSheetBehavior());
            own._view = view;
            return own;
        }

        public int State
        {
            get => _state;
            // Material throws on StateDragging and StateSettling, ignores StateHidden unless
            // Hideable, and settles into a new state while calling OnSlide; this stub jumps at
            // once and never calls OnSlide.
            set
            {
                if (_state == value)
                    return;
                _state = value;
                foreach (var callback in _callbacks.ToArray())
                    callback.OnStateChanged(_view, value);
            }
        }

        public bool Hideable { get; set; }

        public float HalfExpandedRatio { get; set; } = 0.5f;

        public void AddBottomSheetCallback(BottomSheetCallback callback)
        {
            if (!_callbacks.Contains(callback))
                _callbacks.Add(callback);
        }

        public void RemoveBottomSheetCallback(BottomSheetCallback callback) => _callbacks.Remove(callback);

        [Register("com/google/android/material/bottomsheet/BottomSheetBehavior$BottomSheetCallback")]
        public abstract class BottomSheetCallback : Java.Lang.Object
        {
            protected BottomSheetCallback()
            {
            }

            protected BottomSheetCallback(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public abstract void OnSlide(View bottomSheet, float slideOffset);

            public abstract void OnStateChanged(View bottomSheet, int newState);
        }
    }
}
