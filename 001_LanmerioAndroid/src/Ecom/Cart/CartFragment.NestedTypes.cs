/*
 * Nested helpers for the cart fragment that turn row and dialog events into calls on the item and
 * screen view models. QtyDoneClickClosure pairs the fragment with one item, and its state machine
 * awaits the screen view model's quantity-done handler for that item, handing the outcome to its
 * task builder. CartItemScope holds one row's item, views and owning fragment, and forwards taps,
 * comment edits, quantity buttons and delete requests, moving keyboard focus where needed. It also
 * offers methods that detach given handlers from the main layout's click interception and from the
 * comment field's editor action.
 */
using System;
using Android.Views;
using Android.Views.InputMethods;
using AndroidX.ConstraintLayout.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.UiExtensions;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Com.Zerobranch.Layout;
using Google.Android.Material.TextField;

namespace Lanmerio.Android.Ecom.Cart;

internal sealed partial class CartFragment : BaseFragment<CartScreenViewModel>
{
    private sealed partial class QtyDoneClickClosure
    {
        public CartFragment fragment;

        public CartItemViewModel vm;

        internal partial struct QtyDoneClickStateMachine : global::System.Runtime.CompilerServices.IAsyncStateMachine
        {
            /// <summary>
            /// Zero means suspended on pendingAwaiter, -1 is set on resuming and -2 marks
            /// completion; any other value starts the call.
            /// </summary>
            public int machineState;

            public global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder builder;

            public QtyDoneClickClosure owner;

            /// <summary>
            /// Keeps the awaiter across a suspension so the resumed MoveNext can read its result.
            /// </summary>
            private global::System.Runtime.CompilerServices.TaskAwaiter pendingAwaiter;

            void global::System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
            {
                int state = machineState;
                QtyDoneClickClosure closure = owner;
                try
                {
                    global::System.Runtime.CompilerServices.TaskAwaiter awaiter;
                    // Any state other than 0 is a fresh start, so the view model call is made only
                    // once per run.
                    if (state != 0)
                    {
                        awaiter = closure.fragment.ViewModel.OnChangeQtyDoneButtonClick(closure.vm).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            // The state is set to 0 before scheduling, so the resumed MoveNext
                            // takes the else branch instead of calling the handler again.
                            int awaitingState = (machineState = 0);
                            state = awaitingState;
                            pendingAwaiter = awaiter;
                            // Passing this by reference lets the builder resume this struct later;
                            // returning here leaves the task pending.
                            builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = pendingAwaiter;
                        // Clearing the stored awaiter drops its reference to the finished task.
                        pendingAwaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                        int resumedState = (machineState = -1);
                        state = resumedState;
                    }

                    // Rethrows any exception from the handler, which the catch below sends to the
                    // task.
                    awaiter.GetResult();
                }
                catch (Exception exception)
                {
                    // Failure also ends the machine with -2, and the exception is stored on the
                    // task instead of escaping MoveNext.
                    machineState = -2;
                    builder.SetException(exception);
                    return;
                }

                machineState = -2;
                builder.SetResult();
            }

            [global::System.Diagnostics.DebuggerHidden]
            void global::System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(global::System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
            {
                builder.SetStateMachine(stateMachine);
            }
        }
    }

    /// <summary>
    /// Per-row state: each handler reads these fields, so they must be set before the row's events
    /// are wired.
    /// </summary>
    private sealed class CartItemScope
    {
        public CartItemViewModel item;

        public TextInputEditText commentInput;

        public ConstraintLayout root;

        public global::Android.Widget.ImageView favoriteButton;

        public global::VisibilitySwitch.VisibilitySwitch<CartItemViewModel.CommentVisualState> viewSwitch;

        public global::Android.Widget.TextView price;

        public global::Android.Widget.TextView oldPrice;

        public global::Android.Widget.TextView itemCount;

        public global::Android.Widget.ImageButton increaseButton;

