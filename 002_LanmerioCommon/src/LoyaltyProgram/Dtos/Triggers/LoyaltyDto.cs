/*
 * Holds a two-step popup configuration read from snake_case JSON. Step one has an enabled flag, a
 * show count and two lists of popup texts; step two has an enabled flag, lists of texts for
 * positive balance, zero balance and start trigger, and several single messages.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanmerio.Common.LoyaltyProgram.Dtos.Triggers
{
    public class LoyaltyDto
    {
        /// <summary>
        /// Either step is null when its key is absent, so check it before reading IsEnabled.
        /// </summary>
        [JsonProperty("step_one")] public StepOneDto? StepOne { get; set; }

        [JsonProperty("step_two")] public StepTwoDto? StepTwo { get; set; }
    }

    public class StepOneDto
    {
        [JsonProperty("enabled")] public bool IsEnabled { get; set; }

        /// <summary>
        /// Read as-is; nothing here enforces a range, and a missing key leaves 0.
        /// </summary>
        [JsonProperty("show_count")] public int TimesToShowCount { get; set; }

        [JsonProperty("loyalty_popup_texts")] public List<string>? LoyaltyPopupTexts { get; set; }

        [JsonProperty("lanmerio_pay_popup_texts")] public List<string>? LanmerioPayPopupTexts { get; set; }
    }

    public class StepTwoDto
    {
        [JsonProperty("enabled")] public bool IsEnabled { get; set; }

        /// <summary>
        /// These lists are null, not empty, when their keys are missing.
        /// </summary>
        [JsonProperty("positive_balance_texts")]
        public List<string>? PositiveBalanceText { get; set; }

        [JsonProperty("zero_balance_texts")] public List<string>? ZeroBalanceText { get; set; }

        [JsonProperty("on_start_trigger_texts")]
        public List<string>? OnStartTriggerText { get; set; }

        /// <summary>
        /// JSON lanmerio_pay_refill_text is read into a property with a different name.
        /// </summary>
        [JsonProperty("lanmerio_pay_refill_text")]
        public string? APayRefillText { get; set; }

        [JsonProperty("personal_data_warning_text")]
        public string? PersonalDataWarningText { get; set; }

        [JsonProperty("registration_successful_text")]
        public string? RegistrationSuccessfulText { get; set; }

        [JsonProperty("lanmerio_pay_info_message")]
        public string? LanmerioPayInfoMessage { get; set; }
    }
}
