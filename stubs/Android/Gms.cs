// Stand-in for Google Play services: Maps and Tasks, so that the app builds and runs on this machine
// without Android. Only the types and members that the app uses.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using System.Threading.Tasks;
namespace Android.Gms.Tasks { public abstract class Task : Java.Lang.Object { } }
namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static Task<TResult> AsAsync<TResult>(this global::Android.Gms.Tasks.Task task) where TResult : class => Task.FromResult<TResult>(null);
    }
}
namespace Android.Gms.Maps.Model
{
    public sealed class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }
    public sealed class Marker : Java.Lang.Object { public LatLng Position { get; set; } }
    public sealed class MarkerOptions : Java.Lang.Object { public MarkerOptions SetPosition(LatLng latlng) => this; }
    public sealed class CameraPosition : Java.Lang.Object
    {
        public sealed class Builder : Java.Lang.Object
        {
            public Builder Target(LatLng location) => this;
            public Builder Zoom(float zoom) => this;
            public CameraPosition Build() => new CameraPosition();
        }
        public static Builder InvokeBuilder() => new Builder();
    }
}
namespace Android.Gms.Maps
{
    using Android.Gms.Maps.Model;
    public interface IOnMapReadyCallback : global::Android.Runtime.IJavaObject { void OnMapReady(GoogleMap googleMap); }
    public sealed class CameraUpdate : Java.Lang.Object { }
    public sealed class CameraUpdateFactory : Java.Lang.Object { public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition) => new CameraUpdate(); }
    public sealed class UiSettings : Java.Lang.Object
    {
        public bool MapToolbarEnabled { get; set; }
        public bool MyLocationButtonEnabled { get; set; }
        public bool ZoomControlsEnabled { get; set; }
        public void SetAllGesturesEnabled(bool enabled) { }
    }
    public sealed class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNormal = 1;
        public interface IOnMapClickListener : global::Android.Runtime.IJavaObject { void OnMapClick(LatLng point); }
        public class MapClickEventArgs : EventArgs { public LatLng Point { get; set; } }
        public class MarkerClickEventArgs : EventArgs { public Marker Marker { get; set; } public bool Handled { get; set; } }
        public event EventHandler<MapClickEventArgs> MapClick;
        public event EventHandler<MarkerClickEventArgs> MarkerClick;
        public int MapType { get; set; }
        public bool MyLocationEnabled { get; set; }
        public UiSettings UiSettings { get; } = new UiSettings();
        public void MoveCamera(CameraUpdate update) { }
        public Marker AddMarker(MarkerOptions options) => new Marker();
        public void SetOnMapClickListener(IOnMapClickListener listener) { }
    }
    public class MapView : global::Android.Widget.FrameLayout { public MapView(Context context) : base(context) { } }
    public class MapFragment : global::Android.App.Fragment { public void GetMapAsync(IOnMapReadyCallback callback) { } }
    public class SupportMapFragment : AndroidX.Fragment.App.Fragment
    {
        public static SupportMapFragment NewInstance() => new SupportMapFragment();
        public void GetMapAsync(IOnMapReadyCallback callback) { }
    }
}
