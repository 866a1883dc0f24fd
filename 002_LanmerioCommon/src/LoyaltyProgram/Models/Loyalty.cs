/*
 * Groups the StepOne and StepTwo settings into one object.
 */
using Newtonsoft.Json;

namespace Lanmerio.Common.LoyaltyProgram.Models
{
    public class Loyalty
    {
        public StepOne StepOne { get; set; }
        public StepTwo StepTwo { get; set; }
    }
}
