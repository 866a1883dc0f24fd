using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Lanmerio.Common.LoyaltyProgram.Models;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.DomainModels;

namespace Lanmerio.Tests.Profile;

/// <summary>
/// The login state the managers read: a user who is signed in (or not), with the profile and card
/// the test gives. Logging in raises AfterLoggedIn as the app's own context does.
/// </summary>
public class SignedInUser : IUserContext
{
    public event PropertyChangedEventHandler PropertyChanged;
    public event Func<Task> AfterLoggedIn = () => Task.CompletedTask;
    public event Func<Task> AfterLoggedOut = () => Task.CompletedTask;
    public event Func<Task> BeforeLoggedOut = () => Task.CompletedTask;

    public bool Authorized { get; set; } = true;
    public ProfileModel Profile { get; set; } = new() { ClientAccountId = "client-1" };
    public LoyaltyCardEntity LoyaltyCard { get; set; }

    public Task LogIn()
    {
        Authorized = true;
        return AfterLoggedIn();
    }

    public Task LogOut()
    {
        Authorized = false;
        return AfterLoggedOut();
    }

    public void UpdateProfileWithNotify(ProfileModel profile, bool needUpdateEmployeeStatus = false) => Profile = profile;
    public int LoyaltyTriggersTimesShown { get; set; }
    public bool IsFirstTimeLogin { get; set; }
    public bool IsJustRegistered { get; set; }
    public bool IsSignupWasShown { get; set; }
    public int PhoneStatus { get; set; }
    public bool IsAuthorizedAcrossRegistration { get; set; }
    public List<string> LoyaltyProgramSegments { get; set; }
    public string SessionId => "session-1";
    public string UserGUID => "user-1";
}
