/*
 * Sign-in scenarios run through `Phone`: QR provisioning with a PIN, password and fingerprint
 * login, language switching, logout, help and log pages, the about page and the configuration
 * page. Several tests reuse one HOME across consecutive `Phone` instances to restart the same
 * device, and check how the start screen changes once a device is registered. Assertions match the
 * exact text the app prints, in German unless the language picker changed it.
 */
using System.IO;
using System.Net.Http;
using Xunit;

namespace TellaNia.App.Phone.Tests
{
    /// <summary>Sign-in (jobs 1 to 8), help and log (9), about (20) and configuration (21) on the text screen.</summary>
    public class SignInTests
    {
        /// <summary>
        /// Path of a QR image in the server stub's folder. The default is the first user's
        /// provisioning code.
        /// </summary>
        static string Qr(string name = "qr-config.png") => Path.Combine(Phone.Root, "stubs", "Server", name);

        /// <summary>
        /// The entries are matched by a label prefix, because the screen shows each entry's current
        /// value after its name.
        /// </summary>
        static void Login(Phone phone, string password = "Passwort1")
        {
            phone.Type("[entry Benutzer", "mmuster");
            phone.Type("[entry Passwort", password);
            phone.Tap("[button Anmelden]");
        }

        [Fact]
        public void QrScanAsksForPinUntilRegisteredThenNextStartOffersUserIdAndPassword()
        {
            // Three launches on one device. The first scans and is asked for a PIN. The second
            // start still asks for the PIN, because the device is not registered yet. After a
            // correct PIN, the third start offers user and password instead.
            string home;
            using (var phone = new Phone())
            {
                home = phone.Home;
                phone.Tap("[button QR-Code]", Qr());
                Assert.Contains("[Fehler] PIN necessary", phone.Screen);
                Assert.Contains("4: Geben Sie die PIN ein", phone.Screen);
                Assert.Contains("[button Entsperren]", phone.Screen);
            }
            using (var phone = new Phone(home))
            {
                Assert.Contains("4: Geben Sie die PIN ein", phone.Screen);
                // The PIN entry is found by the mark that the screen shows in its label.
                phone.Type("○", "111111");
                Assert.Contains("[Fehler] Die Aktivierung ist fehlgeschlagen.", phone.Tap("Entsperren"));
                Assert.Contains("[button Entsperren]", phone.Screen);
                phone.Type("○", "123456");
                Assert.Contains("=== DashboardPage: Hallo Max Mustermann ===", phone.Tap("Entsperren"));
            }
            using (var phone = new Phone(home))
            {
                Assert.Contains("4: Melden Sie sich mit Benutzer und Passwort an.", phone.Screen);
                Login(phone, "falsch");
                Assert.Contains("[Fehler] Die Anmeldung ist fehlgeschlagen.", phone.Screen);
                Assert.Contains("=== LoginPage ===", phone.Screen);
                Login(phone);
                Assert.Contains("=== DashboardPage: Hallo Max Mustermann ===", phone.Screen);
            }
        }

