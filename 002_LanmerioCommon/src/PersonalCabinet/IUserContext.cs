/*
 * Shared user session state: the authorization flag, profile, loyalty card, onboarding counters
 * and flags, and identifiers. It raises PropertyChanged for bindings and offers async login and
 * logout hooks.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Lanmerio.Common.LoyaltyProgram.Models;
using Lanmerio.Common.PersonalCabinet.DomainModels;

namespace Lanmerio.Common.PersonalCabinet;

public interface IUserContext : INotifyPropertyChanged
{
    /// <summary>
    /// Handlers are Func&lt;Task&gt;; invoking a multicast delegate directly returns only the last
    /// handler's task, so each handler must be invoked and awaited separately.
    /// </summary>
    event Func<Task> AfterLoggedIn;

    event Func<Task> AfterLoggedOut;

    event Func<Task> BeforeLoggedOut;

    bool                Authorized { get; }
    ProfileModel?       Profile    { get; set; }
    LoyaltyCardEntity?  LoyaltyCard { get; set; }
    Task                LogIn();
    Task                LogOut();
    /// <summary>
    /// The profile parameter is named profilebool; the employee-status update is off unless
    /// requested.
    /// </summary>
    void                UpdateProfileWithNotify(ProfileModel profilebool, bool needUpdateEmployeeStatus = false);
    int                 LoyaltyTriggersTimesShown        { get; set; }
    bool                IsFirstTimeLogin                 { get; set; }
    bool                IsJustRegistered                 { get; set; }
    bool                IsSignupWasShown                 { get; set; }
    /// <summary>
    /// Held as an int, not as the PhoneStatus enum.
    /// </summary>
    int                 PhoneStatus                      { get; set; }
    bool                IsAuthorizedAcrossRegistration   { get; set; }
    List<string>?       LoyaltyProgramSegments           { get; set; }
    string?             SessionId                        { get; }
    string?             UserGUID                         { get; }
}
