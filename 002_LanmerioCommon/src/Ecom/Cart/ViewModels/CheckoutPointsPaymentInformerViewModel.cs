using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.InfoPages;

namespace Lanmerio.Common.Ecom.Cart.ViewModels;

/// <summary>
/// Bottom sheet of the checkout that explains why points cannot pay for the order (for example
/// alcohol in the cart). The text and its link come from the checkout's points informer.
/// </summary>
public class CheckoutPointsPaymentInformerViewModel : ScreenViewModel
{
    public class Parameter
    {
        public Parameter(string text, string highlight)
        {
            Text = text;
            Highlight = highlight;
        }

        public string Text { get; }

        public string Highlight { get; }
    }

    public CheckoutPointsPaymentInformerViewModel(Parameter parameter)
    {
        Description = new LinkedText(parameter.Text, parameter.Highlight,
            () => OpenLoyaltyPolicyCommand.Trigger(new InfoPageViewModel.Parameter(InfoType.LoyaltyPolicy)));
    }

    public string Title => "Оплата баллами";

    public LinkedText Description { get; }

    public UICommand CloseCommand { get; } = new UICommand();

    public UICommand<InfoPageViewModel.Parameter> OpenLoyaltyPolicyCommand { get; } =
        new UICommand<InfoPageViewModel.Parameter>();

    public void OnCloseClick() => CloseCommand.Trigger();
}