        public global::Android.Widget.ImageButton decreaseButton;

        public CartFragment fragment;

        public SwipeLayout swipeLayout;

        internal void OnDeleteCommentClick(View view)
        {
            item.DeleteComment();
            commentInput.ForceUnfocusKeyboard();
        }

        internal void OnAddCommentClick()
        {
            item.OpenCommentInput();
            // Opening the input first lets the field be visible when the keyboard is forced up.
            commentInput.ShowKeyboardForced(ShowFlags.Implicit);
        }

        internal void OnSaveComment()
        {
            item.SaveComment();
            commentInput.ForceUnfocusKeyboard();
        }

        /// <summary>
        /// Only acts while the comment field has focus; a touch outside the row discards unsaved
        /// comment edits and hides the keyboard.
        /// </summary>
        internal void OnClickIntercepted(MotionEvent ev)
        {
            if (commentInput.HasFocus)
            {
                // Raw coordinates are screen-based to match ScreenVisibleRect; a touch at 500.7,
                // 1200.2 truncates to 500, 1200 before the check.
                int x = (int)ev.RawX;
                int y = (int)ev.RawY;
                if (!root.ScreenVisibleRect().Contains(x, y))
                {
                    item.ResetCommentChanges();
                    commentInput.ForceUnfocusKeyboard();
                }
            }
        }

        internal void OnItemClick()
        {
            fragment.ViewModel.OnItemClick(item);
        }

        internal void OnQtyLabelTap()
        {
            fragment.ViewModel.OnQtyLabelTap(item);
        }

        internal void OnIncreaseClick()
        {
            fragment.ViewModel.OnItemIncreaseCommand.Trigger(item);
        }

        internal void OnDecreaseClick()
        {
            fragment.ViewModel.OnItemDecreaseCommand.Trigger(item);
        }

        internal void OnDeleteClick()
        {
            fragment.ViewModel.OpenDeleteItemDialogCommand.Trigger(item);
        }

        /// <summary>
        /// Event removal only works with the same delegate instance that was added.
        /// </summary>
        internal void UnsubscribeClickIntercepted(Action<MotionEvent> handler)
        {
            fragment._mainLayout.ClickIntercepted -= handler;
        }

        /// <summary>
        /// Every editor action saves the comment, whatever its action id.
        /// </summary>
        internal void OnCommentEditorAction(object sender, global::Android.Widget.TextView.EditorActionEventArgs args)
        {
            OnSaveComment();
        }

        internal void UnsubscribeEditorAction(EventHandler<global::Android.Widget.TextView.EditorActionEventArgs> handler)
        {
            commentInput.EditorAction -= handler;
        }

        internal void ShowDeleteItemDialog()
        {
            // RequireContext throws if the fragment is not attached; confirming deletes the item,
            // cancelling closes the row's swipe layout.
            AndroidX.AppCompat.App.AlertDialog.Builder builder = new AndroidX.AppCompat.App.AlertDialog.Builder(fragment.RequireContext());
            builder.SetTitle(fragment.ViewModel.DeleteItemDialogTitle);
            builder.SetMessage(fragment.ViewModel.DeleteItemDialogText);
            builder.SetPositiveButton(fragment.ViewModel.ClearDialogPositiveText, OnDeleteItemConfirmed);
            builder.SetNegativeButton(fragment.ViewModel.ClearDialogNegativeText, (object sender, global::Android.Content.DialogClickEventArgs args) =>
            {
                swipeLayout.Close();
            });
            builder.Create().Show();
        }

        internal void OnDeleteItemConfirmed(object senderAlert, global::Android.Content.DialogClickEventArgs args)
        {
            fragment.ViewModel.OnDeleteItem(item);
        }

        /// <summary>
        /// Closes the row's swipe layout without deleting the item.
        /// </summary>
        internal void OnDeleteItemCancelled(object sender, global::Android.Content.DialogClickEventArgs args)
        {
            swipeLayout.Close();
        }
    }
}
