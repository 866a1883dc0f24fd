// Stand-in for the Glide image loader (com.bumptech.glide), the library's surface the app calls: set-up
// with a disk cache, a request manager per context that clears a view's pending load, memory trimming,
// and the types of its request listener, and the request chain (Load, options, listener, Into). No
// image is fetched here: a request shows its placeholder, as Glide does until a load completes.
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Bumptech.Glide.Load;
using Bumptech.Glide.Load.Engine;
using Bumptech.Glide.Load.Engine.Cache;
using Bumptech.Glide.Request;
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

        public static RequestManager With(View view) => With(view.Context);

        /// <summary>
        /// This does nothing, whereas the library trims its memory cache and bitmap pool for the
        /// given level.
        /// </summary>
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

        public RequestBuilder Load(string @string) => new RequestBuilder(@string);
    }

    [Register("com/bumptech/glide/TransitionOptions")]
    public abstract class TransitionOptions : Java.Lang.Object
    {
    }

    [Register("com/bumptech/glide/RequestBuilder")]
    public class RequestBuilder : BaseRequestOptions
    {
        private readonly string _model;
        private IRequestListener _listener;

        internal RequestBuilder(string model) => _model = model;

        /// <summary>
        /// The transition is ignored; the library would play it, such as a cross-fade, when an
        /// image arrives.
        /// </summary>
        public RequestBuilder Transition(TransitionOptions transitionOptions) => this;

        public RequestBuilder Apply(BaseRequestOptions requestOptions)
        {
            PlaceholderId = requestOptions.PlaceholderId ?? PlaceholderId;
            ErrorId = requestOptions.ErrorId ?? ErrorId;
            return this;
        }

        public RequestBuilder Listener(IRequestListener requestListener)
        {
            // The listener is kept but never called: with no load, neither OnResourceReady nor
            // OnLoadFailed fires, as one of them would in the library.
            _listener = requestListener;
            return this;
        }

        /// <summary>Starts the load into the view: the placeholder shows until an image arrives.</summary>
        public ViewTarget Into(ImageView view)
        {
            // Without a placeholder the view keeps the image it had, whereas the library clears it
            // when the load starts; the error drawable is never shown, since nothing fails here.
            if (PlaceholderId.HasValue)
            {
                view.SetImageResource(PlaceholderId.Value);
            }

            return new ViewTarget(view);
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

    [Register("com/bumptech/glide/request/target/ViewTarget")]
    public class ViewTarget : Java.Lang.Object, ITarget
    {
        public ViewTarget(View view) => View = view;

        public View View { get; }
    }
}

namespace Bumptech.Glide.Load.Resource.Bitmap
{
    [Register("com/bumptech/glide/load/resource/bitmap/DownsampleStrategy")]
    public abstract class DownsampleStrategy : Java.Lang.Object
    {
        public static readonly DownsampleStrategy AtMost = new AtMostStrategy();

        private sealed class AtMostStrategy : DownsampleStrategy
        {
        }
    }
}

namespace Bumptech.Glide.Load.Resource.Drawable
{
    [Register("com/bumptech/glide/load/resource/drawable/DrawableTransitionOptions")]
    public sealed class DrawableTransitionOptions : TransitionOptions
    {
        public static DrawableTransitionOptions WithCrossFade() => new DrawableTransitionOptions();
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

    [Register("com/bumptech/glide/request/BaseRequestOptions")]
    public abstract class BaseRequestOptions : Java.Lang.Object
    {
        internal int? PlaceholderId { get; set; }

        internal int? ErrorId { get; set; }

        public BaseRequestOptions Error(int resourceId)
        {
            ErrorId = resourceId;
            return this;
        }
    }

    [Register("com/bumptech/glide/request/RequestOptions")]
    public class RequestOptions : BaseRequestOptions
    {
        /// <summary>
        /// The strategy is ignored, whereas the library downsamples decoded images with it.
        /// </summary>
        public static RequestOptions DownsampleOf(Bumptech.Glide.Load.Resource.Bitmap.DownsampleStrategy strategy) => new RequestOptions();

        public static RequestOptions PlaceholderOf(int resourceId) => new RequestOptions { PlaceholderId = resourceId };
    }
}
