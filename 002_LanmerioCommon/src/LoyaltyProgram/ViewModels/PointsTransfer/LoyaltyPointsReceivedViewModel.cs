/*
 * Builds the display text for the screen shown after loyalty points or stamps are received, taking
 * the amount, sender, remaining balance and point type from the navigation parameter passed at
 * construction. The Continue button pushes into a subject, and subscribers read it through
 * ContinueCommand, which wraps that subject in the Debounce(300) extension.
 */
using Lanmerio.Common.Base;
using System;
using System.Reactive;
using System.Reactive.Subjects;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Extensions;
using Lanmerio.Common.LoyaltyProgram.Managers;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer;

public class LoyaltyPointsReceivedViewModel : ScreenViewModel
{
    private readonly Subject<Unit> _continueCommandSubject = new Subject<Unit>();
    private readonly LoyaltyPointsReceivedNavigationParameter _navigationParameter;

    public LoyaltyPointsReceivedViewModel(LoyaltyPointsReceivedNavigationParameter navigationParameter)
    {
        _navigationParameter = navigationParameter;
    }

    /// <summary>
    /// Uses the amount to pick the declined word for the point type, and formats the sender's phone
    /// after a literal plus sign.
    /// </summary>
    public string OperationTitle => $"Вы получили {_navigationParameter.Amount} {StringHelpers.GetLoyaltyPointsDeclined(_navigationParameter.Amount, _navigationParameter.PointType, false)}\nот отправителя +{_navigationParameter.Sender.GetPhoneNumberFormatted(false, true)}";

    /// <summary>
    /// The second sentence names the points word when PointType is Points, and the stamps word for
    /// any other value.
    /// </summary>
    public string CurrentBalanceLabel => $"У вас осталось {_navigationParameter.AvailableAmount} {StringHelpers.GetLoyaltyPointsDeclined(_navigationParameter.AvailableAmount, _navigationParameter.PointType, false)} на счете. {(_navigationParameter.PointType == LoyaltyPointType.Points ? "Баллы" : "Марки")} можно не только переводить, но и тратить";

    public string ContinueButtonText => "Продолжить";

    /// <summary>
    /// Each read wraps the same subject again, so every subscriber gets its own Debounce(300)
    /// pipeline.
    /// </summary>
    public IObservable<Unit> ContinueCommand => _continueCommandSubject.Debounce(300);

    public void OnContinueButtonSelected() => _continueCommandSubject.OnNext(Unit.Default);
}
