/*
 * Shows the user's saved bank cards and lets them add or delete one. A recycler adapter draws the
 * view model's Cards collection, and a visibility switch shows the loading, error, list or empty
 * layout from the view model's State. Taps on either add button go to the view model, which
 * answers through AddCardCommand to open the add screen over this one. Deleting runs in three
 * steps: a cell's delete tap records that cell's views and informs the view model, then the view
 * model asks for confirmation through DeleteCardAskCommand. On approval, the cell shows its delete
 * view for a second before the view model removes the card.
 */
using System;
using System.Reactive.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AsyncAwaitBestPractices;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.Profile.UserCards;
using EBind;
using Com.Zerobranch.Layout;
using VisibilitySwitch;

namespace Lanmerio.Android.Profile.UserCards
{
    internal class UserCardsFragment : BaseToolbarFragment<UserCardsViewModel>
    {
        private FrameLayout _deleteLayout = null!;
        private ConstraintLayout _cardCellView = null!;

        public UserCardsFragment(Func<Fragment, UserCardsViewModel> newViewModel) : base(newViewModel)
        {
        }

        protected override int LayoutId => Resource.Layout.user_cards_fragment;

        protected override bool HasNavigationButton() => true;

        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var loadingLayout = view.FindViewById(Resource.Id.loading_content);
            var loadedLayout = view.FindViewById(Resource.Id.loaded_content);
            var loadedWithLayout = view.FindViewById(Resource.Id.loaded_with_content);
            var errorContentView = view.FindViewById(Resource.Id.error_content);

            var titleTextView = view.FindViewById<TextView>(Resource.Id.title_text_view);
            var cardRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.card_recycler);
            var addCardButton = view.FindViewById<Button>(Resource.Id.add_card_button);
            var emptyMessageView = view.FindViewById<TextView>(Resource.Id.empty_message);
            var emptyHintView = view.FindViewById<TextView>(Resource.Id.empty_hint);
            var addCardButtonWith = view.FindViewById<Button>(Resource.Id.add_card_button_with);

            var errorMessage = errorContentView.FindViewById<TextView>(Resource.Id.message_text_view)!;
            var errorHint = errorContentView.FindViewById<TextView>(Resource.Id.hint_text_view)!;
            var errorRetryButton = errorContentView.FindViewById<Button>(Resource.Id.error_retry_button)!;
            var errorContactButton = errorContentView.RequireView<Button>(Resource.Id.error_contact_button);


            var adapter = new ObservableRecyclerAdapter<CardItemViewModel, CachingViewHolder>
            {
                CellLayoutId = Resource.Layout.user_card_cell,
                DataSource = ViewModel.Cards,
                BindViewHolderDelegate = OnBindItem,
            };
            cardRecyclerView.SetAdapter(adapter);

            // Empty shows the empty-list layout with its own add button; Data shows the list
            // layout.
            var visibilitySwitch = new VisibilitySwitch<VisualState>(VisualState.Idle)
            {
                { VisualState.Data, loadedLayout },
                { VisualState.Loading, loadingLayout },
                { VisualState.Error, errorContentView },
                { VisualState.Empty, loadedWithLayout },
            };

            emptyMessageView.Text = ViewModel.EmptyMessage;
            emptyHintView.Text = ViewModel.EmptyHint;
            addCardButtonWith.Text = ViewModel.AddCardButtonText;
            addCardButton.Text = ViewModel.AddCardButtonText;
            titleTextView.Text = ViewModel.ScreenTitle;
            errorRetryButton.Text = ViewModel.ErrorActionButtonText;

            // Both add buttons share one handler, so the empty layout and the list layout start
            // the same flow.
            void AddCard() => ViewModel.AddCardClick();
            // Retry reloads the cards without awaiting; SafeFireAndForget keeps the task's
            // exceptions from reaching the click handler.
            void Retry() => ViewModel.LoadCards().SafeFireAndForget();

