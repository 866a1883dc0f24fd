/*
 * Holds the fixed content of an informer screen about points that are not active yet. It has a
 * title, a close command and a description whose linked phrase is wired to a command that opens
 * the loyalty policy info page.
 */
using System;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.InfoPages;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.MyPurchase
{
    public class DelayedPointsInformerViewModel : ScreenViewModel
    {
        public String Title { get; } = "Неактивные баллы";
        
        public UICommand CloseCommand { get; } = new UICommand();

        /// <summary>
        /// The parameter is fixed at construction, so this command always targets the LoyaltyPolicy
        /// info page.
        /// </summary>
        public UICommand<InfoPageViewModel.Parameter> OpenLoyaltyPolicyCommand { get; } =
            new UICommand<InfoPageViewModel.Parameter>(
                new InfoPageViewModel.Parameter(InfoType.LoyaltyPolicy));
        
        public DelayedPointsInformerViewModel()
        {
            // Property initializers run before the constructor body, so OpenLoyaltyPolicyCommand
            // already exists when its Trigger is passed here. The second argument must appear
            // verbatim inside the first. The non-breaking space sits before the phrase, so the
            // phrase itself keeps ordinary spaces and still matches.
            Description = new LinkedText(
                "За часть товаров начисленные баллы станут активными через 14 дней после совершения покупки в соответствии с\u00A0правилами программы лояльности",
                "правилами программы лояльности",
                OpenLoyaltyPolicyCommand.Trigger);
        }

        public LinkedText Description { get; }
    }
}
