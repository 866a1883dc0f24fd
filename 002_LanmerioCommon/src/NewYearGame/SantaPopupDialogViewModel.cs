using System.Threading.Tasks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.AdminTool.Models;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common.Binding;

namespace Lanmerio.Common.NewYearGame;

/// <summary>
/// The animated game popup: shows one game animation with its optional close button; playing
/// leads to the game, closing plays the close animation. Closes at once when the game is over.
/// </summary>
public class SantaPopupDialogViewModel : ScreenViewModel
{
    private readonly GameAnimation _animation;
    private readonly NewYearGamePlayPosition _position;
    private readonly IAdminContext _adminContext;

    public SantaPopupDialogViewModel(Parameter parameter, IAdminContext adminContext)
    {
        _animation = parameter.Animation;
        _position = parameter.Position;
        _adminContext = adminContext;
    }

    public UICommand CloseCommand { get; } = new();

    public UICommand CloseImmediateCommand { get; } = new();

    public UICommand GoToGameCommand { get; } = new();

    public GameAnimationPosition Position => _animation.Position;

    public string AnimationUrl => _animation.AnimationUrl;

    public bool CloseButtonEnabled => _animation.CloseButtonEnabled;

    public string CloseButtonImageUrl => _animation.CloseButtonImageUrl;

    public GameAnimationClosePosition CloseButtonPosition => _animation.CloseButtonPosition;

    public int CloseButtonVerticalOffset => _animation.CloseButtonVerticalOffset;

    public int CloseButtonHorizontalOffset => _animation.CloseButtonHorizontalOffset;

    public bool CloseAnimationEnabled => _animation.CloseAnimationEnabled;

    public string CloseAnimationUrl => _animation.CloseAnimationUrl;

    public override async Task Start()
    {
        await base.Start();

        // If the game is no longer active when the popup starts, the popup closes without the
        // close animation and is not reported as shown.
        if (!_adminContext.IsGameActive())
        {
            CloseImmediateCommand.Trigger();
            return;
        }

        // Reported as shown only after the game check has passed.
        _adminContext.OnGamePopupShown();
    }

    public void OnPlayButton()
    {
        // The play is logged with the position the popup was opened for, before navigating to the
        // game.
        AppAnalytics.Firebase.NewYearGamePlay(_position, NewYearGamePlayType.Popup);
        GoToGameCommand.Trigger();
    }

    public void OnCloseButton()
    {
        CloseCommand.Trigger();
    }

    /// <summary>
    /// What the popup is opened with: the animation to display and the position reported to
    /// analytics when the user plays.
    /// </summary>
    public class Parameter
    {
        public Parameter(GameAnimation animation, NewYearGamePlayPosition position)
        {
            Animation = animation;
            Position = position;
        }

        public GameAnimation Animation { get; }

        public NewYearGamePlayPosition Position { get; }
    }
}
