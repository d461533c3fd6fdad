/*
 * Checks the very first screen: the login page in QR mode in German, its help topic, and a menu
 * whose entries run up to number 14.
 */
using Xunit;

namespace TellaNia.App.Phone.Tests
{
    public class StartTests
    {
        [Fact]
        public void LauncherShowsLoginPageInQrModeInGerman()
        {
            using var phone = new Phone();
            Assert.Contains("=== LoginPage ===", phone.Screen);
            Assert.Contains("Scannen Sie den QR-Code", phone.Screen);
            phone.Tap("?");
            Assert.Contains("HelpPage", phone.Screen);
            Assert.Contains("Scannen Sie zuerst den QR-Code", phone.Screen);
            Assert.Contains("menu 14", phone.Do("menu"));
        }
    }
}
