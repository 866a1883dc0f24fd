// Stand-in for Microsoft.Maui.Essentials (its plain net10.0 build throws for device APIs): the vibration
// motor. This host has none: vibrating does nothing.
using System;

namespace Microsoft.Maui.Devices
{
    public static class Vibration
    {
        public static void Vibrate()
        {
        }

        public static void Vibrate(double duration)
        {
        }

        public static void Vibrate(TimeSpan duration)
        {
        }
    }
}
