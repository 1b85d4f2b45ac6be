using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValdeVio
{
    /// <summary>
    /// The chosen place and type; its button opens the report form for that type, which closes
    /// this popup as it opens.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapPopupPage : PopupPage
    {
        readonly MapLoc mapLoc;

        public MapPopupPage(MapLoc mapLoc)
        {
            this.mapLoc = mapLoc;
            InitializeComponent();
            BindingContext = mapLoc;
        }

        async void OnReportClicked(object sender, EventArgs e)
        {
            var name = mapLoc.issueTypeName ?? "";
            Page form;
            if (name.Contains("Bike") || name.Contains("Pedestrian"))
                form = new SubmitReportPageBikePed(mapLoc);
            else if (name.Contains("Syringe"))
                form = new SubmitReportPageSyringe(mapLoc);
            else if (name.Contains("DSF"))
                form = new SubmitReportPageDSF(mapLoc);
            else
                form = new SubmitReportPage(mapLoc);
            await Navigation.PushAsync(form);
        }
    }
}
