/*
 * Shows one child view per accordion state. On the first SetState it scans its direct children
 * once, matches each child's id resource name against every state's EnumMember value prefixed with
 * an underscore, and stores each match in a state-to-view map. Each SetState then sets every
 * mapped view's visibility from whether its key equals the requested state, and records that
 * state.
 */
#nullable enable
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using static Lanmerio.Common.Controls.Accordion.AccordionElementState;
using AccordionElementState = Lanmerio.Common.Controls.Accordion.AccordionElementState;

namespace Lanmerio.Android.Controls.AccordionLayout
{
    [Register("lanmerio.AccordionElementLayout")]
    class AccordionElementLayout: LinearLayout
    {
        /// <summary>
        /// Set after the single scan, so children added later are never mapped.
        /// </summary>
        bool _isInitialized;

        private Dictionary<AccordionElementState, View> _stateViews = new Dictionary<AccordionElementState, View>();

        public AccordionElementState State { get; private set; }

        public AccordionElementLayout(Context context) : base(context)
        {
        }

        public AccordionElementLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AccordionElementLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public AccordionElementLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected AccordionElementLayout(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        void Initialize()
        {
            var children = Enumerable.Range(0, ChildCount)
                .Select(index => GetChildAt(index));
            foreach (var x in children)
            {
                // Children without an id (-1) are skipped and keep their visibility.
                if (x!.Id != -1)
                {
                    var key = Resources!.GetResourceName(x.Id)!;
                    var stateType = typeof(AccordionElementState);
                    var stateNames = Enum.GetNames(stateType);
                    foreach (var stateName in stateNames)
                    {
                        // Single throws if any member lacks exactly one EnumMemberAttribute.
                        var attribute = stateType.GetField(stateName)!.GetCustomAttributes(typeof(EnumMemberAttribute), true).Cast<EnumMemberAttribute>().Single();
                        // This is a case-insensitive substring test on the full resource name, so
                        // an id entry like body_X matches the member whose EnumMember value is X.
                        if (key.Contains("_" + attribute.Value ,StringComparison.OrdinalIgnoreCase))
                        {
                            _stateViews[(AccordionElementState)Enum.Parse(stateType, stateName)] = x;
                            // The first matching member in declaration order wins. If two children
                            // match one state, the later child replaces the earlier one.
                            break;
                        }
                    }
                }
            }
            _isInitialized = true;
        }

        public void SetState(AccordionElementState state)
        {
            if (!_isInitialized)
                Initialize();

            // For a state with no mapped view, every mapped view gets the false visibility, and
            // State still changes.
            foreach (var view in _stateViews)
                view.Value.Visibility = Converter.BoolToVisible(state == view.Key);

            State = state;
        }
    }
}
