/*
 * Converts catalogue DTOs into domain models: categories with their nested items, brands, sort
 * selections, and cart offers turned back into catalogue products. Category mapping recurses over
 * Items and over the default sort map. It resolves the image link provider from the static DI
 * resolver on every call, including each recursive one, so the container must be set up before any
 * mapping runs. The category type comes from an exact match of the category code against a fixed
 * table.
 */
using AsyncAwaitBestPractices;
using Lanmerio.Common.DependencyInjection;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Ecom.ProducModels;
using DryIoc;

namespace Lanmerio.Common.Ecom
{
    public static class Mapper
    {
        public static Category Map(CategoryDto dto)
        {
            var imageLinkProvider = DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<IEcomImageLinkProvider>();
            // IsAdult becomes false when the DTO leaves it null, and a null Code is replaced by
            // the empty string before the type lookup, which yields Unknown. DefaultSortMap is
            // kept only when the DTO has exactly three entries; with two, none or a null map it
            // becomes null. Each kept value goes through Map(ProductSortSelectionDto).
            var result = new Category
            {
                Id = dto.Id,
                Code = dto.Code,
                Icon = dto.Icon,
                Image = dto.Image,
                IsAdult = dto.IsAdult ?? false,
                Name = dto.Name,
                Type = MapCategoryType(dto.Code ?? string.Empty),
                ProductsCount = dto.ProductsCount,
                TopCategoryImageUrl = imageLinkProvider.BuildLink(dto.TopCategoryImageId),
                DefaultSortMap = (dto.DefaultSortMap?.Count ?? 0) == 3
                    ? dto.DefaultSortMap?.ToDictionary(kvp => kvp.Key,
                        kvp => Map(kvp.Value))
                    : null
            };

            // Items keeps the Category default when the DTO has none. Otherwise each child is
            // mapped by this same method, so the depth follows the payload.
            if (dto.Items != null)
            {
                var items = dto.Items.Select(item => Map(item)).ToList();
                result.Items = items;
            }

            return result;
        }

        public static Brand Map(BrandResponseDto dto)
        {
            // Any exception while mapping categories yields a brand with the same id and an empty
            // list, so one malformed child never fails the brand.
            try
            {
                // A null Categories gives an empty list, and Select(Map) binds to
                // Map(CategoryDto).
                return new Brand(dto.Id, dto.Categories?.Select(Map).ToList() ?? new List<Category>());
            }
            catch (Exception)
            {
                return new Brand(dto.Id, new (0));
            }
        }
        
        /// <summary>
        /// The catalogue product of a cart offer, for the screens that take a Product (favorites);
        /// a per-100 g price, kept per kilogram in the offer, goes back per 100 g.
        /// </summary>
        public static Product Map(this Cart.ProductOffer offer)
        {
            // A null offer Id becomes -1. For Gram_100 the price is divided by ten, so an offer
            // price of 250 becomes 25; other unit types keep the price as it is. OldPrice is not
            // divided, and a null OldPrice becomes 0.
            return new Product
            {
                Id = offer.Id ?? -1,
                ProductId = offer.ProductId.ToString(),
                Code = offer.Code,
                Title = offer.Name,
                Name = offer.Name,
                CategoryCodes = offer.CategoryCodes,
                Price = new Products.Price { Value = offer.UnitType == Products.ProductUnitType.Gram_100 ? offer.Price / 10 : offer.Price, UnitType = offer.UnitType },
                OldPrice = new Products.Price { Value = offer.OldPrice ?? 0, UnitType = offer.UnitType },
                Stock = new Products.Stock { Qty = offer.LastKnownStock },
                IsAdult = offer.IsAdult,
                IsNew = offer.IsNew,
                IsSaleActive = offer.IsSaleActive,
                Weight = offer.Weight,
                Image = new Image { Id = offer.ImageId },
                GimaId = offer.GimaId,
                BasketStep = offer.BasketStep,
                Discount = offer.Discount,
                Collectible = offer.Collectible,
                Cashback = offer.Cashback,
                PlusOnePromotion = offer.PlusOnePromotion
            };
        }

        /// <summary>
        /// Direction and field are copied unchanged; this is called for each kept value of a
        /// category's default sort map.
        /// </summary>
        public static ProductSortSelection Map(ProductSortSelectionDto dto)
        {
            return new ProductSortSelection()
            {
                Direction = dto.Direction,
                Field = dto.Field
            };
        }

        /// <summary>
        /// Called with the category code rather than an icon. The match is exact and
        /// case-sensitive, and any code not listed, including the empty string, maps to Unknown.
        /// </summary>
        static CategoryType MapCategoryType(string icon)
        {
            // Supporting a new code needs both a case here and a matching CategoryType member.
            return icon switch
            {
                "ptica-myaso" => CategoryType.Meat,
                "hleb-torty" => CategoryType.Bread,
                "moloko-syr-yayca" => CategoryType.Milk,
                "zamorozhennye-produkty" => CategoryType.FrozenProducts,
                "ryba-ikra-moreprodukty" => CategoryType.Fish,
                "ovoschi-frukty-zelen-griby-yagody" => CategoryType.Vegetables,
                "kulinariya" => CategoryType.Cooking,
                "voda-soki-napitki" => CategoryType.Drinks,
                "bakaleya" => CategoryType.Grocery,
                "orehi-suhofrukty-sneki" => CategoryType.Nuts,
                "chay-kofe-sladosti" => CategoryType.Tea,
                "konditerskie_izdeliya" => CategoryType.Confectionery,
                "zdorovyy-vybor" => CategoryType.Health,
                "zootovary" => CategoryType.PetSupplies,
                "vse-dlya-detey" => CategoryType.ForKids,
                "uborka-i-bytovaya-himiya" => CategoryType.Cleaning,
                "krasota-i-gigiena" => CategoryType.Beauty,
                "kolbasnye-izdeliya" => CategoryType.Sausages,
                "odezhda-obuv-i-aksessuary" => CategoryType.Clothes,
                "knigi-zhurnaly" => CategoryType.Books,
                "sport-i-otdyh" => CategoryType.Sport,
                "kanctovary" => CategoryType.Papers,
                "dlya-prazdnika" => CategoryType.Party,
                "elektronika" => CategoryType.Electronic,
                "bytovaya-tehnika" => CategoryType.Supplies,
                "mebel" => CategoryType.Furniture,
                "stroitelstvo-i-remont" => CategoryType.Construction,
                "avtotovary" => CategoryType.Auto,
                "tovary-dlya-doma" => CategoryType.Home,
                "igrushki-1" => CategoryType.Toys,
                "bagazh" => CategoryType.Luggage,
                "tovary-dlya-dachi" => CategoryType.CountryHouse,
                "hlebnaya-vypechka" => CategoryType.Bakery,
                "alkogol" => CategoryType.Alcohol,
                "sistemy-nagrevaniya-i-elektronnye-sigarety" => CategoryType.Iqos,
                "gotovim_dlya_vas" => CategoryType.OwnProduction,
                "novyy_god" => CategoryType.NewYear,
                "zabota_o_zdorove" => CategoryType.HealthProtection,
                "otdyh_na_dache" => CategoryType.ChillOnCountryHouse,
                "produkty_na_ves" => CategoryType.ProuctsByWeight,
                _ => CategoryType.Unknown
            };
        }
    }
}
