/*
 * Shows a map of reported issues for one issue type, lets the user switch the type through a
 * picker, and opens details for a tapped pin. The constructor stores the starting type name and
 * builds the map. OnAppearing loads the issue types into the picker and selects the entry whose
 * name matches. The selection handler fetches that type's issues by ID, redraws them as colored
 * pins and keeps them in a field. A map tap finds the pin under the finger and matches it back to
 * that stored list to fill a detail popup.
 */
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.UI;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Esri.ArcGISRuntime.Xamarin.Forms;

namespace ValdeVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IssueByTypeMapPage : ContentPage
    {
        /// <summary>
        /// Type name currently shown. OnAppearing matches it against the picker entries, and it is
        /// passed to the list page and the detail popup.
        /// </summary>
        private string selectedIssueTypeOption = "";
        /// <summary>
        /// Issues behind the pins now drawn. The tap handler searches this list, so it is replaced
        /// together with the overlay.
        /// </summary>
        private List<IssuesList> ilist = new List<IssuesList>();
        public IssueByTypeMapPage(string selectedIssueTypeOptionParam)
        {
            selectedIssueTypeOption = selectedIssueTypeOptionParam;
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            InitializeMap();
        }

        private void InitializeMap()
        {
            try
            {
                // Centers on latitude 36.974117, longitude -122.030796 at level of detail 12.
                var map = new Map(BasemapType.StreetsVector, 36.974117, -122.030796, 12);

                var pinsGraphicsOverlay = new GraphicsOverlay();
                // This empty overlay is removed by the Clear call once a type is selected.
                MyMapView.GraphicsOverlays.Add(pinsGraphicsOverlay);

                // Subscribed only here, in the constructor path, so one handler serves the page's
                // whole life.
                MyMapView.GeoViewTapped += MyMapView_GeoViewTapped;
                MyMapView.Map = map;
            }
            catch (Exception ex)
            {

            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Reloaded every time the page appears. If several types share the name, the loop
            // keeps going and the last match is the one selected.
            var dataIssueList = await App.CConnectManager.GetIssueTypesListDataAsync();
            IssueByTypeList.ItemsSource = dataIssueList;
            for (int i = 0; i < dataIssueList.Count; i++)
            {
                if (dataIssueList[i].IssueType == selectedIssueTypeOption)
                {
                    IssueByTypeList.SelectedIndex = i;
                }
            }
        }

        async void OnBackButtonClicked(object sender, EventArgs e)
        {
            if (e == null)
            {
                return;
            }
            else
            {
                await Navigation.PopToRootAsync();
            }
        }

        async void OnItemTappedViewList(object sender, EventArgs e)
        {
            if (e == null)
            {
                return;
            }
            else
            {
                await Navigation.PushAsync(new IssueByTypeListPage(selectedIssueTypeOption));
            }
        }

        async void Handle_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A new item list clears the selection when this page appears again.
            if ((sender as Picker).SelectedItem == null)
                return;
            // Saved so that later navigation carries the type the user chose, not the one the page
            // opened with.
            selectedIssueTypeOption = ((IssueTypesList)(sender as Picker).SelectedItem).IssueType;
            try
            {
                MyMapView.DismissCallout();
                // Removes every overlay so pins from the previous type can't outlive the list in
                // ilist.
                MyMapView.GraphicsOverlays.Clear();

                var graphicOverlay = new GraphicsOverlay();
                // The issues are fetched by the type's ID, not its name.
                ilist = await App.CConnectManager.GetIssuesByTypeListDataAsync(Convert.ToString(((IssueTypesList)(sender as Picker).SelectedItem).ID));
                if (ilist.Count > 0)
                {
                    foreach (var item in ilist)
                    {
                        var point = await GraphicForPoint(new MapPoint(Convert.ToDouble(item.Longitude), Convert.ToDouble(item.Latitude), SpatialReferences.Wgs84), item.Status);
                        graphicOverlay.Graphics.Add(point);
                    }
                }
                else
                {
                    // The empty overlay is still added afterwards, so the map stays blank.
                    await ((Page)Parent).DisplayAlert("No results", "No results found", "OK");
                }
                MyMapView.GraphicsOverlays.Add(graphicOverlay);

            }
            catch (Exception ex)
            {
                // Any failure, fetch or parse, shows the same alert. The cleared map is left
                // without pins.
                await ((Page)Parent).DisplayAlert("No results", "No results found", "OK");
            }
        }

        #region GraphicSetup
        async Task<Graphic> GraphicForPoint(MapPoint point, String status)
        {
            var assembly = Assembly.GetExecutingAssembly();
            // Light blue is the fallback for any status other than the four named below, null
            // included.
            var stream = assembly.GetManifestResourceStream("ValdeVio.Images.ltblue-dot.png");
            if (status == "Submitted")
            {
                stream = assembly.GetManifestResourceStream("ValdeVio.Images.red-dot.png");
            }
            else if (status == "Received")
            {
                stream = assembly.GetManifestResourceStream("ValdeVio.Images.orange-dot.png");
            }
            else if (status == "In Progress")
            {
                stream = assembly.GetManifestResourceStream("ValdeVio.Images.yellow-dot.png");
            }
            else if (status == "Resolved")
            {
                stream = assembly.GetManifestResourceStream("ValdeVio.Images.green-dot.png");
            }

            var symbol = await PictureMarkerSymbol.CreateAsync(stream);
            // Every status gets the same 23 by 23 marker size.
            symbol.Width = 23;
            symbol.Height = 23;
            return new Graphic(point, symbol);
        }
        #endregion

        async void MyMapView_GeoViewTapped(object sender, GeoViewInputEventArgs e)
        {
            // Searches 12 units around the tap, and false asks for graphics rather than popups
            // only.
            var identifyResults = await MyMapView.IdentifyGraphicsOverlaysAsync(e.Position, 12, false);

            // A tap away from any pin closes an open callout and does nothing more.
            if (identifyResults.Count < 1 || identifyResults.First().Graphics.Count < 1)
            {
                MyMapView.DismissCallout();
                return;
            }

            // Projected to WGS84 so its X and Y can be compared with the stored longitude and
            // latitude. The comparison is exact, and the last matching entry wins.
            var clickPoint = (MapPoint)GeometryEngine.Project(identifyResults.First().Graphics.First().Geometry, SpatialReferences.Wgs84);
            var newIssuesList = new IssuesList();
            foreach (var item in ilist)
            {
                // A tapped pin is matched back to its issue by the same coordinates it was drawn
                // at; if no entry matches, an empty IssuesList is passed to the popup.
                if (Convert.ToDouble(item.Longitude) == clickPoint.X)
                {
                    if (Convert.ToDouble(item.Latitude) == clickPoint.Y)
                    {
                        newIssuesList = item;
                    }
                }
            }

            var popup = new DetailPopupPage(newIssuesList, selectedIssueTypeOption);
            // true animates the popup in.
            await PopupNavigation.Instance.PushAsync(popup, true);
        }
    }
}
