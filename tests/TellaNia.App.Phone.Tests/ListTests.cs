/*
 * Covers containers, folders, the filter, the reminder, event and deadline lists and the
 * statistics charts. Each test drives a signed-in Phone through its menus and checks the numbered
 * text screen after each command. Names the tests create get a random suffix from Unique, so a
 * rerun against the same server finds only its own entry. TapLine taps an element by its whole
 * text where one name is part of another. Expected dates come from today, as Day's dd.MM.yyyy or
 * in the yyyy-MM-dd form the date commands take.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace TellaNia.App.Phone.Tests
{
    /// <summary>Jobs 15 to 19: containers, folders, the search filter, reminders, events, deadlines and statistics.</summary>
    public class ListTests
    {
        /// <summary>
        /// Gives today plus offset days as dd.MM.yyyy, the form the list entries show.
        /// </summary>
        static string Day(int offset) => DateTime.Today.AddDays(offset).ToString("dd.MM.yyyy");
        /// <summary>
        /// Adds a space and the first 8 hex digits of a new GUID, for instance "Testfirma
        /// 1a2b3c4d".
        /// </summary>
        static string Unique(string name) => name + " " + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>Taps the element whose whole text is the given one (entries may hold the same words).</summary>
        static string TapLine(Phone phone, string text)
        {
            // (?m) lets $ match at each line end and \r? allows a CR before it, so the text must
            // fill the rest of the line right after "N: ". "Eingang" then matches its own line but
            // not "[entry Suchtext: Eingang]" or a longer name. On no match the assert shows the
            // whole screen.
            var match = Regex.Match(phone.Screen, $@"(?m)(\d+): {Regex.Escape(text)}\r?$");
            Assert.True(match.Success, $"'{text}' is not on the screen:\n{phone.Screen}");
            return phone.Do("tap " + match.Groups[1].Value);
        }

        [Fact]
        public void ContainerIsCreatedFoundOpenedAndSaved()
        {
            using var phone = Phone.SignedIn();
            string name = Unique("Testfirma");
            phone.Menu("Container");
            phone.Type("[entry Organisation", name);
            phone.Type("[entry Vorname", "Eva");
            phone.Type("[entry Nachname", "Probe");
            // Tap returns the screen it leads to, so the confirmation is checked on that text.
            Assert.Contains("[Hinweis] Der Container wurde angelegt.", phone.Tap("Anlegen"));
            // After creation the search field holds the new name and the list is narrowed to it,
            // which is why a seed container is absent.
            Assert.Contains("[entry Suchtext: " + name + "]", phone.Screen);
            Assert.DoesNotContain("Autohaus Berger KG", phone.Screen);

            TapLine(phone, name);
            Assert.Contains("=== ContainerDetailPage", phone.Screen);
            Assert.Contains("[entry Organisation: " + name + "]", phone.Screen);
            phone.Type("[entry Vorname", "Evi");
            Assert.Contains("[Hinweis] Der Container wurde gespeichert.", phone.Tap("Speichern"));
            // The changed first name shows on the list only after a new search.
            phone.Do("back");
            phone.Tap("Suchen");
            Assert.Contains("Evi", phone.Screen);

            // The container link of a workflow task opens the same detail page.
            phone.Menu("Workflow");
            phone.Tap("Rechnung Autohaus freigeben");
            phone.Tap("Aufgabe");
            phone.Tap("[button Autohaus Berger KG");
            Assert.Contains("=== ContainerDetailPage", phone.Screen);
            Assert.Contains("[entry Organisation: Autohaus Berger KG]", phone.Screen);
        }

        [Fact]
        public void FolderIsCreatedSavedAndShowsItsDocumentsWhichOpen()
        {
            using var phone = Phone.SignedIn();
            string name = Unique("Testmappe");
            phone.Menu("Mappen");
            phone.Type("[entry Bezeichnung", name);
            phone.Type("[entry Beschreibung", "Zum Test");
            Assert.Contains("[Hinweis] Die Mappe wurde angelegt.", phone.Tap("Anlegen"));
            TapLine(phone, name);
            Assert.Contains("=== FolderDetailPage", phone.Screen);
            phone.Type("[editor Beschreibung", "Neu beschrieben");
            Assert.Contains("[Hinweis] Die Mappe wurde gespeichert.", phone.Tap("Speichern"));
            phone.Do("back");
            phone.Tap("Suchen");
            Assert.Contains("Neu beschrieben", phone.Screen);

            // A folder lists its own documents and those of its subfolders (Eingang, Ausgang).
            phone.Type("[entry Suchtext", "Rechnungen");
            phone.Tap("Suchen");
            TapLine(phone, "Rechnungen");
            Assert.Contains("[entry Bezeichnung: Rechnungen]", phone.Screen);
            foreach (var document in new[] { "Angebot Werkstatt", "Rechnung Stadtwerke März", "Lieferschein Bäckerei", "Rechnung Autohaus" })
                Assert.Contains(document, phone.Screen);
            Assert.DoesNotContain("Mietvertrag Büro", phone.Screen);
            phone.Tap("Lieferschein Bäckerei");
            Assert.Contains("=== DocumentDetailPage", phone.Screen);
            Assert.Contains("Lieferschein 4471", phone.Screen);
        }

        [Fact]
        public void FilterScopesDocumentsAndListsAndClearingWidensThem()
        {
            using var phone = Phone.SignedIn();
            phone.Menu("Wiedervorlagen");
            // filter.png marks no active filter and filter_fill.png marks an active one.
            Assert.Contains("[filter.png]", phone.Screen);
            Assert.Contains("Lieferant anrufen", phone.Screen);
            phone.Tap("filter.png");
            Assert.Contains("=== FilterPage", phone.Screen);
            phone.Type("[entry Suchtext", "Stadtwerke");
            phone.Tap("Suchen");
            TapLine(phone, "Stadtwerke Musterstadt GmbH");
            // The chosen container shows as element 3, right under the Container label at element
            // 2.
            Assert.Matches(@"2: Container\r?\n3: Stadtwerke Musterstadt GmbH", phone.Screen);
            // The container search field still holds Stadtwerke, so the empty Suchtext entry is
            // the folder's. The element after it, found with Find, is tapped to run that search.
            phone.Type("[entry Suchtext: ]", "Eingang");
            phone.Do($"tap {phone.Find("[entry Suchtext: Eingang]") + 1}");
            TapLine(phone, "Eingang");
            Assert.Matches(@"Mappe\r?\n\d+: Eingang", phone.Screen);

            // Back on the list: icon filled, only the container's reminders.
            phone.Do("back");
            Assert.Contains("[filter_fill.png]", phone.Screen);
            // With a container and a folder set, the reminders keep Rechnung prüfen and drop
            // Lieferant anrufen. The event and deadline lists are narrowed the same way.
            Assert.Contains("Rechnung prüfen", phone.Screen);
            Assert.DoesNotContain("Lieferant anrufen", phone.Screen);
            phone.Menu("Termine");
            Assert.Contains("Jahresgespräch Stadtwerke", phone.Screen);
            Assert.DoesNotContain("Probefahrt", phone.Screen);
            phone.Menu("Fristen");
            Assert.Contains("Kündigungsfrist Mietvertrag", phone.Screen);
            Assert.DoesNotContain("Zahlungsfrist Lieferschein", phone.Screen);

            // The document search keeps to container 1 and folder Eingang.
            phone.Menu("Dokumente");
            Assert.Contains("[filter_fill.png]", phone.Screen);
            // Turns off the first switch shown as on, as the document tests do for grouping, so
            // the hits are listed flat.
            phone.Tap("[switch on]");
            phone.Tap("[button Suchen]");
            Assert.Contains("Rechnung Stadtwerke März", phone.Screen);
            Assert.DoesNotContain("Rechnung Autohaus", phone.Screen);
            Assert.DoesNotContain("Mietvertrag Büro", phone.Screen);

            phone.Tap("filter_fill.png");
            // Zurücksetzen clears the chosen container, and leaving the page shows the plain icon.
            // The next search and the reminder list are wide again.
            phone.Tap("[button Zurücksetzen]");
            Assert.DoesNotContain("Stadtwerke Musterstadt GmbH", phone.Screen);
            phone.Do("back");
            Assert.Contains("[filter.png]", phone.Screen);
            phone.Tap("[button Suchen]");
            Assert.Contains("Rechnung Autohaus", phone.Screen);
            Assert.Contains("Mietvertrag Büro", phone.Screen);
            phone.Menu("Wiedervorlagen");
            Assert.Contains("[filter.png]", phone.Screen);
            Assert.Contains("Lieferant anrufen", phone.Screen);
        }

        [Fact]
        public void ReminderEventAndDeadlineListsShowTheWeekTodayAndTomorrow()
        {
            using var phone = Phone.SignedIn();
            // Each tuple names a menu and its items due today, tomorrow and, for reminders only,
            // later in the week. inWeek is null where a list has no such item, and it is then not
            // checked.
            foreach (var (menu, today, tomorrow, inWeek) in new[]
            {
                ("Wiedervorlagen", "Rechnung prüfen", "Lieferant anrufen", "Angebot nachfassen"),
                ("Termine", "Jahresgespräch Stadtwerke", "Probefahrt", null),
                ("Fristen", "Zahlungsfrist Lieferschein", "Kündigungsfrist Mietvertrag", null)
            })
            {
                phone.Menu(menu);
                // Each list opens on the range from today to seven days ahead.
                Assert.Contains($"[date {DateTime.Today:yyyy-MM-dd}]", phone.Screen);
                Assert.Contains($"[date {DateTime.Today.AddDays(7):yyyy-MM-dd}]", phone.Screen);
                Assert.Contains(today, phone.Screen);
                Assert.Contains(tomorrow, phone.Screen);
                if (inWeek != null)
                    Assert.Contains(inWeek, phone.Screen);
                // Heute narrows the list to today and Morgen to tomorrow; each excludes the
                // other's item.
                phone.Tap("Heute");
                Assert.Contains(Day(0), phone.Screen);
                Assert.Contains(today, phone.Screen);
                Assert.DoesNotContain(tomorrow, phone.Screen);
                phone.Tap("Morgen");
                Assert.Contains(tomorrow, phone.Screen);
                Assert.DoesNotContain(today, phone.Screen);
            }
        }

        [Fact]
        public void DateRangeIsInclusiveAndSearchedOnDemandOnly()
        {
            using var phone = Phone.SignedIn();
            phone.Menu("Termine");
            Assert.DoesNotContain("Betriebsbesichtigung", phone.Screen);
            // Find gives the first date element, the start of the range, and the next element is
            // its end. Both are set to 14 days ahead.
            phone.Do($"date {phone.Find("[date")} {DateTime.Today.AddDays(14):yyyy-MM-dd}");
            phone.Do($"date {phone.Find("[date") + 1} {DateTime.Today.AddDays(14):yyyy-MM-dd}");
            // Setting the dates alone does not reload the list, so today's event is still shown
            // until Suchen is tapped.
            Assert.Contains("Jahresgespräch Stadtwerke", phone.Screen);
            phone.Tap("[button Suchen]");
            Assert.Contains("Betriebsbesichtigung", phone.Screen);
            Assert.Contains(Day(14), phone.Screen);
            Assert.DoesNotContain("Jahresgespräch Stadtwerke", phone.Screen);

            phone.Menu("Fristen");
            Assert.DoesNotContain("Garantie läuft ab", phone.Screen);
            // Only the end date moves. An end 29 days ahead misses the warranty deadline and 30
            // days ahead finds it, so the end date counts inclusively. Today's deadline stays in
            // range throughout.
            phone.Do($"date {phone.Find("[date") + 1} {DateTime.Today.AddDays(29):yyyy-MM-dd}");
            phone.Tap("[button Suchen]");
            Assert.DoesNotContain("Garantie läuft ab", phone.Screen);
            phone.Do($"date {phone.Find("[date") + 1} {DateTime.Today.AddDays(30):yyyy-MM-dd}");
            phone.Tap("[button Suchen]");
            Assert.Contains("Garantie läuft ab", phone.Screen);
            Assert.Contains("Zahlungsfrist Lieferschein", phone.Screen);
        }

        [Fact]
        public void NamesAreRequiredToCreateAndSaveContainersAndFolders()
        {
            using var phone = Phone.SignedIn();
            phone.Menu("Container");
            Assert.Contains("[Fehler] Bitte geben Sie einen Namen ein.", phone.Tap("Anlegen"));
            phone.Type("[entry Suchtext", "Bäckerei");
            phone.Tap("Suchen");
            phone.Tap("Bäckerei Sonnenschein");
            // Emptying the name of an existing container makes Speichern fail with an alert.
            phone.Type("[entry Organisation", "");
            Assert.Contains("[Fehler] Der Container konnte nicht gespeichert werden.", phone.Tap("Speichern"));

            phone.Menu("Mappen");
            Assert.Contains("[Fehler] Bitte geben Sie eine Bezeichnung für die Mappe ein.", phone.Tap("Anlegen"));
            phone.Type("[entry Suchtext", "Personalunterlagen");
            phone.Tap("Suchen");
            TapLine(phone, "Personalunterlagen");
            phone.Type("[entry Bezeichnung", "");
            Assert.Contains("[Fehler] Die Mappe konnte nicht gespeichert werden.", phone.Tap("Speichern"));
            phone.Menu("Mappen");
            phone.Tap("Suchen");
            // A new search still lists a folder whose name holds Personal, so the empty name was
            // not stored.
            Assert.Contains("Personal", phone.Screen);
        }

        [Fact]
        public void StatisticChartsCountOpenedDocumentsAndSwitch()
        {
            using var phone = Phone.SignedIn();
            // DayOfWeek counts Sunday as 0. Adding 6 and taking the remainder of 7 moves Monday to
            // 0 and Sunday to 6, matching the order of the German names; for example, Wednesday 3
            // gives 9 % 7 = 2, Mittwoch.
            string weekday = new[] { "Montag", "Dienstag", "Mittwoch", "Donnerstag", "Freitag", "Samstag", "Sonntag" }[((int)DateTime.Today.DayOfWeek + 6) % 7];
            // Reads today's count from the pie chart line; int.Parse throws if the line or the day
            // is missing.
            int Viewed() => int.Parse(Regex.Match(phone.Screen, $@"PieChart: .*{weekday}=(\d+)").Groups[1].Value);
            phone.Menu("Statistik");
            int before = Viewed();

            phone.Menu("Dokumente");
            phone.Tap("[switch on]");
            phone.Type("[search", "Angebot Werkstatt");
            phone.Tap("[button Suchen]");
            TapLine(phone, "Angebot Werkstatt");
            Assert.Contains("=== DocumentDetailPage", phone.Screen);

            phone.Menu("Statistik");
            Assert.True(Viewed() > before, phone.Screen);
            // Picker choice 1 shows a bar chart with a value for every weekday and hides the pie
            // chart. Choice 0 brings the pie chart back.
            phone.Do($"pick {phone.Find("[picker")} 1");
            Assert.Matches(@"BarChart: Montag=\d+, Dienstag=\d+, Mittwoch=\d+, Donnerstag=\d+, Freitag=\d+, Samstag=\d+, Sonntag=\d+", phone.Screen);
            Assert.DoesNotContain("PieChart", phone.Screen);
            phone.Do($"pick {phone.Find("[picker")} 0");
            Assert.Contains("PieChart", phone.Screen);
        }
    }
}
