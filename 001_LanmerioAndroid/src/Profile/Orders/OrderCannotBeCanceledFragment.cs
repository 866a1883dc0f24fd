/*
 * A bottom sheet telling the user an order cannot be cancelled, with a dismiss button and a
 * call-support button that starts with a phone icon. The user's answer goes into a
 * TaskCompletionSource that callers await through Execute. Tapping "call support" yields Yes. The
 * other button, or destroying the fragment without an answer, yields No.
 */
using Android.Views;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.UiExtensions;
using Android.OS;
using Android.Runtime;
using Lanmerio.Common.Common;
using Lanmerio.Common.Profile.Orders;
using System;
using System.Threading.Tasks;
using Android.Text.Style;
using Android.Text;
using Android.Widget;
using TextView = Android.Widget.TextView;

namespace Lanmerio.Android.Profile.Orders;

sealed class OrderCannotBeCanceledFragment : BaseBottomSheetDialogFragment<OrderCannotBeCanceledViewModel>
{
    public OrderCannotBeCanceledFragment(Func<Fragment, OrderCannotBeCanceledViewModel> newViewModel) : base(newViewModel)
    {
    }

    protected override int LayoutId => Resource.Layout.fragment_order_cannot_be_canceled;

    public override int Theme => Resource.Style.AppBottomSheetDialogTheme;

    /// <summary>
    /// This holds the single answer. TrySetResult keeps only the first result, so later taps or
    /// OnDestroy cannot change it.
    /// </summary>
    readonly TaskCompletionSource<AgreeState> _tcs = new TaskCompletionSource<AgreeState>();

    public override void OnViewCreated(global::Android.Views.View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var tvHeading = view.FindViewById<TextView>(Resource.Id.tv_heading);
        var tvDescription = view.FindViewById<TextView>(Resource.Id.tv_description);
        var btnOkButton = view.FindViewById<global::Android.Views.View>(Resource.Id.btn_ok);
        var tvOk = view.FindViewById<Button>(Resource.Id.tv_ok);

        tvHeading.Text = ViewModel.ScreenTitle;
        tvDescription.Text = ViewModel.DescriptionText;

        // The text is set as spannable so the image span built below is kept and drawn.
        tvOk.SetText(GetCallSupportButtonText(), TextView.BufferType.Spannable);

        new EBind.EBinding()
            .Add(btnOkButton, nameof(btnOkButton.Click), () => OnAnswer(AgreeState.No))
            .Add(tvOk, nameof(tvOk.Click), () => OnAnswer(AgreeState.Yes))
            .AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    Java.Lang.ICharSequence GetCallSupportButtonText()
    {
        // The first character of this prefix is a placeholder that the span below replaces with
        // the phone image. The spaces after it separate the icon from the button text.
        string emptySpace = "$    ";

        var text = emptySpace + ViewModel.CallSupportButtonText;

        var str = new global::Android.Text.SpannableString(text);

        // The span covers only index 0 to 1, so exactly that placeholder character is drawn as the
        // phone drawable.
        str.SetSpan(new ImageSpan(Context, Lanmerio.Android.Resource.Drawable.img_phone_blue), 0, 1, SpanTypes.ExclusiveExclusive);

        return str;
    }

    /// <summary>
    /// The returned task completes only after a button tap or after the fragment is destroyed.
    /// </summary>
    public Task<AgreeState> Execute() => _tcs.Task;

    public override void OnDestroy()
    {
        base.OnDestroy();
        // This gives the waiting caller a No when the sheet goes away without a tap. If the user
        // already answered, it has no effect.
        _tcs.TrySetResult(AgreeState.No);
    }

    /// <summary>
    /// The result is set before Dismiss, so OnDestroy's default No can no longer overwrite the
    /// user's choice.
    /// </summary>
    void OnAnswer(AgreeState result)
    {
        _tcs.TrySetResult(result);
        Dismiss();
    }
}
