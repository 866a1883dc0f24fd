namespace Lanmerio.Common.Ecom.Cart.Enums
{
    /// <summary>
    ///     Тип оплаты
    /// </summary>
    public enum PaymentType
    {
        /// <summary>
        ///     Не указан
        /// </summary>
        NotDefined = 0,

        /// <summary>
        ///     Онлайн
        /// </summary>
        Online = 1,

        /// <summary>
        ///     Оффлайн
        /// </summary>
        Offline = 2
    }
}
