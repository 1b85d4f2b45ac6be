using Xamarin.Forms.Platform.Android;
using Xunit;

namespace ValdeVio.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainActivityShowsTheMainPageWithTheCountysLinks()
        {
            TestPhone.Home();
            var screen = TestPhone.Do("screen");
            Assert.StartsWith("== MainPage ==", screen);
            Assert.Contains("Pay Property Taxes", screen);
            Assert.Contains("general", Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current.SubscribedTopics);
        }
    }
}
