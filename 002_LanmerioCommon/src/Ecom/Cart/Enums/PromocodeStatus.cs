namespace Lanmerio.Common.Ecom.Cart.Enums
{
    /// <summary>
    ///     Статус промокода
    /// </summary>
    public enum PromocodeStatus
    {
        /// <summary>
        ///     Не указан
        /// </summary>
        None = 0,

        /// <summary>
        ///     Активен
        /// </summary>
        Active = 4
    }
}
