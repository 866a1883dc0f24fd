// Stand-in for Microsoft.Maui.Essentials (its plain net10.0 build throws for device APIs): the main
// screen, as the plain values of a 1080x2400 phone at density 2.625.
namespace Microsoft.Maui.Devices
{
    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 2400, 2.625);
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        /// <summary>In pixels.</summary>
        public double Width { get; }

        /// <summary>In pixels.</summary>
        public double Height { get; }

        public double Density { get; }
    }
}
