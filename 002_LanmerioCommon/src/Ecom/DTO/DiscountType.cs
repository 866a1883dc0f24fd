namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    ///     Тип скидки
    /// </summary>
    public enum DiscountType
    {
        /// <summary>
        ///     Неизвестный
        /// </summary>
        Unknown = 0,

        /// <summary>
        ///     На товар
        /// </summary>
        Product = 1,

        /// <summary>
        ///     На доставку
        /// </summary>
        Delivery = 2,

        /// <summary>
        ///     На корзину
        /// </summary>
        Cart = 3,

        /// <summary>
        ///     Индивидуальная
        /// </summary>
        Personal = 4,

        /// <summary>
        ///     По промокоду
        /// </summary>
        PromoCode = 5
    }
}
