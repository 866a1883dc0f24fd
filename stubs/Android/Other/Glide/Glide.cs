// Stand-in for the Glide image loader (com.bumptech.glide), the library's surface the app calls: set-up
// with a disk cache, a request manager per context that clears a view's pending load, memory trimming,
// and the types of its request listener.
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Bumptech.Glide.Load;
using Bumptech.Glide.Load.Engine;
using Bumptech.Glide.Load.Engine.Cache;
using Bumptech.Glide.Request.Target;

namespace Bumptech.Glide
{
    [Register("com/bumptech/glide/Glide")]
    public class Glide : Java.Lang.Object
    {
        private static Glide _instance;

        private Glide(GlideBuilder builder) => DiskCacheFactory = builder?.DiskCacheFactory;

        internal InternalCacheDiskCacheFactory DiskCacheFactory { get; }

        public static void Init(Context context, GlideBuilder builder) => _instance = new Glide(builder);

        public static Glide Get(Context context) => _instance ??= new Glide(null);

        public static RequestManager With(Context context) => new RequestManager(Get(context));

        public void OnTrimMemory(Android.Content.TrimMemory level)
        {
        }
    }

    [Register("com/bumptech/glide/GlideBuilder")]
    public sealed class GlideBuilder : Java.Lang.Object
    {
        internal InternalCacheDiskCacheFactory DiskCacheFactory { get; private set; }

        public GlideBuilder SetDiskCache(InternalCacheDiskCacheFactory diskCacheFactory)
        {
            DiskCacheFactory = diskCacheFactory;
            return this;
        }
    }

    [Register("com/bumptech/glide/RequestManager")]
    public class RequestManager : Java.Lang.Object
    {
        internal RequestManager(Glide glide)
        {
        }

        /// <summary>Cancels a pending load into the view (none is ever pending here).</summary>
        public void Clear(View view)
        {
        }
    }
}

namespace Bumptech.Glide.Load.Engine.Cache
{
    [Register("com/bumptech/glide/load/engine/cache/InternalCacheDiskCacheFactory")]
    public sealed class InternalCacheDiskCacheFactory : Java.Lang.Object
    {
        public InternalCacheDiskCacheFactory(Context context, long diskCacheSize)
        {
            DiskCacheSize = diskCacheSize;
        }

        public long DiskCacheSize { get; }
    }
}

namespace Bumptech.Glide.Load
{
    [Register("com/bumptech/glide/load/DataSource")]
    public sealed class DataSource : Java.Lang.Object
    {
        public static readonly DataSource Local = new DataSource();
        public static readonly DataSource Remote = new DataSource();
        public static readonly DataSource DataDiskCache = new DataSource();
        public static readonly DataSource ResourceDiskCache = new DataSource();
        public static readonly DataSource MemoryCache = new DataSource();

        private DataSource()
        {
        }
    }
}

namespace Bumptech.Glide.Load.Engine
{
    [Register("com/bumptech/glide/load/engine/GlideException")]
    public sealed class GlideException : Java.Lang.Exception
    {
        public GlideException(string detailMessage) : base(detailMessage)
        {
        }
    }
}

namespace Bumptech.Glide.Request.Target
{
    [Register("com/bumptech/glide/request/target/Target")]
    public interface ITarget : IJavaObject
    {
    }
}

namespace Bumptech.Glide.Request
{
    [Register("com/bumptech/glide/request/RequestListener")]
    public interface IRequestListener : IJavaObject
    {
        bool OnLoadFailed(GlideException e, Java.Lang.Object model, ITarget target, bool isFirstResource);

        bool OnResourceReady(Java.Lang.Object resource, Java.Lang.Object model, ITarget target, DataSource dataSource, bool isFirstResource);
    }
}
