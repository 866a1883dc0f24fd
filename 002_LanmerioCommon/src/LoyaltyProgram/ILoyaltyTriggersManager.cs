/*
 * Contract for the loyalty trigger popups: for each source screen, whether step one or step two is
 * enabled and the lines to show (step two takes no source), plus fixed texts and a count of
 * step-one numbers.
 */
using System.Collections.Generic;
using Lanmerio.Common.LoyaltyProgram.Enums;

namespace Lanmerio.Common.LoyaltyProgram;

public interface ILoyaltyTriggersManager
{
    int StepOneNumbersToShow { get; }

    string APayRefillString { get; }

    string PersonalDataWarningString { get; }

    string RegistrationSuccessfulString { get; }

    string LanmerioPayInfoMessage { get; }

    bool IsStepOneLoyaltyEnabled(LoyaltyTriggerSource source);

    bool IsStepTwoLoyaltyEnabled(LoyaltyTriggerSource source);

    List<string> ShowStepOneLoyalty(LoyaltyTriggerSource source);

    List<string> ShowStepTwoLoyalty();
}
