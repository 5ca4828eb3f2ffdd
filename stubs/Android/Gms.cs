// Stand-in for Google Play services: Maps and Tasks, so that the app builds and runs on this machine without
// Android. Only the types and members that the app uses. A map keeps its settings, camera and markers in memory;
// taps come from the device input (StandIn.Hardware.MapTap) and go to the map on screen.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Gms.Tasks
{
    public abstract class Task : Java.Lang.Object
    {
        internal abstract System.Threading.Tasks.Task<Java.Lang.Object> Completion { get; }
    }

    // A task whose work runs at once on the calling thread.
    internal sealed class DoneTask : Task
    {
        readonly System.Threading.Tasks.Task<Java.Lang.Object> _completion;

        public DoneTask(Func<Java.Lang.Object> work)
        {
            try
            {
                _completion = System.Threading.Tasks.Task.FromResult(work());
            }
            catch (Exception e)
            {
                _completion = System.Threading.Tasks.Task.FromException<Java.Lang.Object>(e);
            }
        }

        internal override System.Threading.Tasks.Task<Java.Lang.Object> Completion => _completion;
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static async System.Threading.Tasks.Task<TResult> AsAsync<TResult>(this global::Android.Gms.Tasks.Task task) where TResult : class
            => (TResult)(object)await task.Completion.ConfigureAwait(false);
    }
}

namespace Android.Gms.Maps.Model
{
    public sealed class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            // As Google's LatLng: latitude is clamped to [-90, 90], longitude wrapped into [-180, 180).
            Latitude = Math.Max(-90, Math.Min(90, latitude));
            Longitude = longitude >= -180 && longitude < 180 ? longitude : ((longitude - 180) % 360 + 360) % 360 - 180;
        }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public sealed class Marker : Java.Lang.Object
    {
        internal Marker(LatLng position) { Position = position; }
        public LatLng Position { get; set; }
    }

    public sealed class MarkerOptions : Java.Lang.Object
    {
        internal LatLng Position { get; private set; }

        public MarkerOptions SetPosition(LatLng latlng)
        {
            Position = latlng;
            return this;
        }
    }

    public sealed class CameraPosition : Java.Lang.Object
    {
        CameraPosition(LatLng target, float zoom) { Target = target; Zoom = zoom; }

        public LatLng Target { get; }
        public float Zoom { get; }

        public sealed class Builder : Java.Lang.Object
        {
            LatLng _target;
            float _zoom;

            public Builder Target(LatLng location)
            {
                _target = location;
                return this;
            }

            public Builder Zoom(float zoom)
            {
                _zoom = zoom;
                return this;
            }

            public CameraPosition Build() => new CameraPosition(_target, _zoom);
        }

        public static Builder InvokeBuilder() => new Builder();
    }
}

namespace Android.Gms.Maps
{
    using Android.Gms.Maps.Model;

