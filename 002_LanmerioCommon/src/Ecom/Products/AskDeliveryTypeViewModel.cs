/*
 * Builds a yes/no prompt for when a product needs a different receiving method or a store with
 * offline payment, and reports the user's answer. Start must run first. It fills Title, Message,
 * the bold range and the cart note from the Parameter, the context's current receiving method and
 * the cart. The view then calls Reply, which pushes the answer into a subject that subscribers
 * read through OnAnswer.
 */
using System;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Extensions;
using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.Products;

public class AskDeliveryTypeViewModel : ScreenViewModel
{
    /// <summary>
    /// This is a hot subject, so an answer sent by Reply before anything subscribes to OnAnswer
    /// does not reach later subscribers.
    /// </summary>
    private readonly Subject<AgreeState> _onAnswer = new();
    private readonly Parameter _parameter;
    private readonly IEcomContext _ecomContext;
    private readonly Lanmerio.Common.Ecom.Cart.Cart _cart;

    public AskDeliveryTypeViewModel(Parameter parameter, IEcomContext ecomContext, Lanmerio.Common.Ecom.Cart.Cart cart)
    {
        _parameter = parameter;
        _ecomContext = ecomContext;
        _cart = cart;
    }

    public string AboutUpdateCartText => "Обращаем внимание, что при изменении способа доставки состав корзины может быть изменен.";

    public string YesButtonText => "Да";

    public string NoButtonText => "Нет";

    #region Properties
    private (int Start, int End) _boldMessageStartEnd = new();
    public (int Start, int End) BoldMessageStartEnd
    {
        get => _boldMessageStartEnd;
        private set
        {
            // Equal values return early so bindings get no redundant PropertyChanged, and the
            // other setters follow the same rule.
            if (_boldMessageStartEnd == value)
                return;

            _boldMessageStartEnd = value;
            RaisePropertyChanged();
        }
    }

    private string _message = string.Empty;
    public string Message
    {
        get => _message;
        private set
        {
            if (string.Equals(_message, value, StringComparison.Ordinal))
                return;

            _message = value;
            RaisePropertyChanged();
        }
    }

    private string _title = string.Empty;
    public string Title
    {
        get => _title;
        private set
        {
            if (string.Equals(_title, value, StringComparison.Ordinal))
                return;

            _title = value;
            RaisePropertyChanged();
        }
    }

    private bool _isAboutUpdateCartVisible = false;
    public bool IsAboutUpdateCartVisible
    {
        get => _isAboutUpdateCartVisible;
        private set
        {
            if (_isAboutUpdateCartVisible == value)
                return;

            _isAboutUpdateCartVisible = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Subscribers receive answers after Debounce(300) is applied, not from the subject directly.
    /// </summary>
    public IObservable<AgreeState> OnAnswer => _onAnswer.Debounce(300);
    #endregion

    public override async Task Start()
    {
        await base.Start();

        // The trailing dot is part of the text that gets bolded, and an unmatched ReceivingMethod
        // gives just ".".
        var methodTypeText = GetMethodTypeText(_parameter.TargetMethod) + ".";

        // A store without offline payment takes priority over the method text, and the prompt then
        // asks for another pickup store.
        if (!_parameter.SelectedStoreHasOfflinePayment)
        {
            Title = "Изменить магазин?";
            Message = "В данном магазине недоступна оплата при получении. Выберите другой магазин с самовывозом.";
        }
        else
        {
            // The title names the target method only when the current method is Delivery.
            Title = _ecomContext.ReceivingMethod == ReceivingMethod.Delivery
            ? "Выбрать способ доставки " + GetMethodTypeTitleText(_parameter.TargetMethod) + "?"
            : "Изменить способ доставки?";
            Message = "Добавление товара в корзину возможно только при способе доставки " + methodTypeText;
        }

        // In both branches the range covers the last methodTypeText.Length characters of Message.
        // With Delivery the suffix is "по адресу." (10 characters), so a 70-character Message
        // gives (60, 70).
        BoldMessageStartEnd = (Message.Length - methodTypeText.Length, Message.Length);

        // This is read once per Start, so later cart changes do not update the note.
        IsAboutUpdateCartVisible = _cart.Items.Any();
    }

    public void Reply(AgreeState answer)
    {
        _onAnswer.OnNext(answer);
    }

    private string GetMethodTypeText(ReceivingMethod receivingMethod)
    {
        return receivingMethod switch
        {
            ReceivingMethod.Delivery => "по адресу",
            ReceivingMethod.Pickup => "самовывоз из магазина",
            _ => string.Empty
        };
    }

    private string GetMethodTypeTitleText(ReceivingMethod receivingMethod)
    {
        return receivingMethod switch
        {
            ReceivingMethod.Delivery => "по адресу",
            ReceivingMethod.Pickup => "самовывоз",
            _ => string.Empty
        };
    }

    /// <summary>
    /// This is the input for Start. TargetMethod can be changed after construction, but the
    /// offline-payment flag cannot.
    /// </summary>
    public class Parameter
    {
        public Parameter(ReceivingMethod targetMethod, bool selectedStoreHasOfflinePayment)
        {
            TargetMethod = targetMethod;
            SelectedStoreHasOfflinePayment = selectedStoreHasOfflinePayment;
        }

        public ReceivingMethod TargetMethod { get; set; }
        public bool SelectedStoreHasOfflinePayment { get; }
    }
}
