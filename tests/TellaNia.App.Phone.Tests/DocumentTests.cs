/*
 * Drives the app's document list and stamp page through Phone, whose Screen shows each element as
 * a numbered line that commands such as tap, toggle and date address by number. Documents and
 * StampPage bring a signed-in phone to a known starting screen. Nth turns a piece of text into the
 * element number those commands need. Api talks to the same server directly over HTTP, so a test
 * can add a document before the app searches for it, or read back the stamps the app has saved.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace TellaNia.App.Phone.Tests
{
    /// <summary>Jobs 10 (documents) and 11 (stamps) on the text screen against the server.</summary>
    public class DocumentTests
    {
        /// <summary>
        /// This must be the id of the document that the stamp test opens by name, because its
        /// stamps are read back from the server under this id.
        /// </summary>
        const int Autohaus = 7; // seed id of "Rechnung Autohaus"

        // A 16x12 JPEG photo, uploaded by the viewer test (the seed data has none).
        const string Jpeg = "/9j/4AAQSkZJRgABAQAAAQABAAD/2wBDAA0JCgsKCA0LCgsODg0PEyAVExISEyccHhcgLikxMC4pLSwzOko+MzZGNywtQFdBRkxOUlNSMj5aYVpQYEpRUk//2wBDAQ4ODhMREyYVFSZPNS01T09PT09PT09PT09PT09PT09PT09PT09PT09PT09PT09PT09PT09PT09PT09PT09PT0//wAARCAAMABADASIAAhEBAxEB/8QAFgABAQEAAAAAAAAAAAAAAAAAAAIF/8QAIBAAAAUEAwEAAAAAAAAAAAAAAQMEERIAAhMUBQZRMf/EABUBAQEAAAAAAAAAAAAAAAAAAAUG/8QAIREAAQIEBwAAAAAAAAAAAAAAEwASAwQRFCEiI1FSgbH/2gAMAwEAAhEDEQA/AI7RzSnh9XWLJuzTlkARZm+MIe06vzSnmNrZLJtwwjjAQd3+uI+VsqEiZVHZTknReOSwLmfx6J0iZLLWTkkyaWOwLXb1qmLmVsxD1OXdfME0OIVzsuy//9k=";

        /// <summary>
        /// Gives today plus offset days as dd.MM.yyyy, the form the day nodes of the grouped list
        /// show. Day(0) is today and Day(-1) is yesterday.
        /// </summary>
        static string Day(int offset) => DateTime.Today.AddDays(offset).ToString("dd.MM.yyyy");

        /// <summary>The screen number of the n-th element (0 first) whose line holds the text.</summary>
        static int Nth(Phone phone, string text, int n) => Regex.Matches(phone.Screen, @"(\d+): (.*)")
            .Where(m => m.Groups[2].Value.Contains(text)).Select(m => int.Parse(m.Groups[1].Value)).ElementAt(n);

        /// <summary>
        /// Regex.Escape makes the brackets and dots in text such as "[image stamp.png]" count
        /// literally. Matches are counted without overlap.
        /// </summary>
        static int Count(string screen, string text) => Regex.Matches(screen, Regex.Escape(text)).Count;

        /// <summary>
        /// The list must open with a switch that is on. The tests treat the first such switch as
        /// grouping by date and turn it off unless grouped is asked for, so hits are listed flat
        /// instead of under collapsed day nodes.
        /// </summary>
        static Phone Documents(bool grouped = false)
        {
            var phone = Phone.SignedIn();
            phone.Menu("Dokumente");
            Assert.Contains("[switch on]", phone.Screen);
            if (!grouped)
                phone.Do($"toggle {Nth(phone, "[switch on]", 0)}");
            return phone;
        }

        static Phone StampPage(string document)
        {
            var phone = Documents();
            phone.Type("[search", document);
            // Index 1 is used because the name appears once on the screen before its list entry.
            // Nth throws when there are fewer matches, which fails the test.
            phone.Do($"tap {Nth(phone, document, 1)}");
            phone.Tap("Stempel");
            Assert.Contains("=== StampPage", phone.Screen);
            return phone;
        }

        [Fact]
        public void SearchOpensADocumentFromTheDateTreeIntoThePdfViewer()
        {
            // In grouped mode each hit sits under a collapsed node for its day, so the document
            // name stays hidden until the day is tapped.
            using var phone = Documents(grouped: true);
            phone.Type("[search", "Stadtwerke");
            Assert.Contains(Day(0), phone.Screen);
            Assert.DoesNotContain("Rechnung Stadtwerke", phone.Screen);
            phone.Tap(Day(0));
            phone.Tap("Rechnung Stadtwerke März");
            // The opened PDF is saved as Documents/temp.pdf under the phone's home and passed
            // URI-escaped to the pdf.js viewer. The byte comparison shows it is the server's file
            // unchanged.
            var file = Path.Combine(phone.Home, "Documents", "temp.pdf");
            Assert.Contains("=== DocumentDetailPage", phone.Screen);
            Assert.Contains("[PdfView] loaded file:///android_asset/pdfjs/web/viewer.html?file=" + Uri.EscapeDataString(file), phone.Screen);
            Assert.Equal(File.ReadAllBytes(Path.Combine(Phone.Root, "stubs", "Server", "files", "rechnung.pdf")), File.ReadAllBytes(file));
        }

        [Fact]
        public void SearchFollowsTextDateRangeAndGrouping()
        {
            using var phone = Documents();
            phone.Type("[search", "Rechnung");
            Assert.Contains("Rechnung Stadtwerke März", phone.Screen);
            Assert.Contains("Rechnung Autohaus", phone.Screen);
            Assert.DoesNotContain("Lieferschein Bäckerei", phone.Screen);

            // With DateToggle on only the range counts: from 4 days ago until yesterday.
            phone.Type("[search", "");
            // Documents already switched grouping off, so the first switch still off here is the
            // date toggle. The search text was cleared first, so only the dates filter.
            phone.Do($"toggle {Nth(phone, "[switch off]", 0)}");
            // Date element 0 is the start of the range and element 1 its end, both given as
            // yyyy-MM-dd. Here the range runs from four days ago to yesterday.
            phone.Do($"date {Nth(phone, "[date", 0)} {DateTime.Today.AddDays(-4):yyyy-MM-dd}");
            phone.Do($"date {Nth(phone, "[date", 1)} {DateTime.Today.AddDays(-1):yyyy-MM-dd}");
            phone.Tap("[button Suchen]");
            foreach (var hit in new[] { "Rechnung Autohaus", "Lieferschein Bäckerei", "Foto Schaden Fahrzeug" })
                Assert.Contains(hit, phone.Screen);
            foreach (var miss in new[] { "Rechnung Stadtwerke", "Angebot Werkstatt", "Mietvertrag Büro" })
                Assert.DoesNotContain(miss, phone.Screen);

            // Grouped by date: one collapsed node per day, expanding and collapsing on a tap.
            phone.Do($"toggle {Nth(phone, "[switch off]", 0)}");
            // With the date toggle on, the first switch still off is grouping, so the toggle
            // before this line turned grouping back on. Its day nodes start collapsed.
            phone.Tap("[button Suchen]");
            Assert.Contains(Day(-1), phone.Screen);
            Assert.Contains(Day(-3), phone.Screen);
            Assert.DoesNotContain("Rechnung Autohaus", phone.Screen);
            // Yesterday's node holds two of the three hits in range; the photo belongs to another
            // day. A second tap collapses the node again.
            phone.Tap(Day(-1));
            Assert.Contains("Rechnung Autohaus", phone.Screen);
            Assert.Contains("Lieferschein Bäckerei", phone.Screen);
            Assert.DoesNotContain("Foto Schaden", phone.Screen);
            phone.Tap(Day(-1));
            Assert.DoesNotContain("Rechnung Autohaus", phone.Screen);

            // DateToggle off: the dates are ignored again.
            phone.Do($"toggle {Nth(phone, "[switch on]", 0)}");
            // Both switches are on, so the first one is the date toggle. With it off, entries from
            // a week and a month ago appear again.
            phone.Tap("[button Suchen]");
            Assert.Contains(Day(-7), phone.Screen);
            Assert.Contains(Day(-30), phone.Screen);
        }

        [Fact]
        public void DetailPageShowsEachFileTypeInItsViewer()
        {
            // A suffix of 8 hex digits from a new GUID keeps uploads from repeated runs apart, so
            // the search finds only this run's photo.
            var name = "Dokumenttest Foto " + Guid.NewGuid().ToString("N")[..8];
            Api.Upload(name, "foto.jpg", Convert.FromBase64String(Jpeg));
            using var phone = Documents();
            var folder = Path.Combine(phone.Home, "Documents");

            phone.Type("[search", "Lieferschein");
            phone.Tap("Lieferschein Bäckerei");
            // A text document shows its content directly, with neither the PDF viewer nor an image
            // element.
            Assert.Contains("20 x Vollkornbrot", phone.Screen);
            Assert.DoesNotContain("[PdfView]", phone.Screen);
            Assert.DoesNotContain("[image", phone.Screen);
            phone.Do("back");

            phone.Type("[search", "Schaden");
            phone.Tap("Foto Schaden Fahrzeug");
            // Each opened file is saved as temp with its own extension in the Documents folder.
            // The viewer follows the type: png and jpg show as an image, html in a web view.
            Assert.Contains($"[image {folder}/temp.png]", phone.Screen);
            Assert.DoesNotContain("[web", phone.Screen);
            phone.Do("back");

            phone.Type("[search", name);
            phone.Do($"tap {Nth(phone, name, 1)}");
            Assert.Contains($"[image {folder}/temp.jpg]", phone.Screen);
            Assert.Equal(Convert.FromBase64String(Jpeg), File.ReadAllBytes(Path.Combine(folder, "temp.jpg")));
            phone.Do("back");

            phone.Type("[search", "Angebot");
            phone.Tap("Angebot Werkstatt");
            Assert.Contains($"[web {folder}/temp.html]", phone.Screen);
            Assert.DoesNotContain("[image", phone.Screen);
        }

        [Fact]
        public void FailingSearchAndOpeningShowTheirAlerts()
        {
            using var phone = Documents();
            phone.Type("[search", "Stadtwerke");
            // A wrong API key stored in the configuration makes the server refuse every call.
            phone.Menu("Konfiguration");
            phone.Type("[entry ApiKey", "falsch");
            phone.Tap("Speichern");
            // Back on Dokumente, the hits found before the key changed are still listed. Opening
            // one therefore reaches the server with the wrong key, and the failure leaves the user
            // on the list page with an alert.
            phone.Menu("Dokumente");
            phone.Tap("Rechnung Stadtwerke März");
            Assert.Contains("[Fehler] Das Dokument konnte nicht geladen werden.", phone.Screen);
            Assert.Contains("=== DocumentPage", phone.Screen);
            phone.Tap("[button Suchen]");
            Assert.Contains("[Fehler] Die Dokumentsuche ist fehlgeschlagen.", phone.Screen);
        }

        [Fact]
        public void StampsArePlacedWithFreeTextAndSavedOnTheServer()
        {
            using var phone = StampPage("Rechnung Autohaus");
            foreach (var stamp in new[] { "Eingegangen", "Geprüft", "Gebucht" })
                Assert.Contains(stamp, phone.Screen);
            // "Gebucht" has no thumbnail (ImageConverter's stamp.png); two stamps and the document show theirs.
            Assert.Equal(1, Count(phone.Screen, "[image stamp.png]"));
            Assert.Equal(3, Count(phone.Screen, "[image image]"));

            var text = "Zahlung prüfen " + Guid.NewGuid().ToString("N")[..6];
            phone.Tap("Geprüft");
            // A stamp is placed by selecting it in the palette and then tapping a drop target.
            // Target 0 is stored as TopLeft and target 5 as BottomRight.
            phone.Do($"tap {Nth(phone, "drop.png", 0)}");
            // The "..." button of target 0 opens the popup whose editor takes the placed stamp's
            // free text; OK closes it.
            phone.Do($"tap {Nth(phone, "[button ...]", 0)}");
            Assert.Contains("=== PopupPage", phone.Screen);
            phone.Type("[editor", text);
            phone.Tap("OK");
            phone.Tap("Gebucht");
            phone.Do($"tap {Nth(phone, "drop.png", 5)}");
            phone.Tap("Speichern");
            Assert.Contains("=== DocumentDetailPage", phone.Screen);

            // Single fails if a position holds no stamp or more than one. The ids 2 and 3 are
            // those expected for Geprüft and Gebucht.
            var stored = Api.Get($"document/stempel/get?DocumentId={Autohaus}").AsArray();
            var topLeft = stored.Single(s => (string)s["Position"] == "TopLeft");
            Assert.Equal(2, (int)topLeft["Id"]);
            Assert.Equal(text, (string)topLeft["FreeText"]);
            Assert.Equal(3, (int)stored.Single(s => (string)s["Position"] == "BottomRight")["Id"]);
        }

        [Fact]
        public void DropsReplaceFreeTextOnlyWhereAllowedResetClearsAndEmptySaveAlerts()
        {
            using var phone = StampPage("Mietvertrag Büro");
            phone.Tap("Eingegangen");
            phone.Do($"tap {Nth(phone, "drop.png", 0)}");
            // The name now stands both in the palette and on target 0, hence two.
            Assert.Equal(2, Count(phone.Screen, "Eingegangen"));
            phone.Tap("Geprüft");
            phone.Do($"tap {Nth(phone, "drop.png", 0)}");
            // Dropping Geprüft on a target that already holds a stamp replaces Eingegangen rather
            // than adding a second stamp.
            Assert.Equal(1, Count(phone.Screen, "Eingegangen"));
            Assert.Equal(2, Count(phone.Screen, "Geprüft"));

            // "..." opens the popup only on a placed stamp with free text.
            phone.Do($"tap {Nth(phone, "[button ...]", 1)}");
            Assert.Contains("=== StampPage", phone.Screen);
            phone.Tap("Eingegangen");
            phone.Do($"tap {Nth(phone, "drop.png", 1)}");
            phone.Do($"tap {Nth(phone, "[button ...]", 1)}");
            Assert.Contains("=== StampPage", phone.Screen);

            phone.Tap("Zurücksetzen");
            // Zurücksetzen removes every placed stamp, leaving one of each name in the palette.
            // Saving with nothing placed raises an alert and stays on the page.
            Assert.Equal(1, Count(phone.Screen, "Eingegangen"));
            Assert.Equal(1, Count(phone.Screen, "Geprüft"));
            phone.Tap("Speichern");
            Assert.Contains("[Fehler] Bitte setzen Sie zuerst einen Stempel.", phone.Screen);
            Assert.Contains("=== StampPage", phone.Screen);
        }

        /// <summary>The server over HTTP with a token of Max Mustermann's (PIN login from a device of its own).</summary>
        static class Api
        {
            /// <summary>
            /// Read once; it supplies the tenant's ids and the first user's AppKey and PIN for the
            /// login.
            /// </summary>
            static readonly JsonNode Seed = JsonNode.Parse(File.ReadAllText(Path.Combine(Phone.Root, "stubs", "Server", "seed.json")));
            static readonly HttpClient Client = new HttpClient { BaseAddress = new Uri(Server.Url + "app/2.0/") };
            /// <summary>
            /// Set by the first Request and reused by every later call in the process, so the class
            /// logs in only once.
            /// </summary>
            static string token;

            static HttpRequestMessage Request(HttpMethod method, string path, HttpContent content)
            {
                // Starts the server before each call. On the first call it logs in with Type 2 and
                // the seed tenant; EnsureSuccessStatusCode throws on a refused login and so fails
                // the test. The ApiKey, TenantId and Token headers are then added to the request.
                Server.Start();
                var tenant = Seed["Tenant"];
                if (token == null)
                {
                    var user = Seed["Users"][0];
                    var login = new { AppKey = (string)user["AppKey"], Pin = (string)user["Pin"], Type = 2, DeviceInfo = "DocumentTests", Mandanten = new[] { new { TenantId = (string)tenant["TenantId"], ApiKey = (string)tenant["ApiKey"] } } };
                    var answer = Client.PostAsync("login", new StringContent(JsonSerializer.Serialize(login), Encoding.UTF8, "application/json")).Result;
                    token = (string)JsonNode.Parse(answer.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result)["Token"];
                }
                var request = new HttpRequestMessage(method, path) { Content = content };
                request.Headers.Add("ApiKey", (string)tenant["ApiKey"]);
                request.Headers.Add("TenantId", (string)tenant["TenantId"]);
                request.Headers.Add("Token", token);
                return request;
            }

            public static JsonNode Get(string path) =>
                JsonNode.Parse(Client.Send(Request(HttpMethod.Get, path, null)).EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result);

            public static void Upload(string name, string file, byte[] data)
            {
                // The archiv part carries the document's name, container id 1 and empty topic and
                // folder lists. The file part uses the file name both as part name and as file
                // name.
                var archiv = JsonSerializer.Serialize(new { Dateiname = name, ContainerId = 1, Topics = new string[0], Folders = new int[0] });
                var form = new MultipartFormDataContent { { new StringContent(archiv), "archiv" }, { new ByteArrayContent(data), file, file } };
                Client.Send(Request(HttpMethod.Put, "document/put", form)).EnsureSuccessStatusCode();
            }
        }
    }
}
