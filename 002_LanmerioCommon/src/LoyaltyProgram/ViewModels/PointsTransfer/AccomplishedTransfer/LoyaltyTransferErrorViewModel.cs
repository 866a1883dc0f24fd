/*
 * Error screen for a failed transfer. It reuses the success screen's close behaviour and balance
 * refresh, and shows the title and description carried in its Parameter.
 */
using Lanmerio.Common.LoyaltyProgram.Managers;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.AccomplishedTransfer;

public class LoyaltyTransferErrorViewModel : BaseLoyaltyPointsSentSuccessViewModel
{
    private readonly Parameter _parameter;
    
    public LoyaltyTransferErrorViewModel(
        Parameter parameter,
        ILoyaltyManager loyaltyManager) : base(loyaltyManager)
    {
        _parameter = parameter;
    }

    public string Title => _parameter.ErrorTitle;

    public string Description => _parameter.ErrorDescription;
    
    public override string ContinueButtonText => "Продолжить";

    /// <summary>
    /// Holds the error texts. The setters are protected, so only derived parameter types can change
    /// them after construction.
    /// </summary>
    public class Parameter
    {
        public string ErrorTitle { get; protected set; }
        
        public string ErrorDescription { get; protected set; }
        
        public Parameter(string errorTitle, string errorDescription)
        {
            ErrorTitle = errorTitle;
            ErrorDescription = errorDescription;
        }
    }
}
