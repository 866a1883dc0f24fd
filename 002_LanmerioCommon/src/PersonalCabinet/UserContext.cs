/*
 * Keeps the signed-in user's state: login flag, profile, loyalty card, segments and user and
 * session identifiers. Most of it lives in the "UserContextPreferences" preferences store and is
 * re-read on every get. Each setter writes only when the value changes and then raises
 * PropertyChanged. LogIn and LogOut change the stored state in a fixed order and run the async
 * event handlers around those changes. Logout wipes the whole named store, so identifiers are
 * regenerated the next time they are read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Lanmerio.Common.Cache;
using Lanmerio.Common.DependencyInjection;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Models;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using DryIoc;
using Microsoft.Maui.Storage;

namespace Lanmerio.Common.PersonalCabinet
{
    public class UserContext : IUserContext, INotifyPropertyChanged
    {
        private const string IS_DRIVE_ONBOARDING_SHOWED_CACHE_KEY = "IS_DRIVE_ONBOARDING_SHOWED_CACHE_KEY";
        private const string IS_ONBOARDING_SHOWED_CACHE_KEY = "IS_ONBOARDING_SHOWED_CACHE_KEY";

        private readonly ICache _cache;

        /// <summary>
        /// Read from storage once, when the instance is built; after that the getter returns this
        /// field rather than reading storage again.
        /// </summary>
        private ProfileModel? _profile = PreferencesEx.Get<ProfileModel>(nameof(Profile), "UserContextPreferences");

        /// <summary>
        /// Each event starts with a no-op handler, so GetInvocationList in LogIn and LogOut always
        /// has at least one entry to run.
        /// </summary>
        public event Func<Task> AfterLoggedIn = () => Task.CompletedTask;

        public event Func<Task> AfterLoggedOut = () => Task.CompletedTask;

        public event Func<Task> BeforeLoggedOut = () => Task.CompletedTask;

        public UserContext(ICache cache)
        {
            _cache = cache;

            // Every new instance starts a fresh session id, replacing any stored one.
            GenerateSessionId();
        }

        public bool Authorized
        {
            get => Preferences.Get(nameof(Authorized), false, "UserContextPreferences");
            set
            {
                if (Authorized == value) return;

                Preferences.Set(nameof(Authorized), value, "UserContextPreferences");
                OnPropertyChanged();
            }
        }

        public bool IsSignupWasShown
        {
            get => Preferences.Get(nameof(IsSignupWasShown), false, "UserContextPreferences");
            set
            {
                if (IsSignupWasShown == value) return;

                Preferences.Set(nameof(IsSignupWasShown), value, "UserContextPreferences");
                OnPropertyChanged();
            }
        }

        public bool IsFirstTimeLogin
        {
            // A null sharedName uses the default preferences store, so this flag survives the
            // Preferences.Clear call in LogOut.
            get => Preferences.Get(nameof(IsFirstTimeLogin), true, null);
            set
            {
                if (IsFirstTimeLogin == value) return;

                Preferences.Set(nameof(IsFirstTimeLogin), value, null);
                OnPropertyChanged();
            }
        }

        private bool isJustRegistered;
        public bool IsJustRegistered
        {
            get => isJustRegistered;
            set
            {
                if (isJustRegistered == value)
                    return;

                isJustRegistered = value;
                OnPropertyChanged();
            }
        }
        
        public ProfileModel? Profile
        {
            get => _profile;
            set
            {
                if (Equals(_profile, value))
                    return;

                _profile = PreferencesEx.Set(nameof(Profile), value, "UserContextPreferences");
                OnPropertyChanged();
            }
        }

        public int LoyaltyTriggersTimesShown
        {
            get => Preferences.Get(nameof(LoyaltyTriggersTimesShown), 0, "UserContextPreferences");
            set
            {
                if (LoyaltyTriggersTimesShown == value) return;

                Preferences.Set(nameof(LoyaltyTriggersTimesShown), value, "UserContextPreferences");
                OnPropertyChanged();
            }
        }

        public int PhoneStatus
        {
            // Returns -1 when nothing has been stored.
            get => Preferences.Get(nameof(PhoneStatus), -1, "UserContextPreferences");
            set
            {
                if (PhoneStatus == value) return;

                Preferences.Set(nameof(PhoneStatus), value, "UserContextPreferences");
                OnPropertyChanged();
            }
        }

        public LoyaltyCardEntity? LoyaltyCard
        {
            get => PreferencesEx.Get<LoyaltyCardEntity>(nameof(LoyaltyCard), "UserContextPreferences");
            set
            {
                // The comparison uses a freshly read stored value, so assigning an equal card
                // causes no write and raises no event.
                if (Equals(LoyaltyCard, value))
                    return;

                PreferencesEx.Set(nameof(LoyaltyCard), value, "UserContextPreferences");
                OnPropertyChanged();
            }
        }
        
        public List<string>? LoyaltyProgramSegments
        {
            get => PreferencesEx.Get<List<string>>(nameof(LoyaltyProgramSegments), "UserContextPreferences");
            set
            {
                // For List<string>, Equals compares references, so a list with the same contents
                // still counts as a change and is written.
                if (Equals(LoyaltyProgramSegments, value))
                    return;

                PreferencesEx.Set(nameof(LoyaltyProgramSegments), value, "UserContextPreferences");
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// If no value is stored, for example after LogOut clears the store, a new one is created,
        /// saved and returned.
        /// </summary>
        public string UserGUID => PreferencesEx.Get<string>(nameof(UserGUID), "UserContextPreferences") ?? GenerateUserGUID();

        public string SessionId => PreferencesEx.Get<string>(nameof(SessionId), "UserContextPreferences") ?? GenerateSessionId();

        private bool isAuthorizedAcrossRegistration;

        public bool IsAuthorizedAcrossRegistration
        {
            get => isAuthorizedAcrossRegistration;
            set
            {
                if (isAuthorizedAcrossRegistration == value)
                    return;

                isAuthorizedAcrossRegistration = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Unlike the Profile setter, this always writes and always raises PropertyChanged for
        /// Profile.
        /// </summary>
        public void UpdateProfileWithNotify(ProfileModel? profile, bool needUpdateEmployeeStatus = false)
        {
            // A true employee flag on the current profile is copied onto the incoming object
            // unless needUpdateEmployeeStatus is set. The caller's object is changed in place.
            if (_profile?.IsLanmerioEmployee is true && profile != null && !needUpdateEmployeeStatus)
                profile.IsLanmerioEmployee = true;

            _profile = PreferencesEx.Set(nameof(Profile), profile, "UserContextPreferences");
            OnPropertyChanged(nameof(Profile));
        }

        public async Task LogIn()
        {
            // Authorized is set before the handlers run, so AfterLoggedIn subscribers already see
            // a logged-in state and the new session id.
            Authorized = true;

            // при логине генерируем новый идентификатор сессии
            GenerateSessionId();

            // All handlers start at once and are awaited together. An exception from any of them
            // surfaces only after all have finished, and CleanCache is then skipped. After
            // ConfigureAwait(false), later code may run off the original thread.
            await Task.WhenAll(AfterLoggedIn.GetInvocationList().Cast<Func<Task>>().Select(t => t()))
                .ConfigureAwait(false);

            await CleanCache().ConfigureAwait(false);
        }

        public async Task LogOut()
        {
            // These keys go to the default store, which the Clear below does not touch, so they
            // are reset here explicitly.
            Preferences.Set(IS_DRIVE_ONBOARDING_SHOWED_CACHE_KEY, false);
            Preferences.Set(IS_ONBOARDING_SHOWED_CACHE_KEY, false);

            // BeforeLoggedOut handlers run while Authorized, the profile and the stored data are
            // still present.
            await Task.WhenAll(BeforeLoggedOut.GetInvocationList().Cast<Func<Task>>().Select(t => t()))
                .ConfigureAwait(false);

            Authorized = false;

            LoyaltyCard = new LoyaltyCardEntity
            {
                CardNumber = null,
                CardStatus = LoyaltyCardStatus.None,
                Cvc = null,
                EPointsAmount = 0,
                StampsAmount = 0,
                PointsAmount = 0,
                QrCode = null
            };

            // Removes every value in the named store, including the card written just above,
            // UserGUID and SessionId.
            Preferences.Clear("UserContextPreferences");

            await CleanCache();

            // ITokenService is resolved from the container at call time, not passed to the
            // constructor.
            var tokenService = DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<ITokenService>();
            await tokenService.ClearTokens();

            // The stored profile was removed by the Clear above; this drops the in-memory copy
            // without raising PropertyChanged.
            _profile = null;

            IsJustRegistered = false;

            await Task.WhenAll(AfterLoggedOut.GetInvocationList().Cast<Func<Task>>().Select(t => t()))
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Removes a fixed set of cached entries; both LogIn and LogOut call it.
        /// </summary>
        private Task CleanCache() => _cache.Remove(
                "CachedPhone",
                "CachedEmail",
                "CachedSignUpData",
                "CachedPurchaseHistory",
                "CachedLoyaltyCardEntity");


        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string GenerateUserGUID()
        {
            var key = nameof(UserGUID);
            // Builds "0:" + the current Unix time in seconds as ToBase36 text + ":" + a new GUID.
            var userGuid = $"0:" + ((DateTimeOffset)DateTime.UtcNow).ToUnixTimeSeconds().ToBase36() + ":" + Guid.NewGuid().ToString();

            // PreferencesEx.Set returns the stored value, so the new identifier comes straight
            // back to the UserGUID getter.
            return PreferencesEx.Set(key, userGuid, TimeSpan.FromDays(365), "UserContextPreferences");
        }

        private string GenerateSessionId()
        {
            var key = nameof(SessionId);
            var sessionId = Guid.NewGuid().ToString();

            // Passes a 30-minute span, against 365 days for UserGUID.
            return PreferencesEx.Set(key, sessionId, TimeSpan.FromMinutes(30), "UserContextPreferences");
        }
    }
}
