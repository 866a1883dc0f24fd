using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    /// Тэги
    /// </summary>
    public class Tag
    {
        /// <summary>
        /// Идентификатор группы тэгов
        /// </summary>
        [JsonProperty("id", Required = Required.Always)]
        public long Id { get; set; }

        /// <summary>
        /// Наименование группы тэгов
        /// </summary>
        [JsonProperty("name", Required = Required.Always)]
        public string Name { get; set; }

        /// <summary>
        /// Позиция для сортировкии
        /// </summary>
        [JsonProperty("sort", Required = Required.Always)]
        public int Sort { get; set; }

    }

}
