using Android.App;
using Android.Content;
using Lanmerio.Android.Helpers;
using Lanmerio.Common.Common;
using Lanmerio.Common.HardUpdate;

namespace Lanmerio.Android.HardUpdate;

/// <summary>
/// When the backend refuses this app version, shows its message in an alert that can't be
/// dismissed; its button opens the app's store page.
/// </summary>
public class HardUpdateManager : IHardUpdateManager
{
    private readonly IInfoMessageService _infoMessageService;

    public HardUpdateManager(IInfoMessageService infoMessageService)
    {
        _infoMessageService = infoMessageService;
    }

    public void OnHardUpdateRequired(HardUpdateViewModel.Parameter parameter)
    {
        var updateButton = new AlertButton
        {
            Title = "Обновить",
            Type = ActionType.Positive,
            Action = OpenStorePage
        };

        _infoMessageService.ShowAlert("Обновите приложение", parameter.Message, new[] { updateButton },
            isCanceledOnTouchOutside: false, isCanceledOnBack: false);
    }

    private static void OpenStorePage()
    {
        var context = Application.Context;
        var storePage = new AppInstallHelper.ExternalApp(context.PackageName);
        var intent = new Intent(Intent.ActionView, storePage.Uri);
        intent.AddFlags(ActivityFlags.NewTask);
        context.StartActivity(intent);
    }
}
