/*
 * Screen shown when the loyalty card is blocked, inside a parent that implements
 * IToolbarContainer. It clears the parent's title, sets its close button text, and shows a title
 * and a message with one bold range given by the view model. On CloseCommand it clears the parent
 * manager's whole back stack and replaces this screen with AuthOrRegisterFragment, passing the
 * command's parameter.
 */
using System;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using Lanmerio.Android.Authorization;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.LoyaltyProgram.ViewModels;
using Lanmerio.Common.PersonalCabinet.Authorization;
using EBind;

namespace Lanmerio.Android.LoyaltyProgram
{
    internal class LoyaltyCardBlockedFragment : BaseToolbarFragment<LoyaltyCardBlockedViewModel>
    {
        /// <param name="newViewModel"><inheritdoc /></param>
        public LoyaltyCardBlockedFragment(Func<Fragment, LoyaltyCardBlockedViewModel> newViewModel) : base(newViewModel)
        {
        }

        /// <inheritdoc />
        protected override int LayoutId => Resource.Layout.fragment_loyalty_card_blocked;

        /// <inheritdoc />
        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // The as-cast yields null for a parent without IToolbarContainer, and the next line
            // would then throw, so this screen needs such a parent.
            var parent = RequireParentFragment() as IToolbarContainer;
            parent.Title = string.Empty;
            parent.CloseButtonText = ViewModel.CloseString;

            var image = view.FindViewById<ImageView>(Resource.Id.image);
            var title = view.FindViewById<TextView>(Resource.Id.title);
            var messageText = view.FindViewById<TextView>(Resource.Id.message);
            title.Text = ViewModel.Title;
            new EBinding()
                .Add(() => UpdateMessage(messageText, ViewModel.BoldMessageStartEnd))
                .AutoDispose(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);
            ViewModel.CloseCommand.SafeSubscribe(OnClose, ViewLifecycleOwner);
        }

        private void OnClose(AuthOrRegisterViewModel.Parameter parameter)
        {
            // A null name with the inclusive flag pops every back stack entry, so Back after the
            // switch does not return to the blocked screen.
            ParentFragmentManager.PopBackStack(null, FragmentManager.PopBackStackInclusive);
            ParentFragmentManager
                .BeginTransaction()
                .Replace<AuthOrRegisterFragment>(this, parameter.ToNavBundle())
                .Commit();
        }

        private void UpdateMessage(TextView messageText, (int start, int length) startEndBold)
        {
            var str = new SpannableStringBuilder(ViewModel.Message);
            // The span runs from start to start plus length with both ends exclusive: with start 4
            // and length 6, characters 4 to 9 are bold and text inserted at either edge is not.
            str.SetSpan(new StyleSpan(global::Android.Graphics.TypefaceStyle.Bold), 
                ViewModel.BoldMessageStartEnd.start, 
                ViewModel.BoldMessageStartEnd.start + ViewModel.BoldMessageStartEnd.length, 
                SpanTypes.ExclusiveExclusive);
            messageText.TextFormatted = str;
        }
    }
}
