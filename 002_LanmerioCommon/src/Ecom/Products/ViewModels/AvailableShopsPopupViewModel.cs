/*
 * A popup listing the shops that stock a product. Its Parameter is built from a product tile: it
 * takes the shops from the product's stock and fills in each missing quantity text using the
 * price's unit type. The view model's constructor keeps that list as it is and shows it under a
 * fixed title.
 */
using System.Collections.Generic;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.ProducModels.ViewModels;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Platforms.Resources;

namespace Lanmerio.Common.Ecom.Products.ViewModels;

public class AvailableShopsPopupViewModel : ScreenViewModel
{
    private UICommand closeCommand = new();

    public AvailableShopsPopupViewModel(Parameter parameter)
    {
        AvailableShops = parameter.AvailableShops;
    }

    public UICommand CloseCommand 
    { 
        get => closeCommand;
        private set
        {
            if (Equals(closeCommand, value))
            {
                return;
            }
            closeCommand = value;
            RaisePropertyChanged(nameof(CloseCommand));
        }
    }

    public List<AvailableShop> AvailableShops { get; }

    public string Title => "Список магазинов";

    /// <summary>
    /// The shops of a product tile that have the product, with their quantity in its unit.
    /// </summary>
    public class Parameter
    {
        /// <summary>
        /// Used when the parameter is deserialized with Json.NET. AvailableShops stays null until
        /// it is set.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public Parameter()
        {
        }

        public Parameter(ProductItemViewModel productItem)
        {
            // A product without a price is treated as sold by the unit.
            var unitType = productItem.Product.Price?.UnitType ?? ProductUnitType.Unit;
            AvailableShops = productItem.Product.Stock?.Shops ?? new List<AvailableShop>();
            // The list is the product's own Stock.Shops and not a copy, so this writes QtyText
            // onto those shop objects. Texts that are already set are kept, and a missing Qty
            // counts as 0.
            AvailableShops.ForEach(shop => shop.QtyText ??= ProductsConverter.FromProductToQty(shop.Qty ?? 0, unitType));
        }

        public List<AvailableShop> AvailableShops { get; set; }
    }
}
