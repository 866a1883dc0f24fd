// Stand-in for the Yandex MapKit Android SDK (com.yandex.mapkit, com.yandex.runtime.ui_view), a map
// service with no map tiles here: the factory takes its key and start/stop calls; a MapView holds a Map
// whose camera position and placemarks (with their user data and tap listeners) are kept, so a tap on a
// placemark (the stand-in-only PerformTap) reaches the app's listeners.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.Yandex.Mapkit.Geometry;
using Com.Yandex.Mapkit.Map;
using Com.Yandex.Runtime.Ui_view;

namespace Com.Yandex.Mapkit
{
    [Register("com/yandex/mapkit/MapKitFactory")]
    public sealed class MapKitFactory : Java.Lang.Object
    {
        private static MapKit _instance;

        public static string ApiKey { get; private set; }

        public static void SetApiKey(string apiKey) => ApiKey = apiKey;

        public static void Initialize(Context context) => _instance ??= new MapKit();

        public static MapKit Instance => _instance ?? throw new Java.Lang.IllegalStateException("MapKitFactory is not initialized");
    }

    [Register("com/yandex/mapkit/MapKit")]
    public sealed class MapKit : Java.Lang.Object
    {
        internal MapKit()
        {
        }

        public bool IsStarted { get; private set; }

        public void OnStart() => IsStarted = true;

        public void OnStop() => IsStarted = false;
    }

    [Register("com/yandex/mapkit/Animation")]
    public class Animation : Java.Lang.Object
    {
        public Animation(Type type, float duration)
        {
            AnimationType = type;
            Duration = duration;
        }

        public Type AnimationType { get; }

        public float Duration { get; }

        [Register("com/yandex/mapkit/Animation$Type")]
        public sealed class Type : Java.Lang.Object
        {
            public static readonly Type Smooth = new Type();
            public static readonly Type Linear = new Type();

            private Type()
            {
            }
        }
    }
}

namespace Com.Yandex.Mapkit.Geometry
{
    [Register("com/yandex/mapkit/geometry/Point")]
    public class Point : Java.Lang.Object
    {
        public Point(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }
}

namespace Com.Yandex.Runtime.Ui_view
{
    /// <summary>A view drawn as a placemark's icon.</summary>
    [Register("com/yandex/runtime/ui_view/ViewProvider")]
    public class ViewProvider : Java.Lang.Object
    {
        public ViewProvider(View view) => View = view;

        public View View { get; }
    }
}

namespace Com.Yandex.Mapkit.Map
{
    [Register("com/yandex/mapkit/map/CameraPosition")]
    public class CameraPosition : Java.Lang.Object
    {
        public CameraPosition(Point target, float zoom, float azimuth, float tilt)
        {
            Target = target;
            Zoom = zoom;
            Azimuth = azimuth;
            Tilt = tilt;
        }

        public Point Target { get; }

        public float Zoom { get; }

        public float Azimuth { get; }

        public float Tilt { get; }
    }

    [Register("com/yandex/mapkit/map/Map")]
    public class Map : Java.Lang.Object
    {
        internal Map()
        {
        }

        public MapObjectCollection MapObjects { get; } = new MapObjectCollection();

        public CameraPosition CameraPosition { get; private set; }

        /// <summary>
        /// The animation argument is ignored: the new position takes effect at once, and the
        /// callback runs synchronously with true before Move returns. In MapKit the camera travels
        /// over the animation's duration, and the callback comes when that move ends.
        /// </summary>
        public void Move(CameraPosition cameraPosition, Com.Yandex.Mapkit.Animation animation, ICameraCallback cameraCallback)
        {
            CameraPosition = cameraPosition;
            cameraCallback?.OnMoveFinished(true);
        }

        [Register("com/yandex/mapkit/map/Map$CameraCallback")]
        public interface ICameraCallback : IJavaObject
        {
            void OnMoveFinished(bool completed);
        }
    }

    [Register("com/yandex/mapkit/map/MapObject")]
    public interface IMapObject : IJavaObject
    {
        Java.Lang.Object UserData { get; set; }
    }

    [Register("com/yandex/mapkit/map/MapObjectTapListener")]
    public interface IMapObjectTapListener : IJavaObject
    {
        bool OnMapObjectTap(IMapObject mapObject, Point point);
    }

    [Register("com/yandex/mapkit/map/MapObjectCollection")]
    public class MapObjectCollection : Java.Lang.Object
    {
        private readonly List<PlacemarkMapObject> _placemarks = new List<PlacemarkMapObject>();

        internal MapObjectCollection()
        {
        }

        public IReadOnlyList<PlacemarkMapObject> Placemarks => _placemarks;

        public PlacemarkMapObject AddPlacemark(Point point, ViewProvider view)
        {
            var placemark = new PlacemarkMapObject(point, view);
            _placemarks.Add(placemark);
            return placemark;
        }

        public void Clear() => _placemarks.Clear();
    }

    [Register("com/yandex/mapkit/map/PlacemarkMapObject")]
    public class PlacemarkMapObject : Java.Lang.Object, IMapObject
    {
        private readonly List<IMapObjectTapListener> _tapListeners = new List<IMapObjectTapListener>();

        internal PlacemarkMapObject(Point geometry, ViewProvider view)
        {
            Geometry = geometry;
            View = view;
        }

        public Point Geometry { get; }

        public ViewProvider View { get; }

        public Java.Lang.Object UserData { get; set; }

        /// <summary>
        /// This list holds each listener strongly. MapKit holds tap listeners only weakly, so a
        /// listener the app does not keep referenced elsewhere can be collected there and stop
        /// getting taps, while here it keeps working.
        /// </summary>
        public void AddTapListener(IMapObjectTapListener listener) => _tapListeners.Add(listener);

        /// <summary>Stand-in-only: a tap on the placemark.</summary>
        public bool PerformTap()
        {
            foreach (var listener in _tapListeners.ToArray())
            {
                if (listener.OnMapObjectTap(this, Geometry))
                    return true;
            }
            return false;
        }
    }
}

namespace Com.Yandex.Mapkit.Mapview
{
    [Register("com/yandex/mapkit/mapview/MapView")]
    public class MapView : FrameLayout
    {
        public MapView(Context context) : base(context)
        {
        }

        public MapView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public MapView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected MapView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Com.Yandex.Mapkit.Map.Map Map { get; } = new Com.Yandex.Mapkit.Map.Map();

        /// <summary>
        /// Empty in this stub, as is OnStop: nothing is started or stopped. In MapKit the app calls
        /// these with its activity's start and stop so that the view starts and stops its
        /// rendering.
        /// </summary>
        public void OnStart()
        {
        }

        public void OnStop()
        {
        }
    }
}
