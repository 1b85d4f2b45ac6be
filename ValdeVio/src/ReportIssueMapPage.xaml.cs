using System;
using System.Linq;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Tasks.Geocoding;
using Esri.ArcGISRuntime.UI;
using Esri.ArcGISRuntime.Xamarin.Forms;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ValdeVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportIssueMapPage : ContentPage
    {
        private LocatorTask _geocoder; // Task to handle getting addresses from points.
        private Uri _serviceUri = new Uri("https://geocode.arcgis.com/arcgis/rest/services/World/GeocodeServer");
        MapLoc mapData = new MapLoc();

        public ReportIssueMapPage(MapLoc mloc)
        {
            // The passed-in instance replaces the default one, so it must carry issueTypeID before
            // any tap is validated.
            mapData = mloc;
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeMap();
        }

        /// <summary>
        /// This function initailizes the map and sets it as the map source
        /// </summary>
        private async void InitializeMap()
        {
            try
            {

                // setting up map
                var myMap = new Esri.ArcGISRuntime.Mapping.Map(BasemapType.Streets, 36.974117, -122.030796, 13);
                MyMapView.GeoViewTapped += MyMapView_GeoViewTapped;

                // displaying map
                MyMapView.Map = myMap;

                // The search bar is enabled only after the locator is created. If creation throws,
                // the exception is swallowed and search stays off; the map and its taps still work.
                _geocoder = await LocatorTask.CreateAsync(_serviceUri);
                MySearchBar.IsEnabled = true;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Get the current device location for the map using the ArcGIS SDK
        /// </summary>
        private async void LocationDisplay_LocationChanged(object sender, Esri.ArcGISRuntime.Location.Location e)
        {
            // exit if no position returned
            if (e.Position == null)
            {
                // Updates with no position keep the subscription, so a later fix can still centre
                // the map.
                return;
            }

            // stop listening for updates
            ((LocationDisplay)sender).LocationChanged -= LocationDisplay_LocationChanged;
           
            // sets viewpoint
            Device.BeginInvokeOnMainThread(() => MyMapView.SetViewpoint(new Viewpoint(e.Position, 100000)));
        }

        /// <summary>
        /// Starts listening for the device location and tells the user how location data is used
        /// </summary>
        protected override void OnAppearing()
        {
            // add event for geting location data change
            MyMapView.LocationDisplay.LocationChanged += LocationDisplay_LocationChanged;
            // Enabling the display starts location updates. The handler unsubscribes itself after
            // the first fix that has a position.
            MyMapView.LocationDisplay.IsEnabled = true;
            base.OnAppearing();

            ((Page)Parent).DisplayAlert("Location Data Use", "MyLakeshire app only collects location data based on the map point selected as the location of the issue being reported, and at no other time. Please zoom in as close as possible to get the most accurate data.", "OK");

        }

        /// <summary>
        /// Takes the current data and sends back to the Report issue page.
        /// </summary>
        /// <param name="sender">probably just the back button</param>
        /// <param name="e">the event</param>
        private async void OnBackButtonClicked(System.Object sender, System.EventArgs e)
        {
            if (e == null){
                return;
                
            }
            // Back to the report page that opened this one.
            await Navigation.PopAsync();
        }

        /// <summary>
        /// This method allows for on tap events on the map
        /// </summary>
        /// <param name="sender">the map</param>
        /// <param name="e">the point on the tap</param>
        private async void MyMapView_GeoViewTapped(object sender, GeoViewInputEventArgs e)
        {
            // Projecting to WGS84 makes Y the latitude and X the longitude in degrees, whatever
            // spatial reference the map uses.
            MapPoint p = (MapPoint) GeometryEngine.Project(e.Location, SpatialReferences.Wgs84);

            mapData.Latitude = Convert.ToDecimal(p.Y);
            mapData.Longitude = Convert.ToDecimal(p.X);
            // This is awaited before validation, so Location is filled in before mapData can reach
            // the report popup.
            string s = await App.CConnectManager.GetGISReverseGeoCodeServiceDataAsync(mapData.Latitude.ToString(), mapData.Longitude.ToString());

            mapData.Location = s;

            // check that the location is valid for the issue type
            LocationForIssueTypeValidation(mapData.Latitude, mapData.Longitude, mapData.issueTypeID);
        }

        private async void HandleCityAddress(string agency)
        {
            string message = "The address you have entered is located in the City of ";
            string suffix = " You may find the contact information to report this issue on their website ";

            // An agency that is not one of the four city strings falls through the switch and
            // shows nothing.
            switch (agency)
            {
                case "CITY OF SANTA CRUZ":
                    {
                        message += "Santa Cruz. ";
                        message += suffix;

                        await PopupNavigation.Instance.PushAsync(new AlertPopupPage(new AlertModel() { Title = "Invalid Address", Body = message, URL = "http://www.cityofsantacruz.com" }), true);
                        break;
                    }
                case "CITY OF WATSONVILLE":
                    {
                        message += "Watsonville. ";
                        message += suffix;

                        await PopupNavigation.Instance.PushAsync(new AlertPopupPage(new AlertModel() { Title = "Invalid Address", Body = message, URL = "http://cityofwatsonville.org" }), true);

                        break;
                    }
                case "CITY OF SCOTTS VALLEY":
                    {
                        message += "Scotts Valley. ";
                        message += suffix;

                        await PopupNavigation.Instance.PushAsync(new AlertPopupPage(new AlertModel() { Title = "Invalid Address", Body = message, URL = "http://www.scottsvalley.org" }), true);
                        break;
                    }
                case "CITY OF CAPITOLA":
                    {
                        message += "Capitola. ";
                        message += suffix;

                        await PopupNavigation.Instance.PushAsync(new AlertPopupPage(new AlertModel() { Title = "Invalid Address", Body = message, URL = "http://www.cityofcapitola.org" }), true);
                        break;
                    }

            }
        }

        private async void LocationForIssueTypeValidation(decimal? lat, decimal? lng, int? issueTypeID)
        {
            var agencyAndDistrictList = await App.CConnectManager.GetgisCountyMainRdsDataAsync(lat.ToString(), lng.ToString());
          

            // An empty result is treated as a point outside the county. No report popup opens.
            if (agencyAndDistrictList.Count == 0)
            {
                //Selection is not acceptable. Point is outside of the county
                string message = "The location you selected is outside of Lakeshire";
                await PopupNavigation.Instance.PushAsync(new AlertPopupPage(new AlertModel() { Title = "Invalid Selection", Body = message, URL = "" }), true);
                return;
            }

            // The first entry is read as the agency and the second as the district. A non-empty
            // result is assumed to hold both, in that order.
            string agency = agencyAndDistrictList[0];
            mapData.District = agencyAndDistrictList[1];

            // This popup does not return. Validation continues below, so further popups can follow
            // it.
            if (issueTypeID == 18 && agency.Contains("CITY OF SANTA CRUZ"))
            {
                string message = "The address you have entered is located in the City of Santa Cruz. You can also report this issue on their website: ";

                await PopupNavigation.Instance.PushAsync(new AlertPopupPage(new AlertModel() { Title = "City of Santa Cruz", Body = message, URL = "https://cosc-crsp.mendixcloud.com/p/Home" }), true);
            }
            //It must be within the bounds of the county. Is it within a City or is it within the jurisdiction of the County?
            if (issueTypeID == 3 || issueTypeID == 14 || issueTypeID == 12 || issueTypeID == 5 || issueTypeID == 13 || issueTypeID == 11 || issueTypeID == 16)
            {
                // For these issue types, a county-maintained road skips this block and goes on to
                // the issue type list check as the county's.
                if (agency != "CountyMaintainedRoad")
                {

                    // For type 11, the city or county message only appears when the sanitation
                    // lookup returns true. Otherwise flow continues to the issue type list check.
                    if (issueTypeID == 11)
                    {
                        bool sewer = false;
                        // For this city the lookup is skipped, so sewer stays false and the point
                        // is judged by the issue type list alone.
                        if (agency != "CITY OF CAPITOLA")
                        {
                            sewer = await App.CConnectManager.GetGISSanitationServiceDataAsync(lat.ToString(), lng.ToString());
                        }
                        if (sewer)
                        {
                            //Selection is City Maintained


                            List<string> cities = new List<string>();
                            cities.Add("CITY OF SANTA CRUZ");
                            cities.Add("CITY OF WATSONVILLE");
                            cities.Add("CITY OF SCOTTS VALLEY");
                            cities.Add("CITY OF CAPITOLA");

                            // Only the four listed city strings get a city popup. Any other
                            // non-county agency gets the generic message.
                            if (cities.Contains(agency))
                            {
                                HandleCityAddress(agency);
                            }
                            else
                            {
                                await PopupNavigation.Instance.PushAsync(new AlertPopupPage(new AlertModel() { Title = "Invalid Address", Body = "Please report potholes, signs, trees, sewer spills, illegal dumping, and dead deer issues for county maintained roads/areas only." }), true);
                            }
                            // Returning here keeps the report popup from opening for a
                            // city-maintained point.
                            return;
                        }
                    }
                    else
                    {
                        List<string> cities = new List<string>();
                        cities.Add("CITY OF SANTA CRUZ");
                        cities.Add("CITY OF WATSONVILLE");
                        cities.Add("CITY OF SCOTTS VALLEY");
                        cities.Add("CITY OF CAPITOLA");

                        if (cities.Contains(agency))
                        {
                            HandleCityAddress(agency);
                        }
                        else
                        {
                            await PopupNavigation.Instance.PushAsync(new AlertPopupPage(new AlertModel() { Title = "Invalid Address", Body = "Please report potholes, signs, trees, sewer spills, illegal dumping, and dead deer issues for county maintained roads/areas only." }), true);
                        }
                        // Every non-county agency for these types ends here, so the report popup
                        // is never opened for them.
                        return;
                    }


                }

            }
            if (agency == "CountyMaintainedRoad")
            {

                // This normalises the value, for every issue type, so the later check against
                // "COUNTY" matches.
                agency = "COUNTY";

            }



            List<IssueTypesList> issueTypesList = await App.CConnectManager.GetReportIssueTypesListDataAsync();
            List<IssueTypesList> myIssueTypesList = new List<IssueTypesList>();

            foreach (IssueTypesList it in issueTypesList)
            {
                // Only types flagged as countywide may be reported anywhere in the county
                // regardless of agency.
                if (it.IsCountywideJurisdiction == true)
                {
                    myIssueTypesList.Add(it);
                }
            }

            bool isCountyIssueTypeIDValid = false;
            int countyListIndex = -1;

            foreach (IssueTypesList countyIssueTypesList in myIssueTypesList)
            {

                if (countyIssueTypesList.ID == issueTypeID)
                {
                    // The counter rises once per match. Any match at all makes it non-negative, so
                    // it works as a found flag rather than an index.
                    ++countyListIndex;
                }
            }

            if (countyListIndex >= 0)
            {
                isCountyIssueTypeIDValid = true;
                //show issue
            }

            // The condition reduces to isCountyIssueTypeIDValid || agency == "COUNTY". Countywide
            // types open the form for any agency.
            if (isCountyIssueTypeIDValid || (!isCountyIssueTypeIDValid && agency == "COUNTY"))
            {

                await PopupNavigation.Instance.PushAsync(new MapPopupPage(mapData), true);

            }
            else
            {
                // A non-countywide type outside county jurisdiction gets the city popup. For
                // agencies outside the four cities, no popup appears.
                HandleCityAddress(agency);
                //show popup info highlighting correct agency
            }
        }



        //This is the search bar
        private void Handle_TextChanged(object sender, EventArgs e)
        {
            updateSearch();
        }

        /// <summary>
        /// This function takes the user input and brings up address results on the map. It zooms in on the first address result.
        /// </summary>
        private async void updateSearch()
        {
            // Get the search text from the UI.
            var inputText = MySearchBar.Text;

            // Clear any previous search results.
            MyMapView.GraphicsOverlays.Clear();

            // Check that the string contains a search term and that the geocoder has been initialized.
            if (string.IsNullOrWhiteSpace(inputText) || _geocoder == null)
            {
                // The geocoder is null until InitializeMap finishes creating it.
                return;
            }

            // Get suggestions for the search text.
            var suggestResults = await _geocoder.SuggestAsync(inputText);
            if (suggestResults.Count < 1)
            {
                return;
            }

            var topResult = suggestResults.First();

            // Only the top suggestion's label is geocoded. Other suggestions are ignored.
            var geocodeResults = await _geocoder.GeocodeAsync(topResult.Label);
            if (geocodeResults.Count < 1)
            {
                return;
            }

            // zoom to the first geocode results
            await MyMapView.SetViewpointGeometryAsync(geocodeResults.First().Extent);
        }

    }
}
