/*
 * Settings for the second step: an enabled flag; text lists for positive balance, zero balance and
 * start trigger; and single texts for refill, personal data warning, registration success and
 * info.
 */
using System.Collections.Generic;
namespace Lanmerio.Common.LoyaltyProgram.Models
{
    public class StepTwo
    {
        public bool IsEnabled { get; set; }
        public List<string> PositiveBalanceTexts { get; set; }
        public List<string> ZeroBalanceText { get; set; }
        public List<string> OnStartTriggerText { get; set; }
        public string APayRefillText { get; set; }
        public string PersonalDataWarningText { get; set; }
        public string RegistrationSuccessfulText { get; set; }
        public string LanmerioPayInfoMessage { get; set; }
    }
}
