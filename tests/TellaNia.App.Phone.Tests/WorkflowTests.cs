/*
 * UI tests that drive a simulated phone app through the workflow list, its filter page, the
 * detail, task and history pages and an action popup, checking everything against the text dump in
 * phone.Screen. Each test signs in its own Phone and steers it by menu, tap, typed text and raw
 * commands such as "pick", "toggle", "back" and "yes". The helpers read that dump: Pick turns a
 * picker item's text into its listed number, StateOf reads the status line under a listed title,
 * and LastAction reads the last entry after "Aktionen".
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace TellaNia.App.Phone.Tests
{
    /// <summary>
    /// Job 14: workflows. Actions change the shared server's workflows, so only the action test posts one, on a
    /// workflow of the cycle Neu, In Prüfung, Abgelehnt, and no test relies on a workflow's state.
    /// </summary>
    public class WorkflowTests
    {
        /// <summary>
        /// Titles of the four workflows the unfiltered list shows; the tests find them as
        /// substrings of the screen.
        /// </summary>
        const string Stadtwerke = "Rechnung Stadtwerke freigeben", Autohaus = "Rechnung Autohaus freigeben",
            Mietvertrag = "Mietvertrag prüfen", Jahresabschluss = "Jahresabschluss vorbereiten";
        static readonly string[] All = { Stadtwerke, Autohaus, Mietvertrag, Jahresabschluss };

        [Fact]
        public void WorkflowJobFiltersTheListAndOpensDetailTaskAndHistory()
        {
            // The using disposes the phone when the test ends.
            using var phone = Phone.SignedIn();
            phone.Menu("Workflow");
            Assert.Contains("=== WorkflowPage: Workflow ===", phone.Screen);
            Assert.Contains("[filter.png]", phone.Screen);
            Assert.All(All, t => Assert.Contains(t, phone.Screen));

            // "[filter" is the common prefix of both icon texts, [filter.png] and
            // [filter_fill.png].
            phone.Tap("[filter");
            Assert.Contains("=== WorkflowFilterPage", phone.Screen);
            Pick(phone, "Beschreibung", "Rechnungsfreigabe");
            // The toggle goes to the element one after the label that Find locates.
            phone.Do($"toggle {phone.Find("Wiedervorlage") + 1}");
            phone.Tap("Übernehmen");
            // The filled icon marks an active filter once Übernehmen is tapped.
            Assert.Contains("[filter_fill.png]", phone.Screen);
            // The list is checked only after Aktualisieren reloads it with the filter.
            phone.Tap("Aktualisieren");
            Assert.Contains(Stadtwerke, phone.Screen);
            Assert.DoesNotContain(Autohaus, phone.Screen);
            Assert.DoesNotContain(Mietvertrag, phone.Screen);

            phone.Tap(Stadtwerke);
            phone.Tap("Detail");
            Assert.Contains("=== WorkflowDetailPage", phone.Screen);
            // The PDF loads through viewer.html with the file passed in its file parameter.
            Assert.Matches(@"\[PdfView\] loaded .*viewer\.html\?file=.*\.pdf", phone.Screen);
            Assert.Contains(Stadtwerke, phone.Screen);
            Assert.Contains("Aktionen", phone.Screen);
            phone.Do("back");

            phone.Tap("Aufgabe");
            Assert.Contains("=== WorkflowTaskPage", phone.Screen);
            Assert.Contains("Bitte bis Monatsende freigeben", phone.Screen);
            phone.Tap("[button Rechnung Stadtwerke März]");
            Assert.Matches(@"DocumentDetailPage[\s\S]*\[PdfView\] loaded .*\.pdf", phone.Screen);
            phone.Do("back");
            phone.Tap("[button Stadtwerke Musterstadt GmbH]");
            Assert.Contains("=== ContainerDetailPage", phone.Screen);
            Assert.Contains("[entry Organisation: Stadtwerke Musterstadt GmbH]", phone.Screen);
            phone.Do("back");
            // The first back leaves the container page, the second leaves the task page, so
            // Verlauf is tapped on the list.
            phone.Do("back");

            phone.Tap("Verlauf");
            Assert.Contains("=== HistoryPage: Verlauf ===", phone.Screen);
        }

        [Fact]
        public void FilterPageListsStatesOfTheChosenDescriptionKeepsThemOnReturnAndResetClears()
        {
            using var phone = Phone.SignedIn();
            phone.Menu("Workflow");
            phone.Tap("[filter");
            foreach (var picker in new[] { "Beschreibung", "Gruppe", "Status" })
                Assert.Contains($"[picker {picker}: ] (0 - Alle -, 1 ", phone.Screen);
            Assert.Contains("(0 - Alle -, 1 Abgelehnt, 2 Archiviert, 3 Freigegeben, 4 Geprüft, 5 In Prüfung, 6 Neu, 7 Offen)", phone.Screen);
            // Exactly two switches are on the page, and both start off.
            Assert.Equal(2, Regex.Matches(phone.Screen, @"\[switch off\]").Count);

            Pick(phone, "Beschreibung", "Vertragsprüfung");
            // A chosen description narrows Status to that description's states, numbered again
            // from 1.
            Assert.Contains("[picker Status: ] (0 - Alle -, 1 Archiviert, 2 Geprüft, 3 Offen)", phone.Screen);
            Pick(phone, "Status", "Offen");
            Pick(phone, "Gruppe", "Geschäftsleitung");
            phone.Do($"toggle {phone.Find("Gesperrt") + 1}");
            // Leaving with back instead of Übernehmen still keeps the filter, as the filled icon
            // shows.
            phone.Do("back");
            Assert.Contains("[filter_fill.png]", phone.Screen);

            phone.Tap("[filter");
            Assert.Contains("[picker Beschreibung: Vertragsprüfung]", phone.Screen);
            Assert.Contains("[picker Gruppe: Geschäftsleitung]", phone.Screen);
            Assert.Contains("[picker Status: Offen] (0 - Alle -, 1 Archiviert, 2 Geprüft, 3 Offen)", phone.Screen);
            // The pattern allows the element number printed between the label and the switch.
            Assert.Matches(@"Gesperrt\s+\d+: \[switch on\]", phone.Screen);

            Pick(phone, "Beschreibung", "Rechnungsfreigabe");
            // Changing the description empties the Status choice and lists only the new
            // description's states.
            Assert.Contains("[picker Status: ] (0 - Alle -, 1 Abgelehnt, 2 Freigegeben, 3 In Prüfung, 4 Neu)", phone.Screen);

            phone.Tap("[button Zurücksetzen]");
            Assert.Contains("[picker Beschreibung: ]", phone.Screen);
            Assert.Contains("[picker Gruppe: ]", phone.Screen);
            Assert.Contains("[picker Status: ]", phone.Screen);
            Assert.Equal(2, Regex.Matches(phone.Screen, @"\[switch off\]").Count);
            phone.Do("back");
            Assert.Contains("[filter.png]", phone.Screen);
        }

        [Fact]
        public void ListHoldsOnlyWorkflowsOfTheGroupLockedFlagAndConfiguredContainer()
        {
            using var phone = Phone.SignedIn();
            phone.Menu("Workflow");
            phone.Tap("[filter");
            Pick(phone, "Gruppe", "Geschäftsleitung");
            phone.Do($"toggle {phone.Find("Gesperrt") + 1}");
            phone.Do("back");
            phone.Tap("Aktualisieren");
            Assert.Contains(Mietvertrag, phone.Screen);
            Assert.All(new[] { Stadtwerke, Autohaus, Jahresabschluss }, t => Assert.DoesNotContain(t, phone.Screen));

            phone.Tap("[filter");
            phone.Tap("[button Zurücksetzen]");
            phone.Do("back");
            phone.Tap("Aktualisieren");
            Assert.All(All, t => Assert.Contains(t, phone.Screen));

            // The container scope of the search filter (job 17) limits the workflows too.
            phone.Menu("Wiedervorlagen");
            phone.Tap("[filter");
            phone.Type("Suchtext", "Autohaus");
            phone.Tap("Suchen");
            // The chosen container becomes the scope that the workflow list then honours.
            phone.Tap("Autohaus Berger KG");
            phone.Do("back");
            phone.Menu("Workflow");
            phone.Tap("Aktualisieren");
            Assert.Contains(Autohaus, phone.Screen);
            Assert.All(new[] { Stadtwerke, Mietvertrag, Jahresabschluss }, t => Assert.DoesNotContain(t, phone.Screen));
        }

        [Fact]
        public void ActionThroughFormularPopupChangesTheStateAndWritesHistoryCancelChangesNothing()
        {
            using var phone = Phone.SignedIn();
            phone.Menu("Workflow");
            // Eight hex characters make the comment unique, so the history match can only hit this
            // run's entry.
            var comment = "Test " + Guid.NewGuid().ToString("N").Substring(0, 8);
            string title = null, before = null, action = null;
            // Only the invoice workflows are tried; the first whose detail page lists an action is
            // used.
            foreach (var candidate in new[] { Stadtwerke, Autohaus })
            {
                // The state is read from the list before the detail page opens.
                before = StateOf(phone.Screen, candidate);
                phone.Tap(candidate);
                phone.Tap("Detail");
                if ((action = LastAction(phone.Screen)) != null)
                {
                    title = candidate;
                    break;
                }
                // Without an action, back returns to the list for the next candidate.
                phone.Do("back");
            }
            // On failure the message carries the whole screen.
            Assert.True(title != null, "no workflow of the cycle offers an action:\n" + phone.Screen);

            // Actions appear on screen as "- " followed by their name.
            phone.Tap("- " + action);
            Assert.Contains("=== PopupPage", phone.Screen);
            Assert.Contains(title, phone.Screen);
            Assert.Contains(action, phone.Screen);
            // After cancelling and reloading, the state must equal the one read before.
            phone.Tap("Abbrechen");
            phone.Tap("Aktualisieren");
            Assert.Equal(before, StateOf(phone.Screen, title));

            phone.Tap(title);
            phone.Tap("Aufgabe");
            // The task page must offer the same last action as the detail page.
            Assert.Equal(action, LastAction(phone.Screen));
            phone.Tap("- " + action);
            phone.Type("Kommentar", comment);
            phone.Tap("Senden");
            // Sending returns to the workflow list.
            Assert.Contains("=== WorkflowPage", phone.Screen);
            phone.Tap("Aktualisieren");
            var after = StateOf(phone.Screen, title);
            Assert.NotEqual(before, after);

            phone.Tap(title);
            phone.Tap("Verlauf");
            Assert.Contains("=== HistoryPage", phone.Screen);
            // The history shows the action, the new state and the comment on consecutive numbered
            // entries; the comment needs no escaping since it holds only letters, digits and a
            // space.
            Assert.Matches($@"{Regex.Escape(action)}\s+\d+: {Regex.Escape(after)}\s+\d+: {comment}", phone.Screen);
        }

        [Fact]
        public void WithoutSelectionTaskHistoryDetailAndDocumentGiveMessagesAndNoDocumentIsReported()
        {
            using var phone = Phone.SignedIn();
            phone.Menu("Workflow");
            foreach (var button in new[] { "Aufgabe", "Verlauf", "Detail" })
            {
                // Task, history and detail all need a selection, and each keeps the list page on
                // screen.
                phone.Tap($"[button {button}]");
                Assert.Contains("[Fehler] Bitte wählen Sie einen Workflow.", phone.Screen);
                Assert.Contains("=== WorkflowPage", phone.Screen);
            }
            // Dokument without a selection reports a load error, not the selection message.
            phone.Tap("[button Dokument]");
            Assert.Contains("[Fehler] Das Dokument konnte nicht geladen werden.", phone.Screen);

            phone.Tap(Jahresabschluss);
            phone.Tap("[button Detail]");
            // A workflow without a document gets a notice instead of a detail page.
            Assert.Contains("[Hinweis] Dieser Workflow hat kein Dokument.", phone.Screen);
            Assert.DoesNotContain("WorkflowDetailPage", phone.Screen);

            // After the help page's logout the listed workflow's file is refused: the load error, no detail page.
            phone.Menu("Hilfe");
            // The logout icon asks for confirmation, which "yes" gives.
            phone.Tap("onoff.png");
            phone.Do("yes");
            phone.Menu("Workflow");
            phone.Tap(Stadtwerke);
            phone.Tap("[button Detail]");
            Assert.Contains("[Fehler] Das Dokument konnte nicht geladen werden.", phone.Screen);
            Assert.DoesNotContain("WorkflowDetailPage", phone.Screen);
        }

        static string Pick(Phone phone, string picker, string item)
        {
            // First throws if no picker with that name is on screen.
            var line = phone.Screen.Split('\n').First(l => l.Contains($"[picker {picker}:"));
            // The item must sit between "(" or "," and "," or ")". For "(0 - Alle -, 1 Archiviert,
            // 2 Geprüft, 3 Offen)" and "Offen" this yields "3". An unknown item leaves an empty
            // string.
            var index = Regex.Match(line, $@"[(,] ?(\d+) {Regex.Escape(item)}[,)]").Groups[1].Value;
            // The picker is addressed by the position Find gives for its label; callers ignore the
            // returned text.
            return phone.Do($"pick {phone.Find($"[picker {picker}:")} {index}");
        }

        /// <summary>The status text printed under the workflow's title in the list.</summary>
        static string StateOf(string screen, string title)
        {
            // Lines are trimmed so indentation does not affect EndsWith or the next-line read.
            var lines = screen.Split('\n').Select(l => l.Trim()).ToArray();
            // List entries are printed as "number: title", hence the ": " prefix in the match.
            var i = Array.FindIndex(lines, l => l.EndsWith(": " + title));
            Assert.True(i >= 0, $"'{title}' is not listed:\n{screen}");
            // The status is the text after the first ": " on the next line, so "5: In Prüfung"
            // gives "In Prüfung".
            return lines[i + 1].Substring(lines[i + 1].IndexOf(": ") + 2);
        }

        /// <summary>The last action listed, which keeps the seed's invoice workflows in their cycle (Ablehnen, not Freigeben).</summary>
        static string LastAction(string screen) =>
            Regex.Matches(screen.Substring(screen.IndexOf("Aktionen")), @"\d+: - (.+)").Select(m => m.Groups[1].Value.Trim()).LastOrDefault();
    }
}
