namespace Lanmerio.Common.Ecom;

/// <summary>
/// Kind of a catalogue category, from its code (Mapper.MapCategoryType) or set for the fixed
/// SuperPrice and CashbackAvailable entries; None is another name of Unknown.
/// </summary>
public enum CategoryType
{
    Unknown,
    SuperPrice,
    CashbackAvailable,
    Meat,
    Bread,
    Milk,
    FrozenProducts,
    Fish,
    Vegetables,
    Cooking,
    Drinks,
    Grocery,
    Nuts,
    Tea,
    Confectionery,
    Health,
    PetSupplies,
    ForKids,
    Cleaning,
    Beauty,
    Sausages,
    Clothes,
    Books,
    Sport,
    Papers,
    Party,
    Electronic,
    Supplies,
    Furniture,
    Construction,
    Auto,
    Home,
    Toys,
    Luggage,
    CountryHouse,
    Bakery,
    Alcohol,
    Iqos,
    OwnProduction,
    NewYear,
    HealthProtection,
    ChillOnCountryHouse,
    ProuctsByWeight,
    None = Unknown
}
