/*
 * Screen shown after a completed transfer. Pressing close starts a balance refresh without
 * awaiting it, using SafeFireAndForget so the close is not held up by the request. It then emits
 * on a subject that CloseCommand exposes through Debounce(300).
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using AsyncAwaitBestPractices;
using Lanmerio.Common.Base;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.LoyaltyProgram.Managers;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.AccomplishedTransfer;

public class BaseLoyaltyPointsSentSuccessViewModel : ScreenViewModel
{
    private readonly ILoyaltyManager _loyaltyManager;
    private readonly Subject<Unit> _closeCommandSubject = new();
    
    public BaseLoyaltyPointsSentSuccessViewModel(ILoyaltyManager loyaltyManager)
    {
        _loyaltyManager = loyaltyManager;
    }
    
    public string TitleLabel => "Перевод выполнен успешно";
    
    public virtual string ContinueButtonText => "Продолжить";
    
    /// <summary>
    /// The getter builds a new debounced observable on every access.
    /// </summary>
    public IObservable<Unit> CloseCommand => _closeCommandSubject.Debounce(300);
    
    public void OnCloseButtonSelected()
    {
        _loyaltyManager.GetBalanceAsync().SafeFireAndForget();
        
        _closeCommandSubject.OnNext(Unit.Default);
    }
}
