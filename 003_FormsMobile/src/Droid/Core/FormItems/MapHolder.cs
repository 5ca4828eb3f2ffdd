/*
 * Shows a map item as a small static Google map and lets the user pick a point in MapActivity. The
 * map centers on the stored coordinates, or on the device location when none are stored. The value
 * is kept as "latitude|longitude" and parsed in InputSet. Added attaches the map fragment to this
 * holder's wrapper, starts GPS updates and requests the map; OnMapReady then sets the camera and
 * marker. Taps start MapActivity with the question ID as request code, and OnActivityResult stores
 * the picked point and redraws.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Forms.Data.Services;
using Forms.Mobile.Components.FormItems.Inputs;
using Forms.Mobile.Droid.Activities;
using Forms.Mobile.Droid.Extensions;

namespace Forms.Mobile.Droid.Core.FormItems
{
	public class MapHolder : FormItemHolder, IOnMapReadyCallback, ILocationListener
	{
		/// <summary>
		/// Set while MapActivity is open, so a result with this request code is taken only when
		/// this holder asked for it.
		/// </summary>
		private bool _requestingMap;
		private MapItem _input;
        private View _background;
        private LinearLayout _mapWrapper;
		private MapView _map;
		private LocationManager _locationManager;
		private Location _currentLocation;
		private GoogleMap _googleMap;
		private Marker _currentMarker;
		private double _latitude;
        private double _longitude;
        private SupportMapFragment _mapFragment;
        /// <summary>
        /// Guards Added, so the fragment and location updates are set up only once per holder.
        /// </summary>
        private bool _added;

        public static MapHolder Create(ViewGroup vg) {
            var view = LayoutInflater.FromContext(vg.Context).Inflate(Resource.Layout.FormItem_Map, vg, false);
			return new MapHolder(view);
		}

		public MapHolder(View itemView) : base(itemView)
		{
            _background = itemView.FindViewById(Resource.Id.holder_background);
            _mapWrapper = itemView.FindViewById<LinearLayout>(Resource.Id.mapWrapper);

            var rnd = new Random();
            // The fragment container is found by view id, and every map holder inflates the same
            // layout, so each wrapper gets its own random id.
            _mapWrapper.Id = rnd.Next(int.MaxValue);
            _mapWrapper.Click += (s, e) => {
                OpenMap();
            };
		}

        private void OpenMap() {
            if(!_input.IsEnabled || !Editable) {
                return;
            }

            var intent = new Intent(Context, typeof(MapActivity));
            // The current coordinates seed the picker. They stay 0, 0 until a value is stored or
            // UpdateLocation copies in a device location.
            intent.PutExtra("lat", _latitude);
            intent.PutExtra("long", _longitude);
        
            _requestingMap = true;
            Activity.StartActivityForResult(intent, _input.Question.FormQuestionID);
        }

        public override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) {
            if(requestCode == _input.Question.FormQuestionID && _requestingMap) {
                _requestingMap = false;
                if(resultCode == Result.Ok) {
                    // A missing extra reads as 0. The value is written with the current culture,
                    // for example "52.37|4.89".
                    _latitude = data.GetDoubleExtra("lat", 0);
                    _longitude = data.GetDoubleExtra("long", 0);
                    _input.SetValue(string.Format("{0}|{1}", _latitude, _longitude));
                    UpdateLocation();
                }
            }
        }


		public override void InputSet()
		{
			   _input = Input as MapItem;

            if (_input == null) {
                throw new ArgumentNullException("input must be of type InfoItem.");
            }

            if(!string.IsNullOrWhiteSpace(_input.GetValue())) {
                // Split
                var locations = _input.GetValue().Split("|");
                // The same culture parses the value back: "52.37|4.89" gives latitude 52.37 and
                // longitude 4.89. A blank value leaves the coordinates as they were.
                _latitude = double.Parse(locations[0]);
                _longitude = double.Parse(locations[1]);
            }

            _input.OptionChanged = OptionChanged;
            SetStates();
		}

        public async override void Added() {
            // The method is async void, so callers do not wait for this 500 ms delay or the setup
            // after it.
            await Task.Delay(500);
            if(!_added) {
                _mapFragment = SupportMapFragment.NewInstance();
                Activity.SupportFragmentManager.BeginTransaction().Add(_mapWrapper.Id, _mapFragment, Guid.NewGuid().ToString()).Commit();




                // init location service
                if(AndroidX.Core.Content.ContextCompat.CheckSelfPermission(Activity, Android.Manifest.Permission.AccessFineLocation) != Android.Content.PM.Permission.Denied) {
                    // Location is used unless the permission check returns Denied. Updates come
                    // from GPS at most every 2 s or 1 m, and the last known GPS fix, or else the
                    // network fix, gives a starting point.
                    _locationManager = (LocationManager)Activity.GetSystemService(Context.LocationService);
                    _locationManager.RequestLocationUpdates(LocationManager.GpsProvider, 2000, 1, this);
                    _currentLocation = _locationManager.GetLastKnownLocation(LocationManager.GpsProvider);
                    if(_currentLocation == null) {
                        _currentLocation = _locationManager.GetLastKnownLocation(LocationManager.NetworkProvider);
                    }
                }

                _mapFragment.GetMapAsync(this);
                _added = true;
            }
        }

		public override void Condense()
		{
			ItemView.FindViewById(Resource.Id.layout_holder_wrapper).SetPadding(0, 0, 0, 0);
			base.Condense();
		}

		#region Private
		private void SetStates()
        {
            ItemView.Visibility = _input.IsVisible ? ViewStates.Visible : ViewStates.Gone;
        }

        private void OptionChanged(string option)
        {
            Logger.Debug(_input.GetTitle() + " [Info] Option changed " + option);

            if (!option.Equals("value"))
            {
                SetStates();
            }
        }
		
		#endregion


		public void OnMapReady(GoogleMap googleMap)
		{
			_googleMap = googleMap;
            // The map is static: gestures and the toolbar are turned off below, and any map or
            // marker tap opens the picker.
            _googleMap.MapType = GoogleMap.MapTypeNormal;

            //settings
            _googleMap.UiSettings.SetAllGesturesEnabled(false);
            _googleMap.UiSettings.MapToolbarEnabled = false;
            _googleMap.MarkerClick += (s, e) => {
                OpenMap();
            };
            _googleMap.MapClick += (s, e) => {
                OpenMap();
            };

            UpdateLocation();
		}

        private void UpdateLocation() {
            // Results and location fixes can arrive before the map is ready; OnMapReady later
            // draws the latest state.
            if(_googleMap == null) {
                return;
            }

            LatLng pos = null;
            // A stored value wins over the device location. The device location is copied into the
            // coordinates so the picker opens there.
            if(!string.IsNullOrWhiteSpace(_input.GetValue())) {
                pos = new LatLng(_latitude, _longitude);
            } else if(_currentLocation != null) {
                pos = new LatLng(_currentLocation.Latitude, _currentLocation.Longitude);
                _latitude = _currentLocation.Latitude;
                _longitude = _currentLocation.Longitude;
            } else {
                return;
            }

            CameraPosition.Builder builder = CameraPosition.InvokeBuilder();
            builder.Target(pos);
            builder.Zoom(15);
            CameraPosition cameraPosition = builder.Build();
            CameraUpdate camera = CameraUpdateFactory.NewCameraPosition(cameraPosition);
            _googleMap.MoveCamera(camera);

            // An existing marker is moved. A new one is added only for a stored value, so a map
            // centered on the device location shows no pin until a point is picked.
            if(_currentMarker != null) {
                _currentMarker.Position = pos;
            } else if(!string.IsNullOrWhiteSpace(_input.GetValue())) {
                var markerOpt = new MarkerOptions();
                markerOpt.SetPosition(pos);
                _currentMarker = _googleMap.AddMarker(markerOpt);
            }
        }

        public override void Removed()
        {
            // Updates that no fix has stopped yet end with the screen.
            _locationManager?.RemoveUpdates(this);
            base.Removed();
        }

        #region locationlistener
        public void OnLocationChanged(Location location)
        {
            _currentLocation = location;
            // Updates stop after the first fix, so only that fix recenters the map.
            _locationManager.RemoveUpdates(this);
            UpdateLocation();
        }

        public void OnProviderDisabled(string provider)
        {
            
        }

        public void OnProviderEnabled(string provider)
        {
            
        }

        public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
        {
            
        }
        #endregion
	}
}
