/*
 * Shows delivery cost details for one receiving method. The constructor reads the immutable
 * Parameter once and fills four text properties and two visibility flags. Nothing in the shown
 * class changes them afterwards, so the content stays fixed for the screen's lifetime. Title is
 * recomputed from the same parameter on each read. CloseCommand is exposed for the view to trigger
 * when it closes.
 */
using Lanmerio.Common.Base;
using System;
using System.Reactive.Linq;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.Extensions;

namespace Lanmerio.Common.Ecom.Cart.ViewModels;


public class DeliveryWeightViewModel : ScreenViewModel
{
    private readonly Parameter _parameter;

    public UICommand CloseCommand { get; } = new UICommand();

    public DeliveryWeightViewModel(Parameter parameter)
    {
        _parameter = parameter;
        // Only ExpressDelivery gets the express wording; any other ReceivingMethod value falls
        // back to plain delivery text.
        var receivingMethodText = _parameter.ReceivingMethod == ReceivingMethod.ExpressDelivery
            ? "экспресс-доставки"
            : "доставки";
        // The threshold is shown with one decimal place, so 5 becomes "5.0" and 2.74 becomes "2.7"
        // in a culture with a dot separator. Both labels use this same threshold.
        DeliveryPriceText = $"Стоимость {receivingMethodText} до {_parameter.DeliveryThresholdWeight:F1} кг";
        // Uses the current culture's currency format with two decimals; for example, 199 becomes
        // 199.00 with that culture's currency symbol.
        DeliveryPrice = $"{_parameter.DeliveryPrice:C2}";
        DeliveryOverPriceText = $"Доплата за вес, более {_parameter.DeliveryThresholdWeight:F1} кг";
        DeliveryOverPrice = $"{_parameter.DeliveryOverPrice:C2}";

        // A zero amount hides its row. The text is still built, so the row is hidden rather than
        // showing a zero price.
        DeliveryPriceVisible = _parameter.DeliveryPrice != Decimal.Zero;
        DeliveryOverPriceVisible = _parameter.DeliveryOverPrice != Decimal.Zero;
    }

    public string Title
    {
        get
        {
            return (_parameter.ReceivingMethod == ReceivingMethod.ExpressDelivery
                ? "Экспресс-доставка"
                : "Доставка");
        }
    }

    private string _deliveryPriceText;

    public string DeliveryPriceText
    {
        get
        {
            return _deliveryPriceText;
        }
        private set
        {
            // The ordinal comparison skips the notification when the text is identical, so
            // bindings are told only about real changes.
            if (string.Equals(_deliveryPriceText, value, StringComparison.Ordinal)) return;

            _deliveryPriceText = value;
            RaisePropertyChanged();
        }
    }

    private string _deliveryPrice;

    public string DeliveryPrice
    {
        get
        {
            return _deliveryPrice;
        }
        private set
        {
            if (string.Equals(_deliveryPrice, value, StringComparison.Ordinal)) return;

            _deliveryPrice = value;
            RaisePropertyChanged();
        }
    }

    private string _deliveryOverPriceText;

    public string DeliveryOverPriceText
    {
        get
        {
            return _deliveryOverPriceText;
        }
        private set
        {
            if (string.Equals(_deliveryOverPriceText, value, StringComparison.Ordinal)) return;

            _deliveryOverPriceText = value;
            RaisePropertyChanged();
        }
    }

    private string _deliveryOverPrice;

    public string DeliveryOverPrice
    {
        get
        {
            return _deliveryOverPrice;
        }
        private set
        {
            if (string.Equals(_deliveryOverPrice, value, StringComparison.Ordinal)) return;

            _deliveryOverPrice = value;
            RaisePropertyChanged();
        }
    }

    private bool _deliveryPriceVisible;

    public bool DeliveryPriceVisible
    {
        get => _deliveryPriceVisible;
        private set
        {
            if (_deliveryPriceVisible != value) 
            {
                _deliveryPriceVisible = value;
                RaisePropertyChanged();
            }
        }
    }

    private bool _deliveryOverPriceVisible;

    public bool DeliveryOverPriceVisible
    {
        get => _deliveryOverPriceVisible;
        private set
        {
            if (_deliveryOverPriceVisible != value) 
            {
                _deliveryOverPriceVisible = value;
                RaisePropertyChanged();
            }
        }
    }

    /// <summary>
    /// Immutable input for the screen. DeliveryPrice is the cost up to DeliveryThresholdWeight, and
    /// DeliveryOverPrice is the surcharge shown for weight above it.
    /// </summary>
    public class Parameter
    {
        public Parameter(decimal deliveryPrice, decimal deliveryOverPrice, decimal deliveryThresholdWeight, ReceivingMethod receivingMethod)
        {
            DeliveryPrice = deliveryPrice;
            DeliveryOverPrice = deliveryOverPrice;
            DeliveryThresholdWeight = deliveryThresholdWeight;
            ReceivingMethod = receivingMethod;
        }

        public decimal DeliveryPrice { get; }

        public decimal DeliveryOverPrice { get; }

        public decimal DeliveryThresholdWeight { get; }

        public ReceivingMethod ReceivingMethod { get; }
    }
}
