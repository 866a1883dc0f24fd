namespace Lanmerio.Common.Ecom.Cart.Enums
{
    /// <summary>
    ///     Тип промокода
    /// </summary>
    public enum PromocodeType
    {
        /// <summary>
        ///     Скидка
        /// </summary>
        Discount = 1,

        /// <summary>
        ///     Бесплатная доставка
        /// </summary>
        FreeDelivery = 2,

        /// <summary>
        ///     Подарок
        /// </summary>
        Gift = 3,

        /// <summary>
        ///     Бонус
        /// </summary>
        Bonus = 4
    }
}
