#nullable enable

#region Using

using Newtonsoft.Json;

#endregion

namespace Lanmerio.Common.Ecom.DTO {

    /// <summary>
    ///     Товар, который был добавлен или скорректирован в корзине
    /// </summary>
    public class Changed {

        /// <summary>
        ///     Было ли добавление или корректировка
        /// </summary>
        /// <remarks>True для добавления, False для корректировки</remarks>
        [JsonProperty("add", Required = Required.Always)]
        // ReSharper disable once InconsistentNaming
        public bool Add { get; set; }

        /// <summary>
        /// Required.Always: a reply without "offerId" throws on deserialization.
        /// </summary>
        [JsonProperty("offerId", Required = Required.Always)]
        // ReSharper disable once InconsistentNaming
        public long OfferId { get; set; }

        /// <summary>
        /// The key must be present, but a JSON null still passes Required.Always, hence the
        /// nullable array.
        /// </summary>
        [JsonProperty("msg", Required = Required.Always)]
        public string[]? Msg { get; set; }

    }

}