    public interface IOnMapReadyCallback : global::Android.Runtime.IJavaObject
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public sealed class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(CameraPosition position) { Position = position; }
        internal CameraPosition Position { get; }
    }

    public sealed class CameraUpdateFactory : Java.Lang.Object
    {
        public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition) => new CameraUpdate(cameraPosition);
    }

    public sealed class UiSettings : Java.Lang.Object
    {
        public bool MapToolbarEnabled { get; set; } = true;
        public bool MyLocationButtonEnabled { get; set; } = true;
        public bool ZoomControlsEnabled { get; set; }
        // Gestures pan and zoom the map, which has no picture here; taps still reach its click listeners.
        public void SetAllGesturesEnabled(bool enabled) { }
    }

    public sealed class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNormal = 1;

        public interface IOnMapClickListener : global::Android.Runtime.IJavaObject
        {
            void OnMapClick(LatLng point);
        }

        public class MapClickEventArgs : EventArgs
        {
            public MapClickEventArgs(LatLng point) { Point = point; }
            public LatLng Point { get; }
        }

        public class MarkerClickEventArgs : EventArgs
        {
            public MarkerClickEventArgs(Marker marker) { Marker = marker; }
            public Marker Marker { get; }
            public bool Handled { get; set; } = true;
        }

        readonly List<Marker> _markers = new List<Marker>();
        IOnMapClickListener _clickListener;

        internal GoogleMap(Func<View> view) { _view = view; }

        // The view of the fragment that shows this map (null before it is created).
        readonly Func<View> _view;

        // Whether the fragment that shows this map is on screen.
        internal bool Shown() => _view() is View view && StandIn.Main.IsShown(view);

        // Its camera and markers, for the screen: " camera 52,1 zoom 15 marker 52,1".
        internal string Describe()
        {
            var text = $" camera {Point(Camera.Target)} zoom {Camera.Zoom.ToString(System.Globalization.CultureInfo.InvariantCulture)}";
            foreach (var marker in _markers)
            {
                text += " marker " + Point(marker.Position);
            }
            return text;
        }

        static string Point(LatLng point) => point == null ? "none"
            : point.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + point.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture);

        public event EventHandler<MapClickEventArgs> MapClick;
        public event EventHandler<MarkerClickEventArgs> MarkerClick;

        public int MapType { get; set; } = MapTypeNormal;
        public bool MyLocationEnabled { get; set; }
        public UiSettings UiSettings { get; } = new UiSettings();
        internal CameraPosition Camera { get; private set; } = CameraPosition.InvokeBuilder().Target(new LatLng(0, 0)).Build();

        public void MoveCamera(CameraUpdate update)
        {
            Camera = update.Position;
        }

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(options.Position ?? new LatLng(0, 0));
            _markers.Add(marker);
            return marker;
        }

        public void SetOnMapClickListener(IOnMapClickListener listener)
        {
            _clickListener = listener;
        }

        // A tap: on a marker (within about a metre of it) it is a marker click, else a map click.
        internal void Tap(LatLng point)
        {
            var marker = _markers.Find(m => Math.Abs(m.Position.Latitude - point.Latitude) < 1e-5 && Math.Abs(m.Position.Longitude - point.Longitude) < 1e-5);
            if (marker != null && MarkerClick != null)
            {
                MarkerClick(this, new MarkerClickEventArgs(marker));
                return;
            }
            _clickListener?.OnMapClick(point);
            MapClick?.Invoke(this, new MapClickEventArgs(point));
        }

        static readonly List<WeakReference<GoogleMap>> Readied = new List<WeakReference<GoogleMap>>();

        // Hands a new map to the callback on the main thread.
        internal static void Ready(IOnMapReadyCallback callback, Func<View> view)
        {
            var map = new GoogleMap(view);
            StandIn.Main.Post(() =>
            {
                lock (Readied)
                {
                    Readied.RemoveAll(r => !r.TryGetTarget(out _));
                    Readied.Add(new WeakReference<GoogleMap>(map));
                }
                callback.OnMapReady(map);
            });
        }

        // The map on screen: the most recently readied one whose fragment is shown.
        internal static GoogleMap OnScreen() => Find(map => map.Shown());

        // The map shown in that view, if it is ready.
        internal static GoogleMap Of(View view) => Find(map => map._view() == view);

        static GoogleMap Find(Predicate<GoogleMap> match)
        {
            lock (Readied)
            {
                for (var i = Readied.Count - 1; i >= 0; i--)
                {
                    if (Readied[i].TryGetTarget(out var map) && match(map))
                    {
                        return map;
                    }
                }
                return null;
            }
        }
    }

    public class MapView : global::Android.Widget.FrameLayout
    {
        public MapView(Context context) : base(context) { }
    }

    // Declared in a layout (<fragment android:name="com.google.android.gms.maps.MapFragment">), so it is attached
    // when the app asks it for its map.
    public class MapFragment : global::Android.App.Fragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            => new MapView(Activity);

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            GoogleMap.Ready(callback, () => View);
        }
    }

    public class SupportMapFragment : AndroidX.Fragment.App.Fragment
    {
        readonly List<IOnMapReadyCallback> _waiting = new List<IOnMapReadyCallback>();
        bool _attached;

        public static SupportMapFragment NewInstance() => new SupportMapFragment();

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            => new MapView(Context);

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            _attached = true;
            foreach (var callback in _waiting)
            {
                GoogleMap.Ready(callback, () => View);
            }
            _waiting.Clear();
        }

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            if (_attached)
            {
                GoogleMap.Ready(callback, () => View);
            }
            else
            {
                _waiting.Add(callback);
            }
        }
    }
}
