// Stand-in for the Yandex AppMetrica Android SDK (com.yandex.metrica.ecommerce): the e-commerce events and
// the screen, product, price, cart item and order objects they carry, built and kept; reporting them is
// accepted (see YandexMetrica).
using System.Collections.Generic;
using Android.Runtime;

namespace Com.Yandex.Metrica.Ecommerce
{
    [Register("com/yandex/metrica/ecommerce/ECommerceEvent")]
    public class ECommerceEvent : Java.Lang.Object
    {
        private ECommerceEvent(string type, Java.Lang.Object subject, Java.Lang.Object context = null)
        {
            Type = type;
            Subject = subject;
            Context = context;
        }

        public string Type { get; }

        public Java.Lang.Object Subject { get; }

        public Java.Lang.Object Context { get; }

        public static ECommerceEvent ShowScreenEvent(ECommerceScreen screen) => new ECommerceEvent("show_screen", screen);

        public static ECommerceEvent ShowProductCardEvent(ECommerceProduct product, ECommerceScreen screen) => new ECommerceEvent("show_product_card", product, screen);

        public static ECommerceEvent ShowProductDetailsEvent(ECommerceProduct product, ECommerceReferrer referrer) => new ECommerceEvent("show_product_details", product, referrer);

        public static ECommerceEvent AddCartItemEvent(ECommerceCartItem cartItem) => new ECommerceEvent("add_cart_item", cartItem);

        public static ECommerceEvent RemoveCartItemEvent(ECommerceCartItem cartItem) => new ECommerceEvent("remove_cart_item", cartItem);

        public static ECommerceEvent BeginCheckoutEvent(ECommerceOrder order) => new ECommerceEvent("begin_checkout", order);

        public static ECommerceEvent PurchaseEvent(ECommerceOrder order) => new ECommerceEvent("purchase", order);
    }

    [Register("com/yandex/metrica/ecommerce/ECommerceScreen")]
    public class ECommerceScreen : Java.Lang.Object
    {
        public string Name { get; private set; }

        public string SearchQuery { get; private set; }

        public IDictionary<string, string> Payload { get; private set; }

        public ECommerceScreen SetName(string name)
        {
            Name = name;
            return this;
        }

        public ECommerceScreen SetSearchQuery(string searchQuery)
        {
            SearchQuery = searchQuery;
            return this;
        }

        public ECommerceScreen SetPayload(IDictionary<string, string> payload)
        {
            Payload = payload;
            return this;
        }
    }

    [Register("com/yandex/metrica/ecommerce/ECommerceReferrer")]
    public class ECommerceReferrer : Java.Lang.Object
    {
        public ECommerceScreen Screen { get; private set; }

        public ECommerceReferrer SetScreen(ECommerceScreen screen)
        {
            Screen = screen;
            return this;
        }
    }

    [Register("com/yandex/metrica/ecommerce/ECommerceAmount")]
    public class ECommerceAmount : Java.Lang.Object
    {
        public ECommerceAmount(double amount, string unit) : this(new Java.Math.BigDecimal((decimal)amount), unit)
        {
        }

        public ECommerceAmount(Java.Math.BigDecimal amount, string unit)
        {
            Amount = amount;
            Unit = unit;
        }

        public Java.Math.BigDecimal Amount { get; }

        public string Unit { get; }
    }

    [Register("com/yandex/metrica/ecommerce/ECommercePrice")]
    public class ECommercePrice : Java.Lang.Object
    {
        public ECommercePrice(ECommerceAmount fiat) => Fiat = fiat;

        public ECommerceAmount Fiat { get; }
    }

    [Register("com/yandex/metrica/ecommerce/ECommerceProduct")]
    public class ECommerceProduct : Java.Lang.Object
    {
        public ECommerceProduct(string sku) => Sku = sku;

        public string Sku { get; }

        public string Name { get; private set; }

        public IList<string> CategoriesPath { get; private set; }

        public ECommercePrice ActualPrice { get; private set; }

        public ECommercePrice OriginalPrice { get; private set; }

        public IDictionary<string, string> Payload { get; private set; }

        public ECommerceProduct SetName(string name)
        {
            Name = name;
            return this;
        }

        public ECommerceProduct SetCategoriesPath(IList<string> categoriesPath)
        {
            CategoriesPath = categoriesPath;
            return this;
        }

        public ECommerceProduct SetActualPrice(ECommercePrice actualPrice)
        {
            ActualPrice = actualPrice;
            return this;
        }

        public ECommerceProduct SetOriginalPrice(ECommercePrice originalPrice)
        {
            OriginalPrice = originalPrice;
            return this;
        }

        public ECommerceProduct SetPayload(IDictionary<string, string> payload)
        {
            Payload = payload;
            return this;
        }
    }

    [Register("com/yandex/metrica/ecommerce/ECommerceCartItem")]
    public class ECommerceCartItem : Java.Lang.Object
    {
        public ECommerceCartItem(ECommerceProduct product, ECommercePrice revenue, double quantity)
        {
            Product = product;
            Revenue = revenue;
            Quantity = quantity;
        }

        public ECommerceProduct Product { get; }

        public ECommercePrice Revenue { get; }

        public double Quantity { get; }

        public ECommerceReferrer Referrer { get; private set; }

        public ECommerceCartItem SetReferrer(ECommerceReferrer referrer)
        {
            Referrer = referrer;
            return this;
        }
    }

    [Register("com/yandex/metrica/ecommerce/ECommerceOrder")]
    public class ECommerceOrder : Java.Lang.Object
    {
        public ECommerceOrder(string identifier, IList<ECommerceCartItem> cartItems)
        {
            Identifier = identifier;
            CartItems = cartItems;
        }

        public string Identifier { get; }

        public IList<ECommerceCartItem> CartItems { get; }

        public IDictionary<string, string> Payload { get; private set; }

        public ECommerceOrder SetPayload(IDictionary<string, string> payload)
        {
            Payload = payload;
            return this;
        }
    }
}
