using Newtonsoft.Json;

namespace Lanmerio.Common.Ecom.DTO
{
    /// <summary>
    /// Store opening hours; both keys are required, so a payload lacking either fails to
    /// deserialize with a Newtonsoft.Json exception.
    /// </summary>
    public class TimeWorkDto
    {
        /// <summary>
        /// Время работы в рабочие дни
        /// </summary>
        [JsonProperty("workdays", Required = Required.Always)]
        public WorkHoursDto Workdays { get; set; }

        /// <summary>
        /// Время работы в выходные дни
        /// </summary>
        [JsonProperty("weekends", Required = Required.Always)]
        public WorkHoursDto Weekends { get; set; }
    }
}
