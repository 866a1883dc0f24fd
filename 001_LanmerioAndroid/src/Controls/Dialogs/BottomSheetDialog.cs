/*
 * Bottom sheet that shows one button per AddAction call. Titles and actions are queued, and
 * OnCreateView inflates a button row for each in order; a click runs its action, then dismisses
 * the sheet. Actions added after the view is built appear only when it is built again.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using EBind;
using Java.Interop;

namespace Lanmerio.Android.Controls.Dialogs
{
    public class BottomSheetDialog : BaseBottomSheetDialogFragment
    {
        private List<View> _buttons;
        private List<(string, Action)> _buttonSettings;
        private LinearLayout _layout;

        protected override int LayoutId => Resource.Layout.picker;

        public BottomSheetDialog()
        {
            _buttons = new List<View>();
            _buttonSettings = new List<(string, Action)>();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The cast requires the root of the base layout to be a LinearLayout; any other root
            // leaves _layout null.
            _layout = base.OnCreateView(inflater, container, savedInstanceState) as LinearLayout;
            foreach (var setting in _buttonSettings)
            {
                var buttonView = inflater.Inflate(Resource.Layout.simple_button_item, _layout, false);
                _layout.AddView(buttonView);
                var textView = buttonView.FindViewById<TextView>(Resource.Id.title);
                textView.SetText(setting.Item1, TextView.BufferType.Normal);

                EventHandler onClick = (sender, args) =>
                {
                    setting.Item2();
                    Dismiss();
                };

                // Disposing the wrapper unsubscribes the handler from this button, and AutoDispose
                // ties that disposal to the view lifecycle.
                var disposableClick = new DisposableDelegate<EventHandler>(onClick, x => buttonView.Click -= x);
                disposableClick.AutoDispose(ViewLifecycleOwner);
                buttonView.Click += disposableClick;
            }


            return _layout;
        }

        public void AddAction(string title, Action action)
        {
            _buttonSettings.Add((title, action));
        }
    }
}
