/*
 * Checks that map and scene addresses become maps and scenes, whether written in XAML or passed
 * straight to the converters. It also checks that both converters turn away other types and
 * relative addresses, and that points keep their place when projected between WGS 84 and Web
 * Mercator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Portal;
using Esri.ArcGISRuntime.UI;
using Esri.ArcGISRuntime.Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xunit;

namespace ValdeVio.Tests
{
    public class ArcGISConverterTests
    {
        const string Address = "https://maps.example.org/home/item.html?id=5c1d2a3b4e";

        public static IEnumerable<object[]> Converters()
        {
            yield return new object[] { new MapConverter() };
            yield return new object[] { new SceneConverter() };
        }

        [Fact]
        public void XamlTurnsAMapAddressIntoAMapAtThatAddress()
        {
            // Start does its work only once per run, so this costs nothing when another test has
            // already started the app.
            TestPhone.Start();
            var view = new MapView().LoadFromXaml("<MapView xmlns=\"clr-namespace:Esri.ArcGISRuntime.Xamarin.Forms;assembly=Esri.ArcGISRuntime.Xamarin.Forms\" Map=\"" + Address + "\" />");
            Assert.Equal(new Uri(Address), view.Map.Uri);
        }

        [Fact]
        public void SceneConverterTurnsAStringUriOrPortalItemIntoASceneAtThatAddress()
        {
            var converter = new SceneConverter();
            foreach (var source in new object[] { Address, new Uri(Address), new PortalItem(new Uri(Address)) })
            {
                Assert.True(converter.CanConvertFrom(source.GetType()));
                var scene = (Scene)converter.ConvertFrom(source);
                Assert.True(converter.CanConvertTo(scene.GetType()));
                Assert.Equal(new Uri(Address), scene.Uri);
                // For the string and Uri sources, source as PortalItem is null, so the scene must
                // carry no item; only a PortalItem source must become the scene's own item.
                Assert.Same(source as PortalItem, scene.Item);
            }
        }

        [Theory]
        [MemberData(nameof(Converters))]
        public void RefusesOtherTypesAndRelativeAddresses(TypeConverter converter)
        {
            // Only an int is tried as a foreign type; a relative string must instead fail as a
            // malformed address.
            Assert.False(converter.CanConvertFrom(typeof(int)));
            Assert.Throws<NotSupportedException>(() => converter.ConvertFrom(42));
            Assert.Throws<UriFormatException>(() => converter.ConvertFrom("maps/relative"));
        }

        [Fact]
        public void ProjectsBetweenWgs84AndWebMercator()
        {
            var mercator = (MapPoint)GeometryEngine.Project(new MapPoint(180, 45, SpatialReferences.Wgs84), SpatialReferences.WebMercator);
            // Longitude 180 is the east edge, so x is half the Web Mercator world width, π times
            // 6378137 m; both values are checked to 5 decimals.
            Assert.Equal(20037508.34279, mercator.X, 5);
            Assert.Equal(5621521.48619, mercator.Y, 5);
            var back = (MapPoint)GeometryEngine.Project(GeometryEngine.Project(new MapPoint(-122.030796, 36.974117, SpatialReferences.Wgs84), SpatialReferences.WebMercator), SpatialReferences.Wgs84);
            Assert.Equal(-122.030796, back.X, 9);
            Assert.Equal(36.974117, back.Y, 9);
        }
    }
}
