/*
 * Upload, archive and PDF-thumbnail scenarios driven through `Phone`. Results are checked in three
 * places: on the screen, in the app's SQLite database under the phone's HOME, and through the
 * server's document search called with the session stored on the device. Each test copies the
 * server stub's sample files into the phone's HOME first, with `Copy`, because the file and photo
 * buttons take a path as the answer to their prompt. `Select` picks list items by a label pattern,
 * and `Pages` reads the page count shown a few lines below a document name.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.RegularExpressions;
using SQLite;
using Xunit;

namespace TellaNia.App.Phone.Tests
{
    /// <summary>Jobs 12 (upload), 13 (archive) and 22 (PDF thumbnails) on the text screen, and the rules they rest on.</summary>
    public class UploadTests
    {
        /// <summary>
        /// QR image and PIN of the second user, whose rights differ from the default user's.
        /// </summary>
        const string Erika = "qr-config-user2.png", ErikaPin = "246810";

        [Fact]
        public void UploadTakesPhotoAddsPagePicksFilesDeletesAndOpensDetailWithPdfThumbnail()
        {
            using var phone = Phone.SignedIn();
            // Photos are stored under `Documents/TellaNia` in HOME, while picked files stay where
            // they are.
            var home = Copy(phone);
            phone.Menu("Hochladen");
            phone.Tap("[button Foto]", home + "schaden.png");
            Assert.Equal("1", Pages(phone, "IMG_"));
            // Photo names are generated, so they are matched by pattern.
            Select(phone, @"IMG_\S+");
            phone.Tap("Seite hinzufügen", home + "schaden.png");
            Assert.Equal("2", Pages(phone, "IMG_"));
            phone.Tap("[button Datei]", home + "rechnung.pdf");
            phone.Tap("[button Datei]", home + "notiz.txt");
            Assert.Equal("1", Pages(phone, "notiz.txt"));

            Select(phone, "notiz.txt");
            // `Select` above has already picked the text document, which is why this delete
            // removes it and leaves the PDF.
            Assert.Contains("Das Dokument löschen?", phone.Tap("Löschen"));
            Assert.DoesNotContain("notiz.txt", phone.Do("yes"));
            Assert.Contains("rechnung.pdf", phone.Screen);

            Select(phone, "rechnung.pdf");
            phone.Tap("[button Hochladen]");
            Assert.Contains("=== UploadDetailPage", phone.Screen);
            Assert.Contains("1: rechnung.pdf", phone.Screen);
            Assert.Contains("[PdfThumbnailView] drew bitmap 595x842", phone.Screen);
        }

        [Fact]
        public void ArchiveWithClassifiedRightStoresDocumentInContainerAndFolderAndDeletesLocalCopy()
        {
            using var phone = Phone.SignedIn(Erika, ErikaPin);
            var home = Copy(phone);
            // Ten random hex characters, so the server search finds only this run's document.
            var id = Guid.NewGuid().ToString("N")[..10];
            phone.Menu("Hochladen");
            phone.Tap("[button Foto]", home + "schaden.png");
            Select(phone, @"IMG_\S+");
            phone.Tap("Seite hinzufügen", home + "schaden.png");
            phone.Tap("[button Hochladen]");
            Assert.Contains("(0 Personalakte, 1 Fahrzeuge)", phone.Screen);
            Assert.Contains("=== ContainerPage", phone.Tap("Container anlegen"));
            phone.Do("back");
            Assert.Contains("=== FolderPage", phone.Tap("Mappe anlegen"));
            phone.Do("back");

            // Picking a right that has fields opens a popup for them, and the popup fills the
            // subject from those fields, joined with `;`.
            phone.Do($"pick {phone.Find("[picker Recht")} 0");
            Assert.Contains("=== PopupPage", phone.Type("[entry Betreff", "x"));
            phone.Type("Personalnummer", id);
            phone.Type("[entry Betreff: Name]", "Berg");
            Assert.Contains($"[entry Betreff: {id};Berg]", phone.Tap("Speichern"));
            phone.Type("[search Container", "Autohaus");
            Assert.Contains("[search Container: Autohaus Berger KG]", Select(phone, "Autohaus Berger KG"));
            phone.Type("[search Mappe", "Personal");
            Assert.Contains("[search Mappe: Personal]", Select(phone, "Personal"));
            // Turns the switch on, so that the two photos are sent as one PDF.
            phone.Do($"toggle {phone.Find("[switch off]")}");
            Assert.Contains("=== UploadPage", phone.Tap("[button Archivieren]"));

            // After archiving, the document and page rows and the stored photo files are gone from
            // the device.
            Assert.Equal(0, Count(phone, "select count(*) from Dokument") + Count(phone, "select count(*) from Page"));
            Assert.Empty(Directory.GetFiles(Path.Combine(phone.Home, "Documents", "TellaNia")));
            // Two photos converted to one PDF in container 3 (Autohaus), folder 6 (Personal), found by each field topic.
            Assert.Equal("pdf", Hits(phone, 3, 6, id));
            Assert.Equal("pdf", Hits(phone, 0, 0, id + " Berg"));
            // Searches in another container, or in another folder of the same container, must find
            // nothing.
            Assert.Equal("", Hits(phone, 1, 0, id));
            Assert.Equal("", Hits(phone, 3, 1, id));

            phone.Menu("Dokumente");
            // Switches the document search to the server side, where the archived document is
            // still listed by its photo name.
            phone.Do($"toggle {phone.Find("[switch on]")}");
            phone.Type("[search Suchen", id);
            Assert.Contains("IMG_", phone.Tap("[button Suchen]"));
        }

        [Fact]
        public void ArchiveAsksForRightTopicAndContainerInTurnOffersOnlyDocumentRightsAndKeepsLocalCopyWithoutDelete()
        {
            using var phone = Phone.SignedIn();
            var home = Copy(phone);
            var id = Guid.NewGuid().ToString("N")[..10];
            phone.Menu("Hochladen");
            phone.Tap("[button Datei]", home + "notiz.txt");
            phone.Tap("[button Hochladen]");
            // The default user is offered only these two rights for a text file.
            Assert.Contains("[picker Recht: ] (0 Eingangsrechnungen, 1 Korrespondenz)\n", phone.Screen);

            // The checks come in a fixed order: first a right, then a subject, then a container.
            // Typing a subject before a right is chosen also gives the right error, so the subject
            // is cleared again afterwards.
            Assert.Contains("[Fehler] Bitte wählen Sie ein Recht.", phone.Tap("[button Archivieren]"));
            Assert.Contains("[Fehler] Bitte wählen Sie ein Recht.", phone.Type("[entry Betreff", "x"));
            phone.Type("[entry Betreff", "");
            phone.Do($"pick {phone.Find("[picker Recht")} 1");
            Assert.Contains("[Fehler] Bitte geben Sie einen Betreff ein.", phone.Tap("[button Archivieren]"));
            var screen = phone.Type("[entry Betreff", id);
            Assert.DoesNotContain("PopupPage", screen);
            Assert.Contains("[Fehler] Bitte wählen Sie einen Container.", phone.Tap("[button Archivieren]"));
            phone.Type("[search Container", "Stadtwerke");
            Select(phone, "Stadtwerke Musterstadt GmbH");
            Assert.Contains("=== UploadPage", phone.Tap("[button Archivieren]"));

            // Not classified: the typed topic is sent; a text file stays text although PDF is on.
            Assert.Equal("txt", Hits(phone, 1, 0, id));
            Assert.Equal(1, Count(phone, "select count(*) from Dokument"));
            Assert.Equal(1, Count(phone, "select count(*) from Page"));
            Assert.True(File.Exists(home + "notiz.txt"));
        }

        [Fact]
        public void FillTopicsSendsTypedTopicForClassifiedRightWithoutFields()
        {
            using var phone = Phone.SignedIn(Erika, ErikaPin);
            var home = Copy(phone);
            var id = Guid.NewGuid().ToString("N")[..10];
            // The PDF is offered under a different file name.
            File.Move(home + "rechnung.pdf", home + "beleg.pdf");
            phone.Menu("Hochladen");
            phone.Tap("[button Datei]", home + "beleg.pdf");
            phone.Tap("[button Hochladen]");
            phone.Do($"pick {phone.Find("[picker Recht")} 1");
            // For this right, typing a subject opens no field popup, and the typed text is sent as
            // is.
            var screen = phone.Type("[entry Betreff", id);
            Assert.DoesNotContain("PopupPage", screen);
            Assert.Contains($"[entry Betreff: {id}]", screen);
            phone.Type("[search Container", "Bäckerei");
            Select(phone, "Bäckerei Sonnenschein");
            phone.Type("[search Mappe", "Eingang");
            Select(phone, "Eingang");
            Assert.Contains("=== UploadPage", phone.Tap("[button Archivieren]"));
            Assert.Equal("pdf", Hits(phone, 2, 2, id));
        }

        [Fact]
        public void PageIsTypedByTheFileNameImageUnlessPdfOrText()
        {
            using var phone = Phone.SignedIn();
            var home = Copy(phone);
            File.Copy(home + "rechnung.pdf", home + "SCAN.PDF");
            phone.Menu("Hochladen");
            phone.Tap("[button Foto]", home + "schaden.png");
            foreach (var name in new[] { "SCAN.PDF", "notiz.txt", "schaden.png", "angebot.html" })
                phone.Tap("[button Datei]", home + name);

            // Joins the `IsPdf`, `IsText` and `IsImage` values of the page whose path ends in the
            // file name. For example, `100` means PDF only. Each query returns 0 or 1 through
            // `Count`.
            string Type(string path) => string.Concat(new[] { "IsPdf", "IsText", "IsImage" }
                .Select(flag => Count(phone, $"select {flag} from Page where Path like ?", "%/" + Path.GetFileName(path))));
            Assert.Equal("001", Type(Directory.GetFiles(Path.Combine(phone.Home, "Documents", "TellaNia")).Single()));
            // The upper-case extension still makes a PDF page, and an HTML file becomes an image
            // page.
            Assert.Equal("100", Type(home + "SCAN.PDF"));
            Assert.Equal("010", Type(home + "notiz.txt"));
            Assert.Equal("001", Type(home + "schaden.png"));
            Assert.Equal("001", Type(home + "angebot.html"));

            Select(phone, "notiz.txt");
            phone.Tap("[button Hochladen]");
            // The upload detail lists the text file by its full path.
            Assert.Matches(@"3: /\S+/notiz\.txt", phone.Screen);
        }

        [Fact]
        public void DeleteRemovesDocumentRowPageRowsAndFilesOnlyWhenConfirmedAndListReloadsFromRows()
        {
            // Kept outside the first phone, so the second start can reuse that phone's HOME.
            var home = "";
            using (var phone = Phone.SignedIn())
            {
                home = Copy(phone);
                phone.Menu("Hochladen");
                phone.Tap("[button Foto]", home + "schaden.png");
                Select(phone, @"IMG_\S+");
                phone.Tap("Seite hinzufügen", home + "schaden.png");
                phone.Tap("[button Datei]", home + "notiz.txt");
                var photos = Directory.GetFiles(Path.Combine(phone.Home, "Documents", "TellaNia"));
                Assert.Equal(2, photos.Length);

                // Two photo pages belong to one document and the text file to another, so there
                // are 2 documents and 3 pages. Only a delete answered `yes` removes rows and photo
                // files. The picked text file in HOME is never removed.
                Select(phone, @"IMG_\S+");
                phone.Tap("Löschen");
                phone.Do("no");
                Assert.Equal(2, Count(phone, "select count(*) from Dokument"));
                Assert.Equal(3, Count(phone, "select count(*) from Page"));
                Assert.All(photos, p => Assert.True(File.Exists(p)));

                phone.Tap("Löschen");
                phone.Do("yes");
                Assert.Equal(1, Count(phone, "select count(*) from Dokument"));
                Assert.Equal(0, Count(phone, "select count(*) from Page where Path like '%IMG_%'"));
                Assert.Equal(1, Count(phone, "select count(*) from Page where Path like ?", "%/notiz.txt"));
                Assert.All(photos, p => Assert.False(File.Exists(p)));
                Assert.True(File.Exists(home + "notiz.txt"));
            }

            // `Copy` added a trailing slash, which is stripped before reusing the path as HOME.
            // The device is registered, so user and password are enough to sign in.
            using var again = new Phone(home.TrimEnd('/'));
            again.Type("[entry Benutzer", "mmuster");
            again.Type("[entry Passwort", "Passwort1");
            again.Tap("[button Anmelden]");
            again.Menu("Hochladen");
            Assert.Equal("1", Pages(again, "notiz.txt"));
            Assert.DoesNotContain("IMG_", again.Screen);

            // With the last document deleted none is selected, so upload has no document to open.
            Select(again, "notiz.txt");
            again.Tap("Löschen");
            again.Do("yes");
            Assert.Contains("[Fehler] Das Dokument konnte nicht hochgeladen werden.", again.Tap("[button Hochladen]"));
            Assert.DoesNotContain("UploadDetailPage", again.Screen);
        }

        /// <summary>Copies the test files into the phone's HOME (the file picker hands the app the file itself).</summary>
        static string Copy(Phone phone)
        {
            // `File.Copy` does not overwrite, so this runs once per phone. The returned HOME ends
            // in `/`, so that callers can append file names directly.
            foreach (var file in Directory.GetFiles(Path.Combine(Phone.Root, "stubs", "Server", "files")))
                File.Copy(file, Path.Combine(phone.Home, Path.GetFileName(file)));
            return phone.Home + "/";
        }

        /// <summary>Taps the list item whose first label matches the pattern.</summary>
        static string Select(Phone phone, string label)
        {
            // `label` is a regex that must end its line. The tap goes to one below the number
            // printed before it, so `7: notiz.txt` taps 6.
            var m = Regex.Match(phone.Screen, $@"(\d+): {label}\s*$", RegexOptions.Multiline);
            Assert.True(m.Success, $"'{label}' is not on the screen:\n{phone.Screen}");
            return phone.Do($"tap {int.Parse(m.Groups[1].Value) - 1}");
        }

        /// <summary>The page count shown for the document whose name holds the text.</summary>
        static string Pages(Phone phone, string name)
        {
            var lines = phone.Screen.Split('\n');
            // Reads the line three below the first one holding the name, and returns what follows
            // its first `: `, trimmed. For example, `x: 2` gives `2`.
            return lines[Array.FindIndex(lines, l => l.Contains(name)) + 3].Split(": ")[1].Trim();
        }

        static int Count(Phone phone, string sql, params object[] args)
        {
            // Opens the app's database in the phone's HOME for each call and returns the first
            // column of the first row.
            using var db = new SQLiteConnection(Path.Combine(phone.Home, "Documents", "BramedexApp.db"));
            return db.ExecuteScalar<int>(sql, args);
        }

        /// <summary>The extensions of the server's documents for the search, as the device's session finds them.</summary>
        static string Hits(Phone phone, int container, int folder, string text)
        {
            // Uses the API key, tenant and token from the first configuration row, so the search
            // runs with the device's own session. It returns the extensions of the hits joined by
            // commas, or an empty string if there are none.
            Cfg c;
            using (var db = new SQLiteConnection(Path.Combine(phone.Home, "Documents", "BramedexApp.db")))
                c = db.Query<Cfg>("select ApiKey, TenantID, Token from Configuration")[0];
            var request = new HttpRequestMessage(HttpMethod.Get,
                $"{Server.Url}app/2.0/document/search?ContainerId={container}&MappeId={folder}&SearchText={Uri.EscapeDataString(text)}");
            request.Headers.Add("ApiKey", c.ApiKey);
            request.Headers.Add("TenantId", c.TenantID.ToString());
            request.Headers.Add("Token", c.Token);
            using var http = new HttpClient();
            var root = JsonDocument.Parse(http.Send(request).Content.ReadAsStringAsync().Result).RootElement;
            return string.Join(",", root.GetProperty("Nodes").EnumerateArray().Select(n => n.GetProperty("Dokument").GetProperty("Extension").GetString()));
        }

        /// <summary>
        /// Row shape for the configuration query, with columns mapped to properties by name.
        /// </summary>
        class Cfg
        {
            public string ApiKey { get; set; }
            public int TenantID { get; set; }
            public string Token { get; set; }
        }
    }
}
