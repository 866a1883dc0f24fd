/*
 * Glide request listener that passes a loaded resource, cast to BitmapDrawable, or a load failure
 * to optional callbacks. Both methods return false, so Glide still carries on with its own
 * handling of the target.
 */
using System;
using Android.Graphics.Drawables;
using Bumptech.Glide.Load;
using Bumptech.Glide.Load.Engine;
using Bumptech.Glide.Request.Target;
using Java.Lang;
using ITarget = Bumptech.Glide.Request.Target.ITarget;
using Object = Java.Lang.Object;

namespace Lanmerio.Android.Common.UiUtils
{
    public class GlideLoadingListener : Object, Bumptech.Glide.Request.IRequestListener
    {
        private readonly Action<BitmapDrawable> _onSuccess;
        private readonly Action<GlideException> _onFail;

        public GlideLoadingListener(Action<BitmapDrawable> onSuccess, Action<GlideException> onFail = null)
        {
            _onSuccess = onSuccess;
            _onFail = onFail;
        }

        public bool OnLoadFailed(GlideException p0, Object p1, ITarget p2, bool p3)
        {
            _onFail?.Invoke(p0);
            return false;
        }

        public bool OnResourceReady(Object p0, Object p1, ITarget p2, DataSource p3, bool p4)
        {
            // A resource of another drawable type arrives as null.
            _onSuccess?.Invoke(p0 as BitmapDrawable);
            return false;
        }
    }
}
