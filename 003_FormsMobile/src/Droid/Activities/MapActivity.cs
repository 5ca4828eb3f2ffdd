/*
 * Lets the user pick a point on a Google map and return it to the caller. The start point comes in
 * as "lat" and "long" extras, each 0 when missing. Once the map is ready, the camera centres there
 * at zoom 15 and one marker is placed; each tap on the map moves that marker. Copy returns the
 * current point in the same "lat"/"long" extras with an OK result, cancel returns Canceled, and
 * reset moves the marker to 0,0.
 */
using AndroidX.AppCompat.App;

using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Gms.Common;
using Android.Locations;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Util;
using Android.Content;
using Forms.Data;
using Forms.Mobile.Droid.Activities;

namespace Forms.Mobile.Droid.Activities
{
    [Activity(Label = "Map Activity", Theme = "@style/AppTheme")]
    public class MapActivity : AppCompatActivity, IOnMapReadyCallback, GoogleMap.IOnMapClickListener
    {
        double _lat;
        double _lon;
        MapFragment _mapFragment;
        GoogleMap _googleMap;
        /// <summary>
        /// The only marker; it is created once and then moved.
        /// </summary>
        Marker _currentMarker;
        LatLng _currentLocation;
        bool _init = true;

        public void OnMapClick(LatLng point)
        {
            UpdateLocation(point);
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            _googleMap = googleMap;

            googleMap.MapType = GoogleMap.MapTypeNormal;

            googleMap.MyLocationEnabled = true;

            googleMap.UiSettings.MapToolbarEnabled = true;
            googleMap.UiSettings.MyLocationButtonEnabled = true;
            googleMap.UiSettings.ZoomControlsEnabled = true;
            googleMap.UiSettings.SetAllGesturesEnabled(true);
            // Taps go to OnMapClick, which moves the marker through UpdateLocation.
            googleMap.SetOnMapClickListener(this);

            // The point is rebuilt from the extras; taps before this moment were ignored because
            // the map was still null.
            _currentLocation = new LatLng(_lat, _lon);

            CameraPosition.Builder builder = CameraPosition.InvokeBuilder();
            builder.Target(_currentLocation);
            builder.Zoom(15);
            CameraPosition cameraPosition = builder.Build();
            var cameraUpdate = CameraUpdateFactory.NewCameraPosition(cameraPosition);
            // MoveCamera jumps straight to the point without animation.
            _googleMap.MoveCamera(cameraUpdate);

            // Now that _googleMap is set, this places the first marker at the passed-in point.
            UpdateLocation(_currentLocation);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.map_layout);

            _lat = Intent.GetDoubleExtra("lat", 0);
            _lon = Intent.GetDoubleExtra("long", 0);
            // The point passed in until the map is ready and places its marker there.
            _currentLocation = new LatLng(_lat, _lon);

            _mapFragment = (MapFragment)FragmentManager.FindFragmentById(Resource.Id.map);
            _mapFragment.GetMapAsync(this);

            FindViewById(Resource.Id.copyButton).Click += (s, e) =>
            {
                // Before the map loads, copy gives back the point passed in.
                var data = new Intent();
                data.PutExtra("lat", _currentLocation.Latitude);
                data.PutExtra("long", _currentLocation.Longitude);
                SetResult(Result.Ok, data);

                Finish();
            };

            FindViewById(Resource.Id.cancelButton).Click += (s, e) =>
            {
                SetResult(Result.Canceled);
                Finish();
            };

            // Reset uses 0,0, the same point a caller gets when it sends no extras.
            FindViewById(Resource.Id.resetButton).Click += (s, e) => UpdateLocation(new LatLng(0, 0));
        }

        void UpdateLocation(LatLng location)
        {
            // Calls before the map is ready change nothing, so _currentLocation keeps the
            // passed-in point.
            if (_googleMap == null) return;
            _currentLocation = location;
            // Reusing the marker keeps exactly one marker on the map.
            if (_currentMarker != null)
            {
                _currentMarker.Position = location;
            }
            else
            {
                var options = new MarkerOptions();
                options.SetPosition(location);

                _currentMarker = _googleMap.AddMarker(options);
            }

        }
    }
}
