// Stand-in for SkiaSharp.Skottie and SkiaSharp.Resources (not served here): a Lottie animation read from
// its JSON (size from "w"/"h", duration from the frame rate "fr" and the in/out points "ip"/"op"), its
// builder and resource providers. Rendering a frame draws nothing: the shapes are not interpreted.
using System;
using System.IO;
using System.Text.Json;

namespace SkiaSharp.Resources
{
    public abstract class ResourceProvider : IDisposable
    {
        public void Dispose()
        {
        }
    }

    /// <summary>Serves the animation's data: URIs (embedded images).</summary>
    public sealed class DataUriResourceProvider : ResourceProvider
    {
    }

    /// <summary>Keeps what another provider has served.</summary>
    public sealed class CachingResourceProvider : ResourceProvider
    {
        public CachingResourceProvider(ResourceProvider resourceProvider) => Inner = resourceProvider;

        public ResourceProvider Inner { get; }
    }
}

namespace SkiaSharp.Skottie
{
    public sealed class Animation : IDisposable
    {
        private TimeSpan _frameTime;

        private Animation(SKSize size, double frameRate, double inPoint, double outPoint)
        {
            Size = size;
            Fps = frameRate;
            InPoint = inPoint;
            OutPoint = outPoint;
            Duration = frameRate > 0 ? TimeSpan.FromSeconds((outPoint - inPoint) / frameRate) : TimeSpan.Zero;
        }

        public SKSize Size { get; }

        public double Fps { get; }

        public double InPoint { get; }

        public double OutPoint { get; }

        public TimeSpan Duration { get; }

        public static AnimationBuilder CreateBuilder() => new AnimationBuilder();

        public void SeekFrameTime(TimeSpan time) => _frameTime = time < TimeSpan.Zero ? TimeSpan.Zero : time > Duration ? Duration : time;

        public void Render(SKCanvas canvas, SKRect dst)
        {
        }

        public void Dispose()
        {
        }

        /// <summary>Reads the Lottie header; null when the data is not a Lottie animation.</summary>
        internal static Animation Parse(Stream stream)
        {
            try
            {
                using var document = JsonDocument.Parse(stream);
                var root = document.RootElement;
                if (!root.TryGetProperty("w", out var width) || !root.TryGetProperty("h", out var height) ||
                    !root.TryGetProperty("fr", out var frameRate) || !root.TryGetProperty("op", out var outPoint))
                    return null;
                var inPoint = root.TryGetProperty("ip", out var ip) ? ip.GetDouble() : 0;
                return new Animation(new SKSize((float)width.GetDouble(), (float)height.GetDouble()), frameRate.GetDouble(), inPoint, outPoint.GetDouble());
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }

    public sealed class AnimationBuilder : IDisposable
    {
        internal AnimationBuilder()
        {
        }

        public SkiaSharp.Resources.ResourceProvider ResourceProvider { get; private set; }

        public AnimationBuilder SetResourceProvider(SkiaSharp.Resources.ResourceProvider resourceProvider)
        {
            ResourceProvider = resourceProvider;
            return this;
        }

        public Animation Build(Stream stream) => stream == null ? null : Animation.Parse(stream);

        public void Dispose()
        {
        }
    }
}