            new EBinding()
                .Add(() => errorMessage.Text == ViewModel.ErrorMessage)
                .Add(() => errorHint.Text == ViewModel.ErrorHint)
                .Add(() => visibilitySwitch.SwitchState(ViewModel.State))
                .Add(addCardButton, nameof(addCardButton.Click), AddCard)
                .Add(addCardButtonWith, nameof(addCardButtonWith.Click), AddCard)
                .Add(errorRetryButton, nameof(errorRetryButton.Click), Retry)
                .Add(errorContactButton, nameof(errorContactButton.Click), () =>  Show<LoyaltyCardPdf417PortraitFragment>())
                .AutoDispose(ViewLifecycleOwner);


            // The add screen opens only when the view model emits AddCardCommand, not straight
            // from the button click.
            ViewModel.AddCardCommand
                .Subscribe(_ => OpenAddCard())
                .AutoDispose(ViewLifecycleOwner);

            // DeleteCardAskCommand carries the card to delete, and each emission shows a new
            // confirmation dialog.
            ViewModel.DeleteCardAskCommand
            .Subscribe(AskDeleteCard)
            .AutoDispose(ViewLifecycleOwner);

        }

        private void OnBindItem(CachingViewHolder viewHolder, CardItemViewModel item, int position, System.Reactive.Disposables.CompositeDisposable disposable)
        {
            // The fields are set to the tapped card's cell on click; the removal animation in
            // AskDeleteCard uses them.
            var deleteLayout = viewHolder.FindCachedView<FrameLayout>(Resource.Id.deleteLayout)!;
            var cardCellView = viewHolder.FindCachedView<ConstraintLayout>(Resource.Id.item_constraintlayout)!;
            var swipeLayout = viewHolder.FindCachedView<SwipeLayout>(Resource.Id.swipe_layout);
            var titleTextView = viewHolder.FindCachedView<TextView>(Resource.Id.item_title);
            var cardIconImageView = viewHolder.FindCachedView<ImageView>(Resource.Id.item_icon);
            var deleteTitleTextView = viewHolder.FindCachedView<TextView>(Resource.Id.delete_title)!;

            deleteTitleTextView.Text = item.DeleteViewTitle;

            titleTextView.Text = item.Pan;
            // Schemes the converter does not map give resource id 0.
            cardIconImageView.SetImageResource(UserCardsConverter.FromSchemeToResourceId(item.Scheme));
            // The click binding is added to the disposable passed in for this bind rather than to
            // the fragment, so it lives with this binding of the cell.
            new EBinding()
                .Add(deleteLayout, nameof(deleteLayout.Click), () =>
                {
                    // Storing the cell before calling the view model means its views are in place
                    // by the time the confirmation dialog needs them; a later tap on another cell
                    // overwrites them.
                    _deleteLayout = deleteLayout;
                    _cardCellView = cardCellView;
                    ViewModel.DeleteCardClick(item);
                    swipeLayout.Close();
                })
                .AddTo(disposable);
        }

        private void OpenAddCard()
        {
            // This screen is hidden and the add screen added with the transaction on the back
            // stack, so when the add screen pops the back stack this list is shown again.
            this.ParentFragmentManager.BeginTransaction()
                .Hide(this)
                .Add<UserCardsAddFragment>(this, requestCode: 123)
                .AddToBackStack(null)
                .Commit();
        }

        private void AskDeleteCard(CardItemViewModel model)
        {
            var builder = new AlertDialog.Builder(RequireContext());
            builder.SetTitle(ViewModel.RemoveCardDialogTitle);
            builder.SetMessage(ViewModel.RemoveCardDialogMessage);
            // On accept, ShowRemoveLabel runs to completion, about one second, before
            // DeleteCardApprove is called. If no cell has been tapped yet, the stored views are
            // still null and the animation is skipped, but the card is still approved for
            // deletion.
            builder.SetPositiveButton(ViewModel.RemoveCardDialogAccept, async delegate (object senderAlert, global::Android.Content.DialogClickEventArgs args)
            {
                await UserCardsHelper.ShowRemoveLabel(_deleteLayout, _cardCellView);
                ViewModel.DeleteCardApprove(model);
            });
            // Cancel does nothing beyond closing the dialog, so no deletion is requested.
            builder.SetNegativeButton(ViewModel.RemoveCardDialogCancel, (s, a) => { });
            builder.Create().Show();
        }
    }
}
