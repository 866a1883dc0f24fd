/*
 * Shows the phone number handed over by the previous screen next to support guidance. It records
 * analytics events when the screen resumes and when the close or support command fires. The
 * command subscriptions last until CloseDisposable is disposed.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Navigation;
using JetBrains.Annotations;
using static Lanmerio.Common.Analytics.AppAnalytics;

namespace Lanmerio.Common.PersonalCabinet.Authorization;

[UsedImplicitly]
public class DidntReceiveSmsViewModel : ScreenViewModel
{
    public class Parameter
    {
        public string PhoneNumber { get; }

        public Parameter(string phoneNumber)
        {
            PhoneNumber = phoneNumber;
        }
    }
    
    private readonly INavigationService _navigationService;

    public string Title => "Если вам не приходит SMS или вы не можете войти";

    public string CheckYourPhoneHint => "Проверьте введенный вами номер телефона:";

    public string PhoneMask => PersonalCabinetConstants.PhoneMask;

    public string PhoneNumberHint => "Номер телефона";

    public string PhoneNumber { get; }

    public string SupportHint => "Если номер телефона правильный, но SMS все равно не приходит или вы не можете войти, обратитесь в службу поддержки:";
    
    public UICommand DismissCommand { get; } = new();

    public UICommand CallSupportCommand { get; } = new();

    public string ButtonTitle => "Отправить обращение";

    /// <summary>
    /// The parameter must be non-null; its phone number is copied once and stays fixed for the
    /// screen's lifetime.
    /// </summary>
    public DidntReceiveSmsViewModel(Parameter parameter,
        INavigationService navigationService)
    {
        _navigationService = navigationService;

        PhoneNumber = parameter.PhoneNumber;

        // These subscriptions only track analytics events; they neither navigate nor close the
        // screen.
        CallSupportCommand.Subscribe(_ =>
        {
            AppMetrica.TrackEvent("helphelpScreenViewScreenButtonForm");
        }).AddTo(CloseDisposable);
        
        DismissCommand.Subscribe(_ =>
        {
            AppMetrica.TrackEvent("helpScreenButtonClose");
        }).AddTo(CloseDisposable);
    }

    public override async Task OnResumed()
    {
        await base.OnResumed();
        // Runs on every resume, so returning to this screen is counted as another view event.
        AppMetrica.TrackEvent("helphelpScreenView");
    }
}
