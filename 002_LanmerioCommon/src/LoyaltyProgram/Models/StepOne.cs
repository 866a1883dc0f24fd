/*
 * Settings for the first step: an enabled flag, how many times to show, and two lists of popup
 * texts.
 */
using System.Collections.Generic;
namespace Lanmerio.Common.LoyaltyProgram.Models
{
    public class StepOne
    {
        public bool IsEnabled { get; set; }
        public int TimesToShowCount { get; set; }
        public List<string> LoyaltyPopupTexts { get; set; }
        public List<string> LanmerioPayPopupTexts { get; set; }
    }
}
