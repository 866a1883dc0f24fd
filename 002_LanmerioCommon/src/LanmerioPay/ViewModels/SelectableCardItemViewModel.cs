/*
 * Card row for selection, with the masked PAN reformatted into space-separated groups.
 */
using Lanmerio.Common.Profile.UserCards;

namespace Lanmerio.Common.LanmerioPay.ViewModels;

public class SelectableCardItemViewModel
{
    public SelectableCardItemViewModel(CardModel model)
    {
        Id = model.Id;
        // "_" expands to six bullets, then spaces go in at 12, 8 and 4, right to left so earlier
        // indices stay valid; "123456_7890" becomes "1234 56•• •••• 7890". Fewer than 12
        // characters after the replacement throws.
        Pan = model.Pan
            .Replace("_", "••••••")
            .Insert(12, " ")
            .Insert(8, " ")
            .Insert(4, " ");
        Scheme = model.Scheme;
    }
    
    public int Id { get; private set; }
    public string Pan { get; private set; }
    public CardSchemeType Scheme { get; private set; }
    public bool Selected { get; set; }
}
