/*
 * Converts personal-cabinet API DTOs into domain models and back. Profile responses become
 * ProfileModel or ProfileWithTokenModel with fixed fallbacks when the profile is missing, and
 * ProfileModel is written back out as ProfileDto. Small helpers translate gender text and the
 * API's "1"/"0" and 1/0 flags, and the subscription mappers are shared by both directions. The
 * class keeps no state, so calls may come in any order.
 */
using System;
using System.Globalization;
using System.Linq;
using Lanmerio.Common.PersonalCabinet.DTO;
using Lanmerio.Common.PersonalCabinet.DomainModels;

namespace Lanmerio.Common.PersonalCabinet {
    static class PersonalCabinetMapper {

        /// <summary>
        /// Casts the raw Result number straight to PhoneStatus, so the API's numbers must match the
        /// enum's underlying values.
        /// </summary>
        public static PhoneStatus ToPhoneStatus(this CheckPhoneDto dto) {
            return (PhoneStatus) dto.Result;
        }

        /// <summary>
        /// Each field is read through Profile?., so a null Profile gives null strings,
        /// Gender.Unknown, an empty Subscribes list, MagentoAccountId 0, false flags and an empty
        /// LoyaltyId instead of an exception. Birthday is parsed with ru-RU rules, so "05.03.1990"
        /// means 5 March 1990, and a non-empty string that is not a date makes DateTime.Parse
        /// throw.
        /// </summary>
        public static ProfileModel ToProfileModel(this ProfileResponseDto responseDto) {
            return new ProfileModel {
                FirstName = responseDto.Profile?.GivenName,
                LastName = responseDto.Profile?.Sn,
                Patronymic = responseDto.Profile?.Patronymic,
                Email = responseDto.Profile?.Mail,
                Phone = responseDto.Profile?.TelNumForReg,
                Gender = responseDto.Profile?.Sex == null ?
                    Gender.Unknown : ToGender(responseDto.Profile.Sex),
                Birthday = responseDto.Profile?.Birthday == null ?
                    (DateTime?) null : DateTime.Parse(responseDto.Profile?.Birthday, new CultureInfo("ru-RU")),
                Region = responseDto.Profile?.Region,
                City = responseDto.Profile?.City,
                SourceRegistration = responseDto.Profile?.SourceRegistration,
                Subscribes = responseDto.Profile?.Subscribes?.Select(x => ToSubscriptionModel(x)).ToList() ?? new(),
                Stores = responseDto.Profile?.Stores,
                Addresses = responseDto.Profile?.Addresses,
                UserStatus = responseDto.Profile?.UserStatus,
                ConfirmPhoneDt = responseDto.Profile?.ConfirmPhoneDt,
                ClientAccountId = responseDto.Profile?.ClientAccountId,
                MagentoAccountId = responseDto.Profile?.MagentoAccountId ?? 0,
                PhoneConfirmation = responseDto.Profile?.PhoneConfirmation ?? false,
                PrivacyPolicyFlag = FromApiBoolString(responseDto.Profile?.PrivacyPolicyFlag),
                LoyaltyFlag = FromIntBoolString(responseDto.Profile?.LoyaltyFlag ?? 0),
                LoyaltyId = responseDto.Profile?.LoyaltyId ?? string.Empty,
                EReceiptEnabled = responseDto.Profile?.EreceiptFlag ?? false,
            };
        }

        /// <summary>
        /// Same mapping as ToProfileModel plus AccessToken as Token, but it sets neither
        /// LoyaltyFlag nor LoyaltyId.
        /// </summary>
        public static ProfileWithTokenModel ToProfileWithTokenModel(this CreateNewAccountResponseDto responseDto) {
            return new ProfileWithTokenModel {
                Token = responseDto.AccessToken,
                FirstName = responseDto.Profile?.GivenName,
                LastName = responseDto.Profile?.Sn,
                Patronymic = responseDto.Profile?.Patronymic,
                Email = responseDto.Profile?.Mail,
                Phone = responseDto.Profile?.TelNumForReg,
                Gender = responseDto.Profile?.Sex == null ?
                    Gender.Unknown : ToGender(responseDto.Profile.Sex),
                Birthday = responseDto.Profile?.Birthday == null ?
                    (DateTime?) null : DateTime.Parse(responseDto.Profile?.Birthday, new CultureInfo("ru-RU")),
                Region = responseDto.Profile?.Region,
                City = responseDto.Profile?.City,
                SourceRegistration = responseDto.Profile?.SourceRegistration,
                Subscribes = responseDto.Profile?.Subscribes?.Select(ToSubscriptionModel).ToList() ?? new(),
                Stores = responseDto.Profile?.Stores,
                Addresses = responseDto.Profile?.Addresses,
                UserStatus = responseDto.Profile?.UserStatus,
                ConfirmPhoneDt = responseDto.Profile?.ConfirmPhoneDt,
                ClientAccountId = responseDto.Profile?.ClientAccountId,
                MagentoAccountId = responseDto.Profile?.MagentoAccountId ?? 0,
                PhoneConfirmation = responseDto.Profile?.PhoneConfirmation ?? false,
                PrivacyPolicyFlag = FromApiBoolString(responseDto.Profile?.PrivacyPolicyFlag),
                EReceiptEnabled = responseDto.Profile?.EreceiptFlag ?? false,
            };
        }