        [Fact]
        public void LanguagePickerSwitchesTextsAndHintWhileImageFileProvisions()
        {
            using var phone = new Phone();
            // Picker item 1 switches the texts to English, and item 0 switches back to German. The
            // QR image is then given through the image-file button rather than the QR button.
            phone.Do($"pick {phone.Find("[picker")} 1");
            Assert.Contains("4: Scan the QR code of your configuration.", phone.Screen);
            Assert.Contains("[picker Language: English]", phone.Screen);
            Assert.Contains("[button QR code]", phone.Screen);
            phone.Tap("folder.png", Qr("qr-config-user2.png"));
            Assert.Contains("[Error] PIN necessary", phone.Screen);
            Assert.Contains("4: Enter the PIN to register this device.", phone.Screen);
            phone.Do($"pick {phone.Find("[picker")} 0");
            Assert.Contains("4: Geben Sie die PIN ein", phone.Screen);
            Assert.Contains("[button Entsperren]", phone.Screen);
            phone.Type("○", "246810");
            Assert.Contains("=== DashboardPage: Hallo Erika Berg ===", phone.Tap("Entsperren"));
        }

        [Fact]
        public void EnrolledFingerprintSignsInAndWrongFingerShowsThePluginsMessage()
        {
            // The first phone registers the device and is disposed. The second phone starts on the
            // same HOME with a fingerprint enrolled.
            string home;
            using (var first = Phone.SignedIn())
                home = first.Home;
            using var phone = new Phone(home, ("FINGERPRINT_ENROLLED", "1"));
            Assert.Contains("4: Melden Sie sich mit Ihrem Fingerabdruck an.", phone.Screen);
            // The extra answer is the reply to the fingerprint prompt: `n` rejects the finger and
            // `y` accepts it.
            Assert.Contains("[Fehler] Fingerprint not recognized", phone.Tap("[button Fingerabdruck]", "n"));
            Assert.Contains("=== DashboardPage: Hallo Max Mustermann ===", phone.Tap("[button Fingerabdruck]", "y"));
        }

        [Fact]
        public void LogoutAsksFirstAndTheHelpPagesLogoutDropsTheToken()
        {
            using var phone = Phone.SignedIn();
            Assert.Contains("Möchten Sie sich abmelden?", phone.Menu("Abmelden"));
            Assert.Contains("=== DashboardPage", phone.Do("no"));
            // Answering `no` keeps the dashboard. Answering `yes` returns to login.
            phone.Menu("Abmelden");
            Assert.Contains("=== LoginPage ===", phone.Do("yes"));
            Login(phone);
            phone.Menu("Hilfe");
            Assert.Contains("Möchten Sie sich abmelden?", phone.Tap("onoff.png"));
            Assert.Contains("=== LoginPage ===", phone.Do("yes"));
            // The stored token is the one the server dropped: a search with it is refused.
            phone.Menu("Container");
            phone.Type("Suchtext", "a");
            Assert.Contains("Ihre Sitzung ist abgelaufen", phone.Tap("[button Suchen]"));

            // A logout the server does not answer still ends on the login page, without a crash.
            phone.Menu("Abmelden");
            phone.Do("yes");
            Login(phone);
            phone.Menu("Konfiguration");
            // Points the app at a local port where nothing answers, so the next logout request
            // gets no reply.
            phone.Type("[entry AppLink", "http://127.0.0.1:9/");
            phone.Tap("[button Speichern]");
            phone.Menu("Hilfe");
            phone.Tap("onoff.png");
            var screen = phone.Do("yes");
            Assert.Contains("=== LoginPage ===", screen);
            // No line of the screen may start with `! `.
            Assert.DoesNotMatch("(?m)^! ", screen);
        }

        [Fact]
        public void HelpFromFlyoutOpensNoTopicAndLogListsTheEntriesOfTheRun()
        {
            using var phone = new Phone();
            // A QR image that does not hold configuration data. The app fails to parse it, and
            // that error later appears in the log.
            var website = Path.Combine(Phone.Root, "tests", "TellaNia.App.Phone.Tests", "qr-website.png");
            Assert.Contains("[Fehler] Die Anmeldung ist fehlgeschlagen.", phone.Tap("[button QR-Code]", website));
            phone.Tap("[button QR-Code]", Qr());
            // A wrong PIN before the right one, so that the log has a wrong-PIN entry to list.
            phone.Type("○", "000000");
            phone.Tap("Entsperren");
            phone.Type("○", "123456");
            phone.Tap("Entsperren");
            // Opened from the menu, the help page shows neither the back arrow nor the first-scan
            // hint that the login page's help shows.
            Assert.Contains("=== HelpPage: Hilfe ===", phone.Menu("Hilfe"));
            Assert.DoesNotContain("up.png", phone.Screen);
            Assert.DoesNotContain("Scannen Sie zuerst", phone.Screen);
            Assert.Contains("=== LoggingPage: Protokoll ===", phone.Tap("[LOG]"));
            Assert.Contains("Wrong PIN", phone.Screen);
            Assert.Contains("Unexpected character encountered while parsing value: h.", phone.Screen);
            Assert.DoesNotContain("Netzwerkzugang", phone.Screen);
        }

        [Fact]
        public void AboutShowsServerVersionAndConfigurationIsShownChangedAndRemoved()
        {
            using var http = new HttpClient();
            // The version endpoint returns a JSON string, so its quotes are trimmed before
            // comparing with the about page.
            var version = http.GetStringAsync(Server.Url + "app/2.0/version").Result.Trim('"');
            using var phone = Phone.SignedIn();
            Assert.Contains("Server-Version", phone.Menu("Über"));
            Assert.Contains(": " + version + "\n", phone.Screen);
            phone.Menu("Konfiguration");
            Assert.Contains("[entry AppLink: " + Server.Url + "]", phone.Screen);
            Assert.Contains("[entry TenantID: 1]", phone.Screen);
            // The switch state saved here has to survive logout and unlock, which is checked when
            // the page is reopened.
            phone.Do($"toggle {phone.Find("[switch off]")}");
            Assert.Contains("Die Konfiguration wurde gespeichert.", phone.Tap("[button Speichern]"));
            phone.Menu("Abmelden");
            Assert.Contains("4: Geben Sie die PIN ein", phone.Do("yes"));
            phone.Type("○", "123456");
            phone.Tap("Entsperren");
            Assert.Contains("[switch off]", phone.Menu("Konfiguration"));
            // Delete first answered `no`, which keeps the page, then `yes`, which removes the
            // configuration and returns to the QR start screen with no entries.
            phone.Tap("[button Löschen]");
            Assert.Contains("=== ConfigurationPage", phone.Do("no"));
            phone.Tap("[button Löschen]");
            Assert.Contains("4: Scannen Sie den QR-Code Ihrer Konfiguration.", phone.Do("yes"));
            Assert.DoesNotContain("[entry", phone.Screen);
        }

        [Fact]
        public void IncompleteConfigurationOffersQrAgainAndQrOnARegisteredDeviceSignsInAtOnce()
        {
            using var phone = Phone.SignedIn();
            phone.Menu("Konfiguration");
            // A tenant ID of 0 makes the stored configuration count as incomplete, so after logout
            // the app offers the QR scan again.
            phone.Type("[entry TenantID", "0");
            phone.Tap("[button Speichern]");
            phone.Menu("Abmelden");
            Assert.Contains("4: Scannen Sie den QR-Code Ihrer Konfiguration.", phone.Do("yes"));
            Assert.Contains("=== DashboardPage: Hallo Max Mustermann ===", phone.Tap("[button QR-Code]", Qr()));
        }

        [Fact]
        public void OfflineScanStoresConfigurationAndPasswordOnAnUnregisteredDeviceAsksForPin()
        {
            string home;
            // No network during the scan. The configuration and password are still stored, as the
            // second start shows, but no unlock button is offered.
            using (var phone = new Phone(null, ("NETWORK_ACCESS", "None")))
            {
                home = phone.Home;
                phone.Tap("[button QR-Code]", Qr());
                Assert.Contains("[Fehler] Es besteht kein Netzwerkzugang.", phone.Screen);
                Assert.DoesNotContain("[button Entsperren]", phone.Screen);
            }
            // Started without the network setting, so the login reaches the server, which asks for
            // the PIN of the unregistered device.
            using (var again = new Phone(home))
            {
                Assert.Contains("4: Melden Sie sich mit Benutzer und Passwort an.", again.Screen);
                Login(again);
                Assert.Contains("[Fehler] PIN necessary", again.Screen);
                Assert.Contains("4: Geben Sie die PIN ein", again.Screen);
                Assert.Contains("[button Entsperren]", again.Screen);
            }
        }
    }
}
