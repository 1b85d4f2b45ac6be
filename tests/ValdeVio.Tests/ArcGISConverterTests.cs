using System;
using System.Collections.Generic;
using System.ComponentModel;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Portal;
using Esri.ArcGISRuntime.UI;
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

        public static IEnumerable<object[]> Conversions()
        {
            foreach (var converter in Converters())
            {
                foreach (var source in new object[] { Address, new Uri(Address), new PortalItem(new Uri(Address)) })
                {
                    yield return new[] { converter[0], source };
                }
            }
        }

        [Theory]
        [MemberData(nameof(Conversions))]
        public void TurnsAStringUriOrPortalItemIntoAMapOrSceneAtThatAddress(TypeConverter converter, object source)
        {
            Assert.True(converter.CanConvertFrom(source.GetType()));
            var result = converter.ConvertFrom(source);
            Assert.True(converter.CanConvertTo(result.GetType()));
            var (uri, item) = result is Map map ? (map.Uri, map.Item) : (((Scene)result).Uri, ((Scene)result).Item);
            Assert.Equal(new Uri(Address), uri);
            Assert.Same(source as PortalItem, item);
        }

        [Theory]
        [MemberData(nameof(Converters))]
        public void RefusesOtherTypesAndRelativeAddresses(TypeConverter converter)
        {
            Assert.False(converter.CanConvertFrom(typeof(int)));
            Assert.Throws<NotSupportedException>(() => converter.ConvertFrom(42));
            Assert.Throws<UriFormatException>(() => converter.ConvertFrom("maps/relative"));
        }

        [Fact]
        public void ProjectsBetweenWgs84AndWebMercator()
        {
            var mercator = (MapPoint)GeometryEngine.Project(new MapPoint(180, 45, SpatialReferences.Wgs84), SpatialReferences.WebMercator);
            Assert.Equal(20037508.34279, mercator.X, 5);
            Assert.Equal(5621521.48619, mercator.Y, 5);
            var back = (MapPoint)GeometryEngine.Project(GeometryEngine.Project(new MapPoint(-122.030796, 36.974117, SpatialReferences.Wgs84), SpatialReferences.WebMercator), SpatialReferences.Wgs84);
            Assert.Equal(-122.030796, back.X, 9);
            Assert.Equal(36.974117, back.Y, 9);
        }
    }
}
