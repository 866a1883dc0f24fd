/*
 * Host of a signup screen that exposes its toolbar and title and accepts a close-button caption.
 */
using Android.Views;
using AndroidX.AppCompat.Widget;

namespace Lanmerio.Android.Authorization;

public interface ISignupFragmentContainer
{
    Toolbar? Toolbar { get; set; }
    string? Title { get; set; }
    string CloseButtonText { set; }
}
