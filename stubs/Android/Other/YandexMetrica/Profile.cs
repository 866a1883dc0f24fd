// Stand-in for the Yandex AppMetrica Android SDK (com.yandex.metrica.profile): the user profile and its
// attribute updates, built and kept; reporting them is accepted (see YandexMetrica).
using System.Collections.Generic;
using Android.Runtime;

namespace Com.Yandex.Metrica.Profile
{
    /// <summary>One change to the profile: an attribute and its value.</summary>
    [Register("com/yandex/metrica/profile/UserProfileUpdate")]
    public class UserProfileUpdate : Java.Lang.Object
    {
        internal UserProfileUpdate(string key, object value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }

        public object Value { get; }
    }

    [Register("com/yandex/metrica/profile/UserProfile")]
    public class UserProfile : Java.Lang.Object
    {
        private UserProfile(IReadOnlyList<UserProfileUpdate> updates) => UserProfileUpdates = updates;

        public IReadOnlyList<UserProfileUpdate> UserProfileUpdates { get; }

        public static Builder NewBuilder() => new Builder();

        [Register("com/yandex/metrica/profile/UserProfile$Builder")]
        public class Builder : Java.Lang.Object
        {
            private readonly List<UserProfileUpdate> _updates = new List<UserProfileUpdate>();

            internal Builder()
            {
            }

            public Builder Apply(UserProfileUpdate update)
            {
                _updates.Add(update);
                return this;
            }

            public UserProfile Build() => new UserProfile(_updates.ToArray());
        }
    }

    [Register("com/yandex/metrica/profile/Attribute")]
    public class Attribute : Java.Lang.Object
    {
        public static StringAttribute Name() => new StringAttribute("appmetrica_name");

        public static GenderAttribute Gender() => new GenderAttribute();

        public static BirthDateAttribute BirthDate() => new BirthDateAttribute();

        public static BooleanAttribute NotificationsEnabled() => new BooleanAttribute("appmetrica_notifications_enabled");

        public static BooleanAttribute CustomBoolean(string key) => new BooleanAttribute(key);
    }

    [Register("com/yandex/metrica/profile/StringAttribute")]
    public class StringAttribute : Java.Lang.Object
    {
        private readonly string _key;

        internal StringAttribute(string key) => _key = key;

        public UserProfileUpdate WithValue(string value) => new UserProfileUpdate(_key, value);
    }

    [Register("com/yandex/metrica/profile/BooleanAttribute")]
    public class BooleanAttribute : Java.Lang.Object
    {
        private readonly string _key;

        internal BooleanAttribute(string key) => _key = key;

        public UserProfileUpdate WithValue(bool value) => new UserProfileUpdate(_key, value);
    }

    [Register("com/yandex/metrica/profile/GenderAttribute")]
    public class GenderAttribute : Java.Lang.Object
    {
        internal GenderAttribute()
        {
        }

        public UserProfileUpdate WithValue(Gender value) => new UserProfileUpdate("appmetrica_gender", value);

        [Register("com/yandex/metrica/profile/GenderAttribute$Gender")]
        public sealed class Gender : Java.Lang.Object
        {
            public static readonly Gender Male = new Gender("M");
            public static readonly Gender Female = new Gender("F");
            public static readonly Gender Other = new Gender("O");

            private readonly string _value;

            private Gender(string value) => _value = value;

            public override string ToString() => _value;
        }
    }

    [Register("com/yandex/metrica/profile/BirthDateAttribute")]
    public class BirthDateAttribute : Java.Lang.Object
    {
        internal BirthDateAttribute()
        {
        }

        public UserProfileUpdate WithBirthDate(int year, int month, int day) => new UserProfileUpdate("appmetrica_birth_date", new System.DateTime(year, month, day));
    }
}
