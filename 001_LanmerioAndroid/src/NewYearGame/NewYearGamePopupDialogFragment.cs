using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using EBind;

namespace Lanmerio.Android.NewYearGame;

/// <summary>
/// The invitation to the holiday game: play opens the game, close dismisses.
/// </summary>
internal class NewYearGamePopupDialogFragment : BaseDialogFragment
{
    protected override int LayoutId => Resource.Layout.fragment_new_year_game_popup;

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var closeButton = view.FindViewById<ImageView>(Resource.Id.new_year_game_popup_close_button);
        var playButton = view.FindViewById<Button>(Resource.Id.new_year_game_popup_play_button);
        playButton.Text = GetString(Resource.String.new_year_game_play);

        new EBinding
        {
            { closeButton, nameof(View.Click), Dismiss },
            { playButton, nameof(View.Click), GoToGame }
        }.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    /// <summary>
    /// As from the Santa popup: the game is added over the first fragment, which is hidden.
    /// </summary>
    private void GoToGame()
    {
        Dismiss();

        var currentFragment = Activity.SupportFragmentManager.Fragments.First();

        Activity.SupportFragmentManager.BeginTransaction()
            .Hide(currentFragment)
            .Add<NewYearGameFragment>(currentFragment)
            .AddToBackStack(null)
            .Commit();
    }
}
