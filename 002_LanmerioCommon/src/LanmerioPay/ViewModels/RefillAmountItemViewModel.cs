/*
 * One refill amount option; AmountString turns 500 into "500 ₽", and Selected raises no change
 * notification.
 */
namespace Lanmerio.Common.LanmerioPay.ViewModels;

public class RefillAmountItemViewModel
{
    public int Amount { get; }
    public string AmountString => $"{Amount} ₽";
    public bool Selected { get; set; }
    
    public RefillAmountItemViewModel(int amount) => Amount = amount;
}
