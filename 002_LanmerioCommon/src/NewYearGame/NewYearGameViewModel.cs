using System.Threading.Tasks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Base;

namespace Lanmerio.Common.NewYearGame;

/// <summary>
/// The game screen: the game page address from the remote config and the session id the game
/// asks for, loaded when the screen starts.
/// </summary>
public class NewYearGameViewModel : ScreenViewModel
{
    private readonly INewYearGameService _newYearGameService;
    private readonly IAdminContext _adminContext;

    public NewYearGameViewModel(INewYearGameService newYearGameService, IAdminContext adminContext)
    {
        _newYearGameService = newYearGameService;
        _adminContext = adminContext;
    }

    protected override string ScreenName => "new_year_game";

    public string GameUrl => _adminContext.AppConfig?.GameConfig?.Url ?? string.Empty;

    private string _sessionToken = string.Empty;

    public string SessionToken
    {
        get => _sessionToken;
        private set => Set(ref _sessionToken, value);
    }

    public override async Task Start()
    {
        await base.Start();

        var result = await _newYearGameService.NewYearGameToken();
        if (result.IsSuccess)
        {
            SessionToken = result.Value ?? string.Empty;
        }
    }
}