        /// <summary>
        /// Copies the lists of available subscription types and communication types; both DTO lists
        /// must be non-null because Select is called on them directly.
        /// </summary>
        public static SubscriptionsListModel ToSubscriptionModel(this SubscriptionsListDto dto) {
            return new SubscriptionsListModel {
                SubscriptionTypes = dto.SubscriptionTypes.Select(x => new SubscriptionTypeModel {
                    Id = x.Id,
                    Title = x.Title
                }).ToList(),
                SubscriptionCommTypes = dto.SubscriptionCommunicationTypes.Select(x =>
                    new SubscriptionCommunicationModel(x.Id, x.Title)).ToList()
            };
        }

        /// <summary>
        /// Private overload passed as a method group by the profile mappers; CommunicationType and
        /// Type must be non-null.
        /// </summary>
        static SubscriptionModel ToSubscriptionModel(SubscriptionDto dto) {
            return new SubscriptionModel {
                Id = dto.Id,
                StartDate = dto.StartDate,
                EndDate = dto.EndDate,
                CommunicationType = new(dto.CommunicationType.Id, dto.CommunicationType.Title),
                Type = new SubscriptionTypeModel {
                    Id = dto.Type.Id,
                    Title = dto.Type.Title
                }
            };
        }

        /// <summary>
        /// Reverse of ToProfileModel: Birthday is written as dd.MM.yyyy (5 March 1990 gives
        /// "05.03.1990"), the form the ru-RU parse reads back; Gender.Unknown becomes a null Sex,
        /// PrivacyPolicyFlag becomes "1" or "0" and LoyaltyFlag 1 or 0. Subscribes must be non-null
        /// here, unlike on the reading side, which substitutes an empty list.
        /// </summary>
        public static ProfileDto ToProfileDto(this ProfileModel model) {
            return new ProfileDto {
                GivenName = model.FirstName,
                Sn = model.LastName,
                Patronymic = model.Patronymic,
                Mail = model.Email,
                Birthday = model.Birthday?.ToString("dd.MM.yyyy"),
                TelNumForReg = model.Phone,
                Sex = ToGenderString(model.Gender),
                Region = model.Region,
                City = model.City,
                Subscribes = model.Subscribes.Select(ToSubscriptionDto).ToList(),
                Stores = model.Stores,
                Addresses = model.Addresses,
                UserStatus = model.UserStatus,
                ConfirmPhoneDt = model.ConfirmPhoneDt,
                ClientAccountId = model.ClientAccountId,
                MagentoAccountId = model.MagentoAccountId,
                PhoneConfirmation = model.PhoneConfirmation,
                PrivacyPolicyFlag = ToApiBoolString(model.PrivacyPolicyFlag),
                LoyaltyFlag = ToIntBoolString(model.LoyaltyFlag),
                LoyaltyId = model.LoyaltyId,
                EreceiptFlag = model.EReceiptEnabled,
            };
        }

        /// <summary>
        /// Builds fresh nested DTOs from the model; CommunicationType and Type must be non-null.
        /// </summary>
        public static SubscriptionDto ToSubscriptionDto(this SubscriptionModel model) {
            return new SubscriptionDto {
                Id = model.Id,
                StartDate = model.StartDate,
                EndDate = model.EndDate,
                CommunicationType = new SubscriptionCommunicationDto {
                    Id = model.CommunicationType.Id,
                    Title = model.CommunicationType.Title
                },
                Type = new SubscriptionTypeDto {
                    Id = model.Type.Id,
                    Title = model.Type.Title
                }
            };
        }

        public static Gender ToGender(this string genderString) {
            // The true argument ignores case, so any casing of a member name matches;
            // Enum.TryParse also accepts numeric text. Null, empty or unmatched text gives
            // Gender.Unknown.
            if (!Enum.TryParse(genderString, true, out Gender result)) {
                return Gender.Unknown;
            }

            return result;
        }

        public static string? ToGenderString(this Gender gender) {
            // Unknown maps to null rather than "unknown", and other members become their
            // lower-case names, which ToGender reads back because its parse ignores case.
            return gender == Gender.Unknown ? null : gender.ToString().ToLower();
        }

        /// <summary>
        /// Writes the string form of a flag that FromApiBoolString reads.
        /// </summary>
        public static string ToApiBoolString(this bool flag) {
            return flag ? "1" : "0";
        }

        public static bool FromApiBoolString(this string flag) {
            // True only for exactly "1"; null, "0", "true" or " 1" all give false.
            return "1".Equals(flag) ? true : false;
        }

        public static bool FromIntBoolString(this int flag) {
            // Only 1 counts as true, so 0, 2 or -1 all give false.
            return flag == 1;
        }

        /// <summary>
        /// Despite the name it returns an int, 1 or 0, the form FromIntBoolString reads.
        /// </summary>
        public static int ToIntBoolString(this bool flag) {
            return flag ? 1 : 0;
        }

    }
}
