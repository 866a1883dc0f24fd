// Stand-in for Microsoft.Maui.Essentials (its plain net10.0 build throws for device APIs): the device's
// facts, as plain values of an Android phone.
using System;

namespace Microsoft.Maui.Devices
{
    /// <summary>
    /// Each property returns the fixed value of one Android phone, unlike MAUI, which reads the
    /// platform, OS version, model and manufacturer from the running device.
    /// </summary>
    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;

        public static string VersionString => "14";

        public static string Model => "Pixel 7";

        public static string Manufacturer => "Google";
    }

    /// <summary>An operating system, compared by name.</summary>
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string _name;

        private DevicePlatform(string name) => _name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public static DevicePlatform Create(string name) => new DevicePlatform(name);

        public bool Equals(DevicePlatform other) => string.Equals(_name, other._name, StringComparison.Ordinal);

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => _name?.GetHashCode() ?? 0;

        public override string ToString() => _name ?? string.Empty;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }
}
