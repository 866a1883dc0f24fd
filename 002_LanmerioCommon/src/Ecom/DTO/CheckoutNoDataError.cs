#nullable enable

#region

using Lanmerio.Common.Base.Errors.Domain;

#endregion

namespace Lanmerio.Common.Ecom.DTO {
    
    /// <summary>
    /// Domain error for a checkout reply that carried no usable data.
    /// </summary>
    public sealed class CheckoutNoDataError : DomainError {

        /// <summary>
        /// Содержит ответ сервера, является строкой, потому-что может содержать JSON и любые данные
        /// </summary>
        public string? Errors { set; get; }

        /// <summary>
        /// Ссылка, если нужно кому-то дать или куда-то ведет документация
        /// </summary>
        public string? Link { set; get; }

    }

}
