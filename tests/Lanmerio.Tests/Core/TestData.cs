/*
 * Holds canned server answers and a product factory for the tests: regions and stores as JSON, and
 * offers built from only the values a test cares about.
 */
using System.Collections.Generic;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.Products;

namespace Lanmerio.Tests.Core
{
    internal static class TestData
    {
        /// <summary>
        /// Two regions, with Moscow marked as the default; the store JSON refers to them as
        /// region_id 1 and 2.
        /// </summary>
        public const string RegionsJson = "{\"regions\":["
            + "{\"id\":1,\"fias_id\":\"0c5b2444-70a0-4932-980c-b4dc0d3f02b5\",\"name\":\"Москва\",\"default\":true},"
            + "{\"id\":2,\"fias_id\":\"c2deb16a-0330-4f05-821f-1d09c93331e6\",\"name\":\"Санкт-Петербург\",\"default\":false}]}";

        /// <summary>
        /// One opening-hours fragment spliced into every store: workdays 08:00–22:00, weekends
        /// 09:00–21:00.
        /// </summary>
        private const string Week = "\"time_work\":{\"workdays\":{\"open\":\"08:00\",\"close\":\"22:00\"},\"weekends\":{\"open\":\"09:00\",\"close\":\"21:00\"}}";

        /// <summary>Two Moscow stores (the second is the city's default), one in Saint Petersburg and one in a region the app does not know.</summary>
        public const string ShopsJson = "{\"shops\":["
            + "{\"merchant_id\":11,\"name\":\"Тверская\",\"region_id\":1," + Week + ",\"receive_methods\":[2],\"payment_methods\":[1,2],\"default\":false},"
            + "{\"merchant_id\":12,\"name\":\"Ленинский\",\"region_id\":1," + Week + ",\"receive_methods\":[1,2],\"payment_methods\":[1],\"default\":true,"
            + "\"delivery\":{\"cost_min\":1000,\"cost_free\":3000},\"pickup\":{\"cost_min\":500,\"cost_min_adult\":700}},"
            + "{\"merchant_id\":21,\"name\":\"Невский\",\"region_id\":2," + Week + ",\"receive_methods\":[2],\"payment_methods\":[2],\"default\":true},"
            + "{\"merchant_id\":99,\"name\":\"Неизвестный\",\"region_id\":9," + Week + ",\"receive_methods\":[2],\"payment_methods\":[2],\"default\":true}]}";

        /// <summary>
        /// The id fills the first two constructor arguments and also gives the name and codes, so
        /// Offer(7, 50, 1, 10) is named "Товар 7" with codes "code7" and "7". The flag after the
        /// old price is true exactly when an old price is given. A size adds one "size"
        /// modification keyed by that value; without a size the list is empty.
        /// </summary>
        public static ProductOffer Offer(long id, double price, double qty, double stock, double step = 1, double? oldPrice = null, ProductUnitType unit = ProductUnitType.Piece, string size = null) =>
            new ProductOffer(id, id, qty, "Товар " + id, price, oldPrice, oldPrice != null, null, 0.5, null, stock, null,
                unit, step, "code" + id, id.ToString(), false, false, size == null ? new List<SelectedModification>()
                    : new List<SelectedModification> { new("size", "Размер", new ProductModificationValue { Key = size }) }, null, null, null);
    }
}
