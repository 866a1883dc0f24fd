/*
 * Carries a product list, initialised empty so it is not null by default, plus an IsAdult flag.
 */
using System.Collections.Generic;
using ProductModels = Lanmerio.Common.Ecom.ProducModels;

namespace Lanmerio.Common.Ecom.Search.Models
{
    public class SearchProducts
    {
        public List<ProductModels.Product> Products { get; set; } = new List<ProductModels.Product>();

        public bool IsAdult { get; set; }
    }
}
